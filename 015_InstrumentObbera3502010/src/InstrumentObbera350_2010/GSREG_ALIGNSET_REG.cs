/*
 * Channel and index bytes, then the fRawTgtVal and fNormTgtVal floats, 10 bytes packed.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct GSREG_ALIGNSET_REG
    {
        public byte byChan;
        public byte byIndex;
        public float fRawTgtVal;
        public float fNormTgtVal;
    }
}
