/*
 * Holds two strings read from consecutive lines of a reader, the original text and its switched
 * form, and exposes them through getters.
 */
using System.IO;

namespace ElizaMobile
{
    class AuxVerb
    {
        protected string original = null;
        protected string switched = null;

        public AuxVerb(TextReader reader)
        {
            this.original = reader.ReadLine();
            this.switched = reader.ReadLine();
        }

        public string getOriginal()
        {
            return original;
        }

        public string getSwitched()
        {
            return switched;
        }
    }
}
