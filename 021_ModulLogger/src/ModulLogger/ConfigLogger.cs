/*
 * Builds and drives a settings page for a serial-port data logger inside a panel supplied by the
 * host, shown only in the configuration program when the configuration enables the logger.
 * Activate creates two group boxes: one with a radio button per detected COM port plus a
 * connection test, and one where the logger's channel assignments are read, edited and written
 * back. Deactivate tears those controls down, and OnResize lays them out again whenever the panel
 * changes size. Every handler builds a fresh Config from the stored database, so the chosen port
 * and logger interval are read at the moment they are used. Device errors from the instrument are
 * turned into error dialogs.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;

using DalmeRex;
using SydaTia;
using SydaTia.Communication;
using SydaTia.Log;
using ElnoRex;
using ElnoRex.Obbera175;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Logger
{
  /// <summary>
  /// Module page plugged into the host through the overridden members, which report when it is
  /// shown, its category, name, sort index and icon, and build and remove its controls.
  /// </summary>
  public class ConfigLogger : Interface
  {
    #region Members
    /// <summary>
    /// Source of every localized text and the icon, and passed on to the buttons and error dialogs
    /// so they can load their own resources.
    /// </summary>
    private ResourceManager m_rm;

    /// <summary>
    /// Kept from Activate so the click handlers can open a Config on the same database later.
    /// </summary>
    private Database m_database;
    
    private Panel m_modulPanel;
    private UltraGroupBox m_groupSerial;
    private UltraGroupBox m_groupChannels;

    /// <summary>
    /// Number of COM ports probed; array slot uCom stands for port uCom + 1, so slot 0 is COM 1.
    /// </summary>
    private static int m_uMaxSerialPorts = 64;
    /// <summary>
    /// One button per possible port, even when no device exists there. Absent ports keep empty Text
    /// and are never added to the group, and both Activate and OnResize use a non-empty Text as the
    /// sign that a port exists.
    /// </summary>
    private TRadioButton[] m_radioCOM;
    private TInfoBox m_infoConnection;
    private TButtonX m_buttonTest;
    private TButtonX m_buttonReadChannels;
    private TButtonX m_buttonSaveChannels;

    /// <summary>
    /// Parallel to m_comboChannels: entry i is the caption and editor for logger channel i + 1.
    /// Both stay null until channels have been read from the instrument.
    /// </summary>
    private Label[] m_labelChannels;
    private ComboBox[] m_comboChannels;

    /// <summary>
    /// Column pitch for the port buttons: the widest button plus 15 pixels, with a minimum of 200
    /// before the padding.
    /// </summary>
    private int m_iWidthRadio;

    #endregion

    #region Konstruktor

    public ConfigLogger()
    {
      m_rm = new ResourceManager("Obbera.Modul.Logger.ModulLogger",
        GetType().Assembly);
    }

    #endregion

    #region Methoden

    /// <summary>
    /// Returns true only when both conditions hold; any other program type, or a configuration
    /// without a logger, hides the page.
    /// </summary>
    public override bool ShowModul(ProgramType programType, UserRights userRights,
      Config config)
    {

      if (programType != ProgramType.ConfigurationSoftware)
      {
        return (false);
      }

      if (!(config.IsLogger))
      {
        return (false);
      }

      return (true);
    }

    #region Parameter vom Interface Oberfläche

    public override string GetCategory()
    {
      return (Localize.GetText(m_rm, "CategoryInstrument"));
    }

    public override string GetName()
    {
      return (Localize.GetText(m_rm, "NameLoggerConfigure"));
    }

    public override int GetIndex()
    {
      return (3220);
    }

    public override Bitmap GetBitmap()
    {
      return ((Bitmap)m_rm.GetObject("LoggerConfigure32"));
    }

    #endregion

    /// <summary>
    /// Builds the whole page and returns 0. The port preselection can write a new port number into
    /// the configuration as a side effect.
    /// </summary>
    public override int Activate(Panel panel, Database database)
    {

      m_database = database;
      Config config = new Config(m_database);

      // Layout is suspended and the groups stay hidden until OnResize has placed every control, so
      // nothing is drawn at default positions.
      panel.SuspendLayout();

      // Modul-Panel 
      m_modulPanel = panel;

      // Message Oben
      OnModulHeader(Localize.GetText(m_rm, "HeaderLoggerConfigure"));

      #region Gruppe Serielle Verbindung
      
      // Gruppe für serielle Verbindung
      m_groupSerial = new UltraGroupBox();
      m_groupSerial.Text = Localize.GetText(m_rm, "Tab.Serial.Text");
      m_groupSerial.ViewStyle = GroupBoxViewStyle.WindowsXP;
      m_groupSerial.Hide();
      m_modulPanel.Controls.Add(m_groupSerial);

      // Radio Buttons
      SerialDeviceInfo serialDevice = new SerialDeviceInfo();
      m_radioCOM = new TRadioButton[m_uMaxSerialPorts];
      int iRadio = 0;
      m_iWidthRadio = 200;
      int iUsbAdapter = -1;
      for (int uCom = 0; uCom < m_radioCOM.Length; uCom ++)
      {
        int i = uCom + 1;
        m_radioCOM[uCom] = new TRadioButton();
        m_radioCOM[uCom].AutoSize = true;
        // An empty friendly name means no device on that port; that button is left out of the
        // group and gets no click handler.
        string szName = serialDevice.GetFriendlyName(uCom + 1);
        if (szName.Length > 0)
        {
          m_radioCOM[uCom].Text = "COM " + i.ToString() + " [" + szName + "]";
          m_radioCOM[uCom].Click += new EventHandler(OnRadioCOMClicked);
          m_groupSerial.Controls.Add(m_radioCOM[uCom]);
          iRadio++;
        }
        else
        {
          m_radioCOM[uCom].Text = string.Empty;
        }
        // The check runs on every port, so when several ports match, the highest one wins.
        if (szName.StartsWith("USB-Interface obbera 175/177"))
        {
          iUsbAdapter = uCom;
        }
        // Width is compared for absent ports too; their empty auto-sized buttons are narrow and
        // rarely raise the maximum. Example: widest button 230 gives a pitch of 230 + 15 = 245.
        if (m_iWidthRadio < m_radioCOM[uCom].Width)
        {
          m_iWidthRadio = m_radioCOM[uCom].Width;
        }
      }
      m_iWidthRadio += 15;
      // A detected USB adapter overrides the stored port and is written back to the configuration.
      // Otherwise the stored port is preselected only if a device was found on it.
      if (iUsbAdapter >= 0)
      {
        config.SerialPortLogger = iUsbAdapter + 1;
        m_radioCOM[iUsbAdapter].Checked = true;
      }
      else if (m_radioCOM[config.SerialPortLogger - 1].Text.Length > 0)
      {
        m_radioCOM[config.SerialPortLogger - 1].Checked = true;
      }

      // Info zur Verbindung
      m_infoConnection = new TInfoBox();
      m_infoConnection.Text = Localize.GetText(m_rm, "Info.USBConnection.Text");
      m_infoConnection.Left = 10;
      m_infoConnection.Height = 50;
      m_infoConnection.Hide();
      m_groupSerial.Controls.Add(m_infoConnection);

      // Test-Button 
      m_buttonTest = new TButtonX(m_rm, "TestConnection");
      m_buttonTest.Click += new EventHandler(OnButtonTestClicked);
      m_groupSerial.Controls.Add(m_buttonTest);

      #endregion

      #region Gruppe Kanale

      m_groupChannels = new UltraGroupBox();
      m_groupChannels.ViewStyle = GroupBoxViewStyle.WindowsXP;
      m_groupChannels.Text = Localize.GetText(m_rm, "Tab.Channels.Text");
      m_groupChannels.Hide();
      m_modulPanel.Controls.Add(m_groupChannels);

      m_buttonReadChannels = new TButtonX(m_rm, "ReadChannels");
      m_buttonReadChannels.Click += new EventHandler(OnButtonReadChannelsClicked);
      m_groupChannels.Controls.Add(m_buttonReadChannels);

      m_buttonSaveChannels = new TButtonX(m_rm, "SaveChannels");
      m_buttonSaveChannels.Click += new EventHandler(OnButtonSaveChannelsClicked);
      m_buttonSaveChannels.Enabled = false;
      m_groupChannels.Controls.Add(m_buttonSaveChannels);

      #endregion

      // Layout anpassen
      OnResize(this, null);

      m_modulPanel.Resize += new EventHandler(OnResize);
      panel.ResumeLayout();
      m_groupSerial.Show();
      m_groupChannels.Show();

      return (0);
    }

    /// <summary>
    /// Unhooks the resize handler before disposing, so a later panel resize cannot reach controls
    /// that have been released. The arrays are nulled so a later read starts again from nothing.
    /// </summary>
    public override bool Deactivate()
    {
      m_modulPanel.Resize -= new EventHandler(OnResize);

      m_groupSerial.Dispose();
      m_groupChannels.Dispose();
      m_modulPanel.Controls.Clear();

      m_buttonTest.Dispose();
      m_buttonReadChannels.Dispose();
      m_buttonSaveChannels.Dispose();

      m_buttonTest = null;
      m_buttonReadChannels = null;
      m_buttonSaveChannels = null;
      m_labelChannels = null;
      m_comboChannels = null;

      m_groupSerial = null;
      m_groupChannels = null;

      return (true);
    }

    /// <summary>
    /// Serial group takes the top half of the panel, and the channel group fills the rest below it.
    /// Port buttons flow down a column 30 pixels apart and start a new column when the next row
    /// would pass height minus 60. Example: panel height 600 gives group height 275 and a limit of
    /// 215, so rows sit at 30 through 210 and each column holds 7 ports.
    /// </summary>
    private void OnResize(object sender, EventArgs e)
    {
      if (m_groupSerial != null)
      {
        m_groupSerial.Left = 5;
        m_groupSerial.Top = 10;
        m_groupSerial.Width = m_modulPanel.Width - 16;
        m_groupSerial.Height = (m_modulPanel.Height / 2) - 25;

        int iColumn = 0;
        int iRow = 30;
        for (int uCom = 0; uCom < m_radioCOM.Length; uCom++)
        {
          if (m_radioCOM[uCom].Text.Length > 0)
          {
            m_radioCOM[uCom].Left = 10 + (iColumn * m_iWidthRadio);
            m_radioCOM[uCom].Top = iRow;
            iRow += 30;
            if (iRow > m_groupSerial.Height - 60)
            {
              iRow = 30;
              iColumn++;
            }
          }
        }
      }

      // The test button sits 40 pixels above the group's bottom edge, with the info box to its
      // right and raised 20 pixels so the two overlap vertically.
      m_buttonTest.Location = new System.Drawing.Point(10, m_groupSerial.Height - 40);
      m_infoConnection.Left = m_buttonTest.Right + 15;
      m_infoConnection.Width = m_groupSerial.Width - 20 - m_infoConnection.Left;
      m_infoConnection.Top = m_buttonTest.Top - 20;

      if (m_groupChannels != null)
      {
        m_groupChannels.Left = m_groupSerial.Left;
        m_groupChannels.Top = m_groupSerial.Bottom + 20;
        m_groupChannels.Width = m_groupSerial.Width;
        m_groupChannels.Height = m_modulPanel.Height - m_groupChannels.Top - 10;
      }

      m_buttonReadChannels.Left = 10;
      m_buttonReadChannels.Top = m_groupChannels.Height - 40;
      m_buttonSaveChannels.Left = m_buttonReadChannels.Right + 15;
      m_buttonSaveChannels.Top = m_buttonReadChannels.Top;
    }

    /// <summary>
    /// Works out the port number from the clicked button's array position and stores it in the
    /// configuration; the test, read and save handlers use it.
    /// </summary>
    private void OnRadioCOMClicked(object sender, EventArgs e)
    {
      Config config = new Config(m_database);
      for (int uCom = 0; uCom < m_radioCOM.Length; uCom++)
      {
        if (m_radioCOM[uCom].Equals(sender))
        {
          config.SerialPortLogger = uCom + 1;
          break;
        }
      }
    }

    /// <summary>
    /// Succeeds when a connect and a disconnect both complete. A lost adapter gets its own message;
    /// other device errors show their text. Exceptions of any other type are not caught here.
    /// </summary>
    private void OnButtonTestClicked(object sender, EventArgs e)
    {
      Config config = new Config(m_database);
      try
      {
        using (Device device = new Obbera175(config.SerialPortLogger))
        {
          device.LogMessage += new LogEvent(OnLogMessage);
          device.Connect();
          device.Disconnect();
          Error.showInfo(m_rm, 20008);
        }
      }
      catch (DeviceException ed)
      {
        if (ed.DeviceError == DeviceError.ADAPTER_LOST)
        {
          Error.showError(m_modulPanel, m_rm, 20020);
        }
        else
        {
          Error.showErrorText(m_modulPanel, m_rm, 20007, ed.Message);
        }
      }
    }

    /// <summary>
    /// Removes controls from any earlier read and keeps Save disabled until this read finishes, so
    /// stale combos can never be written back.
    /// </summary>
    private void OnButtonReadChannelsClicked(object sender, EventArgs e)
    {

      if (m_labelChannels != null)
      {
        for (int i = 0; i < m_labelChannels.Length; i++)
        {
          m_groupChannels.Controls.Remove(m_labelChannels[i]);
          m_groupChannels.Controls.Remove(m_comboChannels[i]);
        }

        m_labelChannels = null;
        m_comboChannels = null;
      }
      
      m_buttonSaveChannels.Enabled = false;

      Config config = new Config(m_database);
      try
      {
        using (Obbera175 instrument = new Obbera175(config.SerialPortLogger))
        {
          System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
          instrument.LogMessage += new LogEvent(OnLogMessage);
          instrument.Connect();
          // The instrument's clock is synchronized as part of every channel read.
          instrument.SynchronizeTime();
          // The wait cursor covers only connecting and time sync; reading the channels and
          // building the controls run under the normal cursor.
          System.Windows.Forms.Cursor.Current = Cursors.Default;
          string[] szArrayChannels = instrument.Channels;
          int nCount = szArrayChannels.Length;

          // Kanalnamen bzw. Einheiten
          m_labelChannels = new Label[nCount];
          m_comboChannels = new ComboBox[nCount];
          int iPosX = 200;
          int iDistanceY = 40;
          for (int i = 0; i < nCount; i ++)
          {
            int j = i + 1;
            m_labelChannels[i] = new TLabel();
            m_labelChannels[i].Text = Localize.GetText(m_rm, "Channel.Text") + " " + j.ToString();
            m_labelChannels[i].Left = 10;
            m_labelChannels[i].Top = 42 + (i * iDistanceY);
            m_groupChannels.Controls.Add(m_labelChannels[i]);
            // The first label is measured to set the column for the combos and the row spacing.
            // Example: label height 23 gives a spacing of 37, so labels sit at tops 42, 79, 116
            // and combos at 40, 77, 114.
            if (i == 0)
            {
              iPosX = m_labelChannels[i].Right + 15;
              iDistanceY = m_labelChannels[i].Height + 14;
            }

            // Combobox für Kanal
            m_comboChannels[i] = new TComboBox();
            m_comboChannels[i].FlatStyle = FlatStyle.System;
            // Typed entries are limited to 4 characters; picked list items are not affected by
            // this limit.
            m_comboChannels[i].MaxLength = 4;
            m_comboChannels[i].Left = iPosX;
            m_comboChannels[i].Width = 200;
            m_comboChannels[i].Top = 40 + (i * iDistanceY);
            // An empty channel name from the logger is shown as the localized "unused" text, which
            // the save handler turns back into an empty string.
            if (szArrayChannels[i].Length == 0)
            {
              m_comboChannels[i].Text = Localize.GetText(m_rm, "Unused.Text");
            }
            else
            {
              m_comboChannels[i].Text = szArrayChannels[i];
            }
            m_comboChannels[i].SelectedIndexChanged += new EventHandler(OnComboChannelChanged);
            m_groupChannels.Controls.Add(m_comboChannels[i]);

          }

          // Fills the drop-down lists according to the instrument's type; only the first one to
          // three combos get items, and each one past the first is guarded by nCount. Any other
          // type leaves every list empty, so channels can then only be typed.
          switch (instrument.DeviceType)
          {
            case DeviceType.OBBERA_LOGGER_175_T1_T2:
              m_comboChannels[0].Items.Add(Localize.GetText(m_rm, "Channel7.Text"));
              m_comboChannels[0].Items.Add("FRA1");
              m_comboChannels[0].Items.Add("FRA2");
              m_comboChannels[0].Items.Add("FRA3");
              m_comboChannels[0].Items.Add("FRA4");
              m_comboChannels[0].Items.Add("FRA5");
              m_comboChannels[0].Items.Add("FRA6");
              m_comboChannels[0].Items.Add("FRA7");
              m_comboChannels[0].Items.Add("FRA8");
              if (nCount > 1)
              {
                m_comboChannels[1].Items.Add(Localize.GetText(m_rm, "Channel8.Text"));
                m_comboChannels[1].Items.Add("TRA1");
                m_comboChannels[1].Items.Add("TRA2");
                m_comboChannels[1].Items.Add("TRA3");
                m_comboChannels[1].Items.Add("TRA4");
                m_comboChannels[1].Items.Add("TRA5");
                m_comboChannels[1].Items.Add("TRA6");
                m_comboChannels[1].Items.Add("TRA7");
                m_comboChannels[1].Items.Add("TRA8");
              }
              break;
            case DeviceType.OBBERA_LOGGER_175_T3_HYGROTEMP:
              m_comboChannels[0].Items.Add(Localize.GetText(m_rm, "Channel9.Text"));
              if (nCount > 1)
              {
                m_comboChannels[1].Items.Add(Localize.GetText(m_rm, "Unused.Text"));
              }
              break;
            case DeviceType.OBBERA_LOGGER_175_H1:
              m_comboChannels[0].Items.Add(Localize.GetText(m_rm, "Channel1.Text"));
              m_comboChannels[0].Items.Add(Localize.GetText(m_rm, "Channel3.Text"));
              m_comboChannels[0].Items.Add(Localize.GetText(m_rm, "Channel5.Text"));
              m_comboChannels[0].Items.Add("VK1");
              m_comboChannels[0].Items.Add("VK2");
              m_comboChannels[0].Items.Add("VK3");
              m_comboChannels[0].Items.Add("VK4");
              m_comboChannels[0].Items.Add("VH1");
              m_comboChannels[0].Items.Add("VH2");
              m_comboChannels[0].Items.Add("VH3");
              m_comboChannels[0].Items.Add("VH4");
              m_comboChannels[0].Items.Add("VS1");
              m_comboChannels[0].Items.Add("VS2");
              m_comboChannels[0].Items.Add("VS3");
              m_comboChannels[0].Items.Add("VS4");
              m_comboChannels[0].Items.Add("VV1");
              m_comboChannels[0].Items.Add("VV2");
              m_comboChannels[0].Items.Add("VV3");
              m_comboChannels[0].Items.Add("VV4");
              m_comboChannels[0].Items.Add("VE1");
              m_comboChannels[0].Items.Add("VE2");
              m_comboChannels[0].Items.Add("VE3");
              m_comboChannels[0].Items.Add("VE4");
              m_comboChannels[0].Items.Add("VZ1");
              m_comboChannels[0].Items.Add("VZ2");
              m_comboChannels[0].Items.Add("VZ3");
              m_comboChannels[0].Items.Add("VZ4");
              m_comboChannels[0].Items.Add("VUS1");
              m_comboChannels[0].Items.Add("VUS2");
              m_comboChannels[0].Items.Add("VUS3");
              m_comboChannels[0].Items.Add("VUS4");
              if (nCount > 1)
              {
                m_comboChannels[1].Items.Add(Localize.GetText(m_rm, "Channel2.Text"));
                m_comboChannels[1].Items.Add(Localize.GetText(m_rm, "Channel4.Text"));
                m_comboChannels[1].Items.Add(Localize.GetText(m_rm, "Channel6.Text"));
                m_comboChannels[1].Items.Add("RK1");
                m_comboChannels[1].Items.Add("RK2");
                m_comboChannels[1].Items.Add("RK3");
                m_comboChannels[1].Items.Add("RK4");
                m_comboChannels[1].Items.Add("RH1");
                m_comboChannels[1].Items.Add("RH2");
                m_comboChannels[1].Items.Add("RH3");
                m_comboChannels[1].Items.Add("RH4");
                m_comboChannels[1].Items.Add("RS1");
                m_comboChannels[1].Items.Add("RS2");
                m_comboChannels[1].Items.Add("RS3");
                m_comboChannels[1].Items.Add("RS4");
                m_comboChannels[1].Items.Add("RV1");
                m_comboChannels[1].Items.Add("RV2");
                m_comboChannels[1].Items.Add("RV3");
                m_comboChannels[1].Items.Add("RV4");
                m_comboChannels[1].Items.Add("RE1");
                m_comboChannels[1].Items.Add("RE2");
                m_comboChannels[1].Items.Add("RE3");
                m_comboChannels[1].Items.Add("RE4");
                m_comboChannels[1].Items.Add("RZ1");
                m_comboChannels[1].Items.Add("RZ2");
                m_comboChannels[1].Items.Add("RZ3");
                m_comboChannels[1].Items.Add("RZ4");
                m_comboChannels[1].Items.Add("RUS1");
                m_comboChannels[1].Items.Add("RUS2");
                m_comboChannels[1].Items.Add("RUS3");
                m_comboChannels[1].Items.Add("RUS4");
              }
              break;
            case DeviceType.OBBERA_LOGGER_175_P1_P2_P3:
              m_comboChannels[0].Items.Add(Localize.GetText(m_rm, "Unused.Text"));
              if (nCount > 1)
              {
                m_comboChannels[1].Items.Add(Localize.GetText(m_rm, "Unused.Text"));
              }
              if (nCount > 2)
              {
                m_comboChannels[2].Items.Add(Localize.GetText(m_rm, "Unused.Text"));
              }
              break;
          }
          // Reached only when the whole read succeeded, so Save is enabled only while the combos
          // reflect the instrument.
          m_buttonSaveChannels.Enabled = true;

        }
      }
      catch (DeviceException ex)
      {
        // The cursor is reset here because an exception from Connect or SynchronizeTime skips the
        // reset inside the try.
        System.Windows.Forms.Cursor.Current = Cursors.Default;
        Error.showErrorText(m_rm, 20007, ex.Message);
      }
    }

    /// <summary>
    /// Asks for confirmation first when the configured interval is not 12, and stops if the user
    /// declines. The question comes before the null check, so it can appear even when nothing was
    /// read yet.
    /// </summary>
    private void OnButtonSaveChannelsClicked(object sender, EventArgs e)
    {
      Config config = new Config(m_database);

      // Logger, die nicht im Intervall 12 starten, müssen 
      // nach Eingabe der Kanäle zentral gestoppt und wieder gestartet werden
      if (config.LoggerIntervall != 12)
      {
        if (!Error.showQuestion(m_modulPanel, m_rm, 20014))
        {
          return;
        }
      }

      if (m_comboChannels == null) { return; }

      int nCount = m_comboChannels.Length;
      string[] szArrayChannels = new string[nCount];

      // Logger-Kanäle übernehmen
      for (int i = 0; i < nCount; i++)
      {
        szArrayChannels[i] = m_comboChannels[i].Text;
        // Reverses the mapping done when reading: the localized "unused" text is stored as an
        // empty channel name, while any other text is sent as entered.
        if (szArrayChannels[i] == Localize.GetText(m_rm, "Unused.Text"))
        {
          szArrayChannels[i] = string.Empty;
        }
      }

      // Logger stoppen, ohne die Daten abzurufen
      try
      {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        using (Obbera175 instrument = new Obbera175(config.SerialPortLogger))
        {
          instrument.LogMessage += new LogEvent(OnLogMessage);
          instrument.Connect();
          // Kanäle speichern im Logger
          instrument.Channels = szArrayChannels;
          //evtl. wieder Intervall einschalten, falls Logger nach Configuration
          //im Intervall ist.
          instrument.RestartLogger(config.LoggerIntervall);

        }
      // Runs only after the using block has disposed the instrument; on a device error the catch
      // block resets the cursor instead.
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
      Error.showInfo(m_rm, 20009);
      }
      catch (DeviceException ex)
      {
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        Error.showErrorText(m_rm, 20007, ex.Message);
      }
    }

    /// <summary>
    /// Keeps the first two combos on the same list position, so choosing an entry in one selects
    /// the matching entry in the other. The empty catch absorbs any exception from this step, such
    /// as having fewer than two combos or an index the other list lacks.
    /// </summary>
    private void OnComboChannelChanged(object sender, EventArgs e)
    {
      try
      {
        if (sender.Equals(m_comboChannels[0]))
        {
          m_comboChannels[1].SelectedIndex = m_comboChannels[0].SelectedIndex;
        }
        if (sender.Equals(m_comboChannels[1]))
        {
          m_comboChannels[0].SelectedIndex = m_comboChannels[1].SelectedIndex;
        }
      }
      catch { }
    }
    #endregion
  }
}
