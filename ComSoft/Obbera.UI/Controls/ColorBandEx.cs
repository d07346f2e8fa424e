/*
 * Extends ColorBand's lower part. Under the label row it stacks up to two hatched range bars of
 * 1.2 units each, then up to two footer markers of 2 units each. Height adds each part only when
 * its value is set (not NaN), and DrawBelow moves y down in the same steps. The inherited
 * FooterValue and FooterText are not drawn, because DrawBelow is replaced without calling the base
 * version.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Obbera.UI.Controls
{
    /// <summary>A ColorBand with up to two ranges (LowerBound..HigherBound, TextRange) drawn as bars under the scale
    /// and two footer marks (FooterValue1/2, FooterText1/2).</summary>
    public class ColorBandEx : ColorBand
    {
        public float LowerBound1 = float.NaN, HigherBound1 = float.NaN, LowerBound2 = float.NaN, HigherBound2 = float.NaN;
        public string TextRange1 = string.Empty, TextRange2 = string.Empty;
        public float FooterValue1 = float.NaN, FooterValue2 = float.NaN;
        public string FooterText1 = string.Empty, FooterText2 = string.Empty;

        protected override float Height()
        {
            return 4.8f + (float.IsNaN(LowerBound1) ? 0f : 1.2f) + (float.IsNaN(LowerBound2) ? 0f : 1.2f)
                + (float.IsNaN(FooterValue1) ? 0f : 2f) + (float.IsNaN(FooterValue2) ? 0f : 2f);
        }

        protected override void DrawBelow(Graphics g, float y)
        {
            y = DrawRange(g, LowerBound1, HigherBound1, TextRange1, y);
            y = DrawRange(g, LowerBound2, HigherBound2, TextRange2, y);
            if (!float.IsNaN(FooterValue1))
            {
                DrawMarker(g, FooterValue1, y, false, FooterText1);
                y += 2f * m_unit;
            }
            // Nothing follows, so y is not advanced; DrawMarker draws nothing when FooterValue2 is
            // NaN.
            DrawMarker(g, FooterValue2, y, false, FooterText2);
        }

        private float DrawRange(Graphics g, float lower, float higher, string text, float y)
        {
            // A range counts as present only when its lower bound is set, matching the check in
            // Height.
            if (float.IsNaN(lower))
                return y;
            // A missing upper bound gives a zero-width bar at the lower bound; both ends are
            // clamped to the band by X.
            float x0 = X(lower), x1 = X(float.IsNaN(higher) ? lower : higher);
            using (Brush brush = new HatchBrush(HatchStyle.BackwardDiagonal, Color.Gray, Color.White))
                g.FillRectangle(brush, x0, y + 0.1f * m_unit, x1 - x0, 0.9f * m_unit);
            g.DrawRectangle(Pens.Black, x0, y + 0.1f * m_unit, x1 - x0, 0.9f * m_unit);
            // The range's text starts just right of the bar's upper end.
            g.DrawString(text, m_font, Brushes.Black, x1 + 0.2f * m_unit, y + 0.2f * m_unit);
            return y + 1.2f * m_unit;
        }
    }
}
