/*
 * Builds the tab page where the user picks how to connect to the measuring device, and writes that
 * choice to the configuration. Init reads the stored connection from the database to preselect a
 * radio button, and the Connected setter locks the buttons while a connection is active. Apply
 * turns the checked button back into a connection type. For the CAN types it first makes sure the
 * registry holds the matching hardware type under the local machine and the matching baud rate
 * under the current user. It then stores the connection and raises the user-connection event.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win.Misc;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using DalmeRex;

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
    /// <summary>
    /// This class creates the tab page and controls to select the connection.
    /// </summary>
    class TabPageConnection2010 : TabPageConfig2010
    {
        private System.Resources.ResourceManager	m_rm;
        private Database							m_database;
        private UltraGroupBox						m_groupType;
        private TRadioButton						m_radioBluetooth;
        private TRadioButton						m_radioUSB;
        private TRadioButton                        m_radioCANCaseXLSlow;
        private TRadioButton                        m_radioCANCaseXLFast;
        private TRadioButton                        m_radioCANVN1610Slow;
        private bool m_bStarting;

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="rm">resource manager</param>
        /// <param name="database">database</param>
        public TabPageConnection2010(ResourceManager rm, Database database) {
            // Stays true from construction until the end of Init, so it marks the period in which
            // the controls are still being built and preset.
            m_bStarting = true;
            m_rm = rm;
            m_database = database;

            Bitmap	image = (Bitmap)m_rm.GetObject("Tab.Connection.Image");
            // The colour of the top-left pixel becomes the transparent colour of the bitmap.
            image.MakeTransparent(image.GetPixel(0, 0));

            Text = Localize.GetText(m_rm, "Tab.Connection.Text");
        }

        /// <summary>
        /// Init the tab page
        /// </summary>
        public override void Init() {
			base.Init();

            InfoBox.Text = Localize.GetText(m_rm, "Info.Connection.Text");

			// This button ends the current connection through OnCancelConnectionClicked; it is
			// also added to Buttons as well as to the page.
			TButtonX	button = new TButtonX(m_rm, "CancelConnection");
            button.Click += new EventHandler(OnCancelConnectionClicked);
			TabPage.Controls.Add(button);
			Buttons.Add(button);

			// The stored connection is read here only to decide which radio button starts out
			// checked.
			Config				config = new Config(m_database);
            Obbera350Connection  connection = config.Connection350_2010;

            m_groupType = new UltraGroupBox();
            m_groupType.ViewStyle = GroupBoxViewStyle.Office2007;
			m_groupType.Text = Localize.GetText(m_rm, "Group.Type.Text");
			m_groupType.Left = 10;
			m_groupType.Top  = 10;
			TabPage.Controls.Add(m_groupType);

            m_radioUSB = new TRadioButton();
            m_radioUSB.Click += new EventHandler(OnRadioClicked);
            m_radioUSB.Text = Localize.GetText(m_rm, "Radio.USBInterface.Text");		// "USB"
            m_radioUSB.AutoSize = true;
            m_radioUSB.Left = 10;
			// The first button's offset follows the UI scale, e.g. a ScaleFactor of 1.5 gives 30
			// pixels; the buttons below are placed at the previous button's Bottom plus 6.
			m_radioUSB.Top  = (int)(UIDefaults.ScaleFactor * 20);
			m_groupType.Controls.Add(m_radioUSB);
			
			m_radioBluetooth = new TRadioButton();
           m_radioBluetooth.Click += new EventHandler(OnRadioClicked);
            m_radioBluetooth.Text = Localize.GetText(m_rm, "Radio.Bluetooth.Text");		// "Bluetooth"
			m_radioBluetooth.AutoSize = true;
            m_radioBluetooth.Left = 10;
            m_radioBluetooth.Top = m_radioUSB.Bottom + 6;
			
            m_radioCANCaseXLSlow = new TRadioButton();
            m_radioCANCaseXLSlow.Click += new EventHandler(OnRadioClicked);
            m_radioCANCaseXLSlow.Text = Localize.GetText(m_rm, "Radio.USB.Text");		
            m_radioCANCaseXLSlow.AutoSize = true;
            m_radioCANCaseXLSlow.Left = 10;
            m_radioCANCaseXLSlow.Top = m_radioBluetooth.Bottom + 6;
            m_groupType.Controls.Add(m_radioCANCaseXLSlow);

            int bObtop = m_radioBluetooth.Top;
            int uSBTop = m_radioUSB.Top;

            m_groupType.Controls.Add(m_radioBluetooth);

            m_radioCANCaseXLFast = new TRadioButton();
            m_radioCANCaseXLFast.Click += new EventHandler(OnRadioClicked);
            m_radioCANCaseXLFast.Text = Localize.GetText(m_rm, "Radio.CANFast.Text");
            m_radioCANCaseXLFast.AutoSize = true;
            m_radioCANCaseXLFast.Left = 10;
            m_radioCANCaseXLFast.Top = m_radioCANCaseXLSlow.Bottom + 6;

            m_radioCANVN1610Slow = new TRadioButton();
            m_radioCANVN1610Slow.Click += new EventHandler(OnRadioClicked);
            m_radioCANVN1610Slow.Text = Localize.GetText(m_rm, "Radio.VN1610.Text");
            m_radioCANVN1610Slow.AutoSize = true;
            m_radioCANVN1610Slow.Left = 10;
            m_radioCANVN1610Slow.Top = m_radioCANCaseXLSlow.Bottom + 6;
            m_groupType.Controls.Add(m_radioCANVN1610Slow);


            switch (connection.Type)
            {
                case Obbera350ConnectionType.Bluetooth :
                    m_radioBluetooth.Checked = true;
                    break;
                // The default label shares the USB case, so any stored type without its own case
                // preselects USB.
                default :
                case Obbera350ConnectionType.USB :
                    m_radioUSB.Checked = true;
                    break;
                case Obbera350ConnectionType.CANCaseXLSlow :
                    m_radioCANCaseXLSlow.Checked = true;
                    break;
                case Obbera350ConnectionType.CANCaseXLFast :
                    m_radioCANCaseXLFast.Checked = true;
                    break;
                // Both VN1610 and 2G VN1640 map to the same radio button; Apply uses the stored
                // type to tell them apart again.
                case Obbera350ConnectionType.CANVN1610 :
                case Obbera350ConnectionType.CAN2GVN1640 :
                    m_radioCANVN1610Slow.Checked = true;
                    break;
            }
            
            TabPage.Resize += new EventHandler(OnResizePage);
            // Calling the handler once directly sizes the group box for the page's current size,
            // not only after later resizes.
            OnResizePage(this, EventArgs.Empty);

            m_bStarting = false;
        }

        /// <summary>
        /// Resize the tab page and adjust the controls
        /// </summary>
        private void OnResizePage(object sender, EventArgs e) {
            Resize();

            m_groupType.Width = WidthUserArea;
            // The group box stretches down to the bottom of the user area, e.g. BottomUserArea 400
            // and Top 10 give a height of 390.
            m_groupType.Height = BottomUserArea - m_groupType.Top;
		}

        /// <summary>
        /// Accessing the connection status
        /// </summary>
        public override bool Connected {
            set {
				// While connected, no radio button can be changed, so the choice Apply would read
				// matches the active connection.
				if (value == true) {
                    m_radioUSB.Enabled = false;
					m_radioBluetooth.Enabled = false;
                    m_radioCANCaseXLSlow.Enabled = false;
                    m_radioCANCaseXLFast.Enabled = false;
                    m_radioCANVN1610Slow.Enabled = false;
                }
				else {
					// On disconnect the tab is selected and shown again, so the user lands on the
					// connection choice.
					Selected = true;
                    m_radioUSB.Enabled = true;
                    m_radioBluetooth.Enabled = true;
                    m_radioCANCaseXLSlow.Enabled = true;
                    m_radioCANCaseXLFast.Enabled = true;
                    m_radioCANVN1610Slow.Enabled = true;
                    Visible = true;
				}

				base.Connected = value;
			}
		}

		/// <summary>
		/// Click handler shared by all radio buttons
		/// </summary>
		private void OnRadioClicked(object sender, EventArgs e) {
		}

        private void OnCancelConnectionClicked(object sender, EventArgs e) {
            OnUserDisconnection();
        }

		/// <summary>
		/// Apply all settings in the dialog
		/// </summary>
		/// <returns>apply status</returns>
		override public ApplyStatus Apply()	{
			// With an active connection nothing is read or written and OK is returned.
			if (Connected == true)
				return ApplyStatus.OK;

			Obbera350Connection    connection;
            connection = new Obbera350Connection();
            // USB is the fallback type if no radio button is checked.
            connection.Type = Obbera350ConnectionType.USB;   
			
			if (m_radioBluetooth.Checked == true)
                connection.Type = Obbera350ConnectionType.Bluetooth;
			if (m_radioUSB.Checked == true)
                connection.Type = Obbera350ConnectionType.USB;
            if (m_radioCANCaseXLSlow.Checked == true)
                connection.Type = Obbera350ConnectionType.CANCaseXLSlow;
            if (m_radioCANCaseXLFast.Checked == true)
                connection.Type = Obbera350ConnectionType.CANCaseXLFast;
            if (m_radioCANVN1610Slow.Checked == true)
                connection.Type = (new Config(m_database).Connection350_2010.Type == Obbera350ConnectionType.CAN2GVN1640) ? Obbera350ConnectionType.CAN2GVN1640 : Obbera350ConnectionType.CANVN1610;
            connection.Port = 0;

            if (connection.Type == Obbera350ConnectionType.CANCaseXLSlow ||
                connection.Type == Obbera350ConnectionType.CANCaseXLFast ||
                connection.Type == Obbera350ConnectionType.CANVN1610     ||
                connection.Type == Obbera350ConnectionType.CAN2GVN1640) {

                // The same subkey path is used under both HKEY_LOCAL_MACHINE for the hardware type
                // and HKEY_CURRENT_USER for the baud rate.
                string subKey = @"SOFTWARE\Obbera\comsoft\tccan";

                OSInfo oSInfo = new OSInfo();
                bool is64bit = oSInfo.Is64Bit();

                int hwTypeIst = -1;
                // 21 is the hardware type written unless one of the checks below sets 12 or 55; a
                // VN1610 therefore gets 55.
                int hwTypeSoll = 21;

                if (connection.Type == Obbera350ConnectionType.CANCaseXL) {
                    hwTypeSoll = 12;
                }
                if (connection.Type == Obbera350ConnectionType.CANVN1610) {
                    hwTypeSoll = 55;
                }

                try {
                    RegistryKey localKey = Registry.LocalMachine;
                    RegistryKey subkey = localKey.OpenSubKey(subKey, false);
                    // A missing key leaves subkey null, and a non-integer value fails the cast;
                    // either exception is swallowed and hwTypeIst stays -1, so the value is then
                    // written.
                    hwTypeIst = (int)subkey.GetValue("HwType");
                }
                catch {
                }

                // The value is written only when it differs, so no write access to the local
                // machine hive is needed when it already matches.
                if (hwTypeIst != hwTypeSoll) {
                    try {
                        RegistryKey localKey = Registry.LocalMachine;
                        RegistryKey subKey64 = localKey.OpenSubKey(subKey, true);
                        if (subKey64 == null) {
                            // CreateSubKey creates the missing path, and the key is then reopened
                            // with write access before the value is set.
                            localKey.CreateSubKey(subKey);
                            subKey64 = localKey.OpenSubKey(subKey, true);
                        }
                        subKey64.SetValue("HwType", hwTypeSoll);
                    }
                    catch (Exception ex) {
                        TMessageBox.Show(ex.Message);
                        // Writing under the local machine hive can fail without administrator
                        // rights; the user sees the exception text and the connection is not
                        // stored.
                        return ApplyStatus.AdminRequired;
                    }
                }

                int baudrateIst = -1;
                int baudrateSoll = 50000;
                // The fast CAN case and the 2G VN1640 use 500000; all other CAN types use 50000.
                if (connection.Type == Obbera350ConnectionType.CANCaseXLFast ||
                    connection.Type == Obbera350ConnectionType.CAN2GVN1640) {
                    baudrateSoll = 500000;
                }

                try {
                    RegistryKey currentUserKey = Registry.CurrentUser;
                    RegistryKey subkey = currentUserKey.OpenSubKey(subKey, false);
                    // As with the hardware type, a missing key or a non-integer value leaves
                    // baudrateIst at -1, so the baud rate gets written.
                    baudrateIst = (int)subkey.GetValue("Baudrate");
                }
                catch {
                }

                if (baudrateIst != baudrateSoll) {
                    try {
                        RegistryKey currentUserKey = Registry.CurrentUser;
                        RegistryKey subKeyUser = currentUserKey.OpenSubKey(subKey, true);
                        if (subKeyUser == null) {
                            currentUserKey.CreateSubKey(subKey);
                            subKeyUser = currentUserKey.OpenSubKey(subKey, true);
                        }
                        subKeyUser.SetValue("Baudrate", baudrateSoll);
                    }
                    catch {
                        // Unlike the hardware-type write, this failure shows no message before
                        // returning.
                        return ApplyStatus.AdminRequired;
                    }
                }
            }

            Config  config = new Config(m_database);     
            // The connection is saved only after the registry steps have succeeded, because every
            // registry failure returns before this point.
            config.Connection350_2010 = connection;
			IsDirty = false;

			OnUserConnection();
			// NewConnection tells the caller that a connection was started, in contrast to the OK
			// returned while already connected.
			return ApplyStatus.NewConnection;
		}
    }
}
