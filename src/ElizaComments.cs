using System;
using System.IO;
using System.Collections;

namespace ElizaMobile
{
    /// <summary>
    /// The bot's script: keyword rules and swap pairs, each block after a "RULE" or "SWAP" line.
    /// A rule with no phrases is the fallback, used when no other rule matches.
    /// </summary>
    class ElizaComments
    {
        protected ArrayList comments;
        protected ArrayList auxVerbs;
        protected Comment fallback;

        public ElizaComments(TextReader reader)
        {
            comments = new ArrayList();
            auxVerbs = new ArrayList();
            fallback = null;

            for (; ; )
            {
                string line = reader.ReadLine();

                if (line == null)
                {
                    break;
                }
                else if (line.Equals("RULE"))
                {
                    Comment comment = new Comment(reader);

                    if (comment.getNumberOfPhrases() == 0)
                    {
                        fallback = comment;
                    }
                    else
                    {
                        comments.Add(comment);
                    }
                }
                else if (line.Equals("SWAP"))
                {
                    auxVerbs.Add(new AuxVerb(reader));
                }
            }
        }//public ElizaComments(TextReader reader)

        /// <summary>
        /// The input comes upper-cased from Eliza.cleanInput, with a space at each end. Rules are
        /// tried in script order; a '*' in the answer gets the text after the matched phrase, or
        /// the whole input for the fallback, with the swap pairs applied.
        /// </summary>
        public string getAnswer(string input)
        {
            for (int i = 0; i < comments.Count; i++)
            {
                Comment comment = (Comment)comments[i];

                for (int j = 0; j < comment.getNumberOfPhrases(); j++)
                {
                    string phrase = " " + comment.getPhrase(j) + " ";
                    int index = input.IndexOf(phrase);

                    if (index != -1)
                    {
                        string rest = input.Substring(index + phrase.Length - 1);
                        return Replace.all(comment.getAnswer(), "*", swap(rest));
                    }
                }
            }

            if (fallback == null)
            {
                return "";
            }

            return Replace.all(fallback.getAnswer(), "*", swap(input));
        }//public string getAnswer(string input)

        /// <summary>
        /// Swaps each pair both ways, I for YOU and YOU for I. A swapped word is marked with '#',
        /// which cleanInput keeps out of the input, so that later pairs leave it alone.
        /// </summary>
        protected string swap(string text)
        {
            for (int i = 0; i < auxVerbs.Count; i++)
            {
                AuxVerb auxVerb = (AuxVerb)auxVerbs[i];

                text = Replace.all(text, " " + auxVerb.getOriginal() + " ", " #" + auxVerb.getSwitched() + " ");
                text = Replace.all(text, " " + auxVerb.getSwitched() + " ", " #" + auxVerb.getOriginal() + " ");
            }

            return Replace.all(text, "#", "");
        }
    }
}
