namespace BrateVan
{
	#region ReportType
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
		DataSheet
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
		time
	}
	#endregion

	#region TReportFieldType
	public enum TReportFieldType
	{
		staticField,
		dataField,
		graphicsField,
		chartField,
		tableField,
		entryField,
		checkBoxField,
		button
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
		crossbox
	}
	#endregion

}
