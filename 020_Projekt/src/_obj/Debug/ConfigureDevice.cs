/*
 * Builds a settings page for a serially connected device, with three tabs: one lists COM ports,
 * one shows and sets the device clock, and one edits the device's printed text lines. Activate
 * creates every control and starts a one-second timer, and Deactivate stops the timer and tears
 * the controls down. Each device action opens its own connection from the stored Config, connects,
 * sets CanID to 1, and disposes the connection when its using block ends. State is shared between
 * the handlers through three fields: m_dateTimeDevice (MinValue means the time has not been read),
 * m_bAddressRead (the text lines are read once per activation) and m_bAddressChanged (there are
 * edits for Apply to write).
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using System.Threading;
using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using Base = SydaTia;
using SydaTia.Communication;
using SydaTia.Log;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350;
using Obbera.UI.Controls;


namespace Obbera.Modul.Instrument
{
	using Obbera350 = ElnoRex.Obbera350.Obbera350;
    /// <summary>
    /// The host calls ShowModul before the other members, and the ProgramType it records there
    /// chooses the texts in GetCategory, GetName and Activate.
    /// </summary>
    public class ConfigureDevice : Interface
    {
        private ProgramType		m_programType;

        private ResourceManager	m_rm;
        private Database		m_database;
        private Panel			m_modulPanel;

        private UltraTabControl m_tabSerial;
        private TRadioButton[]  m_radioCOM;
        private TButtonX		m_buttonTest;

        private TCheckBox		m_checkSynchronize;
        private TButtonX        m_buttonSynchronizeTime;

        private TButtonX        m_buttonApply;
        private TButtonX        m_buttonOwner;

        private UltraTabPageControl m_tabPageClock;
        private UltraTabPageControl m_tabPageAddress;
        private TInfoBox		m_infoBox;
        private TEntryMask		m_entryPrint;

        /// <summary>
        /// Only ShowModul sets this, and Activate never resets it, so it keeps its value across
        /// activations.
        /// </summary>
        private bool			m_bObbera314;
        /// <summary>
        /// Reset on each Activate, so the device's text lines are read again the first time the
        /// address tab is opened after activation.
        /// </summary>
        private bool			m_bAddressRead;
        /// <summary>
        /// Set by OnTextChanged and cleared after a successful read or write, so Apply writes to
        /// the device only after an edit.
        /// </summary>
        private bool			m_bAddressChanged;


        private Label			m_labelDateTimeText;
        private Label			m_labelDateTimeValue;
        private Label			m_labelSynchronizeText;

        /// <summary>
        /// DateTime.MinValue marks "not read yet". The clock tab reads the time only while it holds
        /// this value, and the timer advances it only once it has another value.
        /// </summary>
        private DateTime		m_dateTimeDevice;
        private System.Windows.Forms.Timer m_timer;

        public  ConfigureDevice()
        {
            m_bObbera314 = false;
            m_bAddressRead = false;
            m_bAddressChanged = false;
            m_dateTimeDevice = DateTime.MinValue;
            m_rm = new ResourceManager("Obbera.Modul.Instrument.ModulInstrument", GetType().Assembly);
        }

        /// <summary>
        /// Returns true only when the config reports the 314 variant, but the program type is
        /// recorded in every case.
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            m_programType = programType;

            if (config.IsObbera314)
            {
                m_bObbera314 = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// The OBBERA350 program type is checked before the 314 flag, so it takes priority when
        /// both hold.
        /// </summary>
        public override string GetCategory()
        {
            if (m_programType == ProgramType.OBBERA350)
            {
                return Base.Localize.GetText(m_rm, "CategoryObbera350");
            }
            if (m_bObbera314)
            {
                return Base.Localize.GetText(m_rm, "CategoryObbera314");
            }
            return Base.Localize.GetText(m_rm, "CategoryDevice");
        }
        public override string GetName()
        {
            if (m_programType == ProgramType.OBBERA350)
            {
                return Base.Localize.GetText(m_rm, "NameConfigureDevice350");
            }
            if (m_bObbera314)
            {
                return Base.Localize.GetText(m_rm, "NameConfigureDevice314");
            }
            return Base.Localize.GetText(m_rm, "NameConfigureDevice");
        }
        public override int GetIndex()
        {
            return 3240;
        }
        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("Obbera314ConfigureBitmap");
        }
        public override Bitmap GetSmallBitmap()
        {
            return (Bitmap)m_rm.GetObject("ConfigureDevice16");
        }

        /// <summary>
        /// Always returns 0. Layout is suspended while the controls are built, and the tab control
        /// stays hidden until everything is placed.
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            m_database = database;
            Config config = new Config(m_database);

            // Clearing these makes a new activation read the address and clock from the device
            // again instead of showing cached values.
            m_bAddressRead = false;
            m_bAddressChanged = false;
            m_dateTimeDevice = DateTime.MinValue;

            panel.SuspendLayout();

            string text = String.Empty;
            if (m_programType == ProgramType.OBBERA350)
            {
                text = Base.Localize.GetText(m_rm, "Header.ConfigureDevice350.Text");
            }
            else if (m_bObbera314)
            {
                text = Base.Localize.GetText(m_rm, "Header.ConfigureDevice314.Text");
            }
            else
            {
                text = Base.Localize.GetText(m_rm, "Header.ConfigureDevice.Text");
            }

            m_modulPanel = panel;
            OnModulHeader(text);

            //	TabControl	========================================
            m_tabSerial = new UltraTabControl();
            m_tabSerial.ViewStyle = ViewStyle.Office2007;
            m_tabSerial.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowSizeToFit;
            m_modulPanel.Controls.Add(m_tabSerial);
            m_tabSerial.Hide();

            //	Serial-Tab
            UltraTabPageControl uTabPageConnection = UTTabPage.AddPage(m_rm, m_tabSerial, "Tab.Serial.Text", String.Empty);

            // One button is created for every port from 1 to 64, so index i always maps to COM
            // port i + 1, even for ports that are never shown.
            m_radioCOM = new TRadioButton[64];

            int counter = 0;

            SerialDeviceInfo deviceInfo = new SerialDeviceInfo();
            int maxWidth = 0;
            for (int i = 0; i < m_radioCOM.Length; i++)
            {
                int port = i + 1;

                m_radioCOM[i] = new TRadioButton();
                m_radioCOM[i].AutoSize = true;

                // An empty friendly name marks a missing port. Its button gets empty text and is
                // not added to the page, and the layout loop below uses that empty text to skip
                // it.
                String description = deviceInfo.GetFriendlyName(i + 1);
                if (description.Length > 0)
                {
                    m_radioCOM[i].Text = "COM " + port.ToString() + " [" + description + "]";
                    m_radioCOM[i].CheckedChanged += new EventHandler(this.OnRadioCOMClicked);

                    uTabPageConnection.Controls.Add(m_radioCOM[i]);
                    counter++;
                }
                else
                {
                    m_radioCOM[i].Text = String.Empty;
                }

                // The width is measured over every button, including the unused ones, and the
                // widest plus 15 pixels becomes the column width.
                if (maxWidth < m_radioCOM[i].Width)
                {
                    maxWidth = m_radioCOM[i].Width;
                }
            }
            maxWidth += 15;

            // Counting starts at 1, so the first column begins at row 1. For example, counter
            // values 1 to 7 give tops 40 to 220 in column 0, and counter 8 gives column 1 (left 10
            // + maxWidth) with top 10.
            counter = 1;
            for (int i = 0; i < m_radioCOM.Length; i++)
            {
                if (m_radioCOM[i].Text.Length > 0)
                {
                    m_radioCOM[i].Left = 10 + maxWidth * (counter / 8);
                    m_radioCOM[i].Top = 10 + 30 * (counter % 8);

                    counter++;
                }
            }

            Obbera350Connection con350 = config.Connection350;
            Obbera350ConnectionType type = con350.Type;

            // With an IR connection no port is preselected. If the stored port lies outside 1 to
            // 64, the array access throws, the empty catch ignores it, and no button is checked.
            if (type != Obbera350ConnectionType.IR)
            {
                try
                {
                    if (m_radioCOM[con350.Port - 1].Text.Length > 0)
                    {
                        // Checking the button raises OnRadioCOMClicked, which writes the
                        // connection back to Config with the same port.
                        m_radioCOM[con350.Port - 1].Checked = true;
                    }
                }
                catch
                {
                }
            }

            m_buttonTest = new TButtonX(m_rm, "TestConnection");
            m_buttonTest.Click += new EventHandler(this.OnButtonTestClicked);
            uTabPageConnection.Controls.Add(m_buttonTest);

            //  Clock Tab
            m_tabPageClock = UTTabPage.AddPage(m_rm, m_tabSerial, "Tab.Clock.Text", String.Empty);

            m_labelDateTimeText = new TLabel(Base.Localize.GetText(m_rm, "Label.DateTime.Text"), 10, 10);
            m_tabPageClock.Controls.Add(m_labelDateTimeText);

            m_labelSynchronizeText = new TLabel(Base.Localize.GetText(m_rm, "Check.Synchronize.Text"), 10, m_labelDateTimeText.Bottom + 2);
            m_tabPageClock.Controls.Add(m_labelSynchronizeText);

            // Both values start to the right of the wider of the two labels plus 15 pixels, so
            // they line up in one column.
            int maxDistance = m_labelDateTimeText.Right;
            if (m_labelSynchronizeText.Right > maxDistance)
            {
                maxDistance = m_labelSynchronizeText.Right;
            }

            maxDistance += 15;

            m_labelDateTimeValue = new TLabel(String.Empty, maxDistance, 10);
            m_labelDateTimeValue.Text = "?";
            m_tabPageClock.Controls.Add(m_labelDateTimeValue);

            m_checkSynchronize = new TCheckBox();
            m_checkSynchronize.Left = maxDistance;
            m_checkSynchronize.Top = m_labelDateTimeText.Bottom;
            m_checkSynchronize.Width = 100;
            // The stored value is set before the handler is attached, so loading it does not write
            // the setting back.
            m_checkSynchronize.Checked = config.SynchronizeTime;
            m_checkSynchronize.CheckedChanged += new EventHandler(this.OnSynchronizeChecked);

            m_tabPageClock.Controls.Add(m_checkSynchronize);

            m_buttonSynchronizeTime = new TButtonX(m_rm, "SynchronizeTime");
            m_buttonSynchronizeTime.Click += new EventHandler(this.OnButtonSynchronizeTimeClicked);
            m_tabPageClock.Controls.Add(m_buttonSynchronizeTime);

            //	Address Tab
            m_tabPageAddress = UTTabPage.AddPage(m_rm, m_tabSerial, "Tab.Address.Text", String.Empty);
            // The address tab is hidden for the OBBERA310EQUAL program type.
            m_tabPageAddress.Tab.Visible = (m_programType != ProgramType.OBBERA310EQUAL);	// std310-Version zeigt keine Adressendaten im Gerät an

            m_buttonOwner = new TButtonX(m_rm, "Owner");
            // Stays disabled until ReadAddress has filled the text lines, so owner data cannot be
            // loaded into an empty mask.
            m_buttonOwner.Enabled = false;
            m_buttonOwner.Click += new EventHandler(this.OnButtonOwnerClicked);
            m_tabPageAddress.Controls.Add(m_buttonOwner);

            // The info box is three owner-button widths plus 30 pixels wide. It sits at the same
            // spot (10, 20) as the hidden entry mask, and the two swap visibility depending on
            // whether the read succeeds.
            m_infoBox = new TInfoBox(m_rm.GetString("Label.ReadInfo.Text"), 10, 20, (3 * (int)m_buttonOwner.Width) + 30, 120);
            m_tabPageAddress.Controls.Add(m_infoBox);

            m_entryPrint = new TEntryMask();
            m_entryPrint.Hide();
            m_entryPrint.Location = new Point(10, 20);
            m_tabPageAddress.Controls.Add(m_entryPrint);

            //	Apply-Button
            m_buttonApply = new TButtonX(m_rm, "Apply");
            // Enabled only by OnTextChanged, so Apply has nothing to do until a text line is
            // edited.
            m_buttonApply.Enabled = false;
            m_buttonApply.Hide();
            m_buttonApply.Click += new EventHandler(this.OnButtonApplyClicked);
            m_modulPanel.Controls.Add(m_buttonApply);

            // Called once directly so the controls have their positions before the first real
            // resize event.
            OnResize(this, EventArgs.Empty);
            m_modulPanel.Resize += new EventHandler(this.OnResize);
            m_tabSerial.SelectedTabChanged += new SelectedTabChangedEventHandler(this.OnSelectedTabChanged);

            panel.ResumeLayout();

            m_tabSerial.Show();
            m_buttonApply.Show();

            // The WinForms timer ticks on the UI thread every 1000 ms and moves the displayed
            // device clock forward locally.
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 1000;
            m_timer.Enabled = true;
            m_timer.Tick += new EventHandler(this.OnTimerTick);

            return 0;
        }
        /// <summary>
        /// Unhooks the resize handler, disposes the timer and the tab control, clears the panel and
        /// always returns true. The resize handler must be removed, because the panel outlives this
        /// module.
        /// </summary>
        public override bool Deactivate()
        {
            // A freshly created delegate removes the earlier one, because delegates compare equal
            // by target and method.
            m_modulPanel.Resize -= new EventHandler(this.OnResize);

            if (m_timer != null)
            {
                m_timer.Enabled = false;
                m_timer.Tick -= new EventHandler(this.OnTimerTick);
                m_timer.Dispose();
            }
            m_timer = null;

            m_tabSerial.Tabs.Clear();
            m_tabSerial.Dispose();
            m_modulPanel.Controls.Clear();

            m_infoBox = null;
            m_entryPrint = null;
            m_tabPageAddress = null;
            m_tabSerial = null;

            return true;
        }
        /// <summary>
        /// The tab control fills the panel with 60 pixels left below it for Apply. For example,
        /// with a panel 600 high the tabs are 530 high, the test, synchronize and owner buttons sit
        /// at top 470, the info box is 435 high, and Apply is at top 555.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            if (m_tabSerial != null)
            {
                m_tabSerial.Left = 5;
                m_tabSerial.Top = 10;
                m_tabSerial.Width = m_modulPanel.Width - 16;
                m_tabSerial.Height = m_modulPanel.Height - m_tabSerial.Top - 60;
            }

            //		Pos Testen-Button
            m_buttonTest.Left = 10;
            m_buttonTest.Top = m_tabSerial.Height - 60;

            // The test and synchronize buttons share one position because they are on different
            // tabs.
            m_buttonSynchronizeTime.Left = m_buttonTest.Left;
            m_buttonSynchronizeTime.Top = m_buttonTest.Top;

            //		Pos Eignertext-Button
            m_buttonOwner.Location = new Point(10, m_tabSerial.Height - 60);

            //		Pos Infotext
            m_infoBox.Height = m_tabSerial.Height - 95;

            //		Pos Apply-Button
            m_buttonApply.Location = new Point(10, m_modulPanel.Height - 45);
        }
        /// <summary>
        /// CheckedChanged fires for the button being unchecked as well as the one being checked.
        /// The loop saves the first checked button it finds and saves nothing if none is checked.
        /// The saved address is always 10.
        /// </summary>
        private void OnRadioCOMClicked(object sender, EventArgs e)
        {
            Config config = new Config(m_database);

            Obbera350Connection connection = default(Obbera350Connection);

            connection.Type = Obbera350ConnectionType.RS232;
            connection.Port = 1;
            connection.Address = 10;

            for (int i = 0; i < m_radioCOM.Length; i++)
            {
                if (m_radioCOM[i].Checked)
                {
                    connection.Type = Obbera350ConnectionType.RS232;
                    connection.Port = i + 1;
                    config.Connection350 = connection;
                    return;
                }
            }
        }
        /// <summary>
        /// Connects and reads the device time. A difference of more than 60 seconds either way
        /// offers to set the clock to the PC time; otherwise a success message is shown. For
        /// example, a device 90 s behind gives -90, which triggers the question.
        /// </summary>
        private void OnButtonTestClicked(object sender, EventArgs e)
        {
            Config config = new Config(m_database);

            try
            {
                using (Obbera350 device = new Obbera350(config.Connection350, config.IsObbera314, (Country350)config.Country350, config.LogCommunication))
                {
                    device.LogMessage += new LogEvent(this.OnLogMessage);
                    device.Connect();
                    device.CanID = 1;

                    //	Zeitvergleich
                    DateTime dateTimeDevice = device.DateTime;
                    TimeSpan difference = dateTimeDevice - DateTime.Now;
                    double differenceSeconds = difference.TotalSeconds;

                    // On this branch no success message follows the question, even though the
                    // connection worked.
                    if (differenceSeconds < -60 || differenceSeconds > 60)
                    {
                        if (Obbera.UI.Errors.Error.showQuestion(m_rm, 17023))    // Die Zeit ist nicht synchron. Soll das Gerät synchronisiert werden ?
                        {
                            device.DateTime = DateTime.Now;
                        }

                        device.Disconnect();
                    }
                    else
                    {
                        device.Disconnect();
                        Obbera.UI.Errors.Error.showInfo(m_rm, 17002);
                    }
                }
            }
            catch (DeviceException ex)
            {
                DeviceError deviceError = ex.DeviceError;

                // A UART test failure gets its own message, and every other device error shows the
                // exception text.
                if (deviceError == DeviceError.UART_TEST)
                {
                    Obbera.UI.Errors.Error.showError(m_rm, 17020);
                }
                else
                {
                    Obbera.UI.Errors.Error.showErrorText(m_rm, 17000, ex.Message);
                }
            }
        }
        /// <summary>
        /// The setting is written to Config as soon as the box changes, not when Apply is clicked.
        /// </summary>
        private void OnSynchronizeChecked(object sender, EventArgs e)
        {
            Config config = new Config(m_database);

            config.SynchronizeTime = m_checkSynchronize.Checked;
        }
        private void OnButtonSynchronizeTimeClicked(object sender, EventArgs e)
        {
            Config config = new Config(m_database);
            
            try
            {
                using (Obbera350 device = new Obbera350(config.Connection350, config.IsObbera314, (Country350)config.Country350, config.LogCommunication))
                {
                    device.LogMessage += new LogEvent(this.OnLogMessage);
                    device.Connect();
                    device.CanID = 1;

                    device.SynchronizeTime();
                }
                // The displayed clock continues from the PC time just sent, rather than reading
                // the device again.
                m_dateTimeDevice = DateTime.Now;

                Obbera.UI.Errors.Error.showInfo(m_rm, 17011);
            }
            catch (DeviceException ex)
            {
                Obbera.UI.Errors.Error.showErrorText(m_rm, 17001, ex.Message);
            }
        }
        /// <summary>
        /// Reads the number of print lines and fills the entry mask with one field per line, named
        /// "1" to "n". The last line is labelled as the footer. If the count is below 1 or any
        /// exception occurs, m_bAddressRead stays false, so the next visit to the tab tries again.
        /// </summary>
        private void ReadAddress()
        {
            if (m_bAddressRead)		// einmalig beim ersten Mal
            {
                return;
            }

            Config config = new Config(m_database);

            try
            {
                using (Obbera350 device = new Obbera350(config.Connection350, config.IsObbera314, (Country350)config.Country350, config.LogCommunication))
                {
                    device.LogMessage += new LogEvent(this.OnLogMessage);
                    device.Connect();
                    device.CanID = 1;

                    int number = device.GetPrintTextNumber();
                    // The early return happens inside the using block, so the connection is still
                    // disposed, and the info box stays visible.
                    if (number < 1)
                    {
                        Obbera.UI.Errors.Error.showError(m_rm, 17000);
                        return;
                    }

                    m_infoBox.Hide();
                    m_entryPrint.Show();

                    FieldList fieldList = new FieldList();
                    for (int i = 0; i < number; i++)
                    {
                        String text = m_rm.GetString("Label.Line.Text");
                        int n = i + 1;
                        fieldList.AddField(n.ToString(), device.GetPrintText(i));

                        if (i < number - 1)
                        {
                            m_entryPrint.AddLineText(text + " " + n.ToString(), n.ToString(), 200, 24);
                        }
                        else
                        {
                            m_entryPrint.AddLineText(m_rm.GetString("Label.Footer.Text"), n.ToString(), 200, 24);
                        }
                    }
                    m_entryPrint.Fill(fieldList);
                    // The handler is attached only after Fill, so filling the device's texts does
                    // not mark them as changed.
                    m_entryPrint.TextChanged += new System.EventHandler(this.OnTextChanged);
                    m_buttonOwner.Enabled = true;

                    m_entryPrint.Focus();
                }
                // Set only after the using block has closed the connection without an error.
                m_bAddressRead = true;
                m_bAddressChanged = false;
            }
            catch
            {
                m_infoBox.Show();
                m_entryPrint.Hide();
            }
        }
        private void OnButtonApplyClicked(object sender, EventArgs e)
        {
            //	Adresse sichern
            if (m_bAddressChanged)
            {
                FieldList fieldList = new FieldList();
                m_entryPrint.Read(fieldList);

                Config config = new Config(m_database);
                try
                {
                    using (Obbera350 device = new Obbera350(config.Connection350, config.IsObbera314, (Country350)config.Country350, config.LogCommunication))
                    {
                        device.LogMessage += new LogEvent(this.OnLogMessage);
                        device.Connect();
                        device.CanID = 1;

                        for (int i = 0; i < fieldList.Count; i++)
                        {
                            String fieldName = fieldList.GetFieldName(i);
                            device.SetPrintText(System.Convert.ToInt32(fieldName) - 1, fieldList.GetField(i));
                        }
                    }

                    m_bAddressChanged = false;
                    Obbera.UI.Errors.Error.showInfo(m_rm, 17006);
                }
                catch (DeviceException ex)
                {
                    Obbera.UI.Errors.Error.showErrorText(m_rm, 17000, ex.Message);
                }
            }

            // Apply is disabled whether the write succeeded or not, and the next edit enables it
            // again.
            m_buttonApply.Enabled = false;
        }
        /// <summary>
        /// Loads the four owner values from Config into fields "1" to "4". The null check covers
        /// the entry mask being cleared by Deactivate.
        /// </summary>
        private void OnButtonOwnerClicked(object sender, EventArgs e)
        {
            if (m_entryPrint == null)
            {
                return;
            }

            Config config = new Config(m_database);

            FieldList fieldList = new FieldList();
            fieldList.AddField("1", config.OwnerCompany);
            fieldList.AddField("2", config.OwnerStreet);
            fieldList.AddField("3", config.OwnerCity);
            fieldList.AddField("4", config.OwnerHomepage);

            m_entryPrint.Fill(fieldList);
        }

        /// <summary>
        /// Raised by the entry mask after ReadAddress has hooked it up, so edits are possible only
        /// after a successful read.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            m_bAddressChanged = true;
            m_buttonApply.Enabled = true;
        }
        /// <summary>
        /// The address tab triggers the one-time text read. The clock tab reads the device time
        /// only while it is still unknown, and a failed read is ignored, so the label keeps showing
        /// "?".
        /// </summary>
        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            //	Infos aus dem Device lesen
            if (e.Tab == m_tabPageAddress.Tab)
            {
                this.ReadAddress();
            }
            if (e.Tab == m_tabPageClock.Tab)
            {
                if (m_dateTimeDevice != DateTime.MinValue)
                {
                    return;
                }

                Config config = new Config(m_database);
                try
                {
                    using (Obbera350 device = new Obbera350(config.Connection350, config.IsObbera314, (Country350)config.Country350, config.LogCommunication))
                    {
                        device.LogMessage += new LogEvent(this.OnLogMessage);
                        device.Connect();
                        device.CanID = 1;

                        m_dateTimeDevice = device.DateTime;
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// The time is advanced by one second per tick without asking the device, and is shown in
        /// the culture's general date and long time format.
        /// </summary>
        private void OnTimerTick(Object sender, EventArgs eventArgs)
        {
            if (m_dateTimeDevice != DateTime.MinValue)
            {
                m_dateTimeDevice = m_dateTimeDevice.AddSeconds(1);
                m_labelDateTimeValue.Text = m_dateTimeDevice.ToString("G");
            }
        }
    }
}
