using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Radio button in the dialog font.</summary>
    public class TRadioButton : RadioButton
    {
        public TRadioButton()
        {
            Font = UIDefaults.DialogFont;
            // The size follows the text.
            AutoSize = true;
        }
    }
}
