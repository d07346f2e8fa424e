/*
 * Pump switch state, OFF as 0 and ON as 1.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_PUMPONOFF : sbyte
    {
        OFF = 0,
        ON = 1,
    }
}
