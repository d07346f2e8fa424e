using System.Collections.Generic;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>Names of idents and units in the chimney sweeps' data exchange format (ZIV 2013).</summary>
    internal static class ZIV
    {
        private static readonly Dictionary<uint, string> s_idents = new Dictionary<uint, string>
        {
            { 257, "TA" }, { 258, "TL" }, { 263, "TG" }, { 769, "ZUG" }, { 2305, "O2" }, { 2306, "CO" }, { 2307, "NO" },
            { 2310, "NO2" }, { 2311, "SO2" }, { 2313, "CO2" }, { 2316, "QA" }, { 2317, "NOX" }, { 2318, "H2" }, { 2326, "LAMBDA" },
        };

        private static readonly Dictionary<ushort, string> s_units = new Dictionary<ushort, string>
        {
            { 1, "GRAD_C" }, { 2, "GRAD_F" }, { 4, "PROZENT_RF" }, { 23, "HPA" }, { 24, "MBAR" }, { 25, "PA" }, { 130, "PROZENT_VOL" }, { 131, "PPM" },
        };

        /// <summary>
        /// An unmapped unit gives an empty string.
        /// </summary>
        public static string GetUnitNameZIV2013(ushort wUnit)
        {
            string strUnit;
            return s_units.TryGetValue(wUnit, out strUnit) ? strUnit : string.Empty;
        }

        /// <summary>The ZIV name of an ident; CO measured undiluted is "CO_UNVERD", with its unit in ppm.</summary>
        public static string GetIdentNameZIV2013(uint dwIdent, ref string strUnit, ref string strAvgType, bool bCOUndiluted)
        {
            string strIdent;
            // An unknown ident gives an empty name and leaves strUnit as passed.
            if (!s_idents.TryGetValue(dwIdent, out strIdent))
                return string.Empty;
            // Only CO changes when undiluted, and strUnit becomes "PPM" whatever unit was passed
            // in.
            if (bCOUndiluted && strIdent == "CO")
            {
                strUnit = "PPM";
                return "CO_UNVERD";
            }
            return strIdent;
        }
    }
}
