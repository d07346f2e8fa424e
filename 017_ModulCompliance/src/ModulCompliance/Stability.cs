/*
 * Implements the Stability compliance-test module. ShowModul stores the config and reports whether
 * the module is shown. Activate then builds a tab control with test, settings and gas tabs, plus a
 * measurement-guide control, inside the given panel. Test data is loaded from two XML strings in
 * the config database, adjusted by fixed stability rules and defaults, and shared with the tabs;
 * settings are written back when the settings tab is left, or when the module is deactivated with
 * that tab selected. The test and gas tabs keep their selected gas in step through handlers
 * guarded against re-entry. ShowModul must run before IsEnabled or Activate, which read its
 * config.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using NValidate.Framework;
using SydaTia;
using DalmeRex;
using Obbera.Modul.Compliance.TabPages;
using Obbera.UI.Errors;

namespace Obbera.Modul.Compliance
{
    public class Stability : Interface
    {
        /// <summary>
        /// Config keys holding the serialized calibration and measurement settings;
        /// InitializeTestData reads them and SaveSettings writes them.
        /// </summary>
        private const string CalibrationSettingConfigName = "StabilityCalibrationSetting";
        private const string MeasurementSettingConfigName = "StabilityMeasurementSetting";

        private ResourceManager _rm;

        private Panel _modulPanel;
        private Database _database;

        private UltraTabControl _tabControl;
        private TabPageCalibrationTest _tabTest;
        private TabPageCalibrationSettings _tabSettings;
        private TabPageCalibrationGas _tabGas;
        private Config _config;
        private TableLayoutPanel _tablePanel;
        private NextPreviousUserControl _nextPrevControl;
        /// <summary>
        /// Set while one gas-changed handler forwards a selection to the other tab, so that a
        /// change echoed back by that tab is ignored.
        /// </summary>
        private bool _isInGasChangingEvent;

        public Stability()
        {
            // Localized texts, the bitmap and the message ids all come from this resource set in
            // the module's own assembly.
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
        }

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            _config = config;
            return config.HasComplianceTest;
        }

        public override string GetCategory()
        {
            return Localize.GetText(_rm, "Category.Compliance.Text");
        }

        public override string GetName()
        {
            return Localize.GetText(_rm, "Name.Stability.Text");
        }

        public override int GetIndex()
        {
            return (int)ModulIndex.Stability;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)_rm.GetObject("Stability.Bitmap");
        }

        /// <summary>
        /// Is called if the actual compliance test method in the config tool has changed.
        /// So we can deactivate or activate our modul.
        /// </summary>
        public override void SetActualComplianceTestingConfig()
        {
            OnModulStateChanged(IsEnabled());
        }

        /// <summary>
        /// Indicates whether the modul should be enabled or not, depending on the actual compliance test method
        /// </summary>
        public override bool IsEnabled()
        {
            return _config.ComplianceTestingMethod != (uint)TestMethod.Off;
        }

        /// <summary>
        /// Keeps the database and panel, builds all controls with layout suspended, sizes the table
        /// panel once, and then tracks later panel resizes.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            _database = database;
            panel.SuspendLayout();
            _modulPanel = panel;

            OnModulHeader(Localize.GetText(_rm, "Header.Stability.Test"));

            InitializeControls(database);

            OnResize(this, null);
            _modulPanel.Resize += OnResize;

            panel.ResumeLayout();
            return 0;
        }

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


            // The guide caption key is built from the testing method read from the database, so a
            // method X gives "Radio.X.Text".
            var model = new Config(_database);
            var modelKey = "Radio." + ((TestMethod)model.ComplianceTestingMethod) + ".Text";
            _nextPrevControl = new NextPreviousUserControl(_rm, _rm.GetString(modelKey));
            _nextPrevControl.Dock = DockStyle.Right;
            // The guide is shown only when the persisted flag is set; its buttons drive the
            // navigation handlers below.
            _nextPrevControl.Visible = MeasurementGuideVisible;
            _nextPrevControl.NextButtonClicked += NextButtonClicked;
            _nextPrevControl.PreviousButtonClicked += PreviousButtonClicked;
            _nextPrevControl.CloseButtonClicked += CloseButtonClicked;
            _tablePanel.Controls.Add(_nextPrevControl, 1, 0);

            _tabControl = new UltraTabControl();
            _tabControl.Hide();
            _tabControl.Dock = DockStyle.Fill;
            _tabControl.ViewStyle = ViewStyle.VisualStudio2005;
            _tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixed;
            _tabControl.SelectedTabChanged += OnSelectedTabChanged;
            _tablePanel.Controls.Add(_tabControl, 0, 0);

            // The same test data feeds all three tabs; the settings and gas tabs get its settings
            // objects.
            var testData = InitializeTestData();

            _tabTest = new TabPageCalibrationTest(database, testData, _rm, 3047, true, string.Empty);
            _tabTest.HasManualInput = false;
            _tabTest.StatusText += (sender, e) => { OnStatusText(sender, e); };

            _tabSettings = new TabPageCalibrationSettings(database, testData.MeasurementSettings, testData.CalibrationSettings, _rm);
            _tabGas = new TabPageCalibrationGas(database, testData.CalibrationSettings, _rm);
            // Each tab's gas change is forwarded to the other; Deactivate removes these handlers
            // again.
            _tabGas.CalibrationGasChanged += _tabGas_CalibrationGasChanged;
            _tabTest.CalibrationGasChanged += _tabTest_CalibrationGasChanged;

            _tabControl.Tabs.Add(_tabTest);
            _tabControl.Tabs.Add(_tabSettings);
            _tabControl.Tabs.Add(_tabGas);

            _tabTest.Activate();
            _tabSettings.Activate();
            _tabGas.Activate();

            _tabControl.Show();
            _tablePanel.Show();

            // With the guide on, the module opens on the last tab added, the gas tab.
            if (MeasurementGuideVisible)
            {
                _tabControl.PerformAction(UltraTabControlAction.LastTab);
            }
        }

        /// <summary>
        /// Builds the test data from the stored XML and applies the rules fixed for this test. It
        /// fills in values only where the stored settings were not complete.
        /// </summary>
        private CalibrationTestData InitializeTestData()
        {
            var config = new Config(_database);
            var calibSettingsXmlString = config.getValueLong(CalibrationSettingConfigName, "");
            var measureSettingsXmlString = config.getValueLong(MeasurementSettingConfigName, "");

            var testData = new CalibrationTestData((TestMethod)_config.ComplianceTestingMethod, calibSettingsXmlString, measureSettingsXmlString);
            // Stability test has a fixed span criterion with relative 1 percent
            testData.CalibrationSettings.RelMaxSpanDriftAttribute.IsUsed = true;
            testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.IsUsed = false;
            testData.CalibrationSettings.IsVisibleSpanTest = true;
            // Stability test has no minimum ramp up/rinse duration
            testData.MeasurementSettings.RampUpDurationAttribute.Min = 0;
            testData.MeasurementSettings.RinseDurationAttribute.Min = 0;

            // Set default values
            SetDefaultValues(testData);

            // Set default value if no complete setting XML where found in config DB at startup of the software
            if (testData.IsCalibrationSettingsFromConfig == false)
            {
                // The reset runs first so that the explicit values below override whatever it
                // sets.
                testData.CalibrationSettings.ResetToDefault();
                testData.CalibrationSettings.RelMaxSpanDriftAttribute.Value = 1f;
                testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.Value = 1f;
                testData.CalibrationSettings.IsSingleCycle = false;
            }

            // Set default values if no complete setting XML where found in config DB at startup of the software
            if (testData.IsMeasurementSettingsFromConfig == false)
            {
                testData.MeasurementSettings.ResetToDefault();
                // A fresh measurement setup uses 4 cycles, ramp-up 1, no rinse, test duration 15
                // and all rates 60; the Defaults set in SetDefaultValues are 5 for ramp-up and 1
                // for cycles instead.
                testData.MeasurementSettings.RampUpDurationAttribute.Value = 1;
                testData.MeasurementSettings.RinseDurationAttribute.Value = 0;
                testData.MeasurementSettings.TestDurationAttribute.Value = 15;
                testData.MeasurementSettings.RampUpRateAttribute.Value = 60;
                testData.MeasurementSettings.RinseRateAttribute.Value = 60;
                testData.MeasurementSettings.TestRateAttribute.Value = 60;
                testData.MeasurementSettings.NumberOfCycles = 4;
            }

            // Force initial values
            testData.CalibrationSettings.IsVisibleSpanTest = true;
            // These repeat settings made earlier, so they hold whichever resets ran above.
            testData.MeasurementSettings.RampUpDurationAttribute.Min = 0;
            testData.MeasurementSettings.RinseDurationAttribute.Min = 0;
            return testData;
        }

        /// <summary>
        /// Sets only each attribute's Default; InitializeTestData changes the current values
        /// separately.
        /// </summary>
        private static void SetDefaultValues(CalibrationTestData testData)
        {
            testData.CalibrationSettings.RelMaxSpanDriftAttribute.Default = 1;
            testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.Default = 1;

            testData.MeasurementSettings.RampUpDurationAttribute.Default = 5;
            testData.MeasurementSettings.RinseDurationAttribute.Default = 0;
            testData.MeasurementSettings.TestDurationAttribute.Default = 15;
            testData.MeasurementSettings.RampUpRateAttribute.Default = 60;
            testData.MeasurementSettings.RinseRateAttribute.Default = 60;
            testData.MeasurementSettings.TestRateAttribute.Default = 60;
            testData.MeasurementSettings.NumberOfCyclesAttribute.Default = 1;
        }

        /// <summary>
        /// Returning false keeps the module active. A running measurement is stopped only after the
        /// user confirms message 31001. Unsaved test results then get a yes/no/cancel prompt
        /// (31002): Yes saves, No continues without saving, and Cancel keeps the module open.
        /// Handlers are removed and tabs deactivated only once both checks pass.
        /// </summary>
        public override bool Deactivate()
        {
            if (_tabTest.IsMeasuring)
            {
                if (!Error.showQuestion(_rm, 31001))
                {
                    return false;
                }
                _tabTest.StopMeasurement();
            }

            if (_tabTest.IsDirty)
            {
                switch (Error.showYesNoCancel(_rm, 31002))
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

            _tabGas.CalibrationGasChanged -= _tabGas_CalibrationGasChanged;
            _tabTest.CalibrationGasChanged -= _tabTest_CalibrationGasChanged;

            _nextPrevControl.NextButtonClicked -= NextButtonClicked;
            _nextPrevControl.PreviousButtonClicked -= PreviousButtonClicked;
            _nextPrevControl.CloseButtonClicked -= CloseButtonClicked;
            _tabTest.Deactivate();
            _tabSettings.Deactivate();
            _tabGas.Deactivate();

            // OnSelectedTabChanged saves only when the settings tab is left, so settings still
            // open at deactivation are saved here.
            if (_tabControl.SelectedTab == _tabSettings)
            {
                SaveSettings();
            }

            _modulPanel.Resize -= OnResize;
            // Removes every control from the shared panel, including the table panel added in
            // InitializeControls.
            _modulPanel.Controls.Clear();
            return true;
        }

        private void OnResize(object sender, EventArgs e)
        {
            // Skips sizing until both panels exist.
            if (_tablePanel != null && _modulPanel != null)
            {
                _tablePanel.Size = _modulPanel.ClientSize;
            }
        }

        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab == _tabSettings)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Forwards a gas picked on the test tab to the gas tab. If selecting it there raises the
        /// gas tab's own event, the flag makes the other handler skip it instead of sending the gas
        /// back.
        /// </summary>
        private void _tabTest_CalibrationGasChanged(object sender, CalibrationGasChangedEventArgs e)
        {
            if (!_isInGasChangingEvent)
            {
                _isInGasChangingEvent = true;

                _tabGas.SelectCalibrationGas(e.SelectedGas);

                _isInGasChangingEvent = false;
            }
        }

        /// <summary>
        /// Mirror of the handler above, going from the gas tab to the test tab.
        /// </summary>
        private void _tabGas_CalibrationGasChanged(object sender, CalibrationGasChangedEventArgs e)
        {
            if (!_isInGasChangingEvent)
            {
                _isInGasChangingEvent = true;

                _tabTest.SelectCalibrationGas(e.SelectedGas);

                _isInGasChangingEvent = false;
            }
        }

        /// <summary>
        /// Serializes both settings from the settings tab to XML and stores them under the keys
        /// InitializeTestData reads on the next activation.
        /// </summary>
        private void SaveSettings()
        {
            var calibSettingsXmlString = _tabSettings.CalibrationSettings.SerializeXml();
            var config = new Config(_database);
            config.setValueLong(CalibrationSettingConfigName, calibSettingsXmlString);

            var measureSettingsXmlString = _tabSettings.MeasurementSettings.SerializeXml();
            config.setValueLong(MeasurementSettingConfigName, measureSettingsXmlString);
        }

        /// <summary>
        /// The flag is stored as text: Convert.ToString writes "True" or "False". A missing key
        /// reads as "False", and text that TryParse cannot parse leaves the flag false.
        /// </summary>
        private bool MeasurementGuideVisible
        {
            get
            {
                var visible = false;
                bool.TryParse(_config.getValue("ComplianceTestingShowMeasurementGuide", "False"), out visible);
                return visible;
            }
            set
            {
                _config.setValue("ComplianceTestingShowMeasurementGuide", Convert.ToString(value));
            }
        }

        private void CloseButtonClicked(object sender, EventArgs e)
        {
            // Persists the flag as false; InitializeControls reads it to decide whether the guide
            // is shown.
            MeasurementGuideVisible = false;
        }

        /// <summary>
        /// From the settings or gas tab this moves to the next tab. From any other tab it links to
        /// the module that the compliance definitions place after Stability for the current method.
        /// </summary>
        private void NextButtonClicked(object sender, EventArgs e)
        {
            if (_tabControl.ActiveTab == _tabSettings
                || _tabControl.ActiveTab == _tabGas)
            {
                _tabControl.PerformAction(UltraTabControlAction.NextTab);
            }
            else
            {
                const ModulIndex moduleIndex = ModulIndex.Stability;
                var nextModuleIndex = ComplianceTestDefinitions.GetNextModuleIndexForMeasurementGuide(moduleIndex, (TestMethod)_config.ComplianceTestingMethod);
                OnLinkModul(nextModuleIndex);
            }
        }

        /// <summary>
        /// From the settings tab this links to the module placed before Stability. From the gas tab
        /// it goes back one tab to settings, and from any other tab it jumps to the last tab, the
        /// gas tab.
        /// </summary>
        private void PreviousButtonClicked(object sender, EventArgs e)
        {
            if (_tabControl.ActiveTab == _tabSettings)
            {
                const ModulIndex moduleIndex = ModulIndex.Stability;
                var previousModuleIndex = ComplianceTestDefinitions.GetPreviousModuleIndexForMeasurementGuide(moduleIndex, (TestMethod)_config.ComplianceTestingMethod);
                OnLinkModul(previousModuleIndex);
            }
            else if (_tabControl.ActiveTab == _tabGas)
            {
                _tabControl.PerformAction(UltraTabControlAction.PreviousTab);
            }
            else
            {
                _tabControl.PerformAction(UltraTabControlAction.LastTab);
            }
        }      
    }
}
