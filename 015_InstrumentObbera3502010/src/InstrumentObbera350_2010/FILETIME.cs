/*
 * Two 32-bit halves, low first, 8 bytes. Helper2010 converts this to and from DateTime.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }
}
