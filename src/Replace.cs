using System;

namespace ElizaMobile
{
    class Replace
    {
        /// <summary>
        /// Rescans from the start after each swap, so "a    b" with "  " to " " becomes "a b". A new
        /// text that holds the old one is not rescanned, so "b" to "bb" makes "abc" "abbc".
        /// </summary>
        public static string all(string text, string oldSubString, string newSubString)
        {
            int index = text.IndexOf(oldSubString);

            if (index == -1)
            {
                return text;
            }

            if (newSubString.IndexOf(oldSubString) != -1)
            {
                return text.Substring(0, index) + newSubString + all(text.Substring(index + oldSubString.Length), oldSubString, newSubString);
            }

            return all(text.Substring(0, index) + newSubString + text.Substring(index + oldSubString.Length), oldSubString, newSubString);
        }
    }
}
