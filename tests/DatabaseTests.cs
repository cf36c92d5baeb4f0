/*
 * Checks the Away tab's database side through the form: adding and removing away messages, and
 * listing, showing and clearing stored conversations. Each test starts on a fresh database made
 * from Moblizza.sql. storeConversations seeds four log rows before the window opens: three for a
 * contact with a name and one with an empty sender.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ElizaMobile.MoblizzaDataSetTableAdapters;
using Xunit;

namespace ElizaMobile.Tests
{
    public class DatabaseTests
    {
        private static List<string> entries(ComboBox box)
        {
            // GetItemText gives the text the dropdown shows for each item, which for data-bound
            // items is the display member rather than the row object's ToString.
            List<string> texts = new List<string>();
            foreach (object item in box.Items)
                texts.Add(box.GetItemText(item));
            return texts;
        }

        private static void storeConversations()
        {
            ConversationsTableAdapter conversations = new ConversationsTableAdapter();
            conversations.InsertConversation("5551234", "Ann", "first");
            conversations.InsertConversation("5559999", "", "from nobody");
            conversations.InsertConversation("5551234", "Ann", "second");
            conversations.InsertConversation("5551234", "Ann", "third");
            // Disposing releases the adapter's connection before the program opens the same file.
            conversations.Dispose();
        }

        [Fact]
        public void AwayMessagesAreAddedAndRemovedButTheLastOneStays()
        {
            Gui.Run(delegate (Gui g)
            {
                g.get<TabControl>("tabs").SelectedIndex = 2;
                ComboBox messages = g.get<ComboBox>("cbxAwayMessages");
                TextBox entry = g.get<TextBox>("tbxAwayMessage");
                // The fresh database starts with three away messages.
                Assert.Equal(3, messages.Items.Count);

                g.click("btnAwayMessageAdd");
                Assert.True(entry.Visible);
                // The test expects this text, only three letters with spaces around it, to be
                // turned down: the entry box closes but no message is added.
                g.type("tbxAwayMessage", " abc ");
                g.click("btnAwayMessageAdd");
                Assert.False(entry.Visible);
                Assert.Equal(3, messages.Items.Count);

                g.click("btnAwayMessageAdd");
                g.type("tbxAwayMessage", "Gone fishing, %n");
                g.click("btnAwayMessageAdd");
                Assert.Contains("Gone fishing, %n", entries(messages));
                // The new message is stored in the table as well as listed.
                Assert.Equal(4, Gui.query("select * from AwayMessages").Rows.Count);

                messages.SelectedIndex = 0;
                string removed = messages.Text;
                g.click("btnAwayMessageRemove");
                Assert.DoesNotContain(removed, entries(messages));
                Assert.Equal(3, messages.Items.Count);

                for (int i = 0; i < 2; i++)
                {
                    messages.SelectedIndex = 0;
                    g.click("btnAwayMessageRemove");
                }
                Assert.Single(messages.Items);
                // With one message left, no warning has been shown yet.
                Assert.Empty(g.dialogs.FindAll(d => d == "Whoops"));

                messages.SelectedIndex = 0;
                g.click("btnAwayMessageRemove");
                // Removing the last message brings up the warning and keeps the row. waitFor lets
                // the form's timers run until the warning's title is noted.
                Assert.True(Gui.waitFor(() => g.dialogs.Contains("Whoops")));
                Assert.Single(Gui.query("select * from AwayMessages").Rows);
            });
        }

        [Fact]
        public void TheLogListsEachStoredContactAndShowsItsMessagesInOrder()
        {
            Gui.Run(delegate (Gui g)
            {
                ComboBox conversations = g.get<ComboBox>("cbxConversations");
                // "(Log)" comes first. A contact stored with a sender shows as "sender (number)",
                // and one with an empty sender shows as the bare number.
                Assert.Equal(new[] { "(Log)", "5559999", "Ann (5551234)" }, entries(conversations).ToArray());

                g.chooseConversation("Ann (5551234)");
                string nl = Environment.NewLine;
                // Ann's three messages appear in the order stored, one per line, and the other
                // number's row is left out.
                Assert.Equal("first" + nl + "second" + nl + "third" + nl, g.get<TextBox>("tbxAwayLog").Text);
            }, storeConversations);
        }

        [Fact]
        public void TheOptionsClearOneConversationOrAll()
        {
            Gui.Run(delegate (Gui g)
            {
                ComboBox conversations = g.get<ComboBox>("cbxConversations");
                g.toggle("chkModeAway");
                // The next window that opens is answered by clicking its clear button. Returning
                // true keeps Gui from closing it.
                g.onDialog = dialog => { Gui.click(dialog, "btnClearConversation"); return true; };
                g.chooseConversation("Ann (5551234)");
                g.doubleClickAwayLog();
                // The double click opened the options window, titled Mobliza™.
                Assert.Contains("Mobliza™", g.dialogs);
                DataTable left = Gui.query("select phoneNumber from Conversations");
                Assert.Equal(1, left.Rows.Count);
                Assert.Equal("5559999", left.Rows[0][0]);
                Assert.Equal(new[] { "(Log)", "5559999" }, entries(conversations).ToArray());

                // A text after the clear is handled.
                Gui.sendSMS("5559999", "", "still there?");
                // Two rows come on top of the one left, and the number is still listed only once.
                Assert.True(Gui.waitFor(() => Gui.query("select * from Conversations").Rows.Count == 3));
                Assert.Equal(new[] { "(Log)", "5559999" }, entries(conversations).ToArray());

                g.onDialog = dialog => { Gui.click(dialog, "btnClearAllConversations"); return true; };
                g.chooseConversation("5559999");
                g.doubleClickAwayLog();
                Assert.Equal(0, Gui.query("select * from Conversations").Rows.Count);
                // Clearing all empties the table and leaves only "(Log)" in the dropdown.
                Assert.Equal(new[] { "(Log)" }, entries(conversations).ToArray());
            }, storeConversations);
        }
    }
}
