/*
 * Shutdown and wakeup reasons 0 to 5; WAKEUP_NUM_OF is 6, their count, and -1 marks invalid.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_SHUTDOWN_WAKEUP : sbyte
    {
        POWER_OFF = 0,
        REBOOT = 1,
        RESET = 2,
        WAKEUP_FROM_CHARGE = 3,
        FAST = 4,
        VOLTAGE_LOW = 5,
        WAKEUP_NUM_OF = 6,
        WAKEUP_INVALID = -1,
    }
}
