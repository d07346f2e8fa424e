/*
 * A 32-bit ident followed by the flag and con bytes, 6 bytes packed.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TCHANNELINFO
    {
        public uint dwIdent;
        public byte byFlags;
        public byte byCon;
    }
}
