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

namespace Obbera.Modul.Instrument
{
	/// <summary>
	/// Summary description for ModulReadDeviceObbera312.
	/// </summary>
	public class ReadDeviceObbera312 : ReadDevice
	{
		private ResourceManager m_rm;
		private ProgramType m_programType;

		public ReadDeviceObbera312() : base()
		{
			m_rm			= new ResourceManager("Obbera.Modul.Instrument.ModulInstrument", this.GetType().Assembly);
			Device			= TypeDevice.Obbera312;
		}

		/// <summary>
		/// Shown for every program type when IsObbera312. m_programType is updated only with
		/// Instruments rights.
		/// </summary>
		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			if ((userRights & UserRights.Instruments) == 0)
				return false;
			m_programType = programType;
			return(config.IsObbera312);
		}

		public override String GetCategory()
		{	
			return Localize.GetText(m_rm, "CategoryObbera312"); 
		}	

		public override String GetName()
		{	
			return Localize.GetText(m_rm, "NameReadDevice"); 
		}

		public override int GetIndex()
		{	
			return 3052; 
		}

		public override Bitmap GetBitmap()
		{				
			return (Bitmap)(m_rm.GetObject("Obbera312ReadBitmap"));
		}
		
		/// <summary>
		/// Sets the module to an active state 
		/// In this state the GUI-elements can be addressed
		/// </summary>
		public override int Activate(Panel panel, Database database)
		{
			// Passes the type from the last ShowModul call to the base, so ShowModul must run
			// before Activate.
			ProgramType = m_programType;
			return base.Activate(panel, database);
		}

		/// <summary>
		/// Sets the module to a inactive state 
		/// In this state the GUI-elements can not be addressed
		/// </summary>
		/// <returns>true if the module could be deactivated</returns>
		public override bool Deactivate()
		{
			return base.Deactivate();
		}
	}
}
