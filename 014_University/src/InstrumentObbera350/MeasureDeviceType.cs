namespace ElnoRex.Obbera350
{
    /// <summary>Probe types on the 350 CAN bus (not analyser boxes).</summary>
    public enum MeasureDeviceType
    {
        /// <summary>
        /// Explicit codes; existing values must stay fixed when members are added.
        /// </summary>
        Probe = 1100,
        ProbeNPT = 1101,
        ProbeBarcode = 1102,
    }
}
