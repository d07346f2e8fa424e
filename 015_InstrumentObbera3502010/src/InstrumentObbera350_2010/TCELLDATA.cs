/*
 * Cell description made of a 32-bit type and serial, a slot byte, a 16-bit unit and a signed
 * exponent, 12 bytes packed.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TCELLDATA
    {
        public uint dwCellType;
        public uint dwSerialNr;
        public byte bySlotNr;
        public ushort wUnit;
        public sbyte byExp;
    }
}
