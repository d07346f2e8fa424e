/*
 * Shows the first table of a DataSet as a details-view list. AddColumn registers a Column
 * description next to each ListView header. Any change of DataSet, OrderColumn or Preferences, or
 * a header click, rebuilds every item through Fill. Fill copies the rows, sorts them stably by the
 * order column's TColumnOrder and the reverse flag, formats each cell for its column, keeps the
 * DataRow in the item's Tag, and then reapplies the italic ranges. GetFields reads a row back from
 * that Tag, and selection events, SetSelection and the Excel export all depend on it. m_columns
 * and the ListView's Columns stay index-aligned, so column i of one always matches column i of the
 * other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using SydaTia;

namespace Obbera.UI.Controls
{
    /// <summary>List of rows in columns (a ListView in details view). Columns name the DataSet field they show; header texts are
    /// "Column." + key + ".Text" in the resources; a width &lt; 0 is a percentage of the list width, 0 hides the column.
    /// Rows come from the first table of DataSet and are sorted by OrderColumn; a header click sorts by that column (again: reversed).
    /// Keys: Enter/double click = viewEvent, Delete = deleteEvent, Insert = newEvent, F2 = changeEvent.</summary>
    public class TDataList : ListView
    {
        /// <summary>
        /// Settings kept beside the ListView header at the same index. Width holds the configured
        /// value rather than the pixel width, so ResizeColumns can recompute percentages on each
        /// resize; the Preferences setter can overwrite it with stored pixels.
        /// </summary>
        private class Column
        {
            public string Field;
            public int Width;
            public TColumnOrder Order;
            public TDateFormat DateFormat;
            public FieldList Translate;
        }

        /// <summary>
        /// Same order and count as Columns; every index used in this class relies on that
        /// alignment.
        /// </summary>
        private readonly List<Column> m_columns = new List<Column>();
        private DataSet m_dataSet;
        /// <summary>
        /// Fill sorts only when a registered column has this exact field; the empty string matches
        /// no normal field, so the table order is kept.
        /// </summary>
        private string m_orderColumn = string.Empty;
        /// <summary>
        /// Negates the column's own comparison. The OrderColumn setter resets it, and clicking the
        /// current sort header again toggles it.
        /// </summary>
        private bool m_reverse;
        /// <summary>
        /// Flat pairs of (start index, count). Null means no ranges, so ApplyRanges shows every row
        /// in the regular style.
        /// </summary>
        private int[] m_ranges;

        /// <summary>
        /// Raised on every selection change; with nothing selected it carries index -1 and an empty
        /// FieldList.
        /// </summary>
        public event TDataListSelectionEventHandler selectionEvent;
        public event EventHandler viewEvent;
        public event EventHandler deleteEvent;
        public event EventHandler newEvent;
        public event EventHandler changeEvent;
        public event EventHandler RangesChanged;

        public TDataList()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            MultiSelect = false;
            Font = UIDefaults.DialogFont;
            // Header clicks and Fill sort only while this is true.
            Sortable = true;
        }

        public bool Sortable { get; set; }
        /// <summary>
        /// ApplyRanges changes item fonts only when this is true, and it reads the flag only when
        /// Fill or SetRanges runs.
        /// </summary>
        public bool HasItalics { get; set; }
        public bool HasRanges { get; set; }

        /// <summary>As on .NET: a list without a handle yet (created hidden) invokes on the thread of the nearest parent that has one;
        /// Mono would run the method on the calling thread and so create the list's handle there.</summary>
        public new object Invoke(Delegate method, params object[] args)
        {
            // Climbs to the nearest ancestor that has a handle. If no ancestor has one, the loop
            // stops at the top-level parent.
            Control control = this;
            while (!control.IsHandleCreated && control.Parent != null) control = control.Parent;
            // The list's own Invoke is used only when it has a handle or has no parent; otherwise
            // the ancestor found above marshals the call.
            return control == this ? base.Invoke(method, args) : control.Invoke(method, args);
        }

        public void AddColumn(ResourceManager rm, string key, int width)
        {
            // The field defaults to the key, so the resource key and the DataTable column share
            // one name.
            AddColumn(rm, key, width, key);
        }

        public void AddColumn(ResourceManager rm, string key, int width, string field)
        {
            // Defaults are ascending text order, date plus time display and no translation.
            AddColumn(rm, key, width, field, TColumnOrder.Ascending);
        }

        public void AddColumn(ResourceManager rm, string key, int width, string field, TColumnOrder order)
        {
            AddColumn(rm, key, width, field, order, TDateFormat.DateTime, null);
        }

        public void AddColumn(ResourceManager rm, string key, int width, string field, TColumnOrder order, TDateFormat dateFormat)
        {
            AddColumn(rm, key, width, field, order, dateFormat, null);
        }

        /// <summary>Column whose header text is followed by the suffix (e.g. a unit).</summary>
        public void AddColumn(ResourceManager rm, string key, int width, string field, TColumnOrder order, string headerSuffix)
        {
            AddColumn(rm, key, width, field, order, TDateFormat.DateTime, null);
            // The header was added by the call above, so Columns[Count - 1] is that new column;
            // the suffix follows the resource text or the key.
            Columns[Columns.Count - 1].Text += headerSuffix;
        }

        /// <summary>Column whose stored values are shown as the texts of the translation list (field name = stored value).</summary>
        public void AddColumn(ResourceManager rm, string key, int width, string field, TColumnOrder order, FieldList translate)
        {
            AddColumn(rm, key, width, field, order, TDateFormat.DateTime, translate);
        }

        private void AddColumn(ResourceManager rm, string key, int width, string field, TColumnOrder order, TDateFormat dateFormat, FieldList translate)
        {
            string text = null;
            // A null ResourceManager or a missing resource set leaves text null, and the header
            // then falls back to the key.
            try { text = rm == null ? null : rm.GetString("Column." + key + ".Text", Localize.Language); }
            catch (MissingManifestResourceException) { }
            // The Column entry is added before the header, so both lists grow in step.
            m_columns.Add(new Column { Field = field, Width = width, Order = order, DateFormat = dateFormat, Translate = translate });
            Columns.Add(key, text ?? key);
            // Every add recomputes all widths, because a percentage depends on the current client
            // width.
            ResizeColumns();
        }

        private void ResizeColumns()
        {
            // The scroll bar width is always subtracted, so percentages that add up to 100 fit
            // beside a vertical scroll bar.
            int client = ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            for (int i = 0; i < m_columns.Count; i++)
            {
                int width = m_columns[i].Width;
                // Negative widths become a percentage of the client width, with at least 20
                // pixels. For example, a client width of 600 minus a 17-pixel scroll bar leaves
                // 583, and -25 gives 583 * 25 / 100 = 145. A width of 0 stays 0.
                Columns[i].Width = width < 0 ? Math.Max(20, client * -width / 100) : width;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Percentage columns follow every resize; fixed widths are simply assigned again
            // unchanged.
            ResizeColumns();
        }

        /// <summary>Field name of the column the rows are sorted by.</summary>
        public string OrderColumn
        {
            get { return m_orderColumn; }
            set
            {
                // Null is stored as empty. Choosing a column always starts in the column's own
                // direction and refills the list.
                m_orderColumn = value ?? string.Empty;
                m_reverse = false;
                Fill();
            }
        }

        public DataSet DataSet
        {
            get { return m_dataSet; }
            set
            {
                // Assigning refills even when the same DataSet is set again, so reassigning
                // refreshes the view.
                m_dataSet = value;
                Fill();
            }
        }

        private string Format(Column column, object value)
        {
            // Null and DBNull show as empty cells.
            if (value == null || value == DBNull.Value) return string.Empty;
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                // Only Date shows the short date alone; every other TDateFormat value maps to
                // DateTime and shows the short date and short time in the current culture.
                return column.DateFormat == TDateFormat.Date ? date.ToShortDateString() : date.ToShortDateString() + " " + date.ToShortTimeString();
            }
            // The culture-formatted text is used as the translation key. For example, a stored 2
            // shows the text of the translation field named "2"; values the list lacks show
            // unchanged.
            string text = Convert.ToString(value, CultureInfo.CurrentCulture);
            if (column.Translate != null && column.Translate.IsAvailable(text))
                return column.Translate.GetField(text);
            return text;
        }

        private void Fill()
        {
            // BeginUpdate and EndUpdate bracket the rebuild, so the list repaints once.
            BeginUpdate();
            // Items are cleared even when no DataSet or table is set, leaving an empty list.
            Items.Clear();
            if (m_dataSet != null && m_dataSet.Tables.Count > 0)
            {
                DataTable table = m_dataSet.Tables[0];
                // Rows are copied into a list, so sorting never reorders the DataTable itself.
                List<DataRow> rows = new List<DataRow>();
                foreach (DataRow row in table.Rows) rows.Add(row);
                int order = m_columns.FindIndex(c => c.Field == m_orderColumn);
                // Sorting needs a registered column for the order field, Sortable set, and the
                // field present in the table; otherwise rows keep table order.
                if (order >= 0 && Sortable && table.Columns.Contains(m_orderColumn))
                    Sort(rows, m_columns[order], m_reverse);
                foreach (DataRow row in rows)
                {
                    ListViewItem item = null;
                    foreach (Column column in m_columns)
                    {
                        // A column whose field the table lacks shows empty, which keeps sub-item
                        // indexes aligned with m_columns.
                        string text = table.Columns.Contains(column.Field) ? Format(column, row[column.Field]) : string.Empty;
                        // The first column becomes the item text and the others become sub-items,
                        // so SubItems[i] matches column i.
                        if (item == null) item = new ListViewItem(text);
                        else item.SubItems.Add(text);
                    }
                    // With no columns no item is created, so no rows are listed.
                    if (item != null)
                    {
                        // GetFields reads the row back from this Tag.
                        item.Tag = row;
                        Items.Add(item);
                    }
                }
            }
            // Ranges refer to item indexes, so they are reapplied after every rebuild.
            ApplyRanges();
            EndUpdate();
        }

        /// <summary>Sorts rows by the column's rule (stable; empty values go last).</summary>
        private static void Sort(List<DataRow> rows, Column column, bool reverse)
        {
            // None keeps table order, so reversal has no effect on such a column.
            if (column.Order == TColumnOrder.None) return;
            Comparison<DataRow> compare = (a, b) => Compare(a[column.Field], b[column.Field], column.Order);
            // Each row is paired with its original position, which serves as the tie-breaker,
            // because List.Sort on its own is not stable.
            List<KeyValuePair<int, DataRow>> keyed = new List<KeyValuePair<int, DataRow>>();
            for (int i = 0; i < rows.Count; i++) keyed.Add(new KeyValuePair<int, DataRow>(i, rows[i]));
            keyed.Sort((a, b) =>
            {
                int result = compare(a.Value, b.Value);
                // Only the comparison is negated, not the tie-breaker, so equal rows stay in table
                // order in both directions. Empty values, which normally sort last, come first
                // when reversed.
                if (reverse) result = -result;
                return result != 0 ? result : a.Key.CompareTo(b.Key);
            });
            for (int i = 0; i < rows.Count; i++) rows[i] = keyed[i].Value;
        }

        private static int Compare(object a, object b, TColumnOrder order)
        {
            bool emptyA = a == null || a == DBNull.Value || a.ToString().Length == 0;
            bool emptyB = b == null || b == DBNull.Value || b.ToString().Length == 0;
            // Null, DBNull and values with empty text count as empty and sort after all others;
            // two empty values are equal. For example, (DBNull, "x") gives 1.
            if (emptyA || emptyB) return emptyA == emptyB ? 0 : (emptyA ? 1 : -1);
            switch (order)
            {
                case TColumnOrder.Numeric:
                    double da, db;
                    // Each value's invariant text is parsed, so numeric column types compare by
                    // value: "9" sorts before "10", unlike a text comparison.
                    bool na = double.TryParse(Convert.ToString(a, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out da);
                    bool nb = double.TryParse(Convert.ToString(b, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out db);
                    if (na && nb) return da.CompareTo(db);
                    // Numbers sort before non-numbers; two non-numbers fall back to
                    // case-insensitive text comparison.
                    return na == nb ? string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase) : (na ? -1 : 1);
                case TColumnOrder.Date:
                case TColumnOrder.Latest:
                    int result = ToDate(a).CompareTo(ToDate(b));
                    // Latest is the Date order negated, which puts the newest first.
                    return order == TColumnOrder.Latest ? -result : result;
                case TColumnOrder.Descending:
                    return -string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
                default:
                    return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
            }
        }

        private static DateTime ToDate(object value)
        {
            if (value is DateTime) return (DateTime)value;
            DateTime date;
            // When parsing fails, date keeps DateTime.MinValue, so unparsable text sorts as the
            // earliest date.
            DateTime.TryParse(value.ToString(), CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
            return date;
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            // Clicks are ignored when sorting is off or when the header has no registered column.
            if (!Sortable || e.Column >= m_columns.Count) return;
            string field = m_columns[e.Column].Field;
            // Clicking the current sort column toggles the direction, and another column starts
            // unreversed. For example, clicking A, then A, then A gives normal, reversed, normal.
            bool reverse = field == m_orderColumn && !m_reverse;
            m_orderColumn = field;
            m_reverse = reverse;
            Fill();
        }

        /// <summary>Fields of the row by column field name.</summary>
        public FieldList GetFields(ListViewItem item)
        {
            FieldList fields = new FieldList();
            DataRow row = item.Tag as DataRow;
            // Every DataTable column of the row is added first, under its column name with its raw
            // value.
            if (row != null)
                foreach (DataColumn column in row.Table.Columns)
                    fields.SetField(column.ColumnName, row[column]);
            // Displayed texts are added only for column fields the row lacks, such as fields
            // missing from the table. Both counts bound the loop, so short items are read only as
            // far as they go.
            for (int i = 0; i < m_columns.Count && i < item.SubItems.Count; i++)
                if (!fields.IsAvailable(m_columns[i].Field)) fields.AddField(m_columns[i].Field, item.SubItems[i].Text);
            return fields;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // Without a subscriber no FieldList is built.
            if (selectionEvent == null) return;
            if (SelectedItems.Count > 0)
                selectionEvent(this, new TDataListSelectionEventArgs(SelectedItems[0].Index, GetFields(SelectedItems[0])));
            else
                selectionEvent(this, new TDataListSelectionEventArgs(-1, new FieldList()));
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // A double click raises viewEvent only when a row is selected.
            if (SelectedItems.Count > 0 && viewEvent != null) viewEvent(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            EventHandler handler = null;
            // Insert fires even with no selection; Enter, Delete and F2 need a selected row.
            switch (e.KeyCode)
            {
                case Keys.Enter: handler = SelectedItems.Count > 0 ? viewEvent : null; break;
                case Keys.Delete: handler = SelectedItems.Count > 0 ? deleteEvent : null; break;
                case Keys.Insert: handler = newEvent; break;
                case Keys.F2: handler = SelectedItems.Count > 0 ? changeEvent : null; break;
            }
            if (handler != null)
            {
                // Handled is set only when a handler runs, so other keys keep their default
                // behaviour.
                e.Handled = true;
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Selects (and shows) the first row whose field has that value.</summary>
        public void SetSelection(string field, string value)
        {
            foreach (ListViewItem item in Items)
            {
                // Builds a FieldList for each item until the first exact match; if nothing
                // matches, the selection is left unchanged.
                if (GetFields(item).GetField(field) == value)
                {
                    item.Selected = true;
                    item.Focused = true;
                    item.EnsureVisible();
                    return;
                }
            }
        }

        /// <summary>Writes the key field and the visible columns (header row in bold) of all rows, or only of the
        /// selected (with check boxes: checked) rows, into the workbook's first worksheet.</summary>
        public void ExportVisibleEntries(Infragistics.Documents.Excel.Workbook workbook, string keyField, RowExportType type)
        {
            // Uses the first worksheet, or creates one when the workbook has none.
            Infragistics.Documents.Excel.Worksheet sheet = workbook.Worksheets.Count > 0 ? workbook.Worksheets[0] : workbook.Worksheets.Add("obbera");
            List<int> columns = new List<int>();
            for (int i = 0; i < m_columns.Count && i < Columns.Count; i++)
                if (Columns[i].Width > 0 && m_columns[i].Field != keyField) columns.Add(i);
            sheet.Rows[0].CellFormat.Font.Bold = Infragistics.Documents.Excel.ExcelDefaultableBoolean.True;
            // The key column's header is the field name itself, not a resource text.
            sheet.Rows[0].Cells[0].Value = keyField;
            for (int c = 0; c < columns.Count; c++)
                sheet.Rows[0].Cells[c + 1].Value = Columns[columns[c]].Text;
            int r = 1;
            foreach (ListViewItem item in Items)
            {
                // r advances only for written rows, so skipped rows leave no gap in the sheet.
                if (type == RowExportType.SelectedRow && !(CheckBoxes ? item.Checked : item.Selected)) continue;
                // The key comes from GetFields, so it can be a DataTable column the list does not
                // show.
                sheet.Rows[r].Cells[0].Value = GetFields(item).GetField(keyField);
                for (int c = 0; c < columns.Count; c++)
                    sheet.Rows[r].Cells[c + 1].Value = item.SubItems[columns[c]].Text;
                r++;
            }
        }

        /// <summary>Sort column, direction and column widths in pixels, kept by callers in Config.</summary>
        public string Preferences
        {
            get
            {
                StringBuilder text = new StringBuilder();
                // The format is the order field, then 1 or 0 for reversed, then field=pixels for
                // each column, for example "Name;1;Name=120;Date=80".
                text.Append(m_orderColumn).Append(';').Append(m_reverse ? '1' : '0');
                for (int i = 0; i < m_columns.Count; i++)
                    text.Append(';').Append(m_columns[i].Field).Append('=').Append(Columns[i].Width);
                return text.ToString();
            }
            set
            {
                string[] parts = (value ?? string.Empty).Split(';');
                // An empty or malformed value with fewer than two parts leaves everything
                // unchanged.
                if (parts.Length < 2) return;
                for (int p = 2; p < parts.Length; p++)
                {
                    string[] pair = parts[p].Split('=');
                    int width;
                    int index = m_columns.FindIndex(c => c.Field == pair[0]);
                    // Only known fields with a parsable width are applied, and hidden columns
                    // (configured 0) stay hidden. The stored pixels replace a percentage, so that
                    // column stops scaling on resize.
                    if (pair.Length == 2 && index >= 0 && m_columns[index].Width != 0 && int.TryParse(pair[1], out width))
                    {
                        m_columns[index].Width = width;
                        Columns[index].Width = width;
                    }
                }
                // Order and direction are set directly instead of through OrderColumn, so the
                // stored reversal is kept; one Fill then rebuilds the list.
                m_orderColumn = parts[0];
                m_reverse = parts[1] == "1";
                Fill();
            }
        }

        /// <summary>Ranges of rows as pairs (first row, row count); with HasItalics rows outside every range show in italics.</summary>
        public void SetRanges(int[] ranges)
        {
            // The array reference itself is kept, and GetRanges returns the same instance.
            m_ranges = ranges;
            ApplyRanges();
        }

        public int[] GetRanges()
        {
            return m_ranges;
        }

        private void ApplyRanges()
        {
            if (!HasItalics) return;
            foreach (ListViewItem item in Items)
            {
                // No ranges means every row counts as inside.
                bool inRange = m_ranges == null;
                for (int i = 0; m_ranges != null && i + 1 < m_ranges.Length; i += 2)
                    inRange |= item.Index >= m_ranges[i] && item.Index < m_ranges[i] + m_ranges[i + 1];
                // Each item gets a new font built from the list Font with only the style changed.
                item.Font = new Font(Font, inRange ? FontStyle.Regular : FontStyle.Italic);
            }
        }
    }
}
