/*
 * Starts the program through Gui.Run, which hands a Gui to a delegate so it can inspect and drive
 * the window, and returns that Gui so the test can check exited and form afterwards. The tests
 * cover the startup order and contents, the sound menu toggle with Exit, and the layout after a
 * resize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace ElizaMobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheWarningComesFirstThenTheMainWindowWithItsTabs()
        {
            Gui gui = Gui.Run(delegate (Gui g)
            {
                // Exactly one dialog, the usage warning, has been shown by the time the delegate
                // runs.
                Assert.Equal(new[] { "Mobliza™ (UsageWarning)" }, g.dialogs.ToArray());
                Assert.True(g.form.Visible);

                List<string> tabs = new List<string>();
                foreach (TabPage tab in g.get<TabControl>("tabs").TabPages)
                    tabs.Add(tab.Text);
                Assert.Equal(new[] { "Mobliza", "Auto", "Away", "Help", "?" }, tabs.ToArray());

                string help = File.ReadAllText(Path.Combine(Gui.folder, "AboutMobliza.txt"));
                // The file's bare "\n" endings are turned into Environment.NewLine, because that
                // is the form the text box is expected to show.
                Assert.Equal(help.Replace("\n", Environment.NewLine), g.get<TextBox>("tbxHelp").Text);
                Assert.Matches(new Regex(@"^version \d+\.\d+\.\d+\.\d+$"), g.get<Label>("lblMoblizaVersion").Text);
                Assert.NotNull(g.get<PictureBox>("picAppLogo").Image);
            });
            // Nothing in this test closes the window, so exited stays false.
            Assert.False(gui.exited);
        }

        [Fact]
        public void SoundTogglesItsCheckAndExitEndsTheProgram()
        {
            Gui gui = Gui.Run(delegate (Gui g)
            {
                MenuItem sound = g.get<MenuItem>("miSoundEnabled");
                Assert.True(sound.Checked);
                sound.PerformClick();
                Assert.False(sound.Checked);
                sound.PerformClick();
                Assert.True(sound.Checked);

                g.get<MenuItem>("miExit").PerformClick();
            });
            // Exit both ends the program and disposes the main form.
            Assert.True(gui.exited);
            Assert.True(gui.form.IsDisposed);
        }

        [Fact]
        public void OnAScreen480HighTheMainWindowTakesTheLandscapeLayout()
        {
            // A precondition, not a skip: on any other screen height this test fails here.
            Assert.Equal(480, Screen.PrimaryScreen.Bounds.Height);

            Gui.Run(delegate (Gui g)
            {
                Assert.Equal(new Size(240, 268), g.form.ClientSize);

                // The phone's shell sizes the window, as it does when the screen turns.
                g.form.Size = new Size(320, 240);

                Assert.Equal(new Size(320, 188), g.form.ClientSize);
                Assert.Equal(new Rectangle(8, 93, 260, 50), g.get<TextBox>("tbxYou").Bounds);
                Assert.Equal(new Rectangle(235, 28, 96, 20), g.get<CheckBox>("chkModeAway").Bounds);
            });
        }
    }
}
