/*
 * Adapts the shared online measurement module to the obbera324 instrument. It decides whether the
 * module is offered, supplies its category, name, index and icon from the module's resource set,
 * and opens the device from the database connection settings. ShowModul stores the program type
 * and user rights that the parameterless Activate later forwards, so ShowModul must run before
 * Activate for those values to be set.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using Obbera;
using SydaTia;
using Obbera.UI;
using Obbera.UI.Charts;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using ElnoRex.Obbera330Factory;
using ElnoRex.FluegasMatrix;
using DB = DalmeRex;
using Obbera.Modul;
using Obbera.UI.Controls;
using NValidate.Framework;

namespace Obbera.Modul.Measurement
{
    public class OnlineMeasurementObbera324 : OnlineMeasurement
	{		
		#region Fields
		
		private System.Resources.ResourceManager m_rm;

        private SydaTia.ProgramType m_programType;

        private UserRights m_userRights;
		
		#endregion

		
		#region Construction & Destruction

		public OnlineMeasurementObbera324() : base()
		{
			m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement", GetType().Assembly);
			this.Device = SydaTia.DevType.IsObbera324;
		}

		#endregion
		
		
		#region IMsaModul Members

		protected override ElnoRex.Device OpenDevice()
		{
            // Device is set again before the connection is built, and communication logging comes
            // from the same configuration.
            this.Device = SydaTia.DevType.IsObbera324;
			Config config = new Config(m_database);

            return new Obbera324(config.Connection324, config.LogCommunication, 0);
		}

		public override bool ShowModul(SydaTia.ProgramType programType, UserRights userRights, Config config)
		{
			// The module is hidden unless the rights include the Modul flag and the program type
			// is PTessV3. Only then are the type and rights stored.
			if ((userRights & UserRights.Modul) == 0)
				return false;

            if (programType != SydaTia.ProgramType.PTessV3)
                return false;

			m_programType = programType;
            m_userRights = userRights;
            // The configuration must also mark the instrument as obbera324, and either enable
            // online mode or carry the owner entry shown.
            return config.IsObbera324 && (config.IsOnline314 || config.OwnerCompany.Equals("obbera324online"));
		}
		
		public override string GetCategory()
		{
			return m_rm.GetString("CategoryObbera324");
		}

		public override string GetName()
		{
			return m_rm.GetString("NameOnlineMeasurement");
		}

		public override int GetIndex()
		{
			return (int)ModulIndex.OnlineMeasurementObbera324;
		}

		public override Bitmap GetBitmap()
		{
			return (Bitmap)m_rm.GetObject("OnlineMeasurementBitmap324");
		}

		public override int Activate(Panel panel, DB.Database database)
		{
            return Activate(panel, database, m_programType, m_userRights);
		}

		public override bool Deactivate()
		{
			return base.Deactivate();
		}

		#endregion
		
		#region Event
		protected override void OnButtonConfigureInstrumentClicked(object sender, EventArgs e)
		{
			// Switches to the obbera324 configuration module instead of opening an instrument
			// dialog here.
			OnLinkModul(ModulIndex.ConfigurationObbera324);
		} 
		#endregion

	}
}
