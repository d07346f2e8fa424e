/*
 * Shows one value in large bold text with a unit line beneath it. It also tracks the smallest and
 * largest values that parse as numbers. Setting Value or Type, or calling Reset, goes through
 * Show, which picks the actual text, the minimum or the maximum according to Type.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Display of one measured value (big) with its unit; Type 0 shows the actual value, 1 the minimum, 2 the maximum since Reset.</summary>
    public class TDisplayField : UserControl
    {
        private readonly Label m_value = new Label();
        private readonly Label m_unit = new Label();
        private string m_actual = string.Empty;
        /// <summary>
        /// NaN marks that no numeric value has arrived since construction or the last Reset.
        /// </summary>
        private double m_min = double.NaN, m_max = double.NaN;
        private int m_type;

        public TDisplayField()
        {
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = Color.White;
            m_value.Dock = DockStyle.Fill;
            m_value.TextAlign = ContentAlignment.MiddleRight;
            m_value.Font = new Font(UIDefaults.DialogFont.FontFamily, 20f, FontStyle.Bold);
            m_unit.Dock = DockStyle.Bottom;
            m_unit.TextAlign = ContentAlignment.MiddleRight;
            m_unit.Font = UIDefaults.DialogFont;
            Controls.Add(m_value);
            Controls.Add(m_unit);
        }

        public string Unit
        {
            get { return m_unit.Text; }
            set { m_unit.Text = value; }
        }

        public int Type
        {
            get { return m_type; }
            set { m_type = value; Show(); }
        }

        public string Value
        {
            get { return m_actual; }
            set
            {
                m_actual = value ?? string.Empty;
                double d;
                // Only text that parses as a number in the current culture updates minimum and
                // maximum; other text is still shown as the actual value.
                if (double.TryParse(m_actual, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                {
                    // For example, the values 5, 3 and 8 leave a minimum of 3 and a maximum of 8.
                    if (double.IsNaN(m_min) || d < m_min) m_min = d;
                    if (double.IsNaN(m_max) || d > m_max) m_max = d;
                }
                Show();
            }
        }

        /// <summary>Forgets minimum and maximum.</summary>
        public void Reset()
        {
            m_min = m_max = double.NaN;
            Show();
        }

        /// <summary>
        /// Hides Control.Show; a call through a Control reference runs the base method instead.
        /// </summary>
        private new void Show()
        {
            // Any Type other than 0 or 1 shows the maximum.
            double shown = m_type == 1 ? m_min : m_max;
            m_value.Text = m_type == 0 ? m_actual : (double.IsNaN(shown) ? string.Empty : shown.ToString(CultureInfo.CurrentCulture));
        }
    }
}
