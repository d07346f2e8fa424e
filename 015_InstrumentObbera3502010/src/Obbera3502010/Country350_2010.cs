/*
 * Holds one country id together with its long and short names, which the constructor looks up once
 * from the device type's text tables. The parameterless constructor leaves ID at 0 and both names
 * empty. The checks compare ID with single E_COUNTRY members, and ToString shows the long name.
 */
using System;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>A country setting of the instrument: its id (E_COUNTRY) and the names the instrument's text tables give it.</summary>
    public class Country350_2010
    {
        public ushort ID;
        public string strLongName;
        public string strShortName;

        public Country350_2010()
        {
            strLongName = String.Empty;
            strShortName = String.Empty;
        }

        public Country350_2010(DeviceType deviceType, ushort usId)
        {
            ID = usId;
            strLongName = IdToString.GetCountryLong(deviceType, usId);
            strShortName = IdToString.GetCountryShort(deviceType, usId);
        }

        public string strCountryNameFromEnum
        {
            // An ID with no matching E_COUNTRY member yields its number as text, as Enum.ToString
            // does.
            get { return ((E_COUNTRY)ID).ToString(); }
        }

        public bool IsNeutralCountry() { return ID == (ushort)E_COUNTRY.Neutral; }

        public bool IsSwitzerland() { return ID == (ushort)E_COUNTRY.Switzerland; }

        public bool IsMaritime() { return ID == (ushort)E_COUNTRY.Maritime; }

        public override string ToString() { return strLongName; }
    }
}
