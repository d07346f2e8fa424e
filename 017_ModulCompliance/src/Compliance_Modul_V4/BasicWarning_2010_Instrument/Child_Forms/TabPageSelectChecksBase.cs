/*
 * Abstract wizard tab that shows two side-by-side grids of measurements of a single type, read
 * from the Measurement, System and Customer tables, and enables a Next button once the visible
 * grids each have a selected row. A derived class calls Init, which builds the button, two group
 * boxes with grids and an info box. SetUltraGridStyle binds each grid through FillList and then
 * hides and formats its columns by their localized captions. Selection changes store the chosen
 * MeasurementIDs and pass them to the abstract UpdateMeasurementWithSelectedValues. OnResize and
 * RecalcLayout place the controls, and clicking Next raises NextPage.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using System.Collections.Generic;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;

using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;
using BrateVan;
using NValidate;
using ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle;

namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Derived classes supply UpdateMeasurementWithSelectedValues and must call Init before
    /// touching LeftGridVisible, RightGridVisible, LeftGrid or RightGrid, because those members use
    /// controls that Init creates.
    /// </summary>
    abstract class TabPageSelectChecksBase : UltraTab
    {
        /// <summary>
        /// Backs AllowedDateRange and also serves directly as the 10-pixel margin in OnResize and
        /// RecalcLayout. Overriding AllowedDateRange therefore leaves the layout unchanged.
        /// </summary>
        private const int ALLOWED_DATE_RANGE = 10;
        #region private members
        /// <summary>
        /// MeasurementID of the last single row selected in the left grid. It is set only when
        /// exactly one row is selected, so clearing the selection keeps the previous value.
        /// </summary>
        private string _leftSelectedMeasurementId;
        private string _rightSelectedMeasurementId;
        private readonly Database _database;
        private readonly ResourceManager _rm;
        private UltraGroupBox _groupPreCheck;
        private UltraGroupBox _groupPostCheck;
        private UltraGrid _ultraGridPreCheck;
        private UltraGrid _ultraGridPostCheck;
        private FieldList _translateType;
        private TButtonEx _buttonNext;
        private TInfoBox _infoBox;
        /// <summary>
        /// When true, OnSelectChangedList still records the selected IDs but does not call
        /// UpdateMeasurementWithSelectedValues.
        /// </summary>
        private bool _handleNewMeasurementID;
        private string _measurementId;
        /// <summary>
        /// These two fields mirror the group and grid visibility. Init sets them directly instead
        /// of through the properties, because the properties' setters need the group boxes to
        /// exist.
        /// </summary>
        private bool _leftGridVisible;
        private bool _rightGridVisible;

        #endregion

        #region abstract methods

        /// <summary>
        /// Called from OnSelectChangedList after every selection change unless
        /// HandleNewMeasurementId is true. Its return value is ignored there.
        /// </summary>
        protected abstract bool UpdateMeasurementWithSelectedValues();

        #endregion

        #region protected vars

        protected virtual int AllowedDateRange { get { return ALLOWED_DATE_RANGE; } }
        protected string LeftSelectedMeasurementId { get { return _leftSelectedMeasurementId; } set { _leftSelectedMeasurementId = value; } }
        protected string RightSelectedMeasurementId { get { return _rightSelectedMeasurementId; } set { _rightSelectedMeasurementId = value; } }
        protected ResourceManager ResourceManager { get { return _rm; } }
        protected bool HandleNewMeasurementId { get { return _handleNewMeasurementID; } set { _handleNewMeasurementID = value; } }
        protected Database Database { get { return _database; } }
        protected UltraGrid LeftGrid { get { return _ultraGridPreCheck; } }
        protected UltraGrid RightGrid { get { return _ultraGridPostCheck; } }

        #endregion

        #region public vars

        public virtual string MeasurementId { get { return _measurementId; } set { _measurementId = value; } }
        /// <summary>
        /// The setter shows or hides the group box and grid together and then reruns RecalcLayout.
        /// Hiding the left grid moves the right group to the left margin, and the Next button rule
        /// changes to require only the remaining grid.
        /// </summary>
        protected bool LeftGridVisible
        {
            get { return _leftGridVisible; }
            set
            {
                _leftGridVisible = value;
                _groupPreCheck.Visible = value;
                LeftGrid.Visible = value;
                RecalcLayout();
            }
        }
        protected bool RightGridVisible
        {
            get { return _rightGridVisible; }
            set
            {
                _rightGridVisible = value;
                _groupPostCheck.Visible = value;
                RightGrid.Visible = value;
                RecalcLayout();
            }
        }


        #endregion
     
        #region constructor / initialize

        /// <summary>
        /// The resource base name is resolved against the assembly of the runtime type (GetType()),
        /// so a subclass in another assembly looks for the resources in its own assembly.
        /// </summary>
        public TabPageSelectChecksBase(Database database)
        {
            _measurementId = string.Empty;
            _handleNewMeasurementID = false;
            _database = database;
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
        }

        /// <summary>
        /// The order matters here. _translateType must be loaded before SetUltraGridStyle builds
        /// the Type value list, and _infoBox must exist before the first OnResize, because
        /// RecalcLayout sizes the groups from _infoBox.Top. The measType parameter selects which
        /// measurement type both grids list.
        /// </summary>
        protected virtual void Init(string tabText, string firstListGroupText, string secondListGroupText, string infoBoxText, int measType)
        {         
            Text = tabText; 
            
            _leftGridVisible = true;
            _rightGridVisible = true;

            // Each grid's Type column shows these translated measurement type names through a
            // value list that SetUltraGridStyle builds.
            _translateType = MeasureTypes.TranslateNames(_database, SydaTia.ProgramType.PT_Compliance);


            _buttonNext = new TButtonEx(_rm, "Next", TButtonEx.Schemes.RightArrow);
            // Starts disabled. UpdateNextButtonState enables it only when every visible grid has a
            // selected row.
            _buttonNext.Enabled = false;
            _buttonNext.Click += OnNextClicked;
            TabPage.Controls.Add(_buttonNext);

            _groupPreCheck = new UltraGroupBox();
            _groupPreCheck.ViewStyle = GroupBoxViewStyle.Office2007;
            _groupPreCheck.Text = firstListGroupText;
            TabPage.Controls.Add(_groupPreCheck);

            _ultraGridPreCheck = new UltraGrid();
            _groupPreCheck.Controls.Add(_ultraGridPreCheck);
            SetUltraGridStyle(_ultraGridPreCheck, measType);

            _groupPostCheck = new UltraGroupBox();
            _groupPostCheck.ViewStyle = GroupBoxViewStyle.Office2007;
            _groupPostCheck.Text = secondListGroupText;
            TabPage.Controls.Add(_groupPostCheck);

            _ultraGridPostCheck = new UltraGrid();
            _groupPostCheck.Controls.Add(_ultraGridPostCheck);
            SetUltraGridStyle(_ultraGridPostCheck, measType);

            _infoBox = new TInfoBox();
            _infoBox.Text = infoBoxText;
            TabPage.Controls.Add(_infoBox);

            // Runs the layout once by hand for the initial size, then again on every resize of the
            // tab page.
            OnResize(this, EventArgs.Empty);
            TabPage.Resize += OnResize;
        }

        /// <summary>
        /// Binds the grid once with no date bounds, no preselection and an empty remark, so the
        /// band's columns exist before they are hidden, sized and formatted. Columns are looked up
        /// by the localized captions that FillList maps the database columns to. If a caption in
        /// the resources differs between the two methods, the Columns lookup fails.
        /// </summary>
        private void SetUltraGridStyle(UltraGrid ultraGrid, int iMeasureType)
        {
            ultraGrid.Dock = DockStyle.Fill;
            ultraGrid.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
            ultraGrid.DisplayLayout.BorderStyle = UIElementBorderStyle.RoundedSolid;
            ultraGrid.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            ultraGrid.DisplayLayout.MaxColScrollRegions = 1;
            ultraGrid.DisplayLayout.MaxRowScrollRegions = 1;
            ultraGrid.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;

            ultraGrid.DisplayLayout.Override.FilterUIType = FilterUIType.Default;
            ultraGrid.DisplayLayout.Override.FilterEvaluationTrigger = FilterEvaluationTrigger.OnCellValueChange;
            ultraGrid.DisplayLayout.Override.SpecialRowSeparator = SpecialRowSeparator.FilterUIRow;
            ultraGrid.DisplayLayout.Override.FilterOperatorLocation = FilterOperatorLocation.Hidden;
            ultraGrid.DisplayLayout.Override.FilterOperandStyle = FilterOperandStyle.EditorControlsAlwaysActive;
            ultraGrid.DisplayLayout.Override.FilterClearButtonLocation = FilterClearButtonLocation.Row;

            ultraGrid.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
            ultraGrid.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;

            Infragistics.Win.Appearance _visibleCellAppearance = new Infragistics.Win.Appearance();
            _visibleCellAppearance.BorderColor = Color.Silver;
            _visibleCellAppearance.TextTrimming = TextTrimming.Character;
            // Clicking a cell selects its whole row, and SelectType.Single allows only one
            // selected row per grid. This is why OnSelectChangedList can test for a count of
            // exactly one.
            ultraGrid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            ultraGrid.DisplayLayout.Override.CellPadding = 0;
            ultraGrid.DisplayLayout.Override.SelectTypeRow = SelectType.Single;


            Infragistics.Win.Appearance _headerAppearance = new Infragistics.Win.Appearance();
            _headerAppearance.BackColor = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            _headerAppearance.BackColor2 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            _headerAppearance.BackGradientAlignment = GradientAlignment.Element;
            _headerAppearance.BackGradientStyle = GradientStyle.GlassBottom;
            _headerAppearance.ForeColor = Color.Black;
            _headerAppearance.TextHAlign = HAlign.Left;
            _headerAppearance.ThemedElementAlpha = Alpha.Transparent;
            // Header clicks sort, and SortMulti allows several columns to be sorted at once.
            ultraGrid.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortMulti;
            
            Infragistics.Win.Appearance _rowSelectorAppearance = new Infragistics.Win.Appearance();
            _rowSelectorAppearance.BackColor = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            _rowSelectorAppearance.BackColor2 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            _rowSelectorAppearance.BackGradientAlignment = GradientAlignment.Element;
            _rowSelectorAppearance.BackGradientStyle = GradientStyle.Vertical;
            _rowSelectorAppearance.ForeColor = Color.Black;
            _rowSelectorAppearance.TextHAlign = HAlign.Left;
            _rowSelectorAppearance.ThemedElementAlpha = Alpha.Transparent;
            ultraGrid.DisplayLayout.Override.RowSelectorHeaderStyle = RowSelectorHeaderStyle.ColumnChooserButton;
            ultraGrid.DisplayLayout.Override.RowSelectors = DefaultableBoolean.True;
            ultraGrid.DisplayLayout.Override.AllowColMoving = AllowColMoving.WithinBand;

            ultraGrid.BeforeRowsDeleted += delegate(object sender, BeforeRowsDeletedEventArgs e) { };

            // Swallows the Return key on KeyUp so the grid itself does not handle it.
            ultraGrid.KeyUp += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                };
            };

            ultraGrid.DisplayLayout.Override.RowSelectorHeaderAppearance = _rowSelectorAppearance;
            ultraGrid.DisplayLayout.Override.RowSelectorAppearance = _rowSelectorAppearance;
            ultraGrid.DisplayLayout.Override.FilterClearButtonAppearance = _rowSelectorAppearance;
            ultraGrid.DisplayLayout.Override.HeaderAppearance = _headerAppearance;
            ultraGrid.DisplayLayout.Override.CellAppearance = _visibleCellAppearance;
            ultraGrid.DisplayLayout.Override.CellMultiLine = DefaultableBoolean.False;
            ultraGrid.DisplayLayout.Override.RowSizing = RowSizing.AutoFixed;
            
            ultraGrid.DisplayLayout.Appearance.BackColor = Color.Transparent;
            ultraGrid.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;


            string strMeasurementId = Localize.GetText(_rm, "Column.MeasurementID.Text");
            string strCustomerId = Localize.GetText(_rm, "Label.Plant.Text");
            string strCustomerIdShown = Localize.GetText(_rm, "Label.PlantShown.Text");
            string strSystemId = Localize.GetText(_rm, "Column.SystemID.Text");
            string strTable = Localize.GetText(_rm, "Label.Folders.Text");
            // An empty remark restricts this first fill to measurements whose Remark equals the
            // empty string. Derived classes call FillList again with their own filters.
            FillList(ultraGrid, iMeasureType, String.Empty, DateTime.MinValue, DateTime.MaxValue, string.Empty);
            ultraGrid.DisplayLayout.Bands[0].Columns[strMeasurementId].Hidden = true;
            // Sorts the MeasurementID column with SortComparerInteger instead of the default
            // comparer.
            ultraGrid.DisplayLayout.Bands[0].Columns[strMeasurementId].SortComparer = new SortComparerInteger();
            ultraGrid.DisplayLayout.Bands[0].Columns[strSystemId].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.LastName.Text")].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[strCustomerId].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[strCustomerIdShown].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.SystemID.Text")].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.FirstName.Text")].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.Street.Text")].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.ZIPCode.Text")].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.City.Text")].Hidden = true;
            // Shows a descending sort indicator on MeasureTime, so the newest measurements appear
            // first.
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.MeasureTime.Text")].SortIndicator = SortIndicator.Descending;

            ultraGrid.DoubleClickRow += OnDoubleClickedList;
            ultraGrid.AfterSelectChange += OnSelectChangedList;
            ultraGrid.BeforeCellUpdate += OnBeforeCellUpdate;
            ultraGrid.BeforeColumnChooserDisplayed += OnBeforeColumnChooserDisplayed;
            ultraGrid.BeforeRowFilterDropDown += OnBeforeRowFilterDropDown;
            
            foreach (UltraGridColumn ugc in ultraGrid.DisplayLayout.Bands[0].Columns)
            {
                // Every column gets a fixed width of 180 pixels, including the hidden ones.
                ugc.Width = 180;
            }
            ultraGrid.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            // Clears any existing lists first. The new list is then rebuilt as "VL1" with one item
            // per entry of _translateType and attached to the hidden Type column.
            ultraGrid.DisplayLayout.ValueLists.Clear();
            ValueList _valueListType = ultraGrid.DisplayLayout.ValueLists.Add("VL1");
            for (int i = 0; i < _translateType.Count; ++i)
            {
                _valueListType.ValueListItems.Add(_translateType.GetFieldName(i), _translateType.GetField(i));
            }
            _valueListType.MaxDropDownItems = 0;
            string strMeasType = Localize.GetText(_rm, "Column.Type.Text");
            ultraGrid.DisplayLayout.Bands[0].Columns[strMeasType].ValueList = _valueListType;
            ultraGrid.DisplayLayout.Bands[0].Columns[strMeasType].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;
            ultraGrid.DisplayLayout.Bands[0].Columns[strMeasType].Hidden = true;
            // Both time columns display the current culture's short date followed by its long time
            // pattern.
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.MeasureTime.Text")].Format =
                DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.MeasureTime.Text")].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.EndTime.Text")].Format =
                DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.EndTime.Text")].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.SystemID.Text")].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.SystemIDShown.Text")].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.Identifier.Text")].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Label.Plant.Text")].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.DeviceSN.Text")].Hidden = true;

            ultraGrid.DisplayLayout.Override.RowSelectorHeaderAppearance = _rowSelectorAppearance;
            ultraGrid.DisplayLayout.Override.RowSelectorAppearance = _rowSelectorAppearance;
            ultraGrid.DisplayLayout.Override.FilterClearButtonAppearance = _rowSelectorAppearance;
            ultraGrid.DisplayLayout.Override.HeaderAppearance = _headerAppearance;
            ultraGrid.DisplayLayout.Override.CellAppearance = _visibleCellAppearance;
            ultraGrid.DisplayLayout.Override.CellMultiLine = DefaultableBoolean.True;
            ultraGrid.DisplayLayout.Override.RowSizing = RowSizing.AutoFixed;
            ultraGrid.DisplayLayout.Appearance.BackColor = Color.Transparent;
            ultraGrid.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;

        }

        /// <summary>
        /// Queries measurements of the given type whose Remark equals remark exactly and binds the
        /// result to the grid as a new DataSet. DateTime.MinValue and DateTime.MaxValue mean no
        /// lower or upper bound. If selectedID matches a row's MeasurementID, that row is selected
        /// and activated. A null grid is a no-op.
        /// </summary>
        protected void FillList(UltraGrid ultraGrid, int iMeasureType, string selectedID, DateTime firstDate, DateTime lastDate, string remark)
        {
            if (ultraGrid == null)
            {
                return;
            }

            string strCustomerId = Localize.GetText(_rm, "Label.Plant.Text");
            string strCustomerIdShown = Localize.GetText(_rm, "Label.PlantShown.Text");
            string strSystemID = Localize.GetText(_rm, "Column.SystemID.Text");
            string strMeasurementId = Localize.GetText(_rm, "Column.MeasurementID.Text");
            string strTable = Localize.GetText(_rm, "Label.Folders.Text");
            DataSet _dataSet = new DataSet();
            DbDataAdapter dbAdapter = _database.CreateDbDataAdapter();
            String strQuery =
                "SELECT Measurement.MeasurementID, System.CustomerID, Customer.CustomerIDShown, Customer.LastName, Customer.FirstName, Measurement.SystemID, System.SystemIDShown, System.Identifier, System.Street, System.City, System.ZIPCode,  Measurement.Remark, Measurement.MeasureTime, Measurement.EndTime, Measurement.Type FROM Measurement, System, Customer ";
            // Single quotes in remark are doubled so the value stays inside one SQL string
            // literal. For example, O'Neil becomes 'O''Neil'. A null remark is treated as empty.
            strQuery += " WHERE Measurement.SystemID = System.SystemID AND Customer.CustomerID = System.CustomerID AND Measurement.Type = " + iMeasureType + " AND Measurement.Remark = '" + (remark ?? string.Empty).Replace("'", "''") + "'";
            // DATEDIFF in seconds from firstDate to MeasureTime being >= 0 keeps measurements at
            // or after firstDate. The lastDate clause with <= 0 keeps those at or before lastDate.
            // Both dates use Database.DateFormat with the invariant culture.
            if (firstDate != DateTime.MinValue)
                strQuery += " AND DATEDIFF( 's', '" + firstDate.ToString(Database.DateFormat, CultureInfo.InvariantCulture) + "', Measurement.MeasureTime ) >= 0";
            if (lastDate != DateTime.MaxValue)
                strQuery += " AND DATEDIFF( 's', '" + lastDate.ToString(Database.DateFormat, CultureInfo.InvariantCulture) + "', Measurement.MeasureTime ) <= 0";
            dbAdapter.SelectCommand = _database.CreateDbCommand(strQuery);
            // Renames the database columns to the localized captions used as grid column keys.
            // Note that Remark is shown under the DeviceSN caption.
            dbAdapter.TableMappings.AddRange(new DataTableMapping[] 
            { new DataTableMapping(strTable, strTable, new DataColumnMapping[] 
              { new DataColumnMapping(@"MeasurementID", strMeasurementId),
                new DataColumnMapping(@"CustomerID", strCustomerId),
                new DataColumnMapping(@"CustomerIDShown", strCustomerIdShown),
                new DataColumnMapping(@"FirstName", Localize.GetText(_rm, "Column.FirstName.Text")),
                new DataColumnMapping(@"LastName", Localize.GetText(_rm, "Column.LastName.Text")),
                new DataColumnMapping(@"Street", Localize.GetText(_rm, "Column.Street.Text")),
                new DataColumnMapping(@"SystemID", strSystemID),
                new DataColumnMapping(@"SystemIDShown", Localize.GetText(_rm, "Column.SystemIDShown.Text")),
                new DataColumnMapping(@"Identifier", Localize.GetText(_rm, "Column.Identifier.Text")),
                new DataColumnMapping(@"ZIPCode", Localize.GetText(_rm, "Column.ZIPCode.Text")),
                new DataColumnMapping(@"City", Localize.GetText(_rm, "Column.City.Text")),
                new DataColumnMapping(@"MeasureTime", Localize.GetText(_rm, "Column.MeasureTime.Text")),
                new DataColumnMapping(@"EndTime", Localize.GetText(_rm, "Column.EndTime.Text")),
                new DataColumnMapping(@"Type", Localize.GetText(_rm, "Column.Type.Text")),
                new DataColumnMapping(@"Remark", Localize.GetText(_rm, "Column.DeviceSN.Text")),
              }
            )
            }
            );

            dbAdapter.Fill(_dataSet, strTable);
            ultraGrid.DataSource = _dataSet;
            // Walks the rows in display order and selects the first row whose MeasurementID value
            // equals selectedID, then stops.
            if (!String.IsNullOrEmpty(selectedID))
            {
                for (int i = 0; i < ultraGrid.Rows.Count; ++i)
                {
                    UltraGridRow ugr = ultraGrid.Rows[i];
                    string strMeasurementID = ugr.Cells[strMeasurementId].OriginalValue as string;
                    if (strMeasurementID.Equals(selectedID))
                    {
                        ugr.Selected = true;
                        ugr.Activated = true;
                        break;
                    }
                }
            }

        }


        #endregion


        #region UltraGrid Eventhandlers

        private void OnDoubleClickedList(object sender, DoubleClickRowEventArgs e)
        {
        }

        /// <summary>
        /// Cancels every edit outside the filter row. The grids are read-only lists, while the
        /// filter row still accepts input.
        /// </summary>
        private void OnBeforeCellUpdate(object sender, BeforeCellUpdateEventArgs e)
        {
            if (!e.Cell.IsFilterRowCell)
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Docks an Office 2007 styled toolbars manager into the column chooser dialog so the
        /// dialog gets that form style. It also sizes the dialog to 300 by 500 pixels and has it
        /// disposed when closed.
        /// </summary>
        private void OnBeforeColumnChooserDisplayed(object sender, Infragistics.Win.UltraWinGrid.BeforeColumnChooserDisplayedEventArgs e)
        {
            UltraToolbarsManager _toolbarManager = new UltraToolbarsManager();
            _toolbarManager.Office2007UICompatibility = true;
            _toolbarManager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.Office2007;

            _toolbarManager.DockWithinContainer = e.Dialog;
            e.Dialog.Size = new Size(300, 500);
            e.Dialog.DisposeOnClose = Infragistics.Win.DefaultableBoolean.True;

            e.Dialog.ColumnChooserControl.MultipleBandSupport = Infragistics.Win.UltraWinGrid.MultipleBandSupport.PerRow;
            e.Dialog.ColumnChooserControl.Style = Infragistics.Win.UltraWinGrid.ColumnChooserStyle.TreeStyle;
            e.Dialog.ColumnChooserControl.ColumnDisplayOrder = Infragistics.Win.UltraWinGrid.ColumnDisplayOrder.ByColumnDefinition;
            e.Dialog.ColumnChooserControl.SyncLookWithSourceGrid = true;

        }

        private void OnBeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
        {
            OnDeleteClick(this, EventArgs.Empty);
            e.Cancel = true;
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
        }

        private void OnKey(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.Handled = true;
            };
        }

        /// <summary>
        /// Removes every drop-down entry whose text starts with "(". After each removal the scan
        /// restarts from index 0, because removing an item shifts the later indices. It then
        /// inserts a single "(No filter)"-style entry with an empty value at the top.
        /// </summary>
        private void OnBeforeRowFilterDropDown(object sender, BeforeRowFilterDropDownEventArgs e)
        {
            bool bFound;
            do
            {
                bFound = false;
                for (int i = 0; i < e.ValueList.ValueListItems.Count; ++i)
                {
                    if (e.ValueList.ValueListItems[i].DisplayText.StartsWith("("))
                    {
                        e.ValueList.ValueListItems.RemoveAt(i);
                        bFound = true;
                        break;
                    }
                }
            } while (bFound);

            e.ValueList.ValueListItems.Insert(
                0,
                string.Empty,
                "(" + Localize.GetText(_rm, "Filter.NoFilter.Text") + ")");
        }

        #endregion

        #region other eventhandlers
        
        private void OnResize(object sender, EventArgs e)
        {
            // Pins the Next button 14 pixels from the right edge and 10 pixels above the bottom.
            // For example, with a 600-pixel-high page and a 30-pixel button, Top is 560.
            _buttonNext.Left = TabPage.Width - 14 - _buttonNext.Width;
            _buttonNext.Top = TabPage.Height - _buttonNext.Height - ALLOWED_DATE_RANGE;

            _infoBox.Height = 80;
            // The info box is 80 pixels high and sits 10 pixels above the button, spanning from
            // the left margin to the button's right edge. With the button at 560, its Top is 470.
            _infoBox.Top = _buttonNext.Top - _infoBox.Height - ALLOWED_DATE_RANGE;
            _infoBox.Left = ALLOWED_DATE_RANGE;
            _infoBox.Width = _buttonNext.Right - _infoBox.Left;

            RecalcLayout();
        }

        private void RecalcLayout()
        {
            // Each group takes half of the width left after a 10-pixel margin on each side and 14
            // pixels of spacing. For example, a 1000-pixel-wide page gives (1000 - 20 - 14) / 2 =
            // 483.
            int iGridWidth = (TabPage.Width - 2 * ALLOWED_DATE_RANGE - 14) / 2;
            int iLeft = ALLOWED_DATE_RANGE;
            int iTop = 20;
            _groupPreCheck.Left = iLeft;
            _groupPreCheck.Width = iGridWidth;
            _groupPreCheck.Top = iTop;
            // Groups start at Top 20 and end 10 pixels above the info box. With the info box at
            // 470, the height is 470 - 20 - 10 = 440.
            _groupPreCheck.Height = _infoBox.Top - _groupPreCheck.Top - ALLOWED_DATE_RANGE;
            // With the left grid visible, the right group starts at 10 + 483 + 10 = 503. Otherwise
            // it takes the left margin position at 10.
            if (_leftGridVisible) // add next group, if left grid is visible
                iLeft += iGridWidth + ALLOWED_DATE_RANGE;
            _groupPostCheck.Left = iLeft;
            _groupPostCheck.Width = iGridWidth;
            _groupPostCheck.Top = iTop;
            _groupPostCheck.Height = _groupPreCheck.Height;

            // Re-evaluated here because a visibility change in the grid properties also comes
            // through RecalcLayout.
            UpdateNextButtonState();
        }

        /// <summary>
        /// Both grids share this handler, so it reads the selection of both grids whatever the
        /// sender. A grid with no selected row, or more than one, leaves its stored ID unchanged.
        /// </summary>
        void OnSelectChangedList(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
        {
            string strMeasurementId = Localize.GetText(_rm, "Column.MeasurementID.Text");
            if (_ultraGridPreCheck.Selected.Rows.Count == 1)
            {
                SelectedRowsCollection selectedPreRows = _ultraGridPreCheck.Selected.Rows;
                LeftSelectedMeasurementId = selectedPreRows[0].Cells[strMeasurementId].OriginalValue as string;
            }
            if (_ultraGridPostCheck.Selected.Rows.Count == 1)
            {
                SelectedRowsCollection selectedPostRows = _ultraGridPostCheck.Selected.Rows;
                RightSelectedMeasurementId = selectedPostRows[0].Cells[strMeasurementId].OriginalValue as string;
            }
            UpdateNextButtonState();
            if (HandleNewMeasurementId == false)
            {
                UpdateMeasurementWithSelectedValues();
            }
        }

        private void OnNextClicked(object sender, EventArgs e)
        {
            // NextPage is raised only through the Next button. Without subscribers, the click does
            // nothing.
            if (NextPage != null)
            {
                NextPage(this, EventArgs.Empty);
            }
        }

        #endregion

        public event EventHandler NextPage;

        /// <summary>
        /// Next is enabled when both grids are visible and each has a selection, or when only one
        /// grid is visible and it has a selection. With both grids hidden, it stays disabled.
        /// Derived classes can override this to add conditions.
        /// </summary>
        protected virtual void UpdateNextButtonState()
        {
            _buttonNext.Enabled =
                (LeftGridVisible == true && LeftGrid.Selected.Rows.Count > 0 && RightGridVisible == true && RightGrid.Selected.Rows.Count > 0) ||
                (LeftGridVisible == false && RightGridVisible == true && RightGrid.Selected.Rows.Count > 0) ||
                (RightGridVisible == false && LeftGridVisible == true && LeftGrid.Selected.Rows.Count > 0);
        }
    }
}
