/*
 * A tube type byte followed by two measured values, tVal1 and tVal2, with no padding.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct MEASPLACEDIMENSIONS
    {
        public byte byTubeType;
        public TMEASVALUE tVal1;
        public TMEASVALUE tVal2;
    }
}
