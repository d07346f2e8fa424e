/*
 * Shows the heating-check report of one system and one set of measurement data as a form, with
 * zoom, paging, printing and PDF export. Init creates the report from the template for m_iType,
 * the form edit control, the side buttons and the no-report info box, and hooks tab-change and
 * resize events. Init must run before SetState, resizing or any button handler, because all of
 * these use the controls it creates. Selecting the tab resets to page 1 and reloads all fields
 * through GetAllFields, which merges owner, system, measurement, customer and plugin data. The
 * chart callback reads its scores from that same field list. SetState switches between the form
 * and an info box saying no report exists.
 */
using Infragistics.Win.UltraWinTabControl;
using System;
using System.ComponentModel;using System.Drawing;using System.Data;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;
using BrateVan;
using Obbera.UI.Controls;
using Obbera.UI;

namespace Obbera.Modul.HeatingSystem
{
  using Customer = DalmeRex.Customer;
  class TabPageReport : TabPageHeatingcheck
  {
    private Database m_database;
    private ResourceManager m_rm;
    private ProgramType m_programType;
    string m_strSystemID;
    string m_strSystemDataID;


    private TReport m_report=null;
    private ReportPluginManager m_reportPluginManager = null;
    private FormEditControl m_formEditControl;
    /// <summary>
    /// Holds the list last built by GetAllFields, so OnChartNeeded draws scores from the most
    /// recently loaded data.
    /// </summary>
    private FieldList m_fieldsData;
    /// <summary>
    /// Report type number, used both in the template name and for the plugin data lookup.
    /// </summary>
    private int m_iType;

    TInfoBox m_infoNoReport;
    HeatingcheckState m_state;

    private TButtonX m_buttonZoomOut;
    private TButtonX m_buttonZoomIn;
    private TButtonX m_buttonPreviousPage;
    private TButtonX m_buttonNextPage;
    private TButtonX m_buttonBack;
    
    private TButtonEx m_buttonPrint;
    private TButtonEx m_buttonPDF;

    public TabPageReport(Database database, ResourceManager rm,
                         string strSystemID, ProgramType programType)
    {
      m_database = database;
      m_rm = rm;
      m_strSystemID = strSystemID;
      m_strSystemDataID = string.Empty;
      m_programType = programType;
      
      Tag = "ReportHeatingcheck";

      m_iType = 3010; //Titelseite
      // The page starts in the error state with the error icon until SetState reports OK.
      m_state = HeatingcheckState.Error;
      m_fieldsData = new FieldList();

      Bitmap bitmap = (Bitmap)m_rm.GetObject("Error.Bitmap16");
      bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
      Appearance.Image = bitmap;
    }

    public override void Init()
    {
      // Stays disabled until SystemID or SystemDataID is set to a non-empty value.
      Enabled = false;

      m_infoNoReport = new TInfoBox();
      m_infoNoReport.Text = Localize.GetText(m_rm, "Info.NoHeatingcheckReport.Text");
      TabPage.Controls.Add(m_infoNoReport);
      
      m_reportPluginManager = new ReportPluginManager();
      
      m_report = new TReport(m_database);
      m_report.ChartNeeded += OnChartNeeded;
      // The template name is built from the type, for example "MeasureData.3010".
      m_report.ReadTemplate("MeasureData." + m_iType.ToString(), ReportType.Form, m_programType);

      m_formEditControl = new FormEditControl(m_database);

      Config config = new Config(m_database);
      // The zoom is stored in the config as text with a default of "100". Convert.ToInt32 throws
      // if the stored text is not a number.
      m_report.Zoom = Convert.ToInt32(config.getValue("Heatingcheck.Report.Zoom", "100"));
      
      m_formEditControl.Report = m_report;
      // The report and the form edit control send chart requests to the same handler.
      m_formEditControl.ChartNeeded += OnChartNeeded;
      
      m_formEditControl.Hide();
      TabPage.Controls.Add(m_formEditControl);

      m_buttonZoomIn = new TButtonX(m_rm, "ZoomIn");
      m_buttonZoomIn.Click += OnZoomIn;
      TabPage.Controls.Add(m_buttonZoomIn);

      m_buttonZoomOut = new TButtonX(m_rm, "ZoomOut");
      m_buttonZoomOut.Click += OnZoomOut;
      TabPage.Controls.Add(m_buttonZoomOut);

      m_buttonPreviousPage = new TButtonX(m_rm, "PreviousPage");
      m_buttonPreviousPage.Click += OnPreviousPage;
      TabPage.Controls.Add(m_buttonPreviousPage);

      m_buttonNextPage = new TButtonX(m_rm, "NextPage");
      m_buttonNextPage.Click += OnNextPage;
      TabPage.Controls.Add(m_buttonNextPage);

      m_buttonBack = new TButtonX(m_rm, "Back");
      m_buttonBack.Click += OnButtonBack;
      TabPage.Controls.Add(m_buttonBack);

      m_buttonPrint = new TButtonEx(m_rm, "Print", TButtonEx.Schemes.OfficeBlue);
      m_buttonPrint.Click += OnPrint;
      TabPage.Controls.Add(m_buttonPrint);

      m_buttonPDF = new TButtonEx(m_rm, "PDF", TButtonEx.Schemes.OfficeBlue);
      m_buttonPDF.Click += OnSavePDF;
      TabPage.Controls.Add(m_buttonPDF);
      
      //Ereignis-Handler
      TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
      TabPage.Resize += new EventHandler(OnResizePage);
      OnResizePage(this, EventArgs.Empty);
    }

    private void OnResizePage(object sender, EventArgs e)
    {
      //Design-Position
      m_formEditControl.Left = 10;
      m_formEditControl.Top = 10;
      // The form leaves 174 px for margins and the button column. At a tab width of 800 the form
      // is 626 wide with its right edge at 636, and the buttons start at 651.
      m_formEditControl.Width = TabPage.Width - 44 - 130;
      m_formEditControl.Height = TabPage.Height - 20;

      //Buttons nebenan
      m_buttonZoomIn.Left = m_formEditControl.Right + 15;
      m_buttonZoomIn.Top = 10;

      m_buttonZoomOut.Left = m_formEditControl.Right + 15;
      m_buttonZoomOut.Top = m_buttonZoomIn.Bottom + 10;

      m_buttonPreviousPage.Left = m_buttonZoomIn.Left;
      m_buttonPreviousPage.Top = m_buttonZoomOut.Bottom + 20;

      m_buttonNextPage.Left = m_buttonZoomIn.Left;
      m_buttonNextPage.Top = m_buttonPreviousPage.Bottom + 10;
      //unten
      m_buttonBack.Left = m_buttonZoomIn.Left;
      // Back, Print and PDF are stacked from the bottom. If Back is as tall as Print, the two 10
      // px gaps make the PDF button end exactly at the form's bottom edge.
      m_buttonBack.Top = m_formEditControl.Bottom  - 3 * m_buttonPrint.Height - 20;

      m_buttonPrint.Left = m_buttonZoomIn.Left;
      m_buttonPrint.Top = m_buttonBack.Bottom + 10 ;

      m_buttonPDF.Left = m_buttonZoomIn.Left;
      m_buttonPDF.Top = m_buttonPrint.Bottom + 10;

      m_infoNoReport.Left = m_formEditControl.Left;
      m_infoNoReport.Top = m_formEditControl.Top;
      m_infoNoReport.Width = m_formEditControl.Width;
      // The info box covers the top 100 px of the form area and is shown in place of the form.
      m_infoNoReport.Height = 100;
    }

    public override string SystemID
    {
      set
      {
        m_strSystemID = value;
        // Each ID setter sets Enabled from its own value alone, so whichever ID was set last
        // decides.
        Enabled = m_strSystemID.Length > 0;
      }
      get
      {
        return "";
      }
    }

    public override string SystemDataID
    {
      set
      {
        m_strSystemDataID = value;
        Enabled = m_strSystemDataID.Length > 0;
      }
      get
      {
        return "";
      }
    }


    void ShowFormular()
    {
      m_formEditControl.Show();
      m_formEditControl.FieldsData = GetAllFields();
      m_report.ActualPage = 1;
    }

    public override void SetState(HeatingcheckState state)
    {
      m_state = state;
      
      // OK shows the form and the zoom and page buttons and enables print and PDF. Every other
      // state hides them and shows the info box instead, while Back stays visible in both cases.
      if (state == HeatingcheckState.OK)
      {
        Bitmap bitmap = (Bitmap)m_rm.GetObject("OK.Bitmap16");
        bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
        Appearance.Image = bitmap;
        m_formEditControl.Show();
        m_infoNoReport.Hide();
        m_buttonZoomIn.Show();
        m_buttonZoomOut.Show();
        m_buttonPreviousPage.Show();
        m_buttonNextPage.Show();

        m_buttonPrint.Enabled = true;
        m_buttonPDF.Enabled = true;
      }
      else
      {
        Bitmap bitmap = (Bitmap)m_rm.GetObject("Error.Bitmap16");
        bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
        Appearance.Image = bitmap;
        m_formEditControl.Hide();
        m_infoNoReport.Show();
        m_buttonZoomIn.Hide();
        m_buttonZoomOut.Hide();
        m_buttonPreviousPage.Hide();
        m_buttonNextPage.Hide();

        m_buttonPrint.Enabled = false;
        m_buttonPDF.Enabled = false;
      }
    }

    void OnZoomIn(object sender, EventArgs e)
    {
      // The zoom grows by 10 % but by at least 1. For example, 5 gives max(6, 5) = 6, and 100
      // gives max(101, 110) = 110.
      int iZoom = Math.Max(m_report.Zoom + 1, (int)(1.1 * m_report.Zoom));
      m_report.Zoom = iZoom;
      m_formEditControl.Invalidate();

      Config config = new Config(m_database);
      // Each step is written to the config so the next Init starts at the same zoom.
      config.setValue("Heatingcheck.Report.Zoom", iZoom.ToString());
    }

    void OnZoomOut(object sender, EventArgs e)
    {
      // Dividing by 1.1 and truncating undoes one zoom-in step, for example 110 gives 100. The
      // zoom never drops below 1, because at 1 it gives max(1, 0) = 1.
      int iZoom = Math.Max(1, (int)(m_report.Zoom / 1.1));
      m_report.Zoom = iZoom;
      m_formEditControl.Invalidate();

      Config config = new Config(m_database);
      config.setValue("Heatingcheck.Report.Zoom", iZoom.ToString());
    }

    void OnPrint(object sender, EventArgs e)
    {
      FieldList[] dataFields = new FieldList[1];
      dataFields[0] = GetAllFields();

      m_report.Print(dataFields, null, true);

      // If the report met fields its template did not know, the template is saved back with them.
      if (m_report.NewFieldsFound)
      {
        m_report.SaveTemplate(ReportType.Form, null);
      }
    }

    void OnSavePDF(object sender, EventArgs e)
    {
      SaveFileDialog saveFileDialog = new SaveFileDialog();
      saveFileDialog.AddExtension = true;
      saveFileDialog.CheckPathExists = true;
      saveFileDialog.ValidateNames = true;
      saveFileDialog.Filter = Localize.GetText(m_rm, "PDFFile") + 
                              " (*.pdf) | *.pdf";
      // Cancelling the dialog returns without building data or writing a file.
      if (saveFileDialog.ShowDialog() != DialogResult.OK)
      {
        return;
      }

      FieldList[] dataFields = new FieldList[1];
      dataFields[0] = GetAllFields();


      PDFWriter pdfFile = new PDFWriter(m_report);
      pdfFile.SavePDF(dataFields, null, saveFileDialog.FileName);

      if (m_report.NewFieldsFound)
      {
        m_report.SaveTemplate(ReportType.Form, null);
      }
    }


    /// <summary>
    /// Each call replaces m_fieldsData with a fresh list. Customer data must be filled after the
    /// system data, because the customer ID is read from the "SystemCustomerID" field the system
    /// fill adds. Plugin data for m_iType is added last.
    /// </summary>
    FieldList GetAllFields()
    {
      //Programmdaten
      m_fieldsData = new FieldList();
      Config config = new Config(m_database);
      config.FillOwnerData(m_fieldsData);

      //Heizsystem
      DalmeRex.HeatingSystem system = new DalmeRex.HeatingSystem(m_database);
      system.FillSystemData(m_strSystemID, m_fieldsData, false);

      //Messdaten
      SystemData systemData = new SystemData(m_database);
      systemData.GetSystemData(m_strSystemDataID, m_fieldsData);

      //Anlagenpersonen
      string strPersonID = m_fieldsData.GetField("SystemCustomerID");
      Customer customer = new Customer(m_database);
      customer.FillCustomerData(strPersonID, m_fieldsData, false);

      m_reportPluginManager.GetDataFromPlugin(m_iType, m_fieldsData);
      return m_fieldsData;
    }

    private void OnChartNeeded(object sender, TChartEventArgs e)
    {
      //Ermittlung von Logo bzw Etikett
      if (e.Parameter.ToUpper() == "LOGO")
      {
        DalmeRex.Logo logo = new Logo(m_database);
        e.Chart = logo.UserLogo;
        return;
      }

      if (e.Parameter == "3010") //Skala Gesamtheerbewertung
      {
        // Each scale maps its points to a 0–1 fraction, here 0.01 per point, so 75 gives 0.75. A
        // missing or non-numeric score is swallowed and leaves e.Chart unset. Unknown parameters
        // also fall through without a chart.
        int iSumPoints = 0;
        try
        {
          iSumPoints = Int32.Parse(m_fieldsData.GetField("Heizungscheck.PunkteSumme"));
          ColorBand colorBand = new ColorBand();
          colorBand.FontSize = 80;
          colorBand.Value = 0.01f * iSumPoints;
          colorBand.Single = true;
          colorBand.Text = m_fieldsData.GetField("Heizungscheck.PunkteSummeText");
          colorBand.Labels = new string[] { "0", "25", "50", "75", "100" };
          
          e.Chart = colorBand.Bitmap;
        }
        catch
        { }
        return;
      }
      if (e.Parameter == "30101") //Skala Wärmeerzeuger
      {
        int iSumPoints = 0;
        try
        {
          iSumPoints = Int32.Parse(m_fieldsData.GetField("Heizungscheck.PunkteWaermeerzeuger"));
          ColorBand colorBand = new ColorBand();
          colorBand.FontSize = 80;
          // Heat-generator points are divided by 48, so 24 gives 0.5, matching labels at quarters
          // of 48.
          colorBand.Value = iSumPoints / (float)48;
          colorBand.Single = true;
          colorBand.Text = m_fieldsData.GetField("Heizungscheck.PunkteWaermeerzeugerText");
          colorBand.Labels = new string[] { "0", "12", "24", "36", "48" };

          e.Chart = colorBand.Bitmap;
        }
        catch
        { }
        return;
      }

      if (e.Parameter == "30102") //Skala Wärmeverteilung
      {
        int iSumPoints = 0;
        try
        {
          iSumPoints = Int32.Parse(m_fieldsData.GetField("Heizungscheck.PunkteWaermeverteilung"));
          ColorBand colorBand = new ColorBand();
          colorBand.FontSize = 80;
          // Distribution points are divided by 37, and only the two end labels are shown.
          colorBand.Value = iSumPoints / (float)37;
          colorBand.Single = true;
          colorBand.Text = m_fieldsData.GetField("Heizungscheck.PunkteWaermeverteilungText");
          colorBand.Labels = new string[] { "0", "37"};

          e.Chart = colorBand.Bitmap;
        }
        catch { }
        return;
      }

      if (e.Parameter == "30103") //Skala Wärmeübergabe
      {
        int iSumPoints = 0;
        try
        {
          iSumPoints = Int32.Parse(m_fieldsData.GetField("Heizungscheck.PunkteWaermeuebergabe")); 
          ColorBand colorBand = new ColorBand();
          colorBand.FontSize = 80;
          // Transfer points are divided by 15, so 10 gives about 0.67.
          colorBand.Value = iSumPoints / (float)15;
          colorBand.Single = true;
          colorBand.Text = m_fieldsData.GetField("Heizungscheck.PunkteWaermeuebergabeText");
          colorBand.Labels = new string[] { "0", "5", "10","15" };

          e.Chart = colorBand.Bitmap;
        }
        catch { }
        return;
      }
    }

    void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
    {
      // Leaving this tab drops the form's cached bitmap.
      if (e.PreviousSelectedTab == this)
      {
        m_formEditControl.InvalidateBitmap();
      }

      // Entering the tab always restarts at page 1 with freshly loaded data, so edits in other
      // tabs show up.
      if (e.Tab == this)
      {
        m_report.ActualPage = 1;

        m_formEditControl.FieldsData = GetAllFields();
        PageButtonEnabled();

        m_formEditControl.Focus();
      }
    }

    private void OnNextPage(object sender, EventArgs e)
    {
      // PageButtonEnabled disables the buttons at the ends, which keeps the page within 1 to
      // Pages.
      m_report.ActualPage = m_report.ActualPage + 1;
      m_formEditControl.FindTopLeftField();
      m_formEditControl.Invalidate();
      PageButtonEnabled();
    }

    private void OnPreviousPage(object sender, EventArgs e)
    {
      m_report.ActualPage = m_report.ActualPage - 1;
      m_formEditControl.FindTopLeftField();
      m_formEditControl.Invalidate();
      PageButtonEnabled();
    }

    void OnButtonBack(object sender, EventArgs e)
    {
      OnBack();
    }

    public void PageButtonEnabled()
    {
      // On page 1 of 3 only Next is enabled. With a single page, both buttons are disabled.
      m_buttonPreviousPage.Enabled = m_report.ActualPage > 1;
      m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;
    }
  }
}
