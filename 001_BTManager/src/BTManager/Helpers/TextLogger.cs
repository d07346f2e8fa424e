/*
 * Appends timestamped, prefixed lines to a log file in the system temp folder through one shared
 * instance. InitInstance must run before LogInfo, LogError or LogWarning, because these call
 * straight into the stored instance. Logging is on when the environment variable or the
 * InitInstance flag enables it.
 */
using System;
using System.IO;

namespace Obbera.Bluetooth
{
    public class TextLogger
    {
        public static string LOGVARIABLE="OBBERA_BTMANAGER_LOG";
        
        public string LogFileName { get; set; }

        public bool IsLoggerActive { get; set; }
        
        private static TextLogger TheLogger { get; set; }
        
        private static TextLogger Instance
        {
            get { return TheLogger; }
        }

        public static void InitInstance(string logFileName, bool loggingEnabled = false)
        {
            // Only the first call creates the logger; later calls keep the first file name and
            // flag.
            if (TheLogger == null)
            {
                TheLogger = new TextLogger(logFileName);
                // The flag is OR-ed, so passing false never turns off logging already enabled by
                // the environment variable.
                TheLogger.IsLoggerActive |= loggingEnabled;
            }
        }

        protected TextLogger(string logFileName)
        {
            LogFileName = logFileName;
            string isActive = Environment.GetEnvironmentVariable(LOGVARIABLE);
            if (isActive != null)
            {
                // Enabled by "1" or "true" in any letter case; any other value leaves logging off.
                if (isActive.Equals("1") || isActive.ToUpper().Equals("TRUE"))
                {
                    IsLoggerActive = true;
                }
            }

            LogFileName = Path.Combine(Path.GetTempPath(), LogFileName);
        }

        public static void LogInfo(string logText)
        {
            TheLogger.Log("INFO:   ", logText);
        }        
        
        public static void LogError(string logText)
        {
            TheLogger.Log("ERROR:  ", logText);
        }
        
        public static void LogWarning(string logText)
        {
            TheLogger.Log("WARNING:", logText);
        }

        private void Log(string prefix, string logText)
        {
            if (!IsLoggerActive)
            {
                return;
            }

            try
            {
                // The file is reopened in append mode for each line, and any write failure is
                // swallowed, so logging never throws to callers.
                using (TextWriter tw = new StreamWriter(LogFileName, true))
                {
                    String timestamp = String.Format("{0} {1} {2}", DateTime.Now.ToString("yyyy_MM_dd HH:mm:ss.fff"), prefix, logText);
                    tw.WriteLine(timestamp);
                    tw.Close();
                }
            }
            catch (Exception) {
            }
        }

    }
}
