/*
 * Offers the read-device module for the 330/380 instrument variant on top of ReadDeviceObbera330.
 * It changes only the catalogue entry, when the module is shown, and which module the configure
 * button opens. Its resource manager and stored program type come from the base class.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using SydaTia;
using DalmeRex;
using InstrumentObbera330 = ElnoRex;
using ModulInterface = Obbera.Modul;

namespace Obbera.Modul.Instrument
{
    public class ReadDeviceObbera330380 : ReadDeviceObbera330
    {
        public ReadDeviceObbera330380()
        {
        }

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // Shown only in the read program when the 330/380 variant is both allowed and enabled
            // in the config. The base check runs last, so it is skipped once any earlier test
            // fails.
            return (programType == ProgramType.ReadProgram) && config.IsObbera330_380_Allowed && config.IsObbera330_380 && ShowModulParent(programType, userRights, config);
        }
        
        public override string GetCategory()
        {
            string strCategory = string.Empty;
            // Any program type other than ReadProgram leaves the category empty.
            switch (m_programType)
            {
                case ProgramType.ReadProgram:
                    strCategory = Localize.GetText(m_rm, "CategoryObbera330380");
                    break;
            }
            return strCategory;
        }

        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameReadDevice");
        }

        public override int GetIndex()
        {
            return 3382;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("Obbera330380ReadBitmap");
        }


        protected override void OnButtonConfigureInstrumentClicked(object sender, EventArgs e)
        {
            OnLinkModul(ModulIndex.ModulIndexConfigureObbera330380);
        }

        public override bool IsConnectionAllowed()
        {
            return base.IsConnectionAllowed();
        }
    }
}
