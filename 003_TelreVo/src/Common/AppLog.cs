using System;
using System.IO;

namespace TelreVo.Common
{
    /// <summary>
    /// Writes the library's log lines to a daily file in the Logs folder under the application folder.
    /// </summary>
    public static class AppLog
    {
        private static readonly object LockObject = new object();

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string className, string methodName, string message, string details)
        {
            Write("ERROR", className + "." + methodName + ": " + message + (string.IsNullOrEmpty(details) ? string.Empty : " " + details));
        }

        private static void Write(string level, string text)
        {
            try
            {
                string folder = Path.Combine(ApplicationVariables.ApplicationPath ?? AppDomain.CurrentDomain.BaseDirectory, "Logs");
                lock (LockObject)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "TelreVo_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + text + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // a log line that cannot be written must not stop the work it describes
            }
        }
    }
}
