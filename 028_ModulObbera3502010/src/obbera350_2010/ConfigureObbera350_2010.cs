namespace Obbera.Modul.Obbera350_2010
{
#region Reference
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;
    using System.Resources;
    using System.Threading;
    using System.Windows.Forms;

    using SydaTia;
    using DalmeRex;
    using ElnoRex;
    using ElnoRex.Obbera350_2010;
    using Obbera.Modul.Obbera350_2010.TabPages2010;
    using Obbera.UI.Controls;

    using Infragistics.Win;
    using Infragistics.Win.FormattedLinkLabel;
    using Infragistics.Win.UltraWinTabControl;
#endregion

    public delegate void DeviceNameChangedEventHandler(object sender, DeviceNameChangedEventArgs e);
    public delegate void MessboxChangedEventHandler(object sender, MessboxChangedEventArgs e);
    public delegate void PasswordRequestEventHandler(object sender, PasswordRequestEventArgs e);

    /// <summary>
    /// Configure module for the 350_2010 device. It lays out a device tab control and a
    /// configuration tab control, polls the connection with a timer, and passes the device, events
    /// and connection state to every tab page.
    /// </summary>
    public class ConfigureObbera350_2010 : Interface
    {
		private ResourceManager m_rm = null;
		private Obbera350ConnectionType m_connectionType = Obbera350ConnectionType.ct_bluetooth;
		private bool m_bCanceled = false;
        private string m_strPassword = string.Empty;
		private bool m_bPasswordOK = false;
		/// <summary>
		/// While this is above zero, a successful connect must also find the messbox count that tab
		/// pages expect after a reboot. Each successful IsAlive resets it to RETRIES_AFTER_REBOOT.
		/// </summary>
		private int m_iNumRetriesForPreviousBoxes = 0;
        private bool m_bConnected = false;
        private IList<TabPageConfig2010> m_tabPages = new List<TabPageConfig2010>(); // all tab pages
        private Panel m_modulPanel = null;
        private TInfoBox m_infoBox = null;
        private UltraTabControl m_tabControlDevice = null; // tab control that shows the device information
        private UltraTabControl m_tabControl = null; // tab control that shows the configuration tab pages, devServer is not included if available.
        private Database m_database = null;
        private USBNotifier m_usbNotifier = null;
        private System.Windows.Forms.Timer m_timer = null;

        /// <summary>
        /// Re-entrancy guard for OnTimerTick, which is also called directly from Activate and from
        /// USB arrival and removal events.
        /// </summary>
        private bool m_bInTimer = false;
        private Obbera350_2010 m_device = null;
        
        internal ResourceManager ResMan
        {
            get
            {
                return m_rm;
            }
        }

        internal System.Windows.Forms.Timer Timer
        {
            get
            {
                return m_timer;
            }
        }

        internal Obbera350_2010 Device
        {
            get
            {
                return m_device;
            }
            set
            {
                m_device = value;
            }
        }



		public ConfigureObbera350_2010()
		{
			// The base name must match the embedded .resources name in this assembly, or every
			// GetText and GetObject lookup fails.
			m_rm = new ResourceManager("Obbera.Modul.Obbera350_2010.ModulObbera350_2010", GetType().Assembly);
			m_bCanceled = false;
            m_bConnected = false;
			m_bInTimer = false;
			m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 5000;
            m_timer.Enabled = false;
            m_timer.Tick += new EventHandler((o, args) => this.OnTimerTick(o, args));
        }

        #region Overrides of Interface

		public override bool ShowModul(SydaTia.ProgramType programType, UserRights userRights, Config config)
		{
			// The module is offered only in the CONFIGURE program and only when the config enables
			// IsObbera350_2010.
			if (programType != SydaTia.ProgramType.CONFIGURE) return false;
			if (!config.IsObbera350_2010) return false;
			return true;
		}

        public override string GetCategory()
        {
			return SydaTia.Localize.GetText(m_rm, "CategoryObbera350_2010");
        }

        public override string GetName()
        {
			return SydaTia.Localize.GetText(m_rm, "NameConfigure350");
        }

        public override int GetIndex()
        {
            return 3780;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap) m_rm.GetObject("Obbera350Configure32.Bitmap");
        }

        /// <summary>
        /// Order matters here. Tab pages and their handlers must exist before the first tick,
        /// because that tick may call ConnectionChanged, which walks m_tabPages. Always returns 0.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            Cursor.Current = Cursors.WaitCursor;

			m_database = database;
            Config config = new Config(m_database);

			// Logging the configure/analyze screen at the beginning as the Log is given null in the gateway call
			LogActivation3502010(config, Constants350.LOG_FILE_PATH);

            m_bConnected = false;
            
            // Layout stays suspended until ResumeLayout further down.
            panel.SuspendLayout();
            m_modulPanel = panel;
            this.OnModulHeader(GetName());

            m_infoBox = new TInfoBox();
            m_infoBox.Name = "InfoBox";
            m_infoBox.Hide();
            m_infoBox.Left = 10;
            m_infoBox.Height = 80;
			m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.Connection.Text");
            m_modulPanel.Controls.Add(m_infoBox);

            // create both tab controls
            m_tabControlDevice = new UltraTabControl();
            // Both the info box and the device tab control start hidden. After the first tick
            // exactly one of them is shown.
            m_tabControlDevice.Hide();
            m_tabControlDevice.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;
            m_tabControlDevice.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixed;
            m_modulPanel.Controls.Add(m_tabControlDevice);
            m_modulPanel.Controls.Add(m_infoBox);
            m_tabControlDevice.Name = "TabControlDevice";
            m_tabControl = new UltraTabControl();
            m_tabControl.InterTabSpacing = 0;
            m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;
            m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.ScrollingAlignedWithSpacing;
            m_modulPanel.Controls.Add(m_tabControl);

            // creating all the tab pages
            m_tabPages.Clear();
			m_tabPages.Add(new TabPageConnection2010(m_rm, m_database));
			m_tabPages.Add(new TabPageAnalog2010(m_rm, m_database));
			m_tabPages.Add(new TabPageBus2010(m_rm, m_database));
			m_tabPages.Add(new TabPageDevice2010(m_rm, m_database));
			m_tabPages.Add(new TabPageDiagnostics2010(m_rm, m_database));
			m_tabPages.Add(new TabPagePrintText(m_rm, m_database));
			m_tabPages.Add(new TabPageDisplay2010(m_rm, m_database));
			m_tabPages.Add(new TabPageSmokeNumber2010(m_rm, m_database));
			m_tabPages.Add(new TabPageFuel2010(m_rm, m_database));
			m_tabPages.Add(new TabPageSensorData2010(m_rm, m_database));
            m_tabPages.Add(new TabPageCountry2010(m_rm, m_database));
            m_tabPages.Add(new TabPagePassword2010(m_rm, m_database));
            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                // Pages flagged IsDevice go to the upper device control, and all others go to the
                // lower configuration control.
                if (tabPage.IsDevice)
                    m_tabControlDevice.Tabs.Add(tabPage);
                else
                    m_tabControl.Tabs.Add(tabPage);
				// initialize device type dependent stuff
				tabPage.Init();
            }
            
			// The device is rebuilt from the stored config on every activation, replacing any
			// value set through the Device property.
			if (config.IsObbera350_2010_Fake)
				m_device = new TestFakeObbera350_2010(default(Obbera350Connection), true);
			else
				m_device = new Obbera350_2010(config.Connection350_2010, config.LogCommunication);
            m_device.LogMessage += new SydaTia.Log.LogEvent(this.OnLogMessage);
                
            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                tabPage.Device = m_device;
                Device.Progress += new ProgressEventHandler(Device_Progress);
            }

            // resizes for both tab controls
            OnResize(this, null);
            m_modulPanel.Resize += new EventHandler(OnResize);
            
            // hooking up event handlers from all tab pages
            OnLogMessage(SydaTia.Log.LogType.DETAIL, 0, "distributing EventHandlers to the tabPages");
            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                tabPage.MessboxChanged += new MessboxChangedEventHandler(OnMessboxChanged);
                tabPage.DeviceNameChanged += new DeviceNameChangedEventHandler(OnDeviceNameChanged);
                tabPage.UserDisconnection += new EventHandler(OnCancelConnection);
                tabPage.UserConnection += new EventHandler(OnApplyConnection);
                tabPage.PasswordRequest += new PasswordRequestEventHandler(OnPasswordRequest);
                tabPage.Progress += new Progress(tabPageConfig_Progress);
                tabPage.Connected = false;
            }

            // create a bitmap to indicate if device is locked or unlocked
            SetLockBitmap();

            // simulate a timer_tick to initialize the modul
			m_bInTimer = false;
            // This tick tries to connect right away, so m_bConnected is known before visibility
            // and Initialized are set below.
            OnTimerTick(this, EventArgs.Empty);
            
            // start the fisrt interval for the timer
            m_timer.Enabled = true;

            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                tabPage.Initialized = m_bConnected;
            }

            // activate the measurement tab pages if the device is connected
            if (m_bConnected)
            {
                m_tabControlDevice.Show();
            }
            else
            {
                m_infoBox.Show();
            }

            m_usbNotifier = new USBNotifier();
            // A USB change triggers an immediate tick. If a tick is already running, the
            // m_bInTimer guard drops it.
            m_usbNotifier.Arrived += new EventHandler(OnTimerTick);
            m_usbNotifier.Removed += new EventHandler(OnTimerTick);

            panel.ResumeLayout();

            OnResize(this, null);
            OnTimerTick(this, EventArgs.Empty);
            Cursor.Current = Cursors.Default;
            return 0;
        }

        /// <summary>
        /// Runs only while the stored "Fuels.Obbera350_2010" list is empty. For every messbox whose
        /// DeviceType is 356, it switches Device.CanID to that box, reads its fuel texts, and
        /// restores the previous CanID at the end. Texts are trimmed, names starting with "#" are
        /// skipped, and names are joined with '$'. Example: "Diesel ", "#x", "Gas" gives
        /// "Diesel$Gas". The duplicate check is a substring Contains on the joined string, so a
        /// name already contained in an earlier name is also left out.
        /// </summary>
        private void SaveFuelNames(Config config)
        {
            string devListCrossTab = config.getValueLongMachine("Fuels.Obbera350_2010", string.Empty);
            if (devListCrossTab.Length == 0)
            {
                int oldCanID = Device.CanID;

                string allNames = "";
                string newFuelName;
                foreach (Messbox messbox in Device.Messboxes.Values)
                {
                    if ((int) messbox.DeviceType == 356)
                    {
                        Device.CanID = messbox.CanID;
                        foreach (string fuelText in Device.GetFuelTexts())
                        {
                            newFuelName = fuelText.Trim();
                            if (!allNames.Contains(newFuelName) && !newFuelName.StartsWith("#"))
                                allNames += newFuelName + "$";
                        }
                    }
                }
                config.setValueLongMachine("Fuels.Obbera350_2010", allNames.TrimEnd('$'));
                Device.CanID = oldCanID;
            }
        }

        /// <summary>
        /// Device percent is forwarded as a value with maximum 100, shown as a percentage.
        /// </summary>
        private void Device_Progress(object sender, ElnoRex.ProgressEventArgs progressEventArgs)
        {
            tabPageConfig_Progress(sender, new Obbera.Modul.ProgressEventArgs(
                                               progressEventArgs.Percent, 100, true));
        }

        private void tabPageConfig_Progress(object sender, Obbera.Modul.ProgressEventArgs progressEvent)
        {
            OnProgress(progressEvent.Value, progressEvent.Maximum, progressEvent.ShowPercent);
        }

        /// <summary>
        /// Stops at the first tab page that refuses. The module then stays active, and later pages
        /// are not asked.
        /// </summary>
        public override bool Deactivate()
        {
            Cursor.Current = Cursors.WaitCursor;

            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                if (!tabPage.Deactivate())
                    return false;
            }

            m_modulPanel.Resize -= new EventHandler(OnResize);
            m_timer.Enabled = false;
            m_bCanceled = false;

            // The cast requires the panel to sit directly inside a Form at this point.
            Form topForm = (Form) m_modulPanel.TopLevelControl;
            topForm.AcceptButton = null;
            m_usbNotifier.Dispose();
            m_usbNotifier = null;

            m_modulPanel.Controls.Clear();
            m_tabControlDevice.Tabs.Clear();
            m_tabControlDevice.Dispose();
            m_tabControlDevice = null;
            m_tabControl.Tabs.Clear();
            m_tabControl.Dispose();
            m_tabControl = null;

            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                tabPage.Connected = false;
                tabPage.Dispose();
            }
            m_tabPages.Clear();
            
            // The device is disposed after the tab pages that held a reference to it.
            Device.Dispose();
            m_device = null;
            return true;
        }

        // this method resizes the two tab controls.
        // the tab pages dealing with communication IO and device information are in the upper one, the rest (configurations) are in the lower one
        private void OnResize(object sender, EventArgs e)
        {
            // Resize can fire before Activate has built the controls or after Deactivate has set
            // them to null.
            if (m_tabControl == null)
                return;

            m_tabControlDevice.Left = 5;
            m_tabControlDevice.Top = 10;
            // Leaves an 11 px right margin. Example: a panel width of 800 gives 800 - 5 - 11 =
            // 784.
            m_tabControlDevice.Width = m_modulPanel.Width - m_tabControlDevice.Left - 11;
            m_tabControlDevice.Height = 150;
            // The info box covers exactly the device tab control's rectangle, and only one of the
            // two is visible.
            m_infoBox.Bounds = m_tabControlDevice.Bounds;

            m_tabControl.Left = 5;
            // Example: 10 + 150 + 20 = 180.
            m_tabControl.Top = m_tabControlDevice.Bottom + 20; // top of configurators
            m_tabControl.Width = m_modulPanel.Width - m_tabControl.Left - 11;
            // Example: a panel height of 600 gives 600 - 180 - 10 = 410.
            m_tabControl.Height = m_modulPanel.Height - m_tabControl.Top - 10;
        }

        // this is the event handler for the internal timer
        private void OnTimerTick(object sender, EventArgs e)
        {
            // After Deactivate, a pending tick or a late USB event turns the timer off and does
            // nothing else.
            if (m_tabControlDevice == null)
            {
                m_timer.Enabled = false;
                return;
            }

            if (m_bInTimer)
                return;
            m_bInTimer = true;

            // if we are connected check if still the device connected, otherwise look for the device
            if (m_bConnected)
            {
                try
                {
                    // A lost device surfaces as a DeviceException. Success rearms the reboot retry
                    // counter.
                    m_device.IsAlive();
					m_iNumRetriesForPreviousBoxes = Constants350.RETRIES_AFTER_REBOOT;
                }
                catch (DeviceException ex)
                {
                    // For OTHER the exception text is shown. Every other error shows the localized
                    // connection hint.
                    if (ex.DeviceError == DeviceError.OTHER)
                        m_infoBox.Text = ex.ToString();
                    else
                        m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.Connection.Text");
                    m_bConnected = false;

                    ConnectionChanged();
                }
            }
            else
            {
                // While disconnected, the config is reread on every tick, so connection changes
                // made in the settings are picked up.
                Config config = new Config(m_database);
                m_device.Connection = config.Connection350_2010;
                // A user cancel holds only for the connection type it was made on.
                if (m_connectionType != m_device.Connection.Type)
                    m_bCanceled = false; // reset canceled flag if connection type has changed
                m_connectionType = m_device.Connection.Type; // save the last connection type the timer has looked for
                
                try
                {
                    // After a real cancel, no connect is attempted until APPLY or a change of
                    // connection type.
                    if (!m_bCanceled)
                    {
                        m_device.Connect();
                        // A DeviceException from Connect or from this check skips the lines below,
                        // so m_bConnected stays false and the next tick tries again.
                        this.LookForPreviousBoxes(); // maybe the device has been rebooted. check the number of connected devices
                        m_bConnected = true;

                        // refresh the list of known fuels for the data post processing
                        SaveFuelNames(config);
                        SaveSerialNumbers(config);

                        // use connect result
                        ConnectionChanged();
                    }
                }
                catch (DeviceException ex)
                {
                    m_bConnected = false;
                    if (ex.DeviceError == DeviceError.OTHER)
                        m_infoBox.Text = ex.Message;
                    else if (ex.DeviceError == DeviceError.NO_MESSBOX_FOUND)
                        m_infoBox.Text = ex.Message;
                    else
                        m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.Connection.Text");
                }
                finally
                {
                    m_timer.Enabled = true;
                }
            }

            // give each tab a timertick
            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                tabPage.OnTimerTick();
            }
            
            m_bInTimer = false;
        }

        /// <summary>
        /// Appends '$' plus the serial for each DeviceType 356 messbox whose serial is not already
        /// contained in the stored string. Example: stored "$A1" with boxes A1 and B2 gives
        /// "$A1$B2".
        /// </summary>
        private void SaveSerialNumbers(Config config)
        {
            string lastConnectedSerials = config.Obbera350ConnectedSerialNumbers;
            string newSerials = string.Empty;

            foreach (Messbox messbox in Device.Messboxes.Values)
            {
                if ((int) messbox.DeviceType == 356)
                {
                    if (!lastConnectedSerials.Contains(messbox.SerialNumber))
                        newSerials += '$' + messbox.SerialNumber;
                }
            }
            if (newSerials != string.Empty)
            {
                // only append new serial numbers.
                config.Obbera350ConnectedSerialNumbers += newSerials;
            }
        }

        /// <summary>
        /// Each connect uses up one retry. While retries remain, any tab page expecting a device
        /// count other than -1 that differs from Messboxes.Count reports WRONG_MESSBOX_COUNT
        /// through ThrowError. The value -1 means no count is expected.
        /// </summary>
        private void LookForPreviousBoxes()
        {
			if (m_iNumRetriesForPreviousBoxes > 0)
			{
				m_iNumRetriesForPreviousBoxes--;
				foreach (TabPageConfig2010 tabPage in m_tabPages)
				{
					if (tabPage.NumberOfDevicesToWaitForAfterReboot != -1 &&
						tabPage.NumberOfDevicesToWaitForAfterReboot != m_device.Messboxes.Count)
					{
						// wrong number of messboxes found; reboot not yet finished
						m_device.ThrowError(DeviceError.WRONG_MESSBOX_COUNT, "number of previous boxes does not fit");
					}
				}
			}
        }

        // this method set all tab pages to updated state if connected to device or cleans it up if disconnected
        private void ConnectionChanged()
        {
            if (m_bConnected)
            {
                m_strPassword = m_device.Password;
                m_bPasswordOK = false;
            }
            SetLockBitmap();
            // The timer runs in both states. Reconnecting after a disconnect is blocked only by
            // m_bCanceled.
            m_timer.Enabled = true;
            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                tabPage.Connected = m_bConnected;
            }
            if (m_bConnected)
            {
                m_infoBox.Hide();
                m_tabControlDevice.Show();
                foreach (TabPageConfig2010 tabPage in m_tabPages)
                {
                    tabPage.Initialized = true;
					tabPage.NumberOfDevicesToWaitForAfterReboot = -1; // declare reboot eventually as completed
                }
            }
            else
            {
                m_infoBox.Show();
                m_tabControlDevice.Hide();
            }
        }

        /// <summary>
        /// The Bluetooth cache is cleared only when the event carries the EventArgs.Empty instance
        /// itself.
        /// </summary>
        private void OnCancelConnection(object sender, EventArgs e)
        {
            // this is called when the ABORT button was pressed
            m_timer.Enabled = false;
            m_device.Disconnect();
            if (e == EventArgs.Empty)
                m_device.ClearBluetoothConnectionCache();
            m_bConnected = false;
            // A page still waiting for devices after a reboot makes this false, so polling
            // reconnects.
            m_bCanceled = UserDidReallyClickCancel();
            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                tabPage.Connected = false;
            }
            this.ConnectionChanged();
        }

        /// <summary>
        /// Marks the module connected without calling Connect. The next tick checks this with
        /// IsAlive and falls back to the connect path if that throws.
        /// </summary>
        private void OnApplyConnection(object sender, EventArgs e)
        {
            // this is called when the APPLY button was pressed to connect via different media
            if (!m_bConnected)
            {
                m_timer.Enabled = true;
                m_bConnected = true;
                m_bCanceled = false;
                m_bCanceled = false; // don't stop timer
            }
        }

        // this method returns true if the user really click the cancel button instead of apply
        // and if we are in no specific configuration state when restarting the timer might restart the measuring which should not happen.
        private bool UserDidReallyClickCancel()
        {
            bool bCanceled = true;
            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                // if the tab page is really in a state we do not want to restart the communication use this.m_bCanceled = true;
                if (tabPage.NumberOfDevicesToWaitForAfterReboot != -1)
                {
                    bCanceled = false;
                    break;
                }
            }
            // True only when every tab page has NumberOfDevicesToWaitForAfterReboot at -1.
            return bCanceled;
        }

        // this method is called when another device was selected in the observer
        private void OnMessboxChanged(object sender, MessboxChangedEventArgs e)
        {
			Cursor.Current = Cursors.WaitCursor;
			// Three separate passes ensure that no page leaves update mode before every page holds
			// the new messbox. The control stays hidden meanwhile.
			m_tabControl.Hide();
			
			foreach (TabPageConfig2010 tabPage in m_tabPages)
			{
				tabPage.IsUpdating = true;
			}
			
			foreach (TabPageConfig2010 tabPage in m_tabPages)
			{
				tabPage.SetActualMessbox(e.Messbox);
			}
			
			foreach (TabPageConfig2010 tabPage in m_tabPages)
			{
				tabPage.IsUpdating = false;
			}

			// select device tab page by default
			if (m_tabControl != null)
			{				
				// This requires the lower control to contain a tab keyed "Device".
				if (m_tabControl.Tabs.Count > 0 && !m_tabControl.Tabs["Device"].Selected)
					m_tabControl.Tabs["Device"].Selected = true;
				m_tabControl.Show();
			}

            Cursor.Current = Cursors.Default;
        }

        // this method is called if the device name is changed in the settings tab page
        private void OnDeviceNameChanged(object sender, DeviceNameChangedEventArgs e)
        {
            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                tabPage.ChangeDeviceName(e.CanID, e.Name);
            }
        }

        // this method is called if password is required. default is m_bPasswordOK = false
        private void OnPasswordRequest(object sender, PasswordRequestEventArgs e)
        {
            // Once accepted, the password stays accepted until the next connect resets it in
            // ConnectionChanged.
            if (m_bPasswordOK)
            {
                // password request is true without further request
                e.OK = true;
            }
            else
            {
                // An empty password or "0000" counts as no lock, and access is granted without a
                // dialog.
                if (m_strPassword.Length > 0 && m_strPassword != "0000")
                {
                    // show the dialog to enter password and proceed input
                    Obbera.UI.Forms.PasswordDialog password = new Obbera.UI.Forms.PasswordDialog(m_strPassword, Constants350.PWD_MASTER);
                    if (password.ShowDialog() != DialogResult.OK)
                    {
                        // return to settings tab page
                        m_bPasswordOK = false;
                        e.OK = false;
                        m_tabControl.Tabs["Device"].Selected = true; 
                        return;
                    }
                    else
                    {
                        e.OK = true;
                        m_bPasswordOK = true;
                    }
                }
                else {
                    // can not lock the devive, so proceed
                    e.OK = true;
                    m_bPasswordOK = true;
                }
            }
            SetLockBitmap(); // switch image if locked/unlocked in m_modulPanel
        }

        // this method is called to display the locked or unlocked signal next to the settings written at cross tab tabPage
        private void SetLockBitmap()
        {
            // set the image for pwd not fit
            Bitmap bitMap = null;
            // The same lock rule as in OnPasswordRequest. With no lock, the bitmap stays null and
            // the image is removed from the tabs.
            if (m_strPassword.Length > 0 && m_strPassword != "0000")
            {
                // set the image for pwd not fit
                if (m_bPasswordOK)
                {
                    bitMap = (Bitmap) m_rm.GetObject("Unlocked16.Bitmap");
                }
                else
                {
                    bitMap = (Bitmap) m_rm.GetObject("Locked16.Bitmap");
                }
                // The top-left pixel is taken as the background colour to make transparent.
                bitMap.MakeTransparent(bitMap.GetPixel(0, 0));
            }

            // mark all tab pages with a lock next to the name on the tab page
            foreach (TabPageConfig2010 tabPage in m_tabPages)
            {
                if (tabPage.RequiresPassword)
                    tabPage.Appearance.Image = bitMap;
            }
        }

        #endregion
	}
}

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
    internal enum ApplyStatus
    {
        OK = 0,
        Failed,
        AdminRequired,
        MeasurementRunning,
        RebootRequired,
        NewConnection
    }
    internal enum CO2IRState
    {
        Password = 0,
        StartZero,
        StabilizeZero,
        MeasureZero,
        ExpectedValueGradient,
        StabilizeGradient,
        MeasureGradient
    }
}
