/*
 * Carries a status line from a modul to its parent. Interface.OnStatusText(strText, bImportant)
 * builds it with these two values and raises the StatusText event with it.
 */
using System;

namespace Obbera.Modul
{
    /// <summary>
    /// StatusTextEventArgs
    /// </summary>
    public class StatusTextEventArgs : EventArgs
    {
        private string m_strStatusText;
        private bool m_bImportant;

        /// <summary>
        /// Defaults to an empty text that is not marked important.
        /// </summary>
        public StatusTextEventArgs()
        {
            m_strStatusText = String.Empty;
            m_bImportant = false;
        }

        public StatusTextEventArgs(string strStatusText, bool bImportant)
        {
            m_strStatusText = strStatusText;
            m_bImportant = bImportant;
        }

        public string StatusText
        {
            get
            {
                return m_strStatusText;
            }
            set
            {
                m_strStatusText = value;
            }
        }

        /// <summary>
        /// Set from the bImportant argument of Interface.OnStatusText; nothing here reads it.
        /// </summary>
        public bool Important
        {
            get
            {
                return m_bImportant;
            }
            set
            {
                m_bImportant = value;
            }
        }
    }
}
