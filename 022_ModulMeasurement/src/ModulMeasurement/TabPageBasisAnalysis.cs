/*
 * Provides a report tab that runs an external short analysis of a measurement and shows the result
 * as a paged, zoomable form that can be printed or saved as PDF. Init builds both a start view
 * (info box plus one button) and the form view, and picks one by whether the stored application
 * data carry EMonShortAnalysis "1". OnButtonAnalysis exports the measurement to XML, runs
 * EMonAnalysis.exe, parses its result XML into fields, derives comments and plausibility texts,
 * and saves them before ShowFormular reloads them. GetAllFields merges the stored data for the
 * form, printing, PDF and the chart callback, which draws bars and status icons on demand.
 */
using System;
using System.Text;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using SydaTia;
using System.Windows.Forms;
using Infragistics.Win;
using System.Data;
using DalmeRex;
using DB = DalmeRex;
using Appearance = Infragistics.Win.Appearance;
using System.Threading;
using BrateVan;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Resources;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip;
using Obbera.UI;
using System.IO.Compression;
using System.Globalization;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Measurement
{
	using ImportExportXML = ElnoRex.ImportExportXML;
    /// <summary>
    /// Tab page whose data live in the database under m_strMeasurementID. The constructor only
    /// stores arguments, and Init creates every control, so Init must run before any handler, since
    /// the handlers use those controls.
    /// </summary>
    class TabPageBasisAnalysis : TabPageView
    {
        /// <summary>
        /// Shared database handle. Each method builds its own Measurement, Formular or Config
        /// helper on it instead of keeping one.
        /// </summary>
        DalmeRex.Database m_database;

        /// <summary>
        /// Source of localized texts and bitmaps, including the per-field EMon comment texts looked
        /// up by key names built at run time.
        /// </summary>
        System.Resources.ResourceManager m_rm;

        /// <summary>
        /// Passed to every ReadTemplate call, so templates are loaded for this program type.
        /// </summary>
        private SydaTia.ProgramType m_programType;

        /// <summary>
        /// Key of the measurement whose formular and application data are read and written.
        /// </summary>
        private string m_strMeasurementID;

        /// <summary>
        /// Analysis type code. It names the report template as "MeasureData.&lt;type&gt;", is
        /// rewritten by OnButtonAnalysis when the formular flags choose another code, and steers
        /// chart drawing in OnChartNeeded through the values 921, 923 and 932.
        /// </summary>
        private int m_iType;

        /// <summary>
        /// Start-view text box. It is hidden once ShowFormular switches to the form view.
        /// </summary>
        private TInfoBox m_infoBox;

        /// <summary>
        /// Start-view button. It and m_buttonReCompute both run OnButtonAnalysis, which tells them
        /// apart only through the sender at its very end.
        /// </summary>
        private TButtonX m_buttonShortAnalysis;

        /// <summary>
        /// Enabled only while the current report page is above 1.
        /// </summary>
        private TButtonX m_buttonPreviousPage;

        private TButtonX m_buttonNextPage;

        private TButtonX m_buttonZoomIn;

        private TButtonX m_buttonZoomOut;

        /// <summary>
        /// Form-view button for a new run. After a successful run started from it, an extra
        /// confirmation message appears.
        /// </summary>
        private TButtonX m_buttonReCompute;

        private TButtonX m_buttonSavePDF;

        private TButtonX m_buttonPrint;

        /// <summary>
        /// Report built from the template for m_iType. The edit control, printing and PDF export
        /// all use it, so its zoom and page state are common to all three.
        /// </summary>
        private TReport m_report;

        /// <summary>
        /// Edit control that draws m_report filled with the field list from GetAllFields.
        /// </summary>
        private FormEditControl m_formEditControl;

        /// <summary>
        /// Set from outside through TimeStart and TimeEnd. GetAllFields writes these as
        /// MeasurementStartTime and MeasurementEndTime and uses the start for ProjectDate, so a
        /// value never set shows as the DateTime default.
        /// </summary>
        private DateTime m_timeStart;

        private DateTime m_timeEnd;

        /// <summary>
        /// May hold several serial numbers separated by commas. GetAllFields uses only the first
        /// one for the project number.
        /// </summary>
        private string m_strSerialNumber;

        /// <summary>
        /// Supplies the yyMMdd part of the project number built in GetAllFields and OnSavePDF.
        /// </summary>
        private DateTime m_startTime;

        /// <summary>
        /// Set by DataChanged and cleared only when OnButtonAnalysis gets past its row-count check.
        /// While it is set, entering the tab offers a new analysis.
        /// </summary>
        bool m_bDataChanged;

        /// <summary>
        /// Measured rows. Fewer than 100 blocks the analysis, and the table is also passed to
        /// printing and PDF export.
        /// </summary>
        private DataTable m_dataTable;

        /// <summary>
        /// Raised for chart requests with an empty parameter. It also gates every other chart,
        /// because OnChartNeeded does nothing while no handler is attached.
        /// </summary>
        public event TChartEventHandler ChartNeeded;

        /// <summary>
        /// Stores the arguments and sets the tab text and image from resources. No control exists
        /// until Init runs.
        /// </summary>
        public TabPageBasisAnalysis(DalmeRex.Database database, ResourceManager rm, SydaTia.ProgramType programType,
            string strMeasurementID, int iType, string strSerialNumber, DateTime startTime, DataTable dataTable)
        {
            m_database = database;

            m_rm = rm;

            m_programType = programType;

            m_strMeasurementID = strMeasurementID;

            m_iType = iType;

            m_strSerialNumber = strSerialNumber;

            m_startTime = startTime;

            m_dataTable = dataTable;

            Text = Localize.GetText(m_rm, "Tab.ShortAnalysis.Text");

            Bitmap bitmap = (Bitmap)m_rm.GetObject("Tab.ShortAnalysis.Image");

            // The colour of the top-left pixel is made transparent, so the image's background
            // colour must sit in that corner.
            bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
            Appearance appearance = new Appearance();
            appearance.Image = bitmap;
            this.Appearance = appearance;

            m_bDataChanged = false;
        }

        /// <summary>
        /// Builds both views on TabPage, then shows one of them. Application data are read first
        /// because their EMonShortAnalysis field picks the view. OnButtonAnalysis writes "1" there
        /// after a run, but an EMon error clears that list before it is saved, so after such a run
        /// the start view comes back.
        /// </summary>
        public override void Init()
        {
            FieldList fields = new FieldList();
            DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
            measurement.GetApplicationData(m_strMeasurementID, fields);

            // Start view: an info box and the analysis button below it.
            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText(m_rm, "Infobox.ShortAnalysis.Text");
            TabPage.Controls.Add(m_infoBox);
            
            m_buttonShortAnalysis = new TButtonX(m_rm, "Analysis");
            m_buttonShortAnalysis.Click += new EventHandler(OnButtonAnalysis);
            TabPage.Controls.Add(m_buttonShortAnalysis);

            // The report raises chart requests while it draws, and those requests are routed to
            // OnChartNeeded.
            m_report = new BrateVan.TReport(m_database);
            m_report.ChartNeeded += new TChartEventHandler(OnChartNeeded);
            // The template name uses the type known at this point. OnButtonAnalysis reloads the
            // template if the analysis changes the type.
            m_report.ReadTemplate("MeasureData." + m_iType.ToString(), ReportType.Data, m_programType);

            m_formEditControl = new BrateVan.FormEditControl(m_database);
            Config config = new Config(m_database);
            // Restores the zoom that OnZoomIn and OnZoomOut store, with 100 when no value is
            // stored.
            m_report.Zoom = Convert.ToInt32(config.getValue("FormEditDialog.Zoom", "100"));
            m_formEditControl.Report = m_report;
            // Both the report and the edit control route chart requests to the same handler.
            m_formEditControl.ChartNeeded += new TChartEventHandler(OnChartNeeded);
            TabPage.Controls.Add(m_formEditControl);

            m_buttonNextPage = new TButtonX(m_rm, "NextPage");
            m_buttonNextPage.Click += new EventHandler(OnNextPage);
            TabPage.Controls.Add(m_buttonNextPage);

            m_buttonPreviousPage = new TButtonX(m_rm, "PreviousPage");
            m_buttonPreviousPage.Click += new EventHandler(OnPreviousPage);
            // Starts disabled because the form always opens on page 1. ShowFormular and the paging
            // handlers keep this state in step afterwards.
            m_buttonPreviousPage.Enabled = false;
            TabPage.Controls.Add(m_buttonPreviousPage);

            m_buttonZoomIn = new TButtonX(m_rm, "ZoomIn");
            m_buttonZoomIn.Click += new EventHandler(OnZoomIn);
            TabPage.Controls.Add(m_buttonZoomIn);

            m_buttonZoomOut = new TButtonX(m_rm, "ZoomOut");
            m_buttonZoomOut.Click += new EventHandler(OnZoomOut);
            TabPage.Controls.Add(m_buttonZoomOut);

            // Same handler as the start button. The sender check at the end of OnButtonAnalysis
            // gives this button its extra confirmation.
            m_buttonReCompute = new TButtonX(m_rm, "ReAnalysis");
            m_buttonReCompute.Click += new EventHandler(OnButtonAnalysis);
            TabPage.Controls.Add(m_buttonReCompute);

            m_buttonSavePDF = new TButtonX(m_rm, "PDF");
            m_buttonSavePDF.Click += new EventHandler(OnSavePDF);
            TabPage.Controls.Add(m_buttonSavePDF);

            m_buttonPrint = new TButtonX(m_rm, "Print");
            m_buttonPrint.Click += new EventHandler(OnPrint);
            TabPage.Controls.Add(m_buttonPrint);

            // A stored analysis exists, so switch straight to the form view, which also loads the
            // fields.
            if (fields.GetField("EMonShortAnalysis") == "1")
            {
                ShowFormular();
            }
            else
            {
                // No analysis yet, so the form and its buttons stay hidden and only the info box
                // and start button remain.
                m_formEditControl.Hide();
                m_buttonNextPage.Hide();
                m_buttonPreviousPage.Hide();
                m_buttonZoomIn.Hide();
                m_buttonZoomOut.Hide();
                m_buttonReCompute.Hide();
                m_buttonSavePDF.Hide();
                m_buttonPrint.Hide();
            }

            // Handles leaving and entering this tab, including the re-analysis question after data
            // changes. See OnSelectedTabChanged.
            TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);

            TabPage.Resize += new EventHandler(OnResizePage);
            // Called once directly so the controls are placed before the first real resize.
            OnResizePage(this, EventArgs.Empty);
        }

        /// <summary>
        /// Plain accessor for m_timeStart. Set it before the form is shown, because GetAllFields
        /// reads it on every load.
        /// </summary>
        public System.DateTime TimeStart
        {
            get { return m_timeStart; }
            set { m_timeStart = value; }
        }

        /// <summary>
        /// Plain accessor for m_timeEnd, read by GetAllFields in the same way.
        /// </summary>
        public System.DateTime TimeEnd
        {
            get { return m_timeEnd; }
            set { m_timeEnd = value; }
        }

        /// <summary>
        /// Lays out both views on every resize, visible or not, so switching views needs no new
        /// layout. The form fills the left side and the buttons form a column to its right. With a
        /// page 800 wide and buttons 100 wide, the form is 800 - 32 - 100 - 12 = 656 wide and ends
        /// at x 666; the buttons start at 681 and end at 781.
        /// </summary>
        private void OnResizePage(Object sender, EventArgs e)
        {
            m_infoBox.Left = 10;
            m_infoBox.Top = 10;
            m_infoBox.Width = TabPage.Width - 24;
            m_infoBox.Height = 80;

            // The start button sits 30 pixels below the info box.
            m_buttonShortAnalysis.Left = m_infoBox.Left;
            m_buttonShortAnalysis.Top = m_infoBox.Bottom + 30;

            m_formEditControl.Left = 10;
            m_formEditControl.Top = 10;
            m_formEditControl.Width = TabPage.Width - 32 - m_buttonNextPage.Width - 12;
            m_formEditControl.Height = TabPage.Height - 20;

            // Navigation and zoom buttons stack downward from the top, with 15-pixel gaps inside a
            // group and 30-pixel gaps between groups.
            m_buttonNextPage.Top = 10;
            m_buttonNextPage.Left = m_formEditControl.Right + 15;

            m_buttonPreviousPage.Top = m_buttonNextPage.Bottom + 15;
            m_buttonPreviousPage.Left = m_buttonNextPage.Left;

            m_buttonZoomIn.Top = m_buttonPreviousPage.Bottom + 30;
            m_buttonZoomIn.Left = m_buttonNextPage.Left;

            m_buttonZoomOut.Top = m_buttonZoomIn.Bottom + 15;
            m_buttonZoomOut.Left = m_buttonNextPage.Left;

            m_buttonReCompute.Top = m_buttonZoomOut.Bottom + 30;
            m_buttonReCompute.Left = m_buttonNextPage.Left;

            // Print is aligned with the bottom of the form and PDF sits above it, so these two
            // follow the page height while the rest stay at the top.
            m_buttonPrint.Top = m_formEditControl.Bottom - m_buttonPrint.Height;
            m_buttonPrint.Left = m_buttonNextPage.Left;

            m_buttonSavePDF.Top = m_buttonPrint.Top - m_buttonSavePDF.Height - 15;
            m_buttonSavePDF.Left = m_buttonNextPage.Left;
        }

        /// <summary>
        /// Runs the short analysis end to end: checks, type choice, XML export, external process,
        /// result parsing, derived fields, save and display. Each early return leaves the stored
        /// application data as they were; only SetApplicationData near the end writes new results.
        /// The sender matters only in the last step.
        /// </summary>
        private void OnButtonAnalysis(Object sender, EventArgs e)
        {
            // Fewer than 100 rows stops here, before m_bDataChanged is cleared, so a pending
            // re-analysis question comes back on the next entry into the tab.
            if (m_dataTable.Rows.Count < 100)
            {
                Obbera.UI.Errors.Error.showError(m_rm, 18068);
                return;
            }

            m_bDataChanged = false;

            Cursor.Current = Cursors.WaitCursor;

            // EMonAnalysis aufrufen
            String eMonFileName = Path.GetTempPath() + "EMonAnalysis.xml";

            // The formular ID links the measurement to its formular, whose details hold the flags
            // read below.
            DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
            string strFormularID = measurement.GetFormularID(m_strMeasurementID);

            FieldList fields = new FieldList();
            DalmeRex.Formular formular = new DalmeRex.Formular(m_database);
            formular.GetFormularDetails(strFormularID, true, fields);

            // Extra flags handed to Export together with the stored measurement. The switch
            // further down fills it from the final type.
            SydaTia.FieldList exportData = new SydaTia.FieldList();

            // A formular that reports missing required fields stops the run with message 18062.
            if (fields.GetField("AllRequiredFields") == "0")
            {
                Obbera.UI.Errors.Error.showError(m_rm, 18062);
                return;
            }

            // Starts from the current type. Within each branch, later checks overwrite earlier
            // ones, so IsSummer wins over IsWinter and IsWinter over IsOneHour. Without water
            // flow, IsOneHour "1" plus IsSummer "1" gives 923, only IsWinter gives 922, and no
            // flag keeps m_iType. With water flow, winter and summer both give 932.
            int analysisType = m_iType;

            if (fields.GetField("WaterFlowMeasurement") == "1")
            {
                if (fields.GetField("IsOneHour") == "1")
                {
                    analysisType = 931;
                }
                if (fields.GetField("IsWinter") == "1")
                {
                    analysisType = 932;
                }
                if (fields.GetField("IsSummer") == "1")
                {
                    analysisType = 932;
                }
            }
            else
            {
                if (fields.GetField("IsOneHour") == "1")
                {
                    analysisType = 921;
                }
                if (fields.GetField("IsWinter") == "1")
                {
                    analysisType = 922;
                }
                if (fields.GetField("IsSummer") == "1")
                {
                    analysisType = 923;
                }
            }

            // When none of the three heating kinds is flagged, the export states IsKesselBrenner
            // "1" and the other two as "0".
            if (fields.GetField("IsKesselBrenner") != "1" && fields.GetField("IsFernwaerme") != "1" && fields.GetField("IsWaermepumpe") != "1")
            {
                exportData.SetField("IsKesselBrenner", "1");
                exportData.SetField("IsFernwaerme", "0");
                exportData.SetField("IsWaermepumpe", "0");
            }

            // -1 marks a missing or unparsable percentage. A parse failure is swallowed, so the
            // value stays -1 and the inside/outside flags are left as stored.
            int insideBuildingPercent = -1;

            try
            {
                insideBuildingPercent = Int32.Parse(fields.GetField("InsideBuildingPercent"));
            }
            catch
            {
            }

            // Maps the percentage to two flags and writes them to the formular before the export.
            // For example, 30 gives InsideBuilding "0" and OutsideBuilding "1", while 50 or more
            // gives InsideBuilding "1".
            if (insideBuildingPercent >= 0)
            {
                if (insideBuildingPercent < 50)
                {
                    fields.SetField("InsideBuilding", "0");
                    fields.SetField("OutsideBuilding", "1");
                }
                else
                {
                    fields.SetField("InsideBuilding", "1");
                    fields.SetField("OutsideBuilding", "0");
                }
                formular.WriteData(strFormularID, fields);
            }

            // A changed type is saved with the measurement, and the report template is reloaded
            // for it, so the form shown afterwards uses the new type's template.
            if (analysisType != m_iType)
            {
                m_iType = analysisType;
                measurement.UpdateType(m_strMeasurementID, m_iType.ToString());

                m_report.ReadTemplate("MeasureData." + m_iType.ToString(), ReportType.Data, m_programType);
            }

            OnProgress(1, 30, false);


            // Adds mode flags for the final type. 920 and 923 also add the annual-fuel pair, and
            // 922 additionally sets IsOneHour to "0". Any other type gets the day mode and
            // IsSummer "0", with the latter added through AddField rather than SetField.
            switch (m_iType)
            {
                case 920:
                    exportData.AddField("IsOnePointMeasurement", "1");
                    exportData.AddField("IsOneHourMeasurement", "0");
                    exportData.AddField("IsOneDayMeasurment", "0");
                    exportData.AddField("IsAnnualFuelUsedForHeating", "0");
                    exportData.AddField("IsAnnualFuelUsedForHeatingAndBoilWater", "1");
                    exportData.SetField("IsSummer", "0");
                    exportData.SetField("IsWinter", "1");
                    break;

                case 921:
                    exportData.AddField("IsOnePointMeasurement", "0");
                    exportData.AddField("IsOneHourMeasurement", "1");
                    exportData.AddField("IsOneDayMeasurment", "0");
                    exportData.SetField("IsSummer", "0");
                    exportData.SetField("IsWinter", "1");
                    break;

                case 922:
                    exportData.AddField("IsOnePointMeasurement", "0");
                    exportData.AddField("IsOneHourMeasurement", "0");
                    exportData.AddField("IsOneDayMeasurment", "1");
                    exportData.SetField("IsSummer", "0");
                    exportData.SetField("IsOneHour", "0");
                    exportData.SetField("IsWinter", "1");
                    break;

                case 923:
                    exportData.AddField("IsOnePointMeasurement", "0");
                    exportData.AddField("IsOneHourMeasurement", "0");
                    exportData.AddField("IsOneDayMeasurment", "1");
                    exportData.AddField("IsAnnualFuelUsedForHeating", "0");
                    exportData.AddField("IsAnnualFuelUsedForHeatingAndBoilWater", "1");
                    exportData.SetField("IsSummer", "1");
                    exportData.SetField("IsWinter", "0");
                    break;

                default:
                    exportData.AddField("IsOnePointMeasurement", "0");
                    exportData.AddField("IsOneHourMeasurement", "0");
                    exportData.AddField("IsOneDayMeasurment", "1");
                    exportData.AddField("IsSummer", "0");
                    break;
            }

            // Config supplies the CheckMeasurementSignature setting passed to the export.
            DB.Config config = new DB.Config(m_database);

            // Export writes the measurement plus exportData to the temp file. On failure
            // OnProgress is called with -1 and the run ends without a message from this method.
            if (!ImportExportXML.Export(m_database, eMonFileName, m_strMeasurementID, config.CheckMeasurementSignature, true, exportData))
            {
                OnProgress(-1, 100, false);
                return;
            }

            String eMonResult = Path.GetTempPath() + "EMonResult.xml";
            // Any result left from an earlier run is removed first, so the File.Exists check below
            // only succeeds if this run's process wrote a new file.
            File.Delete(eMonResult);

            // The analysis program is looked up in the directory of the assembly that contains
            // this class.
            FileInfo fileInfo = new FileInfo(GetType().Assembly.Location);
            DirectoryInfo directoryInfo = new DirectoryInfo(fileInfo.DirectoryName);

            Process process = new Process();
            process.StartInfo.FileName = Path.Combine(directoryInfo.FullName, "EMonAnalysis.exe");
            // The program gets two arguments: the input path and the output path.
            process.StartInfo.Arguments = "'" + eMonFileName + "' '" + eMonResult + "'";

            OnProgress(1, 30, false);

            process.Start();

            // Polls for up to 600 × 100 ms, about 60 seconds. DoEvents between checks keeps the
            // window handling messages while the process runs.
            for (int i = 0; i < 600; i++)
            {
                if (process.HasExited)
                {
                    break;
                }
                Thread.Sleep(100);
                Application.DoEvents();
            }
            OnProgress(-1, 100, false);

            Cursor.Current = Cursors.Default;

            // The process is still running after the wait, so message 18050 is shown and the run
            // stops.
            if (!process.HasExited)
            {
                Obbera.UI.Errors.Error.showError(m_rm, 18050);
                return;
            }

            // The process ended but wrote no result file, so message 18049 is shown.
            if (!File.Exists(eMonResult))
            {
                Obbera.UI.Errors.Error.showError(m_rm, 18049);
                return;
            }

            // Results go into a new list that starts with EMonShortAnalysis "1", the flag Init
            // checks to open the form view.
            fields = new FieldList();
            fields.AddField("EMonShortAnalysis", "1");

            // Die befüllten Felder der Kurzauswertung zuweisen
            string switchFieldName = string.Empty;
            // The whole result file is read into memory and then parsed from a string.
            StreamReader streamReader = new StreamReader(eMonResult);
            String xmlText = streamReader.ReadToEnd();
            streamReader.Close();

            System.IO.StringReader textReader = new System.IO.StringReader(xmlText);
            XmlTextReader xmlReader = new XmlTextReader(textReader);
            // With XmlResolver set to null, no external resources are resolved while the result is
            // read.
            xmlReader.XmlResolver = null;

            string strRemarks = string.Empty;

            // Flat read. Each Text node stores its value, and each end element adds a field named
            // after the element with the last stored text, then resets the text. A parent closing
            // after its children therefore adds a field with an empty value. FehlerNummer and
            // HinweisNummer are not stored as fields but become localized remarks.
            while (xmlReader.Read())
            {
                switch (xmlReader.NodeType)
                {
                    case XmlNodeType.Text:
                        switchFieldName = xmlReader.Value;
                        break;
                    case XmlNodeType.EndElement:
                        // An error number is looked up as "EMonError.<number>" and appended to the
                        // remarks. Clearing the list drops every result gathered so far,
                        // EMonShortAnalysis included; elements after the error are still added.
                        if (xmlReader.Name == "FehlerNummer")
                        {
                            String strError = Localize.GetText(m_rm, "EMonError." + switchFieldName.Trim());
                            String strCaption = Localize.GetText(m_rm, "EMonError.Caption");

                            fields.Clear();        // Bezüglich der Analyse Bemerkungen nichts in das Formular eintragen
                            // Remarks are joined with "; ", so texts A then B give "A; B".
                            if (strRemarks.Length != 0)
                            {
                                strRemarks += "; ";
                            }
                            strRemarks += strError;
                        }
                        else if (xmlReader.Name == "HinweisNummer")
                        {
                            // A hint number is looked up as "EMonRemark.<number>" and appended the
                            // same way, but the collected fields are kept.
                            String strError = Localize.GetText(m_rm, "EMonRemark." + switchFieldName.Trim());
                            if (strRemarks.Length != 0)
                            {
                                strRemarks += "; ";
                            }
                            strRemarks += strError;
                        }
                        else
                        {
                            try
                            {
                                // Numbers arrive in invariant format. By default the value is
                                // rounded to a whole number in the current culture, so "1.5E3"
                                // gives "1500". Plain decimals keep their digits with only the
                                // separator swapped, so "12.345" becomes "12,345" where the
                                // current separator is a comma. Text that does not parse, an empty
                                // value included, is stored unchanged.
                                float floatData = float.Parse(switchFieldName, NumberFormatInfo.InvariantInfo);
                                string strData = floatData.ToString("F0", NumberFormatInfo.CurrentInfo);
                                if (!switchFieldName.Contains("E") && switchFieldName.Contains(NumberFormatInfo.InvariantInfo.NumberDecimalSeparator))
                                {
                                    strData = switchFieldName.Replace(NumberFormatInfo.InvariantInfo.NumberDecimalSeparator, NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                                }

                                fields.AddField(xmlReader.Name, strData);
                            }
                            catch
                            {
                                fields.AddField(xmlReader.Name, switchFieldName);
                            }
                        }
                        // Resetting here keeps one element's text from reaching the next end
                        // element.
                        switchFieldName = string.Empty;
                        break;
                }
            }

            // The reader is closed after the loop, once every node has been handled.
            xmlReader.Close();
            textReader.Close();

            // The formular is read again into a fresh list. From here on, exportData holds the
            // formular details, not the export flags.
            exportData = new FieldList();
            formular.GetFormularDetails(strFormularID, true, exportData);

            // Finds the smallest nonzero minimum burner power of the three burners, skipping empty
            // or unparsable entries. If none qualifies, float.MaxValue is stored. For example, 0,
            // 12 and 8 give 8.
            float burnerPowerSum = float.MaxValue;
            try
            {
                float burnerPowerMin = float.Parse(exportData.GetField("Burner1PowerMin"), NumberFormatInfo.CurrentInfo);
                if (burnerPowerMin != 0 && burnerPowerMin < burnerPowerSum)
                {
                    burnerPowerSum = burnerPowerMin;
                }
            }
            catch
            {
            }
            try
            {
                float burnerPowerMin = float.Parse(exportData.GetField("Burner2PowerMin"), NumberFormatInfo.CurrentInfo);
                if (burnerPowerMin != 0 && burnerPowerMin < burnerPowerSum)
                {
                    burnerPowerSum = burnerPowerMin;
                }
            }
            catch
            {
            }
            try
            {
                float burnerPowerMin = float.Parse(exportData.GetField("Burner3PowerMin"), NumberFormatInfo.CurrentInfo);
                if (burnerPowerMin != 0 && burnerPowerMin < burnerPowerSum)
                {
                    burnerPowerSum = burnerPowerMin;
                }
            }
            catch
            {
            }

            // Formatted with the current culture, the same culture Convert.ToSingle uses when the
            // chart code reads the value back.
            fields.AddField("BurnerSumPowerMin", burnerPowerSum.ToString());

            // Sum of the three maximum burner powers. Unparsable entries add nothing, so 20, empty
            // and 15 give 35.
            float burnerPowerMaxSum = 0.0f;
            try
            {
                burnerPowerMaxSum += float.Parse(exportData.GetField("Burner1PowerMax"), NumberFormatInfo.CurrentInfo);
            }
            catch
            {
            }
            try
            {
                burnerPowerMaxSum += float.Parse(exportData.GetField("Burner2PowerMax"), NumberFormatInfo.CurrentInfo);
            }
            catch
            {
            }
            try
            {
                burnerPowerMaxSum += float.Parse(exportData.GetField("Burner3PowerMax"), NumberFormatInfo.CurrentInfo);
            }
            catch
            {
            }

            fields.AddField("BurnerSumPowerMax", burnerPowerMaxSum.ToString());

            // Same search for the boilers, but here only values above 0 count, whereas the burner
            // search accepts any value other than 0.
            float boilerPowerSum = float.MaxValue;
            try
            {
                float boilerPowerMin = float.Parse(exportData.GetField("Boiler1PowerMin"), NumberFormatInfo.CurrentInfo);
                if (boilerPowerMin > 0 && boilerPowerMin < boilerPowerSum)
                {
                    boilerPowerSum = boilerPowerMin;
                }
            }
            catch
            {
            }
            try
            {
                float boilerPowerMin = float.Parse(exportData.GetField("Boiler2PowerMin"), NumberFormatInfo.CurrentInfo);
                if (boilerPowerMin > 0 && boilerPowerMin < boilerPowerSum)
                {
                    boilerPowerSum = boilerPowerMin;
                }
            }
            catch
            {
            }
            try
            {
                float boilerPowerMin = float.Parse(exportData.GetField("Boiler3PowerMin"), NumberFormatInfo.CurrentInfo);
                if (boilerPowerMin > 0 && boilerPowerMin < boilerPowerSum)
                {
                    boilerPowerSum = boilerPowerMin;
                }
            }
            catch
            {
            }

            fields.AddField("BoilerSumPowerMin", boilerPowerSum.ToString());

            // Sum of the three maximum boiler powers, skipping unparsable entries.
            float boilerPowerMaxSum = 0.0f;
            try
            {
                boilerPowerMaxSum += float.Parse(exportData.GetField("Boiler1PowerMax"), NumberFormatInfo.CurrentInfo);
            }
            catch
            {
            }
            try
            {
                boilerPowerMaxSum += float.Parse(exportData.GetField("Boiler2PowerMax"), NumberFormatInfo.CurrentInfo);
            }
            catch
            {
            }
            try
            {
                boilerPowerMaxSum += float.Parse(exportData.GetField("Boiler3PowerMax"), NumberFormatInfo.CurrentInfo);
            }
            catch
            {
            }

            fields.AddField("BoilerSumPowerMax", boilerPowerMaxSum.ToString());

            // Cleared by any failed plausibility result below. It decides between message 18069
            // and the success path at the end.
            bool bIsOkay = true;

            // NormInnentemperatur is "20" when the current culture's LCID is 0x0c07 and "19"
            // otherwise. GetAllFields uses the same rule for the heat-load text.
            fields.AddField("NormInnentemperatur", CultureInfo.CurrentCulture.LCID == 0x0c07 ? "20" : "19");

            // The BImSchV note is added only for LCID 0x0407.
            if (CultureInfo.CurrentCulture.LCID == 0x0407)
            {
                fields.AddField("BImSchV", "(nach BImSchV Messung)");
            }

            // Collected error and hint texts are shown once in a message box and also stored for
            // the form.
            if (strRemarks.Length != 0)
            {
                string strCaption = Localize.GetText(m_rm, "EMonError.Caption");
                TMessageBox.Show(strRemarks, strCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                fields.AddField("RemarksShortAnalysis", strRemarks);
            }

            // The count is read once before the loop, so the bound does not grow as Check. and
            // Comment. fields are added inside it.
            for (int i = 0, n = fields.Count; i < n; i++)
            {
                string strFieldName = fields.GetFieldName(i);
                // Plausibility fields are mapped by name suffix alone, whatever their value.
                // "PlausibilitaetsPruefungSensorAussentempOkay" becomes "Check.SensorAussentemp"
                // with the localized OK text. A Falsch suffix gives the error text and clears
                // bIsOkay, and any other suffix, such as NichtVorhanden, leaves "-".
                if (strFieldName.StartsWith("PlausibilitaetsPruefung"))
                {
                    string strValue = "-";
                    if (strFieldName.EndsWith("Okay"))
                    {
                        strValue = Localize.GetText(m_rm, "EMon.PlausibilityOkay");
                    }
                    if (strFieldName.EndsWith("Falsch"))
                    {
                        bIsOkay = false;
                        strValue = Localize.GetText(m_rm, "EMon.Error");
                    }
                    fields.AddField("Check." + strFieldName.Replace("PlausibilitaetsPruefung", string.Empty).
                        Replace("Falsch", string.Empty).Replace("Okay", string.Empty).Replace("NichtVorhanden", string.Empty), strValue);
                }
                else
                {
                    // A Falsch field set to "1" gets a comment made of its own resource text plus
                    // the matching Empf recommendation, plus an Expert line. For example,
                    // "VerlustAbgasFalsch" yields Comment.VerlustAbgasFalsch and
                    // Comment.VerlustAbgasExpert. Without a resource text, nothing is added.
                    if (strFieldName.EndsWith("Falsch") && fields.GetField(i) == "1")
                    {
                        string strText = m_rm.GetString("EMon." + strFieldName);
                        if (strText != null)
                        {
                            fields.AddField("Comment." + strFieldName, strText + " " + Localize.GetText(m_rm, "EMon." + strFieldName.Replace("Falsch", "Empf")));
                            fields.AddField("Comment." + strFieldName.Replace("Falsch", "Expert"), Localize.GetText(m_rm, "Label.ExpertAnalyse.Text"));
                        }
                    }
                    // An Okay field set to "1" fills the same Comment.<base>Falsch slot with the
                    // OK text, so the form has one comment position per check.
                    if (strFieldName.EndsWith("Okay") && fields.GetField(i) == "1")
                    {
                        fields.AddField("Comment." + strFieldName.Replace("Okay", "Falsch"), Localize.GetText(m_rm, "EMon.Okay"));
                    }
                    // A KeineAngabe field set to "1" also fills the Falsch slot: with its own
                    // resource text when that is present and non-empty, otherwise with the generic
                    // EMon.KeineAngabe text.
                    if (strFieldName.EndsWith("KeineAngabe") && fields.GetField(i) == "1")
                    {
                        bool bIsEmpty = true;
                        string strText = m_rm.GetString("EMon." + strFieldName);
                        if (strText != null && strText.Length > 0)
                        {
                            fields.AddField("Comment." + strFieldName.Replace("KeineAngabe", "Falsch"), strText);
                            bIsEmpty = false;
                        }
                        if (bIsEmpty)
                        {
                            fields.AddField("Comment." + strFieldName.Replace("KeineAngabe", "Falsch"), Localize.GetText(m_rm, "EMon.KeineAngabe"));
                        }
                    }
                    // The dimensioning results end in Ueberdimensionierung or Unterdimensionierung
                    // rather than Falsch, so the suffix tests above skip them. Here the name
                    // alone, without a value check, adds the comment and its Expert line.
                    if (strFieldName == "DimensionKesselFalschUeberdimensionierung" || strFieldName == "DimensionKesselFalschUnterdimensionierung")
                    {
                        fields.AddField("Comment.DimensionKesselFalsch", Localize.GetText(m_rm, "EMon." + strFieldName) + " " + Localize.GetText(m_rm, "EMon.DimensionKesselEmpf"));
                        fields.AddField("Comment.DimensionKesselExpert", Localize.GetText(m_rm, "Label.ExpertAnalyse.Text"));
                    }
                    if (strFieldName == "LeistungBrennerFalschUeberdimensionierung" || strFieldName == "LeistungBrennerFalschUnterdimensionierung")
                    {
                        fields.AddField("Comment.LeistungBrennerFalsch", Localize.GetText(m_rm, "EMon." + strFieldName) + " " + Localize.GetText(m_rm, "EMon.EmmissionBrennerEmpf"));
                        fields.AddField("Comment.LeistungBrennerExpert", Localize.GetText(m_rm, "Label.ExpertAnalyse.Text"));
                    }
                    if (strFieldName == "DimensionStationFalschUeberdimensionierung" || strFieldName == "DimensionStationFalschUnterdimensionierung")
                    {
                        fields.AddField("Comment.DimensionStationFalsch", Localize.GetText(m_rm, "EMon." + strFieldName) + " " + Localize.GetText(m_rm, "EMon.DimensionStationEmpf"));
                        fields.AddField("Comment.DimensionStationExpert", Localize.GetText(m_rm, "Label.ExpertAnalyse.Text"));
                    }
                }
            }

            // The burner range used in the plausibility texts comes from the last measured boiler.
            // If boilers 1 and 3 are both flagged, burner 3's range is used.
            string burnerPowerRangeMin = string.Empty;
            string burnerPowerRangeMax = string.Empty;
            if (exportData.GetField("Boiler1Measured") == "1")
            {
                burnerPowerRangeMin = exportData.GetField("Burner1PowerMin");
                burnerPowerRangeMax = exportData.GetField("Burner1PowerMax");
            }
            if (exportData.GetField("Boiler2Measured") == "1")
            {
                burnerPowerRangeMin = exportData.GetField("Burner2PowerMin");
                burnerPowerRangeMax = exportData.GetField("Burner2PowerMax");
            }
            if (exportData.GetField("Boiler3Measured") == "1")
            {
                burnerPowerRangeMin = exportData.GetField("Burner3PowerMin");
                burnerPowerRangeMax = exportData.GetField("Burner3PowerMax");
            }

            // Vorab einige Felder abfragen
            string burnerPowerDayCorrected = fields.GetField("TagBrennstoffLeistung");
            // These raw strings from the parsed result are read once and then inserted into the
            // texts below.
            string burnerPowerHourCorrected = fields.GetField("StundeBrennstoffLeistung");
            string volumeBandMinDay = fields.GetField("TagPlausibleVolumentromVsAnschlussleistungMin");
            string volumeBandMaxDay = fields.GetField("TagPlausibleVolumentromVsAnschlussleistungMax");
            string buildingPowerDayUnCorrected = fields.GetField("TagPlausibleHeizlastVsBrennstoffleistungMin");
            string buildingPowerDayCorrected = fields.GetField("TagPlausibleHeizlastVsBrennstoffleistungMax");
            string burnerPowerDayUncorectedMin = fields.GetField("TagPlausibleHeizlastVsAktuelleBrennerleistungMin");
            string burnerPowerDayUncorectedMax = fields.GetField("TagPlausibleHeizlastVsAktuelleBrennerleistungMax");
            string buildingPowerDay = fields.GetField("TagHeizlast");
            string efficiencyDay = fields.GetField("TagNutzungsgrad");
            string efficiencyDayMin = fields.GetField("TagPlausiblerNutzungsgradMin");
            string efficiencyDayMax = fields.GetField("TagPlausiblerNutzungsgradMax");
            string efficiencyHour = fields.GetField("StundenMessungNutzungsgrad");
            string efficiencyHourMin = fields.GetField("StundePlausiblerNutzungsgradMin");
            string efficiencyHourMax = fields.GetField("StundePlausiblerNutzungsgradMax");

            // Reset so that this text stays empty when neither the day nor the hour burner check
            // reports a result.
            fields.SetField("PlausiBrennstoffleistung", string.Empty);

            // Both inputs stay 0 when missing or unparsable. Convert.ToSingle reads them with the
            // current culture, which matches the separator swap done while parsing.
            float flowActual = 0.0f;
            float powerRequired = 0.0f;
            try
            {
                flowActual = Convert.ToSingle(fields.GetField("MittlererVolumenStrom"));
            }
            catch
            {
            }
            try
            {
                powerRequired = Convert.ToSingle(fields.GetField("TagHeizlast"));
            }
            catch
            {
            }

            // Ratio of mean volume flow to day heat load with two decimals; for example, 12 and 8
            // give 1.50 in the current culture's format.
            string computedPower = string.Empty;
            try
            {
                computedPower = (flowActual / powerRequired).ToString("F2");
            }
            catch
            {
            }

            // Each message joins two localized templates. "#" in the first takes the computed
            // value, and "#1" and "#2" in the second take the band limits. The templates are
            // filled separately, so the "#" replacement cannot touch the numbered placeholders.
            if (fields.GetField("TagPlausibleVolumentromVsAnschlussleistungOkay") == "1")
            {
                fields.SetField("PlausiVolumentromVsAnschlussleistung", Localize.GetText(m_rm, "Label.ComputedSystemPower.Text").Replace("#", computedPower) + " " +
					Localize.GetText(m_rm, "Label.VolumenstromOK.Text").Replace("#1", volumeBandMinDay).Replace("#2", volumeBandMaxDay));
            }

            if (fields.GetField("TagPlausibleVolumentromVsAnschlussleistungFalsch") == "1")
            {
                bIsOkay = false;
                fields.SetField("PlausiVolumentromVsAnschlussleistung", Localize.GetText(m_rm, "Label.ComputedSystemPower.Text").Replace("#", computedPower) + " " + 
					Localize.GetText(m_rm, "Label.VolumenstromNotOK.Text").Replace("#1", volumeBandMinDay).Replace("#2", volumeBandMaxDay));
            }

            // The day and hour burner checks write the same field. When both report, the hour
            // result, set later, is the one kept.
            if (fields.GetField("TagPlausibleBrennstoffleistungVsBrennerleistungsbereichOkay") == "1")
            {
                fields.SetField("PlausiBrennstoffleistung", Localize.GetText(m_rm, "Label.ComputedBurnerPower.Text").Replace("#", burnerPowerDayCorrected) + " " + 
					Localize.GetText(m_rm, "Label.BurnerPowerOK.Text").Replace("#1", burnerPowerRangeMin).Replace("#2", burnerPowerRangeMax));
            }

            if (fields.GetField("TagPlausibleBrennstoffleistungVsBrennerleistungsbereichFalsch") == "1")
            {
                bIsOkay = false;
                fields.SetField("PlausiBrennstoffleistung", Localize.GetText(m_rm, "Label.ComputedBurnerPower.Text").Replace("#", burnerPowerDayCorrected) + " " + 
					Localize.GetText(m_rm, "Label.BurnerPowerFailure.Text").Replace("#1", burnerPowerRangeMin).Replace("#2", burnerPowerRangeMax) +
					" " + Localize.GetText(m_rm, "Label.AutoMinMaxBurner.Text") + " " + Localize.GetText(m_rm, "Label.CheckBurnerRange.Text"));
            }

            if (fields.GetField("StundePlausibleBrennstoffleistungVsBrennerleistungsbereichOkay") == "1")
            {
                fields.SetField("PlausiBrennstoffleistung", Localize.GetText(m_rm, "Label.ComputedBurnerPower.Text").Replace("#", burnerPowerHourCorrected) + " " + 
					Localize.GetText(m_rm, "Label.BurnerPowerOK.Text").Replace("#1", burnerPowerRangeMin).Replace("#2", burnerPowerRangeMax));
            }

            if (fields.GetField("StundePlausibleBrennstoffleistungVsBrennerleistungsbereichFalsch") == "1")
            {
                bIsOkay = false;
                fields.SetField("PlausiBrennstoffleistung", Localize.GetText(m_rm, "Label.ComputedBurnerPower.Text").Replace("#", burnerPowerHourCorrected) + " " + 
					Localize.GetText(m_rm, "Label.BurnerPowerFailure.Text").Replace("#1", burnerPowerRangeMin).Replace("#2", burnerPowerRangeMax) +
					" " + Localize.GetText(m_rm, "Label.AutoMinMaxBurner.Text") + " " + Localize.GetText(m_rm, "Label.CheckBurnerRange.Text"));
            }

            // Heat load is checked twice, against fuel power and against current burner power,
            // into the separate fields PlausiHeizlast1 and PlausiHeizlast2.
            if (fields.GetField("TagPlausibleHeizlastVsBrennstoffleistungOkay") == "1")
            {
                fields.SetField("PlausiHeizlast1", Localize.GetText(m_rm, "Label.ComputedHeizlast.Text").Replace("#", buildingPowerDay) + " " + 
					Localize.GetText(m_rm, "Label.PlausiHeizlast1OK.Text").Replace("#1", buildingPowerDayUnCorrected).Replace("#2", buildingPowerDayCorrected));
            }
            if (fields.GetField("TagPlausibleHeizlastVsBrennstoffleistungFalsch") == "1")
            {
                bIsOkay = false;
                fields.SetField("PlausiHeizlast1", Localize.GetText(m_rm, "Label.ComputedHeizlast.Text").Replace("#", buildingPowerDay) + " " + 
					Localize.GetText(m_rm, "Label.PlausiHeizlast1Failure.Text").Replace("#1", buildingPowerDayUnCorrected).Replace("#2", buildingPowerDayCorrected) +
					" " + Localize.GetText(m_rm, "Label.CheckConsumptionData.Text"));

            }
            if (fields.GetField("TagPlausibleHeizlastVsAktuelleBrennerleistungOkay") == "1")
            {
                fields.SetField("PlausiHeizlast2", Localize.GetText(m_rm, "Label.ComputedHeizlast.Text").Replace("#", buildingPowerDay) + " " + 
					Localize.GetText(m_rm, "Label.PlausiHeizlast2OK.Text").Replace("#1", burnerPowerDayUncorectedMin).Replace("#2", burnerPowerDayUncorectedMax));
            }
            if (fields.GetField("TagPlausibleHeizlastVsAktuelleBrennerleistungFalsch") == "1")
            {
                bIsOkay = false;
                fields.SetField("PlausiHeizlast2", Localize.GetText(m_rm, "Label.ComputedHeizlast.Text").Replace("#", buildingPowerDay) + " " + 
					Localize.GetText(m_rm, "Label.PlausiHeizlast2Failure.Text").Replace("#1", burnerPowerDayUncorectedMin).Replace("#2", burnerPowerDayUncorectedMax) +
					" " + Localize.GetText(m_rm, "Label.CheckBurnerPower.Text"));
            }

            // Efficiency follows the same day-then-hour rule. Within each measurement Okay takes
            // precedence over Falsch, and an hour result replaces a day result.
            fields.SetField("PlausiNutzungsgrad", string.Empty);

            if (fields.GetField("TagPlausiblerNutzungsgradOkay") == "1")
            {
                fields.SetField("PlausiNutzungsgrad", Localize.GetText(m_rm, "Label.ComputedNutzungsgrad.Text").Replace("#", efficiencyDay) + " " + 
					Localize.GetText(m_rm, "Label.PlausiNutzungsgradOK.Text").Replace("#1", efficiencyDayMin).Replace("#2", efficiencyDayMax));
            }
            else if (fields.GetField("TagPlausiblerNutzungsgradFalsch") == "1")
            {
                bIsOkay = false;
                fields.SetField("PlausiNutzungsgrad", Localize.GetText(m_rm, "Label.ComputedNutzungsgrad.Text").Replace("#", efficiencyDay) + " " + 
					Localize.GetText(m_rm, "Label.PlausiNutzungsgradFailure.Text").Replace("#1", efficiencyDayMin).Replace("#2", efficiencyDayMax) +
					" " + Localize.GetText(m_rm, "Label.CheckNutzungsgrad.Text"));
            }

            if (fields.GetField("StundePlausiblerNutzungsgradOkay") == "1")
            {
                fields.SetField("PlausiNutzungsgrad", Localize.GetText(m_rm, "Label.ComputedNutzungsgrad.Text").Replace("#", efficiencyHour) + " " + 
					Localize.GetText(m_rm, "Label.PlausiNutzungsgradOK.Text").Replace("#1", efficiencyHourMin).Replace("#2", efficiencyHourMax));
            }
            else if (fields.GetField("StundePlausiblerNutzungsgradFalsch") == "1")
            {
                bIsOkay = false;
                fields.SetField("PlausiNutzungsgrad", Localize.GetText(m_rm, "Label.ComputedNutzungsgrad.Text").Replace("#", efficiencyHour) + " " + 
					Localize.GetText(m_rm, "Label.PlausiNutzungsgradFailure.Text").Replace("#1", efficiencyHourMin).Replace("#2", efficiencyHourMax) +
					" " + Localize.GetText(m_rm, "Label.CheckNutzungsgrad.Text"));
            }

            // Results must be saved before ShowFormular, because it reloads everything from the
            // stored application data through GetAllFields.
            measurement.SetApplicationData(m_strMeasurementID, fields);

            ShowFormular();

            // Any failed check gives message 18069. Otherwise only a run started from the
            // re-analysis button confirms with 18056, so the first run and the run offered on tab
            // entry stay silent.
            if (!bIsOkay)
            {
                Obbera.UI.Errors.Error.showInfo(TabPage, m_rm, 18069);
            }
            else if (sender == m_buttonReCompute)
            {
                 Obbera.UI.Errors.Error.showInfo(TabPage, m_rm, 18056);
            }
        }

        /// <summary>
        /// Switches to the form view and reloads the fields. The report goes back to page 1, and
        /// next is enabled only when the report has more than one page.
        /// </summary>
        private void ShowFormular()
        {
            m_infoBox.Hide();
            m_buttonShortAnalysis.Hide();

            m_formEditControl.Show();
            m_buttonNextPage.Show();
            m_buttonPreviousPage.Show();
            m_buttonZoomIn.Show();
            m_buttonZoomOut.Show();
            m_buttonReCompute.Show();
            m_buttonSavePDF.Show();
            m_buttonPrint.Show();

            m_formEditControl.FieldsData = GetAllFields();
            m_report.ActualPage = 1;
            m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;
            m_buttonPreviousPage.Enabled = false;
        }

        /// <summary>
        /// Grows the zoom by 10 percent, but by at least one step: 5 gives max(6, 5) = 6, and 100
        /// gives max(101, 110) = 110. The value is stored so Init restores it next time.
        /// </summary>
        private void OnZoomIn(Object sender, EventArgs e)
        {
            int iNewZoom = Math.Max(m_report.Zoom + 1, (int)(1.1 * m_report.Zoom));
            m_report.Zoom = iNewZoom;
            m_formEditControl.Invalidate();

            Config config = new Config(m_database);
            config.setValue("FormEditDialog.Zoom", iNewZoom.ToString());
        }

        /// <summary>
        /// Shrinks by dividing by 1.1 and truncating, never below 1: 100 gives 90, and 1 stays 1.
        /// The result is stored like in OnZoomIn.
        /// </summary>
        private void OnZoomOut(Object sender, EventArgs e)
        {
            int iNewZoom = Math.Max(1, (int)(m_report.Zoom / 1.1));
            m_report.Zoom = iNewZoom;
            m_formEditControl.Invalidate();

            Config config = new Config(m_database);
            config.setValue("FormEditDialog.Zoom", iNewZoom.ToString());
        }

        /// <summary>
        /// Advances the page without a range check; the button state set below stops paging at the
        /// last page. FindTopLeftField runs before the redraw.
        /// </summary>
        private void OnNextPage(Object sender, EventArgs e)
        {
            m_report.ActualPage = m_report.ActualPage + 1;
            m_buttonPreviousPage.Enabled = m_report.ActualPage > 1;
            m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;

            m_formEditControl.FindTopLeftField();

            this.m_formEditControl.Invalidate();
        }

        /// <summary>
        /// Mirror of OnNextPage. The previous button is disabled on page 1, which keeps the page
        /// from going below it.
        /// </summary>
        private void OnPreviousPage(Object sender, EventArgs e)
        {
            m_report.ActualPage = m_report.ActualPage - 1;
            m_buttonPreviousPage.Enabled = m_report.ActualPage > 1;
            m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;

            m_formEditControl.FindTopLeftField();

            this.m_formEditControl.Invalidate();
        }

        /// <summary>
        /// Prints one field set, the same data the form shows. If the report has NewFieldsFound set
        /// afterwards, the data template is saved back.
        /// </summary>
        private void OnPrint(Object sender, EventArgs e)
        {
            FieldList[] fieldsData = new FieldList[1];
            fieldsData[0] = GetAllFields();

            m_report.Print(fieldsData, m_dataTable, true);

            if (m_report.NewFieldsFound)
            {
                m_report.SaveTemplate(ReportType.Data, null);
            }
        }

        /// <summary>
        /// Asks for a PDF path, then writes the same data the form shows. The default name is "BA"
        /// + serial padded to eight digits + "-" + start date as yyMMdd + "-" + postcode. Serial
        /// "1234" becomes "00001234", and an empty postcode becomes "00000". Cancelling the dialog
        /// writes nothing.
        /// </summary>
        private void OnSavePDF(Object sender, EventArgs e)
        {
            DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
            string strFormularID = measurement.GetFormularID(m_strMeasurementID);
            FieldList fields = new FieldList();
            DalmeRex.Formular formular = new DalmeRex.Formular(m_database);
            formular.GetFormularDetails(strFormularID, false, fields);
            string strPostCode = fields.GetField("BuildingPostCode");
            if (strPostCode.Length == 0)
            {
                strPostCode = "00000";
            }

            // Here the whole serial text is padded, whereas GetAllFields takes only the first
            // entry of a comma-separated list.
            string strProject = m_strSerialNumber.PadLeft(8, '0') +
                "-" + m_startTime.ToString("yyMMdd") + "-" + strPostCode;

            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.AddExtension = true;
            fileDialog.CheckPathExists = true;
            fileDialog.ValidateNames = true;
            fileDialog.FileName = "BA" + strProject + ".pdf";
            fileDialog.Filter = SydaTia.Localize.GetText(m_rm, "PDFFile") + " (*.pdf) | *.pdf";

            if (fileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            FieldList[] fieldsData = new FieldList[1];
            fieldsData[0] = GetAllFields();

            // Written through the shared report. New fields are saved to the template afterwards,
            // as in OnPrint.
            PDFWriter pdfWriter = new PDFWriter(m_report);
            pdfWriter.SavePDF(fieldsData, m_dataTable, fileDialog.FileName);

            if (m_report.NewFieldsFound)
            {
                m_report.SaveTemplate(ReportType.Data, null);
            }
        }

        /// <summary>
        /// Assembles the field list used by the form, printing, PDF and charts. Formular details
        /// come first, then owner data from Config, then the stored application data, then the
        /// derived texts. Every call reads the database afresh, so edits made elsewhere show up on
        /// the next load.
        /// </summary>
        private FieldList GetAllFields()
        {
            DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
            string strFormularID = measurement.GetFormularID(m_strMeasurementID);
            FieldList fields = new FieldList();
            DalmeRex.Formular formular = new DalmeRex.Formular(m_database);
            formular.GetFormularDetails(strFormularID, false, fields);
            string strPostCode = fields.GetField("BuildingPostCode");
            if (strPostCode.Length == 0)
            {
                strPostCode = "00000";
            }

            // 5.00.2 -> Auftragsnummer verändert sich nachträglich nicht mehr
            // Problem: ein Auftrag > hat mehrere Seriennummern

            string strSerialNumber = m_strSerialNumber;
            // For a list such as "123, 456", only "123" goes into the project number.
            if (m_strSerialNumber.Contains(","))
            {
                string[] concurrentMeasurementsSerialNumber = m_strSerialNumber.Split(',');
                strSerialNumber = concurrentMeasurementsSerialNumber[0].Trim(); //get first serial number as EMon Number
            }

            // Project number: serial padded to eight digits, start date as yyMMdd, and postcode,
            // joined by "-".
            string strProject = strSerialNumber.PadLeft(8, '0') +
                "-" + m_startTime.ToString("yyMMdd") + "-" + strPostCode;

            Config config = new Config(m_database);
            config.FillOwnerData(fields);

            measurement.GetApplicationData(m_strMeasurementID, fields);

            // Times use the current culture: "G" for date and time, and "d" for the short date.
            fields.AddField("MeasurementStartTime", m_timeStart.ToString("G"));
            fields.AddField("MeasurementEndTime", m_timeEnd.ToString("G"));
            fields.AddField("Project", strProject);
            fields.AddField("ProjectDate", m_timeStart.ToString("d"));

            // Fuel text comes from the fuel flags. The checks are independent, so every flag set
            // to "1" adds its own FuelAsText entry.
            if (fields.GetField("IsGasH") == "1")
            {
                fields.AddField("FuelAsText", Localize.GetText(m_rm, "Fuel.NaturalGasH"));
            }
            if (fields.GetField("IsGasL") == "1")
            {
                fields.AddField("FuelAsText", Localize.GetText(m_rm, "Fuel.NaturalGasL"));
            }
            if (fields.GetField("IsPellets") == "1")
            {
                fields.AddField("FuelAsText", Localize.GetText(m_rm, "Fuel.Pellets"));
            }
			if (fields.GetField("IsOil") == "1")
			{
                fields.AddField("FuelAsText", Localize.GetText(m_rm, "Fuel.HeatingOil1"));
			}
			if (fields.GetField("IsPropan") == "1")
            {
                fields.AddField("FuelAsText", Localize.GetText(m_rm, "Fuel.PropaneGas"));
            }
			if (fields.GetField("IsButan") == "1")
            {
                fields.AddField("FuelAsText", Localize.GetText(m_rm, "Fuel.ButaneGas"));
            }
			if (fields.GetField("IsPropanButan") == "1")
			{
                fields.AddField("FuelAsText", Localize.GetText(m_rm, "Fuel.PropaneGas") + " + " + Localize.GetText(m_rm, "Fuel.ButaneGas"));
			}

            // Any AnredeFrau value other than "1", empty included, selects the male salutation.
            // The contact name and a trailing comma follow.
            if (fields.GetField("AnredeFrau") == "1")
            {
                fields.AddField("Salutation", Localize.GetText(m_rm, "Label.SalutationWoman.Text") + " " + fields.GetField("CustomerContactPerson_") + ",");
            }
            else
            {
                fields.AddField("Salutation", Localize.GetText(m_rm, "Label.SalutationMan.Text") + " " + fields.GetField("CustomerContactPerson_") + ",");
            }

            // Indoor temperature for the text, using the same LCID rule as NormInnentemperatur in
            // OnButtonAnalysis.
            string temp = "19";
            if (CultureInfo.CurrentCulture.LCID == 0x0c07)
                temp = "20";

            // BoilerHeatingWater "1" selects the WW variants of the texts. The temperature
            // replaces "#" in the calculation text.
            if (fields.GetField("BoilerHeatingWater") == "1")
            {
                fields.AddField("HeizlastText", Localize.GetText(m_rm, "Label.HeizlastMitWW.Text"));
                fields.AddField("EndenergieverbrauchText", Localize.GetText(m_rm, "Label.EndenergieverbrauchMitWW.Text"));
                fields.AddField("WaermebedarfText", Localize.GetText(m_rm, "Label.WaermebedarfMitWW.Text"));
                fields.AddField("HeizlastBerechnung", Localize.GetText(m_rm, "Label.HeizlastBerechnungMitWW.Text").Replace("#", temp) + " " + Localize.GetText(m_rm, "Label.HeizlastSonne.Text"));
            }
            else
            {
                fields.AddField("HeizlastText", Localize.GetText(m_rm, "Label.HeizlastOhneWW.Text"));
                fields.AddField("EndenergieverbrauchText", Localize.GetText(m_rm, "Label.EndenergieverbrauchOhneWW.Text"));
                fields.AddField("WaermebedarfText", Localize.GetText(m_rm, "Label.WaermebedarfOhneWW.Text"));
                fields.AddField("HeizlastBerechnung", Localize.GetText(m_rm, "Label.HeizlastBerechnungOhneWW.Text").Replace("#", temp) + " " + Localize.GetText(m_rm, "Label.HeizlastSonne.Text"));
            }

            return fields;
        }

        /// <summary>
        /// Answers chart requests by setting e.Chart, and does nothing while no ChartNeeded handler
        /// is attached. An empty parameter is passed on to that handler, and "LOGO" in any case
        /// gives the user logo. Every other value loads fields with GetAllFields: 1, 2, 10 and 11
        /// draw bars, while 101–136, 201–236, 301–307 and 401–416 map to icons. Unknown values
        /// leave e.Chart untouched.
        /// </summary>
        private void OnChartNeeded(Object sender, TChartEventArgs e)
        {
            if (ChartNeeded != null)
            {
                if (e.Parameter.Length == 0)
                {
                    ChartNeeded(sender, e);
                }
                else if (e.Parameter.ToUpper() == "LOGO")
                {
                    Logo logo = new Logo(m_database);
                    e.Chart = logo.UserLogo;
                }
                else
                {
                    // Fields are loaded fresh for every request, so each chart reflects the latest
                    // stored analysis.
                    FieldList fields = GetAllFields();

                    // Efficiency bar running from 100 % down to 50 %, with value (100 -
                    // efficiency) / 50: 90 gives 0.2, and 50 gives 1.0. Type 921 uses the hour
                    // efficiency, other types the day value. Text that is not a whole number fails
                    // ToUInt32, which leaves the value and caption unset.
                    if (e.Parameter == "1")
                    {
                        ColorBand colorBand = new ColorBand();
                        string strEfficiency = fields.GetField((m_iType == 921 ? "StundenMessungNutzungsgrad" : "TagNutzungsgrad"));
                        try
                        {
                            colorBand.Value = (float)(100 - System.Convert.ToUInt32(strEfficiency)) / 50;
                            colorBand.Text = Localize.GetText(m_rm, "Label.DegreeEfficiency.Text") + " " + strEfficiency + " %";
                        }
                        catch
                        {
                        }
                        colorBand.Single = true;
                        colorBand.Labels = new string[] { "100", "90", "80", "70", "60", "50 %" };
                        e.Chart = colorBand.Bitmap;
                    }
                    if (e.Parameter == "2")
                    {
                        // The second range and its footers are drawn only when the LCID is 0x0C07,
                        // and never for type 923.
                        bool washWater = System.Globalization.CultureInfo.CurrentCulture.LCID == 0x0C07;
                        if (m_iType == 923)
                            washWater = false;
                        string strBoilerPowerSet = fields.GetField("TagEinzustellendeKesselLeistung");
                        string strBurnerPowerSet = fields.GetField("TagEinzustellendeBrennerLeistung");
                        string strBoilerNominalPowerSet = fields.GetField("KesselNennLeistung");
                        string strBoilerPowerMin = fields.GetField("BoilerSumPowerMin");
                        string strBoilerPowerMax = fields.GetField("BoilerSumPowerMax");
                        string strBurnerPowerMin = fields.GetField("BurnerSumPowerMin");
                        string strBurnerPowerMax = fields.GetField("BurnerSumPowerMax");
                        string strPowerContracted = fields.GetField("AnschlussleistungFernwaerme");

                        ColorBandEx colorBand = new ColorBandEx();
                        // The scale is the largest parseable value among boiler max, boiler set,
                        // burner max, burner set and contracted power, rounded up to 50, 100, 200,
                        // 500 or 1000 kW with matching labels. For example, 130 kW gives a 200 kW
                        // scale labelled in steps of 25.
                        float fRange = 0.0f;
                        try
                        {
                            float fValue = System.Convert.ToSingle(strBoilerPowerMax);
                            if (fValue > fRange)
                            {
                                fRange = fValue;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            float fValue = System.Convert.ToSingle(strBoilerPowerSet);
                            if (fValue > fRange)
                            {
                                fRange = fValue;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            float fValue = System.Convert.ToSingle(strBurnerPowerMax);
                            if (fValue > fRange)
                            {
                                fRange = fValue;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            float fValue = System.Convert.ToSingle(strBurnerPowerSet);
                            if (fValue > fRange)
                            {
                                fRange = fValue;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            float fValue = System.Convert.ToSingle(strPowerContracted);
                            if (fValue > fRange)
                            {
                                fRange = fValue;
                            }
                        }
                        catch
                        {
                        }

                        if (fRange <= 50.0f)
                        {
                            fRange = 50.0f;
                            colorBand.Labels = new string[] { "0", "10", "20", "30", "40", "50 kW" };
                        }
                        else if (fRange <= 100.0f)
                        {
                            fRange = 100.0f;
                            colorBand.Labels = new string[] { "0", "20", "40", "60", "80", "100 kW" };
                        }
                        else if (fRange <= 200.0f)
                        {
                            fRange = 200.0f;
                            colorBand.Labels = new string[] { "0", "25", "50", "75", "100", "125", "150", "175", "200 kW" };
                        }
                        else if (fRange <= 500.0f)
                        {
                            fRange = 500.0f;
                            colorBand.Labels = new string[] { "0", "100", "200", "300", "400", "500 kW" };
                        }
                        else
                        {
                            // Anything above 500 gets the 1000 kW scale, so values beyond 1000
                            // give ratios above 1.
                            fRange = 1000.0f;
                            colorBand.Labels = new string[] { "0", "200", "400", "600", "800", "1000 kW" };
                        }

                        // The bar marks the boiler power to set as a fraction of the scale; 45 kW
                        // on a 50 kW scale gives 0.9. Only the caption differs for type 923.
                        // ToUInt32 needs a whole number, so a decimal value leaves the bar unset.
                        try
                        {
                            if (m_iType == 923)
                            {
                                colorBand.Value = (float)System.Convert.ToUInt32(strBoilerPowerSet) / fRange;
                                colorBand.Text = Localize.GetText(m_rm, "Label.WashWaterPrimaryPower.Text") + " " + strBoilerPowerSet + " kW";
                            }
                            else
                            {
                                colorBand.Value = (float)System.Convert.ToUInt32(strBoilerPowerSet) / fRange;
                                colorBand.Text = Localize.GetText(m_rm, "Label.RequiredPower.Text") + " " + strBoilerPowerSet + " kW";
                            }
                        }
                        catch
                        {
                        }
                        // First range: burner min-max for type 923, boiler min-max for other
                        // types, each divided by the scale.
                        try
                        {
                            if (m_iType == 923)
                            {
                                colorBand.LowerBound1 = System.Convert.ToSingle(strBurnerPowerMin) / fRange;
                                colorBand.HigherBound1 = System.Convert.ToSingle(strBurnerPowerMax) / fRange;
                            }
                            else
                            {
                                colorBand.LowerBound1 = System.Convert.ToSingle(strBoilerPowerMin) / fRange;
                                colorBand.HigherBound1 = System.Convert.ToSingle(strBoilerPowerMax) / fRange;
                            }
                        }
                        catch
                        {
                        }
                        // Type 932 shows contracted power as its only footer and sets no range
                        // captions. Other types get range captions and, when washWater is set, a
                        // second range and two footers.
                        if (m_iType == 932)
                        {
                            try
                            {
                                colorBand.FooterValue1 = (float)System.Convert.ToUInt32(strPowerContracted) / fRange;
                                colorBand.FooterText1 = Localize.GetText(m_rm, "Label.ContractedPower.Text") + " " + strPowerContracted + " kW";
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            if (washWater)
                            {
                                try
                                {
                                    colorBand.FooterValue1 = (float)System.Convert.ToUInt32(strBurnerPowerSet) / fRange;
                                    colorBand.FooterText1 = Localize.GetText(m_rm, "Label.RequiredPower.Text") + " " + strBurnerPowerSet + " kW";
                                }
                                catch
                                {
                                }
                                try
                                {
                                    colorBand.LowerBound2 = Convert.ToSingle(strBurnerPowerMin) / fRange;
                                    colorBand.HigherBound2 = Convert.ToSingle(strBurnerPowerMax) / fRange;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    colorBand.FooterValue2 = Convert.ToSingle(strBoilerNominalPowerSet) / fRange;
                                    colorBand.FooterText2 = Localize.GetText(m_rm, "Label.NominalPower.Text") + " " + strBoilerNominalPowerSet + " kW";
                                }
                                catch
                                {
                                }
                                colorBand.TextRange2 = Localize.GetText(m_rm, "Label.BurnerPower.Text");
                            }
                            if (m_iType == 923)
                                colorBand.TextRange1 = Localize.GetText(m_rm, "Label.BurnerPower.Text");
                            else
                                colorBand.TextRange1 = Localize.GetText(m_rm, "Label.BoilerPower.Text");
                        }
                        // The finished bitmap is returned through the event arguments.
                        e.Chart = colorBand.Bitmap;
                    }
                    if (e.Parameter == "10")
                    {
                        string strValue = fields.GetField("TagMessungGebaeudeEffizienzgrad");
                        ColorBand colorBand = new ColorBand();
                        try
                        {
                            // Building efficiency on a 0–6 scale: value / 6, held below 1, so 3
                            // gives 0.5 and 7 gives 0.99.
                            float value = Convert.ToSingle(strValue, NumberFormatInfo.CurrentInfo) / 6;
                            if (value >= 1)
                            {
                                value = (float)0.99;
                            }
                            colorBand.Value = value;
                        }
                        catch
                        {
                        }
                        colorBand.Single = true;
                        // Type 923 uses a per-person caption and labels without the measured
                        // value, and other types use the building caption with the value.
                        if (m_iType == 923)
                        {
                            colorBand.Text = Localize.GetText(m_rm, "Label.WashWaterEfficiency.Text");
                            colorBand.Labels = new string[] { "0", "2,5", "5", "7,5", "10", "12,5", "15 kWh / Person" };
                        }
                        else
                        {
                            colorBand.Text = Localize.GetText(m_rm, "Label.BuildingEfficiency.Text") + " " + strValue + " W/(m²K)";
                            colorBand.Labels = new string[] { "0", "1", "2", "3", "4", "5", "6 W/(m²K)" };
                        }
                        e.Chart = colorBand.Bitmap;
                    }
                    if (e.Parameter == "11")
                    {
                        string strValueFooter = fields.GetField("TagMessungWaermebedarf");
                        string strValue = fields.GetField("EndEnergieVerbrauchM2a");
                        ColorBand colorBand = new ColorBand();

                        // Both bars use a 0–400 scale capped at 0.99: 200 gives 0.5, and 500 gives
                        // 0.99. The footer shows heat demand, and the main bar shows final energy
                        // use per area.
                        try
                        {
                            float fValueFooter = Convert.ToSingle(strValueFooter, NumberFormatInfo.CurrentInfo) / 400;
                            if (fValueFooter >= 1)
                                fValueFooter = (float)0.99;
                            colorBand.FooterValue = fValueFooter;
                        }
                        catch
                        {
                        }
                        try
                        {
                            float fValue = Convert.ToSingle(strValue, NumberFormatInfo.CurrentInfo) / 400;
                            if (fValue >= 1)
                                fValue = (float)0.99;
                            colorBand.Value = fValue;
                        }
                        catch
                        {
                        }
                        colorBand.Single = true;
                        // Type 923 shows captions without numbers, while other types append the
                        // value and unit.
                        if (m_iType == 923)
                        {
                            colorBand.FooterText = Localize.GetText(m_rm, "Label.HeatRequired.Text");
                            colorBand.Text = Localize.GetText(m_rm, "Label.EnergyConsumption.Text");
                        }
                        else
                        {
                            colorBand.FooterText = Localize.GetText(m_rm, "Label.HeatRequired.Text") + " " + strValueFooter + " kWh/(m²a)";
                            colorBand.Text = Localize.GetText(m_rm, "Label.EnergyConsumption.Text") + " " + strValue + " kWh/(m²a)";
                        }
                        colorBand.Labels = new string[] { "0", "100", "200", "300", "400 kWh/(m²a)" };
                        e.Chart = colorBand.Bitmap;
                    }
                    // Status icons, one per check. 135 and 136 map to the same checks as 112 and
                    // 113.
                    if (e.Parameter == "101")
                    {
                        e.Chart = GetIcon(fields, "DimensionKessel");
                    }
                    if (e.Parameter == "102")
                    {
                        e.Chart = GetIcon(fields, "LeistungBrenner");
                    }
                    if (e.Parameter == "103")
                    {
                        e.Chart = GetIcon(fields, "EmmissionBrenner");
                    }
                    if (e.Parameter == "104")
                    {
                        e.Chart = GetIcon(fields, "VerlustAbgas");
                    }
                    if (e.Parameter == "105")
                    {
                        e.Chart = GetIcon(fields, "TemperaturHeizraum");
                    }
                    if (e.Parameter == "106")
                    {
                        e.Chart = GetIcon(fields, "TemperaturKesselMax");
                    }
                    if (e.Parameter == "107")
                    {
                        e.Chart = GetIcon(fields, "TemperaturSockel");
                    }
                    if (e.Parameter == "108")
                    {
                        e.Chart = GetIcon(fields, "LaufzeitBrenner");
                    }
                    if (e.Parameter == "109")
                    {
                        e.Chart = GetIcon(fields, "TemperaturWW");
                    }
                    if (e.Parameter == "110")
                    {
                        e.Chart = GetIcon(fields, "FrequenzWW");
                    }
                    if (e.Parameter == "111")
                    {
                        e.Chart = GetIcon(fields, "PumpeKessel");
                    }
                    if (e.Parameter == "112")
                    {
                        e.Chart = GetIcon(fields, "PumpeHeizung");
                    }
                    if (e.Parameter == "113")
                    {
                        e.Chart = GetIcon(fields, "PumpeWW");
                    }
                    if (e.Parameter == "114")
                    {
                        e.Chart = GetIcon(fields, "Brennwert");
                    }
                    if (e.Parameter == "115")
                    {
                        e.Chart = GetIcon(fields, "Heizgrenze");
                    }
                    if (e.Parameter == "116")
                    {
                        e.Chart = GetIcon(fields, "TemperaturInnen");
                    }
                    if (e.Parameter == "120")
                    {
                        e.Chart = GetIcon(fields, "SauerstoffKonzentration");
                    }
                    if (e.Parameter == "121")
                    {
                        e.Chart = GetIcon(fields, "AbgasTemperatur");
                    }
                    if (e.Parameter == "130")
                    {
                        e.Chart = GetIcon(fields, "TemperaturVorlaufSystem");
                    }
                    if (e.Parameter == "131")
                    {
                        e.Chart = GetIcon(fields, "TemperaturRuecklaufSystem");
                    }
                    if (e.Parameter == "132")
                    {
                        e.Chart = GetIcon(fields, "SpreizungSystemkreis");
                    }
                    if (e.Parameter == "133")
                    {
                        e.Chart = GetIcon(fields, "DimensionStation");
                    }
                    if (e.Parameter == "134")
                    {
                        e.Chart = GetIcon(fields, "Volumenstrom");
                    }
                    if (e.Parameter == "135")
                    {
                        e.Chart = GetIcon(fields, "PumpeHeizung");
                    }
                    if (e.Parameter == "136")
                    {
                        e.Chart = GetIcon(fields, "PumpeWW");
                    }
                    // Same checks as the 1xx codes, but GetRaldelixLogo returns a bitmap only for
                    // failed checks.
                    if (e.Parameter == "201")
                    {
                        e.Chart = GetRaldelixLogo(fields, "DimensionKessel");
                    }
                    if (e.Parameter == "202")
                    {
                        e.Chart = GetRaldelixLogo(fields, "LeistungBrenner");
                    }
                    if (e.Parameter == "203")
                    {
                        e.Chart = GetRaldelixLogo(fields, "EmmissionBrenner");
                    }
                    if (e.Parameter == "204")
                    {
                        e.Chart = GetRaldelixLogo(fields, "VerlustAbgas");
                    }
                    if (e.Parameter == "205")
                    {
                        e.Chart = GetRaldelixLogo(fields, "TemperaturHeizraum");
                    }
                    if (e.Parameter == "206")
                    {
                        e.Chart = GetRaldelixLogo(fields, "TemperaturKesselMax");
                    }
                    if (e.Parameter == "207")
                    {
                        e.Chart = GetRaldelixLogo(fields, "TemperaturSockel");
                    }
                    if (e.Parameter == "208")
                    {
                        e.Chart = GetRaldelixLogo(fields, "LaufzeitBrenner");
                    }
                    if (e.Parameter == "209")
                    {
                        e.Chart = GetRaldelixLogo(fields, "TemperaturWW");
                    }
                    if (e.Parameter == "210")
                    {
                        e.Chart = GetRaldelixLogo(fields, "FrequenzWW");
                    }
                    if (e.Parameter == "211")
                    {
                        e.Chart = GetRaldelixLogo(fields, "PumpeKessel");
                    }
                    if (e.Parameter == "212")
                    {
                        e.Chart = GetRaldelixLogo(fields, "PumpeHeizung");
                    }
                    if (e.Parameter == "213")
                    {
                        e.Chart = GetRaldelixLogo(fields, "PumpeWW");
                    }
                    if (e.Parameter == "214")
                    {
                        e.Chart = GetRaldelixLogo(fields, "Brennwert");
                    }
                    if (e.Parameter == "215")
                    {
                        e.Chart = GetRaldelixLogo(fields, "Heizgrenze");
                    }
                    if (e.Parameter == "216")
                    {
                        e.Chart = GetRaldelixLogo(fields, "TemperaturInnen");
                    }
                    if (e.Parameter == "220")
                    {
                        e.Chart = GetRaldelixLogo(fields, "SauerstoffKonzentration");
                    }
                    if (e.Parameter == "221")
                    {
                        e.Chart = GetRaldelixLogo(fields, "AbgasTemperatur");
                    }
                    if (e.Parameter == "230")
                    {
                        e.Chart = GetRaldelixLogo(fields, "TemperaturVorlaufSystem");
                    }
                    if (e.Parameter == "231")
                    {
                        e.Chart = GetRaldelixLogo(fields, "TemperaturRuecklaufSystem");
                    }
                    if (e.Parameter == "232")
                    {
                        e.Chart = GetRaldelixLogo(fields, "SpreizungSystemkreis");
                    }
                    if (e.Parameter == "233")
                    {
                        e.Chart = GetRaldelixLogo(fields, "DimensionStation");
                    }
                    if (e.Parameter == "234")
                    {
                        e.Chart = GetRaldelixLogo(fields, "Volumenstrom");
                    }
                    if (e.Parameter == "235")
                    {
                        e.Chart = GetRaldelixLogo(fields, "PumpeHeizung");
                    }
                    if (e.Parameter == "236")
                    {
                        e.Chart = GetRaldelixLogo(fields, "PumpeWW");
                    }
                    // Icons for the plausibility results written by the analysis, through their
                    // Okay and Falsch suffixes.
                    if (e.Parameter == "301")
                    {
                        e.Chart = GetIcon(fields, "TagPlausiblerNutzungsgrad");
                    }
                    if (e.Parameter == "302")
                    {
                        e.Chart = GetIcon(fields, "StundePlausiblerNutzungsgrad");
                    }
                    if (e.Parameter == "303")
                    {
                        e.Chart = GetIcon(fields, "TagPlausibleBrennstoffleistungVsBrennerleistungsbereich");
                    }
                    if (e.Parameter == "304")
                    {
                        e.Chart = GetIcon(fields, "StundePlausibleBrennstoffleistungVsBrennerleistungsbereich");
                    }
                    if (e.Parameter == "305")
                    {
                        e.Chart = GetIcon(fields, "TagPlausibleHeizlastVsBrennstoffleistung");
                    }
                    if (e.Parameter == "306")
                    {
                        e.Chart = GetIcon(fields, "TagPlausibleHeizlastVsAktuelleBrennerleistung");
                    }
                    if (e.Parameter == "307")
                    {
                        e.Chart = GetIcon(fields, "TagPlausibleVolumentromVsAnschlussleistung");
                    }
                    // Sensor checks from the PlausibilitaetsPruefung fields, the same names that
                    // the Check. entries in OnButtonAnalysis are built from.
                    if (e.Parameter == "401")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorAussentemp");
                    }
                    if (e.Parameter == "402")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorInnentemp");
                    }
                    if (e.Parameter == "403")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorRaumfeuchte");
                    }
                    if (e.Parameter == "404")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorVorlaufKessel");
                    }
                    if (e.Parameter == "405")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorRuecklaufKessel");
                    }
                    if (e.Parameter == "406")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorVorlaufHeizung");
                    }
                    if (e.Parameter == "407")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorRuecklaufHeizung");
                    }
                    if (e.Parameter == "408")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorVorlaufSpeicher");
                    }
                    if (e.Parameter == "409")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorRuecklaufSpeicher");
                    }
                    if (e.Parameter == "410")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorO2Konz");
                    }
                    if (e.Parameter == "411")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorCOKonz");
                    }
                    if (e.Parameter == "412")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorAbgastemp");
                    }
                    if (e.Parameter == "413")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorVerbrennungslufttemp");
                    }
                    if (e.Parameter == "414")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorDurchfluss");
                    }
                    if (e.Parameter == "415")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorVorlaufSystem");
                    }
                    if (e.Parameter == "416")
                    {
                        e.Chart = GetIcon(fields, "PlausibilitaetsPruefungSensorRuecklaufSystem");
                    }
                }
            }
        }

        /// <summary>
        /// Picks a status bitmap from one check's suffixed fields, in priority order. Any failure
        /// (Falsch, FalschUeberdimensionierung or FalschUnterdimensionierung) gives the error
        /// bitmap even when Okay is also "1"; then Okay; then KeineAngabe. With none set, the
        /// result is null and the chart slot stays empty.
        /// </summary>
        private Bitmap GetIcon(FieldList fields, string strField)
        {
            if (fields.GetField(strField + "Falsch") == "1")
            {
                return (Bitmap)m_rm.GetObject("Bitmap.Error");
            }
            if (fields.GetField(strField + "FalschUeberdimensionierung") == "1")
            {
                return (Bitmap)m_rm.GetObject("Bitmap.Error");
            }
            if (fields.GetField(strField + "FalschUnterdimensionierung") == "1")
            {
                return (Bitmap)m_rm.GetObject("Bitmap.Error");
            }
            if (fields.GetField(strField + "Okay") == "1")
            {
                return (Bitmap)m_rm.GetObject("Bitmap.OK");
            }
            if (fields.GetField(strField + "KeineAngabe") == "1")
            {
                return (Bitmap)m_rm.GetObject("Bitmap.Unknown");
            }
            return null;
        }

        /// <summary>
        /// Returns the Bitmap.Raldelix resource for the same three failure suffixes GetIcon checks,
        /// and null otherwise, so it appears only next to failed checks.
        /// </summary>
        private Bitmap GetRaldelixLogo(FieldList fields, string strField)
        {
            if (fields.GetField(strField + "Falsch") == "1")
            {
                return (Bitmap)m_rm.GetObject("Bitmap.Raldelix");
            }
            if (fields.GetField(strField + "FalschUeberdimensionierung") == "1")
            {
                return (Bitmap)m_rm.GetObject("Bitmap.Raldelix");
            }
            if (fields.GetField(strField + "FalschUnterdimensionierung") == "1")
            {
                return (Bitmap)m_rm.GetObject("Bitmap.Raldelix");
            }
            return null;
        }

        /// <summary>
        /// Leaving this tab calls InvalidateBitmap on the edit control, and entering it reloads the
        /// fields so edits on other tabs show. If data changed and the user confirms question
        /// 18064, the analysis reruns with this tab as sender, so the 18056 confirmation is not
        /// shown.
        /// </summary>
        private void OnSelectedTabChanged(Object sender, SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab == this)
            {
                m_formEditControl.InvalidateBitmap();
            }
            if (e.Tab == this)
            {
                m_formEditControl.FieldsData = GetAllFields();
                m_formEditControl.Focus();

                if (m_bDataChanged)
                {
                    if (Obbera.UI.Errors.Error.showQuestion(m_rm, 18064))
                    {
                        OnButtonAnalysis(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Only sets the flag. The re-analysis question is asked on the next entry into this tab,
        /// and the flag is cleared once an analysis passes its row check.
        /// </summary>
        public override void DataChanged()
        {
            m_bDataChanged = true;
        }
    }
}
