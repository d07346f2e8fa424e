namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
    using System;
    using System.Windows.Forms;
    using Resources = System.Resources;
    using System.Drawing;
    using Globalization = System.Globalization;
    using System.Globalization;
    using Infragistics.Shared;
    using Infragistics.Win.Misc;
    using SydaTia;
    using DalmeRex;
    using ElnoRex;
    using ElnoRex.Obbera350_2010;
    using Obbera.UI.Controls;
    using Obbera.UI.Errors;

    /// <summary>
    /// This class is the tab page for the device configuration. It is called from TScreenMenuTree.
    /// </summary>
    internal class TabPageDevice2010 : TabPageConfig2010
    {
        ///////////////////////////////////////////////////////////////////////
        // main resource manager (is given from create)
        //
        private Resources.ResourceManager m_rm;

        ///////////////////////////////////////////////////////////////////////
        // database connection (is given from create)
        //
        private DalmeRex.Database m_database;

        ///////////////////////////////////////////////////////////////////////
        // Grafical User Interface.
        //
        // Gui elements
        //
        private TDisplayList m_listDevice;
        private UltraGroupBox m_group1;
        private UltraGroupBox m_group2;

        private TButtonX m_buttonStart;
        private TButtonX m_buttonStop;
        private TButtonX m_buttonMemory;

        private Label m_labelDeviceName;
        private TextBox m_textDeviceName;

        private TLabel m_labelBusAddress;
        private TLabel m_labelBusVelocity;

        private TRadioButton m_radioSlow;
        private TRadioButton m_radioFast;
        private TLabel m_labelBluetoothEnabled;
        private TRadioButton m_radioBluetoothEnabled;
        private TRadioButton m_radioBluetoothDisabled;
        private NumericUpDown m_upDownBusAddress;
        private Panel m_blueToothPanel;
        
        ///////////////////////////////////////////////////////////////////////
        // indicates if the list is currently being filled
        //
        private bool m_bIsFillingList;

        /// <summary>
        /// Can the device do a measurement?
        /// </summary>
        private bool m_bCanMeasure;

        /// <summary>
        /// The pressed flags keep the start and stop buttons disabled until the device state
        /// confirms the action.
        /// </summary>
        private bool m_bStopPressed;
        private bool m_bStartPressed;


        /// <summary>
        /// Null means the page is not filled yet, or the velocity still has to be written.
        /// Otherwise it holds the device velocity at the last fill.
        /// </summary>
        private bool? m_bFastVelocityOld = null;
        

        /// <summary>
        /// Creates a new instance of this class and initializes it.
        /// </summary>
        /// <param name="rm">A ResourceManager to which the tab page should get connected.</param>
        /// <param name="database">A database connection.</param>
        public TabPageDevice2010(Resources.ResourceManager rm, DalmeRex.Database database)
        {
            // assign paramters 
            m_rm = rm;
            m_database = database;

            // init flags
            m_bIsFillingList = false;

            // init the tab page
            Key = "Device";
            Text = Localize.GetText(m_rm, "Tab.Device.Text");
        }

        public override void Init()
        {
            // sets the tab page visible
            base.Init();
            Visible = false;

            // create the group box which group the first list 
            m_group1 = new UltraGroupBox();
            m_group1.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            m_group1.Text = Localize.GetText(m_rm, "Group.DeviceInformation.Text");
            this.TabPage.Controls.Add(m_group1);

            // create the group box which group the second list 
            m_group2 = new UltraGroupBox();
            m_group2.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            m_group2.Text = Localize.GetText(m_rm, "Group.Communication.Text");
            this.TabPage.Controls.Add(m_group2);

            // create the first list
            m_listDevice = new TDisplayList();
            m_listDevice.Left = 10;
            m_listDevice.Top = 25;
            m_group1.Controls.Add(m_listDevice);

            // create the measurement start button
            m_buttonStart = new TButtonX(m_rm, "StartLogger");
            m_buttonStart.Click += new EventHandler(OnStartClicked);
            this.TabPage.Controls.Add(m_buttonStart);
            Buttons.Add(m_buttonStart);

            // create the measurement stop button
            m_buttonStop = new TButtonX(m_rm, "StopLogger");
            m_buttonStop.Click += new EventHandler(OnStopClicked);
            this.TabPage.Controls.Add(m_buttonStop);
            Buttons.Add(m_buttonStop);

            // Create the memory delete button
            m_buttonMemory = new TButtonX(m_rm, "Memory");
            m_buttonMemory.Click += new EventHandler(OnMemoryClicked);
            this.TabPage.Controls.Add(m_buttonMemory);
            Buttons.Add(m_buttonMemory);

            // create the device name label
            m_labelDeviceName = new TLabel();
            m_labelDeviceName.Text = Localize.GetText(m_rm, "Label.DeviceName.Text");
            
            // create the device name text box
            m_textDeviceName = new TTextBox();
            m_textDeviceName.Width = 150;
            m_textDeviceName.MaxLength = Constants350.MAX_NAME_LENGTH;
            m_textDeviceName.TextChanged += new EventHandler(OnTextChanged);

            // create the bus address label
            m_labelBusAddress = new TLabel();
            m_labelBusAddress.Left = 10;
            m_labelBusAddress.Top = 25;
            m_labelBusAddress.Text = Localize.GetText(m_rm, "Label.CANID.Text");
            m_group2.Controls.Add(m_labelBusAddress);

            // create the bus velocity label
            m_labelBusVelocity = new TLabel();
            m_labelBusVelocity.Left = 10;
            m_labelBusVelocity.Top = m_labelBusAddress.Bottom + 10;
            m_labelBusVelocity.Text = Localize.GetText(m_rm, "Label.BusVelocity.Text");
            m_group2.Controls.Add(m_labelBusVelocity);

            // create the bluetooth activated label
            m_labelBluetoothEnabled = new TLabel();
            m_labelBluetoothEnabled.Left = 10;
            m_labelBluetoothEnabled.Top = m_labelBusVelocity.Bottom + 20;
            m_labelBluetoothEnabled.Text = Localize.GetText(m_rm, "Radio.Bluetooth.Text");
            m_group2.Controls.Add(m_labelBluetoothEnabled);

            // calculate the left pos of the controls (it is the the max width of the labels +10)
            int iColLeft = Math.Max(m_labelBusAddress.Right,
                Math.Max(m_labelBusVelocity.Right, m_labelBluetoothEnabled.Right));
            iColLeft += 10;

            // create the bus address up/down control
            m_upDownBusAddress = new NumericUpDown();
            m_upDownBusAddress.Left = iColLeft;
            m_upDownBusAddress.Top = m_labelBusAddress.Top - 2;
            m_upDownBusAddress.Minimum = 1; // the minimum is 1 here. It is changed later because 1 and 2 are not valid for a user
            m_upDownBusAddress.Maximum = 99;
            m_upDownBusAddress.Width = 80;
            m_upDownBusAddress.ValueChanged += new EventHandler(OnTextChanged);
            m_group2.Controls.Add(m_upDownBusAddress);

            // create the radio slow
            m_radioSlow = new TRadioButton();
            m_radioSlow.Text = Localize.GetText(m_rm, "Radio.BusSlow.Text");
            m_radioSlow.AutoSize = true;
            m_radioSlow.Left = iColLeft;
            m_radioSlow.Top = m_labelBusVelocity.Top - 2;
            m_radioSlow.CheckedChanged += new EventHandler(OnTextChanged);
            m_group2.Controls.Add(m_radioSlow);

            // create the radio fast
            m_radioFast = new TRadioButton();
            m_radioFast.Text = Localize.GetText(m_rm, "Radio.BusFast.Text");
            m_radioFast.AutoSize = true;
            m_radioFast.Left = iColLeft;
            m_radioFast.Top = m_radioSlow.Bottom + 8;
            m_radioFast.CheckedChanged += new EventHandler(OnTextChanged);
            m_group2.Controls.Add(m_radioFast);

            // order the controls for bluetooth
            m_labelBluetoothEnabled.Top = m_radioFast.Bottom + 20;
            m_blueToothPanel = new Panel();
            m_blueToothPanel.Top = m_labelBluetoothEnabled.Top - 2;
            m_blueToothPanel.Left = iColLeft;

            // create the radio bluetooth on
            m_radioBluetoothEnabled = new TRadioButton();
            m_radioBluetoothEnabled.Text = Localize.GetText(m_rm, "Radio.On.Text");
            m_radioBluetoothEnabled.AutoSize = true;
            m_radioBluetoothEnabled.Left = 0;
            m_radioBluetoothEnabled.Top = 0;
            m_radioBluetoothEnabled.CheckedChanged += new EventHandler(OnTextChanged);
            m_blueToothPanel.Controls.Add(m_radioBluetoothEnabled);

            // create the radio bluetooth off
            m_radioBluetoothDisabled = new TRadioButton();
            m_radioBluetoothDisabled.Text = Localize.GetText(m_rm, "Radio.Off.Text");
            m_radioBluetoothDisabled.AutoSize = true;
            m_radioBluetoothDisabled.Left = m_radioBluetoothEnabled.Right + 5;
            m_radioBluetoothDisabled.Top = m_radioBluetoothEnabled.Top;
            m_radioBluetoothDisabled.CheckedChanged += new EventHandler(OnTextChanged);
            m_blueToothPanel.Controls.Add(m_radioBluetoothDisabled);

            m_blueToothPanel.BackColor = System.Drawing.Color.Transparent;
            m_group2.Controls.Add(m_blueToothPanel);
                                          

            // Call this so the buttons are disabled
            EnableCriticalButtonsOnlyWhenNotMeasuring(false);
            
            // register the resize eventhandler
            this.TabPage.Resize += new EventHandler(OnResizePage);

            m_bStartPressed = false;
            m_bStartPressed = false;
        }

        /// <summary>
        /// Covers the bus address and velocity only; Bluetooth is not affected.
        /// </summary>
        private void EnableCriticalButtonsOnlyWhenNotMeasuring(bool bDoEnable)
        {
            m_upDownBusAddress.Enabled = bDoEnable;
            m_radioFast.Enabled = bDoEnable;
            m_radioSlow.Enabled = bDoEnable;
        }

        /// <summary>
        /// Checks if a device can do measurements. Some devices cant but do have CANIDS!
        /// </summary>
        /// <returns>The buttons are enabled or disabled depending on the result.</returns>
        private bool CanDoMeasurements()
        {
            // get the type
            DeviceType type = Device.DeviceType;

            // These two types have CAN IDs but cannot measure.
            if (type == DeviceType.COMBI5TROLL_LDK ||
                type == DeviceType.COMFORT_ANALOG)
                return false;

            return true;
        }

        /// <summary>
        /// This function was called if the tab page is resized. This can happen when te page was created or 
        /// visible state was changed or if the tabpage is sized by user.
        /// </summary>
        private void OnResizePage(object sender, EventArgs e)
        {
            // call the base class
            Resize();

            //
            // set the groupbox. It must have an effect becaus the is anchored in all diractions
            //
            m_group1.Left = 10;
            m_group1.Top = 10;
            // Two equal columns with a gap of 10. For example, WidthUserArea 810 gives 400 each,
            // and group 2 starts at 420.
            m_group1.Width = (WidthUserArea - 10) / 2;
            m_group1.Height = BottomUserArea - m_group1.Top;
            //
            m_group2.Left = m_group1.Right + 10;
            m_group2.Top = m_group1.Top;
            m_group2.Width = m_group1.Width;
            m_group2.Height = m_group1.Height;

            // 
            // set the name label
            //
            m_labelDeviceName.Left = m_listDevice.Left;
            m_labelDeviceName.Top = m_listDevice.Bottom + 30;
            int iLabelDeviceNameWidth = m_labelDeviceName.Right;
            //
            m_textDeviceName.Left = Math.Max(m_listDevice.SecondColumn, m_labelDeviceName.Right);
            m_textDeviceName.Top = m_labelDeviceName.Top - 2;

            // set the bluetooth
            if (IsConnectedViaCanCaseXL())
            {
                m_blueToothPanel.Top = this.m_labelBusVelocity.Top -2;
                this.m_labelBluetoothEnabled.Top = this.m_labelBusVelocity.Top;
            }


        }

        public override void SetActualMessbox(ElnoRex.Obbera350_2010.Messbox messbox)
        {
            // select the tabpage and don't select the tab in the menu!
            if (!Selected)
                Selected = true;

           
            m_bStartPressed = false;
            m_bStopPressed = false;
            // Resetting forces the next FillList to rebuild the page for the new messbox.
            m_bFastVelocityOld = default(bool?);

            base.SetActualMessbox(messbox);
        }


        /// <summary>
        /// Fills the list and checks if the page must be visible
        /// </summary>
        protected override void FillList()
        {
            //
            // show or hide the page
            //
            if (Messbox != null && Connected)
                Visible = true;
            else
                Visible = false;

            // this tab page is shown only if selected. This saves calculation time
            if (!Selected)
                return;

            // fill list with inforamtion
            if (!Connected || Messbox == null)
            {
                m_listDevice.Clear();

                m_labelDeviceName.Hide();
                m_textDeviceName.Hide();
                m_labelBusAddress.Hide();
                m_upDownBusAddress.Hide();
                m_bFastVelocityOld = default(bool?);

                return;
            }
            // The list is rebuilt only while m_bFastVelocityOld is null, which holds after
            // SetActualMessbox, after a disconnect, after a failed fill that threw before the
            // velocity was stored, and after Apply writes the velocity. Otherwise FillList only
            // updates visibility. m_bIsFillingList stops a nested call from starting a second
            // fill.
            if (m_bFastVelocityOld != null || m_bIsFillingList)
                return;
            m_bIsFillingList = true;
            try
            {
                // Every device access first selects this messbox by its CAN ID.
                Device.CanID = Messbox.CanID;
                m_bCanMeasure = CanDoMeasurements();

                m_buttonStart.Hide();
                m_buttonStop.Hide();
                m_buttonMemory.Hide();

                // add the information in the list
                m_listDevice.Clear();
                m_listDevice.AddLine(Localize.GetText(m_rm, "Label.DeviceType.Text"),
                    Localize.GetText(m_rm, "Device." + Messbox.DeviceType.ToString()));

                InfoBox.Text = Localize.GetText(m_rm, "Info.Velocity.Text");

                // COMFORT_ANALOG shows no serial number, firmware or logger state, and
                // CanDoMeasurements returns false for it. The bus controls are therefore enabled
                // here, because the timer never refreshes them.
                if (Device.DeviceType != DeviceType.COMFORT_ANALOG)
                {
                    m_listDevice.AddLine(Localize.GetText(m_rm, "Label.SerialNumber.Text"),
                        Device.ActualSerialNumber.ToString().PadLeft(8, '0'));
                    m_listDevice.AddLine(Localize.GetText(m_rm, "Label.FirmwareVersion.Text"),
                        Device.FirmwareVersion.ToString());
                    m_listDevice.AddLine(Localize.GetText(m_rm, "Label.FirmwareDate.Text"),
                        m_device.FirmwareDate.ToString("d", DateTimeFormatInfo.CurrentInfo));

                    if (m_bCanMeasure)
                    {
                        m_listDevice.AddLine(Localize.GetText(m_rm, "Label.ProgramState.Text"),
                            string.Empty);
                        m_listDevice.AddLine(Localize.GetText(m_rm, "Label.MeasuringState.Text"),
                            string.Empty);
                        m_listDevice.AddLine(Localize.GetText(m_rm, "Label.MeasType.Text"),
                            string.Empty);

                        RefreshLoggerState();

                        m_buttonMemory.Show();
                        m_buttonStop.Show();
                        m_buttonStart.Show();
                    }

                    m_radioFast.Show();
                }
                else
                {
                    // analog device: no fast velocity, but additional information
                    EnableCriticalButtonsOnlyWhenNotMeasuring(true);
                    m_radioFast.Hide();
                    InfoBox.Text = Localize.GetText(m_rm, "Info.DeviceAnalog.Text");
                }

                // Storing the velocity also marks the list as filled. It must happen before the
                // radio buttons are set, because their CheckedChanged handler compares against
                // this value and treats null as a change.
                m_bFastVelocityOld = Device.FastBusVelocity;
                m_radioFast.Checked = m_bFastVelocityOld.GetValueOrDefault();
                m_radioSlow.Checked = !m_radioFast.Checked;

                // set the bus address and check if it can be changed
                int iAdr = Device.BusAddress;
                // Addresses 1 and 2 are not valid for the user. If the device already has one, the
                // minimum is lowered to it so that the Value assignment below stays inside
                // Minimum..Maximum and does not throw. The control is then disabled. From 3 upward
                // the user may pick 3 to 99. For example, address 2 gives Minimum 2 and a locked
                // control; address 17 gives the range 3..99.
                if (iAdr < 3)
                {
                    m_upDownBusAddress.Minimum = iAdr;
                    m_upDownBusAddress.Enabled = false;
                    m_radioFast.Enabled = true;
                    m_radioSlow.Enabled = true;
                }
                else
                {
                    m_upDownBusAddress.Enabled = true;
                    m_upDownBusAddress.Minimum = 3;
                    InfoBox.Text = Localize.GetText(m_rm, "Info.BusAddress.Text") +
                        " " + InfoBox.Text;
                }
                // Must follow the Minimum change. An address above 99 throws here and ends in the
                // catch block.
                m_upDownBusAddress.Value = iAdr;

                bool bDoCheckBisType = Device.Connection.Type == Obbera350ConnectionType.RS232;
                // Bluetooth is offered for every connection except RS232 when the device is not a
                // CU with boxes.
                bool bCanDoBluetooth = !(bDoCheckBisType && !IsCUWithBoxes());
             
                // set the bluetooth controls
                Config config = new Config(m_database);
                if (Device.BluetoothPresent && bCanDoBluetooth)
                {
                    m_radioBluetoothEnabled.Checked = Device.BluetoothEnabled;
                    m_radioBluetoothDisabled.Checked = !m_radioBluetoothEnabled.Checked;

                    m_blueToothPanel.Show();
                    m_labelBluetoothEnabled.Show();
                }
                else
                {
                    m_blueToothPanel.Hide();
                    m_labelBluetoothEnabled.Hide();
                }

                // don't disply the bus velocity if the device hangs at the CanCase 
                bool bIsUsedViaCanCaseXL = IsConnectedViaCanCaseXL();
                m_labelBusVelocity.Visible = !bIsUsedViaCanCaseXL;
                m_radioFast.Visible = !bIsUsedViaCanCaseXL;
                m_radioSlow.Visible = !bIsUsedViaCanCaseXL;
                
                //
                // show the configuration
                //
                m_labelBusAddress.Show();
                m_upDownBusAddress.Show();
                m_labelDeviceName.Show();
                m_textDeviceName.Show();
                
                //
                // update the positions of the controlls
                //
                OnResizePage(this, System.EventArgs.Empty);

                // reset the dirty flag;
                IsDirty = false;
            }
            catch (Exception exc)
            {
                m_labelDeviceName.Hide();
                m_textDeviceName.Hide();
                m_labelBusAddress.Hide();
                m_upDownBusAddress.Hide();
                m_listDevice.AddLine("Error", exc.Message);
            }
            m_bIsFillingList = false;
        }


        private void RefreshLoggerState()
        {
            // States that never set this to false, such as WAITING and FINISHED, leave the bus
            // controls enabled.
            bool bCanMeasure = true;
            if (m_bCanMeasure)
            {
                string strState = string.Empty;
                ProgramState state = Device.ProgramState;
                switch (state)
                {
                    case ProgramState.PROGRAMSTATE_WAITING:
                        strState = Localize.GetText(m_rm, "State.Waiting");
                        
                        // disable the stop button, because setting of waiting state is done
                        m_bStopPressed = false;
                        m_buttonStop.Enabled = false;

                        int iActivePgm = Device.ActivePrograme;
                        // -1 means there is no active program, so the program lookup is skipped.
                        // Start is offered only for a program that starts immediately and only
                        // while no start is pending.
                        if (iActivePgm != -1 && Device.GetLoggerPgm(iActivePgm).startCondition == 
                            StartCondition.START_IMMEDIATELY)
                        {
                            if(m_bStartPressed)
                            {
                                m_buttonStart.Enabled = false;
                                m_buttonMemory.Enabled = false;
                            }
                            else
                            {
                                m_buttonStart.Enabled = true;
                            }
                            
                        }
                        else
                        {
                            m_buttonStart.Enabled = false;
                            m_buttonMemory.Enabled = true;
                        }
                        break;
                    case ProgramState.PROGRAMSTATE_WAITING_ON_START:
                    case ProgramState.PROGRAMSTATE_WAITING_ON_TRIGGER:
                    case ProgramState.PROGRAMSTATE_WAITING_ON_USER_OK:
                    case ProgramState.PROGRAMSTATE_WAITING_ON_TRIGGER_WITH_LAT_REMAINING:
                        // Shows the info message and calls SetUserGoOn on every timer tick for as
                        // long as the device stays in one of these states.
                        strState = SetAndAskWaitingState(state);
                        bCanMeasure = false;
                        break;

                    case ProgramState.PROGRAMSTATE_RUNNING:
                        strState = Localize.GetText(m_rm, "State.Running");
                        bCanMeasure = false;
                        SetRunningState();   
                        break;

                    case ProgramState.PROGRAMSTATE_FINISHED:
                        strState = Localize.GetText(m_rm, "State.Terminated");
                        m_buttonStart.Enabled = false;
                        m_buttonStop.Enabled = false;
                        m_buttonMemory.Enabled = true;
                        break;
                }
                // For states without a case, strState stays empty and the program-state line keeps
                // its previous text.
                if (strState.Length > 0)
                {
                    m_listDevice.UpdateLine(Localize.GetText(m_rm, "Label.ProgramState.Text"), strState);
                    
                }
            }
            else
            {
                // device cannt measure
                m_buttonStart.Enabled = false;
                m_buttonStop.Enabled = false;
            }

            // if the device can measute the buttons are disbaled/enabled 
            // depending on the state
            EnableCriticalButtonsOnlyWhenNotMeasuring(bCanMeasure);
        }

        
        private string SetAndAskWaitingState(ProgramState state)
        {
            string strState = Localize.GetText(m_rm, "State." + state.ToString());
            SetRunningState();
            switch (state)
            {
                case ProgramState.PROGRAMSTATE_WAITING_ON_START:
                    Error.showInfo(m_rm, 28130);
                    break;
                case ProgramState.PROGRAMSTATE_WAITING_ON_TRIGGER:
                    Error.showInfo(m_rm, 28131);
                    break;
                case ProgramState.PROGRAMSTATE_WAITING_ON_USER_OK:
                    Error.showInfo(m_rm, 28132);
                    break;
                case ProgramState.PROGRAMSTATE_WAITING_ON_TRIGGER_WITH_LAT_REMAINING: 
                    Error.showInfo(m_rm, 28133);
                    break;
                default:
                    Error.showInfo(m_rm, 28123);
                    break;
            }
            Device.SetUserGoOn();
            return strState;
        }


        private void SetRunningState() {
		    m_buttonMemory.Enabled = false;
		    m_buttonStart.Enabled = false;
		    m_bStartPressed = false;
		    // Once stop was pressed, the button stays disabled until a plain WAITING state clears
		    // m_bStopPressed.
		    if(m_bStopPressed)
		    {
				    m_buttonStop.Enabled = false;
		    }
		    else
		    {
				    m_buttonStop.Enabled = true;
		    }
        }

        private void RefreshMeasurementState()
        {
            if (m_bCanMeasure)
            {
                StatusBox statBox = Device.StatusBox;
                string strStrId = "Phase." + statBox.ToString() + ".Text";
                // Read directly from the ResourceManager, which returns null for a missing key.
                // The enum name is then shown instead.
                string strState = m_rm.GetString(strStrId);
                if (strState == null)
                    strState = statBox.ToString();

                m_listDevice.UpdateLine(Localize.GetText(m_rm, "Label.MeasuringState.Text"), strState);

                m_listDevice.UpdateLine(Localize.GetText(m_rm, "Label.MeasType.Text"),
                   Device.CurrentMeasType.ToString());

              
                bool bDoEnable = false;
                // Bus address and velocity are editable only in standby.
                if (statBox == StatusBox.STATBOX_STANDBY)
                    bDoEnable = true;

                EnableCriticalButtonsOnlyWhenNotMeasuring(bDoEnable);

            }
        }

        /// <summary>
        /// Is called if the geting velocity check box value was changed.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            // bool? compared with bool: null counts as a changed velocity. A changed velocity or
            // CAN ID makes the page dirty, unless the chosen ID already belongs to another messbox
            // on the instrument. Example: messbox 5, user picks 7 while 7 exists, so it is not
            // dirty.
            bool bFastSpeed = (m_bFastVelocityOld != m_radioFast.Checked || m_bFastVelocityOld == null);
            bool bCanIDChanged = ((int) m_upDownBusAddress.Value != Messbox.CanID);
            bool bCanIDAlreadyExistOnInstrument = Device.Messboxes.ContainsKey((int)m_upDownBusAddress.Value) && bCanIDChanged;
            IsDirty = (!bCanIDChanged && !bFastSpeed) ? false : !bCanIDAlreadyExistOnInstrument;

            // A Bluetooth change alone still makes the page dirty, even when the ID collides.
            if (!IsDirty)
                IsDirty = IsBluetoothDirty();

        }

        /// <summary>
        /// checks if the bluetooth mode was changed
        /// </summary>
        /// <returns></returns>
        private bool IsBluetoothDirty()
        {
            // Visible is false while the panel or any of its parents is hidden, so a hidden
            // Bluetooth option is never dirty.
            bool bIsDirty = m_radioBluetoothEnabled.Visible &&
                !(m_radioBluetoothEnabled.Checked == Device.BluetoothEnabled);

            return bIsDirty;
        }

        /// <summary>
        /// This function is called from extrnal every second. Is Connected,
        /// </summary>
        override public void OnTimerTick()
        {
            // don't do anything if the device is not selected
            if (Connected && Selected && m_bCanMeasure && NumberOfDevicesToWaitForAfterReboot == -1)
            {
                try
                {
                    RefreshLoggerState();
                    // Called after RefreshLoggerState, so its standby check decides the final
                    // enabled state of the bus controls.
                    RefreshMeasurementState();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// This function is called when enmission measurement must be started.
        /// </summary>
        private void OnStartClicked(object sender, EventArgs e)
        {
            // Show info if there is only one dilution available
            if (m_device.Dilution.AvailableFactors.Length == 1)
                Error.showInfo(m_rm, 28141);

            m_buttonStart.Enabled = false;
            m_buttonMemory.Enabled = false; 
            
            m_bStartPressed = true;
            m_bStopPressed = false;

            Device.CanID = Messbox.CanID;
            if (Device.DeviceType == DeviceType.COMBI4_HC)
            {
                try
                {
                    Device.ProgAction = ProgAction350.CLOSE_MESSBOX;
                }
                catch (DeviceException)
                {
                    Error.showError(m_rm, 28122);
                    m_bStartPressed = false;
                    // Clearing the pressed flag lets the refresh re-enable start according to the
                    // device state.
                    RefreshLoggerState();
                }
            }

            FillList();
        }

        /// <summary>
        /// This function is called when emission measurement must be stopped.
        /// </summary>
        private void OnStopClicked(object sender, EventArgs e)
        {
            m_buttonStop.Enabled = false;

                m_bStopPressed = true;
                m_bStartPressed = false;
            
            try
            {
                Device.CanID = Messbox.CanID;
                Device.ProgAction = ProgAction350.INTERRUPT_MESSBOX;
            }
            catch (Exception exc)
            {
                // Restores the stop button so the user can retry.
                m_bStopPressed = false;
                m_buttonStop.Enabled = true;
                MessageBox.Show(exc.Message);
            }
            FillList();
        }

        /// <summary>
        /// This function is called when the memory delete button must be started.
        /// </summary>
        private void OnMemoryClicked(object sender, EventArgs e)
        {
            if (!Error.showQuestion(m_rm, 28014))
                return;

            try
            {
                // Memory is deleted only in standby.
                if (Device.StatusBox != StatusBox.STATBOX_STANDBY)
                {
                    Error.showError(m_rm, 28004);
                } 
                else
                {
                    Device.DeleteMemory();
                    Error.showInfo(m_rm, 28013);
                }
            }
            catch (Exception exc)
            {
                Error.showErrorText(m_rm, 28034, exc.Message);
            }
            FillList();
        }


        /// <summary>
        /// This function is called when synchronize time button must be started.
        /// </summary>
        private void OnSynchronizeClick(object sender, EventArgs e)
        {
            try
            {
                Device.CanID = Messbox.CanID;
                Device.SynchronizeTime();
            }
            catch (Exception exc)
            {
                Error.showErrorText(m_rm, 28015, exc.Message);
            }
        }

        /// <summary>
        /// Is called by TScreenMenuTree if user click on apply button.
        /// </summary>
        override public ApplyStatus Apply()
        {
            // dont' do anything if not dirty
            if (!IsDirty)
                return ApplyStatus.OK;
            
            // base methode is always OK
            ApplyStatus applyStatus = ApplyStatus.OK;

            try
            {
                // make sure that only the actual device is sent
                Device.CanID = Messbox.CanID;

                if(Device.DeviceType != DeviceType.COMFORT_ANALOG)
                {
                    // set the velocity. Bus reboot requierd if only one device on bus
                    bool b = m_radioFast.Checked;
                    // Written whenever it differs from the last read value or when no value is
                    // known. Clearing m_bFastVelocityOld makes the next FillList re-read the
                    // device.
                    if (b != m_bFastVelocityOld.GetValueOrDefault() || m_bFastVelocityOld == null)
                    {
                        Device.FastBusVelocity = b;
                        m_bFastVelocityOld = null;
                        if (Device.DeviceType == DeviceType.COMBI4_HC & !IsCUWithBoxes())
                        {
                            Error.showInfo(m_rm, 28145);
                            applyStatus = ApplyStatus.RebootRequired;
                        }
                    }
                }

                // set the bus address
                if (m_upDownBusAddress.Enabled && Device.BusAddress != 1)
                {
                    int oldAdr = Device.BusAddress;
                    int newAdr = (int)m_upDownBusAddress.Value;
                    if (oldAdr != newAdr)
                    {
                        Device.BusAddress = newAdr;
                        applyStatus = ApplyStatus.RebootRequired;
                    }
                }

                if (IsBluetoothDirty())
                {
                    Device.BluetoothEnabled = m_radioBluetoothEnabled.Checked;
                }

                // The restart comes after every write, so the velocity, address and Bluetooth
                // changes all reach the device before it reboots.
                if (applyStatus == ApplyStatus.RebootRequired)   
                {
                    Device.RestartDevice();
                }


                // after apply dirty flag must be removed
                IsDirty = false;
            }
            catch (Exception exc)
            {
                // IsDirty stays set, so the user can apply again. Writes made before the exception
                // are not undone.
                return ApplyStatus.Failed;
            }

            return applyStatus;
        }

    }
}
