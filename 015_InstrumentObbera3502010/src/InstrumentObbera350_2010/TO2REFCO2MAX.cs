/*
 * Two floats, fO2Ref then fCO2Max, 8 bytes with no padding.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TO2REFCO2MAX
    {
        public float fO2Ref;
        public float fCO2Max;
    }
}
