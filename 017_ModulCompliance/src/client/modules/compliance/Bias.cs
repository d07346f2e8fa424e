/*
 * Provides the bias module of the compliance section, whose name, icon, index and enabled state
 * the module host reads through the overridden members. Activate builds a table holding a tab
 * control with test, settings and gas tabs, plus an optional measurement-guide control whose
 * buttons step between tabs or to neighbouring modules. Test settings live in the configuration as
 * two XML strings, loaded when the tabs are built. They are saved when the user leaves the
 * settings tab, or on deactivation while it is selected. ShowModul has to run first, because it
 * stores the configuration that later members read.
 */
using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using System.Drawing;
using SydaTia;
using DalmeRex;
using System.Windows.Forms;
using System;
using Obbera.Modul.Compliance.TabPages;
using System.Data;
using Obbera.UI.Errors;

namespace Obbera.Modul.Compliance
{
    public class Bias : Interface
    {
        /// <summary>
        /// Resources of the compliance module, used for texts, the icon and dialogs.
        /// </summary>
        private ResourceManager _rm;
        private TableLayoutPanel _tablePanel;
        private UltraTabControl _tabControl;
        private Panel _modulPanel;
        private NextPreviousUserControl _nextPrevControl;
        
        /// <summary>
        /// InitializeTestData reads and SaveSettings writes the serialized settings under these two
        /// keys.
        /// </summary>
        private const string CalibrationSettingConfigName = "BiasCalibrationSetting";
        private const string MeasurementSettingConfigName = "BiasMeasurementSetting";

        /// <summary>
        /// Set by ShowModul and null before it; IsEnabled, MeasurementGuideVisible and
        /// InitializeTestData depend on it.
        /// </summary>
        private Config _config;
        private Database _database;

        private TabPageCalibrationTest _tabTest;
        private TabPageCalibrationSettings _tabSettings;
        private TabPageCalibrationGas _tabGas;
        /// <summary>
        /// Set while one tab's gas change is being copied to the other tab, so the echo coming back
        /// is not copied again.
        /// </summary>
        private bool _isInGasChangingEvent;

        public Bias()
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
        }

        /// <summary>
        /// Keeps the configuration for later members and shows the module only when the
        /// configuration offers the compliance test.
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            _config = config;
            return (config.HasComplianceTest);
        }

        public override string GetCategory()
        {
            return Localize.GetText(_rm, "Category.Compliance.Text");
        }

        public override string GetName()
        {
            return Localize.GetText(_rm, "Name.Bias.Text");
        }

        public override int GetIndex()
        {
            return (int)ModulIndex.Bias; 
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)_rm.GetObject("Bias.Bitmap");
        }

        /// <summary>
        /// Reports the module's enabled state to the host again, as computed by IsEnabled from the
        /// current configuration.
        /// </summary>
        public override void SetActualComplianceTestingConfig()
        {
            OnModulStateChanged(IsEnabled());
        }
        
        /// <summary>
        /// The module is unavailable for the Automatic and Manual3 testing methods and available
        /// for every other method.
        /// </summary>
        public override bool IsEnabled()
        {
            return (_config.ComplianceTestingMethod != (uint)TestMethod.Automatic) && (_config.ComplianceTestingMethod != (uint)TestMethod.Manual3);
        }

        /// <summary>
        /// Layout stays suspended while the controls are built. The table is sized to the panel
        /// once, and only then is the resize handler attached; Deactivate detaches it again. Always
        /// returns 0.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            _database = database;

            panel.SuspendLayout();
            _modulPanel = panel;

            OnModulHeader(Localize.GetText(_rm, "Header.Bias.Test"));

            InitializeControls( database );
            OnResize(this, null);
            _modulPanel.Resize += new EventHandler( OnResize);
            panel.ResumeLayout();

            return 0;
        }

        private void InitializeControls( Database database )
        {
            // The 2x2 table gives column 0 and row 0 all remaining space for the tab control,
            // while column 1 sizes itself to the guide control docked right. The table stays
            // hidden while it is filled.
            _tablePanel = new TableLayoutPanel();
            _tablePanel.Dock = DockStyle.Fill;
            _tablePanel.Hide();
            _tablePanel.Padding = new Padding(10);
            _tablePanel.RowCount = 2;
            _tablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            _tablePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            _tablePanel.ColumnCount = 2;
            _tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            _tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            _modulPanel.Controls.Add(_tablePanel);

            Config config = new Config( database );
            TestMethod testingMethod = (TestMethod)config.ComplianceTestingMethod;
            // The guide header is looked up by the testing method's enum name, in the form
            // "Radio.<method>.Text".
            string testMethodHeader = _rm.GetString("Radio." + testingMethod.ToString() + ".Text");
            _nextPrevControl = new NextPreviousUserControl(_rm, testMethodHeader);
            _nextPrevControl.Dock = DockStyle.Right;
            _nextPrevControl.Visible = MeasurementGuideVisible;
            _nextPrevControl.NextButtonClicked += new EventHandler(NextButtonClicked);
            _nextPrevControl.PreviousButtonClicked += new EventHandler(PreviousButtonClicked);
            _nextPrevControl.CloseButtonClicked += new EventHandler(CloseButtonClicked);
            _tablePanel.Controls.Add(_nextPrevControl, 1, 0);

            _tabControl = new UltraTabControl();
            _tabControl.Hide();
            _tabControl.Dock = DockStyle.Fill;
            _tabControl.ViewStyle = ViewStyle.Office2007;
            _tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.MultiRowAutoSize;
            _tabControl.SelectedTabChanged += OnSelectedTabChanged;
            _tablePanel.Controls.Add( _tabControl, 0, 0);

            // All three tabs are handed settings taken from this one test data object.
            CalibrationTestData testData = InitializeTestData();

            _tabTest = new TabPageCalibrationTest(database, testData, _rm, 3048, false, string.Empty);
            
            _tabTest.HasManualInput = false;

            // Status messages from the test tab are passed on through the module's own status
            // event.
            _tabTest.StatusText += delegate( object sender, StatusTextEventArgs e )
            {
                OnStatusText( sender, e );
            };

            _tabSettings = new TabPageCalibrationSettings(database, testData.MeasurementSettings, testData.CalibrationSettings, _rm);
            _tabGas = new TabPageCalibrationGas(database, testData.CalibrationSettings, _rm);
            _tabGas.CalibrationGasChanged += _tabGas_CalibrationGasChanged;
            _tabTest.CalibrationGasChanged += _tabTest_CalibrationGasChanged;

            // Tab order matters: ActivateFirstTab selects the test tab and ActivateLastTab the gas
            // tab, and the guide buttons rely on this.
            _tabControl.Tabs.Add(_tabTest);
            _tabControl.Tabs.Add(_tabSettings);
            _tabControl.Tabs.Add(_tabGas);

            _tabTest.Activate();
            _tabSettings.Activate();
            _tabGas.Activate();

            _tabControl.Show();
            _tablePanel.Show();

            // With the guide shown, the test tab is selected first.
            if (MeasurementGuideVisible)
            {
                _tabControl.PerformAction(UltraTabControlAction.ActivateFirstTab);
            }
        }

        /// <summary>
        /// Reads the stored XML strings, using an empty string when nothing was stored, and narrows
        /// which limits are used. It lets ramp-up and rinse durations go down to 0 and installs
        /// defaults. Any part not loaded from the configuration is then filled with module values;
        /// for measurement these are ramp-up 0, test 15 and rinse 0, overriding the installed
        /// defaults 5, 10 and 5.
        /// </summary>
        private CalibrationTestData InitializeTestData()
        {
            Config config = new Config(_database);
            string calibrationSetting = config.getValueLong(CalibrationSettingConfigName, string.Empty);
            string measurementSetting = config.getValueLong(MeasurementSettingConfigName, string.Empty);

            TestMethod testingMethod = (TestMethod)_config.ComplianceTestingMethod;
            CalibrationTestData testData = new CalibrationTestData(testingMethod, calibrationSetting, measurementSetting);

            testData.CalibrationSettings.AllAbsTestAttributesUsed();
            testData.CalibrationSettings.RelMaxSpanDriftAttribute.IsUsed = false;
            testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.IsUsed = false;
            
            testData.CalibrationSettings.IsVisibleSpanTest = true;
            testData.CalibrationSettings.IsVisibleZeroTest = true;
                        
            // Lowering Min to 0 lets the zero durations assigned below fall within range.
            testData.MeasurementSettings.RampUpDurationAttribute.Min = 0;
            testData.MeasurementSettings.RinseDurationAttribute.Min = 0;
            
            // Defaults are installed before the ResetToDefault calls below so those calls have
            // them to reset to.
            SetDefaultValues(testData);

            if (!testData.IsCalibrationSettingsFromConfig)
            {
                testData.CalibrationSettings.ResetToDefault();
                testData.CalibrationSettings.RelMaxSpanDriftAttribute.Value = 1;
                testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.Value = 1;
                testData.CalibrationSettings.IsSingleCycle = false;
            }

            if (!testData.IsMeasurementSettingsFromConfig)
            {
                testData.MeasurementSettings.ResetToDefault();
                testData.MeasurementSettings.RampUpDurationAttribute.Value = 0;
                testData.MeasurementSettings.TestDurationAttribute.Value = 15;
                testData.MeasurementSettings.RinseDurationAttribute.Value = 0;
                testData.MeasurementSettings.RampUpRateAttribute.Value = 60;
                testData.MeasurementSettings.RinseRateAttribute.Value = 60;
                testData.MeasurementSettings.TestRateAttribute.Value = 60;
                testData.MeasurementSettings.NumberOfCycles = 1;
            }

            return testData;
        }

        /// <summary>
        /// Rates default to 60, with ramp-up, test and rinse durations of 5, 10 and 5 and one
        /// cycle. Of the calibration limits only the relative span limits are used, each defaulting
        /// to 5; absolute maximum and relative zero limits are switched off.
        /// </summary>
        private static void SetDefaultValues(CalibrationTestData testData)
        {
            testData.MeasurementSettings.RampUpRateAttribute.Default = 60; 
            testData.MeasurementSettings.TestRateAttribute.Default = 60;
            testData.MeasurementSettings.RinseRateAttribute.Default = 60;
            testData.MeasurementSettings.RampUpDurationAttribute.Default = 5;
            testData.MeasurementSettings.TestDurationAttribute.Default = 10;
            testData.MeasurementSettings.RinseDurationAttribute.Default = 5;
            testData.MeasurementSettings.NumberOfCyclesAttribute.Default = 1;

            testData.CalibrationSettings.AbsMaxO2Attribute.IsUsed = false;
            testData.CalibrationSettings.AbsMaxCoAttribute.IsUsed = false;
            testData.CalibrationSettings.AbsMaxNoAttribute.IsUsed = false;
            testData.CalibrationSettings.AbsMaxNo2Attribute.IsUsed = false;

            testData.CalibrationSettings.RelMaxO2SpanAttribute.IsUsed = true;
            testData.CalibrationSettings.RelMaxCoSpanAttribute.IsUsed = true;
            testData.CalibrationSettings.RelMaxNoSpanAttribute.IsUsed = true;
            testData.CalibrationSettings.RelMaxNo2SpanAttribute.IsUsed = true;

            testData.CalibrationSettings.RelMaxO2SpanAttribute.Default = 5;
            testData.CalibrationSettings.RelMaxCoSpanAttribute.Default = 5;
            testData.CalibrationSettings.RelMaxNoSpanAttribute.Default = 5;
            testData.CalibrationSettings.RelMaxNo2SpanAttribute.Default = 5;

            testData.CalibrationSettings.RelMaxO2ZeroAttribute.IsUsed = false;
            testData.CalibrationSettings.RelMaxCoZeroAttribute.IsUsed = false;
            testData.CalibrationSettings.RelMaxNoZeroAttribute.IsUsed = false;
            testData.CalibrationSettings.RelMaxNo2ZeroAttribute.IsUsed = false;
        }

        /// <summary>
        /// Returns false, keeping the module open, when the user declines stopping a running
        /// measurement or cancels the save question for unsaved results. Yes saves through the test
        /// tab's save handler and No discards. Only the test and settings tabs are deactivated
        /// here.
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

            _tabTest.Deactivate();
            _tabSettings.Deactivate();   

            // OnSelectedTabChanged saves only when the settings tab is left, so edits still on
            // that tab are saved here.
            if (_tabControl.SelectedTab == _tabSettings)
            {
                SaveSettings();
            }

            // Removing a new delegate for the same method and instance detaches the handler added
            // in InitializeControls, since delegates compare by target and method.
            _nextPrevControl.NextButtonClicked -= new EventHandler(NextButtonClicked);
            _nextPrevControl.PreviousButtonClicked -= new EventHandler(PreviousButtonClicked);
            _nextPrevControl.CloseButtonClicked -= new EventHandler(CloseButtonClicked);
            _modulPanel.Resize -= new EventHandler(OnResize);
            // Clearing the host panel removes the table and all tabs, so the next Activate builds
            // everything anew.
            _modulPanel.Controls.Clear();
            return true;
        }

        /// <summary>
        /// Keeps the table the size of the panel's client area; the null check covers a call before
        /// the controls exist.
        /// </summary>
        private void OnResize(Object sender, EventArgs e)
        {
            if ((_tablePanel != null) && (_modulPanel != null))
            {
                _tablePanel.Size = _modulPanel.ClientSize;
            }
        }

        /// <summary>
        /// Persists settings edits as soon as the user moves from the settings tab to another tab.
        /// </summary>
        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab == _tabSettings)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Copies a gas choice made on the test tab to the gas tab. If the gas tab answers with its
        /// own change event, the flag makes the other handler do nothing, which stops an endless
        /// back-and-forth.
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
        /// Mirror of _tabTest_CalibrationGasChanged for choices made on the gas tab.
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
        /// Serializes both settings objects held by the settings tab to XML and stores them under
        /// the keys InitializeTestData reads.
        /// </summary>
        private void SaveSettings()
        {
            string calibrationSetting = _tabSettings.CalibrationSettings.SerializeXml();

            Config config = new Config(_database);
            config.setValueLong(CalibrationSettingConfigName, calibrationSetting);

            string measurementSetting = _tabSettings.MeasurementSettings.SerializeXml();
            config.setValueLong(MeasurementSettingConfigName, measurementSetting);
        }

        /// <summary>
        /// Stored as the text "True" or "False"; a missing or unparsable value reads as false.
        /// </summary>
        private bool MeasurementGuideVisible
        {
            get
            {
                bool visible = false;
                Boolean.TryParse(_config.getValue("ComplianceTestingShowMeasurementGuide", "False"), out visible);
                return visible;
            }
            set
            {
                _config.setValue("ComplianceTestingShowMeasurementGuide", Convert.ToString(value));
            }
        }

        /// <summary>
        /// Only stores the flag; the guide control's visibility is taken from it in
        /// InitializeControls on the next Activate.
        /// </summary>
        private void CloseButtonClicked(object sender, EventArgs e)
        {
            MeasurementGuideVisible = false;
        }

        /// <summary>
        /// From the settings or gas tab this selects the last tab, the gas tab. From the test tab
        /// it links to the next module the guide defines for this testing method.
        /// </summary>
        private void NextButtonClicked(object sender, EventArgs e)
        {
            if (_tabControl.ActiveTab == _tabSettings || _tabControl.ActiveTab == _tabGas)
            {
                _tabControl.PerformAction(UltraTabControlAction.ActivateLastTab);
            }
            else
            {
                ModulIndex nextModuleIndex = ComplianceTestDefinitions.GetNextModuleIndexForMeasurementGuide((ModulIndex)GetIndex(), (TestMethod)_config.ComplianceTestingMethod);
                OnLinkModul(nextModuleIndex);
            }
        }

        /// <summary>
        /// From the settings tab this links to the guide's previous module, from the gas tab it
        /// selects the last tab, and from the test tab the first tab.
        /// </summary>
        private void PreviousButtonClicked(object sender, EventArgs e)
        {
            if (_tabControl.ActiveTab == _tabSettings)
            {
                ModulIndex previousModuleIndex = ComplianceTestDefinitions.GetPreviousModuleIndexForMeasurementGuide((ModulIndex)GetIndex(), (TestMethod)_config.ComplianceTestingMethod);
                OnLinkModul(previousModuleIndex);
            }
            else if (_tabControl.ActiveTab == _tabGas)
            {
                _tabControl.PerformAction(UltraTabControlAction.ActivateLastTab);
            }
            else
            {
                _tabControl.PerformAction(UltraTabControlAction.ActivateFirstTab);
            }
        }
    }
}
