/*
 * Channel flag codes numbered 0 to 8 in an sbyte, among them the dilution states off, on, info and
 * all.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_CHAN_FLAGS : sbyte
    {
        DILUTION_OFF = 0,
        DILUTION_ON = 1,
        DILUTION_INFO = 2,
        TIME_STAMP_CHANNEL = 3,
        MEASPROG_STATUS = 4,
        AVERAGE_START_TIME_STAMP = 5,
        NOX_FLAG_SWISS = 6,
        DILUTION_ALL = 7,
        INVISIBLE = 8,
    }
}
