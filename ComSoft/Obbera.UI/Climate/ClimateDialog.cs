using System;
using System.Globalization;
using System.Windows.Forms;
using Obbera.UI.Forms;

namespace Obbera.UI.Climate
{
    /// <summary>Takes the climate data of the system's place: lowest two-day mean temperature and heating degree days
    /// (an empty field gives NaN and leaves the form's value as it is).</summary>
    public class ClimateDialog : DialogForm
    {
        private readonly TextBox m_textMinTemp = new TextBox();
        private readonly TextBox m_textDegreeDays = new TextBox();

        public ClimateDialog() : base("Climate data", 360, 110, true)
        {
            AddLabel("Lowest two-day mean temperature (°C)", 10, 14, 240, 20);
            AddLabel("Heating degree days (Kd)", 10, 44, 240, 20);
            m_textMinTemp.SetBounds(260, 10, 90, 22);
            m_textDegreeDays.SetBounds(260, 40, 90, 22);
            Controls.Add(m_textMinTemp);
            Controls.Add(m_textDegreeDays);
        }

        private static float Parse(TextBox box)
        {
            float value;
            // Parsed with the current culture and no thousands separators: in de-DE, "-12,5" gives
            // -12.5 and "1.234" gives NaN. Empty text also gives NaN.
            return float.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : float.NaN;
        }

        public float SelectedMinTemp()
        {
            return Parse(m_textMinTemp);
        }

        /// <summary>
        /// Returns the heating degree days.
        /// </summary>
        public float SelectedHeizgradtage()
        {
            return Parse(m_textDegreeDays);
        }
    }
}
