/*
 * A load-device module for device 324 that the host shows only in production mode, only for users
 * with common-view rights, and only when the configuration enables 324. ShowModul records the
 * program type, and Activate stores the database and copies that type into ProgramType before
 * handing over to the base class. OpenDevice builds the device from a Config read from that stored
 * database and keeps it in a field. The visibility check and the location setter use that field,
 * so they expect OpenDevice to have run first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI;
using ElnoRex.Obbera350_2010;
using ElnoRex.Obbera330Factory;

namespace Obbera.Modul.Instrument
{
    public class LoadDeviceObbera324 : LoadDevice
    {
        #region Eigene Attribute

        private ResourceManager      m_rm;

        private ProgramType              m_programType;

        private Database                 m_database;

        private Obbera324                 m_324;
           
        #endregion

        #region Konstruktoren

        public LoadDeviceObbera324()
        {
            m_rm = new ResourceManager("Obbera.Modul.Instrument.ModulInstrument", this.GetType().Assembly );

            Device = 324;
        }
        #endregion

        #region Eigene Methoden

        protected override string GetHeaderLine()
        {
            return Localize.GetText( m_rm, "LoadDevice324" );
        }

        protected override ElnoRex.Device OpenDevice()
        {
            Config obberaConfig = new Config(m_database);

            m_324 = new Obbera324(obberaConfig.Connection324, obberaConfig.LogCommunication, 0);

            return m_324;
        }

        #endregion

        #region public methods

        public override bool ShowModul( ProgramType programType, UserRights userRights, Config config )
        {
            // The AND isolates the CommonView flag: rights that lack it give 0 and hide the
            // module, whatever else is set.
            if( ( userRights & UserRights.CommonView ) == 0 )
                return false;

            if( programType != ProgramType.Production )
                return false;
            
            // Activate gets no program type, so it is kept here for Activate to copy.
            m_programType = programType;
            
            return config.IsObbera324;
        }

        public override string GetCategory()
        {
            return Localize.GetText( m_rm, "CategoryObbera324" );
        }

        public override string GetName()
        {
            return Localize.GetText( m_rm, "NameLoadDevice" );
        }

        public override int GetIndex()
        {
            return 3181;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)(this.m_rm.GetObject("Obbera324LoadBitmap"));
        }

        public override int Activate(Panel panel, Database database)
        {
            // OpenDevice reads its Config from this database, so it must be stored before
            // base.Activate runs.
            m_database = database;

            ProgramType = m_programType;

            return base.Activate(panel, database);
        }

        public override bool Deactivate()
        {
            return base.Deactivate();
        }

        #endregion

        #region internal methods

        protected override void OnButtonConfigureInstrumentClicked( object sender, EventArgs e )
        {
            // Opens the module with index 3184 through the host instead of configuring the
            // instrument here.
            OnLinkModul( ( ModulIndex )3184 );
        }

        protected override bool IsActivateButtonVisible
        {
            get 
            { 
                // Hides the activate button while the device reports any measurement in progress.
                return ! this.m_324.IsPerformingAnyMeasurements();
            }
        }

        protected override void SetActiveLocation(ElnoRex.LocationDescr location)
        {
            this.m_324.ActiveLocation = location;
        }

        protected override bool IsActivationPossibleOnThisBox(int iCanId)
        {
            // Accepts every box, whatever its CAN id.
            return true;
        }

        #endregion
    }
}
