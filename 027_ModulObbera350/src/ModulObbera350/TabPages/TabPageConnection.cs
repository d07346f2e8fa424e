/*
 * Lets the user choose how the PC connects to the device: the interface type and, for serial
 * links, a COM port. The choice is stored in the database configuration. Init reads the stored
 * connection, builds the type radio buttons and one COM radio button for each of ports 1 to 64
 * that has a friendly name, checks the stored values and sizes both group boxes to fit. After
 * Init, each radio click marks the page dirty and calls Apply at once. Apply rebuilds the
 * connection from the checked buttons, writes a hardware type to the local machine registry for
 * some interface types, and saves the connection. The Connected setter locks the choices and hides
 * the page while connected.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win.Misc;

using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using System.Resources;
using ElnoRex.Obbera350;
using DalmeRex;

namespace Obbera.Modul.Obbera350.TabPages
{
    class TabPageConnection : TabPageConfig
    {
        // resourcemanager
        private System.Resources.ResourceManager m_rm;
        // database
        private DalmeRex.Database m_database;

        // Connection type
        private UltraGroupBox m_groupType;
        private UltraGroupBox m_groupPort;
        /// <summary>
        /// Always holds 64 buttons, one per port, with index i standing for COM i+1. Only the ports
        /// that have a friendly name are added to the group and wired to clicks.
        /// </summary>
        private Obbera.UI.Controls.TRadioButton[] m_radioCOM;

        private Obbera.UI.Controls.TRadioButton m_radioRS232;
        private Obbera.UI.Controls.TRadioButton m_radioBluetooth;
        private Obbera.UI.Controls.TRadioButton m_radioUSB;
        private Obbera.UI.Controls.TRadioButton m_radioPCMCIA;
        private Obbera.UI.Controls.TRadioButton m_radioCANCaseXL;
        private Obbera.UI.Controls.TRadioButton m_radioVN1610;
        
        // bDirty
        bool m_bDirty;
        // Bit während der Initialisiserung 
        private bool m_bStarting;

        public TabPageConnection(System.Resources.ResourceManager rm, DalmeRex.Database database)
        {
            // Stays true until the end of Init, so OnRadioClicked ignores the clicks raised while
            // Init checks the stored values.
            m_bStarting = true;
            // resourcemanager
            m_rm = rm;
            // database
            m_database = database;
            m_bDirty = false;
            this.Text = SydaTia.Localize.GetText(m_rm, "Tab.Connection.Text");
        }

        public override void Init()
        {
            // it is important to call init
            // since this is called also the OnResize event is called soit is imortand that this routine,
            // has no graphical element or only graphic elements who are created in this routine

            // get connection the restored connection
            DalmeRex.Config config = new DalmeRex.Config(m_database);
            DalmeRex.Obbera350Connection connection = config.Connection350;


            // These are starting sizes. The height grows to fit the lowest button, and the port
            // group's width is later replaced by the measured text width.
            int nMinWidth = 280;
            int nMinHeight = 200;


            this.TabPage.AutoScroll = true;


            m_groupType = new UltraGroupBox();
            m_groupType.ViewStyle =  Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            m_groupType.Text = SydaTia.Localize.GetText(m_rm, "Group.Type.Text");
            m_groupType.Left = 10;
            m_groupType.Top = 10;
            m_groupType.Width = nMinWidth;
            TabPage.Controls.Add(m_groupType);

            m_radioRS232 = new TRadioButton();
            m_radioRS232.Click += new System.EventHandler(this.OnRadioClicked);
            m_radioRS232.Text = SydaTia.Localize.GetText(m_rm, "Radio.RS232.Text");
            m_radioRS232.Width = 200;
            m_radioRS232.Left = 10;
            m_radioRS232.Top = 25;
            m_groupType.Controls.Add(m_radioRS232);

            
            m_radioBluetooth = new TRadioButton();
            m_radioBluetooth.Click += new System.EventHandler(this.OnRadioClicked);
            m_radioBluetooth.Text = SydaTia.Localize.GetText(m_rm, "Radio.Bluetooth.Text");
            m_radioBluetooth.Width = 200;
            m_radioBluetooth.Left = 10;
            m_radioBluetooth.Height = 40;
            // Bluetooth gets a fixed height of 40 and sits 6 pixels below the RS232 button. The
            // other type buttons follow with the same 6-pixel gap.
            m_radioBluetooth.Top = m_radioRS232.Bottom + 6;
            m_groupType.Controls.Add(m_radioBluetooth);
            // Sets the vertical step between COM buttons: RS232's height plus 6. For example, an
            // RS232 button 24 high gives a step of 30.
            int deltaTop = m_radioBluetooth.Top - m_radioRS232.Top;

            m_radioUSB = new TRadioButton();
            m_radioUSB.Click += new System.EventHandler(this.OnRadioClicked);
            m_radioUSB.Text = SydaTia.Localize.GetText(m_rm, "Radio.USBInterface.Text");
            m_radioUSB.AutoSize = true;
            m_radioUSB.Left = 10;
            m_radioUSB.Top = m_radioBluetooth.Bottom + 6;
            m_groupType.Controls.Add(m_radioUSB);


            m_radioPCMCIA = new TRadioButton();
            m_radioPCMCIA.Click += new System.EventHandler(this.OnRadioClicked);
            m_radioPCMCIA.Text = SydaTia.Localize.GetText(m_rm, "Radio.PCMCIA.Text");
            m_radioPCMCIA.AutoSize = true;
            m_radioPCMCIA.Left = 10;
            m_radioPCMCIA.Top = m_radioUSB.Bottom + 6;
            m_groupType.Controls.Add(m_radioPCMCIA);


            m_radioCANCaseXL = new TRadioButton();
            m_radioCANCaseXL.Click += new System.EventHandler(this.OnRadioClicked);
            m_radioCANCaseXL.Text = SydaTia.Localize.GetText(m_rm, "Radio.USB.Text");
            m_radioCANCaseXL.AutoSize = true;
            m_radioCANCaseXL.Left = 10;
            m_radioCANCaseXL.Top = m_radioPCMCIA.Bottom + 6;
            m_groupType.Controls.Add(m_radioCANCaseXL);

            m_radioVN1610 = new TRadioButton();
            m_radioVN1610.Click += new System.EventHandler(this.OnRadioClicked);
            m_radioVN1610.Text = SydaTia.Localize.GetText(m_rm, "Radio.VN1610.Text");
            m_radioVN1610.AutoSize = true;
            m_radioVN1610.Left = 10;
            m_radioVN1610.Top = m_radioCANCaseXL.Bottom + 6;
            m_groupType.Controls.Add(m_radioVN1610);

            // Grows the height so that the last type button fits with a 10-pixel margin below it.
            if (nMinHeight < m_radioVN1610.Bottom + 10)
                nMinHeight = m_radioVN1610.Bottom + 10;


            m_groupPort = new UltraGroupBox();
            m_groupPort.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            m_groupPort.Text = SydaTia.Localize.GetText(m_rm, "Group.Port.Text");
            m_groupPort.Left = m_groupType.Right + 15;
            m_groupPort.Top = 10;
            m_groupPort.Width = nMinWidth;
            TabPage.Controls.Add(m_groupPort);

            // COM Radiobuttons
            m_radioCOM = new TRadioButton[64];
            // Counts only the ports that are shown, so those buttons stack without gaps. If only
            // COM1 and COM5 have friendly names, COM5 gets a top of 25 + 1 * deltaTop.
            int nShownCount = 0;
            SydaTia.Communication.SerialDeviceInfo info = new SydaTia.Communication.SerialDeviceInfo();
            int nMaxLength = 0;

            // DEVICE_COUNT listeintrÃ¤ge
            for (int i = 0; i < m_radioCOM.Length; i++)
            {
                int nPort = i+1;
                m_radioCOM[i] = new TRadioButton();
                m_radioCOM[i].AutoSize = true;
                m_radioCOM[i].Text = "COM " + nPort;
                m_radioCOM[i].Left = 10;
                // Top is set before it is known whether the port is shown, using the count of
                // ports shown so far.
                m_radioCOM[i].Top = 25 + nShownCount * deltaTop;

                using (Graphics g = m_groupPort.CreateGraphics())
                {
                    // Asks for the friendly name of port i+1. A port whose name is empty is
                    // neither added to the group nor wired, but it stays in the array.
                    string friendlyName = info.GetFriendlyName(i + 1);
                    if (friendlyName.Length > 0)
                    {
                        // Friendly name
                        m_radioCOM[i].Text = "COM " + nPort + " [" + friendlyName + "]";
                        // Measures the full caption in the group's font so that the group can be
                        // made as wide as its longest entry.
                        int nTextLength = (int)g.MeasureString(m_radioCOM[i].Text, m_groupPort.Font).Width;
                        nMaxLength = System.Math.Max(nMaxLength, nTextLength);
                        m_radioCOM[i].Click += new System.EventHandler(this.OnRadioClicked);
                        m_groupPort.Controls.Add(m_radioCOM[i]);
                        // Checks the stored port only if it is among the shown ports. Otherwise no
                        // COM button starts checked.
                        if (i + 1 == connection.Port)
                        {
                            ((TRadioButton)m_radioCOM[i]).Checked = true;
                        }
                        // check min height dependent upon count of com ports
                        if (nMinHeight < m_radioCOM[i].Bottom + 10)
                        {
                            nMinHeight = m_radioCOM[i].Bottom + 10;
                        }
                        nShownCount++;
                    }
                }


                
            }

            // Fill Controls with the correct values
            m_groupType.Height = nMinHeight;
            m_groupPort.Height = nMinHeight;
            // The width becomes the widest caption plus a scaled 30, and replaces nMinWidth. If no
            // port is shown, nMaxLength is 0 and the width is only the scaled 30.
            m_groupPort.Width = nMaxLength + UIDefaults.Scale(30);

            // Both variants of the same adapter map to one button. A type not listed here leaves
            // every type button unchecked.
            switch (connection.Type)
            {
                case Obbera350ConnectionType.RS232:
                    ((TRadioButton)m_radioRS232).Checked = true;
                    break;
                case Obbera350ConnectionType.Bluetooth:
                    ((TRadioButton)m_radioBluetooth).Checked = true;
                    break;
                case Obbera350ConnectionType.USB:
                    ((TRadioButton)m_radioUSB).Checked = true;
                    break;
                case Obbera350ConnectionType.PCMCIA:
                    ((TRadioButton)m_radioPCMCIA).Checked = true;
                    break;
                case Obbera350ConnectionType.USBCANcaseXL:
                case Obbera350ConnectionType.PCMCIACANcaseXL:
                    ((TRadioButton)m_radioCANCaseXL).Checked = true;
                    break;
                case Obbera350ConnectionType.USBVN1610:
                case Obbera350ConnectionType.PCMCIAVN1610:
                    ((TRadioButton)m_radioVN1610).Checked = true;
                    break;
            }
            // Set the enabled state of the controls
            SetEnabledState();

            TabPage.Resize += new System.EventHandler(this.OnResizePage);

            // Called once directly so that the layout step runs at start. Its body is empty.
            OnResizePage(this, System.EventArgs.Empty);

            // Cleared last, so that the Checked changes above do not reach Apply.
            m_bStarting = false;
        }


        private void OnResizePage(object sender, System.EventArgs e)
        {
        }

        public override bool Connected
        {
            set
            {
                // While connected, every COM button and four of the type buttons are disabled. The
                // RS232 and Bluetooth buttons are not touched here.
                if (value)
                {
                    // connected than disable comonents
                    for (int i = 0; i < m_radioCOM.Length; i++)
                    {
                        m_radioCOM[i].Enabled = false;
                    }
                    m_radioUSB.Enabled = false;
                    m_radioPCMCIA.Enabled = false;
                    m_radioVN1610.Enabled = false;
                    m_radioCANCaseXL.Enabled = false;
                    // Hide this tab
                    this.Visible = false;
                }
                else
                {
                    // Set the enabled state of the controls
                    SetEnabledState();
                    //select and show tab
                    this.Selected = true;
                    // enable all settings
                    m_radioUSB.Enabled = true;
                    // The else branch first calls SetEnabledState, which re-enables the COM
                    // buttons only when RS232 is checked. It then selects the page and enables
                    // four type buttons.
                    m_radioPCMCIA.Enabled = true;
                    m_radioVN1610.Enabled = true;
                    m_radioCANCaseXL.Enabled = true;
                    // Show this tab
                    this.Visible = true;
                }
            }
        }

        /// <summary>
        /// COM ports can be chosen only for an RS232 connection. Every other checked type, or no
        /// checked type, disables all 64 COM buttons.
        /// </summary>
        private void SetEnabledState()
        {
            if (m_radioRS232.Checked)
            {
                for (int i = 0; i < m_radioCOM.Length; i++)
                {
                    m_radioCOM[i].Enabled = true;
                }
            }
            else if (m_radioBluetooth.Checked)
            { 
                 for (int i = 0; i < m_radioCOM.Length; i++)
                 {
                    m_radioCOM[i].Enabled = false;
                 }
            }
            else
            {
                for (int i = 0; i < m_radioCOM.Length; i++)
                {
                    m_radioCOM[i].Enabled = false;
                }
            }
        }

        private void OnRadioClicked(object sender, System.EventArgs e)
        {
            // Skips the clicks raised by Init's checks. Otherwise each user click saves
            // immediately through Apply.
            if (m_bStarting)
            {
                return;
            }
            // Änderungen erkannt
            m_bDirty = true;
            // Set the enabled state of the controls
            SetEnabledState();
            // Apple instant changes
            Apply();
        }


        public override bool Apply()
        {
            // Returns true without writing anything when nothing has changed since the last save.
            if (m_bDirty == false)
            {
                return true;
            }

            // neue Verbindung aufbauen
            DalmeRex.Obbera350Connection connection;

         
            // Defaults to RS232. The ifs below run in order, so the last checked button among them
            // sets the type.
            connection.Type = Obbera350ConnectionType.RS232;
            if ((m_radioRS232).Checked)
            {
                connection.Type = Obbera350ConnectionType.RS232;
            }
            if ((m_radioBluetooth).Checked)
            {
                connection.Type = Obbera350ConnectionType.Bluetooth;
            }
            if ((m_radioUSB).Checked)
            {
                connection.Type = Obbera350ConnectionType.USB;
            }
            if ((m_radioPCMCIA).Checked)
            {
                connection.Type = Obbera350ConnectionType.PCMCIA;
            }
            if ((m_radioCANCaseXL).Checked)
            {
                // The CANcaseXL button always saves the USB variant, and the VN1610 button below
                // always saves the PCMCIA variant.
                connection.Type = Obbera350ConnectionType.USBCANcaseXL;
            }
            if ((m_radioVN1610).Checked)
            {
                connection.Type = Obbera350ConnectionType.PCMCIAVN1610;
            }


            // The port stays 0 when no COM button is checked. If several were checked, the highest
            // index would win.
            connection.Port = 0;
            // COM Verbindung 
            for (int i = 0; i < m_radioCOM.Length; i++)
            {
                if ((m_radioCOM[i]).Checked)
                {
                    connection.Port = i + 1;
                }
            }
            // The address is always saved as 1.
            connection.Address = 0x01;


            // Änderung des HWType
            // Hw-Id schreiben für CANcase
            if (connection.Type == Obbera350ConnectionType.PCMCIA
                || connection.Type == Obbera350ConnectionType.USBCANcaseXL
                || connection.Type == Obbera350ConnectionType.USBVN1610
                || connection.Type == Obbera350ConnectionType.PCMCIAVN1610)
            {
                // The path is opened under HKEY_LOCAL_MACHINE and holds the HwType value for the
                // listed interface types.
                string szPath = "SOFTWARE\\Obbera\\comsoft\\tccan";
                // Stays -1 when the read fails, so the value is then always written.
                int hwType = -1;
                // Starts with the value for the USB CANcaseXL type. PCMCIA changes it to 0x0c, and
                // either VN1610 type changes it to 0x37. So USBCANcaseXL writes 0x15.
                int oldHwType = 0x15;
                // PCMCIA
                if (connection.Type == Obbera350ConnectionType.PCMCIA)
                    oldHwType = 0x0c;
                // Vector USB/PCMCIA
                if (connection.Type == Obbera350ConnectionType.USBVN1610 || connection.Type == Obbera350ConnectionType.PCMCIAVN1610)
                    oldHwType = 0x37;

                try
                {
                    Microsoft.Win32.RegistryKey keyLocalMachine = Microsoft.Win32.Registry.LocalMachine;
                    Microsoft.Win32.RegistryKey keyObberaCom = keyLocalMachine.OpenSubKey(szPath, false);
                    // A missing key or value makes this line throw. The catch below swallows the
                    // exception, and hwType stays -1.
                    hwType = (int)keyObberaCom.GetValue("HwType");
                }
                catch
                {
                }

                // nur bei Ã„nderung
                if (hwType != oldHwType)
                {

                    // Writing needs write access to the local machine key. Any failure shows error
                    // 22022 and returns false before the database save, so m_bDirty stays true.
                    try
                    {
                        Microsoft.Win32.RegistryKey keyLocalMachine = Microsoft.Win32.Registry.LocalMachine;
                        Microsoft.Win32.RegistryKey keyObberaCom = keyLocalMachine.OpenSubKey(szPath, true);
                        if (keyObberaCom == null)
                        {
                            // anlegen
                            keyLocalMachine.CreateSubKey(szPath);
                            // CreateSubKey's result is not used, so the key is opened again for
                            // writing.
                            keyObberaCom = keyLocalMachine.OpenSubKey(szPath, true);
                        }
                        keyObberaCom.SetValue("HwType", oldHwType);
                    }
                    catch
                    {
                        // Fehler
                        Error.showError(m_rm, 22022);
                        return false;
                    }
                }
            }

            // Datenbank schreiben
            DalmeRex.Config config = new DalmeRex.Config(m_database);
            // Saves the connection only after the registry step has succeeded or been skipped.
            // m_bDirty is then cleared.
            config.Connection350 = connection;

            // nicht mehr dirty
            m_bDirty = false;

            return true;
        }


    }
}
