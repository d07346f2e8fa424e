/*
 * Keys for temperature values in GC configuration data, numbered 1 to 11; since no member is 0,
 * default(E_GCConfigData) matches none of them.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_GCConfigData : sbyte
    {
        eGC_fTempPeltierOn = 1,
        eGC_fTempPeltierOff = 2,
        eGC_fTempFanOn = 3,
        eGC_fTempFanOf = 4,
        eGC_fTempGCLow = 5,
        eGC_fTempGCHigh = 6,
        eGC_fTempAmbientGC = 7,
        eGC_fTempDelta = 8,
        eGC_fTempAmbientCTrap = 9,
        eGC_fTempBoard = 10, // 0x0A
        eGC_fTempBoardOverheating = 11, // 0x0B
    }
}
