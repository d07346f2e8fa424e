/*
 * Shows the report module for compliance tests, and only for the Obbera400 program type, as a tab
 * control with four pages: measurement selection, check selection, stability and repeatability
 * checks, and the report. The selection page drives the rest through its events. Choosing a
 * measurement loads its details from the database, fills the MeasureData instance that the
 * selection and report pages share, and passes the id on to the other pages. Each page's NextPage
 * event selects the following page. ShowModul has to run before Activate, because it stores the
 * program type and configuration that Activate hands to the pages.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using SydaTia;
using DalmeRex;
using Obbera.UI.Errors;
using Infragistics.Win.UltraWinTabControl;
using Obbera.Modul;

namespace Obbera.Modul.Compliance
{
	using Measurement = DalmeRex.Measurement;
    /// <summary>
    /// Modul Report der Prüfungen gem. TA-Luft & 17. BImSchV
    /// </summary>
    public class Report : Interface
    {
        /// <summary>
        /// Resource set shared with the SourceTest module; it supplies the texts and the module
        /// bitmap.
        /// </summary>
        private ResourceManager _rm;
        private Panel _modulPanel;
        private DalmeRex.Database _database;
        private Config _config;
        private ProgramType _programType;
        private MeasureData _measureData;
        private UltraTabControl _tabControl;
        private TabPageSelect _tabSelect;
        private TabPageSelectChecks _tabSelectChecks;
        private TabPageReport _tabReport;
        private String _strActualMeasurementID;
        private TabPageStabilityRepeatabilityChecks _tabSelectStabilityAndRepeatabilityChecks;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public Report()
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
            _strActualMeasurementID = String.Empty;
        }

        /// <summary>
        /// Funktion zum Abfragen, ob das Modul dem User angezeigt werden darf
        /// </summary>
        /// <param name="programType">Verbundene Programm</param>
        /// <param name="userRights">Rechte des Users</param>
        /// <param name="config">Konfigurations-Objekt</param>
        /// <returns>Modul anzeigen</returns>
        public override bool ShowModul(ProgramType programType, UserRights userRights, DalmeRex.Config config)
        {
            // Any other program type hides the module and leaves _programType and _config unset.
            if (programType != ProgramType.Obbera400)
                return false;

            _programType = programType;
            _config = config;

            return (config.HasComplianceTest);
        }

        #region Übersetzungsfunktionen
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
            return SydaTia.Localize.GetText(_rm, "Name.Report.Text");
        }
        #endregion

        /// <summary>
        /// Rückgabe der Sortierungsnummer
        /// </summary>
        /// <returns>Sortierungsnummer</returns>
        public override int GetIndex()
        {
            return (int)ModulIndex.Report;
        }
        #region Symbol

        /// <summary>
        /// Symbol aus den Ressourcen laden
        /// </summary>
        /// <returns>Symbol</returns>            
        public override Bitmap GetBitmap()
        {
            return ((Bitmap)(_rm.GetObject("Report.Bitmap")));
        }
        #endregion

        #region Activate/Deactivate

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

            panel.SuspendLayout();
            _modulPanel = panel;

            // Sets the module's header text.
            OnModulHeader(SydaTia.Localize.GetText(_rm, "Header.Report.Test"));

            _tabControl = new UltraTabControl();
            // Stays hidden while it is built inside the suspended layout, and is shown only after
            // ResumeLayout so the pages are not drawn half built.
            _tabControl.Hide();
            _tabControl.ViewStyle = ViewStyle.Office2007;
            _tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SizeToFit;
            _modulPanel.Controls.Add(_tabControl);

            _tabSelect = new TabPageSelect(_measureData, _database, _programType);
            _tabControl.Tabs.Add(_tabSelect);
            // These handlers read tab fields that are assigned further down in this method, so
            // they depend on those fields being set by the time the events fire.
            _tabSelect.NextPage += delegate(Object sender, EventArgs e)
            {
                _tabSelectChecks.Selected = true;
            };
            // Passes the template choice to the report page and lets the stability page adapt its
            // appearance to the same templates.
            _tabSelect.ReportTemplateChanged += delegate(Object sender, ReportTemplateEventArgs e)
            {
                _tabReport.ReportTemplates = e.ReportTemplates;
                _tabReport.EquipmentType = e.EquipmentType;
                _tabSelectStabilityAndRepeatabilityChecks.UpdateAppearance(e.ReportTemplates);
            };
            _tabSelect.MeasurementIDChanged += delegate(Object sender, MeasurementIDEventArgs e)
            {
                String measurementId = e.MeasurementID;

                // An empty or null id hides every page except the selection page and clears the
                // ids held by those pages.
                if (String.IsNullOrEmpty(measurementId))
                {
                    _tabSelectChecks.Visible = false;
                    _tabReport.Visible = false;
                    _tabSelectChecks.MeasurementId = String.Empty;
                    _tabReport.MeasurementID = String.Empty;
                    _tabSelectStabilityAndRepeatabilityChecks.Visible = false;
                }
                else
                {
                    Measurement measurement = new Measurement(_database);
                    _tabSelectChecks.Visible = true;
                    _tabReport.Visible = true;
                    FieldList fields = measurement.GetMeasurementDetails(measurementId, false, false);
                    // The Protocol field is parsed into the shared MeasureData, so the report page
                    // sees the new data through the same instance.
                    _measureData.FromXml(fields.GetField("Protocol"));
                    _tabSelectChecks.MeasurementId = measurementId;
                    _tabSelectStabilityAndRepeatabilityChecks.MeasurementId = measurementId;

                    int messtyp = 0;
                    // A missing or non-numeric Type leaves messtyp at 0.
                    Int32.TryParse(fields.GetField("Type"), out messtyp);
                    // The stability and repeatability page appears only for long-term compliance
                    // result measurements.
                    _tabSelectStabilityAndRepeatabilityChecks.Visible = messtyp == (int)MeasurementListType.ComplianceTestLongTermResult;

                    // The report page receives its id last, after the shared data and the other
                    // pages have been updated.
                    _tabReport.MeasurementID = measurementId;
                }
            };
            _tabSelect.Init();

            _tabSelectChecks = new TabPageSelectChecks(_database);
            _tabControl.Tabs.Add(_tabSelectChecks);
            // Hidden until a measurement is chosen, like the report page.
            _tabSelectChecks.Visible = false;
            _tabSelectChecks.NextPage += delegate(Object sender, EventArgs e)
            {
                _tabSelectStabilityAndRepeatabilityChecks.Selected = true;
            };
            _tabSelectChecks.Init();

            _tabSelectStabilityAndRepeatabilityChecks = new TabPageStabilityRepeatabilityChecks(_database);
            _tabControl.Tabs.Add(_tabSelectStabilityAndRepeatabilityChecks);
            _tabSelectStabilityAndRepeatabilityChecks.NextPage += delegate (Object sender, EventArgs e)
            {
                _tabReport.Selected = true;
            };
            _tabSelectStabilityAndRepeatabilityChecks.Init();

            _tabReport = new TabPageReport(_measureData, _database, _programType);
            _tabControl.Tabs.Add(_tabReport);
            _tabReport.Visible = false;
            _tabReport.Init();

            // Lays out the tab control once before the handler is attached, so it fits the panel
            // at its current size.
            OnResize(this, null);
            _modulPanel.Resize += new EventHandler(OnResize);

            panel.ResumeLayout();

            _tabControl.Show();

            String measurementGuideMeasurement = String.Empty;
            Config config = new Config(_database);
            bool measurementGuideVisible = false;
            // Any value that does not parse as a boolean counts as false, so the guide is off by
            // default.
            bool.TryParse(config.getValue("ComplianceTestingShowMeasurementGuide", "false"), out measurementGuideVisible);
            if (measurementGuideVisible)
                measurementGuideMeasurement = config.getValue("ComplianceTesting.SourcetestMeasurement", String.Empty);

            // An empty string is passed when the guide is off; otherwise the measurement
            // configured for the source test is preselected.
            _tabSelect.SelectDefaultMeasurement(measurementGuideMeasurement);

            return 0;
        }

        /// <summary>
        /// Das Modul wird als deaktiviert
        /// </summary>
        /// <returns>erfolgreich deaktiviert</returns>
        public override bool Deactivate()
        {
            // A new delegate can unsubscribe the earlier one because delegates compare equal when
            // they have the same target and method.
            _modulPanel.Resize -= new EventHandler(OnResize);
            _modulPanel.Controls.Clear();

            // The tab control is disposed after it has been removed from the panel, and the field
            // is set to null so the module can be activated again.
            _tabControl.Dispose();
            _tabControl = null;

            return (true);
        }

        /// <summary>
        /// Resize des Fensters, um die Controls entsprechend auszurichten
        /// </summary>
        /// <param name="sender">Resize EventHandler</param>
        /// <param name="e">EventArgs</param>
        private void OnResize(Object sender, EventArgs e)
        {
            // Keeps a 10-pixel margin. For an 800×600 panel the control gets width 776 and height
            // 600 − 10 − 10 = 580.
            _tabControl.Left = 10;
            _tabControl.Top = 10;
            _tabControl.Width = _modulPanel.Width - 24;
            _tabControl.Height = _modulPanel.Height - _tabControl.Top - 10;
        }
        #endregion
    }
}
