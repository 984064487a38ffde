/*
 * Appends timestamped lines to a daily log file, RentaRa_yyyy-MM-dd.log, in the Logs folder under
 * ApplicationVariables.ApplicationPath. Info and both Error overloads only format a message and
 * pass it to Write, which serialises writers with one lock and swallows any failure.
 */
using System;
using System.IO;

namespace RentaRa.Common
{
    /// <summary>
    /// The program's log: one text file a day in the Logs folder under the application folder.
    /// </summary>
    public static class AppLog
    {
        #region Private Fields

        private static readonly object _lock = new object();

        #endregion Private Fields

        #region Public Properties

        public static string LogFolder => Path.Combine(ApplicationVariables.ApplicationPath, "Logs");

        /// <summary>
        /// Computed on each read, so a write after midnight goes into the next day's file.
        /// </summary>
        public static string LogFilePath => Path.Combine(LogFolder, "RentaRa_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");

        #endregion Public Properties

        #region Public Methods

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(string sClassName, string sMethodName, string sErrorMessage, string details = "")
        {
            // e.g. class "App", method "LoadSettings", message "boom" and empty details give
            // "App.LoadSettings: boom".
            Write("ERROR", sClassName + "." + sMethodName + ": " + sErrorMessage + (string.IsNullOrEmpty(details) ? "" : " " + details));
        }

        #endregion Public Methods

        #region Private Methods

        private static void Write(string level, string message)
        {
            try
            {
                lock (_lock)
                {
                    // Creating the folder on every write does nothing when it exists and recreates
                    // it if it was removed.
                    Directory.CreateDirectory(LogFolder);
                    File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // the log must never stop the program
            }
        }

        #endregion Private Methods
    }
}
