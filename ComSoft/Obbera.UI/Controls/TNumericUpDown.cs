using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Numeric up/down in the dialog font.</summary>
    public class TNumericUpDown : NumericUpDown
    {
        public TNumericUpDown()
        {
            Font = UIDefaults.DialogFont;
        }
    }
}
