using System;
using System.IO;
using System.Reflection;

namespace ElizaMobile
{
    class Utility
    {
        /// <summary>
        /// The folder of the running program, with no trailing separator: callers append "\\file".
        /// </summary>
        public static string GetAppPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
    }
}
