/*
 * System control states DOWN, UP, OFF_ and ACCUCHARGE, numbered 0 to 3.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_SYSCTRL_STATES : sbyte
    {
        DOWN = 0,
        UP = 1,
        OFF_ = 2,
        ACCUCHARGE = 3,
    }
}
