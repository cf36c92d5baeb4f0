using System;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.PocketOutlook.MessageInterception;

namespace ElizaMobile
{
    /// <summary>
    /// Intercepts incoming SMS and hands each one to the main window's ReceiveSMS.
    /// </summary>
    class Interceptor
    {
        private frmEliza _form;
        private MessageInterceptor _messageInterceptor;

        public Interceptor(frmEliza form)
        {
            _form = form;

            // Events come on the form's thread, so ReceiveSMS can update the controls.
            _messageInterceptor = new MessageInterceptor(InterceptionAction.Notify, true);
            _messageInterceptor.MessageReceived += new MessageInterceptorEventHandler(messageInterceptor_MessageReceived);
        }

        private void messageInterceptor_MessageReceived(object sender, MessageInterceptorEventArgs e)
        {
            SmsMessage smsMessage = (SmsMessage)e.Message;
            _form.ReceiveSMS(smsMessage.From.Address, smsMessage.Body, smsMessage.From.Name);
        }
    }
}
