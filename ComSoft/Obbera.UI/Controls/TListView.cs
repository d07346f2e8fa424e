using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>List view in the dialog font.</summary>
    public class TListView : ListView
    {
        public TListView()
        {
            // Only the font differs from a plain ListView.
            Font = UIDefaults.DialogFont;
        }
    }
}
