/*
 * Parses a measurement protocol, passed in as an XML string, into two grid tables and into the
 * many per-protocol fields of the partial ViewMeasurement class. FillDataTable first clears the
 * precision map and builds fresh tables whose column 0 holds the date/time or the result. It then
 * resets every field listed here to a sentinel (MinValue, -1 or empty), so a value the protocol
 * lacks stays recognisable. Next it walks the XML once as a stream. Start tags record a Diluted
 * flag and open a row for the next expected M element, text nodes are buffered, and end tags
 * decide where the buffered text goes. A Channels element must create the channel columns before
 * any ChannelInfo or Ch value refers to them, and M, Ch and ChannelInfo elements are matched only
 * in numbered sequence. Any exception raised while parsing stops the load and shows error 18000.
 */
using System;
using System.Data;
using System.Xml;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabs;

using SydaTia;
using Obbera.UI;
using ElnoRex;
using DalmeRex;
using BrateVan;
using Obbera.UI.Errors;

namespace Obbera.Modul.Measurement
{
	public partial class ViewMeasurement : Interface
	{
		/// <summary>
		/// Rebuilds m_dataTable, m_dataResults, m_fieldPrecision and the protocol fields from
		/// strProtocol. Exceptions raised inside the parsing loop are reported here rather than
		/// thrown. A null strProtocol already fails at the StringReader constructor, which lies
		/// outside the try block.
		/// </summary>
		private void FillDataTable(string strProtocol)
		{
			// All counters start at 1 because column 0 of both tables is the date/time or result
			// column. iCounterLine numbers the next expected M element. iCounterMeasChannel
			// numbers the ChannelInfo element whose unit, name and precision are being collected,
			// which is also the column it labels. iCounterChannel is the column that the next Ch
			// value of the current row writes to.
			int iCounterLine = 1, iCounterMeasChannel = 1, iCounterChannel = 1;
			// Set by a Diluted="1" attribute on the most recent start tag; when set, the value
			// written at the next Ch end tag gets a "*" prefix.
			bool bIsDiluted = false;

			// Buffers the text of the most recent text node, which the end-tag branches read and
			// convert.
			string sElementValue = string.Empty;
			// sMeasElement, strChannelInfoElement and strChannelHeader hold the next expected
			// element names. They advance to M2, ChannelInfo2, Ch2 and so on as each one closes,
			// so an element that breaks this sequence is not recognised.
			string sMeasElement = "M1";
			// Collects the Unit text of the current ChannelInfo until its closing tag turns it
			// into a column caption.
			string strUnit = string.Empty;
			string strChannelInfoElement = "ChannelInfo1";
			string strChannelHeader = string.Empty;
			// Holds the Name text of the current ChannelInfo until the same closing tag.
			string strChannelInfoName = string.Empty;

			// Stays null until the first M start tag. A Ch or Time end tag seen before that
			// indexes a null row, which throws and lands in the error branch.
			DataRow dataRow = null;

			//initializes the m_fieldPrecision instance
			m_fieldPrecision.Clear();

			// Create the DataTable
			m_dataTable = new DataTable();

			// Creates the results DataTable
			m_dataResults = new DataTable();

			// Add col headers
			m_dataTable.Columns.Add(m_rm.GetString("Column.DateTime.Text"), typeof(string));
			// Both tables later receive the same channel columns, so column i means the same
			// channel in each. This method adds columns and captions to m_dataResults but no rows.
			m_dataResults.Columns.Add(m_rm.GetString("Column.Result.Text"), typeof(string));

			//general
			m_strInstrument = string.Empty;
			// Each field is reset to a sentinel: MinValue for numbers, dates and spans, -1 for
			// flags and enums, empty for strings. Any field whose element is absent from the
			// protocol keeps this value. m_strCycle, m_timeStart, m_timeEnd, m_strHCTUnit and the
			// per-channel arrays are not reset here, so they keep earlier contents unless the
			// protocol sets them.
			m_strSerialNumber = string.Empty;
			m_iRequiredPeriod = Int32.MinValue;
			// Enum fields are reset by casting -1, which C# allows whether or not the enum
			// declares that value.
			m_iVisualInspection = (VisualInspection)(-1);
			m_iServiceability = (Serviceability)(-1);
			m_iGasType = Int32.MinValue;
			m_fCheckPressure = Single.MinValue;
			m_strCheckPressureUnit = string.Empty;
			m_iPipelineType = (PipelineType)(-1);
			m_iPipelineVolume = Int32.MinValue;
			m_fPipelineVolumeLit = Single.MinValue;
			m_iStabilizationTime = Int32.MinValue;
			// TimeSpan.MinValue is the sentinel for both spans. This method later assigns
			// m_duration from Duration, but never m_requiredPeriod; RequiredPeriod sets the
			// integer m_iRequiredPeriod instead.
			m_requiredPeriod = TimeSpan.MinValue;
			m_iStabilizationTimeRequired = Int32.MinValue;
			m_iMeasureTime = Int32.MinValue;
			m_fAbsolutePressure = Single.MinValue;
			m_fReferencePressure = Single.MinValue;
			m_fVolume = Single.MinValue;
			m_dateStartStab = DateTime.MinValue;
			m_dateStartMeas = DateTime.MinValue;
			m_dateStopMeas = DateTime.MinValue;
			m_strPressurePrecision = string.Empty;
			m_strPressureUnit = string.Empty;
			m_strPressureTestUnit = string.Empty;
			m_strAbsolutePressureUnit = string.Empty;
			m_fPressure1 = Single.MinValue;
			m_fPressure2 = Single.MinValue;
			m_fPressureDiff = Single.MinValue;
			m_fTolerance = Single.MinValue;
			m_fLeakageRate = Single.MinValue;
			m_fWorkingPressure = Single.MinValue;
			m_fTemperatureChange = Single.MinValue;
			m_fCO2max = Single.MinValue;
			m_fO2Ref = Single.MinValue;
			m_fHCT = Single.MinValue;
			m_iOilDerivate = Int32.MinValue;
			m_iUserFuel = Int32.MinValue;
			m_iFuelIsGas = Int32.MinValue;
			m_fSmokeNumber1 = Single.MinValue;
			m_fSmokeNumber2 = Single.MinValue;
			m_fSmokeNumber3 = Single.MinValue;
			m_fSmokeNumberMean = Single.MinValue;
			m_strSmokePumpNr = string.Empty;
			m_strRefrigerant = string.Empty;
			m_strFuel = string.Empty;
			m_fAltitude = Single.MinValue;
			m_iPressureMode = -1;
			m_iCOLessThan = Int32.MinValue;
			m_iLegalRegulation = Int32.MinValue;
			m_iIsolation = Int32.MinValue;
			m_iController = Int32.MinValue;
			m_iCirculationOfAir = Int32.MinValue;
			m_fFuelHumidity = Single.MinValue;
			m_fNominalPower = Single.MinValue;
			m_strLoadRange = string.Empty;
			m_fParticleRaw = Single.MinValue;
			m_strSerialNumberProbe = string.Empty;
			m_strSerialNumberBox = string.Empty;
			m_strFirmwareVersionProbe = string.Empty;
			m_strFirmwareVersionBox = string.Empty;
			m_dateLastServiceProbe = DateTime.MinValue;
			m_dateLastServiceBox = DateTime.MinValue;
			m_fCOUncertainty95 = Single.MinValue;
			m_fMassUncertainty95 = Single.MinValue;
			m_fMassUncertainty75 = Single.MinValue;
			m_strFirmwareVersion = string.Empty;
			m_strSystemType = string.Empty;
			m_fAmbientTemperature = Single.MinValue;
			m_strAmbientTemperatureUnit = string.Empty;
			m_fAmbientHumidity = Single.MinValue;
			m_fParticleLimit = Single.MinValue;
			m_duration = TimeSpan.MinValue;
			m_strPipelineMaterial = string.Empty;
			m_strPipelineNominalDiameter = string.Empty;
			m_iPipelineCompressionConnectors = -1;
			m_strTestMedium = string.Empty;
			m_strTesterName = string.Empty;
			m_iTestPassed = -1;
			m_strTestType = string.Empty;
			m_strConnectionToPipeline = string.Empty;
			m_fPressureDiffAllowed = Single.MinValue;
			m_strTelltaleCount = string.Empty;
			m_strTelltaleNumber = string.Empty;
			m_fLeakageRateUncorrected = Single.MinValue;

			// Boiler and burner fields; their branches below also clear the text buffer after
			// reading it.
			m_strBoilerBrand = string.Empty;
			m_strBoilerModel = string.Empty;
			m_strBurnerBrand = string.Empty;
			m_strBurnerModel = string.Empty;
			m_strInjectorType = string.Empty;
			m_strSerialNumberBoiler = string.Empty;
			m_strBoilerModelType = string.Empty;
			m_strSmokeOutletType = string.Empty;
			m_strBoilerType = string.Empty;
			m_strNoxEmissionClass = string.Empty;
			m_strNoxEmissionClassGasOther = string.Empty;
			m_dateBoilerInitiation = DateTime.MinValue;
			m_dateBurnerInitiation = DateTime.MinValue;
			m_dateLastServiceHeatingSystem = DateTime.MinValue;
			m_dateLastVisitChimneySweeper = DateTime.MinValue;
			m_fActualPower = Single.MinValue;
			m_fReferencePower = Single.MinValue;
			m_fPressureInjection = Single.MinValue;
			m_fCOAmb = Single.MinValue;
			m_fDraft = Single.MinValue;
			m_strC3H8 = string.Empty;
			m_strParticleText = string.Empty;

			//attestation
			m_iAttestationVentilationOK = -1;
			// Attestation fields keep -1 unless an element of the same name supplies an integer
			// through Int32.Parse.
			m_iAttestationBoilerCleaned = -1;
			m_iAttestationChimneyIsolationOK = -1;
			m_iAttestationHotWaterSettingOK = -1;
			m_iAttestationTempAndTimeOK = -1;
			m_iAttestationHeaterUseThermostates = -1;
			m_iAttestationHouseIsolationChecked = -1;
			m_iAttestationHeatingIsolationChecked = -1;
			m_iAttestationCentralControlActive = -1;
			m_iAttestationControlTerminalUsed = -1;
			m_iAttestationRoomThermostatesUsed = -1;
			m_iAttestationRoomTemperatureEqual = -1;
			m_iAttestationTubesClean = -1;
			m_iAttestationSystemWellDimensioned = -1;
			m_iAttestationTipCondensingBoiler = -1;
			m_iAttestationTipBlueFlameBurner = -1;
			m_iAttestationTipHeatPump = -1;
			m_iAttestationTipSolarThermalEnergy = -1;
			m_iAttestationTipBiomassIntegration = -1;
			m_iAttestationPilotLightOk = -1;
			m_iAttestationExtraktorOk = -1;
			m_iAttestationConnectingPipeOk = -1;
			m_iAttestationSafetyCheck = -1;
			m_iAttestationFlowOk = -1;
			m_iAttestationExhaustSystemCleaned = -1;
			m_iAttestationBurnerCleaned = -1;
			m_iAttestationFiltersCleaned = -1;
			m_iAttestationHeatingCleaned = -1;
			m_iAttestationPumpChecked = -1;
			m_iAttestationGrateCleaned = -1;
			m_iAttestationCompleteSystemChecked = -1;
			m_iAttestationRegulationChecked = -1;
			m_iAttestationConnectionDistractionChecked = -1;
			m_iAttestationSealingOk = -1;
			m_iAttestationVentilationCleaned = -1;
			m_iAttestationSupplySystemOk = -1;
			m_iAttestationAshesCompletelyRemoved = -1;
			// AT, CO, NOX, CO2meas and O2meas each come as a triple: a parsed value plus a unit
			// string and a precision string.
			m_fAT = Single.MinValue;
			m_strUnitAT = string.Empty;
			m_strPrecisionAT = string.Empty;
			m_fCO = Single.MinValue;
			m_strUnitCO = string.Empty;
			m_strPrecisionCO = string.Empty;
			m_fNOX = Single.MinValue;
			m_strUnitNOX = string.Empty;
			m_strPrecisionNOX = string.Empty;
			m_strCOAmbResult = string.Empty;
			m_fCO2meas = Single.MinValue;
			m_strUnitCO2meas = string.Empty;
			m_strPrecisionCO2meas = string.Empty;
			m_fO2meas = Single.MinValue;
			m_strUnitO2meas = string.Empty;
			m_strPrecisionO2meas = string.Empty;

			// Load data in table
			StringReader strReader = new StringReader(strProtocol);

			// Guards reader creation through close. Malformed XML, a failed number or date parse,
			// and a column or array index out of range all jump to the catch below.
			try
			{
				// Reads the protocol as a forward-only node stream, so the order of elements in
				// the document decides which counters and names apply.
				XmlTextReader xr = new XmlTextReader(strReader);
				// A null resolver stops the reader from resolving external resources, such as a
				// DTD referenced by the protocol.
				xr.XmlResolver = null;

				// Only Element, Text and EndElement nodes are handled. Whitespace and comments are
				// skipped, and text inside a CDATA section arrives as a CDATA node, so it is never
				// buffered.
				while (xr.Read())
				{
					switch (xr.NodeType)
					{
						case XmlNodeType.Element: // the start of an element

							// Cleared at every start tag, so a Diluted attribute affects only the
							// element that carries it. For a Ch element without children, the
							// value's own end tag follows directly.
							bIsDiluted = false; // reset flag that parameter is diluted

							if (xr.HasAttributes)
							{
								for (int iCounterAttributes = 0; iCounterAttributes < xr.AttributeCount; iCounterAttributes++)
								{
									// Positions the reader on attribute i so Name and Value refer
									// to it. Only the exact value "1" sets the flag.
									xr.MoveToAttribute(iCounterAttributes);

									if ((xr.Name == "Diluted") && (xr.Value == "1"))
									{
										bIsDiluted = true;
									}
								}
								// Returns the reader to the element node, so the name check below
								// sees the element's name rather than the last attribute's name.
								xr.MoveToElement();
							}

							// Opening the expected M element creates a detached row and restarts
							// channel numbering, so Ch1 inside M3 writes to column 1. The row
							// joins the table only at the matching end tag.
							if (xr.Name.Equals(sMeasElement))
							{
								// NewRow gives the row the table's current columns, which is why
								// Channels must already have added the channel columns.
								dataRow = m_dataTable.NewRow(); // create new row
								iCounterChannel = 1;
								strChannelHeader = "Ch1";
							}

							break;

						case XmlNodeType.Text: // store the text of the element
							// Overwrites the buffer with the latest text. An empty element
							// produces no Text node, so its end tag sees the text stored last, or
							// an empty string where an earlier branch cleared the buffer.
							sElementValue = xr.Value;
							break;

						case XmlNodeType.EndElement: // the end of an element
							// Check if this is Channels Element
							if (xr.Name.Equals("Channels"))
							{
								// A count of "3" adds Channel 1 to Channel 3 to both tables,
								// giving four columns with the fixed column at index 0. Zero or a
								// negative count adds none, and non-numeric text throws. A second
								// Channels element would try to add column names that already
								// exist, which DataTable rejects with an exception.
								int iChannelCount = Convert.ToInt32(sElementValue);

								// Add the required columns
								for (int iCounterColumn = 0; iCounterColumn < iChannelCount; iCounterColumn++)
								{
									m_dataTable.Columns.Add(("Channel " + (iCounterColumn + 1).ToString()), typeof(string));
									m_dataResults.Columns.Add("Channel " + (iCounterColumn + 1).ToString(), typeof(string));
								}
							}
							else if (xr.Name.Equals(sMeasElement))
							{
								// Rows are added in document order. After M1 closes the next
								// expected name is "M2", so a skipped number leaves every later M
								// unmatched.
								m_dataTable.Rows.Add(dataRow);
								iCounterLine++;
								sMeasElement = "M" + iCounterLine.ToString();
							}
								//Check if this is a channel value element
							else if (xr.Name.Equals(strChannelHeader))
							{
								// Decides how the buffered channel value is shown: first as a
								// date/time if it contains ':' after the first character, then as
								// a decimal number if it contains '.', otherwise as plain text.
								bool bFormatted = false;
								int iIndex = sElementValue.IndexOf(":"); // if we have timedate
								if (iIndex > 0)
								{
									try
									{
										// Parsed with invariant rules and re-rendered in the
										// current culture's "G" pattern (short date plus long
										// time). No "*" prefix is added on this path, even for
										// diluted values.
										DateTime time = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
										dataRow[iCounterChannel] = time.ToString("G", DateTimeFormatInfo.CurrentInfo);
										bFormatted = true;
									}
									catch
									{
									}
								}

								if (!bFormatted)
								{
									iIndex = sElementValue.IndexOf("."); // if we have a decimal number
									if (iIndex > 0)
									{
										try
										{
											// Keeps the number of digits the device sent. For
											// "12.345", '.' is at index 2 and the length is 6, so
											// iDecimals is 6 - 2 - 1 = 3 and the value is
											// formatted as "N3". A culture with a comma separator
											// then shows "12,345". "N" also inserts group
											// separators, so "1234.5" becomes "1,234.5" under
											// en-US.
											int iDecimals = sElementValue.Length - iIndex - 1;
											decimal dValue = Decimal.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
											if (bIsDiluted)
											{
												// A diluted value gets a "*" prefix in front of the
												// formatted number, for example "*12,345".
												dataRow[iCounterChannel] = "*" + dValue.ToString("N" + iDecimals.ToString(), NumberFormatInfo.CurrentInfo);
											}
											else
											{
												dataRow[iCounterChannel] = dValue.ToString("N" + iDecimals.ToString(), NumberFormatInfo.CurrentInfo);
											}
										}
										catch
										{
											// If the text contains '.' but does not parse as a
											// decimal, it is shown unchanged and without the "*"
											// prefix.
											dataRow[iCounterChannel] = sElementValue;
										}
									}
									else
									{
										// Values without '.' after the first character, such as
										// integers or status text, are copied as they are, with
										// "*" if diluted. A value starting with '.' also lands
										// here unformatted.
										if (bIsDiluted)
										{
											dataRow[iCounterChannel] = "*" + sElementValue;
										}
										else
										{
											dataRow[iCounterChannel] = sElementValue;
										}
									}
								}

								// After each Ch value the flag, channel counter and buffer are
								// reset and the next expected name becomes "Ch2" and so on. A row
								// with more Ch values than channel columns makes the row indexer
								// throw, which aborts the load.
								bIsDiluted = false; // reset flag that parameter is diluted
								iCounterChannel++;
								strChannelHeader = "Ch" + iCounterChannel.ToString();
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals(strChannelInfoElement))
							{
								// Builds the caption from the collected Unit and Name. "Endtime"
								// replaces the unit with the localized end label. Unit "mbar" with
								// Name "P1" gives "mbar P1". Without a Name the unit alone
								// remains. With an empty unit, " P1" is trimmed to "P1".
								if (strChannelInfoName == "Endtime")
								{
									strUnit = Localize.GetText(m_rm, "Label.End.Text");
								}
								else if (strChannelInfoName.Length > 0)
								{
									strUnit = strUnit + " " + strChannelInfoName;
								}

								// put name into column headers
								m_dataTable.Columns[iCounterMeasChannel].Caption = Unicode.VisibleChars(strUnit.Trim());
								m_dataResults.Columns[iCounterMeasChannel].Caption = Unicode.VisibleChars(strUnit.Trim());

								// Clears the per-channel values so the next ChannelInfo starts
								// with no unit or name, then advances to the next channel number.
								strChannelInfoName = string.Empty;
								strUnit = string.Empty;

								iCounterMeasChannel++;
								strChannelInfoElement = "ChannelInfo" + iCounterMeasChannel.ToString();

							}
							else if (xr.Name.Equals("Time"))
							{
								// Fills column 0 of the current row in the same "G" format as date
								// channel values. Unlike those, a parse failure here is not caught
								// locally and ends the whole load.
								DateTime time = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
								dataRow[0] = time.ToString("G", DateTimeFormatInfo.CurrentInfo);
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("StartTime"))
							{
								// StartTime and EndTime are stored as DateTime values parsed with
								// invariant rules. Neither field is reset at the top.
								m_timeStart = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("EndTime"))
							{
								m_timeEnd = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("Duration"))
							{
								// Duration is given in whole seconds, so "90" becomes a span of 1
								// minute 30 seconds.
								int iDurationInSeconds = Int32.Parse(sElementValue);
								m_duration = TimeSpan.FromSeconds(iDurationInSeconds);
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("Unit"))
							{
								// Stored in the per-channel array at the index of the ChannelInfo
								// being read, so Unit must close before its ChannelInfo closes. It
								// is also kept in strUnit for the caption.
								m_strUnitsObbera330[iCounterMeasChannel] = sElementValue;
								strUnit = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("ViewIdentObbera330"))
							{
								// Indexed by the same channel number as Unit.
								m_strViewIdentsObbera330[iCounterMeasChannel] = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("Name"))
							{
								// Kept until the ChannelInfo end tag, where it is appended to the
								// caption or, for "Endtime", replaces the unit.
								strChannelInfoName = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("Precision"))
							{
								// The precision text is keyed by the channel number as a string,
								// so ChannelInfo2's precision is stored under "2".
								m_fieldPrecision.AddField(iCounterMeasChannel.ToString(), sElementValue);
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("Cycle"))
							{
								// Not reset at the top, so a protocol without Cycle keeps the
								// previous value.
								m_strCycle = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("Instrument"))
							{
								m_strInstrument = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("SerialNumber"))
							{
								// This and most scalar branches that follow leave sElementValue as
								// it is; the next text node overwrites it.
								m_strSerialNumber = sElementValue;
							}
							else if (xr.Name.Equals("RequiredPeriod"))
							{
								// Convert.ToInt32 on a string parses a decimal integer. Empty or
								// non-numeric text throws a FormatException, which the outer
								// handler reports.
								m_iRequiredPeriod = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("Serviceability"))
							{
								// Integer-to-enum casts store any number without a range check.
								m_iServiceability = (Serviceability)Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("VisualInspection"))
							{
								m_iVisualInspection = (VisualInspection)Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("PressureDiffAllowed"))
							{
								// InvariantInfo fixes '.' as the decimal separator regardless of
								// the UI culture, so "2.5" gives 2.5. The default number style
								// also allows ',' as a group separator, so "2,5" is read as 25.
								m_fPressureDiffAllowed = Single.Parse(sElementValue,NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("CheckPressure"))
							{
								m_fCheckPressure = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("CheckPressureUnit"))
							{
								m_strCheckPressureUnit = sElementValue;
							}
							else if (xr.Name.Equals("GasType"))
							{
								m_iGasType = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("PipelineType"))
							{
								m_iPipelineType = (PipelineType)Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("PipelineVolume"))
							{
								m_iPipelineVolume = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("PipelineVolumeLit"))
							{
								m_fPipelineVolumeLit = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("PipelineMaterial"))
							{
								m_strPipelineMaterial = sElementValue;
							}
							else if (xr.Name.Equals("TelltaleCount"))
							{
								m_strTelltaleCount = sElementValue;
							}
							else if (xr.Name.Equals("TelltaleNumber"))
							{
								m_strTelltaleNumber = sElementValue;
							}
							else if (xr.Name.Equals("TestMedium"))
							{
								m_strTestMedium = sElementValue;
							}
							else if (xr.Name.Equals("TestType"))
							{
								m_strTestType = sElementValue;
							}
							else if (xr.Name.Equals("PipelineCompressionConnectors"))
							{
								m_iPipelineCompressionConnectors = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("TesterName"))
							{
								m_strTesterName = sElementValue;
							}
							else if (xr.Name.Equals("ConnectionToPipeline"))
							{
								// Only the three listed connection kinds get localized text. Any
								// other number leaves m_strConnectionToPipeline at the empty
								// string set at the top.
								ConnectionToPipeline connectionToPipeline = (ConnectionToPipeline)Convert.ToInt32(sElementValue);

								switch (connectionToPipeline)
								{
								case ConnectionToPipeline.DirectParallel:
									m_strConnectionToPipeline = Localize.GetText(m_rm, "Connection.DirectParallel.Text");
									break;
								case ConnectionToPipeline.DirectSerial:
									m_strConnectionToPipeline = Localize.GetText(m_rm, "Connection.DirectSerial.Text");
									break;
								case ConnectionToPipeline.InDirectAir:
									m_strConnectionToPipeline = Localize.GetText(m_rm, "Connection.InDirectAir.Text");
									break;
								default:
									break;
								}
							}
							else if (xr.Name.Equals("PipelineNominalDiameter"))
							{
								m_strPipelineNominalDiameter = sElementValue;
							}
							else if (xr.Name.Equals("StabilizationTime"))
							{
								m_iStabilizationTime = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("StabilizationTimeRequired"))
							{
								m_iStabilizationTimeRequired = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("MeasureTime"))
							{
								m_iMeasureTime = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("AbsolutePressure"))
							{
								m_fAbsolutePressure = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("ReferencePressure"))
							{
								m_fReferencePressure = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("Volume"))
							{
								m_fVolume = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("StartStab"))
							{
								m_dateStartStab = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("StartMeas"))
							{
								m_dateStartMeas = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("StopMeas"))
							{
								m_dateStopMeas = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("PressurePrecision"))
							{
								m_strPressurePrecision = sElementValue;
							}
							else if (xr.Name.Equals("AbsolutePressureUnit"))
							{
								m_strAbsolutePressureUnit = sElementValue;
							}
							else if (xr.Name.Equals("PressureUnit"))
							{
								m_strPressureUnit = sElementValue;
							}
							else if (xr.Name.Equals("PressureTestUnit"))
							{
								m_strPressureTestUnit = sElementValue;
							}
							else if (xr.Name.Equals("Pressure1"))
							{
								m_fPressure1 = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("Pressure2"))
							{
								m_fPressure2 = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("PressureDiff"))
							{
								m_fPressureDiff = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("Tolerance"))
							{
								m_fTolerance = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("LeakageRate"))
							{
								m_fLeakageRate = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("LeakageRateUncorrected"))
							{
								m_fLeakageRateUncorrected = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("WorkingPressure"))
							{
								m_fWorkingPressure = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("TemperatureChange"))
							{
								m_fTemperatureChange = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("TestPassed"))
							{
								m_iTestPassed = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("Fuel"))
							{
								m_strFuel = sElementValue;
							}
							else if (xr.Name.Equals("OilDerivate"))
							{
								m_iOilDerivate = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("CO2max"))
							{
								m_fCO2max = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("O2Ref"))
							{
								m_fO2Ref = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("UserFuel"))
							{
								m_iUserFuel = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("FuelIsGas"))
							{
								m_iFuelIsGas = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("HCT"))
							{
								m_fHCT = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("HCTUnit"))
							{
								m_strHCTUnit = sElementValue;
							}
							else if (xr.Name.Equals("SmokeNumber1"))
							{
								// Convert.ToSingle with InvariantInfo reads the text under the
								// same invariant rules as the Single.Parse branches above.
								m_fSmokeNumber1 = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("SmokeNumber2"))
							{
								m_fSmokeNumber2 = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("SmokeNumber3"))
							{
								m_fSmokeNumber3 = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("SmokeNumberMean"))
							{
								m_fSmokeNumberMean = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("SmokePumpNumber"))
							{
								m_strSmokePumpNr = sElementValue;
							}
							else if (xr.Name.Equals("LoadRange"))
							{
								m_strLoadRange = sElementValue;
							}
							else if (xr.Name.Equals("FuelHumidity"))
							{
								m_fFuelHumidity = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("NominalPower"))
							{
								m_fNominalPower = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("ParticleRaw"))
							{
								m_fParticleRaw = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("COUncertainty95"))
							{
								m_fCOUncertainty95 = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("MassUncertainty95"))
							{
								m_fMassUncertainty95 = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("MassUncertainty75"))
							{
								m_fMassUncertainty75 = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("FirmwareVersionProbe"))
							{
								m_strFirmwareVersionProbe = sElementValue;
							}
							else if (xr.Name.Equals("FirmwareVersionBox"))
							{
								m_strFirmwareVersionBox = sElementValue;
							}
							else if (xr.Name.Equals("LastServiceProbe"))
							{
								m_dateLastServiceProbe = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("LastServiceBox"))
							{
								m_dateLastServiceBox = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("SerialNumberBox"))
							{
								m_strSerialNumberBox = sElementValue;
							}
							else if (xr.Name.Equals("SerialNumberProbe"))
							{
								m_strSerialNumberProbe = sElementValue;
							}
							else if (xr.Name.Equals("FirmwareVersion"))
							{
								m_strFirmwareVersion = sElementValue;
							}
							else if (xr.Name.Equals("SystemType"))
							{
								m_strSystemType = sElementValue;
							}
							else if (xr.Name.Equals("AmbientTemperatureUnit"))
							{
								m_strAmbientTemperatureUnit = sElementValue;
							}
							else if (xr.Name.Equals("AmbientTemperature"))
							{
								m_fAmbientTemperature = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AmbientHumidity"))
							{
								m_fAmbientHumidity = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("ParticleLimit"))
							{
								// Removes the unit suffix before parsing, so "0.15 g/m³" becomes
								// "0.15" and then 0.15. Any other unit text stays in place and
								// makes the parse throw.
								sElementValue = sElementValue.Replace(" g/m³", "");
								m_fParticleLimit = Convert.ToSingle(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("Refrigerant"))
							{
								m_strRefrigerant = sElementValue;
							}
							else if (xr.Name.Equals("Altitude"))
							{
								m_fAltitude = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("PressureMode"))
							{
								// Parses with invariant rules into m_iPressureMode, which
								// otherwise stays -1.
								m_iPressureMode = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("COLessThan"))
							{
								m_iCOLessThan = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("LegalRegulation"))
							{
								m_iLegalRegulation = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("Isolation"))
							{
								m_iIsolation = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("Controller"))
							{
								m_iController = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("CirculationOfAir"))
							{
								m_iCirculationOfAir = Convert.ToInt32(sElementValue);
							}
							else if (xr.Name.Equals("BoilerBrand"))
							{
								// These string and date branches clear the buffer after reading
								// it.
								m_strBoilerBrand = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("BoilerModel"))
							{
								m_strBoilerModel = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("BurnerBrand"))
							{
								m_strBurnerBrand = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("BurnerModel"))
							{
								m_strBurnerModel = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("InjectorType"))
							{
								m_strInjectorType = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("SerialNumberBoiler"))
							{
								m_strSerialNumberBoiler = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("BoilerModelType"))
							{
								m_strBoilerModelType = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("SmokeOutletType"))
							{
								m_strSmokeOutletType = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("BoilerType"))
							{
								m_strBoilerType = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("NoxEmissionClass"))
							{
								m_strNoxEmissionClass = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("NoxEmissionClassGasOther"))
							{
								m_strNoxEmissionClassGasOther = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("C3H8"))
							{
								m_strC3H8 = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("ParticleText"))
							{
								m_strParticleText = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("BoilerInitiation"))
							{
								// Dates are parsed with invariant rules. Text that is not a valid
								// date throws and ends the load.
								m_dateBoilerInitiation = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("BurnerInitiation"))
							{
								m_dateBurnerInitiation = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("LastServiceHeatingSystem"))
							{
								m_dateLastServiceHeatingSystem = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("LastVisitChimneySweeper"))
							{
								m_dateLastVisitChimneySweeper = DateTime.Parse(sElementValue, DateTimeFormatInfo.InvariantInfo);
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("ActualPower"))
							{
								m_fActualPower = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("ReferencePower"))
							{
								m_fReferencePower = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("PressureInjection"))
							{
								m_fPressureInjection = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("COAmb"))
							{
								// The value is parsed first because GetCOAmbResult is computed
								// from it. m_strCOAmbResult therefore reflects the last COAmb
								// element in the protocol.
								m_fCOAmb = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
								m_strCOAmbResult = GetCOAmbResult(m_fCOAmb);
							}
							else if (xr.Name.Equals("Draft"))
							{
								m_fDraft = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationVentilationOK"))
							{
								// Each attestation element is parsed with invariant rules, so "1"
								// stores 1. An attestation missing from the protocol stays at -1.
								m_iAttestationVentilationOK = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationBoilerCleaned"))
							{
								m_iAttestationBoilerCleaned = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationChimneyIsolationOK"))
							{
								m_iAttestationChimneyIsolationOK = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationHotWaterSettingOK"))
							{
								m_iAttestationHotWaterSettingOK = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationTempAndTimeOK"))
							{
								m_iAttestationTempAndTimeOK = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationHeaterUseThermostates"))
							{
								m_iAttestationHeaterUseThermostates = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationHouseIsolationChecked"))
							{
								m_iAttestationHouseIsolationChecked = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationHeatingIsolationChecked"))
							{
								m_iAttestationHeatingIsolationChecked = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationCentralControlActive"))
							{
								m_iAttestationCentralControlActive = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationControlTerminalUsed"))
							{
								m_iAttestationControlTerminalUsed = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationRoomThermostatesUsed"))
							{
								m_iAttestationRoomThermostatesUsed = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationRoomTemperatureEqual"))
							{
								m_iAttestationRoomTemperatureEqual = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationTubesClean"))
							{
								m_iAttestationTubesClean = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationSystemWellDimensioned"))
							{
								m_iAttestationSystemWellDimensioned = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationTipCondensingBoiler"))
							{
								m_iAttestationTipCondensingBoiler = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationTipBlueFlameBurner"))
							{
								m_iAttestationTipBlueFlameBurner = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationTipHeatPump"))
							{
								m_iAttestationTipHeatPump = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationTipSolarThermalEnergy"))
							{
								m_iAttestationTipSolarThermalEnergy = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationTipBiomassIntegration"))
							{
								m_iAttestationTipBiomassIntegration = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationPilotLightOk"))
							{
								m_iAttestationPilotLightOk = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationExtraktorOk"))
							{
								m_iAttestationExtraktorOk = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationConnectingPipeOk"))
							{
								m_iAttestationConnectingPipeOk = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationSafetyCheck"))
							{
								m_iAttestationSafetyCheck = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationFlowOk"))
							{
								m_iAttestationFlowOk = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationExhaustSystemCleaned"))
							{
								m_iAttestationExhaustSystemCleaned = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationBurnerCleaned"))
							{
								m_iAttestationBurnerCleaned = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationFiltersCleaned"))
							{
								m_iAttestationFiltersCleaned = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationHeatingCleaned"))
							{
								m_iAttestationHeatingCleaned = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationPumpChecked"))
							{
								m_iAttestationPumpChecked = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationGrateCleaned"))
							{
								m_iAttestationGrateCleaned = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationCompleteSystemChecked"))
							{
								m_iAttestationCompleteSystemChecked = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationRegulationChecked"))
							{
								m_iAttestationRegulationChecked = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationConnectionDistractionChecked"))
							{
								m_iAttestationConnectionDistractionChecked = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationSealingOk"))
							{
								m_iAttestationSealingOk = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationVentilationCleaned"))
							{
								m_iAttestationVentilationCleaned = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationSupplySystemOk"))
							{
								m_iAttestationSupplySystemOk = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AttestationAshesCompletelyRemoved"))
							{
								m_iAttestationAshesCompletelyRemoved = Int32.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("AT"))
							{
								// The value is parsed here, while its unit and precision below are
								// kept as text. This method does not apply the precision.
								m_fAT = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("ATUnit"))
							{
								m_strUnitAT = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("ATPrecision"))
							{
								m_strPrecisionAT = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("CO"))
							{
								m_fCO = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("COUnit"))
							{
								m_strUnitCO = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("COPrecision"))
							{
								m_strPrecisionCO = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("NOX"))
							{
								m_fNOX = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("NOXUnit"))
							{
								m_strUnitNOX = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("NOXPrecision"))
							{
								m_strPrecisionNOX = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("CO2meas"))
							{
								m_fCO2meas = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("CO2measUnit"))
							{
								m_strUnitCO2meas = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("CO2measPrecision"))
							{
								m_strPrecisionCO2meas = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("O2meas"))
							{
								m_fO2meas = Single.Parse(sElementValue, NumberFormatInfo.InvariantInfo);
							}
							else if (xr.Name.Equals("O2measUnit"))
							{
								m_strUnitO2meas = sElementValue;
								sElementValue = string.Empty;
							}
							else if (xr.Name.Equals("O2measPrecision"))
							{
								m_strPrecisionO2meas = sElementValue;
								sElementValue = string.Empty;
							}

							// End tags whose names match none of the branches above are ignored.
							break;
					}
				}
				// On success the XML reader is closed first, and the underlying StringReader after
				// it.
				xr.Close();
			}
			catch (System.Exception ex)
			{
				// Rows, columns and fields filled before the failure stay as they are. The
				// exception message is shown under error number 18000, and the method returns
				// without rethrowing.
				strReader.Close();
				Error.showErrorText(m_rm, 18000, ex.Message);
				return;
			}
			// Closes the string source after a successful parse.
			strReader.Close();
		}
	}
}
