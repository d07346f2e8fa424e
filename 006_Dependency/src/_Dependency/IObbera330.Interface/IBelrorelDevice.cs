namespace ElnoRex.Obbera330General
{
    /// <summary>
    /// Cell codes. Legacy cells use single-byte codes and the profi sensors use 32-bit codes. The
    /// enum stays int-backed; every value is below int.MaxValue.
    /// </summary>
    public enum CellTypes
    {
        O2      = 0x0A, //   10, // 0x0A
        // pressure and draught cells of other versions
        M200 = 0x40, SCD = 0x41, DCD = 0x42, TCD = 0x43, HCD = 0x44,
        COH2    = 0x0B, //   11, // 0x0B
        NO      = 0x0C, //   12, // 0x0C
        NO2     = 0x0D, //   13, // 0x0D

        //
        // DON-48:
        //
        SO2     = 0x0E, //   14, // 0x0E
        CO2     = 0x0F, //   15, // 0x0F

        //
        // DON-59
        //
        COH2_LONG = 0x10,   //   16, // 0x10
        O2_LONG = 0x11,     //   17, // 0x11
        CXHY_300P = 0x12,   //   18, // 0x12
        CXHY_4P = 0x13,     //   19, // 0x13
        H2S = 0x14,         //   20, // 0x14
        COH2_LOW = 0x15,    //   21, // 0x15
        NO_LOW = 0x16,      //   22, // 0x16
        CO2_IR = 0x17,      //   23, // 0x17
        CXHY_IR = 0x18,     //   24, // 0x18

        //
        // New Devices as of 13.05.2013
        //
        GASWEG_COH2 = 0x19,     //   25, // 0x19
        CO = 0x1A,              //   26, // 0x1A
        CO_LONG = 0x1B,         //   27, // 0x1B,
        NO_LONG = 0x1C,         //   28, // 0x1C
        NO_LOW_LONG = 0x1D,     //   29, // 0x1D

        //
        // PROFI SENSORS FOR OBBERA 300Profi
        //
        O2_0393_0000 = 0x0A012001,  // 167845889    // o2 0393/0000
        O2_0393_0001 = 0x0A012002,  // 167845890    // o2 0393/0001
        O2_0393_0002 = 0x0A012003,  // 167845891    // o2 0393/0002

        CO_Digital = 0x0A022001,    // 167911425

        COH2_LCO5 = 0x0A032001,     // 167976961    // coh2 0393/0000    – co low 0-5 0393/2050
        COH2_TCHi = 0x0A032002,     // 167976962    // coh2 0393/0001          -co hi (500ppm) coh2 hi 0393/1050
        COH2_TCHx = 0x0A032003,     // 167976963    // coh2 0393/0002    -co extrahi (5000ppm) 0393/3050

        NO_0393_0150 = 0x0A042001,  // 168042497    // no 0393/0150 std
        NO_0393_0151 = 0x0A042002,  // 168042498    // no 0393/0151 low
        NO_0393_0152 = 0x0A042003,  // 168042499    // no 0393/0152 hiw (2000ppm)
        NO_0393_0153 = 0x0A042004,  // 168042500    // no 0393/0153 x-hiw (3000ppm)

                                                                //  no2 0393/0160     nox len 50mm
                                                                //  no2 0393/0161     nox len 130mm
        NO2_Digital = 0x0A052001,   // 168108033    // NO2 messzelle

        SO2_TSF = 0x0A062001,       // 168173569

        CO2_Digital = 0x0A072001,   // 168239105    // CO2 0393/0240 bzw 0393/0241 (?)

        CXHY_Digital = 0x0A082001,  // 168304641    // CxHy 0393/2310 bzw 0393/2311  (?)

        H2S_Digital = 0x0A092001,   // 168370177
    }
}
