/*
 * Lists customers in a read-only grid so the user can pick one or more and then show, change,
 * create, delete or export them. The host first calls ShowModul, which stores the program type
 * that every resource key choice depends on. Activate then builds the buttons and group box, and
 * ActivateListView creates and fills the grid and restores its saved layout. Selection changes
 * refill m_arraySelectedCustomers and report the chosen customer through the base class
 * notifications; Delete and Export read that list. Deactivate stores the grid layout in the
 * database config and tears the controls down, and the next Activate rebuilds them.
 */
using System;
using System.Resources;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.Common;
using System.Data;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Documents.Excel;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.Misc;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using SydaTia;
using DalmeRex;
using Alpha = Infragistics.Win.Alpha;
using ModulInterface = Obbera.Modul;
using DB = DalmeRex;
using Base = SydaTia;

namespace Obbera.Modul.Customer
{
  /// <summary>
  /// Module plugged into the host through the overridden Interface members; it reaches other
  /// modules only through the base calls OnLinkModul, OnCustomerChanged, OnSystemChanged and
  /// OnMeasurementChanged.
  /// </summary>
  public class SearchCustomer : ModulInterface.Interface // Suchen
  {
    private DB.Database m_database;
    /// <summary>
    /// When it is PocketSmart, every caption, bitmap, column and message lookup switches to its SS
    /// variant.
    /// </summary>
    private Base.ProgramType m_programType;
    private ResourceManager m_rm;
    private Panel m_modulPanel;
    private UltraGroupBox m_groupCustomer;
    private UltraGrid m_ultraGridList;
    /// <summary>
    /// Kept false while ActivateListView selects rows from code, so OnSelectChangedList ignores
    /// those selection events.
    /// </summary>
    private bool m_bEnableSelection;
    private TButtonX m_buttonDisplay;
    private TButtonX m_buttonChange;
    private TButtonX m_buttonNew;
    private TButtonX m_buttonDelete;
    private TButtonX m_buttonExport;
    /// <summary>
    /// Rebuilt on each FillList; maps database column names to localized captions, which then serve
    /// as grid column keys.
    /// </summary>
    private DataColumnMapping[] m_mapping;
    /// <summary>
    /// Localized caption of the customer id column; set in ActivateListView before FillList and
    /// used as the key for hiding, matching and export lookups.
    /// </summary>
    private string m_strCustomerID;
    private string m_strActualCustomerID;
    private string m_strActualCustomerName;
    /// <summary>
    /// Customer ids of the selected rows as strings; Delete and Export work only on these.
    /// </summary>
    private ArrayList m_arraySelectedCustomers;

    public SearchCustomer()
      : base()
    {
      m_rm = new ResourceManager("Obbera.Modul.Customer.ModulCustomer", this.GetType().Assembly);
      // Start empty rather than null, so the Length checks in Activate and OnDisplay work before
      // SetActualCustomer is ever called.
      m_strActualCustomerID = string.Empty;
      m_strActualCustomerName = string.Empty;
      m_bEnableSelection = false;
      m_arraySelectedCustomers = new ArrayList();
    }

    public override bool ShowModul(Base.ProgramType programType, UserRights userRights, DB.Config config)
    {
      // The rights are masked with Read; a result equal to Unused means no read right, and the
      // module is hidden without storing the program type.
      if ((userRights & UserRights.Read) == UserRights.Unused)
        return false;
      m_programType = programType;
      // Beyond read rights, the module appears only when the config enables customer management
      // and has a folder.
      if (!config.IsCustomerManagement)
        return false;
      if (!config.HasFolder)
        return false;
      return true;
    }

    /// <summary>
    /// These getters rely on m_programType set by ShowModul; before that call the field holds its
    /// default value, so the non-SS keys are used unless that default is PocketSmart.
    /// </summary>
    public override string GetCategory() { return Base.Localize.GetText(m_rm, m_programType == ProgramType.PocketSmart ? "CategoryCustomerSS" : "CategoryCustomer"); }
    public override string GetName() { return Base.Localize.GetText(m_rm, m_programType == ProgramType.PocketSmart ? "NameSearchCustomerSS" : "NameSearchCustomer"); }
    public override string GetNameHelp() { return Base.Localize.GetText(m_rm, m_programType == ProgramType.PocketSmart ? "NameSearchCustomerSS.Help" : "NameSearchCustomer.Help"); }
    public override int GetIndex() { return (int)ModulIndex.SearchCustomer; }
    /// <summary>
    /// Small and large images come from the same resource set, with an SS-suffixed name for
    /// PocketSmart.
    /// </summary>
    public override Bitmap GetSmallBitmap()
    {
      if (m_programType == ProgramType.PocketSmart)
        return (Bitmap)m_rm.GetObject("SearchCustomer16SS");
      else
        return (Bitmap)m_rm.GetObject("SearchCustomer16");
    }

    public override Bitmap GetBitmap()
    {
      if (m_programType == ProgramType.PocketSmart)
        return (Bitmap)m_rm.GetObject("SearchCustomer32SS");
      else
        return (Bitmap)m_rm.GetObject("SearchCustomer32");
    }

    /// <summary>
    /// The stored id is read by Activate to preselect a row and by OnDisplay; the name appears in
    /// the single-delete confirmation.
    /// </summary>
    public override void SetActualCustomer(string actualID, string actualName)
    {
      m_strActualCustomerID = actualID;
      m_strActualCustomerName = actualName;
    }

    public override int Activate(Panel panel, DB.Database dataBase)
    {
      m_database = dataBase;
      // Selection from a previous activation is dropped before the new controls exist.
      m_arraySelectedCustomers.Clear();
      panel.SuspendLayout();
      m_modulPanel = panel;
      OnModulHeader(Base.Localize.GetText(m_rm, m_programType == ProgramType.PocketSmart ? "SearchCustomerSS" : "SearchCustomer"));

      // Buttons
      m_buttonDisplay = new TButtonX(m_rm, m_programType == ProgramType.PocketSmart ? "ShowPlant" : "ShowCustomer");
      m_buttonDisplay.Click += new EventHandler(OnDisplay);
      // Display, Change, Delete and Export start disabled; only New is usable without a selection.
      m_buttonDisplay.Enabled = false;
      m_modulPanel.Controls.Add(m_buttonDisplay);

      m_buttonChange = new TButtonX(m_rm, m_programType == ProgramType.PocketSmart ? "ChangePlant" : "ChangeCustomer");
      m_buttonChange.Click += new EventHandler(OnChange);
      m_buttonChange.Enabled = false;
      m_modulPanel.Controls.Add(m_buttonChange);

      m_buttonNew = new TButtonX(m_rm, m_programType == ProgramType.PocketSmart ? "NewPlant" : "NewCustomer");
      m_buttonNew.Click += new EventHandler(OnNew);
      m_modulPanel.Controls.Add(m_buttonNew);

      m_buttonDelete = new TButtonX(m_rm, m_programType == ProgramType.PocketSmart ? "DeletePlant" : "DeleteCustomer");
      m_buttonDelete.Click += new EventHandler(OnDelete);
      m_buttonDelete.Enabled = false;
      m_modulPanel.Controls.Add(m_buttonDelete);

      m_buttonExport = new TButtonX(m_rm, m_programType == ProgramType.PocketSmart ? "ExportPlant" : "ExportCustomer");
      m_buttonExport.Click += new EventHandler(OnExport);
      m_buttonExport.Enabled = false;
      m_modulPanel.Controls.Add(m_buttonExport);

      m_groupCustomer = new UltraGroupBox();
      m_groupCustomer.ViewStyle = GroupBoxViewStyle.Office2007;
      m_groupCustomer.Text = m_programType == ProgramType.PocketSmart ? Base.Localize.GetText(m_rm, "Tab.CustomerListSS.Text") : Base.Localize.GetText(m_rm, "Tab.CustomerList.Text");
      m_modulPanel.Controls.Add(m_groupCustomer);

      // The first resize places the buttons and sizes the group box before the grid is docked into
      // it; the second, after ActivateListView, lays out again with the grid in place.
      OnResize(this, EventArgs.Empty);
      m_modulPanel.Refresh();

      ActivateListView();
      OnResize(this, EventArgs.Empty);
      // Attached only now, because OnResize touches all buttons and the group box; Deactivate
      // detaches it.
      m_modulPanel.Resize += new EventHandler(OnResize);
      m_groupCustomer.Show();
      // ActivateListView has just selected the matching row with selection events suppressed, so
      // the list is seeded here by hand.
      m_arraySelectedCustomers.Clear();
      // The buttons depend only on a nonempty stored id, not on whether a matching row was found;
      // Export stays disabled until the user changes the selection.
      if (m_strActualCustomerID.Length > 0)
      {
        m_arraySelectedCustomers.Add(m_strActualCustomerID);
        m_buttonDelete.Enabled = true;
        m_buttonDisplay.Enabled = true;
        m_buttonChange.Enabled = true;
      }
      else
      {
        m_buttonDelete.Enabled = false;
        m_buttonDisplay.Enabled = false;
        m_buttonChange.Enabled = false;
      }

      // Focus goes to the grid so Enter reaches OnKey at once.
      m_ultraGridList.Focus();
      return 0;
    }

    /// <summary>
    /// Writes the selected customers to a single worksheet: row 0 holds the column captions in
    /// bold, and each later row holds one customer.
    /// </summary>
    private void OnExport(object sender, EventArgs e)
    {
      ExcelExporter exporter = new ExcelExporter();
      // Any result other than OK from the exporter's Init ends the export with nothing written.
      if (exporter.Init() != DialogResult.OK)
        return;
      Workbook book = exporter.CreateWorkbook();
      book.Worksheets.Add("obbera");
      // The data source is the DataSet built by FillList; table 0 is its customer table.
      DataSet dataSetSource = (DataSet)m_ultraGridList.DataSource;
      // Row indices follow DataTable order, not the sort order shown in the grid.
      List<int> visibleRow = GetVisibleRowsFromDataSet(dataSetSource);
      int column = 0;
      for (int j = 0; j < dataSetSource.Tables[0].Columns.Count; j++)
      {
        string columnName = dataSetSource.Tables[0].Columns[j].ColumnName;
        int maxLength = columnName.Length;
        // Only columns visible in the grid layout are exported, so the hidden id column and any
        // columns the user hid are skipped; the sheet column index advances only for exported
        // columns.
        bool visible = m_ultraGridList.DisplayLayout.Bands[0].Columns[columnName].IsVisibleInLayout;
        if (visible)
        {
          int row = 0;
          book.Worksheets[0].Rows[0].Cells[column].Value = columnName;
          book.Worksheets[0].Rows[row].Cells[column].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
          foreach (int actualRow in visibleRow)
          {
            row++;
            // Each value is written as text through ToString.
            string value = dataSetSource.Tables[0].Rows[actualRow][columnName].ToString();
            book.Worksheets[0].Rows[row].Cells[column].Value = value;
            maxLength = Math.Max(maxLength, value.Length);
          }
          // Width scales with the longest text in the column, caption included; a longest value of
          // 12 characters gives 12 * 330 = 3960.
          book.Worksheets[0].Columns[column].Width = maxLength * 330;
          column++;
        }
      }
      exporter.SaveWorkbook();
    }

    /// <summary>
    /// Returns indices of rows in table 0 whose id, as a string, is in m_arraySelectedCustomers; an
    /// empty selection returns an empty list, and the export then holds only the header row.
    /// </summary>
    private List<int> GetVisibleRowsFromDataSet(DataSet dataSetSource)
    {
      List<int> rows = new List<int>();
      for (int i = 0; i < dataSetSource.Tables[0].Rows.Count; i++)
      {
        // ArrayList.Contains compares with Equals, so ids match by string value; each row costs a
        // linear scan of the selection.
        if (m_arraySelectedCustomers.Contains(dataSetSource.Tables[0].Rows[i][m_strCustomerID].ToString()))
          rows.Add(i);
      }
      return rows;
    }

    public override bool Deactivate()
    {
      // A new delegate for the same instance method compares equal to the one added in Activate,
      // so this removes it.
      m_modulPanel.Resize -= new EventHandler(OnResize);

      Config config = new Config(m_database);
      // save layout
      if (m_ultraGridList != null)
      {
        string xmlFileName = Path.GetTempPath() + Path.DirectorySeparatorChar + "UltraGridLayout.xml";
        m_ultraGridList.DisplayLayout.SaveAsXml(xmlFileName, PropertyCategories.All);
        using (StreamReader sr = new StreamReader(xmlFileName))
        {
          string xmlContent = sr.ReadToEnd();
          config.setValueLong("SearchCustomer.UltraGrid", xmlContent);
        }
        // The temp file is removed once its text is in the config; the same name is reused on
        // load.
        File.Delete(xmlFileName);
        m_ultraGridList.Dispose();
      }
      m_groupCustomer.Dispose();
      // Clearing the panel also removes the buttons; the nulls make a later FillList return at
      // once.
      m_modulPanel.Controls.Clear();
      m_groupCustomer = null;
      m_ultraGridList = null;
      return true;
    }

    private void OnDisplay(object sender, EventArgs e)
    {
      // Nothing happens until an actual customer id is stored.
      if (m_strActualCustomerID.Length > 0)
        OnLinkModul(ModulIndex.ShowCustomer);
    }

    private void OnChange(object sender, EventArgs e)
    {
      OnLinkModul(ModulIndex.ChangeCustomer);
    }

    private void OnDelete(object sender, EventArgs e)
    {
      // An empty selection ends the method without a prompt.
      if (m_arraySelectedCustomers.Count == 0)
        return;
      // Several customers get a general confirmation; a single one gets a question that includes
      // the stored customer name. Each message number is chosen by program type.
      if (m_arraySelectedCustomers.Count > 1)
      {
        if (!Error.showQuestion(m_rm, m_programType == ProgramType.PocketSmart ? 10008 : 10007))
          return;
      }
      else
      {
        if (!Error.showQuestionText(m_rm, m_programType == ProgramType.PocketSmart ? 10006 : 10010, m_strActualCustomerName))
          return;
      }

      DB.Customer customer = new DB.Customer(m_database);
      // Each selected id is deleted in turn through one DB.Customer instance.
      for (int i = 0; i < m_arraySelectedCustomers.Count; i++)
      {
        string customerid = (string)m_arraySelectedCustomers[i];
        customer.Delete(customerid);
      }
      // The host is told that no customer is current any more, and the grid is then reloaded from
      // the database.
      OnCustomerChanged(string.Empty, string.Empty);
      FillList();
    }

    private void OnNew(object sender, EventArgs e)
    {
      OnLinkModul(ModulIndex.NewCustomer);
    }

    /// <summary>
    /// Places the five buttons left to right along the bottom, 10 px from the left and bottom edges
    /// with 15 px gaps, and fills the space above them with the group box.
    /// </summary>
    private void OnResize(object sender, EventArgs e)
    {
      m_buttonDisplay.Left = 10;
      m_buttonDisplay.Top = m_modulPanel.Height - m_buttonDisplay.Height - 10;

      m_buttonChange.Left = m_buttonDisplay.Right + 15;
      m_buttonChange.Top = m_buttonDisplay.Top;

      m_buttonNew.Left = m_buttonChange.Right + 15;
      m_buttonNew.Top = m_buttonDisplay.Top;

      m_buttonDelete.Left = m_buttonNew.Right + 15;
      m_buttonDelete.Top = m_buttonDisplay.Top;

      m_buttonExport.Left = m_buttonDelete.Right + 15;
      m_buttonExport.Top = m_buttonDisplay.Top;

      m_groupCustomer.Left = 10;
      m_groupCustomer.Top = 10;
      m_groupCustomer.Width = m_modulPanel.Width - 24;
      // The box ends 10 px above the buttons; with a panel height of 500 and a button height of
      // 30, the buttons sit at 460 and the box is 460 - 10 - 10 = 440 high.
      m_groupCustomer.Height = m_buttonDisplay.Top - m_groupCustomer.Top - 10;
    }

    /// <summary>
    /// Creates the grid, binds the customer data, restores the saved layout, then forces the
    /// settings that must win over any stored layout, and selects the actual customer.
    /// </summary>
    private void ActivateListView()
    {
      m_ultraGridList = new UltraGrid();
      m_ultraGridList.Dock = DockStyle.Fill;
      m_ultraGridList.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
      m_ultraGridList.DisplayLayout.BorderStyle = UIElementBorderStyle.Rounded1;
      m_ultraGridList.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
      m_ultraGridList.DisplayLayout.MaxColScrollRegions = 1;
      m_ultraGridList.DisplayLayout.MaxRowScrollRegions = 1;
      m_ultraGridList.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
      // The filter row re-filters on every typed change and takes plain text operands with the
      // operator chooser hidden.
      m_ultraGridList.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
      m_ultraGridList.DisplayLayout.Override.FilterEvaluationTrigger = FilterEvaluationTrigger.OnCellValueChange;
      m_ultraGridList.DisplayLayout.Override.SpecialRowSeparator = SpecialRowSeparator.HeaderSummaries;
      m_ultraGridList.DisplayLayout.Override.FilterOperatorLocation = FilterOperatorLocation.Hidden;
      m_ultraGridList.DisplayLayout.Override.FilterOperandStyle = FilterOperandStyle.Text;
      m_ultraGridList.DisplayLayout.Override.FilterClearButtonLocation = FilterClearButtonLocation.Row;
      m_ultraGridList.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
      m_ultraGridList.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;
      Infragistics.Win.Appearance appearance_2 = new Infragistics.Win.Appearance();
      appearance_2.BorderColor = Color.Silver;
      appearance_2.TextTrimming = TextTrimming.EllipsisCharacter;
      // A click on any cell selects the whole row, and header clicks allow sorting by several
      // columns.
      m_ultraGridList.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
      m_ultraGridList.DisplayLayout.Override.CellPadding = 0;
      Infragistics.Win.Appearance appearance_1 = new Infragistics.Win.Appearance();
      appearance_1.BackColor = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
      appearance_1.BackColor2 = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
      appearance_1.BackGradientAlignment = GradientAlignment.Element;
      appearance_1.BackGradientStyle = GradientStyle.VerticalBump;
      appearance_1.ForeColor = System.Drawing.Color.Black;
      appearance_1.TextHAlign = HAlign.Left;
      appearance_1.ThemedElementAlpha = Alpha.Opaque;
      m_ultraGridList.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortMulti;
      Infragistics.Win.Appearance appearance_3 = new Infragistics.Win.Appearance();
      appearance_3.BackColor = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
      appearance_3.BackColor2 = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
      appearance_3.BackGradientAlignment = GradientAlignment.Element;
      appearance_3.BackGradientStyle = GradientStyle.Vertical;
      appearance_3.ForeColor = System.Drawing.Color.Black;
      appearance_3.TextHAlign = HAlign.Left;
      appearance_3.ThemedElementAlpha = Alpha.Opaque;
      m_ultraGridList.DisplayLayout.Override.RowSelectorHeaderStyle = RowSelectorHeaderStyle.SeparateElement;
      m_ultraGridList.DisplayLayout.Override.RowSelectors = DefaultableBoolean.True;
      m_ultraGridList.DisplayLayout.Override.AllowColMoving = AllowColMoving.WithinGroup;
      // Events
      m_ultraGridList.BeforeRowsDeleted += new BeforeRowsDeletedEventHandler(OnBeforeRowsDeleted);
      m_ultraGridList.KeyUp += new KeyEventHandler(OnKey);

      m_ultraGridList.DisplayLayout.Override.RowSelectorHeaderAppearance = appearance_3;
      m_ultraGridList.DisplayLayout.Override.RowSelectorAppearance = appearance_3;
      m_ultraGridList.DisplayLayout.Override.FilterClearButtonAppearance = appearance_3;
      m_ultraGridList.DisplayLayout.Override.HeaderAppearance = appearance_1;
      m_ultraGridList.DisplayLayout.Override.CellAppearance = appearance_2;
      m_ultraGridList.DisplayLayout.Appearance.BackColor = Color.Transparent;
      m_ultraGridList.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
      m_groupCustomer.Controls.Add(m_ultraGridList);
      m_modulPanel.Refresh();

      // Must be set before FillList and before any column lookup, because the mapping turns
      // database names into these captions.
      m_strCustomerID = Base.Localize.GetText(m_rm, m_programType == ProgramType.PocketSmart ? "Column.CustomerIDSS.Text" : "Column.CustomerID.Text");
      string strCustomerIDShown = Base.Localize.GetText(m_rm, m_programType == ProgramType.PocketSmart ? "Column.CustomerIDSSShown.Text" : "Column.CustomerIDShown.Text");
      FillList();
      // Sort indicators are set after FillList, because the band's columns exist only once the
      // DataSet is bound.
      if (m_programType == ProgramType.PocketSmart)
        m_ultraGridList.DisplayLayout.Bands[0].Columns[Base.Localize.GetText(m_rm, "Column.CustomerIDSSShown.Text")].SortIndicator = SortIndicator.Ascending;
      else
        m_ultraGridList.DisplayLayout.Bands[0].Columns[Base.Localize.GetText(m_rm, "Column.LastName.Text")].SortIndicator = SortIndicator.Ascending;
      m_ultraGridList.DoubleClick += new EventHandler(OnDoubleClickedList);
      // Selection handlers are attached after binding; m_bEnableSelection still guards the
      // selection made by code below.
      m_ultraGridList.AfterSelectChange += new AfterSelectChangeEventHandler(OnSelectChangedList);
      m_ultraGridList.BeforeCellUpdate += new BeforeCellUpdateEventHandler(OnBeforeCellUpdate);
      m_ultraGridList.BeforeColumnChooserDisplayed += new BeforeColumnChooserDisplayedEventHandler(OnBeforeColumnChooserDisplayed);
      // Layout einlesen
      Config config = new Config(m_database);
      // Any failure while restoring the layout is ignored and the grid keeps the settings made
      // above; an empty stored value skips the restore.
      try
      {
        string xmlContent = config.getValueLong("SearchCustomer.UltraGrid", string.Empty);
        if (xmlContent.Length > 0)
        {
          string xmlFileName = Path.GetTempPath() + Path.DirectorySeparatorChar + "UltraGridLayout.xml";
          using (StreamWriter sw = new StreamWriter(xmlFileName))
          {
            sw.Write(xmlContent);
          }
          m_ultraGridList.DisplayLayout.LoadFromXml(xmlFileName);
          File.Delete(xmlFileName);
        }
      }
      catch { }
      // Caption, hidden columns, comparer, appearances and filters are set again after loading, so
      // a stored layout cannot override them.
      m_ultraGridList.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
      if (m_programType == ProgramType.PocketSmart)
      {
        m_ultraGridList.DisplayLayout.Bands[0].Columns[Base.Localize.GetText(m_rm, "Column.LastName.Text")].Hidden = true;
        // The id column is always hidden; PocketSmart also hides last and first name, leaving the
        // shown id column to identify rows.
        m_ultraGridList.DisplayLayout.Bands[0].Columns[m_strCustomerID].Hidden = true;
        m_ultraGridList.DisplayLayout.Bands[0].Columns[Base.Localize.GetText(m_rm, "Column.FirstName.Text")].Hidden = true;
      }
      else
        m_ultraGridList.DisplayLayout.Bands[0].Columns[m_strCustomerID].Hidden = true;
      // When the config reports numeric customer ids, the id column gets a SortComparerInteger as
      // its comparer.
      if (config.IsCustomerIDNumeric)
        m_ultraGridList.DisplayLayout.Bands[0].Columns[m_strCustomerID].SortComparer = new SortComparerInteger();

      m_ultraGridList.DisplayLayout.Override.RowSelectorHeaderAppearance = appearance_3;
      m_ultraGridList.DisplayLayout.Override.RowSelectorAppearance = appearance_3;
      m_ultraGridList.DisplayLayout.Override.FilterClearButtonAppearance = appearance_3;
      m_ultraGridList.DisplayLayout.Override.HeaderAppearance = appearance_1;
      m_ultraGridList.DisplayLayout.Override.CellAppearance = appearance_2;
      m_ultraGridList.DisplayLayout.Override.CellMultiLine = DefaultableBoolean.True;
      m_ultraGridList.DisplayLayout.Override.RowSizing = RowSizing.AutoFixed;
      m_ultraGridList.DisplayLayout.Appearance.BackColor = Color.Transparent;
      m_ultraGridList.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
      // Filter
      m_ultraGridList.DisplayLayout.Bands[0].ColumnFilters.ClearAllFilters();
      if (m_programType == ProgramType.SmartTouch)
        m_ultraGridList.DisplayLayout.Bands[0].ColumnFilters[Base.Localize.GetText(m_rm, "Column.LastName.Text")].FilterConditions.Add(FilterComparisionOperator.NotEquals, "NONAME");

      m_bEnableSelection = false;
      if (m_strActualCustomerID.Length > 0)
      {
        for (int i = 0; i < m_ultraGridList.Rows.Count; i++)
        {
          UltraGridRow row = (UltraGridRow)m_ultraGridList.Rows[i];
          // The first row whose id equals the stored id, compared as strings, is selected,
          // activated and scrolled into view; later rows are not checked.
          if ((string)row.Cells[m_strCustomerID].OriginalValue == m_strActualCustomerID)
          {
            row.Selected = true;
            row.Activated = true;
            m_ultraGridList.ActiveRowScrollRegion.ScrollRowIntoView(row);
            break;
          }
        }
      }
      m_bEnableSelection = true;
    }

    private void OnBeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
    {
      OnDelete(this, EventArgs.Empty);
      e.Cancel = true;
    }

    private void OnDoubleClickedList(object sender, System.EventArgs e)
    {
      // Only a double click with exactly one row selected opens the customer view.
      SelectedRowsCollection selectedRow = m_ultraGridList.Selected.Rows;
      if (selectedRow.Count == 1)
        OnLinkModul(ModulIndex.ShowCustomer);
    }

    private void OnSelectChangedList(object sender, AfterSelectChangeEventArgs e)
    {
      if (!m_bEnableSelection)
        return;
      string strCustomerID = Base.Localize.GetText(m_rm, m_programType == ProgramType.PocketSmart ? "Column.CustomerIDSS.Text" : "Column.CustomerID.Text");
      SelectedRowsCollection selectedRows = m_ultraGridList.Selected.Rows;
      int count = selectedRows.Count;
      // The list is rebuilt from the grid each time, so it always matches the current selection.
      m_arraySelectedCustomers.Clear();
      for (int i = 0; i < count; i++)
      {
        UltraGridRow ugRow = m_ultraGridList.Selected.Rows[i];
        m_arraySelectedCustomers.Add(ugRow.Cells[strCustomerID].OriginalValue as string);
      }
      // Neuer Kunde
      if (count == 1)
      {
        string strLastName = Base.Localize.GetText(m_rm, "Column.LastName.Text");
        string strCustomerId = selectedRows[0].Cells[strCustomerID].OriginalValue as string;
        string strLastNameValue = selectedRows[0].Cells[strLastName].OriginalValue as string;
        OnCustomerChanged(strCustomerId, strLastNameValue);
        OnSystemChanged(string.Empty);
        OnMeasurementChanged(string.Empty);
      }
      else
      {
        OnCustomerChanged(string.Empty, string.Empty);
        OnSystemChanged(string.Empty);
        OnMeasurementChanged(string.Empty);
      }
      // Buttons
      m_buttonDisplay.Enabled = (count == 1);
      m_buttonChange.Enabled = (count == 1);
      m_buttonDelete.Enabled = (count >= 1);
      m_buttonExport.Enabled = (count >= 1);
    }

    private void OnBeforeCellUpdate(object sender, BeforeCellUpdateEventArgs e)
    {
      // Only filter row cells accept edits, so customer data cannot be changed in this grid.
      if (!e.Cell.IsFilterRowCell)
        e.Cancel = true;
    }

    private void OnBeforeColumnChooserDisplayed(object sender, BeforeColumnChooserDisplayedEventArgs e)
    {
      // The toolbars manager docked in the chooser dialog gives it an Office 2007 themed frame;
      // the dialog is 300 by 500 and disposed on close.
      UltraToolbarsManager ultraToolbarsManager = new UltraToolbarsManager();
      ultraToolbarsManager.Office2007UICompatibility = true;
      ultraToolbarsManager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.Office2007WithScreenThemedFrame;
      ultraToolbarsManager.DockWithinContainer = e.Dialog;
      e.Dialog.Size = new Size(300, 500);
      e.Dialog.DisposeOnClose = DefaultableBoolean.True;
      e.Dialog.ColumnChooserControl.MultipleBandSupport = MultipleBandSupport.MultipleBands;
      e.Dialog.ColumnChooserControl.Style = ColumnChooserStyle.TreeView;
      e.Dialog.ColumnChooserControl.ColumnDisplayOrder = ColumnDisplayOrder.Alphabetical;
      e.Dialog.ColumnChooserControl.SyncLookWithSourceGrid = true;
    }

    private void FillList()
    {
      // Returns early once Deactivate has cleared the grid, for example when OnDelete runs
      // afterwards.
      if (m_ultraGridList == null)
        return;

      string strCustomerID = Base.Localize.GetText(m_rm, m_programType == ProgramType.PocketSmart ? "Column.CustomerIDSS.Text" : "Column.CustomerID.Text");
      string strCustomerIDShown = Base.Localize.GetText(m_rm, m_programType == ProgramType.PocketSmart ? "Column.CustomerIDSSShown.Text" : "Column.CustomerIDShown.Text");

      // ListView aufbauen
      string strTableName = "VieleKunden";
      string strColumns = "CustomerID, CustomerIDShown, Title, FirstName, LastName, AddName, Street,";
      // ZIP code and city come in the order that Address.IsZIPBeforeCity reports, so the grid
      // columns follow it.
      if (Address.IsZIPBeforeCity())
        strColumns += "ZIPCode, City";
      else
        strColumns += "City, ZIPCode";
      strColumns += ", Phone, Fax, Email, Remark";
      // Füllen
      DataSet dataSet = new DataSet();
      DbDataAdapter adapter = m_database.CreateDbDataAdapter();
      string strSelectCommand = "SELECT " + strColumns + " FROM Customer";
      // Every selected database column is renamed to its localized caption; grid columns, hiding,
      // sorting and export all use these captions.
      m_mapping = new DataColumnMapping[]{new DataColumnMapping("CustomerID", strCustomerID),
        new DataColumnMapping("CustomerIDShown", strCustomerIDShown),
        new DataColumnMapping("Title", Base.Localize.GetText(m_rm, "Column.Title.Text")),
        new DataColumnMapping("FirstName", Base.Localize.GetText(m_rm, "Column.FirstName.Text")),
        new DataColumnMapping("LastName", Base.Localize.GetText(m_rm, "Column.LastName.Text")),
        new DataColumnMapping("AddName", Base.Localize.GetText(m_rm, "Column.AddName.Text")),
        new DataColumnMapping("Street", Base.Localize.GetText(m_rm, "Column.Street.Text")),
        new DataColumnMapping("ZIPCode", Base.Localize.GetText(m_rm, "Column.ZIPCode.Text")),
        new DataColumnMapping("City", Base.Localize.GetText(m_rm, "Column.City.Text")),
        new DataColumnMapping("Phone", Base.Localize.GetText(m_rm, "Column.Phone.Text")),
        new DataColumnMapping("Fax", Base.Localize.GetText(m_rm, "Column.Fax.Text")),
        new DataColumnMapping("Email", Base.Localize.GetText(m_rm, "Column.Email.Text")),
        new DataColumnMapping("Remark", Base.Localize.GetText(m_rm, "Column.Remark.Text"))
        };

      adapter.SelectCommand = m_database.CreateDbCommand(strSelectCommand);
      adapter.TableMappings.AddRange(new DataTableMapping[] {
      new DataTableMapping(strTableName, strTableName, m_mapping)});

      // Each call fills a new DataSet, and binding it to the grid replaces the previous rows.
      adapter.Fill(dataSet, strTableName);
      m_ultraGridList.DataSource = dataSet;
    }

    private void OnKey(object sender, KeyEventArgs e)
    {
      // Enter behaves like the Display button and is marked handled so the grid does not process
      // it further.
      if (e.KeyCode == Keys.Enter)
      {
        OnDisplay(sender, EventArgs.Empty);
        e.Handled = true;
      }
    }
  }
}
