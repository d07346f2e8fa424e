using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Track bar.</summary>
    public class TTrackBar : TrackBar
    {
        // the modules lay it on their pages with a transparent background, as Windows' track bar allows
        public TTrackBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
    }
}
