/*
 * Catalogue entry and activation hook for reading the 560 logger, built on ReadDevice. ShowModul
 * records the program type, and Activate passes that recorded value to the base class before
 * activating, so ShowModul must be called first.
 */
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using SydaTia;
using DalmeRex;
using InstrumentObbera350 = ElnoRex.Obbera350;

namespace Obbera.Modul.Instrument
{
    /// <summary>
    /// Auslesen des Obbera560Logger
    /// Einlesen von Messdaten
    /// </summary>
    public class ReadDeviceObbera560 : ReadDevice
    {
        private System.Resources.ResourceManager m_rm;
        private ProgramType m_programType;

        public ReadDeviceObbera560()
        {
            m_rm = new ResourceManager("Obbera.Modul.Instrument.ModulInstrument", GetType().Assembly);
            this.Device = 560;
        }

        #region Modulkatalog

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // Without the Read flag the module is hidden and any previously stored program type is
            // kept.
            if ((userRights & UserRights.Read) == 0)
            {
                return false;
            }
            m_programType = programType;
            // Unlike the 350 module, the program type does not affect visibility; only the config
            // flag decides.
            return config.IsObbera560;
        }

        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryObbera560");
        }

        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameReadDevice");
        }

        public override int GetIndex()
        {
            return 4120;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("ReadDevice560Bitmap");
        }

        #endregion

        #region Modulhandling

        public override int Activate(Panel panel, Database database)
        {
            // If ShowModul has not run yet, m_programType still holds the enum's default value.
            ProgramType = m_programType;
            return base.Activate(panel, database);
        }

        public override bool Deactivate()
        {
            return base.Deactivate();
        }


        #endregion


    }
}
