/*
 * Read-device module for the 324, shown only in Measure. Activate stores the database and program
 * type before base activation. OpenDevice builds the device from the stored 324 connection
 * settings, and MSD activation is offered only over a USB connection.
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
using ElnoRex.Obbera350_2010;

namespace Obbera.Modul.Instrument
{
	/// <summary>
	/// Summary description for ReadDeviceObbera324.
	/// </summary>
	public class ReadDeviceObbera324 : ReadDevice
	{
		private ResourceManager m_rm;
		private ProgramType m_programType;
		private Database m_database;

		public ReadDeviceObbera324() : base()
		{
			m_rm			= new ResourceManager("Obbera.Modul.Instrument.ModulInstrument", this.GetType().Assembly);
			Device			= TypeDevice.Obbera324;
		}

		protected override ElnoRex.Device OpenDevice()
		{
			Config config = new Config(m_database);
			Device			= TypeDevice.Obbera324;
			// A new device is created on every call from the current database settings, so
			// connection changes take effect at the next open.
			return new Obbera324(config.Connection324, config.LogCommunication, 0);
		}

		protected override string GetHeader()
		{
			return Localize.GetText(m_rm, "ReadDevice324");
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			if ((userRights & UserRights.Instruments) == 0)
				return false;
			// Hidden outside Measure; the program type is recorded only after the rights and
			// program type checks both pass.
			if (programType != ProgramType.Measure)
				return false;
			m_programType = programType;
			return(config.IsObbera324);
		}

		public override String GetCategory()
		{	
			return Localize.GetText(m_rm, "CategoryObbera324"); 
		}	

		public override String GetName()
		{	
			return Localize.GetText(m_rm, "NameReadDevice"); 
		}

		public override int GetIndex()
		{	
			return 3182; 
		}

		public override Bitmap GetBitmap()
		{				
			return (Bitmap)(m_rm.GetObject("Obbera324ReadBitmap"));
		}

		public override int Activate(Panel panel, Database database)
		{
			m_database = database;
			ProgramType = m_programType;
			return base.Activate(panel, database);
		}

		public override bool Deactivate()
		{
			return base.Deactivate();
		}

		/// <summary>
		/// Overloaded button pressed handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void OnButtonConfigureInstrumentClicked(Object sender, EventArgs e)
		{
			OnLinkModul(ModulIndex.ModulInstrument_ConfigureObbera324);
		}

		protected override bool IsActivatingMSDSupportedByDevice
		{
			get
			{
				// Reads the configuration anew on each get and relies on Activate having stored
				// the database.
				return (new Config(m_database).Connection324.Type == Obbera350ConnectionType.USB);
			}
		}
	}
}
