// Stands in for Infragistics.Win.UltraWinGrid: UltraGrid on a Windows Forms DataGridView (band 0 shown, bands per DataSet table).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Infragistics.Shared;
using Infragistics.Win.UltraWinScrollBar;

namespace Infragistics.Win
{
    public class ValueListItem
    {
        public ValueListItem(object dataValue, string displayText) { DataValue = dataValue; DisplayText = displayText; }
        public object DataValue { get; set; }
        public string DisplayText { get; set; }
        public override string ToString() => DisplayText;
    }

    public class ValueListItemsCollection : List<ValueListItem>
    {
        public ValueListItem Add(object dataValue, string displayText) { var i = new ValueListItem(dataValue, displayText); base.Add(i); return i; }
        public ValueListItem Add(object dataValue) => Add(dataValue, Convert.ToString(dataValue));
        public ValueListItem Insert(int index, object dataValue, string displayText) { var i = new ValueListItem(dataValue, displayText); Insert(index, i); return i; }
    }

    /// <summary>Value list of a column: the column then shows as a drop-down of its items.</summary>
    public class ValueList
    {
        public ValueList() { }
        public ValueList(string key) { Key = key; }
        public string Key { get; set; }
        public ValueListItemsCollection ValueListItems { get; } = new ValueListItemsCollection();
        public int MaxDropDownItems { get; set; }
    }

    public class ValueListsCollection : List<ValueList>
    {
        public ValueList Add(string key) { var v = new ValueList(key); Add(v); return v; }
        public ValueList this[string key] => this.First(v => v.Key == key);
    }
}

namespace Infragistics.Win.UltraWinGrid
{
    public enum ViewStyle { SingleBand, MultiBand }
    public enum ColumnStyle { Default, Edit, DropDown, DropDownList, DropDownValidate, CheckBox, Button, EditButton, Date, DateTime, Integer, Double, Currency }
    public enum RowSizing { Default, Fixed, Free, Sychronized, AutoFixed, AutoFree }
    public enum HeaderClickAction { Default, Select, SortSingle, SortMulti, ExternalSortSingle, ExternalSortMulti }
    public enum RowSelectorHeaderStyle { Default, None, ExtendFirstColumn, SeparateElement, ColumnChooserButton, ColumnChooserButtonFixedSize }
    public enum CellClickAction { Default, Edit, RowSelect, CellSelect, EditAndSelectText, ActivateOnly }
    public enum SpecialRowSeparator { Default = 0, None = 1, FilterRow = 2, TemplateAddRow = 4, FixedRows = 8, SummaryRow = 16, HeaderSummaries = 32, FilterUIRow = 64, All = 127 }
    public enum FilterOperatorLocation { Default, WithOperand, AboveOperand, Hidden }
    public enum FilterOperandStyle { Default, None, Edit, Combo, DropDownList, UseColumnEditor, FilterUIProvider, EditorControlsAlwaysActive, Text }
    public enum FilterClearButtonLocation { Default, Row, Cell, RowAndCell, Hidden, InRowSelectorCell }
    public enum FilterUIType { Default, HeaderIcons, FilterRow }
    public enum FilterEvaluationTrigger { Default, OnCellValueChange, OnLeaveCell, OnLeaveRow, OnEnterKey, OnEnterKeyOrLeaveCell, OnEnterKeyOrLeaveRow }
    public enum AllowColMoving { Default, NotAllowed, WithinBand, WithinGroup }
    public enum AllowMultiCellOperation { Default = 0, None = 1, Copy = 2, All = 255 }
    public enum SummaryDisplayAreas { Default = 0, None = 1, Top = 2, TopFixed = 4, Bottom = 8, BottomFixed = 16, InGroupByRows = 32, GroupByRowsFooter = 64, RootRowsFootersOnly = 128 }
    public enum SelectType { Default, None, Single, Extended, SingleAutoDrag, ExtendedAutoDrag }
    public enum ScrollStyle { Deferred, Immediate }
    public enum MultipleBandSupport { Default, SingleBandOnly, ShowBandSelectionUI, MultipleBands, SupportMultipleBands, PerRow }
    public enum FixedHeaderIndicator { Default, Button, None, InSwapDropDown }
    public enum ColumnDisplayOrder { Default, SameAsGrid, Alphabetical, BandOrder, ByColumnDefinition }
    public enum ColumnChooserStyle { Default, AllColumnsWithCheckBoxes, HiddenColumnsOnly, AllColumnsAndChildBandsWithCheckBoxes, TreeStyle, TreeView, FullWorkBook }
    public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }
    public enum SummaryType { Average, Count, Custom, Formula, Maximum, Minimum, Sum }
    public enum SummaryPosition { Left, Center, Right, UseSummaryPositionColumn }
    public enum SortIndicator { Default, None, Ascending, Descending, Disabled }
    public enum Activation { AllowEdit, ActivateOnly, NoEdit, Disabled }
    public enum UltraGridAction { Copy, Cut, Paste, Undo, DeleteRows, ExitEditMode, EnterEditMode }
    public enum PropertyCategories { All = -1, AppearanceCollection = 1, Bands = 2, ColScrollRegions = 4, General = 8, Groups = 16, RowScrollRegions = 32, SortedColumns = 64, Summaries = 128, ValueLists = 256, ColumnFilters = 512 }

    public class ScrollBarLook { public ScrollBarViewStyle ViewStyle { get; set; } }

    public class UltraGridOverride
    {
        public AppearanceBase HeaderAppearance { get; set; } = new Appearance();
        public AppearanceBase CellAppearance { get; set; } = new Appearance();
        public Appearance RowSelectorAppearance { get; set; } = new Appearance();
        public Appearance RowSelectorHeaderAppearance { get; set; } = new Appearance();
        public Appearance FilterClearButtonAppearance { get; set; } = new Appearance();
        public Appearance SummaryValueAppearance { get; set; } = new Appearance();
        public Appearance SummaryFooterAppearance { get; set; } = new Appearance();
        public Appearance SummaryFooterCaptionAppearance { get; set; } = new Appearance();
        public HeaderClickAction HeaderClickAction { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public int CellPadding { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleSummaryValue { get; set; }
        public UIElementBorderStyle BorderStyleSummaryFooter { get; set; }
        public UIElementBorderStyle BorderStyleSummaryFooterCaption { get; set; }
        public DefaultableBoolean RowSelectors { get; set; }
        public RowSelectorHeaderStyle RowSelectorHeaderStyle { get; set; }
        public HeaderStyle RowSelectorStyle { get; set; }
        public RowSizing RowSizing { get; set; }
        public DefaultableBoolean CellMultiLine { get; set; }
        public AllowColMoving AllowColMoving { get; set; }
        public SpecialRowSeparator SpecialRowSeparator { get; set; }
        public FilterUIType FilterUIType { get; set; }
        public FilterOperatorLocation FilterOperatorLocation { get; set; }
        public FilterOperandStyle FilterOperandStyle { get; set; }
        public FilterEvaluationTrigger FilterEvaluationTrigger { get; set; }
        public FilterClearButtonLocation FilterClearButtonLocation { get; set; }
        public DefaultableBoolean SummaryFooterCaptionVisible { get; set; }
        public SummaryDisplayAreas SummaryDisplayArea { get; set; }
        public SelectType SelectTypeRow { get; set; }
        public FixedHeaderIndicator FixedHeaderIndicator { get; set; }
        public DefaultableBoolean AllowUpdate { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public AllowMultiCellOperation AllowMultiCellOperations { get; set; }
    }

    /// <summary>Layout of a grid; the shown DataGridView takes its settings when the grid applies it.</summary>
    public class UltraGridLayout
    {
        internal UltraGridLayout(UltraGrid grid) { Grid = grid; Bands = new BandsCollection(this); }
        public UltraGrid Grid { get; }
        public BandsCollection Bands { get; }
        public UltraGridOverride Override { get; } = new UltraGridOverride();
        public Appearance Appearance { get; set; } = new Appearance();
        public DefaultableBoolean CaptionVisible { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public int MaxColScrollRegions { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public ScrollBarLook ScrollBarLook { get; } = new ScrollBarLook();
        public ViewStyle ViewStyle { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public AutoFitStyle AutoFitStyle { get; set; }
        public bool UseFixedHeaders { get; set; }
        public ValueListsCollection ValueLists { get; } = new ValueListsCollection();

        /// <summary>Writes each column's width, hidden state and position to an XML file.</summary>
        public void SaveAsXml(string fileName) => SaveAsXml(fileName, PropertyCategories.All);
        public void SaveAsXml(string fileName, PropertyCategories categories)
        {
            new XDocument(new XElement("Layout", Bands.SelectMany(b => b.Columns.Select(c => new XElement("Column",
                new XAttribute("band", b.Index), new XAttribute("key", c.Key), new XAttribute("width", c.Width),
                new XAttribute("hidden", c.Hidden), new XAttribute("position", c.Header.VisiblePosition)))))).Save(fileName);
        }

        public void LoadFromXml(string fileName)
        {
            foreach (var e in XDocument.Load(fileName).Root.Elements("Column"))
            {
                int band = (int)e.Attribute("band");
                string key = (string)e.Attribute("key");
                if (band >= Bands.Count || !Bands[band].Columns.Exists(key)) continue;
                var c = Bands[band].Columns[key];
                c.Width = (int)e.Attribute("width");
                c.Hidden = (bool)e.Attribute("hidden");
                c.Header.VisiblePosition = (int)e.Attribute("position");
            }
        }
    }

    public class BandsCollection : IEnumerable<UltraGridBand>
    {
        readonly UltraGridLayout layout;
        internal readonly List<UltraGridBand> list = new List<UltraGridBand>();
        internal BandsCollection(UltraGridLayout layout) { this.layout = layout; }
        public int Count => list.Count;
        public UltraGridBand this[int index] { get { while (list.Count <= index) list.Add(new UltraGridBand(layout, list.Count, null)); return list[index]; } }
        public UltraGridBand this[string key] => list.First(b => b.Key == key);
        public IEnumerator<UltraGridBand> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public enum FilterComparisionOperator { Equals, NotEquals }

    public class FilterCondition
    {
        public FilterCondition(FilterComparisionOperator comparisionOperator, object compareValue) { ComparisionOperator = comparisionOperator; CompareValue = compareValue; }
        public FilterComparisionOperator ComparisionOperator { get; }
        public object CompareValue { get; }
        internal string Expression(string key) => "[" + key.Replace("]", "\\]") + "]" + (ComparisionOperator == FilterComparisionOperator.Equals ? " = '" : " <> '") + Convert.ToString(CompareValue).Replace("'", "''") + "'";
    }

    public class FilterConditionsCollection : List<FilterCondition>
    {
        readonly ColumnFiltersCollection filters;
        internal FilterConditionsCollection(ColumnFiltersCollection filters) { this.filters = filters; }
        public new FilterCondition Add(FilterComparisionOperator comparisionOperator, object compareValue) { var c = new FilterCondition(comparisionOperator, compareValue); base.Add(c); filters.Apply(); return c; }
    }

    public class ColumnFilter
    {
        internal ColumnFilter(ColumnFiltersCollection filters, string key) { Key = key; FilterConditions = new FilterConditionsCollection(filters); }
        public string Key { get; }
        public FilterConditionsCollection FilterConditions { get; }
    }

    /// <summary>Filters of a band's columns: all conditions must hold for a row to show (a RowFilter on the shown rows).</summary>
    public class ColumnFiltersCollection
    {
        readonly UltraGridBand band;
        readonly Dictionary<string, ColumnFilter> filters = new Dictionary<string, ColumnFilter>();
        internal ColumnFiltersCollection(UltraGridBand band) { this.band = band; }
        public ColumnFilter this[string key] => filters.TryGetValue(key, out var f) ? f : filters[key] = new ColumnFilter(this, key);
        public void ClearAllFilters() { foreach (var f in filters.Values) f.FilterConditions.Clear(); Apply(); }

        internal void Apply()
        {
            var conditions = filters.Values.SelectMany(f => f.FilterConditions.Select(c => c.Expression(f.Key)));
            if (band.Index == 0) conditions = conditions.Concat(band.Layout.Grid.FilterRowExpressions());
            string filter = string.Join(" AND ", conditions);
            if (band.Table != null) band.Table.DefaultView.RowFilter = filter;
            var shown = band.Index == 0 ? band.Layout.Grid.ShownView : null;
            if (shown != null) shown.RowFilter = filter;
        }
    }

    public class UltraGridBand : KeyedSubObjectBase
    {
        internal UltraGridBand(UltraGridLayout layout, int index, DataTable table)
        {
            Layout = layout; Index = index; Key = table?.TableName;
            Columns = new ColumnsCollection(this);
            Summaries = new SummarySettingsCollection(this);
            ColumnFilters = new ColumnFiltersCollection(this);
            Bind(table);
        }
        /// <summary>The band shows this table (a table bound again with the same columns keeps the band's layout).</summary>
        internal void Bind(DataTable table)
        {
            Table = table;
            if (table == null) return;
            Columns.Follow(table);
            table.Columns.CollectionChanged += (s, e) => Columns.Follow(table); // as Infragistics: columns added or removed later show too
            table.RowChanged += (s, e) => { if (Index == 0) Layout.Grid.RefreshSummaries(); };     // Mono's DataGridView raises no RowsAdded for bound rows
        }
        public UltraGridLayout Layout { get; }
        public int Index { get; }
        internal DataTable Table { get; private set; }
        public ColumnsCollection Columns { get; }
        public SummarySettingsCollection Summaries { get; }
        public ColumnFiltersCollection ColumnFilters { get; }
        public UltraGridOverride Override { get; } = new UltraGridOverride();
        public bool Hidden { get; set; }
        public string SummaryFooterCaption { get => summaryCaption; set { summaryCaption = value; Layout.Grid.RefreshSummaries(); } }
        string summaryCaption;
    }

    public class ColumnsCollection : IEnumerable<UltraGridColumn>
    {
        readonly UltraGridBand band;
        readonly List<UltraGridColumn> list = new List<UltraGridColumn>();
        internal ColumnsCollection(UltraGridBand band) { this.band = band; }
        public int Count => list.Count;
        public UltraGridColumn this[int index] => list[index];
        public UltraGridColumn this[string key] => list.FirstOrDefault(c => c.Key == key) ?? throw new ArgumentException("No column " + key);
        public bool Exists(string key) => list.Any(c => c.Key == key);
        public UltraGridColumn Add(string key) { var c = new UltraGridColumn(band, key, list.Count); list.Add(c); return c; }
        public UltraGridColumn Add(string key, string caption) { var c = Add(key); c.Header.Caption = caption; return c; }
        internal void Follow(DataTable table)
        {
            list.RemoveAll(c => !table.Columns.Contains(c.Key));
            foreach (DataColumn c in table.Columns) if (!Exists(c.ColumnName)) Add(c.ColumnName).DataType = c.DataType;
        }
        public IEnumerator<UltraGridColumn> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public class ColumnHeader
    {
        readonly UltraGridColumn column;
        string caption;
        int position = -1;
        internal ColumnHeader(UltraGridColumn column) { this.column = column; }
        public string Caption { get => caption ?? column.Key; set { caption = value; column.Apply(); } }
        public bool Fixed { get => column.View?.Frozen ?? false; set { if (column.View != null) column.View.Frozen = value; } }
        public int VisiblePosition { get => column.View?.DisplayIndex ?? (position < 0 ? column.Index : position); set { position = value; column.Apply(); } }
        public Appearance Appearance { get; set; } = new Appearance();
        public UltraGridColumn Column => column;
    }

    public class UltraGridColumn : KeyedSubObjectBase
    {
        bool hidden;
        int width = 100;
        string format;

        internal UltraGridColumn(UltraGridBand band, string key, int index) { Band = band; Key = key; Index = index; Header = new ColumnHeader(this); }
        public UltraGridBand Band { get; }
        public int Index { get; }
        public ColumnHeader Header { get; }
        public Type DataType { get; set; }
        public bool Hidden { get => hidden; set { hidden = value; Apply(); Band.Layout.Grid.BuildFilterRow(); } }   // its filter box goes or comes
        public int Width { get => View?.Width ?? width; set { width = value; Apply(); } }
        public string Format { get => format; set { format = value; Apply(); } }
        public ColumnStyle Style { get; set; }
        public Appearance CellAppearance { get; set; } = new Appearance();
        public ValueList ValueList { get; set; }
        public IComparer SortComparer { get; set; }
        public FilterOperandStyle FilterOperandStyle { get; set; }
        public DefaultableBoolean CellMultiLine { get; set; }
        public bool IsVisibleInLayout => !hidden && !Band.Hidden;
        public SortIndicator SortIndicator
        {
            get { var g = View?.DataGridView; return g == null || g.SortedColumn != View ? SortIndicator.None : g.SortOrder == SortOrder.Descending ? SortIndicator.Descending : SortIndicator.Ascending; }
            set { var g = View?.DataGridView; if (g != null && (value == SortIndicator.Ascending || value == SortIndicator.Descending)) g.Sort(View, value == SortIndicator.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending); }
        }

        /// <summary>The DataGridView column showing this column (band 0 only).</summary>
        internal DataGridViewColumn View
        {
            get
            {
                var g = Band.Layout.Grid.View;
                if (Band.Index != 0) return null;
                return g.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.DataPropertyName == Key || c.Name == Key);
            }
        }

        internal void Apply()
        {
            var v = View;
            if (v == null) return;
            v.Visible = !hidden;
            v.Width = width;
            v.HeaderText = Header.Caption;
            if (format != null) v.DefaultCellStyle.Format = format;
        }
    }

    public interface ICustomSummaryCalculator
    {
        void BeginCustomSummary(SummarySettings summarySettings, RowsCollection rows);
        void AggregateCustomSummary(SummarySettings summarySettings, UltraGridRow row);
        object EndCustomSummary(SummarySettings summarySettings, RowsCollection rows);
    }

    public class SummarySettings : KeyedSubObjectBase
    {
        public UltraGridBand Band { get; internal set; }
        public SummaryType SummaryType { get; set; }
        public ICustomSummaryCalculator CustomSummaryCalculator { get; set; }
        public UltraGridColumn SourceColumn { get; set; }
        public UltraGridColumn SummaryPositionColumn { get; set; }
        public SummaryPosition SummaryPosition { get; set; }
        public string DisplayFormat { get; set; } = "{0}";
        public Appearance Appearance { get; set; } = new Appearance();
        public SummaryDisplayAreas SummaryDisplayArea { get; set; }

        /// <summary>Runs the calculation over the band's rows.</summary>
        public object Compute(RowsCollection rows)
        {
            var values = rows.Select(r => r.GetCellValue(SourceColumn)).Where(v => v != null && v != DBNull.Value).ToList();
            Func<IEnumerable<double>> nums = () => values.Select(v => Convert.ToDouble(v));
            switch (SummaryType)
            {
                case SummaryType.Custom:
                    CustomSummaryCalculator.BeginCustomSummary(this, rows);
                    foreach (var r in rows) CustomSummaryCalculator.AggregateCustomSummary(this, r);
                    return CustomSummaryCalculator.EndCustomSummary(this, rows);
                case SummaryType.Count: return values.Count;
                case SummaryType.Sum: return nums().Sum();
                case SummaryType.Average: return values.Count == 0 ? (object)null : nums().Average();
                case SummaryType.Maximum: return values.Count == 0 ? (object)null : nums().Max();
                case SummaryType.Minimum: return values.Count == 0 ? (object)null : nums().Min();
                default: return null;
            }
        }
    }

    public class SummarySettingsCollection : IEnumerable<SummarySettings>
    {
        readonly UltraGridBand band;
        readonly List<SummarySettings> list = new List<SummarySettings>();
        internal SummarySettingsCollection(UltraGridBand band) { this.band = band; }
        public int Count => list.Count;
        public SummarySettings this[int i] => list[i];
        public SummarySettings Add(string key, SummaryType type, ICustomSummaryCalculator calculator, UltraGridColumn sourceColumn, SummaryPosition position, UltraGridColumn positionColumn)
        {
            var s = new SummarySettings { Key = key, Band = band, SummaryType = type, CustomSummaryCalculator = calculator, SourceColumn = sourceColumn, SummaryPosition = position, SummaryPositionColumn = positionColumn };
            list.Add(s);
            if (calculator == null) band.Layout.Grid.RefreshSummaries(); // a custom one is set up after Add (Tag), computed with the next rows
            return s;
        }
        public SummarySettings Add(SummaryType type, UltraGridColumn sourceColumn) => Add(null, type, null, sourceColumn, SummaryPosition.UseSummaryPositionColumn, sourceColumn);
        public void Clear() { list.Clear(); band.Layout.Grid.RefreshSummaries(); }
        public IEnumerator<SummarySettings> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public class UltraGridCell
    {
        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row; Column = column;
            Appearance.Changed = a => { var c = ViewCell; if (c == null) return; if (!a.ForeColor.IsEmpty) c.Style.ForeColor = a.ForeColor; if (!a.BackColor.IsEmpty) c.Style.BackColor = a.BackColor; };
        }
        public UltraGridRow Row { get; }
        public UltraGridColumn Column { get; }
        public Appearance Appearance { get; } = new Appearance();
        public bool IsFilterRowCell => false;
        DataGridViewCell ViewCell { get { var v = Column.View; return Row.View == null || v == null ? null : Row.View.Cells[v.Index]; } }
        public object Value
        {
            get { var dr = Row.DataRow; return dr != null && dr.Table.Columns.Contains(Column.Key) ? dr[Column.Key] : ViewCell?.Value; }
            set { var dr = Row.DataRow; if (dr != null && dr.Table.Columns.Contains(Column.Key)) dr[Column.Key] = value ?? DBNull.Value; else if (ViewCell != null) ViewCell.Value = value; }
        }
        public object OriginalValue
        {
            get { var dr = Row.DataRow; return dr != null && dr.HasVersion(DataRowVersion.Original) && dr.Table.Columns.Contains(Column.Key) ? dr[Column.Key, DataRowVersion.Original] : Value; }
        }
        public string Text => ViewCell?.FormattedValue?.ToString() ?? Convert.ToString(Value);
        public Activation Activation { get => ViewCell != null && ViewCell.ReadOnly ? Activation.NoEdit : Activation.AllowEdit; set { if (ViewCell != null) ViewCell.ReadOnly = value != Activation.AllowEdit; } }
    }

    public class CellsCollection : IEnumerable<UltraGridCell>
    {
        readonly UltraGridRow row;
        readonly Dictionary<UltraGridColumn, UltraGridCell> cells = new Dictionary<UltraGridColumn, UltraGridCell>();
        internal CellsCollection(UltraGridRow row) { this.row = row; }
        public int Count => row.Band.Columns.Count;
        public UltraGridCell this[UltraGridColumn column] { get { if (!cells.TryGetValue(column, out var c)) cells[column] = c = new UltraGridCell(row, column); return c; } }
        public UltraGridCell this[int index] => this[row.Band.Columns[index]];
        public UltraGridCell this[string key] => this[row.Band.Columns[key]];
        public IEnumerator<UltraGridCell> GetEnumerator() => row.Band.Columns.Select(c => this[c]).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A row: a DataGridView row of band 0, or a child DataRow of a later band.</summary>
    public class UltraGridRow
    {
        readonly UltraGrid grid;
        internal UltraGridRow(UltraGrid grid, UltraGridBand band, DataGridViewRow view, DataRow dataRow)
        {
            this.grid = grid; Band = band; View = view; this.dataRow = dataRow;
            Cells = new CellsCollection(this);
            Appearance.Changed = a => { if (View != null) a.ApplyTo(View.DefaultCellStyle); };
        }
        readonly DataRow dataRow;
        internal DataGridViewRow View { get; }
        internal DataRow DataRow => dataRow ?? (View?.DataBoundItem as DataRowView)?.Row;
        public UltraGridBand Band { get; }
        public CellsCollection Cells { get; }
        public Appearance Appearance { get; } = new Appearance();
        public int Index => View?.Index ?? -1;
        public bool Expanded { get; set; }
        public bool Hidden { get => View != null && !View.Visible; set { if (View != null) View.Visible = !value; } }
        public bool Selected { get => View?.Selected ?? false; set { if (View != null) View.Selected = value; } }
        public bool Activated
        {
            get => View != null && grid.View.CurrentRow == View;
            set
            {
                if (value && View != null && View.Cells.Count > 0)
                {
                    var c = View.Cells.Cast<DataGridViewCell>().FirstOrDefault(x => x.Visible);
                    if (c != null && grid.View.IsHandleCreated) grid.View.CurrentCell = c;
                    else if (c != null) grid.View.HandleCreated += (sender, e) => grid.View.BeginInvoke((Action)(() => grid.View.CurrentCell = c)); // Mono's grid shows no rows when a current cell is set before it has a handle
                }
            }
        }
        public void Activate() => Activated = true;
        public object GetCellValue(UltraGridColumn column) => Cells[column].Value;
        public object GetCellValue(string key) => Cells[key].Value;
        public ChildBandsCollection ChildBands => new ChildBandsCollection(grid, this);
        public UltraGridRow ParentRow { get; internal set; }
        public void Delete() { if (View != null && !View.IsNewRow) grid.View.Rows.Remove(View); else dataRow?.Delete(); }
        public void Refresh() => View?.DataGridView?.InvalidateRow(View.Index);
    }

    public class UltraGridChildBand
    {
        internal UltraGridChildBand(UltraGridBand band, RowsCollection rows) { Band = band; Rows = rows; }
        public UltraGridBand Band { get; }
        public RowsCollection Rows { get; }
    }

    /// <summary>Child rows of a row: rows of the DataSet's child tables through its relations.</summary>
    public class ChildBandsCollection : IEnumerable<UltraGridChildBand>
    {
        readonly List<UltraGridChildBand> list = new List<UltraGridChildBand>();
        internal ChildBandsCollection(UltraGrid grid, UltraGridRow row)
        {
            var dr = row.DataRow;
            if (dr == null) return;
            foreach (DataRelation rel in dr.Table.ChildRelations)
            {
                var band = grid.DisplayLayout.Bands.FirstOrDefault(b => b.Table == rel.ChildTable);
                if (band == null) continue;
                list.Add(new UltraGridChildBand(band, new RowsCollection(grid, band, dr.GetChildRows(rel).Select(c => new UltraGridRow(grid, band, null, c) { ParentRow = row }).ToList())));
            }
        }
        public int Count => list.Count;
        public UltraGridChildBand this[int i] => list[i];
        public IEnumerator<UltraGridChildBand> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        readonly UltraGrid grid;
        readonly List<UltraGridRow> fixedList;
        internal RowsCollection(UltraGrid grid, UltraGridBand band, List<UltraGridRow> rows) { this.grid = grid; Band = band; fixedList = rows; }
        List<UltraGridRow> Rows => fixedList ?? grid.ShownRows();
        public UltraGridBand Band { get; }
        public int Count => Rows.Count;
        public UltraGridRow this[int index] => Rows[index];
        public void ExpandAll(bool recursive) { foreach (var r in Rows) r.Expanded = true; }
        public IEnumerator<UltraGridRow> GetEnumerator() => Rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SelectedRowsCollection : IEnumerable<UltraGridRow>
    {
        readonly List<UltraGridRow> list;
        internal SelectedRowsCollection(List<UltraGridRow> rows) { list = rows; }
        public int Count => list.Count;
        public UltraGridRow this[int index] => list[index];
        public IEnumerator<UltraGridRow> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public class Selected
    {
        readonly UltraGrid grid;
        internal Selected(UltraGrid grid) { this.grid = grid; }
        public SelectedRowsCollection Rows => new SelectedRowsCollection(grid.ShownRows().Where(r => r.View.Selected).OrderBy(r => r.Index).ToList());
    }

    public class RowScrollRegion
    {
        readonly UltraGrid grid;
        internal RowScrollRegion(UltraGrid grid) { this.grid = grid; }
        public void ScrollRowIntoView(UltraGridRow row) { if (row?.View != null && row.View.Visible) grid.View.FirstDisplayedScrollingRowIndex = row.Index; }
    }

    public class InitializeLayoutEventArgs : EventArgs
    {
        public InitializeLayoutEventArgs(UltraGridLayout layout) { Layout = layout; }
        public UltraGridLayout Layout { get; }
    }
    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);

    public class AfterSelectChangeEventArgs : EventArgs
    {
        public AfterSelectChangeEventArgs(Type type) { Type = type; }
        public Type Type { get; }
    }
    public delegate void AfterSelectChangeEventHandler(object sender, AfterSelectChangeEventArgs e);

    public class BeforeCellUpdateEventArgs : CancelEventArgs
    {
        public BeforeCellUpdateEventArgs(UltraGridCell cell, object newValue) { Cell = cell; NewValue = newValue; }
        public UltraGridCell Cell { get; }
        public object NewValue { get; }
    }
    public delegate void BeforeCellUpdateEventHandler(object sender, BeforeCellUpdateEventArgs e);

    public class DoubleClickRowEventArgs : EventArgs
    {
        public DoubleClickRowEventArgs(UltraGridRow row) { Row = row; }
        public UltraGridRow Row { get; }
    }
    public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);

    public class BeforeRowsDeletedEventArgs : CancelEventArgs
    {
        public BeforeRowsDeletedEventArgs(UltraGridRow[] rows) { Rows = rows; }
        public UltraGridRow[] Rows { get; }
        public bool DisplayPromptMsg { get; set; } = true;
    }
    public delegate void BeforeRowsDeletedEventHandler(object sender, BeforeRowsDeletedEventArgs e);

    public class BeforeRowFilterDropDownEventArgs : CancelEventArgs
    {
        public BeforeRowFilterDropDownEventArgs(UltraGridColumn column, ValueList valueList) { Column = column; ValueList = valueList; }
        public UltraGridColumn Column { get; }
        public ValueList ValueList { get; }
    }
    public delegate void BeforeRowFilterDropDownEventHandler(object sender, BeforeRowFilterDropDownEventArgs e);

    public class ColumnChooserControl
    {
        public bool SyncLookWithSourceGrid { get; set; }
        public ColumnChooserStyle Style { get; set; }
        public MultipleBandSupport MultipleBandSupport { get; set; }
        public ColumnDisplayOrder ColumnDisplayOrder { get; set; }
    }

    /// <summary>Lets the user tick which columns of band 0 show.</summary>
    public class ColumnChooserDialog : Form
    {
        public ColumnChooserDialog(UltraGrid grid)
        {
            Text = "Columns";
            var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            var cols = grid.DisplayLayout.Bands[0].Columns.ToList();
            foreach (var c in cols) list.Items.Add(c.Header.Caption, !c.Hidden);
            list.ItemCheck += (s, e) => cols[e.Index].Hidden = e.NewValue != CheckState.Checked;
            Controls.Add(list);
        }
        public ColumnChooserControl ColumnChooserControl { get; } = new ColumnChooserControl();
        public DefaultableBoolean DisposeOnClose { get; set; }
    }

    public class BeforeColumnChooserDisplayedEventArgs : CancelEventArgs
    {
        public BeforeColumnChooserDisplayedEventArgs(ColumnChooserDialog dialog) { Dialog = dialog; }
        public ColumnChooserDialog Dialog { get; }
    }
    public delegate void BeforeColumnChooserDisplayedEventHandler(object sender, BeforeColumnChooserDisplayedEventArgs e);

    /// <summary>Grid over a DataGridView bound to a DataTable, DataView or the first table of a DataSet.</summary>
    public class UltraGrid : UserControl
    {
        internal readonly DataGridView View = new DataGridView();
        readonly Label footer = new Label { Dock = DockStyle.Bottom, AutoSize = false, Height = 0 };
        object dataSource;

        /// <summary>With FilterUIType.FilterRow: a text box per shown column above the rows (named after the column key);
        /// band 0 shows the rows whose column text starts with each typed text (case-insensitive).</summary>
        readonly Panel filterRow = new Panel { Dock = DockStyle.Top, Height = 0 };

        internal IEnumerable<string> FilterRowExpressions() => filterRow.Controls.Cast<TextBox>().Where(t => t.Text.Length > 0)
            .Select(t => "CONVERT([" + t.Name.Replace("]", "\\]") + "], 'System.String') LIKE '" + System.Text.RegularExpressions.Regex.Replace(t.Text.Replace("'", "''"), @"[\*%\[\]]", "[$0]") + "*'");

        internal void BuildFilterRow()
        {
            bool show = DisplayLayout.Override.FilterUIType == FilterUIType.FilterRow;
            var keys = show ? View.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => string.IsNullOrEmpty(c.DataPropertyName) ? c.Name : c.DataPropertyName).ToList() : new List<string>();
            if (!keys.SequenceEqual(filterRow.Controls.Cast<Control>().Select(c => c.Name)))
            {
                filterRow.Controls.Clear();
                foreach (var key in keys)
                {
                    var box = new TextBox { Name = key };
                    box.TextChanged += (s, e) => { if (DisplayLayout.Override.FilterEvaluationTrigger == FilterEvaluationTrigger.OnCellValueChange) DisplayLayout.Bands[0].ColumnFilters.Apply(); };
                    box.Leave += (s, e) => DisplayLayout.Bands[0].ColumnFilters.Apply();
                    box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) DisplayLayout.Bands[0].ColumnFilters.Apply(); };
                    filterRow.Controls.Add(box);
                }
            }
            filterRow.Height = keys.Count == 0 ? 0 : filterRow.Controls[0].Height;
            PlaceFilterRow();
        }

        /// <summary>Each box over its column as the grid draws it (Mono scrolls by whole columns, hidden ones counted, so
        /// its HorizontalScrollingOffset is not where the columns stand); a box whose column is scrolled out of view hides.</summary>
        void PlaceFilterRow()
        {
            foreach (var c in View.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible))
            {
                var box = filterRow.Controls[string.IsNullOrEmpty(c.DataPropertyName) ? c.Name : c.DataPropertyName];
                var r = View.GetColumnDisplayRectangle(c.Index, false);
                if (box != null) { box.Left = r.Left; box.Width = r.Width; box.Visible = r.Width > 0; }
            }
        }

        bool disposing, binding;
        protected override void Dispose(bool disposing)
        {
            this.disposing = true;
            base.Dispose(disposing);
        }

        public UltraGrid()
        {
            DisplayLayout = new UltraGridLayout(this);
            Selected = new Selected(this);
            ActiveRowScrollRegion = new RowScrollRegion(this);
            View.Dock = DockStyle.Fill;
            View.AllowUserToAddRows = false;
            View.AllowUserToDeleteRows = false;
            View.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            View.BackgroundColor = SystemColors.Window;
            View.DataBindingComplete += (s, e) => ApplyLayout();
            // as Infragistics: not when the grid goes away (Mono's DataGridView clears its selection on Dispose) or is bound
            View.SelectionChanged += (s, e) => { if (!disposing && !binding) AfterSelectChange?.Invoke(this, new AfterSelectChangeEventArgs(typeof(UltraGridRow))); };
            // the double-click events come after Mono's DataGridView has done with the double-click (its OnDoubleClick goes on with
            // the disposed view when a handler links to another module)
            View.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) { var row = RowOf(View.Rows[e.RowIndex]); BeginInvoke(new Action(() => DoubleClickRow?.Invoke(this, new DoubleClickRowEventArgs(row)))); } };
            View.CellValidating += OnCellValidating;
            View.SortCompare += OnSortCompare;
            View.KeyDown += OnViewKeyDown;
            View.CellMouseClick += (s, e) => { if (e.RowIndex == -1 && e.ColumnIndex == -1 && DisplayLayout.Override.RowSelectorHeaderStyle == RowSelectorHeaderStyle.ColumnChooserButton) ShowColumnChooser(); };
            View.DoubleClick += (s, e) => BeginInvoke(new Action(() => OnDoubleClick(e)));
            View.Click += (s, e) => OnClick(e);
            View.KeyUp += (s, e) => OnKeyUp(e);
            View.KeyPress += (s, e) => OnKeyPress(e);
            View.MouseDown += (s, e) => OnMouseDown(e);
            View.MouseUp += (s, e) => OnMouseUp(e);
            View.RowsAdded += (s, e) => RefreshSummaries();
            View.RowsRemoved += (s, e) => RefreshSummaries();
            View.ColumnWidthChanged += (s, e) => PlaceFilterRow();
            View.Scroll += (s, e) => PlaceFilterRow();
            Controls.Add(View);
            Controls.Add(filterRow);
            Controls.Add(footer);
        }

        public UltraGridLayout DisplayLayout { get; }
        public Selected Selected { get; }
        public RowScrollRegion ActiveRowScrollRegion { get; }
        public string DataMember { get; set; }

        public event InitializeLayoutEventHandler InitializeLayout;
        public event AfterSelectChangeEventHandler AfterSelectChange;
        public event BeforeCellUpdateEventHandler BeforeCellUpdate;
        public event DoubleClickRowEventHandler DoubleClickRow;
        public event BeforeRowsDeletedEventHandler BeforeRowsDeleted;
        public event BeforeRowFilterDropDownEventHandler BeforeRowFilterDropDown;
        public event BeforeColumnChooserDisplayedEventHandler BeforeColumnChooserDisplayed;

        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                bool selected = Selected.Rows.Count > 0;
                binding = true;
                var tables = value is DataSet ds ? ds.Tables.Cast<DataTable>().ToList()
                    : value is DataTable dt ? new List<DataTable> { dt }
                    : value is DataView dv ? new List<DataTable> { dv.Table } : new List<DataTable>();
                // as Infragistics: the bands keep their layout (hidden columns, captions, formats) when the data bound again has the
                // same tables and columns, and start afresh when they differ
                Func<DataTable, string> shape = t => t == null ? null : t.TableName + "|" + string.Join("|", t.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                if (tables.Select(shape).SequenceEqual(DisplayLayout.Bands.Select(b => shape(b.Table))))
                    for (int i = 0; i < tables.Count; i++) DisplayLayout.Bands[i].Bind(tables[i]);
                else
                {
                    DisplayLayout.Bands.list.Clear();
                    foreach (var t in tables) DisplayLayout.Bands.list.Add(new UltraGridBand(DisplayLayout, DisplayLayout.Bands.list.Count, t));
                }
                // Mono's DataGridView binds a DataSet's table only when DataMember follows DataSource
                if (value is DataSet set) { View.DataSource = null; View.DataMember = string.Empty; View.DataSource = set; View.DataMember = DataMember ?? (set.Tables.Count > 0 ? set.Tables[0].TableName : string.Empty); }
                else { View.DataMember = string.Empty; View.DataSource = value; }
                if (!View.IsHandleCreated) ApplyLayout();
                InitializeLayout?.Invoke(this, new InitializeLayoutEventArgs(DisplayLayout));
                ApplyLayout();
                // as Infragistics: binding, sorting or filtering selects no row (Mono's DataGridView selects the row at the list's position)
                View.ClearSelection();
                binding = false;
                // as Infragistics: a binding that takes away the selected rows is reported
                if (selected) AfterSelectChange?.Invoke(this, new AfterSelectChangeEventArgs(typeof(UltraGridRow)));
                if (ShownView != null) ShownView.ListChanged += (s, e) => { if (e.ListChangedType == ListChangedType.Reset) View.ClearSelection(); };
            }
        }

        public RowsCollection Rows => new RowsCollection(this, DisplayLayout.Bands[0], null);

        /// <summary>The view of band 0's table that the DataGridView shows (null before it is bound).</summary>
        internal DataView ShownView => View.DataSource == null || View.BindingContext == null ? null : (View.BindingContext[View.DataSource, View.DataMember] as CurrencyManager)?.List as DataView;

        public UltraGridRow ActiveRow
        {
            get => View.CurrentRow == null ? null : RowOf(View.CurrentRow);
            set { if (value == null) View.CurrentCell = null; else value.Activated = true; }
        }

        internal List<UltraGridRow> ShownRows() => View.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(RowOf).ToList();
        readonly Dictionary<DataGridViewRow, UltraGridRow> rows = new Dictionary<DataGridViewRow, UltraGridRow>();
        internal UltraGridRow RowOf(DataGridViewRow r)
        {
            if (!rows.TryGetValue(r, out var row)) rows[r] = row = new UltraGridRow(this, DisplayLayout.Bands[0], r, null);
            return row;
        }

        /// <summary>Gives the DataGridView the layout's column and look settings.</summary>
        void ApplyLayout()
        {
            var o = DisplayLayout.Override;
            foreach (DataGridViewColumn v in View.Columns)
            {
                var key = string.IsNullOrEmpty(v.DataPropertyName) ? v.Name : v.DataPropertyName;
                var cols = DisplayLayout.Bands[0].Columns;
                var c = cols.Exists(key) ? cols[key] : cols.Add(key);
                c.Apply();
                v.SortMode = o.HeaderClickAction == HeaderClickAction.Select ? DataGridViewColumnSortMode.NotSortable : DataGridViewColumnSortMode.Automatic;
                if (c.CellAppearance != null) c.CellAppearance.ApplyTo(v.DefaultCellStyle);
            }
            var positioned = DisplayLayout.Bands[0].Columns.Where(c => c.View != null).OrderBy(c => c.Header.VisiblePosition).ToList();
            View.RowHeadersVisible = o.RowSelectors == DefaultableBoolean.True;
            View.ColumnHeadersVisible = true;
            View.MultiSelect = o.SelectTypeRow != SelectType.Single;
            View.ReadOnly = o.AllowUpdate == DefaultableBoolean.False || o.CellClickAction == CellClickAction.RowSelect;
            View.SelectionMode = o.CellClickAction == CellClickAction.CellSelect || o.CellClickAction == CellClickAction.Edit ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
            View.DefaultCellStyle.WrapMode = o.CellMultiLine == DefaultableBoolean.True ? DataGridViewTriState.True : DataGridViewTriState.NotSet;
            View.AutoSizeRowsMode = o.RowSizing == RowSizing.AutoFree || o.RowSizing == RowSizing.AutoFixed ? DataGridViewAutoSizeRowsMode.AllCells : DataGridViewAutoSizeRowsMode.None;
            View.AllowUserToOrderColumns = o.AllowColMoving != AllowColMoving.NotAllowed;
            View.AutoSizeColumnsMode = DisplayLayout.AutoFitStyle == AutoFitStyle.ResizeAllColumns ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            if (DisplayLayout.AutoFitStyle == AutoFitStyle.ExtendLastColumn)
            {
                var last = View.Columns.GetLastColumn(DataGridViewElementStates.Visible, DataGridViewElementStates.None);
                if (last != null) last.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            if (o.CellAppearance != null) o.CellAppearance.ApplyTo(View.DefaultCellStyle);
            if (o.HeaderAppearance != null) { View.EnableHeadersVisualStyles = o.HeaderAppearance.BackColor.IsEmpty; o.HeaderAppearance.ApplyTo(View.ColumnHeadersDefaultCellStyle); }
            var back = DisplayLayout.Appearance.BackColor;
            if (!back.IsEmpty && back.A == 255) View.BackgroundColor = back;
            BuildFilterRow();
            RefreshSummaries();
        }

        /// <summary>Shows the band's summaries (formatted by DisplayFormat) in the footer below the rows, as Infragistics
        /// stacks a column's summaries: one line per summary of a column, the columns side by side.</summary>
        internal void RefreshSummaries()
        {
            if (DisplayLayout == null || DisplayLayout.Bands.Count == 0) return;
            var columns = DisplayLayout.Bands[0].Summaries.GroupBy(s => s.SummaryPositionColumn ?? s.SourceColumn).Select(g => g.ToList()).ToList();
            int lines = columns.Count == 0 ? 0 : columns.Max(c => c.Count);
            footer.Height = lines == 0 ? 0 : 20 * (lines + 1);
            footer.Text = DisplayLayout.Bands[0].SummaryFooterCaption + string.Concat(Enumerable.Range(0, lines).Select(i => Environment.NewLine
                + string.Join("   ", columns.Where(c => c.Count > i).Select(c => string.Format(c[i].DisplayFormat, c[i].Compute(Rows))))));
        }

        void OnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.RowIndex < 0 || BeforeCellUpdate == null || !View.IsCurrentCellDirty) return;
            var args = new BeforeCellUpdateEventArgs(RowOf(View.Rows[e.RowIndex]).Cells[e.ColumnIndex], e.FormattedValue);
            BeforeCellUpdate(this, args);
            if (args.Cancel) { View.CancelEdit(); e.Cancel = false; }
        }

        void OnSortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            var col = DisplayLayout.Bands[0].Columns.FirstOrDefault(c => c.View == e.Column);
            if (col?.SortComparer == null) return;
            e.SortResult = col.SortComparer.Compare(RowOf(View.Rows[e.RowIndex1]).Cells[col], RowOf(View.Rows[e.RowIndex2]).Cells[col]);
            e.Handled = true;
        }

        void OnViewKeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
            if (e.KeyCode != Keys.Delete || DisplayLayout.Override.AllowDelete == DefaultableBoolean.False || View.IsCurrentCellInEditMode) return;
            e.Handled = true;
            DeleteSelectedRows();
        }

        /// <summary>Deletes the selected rows after BeforeRowsDeleted and, when asked for, the user's confirmation.</summary>
        public void DeleteSelectedRows()
        {
            var sel = Selected.Rows.ToArray();
            if (sel.Length == 0) return;
            var args = new BeforeRowsDeletedEventArgs(sel);
            BeforeRowsDeleted?.Invoke(this, args);
            if (args.Cancel) return;
            if (args.DisplayPromptMsg && MessageBox.Show(this, "Delete " + sel.Length + " row(s)?", Text, MessageBoxButtons.YesNo) != DialogResult.Yes) return;
            foreach (var r in sel) r.Delete();
        }

        public void ShowColumnChooser()
        {
            var dlg = new ColumnChooserDialog(this);
            var args = new BeforeColumnChooserDisplayedEventArgs(dlg);
            BeforeColumnChooserDisplayed?.Invoke(this, args);
            if (args.Cancel) { dlg.Dispose(); return; }
            dlg.FormClosed += (s, e) => { if (dlg.DisposeOnClose != DefaultableBoolean.False) dlg.Dispose(); };
            dlg.Show(FindForm());
        }

        public bool PerformAction(UltraGridAction action)
        {
            if (action == UltraGridAction.Copy) { var d = View.GetClipboardContent(); if (d != null) Clipboard.SetDataObject(d); return d != null; }
            if (action == UltraGridAction.DeleteRows) { DeleteSelectedRows(); return true; }
            if (action == UltraGridAction.ExitEditMode) return View.EndEdit();
            if (action == UltraGridAction.EnterEditMode) return View.BeginEdit(true);
            return false;
        }

        public void UpdateData() => View.EndEdit();
    }
}
