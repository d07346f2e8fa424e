/*
 * Five fuel coefficient floats in the order declared, 20 bytes with no padding.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TFUELSTDCOEFF
    {
        public float fVAGtrMin;
        public float fHu;
        public float fVLMin;
        public float H2OMax;
        public float fSO2Max;
    }
}
