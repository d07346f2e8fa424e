using System;

namespace Obbera.Modul
{
    /// <summary>
    /// Changed Event Args
    /// called to tell parent the changed values of this modul
    /// </summary>
    public class LinkModulEventArgs : EventArgs
    {
        private int modulIndex;

        /// <summary>
        /// Empty args use 0, which no ModulIndex member has; the lowest is InitialPage at 1.
        /// </summary>
        public LinkModulEventArgs()
        {
            // define the empty eventargs
            modulIndex = 0;
        }

        public LinkModulEventArgs(ModulIndex newModulIndex)
        {
            // define the event argument
            modulIndex = (int) newModulIndex;
        }

        public LinkModulEventArgs(int newModulIndex)
        {
            // define the event argument
            modulIndex = newModulIndex;
        }

        /// <summary>
        /// Stored as int so values outside the enum survive the trip. Cast back to ModulIndex where
        /// a member is needed.
        /// </summary>
        public int ModulIndex
        {
            get
            {
                return modulIndex;
            }
            set
            {
                modulIndex = value;
            }
        }
    }
}
