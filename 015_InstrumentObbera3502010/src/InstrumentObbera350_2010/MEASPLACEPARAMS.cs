/*
 * Packed measuring place parameters: a 16-bit fuel id and the float fKFactor, followed by eight
 * TMEASVALUE entries. Each entry carries its own unit and exponent.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct MEASPLACEPARAMS
    {
        public ushort fuelID;
        public float fKFactor;
        public TMEASVALUE tPitotTubeFactor;
        public TMEASVALUE tVLTemp;
        public TMEASVALUE tVLDewPoint;
        public TMEASVALUE tVLHumidity;
        public TMEASVALUE tPressureAbs;
        public TMEASVALUE tPressureBarom;
        public TMEASVALUE tPressureDiff;
        public TMEASVALUE tAltitude;
    }
}
