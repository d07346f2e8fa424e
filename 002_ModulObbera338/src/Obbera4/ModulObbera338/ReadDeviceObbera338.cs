/*
 * Presents one instrument as a read-device page: it decides whether to appear, supplies a
 * localized category and name, a sort index and an icon, and leaves activation to the base
 * ReadDevice. ShowModul must run before Activate, because it stores the program type that Activate
 * passes on. OpenDevice supplies a new Obbera338 device object to the base class.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using ElnoRex;
using DalmeRex;
using SydaTia;
using Obbera.Modul;

namespace Obbera.Modul.Instrument
{
    public class ReadDeviceObbera338 : ReadDevice
    {
        private ResourceManager m_rm;
        private ProgramType m_programType;
        private Config m_config;

        public ReadDeviceObbera338()
        {
            // Category, name and bitmap lookups all read from this one resource set in this
            // assembly.
            m_rm = new ResourceManager("Obbera.Modul.Obbera338.ModulObbera338", GetType().Assembly);
            Device = 338;
        }

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            m_programType = programType;
            m_config = config;

            // Both settings are stored before this test, so they are kept even when the page stays
            // hidden.
            if (config.IsObbera338 == true && programType == ProgramType.ObberaComSoft)
                return true;

            return false;
        }

        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryObbera338");
        }

        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameReadDevice338");
        }

        public override int GetIndex()
        {
            return 3400;
        }

        public override Bitmap GetBitmap()
        {
            try
            {
                // A missing resource, or an object that is not a Bitmap, raises an exception here;
                // its message is shown and null is returned.
                return (Bitmap)m_rm.GetObject("ReadDevice338.Bitmap");
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return null;
        }

        public override int Activate(Panel panel, Database database)
        {
            // If ShowModul was never called, this passes the enum's default value.
            ProgramType = m_programType;

            return base.Activate(panel, database);
        }

        protected override ElnoRex.Device OpenDevice()
        {
            return new ElnoRex.Obbera338.Obbera338();
        }

        public override bool Deactivate()
        {
            return base.Deactivate();
        }

        /// <summary>
        /// Adds nothing, so the field list leaves this method unchanged.
        /// </summary>
        protected override void GetLocationDataIntoFieldList(ref FieldList fieldsSystem, LocationDescr loc)
        {
        }

    }
}
