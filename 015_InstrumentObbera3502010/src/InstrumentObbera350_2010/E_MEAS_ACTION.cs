/*
 * Measurement actions sent as sbyte codes, with two limit markers mixed in.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_MEAS_ACTION : sbyte
    {
        MEAS_START = 0,
        MEAS_STOP = 1,
        MEAS_CANCEL = 2,
        MEAS_ZERO = 3,
        MEAS_RINSE = 4,
        /// <summary>
        /// Equals 5, the number of actions listed before it; MEAS_MAX_VIEW_ACTIONS likewise equals
        /// 9.
        /// </summary>
        MEAS_MAX_ACTIONS = 5,
        MEAS_ZERO_FORCE = 6,
        MEAS_RINSE_FORCE = 7,
        MEAS_VIEW_SAVE = 8,
        MEAS_MAX_VIEW_ACTIONS = 9,
    }
}
