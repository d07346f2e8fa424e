/*
 * Runs a source test measurement for the customer and system the host has selected. Activate stops
 * if either is missing. Otherwise it loads the measurement settings stored in the configuration,
 * creates the analyzer connection and builds a two-column layout. The layout holds a tab control
 * with measurement, online, settings and report pages, next to an optional measurement-guide
 * navigation control. A one-shot 100 ms timer starts the analyzer connection attempt only after
 * the UI is built. Deactivate may ask the user to stop a running measurement or save unsaved data,
 * and may refuse to close. It then stores the settings, disconnects the analyzer and disposes the
 * pages. The guide buttons move between pages or hand over to neighbouring modules through
 * OnLinkModul.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using SydaTia;
using DalmeRex;
using Obbera.UI.Errors;
using Infragistics.Win.UltraWinTabControl;


namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Modul Selektionsmessung gemäß TA-Luft & 17. BImSchV
    /// </summary>
    public class SourceTest : Interface
    {
        /// <summary>
        /// Configuration key under which the measurement settings are stored as XML between
        /// activations.
        /// </summary>
        private const string MeasurementSettingConfigName = "SourceTestMeasurementSetting";

        /// <summary>
        /// Resource Manager
        /// </summary>
        private ResourceManager _rm;
        /// <summary>
        /// Hauptmodul-Panel
        /// </summary>
        private Panel _modulPanel;
        /// <summary>
        /// DB Verbindung
        /// </summary>
        private DalmeRex.Database _database;
        /// <summary>
        /// Programm Typ
        /// </summary>
        private ProgramType _programType;
        /// <summary>
        /// Messdatenbankobjekt
        /// </summary>
        private MeasureData _measureData;
        /// <summary>
        /// Einstellungen
        /// </summary>
        private MeasurementSettings _measurementSettings;
        /// <summary>
        /// UltraTabControl
        /// </summary>
        private UltraTabControl _tabControl;
        /// <summary>
        /// TabSeite Messung
        /// </summary>
        private TabPageMeasurement _tabMeasurement;
        /// <summary>
        /// TabSeite Online
        /// </summary>
        private TabPageOnline _tabOnline;
        /// <summary>
        /// TabSeite Einstellungen
        /// </summary>
        private TabPageMeasurementSettings _tabSettings;
        /// <summary>
        /// TabSeite Bericht
        /// </summary>
        private TabPageReport _tabReport;
        /// <summary>
        /// Root layout: column 0 holds the tab control and column 1 holds the guide navigation
        /// control.
        /// </summary>
        TableLayoutPanel _tablePanel;
        private NextPreviousUserControl _nextPrevControl;
        /// <summary>
        /// Customer ID
        /// </summary>
        private String _strActualCustomerID;
        /// <summary>
        /// System ID
        /// </summary>
        private String _strActualSystemID;
        /// <summary>
        /// Geräteverbindung
        /// </summary>
        private AnalyzerConnector _analyzer;
        /// <summary>
        /// Timer für das Modul
        /// </summary>
        private System.Windows.Forms.Timer _timer;

        #region Constructor / Destructor
        /// <summary>
        /// Konstruktor
        /// </summary>
        public SourceTest()
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", this.GetType().Assembly);

            _strActualCustomerID = String.Empty;
            _strActualSystemID = String.Empty;
            _timer = new System.Windows.Forms.Timer();
            _timer.Enabled = false;
            // Disabled until Activate succeeds. The tick handler turns the timer off again, so
            // each activation makes a single delayed connection attempt.
            _timer.Interval = 100;
            _timer.Tick += new EventHandler(OnTimerTick);
        }
        #endregion

        #region Info Functions
        /// <summary>
        /// Funktion zum Abfragen, ob das Modul dem User angezeigt werden darf
        /// </summary>
        /// <param name="programType">Verbundene Programm</param>
        /// <param name="userRights">Rechte des Users</param>
        /// <param name="config">Konfigurations-Objekt</param>
        /// <returns>Modul anzeigen</returns>
        public override bool ShowModul(ProgramType programType, UserRights userRights, DalmeRex.Config config)
        {
            // Unlike the report module, there is no program-type restriction; the type is only
            // stored for the pages.
            _programType = programType;

            return (config.HasComplianceTest);
        }

        /// <summary>
        /// Rückgabe der Modulbezeichnung für die Modulliste
        /// </summary>
        /// <returns>Bezeichnung</returns>
        public override String GetCategory()
        {
            return SydaTia.Localize.GetText(_rm, "Category.Compliance.Text");
        }

        /// <summary>
        /// Rückgabe des Modulnamen für die Modulliste
        /// </summary>
        /// <returns>Name</returns>
        public override String GetName()
        {
            return SydaTia.Localize.GetText(_rm, "Name.SourceTest.Text");
        }

        /// <summary>
        /// Rückgabe der Modulbezeichnung für Hilfe
        /// </summary>
        /// <returns>Bezeichnung</returns>
        public override String GetCategoryHelp()
        {
            return SydaTia.Localize.GetText(_rm, "Category.Compliance.Text");
        }

        /// <summary>
        /// Rückgabe des Modulnamen für Hilfe
        /// </summary>
        /// <returns>Name</returns>
        public override String GetNameHelp()
        {
            return SydaTia.Localize.GetText(_rm, "Name.SourceTest.Help");
        }
        #endregion

        /// <summary>
        /// Rückgabe der Sortierungsnummer
        /// </summary>
        /// <returns>Sortierungsnummer</returns>
        public override int GetIndex()
        {
            return (int)ModulIndex.SourceTest;
        }

        #region Symbol

        /// <summary>
        /// Symbol aus den Ressourcen laden
        /// </summary>
        /// <returns>Symbol</returns>            
        public override Bitmap GetBitmap()
        {
            return ((Bitmap)(_rm.GetObject("SourceTest.Bitmap")));
        }
        #endregion

        #region Activate/Deactivate
        /// <summary>
        /// Funktion zum setzen der aktuellen Kunden-Id
        /// </summary>
        /// <param name="actualID">Aktuelle Id</param>
        /// <param name="actualName">Name des Datensatzes</param>
        public override void SetActualCustomer(String actualID, String actualName)
        {
            // Only the id is kept; the name is ignored. Activate refuses to build the UI while
            // this id is empty.
            _strActualCustomerID = actualID;
        }

        /// <summary>
        /// Funktion zum setzen der aktuellen Anlagen-Id
        /// </summary>
        /// <param name="actualID">Aktuelle Id</param>
        public override void SetActualSystem(String actualID)
        {
            _strActualSystemID = actualID;
        }

        /// <summary>
        /// Das Modul wird aktiviert
        /// </summary>
        /// <param name="panel">Panel</param>
        /// <param name="database">Datenbankobjekt</param>
        /// <returns>Fehlermeldung (siehe Modul.Base.Error)</returns>
        public override int Activate(Panel panel, DalmeRex.Database database)
        {
            _database = database;
            _measureData = new MeasureData();
            Config config = new Config(_database);
            // A null result is replaced by default settings, so the settings field is never null
            // after this point.
            _measurementSettings = MeasurementSettings.DeserializeXml(config.getValueLong(MeasurementSettingConfigName, String.Empty));
            if (_measurementSettings == null)
                _measurementSettings = new MeasurementSettings();

            panel.SuspendLayout();
            _modulPanel = panel;
            // Attached before the early return below, so the unsubscribe in Deactivate always has
            // a matching subscription.
            _modulPanel.Resize += new EventHandler(OnResize);

            OnModulHeader(SydaTia.Localize.GetText(_rm, "Header.SourceTest.Test"));

            // Without both customer and system ids, Activate shows an info message and returns 10.
            // In that case no controls, analyzer or timer are set up, and Deactivate's null checks
            // skip those parts.
            if (_strActualSystemID.Length == 0 || _strActualCustomerID.Length == 0)
            {
                panel.ResumeLayout();
                Error.showInfo(_rm, (int)ErrorMessages.NoUserselected);
                return (10);
            }

            // The configuration decides whether an emulator is used instead of a real device.
            _analyzer = new AnalyzerConnector(config.UseEmulatorComplianceTesting);

            InitializeControls();
            panel.ResumeLayout();
            _timer.Enabled = true;

            return (0);
        }

        private void InitializeControls()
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

            Config config = new Config(_database);

            // The guide's caption resource key is built from the enum name of the configured test
            // method, in the form "Radio.<MethodName>.Text".
            string texterId = "Radio." + ((TestMethod)config.ComplianceTestingMethod).ToString() + ".Text";
            _nextPrevControl = new NextPreviousUserControl(_rm, _rm.GetString(texterId));
            _nextPrevControl.Dock = DockStyle.Right;
            // Reads the guide setting from the configuration on each access.
            _nextPrevControl.Visible = MeasurementGuideVisible;
            _nextPrevControl.NextButtonClicked += NextButtonClicked;
            _nextPrevControl.PreviousButtonClicked += PreviousButtonClicked;
            _nextPrevControl.CloseButtonClicked += CloseButtonClicked;
            _tablePanel.Controls.Add(_nextPrevControl, 1, 0);

            _tabControl = new UltraTabControl();
            _tabControl.Hide();
            _tabControl.Dock = DockStyle.Fill;
            _tabControl.ViewStyle = ViewStyle.Office2007;
            _tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SizeToFit;
            _tablePanel.Controls.Add(_tabControl, 0, 0);

            // Messung
            _tabMeasurement = new TabPageMeasurement(_measureData, _measurementSettings, _database, _programType, _analyzer, _strActualCustomerID, _strActualSystemID);
            _tabControl.Tabs.Add(_tabMeasurement);
            _tabMeasurement.Init();

            // Online
            _tabOnline = new TabPageOnline(_measureData, _database, _programType);
            _tabControl.Tabs.Add(_tabOnline);
            // The online page starts hidden.
            _tabOnline.Visible = false;
            _tabOnline.Init();

            // Einstellungen
            _tabSettings = new TabPageMeasurementSettings(_measurementSettings, _database, _programType);
            _tabControl.Tabs.Add(_tabSettings);
            _tabSettings.Init();

            // Bericht
            _tabReport = new TabPageReport(_measureData, _database, _programType);
            _tabControl.Tabs.Add(_tabReport);
            _tabReport.Init();
            // Set after Init, so the report page offers only the combustion test report template.
            _tabReport.ReportTemplates = new int[] { (int)TemplateType.TestReportCombustion };

            OnResize(this, null);

            _tabControl.Show();
            _tablePanel.Show();

            // With the guide active, the first tab (the measurement page) is selected.
            if (MeasurementGuideVisible)
                _tabControl.PerformAction(UltraTabControlAction.SelectFirstTab);
        }

        /// <summary>
        /// Das Modul wird als deaktiviert
        /// </summary>
        /// <returns>erfolgreich deaktiviert</returns>
        public override bool Deactivate()
        {
            if (_tabMeasurement != null)
            {
                // Answering no to the stop question returns false and keeps the module active with
                // the measurement still running.
                if (_tabMeasurement.IsMeasurementActive == true)
                {
                    if (!Error.showQuestion(_rm, (int)ErrorMessages.StopMeasurement))
                        return false;

                    _tabMeasurement.StopMeasurement();
                }
                if (_tabMeasurement.IsMeasureDataUnsaved)
                {
                    // Yes saves and No discards, and both go on closing; Cancel aborts the
                    // deactivation.
                    switch (Error.showYesNoCancel(_rm, (int)ErrorMessages.MeasurementDataUnsaved))
                    {
                        case System.Windows.Forms.DialogResult.No:
                            break;
                        case System.Windows.Forms.DialogResult.Yes:
                            _tabMeasurement.SaveMeasurementData();
                            break;
                        case System.Windows.Forms.DialogResult.Cancel:
                            return false;
                    }
                }
            }

            // Settings are stored only when the pages were built, so a failed activation does not
            // write the defaults back.
            if (_tabSettings != null)
            {
                Config config = new Config(_database);
                config.setValueLong(MeasurementSettingConfigName, _measurementSettings.SerializeXml());
            }

            if (_analyzer != null)
            {
                // Disconnects the analyzer and clears the field, so a new one is created on the
                // next activation.
                _analyzer.Disconnect();
                _analyzer = null;
            }

            _modulPanel.Resize -= new EventHandler(OnResize);
            _modulPanel.Controls.Clear();

            if (_nextPrevControl != null)
            {
                _nextPrevControl.NextButtonClicked -= NextButtonClicked;
                _nextPrevControl.PreviousButtonClicked -= PreviousButtonClicked;
                _nextPrevControl.CloseButtonClicked -= CloseButtonClicked;
            }

            // Each member is checked for null because activation may have returned before building
            // any controls.
            if (_tabControl != null)
            {
                _tabControl.Dispose();
                _tabControl = null;
            }

            if (_tabSettings != null)
            {
                _tabSettings.Dispose();
                _tabSettings = null;
            }

            if (_tabMeasurement != null)
            {
                _tabMeasurement.Dispose();
                _tabMeasurement = null;
            }

            if (_tabOnline != null)
            {
                _tabOnline.Dispose();
                _tabOnline = null;
            }

            if (_tabReport != null)
            {
                _tabReport.Dispose();
                _tabReport = null;
            }

            // Releases the shared measurement data; Activate creates a new instance the next time.
            _measureData = null;

            return (true);
        }

        /// <summary>
        /// Resize des Fensters, um die Controls entsprechend auszurichten
        /// </summary>
        /// <param name="sender">Resize EventHandler</param>
        /// <param name="e">EventArgs</param>
        private void OnResize(Object sender, EventArgs e)
        {
            // Both fields are checked because a resize can come before activation has finished
            // building the controls.
            if (_tablePanel != null && _modulPanel != null)
                _tablePanel.Size = _modulPanel.ClientSize;
        }
        #endregion

        /// <summary>
        /// Timer Event für das Modul
        /// </summary>
        /// <param name="sender">Auslöser</param>
        /// <param name="e">Zusätzliche Informationen</param>
        private void OnTimerTick(Object sender, EventArgs e)
        {
            // Turned off first, which makes the timer one-shot: TryConnect runs once per
            // activation.
            _timer.Enabled = false;

            _analyzer.TryConnect();
        }

        /// <summary>
        /// Not cached: every get and set goes through the configuration, so the value persists
        /// across activations. A missing or unparseable value reads as false.
        /// </summary>
        private bool MeasurementGuideVisible
        {
            get
            {
                bool visible = false;
                Config config = new Config(_database);
                bool.TryParse(config.getValue("ComplianceTestingShowMeasurementGuide", "False"), out visible);
                return visible;
            }
            set
            {
                Config config = new Config(_database);
                config.setValue("ComplianceTestingShowMeasurementGuide", Convert.ToString(value));
            }
        }

        private void CloseButtonClicked(object sender, EventArgs e)
        {
            // Only the setting is written; InitializeControls reads it on the next activation to
            // decide whether the control is shown.
            MeasurementGuideVisible = false;
        }

        private void NextButtonClicked(object sender, EventArgs e)
        {
            // Within the module, Next steps to the following tab. On the measurement page, Next
            // instead asks ComplianceTestDefinitions for the next module of the configured test
            // method and links to it.
            if (_tabControl.ActiveTab != _tabMeasurement)
            {
                _tabControl.PerformAction(UltraTabControlAction.SelectNextTab);
            }
            else
            {
                Config config = new Config(_database);
                ModulIndex idx = ComplianceTestDefinitions.GetNextModuleIndexForMeasurementGuide(ModulIndex.SourceTest, (TestMethod)config.ComplianceTestingMethod);
                OnLinkModul(idx);
            }
        }

        private void PreviousButtonClicked(object sender, EventArgs e)
        {
            // From the settings page, Previous leaves for the module that comes before this one in
            // the guide for the configured method. From the measurement page it selects the first
            // tab. From any other page it steps back one tab.
            if (_tabControl.ActiveTab == _tabSettings)
            {
                Config config = new Config(_database);
                ModulIndex idx = ComplianceTestDefinitions.GetPreviousModuleIndexForMeasurementGuide(ModulIndex.SourceTest, (TestMethod)config.ComplianceTestingMethod);
                OnLinkModul(idx);
            }
            else if (_tabControl.ActiveTab != _tabMeasurement)
            {
                _tabControl.PerformAction(UltraTabControlAction.SelectPreviousTab);
            }
            else
            {
                _tabControl.PerformAction(UltraTabControlAction.SelectFirstTab);
            }
        }
    }
}
