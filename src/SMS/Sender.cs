/*
 * Sends a text SMS through the platform sms.dll. It opens a send-mode handle and builds a
 * destination address buffer holding a zero type field followed by the number in UTF-16. It then
 * sends the message body as UTF-16 bytes with zeroed provider data and closes the handle in a
 * finally block. Nonzero return codes from opening or sending become exceptions.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ElizaMobile.SMS
{
    class Sender
    {
        /// <summary>
        /// The checks below treat a zero return from these calls as success and any other value as
        /// failure.
        /// </summary>
        [DllImport("sms.dll")]
        static extern IntPtr SmsOpen(string ptsMessageProtocol, IntPtr dwMessageModes,
            ref IntPtr psmshHandle, IntPtr phMessageAvailableEvent);

        [DllImport("sms.dll")]
        static extern IntPtr SmsSendMessage(IntPtr smshHandle, IntPtr psmsaSMSCAddress,
            IntPtr psmsaDestinationAddress, IntPtr pstValidityPeriod, byte[] pbData,
            IntPtr dwDataSize, byte[] pbProviderSpecificData,
            IntPtr dwProviderSpecificDataSize, SMS_DATA_ENCODING smsdeDataEncoding,
            IntPtr dwOptions, IntPtr psmsmidMessageID);

        [DllImport("sms.dll")]
        static extern IntPtr SmsClose(IntPtr smshHandle);

        /// <summary>
        /// Protocol name passed to SmsOpen to select text messages.
        /// </summary>
        static string SMS_MSGTYPE_TEXT = "Microsoft Text SMS Protocol";
        static long SMS_MODE_SEND = 0x00000002;
        static long SMS_OPTION_DELIVERY_NONE = 0x00000000;
        static long SMS_OPTION_DELIVERY_NO_RETRY = 0x00000001;
        static long PS_MESSAGE_OPTION_NONE = 0x00000000;

        /// <summary>
        /// Enum values follow declaration order from zero, so SMSDE_OPTIMAL is zero.
        /// </summary>
        enum SMS_DATA_ENCODING { SMSDE_OPTIMAL, SMSDE_GSM, SMSDE_UCS2 };

        enum PROVIDER_SPECIFIC_MESSAGE_CLASS
        {
            PS_MESSAGE_CLASS0 = 0,
            PS_MESSAGE_CLASS1,
            PS_MESSAGE_CLASS2,
            PS_MESSAGE_CLASS3
        };

        enum PROVIDER_SPECIFIC_REPLACE_OPTION
        {
            PSRO_NONE = 0,
            PSRO_REPLACE_TYPE1,
            PSRO_REPLACE_TYPE2,
            PSRO_REPLACE_TYPE3,
            PSRO_REPLACE_TYPE4,
            PSRO_REPLACE_TYPE5,
            PSRO_REPLACE_TYPE6,
            PSRO_REPLACE_TYPE7,
            PSRO_RETURN_CALL,
            PSRO_DEPERSONALIZATION
        };

        struct TEXT_PROVIDER_SPECIFIC_DATA
        {
            public IntPtr dwMessageOptions;
            public PROVIDER_SPECIFIC_MESSAGE_CLASS psMessageClass;
            public PROVIDER_SPECIFIC_REPLACE_OPTION psReplaceOption;
        }

        public static void SendMessage(string sPhoneNumber, string sMessage)
        {
            // Starts at zero so the finally block closes a handle only if SmsOpen set one.
            IntPtr handle = IntPtr.Zero;

            try
            {
                IntPtr res = SmsOpen(Sender.SMS_MSGTYPE_TEXT, (IntPtr)Sender.SMS_MODE_SEND, ref handle, IntPtr.Zero);

                if (res != IntPtr.Zero)
                {
                    throw new Exception("Could not open SMS.");
                }

                // 516 bytes: a 4-byte address type followed by room for 512 bytes, which is 256
                // UTF-16 characters of number.
                byte[] baDestinationAddress = new byte[512 + 4];

                // The array is pinned so its address can be passed as the destination pointer.
                unsafe
                {
                    fixed (byte* pb = baDestinationAddress)
                    {
                        byte* p = pb;

                        // The first 4 bytes hold the address type, written as zero.
                        Marshal.WriteInt32((IntPtr)p, 0);
                        p += 4;

                        byte[] baPhoneNumber = UnicodeEncoding.Unicode.GetBytes(sPhoneNumber);

                        // The number is copied byte by byte, and the remaining bytes stay zero,
                        // which ends the UTF-16 string.
                        foreach (byte b in baPhoneNumber)
                        {
                            Marshal.WriteByte((IntPtr)p, b);
                            p++;
                        }

                        // Provider-specific data is passed as twelve zero bytes.
                        byte[] baProviderSpecificData = new byte[12];
                        byte[] baMessage = UnicodeEncoding.Unicode.GetBytes(sMessage);
                        // The size is in bytes, so "Hi" in UTF-16 gives 4.
                        int dataSize = baMessage.Length;
                        res = SmsSendMessage(handle, IntPtr.Zero, (IntPtr)pb, IntPtr.Zero,
                            baMessage, (IntPtr)dataSize,
                            baProviderSpecificData,
                            (IntPtr)baProviderSpecificData.Length,
                            SMS_DATA_ENCODING.SMSDE_OPTIMAL,
                            (IntPtr)SMS_OPTION_DELIVERY_NONE, IntPtr.Zero);

                        if (res != IntPtr.Zero)
                        {
                            throw new Exception("SMS send failed.");
                        }
                    }
                }
            }
            finally
            {
                // Runs after success or after either exception, releasing the handle.
                if (handle != IntPtr.Zero)
                {
                    SmsClose(handle);
                }
            }
        }
    }
}
