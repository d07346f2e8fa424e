/*
 * Defines a tab page tagged "EMailConfig". Its Init only turns on auto-scrolling, and its
 * SetConnection passes the connection state to the base class and enables the page only while
 * connected.
 */
using System.Resources;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using BrateVan;
using Obbera.UI.Controls;
using Obbera.UI.Admin;

using ElnoRex.Obbera350;
using Obbera.UI;
using Obbera.UI.Errors;

namespace Obbera.Modul.Obbera350.TabPages350Parallel    {
	class TabPageEMailConfig : TabPageObbera350Parallel {

        private ResourceManager m_rm = null;
        private ProgramType m_programType;
        private Database m_database;

		public TabPageEMailConfig(ResourceManager rm, ProgramType programType, Database database)    {

            m_rm = rm;
            m_programType = programType;
            m_database = database;

			Tag = "EMailConfig";

		}


		public override void Init(ConfigObbera350Parallel configObbera350Parallel)    {

			this.TabPage.AutoScroll = true;

        }


        public override void SetConnection(bool bConnected) {

			base.SetConnection(bConnected);
			// Called after the base class handles the new state, so the whole page is disabled
			// whenever the connection is lost.
			Enabled = bConnected;

		}

	}
}
