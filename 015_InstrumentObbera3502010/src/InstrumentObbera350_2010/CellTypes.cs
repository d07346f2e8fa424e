/*
 * Builds uint cell type ids from SensSubClassGas gas values. Each variant is its base gas value
 * with extra low bits OR-ed in. A few ids are fixed constants that are not derived from the gas
 * values.
 */
namespace ElnoRex.Obbera350_2010
{
    /// <summary>Sensor cell types of the 350 (2010): the gas sub class sits in the bits of SensSubClassGas.MASK.</summary>
    public enum CellTypes : uint
    {
        None = 0,
        O2 = SensSubClassGas.O2,
        CO = SensSubClassGas.CO,
        COH2 = SensSubClassGas.COH2,
        NO = SensSubClassGas.NO,
        NO2 = SensSubClassGas.NO2,
        SO2 = SensSubClassGas.SO2,
        CO2 = SensSubClassGas.CO2,
        CXHY = SensSubClassGas.CXHY,
        H2S = SensSubClassGas.H2S,
        NO_NO2 = SensSubClassGas.NO2_NO,
        COH2_LOW = SensSubClassGas.COH2_Low,
        NO_LOW = SensSubClassGas.NO_Low,
        SO2_LOW = SensSubClassGas.SO2_Low,
        /// <summary>
        /// Setting 0x0100 marks the IR variant of CO2. If CO2 already had that bit set, CO2_IR
        /// would equal CO2.
        /// </summary>
        CO2_IR = CO2 | 0x0100,
        /// <summary>
        /// Setting 0x0200 marks the digital variants of CXHY, H2S and NO2.
        /// </summary>
        CXHY_Digital = CXHY | 0x0200,
        H2S_Digital = H2S | 0x0200,
        NO2_Digital = NO2 | 0x0200,
        /// <summary>
        /// The values 0x0001 to 0x0003 OR-ed onto NO (and 0x0001 onto SO2) name the specific sensor
        /// variants.
        /// </summary>
        NO_LNO5 = NO | 0x0001,
        NO_LNO5i = NO | 0x0002,
        NO_TNFxi = NO | 0x0003,
        SO2_TSF = SO2 | 0x0001,
        SensorMask = SensSubClassGas.MASK,
        /// <summary>
        /// Flow is a fixed hexadecimal id and is not built from SensSubClassGas.
        /// </summary>
        Flow = 0x0B010000,
        // full cell type ids and part numbers of the sensors (sensor colours)
        ZA3264872 = 3264872, ZA3264873 = 3264873, ZA3264874 = 3264874, ZA3264897 = 3264897, ZA3264878 = 3264878, ZA3264883 = 3264883,
        ZA3264884 = 3264884, ZA3264885 = 3264885, ZA3264886 = 3264886, ZA3264919 = 3264919, ZA3264920 = 3264920, ZA3273214 = 3273214,
        ZA3264923 = 3264923, ZA168304641 = 168304641, ZA168370177 = 168370177, ZA168566785 = 168566785, ZA168566786 = 168566786,
    }
}
