/*
 * FIRST or NEXT selector, 0 and 1, for file loading.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_LOADFILE : sbyte
    {
        FIRST = 0,
        NEXT = 1,
    }
}
