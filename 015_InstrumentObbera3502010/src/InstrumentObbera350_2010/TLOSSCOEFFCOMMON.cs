/*
 * Eight floats, fKoeff1 to fKoeff8, in that order, 32 bytes with no padding. TLOSSCOEFF nests this
 * block after its base type.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TLOSSCOEFFCOMMON
    {
        public float fKoeff1;
        public float fKoeff2;
        public float fKoeff3;
        public float fKoeff4;
        public float fKoeff5;
        public float fKoeff6;
        public float fKoeff7;
        public float fKoeff8;
    }
}
