/*
 * Holds a fixed table of combustion limit sets, one per fuel and burner kind, plus a container for
 * one set of flue gas readings. FluegasType bundles the limits, FluegasTypes.Types lists them in a
 * static array, and FluegasValue carries measured values that start out unset.
 */
using SydaTia;


namespace ElnoRex.FluegasMatrix
{
	struct FluegasType
	{
		/// <summary>
		/// Parameter order puts fCO2max before fCO2Limit, unlike the field order below; the
		/// NaturalGas CondensingBoiler row therefore yields CO2max 11.9 and CO2Limit 9.6.
		/// </summary>
		public FluegasType(int iLCID, string strFuel, string strType, float fO2Limit, float fCOLimit, float fCO2max, float fCO2Limit)
		{
			LCID=iLCID;
			Fuel=strFuel;
			Typ=strType;
			O2Limit=fO2Limit;
			COLimit=fCOLimit;
			CO2max=fCO2max;
			CO2Limit=fCO2Limit;
		}
		public int LCID;
		public string Fuel;
		public string Typ;
		public float O2Limit;
		public float COLimit;
		public float CO2Limit;
		public float CO2max;
	}

	class FluegasTypes
	{
		public FluegasTypes():base()
		{
		}

		/// <summary>
		/// Every row passes 0 as LCID, and fuels with a single burner kind carry an empty Typ, so
		/// Fuel alone tells those rows apart; other fuel names repeat, one row per burner kind, and
		/// need Typ as well.
		/// </summary>
		public static FluegasType[] Types={
										   new FluegasType(0, "NaturalGas", "CondensingBoiler", 4, 50, 11.9f, 9.6f), 
										   new FluegasType(0, "NaturalGas", "FanBoiler", 4, 50, 11.9f, 9.6f), 
										   new FluegasType(0, "NaturalGas", "Atmospheric", 8f, 20, 11.9f, 7.4f), 

										   new FluegasType(0, "FuelOil", "YellowBurner", 4, 100, 15.4f, 12.5f), 
										   new FluegasType(0, "FuelOil", "BlueBurner", 3, 50, 15.4f, 13.2f), 
										   new FluegasType(0, "FuelOil", "VaporizingBurner", 3, 50, 15.4f, 13.2f), 

										   new FluegasType(0, "LiquidGas", "CondensingBoiler", 3, 50, 13.9f, 11.9f), 
										   new FluegasType(0, "LiquidGas", "FanBoiler", 3, 50, 13.9f, 11.9f), 
										   new FluegasType(0, "LiquidGas", "Atmospheric", 8, 20, 13.9f, 8.6f), 

										   new FluegasType(0, "Wood", "WoodPieces", 7, 150, 20, 13.3f), 
										   new FluegasType(0, "Wood", "WoodChips", 5, 200, 20, 15.2f), 

										   new FluegasType(0, "Pellets", "", 4, 150, 20, 16.2f), 

										   new FluegasType(0, "TestGas", "CondensingBoiler", 3, 50, 13, 11.1f), 
										   new FluegasType(0, "TestGas", "FanBoiler", 3, 50, 13, 11.1f), 
										   new FluegasType(0, "TestGas", "Atmospheric", 8, 20, 13, 8), 

										   new FluegasType(0, "Briquet", "", 4, 150, 19.3f, 15.6f), 
										   new FluegasType(0, "Lignite", "", 4, 150, 19.2f, 15.5f), 
										   new FluegasType(0, "Anthracite", "", 4, 150, 18.5f, 15f), 
										   new FluegasType(0, "CokeOvenGas", "CondensingBoiler", 3, 50, 11.6f, 9.9f), 
										   new FluegasType(0, "CokeOvenGas", "FanBoiler", 3, 50, 11.6f, 9.9f), 
										   new FluegasType(0, "CokeOvenGas", "Atmospheric", 8, 20, 11.6f, 7.2f), 
										   new FluegasType(0, "CityGas", "CondensingBoiler", 3, 50, 11.6f, 9.9f), 
										   new FluegasType(0, "CityGas", "FanBoiler", 3, 50, 11.6f, 9.9f), 
										   new FluegasType(0, "CityGas", "Atmospheric", 8, 20, 11.6f, 7.2f)
										   };
	}

    public class FluegasValue
    {
        public FluegasValue()
        {
            // Every reading starts as NaN rather than 0, so a reading that was never set stays
            // distinguishable from a measured zero; test it with float.IsNaN, since NaN never
            // compares equal to itself.
            O2 = float.NaN;
            CO2 = float.NaN;
            CO = float.NaN;
            FluegasTempCelsius = float.NaN;
            FluegasTempFahrenheit = float.NaN;
            qA = float.NaN;
        }
        public float O2;          // volume percent
        public float CO2;			// volume percent
        public float CO;				// ppm
        public float FluegasTempCelsius; // degree celsius
        public float FluegasTempFahrenheit; // degree fahrenheit
        public float qA;    // volume percent
    }
}
