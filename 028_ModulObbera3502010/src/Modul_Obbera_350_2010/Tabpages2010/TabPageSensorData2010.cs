/*
 * Shows the sensors of a T350_2010_SMOKE device, one sub-tab per sensor slot. The user can change
 * cutoff values and reset sensor filters, and can print a calibration report or save it as PDF.
 * Init creates the buttons, a tab control with tabs on the left, and one SensorGroupBox per slot.
 * FillList reads the sensor data from the device and hands each sensor to the box whose index
 * equals the sensor's Number. The boxes report cutoff changes to OnValueChanged, which marks the
 * page dirty; Apply then writes the cutoff of each changed box. MakeReport reads sensor and
 * calibration data straight from the device and places text with a running y-position.
 */
#region
using System;
using Log = SydaTia.Log;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using System.Resources;
using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report.Section;
using Infragistics.Documents.Reports.Report.Text;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using SydaTia;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using BrateVan;
using BrateVan.Printing;
using Obbera.UI.Controls;
using Obbera.UI.Forms;
using Obbera.UI.Errors;
using DalmeRex;
#endregion

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
  using Obbera350_2010 = ElnoRex.Obbera350_2010.Obbera350_2010;
  /// <summary>
  /// Tab für die Sensoren
  /// </summary>
  internal class TabPageSensorData2010 : TabPageConfig2010
  {
    #region Private attributes
    /// <summary>
    /// Resource
    /// </summary>
    private ResourceManager m_rm;
    /// <summary>
    /// Datenbank
    /// </summary>
    private Database m_database;
    private UltraTabControl m_tabSensor;
    /// <summary>
    /// Indexed by slot number, which matches Sensor350_2010.Number.
    /// </summary>
    private SensorGroupBox[] m_groupSlots;
    private TButtonX m_buttonPrint;
    private TButtonX m_buttonPDF;
    #endregion

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="rm">Ressource-Manager (Sprache!)</param>
    /// <param name="database">Datenbank</param>
    public TabPageSensorData2010(ResourceManager rm, Database database)
    {
      m_rm = rm;
      m_database = database;
      Text = Localize.GetText(m_rm, "Tab.Sensors.Text");
    }

    /// <summary>
    /// Initialisierung der Tab-Seite
    /// </summary>
    public override void Init()
    {
      base.Init();
      Visible = false;

      m_buttonPrint = new TButtonX(m_rm, "PrintCalibration");
      TabPage.Controls.Add(m_buttonPrint);
      m_buttonPrint.Click += new EventHandler(OnPrint);
      Buttons.Add(m_buttonPrint);
      m_buttonPDF = new TButtonX(m_rm, "PDFCalibration");
      TabPage.Controls.Add(m_buttonPDF);
      m_buttonPDF.Click += new EventHandler(OnPDF);
      Buttons.Add(m_buttonPDF);

      m_tabSensor = new UltraTabControl();
      m_tabSensor.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
      m_tabSensor.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.LeftTop;
      m_tabSensor.TextOrientation = Infragistics.Win.UltraWinTabs.TextOrientation.Horizontal;
      // Fixes the size of the tab headers.
      m_tabSensor.TabPageSize = new System.Drawing.Size(100, 100);
      TabPage.Controls.Add(m_tabSensor);

      m_groupSlots = new SensorGroupBox[Constants350.NUMBER_OF_SENSOR_SLOTS];
      for (int i = 0; i < Constants350.NUMBER_OF_SENSOR_SLOTS; i++)
      {
        // Each box gets the device current at Init. Later changes reach the boxes through the
        // Device setter.
        m_groupSlots[i] = new SensorGroupBox(i, m_rm, Device);
        m_groupSlots[i].CutOffValueChanged += new SensorGroupBox.ValueChangedEventHandler(OnValueChanged);
        m_groupSlots[i].ButtonResetClicked += new SensorGroupBox.ButtonResetClickedHander(OnButtonResetClicked);
        m_tabSensor.Tabs.Add(m_groupSlots[i]);
        m_groupSlots[i].Init();
      }

      TabPage.Resize += new EventHandler(OnResizePage);
    }
	
	/// <summary>
    /// Handler bei Reset-Button-Click
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="eventArgs">Parameter</param>
    void OnButtonResetClicked(SensorGroupBox sender, EventArgs eventArgs)
    {
      Device.CanID = Messbox.CanID;
      // The box that raised the event names the sensor, by its number, whose filter is reset.
      Device.ResetSensorFilter(sender.Sensor.Number);
    }

    /// <summary>
    /// Handler bei Größenänderung
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="e">Parameter</param>
    private void OnResizePage(object sender, EventArgs e)
    {
      Resize();
      m_tabSensor.Left = 10;
      m_tabSensor.Top = 0;
      m_tabSensor.Width = WidthUserArea;
      // The tab control fills the page from the top down to the bottom of the user area.
      m_tabSensor.Height = BottomUserArea - m_tabSensor.Top;
    }

    /// <summary>
    /// Auf Änderung reagieren
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="eventArgs">Parameter</param>
    void OnValueChanged(object sender, EventArgs eventArgs)
    {
      IsDirty = true;
    }

    /// <summary>
    /// Liste mit Daten füllen
    /// </summary>
    protected override void FillList()
    {
      InfoBox.Text = Localize.GetText(m_rm, "Infobox.CutOff.Text");

      // The page is visible only for a connected SMOKE device. Without a connection the boxes are
      // also emptied.
      if ((Messbox != null) && (Connected))
      {
        DeviceType type = Messbox.DeviceType;
        if (type == DeviceType.T350_2010_SMOKE)
        {
          Visible = true;
        }
        else
        {
          Visible = false;
        }
      }
      else
      {
        Visible = false;
        CleanSensorGroupBoxes();
      }

      // Nothing is read while disconnected, for the 805PlusSensor or PLUS types, or while the tab
      // is not selected.
      if (!Connected || Messbox == null || Device.DeviceType == DeviceType.T350_805PlusSensor || Device.DeviceType == DeviceType.T350_2010_PLUS || !Selected)
        return;

      // The page is hidden while the boxes update and shown again afterwards. A DeviceException is
      // swallowed, so the boxes keep their previous data.
      TabPage.Hide();

      try
      {
        Sensor350_2010[] sensorValuesArray = m_device.GetSensorData();
        // Every box gets the full list of sensor types found on the device.
        List<SensorType2010> sensorTypes = new List<SensorType2010>();
        for (int sensorIndex = 0; sensorIndex < sensorValuesArray.Length; ++sensorIndex)
        {
          sensorTypes.Add(sensorValuesArray[sensorIndex].SensorType);
        }
        for (int sensorIndex = 0; sensorIndex < sensorValuesArray.Length; sensorIndex++)
        {
          // A sensor whose Number is at or above the slot count has no box and is skipped.
          if (sensorValuesArray[sensorIndex].Number < Constants350.NUMBER_OF_SENSOR_SLOTS)
          {
            m_groupSlots[sensorValuesArray[sensorIndex].Number].Sensor = sensorValuesArray[sensorIndex];
            m_groupSlots[sensorValuesArray[sensorIndex].Number].SensorTypes = sensorTypes;
          }
        }
      }
      catch (DeviceException)
      {
      }
      TabPage.Show();
    }

    /// <summary>
    /// Sensorgruppen leeren
    /// </summary>
    private void CleanSensorGroupBoxes()
    {
      Sensor350_2010 sensorGruppenLeeren;
      sensorGruppenLeeren = new Sensor350_2010();
      // Number -1 marks a box as empty; the one instance is shared by all boxes.
      sensorGruppenLeeren.Number = -1;
      foreach (SensorGroupBox box in m_groupSlots)
      {
        box.Sensor = sensorGruppenLeeren;
      }
    }

    /// <summary>
    /// Gerät setzen
    /// </summary>
    public override Obbera350_2010 Device
    {
      get { return m_device; }
      set
      {
        m_device = value;
        foreach (SensorGroupBox box in m_groupSlots)
        {
          box.Device = m_device;
        }
      }
    }

    /// <summary>
    /// Calibrations-Protokoll drucken
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="e">Parameter</param>
    private void OnPrint(object sender, EventArgs e)
    {
      SelectPrinterDialog dlgPrinter = new SelectPrinterDialog();
      if (dlgPrinter.ShowDialog() != DialogResult.OK)
        return;
      // The report is built and printed only after the user confirms a printer.
      MakeReport().Print(dlgPrinter.SelectedPrinter, true);
    }

    /// <summary>
    /// Calibrations-Protokoll in PDF-Datei drucken
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="e">Parameter</param>
    private void OnPDF(object sender, EventArgs e)
    {
      SaveFileDialog dlgSave = new SaveFileDialog();
      dlgSave.AddExtension = true;
      dlgSave.CheckPathExists = true;
      dlgSave.ValidateNames = true;
      // The dialog starts in the user's documents folder, with the localized calibration title as
      // the file name.
      dlgSave.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      dlgSave.FileName = Localize.GetText(m_rm, "Tab.Calibration.Text") + ".pdf";
      dlgSave.Filter = Localize.GetText(m_rm, "PDFFile") + "(*.pdf) | *.pdf";

      if (dlgSave.ShowDialog() != DialogResult.OK)
      {
        return;
      }

      try
      {
        MakeReport().Publish(dlgSave.FileName, FileFormat.PDF);
      }
      catch (System.IO.IOException exc)
      {
        // Only an IOException is caught, for example when the file cannot be written. It is shown
        // as error 28150 with its message.
        Error.showErrorText(m_rm, 28150, exc.Message);
      }
    }

    /// <summary>
    /// Calibrations-Protokoll erzeugen
    /// </summary>
    private Infragistics.Documents.Reports.Report.Report MakeReport()
    {
      Infragistics.Documents.Reports.Report.Report rep = new Infragistics.Documents.Reports.Report.Report();
      ISection sec = rep.AddSection();
      sec.PageSize = PageSizes.A4;
      sec.PageMargins.All = 0;
      ISectionPage page = sec.AddPage();

      // fY is the running top position. Margins are zero, and AddText and AddHeader add 20 to x
      // and y, so fY 2 puts the header at 22.
      float fY = 2;

      // At x 20 with a width of page width minus 40, the centered header sits in the middle of the
      // page.
      AddHeader(page, Localize.GetText(m_rm, "Tab.Calibration.Text"), 0, fY, page.Width - 40);

      DataTable dtCalibration = new DataTable("CalData");
      dtCalibration.Columns.Add("Date", typeof(String));
      dtCalibration.Columns.Add("Reference", typeof(String));
      dtCalibration.Columns.Add("Actual", typeof(String));
      dtCalibration.Columns.Add("CalFactor", typeof(String));
      dtCalibration.Columns[0].Caption = Localize.GetText(m_rm, "Column.Date.Text");
      dtCalibration.Columns[1].Caption = Localize.GetText(m_rm, "Column.Reference.Text");
      dtCalibration.Columns[2].Caption = Localize.GetText(m_rm, "Column.Actual.Text");
      dtCalibration.Columns[3].Caption = Localize.GetText(m_rm, "Column.CalFactor.Text");

      // fH1 is the width of the label column. Values start 150 further right and take the rest of
      // the width minus 20.
      float fH1 = 150;

      // Leaves room for the 24-high header before the first line.
      fY += 40;
      AddText(page, Localize.GetText(m_rm, "Column.Date.Text"), 0, fY, fH1);
      AddText(page, DateTime.Now.ToString("d"), fH1, fY, page.Width - fH1 - 20);
      fY += 14;
      AddText(page, Localize.GetText(m_rm, "Label.Device.Text"), 0, fY, fH1);
      AddText(page, m_device.Name, fH1, fY, page.Width - fH1 - 20);
      fY += 14;
      AddText(page, Localize.GetText(m_rm, "Label.SerialNumber.Text"), 0, fY, fH1);
      AddText(page, m_device.ActualSerialNumber, fH1, fY, page.Width - fH1 - 20);
      fY += 28;

      Sensor350_2010[] sensorArray = m_device.GetSensorData();

      for (int i = 0; i < sensorArray.Length; i++)
      {
        SensorCalData350 cal = m_device.GetCalibrationData(sensorArray[i].CellType);
        string szName = sensorArray[i].Name;
        // A sensor named COH2, in any case, is printed as CO.
        if (szName.ToUpperInvariant() == "COH2")
        {
          szName = "CO";
        }
        AddText(page, szName, 0, fY, fH1);
        fY += 28;
        // iOffset adds one 14-point gap after the sensor block, but only when at least one detail
        // line was printed.
        int iOffset = 0;
        if (sensorArray[i].SerialNumber > 0)
        {
          AddText(page, Localize.GetText(m_rm, "Label.SerialNumber.Text"), 0, fY, fH1);
          AddText(page, sensorArray[i].SerialNumber.ToString(), fH1, fY, page.Width - fH1 - 20);
          fY += 14;
          iOffset = 14;
        }
        if (cal.CountRecal > 0)
        {
          // Entry 0 counts as the first calibration. Its date is printed, and the recalibration
          // count is CountRecal - 1. Example: CountRecal 3 prints 2, and the table lists entries 1
          // and 2.
          DateTime dtCalibrationDate = cal.Calibrations[0].Date;
          // Calibration dates that are not later than the fixed date in the code are left out.
          if (dtCalibrationDate > new DateTime(2010, 1, 1))
          {
            AddText(page, Localize.GetText(m_rm, "Label.CalibrationDate.Text"), 0, fY, fH1);
            AddText(page, dtCalibrationDate.ToString("d"), fH1, fY, page.Width - fH1 - 20);
            fY += 14;
            iOffset = 14;
          }
        }
        if (cal.CountRecal > 1)
        {
          AddText(page, Localize.GetText(m_rm, "Label.CountRecalibrations.Text"), 0, fY, fH1);
          AddText(page, (cal.CountRecal - 1).ToString(), fH1, fY, page.Width - fH1 - 20);
          fY += 14;
          iOffset = 14;
        }

        // Filter lines appear only when the lifetime is above 1.0. The used amount is lifetime
        // minus remaining, so 1000 and 250 print 750.
        if (sensorArray[i].FilterLifeTime > 1.0)
        {
          AddText(page, Localize.GetText(m_rm, "Label.ppmhMax.Text"), 0, fY, fH1);
          AddText(page, sensorArray[i].FilterLifeTime.ToString("F0") + " " + Unit.GetUnitName(Einheit.einheitAlkppm),
                  fH1, fY, page.Width - fH1 - 20);
          fY += 14;
          iOffset = 14;

          AddText(page, Localize.GetText(m_rm, "Label.ppmhActual.Text"), 0, fY, fH1);
          float fProduct = (float)(sensorArray[i].FilterLifeTime - sensorArray[i].FilterRemaining);
          AddText(page, fProduct.ToString("F0") + " " + Unit.GetUnitName(Einheit.einheitAlkppm), fH1, fY,
                  page.Width - fH1 - 20);
          fY += 14;
          iOffset = 14;
        }

        fY += iOffset;

        // One DataTable serves every sensor, so its rows are cleared first.
        dtCalibration.Rows.Clear();

        if (cal.CountRecal > 1)
        {
          for (int j = 1; j < cal.CountRecal; j++)
          {
            DataRow row = dtCalibration.NewRow();
            row["Date"] = cal.Calibrations[j].Date.ToString("d");
            row["Reference"] = cal.Calibrations[j].Soll.ToString("F0") + " ppm";
            row["Actual"] = cal.Calibrations[j].Ist.ToString("F0") + " ppm";
            row["CalFactor"] = cal.Calibrations[j].NachKalfaktor.ToString("F0") + " %";
            dtCalibration.Rows.Add(row);
          }
          fY += 20;
          DataTablePrinter dtp = new DataTablePrinter(dtCalibration, false);
          // The table may use the space from fY to the page bottom. Layout goes on 28 below where
          // the printer stopped.
          dtp.PrintPDF(sec, page, 20, fY, page.Width - 40, page.Height - fY);
          fY = dtp.GetYPos() + 28;
        }
      }

      return rep;
    }

    /// <summary>
    /// Text einfügen
    /// </summary>
    /// <param name="page">Seite</param>
    /// <param name="strText">Text</param>
    /// <param name="fX">x-Position</param>
    /// <param name="fY">y-Position</param>
    /// <param name="fWidth">Breite</param>
    private void AddText(ISectionPage page, string strText, float fX, float fY, float fWidth)
    {
      // Adds the 20-point margin that the zero page margins leave out. Each line is 14 high, the
      // same step MakeReport uses between lines.
      IText text = page.AddText(20 + fX, fY + 20);
      text.Width = new FixedWidth(fWidth);
      text.Height = new FixedHeight(14);
      text.Style = new Infragistics.Documents.Reports.Report.Text.Style(
        new Font(PDFWriter.GetEasternFontName("Arial"), 10.0F, FontStyle.Regular), Brushes.Black);
      text.AddContent(strText);
    }

    /// <summary>
    /// Überschrift einfügen
    /// </summary>
    /// <param name="page">Seite</param>
    /// <param name="strText">Text</param>
    /// <param name="fX">x-Position</param>
    /// <param name="fY">y-Position</param>
    /// <param name="fWidth">Breite</param>
    private void AddHeader(ISectionPage page, string strText, float fX, float fY, float fWidth)
    {
      IText text = page.AddText(20 + fX, fY + 20);
      text.Width = new FixedWidth(fWidth);
      text.Height = new FixedHeight(24);
      text.Style = new Infragistics.Documents.Reports.Report.Text.Style(
        new Font(PDFWriter.GetEasternFontName("Arial"), 20.0F, FontStyle.Bold), Brushes.Black);
      // The header is centered within the width it is given.
      text.Alignment.Horizontal = Alignment.Center;
      text.AddContent(strText);
    }

    /// <summary>
    /// Änderungen an Gerät melden
    /// </summary>
    /// <returns>Apply-Status</returns>
    public override ApplyStatus Apply()
    {
      ApplyStatus res = ApplyStatus.OK;
      if (IsDirty)
      {
        try
        {
          // Only boxes with a changed cutoff are written, and CanID is set before each write.
          foreach (SensorGroupBox box in m_groupSlots)
          {
            if (box.IsCutOffDirty)
            {
              Device.CanID = Messbox.CanID;
              Device.SetSensorCutOff(box.Sensor.Number, (float)box.NewCutOffValue);
              float fNO2Addition = box.NO2Addition;
              // NaN means the box has no NO2 addition value. Device.NO2Addition is a single value,
              // so when several changed boxes have one, the last box wins.
              if (!(float.IsNaN(fNO2Addition)))
              {
                m_device.OnLogMessage(Log.LogType.DIAGNOSTIC, 0, "valid NO2Addition will be set: " + fNO2Addition);
                Device.NO2Addition = fNO2Addition;
              }
            }
          }
          // After a DeviceException the page stays dirty, though earlier boxes may already be
          // written.
          IsDirty = false;
        }
        catch (DeviceException)
        {
          res = ApplyStatus.Failed;
        }
      }
      return res;
    }
  }
}
