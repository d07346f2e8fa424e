/*
 * Print text slots: three header lines and a footer line, 0 to 3.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_PRINTTEXT : sbyte
    {
        PRN_HEAD_LINE_1 = 0,
        PRN_HEAD_LINE_2 = 1,
        PRN_HEAD_LINE_3 = 2,
        PRN_FOOTLINE = 3,
    }
}
