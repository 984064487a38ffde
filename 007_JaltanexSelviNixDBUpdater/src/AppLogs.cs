#region NameSpaces...
using System;
using System.IO;
using Jaltanex.SelviNix.DBUpdater;
#endregion
namespace Jaltanex.SelviNix.AppUpdater
{
    /// <summary>
    /// Log of the updater: one file a day in LogFiles beside the updater.
    /// </summary>
    public static class AppLogs
    {
        private static readonly object _lock = new object();

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string className, string methodName, string error, string details)
        {
            Write("ERROR", className + " -> " + methodName + ": " + error + (string.IsNullOrEmpty(details) ? string.Empty : " (" + details + ")"));
        }

        private static void Write(string level, string message)
        {
            try
            {
                lock (_lock)
                {
                    string folder = Path.Combine(CommonUnitity.SystemBinUrl, "LogFiles");
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "DBUpdater_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // a log that cannot be written must not stop the update
            }
        }
    }
}
