using System;
using System.IO;

namespace GProfile
{
    /// <summary>
    /// The debug log that the Options page switches on: one line a call in debug.txt next to the
    /// program. It never throws, whatever thread calls it.
    /// </summary>
    public static class Debug
    {
        static object sync = new object();

        public static void W(string source, string text)
        {
            if (!Variables.Debug)
                return;
            try
            {
                lock (sync)
                    File.AppendAllText(Functions.StartupPath + "\\debug.txt",
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + source + "] " + text + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
