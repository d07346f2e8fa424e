/*
 * Builds the flat set of named values that a printed measurement report is filled from, and
 * returns it as a one-element array. Localized "Print.*" labels go in first. Then come owner,
 * application, heating-system and customer data, then the measurement's own values, then form
 * details, T324 fields and plugin data. Most measurement values are added only when they differ
 * from a sentinel meaning "not set": a negative number, float.MinValue, DateTime.MinValue, -1 or
 * an empty string. The measurement, heating-system and customer helpers are created on first use
 * and kept in fields for later calls. The finished list is also cached in m_fieldsData.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;

using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;

using SydaTia;
using ElnoRex;
using ElnoRex.UnitConversion;
using BrateVan;
using DB = DalmeRex;
using DalmeRex;
using System.Data.Common;
using Infragistics.Win.UltraWinGrid.ExcelExport;
using System.Data;
using Infragistics.Documents.Excel;
using Microsoft.Win32;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;

namespace Obbera.Modul.Measurement
{
	public partial class ViewMeasurement : Interface
	{
		/// <summary>
		/// Gathers every print field for the report template of type iMeasureType. The view's own
		/// type m_iType gives the edit type name, and iMeasureType gives the template name. The
		/// result holds one FieldList, and every key/value pair this method writes goes into it.
		/// </summary>
		public FieldList[] GetAllFields(int iMeasureType)
		{
			// The array has one element, and all later writes target fieldlist[0]. The whole
			// array, not just the element, is handed to GetAllT324Fields near the end.
			FieldList[] fieldlist = new FieldList[1];
			fieldlist[0] = new FieldList();

			#region Company and Customer

			// The translated names are keyed by the measure type number as a string. The same list
			// is looked up twice: with m_iType for the type being edited and with iMeasureType for
			// the template being printed. For example, m_iType 3 and iMeasureType 5 read keys "3"
			// and "5".
			FieldList measureTypeNames = DalmeRex.MeasureTypes.TranslateNames(m_database, m_programType);
			string strMeasureEditType = measureTypeNames.GetField(this.m_iType.ToString());
			fieldlist[0].AddField("Print.MeasureType", strMeasureEditType);
			string strMeasurePrintType = measureTypeNames.GetField(iMeasureType.ToString());
			fieldlist[0].AddField("Print.MeasureTemplate", strMeasurePrintType);

			// The config object is used three times further down: to switch on the extra 312
			// labels, to fill the owner data, and to choose the altitude display unit.
			DB.Config config = new Config(m_database);

			// Telefonnummer
			fieldlist[0].AddField("Print.Phone", Fieldname.GetLocalizedName("Print.", "Phone"));
			// Faxnummer
			fieldlist[0].AddField("Print.Fax", Fieldname.GetLocalizedName("Print.", "Fax"));
			// Mobilnummer
			fieldlist[0].AddField("Print.Mobile", Fieldname.GetLocalizedName("Print.", "Mobile"));
			// EMail
			fieldlist[0].AddField("Print.Email", Fieldname.GetLocalizedName("Print.", "Email"));
			// Homepage
			fieldlist[0].AddField("Print.Homepage", Fieldname.GetLocalizedName("Print.", "Homepage"));
			// Bearbeiter
			fieldlist[0].AddField("Print.Operator", Fieldname.GetLocalizedName("Print.", "Operator"));
			// Betreiber
			fieldlist[0].AddField("Print.Proprietor", Fieldname.GetLocalizedName("Print.", "Proprietor"));
			// Messung (für Druck)
			fieldlist[0].AddField("Print.MeasureTypePrint", Fieldname.GetLocalizedName("Print.", "MeasureTypePrint"));
			// Anlage
			fieldlist[0].AddField("Print.Plant", Fieldname.GetLocalizedName("Print.", "Plant"));
			// Kältemittel (wenn Abnahmeprotokoll Kälte geöffnet wird)
			if (m_programType == ProgramType.PROGRAM_XT_KK)
			{
				// The refrigerant label is only added when the program type is PROGRAM_XT_KK, so
				// templates for other program types get no Print.Refrigerant key.
				fieldlist[0].AddField("Print.Refrigerant", Fieldname.GetLocalizedName("Print.", "Refrigerant"));
			}

			
		#endregion

			#region Measurement
			// Wartungsprotokoll
			fieldlist[0].AddField("Print.Measurement", Fieldname.GetLocalizedName("Print.", "Measurement"));
			// Each label key is "Print." plus the term, and its value is the localized text for
			// that same term. A template can therefore print captions in the user's language next
			// to the data fields.
			fieldlist[0].AddField("Print.Start", Fieldname.GetLocalizedName("Print.", "Start"));
			fieldlist[0].AddField("Print.End", Fieldname.GetLocalizedName("Print.", "End"));
			fieldlist[0].AddField("Print.Device", Fieldname.GetLocalizedName("Print.", "Device"));
			fieldlist[0].AddField("Print.SerialNumber", Fieldname.GetLocalizedName("Print.", "SerialNumber"));
			
			// Abnahmeprotokoll
			fieldlist[0].AddField("Print.LeakageRate", Fieldname.GetLocalizedName("Print.", "LeakageRate"));
			fieldlist[0].AddField("Print.TemperatureChange", Fieldname.GetLocalizedName("Print.", "TemperatureChange"));

			// The 312 block adds the labels for stabilization, pressure, volume, temperature and
			// test-result captions. When IsObbera312 is false, none of these keys exist in the
			// list.
			if (config.IsObbera312 == true)
			{
				// Abnahmeprotokoll 312
				fieldlist[0].AddField("Print.StabilizationTime", Fieldname.GetLocalizedName("Print.", "StabilizationTime"));
				fieldlist[0].AddField("Print.MeasureTime", Fieldname.GetLocalizedName("Print.", "MeasureTime"));
				fieldlist[0].AddField("Print.AbsolutePressure", Fieldname.GetLocalizedName("Print.", "AbsolutePressure"));
				fieldlist[0].AddField("Print.ReferencePressure", Fieldname.GetLocalizedName("Print.", "ReferencePressure"));
				fieldlist[0].AddField("Print.Volume", Fieldname.GetLocalizedName("Print.", "Volume"));
				fieldlist[0].AddField("Print.StartStabilization", Fieldname.GetLocalizedName("Print.", "StartStabilization"));
				fieldlist[0].AddField("Print.StartMeasurement", Fieldname.GetLocalizedName("Print.", "StartMeasurement"));
				fieldlist[0].AddField("Print.StopMeasurement", Fieldname.GetLocalizedName("Print.", "StopMeasurement"));
				fieldlist[0].AddField("Print.Pressure1", Fieldname.GetLocalizedName("Print.", "Pressure1"));
				fieldlist[0].AddField("Print.Pressure2", Fieldname.GetLocalizedName("Print.", "Pressure2"));
				fieldlist[0].AddField("Print.PressureDiff", Fieldname.GetLocalizedName("Print.", "PressureDiff"));
				fieldlist[0].AddField("Print.Tolerance", Fieldname.GetLocalizedName("Print.", "Tolerance"));
				fieldlist[0].AddField("Print.Gastype", Fieldname.GetLocalizedName("Print.", "Gastype"));
				fieldlist[0].AddField("Print.Seconds", Fieldname.GetLocalizedName("Print.", "Seconds"));
				fieldlist[0].AddField("Print.Liter", Fieldname.GetLocalizedName("Print.", "Liter"));
				fieldlist[0].AddField("Print.TemperatureBegin", Fieldname.GetLocalizedName("Print.", "TemperatureBegin"));
				fieldlist[0].AddField("Print.TemperatureEnd", Fieldname.GetLocalizedName("Print.", "TemperatureEnd"));
				fieldlist[0].AddField("Print.TemperatureDiff", Fieldname.GetLocalizedName("Print.", "TemperatureDiff"));
				fieldlist[0].AddField("Print.PressureAbsStart", Fieldname.GetLocalizedName("Print.", "PressureAbsStart"));
				fieldlist[0].AddField("Print.PressureAbsEnd", Fieldname.GetLocalizedName("Print.", "PressureAbsEnd"));
				fieldlist[0].AddField("Print.PressureAbsDiff", Fieldname.GetLocalizedName("Print.", "PressureAbsDiff"));
				fieldlist[0].AddField("Print.TestResult", Fieldname.GetLocalizedName("Print.", "TestResult"));
				fieldlist[0].AddField("Print.PressureDiffCompensated", Fieldname.GetLocalizedName("Print.", "PressureDiffCompensated"));
				fieldlist[0].AddField("Print.PressureTest", Fieldname.GetLocalizedName("Print.", "PressureTest"));
			}
			// The duration labels sit outside the 312 block, so they are added for every
			// configuration.
			fieldlist[0].AddField("Print.DurationActual", Fieldname.GetLocalizedName("Print.", "DurationActual"));
			fieldlist[0].AddField("Print.DurationExpected", Fieldname.GetLocalizedName("Print.", "DurationExpected"));

			// Abgastest
			fieldlist[0].AddField("Print.Types", Fieldname.GetLocalizedName("Print.", "Types"));
			fieldlist[0].AddField("Print.FirmwareVersion", Fieldname.GetLocalizedName("Print.", "FirmwareVersion"));
			fieldlist[0].AddField("Print.LastService", Fieldname.GetLocalizedName("Print.", "LastService"));
			fieldlist[0].AddField("Print.ExtendedUncertainties", Fieldname.GetLocalizedName("Print.", "ExtendedUncertainties"));
			fieldlist[0].AddField("Print.ParticleConcentration", Fieldname.GetLocalizedName("Print.", "ParticleConcentration"));
			fieldlist[0].AddField("Print.COConcentration", Fieldname.GetLocalizedName("Print.", "COConcentration"));
			fieldlist[0].AddField("Print.Fuel", Fieldname.GetLocalizedName("Print.", "Fuel"));
			fieldlist[0].AddField("Print.O2base", Fieldname.GetLocalizedName("Print.", "O2base"));
			fieldlist[0].AddField("Print.CO2max", Fieldname.GetLocalizedName("Print.", "CO2max"));
			fieldlist[0].AddField("Print.FuelHumidity", Fieldname.GetLocalizedName("Print.", "FuelHumidity"));
			fieldlist[0].AddField("Print.ParticleLimit", Fieldname.GetLocalizedName("Print.", "ParticleLimit"));
			fieldlist[0].AddField("Print.AmbientTemperature", Fieldname.GetLocalizedName("Print.", "AmbientTemperature"));
			fieldlist[0].AddField("Print.AmbientHumidity", Fieldname.GetLocalizedName("Print.", "AmbientHumidity"));
			fieldlist[0].AddField("Print.HeatCarrierTemperature", Fieldname.GetLocalizedName("Print.", "HeatCarrierTemperature"));
			fieldlist[0].AddField("Print.NominalPower", Fieldname.GetLocalizedName("Print.", "NominalPower"));
			fieldlist[0].AddField("Print.LoadRange", Fieldname.GetLocalizedName("Print.", "LoadRange"));
			fieldlist[0].AddField("Print.Confidenceinterval95", Fieldname.GetLocalizedName("Print.", "Confidenceinterval95"));

			// andere
			fieldlist[0].AddField("Print.Signature", Fieldname.GetLocalizedName("Print.", "Signature"));
			fieldlist[0].AddField("Print.Date", Fieldname.GetLocalizedName("Print.", "Date"));
			fieldlist[0].AddField("Print.ParticleBox", Fieldname.GetLocalizedName("Print.", "ParticleBox"));
			fieldlist[0].AddField("Print.Probe", Fieldname.GetLocalizedName("Print.", "Probe"));
			fieldlist[0].AddField("Print.Place", Fieldname.GetLocalizedName("Print.", "Place"));
			fieldlist[0].AddField("Print.Analyzer", Fieldname.GetLocalizedName("Print.", "Analyzer"));

			// Owner data is written into the same list after all label keys, so it lands next to
			// the Print.* captions.
			config.FillOwnerData(fieldlist[0]);

			// Anwendungsdaten
			if (m_measurement == null)
			{
				// The measurement helper is created only if it is still null and is then reused.
				// The later GetFormularID call depends on this step having run, because it uses
				// m_measurement without its own null check.
				m_measurement = new DalmeRex.Measurement(m_database);
			}
			// Application data is read for the measurement currently shown,
			// m_strActualMeasurementID.
			m_measurement.GetApplicationData(m_strActualMeasurementID, fieldlist[0]);
			// Anlagen-Daten
			if (m_heatingSystem == null)
			{
				// Created on first use and kept in the field, so repeated report generation reuses
				// the same heating-system helper.
				m_heatingSystem = new DalmeRex.HeatingSystem(m_database);
			}
			// System data and the data sheet are both read for m_strSystemID. They fill the
			// System* keys that the next steps and the customer lookup read back.
			m_heatingSystem.FillSystemData(m_strSystemID, fieldlist[0], false);
			m_heatingSystem.GetDataSheet(m_strSystemID, fieldlist[0]);
			// die Texteingabe für die Feuerungsleistung und Kesselnennleistung, soll ausgegeben werden
			if (fieldlist[0].GetField("SystemFurnacePowerText").Length > 0)
			{
				fieldlist[0].SetField("SystemFurnacePower", fieldlist[0].GetField("SystemFurnacePowerText"));
			}
			// Same override for the boiler power: a non-empty SystemBoilerPowerText wins over
			// SystemBoilerPower.
			if (fieldlist[0].GetField("SystemBoilerPowerText").Length > 0)
			{
				fieldlist[0].SetField("SystemBoilerPower", fieldlist[0].GetField("SystemBoilerPowerText"));
			}
			// Kunden-Daten
			string strCustomerID = fieldlist[0].GetField("SystemCustomerID");
			if (m_customer == null)
			{
				m_customer = new DalmeRex.Customer(m_database);
			}
			m_customer.FillCustomerData(strCustomerID, fieldlist[0], false);
			#endregion
			#region Messung
			// The "G" format gives the general date and time pattern of the current culture, with
			// short date and long time.
			fieldlist[0].AddField("MeasurementStartTime", m_timeStart.ToString("G"));
			fieldlist[0].AddField("MeasurementEndTime", m_timeEnd.ToString("G"));
			fieldlist[0].AddField("MeasurementInstrument", m_strInstrument);
			fieldlist[0].AddField("MeasurementSerialNumber", m_strSerialNumber);
			fieldlist[0].AddField("MeasurementID", m_strActualMeasurementID);
			// The block up to the matching brace only runs for PROGRAM_XT. It adds the leak-test
			// values, so other program types never get these Measurement* keys.
			if (m_programType == ProgramType.PROGRAM_XT)
			{
				// SPECIFIC FOR OBBERA 330
				if (m_dataTable.Rows.Count == 1)
				{
					DataRow row = m_dataTable.Rows[0];
					// Column 0 is skipped. Each remaining column index also indexes
					// m_strViewIdentsObbera330 and m_strUnitsObbera330, so both arrays need at
					// least as many entries as the table has columns.
					for (int i = 1; i < m_dataTable.Columns.Count; i++)
					{
						// Columns whose ident is empty are not exported. For example, ident "P1"
						// with unit "mbar" produces the key "Obbera330Value_P1_mbar".
						if (m_strViewIdentsObbera330[i].Length > 0)
						{
							// The as-cast yields null when the cell holds a non-string value such
							// as DBNull, and that null is stored as the field value.
							string strTemp = row[i] as string;
							fieldlist[0].AddField("Obbera330Value_" + m_strViewIdentsObbera330[i] + "_" + m_strUnitsObbera330[i], strTemp);
						}
					}
				}
				// The check pressure is stored as value and unit joined by one space, for example
				// "150 mbar".
				fieldlist[0].AddField("MeasurementCheckPressure", m_strCheckPressure + " " + m_strCheckPressureUnit);
				fieldlist[0].AddField("MeasurementGasType", m_strGasType);
				fieldlist[0].AddField("MeasurementPipelineVolume", m_strPipelineVolume);
				fieldlist[0].AddField("MeasurementPipelineType", m_strPipelineType);
				fieldlist[0].AddField("MeasurementVisualInspection", m_strVisualInspection);
				fieldlist[0].AddField("MeasurementServiceability",
						  m_strServiceability);
				fieldlist[0].AddField("MeasurementTelltaleCount", m_strTelltaleCount);
				fieldlist[0].AddField("MeasurementTelltaleNumber", m_strTelltaleNumber);
				// A negative uncorrected leakage rate means "not measured", and the key is
				// omitted. Otherwise "F2" rounds to two decimals, so 0.456 becomes "0.46 l/h" with
				// the current culture's decimal separator.
				if (m_fLeakageRateUncorrected >= 0)
					fieldlist[0].AddField("MeasurementLeakageRateUncorrected", m_fLeakageRateUncorrected.ToString("F2") + " l/h");
				// The stabilization time is stored twice: as raw seconds and as a TimeSpan string.
				// For example, 125 gives "125" and "00:02:05".
				if (m_iStabilizationTime >= 0)
				{
					fieldlist[0].AddField("MeasurementStabilizationTime", m_iStabilizationTime.ToString());
					fieldlist[0].AddField("MeasurementStabilizationTimeActual", ((TimeSpan)TimeSpan.FromSeconds(m_iStabilizationTime)).ToString());
				}
				if (m_iStabilizationTimeRequired >= 0)
					fieldlist[0].AddField("MeasurementStabilizationTimeRequired", ((TimeSpan)TimeSpan.FromSeconds(m_iStabilizationTimeRequired)).ToString());
				if (m_iMeasureTime >= 0)
					fieldlist[0].AddField("MeasurementMeasureTime", m_iMeasureTime.ToString());
				if (m_fAbsolutePressure >= 0)
					fieldlist[0].AddField("MeasurementAbsolutePressure", m_fAbsolutePressure.ToString("F1") + " " + m_strAbsolutePressureUnit);
				if (m_fVolume >= 0)
					fieldlist[0].AddField("MeasurementVolume", m_fVolume.ToString("F1"));
				// DateTime.MinValue marks an unset timestamp. Set timestamps use the current
				// culture's general date/time pattern.
				if (m_dateStartStab != DateTime.MinValue)
					fieldlist[0].AddField("MeasurementStartStabilization", m_dateStartStab.ToString("G", DateTimeFormatInfo.CurrentInfo));
				if (m_dateStartMeas != DateTime.MinValue)
					fieldlist[0].AddField("MeasurementStartMeasurement", m_dateStartMeas.ToString("G", DateTimeFormatInfo.CurrentInfo));
				if (m_dateStopMeas != DateTime.MinValue)
					fieldlist[0].AddField("MeasurementStopMeasurement", m_dateStopMeas.ToString("G", DateTimeFormatInfo.CurrentInfo));
				// A zero duration is treated as unset and omitted.
				if (m_duration.TotalSeconds != 0)
					fieldlist[0].AddField("MeasurementDuration", m_duration.ToString());
				// Only TimeSpan.MinValue counts as unset here, so a zero required period is still
				// printed as "00:00:00".
				if (m_requiredPeriod > TimeSpan.MinValue)
					fieldlist[0].AddField("MeasurementRequiredPeriod", m_requiredPeriod.ToString());
				// One precision format is shared by all pressure values below. It comes from
				// GetPrecision and m_strPressurePrecision, so all of them print with the same
				// number of decimals.
				string strPrecision = GetPrecision(m_strPressurePrecision);
				if (m_fPressure1 != float.MinValue)
					fieldlist[0].AddField("MeasurementPressure1", m_fPressure1.ToString(strPrecision) + " " + m_strPressureUnit);
				if (m_fPressure2 != float.MinValue)
					fieldlist[0].AddField("MeasurementPressure2", m_fPressure2.ToString(strPrecision) + " " + m_strPressureUnit);
				if (m_fPressureDiff != float.MinValue)
					fieldlist[0].AddField("MeasurementPressureDiff", m_fPressureDiff.ToString(strPrecision) + " " + m_strPressureUnit);
				if (m_fPressureDiffAllowed != float.MinValue)
					fieldlist[0].AddField("MeasurementPressureDiffAllowed", m_fPressureDiffAllowed.ToString(strPrecision) + " " + m_strPressureUnit);
				// The tolerance uses the pressure precision but gets no unit suffix.
				if (m_fTolerance != float.MinValue)
					fieldlist[0].AddField("MeasurementTolerance", m_fTolerance.ToString(strPrecision));
				if (m_fLeakageRate != float.MinValue)
					fieldlist[0].AddField("MeasurementLeakageRate", m_fLeakageRate.ToString("F2") + " l/h");
				if (m_fWorkingPressure != float.MinValue)
					fieldlist[0].AddField("MeasurementWorkingPressure", m_fWorkingPressure.ToString("F1") + " " + m_strCheckPressureUnit);
				if (m_fTemperatureChange != float.MinValue)
					fieldlist[0].AddField("MeasurementTemperatureChange", m_fTemperatureChange.ToString("F1") + " °C");
			}

			// The remark is read from the text box at call time, so unsaved edits in the view
			// appear in the report.
			fieldlist[0].AddField("MeasurementRemark", m_textRemark.Text);
			
			fieldlist[0].AddField("MeasurementFuel", m_strFuel);
			if (m_iOilDerivate >= 0)
				fieldlist[0].AddField("MeasurementOilDerivat", m_iOilDerivate == 1 ? Localize.GetText(m_rm, "yes") : Localize.GetText(m_rm, "no"));
			// The combustion values use -1 style sentinels: any negative value is unset. Set
			// values are formatted with one decimal in the current culture, for example 11.73
			// becomes "11.7 %".
			if (m_fCO2max >= 0)
				fieldlist[0].AddField("MeasurementCO2max", m_fCO2max.ToString("F1", NumberFormatInfo.CurrentInfo) + " %");
			if (m_fO2Ref >= 0)
				fieldlist[0].AddField("MeasurementO2Ref", m_fO2Ref.ToString("F1", NumberFormatInfo.CurrentInfo) + " %");
			if (m_fSmokeNumber1 >= 0)
				fieldlist[0].AddField("MeasurementSmokeNumber1", m_fSmokeNumber1.ToString("F1", NumberFormatInfo.CurrentInfo));
			if (m_fSmokeNumber2 >= 0)
				fieldlist[0].AddField("MeasurementSmokeNumber2", m_fSmokeNumber2.ToString("F1", NumberFormatInfo.CurrentInfo));
			if (m_fSmokeNumber3 >= 0)
				fieldlist[0].AddField("MeasurementSmokeNumber3", m_fSmokeNumber3.ToString("F1", NumberFormatInfo.CurrentInfo));
			if (m_fSmokeNumberMean >= 0)
				fieldlist[0].AddField("MeasurementSmokeNumberMean", m_fSmokeNumberMean.ToString("F1", NumberFormatInfo.CurrentInfo));
			// The heat carrier temperature is only printed when it lies strictly between -100000
			// and 10000. Values outside that window are treated as unset, and the unit comes from
			// m_strHCTUnit.
			if (m_fHCT > -100000 && m_fHCT < 10000)
				fieldlist[0].AddField("MeasurementHCT", m_fHCT.ToString("F1", NumberFormatInfo.CurrentInfo) + " " + this.m_strHCTUnit);
			fieldlist[0].AddField("MeasurementSmokePumpNr", m_strSmokePumpNr);
			fieldlist[0].AddField("MeasurementRefrigerant", m_strRefrigerant);
			if (m_fFuelHumidity >= 0)
				fieldlist[0].AddField("MeasurementFuelHumidity", m_fFuelHumidity.ToString("F2") + " %");
			if (m_fNominalPower >= 0)
				fieldlist[0].AddField("MeasurementNominalPower", m_fNominalPower.ToString("F0") + " kW");
			if (m_fParticleRaw >= 0)
				fieldlist[0].AddField("MeasurementParticleRaw", m_fParticleRaw.ToString("F0") + " mg/m³");
			if (m_strLoadRange != string.Empty)
				fieldlist[0].AddField("MeasurementLoadRange", m_strLoadRange);
			if (m_strFirmwareVersionProbe != string.Empty)
				fieldlist[0].AddField("MeasurementFirmwareVersionProbe", m_strFirmwareVersionProbe);
			if (m_strFirmwareVersionBox != string.Empty)
				fieldlist[0].AddField("MeasurementFirmwareVersionBox", m_strFirmwareVersionBox);
			if (m_strSerialNumberBox != string.Empty)
				fieldlist[0].AddField("MeasurementSerialNumberBox", m_strSerialNumberBox);
			if (m_strSerialNumberProbe != string.Empty)
				fieldlist[0].AddField("MeasurementSerialNumberProbe", m_strSerialNumberProbe);
			// The service dates are printed with the short date pattern only, without a time.
			// DateTime.MinValue means unset.
			if (m_dateLastServiceBox > DateTime.MinValue)
				fieldlist[0].AddField("MeasurementLastServiceBox", m_dateLastServiceBox.ToShortDateString());
			if (m_dateLastServiceProbe > DateTime.MinValue)
				fieldlist[0].AddField("MeasurementLastServiceProbe", m_dateLastServiceProbe.ToShortDateString());
			if (m_fCOUncertainty95 >= 0)
				fieldlist[0].AddField("MeasurementCOUncertainty95", m_fCOUncertainty95.ToString("F1") + " %");
			if (m_fMassUncertainty95 >= 0)
				fieldlist[0].AddField("MeasurementMassUncertainty95", m_fMassUncertainty95.ToString("F1") + " %");
			if (m_fMassUncertainty75 >= 0)
				fieldlist[0].AddField("MeasurementMassUncertainty75", m_fMassUncertainty75.ToString("F1") + " %");
			if (this.m_strFirmwareVersion != string.Empty)
				fieldlist[0].AddField("MeasurementFirmwareVersion", m_strFirmwareVersion);
			if (this.m_strSystemType != string.Empty)
				fieldlist[0].AddField("MeasurementSystemType", m_strSystemType);
			// The ambient temperature can legitimately be negative, so it uses the float.MinValue
			// sentinel instead of the ">= 0" test applied to the other values.
			if (m_fAmbientTemperature != float.MinValue)
				fieldlist[0].AddField("MeasurementAmbientTemperature", m_fAmbientTemperature.ToString("F1") + " " + m_strAmbientTemperatureUnit);
			if (m_fAmbientHumidity >= 0)
				fieldlist[0].AddField("MeasurementAmbientHumidity", m_fAmbientHumidity.ToString("F0") + " %");
			if (m_fParticleLimit != float.MinValue)
				fieldlist[0].AddField("MeasurementParticleLimit", m_fParticleLimit.ToString("F3") + " g/m³");
			if (m_strPipelineMaterial != string.Empty)
				fieldlist[0].AddField("MeasurementPipelineMaterial", m_strPipelineMaterial);
			if (m_strPipelineNominalDiameter != string.Empty)
				fieldlist[0].AddField("MeasurementPipelineNominalDiameter", m_strPipelineNominalDiameter);
			if (m_strTesterName != string.Empty)
				fieldlist[0].AddField("MeasurementTesterName", m_strTesterName);
			// The connector count is only a switch here. The printed text comes from
			// GetPipelineCompressionConnectors.
			if (this.m_iPipelineCompressionConnectors >= 0)
				fieldlist[0].AddField("MeasurementPipelineCompressionConnectors", GetPipelineCompressionConnectors());
			// An altitude at or below -100000 counts as unset. The stored value is converted from
			// ISO units to the display unit.
			if (m_fAltitude > -100000)
			{
				Units displayUnit = Units.METER;
				// The display unit is meters unless the config's PreferedAltitude setting is
				// exactly "1", which selects feet.
				if (config.PreferedAltitude == "1") displayUnit = Units.FEET;
				float fDisplayAltitude = m_fAltitude;
				try
				{
					fDisplayAltitude = UnitConv.ISOToUser(m_fAltitude, displayUnit);
				}
				catch { }
				// "F0" rounds to whole units in the current culture.
				fieldlist[0].AddField("MeasurementAltitude", fDisplayAltitude.ToString("F0", NumberFormatInfo.CurrentInfo) + " " + UnitConv.GetName(displayUnit));
			}
			if (m_iPressureMode >= 0)
			{
				string strPressureMode = string.Empty;
				// Only PRESSURE_MODE_P_REL gets a localized label. PRESSURE_MODE_ALTITUDE and any
				// other non-negative mode leave the string empty, but the key is still added with
				// an empty value.
				switch (m_iPressureMode)
				{
					case (int)PressureModes.PRESSURE_MODE_P_REL:
						strPressureMode = Localize.GetText(m_rm, "Label.PressureModePRel.Text");
						break;
					case (int)PressureModes.PRESSURE_MODE_ALTITUDE:
						break;
				}
				fieldlist[0].AddField("MeasurementPressureMode", strPressureMode);
			}
			if (m_programType == ProgramType.PROGRAM_XT)
			{
				// Both lookup lists map the codes "0", "1" and "2" to localized texts: No/Yes/Not
				// checked and Negative/Positive/Not checked. Each integer is turned into its
				// string key, so m_iIsolation 1 prints the "Positive" text.
				FieldList fieldlist1 = new FieldList();
				fieldlist1.AddField("0", Localize.GetText(m_rm, "Mean.No.Text"));
				fieldlist1.AddField("1", Localize.GetText(m_rm, "Mean.Yes.Text"));
				fieldlist1.AddField("2", Localize.GetText(m_rm, "Mean.NotChecked.Text"));
				FieldList fieldlist2 = new FieldList();
				fieldlist2.AddField("0", Localize.GetText(m_rm, "Mean.Negative.Text"));
				fieldlist2.AddField("1", Localize.GetText(m_rm, "Mean.Positive.Text"));
				fieldlist2.AddField("2", Localize.GetText(m_rm, "Mean.NotChecked.Text"));
				// These yes/no/not-checked results only exist for PROGRAM_XT. Negative codes omit
				// the key.
				if (m_iCOLessThan >= 0)
					fieldlist[0].AddField("MeasurementCOLessThan", fieldlist1.GetField((string)m_iCOLessThan.ToString()));
				if (m_iLegalRegulation >= 0)
					fieldlist[0].AddField("MeasurementCOLegalRegulation", fieldlist1.GetField(m_iLegalRegulation.ToString()));
				if (m_iIsolation >= 0)
					fieldlist[0].AddField("MeasurementIsolation", fieldlist2.GetField(m_iIsolation.ToString()));
				if (m_iController >= 0)
					fieldlist[0].AddField("MeasurementController", fieldlist2.GetField(m_iController.ToString()));
				if (m_iCirculationOfAir >= 0)
					fieldlist[0].AddField("MeasurementCirculationOfAir", fieldlist2.GetField(m_iCirculationOfAir.ToString()));
			}
			// Boiler and burner descriptions are copied unchanged whenever they are not empty.
			if (m_strBoilerBrand != string.Empty)
				fieldlist[0].AddField("MeasurementBoilerBrand", m_strBoilerBrand);
			if (m_strBoilerModel != string.Empty)
				fieldlist[0].AddField("MeasurementBoilerModel", m_strBoilerModel);
			if (m_strBurnerBrand != string.Empty)
				fieldlist[0].AddField("MeasurementBurnerBrand", m_strBurnerBrand);
			if (m_strBurnerModel != string.Empty)
				fieldlist[0].AddField("MeasurementBurnerModel", m_strBurnerModel);
			if (m_strInjectorType != string.Empty)
				fieldlist[0].AddField("MeasurementInjectorType", m_strInjectorType);
			if (m_strSerialNumberBoiler != string.Empty)
				fieldlist[0].AddField("MeasurementSerialNumberBoiler", m_strSerialNumberBoiler);
			if (m_strBoilerModelType != string.Empty)
				fieldlist[0].AddField("MeasurementBoilerModelType", m_strBoilerModelType);
			if (m_strSmokeOutletType != string.Empty)
				fieldlist[0].AddField("MeasurementSmokeOutletType", m_strSmokeOutletType);
			if (m_strBoilerType != string.Empty)
				fieldlist[0].AddField("MeasurementBoilerType", m_strBoilerType);
			if (m_strNoxEmissionClass != string.Empty)
				fieldlist[0].AddField("MeasurementNoxEmissionClass", m_strNoxEmissionClass);
			if (m_strNoxEmissionClassGasOther != string.Empty)
				fieldlist[0].AddField("MeasurementNoxEmissionClassGasOther", m_strNoxEmissionClassGasOther);
			if (m_strParticleText != string.Empty)
				fieldlist[0].AddField("MeasurementParticleText", m_strParticleText);
			if (m_strC3H8 != string.Empty)
				fieldlist[0].AddField("MeasurementC3H8", m_strC3H8);
			// Initiation and service dates use the short date pattern, with DateTime.MinValue as
			// unset.
			if (m_dateBoilerInitiation != DateTime.MinValue)
				fieldlist[0].AddField("MeasurementBoilerInitiation", m_dateBoilerInitiation.ToShortDateString());
			if (m_dateBurnerInitiation != DateTime.MinValue)
				fieldlist[0].AddField("MeasurementBurnerInitiation", m_dateBurnerInitiation.ToShortDateString());
			if (m_dateLastServiceHeatingSystem != DateTime.MinValue)
				fieldlist[0].AddField("MeasurementLastServiceHeatingSystem", m_dateLastServiceHeatingSystem.ToShortDateString());
			if (m_dateLastVisitChimneySweeper != DateTime.MinValue)
				fieldlist[0].AddField("MeasurementLastVisitChimneySweeper", m_dateLastVisitChimneySweeper.ToShortDateString());
			if (m_fActualPower != float.MinValue)
				fieldlist[0].AddField("MeasurementActualPower", m_fActualPower.ToString("F1") + " %");
			if (m_fReferencePower != float.MinValue)
				fieldlist[0].AddField("MeasurementReferencePower", m_fReferencePower.ToString("F1") + " %");
			// The injection pressure has a fixed "bar" suffix. The draft below uses the view's
			// pressure unit instead.
			if (m_fPressureInjection != float.MinValue)
				fieldlist[0].AddField("MeasurementPressureInjection", m_fPressureInjection.ToString("F1") + " bar");
			if (m_fCOAmb != float.MinValue)
				fieldlist[0].AddField("MeasurementCOAmb", m_fCOAmb.ToString("F0") + " ppm");
			if (m_fDraft != float.MinValue)
				fieldlist[0].AddField("MeasurementDraft", m_fDraft.ToString("F1") + " " + m_strPressureUnit);
			// Attestation answers are written as raw integers with -1 as unset, for example 1
			// becomes "1". Mapping the number to text is left to the template.
			if (m_iAttestationVentilationOK != -1)
				fieldlist[0].AddField("MeasurementAttestationVentilationOK", m_iAttestationVentilationOK.ToString());
			if (m_iAttestationBoilerCleaned != -1)
				fieldlist[0].AddField("MeasurementAttestationBoilerCleaned", m_iAttestationBoilerCleaned.ToString());
			if (m_iAttestationChimneyIsolationOK != -1)
				fieldlist[0].AddField("MeasurementAttestationChimneyIsolationOK", m_iAttestationChimneyIsolationOK.ToString());
			if (m_iAttestationHotWaterSettingOK != -1)
				fieldlist[0].AddField("MeasurementAttestationHotWaterSettingOK", m_iAttestationHotWaterSettingOK.ToString());
			if (m_iAttestationTempAndTimeOK != -1)
				fieldlist[0].AddField("MeasurementAttestationTempAndTimeOK", m_iAttestationTempAndTimeOK.ToString());
			if (m_iAttestationHeaterUseThermostates != -1)
				fieldlist[0].AddField("MeasurementAttestationHeaterUseThermostates", m_iAttestationHeaterUseThermostates.ToString());
			if (m_iAttestationHouseIsolationChecked != -1)
				fieldlist[0].AddField("MeasurementAttestationHouseIsolationChecked", m_iAttestationHouseIsolationChecked.ToString());
			if (m_iAttestationHeatingIsolationChecked != -1)
				fieldlist[0].AddField("MeasurementAttestationHeatingIsolationChecked", m_iAttestationHeatingIsolationChecked.ToString());
			if (m_iAttestationCentralControlActive != -1)
				fieldlist[0].AddField("MeasurementAttestationCentralControlActive", m_iAttestationCentralControlActive.ToString());
			if (m_iAttestationControlTerminalUsed != -1)
				fieldlist[0].AddField("MeasurementAttestationControlTerminalUsed", m_iAttestationControlTerminalUsed.ToString());
			if (m_iAttestationRoomThermostatesUsed != -1)
				fieldlist[0].AddField("MeasurementAttestationRoomThermostatesUsed", m_iAttestationRoomThermostatesUsed.ToString());
			if (m_iAttestationRoomTemperatureEqual != -1)
				fieldlist[0].AddField("MeasurementAttestationRoomTemperatureEqual", m_iAttestationRoomTemperatureEqual.ToString());
			if (m_iAttestationTubesClean != -1)
				fieldlist[0].AddField("MeasurementAttestationTubesClean", m_iAttestationTubesClean.ToString());
			if (m_iAttestationSystemWellDimensioned != -1)
				fieldlist[0].AddField("MeasurementAttestationSystemWellDimensioned", m_iAttestationSystemWellDimensioned.ToString());
			if (m_iAttestationTipCondensingBoiler != -1)
				fieldlist[0].AddField("MeasurementAttestationTipCondensingBoiler", m_iAttestationTipCondensingBoiler.ToString());
			if (m_iAttestationTipBlueFlameBurner != -1)
				fieldlist[0].AddField("MeasurementAttestationTipBlueFlameBurner", m_iAttestationTipBlueFlameBurner.ToString());
			if (m_iAttestationTipHeatPump != -1)
				fieldlist[0].AddField("MeasurementAttestationTipHeatPump", m_iAttestationTipHeatPump.ToString());
			if (m_iAttestationTipSolarThermalEnergy != -1)
				fieldlist[0].AddField("MeasurementAttestationTipSolarThermalEnergy", m_iAttestationTipSolarThermalEnergy.ToString());
			if (m_iAttestationTipBiomassIntegration != -1)
				fieldlist[0].AddField("MeasurementAttestationTipBiomassIntegration", m_iAttestationTipBiomassIntegration.ToString());
			if (m_iAttestationPilotLightOk != -1)
				fieldlist[0].AddField("MeasurementAttestationPilotLightOk", m_iAttestationPilotLightOk.ToString());
			if (m_iAttestationExtraktorOk != -1)
				fieldlist[0].AddField("MeasurementAttestationExtraktorOk", m_iAttestationExtraktorOk.ToString());
			if (m_iAttestationConnectingPipeOk != -1)
				fieldlist[0].AddField("MeasurementAttestationConnectingPipeOk", m_iAttestationConnectingPipeOk.ToString());
			if (m_iAttestationSafetyCheck != -1)
				fieldlist[0].AddField("MeasurementAttestationSafetyCheck", m_iAttestationSafetyCheck.ToString());
			if (m_iAttestationFlowOk != -1)
				fieldlist[0].AddField("MeasurementAttestationFlowOk", m_iAttestationFlowOk.ToString());
			if (m_iAttestationExhaustSystemCleaned != -1)
				fieldlist[0].AddField("MeasurementAttestationExhaustSystemCleaned", m_iAttestationExhaustSystemCleaned.ToString());
			if (m_iAttestationBurnerCleaned != -1)
				fieldlist[0].AddField("MeasurementAttestationBurnerCleaned", m_iAttestationBurnerCleaned.ToString());
			if (m_iAttestationFiltersCleaned != -1)
				fieldlist[0].AddField("MeasurementAttestationFiltersCleaned", m_iAttestationFiltersCleaned.ToString());
			if (m_iAttestationHeatingCleaned != -1)
				fieldlist[0].AddField("MeasurementAttestationHeatingCleaned", m_iAttestationHeatingCleaned.ToString());
			if (m_iAttestationPumpChecked != -1)
				fieldlist[0].AddField("MeasurementAttestationPumpChecked", m_iAttestationPumpChecked.ToString());
			if (m_iAttestationGrateCleaned != -1)
				fieldlist[0].AddField("MeasurementAttestationGrateCleaned", m_iAttestationGrateCleaned.ToString());
			if (m_iAttestationCompleteSystemChecked != -1)
				fieldlist[0].AddField("MeasurementAttestationCompleteSystemChecked", m_iAttestationCompleteSystemChecked.ToString());
			if (m_iAttestationRegulationChecked != -1)
				fieldlist[0].AddField("MeasurementAttestationRegulationChecked", m_iAttestationRegulationChecked.ToString());
			if (m_iAttestationConnectionDistractionChecked != -1)
				fieldlist[0].AddField("MeasurementAttestationConnectionDistractionChecked", m_iAttestationConnectionDistractionChecked.ToString());
			if (m_iAttestationSealingOk != -1)
				fieldlist[0].AddField("MeasurementAttestationSealingOk", m_iAttestationSealingOk.ToString());
			if (m_iAttestationVentilationCleaned != -1)
				fieldlist[0].AddField("MeasurementAttestationVentilationCleaned", m_iAttestationVentilationCleaned.ToString());
			if (m_iAttestationSupplySystemOk != -1)
				fieldlist[0].AddField("MeasurementAttestationSupplySystemOk", m_iAttestationSupplySystemOk.ToString());
			if (m_iAttestationAshesCompletelyRemoved != -1)
				fieldlist[0].AddField("MeasurementAttestationAshesCompletelyRemoved", m_iAttestationAshesCompletelyRemoved.ToString());
			// The CO ambient result text is stored under an Attestation key, unlike the
			// MeasurementCOAmb number above it.
			if (m_strCOAmbResult != string.Empty) 
				fieldlist[0].AddField("MeasurementAttestationCOResult", m_strCOAmbResult);

			// Each gas value has its own precision string and unit, both resolved through
			// GetPrecision. For example, a CO precision giving no decimals prints 12.6 as "13"
			// followed by the CO unit.
			if (m_fAT != float.MinValue)
				fieldlist[0].AddField("MeasurementAT", m_fAT.ToString(GetPrecision(m_strPrecisionAT)) + " " + this.m_strUnitAT);
			if (m_fCO != float.MinValue)
				fieldlist[0].AddField("MeasurementCO", m_fCO.ToString(GetPrecision(m_strPrecisionCO)) + " " + this.m_strUnitCO);
			if (m_fNOX != float.MinValue)
				fieldlist[0].AddField("MeasurementNOX", m_fNOX.ToString(GetPrecision(m_strPrecisionNOX)) + " " + this.m_strUnitNOX);
			if (m_fCO2meas != float.MinValue)
				fieldlist[0].AddField("MeasurementCO2", m_fCO2meas.ToString(GetPrecision(m_strPrecisionCO2meas)) + " " + this.m_strUnitCO2meas);
			if (m_fO2meas != float.MinValue)
				fieldlist[0].AddField("MeasurementO2", m_fO2meas.ToString(GetPrecision(m_strPrecisionO2meas)) + " " + this.m_strUnitO2meas);
			// The results table is flattened into one key per cell. The key is the column caption,
			// a space and the row's first cell. For example, column "CO" in a row whose first cell
			// is "1" gives key "CO 1". Column 0 only supplies the row label and is not exported
			// itself.
			if (m_dataResults != null)
			{
				for (int i = 0; i < m_dataResults.Rows.Count; i++)
				{
					DataRow row = m_dataResults.Rows[i];
					for (int j = 1; j < m_dataResults.Columns.Count; j++)
					{
						// Cells that are not strings become null values through the as-cast.
						fieldlist[0].AddField(m_dataResults.Columns[j].Caption + " " + row[0], row[j] as string);
					}
				}
			}

			#endregion

			// The internal system and customer IDs are replaced by the IDs meant for display. This
			// runs after the system and customer data were filled, since those calls supply both
			// source keys.
			fieldlist[0].SetField("SystemSystemID", fieldlist[0].GetField("SystemSystemIDShown"));
			fieldlist[0].SetField("CustomerCustomerID", fieldlist[0].GetField("CustomerCustomerIDShown"));

			// The form is looked up through m_strUsedMeasurementID, while the application data
			// above used m_strActualMeasurementID. Its details are copied by index into the main
			// list.
			string strFormularID = m_measurement.GetFormularID(m_strUsedMeasurementID);
			FieldList formularDetails = new FieldList();
			DalmeRex.Formular formular = new Formular(this.m_database);
			formular.GetFormularDetails(strFormularID, false, formularDetails);
			for (int i = 0; i < formularDetails.Count; i++)
			{
				fieldlist[0].AddField(formularDetails.GetFieldName(i), formularDetails.GetField(i));
			}
			
			// T324
			this.GetAllT324Fields(fieldlist);

			// Plugin data is added last, for the requested template type, so a plugin sees every
			// field gathered above.
			m_reportPluginManager.GetDataFromPlugin(iMeasureType, fieldlist[0]);

			// The finished list is cached in m_fieldsData so other members can reuse the last
			// generated data without rebuilding it.
			m_fieldsData = fieldlist[0];

			return fieldlist;
		}


	}
}
