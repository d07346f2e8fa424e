namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Column index of the measure data table
    /// </summary>
    internal enum MeasureChannel
    {
        /// <summary>
        /// Values are column indices, so they must follow the table's column order.
        /// </summary>
        Phase = 0,
        Time  = 1,
    }
}
