/*
 * A modal list of the locked values with the columns Name, PC and Instrument; the texts come from
 * rm, with English fallbacks. The caller decides from the DialogResult whether to go on.
 */
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;

namespace Obbera.UI.Forms
{
    /// <summary>Lists the values that stay as on the instrument (name, PC, instrument); OK goes on, Cancel stops.</summary>
    public class LockedValuesDialog : DialogForm
    {
        public LockedValuesDialog(ResourceManager rm, IList<LockedValue> values)
            : base(GetText(rm, "Header.LockedValues.Text", "Locked values"), 460, 260, true)
        {
            AddLabel(GetText(rm, "Label.LockedValues.Text", "These values are locked on the instrument and are not transmitted:"), 10, 10, 440, 20);
            // Details view with full-row selection and headers that don't respond to clicks.
            ListView list = new ListView { View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            list.Columns.Add(GetText(rm, "Column.Name.Text", "Name"), 180);
            list.Columns.Add(GetText(rm, "Column.PC.Text", "PC"), 120);
            list.Columns.Add(GetText(rm, "Column.Device.Text", "Instrument"), 120);
            // One row per value, with the sub-items in the same order as the column headers;
            // values must not be null, because foreach enumerates it.
            foreach (LockedValue value in values)
                list.Items.Add(new ListViewItem(new[] { value.Name, value.PC, value.Device }));
            list.SetBounds(10, 34, 440, 176);
            Controls.Add(list);
        }
    }
}
