namespace GarlaRo.Common
{
    using System;
    using System.IO;

    /// <summary>
    /// Appends time-stamped lines to one log file under the user's application-data folder, so
    /// that a user can read what failed.
    /// </summary>
    public static class EvdezaMailLogger
    {
        private static readonly object fileLock = new object();

        private static string LogFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdezaMail", "EvdezaMail.log");
            }
        }

        public static void WriteLog(string message)
        {
            try
            {
                lock (fileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // Logging must never break the caller.
            }
        }

        /// <summary>
        /// Writes the exception with its inner exceptions and their stack traces.
        /// </summary>
        public static void WriteException(Exception exception)
        {
            WriteLog("ERROR " + exception);
        }
    }
}
