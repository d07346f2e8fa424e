/*
 * Plugs the online measurement module into the host for device 560. ShowModul hides it unless the
 * user has the Read right, stores the program type and rights, and returns the config's
 * IsObbera560 flag. Activate later passes those stored values to the base class overload, so
 * ShowModul must run first or the enum defaults are passed.
 */
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;

namespace Obbera.Modul.Measurement
{
    public class OnlineMeasurementObbera560 : OnlineMeasurement
    {
        #region Fields

        private ResourceManager m_rm;

        private ProgramType m_programType;
        private UserRights m_userRights;

        #endregion

        #region Constructors

        public OnlineMeasurementObbera560()
            : base()
        {
            // The module's own assembly holds the category, name and bitmap resources.
            m_rm = new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement", GetType().Assembly);
            Device = 560;
        }

        #endregion

        #region Public Functions

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // If the Read bit is missing, the method returns before the stored program type and
            // rights are changed.
            if((userRights & UserRights.Read) != UserRights.Read)
                return false;

            m_programType = programType;
            m_userRights = userRights;

            return config.IsObbera560;
        }
        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryObbera560");
        }
        public override string GetName()
        {
            return m_rm.GetString("NameOnlineMeasurement");
        }
        public override int GetIndex()
        {
            return 4130;
        }

        public override Bitmap GetBitmap()
        {
            // A missing resource yields null, because GetObject returns null and casting null to
            // Bitmap succeeds.
            return (Bitmap)m_rm.GetObject("OnlineMeasurementBitmap560");
        }

        public override int Activate(Panel panel, Database database)
        {
            return Activate(panel, database, m_programType, m_userRights);
        }
        public override bool Deactivate()
        {
            return base.Deactivate();
        }

        #endregion
    }
}
