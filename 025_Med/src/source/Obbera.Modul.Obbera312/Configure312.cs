/*
 * Builds a tabbed settings screen for one device inside a host panel and keeps it linked to that
 * device while the screen is active. Configure312 creates one shared device object on the stored
 * COM port and hands it to every TabPageConfig page through Init. A timer then connects to the
 * device, polls it while the link holds, and drops back to retrying when a call fails. Pages
 * report edits through ValuesChanged, which enables the save button, and saving calls Apply on
 * every page. Activate must run before the timer, resize and save handlers can fire, and
 * Deactivate asks about unsaved edits before it releases the device, timer and controls.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using SydaTia.Communication;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using ElnoRex;
using ElnoRex.Obbera312;
using SydaTia.Log;
using Obbera.Modul.Obbera312.TabPagesConfig;

namespace Obbera.Modul.Obbera312
{
    /// <summary>
    /// Host module that owns the device object, the tab pages, the save button and the polling
    /// timer, and decides what state they are all in.
    /// </summary>
    public class Configure312 : Interface
    {
        /// <summary>
        /// Set in Activate; each Config built from it reads and writes the shared settings,
        /// including the "Obbera312.Connection" port key.
        /// </summary>
        private Database m_database;
        /// <summary>
        /// Resource manager for texts, images and message numbers; it is also passed to each page.
        /// </summary>
        private ResourceManager m_rm;
        private ProgramType m_programType;

        /// <summary>
        /// Host panel from Activate; controls are added to it, placed against its size, and cleared
        /// from it in Deactivate.
        /// </summary>
        private Panel m_modulPanel;

        /// <summary>
        /// Single device object shared by all pages; it is created in Activate and disposed and set
        /// to null in Deactivate.
        /// </summary>
        private ElnoRex.Obbera312.Obbera312 m_obbera312;
        /// <summary>
        /// True after Connect succeeded on a timer tick and until IsAlive or a page tick throws.
        /// </summary>
        private bool m_bConnected;

        private Timer m_timer;
        /// <summary>
        /// Guard that makes a tick return at once when one is already running, for example when
        /// Activate calls OnTimerTick directly.
        /// </summary>
        private bool m_bIsInTimer;

        /// <summary>
        /// Save button; its Enabled state also works as the "unsaved edits" flag that Deactivate
        /// checks.
        /// </summary>
        private TButtonX m_buttonSave;

        // tabulator pages
        private UltraTabControl m_tabControl;
        /// <summary>
        /// Pages in creation order; SaveDataToDevice and the timer visit them in this order.
        /// </summary>
        private Collection<TabPageConfig> m_tabPages;

        public Configure312()
        {
            // Loads texts and images from the module's embedded resources by this base name.
            m_rm = new ResourceManager("Obbera.Modul.Obbera312.ModulObbera312",
                                       this.GetType().Assembly);

            // Stays false until a timer tick connects, so no page treats the device as reachable
            // before that.
            m_bConnected = false;
        }

#region Implementation Interface

        /// <summary>
        /// Shows the module only to users with the Macro right and only when the configuration
        /// enables this device; otherwise returns false.
        /// </summary>
        public override bool ShowModul(ProgramType programType,
                                       UserRights userRights,
                                       DalmeRex.Config config)
        {
            // A bitwise test, so the Macro flag only has to be one of the rights held.
            if ((userRights & UserRights.Macro) == 0) return false;

            // Stored before the device check, so it is kept even when the method returns false on
            // the next test.
            m_programType = programType;

            if (!config.IsObbera312) return false;

            return true;
        }

        public override string GetCategory()
        {
            return Localize.GetText(this.m_rm, "CategoryObbera312");
        }

        public override string GetName()
        {
            return Localize.GetText(this.m_rm, "NameConfigure312");
        }

        /// <summary>
        /// Fixed sort position of this module among the host's modules.
        /// </summary>
        public override int GetIndex()
        {
            return 3056;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)this.m_rm.GetObject("Obbera312Configure32");
        }

        /// <summary>
        /// Builds the screen, resolves the port, wires every page to the shared device, and starts
        /// the timer; returns 0 after it has run one tick right away.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            m_database = database;
            // Reads the stored port; a missing key reads as "64", which the next branch treats as
            // "not chosen yet".
            Config config = new Config(m_database);

            panel.SuspendLayout();

            this.m_modulPanel = panel;

            this.OnModulHeader(Localize.GetText(m_rm, "HeaderConfigure312"));

            // Fallback port when the stored value cannot be read or converted.
            int iPort = 1;
            try
            {
                // A non-numeric stored value throws here; the empty catch keeps iPort at 1.
                iPort = Convert.ToInt32(config.getValue("Obbera312.Connection", "64"));
                // The "64" default starts auto-detection: if a first normal COM port is found, it
                // is stored and used, otherwise 64 stays.
                if (iPort == 64)
                {
                    SerialDeviceInfo sdi = new SerialDeviceInfo();
                    int iPortGefunden = sdi.GetFirstNormalCOMPort();
                    if (iPortGefunden != -1)
                    {
                        config.setValue("Obbera312.Connection", iPortGefunden.ToString());
                        iPort = iPortGefunden;
                    }               
                }
            }
            catch
            {
            }
            // Ports below 1 are raised to 1, so the device object always gets a port of at least
            // 1.
            if (iPort < 1) iPort = 1;

            // Only one device object exists for the whole screen; the timer later updates its Port
            // instead of creating a new one.
            this.m_obbera312 = new ElnoRex.Obbera312.Obbera312(iPort);
            // Device log messages are sent on through this module's OnLogMessage.
            this.m_obbera312.LogMessage += new LogEvent(this.OnLogMessage);

            m_bConnected = false;

            // The tab control stays hidden until all pages are added and laid out, then it is
            // shown near the end of Activate.
            m_tabControl = new UltraTabControl();
            m_tabControl.Hide();
            m_tabControl.InterTabSpacing = 0;
            m_tabControl.ViewStyle = ViewStyle.Office2007;
            m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.MultiRowSizeToFit;
            m_modulPanel.Controls.Add(m_tabControl);

            // Button texts come from the resource key "Ready"; clicking it saves through
            // OnApplyClicked.
            this.m_buttonSave = new TButtonX(m_rm, "Ready");
            this.m_buttonSave.Click += new EventHandler(this.OnApplyClicked);

            this.m_modulPanel.Controls.Add(m_buttonSave);

            // Each page gets the same resources and database; the order here is the tab order and
            // the save order.
            this.m_tabPages = new Collection<TabPageConfig>();
            this.m_tabPages.Add(new TabPageConnection(this.m_rm, m_database));
            this.m_tabPages.Add(new TabPageDevice(this.m_rm, m_database));
            this.m_tabPages.Add(new TabPageClock(this.m_rm, m_database));
            this.m_tabPages.Add(new TabPagePrintText(this.m_rm, m_database));
            this.m_tabPages.Add(new TabPageLoggerProgramme(this.m_rm, m_database));
            this.m_tabPages.Add(new TabPageMemory(this.m_rm, m_database));

            // Each tab is added before Init because Init reaches the tab's page and tab control,
            // for example when the logger page subscribes to SelectedTabChanged.
            foreach (TabPageConfig tabPageConfig in this.m_tabPages)
            {
                m_tabControl.Tabs.Add(tabPageConfig);
                // Init builds the page's controls and sets Connected to false, so each page starts
                // in its disconnected state.
                tabPageConfig.Init(this.m_obbera312);
                tabPageConfig.LogMessage += new LogEvent(this.OnLogMessage);
                tabPageConfig.ValuesChanged += new EventHandler(this.OnValuesChanged);
            }

            // The timer starts at 5 s for connection attempts; after a connect it goes to 1 s for
            // polling.
            this.m_timer = new Timer();
            this.m_timer.Interval = 5000;
            this.m_timer.Tick += new EventHandler(this.OnTimerTick);
            this.m_timer.Enabled = true;

            // Cleared before the direct call so the first tick is not skipped by the guard.
            this.m_bIsInTimer = false;
            // call Timer one time
            this.OnTimerTick(this, EventArgs.Empty);

            // Positions the controls once now; later resizes of the panel call OnResize through
            // the handler added next.
            this.OnResize(this, null);
            this.m_modulPanel.Resize += new EventHandler(this.OnResize);
            panel.ResumeLayout();

            m_tabControl.Show();

            // Set last because filling the pages during the first tick can raise ValuesChanged,
            // which would otherwise leave the button enabled with nothing edited.
            this.m_buttonSave.Enabled = false;

            return 0;
        }

        /// <summary>
        /// Returns false to keep the module active, namely on Cancel, an unknown dialog result, or
        /// a save that fails after the user chose Yes; otherwise it releases everything and returns
        /// true.
        /// </summary>
        public override bool Deactivate()
        {
            // check new data
            if (m_buttonSave.Enabled)
            {
                // Reached only when the save button is enabled, meaning some page reported an edit
                // that has not been applied yet.
                DialogResult result;

                result = Obbera.UI.Errors.Error.showYesNoCancel(m_rm, 26006);

                switch (result)
                {
                    // Cancel keeps the module open with the edits still in place.
                    case DialogResult.Cancel:
                        return false;
                    // No drops the edits and goes on to clean up.
                    case DialogResult.No:
                        break;
                    // Yes saves first; a failed save shows a message and keeps the module open so
                    // nothing is lost.
                    case DialogResult.Yes:
                        bool success;
                        success = this.SaveDataToDevice();
                        if (!(success))
                        {
                            Error.showInfo(m_rm, 26011);
                            return false;
                        }
                        break;
                    // Any other dialog result is handled like Cancel.
                    default:
                        return false;
                }
            }

            // Disconnects and disposes the shared device before the pages and controls that use it
            // are torn down.
            if (this.m_obbera312 != null)
            {
                this.m_obbera312.Disconnect();
                this.m_obbera312.Dispose();
                this.m_obbera312 = null;
            }
            this.m_modulPanel.Resize -= new EventHandler(this.OnResize);
            // The timer is stopped and disposed so no further tick runs; a tick would use the
            // device object and the page list, both released here.
            this.m_timer.Enabled = false;
            this.m_timer.Dispose();
            this.m_timer = null;
            Form form = (Form)m_modulPanel.TopLevelControl;
            form.AcceptButton = null;

            // Tabs are cleared and the tab control disposed before the panel is emptied, so the
            // panel can be reused by another module.
            this.m_tabControl.Tabs.Clear();
            this.m_tabControl.Dispose();
            m_tabControl = null;

            this.m_modulPanel.Controls.Clear();
            this.m_tabPages.Clear();
            this.m_tabPages = null;

            return true;
        }

        /// <summary>
        /// Anchors the save button 10 px above the bottom left of the panel and fills the space
        /// above it with the tab control.
        /// </summary>
        private void OnResize(object sender,
                              EventArgs e)
        {
            this.m_buttonSave.Left = 10;
            // For example, a 500 px panel and a 30 px button put the button top at 460.
            this.m_buttonSave.Top = this.m_modulPanel.Height - this.m_buttonSave.Height - 10;

            // Skipped when the tab control is null.
            if (this.m_tabControl != null)
            {
                this.m_tabControl.Left = 10;
                this.m_tabControl.Top = 10;
                // Leaves 10 px on the left and 14 px on the right; a 600 px panel gives a width of
                // 566.
                this.m_tabControl.Width = this.m_modulPanel.Width - this.m_tabControl.Left - 24;
                // Following the example above, 460 - 10 - 10 gives a tab control height of 440.
                this.m_tabControl.Height = this.m_buttonSave.Top - this.m_tabControl.Top - 10;
            }
        }

        /// <summary>
        /// Each tick re-reads the stored port, then either tries to connect or checks that the
        /// device still responds and lets every page poll.
        /// </summary>
        public void OnTimerTick(object sender, EventArgs e)
        {
            // Guard against ticks running inside each other, for example when a message box shown
            // during a tick lets the timer fire again.
            if (this.m_bIsInTimer) return;
            this.m_bIsInTimer = true;

            // The port is read again on every tick, so a COM choice saved by the connection page
            // applies on the next connection attempt.
            Config config = new Config(m_database);

            int iPort = 1;
            try
            {
                iPort = Convert.ToInt32(config.getValue("Obbera312.Connection", "64"));
            }
            catch
            {
            }
            if (iPort < 1) iPort = 1;
            // Port is set on the existing device object even while it is connected.
            this.m_obbera312.Port = iPort;

            // Disconnected branch: try to connect once per tick, 5 s apart.
            if (!m_bConnected)
            {
                try
                {
                    // A failed Connect throws into the empty catch, so nothing changes and the
                    // next tick tries again.
                    this.m_obbera312.Connect();
                    m_bConnected = true;
                    foreach (TabPageConfig config2 in this.m_tabPages)
                    {
                        config2.Connected = m_bConnected;
                    }
                    // While connected the timer runs every second so pages can refresh live
                    // values.
                    this.m_timer.Interval = 1000;
                    // Turned off after the pages were told they are connected, because filling
                    // them can raise ValuesChanged without any user edit.
                    this.m_buttonSave.Enabled = false;
                }
                catch
                {
                }
            }
            else
            {
                // Connected branch: any exception from IsAlive or from a page tick is treated as a
                // lost connection.
                try
                {
                    // Called only for its exception; the return value is not used.
                    this.m_obbera312.IsAlive();
                    foreach (TabPageConfig config2 in this.m_tabPages)
                    {
                        config2.OnTimerTick();
                    }
                }
                catch
                {
                    m_bConnected = false;
                    // The tab control is hidden while the pages switch to disconnected and shown
                    // again after all three passes.
                    this.m_tabControl.Hide();

                    // EnableSelect is turned off while pages change visibility, so tab selection
                    // changes raised during the switch are ignored by pages that check it, such as
                    // the logger page.
                    foreach (TabPageConfig config2 in this.m_tabPages)
                    {
                        config2.EnableSelect = false;
                    }
                    foreach (TabPageConfig config2 in this.m_tabPages)
                    {
                        config2.Connected = false;
                    }
                    // Turned back on only after every page has been set to disconnected.
                    foreach (TabPageConfig config2 in this.m_tabPages)
                    {
                        config2.EnableSelect = true;
                    }

                    // Back to 5 s retries, and the save button is turned off, so edits made while
                    // connected are dropped from the unsaved state.
                    this.m_timer.Interval = 5000;
                    this.m_buttonSave.Enabled = false;
                    this.m_tabControl.Show();
                }
            }

            this.m_bIsInTimer = false;
        }

        /// <summary>
        /// Any page edit marks the screen as having unsaved edits.
        /// </summary>
        private void OnValuesChanged(object sender,
                                     EventArgs e)
        {
            this.m_buttonSave.Enabled = true;
        }

        /// <summary>
        /// Saves to every page and confirms with a message only on success; on failure the pages
        /// show their own errors.
        /// </summary>
        private void OnApplyClicked(object sender, EventArgs e)
        {
            bool success;
            success = this.SaveDataToDevice();
            if ((success))
            {
                Error.showInfo(this.m_rm,
                                  26005);
            }
        }
#endregion
        /// <summary>
        /// Save all data in the device
        /// </summary>
		/// <returns>false if something went wrong</returns> 
        private bool SaveDataToDevice()
        {
            // Starts at true, so with no pages the save counts as successful.
            bool success = true;
            foreach (TabPageConfig config2 in this.m_tabPages)
            {
                // The non-short-circuit &= still calls Apply on the pages after a failed one; for
                // example results true, false, true give false.
                success &= config2.Apply();
            }
            // The save button stays enabled after a failure so the edits stay marked as unsaved.
            if ((success))
            {
                this.m_buttonSave.Enabled = false;
            }
            return success;
        }
    }
}

namespace Obbera.Modul.Obbera312.TabPagesConfig
{
    #region TabPageConfig

    /// <summary>
    /// Base for each settings tab: Init receives the shared device, Connected switches state,
    /// OnTimerTick polls, Apply saves, and edits and logs go up through events.
    /// </summary>
    internal abstract class TabPageConfig : UltraTab
    {
        /// <summary>
        /// Raised through the OnLogMessage overloads; the module subscribes to it in Activate.
        /// </summary>
        public virtual event LogEvent LogMessage;

        /// <summary>
        /// Public flag the module clears while it switches pages to disconnected; handlers that
        /// check it ignore tab selection changes during that time.
        /// </summary>
        public bool EnableSelect = true;

        public abstract void Init(ElnoRex.Obbera312.Obbera312 obbera312);

        /// <summary>
        /// Write-only; the base ignores the value, and pages override it to show or hide themselves
        /// and to load device data.
        /// </summary>
        public virtual bool Connected
        {
            set
            {
            }
        }

        /// <summary>
        /// Called once per timer tick only while the module is connected; the base does nothing.
        /// </summary>
        public virtual void OnTimerTick()
        {
        }

        public virtual event EventHandler ValuesChanged;

        /// <summary>
        /// Raises ValuesChanged only when there is a subscriber; the module's handler enables the
        /// save button.
        /// </summary>
        protected virtual void OnValuesChanged()
        {
            if (this.ValuesChanged != null)
            {
                ValuesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns true when the page saved its values or had nothing to save; the base has nothing
        /// to save.
        /// </summary>
        public virtual bool Apply()
        {
            return true;
        }

        /// <summary>
        /// Wraps the three values in LogEventArgs with this page as sender.
        /// </summary>
        protected virtual void OnLogMessage(LogType logType,
                                  int iNumber,
                                  string strText)
        {
            if ((object)LogMessage != null)
            {
                LogMessage(this, new LogEventArgs(logType,
                                                  iNumber,
                                                  strText));
            }
        }

        /// <summary>
        /// Forwards an existing event unchanged, keeping the original sender, so a page can
        /// subscribe it directly to a device's LogMessage.
        /// </summary>
        protected virtual void OnLogMessage(object sender,
                                  LogEventArgs e)
        {
            if ((object)LogMessage != null)
            {
                LogMessage(sender, e);
            }
        }

    }

    #endregion        
    #region TabPageClock

    /// <summary>
    /// Shows the device clock, offers a manual sync, and keeps a "synchronize time" check box that
    /// is stored in the settings, not on the device.
    /// </summary>
    internal class TabPageClock : TabPageConfig
    {
        ResourceManager m_rm;
        Database m_database;

        ElnoRex.Obbera312.Obbera312 m_obbera312;

        Label m_labelDateTimeText;
        Label m_labelDateTimeValue;
        TButtonX m_buttonSynchronize;

        Label m_labelChangeText;
        TCheckBox m_checkSynchronize;

        /// <summary>
        /// Mirrors the last Connected value; OnTimerTick reads the clock only while it is true.
        /// </summary>
        bool m_bConnected;

        public TabPageClock(ResourceManager rm,
                            Database database)
        {
            this.m_rm = rm;
            this.m_database = database;

            this.Text = Localize.GetText(m_rm, "Tab.Clock.Text");
        }

        /// <summary>
        /// Lays out two labels, a value column and the sync button, then starts disconnected.
        /// </summary>
        public override void Init(ElnoRex.Obbera312.Obbera312 obbera312)
        {
            this.m_obbera312 = obbera312;

            this.m_labelDateTimeText = new TLabel(Localize.GetText(m_rm, "Label.DateTime.Text"), 10, 10);
            this.TabPage.Controls.Add(this.m_labelDateTimeText);

            this.m_labelChangeText = new TLabel(Localize.GetText(m_rm, "Check.Synchronize.Text"), 10, m_labelDateTimeText.Bottom + 2);
            this.TabPage.Controls.Add(this.m_labelChangeText);

            // The value column starts 15 px past the wider label; labels ending at 120 and 150 put
            // it at 165.
            int iMax = this.m_labelDateTimeText.Right;
            if (this.m_labelChangeText.Right > iMax) iMax = this.m_labelChangeText.Right;
            iMax = iMax + 15;

            m_labelDateTimeValue = new TLabel(string.Empty, iMax, 10);
            this.TabPage.Controls.Add(m_labelDateTimeValue);

            // Changing the check box raises ValuesChanged, including when Connected sets it from
            // the stored setting.
            m_checkSynchronize = new TCheckBox();
            m_checkSynchronize.AutoSize = true;
            m_checkSynchronize.Left = iMax;
            m_checkSynchronize.Top = m_labelDateTimeText.Bottom;
            m_checkSynchronize.CheckedChanged += new EventHandler(this.OnChangeClick);
            this.TabPage.Controls.Add(this.m_checkSynchronize);

            this.m_buttonSynchronize = new TButtonX(m_rm, "Synchronize");
            this.m_buttonSynchronize.Click += new EventHandler(OnSynchronizeClick);
            this.TabPage.Controls.Add(m_buttonSynchronize);

            // Disconnected: the tab is hidden, the button is disabled and the time label is empty.
            this.Connected = false;
            this.OnResizePage(this, EventArgs.Empty);
            this.TabPage.Resize += new EventHandler(OnResizePage);
        }

        /// <summary>
        /// Connected state drives tab visibility and the sync button; on connect it loads the
        /// stored sync setting and reads the device time once.
        /// </summary>
        public override bool Connected
        {
            set
            {
                m_bConnected = value;
                this.Visible = value;
                this.m_buttonSynchronize.Enabled = value;


                // Cleared so an old device time is not shown after the link is lost.
                if (!value)
                {
                    this.m_labelDateTimeValue.Text = string.Empty;
                }
                else
                {
                    try
                    {
                        Config config = new Config(this.m_database);
                        // Setting Checked can raise ValuesChanged; the module turns the save
                        // button off again after the connect.
                        this.m_checkSynchronize.Checked = config.SynchronizeTime;

                        // A failed read leaves the label as it was; the empty catch ignores the
                        // error.
                        this.m_labelDateTimeValue.Text = this.m_obbera312.DateTime.ToString("G");
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the sync button 10 px above the bottom left of the page.
        /// </summary>
        private void OnResizePage(object sender, EventArgs e)
        {
            this.m_buttonSynchronize.Location = new Point(10, this.TabPage.Height - 10 - this.m_buttonSynchronize.Height);
        }

        /// <summary>
        /// Refreshes the time only while connected and while this tab is selected, so hidden tabs
        /// cause no device traffic.
        /// </summary>
        public override void OnTimerTick()
        {
            if (m_bConnected && this.Selected)
            {
                try
                {
                    this.m_labelDateTimeValue.Text = this.m_obbera312.DateTime.ToString("G");
                }
                catch (Exception ex)
                {
                    // Shows the error text in place of the time instead of letting it reach the
                    // module, where a thrown exception would be taken as a lost connection.
                    this.m_labelDateTimeValue.Text = ex.Message;
                }
            }
        }

        /// <summary>
        /// Sends a time sync to the device right away, apart from Apply, and reports any failure in
        /// a message box.
        /// </summary>
        private void OnSynchronizeClick(object sender,
                                             EventArgs e)
        {
            try
            {
                this.m_obbera312.SynchronizeTime();
            }
            catch (Exception ex)
            {
                Error.showErrorText(m_rm,
                                    26010,
                                    ex.Message);
                return;
            }
        }

        private void OnChangeClick(object sender,
                                             EventArgs e)
        {
            this.OnValuesChanged();
        }

        /// <summary>
        /// Stores only the check box state in the settings; it never talks to the device and always
        /// returns true.
        /// </summary>
        public override bool Apply()
        {
            Config config = new Config(this.m_database);
            config.SynchronizeTime = m_checkSynchronize.Checked;
            return true;
        }
    }

    #endregion        
    #region TabPageConnection

    /// <summary>
    /// Lets the user pick the COM port from a list of ports that have a name, stores the choice,
    /// and tests a connection on a separate device object.
    /// </summary>
    internal class TabPageConnection : TabPageConfig
    {
        private ResourceManager m_rm;
        private Database m_database;

        /// <summary>
        /// Holds 64 buttons, one per port COM 1 to COM 64, but only the ports with a usable name
        /// are put on the page.
        /// </summary>
        private TRadioButton[] m_radioCOM;

        private TButtonX m_buttonTest;

        public TabPageConnection(ResourceManager rm,
                                 Database database)
        {
            this.m_rm = rm;
            this.m_database = database;

            this.Text = Localize.GetText(m_rm, "Tab.Connection.Text");
        }

        /// <summary>
        /// The shared device object is not kept; the page works only with the stored port and its
        /// own test connection.
        /// </summary>
        public override void Init(ElnoRex.Obbera312.Obbera312 obbera312)
        {
            m_radioCOM = new TRadioButton[64];
            // Starts at 1, so the first listed port sits one row below the top position.
            int iLine = 0;

            iLine++;

            SerialDeviceInfo obbera = new SerialDeviceInfo();
            Config config = new Config(this.m_database);
            int iPort = 1;
            try
            {
                // Here a missing key reads as "1", so COM 1 is preselected when it is listed.
                iPort = Convert.ToInt32(config.getValue("Obbera312.Connection", "1"));
            }
            catch
            {
            }
            if (iPort < 1) iPort = 1;

            // Index i stands for port i + 1; every button is created, but only the listed ones get
            // a click handler.
            for (int i = 0; i < m_radioCOM.Length; i++)
            {
                int iPortNumber = i + 1;

                m_radioCOM[i] = new TRadioButton();
                m_radioCOM[i].Width = 400;
                m_radioCOM[i].Text = "COM " + iPortNumber.ToString();
                m_radioCOM[i].Left = 10;
                // Each listed row moves down by one button height; the + 2 is added once to the
                // offset, not to every row.
                m_radioCOM[i].Top = 10 + (iLine * m_radioCOM[0].Height + 2);

                string strFriendlyName = obbera.GetFriendlyName(i + 1);
                // Ports with no name, or whose name begins with "obbera", stay off the page and so
                // can never be checked.
                if (strFriendlyName.Length > 0 && !strFriendlyName.StartsWith("obbera"))
                {
                    m_radioCOM[i].Text = "COM " + iPortNumber.ToString() + " [" + strFriendlyName + "]";

                    m_radioCOM[i].Click += new EventHandler(this.OnRadioClicked);
                    this.TabPage.Controls.Add(m_radioCOM[i]);
                    // Only a listed port can be preselected; if the stored port is not listed, no
                    // button is checked.
                    if (i + 1 == iPort) m_radioCOM[i].Checked = true;
                    iLine++;
                }
            }


            this.m_buttonTest = new TButtonX(m_rm, "TestConnection");
            this.m_buttonTest.Click += new EventHandler(this.OnButtonTestClicked);
            this.TabPage.Controls.Add(m_buttonTest);

            this.TabPage.Resize += new EventHandler(OnResizePage);
            // Places the test button once now; later page resizes move it through the handler
            // added above.
            this.OnResizePage(this, EventArgs.Empty);
        }

        private void OnResizePage(object sender, EventArgs e)
        {
            this.m_buttonTest.Left = 10;
            this.m_buttonTest.Top = this.TabPage.Height - this.m_buttonTest.Height - 15;
        }

        /// <summary>
        /// The tab is hidden while connected, so the port cannot be changed then; it is shown again
        /// when the link drops.
        /// </summary>
        public override bool Connected
        {
            set
            {
                if (value)
                {
                    // wenn verbunden, entfernen
                    this.Visible = false;
                }
                else
                {
                    this.Visible = true;
                }
            }
        }

        #region Event handler

        /// <summary>
        /// Finds the checked button and stores its port; the result is stored at once, not through
        /// Apply.
        /// </summary>
        private void OnRadioClicked(object sender,
                                    EventArgs e)
        {
            // Stays 0 if no button is checked; with several checked, the highest port wins.
            int iPort = 0;
            for (int i = 0; i < m_radioCOM.Length; i++)
            {
                if ((m_radioCOM[i].Checked)) iPort = i + 1;
            }
            Config config = new Config(this.m_database);
            config.setValue("Obbera312.Connection", iPort.ToString());
        }

        /// <summary>
        /// Opens a short connection on its own device object to the stored port, checks the device
        /// clock, and reports the result.
        /// </summary>
        private void OnButtonTestClicked(object sender,
                                         EventArgs e)
        {
            Config config = new Config(m_database);
            int iPort = 1;
            try
            {
                // Unreadable values fall back to 1, and values below 1 are raised to 1, as in
                // Activate.
                iPort = Convert.ToInt32(config.getValue("Obbera312.Connection", "64"));
            }
            catch
            {
            }
            if (iPort < 1) iPort = 1;

            try
            {
                // The using block disposes the test object even when Connect or the clock read
                // throws.
                using (ElnoRex.Obbera312.Obbera312 obbera312 = new ElnoRex.Obbera312.Obbera312(iPort))
                {
                    obbera312.LogMessage += new LogEvent(this.OnLogMessage);

                    obbera312.Connect();

                    // check Clock
                    DateTime time = obbera312.DateTime;
                    // Difference of device time minus PC time; for example, a device at 12:00:00
                    // and a PC at 12:01:30 give -90 s.
                    TimeSpan timeSpan = time - DateTime.Now;
                    // Outside ±60 s the user is asked whether to set the device clock; the success
                    // message is shown only when the clock is within range.
                    double doSeconds = timeSpan.TotalSeconds;
                    // More than 60 seconds out of sync, do we want to syncronise?
                    if (doSeconds<-60.0 || doSeconds>60.0)
                    {
                        if (Obbera.UI.Errors.Error.showQuestion(this.m_rm,26023)) 
                        {
                            obbera312.DateTime = DateTime.Now;
                        }
                        obbera312.Disconnect();
                    }
                    else
                    {
                        obbera312.Disconnect();
                        Error.showInfo(m_rm, 26002);
                    }
                }
            }
            catch (DeviceException ex)
            {
                // Only DeviceException is caught; a missing device gets its own message, all other
                // device errors show their text.
                DeviceError error = ex.DeviceError;

                switch (error)
                {
                    case DeviceError.NoDevice:
                        Error.showError(m_rm, 26020);
                        break;
                    default:
                        Error.showErrorText(m_rm, 26000, ex.Message);
                        break;
                }
            }
        }

        #endregion
    }

    #endregion

    #region TabPageDevice

    /// <summary>
    /// Shows a read-only list of device type, serial number, firmware and device time, and
    /// refreshes the time while selected.
    /// </summary>
    internal class TabPageDevice : TabPageConfig
    {
        ResourceManager m_rm;
        Database m_database;

        ElnoRex.Obbera312.Obbera312 m_obbera312;

        TDisplayList m_listDevice;

        /// <summary>
        /// Mirrors Connected; OnTimerTick refreshes only while it is true.
        /// </summary>
        bool m_bConnected;

        public TabPageDevice(ResourceManager rm, Database database)
        {
            this.m_rm = rm;
            this.m_database = database;

            this.Text = Localize.GetText(m_rm, "Tab.Device.Text");
        }

        public override void Init(ElnoRex.Obbera312.Obbera312 obbera312)
        {
            this.m_obbera312 = obbera312;

            this.TabPage.AutoScroll = true;

            // Placed at a fixed position; the page's AutoScroll lets the user scroll to content
            // larger than the page.
            m_listDevice = new TDisplayList();
            m_listDevice.Location = new Point(10, 10);
            this.TabPage.Controls.Add(m_listDevice);

            // Starts with the "unknown" line and the tab hidden.
            this.Connected = false;
            this.OnResizePage(this, EventArgs.Empty);
            this.TabPage.Resize += new EventHandler(this.OnResizePage);
        }

        private void OnResizePage(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Connected rebuilds the list from the device; disconnected leaves one "unknown" line.
        /// </summary>
        public override bool Connected
        {
            set
            {
                m_bConnected = value;
                this.Visible = value;

                if (value)
                {
                    try
                    {
                        m_listDevice.Clear();

                        // A failing read stops the list at that point, because the empty catch
                        // skips the lines after it.
                        m_listDevice.AddLine(m_rm.GetString("Label.DeviceType.Text"), m_obbera312.Name);
                        m_listDevice.AddLine(m_rm.GetString("Label.SerialNumber.Text"), m_obbera312.SerialNumber);
                        m_listDevice.AddLine(m_rm.GetString("Label.FirmwareVersion.Text"), m_obbera312.FirmwareVersion);
                        // The time line uses the same resource text that OnTimerTick passes to
                        // UpdateLine, so the two must stay the same.
                        m_listDevice.AddLine(m_rm.GetString("Label.DateTime.Text"), this.m_obbera312.DateTime.ToString("G"));
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // The blank second column keeps a placeholder line in place of the device
                    // data.
                    m_listDevice.Clear();
                    m_listDevice.AddLine(m_rm.GetString("Label.Unknown.Text"), " ");
                }
            }
        }

        /// <summary>
        /// Updates only the time line, and only while connected and selected; errors are ignored so
        /// the rest of the module keeps running.
        /// </summary>
        public override void OnTimerTick()
        {
            if (m_bConnected && this.Selected)
            {
                try
                {
                    DateTime dtTime = m_obbera312.DateTime;
                    m_listDevice.UpdateLine(m_rm.GetString("Label.DateTime.Text"), dtTime.ToString("G"));
                }
                catch
                {
                }
            }
        }
    }

    #endregion        
    #region TabPageLoggerProgramme

    /// <summary>
    /// Edits the cycle and count of logger programme 0 on the device, reading it each time the tab
    /// is selected while connected.
    /// </summary>
    internal class TabPageLoggerProgramme : TabPageConfig
    {
        ResourceManager m_rm;
        Database m_database;

        ElnoRex.Obbera312.Obbera312 m_obbera312;
        bool m_bConnected;

        TEntryMask m_entryLoggerPgm;

        // while the fields are being filled from the device
        bool m_bIsReadingText;

        /// <summary>
        /// True only after a full read from the device; Apply writes nothing until then, so empty
        /// fields are never sent.
        /// </summary>
        bool m_bDataRead;

        public TabPageLoggerProgramme(ResourceManager rm, Database database)
        {
            this.m_rm = rm;
            this.m_database = database;

            this.m_bIsReadingText = false;

            this.Text = Localize.GetText(m_rm, "Tab.LoggerProgramme.Text");
        }

        /// <summary>
        /// Subscribes to the tab control's selection changes, so the tab must already be in a tab
        /// control when Init runs.
        /// </summary>
        public override void Init(ElnoRex.Obbera312.Obbera312 obbera312)
        {
            this.m_obbera312 = obbera312;

            // Subscribed here because this page reads device data only when the user selects it.
            this.TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);

            this.TabPage.AutoScroll = true;

            this.m_bDataRead = false;

            m_entryLoggerPgm = new TEntryMask();
            m_entryLoggerPgm.Left = 10;
            m_entryLoggerPgm.Top = 20;
            // Text changes mark the screen as changed, except those made while reading from the
            // device.
            m_entryLoggerPgm.TextChanged += new EventHandler(this.OnTextChanged);
            this.TabPage.Controls.Add(m_entryLoggerPgm);

            // Starts disconnected, which also clears the entry fields through ReadActualData.
            this.Connected = false;

            this.OnResizePage(this, EventArgs.Empty);
            this.TabPage.Resize += new EventHandler(this.OnResizePage);
        }

        /// <summary>
        /// Every change of Connected clears the fields, and when connected and selected, reads them
        /// again from the device.
        /// </summary>
        public override bool Connected
        {
            set
            {
                m_bConnected = value;
                this.Visible = value;

                this.ReadActualData();
            }
        }

        /// <summary>
        /// Clears the fields, then fills them from the device only when connected and selected;
        /// m_bDataRead tells Apply whether the fields hold device data.
        /// </summary>
        private void ReadActualData()
        {
            // Reset first, so a read that fails or is skipped leaves Apply with nothing to write.
            this.m_bDataRead = false;

            m_entryLoggerPgm.Clear();

            // An unselected tab stays empty; selecting it later reads through
            // OnSelectedTabChanged.
            if (!this.m_bConnected || !this.Selected)
            {
                return;
            }

            // Set during the fill so the TextChanged events it raises do not mark the screen as
            // changed.
            m_bIsReadingText = true;
            try
            {
                // Reads logger programme 0; a failure leaves the fields as far as they got and
                // m_bDataRead false.
                LoggerProgramme pgm = m_obbera312.GetLoggerPgm(0);

                FieldList field = new FieldList();

                field.AddField("Cycle", pgm.iCycle.ToString());
                field.AddField("Counts", pgm.iCounts.ToString());
                field.AddField("CycleUnit", Unit.GetUnitName("Seconds"));

                // Cycle is limited to 1 to 3600 and shown with the seconds unit name.
                m_entryLoggerPgm.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.Cycle.Text"),
                                                            "Cycle",
                                                            80,
                                                            1,
                                                            3600,
                                                            "CycleUnit",
                                                            200);
                // Counts is limited to 1 to 100000.
                m_entryLoggerPgm.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.Counts.Text"),
                                                            "Counts",
                                                            80,
                                                            1,
                                                            100000,
                                                            "CountsUnit",
                                                            200);
                // Values go into the lines that were just added, matched by field name.
                m_entryLoggerPgm.Fill(field);

                m_bDataRead = true;
            }
            catch
            {
            }
            // Cleared on success and after a caught error, so later user edits raise ValuesChanged
            // again.
            m_bIsReadingText = false;
        }

        private void OnResizePage(object sender, EventArgs e)
        {
        }

        #region Event handler

        /// <summary>
        /// Forwards only user edits; text changes made during ReadActualData are ignored.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            if (!m_bIsReadingText) OnValuesChanged();
        }

        #endregion

        /// <summary>
        /// Writes the edited cycle and count back to logger programme 0; returns true without
        /// writing if no device data was read.
        /// </summary>
        public override bool Apply()
        {
            // Nothing was read, so there is nothing to save, and the save counts as successful.
            if (!m_bDataRead) return true;

            bool success = true;

            // Reads the current field texts by name, "Cycle" and "Counts", the names used when
            // filling.
            FieldList field = new FieldList();
            m_entryLoggerPgm.Read(field);
            try
            {
                LoggerProgramme pgm = new LoggerProgramme();
                pgm.iCycle = System.Convert.ToInt32(field.GetField("Cycle"));
                pgm.iCounts = System.Convert.ToInt32(field.GetField("Counts"));

                // A new programme is sent with only the cycle and count set from the fields.
                m_obbera312.SetLoggerPgm(0, pgm);
            }
            catch (DeviceException ex)
            {
                // A device error makes the whole save fail and shows the device's message.
                success = false;
                Error.showErrorText(this.m_rm,
                                        26007,
                                        ex.Message);
            }

            return success;
        }

        /// <summary>
        /// Reads the device again each time this tab becomes the selected one while connected.
        /// </summary>
        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            // Ignores selection changes while the module is switching pages to disconnected.
            if (!EnableSelect) return;

            // Only a change to this tab triggers a read; changes to other tabs are ignored.
            if (e.Tab == this)
            {
                if (m_bConnected)
                {
                    ReadActualData();
                }
            }
        }
    }

    #endregion
}
