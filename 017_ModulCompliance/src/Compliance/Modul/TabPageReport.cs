/*
 * Shows a report tab that fills report templates with live measurement data plus stored
 * measurement, system, customer and calibration records, and offers zoom, paging, printing and PDF
 * export. The constructor loads four calibration test setups from configuration and subscribes to
 * the measure data's change event. Init must run before ReportTemplates is set, because it creates
 * the report that the setter reads templates into. Whenever the tab is selected, or at most every
 * ten seconds while data changes, GetAllFields rebuilds one FieldList for the edit control. Print
 * and PDF export build a fresh list in the same way.
 */
using System;
using Infragistics.Win.UltraWinTabControl;
using NValidate.Framework;
using SydaTia;
using DalmeRex;
using ElnoRex;
using System.Resources;
using System.Windows.Forms;
using System.Collections.Generic;
using Obbera.UI.Controls;
using BrateVan;
using System.Data;

namespace Obbera.Modul.Compliance
{
	using Customer = DalmeRex.Customer;
	using HeatingSystem = DalmeRex.HeatingSystem;
	using Measurement = DalmeRex.Measurement;
    /// <summary>
    /// Report view of the measure data
    /// </summary>
    class TabPageReport : UltraTab
    {
        /// <summary>
        /// Looks up localized texts for the tab caption, buttons, dialog filter, column captions
        /// and Yes/No answers.
        /// </summary>
        private ResourceManager _rm;
        private Database _database;
        private ProgramType _programType;
        /// <summary>
        /// Created in Init; holds the loaded templates, the zoom factor and the current page.
        /// </summary>
        private TReport _report;
        private MeasureData _measureData;
        /// <summary>
        /// These four test objects are created once per tab and reused on every GetAllFields call.
        /// FromXml is called on one only when the measurement names a matching check ID; otherwise
        /// it keeps whatever it last loaded.
        /// </summary>
        private CalibrationTestData _preTestData;
        private CalibrationTestData _postTestData;
        private CalibrationTestData _repeatabilityTestData;
        private CalibrationTestData _stabilityTestData;
        private FormEditControl _formEditControl;
        /// <summary>
        /// Replaced with a new list on every GetAllFields call; the field only keeps the most
        /// recent result.
        /// </summary>
        private FieldList _fieldsData;
        private TButtonX _buttonZoomOut;
        private TButtonX _buttonZoomIn;
        private TButtonX _buttonPreviousPage;
        private TButtonX _buttonNextPage;
        private TButtonX _buttonPrint;
        private TButtonX _buttonPDF;
        /// <summary>
        /// Starts at DateTime.MinValue so the first data change in view always passes the
        /// ten-second throttle in OnDataChanged.
        /// </summary>
        private DateTime _lastTimeUpdate;
        private int[] _reportTemplates;

        /// <summary>
        /// The setting strings default to empty when a configuration key is missing. All four test
        /// objects share one testing method, read from configuration and cast through uint to
        /// TestMethod. Each gets its own calibration and measurement setting pair.
        /// </summary>
        public TabPageReport(MeasureData measureData, Database database, ProgramType programtype)
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
            _database = database;
            this._programType = programtype;
            this._measureData = measureData;

            Config config = new Config(_database);

            string preCaliCalibrationSetting = config.getValueLong("PreCaliCalibrationSetting", string.Empty);
            string preCaliMeasurementSetting = config.getValueLong("PreCaliMeasurementSetting", string.Empty);
            string postCaliCalibrationSetting = config.getValueLong("PostCaliCalibrationSetting", string.Empty);
            string postCaliMeasurementSetting = config.getValueLong("PostCaliMeasurementSetting", string.Empty);
            string repeatabilityCalibrationSetting = config.getValueLong("RepeatabilityCalibrationSetting", string.Empty);
            string repeatabilityCaliMeasurementSetting = config.getValueLong("RepeatabilityCaliMeasurementSetting", string.Empty);
            string stabilityCalibrationSetting = config.getValueLong("StabilityCalibrationSetting", string.Empty);
            string stabilityMeasurementSetting = config.getValueLong("StabilityMeasurementSetting", string.Empty);


            _preTestData = new CalibrationTestData((TestMethod)(uint)config.ComplianceTestingMethod, preCaliCalibrationSetting, preCaliMeasurementSetting);
            _postTestData = new CalibrationTestData((TestMethod)(uint)config.ComplianceTestingMethod, postCaliCalibrationSetting, postCaliMeasurementSetting);
            _repeatabilityTestData = new CalibrationTestData((TestMethod)(uint)config.ComplianceTestingMethod, repeatabilityCalibrationSetting, repeatabilityCaliMeasurementSetting);
            _stabilityTestData = new CalibrationTestData((TestMethod)(uint)config.ComplianceTestingMethod, stabilityCalibrationSetting, stabilityMeasurementSetting);
            
                                  
            this.MeasurementID = string.Empty;
            _lastTimeUpdate = DateTime.MinValue;
            // Subscribing here means change notifications can arrive before Init has run;
            // OnDataChanged touches controls only when the tab is in view.
            _measureData.DataChanged += new EventHandler(OnDataChanged);

        }

        /// <summary>
        /// Builds the tab's child controls and wires events. It relies on TabControl and TabPage
        /// being available, and it must run before ReportTemplates is assigned. The closing
        /// OnResizePage call lays the controls out once before any resize event occurs.
        /// </summary>
        public void Init()
		{
			this.Text = Localize.GetText(this._rm, "Tab.Report.Text");
            _report = new TReport(_database);
			_formEditControl = new FormEditControl(_database);
            Config cfg = new Config(_database);
            // Restores the zoom that OnZoomIn or OnZoomOut last saved under the same key; 100 is
            // used when none has been saved.
            _report.Zoom = Convert.ToInt32(cfg.getValue("ComplianceTesting.Report.Zoom", "100"));
			_formEditControl.Report = _report;
			// Stays hidden until OnSelectedTabChanged shows it, which happens when this tab is
			// first selected.
			_formEditControl.Hide();
			((Control)TabPage).Controls.Add(_formEditControl);

			_buttonZoomIn = new TButtonX(_rm, "ZoomIn");
			_buttonZoomIn.Click += new EventHandler(OnZoomIn);
			((Control)TabPage).Controls.Add(_buttonZoomIn);
			_buttonZoomOut = new TButtonX(_rm, "ZoomOut");
			_buttonZoomOut.Click += new EventHandler(OnZoomOut);
			((Control)TabPage).Controls.Add(_buttonZoomOut);

			_buttonPreviousPage = new TButtonX(_rm, "PreviousPage");
			_buttonPreviousPage.Click += new EventHandler(OnPreviousPage);
			((Control)TabPage).Controls.Add(_buttonPreviousPage);
			_buttonNextPage = new TButtonX(_rm, "NextPage");
			_buttonNextPage.Click += new EventHandler(OnNextPage);
			((Control)TabPage).Controls.Add(_buttonNextPage);

			_buttonPrint = new TButtonX(_rm, "Print");
			_buttonPrint.Click += new EventHandler(OnPrint);
			((Control)TabPage).Controls.Add(_buttonPrint);
			_buttonPDF = new TButtonX(_rm, "PDF");
			_buttonPDF.Click += new EventHandler(OnSavePDF);
			((Control)TabPage).Controls.Add(_buttonPDF);

			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
			((Control)TabPage).Resize += new EventHandler(OnResizePage);
			OnResizePage(this, EventArgs.Empty);
		}

        /// <summary>
        /// Identifies the stored measurement whose details, check IDs, system and customer feed
        /// GetAllFields; it starts empty.
        /// </summary>
        public string MeasurementID
        { get; set; }

        /// <summary>
        /// Passed straight to the Calculator in GetAllFields.
        /// </summary>
        public EquipmentType EquipmentType
        { get; set; }

        /// <summary>
        /// The setter needs a non-null array and a report already created by Init. An empty array
        /// hides the tab. Each number becomes a template name: [3, 7] yields "MeasureData.3" and
        /// "MeasureData.7", read as log templates for the current program type.
        /// </summary>
        public int[] ReportTemplates
        {
            private get { return _reportTemplates; }
            set
            {
                _reportTemplates = value;

                Visible = _reportTemplates.Length > 0;

                List<string> templates = new List<string>();
                for (int i = 0; i < _reportTemplates.Length; i++)
                {
                    templates.Add("MeasureData." + _reportTemplates[i].ToString());
                }
                _report.ReadTemplates(templates.ToArray(), ReportType.Log, _programType);
            }
        }

        /// <summary>
        /// The edit control fills the page except a 10 px margin and a right-hand strip for the
        /// buttons. For example, with a page 1000 px wide the control is 826 px wide (1000 − 44 −
        /// 130), ends at x = 836, and the buttons start at x = 851. Zoom and page buttons stack
        /// from the top. Print and PDF are anchored to the bottom of the edit control.
        /// </summary>
        private void OnResizePage(object sender, EventArgs e)
        {
            _formEditControl.Left = 10;
            _formEditControl.Top = 10;
            _formEditControl.Width = ((Control)TabPage).Width - 44 - 130;
            _formEditControl.Height = ((Control)TabPage).Height - 20;

            _buttonZoomIn.Left = _formEditControl.Right + 15;
            _buttonZoomIn.Top = 10;
            _buttonZoomOut.Left = _formEditControl.Right + 15;
            _buttonZoomOut.Top = _buttonZoomIn.Bottom + 10;

            _buttonPreviousPage.Left = _buttonZoomIn.Left;
            _buttonPreviousPage.Top = _buttonZoomOut.Bottom + 20;
            _buttonNextPage.Left = _buttonZoomIn.Left;
            _buttonNextPage.Top = _buttonPreviousPage.Bottom + 10;
            _buttonPrint.Left = _buttonZoomIn.Left;
            // Places Print two button heights plus one gap above the edit control's bottom. When
            // both buttons share a height, PDF's bottom edge lines up with the edit control's
            // bottom.
            _buttonPrint.Top = _formEditControl.Bottom - 2 * _buttonPrint.Height - 10;
            _buttonPDF.Left = _buttonZoomIn.Left;
            _buttonPDF.Top = _buttonPrint.Bottom + 10;
        }

        /// <summary>
        /// Grows the zoom by 10 %, but by at least one step so small values can still increase. At
        /// 100 it becomes max(101, 110) = 110; at 5 it becomes max(6, 5) = 6. The new value is
        /// repainted and saved to configuration for the next Init.
        /// </summary>
        private void OnZoomIn(object sender, EventArgs e)
        {
            int zoom = Math.Max(_report.Zoom + 1, (int)(1.1 * _report.Zoom));
            _report.Zoom = zoom;
            _formEditControl.Invalidate();
            Config cfg = new Config(_database);
            cfg.setValue("ComplianceTesting.Report.Zoom", zoom.ToString());
        }

        /// <summary>
        /// Shrinks the zoom by a factor of 1.1, truncated and never below 1. At 100 it becomes 90;
        /// at 1 it stays 1, since (int)(1 / 1.1) is 0. The value is saved like in OnZoomIn.
        /// </summary>
        private void OnZoomOut(object sender, EventArgs e)
        {
            int zoom = Math.Max(1, (int)(_report.Zoom / 1.1));
            _report.Zoom = zoom;
            _formEditControl.Invalidate();
            Config cfg = new Config(_database);
            cfg.setValue("ComplianceTesting.Report.Zoom", zoom.ToString());
        }

        /// <summary>
        /// Builds a fresh field list, so the printout reflects the data at click time rather than
        /// the last on-screen refresh.
        /// </summary>
        private void OnPrint(object sender, EventArgs e)
        {
            FieldList[] fieldsDataSets = new FieldList[1];
            fieldsDataSets[0] = GetAllFields();
            _report.Print(fieldsDataSets, null,true);
        }

        /// <summary>
        /// Returns before any data is gathered when the dialog is cancelled. Otherwise the file is
        /// written from a freshly built field list.
        /// </summary>
        private void OnSavePDF(object sender, EventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.AddExtension = true;
            saveDialog.CheckPathExists = true;
            saveDialog.ValidateNames = true;
            // Shows a localized label followed by the pattern "(*.pdf) | *.pdf".
            saveDialog.Filter = Localize.GetText(_rm, "PDFFile") + " (*.pdf) | *.pdf";
            if (saveDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            FieldList[] fieldsDataSets = new FieldList[1];
            fieldsDataSets[0] = GetAllFields();
            PDFWriter writer = new PDFWriter(_report);
            writer.SavePDF(fieldsDataSets, null, saveDialog.FileName);
        }

        /// <summary>
        /// Returns the entire field data (measure data + measurement details)
        /// </summary>
        private FieldList GetAllFields()
        {
            // The order of steps matters. Measure data goes first, then configuration owner data,
            // measurement, system and customer records, then Calculator results, and finally the
            // calibration check fields. The Calculator reads check values that are loaded from
            // protocols earlier in this method, and fuel inputs that are filled in from the system
            // record.
            _fieldsData = new FieldList();

            #region Measure data
            // Only times later than 1 January 2012 are written. Earlier values, including
            // DateTime.MinValue, leave the start or stop fields out of the list.
            if (_measureData.StartTime > new DateTime(2012, 1, 1))
            {
                _fieldsData.AddField("Compliance.StartDate", _measureData.StartTime.ToString("d"));
                _fieldsData.AddField("Compliance.StartTime", _measureData.StartTime.ToString("T"));
            }
            if (_measureData.StopTime > new DateTime(2012, 1, 1))
            {
                _fieldsData.AddField("Compliance.StopDate", _measureData.StopTime.ToString("d"));
                _fieldsData.AddField("Compliance.StopTime", _measureData.StopTime.ToString("T"));
            }

            _fieldsData.AddField("MeasurementInstrument", _measureData.Instrument);
            _fieldsData.AddField("MeasurementSerialNumber", _measureData.SerialNumber);

            if (_measureData.Data != null)
            {
                // Columns 0 and 1 are not emitted as fields; column 1 supplies each row's prefix.
                // Localized cell-temperature and flow captions are replaced with fixed names, and
                // spaces become underscores. For example, row key "A" with caption "Flow max"
                // gives "A_Flow_max". DBNull cells are skipped. Any exception on a cell, such as a
                // non-string value failing the cast, skips only that cell.
                for (int i = 0; i < _measureData.Data.Rows.Count; i++)
                {
                    for (int col = 2; col < _measureData.Data.Columns.Count; col++)
                    {
                        try
                        {
                            string fieldName = _measureData.Data.Columns[col].Caption;
                            fieldName = fieldName.Replace(Localize.GetText(_rm, "Column.CellTemp.Text"), "CellTemp");
                            fieldName = fieldName.Replace(Localize.GetText(_rm, "Column.Flow.Text"), "Flow");
                            if (!_measureData.Data.Rows[i][col].GetType().Equals(typeof(System.DBNull)))
                            {
                                fieldName = _measureData.Data.Rows[i][1] + "_" +
                                    fieldName.Replace(" ", "_");
                                string fieldValue = (string)_measureData.Data.Rows[i][col];
                                _fieldsData.AddField(fieldName, fieldValue);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            _fieldsData.AddField("Compliance.MeanO2", _measureData.MeanO2);
            _fieldsData.AddField("Compliance.MeanCO", _measureData.MeanCO);
            _fieldsData.AddField("Compliance.MeanNO", _measureData.MeanNO);
            _fieldsData.AddField("Compliance.MeanNO2", _measureData.MeanNO2);
            _fieldsData.AddField("Compliance.MeanCellTemp", _measureData.MeanCellTemp);
            _fieldsData.AddField("Compliance.MeanFlow", _measureData.MeanFlow);
            _fieldsData.AddField("Compliance.DevO2", _measureData.DevO2);
            _fieldsData.AddField("Compliance.DevCO", _measureData.DevCO);
            _fieldsData.AddField("Compliance.DevNO", _measureData.DevNO);
            _fieldsData.AddField("Compliance.DevNO2", _measureData.DevNO2);
            _fieldsData.AddField("Compliance.DevCellTemp", _measureData.DevCellTemp);
            _fieldsData.AddField("Compliance.DevFlow", _measureData.DevFlow);
            _fieldsData.AddField("Compliance.DecisionO2", _measureData.DecisionO2);
            _fieldsData.AddField("Compliance.DecisionCO", _measureData.DecisionCO);
            _fieldsData.AddField("Compliance.DecisionNO", _measureData.DecisionNO);
            _fieldsData.AddField("Compliance.DecisionNO2", _measureData.DecisionNO2);
            _fieldsData.AddField("Compliance.DecisionCellTemp", _measureData.DecisionCellTemp);
            _fieldsData.AddField("Compliance.DecisionFlow", _measureData.DecisionFlow);
            #endregion

            #region Measurement details
            // Owner data from configuration and application data for the measurement go into the
            // shared list. The measurement's own details stay in a separate list, used only to
            // look up the check IDs, the type and the system ID.
            Config cfg = new Config(_database);
            cfg.FillOwnerData(_fieldsData);

            Measurement measurement = new Measurement(_database);
            measurement.GetApplicationData(this.MeasurementID, _fieldsData);
            FieldList measurementData = measurement.GetMeasurementDetails(this.MeasurementID, false, false);
            // The test date comes from the live start time and, unlike the StartDate field, is
            // written even when that time is not after 2012.
            _fieldsData.AddField("Compliance.TestDate", _measureData.StartTime.ToString("d"));
            _fieldsData.AddField("Compliance.Today", DateTime.Today.ToString("d"));

            // Each of the four blocks below follows the same pattern. A non-empty check ID loads
            // that check's record, adds its MeasureTime as a date field, and reloads the matching
            // test object from its "Protocol" XML.
            string preCheckID = measurementData.GetField("ComplPreCheckID");
            if (!string.IsNullOrEmpty(preCheckID))
            {
                FieldList preCheckData = measurement.GetMeasurementDetails(preCheckID, false, false);
                _fieldsData.AddField("Compliance.PreCheckDate", preCheckData.GetField("MeasureTime"));
                _preTestData.FromXml(preCheckData.GetField("Protocol"));
            }

            string postCheckID = measurementData.GetField("ComplPostCheckID");
            if (!string.IsNullOrEmpty(postCheckID))
            {
                FieldList postCheckData = measurement.GetMeasurementDetails(postCheckID, false, false);
                _fieldsData.AddField("Compliance.PostCheckDate", postCheckData.GetField("MeasureTime"));
                _postTestData.FromXml(postCheckData.GetField("Protocol"));
            }

            string repeatabilityCheckID = measurementData.GetField("ComplRepeatabilityCheckID");
            if (!string.IsNullOrEmpty(repeatabilityCheckID))
            {
                FieldList repeatabilityCheckData = measurement.GetMeasurementDetails(repeatabilityCheckID, false, false);
                _fieldsData.AddField("Compliance.RepeatabilityCheckDate", repeatabilityCheckData.GetField("MeasureTime"));
                _repeatabilityTestData.FromXml(repeatabilityCheckData.GetField("Protocol"));
            }

            string stabilityCheckID = measurementData.GetField("ComplStabilityCheckID");
            if (!string.IsNullOrEmpty(stabilityCheckID))
            {
                FieldList stabilityCheckData = measurement.GetMeasurementDetails(stabilityCheckID, false, false);
                _fieldsData.AddField("Compliance.StabilityCheckDate", stabilityCheckData.GetField("MeasureTime"));
                _stabilityTestData.FromXml(stabilityCheckData.GetField("Protocol"));
            }

            // A measurement without a stored type is labelled as ComplianceTesting. The numeric
            // type string is then looked up in the translated name list.
            FieldList measureTypes = MeasureTypes.TranslateNames(_database, ProgramType.Compliance);
            string measureType = measurementData.GetField("Type");
            if (string.IsNullOrEmpty(measureType))
            {
                measureType = ((int)EMeasureType.ComplianceTesting).ToString();
            }
            string measureTypeText = measureTypes.GetField(measureType);
            _fieldsData.AddField("Print.MeasureType", measureTypeText);

            string systemID = measurementData.GetField("SystemID");
            HeatingSystem system = new HeatingSystem(_database);
            system.FillSystemData(systemID, _fieldsData, false);
            system.GetDataSheet(systemID, _fieldsData);
            // When the system record has a text version of the furnace or boiler power, it
            // replaces the plain power field in the printed output.
            if (_fieldsData.GetField("SystemFurnacePowerText").Length > 0)
            {
                _fieldsData.SetField("SystemFurnacePower", _fieldsData.GetField("SystemFurnacePowerText"));
            }
            if (_fieldsData.GetField("SystemBoilerPowerText").Length > 0)
            {
                _fieldsData.SetField("SystemBoilerPower", _fieldsData.GetField("SystemBoilerPowerText"));
            }

            // Maps the stored fuel type code to its unit pair. Any other code, or an empty one,
            // adds no unit fields.
            switch (_fieldsData.GetField("SystemComplFuelType"))
            {
                case "1":
                    _fieldsData.AddField("SystemComplFuelConsumptionUnit", "lb/hr");
                    _fieldsData.AddField("SystemComplFuelHeatContentUnit", "Btu/lb");
                    break;
                case "2":
                    _fieldsData.AddField("SystemComplFuelConsumptionUnit", "gal/hr");
                    _fieldsData.AddField("SystemComplFuelHeatContentUnit", "Btu/gal");
                    break;
                case "3":
                    _fieldsData.AddField("SystemComplFuelConsumptionUnit", "scf/hr");
                    _fieldsData.AddField("SystemComplFuelHeatContentUnit", "Btu/scf");
                    break;
            }

            // Failed parses leave the values at 0. For example, permit 1000 and site rating 900
            // gives Yes (900 ≥ 900), while 899 gives No. When both values are missing or
            // unparsable, 0 ≥ 0 also yields Yes.
            float permitLoad = 0;
            float.TryParse(_fieldsData.GetField("SystemComplEquipmentPermitLoad"), out permitLoad);
            float siteRated = 0;
            float.TryParse(_fieldsData.GetField("SystemComplEquipmentSiteRated"), out siteRated);
            if (siteRated >= (0.9F * permitLoad))
            {
                _fieldsData.AddField("Compliance.Above90Percent", Localize.GetText(_rm, "Accept.Yes.Text"));
            }
            else
            {
                _fieldsData.AddField("Compliance.Above90Percent", Localize.GetText(_rm, "Accept.No.Text"));
            }


            // Only positive codes get a text. The resource key uses the enum member name, for
            // example "Equipment.<name>.Text"; an undefined value turns into its digits through
            // enum ToString.
            int equipment = 0;
            int.TryParse(_fieldsData.GetField("SystemComplEquipment"), out equipment);
            if (equipment > 0)
            {
                EquipmentType equipmentType = (EquipmentType)equipment;
                _fieldsData.AddField("SystemComplEquipmentText", Localize.GetText(_rm, "Equipment." + equipmentType + ".Text"));
            }

            // The customer ID is taken from the fields that FillSystemData added, so the customer
            // lookup must come after the system lookup.
            string customerID = _fieldsData.GetField("SystemCustomerID");
            Customer customer = new Customer(_database);
            customer.FillCustomerData(customerID, _fieldsData, false);
            #endregion

            #region Calculator
            // Each gas gets its measured mean plus the averages of the pre and post checks for
            // zero reading, span reading and span gas value. For example, a pre zero of 0.2 and a
            // post zero of 0.4 give 0.3. The check values are nullable, so by lifted arithmetic an
            // average is null when either check lacks a value. Repeatability and stability checks
            // take no part in this calculation.
            Calculator calculator = new Calculator();
            calculator.C_A_O2 = _measureData.FMeanO2;
            calculator.C_P0_O2 = ((_preTestData.ZeroTestMeasuredO2 + _postTestData.ZeroTestMeasuredO2) / 2);
            calculator.C_PS_O2 = ((_preTestData.SpanTestMeasuredO2 + _postTestData.SpanTestMeasuredO2) / 2);
            calculator.C_S_O2 = ((_preTestData.SpanTestCalibrationGasO2 + _postTestData.SpanTestCalibrationGasO2) / 2);

            calculator.C_A_CO = _measureData.FMeanCO;
            calculator.C_P0_CO = ((_preTestData.ZeroTestMeasuredCO + _postTestData.ZeroTestMeasuredCO)/2);
            calculator.C_PS_CO = ((_preTestData.SpanTestMeasuredCO + _postTestData.SpanTestMeasuredCO) / 2);
            calculator.C_S_CO = ((_preTestData.SpanTestCalibrationGasCO + _postTestData.SpanTestCalibrationGasCO) / 2);

            calculator.C_A_NO = _measureData.FMeanNO;
            calculator.C_P0_NO = ((_preTestData.ZeroTestMeasuredNO + _postTestData.ZeroTestMeasuredNO)/2);
            calculator.C_PS_NO = ((_preTestData.SpanTestMeasuredNO + _postTestData.SpanTestMeasuredNO)/2);
            calculator.C_S_NO = ((_preTestData.SpanTestCalibrationGasNO + _postTestData.SpanTestCalibrationGasNO)/2);

            calculator.C_A_NO2 = _measureData.FMeanNO2;
            calculator.C_P0_NO2 = ((_preTestData.ZeroTestMeasuredNO2 + _postTestData.ZeroTestMeasuredNO2)/2);
            calculator.C_PS_NO2 = ((_preTestData.SpanTestMeasuredNO2 + _postTestData.SpanTestMeasuredNO2)/2);
            calculator.C_S_NO2 = ((_preTestData.SpanTestCalibrationGasNO2 + _postTestData.SpanTestCalibrationGasNO2)/2);

            // Each fuel parameter comes from the system data sheet; a missing or unparsable value
            // is passed as 0.
            float f = 0;
            float.TryParse(_fieldsData.GetField("SystemComplFuelFFactor"), out f);
            calculator.F = f;

            float heatInput = 0;
            float.TryParse(_fieldsData.GetField("SystemComplFuelHeatInput"), out heatInput);
            calculator.HeatInput = heatInput;

            float engineHorsepower = 0;
            float.TryParse(_fieldsData.GetField("SystemComplFuelEngineHorsepower"), out engineHorsepower);
            calculator.EngineHorsepower = engineHorsepower;

            float specificFuelConsumption = 0;
            float.TryParse(_fieldsData.GetField("SystemComplFuelSpecificFuelComsumption"), out specificFuelConsumption);
            calculator.SpecificFuelConsumption = specificFuelConsumption;

            calculator.EquipmentType = this.EquipmentType;

            // Must run after all inputs are assigned; the string properties read below hold its
            // results.
            calculator.DoCalculations();

            // Formatted with no decimals, for example 150.6 becomes "151 hp".
            _fieldsData.AddField("Compliance.EngineHorsepower", engineHorsepower.ToString("F0") + " hp");

            _fieldsData.AddField("Compliance.CorrO2", calculator.C_GAS_O2_String);
            _fieldsData.AddField("Compliance.CorrCO", calculator.C_GAS_CO_String);
            _fieldsData.AddField("Compliance.CorrNO", calculator.C_GAS_NO_String);
            _fieldsData.AddField("Compliance.CorrNO2", calculator.C_GAS_NO2_String);
            _fieldsData.AddField("Compliance.CorrNOx", calculator.C_GAS_NOX_String);

            _fieldsData.AddField("Compliance.NOX_LB_MMBTU", calculator.NOX_LB_MMBTU_String);
            _fieldsData.AddField("Compliance.CO_LB_MMBTU", calculator.CO_LB_MMBTU_String);

            _fieldsData.AddField("Compliance.NOX_LB_HR", calculator.NOX_LB_HR_String);
            _fieldsData.AddField("Compliance.CO_LB_HR", calculator.CO_LB_HR_String);

            _fieldsData.AddField("Compliance.NOX_GM_HP_HRS", calculator.NOX_GM_HP_HRS_String);
            _fieldsData.AddField("Compliance.CO_GM_HP_HRS", calculator.CO_GM_HP_HRS_String);

            #endregion

            #region add additional data
            // Adds one block of check fields per test, all with the same suffixes. The prefix
            // keeps the four blocks apart.
            this.GetFieldsFromTest(_preTestData, "Compliance.PreCheck.", ref _fieldsData);
            this.GetFieldsFromTest(_postTestData, "Compliance.PostCheck.", ref _fieldsData);
            this.GetFieldsFromTest(_repeatabilityTestData, "Compliance.RepeatabilityCheck.", ref _fieldsData);
            this.GetFieldsFromTest(_stabilityTestData, "Compliance.StabilityCheck.", ref _fieldsData);
            #endregion

            return _fieldsData;
        }

        /// <summary>
        /// The prefix must be non-empty and end with a dot, so that keys like
        /// "Compliance.PreCheck.ZeroTestMeasuredO2" are formed. O2 values get two decimals, the
        /// other gases one, and a missing value prints as "-".
        /// </summary>
        public void GetFieldsFromTest(CalibrationTestData testData, string prefix, ref FieldList fieldsData)
        {
            Demand.That(prefix, "prefix").IsNotNullOrEmpty();
            Demand.That(prefix.EndsWith("."), "prefix ends with dot.").IsTrue();

            fieldsData.AddField(prefix + "ZeroTestMeasuredO2", testData.ZeroTestMeasuredO2.HasValue ? testData.ZeroTestMeasuredO2.Value.ToString("F2") : "-");
            fieldsData.AddField(prefix + "ZeroTestMeasuredCO", testData.ZeroTestMeasuredCO.HasValue ? testData.ZeroTestMeasuredCO.Value.ToString("F1") : "-");
            fieldsData.AddField(prefix + "ZeroTestMeasuredNO", testData.ZeroTestMeasuredNO.HasValue ? testData.ZeroTestMeasuredNO.Value.ToString("F1") : "-");
            fieldsData.AddField(prefix + "ZeroTestMeasuredNO2", testData.ZeroTestMeasuredNO2.HasValue ? testData.ZeroTestMeasuredNO2.Value.ToString("F1") : "-");

            fieldsData.AddField(prefix + "SpanTestMeasuredO2", testData.SpanTestMeasuredO2.HasValue ? testData.SpanTestMeasuredO2.Value.ToString("F2") : "-");
            fieldsData.AddField(prefix + "SpanTestMeasuredCO", testData.SpanTestMeasuredCO.HasValue ? testData.SpanTestMeasuredCO.Value.ToString("F1") : "-");
            fieldsData.AddField(prefix + "SpanTestMeasuredNO", testData.SpanTestMeasuredNO.HasValue ? testData.SpanTestMeasuredNO.Value.ToString("F1") : "-");
            fieldsData.AddField(prefix + "SpanTestMeasuredNO2", testData.SpanTestMeasuredNO2.HasValue ? testData.SpanTestMeasuredNO2.Value.ToString("F1") : "-");

            fieldsData.AddField(prefix + "InterferenceTestMeasuredO2", testData.InterferenceTestMeasuredO2.HasValue ? testData.InterferenceTestMeasuredO2.Value.ToString("F2") : "-");
            fieldsData.AddField(prefix + "InterferenceTestMeasuredCO", testData.InterferenceTestMeasuredCO.HasValue ? testData.InterferenceTestMeasuredCO.Value.ToString("F1") : "-");
            fieldsData.AddField(prefix + "InterferenceTestMeasuredNO", testData.InterferenceTestMeasuredNO.HasValue ? testData.InterferenceTestMeasuredNO.Value.ToString("F1") : "-");
            fieldsData.AddField(prefix + "InterferenceTestMeasuredNO2", testData.InterferenceTestMeasuredNO2.HasValue ? testData.InterferenceTestMeasuredNO2.Value.ToString("F1") : "-");

            // Lists every distinct calibration gas this test used, as built by GetGasNames.
            fieldsData.AddField(prefix + "GasNames", GetGasNames(testData));

        }

        /// <summary>
        /// Collects the zero, span and interference gas names for the four gases in that order,
        /// keeping only the first occurrence of each. It then joins the non-empty names with ", ".
        /// For example, zero names all "N2" and span names all "Mix1", with no interference gas,
        /// give "N2, Mix1". With no names at all the result is an empty string.
        /// </summary>
        private string GetGasNames(CalibrationTestData testData)
        {
            string gasNames = string.Empty;
            List<string> gasNameList = new List<string>();

            if (!gasNameList.Contains(testData.ZeroTestCalibrationGasNameO2))
            {
                gasNameList.Add(testData.ZeroTestCalibrationGasNameO2);
            }
            if (!gasNameList.Contains(testData.ZeroTestCalibrationGasNameCO))
            {
                gasNameList.Add(testData.ZeroTestCalibrationGasNameCO);
            }
            if (!gasNameList.Contains(testData.ZeroTestCalibrationGasNameNO))
            {
                gasNameList.Add(testData.ZeroTestCalibrationGasNameNO);
            }
            if (!gasNameList.Contains(testData.ZeroTestCalibrationGasNameNO2))
            {
                gasNameList.Add(testData.ZeroTestCalibrationGasNameNO2);
            }

            if (!gasNameList.Contains(testData.SpanTestCalibrationGasNameO2))
            {
                gasNameList.Add(testData.SpanTestCalibrationGasNameO2);
            }
            if (!gasNameList.Contains(testData.SpanTestCalibrationGasNameCO))
            {
                gasNameList.Add(testData.SpanTestCalibrationGasNameCO);
            }
            if (!gasNameList.Contains(testData.SpanTestCalibrationGasNameNO))
            {
                gasNameList.Add(testData.SpanTestCalibrationGasNameNO);
            }
            if (!gasNameList.Contains(testData.SpanTestCalibrationGasNameNO2))
            {
                gasNameList.Add(testData.SpanTestCalibrationGasNameNO2);
            }

            if (!gasNameList.Contains(testData.InterferenceTestCalibrationGasNameO2))
            {
                gasNameList.Add(testData.InterferenceTestCalibrationGasNameO2);
            }
            if (!gasNameList.Contains(testData.InterferenceTestCalibrationGasNameCO))
            {
                gasNameList.Add(testData.InterferenceTestCalibrationGasNameCO);
            }
            if (!gasNameList.Contains(testData.InterferenceTestCalibrationGasNameNO))
            {
                gasNameList.Add(testData.InterferenceTestCalibrationGasNameNO);
            }
            if (!gasNameList.Contains(testData.InterferenceTestCalibrationGasNameNO2))
            {
                gasNameList.Add(testData.InterferenceTestCalibrationGasNameNO2);
            }

            for (int i = 0; i < gasNameList.Count; i++)
            {
                string gasName = gasNameList[i];
                if (!string.IsNullOrEmpty(gasName))
                {
                    if (gasNames.Length > 0)
                    {
                        gasNames += ", ";
                    }
                    gasNames += gasName;
                }
            }

            return gasNames;
        }

        /// <summary>
        /// Leaving this tab drops the edit control's cached bitmap. Entering it shows the control,
        /// returns to page 1, rebuilds the fields and then updates the page buttons. Both checks
        /// run on every tab change in the control, because the event belongs to the whole tab
        /// control.
        /// </summary>
        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab == this)
            {
                _formEditControl.InvalidateBitmap();
            }

            if (e.Tab == this)
            {
                _formEditControl.Show();
                _report.ActualPage = 1;
                _formEditControl.FieldsData = GetAllFields();
                PageButtonEnabled();
                _formEditControl.Focus();
            }
        }

        /// <summary>
        /// Relies on PageButtonEnabled having disabled this button on the last page, since the page
        /// number itself is not bounded here. FindTopLeftField runs after the page change and
        /// before the repaint.
        /// </summary>
        private void OnNextPage(object sender, EventArgs e)
        {
            _report.ActualPage = _report.ActualPage + 1;
            _formEditControl.FindTopLeftField();
            _formEditControl.Invalidate();
            PageButtonEnabled();
        }

        /// <summary>
        /// Mirrors OnNextPage; the button is disabled on page 1.
        /// </summary>
        private void OnPreviousPage(object sender, EventArgs e)
        {
            _report.ActualPage = _report.ActualPage - 1;
            _formEditControl.FindTopLeftField();
            _formEditControl.Invalidate();
            PageButtonEnabled();
        }

        /// <summary>
        /// Previous works only above page 1, and Next only below the report's page count. With a
        /// single page both buttons are disabled.
        /// </summary>
        public void PageButtonEnabled()
        {
            _buttonPreviousPage.Enabled = (_report.ActualPage > 1);
            _buttonNextPage.Enabled = (_report.ActualPage < _report.Pages);
        }

        /// <summary>
        /// Refreshes at most once every ten seconds, and only while the tab is visible. For
        /// example, changes at 0 s, 4 s and 11 s refresh at 0 s and 11 s. A skipped change is not
        /// replayed; the display catches up at the next change that passes or on the next tab
        /// selection.
        /// </summary>
        private void OnDataChanged(object sender, EventArgs e)
        {
            if (IsInView && (_lastTimeUpdate.AddSeconds(10) <= DateTime.Now))
            {
                _formEditControl.FieldsData = GetAllFields();
                _formEditControl.Invalidate();
                _lastTimeUpdate = DateTime.Now;
            }
        }
    }
}
