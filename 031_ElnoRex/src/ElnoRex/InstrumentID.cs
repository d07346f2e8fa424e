/*
 * Instrument numbers as an enum and as int constants; members with matching names share a value,
 * e.g. 330 or 3502010, and only TypeDevice also holds 320 and 324.
 */
namespace ElnoRex
{
    /// <summary>Instrument numbers the read and load modules keep as their device.</summary>
    public enum InstrumentID
    {
        Obbera312_3xx = 312,
        Obbera314_3xx = 314,
        Obbera330Series = 330,
        Obbera350_3xx = 350,
        Obbera560_120 = 560,
        Obbera350_3502xxx = 3502010,
    }

    public static class TypeDevice
    {
        public const int Obbera312 = 312;
        public const int Obbera314 = 314;
        public const int Obbera320 = 320;
        public const int Obbera324 = 324;
        public const int Obbera330 = 330;
        public const int Obbera350 = 350;
        public const int Obbera560 = 560;
        public const int Obbera350XL2010 = 3502010;
    }
}
