using System;

namespace Obbera.Modul.HeatingSystem
{
    /// <summary>
    /// Arguments of the finished event of the system masks: the ID of the saved system.
    /// </summary>
    class SystemFinishedEventArgs : EventArgs
    {
        public SystemFinishedEventArgs(string strSystemID)
        {
            ActualSystemID = strSystemID;
        }

        /// <summary>
        /// Set once by the constructor and read-only afterwards.
        /// </summary>
        public string ActualSystemID { get; private set; }
    }
}
