using System.Windows.Forms;

namespace Obbera.Module.Measurement.Formula
{
    /// <summary>Text box for a formula; the channels that may be used are given as "[name]".</summary>
    public class FormulaEditor : TextBox
    {
        /// <summary>
        /// Starts empty, not null, before any set.
        /// </summary>
        private string[] m_availChannels = new string[0];

        public string[] AvailChannels
        {
            get { return m_availChannels; }
            set
            {
                m_availChannels = value;
                // Cleared first so suggestions match the new array instead of piling up old names.
                AutoCompleteCustomSource.Clear();
                AutoCompleteCustomSource.AddRange(value);
            }
        }
    }
}
