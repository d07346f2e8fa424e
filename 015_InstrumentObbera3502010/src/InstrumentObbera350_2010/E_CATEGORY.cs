/*
 * Byte-sized category codes: 0 for NO_ERROR and 7 for AVERAGE_CALC.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_CATEGORY : byte
    {
        NO_ERROR = 0,
        AVERAGE_CALC = 7,
    }
}
