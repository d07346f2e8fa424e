/*
 * One process-wide instance holds the file path and an on/off flag; the static LogInfo and
 * LogError append lines through it.
 */
using System;
using System.IO;

namespace SydaTia.Log
{
    /// <summary>Writes time-stamped lines into a log file in the temporary folder while logging is enabled.</summary>
    public class TextLogger
    {
        private static TextLogger s_instance;
        private readonly string m_strFileName;
        private readonly bool m_bActive;

        protected TextLogger(string fileName, bool active)
        {
            m_strFileName = Path.Combine(Path.GetTempPath(), fileName);
            m_bActive = active;
        }

        public static void InitInstance(string fileName, bool active)
        {
            // Only the first call takes effect; later calls with another name or flag are ignored.
            if (s_instance == null)
                s_instance = new TextLogger(fileName, active);
        }

        public static void LogInfo(string text)
        {
            Write("INFO:   ", text);
        }

        public static void LogError(string text)
        {
            Write("ERROR:  ", text);
        }

        private static void Write(string prefix, string text)
        {
            // Before InitInstance, or while logging is inactive, lines are dropped without an
            // error.
            if (s_instance == null || !s_instance.m_bActive)
                return;
            try
            {
                // Each line holds a timestamp to the millisecond, the padded prefix and then the
                // text; an IOException drops the line instead of reaching the caller.
                File.AppendAllText(s_instance.m_strFileName,
                    DateTime.Now.ToString("yyyy_MM_dd HH:mm:ss.fff") + " " + prefix + " " + text + Environment.NewLine);
            }
            catch (IOException)
            {
            }
        }
    }
}
