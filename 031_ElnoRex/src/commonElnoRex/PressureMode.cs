namespace ElnoRex
{
    /// <summary>Pressure mode of the instrument (Device.PressureMode, the protocol's PressureMode element).</summary>
    public static class PressureMode
    {
        /// <summary>
        /// PressureModes takes its values from these, so change both together.
        /// </summary>
        public const int PAbs = 0, PRel = 1;
    }
}
