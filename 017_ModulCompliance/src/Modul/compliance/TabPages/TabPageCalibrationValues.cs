/*
 * Shows measurement data from a MeasureData object in a read-only grid inside a tab page. The
 * constructor stores the resource manager and data, and Init then builds the page. Init creates an
 * eight-column TableLayoutPanel on the tab page, then creates the UltraGrid bound to
 * MeasureData.Data and a detail-view list, and finally hooks tab and resize events. The grid
 * follows later changes through MeasureData.DataChanged, which scrolls the newest row into view.
 * Init must run after this tab belongs to a tab control, because it reads TabControl and TabPage.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using ColumnStyle = System.Windows.Forms.ColumnStyle;

namespace Obbera.Modul.Compliance.TabPages
{
    /// <summary>
    /// Tabpage Measurement results
    /// </summary>
    internal class TabPageCalibrationValues : UltraTab
    {
        /// <summary>
        /// Resource manager
        /// </summary>
        private ResourceManager _rm;

        /// <summary>
        /// Tablelayoutpanel grid
        /// </summary>
        private TableLayoutPanel _tabPageGrid;

        /// <summary>
        /// List view table
        /// </summary>
        private TListView _listTable;

        /// <summary>
        /// Caluclation results grid
        /// </summary>
        private UltraGrid _gridData;

        /// <summary>
        /// Measurement data
        /// </summary>
        private MeasureData _measureData;

        /// <summary>
        /// Class constructor
        /// </summary>
        public TabPageCalibrationValues(DalmeRex.Database database, MeasureData measureData, MeasurementSettings measurementSettings, ResourceManager rm)
        {
            // The database and settings arguments are not stored; only the resource manager and
            // the measurement data are kept for Init.
            _rm = rm;
            _measureData = measureData;
        }

        /// <summary>
        /// Init tabpage
        /// </summary>
        public void Init()
        {
            // The tab caption comes from the resource key "Tab.Table.Text" in the manager passed
            // to the constructor.
            this.Text = Localize.GetText(_rm, "Tab.Table.Text");

            // The frame grid must exist before the UltraGrid, because CreateUltraGrid places the
            // grid into _tabPageGrid.
            CreateFrameGrid();
            CreateUltraGrid();

            _listTable = new TListView();
            // The list is set to span six columns of the frame grid, the same span the UltraGrid
            // gets.
            _tabPageGrid.SetColumnSpan(_listTable, 6);
            _listTable.Dock = DockStyle.Fill;
            _listTable.Hide();
            _listTable.View = View.Details;
            _listTable.FullRowSelect = true;
            _listTable.GridLines = true;
            _listTable.HideSelection = false;
            _listTable.Activation = ItemActivation.Standard;
            _listTable.LabelEdit = false;
            _listTable.MultiSelect = false;
            // A width of -2 makes the WinForms ListView size the column to fit its header text.
            _listTable.Columns.Add("Date", -2, HorizontalAlignment.Left);
            _listTable.Show();

            OnResizePage(this, null);

            // Ends the SuspendLayout started in CreateFrameGrid, after all child controls have
            // been added; passing false defers the layout pass.
            _tabPageGrid.ResumeLayout(false);

            // Eventhandler definieren
            this.TabControl.SelectedTabChanged += OnSelectedTabChanged;
            // TabControl and TabPage are dereferenced here, so this tab must already be attached
            // to a tab control when Init runs.
            this.TabPage.Resize += OnResizePage;
            OnResizePage(this, EventArgs.Empty);
        }

        /// <summary>
        /// Create frame grid
        /// </summary>
        private void CreateFrameGrid()
        {
            // Layout is suspended at creation and resumed only at the end of Init, so the panel is
            // not laid out once for each control that is added.
            _tabPageGrid = new TableLayoutPanel();
            _tabPageGrid.SuspendLayout();

            // Set number of columns-rows
            _tabPageGrid.ColumnCount = 8;
            // Only three row styles are added below: a 10 px spacer, a 100 % row that holds the
            // grid, and a 10 px spacer.
            _tabPageGrid.RowCount = 5;

            // Set dock
            _tabPageGrid.Dock = DockStyle.Fill;

            // Set spacer
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10));

            // Set column 2 for grid
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle());

            // Set spacer
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10));

            // Set column 4 for output panel
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle());

            // Set spacer
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10));

            // Set column 6 for output panel
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle());

            // Set column 7 for spacer
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            // Set spacer
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10));

            // Set spacer
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, 10));

            // Set grid line for grid and list
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            // Set spacer
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, 10));

            // The panel is docked to fill the tab page, and every other control on this page lives
            // inside it.
            this.TabPage.Controls.Add(_tabPageGrid);
        }

        /// <summary>
        /// Create the ultragrid
        /// </summary>
        private void CreateUltraGrid()
        {
            // Create grid
            _gridData = new UltraGrid();
            // Cell (1, 1) is the first content column and the 100 % row, just inside the top and
            // left spacers.
            _tabPageGrid.Controls.Add(_gridData, 1, 1);
            // With eight column styles the span is 8 - 2 = 6, so the grid covers columns 1 through
            // 6 and leaves the 10 px spacers at 0 and 7 free.
            _tabPageGrid.SetColumnSpan(_gridData, _tabPageGrid.ColumnStyles.Count - 2);
            _gridData.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            _gridData.Dock = DockStyle.Fill;
            // A transparent layout background lets the tab page show through behind the grid.
            _gridData.DisplayLayout.Appearance.BackColor = Color.Transparent;
            _gridData.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.VisualStudio2005;
            // SingleBand shows one flat level of rows, with no child bands.
            _gridData.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;

            // Set border style
            _gridData.DisplayLayout.BorderStyle = UIElementBorderStyle.Rounded4;

            // Manage display layout
            _gridData.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            // Limiting the grid to one column and one row scroll region stops users from splitting
            // it into panes.
            _gridData.DisplayLayout.MaxColScrollRegions = 1;
            _gridData.DisplayLayout.MaxRowScrollRegions = 1;
            // With deferred scrolling the rows are redrawn when the scroll thumb is released, not
            // while it is being dragged.
            _gridData.DisplayLayout.ScrollStyle = ScrollStyle.Deferred;

            // Manage cell display and changes
            _gridData.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
            // Rows get no border of their own, so only the dotted silver cell borders divide the
            // grid.
            _gridData.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;

            Infragistics.Win.Appearance CellAppearance = new Infragistics.Win.Appearance();
            CellAppearance.BorderColor = Color.Silver;
            // Text that does not fit a cell is cut off with an ellipsis.
            CellAppearance.TextTrimming = TextTrimming.EllipsisCharacter;
            _gridData.DisplayLayout.Override.CellAppearance = CellAppearance;
            // Clicking any cell selects its whole row rather than entering edit mode.
            _gridData.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;

            // Manage the appearance for the cells
            _gridData.DisplayLayout.Override.CellPadding = 0;

            // Manage the appearance for column header
            Infragistics.Win.Appearance colHeaderAppearance = new Infragistics.Win.Appearance();
            // The header gradient uses the Office 2007 ribbon tab-area colours, going from light
            // to dark.
            colHeaderAppearance.BackColor = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            colHeaderAppearance.BackColor2 = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            colHeaderAppearance.BackGradientAlignment = GradientAlignment.Element;
            colHeaderAppearance.BackGradientStyle = GradientStyle.GlassTop50;
            colHeaderAppearance.ForeColor = Color.Black;
            colHeaderAppearance.TextHAlign = HAlign.Left;
            colHeaderAppearance.ThemedElementAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            _gridData.DisplayLayout.Override.HeaderAppearance = colHeaderAppearance;
            // Clicking a header sorts by that one column only.
            _gridData.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortSingle;

            // Manage the appearance for row header
            _gridData.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            // This replaces the ResizeAllColumns value set above, so only the last column
            // stretches to fill the remaining width.
            _gridData.DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;

            // Cancelling every delete request keeps grid users from removing rows from the bound
            // data.
            _gridData.BeforeRowsDeleted += (sender, e) => { e.Cancel = true; };

            // Binding creates the band layout, so the column widths below can only be set after
            // this line.
            _gridData.DataSource = _measureData.Data;
            // The first band is expected to have at least eight columns, and each of the first
            // eight starts at 80 px.
            _gridData.DisplayLayout.Bands[0].Columns[0].Width = 80;
            _gridData.DisplayLayout.Bands[0].Columns[1].Width = 80;
            _gridData.DisplayLayout.Bands[0].Columns[2].Width = 80;
            _gridData.DisplayLayout.Bands[0].Columns[3].Width = 80;
            _gridData.DisplayLayout.Bands[0].Columns[4].Width = 80;
            _gridData.DisplayLayout.Bands[0].Columns[5].Width = 80;
            _gridData.DisplayLayout.Bands[0].Columns[6].Width = 80;
            _gridData.DisplayLayout.Bands[0].Columns[7].Width = 80;

            _gridData.Rows.ExpandAll(true);

            _measureData.DataChanged += (sender, e) =>
            {
                // An empty grid is skipped, because Rows[count - 1] would then index -1; with 5
                // rows the handler scrolls to Rows[4].
                var count = _gridData.Rows.Count;
                if (count > 0)
                {
                    // Scrolling to the last row keeps the newest data visible each time
                    // MeasureData reports a change.
                    _gridData.ActiveRowScrollRegion.ScrollRowIntoView(_gridData.Rows[count - 1]);
                }
            };
        }

        /// <summary>
        /// Resized the tabpage
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event object</param>
        private void OnResizePage(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Changed the selected tab
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event object</param>
        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
        }
    }
}
