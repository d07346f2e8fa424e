/*
 * Recalibration modes 0 to 5, four of which carry the IR prefix.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_RECAL : sbyte
    {
        Normal = 0,
        Thin = 1,
        IROffset = 2,
        IRSpan = 3,
        IRCancel = 4,
        IRClearDirtyBit = 5,
    }
}
