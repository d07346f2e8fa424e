/*
 * Read-device module for the 320 that reuses the 330 read behaviour but opens the device through
 * the 320 factory with the 320 connection setting. The base's database and retry fields are
 * private, so this class keeps its own copies. Activate fills them before calling base activation.
 */
using System;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera330Factory = ElnoRex.Obbera330Factory;
using ElnoRex.Obbera330General;

namespace Obbera.Modul.Instrument
{
    /// <summary>
	/// Summary description for ReadDeviceObbera320.
	/// </summary>
	public class ReadDeviceObbera320 : ReadDeviceObbera330
	{		
		private Database _database;
		private bool _bBTRetry;

		public ReadDeviceObbera320()
		{			
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
            	m_programType = programType;
            	// Unlike the parent, the program type is recorded before the rights check, so it
            	// updates even when the module stays hidden.
            	return programType == ProgramType.Measure && config.IsObbera320 && (userRights & UserRights.Instruments) != 0;
		}

		public override int Activate(System.Windows.Forms.Panel panel, Database database)
		{
			_database = database;
			_bBTRetry = true;
			return base.Activate(panel, database);
		}

		public override String GetCategory()
		{	
			string text = string.Empty;
			// Only Measure yields a category; other program types give an empty string, which
			// matches ShowModul showing the module only in Measure.
			switch(m_programType)
			{
				case ProgramType.Measure:
					text = Localize.GetText(m_rm, "CategoryObbera320");
					break;
			}
			return text; 
		}	

		public override String GetName()
		{	
			return Localize.GetText(m_rm, "NameReadDevice"); 
		}

		public override int GetIndex()
		{	
			return 3161; 
		}

		public override System.Drawing.Bitmap GetBitmap()
		{				
			return (System.Drawing.Bitmap)(m_rm.GetObject("Obbera320ReadBitmap"));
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
		/// Sets the module to a inactive state 
		/// In this state the GUI-elements can not be addressed
		/// </summary>
		/// <returns>true if the module could be deactivated</returns>
		public override bool Deactivate()
		{
			return base.Deactivate();
		}

		protected override ElnoRex.Device OpenDevice()
		{
			Config config = new Config(_database);
			Obbera320Connection connection = (Obbera320Connection)Convert.ToInt32(config.getValue("Obbera320.Connection", ((int)Obbera320Connection.Default).ToString()));
			// The 320 value is converted by its number into the base's connection field, which the
			// base MSD check compares with Obbera330Connection.Default.
			base.connection = (Obbera330Connection)connection;
			if (connection != Obbera320Connection.BT)
				_bBTRetry = true;
			// A failed BT open blocks further factory calls until the next Activate or a non-BT
			// setting.
			if (_bBTRetry)
			{
				Obbera330 = Obbera330Factory.FactoryObbera320.CreateInstance(m_programType, connection, config.LogCommunication);
				if (Obbera330 == null)
					_bBTRetry = false;
				return Obbera330;
			}
			else
				return null;
		}
	}
}
