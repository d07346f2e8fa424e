/*
 * A packed record made of a class byte, a year/month/day date, dwDeviceID and dwDeviceSN, then the
 * flow and pressure floats. With no padding it totals 21 bytes.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct GSREG_ALIGNSAVE_REG
    {
        public byte byClass;
        public ushort wYear;
        public byte byMonth;
        public byte byDay;
        public uint dwDeviceID;
        public uint dwDeviceSN;
        public float fFlow;
        public float fPressure;
    }
}
