/*
 * Keeps the device's OnlineValuesFreshAir flag in step with a single check box. The constructor
 * loads the flag into the box, and each change of the box writes the new state back to the device.
 * ClosePanel detaches the handler so later changes of the box no longer reach the device.
 */
using System;
using System.Windows.Forms;

namespace Obbera.Modul.Obbera350_2010
{
    /// <summary>Online options of the 350-2010: whether online values are also read during fresh air.</summary>
    public class OnlineOptionsPanel : Panel
    {
        private readonly ElnoRex.Obbera350_2010.Obbera350_2010 m_device;
        private readonly CheckBox m_checkFreshAir = new CheckBox();

        public OnlineOptionsPanel(ElnoRex.Obbera350_2010.Obbera350_2010 device)
        {
            m_device = device;
            m_checkFreshAir.Text = "Values during fresh air";
            m_checkFreshAir.AutoSize = true;
            // Checked is set before the handler is attached, so loading the current value does not
            // write it back to the device.
            m_checkFreshAir.Checked = device.OnlineValuesFreshAir;
            m_checkFreshAir.CheckedChanged += OnFreshAirChanged;
            Controls.Add(m_checkFreshAir);
            Height = m_checkFreshAir.Height;
        }

        private void OnFreshAirChanged(object sender, EventArgs e)
        {
            m_device.OnlineValuesFreshAir = m_checkFreshAir.Checked;
        }

        public void ClosePanel()
        {
            m_checkFreshAir.CheckedChanged -= OnFreshAirChanged;
        }
    }
}
