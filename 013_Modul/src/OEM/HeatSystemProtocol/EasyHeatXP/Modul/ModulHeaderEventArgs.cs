/*
 * Carries a header text from a modul to its parent. Interface.OnModulHeader wraps the string in
 * this object and raises the ModulHeader event with it.
 */
using System;

namespace Obbera.Modul
{
    /// <summary>
    /// ModulHeaderEventArgs
    /// </summary>
    public class ModulHeaderEventArgs : EventArgs
    {
        private string m_strModulHeader;

        public ModulHeaderEventArgs()
        {
            // Starts empty rather than null.
            m_strModulHeader = String.Empty;
        }

        public ModulHeaderEventArgs(string strHeader)
        {
            m_strModulHeader = strHeader;
        }

        public string Text
        {
            get
            {
                return m_strModulHeader;
            }
            set
            {
                m_strModulHeader = value;
            }
        }
    }
}
