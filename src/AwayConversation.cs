/*
 * Collects messages from one sender, keeping each in an in-memory list and also inserting it as a
 * conversation row with the sender's phone number and name.
 */
using System;
using System.Collections.Generic;

namespace ElizaMobile
{
    class AwayConversation
    {
        public string senderName = string.Empty;
        public string senderPhoneNumber = string.Empty;
        public System.DateTime lastPing;

        private List<string> messages; // messages received while away (away mode)

        public void AddMessage(string messageText)
        {
            // The list stays null until the first message arrives.
            if (messages == null)
            {
                messages = new List<string>();
            }
            messages.Add(messageText);

            // A new table adapter is created and disposed for each message.
            MoblizzaDataSetTableAdapters.ConversationsTableAdapter conversationsTA = new MoblizzaDataSetTableAdapters.ConversationsTableAdapter();
            conversationsTA.InsertConversation(this.senderPhoneNumber, this.senderName, messageText);
            conversationsTA.Dispose();
            conversationsTA = null;
        }
    }
}
