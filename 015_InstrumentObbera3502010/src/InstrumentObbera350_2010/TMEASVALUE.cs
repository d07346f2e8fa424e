/*
 * A UFLOATINT value, which Configuration reads as fValue, with a 16-bit unit and a signed
 * exponent.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TMEASVALUE
    {
        public UFLOATINT Value;
        public ushort wUnit;
        public sbyte byExp;
    }
}
