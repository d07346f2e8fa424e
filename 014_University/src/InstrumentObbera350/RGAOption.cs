namespace ElnoRex.Obbera350
{
    /// <summary>Option bits of the 350 RGA (Obbera350.OptionsRGA).</summary>
    [System.Flags]
    public enum RGAOption
    {
        /// <summary>
        /// Flags enum: test a bit with bitwise AND, since values may be combined.
        /// </summary>
        OPTION_WOODGAS = 0x0001,
    }
}
