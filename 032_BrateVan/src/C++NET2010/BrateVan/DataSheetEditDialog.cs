/*
 * Editor window for the data sheet of one heating system. The constructor loads the system's
 * values with HeatingSystem.GetDataSheet and reads a locale-specific data sheet template into a
 * TReport. It then hands both to a FormEditControl for on-screen editing. The right-hand button
 * column pages and zooms that shared TReport, and prints it or writes it as PDF; before printing
 * or saving, the control's current FieldsData is copied into the report. Save and Exit checks
 * required fields and limits, asks before saving anyway, and writes the values back with
 * SetDataSheet. Window bounds and zoom are stored in Config, so the next dialog opens the same
 * way.
 */
using System;
using System.IO;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Infragistics.Win.UltraWinToolbars;

using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace BrateVan
{

    /* Dialog window for editing DataSheet */
    public class DataSheetEditDialog : Form
    {
        private Database m_database;
        private ResourceManager m_rm;

        /// <summary>
        /// Identifies the system whose data sheet is read in the constructor and written back in
        /// OnButtonOK.
        /// </summary>
        private String m_strSystemID;

        private FormEditControl m_formEditControl;

        private TButtonX m_buttonNextPage;
        private TButtonX m_buttonPreviousPage;
        private TButtonX m_buttonZoomIn;
        private TButtonX m_buttonZoomOut;
        private TButtonX m_buttonSavePDF;
        private TButtonX m_buttonPrint;

        private TButtonX m_buttonOK;
        private TButtonX m_buttonCancel;

        private TInfoBox m_infoBox;

        /// <summary>
        /// The same object is assigned to m_formEditControl.Report, so changing ActualPage or Zoom
        /// here changes what the control draws after Invalidate.
        /// </summary>
        private TReport m_report;                   // the report, if empty no report



        /*
         *  constructor
         */

        public DataSheetEditDialog(Database database, String strSystemID, ProgramType programType)
        {
            m_database = database;
            m_strSystemID = strSystemID;

            m_rm = new ResourceManager("BrateVan.BrateVan", this.GetType().Assembly);

            this.SuspendLayout();

            this.ShowInTaskbar = false;
            this.Icon = (Icon)m_rm.GetObject("ObberaIcon");
            this.Text = Localize.GetText(m_rm, "Header.FormularEditor.Text");
            this.BackColor = UIDefaults.BackColor;

            Config config = new Config(m_database);

            this.StartPosition = FormStartPosition.Manual;
            // Restores the bounds that OnClosing saved in Config when the previous instance
            // closed.
            this.Bounds = config.FormEditBounds;

            // the form edit control
            m_formEditControl = new FormEditControl(m_database);
            this.Controls.Add(m_formEditControl);

            // Next Page Button
            m_buttonNextPage = new TButtonX(m_rm, "NextPage");
            m_buttonNextPage.Click += new EventHandler(OnNextPage);
            this.Controls.Add(m_buttonNextPage);

            // Previous Page Button
            m_buttonPreviousPage = new TButtonX(m_rm, "PreviousPage");
            m_buttonPreviousPage.Click += new EventHandler(OnPreviousPage);
            // The report starts on its first page, so going back is disabled until OnNextPage
            // runs.
            m_buttonPreviousPage.Enabled = false;
            this.Controls.Add(m_buttonPreviousPage);

            // Zoom In Button
            m_buttonZoomIn = new TButtonX(m_rm, "ZoomIn");
            m_buttonZoomIn.Click += new EventHandler(OnZoomIn);
            this.Controls.Add(m_buttonZoomIn);

            // Zoom Out Button
            m_buttonZoomOut = new TButtonX(m_rm, "ZoomOut");
            m_buttonZoomOut.Click += new EventHandler(OnZoomOut);
            this.Controls.Add(m_buttonZoomOut);

            // PDF Button
            m_buttonSavePDF = new TButtonX(m_rm, "PDF");
            m_buttonSavePDF.Click += new EventHandler(OnSavePDF);
            this.Controls.Add(m_buttonSavePDF);

            // Print Button
            m_buttonPrint = new TButtonX(m_rm, "Print");
            m_buttonPrint.Click += new EventHandler(OnPrint);
            this.Controls.Add(m_buttonPrint);

            // Information Box
            m_infoBox = new TInfoBox();
            this.Controls.Add(m_infoBox);

            // Ok Button
            m_buttonOK = new TButtonX(m_rm, "SaveExit");
            m_buttonOK.Click += new EventHandler(OnButtonOK);
            this.Controls.Add(m_buttonOK);

            // Cancel Button
            m_buttonCancel = new TButtonX(m_rm, "Cancel");
            m_buttonCancel.Click += new EventHandler(OnButtonCancel);
            this.Controls.Add(m_buttonCancel);

            this.AcceptButton = m_buttonOK;                                                    // default button for Enter
            this.CancelButton = m_buttonCancel;                                                // default button for Esc

            // Resize is subscribed only after Bounds has been set, so the resize caused by that
            // assignment is missed; for this reason the constructor calls OnResize once directly
            // to lay out the controls.
            this.Resize += new EventHandler(OnResize);
            // Closing fires on every way out (Save, Cancel, Esc or the title bar), so the window
            // bounds are saved each time.
            this.Closing += new CancelEventHandler(OnClosing);

            // set control's dimensions
            OnResize(this, EventArgs.Empty);



            // Filled in place by GetDataSheet and later handed to the edit control as its field
            // data.
            FieldList fieldList = new FieldList();

            HeatingSystem system = new HeatingSystem(m_database);
            system.GetDataSheet(m_strSystemID, fieldList);

            m_report = new TReport(m_database);
            // The file name is "D", the locale LCID padded to six digits, then "1000.xml"; for
            // example, LCID 1031 gives D0010311000.xml in the database directory.
            String sFile = m_database.Directory + System.IO.Path.DirectorySeparatorChar + "D" + Localize.Location.LCID.ToString().PadLeft(6, '0') + "1000.xml";
            // When no template exists for the current locale, the generic D0000001000.xml is used.
            if (!File.Exists(sFile))
                sFile = System.IO.Path.Combine(m_database.Directory, "D0000001000.xml");
            m_report.ReadTemplate(sFile, ReportType.DataSheet, programType);
            // The last zoom saved by OnZoomIn or OnZoomOut is reused, with 100 as the default when
            // nothing is stored.
            m_report.Zoom = Convert.ToInt32(config.getValue("DataSheetEditDialog.Zoom", "100"));

            m_formEditControl.Report = m_report;
            m_formEditControl.EntryFieldChanged += new EntryFieldChangedEventHandler(OnEntryFieldChanged);
            m_formEditControl.ChartNeeded += new TChartEventHandler(OnChartNeeded);
            m_formEditControl.FieldsData = fieldList;

            // With a single page, both paging buttons stay disabled.
            if (m_report.Pages == 1)
                m_buttonNextPage.Enabled = false;

            this.ResumeLayout();

            return;
        }


        /* 
         * move controls while resizing window 
         */

        private void OnResize(object sender, EventArgs e)
        {
            // NextPage Button
            m_buttonNextPage.Top = 10;
            // The whole right column is anchored 10 pixels from the client's right edge; every
            // other button copies NextPage.Left.
            m_buttonNextPage.Left = this.ClientRectangle.Width - m_buttonNextPage.Width - 10;

            // next button to previous button
            m_buttonPreviousPage.Top = m_buttonNextPage.Bottom + 15;
            m_buttonPreviousPage.Left = m_buttonNextPage.Left;

            // next button to zoom in button
            m_buttonZoomIn.Top = m_buttonPreviousPage.Bottom + 30;
            m_buttonZoomIn.Left = m_buttonNextPage.Left;

            // next button to zoom out button
            m_buttonZoomOut.Top = m_buttonZoomIn.Bottom + 15;
            m_buttonZoomOut.Left = m_buttonNextPage.Left;

            // next button to PDF button
            m_buttonSavePDF.Top = m_buttonZoomOut.Bottom + 30;
            m_buttonSavePDF.Left = m_buttonNextPage.Left;

            // next button to print button
            m_buttonPrint.Top = m_buttonSavePDF.Bottom + 15;
            m_buttonPrint.Left = m_buttonNextPage.Left;

            // ok button 
            m_buttonOK.Top = this.ClientRectangle.Height - 2 * m_buttonOK.Height - 30;
            // With client height H and button height h, OK's top is H - 2h - 30 and Cancel's top
            // is H - h - 15. If both buttons share that height, Cancel ends 15 pixels above the
            // bottom edge.
            m_buttonOK.Left = m_buttonNextPage.Left;

            // cancel button 
            m_buttonCancel.Top = m_buttonOK.Bottom + 15;
            m_buttonCancel.Left = m_buttonNextPage.Left;

            // info box 
            m_infoBox.Left = m_buttonNextPage.Left;
            m_infoBox.Width = m_buttonPrint.Width;
            m_infoBox.Top = m_buttonPrint.Bottom + 30;
            // The info box fills the gap between Print and Cancel, less a 30-pixel margin on each
            // side, and is never taller than 100 pixels.
            int heigthMax = m_buttonCancel.Top - m_buttonPrint.Bottom - 60;
            if (heigthMax > 100)
                heigthMax = 100;
            m_infoBox.Height = heigthMax;

            // form edit control 
            m_formEditControl.Left = 2;
            m_formEditControl.Top = 2;
            // The edit control takes everything left of the button column with a 15-pixel gap,
            // plus a 2-pixel border on the top, left and bottom.
            m_formEditControl.Width = m_buttonNextPage.Left - 15;
            m_formEditControl.Height = this.ClientRectangle.Height - 4;

            return;
        }


        /* 
         * called when window is closing 
         */

        private void OnClosing(System.Object sender, System.ComponentModel.CancelEventArgs e)
        {
            Config config = new Config(m_database);
            // Bounds are saved even when the user cancels, so the window size is kept
            // independently of whether the data was saved.
            config.FormEditBounds = this.Bounds;
            return;
        }


        /* 
         *  Event handlers
         */

        private void OnButtonOK(object sender, EventArgs e)
        {
            // Because of short-circuiting, the question is shown only when a check fails. A
            // refusal returns with the dialog still open. Required fields are checked before
            // limits, so the user may be asked twice.
            if (!m_formEditControl.CheckRequired() && !Error.showQuestion(m_rm, 15011))
                return;

            if (!m_formEditControl.CheckLimits() && !Error.showQuestion(m_rm, 15012))
                return;

            FieldList fieldList = m_formEditControl.FieldsData;
            HeatingSystem system = new HeatingSystem(m_database);
            // Writing back happens only after both checks pass or the user has confirmed both
            // questions.
            system.SetDataSheet(m_strSystemID, fieldList);

            this.DialogResult = DialogResult.OK;
            this.Close();

            return;
        }


        private void OnButtonCancel(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();

            return;
        }


        private void OnZoomIn(object sender, EventArgs e)
        {
            // Each step is 10% and truncated to an integer: 100 gives 110, then 121, then 133. The
            // result is capped at 500 and saved to Config at once.
            int zoom = (int)(1.1 * m_report.Zoom);
            if (zoom > 500)
                zoom = 500;

            m_report.Zoom = zoom;
            m_formEditControl.Invalidate();

            Config config = new Config(m_database);
            config.setValue("DataSheetEditDialog.Zoom", zoom.ToString());

            return;
        }


        private void OnZoomOut(object sender, EventArgs e)
        {
            // The inverse step, also truncated: 100 gives 90, then 81. It never goes below 20; for
            // example, 21 / 1.1 = 19 is raised to 20.
            int zoom = (int)(m_report.Zoom / 1.1);
            if (zoom < 20)
                zoom = 20;

            m_report.Zoom = zoom;
            m_formEditControl.Invalidate();

            Config config = new Config(m_database);
            config.setValue("DataSheetEditDialog.Zoom", zoom.ToString());

            return;
        }


        private void OnNextPage(object sender, EventArgs e)
        {
            // ActualPage itself is not range-checked here. The enable flags recomputed below keep
            // paging within 1 to Pages, since a disabled button cannot be clicked.
            m_report.ActualPage = m_report.ActualPage + 1;
            m_buttonPreviousPage.Enabled = (m_report.ActualPage > 1);
            m_buttonNextPage.Enabled = (m_report.ActualPage < m_report.Pages);

            // Called after every page change, before the control is repainted.
            m_formEditControl.FindTopLeftField();
            m_formEditControl.Invalidate();

            return;
        }


        private void OnPreviousPage(object sender, EventArgs e)
        {
            m_report.ActualPage = m_report.ActualPage - 1;
            m_buttonPreviousPage.Enabled = (m_report.ActualPage > 1);
            m_buttonNextPage.Enabled = (m_report.ActualPage < m_report.Pages);

            m_formEditControl.FindTopLeftField();
            m_formEditControl.Invalidate();

            return;
        }


        private void OnPrint(object sender, EventArgs e)
        {
            // The field array handed to Print holds one new, empty FieldList. The edited values
            // reach the report through FieldsFormular, which is set just before the call.
            FieldList[] fl = new FieldList[1];
            fl[0] = new FieldList();
            m_report.FieldsFormular = m_formEditControl.FieldsData;
            m_report.Print(fl, null, true);

            return;
        }


        private void OnSavePDF(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.AddExtension = true;
            dialog.CheckPathExists = true;
            dialog.ValidateNames = true;
            dialog.FileName = "EMon.pdf";
            dialog.Filter = Localize.GetText(m_rm, "PDFFile") + " (*.pdf) | *.pdf";

            // A cancelled save dialog writes nothing.
            if (dialog.ShowDialog() != DialogResult.OK)
                return;

            // Unlike OnPrint, the edited values go both in the array's only slot and into
            // FieldsFormular.
            FieldList[] fl = new FieldList[1];
            fl[0] = m_formEditControl.FieldsData;

            m_report.FieldsFormular = m_formEditControl.FieldsData;
            PDFWriter writer = new PDFWriter(m_report);
            writer.SavePDF(fl, null, dialog.FileName);

            return;
        }


        private void OnEntryFieldChanged(Object sender, EntryFieldChangedEventArgs e)
        {
            String strInfo = String.Empty;

            // The hint is built line by line. For example, a required field with Min 0 and no Max
            // shows the mandatory label, then "Min: 0". Each NaN limit is left out.
            if (e.Required)
                strInfo = Localize.GetText(m_rm, "Label.MandatoryField.Text");

            if (!Single.IsNaN(e.MinValue))
            {
                if (strInfo.Length > 0)
                    strInfo = strInfo + Environment.NewLine;
                strInfo = strInfo + Localize.GetText(m_rm, "Label.Min.Text") + ": " + e.MinValue.ToString();
            }

            if (!Single.IsNaN(e.MaxValue))
            {
                if (strInfo.Length > 0)
                    strInfo = strInfo + Environment.NewLine;
                strInfo = strInfo + Localize.GetText(m_rm, "Label.Max.Text") + ": " + e.MaxValue.ToString();
            }

            // A field with no requirement and no limits still gets a generic prompt, so the box is
            // never left blank.
            if (strInfo.Length == 0)
                strInfo = Localize.GetText(m_rm, "Label.EnterValue.Text");

            m_infoBox.Text = strInfo;

            return;
        }


        private void OnChartNeeded(Object sender, TChartEventArgs e)
        {
            // The parameter is matched case-insensitively. Any other parameter leaves e.Chart as
            // the sender set it.
            if (e.Parameter.ToUpper() == "LOGO")
            {
                Logo logo = new Logo(m_database); 
                // A new Logo is created on every request, so the user's logo is fetched again each
                // time a chart is needed.
                e.Chart = logo.UserLogo;
            }
            return;
        }
    }
}
