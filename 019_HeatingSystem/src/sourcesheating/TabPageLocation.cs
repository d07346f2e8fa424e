using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Obbera.UI;
using Obbera.UI.Controls;
using DalmeRex;
using SydaTia;
using BrateVan;

namespace Obbera.Modul.HeatingSystem 
{
	/// <summary>
	/// Represents the location tab page within the heating system check dialog.
	/// </summary>
	internal class TabPageLocation : TabPageHeatingcheck
	{
		// Events
		public event EventHandler			SystemIDChanged;
		public event EventHandler			ShowSystemID;

		// Internal members
		private Database					m_database;
		private ResourceManager				m_rm;
		private ProgramType					m_programType;
		private string						m_strSystemID;

		// GUI members
		private UltraGrid					m_ultraGridList;
		private TInfoBox					m_infoBoxState;
		private TInfoBox					m_infoBoxLocation;


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="database">Database object</param>
		/// <param name="rm">ResourceManager object</param>
		/// <param name="strSystemID">System ID</param>
		/// <param name="programType">Program type</param>
		public TabPageLocation(Database database, ResourceManager rm, string strSystemID, ProgramType programType)
		{
			m_database = database;
			m_rm = rm;
			m_strSystemID = strSystemID;
			m_programType = programType;

			// Set tag
			this.Tag = "LocationHeatingcheck";

			// Set appearance
			Bitmap bm = (Bitmap)m_rm.GetObject( "Question.Bitmap16" );
			// The top-left pixel's colour is taken as the background, and every pixel of that
			// colour becomes transparent.
			bm.MakeTransparent( bm.GetPixel( 0, 0 ) );
			this.Appearance.Image = bm;			
		}

		/// <summary> 
		/// Set the system ID.
		/// </summary>
		public override string SystemID
		{
			get 
			{
				return m_strSystemID;
			}
			set 
			{
				m_strSystemID = value;
			}
		}
		
		/// <summary> 
		/// Initialize tab page.
		/// </summary>
		public override void	Init()
		{
			// Create info box
			m_infoBoxState = new TInfoBox();
			m_infoBoxState.ImageTop = true;
			m_infoBoxState.Text = Localize.GetText(m_rm, "Info.LocationError.Text");
			m_infoBoxState.Icon = (System.Drawing.Icon)m_rm.GetObject("Location.Icon");
			// Both info boxes must exist before ActivateListView runs. FillList writes
			// m_infoBoxState.Text when no rows are found, and OnResizePage positions the grid and
			// both boxes.
			TabPage.Controls.Add(m_infoBoxState);

			m_infoBoxLocation = new TInfoBox();
			m_infoBoxLocation.Text = Localize.GetText(m_rm, "Info.Location1.Text") + " " + Localize.GetText(m_rm, "Info.Location2.Text") + " " + Localize.GetText(m_rm, "Info.Location3.Text") + " " + Localize.GetText(m_rm, "Info.Location4.Text");
			TabPage.Controls.Add(m_infoBoxLocation);

			// Create list
			ActivateListView();

			// Get event whenever page resizes
			TabPage.Resize += new EventHandler(OnResizePage);

			// Initial resize
			OnResizePage(this, EventArgs.Empty);
		}

		/// <summary>
		/// Occurs when the page is being resized.
		/// </summary>
		/// <param name="sender">Who sent this event</param>
		/// <param name="e">Eventargs</param>
		private void OnResizePage(object sender, System.EventArgs e)
		{
			// Define GUI variables
			m_ultraGridList.Left = 10;
			m_ultraGridList.Top = 10;
			// The grid leaves 2 * 22 + 130 pixels for the state box on the right. For an 800 pixel
			// wide page the grid is 800 - 44 - 130 = 626 wide.
			m_ultraGridList.Width = TabPage.Width - 2 * 22 - 130;

			m_infoBoxLocation.Left = m_ultraGridList.Left;
			m_infoBoxLocation.Width = m_ultraGridList.Width;
			// This height must be set before the grid height below, which subtracts it.
			m_infoBoxLocation.Height = 100;

			// Leaves 30 pixels for the margins around the two controls. For a 500 pixel high page
			// the grid is 500 - 30 - 100 = 370 high.
			m_ultraGridList.Height = TabPage.Height - 30 - m_infoBoxLocation.Height;

			// With the numbers above the grid ends at 10 + 370 = 380, so the location box spans
			// 390 to 490.
			m_infoBoxLocation.Top = m_ultraGridList.Bottom + 10;

			// Define GUI variables
			m_infoBoxState.Left = m_ultraGridList.Right + 15;
			m_infoBoxState.Height = 150;
			m_infoBoxState.Width = 130;
			// The state box sits 15 pixels right of the grid, at 10 + 626 + 15 = 651. Its bottom
			// is 70 pixels above the location box bottom, so its top is 490 - 150 - 70 = 270.
			m_infoBoxState.Top = m_infoBoxLocation.Bottom - m_infoBoxState.Height - 70;
		}
		
		/// <summary> 
		/// Save tab page.
		/// </summary>
		public override void SaveConfig()
		{
			// The grid layout can only be saved to a file, so it goes through a temporary file and
			// its text is stored in the config database.
			Config configDB = new Config(m_database);
			
			// Create temporary file
			string strTempFile = TFile.GetTempFileName("List#.xml");

			// Save current layout of list view
			m_ultraGridList.DisplayLayout.SaveAsXml(strTempFile, PropertyCategories.All);
            
			// Store layout in config database
			using (StreamReader streamReader = new StreamReader(strTempFile))
			{
				string strKey = streamReader.ReadToEnd();
				// This is the same key ActivateListView reads back. The grid is disposed right
				// after this, so SaveConfig ends this page's use of the list.
				configDB.setValueLong("Heatingcheck.LocationList", strKey);
			}

			// Dispose of control
			m_ultraGridList.Dispose();
		}
		
		/// <summary> 
		/// Creates the locations list view.
		/// </summary>
		private void				ActivateListView()
		{
			// Create location list view


			m_ultraGridList = new UltraGrid();
			m_ultraGridList.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
			m_ultraGridList.DisplayLayout.BorderStyle = UIElementBorderStyle.Rounded1;
			m_ultraGridList.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
			m_ultraGridList.DisplayLayout.MaxColScrollRegions = 1;
			m_ultraGridList.DisplayLayout.MaxRowScrollRegions = 1;
			m_ultraGridList.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;

			// Configure filtering
			m_ultraGridList.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
			m_ultraGridList.DisplayLayout.Override.FilterEvaluationTrigger = FilterEvaluationTrigger.OnCellValueChange;
			m_ultraGridList.DisplayLayout.Override.SpecialRowSeparator = SpecialRowSeparator.FilterRow;
			m_ultraGridList.DisplayLayout.Override.FilterOperatorLocation = FilterOperatorLocation.WithOperand;
			m_ultraGridList.DisplayLayout.Override.FilterOperandStyle = FilterOperandStyle.FilterUIProvider;
			m_ultraGridList.DisplayLayout.Override.FilterClearButtonLocation = FilterClearButtonLocation.InRowSelectorCell;

			// Usability
			m_ultraGridList.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
			m_ultraGridList.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;
			Infragistics.Win.Appearance appCells = new Infragistics.Win.Appearance();
			appCells.BorderColor = System.Drawing.Color.Silver;
			appCells.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
			m_ultraGridList.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
			m_ultraGridList.DisplayLayout.Override.CellPadding = 0;

			Infragistics.Win.Appearance appHeader = new Infragistics.Win.Appearance();
			appHeader.BackColor = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
			appHeader.BackColor2 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
			appHeader.BackGradientAlignment = GradientAlignment.Element;
			appHeader.BackGradientStyle = GradientStyle.VerticalBump;
			appHeader.ForeColor = Color.Black;
			appHeader.TextHAlign = Infragistics.Win.HAlign.Center;
			appHeader.ThemedElementAlpha = Alpha.Transparent;
			m_ultraGridList.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;

			Infragistics.Win.Appearance appRowSelector = new Infragistics.Win.Appearance();
			appRowSelector.BackColor = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
			appRowSelector.BackColor2 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
			appRowSelector.BackGradientAlignment = GradientAlignment.Element;
			appRowSelector.BackGradientStyle = GradientStyle.Vertical;
			appRowSelector.ForeColor = Color.Black;
			appRowSelector.TextHAlign = Infragistics.Win.HAlign.Center;
			appRowSelector.ThemedElementAlpha = Alpha.Transparent;

			// The list is read-only: deletions are always cancelled and the Enter key is
			// swallowed.
			m_ultraGridList.BeforeRowsDeleted += new Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventHandler(OnBeforeRowsDeleted);
			m_ultraGridList.KeyUp += new KeyEventHandler(OnKey);

			m_ultraGridList.DisplayLayout.Override.RowSelectorHeaderAppearance = appRowSelector;
			m_ultraGridList.DisplayLayout.Override.RowSelectorAppearance = appRowSelector;
			m_ultraGridList.DisplayLayout.Override.FilterClearButtonAppearance = appRowSelector;

			m_ultraGridList.DisplayLayout.Override.HeaderAppearance = appHeader;
			m_ultraGridList.DisplayLayout.Override.CellAppearance = appCells;
			m_ultraGridList.DisplayLayout.Override.CellMultiLine = DefaultableBoolean.True; 
			m_ultraGridList.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;
			m_ultraGridList.DisplayLayout.Appearance.BackColor = Color.Transparent;
			m_ultraGridList.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.VisualStudio2005;
			m_ultraGridList.DisplayLayout.Override.RowSelectorHeaderStyle = Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.ColumnChooserButton;
			m_ultraGridList.DisplayLayout.Override.RowSelectors = DefaultableBoolean.True;
			m_ultraGridList.DisplayLayout.Override.RowSelectorStyle = Infragistics.Win.HeaderStyle.Default;
			m_ultraGridList.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;

			// Add control
			TabPage.Controls.Add(m_ultraGridList);

			// Define xml elements
			string strCustomerID = Localize.GetText(m_rm, "Column.CustomerID.Text");
			string strSystemID = Localize.GetText(m_rm, "Column.SystemID.Text");
			string strCustomers = Localize.GetText(m_rm, "Label.Customers.Text");
		
			// Fill list
			FillList();
			// Hide columns from the user
			m_ultraGridList.DisplayLayout.Bands[0].Columns[strSystemID].Hidden = true;
			// Columns are keyed by the localized names from the table mapping in FillList, so both
			// places must read the same resource keys. FillList must run first so these columns
			// exist.
			m_ultraGridList.DisplayLayout.Bands[0].Columns[strCustomerID].Hidden = true;

			// Add event handler
			m_ultraGridList.DoubleClick += new EventHandler(OnDoubleClickedList);
			// Handlers are attached after the grid is filled and before the row selection at the
			// end of this method.
			m_ultraGridList.AfterSelectChange += new AfterSelectChangeEventHandler(OnSelectChangedList);
			m_ultraGridList.BeforeCellUpdate += new BeforeCellUpdateEventHandler(OnBeforeCellUpdate);
			m_ultraGridList.BeforeColumnChooserDisplayed += new BeforeColumnChooserDisplayedEventHandler(OnBeforeColumnChooserDisplayed);
		
			// Adapt column width
			foreach (UltraGridColumn dataColumn in m_ultraGridList.DisplayLayout.Bands[0].Columns) 
			{
				// This is only a default width; widths from a saved layout loaded below take
				// precedence.
				dataColumn.Width = 150;
			}

			// Load from config dabase
			try
			{
				// Load memorized layout
				Config confDB = new Config(m_database);
				// Reads the layout stored by SaveConfig under the same key.
				string strLayoutX = confDB.getValueLong( "Heatingcheck.LocationList", String.Empty );
				// An empty value means no layout has been saved yet, and the defaults above stay
				// in place.
				if (strLayoutX.Length > 0)
				{
					string strFileName = TFile.GetTempFileName("List#.xml");
					StreamWriter streamWriter = new StreamWriter(strFileName);
					streamWriter.Write(strLayoutX);
                    streamWriter.Close();
					// Any failure while restoring the layout is ignored, so the grid keeps its
					// default layout.
					m_ultraGridList.DisplayLayout.LoadFromXml(strFileName);
				}
			}
			catch
			{
			}


			// Slightly adjust layout
			m_ultraGridList.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
			// These settings are applied again after loading, so a stored layout cannot change the
			// look of the list. Saved filters are cleared below, so every row is shown at first.
			m_ultraGridList.DisplayLayout.Override.RowSelectorHeaderAppearance = appRowSelector;
			m_ultraGridList.DisplayLayout.Override.RowSelectorAppearance = appRowSelector;
			m_ultraGridList.DisplayLayout.Override.FilterClearButtonAppearance = appRowSelector;
			m_ultraGridList.DisplayLayout.Override.HeaderAppearance = appHeader;
			m_ultraGridList.DisplayLayout.Override.CellAppearance = appCells;
			m_ultraGridList.DisplayLayout.Override.CellMultiLine = DefaultableBoolean.True; 
			m_ultraGridList.DisplayLayout.Override.RowSizing = RowSizing.AutoFree;
			m_ultraGridList.DisplayLayout.Appearance.BackColor = Color.Transparent;
			m_ultraGridList.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.VisualStudio2005;

			// Clear filters
			m_ultraGridList.DisplayLayout.Bands[0].ColumnFilters.ClearAllFilters();

			// No system ID given
			if (m_strSystemID.Length == 0 && m_ultraGridList.Rows.Count > 0)
			{
				// m_strSystemID must not be null here. With no ID given, the first row's system
				// becomes the current one.
				m_strSystemID = m_ultraGridList.Rows[0].Cells[strSystemID].OriginalValue as string;
			}
			
			// Get row index of current system ID
			if (m_strSystemID.Length > 0)
			{
				// Selects the first row whose system ID matches. If none matches, nothing is
				// selected and State stays Empty.
				for (int idx = 0; idx < m_ultraGridList.Rows.Count; idx++)
				{
					UltraGridRow ultraGridRow = m_ultraGridList.Rows[idx];
					if ((string)ultraGridRow.Cells[strSystemID].OriginalValue == m_strSystemID)
					{
						// Extract list view item
						ultraGridRow.Selected = true;
						ultraGridRow.Activated = true;
						m_ultraGridList.ActiveRowScrollRegion.ScrollRowIntoView(ultraGridRow);
						break;
					}
				}
			}
		}

		/// <summary> 
		/// Fill location list.
		/// </summary>
		private void				FillList()
		{
			// The grid must be created before the list can be filled.
			if (m_ultraGridList == null)
				return;

			// Define xml elements
			string strCustomerID = Localize.GetText(m_rm, "Column.CustomerID.Text");
			string strSystemID = Localize.GetText(m_rm, "Column.SystemID.Text");
			string strCustomers = Localize.GetText(m_rm, "Label.Customers.Text");

			// Get list of customers from database
			DataSet dataSet = new DataSet();

			// Fill data set
			DbDataAdapter dataAdapter = m_database.CreateDbDataAdapter();

			// The WHERE clause joins the tables, so systems without a matching customer are not
			// listed.
			string strSQL = "SELECT System.CustomerID, Customer.LastName, Customer.FirstName, System.SystemID, System.Identifier, System.Street, System.ZIPCode, System.City ";
			strSQL += " FROM System, Customer ";
			strSQL += " WHERE Customer.CustomerID = System.CustomerID";

			// Create command
			dataAdapter.SelectCommand = m_database.CreateDbCommand(strSQL);
			// Source columns are renamed to their localized texts, and these names become the grid
			// column keys.
			dataAdapter.TableMappings.AddRange(
				new DataTableMapping[] 
				{
					new DataTableMapping(
						strCustomers, 
						strCustomers, 
						new DataColumnMapping[] 
								{
									new DataColumnMapping("CustomerID", strCustomerID),

									new DataColumnMapping("FirstName", Localize.GetText(m_rm, "Column.FirstName.Text")),
									new DataColumnMapping("LastName", Localize.GetText(m_rm, "Column.LastName.Text")),
									new DataColumnMapping("Street", Localize.GetText(m_rm, "Column.Street.Text")),

									new DataColumnMapping("SystemID", strSystemID),
									new DataColumnMapping("Identifier", Localize.GetText(m_rm, "Column.Identifier.Text")),
									new DataColumnMapping("ZIPCode", Localize.GetText(m_rm, "Column.ZIPCode.Text")),
									new DataColumnMapping("City", Localize.GetText(m_rm, "Column.City.Text"))
								}
					) 
				}
				);

			// The table is named after the localized customers label.
			dataAdapter.Fill(dataSet, strCustomers);

			// Assign to grid view
			m_ultraGridList.DataSource = dataSet;

			// With no rows, the state box shows why nothing can be selected.
			if (m_ultraGridList.Rows.Count == 0)
			{
				m_infoBoxState.Text = Localize.GetText(m_rm, "Info.NoLocation.Text");
			}
		}

		/// <summary> 
		/// Occurs when rows are deleted.
		/// </summary>
		/// <param name="sender">Who sent this event</param>
		/// <param name="e">Eventargs</param>
		private void				OnBeforeRowsDeleted(object sender, Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventArgs e)
		{
			// Rows in this list can never be deleted.
			e.Cancel = true;
		}

		/// <summary> 
		/// Suppress ENTER key.
		/// </summary>
		/// <param name="sender">Who sent this event</param>
		/// <param name="e">Eventargs</param>
		private void				OnKey(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
				e.Handled = true;
		}
		
		/// <summary>
		/// Occurs when an item has been double clicked in the grid.
		/// </summary>
		/// <param name="sender">Who sent this event</param>
		/// <param name="e">Eventargs</param>
		private void				OnDoubleClickedList(object sender, EventArgs e)
		{
			Infragistics.Win.UltraWinGrid.SelectedRowsCollection selectedRows = m_ultraGridList.Selected.Rows;
			if (selectedRows.Count == 1)
			{
				// Only fires with exactly one selected row. The event carries no data, so
				// listeners read SystemID.
				if (ShowSystemID != null)
					this.ShowSystemID(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the selection has been changed.
		/// </summary>
		/// <param name="sender">Who sent this event</param>
		/// <param name="e">Eventargs</param>
		private void				OnSelectChangedList(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
		{
			Infragistics.Win.UltraWinGrid.SelectedRowsCollection selectedRows = m_ultraGridList.Selected.Rows;
			int iCount = selectedRows.Count;
			// Exactly one selected row counts as a valid location; no rows or several rows reset
			// the page to the question state.
			if (iCount == 1)
			{
				// Get system ID
				string strSystemID = Localize.GetText(m_rm, "Column.SystemID.Text");
				// SystemID is updated before SystemIDChanged is raised, so listeners already see
				// the new value.
				m_strSystemID = selectedRows[0].Cells[strSystemID].OriginalValue as string;
				if (SystemIDChanged != null)
					this.SystemIDChanged(this, EventArgs.Empty);

				// Set new picture
				Bitmap ok = (Bitmap)m_rm.GetObject( "OK.Bitmap16" );
				ok.MakeTransparent( ok.GetPixel( 0, 0 ) );
				this.Appearance.Image = ok;						

				// Update state
				m_infoBoxState.Text = Localize.GetText(m_rm, "Info.LocationOK.Text");
				m_infoBoxState.Icon = (System.Drawing.Icon)m_rm.GetObject("OK.Icon");
			}
			else
			{
				// Set new picture
				Bitmap qm = (Bitmap)m_rm.GetObject( "Question.Bitmap16" );
				qm.MakeTransparent( qm.GetPixel( 0, 0 ) );
				this.Appearance.Image = qm;						

				// Update state
				m_infoBoxState.Text = Localize.GetText(m_rm, "Info.LocationError.Text");
				m_infoBoxState.Icon = (System.Drawing.Icon)m_rm.GetObject("Location.Icon");
			}
			// Raised in both branches, because the page state may have changed either way.
			OnStateChanged();
		}

		/// <summary> 
		/// Only filtering allowed.
		/// </summary>
		/// <param name="sender">Who sent this event</param>
		/// <param name="e">Eventargs</param>
		private void				OnBeforeCellUpdate(object sender, BeforeCellUpdateEventArgs e)
		{
			// Only the filter row accepts input; edits to data cells are always cancelled.
			if (e.Cell.IsFilterRowCell == false)
			{
				e.Cancel = true;
			}
		}
		
		/// <summary> 
		/// Occurs when the user wants to specify the columns to views.
		/// We do not want this single band, because it would not be possible to filter.
		/// To prevent this, it is enough to assign another ultraToolbarsManager to the grid.
		/// http://de.infragistics.net/forums/showpost.php?p=160071&postcount=3
		/// </summary>
		/// <param name="sender">Who sent this event</param>
		/// <param name="e">Additional info</param>
		private void OnBeforeColumnChooserDisplayed(object sender, BeforeColumnChooserDisplayedEventArgs e)
		{
			// Create new toolbar manager
			UltraToolbarsManager dockingManager = new UltraToolbarsManager();
			// A new toolbar manager is created each time the column chooser opens.
			dockingManager.Office2007UICompatibility = true;
			dockingManager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedCorners;

			// Docking
			dockingManager.DockWithinContainer = e.Dialog;
			// The dialog gets a fixed size of 300 x 500 and is disposed when closed.
			e.Dialog.Size = new System.Drawing.Size(300, 500);
			e.Dialog.DisposeOnClose = DefaultableBoolean.True;
			e.Dialog.ColumnChooserControl.MultipleBandSupport = MultipleBandSupport.SupportMultipleBands;
			e.Dialog.ColumnChooserControl.Style = ColumnChooserStyle.FullWorkBook;
			e.Dialog.ColumnChooserControl.ColumnDisplayOrder = ColumnDisplayOrder.BandOrder;
			e.Dialog.ColumnChooserControl.SyncLookWithSourceGrid = true;
		}
		
		/// <summary>
		/// Get the state of the page.
		/// </summary>
        public override HeatingcheckState State
		{
			get
			{
                // The page is OK only when exactly one row is selected; any other count gives
                // Empty.
                if (m_ultraGridList.Selected.Rows.Count == 1)
					return HeatingcheckState.OK;

                return HeatingcheckState.Empty;
			}
		}
	}
}
