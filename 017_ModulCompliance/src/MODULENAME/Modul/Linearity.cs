/*
 * Builds and runs the linearity compliance-test module: a panel with a three-tab control (test,
 * settings, calibration gas) next to a previous/next guide control. The host calls ShowModul
 * first, which stores the global config. IsEnabled, the guide flag and the navigation handlers all
 * read that config later. Activate builds the controls and loads the settings, and Deactivate
 * tears them down again. Calibration and measurement settings are kept as XML strings in two long
 * config values: InitializeTestData reads them into one CalibrationTestData handed to the tabs,
 * and SaveSettings writes them back when the settings tab is left. A gas selected in the test tab
 * or the gas tab is mirrored into the other tab.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using Obbera.Modul;
using Obbera.UI.Errors;
using DalmeRex;
using Obbera.Modul.Compliance.TabPages;

namespace Obbera.Modul.Compliance
{
   /// <summary>
   /// Module plugged into the host through the Interface base class; it reports its header, state,
   /// status texts and module links through base-class calls such as OnModulHeader,
   /// OnModulStateChanged, OnStatusText and OnLinkModul.
   /// </summary>
   public class Linearity : Interface
   {
      // Config Names die DB Einträge für die Kalibrierung und Messung.
      private const string CalibrationSettingConfigName = "LinearityCalibrationSetting";
      /// <summary>
      /// Both names are the keys of the long config values that InitializeTestData reads and
      /// SaveSettings writes. Renaming either one means settings stored under the old key are no
      /// longer found, and the defaults apply instead.
      /// </summary>
      private const string MeasurementSettingConfigName = "LinearityMeasurementSetting";

      private ResourceManager _rm;
      private Panel _modulPanel;
      private Database _database;
      private UltraTabControl _tabControl;
      private TabPageCalibrationTest _tabTest;
      private TabPageCalibrationSettings _tabSettings;
      private TabPageCalibrationGas _tabGas;
      /// <summary>
      /// Global config received in ShowModul. IsEnabled, MeasurementGuideVisible and the guide
      /// navigation read it, so ShowModul must run before any of them.
      /// </summary>
      private Config _config;
      private TableLayoutPanel _tablePanel;
      private NextPreviousUserControl _nextPrevControl;
      // Überprüft die Schleifengefahr, wenn die Methode OnGasChanged von einem Gasgeneratortab aufgerufen wird.
      private bool _isInGasChangingEvent      = false;

      /// <summary>
      /// Modul für den Linearitätstest.
      /// </summary>
      public Linearity()
      {
         // Localized texts and the module bitmap come from the ModulCompliance resources embedded
         // in this assembly.
         _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
      }

      /// <summary>
      /// Methode, um Ansicht der Modul im Menü/Navigation zu überprüfen.
      /// </summary>
      /// <param name="programType">ProgramType</param>
      /// <param name="userRights">User's right</param>
      /// <param name="config">Global Config</param>
      /// <returns>Modul-Ansicht im Menü und Navigation</returns>
      public override bool ShowModul( ProgramType programType, UserRights userRights, Config config )
      {
         _config = config;
         // The config is stored even when the module is hidden, so later calls to IsEnabled still
         // work.
         return config.HasComplianceTest;
      }
      /// <summary>
      /// Methode, um die Kategorie der Modul zurückliefern
      /// </summary>
      /// <returns>Kategorie-Name</returns>
      public override string GetCategory()
      {
         return Localize.GetText(_rm, "Category.Compliance.Text");
      }
      /// <summary>
      /// Methode, um der Name der Modul zurückliefern
      /// </summary>
      /// <returns>Modul-Name</returns>
      public override string GetName()
      {
         return Localize.GetText(_rm, "Name.Linearity.Text");
      }
      /// <summary>
      /// Methode, die der Index der Modul zurückliefern.
      /// </summary>
      /// <returns>Modul Index</returns>
      public override int GetIndex()
      {
         return (int)ModulIndex.Linearity ;
      }
      /// <summary>
      /// Methode, um die Bild der Modul zurückliefern
      /// </summary>
      /// <returns>Bitmap der Modul</returns>
      public override Bitmap GetBitmap()
      {
         // The cast expects the resource to be stored as a Bitmap.
         return (Bitmap)_rm.GetObject("Linearity.Bitmap");
      }

      public override void SetActualComplianceTestingConfig()
      {
         // Notifies the host of the enabled state, re-evaluated from the currently configured test
         // method.
         OnModulStateChanged( IsEnabled() );
      }

      public override bool IsEnabled()
      {
         // Enabled only when a concrete test method is configured; Unknown disables the module.
         return ( _config.ComplianceTestingMethod != (uint)TestMethod.Unknown );
      }

      /// <summary>
      /// Methode, um die Modul zu aktivieren. Initialisiert alle Komponenten der Modul. 
      /// </summary>
      /// <param name="panel">Pannel der Modul</param>
      /// <param name="database">Datenbank</param>
      /// <returns>Aktivierungscode</returns>
      public override int Activate( Panel panel, Database database)
      {
         _database = database;
         // Layout is suspended while the child controls are built and resumed at the end, so the
         // panel lays itself out once.
         panel.SuspendLayout();
#region Initialisierung
         _modulPanel = panel;
         base.OnModulHeader(Localize.GetText(_rm, "Header.Linearity.Test"));
         _modulPanel.AutoSize     = true;
         _modulPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         InitializeControls(database);
         // Sizes the table panel to the current client area right away, because the Resize handler
         // only fires on later size changes.
         OnResize(this, null);
         _modulPanel.Resize += new EventHandler(OnResize);
#endregion Initialisierung
         panel.ResumeLayout();
         // Always reports success.
         return 0;
      }
      #region Initialisierung
      /// <summary>
      /// Hilfsmethode, die alle Kontrolle initialisiert.
      /// </summary>
      private void InitializeControls(Database database)
      {
         _tablePanel         = new TableLayoutPanel();
         _tablePanel.Dock    = System.Windows.Forms.DockStyle.Fill;
         // The panel stays hidden while it is filled and is shown only after all tabs have been
         // activated.
         _tablePanel.Hide();
         _tablePanel.Padding = new Padding(10);
         // Initialize the Table Panel
         _tablePanel.RowCount = 1;
         _tablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
         _tablePanel.ColumnCount = 2;
         // Column 0 takes the remaining width for the tab control; column 1 sizes itself to fit
         // the guide control.
         _tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
         _tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
         _modulPanel.Controls.Add(_tablePanel);

         // Prev-Next guide links  
         Config _config      = new Config(_database);
         // Builds the resource key from the name of the configured test method, for example
         // Radio.<member name>.Text; a value that is not a defined member puts its number into the
         // key. The method is read from a new Config on the module database.
         string _methodSring = string.Format("Radio.{0}.Text", (TestMethod)_config.ComplianceTestingMethod);
         _nextPrevControl    = new NextPreviousUserControl(_rm, _rm.GetString(_methodSring));
         _nextPrevControl.Dock = DockStyle.Right;
         // default
         _nextPrevControl.Visible = MeasurementGuideVisible;
         
         _nextPrevControl.NextButtonClicked     += NextButtonClicked;
         _nextPrevControl.PreviousButtonClicked += PreviousButtonClicked;
         _nextPrevControl.CloseButtonClicked    += CloseButtonClicked;
         
         _tablePanel.Controls.Add(_nextPrevControl, 1, 0);
         
         // Main Tab for setting and calibration
         _tabControl          = new UltraTabControl();
         _tabControl.Hide();
         _tabControl.Dock     = System.Windows.Forms.DockStyle.Fill;
         _tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
         _tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowJustified;
         // Leaving the settings tab runs SaveSettings through this handler.
         _tabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
         _tablePanel.Controls.Add(_tabControl, 0, 0);
         // The test tab receives the whole test data, the settings tab its measurement and
         // calibration parts, and the gas tab its calibration part.
         CalibrationTestData testData = InitializeTestData();

         _tabTest = new TabPageCalibrationTest(database, testData, _rm, 3046, true, string.Empty);
         // Manual input is switched off for the linearity test.
         _tabTest.HasManualInput = false;
         _tabTest.StatusText += (sender, e) => OnStatusText(sender, e);
         _tabSettings = new TabPageCalibrationSettings(database, testData.MeasurementSettings, testData.CalibrationSettings, _rm);
         _tabGas = new TabPageCalibrationGas(database, testData.CalibrationSettings, _rm);
         // This handler and the next one mirror a gas chosen in one tab into the other.
         _tabGas.CalibrationGasChanged += new EventHandler<CalibrationGasChangedEventArgs>(_tabGas_CalibrationGasChanged);
         _tabTest.CalibrationGasChanged += new EventHandler<CalibrationGasChangedEventArgs>(_tabTest_CalibrationGasChanged);
         _tabControl.Tabs.Add(_tabTest);
         _tabControl.Tabs.Add(_tabSettings);
         _tabControl.Tabs.Add(_tabGas);
         // Each tab is activated after it has been added to the tab control.
         _tabTest.Activate();
         _tabSettings.Activate();
         _tabGas.Activate();
         _tabControl.Show();
         _tablePanel.Show();
         if (MeasurementGuideVisible)
         {
            _tabControl.PerformAction(UltraTabControlAction.SelectPreviousVisibleTab);
         }
      }


      /// <summary>
      /// Initialize the data structure for the calibration data
      /// </summary>
      /// <returns></returns>
      private CalibrationTestData InitializeTestData()
      {
         Config config = new Config( _database );
         // An entry that is absent comes back as an empty string.
         string measurementConfigData = config.getValueLong(MeasurementSettingConfigName, string.Empty);
         string calibrationConfigData = config.getValueLong(CalibrationSettingConfigName, string.Empty);
         // Standardtest
         CalibrationTestData testData = new CalibrationTestData((TestMethod)_config.ComplianceTestingMethod,
            calibrationConfigData, measurementConfigData);
         // Uncheck the non used values in the calibration settings
         testData.CalibrationSettings.RelMaxSpanDriftAttribute.IsUsed = false;
         testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.IsUsed = false;
         testData.CalibrationSettings.IsVisibleSpanTest = true;
         // A minimum of zero allows ramp-up and rinse durations of zero.
         testData.MeasurementSettings.RampUpDurationAttribute.Min = 0;
         testData.MeasurementSettings.RinseDurationAttribute.Min = 0;
         // The Default values are set before the resets below, so they are already in place when
         // ResetToDefault runs.
         SetDefaultValues(testData);

         // Stored calibration settings are kept as loaded; defaults are applied only when they did
         // not come from the config.
         if (!testData.IsCalibrationSettingsFromConfig)
         {
            // Set the defaults
            testData.CalibrationSettings.ResetToDefault();
            // These values are assigned after the reset, so they override whatever the reset
            // produced.
            testData.CalibrationSettings.RelMaxSpanDriftAttribute.Value = 1f;
            testData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute.Value = 1f;
            testData.CalibrationSettings.IsSingleCycle = false;
         }

         if (!testData.IsMeasurementSettingsFromConfig)
         {
            testData.MeasurementSettings.ResetToDefault();
            // The explicit values replace the reset result. For example, RampUpRate ends up at 60
            // even though SetDefaultValues gave it a Default of 30.
            testData.MeasurementSettings.RampUpDurationAttribute.Value = 60;
            testData.MeasurementSettings.RinseDurationAttribute.Value = 60;
            testData.MeasurementSettings.TestDurationAttribute.Value = 60;
            testData.MeasurementSettings.RampUpRateAttribute.Value = 60;
            testData.MeasurementSettings.RinseRateAttribute.Value = 60;
            testData.MeasurementSettings.TestRateAttribute.Value = 60;
            testData.MeasurementSettings.NumberOfCycles = 1;
         }
         testData.CalibrationSettings.IsVisibleSpanTest = true;
         return testData;
      }

      /// <summary>
      /// Sets the Default of each measurement attribute, and turns on the four relative span limits
      /// with their Defaults. No attribute's Value is changed here.
      /// </summary>
      private static void SetDefaultValues( CalibrationTestData testData )
      {
         testData.MeasurementSettings.RampUpRateAttribute.Default = 30;
         testData.MeasurementSettings.TestRateAttribute.Default = 10;
         testData.MeasurementSettings.RinseRateAttribute.Default = 30;
         testData.MeasurementSettings.RampUpDurationAttribute.Default = 5;
         testData.MeasurementSettings.TestDurationAttribute.Default = 1;
         testData.MeasurementSettings.RinseDurationAttribute.Default = 3;
         testData.MeasurementSettings.NumberOfCyclesAttribute.Default = 1;
         //MD01S-1049 - Muss die Defaults setzen.
         testData.CalibrationSettings.RelMaxO2SpanAttribute.IsUsed  = true;
         testData.CalibrationSettings.RelMaxCoSpanAttribute.IsUsed  = true;
         testData.CalibrationSettings.RelMaxNoSpanAttribute.IsUsed  = true;
         testData.CalibrationSettings.RelMaxNo2SpanAttribute.IsUsed = true;

         testData.CalibrationSettings.RelMaxO2SpanAttribute.Default  = 2.5f;
         testData.CalibrationSettings.RelMaxCoSpanAttribute.Default  = 2.5f;
         testData.CalibrationSettings.RelMaxNoSpanAttribute.Default  = 2.5f;
         // NO2 gets a wider relative span default (3.0) than O2, CO and NO (2.5 each).
         testData.CalibrationSettings.RelMaxNo2SpanAttribute.Default = 3.0f;
      }
      #endregion Initialisierung

      #region Finalisierung
      /// <summary>
      /// Methode, um Modul zu deaktivieren.
      /// </summary>
      /// <returns>true</returns>
      public override bool Deactivate()
      {
         // A running measurement has to be stopped first. If the user declines, false is returned
         // and the module stays active.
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
            // Unsaved test results: Cancel vetoes the deactivation, No discards the results, and
            // Yes saves them through the test tab's save handler before continuing.
            switch (Error.showYesNoCancel(_rm, 31002))
            {
               case System.Windows.Forms.DialogResult.Cancel:
                  return false;
               case System.Windows.Forms.DialogResult.No:
                  break;
               case System.Windows.Forms.DialogResult.Yes:
                  _tabTest.OnSaveClicked(this, EventArgs.Empty);
                  break;
            }
         }
         // Unsubscribing with new delegate instances works because delegates compare as equal when
         // their target and method match.
         _tabGas.CalibrationGasChanged -= new EventHandler<CalibrationGasChangedEventArgs>(_tabGas_CalibrationGasChanged);
         _tabTest.CalibrationGasChanged -= new EventHandler<CalibrationGasChangedEventArgs>(_tabTest_CalibrationGasChanged);
         _nextPrevControl.NextButtonClicked     -= NextButtonClicked;
         _nextPrevControl.PreviousButtonClicked -= PreviousButtonClicked;
         _nextPrevControl.CloseButtonClicked    -= CloseButtonClicked;
         _tabTest.Deactivate();
         _tabSettings.Deactivate();
         _tabGas.Deactivate();
         // At last we save the setting in case we switch to another modul
         if( _tabControl.SelectedTab == _tabSettings )
         {
            // Needed because the tab-change handler saves only when another tab gets selected, and
            // leaving the module does not change the selected tab.
            SaveSettings();
         }
         _modulPanel.Resize -= new EventHandler(OnResize);
         // Removes every child control so the panel can host the next module.
         _modulPanel.Controls.Clear();
         return true;
      }
      #endregion Finalisierung

      /// <summary>
      /// Called every time the panel the modul works in is resized.
      /// </summary>
      /// <param name="sender">Panel</param>
      /// <param name="e">Parameters</param>
      private void OnResize(object sender, EventArgs e)
      {
         // The check covers the direct call from Activate and any resize that happens before the
         // controls exist.
         if (_tablePanel != null && _modulPanel != null)
         {
            _tablePanel.Size = _modulPanel.ClientSize;
         }
      }

      private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
      {
         // Settings are written only when the settings tab is left, not when it is entered.
         if (e.PreviousSelectedTab == _tabSettings)
         {
            SaveSettings();
         }
      }

      private void _tabTest_CalibrationGasChanged(object sender, CalibrationGasChangedEventArgs e)
      {
         // If selecting the gas in the other tab raises that tab's event back here, the flag drops
         // the re-entrant call. Without it, the two handlers would bounce the selection between
         // each other.
         if( !_isInGasChangingEvent )
         {
            _isInGasChangingEvent = true;
            _tabGas.SelectCalibrationGas(e.SelectedGas);
            _isInGasChangingEvent = false;
         }
      }

      private void _tabGas_CalibrationGasChanged(object sender, CalibrationGasChangedEventArgs e)
      {
         // Same guard as the test-tab handler, working in the opposite direction.
         if( !_isInGasChangingEvent )
         {
            _isInGasChangingEvent = true;
            _tabTest.SelectCalibrationGas(e.SelectedGas);
            _isInGasChangingEvent = false;
         }
      }

      /// <summary>
      /// Saves the calibration and measurement settings in the Database
      /// </summary>
      private void SaveSettings()
      {
         // Each part is serialized to XML and stored under its own key, where InitializeTestData
         // finds it on the next activation.
         string calibrationSettings = _tabSettings.CalibrationSettings.SerializeXml();
         Config config = new Config( _database );
         config.setValueLong(CalibrationSettingConfigName, calibrationSettings);
         string measurementSettings = _tabSettings.MeasurementSettings.SerializeXml();
         config.setValueLong(MeasurementSettingConfigName, measurementSettings);
      }

      private bool MeasurementGuideVisible
      {
         get
         {
            bool result = false;
            // A missing or unparsable value gives false, and the default string "False" also
            // parses to false.
            bool.TryParse( _config.getValue("ComplianceTestingShowMeasurementGuide", "False"), out result);
            return result;
         }
         set
         {
            // Convert.ToString on a bool writes "True" or "False", which the getter reads back
            // with bool.TryParse.
            _config.setValue("ComplianceTestingShowMeasurementGuide", Convert.ToString( value ));
         }
      }
      private void CloseButtonClicked( object sender, EventArgs e )
      {
         // Only the persisted flag changes here; InitializeControls reads it to set the guide's
         // visibility when the module is built.
         MeasurementGuideVisible = false;
      }

      private void NextButtonClicked( object sender, EventArgs e )
      {
         // Den nåchsten Tab selektieren
         if( _tabControl.ActiveTab == _tabSettings || _tabControl.ActiveTab == _tabGas )
         {
            _tabControl.PerformAction(UltraTabControlAction.SelectNextVisibleTab);
         }
         else
         {
            // Wechsel auf das nächste Modul
            ModulIndex modulIndex= ComplianceTestDefinitions.GetNextModuleIndexForMeasurementGuide( 
               ModulIndex.Linearity, 
               (TestMethod)_config.ComplianceTestingMethod );
            // Hands the target module index to the base class through OnLinkModul.
            OnLinkModul( modulIndex );
         }
      }
      private void PreviousButtonClicked( object sender, EventArgs e )
      {
         // Going back from the settings tab leaves for the previous module defined for the
         // configured test method. From the gas or test tab the guide steps back one visible tab.
         if( _tabControl.ActiveTab == _tabSettings )
         {
            // Wechsel auf das vorhergehende Modul
            ModulIndex modulIndex= ComplianceTestDefinitions.GetPreviousModuleIndexForMeasurementGuide( 
               ModulIndex.Linearity, 
               (TestMethod)_config.ComplianceTestingMethod );
            OnLinkModul( modulIndex );
         }
         else if( _tabControl.ActiveTab == _tabGas )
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
