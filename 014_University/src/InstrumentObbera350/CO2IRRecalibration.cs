/*
 * Holds a CO2-IR recalibration request or state (phase, expected value, remaining seconds) laid
 * out in declared order with no padding, so it can be marshaled as one block. Unset fields stay
 * zero.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350
{
    /// <summary>CO2-IR recalibration state as the 350 keeps it in CAN object OBBERA_CO2_IR_SENSOR (7 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class CO2IRRecalibration
    {
        public CO2IRRecalPhase Phase;
        public float ExpectedValue;
        /// <summary>
        /// No constructor sets this field; it stays 0 until it is assigned or filled by marshaling.
        /// </summary>
        public ushort RemainingSeconds;

        public CO2IRRecalibration()
        {
        }

        public CO2IRRecalibration(CO2IRRecalPhase phase)
        {
            Phase = phase;
        }

        public CO2IRRecalibration(CO2IRRecalPhase phase, float fExpectedValue)
        {
            Phase = phase;
            ExpectedValue = fExpectedValue;
        }
    }
}
