/*
 * Two state bytes followed by the current and maximum 32-bit values, 10 bytes packed.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct MEAS_STATUS
    {
        public byte byMeasState;
        public byte byMeasProgState;
        public uint dwCurrentValue;
        public uint dwMaxValue;
    }
}
