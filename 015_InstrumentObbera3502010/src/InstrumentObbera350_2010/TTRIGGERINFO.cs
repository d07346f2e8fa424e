/*
 * Trigger input mode, 32-bit ident, float threshold and condition byte, packed in that order.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TTRIGGERINFO
    {
        public E_TRIGGERINPUTCONFIG Mode;
        public uint dwIdent;
        public float fThreshold;
        public byte byCondition;
    }
}
