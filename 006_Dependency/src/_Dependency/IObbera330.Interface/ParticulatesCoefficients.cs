/*
 * Holds three numeric coefficients and a temperature unit string, and checks the numbers against
 * fixed inclusive ranges.
 */
using System;

namespace ElnoRex.Obbera330General
{
    public struct ParticulatesCoefficients
    {
        private const float MIN_HUMIDITY = 0.0f;
        private const float MAX_HUMIDITY = 100.0f;
        private const float MIN_AMB_TEMPERATURE = -20.0f;
        private const float MAX_AMB_TEMPERATURE = 99.9f;

        public float FuelHumidity;
        public float AmbientHumidity;
        public float AmbientTemperature;
        public String TemperatureUnit;

        /// <summary>
        /// True only if both humidities lie in 0 to 100 and the temperature lies in -20 to 99.9,
        /// ends included. NaN fails every comparison, so it gives false, while a default instance
        /// with all zeros gives true.
        /// </summary>
        public bool AreValid()
        {
            bool bValid = false;
            if (FuelHumidity >= MIN_HUMIDITY && FuelHumidity <= MAX_HUMIDITY
                && AmbientHumidity >= MIN_HUMIDITY && AmbientHumidity <= MAX_HUMIDITY
                && AmbientTemperature >= MIN_AMB_TEMPERATURE && AmbientTemperature <= MAX_AMB_TEMPERATURE)
            {
                bValid = true;
            }
            return bValid;
        }

        public override String ToString()
        {
            return "FuelHumidity: " + FuelHumidity
                + " || AmbientTemperature: " + AmbientTemperature
                + " || AmbientHumidity: " + AmbientHumidity;
        }
    }
}
