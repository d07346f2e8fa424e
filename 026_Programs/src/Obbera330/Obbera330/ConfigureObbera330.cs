/*
 * Runs a configuration screen for a measuring device. Activate builds the panel: connection radio
 * buttons, a tab control filled with TabPageConfig pages, and Apply, Disconnect and Connect
 * buttons. It then starts a timer whose handler, OnTimerTick, is a small state machine: it creates
 * a device through the factory, connects it and checks that it may be used. It then switches the
 * screen between InitData (tabs shown) and ClearData (info box and radio buttons shown). The pages
 * share the current device object and raise ValuesChanged, which enables Apply; SaveDataToDevice
 * pushes every page to the device. Deactivate undoes Activate, first offering to save pending
 * edits.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Collections;
using Infragistics.Win.UltraWinTabs;
using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using SydaTia.Log;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera330General;
using ElnoRex.Obbera330Factory;
using Obbera.Modul.Obbera330.TabPages;
using DalmeRex;

namespace Obbera.Modul.Obbera330
{
	public class ConfigureObbera330 : Interface
	{
		/// <summary>
		/// Thrown when the factory returns null, and matched by message text in the general catch,
		/// so a missing device leaves the state Off instead of InvalidState.
		/// </summary>
		const string NO_DEVICE_FOUND = "no device found";

		private Database m_database = null;
		protected ResourceManager m_rm = null;
		protected ProgramType m_programType;
		private Panel m_modulPanel = null;
		private TInfoBox m_infoBox = null;
		private USBNotifier m_usbNotifier = null;
		protected Obbera330General m_device = null;
		/// <summary>
		/// Current connection state read by OnTimerTick; starting at Off makes the first tick try
		/// to create a device.
		/// </summary>
		private State m_state = State.Off;
		private Timer m_timer = null;
		private UltraTabControl m_tabControl = null;
		private TButtonX m_buttonApply = null;
        private TButtonX m_buttonDisconnect = null;
        private TButtonX m_buttonConnect = null;
		/// <summary>
		/// Pages created in Activate; their order is the tab order and the order in which
		/// SaveDataToDevice applies them.
		/// </summary>
		private ArrayList m_tabPages = new ArrayList();
		/// <summary>
		/// Re-entrancy guard: OnTimerTick is also called from USB notifications and the Connect
		/// button, and a call arriving while one runs returns at once.
		/// </summary>
		private bool m_bInTimer = false;
		private TRadioButton m_radioUSB = null;
		private TRadioButton m_radioIrDA = null;
        private TRadioButton m_radioBluetooth = null;

		public ConfigureObbera330()
		{
			m_rm = new ResourceManager("Obbera.Modul.Obbera330.ModulObbera330", this.GetType().Assembly);

			m_bInTimer = false;

			// A Windows Forms timer, so ticks run on the UI thread; created disabled and enabled
			// by Activate after a first manual tick, with its interval reset per state by
			// DisplayCurrentStateAndSetInterval.
			m_timer = new Timer();
			m_timer.Interval = 1000;
			m_timer.Enabled = false;
			m_timer.Tick += new EventHandler(OnTimerTick);
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			// ShowModulParent runs first, so the program type is recorded even when the
			// configuration flag is false.
			return ShowModulParent(programType, userRights, config) && (config.IsObbera330);
		}

		protected bool ShowModulParent(ProgramType programType, UserRights userRights, Config config)
		{
			// Reading rights are a bit flag; without that bit the module stays hidden.
			if ((userRights & UserRights.reading) == 0)
				return false;

			m_programType = programType;

			return true;
		}

		//|define name of modul-category
		public override string GetCategory()
		{
			string category = string.Empty;
			// Default is grouped with TDA, so every program type except Thermo gets the 330
			// category.
			switch (m_programType)
			{
				case ProgramType.TDA:
				default:
					category = Localize.GetText(m_rm, "CategoryObbera330");
					break;
				case ProgramType.Thermo:
					category = Localize.GetText(m_rm, "CategoryObbera335");
					break;
			}
			return category;
		}

		//|define name of modul-titles	
		public override string GetName()
		{
			string name = string.Empty;
			// No default case, so program types other than tmh, TDA and Thermo get an empty name.
			switch (m_programType)
			{
				case ProgramType.tmh: // the 330-380 module (ConfigureObbera330380) has no name of its own
				case ProgramType.TDA:
					name = Localize.GetText(m_rm, "NameConfigure330");
					break;
				case ProgramType.Thermo:
					name = Localize.GetText(m_rm, "NameConfigure335");
					break;
			}

			return name;
		}

		//|define the sortindex for menu (e.g. 1000,2000,...)	
		public override int GetIndex()
		{
			return 3308;
		}
		//|define the bitmaps for menu (see example on class-'interface') 
		public override System.Drawing.Bitmap GetBitmap()
		{
			return (System.Drawing.Bitmap)m_rm.GetObject("Obbera330Configure");
		}

		//|Callback-function; will be called, when modul is activated by user	
		public override int Activate(Panel panel, Database database)
		{
			m_database = database;
			panel.SuspendLayout();
			string header = string.Empty;
			switch (m_programType)
			{
				case ProgramType.TDA:
					header = Localize.GetText(m_rm, "HeaderConfigure330");
					break;
				case ProgramType.Thermo:
					header = Localize.GetText(m_rm, "HeaderConfigure335");
					break;
			}
			m_modulPanel = panel;
			OnModulHeader(header);

			m_infoBox = new TInfoBox();
			m_infoBox.Left = 5;
			m_infoBox.Top = 10;
			m_infoBox.Width = m_modulPanel.Width - 16;
			m_infoBox.Height = 50;
			m_infoBox.Text = Localize.GetText(m_rm, "State.SearchingDevice");

			m_modulPanel.Controls.Add(m_infoBox);
			m_modulPanel.Refresh();
			m_radioUSB = new TRadioButton();
			m_radioUSB.Left = 5;
			m_radioUSB.Top = m_infoBox.Bottom + 15;
			m_radioUSB.AutoSize = true;
			m_radioUSB.Text = Localize.GetText(m_rm, "Label.USB.Text");

			m_radioIrDA = new TRadioButton();
			m_radioIrDA.Left = 5;
			m_radioIrDA.Top = m_radioUSB.Bottom + 2;
			m_radioIrDA.AutoSize = true;
			m_radioIrDA.Text = Localize.GetText(m_rm, "Label.IrDA.Text");

			this.m_radioBluetooth = new TRadioButton();
            this.m_radioBluetooth.Left = 5;
            this.m_radioBluetooth.Top = this.m_radioIrDA.Bottom + 2;
            this.m_radioBluetooth.AutoSize = true;
            this.m_radioBluetooth.Text = Localize.GetText(this.m_rm, "Label.Bluetooth.Text");

            // The radio buttons are added to the panel only for Thermo; for other types they exist
            // and keep their checked state but never appear.
            if (this.m_programType == SydaTia.ProgramType.Thermo)
            { 
                m_modulPanel.Controls.Add(this.m_radioUSB);
                m_modulPanel.Controls.Add(this.m_radioIrDA);
                this.m_modulPanel.Controls.Add(this.m_radioBluetooth);
            }
			
			Config config = new Config(m_database);
			// A missing key falls back to "0"; values outside the enum reach the default case and
			// select USB.
			Obbera330Connection connection = (Obbera330Connection)Convert.ToInt32(config.getValue("Obbera330.Connection", "0"));
			switch (connection)
			{
				case Obbera330Connection.USB:
				default:
					this.m_radioUSB.Checked = true; break;
				case Obbera330Connection.IrDA: this.m_radioIrDA.Checked = true; break;
                case Obbera330Connection.Bluetooth: this.m_radioBluetooth.Checked = true; break;
			}
			// Handlers are attached after restoring the saved choice, so setting Checked here does
			// not write the setting back.
			this.m_radioUSB.CheckedChanged += new EventHandler(OnObbera330Changed);
			this.m_radioIrDA.CheckedChanged += new EventHandler(OnObbera330Changed);
            this.m_radioBluetooth.CheckedChanged += new EventHandler(OnObbera330Changed);

			//Register eventHandler for insert/remove of USB-Devices
			m_usbNotifier = new USBNotifier();
			m_usbNotifier.Arrived += new EventHandler(OnUSBArrived);
			m_usbNotifier.Removed += new EventHandler(OnUSBRemoved);

			m_tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			m_tabControl.Hide();
			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;

			m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.ScrollNavigation;
			m_modulPanel.Controls.Add(m_tabControl);

			m_tabPages.Add(new TabPageDevice(m_rm, m_database));
            m_tabPages.Add(new TabPageClock(m_rm, m_database));
			m_tabPages.Add(new TabPageDisplay(m_rm, m_database));
			m_tabPages.Add(new TabPageSensor(m_rm, m_database,m_programType));
            m_tabPages.Add(new TabPagePrintText(m_rm, m_database));
            if (m_programType == ProgramType.Thermo)
            {
                m_tabPages.Add(new TabPageCalibration(m_rm, m_database, m_programType));
            }
            m_tabPages.Add(new TabPageFuel(m_rm, m_database, m_programType));
            m_tabPages.Add(new TabPageMemory(m_rm, m_database, m_programType));
			// Each page is added to the tab control before its Init is called.
			foreach (TabPageConfig tab in m_tabPages)
			{
				m_tabControl.Tabs.Add(tab);
				tab.Init();
			}

			m_buttonApply = new TButtonX(m_rm, "Apply");
			m_buttonApply.Hide();
			m_buttonApply.Enabled = false;
			m_buttonApply.Click += new EventHandler(OnApplyClicked);
			m_modulPanel.Controls.Add(m_buttonApply);

            m_buttonDisconnect = new TButtonX(m_rm, "DisconnectDevice");
			m_buttonDisconnect.Hide();
			m_buttonDisconnect.Enabled = true;
			m_buttonDisconnect.Click += new EventHandler(OnDisconnectDeviceClicked);
			m_modulPanel.Controls.Add(m_buttonDisconnect);

			m_buttonConnect = new TButtonX(m_rm, "ConnectNewDevice");
			m_buttonConnect.Hide();
			m_buttonConnect.Enabled = true;
			m_buttonConnect.Click += new EventHandler(OnReconnectDeviceClicked);
			m_modulPanel.Controls.Add(m_buttonConnect);

			// ClearData touches every control created above, so it must come after all of them.
			ClearData();

			// Called directly to lay out the controls once before the Resize handler is hooked.
			OnResize(this, null);
			m_modulPanel.Refresh();
			m_modulPanel.Resize += new EventHandler(OnResize);

			//check if device is connected
			m_state = State.Off;
			m_infoBox.Show();
			m_radioUSB.Show();
			m_radioIrDA.Show();
			m_radioBluetooth.Show();
			m_tabControl.Hide();
			m_buttonApply.Hide();
			m_buttonDisconnect.Hide();
			m_buttonConnect.Hide();
			m_bInTimer = false;
			// A synchronous first tick shows an already connected device without waiting for the
			// timer.
			OnTimerTick(this, null);
			m_timer.Enabled = true;

			// Hooked after the first tick, so page changes made while a device is first loaded do
			// not reach OnValuesChanged.
			foreach (TabPageConfig page in m_tabPages)
			{
				page.ValuesChanged += new EventHandler(OnValuesChanged);
			}

			// Enter in the form triggers Apply; the cast needs the panel's top-level control to be
			// a Form.
			Form parentForm = (Form)m_modulPanel.TopLevelControl;
			parentForm.AcceptButton = m_buttonApply;
			
			panel.ResumeLayout();

			return (0);
		}

		#region Connect / Disconnect
		/// <summary>
		/// Stops polling, marks pages disconnected and disposes the device, but leaves m_state and
		/// the visible controls to the caller. Because the timer stays off, polling resumes only
		/// through OnReconnectDeviceClicked.
		/// </summary>
		private void Disconnect(bool clearConnection)
		{
			m_timer.Enabled = false;

			foreach (TabPageConfig page in m_tabPages)
			{
				page.Connected = false;
			}
			if (m_device != null)
            {
				if (clearConnection)
					m_device.ClearBluetoothConnectionCache();  //ensure that we search a new connection if we use bluetooth
                m_device.Dispose();
                m_device = null; 
            }
		}
		#endregion Connect / Disconnect

		/// <returns>return true if ok; return false if no other modul can be activated</returns>
		//|Callback-function; will be called, when modul is deactivated	
		public override bool Deactivate()
		{
			// An enabled Apply means unsaved edits. Yes saves and stays on this module if saving
			// fails, No discards, and Cancel or closing the dialog keeps the module active.
			if (m_buttonApply.Enabled)
			{
				DialogResult result = Obbera.UI.Errors.Error.showYesNoCancel(m_rm, 21006);
				switch (result)
				{
					case DialogResult.No:
						break;
					case DialogResult.Yes:
						if (SaveDataToDevice() == false)
						{
							Obbera.UI.Errors.Error.showInfo(m_rm, 21011);
							return false;
						}
						break;
					case DialogResult.Cancel:
					default:
						return false;
				}
			}

			Form parentForm = (Form)m_modulPanel.TopLevelControl;
			parentForm.AcceptButton = null;
			m_modulPanel.Resize -= new EventHandler(OnResize);

			// USB notifications are unhooked and the device released before the pages and controls
			// are disposed.
			m_usbNotifier.Dispose();
			m_usbNotifier = null;

			Disconnect(false);

			m_tabPages.Clear();
			m_tabControl.Dispose();
			m_tabControl = null;
			m_buttonApply.Dispose();
			m_buttonApply = null;
			m_modulPanel.Controls.Clear();

			return true;
		}

		/// <summary>
		/// Passing true clears the Bluetooth connection cache; with the timer stopped there is no
		/// automatic reconnect until Connect is clicked.
		/// </summary>
		private void OnDisconnectDeviceClicked(object sender, EventArgs e)
		{
			Disconnect(true);
			this.m_state = Modul.Obbera330.State.Off;
			ClearData();
			m_buttonDisconnect.Hide();
            m_buttonConnect.Show();
			m_infoBox.Text = Localize.GetText(m_rm, "Info.Disconnected.Text");
		}

		/// <summary>
		/// The guard is reset and a tick is run directly; the state is then Off or NotSupported, so
		/// the tick builds a new device.
		/// </summary>
		private void OnReconnectDeviceClicked(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			m_buttonConnect.Hide();
			m_infoBox.Hide();
			m_bInTimer = false;
			OnTimerTick(this, null);
			m_timer.Enabled = true;
            Cursor.Current = Cursors.Default;
        }

		/// <summary>
		/// The tab control fills the panel except a 60 px strip at the bottom, where the buttons
		/// sit 45 px above the edge. Apply and Connect share one spot: InitData shows Apply and
		/// hides Connect.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
			m_infoBox.Left = 5;
			m_infoBox.Top = 10;
			m_infoBox.Width = m_modulPanel.Width - 16;

			// m_tabControl is null after Deactivate.
			if (m_tabControl != null)
			{
				m_tabControl.Left = 5;
				m_tabControl.Top = 10;
				m_tabControl.Width = m_modulPanel.Width - m_tabControl.Left - 16;
				m_tabControl.Height = m_modulPanel.Height - m_tabControl.Top - 60;
			}
			m_buttonApply.Location = new System.Drawing.Point(10, m_modulPanel.Height - 45);
			m_buttonDisconnect.Location = new System.Drawing.Point(175, m_modulPanel.Height - 45);
			m_buttonConnect.Location = new System.Drawing.Point(10, m_modulPanel.Height - 45);
		}

		/// <summary>
		/// Drops the current device and forces state Off, so the following tick builds a device
		/// from the current connection setting.
		/// </summary>
		private void OnUSBArrived(object sender, EventArgs e)
		{
			if (m_device != null) { m_device.Dispose(); m_device = null; }
			m_state = State.Off;
			OnTimerTick(sender, e);
		}

		private void OnUSBRemoved(object sender, EventArgs e)
		{
			if (m_device != null) { m_device.Dispose(); m_device = null; }
            this.m_state = Modul.Obbera330.State.Off;
			OnTimerTick(sender,e);
		}

		/// <summary>
		/// States Off, InvalidState, NotSupported and Charging try a fresh connection, while
		/// PowerDown and Active poll IsAlive. Example: in Active, IsAlive throws a DeviceException
		/// with PowerDown, so the state becomes PowerDown with a 5000 ms interval; on the next tick
		/// IsAlive succeeds and InitData shows the tabs again.
		/// </summary>
		private void OnTimerTick(Object sender, EventArgs eventArgs)
		{
			if (m_bInTimer)
				return;
			m_bInTimer = true;
			switch (m_state)
			{
				case State.Off:
				case State.InvalidState:
				case State.NotSupported:
				case State.Charging:
					{
						try
						{
							Config config = new Config(m_database);
                            m_device = this.CreateDevice(config);
							if (m_device == null)
							{
								if (m_buttonDisconnect.Visible)
									m_buttonDisconnect.Visible = false;
								throw new System.Exception(NO_DEVICE_FOUND);
							}
							m_device.LogMessage += new LogEvent(this.OnLogMessage);
							foreach (TabPageConfig page in m_tabPages)
							{
								// Pages get the device before Connect, so they hold it even if
								// connecting throws.
								page.Device = m_device;
							}
							m_device.Connect();

                            // Runs after Connect because it reads fuel texts from the device.
                            this.SaveFuelNames(config);

                            m_device.SetUseParticleMeasurement(UsesParticleMeasurement);
                            
                            // On refusal, Disconnect(true) stops the timer and disposes the
                            // device, so a refused device stays disconnected until the user clicks
                            // Connect.
                            if (IsConnectionAllowed())
							{
								m_state = State.Active;
								InitData();
							}
							else
							{
								m_buttonDisconnect.Visible = false;
								m_state = State.NotSupported;
								m_buttonConnect.Visible = true;
								Disconnect(true);
								ClearData();
							}
						}
                        catch (DeviceException de)
						{
							OnLogMessage(LogType.Error, 0, "caught DeviceException:" + Format.Exception(de));
							m_infoBox.Text = de.Message;
							// The exception text stays in the info box; PowerDown and Charging map
							// to their own states, and every other error maps to InvalidState.
							switch (de.DeviceError)
							{
								case DeviceError.PowerDown:
									m_state = Modul.Obbera330.State.PowerDown;
									ClearData();
									break;
								case DeviceError.RechargingBattery:
									m_state = Modul.Obbera330.State.Charging;
									ClearData();
									break;
								default:
									m_state = Modul.Obbera330.State.InvalidState;
									ClearData();
									break;
							}
						}
                        catch (Exception e)
						{
							OnLogMessage(LogType.Error, 0, "caught Exception:" + Format.Exception(e));
							m_state = State.Off;
							ClearData();
							// For a missing device the state stays Off and the info text is later
							// replaced by the not-connected text; other errors keep their message,
							// since the InvalidState display leaves the text alone.
							if (e.Message != NO_DEVICE_FOUND)
							{
								m_state = Modul.Obbera330.State.InvalidState;
								m_infoBox.Text = e.Message;
							}
						}
						break;
					}
				case State.PowerDown:
                    {
                        try
                        {
                            // Reached after the device reported power-down; a successful IsAlive
                            // restores the connected screen.
                            m_device.IsAlive();
                            m_state = State.Active;
                            InitData();
                        }
                        catch (DeviceException de)
                        {
                            if (de.DeviceError == DeviceError.PowerDown)
                            {
                                m_state = Modul.Obbera330.State.PowerDown;
                                ClearData();
                            }
                            else
                            {
                                m_state = State.Off;
                                // Any other device error drops the connection; the device object
                                // is kept, and the next tick creates a new one.
                                m_device.Disconnect();
                                ClearData();
                            }
                        }
                        break;
                    }
				case State.Active:
					try
					{
						//still connected;
						m_device.IsAlive();
                        m_state = State.Active;
					}
                    catch (DeviceException de)
					{
                        if (de.DeviceError == DeviceError.PowerDown)
                        {
                            m_state = Modul.Obbera330.State.PowerDown;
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
            // The timer interval for the next tick depends on the state chosen above.
            this.DisplayCurrentStateAndSetInterval();
			m_bInTimer = false;
		}

        /// <summary>
        /// Reads the same connection key that Activate and OnObbera330Changed use; derived modules
        /// can override it to supply another device.
        /// </summary>
        protected virtual Obbera330General CreateDevice(Config config)
        {
            Obbera330Connection connection = (Obbera330Connection)Convert.ToInt32(config.getValue("Obbera330.Connection", "0"));
            return FactoryObbera330.CreateInstance(this.m_programType, connection, config.LogCommunication, 0);
        }

        private void DisplayCurrentStateAndSetInterval()
        {
            switch (this.m_state)
            { 
                case State.Off:
                {
                    // Off, NotSupported and PowerDown poll every 5000 ms; Active and InvalidState
                    // poll every 1000 ms.
                    this.m_timer.Interval = 5000;
					m_infoBox.Text = Localize.GetText(m_rm, "State.NotConnected");
					break;
                }
                case State.InvalidState:
                {
					this.m_timer.Interval = 1000;
					break;
                }
                case State.NotSupported:
                {
					this.m_timer.Interval = 5000;
					m_infoBox.Text = Localize.GetText(m_rm, "State.NotSupported");
					break;
                }
                case State.PowerDown:
                {
					this.m_timer.Interval = 5000;
					m_infoBox.Text = Localize.GetText(m_rm, "State.PowerOff");
					break;
                }
                case State.Active:
                {
					this.m_timer.Interval = 1000;

					string name = this.m_device.Name;
					string serialNumber = string.Empty;
					try
					{
						// The last three characters of the device name are shown as the serial
						// number, for example "obbera 335" gives "335". A name shorter than three
						// characters, or a null name, throws and leaves the text empty.
						serialNumber = name.Substring((name.Length - 3));
					}
					catch (Exception)
					{
					}
					// "#" in the localized text marks where the serial number goes.
					m_infoBox.Text = Localize.GetText(m_rm, "State.Connected").Replace("#", serialNumber);
					break;
                }
            }
        }

        /// <summary>
        /// Names "obbera 335" and "obbera 340" are refused outside Thermo, and DeviceType330_2010
        /// is refused for every program type.
        /// </summary>
        protected virtual bool IsConnectionAllowed()
        {
            bool isAllowed = true;
            string sName = this.m_device.Name;
            if (sName == "obbera 335" || sName == "obbera 340")
            {
                if (this.m_programType != ProgramType.Thermo)
                    isAllowed = false;
            }
            if (this.m_device.DeviceType == DeviceType.DeviceType330_2010)
            {
                isAllowed = false;
            }
            return isAllowed;
        }

        private void SaveFuelNames(Config config)
        {
            // Only for these two device types, and only while no fuel list is stored yet.
            if ((this.m_device.DeviceType == DeviceType.DeviceType331) || (this.m_device.DeviceType == DeviceType.DeviceType330_2010))
            {
                string s = config.getValueLongMachine("Fuels.Obbera330_2010", string.Empty);
                if (s.Length == 0)
                {
                    string fuels = "";
                    foreach (string fuel in (this.m_device as ElnoRex.Obbera350_2010.Obbera330_2010).GetFuelTexts())
                    {
                        string help = fuel.Trim();
                        // Texts starting with "#" are skipped, as is any text already found
                        // anywhere in the list built so far, including inside a longer name.
                        // Example: " Oil ", "#x", "Gas" gives "Oil$Gas$", stored as "Oil$Gas".
                        if (!fuels.Contains(help) && !help.StartsWith("#"))
                        {
                            fuels = fuels + help + "$";
                        }
                    }
                    config.setValueLongMachine("Fuels.Obbera330_2010", fuels.TrimEnd('$'));
                }
            }
        }

		/// <summary>
		/// Switches to the connected layout; Apply starts disabled because nothing has been edited
		/// on the freshly loaded pages.
		/// </summary>
		private void InitData()
		{
			m_infoBox.Hide();
			m_radioIrDA.Hide();
			m_radioUSB.Hide();
			m_radioBluetooth.Hide();
			m_tabControl.Show();
			m_buttonApply.Show();
			m_buttonDisconnect.Visible = true;
			m_buttonConnect.Hide();
			m_modulPanel.Refresh();

			foreach (TabPageConfig page in m_tabPages)
			{
				page.Connected = true;
			}

			m_buttonApply.Enabled = false;
		}

		/// <summary>
		/// Switches to the disconnected layout; the Connect button's visibility is left to the
		/// caller.
		/// </summary>
		protected void ClearData()
		{
			m_infoBox.Show();
            m_radioUSB.Show();
            m_radioIrDA.Show();
            m_radioBluetooth.Show();
			m_tabControl.Hide();
			m_buttonApply.Hide();
			m_buttonApply.Enabled = false;
			m_buttonDisconnect.Hide();
			m_modulPanel.Refresh();

			foreach (TabPageConfig page in m_tabPages)
			{
				page.Connected = false;
			}
		}

		private void OnValuesChanged(object sender, EventArgs e)
		{
			m_buttonApply.Enabled = true;
		}

		private void OnObbera330Changed(object sender, EventArgs e)
		{
			// Fires for the button that lost its check as well as the one that gained it; only the
			// newly checked one continues, so the setting is written once.
			TRadioButton button = (TRadioButton)sender;
			if (button.Checked == false)
				return;

			int connection = 0;
			if (m_radioUSB.Checked)
				connection = (int)Obbera330Connection.USB;
			if (m_radioIrDA.Checked)
				connection = (int)Obbera330Connection.IrDA;
            if (m_radioBluetooth.Checked)
                connection = (int)Obbera330Connection.Bluetooth;
			Config config = new Config(m_database);
			config.setValue("Obbera330.Connection", connection.ToString());
			try
			{
                // The new choice is saved either way; with no device it takes effect the next time
                // CreateDevice runs.
                this.m_device.Connection = connection;
			}
			catch
			{
				//if no device is connected, just ignore this.
			}
		}

		private void OnApplyClicked(object sender, EventArgs e)
		{
			SaveDataToDevice();
		}

		private bool SaveDataToDevice()
		{
			bool ok = true;

			Cursor.Current = Cursors.WaitCursor;
			// Every page is applied even after a failure, and the last failing page ends up
			// selected.
			foreach (TabPageConfig tab in m_tabPages)
			{
				if (tab.Apply() == false)
				{
					m_tabControl.SelectedTab = tab;
					ok = false;
				}
			}
			Cursor.Current = Cursors.Default;

			// Apply is disabled only on full success; SaveDataToDevice returns false if any page
			// fails.
			if (ok)
			{
				Obbera.UI.Errors.Error.showInfo(m_rm, 21005);
				m_buttonApply.Enabled = false;
			}

			return ok;
		}

        /// <summary>
        /// Default false; it is passed to each device right after Connect.
        /// </summary>
        public virtual bool UsesParticleMeasurement { get { return false; } }
	}
}
