namespace ElnoRex
{
    /// <summary>Test gas of a gas pipe test as the protocol's GasType element holds it.</summary>
    public static class GasType
    {
        /// <summary>
        /// Values 10 to 29 are unused; G30 to G32 match their names.
        /// </summary>
        public const int G20 = 0, G21 = 1, G25 = 2, ERDG_L = 3, ERDG_H = 4, Air = 5, CO2 = 6, User1 = 7, CityGas = 8, LPG = 9,
            G30 = 30, G31 = 31, G32 = 32;
    }
}
