/*
 * Loss coefficient base choices D, GB and USA, numbered 0 to 2.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_LOSSCOEFF_BASE : sbyte
    {
        D = 0,
        GB = 1,
        USA = 2,
    }
}
