/*
 * A file position followed directly by one type byte, 13 bytes packed.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct FILEPOSINFOADD
    {
        public FILEPOSINFO stFilePosInfo;
        public byte byType;
    }
}
