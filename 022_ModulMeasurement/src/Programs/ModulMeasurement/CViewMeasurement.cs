using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Resources;
using System.Reflection;

using SydaTia;
using DalmeRex;
using ElnoRex;
using BrateVan;
using BrateVan.Printing;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.Module.Measurement.Formula;
using Obbera.UI.Errors;

#if OBBERA300
using ElnoRex.Obbera310;
#endif
#if OBBERA330
using ElnoRex.Obbera330;
#endif
#if OBBERA312
using ElnoRex.Obbera312;
#endif
#if OBBERA350
using ElnoRex.Obbera350;
#endif
#if OBBERA350_2010
using ElnoRex.Obbera350_2010;
#endif
#if OBBERA330FACTORY
using ElnoRex.Obbera330Factory;
#endif

namespace Obbera.Modul.Measurement
{
	/// <summary>
	/// Measurement view
	/// </summary>
	public partial class ViewMeasurement : Interface
  {
    /// <summary>
    /// Method for getting the TA info
    /// </summary>
    /// <param name="fCOAmb"></param>
    /// <returns></returns>
    private string GetCOAmbResult(float fCOAmb)
    {
      string sResult = string.Empty;

      if (fCOAmb != float.MinValue)
      {
        if (fCOAmb > 50)
        {
          sResult = Localize.GetText(m_rm, "COResultLarger50.Text");
        }
        else if ((fCOAmb >= 20) && (fCOAmb <= 50))
        {
          sResult = Localize.GetText(m_rm, "COResultLarger20.Text");
        }
        else if (fCOAmb >= 0)
        {
          sResult = Localize.GetText(m_rm, "COResultLarger0.Text");
        }
        else
        {
          sResult = Localize.GetText(m_rm, "COResultOther.Text");
        }
      }
      return (sResult);
    }

    /// <summary>
    /// Adds new columns to the dataTable if any
    /// </summary>
    private void AddAditionalColumns()
    {
      Config config = new Config(m_database);
      string[] sColumns = config.GetAdditionalColumns(m_iType);

      if (sColumns.Length == 0)
        return;

      int iStartIndex = m_dataTable.Columns.Count;
      for (int i = 0; i < sColumns.Length; i++)
      {
        int iIndex;
        bool bExisting = false;

        for (iIndex = 0; iIndex < m_dataTable.Columns.Count; iIndex++)
        {
          if (m_dataTable.Columns[iIndex].Caption == sColumns[i])
          {
            bExisting = true;
            break;
          }
        }

        if (!bExisting)
        {
          m_dataTable.Columns.Add("Channel " + (iStartIndex + i + 1).ToString(), typeof(string));
          m_dataTable.Columns[m_dataTable.Columns.Count - 1].Caption = sColumns[i];
          iIndex = m_dataTable.Columns.Count - 1;
        }

        string sSettings = "Formula." + m_iType.ToString() + "." + sColumns[i]; 
        string sFunction = config.getValueLongMachine(sSettings, string.Empty);

        string[] sTokens = sFunction.Split(';');
        if (sTokens.Length != 2)
        {
          continue;
        }
        FormulaTranslation translation = new FormulaTranslation(m_rm, sTokens[0], Convert.ToInt32(sTokens[1]));
        Assembly assembly = translation.Compile();
        if (assembly == null)
        {
          continue;
        }
        FormulaInterface formula = translation.Load(assembly);
        if (formula == null)
        {
          continue;
        }

        for (int j = 0; j < m_dataTable.Rows.Count; j++)
        {
          System.Data.DataRow row = m_dataTable.Rows[j];
          FieldList fields = new FieldList(); //from all measured fields create a FieldList to give it to 'Evaluate', the Data value is uptaded after the calculation.
          for (int k = 0; k < m_dataTable.Columns.Count; k++)
          {
            string sValue = row[k] as string;
            if (sValue == null)
            {
              sValue = string.Empty;
            }
            if (sValue.StartsWith("*"))
              sValue = sValue.Substring(1);
            fields.AddField(m_dataTable.Columns[k].Caption, sValue);
          }

          if (m_entryInputFields != null)
            m_entryInputFields.Read(fields);
          row[iIndex] = formula.Evaluate(fields);
        }
      }
    }

    /// <summary>
    /// Start the systems page when a system name is clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnViewSingleClick(object sender, EventArgs e)
    {
      if (m_dataParent.SelectedItems.Count > 0)
      {
        int iIndex = m_dataParent.SelectedItems[0].Index;
        SetActualMeasurement(m_dataParent.Items[iIndex].SubItems[0].Text);
        OnLinkModul(ModulIndex.SystemOverview);
      }
    }

    /// <summary>
    /// Print the view
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnPrint(object sender, EventArgs e)
    {
      SelectReportTemplateDialog dlgTemplate = new SelectReportTemplateDialog(m_rm, m_database, m_programType);
      dlgTemplate.SelectedType = m_iType.ToString();
      if (dlgTemplate.ShowDialog() != DialogResult.OK)
      {
        return;
      }

      if (m_textRemark.IsDirty())
      {
        DalmeRex.Measurement dbMeasurement = new DalmeRex.Measurement(m_database);
        dbMeasurement.UpdateRemark(m_strActualMeasurementID, m_textRemark.Text);
      }

      if (m_entryInputFields != null)
      {
        FieldList fields = new FieldList();
        m_entryInputFields.Read(fields);
        DalmeRex.Measurement dbMeasurement = new DalmeRex.Measurement(m_database);
        dbMeasurement.SetApplicationData(m_strUsedMeasurementID, fields);
      }

      string sTemplateName = "MeasureData." + dlgTemplate.SelectedType;

      DalmeRex.Report dbReport = new DalmeRex.Report(m_database);

      if (!dbReport.IsTemplateAvailable(sTemplateName))
      {
        sTemplateName = "MeasureData.0";
        if (!dbReport.IsTemplateAvailable(sTemplateName))
        {
          PrintDocument printDocument = new PrintDocument();
          printDocument.DocumentName = "obbera easysoft";
          printDocument.PrintPage += new PrintPageEventHandler(PrintPage);
          PrintDialog printDialog = new PrintDialog();
          printDialog.Document = printDocument;
          if (printDialog.ShowDialog() != DialogResult.OK)
          {
            return;
          }
          m_bPrintFirstPage = true;
          m_dataTablePrinter = new DataTablePrinter(m_dataTable, true);
          try
          {
            printDocument.Print();
          }
          catch (Exception exception)
          {
            Error.showErrorText(m_rm, 18055, exception.Message);
          }
          return;
        }
      }

      TReport report = new TReport(m_database);
      report.ChartNeeded += new TChartEventHandler(OnChartNeeded);
      if (!report.ReadTemplate(sTemplateName, ReportType.MeasureData, m_programType))
      {
        return;
      }
      report.Ranges = m_iRanges;
      report.Print(GetAllFields(int.Parse(dlgTemplate.SelectedType)), m_dataTable, true);
      if ((report.NewFieldsFound == true) && (m_programType == ProgramType.ObberaComfort))
      {
        report.SaveTemplate(ReportType.MeasureData, null);
      }
    }

    /// <summary>
    /// Print-Handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ev"></param>
    private void PrintPage(object sender, PrintPageEventArgs ev)
    {
      Graphics grPane = ev.Graphics;
      grPane.PageUnit = GraphicsUnit.Pixel;
      Font fntText = new Font(FontFamily.GenericSansSerif, 10);//начер фонта графического пространства страницы
      IntPtr hdc = grPane.GetHdc();
      int nVertRes =                          // Horizontal resolution
        GetDeviceCaps(hdc.ToInt32(), 8);
      grPane.ReleaseHdc(hdc);

      // Make a tenth of the page wide so we can get 5 letters/inch
      float dTextWidth = ev.Graphics.MeasureString("ABCDEFGHIJ", fntText).Width / 10;
      // Start in from the left edge by 5 letters/inch
      float fLeftEdge = dTextWidth * 5;

      // Start 2 lines from the top
      float fTop = fntText.GetHeight(ev.Graphics) * 2;

      float fLineHeight = fntText.GetHeight(grPane) + 1;

      if (m_bPrintFirstPage)
      {
        #region FirstPage
        #region Text Array
        FieldList fields = new FieldList();

        DalmeRex.HeatingSystem dbHeatingsystem = new DalmeRex.HeatingSystem(m_database);
        FieldList fieldSystem = dbHeatingsystem.GetSystemDetails(m_strSystemID, false);
        fields.AddField(Localize.GetText(m_rm, "Label.SystemID330.Text"), fieldSystem.GetField("SystemIDShown"));
        fields.AddField(Localize.GetText(m_rm, "Label.Name330.Text"), fieldSystem.GetField("Identifier"));
        fields.AddField(Localize.GetText(m_rm, "Label.Street330.Text"), fieldSystem.GetField("Street"));
        if (Address.IsZIPBeforeCity())
        {
          fields.AddField(Localize.GetText(m_rm, "Label.ZIP330.Text"), fieldSystem.GetField("ZIPCode"));
          fields.AddField(Localize.GetText(m_rm, "Label.City330.Text"), fieldSystem.GetField("City"));
        }
        else
        {
          fields.AddField(Localize.GetText(m_rm, "Label.City330.Text"), fieldSystem.GetField("City"));
          fields.AddField(Localize.GetText(m_rm, "Label.ZIP330.Text"), fieldSystem.GetField("ZIPCode"));
        }
        fields.AddField(string.Empty, string.Empty);
        FieldList fieldMeasureType = DalmeRex.MeasureTypes.TranslateNames(m_database, m_programType);
        string sType = fieldMeasureType.GetField(m_iType.ToString());
        fields.AddField(Localize.GetText(m_rm, "Column.Type.Text"), sType);

        FieldList fieldsInfo = m_displayInfo.FieldList;
        for (int i = 0; i < fieldsInfo.Count; i++)
        {
          fields.AddField(fieldsInfo.GetFieldName(i), fieldsInfo.GetField(i));
        }

        if (m_textRemark.Text.Length > 0)
        {
          fields.AddField(Localize.GetText(m_rm, "Label.Remark.Text"), m_textRemark.Text);
        }

        #endregion
        #region Print
        //draw the fields on the right page
        // text left fringe
        float x = fLeftEdge;
        //magic number, space between left fringe and tabulators
        float fSpace = 10;
        // positioning of the output vertically
        float fNextLineYPosition = fTop;

        // maximum width of the column with Name
        int iOffsetWidth = 0;
        int iOffsetWidth_1 = 0;
        int iCount = fields.Count;
        for (int i = 0; i < iCount; i++)//cycle through array Fields calculation of the width of columns
        {
          iOffsetWidth = (int)(grPane.MeasureString(fields.GetFieldName(i), fntText).Width + 0.99);
          if (iOffsetWidth > iOffsetWidth_1)
          {
            iOffsetWidth_1 = iOffsetWidth;
          }
        }

        //позиционирование последющего вывода по горизонтали
        float fFormatWidth = nVertRes - fLeftEdge - iOffsetWidth_1 - fSpace;

        for (int i = 0; i < iCount; i++)
        {
          grPane.DrawString(fields.GetFieldName(i), fntText, Brushes.Black, x, fNextLineYPosition, new StringFormat());


          //скалькулируем длину строки, на которую размещается содержимое ячейки
          string sValue = fields.GetField(i);
          string sRest;
          do
          {
            sRest = string.Empty;

            SizeF sizeNeeded = grPane.MeasureString(sValue, fntText);
            if (sizeNeeded.Width > fFormatWidth)
            {
              int iCut;
              for (iCut = sValue.Length; iCut > 0; iCut--) //Schleife die rueckwaerts durch die Zeile geht und die Position der letzten ausreichend kurzen Wortgrenze, 
              { //damit die Zeile in die Spalte passt, ermittelt.
                SizeF sizeCut = grPane.MeasureString(sValue.Substring(0, iCut), fntText);
                if (sizeCut.Width < fFormatWidth)
                { //neupositionierung wenn passender Umbruch gefunden wurde
                  for (int j = iCut; j > 0; j--)
                  {
                    if (sValue.Substring(j, 1) == " ")
                    {
                      iCut = j + 1;
                      break;
                    }
                  }
                  // exit the iCut loop
                  break;
                }
              }
              if (iCut == 0)//falls kein passender Umbruch gefunden wird (Also eine Wortessehr lang ist, breiter als die Spalte),
              {//wird ausnahmsweiße doch umgebrochen.
                iCut = 1;
              }
              //Zeilenumbruch, aufteilen der Zeile.
              sRest = sValue.Substring(iCut);
              sValue = sValue.Substring(0, iCut);
            }

            // draw the string at the correct tabbed position
            grPane.DrawString(sValue, fntText, Brushes.Black, x + iOffsetWidth_1 + 4, fNextLineYPosition, new StringFormat());
            sValue = sRest;
            fNextLineYPosition += fLineHeight;
          } while (sValue.Length > 0);
        }

        //output of the output on the next line
        if (m_dataTable.Rows.Count == 1)
        {
          fNextLineYPosition += fLineHeight;
          FieldList iDList = m_listSingle.FieldList;
          iOffsetWidth = 0;
          iOffsetWidth_1 = 0;
          float fnextLine = fNextLineYPosition;
          int Count = iDList.Count;

          //calculation of the width maximum width of a column with a name
          for (int c = 0; c < Count; c++)
          {
            iOffsetWidth = (int)(grPane.MeasureString(iDList.GetFieldName(c), fntText).Width + 0.99);
            if (iOffsetWidth > iOffsetWidth_1)
            {
              iOffsetWidth_1 = iOffsetWidth;
            }
            ev.Graphics.DrawString(iDList.GetFieldName(c), fntText, Brushes.Black,
              x, fnextLine, new StringFormat());
            fnextLine += fLineHeight;
          }
          //output of Head data
          for (int c = 0; c < Count; c++)
          {
            ev.Graphics.DrawString(iDList.GetField(c), fntText, Brushes.Black,
              x + iOffsetWidth_1 + 4, fNextLineYPosition, new StringFormat());
            fNextLineYPosition += fLineHeight;
          }
        }

        fNextLineYPosition += fLineHeight;
        fTop = fNextLineYPosition;
        #endregion
        #endregion
      }
      m_bPrintFirstPage = false;
      fntText.Dispose();//освобождение памяти
      if (m_dataTable.Rows.Count > 1)
      {
        ev.HasMorePages = m_dataTablePrinter.Print(grPane, fTop);
      }
      else
      {
        ev.HasMorePages = false;
      }
      if (!ev.HasMorePages)
      {
        m_bPrintFirstPage = true;
      }
    }
    private void OnPreview(object sender, EventArgs e)
    {
      SelectReportTemplateDialog dlgTemplate = new SelectReportTemplateDialog(m_rm, m_database, m_programType);
      dlgTemplate.SelectedType = m_iType.ToString();
      if (dlgTemplate.ShowDialog() != DialogResult.OK)
      {
        return;
      }

      if (m_textRemark.IsDirty())
      {
        DalmeRex.Measurement dbMeasurement = new DalmeRex.Measurement(m_database);
        dbMeasurement.UpdateRemark(m_strActualMeasurementID, m_textRemark.Text);
      }

      if (m_entryInputFields != null)
      {
        FieldList fields = new FieldList();
        m_entryInputFields.Read(fields);
        DalmeRex.Measurement dbMeasurement = new DalmeRex.Measurement(m_database);
        dbMeasurement.SetApplicationData(m_strUsedMeasurementID, fields);
      }

      string sTemplateName = "MeasureData." + dlgTemplate.SelectedType;
      DalmeRex.Report dbReport = new DalmeRex.Report(m_database);
      if (!dbReport.IsTemplateAvailable(sTemplateName))
      {
        sTemplateName = "MeasureData.0";
        if (!dbReport.IsTemplateAvailable(sTemplateName))
        {
          PrintDocument printDocument = new PrintDocument();
          printDocument.DocumentName = "obbera easysoft";
          printDocument.PrintPage += new PrintPageEventHandler(PrintPage);
          PrintPreviewDialog dlgPrintPreview = new PrintPreviewDialog();
          dlgPrintPreview.Icon = ((Form)m_modulPanel.TopLevelControl).Icon;
          dlgPrintPreview.Document = printDocument;
          dlgPrintPreview.UseAntiAlias = true;
          dlgPrintPreview.Width = SystemInformation.PrimaryMonitorMaximizedWindowSize.Width - VERTRES;
          dlgPrintPreview.Height = SystemInformation.PrimaryMonitorMaximizedWindowSize.Height - VERTRES;
          dlgPrintPreview.StartPosition = FormStartPosition.CenterParent;
          dlgPrintPreview.FormBorderStyle = FormBorderStyle.Sizable;
          m_bPrintFirstPage = true;
          m_dataTablePrinter = new DataTablePrinter(m_dataTable, true);
          dlgPrintPreview.ShowDialog();
          return;
        }
      }

      TReport report = new TReport(m_database);
      report.ChartNeeded += new TChartEventHandler(OnChartNeeded);
      if (!report.ReadTemplate(sTemplateName, ReportType.MeasureData, m_programType))
      {
        return;
      }
      report.Ranges = m_iRanges;
      report.PreviewDialog(GetAllFields(int.Parse(dlgTemplate.SelectedType)), m_dataTable);

      report.SaveTemplate(ReportType.MeasureData, null);
    }

    /// <summary>
    /// Calculate the results and fill the input fields
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ActualizeFields(object sender, EventArgs e)
    {
      if (m_entryInputFields == null)
        return;
      if (m_bActualizingFields)
        return;
      m_bActualizingFields = true;
      string sSettings = "InputFields." + m_iType.ToString();
      Config dbConfig = new Config(m_database);
      string sData = dbConfig.getValueLongMachine(sSettings, string.Empty);
      if (sData.Length > 0)
      {
        FormulaInterpreter formulaInterpreter = new FormulaInterpreter();
        FieldList fieldsResult = new FieldList();
        FieldList fieldsTmp = new FieldList();
        string[] sToken = sData.Split('$');
        for (int i = 0; i < sToken.Length / 4; i++)
        {
          if (sToken[4 * i + 2].Length > 0)
          {
            float fResult = 0;

            //copy the fields to the tmp fieldlist, because they will be changed when reading from the entrymask
            fieldsTmp.Clear();
            for (int j = 0; j < m_fieldsSummary.Count; j++)
            {
              fieldsTmp.AddField(m_fieldsSummary.GetFieldName(j), m_fieldsSummary.GetField(j));
            }
            m_entryInputFields.Read(fieldsTmp);

            formulaInterpreter.Variables = fieldsTmp;
            if (formulaInterpreter.Evaluate(sToken[4 * i + 2], ref fResult))
            {
              fieldsResult.AddField(sToken[4 * i + 1], fResult.ToString("F" + sToken[4 * i + 3], System.Globalization.NumberFormatInfo.CurrentInfo));
            }
          }
        }
        m_entryInputFields.Fill(fieldsResult);
        AddAditionalColumns();

        try
        {
          m_listData.DataSet = m_dataSet;
          if (m_iRanges != null)
            m_listData.SetRanges(m_iRanges);
          FillResults();
        }
        catch (System.Exception exception)
        {
          MessageBox.Show(exception.Message);
        }
      }
     
      m_bActualizingFields = false;
    }

    private string GetIncorrectValueString()
    {
      return "---";
    }

  }
}
