/*
 * Draws a filled bar in the upper half of the control and, under it, a short tick mark with a
 * centred caption for each added tick. Value gives the filled fraction and is clamped to 0..1.
 * Tick positions are not clamped; they map linearly across the bar width. Each change calls
 * Invalidate, so OnPaint redraws double-buffered.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Progress bar (Value 0..1) with labelled ticks at positions 0..1 below it.</summary>
    public class TProgressControl : UserControl
    {
        private readonly List<KeyValuePair<float, string>> m_ticks = new List<KeyValuePair<float, string>>();
        private float m_value;

        public TProgressControl()
        {
            Font = UIDefaults.DialogFont;
            DoubleBuffered = true;
            Height = UIDefaults.Scale(40);
        }

        public float Value
        {
            get { return m_value; }
            // Clamping keeps the fill inside the bar: 1.4 becomes 1 and -0.2 becomes 0.
            set { m_value = System.Math.Max(0f, System.Math.Min(1f, value)); Invalidate(); }
        }

        public void AddTick(float position, string text)
        {
            m_ticks.Add(new KeyValuePair<float, string>(position, text));
            Invalidate();
        }

        public void ClearTicks()
        {
            m_ticks.Clear();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int pad = UIDefaults.Scale(15);
            // Inset by pad at the left and right and 2 px from the top, the bar takes half the
            // height less 4, leaving the lower half for captions; its width never drops below 1.
            Rectangle bar = new Rectangle(pad, 2, System.Math.Max(1, Width - 2 * pad), Height / 2 - 4);
            e.Graphics.FillRectangle(SystemBrushes.Window, bar);
            e.Graphics.FillRectangle(Brushes.LimeGreen, bar.X, bar.Y, bar.Width * m_value, bar.Height);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, bar);
            foreach (KeyValuePair<float, string> tick in m_ticks)
            {
                // A tick at 0.5 on a bar at x 15 with width 200 lands at x 115, and its caption is
                // shifted left by half its measured width to centre it there.
                float x = bar.X + bar.Width * tick.Key;
                e.Graphics.DrawLine(SystemPens.ControlText, x, bar.Bottom, x, bar.Bottom + 4);
                SizeF size = e.Graphics.MeasureString(tick.Value, Font);
                e.Graphics.DrawString(tick.Value, Font, SystemBrushes.ControlText, x - size.Width / 2, bar.Bottom + 5);
            }
        }
    }
}
