/*
 * A track bar that allows a transparent background colour.
 */
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Track bar.</summary>
    public class TTrackBar : TrackBar
    {
        public TTrackBar() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); }
    }
}
