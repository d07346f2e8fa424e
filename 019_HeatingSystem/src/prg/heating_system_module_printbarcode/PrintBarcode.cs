/*
 * Shows a module page where the user filters heating systems joined with their customers, checks
 * rows in a list, and then prints or previews barcode labels or exports the checked rows to an
 * Excel workbook. Each checked row gets one label per copy, placed on a grid of cells laid out on
 * a chosen paper size. Activate builds the controls and loads the list, and OnResize lays them
 * out. The settings mask sets the grid size, paper and font, and OnSettingsChanged stores them in
 * the config. Print and preview work out the page count, collect the checked texts and set shared
 * label and page counters, which PrintPage then advances across successive page callbacks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

using System.Runtime.InteropServices;
using Obbera.UI.Errors;
using System.Resources;
using ElnoRex.Obbera330General;
using Infragistics.Documents.Excel;
using ExcelExporter = Obbera.Modul.Customer.ExcelExporter;

namespace Obbera.Modul.HeatingSystem
{ 
	/// <summary>
	/// Module plugged into the host through the Interface base; the host calls ShowModul and
	/// IsEnabled to offer it, Activate to build its page and Deactivate to tear it down.
	/// </summary>
	public class PrintBarcode : Interface
	{
		/// <summary>
		/// GDI device capability indices passed to GetDeviceCaps in PrintPage to read the printer's
		/// physical offset, in device pixels, of the printable area from the sheet edge.
		/// </summary>
		private const		int				PHYSICALOFFSETX = 112;
		private const		int				PHYSICALOFFSETY = 113;
		/// <summary>
		/// Subitem index whose text becomes the barcode content for each checked row in
		/// GetNumberOfSelectedItems.
		/// </summary>
		private const		int				m_iColLocation = 5;//Spalte Location in der DataList
		
		private	ResourceManager				m_rm;
		private	Database					m_database;
		private	Panel						m_modulPanel;
		private	TDataList					m_dataSelected;
		private	TEntryMask					m_entrySettings;
		private	LabelSelectBox				m_selectBox;
		private	TInfoBox					m_infoBox;	
		private	TButtonX					m_buttonPrint;
		private TButtonX					m_buttonPreview;
		private TButtonX					m_buttonSelectAll;
		private	TButtonX					m_buttonDeselectAll;
		private TButtonX                    m_buttonExportSelected;

		/// <summary>
		/// Upper bounds for the numeric settings; the print, preview and settings handlers reject
		/// grids outside 1..MaxCols by 1..MaxLines.
		/// </summary>
		private const		int				MaxCols = 9;
		private const		int				MaxLines = 19;
		private const		int				MaxCopies = 9;

		/// <summary>
		/// Paper size in tenths of a millimetre, since PrintPage divides by 254 (tenths of a mm per
		/// inch) when converting to pixels; set by GetPaperSize.
		/// </summary>
		private				int				m_iPaperWidth;
		private				int				m_iPaperHeight;
		/// <summary>
		/// Margin in tenths of a mm kept free at both top and bottom of the sheet; PrintPage
		/// subtracts it twice from the height before dividing it into lines.
		/// </summary>
		private				int				m_iOffsetTop;

		/// <summary>
		/// During printing this counts pages as they are rendered (0-based) and is compared with
		/// m_iLastPage to decide whether another page follows.
		/// </summary>
		private				int				m_iFirstPage;
		private             int				m_iLastPage;
		/// <summary>
		/// Running slot index over the whole print run; slots with a negative index are left blank,
		/// which is how the first m_selectBox.FirstLabel cells of the first page are skipped.
		/// </summary>
		private				int				m_iLabel;
		/// <summary>
		/// Barcode texts of the checked rows in list order, rebuilt by GetNumberOfSelectedItems
		/// before every print or preview and read by PrintPage.
		/// </summary>
		private				string[]		m_strSelectedLocations;

		/// <summary>
		/// Win32 GetDeviceCaps, called with the printer's device context handle to read a single
		/// capability value.
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(
					int hdc, // handle to DC
					int capindex // index of capability
				);

		/// <summary>
		/// Starts with DIN A4 dimensions (210 × 297 mm) and no margin until GetPaperSize applies
		/// the configured paper.
		/// </summary>
		public PrintBarcode() : base()
		{
			m_iPaperWidth = 2100;
			m_iPaperHeight = 2970;
			m_iOffsetTop = 0;
			m_rm = new ResourceManager("Obbera.Modul.HeatingSystem.ModulHeatingSystem", GetType().Assembly);
		}

        /// <summary>
        /// The module is offered only when the user holds the Print right, the program type is not
        /// ObberaOrbit and the config reports IsObbera330; otherwise it stays hidden.
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			if ((userRights & UserRights.Print) == UserRights.None) return false;

			if (programType == ProgramType.ObberaOrbit) return false;

			if (config.IsObbera330) return true;
			return false;
		}

		public override string GetCategory()
		{
			return Localize.GetText(m_rm, "CategorySystem");
		}

		public override string GetName()
		{
			return Localize.GetText(m_rm, "NamePrintBarcode");
		}

		public override int GetIndex()
		{
			return 140;
		}

		public override Bitmap GetBitmap()
		{
			return (Bitmap)m_rm.GetObject("Barcode32");
		}

		public override Bitmap GetSmallBitmap()
		{
			return (Bitmap)m_rm.GetObject("Barcode16");
		}

		/// <summary>
		/// Enabled only while at least one printer is installed, because printing and preview both
		/// need a PrintDocument with a printer.
		/// </summary>
		public override bool IsEnabled()
		{
			return (PrinterSettings.InstalledPrinters.Count > 0);
		}

		/// <summary>
		/// Builds the whole page on the given panel and returns RunningEntry. The order matters:
		/// the filter text boxes must exist before FillLocations runs, m_selectBox before
		/// GetPaperSize, and every control before the first OnResize call, since these read them.
		/// </summary>
		public override int Activate(Panel panel, Database database)
		{
			m_database = database;
			Config config = new Config(m_database);

			panel.SuspendLayout();
			m_modulPanel = panel;
			//Init OnModulHeader
			base.OnModulHeader(Localize.GetText(m_rm, "HeaderPrintBarcode"));

			//creating Buttons
			m_buttonSearch = new TButtonX(m_rm, "SearchSystem");
			// The search button reloads the list using the current filter boxes.
			m_buttonSearch.Click += this.FillLocations;

			m_labelCustomerID = new TLabel();
			m_labelCustomerID.Text = Localize.GetText(m_rm, "Label.CustomerID.Text");
			m_textCustomerID = new TTextBox();
			m_textCustomerID.Width = m_buttonSearch.Width;

			m_labelCustomerName = new TLabel();
			m_labelCustomerName.Text = Localize.GetText(m_rm, "Label.CustomerName.Text");
			m_textCustomerName = new TTextBox();
			m_textCustomerName.Width = m_buttonSearch.Width;

			m_labelSystemID = new TLabel();
			m_labelSystemID.Text = Localize.GetText(m_rm, "Label.SystemID.Text");
			m_textSystemID = new TTextBox();
			m_textSystemID.Width = m_buttonSearch.Width;

            m_labelSystemName = new TLabel();
            m_labelSystemName.Text = Localize.GetText(m_rm, "Label.SystemName.Text");
            m_textSystemName = new TTextBox();
            m_textSystemName.Width = m_buttonSearch.Width;


			//creating TDataList
			m_dataSelected = new TDataList();

			// CheckBox aktivieren
			m_dataSelected.CheckBoxes = true;

			//
			// m_dataSelected
			//

			m_dataSelected.Hide();
			// Columns are bound to the result fields of the query in FillLocations; width 0
			// appears for the internal ID columns next to their shown variants.
			m_dataSelected.AddColumn(m_rm, "Selected", -8, "Selection", TColumnOrder.Alphabet);
			m_dataSelected.AddColumn(m_rm, "CustomerID", 0, "CustomerID", TColumnOrder.Alphabet);
			m_dataSelected.AddColumn(m_rm, "CustomerIDShown", -12, "CustomerIDShown", TColumnOrder.Alphabet);
			m_dataSelected.AddColumn(m_rm, "CustomerName", -14, "LastName", TColumnOrder.Alphabet);
			m_dataSelected.AddColumn(m_rm, "SystemID", 0, "SystemID", TColumnOrder.Alphabet);
			m_dataSelected.AddColumn(m_rm, "SystemIDShown", -12, "SystemIDShown", TColumnOrder.Alphabet);
			m_dataSelected.AddColumn(m_rm, "Description", -14, "Identifier", TColumnOrder.Alphabet);
			m_dataSelected.AddColumn(m_rm, "Street", -14, "Street", TColumnOrder.Alphabet);
			// ZIP and city columns are ordered to match the local address convention.
			if (Address.IsZIPBeforeCity())
			{
				m_dataSelected.AddColumn(m_rm, "ZIPCode", -8, "ZIPCode", TColumnOrder.Alphabet);
				m_dataSelected.AddColumn(m_rm, "City", -14, "City", TColumnOrder.Alphabet);
			}
			else
			{
				m_dataSelected.AddColumn(m_rm, "City", -14, "City", TColumnOrder.Alphabet);
				m_dataSelected.AddColumn(m_rm, "ZIPCode", -8, "ZIPCode", TColumnOrder.Alphabet);
			}
			m_dataSelected.OrderColumn = "SystemID";
			// Loads the list once with empty filters, which means the unfiltered join of all
			// systems with their customers.
			this.FillLocations(this, EventArgs.Empty);
			m_modulPanel.Controls.Add(m_dataSelected);

			//event Handler of TDataList
			m_dataSelected.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);

			//focus machen
			m_dataSelected.Focus();


			//TEntryMask for Settings
			string strPaper = config.BarcodePaper;
			// With no stored paper, US English (LCID 1033) defaults to Legal and every other
			// culture to DIN A4.
			if (strPaper.Length == 0)
			{
				if (System.Globalization.CultureInfo.CurrentCulture.LCID == 1033)
					strPaper = Localize.GetText(m_rm, "Size.Legal.Text");
				else
					strPaper = Localize.GetText(m_rm, "Size.DINA4.Text");
			}

			FieldList fieldList = new FieldList();
			fieldList.AddField("Company", config.OwnerCompany);
			// Copies always starts at 1 and is never read from or written to the config; lines,
			// columns and font size come from it.
			fieldList.AddField("Copies", "1");
			fieldList.AddField("Lines", config.BarcodeLines.ToString());
			fieldList.AddField("Columns", config.BarcodeColumns.ToString());
			fieldList.AddField("FontSize", config.BarcodeFontSize.ToString());
			fieldList.AddField("PaperSize", strPaper);

			m_entrySettings = new TEntryMask();
			m_entrySettings.Hide();
			m_entrySettings.AddLineText(m_rm.GetString("Label.Company.Text"), "Company", 200, 64);

			// These localized names are the same strings GetPaperSize compares against, so each
			// entry here needs a matching branch there.
			string[] strlPaperSizes = new string[10];
			strlPaperSizes[0] = Localize.GetText(m_rm, "Size.Letter.Text");
			strlPaperSizes[1] = Localize.GetText(m_rm, "Size.Legal.Text");
			strlPaperSizes[2] = Localize.GetText(m_rm, "Size.Executive.Text");
			strlPaperSizes[3] = Localize.GetText(m_rm, "Size.Zweckform3659.Text");
			strlPaperSizes[4] = Localize.GetText(m_rm, "Size.DINA4.Text");
			strlPaperSizes[5] = Localize.GetText(m_rm, "Size.DINA5.Text");
			strlPaperSizes[6] = Localize.GetText(m_rm, "Size.DINA5L.Text");
			strlPaperSizes[7] = Localize.GetText(m_rm, "Size.DINA6.Text");
			strlPaperSizes[8] = Localize.GetText(m_rm, "Size.DINA6L.Text");
			strlPaperSizes[9] = Localize.GetText(m_rm, "Size.Dymo99012.Text");
			m_entrySettings.AddLineCombo(m_rm.GetString("Label.PaperSize.Text"), "PaperSize", 200, 64, strlPaperSizes, false);
			
			m_entrySettings.AddLineNumericUpDown(m_rm.GetString("Label.Columns.Text"), "Columns", 60, 1, MaxCols);
			m_entrySettings.AddLineNumericUpDown(m_rm.GetString("Label.Lines.Text"), "Lines", 60, 1, MaxLines);
			m_entrySettings.AddLineNumericUpDown(m_rm.GetString("Label.Copies.Text"), "Copies", 60, 1, MaxCopies);
			// Font size is limited to 4..100 by the spinner; OnSettingsChanged stores it in the
			// config, where PrintPage reads it.
			m_entrySettings.AddLineNumericUpDown(m_rm.GetString("Label.FontSize.Text"), "FontSize", 60, 4, 100);
			m_entrySettings.Fill(fieldList);
			
			//event Handler of TEntryMask
			m_entrySettings.TextChanged += new System.EventHandler(this.OnSettingsChanged);

			m_modulPanel.Controls.Add(m_entrySettings);

			//creating the Label Select Box
			m_selectBox = new LabelSelectBox();
			m_selectBox.Hide();
			// Printing starts at the first cell by default; the user can move it in the select box
			// to reuse a partly used sheet.
			m_selectBox.FirstLabel = 0;

			m_selectBox.Columns = config.BarcodeColumns;
			m_selectBox.Lines = config.BarcodeLines;

			m_modulPanel.Controls.Add(m_selectBox);

			//GetPaperSize
			GetPaperSize(strPaper);

			//Creating Infobox
			m_infoBox = new TInfoBox();
			m_infoBox.Text = Localize.GetText(m_rm, "Infobox.SelectLabel.Text");
			m_modulPanel.Controls.Add(m_infoBox);

			//create the Buttons
			m_buttonPrint = new TButtonX(m_rm, "PrintBarcodes");
			// Print and preview stay disabled until OnItemCheck sees a checked row; export
			// likewise starts disabled.
			m_buttonPrint.Enabled = false;
			m_buttonPrint.Click += this.OnPrintButtonClick;

			m_buttonPreview = new TButtonX(m_rm, "Preview");
			m_buttonPreview.Enabled = false;
			m_buttonPreview.Click += this.OnPreviewButtonClick;

			m_buttonSelectAll = new TButtonX(m_rm, "SelectAll");
			m_buttonSelectAll.Click += new System.EventHandler(this.OnSelectAllClicked);

			m_buttonDeselectAll = new TButtonX(m_rm, "DeselectAll");
			m_buttonDeselectAll.Click += new System.EventHandler(this.OnDeselectAllClicked);

			m_buttonExportSelected = new TButtonX(m_rm, "ExportSystems");
			m_buttonExportSelected.Click += new EventHandler(OnExportSelected);
			m_buttonExportSelected.Enabled = false;
			//Align Objects
			OnResize(this, null);

			//OnResize
			m_modulPanel.Resize += new System.EventHandler(this.OnResize);
				
			// Layout is resumed before the filter controls and buttons are added, so those
			// additions lay out immediately.
			panel.ResumeLayout();

			m_modulPanel.Controls.Add(m_buttonSearch);
			m_modulPanel.Controls.Add(m_labelCustomerID);
			m_modulPanel.Controls.Add(m_textCustomerID);
			m_modulPanel.Controls.Add(m_labelCustomerName);
			m_modulPanel.Controls.Add(m_textCustomerName);
			m_modulPanel.Controls.Add(m_labelSystemID);
			m_modulPanel.Controls.Add(m_textSystemID);
			m_modulPanel.Controls.Add(m_labelSystemName);
			m_modulPanel.Controls.Add(m_textSystemName);

			m_dataSelected.Show();
			m_entrySettings.Show();
			m_selectBox.Show();

			m_modulPanel.Controls.Add(m_infoBox);
			m_modulPanel.Controls.Add(m_buttonPrint);
			m_modulPanel.Controls.Add(m_buttonPreview);
			m_modulPanel.Controls.Add(m_buttonSelectAll);
			m_modulPanel.Controls.Add(m_buttonDeselectAll);
			m_modulPanel.Controls.Add(m_buttonDeselectAll);
			m_modulPanel.Controls.Add(m_buttonExportSelected);

			return (int)ModulRunStates.RunningEntry;
		}

        /// <summary>
        /// Lets the exporter ask for a target first and stops if that dialog is not confirmed. It
        /// then writes the list's visible rows, limited by RowExportType.SelectedRow, into a new
        /// workbook sheet and saves it.
        /// </summary>
        private void OnExportSelected(object sender, EventArgs e)
        {
            ExcelExporter exporter = new ExcelExporter();
            if (exporter.Init() != DialogResult.OK)
                return;
            Infragistics.Documents.Excel.Workbook workbook = exporter.CreateWorkbook();
            workbook.Worksheets.Add("obbera");
            m_dataSelected.ExportVisibleEntries(workbook, "SystemID", RowExportType.SelectedRow);
            exporter.SaveWorkbook();
        }

		/// <summary>
		/// Removing a new delegate built from the same method works because delegates compare by
		/// target and method. The list's preferences are saved to the config before the controls
		/// are cleared and released.
		/// </summary>
		public override bool Deactivate()
		{
			m_modulPanel.Resize -= new System.EventHandler(this.OnResize);

			//Config sichern
			Config config = new Config(m_database);
			config.setValueLong("TDataList.PrintBarcodes", m_dataSelected.Preferences);

			m_modulPanel.Controls.Clear();
			m_dataSelected = null;
			m_entrySettings = null;
			m_selectBox = null;
			m_infoBox = null;
			m_buttonPrint.Dispose();
			m_buttonPreview.Dispose();
			m_buttonSelectAll.Dispose();
			m_buttonDeselectAll.Dispose();
            m_buttonExportSelected.Dispose();
			m_buttonPrint = null;
			m_buttonPreview = null;
			m_buttonSelectAll = null;
			m_buttonDeselectAll = null;
            m_buttonExportSelected = null;
			return true;
		}

		/// <summary>
		/// Arranges the filter area, list, settings column and button row from the current panel
		/// size; it is called once from Activate and then on every panel resize.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
			int iMaxLabelWidth = 0;
			if (m_labelCustomerID.Width > iMaxLabelWidth)
				iMaxLabelWidth = m_labelCustomerID.Width;
			if (m_labelCustomerName.Width > iMaxLabelWidth)
				iMaxLabelWidth = m_labelCustomerName.Width;
			if (m_labelSystemID.Width > iMaxLabelWidth)
				iMaxLabelWidth = m_labelSystemID.Width;
			if (m_labelSystemName.Width > iMaxLabelWidth)
				iMaxLabelWidth = m_labelSystemName.Width;

			// Decides whether two label-plus-textbox pairs (each textbox is as wide as the search
			// button, plus a 20 px gap) fit beside each other in the width left of the settings
			// mask. Example: label 80, button 100 gives 2 × 200 = 400; with panel 900 and mask 300
			// the room is 560, so the pairs sit side by side.
			if (2 * (iMaxLabelWidth + m_buttonSearch.Width + 20) > m_modulPanel.Width - 40 - m_entrySettings.Width)
			{
				//alignment below

				m_labelCustomerID.Left = 10;
				// Labels sit 2 px lower than their text boxes so the text lines up.
				m_labelCustomerID.Top = 12;
				m_textCustomerID.Left = 10 + iMaxLabelWidth + 5;
				m_textCustomerID.Top = 10;

				m_labelCustomerName.Left = 10;
				m_labelCustomerName.Top = m_textCustomerID.Bottom + 6 + 2;
				m_textCustomerName.Left = 10 + iMaxLabelWidth + 5;
				m_textCustomerName.Top = m_textCustomerID.Bottom + 6;

				m_labelSystemID.Left = 10;
				m_labelSystemID.Top = m_textCustomerName.Bottom + 6 + 2;
				m_textSystemID.Left = 10 + iMaxLabelWidth + 5;
				m_textSystemID.Top = m_textCustomerName.Bottom + 6;

				m_labelSystemName.Left = 10;
				m_labelSystemName.Top = m_textSystemID.Bottom + 6 + 2;
				m_textSystemName.Left = 10 + iMaxLabelWidth + 5;
				m_textSystemName.Top = m_textSystemID.Bottom + 6;

				m_buttonSearch.Left = 10;
				m_buttonSearch.Top = m_textSystemName.Bottom + 6;
			}
			else 
			{
				//alignment side by side
				m_labelCustomerID.Left = 10;
				m_labelCustomerID.Top = 12;
				m_textCustomerID.Left = 10 + iMaxLabelWidth + 5;
				m_textCustomerID.Top = 10;

				m_labelCustomerName.Left = m_textCustomerID.Right + 15;
				m_labelCustomerName.Top = 12;
				m_textCustomerName.Left = m_labelCustomerName.Left + iMaxLabelWidth + 5;
				m_textCustomerName.Top = 10;

				m_labelSystemID.Left = 10;
				m_labelSystemID.Top = m_textCustomerID.Bottom + 10 + 2;
				m_textSystemID.Left = 10 + iMaxLabelWidth + 5;
				m_textSystemID.Top = m_textCustomerID.Bottom + 10;

				m_labelSystemName.Left = m_textSystemID.Right + 15;
				m_labelSystemName.Top = m_textCustomerID.Bottom + 10 + 2;
				m_textSystemName.Left = m_labelSystemName.Left + iMaxLabelWidth + 5;
				m_textSystemName.Top = m_textCustomerID.Bottom + 10;

				m_buttonSearch.Left = 10;
				m_buttonSearch.Top = m_textSystemID.Bottom + 10;
			}

			m_dataSelected.Left = 10;
			m_dataSelected.Top = m_buttonSearch.Bottom + 10;
			m_dataSelected.Width = m_modulPanel.Width - 40 - m_entrySettings.Width;
			// The list fills the space below the search button down to 70 px above the panel
			// bottom, which leaves room for the button row at 45 px from the bottom.
			m_dataSelected.Height = m_modulPanel.Height - 70 - m_dataSelected.Top;

			m_entrySettings.Location = new Point(m_dataSelected.Right + 20, 10);
			m_buttonPrint.Location = new Point(10, m_modulPanel.Height - 45);
			m_buttonPreview.Location = new Point(m_buttonPrint.Right + 15, m_buttonPrint.Top);
			m_buttonSelectAll.Location = new Point(m_buttonPreview.Right + 15, m_buttonPrint.Top);
			m_buttonDeselectAll.Location = new Point(m_buttonSelectAll.Right + 15, m_buttonPrint.Top);
            m_buttonExportSelected.Location = new Point(m_buttonDeselectAll.Right + 15, m_buttonPrint.Top);

			m_selectBox.Width = m_entrySettings.Width;
			m_selectBox.Left = m_entrySettings.Left;
			m_selectBox.Top = m_entrySettings.Bottom + 10;
			m_infoBox.Width = m_entrySettings.Width;
			m_infoBox.Height = 50;
			m_infoBox.Left = m_entrySettings.Left;
			// The info box is pinned to the list's bottom edge, and the select box takes whatever
			// height remains between the settings mask and the info box.
			m_infoBox.Top = m_dataSelected.Bottom - m_infoBox.Height;
			m_selectBox.Height = m_infoBox.Top - m_selectBox.Top - 10;
		}

		/// <summary>
		/// Rebuilds the list from a query joining System and Customer. Each non-empty filter box
		/// adds a prefix LIKE condition, and the conditions are joined with AND.
		/// </summary>
		private void FillLocations(object sender, EventArgs e)
		{
			//Field List aufbauen
			FieldList fieldlist = new FieldList();
			fieldlist.AddField("Customer.CustomerIDShown", m_textCustomerID.Text);
			fieldlist.AddField("Customer.LastName", m_textCustomerName.Text);
			fieldlist.AddField("System.SystemIDShown", m_textSystemID.Text);
			fieldlist.AddField("System.Identifier", m_textSystemName.Text);

			//Abfrage machen
			string	strCommand = "SELECT System.Selection, System.SystemID, System.SystemIDShown, System.CustomerID, Customer.CustomerIDShown, Customer.LastName, System.Identifier, System.Street, System.ZIPCode, System.City FROM Customer, System ";
			bool	bFirst = true;

			//this will be our new query
			for (int i = 0; i < fieldlist.Count; i++)
			{
				if (fieldlist.GetField(i).Length > 0)
				{
					if (bFirst == false)
						strCommand = strCommand + " AND ";
					else
					{
						strCommand = strCommand + " WHERE ";
						bFirst = false;
					}
					// Turns user wildcards into SQL ones (* to %, ? to _), doubles single quotes
					// and appends % so the text matches as a prefix. Example: Mül*er becomes LIKE
					// 'Mül%er%'.
					strCommand = strCommand + fieldlist.GetFieldName(i) + " LIKE '" + fieldlist.GetField(i).Replace("*", "%").Replace("?", "_").Replace("'", "''") + "%'";
				}
			}
			// The join condition always goes last, and it opens the WHERE clause when no filter
			// was entered.
			if (bFirst)
				strCommand = strCommand + " WHERE Customer.CustomerID = System.CustomerID";
			else
				strCommand = strCommand + " AND Customer.CustomerID = System.CustomerID";
			m_dataSelected.DataSet = m_database.FillDataSet(strCommand);

			//focus machen
			m_dataSelected.Focus();
		}

		/// <summary>
		/// Counts the checked rows, sizes m_strSelectedLocations to that count in a first pass,
		/// then fills it in list order in a second pass. It returns the count, and zero leaves an
		/// empty array.
		/// </summary>
		private int GetNumberOfSelectedItems()
		{
			int iCount = m_dataSelected.Items.Count;
			int iCheckItems = 0;
			for (int i = 0; i < iCount; i++)
			{
				if (m_dataSelected.Items[i].Checked)
					iCheckItems++;
			}

			m_strSelectedLocations = new string[iCheckItems];
			iCheckItems = 0;
			for (int i = 0; i < iCount; i++)
			{
				if (m_dataSelected.Items[i].Checked)
				{
					m_strSelectedLocations[iCheckItems] = m_dataSelected.Items[i].SubItems[m_iColLocation].Text;
					iCheckItems++;
				}
			}
			return iCheckItems;
		}


		/// <summary>
		/// Validates the settings, works out the page count, lets the user pick printer and page
		/// range, then sets the counters PrintPage relies on before printing. Any settings value
		/// that fails to convert ends the method silently.
		/// </summary>
		private void OnPrintButtonClick(object sender, EventArgs e)
		{
			m_iLabel = 0;

			//entry stimmig?
			if (m_entrySettings.Check() == false)
				return;

			int iCopies;
			int iColumns;
			int iLines;

			FieldList fieldlist = new FieldList();
			m_entrySettings.Read(fieldlist);
			try
			{
				iCopies = Convert.ToInt32(fieldlist.GetField("Copies"));
				try
				{
					iColumns = Convert.ToInt32(fieldlist.GetField("Columns"));
					iLines = Convert.ToInt32(fieldlist.GetField("Lines"));
					if (iColumns <= 0 || iLines <= 0 || iColumns > MaxCols || iLines > MaxLines)
						return;
				}
				catch
				{
					return;
				}
			}
			catch
			{
				return;
			}



			// Collecting the selected texts here is required; PrintPage only reads
			// m_strSelectedLocations. Copies multiply the labels, so zero copies also hits the
			// nothing-found message.
			int iLabels = GetNumberOfSelectedItems() * iCopies;
			if (iLabels == 0)
			{
				Error.showInfo(m_rm, (int) ErrorIDs.ErrorFilterNothingFound);
				return;
			}
			// The first page loses the skipped cells and every later page holds a full grid.
			// Example: 3 × 7 grid, FirstLabel 5, 10 rows × 2 copies = 20 labels; page 1 holds 16,
			// 4 remain, so there are 2 pages.
			int iLabelsPerPage = iColumns * iLines - m_selectBox.FirstLabel;
			int iPages = 1;
			iLabels -= iLabelsPerPage;
			while (iLabels > 0)
			{
				iPages++;
				iLabels -= iColumns * iLines;
			}

			//PrintDialogConfigurieren
			PrintDocument document = new PrintDocument();

			document.DocumentName = "obbera easysoft barcode";
			document.PrintPage += new PrintPageEventHandler(this.PrintPage);

			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = document;
			printDialog.AllowSomePages = true;
			
			//PrintDialog Defaultwerte
			printDialog.PrinterSettings.FromPage = 1;
			printDialog.PrinterSettings.ToPage = iPages;

			//Warten auf OK
			if (printDialog.ShowDialog() != DialogResult.OK)
				return;

			// A chosen range is clamped to 1..iPages with FromPage no greater than ToPage, and
			// then converted to 0-based page indexes.
			if (printDialog.PrinterSettings.PrintRange == PrintRange.SomePages)
			{
				int iFirstPage = printDialog.PrinterSettings.FromPage;
				int iLastPage = printDialog.PrinterSettings.ToPage;
				if (iFirstPage < 1)
					iFirstPage = 1;
				if (iLastPage > iPages)
					iLastPage = iPages;
				if (iFirstPage > iLastPage)
					iFirstPage = iLastPage;

				m_iFirstPage = iFirstPage - 1;
				m_iLastPage = iLastPage - 1;
				// Starts the label counter at the first slot of the chosen page. With the example
				// above, starting at page 2 gives 1 × 21 − 5 = 16, the number of labels page 1
				// would have held.
				m_iLabel = m_iFirstPage * iColumns * iLines - m_selectBox.FirstLabel;
			}
			else
			{
				// Printing everything starts the counter at -FirstLabel, so that many cells stay
				// blank before label 0.
				m_iLabel = -m_selectBox.FirstLabel;
				m_iFirstPage = 0;
				m_iLastPage = iPages - 1;
			}

			try
			{
				//Drucken
				document.Print();
			}
			catch (System.Exception ex)
			{
				// Exceptions from the print run are reported to the user rather than propagated.
				Error.showErrorText(m_rm, (int) ErrorIDs.ErrorCreatingPrintPage, ex.Message);
			}
		}

		/// <summary>
		/// Same validation and page count as printing, but it always covers every page and shows
		/// the result in a preview window instead of a print dialog.
		/// </summary>
		private void OnPreviewButtonClick(object sender, EventArgs e)
		{
			m_iLabel = 0;

			//entry stimmig?
			if (m_entrySettings.Check() == false)
				return;

			int iCopies;
			int iColumns;
			int iLines;

			FieldList fieldlist = new FieldList();
			m_entrySettings.Read(fieldlist);
			try
			{
				iCopies = Convert.ToInt32(fieldlist.GetField("Copies"));
				try
				{
					iColumns = Convert.ToInt32(fieldlist.GetField("Columns"));
					iLines = Convert.ToInt32(fieldlist.GetField("Lines"));
					if (iColumns <= 0 || iLines <= 0 || iColumns > MaxCols || iLines > MaxLines)
						return;
				}
				catch
				{
					return;
				}
			}
			catch
			{
				return;
			}

			int iLabels = GetNumberOfSelectedItems() * iCopies;
			if (iLabels == 0)
			{
				Error.showInfo(m_rm, (int) ErrorIDs.ErrorFilterNothingFound);
				return;
			}
			int iLabelsPerPage = iColumns * iLines - m_selectBox.FirstLabel;
			int iPages = 1;
			iLabels -= iLabelsPerPage;
			while (iLabels > 0)
			{
				iPages++;
				iLabels -= iColumns * iLines;
			}

			//PrintDialogConfigurieren
			PrintDocument document = new PrintDocument();

			document.DocumentName = "obbera easysoft barcode";
			document.PrintPage += new PrintPageEventHandler(this.PrintPage);

			PrintPreviewDialog previewDialog = new PrintPreviewDialog();
			previewDialog.Icon = ((Form)m_modulPanel.TopLevelControl).Icon;
			previewDialog.Document = document;
			previewDialog.UseAntiAlias = true;

			// The preview opens at nearly full primary-monitor size and can be resized.
			previewDialog.Width = System.Windows.Forms.SystemInformation.PrimaryMonitorMaximizedWindowSize.Width - 10;
			previewDialog.Height = System.Windows.Forms.SystemInformation.PrimaryMonitorMaximizedWindowSize.Height - 10;
			previewDialog.StartPosition = FormStartPosition.CenterParent;
			previewDialog.FormBorderStyle = FormBorderStyle.Sizable;

			// The counters must be set before ShowDialog, because the preview renders the pages by
			// calling PrintPage while the dialog opens.
			m_iLabel = -m_selectBox.FirstLabel;
			m_iFirstPage = 0;
			m_iLastPage = iPages - 1;

			previewDialog.ShowDialog();
		}

		private void OnSelectAllClicked(object sender, System.EventArgs e)
		{
			int iNoOfItems = m_dataSelected.Items.Count;

			//checking all items 
			for (int i = 0; i < iNoOfItems; i++)
				m_dataSelected.Items[i].Checked = true;
			// Export follows the bulk check state here, while print and preview enablement is left
			// to OnItemCheck.
			m_buttonExportSelected.Enabled = true;
        }

		private void OnDeselectAllClicked(object sender, System.EventArgs e)
		{
			int iNoOfItems = m_dataSelected.Items.Count;

			//unchecking all items 
			for (int i = 0; i < iNoOfItems; i++)
				m_dataSelected.Items[i].Checked = false;
			m_buttonExportSelected.Enabled = false;
        }

		/// <summary>
		/// Enables print and preview when any row will be checked once this change applies.
		/// ItemCheck fires before the new state is stored, so the changing row is judged by
		/// e.NewValue and every other row by its current Checked value.
		/// </summary>
		private void OnItemCheck(object sender, ItemCheckEventArgs e)
		{
			int iNoOfItems = m_dataSelected.Items.Count;

			//going through all items 
			for (int i = 0; i < iNoOfItems; i++)
			{
				if (i == e.Index)
				{
					if (e.NewValue == CheckState.Checked)
					{
						m_buttonPrint.Enabled = true;
						m_buttonPreview.Enabled = true;
                        m_buttonExportSelected.Enabled = true;
						return;
					}
				}
				else if (m_dataSelected.Items[i].Checked == true)
				{
					m_buttonPrint.Enabled = true;
					m_buttonPreview.Enabled = true;
					return;
				}
			}
            m_buttonPrint.Enabled = false;
			m_buttonPreview.Enabled = true;
		}

		//Event Handler was aufgerufen wird wenn neue Seite gedruckt wird
		private void PrintPage(Object sender, PrintPageEventArgs ev)
		{
			int iCopies;
			int iColumns;
			int iLines;

			//Daten von m_entrySettings bekommen
			FieldList fieldlist = new FieldList();
			m_entrySettings.Read(fieldlist);
			try
			{
				iCopies = Convert.ToInt32(fieldlist.GetField("Copies"));
				try
				{
					iColumns = Convert.ToInt32(fieldlist.GetField("Columns"));
					iLines = Convert.ToInt32(fieldlist.GetField("Lines"));
					// Grid and copy values are read again from the mask for each page; if they
					// cannot be used the page is cancelled. Font size, by contrast, comes from the
					// stored config.
					if (iColumns <= 0 || iLines <= 0)
					{
						ev.Cancel = true;
						return;
					}
				}
				catch
				{
					ev.Cancel = true;
					return;
				}
			}
			catch
			{
				ev.Cancel = true;
				return;
			}
			string strCompany = fieldlist.GetField("Company");
			
			//Get useful stuff
			Config config = new Config(m_database);
			float fFontSize = config.BarcodeFontSize;

			//Get Graphic Area of Printer
			Graphics g = ev.Graphics;
			// The device context is borrowed only long enough to read the physical offsets and is
			// released before any drawing, since the Graphics cannot be used while its HDC is
			// held.
			IntPtr hGraphics = g.GetHdc();
			int iDC = hGraphics.ToInt32();
			int iOffsetPhysicalX = GetDeviceCaps(iDC, PHYSICALOFFSETX);
			int iOffsetPhysicalY = GetDeviceCaps(iDC, PHYSICALOFFSETY);
			g.ReleaseHdc(hGraphics);

			//Einheit auf Pixel umschalten
			g.PageUnit = GraphicsUnit.Pixel;

			//Lines durchgehen
			for (int iLine = 0; iLine < iLines; iLine++)
			{
				//Columns durchgehen
				for (int iCol = 0; iCol < iColumns; iCol++)
				{
					//ist es der erste Barcode oder sonst einer zu drucken
					if (m_iLabel >= 0)
					{
						//welchen Barcode drucken wir gerade
						int iNumberBarcode = m_iLabel / iCopies;
						//gibt es überhaupt einen Barcode
						if (iNumberBarcode >= m_strSelectedLocations.Length)
						{
							// Running out of texts ends the whole document early, even if the
							// chosen page range goes further, and resets the counters for a later
							// run.
							m_iLabel = -m_selectBox.FirstLabel;
							m_iFirstPage = 0;
							ev.HasMorePages = false;
							return;
						}

						//Define Rectangle where we want to print the Barcode
						//   x from inch to pixel          to 1/10 mm
						RectangleF barcodePageArea = new RectangleF(iCol * (m_iPaperWidth / iColumns) * g.DpiX / 254.0f - iOffsetPhysicalX, 
							(iLine * ((m_iPaperHeight - 2 * m_iOffsetTop) / iLines) + m_iOffsetTop) * g.DpiY / 254.0f - iOffsetPhysicalY, 
							(m_iPaperWidth / iColumns) * g.DpiX / 254.0f, ((m_iPaperHeight - 2 * m_iOffsetTop) / iLines) * g.DpiY / 254.0f);

						//Barcode drucken
						if (Barcode.PrintBarcode39(g, barcodePageArea, m_strSelectedLocations[iNumberBarcode], strCompany, true, fFontSize) == false)
						{
							//user will abbrechen
							if (Error.showQuestion(m_rm, (int) ErrorIDs.CancelPrintPage) == false)
							{ 
								// If a barcode fails and the user declines to continue, the print
								// job is cancelled; otherwise the failed cell is counted and
								// printing goes on.
								ev.Cancel = true;
								return;
							}
						}
					}

					//Barcode erzeugt
					m_iLabel++;
				}
			}

			//zur nächsten Seite gehen
			m_iFirstPage++;
			// After the last wanted page the counters go back to their start values, so a later
			// rendering of this document begins again from the first page.
			if (m_iFirstPage > m_iLastPage)
			{
				ev.HasMorePages = false;
				m_iLabel = -m_selectBox.FirstLabel;
				m_iFirstPage = 0;
			}
			else
				ev.HasMorePages = true;
		}

		/// <summary>
		/// Validates the mask, pushes the grid into the select box and writes columns, lines, font
		/// size and paper to the config. It then applies the paper dimensions.
		/// </summary>
		private void OnSettingsChanged(object sender, System.EventArgs e)
		{
			Config config = new Config(m_database);

			FieldList fieldlist = new FieldList();
			m_entrySettings.Read(fieldlist);

			int iCol;
			int iLine;
			int iFontSize;
			try 
			{
				iCol = Convert.ToInt32(fieldlist.GetField("Columns"));
				iLine = Convert.ToInt32(fieldlist.GetField("Lines"));
				iFontSize = Convert.ToInt32(fieldlist.GetField("FontSize"));

				//der Zweckform muss auf 2x6 korrigiert werden
				if (fieldlist.GetField("PaperSize") == Localize.GetText(m_rm, "Size.Zweckform3659.Text"))
				{
					iCol = 2;
					iLine = 6;
					fieldlist.SetField("Columns", "2");
					fieldlist.SetField("Lines", "6");
					m_entrySettings.Fill(fieldlist);
				}

				// An out-of-range grid returns from the whole method, so paper size is neither
				// stored nor applied. A conversion exception, by contrast, is swallowed and the
				// paper is still saved below.
				if (iCol <= 0 || iLine <= 0 || iCol > MaxCols || iLine > MaxLines)
					return;
				m_selectBox.Columns = iCol;
				m_selectBox.Lines = iLine;

				config.BarcodeColumns = iCol;
				config.BarcodeLines = iLine;
				config.BarcodeFontSize = iFontSize;
			}
			catch (System.Exception)
			{
			}

			string strPaperSize = fieldlist.GetField("PaperSize");
			config.BarcodePaper = strPaperSize;
			GetPaperSize(strPaperSize);
		}

		/// <summary>
		/// Maps a localized paper name to width, height and top/bottom margin in tenths of a mm and
		/// hands them to the select box. An unrecognised name keeps the previous dimensions, but
		/// they are still pushed to the select box.
		/// </summary>
		private void GetPaperSize(string strPaperSize)
		{
			if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.Letter.Text")))
			{
				//LETTER
				m_iPaperWidth = 2159;
				m_iPaperHeight = 2794;
				m_iOffsetTop = 0;
			}
			else if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.Legal.Text")))
			{
				//LEGAL
				m_iPaperWidth = 2159;
				m_iPaperHeight = 3556;
				m_iOffsetTop = 0;
			}
			else if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.Executive.Text")))
			{
				//EXECUTIVE
				m_iPaperWidth = 1841;
				m_iPaperHeight = 2667;
				m_iOffsetTop = 0;
			}
			else if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.Zweckform3659.Text")))
			{
				//A4
				m_iPaperWidth = 2100;
				m_iPaperHeight = 2970;
				// The only size with a margin: 21.5 mm is kept free at the top and at the bottom,
				// leaving 2540 for six lines of 423 each.
				m_iOffsetTop = 215;
			}
			else if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.DINA4.Text")))
			{
				//DIN A4
				m_iPaperWidth = 2100;
				m_iPaperHeight = 2970;
				m_iOffsetTop = 0;
			}
			else if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.DINA5.Text")))
			{
				//DIN A5
				m_iPaperWidth = 1485;
				m_iPaperHeight = 2100;
				m_iOffsetTop = 0;
			}
			else if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.DINA5L.Text")))
			{
				//DIN A5 Quer
				m_iPaperWidth = 2100;
				m_iPaperHeight = 1485;
				m_iOffsetTop = 0;
			}
			else if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.DINA6.Text")))
			{
				//DIN A6
				m_iPaperWidth = 1050;
				m_iPaperHeight = 1485;
				m_iOffsetTop = 0;
			}
			else if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.DINA6L.Text")))
			{
				//DIN A6 Quer
				m_iPaperWidth = 1485;
				m_iPaperHeight = 1050;
				m_iOffsetTop = 0;
			}
			else if (strPaperSize.Equals(Localize.GetText(m_rm, "Size.Dymo99012.Text")))
			{
				//Dymo 99012
				m_iPaperWidth = 890;
				m_iPaperHeight = 360;
				m_iOffsetTop = 0;
			}
			// Keeps the select box preview in step with the paper that PrintPage will lay out.
			m_selectBox.PaperWidth = m_iPaperWidth;
			m_selectBox.PaperHeight = m_iPaperHeight;
			m_selectBox.OffsetTop = m_iOffsetTop;
		}

		#region members

		/// <summary>
		/// Filter inputs whose text FillLocations turns into prefix conditions on customer and
		/// system columns.
		/// </summary>
		private		TButtonX		m_buttonSearch;
		private		TTextBox		m_textCustomerID;
		private		TTextBox		m_textCustomerName;
		private		TTextBox		m_textSystemID;
		private		TTextBox		m_textSystemName;

		private		TLabel			m_labelCustomerID;
		private		TLabel			m_labelCustomerName;
		private		TLabel			m_labelSystemID;
		private		TLabel			m_labelSystemName;
        #endregion
    }  
}
