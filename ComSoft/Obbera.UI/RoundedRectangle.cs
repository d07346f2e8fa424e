/*
 * Draws the outline of a rounded rectangle on the Graphics given at construction, building the
 * corners from four quarter arcs joined into one closed path.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Obbera.UI
{
    /// <summary>Draws rectangles with rounded corners on a Graphics.</summary>
    public class RoundedRectangle
    {
        private readonly Graphics m_graphics;

        public RoundedRectangle(Graphics graphics)
        {
            m_graphics = graphics;
        }

        public void DrawRoundRectangle(Pen pen, float x, float y, float width, float height, float radius)
        {
            // The arc diameter is twice the radius, capped at the shorter side so that corners
            // cannot overlap; e.g. width 40, height 20 and radius 15 give d = 20.
            float d = System.Math.Min(2 * radius, System.Math.Min(width, height));
            if (d <= 0)
            {
                m_graphics.DrawRectangle(pen, x, y, width, height);
                return;
            }
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddArc(x, y, d, d, 180, 90);
                path.AddArc(x + width - d, y, d, d, 270, 90);
                path.AddArc(x + width - d, y + height - d, d, d, 0, 90);
                path.AddArc(x, y + height - d, d, d, 90, 90);
                path.CloseFigure();
                m_graphics.DrawPath(pen, path);
            }
        }
    }
}
