using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Combo box in the dialog font.</summary>
    public class TComboBox : ComboBox
    {
        public TComboBox()
        {
            Font = UIDefaults.DialogFont;
        }
    }
}
