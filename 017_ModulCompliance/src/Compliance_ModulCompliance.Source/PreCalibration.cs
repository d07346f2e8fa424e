/*
 * Builds and runs a compliance module page for a pre-calibration test. The page is a three-tab
 * control (test, settings, calibration gas) placed beside an optional measurement-guide panel with
 * next, previous and close buttons. Activate must run first: it builds every control inside the
 * host panel and wires their events, which the handlers and Deactivate then rely on. Calibration
 * and measurement settings are read as XML from the database config on activation, and written
 * back when the user leaves the settings tab or deactivates while on it. The test and gas tabs
 * keep their selected calibration gas in step through a shared re-entrancy flag.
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
    /// Implements the module interface: the metadata overrides supply localized text, an index and
    /// an icon, while Activate and Deactivate build and tear down the page inside the host panel.
    /// </summary>
    public class PreCalibration : Obbera.Modul.Interface
    {
        /// <summary>
        /// Config keys under which the settings tab's calibration and measurement settings are
        /// stored as long XML values; InitializeControls reads them and SaveSettings writes them.
        /// </summary>
        private const string CalibrationSettingConfigName = "PreCaliCalibrationSetting";
        private const string MeasurementSettingConfigName = "PreCaliMeasurementSetting";

        private ResourceManager _rm;
        private Panel _modulPanel = null;
        private DalmeRex.Database _database;
        private UltraTabControl _tabControl;
        private TabPageCalibrationTest _tabTest;
        private TabPageCalibrationSettings _tabSettings;
        private TabPageCalibrationGas _tabGas;
        private TableLayoutPanel _tablePanel;
        private NextPreviousUserControl _nextPrevControl;

        /// <summary>
        /// True while one gas-changed handler is forwarding a selection to the other tab, so that
        /// an event raised by that forwarding is not sent back again.
        /// </summary>
        private bool _isInGasChangingEvent;

        public PreCalibration()
        {
            // All texts, bitmaps and message prompts in this class come from the ModulCompliance
            // resource set in this assembly.
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", this.GetType().Assembly);
        }

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // The module is offered only when the config reports compliance testing; program type
            // and user rights play no part.
            return (config.HasComplianceTest);
        }

        public override string GetCategory()
        {
            return SydaTia.Localize.GetText(_rm, "Category.Compliance.Text");
        }

        public override string GetName()
        {
            return SydaTia.Localize.GetText(_rm, "Name.PreCalibration.Text");
        }

        public override int GetIndex()
        {
            return (int)ModulIndex.PreCalibration;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)_rm.GetObject("PreCalibration.Bitmap");
        }

        /// <summary>
        /// Stores the database and host panel, sets the header, builds the controls, sizes them
        /// once and then follows later panel resizes. Layout is suspended throughout, so the panel
        /// lays out once at the end. Always returns 0.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            _database = database;
            panel.SuspendLayout();
            this._modulPanel = panel;

            OnModulHeader(SydaTia.Localize.GetText(this._rm, "Header.PreCalibration.Test"));

            InitializeControls(database);

            // Sizes the table panel to the host now, because the Resize subscription below only
            // catches later changes.
            OnResize(this, null);

            _modulPanel.Resize += new EventHandler(this.OnResize);

            panel.ResumeLayout();
            return 0;
        }

        /// <summary>
        /// Builds a two-column table: the tab control fills the left column and the guide control
        /// auto-sizes in the right. Both containers stay hidden until every tab has been added and
        /// activated.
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

            // The method comes from the stored config, and the guide label key is built from its
            // enum name: CTM034, for example, gives Radio.CTM034.Text.
            DalmeRex.Config conf = new DalmeRex.Config(_database);
            TestMethod method = (TestMethod) conf.ComplianceTestingMethod;
            string key = "Radio." + method.ToString() + ".Text";

            _nextPrevControl = new NextPreviousUserControl(_rm, _rm.GetString(key));
            _nextPrevControl.Dock = DockStyle.Right;
            // The guide starts shown or hidden according to the persisted config flag.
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
           
            // Saved XML for both settings objects, with string.Empty passed as the fallback;
            // CalibrationTestData receives both strings together with the method.
            string calSettingsXml = conf.getValueLong(CalibrationSettingConfigName, string.Empty);
            string measSettingsXml = conf.getValueLong(MeasurementSettingConfigName, string.Empty);

            CalibrationTestData testData = new CalibrationTestData((TestMethod)conf.ComplianceTestingMethod, calSettingsXml, measSettingsXml);          
            
            _tabTest = new TabPageCalibrationTest(database, testData, _rm, (int)MessageIndex.SpanChanging, true,
                                                  "ComplianceTesting.PretestMeasurement");
            // Status messages from the test tab are passed on through this module's OnStatusText.
            _tabTest.StatusText += delegate(object sender, StatusTextEventArgs e)
            {
                OnStatusText(sender, e);
            };
            
            _tabSettings = new TabPageCalibrationSettings(database, testData.MeasurementSettings, testData.CalibrationSettings, _rm);
            // Only the CTM034 method makes the relative-deviation field read-only.
            _tabSettings.HasRelativeDeviationReadOnly = method == TestMethod.CTM034;
            _tabGas = new TabPageCalibrationGas(database, testData.CalibrationSettings, _rm);

            // Each of these two tabs mirrors the other's gas selection through the handlers
            // further down.
            _tabGas.CalibrationGasChanged += new EventHandler<CalibrationGasChangedEventArgs>(this._tabGas_CalibrationGasChanged);
            _tabTest.CalibrationGasChanged += new EventHandler<CalibrationGasChangedEventArgs>(this._tabTest_CalibrationGasChanged);

            //init attributes and default values
            testData.CalibrationSettings.AllAbsTestAttributesUsed();
            testData.CalibrationSettings.IsVisibleZeroTest = true;

            // Enables every span and interference attribute and then turns O2 interference off;
            // SetDefaultValues next also turns the four absolute-max attributes off.
            testData.CalibrationSettings.AllSpanTestAttributesUsed();
            testData.CalibrationSettings.AllInterferenceTestAttributesUsed();
            testData.CalibrationSettings.RelMaxO2InterferenceAttribute.IsUsed = false;

            // Defaults are assigned before the reset branches below run.
            SetDefaultValues(testData);

            // Settings that were not loaded from config are reset and set to multi-cycle, while
            // loaded settings are kept as stored.
            if (!testData.IsCalibrationSettingsFromConfig)
            {
                testData.CalibrationSettings.ResetToDefault();

                testData.CalibrationSettings.IsSingleCycle = false;
            }
            // Measurement settings that were not loaded in the same way are reset and given one
            // cycle.
            if (!testData.IsMeasurementSettingsFromConfig)
            {
                testData.MeasurementSettings.ResetToDefault();

                testData.MeasurementSettings.NumberOfCycles = 1;
            }

            // These visibility flags are set after both branches, so they hold on the loaded path
            // and the reset path alike.
            testData.CalibrationSettings.IsVisibleSpanTest = true;
            testData.CalibrationSettings.IsVisibleZeroTest = true;
            testData.CalibrationSettings.IsVisibleInterferenceTest = true;

            // Tabs are added in the order test, settings, gas; the guide buttons walk them as
            // settings, gas, test.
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
        }

        /// <summary>
        /// Assigns attribute defaults only: rates, durations and one cycle, with the four
        /// absolute-max attributes and O2 interference marked unused. Every relative span limit and
        /// the CO, NO and NO2 interference limits default to 5.0.
        /// </summary>
        private static void SetDefaultValues(CalibrationTestData testData)
        {
            testData.MeasurementSettings.RampUpRateAttribute.Default = 60;
            testData.MeasurementSettings.TestRateAttribute.Default = 15;
            testData.MeasurementSettings.RinseRateAttribute.Default = 60;

            testData.MeasurementSettings.RampUpDurationAttribute.Default = 5;
            testData.MeasurementSettings.TestDurationAttribute.Default = 2;
            testData.MeasurementSettings.RinseDurationAttribute.Default = 8;

            testData.MeasurementSettings.NumberOfCyclesAttribute.Default = 1;

            testData.CalibrationSettings.AbsMaxO2Attribute.IsUsed = false;
            testData.CalibrationSettings.AbsMaxCoAttribute.IsUsed = false;
            testData.CalibrationSettings.AbsMaxNoAttribute.IsUsed = false;
            testData.CalibrationSettings.AbsMaxNo2Attribute.IsUsed = false;

            testData.CalibrationSettings.RelMaxO2SpanAttribute.Default = 5.0f;
            testData.CalibrationSettings.RelMaxCoSpanAttribute.Default = 5.0f;
            testData.CalibrationSettings.RelMaxNoSpanAttribute.Default = 5.0f;
            testData.CalibrationSettings.RelMaxNo2SpanAttribute.Default = 5.0f;

            testData.CalibrationSettings.RelMaxO2InterferenceAttribute.IsUsed = false;
            testData.CalibrationSettings.RelMaxCoInterferenceAttribute.Default = 5.0f;
            testData.CalibrationSettings.RelMaxNoInterferenceAttribute.Default = 5.0f;
            testData.CalibrationSettings.RelMaxNo2InterferenceAttribute.Default = 5.0f;
        }

        /// <summary>
        /// Forwards a gas picked on the test tab to the gas tab. The flag is set around the call,
        /// so if the gas tab raises its own event in response, the handler below returns without
        /// sending the gas back.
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
        /// Mirror of the handler above, forwarding from the gas tab to the test tab under the same
        /// flag.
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
        /// Writes the settings tab's current calibration and measurement settings as XML under the
        /// two config keys that InitializeControls reads.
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
        /// Returns false to keep the module open. If the test data is dirty, the user first
        /// confirms leaving, then picks Yes to save through the test tab, No to discard or Cancel
        /// to stay.
        /// </summary>
        public override bool Deactivate()
        {
            bool dirty = _tabTest.IsDirty;
            if (dirty
                && !Error.showQuestion(_rm, (int)MessageIndex.QuestionCalibrationNotSaved))
            {
                return false;
            }

            if (dirty)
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

            // Removal with new delegates works because delegates to the same method on the same
            // instance compare equal.
            _tabGas.CalibrationGasChanged -= new EventHandler<CalibrationGasChangedEventArgs>(this._tabGas_CalibrationGasChanged);
            _tabTest.CalibrationGasChanged -= new EventHandler<CalibrationGasChangedEventArgs>(this._tabTest_CalibrationGasChanged);

            _nextPrevControl.NextButtonClicked -= new EventHandler(this.NextButtonClicked);
            _nextPrevControl.PreviousButtonClicked -= new EventHandler(this.PreviousButtonClicked);
            _nextPrevControl.CloseButtonClicked -= new EventHandler(this.CloseButtonClicked);

            _tabTest.Deactivate();
            _tabSettings.Deactivate();
            _tabGas.Deactivate();
            // The settings are saved here only when the settings tab is still selected; if the
            // user left it earlier, OnSelectedTabChanged has already saved them.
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
            // Skips resizing until both panels exist.
            if (_tablePanel != null && _modulPanel != null)
            {
                _tablePanel.Size = _modulPanel.ClientSize;
            }
        }

        /// <summary>
        /// Saves the settings whenever the user leaves the settings tab, whichever tab is chosen
        /// next.
        /// </summary>
        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab == _tabSettings)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Persisted guide flag, read through a new Config on each access. The getter falls back to
        /// the text False, and TryParse leaves false for text it cannot parse. The setter writes
        /// True or False, which the getter reads back.
        /// </summary>
        private bool MeasurementGuideVisible
        {
            get
            {
                bool result = false;

                DalmeRex.Config conf = new DalmeRex.Config(_database);
                bool.TryParse(conf.getValue("ComplianceTestingShowMeasurementGuide", bool.FalseString), out result);
                
                return result;
            }
            set
            {
                DalmeRex.Config conf = new DalmeRex.Config(_database);
                conf.setValue("ComplianceTestingShowMeasurementGuide", Convert.ToString(value));
            }
        }

        /// <summary>
        /// Closing the guide stores false, so the next activation starts with the guide hidden.
        /// </summary>
        private void CloseButtonClicked(object sender, EventArgs e)
        {
            MeasurementGuideVisible = false;
        }

        /// <summary>
        /// On the settings or gas tab, moves to the next tab. On the test tab, the last step, it
        /// asks ComplianceTestDefinitions for the next module for the current method and links to
        /// it.
        /// </summary>
        private void NextButtonClicked(object sender, EventArgs e)
        {
            if (_tabControl.ActiveTab == _tabSettings || _tabControl.ActiveTab == _tabGas)
            {
                _tabControl.PerformAction(UltraTabControlAction.SelectNextVisibleTab);
            }
            else
            {
                DalmeRex.Config conf = new DalmeRex.Config(_database);
                ModulIndex idx = ComplianceTestDefinitions.GetNextModuleIndexForMeasurementGuide(ModulIndex.PreCalibration, (TestMethod)conf.ComplianceTestingMethod);
                OnLinkModul(idx);
            }
        }

        /// <summary>
        /// On the settings tab, the first step, links back to the previous module for the current
        /// method; on the gas or test tab, steps back one tab.
        /// </summary>
        private void PreviousButtonClicked(object sender, EventArgs e)
        {
            if (_tabControl.ActiveTab == _tabSettings)
            {
                DalmeRex.Config conf = new DalmeRex.Config(_database);
                ModulIndex idx = ComplianceTestDefinitions.GetPreviousModuleIndexForMeasurementGuide(ModulIndex.PreCalibration, (TestMethod)conf.ComplianceTestingMethod);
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
