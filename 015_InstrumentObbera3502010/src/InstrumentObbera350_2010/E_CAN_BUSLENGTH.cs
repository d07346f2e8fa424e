/*
 * Names two CAN bus settings as sbyte values; CAN_LONG and CAN_SLOW share 0, CAN_FAST and
 * CAN_SHORT share 1.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_CAN_BUSLENGTH : sbyte
    {
        CAN_LONG = 0,
        CAN_SLOW = 0,
        CAN_FAST = 1,
        CAN_SHORT = 1,
    }
}
