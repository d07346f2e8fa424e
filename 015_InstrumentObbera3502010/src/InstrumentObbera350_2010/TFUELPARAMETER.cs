/*
 * A fuel flag byte, then the O2 reference/CO2 maximum pair, the standard coefficients and the loss
 * coefficients, nested with no padding.
 */
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    internal struct TFUELPARAMETER
    {
        public byte byFuelFlags;
        public TO2REFCO2MAX tO2RefCO2Max;
        public TFUELSTDCOEFF tFuelStdCoeff;
        public TLOSSCOEFF tLossCoeff;
    }
}
