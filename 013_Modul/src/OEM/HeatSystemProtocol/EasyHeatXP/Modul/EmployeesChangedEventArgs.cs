using System;

namespace Obbera.Modul
{
    /// <summary>
    /// Defines an employee changed event args
    /// called to tell parent the changed values of this modul
    /// </summary>
    public class EmployeeChangedEventArgs : EventArgs
    {
        private string m_strEmployeeID;

        /// <summary>
        /// Empty args hold String.Empty as ID. The one-argument constructor stores the given ID
        /// unchecked, null included.
        /// </summary>
        public EmployeeChangedEventArgs()
        {
            // define the empty eventargs
            m_strEmployeeID = String.Empty;
        }

        public EmployeeChangedEventArgs(string strEmployeeID)
        {
            // define the event argument
            m_strEmployeeID = strEmployeeID;
        }

        /// <summary>
        /// Settable, so a handler can change the ID that later handlers of the same raise see.
        /// </summary>
        public string ID
        {
            get
            {
                return m_strEmployeeID;
            }
            set
            {
                m_strEmployeeID = value;
            }
        }
    }
}
