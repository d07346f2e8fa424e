/*
 * Converts values between the database's ISO units and user units with one linear rule per unit,
 * user = ISO × factor + offset, and gives each unit's display name. ISOToUser applies the rule,
 * UserToISO inverts it, and both look the unit up in the same table.
 */
using System.Collections.Generic;

namespace ElnoRex.UnitConversion
{
    /// <summary>Converts values between the ISO units the database keeps (°C, m, m², hPa, kg, l) and the user's units.</summary>
    public static class UnitConv
    {
        // user value = ISO value * factor + offset
        private static readonly Dictionary<Units, float[]> s_conversions = new Dictionary<Units, float[]>
        {
            { Units.GradC, new[] { 1f, 0f } }, { Units.GradF, new[] { 1.8f, 32f } },
            { Units.Meter, new[] { 1f, 0f } }, { Units.Inch, new[] { 39.37008f, 0f } }, { Units.Foot, new[] { 3.28084f, 0f } }, { Units.LengthMM, new[] { 1000f, 0f } },
            { Units.SquareMeter, new[] { 1f, 0f } }, { Units.SquareMilliMeter, new[] { 1e6f, 0f } }, { Units.SquareCentiMeter, new[] { 1e4f, 0f } },
            { Units.SquareInch, new[] { 1550.0031f, 0f } }, { Units.SquareFoot, new[] { 10.76391f, 0f } }, { Units.AreaYD, new[] { 1.19599f, 0f } },
            { Units.bar, new[] { 0.001f, 0f } }, { Units.Pa, new[] { 100f, 0f } }, { Units.hPa, new[] { 1f, 0f } }, { Units.kPa, new[] { 0.1f, 0f } },
            { Units.MPa, new[] { 0.0001f, 0f } }, { Units.mbar, new[] { 1f, 0f } }, { Units.inHg, new[] { 0.02953f, 0f } }, { Units.mmHg, new[] { 0.750062f, 0f } },
            { Units.inW, new[] { 0.401865f, 0f } }, { Units.mmW, new[] { 10.19716f, 0f } }, { Units.psi, new[] { 0.0145038f, 0f } }, { Units.Torr, new[] { 0.750062f, 0f } },
            { Units.PressureAtm, new[] { 0.000986923f, 0f } }, { Units.PressureOzPerSqIn, new[] { 0.232061f, 0f } },
            { Units.MeterPerSecond, new[] { 1f, 0f } }, { Units.FootPerMinute, new[] { 196.8504f, 0f } },
            { Units.Kg, new[] { 1f, 0f } }, { Units.Lb, new[] { 2.204623f, 0f } }, { Units.Ounce, new[] { 35.27396f, 0f } }, { Units.Gramm, new[] { 1000f, 0f } },
            { Units.Liter, new[] { 1f, 0f } }, { Units.Gallon, new[] { 0.264172f, 0f } }, { Units.Milliliter, new[] { 1000f, 0f } }, { Units.FluidOunce, new[] { 33.81402f, 0f } },
            { Units.KoolOilAmountPound, new[] { 1.9f, 0f } },
            { Units.KgPerM3, new[] { 1f, 0f } }, { Units.PoundsPerFoot3, new[] { 0.0624280f, 0f } }, { Units.gPerM3, new[] { 1000f, 0f } }, { Units.mgPerM3, new[] { 1e6f, 0f } },
        };

        /// <summary>
        /// Display names per unit; KoolOilAmountPound and Lb share "lb" though their factors
        /// differ, so the name alone does not tell them apart.
        /// </summary>
        private static readonly Dictionary<Units, string> s_names = new Dictionary<Units, string>
        {
            { Units.GradC, "°C" }, { Units.GradF, "°F" }, { Units.Meter, "m" }, { Units.Inch, "in" }, { Units.Foot, "ft" }, { Units.LengthMM, "mm" },
            { Units.SquareMeter, "m²" }, { Units.SquareMilliMeter, "mm²" }, { Units.SquareCentiMeter, "cm²" }, { Units.SquareInch, "in²" }, { Units.SquareFoot, "ft²" },
            { Units.AreaYD, "yd²" }, { Units.bar, "bar" }, { Units.Pa, "Pa" }, { Units.hPa, "hPa" }, { Units.kPa, "kPa" }, { Units.MPa, "MPa" }, { Units.mbar, "mbar" },
            { Units.inHg, "inHg" }, { Units.mmHg, "mmHg" }, { Units.inW, "inWC" }, { Units.mmW, "mmWC" }, { Units.psi, "psi" }, { Units.Torr, "Torr" },
            { Units.PressureAtm, "atm" }, { Units.PressureOzPerSqIn, "oz/in²" }, { Units.MeterPerSecond, "m/s" }, { Units.FootPerMinute, "ft/min" },
            { Units.Kg, "kg" }, { Units.Lb, "lb" }, { Units.Ounce, "oz" }, { Units.Gramm, "g" }, { Units.Liter, "l" }, { Units.Gallon, "gal" },
            { Units.Milliliter, "ml" }, { Units.FluidOunce, "fl oz" }, { Units.KoolOilAmountPound, "lb" },
            { Units.KgPerM3, "kg/m³" }, { Units.PoundsPerFoot3, "lb/ft³" }, { Units.gPerM3, "g/m³" }, { Units.mgPerM3, "mg/m³" },
        };

        /// <summary>
        /// Example: 20 °C with GradF gives 20 × 1.8 + 32 = 68 °F; 1013 hPa with bar gives 1013 ×
        /// 0.001 = 1.013.
        /// </summary>
        public static float ISOToUser(float fValue, Units unit)
        {
            // A unit missing from the table makes the dictionary indexer throw
            // KeyNotFoundException.
            float[] conversion = s_conversions[unit];
            // The offset is non-zero only for GradF, so for every other unit this is a plain
            // scaling.
            return fValue * conversion[0] + conversion[1];
        }

        /// <summary>
        /// Every factor in the table is non-zero, so the division is defined for each listed unit.
        /// </summary>
        public static float UserToISO(float fValue, Units unit)
        {
            float[] conversion = s_conversions[unit];
            // The inverse subtracts the offset before dividing: 68 °F gives (68 − 32) / 1.8 = 20
            // °C; float results may differ slightly from the exact values.
            return (fValue - conversion[1]) / conversion[0];
        }

        public static string GetName(Units unit)
        {
            // Unknown units throw here as well; there is no fallback name.
            return s_names[unit];
        }
    }
}
