using System;

namespace Obbera.Modul
{
    /// <summary>
    /// Defines a task changed event args
    /// called to tell parent the changed values of this modul
    /// </summary>
    public class TaskChangedEventArgs : EventArgs
    {
        private string m_strTaskID;

        /// <summary>
        /// Empty args hold String.Empty as ID. The one-argument constructor stores the given task
        /// ID unchecked, null included.
        /// </summary>
        public TaskChangedEventArgs()
        {
            // define the empty eventargs
            m_strTaskID = String.Empty;
        }

        public TaskChangedEventArgs(string strTaskID)
        {
            // define the event argument
            m_strTaskID = strTaskID;
        }

        public string ID
        {
            get
            {
                return m_strTaskID;
            }
            set
            {
                m_strTaskID = value;
            }
        }
    }
}
