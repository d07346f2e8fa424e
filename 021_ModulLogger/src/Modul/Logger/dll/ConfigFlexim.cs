/*
 * Lets the logger module pick the serial port used by the Flexim instrument and test a connection
 * on it. Activate builds a group box with one radio button per possible COM port, shows only ports
 * that report a friendly name, preselects a port and subscribes to panel resizing. OnResize
 * arranges the visible buttons in columns, a click writes the chosen 1-based port into the
 * database-backed Config, and the test button connects and disconnects a Flexim device on the
 * stored port. Activate must run first, since the handlers use the fields it sets, and Deactivate
 * unsubscribes and disposes the controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;

using SydaTia;
using SydaTia.Communication;
using DalmeRex;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Flexim;	// -> InstrumentFlexim
using Obbera.UI.Errors;
using System.Resources;


namespace Obbera.Modul.Logger
{
    public class ConfigFlexim : Obbera.Modul.Interface
    {
        private ResourceManager m_rm;
        private Database m_database;
        private Panel m_modulPanel;
        private UltraGroupBox m_groupSerial;
        private TRadioButton[] m_radioCOM;
        private TInfoBox m_infoConnection;
        private TButtonX m_buttonTest;

        /// <summary>
        /// Widest radio button width plus 15 pixels of padding; OnResize uses it as the distance
        /// between columns.
        /// </summary>
        private int m_iWidthRadio;

        /// <summary>
        /// Number of ports scanned; array index i stands for COM port i + 1.
        /// </summary>
        private static int m_uMaxSerialPorts = 64;

        public ConfigFlexim()
        {
            m_rm = new ResourceManager("Obbera.Modul.Logger.ModulLogger", GetType().Assembly);
        }

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // The page is offered only for this program type and only when the configuration
            // reports a logger.
            if ((programType == ProgramType.ObberaRage) && (config.IsLogger))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryInstrument");
        }

        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameFleximConfigure");
        }

        public override int GetIndex()
        {
            return 3235;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("Flexim32");
        }

        public override int Activate(Panel panel, Database database)
        {
            m_database = database;

            Config config = new Config(m_database);
            int i;

            panel.SuspendLayout();

            m_modulPanel = panel;

            OnModulHeader(Localize.GetText(m_rm, "HeaderFluximConfigure"));

            m_groupSerial = new UltraGroupBox();
            m_groupSerial.Text = Localize.GetText(m_rm, "Tab.Serial.Text");
            m_groupSerial.ViewStyle = GroupBoxViewStyle.WindowsVista;
            m_groupSerial.Hide();
            m_modulPanel.Controls.Add(m_groupSerial);

            SerialDeviceInfo deviceInfo = new SerialDeviceInfo();

            // All buttons are created, but only ports with a friendly name get text, a click
            // handler and a place in the group; OnResize tells them apart by empty text.
            m_radioCOM = new TRadioButton[m_uMaxSerialPorts];

            int idx = 0;
            m_iWidthRadio = 0;
            int idxSelect = -1;
            for (i = 0; i < m_radioCOM.Length; i++)
            {
                int w = i + 1;

                m_radioCOM[i] = new TRadioButton();
                m_radioCOM[i].AutoSize = true;

                String sFriendlyName = deviceInfo.GetFriendlyName(i + 1);
                if (sFriendlyName.Length > 0)
                {
                    m_radioCOM[i].Text = "COM " + w + " [" + sFriendlyName + "]";
                    m_radioCOM[i].Click += new EventHandler(OnRadioCOMClicked);
                    m_groupSerial.Controls.Add(m_radioCOM[i]);
                    idx++;
                }
                else
                {
                    m_radioCOM[i].Text = "";
                }

                // A port whose friendly name starts with this adapter prefix overrides the stored
                // setting and is written back to Config; if several match, the last one wins
                // because the loop keeps going.
                if (sFriendlyName.StartsWith("USB-Interface obbera 175/177"))
                {
                    idxSelect = i;
                }

                // The maximum is taken over every button, including those left out of the group.
                if (m_iWidthRadio < m_radioCOM[i].Width)
                {
                    m_iWidthRadio = m_radioCOM[i].Width;
                }
            }

            m_iWidthRadio += 15;

            if (idxSelect >= 0)
            {
                config.SerialPortFlexim = idxSelect + 1;
                m_radioCOM[idxSelect].Checked = true;
            }
            else
            {
                // Otherwise the stored 1-based port is reused, and checked only if that port was
                // found, e.g. a stored 3 checks m_radioCOM[2].
                if (m_radioCOM[config.SerialPortFlexim - 1].Text.Length > 0)
                {
                    m_radioCOM[config.SerialPortFlexim - 1].Checked = true;
                }
            }

            m_infoConnection = new TInfoBox();
            m_infoConnection.Text = Localize.GetText(m_rm, "Info.USBConnection.Text");
            m_infoConnection.Left = 10;
            m_infoConnection.Height = 80;
            m_infoConnection.Hide();
            m_groupSerial.Controls.Add(m_infoConnection);

            m_buttonTest = new TButtonX(m_rm, "TestConnection");
            m_buttonTest.Click += new EventHandler(OnButtonTestClicked);
            m_groupSerial.Controls.Add(m_buttonTest);

            // Runs the layout once directly, before the resize subscription, so the controls are
            // placed on first display.
            OnResize(this, null);

            m_modulPanel.Resize += new EventHandler(OnResize);

            panel.ResumeLayout();

            m_groupSerial.Show();

            return 0;
        }

        public override bool Deactivate()
        {
            // Removes the handler so later resizes of the shared panel no longer reach this page.
            m_modulPanel.Resize -= new EventHandler(OnResize);

            m_groupSerial.Dispose();
            m_modulPanel.Controls.Clear();

            m_buttonTest.Dispose();
            m_buttonTest = null;

            m_groupSerial = null;

            return true;
        }

        private void OnResize(object sender, EventArgs e)
        {
            int idx;
            int y;
            int i;

            if (m_groupSerial != null)
            {
                m_groupSerial.Left = 5;
                m_groupSerial.Top = 10;
                m_groupSerial.Width = m_modulPanel.Width - 16;
                m_groupSerial.Height = m_modulPanel.Height - 25;

                idx = 0;
                y = 30;
                // Buttons go down a column in 30-pixel steps from y = 30; for a group height of
                // 400 the limit is 240, so positions 30 to 240 hold eight buttons before the next
                // column starts at 10 + m_iWidthRadio.
                for (i = 0; i < m_radioCOM.Length; i++)
                {
                    if (m_radioCOM[i].Text.Length > 0)
                    {
                        m_radioCOM[i].Left = 10 + (idx * m_iWidthRadio);
                        m_radioCOM[i].Top = y;
                        y += 30;

                        if (y > m_groupSerial.Height - 160)
                        {
                            y = 30;
                            idx++;
                        }
                    }
                }

            }
            // The test button sits 40 pixels above the group's bottom edge and the info box 100
            // pixels above the button.
            m_buttonTest.Location = new Point(10, m_groupSerial.Height - 40);
            m_infoConnection.Width = m_groupSerial.Width - 20;
            m_infoConnection.Top = m_buttonTest.Top - 100;


        }

        private void OnRadioCOMClicked(object sender, EventArgs e)
        {
            // A fresh Config is built on each click, and assigning the port stores it at once
            // without a separate save step.
            Config config = new Config(m_database);

            for (int i = 0; i < m_radioCOM.Length; i++)
            {
                // The clicked button is found by comparing against each array entry, and its index
                // plus one gives the COM number.
                if (m_radioCOM[i].Equals(sender))
                {
                    config.SerialPortFlexim = i + 1;
                    return;
                }
            }
        }

        private void OnButtonTestClicked(object sender, EventArgs e)
        {
            Config config = new Config(m_database);

			try
            {
                // The using block disposes the device even when Connect throws.
                using (Device conn = new Flexim(config.SerialPortFlexim))
                {
                    conn.LogMessage += new SydaTia.Log.LogEvent(this.OnLogMessage);
                    conn.Connect();
                    conn.Disconnect();
                    Error.showInfo(m_rm, 20008);
                }
            }
			catch (DeviceException ex)
			{
                DeviceError err = ex.DeviceError;
				// A failed connection gets its own message; any other device error shows a general
				// message with the exception text, and other exception types are not caught here.
				if (err == DeviceError.ConnectionFailed)
				{
					Error.showError(m_modulPanel, m_rm, 20020);
				}
				else
				{
                    Error.showErrorText(m_modulPanel, m_rm, 20007, ex.Message);
				}
			}
        }
    }
}
