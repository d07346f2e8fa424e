using System;
using System.Collections.Generic;
using System.Globalization;
using ElnoRex.Obbera330General;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>An obbera 330 of the 2010 device family (base of the 320): a 330 driver reached through its connection.</summary>
    public class Obbera330_2010 : Obbera330General.Obbera330General
    {
        private readonly Obbera330Connection m_connection;
        private readonly int m_iSerialNumber;

        public Obbera330_2010(Obbera330Connection connection330, bool bLogCommunication, int iSerialNumber)
        {
            m_connection = connection330;
            m_iSerialNumber = iSerialNumber;
        }

        /// <summary>The instrument runs with a US fuel (whose O2 reference is global rather than per fuel).</summary>
        public bool HasUsFuel()
        {
            // A fuel counts when its name contains "US" with exact case; fuels without a name are
            // skipped.
            foreach (FuelData fuel in FuelList)
                if (fuel.Name != null && fuel.Name.IndexOf("US", StringComparison.Ordinal) >= 0)
                    return true;
            return false;
        }

        public bool IsFirmwareVersionEqualToOrGreaterThan(float fVersion)
        {
            float fFirmware;
            // Parsed with the invariant culture, so "3.1" reads the same under any locale; an
            // unparsable version gives false. "2.10" reads as 2.1.
            return float.TryParse(FirmwareVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out fFirmware) && fFirmware >= fVersion;
        }

        public string[] GetFuelTexts()
        {
            List<string> texts = new List<string>();
            foreach (FuelData fuel in FuelList)
                texts.Add(fuel.Name);
            // Same order as FuelList; fuels without a name give null entries.
            return texts.ToArray();
        }
    }
}
