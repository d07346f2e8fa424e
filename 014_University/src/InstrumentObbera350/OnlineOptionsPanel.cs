/*
 * A panel with one pump check box whose every change is forwarded to Obbera350.PumpOn.
 * OnlineActive is kept only as the check box's disabled state, so setting it true greys the switch
 * out.
 */
using System.Windows.Forms;

namespace ElnoRex.Obbera350
{
    /// <summary>Online options of the 350: the pump switch, usable while no online measurement runs.</summary>
    public class OnlineOptionsPanel : Panel
    {
        private readonly Obbera350 m_obbera350;
        private readonly CheckBox m_checkPump = new CheckBox();

        public OnlineOptionsPanel(Obbera350 obbera350)
        {
            m_obbera350 = obbera350;
            m_checkPump.Text = "Pump";
            // Checked is set before the handler is attached, so building the panel sends no pump
            // command.
            m_checkPump.Checked = true;
            m_checkPump.CheckedChanged += delegate { m_obbera350.PumpOn(m_checkPump.Checked); };
            Controls.Add(m_checkPump);
            Height = m_checkPump.Height;
        }

        public bool OnlineActive
        {
            get { return !m_checkPump.Enabled; }
            set { m_checkPump.Enabled = !value; }
        }
    }
}
