/*
 * Shows calibration gases in a read-only, single-selection Infragistics grid that is backed by a
 * DataTable it builds itself. It keeps that table and the shared CalibrationGasList in step when
 * gases are added, changed or deleted. Rows are matched to gases by the name in column 0, so names
 * act as keys throughout. Init must run before AddGas, ChangeGas or DeleteGas, because it creates
 * the DataTable they write to; it binds the table and then fills it from the list. After every add
 * or change, all rows are recolored by how close each gas is to its expiry date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Resources;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using NValidate.Framework;
using DalmeRex;
using Instrument = ElnoRex;

namespace Obbera.Modul.Compliance.TabPages
{
	using Instrument = ElnoRex;
    public class CalibrationGasGridView : UltraGrid
    {
        /// <summary>
        /// Index of the name column; CreateDataTable adds the name first and SetRowData writes it
        /// first, so every lookup by name reads this column.
        /// </summary>
        private const int IDENTIFIERCOLUMN = 0;

        public ResourceManager ResourceManager { get; set; }
        public CalibrationGasList Gases { get; set; }
        public DataTable DataTable { get; set; }
        public bool IsInitializing { get; set; }
        /// <summary>
        /// Name selected by the layout handler; a name with no matching row leaves nothing
        /// selected.
        /// </summary>
        private string SelectedGasName { get; set; }

        public CalibrationGasGridView(ResourceManager rm, CalibrationGasList gases, string selectedGasName)
        {
            Demand.That(rm, "ResourceManager").IsNotNull();
            Demand.That(gases, "gases").IsNotNull();

            ResourceManager = rm;
            Gases = gases;
            SelectedGasName = selectedGasName;
            // The layout handler is where the single-row selection mode, expiry colors and initial
            // selection are applied.
            this.InitializeLayout += CalibrationGasGridView_InitializeLayout;
            IsInitializing = false;
        }
       
        /// <summary>
        /// Sets each row's text color from the days until its gas expires: red if expired or
        /// expiring today, violet for 1 to 4 days, black otherwise. Rows whose name has no gas in
        /// the list are left unchanged.
        /// </summary>
        private void ColorExpiredGases()
        {
            DateTime today = DateTime.Today;

            for (int idx = 0; idx < Rows.Count; idx++)
            {
                // The gas is looked up by the row's displayed name rather than by index, so
                // coloring still matches after header-click sorting reorders rows.
                CalibrationGas gas = FindGasByName(this.Rows[idx].Cells[IDENTIFIERCOLUMN].Text);
                if (gas == null)
                {
                    continue;
                }

                Color textColor = Color.Black;

                // TimeSpan.Days truncates toward zero: expiry in three days gives 3 (violet),
                // today gives 0 (red), yesterday gives -1 (red). An expiry 2 days and 6 hours away
                // counts as 2.
                int daysLeft = gas.ExpiryDate.Subtract(today).Days;

                if (daysLeft <= 0)
                {
                    textColor = Color.Red;
                }
                else if (daysLeft < 5)
                {
                    textColor = Color.Violet;
                }

                this.Rows[idx].Appearance.ForeColor = textColor;
                if (textColor != Color.Black)
                {
                    this.Rows[idx].Appearance.FontData.Bold = DefaultableBoolean.True;
                }
            }
        }

        /// <summary>
        /// Adds a grid row and, when addToGasList is true, also adds the gas to Gases. It fails and
        /// adds nothing if the name is empty, or if a gas with the same name is already listed when
        /// adding to the list. FillGasList passes false because its gases are already listed and
        /// would otherwise fail the duplicate check.
        /// </summary>
        public bool AddGas(CalibrationGas gas, bool addToGasList = true)
        {
            bool success = true;
            if (String.IsNullOrEmpty(gas.Name))
            {
                success = false;
            }

            if (addToGasList && FindGasByName(gas.Name) != null)
            {
                success = false;
            }

            if (success)
            {
                if (addToGasList)
                {
                    // The list is updated before the row so the recoloring below can find the new
                    // gas by name.
                    Gases.Add(gas);
                }
                
                DataRow newRow = this.DataTable.NewRow();
                SetRowData(gas, newRow);
                DataTable.Rows.Add(newRow);
                this.ColorExpiredGases();
            }

            return success;
        }

        /// <summary>
        /// Finds the row by the old name and overwrites its cells, then copies changedGas into the
        /// listed gas with the old name, so renames work. It returns true only if both were found;
        /// if only the row exists, the row is still updated and false is returned.
        /// </summary>
        public bool ChangeGas(String oldName, CalibrationGas changedGas)
        {
            bool success = false;
            DataRow gasRow = FindRowByIdentifier(oldName);
            if (gasRow != null)
            {
                SetRowData(changedGas, gasRow);
                CalibrationGas gasToChange = FindGasByName(oldName);
                if (gasToChange != null)
                {
                    gasToChange.CopyFrom(changedGas);
                    success = true;
                }
                this.ColorExpiredGases();
            }
            return success;
        }

        /// <summary>
        /// Removes the gas from Gases and the first table row carrying its name. The result is that
        /// of the list removal alone; a matching row is removed even if the gas was not listed.
        /// </summary>
        public bool DeleteGas(CalibrationGas deleteGas)
        {
            bool success = Gases.Remove(deleteGas);

            for (int idx = 0; idx < this.DataTable.Rows.Count; idx++)
            {
                DataRow row = this.DataTable.Rows[idx];
                if (row != null && row[IDENTIFIERCOLUMN].ToString() == deleteGas.Name)
                {
                    this.DataTable.Rows.Remove(row);

                    success = success && true;
                    break;
                }
            }
            return success;
        }

        /// <summary>
        /// Gas for the first selected row, found by name in Gases; null when nothing is selected or
        /// the name is not listed.
        /// </summary>
        public CalibrationGas SelectedGas
        {
            get
            {
                CalibrationGas gas = null;
                if (this.Selected.Rows.Count > 0)
                {
                    String name = this.Selected.Rows[0].Cells[IDENTIFIERCOLUMN].Text;

                    foreach (CalibrationGas cGas in Gases)
                    {
                        if (cGas.Name == name)
                        {
                            gas = cGas;
                            break;
                        }
                    }
                }
                return gas;
            }
        }

        /// <summary>
        /// CreateDataTable must set DataTable before FillGasList adds rows to it; clearing
        /// ActiveRow leaves no row active afterwards.
        /// </summary>
        public void Init() 
        {
            InitAppearance();
            CreateDataTable();
            FillGasList();
            ActiveRow = null;
        }

        /// <summary>
        /// Linear search returning the first gas whose name equals the argument exactly
        /// (case-sensitive), or null.
        /// </summary>
        public CalibrationGas FindGasByName(String name) 
        {
            CalibrationGas gas = null;
            foreach (CalibrationGas cGas in Gases)
            {
                if (cGas.Name == name)
                {
                    gas = cGas;
                    break;
                }
            }
            return gas;
        }

        /// <summary>
        /// Selects every row whose displayed name equals the argument and deselects all the others.
        /// It returns true when at least one row matched.
        /// </summary>
        public bool SelectGasByName(string name)
        {
            var onlyOneGasSelected = false;

            foreach (UltraGridRow row in Rows)
            {
                if (row.Cells[IDENTIFIERCOLUMN].Text == name)
                {
                    row.Selected = true;
                    onlyOneGasSelected = true;
                }
                else
                {
                    row.Selected = false;
                }
            }

            return onlyOneGasSelected;
        }

        private void CalibrationGasGridView_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // IsInitializing is true only while this handler applies colors and the initial
            // selection.
            IsInitializing = true;
            e.Layout.Override.SelectTypeRow = SelectType.Single;
            ColorExpiredGases();
            SelectGasByName(SelectedGasName);
            IsInitializing = false;
        }

        /// <summary>
        /// Searches the DataTable rather than the grid rows, returning the first row whose name
        /// cell matches, or null.
        /// </summary>
        private DataRow FindRowByIdentifier(String oldName)
        {
            DataRow rowFound = null;

            foreach (var currentRow in DataTable.Rows)
            {
                var row = (DataRow)currentRow;

                if (row[IDENTIFIERCOLUMN].ToString() == oldName)
                {
                    rowFound = row;
                    break;
                }
            }

            return rowFound;
        }

        /// <summary>
        /// Builds eight typed columns: name, manufacturer, cylinder ID, expiry date, then O2, CO,
        /// NO and NO2 values, and binds the table to the grid. Headers are localized texts, with
        /// the unit appended to the gas columns, as in "&lt;O2 label&gt; (&lt;unit&gt;)". The order
        /// must match SetRowData and IDENTIFIERCOLUMN.
        /// </summary>
        private void CreateDataTable() 
        {
            DataTable = new DataTable("GasList");
            DataTable.Columns.Add(ResourceManager.GetString("Column.FieldName.Text"), typeof(String));
            DataTable.Columns.Add(ResourceManager.GetString("Label.Manufacturer.Text"), typeof(String));
            DataTable.Columns.Add(ResourceManager.GetString("Label.ZylinderID.Text"), typeof(String));
            DataTable.Columns.Add(ResourceManager.GetString("Label.ExpiryDate.Text"), typeof(DateTime));
            DataTable.Columns.Add(String.Format("{0} ({1})", ResourceManager.GetString("Label.O2.Text"), Instrument.Unit.GetUnitName(Instrument.Einheit.Vol_Percent)), typeof(float));
            DataTable.Columns.Add(String.Format("{0} ({1})", ResourceManager.GetString("Label.CO.Text"), Instrument.Unit.GetUnitName(Instrument.Einheit.ppm_v)), typeof(float));
            DataTable.Columns.Add(String.Format("{0} ({1})", ResourceManager.GetString("Label.NO.Text"), Instrument.Unit.GetUnitName(Instrument.Einheit.ppm_v)), typeof(float));
            DataTable.Columns.Add(String.Format("{0} ({1})", ResourceManager.GetString("Label.NO2.Text"), Instrument.Unit.GetUnitName(Instrument.Einheit.ppm_v)), typeof(float));
            this.DataSource = DataTable;
        }

        /// <summary>
        /// Adds a row for each listed gas without adding it to the list again; AddGas skips gases
        /// with empty names.
        /// </summary>
        private void FillGasList()
        {
            foreach (var cGas in Gases)
            {
                AddGas(cGas, false);
            }
        }

        /// <summary>
        /// Writes the fields by position 0 through 7 in CreateDataTable's column order; reordering
        /// either one puts values in the wrong typed columns.
        /// </summary>
        private void SetRowData(CalibrationGas gas, DataRow row)
        {
            int idx = 0;
            row[idx++] = gas.Name;
            row[idx++] = gas.Manufacturer;
            row[idx++] = gas.CylinderID;
            row[idx++] = gas.ExpiryDate;
            row[idx++] = gas.O2;
            row[idx++] = gas.CO;
            row[idx++] = gas.NO;
            row[idx++] = gas.NO2;
        }

        /// <summary>
        /// AllowUpdate is off, so cells cannot be edited; clicking a cell selects the whole row,
        /// and clicking a header sorts by that column.
        /// </summary>
        private void InitAppearance()
        {
            this.DisplayLayout.Appearance.BackColor = Color.Transparent;
            this.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.VisualStudio2005;
            this.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
            this.DisplayLayout.BorderStyle = UIElementBorderStyle.IntellisenseDropdown;
          
            this.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            this.DisplayLayout.MaxColScrollRegions = 1;
            this.DisplayLayout.MaxRowScrollRegions = 1;
            this.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            this.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
            this.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;
            var cellApp = new Appearance();
            cellApp.BorderColor = Color.Silver;
            cellApp.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.DisplayLayout.Override.CellAppearance = cellApp;
            this.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            this.DisplayLayout.Override.CellPadding = 0;
            this.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;

            var headerApp = new Appearance();
            headerApp.BackColor = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            headerApp.BackColor2 = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            headerApp.BackGradientAlignment = GradientAlignment.Element;
            headerApp.BackGradientStyle = GradientStyle.Horizontal;
            headerApp.ForeColor = Color.Black;
            headerApp.TextHAlign = HAlign.Left;
            headerApp.ThemedElementAlpha = Alpha.Transparent;
            this.DisplayLayout.Override.HeaderAppearance = headerApp;
            this.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortSingle;


        }
    }
}
