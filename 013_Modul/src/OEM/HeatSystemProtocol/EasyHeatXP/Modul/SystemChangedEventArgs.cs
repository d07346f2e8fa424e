using System;

namespace Obbera.Modul
{
    /// <summary>
    /// Changed Event Args
    /// called to tell parent the changed values of this modul
    /// </summary>
    public class SystemChangedEventArgs : EventArgs
    {
        private string systemID;

        /// <summary>
        /// Empty args hold String.Empty as ID. The one-argument constructor stores its value
        /// unchecked, null included.
        /// </summary>
        public SystemChangedEventArgs()
        {
            // define the empty eventargs
            systemID = String.Empty;
        }

        public SystemChangedEventArgs(string SystemID)
        {
            // define the event argument
            systemID = SystemID;
        }

        public string ID
        {
            get
            {
                return systemID;
            }
            set
            {
                systemID = value;
            }
        }
    }
}
