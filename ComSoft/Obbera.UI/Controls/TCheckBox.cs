using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>Check box in the dialog font.</summary>
    public class TCheckBox : CheckBox
    {
        public TCheckBox()
        {
            Font = UIDefaults.DialogFont;
            // AutoSize fits the box to its text in the dialog font.
            AutoSize = true;
        }
    }
}
