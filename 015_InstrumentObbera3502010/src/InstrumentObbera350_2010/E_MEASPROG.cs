/*
 * Measurement program codes, starting at 1 so that no member has the value 0; the numbers run
 * without gaps up to E_MEASPROG_END.
 */
namespace ElnoRex.Obbera350_2010
{
    internal enum E_MEASPROG : sbyte
    {
        E_MEASPROG_1 = 1,
        E_MEASPROG_2 = 2,
        E_MEASPROG_3 = 3,
        E_MEASPROG_4 = 4,
        E_MEASPROG_5 = 5,
        E_MEASPROG_SOLIDFUEL = 6,
        E_MEASPROG_PRETEST = 7,
        E_MEASPROG_MAINTEST = 8,
        E_MEASPROG_LEAKAGE_RATE = 9,
        E_MEASPROG_E_DP = 10, // 0x0A
        E_MEASPROG_4PA = 11, // 0x0B
        E_MEASPROG_BIMSCHV = 12, // 0x0C
        E_MEASPROG_MIDDLE_I = 13, // 0x0D
        E_MEASPROG_AIRNUMBER = 14, // 0x0E
        E_MEASPROG_CTM_030 = 15, // 0x0F
        E_MEASPROG_CTM_034 = 16, // 0x10
        E_MEASPROG_FOR_ALL_BOXES = 17, // 0x11
        E_MEASPROG_QUICK_START = 18, // 0x12
        E_MEASPROG_PARTICLE = 19, // 0x13
        E_MEASPROG_PARTICLE_TEST = 20, // 0x14
        /// <summary>
        /// END is 21, one past the last program, so a check such as value &lt; E_MEASPROG_END
        /// admits codes 1 to 20.
        /// </summary>
        E_MEASPROG_END = 21, // 0x15
    }
}
