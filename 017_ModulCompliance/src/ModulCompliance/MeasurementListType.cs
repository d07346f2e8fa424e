namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Measurement types listed by the compliance report
    /// </summary>
    internal enum MeasurementListType
    {
        /// <summary>
        /// Same number as EMeasureType.ComplianceTesting.
        /// </summary>
        ComplianceTestLongTermResult = 3040,
    }
}
