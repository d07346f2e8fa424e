/*
 * Catalogue entry and activation hook for reading data from the 350 logger, built on ReadDevice.
 * ShowModul records the program type it was asked about, and Activate passes that value to the
 * base class before activating, so ShowModul must run first. Combining protocols is limited to
 * records whose times match.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using SydaTia;
using DalmeRex;
using InstrumentObbera350 = ElnoRex.Obbera350;

namespace Obbera.Modul.Instrument
{
    /// <summary>
    /// Auslesen des Obbera350Logger
    /// Einlesen von Messdaten
    /// </summary>
    public class ReadDeviceObbera350 : ReadDevice
    {
        private System.Resources.ResourceManager m_rm;
        private ProgramType m_programType;

        public ReadDeviceObbera350()
        {
            m_rm = new ResourceManager("Obbera.Modul.Instrument.ModulInstrument", GetType().Assembly);
            this.Device = 350;
        }

        #region Modulkatalog

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // Without the Read flag the module is hidden and the stored program type is left
            // unchanged.
            if ((userRights & UserRights.Read) == 0)
            {
                return false;
            }
            m_programType = programType;
            // The program type is stored even when the config or program-type check hides the
            // module.
            return config.IsObbera350 && (programType == ProgramType.ReadDevice);
        }

        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryObbera350");
        }

        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameReadDevice");
        }

        public override int GetIndex()
        {
            return 3530;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("ReadDevice350Bitmap");
        }

        #endregion

        #region Modulhandling

        public override int Activate(Panel panel, Database database)
        {
            ProgramType = m_programType;
            return base.Activate(panel, database);
        }

        public override bool Deactivate()
        {
            return base.Deactivate();                       
        }


        #endregion

        #region Protokollkombinieren

        /// <summary>
        /// Two protocols combine only when their times are exactly equal and the device is not 312.
        /// Because the constructor sets Device to 350, only the time test decides unless Device is
        /// changed later.
        /// </summary>
        protected override bool IsCombiningAllowed(DateTime time1, DateTime time2)
        {
            return (Device != 312) && (time1 == time2);
        }

        #endregion
    }
}
