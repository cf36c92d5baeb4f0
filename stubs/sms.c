/* Stand-in for the phone's sms.dll, built into libsms.so beside the exe: a sent text is appended
   as the line "number<TAB>text" (UTF-8) to outbox.txt in the current folder. Each call returns 0,
   the success that SMS/Sender.cs checks for. */
#include <stdio.h>
#include <stdint.h>

/* Writes n UTF-16 units as UTF-8; a zero unit ends the text early. */
static void writeUtf16(FILE *f, const unsigned char *p, long n)
{
    long i;

    for (i = 0; i < n; i++)
    {
        unsigned long c = p[2 * i] | (p[2 * i + 1] << 8);

        if (c == 0)
            break;
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
        {
            i++;
            c = 0x10000 + ((c - 0xD800) << 10) + ((p[2 * i] | (p[2 * i + 1] << 8)) - 0xDC00);
        }
        if (c < 0x80)
            fputc((int)c, f);
        else if (c < 0x800)
            fprintf(f, "%c%c", (int)(0xC0 | (c >> 6)), (int)(0x80 | (c & 0x3F)));
        else if (c < 0x10000)
            fprintf(f, "%c%c%c", (int)(0xE0 | (c >> 12)), (int)(0x80 | ((c >> 6) & 0x3F)), (int)(0x80 | (c & 0x3F)));
        else
            fprintf(f, "%c%c%c%c", (int)(0xF0 | (c >> 18)), (int)(0x80 | ((c >> 12) & 0x3F)),
                    (int)(0x80 | ((c >> 6) & 0x3F)), (int)(0x80 | (c & 0x3F)));
    }
}

intptr_t SmsOpen(const char *protocol, intptr_t modes, intptr_t *handle, intptr_t event)
{
    *handle = 1;
    return 0;
}

/* destination: a 4-byte address type, then the number in UTF-16 up to a zero;
   data: the text in UTF-16, dataSize bytes. */
intptr_t SmsSendMessage(intptr_t handle, void *smscAddress, const unsigned char *destination,
                        void *validityPeriod, const unsigned char *data, intptr_t dataSize,
                        void *providerData, intptr_t providerDataSize, int encoding,
                        intptr_t options, void *messageID)
{
    FILE *f = fopen("outbox.txt", "a");

    if (f == NULL)
        return 1;
    writeUtf16(f, destination + 4, 256);
    fputc('\t', f);
    writeUtf16(f, data, dataSize / 2);
    fputc('\n', f);
    fclose(f);
    return 0;
}

intptr_t SmsClose(intptr_t handle)
{
    return 0;
}
