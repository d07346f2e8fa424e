/*
 * Provides the output and helper actions of the measurement view: filling report fields for one
 * instrument's protocol, exporting the measurement as a PDF/XPS report, image, print, clipboard
 * text or Excel file, and building the results grid. Export actions follow one pattern: ask the
 * user through a dialog, return silently on cancel, then write the output. The PDF report path
 * uses OnChartNeeded to supply the logo, score bands or the current graph whenever the template
 * asks for a chart. FillResults rebuilds m_dataResults from m_dataTable, fills the range
 * accumulator arrays, and recomputes the splitter height m_splitPos. The reorder action rewrites
 * the stored measurement and then reloads the module.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Section;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using SydaTia;
using DalmeRex;
using ElnoRex;
using BrateVan;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Graph;

namespace Obbera.Modul.Measurement
{
  public partial class ViewMeasurement : Interface
  {
    #region private Hilfsmethoden

    /// <summary>
    /// Maps a reading-precision text to a numeric format string, for example "0.01" to "F2". Any
    /// other value, including "1" or "0.0001", falls back to "F0".
    /// </summary>
    private string GetPrecision(string strReadPrecision)
    {
      string format = "F0";
      if (strReadPrecision == "0.1")
        format = "F1";
      if (strReadPrecision == "0.01")
        format = "F2";
      if (strReadPrecision == "0.001")
        format = "F3";
      return format;
    }

    #endregion private Hilfsmethoden

    #region private Methoden

    /// <summary>
    /// Writes the test result, connection type, test type, test medium, serviceability and leakage
    /// into the first page of the report field list. Each block is skipped when its value is unset:
    /// a negative m_iTestPassed, an empty string, or float.MinValue for the leakage.
    /// </summary>
    private void GetAllT324Fields(FieldList[] dataFieldPages)
    {
      // Only 0 or 1 are accepted here; any other non-negative value throws instead of leaving the
      // checkboxes unset.
      if ((int) m_iTestPassed >= 0)
      {
        switch (m_iTestPassed)
        {
          case 0:
            dataFieldPages[0].SetField("MeasurementTestPassed", "0");
            dataFieldPages[0].SetField("MeasurementTestFailed", "1");
            break;
          case 1:
            dataFieldPages[0].SetField("MeasurementTestPassed", "1");
            dataFieldPages[0].SetField("MeasurementTestFailed", "0");
            break;
          default:
            throw new Exception("unexpected case for m_iTestPassed=" + m_iTestPassed);
        }
      }
      // The connection and test-type texts are copied as they are; empty strings leave the
      // template fields untouched.
      if (m_strConnectionToPipeline != string.Empty)
      {
        dataFieldPages[0].SetField("MeasurementConnectionTypeToPipe", m_strConnectionToPipeline);
      }
      // Prfungsart
      if (m_strTestType != string.Empty)
      {
        dataFieldPages[0].SetField("MeasurementTestType", m_strTestType);
      }
      // Prfungsmedium
      if (m_strTestMedium != string.Empty)
      {
        // Any non-empty medium text is reported as "other". The four fixed medium checkboxes are
        // cleared explicitly, so only the free-text field and the Other box show up.
        dataFieldPages[0].SetField("MeasurementTestMediumOther", "1");
        dataFieldPages[0].SetField("MeasurementTestMediumCarbonDioxide", "0");
        dataFieldPages[0].SetField("MeasurementTestMediumNitrogen", "0");
        dataFieldPages[0].SetField("MeasurementTestMediumNaturalGas", "0");
        dataFieldPages[0].SetField("MeasurementTestMediumAir", "0");
        dataFieldPages[0].SetField("MeasurementTestMedium", m_strTestMedium);
      }

      // Only applies for locale ID 3079 and when no pipeline type is set. Instruments whose name
      // contains "324" or "314" then count as a supply line, so the serviceability and leakage
      // fields below get a target.
      if (m_iPipelineType == PipelineType.Not_Defined && Localize.Location.LCID == 3079)
      {
        //ElnoRex activatition screen gets no info of choosen pipeline type. Setting here a default value for a missing case
        if (m_strInstrument.Contains("324") || m_strInstrument.Contains("314"))
          m_iPipelineType = PipelineType.Supply_Line;
      }
      // Must run after the default pipeline type above, because the field names it builds depend
      // on that type.
      SetServiceabiltyFields(m_iServiceability, m_iPipelineType, ref dataFieldPages);
      // float.MinValue marks "no leakage measured". Otherwise the rate is formatted with two
      // decimals, and the pipeline type picks the single field it goes into. Not_Defined writes
      // nothing.
      if (m_fLeakageRate != float.MinValue)
      {
        string leakage = m_fLeakageRate.ToString("F2");
        switch (m_iPipelineType)
        {
          case PipelineType.Supply_Line:
            dataFieldPages[0].SetField("LeakageLiterPerHourSupplyLine", leakage);
            break;
          case PipelineType.Distribution_Line:
            dataFieldPages[0].SetField("LeakageLiterPerHourDistributionLine", leakage);
            break;
          case PipelineType.Supply_And_Distribution_Lines:
            dataFieldPages[0].SetField("LeakageLiterPerHourBothLines", leakage);
            break;
        }
      }
    }

    /// <summary>
    /// Builds checkbox field names from "Serviceability" plus a state suffix plus a pipe suffix.
    /// For example, Full with Supply_Line clears the four ...SupplyLine boxes, then sets
    /// ServiceabilityFullSupplyLine and ServiceabilityFull to "1". An unknown serviceability writes
    /// nothing. An unknown pipe type writes only the general box without a pipe suffix.
    /// </summary>
    private void SetServiceabiltyFields(Serviceability m_iServiceability, PipelineType pipeType,
                                        ref FieldList[] dataFieldPages)
    {
      string pipeString = GetPipeLineTypeString(pipeType);
      string serviceabiltyString = GetServiceAbilityStringPrefix(m_iServiceability);
      if (serviceabiltyString != "")
      {
        if (pipeString != "")
        {
          // The four per-pipe boxes are reset first so that only the chosen state ends up checked
          // for this pipe type.
          dataFieldPages[0].SetField("Serviceability" + "TwelveMonths" + pipeString, "0");
          dataFieldPages[0].SetField("Serviceability" + "FourWeeks" + pipeString, "0");
          dataFieldPages[0].SetField("Serviceability" + "None" + pipeString, "0");
          dataFieldPages[0].SetField("Serviceability" + "Full" + pipeString, "0");
          dataFieldPages[0].SetField("Serviceability" + serviceabiltyString + pipeString, "1");
        }
        // The general box is set but the other general boxes are not cleared here.
        dataFieldPages[0].SetField("Serviceability" + serviceabiltyString, "1");
      }
    }

    /// <summary>
    /// Returns the field-name suffix for a pipeline type, or an empty string for Not_Defined or any
    /// other value. Callers treat an empty string as "do not write pipe-specific fields".
    /// </summary>
    private string GetPipeLineTypeString(PipelineType pipeType)
    {
      switch (pipeType)
      {
        case PipelineType.Supply_And_Distribution_Lines:
          return "BothLines";
        case PipelineType.Distribution_Line:
          return "DistributionLine";
        case PipelineType.Supply_Line:
          return "SupplyLine";
        default:
          return "";
      }
    }

    /// <summary>
    /// Returns the field-name part for a serviceability state; the within-weeks and within-months
    /// states map to "FourWeeks" and "TwelveMonths". An empty string means no serviceability is
    /// known.
    /// </summary>
    private string GetServiceAbilityStringPrefix(Serviceability m_iServiceability)
    {
      switch (m_iServiceability)
      {
        case Serviceability.Full:
          return "Full";
        case Serviceability.WithInWeeks:
          return "FourWeeks";
        case Serviceability.WithInMonths:
          return "TwelveMonths";
        case Serviceability.Unserviceable:
          return "None";
      }
      return "";
    }

    /// <summary>
    /// Returns the localized "yes" only when the flag equals 1; 0 and any other value give "no".
    /// </summary>
    private string GetPipelineCompressionConnectors()
    {
      string pipeCompConnectors = Localize.GetText(m_rm, "no");
      if (m_iPipelineCompressionConnectors == 1)
        pipeCompConnectors = Localize.GetText(m_rm, "yes");
      return pipeCompConnectors;
    }

    /// <summary>
    /// Produces the measurement report. The order is: choose the template type, persist pending
    /// edits, resolve the template, ask for the file, load the template, write the file, and
    /// optionally save the template back. Every cancel or failed step returns without writing a
    /// file.
    /// </summary>
    private void OnSavePDF(object sender, EventArgs e)
    {
      // Dialog PDF-Template
      SelectReportTemplateDialog dlg = new SelectReportTemplateDialog(m_rm, m_database,m_programType);
      // Preselects the measurement's own type, so a plain OK uses the template that matches the
      // measurement.
      dlg.SelectedType = m_iType.ToString();

      // A dirty remark and the entry-mask fields are written to the database before the report is
      // generated. The remark goes to m_strActualMeasurementID and the application data to
      // m_strUsedMeasurementID.
      if (dlg.ShowDialog() != DialogResult.OK)
        return;

      // Evtl. Remark speichern
      if (m_textRemark.IsDirty())
      {
        DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
        measurement.UpdateRemark(m_strActualMeasurementID, m_textRemark.Text);
      }

      // Evtl. EntryMask Felder speichern
      if (m_entryInputFields != null)
      {
        FieldList fieldsApplication = new FieldList();
        m_entryInputFields.Read(fieldsApplication);
        DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
        measurement.SetApplicationData(m_strUsedMeasurementID, fieldsApplication);
      }

      // Template-Name bestimmen
      string strTemplateName = "MeasureData." + dlg.SelectedType;
      // Looks for "MeasureData.<type>" first, then "MeasureData.0". If neither exists, error 18028
      // is shown before the file dialog opens.
      DalmeRex.Report report = new DalmeRex.Report(m_database);

      // fallback auf Type 0
      if (!report.IsTemplateAvailable(strTemplateName))
      {
        strTemplateName = "MeasureData.0";
        if (!report.IsTemplateAvailable(strTemplateName))
        {
          Obbera.UI.Errors.Error.showError(m_modulPanel,m_rm, 18028);
          return;
        }
      }
      // Dialog PDF-Datei
      string strDefault = GetDefaultPdfFileName();

      SaveFileDialog dlgFile = new SaveFileDialog();
      dlgFile.AddExtension = true;
      dlgFile.CheckPathExists = true;
      dlgFile.ValidateNames = true;
      dlgFile.FileName = strDefault;
      // Offers PDF and XPS; the chosen file name is passed unchanged to PDFWriter.SavePDF.
      dlgFile.Filter = Localize.GetText(m_rm, "PDFFile") + " (*.pdf) | *.pdf" +
        "|" +
        Localize.GetText(m_rm, "XPSFile") + " (*.xps) | *.xps";

      if (dlgFile.ShowDialog() != DialogResult.OK)
        return;

      // Template einlesen
      TReport treport = new TReport(m_database);
      // The handler must be attached before reading and writing the template, so that chart
      // placeholders (logo, score bands, graph) can be answered during output.
      treport.ChartNeeded += OnChartNeeded;
      // A template that cannot be read aborts silently, without an error message.
      if (!treport.ReadTemplate(strTemplateName, ReportType.Ansi, m_programType))
        return;

      // Bereiche
      treport.Ranges = m_iRanges;

      // Print
      PDFWriter pdfwriter = new PDFWriter(treport);
      // SelectedType is parsed as an integer here, so it must hold a numeric type string.
      pdfwriter.SavePDF(GetAllFields(int.Parse(dlg.SelectedType)), m_dataTable, dlgFile.FileName);

      // evtl. Template updaten
      if (treport.NewFieldsFound && m_programType == ProgramType.easyScreen)
      {
        // Neue Felder im Report gefunden, Template updaten
        // keine FieldList bergeben - alles aus Template
        treport.SaveTemplate(ReportType.Ansi, null);
      }
    }

    // wird gebraucht, wenn die Messung umbenannt wurde, das kann im ObberaEasySoft passieren
    private string GetDefaultPdfFileName()
    {
      // Appends ".pdf" to the type name and collapses a doubled dot, so "Leak." becomes "Leak.pdf"
      // instead of "Leak..pdf". The result is then passed through MakeValidPath.
      string strDefault = this.m_strType + ".pdf";
      strDefault = strDefault.Replace("..pdf", ".pdf");
      return CharsetChecker.MakeValidPath(strDefault);
    }
    /// <summary>
    /// Dialog ffnen
    /// </summary>
    private void OnButtonGraphDialog(object sender, EventArgs e)
    {
      // Opens the graph settings dialog on the shared m_graph instance, so changes apply directly
      // to the displayed graph.
      TGraphDialogEx dlgEx = new TGraphDialogEx(m_graph);
      dlgEx.ShowDialog();
    }
    /// <summary>
    /// Bitmap speichern
    /// </summary>
    private void OnButtonSaveBitmap(object sender, EventArgs e)
    {
      // Dialog Datei
      SaveFileDialog dlgFile = new SaveFileDialog();
      // FilterIndex 1 preselects BMP. The image format is chosen later from the typed extension,
      // not from the selected filter.
      dlgFile.Filter =
        Localize.GetText(m_rm, "Bitmaps.Text") + " (*.bmp)|*.bmp" + "|" +
        Localize.GetText(m_rm, "GIF.Text") + " (*.gif)|*.gif" + "|" +
        Localize.GetText(m_rm, "JPEG.Text") + " (*.jpg, *.jpeg)|*.jpg;*.jpeg" + "|" +
        Localize.GetText(m_rm, "PNG.Text") + " (*.png)|*.png" + "|" +
        Localize.GetText(m_rm, "PDFFile") + " (*.pdf)|*.pdf";
      dlgFile.FilterIndex = 1;
      if (dlgFile.ShowDialog() != DialogResult.OK)
        return;

      // Bitmap holen
      FileInfo file = new FileInfo(dlgFile.FileName);
      // The extension is upper-cased so ".Png" and ".png" both match. Any extension outside the
      // five listed shows error 18053 and saves nothing.
      string strExtension = file.Extension.ToUpper();
      // If the graph cannot render a bitmap, error 18057 is shown before any file is created.
      Bitmap bitmap = m_graph.GetBitmap(true);
      if (bitmap == null)
      {
        Obbera.UI.Errors.Error.showError(m_modulPanel,m_rm, 18057);
        return;
      }
      // BMP, GIF, JPEG, PNG oder PDF?
      if (strExtension == ".BMP")
      {
        bitmap.Save(dlgFile.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
      }
      else if (strExtension == ".GIF")
      {
        bitmap.Save(dlgFile.FileName, System.Drawing.Imaging.ImageFormat.Gif);
      }
      else if (strExtension == ".JPG" || strExtension == ".JPEG")
      {
        bitmap.Save(dlgFile.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
      }
      else if (strExtension == ".PNG")
      {
        bitmap.Save(dlgFile.FileName, System.Drawing.Imaging.ImageFormat.Png);
      }
      else if (strExtension == ".PDF")
      {
        // Builds a one-page A4 PDF with a 30-unit margin on every side and fits the bitmap into
        // the remaining area while keeping its aspect ratio.
        float borderDIN = 30; // Ränder
        Infragistics.Documents.Reports.Report.Report report = new Infragistics.Documents.Reports.Report.Report();
        report.Info.Author = SystemInformation.UserName;
        ISection section = report.AddSection();
        section.PageSize = PageSizes.A4;
        section.PageMargins.All = borderDIN;
        ISectionPage page = section.AddPage();
        // Breite und Hhe Nutzbereich innerhalb der Rnder
        float wNutzbereich = page.Width - (2 * borderDIN);
        float hNutzbereich = page.Height - (2 * borderDIN);
        // Seitenverhltnis und Streckungsfaktor
        float aratio = (float) bitmap.Width / (float) bitmap.Height;
        // sf is the aspect ratio of the usable area. Comparing it with the image ratio decides
        // which side touches the margin.
        float sf = wNutzbereich / hNutzbereich;
        // Grafik einbauen
        Infragistics.Documents.Reports.Graphics.Image image = new Infragistics.Documents.Reports.Graphics.Image(bitmap);
        image.Preferences.Converter = ImageConverters.RGB;
        image.Preferences.Embed = true;
        image.Preferences.Compressor = ImageCompressors.Flate;
        float neueBreite = 0;
        float neueHoehe = 0;
        // Example with a 595 by 842 page: the usable area is 535 by 782 and sf is about 0.684. An
        // 800 by 600 bitmap (ratio 1.333) is wider, so it gets width 535 and height about 401.3.
        if (aratio > sf)
        {
          // Bild ist relativ breiter, daher in X-Richtung auf Nutzbereichbreite ausdehnen
          neueBreite = wNutzbereich;
          neueHoehe = wNutzbereich / aratio;
        }
        else
        {
          // Bild ist relativ hher, in Y-Richtung ausdehnen
          neueBreite = hNutzbereich * aratio;
          neueHoehe = hNutzbereich;
        }
        float neueX = 0;
        float neueY = 0;
        // Position des Bilds zentriert in den Nutzbereich einfgen
        if (neueBreite < wNutzbereich)
          neueX = (wNutzbereich - neueBreite) / 2.0F;
        if (neueHoehe < hNutzbereich)
          neueY = (hNutzbereich - neueHoehe) / 2.0F;
        Infragistics.Documents.Reports.Report.IImage partialImg = page.AddImage(image, neueX, neueY);
        partialImg.Width = new FixedWidth(neueBreite);
        partialImg.Height = new FixedHeight(neueHoehe);
        // Report erzeugen
        report.Publish(dlgFile.FileName, FileFormat.PDF);
      }
      else
      {
        Obbera.UI.Errors.Error.showError(m_modulPanel,m_rm, 18053);
      }
    }
    /// <summary>
    /// Bitmap drucken
    /// </summary>
    private void OnButtonPrintBitmap(object sender, EventArgs e)
    {
      // Prints exactly one page: the dialog range is limited to page 1, and PrintBitmapPage ends
      // the job after its first page.
      PrintDocument doc = new PrintDocument();
      doc.DocumentName = "obbera easysoft";
      doc.PrintPage += PrintBitmapPage;
      PrintDialog dlg = new PrintDialog();
      dlg.Document = doc;
      dlg.AllowSomePages = true;
      dlg.PrinterSettings.FromPage = 1;
      dlg.PrinterSettings.ToPage = 1;
      if (dlg.ShowDialog() != DialogResult.OK)
        return;
      doc.Print();
    }

    /// <summary>
    /// Draws the current graph bitmap into the printer's margin bounds, scaled uniformly and
    /// centered along the axis with spare room. A null bitmap cancels the print job and shows error
    /// 18057.
    /// </summary>
    void PrintBitmapPage(object sender, PrintPageEventArgs ev)
    {
      // Bitmap holen
      Bitmap image = m_graph.GetBitmap(true);
      if (image == null)
      {
        ev.Cancel = true;
        Obbera.UI.Errors.Error.showError(m_modulPanel,m_rm, 18057);
        return;
      }

      // Position, Rand
      System.Drawing.Graphics graph = ev.Graphics;
      RectangleF rcMargin = ev.MarginBounds;

      // Faktoren
      float faktorX = image.Width / rcMargin.Width;
      float faktorY = image.Height / rcMargin.Height;
      if (faktorY > faktorX)
      {
        // The image is limited by height; the spare width is split evenly as randX on the left.
        float randX = (image.Width / faktorX - image.Width / faktorY) / 2;
        RectangleF rc = new RectangleF(rcMargin.X + randX,
                                       rcMargin.Y,
                                       image.Width / faktorY,
                                       image.Height / faktorY);
        graph.DrawImage(image, rc);
      }
      else
      {
        // Example: a 1000 by 500 image in 650 by 900 margins gives factors 1.538 and 0.556. The
        // scaled size is 650 by 325, and randY is (900 - 325) / 2 = 287.5.
        float randY = (image.Height / faktorY - image.Height / faktorX) / 2;
        RectangleF rc = new RectangleF(rcMargin.X,
                                       rcMargin.Y + randY,
                                       image.Width / faktorX,
                                       image.Height / faktorX);
        graph.DrawImage(image, rc);
      }
      ev.HasMorePages = false;
    }

    /// <summary>
    /// Analysis-Dialog ffnen
    /// </summary>
    private void OnButtonReporting(object sender, EventArgs e)
    {
      // The results grid depends on the settings in this dialog. On OK, FillResults rebuilds it
      // and recomputes m_splitPos, and a resize pass follows.
      AnalysisDialog dlg = new AnalysisDialog(m_rm, m_database, m_iType);
      if (dlg.ShowDialog() != DialogResult.OK)
        return;
      FillResults();
      OnResize(this, EventArgs.Empty);
    }

    /// <summary>
    /// Spalten-Reihenfolge ndern
    /// </summary>
    private void OnButtonReorder(object sender, EventArgs e)
    {
      // Column 0 is skipped, so only the value columns can be reordered. Each caption serves as
      // both name and value of the old list.
      FieldList fieldsOld = new FieldList();
      for (int col = 1; col < m_dataTable.Columns.Count; col++)
        fieldsOld.AddField(m_dataTable.Columns[col].Caption, m_dataTable.Columns[col].Caption);

      ChangeColumnsDialog dlg = new ChangeColumnsDialog(m_rm, fieldsOld);
      if (dlg.ShowDialog() != DialogResult.OK)
        return;
      FieldList fieldsNew = dlg.NewColumns();

      // Messung laden (Header + Protocol)
      DalmeRex.Measurement measurement = new DalmeRex.Measurement(m_database);
      DalmeRex.Config config = new DalmeRex.Config(m_database);
      FieldList fieldsHeader = measurement.GetMeasurementDetails(m_strActualMeasurementID,
        config.CheckMeasurementSignature, false);

      // XML-Daten Header + Results (Protocol)
      string strHeader = fieldsHeader.GetField("Protocol");

      // Altes Protocol lschen, nicht in DB bergeben
      fieldsHeader.RemoveField("Protocol");

      // Signatur neu lschen (wird sonst ungltig)
      fieldsHeader.RemoveField("Signature");

      // LastChange and ReplikID are removed too, so the reinserted record does not carry the old
      // values.
      fieldsHeader.RemoveField("LastChange");
      fieldsHeader.RemoveField("ReplikID");

      // Replace
      for (int index = 0; index < fieldsNew.Count; index++)
      {
        string[] strA = fieldsNew.GetFieldName(index).Split(' ');
        string[] strB = fieldsNew.GetField(index).Split(' ');
        if (strA.Length > 1 && strB.Length > 1)
        {
          // <Name>XXX</Name> -> <Name>XXX$NEW$</Name>
          strHeader = strHeader.Replace("<Name>" + strA[1] + "</Name>", "<Name>" + strA[1] + "$NEW$</Name>");
        }
      }
      for (int index = 0; index < fieldsNew.Count; index++)
      {
        string[] strA = fieldsNew.GetFieldName(index).Split(' ');
        string[] strB = fieldsNew.GetField(index).Split(' ');
        if (strA.Length > 1 && strB.Length > 1)
        {
          // <name 1>XXX</name 1> -> <name 1>YYY</name 1>
          strHeader = strHeader.Replace("<Name>" + strA[1] + "$NEW$</Name>", "<Name>" + strB[1] + "</Name>");
        }
      }

      // Delete
      measurement.Delete(m_strActualMeasurementID);

      // Insert
      measurement.Insert(fieldsHeader, strHeader);

      // Reload
      OnLinkModul(ModulIndex.Measurement);
    }

    /// <summary>
    /// Clipboard fllen
    /// </summary>
    private void OnButtonClipboard(object sender, EventArgs e)
    {
      // Builds tab-separated text with CRLF line ends: one header line of all captions, then one
      // line per row. Every cell, including the last, is followed by a tab.
      string strData = string.Empty;
      // Tabellenkopf
      int cols = m_dataTable.Columns.Count;
      for (int col = 0; col < cols; col++)
      {
        strData += m_dataTable.Columns[col].Caption;
        strData += '\t';
      }
      strData += '\r';
      strData += '\n';
      // Tabellenkrper
      foreach (DataRow row in m_dataTable.Rows)
      {
        for (int i = 0; i < cols; i++)
        {
          strData += (string) row[i];
          strData += '\t';
        }
        strData += '\r';
        strData += '\n';
      }

      // The second argument asks the clipboard to keep the data after the application exits. Info
      // message 18006 confirms the copy.
      Clipboard.SetDataObject(strData, true);
      Obbera.UI.Errors.Error.showInfo(m_rm, 18006);
    }

    /// <summary>
    /// Excel-Export
    /// </summary>
    private void OnButtonExportExcel(object sender, EventArgs e)
    {
      // Dateinamen abfragen
      SaveFileDialog dlgFile = new SaveFileDialog();
      // Offers xlsx and xls. Export receives the chosen file name and the current measurement ID;
      // the data is not taken from the grid.
      dlgFile.AddExtension = true;
      dlgFile.CheckPathExists = true;
      dlgFile.ValidateNames = true;
      dlgFile.Filter = Localize.GetText(m_rm, "ExcelFile2007") + " (*.xlsx)|*.xlsx" +
        "|" +
        Localize.GetText(m_rm, "ExcelFile") + " (*.xls) | *.xls";

      var result = dlgFile.ShowDialog();
      if (result != DialogResult.OK)
        return;

      // The wait cursor is shown only while Export runs and is reset afterwards.
      Cursor.Current = Cursors.WaitCursor;

      // Export
      ImportExportXLS.Export(this.m_programType, this.m_database, dlgFile.FileName, this.m_strActualMeasurementID, false, false, null);

      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// Answers chart requests from the report writer by parameter. "LOGO" (case-insensitive)
    /// returns the user logo, and the numeric codes return score bands from m_fieldsData. Anything
    /// else returns the current graph bitmap, in color or not as requested, or null without a
    /// graph.
    /// </summary>
    private void OnChartNeeded(object sender, TChartEventArgs e)
    {
      // Logo
      if (e.Parameter.ToUpperInvariant() == "LOGO")
      {
        Logo logo = new Logo(m_database);
        e.Chart = logo.UserLogo;
        return;
      }

      if (e.Parameter == "3010") // Heizkessel, Anlage, erreichbare Punktzahl
      {
        // Total score on a 0..100 scale: 0.01 * points, so 60 points give a band value of 0.6.
        int points = 0;
        try
        {
          points = int.Parse(m_fieldsData.GetField("Heizungscheck.PunkteSumme"));
          ColorBand band = new ColorBand();
          band.Value = 0.01F * points;
          band.Single = true;
          band.Text = m_fieldsData.GetField("Heizungscheck.PunkteSummeText");
          band.Labels = new string[] {"0", "25", "50", "75", "100"};
          e.Chart = band.Bitmap;
        }
        catch
        {
        }

        return;
      }

      if (e.Parameter == "30101") // Heizkessel, Waermeerzeuger, erreichbare Punktzahl
      {
        int points = 0;
        try
        {
          points = int.Parse(m_fieldsData.GetField("Heizungscheck.PunkteWaermeerzeuger"));
          ColorBand band = new ColorBand();
          // Divided by 48, the top label of this band, so 24 points give 0.5.
          band.Value = points / 48.0F;
          band.Single = true;
          band.Text = m_fieldsData.GetField("Heizungscheck.PunkteWaermeerzeugerText");
          band.Labels = new string[] {"0", "12", "24", "36", "48"};
          e.Chart = band.Bitmap;
        }
        catch
        {
        }

        return;
      }

      if (e.Parameter == "30102") // Heizkessel, Waermeverteilung, erreichbare Punktzahl
      {
        int points = 0;
        try
        {
          points = int.Parse(m_fieldsData.GetField("Heizungscheck.PunkteWaermeverteilung"));
          ColorBand band = new ColorBand();
          // Divided by 37, the band's top label.
          band.Value = points / 37.0F;
          band.Single = true;
          band.Text = m_fieldsData.GetField("Heizungscheck.PunkteWaermeverteilungText");
          band.Labels = new string[] {"0", "37"};
          e.Chart = band.Bitmap;
        }
        catch
        {
        }

        return;
      }

      if (e.Parameter == "30103") // Heizkessel, Waermeuebergabe, erreichbare Punktzahl
      {
        int points = 0;
        try
        {
          points = int.Parse(m_fieldsData.GetField("Heizungscheck.PunkteWaermeuebergabe"));
          ColorBand band = new ColorBand();
          // Divided by 15, the band's top label, so 10 points give about 0.667.
          band.Value = points / 15.0F;
          band.Single = true;
          band.Text = m_fieldsData.GetField("Heizungscheck.PunkteWaermeuebergabeText");
          band.Labels = new string[] {"0", "5", "10", "15"};
          e.Chart = band.Bitmap;
        }
        catch
        {
        }

        return;
      }

      // normales Chart?
      if (m_graph != null)
      {
        e.Chart = m_graph.GetBitmap(e.IsColor);
        return;
      }
      e.Chart = null;
    }

    /// <summary>
    /// Rebuilds the results table from the per-type config flags "MeasureMin.&lt;type&gt;" and
    /// similar. Only the value "1" enables a statistic, and a missing key counts as off. Results
    /// for the whole table come first, then up to three ranges, then an optional block of
    /// statistics across the ranges.
    /// </summary>
    private void FillResults()
    {
      DalmeRex.Config config = new DalmeRex.Config(m_database);
      bool bCheckMin = config.getValue("MeasureMin." + m_iType, "0") == "1";
      bool bCheckMax = config.getValue("MeasureMax." + m_iType, "0") == "1";
      bool bCheckMean = config.getValue("MeasureMean." + m_iType, "0") == "1";
      bool bCheckStdDev = config.getValue("MeasureStdDev." + m_iType, "0") == "1";
      bool bCheckRanges = config.getValue("MeasureRanges." + m_iType, "0") == "1";
      // Clone copies only the schema. Because a fresh table is made on each call, it can be added
      // to the new DataSet below without belonging to an earlier one.
      m_dataResults = m_dataTable.Clone();
      m_dataResults.Rows.Clear();

      int maxcols = m_dataTable.Columns.Count;
      // One accumulator slot per column. Min starts at float.MaxValue and max at float.MinValue; a
      // slot still at its start value is later shown as "-".
      m_fRangesMin = new float[maxcols];
      m_fRangesMax = new float[maxcols];
      m_fRangesMean = new float[maxcols];
      m_fRangesStdDev = new float[maxcols];
      m_iRangesCount = new int[maxcols];
      m_iPrecision = new int[maxcols];
      for (int col = 0; col < maxcols; col++)
      {
        m_fRangesMin[col] = float.MaxValue;
        m_fRangesMax[col] = float.MinValue;
        m_fRangesMean[col] = 0.0F;
        m_fRangesStdDev[col] = 0.0F;
        m_iRangesCount[col] = 0;
        m_iPrecision[col] = 0;
      }

      // Range index 0 covers every row of m_dataTable.
      ComputeResults(m_dataResults, 0, m_dataTable.Rows.Count,0, bCheckMin, bCheckMax, bCheckMean, bCheckStdDev, true);
      int[] iListRanges = null;

      // Bereich 0,...
      if (m_iRanges != null)
      {
        // Listen-Bereiche
        iListRanges = new int[8];
        for (int index = 0;index < iListRanges.Length;index++)
          iListRanges[index] = 0;

        // Bereiche 1,..,3
        for (int range = 0; range < 3; range++)
        {
          // m_iRanges holds pairs per range. A range is only computed when the second value of its
          // pair is positive. For example, if the whole-table part produced 4 rows and range 1
          // adds 4 more, the pair becomes 4,4.
          if (m_iRanges[2 * range + 1] > 0)
          {
            iListRanges[2 * range ] = m_dataResults.Rows.Count;
            ComputeResults(m_dataResults, m_iRanges[2 * range], m_iRanges[2 * range + 1], range + 1, bCheckMin,
                           bCheckMax, bCheckMean, bCheckStdDev, true);
            iListRanges[2 * range + 1] = m_dataResults.Rows.Count - iListRanges[2 * range];
          }
        }

        // Statistik-Bereiche
        if (bCheckRanges)
        {
          // The statistics block starts after the last range rows. Column 0 carries a localized
          // label and the other columns carry the accumulated values.
          iListRanges[6] = m_dataResults.Rows.Count;
          if (bCheckMin)
          {
            DataRow row = m_dataResults.NewRow();
            row[0] = Localize.GetText(m_rm, "Label.MinRanges.Text");
            for (int col = 1; col < maxcols; col++)
            {
              if (m_fRangesMin[col] == float.MaxValue)
                row[col] = "-";
              else
                row[col] = m_fRangesMin[col].ToString("F" + m_iPrecision[col]);
            }
            m_dataResults.Rows.Add(row);
          }
          if (bCheckMax)
          {
            DataRow row = m_dataResults.NewRow();
            row[0] = Localize.GetText(m_rm, "Label.MaxRanges.Text");
            for (int col = 1; col < maxcols; col++)
            {
              if (m_fRangesMax[col] == float.MinValue)
                row[col] = "-";
              else
                row[col] = m_fRangesMax[col].ToString("F" + m_iPrecision[col]);
            }
            m_dataResults.Rows.Add(row);
          }
          if (bCheckMean)
          {
            DataRow row = m_dataResults.NewRow();
            row[0] = Localize.GetText(m_rm, "Label.MeanRanges.Text");
            for (int col = 1; col < maxcols; col++)
            {
              if (m_iRangesCount[col] > 0)
                row[col] = (m_fRangesMean[col] / m_iRangesCount[col]).ToString("F" + m_iPrecision[col]);
              else
                row[col] = "-";
            }
            m_dataResults.Rows.Add(row);
          }
          if (bCheckStdDev)
          {
            DataRow row = m_dataResults.NewRow();
            row[0] = Localize.GetText(m_rm, "Label.StdDevRanges.Text");
            for (int col = 1; col < maxcols; col++)
            {
              if (m_iRangesCount[col] > 0)
                row[col] = (m_fRangesStdDev[col] / m_iRangesCount[col]).ToString("F" + m_iPrecision[col]);
              else
                row[col] = "-";
            }
            m_dataResults.Rows.Add(row);
          }
          // The row count of the statistics block is whatever the enabled min/max/mean/stddev rows
          // added, from 0 to 4.
          iListRanges[7] = m_dataResults.Rows.Count - iListRanges[6];
        }
      }

      // result
      DataSet resultDataSet = new DataSet("MeasurementDataSet");
      resultDataSet.Tables.Add(m_dataResults);
      m_listResults.DataSet = resultDataSet;
      if (iListRanges != null)
      {
        m_listResults.SetRanges(iListRanges);
      }
      if (m_dataResults.Rows.Count > 0)
        m_splitPos = ((m_listResults.Font.Height) + 2) * (m_dataResults.Rows.Count + 2) + VERTRES;
      else
        m_splitPos = 0;
    }
    #endregion
  }
}
