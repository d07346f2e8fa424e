/*
 * Tab page for editing the form data of one measurement. Init looks up the measurement's form,
 * creates one from DEFAULT_TEMPLATE and links it to the measurement when none with a template
 * exists, fills serial number and start time when empty, and shows the report template in a
 * FormEditControl. Edits set a dirty flag; leaving the tab calls SaveData, which writes only when
 * dirty. HeatingSystemName and the report buttons work only after Init has created their objects.
 */
using System;
using System.Resources;
using DalmeRex;
using SydaTia;
using BrateVan;
using Obbera.UI.Controls;

namespace Obbera.Modul.Measurement
{
    /// <summary>
    /// Data entry of a measurement: its form (Formular, created with the energy monitor's data sheet when missing)
    /// edited in a FormEditControl and written back when the tab is left. The report buttons are wired by ViewMeasurement.
    /// </summary>
    class TabPageDataEntry : TabPageView
    {
        /// <summary>
        /// Name of the template a new form is created from.
        /// </summary>
        private const string DEFAULT_TEMPLATE = "Datenblatt Energiemonitor";

        private Database m_database;
        private ResourceManager m_rm;
        private ProgramType m_programType;
        private string m_strMeasurementID;
        private string m_strSerialNumber;
        private DateTime m_timeStart;
        private string m_strFormularID;
        private FieldList m_fieldsData;
        private bool m_bDirty;

        private FormEditControl m_formEditControl;

        public TButtonX ButtonPDFReport { get; private set; }
        public TButtonX ButtonPreviewReport { get; private set; }
        public TButtonX ButtonPrintReport { get; private set; }

        public TabPageDataEntry(Database database, ResourceManager rm, ProgramType programType, string strMeasurementID,
            string strSerialNumber, DateTime timeStart)
        {
            m_database = database;
            m_rm = rm;
            m_programType = programType;
            m_strMeasurementID = strMeasurementID;
            m_strSerialNumber = strSerialNumber;
            m_timeStart = timeStart;
            Text = Localize.GetText(m_rm, "Tab.DataEntry.Text");
        }

        /// <summary>Name of the heating system, shown in the form when the form has none.</summary>
        public string HeatingSystemName
        {
            set
            {
                // Only an empty name is filled; m_fieldsData and m_formEditControl exist only
                // after Init, and assigning FieldsData again makes the control show the new value.
                if (m_fieldsData.GetField("HeatingSystemName").Length == 0)
                {
                    m_fieldsData.SetField("HeatingSystemName", value);
                    m_formEditControl.FieldsData = m_fieldsData;
                }
            }
        }

        public override void Init()
        {
            DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
            Formular formular = new Formular(m_database);
            m_strFormularID = measurement.GetFormularID(m_strMeasurementID);
            m_fieldsData = new FieldList();
            FieldList details = formular.GetFormularDetails(m_strFormularID, false, m_fieldsData);
            // m_fieldsData is replaced before the second read so it starts empty again.
            if (details == null || details.GetField("Template").Length == 0)
            {
                m_strFormularID = formular.Create(DEFAULT_TEMPLATE, m_strSerialNumber, m_timeStart);
                measurement.UpdateFormularID(m_strMeasurementID, m_strFormularID);
                m_fieldsData = new FieldList();
                details = formular.GetFormularDetails(m_strFormularID, false, m_fieldsData);
            }
            if (m_fieldsData.GetField("SerialNumber").Length == 0)
                m_fieldsData.SetField("SerialNumber", m_strSerialNumber);
            if (m_fieldsData.GetField("MeasurementStartTime").Length == 0)
                m_fieldsData.SetField("MeasurementStartTime", m_timeStart.ToString("G"));

            TReport report = new TReport(m_database);
            report.ReadTemplate(details.GetField("Template"), ReportType.EntryReport, m_programType);
            m_formEditControl = new FormEditControl(m_database);
            m_formEditControl.Report = report;
            m_formEditControl.FieldsData = m_fieldsData;
            // Every edit marks the page dirty and calls OnDataEntryChanged.
            m_formEditControl.Dirty += (sender, e) => { m_bDirty = true; OnDataEntryChanged(); };
            TabPage.Controls.Add(m_formEditControl);

            ButtonPDFReport = new TButtonX(m_rm, "PDF");
            ButtonPreviewReport = new TButtonX(m_rm, "Preview");
            ButtonPrintReport = new TButtonX(m_rm, "Print");
            TabPage.Controls.AddRange(new System.Windows.Forms.Control[] { ButtonPDFReport, ButtonPreviewReport, ButtonPrintReport });

            // Saves when this page is the one being left, not when it is entered.
            TabControl.SelectedTabChanged += (sender, e) => { if (e.PreviousSelectedTab == this) SaveData(); };
            TabPage.Resize += OnResizePage;
            // Called once directly to lay out the controls at the current page size.
            OnResizePage(this, EventArgs.Empty);
        }

        /// <summary>Writes the edited fields into the measurement's form.</summary>
        private void SaveData()
        {
            if (!m_bDirty)
                return;
            // The control copies its changed fields into m_fieldsData before the whole list is
            // written; the flag is cleared only after the write.
            m_formEditControl.SetChangedFieldsData(m_fieldsData);
            new Formular(m_database).WriteData(m_strFormularID, m_fieldsData);
            m_bDirty = false;
        }

        private void OnResizePage(object sender, EventArgs e)
        {
            // The form gets the page less 160 px of width and 20 px of height; the buttons stack
            // 10 px apart, 15 px to its right. E.g. an 800 px page puts the form at x 10 to 650
            // and the buttons at x 665.
            m_formEditControl.SetBounds(10, 10, TabPage.Width - 160, TabPage.Height - 20);
            ButtonPDFReport.Location = new System.Drawing.Point(m_formEditControl.Right + 15, 10);
            ButtonPreviewReport.Location = new System.Drawing.Point(ButtonPDFReport.Left, ButtonPDFReport.Bottom + 10);
            ButtonPrintReport.Location = new System.Drawing.Point(ButtonPDFReport.Left, ButtonPreviewReport.Bottom + 10);
        }
    }
}
