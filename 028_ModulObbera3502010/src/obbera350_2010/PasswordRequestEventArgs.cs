using System;

namespace Obbera.Modul.Obbera350_2010
{
    /// <summary>A tab page asks for the device password; the module answers through OK.</summary>
    public class PasswordRequestEventArgs : EventArgs
    {
        public PasswordRequestEventArgs(bool ok)
        {
            OK = ok;
        }

        /// <summary>
        /// set by the handler to answer; the raiser reads it back after the event returns
        /// </summary>
        public bool OK { get; set; }
    }
}
