/*
 * Read-device module for the 330 family and base for related readers, which share its resources,
 * program type, device property and connection field. ShowModul records the program type used
 * later by GetCategory and OpenDevice. OpenDevice keeps the connection kind so the MSD check can
 * read it. Location data read from the device is copied into a field list as text.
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
using Obbera330Factory = ElnoRex.Obbera330Factory;
using ElnoRex.Obbera330General;

namespace Obbera.Modul.Instrument
{
	/// <summary>
	/// Summary description for ReadDeviceObbera330.
	/// </summary>
	public class ReadDeviceObbera330 : ReadDevice
	{
		protected ResourceManager m_rm;
		protected ProgramType m_programType;
		private Database m_database;
		private bool m_bBTRetry;
		private Obbera330General m_obbera330;
		/// <summary>
		/// Set by OpenDevice here or in a subclass; read by IsActivatingMSDSupportedByDevice, so it
		/// holds the connection of the most recent open.
		/// </summary>
		protected Obbera330Connection connection;

		public ReadDeviceObbera330() : base()
		{
			m_rm			= new ResourceManager("Obbera.Modul.Instrument.ModulInstrument", this.GetType().Assembly);
			Device			= TypeDevice.Obbera330;
		}

		protected Obbera330General Obbera330
		{
			get { return m_obbera330; }
			set { m_obbera330 = value; }
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			return (ShowModulParent(programType, userRights, config) && config.IsObbera330);
		}

		protected bool ShowModulParent(ProgramType programType, UserRights userRights, Config config)
		{
			if ((userRights & UserRights.Instruments) == 0)
				return false;
			m_programType = programType;
			return true;
		}

		public override String GetCategory()
		{	
			string text = string.Empty;
			switch(m_programType)
			{
				case ProgramType.Materialflow:
					text = Localize.GetText(m_rm, "CategoryObbera335");
					break;

				case ProgramType.Measure:
				default:
					text = Localize.GetText(m_rm, "CategoryObbera330");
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
			return 3304; 
		}

		public override Bitmap GetBitmap()
		{				
			return (Bitmap)(m_rm.GetObject("Obbera330ReadBitmap"));
		}

		public override int Activate(Panel panel, Database database)
		{
			m_database = database;
			m_bBTRetry = true;
			ProgramType = m_programType;
			return base.Activate(panel, database);
		}

		public override bool Deactivate()
		{
			return base.Deactivate();
		}

		protected override ElnoRex.Device OpenDevice()
		{
			Config config = new Config(m_database);
			// The stored integer text is cast to the enum; a missing key falls back to the number
			// of Default.
			connection = (Obbera330Connection)Convert.ToInt32(config.getValue("Obbera330.Connection", ((int)Obbera330Connection.Default).ToString()));
			if (connection != Obbera330Connection.BT)
				m_bBTRetry = true;
			// After a failed BT open, further calls return null without the factory until Activate
			// re-arms the flag or the setting is no longer BT.
			if (m_bBTRetry)
			{
				Obbera330 = Obbera330Factory.FactoryObbera330.CreateInstance(m_programType, connection, config.LogCommunication);
				if (Obbera330 == null)
					m_bBTRetry = false;
				return Obbera330;
			}
			else
				return null;
		}
		
		/// <summary>
		/// Numeric values are written with ToString, so their format follows the current culture; a
		/// null fuel becomes an empty string so the field is always set.
		/// </summary>
		protected override void GetLocationDataIntoFieldList(ref FieldList fieldsSystem, LocationDescr loc)
		{
			fieldsSystem.SetField("CrossSectionType", loc.CrossSectionType.ToString());
			fieldsSystem.SetField("CrossDimA", loc.CrossDimA.ToString());
			fieldsSystem.SetField("CrossDimB", loc.CrossDimB.ToString());
			fieldsSystem.SetField("PitotFactor", loc.PitotFactor.ToString());
			fieldsSystem.SetField("OffsetFactor", loc.OffsetFactor.ToString());
			fieldsSystem.SetField("TempAmbAir", loc.TempAmbAir.ToString());
			fieldsSystem.SetField("HumAmbAir", loc.HumAmbAir.ToString());
			fieldsSystem.SetField("DewpAmbAir", loc.DewpAmbAir.ToString());
			fieldsSystem.SetField("AbsPressure", loc.AbsPressure.ToString());
			if (loc.Fuel != null)
				fieldsSystem.SetField("FurnaceFuel", loc.Fuel);
			else
				fieldsSystem.SetField("FurnaceFuel", string.Empty);
		}

		public override bool IsConnectionAllowed()
		{
			bool allowed = true;
			String text = Obbera330.Name;

			bool is335_340 = (text == "obbera 335" || text == "obbera 340");
			// A 335 or 340, matched by exact name, is allowed only in Materialflow; any other name
			// is allowed everywhere.
			if (is335_340)
				allowed = is335_340 && m_programType == ProgramType.Materialflow;

			return allowed;
		}

		protected override bool IsActivatingMSDSupportedByDevice
		{
			get
			{
				// Gives false until a device is open; otherwise MSD activation needs the Default
				// connection and a device type other than Obbera330.
				return (Obbera330 != null && connection == Obbera330Connection.Default && (int)Obbera330.DeviceType != TypeDevice.Obbera330);
			}
		}

		public override bool SetDeviceToNullAfterExceptionOccured
		{
			get { return true; }
		}
	}
}
