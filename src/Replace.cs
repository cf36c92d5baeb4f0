using System;

namespace ElizaMobile
{
    class Replace
    {
        /// <summary>
        /// Rescans from the start after each swap, so "a    b" with "  " to " " becomes "a b".
        /// </summary>
        public static string all(string text, string oldSubString, string newSubString)
        {
            int index = text.IndexOf(oldSubString);

            if (index == -1)
            {
                return text;
            }

            return all(text.Substring(0, index) + newSubString + text.Substring(index + oldSubString.Length), oldSubString, newSubString);
        }
    }
}
