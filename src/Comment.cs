/*
 * Parses one entry from a reader: trigger phrases up to an ANSWER line, then responses up to a
 * blank line or the end of input. Responses are then handed out in rotation.
 */
using System;
using System.IO;
using System.Collections;

namespace ElizaMobile
{
    class Comment
    {
        protected ArrayList phrases;
        protected ArrayList answers;
        protected int answerIndex;

        public Comment(TextReader reader)
        {
            phrases = new ArrayList();
            answers = new ArrayList();
            answerIndex = 0;

            // get the phrases
            for (; ; )
            {
                string phrase = reader.ReadLine();

                // The ANSWER marker is matched case-sensitively and is not stored, while phrases
                // are stored upper-cased.
                if (phrase.Equals("ANSWER"))
                {
                    break;
                }
                else
                {
                    phrases.Add(phrase.ToUpper());
                }
            }

            // get the responses
            for (; ; )
            {
                string line = reader.ReadLine();

                // The end of input also ends the response list, so the last entry needs no
                // trailing blank line.
                if (line == null)
                {
                    break;
                }
                else if (line.Equals(String.Empty))
                {
                    break;
                }
                else
                {
                    answers.Add(line);
                }
            }
        }//public Comment(TextReader reader)

        public string getAnswer()
        {
            string nextResponse;

            if (answers.Count > 0)
            {
                // With three answers, successive calls return answers 0, 1 and 2, and then the
                // index wraps back to 0.
                nextResponse = (string)answers[answerIndex];
                answerIndex++;

                if (answerIndex >= answers.Count)
                {
                    answerIndex = 0;
                }
            }
            else
            {
                // With no answers, an empty string is returned and the index stays at zero.
                nextResponse = "";
            }

            return nextResponse;
        }//public string getAnswer()

        public int getNumberOfPhrases()
        {
            return phrases.Count;
        }

        /// <summary>
        /// i must be below getNumberOfPhrases(), or the ArrayList indexer throws.
        /// </summary>
        public string getPhrase(int i)
        {
            return (string)phrases[i];
        }
    }
}
