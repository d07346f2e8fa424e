/*
 * Builds the list of fuels offered for compliance testing. A fixed set of built-in entries flagged
 * IsEpaNorm is added first, and user-defined fuels read from the Config key ComplianceFuelList are
 * appended after them. Save writes back only the user-defined entries, so the built-in set is
 * rebuilt from code on every construction. Each stored fuel is one line of four '$'-separated
 * fields: type, name, FFactor and HHV.
 */
using System;
using System.Collections.Generic;

using Obbera.Objects;

namespace DalmeRex
{
    public class ComplianceTestingFuel
    {
        public ComplianceTestingFuel(FuelType fuelType, string name, bool isEpaNorm, float fFactor, float hhv)
        {
            this.FuelType = fuelType;
            this.Name = name;
            this.IsEpaNorm = isEpaNorm;
            this.FFactor = fFactor;
            this.HHV = hhv;
        }

        /// <summary>
        /// Copy constructor; CopyFrom copies all five properties, including IsEpaNorm, so Save also
        /// skips a copy of a built-in fuel.
        /// </summary>
        public ComplianceTestingFuel(ComplianceTestingFuel orig)
        {
            this.CopyFrom(orig);
        }

        public void CopyFrom(ComplianceTestingFuel orig)
        {
            this.FuelType = orig.FuelType;
            this.Name = orig.Name;
            this.IsEpaNorm = orig.IsEpaNorm;
            this.FFactor = orig.FFactor;
            this.HHV = orig.HHV;
        }

        public string Name { get; set; }
        public bool IsEpaNorm { get; set; }
        public FuelType FuelType { get; set; }
        public float FFactor { get; set; }
        public float HHV { get; set; }
    }

    public class ComplianceTestingFuelList : List<ComplianceTestingFuel>
    {
        /// <summary>
        /// The order gives built-ins the start of the list, with custom fuels after them in their
        /// stored order.
        /// </summary>
        internal ComplianceTestingFuelList(Config config)
        {
            this.GetEPAFuelList();
            this.GetCustomFuelList(config);
        }

        public bool Save(Config config)
        {

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (ComplianceTestingFuel fuel in this)
            {
                // Entries with IsEpaNorm set are left out. IsEpaNorm itself isn't stored, and
                // GetCustomFuelList gives every entry it reads back false.
                if (!fuel.IsEpaNorm)
                {
                    sb.AppendFormat("{0}${1}${2}${3}\n", fuel.FuelType, fuel.Name, fuel.FFactor, fuel.HHV);
                }
            }

            return 0 == config.setValueLong("ComplianceFuelList", sb.ToString());
        }

        private void GetCustomFuelList(Config config)
        {
            string fuelsStr = config.getValueLong("ComplianceFuelList", "");
            string[] entries = fuelsStr.Split('\n');
            foreach (string entry in entries)
            {
                string[] result = entry.Split('$');
                // Lines without exactly four fields are skipped, including the empty one after the
                // final newline.
                if (result.Length == 4)
                {
                    // Enum.Parse throws on a type name that matches no FuelType member, and that
                    // exception escapes the list constructor; bad numbers only skip the entry.
                    FuelType type = (FuelType)Enum.Parse(typeof(FuelType), result[0]);
                    string name = result[1];
                    float fFactor = 0.0f;
                    float hhv = 0.0f;
                    bool success = float.TryParse(result[2], out fFactor);
                    success &= float.TryParse(result[3], out hhv);
                    if (success)
                    {
                        this.Add(new ComplianceTestingFuel(type, name, false, fFactor, hhv));
                    }
                }
            }
        }

        private void GetEPAFuelList()
        {
            // These values exist only in this method and are never saved, so changing a built-in
            // fuel means changing this code.
            this.Add(new ComplianceTestingFuel(FuelType.Solid, "Fuel.Coal.Anthracite.Text", true, 10100f, 12300f));
            this.Add(new ComplianceTestingFuel(FuelType.Solid, "Fuel.Coal.Bituminous.Text", true, 9780, 13000f));
            this.Add(new ComplianceTestingFuel(FuelType.Solid, "Fuel.Coal.Lignite.Text", true, 9860, 7200f));
            this.Add(new ComplianceTestingFuel(FuelType.Oil, "Fuel.Oil.Text", true, 9190, 140000f));
            this.Add(new ComplianceTestingFuel(FuelType.Gas, "Fuel.Gas.Natural.Text", true, 8710, 1050f));
            this.Add(new ComplianceTestingFuel(FuelType.Gas, "Fuel.Gas.Propane.Text", true, 8710, 2315f));
            this.Add(new ComplianceTestingFuel(FuelType.Gas, "Fuel.Gas.Butane.Text", true, 8710, 3011f));
            this.Add(new ComplianceTestingFuel(FuelType.Solid, "Fuel.Wood.Text", true, 9240f, 5200f));
            this.Add(new ComplianceTestingFuel(FuelType.Solid, "Fuel.Wood.Bark.Text", true, 9600f, 4500f));
        }
    }
}
