/*
 * Holds calibration gas cylinder records, each with a name, a maker, a cylinder ID, an expiry date
 * and four float concentrations, and stores the whole set as one text value in Config.
 * CalibrationGasList reads that value when it is constructed, and Save writes the current list
 * back under the same key. Edits made to the list are kept only if Save is called afterwards. Each
 * record is one line of eight '$'-separated fields, in the same order as the main constructor's
 * arguments.
 */
using System;

using Obbera;
using Obbera.Objects;
using System.Collections.Generic;

namespace DalmeRex
{
    public class CalibrationGas
    {
        public string Name
        {
            get;
            set;
        }

        public string Manufacturer
        {
            get;
            set;
        }

        public string CylinderID
        {
            get;
            set;
        }

        public DateTime ExpiryDate
        {
            get;
            set;
        }

        public float O2
        {
            get;
            set;
        }

        public float CO
        {
            get;
            set;
        }

        public float NO
        {
            get;
            set;
        }

        public float NO2
        {
            get;
            set;
        }

        public CalibrationGas(string name, string manufacturer, string cylinderID, DateTime expiryDate, float o2, float co, float no, float no2)
        {
            this.Name = name;
            this.Manufacturer = manufacturer;
            this.CylinderID = cylinderID;
            this.ExpiryDate = expiryDate;
            this.O2 = o2;
            this.CO = co;
            this.NO = no;
            this.NO2 = no2;
        }

        /// <summary>
        /// Copy constructor that delegates to CopyFrom, so both paths copy the same eight
        /// properties.
        /// </summary>
        public CalibrationGas(CalibrationGas orig)
        {
            CopyFrom(orig);
        }

        /// <summary>
        /// Overwrites every property with the values from orig; a null orig throws
        /// NullReferenceException.
        /// </summary>
        public void CopyFrom(CalibrationGas orig)
        {
            this.Name = orig.Name;
            this.Manufacturer = orig.Manufacturer;
            this.CylinderID = orig.CylinderID;
            this.ExpiryDate = orig.ExpiryDate;
            this.O2 = orig.O2;
            this.CO = orig.CO;
            this.NO = orig.NO;
            this.NO2 = orig.NO2;
        }
    }

    public class CalibrationGasList : List<CalibrationGas>
    {
        internal CalibrationGasList(Config config)
        {
            GetCalibrationGases(config);
        }

        /// <summary>
        /// Writes each gas as one '\n'-terminated line. Dates and floats are formatted with the
        /// current culture, and GetCalibrationGases parses them the same way, so a culture change
        /// between save and load can make entries fail to parse. Returns true only when
        /// setValueLong returns 0.
        /// </summary>
        public bool Save(Config config)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (CalibrationGas calGas in this)
            {
                sb.AppendFormat("{0}${1}${2}${3}${4}${5}${6}${7}\n", calGas.Name, calGas.Manufacturer, calGas.CylinderID, calGas.ExpiryDate, calGas.O2, calGas.CO, calGas.NO, calGas.NO2);
            }

            return 0 == config.setValueLong("ComplianceCalibrationGases", sb.ToString());
        }

        private void GetCalibrationGases(Config config)
        {
            string calGasStrings = config.getValueLong("ComplianceCalibrationGases", "");
            string[] entries = calGasStrings.Split('\n');

            // The trailing newline that Save writes leaves an empty last entry, which splits into
            // one field and is skipped. Any line with other than eight fields is dropped the same
            // way, for example one whose name contains '$'.
            foreach (string entry in entries)
            {
                string[] result = entry.Split('$');
                if (result.Length == 8)
                {
                    string name = result[0];
                    string manufacturer = result[1];
                    string cylinderID = result[2];
                    DateTime expiryDate = DateTime.Now;
                    bool success = DateTime.TryParse(result[3], out expiryDate);
                    float o2 = 0.0f;
                    float co = 0.0f;
                    float no = 0.0f;
                    float no2 = 0.0f;
                    success &= float.TryParse(result[4], out o2);
                    success &= float.TryParse(result[5], out co);
                    success &= float.TryParse(result[6], out no);
                    success &= float.TryParse(result[7], out no2);
                    // All five parses must succeed; one bad date or number drops the whole entry
                    // instead of adding it with default values.
                    if (success)
                    {
                        Add(new CalibrationGas(name, manufacturer, cylinderID, expiryDate, o2, co, no, no2));
                    }
                }
            }
        }
    }
}
