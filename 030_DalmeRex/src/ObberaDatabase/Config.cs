using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SydaTia;

namespace DalmeRex
{
	/// <summary>
	/// Settings: key/value rows in the tables Config (short values) and ConfigLong (long values);
	/// the ...Machine variants keep a value per computer and user.
	/// </summary>
	public class Config
	{
		private Database m_database;

		public Config(Database database)
		{
			m_database = database;
		}

		/// <summary>
		/// e.g. computer WS01 and user user1 give "WS01.user1."
		/// </summary>
		internal static string MachinePrefix
		{
			get { return SystemInformation.ComputerName + "." + SystemInformation.UserName + "."; }
		}

		private string Read(string strTable, string strKey, string strDefault)
		{
			try
			{
				// the key is quoted by doubling apostrophes; the table name goes in as it stands,
				// so only the constants Config and ConfigLong are passed
				object value = m_database.CreateDbCommand("SELECT ConfigValue FROM " + strTable + " WHERE ConfigKey = '" + strKey.Replace("'", "''") + "'").ExecuteScalar();
				// no row or a NULL value gives the default, as does a database error below, which
				// is not shown
				return value == null || value == DBNull.Value ? strDefault : Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			catch (DbException)
			{
				return strDefault;
			}
		}

		// 0 = written
		private int Write(string strTable, string strKey, string strValue)
		{
			string strSqlKey = strKey.Replace("'", "''");
			// null is stored as an empty string, and an empty string reads back as itself, not as
			// the default
			string strSqlValue = (strValue ?? string.Empty).Replace("'", "''");
			try
			{
				// update first; a row is inserted only when no row has the key yet
				if (m_database.CreateDbCommand("UPDATE " + strTable + " SET ConfigValue = '" + strSqlValue + "' WHERE ConfigKey = '" + strSqlKey + "'").ExecuteNonQuery() == 0)
					m_database.CreateDbCommand("INSERT INTO " + strTable + " (ConfigKey, ConfigValue) VALUES ('" + strSqlKey + "', '" + strSqlValue + "')").ExecuteNonQuery();
			}
			catch (DbException e)
			{
				m_database.ShowDBError(e);
				return 1;
			}
			return 0;
		}

		public string getValue(string strKey, string strDefault) { return Read("Config", strKey, strDefault); }
		public int setValue(string strKey, string strValue) { return Write("Config", strKey, strValue); }
		public string getValueLong(string strKey, string strDefault) { return Read("ConfigLong", strKey, strDefault); }
		public int setValueLong(string strKey, string strValue) { return Write("ConfigLong", strKey, strValue); }
		/// <summary>
		/// unlike getValueLongMachine, there is no fallback to the value for all
		/// </summary>
		public string getValueMachine(string strKey, string strDefault) { return getValue(MachinePrefix + strKey, strDefault); }
		public int setValueMachine(string strKey, string strValue) { return setValue(MachinePrefix + strKey, strValue); }
		public string getValueLongMachine(string strKey, string strDefault) { return getValueLong(MachinePrefix + strKey, getValueLong(strKey, strDefault)); }   // this machine's value, else the one for all (FormulaBuilder saves with setValueLong)
		public int setValueLongMachine(string strKey, string strValue) { return setValueLong(MachinePrefix + strKey, strValue); }

		/// <summary>
		/// any value other than "1", such as "true", reads as false
		/// </summary>
		private bool GetBool(string strKey, bool bDefault) { return getValue(strKey, bDefault ? "1" : "0") == "1"; }
		private void SetBool(string strKey, bool bValue) { setValue(strKey, bValue ? "1" : "0"); }
		private int GetInt(string strKey, int iDefault)
		{
			int iValue;
			// the empty default makes a missing key fail the parse and fall back to iDefault
			return int.TryParse(getValue(strKey, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue) ? iValue : iDefault;
		}
		private void SetInt(string strKey, int iValue) { setValue(strKey, iValue.ToString(CultureInfo.InvariantCulture)); }

		private Obbera350Connection GetConnection(string strKey, Obbera350ConnectionType typeDefault)
		{
			Obbera350Connection connection = new Obbera350Connection();
			connection.Type = typeDefault;
			connection.Address = 3;	// the lowest bus address of a box (ConfigureEMon350 shows 3 to 127)
			// stored as "type;port;address", e.g. "1;3;5"; any other number of parts keeps the
			// defaults, a non-number throws FormatException
			string[] parts = getValueMachine(strKey, string.Empty).Split(';');
			if (parts.Length == 3)
			{
				connection.Type = (Obbera350ConnectionType)Convert.ToInt32(parts[0]);
				connection.Port = Convert.ToInt32(parts[1]);
				connection.Address = Convert.ToInt32(parts[2]);
			}
			return connection;
		}
		private void SetConnection(string strKey, Obbera350Connection connection)
		{
			// written in the order GetConnection reads it
			setValueMachine(strKey, (int)connection.Type + ";" + connection.Port + ";" + connection.Address);
		}

		// instruments and program parts in use
		public bool IsObbera312 { get { return GetBool("IsObbera312", false); } set { SetBool("IsObbera312", value); } }
		public bool IsObbera314 { get { return GetBool("IsObbera314", false); } set { SetBool("IsObbera314", value); } }
		public bool IsObbera320 { get { return GetBool("IsObbera320", false); } set { SetBool("IsObbera320", value); } }
		public bool IsObbera324 { get { return GetBool("IsObbera324", false); } set { SetBool("IsObbera324", value); } }
		public bool IsObbera330 { get { return GetBool("IsObbera330", false); } set { SetBool("IsObbera330", value); } }
		public bool IsObbera330_380 { get { return GetBool("IsObbera330_380", false); } set { SetBool("IsObbera330_380", value); } }
		public bool IsObbera330_380_Allowed { get { return GetBool("IsObbera330_380_Allowed", false); } set { SetBool("IsObbera330_380_Allowed", value); } }
		public bool IsObbera330_380_Online { get { return GetBool("IsObbera330_380_Online", false); } set { SetBool("IsObbera330_380_Online", value); } }
		public bool IgnoreObbera330_380BoxStatus { get { return GetBool("IgnoreObbera330_380BoxStatus", false); } set { SetBool("IgnoreObbera330_380BoxStatus", value); } }
		public bool IsObbera338 { get { return GetBool("IsObbera338", false); } set { SetBool("IsObbera338", value); } }
		public bool IsObbera350 { get { return GetBool("IsObbera350", false); } set { SetBool("IsObbera350", value); } }
		public bool IsObbera350_2010 { get { return GetBool("IsObbera350_2010", false); } set { SetBool("IsObbera350_2010", value); } }
		public bool IsObbera350_2010_Fake { get { return GetBool("IsObbera350_2010_Fake", false); } set { SetBool("IsObbera350_2010_Fake", value); } }
		public bool IsObbera350Maritime { get { return GetBool("IsObbera350Maritime", false); } set { SetBool("IsObbera350Maritime", value); } }
		public bool IsObbera350Parallel { get { return GetBool("IsObbera350Parallel", false); } set { SetBool("IsObbera350Parallel", value); } }
		public bool IsObbera350Rinse { get { return GetBool("IsObbera350Rinse", false); } set { SetBool("IsObbera350Rinse", value); } }
		public bool IsObbera360 { get { return GetBool("IsObbera360", false); } set { SetBool("IsObbera360", value); } }
		public bool IsObbera560 { get { return GetBool("IsObbera560", false); } set { SetBool("IsObbera560", value); } }
		public bool IsOnline314 { get { return GetBool("IsOnline314", false); } set { SetBool("IsOnline314", value); } }
		public bool IsLogger { get { return GetBool("IsLogger", false); } set { SetBool("IsLogger", value); } }
		public bool IsPDA { get { return GetBool("IsPDA", false); } set { SetBool("IsPDA", value); } }
		/// <summary>
		/// these default to true, so a database without the row reads as switched on
		/// </summary>
		public bool IsDemo { get { return GetBool("IsDemo", true); } set { SetBool("IsDemo", value); } }
		public bool IsDemoMobile { get { return GetBool("IsDemoMobile", true); } set { SetBool("IsDemoMobile", value); } }
		public bool IsAdmin { get { return GetBool("IsAdmin", true); } set { SetBool("IsAdmin", value); } }
		public bool IsCustomerManagement { get { return GetBool("IsCustomerManagement", true); } set { SetBool("IsCustomerManagement", value); } }
		public bool IsTaskManagement { get { return GetBool("IsTaskManagement", false); } set { SetBool("IsTaskManagement", value); } }
		public bool IsDataSheet { get { return GetBool("IsDataSheet", false); } set { SetBool("IsDataSheet", value); } }
		public bool IsEnablingMSDAllowed { get { return GetBool("IsEnablingMSDAllowed", false); } set { SetBool("IsEnablingMSDAllowed", value); } }
		public bool HasComplianceTest { get { return GetBool("HasComplianceTest", false); } set { SetBool("HasComplianceTest", value); } }
		public bool HasHeizungscheck { get { return GetBool("HasHeizungscheck", false); } set { SetBool("HasHeizungscheck", value); } }
		public bool HasDataEntry { get { return GetBool("HasDataEntry", false); } set { SetBool("HasDataEntry", value); } }
		public bool HasFolder { get { return GetBool("HasFolder", false); } set { SetBool("HasFolder", value); } }
		public bool UseEmulatorComplianceTesting { get { return GetBool("UseEmulatorComplianceTesting", false); } set { SetBool("UseEmulatorComplianceTesting", value); } }
		public bool EMonLargeSystems { get { return GetBool("EMonLargeSystems", false); } set { SetBool("EMonLargeSystems", value); } }

		// behaviour
		public bool LogCommunication { get { return GetBool("LogCommunication", false); } set { SetBool("LogCommunication", value); } }
		public bool LogApplication { get { return GetBool("LogApplication", false); } set { SetBool("LogApplication", value); } }
		public bool CheckMeasurementSignature { get { return GetBool("CheckMeasurementSignature", true); } set { SetBool("CheckMeasurementSignature", value); } }
		public bool SynchronizeTime { get { return GetBool("SynchronizeTime", false); } set { SetBool("SynchronizeTime", value); } }
		public bool ShowOffsetFactor { get { return GetBool("ShowOffsetFactor", false); } set { SetBool("ShowOffsetFactor", value); } }
		public bool ShowMiniOnlineForm { get { return GetBool("ShowMiniOnlineForm", false); } set { SetBool("ShowMiniOnlineForm", value); } }
		public bool AutoUpdateCheck { get { return GetBool("AutoUpdateCheck", false); } set { SetBool("AutoUpdateCheck", value); } }
		public bool IsCustomerIDNumeric { get { return GetBool("IsCustomerIDNumeric", true); } set { SetBool("IsCustomerIDNumeric", value); } }
		public bool IsSystemIDNumeric { get { return GetBool("IsSystemIDNumeric", true); } set { SetBool("IsSystemIDNumeric", value); } }
		public bool CustomerShowProposal { get { return GetBool("CustomerShowProposal", true); } set { SetBool("CustomerShowProposal", value); } }
		public bool SystemShowProposal { get { return GetBool("SystemShowProposal", true); } set { SetBool("SystemShowProposal", value); } }
		/// <summary>
		/// stored as the enum's integer value
		/// </summary>
		public SyncConflict SyncStrategie { get { return (SyncConflict)GetInt("SyncStrategie", (int)SyncConflict.HigherTime); } set { SetInt("SyncStrategie", (int)value); } }

		// instrument connections (per computer)
		public Obbera350Connection Connection350 { get { return GetConnection("Connection350", Obbera350ConnectionType.USB); } set { SetConnection("Connection350", value); } }
		public Obbera350Connection Connection350_2010 { get { return GetConnection("Connection350_2010", Obbera350ConnectionType.USB); } set { SetConnection("Connection350_2010", value); } }
		public Obbera350Connection Connection324 { get { return GetConnection("Connection324", Obbera350ConnectionType.IRDA); } set { SetConnection("Connection324", value); } }
		public int Country350 { get { return GetInt("Country350", 0); } set { SetInt("Country350", value); } }
		public string Obbera350ConnectedSerialNumbers { get { return getValue("Obbera350ConnectedSerialNumbers", string.Empty); } set { setValue("Obbera350ConnectedSerialNumbers", value); } }
		/// <summary>
		/// unlike GetInt, a stored non-number throws FormatException instead of giving the default
		/// </summary>
		public int SerialPortLogger { get { return Convert.ToInt32(getValueMachine("SerialPortLogger", "1")); } set { setValueMachine("SerialPortLogger", value.ToString()); } }
		public int SerialPortFlexim { get { return Convert.ToInt32(getValueMachine("SerialPortFlexim", "1")); } set { setValueMachine("SerialPortFlexim", value.ToString()); } }
		public uint Baudrate560 { get { return (uint)GetInt("Baudrate560", 9600); } set { SetInt("Baudrate560", (int)value); } }
		public int LoggerIntervall { get { return GetInt("LoggerIntervall", 12); } set { SetInt("LoggerIntervall", value); } }
		public int OnlineSplitter { get { return GetInt("OnlineSplitter", 0); } set { SetInt("OnlineSplitter", value); } }

		// compliance testing
		public int ComplianceTestingMethod { get { return GetInt("ComplianceTestingMethod", 0); } set { SetInt("ComplianceTestingMethod", value); } }
		public int ComplianceReportParts { get { return GetInt("ComplianceReportParts", -1); } set { SetInt("ComplianceReportParts", value); } }
		public int ComplianceCustomTemplateType { get { return GetInt("ComplianceCustomTemplateType", 0); } set { SetInt("ComplianceCustomTemplateType", value); } }
		public CalibrationGasList ComplianceTestCalibrationGases { get { return new CalibrationGasList(this); } }
		/// <summary>
		/// assigning saves through the list's own Save; the getter builds a new list on each read
		/// </summary>
		public ComplianceTestingFuelList ComplianceTestFuelList { get { return new ComplianceTestingFuelList(this); } set { value.Save(this); } }

		// owner of the program (printed on reports)
		public string OwnerCompany { get { return getValue("OwnerCompany", string.Empty); } set { setValue("OwnerCompany", value); } }
		public string OwnerStreet { get { return getValue("OwnerStreet", string.Empty); } set { setValue("OwnerStreet", value); } }
		public string OwnerCity { get { return getValue("OwnerCity", string.Empty); } set { setValue("OwnerCity", value); } }
		public string OwnerPhone { get { return getValue("OwnerPhone", string.Empty); } set { setValue("OwnerPhone", value); } }
		public string OwnerFax { get { return getValue("OwnerFax", string.Empty); } set { setValue("OwnerFax", value); } }
		public string OwnerMobile { get { return getValue("OwnerMobile", string.Empty); } set { setValue("OwnerMobile", value); } }
		public string OwnerEmail { get { return getValue("OwnerEmail", string.Empty); } set { setValue("OwnerEmail", value); } }
		public string OwnerHomepage { get { return getValue("OwnerHomepage", string.Empty); } set { setValue("OwnerHomepage", value); } }

		public void FillOwnerData(FieldList fields)
		{
			fields.SetField("OwnerCompany", OwnerCompany);
			fields.SetField("OwnerStreet", OwnerStreet);
			fields.SetField("OwnerCity", OwnerCity);
			fields.SetField("OwnerPhone", OwnerPhone);
			fields.SetField("OwnerFax", OwnerFax);
			fields.SetField("OwnerMobile", OwnerMobile);
			fields.SetField("OwnerEmail", OwnerEmail);
			fields.SetField("OwnerHomepage", OwnerHomepage);
		}

		// preferred units, as the index of the unit in the choice ("0" = metric)
		public string PreferedTemperature { get { return getValue("PreferedTemperature", "0"); } set { setValue("PreferedTemperature", value); } }
		public string PreferedPressure { get { return getValue("PreferedPressure", "0"); } set { setValue("PreferedPressure", value); } }
		public string PreferedLength { get { return getValue("PreferedLength", "0"); } set { setValue("PreferedLength", value); } }
		public string PreferedAltitude { get { return getValue("PreferedAltitude", "0"); } set { setValue("PreferedAltitude", value); } }
		public string PreferedOilAmount { get { return getValue("PreferedOilAmount", "0"); } set { setValue("PreferedOilAmount", value); } }
		public string PreferedRefrigerant { get { return getValue("PreferedRefrigerant", "0"); } set { setValue("PreferedRefrigerant", value); } }
		public string RefrigerantDefault { get { return getValue("RefrigerantDefault", string.Empty); } set { setValue("RefrigerantDefault", value); } }

		// barcode labels
		public int BarcodeLines { get { return GetInt("BarcodeLines", 8); } set { SetInt("BarcodeLines", value); } }
		public int BarcodeColumns { get { return GetInt("BarcodeColumns", 3); } set { SetInt("BarcodeColumns", value); } }
		public int BarcodeFontSize { get { return GetInt("BarcodeFontSize", 10); } set { SetInt("BarcodeFontSize", value); } }
		public string BarcodePaper { get { return getValue("BarcodePaper", "A4"); } set { setValue("BarcodePaper", value); } }

		// backup
		public string BackupDirectory { get { return getValueMachine("BackupDirectory", string.Empty); } set { setValueMachine("BackupDirectory", value); } }
		public bool BackupOnlineValues { get { return GetBool("BackupOnlineValues", false); } set { SetBool("BackupOnlineValues", value); } }
		/// <summary>
		/// stored in Database.DateFormat, invariant; a missing or unreadable value gives MinValue
		/// </summary>
		public DateTime LastFullBackup { get { return GetDate("LastFullBackup"); } set { setValue("LastFullBackup", value.ToString(Database.DateFormat, CultureInfo.InvariantCulture)); } }
		public DateTime LastIncrementalBackup { get { return GetDate("LastIncrementalBackup"); } set { setValue("LastIncrementalBackup", value.ToString(Database.DateFormat, CultureInfo.InvariantCulture)); } }
		private DateTime GetDate(string strKey)
		{
			DateTime date;
			return DateTime.TryParseExact(getValue(strKey, string.Empty), Database.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
		}

		// window places (per computer)
		public int MiniDisplayFormX { get { return Convert.ToInt32(getValueMachine("MiniDisplayFormX", "-1")); } set { setValueMachine("MiniDisplayFormX", value.ToString()); } }
		public int MiniDisplayFormY { get { return Convert.ToInt32(getValueMachine("MiniDisplayFormY", "-1")); } set { setValueMachine("MiniDisplayFormY", value.ToString()); } }
		public Rectangle FormEditBounds
		{
			get
			{
				// stored as "x;y;width;height"; fewer than four parts throws
				// IndexOutOfRangeException, a non-number FormatException
				string[] parts = getValueMachine("FormEditBounds", "100;100;800;600").Split(';');
				return new Rectangle(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]), Convert.ToInt32(parts[3]));
			}
			set { setValueMachine("FormEditBounds", value.X + ";" + value.Y + ";" + value.Width + ";" + value.Height); }
		}

		// colours of the program (per computer)
		public Obbera.UI.ColorSchemeType ColorSchemeType { get { return (Obbera.UI.ColorSchemeType)Convert.ToInt32(getValueMachine("ColorSchemeType", "0")); } set { setValueMachine("ColorSchemeType", ((int)value).ToString()); } }
		/// <summary>
		/// stored as the signed decimal ARGB value; the default is the system Control colour at the
		/// time of reading
		/// </summary>
		public Color UserColor { get { return Color.FromArgb(Convert.ToInt32(getValueMachine("UserColor", SystemColors.Control.ToArgb().ToString()))); } set { setValueMachine("UserColor", value.ToArgb().ToString()); } }

		// import of customers
		public int ImportType { get { return GetInt("ImportType", 0); } set { SetInt("ImportType", value); } }
		public string ImportFile { get { return getValueMachine("ImportFile", string.Empty); } set { setValueMachine("ImportFile", value); } }
		public bool IsFirstImportLineIgnored { get { return GetBool("IsFirstImportLineIgnored", true); } set { SetBool("IsFirstImportLineIgnored", value); } }
		/// <summary>
		/// keys "ImportColumn.&lt;n&gt;" hold the field name for file column n
		/// </summary>
		public string GetImportColumn(int iColumn) { return getValue("ImportColumn." + iColumn, string.Empty); }
		public void SetImportColumn(string strField, int iColumn) { setValue("ImportColumn." + iColumn, strField); }

		// names of the formula columns added to a measure type (keys "Formula.<type>.<column>")
		public string[] GetAdditionalColumns(int iMeasureType)
		{
			List<string> columns = new List<string>();
			try
			{
				// this machine's columns come first; a name that also exists for all is added only
				// once
				foreach (string strPrefix in new[] { MachinePrefix + "Formula." + iMeasureType + ".", "Formula." + iMeasureType + "." })
					using (DbDataReader reader = m_database.CreateDbCommand("SELECT ConfigKey FROM ConfigLong WHERE ConfigKey LIKE '" + strPrefix.Replace("'", "''") + "%' ORDER BY ConfigKey").ExecuteReader())
						while (reader.Read())
							if (!columns.Contains(reader.GetString(0).Substring(strPrefix.Length)))
								columns.Add(reader.GetString(0).Substring(strPrefix.Length));
			}
			catch (DbException e)
			{
				// the error is shown and the names found so far are returned
				m_database.ShowDBError(e);
			}
			return columns.ToArray();
		}
	}
}
