namespace ElnoRex.Obbera350_2010
{
    internal enum E_MEMEXTRAID : sbyte
    {
        FLUEGAS_BASEXPARAM = 0,
        FLUEGAS_SMOKENUMBERPARAM = 1,
        FLUEGAS_LOGGERPARAM = 2,
        FLUEGAS_XMEAN_I_DECISION = 3,
        OBJECT_ADRESS = 4,
        BARCODE = 5,
        FLUEGAS_FUELPARAM = 6,
        BURNER = 7,
        FLUEGAS_XMEAN_I_TIMES = 8,
        FLUEGAS_NOX_SURCHARGE = 9,
        BOILERPOWER = 10, // 0x0A
        FLUEGAS_SMOKENUMBERTMEAS = 11, // 0x0B
        BRITISH_STD = 12, // 0x0C
        LET_BY = 13, // 0x0D
        TIGHTNESS_GB = 14, // 0x0E
        COAMB_GB = 15, // 0x0F
        MEASLOGGER = 16, // 0x10
        HZGCHECK_SURFACE = 17, // 0x11
        HZGCHECK_VENTILLOSS = 18, // 0x12
        HZGCHECK_MEMINFO = 19, // 0x13
        OTHERBOX_INFO = 20, // 0x14
        PROGRAM_INFO = 21, // 0x15
        CTM_MEAN_VALS = 22, // 0x16
        HORSEPOWER_ENGINE = 23, // 0x17
        HORSEPOWER_BURNER = 24, // 0x18
        BIMSCHV = 25, // 0x19
        USER_VIEWS = 26, // 0x1A
        MEASCACHE = 27, // 0x1B
        WALLHEATER_OIL = 28, // 0x1C
        WALLHEATER_STANDARD = 29, // 0x1D
        WALLHEATER_QUALICERT = 30, // 0x1E
        FLUEGAS_NO2_ADDITION = 31, // 0x1F
        PARTICLE = 32, // 0x20
        LEAKVOLUME_OR_FR_MPL = 33, // 0x21
        EQUIPMENTDATA_OR_FR_PRT = 34, // 0x22
        CYCLE = 35, // 0x23
        T324 = 36, // 0x24
        /// <summary>
        /// 37 equals the count of the IDs 0 to 36 before it.
        /// </summary>
        END = 37, // 0x25
        /// <summary>
        /// The backing type is sbyte, so this is -1, stored as the single byte 0xFF; the hex note
        /// shows -1 widened to 32 bits.
        /// </summary>
        COMPLETE = -1, // 0xFFFFFFFF
    }
}
