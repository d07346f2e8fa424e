/*
 * Provides the measurement search module: it shows stored measurements either as a flat list or as
 * a customer → system → measurement tree, and acts on the chosen ones. The host calls Activate to
 * build the tab control and buttons. Each grid is built lazily the first time its tab is selected,
 * and both grids are filled from the database through localized column captions. Selection
 * handlers keep a shared list of selected measurement IDs and report the current customer, system
 * and measurement to the host. The button handlers delete, relocate, combine, export or import
 * measurements and then reload both grids. Deactivate saves the chosen tab and both grid layouts
 * to the configuration, then disposes every control it created.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Data.Common;
using System.Resources;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Text;
using System.Globalization;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinScrollBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using ICSharpCode.SharpZipLib.Checksums;
using ICSharpCode.SharpZipLib.Zip;
using Obbera.UI;
using Obbera.UI.Vista;
using Obbera.UI.Errors;
using Obbera.UI.Controls;
using SydaTia;
using DalmeRex;
using ElnoRex;

namespace Obbera.Modul.Measurement
{
	using SortComparerInteger = Obbera.Modul.Customer.SortComparerInteger;
	using HeatingSystem = DalmeRex.HeatingSystem;
	/// <summary>
	/// Summary description for SearchMeasurement.
	/// </summary>
	public class SearchMeasurement: Interface
	{		
		/// <summary>
		/// Assigned in Activate and used by every query, Config instance and DalmeRex object below,
		/// so no handler works before Activate has run.
		/// </summary>
		private Database			m_database;
		private ResourceManager		m_rm;	
		private ProgramType			m_programType;
		private Panel				m_modulPanel;
		/// <summary>
		/// The current customer, system and measurement IDs, pushed in by the host through the
		/// SetActual* methods. An empty string means none, and every check below tests Length
		/// rather than null.
		/// </summary>
		private string				m_strActualCustomerID;
		private string				m_strActualSystemID;
		private string				m_strActualMeasurementID;
		/// <summary>
		/// Holds the two tab pages; the key of the chosen page is saved in Deactivate and read back
		/// in Activate.
		/// </summary>
		private UltraTabControl		m_tabControlList;
		private UltraTab			m_tabPageList;
		private UltraTab			m_tabPageGrid;
		/// <summary>
		/// Both grids stay null until their tab is first selected (see OnSelectedTabChanged), and
		/// become null again after Deactivate. FillList and FillTree skip a grid that has not been
		/// built yet.
		/// </summary>
		private UltraGrid			m_ultraGridList;
		private UltraGrid			m_ultraGridTree;
		/// <summary>
		/// Gate for both selection handlers. It is false while activation runs and while code
		/// selects rows itself, so those selections neither rebuild the selected-ID list nor report
		/// customer, system or measurement changes to the host.
		/// </summary>
		private bool				m_bEnableSelection;
		private TButtonX			m_buttonView;
		private TButtonX			m_buttonDelete;
		private TButtonX			m_buttonChangeLocation;
		private TButtonX			m_buttonConnect;
		private TButtonX			m_buttonExport;
		private TButtonX			m_buttonImport;
		/// <summary>
		/// Measurement IDs, as strings, that delete, change location, connect and export act on.
		/// The selection handlers rebuild it on every selection change. In the tree it only
		/// receives IDs when the first selected row is a measurement row.
		/// </summary>
		private ArrayList			m_arraySelectedMeasurements;

		/// <summary>
		/// The resource manager reads the module's embedded resources. The IDs start empty so the
		/// Length checks in Activate and OnViewClick work before the host has set anything.
		/// </summary>
		public SearchMeasurement()
		{
			m_rm							= new ResourceManager("Obbera.Modul.Measurement.ModulMeasurement", this.GetType().Assembly);
			m_strActualMeasurementID		= string.Empty;
			m_strActualCustomerID			= string.Empty;
			m_strActualSystemID				= string.Empty;
			m_bEnableSelection				= false;
			m_arraySelectedMeasurements		= new ArrayList();
		}

		public override bool ShowModul(ProgramType programType, UserRights userRights, DalmeRex.Config config)
		{
			// The module is offered only when the view right bit is set in the user rights mask;
			// the program type is kept because captions, filters and export formats depend on it.
			if ((userRights & UserRights.URView) == 0) return false;
			m_programType		= programType;
			return true;
		}
		
		public override string GetCategory()
		{
			return m_rm.GetString("CategoryMeasurements");
		}
		
		public override string GetName()
		{
			return m_rm.GetString("NameSearchMeasurement");
		}
		
		public override int GetIndex()
		{
			return (int) ModulIndex.SearchMeasurement;
		}
		
		public override Bitmap GetSmallBitmap()
		{
			return (Bitmap) m_rm.GetObject("SearchMeasurement16");
		}

		public override Bitmap GetBitmap()
		{
			return (Bitmap) m_rm.GetObject("SearchMeasurement32");
		}

		/// <summary>
		/// Only the ID is kept; the customer name passed in is not stored.
		/// </summary>
		public override void SetActualCustomer(string actualCustomerID, string actualCustomerName)
		{
			m_strActualCustomerID		= actualCustomerID;
		}

		public override void SetActualSystem(string actualSystemID)
		{
			m_strActualSystemID			= actualSystemID;
		}

		public override void SetActualMeasurement(string actualID)
		{
			m_strActualMeasurementID	= actualID;	
		}

		/// <summary>
		/// Builds the module UI inside the host panel and returns 0. The grids themselves are not
		/// built here but by the tab selection that this method triggers.
		/// </summary>
		public override int Activate(Panel panel, Database database)
		{
			m_database				= database;
			// A fresh Config over the new database, read below for the remembered tab page.
			Config config			= new Config(m_database);
			m_bEnableSelection		= false;
			// The selection gate stays closed until the whole UI exists, so row selection raised
			// while the grid is built is ignored.
			m_arraySelectedMeasurements.Clear();	
	
			// Layout is suspended while the many controls are added and is resumed once they are
			// positioned.
			panel.SuspendLayout();
			m_modulPanel						= panel;
			OnModulHeader(Localize.GetText(m_rm, "Header.SearchMeasurement.Text"));
			m_tabControlList = new UltraTabControl();
			m_tabControlList.Left				= 5;
			m_tabControlList.Top				= 10;
			// For example, an 800 x 600 panel gives a tab control 784 wide and 600 - 10 - 10 = 580
			// high. OnResize then replaces these values with the final layout.
			m_tabControlList.Width				= m_modulPanel.Width - 16;
			m_tabControlList.Height				= m_modulPanel.Height - m_tabControlList.Top - 10;
			m_tabControlList.ViewStyle			= Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
			m_tabControlList.TabLayoutStyle		= Infragistics.Win.UltraWinTabs.TabLayoutStyle.MultiRowAutoSize; 
			m_modulPanel.Controls.Add(m_tabControlList);

			m_tabPageList						= new UltraTab();
			m_tabPageList.Key					= "MeasurementList";
			m_tabPageList.Text					= Localize.GetText(m_rm, "Tab.MeasurementTable.Text");
			m_tabControlList.Tabs.Add(m_tabPageList);

			m_tabPageGrid						= new UltraTab();
			m_tabPageGrid.Key					= "MeasurementGrid";
			m_tabPageGrid.Text					= Localize.GetText(m_rm, "Tab.MeasurementGrid.Text");
			m_tabControlList.Tabs.Add(m_tabPageGrid);

			// Each TButtonX takes its resource manager and a key; the click handlers are wired
			// here and run only after the user clicks.
			m_buttonView						= new TButtonX(m_rm, "View");
			m_buttonView.Click					+= new EventHandler(OnViewClick);
			m_modulPanel.Controls.Add(m_buttonView);

			m_buttonDelete						= new TButtonX(m_rm, "Delete");
			m_buttonDelete.Click				+= new EventHandler(OnDeleteClick);
			m_modulPanel.Controls.Add(m_buttonDelete);

			m_buttonChangeLocation				= new TButtonX(m_rm, "ChangeLocation");
			m_buttonChangeLocation.Click		+= new EventHandler(OnChangeLocationClick);
			m_modulPanel.Controls.Add(m_buttonChangeLocation);

			m_buttonConnect						= new TButtonX(m_rm, "Connect");
			m_buttonConnect.Click				+= new EventHandler(OnConnectClick);
			m_modulPanel.Controls.Add(m_buttonConnect);

			m_buttonExport						= new TButtonX(m_rm, "ExportData");
			m_buttonExport.Click				+= new EventHandler(OnExportClick);
			m_modulPanel.Controls.Add(m_buttonExport);

			m_buttonImport						= new TButtonX(m_rm, "ImportData");
			m_buttonImport.Click				+= new EventHandler(OnImportClick);
			m_modulPanel.Controls.Add(m_buttonImport);

			m_modulPanel.Refresh();

			// The handler is attached before a tab is selected, so setting Selected below raises
			// SelectedTabChanged, which builds the grid. The Focus calls depend on that grid
			// already existing.
			m_tabControlList.SelectedTabChanged	+= new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(OnSelectedTabChanged);
	
			// A stored "1" reopens the tree tab; any other value, including the "0" default, opens
			// the list tab.
			if (config.getValue("SearchMeasurement.TabPage", "0") == "1")
			{
				m_tabPageGrid.Selected			= true;
				m_ultraGridTree.Focus();
			}
			else
			{
				m_tabPageList.Selected			= true;
				m_ultraGridList.Focus();
			}

			// Called once by hand for the first layout, which needs all six buttons to exist.
			// After that it runs on every panel resize.
			OnResize(this, null);
			m_modulPanel.Resize	+= new System.EventHandler(this.OnResize);

			panel.ResumeLayout();

			// Selection handling is turned on only now. The selected-ID list is reset again
			// because building the grid may have added entries.
			m_bEnableSelection						= true;
			m_arraySelectedMeasurements.Clear();
			// With a preset measurement, the buttons are enabled as for one selected row, and its
			// ID is put into the selected list. Delete, export and change location then act on it
			// before the user clicks any row.
			if (m_strActualMeasurementID.Length > 0)
			{
				m_buttonView.Enabled				= true;
				m_buttonExport.Enabled				= true;
				m_buttonDelete.Enabled				= true;
				m_buttonConnect.Enabled				= false;
				m_buttonChangeLocation.Enabled		= true;
				m_arraySelectedMeasurements.Add(m_strActualMeasurementID);
			}
			else
			{
				m_buttonView.Enabled				= false;
				m_buttonExport.Enabled				= false;
				m_buttonDelete.Enabled				= false;
				m_buttonConnect.Enabled				= false;
				m_buttonChangeLocation.Enabled		= false;
			}

			return 0;
		}
		
		/// <summary>
		/// Strips every entry whose display text starts with "(" from a column's filter drop-down,
		/// which removes the grid's own parenthesized choices. It then puts one localized "(no
		/// filter)" entry with an empty value at the top.
		/// </summary>
		private void OnBeforeRowFilterDropDown(object sender, BeforeRowFilterDropDownEventArgs e)
		{
			bool removed	= true;
			// Each removal breaks out of the for loop because RemoveAt shifts the indexes. The
			// while loop then scans again from the start until a full pass removes nothing.
			while (removed)
			{
				removed		= false;
				for (int i = 0; i < e.ValueList.ValueListItems.Count; i++)
				{
					if (e.ValueList.ValueListItems[i].DisplayText.StartsWith("("))
					{
						e.ValueList.ValueListItems.RemoveAt(i);
						removed	= true;
						break;
					}
				}
			}
			// The inserted entry itself starts with "(", so the next drop-down opening removes it
			// and inserts it again instead of adding a duplicate.
			e.ValueList.ValueListItems.Insert(0, string.Empty, "(" + Localize.GetText(m_rm, "Filter.NoFilter.Text") + ")");
		}

		/// <summary>
		/// Builds the flat measurement grid on the list tab, fills it, restores the saved layout
		/// and then selects the current measurement. The order matters: column lookups need
		/// FillList to have run, and the saved layout must be loaded before the settings that have
		/// to win over it.
		/// </summary>
		private void ActivateListView()
		{
			m_ultraGridList											= new UltraGrid();
			m_ultraGridList.Dock									= DockStyle.Fill;
			m_ultraGridList.DisplayLayout.ViewStyle					= Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
			m_ultraGridList.DisplayLayout.BorderStyle				= UIElementBorderStyle.Rounded1;
			m_ultraGridList.DisplayLayout.CaptionVisible			= DefaultableBoolean.False;
			m_ultraGridList.DisplayLayout.MaxColScrollRegions		= 1;
			m_ultraGridList.DisplayLayout.MaxRowScrollRegions		= 1;
			m_ultraGridList.DisplayLayout.ScrollStyle				= ScrollStyle.Immediate;
			// A filter row on top, re-evaluated on every cell change, with the operator shown next
			// to an editable operand.
			m_ultraGridList.DisplayLayout.Override.FilterUIType		= FilterUIType.FilterRow;
			m_ultraGridList.DisplayLayout.Override.FilterEvaluationTrigger	= FilterEvaluationTrigger.OnCellValueChange;
			m_ultraGridList.DisplayLayout.Override.SpecialRowSeparator		= Infragistics.Win.UltraWinGrid.SpecialRowSeparator.TemplateAddRow;
			m_ultraGridList.DisplayLayout.Override.FilterOperatorLocation	= Infragistics.Win.UltraWinGrid.FilterOperatorLocation.WithOperand;
			m_ultraGridList.DisplayLayout.Override.FilterOperandStyle		= Infragistics.Win.UltraWinGrid.FilterOperandStyle.Edit;
			m_ultraGridList.DisplayLayout.Override.FilterClearButtonLocation= Infragistics.Win.UltraWinGrid.FilterClearButtonLocation.Row;
			m_ultraGridList.DisplayLayout.Override.BorderStyleCell	= UIElementBorderStyle.Dotted;
			m_ultraGridList.DisplayLayout.Override.BorderStyleRow	= UIElementBorderStyle.None;
			Infragistics.Win.Appearance appearanceCell				= new Infragistics.Win.Appearance();
			appearanceCell.BorderColor								= Color.Silver;
			appearanceCell.TextTrimming								= Infragistics.Win.TextTrimming.Word;
			// A cell click selects the whole row, so the selection handlers always see whole rows.
			m_ultraGridList.DisplayLayout.Override.CellClickAction	= CellClickAction.RowSelect;
			m_ultraGridList.DisplayLayout.Override.CellPadding		= 0;
			Infragistics.Win.Appearance appearanceHeader			= new Infragistics.Win.Appearance();
			appearanceHeader.BackColor								= Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
			appearanceHeader.BackColor2								= Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
			appearanceHeader.BackGradientAlignment					= Infragistics.Win.GradientAlignment.Element;
			appearanceHeader.BackGradientStyle						= Infragistics.Win.GradientStyle.GlassTop50;
			appearanceHeader.ForeColor								= Color.Black;
			appearanceHeader.TextHAlign								= Infragistics.Win.HAlign.Left;
			appearanceHeader.ThemedElementAlpha						= Alpha.Transparent;
			// Clicking a header sorts, and further header clicks add sort columns.
			m_ultraGridList.DisplayLayout.Override.HeaderClickAction= HeaderClickAction.SortMulti;
			Infragistics.Win.Appearance appearanceRowSelector		= new Infragistics.Win.Appearance();
			appearanceRowSelector.BackColor							= Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
			appearanceRowSelector.BackColor2						= Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
			appearanceRowSelector.BackGradientAlignment				= Infragistics.Win.GradientAlignment.Element;
			appearanceRowSelector.BackGradientStyle					= Infragistics.Win.GradientStyle.Vertical;
			appearanceRowSelector.ForeColor							= Color.Black;
			appearanceRowSelector.TextHAlign						= Infragistics.Win.HAlign.Left;
			appearanceRowSelector.ThemedElementAlpha				= Alpha.Transparent;
			m_ultraGridList.DisplayLayout.Override.RowSelectorHeaderStyle			= Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.ColumnChooserButton;
			m_ultraGridList.DisplayLayout.Override.RowSelectors						= DefaultableBoolean.True;
			m_ultraGridList.DisplayLayout.Override.AllowColMoving					= Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
			// The grid's own row deletion is intercepted (see OnBeforeRowsDeleted), and the Enter
			// key opens the protocol (see OnKey).
			m_ultraGridList.BeforeRowsDeleted										+= new BeforeRowsDeletedEventHandler(OnBeforeRowsDeleted);
			m_ultraGridList.KeyUp													+= new KeyEventHandler(OnKey);
			m_ultraGridList.DisplayLayout.Override.RowSelectorHeaderAppearance		= appearanceRowSelector;
			m_ultraGridList.DisplayLayout.Override.RowSelectorAppearance			= appearanceRowSelector;
			m_ultraGridList.DisplayLayout.Override.FilterClearButtonAppearance		= appearanceRowSelector;
			m_ultraGridList.DisplayLayout.Override.HeaderAppearance					= appearanceHeader;
			m_ultraGridList.DisplayLayout.Override.CellAppearance					= appearanceCell;
			m_ultraGridList.DisplayLayout.Override.CellMultiLine					= DefaultableBoolean.True;
			m_ultraGridList.DisplayLayout.Override.RowSizing						= Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
			m_ultraGridList.DisplayLayout.Appearance.BackColor						= Color.Transparent;
			m_ultraGridList.DisplayLayout.ScrollBarLook.ViewStyle					= ScrollBarViewStyle.Office2007;
			// The grid goes into the list tab page; docking fills the page.
			m_tabPageList.TabPage.Controls.Add(m_ultraGridList);
			m_modulPanel.Refresh();

			// Column captions are localized resource texts, and the Kimo program type uses
			// different labels. The same keys must be used here as in the table mappings of
			// FillList, or the Columns lookups below fail.
			string stringCustomerID							= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Plant.Text" : "Column.CustomerID.Text"));
			string stringCustomerIDShown					= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.PlantShown.Text" : "Column.CustomerIDShown.Text"));
			string stringSystemID							= Localize.GetText(m_rm, "Column.SystemID.Text");
			string stringMeasurementID						= Localize.GetText(m_rm, "Column.MeasurementID.Text");
			string stringTableCustomer						= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Folders.Text" : "Label.Customers.Text"));

			// FillList binds the data set. Only after this do Bands[0].Columns exist for the
			// settings below.
			FillList();

			m_ultraGridList.DisplayLayout.Bands[0].Columns[stringMeasurementID].Hidden	= true;
			// The measurement ID column is sorted through SortComparerInteger.
			m_ultraGridList.DisplayLayout.Bands[0].Columns[stringMeasurementID].SortComparer	= new SortComparerInteger();
			m_ultraGridList.DisplayLayout.Bands[0].Columns[stringSystemID].Hidden		= true;
			// Kimo hides the last name column and keeps the shown plant ID; other program types
			// hide the shown customer ID instead.
			if (m_programType == ProgramType.PTKimo)
			{
				m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.LastName.Text")].Hidden	= true;
			}
			else
			{
				m_ultraGridList.DisplayLayout.Bands[0].Columns[stringCustomerIDShown].Hidden	= true;
			}
			m_ultraGridList.DisplayLayout.Bands[0].Columns[stringCustomerID].Hidden		= true;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.SystemID.Text")].Hidden = true;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.FirstName.Text")].Hidden = true;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.Street.Text")].Hidden = true;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.ZIPCode.Text")].Hidden = true;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.City.Text")].Hidden = true;
			// MeasureTime shows an ascending sort indicator.
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.MeasureTime.Text")].SortIndicator = SortIndicator.Ascending;
			m_ultraGridList.DoubleClickRow				+= new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(OnDoubleClickedList);
			m_ultraGridList.AfterSelectChange			+= new AfterSelectChangeEventHandler(OnSelectChangedList);
			m_ultraGridList.BeforeCellUpdate			+= new BeforeCellUpdateEventHandler(OnBeforeCellUpdate);
			m_ultraGridList.BeforeColumnChooserDisplayed+= new BeforeColumnChooserDisplayedEventHandler(OnBeforeColumnChooserDisplayed);
			m_ultraGridList.BeforeRowFilterDropDown		+= new BeforeRowFilterDropDownEventHandler(OnBeforeRowFilterDropDown);

			// Every column is set to 150 pixels; a restored layout below may replace these widths.
			foreach (UltraGridColumn column in m_ultraGridList.DisplayLayout.Bands[0].Columns)
			{
				column.Width						= 150;
			}

			// The layout saved by Deactivate is stored in the configuration as XML text.
			// LoadFromXml is given a file, so the text goes through a temporary file that is
			// deleted again. Any failure, such as a missing key, unreadable XML or an IO error, is
			// ignored and the defaults above stay.
			try
			{
				Config cfg						= new Config(m_database);
				string strXml					= cfg.getValueLong("TreeViewMeasurement.UltraGridList", string.Empty);
				if (strXml.Length > 0)
				{
					string strFileName			= System.IO.Path.GetTempPath() + "UltraGridLayout.xml";
					// Collapses a doubled backslash where the temp path and file name meet.
					strFileName					= strFileName.Replace(@"\\", @"\");
					using (StreamWriter sw		= new StreamWriter(strFileName))
					{
						sw.Write(strXml);
					}
					m_ultraGridList.DisplayLayout.LoadFromXml(strFileName);
					System.IO.File.Delete(strFileName);
				}
			}
			catch
			{
			}
			// The settings from here on are applied after the restored layout, so a saved layout
			// cannot bring back the caption, show the ID columns, drop the type value list or
			// change the look.
			m_ultraGridList.DisplayLayout.CaptionVisible	= DefaultableBoolean.False;
 
			// The "VL1" value list maps each stored type value to its translated name. The data
			// value is the field name of the FieldList from MeasureTypes.TranslateNames, and the
			// shown text is its field value.
			m_ultraGridList.DisplayLayout.ValueLists.Clear();
			FieldList fl							= MeasureTypes.TranslateNames(m_database, m_programType);
			ValueList valueList						= m_ultraGridList.DisplayLayout.ValueLists.Add("VL1");
			for (int i = 0; i < fl.Count; i++)
			{
				valueList.ValueListItems.Add(fl.GetFieldName(i), fl.GetField(i));
			}
			valueList.MaxDropDownItems				= 0;
			string stringType						= Localize.GetText(m_rm, "Column.Type.Text");
			m_ultraGridList.DisplayLayout.Bands[0].Columns[stringType].ValueList		= valueList;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[stringType].FilterOperandStyle		= Infragistics.Win.UltraWinGrid.FilterOperandStyle.DropDownList;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[stringType].Style			= Infragistics.Win.UltraWinGrid.ColumnStyle.DropDownList;
			// Date columns use the current culture's short date plus long time pattern, for
			// example "M/d/yyyy h:mm:ss tt" under en-US.
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.MeasureTime.Text")].Format	= DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.MeasureTime.Text")].Style		= Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.EndTime.Text")].Format			= DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.EndTime.Text")].Style			= Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;

			// The system and customer ID columns are hidden a second time because the restored
			// layout may have shown them.
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, "Column.SystemID.Text")].Hidden		= true;
			m_ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Plant.Text" : "Column.CustomerID.Text"))].Hidden = true;
			m_ultraGridList.DisplayLayout.Override.RowSelectorHeaderAppearance		= appearanceRowSelector;
			m_ultraGridList.DisplayLayout.Override.RowSelectorAppearance			= appearanceRowSelector;
			m_ultraGridList.DisplayLayout.Override.FilterClearButtonAppearance		= appearanceRowSelector;
			m_ultraGridList.DisplayLayout.Override.HeaderAppearance					= appearanceHeader;
			m_ultraGridList.DisplayLayout.Override.CellAppearance					= appearanceCell;
			m_ultraGridList.DisplayLayout.Override.CellMultiLine					= DefaultableBoolean.True;
			m_ultraGridList.DisplayLayout.Override.RowSizing						= Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
			m_ultraGridList.DisplayLayout.Appearance.BackColor						= Color.Transparent;
			m_ultraGridList.DisplayLayout.ScrollBarLook.ViewStyle					= ScrollBarViewStyle.Office2007;
			// Filters that came back with the restored layout are cleared, so each activation
			// starts unfiltered.
			m_ultraGridList.DisplayLayout.Bands[0].ColumnFilters.ClearAllFilters();
			if (m_programType == ProgramType.PTPocket)
			{
				// In the Pocket program type, rows whose last name equals "NONAME" are filtered
				// out by default.
				m_ultraGridList.DisplayLayout.Bands[0].ColumnFilters[Localize.GetText(m_rm, "Column.LastName.Text")].FilterConditions.Add(FilterComparisionOperator.NotEquals, "NONAME");
			}

			// Selection events are blocked while the current measurement row is selected in code,
			// and opened again afterwards.
			m_bEnableSelection                      = false;
			if (m_strActualMeasurementID.Length > 0)
			{
				for (int i = 0; i < m_ultraGridList.Rows.Count; i++)
				{
					UltraGridRow row				= m_ultraGridList.Rows[i];
					// The hidden ID cell is compared as a string with the preset ID; the first
					// match is selected, activated and scrolled into view.
					if ((string) row.Cells[stringMeasurementID].OriginalValue == m_strActualMeasurementID)
					{
						row.Selected				= true;
						row.Activated				= true;
						m_ultraGridList.ActiveRowScrollRegion.ScrollRowIntoView(row);
						break;
					}
				}
			}
			m_bEnableSelection                      = true;
		}

		/// <summary>
		/// Builds the three-level tree grid on the second tab, using the same steps as
		/// ActivateListView. It then expands the path to the current customer, system and
		/// measurement.
		/// </summary>
		private void ActivateTreeView()
		{
			m_ultraGridTree											= new UltraGrid();
			m_ultraGridTree.Dock									= DockStyle.Fill;
			// MultiBand shows the relations set up in FillTree as nested bands: band 0 customers,
			// band 1 systems, band 2 measurements.
			m_ultraGridTree.DisplayLayout.ViewStyle					= Infragistics.Win.UltraWinGrid.ViewStyle.MultiBand;
			m_ultraGridTree.DisplayLayout.BorderStyle				= UIElementBorderStyle.Rounded1;
			m_ultraGridTree.DisplayLayout.CaptionVisible			= DefaultableBoolean.False;
			m_ultraGridTree.DisplayLayout.MaxColScrollRegions		= 1;
			m_ultraGridTree.DisplayLayout.MaxRowScrollRegions		= 1;
			m_ultraGridTree.DisplayLayout.ScrollStyle				= ScrollStyle.Immediate;
			m_ultraGridTree.DisplayLayout.Override.FilterUIType		= FilterUIType.FilterRow;
			m_ultraGridTree.DisplayLayout.Override.FilterEvaluationTrigger	= FilterEvaluationTrigger.OnCellValueChange;
			m_ultraGridTree.DisplayLayout.Override.SpecialRowSeparator		= Infragistics.Win.UltraWinGrid.SpecialRowSeparator.TemplateAddRow;
			m_ultraGridTree.DisplayLayout.Override.FilterOperatorLocation	= Infragistics.Win.UltraWinGrid.FilterOperatorLocation.WithOperand;
			m_ultraGridTree.DisplayLayout.Override.FilterOperandStyle		= Infragistics.Win.UltraWinGrid.FilterOperandStyle.Combo;
			m_ultraGridTree.DisplayLayout.Override.FilterClearButtonLocation= Infragistics.Win.UltraWinGrid.FilterClearButtonLocation.Row;
			m_ultraGridTree.DisplayLayout.Override.BorderStyleCell	= UIElementBorderStyle.Dotted;
			m_ultraGridTree.DisplayLayout.Override.BorderStyleRow	= UIElementBorderStyle.None;
			Infragistics.Win.Appearance appearanceCell				= new Infragistics.Win.Appearance();
			appearanceCell.BorderColor								= Color.Silver;
			appearanceCell.TextTrimming								= Infragistics.Win.TextTrimming.Word;
			m_ultraGridTree.DisplayLayout.Override.CellClickAction	= CellClickAction.RowSelect;
			m_ultraGridTree.DisplayLayout.Override.CellPadding		= 0;
			Infragistics.Win.Appearance appearanceHeader			= new Infragistics.Win.Appearance();
			appearanceHeader.BackColor								= Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
			appearanceHeader.BackColor2								= Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
			appearanceHeader.BackGradientAlignment					= Infragistics.Win.GradientAlignment.Element;
			appearanceHeader.BackGradientStyle						= Infragistics.Win.GradientStyle.GlassTop50;
			appearanceHeader.ForeColor								= Color.Black;
			appearanceHeader.TextHAlign								= Infragistics.Win.HAlign.Left;
			appearanceHeader.ThemedElementAlpha						= Alpha.Transparent;
			m_ultraGridTree.DisplayLayout.Override.HeaderClickAction= HeaderClickAction.SortMulti;
			Infragistics.Win.Appearance appearanceRowSelector		= new Infragistics.Win.Appearance();
			appearanceRowSelector.BackColor							= Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
			appearanceRowSelector.BackColor2						= Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
			appearanceRowSelector.BackGradientAlignment				= Infragistics.Win.GradientAlignment.Element;
			appearanceRowSelector.BackGradientStyle					= Infragistics.Win.GradientStyle.Vertical;
			appearanceRowSelector.ForeColor							= Color.Black;
			appearanceRowSelector.TextHAlign						= Infragistics.Win.HAlign.Left;
			appearanceRowSelector.ThemedElementAlpha				= Alpha.Transparent;
			m_ultraGridTree.DisplayLayout.Override.RowSelectorHeaderStyle			= Infragistics.Win.UltraWinGrid.RowSelectorHeaderStyle.ColumnChooserButton;
			m_ultraGridTree.DisplayLayout.Override.RowSelectors						= DefaultableBoolean.True;
			m_ultraGridTree.DisplayLayout.Override.AllowColMoving					= Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
			m_ultraGridTree.BeforeRowsDeleted										+= new BeforeRowsDeletedEventHandler(OnBeforeRowsDeleted);
			m_ultraGridTree.KeyUp													+= new KeyEventHandler(OnKey);
			m_ultraGridTree.DisplayLayout.Override.RowSelectorHeaderAppearance		= appearanceRowSelector;
			m_ultraGridTree.DisplayLayout.Override.RowSelectorAppearance			= appearanceRowSelector;
			m_ultraGridTree.DisplayLayout.Override.FilterClearButtonAppearance		= appearanceRowSelector;
			m_ultraGridTree.DisplayLayout.Override.HeaderAppearance					= appearanceHeader;
			m_ultraGridTree.DisplayLayout.Override.CellAppearance					= appearanceCell;
			m_ultraGridTree.DisplayLayout.Override.CellMultiLine					= DefaultableBoolean.True;
			m_ultraGridTree.DisplayLayout.Override.RowSizing						= Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
			m_ultraGridTree.DisplayLayout.Appearance.BackColor						= Color.Transparent;
			m_tabPageGrid.TabPage.Controls.Add(m_ultraGridTree);
			m_modulPanel.Refresh();

			string stringCustomerID							= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Plant.Text" : "Column.CustomerID.Text"));
			string stringSystemID							= Localize.GetText(m_rm, "Column.SystemID.Text");
			string stringMeasurementID						= Localize.GetText(m_rm, "Column.MeasurementID.Text");
			string stringTableCustomer						= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Folders.Text" : "Label.Customers.Text"));

			// FillTree builds the data set with its two relations; the band indexes used below
			// exist only after this call.
			FillTree();

			m_ultraGridTree.DisplayLayout.Bands[1].Columns[stringCustomerID].Hidden		= true;
			m_ultraGridTree.DisplayLayout.Bands[2].Columns[stringSystemID].Hidden		= true;
			// The measurement band shows times with the current culture's short date and long time
			// patterns, as in the list view.
			m_ultraGridTree.DisplayLayout.Bands[2].Columns[Localize.GetText(m_rm, "Column.MeasureTime.Text")].Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
			m_ultraGridTree.DisplayLayout.Bands[2].Columns[Localize.GetText(m_rm, "Column.EndTime.Text")].Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
			m_ultraGridTree.DoubleClick							+= new System.EventHandler(OnDoubleClicked);
			m_ultraGridTree.AfterSelectChange					+= new AfterSelectChangeEventHandler(OnSelectChangedTree);
			m_ultraGridTree.BeforeCellUpdate					+= new BeforeCellUpdateEventHandler(OnBeforeCellUpdate);
			m_ultraGridTree.BeforeColumnChooserDisplayed		+= new BeforeColumnChooserDisplayedEventHandler(OnBeforeColumnChooserDisplayed);
			m_ultraGridTree.BeforeRowFilterDropDown				+= new BeforeRowFilterDropDownEventHandler(OnBeforeRowFilterDropDown);

			// All three bands get 150-pixel columns before the saved layout may override them.
			foreach (UltraGridColumn column in m_ultraGridTree.DisplayLayout.Bands[0].Columns)
			{
				column.Width					= 150;
			}
			foreach (UltraGridColumn column in m_ultraGridTree.DisplayLayout.Bands[1].Columns)
			{
				column.Width					= 150;
			}
			foreach (UltraGridColumn column in m_ultraGridTree.DisplayLayout.Bands[2].Columns)
			{
				column.Width					= 150;
			}
         
			Config config						= new Config(m_database);
			try
			{
				// Restores the tree layout through a temporary file, in the same way as the list
				// view; any failure keeps the defaults.
				string strXml					= config.getValueLong("TreeViewMeasurement.UltraGridTree", string.Empty);
				if (strXml.Length > 0)
				{
					string strFileName			= System.IO.Path.GetTempPath() + "UltraGridLayout.xml";
					strFileName					= strFileName.Replace(@"\\", @"\");
					using (StreamWriter sw		= new StreamWriter(strFileName))
					{
						sw.Write(strXml);
					}
					m_ultraGridTree.DisplayLayout.LoadFromXml(strFileName);
					System.IO.File.Delete(strFileName);
				}
			}
			catch
			{
			}
			m_ultraGridTree.DisplayLayout.CaptionVisible	= DefaultableBoolean.False;
			// ID columns are hidden again after the layout load, because a saved layout may have
			// made them visible.
			m_ultraGridTree.DisplayLayout.Bands[0].Columns[stringCustomerID].Hidden		= true;
			m_ultraGridTree.DisplayLayout.Bands[1].Columns[stringCustomerID].Hidden		= true;
			m_ultraGridTree.DisplayLayout.Bands[1].Columns[Localize.GetText(m_rm, "Column.SystemID.Text")].Hidden = true;
			m_ultraGridTree.DisplayLayout.Bands[2].Columns[Localize.GetText(m_rm, "Column.SystemID.Text")].Hidden = true;
			m_ultraGridTree.DisplayLayout.Bands[2].Columns[Localize.GetText(m_rm, "Column.MeasureTime.Text")].Style	= Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;
			m_ultraGridTree.DisplayLayout.Bands[2].Columns[Localize.GetText(m_rm, "Column.EndTime.Text")].Style			= Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;
 
			// The type value list goes onto the measurement band only, since only band 2 has a
			// type column.
			m_ultraGridTree.DisplayLayout.ValueLists.Clear();
			FieldList fl							= MeasureTypes.TranslateNames(m_database, m_programType);
			ValueList valueList						= m_ultraGridTree.DisplayLayout.ValueLists.Add("VL1");
			for (int i = 0; i < fl.Count; i++)
			{
				valueList.ValueListItems.Add(fl.GetFieldName(i), fl.GetField(i));
			}
			string stringType						= Localize.GetText(m_rm, "Column.Type.Text");
			m_ultraGridTree.DisplayLayout.Bands[2].Columns[stringType].ValueList		= valueList;
			m_ultraGridTree.DisplayLayout.Bands[2].Columns[stringType].Style			= Infragistics.Win.UltraWinGrid.ColumnStyle.DropDownList;
			m_ultraGridTree.DisplayLayout.Bands[2].Columns[stringType].FilterOperandStyle		= Infragistics.Win.UltraWinGrid.FilterOperandStyle.DropDownList;

			m_ultraGridTree.DisplayLayout.Override.RowSelectorHeaderAppearance		= appearanceRowSelector;
			m_ultraGridTree.DisplayLayout.Override.RowSelectorAppearance			= appearanceRowSelector;
			m_ultraGridTree.DisplayLayout.Override.FilterClearButtonAppearance		= appearanceRowSelector;
			m_ultraGridTree.DisplayLayout.Override.HeaderAppearance					= appearanceHeader;
			m_ultraGridTree.DisplayLayout.Override.CellAppearance					= appearanceCell;
			m_ultraGridTree.DisplayLayout.Override.CellMultiLine					= DefaultableBoolean.True;
			m_ultraGridTree.DisplayLayout.Override.RowSizing						= Infragistics.Win.UltraWinGrid.RowSizing.AutoFree;
			m_ultraGridTree.DisplayLayout.Appearance.BackColor						= Color.Transparent;
			m_ultraGridTree.DisplayLayout.ScrollBarLook.ViewStyle					= ScrollBarViewStyle.Office2007;
			// Filters on every band are cleared; Pocket then filters "NONAME" customers out of
			// band 0, as the list view does.
			m_ultraGridTree.DisplayLayout.Bands[0].ColumnFilters.ClearAllFilters();
			m_ultraGridTree.DisplayLayout.Bands[1].ColumnFilters.ClearAllFilters();
			m_ultraGridTree.DisplayLayout.Bands[2].ColumnFilters.ClearAllFilters();
			if (m_programType == ProgramType.PTPocket)
			{
				m_ultraGridTree.DisplayLayout.Bands[0].ColumnFilters[Localize.GetText(m_rm, "Column.LastName.Text")].FilterConditions.Add(FilterComparisionOperator.NotEquals, "NONAME");
			}
			// Numeric customer or system IDs get an integer sort comparer, so that for example 10
			// sorts after 9 and not after 1.
			if (config.IsCustomerIDNumeric)
			{
				m_ultraGridTree.DisplayLayout.Bands[0].Columns[stringCustomerID].SortComparer	= new SortComparerInteger();
			}
			if (config.IsSystemIDNumeric)
			{
				m_ultraGridTree.DisplayLayout.Bands[1].Columns[stringSystemID].SortComparer	= new SortComparerInteger();
			}

			// Follows the preset IDs down the tree: find the customer row and expand it, then find
			// the system among its children, then the measurement. Each level runs only if the one
			// above was found and its ID is not empty.
			if (m_strActualCustomerID.Length > 0)
			{
				UltraGridChildBand childBandCustomerID	= null;
				UltraGridChildBand childBandSystemID	= null;

				for (int i = 0; i < m_ultraGridTree.Rows.Count; i++)
				{
					UltraGridRow row					= m_ultraGridTree.Rows[i];
					// Rows at the top level belong to band 0; the band test guards the cell lookup
					// by caption.
					if (row.Band.Index == 0)
					{
						if ((string) row.Cells[stringCustomerID].OriginalValue == m_strActualCustomerID)
						{
							row.Expanded				= true;
							// The child rows of the expanded customer are searched next for the
							// system.
							childBandCustomerID			= row.ChildBands[0];
							break;
						}
					}
				}
				if (m_strActualSystemID.Length > 0 && childBandCustomerID != null)
				{
					for (int j = 0; j < childBandCustomerID.Rows.Count; j++)
					{
						UltraGridRow systemRow			= childBandCustomerID.Rows[j];
						if (systemRow.Band.Index == 1)
						{
							if ((string) systemRow.Cells[stringSystemID].OriginalValue == m_strActualSystemID)
							{
								systemRow.Expanded		= true;
								childBandSystemID		= systemRow.ChildBands[0];
								break;
							}
						}
					}
					// Selecting the measurement row here happens with the selection gate as it is
					// at that moment, so during Activate it is ignored, but when this runs from a
					// later tab change it reaches OnSelectChangedTree.
					if (m_strActualMeasurementID.Length > 0 && childBandSystemID != null)
					{
						for (int i = 0; i < childBandSystemID.Rows.Count; i++)
						{
							UltraGridRow row			= childBandSystemID.Rows[i];
							if (row.Band.Index == 2)
							{
								if ((string) row.Cells[stringMeasurementID].OriginalValue == m_strActualMeasurementID)
								{
									m_ultraGridTree.ActiveRowScrollRegion.ScrollRowIntoView(row);
									row.Selected		= true;
									row.Activated		= true;
									// Returns as soon as the measurement row is selected; no
									// further settings follow.
									return;
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Removes the module from the host panel. It saves state first and disposes controls
		/// afterwards, because saving reads the tab control and the grids.
		/// </summary>
		public override bool Deactivate()
		{
			// The resize handler is removed first, so no resize during teardown reaches controls
			// that are being disposed.
			m_modulPanel.Resize -= new System.EventHandler(this.OnResize);
			m_bEnableSelection				= false;

			Config config					= new Config(m_database);
			// Saves "0" for the list tab and "1" for the tree, the values Activate reads back.
			config.setValue("SearchMeasurement.TabPage", m_tabPageList.Selected ? "0" : "1");
			
			if (m_ultraGridTree != null)
			{
				// SaveAsXml writes a file, so each layout goes through a temporary file whose text
				// is stored under the configuration key that ActivateTreeView or ActivateListView
				// reads. A grid that was never built is skipped and keeps its old saved layout.
				string strFileName			= System.IO.Path.GetTempPath() + "UltraGridLayout.xml";
				m_ultraGridTree.DisplayLayout.SaveAsXml(strFileName, PropertyCategories.All);
				using (StreamReader sr = new StreamReader(strFileName))
				{
					String stringXML			= sr.ReadToEnd();
					config.setValueLong("TreeViewMeasurement.UltraGridTree", stringXML);
				}
				System.IO.File.Delete(strFileName);
				m_ultraGridTree.Dispose();
			}
			if (m_ultraGridList != null)
			{
				string strFileName			= System.IO.Path.GetTempPath() + "UltraGridLayout.xml";
				m_ultraGridList.DisplayLayout.SaveAsXml(strFileName, PropertyCategories.All);

				using (StreamReader sr = new StreamReader(strFileName))
				{
					String stringXML			= sr.ReadToEnd();
					config.setValueLong("TreeViewMeasurement.UltraGridList", stringXML);
				}
				System.IO.File.Delete(strFileName);
				m_ultraGridList.Dispose();
			}

			// The host form's accept and cancel buttons are cleared before the controls are
			// removed from the panel.
			Form form							= (Form) (m_modulPanel.TopLevelControl);
			form.AcceptButton					= null;
			form.CancelButton					= null;
			if (m_tabControlList != null) m_tabControlList.Dispose();
			// After the controls are removed and disposed, all fields are set to null, so the next
			// Activate creates the grids lazily from scratch.
			m_modulPanel.Controls.Clear();
			if (m_buttonChangeLocation != null) m_buttonChangeLocation.Dispose();
			if (m_buttonConnect != null) m_buttonConnect.Dispose();
			if (m_buttonDelete != null) m_buttonDelete.Dispose();
			if (m_buttonImport != null) m_buttonImport.Dispose();
			if (m_buttonExport != null) m_buttonExport.Dispose();
			if (m_buttonView != null) m_buttonView.Dispose();
			m_buttonChangeLocation				= null;
			m_buttonConnect						= null;
			m_buttonDelete						= null;
			m_buttonExport						= null;
			m_buttonImport						= null;
			m_buttonView						= null;
			m_ultraGridTree						= null;
			m_ultraGridList						= null;
			m_tabControlList					= null;

			return true;
		}
		
		/// <summary>
		/// Lays the six buttons out in one row along the bottom of the panel, 15 pixels apart, and
		/// stretches the tab control to fill the space above. For example, with a panel 600 high
		/// and buttons 30 high, the buttons sit at top 560 and the tab control is 560 - 10 - 10 =
		/// 540 high.
		/// </summary>
		private void OnResize(object sender, System.EventArgs e)
		{
			m_tabControlList.Left				= 10;
			m_tabControlList.Top				= 10;
			m_tabControlList.Width				= m_modulPanel.Width - 24;
			m_buttonView.Left					= 10;
			m_buttonView.Top					= m_modulPanel.Height - m_buttonDelete.Height - 10;
			m_buttonDelete.Left					= m_buttonView.Right + 15;
			m_buttonDelete.Top					= m_buttonView.Top;
			m_buttonChangeLocation.Left			= m_buttonDelete.Right + 15;
			m_buttonChangeLocation.Top			= m_buttonDelete.Top;
			m_buttonConnect.Left			= m_buttonChangeLocation.Right + 15;
			m_buttonConnect.Top				= m_buttonDelete.Top;
			m_buttonExport.Left					= m_buttonConnect.Right + 15;
			m_buttonExport.Top					= m_buttonDelete.Top;
			m_buttonImport.Left					= m_buttonExport.Right + 15;
			m_buttonImport.Top					= m_buttonDelete.Top;
			// The height is set last because it depends on the button top computed above.
			m_tabControlList.Height				= m_buttonDelete.Top - m_tabControlList.Top - 10;
		}
		
		/// <summary>
		/// A double click on a single selected tree row opens the module that fits its band: the
		/// customer search for band 0, the system search for band 1, and the protocol view for band
		/// 2. Selection handling is switched off first, so selection changes raised while leaving
		/// the module are not reported.
		/// </summary>
		private void OnDoubleClicked(object sender, System.EventArgs e)
		{
			SelectedRowsCollection rows			= m_ultraGridTree.Selected.Rows;
			if (rows.Count == 1)
			{
				m_bEnableSelection				= false;
				switch (rows[0].Band.Index)
				{
					case 0:
						OnLinkModul(ModulIndex.SearchCustomer);
						break;
					case 1:
						OnLinkModul(ModulIndex.SearchHeatingSystem);
						break;
					case 2:
						OnLinkModul(ModulIndex.ViewProtocol);
						break;
				}
			}

		}

		/// <summary>
		/// In the flat list, every row is a measurement, so a double click on a single selected row
		/// always opens the protocol view.
		/// </summary>
		private void OnDoubleClickedList(object sender, Infragistics.Win.UltraWinGrid.DoubleClickRowEventArgs e)
		{
			SelectedRowsCollection rows			= m_ultraGridList.Selected.Rows;
			if (rows.Count == 1)
			{
				OnLinkModul(ModulIndex.ViewProtocol);
			}
		}

		/// <summary>
		/// Runs after the list selection changes. It rebuilds the selected-ID list, reports the
		/// customer, system and measurement for a single row, and enables the buttons according to
		/// how many rows are selected.
		/// </summary>
		private void OnSelectChangedList(object sender, AfterSelectChangeEventArgs e)
		{
			// Selections made while the gate is closed are ignored, such as those during
			// activation or preselection.
			if (!m_bEnableSelection) return;			
			m_arraySelectedMeasurements.Clear();
			SelectedRowsCollection rows							= m_ultraGridList.Selected.Rows;
			int count											= rows.Count;

			string stringMeasurementID							= Localize.GetText(m_rm, "Column.MeasurementID.Text");
			for (int i = 0; i < count; i++)
			{
				UltraGridRow row								= m_ultraGridList.Selected.Rows[i];
				// The ID comes from the hidden measurement ID column; the list keeps the selection
				// order of the grid.
				m_arraySelectedMeasurements.Add(row.Cells[stringMeasurementID].OriginalValue as string);
			}

			// With exactly one row, the customer is not taken from a grid cell: the system record
			// supplies the customer ID, and the customer record supplies the last name. Zero or
			// several rows report empty IDs to the host.
			if (count == 1)
			{
				string stringCustomerID							= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Plant.Text" : "Column.CustomerID.Text"));
				string stringSystemID							= Localize.GetText(m_rm, "Column.SystemID.Text");
				string customerID								= string.Empty;
				string customerName								= string.Empty;
				string measurementID							= string.Empty;
				string systemID									= string.Empty;
				measurementID									= rows[0].Cells[stringMeasurementID].OriginalValue as string;
				systemID										= rows[0].Cells[stringSystemID].OriginalValue as string;
				HeatingSystem heatingSystem						= new HeatingSystem(m_database);
				FieldList fieldList								= heatingSystem.GetSystemDetails(systemID, false);
				customerID										= fieldList.GetField("CustomerID");
				if (customerName.Length == 0)
				{
					DalmeRex.Customer customer					= new DalmeRex.Customer(m_database);
					FieldList list								= customer.GetCustomerDetails(customerID, false);
					customerName								= list.GetField("LastName");
				}
				// The three calls report the customer, then the system, then the measurement to
				// the host.
				OnCustomerChanged(customerID, customerName);
				OnSystemChanged(systemID);
				OnMeasurementChanged(measurementID);
			}
			else
			{
				OnCustomerChanged(string.Empty, string.Empty);
				OnSystemChanged(string.Empty);
				OnMeasurementChanged(string.Empty);
			}

			// Button rules by count: none selected disables all five buttons. One selected enables
			// all but Connect. Two or more disable View and enable Connect, since a combined
			// measurement needs several sources.
			switch (count)
			{
				case 0:
					m_buttonView.Enabled				= false;
					m_buttonExport.Enabled				= false;
					m_buttonDelete.Enabled				= false;
					m_buttonConnect.Enabled				= false;
					m_buttonChangeLocation.Enabled		= false;
					break;
				case 1:
					m_buttonView.Enabled				= true;
					m_buttonExport.Enabled				= true;
					m_buttonDelete.Enabled				= true;
					m_buttonConnect.Enabled				= false;
					m_buttonChangeLocation.Enabled		= true;
					break;
				default:
					m_buttonView.Enabled				= false;
					m_buttonExport.Enabled				= true;
					m_buttonDelete.Enabled				= true;
					m_buttonConnect.Enabled				= true;
					m_buttonChangeLocation.Enabled		= true;
					break;
			}
			// Import does not depend on the selection and is always enabled.
			m_buttonImport.Enabled						= true;
		}

		/// <summary>
		/// The tree version of the selection handler. Only measurement rows count as a selection
		/// for the actions, but any single row, at any level, is reported to the host.
		/// </summary>
		private void OnSelectChangedTree(object sender, AfterSelectChangeEventArgs e)
		{
			if (!m_bEnableSelection) return;			
			m_arraySelectedMeasurements.Clear();
			
			SelectedRowsCollection rows							= m_ultraGridTree.Selected.Rows;
			int count											= rows.Count;
			// Only the band of the first selected row is checked. If it is not band 2, count
			// becomes 0, the ID list stays empty and the buttons are disabled.
			if (count > 0)
			{
				if (rows[0].Band.Index != 2)
				{
					count									= 0;
				}
			}

			string stringMeasurementID							= Localize.GetText(m_rm, "Column.MeasurementID.Text");
			if (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					UltraGridRow row						= m_ultraGridTree.Selected.Rows[i];
					m_arraySelectedMeasurements.Add(row.Cells[stringMeasurementID].OriginalValue as string);
				}
			}

			// The report to the host uses the real row count, not the adjusted one, so a single
			// customer or system row is still reported.
			if (rows.Count == 1)
			{
				string stringCustomerID							= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Plant.Text" : "Column.CustomerID.Text"));
				string stringSystemID							= Localize.GetText(m_rm, "Column.SystemID.Text");
				string customerID								= string.Empty;
				string customerName								= string.Empty;
				string systemID									= string.Empty;
				string measurementID							= string.Empty;
				// Band 0 supplies the customer ID and last name directly. Band 1 supplies the
				// customer and system IDs. Band 2 supplies the measurement and system IDs, and the
				// customer ID is looked up through the system record.
				switch (rows[0].Band.Index)
				{
					case 0:
						customerID								= rows[0].Cells[stringCustomerID].OriginalValue as string;
						customerName							= rows[0].Cells[Localize.GetText(m_rm, "Column.LastName.Text")].OriginalValue as string;
						break;
					case 1:
						customerID								= rows[0].Cells[stringCustomerID].OriginalValue as string;
						systemID								= rows[0].Cells[stringSystemID].OriginalValue as string;
						break;
					case 2:
						measurementID							= rows[0].Cells[stringMeasurementID].OriginalValue as string;
						systemID								= rows[0].Cells[stringSystemID].OriginalValue as string;
						HeatingSystem heatingSystem				= new HeatingSystem(m_database);
						FieldList fieldList						= heatingSystem.GetSystemDetails(systemID, false);
						customerID								= fieldList.GetField("CustomerID");
						break;
				}
				// For band 1 and band 2 rows the name is still empty here, so it is loaded from
				// the customer record.
				if (customerName.Length == 0)
				{
					DalmeRex.Customer customer					= new DalmeRex.Customer(m_database);
					FieldList list								= customer.GetCustomerDetails(customerID, false);
					customerName								= list.GetField("LastName");
				}
				OnCustomerChanged(customerID, customerName);
				OnSystemChanged(systemID);
				OnMeasurementChanged(measurementID);
			}
			else
			{
				OnCustomerChanged(string.Empty, string.Empty);
				OnSystemChanged(string.Empty);
				OnMeasurementChanged(string.Empty);
			}

			// The same button rules as in the list view, driven by the adjusted count.
			switch (count)
			{
				case 0:
					m_buttonView.Enabled				= false;
					m_buttonExport.Enabled				= false;
					m_buttonDelete.Enabled				= false;
					m_buttonConnect.Enabled				= false;
					m_buttonChangeLocation.Enabled		= false;
					break;
				case 1:
					m_buttonView.Enabled				= true;
					m_buttonExport.Enabled				= true;
					m_buttonDelete.Enabled				= true;
					m_buttonConnect.Enabled				= false;
					m_buttonChangeLocation.Enabled		= true;
					break;
				default:
					m_buttonView.Enabled				= false;
					m_buttonExport.Enabled				= true;
					m_buttonDelete.Enabled				= true;
					m_buttonConnect.Enabled				= true;
					m_buttonChangeLocation.Enabled		= true;
					break;
			}
			m_buttonImport.Enabled						= true;
		}

		/// <summary>
		/// Cancels every cell edit except in the filter row, so the grids work as read-only views
		/// with usable filters.
		/// </summary>
		private void OnBeforeCellUpdate(object sender, BeforeCellUpdateEventArgs e)
		{
			if (!e.Cell.IsFilterRowCell)
			{
				e.Cancel						= true;
			}
		}

		/// <summary>
		/// Styles the column chooser dialog before it opens. A toolbars manager docked inside it
		/// gives it the Office 2007 frame, and the chooser shows all bands with check boxes in grid
		/// order.
		/// </summary>
		private void OnBeforeColumnChooserDisplayed(object sender, Infragistics.Win.UltraWinGrid.BeforeColumnChooserDisplayedEventArgs e)
		{
			UltraToolbarsManager toolbarsManager		= new UltraToolbarsManager();
			toolbarsManager.Office2007UICompatibility	= true;
			toolbarsManager.FormDisplayStyle			= Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedWithAeroOnWindowsVista;
			toolbarsManager.DockWithinContainer			= e.Dialog;

			// The dialog is fixed at 300 x 500 and disposed when closed.
			e.Dialog.Size								= new System.Drawing.Size(300, 500);
			e.Dialog.DisposeOnClose						= DefaultableBoolean.True;
			e.Dialog.ColumnChooserControl.MultipleBandSupport					= MultipleBandSupport.ShowBandSelectionUI;
			e.Dialog.ColumnChooserControl.Style			= ColumnChooserStyle.AllColumnsAndChildBandsWithCheckBoxes;
			e.Dialog.ColumnChooserControl.ColumnDisplayOrder	= ColumnDisplayOrder.SameAsGrid;
			e.Dialog.ColumnChooserControl.SyncLookWithSourceGrid= true;
		}

		/// <summary>
		/// Uses the measurement ID that the host pushed in through SetActualMeasurement, not the
		/// grid selection; nothing happens while it is empty.
		/// </summary>
		private void OnViewClick(object sender, System.EventArgs e)
		{
			if (m_strActualMeasurementID.Length == 0) return;
			OnLinkModul(ModulIndex.ViewProtocol);
		}
		/// <summary>
		/// Deletes every selected measurement after a confirmation. The question is a different
		/// message for several measurements than for one.
		/// </summary>
		private void OnDeleteClick(object sender, System.EventArgs e)
		{
			if (m_arraySelectedMeasurements.Count == 0) return;

			if (m_arraySelectedMeasurements.Count > 1)
			{
				if (!Error.showQuestion(m_modulPanel, m_rm, 18046)) return;
			}
			else
			{
				if (!Error.showQuestion(m_modulPanel, m_rm, 18002)) return;	
			}
			DalmeRex.Measurement measurement	= new DalmeRex.Measurement(m_database);
			// A failed delete shows an error for that ID, and the loop goes on with the rest.
			for (int i = 0; i < m_arraySelectedMeasurements.Count; i++)
			{
				string measurementID			= (string) m_arraySelectedMeasurements[i];
				if (!measurement.Delete(measurementID))
				{
					Error.showError(m_modulPanel, m_rm, 18003);
				}
			}
			// Both grids are reloaded from the database so that the deleted rows disappear.
			RebuildList();
		}

		/// <summary>
		/// Moves all selected measurements to a system picked in the location dialog. A cancelled
		/// dialog or an empty system ID changes nothing.
		/// </summary>
		private void OnChangeLocationClick(object sender, System.EventArgs e)
		{
			if (m_arraySelectedMeasurements.Count == 0) return;

			SearchLocationDialog dialog			= new SearchLocationDialog(m_database, m_programType, false, SearchLocationType.TypeAll, true);
			if (dialog.ShowDialog() != DialogResult.OK) return;

			string systemID						= dialog.SelectedSystemID;
			if (systemID.Length == 0) return;

			DalmeRex.Measurement measurement	= new DalmeRex.Measurement(m_database);
			for (int i = 0; i < m_arraySelectedMeasurements.Count; i++)
			{
				string measurementID			= (string) m_arraySelectedMeasurements[i];
				// Only the system ID of each measurement record is updated; the grids are reloaded
				// afterwards.
				measurement.UpdateSystemID(measurementID, systemID);
			}
			RebuildList();
		}

		/// <summary>
		/// Combines the selected measurements into one new measurement. It creates the record with
		/// the overall time span, merges the protocol tables of all sources into one protocol file,
		/// and marks each source as a child of the new measurement.
		/// </summary>
		private void OnConnectClick(object sender, System.EventArgs e)
		{
			Config config						= new Config(m_database);
			SearchLocationDialog dialog				= new SearchLocationDialog(m_database, m_programType, false, SearchLocationType.TypeAll, false);
			if (dialog.ShowDialog() != DialogResult.OK) return;	
			m_modulPanel.Refresh(); 
			Cursor.Current						= Cursors.WaitCursor;

			// The target system comes from the dialog. It may be created on the spot (see
			// GetSystemIdToStoreCombinedProtocolIn), and an empty ID stops the combine.
			string strNewSystemId		= GetSystemIdToStoreCombinedProtocolIn(dialog);
			if (strNewSystemId.Length == 0)
			{
				return;
			}

			DalmeRex.Measurement measurement	= new DalmeRex.Measurement(m_database);
			string strNewMeasurementId			= measurement.GetNextMeasurementID();
			// The sentinels make the first parsed time win: begin starts at the largest possible
			// date and end at the smallest. If no source time parses, these sentinel values are
			// what gets stored.
			DateTime dateBegin					= DateTime.MaxValue;
			DateTime dateEnd					= DateTime.MinValue;

			// The type starts at 3000. Each source whose type parses overwrites it, so the last
			// parsable type wins.
			int itype							= 3000;
			for (int j = 0; j < m_arraySelectedMeasurements.Count; j++)
			{
				string measurementID			= (string) m_arraySelectedMeasurements[j];
				FieldList info					= measurement.GetMeasurementDetails(measurementID, config.CheckMeasurementSignature, false);
				try
				{

					DateTime dateValue			= DateTime.MaxValue;
					// Times are parsed with the current culture. A missing or malformed value
					// skips just that field for that source.
					dateValue					= DateTime.Parse(info.GetField("MeasureTime"), DateTimeFormatInfo.CurrentInfo);
					if (dateValue < dateBegin)
					{
						dateBegin				= dateValue;
					}
				}
				catch {}
				try
				{
					DateTime dateValue			= DateTime.MinValue;
					dateValue					= DateTime.Parse(info.GetField("EndTime"), DateTimeFormatInfo.CurrentInfo);
					if (dateValue > dateEnd)
					{
						dateEnd					= dateValue;
					}
				}
				catch {}
				try
				{
					itype						= Convert.ToInt32(info.GetField("Type"));
				}
				catch {}
			}

			
			FieldList fl						= new FieldList();
			fl.AddField("MeasurementID", strNewMeasurementId);
			fl.AddField("SystemID", strNewSystemId);
			fl.AddField("MeasureTime", dateBegin.ToString("G"));
			fl.AddField("EndTime", dateEnd.ToString("G"));
			// Times are written with the "G" pattern of the current culture, the same culture used
			// for parsing above.
			if (m_programType == ProgramType.PTEnergyMonitor)
			{
				// The Energy Monitor program type always stores type "5000"; others store the type
				// found above.
				fl.AddField("Type", "5000");
			}
			else
			{
				fl.AddField("Type", itype.ToString());
			}
			// If the insert fails, the raw error code is shown before the localized error, and
			// nothing else is written.
			DatabaseError err					= measurement.Insert(fl, string.Empty);
			if (err != DatabaseError.EOk)
			{
				MessageBox.Show(err.ToString());
				Error.showError(m_modulPanel, m_rm, 20001);
				return;
			}

			string stringPath					= m_database.Directory;
			CombineProtocol createProtocol		= new CombineProtocol();
			FieldList fieldListTypes			= MeasureTypes.TranslateNames(m_database, m_programType);

			// The combined table starts with only its DateTime column; each source adds its
			// columns before its rows are copied in.
			DataTable dataCombine				= CreateTargetTable();

			for (int i = 0; i < m_arraySelectedMeasurements.Count; i++)
			{
				string measurementID		= (string) m_arraySelectedMeasurements[i];
				FieldList info				= measurement.GetMeasurementDetails(measurementID, config.CheckMeasurementSignature, false);
				string type					= info.GetField("Type");
				// A protocol file is named "M" plus the ID padded to eight digits with zeros, in
				// the database directory. For example, ID "42" gives M00000042.XML.
				string fileName				= stringPath + Path.DirectorySeparatorChar + "M" + measurementID.PadLeft(8, '0') + ".XML";
				DataTable dataTable			= createProtocol.ReadProtocol(fileName, string.Empty,  fieldListTypes.GetField(type));

				// The columns must be synchronized before the rows are inserted, because
				// InsertRowsBelow only copies values whose caption already exists in the combined
				// table.
				SynchronizeColumnLayout(dataCombine, dataTable);
				InsertRowsBelow(dataCombine, dataTable);
			}

			string fileNameNew				= stringPath + Path.DirectorySeparatorChar + "M" + strNewMeasurementId.PadLeft(8, '0') + ".XML";
			// Writes the merged table as the new measurement's protocol file, under the same
			// naming scheme with the new ID.
			createProtocol.WriteProtocol(m_database, dataCombine, fileNameNew, strNewMeasurementId, true);
			//
			// get the end time of the (virtual) measurement
			//
			DateTime endTime					= createProtocol.EndTime;
			// The protocol writer's end time replaces the stored one only when it is later than
			// the latest source end time.
			if (endTime > dateEnd)
			{
				measurement.UpdateEndTime(strNewMeasurementId, endTime);
			}
			//
			// set the parentID
			//
			for (int i = 0; i < m_arraySelectedMeasurements.Count; i++)
			{
				// Each source measurement gets the new ID as its parent ID.
				string measurementID			= (string) m_arraySelectedMeasurements[i];
				measurement.UpdateParentID(measurementID, strNewMeasurementId);
			}

			// The new measurement is reported as the current one before the grids are reloaded.
			OnMeasurementChanged(strNewMeasurementId);
			RebuildList();
			Cursor.Current						= Cursors.Default; 
		}

		/// <summary>
		/// Creates the empty merge target. Column 0 is the time axis, typed DateTime, and every
		/// later column is added by SynchronizeColumnLayout.
		/// </summary>
		static private DataTable CreateTargetTable()
		{
			//
			// create the combine-table with the date-time column set
			//
			DataTable dataCombine			= new DataTable("Combine");
			dataCombine.Columns.Add("DateTime", typeof(System.DateTime)); 
			dataCombine.Columns[0].Caption	= "DateTime";
			return dataCombine;
		}

		// put the rows from dataTable below the rows of dataCombine
		static private void InsertRowsBelow(DataTable dataCombine, DataTable dataTable)
		{
			// Each source row becomes one new row of the combined table. Column 0 is copied by
			// position, and every other value goes to the first combined column whose Caption
			// equals the source caption. A caption with no match is dropped, and combined columns
			// the source lacks stay DBNull.
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				DataRow rowCombine			= dataCombine.NewRow();
				DataRow row					= dataTable.Rows[i];
				rowCombine[0]				= row[0];
				for (int j = 1; j < dataTable.Columns.Count; j++)
				{
					string columnName		= dataTable.Columns[j].Caption;
					for (int k = 0; k < dataCombine.Columns.Count; k++)
					{
						if (dataCombine.Columns[k].Caption == columnName)
						{
							rowCombine[k]	= row[j];
							break;
						}
					}
				}
				dataCombine.Rows.Add(rowCombine);			
			}
		}

		/// <summary>
		/// Adds to the combined table each source caption it does not have yet, as a new string
		/// column named "Column" plus its index, with the caption holding the real name. Source
		/// column 0 is skipped as the time axis. For example, the combined table [DateTime] plus a
		/// source [Time, "P1", "x$special"] gives Column1 "x$special" and Column2 "P1". A second
		/// source [Time, "P2", "P1"] then only adds Column3 "P2".
		/// </summary>
		static private void SynchronizeColumnLayout(DataTable dataCombine, DataTable dataTable)
		{
			//
			// add all special columns first.
			//
			for (int j = 1; j < dataTable.Columns.Count; j++)
			{
				string columnName		= dataTable.Columns[j].Caption;
				// The first pass only handles captions containing "$special", so a source's
				// special columns are placed before its other new columns.
				if (!columnName.Contains("$special"))
				{
					continue;
				}
				int k;
				// The search starts at 1 because column 0 of the combined table is the time axis.
				// If nothing matches, k ends equal to the column count.
				for (k = 1; k < dataCombine.Columns.Count; k++)
				{
					string columnNameCombine	= dataCombine.Columns[k].Caption;
					if (columnName == columnNameCombine)
					{
						break;
					}
				}
				if (k >= dataCombine.Columns.Count)
				{
					int index			= dataCombine.Columns.Count;
					dataCombine.Columns.Add("Column" + index, typeof(System.String));
					dataCombine.Columns[index].Caption = columnName;
				}
			}
			//
			// add all other columns.
			//
			for (int j = 1; j < dataTable.Columns.Count; j++)
			{
				// The second pass adds the remaining captions, in source order.
				string columnName		= dataTable.Columns[j].Caption;
				if (columnName.Contains("$special"))
				{
					continue;
				}
				int k;
				for (k = 1; k < dataCombine.Columns.Count; k++)
				{
					string columnNameCombine	= dataCombine.Columns[k].Caption;
					if (columnName == columnNameCombine)
					{
						break;
					}
				}
				if (k >= dataCombine.Columns.Count)
				{
					int index			= dataCombine.Columns.Count;
					dataCombine.Columns.Add("Column" + index, typeof(System.String));
					dataCombine.Columns[index].Caption = columnName;
				}
			}
		}

		/// <summary>
		/// Returns the system ID chosen in the location dialog. If that ID is "0", a new location
		/// is created through Noname.CreateBothAndGetLocation, and its system ID is returned
		/// instead.
		/// </summary>
		private string GetSystemIdToStoreCombinedProtocolIn(SearchLocationDialog searchLocationDialog)
		{
			string			strNewSystemId			= searchLocationDialog.SelectedSystemID;
			HeatingSystem	heatingSystem			= new HeatingSystem(m_database);
			if(strNewSystemId == "0")
			{
				Noname clpNoName = new Noname(m_database, m_programType);
				strNewSystemId	= clpNoName.CreateBothAndGetLocation(heatingSystem);
			}
			return strNewSystemId;
		}

		/// <summary>
		/// Exports every selected measurement, choosing the format from the extension of the chosen
		/// file name.
		/// </summary>
		private void OnExportClick(object sender, System.EventArgs e)
		{
			SaveFileDialog saveFileDialog			= new SaveFileDialog();
			// Pocket offers only ZIP; other program types offer XLSX, XLS, ZIP and XML, with xls
			// as the default extension.
			if (m_programType == ProgramType.PTPocket)
			{
				saveFileDialog.Filter				= Localize.GetText(m_rm, "ZIPFile")      + " (*.zip)|*.zip";
				saveFileDialog.DefaultExt			= "zip";
			}
			else
			{
				saveFileDialog.Filter				= Localize.GetText(m_rm, "ExcelFile2007") + " (*.xlsx)|*.xlsx|"
														  + Localize.GetText(m_rm, "ExcelFile")      + " (*.xls)|*.xls|"
														  + Localize.GetText(m_rm, "ZIPFile")      + " (*.zip)|*.zip|"
														  + Localize.GetText(m_rm, "XMLFiles.Text") + " (*.xml)|*.xml";
				saveFileDialog.DefaultExt			= "xls";
			}
			// Nothing is written if the save dialog is cancelled.
			if (saveFileDialog.ShowDialog() != DialogResult.OK) return;

			try
			{
				Config config						= new Config(m_database);

				for (int i = 0; i < m_arraySelectedMeasurements.Count; i++)
				{
					string measurementID			= (string) m_arraySelectedMeasurements[i];
					string fileName					= saveFileDialog.FileName;
					// The first measurement uses the chosen name; each later one gets a name from
					// TFile.AddNumberBracketsToFileName, so several exports in one run get
					// separate file names.
					if (i > 0)
					{
						fileName					= TFile.AddNumberBracketsToFileName(fileName);
					}
					// The extension is compared in upper case, so the case the user typed does not
					// matter. XLS and XLSX go to the same exporter, and any other extension is
					// written as a ZIP archive.
					if (fileName.ToUpper().EndsWith(".XML"))
					{
						ImportExportXML.Export(m_database, fileName, measurementID, config.CheckMeasurementSignature, false, null);
					}
					else if (fileName.ToUpper().EndsWith(".XLS"))
					{
						Cursor.Current					= Cursors.WaitCursor; 
						ImportExportXLS.Export(m_programType, m_database, fileName, measurementID, config.CheckMeasurementSignature, false, null);
						Cursor.Current					= Cursors.Default; 
					}
					else if (fileName.ToUpper().EndsWith(".XLSX"))
					{
						Cursor.Current					= Cursors.WaitCursor; 
						ImportExportXLS.Export(m_programType, m_database, fileName, measurementID, config.CheckMeasurementSignature, false, null);
						Cursor.Current					= Cursors.Default; 
					}
					else
					{
						//
						// zip-file
						//
						DalmeRex.Measurement measurement	= new DalmeRex.Measurement(m_database);
						// The archive collects up to four entries: MeasureData.xml, then
						// Formular.xml if there is form data, then HydraSystem.bmp and
						// HydraSystem.xml if the form's files exist. Import reads them in this
						// order.
						string formularID				= measurement.GetFormularID(measurementID);
						FieldList fieldListMeasureData	= new FieldList();
						//
						// write the measurement file as XML
						//
						Formular formular				= new Formular(m_database);
						// fieldListMeasureData is passed to GetFormularDetails, and only its
						// content afterwards decides whether Formular.xml is written.
						FieldList fieldListFormular		= formular.GetFormularDetails(formularID, false, fieldListMeasureData); 
						string fileNameTempMeasureData	= System.IO.Path.GetTempPath() + "$MeasureData$.xml";
						// The measurement is first exported as XML to a fixed temporary file. If
						// that fails, the whole export stops without a message.
						if (!ImportExportXML.Export(m_database, fileNameTempMeasureData, measurementID, config.CheckMeasurementSignature, config.CheckMeasurementSignature, null))
						{
							return;
						}

						Crc32 crc						= new Crc32();
						ZipOutputStream s				= new ZipOutputStream(File.Create(fileName));

						s.SetLevel(9); // 0 - store only to 9 - means best compression

						FileStream fileStreamMeasureData = File.OpenRead(fileNameTempMeasureData);
						// Each entry's bytes are read into a buffer the size of the file. The
						// entry's size and CRC-32 are set from them before PutNextEntry, and the
						// shared Crc32 is reset between entries.
						byte[] bytesMeasureData			= new byte[fileStreamMeasureData.Length];
						fileStreamMeasureData.Read(bytesMeasureData, 0, bytesMeasureData.Length);
						ZipEntry entryMeasureData		= new ZipEntry("MeasureData.xml");
						entryMeasureData.DateTime		= System.DateTime.Now;
						entryMeasureData.Size			= fileStreamMeasureData.Length;
						fileStreamMeasureData.Close();
						crc.Reset();
						crc.Update(bytesMeasureData);
						entryMeasureData.Crc			= crc.Value;
						s.PutNextEntry(entryMeasureData);
						s.Write(bytesMeasureData, 0, bytesMeasureData.Length);

					
						// Formular.xml is a FormData element holding header fields, each prefixed
						// "Header_", followed by the data fields. Empty values are left out, and
						// import tells header from data by that prefix.
						if (fieldListMeasureData.Count > 0)
						{
							//
							// write the formular file as XML
							//
							StringWriter tw					= new StringWriter();
							XmlTextWriter mWriter			= new XmlTextWriter(tw);
							mWriter.Formatting				= System.Xml.Formatting.Indented;
							mWriter.WriteStartDocument();
							mWriter.WriteStartElement("FormData");
							for (int fieldCounter = 0; fieldCounter < fieldListFormular.Count; fieldCounter++)
							{
								string fieldValue			= fieldListFormular.GetField(fieldCounter);
								if (fieldValue.Length > 0)
								{
									mWriter.WriteElementString("Header_" + fieldListFormular.GetFieldName(fieldCounter), fieldValue);
								}
							}
							for (int fieldIndex = 0; fieldIndex < fieldListMeasureData.Count; fieldIndex++)
							{
								string value				= fieldListMeasureData.GetField(fieldIndex);
								if (value.Length > 0)
								{
									mWriter.WriteElementString(fieldListMeasureData.GetFieldName(fieldIndex), value);
								}
							}
							mWriter.WriteEndElement();
							mWriter.WriteEndDocument();
							mWriter.Close();
							string fileNameTempformular		= System.IO.Path.GetTempPath() + "$Formular$.xml";
							StreamWriter sw;  
							try 
							{    
								// The XML built in memory is saved as UTF-8 to a temporary file;
								// if that fails, the export ends silently.
								sw							= new StreamWriter(fileNameTempformular, false, Encoding.UTF8);
								sw.Write(tw.ToString());             
								sw.Close();
							} 
							catch   
							{       
								return; 
							}
							FileStream fileStream			= File.OpenRead(fileNameTempformular);
							byte[] bytes					= new byte[fileStream.Length];
							fileStream.Read(bytes, 0, bytes.Length);
							ZipEntry entry					= new ZipEntry("Formular.xml");

							entry.DateTime					= DateTime.Now;
							entry.Size						= fileStream.Length;
							fileStream.Close();
							crc.Reset();
							crc.Update(bytes);
							entry.Crc						= crc.Value;
							s.PutNextEntry(entry);
							s.Write(bytes, 0, bytes.Length);
							File.Delete(fileNameTempformular);
						}

						//
						// write the image-file
						//
						string     fileNameImage			= m_database.Directory+Path.DirectorySeparatorChar + "T"+formularID.PadLeft(8, '0')+".bmp";
						// Form files are named "T" plus the form ID padded to eight digits, with
						// .bmp for the image and .xml for the system data. Each is added only if
						// it exists.
						if (File.Exists(fileNameImage))
						{
							FileStream fileStreamImage		= File.OpenRead(fileNameImage);
							byte[] bytesImage				= new byte[fileStreamImage.Length];
							fileStreamImage.Read(bytesImage, 0, bytesImage.Length);
							ZipEntry entryImage				= new ZipEntry("HydraSystem.bmp");

							entryImage.DateTime				= DateTime.Now;
							entryImage.Size					= fileStreamImage.Length;
							fileStreamImage.Close();
							crc.Reset();
							crc.Update(bytesImage);
							entryImage.Crc					= crc.Value;
							s.PutNextEntry(entryImage);
							s.Write(bytesImage, 0, bytesImage.Length);
						}

						//
						// write the system-stream-data
						//
						string     fileNameSystem			= m_database.Directory+Path.DirectorySeparatorChar + "T"+formularID.PadLeft(8, '0')+".xml";
						if (File.Exists(fileNameSystem))
						{
							FileStream fileStreamSystem		= File.OpenRead(fileNameSystem);
							byte[] bytesSystem				= new byte[fileStreamSystem.Length];
							fileStreamSystem.Read(bytesSystem, 0, bytesSystem.Length);
							ZipEntry entrySystem			= new ZipEntry("HydraSystem.xml");

							entrySystem.DateTime			= DateTime.Now;
							entrySystem.Size				= fileStreamSystem.Length;
							fileStreamSystem.Close();
							crc.Reset();
							crc.Update(bytesSystem);
							entrySystem.Crc					= crc.Value;
							s.PutNextEntry(entrySystem);
							s.Write(bytesSystem, 0, bytesSystem.Length);
						}
						// Finish writes the archive's central directory before the stream is
						// closed; the temporary measurement file is deleted afterwards.
						s.Finish();
						s.Close();
						File.Delete(fileNameTempMeasureData);
					}
				}
			}
			catch (System.UnauthorizedAccessException)
			{
				// An access error names the target file; any other exception shows a general
				// export error. Either way the remaining measurements are not exported.
				Error.showErrorText(m_rm, 18080, saveFileDialog.FileName);
			}
			catch
			{
				Error.showError(m_rm, 18081);
			}
		}

		/// <summary>
		/// Imports one or more ZIP or XML files into a single system picked once in the location
		/// dialog, then reloads both grids.
		/// </summary>
		private void OnImportClick(object sender, System.EventArgs e)
		{
			VOpenFileDialog openFileDialog		= new VOpenFileDialog();
			openFileDialog.Multiselect			= true;
			openFileDialog.Filter				= Localize.GetText(m_rm, "ZIPFile")      + " (*.zip)|*.zip|"
													+ Localize.GetText(m_rm, "XMLFiles.Text") + " (*.xml)|*.xml";
			if (openFileDialog.ShowDialog() != DialogResult.OK) return;

			SearchLocationDialog dialog			= new SearchLocationDialog(m_database, m_programType, false, SearchLocationType.TypeAll, false);
			if (dialog.ShowDialog() != DialogResult.OK) return;

			// Every chosen file goes to the same system. A failure in any file shows an error and
			// ends the whole import without reloading the grids.
			foreach (string fileName in openFileDialog.FileNames)
			{
				try
				{
					string formularID			= null;
					// An XML file is imported directly; any other file is read as a ZIP archive.
					if (fileName.ToUpper().EndsWith(".XML"))
					{
						ImportExportXML.Import(m_database, m_rm, fileName, dialog.SelectedSystemID);
					}
					else
					{
						// The name of the older archive format: the zip file's own name with .XML,
						// upper-cased to match the entry names. For example, "Data.zip" gives
						// "DATA.XML".
						string stringFileName		= Path.GetFileName(fileName).Trim().ToUpper().Replace(".ZIP", ".XML");

						bool okFile					= false;
						string measurementID		= null;
						ZipInputStream s			= new ZipInputStream(File.OpenRead(fileName));
						ZipEntry theEntry;
						// Each entry is extracted to the same temporary file, handled according to
						// its upper-cased name, and then deleted before the next entry.
						while ((theEntry = s.GetNextEntry()) != null)
						{
							string entryFileName	= Path.GetFileName(theEntry.Name).ToUpper().Trim();
							string fileNameTempMeasureData	= Path.GetTempPath() + "$zip$";
							//
							// extract from zip
							//
							const Int32 bufferSize = 2048;  // buffer size 2k it doesn't matter much, since we're 
															// reading from a already buffered stream. 
															// if this was a stream of the local net there might be 
															// a bigger impact
							using (FileStream fileStreamMeasureData = new FileStream(fileNameTempMeasureData, FileMode.Create))
							{
								Byte[] buffer			= new Byte[bufferSize];
								while( true ) 
								{
									// Reading from the zip stream returns the current entry's
									// data, and 0 at the end of that entry.
									int read			= s.Read(buffer, 0, buffer.Length);

									if(read > 0) 
									{
										fileStreamMeasureData.Write(buffer, 0, read);
									} 
									else 
									{
										break;
									} 
								}
							}
							bool ok					= false;
							// The measurement entry, under the new or the legacy name, is imported
							// into the chosen system. Its new measurement ID is kept for the
							// entries that follow.
							if (entryFileName == "MEASUREDATA.XML" || entryFileName == stringFileName)
							{
								//
								// the old zip-format stored the data in the file with the name of the zip-file with extension .xml
								// the new format stores them in MeasureData.xml
								//
								measurementID		= ImportExportXML.Import(m_database, m_rm, fileNameTempMeasureData, dialog.SelectedSystemID);
								okFile				= true;
								ok					= true;
							}
							// Formular.xml is handled only after a measurement entry has been
							// imported, so the entry order in the archive matters; export writes
							// them in that order.
							if (entryFileName == "FORMULAR.XML" && measurementID != null)
							{
								FieldList headerAndDataList	= new FieldList();
								StreamReader reader		= new StreamReader(fileNameTempMeasureData);
								string formularXml		= reader.ReadToEnd();
								reader.Close();
								string elementValue		= string.Empty;
								StringReader textStream	= new StringReader(formularXml);
								XmlTextReader textReader = new XmlTextReader(textStream);
								textReader.DtdProcessing = DtdProcessing.Ignore;
								// A flat parse: each text node is remembered, and each closing tag
								// adds its name with the last text. The closing FormData tag
								// therefore adds an entry with an empty value.
								while (textReader.Read())
								{
									XmlNodeType nodeType = textReader.NodeType;
									switch (nodeType)
									{
										case XmlNodeType.Text:
										{
											elementValue	= textReader.Value;
											break;
										}
										case XmlNodeType.EndElement:
										{
											headerAndDataList.AddField(textReader.Name, elementValue);
											elementValue	= string.Empty;
											break;
										}

									}
								}
								textReader.Close();

								// The data list keeps only the fields without the "Header_"
								// prefix; the header fields only choose the template, name and
								// date.
								FieldList dataList		= new FieldList();
								for (int fieldCounter = 0; fieldCounter < headerAndDataList.Count; fieldCounter++)
								{
									string name		= headerAndDataList.GetFieldName(fieldCounter);
									if (!name.StartsWith("Header_"))
									{
										dataList.AddField(name, headerAndDataList.GetField(fieldCounter));
									}
								}
								Formular		formular	= new Formular(m_database);
								// With a stored template, its name and date come from the header.
								// Header_Datum is parsed with the current culture, and a bad value
								// throws into the general import error.
								string			strTemplate	= headerAndDataList.GetField("Header_Template");
								string			strName		= "Import";
								DateTime		date		= DateTime.Today;
								if (strTemplate.Length > 0)
								{
									strName					= headerAndDataList.GetField("Header_Name");
									date					= DateTime.Parse(headerAndDataList.GetField("Header_Datum"));
								}
								else
								{
									// Without a template header, a fixed template is used with the
									// name "Import" and today's date.
									strTemplate				= "Datenblatt Energiemonitor";
								}
								formularID					= formular.Create(strTemplate,
									strName, date);
								formular.WriteData(formularID, dataList); 
								DalmeRex.Measurement	measurement	= new DalmeRex.Measurement(m_database);
								// The new form is linked to the imported measurement.
								measurement.UpdateFormularID(measurementID, formularID);
								ok					= true;
							}
							if (entryFileName == "HYDRASYSTEM.XML")
							{
								//
								// write the system-stream-data
								//
								if (formularID != null)
								{
									// The system data and image entries are copied under the new
									// form's "T"-prefixed file names, and only once a form was
									// created from an earlier entry. Without one they are still
									// counted as handled.
									string     fileNameSystem	= m_database.Directory+Path.DirectorySeparatorChar + "T"+formularID.PadLeft(8, '0')+".xml";
									File.Copy(fileNameTempMeasureData, fileNameSystem, true);
								}
								ok					= true;
							}
							if (entryFileName == "HYDRASYSTEM.BMP")
							{
								//
								// write the image-file
								//
								if (formularID != null)
								{
									string     fileNameImage	= m_database.Directory+Path.DirectorySeparatorChar + "T"+formularID.PadLeft(8, '0')+".bmp";
									File.Copy(fileNameTempMeasureData, fileNameImage, true);
								}
								ok					= true;
							}
							File.Delete(fileNameTempMeasureData);
	
							// An entry that no branch handled is reported by name, and the import
							// goes on.
							if (!ok)
							{
								Error.showInfoText(m_modulPanel, m_rm, 18066, entryFileName);
							}
						}
						s.Close();
						// An archive without any measurement entry shows an error.
						if (!okFile)
						{
							Error.showError(m_modulPanel, m_rm, 18065);
						}
					}
				}
				catch (System.UnauthorizedAccessException)
				{
					Error.showErrorText(m_rm, 18080, fileName);
					return;
				}
				catch
				{
					Error.showError(m_rm, 18082);
					return;
				}
			}
			// Both grids are reloaded once, after all files have been imported.
			RebuildList();
		}
		
		/// <summary>
		/// Binds the flat grid to a data set holding one row per measurement, joined with its
		/// system and customer.
		/// </summary>
		private void FillList()
		{
			if (m_ultraGridList == null) return;

			string stringCustomerID							= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Plant.Text" : "Column.CustomerID.Text"));
			string stringCustomerIDShown					= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.PlantShown.Text" : "Column.CustomerIDShown.Text"));
			string stringSystemID							= Localize.GetText(m_rm, "Column.SystemID.Text");
			string stringMeasurementID						= Localize.GetText(m_rm, "Column.MeasurementID.Text");
			string stringTableCustomer						= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Folders.Text" : "Label.Customers.Text"));

			DataSet dataSet						= new DataSet();
			System.Data.Common.DbDataAdapter adapterList	= m_database.CreateDbDataAdapter();
			// Implicit inner joins: a measurement appears only if its system exists and that
			// system's customer exists.
			string strCommandText				= "SELECT Measurement.MeasurementID, System.CustomerID, Customer.CustomerIDShown, Customer.LastName, Customer.FirstName, Measurement.SystemID, System.SystemIDShown, System.Identifier, System.Street, System.City, System.ZIPCode,  Measurement.MeasureTime, Measurement.EndTime, Measurement.Type, Measurement.Remark FROM Measurement, System, Customer ";
			strCommandText						+= " WHERE Measurement.SystemID = System.SystemID AND Customer.CustomerID = System.CustomerID";
			adapterList.SelectCommand			= m_database.CreateDbCommand(strCommandText);
			// The table mapping renames every database column to its localized caption, and names
			// the table with the localized customers or folders label. All grid column lookups by
			// caption depend on these names.
			adapterList.TableMappings.AddRange(new DataTableMapping[]{
				new DataTableMapping(stringTableCustomer, stringTableCustomer, 
				new DataColumnMapping[]{new DataColumnMapping("MeasurementID", stringMeasurementID),
					new DataColumnMapping("CustomerID", stringCustomerID),
					new DataColumnMapping("CustomerIDShown", stringCustomerIDShown),
					new DataColumnMapping("FirstName", Localize.GetText(m_rm, "Column.FirstName.Text")),
					new DataColumnMapping("LastName", Localize.GetText(m_rm, "Column.LastName.Text")),
					new DataColumnMapping("Street", Localize.GetText(m_rm, "Column.Street.Text")),
					new DataColumnMapping("SystemID", stringSystemID),
					new DataColumnMapping("SystemIDShown", Localize.GetText(m_rm, "Column.SystemIDShown.Text")),
					new DataColumnMapping("Identifier", Localize.GetText(m_rm, "Column.Identifier.Text")),
					new DataColumnMapping("ZIPCode", Localize.GetText(m_rm, "Column.ZIPCode.Text")),
					new DataColumnMapping("City", Localize.GetText(m_rm, "Column.City.Text")),
					new DataColumnMapping("MeasureTime", Localize.GetText(m_rm, "Column.MeasureTime.Text")),
					new DataColumnMapping("EndTime", Localize.GetText(m_rm, "Column.EndTime.Text")),
					new DataColumnMapping("Type", Localize.GetText(m_rm, "Column.Type.Text")),
					new DataColumnMapping("Remark", Localize.GetText(m_rm, "Column.Remark.Text"))})});
			// Replacing DataSource rebinds the grid, which is how RebuildList refreshes the list.
			adapterList.Fill(dataSet, stringTableCustomer);
			m_ultraGridList.DataSource			= dataSet;
		}

		/// <summary>
		/// Binds the tree grid to a data set of three tables (customers, systems, measurements)
		/// linked by two relations, which the grid shows as bands 0, 1 and 2.
		/// </summary>
		private void FillTree()
		{
			if (m_ultraGridTree == null) return;

			string stringCustomerID							= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Plant.Text" : "Column.CustomerID.Text"));
			string stringCustomerIDShown					= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.PlantShown.Text" : "Column.CustomerIDShown.Text"));
			string stringSystemID							= Localize.GetText(m_rm, "Column.SystemID.Text");
			string stringMeasurementID						= Localize.GetText(m_rm, "Column.MeasurementID.Text");
			string stringTableCustomer						= Localize.GetText(m_rm, (m_programType == ProgramType.PTKimo ? "Label.Folders.Text" : "Label.Customers.Text"));

			string strColumn					= "CustomerID, CustomerIDShown, Title, FirstName, LastName, AddName, Street,";
			// ZIP code and city are selected in the order of the address convention; the captions
			// come from the mapping either way.
			if (Address.IsZIPBeforeCity())
			{
				strColumn						+= "ZIPCode, City";
			}
			else
			{
				strColumn						+= "City, ZIPCode";
			}
			strColumn							+= ", Phone, Fax, Email, Remark";
			DataSet dataSet						= new DataSet();
			System.Data.Common.DbDataAdapter adapterCustomer= m_database.CreateDbDataAdapter();
			// Every customer is loaded, including those without systems or measurements.
			adapterCustomer.SelectCommand		= m_database.CreateDbCommand("SELECT " + strColumn + " FROM Customer");	
			adapterCustomer.TableMappings.AddRange(new DataTableMapping[]{
				  new DataTableMapping(stringTableCustomer, stringTableCustomer, 
				  new DataColumnMapping[]{new DataColumnMapping("CustomerID", stringCustomerID),
											   new DataColumnMapping("CustomerIDShown", stringCustomerIDShown),
											   new DataColumnMapping("Title", Localize.GetText(m_rm, "Column.Title.Text")),
											   new DataColumnMapping("FirstName", Localize.GetText(m_rm, "Column.FirstName.Text")),
											   new DataColumnMapping("LastName", Localize.GetText(m_rm, "Column.LastName.Text")),
											   new DataColumnMapping("AddName", Localize.GetText(m_rm, "Column.AddName.Text")),
											   new DataColumnMapping("Street", Localize.GetText(m_rm, "Column.Street.Text")),
											   new DataColumnMapping("ZIPCode", Localize.GetText(m_rm, "Column.ZIPCode.Text")),
											   new DataColumnMapping("City", Localize.GetText(m_rm, "Column.City.Text")),
											   new DataColumnMapping("Phone", Localize.GetText(m_rm, "Column.Phone.Text")),
											   new DataColumnMapping("Fax", Localize.GetText(m_rm, "Column.Fax.Text")),
											   new DataColumnMapping("Email", Localize.GetText(m_rm, "Column.Email.Text")),
											   new DataColumnMapping("Remark", Localize.GetText(m_rm, "Column.Remark.Text"))})});
			adapterCustomer.Fill(dataSet, stringTableCustomer);

			System.Data.Common.DbDataAdapter adapterHeatingSystem= m_database.CreateDbDataAdapter();
			// Systems carry the customer ID, which is mapped to the same caption as in the
			// customer table so the relation can join them.
			string strColumn2					= "CustomerID, SystemID, SystemIDShown, Identifier, Street, ";
			if (Address.IsZIPBeforeCity())
			{
				strColumn2						+= "ZIPCode, City";
			}
			else
			{
				strColumn2						+= "City, ZIPCode";
			}
			strColumn2							+= ", ContactPerson, Phone, Fax, Mobile, Email";
			adapterHeatingSystem.SelectCommand	= m_database.CreateDbCommand("SELECT " + strColumn2 + " FROM System");
			adapterHeatingSystem.TableMappings.AddRange(new DataTableMapping[]{
				  new DataTableMapping("System", "System", 
				  new DataColumnMapping[]{new DataColumnMapping("CustomerID", stringCustomerID),
											  new DataColumnMapping("CustomerIDShown", stringCustomerIDShown),
											  new DataColumnMapping("SystemID", stringSystemID),
											  new DataColumnMapping("SystemIDShown", Localize.GetText(m_rm, "Column.SystemIDShown.Text")),
											  new DataColumnMapping("Identifier", Localize.GetText(m_rm, "Column.Identifier.Text")),
											  new DataColumnMapping("Street", Localize.GetText(m_rm, "Column.Street.Text")),
											  new DataColumnMapping("ZIPCode", Localize.GetText(m_rm, "Column.ZIPCode.Text")),
											  new DataColumnMapping("City", Localize.GetText(m_rm, "Column.City.Text")),
											  new DataColumnMapping("ContactPerson", Localize.GetText(m_rm, "Column.AddName.Text")),
											  new DataColumnMapping("Phone", Localize.GetText(m_rm, "Column.Phone.Text")),
											  new DataColumnMapping("Fax", Localize.GetText(m_rm, "Column.Fax.Text")),
											  new DataColumnMapping("Email", Localize.GetText(m_rm, "Column.Email.Text")),
											  new DataColumnMapping("Remark", Localize.GetText(m_rm, "Column.Remark.Text"))})});
			adapterHeatingSystem.Fill(dataSet, "System");

			// Measurements carry the system ID, which links them to band 1.
			string strColumn3					= "SystemID, MeasurementID, MeasureTime, EndTime, Type, Remark";
			System.Data.Common.DbDataAdapter adapterMeasurement= m_database.CreateDbDataAdapter();
			adapterMeasurement.SelectCommand		= m_database.CreateDbCommand("SELECT " + strColumn3 + " FROM Measurement");
			adapterMeasurement.TableMappings.AddRange(new DataTableMapping[]{
				  new DataTableMapping("Measurement", "Measurement", 
				  new DataColumnMapping[]{new DataColumnMapping("MeasurementID", stringMeasurementID),
											  new DataColumnMapping("SystemID", stringSystemID),
											  new DataColumnMapping("MeasureTime", Localize.GetText(m_rm, "Column.MeasureTime.Text")),
											  new DataColumnMapping("EndTime", Localize.GetText(m_rm, "Column.EndTime.Text")),
											  new DataColumnMapping("Type", Localize.GetText(m_rm, "Column.Type.Text")),
											  new DataColumnMapping("Remark", Localize.GetText(m_rm, "Column.Remark.Text"))})});
			adapterMeasurement.Fill(dataSet, "Measurement");
			// The relations are named after localized tab texts and join on the localized caption
			// columns. Adding a relation needs the parent values to be unique, and it needs every
			// child value to have a parent.
			dataSet.Relations.Add(Localize.GetText(m_rm, "Tab.Locations.Text"   ), dataSet.Tables[stringTableCustomer].Columns[stringCustomerID], dataSet.Tables["System"].Columns[stringCustomerID]);
			dataSet.Relations.Add(Localize.GetText(m_rm, "Tab.MeasurementList.Text"), dataSet.Tables["System"].Columns[stringSystemID], dataSet.Tables["Measurement"].Columns[stringSystemID]);
			m_ultraGridTree.DataSource			= dataSet;
		}

		/// <summary>
		/// Reloads both views from the database; a grid that has not been built yet is skipped
		/// inside its fill method.
		/// </summary>
		private void RebuildList()
		{
			FillList();
			FillTree();
		}

		/// <summary>
		/// Builds a grid the first time its tab is selected; later selections reuse it.
		/// </summary>
		private void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			if (e.Tab == m_tabPageList)
			{
				if (m_ultraGridList == null)
				{
					ActivateListView();
				}
			}
			if (e.Tab == m_tabPageGrid)
			{
				if (m_ultraGridTree == null)
				{
					ActivateTreeView();
				}
			}
		}

		/// <summary>
		/// When a user deletes rows in a grid, the request goes through OnDeleteClick with its
		/// confirmation and database delete. The grid's own removal is cancelled, since reloading
		/// the grids removes the rows anyway.
		/// </summary>
		private void OnBeforeRowsDeleted(object sender, Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventArgs e)
		{
			OnDeleteClick(this, System.EventArgs.Empty);
			e.Cancel						= true;
		}
 
		/// <summary>
		/// Pressing Enter in a grid works like the View button and marks the key as handled.
		/// </summary>
		private void OnKey(object sender, System.Windows.Forms.KeyEventArgs e)
		{
 			if (e.KeyCode == Keys.Return)
			{
				OnViewClick(sender, System.EventArgs.Empty);
				e.Handled					= true;
			}
		}
	}
}
