using System;
using System.Windows.Forms;
using System.Drawing;
using Obbera.UI.Controls;

namespace ElnoRex.BluetoothWizard
{
    /// <summary>
    /// Tab page to connect the instrument to PC.
    /// </summary>
    internal class TabPagePC : TabPageBTWizard
    {
        #region Private data

        TInfoBox m_infoBox;
        ListView m_listView;
        ProgressBar m_progressBar;
        TButtonX m_buttonRefresh;
        /// <summary>
        /// The bluetooth instrument, of which the wizard is shown
        /// </summary>
        BluetoothInstrument m_bluetoothInstrument;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        public TabPagePC(System.Resources.ResourceManager rm, BluetoothInstrument bluetoothInstrument)
        {
            m_rm = rm;
            m_bluetoothInstrument = bluetoothInstrument;

            Text = SydaTia.Localize.GetText(m_rm, "Tab.PC.Text");
        }
        #endregion

        #region TabPageBTWizard override

        /// <summary>
        /// Initialization.
        /// </summary>
        public override void Init(ListView listView, TInfoBox infoBox, ProgressBar progressBar, TButtonX buttonRefresh)
        {
            m_infoBox = infoBox;
            m_listView = listView;
            m_progressBar = progressBar;
            m_buttonRefresh = buttonRefresh;

            TabControl.SelectedTabChanged += OnSelectedTabChanged;
            TabPage.Resize += OnResizePage;
            // Lays out the controls once now, before the first Resize event arrives.
            OnResizePage(this, EventArgs.Empty);
        }

        /// <summary>
        /// On resize event.
        /// </summary>
        private void OnResizePage(object sender, EventArgs e)
        {
            m_listView.Width = TabPage.Width - 24;
            m_infoBox.Width = m_listView.Width;
            m_progressBar.Width = m_infoBox.Width;
            // Layout runs bottom-up: progress bar 15 px above the page bottom, info box 15 px
            // above it, list view filling the rest. Example: page 500x400, bar height 20, info
            // height 50, list top 10 gives widths 476, bar top 365, info top 300, list height 275.
            m_progressBar.Top = TabPage.Height - 15 - m_progressBar.Height;
            m_infoBox.Top = m_progressBar.Top - m_infoBox.Height - 15;
            m_listView.Height = m_infoBox.Top - 15 - m_listView.Top;
        }

        /// <summary>
        /// On timer event.
        /// </summary>
        /// <remarks>Timer is used, to switch the info box icon and text color,
        /// because the Bluetooth initialization takes time to be performed.
        /// Also check, if Bluetooth stack enabled in Bluetooth system preferences, if not then show info box message.</remarks>
        public override void OnTimer()
        {
            // Ticks for other pages are ignored, so only the visible page updates the shared info
            // box.
            if (!Selected)
                return;

            // Nothing changes while the Bluetooth API is inactive, so the previous text and icon
            // stay shown.
            if (m_wclAPI.Active)
            {
                if (m_wclAPI.IsTransportExists(wcl.wclTransport.wctBluetooth))
                {
                    m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Info.BluetoothOK.Text");
                    m_infoBox.Icon = (Icon)m_rm.GetObject("InfoOK.Icon");
                    BTState state = BTState.None;
                    // A zero instrument leaves the state at None, so the wizard is not moved on to
                    // the devices state.
                    if (m_bluetoothInstrument != 0)
                        state = BTState.Devices;
                    if (TabControl.SelectedTab == this)
                        OnStateChanged(true, state, 0);
                }
                else
                {
                    m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Info.BluetoothFailed.Text");
                    m_infoBox.Icon = (Icon)m_rm.GetObject("InfoError.Icon");
                    if (TabControl.SelectedTab == this)
                        OnStateChanged(false, BTState.None, 0);
                }
                TabPage.Refresh();
            }
        }

        /// <summary>
        /// On changing selected tab.
        /// </summary>
        private void OnSelectedTabChanged(Object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
            if (e.PreviousSelectedTab == this)
            {
                // Leaving the page resets the shared info box to the neutral icon.
                m_infoBox.Icon = (Icon)m_rm.GetObject("Info.Icon");
            }
            if (e.Tab == this)
            {
                // On entering, only the info box is shown and refresh stays disabled until a timer
                // tick reports the Bluetooth state.
                m_listView.Hide();
                m_infoBox.Show();
                m_progressBar.Hide();
                m_buttonRefresh.Enabled = false;
            }
        }

        #endregion
    }
}
