/*
 * Provides a load-device module for the Obbera350_2010 instrument. It decides whether the module
 * is shown, takes its category, name and bitmap from an embedded resource set, and opens either a
 * fake or a real device according to the configuration. Activate stores the database that
 * OpenDevice later builds its Config from. Most remaining overrides work on the device held in
 * m_t350, which is assigned only in OpenDevice, so the device must be opened before they run.
 * GetCanId finds the CAN ID of the top measurement box and asks the user to choose when several
 * exist.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Obbera.Modul.Obbera350_2010;

namespace Obbera.Modul.Instrument
{
	public class LoadDeviceObbera350_2010 : LoadDevice
	{
		System.Resources.ResourceManager m_rm;
		/// <summary>
		/// Set in ShowModul and copied to base.ProgramType in Activate, so ShowModul has to run
		/// first for Activate to pass on the real type.
		/// </summary>
		ProgramType m_programType;
        Database m_database = null;

        ElnoRex.Obbera350_2010.Obbera350_2010 m_t350;

		public LoadDeviceObbera350_2010()
		{
			this.m_rm = new ResourceManager("Obbera.Modul.Obbera350_2010.ModulObbera350_2010", this.GetType().Assembly);
			Device = 3502010;
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			bool showModul;

			showModul = base.ShowModul(programType, userRights, config);
			if (!showModul)
				return false;

			//no rights
			if ((userRights & UserRights.Use) == 0)
				return false;

			// Stored before the final check, so the type is kept even when the method returns
			// false.
			this.m_programType = programType;

			return (this.m_programType == ProgramType.Expert && config.IsObbera350_2010);
		}

		public override string GetCategory()
		{
			return Localize.GetText(this.m_rm, "CategoryObbera350_2010");
		}

		public override string GetName()
		{
			return Localize.GetText(this.m_rm, "NameLoadDevice");
		}

		public override int GetIndex()
		{
			return (int)ModulIndex.LoadDevice350_2010;
		}

		public override Bitmap GetBitmap()
		{
			return (Bitmap)this.m_rm.GetObject("LoadDevice350_2010Bitmap");
		}

		public override void SetActualSystem(string actualID)
		{
			// Stays true if reading the connection throws. Any of the five fake connection types
			// makes it false, e.g. FakeCAN7 leads to OnModulStateChanged(false).
			bool valid = true;
			try
			{
			    Obbera350Connection conn = Config.Connection350_2010;
                if (conn.Type == Obbera350ConnectionType.Fake350)
                    valid = false;
                if (conn.Type == Obbera350ConnectionType.FakeCAN)
                    valid = false;
                if (conn.Type == Obbera350ConnectionType.FakeCAN7)
                    valid = false;
                if (conn.Type == Obbera350ConnectionType.FakeSingleCAN)
                    valid = false;
                if (conn.Type == Obbera350ConnectionType.FakeSingleCAN7)
                    valid = false;
            }
			catch(Exception)
			{
			}

			// The module state is reported before the base class handles the system change.
			this.OnModulStateChanged(valid);

			base.SetActualSystem(actualID);
		}

        //  <summary>
        ///   This function creates a device, which has "device" as Interface.
        ///   Please use Open and Close as functions for open and close the device
        ///   connection.
        ///   </summary>
        protected override Device OpenDevice()
        {
            Config c = new Config(this.m_database);
            // The fake flag takes precedence over the configured connection, and the fake device
            // gets a default connection value.
            if (c.IsObbera350_2010_Fake)
                this.m_t350 = new TestFakeObbera350_2010(default(Obbera350Connection), true);
            else
                this.m_t350 = new ElnoRex.Obbera350_2010.Obbera350_2010(c.Connection350_2010, true);

            return this.m_t350;
        }
        /// <summary>
        /// Register the modul in the modul manager
        /// </summary>
        /// <returns>Unique modul ID</returns>
        public override int Activate(Panel panel, Database database)
        {
            base.ProgramType = this.m_programType;
            this.m_database = database;

            base.LogActivation3502010(new Config(database), Constants350.LOG_FILE_PATH);

            return base.Activate(panel, database);
        }

        public override bool Deactivate()
        {
            return base.Deactivate();
        }

        protected override int GetCanId()
        {
            int cnt = 0;
            int id = 0;

           // Counts the top boxes, and id keeps the CAN ID of the last one found.
           foreach (Messbox box in this.m_t350.Messboxes.Values)
                if ((int)box.DeviceType == (int)Messbox.TypeEnum.Obbera350Top)
                {
                    cnt++;
                    id = box.CanID;
                }
               
            // With no top box, ThrowError is called with ModuleNotConnected.
            if (cnt == 0)
                this.m_t350.ThrowError(DeviceError.ModuleNotConnected);

            // With exactly one top box, its ID is returned without a dialog. With two or more, the
            // user chooses, and a cancelled dialog gives -1.
            if (cnt > 1)
            {
                TargetMessboxSelector tf;

                tf = new TargetMessboxSelector(m_rm, this.m_t350.Messboxes);
                tf.ShowDialog();

                //User has selected something - set it
                if (tf.DialogResult == DialogResult.OK)
                    id = tf.SelectedCanId;
                else
                    id = -1;
                // The selector is disposed only after its result and SelectedCanId have been read.
                tf.Dispose();

            }
            return id;
        }

        protected override bool IsActivateButtonVisible
        {
            get
            {
                // The activate button is hidden while the device is performing any measurement.
                if (this.m_t350.IsPerformingAnyMeasurements())
                    return false;
                else
                    return true;
            }
        }

        protected override void SetActiveLocation(LocationDescr location)
        {
            this.m_t350.ActiveLocation = location;
        }

        protected override bool IsActivationPossibleOnThisBox(int iCanId)
        {
            // Only CAN ID 1 is refused, so every other ID can be activated.
            return (iCanId != 1);
        }

        protected override bool IsAddingLocationsAllowed
        {
            get
            {
                // Adding locations is blocked only when the single entry is stored under key 1. A
                // single entry under key 2, or two entries, allows it.
                bool isSingleBox = (this.m_t350.Messboxes.Count == 1) && (this.m_t350.Messboxes.ContainsKey(1));
                return !isSingleBox;
            }
        }

        protected override void OnButtonConfigureInstrumentClicked(object sender, EventArgs e)
        {
            this.OnLinkModul(ModulIndex.Obbera350_2010);
        }

        protected override string[] GetFuelNamesFromDevice()
        {
            // The fuel names come straight from the opened device.
            return this.m_t350.GetFuelTexts();
        }
	}
}
