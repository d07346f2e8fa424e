/*
 * Shows module shortcuts as a custom-drawn list of 60-pixel rows. Items.Add stores a bitmap, a
 * description and a ModulIndex, then repaints. OnPaint draws each row, and mouse moves keep the
 * row under the cursor in m_hot so it can be highlighted. A click maps the point back to a row and
 * raises ItemClicked with that row's ModulIndex. The row geometry in OnPaint and in RowAt must
 * stay in step: both use a 2-pixel top margin and RowHeight spacing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obbera.Modul;

namespace Obbera.UI.Favorites
{
    /// <summary>The start page's favourites: one 60 pixel row per module (bitmap and description); a click raises ItemClicked.</summary>
    public class TFavorites : Control
    {
        public class Item
        {
            public Bitmap Bitmap;
            public string Description;
            public ModulIndex Index;
        }

        /// <summary>
        /// Only the three-argument Add repaints the owner; the inherited List members (Add(Item),
        /// Remove, Clear and so on) change the rows without invalidating the control.
        /// </summary>
        public class ItemCollection : List<Item>
        {
            private readonly TFavorites m_owner;

            internal ItemCollection(TFavorites owner)
            {
                m_owner = owner;
            }

            public void Add(Bitmap bitmap, string description, ModulIndex index)
            {
                Add(new Item { Bitmap = bitmap, Description = description, Index = index });
                m_owner.Invalidate();
            }
        }

        private const int RowHeight = 60;
        private readonly ItemCollection m_items;
        /// <summary>
        /// Index of the highlighted row, or -1 when the cursor is over no row.
        /// </summary>
        private int m_hot = -1;

        public event TFavoritesClickedEventHandler ItemClicked;

        public TFavorites()
        {
            m_items = new ItemCollection(this);
            // Double buffering with full painting in WM_PAINT avoids flicker when the highlight
            // moves, and ResizeRedraw repaints the rows when the width changes.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            Font = new Font(UIDefaults.DialogFont.FontFamily, 12f);
            Cursor = Cursors.Hand;
        }

        public ItemCollection Items { get { return m_items; } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < m_items.Count; i++)
            {
                // Row i starts at y = 2 + i * 60 and is 56 pixels high, which leaves a 4-pixel
                // gap; for example, row 1 covers y 62 to 117.
                Rectangle row = new Rectangle(2, 2 + i * RowHeight, Width - 4, RowHeight - 4);
                if (i == m_hot)
                    using (Brush brush = new SolidBrush(Color.FromArgb(40, SystemColors.Highlight)))
                        e.Graphics.FillRectangle(brush, row);
                if (m_items[i].Bitmap != null)
                    e.Graphics.DrawImage(m_items[i].Bitmap, row.Left + 4, row.Top + 4, RowHeight - 12, RowHeight - 12);
                // The text starts RowHeight pixels from the row's left edge, past the icon, is
                // centred vertically, and is cut with an ellipsis when it is too wide.
                TextRenderer.DrawText(e.Graphics, m_items[i].Description, Font, Rectangle.FromLTRB(row.Left + RowHeight, row.Top, row.Right, row.Bottom),
                    ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        private int RowAt(Point p)
        {
            // Example: y = 130 gives (128) / 60 = 2, so row 2. The p.Y >= 2 test is needed because
            // integer division truncates toward zero, so y = 0 or 1 would otherwise give row 0.
            // Points in the 4-pixel gap count as the row above it.
            int row = (p.Y - 2) / RowHeight;
            return p.Y >= 2 && row < m_items.Count ? row : -1;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int hot = RowAt(e.Location);
            // Repaints only when the hot row changes, not on every mouse move.
            if (hot != m_hot)
            {
                m_hot = hot;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears the highlight once the cursor leaves the control.
            m_hot = -1;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int row = RowAt(e.Location);
            // Only the y position is checked, so a click anywhere across the width of a row
            // counts; clicks below the last row give -1 and raise nothing.
            if (row >= 0 && ItemClicked != null)
                ItemClicked(this, new TFavoritesClickedEventArgs(m_items[row].Index));
        }
    }
}
