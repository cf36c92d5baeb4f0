/*
 * Checks the chat tab end to end through the form. It also checks the bot's keyword rules, answer
 * rotation and word swapping directly, on an Eliza built from a small script.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ElizaMobile.Tests
{
    public class ChatTests
    {
        [Fact]
        public void SayAppendsTheBotsAnswer()
        {
            Gui.Run(delegate (Gui g)
            {
                string nl = Environment.NewLine;
                string greeting = "Hey, I'm Mobliza. How may I help you?" + nl;
                TextBox transcript = g.get<TextBox>("tbxEliza");
                Assert.Equal(greeting, transcript.Text);

                g.type("tbxYou", "I am sad about my job");
                g.click("btnSay");
                // The answer comes back lower-cased, and Say empties the input box.
                Assert.Equal(greeting + "why are you sad about your job?" + nl, transcript.Text);
                Assert.Equal("", g.get<TextBox>("tbxYou").Text);

                // Say with the box empty adds the same answer again.
                g.click("btnSay");
                Assert.EndsWith(nl + "why are you sad about your job?" + nl + "why are you sad about your job?" + nl, transcript.Text);

                g.type("tbxYou", "i am SAD about my job");
                g.click("btnSay");
                // The same sentence in other letter case counts as said again.
                Assert.EndsWith("?" + nl + "please don't say it again!" + nl, transcript.Text);

                g.type("tbxYou", "restart");
                g.click("btnSay");
                Assert.Equal(greeting, transcript.Text);
            });
        }

        private static Eliza bot()
        {
            // Lines before the first RULE or SWAP are skipped. The rule with no phrases becomes
            // the fallback, and its two answers, like those of the i am rule, are given in turn.
            return new Eliza(new StringReader(
                "comment lines are skipped\nSWAP\nI\nYOU\nSWAP\nME\nYOU\nSWAP\nAM\nARE\n\n" +
                "RULE\ni am\nANSWER\nWhy are you *?\nAre you often *?\n\n" +
                "RULE\nhi\nhello\nANSWER\nHello.\n\n" +
                "RULE\nANSWER\nSay more about *.\nGo on.\n"));
        }

        [Fact]
        public void AnswersRotateAndTheFirstRuleOfTheScriptWins()
        {
            Eliza eliza = bot();

            Assert.Equal("Why are you SAD?", eliza.getResponse("I AM SAD"));
            Assert.Equal("Are you often SAD NOW?", eliza.getResponse("I AM SAD NOW"));
            // HI also appears, but the i am rule comes first in the script. Its third answer is
            // its first again, as it has two.
            Assert.Equal("Why are you HERE?", eliza.getResponse("HI, I AM HERE"));
            Assert.Equal("Hello.", eliza.getResponse("HELLO THERE"));
        }

        [Fact]
        public void APhraseMatchesWholeWordsOnlyElseTheFallbackAnswers()
        {
            Eliza eliza = bot();

            // I AMASS holds I AM, but not as whole words, so the fallback answers with the whole
            // input swapped. AMASS stays because swaps match only words with a space on each side.
            Assert.Equal("Say more about THIS IS WHAT YOU AMASS.", eliza.getResponse("THIS IS WHAT I AMASS"));
            // CHIPS holds HI only inside a word, so the fallback answers, now with its second
            // answer.
            Assert.Equal("Go on.", eliza.getResponse("CHIPS"));
        }

        [Fact]
        public void EachWordIsSwappedOnce()
        {
            Eliza eliza = bot();

            Assert.Equal("Say more about I SAW YOU, AND YOU SAW I.", eliza.getResponse("YOU SAW ME, AND I SAW YOU"));
        }
    }
}
