using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// Writes timestamped lines to one log file. Each line is appended and the file closed again,
    /// so the installer can copy or upload the log while it still runs.
    /// </summary>
    public static class Logger
    {
        private static readonly object sLock = new object();
        private static readonly int sProcessId = Process.GetCurrentProcess().Id;
        private static string sLogFilePath;
        private static string sProcessName = "";
        private static bool sIsConsoleEcho;

        /// <summary>
        /// Creates the log's folder. With isConsoleEcho each line is also written to the console.
        /// </summary>
        public static void InitLogAtPath(string logFilePath, string processName, bool isConsoleEcho)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Cannot create the log folder: " + ex.Message);
            }
            sLogFilePath = logFilePath;
            sProcessName = processName;
            sIsConsoleEcho = isConsoleEcho;
        }

        public static void Info(string format, params object[] args)
        {
            Write("INFO", format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("ERROR", format, args);
        }

        /// <summary>
        /// Many messages hold braces of their own (exception texts, JSON), so the text is formatted
        /// only when arguments are given, and a bad format is written as it stands. Logging never
        /// throws, also before InitLogAtPath.
        /// </summary>
        private static void Write(string level, string format, object[] args)
        {
            string message = format ?? "";
            if (args != null && args.Length > 0)
            {
                try
                {
                    message = string.Format(CultureInfo.InvariantCulture, message, args);
                }
                catch (FormatException)
                {
                    message = message + " " + string.Join(" ", args);
                }
            }
            string line = string.Format("{0} {1} {2} {3}: {4}",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                sProcessName, sProcessId, level, message);
            lock (sLock)
            {
                try
                {
                    if (sIsConsoleEcho)
                    {
                        Console.WriteLine(line);
                    }
                    if (sLogFilePath != null)
                    {
                        File.AppendAllText(sLogFilePath, line + Environment.NewLine);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
