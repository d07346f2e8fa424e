/*
 * Base class and device tab for a tabbed configuration view of an Obbera560 device. TabPageConfig
 * gives tabs no-op defaults for Device, Connected and Apply, plus a ValuesChanged event raised
 * through OnValuesChanged. TabPageDevice lists the connected device's identity and clock, lets the
 * user set the device clock to the PC time, and refreshes the clock line once a second. Init must
 * run before Connected is set, and Device must be set before Connected becomes true.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using ElnoRex.Obbera560;
using Obbera.UI;
using Obbera.UI.Controls;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Shared;

namespace Obbera.Modul.Obbera560.TabPages
{
    abstract class TabPageConfig : UltraTab
    {
        /// <summary>
        /// Backing delegate for ValuesChanged; OnValuesChanged raises it with this tab as sender
        /// and does nothing when no handler is attached.
        /// </summary>
        private EventHandler m_eValuesChanged;
        public abstract void Init();
        public virtual ElnoRex.Obbera560.Obbera560 Device { get { return null; } set { } }
        public virtual Boolean Connected { set { } }
        public virtual event EventHandler ValuesChanged
        {
            add { m_eValuesChanged += value; }
            remove { m_eValuesChanged -= value; }
        }

        protected virtual void OnValuesChanged()
        {
            if (m_eValuesChanged != null)
                m_eValuesChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// By default a tab accepts without doing anything.
        /// </summary>
        public virtual Boolean Apply() { return true; }
    }

    class TabPageDevice : TabPageConfig
    {
        private ResourceManager m_rm;
        private Database m_database;
        private ElnoRex.Obbera560.Obbera560 m_device;
        private TDisplayList m_listDevice;
        private TButtonX m_buttonSynchronize;
        /// <summary>
        /// Polls the device clock every 1000 ms; Connected = true enables it and Connected = false
        /// disables it.
        /// </summary>
        private Timer m_timer;
        private Boolean m_bConnected;

        public TabPageDevice(ResourceManager rm, Database database)
        {
            m_rm = rm;
            m_database = database;

            Key = "Device";
            Text = Localize.GetText(m_rm, "Tab.Device.Text");

        }

        public override void Init()
        {
            TabPage.AutoScroll = true;
            m_listDevice = new TDisplayList();
            m_listDevice.Location = new Point(10, 10);
            TabPage.Controls.Add(m_listDevice);

            m_buttonSynchronize = new TButtonX(m_rm, "Synchronize");
            m_buttonSynchronize.Click += new EventHandler(OnSynchronizeClick);
            TabPage.Controls.Add(m_buttonSynchronize);

            m_timer = new Timer();
            m_timer.Interval = 1000;
            m_timer.Enabled = false;
            m_timer.Tick += new EventHandler(OnTimerTick);

            // Starts in the disconnected display, which needs the list and timer created above.
            Connected = false;

            TabPage.Resize += new EventHandler(OnResizePage);
            OnResizePage(this, EventArgs.Empty);
        }

        public override ElnoRex.Obbera560.Obbera560 Device
        {
            get { return m_device; }
            set { m_device = value; }
        }

        public override Boolean Connected
        {
            set
            {
                // False stops the clock polling and shows a single unknown line.
                m_bConnected = value;
                if (value == false)
                {
                    m_timer.Enabled = false;
                    m_listDevice.Clear();
                    m_listDevice.AddLine(m_rm.GetString("Label.Unknown.Text"), " ");
                    return;
                }

                try
                {
                    m_listDevice.Clear();
                    m_listDevice.AddLine(m_rm.GetString("Label.DeviceType.Text"), m_device.Name);
                    // The serial number is left-padded with zeros to 8 characters, e.g. 1234
                    // becomes 00001234.
                    m_listDevice.AddLine(m_rm.GetString("Label.SerialNumber.Text"), m_device.SerialNumber.ToString().PadLeft(8, '0'));
                    m_listDevice.AddLine(m_rm.GetString("Label.FirmwareVersion.Text"), m_device.FirmwareVersion);
                    m_listDevice.AddLine(m_rm.GetString("Label.FirmwareDate.Text"), m_device.FirmwareDate.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo));
                    m_listDevice.AddLine(m_rm.GetString("Label.DateTime.Text"), m_device.DateTime.ToString("G"));
                    // The list has grown, so the button moves below it again before polling
                    // starts; the first tick runs at once to fill the clock line.
                    OnResizePage(this, EventArgs.Empty);
                    m_timer.Enabled = true;
                    OnTimerTick(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    // A failed device read keeps the lines added so far and appends the error
                    // text; if it fails before the timer is enabled, the timer stays off.
                    m_listDevice.AddLine("Error", ex.Message);
                }
            }
        }

        private void OnResizePage(Object sender, EventArgs e)
        {
            m_buttonSynchronize.Left = m_listDevice.Left;
            // Keeps the button 15 pixels under the list.
            m_buttonSynchronize.Top = m_listDevice.Bottom + 15;
        }

        private void OnSynchronizeClick(Object sender, EventArgs e)
        {
            try
            {
                // Writes the current PC time to the device; failures show an error message instead
                // of propagating.
                m_device.DateTime = System.DateTime.Now;
            }
            catch (Exception ex)
            {
                Obbera.UI.Errors.Error.showErrorText(m_rm, 24010, ex.Message);
            }

        }

        private void OnTimerTick(Object sender, EventArgs eventArgs)
        {
            // Polls only while connected and while this tab is selected. The clock line is found
            // by the same label text used when it was added, and read errors are ignored so the
            // timer keeps running.
            if (m_bConnected && Selected)
            {
                try
                {
                    DateTime dt = m_device.DateTime;
                    m_listDevice.UpdateLine(m_rm.GetString("Label.DateTime.Text"), dt.ToString("G"));
                }
                catch { }
            }
        }
    }
}
