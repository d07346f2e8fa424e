/*
 * Renders a horizontal green-to-red scale into a new Bitmap whose size follows FontSize: 24 units
 * wide and 4.8 or 6.8 units high. Each read of Bitmap recomputes the unit, the band edges and a
 * temporary font in protected fields, which the drawing helpers and subclasses use only during
 * that read. Drawing runs from top to bottom: the upper marker with its text, the band, the label
 * row, then DrawBelow. Subclasses override DrawBelow together with Height to add rows. Values are
 * fractions of the band, clamped to 0..1 by X.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Obbera.UI.Controls
{
    /// <summary>A scale from green (0) to red (1) as a bitmap for reports: Value marks the band with Text above it,
    /// FooterValue marks it from below with FooterText; Labels are spread evenly under the band.
    /// Single draws one smooth band, otherwise one coloured step per label interval.</summary>
    public class ColorBand
    {
        public float Value = float.NaN;
        public string Text = string.Empty;
        public float FooterValue = float.NaN;
        public string FooterText = string.Empty;
        public string[] Labels = new string[0];
        public bool Single;
        public float FontSize = 40f;

        /// <summary>
        /// Valid only while the Bitmap getter runs; m_font is disposed when the getter returns.
        /// </summary>
        protected float m_unit, m_left, m_right;
        protected Font m_font;

        public Bitmap Bitmap
        {
            get
            {
                // The floor of 8 keeps a small or zero FontSize from giving an empty bitmap;
                // FontSize 40 gives 960 x 192 pixels, with the band running from x 60 to 900.
                m_unit = Math.Max(FontSize, 8f);
                Bitmap bmp = new Bitmap((int)(24 * m_unit), (int)(Height() * m_unit));
                m_left = 1.5f * m_unit;
                m_right = bmp.Width - 1.5f * m_unit;
                using (m_font = new Font(FontFamily.GenericSansSerif, 0.6f * m_unit, GraphicsUnit.Pixel))
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.Clear(Color.White);
                    // The marker's tip sits at the band's top edge (2 units), and the triangle
                    // rises above it.
                    DrawMarker(g, Value, 2f * m_unit, true, Text);
                    DrawBand(g, 2f * m_unit, 1.5f * m_unit);
                    for (int i = 0; i < Labels.Length; i++)
                        DrawCentered(g, Labels[i], X(Labels.Length > 1 ? i / (float)(Labels.Length - 1) : 0f), 3.6f * m_unit);
                    DrawBelow(g, 4.6f * m_unit);
                }
                return bmp;
            }
        }

        /// <summary>Height of the bitmap in units of FontSize.</summary>
        protected virtual float Height()
        {
            // 4.8 units hold the marker, the band and the label row; the extra 2 units hold the
            // footer marker and its text.
            return float.IsNaN(FooterValue) ? 4.8f : 6.8f;
        }

        protected virtual void DrawBelow(Graphics g, float y)
        {
            DrawMarker(g, FooterValue, y, false, FooterText);
        }

        protected float X(float value)
        {
            // With m_left 60 and m_right 900, the value 0.25 maps to 60 + 0.25 * 840 = 270; values
            // below 0 or above 1 stick to the ends.
            return m_left + Math.Max(0f, Math.Min(1f, value)) * (m_right - m_left);
        }

        private static Color ColorAt(float value)
        {
            // Red rises from 0 to 255 over the first half while green stays 176, then green falls
            // from 176 to 0: 0.25 gives (127,176,0), 0.5 gives (255,176,0) and 0.75 gives
            // (255,88,0).
            return value < 0.5f ? Color.FromArgb((int)(510 * value), 176, 0) : Color.FromArgb(255, (int)(176 * 2 * (1 - value)), 0);
        }

        private void DrawBand(Graphics g, float y, float height)
        {
            RectangleF rect = new RectangleF(m_left, y, m_right - m_left, height);
            // Fewer than three labels mean at most one interval, so a smooth gradient is drawn
            // instead of steps.
            if (Single || Labels.Length < 3)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.Green, Color.Red, LinearGradientMode.Horizontal))
                {
                    // The blend replaces the brush's plain Green and Red ends with the same ramp
                    // that ColorAt gives.
                    brush.InterpolationColors = new ColorBlend { Colors = new[] { ColorAt(0f), ColorAt(0.5f), ColorAt(1f) }, Positions = new[] { 0f, 0.5f, 1f } };
                    g.FillRectangle(brush, rect);
                }
            }
            else
            {
                // Each step takes the colour at its midpoint: 4 labels give 3 steps, coloured at
                // 1/6, 1/2 and 5/6.
                int steps = Labels.Length - 1;
                for (int i = 0; i < steps; i++)
                    using (Brush brush = new SolidBrush(ColorAt((i + 0.5f) / steps)))
                        g.FillRectangle(brush, X(i / (float)steps), y, X((i + 1) / (float)steps) - X(i / (float)steps), height);
            }
            g.DrawRectangle(Pens.Black, rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>A triangle pointing at the band at value (from above when down) and its text beyond it.</summary>
        protected void DrawMarker(Graphics g, float value, float y, bool down, string text)
        {
            // NaN means no marker, so an unset Value or FooterValue draws nothing, not even its
            // text.
            if (float.IsNaN(value))
                return;
            float x = X(value), h = 0.8f * m_unit;
            // When down is true, the tip is at y and the base h above it, so the triangle points
            // down at the band; otherwise the base is below the tip.
            float back = down ? y - h : y + h;
            g.FillPolygon(Brushes.Black, new[] { new PointF(x, y), new PointF(x - h / 2, back), new PointF(x + h / 2, back) });
            if (!string.IsNullOrEmpty(text))
                DrawCentered(g, text, x, down ? back - 1.1f * m_unit : back + 0.1f * m_unit);
        }

        protected void DrawCentered(Graphics g, string text, float x, float y)
        {
            SizeF size = g.MeasureString(text, m_font);
            // Centres on x but keeps the text between 0 and the bitmap's right edge (m_right + 1.5
            // units), so text near either end is shifted inward.
            float left = Math.Max(0f, Math.Min(x - size.Width / 2, m_right + 1.5f * m_unit - size.Width));
            g.DrawString(text, m_font, Brushes.Black, left, y);
        }
    }
}
