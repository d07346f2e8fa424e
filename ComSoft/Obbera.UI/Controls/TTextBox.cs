using System;
using System.Globalization;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Text box that accepts only the characters of its input mask and shows an error text in a tool tip.</summary>
    public class TTextBox : TextBox
    {
        public enum Mask
        {
            None, Integer, Signed, Float, UnsignedFloat, OneDecimalPlace, Time,
            String = None, FLOAT = Float, Float_ = Float, Floating = Float, FloatValue = Float, Double = Float, FixedPoint = Float, Float_0_9 = Float,
            DecimalNegative = Float, Mask_Signed_Float = Float, FloatPositiveValue = UnsignedFloat,
        }

        private static readonly ToolTip s_toolTip = new ToolTip();
        private string m_errorString = string.Empty;

        public TTextBox()
        {
            Font = UIDefaults.DialogFont;
        }

        public Mask Masked { get; set; }

        /// <summary>Text shown as tool tip and marked in colour while the entry is wrong; empty when it is right.</summary>
        public string ErrorString
        {
            get { return m_errorString; }
            set
            {
                m_errorString = value ?? string.Empty;
                s_toolTip.SetToolTip(this, m_errorString);
                BackColor = m_errorString.Length > 0 ? System.Drawing.Color.MistyRose : System.Drawing.SystemColors.Window;
            }
        }

        /// <summary>True when the user changed the text since it was last set by code.</summary>
        public bool IsDirty()
        {
            return Modified;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !IsAllowed(Masked, e.KeyChar))
                e.Handled = true;
            base.OnKeyPress(e);
        }

        public static bool IsAllowed(Mask mask, char c)
        {
            string sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            switch (mask)
            {
                case Mask.Integer: return char.IsDigit(c);
                case Mask.Signed: return char.IsDigit(c) || c == '-';
                case Mask.Float: return char.IsDigit(c) || c == '-' || sep.IndexOf(c) >= 0;
                case Mask.UnsignedFloat:
                case Mask.OneDecimalPlace: return char.IsDigit(c) || sep.IndexOf(c) >= 0;
                case Mask.Time: return char.IsDigit(c) || c == ':';
                default: return true;
            }
        }
    }
}
