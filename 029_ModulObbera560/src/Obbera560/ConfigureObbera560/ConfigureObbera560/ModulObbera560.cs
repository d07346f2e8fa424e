/*
 * Builds and runs a configuration screen for a USB-connected instrument, with a connection state
 * machine that shows either a status box or the settings tabs. Activate creates the status box,
 * tab control, tab pages and Apply button, opens the device from the stored port and baud rate,
 * and starts a timer. Each timer tick and each USB arrival or removal runs the state machine. The
 * machine connects or pings the device, then shows the tabs when the device answers and hides them
 * again when it does not. Edits on any tab enable Apply, which writes every page to the device.
 * Deactivate asks before it drops unsaved edits, then takes everything down.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using InstrumentObbera560 = ElnoRex.Obbera560;

namespace Obbera.Modul.Obbera560
{
    /// <summary>
    /// Screen module that takes the host panel in Activate and gives it back in Deactivate, which
    /// can refuse to close.
    /// </summary>
    public class ConfigureObbera560 : Interface
    {
        private Database m_database = null;
        private ResourceManager m_rm = null;
        private ProgramType m_programType;
        private Panel m_modulPanel = null;
        private TInfoBox m_infoBox = null;

        private USBNotifier m_usbNotifier = null;

        private InstrumentObbera560.Obbera560 m_device = null;

        /// <summary>
        /// Current connection state. Only OnTimerTick changes it, and only OnTimerTick and the
        /// Activate/Deactivate pair read it.
        /// </summary>
        private State m_state;
        private System.Windows.Forms.Timer m_timer = null;

        private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControl = null;
        private TButtonX m_buttonApply = null;

        private System.Collections.ArrayList m_tabPages = null;
        /// <summary>
        /// Guard flag for OnTimerTick. A call that arrives while the state machine is still running
        /// returns at once instead of nesting.
        /// </summary>
        private bool m_bInTimer;

        /// <summary>
        /// The 1000 ms interval only matters until the first tick. Activate calls OnTimerTick
        /// directly before it enables the timer, and every tick sets the interval to 5000 ms.
        /// </summary>
        public ConfigureObbera560 ()
        {
            m_tabPages = new System.Collections.ArrayList ();
            m_state = State.Off;

            m_rm = new ResourceManager("Obbera.Modul.Obbera560.ModulObbera560", GetType ().Assembly);

            m_bInTimer = false;
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 1000;
            m_timer.Enabled = false;
            m_timer.Tick += new EventHandler(this.OnTimerTick);
        }

        /// <summary>
        /// The module is offered only to users with the write right and only when the configuration
        /// marks this instrument type. The program type is stored even when the configuration check
        /// then rejects the module.
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            if ((userRights & UserRights.RIGHT_WRITE) == 0)
                return false;

            m_programType = programType;

            if( ! config.IsObbera560 )
                return false;

            return true;
        }

        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryObbera560");
        }

        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameConfigure560");
        }

        /// <summary>
        /// Fixed value that the host uses to order this module among the others.
        /// </summary>
        public override int GetIndex()
        {
            return 4150;
        }

        public override Bitmap GetBitmap ()
        {
            return (Bitmap)m_rm.GetObject ("Obbera560Configure32");
        }

        /// <summary>
        /// The order of steps matters here. ClearData and OnResize need the info box, tab control
        /// and button to exist already. Every page gets its Device before the first tick calls
        /// InitData, which connects the pages. The return value is always 0.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            m_database = database;
            var config = new Config(m_database);

            panel.SuspendLayout();

            m_modulPanel = panel;
            OnModulHeader(Localize.GetText(m_rm, "HeaderConfigure560"));

            m_infoBox = new TInfoBox();
            m_infoBox.Left = 5;
            m_infoBox.Top = 10;
            m_infoBox.Width = m_modulPanel.Width - 16;
            m_infoBox.Height = 50;
            m_infoBox.Text = Localize.GetText(m_rm, "State.SearchingDevice");
            m_modulPanel.Controls.Add(m_infoBox);
            m_modulPanel.Refresh();

            m_usbNotifier = new USBNotifier();
            m_usbNotifier.Arrived += new EventHandler(this.OnUSBArrived);
            m_usbNotifier.Removed += new EventHandler(this.OnUSBRemoved);

            m_tabControl= new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowJustified;
            m_modulPanel.Controls.Add (m_tabControl);
            m_tabControl.Hide();

            m_tabPages.Add(new TabPages.TabPageDevice(m_rm, m_database));
            m_tabPages.Add (new TabPages.TabPageRefrigerant (m_rm, m_database));
            m_tabPages.Add(new TabPages.TabPagePrintText(m_rm, m_database));
            // The memory page is added only when the stored owner email contains the fragment
            // checked here, so the number of tabs can be three or four.
            if (config.OwnerEmail.Contains("@obbera."))
            {
                m_tabPages.Add(new TabPages.TabPageMemory(m_rm, m_database));
            }
            
            foreach (TabPages.TabPageConfig tpc in m_tabPages)
            {
                m_tabControl.Tabs.Add (tpc);
                tpc.Init();
            }
            // Selecting by key needs a tab with the key "Device" among the added pages, or the
            // lookup fails.
            m_tabControl.Tabs["Device"].Selected = true;


            m_buttonApply = new TButtonX(m_rm, "Apply");
            m_buttonApply.Hide ();
            m_buttonApply.Enabled = false;
            m_buttonApply.Click += new EventHandler (this.OnApplyClicked);
            m_modulPanel.Controls.Add (m_buttonApply);

            ClearData ();

            OnResize (this, null);
            m_modulPanel.Refresh ();
            m_modulPanel.Resize += new EventHandler (OnResize);

            m_state = State.Off;
            // A missing connection setting falls back to "0" before it is converted to a port
            // number.
            int nComPort = Convert.ToInt32 (config.getValue ("Obbera560.Connection", "0"));
            m_device = new InstrumentObbera560.Obbera560 (nComPort, config.Baudrate560);
            m_device.LogMessage += new SydaTia.Log.LogEvent (OnLogMessage);
            m_device.Progress += new ProgressEventHandler (OnProgressProtocoll);
            foreach (TabPages.TabPageConfig tpc in m_tabPages)
                tpc.Device = m_device;

            m_infoBox.Show ();
            m_tabControl.Hide ();
            m_buttonApply.Hide ();

            m_bInTimer = false;
            // The first state check runs at once, so the user sees the real state without waiting
            // for a timer interval.
            OnTimerTick (this, null);
            m_timer.Enabled = true;

            foreach (TabPages.TabPageConfig tpc in m_tabPages)
            {
                tpc.ValuesChanged += new EventHandler (OnValuesChanged);
            }

            // The panel's top-level control must be a Form for this cast to work. With Apply as
            // the accept button, Enter triggers Apply.
            Form frm = (Form)(panel.TopLevelControl);
            frm.AcceptButton = m_buttonApply;


            panel.ResumeLayout();
            return 0;
        }
        
        /// <summary>
        /// Returning false keeps the module open. This happens on Cancel, on any other dialog
        /// result, and when the user chose to save but a page failed to apply. Apply being enabled
        /// is the only sign of unsaved edits.
        /// </summary>
        public override bool Deactivate ()
        {
            if (m_buttonApply.Enabled)
            {
                switch (Error.showYesNoCancel(m_rm, 24006))
                {
                    case DialogResult.Yes:
                        if (! SaveDataToDevice ())
                        {
                            Error.showInfo (m_rm, 24011);
                            return false;
                        }
                        break;
                    
                    case DialogResult.No:
                        break;

                    case DialogResult.Cancel:
                    default:
	                    return false;
                }
            }

            // Cleanup starts only once leaving is allowed. It stops the timer and USB events
            // before it disposes the device, so no tick or notification can reach a disposed
            // device.
            var frm = (Form)(m_modulPanel.TopLevelControl);
            frm.AcceptButton = null;

            m_timer.Enabled = false;

            m_modulPanel.Resize -= new EventHandler (OnResize);
            m_usbNotifier.Dispose ();
            m_usbNotifier = null;

            // The pages are disconnected before the list is cleared. After that, later ClearData
            // calls have no pages left to touch.
            foreach (TabPages.TabPageConfig tpc in m_tabPages)
                tpc.Connected = false;
            m_tabPages.Clear ();

            m_device.Dispose ();
            m_device = null;

            m_tabControl.Tabs.Clear ();
            m_tabControl.Dispose ();
            m_tabControl = null;

            m_buttonApply.Dispose ();
            m_buttonApply = null;

            m_modulPanel.Controls.Clear ();
            return true;
        }

        /// <summary>
        /// The tab control width works out to panel width minus 16, like the info box. For an
        /// 800×600 panel the tabs are 784 wide and 530 high (600 − 10 − 60), ending at y 540. Apply
        /// then sits at y 555, in the strip below the tabs.
        /// </summary>
        private void OnResize (object sender, EventArgs e)
        {
            m_infoBox.Left = 5;
            m_infoBox.Top = 10;
            m_infoBox.Width = m_modulPanel.Width - 16;

            // The null check lets the layout run even when there is no tab control.
            if (m_tabControl != null)
            {
                m_tabControl.Left = 5;
                m_tabControl.Top = 10;
                m_tabControl.Width = m_modulPanel.Width - m_tabControl.Left - 11;
                m_tabControl.Height = m_modulPanel.Height - m_tabControl.Top - 60;
            }
            
            m_buttonApply.Location = new Point (10, m_modulPanel.Height - 45);
        }

        /// <summary>
        /// Plugging or unplugging a USB device re-runs the state check at once instead of waiting
        /// up to five seconds.
        /// </summary>
        private void OnUSBArrived (object sender, EventArgs e)	
        {
            OnTimerTick (sender, e);
        }

        private void OnUSBRemoved (object sender, EventArgs e)
        {
            OnTimerTick (sender, e);
        }

        private void OnTimerTick (object sender, EventArgs eventArgs)
        {
            if (m_bInTimer)
                return;
            m_bInTimer = true;

            // The first switch moves the state on. Off or InvalidState tries a full connect.
            // PowerDown and Active only ping the device. A switched-off device always leads to
            // PowerDown. In the PowerDown and Active branches, any other device error disconnects
            // and falls back to Off.
            switch (m_state)
            {
                case State.Off:
                case State.InvalidState:
                    try
                    {
                        m_device.Connect ();
                        m_state = State.Active;

                        InitData ();
                    }
                    catch (DeviceException e)
                    {
                        if (e.DeviceError == DeviceError.DEVICE_SWITCHED_OFF)
                        {
                            m_state = State.PowerDown;
                            ClearData();
                        }
                        // In the Off and InvalidState branch, a device error other than these two
                        // leaves the state and the display as they were, and the next tick tries
                        // again.
                        if (e.DeviceError == DeviceError.INVALID_MEM_STATE)
                        {
                            m_state = State.InvalidState;
                            ClearData ();
                        }
                    }
                    break;

                case State.PowerDown:
                    try
                    {
                        // A device that answers again after power-down goes back to Active without
                        // a new Connect call, and its data is loaded again.
                        m_device.IsAlive ();
                        m_state = State.Active;
                        InitData();
                    }
                    catch (DeviceException e)
                    {
                        if (e.DeviceError == DeviceError.DEVICE_SWITCHED_OFF)
                        {
                            m_state = State.PowerDown;
                            ClearData();
                        }
                        else
                        {
                            m_state = State.Off;
                            m_device.Disconnect();
                            ClearData();
                        }
                    }
                    break;

                // While Active, a successful ping changes nothing on screen. InitData is not
                // called again, so pending edits and Apply stay as they are.
                case State.Active:
                    try
                    {
                        m_device.IsAlive ();
                        m_state = State.Active;
                    }
                    catch (DeviceException e)
                    {
                        if (e.DeviceError == DeviceError.DEVICE_SWITCHED_OFF)
                        {
                            m_state = State.PowerDown;
                            ClearData();
                        }
                        else
                        {
                            m_state = State.Off;
                            m_device.Disconnect();
                            ClearData();
                        }
                    }
                    break;
            }

            // The second switch only sets the status text and a polling interval of 5000 ms. The
            // text is set even when the info box is hidden in the Active state.
            switch (m_state)
            {
                case State.Off:
                    m_timer.Interval = 5000;
                    m_infoBox.Text = Localize.GetText(m_rm, "State.NotConnected");
                    break;

                case State.InvalidState:
                    m_timer.Interval = 5000;
                    m_infoBox.Text = Localize.GetText(m_rm, "State.NoPCCommands");
                    break;

                case State.PowerDown:
                    m_timer.Interval = 5000;
                    m_infoBox.Text = Localize.GetText(m_rm, "State.PowerOff");
                    break;
                    
                case State.Active:
                    m_timer.Interval = 5000;
                    m_infoBox.Text = Localize.GetText(m_rm, "State.Connected");
                    break;
            }

            m_bInTimer = false;
        }

        /// <summary>
        /// Shows the tabs and marks each page connected, then disables Apply. A fresh connection
        /// therefore starts with no pending changes.
        /// </summary>
        private void InitData()
        {
            m_infoBox.Hide ();
            m_tabControl.Show ();
            m_buttonApply.Show ();
            m_modulPanel.Refresh();

            foreach (TabPages.TabPageConfig tpc in m_tabPages)
                tpc.Connected = true;

            m_buttonApply.Enabled = false;
        }
        
        /// <summary>
        /// Hides the tabs and disables Apply, so any edits not yet applied are dropped from the
        /// enabled state when the device goes away.
        /// </summary>
        private void ClearData()
        {
            m_infoBox.Show ();
            m_tabControl.Hide ();
            m_buttonApply.Hide ();
            m_buttonApply.Enabled = false;
            m_modulPanel.Refresh();

            foreach (TabPages.TabPageConfig tpc in m_tabPages)
                tpc.Connected = false;
        }

        private void OnValuesChanged (object sender, EventArgs e)
        {
            m_buttonApply.Enabled = true;
        }
        
        private void OnApplyClicked (object sender, EventArgs e)
        {
            SaveDataToDevice ();
        }

        /// <summary>
        /// Every page is applied even after an earlier page fails. The last failing page ends up
        /// selected so the user sees it. The success message and the disabling of Apply happen only
        /// when all pages succeed.
        /// </summary>
        bool SaveDataToDevice ()
        {
            bool bRetVal = true;

            Cursor.Current = Cursors.WaitCursor;

            foreach (TabPages.TabPageConfig tp in m_tabPages)
            {
                if (! tp.Apply ())
                {
                    m_tabControl.SelectedTab = (Infragistics.Win.UltraWinTabControl.UltraTab) tp;
                    bRetVal = false;
                }

            }

            Cursor.Current = Cursors.Default;

            if (bRetVal)
            {
                Error.showInfo (m_modulPanel, m_rm, 24005);
                m_buttonApply.Enabled = false;
            }

            return bRetVal;
        }

        /// <summary>
        /// The device reports progress in percent, so it is passed on against a total of 100.
        /// </summary>
        private void OnProgressProtocoll(object sender, ElnoRex.ProgressEventArgs e)
        { 
            OnProgress (e.Percent, 100, true);
        }
    }
}
