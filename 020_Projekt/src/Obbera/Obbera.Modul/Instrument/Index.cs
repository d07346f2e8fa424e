// Module indices (ModulIndex values) by name and number, as LoadDevice links to them.
namespace Obbera.App
{
    public static class Index
    {
        /// <summary>
        /// The suffix after the underscore repeats the value; keep both equal when changing either.
        /// </summary>
        public const int SystemInfo_110 = 110;
        public const int EditSystem_120 = 120;
        public const int Obbera350_3240 = 3240;
        public const int Obbera330_3308 = 3308;
        public const int Obbera350_3580 = 3580;
        public const int LoadDevice_3700 = 3700;
        public const int Obbera560_4150 = 4150;
    }
}
