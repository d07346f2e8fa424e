using System;

namespace Obbera.Mobile
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    /// <summary>Progress of a synchronisation step in percent.</summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Public field set by the sender. Nothing here enforces a range.
        /// </summary>
        public int percentage;
        public Mode mode;
    }
}
