using System;

namespace Obbera.Modul
{
    /// <summary>
    /// Defines the changed event args for the modul state
    /// </summary>
    public class StateEventArgs : EventArgs
    {
        private bool m_bEnabledState;

        /// <summary>
        /// Empty args report the modul as disabled (false).
        /// </summary>
        public StateEventArgs()
        {
            // define the empty eventargs
            m_bEnabledState = false;
        }

        public StateEventArgs(bool bEnabled)
        {
            // define the event argument
            m_bEnabledState = bEnabled;
        }

        /// <summary>
        /// Settable, so a handler can alter what later handlers of the same raise see.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return m_bEnabledState;
            }
            set
            {
                m_bEnabledState = value;
            }
        }
    }
}
