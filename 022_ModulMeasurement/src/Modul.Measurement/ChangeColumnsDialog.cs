/*
 * Modal dialog listing each column of a measurement with an editable new name beside it, returned
 * by NewColumns as a FieldList whose names are the old names and whose values are the edited ones.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using SydaTia;

namespace Obbera.Modul.Measurement
{
    /// <summary>Lets the user give the columns of a measurement new names (old name -> new name).</summary>
    internal class ChangeColumnsDialog : Form
    {
        private DataGridView m_grid = new DataGridView();

        public ChangeColumnsDialog(ResourceManager rm, FieldList columns)
        {
            Text = Localize.GetText(rm, "Dialog.ChangeColumns.Text");
            ClientSize = new Size(420, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;

            m_grid.SetBounds(10, 10, 400, 300);
            // Rows can be neither added nor deleted, so NewColumns returns the same columns in the
            // same order the constructor was given.
            m_grid.AllowUserToAddRows = m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_grid.Columns.Add("Old", Localize.GetText(rm, "Column.OldName.Text"));
            m_grid.Columns.Add("New", Localize.GetText(rm, "Column.NewName.Text"));
            // Only the old name is read-only; the new name starts as the field's current value.
            m_grid.Columns[0].ReadOnly = true;
            for (int i = 0; i < columns.Count; i++)
                m_grid.Rows.Add(columns.GetFieldName(i), columns.GetField(i));
            Controls.Add(m_grid);

            Button ok = new Button { Text = Localize.GetText(rm, "Button.OK.Text"), DialogResult = DialogResult.OK, Bounds = new Rectangle(230, 325, 85, 25) };
            Button cancel = new Button { Text = Localize.GetText(rm, "Button.Cancel.Text"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(325, 325, 85, 25) };
            Controls.Add(ok);
            Controls.Add(cancel);
            // Enter and Escape close the dialog with OK or Cancel through the buttons'
            // DialogResult.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>The columns: name = old name, value = new name.</summary>
        public FieldList NewColumns()
        {
            FieldList fields = new FieldList();
            foreach (DataGridViewRow row in m_grid.Rows)
                fields.AddField((string)row.Cells[0].Value, (row.Cells[1].Value ?? string.Empty).ToString());
            return fields;
        }
    }
}
