/*
 * Checks how the form answers texts that arrive through the inbox file. In auto mode each number
 * gets its own bot. In away mode the chosen away message goes out once per contact within five
 * minutes, and a manual reply is sent, stored and holds the away message off. Each test reads
 * replies from the outbox file and stored rows from the Conversations table. It waits with waitFor
 * because a text only arrives on the inbox timer's tick.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Windows.Forms;
using ElizaMobile.MoblizzaDataSetTableAdapters;
using Xunit;

namespace ElizaMobile.Tests
{
    public class PhoneTests
    {
        /// <summary>
        /// Gives the sender and text of one number's rows, oldest first by timestamp.
        /// </summary>
        private static DataTable stored(string phoneNumber)
        {
            return Gui.query("select messageSender, messageText from Conversations where phoneNumber = @phoneNumber order by messageTimeStamp",
                new SqlCeParameter("@phoneNumber", phoneNumber));
        }

        [Fact]
        public void AutoModeAnswersEachTextWithABotOfItsOwn()
        {
            Gui.Run(delegate (Gui g)
            {
                // Tab 1 holds the SMS chat.
                g.get<TabControl>("tabs").SelectedIndex = 1;
                g.toggle("chkModeAuto");

                Gui.sendSMS("5553333", "Ann Lee", "I feel tired today");
                Assert.True(Gui.waitFor(() => Gui.outbox().Length == 1));
                // The reply goes to the sender's number, lower-cased.
                Assert.Equal("5553333\twhy do you feel tired today?", Gui.outbox()[0]);

                DataTable rows = stored("5553333");
                Assert.Equal(2, rows.Rows.Count);
                // Only the last word of the sender's name is stored.
                Assert.Equal("Lee", rows.Rows[0][0]);
                // Stored texts carry a prefix before "> ", and the bot's reply is marked
                // [Mobliza]. The chat box shows the full name instead.
                Assert.EndsWith("> I feel tired today", (string)rows.Rows[0][1]);
                Assert.EndsWith(" [Mobliza]> why do you feel tired today?", (string)rows.Rows[1][1]);
                Assert.Contains("Ann Lee> I feel tired today" + Environment.NewLine + " [Mobliza]> why do you feel tired today?",
                    g.get<TextBox>("tbxElizaSMS").Text);

                // A fresh bot starts its answers over; the old one would rotate to the next.
                Gui.sendSMS("5553333", "Ann Lee", "restart");
                // The restart text is answered too, so it adds its own outbox line.
                Assert.True(Gui.waitFor(() => Gui.outbox().Length == 2));
                Gui.sendSMS("5553333", "Ann Lee", "I feel tired today");
                Assert.True(Gui.waitFor(() => Gui.outbox().Length == 3));
                Assert.Equal(Gui.outbox()[0], Gui.outbox()[2]);

                Gui.sendSMS("5553333", "Ann Lee", "I want " + new string('x', 150));
                Assert.True(Gui.waitFor(() => Gui.outbox().Length == 4));
                // A text of 157 characters gets this reply instead of a bot answer.
                Assert.Equal("5553333\tSorry, could you be more succinct?", Gui.outbox()[3]);
            });
        }

        [Fact]
        public void AwayModeSendsTheChosenAwayMessageOnceInFiveMinutes()
        {
            Gui.Run(delegate (Gui g)
            {
                g.get<TabControl>("tabs").SelectedIndex = 2;
                // Index 1 chooses the second of the three away messages in the fresh database.
                g.get<ComboBox>("cbxAwayMessages").SelectedIndex = 1;
                g.toggle("chkModeAway");

                Gui.sendSMS("5554444", "Bob Stone", "are you there?");
                Assert.True(Gui.waitFor(() => Gui.outbox().Length == 1));
                string reply = Gui.outbox()[0];
                Assert.StartsWith("5554444\tSorry Stone, I can't talk at ", reply);
                Assert.EndsWith(". I'll text you back soon.", reply);
                // No '%' is left, so every placeholder in the message was filled. "Sorry Stone"
                // uses the stored last name.
                Assert.DoesNotContain("%", reply);

                Gui.sendSMS("5554444", "Bob Stone", "hello?");
                Assert.True(Gui.waitFor(() => stored("5554444").Rows.Count == 3));
                // The second text within five minutes is stored but gets no second reply.
                Assert.Single(Gui.outbox());

                // With no choice made, the dropdown stays on "(Log)". Its log lists the incoming
                // texts with the full name and an [Away] mark.
                Assert.Equal("(Log)", g.get<ComboBox>("cbxConversations").Text);
                string log = g.get<TextBox>("tbxAwayLog").Text;
                Assert.Contains("Bob Stone ", log);
                Assert.Contains(" [Away]> are you there?", log);
                Assert.Contains(" [Away]> hello?", log);

                // A new contact that sorts first leaves the chosen one chosen.
                ComboBox conversations = g.get<ComboBox>("cbxConversations");
                g.chooseConversation("Stone (5554444)");
                Gui.sendSMS("5550000", "Ann Adams", "hi");
                // The new contact gets its own away reply, although Stone was answered moments
                // before.
                Assert.True(Gui.waitFor(() => Gui.outbox().Length == 2));
                Assert.Equal(3, conversations.Items.Count);
                Assert.Equal("Stone (5554444)", conversations.Text);
                // The log shown stays that of the chosen contact.
                Assert.EndsWith("> hello?" + Environment.NewLine, g.get<TextBox>("tbxAwayLog").Text);
            });
        }

        [Fact]
        public void AwayModeNeedsAnAwayMessage()
        {
            Gui.Run(delegate (Gui g)
            {
                g.get<TabControl>("tabs").SelectedIndex = 2;
                CheckBox away = g.get<CheckBox>("chkModeAway");
                g.toggle("chkModeAway");
                Assert.Contains("Whoops", g.dialogs);
                // With no away message to send, the warning is shown and the box goes back to
                // unchecked.
                Assert.False(away.Checked);
            }, () => Gui.execute("delete from AwayMessages"));
        }

        [Fact]
        public void AManualReplyIsSentStoredAndHoldsOffTheAwayMessage()
        {
            Gui.Run(delegate (Gui g)
            {
                g.toggle("chkModeAuto");
                Gui.sendSMS("5555555", "Cy Young", "hello");
                Assert.True(Gui.waitFor(() => Gui.outbox().Length == 1));
                g.toggle("chkModeAway");

                g.chooseConversation("(Log)");
                g.type("tbxSMS", "anyone?");
                g.click("btnSaySMS");
                // With "(Log)" chosen there is no contact to reply to, so a warning is shown and
                // nothing is sent.
                Assert.Contains("Whoops", g.dialogs);
                Assert.Single(Gui.outbox());

                g.chooseConversation("Young (5555555)");
                g.type("tbxSMS", "Back in Five");
                g.click("btnSaySMS");
                // The reply is sent lower-cased to the chosen number. It is stored third, after
                // the text and the auto reply, and marked [self].
                Assert.Equal("5555555\tback in five", Gui.outbox()[1]);
                Assert.EndsWith(" [self]> back in five", (string)stored("5555555").Rows[2][1]);

                Gui.sendSMS("5555555", "Cy Young", "ok");
                Assert.True(Gui.waitFor(() => stored("5555555").Rows.Count == 4));
                // The manual reply holds off away mode, so this text gets no away message.
                Assert.Equal(2, Gui.outbox().Length);

                // A contact stored by an earlier run is replied to the same way.
                g.chooseConversation("Smith (5551234)");
                g.type("tbxSMS", "see you at noon");
                g.click("btnSaySMS");
                Assert.Equal("5551234\tsee you at noon", Gui.outbox()[2]);
                // The reply is stored under the sender already stored for that number, and the
                // dropdown gains no second entry for it.
                Assert.Equal("Smith", stored("5551234").Rows[1][0]);
                Assert.EndsWith(" [self]> see you at noon", (string)stored("5551234").Rows[1][1]);
                Assert.Equal(3, g.get<ComboBox>("cbxConversations").Items.Count);
                Assert.EndsWith("> see you at noon" + Environment.NewLine, g.get<TextBox>("tbxAwayLog").Text);

                Gui.sendSMS("5551234", "John Smith", "great");
                Assert.True(Gui.waitFor(() => stored("5551234").Rows.Count == 3));
                // The manual reply holds off the away message for this contact too.
                Assert.Equal(3, Gui.outbox().Length);
            }, () => new ConversationsTableAdapter().InsertConversation("5551234", "Smith", "lunch?"));
        }

        [Fact]
        public void CallSenderCallsOnlyA7Or10CharacterNumber()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // Phone.Talk writes to standard output here, so the console is captured and put back
            // in finally for the tests that follow.
            Console.SetOut(output);
            try
            {
                Gui.Run(delegate (Gui g)
                {
                    // Only the options window gets its Call button clicked. Returning false lets
                    // Gui close any other window, such as the warning.
                    g.onDialog = dialog => { if (dialog is frmMessageOptions) Gui.click(dialog, "btnCallSender"); return dialog is frmMessageOptions; };
                    g.chooseConversation("Ann (5551234)");
                    g.doubleClickAwayLog();
                    // The seven-character number is called.
                    Assert.Equal("Calling 5551234" + Environment.NewLine, output.ToString());

                    g.chooseConversation("Bo (55512345)");
                    g.doubleClickAwayLog();
                    // The first noted window is skipped. The eight-character number opens the
                    // options window and then the warning, and no call is placed.
                    Assert.Equal(new[] { "Mobliza™", "Mobliza™", "Whoops" }, g.dialogs.GetRange(1, 3).ToArray());
                    Assert.Equal("Calling 5551234" + Environment.NewLine, output.ToString());
                }, delegate
                {
                    ConversationsTableAdapter conversations = new ConversationsTableAdapter();
                    conversations.InsertConversation("5551234", "Ann", "hi");
                    // Two contacts are seeded, one with a seven-character number and one with an
                    // eight-character number.
                    conversations.InsertConversation("55512345", "Bo", "hi");
                });
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
