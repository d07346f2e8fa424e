namespace ElnoRex.Obbera350_2010
{
    /// <summary>Measurement types of the 330 family used by the 350 (2010) sensor calls.</summary>
    internal enum T330Types : byte
    {
        /// <summary>
        /// Byte-backed, so casting any other byte gives an unnamed value rather than an error.
        /// </summary>
        MEAS_IA = 0,
    }
}
