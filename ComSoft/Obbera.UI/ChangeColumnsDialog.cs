/*
 * Builds a grid with one row per entry of the given field list: the left cell shows the
 * GetFieldName text read-only, and the right cell is a drop-down of every GetField entry, preset
 * to that row's own entry. NewColumns commits any edit still open and pairs each original name, in
 * the original order, with the entry now chosen in its row. Rows and the list stay index-aligned
 * because the grid allows no added or deleted rows.
 */
using System.Resources;
using System.Windows.Forms;
using Obbera.UI.Forms;
using SydaTia;

namespace Obbera.UI
{
    /// <summary>Reassigns the captions of a measurement's columns: for each column (old caption) the user picks the caption
    /// it is to have; NewColumns gives old caption -> new caption.</summary>
    public class ChangeColumnsDialog : DialogForm
    {
        private readonly DataGridView m_grid = new DataGridView();
        private readonly FieldList m_columns;

        public ChangeColumnsDialog(ResourceManager rm, FieldList columns) : base(GetText(rm, "Header.ChangeColumns.Text", "Change columns"), 420, 320, true)
        {
            m_columns = columns;
            m_grid.SetBounds(10, 10, 400, 260);
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = GetText(rm, "Column.Column.Text", "Column"), ReadOnly = true, Width = 190 });
            DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn { HeaderText = GetText(rm, "Column.NewColumn.Text", "New column"), Width = 190 };
            // The combo items are added before any row so that each row's preset value is one of
            // them; a combo box cell whose value is not among its items raises the grid's
            // DataError.
            for (int i = 0; i < columns.Count; i++)
                combo.Items.Add(columns.GetField(i));
            m_grid.Columns.Add(combo);
            for (int i = 0; i < columns.Count; i++)
                m_grid.Rows.Add(columns.GetFieldName(i), columns.GetField(i));
            Controls.Add(m_grid);
        }

        public FieldList NewColumns()
        {
            // Commits a drop-down choice still in edit mode; without it the row last changed could
            // return its old value.
            m_grid.EndEdit();
            FieldList fields = new FieldList();
            for (int i = 0; i < m_columns.Count; i++)
                fields.AddField(m_columns.GetFieldName(i), m_grid.Rows[i].Cells[1].Value);
            return fields;
        }
    }
}
