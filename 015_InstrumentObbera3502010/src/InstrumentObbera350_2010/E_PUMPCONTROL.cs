/*
 * Pump selector, main, rinse or peristaltic pump, as 0 to 2.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_PUMPCONTROL : sbyte
    {
        MAIN = 0,
        RINSE = 1,
        PERISTALTIC = 2,
    }
}
