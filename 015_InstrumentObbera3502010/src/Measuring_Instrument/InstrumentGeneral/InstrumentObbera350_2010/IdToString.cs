/*
 * Translates numeric identifiers and log entries into display text in the current UI language by
 * calling a native converter library. Each public method creates a StringBuilder of
 * MAX_BUFFER_SIZE characters and picks the translation functions for the given DeviceType: this
 * class's own native imports for the 350 family, or the same-named methods of IdToString330 or
 * IdToString324 for the other devices. The culture comes from GetCulture. The call fills the
 * buffer, reports the result length through a ref argument and returns a status code.
 * EvaluateTranslationResult then builds the final string, using a prefix plus the id on failure
 * and marking overlong results. Device types missing from a method's switch raise
 * NotImplementedException.
 */
using SydaTia;

namespace ElnoRex.Obbera350_2010 {

	internal class IdToString {

		#region DLL import

		/// <summary>
		/// This is the capacity of every output StringBuilder and the size limit handed to the
		/// native side. EvaluateTranslationResult also compares the reported result length against
		/// it, so changing it changes both the buffer and the overflow check.
		/// </summary>
		private const int MAX_BUFFER_SIZE = 200;

		/// <summary>
		/// Appended to "Device " and the device type name to form the message of the
		/// NotImplementedException that each switch throws for a device it does not handle.
		/// </summary>
		private const string NOT_SUPPORTED_DEVICE = " is currently not supported by IdToStringConverter";

		/// <summary>
		/// Every import here has the same shape: a culture name, then a numeric code or a log
		/// structure, then a StringBuilder the native side writes into. After that come a ref size
		/// it reports back and the buffer capacity. CharSet.Unicode marshals the strings as UTF-16,
		/// and Cdecl must match how the library exports its functions. EvaluateTranslationResult
		/// treats a negative int return as a failed lookup.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetFuelString(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetUnitsString(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetSensString(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetViewString(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetMeasErrorHeader1(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetServErrorHeader1(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		/// <summary>
		/// Long form of the measurement type text. GetMeasType uses either this or
		/// GetMeasTypeString below, depending on its flag.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetMeasTypeStringLng(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetMeasTypeString(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		/// <summary>
		/// Unlike the code-based imports, the three error imports take a whole LOGENTRY instead of
		/// a numeric code.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetErrorHeader1(string strCulture, LOGENTRY tLogEntry,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetErrorHeader2(string strCulture, LOGENTRY tLogEntry,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetErrorBody(string strCulture, LOGENTRY tLogEntry,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		/// <summary>
		/// These take a LOGENTRYSET. For the 350 family, GetLogEntryText hands the set it receives
		/// directly to the body variant.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetLogEntrySetHeader1(string strCulture, LOGENTRYSET tLogEntrySet,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetLogEntrySetHeader2(string strCulture, LOGENTRYSET tLogEntrySet,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetLogEntrySetBody(string strCulture, LOGENTRYSET tLogEntrySet,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetAssocString(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetAssocPrintString(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetCtryStringLng(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetCtryString(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetLangString(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		[System.Runtime.InteropServices.DllImport("IDTOSTRCONVERTER.dll",

		CharSet = System.Runtime.InteropServices.CharSet.Unicode,

		CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]

		private static extern int GetLangStringService(string strCulture, uint dwCode,

			System.Text.StringBuilder strTranslated, ref uint dwSizeResult,

			uint dwBuffSize);

		#endregion DLL import

		#region public functions

		/// <summary>
		/// Public and mutable. Both associate methods use it as the fallback prefix, so reassigning
		/// it changes their failure text, which is "Assoc_5" for converted id 5 by default.
		/// </summary>
		public static string ASSOCIATE_DEFAULT_TEXT = "Assoc_";

		/// <summary>
		/// All members are static, so an instance carries no state and callers can use the methods
		/// without constructing one.
		/// </summary>
		public IdToString() {

		}

		/// <summary>
		/// Unlike most lookups, this one has no device switch. It tries this class's table first,
		/// and when the reported size comes back as 1 it retries the same code against
		/// IdToString330 and then IdToString324. Only the return code and size of the last attempt
		/// are evaluated, so a code found only in the 324 table is still translated.
		/// bUseLongVersion chooses between long and short text in all three tables.
		/// </summary>
		public static string GetMeasType(bool bUseLongVersion, E_MEAS_TYPE emeas) {

			uint uiMeas = (byte)emeas; // cast makes translation of -1 to 255 which is unknown-value in table
			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			System.Console.WriteLine("IdToString: Meastype#" + uiMeas);
			// Starts at 0 and is overwritten through ref by each native call, so after a fallback
			// it holds the size reported by the last table tried.
			uint bufferSize = 0;
			int ret;
			if (bUseLongVersion) {
				ret = GetMeasTypeStringLng(GetCulture(), uiMeas, buffer, ref bufferSize, MAX_BUFFER_SIZE);
				// A reported size of exactly 1 triggers the fallback to the next table. Any other
				// size, including 0, keeps the first result.
				if (bufferSize == 1) {
					ret = IdToString330.GetMeasTypeStringLng(GetCulture(), uiMeas, buffer, ref bufferSize, MAX_BUFFER_SIZE);
					if (bufferSize == 1) {
						ret = IdToString324.GetMeasTypeStringLng(GetCulture(), uiMeas, buffer, ref bufferSize, MAX_BUFFER_SIZE);
					}
				}
			} else {
				ret = GetMeasTypeString(GetCulture(), uiMeas, buffer, ref bufferSize, MAX_BUFFER_SIZE);
				if (bufferSize == 1) {
					ret = IdToString330.GetMeasTypeString(GetCulture(), uiMeas, buffer, ref bufferSize, MAX_BUFFER_SIZE);
					if (bufferSize == 1) {
						ret = IdToString324.GetMeasTypeString(GetCulture(), uiMeas, buffer, ref bufferSize, MAX_BUFFER_SIZE);
					}
				}
			}
			// Only the status of the final attempt is logged, because each retry overwrites ret.
			System.Console.WriteLine("IdToString: res=" + ret);
			// The "MeasType_" prefix replaces the text only when that final status is negative,
			// for example "MeasType_255".
			return EvaluateTranslationResult(buffer.ToString(), uiMeas, ret, bufferSize, "MeasType_");
		}

		public static string GetUnit(DeviceType deviceType, uint uID) {

			// Id 99 returns an empty string before the device switch. It therefore never reaches
			// the native tables and never throws for an unsupported device.
			if (uID == 99) {
				return string.Empty;
			}

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			uint unit_size = 0;
			int ret;

			// The whole 350 family, including Obbera350_2012, uses this class's table here, while
			// 320 and 330 share the 330 table.
			switch (deviceType) {

				case DeviceType.Obbera350:
				case DeviceType.Obbera350_2010:
				case DeviceType.Obbera350_2012:
					ret = GetUnitsString(GetCulture(), uID, buffer, ref unit_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera320:
				case DeviceType.Obbera330:
					ret = IdToString330.GetUnitsString(GetCulture(), uID, buffer, ref unit_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera324:
					ret = IdToString324.GetUnitsString(GetCulture(), uID, buffer, ref unit_size, MAX_BUFFER_SIZE);
					break;

				default:
					throw new System.NotImplementedException("Device " + deviceType + NOT_SUPPORTED_DEVICE);
			}

			return EvaluateTranslationResult(buffer.ToString(), uID, ret, unit_size, "Unit_");
		}

		/// <summary>
		/// There is no device parameter, so sensors are always looked up in this class's own table.
		/// </summary>
		public static string GetSensor(uint uID) {

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			uint sensor_size = 0;
			int ret;

			ret = GetSensString(GetCulture(), uID, buffer, ref sensor_size, MAX_BUFFER_SIZE);

			return EvaluateTranslationResult(buffer.ToString(), uID, ret, sensor_size, "Sensor_");
		}

		public static string GetIdent(DeviceType deviceType, uint uID) {

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			uint ident_size = 0;
			int ret = 0;

			// Same device mapping as GetUnit, with Obbera350_2012 accepted, but reading the view
			// table.
			switch (deviceType) {
				case DeviceType.Obbera350:
				case DeviceType.Obbera350_2010:
				case DeviceType.Obbera350_2012:
					ret = GetViewString(GetCulture(), uID, buffer, ref ident_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera320:
				case DeviceType.Obbera330:
					ret = IdToString330.GetViewString(GetCulture(), uID, buffer, ref ident_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera324:
					ret = IdToString324.GetViewString(GetCulture(), uID, buffer, ref ident_size, MAX_BUFFER_SIZE);
					break;

				default:
					throw new System.NotImplementedException("Device " + deviceType + NOT_SUPPORTED_DEVICE);
			}

			return EvaluateTranslationResult(buffer.ToString(), uID, ret, ident_size, "Ident_");
		}

		/// <summary>
		/// Obbera350_2012 is not listed in this switch, so requesting its fuel text throws
		/// NotImplementedException, unlike GetUnit and GetIdent, which accept it.
		/// </summary>
		public static string GetFuel(DeviceType deviceType, uint uID) {

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			uint fuel_size = 0;
			int ret = 0;

			switch (deviceType) {
				case DeviceType.Obbera350:
				case DeviceType.Obbera350_2010:
					ret = GetFuelString(GetCulture(), uID, buffer, ref fuel_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera320:
				case DeviceType.Obbera330:
					ret = IdToString330.GetFuelString(GetCulture(), uID, buffer, ref fuel_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera324:
					ret = IdToString324.GetFuelString(GetCulture(), uID, buffer, ref fuel_size, MAX_BUFFER_SIZE);
					break;

				default:
					throw new System.NotImplementedException("Device " + deviceType + NOT_SUPPORTED_DEVICE);
			}

			return EvaluateTranslationResult(buffer.ToString(), uID, ret, fuel_size, "Fuel_");
		}

		/// <summary>
		/// Like GetFuel, this accepts only Obbera350 and Obbera350_2010 from the 350 family;
		/// Obbera350_2012 reaches the default branch and throws.
		/// </summary>
		public static string GetCountryLong(DeviceType deviceType, uint uID) {

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			uint longCountry_size = 0;
			int ret = 0;

			switch (deviceType) {
				case DeviceType.Obbera350:
				case DeviceType.Obbera350_2010:
					ret = GetCtryStringLng(GetCulture(), uID, buffer, ref longCountry_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera320:
				case DeviceType.Obbera330:
					ret = IdToString330.GetCtryStringLng(GetCulture(), uID, buffer, ref longCountry_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera324:
					ret = IdToString324.GetCtryStringLng(GetCulture(), uID, buffer, ref longCountry_size, MAX_BUFFER_SIZE);
					break;

				default:
					throw new System.NotImplementedException("Device " + deviceType + NOT_SUPPORTED_DEVICE);
			}

			return EvaluateTranslationResult(buffer.ToString(), uID, ret, longCountry_size, "Country_");
		}

		/// <summary>
		/// Same dispatch as GetCountryLong but using the short country tables. Both fall back to
		/// the "Country_" prefix, so a failed short lookup and a failed long lookup give identical
		/// text.
		/// </summary>
		public static string GetCountryShort(DeviceType deviceType, uint uID) {

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			uint shortCountry_size = 0;
			int ret = 0;

			switch (deviceType) {
				case DeviceType.Obbera350:
				case DeviceType.Obbera350_2010:
					ret = GetCtryString(GetCulture(), uID, buffer, ref shortCountry_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera320:
				case DeviceType.Obbera330:
					ret = IdToString330.GetCtryString(GetCulture(), uID, buffer, ref shortCountry_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera324:
					ret = IdToString324.GetCtryString(GetCulture(), uID, buffer, ref shortCountry_size, MAX_BUFFER_SIZE);
					break;

				default:
					throw new System.NotImplementedException("Device " + deviceType + NOT_SUPPORTED_DEVICE);
			}

			return EvaluateTranslationResult(buffer.ToString(), uID, ret, shortCountry_size, "Country_");
		}

		/// <summary>
		/// Only the short language form is exposed here, with the same device list as the country
		/// methods and "Language_" plus the id as fallback.
		/// </summary>
		public static string GetLanguageShort(DeviceType deviceType, uint uID) {

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			uint shortLang_size = 0;
			int ret = 0;

			switch (deviceType) {

				case DeviceType.Obbera350:
				case DeviceType.Obbera350_2010:
					ret = GetLangString(GetCulture(), uID, buffer, ref shortLang_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera320:
				case DeviceType.Obbera330:
					ret = IdToString330.GetLangString(GetCulture(), uID, buffer, ref shortLang_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera324:
					ret = IdToString324.GetLangString(GetCulture(), uID, buffer, ref shortLang_size, MAX_BUFFER_SIZE);
					break;

				default:
					throw new System.NotImplementedException("Device " + deviceType + NOT_SUPPORTED_DEVICE);
			}

			return EvaluateTranslationResult(buffer.ToString(), uID, ret, shortLang_size, "Language_");
		}

		/// <summary>
		/// The signed byte id is converted with TwosCompliment and cast to uint before the lookup.
		/// That converted value, not the original sbyte, is what appears after
		/// ASSOCIATE_DEFAULT_TEXT when the translation fails.
		/// </summary>
		public static string GetAssociate(DeviceType deviceType, sbyte byID) {

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			uint assoc_size = 0;
			int ret = 0;
			uint uID = (uint)byID.TwosCompliment();

			switch (deviceType) {

				case DeviceType.Obbera350:
				case DeviceType.Obbera350_2010:
				case DeviceType.Obbera350_2012:
					ret = GetAssocString(GetCulture(), uID, buffer, ref assoc_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera320:
				case DeviceType.Obbera330:
					ret = IdToString330.GetAssocString(GetCulture(), uID, buffer, ref assoc_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera324:
					ret = IdToString324.GetAssocString(GetCulture(), uID, buffer, ref assoc_size, MAX_BUFFER_SIZE);
					break;

				default:
					throw new System.NotImplementedException("Device " + deviceType + NOT_SUPPORTED_DEVICE);
			}

			return EvaluateTranslationResult(buffer.ToString(), uID, ret, assoc_size, ASSOCIATE_DEFAULT_TEXT);
		}

		/// <summary>
		/// Print variant of GetAssociate with the same id conversion, device list and fallback
		/// prefix; only the native text table differs.
		/// </summary>
		public static string GetAssociatePrint(DeviceType deviceType, sbyte byID) {

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			uint uID = (uint)byID.TwosCompliment();
			uint assocPrint_size = 0;
			int ret = 0;

			switch (deviceType) {

				case DeviceType.Obbera350:
				case DeviceType.Obbera350_2010:
				case DeviceType.Obbera350_2012:
					ret = GetAssocPrintString(GetCulture(), uID, buffer, ref assocPrint_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera320:
				case DeviceType.Obbera330:
					ret = IdToString330.GetAssocPrintString(GetCulture(), uID, buffer, ref assocPrint_size, MAX_BUFFER_SIZE);
					break;

				case DeviceType.Obbera324:
					ret = IdToString324.GetAssocPrintString(GetCulture(), uID, buffer, ref assocPrint_size, MAX_BUFFER_SIZE);
					break;

				default:
					throw new System.NotImplementedException("Device " + deviceType + NOT_SUPPORTED_DEVICE);
			}

			return EvaluateTranslationResult(buffer.ToString(), uID, ret, assocPrint_size, ASSOCIATE_DEFAULT_TEXT);
		}

		/// <summary>
		/// For Obbera350 and Obbera350_2010 only the body text is produced. For 320, 330 and 324,
		/// the body is looked up first, and if it translated, the first header line from the same
		/// device table is put in front as "header: body". A failed header leaves the plain body,
		/// and a failed body is returned as its fallback text without a header.
		/// </summary>
		public static string GetLogEntryText(DeviceType deviceType, LOGENTRYSET entrySet) {

			System.Text.StringBuilder buffer = new System.Text.StringBuilder(MAX_BUFFER_SIZE);
			string translated = "Err_01";
			uint bodySize = 0;
			int ret = 0;

			switch (deviceType) {

				case DeviceType.Obbera350:
				case DeviceType.Obbera350_2010:
					ret = GetLogEntrySetBody(GetCulture(), entrySet, buffer, ref bodySize, MAX_BUFFER_SIZE);

					// The fallback id combines the entry's category and section as category * 100
					// + section, computed in int before the uint cast. For example, category 3 and
					// section 12 give "Err_312".
					translated = EvaluateTranslationResult(buffer.ToString(), (uint)(entrySet.logEntry.byCategory * 100 + entrySet.logEntry.bySection), ret, bodySize, "Err_");
					break;


				case DeviceType.Obbera320:
				case DeviceType.Obbera330:
					ret = IdToString330.GetLogEntrySetBody(GetCulture(), entrySet, buffer, ref bodySize, MAX_BUFFER_SIZE);
					translated = EvaluateTranslationResult(buffer.ToString(), (uint)(entrySet.logEntry.byCategory * 100 + entrySet.logEntry.bySection), ret, bodySize, "Err_");
					// Looking for the "Err_" prefix is how a failed body lookup is detected. In
					// that case the header call is skipped.
					if (!translated.Contains("Err_")) {
						// The header call reuses the buffer and bodySize. bodySize is overwritten
						// with the header's reported length before the header is evaluated, so the
						// body's size no longer matters at this point.
						ret = IdToString330.GetLogEntrySetHeader1(GetCulture(), entrySet, buffer, ref bodySize, MAX_BUFFER_SIZE);
						string head1 = EvaluateTranslationResult(buffer.ToString(), (uint)(entrySet.logEntry.byCategory * 100 + entrySet.logEntry.bySection), ret, bodySize, "Head_");
						if (!head1.Contains("Head_")) {
							// For example, header "Sensor" and body "Overtemperature" give
							// "Sensor: Overtemperature".
							translated = head1 + ": " + translated;
						}
					}
					break;

				case DeviceType.Obbera324:
					ret = IdToString324.GetLogEntrySetBody(GetCulture(), entrySet, buffer, ref bodySize, MAX_BUFFER_SIZE);
					translated = EvaluateTranslationResult(buffer.ToString(), (uint)(entrySet.logEntry.byCategory * 100 + entrySet.logEntry.bySection), ret, bodySize, "Err_");
					if (!translated.Contains("Err_")) {
						ret = IdToString324.GetLogEntrySetHeader1(GetCulture(), entrySet, buffer, ref bodySize, MAX_BUFFER_SIZE);
						string head1 = EvaluateTranslationResult(buffer.ToString(), (uint)(entrySet.logEntry.byCategory * 100 + entrySet.logEntry.bySection), ret, bodySize, "Head_");
						if (!head1.Contains("Head_")) {
							translated = head1 + ": " + translated;
						}
					}
					break;

				default:
					throw new System.NotImplementedException("Device " + deviceType + NOT_SUPPORTED_DEVICE);
			}


			return translated;
		}

		#endregion public functions

		#region private functions

		/// <summary>
		/// Turns a raw native result into display text in two independent steps. First, a negative
		/// return code discards the buffer and yields the type prefix plus the id: ret -1, id 7 and
		/// "Unit_" give "Unit_7". Second, a reported size above MAX_BUFFER_SIZE appends " ..." to
		/// mark the text as cut off; a size of exactly 200 is not marked. Both steps can apply,
		/// giving "Unit_7 ...". The result is finally passed through Unicode.VisibleCharsAlways.
		/// </summary>
		private static string EvaluateTranslationResult(string strTranslation, uint uID, int iReturnCode, uint iSizeOfResult, string strType) {
			string translated = strTranslation;

			if (iReturnCode < 0) {
				translated = strType + uID.ToString();
			}
			if (iSizeOfResult > MAX_BUFFER_SIZE) {
				System.Console.WriteLine("IdToString: result was too long");
				translated = translated + " ...";
			}

			return Unicode.VisibleCharsAlways(translated);
		}

		/// <summary>
		/// Localize.Language is read on every lookup and not cached, so a language change applies
		/// to the next translation. Its string form is what the native functions receive as the
		/// culture.
		/// </summary>
		private static string GetCulture() {
			return Localize.Language.ToString();
		}

		#endregion private functions
	}
}
