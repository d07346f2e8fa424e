namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Testing methods compared with Config.ComplianceTestingMethod
    /// </summary>
    internal static class TakingType
    {
        /// <summary>CTM-034: repeatability and pre-check are part of the test</summary>
        internal const int Precheck = (int)TestMethod.CTM034;
    }
}
