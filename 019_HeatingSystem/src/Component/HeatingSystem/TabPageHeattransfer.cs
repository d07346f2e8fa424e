/*
 * Data-entry tab page for the heat-transfer part of the check, bound to form 2012. Apart from its
 * tag and form ID, it adds no behaviour to the base page, and its State passes straight through.
 */
using System;
using Infragistics.Win.UltraWinTabControl;
using System.Resources;
using DalmeRex;
using BrateVan;
using SydaTia;
using Obbera.Const;
using System.Windows.Forms;
using Obbera.UI.Errors;
using ElnoRex.Obbera330General;
using ElnoRex.Obbera330Factory;
using ElnoRex;
using Modultypes.HeatingSystem;

namespace Obbera.Modul.HeatingSystem
{
	class TabPageHeattransfer : TabPageDataEntry
	{
		Database m_database;
		ResourceManager m_rm;
		ProgramType m_programType;
		string m_strSystemID;
	
		public TabPageHeattransfer(Database database, ResourceManager rm, string strSystemID, ProgramType programType) : base( database, rm, strSystemID, programType )
		{
			m_database	= database;
			m_rm		= rm;
			m_strSystemID		= strSystemID;
			m_programType = programType;
			Tag				= "HeattransferHeatingcheck";
			FormularID = 2012;

		}

		public override void Init()
		{
			base.Init();

			// The handler is also run once immediately, so the initial layout does not wait for a
			// resize.
			TabPage.Resize		+= new EventHandler(OnResizePage);
			OnResizePage( this, EventArgs.Empty );
		}

		private void OnResizePage(object sender, EventArgs e)
		{
		}

		public override HeatingcheckState State
		{
			get
			{
				return base.State;
			}
		}
	}
}
