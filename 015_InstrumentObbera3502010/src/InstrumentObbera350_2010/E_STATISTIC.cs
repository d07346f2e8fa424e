/*
 * Statistic selector: current, minimum, maximum or mean value.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_STATISTIC : sbyte
    {
        STATISTIC_CURRENT = 0,
        STATISTIC_MIN = 1,
        STATISTIC_MAX = 2,
        STATISTIC_MEAN = 3,
    }
}
