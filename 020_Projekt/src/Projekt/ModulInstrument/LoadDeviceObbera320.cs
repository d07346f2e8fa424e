using System;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera330Factory = ElnoRex.Obbera330Factory;
using ElnoRex.Obbera330General;

namespace Obbera.Modul.Instrument
{
	/// <summary>
	/// Summary description for LoadDeviceObbera320.
	/// </summary>
	public class LoadDeviceObbera320 : LoadDeviceObbera330
	{		
		private Database _database;
		private bool m_bBTRetry;

		public LoadDeviceObbera320()
		{			
			Device = TypeDevice.Obbera320;
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			// Stored before the check, unlike the parent, so it follows every call even when false
			// is returned.
			m_programType = programType;
			return programType == ProgramType.Measure && config.IsObbera320 && (userRights & UserRights.Instruments) != 0;
		}

		public override String GetCategory()
		{	
			return Localize.GetText(m_rm, "CategoryObbera320"); 
		}	

		public override String GetName()
		{	
			return Localize.GetText(m_rm, "NameLoadDevice"); 
		}

		public override int GetIndex()
		{	
			return 3160; 
		}

		public override System.Drawing.Bitmap GetBitmap()
		{				
			return (System.Drawing.Bitmap) m_rm.GetObject("Obbera320LoadBitmap");
		}

		/// <summary>
		/// Overloaded button pressed handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void OnButtonConfigureInstrumentClicked(Object sender, EventArgs e)
		{
			OnLinkModul(ModulIndex.ModulInstrument_ConfigureObbera320);
		}

		/// <summary>
		/// Sets the module to an active state 
		/// In this state the GUI-elements can be addressed
		/// </summary>
		public override int Activate(System.Windows.Forms.Panel panel, Database database)
		{
			// Own copies of the database and retry flag, because OpenDevice below reads these
			// instead of the parent's private fields.
			_database = database;
			m_bBTRetry = true;
			return base.Activate(panel, database);
		}

		protected override ElnoRex.Device OpenDevice()
		{
			Config config = new Config(_database);
			// The setting is a stored integer. A missing key yields Default, and a non-numeric
			// value makes Convert.ToInt32 throw.
			Obbera320Connection connection = (Obbera320Connection)Convert.ToInt32(config.getValue("Obbera320.Connection", ((int)Obbera320Connection.Default).ToString()));
			// Only Bluetooth stops retrying. After one failed BT creation, further calls return
			// null without trying until Activate resets the flag or the setting leaves BT.
			if (connection != Obbera320Connection.BT)
				m_bBTRetry = true;
			if (m_bBTRetry)
			{
				// Assigned through the parent property so the parent's fuel list and name checks
				// see the 320 instance.
				Obbera330 = Obbera330Factory.FactoryObbera320.CreateInstance(m_programType, connection, config.LogCommunication);
				if (Obbera330 == null)
					m_bBTRetry = false;
				return Obbera330;
			}
			else
				return null;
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
