/*
 * Event data carrying a measurement ID; the parameterless constructor starts it as an empty string
 * instead of null.
 */
using System;
namespace Obbera.Modul.Compliance
{
    public class MeasurementIDEventArgs : EventArgs
    {
        public string MeasurementID { get; set; }

        public MeasurementIDEventArgs()
        {
            MeasurementID = String.Empty;
        }
       
        public MeasurementIDEventArgs(string measID)
        {
            MeasurementID = measID;
        }
    }
}
