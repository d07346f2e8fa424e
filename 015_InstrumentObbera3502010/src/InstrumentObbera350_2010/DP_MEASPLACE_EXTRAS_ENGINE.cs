/*
 * Same layout as the burner record: the place position followed by one float, stHorsePowerExtras.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct DP_MEASPLACE_EXTRAS_ENGINE
    {
        public MEASPLACEPOS stMeasPlacePos;
        public float stHorsePowerExtras;
    }
}
