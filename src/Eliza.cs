/*
 * Turns user input into a reply. Input is padded and stripped of punctuation. A repeat of the
 * previous input, ignoring case, gets a fixed rebuke. Any other input is answered by the comment
 * set loaded from the stream, and the reply is then tidied of spaces before punctuation.
 */
using System;
using System.IO;

namespace ElizaMobile
{
    class Eliza
    {
        protected string previousInput;
        protected ElizaComments elizaComments;

        public Eliza(System.IO.TextReader stream)
        {
            this.previousInput = string.Empty;
            this.elizaComments = new ElizaComments(stream);
        }

        public string getGreetString()
        {
            return "Hi. I'm Talvolin's cell phone. Tell me your problems!";
        }

        public string getSayGoodByeString()
        {
            return "Bye Bye. It was interesting to talk with a lower intelligence.";
        }

        protected string getRepeatString()
        {
            return "Please don't say it again!";
        }

        public string getResponse(string userInput)
        {
            string clearInput = cleanInput(userInput);

            // The repeat check uses the raw input upper-cased, not the cleaned one, so "Hi!" and
            // "hi" count as different.
            string compareUserInput = userInput.ToUpper();

            if (compareUserInput.Equals(this.previousInput))
            {
                return this.getRepeatString();
            }
            else
            {
                this.previousInput = compareUserInput;
                string output = this.elizaComments.getAnswer(clearInput);
                return Eliza.cleanOutput(output);
            }
        }

        protected static string cleanInput(string input)
        {
            // The added leading and trailing spaces mean the first and last words are bounded by
            // spaces like every other word.
            string clearedInput = " " + input + " ";

            // remove unnecessary characters
            clearedInput = Replace.all(clearedInput, "*", "");
            // '#' is removed first, so any '#' seen later comes only from a comma.
            clearedInput = Replace.all(clearedInput, "#", "");
            clearedInput = Replace.all(clearedInput, ".", "");
            clearedInput = Replace.all(clearedInput, "!", "");
            clearedInput = Replace.all(clearedInput, "?", "");

            // split up the input form ','
            clearedInput = Replace.all(clearedInput, ",", " # ");

            // turn the separator symbols into separate commas
            clearedInput = Replace.all(clearedInput, "#", " , ");

            // erase multiple whitespaces
            clearedInput = Replace.all(clearedInput, "  ", " ");

            // Example: " yes, no " becomes " yes #  no ", then " yes  ,   no ", and collapsing
            // double spaces gives " yes , no ", so each comma stands as a separate word.
            return clearedInput;
        }

        protected static string cleanOutput(string output)
        {
            // Reverses that spacing, e.g. "fine , thanks ." becomes "fine, thanks.".
            output = Replace.all(output, " .", ".");
            output = Replace.all(output, " !", "!");
            output = Replace.all(output, " ?", "?");
            output = Replace.all(output, " ,", ",");
            output = Replace.all(output, "  ", " ");

            return output;
        }
    }
}
