/*
 * Measurement phases 0 to 5; MEAS_STATE_MAX_PHASE (6) equals their count, and -1 marks unknown.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_MEAS_STATES : sbyte
    {
        MEAS_STATE_INIT = 0,
        MEAS_STATE_EL_CALIBRATION = 1,
        MEAS_STATE_MEASURE = 2,
        MEAS_STATE_CALIBRATION = 3,
        MEAS_STATE_GAS_CHECK = 4,
        MEAS_STATE_ASSEMBLY = 5,
        MEAS_STATE_MAX_PHASE = 6,
        MEAS_STATE_UNKNOWN = -1,
    }
}
