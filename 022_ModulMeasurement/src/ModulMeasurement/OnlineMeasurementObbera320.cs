/*
 * Device 320 variant of the Obbera330 online measurement. It reuses the base class and changes
 * only when the module is offered, its texts, index and bitmap, how the instrument is opened and
 * stopped, and where the configure button leads. ShowModul stores the program type and user
 * rights, and OpenDevice later passes that program type to the factory, so ShowModul must run
 * before the device is opened.
 */
using System.Resources;
using SydaTia;
using ElnoRex;
using DalmeRex;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Measurement
{
    using Instrument = ElnoRex;
    public class OnlineMeasurementObbera320 : OnlineMeasurementObbera330
    {
        public OnlineMeasurementObbera320()
        {
            Device = 320;
        }

        public override bool ShowModul(ProgramType programType, UserRights userRights,
            Config config)
        {
            // These are stored before the checks, so even a call that returns false overwrites the
            // values OpenDevice uses.
            m_programType = programType;
            m_userRights = userRights;
            // Returns true only when the program type is Full, the configuration marks device 320
            // and the rights include RightsToShow.
            return !(programType != ProgramType.Full || !config.IsObbera320 ||
                (userRights & UserRights.RightsToShow) == 0);
        }

        /// <summary>
        /// Gets the category of the modul
        /// </summary>
        /// <returns>Category name</returns>
        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryObbera320");
        }

        /// <summary>
        /// Gets the name of the modul
        /// </summary>
        /// <returns>Modul name</returns>
        public override string GetName()
        {
            return m_rm.GetString("NameOnlineMeasurement");
        }

        /// <summary>
        /// Gets the index for screen and key assignment
        /// </summary>
        /// <returns>Modul index</returns>
        public override int GetIndex()
        {
            return (int)ModulIndex.OnlineMeasurementObbera320;
        }

        /// <summary>
        /// Gets the bitmap for the screen select modul
        /// </summary>
        /// <returns>Bitmap</returns>
        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("OnlineMeasurementBitmap320");
        }


        /// <summary>
        /// Casts the shared Obbera330 instance to Instrument.Device to stop online measuring, so it
        /// relies on OpenDevice having set Obbera330.
        /// </summary>
        protected override void StopDevice()
        {
            ((Instrument.Device)Obbera330).StopOnline();
        }

        protected override void OnButtonConfigureInstrumentClicked(object sender, System.EventArgs e)
        {
            OnLinkModul(ModulIndex.OnlineMeasurementObbera320Config);
        }

        protected override Instrument.Device OpenDevice()
        {
            Config config = new Config(m_database);
            // The connection kind is stored as an integer under Obbera320.Connection and defaults
            // to 0; Convert.ToInt32 throws on non-numeric text.
            Instrument.Obbera330General.Obbera320Connection connection = (Instrument.Obbera330General.Obbera320Connection)
                System.Convert.ToInt32(config.getValue("Obbera320.Connection", "0"));

            Obbera330 = Instrument.Obbera330Factory.FactoryObbera320.CreateInstance(m_programType,
                connection, config.LogCommunication, 0);
            // The factory result may be null, in which case none of the setup below runs and null
            // is returned.
            if (Obbera330 != null)
            {
                // no particles for Obbera320
                Obbera330.SetUseParticleMeasurement(false);
                m_obbera330Family = Obbera330.Obbera330Family;
                // This is the only place here that makes the fluegas matrix tab visible, and only
                // if the tab has already been created.
                if (m_obbera330Family == Instrument.Obbera330General.Obbera330Family.Fluegas && m_tabPageFluegasMatrix != null)
                    m_tabPageFluegasMatrix.Tab.Visible = true;
            }
            return Obbera330;
        }
    }
}
