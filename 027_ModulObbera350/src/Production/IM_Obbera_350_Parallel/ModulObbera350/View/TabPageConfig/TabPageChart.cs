/*
 * A chart tab page that turns on scrolling in Init and stays disabled whatever connection state it
 * is given.
 */
using System.Resources;
using System.Windows.Forms;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
    internal class TabPageChart : TabPageObbera350Parallel
    {
        private ResourceManager m_rm;
        public TabPageChart(ResourceManager rm)
        {
            m_rm = rm;
            Tag = "Chart";
        }
        public override void Init(ConfigObbera350Parallel configObbera350Parallel)
        {
            TabPage.AutoScroll = true;
        }
        public override void SetConnection(bool bConnected)
        {
            base.SetConnection(bConnected);
            // The base call still stores the state, but the tab is disabled either way.
            this.Enabled = false;
        }
    }
}
