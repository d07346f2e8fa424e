using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Infragistics.Win.UltraWinTabControl;
using Obbera.UI.Errors;
using System.ComponentModel;
using System.Threading;

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
    /// <summary>
    /// Summary description for TabPageConfig2010, from which all tab pages used in obbera350 modul are derived. 
    /// All tab pages of the obbera 350 modul differ in device type and serial number.
    /// </summary>
    abstract class TabPageConfig2010 : UltraTab
    {
        /// <summary>
        /// Obbera350_2010 modul device the tab page belongs to.
        /// </summary>
        protected ElnoRex.Obbera350_2010.Obbera350_2010 m_device;

        /// <summary>
        /// Used for: who is updating, who is readind config values
        /// </summary>
        private bool m_bIsUpdating;

        /// <summary>
        /// Standard buttons [OK] or [Apply]
        /// </summary>
        protected List<TButtonX> Buttons;

        /// <summary>
        /// cary user area under standard buttons
        /// </summary>
        protected TInfoBox InfoBox;

        /// <summary>
        /// width of the user area of the page
        /// </summary>
        protected int WidthUserArea;

        /// <summary>
        /// maximum area of the page for data placing
        /// </summary>
        protected int BottomUserArea;

        /// <summary>
        /// Source of the localized message texts; created in Init.
        /// </summary>
        private ResourceManager m_rm;

        /// <summary>
        /// Measuring box (measuring position with measuring probes) the device belongs to.
        /// </summary>
        private Messbox m_messbox;

        /// <summary>
        /// It device is connected.
        /// </summary>
        private bool m_bConnected;

        /// <summary>
        /// True while this page is the selected tab and has been handled on selection.
        /// </summary>
        private bool m_bIsSelected;

        /// <summary>
        /// At first this will be fired when the active messbox changes.
        /// </summary>
        public virtual event MessboxChangedEventHandler MessboxChanged;

        /// <summary>
        /// Appears when a tab page changes the instrument's name
        /// </summary>
        public virtual event DeviceNameChangedEventHandler DeviceNameChanged;

        /// <summary>
        /// This will be fired when the page needs a password. The event handler sets a flag
        /// if the password is correct or not.
        /// </summary>
        public virtual event PasswordRequestEventHandler PasswordRequest;

        /// <summary>
        /// Is used to notify the parent tab for "obbera 350" that the user disconnects the instrument.
        /// </summary>
        public virtual event EventHandler UserDisconnection;

        /// <summary>
        /// use progess bars to show the user that long lasting operations are running
        /// </summary>
        public virtual event Progress Progress;

        /// <summary>
        /// Raised through OnUserConnection.
        /// </summary>
        public virtual event EventHandler UserConnection; 

        // password flag: To get data from the device, password must be set right
        public bool RequiresPassword;

        /// <summary>
        /// inizialization of measuring instruments with the timer will not be ready until the content tab pages is
        /// was created
        /// </summary>
        protected bool IsInitialized;

        /// <summary>
        /// Flag of those tab pages with input boxes, note for possibly changed settings. May cause besed on 
        /// user surface activities, such as inputs and selection operations, etc. Note "IsDirty" is wel
        /// TabPageQuantityInfo must always on false, as there are no settings made, which could be recognized as "IsDirty"
        /// <remarks>
        /// Not used by all tab pages. TabPageQuantityInfo IsDirty never set to true as it does not have input
        /// fields. Make sure that no actions cause the device to be in the to "rebooting" state.
        /// </remarks>
        /// </summary>
        private bool m_IsDirty;

        /// <summary>
        /// background worker for long lasting operations
        /// </summary>
        protected BackgroundWorker m_workerSave;

        /// <summary>
        /// Creates the worker, the buttons and the tab event hooks. Resize, Connected and IsDirty
        /// depend on the state set up here.
        /// </summary>
        public virtual void Init()
        {
            m_workerSave = new BackgroundWorker();

            // Must be true; otherwise BackgroundWorker.ReportProgress throws
            // InvalidOperationException.
            m_workerSave.WorkerReportsProgress = true;

            // don't allow cancel, as it does request read back of settings
            m_workerSave.WorkerSupportsCancellation = false;

            // DoWork runs on a thread-pool thread, so LoadDataThreaded overrides must not touch
            // controls.
            m_workerSave.DoWork += new DoWorkEventHandler(LoadDataThreaded);

            // When the worker is started from the UI thread, RunWorkerCompleted and
            // ProgressChanged are raised back on it. Controls may be updated there.
            m_workerSave.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadedDataThreaded);

            m_workerSave.ProgressChanged += new ProgressChangedEventHandler(OnProgressChanged);

            m_bConnected = false;
            m_bIsSelected = false;

            m_messbox = null;

            // Lets content larger than the page scroll instead of being clipped.
            base.TabPage.AutoScroll = true;

            // Placeholder sizes until Resize computes the real user area.
            BottomUserArea = 100;
            WidthUserArea = 100;

            // get access to language dependend error texts
            m_rm = new System.Resources.ResourceManager("Obbera.Modul.Obbera350_2010.ModulObbera350_2010", this.GetType().Assembly);

            Buttons = new List<TButtonX>();
            // Only job-file pages get the Apply button and the InfoBox. On device pages Buttons
            // stays empty and InfoBox is null, which Resize and IsDirty rely on.
            if (!IsDevice)
            {
                TButtonX btOK;

                //ganz am Ende, wegen der Tab-Order der Controls auf dem aktiven Register
                btOK = new TButtonX(m_rm, "Apply");
                btOK.Name = "ApplyButton";
                btOK.Enabled = false;
                btOK.Click += new EventHandler(OnApplyClicked);
                // The Apply button must stay at index 0, because IsDirty and Resize address it as
                // Buttons[0].
                Buttons.Add(btOK);

                foreach (TButtonX button in Buttons)
                    this.TabPage.Controls.Add(button);

                InfoBox = new TInfoBox();
                InfoBox.Height = 80;
                InfoBox.Text = "Hier fehlt noch ein Text ...";
                this.TabPage.Controls.Add(InfoBox);
            }
            else
                InfoBox = null;

            // Every page hooks the shared TabControl, so each handler has to check itself whether
            // this page is involved.
            base.TabControl.SelectedTabChanging += new SelectedTabChangingEventHandler(OnSelectedTabChanging);
            base.TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);

        }

        /// <summary>
        /// Progress event handler. Updates progress bar
        /// </summary>
        private void Device_Progress(object sender, ElnoRex.ProgressEventArgs progressEventArgs)
        {
            // Device progress is already a percentage, so it is passed on against a maximum of
            // 100.
            SetProgress(progressEventArgs.Percent, 100);
        }

        /// <summary>
        /// spezifiziert die Eigenschaften des Background-Processes
        /// </summary>
        /// <param name="sender">Die Datenquelle</param>
        /// <param name="e">Consider Event Argument for the Thread</param>
        protected virtual void LoadDataThreaded(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Override point called when the background load has finished.
        /// </summary>
        protected virtual void LoadedDataThreaded(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// show an progress bar, using the OnProgressChanged-event
        /// </summary>
        /// <param name="iValue"></param>
        /// <param name="iMaximum"></param>
        protected void SetProgress(int iValue, int iMaximum)
        {
            // Integer arithmetic truncates, e.g. 37 of 50 gives 74 and 1 of 3 gives 33. An
            // iMaximum of 0 throws DivideByZeroException.
            int percentComplete = (iValue * 100 / iMaximum);

            // Calls the handler directly on the current thread, not through
            // m_workerSave.ReportProgress.
            OnProgressChanged(this, new ProgressChangedEventArgs(percentComplete, this));
        }

        // see SetProgress
        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Obbera.UI.Controls.ProgressEventArgs progressEventArgs = new Obbera.UI.Controls.ProgressEventArgs();
            // The value is already scaled by SetProgress, so the maximum is fixed at 100.
            progressEventArgs.Maximum = 100;
            progressEventArgs.ShowPercent = true;
            progressEventArgs.Value = e.ProgressPercentage;

            this.Progress(this, progressEventArgs);
        }


        protected virtual void Resize()
        {
            if (IsDevice == true)
            {
                // Device pages have no buttons, so the user area is the page minus fixed margins
                // of 24 px in width and 10 px at the bottom.
                WidthUserArea = this.TabPage.Width - 24;
                BottomUserArea = this.TabPage.Bottom - 10;
                
            }
            else
            {
                int Left = 10;

                // Buttons is null until Init has run.
                if (Buttons == null)
                    return;

                for (int i = 0; i < Buttons.Count; i++)
                {
                    Buttons[i].Left = Left;
                    Buttons[i].Top = this.TabPage.Height - Buttons[i].Height - 10;
                    Left = Buttons[i].Right + 15;
                }

                // The InfoBox sits 10 px above the buttons. Example: page 500x400, button height
                // 23 gives button Top 367, InfoBox Top 277 and Width 476, BottomUserArea 267.
                InfoBox.Left = 10;
                InfoBox.Width = this.TabPage.Width - 14 - InfoBox.Left;
                InfoBox.Top = Buttons[0].Top - 10 - InfoBox.Height;

                WidthUserArea = InfoBox.Width;
                BottomUserArea = InfoBox.Top - 10;
            }
        }
        #region Properties

        /// <summary>
        /// True, if this tab page represents settings of a real obbera 350 instrument. False, if this tab page represents settings which are part of a saved job file.
        /// </summary>
        public virtual bool IsDevice
        {
            // Init reads this to decide on buttons, so overrides must not depend on state created
            // in Init.
            get { return false; }
        }

        /// <summary>
        /// Face to access physical devices but also respond to configs are subject to get.
        /// In tab pages, for example, you want to use device.QuantityInfos, should the requested 
        /// device-instance always actualized before device.Config or device.Info is retrieved from the instrument and be 
        /// also represented in the user interface using WysywigValues.
        /// </summary>
        public virtual ElnoRex.Obbera350_2010.Obbera350_2010 Device
        {
            get { return m_device; }
            set { m_device = value; }
        }

        /// <summary>
        /// For simulating that even tab pages may be instantiated without connected devices. Live supports a value "no device" the 
        /// selected tab page. live such tab pages only travel data used the "CanID" value of "no device" and the C711 config files.
        /// </summary>
        public virtual bool Connected
        {
            get
            {
                return m_bConnected;
            }
            set
            {
                // FillList runs only on a real change, and a DeviceException from it is shown as
                // message 28002.
                if (m_bConnected != value)
                {
                    m_bConnected = value;

                    try
                    {
                        FillList();
                    }
                    catch (DeviceException de)
                    {
                        Error.showErrorText(this.m_rm, 28002, de.Message);
                    }
                }

                // Runs on every set, even without a change, so Buttons must already exist (Init
                // must have run). Apply is enabled while disconnected. IsDirty drives the same
                // button, so whichever is set last wins.
                foreach (TButtonX button in Buttons)
                {
                    if (button.Name == "ApplyButton")
                    {
                        button.Enabled = !m_bConnected;
                    }
                }
            }
        }

        /// <summary>
        /// a control tab can be use even with disconnected devices, but in this case it is not possibly to
        /// to edit, get, move data. In this case there must results a visible difference in the UI for
        /// connected or disconnected devices. textbox, listbox, treenodes ....
        /// </summary>
        public virtual bool Initialized
        {
            get
            {
                return IsInitialized;
            }
            set
            {
                // FillList runs before IsInitialized is updated, so overrides still see the old
                // value.
                if (value != IsInitialized)
                {
                    try
                    {
                        FillList();
                    }
                    catch (DeviceException de)
                    {
                        Error.showErrorText(this.m_rm, 28002, de.Message);
                    }
                }
                IsInitialized = value;
            }
        }
        #endregion

        /// <summary>
        /// Override point for loading page content. Callers catch DeviceException and show it as
        /// message 28002.
        /// </summary>
        protected virtual void FillList()
        {
        }

        /// <summary>
        /// Notify the tab page, that a new time period has begun.
        /// </summary>
        public virtual void OnTimerTick()
        {
        }


        /// <summary>
        /// Used for: Blocks cyclic call back of all events, thus the tab page contents, and updating the device with setting values is protected, as long as one instrument configs are retrieved
        /// from a device.
        /// </summary>
        public virtual bool IsUpdating
        {
            get { return m_bIsUpdating; }
            set { m_bIsUpdating = value; }
        }

        public virtual void SetActualMessbox(Messbox messbox)
        {
            if (messbox != m_messbox)
            {
                // Stored before FillList so that the reload uses the new box. MessboxChanged is
                // not raised here.
                m_messbox = messbox;

                // only if page has be initialized, update contents of device page
                if (IsInitialized)
                {
                    try
                    {
                        FillList();
                    }
                    catch (DeviceException de)
                    {
                        Error.showErrorText(this.m_rm, 28002, de.Message);
                    }
                }
            }
        }

        protected Messbox Messbox
        {
            get { return m_messbox; }
        }

        /// <summary>
        /// does the device name change...
        /// </summary>
        /// <param name="CanID"></param>
        /// <param name="Name"></param>
        public virtual void ChangeDeviceName(int CanID, string Name)
        {
        }

        protected virtual void OnMessboxChanged(Messbox messbox)
        {
            if (MessboxChanged != null)
                MessboxChanged(this, new MessboxChangedEventArgs(messbox));
        }

        protected virtual void OnDeviceNameChanged(int CanID, string Name)
        {
            if (DeviceNameChanged != null)
                DeviceNameChanged(this, new DeviceNameChangedEventArgs(CanID, Name));
        }

        protected virtual void OnUserDisconnection()
        {
            if (UserDisconnection != null)
                UserDisconnection(this, EventArgs.Empty);
        }

        protected virtual void OnUserConnection() 
        {
            if (UserConnection != null)
                UserConnection(this, EventArgs.Empty);
        }

        protected bool IsChangePossible = true;

        /// <summary>
        /// Flag of those tab pages with input boxes, note for possibly changed settings. May cause besed on 
        /// user surface activities, such as inputs and selection operations, etc. Note "IsDirty" is wel
        /// TabPageQuantityInfo must always on false, as there are no settings made, which could be recognized as "IsDirty"
        /// <remarks>
        /// Not used by all tab pages. TabPageQuantityInfo IsDirty never set to true as it does not have input
        /// fields. Make sure that no actions cause the device to be in the to "rebooting" state.
        /// </remarks>
        /// </summary>
        protected virtual bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                m_IsDirty = value;

                // Before Init, Buttons is null; on device pages it is empty. In both cases only
                // the flag is stored.
                if (Buttons == null)
                    return;

                if (Buttons.Count == 0)
                    return;

                Buttons[0].Enabled = value;
            }
        }

        #region Apply Handling

        /// <summary>
        /// track the number of devices connected after "rebooting".
        /// </summary>
        public int NumberOfDevicesToWaitForAfterReboot = -1;

        /// <summary>
        /// The result of the apply is not used here; the user sees the messages shown by
        /// ApplyConfigValues.
        /// </summary>
        private void OnApplyClicked(object sender, EventArgs e)
        {
            DoApply();
        }

        protected bool DoApply()
        {
            // While true, OnSelectedTabChanged skips reloading the page during the write.
            IsUpdating = true;

            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // "reboot is necessary" may not be set from the previous apply. So reset the flag here.
            NumberOfDevicesToWaitForAfterReboot = -1;

            bool bResult;
            try
            {
                bResult = ApplyConfigValues();
            }
            catch (DeviceException)
            {
                // A DeviceException from Apply produces the same message as ApplyStatus.Failed.
                Error.showError(m_rm, 28101); //Die Änderungen konnten nicht auf das Gerät geschrieben werden
                bResult = false;
            }

            IsUpdating = false;

            Cursor.Current = System.Windows.Forms.Cursors.Default;

            return bResult;
        }

        private bool ApplyConfigValues()
        {
            bool bResult = false;
            // A status not listed below leaves the result false.
            switch (Apply())
            {
                case ApplyStatus.OK:
                    Error.showInfo(m_rm, 28100);
                    bResult = true;
                    break;
                case ApplyStatus.Failed:
                    Error.showError(m_rm, 28101);
                    bResult = false;
                    break;
                case ApplyStatus.AdminRequired:
                    Error.showError(m_rm, 28105);
                    bResult = false;
                    break;

                case ApplyStatus.MeasurementRunning:
                    if (Error.showQuestion(m_rm, 28004))
                    {
                        try
                        {
                            // Measurement must be stopped before writing. Only central unit can be like this
                            if (m_device.CanID == 1)
                            {
                                // if first measuring box found, that is "Probe system"
                                // because measurements can only started with probe systems
                                foreach (Messbox messbox in m_device.Messboxes.Values)
                                {
                                    if ((int)messbox.DeviceType == (int)ElnoRex.InstrumentType.Probe_System_2000)
                                    {
                                        // The stop command goes to whichever box m_device.CanID
                                        // addresses, so CanID is pointed at each Probe_System_2000
                                        // box in turn. Every such box is stopped, not only the
                                        // first.
                                        m_device.CanID = messbox.CanID;
                                        m_device.StopMeasurementOrProgram();
                                    }
                                }
                                // Reset to the central unit's CanID (1) so that later calls on
                                // m_device address the central unit again.
                                m_device.CanID = 1;
                            }
                            else
                            {
                                m_device.StopMeasurementOrProgram();
                            }
                        }
                        catch (DeviceException)
                        {
                            Error.showError(m_rm, 28144);
                        }
                    }

                    // Even after a successful stop, the result stays false and Apply is not
                    // repeated. The caller cancels the tab change, and the user has to apply
                    // again.
                    bResult = false;
                    break;

                case ApplyStatus.NewConnection:
                    // A new connection counts as success.
                    Error.showInfo(m_rm, 28102);
                    bResult = true;
                    break;

                case ApplyStatus.RebootRequired:
                    // Records how many boxes must come back after the reboot. A value of -1 means
                    // no reboot is pending (see the reset in DoApply).
                    NumberOfDevicesToWaitForAfterReboot = Device.Messboxes.Count;

                    Error.showInfo(m_rm, 28005);

                    // Tell the instrument list that we want to disconnect; the device is disconnected, when OnApply returns.
                    // The obbera 350 PA-modul instrumentlist and the obbera 350 boiler

                    EventArgs e = new EventArgs();
                    UserDisconnection(this, e);

                    // Blocks the calling UI thread for 2000 ms after the disconnection request,
                    // before success is reported.
                    Thread.Sleep(2000);

                    bResult = true;
                    break;
            }

            return bResult;
        }

        /// <summary>
        /// Derived tab pages overwrite this method to update the device and quantity object. A "obbera 350" modul instrument can have more changes by a user.
        /// In this case using the ContextMenu all devices instance after read out is connects sais "applie" to all devices. Some tab pages inherited from
        /// memberof TabPageConfig2010 things on applly must be called and executed by the context menu.
        /// far memobers call. This method is overwriten by derived tab pages. Affected tab pages:
        /// TabPageNumberKk: Format
        /// TabPageDisplay
        /// TabPageDeviceType
        /// TabPageGraphicTemp
        /// </summary>
        /// <returns></returns>
        public virtual ApplyStatus Apply()
        {
            // A page that does not override Apply always reports failure.
            return ApplyStatus.Failed;
        }
        #endregion

        #region EventHandler
        virtual protected void OnSelectedTabChanging
        (
            object sender,
            SelectedTabChangingEventArgs e
        )
        {
            // Only the page being left prompts, and only if it has unsaved input and a connection.
            // A failed apply or Cancel keeps the current tab.
            if (this.Selected == true)
                if (this.IsDirty == true)
                    if (m_bConnected == true)
                        switch (Error.showYesNoCancel(m_rm, 28006))
                        {
                        	case DialogResult.Yes:
                        		if (DoApply() == false)
                        			e.Cancel = true;
                        		break;
                        	case DialogResult.No:
                        		break;
                        	case DialogResult.Cancel:
                        	default:
                        		e.Cancel = true;
                        		break;
                        }
        }

        private void OnSelectedTabChanged
        (
            object sender,
            SelectedTabChangedEventArgs e
        )
        {
            if (e.PreviousSelectedTab == this)
            {
                // Leaving the page discards the dirty state, which also disables Apply, and resets
                // the progress display to 0.
                this.IsDirty = false;
                m_bIsSelected = false;
                SetProgress(0, 100);
            }

            if (e.Tab == this)
            {
                if (m_bConnected == true)
                {
                    // Prevents a second reload while the page stays selected. It is reset only
                    // when another tab is selected.
                    if (m_bIsSelected == false)
                    {
                        if ((this.IsInitialized == true) && (this.IsUpdating == false))
                        {
                            if (RequiresPassword == true)
                            {
                                // With no handler attached, the page loads without asking for a
                                // password.
                                if (PasswordRequest != null)
                                {
                                    PasswordRequestEventArgs prea = new PasswordRequestEventArgs(false);
                                    PasswordRequest(this, prea);
                                    // Returning here skips setting m_bIsSelected, so the password
                                    // is asked again on the next selection.
                                    if (prea.OK == false)
                                        return;
                                }
                            }

                            Cursor.Current = Cursors.WaitCursor;
                            try
                            {
                                this.FillList();
                            }
                            catch (DeviceException de)
                            {
                                Error.showErrorText(this.m_rm, 28002, de.Message);
                            }
                            Cursor.Current = Cursors.Default;
                        }
                    }
                }
                // Set even when nothing was loaded, for example when disconnected or not yet
                // initialized.
                m_bIsSelected = true;
            }
        }

        /// <summary>
        /// called by parentform, while changing the active page.
        /// </summary>
        public virtual bool Deactivate()
        {
            // There is nothing to write when nothing changed or no device is connected, so the
            // page change is allowed.
            if (IsDirty == false)
                return true;
            if (m_bConnected == false)
                return true;

            switch (Error.showYesNoCancel(m_rm, 28006))
            {
            	case DialogResult.Yes:
            		if (DoApply() == false)
            			return false;
            		return true;
            	case DialogResult.No:
            		return true;
            	case DialogResult.Cancel:
            		return false;
            }
            // Any other dialog result keeps the current page.
            return false;
        }
        #endregion

        #region helper methods
        protected bool IsConnectedViaCanCaseXL()
        {
            // True only for the two XL CAN case connection types.
            return ((Device.Connection.Type == DalmeRex.Obbera350ConnectionType.Xl_can_case_wifi) ||
                    (Device.Connection.Type == DalmeRex.Obbera350ConnectionType.Xl_can_case_bluetooth));
        }

        protected bool IsCUWithBoxes()
        {
            // only central unit can be a device which is connected via USB and has also modules
            // which are connected as "box"
            bool isCUWithBoxes =  Device.Messboxes.Keys.Contains(1) &&
                                  !(Messbox.CanID == 1);
            return isCUWithBoxes;
        }

        #endregion
    }
}
