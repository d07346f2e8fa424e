namespace ElnoRex
{
    /// <summary>Instrument kinds as the 350 2010 system reports its boxes (Messbox.DeviceType).</summary>
    public enum InstrumentType
    {
        /// <summary>The analyser box that runs measurements and programmes.</summary>
        Probe_System_2000 = (int)DeviceType.DT_obbera350_M_USB,
    }
}
