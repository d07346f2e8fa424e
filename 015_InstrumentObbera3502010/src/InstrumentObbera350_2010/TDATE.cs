/*
 * A date stored as a 16-bit year plus byte month and day, 4 bytes packed.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TDATE
    {
        public ushort wYear;
        public byte byMonth;
        public byte byDay;
    }
}
