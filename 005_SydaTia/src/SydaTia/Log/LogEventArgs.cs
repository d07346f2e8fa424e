/*
 * A log entry whose values are fixed at construction: the type, number and text given by the
 * caller, and the local time of creation.
 */
using System;

namespace SydaTia.Log
{
    public class LogEventArgs : EventArgs
    {
        private readonly DateTime m_dateTime;
        private readonly LogType m_type;
        private readonly int m_iNumber;
        private readonly string m_strText;

        public LogEventArgs(LogType type, int number, string text)
        {
            // The entry is stamped when it is built, not when a handler reads it.
            m_dateTime = DateTime.Now;
            m_type = type;
            m_iNumber = number;
            m_strText = text;
        }

        public DateTime DateTime
        {
            get { return m_dateTime; }
        }

        public LogType Type
        {
            get { return m_type; }
        }

        public int Number
        {
            get { return m_iNumber; }
        }

        public string Text
        {
            get { return m_strText; }
        }
    }
}
