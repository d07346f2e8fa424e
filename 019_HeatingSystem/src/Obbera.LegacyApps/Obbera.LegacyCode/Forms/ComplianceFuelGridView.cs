namespace Obbera.Modul.HeatingSystem
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Drawing;
  using System.Resources;

  using Infragistics.Win;
  using Infragistics.Win.UltraWinGrid;
  using NValidate.Framework;
  using SydaTia;
  using DalmeRex;
  using ElnoRex;

  /// <summary>
  /// Grid view for showing the fuels compliance testing
  /// </summary>
  internal class ComplianceFuelGridView : UltraGrid
  {
    /// <summary>
    /// The identifier column of the grid
    /// </summary>
    private const int IDENTIFIERCOLUMN = 1;

    /// <summary>
    /// Gets or sets the resource manager.
    /// </summary>
    /// <value>The resource manager.</value>
    public ResourceManager ResourceManager { get; set; }

    /// <summary>
    /// Gets or sets the fuels
    /// </summary>
    public ComplianceTestingFuelList Fuels { get; set; }

    /// <summary>
    /// The data table of the grid 
    /// </summary>
    public DataTable DataTable { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is initializing.
    /// </summary>
    public bool IsInitializing { get; set; }

    /// <summary>
    /// Name of the fuel, which is selected at the current time
    /// </summary>
    private string SelectedFuelName { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ComplianceFuelGridView"/> class.
    /// </summary>
    /// <param name="rm">The resource manager.</param>
    /// <param name="fuels">The fuels.</param>
    /// <param name="selectedFuelName">Name of the selected fuel.</param>
    public ComplianceFuelGridView(ResourceManager rm, ComplianceTestingFuelList fuels, string selectedFuelName)
    {
      // Both are used later without checks, for resource lookups and fuel enumeration.
      // selectedFuelName may be null; SelectFuelByName then deselects every row.
      Demand.That(rm, "ResourceManager").IsNotNull();
      Demand.That(fuels, "fuels").IsNotNull();

      this.ResourceManager = rm;
      this.Fuels = fuels;
      this.SelectedFuelName = selectedFuelName;
      // Selection is restored here as well as in Init, because grid rows exist only after the grid
      // has bound to DataSource. IsInitializing stays true while the handler runs.
      this.InitializeLayout += this.OnInitializeLayout;
      this.IsInitializing = false;
    }

    /// <summary>
    /// Inits the layout.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="InitializeLayoutEventArgs"/> instance containing the event data.</param>
    private void OnInitializeLayout(object sender, InitializeLayoutEventArgs e)
    {
      this.IsInitializing = true;

      // Only one row can be selected, and SelectedFuel reads only Selected.Rows[0].
      e.Layout.Override.SelectTypeRow = SelectType.Single;

      this.SelectFuelByName(this.SelectedFuelName);

      // Column 4 is the bool column from CreateDataTable. It holds true for user-defined fuels, so
      // false shows the EPA label and true shows the user-defined label.
      if (this.DisplayLayout.Bands[0].Columns.Count > 4)
      {
        // Clearing first keeps a repeated layout initialization down to one "VL1" list.
        this.DisplayLayout.ValueLists.Clear();
        ValueList epaList = this.DisplayLayout.ValueLists.Add("VL1");
        epaList.ValueListItems.Add(false, Localize.GetText(this.ResourceManager, "Label.EPA.Text"));
        epaList.ValueListItems.Add(true, Localize.GetText(this.ResourceManager, "Label.UserDefined.Text"));

        epaList.MaxDropDownItems = 0;
        this.DisplayLayout.Bands[0].Columns[4].ValueList = epaList;
        this.DisplayLayout.Bands[0].Columns[4].Style = ColumnStyle.Edit;
        this.DisplayLayout.Bands[0].Columns[4].Width = 100;
      }

      this.IsInitializing = false;
    }
     
    /// <summary>
    /// Gets the selected fuel.
    /// </summary>
    /// <value>The selected fuel.</value>
    public ComplianceTestingFuel SelectedFuel
    {
      get
      {
        ComplianceTestingFuel retVal = null;
        // Returns null when no row is selected or when no fuel matches the shown name.
        if (this.Selected.Rows.Count > 0)
        {
          string strFuelName = this.Selected.Rows[0].Cells[IDENTIFIERCOLUMN].Text;
          foreach (ComplianceTestingFuel fuel in this.Fuels)
          {
            // && binds tighter than ||. A fuel matches if it is an EPA fuel whose localized name
            // equals the cell, or if its raw name equals the cell.
            if (fuel.IsEpaNorm == true && this.ResourceManager.GetString(fuel.Name) == strFuelName
              || fuel.Name == strFuelName)
            {
              retVal = fuel;
              break;
            }
          }
        }

        return retVal;
      }
    }

    /// <summary>
    /// Changes the fuel.
    /// </summary>
    /// <param name="oldName">The old name.</param>
    /// <param name="changedFuel">The changed fuel.</param>
    public bool ChangeFuel(string oldName, ComplianceTestingFuel changedFuel)
    {
      bool retVal = false;
      // The row is found by its displayed text, but the fuel is found by raw name. For an EPA fuel
      // these differ, so that case returns false, possibly after the row was already rewritten.
      DataRow row = this.FindRowByIdentifier(oldName);

      if (row != null)
      {
        this.SetRowData(changedFuel, row);
        ComplianceTestingFuel fuelToChange = this.FindFuelByName(oldName);
        if (fuelToChange != null)
        {
          fuelToChange.CopyFrom(changedFuel);
          retVal = true;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Deletes the fuel.
    /// </summary>
    /// <param name="deleteFuel">The delete fuel.</param>
    public bool DeleteFuel(ComplianceTestingFuel deleteFuel)
    {
      // The list removal happens even if no row matches. True only when both the list entry and a
      // grid row were removed.
      bool retVal = this.Fuels.Remove(deleteFuel);
      bool rowRemoved = false;

      for (int i = 0; i < this.DataTable.Rows.Count; i++)
      {
        DataRow row = this.DataTable.Rows[i];
        // Column 1 holds the raw name, or the localized text for EPA fuels. Only the first
        // matching row is removed.
        if (row != null && (row[1].ToString() == deleteFuel.Name
          || (deleteFuel.IsEpaNorm && row[1].ToString() == this.ResourceManager.GetString(deleteFuel.Name))))
        {
          this.DataTable.Rows.Remove(row);
          rowRemoved = true;
          break;
        }
      }

      return retVal && rowRemoved;
    }

    /// <summary>
    /// Adds the fuel.
    /// </summary>
    /// <param name="fuel">The fuel.</param>
    /// <param name="addToFuelList">if set to <c>true</c> the fuel is added to fuel list.</param>
    /// <returns>true when the fuel was added successfully else false</returns>
    public bool AddFuel(ComplianceTestingFuel fuel, bool addToFuelList = true)
    {
      bool retVal = true;
      // A null or empty name is rejected. The duplicate check runs only when adding to the list,
      // because FillFuelList passes fuels that are already in it.
      if (string.IsNullOrEmpty(fuel.Name))
      {
        retVal = false;
      }

      if (addToFuelList && this.FindFuelByName(fuel.Name) != null)
      {
        retVal = false;
      }

      if (retVal)
      {
        if (addToFuelList)
        {
          this.Fuels.Add(fuel);
        }

        var row = this.DataTable.NewRow();
        this.SetRowData(fuel, row);
        this.DataTable.Rows.Add(row);
      }

      return retVal;
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public void Init()
    {
      // Order matters: CreateDataTable builds the table and binds it, FillFuelList adds the rows,
      // and only then can SelectFuelByName walk the grid rows.
      this.InitAppearance();
      this.CreateDataTable();
      this.FillFuelList();
      this.ActiveRow = null;
      this.IsInitializing = true;
      this.SelectFuelByName(this.SelectedFuelName);
      this.IsInitializing = false;
    }

    /// <summary>
    /// Selects the fuel by name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>true when the fuel by name is found else false</returns>
    public bool SelectFuelByName(string name)
    {
      bool retVal = false;
      // Every row whose column-1 text equals name is selected and all others are deselected. An
      // unmatched or null name clears the selection and returns false.
      foreach (UltraGridRow row in this.Rows)
      {
        if (row.Cells[IDENTIFIERCOLUMN].Text == name)
        {
          row.Selected = true;
          retVal = true;
        }
        else
        {
          row.Selected = false;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Finds the fuel by name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>The fuel with the given name</returns>
    public ComplianceTestingFuel FindFuelByName(string name)
    {
      ComplianceTestingFuel retVal = null;
      foreach (ComplianceTestingFuel fuel in this.Fuels)
      {
        // Exact, case-sensitive match on the raw name. The localized display name of an EPA fuel
        // does not match.
        if (fuel.Name == name)
        {
          retVal = fuel;
          break;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Fills the fuel list.
    /// </summary>
    private void FillFuelList()
    {
      foreach (ComplianceTestingFuel fuel in this.Fuels)
      {
        // false, because these fuels are already in Fuels; with true the duplicate check would
        // reject each one and add no row.
        this.AddFuel(fuel, false);
      }
    }

    /// <summary>
    /// Finds the row by identifier.
    /// </summary>
    /// <param name="oldName">The old name.</param>
    /// <returns>the row with the identifier else null</returns>
    private DataRow FindRowByIdentifier(string oldName)
    {
      DataRow retVal = null;
      foreach (DataRow row in this.DataTable.Rows)
      {
        if (row[IDENTIFIERCOLUMN].ToString() == oldName)
        {
          retVal = row;
          break;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Sets the row data.
    /// </summary>
    /// <param name="fuel">The fuel.</param>
    /// <param name="row">The row.</param>
    private void SetRowData(ComplianceTestingFuel fuel, DataRow row)
    {
      // Indices 0 to 4 must follow the column order in CreateDataTable. For FuelType.Gas the key
      // is "Compliance.FuelType.Gas.Text".
      row[0] = this.ResourceManager.GetString(string.Format("Compliance.FuelType.{0}.Text", fuel.FuelType));
      
      if (fuel.IsEpaNorm)
      {
        // EPA fuel names are resource keys and are shown localized. User-defined names are shown
        // as entered.
        row[1] = this.ResourceManager.GetString(fuel.Name);
      }
      else
      {
        row[1] = fuel.Name;
      }
      
      row[2] = fuel.FFactor;

      // For a gas fuel with HHV 1000 this yields "1000 Btu/lb". Fuel types not listed get no unit
      // suffix.
      string hhv = fuel.HHV.ToString();
      switch (fuel.FuelType)
      {
        case FuelType.Gas:
          hhv += " Btu/lb";
          break;
        case FuelType.Oil:
          hhv += " " + Unit.GetUnitName(Einheit.buSpezVolumen);
          break;
        case FuelType.Wood:
          hhv += " " + Unit.GetUnitName(Einheit.buSpezTraGas);
          break;
      }

      row[3] = hhv;

      row[4] = !fuel.IsEpaNorm;
    }

    /// <summary>
    /// Creates the data table.
    /// </summary>
    private void CreateDataTable()
    {
      this.DataTable = new DataTable("FuelList");
      // Captions are localized and must differ, since DataTable column names are unique. Other
      // code reaches the columns by index.
      this.DataTable.Columns.Add(this.ResourceManager.GetString("Column.Compliance.FuelType.Text"), typeof(string));
      this.DataTable.Columns.Add(this.ResourceManager.GetString("Column.Compliance.FuelName.Text"), typeof(string));
      // F-factor is typed float so it sorts numerically. HHV is a string because the unit is
      // appended to it.
      this.DataTable.Columns.Add(this.ResourceManager.GetString("Column.Compliance.FuelFFactor.Text"), typeof(float));
      this.DataTable.Columns.Add(this.ResourceManager.GetString("Column.Compliance.FuelHhv.Text"), typeof(string));
      this.DataTable.Columns.Add(this.ResourceManager.GetString("Column.Compliance.FuelIsEPA.Text"), typeof(bool));
      this.DataSource = this.DataTable;
    }

    /// <summary>
    /// Initializes the appearance.
    /// </summary>
    private void InitAppearance()
    {
      this.DisplayLayout.Appearance.BackColor = Color.Transparent;
      this.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
      this.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
      this.DisplayLayout.BorderStyle = UIElementBorderStyle.Rounded1;
      this.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
      this.DisplayLayout.MaxColScrollRegions = 1;
      this.DisplayLayout.MaxRowScrollRegions = 1;
      this.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
      this.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
      this.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;
      Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
      appearance2.BorderColor = Color.Silver;
      appearance2.TextTrimming = TextTrimming.EllipsisCharacter;
      this.DisplayLayout.Override.CellAppearance = appearance2;
      // Clicking any cell selects the whole row, which SelectedFuel reads.
      this.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
      this.DisplayLayout.Override.CellPadding = 0;
      Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
      appearance.BackColor = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
      appearance.BackColor2 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
      appearance.BackGradientAlignment = GradientAlignment.Element;
      appearance.BackGradientStyle = GradientStyle.GlassTop50;
      appearance.ForeColor = Color.Black;
      appearance.TextHAlign = HAlign.Left;
      appearance.ThemedElementAlpha = Alpha.Opaque;
      this.DisplayLayout.Override.HeaderAppearance = appearance;
      // Sorting reorders the rows. Lookups go by name, never by row position.
      this.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortSingle;
    }
  }
}
