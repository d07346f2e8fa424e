using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Obbera.UI.Controls;

namespace ElnoRex.BluetoothWizard
{
    /// <summary>
    /// ok means the wizard may go on; the wizard enables Next only when ok is true and the state is
    /// Devices.
    /// </summary>
    internal delegate void BTStateChangedEventHandler(TabPageBTWizard page, bool ok, BTState state, int progress);

    /// <summary>
    /// A page of the Bluetooth wizard: a tab of the wizard's tab control sharing the wizard's list, info box, progress bar and refresh button.
    /// </summary>
    internal abstract class TabPageBTWizard : UltraTab
    {
        protected internal ResourceManager m_rm;
        protected internal wcl.wclAPI m_wclAPI;

        /// <summary>Raised when the page's state changes (ok: the wizard may go on).</summary>
        public event BTStateChangedEventHandler StateChanged;

        /// <summary>
        /// Receives the wizard's shared controls; the wizard calls it once, before attaching
        /// StateChanged.
        /// </summary>
        public abstract void Init(ListView listView, TInfoBox infoBox, ProgressBar progressBar, TButtonX buttonRefresh);

        /// <summary>Called by the wizard's timer once a second.</summary>
        public abstract void OnTimer();

        protected void OnStateChanged(bool ok, BTState state, int progress)
        {
            // Raising the event with no subscriber does nothing.
            if (StateChanged != null)
                StateChanged(this, ok, state, progress);
        }
    }
}
