/*
 * Keeps a list of controls, each tied to a (column, row) cell, as child controls of a details-view
 * list. PlaceControls recomputes each control's rectangle from the item bounds and column widths,
 * taking the columns' display order into account. It runs after each add, after each column width
 * change and after every paint message, so the controls follow when the view changes. Controls
 * whose row or column does not exist are hidden. RemoveAllEmbeddedControls disposes the controls
 * it removes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obbera.UI.Controls
{
    /// <summary>List view (details) that holds controls in its cells, kept on their cell when columns or the view move.</summary>
    public class ListViewEx : ListView
    {
        private class Embedded
        {
            public Control Control;
            public int Column, Row;
            /// <summary>
            /// Fill sizes the control to the whole cell; any other value only moves the control to
            /// the cell's top-left corner.
            /// </summary>
            public DockStyle Dock;
        }

        private readonly List<Embedded> m_controls = new List<Embedded>();

        public ListViewEx()
        {
            View = View.Details;
            Font = UIDefaults.DialogFont;
        }

        public void AddEmbeddedControl(Control control, int column, int row)
        {
            AddEmbeddedControl(control, column, row, DockStyle.Fill);
        }

        public void AddEmbeddedControl(Control control, int column, int row, DockStyle dock)
        {
            m_controls.Add(new Embedded { Control = control, Column = column, Row = row, Dock = dock });
            Controls.Add(control);
            PlaceControls();
        }

        public Control GetEmbeddedControl(int column, int row)
        {
            // Returns the first control added for that cell when several share it, and null when
            // none does.
            Embedded e = m_controls.Find(c => c.Column == column && c.Row == row);
            return e == null ? null : e.Control;
        }

        public void RemoveAllEmbeddedControls()
        {
            foreach (Embedded e in m_controls)
            {
                Controls.Remove(e.Control);
                e.Control.Dispose();
            }
            m_controls.Clear();
        }

        private void PlaceControls()
        {
            foreach (Embedded e in m_controls)
            {
                // Hidden rather than removed, so the control shows again at a later placement once
                // its row and column exist.
                if (e.Row >= Items.Count || e.Column >= Columns.Count) { e.Control.Visible = false; continue; }
                // Starts at the item's left edge and adds the widths of all columns displayed
                // before this one: columns 100 and 80 wide shown ahead of it move X 180 to the
                // right.
                Rectangle cell = new Rectangle(Items[e.Row].Bounds.X, Items[e.Row].Bounds.Y, Columns[e.Column].Width, Items[e.Row].Bounds.Height);
                foreach (ColumnHeader column in Columns)
                    if (column.DisplayIndex < Columns[e.Column].DisplayIndex) cell.X += column.Width;
                // A control whose row lies wholly above the client area (bottom at or above 0) is
                // hidden.
                e.Control.Visible = cell.Bottom > 0;
                if (e.Dock == DockStyle.Fill) e.Control.Bounds = cell;
                else e.Control.Location = cell.Location;
            }
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            PlaceControls();
        }

        /// <summary>
        /// Placement runs after the base paint handling, so the controls are moved on every repaint
        /// of the list.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            const int WM_PAINT = 0x000F;
            if (m.Msg == WM_PAINT) PlaceControls();
        }
    }
}
