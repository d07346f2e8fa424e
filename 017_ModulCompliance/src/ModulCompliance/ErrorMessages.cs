namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Message numbers of the compliance modul (texts "Error.&lt;number&gt;" in ModulCompliance.resx)
    /// </summary>
    internal enum ErrorMessages
    {
        /// <summary>
        /// Each value selects the resource text "Error.&lt;number&gt;", so renumbering changes the
        /// message shown.
        /// </summary>
        NoUserselected         = 31000,
        StopMeasurement        = 31001,
        MeasurementDataUnsaved = 31002,
    }
}
