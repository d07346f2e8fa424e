/*
 * Provides the obbera 330 family online measurement modules and a date comparer for list views.
 * The base class opens the analyzer through a factory that takes the program type and the
 * connection setting stored in the database. It shows a flue gas matrix tab only for T335
 * instruments, formats device errors, and adds fuel data to protocol headers. Activate resets the
 * family, panel and tab. OpenDevice then takes the family reported by the device, and the tab's
 * visibility is set both there and in CreateFluegasMatrix. The 380 subclass keeps particle
 * measurement on, creates no matrix tab and never stops the device.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;
using System.Drawing;
using NValidate.Framework;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using Obbera;
using SydaTia;
using Obbera.UI;
using Obbera.UI.Charts;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera330General;
using ElnoRex.Obbera330Factory;
using ElnoRex.FluegasMatrix;
using DB = DalmeRex;
using Base = SydaTia;
using Obbera330Factory = ElnoRex.Obbera330Factory;
using Obbera.Modul;
using Obbera.UI.Controls;

namespace Obbera.Modul.Measurement
{
	#region OnlineMeasurementObbera330

	public class OnlineMeasurementObbera330 : OnlineMeasurement
	{
		#region Fields
        
		protected System.Resources.ResourceManager m_rm;

		/// <summary>
		/// Assigned by OpenDevice from the factory and may be null. Precondition checks and header
		/// data read it afterwards.
		/// </summary>
		public Obbera330General Obbera330;

		protected SydaTia.ProgramType m_programType;

		protected UltraTabPageControl m_tabPageFluegasMatrix;
        /// <summary>
        /// Defaults to T330 and is reset on each Activate. Only OpenDevice replaces it with the
        /// family reported by the device.
        /// </summary>
        protected Obbera330Family m_obbera330Family;
        private FluegasMatrixPanel m_panelFluegas;
		protected UserRights m_userRights;

		#endregion
		
		#region Construction & Destruction

		public OnlineMeasurementObbera330() : base()
		{
			m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement", GetType().Assembly);
			this.Device = DevType.IsObbera330;
		    m_obbera330Family = Obbera330Family.T330;
		}
		
		#endregion

		#region ModulLevel2

        public override bool ShowModul(SydaTia.ProgramType programType, UserRights userRights, Config config)
        {
            // ShowModulParent stores the type and rights as a side effect, and GetCategory and
            // Activate depend on them.
            return ShowModulParent(programType, userRights, config) && config.IsObbera330;
	    }

        /// <summary>
        /// shows Modul for parent obbera 330
        /// </summary>
        /// <param name="programType"></param>
        /// <param name="userRights"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        protected bool ShowModulParent(SydaTia.ProgramType programType, UserRights userRights, Config config)
        {
            if ((userRights & UserRights.Modul) == 0)
                return false;

            m_programType = programType;
            m_userRights = userRights;
            return true;
        }

        public override string GetCategory()
        {
            string m_strCategory = string.Empty;
            // PTverify shows the obbera335 category. PTessV3 and any other type fall through to
            // the obbera330 category.
            switch (m_programType)
            {
                case Base.ProgramType.PTverify:
                    m_strCategory = Localize.GetText(m_rm, "CategoryObbera335");
                    break;
                case Base.ProgramType.PTessV3:
                default:
                    m_strCategory = Localize.GetText(m_rm, "CategoryObbera330");
                    break;
            }
            return m_strCategory;
        }

		public override string GetName()
		{
			return m_rm.GetString("NameOnlineMeasurement");
		}

		public override int GetIndex()
		{
			return (int)ModulIndex.OnlineMeasurementObbera330;
		}

		public override Bitmap GetBitmap()
		{
			return (Bitmap)m_rm.GetObject("OnlineMeasurementBitmap330");
		}

		public override int Activate(Panel panel, DB.Database database)
		{
			// Clears the previous session's T335 state. The family, panel and tab are set again
			// only when OpenDevice and CreateFluegasMatrix run.
			m_database = database;
		    m_obbera330Family = Obbera330Family.T330;
		    m_panelFluegas = null;
		    m_tabPageFluegasMatrix = null;
			return Activate(panel, database, m_programType, m_userRights);
		}

		public override bool Deactivate()
		{
			return base.Deactivate();
		}
        #endregion

		#region Obbera 330 - Connection

		protected override ElnoRex.Device OpenDevice()
		{
			Config configDatabase = new Config(m_database);
	        // The stored setting is numeric text, defaulting to "0" when absent, and is cast to
	        // Obbera330Connection. Non-numeric text makes Convert.ToInt32 throw.
	        var obbera330Connection = (Obbera330Connection) Convert.ToInt32(configDatabase.getValue("Obbera330.Connection", "0"));

            Obbera330 = Obbera330Factory.FactoryObbera330.CreateInstance(m_programType, obbera330Connection, configDatabase.LogCommunication, 0);

            if (Obbera330 != null)
            {
                // Particle measurement is off for the plain 330 module. The 380 subclass turns it
                // back on after calling this method.
                Obbera330.SetUseParticleMeasurement(false);
                m_obbera330Family = Obbera330.Obbera330Family;
                // Handles the case where the tab already exists when the device opens. This branch
                // only shows the tab and never hides it.
                if (m_obbera330Family == Obbera330Family.T335 && m_tabPageFluegasMatrix != null)
                    m_tabPageFluegasMatrix.Tab.Visible = true;
            }
            return Obbera330;
		}
		#endregion
 
		#region Fluegasmatrix

		protected override void CreateFluegasMatrix(UltraTabControl tabControl)
		{
			m_tabPageFluegasMatrix = UTTabPage.AddPage(m_rm, tabControl, "Tab.FluegasMatrix.Text", string.Empty);
			m_panelFluegas = new FluegasMatrixPanel();
			m_panelFluegas.Dock = DockStyle.Fill;
			// Because Activate resets the family to T330, the tab starts hidden unless the device
			// reported T335 before this runs.
			m_tabPageFluegasMatrix.Tab.Visible = m_obbera330Family == Obbera330Family.T335;
			m_tabPageFluegasMatrix.Controls.Add(m_panelFluegas);
		}

		protected override void AddFluegasmatrixValues(FluegasValue fluegasValue)
		{
			// Values that arrive before the panel exists, or after Activate cleared it, are
			// dropped.
			if (m_panelFluegas != null)
				m_panelFluegas.AddFluegasValue(fluegasValue);
		}
		#endregion

		#region Error handling
        
		protected override string FormatToErrorLine(ErrorState errrorState)
		{
            // An error with text T and number 12 yields "T (label 12)", where label is the
            // localized error-number text.
            return errrorState.Text + " (" + SydaTia.Localize.GetText(m_rm, "Label.ErrorNumber.Text") + " " + errrorState.Number.ToString() + ")";
		}
		#endregion
		#region ExtendedErrorHandling
		protected override bool IsCheckForPreconditionsPassed()
		{
			// incase of obbera335 or 340 prepare must be pressed in order to fill fuel data, otherwise the measurement will not be started
			bool bIsTrue =  true;
			// The name must match exactly. For those two names the check passes only in PTverify
			// mode, and every other device passes.
			string strDeviceName = Obbera330.Name;
			if (strDeviceName == "obbera 335" || strDeviceName == "obbera 340")
				bIsTrue = (m_programType == SydaTia.ProgramType.PTverify);

			return bIsTrue;
		}

		protected override void AddDeviceSpecificHeaderData(ref  System.Collections.Generic.Dictionary<string, string> protHeaders)
		{
			try
			{
				// A DeviceException skips the remaining keys but keeps those already added. Values
				// use one decimal and the invariant culture, so 11.84 becomes "11.8".
				// Dictionary.Add throws on a key that already exists, and only DeviceException is
				// caught.
				FuelData data = Obbera330.GetActualFuelData();
				protHeaders.Add("Fuel", data.Name);
				NumberFormatInfo tmpNfi = NumberFormatInfo.InvariantInfo;
				protHeaders.Add("CO2max", data.fCO2max.ToString("F1", tmpNfi));
				protHeaders.Add("O2Ref", data.fO2Bezug.ToString("F1", tmpNfi));
			}
			catch(DeviceException )		// no fuel data will be added, in case K700 has problems
			{
			}
		}

        /// <summary>
        /// set to null if exception occured, in order to restart connection by parent modul
        /// Parent modul restarts in case of parent modul is activa and this modul is child
        /// </summary>
	    public override bool SetDeviceToNullAfterExceptionOccured { get { return m_programType == SydaTia.ProgramType.PTessV3; } }

		#endregion
    }

	#endregion

	#region OnlineMeasurementObbera330380
	/// <summary>
	/// Variant for the 330 with the 380 particle module. It keeps particle measurement on and does
	/// not stop the device between measurements.
	/// </summary>
	public class OnlineMeasurementObbera330380 : OnlineMeasurementObbera330
	{
        #region ModulLevel2

        public OnlineMeasurementObbera330380() : base()
		{
		}

        public override bool ShowModul(SydaTia.ProgramType programType, UserRights userRights, Config config)
        {
            // ShowModulParent runs first, so the type and rights are stored even when the later
            // conditions fail.
            return ShowModulParent(programType, userRights, config) && programType == SydaTia.ProgramType.PTessV3 && config.IsObbera330_380_Allowed && config.IsObbera330_380 && config.IsObbera330_380_Online;
        }

		protected override void CheckIfIsAlive()
		{
			Obbera330.IsOnlineReady();       // fires an CommunicationException in case of Obbera300 is not set on
		}

		public override string GetCategory()
		{
			return Localize.GetText(m_rm, "CategoryObbera330380");
		}

		public override string GetName()
		{
			return m_rm.GetString("NameOnlineMeasurement");
		}

		public override int GetIndex()
		{
			return (int)ModulIndex.OnlineMeasurementObbera330380;
		}

		public override Bitmap GetBitmap()
		{
			return (Bitmap)m_rm.GetObject("OnlineMeasurementBitmap330380");
		}

        #endregion

        #region Preconditions
        protected override bool IsCheckForPreconditionsPassed()
		{
            // The base result is discarded. The value returned comes from the online flag in the
            // database configuration, which is reread on every call.
            base.IsCheckForPreconditionsPassed();
			// always use server mode independed of Online300 is activated
            Config configDatabase = new Config(m_database);
	        Obbera330.SetUseParticleMeasurement(true);     // always enable analyzer restart
			// Runs after particle measurement is enabled, so a not-ready instrument throws before
			// the flag is returned.
			Obbera330.IsOnlineReady();

			return configDatabase.IsObbera330_380_Online;
		}

		#endregion

		#region Fluegasmatrix

		/// <summary>
		/// Left empty so no matrix tab is created. AddFluegasmatrixValues then finds no panel and
		/// drops values.
		/// </summary>
		protected override void CreateFluegasMatrix(UltraTabControl tabControl)
		{
		}

		protected override string GetPreparationString()
		{
			return Localize.GetText(m_rm, "DevicePrepared.Text");
		}
		protected override ElnoRex.Device OpenDevice()
		{
			// The base call assigns Obbera330 and turns particle measurement off. The next line
			// must follow it to turn particle measurement back on.
			base.OpenDevice();
			if (Obbera330 != null) Obbera330.SetUseParticleMeasurement(true);
			return Obbera330;
		}
		protected override void StopDevice()
		{
			//should not be stopped, mmeasurement must be restarted
		}

		#endregion

		#region Event
		protected override void OnButtonConfigureInstrumentClicked(object sender, EventArgs e)
		{
			OnLinkModul(ModulIndex.ConfigurationObbera330380);
		} 
		#endregion


    }
    #endregion

	#region DateSorter
	/// <summary>
	/// _Sorts a ListViewItem by a date in column 0
	/// </summary>
	internal class DateTimeComparer : IComparer
	{
		public DateTimeComparer()
		{
		}
		#region IComparer Members

		/// <summary>
		/// Parses the text of each item's first subitem as a date in the current culture and
		/// compares the two dates.
		/// </summary>
		public int Compare(object x, object y)
		{
			string strDate1 = (((ListViewItem)x).SubItems[0]).Text;
			string strDate2 = (((ListViewItem)y).SubItems[0]).Text;

			try
			{
				DateTime dt1 = DateTime.Parse(strDate1);
				DateTime dt2 = DateTime.Parse(strDate2);
				return DateTime.Compare(dt1, dt2);
			}
			catch {};		// do nothing if no data available
			// If either text fails to parse, the exception is swallowed and -1 is returned,
			// placing x before y.
			return -1;
		}

		#endregion
	}

	#endregion
}
