using System;

namespace Obbera.Modul
{
    /// <summary>
    /// Changed Event Args
    /// called to tell parent the changed values of this modul
    /// </summary>
    public class MeasurementChangedEventArgs : EventArgs
    {
        private string measurementID;

        /// <summary>
        /// Empty args hold String.Empty as ID. The other constructor stores its argument unchecked,
        /// null included.
        /// </summary>
        public MeasurementChangedEventArgs()
        {
            // define the empty eventargs
            measurementID = String.Empty;
        }

        public MeasurementChangedEventArgs(string MeasurementID)
        {
            // define the event argument
            measurementID = MeasurementID;
        }

        /// <summary>
        /// Settable: a handler that changes the ID affects later handlers when the same args are
        /// relayed.
        /// </summary>
        public string ID
        {
            get
            {
                return measurementID;
            }
            set
            {
                measurementID = value;
            }
        }
    }
}
