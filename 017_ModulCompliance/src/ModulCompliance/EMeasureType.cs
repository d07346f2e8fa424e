namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Measure type of a compliance source test
    /// </summary>
    internal enum EMeasureType
    {
        /// <summary>
        /// Shares its value with MeasurementListType.ComplianceTestLongTermResult.
        /// </summary>
        ComplianceTesting = 3040,
    }
}
