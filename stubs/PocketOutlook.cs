// Stand-in for the phone's Microsoft.WindowsMobile.PocketOutlook message interception, with only
// the members that Interceptor uses. Incoming texts are the lines "address<TAB>name<TAB>text" of
// the file inbox.txt in the current folder, which a Windows Forms timer reads and then deletes.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class Recipient
    {
        public string Name;
        public string Address;
    }

    public class Message
    {
    }

    public class SmsMessage : Message
    {
        public string Body;
        public Recipient From;
    }
}

namespace Microsoft.WindowsMobile.PocketOutlook.MessageInterception
{
    public enum InterceptionAction
    {
        Notify
    }

    public delegate void MessageInterceptorEventHandler(object sender, MessageInterceptorEventArgs e);

    public class MessageInterceptorEventArgs : EventArgs
    {
        public Message Message;
    }

    public class MessageInterceptor
    {
        public event MessageInterceptorEventHandler MessageReceived;
        private Timer timer = new Timer();

        /// <summary>
        /// The timer ticks on the thread that creates this, which is the form's thread.
        /// </summary>
        public MessageInterceptor(InterceptionAction action, bool useFormThread)
        {
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (!File.Exists("inbox.txt"))
                return;

            string[] lines = File.ReadAllLines("inbox.txt");
            File.Delete("inbox.txt");

            foreach (string line in lines)
            {
                string[] fields = line.Split(new char[] { '\t' }, 3);

                if ((fields.Length == 3) && (MessageReceived != null))
                {
                    SmsMessage sms = new SmsMessage();
                    sms.From = new Recipient();
                    sms.From.Address = fields[0];
                    sms.From.Name = fields[1];
                    sms.Body = fields[2];

                    MessageInterceptorEventArgs args = new MessageInterceptorEventArgs();
                    args.Message = sms;
                    MessageReceived(this, args);
                }
            }
        }
    }
}
