using System.Windows.Forms;
using ElnoRex.Obbera312;
using SydaTia;
using DalmeRex;
using System.Resources;
using System.Drawing;

namespace Obbera.Modul.Measurement
{
    /// <summary>
    /// Online measurement module for device 312. It uses the module's resource file for texts and
    /// the bitmap.
    /// </summary>
    public class OnlineMeasurementObbera312 : OnlineMeasurement
    {
        ResourceManager m_rm;
        ProgramType m_programType;
        UserRights m_userRights;

        public OnlineMeasurementObbera312()
        {
            // The base name must match the embedded resource name, or the GetString and GetObject
            // lookups fail.
            m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement", GetType().Assembly);
            Device = 312;
        }

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // Without RightsToShow the module is hidden and the program type and rights are not
            // stored.
            if ((userRights & UserRights.RightsToShow) == 0)
                return false;
            m_programType = programType;
            m_userRights = userRights;
            // Any program type is accepted here; only the 312 config flag decides.
            return config.IsObbera312;
        }

        /// <summary>
        /// Gets the category of the modul
        /// </summary>
        /// <returns>Category name</returns>
        public override string GetCategory()
        {
            return m_rm.GetString("CategoryObbera312");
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
            return (int)ModulIndex.OnlineMeasurementObbera312;
        }

        /// <summary>
        /// Gets the bitmap for the screen select modul
        /// </summary>
        /// <returns>Bitmap</returns>
        public override Bitmap GetBitmap()
        {
            return (Bitmap)m_rm.GetObject("OnlineMeasurementBitmap312");
        }

        /// <summary>
        /// Constructs and shows the modul
        /// </summary>
        /// <param name="panel">Panel the modul should be in</param>
        public override int Activate(Panel panel, DalmeRex.Database database)
        {
            // Uses the program type and rights captured by ShowModul. If ShowModul did not store
            // them, the field defaults are passed.
            return Activate(panel, database, m_programType, m_userRights);
        }

        public override bool Deactivate()
        {
            return base.Deactivate();
        }
    }
}
