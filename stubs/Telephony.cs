// Stand-in for the phone's Microsoft.WindowsMobile.Telephony: there is no phone line here, so Talk
// only prints "Calling <number>" on standard output.
using System;

namespace Microsoft.WindowsMobile.Telephony
{
    public class Phone
    {
        public void Talk(string phoneNumber)
        {
            Console.WriteLine("Calling " + phoneNumber);
        }
    }
}
