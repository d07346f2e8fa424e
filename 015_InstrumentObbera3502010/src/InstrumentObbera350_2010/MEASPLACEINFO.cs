/*
 * Full description of a measuring place: its header, dimensions and parameters, nested in that
 * order with no padding.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct MEASPLACEINFO
    {
        public MEASPLACEHEADER stMeasPlaceHeader;
        public MEASPLACEDIMENSIONS stDimensions;
        public MEASPLACEPARAMS stMeasParams;
    }
}
