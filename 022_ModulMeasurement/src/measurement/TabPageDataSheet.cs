/*
 * Shows a heating system's data sheet as an editable, paged report form, with buttons for paging,
 * zoom, PDF export, printing and saving. Init builds the controls and then calls SetFormular.
 * SetFormular loads the localized template into a TReport, hands it to the FormEditControl and
 * fills it with the system's stored fields. The report object is shared: the paging and zoom
 * handlers change its ActualPage and Zoom and then repaint the edit control, and PDF export and
 * printing first copy the edited fields into it. The Save button's Enabled state doubles as the
 * unsaved-changes flag, which the tab-change handler reads before offering to save.
 */
using System;
using System.Drawing;
using Obbera.Modul;
using DalmeRex;
using Obbera.UI.Errors;
using Infragistics.Win;
using Appearance = Infragistics.Win.Appearance;
using Infragistics.Win.UltraWinTabControl;
using Obbera.UI.Controls;
using System.Resources;
using BrateVan;
using System.IO;
using SydaTia;
using System.Windows.Forms;

namespace Obbera.Modul.Measurement
{
	using HeatingSystem = DalmeRex.HeatingSystem;
    /// <summary>
    /// The constructor only sets the tab text and icon; every control, the report and every event
    /// hookup are created in Init, so the handlers depend on Init having run.
    /// </summary>
    class TabPageDataSheet : TabPageView
    {
        private Database m_database;
        private ResourceManager m_rm;
        private ProgramType m_programType;
        /// <summary>
        /// Identifies the heating system whose data sheet is loaded and saved; when it is empty,
        /// SetFormular leaves the form blank.
        /// </summary>
        private string m_strSystemID;
        /// <summary>
        /// Created in SetFormular and given to m_formEditControl, which draws it; the paging and
        /// zoom handlers change its ActualPage and Zoom directly.
        /// </summary>
        private TReport m_report;
        private FormEditControl m_formEditControl;
        private TButtonX m_buttonPreviousPage;
        private TButtonX m_buttonNextPage;
        private TButtonX m_buttonZoomIn;
        private TButtonX m_buttonZoomOut;
        private TButtonX m_buttonSavePDF;
        private TButtonX m_buttonPrint;
        /// <summary>
        /// Its Enabled state serves as the unsaved-changes flag: OnDirty sets it, SetFormular and
        /// OnButtonSave clear it, and OnSelectedTabChanged reads it.
        /// </summary>
        private TButtonX m_buttonSave;
        /// <summary>
        /// Shows the hints for the field being edited, as built by OnEntryFieldChanged.
        /// </summary>
        private TInfoBox m_infoBoxField;

        public TabPageDataSheet(Database database, ResourceManager rm, string strSystemID, ProgramType programType)
        {
            m_database = database;
            m_rm = rm;
            m_strSystemID = strSystemID;
            m_programType = programType;

            this.Text = Localize.GetText(m_rm, "Tab.DataSheet.Text");

            // The colour of the pixel at (0,0) is taken as the background and made transparent, so
            // the tab icon shows without its box.
            Bitmap bmp = (Bitmap)rm.GetObject("DataSheet.Bitmap16");
            bmp.MakeTransparent(bmp.GetPixel(0, 0));
            Appearance app = new Appearance();
            app.Image = bmp;
            this.Appearance = app;
        }

        // ***********************************************************************
        // Public methods
        // ***********************************************************************

        public override void Init()
        {
            // Create buttons
            this.m_buttonNextPage = new TButtonX(m_rm, "NextPage");
            this.m_buttonNextPage.Click += new EventHandler(OnNextPage);
            this.TabPage.Controls.Add(this.m_buttonNextPage);

            this.m_buttonPreviousPage = new TButtonX(m_rm, "PreviousPage");
            this.m_buttonPreviousPage.Click += new EventHandler(OnPreviousPage);
            // Starts disabled; SetFormular sets both paging buttons again once the report's page
            // count is known.
            this.m_buttonPreviousPage.Enabled = false;
            this.TabPage.Controls.Add(this.m_buttonPreviousPage);

            this.m_buttonZoomIn = new TButtonX(m_rm, "ZoomIn");
            this.m_buttonZoomIn.Click += new EventHandler(OnZoomIn);
            this.TabPage.Controls.Add(this.m_buttonZoomIn);

            this.m_buttonZoomOut = new TButtonX(m_rm, "ZoomOut");
            this.m_buttonZoomOut.Click += new EventHandler(OnZoomOut);
            this.TabPage.Controls.Add(this.m_buttonZoomOut);

            this.m_buttonSavePDF = new TButtonX(m_rm, "PDF");
            this.m_buttonSavePDF.Click += new EventHandler(OnSavePDF);
            this.TabPage.Controls.Add(this.m_buttonSavePDF);

            this.m_buttonPrint = new TButtonX(m_rm, "Print");
            this.m_buttonPrint.Click += new EventHandler(OnPrint);
            this.TabPage.Controls.Add(this.m_buttonPrint);

            this.m_buttonSave = new TButtonX(m_rm, "Save");
            this.m_buttonSave.Click += new EventHandler(OnButtonSave);
            this.TabPage.Controls.Add(this.m_buttonSave);

            // info box
            m_infoBoxField = new TInfoBox();
            this.TabPage.Controls.Add(m_infoBoxField);

            // Create formular edit control
            this.m_formEditControl = new FormEditControl(m_database);
            // Focus moving to another field updates the info box, and any edit raises Dirty, which
            // enables Save.
            this.m_formEditControl.EntryFieldChanged += new EntryFieldChangedEventHandler(OnEntryFieldChanged);
            this.m_formEditControl.Dirty += new EventHandler(OnDirty);
            this.TabPage.Controls.Add(this.m_formEditControl);

            // Lade alle Seiten
            SetFormular();

            // Event: SelectedTabChanged
            this.TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);

            // Event: Resize
            this.TabPage.Resize += new EventHandler(OnResizePage);
            // Called once directly because the Resize handler fires only on later size changes,
            // and the controls need their first layout now.
            OnResizePage(this, EventArgs.Empty);

            // Leaves the tab with no pending changes once the whole setup above has run.
            this.m_buttonSave.Enabled = false;
        }

        // ***********************************************************************
        // Private methods
        // ***********************************************************************

        /// <summary>
        /// Die Grösse der Controls wird an die Grösse der TabPage angepasst
        /// </summary>
        private void OnResizePage(Object sender, EventArgs e)
        {
            m_formEditControl.Left = 10;
            m_formEditControl.Top = 10;
            // The edit control fills the page except for a right-hand button column: 10 px left
            // margin, 15 px gap, the button width and 19 px right margin. For example, an 800 px
            // page with 100 px buttons gives a 656 px wide control and puts the buttons at x =
            // 681.
            m_formEditControl.Width = TabPage.Width - 44 - m_buttonNextPage.Width;
            m_formEditControl.Height = TabPage.Height - 20;

            // Paging and zoom buttons stack downward from the top, 15 px apart, with a 30 px gap
            // between the two pairs.
            m_buttonNextPage.Top = 10;
            m_buttonNextPage.Left = m_formEditControl.Right + 15;
            m_buttonPreviousPage.Top = m_buttonNextPage.Bottom + 15;
            m_buttonPreviousPage.Left = m_buttonNextPage.Left;
            m_buttonZoomIn.Top = m_buttonPreviousPage.Bottom + 30;
            m_buttonZoomIn.Left = m_buttonNextPage.Left;
            m_buttonZoomOut.Top = m_buttonZoomIn.Bottom + 15;
            m_buttonZoomOut.Left = m_buttonNextPage.Left;

            // Save, Print and PDF stack upward from the bottom edge of the edit control, so they
            // stay at the bottom when the page is resized.
            m_buttonSave.Top = m_formEditControl.Bottom - m_buttonSave.Height;
            m_buttonSave.Left = m_buttonNextPage.Left;

            m_buttonPrint.Top = m_buttonSave.Top - m_buttonPrint.Height - 15;
            m_buttonPrint.Left = m_buttonNextPage.Left;
            m_buttonSavePDF.Top = m_buttonPrint.Top - m_buttonSavePDF.Height - 15;
            m_buttonSavePDF.Left = m_buttonNextPage.Left;

            // The info box goes 30 px below the zoom buttons and takes their width; its height is
            // left unchanged.
            m_infoBoxField.Left = m_buttonNextPage.Left;
            m_infoBoxField.Width = m_buttonZoomOut.Width;
            m_infoBoxField.Top = m_buttonZoomOut.Bottom + 30;

        }



        /// <summary>
        /// lade die Auswertung
        /// </summary>
        private void SetFormular()
        {
            // Formular laden
            this.m_report = new TReport(m_database);

            // The template name carries the current locale's LCID padded to six digits. For
            // example, LCID 1031 gives D0010311000.xml in the database directory. If no such
            // localized file exists, the neutral D0000001000.xml is used.
            string strTemplatePath = m_database.Directory + Path.DirectorySeparatorChar + "D" + Localize.Location.LCID.ToString().PadLeft(6, '0') + "1000.xml";
            if (!File.Exists(strTemplatePath))
            {
                strTemplatePath = m_database.Directory + Path.DirectorySeparatorChar + "D0000001000.xml";
            }
            m_report.ReadTemplate(strTemplatePath, ReportType.Inspection, m_programType);

            Config config = new Config(m_database);
            // Restores the zoom that the zoom handlers last stored, or 100 when no value is
            // stored.
            m_report.Zoom = Convert.ToInt32(config.getValue("DataSheetSystem.Zoom", "100"));

            m_formEditControl.Report = this.m_report;

            FieldList fields = new FieldList();

            // With no system ID, the empty field list is passed on, so the form shows blank.
            if (m_strSystemID.Length > 0)
            {
                HeatingSystem system = new HeatingSystem(m_database);
                system.GetDataSheet(m_strSystemID, fields);
            }
            this.m_formEditControl.FieldsData = fields;

            // page
            this.m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;
            this.m_buttonPreviousPage.Enabled = false;

            this.m_buttonSave.Enabled = false;
        }


        private void OnZoomIn(Object sender, EventArgs e)
        {
            // Each step multiplies by 1.1 and truncates, so 100 becomes 110 and then 121; the
            // result is capped at 500.
            int zoom = (int)(1.1 * m_report.Zoom);
            if (zoom > 500)
            {
                zoom = 500;
            }
            m_report.Zoom = zoom;
            m_formEditControl.Invalidate();

            // save zoom value
            Config config = new Config(m_database);
            // Stored under the same key that SetFormular reads, so the next load opens at this
            // zoom.
            config.setValue("DataSheetSystem.Zoom", zoom.ToString());
        }


        private void OnZoomOut(Object sender, EventArgs e)
        {
            // Divides by 1.1 and truncates, so 100 becomes 90; any result below 20 is raised to
            // 20.
            int zoom = (int)(m_report.Zoom / 1.1);
            if (zoom < 20)
            {
                zoom = 20;
            }

            m_report.Zoom = zoom;
            m_formEditControl.Invalidate();

            // save zoom value
            Config config = new Config(m_database);
            config.setValue("DataSheetSystem.Zoom", zoom.ToString());
        }


        private void OnNextPage(Object sender, EventArgs e)
        {
            // There is no bound check here; the buttons' Enabled states, recomputed after every
            // step, keep ActualPage between 1 and Pages.
            m_report.ActualPage += 1;
            this.m_buttonPreviousPage.Enabled = m_report.ActualPage > 1;
            this.m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;
            this.m_formEditControl.FindTopLeftField();
            this.m_formEditControl.Invalidate();
        }


        private void OnPreviousPage(Object sender, EventArgs e)
        {
            m_report.ActualPage -= 1;
            this.m_buttonPreviousPage.Enabled = m_report.ActualPage > 1;
            this.m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;
            this.m_formEditControl.FindTopLeftField();
            this.m_formEditControl.Invalidate();
        }


        /// <summary>
        /// Speichere die Auswertung im PDF-Format
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSavePDF(Object sender, EventArgs e)
        {
            // Zeigt ein neues SaveFileDialog, open und save
            SaveFileDialog dlgSave = new SaveFileDialog();
            dlgSave.AddExtension = true;
            dlgSave.CheckPathExists = true;
            dlgSave.ValidateNames = true;
            dlgSave.Filter = Localize.GetText(m_rm, "PDFFile") + " (*.pdf) | *.pdf";
            DialogResult result = dlgSave.ShowDialog();

            // Cancelling the dialog writes nothing.
            if (result != DialogResult.OK)
            {
                return;
            }

            FieldList[] fields = new FieldList[1];
            fields[0] = new FieldList();

            // The edited form values are copied into the report before writing, so the PDF shows
            // the current, possibly unsaved, entries; the separate one-element array holds only an
            // empty field list.
            m_report.FieldsFormular = this.m_formEditControl.FieldsData;
            PDFWriter writer = new PDFWriter(m_report);
            writer.SavePDF(fields, null, dlgSave.FileName);
        }

        /// <summary>
        /// Drucke die Auswertung
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPrint(Object sender, EventArgs e)
        {
            FieldList[] fields = new FieldList[1];
            fields[0] = new FieldList();

            // As in OnSavePDF, the current edits are copied into the report first, so unsaved
            // values are printed too.
            m_report.FieldsFormular = this.m_formEditControl.FieldsData;
            m_report.Print(fields, null, true);
        }


        private void OnSelectedTabChanged(Object sender, SelectedTabChangedEventArgs e)
        {
            // Leaving this tab with unsaved changes asks question 18047. On confirmation the
            // normal save runs, which can still stop at its own checks. Declining keeps the edits
            // in the control without storing them.
            if (e.PreviousSelectedTab == this && this.m_buttonSave.Enabled)
            {
                if (Error.showQuestion(m_rm, 18047))
                {
                    this.OnButtonSave(this, EventArgs.Empty);
                }
            }

            // Entering this tab gives keyboard focus to the form.
            if (e.Tab == this)
            {
                this.m_formEditControl.Focus();
            }
        }


        private void OnDirty(Object sender, EventArgs e)
        {
            this.m_buttonSave.Enabled = true;
        }


        /// <summary>
        /// Builds the hint for the focused field: a mandatory note, then a Min line and a Max line
        /// for each bound that is not NaN, each on its own line. For example, a required field with
        /// min 0 and max 100 gives three lines. A field with no rule at all gets a generic prompt.
        /// </summary>
        private void OnEntryFieldChanged(Object sender, EntryFieldChangedEventArgs e)
        {
            string strInfoText = string.Empty;
            if (e.Required)
            {
                strInfoText = Localize.GetText(m_rm, "Label.MandatoryField.Text");
            }

            if (!float.IsNaN(e.MinValue))
            {
                if (strInfoText.Length > 0) strInfoText += Environment.NewLine;
                strInfoText += Localize.GetText(m_rm, "Label.Min.Text") + ": " + e.MinValue.ToString();
            }

            if (!float.IsNaN(e.MaxValue))
            {
                if (strInfoText.Length > 0) strInfoText += Environment.NewLine;
                strInfoText += Localize.GetText(m_rm, "Label.Max.Text") + ": " + e.MaxValue.ToString();
            }

            if (strInfoText.Length == 0)
            {
                strInfoText = Localize.GetText(m_rm, "Label.EnterValue.Text");
            }

            m_infoBoxField.Text = strInfoText;
        }

        /// <summary>
        /// Stores the edited fields for m_strSystemID. Missing required values and out-of-limit
        /// values each ask the user, and declining either question aborts without saving.
        /// </summary>
        private void OnButtonSave(Object sender, EventArgs e)
        {
            bool allFieldRequired = true;
            bool bCheckValue = this.m_formEditControl.CheckRequired();
            if (!bCheckValue)
            {
                if (!Error.showQuestion(m_rm, 18060))
                {
                    return;
                }
                // Saving with missing required fields is allowed, but it is recorded as
                // AllRequiredFields = 0.
                allFieldRequired = false;
            }

            // Limit violations are only confirmed by the user; they are not recorded in the saved
            // data.
            bCheckValue = this.m_formEditControl.CheckLimits();
            if (!bCheckValue)
            {
                if (!Error.showQuestion(m_rm, 18061))
                {
                    return;
                }
            }

            FieldList fields = this.m_formEditControl.FieldsData;
            // The flag is written into the field list itself, so it is stored together with the
            // data sheet.
            fields.SetField("AllRequiredFields", allFieldRequired ? "1" : "0");
            HeatingSystem system = new HeatingSystem(m_database);
            system.SetDataSheet(m_strSystemID, fields);

            // The unsaved-changes flag is cleared only after SetDataSheet has returned.
            this.m_buttonSave.Enabled = false;
        }
    }
}
