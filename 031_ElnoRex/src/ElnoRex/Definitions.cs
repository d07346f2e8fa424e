/*
 * Holds fuel coefficient records whose constructor derives further combustion values from the
 * given ones, lookups that turn numeric unit codes into unit text, and resource lookups that
 * localize unit and identifier texts by key prefix with the plain name as fallback. It also holds
 * plain field holders for a measuring location and a logger program. No state is shared between
 * these types; each lookup rebuilds its inputs on every call.
 */
using System;
using System.Text;
using System.Reflection;
using System.Resources;

namespace ElnoRex
{
	/// <summary>
	/// The first twelve fields come from the constructor's arguments; every field after Inert is
	/// computed from them once, in the constructor, and is not recomputed when a field is changed
	/// later.
	/// </summary>
	public struct FuelCoeff
	{
		private const float fNormdruck = 101.325f;
		private const float fR = 8.31451f;
		private const float fTv = 273.15f;
		private const float fO2Luft = 20.91f;
		private const float fZCO2 = 0.9933f;
		private const float fZSO2 = 0.976f;
		private const float fZN2 = 0.9995f;
		private const float fZH2O = 0.93f;
		public string Name;
		public string Formula;
		public float M;
		public float Hom;
		public float Hum;
		public float SFaktor;
		public float RealgasFaktor;
		public float VO2;
		public float VCO2;
		public float VH2O;
		public float VSO2;
		public int Inert;
		public float Dichte;
		public float VN2;
		public float Hov;
		public float Huv;
		public float VLMin;
		public float VAGtr;
		public float CO2max;
		public float H2Omax;

		public FuelCoeff(string strName, string strFormula, float fM, float fHom, float fHum, float fSFaktor, float fRealgasFaktor, float fVO2, float fVCO2, float fVH2O, float fSO2, int iInert)
		{
			Name = strName;
			Formula = strFormula;
			M = fM;
			Hom = fHom;
			Hum = fHum;
			SFaktor = fSFaktor;
			RealgasFaktor = fRealgasFaktor;
			VO2 = fVO2;
			VCO2 = fVCO2;
			VH2O = fVH2O;
			VSO2 = fSO2;
			Inert = iInert;

			// Dichte, Hov and Huv share the divisor fR * fTv * RealgasFaktor, so a RealgasFaktor
			// of zero makes all three infinite or NaN under float division.
			Dichte = fNormdruck * M / (fR * fTv * RealgasFaktor);
			// VN2 and VLMin scale VO2 by the same ratio, so VLMin always equals VO2 + VN2: with
			// VO2 = 2, VN2 = 2 / 20.91 * 79.09 ≈ 7.565 and VLMin ≈ 9.565.
			VN2 = VO2 / fO2Luft * 79.09f;
			Hov = Hom * fNormdruck / (fR * fTv * RealgasFaktor);
			Huv = Hum * fNormdruck / (fR * fTv * RealgasFaktor);
			VLMin = VO2 / fO2Luft * 100.0f;
			// VN2 must be set before this line, and VAGtr before CO2max and H2Omax; if all summed
			// terms are zero, VAGtr is 0 and both maxima become NaN.
			VAGtr = VCO2 * fZCO2 + VSO2 * fZSO2 + VN2 * fZN2 + Inert;
			CO2max = VCO2 * fZCO2 / VAGtr * 100.0f;
			H2Omax = VH2O * fZH2O / VAGtr * 100.0f;
		}
	}

	public class Unit
	{
		/// <summary>
		/// Ids with no case return their decimal text, so 7 gives "7", while ids 0, 22 and 99 give
		/// an empty string.
		/// </summary>
		public static string GetText(int iUnitID)
		{
			string strUnit = iUnitID.ToString();
			switch (iUnitID)
			{
				case 0: strUnit = string.Empty; break;
				case 1: strUnit = "°C"; break;
				case 2: strUnit = "°F"; break;
				case 3: strUnit = "%rF"; break;
				case 4: strUnit = "%"; break;
				case 5: strUnit = "m/s"; break;
				case 22: strUnit = string.Empty; break;
				case 23: strUnit = "mBar"; break;
				case 24: strUnit = "hPa"; break;
				case 44: strUnit = "ppm CO2"; break;
				case 71: strUnit = "Zeit"; break;
				case 77: strUnit = "m³/h"; break;
				case 99: strUnit = string.Empty; break;
				case 102: strUnit = "Lux"; break;
				case 130: strUnit = "%"; break;
				case 131: strUnit = "ppm"; break;
				case 133: strUnit = "bar"; break;
				case 191: strUnit = "kg/h"; break;
				case 221: strUnit = "W/m²"; break;
			}
			return strUnit;
		}
		/// <summary>
		/// Uses its own code table, which disagrees with GetText for shared ids: here 22 gives
		/// "hPa" and 23 gives "bar", where GetText gives an empty string and "mBar".
		/// </summary>
		public static string GetText314(int iUnitID)
		{
			string strUnit = iUnitID.ToString();
			switch (iUnitID)
			{
				case 1: strUnit = "°C"; break;
				case 2: strUnit = "°F"; break;
				case 21: strUnit = "mbar"; break;
				case 22: strUnit = "hPa"; break;
				case 23: strUnit = "bar"; break;
				case 24: strUnit = "inchW"; break;
				case 25: strUnit = "mmW"; break;
				case 26: strUnit = "psi"; break;
				case 27: strUnit = "kPa"; break;
				case 28: strUnit = "inch Hg"; break;
				case 31: strUnit = "l/h"; break;
				case 32: strUnit = "ml/min"; break;
			}
			return strUnit;
		}
		/// <summary>
		/// Gibt aus dem Local Language File die Einheit mit dem Key Unit. plus Einheitstext zurück
		/// </summary>
		/// <param name="strName">Einheitstext aus dem Instrument ausgelesen</param>
		/// <returns>Lokalisierte Einheit in der eingestellten PRogrammsprache.</returns>
		public static string GetUnitName(string strName)
		{
			ResourceManager rm = new
			ResourceManager("ElnoRex.ElnoRex", Assembly.GetAssembly(Type.GetType("ElnoRex.Device")));
			// The key is "Unit." followed by the raw text, so "°C" looks up "Unit.°C"; GetString
			// returns null for a missing key, which leads to the pass-through below.
			string strKey = "Unit." + strName;
			string strUnit = rm.GetString(strKey);
			if (strUnit == null)
				strUnit = strName; //Wenn nicht gefunden dann einfach durchreichen
			return strUnit;
		}

		/// <summary>
		/// Wandelt von der <see ctype="Einheit"/> in die lokalisierte Einheit.
		/// </summary>
		/// <param name="unit">Die Einheit</param>
		/// <returns></returns>
		public static string GetUnitName(Einheit unit)
		{
			// Uses the text that ToString gives for the value as the key suffix, so the lookup
			// depends on that text matching the resource keys.
			return GetUnitName(unit.ToString());
		}

		/// <summary>
		/// Gibt den lokalisierten Text für ein Identifikator zurück.
		/// </summary>
		/// <param name="strName">Der Name</param>
		/// <returns></returns>
		public static string GetIdentName(string strName)
		{
			ResourceManager rm = new
			ResourceManager("ElnoRex.ElnoRex", Assembly.GetAssembly(Type.GetType("ElnoRex.Device")));
			string strKey = "Ident." + strName;
			string strUnit = rm.GetString(strKey);
			if (strUnit == null)
				strUnit = strName; //Wenn nicht gefunden dann einfach durchreichen
			return strUnit;
		}
	}

	public class LocationDescr
	{
		public int CanID;
		public string strFolder;
		public string strLocation;
		public string strName;
		public string strRoad;
		public string strZIP;
		public string strCity;
		public int CrossSectionType;
		public float CrossDimA;
		public float CrossDimB;
		public float PitotFactor;
		public float OffsetFactor;
		public float TempAmbAir;
		public float HumAmbAir;
		public float DewpAmbAir;
		public float AbsPressure;
		public string TelltaleNumber;
		public float Altitude;
		public string Refrigerant;
		public string Fuel;
		public bool IsActiveMeasurePlace;
		/// <summary>
		/// OffsetFactor starts at 1 while the other numbers start at 0; Fuel is not assigned here
		/// and stays null, and TempAmbAir stays at its default of 0.
		/// </summary>
		public LocationDescr()
		{
			this.strFolder = string.Empty;
			this.strLocation = string.Empty;
			this.strName = string.Empty;
			this.strRoad = string.Empty;
			this.strZIP = string.Empty;
			this.strCity = string.Empty;
			this.TelltaleNumber = string.Empty;
			this.Refrigerant = string.Empty;
			this.CrossSectionType = 0;
			this.CrossDimA = 0.0f;
			this.CrossDimB = 0.0f;
			this.PitotFactor = 0.0f;
			this.OffsetFactor = 1.0f;
			this.HumAmbAir = 0.0f;
			this.DewpAmbAir = 0.0f;
			this.AbsPressure = 0.0f;
			this.Altitude = 0.0f;
			this.IsActiveMeasurePlace = false;
		}

		/// <summary>
		/// Joins folder and location with a backslash, so "A" and "B" give "A\B", and an object
		/// with default values gives "\".
		/// </summary>
		public string strDeleteName
		{
			get
			{
				return strFolder + "\\" + strLocation;
			}
		}
		/// <summary>
		/// Only humidity, dew point and absolute pressure are appended; the float texts follow the
		/// current culture's number format.
		/// </summary>
		public override string ToString()
		{
			string str = strDeleteName + " ";
			string concat =
				str +
				"HumAmbAir=" + this.HumAmbAir.ToString() + " " +
				"DewpAmbAir=" + this.DewpAmbAir.ToString() + " " +
				"AbsPressure=" + this.AbsPressure.ToString() + " "+
				"";
			return concat;
		}


	}

	public class LoggerProgramme
	{
		public string strName;
		public int CanID;
		public StartCondition startCondition;
		public DateTime startTime;
		public StopCondition stopCondition;
		public DateTime stopTime;
		public int iCounts;
		public int iCycle;
		public int iGastime;
		public int iFreshAir;
		public int Dilution;
		public bool MeanValue;
		public bool Pellistor;
		public int Fuel;
		/// <summary>
		/// Sets nothing, so strName stays null, both times stay DateTime.MinValue, and the numbers
		/// and flags stay zero and false.
		/// </summary>
		public LoggerProgramme()
		{
		}
	}
}
