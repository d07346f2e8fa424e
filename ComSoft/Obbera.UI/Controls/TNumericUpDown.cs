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

        /// <summary>Mono's UpDownBase leaves ChangingText set when the refreshed text equals the old one; the next typed
        /// text would then be taken for its own change and never reach Value.</summary>
        protected override void UpdateEditText()
        {
            base.UpdateEditText();
            // This must run after the base call, because the base call is what leaves the flag
            // set.
            ChangingText = false;
        }
    }
}
