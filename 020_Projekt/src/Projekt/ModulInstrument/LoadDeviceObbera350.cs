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
	/// Summary description for ModulLoadDeviceObbera350.
	/// </summary>
	public class LoadDeviceObbera350 : LoadDevice
	{
		private ResourceManager m_rm;
		private ProgramType m_programType;

		public LoadDeviceObbera350() : base()
		{
			m_rm			= new ResourceManager("Obbera.Modul.Instrument.ModulInstrument", this.GetType().Assembly);
			Device			= TypeDevice.Obbera350;
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			// The base check comes first. After it, only Materialflow with IsObbera350 shows the
			// module, and the program type is stored only once rights pass.
			if (!base.ShowModul(programType, userRights, config))
				return false;
			if ((userRights & UserRights.Instruments) == 0)
				return false;
			m_programType = programType;
			return(m_programType == ProgramType.Materialflow && config.IsObbera350);
		}

		public override String GetCategory()
		{	
			return Localize.GetText(m_rm, "CategoryObbera350"); 
		}	

		public override String GetName()
		{	
			return Localize.GetText(m_rm, "NameLoadDevice"); 
		}

		public override int GetIndex()
		{	
			return 3510; 
		}

		public override Bitmap GetBitmap()
		{				
			return (Bitmap)(m_rm.GetObject("LoadDevice350Bitmap"));
		}

        public override bool IsEnabled()
        {
            // Csv, File, Image and Bluetooth connections disable loading; any other type falls
            // through to the base decision.
            try
            {
                Obbera350Connection connection350 = Config.Connection350;
                if (connection350.Type == Obbera350ConnectionType.Csv)
                    return false;
                if (connection350.Type == Obbera350ConnectionType.File)
                    return false;
                if (connection350.Type == Obbera350ConnectionType.Image)
                    return false;
                if (connection350.Type == Obbera350ConnectionType.Bluetooth)
                    return false;
            }
            catch
            {
            }
            // Also reached when reading Connection350 throws, since the exception is swallowed and
            // the base decides.
            return base.IsEnabled();
        }

		/// <summary>
		/// Sets the module to an active state 
		/// In this state the GUI-elements can be addressed
		/// </summary>
		public override int Activate(Panel panel, Database database)
		{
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
