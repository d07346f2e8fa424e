/*
 * Converts single measuring values. ToProgram brings an instrument value into m, m², °C or hPa,
 * and FromProgram writes a program value into the given TMEASVALUE in that value's unit; every
 * public method only forwards to one of these two. The unit is found by its name for the device
 * type: °F and K use offsets, the other units use table factors, and a name not in the table
 * passes the number through unchanged.
 */
using System;
using System.Collections.Generic;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>Converts measuring place values between the program's units (m, m², °C, hPa) and the units the instrument
    /// uses for a value (by the unit's name from the instrument's id table).</summary>
    internal class UnitConverter3502010
    {
        // factor to the program's unit per unit name
        private static readonly Dictionary<string, double> s_factors = new Dictionary<string, double>
        {
            { "m", 1 }, { "cm", 0.01 }, { "mm", 0.001 }, { "ft", 0.3048 }, { "in", 0.0254 },
            { "m²", 1 }, { "cm²", 1e-4 }, { "ft²", 0.09290304 }, { "in²", 0.00064516 },
            { "hPa", 1 }, { "mbar", 1 }, { "Pa", 0.01 }, { "kPa", 10 }, { "inHg", 33.8639 }, { "mmHg", 1.33322 }, { "inH2O", 2.49089 }, { "psi", 68.9476 },
        };

        private readonly Settings m_settings;

        public UnitConverter3502010(Settings settings)
        {
            m_settings = settings;
        }

        private string UnitName(TMEASVALUE value)
        {
            return IdToString.GetUnit(m_settings.DeviceType, value.wUnit);
        }

        private float ToProgram(TMEASVALUE value)
        {
            string strUnit = UnitName(value);
            double fValue = value.Value.fValue;
            // °F to °C; for example, 212 °F gives (212 − 32) × 5 / 9 = 100.
            if (strUnit == "°F")
                return (float)((fValue - 32) * 5 / 9);
            // K to °C by subtracting 273.15; for example, 300 K gives 26.85.
            if (strUnit == "K")
                return (float)(fValue - 273.15);
            double dFactor;
            // The factor multiplies into program units: 25 cm × 0.01 = 0.25 m, and 1 psi gives
            // 68.9476 hPa; units missing from the table, °C among them, are returned unchanged.
            return s_factors.TryGetValue(strUnit, out dFactor) ? (float)(fValue * dFactor) : (float)fValue;
        }

        private TMEASVALUE FromProgram(float fValue, TMEASVALUE unitOf)
        {
            string strUnit = UnitName(unitOf);
            double dFactor;
            // Inverse of ToProgram; for example, 100 °C becomes 212 °F.
            if (strUnit == "°F")
                unitOf.Value.fValue = (float)(fValue * 9 / 5 + 32);
            else if (strUnit == "K")
                unitOf.Value.fValue = (float)(fValue + 273.15);
            else
                unitOf.Value.fValue = s_factors.TryGetValue(strUnit, out dFactor) ? (float)(fValue / dFactor) : fValue;
            return unitOf;
        }

        /// <summary>
        /// All four setters share one conversion, so the program unit assumed depends only on the
        /// target unit's name, not on which method is called.
        /// </summary>
        public TMEASVALUE GetCustomLength(float fMeter, TMEASVALUE unitOf) { return FromProgram(fMeter, unitOf); }
        public TMEASVALUE GetCustomArea(float fSquareMeter, TMEASVALUE unitOf) { return FromProgram(fSquareMeter, unitOf); }
        public TMEASVALUE GetCustomTemperature(float fCelsius, TMEASVALUE unitOf) { return FromProgram(fCelsius, unitOf); }
        public TMEASVALUE GetCustomPressure(float fHectoPascal, TMEASVALUE unitOf) { return FromProgram(fHectoPascal, unitOf); }
        public float GetMeterValue(TMEASVALUE value) { return ToProgram(value); }
        public float GetSquareMeterValue(TMEASVALUE value) { return ToProgram(value); }
        public float GetCelsiusValue(TMEASVALUE value) { return ToProgram(value); }
        public float GetHectoPascalValue(TMEASVALUE value) { return ToProgram(value); }
    }
}
