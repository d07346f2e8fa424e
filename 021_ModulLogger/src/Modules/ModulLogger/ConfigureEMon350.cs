/*
 * Builds the logger program's page for setting up how the instrument is reached: connection type,
 * COM port and bus address, plus a connection test and clock synchronisation. Activate creates
 * every control, loads the saved connection from Config, then hooks panel resizing and a
 * one-second timer; Deactivate unhooks and disposes them. Any change to a type radio, port radio
 * or the address box rebuilds the whole connection from the controls, writes it back to Config and
 * updates which controls are enabled. The test and sync buttons each open a short device session
 * and store the device time in m_dateTimeDevice. The timer then advances that time each second,
 * shows it, and compares it with the PC clock; DateTime.MinValue there means no device time is
 * known.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using DalmeRex;
using SydaTia.Communication;
using SydaTia.Configuration;

using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using SydaTia.Log;

using ElnoRex;
using ElnoRex.Obbera350;

namespace Obbera.Modul.Instrument
{
	using Obbera350 = ElnoRex.Obbera350.Obbera350;
    /// <summary>
    /// Configuration module for the instrument connection, shown only in the Logger program type.
    /// </summary>
    public class ConfigureEMon350: Interface
    {
        /// <summary>
        /// Sets the length of m_radioCOM, so COM 1 to COM 64 are probed for a friendly name.
        /// </summary>
        private static int m_uMaxSerialPorts = 64;

        ProgramType m_programType;
        System.Resources.ResourceManager m_rm;
        Database m_database;
        Panel m_modulPanel;
        Infragistics.Win.Misc.UltraGroupBox m_groupType;
        Infragistics.Win.Misc.UltraGroupBox m_groupPort;
        Panel m_panelPort;
        Infragistics.Win.Misc.UltraGroupBox m_groupBusaddress;
        Infragistics.Win.Misc.UltraGroupBox m_groupClock;
        TRadioButton[] m_radioCOM;
        TRadioButton m_radioRS232;
        TRadioButton m_radioBluetooth;
        TRadioButton m_radioUSB;
        NumericUpDown m_numericBusaddress;
        TButtonX m_buttonTest;

        TCheckBox m_checkSynchronize;
        TButtonX m_buttonSynchronizeTime;
        
        Label m_labelDateTimeText;
        Label m_labelDateTimeValue;
        
        Label m_labelSynchronizeText;

        /// <summary>
        /// DateTime.MinValue means unknown; OnTimerTick does nothing until a test or sync sets a
        /// real time.
        /// </summary>
        DateTime m_dateTimeDevice;
        Timer m_timer;
        TInfoBox m_infoTime;

        /// <summary>
        /// Starts with no known device time and loads the module's resource set, which supplies all
        /// texts and bitmaps.
        /// </summary>
        public ConfigureEMon350()
        {
            m_dateTimeDevice = DateTime.MinValue;

            // Load resource and text base.
            m_rm = new System.Resources.ResourceManager("Obbera.Modul.Logger.ModulLogger"
                , GetType().Assembly);
        }

        /// <summary>
        /// Stores the program type and reports the module as visible only when it is Logger.
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            m_programType = programType;

            // only Logger
            return programType == ProgramType.Logger;
        }

        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryInstrument" );
        }

        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameConfigureDevice");
        }

        public override int GetIndex()
        {
            return 3230;
        }

        public override System.Drawing.Bitmap GetBitmap()
        {
            return (System.Drawing.Bitmap)(m_rm.GetObject("Obbera314ConfigureBitmap"));
        }

        public override System.Drawing.Bitmap GetSmallBitmap()
        {
            return (System.Drawing.Bitmap)(m_rm.GetObject("ConfigureDevice16"));
        }

        /// <summary>
        /// Builds the page inside the given panel and always returns 0. The groups are created
        /// hidden and shown only after ResumeLayout, so the user never sees the page half built.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            m_database = database;
            Config config = new Config(m_database);

            // Resets the device time so a time left from an earlier activation is not shown.
            m_dateTimeDevice = DateTime.MinValue;
            
            panel.SuspendLayout();
            m_modulPanel = panel;

            OnModulHeader(Localize.GetText(m_rm, "NameConfigureDevice"));

            Obbera350Connection connection350 = config.Connection350;

            // Starting sizes only; the OnResize call near the end replaces these widths and
            // heights.
            int nWidth = 280;
            int nLeft1 = 10;
            int nHeight = 200;

            m_groupType = new Infragistics.Win.Misc.UltraGroupBox();
            m_groupType.Hide();
            m_groupType.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2007;
            m_groupType.Text = Localize.GetText( m_rm, "Group.Type.Text" );
            m_groupType.Left = nLeft1;
            m_groupType.Top = 10;
            m_groupType.Width = nWidth;
            m_modulPanel.Controls.Add( m_groupType );

            m_radioRS232 = new TRadioButton();
            // All three type radios share OnRadioCOMClicked, so choosing a type saves it at once.
            m_radioRS232.Click += new EventHandler(OnRadioCOMClicked);
            m_radioRS232.Text = Localize.GetText(m_rm, "Radio.RS232.Text");
            m_radioRS232.Width = 200;
            m_radioRS232.Left = 10;
            m_radioRS232.Top = 25;
            m_groupType.Controls.Add(m_radioRS232);

            m_radioBluetooth = new TRadioButton();
            m_radioBluetooth.Click += new EventHandler(OnRadioCOMClicked);
            m_radioBluetooth.Text = Localize.GetText(m_rm, "Radio.Bluetooth.Text");
            m_radioBluetooth.Width = 200;
            m_radioBluetooth.Left = 10;
            m_radioBluetooth.Top = m_radioRS232.Bottom + 6;
            m_groupType.Controls.Add(m_radioBluetooth);
            
            // Row spacing is measured from the first two radios and reused for COM rows; e.g.
            // RS232 at top 25 with height 20 puts Bluetooth at 51, giving 26.
            int nDistanceNextLine = m_radioBluetooth.Top - m_radioRS232.Top;

            m_radioUSB = new TRadioButton();
            m_radioUSB.Click += new EventHandler(OnRadioCOMClicked);
            m_radioUSB.Text = Localize.GetText(m_rm, "Radio.USBAdapter.Text");
            m_radioUSB.Width = 200;
            m_radioUSB.Left = 10;
            m_radioUSB.Top = m_radioBluetooth.Bottom + 6;
            m_groupType.Controls.Add(m_radioUSB);

            if (nHeight < m_radioUSB.Bottom + 10)
            {
                nHeight = m_radioUSB.Bottom + 10;
            }

            int nLeft2 = m_groupType.Right + 15;

            m_groupPort = new Infragistics.Win.Misc.UltraGroupBox();
            m_groupPort.Hide();
            m_groupPort.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2007;
            m_groupPort.Text = Localize.GetText( m_rm, "Group.Port.Text" );
            m_groupPort.Left = nLeft2;
            m_groupPort.Top = 10;
            m_groupPort.Width = nWidth;
            m_modulPanel.Controls.Add( m_groupPort );

            m_panelPort = new Panel();
            m_panelPort.AutoScroll = true;
            m_panelPort.BackColor = System.Drawing.Color.Transparent;
            m_groupPort.Controls.Add( m_panelPort );

            // All 64 buttons are created, but only ports with a friendly name are added to the
            // panel. The others stay in the array, so SetEnabledState and OnRadioCOMClicked still
            // loop over all 64.
            m_radioCOM = new TRadioButton[m_uMaxSerialPorts];
            int nCountVisiblePorts = 0;
            SerialDeviceInfo serialPortInfo = new SerialDeviceInfo();
            for (int nCOM = 0; nCOM < m_radioCOM.Length; nCOM++)
            {
                // Add radio button for com port to panel
                int nInterface = nCOM + 1;
                m_radioCOM[nCOM] = new TRadioButton();
                m_radioCOM[nCOM].AutoSize = true;
                m_radioCOM[nCOM].Text = "COM " + nInterface.ToString();
                m_radioCOM[nCOM].Left = nLeft1;
                // Uses the count of visible ports, not the port number, so absent ports leave no
                // gap; e.g. if only COM 3 and COM 7 exist they sit at tops 5 and 5 + spacing.
                m_radioCOM[nCOM].Top = 5 + nCountVisiblePorts * nDistanceNextLine;
                // The 1-based port number that OnRadioCOMClicked reads back into the connection.
                m_radioCOM[nCOM].Tag = nInterface;

                string sCOMDescription = serialPortInfo.GetFriendlyName( nCOM + 1 );
                if (sCOMDescription.Length > 0)
                {
                    m_radioCOM[nCOM].Text = "COM " + nInterface.ToString()
                        + " [" + sCOMDescription + "]";

                    m_radioCOM[nCOM].Click += new EventHandler(OnRadioCOMClicked);
                    m_panelPort.Controls.Add(m_radioCOM[nCOM]);
                    // Checks the saved port; if that port has no friendly name now, no port radio
                    // ends up checked.
                    if ((nCOM + 1) == connection350.Port)
                    {
                        m_radioCOM[nCOM].Checked = true;
                    }

                    if (nHeight < m_radioCOM[nCOM].Bottom + 10)
                    {
                        nHeight = m_radioCOM[nCOM].Bottom + 10;
                    }

                    nCountVisiblePorts++;
                }
            }

            int nLeft3 = m_groupPort.Right + 15;

            m_groupBusaddress = new Infragistics.Win.Misc.UltraGroupBox();
            m_groupBusaddress.Hide();
            m_groupBusaddress.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2007;
            m_groupBusaddress.Text = Localize.GetText( m_rm, "Group.Busaddress.Text");
            m_groupBusaddress.Left = nLeft3;
            m_groupBusaddress.Top = 10;
            m_groupBusaddress.Width = nWidth;
            m_modulPanel.Controls.Add( m_groupBusaddress );

            TLabel labelID = new TLabel();
            labelID.Left = 10;
            labelID.Top = 27;
            labelID.Text = Localize.GetText(m_rm, "Label.ID.Text");
            m_groupBusaddress.Controls.Add(labelID);

            m_numericBusaddress = new NumericUpDown();
            // Address changes go through the same handler, so the full connection is saved again.
            m_numericBusaddress.ValueChanged += new EventHandler(OnRadioCOMClicked);
            m_numericBusaddress.Left = labelID.Right + 10;
            m_numericBusaddress.Top = labelID.Top - 2;
            m_numericBusaddress.Width = 80;
            // NumericUpDown throws ArgumentOutOfRangeException if Value is set outside 3..127, so
            // the saved address must lie in that range.
            m_numericBusaddress.Minimum = 3;
            m_numericBusaddress.Maximum = 127;
            m_groupBusaddress.Controls.Add(m_numericBusaddress);

            // These heights are overwritten by the OnResize call below.
            m_groupType.Height = nHeight;
            m_groupPort.Height = nHeight;
            m_groupBusaddress.Height = nHeight;

            // An unknown type leaves every type radio unchecked, which SetEnabledState treats like
            // USB.
            switch (connection350.Type)
            {
                case Obbera350ConnectionType.RS232:
                    m_radioRS232.Checked = true;
                    break;
                case Obbera350ConnectionType.Bluetooth:
                    m_radioBluetooth.Checked = true;
                    break;
                case Obbera350ConnectionType.USBAdapter:
                    m_radioUSB.Checked = true;
                    break;
                default:
                    break;
            }
            // Setting Value can raise ValueChanged, which runs OnRadioCOMClicked and writes the
            // connection, as read from the controls, back to Config. Checking radios in code
            // raises no Click.
            m_numericBusaddress.Value = (int)connection350.Address;
            // Must run after the radios and the address are set, since it reads their state.
            SetEnabledState();

            // Its position is set only in OnResize.
            m_buttonTest = new TButtonX(m_rm, "TestConnection");
            m_buttonTest.Click += new EventHandler(OnButtonTestClicked);
            m_groupType.Controls.Add(m_buttonTest);

            m_groupClock = new Infragistics.Win.Misc.UltraGroupBox();
            m_groupClock.Text = Localize.GetText(m_rm, "Tab.Clock.Text");
            m_groupClock.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2007;
            m_groupClock.Hide();
            m_modulPanel.Controls.Add( m_groupClock );

            m_labelDateTimeText = new TLabel( Localize.GetText(m_rm, "Label.DateTime.Text"), 10, 30 );
            m_groupClock.Controls.Add(m_labelDateTimeText);

            m_labelSynchronizeText = new TLabel( Localize.GetText( m_rm, "Check.Synchronize.Text" ), 10, m_labelDateTimeText.Bottom + 2 );
            m_groupClock.Controls.Add( m_labelSynchronizeText );

            // The value column starts 15 pixels right of the wider of the two labels.
            int nRightLabel = m_labelDateTimeText.Right;
            if ( m_labelSynchronizeText.Right > nRightLabel )
            {
                nRightLabel = m_labelSynchronizeText.Right;
            }
            nRightLabel += 15;

            m_labelDateTimeValue = new TLabel( string.Empty, nRightLabel, 30 );
            // Stays "?" until a test or sync gives a device time for the timer to show.
            m_labelDateTimeValue.Text = "?";
            m_groupClock.Controls.Add(m_labelDateTimeValue);

            m_checkSynchronize = new TCheckBox();
            m_checkSynchronize.Left = nRightLabel;
            m_checkSynchronize.Top = m_labelDateTimeText.Bottom;
            m_checkSynchronize.Width = 100;
            // The handler is attached after loading the saved value, so this assignment does not
            // write back to Config.
            m_checkSynchronize.Checked = config.SynchronizeTime;
            m_checkSynchronize.CheckedChanged += new EventHandler(OnSynchronizeChecked);
            m_groupClock.Controls.Add(m_checkSynchronize);

            // Shown by OnTimerTick only when device and PC clocks differ by more than 60 seconds.
            m_infoTime = new TInfoBox();
            m_infoTime.Text = Localize.GetText( m_rm, "Info.TimeDiff.Text" );
            m_infoTime.Hide();
            m_groupClock.Controls.Add(m_infoTime);

            m_buttonSynchronizeTime = new TButtonX( m_rm, "SynchronizeTime" );
            m_buttonSynchronizeTime.Click += new EventHandler(OnButtonSynchronizeTimeClicked);
            m_groupClock.Controls.Add(m_buttonSynchronizeTime);

            // Runs the layout once now, then again on every panel resize.
            OnResize(this, EventArgs.Empty);
            m_modulPanel.Resize += new EventHandler(OnResize);

            panel.ResumeLayout();
            m_groupType.Show();
            m_groupPort.Show();
            m_groupBusaddress.Show();
            m_groupClock.Show();

            // Started last, so ticks never find controls missing.
            m_timer = new Timer();
            m_timer.Interval = 1000;
            m_timer.Enabled = true;
            m_timer.Tick += new EventHandler(OnTimerTick);

            return 0;
        }

        /// <summary>
        /// Unhooks resizing before disposing, so OnResize never touches disposed groups. Assumes
        /// Activate has run, since m_modulPanel is used without a check.
        /// </summary>
        public override bool Deactivate()
        {
            m_modulPanel.Resize -= new EventHandler(OnResize);

            if (m_timer != null)
            {
                m_timer.Enabled = false;
                m_timer.Tick -= new EventHandler(OnTimerTick);
                m_timer.Dispose();
            }
            m_timer = null;

            // Removes the groups from the panel before disposing them. Setting them to null makes
            // the null checks in OnResize skip.
            m_modulPanel.Controls.Clear();
            m_groupType.Dispose();
            m_groupPort.Dispose();
            m_groupBusaddress.Dispose();
            m_groupClock.Dispose();
            m_groupType = null;
            m_groupPort = null;
            m_groupBusaddress = null;
            m_groupClock = null;

            return true;
        }

        /// <summary>
        /// Lays out three equal columns across the top half and the clock group below. E.g. width
        /// 951 gives 951 - 21 - 30 = 900, so each column is 300 wide at lefts 5, 320 and 635.
        /// Height 600 gives columns 275 high.
        /// </summary>
        void OnResize(object sender, EventArgs e)
        {
            if (m_groupType != null)
            {
                int nAddOnWidth = 30;
                int nUsedWidth = m_modulPanel.Width - 21 - nAddOnWidth;
                int nSingleWidth = nUsedWidth / 3;

                m_groupType.Top = 10;
                m_groupPort.Top = m_groupType.Top;
                m_groupBusaddress.Top = m_groupType.Top;

                m_groupType.Height = ( m_modulPanel.Height / 2 ) - 25;
                m_groupPort.Height = m_groupType.Height;
                m_groupBusaddress.Height = m_groupType.Height;

                m_groupType.Width = nSingleWidth;
                m_groupPort.Width = nSingleWidth;
                m_groupBusaddress.Width = nSingleWidth;

                m_groupType.Left = 5;
                m_groupPort.Left = m_groupType.Right + 15;
                m_groupBusaddress.Left = m_groupPort.Right + 15;

                m_buttonTest.Left = 10;
                // Keeps the test button 40 pixels above the bottom of the type group at any size.
                m_buttonTest.Top = m_groupType.Height - 40;

                m_panelPort.Left = 1;
                m_panelPort.Width = m_groupPort.Width - 2;
                m_panelPort.Top = 20;
                // The port panel fills the port group below its caption; AutoScroll handles more
                // ports than fit.
                m_panelPort.Height = m_groupPort.Height - m_panelPort.Top - 2;
            }


            // Uses m_groupType and m_buttonTest as well; Deactivate nulls both groups together, so
            // they are never half present.
            if (m_groupClock != null)
            {
                m_groupClock.Left = m_groupType.Left;
                m_groupClock.Top = m_groupType.Bottom + 20;
                m_groupClock.Width = m_modulPanel.Width - 16;
                m_groupClock.Height = m_modulPanel.Height - m_groupClock.Top - 10;

                m_infoTime.Left = 10;
                m_infoTime.Width = m_groupClock.Width - 20;
                // Places the warning 140 pixels above the group bottom, clear of the sync button
                // at 40.
                m_infoTime.Top = m_groupClock.Height - 140;
                m_infoTime.Height = 80;

                m_buttonSynchronizeTime.Left = m_buttonTest.Left;
                m_buttonSynchronizeTime.Top = m_groupClock.Height - 40;
            }
        }

        /// <summary>
        /// RS232 enables the ports and disables the address. Bluetooth enables both. USB, or no
        /// type checked, disables both.
        /// </summary>
        private void SetEnabledState()
        {
            if (m_radioRS232.Checked)
            {
                for (int nLine = 0; nLine < m_radioCOM.Length; nLine++)
                {
                    m_radioCOM[nLine].Enabled = true;
                }
                m_numericBusaddress.Enabled = false;
            }
            else if (m_radioBluetooth.Checked)
            {
                for (int nLine = 0; nLine < m_radioCOM.Length; nLine++)
                {
                    m_radioCOM[nLine].Enabled = true;
                }
                m_numericBusaddress.Enabled = true;
            }
            else
            {
                for (int nLine = 0; nLine < m_radioCOM.Length; nLine++)
                {
                    m_radioCOM[nLine].Enabled = false;
                }
                m_numericBusaddress.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the whole connection struct from the controls on every change, rather than
        /// updating one field, and stores it through Config.
        /// </summary>
        private void OnRadioCOMClicked(object sender, EventArgs e)
        {
            Config config = new Config(m_database);

            Obbera350Connection connection350;
            // RS232 is the fallback when no type radio is checked.
            connection350.Type = Obbera350ConnectionType.RS232;
            if (m_radioRS232.Checked)
            {
                connection350.Type = Obbera350ConnectionType.RS232;
            }
            if (m_radioBluetooth.Checked)
            {
                connection350.Type = Obbera350ConnectionType.Bluetooth;
            }
            if (m_radioUSB.Checked)
            {
                connection350.Type = Obbera350ConnectionType.USBAdapter;
            }

            // Port stays 0 when no port radio is checked; every Tag is at least 1.
            connection350.Port = 0;
            for (int nLine = 0; nLine < m_radioCOM.Length; nLine++)
            {
                if (m_radioCOM[nLine].Checked)
                {
                    int nCOMPort = (int)m_radioCOM[nLine].Tag;
                    if (nCOMPort > 0)
                    {
                        connection350.Port = nCOMPort;
                    }
                }
            }
            // The decimal Value is already limited to 3..127 by the control.
            connection350.Address = (int)m_numericBusaddress.Value;

            config.Connection350 = connection350;

            SetEnabledState();
        }

        /// <summary>
        /// Opens a session with the saved connection, reads the device clock into m_dateTimeDevice
        /// for the timer to show, then disconnects. Only DeviceException is caught; other
        /// exceptions leave the handler.
        /// </summary>
        private void OnButtonTestClicked(object sender, EventArgs e)
        {
            Config config = new Config(m_database);

            try
            {
                // Passes false as the second argument, while the sync handler passes
                // config.IsObbera314.
                using (Obbera350 obbera = new Obbera350(config.Connection350, false
                                    , (Country350)config.Country350, config.LogCommunication))
                {
                    obbera.LogMessage += new LogEvent(OnLogMessage);
                    obbera.Connect();

                    // CanID is set to 1 after Connect and before the clock is read.
                    obbera.CanID = 1;
                    m_dateTimeDevice = obbera.DateTime;

                    obbera.Disconnect();
                    // Reached only when connect and read did not throw; the session is still
                    // inside using here.
                    Error.showInfo(m_rm, 20008);
                }
            }
            catch (DeviceException ex)
            {
                DeviceError dError = ex.DeviceError;
                // A wrong password gets its own message; every other device error shows the
                // exception text.
                if (dError == DeviceError.InvalidPassword)
                {
                    Error.showError(m_rm, 20020);
                }
                else
                {
                    Error.showErrorText(m_rm, 20007, ex.Message);
                }
            }

        }


        /// <summary>
        /// Saves the checkbox state to Config as soon as it changes.
        /// </summary>
        private void OnSynchronizeChecked(object sender, EventArgs e)
        {
            Config config = new Config(m_database);
            config.SynchronizeTime = m_checkSynchronize.Checked;
        }

        /// <summary>
        /// Sets the device clock, then takes the PC's current time as the device time, since the
        /// two should now match.
        /// </summary>
        private void OnButtonSynchronizeTimeClicked(object sender, EventArgs e)
        {
            Config config = new Config( m_database );

            try
            {
                using ( Obbera350 obbera = new Obbera350(config.Connection350, config.IsObbera314
                                    , (Country350)config.Country350, config.LogCommunication) )
                {
                    obbera.LogMessage += new LogEvent(OnLogMessage);
                    obbera.Connect();

                    obbera.CanID = 1;
                    obbera.SynchronizeTime();
                }
                // After the using block, so the session is disposed, and reached only when connect
                // and sync did not throw.
                m_dateTimeDevice = DateTime.Now;

                Obbera.UI.Errors.Error.showInfo(m_rm, 20031);
            }
            catch (DeviceException ex)
            {
                Obbera.UI.Errors.Error.showErrorText(m_rm, 20030, 
                    ex.Message);
            }
        }

        /// <summary>
        /// Advances the stored time by one second per tick instead of reading the device again.
        /// Shows it in "G" format, and shows the warning when it is more than 60 seconds from the
        /// PC clock. E.g. device 10:00:00 against PC 10:01:30 gives -90, so the warning appears.
        /// </summary>
        void OnTimerTick(object sender, EventArgs eventArgs)
        {
            if (m_dateTimeDevice != DateTime.MinValue)
            {
                m_dateTimeDevice = m_dateTimeDevice.AddSeconds(1);
                m_labelDateTimeValue.Text = m_dateTimeDevice.ToString("G");

                TimeSpan timeDiff = m_dateTimeDevice - DateTime.Now;

                double dTotalSecondDiff = timeDiff.TotalSeconds;

                if ((dTotalSecondDiff < -60) || (dTotalSecondDiff > 60))
                {
                    m_infoTime.Show();
                }
                else
                {
                    m_infoTime.Hide();
                }

            }

        }

    }
}
