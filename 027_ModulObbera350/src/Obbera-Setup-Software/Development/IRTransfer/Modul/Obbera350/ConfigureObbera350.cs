/*
 * Hosts the configuration screen for an Obbera 350 measuring device as a pluggable UI module: it
 * decides whether the module is offered, builds a set of configuration tab pages when activated,
 * and tears them down on deactivation. One shared device object is handed to every tab, and a
 * WinForms timer keeps probing or re-establishing the device connection, switching between an info
 * box and the device tabs. Tabs report edits, messbox switches and device renames back here, and
 * the module fans those out to all tabs or enables the save button. Activate must run before any
 * other member that touches the panel, tabs or device.
 */
using System;
using ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabs;

using SydaTia;
using SydaTia.Log;
using Obbera.UI.Errors;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera350;
using DalmeRex;
using Obbera.UI;

namespace Obbera.Modul.Obbera350
{
    /// <summary>
    /// Event data for a changed device name
    /// </summary>
    public class DeviceNameChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields default to 0 and an empty string in the parameterless constructor and are
        /// freely settable afterwards.
        /// </summary>
        private int m_iCanID;
        private string m_strName;

        /// <summary>
        /// Element initialisieren
        /// </summary>
        public DeviceNameChangedEventArgs()
        {
            m_iCanID = 0;
            m_strName = string.Empty;
        }

        /// <summary>
        /// Element initialisieren
        /// </summary>
        /// <param name="CanID">CanID</param>
        /// <param name="Name">Wert</param>
        public DeviceNameChangedEventArgs(int CanID, string Name)
        {
            m_iCanID = CanID;
            m_strName = Name;
        }
        /// <summary>
        /// CanID
        /// </summary>
        public int CanID
        {
            get { return m_iCanID; }
            set { m_iCanID = value; }
        }

        /// <summary>
        /// Wert
        /// </summary>
        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }
    } // public class DeviceNameChangedEventArgs

    /// <summary>
    /// UI of Obbera 350
    /// </summary>
    public class ConfigureObbera350 : Interface
    {
        /// <summary>
        /// Resource manager for the module's texts and images; it is also passed into every tab
        /// page.
        /// </summary>
        private ResourceManager m_rm;
        private Panel m_modulPanel;                                     //modul panel

        private Database m_database;                                    //database object
        private ProgramType m_programType;                              //current program type

        private TInfoBox m_infoBox;
        private UltraTabControl m_tabControlDevice;
        private UltraTabControl m_tabControl;
        /// <summary>
        /// Holds every TabPageConfig created in Activate, in creation order, whichever of the two
        /// tab controls a page sits on.
        /// </summary>
        private ArrayList m_tabPages;

        /// <summary>
        /// True only after a successful Connect in the timer and until IsAlive fails; it decides
        /// whether the info box or the device tabs are visible.
        /// </summary>
        private bool m_bConnected;
        private ElnoRex.Obbera350.Obbera350 m_device;
        private Timer m_timer;                                          //timer 
        /// <summary>
        /// Set for the duration of OnTimerTick so a tick that arrives while another is still
        /// running returns at once.
        /// </summary>
        private bool m_bInTimer;                                        //executes timer
        private TButtonX m_buttonSave;                                  //save button

        /// <summary>
        /// Init modul
        /// </summary>
        public ConfigureObbera350()
        {
            // The base name must match the embedded resource of this assembly, or every Localize
            // and GetObject lookup below fails.
            m_rm = new ResourceManager("Obbera.Modul.Obbera350.ModulObbera350", GetType().Assembly);

            m_tabPages = new ArrayList();

            m_bConnected = false;
            m_bInTimer = false;
            // Created disabled with a 5000 ms interval; Activate shortens it to 3000 ms and starts
            // it.
            m_timer = new Timer();
            m_timer.Interval = 5000;
            m_timer.Enabled = false;
            m_timer.Tick += new EventHandler(OnTimerTick);
        }

        /// <summary>
        /// Device 350
        /// </summary>
        internal ElnoRex.Obbera350.Obbera350 Device
        {
            get { return m_device; }
            set { m_device = value; }
        }

        /// <summary>
        /// Ressource manager of UI
        /// </summary>
        internal ResourceManager ResMan
        {
            get { return m_rm; }
        }

        /// <summary>
        /// Determinate if the UI modul should be displayed
        /// </summary>
        /// <param name="programType">current program type</param>
        /// <param name="userRights">user rights</param>
        /// <param name="config">config data</param>
        /// <returns>true, if modul is shown</returns>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // The program type is stored even when the module ends up hidden.
            m_programType = programType;

            // Shown only when the configuration enables the 350 device and the program runs as
            // ProgramType.Common.
            return config.IsObbera350 && m_programType == ProgramType.Common;
        }

        /// <summary>
        /// Categorie name of UI (method of the base class, is overloaded in the derived class)
        /// </summary>
        /// <returns>localized name</returns>
        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryObbera350");
        }

        /// <summary>
        /// UI name (method of the base class, is overloaded in the derived class)
        /// </summary>
        /// <returns>localized name</returns>
        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameConfigure350");
        }

        /// <summary>
        /// Index in the menu (method of the base class, is overloaded in the derived class)
        /// </summary>
        public override int GetIndex()
        {
            // Fixed sort key that positions this entry among the other modules in the menu.
            return 3580;
        }

        /// <summary>
        /// Bitmap in the menu (method of the base class, is overloaded in the derived class)
        /// </summary>
        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("Obbera350_32");
        }

        /// <summary>
        /// Activate the modul
        /// </summary>
        /// <param name="panel">view panel of the UI</param>
        /// <param name="database">database object</param>
        public override int Activate(Panel panel, Database database)
        {
            // Wait cursor covers the tab construction and the first synchronous connection attempt
            // below.
            Cursor.Current = Cursors.WaitCursor;

            m_database = database;
            m_bConnected = false;
            // Layout is suspended while controls are added and resumed only after the first
            // connection attempt, before anything is made visible.
            panel.SuspendLayout();

            m_modulPanel = panel;

            OnModulHeader(Localize.GetText(m_rm, "HeaderConfigure350"));

            m_buttonSave = new TButtonX(m_rm, "Ready");
            // Stays disabled until a tab raises ValuesChanged, so Deactivate only prompts when
            // something was edited.
            m_buttonSave.Enabled = false;
            m_buttonSave.Click += new EventHandler(OnApplyClicked);
            m_modulPanel.Controls.Add(m_buttonSave);

            // Created hidden; it shares the device tab control's bounds and is shown in its place
            // while no device is connected.
            m_infoBox = new TInfoBox();
            m_infoBox.Hide();
            m_infoBox.Left = 10;
            m_infoBox.Height = 80;
            m_infoBox.Text = Localize.GetText(m_rm, "Infobox.Connection.Text");
            m_modulPanel.Controls.Add(m_infoBox);

            m_tabControlDevice = new UltraTabControl();
            m_tabControlDevice.Hide();
            m_tabControlDevice.ViewStyle = ViewStyle.Office2007;
            m_tabControlDevice.TabLayoutStyle = TabLayoutStyle.SingleRowSizeToFit;
            m_modulPanel.Controls.Add(m_tabControlDevice);

            m_tabControl = new UltraTabControl();
            m_tabControl.Hide();
            m_tabControl.InterTabSpacing = 0;
            m_tabControl.ViewStyle = ViewStyle.Office2007;
            m_tabControl.TabLayoutStyle = TabLayoutStyle.MultiRowAutoSize;
            m_modulPanel.Controls.Add(m_tabControl);

            // Cleared first so a second activation does not keep pages left over from an earlier
            // one.
            m_tabPages.Clear();
            m_tabPages.Add(new TabPages.TabPageConnection(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageBus(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageDevice(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageDiagnostics(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageClock(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageDisplay(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageCutOff(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageCalibration(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageCalibrationCO2IR(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageSensorData(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageNO2Addition(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageFuel(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageRusszahl(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPagePressureSettings(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageDiameter(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPagePitotTube(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageDewpoint(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPagePrintText(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPagePassword(m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPageAnalog(m_rm, m_database));
            
            // Pages flagged IsDevice go to the upper device tab control, all others to the lower
            // one; Init runs after the page has been added to its control.
            foreach (TabPages.TabPageConfig tab in m_tabPages)
            {
                if (tab.IsDevice)
                {
                    m_tabControlDevice.Tabs.Add(tab);
                }
                else
                {
                    m_tabControl.Tabs.Add(tab);
                }
                tab.Init();
            }

            Config config = new Config(m_database);
            // One device object built from the stored connection, country and logging settings is
            // shared by all pages.
            m_device = new ElnoRex.Obbera350.Obbera350(config.Connection350, false, (Country350)config.Country350, config.LogCommunication);
            m_device.LogMessage += new LogEvent(OnLogMessage);

            // The device is assigned only after every page has run Init.
            foreach (TabPages.TabPageConfig tab in m_tabPages)
            {
                tab.Device = m_device;
            }

            // Lays out the controls once for the current panel size, then keeps them in step on
            // later resizes.
            OnResize(this, null);
            m_modulPanel.Resize += new EventHandler(OnResize);

            foreach (TabPages.TabPageConfig tab in m_tabPages)
            {
                tab.ValuesChanged += new EventHandler(OnValuesChanged);
                tab.MessboxChanged += new MessboxChangedEventHandler(OnMessboxChanged);
                tab.DeviceNameChanged += new DeviceNameChangedEventHandler(OnDeviceNameChanged);
                // Every page starts disconnected; ConnectionChanged flips them once Connect
                // succeeds.
                tab.Connected = false;
            }

            m_bInTimer = false;
            // Runs the first connection attempt synchronously so m_bConnected is already known
            // when choosing what to show below.
            OnTimerTick(this, EventArgs.Empty);
            // Overrides the 5000 ms set in the constructor; later attempts and liveness checks
            // happen every 3 s.
            m_timer.Interval = 3000;
            m_timer.Tick += new EventHandler(OnTimerTick);
            m_timer.Enabled = true;

            panel.ResumeLayout();
            if (m_bConnected)
            {
                m_tabControlDevice.Show();
            }
            else
            {
                m_infoBox.Show();
            }
            m_tabControl.Show();

            Cursor.Current = Cursors.Default;
            // Always returns 0.
            return 0;
        }

        /// <summary>
        /// Deactivate the modul
        /// </summary>
        public override bool Deactivate()
        {
            // Unsaved changes: Yes saves, and on failure shows message 22007 and keeps the module
            // active; No discards; Cancel or any other answer also keeps the module active.
            if (m_buttonSave.Enabled)
            {
                switch (Error.showYesNoCancel(m_rm, 22006))
                {
                    case DialogResult.Yes:
                        if (SaveDataToDevice() == false)
                        {
                            Error.showInfo(m_rm, 22007);
                            return false;
                        }
                        break;

                    case DialogResult.No:
                        break;

                    default:
                        return false;
                }
            }

            // The timer is stopped and unhooked before m_device is disposed and set to null, since
            // a later tick would dereference it.
            m_modulPanel.Resize -= new EventHandler(OnResize);
            m_timer.Enabled = false;
            m_timer.Tick -= new EventHandler(OnTimerTick);
            // Assumes the panel's top-level control is a Form; its AcceptButton is cleared before
            // the controls go.
            Form form = (Form)m_modulPanel.TopLevelControl;
            form.AcceptButton = null;
            m_modulPanel.Controls.Clear();

            m_tabControlDevice.Tabs.Clear();
            m_tabControlDevice.Dispose();
            m_tabControlDevice = null;

            m_tabControl.Tabs.Clear();
            m_tabControl.Dispose();
            m_tabControl = null;

            // Each page is marked disconnected before it is disposed.
            foreach (TabPages.TabPageConfig tab in m_tabPages)
            {
                tab.Connected = false;
                tab.Dispose();
            }
            m_tabPages.Clear();
            m_device.Dispose();
            m_device = null;

            m_buttonSave.Dispose();
            m_buttonSave = null;
            return true;
        }

        /// <summary>
        /// resize tab control
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            // The null check covers resize events after Deactivate has set the tab controls to
            // null.
            if (m_tabControl != null)
            {
                m_tabControlDevice.Left = 5;
                m_tabControlDevice.Top = 10;
                // Example: panel 800 wide gives the device tabs width 800 - 5 - 11 = 784, spanning
                // y 10 to 160.
                m_tabControlDevice.Width = m_modulPanel.Width - m_tabControlDevice.Left - 11;
                m_tabControlDevice.Height = 150;
                // The info box takes exactly the device tab control's rectangle, because only one
                // of the two is visible at a time.
                m_infoBox.Bounds = m_tabControlDevice.Bounds;

                m_buttonSave.Left = 5;
                // Example: panel height 600 and button height 30 put the button top at 560.
                m_buttonSave.Top = m_modulPanel.Height - m_buttonSave.Height - 10;

                m_tabControl.Left = 5;
                m_tabControl.Top = m_tabControlDevice.Bottom + 20; 
                m_tabControl.Width = m_modulPanel.Width - m_tabControl.Left - 11;
                // Continuing the example, the lower tab control starts at 160 + 20 = 180 and gets
                // height 560 - 180 - 10 = 370.
                m_tabControl.Height = m_buttonSave.Top - m_tabControl.Top - 10;
            }
        }

        /// <summary>
        /// Timer: checks or establishes the device connection
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (m_bInTimer)
            {
                return;
            }
            m_bInTimer = true;

            // While connected the tick only checks liveness; on a DeviceException the state drops
            // to disconnected and the info box returns.
            if (m_bConnected)
            {
                try
                {
                    m_device.IsAlive();
                }
                catch (DeviceException dex)
                {
                    if (dex.DeviceError == DeviceError.TestFailed)
                    {
                        // For a failed test the full exception text is shown; any other device
                        // error shows the generic connection hint.
                        m_infoBox.Text = dex.ToString();
                    }
                    else
                    {
                        m_infoBox.Text = Localize.GetText(m_rm, "Infobox.Connection.Text");
                    }
                    m_bConnected = false;
                    ConnectionChanged(false);
                }
            }
            else
            {
                // Settings are read again on every tick, so a changed connection setting is used
                // on the next attempt.
                Config config = new Config(m_database);
                m_device.Connection = config.Connection350;
                try
                {
                    m_device.Connect();
                    m_bConnected = true;
                    // Fuel names are stored before the pages are told about the connection.
                    SaveFuelNames();
                    ConnectionChanged(true);
                }
                catch (DeviceException dex)
                {
                    // Test failures and USB driver errors show the exception message; other device
                    // errors fall back to the generic hint.
                    if (dex.DeviceError == DeviceError.TestFailed)
                    {
                        m_infoBox.Text = dex.Message;
                    }
                    else if (dex.DeviceError == DeviceError.UsbDriver)
                    {
                        m_infoBox.Text = dex.Message;
                    }
                    else
                    {
                        m_infoBox.Text = Localize.GetText(m_rm, "Infobox.Connection.Text");
                    }
                }
            }
            m_bInTimer = false;
        }

        /// <summary>
        /// Connection changed
        /// </summary>
        /// <param name="bConnected">conneced (true) or not (false)</param>
        private void ConnectionChanged(bool bConnected)
        {
            // Every page gets the new state, then the info box and the device tab control swap
            // visibility.
            foreach (TabPages.TabPageConfig tab in m_tabPages)
            {
                tab.Connected = bConnected;
            }
            if (bConnected)
            {
                m_infoBox.Hide();
                m_tabControlDevice.Show();
            }
            else
            {
                m_infoBox.Show();
                m_tabControlDevice.Hide();
            }
        }

        /// <summary>
        /// UI values changed
        /// </summary>
        private void OnValuesChanged(object sender, EventArgs e)
        {
            // Only SaveDataToDevice disables the button again, and only after a fully successful
            // save while connected.
            m_buttonSave.Enabled = true;
        }

        /// <summary>
        /// Anwenden
        /// </summary>
        private void OnApplyClicked(object sender, EventArgs e)
        {
            SaveDataToDevice();
        }

        /// <summary>
        /// Daten in das Gerät übertragen
        /// </summary>
        private bool SaveDataToDevice()
        {
            bool bSuccess = true;

            // Apply is called on every page even after one fails; each failing page is selected in
            // turn, so the last failing one stays selected.
            foreach (TabPages.TabPageConfig tab in m_tabPages)
            {
                if (tab.Apply() == false)
                {
                    m_tabControl.SelectedTab = tab;
                    bSuccess = false;
                }
            }

            // A save while disconnected leaves the button enabled even when every Apply returned
            // true.
            if (bSuccess && m_bConnected)
            {
                Error.showInfo(m_rm, 22005);
                m_buttonSave.Enabled = false;
            }
            // The system change notification is raised whether or not the save succeeded.
            OnSystemChanged(string.Empty);
            return bSuccess;
        }

        /// <summary>
        /// actual Messbox changed
        /// </summary>
        private void OnMessboxChanged(object sender, MessboxChangedEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // All pages are flagged before any receives the new messbox and cleared only after
            // every page has it, so changes raised by one page during the switch find all pages
            // still flagged.
            foreach (TabPages.TabPageConfig tab in m_tabPages)
            {
                tab.IsUpdating = true;
            }

            foreach (TabPages.TabPageConfig tab in m_tabPages)
            {
                tab.SetActualMessbox(e.Messbox);
            }

            foreach(TabPages.TabPageConfig tab in m_tabPages)
            {
                tab.IsUpdating = false;
            }
            // Afterwards the tab with key "Device" in the lower tab control is selected.
            m_tabControl.Tabs["Device"].Selected = true;

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// device name changed
        /// </summary>
        private void OnDeviceNameChanged(object sender, DeviceNameChangedEventArgs e)
        {
            // Every page receives the rename, including the page that raised it.
            foreach(TabPages.TabPageConfig tab in m_tabPages)
            {
                tab.ChangeDeviceName(e.CanID, e.Name);
            }
        }

        /// <summary>
        /// save fuel names
        /// </summary>
        private void SaveFuelNames()
        {
            Messboxes messboxes = m_device.Messboxes;
            // Looks for the first messbox whose device type is one of the four listed values; if
            // none matches, nothing is stored.
            for (int i = 0; i < messboxes.Count; i++)
            {
                Messbox messbox = messboxes.GetByIndex(i) as Messbox;
                if ((int)messbox.DeviceType == 350 ||
                    (int)messbox.DeviceType == 349 ||
                    (int)messbox.DeviceType == 352 ||
                    (int)messbox.DeviceType == 351)
                {
                    // The shared device is pointed at that messbox's CAN ID before reading fuel
                    // texts, and it stays pointed there afterwards.
                    m_device.CanID = messbox.CanID; 
                    
                    string[] strFuels = m_device.GetFuelTexts();
                    string strFuelNames = string.Empty;
                    // Joins with '$': fuel texts {"A", "B", "C"} give "A$B$C"; an empty first text
                    // adds no separator.
                    for (int j = 0; j < strFuels.Length; j++)
                    {
                        if (strFuelNames.Length > 0)
                        {
                            strFuelNames += "$";
                        }

                        strFuelNames += strFuels[j]; 
                    }

                    Config config = new Config(m_database);
                    // Trimming drops separators at either end, e.g. {"A", ""} builds "A$" and
                    // stores "A".
                    config.setValueMachine("Fuels.Obbera350", strFuelNames.Trim(new char[] { '$' }));
                    // Only the first matching messbox is read.
                    break;
                }
            }
        }
    } // public class ConfigureObbera350
} // namespace Obbera.Modul.Obbera350
