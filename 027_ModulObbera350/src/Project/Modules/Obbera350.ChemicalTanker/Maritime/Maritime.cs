/*
 * Hosts the Obbera350 maritime measurement module in the application's module frame; the host
 * calls ShowModul, SetRibbonTab, then Activate and Deactivate. On activation it builds the tab
 * pages, one device instance that all of them share, and a Start/Stop ribbon group. Ribbon clicks,
 * a once-per-second timer that polls start.txt and stop.txt in a remote folder, and an optional
 * auto-start on first connect all use the same start and stop handlers, which pass the command to
 * every tab page. Measured values from any page are written to ActualValues.txt in that folder and
 * then sent back to all pages, and log entries are passed to all pages the same way. Settings are
 * loaded from the database on each activation and saved on deactivation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTabControl;
using ElnoRex.Obbera350;
using Obbera.Modul.Obbera350.TabPages350Maritime;
using Obbera.Modul.Obbera350.TabPages350Parallel;

namespace Obbera.Modul.Obbera350
{
    using TabPageConnection = TabPages350Maritime.TabPageConnection;
    using TabPageConfigure = TabPages350Maritime.TabPageConfigure;
    using TabPageTable = TabPages350Maritime.TabPageTable;
    using TabPageDisplay = TabPages350Maritime.TabPageDisplay;
  public class Maritime : Obbera.Modul.Interface
  {
    private System.Resources.ResourceManager m_rm;
    private DalmeRex.Database m_database;
    private SydaTia.ProgramType m_programType;
    private UserRights m_userRights;

    private Panel m_modulPanel;
    private UltraTabControl m_tabControl;
    private List<TabPageObbera350Maritime> m_tabPages;
    private ElnoRex.Obbera350.Obbera350 m_obbera350;
    private ConfigObbera350Maritime m_configObbera350Maritime;
    /// <summary>
    /// True until the first Activate. Click handlers are attached only then, because the buttons
    /// created in SetRibbonTab outlive each activation, and attaching them again would run start or
    /// stop twice per click.
    /// </summary>
    private bool m_bFirstActivation;

    private RibbonGroup m_ribbonGroupStartStop;
    private ButtonTool m_buttonStart, m_buttonStop;
    /// <summary>
    /// Copied from the AutoStart setting on each Activate and cleared by the first connect that
    /// triggers a start, so auto-start fires at most once per activation.
    /// </summary>
    private bool m_bAutoStart;
    private string m_strRemotePath; // folder of the remote start.txt / stop.txt and ActualValues.txt (setting Maritime.RemotePath)

    /// <summary>
    /// A Windows Forms timer ticks on the UI thread, so its handler can touch buttons and tab pages
    /// directly; it is enabled only between Activate and Deactivate.
    /// </summary>
    private System.Windows.Forms.Timer m_timerRemote;

    #region interface methods
    public Maritime()
    {
      m_rm = new System.Resources.ResourceManager("Obbera.Modul.Obbera350.ModulObbera350", this.GetType().Assembly);
      m_bFirstActivation = true;

      // Remote-Steuerung: Start/Stop von Aussen
      m_timerRemote = new System.Windows.Forms.Timer();
      m_timerRemote.Enabled = false;
      m_timerRemote.Interval = 1000;    // jede Sekunde
      m_timerRemote.Tick += new EventHandler(OnTimerRemote);
    }

    public override bool ShowModul(SydaTia.ProgramType programType, UserRights userRights, DalmeRex.Config config)
    {
      m_programType = programType;
      m_userRights = userRights;

      // The module is offered only when the configuration has both the Obbera350 flag and the
      // Maritime flag set; program type and rights are stored for the tab pages created later in
      // Activate.
      return (config.IsObbera350Maritime && config.IsObbera350); 
    }

    public override string GetCategory()
    {
      return SydaTia.Localize.GetText(m_rm, "CategoryObbera350");
    }

    public override string GetName()
    {
      // wird in Modul.cs als Name im Menü angezeigt, muss übersetzt sein
      return SydaTia.Localize.GetText(m_rm, "Name.Maritime.Text");
    }

    public override int GetIndex()
    {
      // GetIndex: muss innerhalb einer Kategorie eindeutig sein
      return 3565;
    }

    public override System.Drawing.Bitmap GetBitmap()
    {
      // wird in der Ribbonbar angezeigt:
      return (Bitmap)m_rm.GetObject("Maritime.Bitmap");
    }

    /// <summary>
    /// Must run before Activate, which attaches click handlers to the buttons created here; the
    /// group starts hidden and OnConnectionChanged shows it only while the device is connected.
    /// </summary>
    public override void SetRibbonTab(RibbonTab ribbonTab, DalmeRex.Database database)
    {
      // #######################################################################
      // create group start / stop
      m_ribbonGroupStartStop = new RibbonGroup("RibbonGroup.StartStop.Maritime");
      m_ribbonGroupStartStop.Caption = SydaTia.Localize.GetText(m_rm, "Group.StartStop.Text");
      m_ribbonGroupStartStop.Visible = false;

      // start
      m_buttonStart = new ButtonTool("ButtonStart.Maritime");
      m_buttonStart.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;
      m_buttonStart.SharedProps.Caption = SydaTia.Localize.GetText(m_rm, "Button.Start.Text");
      Bitmap bitmapStart = (Bitmap)m_rm.GetObject("StartMeasurement.Bitmap");
      // The colour of the top-left pixel is treated as the background and made transparent.
      bitmapStart.MakeTransparent(bitmapStart.GetPixel(0, 0));
      m_buttonStart.InstanceProps.AppearancesLarge.Appearance.Image = bitmapStart;
      m_ribbonGroupStartStop.Tools.Add(m_buttonStart);

      // stop
      m_buttonStop = new ButtonTool("ButtonStop.Maritime");
      m_buttonStop.InstanceProps.PreferredSizeOnRibbon = RibbonToolSize.Large;
      m_buttonStop.SharedProps.Caption = SydaTia.Localize.GetText(m_rm, "Button.Stop.Text");
      Bitmap bitmapStop = (Bitmap)m_rm.GetObject("StopMeasurement.Bitmap");
      bitmapStop.MakeTransparent(bitmapStop.GetPixel(0, 0));
      m_buttonStop.InstanceProps.AppearancesLarge.Appearance.Image = bitmapStop;
      m_ribbonGroupStartStop.Tools.Add(m_buttonStop);

      // add to group
      ribbonTab.Groups.Add(m_ribbonGroupStartStop); // hidden wegen Rechten am Anfang
    }

    public override int Activate(Panel panel, DalmeRex.Database database)
    {
      if (m_bFirstActivation)
      {
        m_buttonStart.ToolClick += new ToolClickEventHandler(OnStartClicked);
        m_buttonStop.ToolClick += new ToolClickEventHandler(OnStopClicked);
      }
      m_bFirstActivation = false;

      m_modulPanel = panel;
      m_database = database;
      DalmeRex.Config config = new DalmeRex.Config(m_database);

      OnModulHeader(SydaTia.Localize.GetText(m_rm, "Header.Maritime.Text"));

      m_modulPanel.SuspendLayout();

      // A new configuration object is created on each activation; LoadConfiguration fills it,
      // every tab page receives this same instance through Init, and SaveConfiguration later
      // writes back this shared object's values.
      m_configObbera350Maritime = new ConfigObbera350Maritime();

      LoadConfiguration();
      m_bAutoStart = m_configObbera350Maritime.AutoStart;

      #region create tabcontrol, tabs
      
      m_tabControl = new UltraTabControl();
      // The tab control stays hidden until the pages, the device and the connection state are all
      // set up at the end of Activate.
      m_tabControl.Hide();
      m_tabControl.Dock = DockStyle.Fill;
      m_tabControl.ViewStyle = ViewStyle.VisualStudio2005;
      m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.MultiRowAutoSize;
      m_modulPanel.Controls.Add(m_tabControl);

      m_tabPages = new List<TabPageObbera350Maritime>();
      // Page order matters: index 0 must be the connection page, because it is the tab selected
      // below.
      TabPageConnection tabPageConnection = new TabPageConnection(m_rm);
      m_tabPages.Add(tabPageConnection);
      m_tabPages.Add(new TabPageConfigure(m_rm, m_programType, m_database));
      m_tabPages.Add(new TabPageTable(m_rm, m_programType, m_database));
      m_tabPages.Add(new TabPageDisplay(m_rm));

      tabPageConnection.ConnectionChanged += new EventHandler(OnConnectionChanged);

      foreach (TabPageObbera350Maritime tabpage in m_tabPages)
      {
        m_tabControl.Tabs.Add(tabpage);
        // The caption comes from the resource key Tab.<Tag>.Text, so a page whose Tag is Table
        // reads Tab.Table.Text.
        tabpage.Text = SydaTia.Localize.GetText(m_rm, "Tab." + tabpage.Tag + ".Text");
        tabpage.Init(m_configObbera350Maritime);

        tabpage.StatusText += new StatusText(OnStatusText);
        tabpage.NewActualValue += new NewActualValueEventHandler(OnNewActualValues);
        tabpage.Log += new ProtocolEventHandler(OnNewLog);
        // The page's progress percent is forwarded as a value out of a maximum of 100.
        tabpage.Progress += delegate(object sender, ElnoRex.ProgressEventArgs e)
        {
          OnProgress(this, new ProgressEventArgs(e.Percent, 100, true));
        };
        // Apart from OnConnectionChanged, this is the only place Start is re-enabled after
        // OnStopClicked, which leaves both buttons disabled until a page reports Stopped.
        tabpage.Stopped += delegate(object sender, EventArgs e)
        {
          // neues Measure ist bereit (entstanden durch FinishCondition on Key pressed), da kann Start wieder gedrückt werden:
          m_buttonStart.SharedProps.Enabled = true;
          OnStatusText(SydaTia.Localize.GetText(m_rm, "Label.StatusStopped.Text"), false);
        };
      }
      m_tabControl.Tabs[0].Selected = true; // das ist der connection tab, lässt sich aber nicht so einfach finden.
      #endregion

      #region create obbera350, give instances to pages
      // One device instance per activation, built from the database config; all pages share it and
      // Deactivate drops it.
      m_obbera350 = new ElnoRex.Obbera350.Obbera350(config.Connection350, config.IsObbera314, (Country350)config.Country350, config.LogCommunication);
      m_obbera350.LogMessage += new SydaTia.Log.LogEvent(OnLogMessage);

      foreach (TabPageObbera350Maritime tabPage in m_tabPages) // alle tab pages bekommen dieselbe Obbera350 instanz gegeben:
      {
        tabPage.SetDevice(m_obbera350); // enables connection dependend controls
      }

      #endregion

      // Must come after SetDevice, because OnConnectionChanged reads m_obbera350.Connected; it
      // syncs the ribbon group and the buttons, and can trigger auto-start if the device already
      // reports connected.
      OnConnectionChanged(this, EventArgs.Empty);//enables controls dependend on connection

      OnResize(this, null);
      m_modulPanel.Resize += new EventHandler(OnResize);

      m_modulPanel.ResumeLayout();
      m_tabControl.Show();

      // The timer is enabled last, so a remote tick never runs before the tab list and the device
      // exist.
      m_timerRemote.Enabled = true;

      return 0;
    }

    public override bool Deactivate()
    {
      // The timer is stopped first, because a tick would otherwise run start or stop against the
      // tab list and the device that are nulled below.
      m_timerRemote.Enabled = false;

      foreach (TabPageObbera350Maritime tabpage in m_tabPages) // calls this on device
      {
        tabpage.SetConnection(false);
        tabpage.SetDevice(null);
      }

      // Saved before the pages are cleared; the configuration object stays until the next Activate
      // replaces it.
      SaveConfiguration();

      m_ribbonGroupStartStop.Visible = false;

      m_obbera350.Disconnect(); // disconnects Obbera350 port explicit
      m_obbera350 = null;

      m_modulPanel.Resize -= new EventHandler(OnResize);
      m_tabPages.Clear();
      m_tabPages = null;
      m_tabControl.Dispose();
      m_tabControl = null;

      Form form = (Form)m_modulPanel.TopLevelControl;
      form.AcceptButton = null;
      form.CancelButton = null;

      return true;
    }
    #endregion

    #region Handling
    private void OnResize(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Each tick handles start.txt, then stop.txt. A command file is consumed only when its
    /// matching button is enabled. It is deleted and ignored when the opposite state already holds,
    /// e.g. start.txt while Stop is enabled during a measurement. It stays in place while both
    /// buttons are disabled (after Stop, until a page raises Stopped), so a later tick acts on it.
    /// </summary>
    private void OnTimerRemote(object sender, EventArgs e)
    {
      //Remote-Steuerung: Start/Stop von Aussen
      String startFile = System.IO.Path.Combine(m_strRemotePath, "start.txt"); // sobald diese Datei existiert, wird gestartet
      String stopFile = System.IO.Path.Combine(m_strRemotePath, "stop.txt");

      if (System.IO.File.Exists(startFile))
      {
        if (m_buttonStart.SharedProps.Enabled)
        {
          try { System.IO.File.Delete(startFile); }
          catch { return; } // Datei noch gesperrt: beim nächsten Tick erneut versuchen
          // After this call Stop is enabled, so the check below also runs and deletes the already
          // removed file again; File.Delete does not throw for a missing file.
          OnStartClicked(this, EventArgs.Empty);
        }
        if (m_buttonStop.SharedProps.Enabled) // Wenn Datei mit "start" vorhanden aber trotzdem auf "Stop" steht: Datei löschen
        {
          try { System.IO.File.Delete(startFile); }
          catch { }
        }
      }

      if (System.IO.File.Exists(stopFile))
      {
        if (m_buttonStop.SharedProps.Enabled)
        {
          try { System.IO.File.Delete(stopFile); }
          catch { return; } // Datei noch gesperrt: beim nächsten Tick erneut versuchen
          // Stopping disables Stop and leaves Start disabled, so the check below does not fire on
          // this tick.
          OnStopClicked(this, EventArgs.Empty);
        }
        if (m_buttonStart.SharedProps.Enabled) // Wenn Datei mit "stop" vorhanden aber trotzdem auf "Start" steht: Datei löschen
        {
          try { System.IO.File.Delete(stopFile); }
          catch { }
        }
      }
    }

    /// <summary>
    /// Called by the connection page and once from Activate. Whatever the connection state, the
    /// buttons are reset to Start enabled and Stop disabled; the ribbon group is visible only while
    /// connected.
    /// </summary>
    private void OnConnectionChanged(Object sender, EventArgs e) // tabpages und device ist einheitlich connected? -> connect to tabpages
    {
      foreach (TabPageObbera350Maritime tabPage in m_tabPages)
      {
        tabPage.SetConnection(m_obbera350.Connected);
      }
      m_ribbonGroupStartStop.Visible = m_obbera350.Connected;
      m_buttonStart.SharedProps.Enabled = true;
      m_buttonStop.SharedProps.Enabled = false;


      // falls Autostart bei Conenct eingestellt wurde, machen wir jetzt weiter
      if (m_obbera350.Connected && m_bAutoStart)
      {
        m_bAutoStart = false; // nur einmal beim ersten Connect
        OnStartClicked(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Shared by the ribbon button, the start.txt tick and auto-start. The buttons are switched
    /// before StartSystem, so a second tick or click cannot start the measurement twice.
    /// </summary>
    private void OnStartClicked(Object sender, EventArgs e) // User wants to start measurement ##################################################
    {
      m_buttonStart.SharedProps.Enabled = false;
      m_buttonStop.SharedProps.Enabled = true;

      StartSystem();
    }

    /// <summary>
    /// Every page receives StartMeasurement; then OnNewLog sends a start log entry to every page
    /// and the status text is cleared.
    /// </summary>
    private void StartSystem()
    {
      foreach (TabPageObbera350Maritime tabPage in m_tabPages) // start measurement:
      {
        tabPage.StartMeasurement();
      }
      OnNewLog(this, new ProtocolEventArgs(new Log(LogState.Information, DateTime.Now, SydaTia.Localize.GetText(m_rm, "Label.MeasurementStarted.Text"))));
      OnStatusText(string.Empty, false);

    }

    /// <summary>
    /// Only disables Stop; Start stays disabled until a page raises Stopped. Each page receives
    /// StopMeasurement and then a stop log entry.
    /// </summary>
    private void OnStopClicked(Object sender, EventArgs e) // User wants to stop measurement #############################################
    {
      m_buttonStop.SharedProps.Enabled = false;

      foreach (TabPageObbera350Maritime tabPage in m_tabPages) // stop measurement:
      {
        tabPage.StopMeasurement();
      }
      OnNewLog(this, new ProtocolEventArgs(new Log(LogState.Information, DateTime.Now, SydaTia.Localize.GetText(m_rm, "Label.MeasurementStopped.Text"))));

      // gestoppt wird im connection tab.
    }

    /// <summary>
    /// Overwrites ActualValues.txt in the remote folder as ASCII before passing the values to every
    /// page. A failed open or write is retried after 50 ms, up to 10 attempts in all. After the
    /// tenth failure it gives up without reporting, and the pages are still updated.
    /// </summary>
    private void OnNewActualValues(Object sender, NewActualValueEventArgs e)
    {
      // Datei schreiben --------------------------------------------------
      try { System.IO.Directory.CreateDirectory(m_strRemotePath); }
      catch { }

      int i = 0;
      while (true)
      {
        try
        {
          using (System.IO.TextWriter tw = new System.IO.StreamWriter(System.IO.Path.Combine(m_strRemotePath, "ActualValues.txt"), false, System.Text.Encoding.ASCII))
          {
            foreach (ActualValue av in e.ActualValues)
            {
              // Units containing $ or TORQ (in any case) are left out. Each line is
              // value,unit,identifier, with the current culture's decimal separator turned into a
              // point and ° turned into $. For example, value 12,5 with unit °C and identifier 3
              // in a comma-decimal culture gives 12.5,$C,3.
              if (!av.Unit.Contains("$") && !av.Unit.ToUpperInvariant().Contains("TORQ"))
              {
                tw.WriteLine(av.Value.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator) + "," + av.Unit.Replace("°", "$") + "," + av.Identifier.ToString());
              }
            }
          }
        }
        catch
        {
          Thread.Sleep(50);
          i++;
          // i counts failures: the loop retries while there have been fewer than 10, and the tenth
          // failure falls through to the break.
          if (i < 10) { continue; } // Try Again
        }
        break; // break from while
      }

      // dann die TabPages: 
      foreach (TabPageObbera350Maritime tabPage in m_tabPages)
      {
        tabPage.SetNewActualValue(e.ActualValues);
      }
    }

    private void OnNewLog(Object sender, ProtocolEventArgs e)
    {
      // Log entries go to every page; m_tabPages is set only between Activate and Deactivate.
      foreach (TabPageObbera350Maritime tabPage in m_tabPages)
      {
        tabPage.AddNewLog(e.Log);
      }
    }
    #endregion

    #region method
    /// <summary>
    /// Reads each setting from the database, with a default when it is absent. Numeric values go
    /// through int.Parse, so a stored non-number throws out of Activate. Parity maps 1 to Odd, 2 to
    /// Even and anything else to None; stop bits map 2 to Two and anything else to One.
    /// </summary>
    private void LoadConfiguration()
    {
      DalmeRex.Config config = new DalmeRex.Config(m_database);
      m_configObbera350Maritime.MeasureTime =      int.Parse(config.getValue("Maritime.MeasureTime", "300"));
      m_configObbera350Maritime.FreshAirTime =     int.Parse(config.getValue("Maritime.FreshAirTime", "300"));
      m_configObbera350Maritime.MeasureCycle = int.Parse(config.getValue("Maritime.MeasureCycle", "5"));
      m_configObbera350Maritime.SaveCycle =        int.Parse(config.getValue("Maritime.SaveCycle", "24"));
      m_configObbera350Maritime.XLSPath = config.getValue("Maritime.XLSPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
      m_configObbera350Maritime.ModbusPath = config.getValue("Maritime.ModbusPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
      m_configObbera350Maritime.DisplayZoom = Int32.Parse(config.getValue("Maritime.DisplayZoom", "100"));
      m_configObbera350Maritime.AutoStart = (config.getValue("Maritime.AutoStart", "0") == "1");
      // The remote folder is kept in this class, not in the shared configuration object; the timer
      // and the ActualValues.txt writer use it.
      m_strRemotePath = config.getValue("Maritime.RemotePath", "C:\\testomaritime");

      // modbus:
      m_configObbera350Maritime.Port = Int32.Parse(config.getValue("Maritime.Modbus.Port", "1"));
      m_configObbera350Maritime.Baudrate = Int32.Parse(config.getValue("Maritime.Modbus.Baudrate", "9600"));
      m_configObbera350Maritime.DataBits = Int32.Parse(config.getValue("Maritime.Modbus.DataBits", "8"));
      m_configObbera350Maritime.ModbusID = Int32.Parse(config.getValue("Maritime.Modbus.ID", "1"));
      m_configObbera350Maritime.ModbusStartRegister = Int32.Parse(config.getValue("Maritime.Modbus.StartRegister", "1"));
      m_configObbera350Maritime.ModbusNumberOfRegister = Int32.Parse(config.getValue("Maritime.Modbus.NumberOfRegister", "5"));
      switch (config.getValue("Maritime.Modbus.Parity", "0"))
      {
        case "1": m_configObbera350Maritime.Parity = Parity.Odd; break;
        case "2": m_configObbera350Maritime.Parity = Parity.Even; break;
        default: m_configObbera350Maritime.Parity = Parity.None; break;
      }
      switch (config.getValue("Maritime.Modbus.StopBits", "1"))
      {
        case "2": m_configObbera350Maritime.StopBits = StopBits.Two; break;
        default: m_configObbera350Maritime.StopBits = StopBits.One; break;
      }
    }

    /// <summary>
    /// Uses the same keys and encodings as LoadConfiguration, so a load after a save returns the
    /// same values; Maritime.RemotePath is not written here.
    /// </summary>
    private void SaveConfiguration()
    {
      DalmeRex.Config config = new DalmeRex.Config(m_database);
      config.setValue("Maritime.MeasureTime", m_configObbera350Maritime.MeasureTime.ToString());
      config.setValue("Maritime.FreshAirTime", m_configObbera350Maritime.FreshAirTime.ToString());
      config.setValue("Maritime.MeasureCycle", m_configObbera350Maritime.MeasureCycle.ToString());
      config.setValue("Maritime.SaveCycle", m_configObbera350Maritime.SaveCycle.ToString());
      config.setValue("Maritime.XLSPath", m_configObbera350Maritime.XLSPath);
      config.setValue("Maritime.ModbusPath", m_configObbera350Maritime.ModbusPath);
      config.setValue("Maritime.DisplayZoom", m_configObbera350Maritime.DisplayZoom.ToString());
      config.setValue("Maritime.AutoStart", m_configObbera350Maritime.AutoStart ? "1" : "0");

      // modbus:
      config.setValue("Maritime.Modbus.Port", m_configObbera350Maritime.Port.ToString());
      config.setValue("Maritime.Modbus.Baudrate", m_configObbera350Maritime.Baudrate.ToString());
      config.setValue("Maritime.Modbus.DataBits", m_configObbera350Maritime.DataBits.ToString());
      config.setValue("Maritime.Modbus.ID", m_configObbera350Maritime.ModbusID.ToString());
      config.setValue("Maritime.Modbus.StartRegister", m_configObbera350Maritime.ModbusStartRegister.ToString());
      config.setValue("Maritime.Modbus.NumberOfRegister", m_configObbera350Maritime.ModbusNumberOfRegister.ToString());
      if (m_configObbera350Maritime.StopBits == StopBits.Two)
        config.setValue("Maritime.Modbus.StopBits", "2");
      else
        config.setValue("Maritime.Modbus.StopBits", "1");
      switch (m_configObbera350Maritime.Parity)
      {
        case Parity.Odd: config.setValue("Maritime.Modbus.Parity", "1"); break;
        case Parity.Even: config.setValue("Maritime.Modbus.Parity", "2"); break;
        default: config.setValue("Maritime.Modbus.Parity", "0"); break;
      }
    }
    #endregion

  }

  /// <summary>
  /// A single process-wide instance created by the static constructor; it holds plain start and
  /// stop request flags, both false at first, with no locking around them.
  /// </summary>
  public class MaritimeController
  {
    private static MaritimeController m_maritimeController;
    private bool m_bStartRequest, m_bStopRequest;

    static MaritimeController()
    {
      m_maritimeController = new MaritimeController();
    }

    private MaritimeController()
    {
      m_bStartRequest = false;
      m_bStopRequest = false;
    }

    public static MaritimeController Instance
    {
      get
      {
        return m_maritimeController;
      }
    }

    public bool StartRequest { get { return m_bStartRequest; } set { m_bStartRequest = value; } }
    public bool StopRequest { get { return m_bStopRequest; } set { m_bStopRequest = value; } }
  }

}
