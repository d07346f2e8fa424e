/*
 * Filter choices numbered 0 to 3 in an sbyte.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_FILTER : sbyte
    {
        FILTER_ALL = 0,
        FILTER_USER = 1,
        FILTER_MEAS = 2,
        FILTER_NONEDUPLICATE = 3,
    }
}
