using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ElizaMobile.Tests
{
    /// <summary>
    /// Runs the program's main window as Program.Main does, on a fresh database, with no inbox or
    /// outbox. Every other window that opens is handed to onDialog (by default closed, the usage
    /// warning through its OK button) and its title noted in dialogs.
    /// </summary>
    class Gui
    {
        public frmEliza form;
        /// <summary>
        /// Titles of the other windows, in the order they were first seen.
        /// </summary>
        public List<string> dialogs = new List<string>();
        /// <summary>
        /// Returns true when it dealt with the window itself; otherwise Gui closes the window.
        /// </summary>
        public Func<Form, bool> onDialog;
        /// <summary>
        /// Set to false only when the body ended with the form still shown and Gui had to close it.
        /// </summary>
        public bool exited = true;
        /// <summary>
        /// Carries an exception from the window thread to Run, which rethrows it on the calling
        /// thread.
        /// </summary>
        private Exception failure;
        private List<Form> handled = new List<Form>();

        public static string folder = Utility.GetAppPath();

        public static Gui Run(Action<Gui> body)
        {
            return Run(body, null);
        }

        public static Gui Run(Action<Gui> body, Action seed)
        {
            resetDatabase(seed);
            File.Delete(Path.Combine(folder, "inbox.txt"));
            File.Delete(Path.Combine(folder, "outbox.txt"));

            Gui gui = new Gui();
            Thread thread = new Thread(delegate ()
            {
                try
                {
                    gui.runWindow(body);
                }
                catch (Exception ex)
                {
                    gui.failure = ex;
                }
            });
            thread.Start();
            // The calling thread waits at most two minutes for the window run to end, then throws.
            if (!thread.Join(120000))
                throw new TimeoutException("the program did not end");
            if (gui.failure != null)
                throw new Exception("in the program's window", gui.failure);
            return gui;
        }

        private void runWindow(Action<Gui> body)
        {
            // Created on the window thread before Application.Run, so it ticks on that message
            // loop, every 100 ms.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate { handleDialogs(); };
            timer.Start();

            form = new frmEliza();
            form.Shown += delegate
            {
                try
                {
                    body(this);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                // Closing the form ends Application.Run. A form the body already closed is left
                // alone.
                if (!form.IsDisposed && form.Visible)
                {
                    exited = false;
                    form.Close();
                }
            };
            Application.Run(form);
            timer.Dispose();
        }

        /// <summary>
        /// Each new window is answered from the message loop rather than from the tick, so that a
        /// window it opens in turn still gets the timer.
        /// </summary>
        private void handleDialogs()
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                // The main window, hidden windows and windows already answered are skipped, so
                // each window is noted and answered once.
                if ((dialog == form) || !dialog.Visible || handled.Contains(dialog))
                    continue;
                handled.Add(dialog);
                dialogs.Add(dialog.Text + (dialog is UsageWarning ? " (UsageWarning)" : ""));
                Form answered = dialog;
                dialog.BeginInvoke((MethodInvoker)delegate
                {
                    // The usage warning is always closed through its OK button and is never given
                    // to onDialog.
                    if (answered is UsageWarning)
                        click(answered, "btnOK");
                    else if ((onDialog == null) || !onDialog(answered))
                        answered.Close();
                });
            }
        }

        private static void resetDatabase(Action seed)
        {
            File.Delete(Path.Combine(folder, "Moblizza.sdf"));
            // The whole script runs as one command, after the old file is deleted so that no rows
            // from an earlier test remain.
            execute(File.ReadAllText(Path.Combine(folder, "Moblizza.sql")));
            if (seed != null)
                seed();
        }

        private static SqlCeConnection connect()
        {
            return new SqlCeConnection("data source=" + Path.Combine(folder, "Moblizza.sdf"));
        }

        public static void execute(string sql)
        {
            using (SqlCeConnection connection = connect())
            {
                connection.Open();
                new SqlCeCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public static DataTable query(string sql, params SqlCeParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (SqlCeConnection connection = connect())
            {
                SqlCeCommand command = new SqlCeCommand(sql, connection);
                command.Parameters.AddRange(parameters);
                // The adapter opens and closes the connection for the read.
                new SqlCeDataAdapter(command).Fill(table);
            }
            return table;
        }

        public static T field<T>(object owner, string name)
        {
            // Finds a private instance field of the object's own class by name. A wrong name makes
            // GetField return null, and the GetValue call then throws a NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public T get<T>(string name)
        {
            return field<T>(form, name);
        }

        public static void click(object owner, string buttonName)
        {
            field<Button>(owner, buttonName).PerformClick();
        }

        public void click(string buttonName)
        {
            click(form, buttonName);
        }

        /// <summary>
        /// Clicks a check box, as the user does.
        /// </summary>
        public void toggle(string checkBoxName)
        {
            // Invoking the virtual OnClick runs CheckBox's override, which flips Checked and
            // raises Click. Setting Checked alone would raise only CheckedChanged.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(get<CheckBox>(checkBoxName), new object[] { EventArgs.Empty });
        }

        public void type(string textBoxName, string text)
        {
            get<TextBox>(textBoxName).Text = text;
        }

        /// <summary>
        /// Lets the window run, timers included, until the condition holds or 10 seconds pass.
        /// </summary>
        public static bool waitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && (DateTime.Now < end))
            {
                // DoEvents runs the form's pending messages, timers included. The condition is
                // checked once more after the loop, so a condition that became true on the last
                // pass still counts.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>
        /// Two mouse clicks on the away log, as the user's double click gives them.
        /// </summary>
        public void doubleClickAwayLog()
        {
            MethodInfo onMouseUp = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < 2; i++)
                onMouseUp.Invoke(get<ClickableTextBox>("tbxAwayLog"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        }

        /// <summary>
        /// Chooses the conversations dropdown's entry with this text, on the Away tab.
        /// </summary>
        public void chooseConversation(string entry)
        {
            get<TabControl>("tabs").SelectedIndex = 2;
            ComboBox conversations = get<ComboBox>("cbxConversations");
            // FindStringExact gives -1 for text that isn't listed, which leaves nothing chosen.
            conversations.SelectedIndex = conversations.FindStringExact(entry);
        }

        public static void sendSMS(string number, string name, string text)
        {
            File.AppendAllText(Path.Combine(folder, "inbox.txt"), number + "\t" + name + "\t" + text + "\n");
        }

        public static string[] outbox()
        {
            string path = Path.Combine(folder, "outbox.txt");
            // With no file, nothing has been sent yet.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }
    }
}
