/*
 * Returns the fixed list of fuel names, each localized through the given resource manager.
 */
using System.Resources;
using DalmeRex;
using SydaTia;

namespace Obbera.Modul.HeatingSystem
{
    /// <summary>
    /// The fuels offered for a furnace, in the user's language.
    /// </summary>
    static class DefaultFuels
    {
        private static readonly string[] s_astrKeys = { "Fuel.BrownCoal", "Fuel.HardCoal", "Fuel.CokeOvenGas", "Fuel.TownGas", "Fuel.TestGas",
            "Fuel.HeatingOil1", "Fuel.HeatingOil2", "Fuel.NaturalGasL", "Fuel.NaturalGasH", "Fuel.Diesel", "Fuel.ButaneGas",
            "Fuel.PropaneGas", "Fuel.Wood", "Fuel.Pellets" };

        public static string[] GetAny(Config config, ResourceManager rm)
        {
            // Each call builds a new array of 14 texts in key order, so index i always matches
            // s_astrKeys[i].
            string[] astrFuels = new string[s_astrKeys.Length];
            for (int i = 0; i < s_astrKeys.Length; i++)
                astrFuels[i] = Localize.GetText(rm, s_astrKeys[i]);
            return astrFuels;
        }
    }
}
