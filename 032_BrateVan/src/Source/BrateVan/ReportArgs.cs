namespace BrateVan
{
	#region ReportType
	/// <summary>
	/// Aliases share the value of the kind they name, so parsing any alias by name yields one of
	/// the three kinds. ToString on such a value may return any of its names, so compare values,
	/// not names.
	/// </summary>
	public enum ReportType
	{
		/// <summary>
		/// Report to print.
		/// </summary>
		PrintReport,

		/// <summary>
		/// Report with form fields.
		/// </summary>
		EntryReport,

		/// <summary>
		/// Generic DataSheet
		/// </summary>
		DataSheet,

		// names other versions' callers use for the same report kinds
		Report = PrintReport, ReportOriginal = PrintReport, Print = PrintReport, Log = PrintReport, Data = PrintReport,
		MeasureData = PrintReport, Form = PrintReport, Ansi = PrintReport, REFRIGERANT = PrintReport,
		Entry = EntryReport, DataEntryForm = EntryReport, dataEntry = EntryReport, SaveToDatabase = EntryReport,
		HeatingSystem = DataSheet, DataInput = DataSheet, Inspection = DataSheet
	}
	#endregion

	#region TReportEntryType
	/// <summary>
	/// Enumeration of report entry types.
	/// </summary>
	public enum TReportEntryType
	{
		/// <summary>
		/// Alphanumerical characters.
		/// </summary>
		alphanumeric,

		/// <summary>
		/// Numerical.
		/// </summary>
		numeric,

		/// <summary>
		/// Digits.
		/// </summary>
		digits,

		/// <summary>
		/// Time.
		/// </summary>
		time,

		/// <summary>
		/// Capitalised aliases map to the same values, so names in either case style parse to one
		/// entry type.
		/// </summary>
		Alphanumeric = alphanumeric, Numeric = numeric, Digits = digits, Time = time
	}
	#endregion

	#region TReportFieldType
	/// <summary>
	/// Aliases share values with the field type they name. SavePDF has no case for button, so a
	/// button prints only its background and borders.
	/// </summary>
	public enum TReportFieldType
	{
		staticField,
		dataField,
		graphicsField,
		chartField,
		tableField,
		entryField,
		checkBoxField,
		button,

		Text = staticField, Field = dataField, Graphics = graphicsField, Chart = chartField, Table = tableField,
		Entry = entryField, CheckBox = checkBoxField, Button = button,
		InputField = entryField, TRFT_TextBox = entryField, TRFT_NewTextBox = entryField,
		/// <summary>Computed field of other versions; no template of this library has it.</summary>
		Formula
	}
	#endregion

	#region TReportFieldFont
	/// <summary>
	/// Enumeration of report field font types.
	/// </summary>
	public enum TReportFieldFont
	{
		standard,
		special,
		barcode,
		crossbox,

		Standard = standard, Special = special, Barcode = barcode, CrossBox = crossbox
	}
	#endregion

}
