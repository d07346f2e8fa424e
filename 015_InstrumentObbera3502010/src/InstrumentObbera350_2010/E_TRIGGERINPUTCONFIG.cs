/*
 * Trigger input setting: disabled, or fire on a falling or rising edge.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_TRIGGERINPUTCONFIG : sbyte
    {
        TRIGGER_DISABLED = 0,
        FALLING_EDGE = 1,
        RISING_EDGE = 2,
    }
}
