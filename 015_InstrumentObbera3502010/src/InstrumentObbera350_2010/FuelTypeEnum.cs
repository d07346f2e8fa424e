namespace ElnoRex.Obbera350_2010
{
    /// <summary>Kind of fuel, as kept in the fuel flags of the instrument (standard 0x02, wood 0x04, coal 0x01).</summary>
    public enum FuelTypeEnum : byte
    {
        /// <summary>
        /// These ordinals are not the flag bits: Coal is 2 here but 0x01 in the flags.
        /// </summary>
        Standard = 0,
        Wood = 1,
        Coal = 2,
    }
}
