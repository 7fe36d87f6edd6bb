using System;
using System.Collections.Generic;
using System.IO;

namespace Zenvelia.Data.Logging
{
    /// <summary>
    /// Writes every line to the trace and, while DebugMode is on, to a log file in the user's
    /// local application data folder.
    /// </summary>
    public static class Logger
    {
        private static readonly object Lock = new object();

        private static readonly List<string> Buffer = new List<string>();

        /// <summary>
        /// Lines are buffered and written to the file once this many are waiting.
        /// </summary>
        private const int BufferSize = 20;

        private static string LogFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenvelia", "Zenvelia.log");

        public static void TraceLine(string line)
        {
            System.Diagnostics.Trace.WriteLine(line);

            // Settings is null until GetSettings has loaded it, and GetSettings logs before that;
            // a registry that lost the DebugMode value loads without that key.
            var settings = DynamicSettings.Settings as IDictionary<string, object>;
            if (settings == null || !settings.TryGetValue("DebugMode", out object debugMode) || !true.Equals(debugMode))
            {
                return;
            }

            lock (Lock)
            {
                Buffer.Add(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, line));
                if (Buffer.Count >= BufferSize)
                {
                    ForceFlush();
                }
            }
        }

        /// <summary>
        /// Writes out what is buffered.
        /// </summary>
        public static void ForceFlush()
        {
            lock (Lock)
            {
                if (Buffer.Count == 0)
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                File.AppendAllLines(LogFile, Buffer);
                Buffer.Clear();
            }
        }
    }
}
