/*
 * Recalibration mode, 32-bit cell id and calibration data, packed in that order.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TSENSORRECALDATA
    {
        public E_RECAL byCalMode;
        public uint dwCellID;
        public TCALIBRATIONDATA tCalData;
    }
}
