/*
 * Load-device module for the 330/380 configuration. It reuses the 330 device opening and
 * connection rule, and differs in visibility, category, icon, index and configuration target.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using DalmeRex;
using ElnoRex;
using Obbera330GeneralUI = ElnoRex.Obbera330General;
using ElnoRex.Obbera330Factory;

namespace Obbera.Modul.Instrument
{
	/// <summary>
	/// Summary description for LoadDeviceObbera330380.
	/// </summary>
	public class LoadDeviceObbera330380 : LoadDeviceObbera330
	{	
		public LoadDeviceObbera330380()
		{			
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			// ShowModulParent is evaluated last, so the program type is recorded only when Measure
			// and both configuration flags already hold.
			return (programType == ProgramType.Measure && config.IsObbera330_380 && config.IsObbera330_380_Allowed && ShowModulParent(programType, userRights, config));
		}

		public override String GetCategory()
		{	
			return Localize.GetText(m_rm, "CategoryObbera330380"); 
		}	

		public override String GetName()
		{	
			return Localize.GetText(m_rm, "NameLoadDevice"); 
		}

		public override int GetIndex()
		{	
			return 3381; 
		}

		public override Bitmap GetBitmap()
		{				
			return (Bitmap)(m_rm.GetObject("Obbera330380LoadBitmap"));
		}

		/// <summary>
		/// Overloaded button pressed handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void OnButtonConfigureInstrumentClicked(Object sender, EventArgs e)
		{
			OnLinkModul(ModulIndex.ModulInstrument_ConfigureObbera330380);
		}

		public override bool IsConnectionAllowed()
		{
			return base.IsConnectionAllowed();
		}
	}
}
