namespace ElnoRex
{
    /// <summary>Pressure mode: absolute pressure from the altitude, or relative pressure.</summary>
    public enum PressureModes
    {
        /// <summary>
        /// Values follow PressureMode so casts between the two keep their meaning.
        /// </summary>
        PRESSURE_MODE_ALTITUDE = PressureMode.PAbs,
        PRESSURE_MODE_P_REL = PressureMode.PRel,
    }
}
