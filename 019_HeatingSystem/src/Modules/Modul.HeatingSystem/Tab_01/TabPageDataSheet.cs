/*
 * Shows a heating system's data sheet as an editable report form inside a tab, with page, zoom,
 * PDF and print buttons in a column to its right. The constructor only stores its arguments and
 * sets the caption and icon; Init must run next to build the controls and call SetFormular, which
 * loads the template and the system's fields. Form edits set m_bDirty, and Apply later validates
 * the fields and writes them back through HeatingSystem.SetDataSheet. The zoom level lives in
 * Config under DataSheetSystem.Zoom, written on each zoom click and read during setup.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using BrateVan;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.HeatingSystem
{
    class TabPageDataSheet : TabPageSystem
    {
        private Database m_database = null;
        private System.Resources.ResourceManager m_rm = null;
        private SydaTia.ProgramType m_programType;
        /// <summary>
        /// Must not be null, since SetFormular reads its Length; an empty string loads the form
        /// without stored data.
        /// </summary>
        private string m_strSystemID = null;

        private TReport m_report;

        private FormEditControl m_formEditControl;

        private TButtonX m_buttonPreviousPage;
        private TButtonX m_buttonNextPage;
        private TButtonX m_buttonZoomIn;
        private TButtonX m_buttonZoomOut;
        private TButtonX m_buttonSavePDF;
        private TButtonX m_buttonPrint;

        /// <summary>
        /// Set by OnDirty and cleared by Init, SetFormular and a completed save in Apply; Apply
        /// does nothing unless it is true.
        /// </summary>
        private bool m_bDirty = false;

        private TInfoBox m_infoBoxField;

        public TabPageDataSheet(Database database, System.Resources.ResourceManager rm, ProgramType programType, string strSystemID)
        {
            m_database = database;
            m_rm = rm;
            m_programType = programType;
            m_strSystemID = strSystemID;

            Text = Localize.GetText(m_rm, "Tab.DataSheet.Text");
            // Treats the colour of the icon's top-left pixel as background and makes every pixel
            // of that colour transparent.
            Bitmap bmp = ((System.Drawing.Bitmap)(rm.GetObject("DataSheet.Bitmap16")));
            bmp.MakeTransparent(bmp.GetPixel(0, 0));
            Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
            appearance.Image = bmp;
            Appearance = appearance;
        }

        /// <summary>
        /// Creates the buttons first, then the form control, then calls SetFormular, which sets the
        /// buttons' Enabled state and hands the report to the form, so this order must be kept;
        /// OnResizePage also needs every control to exist.
        /// </summary>
        public override void Init()
        {
            // ----------
            // Buttons
            // ----------
            m_buttonNextPage = new TButtonX(m_rm, "NextPage");
            m_buttonNextPage.Click += new EventHandler(OnNextPage);
            TabPage.Controls.Add(m_buttonNextPage);

            m_buttonPreviousPage = new TButtonX(m_rm, "PreviousPage");
            m_buttonPreviousPage.Click += new EventHandler(OnPreviousPage);
            m_buttonPreviousPage.Enabled = false;
            TabPage.Controls.Add(m_buttonPreviousPage);

            m_buttonZoomIn = new TButtonX(m_rm, "ZoomIn");
            m_buttonZoomIn.Click += new EventHandler(OnZoomIn);
            TabPage.Controls.Add(m_buttonZoomIn);

            m_buttonZoomOut = new TButtonX(m_rm, "ZoomOut");
            m_buttonZoomOut.Click += new EventHandler(OnZoomOut);
            TabPage.Controls.Add(m_buttonZoomOut);

            m_buttonSavePDF = new TButtonX(m_rm, "PDF");
            m_buttonSavePDF.Click += new EventHandler(OnSavePDF);
            TabPage.Controls.Add(m_buttonSavePDF);

            m_buttonPrint = new TButtonX(m_rm, "Print");
            m_buttonPrint.Click += new EventHandler(OnPrint);
            TabPage.Controls.Add(m_buttonPrint);

            m_infoBoxField = new TInfoBox();
            TabPage.Controls.Add(m_infoBoxField);

            // ----------
            // Form
            // ----------
            m_formEditControl = new FormEditControl(m_database);
            m_formEditControl.EntryFieldChanged += new EntryFieldChangedEventHandler(OnEntryFieldChanged);
            m_formEditControl.Dirty += new EventHandler(OnDirty);
            TabPage.Controls.Add(m_formEditControl);

            // Formular
            SetFormular();

            // Events
            TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
            TabPage.Resize += new System.EventHandler(this.OnResizePage);
            // Lays the controls out once now, because Resize only fires on later size changes.
            OnResizePage(this, EventArgs.Empty);

            // Starts clean so that anything raised during setup does not count as a user edit.
            m_bDirty = false;
        }

        /// <summary>
        /// Gives the form the tab's area minus margins and one button column. Example: a tab 800
        /// wide with buttons 100 wide gives a form width of 800 − 44 − 100 = 656, a right edge of
        /// 666, and buttons at left 681.
        /// </summary>
        private void OnResizePage(object sender, System.EventArgs e)
        {
            m_formEditControl.Left = 10;
            m_formEditControl.Top = 10;
            m_formEditControl.Width = TabPage.Width - 44 - m_buttonNextPage.Width;
            m_formEditControl.Height = TabPage.Height - 20;

            m_buttonNextPage.Top = 10;
            m_buttonNextPage.Left = m_formEditControl.Right + 15;

            m_buttonPreviousPage.Top = m_buttonNextPage.Bottom + 15;
            m_buttonPreviousPage.Left = m_buttonNextPage.Left;

            m_buttonZoomIn.Top = m_buttonPreviousPage.Bottom + 30;
            m_buttonZoomIn.Left = m_buttonNextPage.Left;

            m_buttonZoomOut.Top = m_buttonZoomIn.Bottom + 15;
            m_buttonZoomOut.Left = m_buttonNextPage.Left;

            // Print aligns with the bottom of the form and PDF sits 15 pixels above it, so these
            // two follow the tab height while the upper buttons stay fixed.
            m_buttonPrint.Top = m_formEditControl.Bottom - m_buttonPrint.Height;
            m_buttonPrint.Left = m_buttonNextPage.Left;

            m_buttonSavePDF.Top = m_buttonPrint.Top - m_buttonSavePDF.Height - 15;
            m_buttonSavePDF.Left = m_buttonNextPage.Left;

            m_infoBoxField.Left = m_buttonNextPage.Left;
            m_infoBoxField.Width = m_buttonZoomOut.Width;
            m_infoBoxField.Top = m_buttonZoomOut.Bottom + 30; 
        }


        // ---------------------------------------
        // Setzt das Formular im Formularcontrol auf
        // ---------------------------------------
        private void SetFormular()
        {
            // Report
            m_report = new TReport(m_database);
            // Picks a template per UI locale: LCID 1031 padded to six digits gives D0010311000.xml
            // in the database directory; if that file is missing, D0000001000.xml is used instead.
            string m_strReportFilename = m_database.Directory + @"\D" + Localize.Location.LCID.ToString().PadLeft(6, '0') + "1000.xml";
            if (!File.Exists(m_strReportFilename))
            {
                m_strReportFilename = m_database.Directory + @"\D0000001000.xml";
            }

            m_report.ReadTemplate(m_strReportFilename, ReportType.HeatingSystem, m_programType);

            Config config = new Config(m_database);
            // Falls back to 100 when no zoom is stored; Convert.ToInt32 throws if the stored text
            // is not an integer.
            m_report.Zoom = Convert.ToInt32(config.getValue("DataSheetSystem.Zoom", "100"));

            m_formEditControl.Report = m_report;

            // Daten
            FieldList fieldsData = new FieldList();
            // An empty system ID leaves the field list empty, so the form shows the template
            // without data.
            if (m_strSystemID.Length > 0)
            {
                DalmeRex.HeatingSystem system = new DalmeRex.HeatingSystem(m_database);
                system.GetDataSheet(m_strSystemID, fieldsData);
            }
            m_formEditControl.FieldsData = fieldsData;

            // Status der Buttons
            m_buttonNextPage.Enabled = (m_report.ActualPage < m_report.Pages);
            m_buttonPreviousPage.Enabled = false;

            m_bDirty = false;
        }

        private void OnZoomIn(Object sender, EventArgs e)
        {
            // Grows the zoom by 10 percent, truncating, and caps it at 500: 100 becomes 110, and
            // 455 becomes 500 rather than 500.5. The value is saved so the next SetFormular reuses
            // it.
            int nNewZoom = (int)(1.1 * m_report.Zoom);
            if (nNewZoom > 500)
            {
                nNewZoom = 500;
            }
            m_report.Zoom = nNewZoom;
            m_formEditControl.Invalidate();

            Config config = new Config(m_database);
            config.setValue("DataSheetSystem.Zoom", nNewZoom.ToString());
        }

        private void OnZoomOut(Object sender, EventArgs e)
        {
            // Shrinks by 10 percent, truncating, with a floor of 20. Because both directions
            // truncate, they are not exact inverses: 100 becomes 90, and zooming in again gives
            // 99.
            int nNewZoom = (int)((double)m_report.Zoom / 1.1);
            if (nNewZoom < 20)
            {
                nNewZoom = 20;
            }
            m_report.Zoom = nNewZoom;
            m_formEditControl.Invalidate();

            Config config = new Config(m_database);
            config.setValue("DataSheetSystem.Zoom", nNewZoom.ToString());
        }

        private void OnNextPage(Object sender, EventArgs e)
        {
            // There is no range check here; the page stays within 1 to Pages only because both
            // buttons are re-enabled from the new page after every step.
            m_report.ActualPage++;
            m_buttonPreviousPage.Enabled = (m_report.ActualPage > 1);
            m_buttonNextPage.Enabled = (m_report.ActualPage < m_report.Pages);
            m_formEditControl.FindTopLeftField();
            m_formEditControl.Invalidate();
        }

        private void OnPreviousPage(Object sender, EventArgs e)
        {
            m_report.ActualPage--;
            m_buttonPreviousPage.Enabled = (m_report.ActualPage > 1);
            m_buttonNextPage.Enabled = (m_report.ActualPage < m_report.Pages);
            m_formEditControl.FindTopLeftField();
            m_formEditControl.Invalidate();
        }

     
        // ---------------------------------------
        // Als PDF speichern
        // ---------------------------------------
        private void OnSavePDF(Object sender, EventArgs e)
        {
            // Asks for a target file first; cancelling returns without writing anything.
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.AddExtension = true;
            dialog.CheckPathExists = true;
            dialog.ValidateNames = true;
            dialog.Filter = Localize.GetText(m_rm, "PDFFile") + " (*.pdf) | *.pdf";
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The edited values reach the writer through FieldsFormular, set just below; the array
            // argument holds one empty FieldList and the table argument is null.
            FieldList[] fieldsData = new FieldList[1];
            fieldsData[0] = new FieldList();
            m_report.FieldsFormular = m_formEditControl.FieldsData;
            PDFWriter pdfWriter = new PDFWriter(m_report);
            pdfWriter.SavePDF(fieldsData, (DataTable)null, dialog.FileName);
        }

        // ---------------------------------------
        // Drucken
        // ---------------------------------------
        private void OnPrint(Object sender, EventArgs e)
        {
            // Uses the same inputs as OnSavePDF: the form values go through FieldsFormular, with
            // one empty FieldList and a null table.
            FieldList[] fieldsData = new FieldList[1];
            fieldsData[0] = new FieldList();
            m_report.FieldsFormular = m_formEditControl.FieldsData;
            m_report.Print(fieldsData, (DataTable)null, true);
        }

        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            if (e.Tab == this)
            {
                m_formEditControl.Focus();
            }
        }

        private void OnDirty(Object sender, EventArgs e)
        {
            // Calls OnValuesChanged before marking the page dirty, so that Apply will validate and
            // save.
            OnValuesChanged();
            m_bDirty = true;
        }

        private void OnEntryFieldChanged(object sender, EntryFieldChangedEventArgs e)
        {
            // Builds the hint line by line: a mandatory note, then Min, then Max, where NaN means
            // no limit; if none of these apply, a generic prompt is shown. Example: a required
            // field with MinValue 0 and MaxValue 100 gives three lines, ending in ": 0" and ":
            // 100".
            string strInfo = string.Empty;

            if (e.Required)
            {
                strInfo = Localize.GetText(m_rm, "Label.MandatoryField.Text");
            }

            if (!float.IsNaN(e.MinValue))
            {
                if (strInfo.Length > 0)
                {
                    strInfo += Environment.NewLine;
                }

                strInfo += Localize.GetText(m_rm, "Label.Min.Text") + ": " + e.MinValue.ToString();
            }

            if (!float.IsNaN(e.MaxValue))
            {
                if (strInfo.Length > 0)
                {
                    strInfo += Environment.NewLine;
                }
                strInfo += Localize.GetText(m_rm, "Label.Max.Text") + ": " + e.MaxValue.ToString();
            }

            if (strInfo.Length == 0)
            {
                strInfo = Localize.GetText(m_rm, "Label.EnterValue.Text");
            }

            m_infoBoxField.Text = strInfo;
 
        }

        // ---------------------------------------
        // Fenster soll geschlossen werden
        // ---------------------------------------
        public override bool Apply(string strSystemID)
        {
            // Returns true when nothing changed or after saving, and false only when the user
            // declines one of the two questions. The data is saved under the strSystemID argument,
            // not the ID given to the constructor.
            if (m_bDirty == true)
            {
                bool bRequiredFieldsOK = true;
                if (!m_formEditControl.CheckRequired())
                {
                    if (!Error.showQuestion(m_rm, 11060))
                    {
                        return false;
                    }
                    // Saving continues with required fields missing, but the flag stored below
                    // records this as 0.
                    bRequiredFieldsOK = false;
                }

                if (!m_formEditControl.CheckLimits())
                {
                    if (!Error.showQuestion(m_rm, 11061))
                    {
                        return false;
                    }
                }

                FieldList fieldsData = m_formEditControl.FieldsData;
                // Stored with the data as 1 or 0; a failed limits check is not recorded.
                fieldsData.SetField("AllRequiredFields", (bRequiredFieldsOK ? "1" : "0"));

                DalmeRex.HeatingSystem system = new DalmeRex.HeatingSystem(m_database);
                system.SetDataSheet(strSystemID, fieldsData);

                // Cleared so that a later Apply without new edits does not save again.
                m_bDirty = false;
            }
            return true;
        }
    }
}
