/*
 * Builds and runs a compliance module page for a repeatability test, with the same layout as the
 * pre-calibration page: a three-tab control (test, settings, calibration gas) beside an optional
 * measurement-guide panel. ShowModul stores the config it is given, and IsEnabled, the guide flag
 * and the guide navigation read that stored config, so ShowModul must run before them. Activate
 * builds the controls and restores the calibration and measurement settings from XML in the
 * database config. Those settings are written back when the user leaves the settings tab or
 * deactivates on it. Deactivate can stop a running measurement and save dirty results before it
 * unhooks events and clears the panel.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using SydaTia;
using SydaTia.MessageSystem;
using DalmeRex;
using Infragistics.Win.UltraWinTabControl;

using Obbera.UI.Errors;
using Obbera.Modul.Compliance.TabPages;

namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Implements the module interface and adds an enabled state that depends on the configured
    /// testing method.
    /// </summary>
    public class Repeatability : Obbera.Modul.Interface
    {
        /// <summary>
        /// Config keys for the two settings XML values, separate from the pre-calibration keys, so
        /// each module stores its own settings.
        /// </summary>
        private const string CalibrationSettingConfigName = "RepeatabilityCalibrationSetting";
        private const string MeasurementSettingConfigName = "RepeatabilityCaliMeasurementSetting";

        private ResourceManager _rm;
        private Panel _modulPanel = null;
        private DalmeRex.Database _database;
        private UltraTabControl _tabControl;
        private TabPageCalibrationTest _tabTest;
        private TabPageCalibrationSettings _tabSettings;
        private TabPageCalibrationGas _tabGas;

        /// <summary>
        /// Config passed to ShowModul; it stays null until ShowModul runs.
        /// </summary>
        private DalmeRex.Config _config;
        private TableLayoutPanel _tablePanel;
        private NextPreviousUserControl _nextPrevControl;

        /// <summary>
        /// Re-entrancy flag shared by the two gas-changed handlers.
        /// </summary>
        private bool _isInGasChangingEvent;

        public Repeatability()
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", this.GetType().Assembly);
        }

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // The config is kept here for IsEnabled, the guide flag and the guide navigation.
            _config = config;
            return (config.HasComplianceTest);
        }

        public override string GetCategory()
        {
            return SydaTia.Localize.GetText(_rm, "Category.Compliance.Text");
        }

        public override string GetName()
        {
            return SydaTia.Localize.GetText(_rm, "Name.Repeatability.Text");
        }

        public override int GetIndex()
        {
            return (int)ModulIndex.Repeatability;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)_rm.GetObject("Repeatability.Bitmap");
        }

        /// <summary>
        /// Passes the result of IsEnabled to OnModulStateChanged.
        /// </summary>
        public override void SetActualComplianceTestingConfig()
        {
            OnModulStateChanged(IsEnabled());
        }

        /// <summary>
        /// Disabled for ASTM6522 and EPA and enabled for every other method; with EPA configured,
        /// for example, SetActualComplianceTestingConfig reports false.
        /// </summary>
        public override bool IsEnabled()
        {
            switch ((TestMethod)_config.ComplianceTestingMethod)
            {
                case TestMethod.ASTM6522:
                case TestMethod.EPA:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the database and panel, sets the header, builds the controls, sizes them once and
        /// then follows panel resizes, all under suspended layout. Always returns 0.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            _database = database;
            panel.SuspendLayout();
            this._modulPanel = panel;

            OnModulHeader(SydaTia.Localize.GetText(this._rm, "Header.Repeatability.Test"));

            InitializeControls(database);

            OnResize(this, null);

            _modulPanel.Resize += new EventHandler(this.OnResize);

            panel.ResumeLayout();
            return 0;
        }

        /// <summary>
        /// Builds the guide control and tab control in a two-column table, loads the stored
        /// settings, applies this test's defaults and activates the tabs before showing them.
        /// </summary>
        private void InitializeControls(Database database)
        {
            _tablePanel = new TableLayoutPanel();
            _tablePanel.Dock = DockStyle.Fill;
            _tablePanel.Hide();
            _tablePanel.Padding = new Padding(10);
            _tablePanel.RowCount = 1;
            _tablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            _tablePanel.ColumnCount = 2;
            _tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            _tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            _modulPanel.Controls.Add(_tablePanel);

            DalmeRex.Config conf = new DalmeRex.Config(database);
            // The guide label key comes from the method name, read here through a new Config on
            // the database passed in.
            string key = "Radio." + ((TestMethod)conf.ComplianceTestingMethod).ToString() + ".Text";

            _nextPrevControl = new NextPreviousUserControl(_rm, _rm.GetString(key));
            _nextPrevControl.Dock = DockStyle.Right;
            _nextPrevControl.Visible = MeasurementGuideVisible;
            _nextPrevControl.NextButtonClicked += new EventHandler(this.NextButtonClicked);
            _nextPrevControl.PreviousButtonClicked += new EventHandler(this.PreviousButtonClicked);
            _nextPrevControl.CloseButtonClicked += new EventHandler(this.CloseButtonClicked);
            _tablePanel.Controls.Add(_nextPrevControl, 1, 0);

            _tabControl = new UltraTabControl();
            _tabControl.Hide();
            _tabControl.Dock = DockStyle.Fill;
            _tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            _tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowCompressed;
            _tabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(this.OnSelectedTabChanged);
            _tablePanel.Controls.Add(_tabControl, 0, 0);

            string calSettingsXml = conf.getValueLong(CalibrationSettingConfigName, string.Empty);
            string measSettingsXml = conf.getValueLong(MeasurementSettingConfigName, string.Empty);

            // Unlike the label key above, the method here comes from the config stored by
            // ShowModul.
            CalibrationTestData testData = new CalibrationTestData((TestMethod)_config.ComplianceTestingMethod, calSettingsXml, measSettingsXml);

            // The test tab is built with the repeatability message index and manual input switched
            // off.
            _tabTest = new TabPageCalibrationTest(database, testData, _rm, (int)MessageIndex.RepeatabilityChanging, false, string.Empty);
            _tabTest.HasManualInput = false;
            _tabTest.StatusText += delegate(object sender, StatusTextEventArgs e)
            {
                OnStatusText(sender, e);
            };

            _tabSettings = new TabPageCalibrationSettings(database, testData.MeasurementSettings, testData.CalibrationSettings, _rm);
            _tabGas = new TabPageCalibrationGas(database, testData.CalibrationSettings, _rm);

            _tabGas.CalibrationGasChanged += new EventHandler<CalibrationGasChangedEventArgs>(this._tabGas_CalibrationGasChanged);
            _tabTest.CalibrationGasChanged += new EventHandler<CalibrationGasChangedEventArgs>(this._tabTest_CalibrationGasChanged);
            //init attributes and default values
            testData.CalibrationSettings.RelMaxSpanDriftAttribute.IsUsed = true;
            // Absolute span drift in ppm is switched off, which leaves the relative drift enabled
            // on the line above as the limit in use.
            testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.IsUsed = false;

            // Defaults are assigned before the reset branches below run.
            SetDefaultValues(testData);

            // Calibration settings that were not loaded from config are reset and then given drift
            // values equal to the defaults (3.0 relative, 1.0 absolute) and multi-cycle mode.
            if (!testData.IsCalibrationSettingsFromConfig)
            {
                testData.CalibrationSettings.ResetToDefault();

                testData.CalibrationSettings.RelMaxSpanDriftAttribute.Value = 3.0f;
                testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.Value = 1.0f;

                testData.CalibrationSettings.IsSingleCycle = false;
            }

            testData.CalibrationSettings.IsVisibleSpanTest = true;

            // Measurement settings that were not loaded are reset and set to four cycles, the same
            // as the NumberOfCycles default.
            if (!testData.IsMeasurementSettingsFromConfig)
            {
                testData.MeasurementSettings.ResetToDefault();
                testData.MeasurementSettings.NumberOfCycles = 4;
            }

            testData.CalibrationSettings.IsVisibleSpanTest = true;

            // Tabs are added in the order test, settings, gas; the guide walks them as settings,
            // gas, test.
            _tabControl.Tabs.Add(_tabTest);
            _tabControl.Tabs.Add(_tabSettings);
            _tabControl.Tabs.Add(_tabGas);

            _tabTest.Activate();
            _tabSettings.Activate();
            _tabGas.Activate();

            _tabControl.Show();
            _tablePanel.Show();

            // With the guide shown, the selection steps back one visible tab from the tab that is
            // selected after building.
            if (MeasurementGuideVisible)
            {
                _tabControl.PerformAction(UltraTabControlAction.SelectPreviousVisibleTab);
            }

            _tabTest.StatusText += delegate(object sender, StatusTextEventArgs e)
            {
                OnStatusText(sender, e);
            };
        }

        /// <summary>
        /// Assigns defaults only: rates, durations, four cycles, 3.0 for relative span drift and
        /// 1.0 for absolute span drift in ppm.
        /// </summary>
        private static void SetDefaultValues(CalibrationTestData testData)
        {
            testData.MeasurementSettings.RampUpRateAttribute.Default = 60;
            testData.MeasurementSettings.TestRateAttribute.Default = 15;
            testData.MeasurementSettings.RinseRateAttribute.Default = 60;

            testData.MeasurementSettings.RampUpDurationAttribute.Default = 5;
            testData.MeasurementSettings.TestDurationAttribute.Default = 2;
            testData.MeasurementSettings.RinseDurationAttribute.Default = 8;

            testData.MeasurementSettings.NumberOfCyclesAttribute.Default = 4;

            testData.CalibrationSettings.RelMaxSpanDriftAttribute.Default = 3.0f;
            testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.Default = 1.0f;
        }

        /// <summary>
        /// Returns false to keep the module open. A running measurement is stopped only after the
        /// user confirms. Dirty results then offer Yes to save, No to discard and Cancel to stay.
        /// </summary>
        public override bool Deactivate()
        {
            if (_tabTest.IsMeasuring)
            {
                if (!Error.showQuestion(_rm, (int)MessageIndex.QuestionRepeatabilityStop))
                {
                    return false;
                }

                _tabTest.StopMeasurement();
            }

            if (_tabTest.IsDirty)
            {
                switch (Error.showYesNoCancel(_rm, (int)MessageIndex.QuestionCalibrationSaveChanges))
                {
                    case DialogResult.No:
                        break;
                    case DialogResult.Yes:
                        _tabTest.OnSaveClicked(this, EventArgs.Empty);
                        break;
                    case DialogResult.Cancel:
                        return false;
                }
            }

            // Delegates to the same instance method compare equal, so these new delegates remove
            // the ones added in InitializeControls.
            _tabGas.CalibrationGasChanged -= new EventHandler<CalibrationGasChangedEventArgs>(this._tabGas_CalibrationGasChanged);
            _tabTest.CalibrationGasChanged -= new EventHandler<CalibrationGasChangedEventArgs>(this._tabTest_CalibrationGasChanged);

            _nextPrevControl.NextButtonClicked -= new EventHandler(this.NextButtonClicked);
            _nextPrevControl.PreviousButtonClicked -= new EventHandler(this.PreviousButtonClicked);
            _nextPrevControl.CloseButtonClicked -= new EventHandler(this.CloseButtonClicked);

            _tabTest.Deactivate();
            _tabSettings.Deactivate();
            _tabGas.Deactivate();
            // The settings are saved here only if the settings tab is still selected; if the user
            // left it earlier, OnSelectedTabChanged has already saved them.
            if (_tabControl.SelectedTab == _tabSettings)
            {
                SaveSettings();
            }
            _modulPanel.Resize -= new EventHandler(this.OnResize);
            // Clearing the host panel removes the table panel and every control built in
            // InitializeControls.
            _modulPanel.Controls.Clear();

            return true;
        }

        private void OnResize(object sender, EventArgs e)
        {
            if (_tablePanel != null && _modulPanel != null)
            {
                _tablePanel.Size = _modulPanel.ClientSize;
            }
        }

        /// <summary>
        /// Leaving the settings tab for any other tab saves both settings objects.
        /// </summary>
        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab == _tabSettings)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Forwards the test tab's gas choice to the gas tab; the flag stops the gas tab's own
        /// change event from being forwarded back.
        /// </summary>
        void _tabTest_CalibrationGasChanged(object sender, CalibrationGasChangedEventArgs e)
        {
            if (!_isInGasChangingEvent)
            {
                _isInGasChangingEvent = true;
                _tabGas.SelectCalibrationGas(e.SelectedGas);
                _isInGasChangingEvent = false;
            }
        }

        /// <summary>
        /// Reverse direction, from the gas tab to the test tab, under the same flag.
        /// </summary>
        void _tabGas_CalibrationGasChanged(object sender, CalibrationGasChangedEventArgs e)
        {
            if (!_isInGasChangingEvent)
            {
                _isInGasChangingEvent = true;
                _tabTest.SelectCalibrationGas(e.SelectedGas);
                _isInGasChangingEvent = false;
            }
        }

        /// <summary>
        /// Serializes the settings tab's two objects to XML and writes them under this module's two
        /// keys.
        /// </summary>
        private void SaveSettings()
        {
            string calSettingsXml = _tabSettings.CalibrationSettings.SerializeXml();
            DalmeRex.Config conf = new DalmeRex.Config(_database);
            conf.setValueLong(CalibrationSettingConfigName, calSettingsXml);

            string measSettingsXml = _tabSettings.MeasurementSettings.SerializeXml();
            conf.setValueLong(MeasurementSettingConfigName, measSettingsXml);
        }

        /// <summary>
        /// Guide flag read from and written to the config stored by ShowModul, under the same key
        /// that the pre-calibration page uses. Reads fall back to the text False, and unparsable
        /// text leaves false.
        /// </summary>
        private bool MeasurementGuideVisible
        {
            get
            {
                bool result = false;
                bool.TryParse(_config.getValue("ComplianceTestingShowMeasurementGuide", bool.FalseString), out result);
                return result;
            }
            set
            {
                _config.setValue("ComplianceTestingShowMeasurementGuide", Convert.ToString(value));
            }
        }

        /// <summary>
        /// Stores false, so later activations start with the guide hidden.
        /// </summary>
        private void CloseButtonClicked(object sender, EventArgs e)
        {
            MeasurementGuideVisible = false;
        }

        /// <summary>
        /// From the settings or gas tab, steps forward one tab. From the test tab, the last step,
        /// it links to the module that ComplianceTestDefinitions gives as next after Repeatability
        /// for the current method.
        /// </summary>
        private void NextButtonClicked(object sender, EventArgs e)
        {
            if (_tabControl.ActiveTab == _tabSettings || _tabControl.ActiveTab == _tabGas)
            {
                _tabControl.PerformAction(UltraTabControlAction.SelectNextVisibleTab);
            }
            else
            {
                ModulIndex idx = ComplianceTestDefinitions.GetNextModuleIndexForMeasurementGuide(ModulIndex.Repeatability, (TestMethod)_config.ComplianceTestingMethod);
                OnLinkModul(idx);
            }
        }

        /// <summary>
        /// From the settings tab, the first step, links to the previous module for the current
        /// method; from the gas or test tab, steps back one tab.
        /// </summary>
        private void PreviousButtonClicked(object sender, EventArgs e)
        {
            if (_tabControl.ActiveTab == _tabSettings)
            {
                ModulIndex idx = ComplianceTestDefinitions.GetPreviousModuleIndexForMeasurementGuide(ModulIndex.Repeatability, (TestMethod)_config.ComplianceTestingMethod);
                OnLinkModul(idx);
            }
            else if (_tabControl.ActiveTab == _tabGas)
            {
                _tabControl.PerformAction(UltraTabControlAction.SelectPreviousVisibleTab);
            }
            else
            {
                _tabControl.PerformAction(UltraTabControlAction.SelectPreviousVisibleTab);
            }
        }
    }
}
