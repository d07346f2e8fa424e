/*
 * Lets the user edit a graph's curves in a grid, one row per item in list order, plus a check box
 * for clock time on the x axis. The constructor copies each item's state into the grid, and the
 * Color cell shows its colour as a background that opens a colour picker when clicked. On OK, OnOK
 * reads the grid back row by row into the items at the same index, so graph.Items must keep its
 * order and count while the dialog is open. Cancel writes nothing back.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Obbera.UI.Graph
{
    /// <summary>Edits a TGraph's curves (shown, legend, colour, autoscale or fixed min/max) and its x axis.</summary>
    public class TGraphDialogEx : Form
    {
        private readonly TGraph m_graph;
        private readonly DataGridView m_grid = new DataGridView();
        private readonly CheckBox m_checkClock = new CheckBox();

        public TGraphDialogEx(TGraph graph)
        {
            m_graph = graph;
            Text = "Graph settings";
            Font = UIDefaults.DialogFont;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 360);
            m_grid.SetBounds(10, 10, 620, 270);
            m_grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Channel", ReadOnly = true });
            m_grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Show", Width = 50 });
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Legend", Width = 160 });
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Color", Width = 60, ReadOnly = true });
            m_grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Autoscale", Width = 70 });
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Min", Width = 80 });
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Max", Width = 80 });
            foreach (TGraphItem item in graph.Items)
            {
                // Cell order must match the column order above, because OnOK reads cells by index
                // 1 to 6. Min and Max show ScaleMin and ScaleMax, the scale in use, formatted in
                // the current culture so that TryParse reads them back the same way.
                int row = m_grid.Rows.Add(item.Name, item.Curve > 0, item.Legend, string.Empty, item.Autoscale,
                    item.ScaleMin.ToString(CultureInfo.CurrentCulture), item.ScaleMax.ToString(CultureInfo.CurrentCulture));
                // Setting SelectionBackColor as well keeps the colour visible while the cell is
                // selected. OnOK reads the chosen colour from BackColor, not from the cell's
                // value.
                m_grid.Rows[row].Cells[3].Style.BackColor = m_grid.Rows[row].Cells[3].Style.SelectionBackColor = item.Color;
            }
            m_grid.CellClick += OnCellClick;
            m_checkClock.Text = "Clock time on the x axis";
            m_checkClock.Checked = graph.ShowAbsoluteTime;
            m_checkClock.SetBounds(10, 290, 300, 24);
            m_checkClock.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            ok.SetBounds(450, 322, 85, 26);
            cancel.SetBounds(545, 322, 85, 26);
            ok.Click += OnOK;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { m_grid, m_checkClock, ok, cancel });
        }

        private void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Reacts only to clicks on a data row's Color cell, since header clicks have RowIndex
            // -1.
            if (e.RowIndex < 0 || e.ColumnIndex != 3)
                return;
            DataGridViewCell cell = m_grid.Rows[e.RowIndex].Cells[3];
            using (ColorDialog dlg = new ColorDialog { Color = cell.Style.BackColor })
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    cell.Style.BackColor = cell.Style.SelectionBackColor = dlg.Color;
        }

        private void OnOK(object sender, EventArgs e)
        {
            // Commits a cell that is still being edited, so a value just typed or a box just
            // ticked is in Value before it is read.
            m_grid.EndEdit();
            for (int i = 0; i < m_graph.Items.Count; i++)
            {
                TGraphItem item = m_graph.Items[i];
                DataGridViewCellCollection cells = m_grid.Rows[i].Cells;
                // A shown curve keeps its number, and one switched back on takes its row position
                // plus one, e.g. row 2 becomes curve 3. Unticking sets 0, which hides it.
                item.Curve = (bool)cells[1].Value ? (item.Curve > 0 ? item.Curve : i + 1) : 0;
                item.Legend = Convert.ToString(cells[2].Value);
                item.Color = cells[3].Style.BackColor;
                item.Autoscale = (bool)cells[4].Value;
                double min, max;
                // Fixed limits are taken only when autoscale is off, both values parse and min is
                // below max. For example, 10 and 5 are ignored and the previous MinValue and
                // MaxValue stay. ApplyScale then recomputes ScaleMin and ScaleMax in every case.
                if (!item.Autoscale && double.TryParse(Convert.ToString(cells[5].Value), out min)
                    && double.TryParse(Convert.ToString(cells[6].Value), out max) && min < max)
                {
                    item.MinValue = min;
                    item.MaxValue = max;
                }
                item.ApplyScale();
            }
            m_graph.ShowAbsoluteTime = m_checkClock.Checked;
            m_graph.IsZoomed = false;
        }
    }
}
