/*
 * Shows a measurement DataTable in an upper grid and, below a splitter, a second grid of computed
 * statistics (min, max and mean per column for all rows, optionally per row range and across
 * ranges), with program-type-dependent action buttons along the bottom of the tab page. The
 * constructor only stores its inputs and sets the tab caption and icon. Init must run next,
 * because it builds the panel, grids, splitter and buttons that OnResizePage and FillResults use.
 * FillResults reads from Config which statistics to show, calls ComputeResults for the whole table
 * and for each range, and sets m_splitPos, which OnResizePage turns into the height split between
 * the two grids. Print, Preview, PDF and Reorder only raise events for the hosting module, while
 * Excel export, clipboard copy and the analysis dialog are handled here.
 */
using System;
using System.Data;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using Obbera.Modul;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace Obbera.Modul.Measurement
{
	using Instrument = ElnoRex;
	internal class TabPageGrid : TabPageView
	{
		#region members

		private Database	m_database;
		private ResourceManager m_rm;
		/// <summary>
		/// Measurement type number; it suffixes the Config keys read in FillResults and is passed
		/// to AnalysisDialog.
		/// </summary>
		private int m_iType;
		private Panel m_panelData;
		private Splitter m_splitterData;
		/// <summary>
		/// Pixel height left for the results grid under the upper grid; FillResults sets it from
		/// the result row count, or to 0 when there are none, and OnResizePage subtracts it from
		/// the panel height.
		/// </summary>
		private int m_splitPos;
		/// <summary>
		/// Upper grid bound directly to m_dataTable; its auto-sized column widths are later copied
		/// onto the results grid.
		/// </summary>
		private UltraGrid m_ultraGrid;
		/// <summary>
		/// Lower grid bound to a schema clone of m_dataTable that holds only computed rows, so its
		/// columns line up by index with m_ultraGrid.
		/// </summary>
		private UltraGrid m_ultraResults;
		private DataTable m_dataTable;
		private ProgramType m_programType;
		/// <summary>
		/// Each button field stays null unless Init creates it for the current program type, and
		/// every later use checks for null.
		/// </summary>
		private TButtonX m_buttonExportExcel;
		private TButtonX m_buttonPrintTable;
		private TButtonX m_buttonPreviewTable;
		private TButtonX m_buttonPDFTable;
		private TButtonX m_buttonExportClipboard;
		private TButtonX m_buttonReorder;
		private TButtonX m_buttonReportingTable;

		// our measurement

		private string					m_strActualMeasurementID;

		// analysis

		private float[]					m_fRangesMin;
		/// <summary>
		/// Together with the field above, these per-column arrays collect results across
		/// sub-ranges: the lowest range minimum, the highest range maximum, and a sum of range
		/// means with its count. FillResults resets them, and only ComputeResults calls with iRange
		/// above 0 add to them.
		/// </summary>
		private float[]					m_fRangesMax;
		private float[]					m_fRangesMean;
		private int[]					m_iRangesCount;
		/// <summary>
		/// Digits after the decimal separator per column, taken from the parsed cells; it sets the
		/// "F" format of every result value, e.g. 3 digits make a mean of 7.5 print as "7.500".
		/// </summary>
		private int[]					m_iPrecision;
		/// <summary>
		/// Three sub-ranges of m_dataTable rows as start/count pairs: element 2*i is the first row
		/// index and element 2*i+1 the row count of range i+1. While it is null, as the constructor
		/// leaves it, no range rows are computed.
		/// </summary>
		private int[]					m_iRanges;

		#endregion

		#region events

		/// <summary>
		/// Raised by the Print button; the subscriber decides what is printed, and with no
		/// subscriber the click does nothing.
		/// </summary>
		public event EventHandler Print;
		public event EventHandler Preview;
		public event EventHandler PDF;
		/// <summary>
		/// Raised by the Reorder button, which Init creates only for ProgramType.Album.
		/// </summary>
		public event EventHandler Reorder;

		#endregion

		#region construction/destruction

		/// <summary>
		/// Only stores its arguments and sets the tab caption and icon; no controls exist until
		/// Init runs.
		/// </summary>
		public TabPageGrid(Database database, ResourceManager rm, ProgramType programType, DataTable dataTable, int iType, 
			string strActualMeasurementID)
		{
			m_database = database;
			m_rm = rm;
			m_dataTable = dataTable;
			m_programType = programType;
			m_iType = iType;
			m_splitPos = 0;
			m_iRanges = null;

			// Attribute

			m_strActualMeasurementID = strActualMeasurementID;

			// Texte und Icons an den Programmstil anpassen

			Text = Localize.GetText(m_rm, "Tab.Table.Text");
			Bitmap bmp = (Bitmap)m_rm.GetObject("Tab.Table.Image");
			// The color of the top-left pixel becomes transparent, so the icon's background color
			// must be in that corner.
			bmp.MakeTransparent(bmp.GetPixel(0, 0));
			Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
			appearance.Image = bmp;
			Appearance = appearance;
		}

		#endregion

		/// <summary>
		/// Builds everything in a fixed order: grids and splitter first, then buttons, then layout,
		/// column auto-sizing and results. FillResults copies column widths from m_ultraGrid, so it
		/// must run after AutoSizeGridColumns.
		/// </summary>
		public override void Init()
		{
			// Panel

			m_panelData = new Panel();
			m_panelData.BackColor = Color.Transparent;
			TabPage.Controls.Add(m_panelData);

			// Diagramm-Grid

			m_ultraGrid = new UltraGrid();
			SetUltraGridStyle(m_ultraGrid);

			// Datenquelle

			m_ultraGrid.DataSource = m_dataTable;
			m_ultraGrid.Dock = DockStyle.Top;

			// Splitter

			m_splitterData = new Splitter();
			m_splitterData.MinSize = 100;
			m_splitterData.MinExtra = 0;
			m_splitterData.Dock = DockStyle.Top;
			m_splitterData.SplitPosition = 50;

			// Ergebnisse

			m_ultraResults = new UltraGrid();
			SetUltraGridStyle(m_ultraResults);

			// ein füllendes Control muss als erstes hinzugefügt werden

			m_ultraResults.Dock = DockStyle.Fill;
			m_panelData.Controls.Add(m_ultraResults);
			m_panelData.Controls.Add(m_splitterData);
			m_panelData.Controls.Add(m_ultraGrid);

			// Spezielle Bedienoberfläche

			m_buttonExportExcel = null;
			m_buttonPrintTable = null;
			m_buttonPreviewTable = null;
			m_buttonPDFTable = null;
			m_buttonExportClipboard = null;
			m_buttonReorder = null;
			m_buttonReportingTable = null;

			// Instrument gets Print, Preview, Excel, Clipboard and Reporting; Album gets Excel,
			// Reporting and Reorder; Instrument330 and every other value get the full set
			// including PDF.
			switch (m_programType)
			{
				case ProgramType.Instrument:

					m_buttonPrintTable = new TButtonX(m_rm, "Print");
					m_buttonPreviewTable = new TButtonX(m_rm, "Preview");
					m_buttonExportExcel = new TButtonX(m_rm, "ExportExcel");
					m_buttonExportClipboard = new TButtonX(m_rm, "Clipboard");
					m_buttonReportingTable = new TButtonX(m_rm, "Reporting");
					
					break;

				case ProgramType.Album:

					m_buttonExportExcel = new TButtonX(m_rm, "ExportExcel");
					m_buttonReportingTable = new TButtonX(m_rm, "Reporting");
					m_buttonReorder = new TButtonX(m_rm, "Reorder");

					break;

				case ProgramType.Instrument330:
				default:

					m_buttonPrintTable = new TButtonX(m_rm, "Print");
					m_buttonPreviewTable = new TButtonX(m_rm, "Preview");
					m_buttonPDFTable = new TButtonX(m_rm, "PDF");
					m_buttonExportExcel = new TButtonX(m_rm, "ExportExcel");
					m_buttonExportClipboard = new TButtonX(m_rm, "Clipboard");
					m_buttonReportingTable = new TButtonX(m_rm, "Reporting");

					break;
			}

			// EventHandler für die Buttons

			if (m_buttonPrintTable != null)
			{
				m_buttonPrintTable.Click += new EventHandler(OnButtonPrint);
				TabPage.Controls.Add(m_buttonPrintTable);
			}

			if (m_buttonPreviewTable != null)
			{
				m_buttonPreviewTable.Click += new EventHandler(OnButtonPreview);
				TabPage.Controls.Add(m_buttonPreviewTable);
			}

			if (m_buttonPDFTable != null)
			{
				m_buttonPDFTable.Click += new EventHandler(OnButtonPDF);
				TabPage.Controls.Add(m_buttonPDFTable);
			}

			if (m_buttonExportExcel != null)
			{
				m_buttonExportExcel.Click += new EventHandler(OnExcelExport);
				TabPage.Controls.Add(m_buttonExportExcel);
			}

			if (m_buttonExportClipboard != null)
			{
				m_buttonExportClipboard.Click += new EventHandler(OnButtonExportClipboard);
				TabPage.Controls.Add(m_buttonExportClipboard);
			}

			if (m_buttonReportingTable != null)
			{
				m_buttonReportingTable.Click += new EventHandler(OnButtonReporting);
				TabPage.Controls.Add(m_buttonReportingTable);
			}

			if (m_buttonReorder != null)
			{
				m_buttonReorder.Click += new EventHandler(OnButtonReorder);
				TabPage.Controls.Add(m_buttonReorder);
			}

			// Lays out once right away, since the Resize handler attached next only fires on later
			// size changes.
			OnResizePage(this, EventArgs.Empty);
			TabPage.Resize += new EventHandler(OnResizePage);

			AutoSizeGridColumns(m_ultraGrid);

			FillResults();
		}

		#region events

		/// <summary>
		/// Keeps a 10-pixel margin around the panel and places a row of buttons 37 pixels above the
		/// bottom; the upper grid gets the panel height minus m_splitPos and the Fill-docked
		/// results grid takes the rest. Example: a 500-pixel tab with the grid at top 0 and
		/// m_splitPos 143 gives a 443-pixel panel, a 300-pixel upper grid and buttons at top 463.
		/// </summary>
		private void OnResizePage(object sender, EventArgs e)
		{
			// Größe festlegen

			m_panelData.Left = 10;
			m_panelData.Top = 10;
			m_panelData.Width = TabPage.Width - 20;
			m_panelData.Height = TabPage.Height - m_ultraGrid.Top - 57;

			m_ultraGrid.Height = m_panelData.Height - m_splitPos;

			// Buttons

			int iTop = TabPage.Height - 37;
			int iLeft = 10;

			// Buttons are placed left to right in this fixed order with 15 pixels between them;
			// absent buttons leave no gap.
			if (m_buttonPrintTable != null) 
			{
				m_buttonPrintTable.Top = iTop;
				m_buttonPrintTable.Left = iLeft;
				iLeft += m_buttonPrintTable.Width + 15;
			}

			if (m_buttonPreviewTable != null)
			{
				m_buttonPreviewTable.Top = iTop;
				m_buttonPreviewTable.Left = iLeft;
				iLeft += m_buttonPreviewTable.Width + 15;
			}

			if (m_buttonPDFTable != null)
			{
				m_buttonPDFTable.Top = iTop;
				m_buttonPDFTable.Left = iLeft;
				iLeft += m_buttonPDFTable.Width + 15;
			}

			if (m_buttonExportExcel != null)
			{
				m_buttonExportExcel.Top = iTop;
				m_buttonExportExcel.Left = iLeft;
				iLeft += m_buttonExportExcel.Width + 15;
			}

			if (m_buttonExportClipboard != null)
			{
				m_buttonExportClipboard.Top = iTop;
				m_buttonExportClipboard.Left = iLeft;
				iLeft += m_buttonExportClipboard.Width + 15;
			}

			if (m_buttonReportingTable != null)
			{
				m_buttonReportingTable.Top = iTop;
				m_buttonReportingTable.Left = iLeft;
				iLeft += m_buttonReportingTable.Width + 15;
			}

			if (m_buttonReorder != null)
			{
				m_buttonReorder.Top = iTop;
				m_buttonReorder.Left = iLeft;
				iLeft += m_buttonReorder.Width + 15;
			}
		}

		/// <summary>
		/// On a yes answer every row of the upper grid is selected first; either way the grid's
		/// Copy action then copies whatever is selected.
		/// </summary>
		private void OnButtonExportClipboard(object sender, EventArgs e)
		{
			if (Error.showQuestion(m_rm, 18063))
			{
				foreach (UltraGridRow row in m_ultraGrid.Rows)
				{
					row.Selected = true;
				}
			}

			m_ultraGrid.PerformAction(UltraGridAction.Copy);
		}

		/// <summary>
		/// Cells whose text starts with "*" lose every asterisk and turn green in the grid before
		/// the save dialog opens, so this happens even if the dialog is cancelled. Cells that do
		/// not hold a string give null, StartsWith throws, and the empty catch skips them.
		/// </summary>
		private void OnExcelExport(object sender, EventArgs e)
		{
			// Trennung von Werten ohne Hintergrund- von Werten außerhalb der Eingabeereich mit Präfixen

			for (int iRow = 0; iRow < m_ultraGrid.Rows.Count; iRow++)
			{
				UltraGridRow row = m_ultraGrid.Rows[iRow];

				for (int iCell = 0; iCell < row.Cells.Count; iCell++)
				{
					UltraGridCell cell = row.Cells[iCell];

					try
					{
						string s = cell.Value as string;

						if (s.StartsWith("*"))
						{
							cell.Value = s.Replace("*", string.Empty);
							cell.Appearance.BackColor = Color.Green;
						}
					}
					catch
					{
					}
				}
			}

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.AddExtension = true;
			dlg.CheckPathExists = true;
			dlg.ValidateNames = true;
			dlg.Filter = Localize.GetText(m_rm, "ExcelFile") + " (*.xls) | *.xls";
			if (dlg.ShowDialog() != DialogResult.OK)
				return;

			Cursor.Current = Cursors.WaitCursor;
			// The export receives the program type, database, file name and measurement ID, not
			// the grid or m_dataTable.
			Instrument.ImportExportXLS.Export(m_programType, m_database, dlg.FileName, m_strActualMeasurementID,
				false, false, null);
			Cursor.Current = Cursors.Default;

			Cursor.Current = Cursors.Default;
		}

		private void OnButtonPrint(object sender, EventArgs e)
		{
			// aufrufendes Programmmodul muss den anzuzeigenden Report zusammenstellen

			if (Print != null)
				Print(this, EventArgs.Empty);
		}

		private void OnButtonPreview(object sender, EventArgs e)
		{
			// aufrufendes Programmmodul muss den anzuzeigenden Report zusammenstellen

			if (Preview != null)
				Preview(this, EventArgs.Empty);
		}

		private void OnButtonPDF(object sender, EventArgs e)
		{
			// aufrufendes Programmmodul muss den anzuzeigenden Report zusammenstellen

			if (PDF != null)
				PDF(this, EventArgs.Empty);
		}

		private void OnButtonReorder(object sender, EventArgs e)
		{
			// aufrufendes Programmmodul muss die Tabelle neu sortieren

			if (Reorder != null)
				Reorder(this, EventArgs.Empty);
		}

		/// <summary>
		/// FillResults runs only when the dialog returns OK; it rereads the Config flags for
		/// m_iType and rebuilds the whole results table.
		/// </summary>
		private void OnButtonReporting(object sender, EventArgs e)
		{
			AnalysisDialog dialog = new AnalysisDialog(m_rm, m_database, m_iType);
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			// Ergebnisse neu anzeigen

			FillResults();
		}

		#endregion

		/// <summary>
		/// Rebuilds the results grid from a total block over all rows, a block per non-empty
		/// sub-range, and optionally a block combining the ranges; each block has one row each for
		/// min, max and mean, as enabled in Config.
		/// </summary>
		private void FillResults()
		{
			// zu berechnende Spalten

			Config config = new Config(m_database);
			// A flag counts only when its Config value is exactly "1"; a missing key falls back to
			// "0", so with no settings nothing is computed, the results grid stays empty and
			// m_splitPos becomes 0.
			bool bMin = config.getValue("MeasureMin." + m_iType.ToString(), "0") == "1";
			bool bMax = config.getValue("MeasureMax." + m_iType.ToString(), "0") == "1";
			bool bMean = config.getValue("MeasureMean." + m_iType.ToString(), "0") == "1";
			bool bRanges = config.getValue("MeasureRanges." + m_iType.ToString(), "0") == "1";

			// alle Ergebnisse

			DataTable dataTableResults = m_dataTable.Clone();
			dataTableResults.Columns[0].ColumnName = Localize.GetText(m_rm, "Column.Result.Text");
			dataTableResults.Rows.Clear();

			int iColumns = m_dataTable.Columns.Count;

			// The cross-range accumulators are reset on each rebuild; otherwise a second
			// FillResults would mix in the previous run's ranges.
			m_fRangesMin = new float[iColumns];
			m_fRangesMax = new float[iColumns];
			m_fRangesMean = new float[iColumns];
			m_iRangesCount = new int[iColumns];
			m_iPrecision = new int[iColumns];

			for (int i = 0; i < iColumns; i++)
			{
				m_fRangesMin[i] = float.MaxValue;
				m_fRangesMax[i] = float.MinValue;
				m_fRangesMean[i] = 0.0f;
				m_iRangesCount[i] = 0;
				m_iPrecision[i] = 0;
			}

			// iRange 0 marks the total over all rows; it gets the total labels and does not feed
			// the cross-range accumulators.
			ComputeResults(dataTableResults, 0, m_dataTable.Rows.Count, 0, bMin, bMax, bMean, true);

			// Teilbereiche

			int[] iRowsOffsets = null;

			if (m_iRanges != null)
			{
				// iRowsOffsets keeps, for ranges 1 to 3 in slots 0/1, 2/3 and 4/5, the first
				// result row index and the number of rows added, and in slots 6/7 the same for the
				// cross-range block; slots of skipped ranges stay 0.
				iRowsOffsets = new int[8];
				for (int i = 0; i < iRowsOffsets.Length; i++)
				{
					iRowsOffsets[i] = 0;
				}

				for (int i = 0; i < 3; i++)
				{
					// A range with a count of 0 or less is skipped entirely.
					if (m_iRanges[2 * i + 1] > 0)
					{
						iRowsOffsets[2 * i] = dataTableResults.Rows.Count;

						ComputeResults(dataTableResults, m_iRanges[2 * i], m_iRanges[2 * i + 1], i + 1, bMin, bMax, bMean, true);

						iRowsOffsets[2 * i + 1] = dataTableResults.Rows.Count - iRowsOffsets[2 * i];
					}
				}

				// Bereichsergebnisse

				if (bRanges)
				{
					// The cross-range rows aggregate the per-range results, not the raw rows, so
					// the mean is the plain average of the range means. Example: range 1 with mean
					// 2.0 over ten rows and range 2 with mean 4.0 over two rows give 3.0.
					iRowsOffsets[6] = dataTableResults.Rows.Count;

					if (bMin)
					{
						DataRow row = dataTableResults.NewRow();
						row[0] = Localize.GetText(m_rm, "Label.MinRanges.Text");
						for (int j = 1; j < iColumns; j++)
						{
							// float.MaxValue is the untouched start value, meaning no range had a
							// number in this column.
							if (m_fRangesMin[j] == float.MaxValue)
								row[j] = "-";
							else
								row[j] = m_fRangesMin[j].ToString("F" + m_iPrecision[j].ToString());
						}
						dataTableResults.Rows.Add(row);
					}

					if (bMax)
					{
						DataRow row = dataTableResults.NewRow();
						row[0] = Localize.GetText(m_rm, "Label.MaxRanges.Text");
						for (int j = 1; j < iColumns; j++)
						{
							if (m_fRangesMax[j] == float.MinValue)
								row[j] = "-";
							else
								row[j] = m_fRangesMax[j].ToString("F" + m_iPrecision[j].ToString());
						}
						dataTableResults.Rows.Add(row);
					}

					if (bMean)
					{
						DataRow row = dataTableResults.NewRow();
						row[0] = Localize.GetText(m_rm, "Label.MeanRanges.Text");
						for (int j = 1; j < iColumns; j++)
						{
							if (m_iRangesCount[j] > 0)
								row[j] = (m_fRangesMean[j] / m_iRangesCount[j]).ToString("F" + m_iPrecision[j].ToString());
							else
								row[j] = "-";
						}
						dataTableResults.Rows.Add(row);
					}

					iRowsOffsets[7] = dataTableResults.Rows.Count - iRowsOffsets[6];
				}
			}

			// UltraGrid für die Analyseergebnisse anpassen

			m_ultraResults.DataSource = dataTableResults;

			// Reserves one line of font height plus 6 for each result row plus two more lines,
			// plus 10. Example: font height 13 and 6 result rows give 19 * 8 + 10 = 162 pixels.
			if (dataTableResults.Rows.Count > 0)

				m_splitPos = (m_ultraResults.Font.Height + 6) * (dataTableResults.Rows.Count + 2) + 10;
			else
				m_splitPos = 0;

			// Spaltenbreite anpassen

			for (int i = 0; i < m_ultraResults.DisplayLayout.Bands[0].Columns.Count; i++)
			{
				// Widths are copied by index, which matches because both tables share the same
				// column set; the source widths come from AutoSizeGridColumns.
				m_ultraResults.DisplayLayout.Bands[0].Columns[i].Width = m_ultraGrid.DisplayLayout.Bands[0].Columns[i].Width;
			}

			// Relayout so the new m_splitPos takes effect right away.
			OnResizePage(this, EventArgs.Empty);
		}

		#region private methods

		/// <summary>
		/// Gives both grids the same look and behaviour: header and row-selector gradients derived
		/// from the color scheme's menu color, cell selection with multi-cell operations allowed,
		/// and multi-column sorting by header click.
		/// </summary>
		private void SetUltraGridStyle(UltraGrid ultraGrid)
		{
			// UltraGrid-Style

			ultraGrid.DisplayLayout.Appearance.BackColor = SystemColors.Window;
			ultraGrid.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.VisualStudio2005;
			ultraGrid.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
			ultraGrid.DisplayLayout.BorderStyle = UIElementBorderStyle.Rounded1Etched;
			ultraGrid.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
			ultraGrid.DisplayLayout.MaxColScrollRegions = 1;
			ultraGrid.DisplayLayout.MaxRowScrollRegions = 1;
			ultraGrid.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;

			ultraGrid.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
			ultraGrid.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;

			Infragistics.Win.Appearance appearanceCell = new Infragistics.Win.Appearance();
			appearanceCell.BorderColor = Color.Silver;
			appearanceCell.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
			ultraGrid.DisplayLayout.Override.CellAppearance = appearanceCell;
			ultraGrid.DisplayLayout.Override.CellClickAction = CellClickAction.CellSelect;
			ultraGrid.DisplayLayout.Override.AllowMultiCellOperations = AllowMultiCellOperation.All;
			ultraGrid.DisplayLayout.Override.CellPadding = 0;

			// für die CAPTION-Kopfspalte verwendete Farben

			ColorScheme colorScheme = ColorScheme.Instance;

			// den oberen Teil mit den Spaltenheadern zusätzlich gestalten

			Infragistics.Win.Appearance appearanceHeader = new Infragistics.Win.Appearance();
			appearanceHeader.BackColor = HSBColor.ShiftBrightness(colorScheme.MenuBackColor, 30f);
			appearanceHeader.BackColor2 = HSBColor.ShiftBrightness(colorScheme.MenuBackColor, -30f);
			appearanceHeader.BackGradientAlignment = GradientAlignment.Element;
			appearanceHeader.BackGradientStyle = GradientStyle.Vertical;
			appearanceHeader.ForeColor = Color.Black;
			appearanceHeader.TextHAlign = HAlign.Left;
			appearanceHeader.ThemedElementAlpha = Alpha.Transparent;

			ultraGrid.DisplayLayout.Override.HeaderAppearance = appearanceHeader;
			ultraGrid.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortMulti;

			// den linken Teil mit den Zeilenindikatoren zusätzlich gestalten

			Infragistics.Win.Appearance appearanceRowSelector = new Infragistics.Win.Appearance();
			appearanceRowSelector.BackColor = HSBColor.ShiftBrightness(colorScheme.MenuBackColor, 30f);
			appearanceRowSelector.BackColor2 = HSBColor.ShiftBrightness(colorScheme.MenuBackColor, -30f);
			appearanceRowSelector.BackGradientAlignment = GradientAlignment.Element;
			appearanceRowSelector.BackGradientStyle = GradientStyle.Vertical;
			appearanceRowSelector.ForeColor = Color.Black;
			appearanceRowSelector.TextHAlign = HAlign.Left;
			appearanceRowSelector.ThemedElementAlpha = Alpha.Transparent;

			ultraGrid.DisplayLayout.Override.RowSelectorAppearance = appearanceRowSelector;
			ultraGrid.DisplayLayout.Override.RowSelectors = DefaultableBoolean.True;

			ultraGrid.DisplayLayout.AutoFitStyle = AutoFitStyle.None;

			// kein Löschen von Zeilen
			// nötig, da wir editierbaren Tabell-Grid als Read-Only-Tabelle missbrauchen

			ultraGrid.BeforeRowsDeleted += delegate(object sender, BeforeRowsDeletedEventArgs e)
			{
				// Cancels every delete request, so rows cannot be removed from either grid through
				// the UI.
				e.Cancel = true;
			};
		}

		/// <summary>
		/// Appends up to three rows (min, max and mean, each only if its flag is set) to dataTable
		/// for rows iStart to iStart+iRows-1 of m_dataTable, read in table order regardless of how
		/// the grid is sorted. When iRange is above 0 it also folds the results into the
		/// cross-range accumulators. bLocalNames picks localized labels over fixed identifiers such
		/// as "MinRange2"; every call here passes true.
		/// </summary>
		private void ComputeResults(DataTable dataTable, int iStart, int iRows, int iRange, bool bMin, bool bMax, bool bMean,
			bool bLocalNames)
		{
			if (!bMin && !bMax && !bMean)
				return;

			// wir brauchen Arrays, da mehrmaliger Zugriff geplant (im Datenset aufwendig)

			int iColumns = m_dataTable.Columns.Count;

			float[] fMin = new float[iColumns];
			float[] fMax = new float[iColumns];
			float[] fMean = new float[iColumns];
			int[] iCount = new int[iColumns];

			for (int i = 0; i < iColumns; i++)
			{
				fMin[i] = float.MaxValue;
				fMax[i] = float.MinValue;
				fMean[i] = 0.0f;
				iCount[i] = 0;
			}

			// nur für spätere Formatierung

			string strDecimal = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

			for (int iRow = 0; iRow < iRows; iRow++)
			{
				// The row fetch lies outside the try, so iStart plus iRows past the end of
				// m_dataTable throws out of the method.
				DataRow row = m_dataTable.Rows[iStart + iRow];

				// 0-Spalten bezeichnen Ergebniszeile

				for (int iColumn = 1; iColumn < iColumns; iColumn++)
				{
					try
					{
						// A non-string cell gives null and throws at StartsWith, and text that
						// Convert.ToSingle cannot parse with the current culture throws too; the
						// empty catch skips both, so they change neither the count nor the
						// precision.
						string str = row[iColumn] as string;

						// getaggte Spalten könnten außerhalb von Bereichen definiert sein

						if (str.StartsWith("*"))
							str = str.Substring(1);

						if (str != "-")
						{
							float value = Convert.ToSingle(str);
							if (value < fMin[iColumn])
								fMin[iColumn] = value;
							if (value > fMax[iColumn])
								fMax[iColumn] = value;
							fMean[iColumn] += value;
							iCount[iColumn]++;

							// nur für spätere Formatierung

							int iPos = str.IndexOf(strDecimal);
							if (iPos >= 0)
							{
								m_iPrecision[iColumn] = str.Length - iPos - 1;
							}
						}
					}
					catch
					{
					}
				}
			}

			if (bMin)
			{
				DataRow row = dataTable.NewRow();
				// Range labels join the min caption with the range text, in which "#" is replaced
				// by the range number.
				if (iRange == 0)
					row[0] = bLocalNames ? Localize.GetText(m_rm, "Label.MinTotal.Text") : "Min";
				else
					row[0] = bLocalNames ? Localize.GetText(m_rm, "Check.Min.Text") + " " +
						Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "MinRange" + iRange.ToString();
				for (int j = 1; j < iColumns; j++)
				{
					// float.MaxValue still here means the column had no parsable value, shown as
					// "-".
					if (fMin[j] == float.MaxValue)
						row[j] = "-";
					else
					{
						row[j] = fMin[j].ToString("F" + m_iPrecision[j].ToString());

						if (iRange > 0 && fMin[j] < m_fRangesMin[j])
							m_fRangesMin[j] = fMin[j];
					}
				}
				dataTable.Rows.Add(row);
			}

			if (bMax)
			{
				DataRow row = dataTable.NewRow();
				if (iRange == 0)
					row[0] = bLocalNames ? Localize.GetText(m_rm, "Label.MaxTotal.Text") : "Max";
				else
					row[0] = bLocalNames ? Localize.GetText(m_rm, "Check.Max.Text") + " " +
						Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "MaxRange" + iRange.ToString();
				for (int j = 1; j < iColumns; j++)
				{
					if (fMax[j] == float.MinValue)
						row[j] = "-";
					else
					{
						row[j] = fMax[j].ToString("F" + m_iPrecision[j].ToString());

						if (iRange > 0 && fMax[j] > m_fRangesMax[j])
							m_fRangesMax[j] = fMax[j];
					}
				}
				dataTable.Rows.Add(row);
			}

			if (bMean)
			{
				DataRow row = dataTable.NewRow();
				if (iRange == 0)
					row[0] = bLocalNames ? Localize.GetText(m_rm, "Label.MeanTotal.Text") : "Mean";
				else
					row[0] = bLocalNames ? Localize.GetText(m_rm, "Check.Mean.Text") + " " +
						Localize.GetText(m_rm, "Label.Range.Text").Replace("#", iRange.ToString()) : "MeanRange" + iRange.ToString();
				for (int j = 1; j < iColumns; j++)
				{
					if (iCount[j] > 0)
					{
						// The mean divides by the number of parsed values only, so skipped cells
						// do not lower it. Example: "2", "-" and "4" give 6 / 2 = 3.
						row[j] = (fMean[j] / iCount[j]).ToString("F" + m_iPrecision[j].ToString());

						if (iRange > 0)
						{
							// Each range adds its mean once, which is why the cross-range mean is
							// unweighted.
							m_fRangesMean[j] += fMean[j] / iCount[j];
							m_iRangesCount[j]++;
						}
					}
					else
						row[j] = "-";
				}
				dataTable.Rows.Add(row);
			}
		}

		// Autoausrichung des Grids (Breite)

		private void AutoSizeGridColumns(UltraGrid ultraGrid)
		{
			// Rohgrafik

			Graphics gfx = Graphics.FromHwnd(TabPage.Handle);
			// Each column of m_ultraGrid becomes as wide as the widest of its header caption and
			// its string cells, measured in the upper grid's font on the tab page's graphics, plus
			// 5 pixels.
			Font f = m_ultraGrid.Font;

			// Spaltenbreite dynamisch ermitteln

			for (int iColumn = 0; iColumn < m_dataTable.Columns.Count; iColumn++)
			{
			   // Gridbreitenermittlung

			   int iColumnWidth;

				// max-Breite des Headers

				SizeF sizeH = gfx.MeasureString(m_dataTable.Columns[iColumn].Caption, f);
				iColumnWidth = (int)(sizeH.Width);

				// max-Breite der Inhalte länger als Header-Breite?

				DataColumn column = m_dataTable.Columns[iColumn];

				for (int iRow = 0; iRow < m_dataTable.Rows.Count; iRow++)
				{
					try
					{
						DataRow row = m_dataTable.Rows[iRow];
						string s = row[iColumn] as string;

						// Any failure while reading or measuring a cell is swallowed, leaving the
						// width found so far.
						SizeF size = gfx.MeasureString(s, f);
						float f2 = size.Width;

						if (f2 > iColumnWidth)
							iColumnWidth = (int)f2;
					}
					catch
					{
					}
				}

				// Spalte im Grid anpassen

				m_ultraGrid.DisplayLayout.Bands[0].Columns[iColumn].Width = iColumnWidth + 5;
			}
		}

		#endregion
	}
}
