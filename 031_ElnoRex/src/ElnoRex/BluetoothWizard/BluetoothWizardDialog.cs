/*
 * Runs a two-tab wizard. On the PC tab the shared timer calls TabPagePC once a second, and its
 * StateChanged reports decide whether Next is enabled. Next then switches to the instrument tab,
 * and selecting that tab starts a device search on the first radio. Once a device is picked, Next
 * (now labelled Connect) pairs it, reads its services and connects BluetoothClient to the first
 * service. Only a successful connection closes the dialog with OK. The list, info box, progress
 * bar and refresh button are created here and lent to the PC page through Init.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using ElnoRex.BluetoothWizard;
using Infragistics.Win.UltraWinTabControl;
using Obbera.UI;
using Obbera.UI.Controls;
using wcl;

namespace ElnoRex
{
    /// <summary>
    /// Bluetooth wizard of BTManager: checks the PC's radio (TabPagePC), looks for the instruments, pairs the chosen one and connects
    /// BluetoothClient to its serial port service; BTManager then saves the connection.
    /// </summary>
    public class BluetoothWizardDialog : Form
    {
        private readonly ResourceManager m_rm = new ResourceManager("ElnoRex.BluetoothWizard.BluetoothWizard", typeof(BluetoothWizardDialog).Assembly);
        private readonly BluetoothInstrument m_bluetoothInstrument;
        private readonly wclAPI m_wclAPI;
        private readonly UltraTabControl m_tabControl = new UltraTabControl();
        private readonly TabPagePC m_pagePC;
        private readonly UltraTab m_pageInstrument;
        private readonly ListView m_listView = new ListView();
        private readonly TInfoBox m_infoBox = new TInfoBox();
        private readonly ProgressBar m_progressBar = new ProgressBar();
        private readonly TButtonX m_buttonRefresh, m_buttonNext, m_buttonCancel;
        private readonly Timer m_timer = new Timer();
        /// <summary>
        /// FindInstruments sets the radio, and OnButtonNext uses it for pairing, service listing
        /// and the connection. A search that finds no radio leaves the earlier value in place.
        /// </summary>
        private wclBluetoothRadio m_radio;

        public BluetoothWizardDialog(BluetoothInstrument bluetoothInstrument, wclAPI wclAPI)
        {
            m_bluetoothInstrument = bluetoothInstrument;
            m_wclAPI = wclAPI;
            // The client is created up front, so the property is not null even when the dialog is
            // cancelled.
            BluetoothClient = new wclClient();

            Text = SydaTia.Localize.GetText(m_rm, "Dialog.Text");
            Font = UIDefaults.DialogFont;
            ClientSize = new Size(480, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;

            m_buttonRefresh = new TButtonX(m_rm, "Refresh");
            m_buttonNext = new TButtonX(m_rm, "Next");
            m_buttonCancel = new TButtonX(m_rm, "Cancel");
            // Cancel closes the dialog through its DialogResult, and making it the CancelButton
            // lets Escape do the same.
            m_buttonCancel.DialogResult = DialogResult.Cancel;
            CancelButton = m_buttonCancel;
            m_buttonNext.Enabled = false;
            // The buttons are laid out from the bottom-right corner with 12-pixel margins: Cancel
            // first, Next 8 pixels to its left, and Refresh at the left edge of the same row. The
            // tab control fills the space above them.
            m_buttonCancel.Location = new Point(ClientSize.Width - m_buttonCancel.Width - 12, ClientSize.Height - m_buttonCancel.Height - 12);
            m_buttonNext.Location = new Point(m_buttonCancel.Left - m_buttonNext.Width - 8, m_buttonCancel.Top);
            m_buttonRefresh.Location = new Point(12, m_buttonCancel.Top);
            m_tabControl.Bounds = new Rectangle(12, 12, ClientSize.Width - 24, m_buttonCancel.Top - 24);
            Controls.AddRange(new Control[] { m_tabControl, m_buttonRefresh, m_buttonNext, m_buttonCancel });

            m_listView.View = View.Details;
            m_listView.FullRowSelect = true;
            m_listView.MultiSelect = false;
            m_listView.Columns.Add(SydaTia.Localize.GetText(m_rm, "Column.Name.Text"), 200);
            m_listView.Columns.Add(SydaTia.Localize.GetText(m_rm, "Column.Address.Text"), 180);
            m_listView.Location = new Point(12, 12);
            m_infoBox.Location = new Point(12, 12);
            m_infoBox.Height = 60;

            // The wclAPI is handed to the page through its field before Init runs and before the
            // first timer tick.
            m_pagePC = new TabPagePC(m_rm, bluetoothInstrument);
            m_pagePC.m_wclAPI = wclAPI;
            m_pageInstrument = new UltraTab("Instrument", SydaTia.Localize.GetText(m_rm, "Tab.Instrument.Text"));
            m_tabControl.Tabs.Add(m_pagePC);
            m_tabControl.Tabs.Add(m_pageInstrument);
            m_pageInstrument.TabPage.Controls.AddRange(new Control[] { m_listView, m_progressBar });
            m_pagePC.TabPage.Controls.Add(m_infoBox);
            m_pagePC.Init(m_listView, m_infoBox, m_progressBar, m_buttonRefresh);
            m_pagePC.StateChanged += OnStateChanged;
            m_tabControl.SelectedTabChanged += OnSelectedTabChanged;
            // The tab-change handler is already attached, but it ignores every tab except the
            // instrument tab, so selecting the PC tab here starts no search.
            m_tabControl.SelectedTab = m_pagePC;

            m_buttonRefresh.Click += delegate { FindInstruments(); };
            m_buttonNext.Click += OnButtonNext;
            // While the PC tab is selected the list never enables Next; on that tab only the
            // page's StateChanged reports can enable it.
            m_listView.SelectedIndexChanged += delegate { m_buttonNext.Enabled = !m_pagePC.Selected && m_listView.SelectedItems.Count > 0; };
            m_timer.Interval = 1000;
            m_timer.Tick += delegate { m_pagePC.OnTimer(); };
            // Load runs one check at once so the PC page does not wait a second for its first
            // state, and the timer then repeats the check. FormClosed stops the timer so no tick
            // reaches a closed form.
            Load += delegate { m_pagePC.OnTimer(); m_timer.Start(); };
            FormClosed += delegate { m_timer.Stop(); };
        }

        /// <summary>The client that is connected to the instrument when the wizard closes with OK.</summary>
        public wclClient BluetoothClient { get; private set; }

        /// <summary>The instrument's address on its CAN bus (0: the instrument that answers the radio).</summary>
        public uint Address { get; private set; }

        private void OnStateChanged(TabPageBTWizard page, bool ok, BTState state, int progress)
        {
            // Next is enabled only when the page reports ok together with the Devices state; any
            // other report disables it.
            m_buttonNext.Enabled = ok && state == BTState.Devices;
        }

        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            // Each switch to the instrument tab replaces the info box with the list and progress
            // bar, sizes them to the tab page, renames Next to Connect and starts a new search.
            if (e.Tab != m_pageInstrument)
                return;
            m_infoBox.Hide();
            m_listView.Show();
            m_progressBar.Show();
            m_listView.Width = m_progressBar.Width = m_pageInstrument.TabPage.Width - 24;
            m_listView.Height = m_pageInstrument.TabPage.Height - 60;
            m_progressBar.Location = new Point(12, m_listView.Bottom + 12);
            m_buttonRefresh.Enabled = true;
            m_buttonNext.Text = SydaTia.Localize.GetText(m_rm, "Button.Connect.Text");
            FindInstruments();
        }

        /// <summary>Looks with the first radio for the instruments in reach and lists them.</summary>
        private void FindInstruments()
        {
            // The list is cleared and Next disabled first, so a failed radio lookup leaves an
            // empty list with nothing to connect.
            m_listView.Items.Clear();
            m_buttonNext.Enabled = false;
            var radios = new wclBluetoothRadios();
            var discovery = new wclBluetoothDiscovery();
            if (discovery.EnumRadios(radios) != wclErrors.WCL_E_SUCCESS || radios.Count == 0)
                return;
            m_radio = radios[0];
            m_progressBar.Value = 0;
            var devices = new wclBluetoothDevices();
            discovery.Discovery(m_radio, 10, devices);
            for (uint i = 0; i < devices.Count; i++)
            {
                string name = string.Empty;
                devices[i].GetName(m_radio, ref name);
                // The device object is stored in the item's Tag, so OnButtonNext can pair and
                // connect the exact device the user picked.
                m_listView.Items.Add(new ListViewItem(new[] { name, devices[i].Address }) { Tag = devices[i] });
            }
            m_progressBar.Value = 100;
        }

        private void OnButtonNext(object sender, EventArgs e)
        {
            if (m_pagePC.Selected)
            {
                m_tabControl.SelectedTab = m_pageInstrument;
                return;
            }
            if (m_listView.SelectedItems.Count == 0)
                return;
            var device = (wclBluetoothDevice)m_listView.SelectedItems[0].Tag;
            var services = new wclBluetoothServices();
            // Each later step runs only if the previous one returned WCL_E_SUCCESS, so the error
            // code of the first failing call is the one reported below.
            int result = device.Pair(m_radio, "0000");
            if (result == wclErrors.WCL_E_SUCCESS)
                result = device.EnumServices(m_radio, services, null);
            if (result == wclErrors.WCL_E_SUCCESS && services.Count > 0)
            {
                BluetoothClient.BluetoothParams.Radio = m_radio;
                BluetoothClient.BluetoothParams.Address = device.Address;
                BluetoothClient.BluetoothParams.Service = services[0].Uuid;
                BluetoothClient.Transport = wclTransport.wclTransportBluetooth;
                result = BluetoothClient.Connect();
            }
            if (result != wclErrors.WCL_E_SUCCESS)
            {
                m_infoBox.Text = wclErrors.wclGetErrorMessage(result);
                MessageBox.Show(this, SydaTia.Localize.GetText(m_rm, "Info.ConnectFailed.Text") + " (" + wclErrors.wclGetErrorMessage(result) + ")", Text);
                return;
            }
            // Pairing and service listing can both succeed and still return no services. In that
            // case no connection was tried and result still reads success, so this check keeps the
            // dialog from closing with OK.
            if (services.Count == 0)
            {
                MessageBox.Show(this, SydaTia.Localize.GetText(m_rm, "Info.ConnectFailed.Text"), Text);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
