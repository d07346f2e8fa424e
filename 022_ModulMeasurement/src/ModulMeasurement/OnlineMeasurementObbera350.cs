using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Obbera.UI;
using Obbera.UI.Controls;
using SydaTia;
using ElnoRex;
using ElnoRex.Obbera350;
using ElnoRex.Obbera350_2010;

using System.Reflection;

using System.Drawing.Printing;

using Infragistics.Win.UltraWinToolbars;

using ICSharpCode.SharpZipLib.Zip;

using BrateVan;

namespace Obbera.Modul.Measurement
{
    /// <summary>
    /// Online measurement module for device 350, shown only in the Emission program.
    /// </summary>
    public class OnlineMeasurementObbera350 : OnlineMeasurement
    {
        ResourceManager m_rm;

        ProgramType m_programType;
        UserRights m_userRights;

        public OnlineMeasurementObbera350()
        {
            m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement", GetType().Assembly);
            Device = 350;
        }

        /// <summary>
        /// Gets the category of the modul
        /// </summary>
        /// <returns>Category name</returns>
        public override string GetCategory()
        {
            // The texts are read through Localize rather than directly from the resource manager.
            return Localize.GetText(m_rm, "CategoryObbera350");
        }

        /// <summary>
        /// Gets the name of the modul
        /// </summary>
        /// <returns>Modul name</returns>
        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameOnlineMeasurement");
        }

        /// <summary>
        /// Gets the index for screen and key assignment
        /// </summary>
        /// <returns>Modul index</returns>
        public override int GetIndex()
        {
            return (int)ModulIndex.OnlineMeasurementObbera350;
        }

        /// <summary>
        /// Gets the bitmap for the screen select modul
        /// </summary>
        /// <returns>Bitmap</returns>
        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("OnlineMeasurementBitmap350");
        }

        /// <summary>
        /// Constructs and shows the modul
        /// </summary>
        /// <param name="panel">Panel the modul should be in</param>
        public override int Activate(Panel panel, DalmeRex.Database database)
        {            
            // Uses the program type and rights stored by ShowModul.
            return Activate(panel, database, m_programType, m_userRights);
        }

        public override bool Deactivate()
        {
            return base.Deactivate();
        }

        /// <summary>
        /// Decides wheter or not the modul should be shown
        /// </summary>
        /// <returns>Modul is to be shown</returns>
        public override bool ShowModul(ProgramType programType, UserRights userRights, DalmeRex.Config config)
        {
            // Stored before the checks, so Activate gets them even if the module is hidden.
            m_programType = programType;
            m_userRights = userRights;
            // Either RightsToShow or ConfigSystem is enough to show this module.
            if ((userRights & (UserRights.RightsToShow | UserRights.ConfigSystem)) == 0)
                return false;
            // Any program type other than Emission hides the module.
            if (programType != ProgramType.Emission)
                return false;
            return config.IsObbera350;
        }
    }
}
