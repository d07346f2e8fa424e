/*
 * Copies a DataTable into an all-string print table and lays it out as a ruled grid, either on a
 * GDI+ Graphics or onto pages of an Infragistics report section. Both paths first measure every
 * caption and cell to fix per-column widths. They then pick how many columns fit from
 * m_iFirstColumn, draw a header, and draw rows until the height runs out, moving to the next
 * column band or page. Paging state (current row, first column, vertical position, first-call
 * flag) lives in fields, so the GDI path is driven by calling Print on the same instance while it
 * returns true. For TableType 1 to 6 a min, max or average row, computed from the numeric text of
 * every column after the first, is appended to the copy and printed last.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Data;
using System.Reflection;

using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Report.Section;
using Infragistics.Documents.Reports.Report.Text;

using SydaTia;
using Obbera.Data;

namespace BrateVan.Printing
{
	/// <summary>
	/// Prints a data table to a printer graphics context or to a PDF section.
	/// </summary>
	public class DataTablePrinter
	{
		/// <summary>
		/// Index values passed to GetDeviceCaps; Init reads HORZRES and VERTRES as the device's
		/// printable width and height in pixels and uses them as the right and bottom limits of the
		/// GDI layout.
		/// </summary>
		private const int HORZRES = 8;
		private const int VERTRES = 10;
		private const int PHYSICALOFFSETX = 112;
		private const int PHYSICALOFFSETY = 113;

		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(IntPtr hdc, int capindex);

		/// <summary>
		/// String-typed copy built by the constructor; all measuring and drawing read it, and
		/// AddSummary appends the summary row to it.
		/// </summary>
		private	DataTable				m_dataTable = null;
		private	Font					m_font = null;
		private	Font					m_fontItalics = null;
		private Infragistics.Documents.Reports.Graphics.Font m_fontPDF = null;
		private Infragistics.Documents.Reports.Graphics.Font m_fontPDFItalic = null;
		private float					m_fHeightFont;
		/// <summary>
		/// When true, the next pass re-runs Init or InitPDF to remeasure column widths; Print sets
		/// it back to true once a run has finished.
		/// </summary>
		private	bool					m_bFirstCall = false;
		/// <summary>
		/// Width of each column including two borders and one line width, in pixels after Init or
		/// in points after InitPDF, whichever ran last.
		/// </summary>
		private	float[]					m_fWidths = null;
		private float					m_fTotalWidth;
		private float					m_fLineWidth;
		private	float					m_fBorder;
		/// <summary>
		/// Current vertical drawing position; every header, row and summary advances it by one
		/// line, and GetYPos exposes it.
		/// </summary>
		private	float					m_yPos;
		private float					m_fLeftMargin;
		/// <summary>
		/// m_iActualRow and m_iLastRow bound the half-open row window still to print; -1 tells
		/// Print that a new run is starting.
		/// </summary>
		private int						m_iActualRow;
		private int						m_iLastRow;
		private int						m_iHorzRes;
		private	int						m_iVertRes;
		/// <summary>
		/// First table column of the current band and the number of columns in that band, set anew
		/// by each layout pass.
		/// </summary>
		private	int						m_iFirstColumn;
		private	int						m_iPrintColumns;
		/// <summary>
		/// Y position where the current band started; a later column band continued on a new page
		/// restarts from it.
		/// </summary>
		private float					m_fLastTopMargin;
		private	bool					m_bPrintHeader;
		private int						m_iTableArea = 0;
		private int						m_iTableRange = 0;
		private int						m_iTableType = 0;
		/// <summary>
		/// Pairs of (start row, row count) at indices 0-1, 2-3 and 4-5, selected by TableRange 1, 2
		/// or 3.
		/// </summary>
		private int[]					m_iRanges = null;
		private System.Drawing.RectangleF m_rectBounds = new System.Drawing.RectangleF(0.0f, 0.0f, 100.0f, 100.0f);

		/// <summary>
		/// Min, max, summed means and counts gathered across the ranges, used only for the overall
		/// summaries of types 4 to 6.
		/// </summary>
		private	float[]					m_fRangesMin = null;
		private	float[]					m_fRangesMax = null;
		private	float[]					m_fRangesMean = null;
		private	int[]					m_iRangesCount = null;
		/// <summary>
		/// Decimal places for each column, taken from the text of the last value parsed in that
		/// column.
		/// </summary>
		private	int[]					m_iPrecision = null;
		/// <summary>
		/// Formatted summary text per column; index 0 is never filled with a value because the
		/// label goes in the first cell.
		/// </summary>
		private	string[]				m_strSummary = null;
		private	int						m_iFlexColumn = -1;
		/// <summary>
		/// Makes AddSummary append the summary row at most once per instance.
		/// </summary>
		private	bool					m_bAddSumary = true;

		public DataTablePrinter(DataTable dataTable, bool	bOptimizeOneRow)
		{
			m_fHeightFont = 10.0f;

			m_iFirstColumn = 0;
			m_iPrintColumns = dataTable.Columns.Count;
			m_iActualRow = -1;
			m_iLastRow = dataTable.Rows.Count;

			m_bFirstCall = true;

			// Only a single-row table is turned sideways: one output row per source column,
			// holding the value in Value and the caption in Unit. The `as string` cast yields null
			// for any cell that is not already a string.
			if ((dataTable.Rows.Count == 1)&&(bOptimizeOneRow != false))
			{
				m_dataTable = new DataTable("PrintTable");
				m_dataTable.Columns.Add("Value", typeof(System.String));
				m_dataTable.Columns.Add("Unit", typeof(System.String));
				for (int i = 0; i < dataTable.Columns.Count; i++)
				{
					DataRow	dataRowInt = m_dataTable.NewRow();
						dataRowInt["Unit"] = dataTable.Columns[i].Caption;
						dataRowInt["Value"] = dataTable.Rows[0][i] as string;
					m_dataTable.Rows.Add(dataRowInt);
				}
				// The sideways table prints no captions and no summary, since Print and PrintPDF
				// call AddSummary only when this flag is set.
				m_bPrintHeader = false;
			}
			else
			{
				m_dataTable = new DataTable("PrintTable");

				int		iFlexible = 1;
				for (int i = 0; i < dataTable.Columns.Count; i++)
				{
					try
					{
						m_dataTable.Columns.Add(dataTable.Columns[i].Caption, typeof(System.String));
					}
					catch
					{
						// Add rejected this caption, such as a duplicate, so a running suffix is
						// added: three columns captioned Temp become Temp, Temp(1) and Temp(2).
						m_dataTable.Columns.Add(dataTable.Columns[i].Caption + "("+iFlexible.ToString()+")", typeof(System.String));
						iFlexible++;
					}
				}
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					DataRow	dataRowInt = m_dataTable.NewRow();
					for (int j = 0; j < dataTable.Columns.Count; j++)
						dataRowInt[j] = dataTable.Rows[i][j];
					m_dataTable.Rows.Add(dataRowInt);
				}
				m_bPrintHeader = true;
			}

			// GDI fonts use m_fHeightFont (10 points by default); the 9-point PDF fonts built here
			// are replaced by PrintPDF with fonts of m_fHeightFont.
			m_font = new Font(FontFamily.GenericSansSerif, m_fHeightFont);
			m_fontItalics = new Font(FontFamily.GenericSansSerif, m_fHeightFont, FontStyle.Italic);
			m_fontPDF = new Infragistics.Documents.Reports.Graphics.Font(PDFWriter.GetEasternFontName("Arial"), 9, Infragistics.Documents.Reports.Graphics.FontStyle.Regular);
			m_fontPDFItalic = new Infragistics.Documents.Reports.Graphics.Font(PDFWriter.GetEasternFontName("Arial"), 9, Infragistics.Documents.Reports.Graphics.FontStyle.Italic);
		}

		public int			TableArea
		{
			get { return m_iTableArea; }
			set { m_iTableArea = value; }
		}

		public int			TableRange
		{
			get { return m_iTableRange; }
			set { m_iTableRange = value; }
		}

		public int			TableType
		{
			get { return m_iTableType; }
			set { m_iTableType = value; }
		}

		public System.Drawing.RectangleF Bounds
		{
			get { return m_rectBounds; }
			set { m_rectBounds = value; }
		}

		public int[]		Ranges
		{
			get { return m_iRanges; }
			set { m_iRanges = value; }
		}

		/// <summary>
		/// Setting the height disposes and recreates both GDI fonts; widths are only remeasured on
		/// a pass where m_bFirstCall is true, and PDF fonts take the new height on the next
		/// PrintPDF.
		/// </summary>
		public float FontHeight
		{
			get { return m_fHeightFont; }
			set 
			{
				m_fHeightFont = value;
				m_font.Dispose();
				m_fontItalics.Dispose();
				m_font = new Font(FontFamily.GenericSansSerif, m_fHeightFont);
				m_fontItalics = new Font(FontFamily.GenericSansSerif, m_fHeightFont, FontStyle.Italic);
			}
		}

		public int FlexColumn
		{
			get { return m_iFlexColumn; }
			set { m_iFlexColumn = value; }
		}

		/// <summary>
		/// Draws one page, or the whole region, and returns true while more remains, so the caller
		/// keeps calling it with each new page's Graphics until it returns false. fTopMargin
		/// applies only to the first column band; later bands restart at the stored band top.
		/// </summary>
		public bool Print(Graphics g, float fTopMargin)
		{
			// The summary row must exist before Init measures widths, so its text widens the
			// columns as needed.
			if (m_bPrintHeader == true)
				AddSummary();

			// Pixel units make drawing coordinates match the pixel sizes that Init reads from the
			// device.
			g.PageUnit = GraphicsUnit.Pixel;

			int		iPossibleFirstRow = -1;
			int		iPossibleFirstColumn = -1;

			// Region mode clips to Bounds and resets all paging state on every call, so each call
			// redraws the table from its top-left corner and nothing carries over between calls.
			if (  m_iTableArea != 0 )
			{
				g.Clip = new Region(m_rectBounds);

				m_bFirstCall = true;
				m_iActualRow = -1;
				m_iFirstColumn = 0;
				m_fLeftMargin = m_rectBounds.X;
				m_yPos = m_rectBounds.Y;
			}
			else
			{
				// To print in printer
				if (m_iFirstColumn == 0)
					m_yPos = fTopMargin;
				else
					m_yPos = m_fLastTopMargin;
			}

			// Start of a run: the window covers all rows, minus the appended summary row for types
			// 1 to 6; 10 data rows plus the summary give Rows.Count 11 and m_iLastRow 10.
			if (m_iActualRow == -1)
			{
				m_iActualRow = 0;
				m_iLastRow = m_dataTable.Rows.Count;
				if ((m_bPrintHeader == true)&&(m_iTableType >= 1)&&(m_iTableType <= 6))
					m_iLastRow--;
				// Picks one (start, count) pair; TableRange 2 with Ranges {0,5,5,3,8,4} prints
				// rows 5 to 7 (m_iLastRow 8), clamped to Rows.Count. TableRange 0 keeps the whole
				// window.
				if (m_iRanges != null)
				{
					switch (m_iTableRange)
					{
					case 1: // LastValue
						m_iActualRow = m_iRanges[0];
						m_iLastRow = m_iRanges[0] + m_iRanges[1];
						break;
					case 2: // OneInterval
						m_iActualRow = m_iRanges[2];
						m_iLastRow = m_iRanges[2] + m_iRanges[3];
						break;
					case 3: // AllIntervals
						m_iActualRow = m_iRanges[4];
						m_iLastRow = m_iRanges[4] + m_iRanges[5];
						break;
					}
					if (m_iLastRow > m_dataTable.Rows.Count)
						m_iLastRow = m_dataTable.Rows.Count;
				}
			}

			while (true)
			{
				iPossibleFirstRow = -1;
				iPossibleFirstColumn = -1;

				// Before print first row
				m_fLastTopMargin = m_yPos;

				// Init?
				if (m_bFirstCall != false)
					Init(g);
				m_bFirstCall = false;

				// The last columns may need all of the free space
				if (m_iFlexColumn >= 0)
				{
					float	fSum = m_iHorzRes - m_fLeftMargin;
					for (int i = 0; i < m_fWidths.Length; i++)
						if (i != m_iFlexColumn)
							fSum -= m_fWidths[i]+m_fLineWidth;
					m_fWidths[m_iFlexColumn] = fSum;
				}

				// First calculate the columns to print on this row
				float	fWidth = m_fLeftMargin;
				int		iActualColumn = m_iFirstColumn;
				m_iPrintColumns = 0;
				m_fTotalWidth = m_fLineWidth;

				// Adds columns while their right edge stays left of HorzRes; the first column of a
				// band is always taken even when too wide. Where it stops, the next band's first
				// column and this band's first row are remembered.
				while (iActualColumn < m_dataTable.Columns.Count)
				{
					if ((fWidth + m_fWidths[iActualColumn] < m_iHorzRes)||(m_iPrintColumns == 0))
					{
						m_fTotalWidth += m_fWidths[iActualColumn];
						fWidth += m_fWidths[iActualColumn];
						m_iPrintColumns++;
						iActualColumn++;
					}
					else
					{
						iPossibleFirstRow = m_iActualRow;
						iPossibleFirstColumn = iActualColumn;
						break;
					}
				}

				// Print first row with the columns header names
				PrintHeader(g);

				// If only Summary -> Print and exit!!!
				float	fDY = m_font.GetHeight(g) + 1.0f;
				if (m_iTableType <= 3) // No Summary
				{
					
					// Print one or several rows of data
					while (m_iActualRow < m_iLastRow)
					{
						// A row needs fDY plus two line widths. If it would pass the bottom, the
						// page ends. With another column band pending, the next page prints the
						// rows from this band's first row onward with the next columns. Otherwise
						// it goes back to column 0 at the row that did not fit.
						if (m_yPos + fDY + 2.0f * m_fLineWidth >= m_iVertRes)
						{
							if ((iPossibleFirstRow >= 0)&&(iPossibleFirstColumn >= 0))
							{
								m_iActualRow = iPossibleFirstRow;
								m_iFirstColumn = iPossibleFirstColumn;
							}
							else
								m_iFirstColumn = 0;

							g.ResetClip();
							return true;
						}

						PrintRow(g);
						m_iActualRow++;
					}

					// Check if we can print more!!!
					if ((iPossibleFirstRow >= 0)&&(iPossibleFirstColumn >= 0))
					{
						if (m_iTableArea == 0)
						{
							m_iActualRow = iPossibleFirstRow;
							m_iFirstColumn = iPossibleFirstColumn;
							if (m_iActualRow == 0)
							{
								// Check remaining height
								float	fRemainingHeight = m_yPos - m_fLastTopMargin + 3.0f * fDY;
								if (m_yPos + fRemainingHeight < m_iVertRes)
								{
									// Still fit!!!
									m_yPos += 2.0f * fDY;
									continue;
								}
							}
							// Continue in another page!!!
							g.ResetClip();
							return true;
						}
					}
				}
				break;
			}

			// Finished?
			// Add Summary
			if (m_iTableType > 0)
				PrintSummary(g);
			m_iFirstColumn = 0;
			m_iActualRow = 0;
			m_bFirstCall = true;
			g.ResetClip();
			return false;
		}

		/// <summary>
		/// Reads the printable size through the HDC and releases it before any further drawing on
		/// g, since GDI+ calls fail while the handle is held. At 600 dpi the line width is 6 px and
		/// the border 24 px.
		/// </summary>
		private void Init(Graphics g)
		{
			// Resolution
			IntPtr hDC = g.GetHdc();
			m_iHorzRes = GetDeviceCaps(hDC, HORZRES);
			m_iVertRes = GetDeviceCaps(hDC, VERTRES);
			g.ReleaseHdc(hDC);

			// Line width (1 pixel for 100 dpi)
			m_fLineWidth = (float)(g.DpiX/100.0);

			// Border
			m_fBorder = (float)(g.DpiX/25.0);

			int		iNumCols = m_dataTable.Columns.Count;
			int		iNumRows = m_dataTable.Rows.Count;

			// Calculate width of each row (include SPACE characters!!!
			m_fWidths = new float[iNumCols];
			for (int iCol = 0; iCol < iNumCols; iCol++)
			{
				m_fWidths[iCol] = 0.0f;

				// Header
				try
				{
					string	strHeader = m_dataTable.Columns[iCol].Caption;

					// Flexible column?
					if (strHeader.EndsWith("$flexible"))
						m_iFlexColumn = iCol;

					float fWidthCol = g.MeasureString(strHeader, m_font).Width;
					if (fWidthCol > m_fWidths[iCol])
						m_fWidths[iCol] = fWidthCol;
				}
				catch {}
			}

			for (int iRow = 0; iRow < iNumRows; iRow++)
			{
				DataRow dataRowInt = m_dataTable.Rows[iRow];
				for (int iCol = 0; iCol < iNumCols; iCol++)
				{
					try
					{
						// A cell that throws while measuring, such as a null non-string value, is
						// skipped and simply doesn't widen its column.
						string	strValue = dataRowInt[iCol] as string ;
						float fWidthCol = g.MeasureString(strValue, m_font).Width;
						if (fWidthCol > m_fWidths[iCol])
							m_fWidths[iCol] = fWidthCol;
					}
					catch {}
				}
			}

			// Each column grows by one line width and a border on both sides: 300 px of text at
			// 600 dpi becomes 300 + 6 + 48 = 354.
			for (int iCol = 0; iCol < iNumCols; iCol++)
				m_fWidths[iCol] += m_fLineWidth + 2.0f * m_fBorder;

			// Print area
			if (m_iTableArea == 0)
			{
				// To print
				// Set left margin
				float	fSizeOneChar = g.MeasureString("ABCDEFGHIJ", m_font).Width/10.0f;
				// Left margin is five average character widths, taken as a tenth of the width of
				// ten capitals.
				m_fLeftMargin = 5.0f * fSizeOneChar;
			}
			else
				m_fLeftMargin = m_rectBounds.X; // The print region start at m_fLeftMargin
		}

		/// <summary>
		/// Draws the top rule, m_iPrintColumns + 1 vertical separators and the captions of the
		/// current band, then advances by one line and draws the rule below. Without a header only
		/// that lower rule is drawn, but the line of space is still used.
		/// </summary>
		private void PrintHeader(Graphics g)
		{
			float	fDY = m_font.GetHeight(g) + 1.0f;
			int		iNumCols = m_dataTable.Columns.Count;
			Pen		pen = new Pen(Color.Gray);
					pen.Width = m_fLineWidth;

			// Print header and paint lines
			if (m_bPrintHeader != false)
			{
				g.DrawLine(pen, m_fLeftMargin, m_yPos, m_fLeftMargin + m_fTotalWidth, m_yPos);
				float	fXPosInt = m_fLeftMargin;
				for (int iCol = 0; iCol <= m_iPrintColumns; iCol++)
				{
					g.DrawLine(pen, fXPosInt, m_yPos, fXPosInt, m_yPos + fDY + 2 * m_fLineWidth);
					// The extra right-hand separator needs no further width, and this guard keeps
					// the index inside m_fWidths.
					if (iCol + m_iFirstColumn < m_fWidths.Length)
						fXPosInt += m_fWidths[m_iFirstColumn+iCol];
				}

				StringFormat	stringFormatInt = new StringFormat();
				stringFormatInt.Alignment = StringAlignment.Near;
				fXPosInt = m_fLeftMargin + m_fBorder + m_fLineWidth;
				for (int iCol = 0; iCol < m_iPrintColumns; iCol++)
				{
					RectangleF rectText = new RectangleF( fXPosInt, 
														  m_yPos + m_fLineWidth,
														  fXPosInt + m_fWidths[m_iFirstColumn+iCol],
														  m_yPos + m_fLineWidth + fDY
														);

					// For summary-only types 4 to 6 the first caption of each band is left blank.
					if ((m_iTableType <= 3)||(iCol > 0))
					{
						string	strText = m_dataTable.Columns[m_iFirstColumn+iCol].Caption;
						if (strText.EndsWith("$flexible"))
							strText = strText.Replace("$flexible", string.Empty);
						g.DrawString(strText, m_font, Brushes.Black, rectText, stringFormatInt);
					}
					fXPosInt += m_fWidths[m_iFirstColumn+iCol];
				}
			}
			m_yPos += fDY + 2.0f * m_fLineWidth;
			g.DrawLine(pen, m_fLeftMargin, m_yPos, m_fLeftMargin + m_fTotalWidth, m_yPos);

			pen.Dispose();
		}

		/// <summary>
		/// Builds the localized label for TableType 1 to 6, fills m_strSummary through FillResults,
		/// and appends a row with the label in column 0 and the results in the other columns; other
		/// types add nothing.
		/// </summary>
		private void AddSummary()
		{
			if (m_bAddSumary == false)
				return;
			m_bAddSumary = false;
			string	strSummary = string.Empty;
			System.Resources.ResourceManager resHelp = new System.Resources.ResourceManager("BrateVan.BrateVan", GetType().Assembly);
			switch (m_iTableType)
			{
				case 1:
				{
					strSummary = SydaTia.Localize.GetText(resHelp, "Label.Minimum.Text");
					FillResults(true, false, false, false);
				}
				break;
				case 2:
				{
					strSummary = SydaTia.Localize.GetText(resHelp, "Label.Maximum.Text");
					FillResults(false, true, false, false);
				}
				break;
				case 3:
				{
					strSummary = SydaTia.Localize.GetText(resHelp, "Label.Average.Text");
					FillResults(false, false, true, false);
				}
				break;
				case 4:
				{
					strSummary = SydaTia.Localize.GetText(resHelp, "Label.OverallMinimum.Text");
					FillResults(true, false, false, true);
				}
				break;
				case 5:
				{
					strSummary = SydaTia.Localize.GetText(resHelp, "Label.OverallMaximum.Text");
					FillResults(false, true, false, true);
				}
				break;
				case 6:
				{
					strSummary = SydaTia.Localize.GetText(resHelp, "Label.OverallAverage.Text");
					FillResults(false, false, true, true);
				}
				break;
				default:
					return; // No Summary!!!
			}

			DataRow	dataRowInt = m_dataTable.NewRow();
			dataRowInt[0] = strSummary;
			// Starts at 1 because column 0 holds the label; m_strSummary has one entry per column.
			for (int i = 1; i < m_strSummary.Length; i++)
				dataRowInt[i] = m_strSummary[i];
			m_dataTable.Rows.Add(dataRowInt);
		}

		/// <summary>
		/// Draws the summary line for the current band. The label is placed in the band's first
		/// cell, whichever table column that is, and other cells take m_strSummary at their table
		/// index.
		/// </summary>
		private void PrintSummary(Graphics g)
		{
			float	fDY = m_font.GetHeight(g) + 1.0f;
			int		iNumCols = m_dataTable.Columns.Count;
			Pen		pen = new Pen(Color.Gray);
					pen.Width = m_fLineWidth;

			// Paint lines
			float	fXPosInt = m_fLeftMargin;
			for (int iCol = 0; iCol <= m_iPrintColumns; iCol++)
			{
				// Print vertical lines
				g.DrawLine(pen, fXPosInt, m_yPos, fXPosInt, m_yPos + fDY + 2 * m_fLineWidth);
				if (iCol+m_iFirstColumn < m_fWidths.Length)
					fXPosInt += m_fWidths[m_iFirstColumn+iCol];
			}

			StringFormat stringFormatInt = new StringFormat();
			stringFormatInt.Alignment = StringAlignment.Near;
			fXPosInt = m_fLeftMargin + m_fBorder + m_fLineWidth;
			System.Resources.ResourceManager resHelp = new System.Resources.ResourceManager("BrateVan.BrateVan", GetType().Assembly);
			for (int iCol = 0; iCol < m_iPrintColumns; iCol++)
			{
				RectangleF rectText = new RectangleF( fXPosInt, 
													  m_yPos + m_fLineWidth,
													  fXPosInt + m_fWidths[m_iFirstColumn+iCol],
													  m_yPos + m_fLineWidth + fDY
													);
				string		strText = "???";
				// FillResults runs when the first cell is drawn, so m_strSummary is recomputed
				// before any later cell of this loop reads it.
				if (iCol == 0)
				{
					switch (m_iTableType)
					{
						case 1:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.Minimum.Text");
							FillResults(true, false, false, false);
						}
						break;
						case 2:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.Maximum.Text");
							FillResults(false, true, false, false);
						}
						break;
						case 3:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.Average.Text");
							FillResults(false, false, true, false);
						}
						break;
						case 4:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.OverallMinimum.Text");
							FillResults(true, false, false, true);
						}
						break;
						case 5:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.OverallMaximum.Text");
							FillResults(false, true, false, true);
						}
						break;
						case 6:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.OverallAverage.Text");
							FillResults(false, false, true, true);
						}
						break;
					}
				}
				else
					strText = m_strSummary[m_iFirstColumn+iCol];
				g.DrawString(strText, m_font, Brushes.Black, rectText, stringFormatInt);
				fXPosInt += m_fWidths[m_iFirstColumn+iCol];
			}

			m_yPos += fDY + 2.0f * m_fLineWidth;
			g.DrawLine(pen, m_fLeftMargin, m_yPos, m_fLeftMargin + m_fTotalWidth, m_yPos);

			pen.Dispose();
		}

		/// <summary>
		/// Draws the separators and cells of m_iActualRow for the current band, then moves down one
		/// line and draws the rule below.
		/// </summary>
		private void PrintRow(Graphics g)
		{
			float	fDY = m_font.GetHeight(g) + 1.0f;
			int		iNumCols = m_dataTable.Columns.Count;
			Pen		pen = new Pen(Color.Gray);
					pen.Width = m_fLineWidth;

			// Paint lines
			float	fXPosInt = m_fLeftMargin;
			for (int iCol = 0; iCol <= m_iPrintColumns; iCol++)
			{
				g.DrawLine(pen, fXPosInt, m_yPos, fXPosInt, m_yPos + fDY + 2 * m_fLineWidth);
				if (m_iFirstColumn+iCol < m_fWidths.Length)
					fXPosInt += m_fWidths[m_iFirstColumn+iCol];
			}

			DataRow	dataRowInt = m_dataTable.Rows[m_iActualRow];
			StringFormat	stringFormatInt = new StringFormat();
			stringFormatInt.Alignment = StringAlignment.Near;
			fXPosInt = m_fLeftMargin + m_fBorder + m_fLineWidth;
			for (int iCol = 0; iCol < m_iPrintColumns; iCol++)
			{
				string		strText = dataRowInt[m_iFirstColumn+iCol] as string ;
				RectangleF rectText = new RectangleF( fXPosInt, 
													  m_yPos + m_fLineWidth,
													  m_fWidths[m_iFirstColumn+iCol],
													  m_yPos + m_fLineWidth + fDY
													);
				// Italics?
				if (strText.StartsWith("*"))
					g.DrawString(strText.Substring(1), m_fontItalics, Brushes.Black, rectText, stringFormatInt);
				else
				{
					// See the size of the text
					string	strSubText = strText;
					SizeF	sizeText = g.MeasureString(strSubText, m_font);
					// Text that is too wide is cut from the end with " ..." added, trying
					// "Temperature ...", "Temperatur ..." and so on down to one character; the
					// last try is drawn even if still too wide.
					if (sizeText.Width > rectText.Width)
					{
						for (int iChar = strText.Length; iChar > 0; iChar--)
						{
							strSubText = strText.Substring(0, iChar) + " ...";
							if (g.MeasureString(strSubText, m_font).Width < rectText.Width)
								break;
						}
					}
					g.DrawString(strSubText, m_font, Brushes.Black, rectText, stringFormatInt);
				}
				fXPosInt += m_fWidths[m_iFirstColumn+iCol];
			}

			m_yPos += fDY + 2.0f * m_fLineWidth;
			g.DrawLine(pen, m_fLeftMargin, m_yPos, m_fLeftMargin + m_fTotalWidth, m_yPos);

			pen.Dispose();
		}

		/// <summary>
		/// Lays out the whole table in one call, adding pages to sectionPDF as needed and returning
		/// the last page used. Positions are PDF points: page mode starts at fFieldTop with a
		/// 40-point left margin, and region mode scales Bounds by 72/256 (X 512 becomes 144).
		/// </summary>
		public Infragistics.Documents.Reports.Report.Section.ISectionPage PrintPDF(
			Infragistics.Documents.Reports.Report.Section.ISection sectionPDF,
			Infragistics.Documents.Reports.Report.Section.ISectionPage page,
			float fFieldLeft,
			float fFieldTop,
			float fFieldWidth,
			float fFieldHeight)
		{
			// UI cultures 0x0004 and 0x0804 get the MingLiu font, all others Arial, both at
			// m_fHeightFont.
			int	iCurrentLCID = System.Globalization.CultureInfo.CurrentUICulture.LCID;
			switch (iCurrentLCID)
			{
				case 0x0004: // Chinese Simplified
				case 0x0804: // Chinese Simplified (PRC)
					m_fontPDF = new Infragistics.Documents.Reports.Graphics.Font("MingLiu", m_fHeightFont, Infragistics.Documents.Reports.Graphics.FontStyle.Regular);
					m_fontPDFItalic = new Infragistics.Documents.Reports.Graphics.Font("MingLiu", m_fHeightFont, Infragistics.Documents.Reports.Graphics.FontStyle.Italic);
					break;
				default:
					m_fontPDF = new Infragistics.Documents.Reports.Graphics.Font("Arial", m_fHeightFont, Infragistics.Documents.Reports.Graphics.FontStyle.Regular);
					m_fontPDFItalic = new Infragistics.Documents.Reports.Graphics.Font("Arial", m_fHeightFont, Infragistics.Documents.Reports.Graphics.FontStyle.Italic);
					break;
			}

			if (m_bPrintHeader == true)
				AddSummary();

			ISectionPage	pagePDF = page;

			if ( m_iTableArea == 0 )
				m_yPos = fFieldTop; 
			else 
			{
				m_yPos = 72 * m_rectBounds.Y / 256;
				m_bFirstCall = true;
			}
			// Widths are measured on the first call and in region mode; later page-mode calls
			// reuse them.
			if (m_bFirstCall)
				InitPDF();
			m_bFirstCall = false;
			// Each call starts from column 0, and the lines below recompute the row window as in
			// Print.
			m_iFirstColumn = 0;

			float	fMaxWidth = pagePDF.Width - 30.0f;
			float	fMaxHeight = pagePDF.Height - 20.0f;
			if ( m_iTableArea == 0 ) 
				m_fLeftMargin = 40.0f;
			else 
			{
				m_fLeftMargin = 72 * m_rectBounds.X / 256;
				fMaxWidth = m_fLeftMargin + 72 * m_rectBounds.Width / 256;
				fMaxHeight = m_yPos + (73 * m_rectBounds.Height / 256);
			}

			m_iActualRow = 0;
			m_iLastRow = m_dataTable.Rows.Count;
			if ((m_bPrintHeader == true)&&(m_iTableType >= 1)&&(m_iTableType <= 6))
				m_iLastRow--;
			if ( m_iRanges != null ) 
			{
				switch ( m_iTableRange ) 
				{
					case 1: // LastValue
						m_iActualRow = m_iRanges[0];
						m_iLastRow = m_iRanges[0] + m_iRanges[1];
						break;
					case 2: // OneInterval
						m_iActualRow = m_iRanges[2];
						m_iLastRow = m_iRanges[2] + m_iRanges[3];
						break;
					case 3: // AllIntervals
						m_iActualRow = m_iRanges[4];
						m_iLastRow = m_iRanges[4] + m_iRanges[5];
						break;
				}
				if (m_iLastRow > m_dataTable.Rows.Count)
					m_iLastRow = m_dataTable.Rows.Count;
			}

			// Row height in points is font height plus one, not a measured value.
			float	fDY = m_fHeightFont + 1.0f;
			while (true)
			{
				/* Check right-bottom limits!!! */
				int	iPossibleFirstRow = -1;
				int	iPossibleFirstColumn = -1;
				bool	bNewPage = false;

				// Before print first row
				m_fLastTopMargin = m_yPos;

				// First calculate the columns to print on this row
				m_iPrintColumns = 0;
				float fWidth = m_fLeftMargin;
				m_fTotalWidth = 0.0f;
				int iActualColumn = m_iFirstColumn;
				// Same band selection as Print, but the limit is fMaxWidth and m_fTotalWidth
				// starts at zero.
				while (iActualColumn < m_dataTable.Columns.Count)
				{
					if ((fWidth + m_fWidths[iActualColumn] < fMaxWidth)||(m_iPrintColumns == 0))
					{
						m_fTotalWidth += m_fWidths[iActualColumn];
						fWidth += m_fWidths[iActualColumn];
						m_iPrintColumns++;
						iActualColumn++;
					}
					else
					{
						iPossibleFirstRow = m_iActualRow;
						iPossibleFirstColumn = iActualColumn;
						break;
					}
				}

				// Print first row with the columns header names
				PrintHeaderPDF(pagePDF);

				// If only Summary -> Print and exit!!!
				if (m_iTableType <= 3) // No Summary
				{
					// Print one or several rows of data
					while (m_iActualRow < m_iLastRow)
					{
						// When the next row would pass fMaxHeight, the page ends and the rows or
						// band to resume from are set as in Print.
						if (m_yPos + fDY + 2.0f * m_fLineWidth >= fMaxHeight)
						{
							if ((iPossibleFirstRow >= 0)&&(iPossibleFirstColumn >= 0))
							{
								m_iActualRow = iPossibleFirstRow;
								m_iFirstColumn = iPossibleFirstColumn;
							}
							else
								m_iFirstColumn = 0;

							bNewPage = true;
							break;
						}

						PrintRowPDF(pagePDF);
						m_iActualRow++;
					}

					// Check if we can print more!!!
					if ((bNewPage == false)&&(iPossibleFirstRow >= 0)&&(iPossibleFirstColumn >= 0))
					{
						if (m_iTableArea == 0)
						{
							m_iActualRow = iPossibleFirstRow;
							m_iFirstColumn = iPossibleFirstColumn;
							if (m_iActualRow == 0)
							{
								// Check remaining height
								float	fRemainingHeight = m_yPos - m_fLastTopMargin + 3.0f * fDY;
								if (m_yPos + fRemainingHeight < fMaxHeight)
								{
									// Still fit!!!
									m_yPos += 2.0f * m_fHeightFont;
									continue;
								}
							}
							// Continue in another page!!!
							bNewPage = true;
						}
					}
				}

				// Nothing left for another page: the summary is drawn only if a full line still
				// fits, and the current page is returned.
				if (bNewPage == false)
				{
					// Add Summary
					if ((m_iTableType > 0)&&((m_yPos + fDY + 2.0f * m_fLineWidth) <= fMaxHeight))
						PrintSummaryPDF(pagePDF);
					return pagePDF;
				}

				// Region mode never adds pages; it leaves the loop and goes straight to the
				// summary check.
				if (m_iTableArea != 0)
					break;

				// New Page
				pagePDF = sectionPDF.AddPage();
				if (m_iFirstColumn == 0)
					m_yPos = 40.0f; 
				else
					m_yPos = m_fLastTopMargin;
			}

			// Add Summary
			if ((m_iTableType > 0)&&((m_yPos + fDY + 2.0f * m_fLineWidth) <= fMaxHeight))
				PrintSummaryPDF(pagePDF);
			// Region output resets the y position to zero, which GetYPos then reports.
			m_yPos = 0.0f;
			return pagePDF;
		}
		
		/// <summary>
		/// Measures text in points on an offscreen 5000 by 1000 bitmap with GDI Arial at
		/// m_fHeightFont, so widths match PDF coordinates. With a 1-point line and 4-point borders,
		/// a 60-point caption gives a 69-point column.
		/// </summary>
		private void InitPDF()
		{
			// Line width
			m_fLineWidth = 1.0f;

			// Border
			m_fBorder = 4.0f;

			int		iNumCols = m_dataTable.Columns.Count;
			int		iNumRows = m_dataTable.Rows.Count;

			Bitmap	bitmapInt = new Bitmap(5000, 1000);
			Graphics	gInt = Graphics.FromImage(bitmapInt);
			gInt.PageUnit = GraphicsUnit.Point;
			System.Drawing.Font	fontInt = new System.Drawing.Font("Arial", m_fHeightFont);

			float	fFontToPDF = 1.0f;

			// Calculate width of each row (include SPACE characters!!!
			m_fWidths = new float[iNumCols];
			for (int iCol = 0; iCol < iNumCols; iCol++)
			{
				m_fWidths[iCol] = 0.0f;

				// Header
				try
				{
					string	strHeader = m_dataTable.Columns[iCol].Caption;
					float fWidthCol = fFontToPDF * gInt.MeasureString(strHeader, fontInt).Width;
					if (fWidthCol > m_fWidths[iCol])
						m_fWidths[iCol] = fWidthCol;
				}
				catch {}
			}

			for (int iRow = 0; iRow < iNumRows; iRow++)
			{
				DataRow dataRowInt = m_dataTable.Rows[iRow];
				for (int iCol = 0; iCol < iNumCols; iCol++)
				{
					try
					{
						string	strValue = dataRowInt[iCol] as string ;
						float fWidthCol = fFontToPDF * gInt.MeasureString(strValue, fontInt).Width;
						if (fWidthCol > m_fWidths[iCol])
							m_fWidths[iCol] = fWidthCol;
					}
					catch {}
				}
			}

			for (int iCol = 0; iCol < iNumCols; iCol++)
				m_fWidths[iCol] += m_fLineWidth + 2.0f * m_fBorder;
		}

		/// <summary>
		/// Draws a gray line as a filled canvas: vertical when the x values match, otherwise
		/// horizontal at fY1. The size is the coordinate difference, so the second point must lie
		/// right of or below the first.
		/// </summary>
		private void AddLinePDF(Infragistics.Documents.Reports.Report.Section.ISectionPage pdfPage, float fX1, float fY1, float fX2, float fY2)
		{
			if (fX1 == fX2)
			{
				ICanvas	canvasLine = pdfPage.AddCanvas(fX1, fY1);
					canvasLine.Width = new FixedWidth(m_fLineWidth);
					canvasLine.Height = new FixedHeight(fY2-fY1);
					canvasLine.Background = new Infragistics.Documents.Reports.Report.Background(Infragistics.Documents.Reports.Graphics.Colors.Gray);
			}
			else
			{
				ICanvas	canvasLine = pdfPage.AddCanvas(fX1, fY1);
					canvasLine.Width = new FixedWidth(fX2-fX1);
					canvasLine.Height = new FixedHeight(m_fLineWidth);
					canvasLine.Background = new Infragistics.Documents.Reports.Report.Background(Infragistics.Documents.Reports.Graphics.Colors.Gray);
			}
		}

		/// <summary>
		/// PDF form of PrintHeader; separators are font height plus two line widths plus one tall,
		/// the same amount y then advances.
		/// </summary>
		private void PrintHeaderPDF(Infragistics.Documents.Reports.Report.Section.ISectionPage pdfPage)
		{
			// Print header and paint lines
			if (m_bPrintHeader)
			{
				AddLinePDF(pdfPage, m_fLeftMargin, m_yPos, m_fLeftMargin+m_fTotalWidth, m_yPos);
				float	fXPosInt = m_fLeftMargin;
				for (int iCol = 0; iCol <= m_iPrintColumns; iCol++)
				{
					AddLinePDF(pdfPage, fXPosInt, m_yPos, fXPosInt, m_yPos+m_fHeightFont+2*m_fLineWidth+1.0f);
					if (iCol+m_iFirstColumn < m_fWidths.Length)
						fXPosInt += m_fWidths[m_iFirstColumn+iCol];
				}

				fXPosInt = m_fLeftMargin + m_fBorder + m_fLineWidth;
				for (int iCol = 0; iCol < m_iPrintColumns; iCol++)
				{
					IText	textInt;
							textInt = pdfPage.AddText(fXPosInt, m_yPos+m_fLineWidth);
							textInt.Width = new FixedWidth(m_fWidths[m_iFirstColumn+iCol]);
							textInt.Height = new FixedHeight(m_fHeightFont);
							textInt.Style = new Infragistics.Documents.Reports.Report.Text.Style(m_fontPDF, Infragistics.Documents.Reports.Graphics.Brushes.Black);
							textInt.AddContent(m_dataTable.Columns[m_iFirstColumn+iCol].Caption);
					fXPosInt += m_fWidths[m_iFirstColumn+iCol];
				}
			}
			m_yPos += m_fHeightFont + 1.0f + 2 * m_fLineWidth;		
			AddLinePDF(pdfPage, m_fLeftMargin, m_yPos, m_fLeftMargin + m_fTotalWidth, m_yPos);
		}

		/// <summary>
		/// PDF form of PrintRow; a leading asterisk picks the italic font, and cells are fixed to
		/// the column width with no shortening of the text.
		/// </summary>
		private void PrintRowPDF(Infragistics.Documents.Reports.Report.Section.ISectionPage pdfPage)
		{
			// Print Rows
			float	fXPosInt = m_fLeftMargin;
			for (int iCol = 0; iCol <= m_iPrintColumns; iCol++)
			{
				AddLinePDF(pdfPage, fXPosInt, m_yPos, fXPosInt, m_yPos+m_fHeightFont+2.0f*m_fLineWidth+1.0f);
				if (iCol+m_iFirstColumn < m_fWidths.Length)
					fXPosInt += m_fWidths[m_iFirstColumn+iCol];
			}

			DataRow	dataRowInt = m_dataTable.Rows[m_iActualRow];
			fXPosInt = m_fLeftMargin + m_fBorder + m_fLineWidth;
			for (int iCol = 0; iCol < m_iPrintColumns; iCol++)
			{
				string		strText = dataRowInt[m_iFirstColumn+iCol] as string ;
				// Italics?
				if (strText.StartsWith("*"))
				{
					IText	textInt;
							textInt = pdfPage.AddText(fXPosInt, m_yPos+m_fLineWidth);
							textInt.Width = new FixedWidth(m_fWidths[m_iFirstColumn+iCol]);
							textInt.Height = new FixedHeight(m_fHeightFont);
							textInt.Style = new Infragistics.Documents.Reports.Report.Text.Style(m_fontPDFItalic, Infragistics.Documents.Reports.Graphics.Brushes.Black);
							textInt.AddContent(strText);
				}
				else
				{
					IText	textInt;

							textInt = pdfPage.AddText(fXPosInt, m_yPos+m_fLineWidth);
							textInt.Width = new FixedWidth(m_fWidths[m_iFirstColumn+iCol]);
							textInt.Height = new FixedHeight(m_fHeightFont);
					textInt.Style = new Infragistics.Documents.Reports.Report.Text.Style(m_fontPDF, Infragistics.Documents.Reports.Graphics.Brushes.Black);
							textInt.AddContent(strText);
				}
				fXPosInt += m_fWidths[m_iFirstColumn+iCol];
			}

			m_yPos += m_fHeightFont + 2.0f * m_fLineWidth + 1.0f;
			AddLinePDF(pdfPage, m_fLeftMargin, m_yPos, m_fLeftMargin + m_fTotalWidth, m_yPos);
		}

		/// <summary>
		/// PDF form of PrintSummary; FillResults again runs on the band's first cell before the
		/// other cells read m_strSummary.
		/// </summary>
		private void PrintSummaryPDF(Infragistics.Documents.Reports.Report.Section.ISectionPage pdfPage)
		{
			// Paint lines
			float	fXPosInt = m_fLeftMargin;
			for (int iCol = 0; iCol <= m_iPrintColumns; iCol++)
			{
				AddLinePDF(pdfPage, fXPosInt, m_yPos, fXPosInt, m_yPos+m_fHeightFont+2.0f*m_fLineWidth+1.0f);
				if (iCol+m_iFirstColumn < m_fWidths.Length)
					fXPosInt += m_fWidths[m_iFirstColumn+iCol];
			}

			fXPosInt = m_fLeftMargin + m_fBorder + m_fLineWidth;
			System.Resources.ResourceManager resHelp = new System.Resources.ResourceManager("BrateVan.BrateVan", GetType().Assembly);
			for (int iCol = 0; iCol < m_iPrintColumns; iCol++)
			{
				string		strText = "???";
				if (iCol == 0)
				{
					switch (m_iTableType)
					{
						case 1:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.Minimum.Text");
							FillResults(true, false, false, false);
						}
						break;
						case 2:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.Maximum.Text");
							FillResults(false, true, false, false);
						}
						break;
						case 3:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.Average.Text");
							FillResults(false, false, true, false);
						}
						break;
						case 4:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.OverallMinimum.Text");
							FillResults(true, false, false, true);
						}
						break;
						case 5:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.OverallMaximum.Text");
							FillResults(false, true, false, true);
						}
						break;
						case 6:
						{
							strText = SydaTia.Localize.GetText(resHelp, "Label.OverallAverage.Text");
							FillResults(false, false, true, true);
						}
						break;
					}
				}
				else
					strText = m_strSummary[m_iFirstColumn+iCol];
				IText	textInt;
						textInt = pdfPage.AddText(fXPosInt, m_yPos+m_fLineWidth);
						textInt.Width = new FixedWidth(m_fWidths[m_iFirstColumn+iCol]);
						textInt.Height = new FixedHeight(m_fHeightFont);
						textInt.Style = new Infragistics.Documents.Reports.Report.Text.Style(m_fontPDF, Infragistics.Documents.Reports.Graphics.Brushes.Black);
						textInt.AddContent(strText);
				fXPosInt += m_fWidths[m_iFirstColumn+iCol];
			}

			m_yPos += m_fHeightFont + 1.0f + 2 * m_fLineWidth;
			AddLinePDF(pdfPage, m_fLeftMargin, m_yPos, m_fLeftMargin + m_fTotalWidth, m_yPos);
		}

		/// <summary>
		/// Lets the caller place following content below the table.
		/// </summary>
		public float GetYPos()
		{
			return m_yPos;
		}

        /// <summary>
        /// Resets every accumulator (min to MaxValue, max to -MaxValue, text to "-"). Types 1 to 3
        /// compute one range selected by TableRange. Types 4 to 6 compute each of the three ranges
        /// with a positive count and, with bOverallValue, replace the text with overall values.
        /// TableRange 1 to 3 with no Ranges leaves every cell "-".
        /// </summary>
        private void FillResults(bool bMin, bool bMax, bool bMean, bool bOverallValue)
        {
			// Initialize results
			int	iColumns = m_dataTable.Columns.Count;
			m_fRangesMin = new float[iColumns];
			m_fRangesMax = new float[iColumns];
			m_fRangesMean = new float[iColumns];
			m_iRangesCount = new int[iColumns];
			m_iPrecision = new int[iColumns];
			m_strSummary = new string[iColumns];
			for (int i = 0; i < iColumns; i++)
			{
				m_fRangesMin[i] = float.MaxValue;
				m_fRangesMax[i] = -float.MaxValue;
				m_fRangesMean[i] = 0.0f;
				m_iRangesCount[i] = 0;
				m_iPrecision[i] = 0;
				m_strSummary[i] = "-";
			}
			if (m_iTableType == 0)
				return;

			// Compute results
			switch (m_iTableType)
			{
				case 1:
				case 2:
				case 3:
					switch (m_iTableRange)
					{
						// Range index 0 keeps the whole-table result out of the per-range
						// accumulators.
						case 0: // Whole Table
						{
							ComputeResults(0, m_dataTable.Rows.Count, 0, bMin, bMax, bMean);
						}
						break;
						case 1: // Last Value
						{
							if (m_iRanges != null)
								ComputeResults(m_iRanges[0], m_iRanges[1], 1, bMin, bMax, bMean);
						}
						break;
						case 2: // One Interval
						{
							if (m_iRanges != null)
								ComputeResults(m_iRanges[2], m_iRanges[3], 2, bMin, bMax, bMean);
						}
						break;
						case 3: // All Intervals
						{
							if (m_iRanges != null)
								ComputeResults(m_iRanges[4], m_iRanges[5], 3, bMin, bMax, bMean);
						}
						break;
					}
					break;
				default:
				{
					if (m_iRanges != null)
					{
						// Only pairs with a positive row count are computed; each call folds its
						// range result into the accumulators.
						for (int i = 0; i < 3; i++)
							if (m_iRanges[2*i+1] > 0)
								ComputeResults(m_iRanges[2*i], m_iRanges[2*i+1], i+1, bMin, bMax, bMean);
						// Overall results?
						if (bOverallValue)
						{
							if (bMin)
							{
								for (int iCol = 1; iCol < iColumns; iCol++)
									if (m_fRangesMin[iCol] == float.MaxValue)
										m_strSummary[iCol] = "-";
									else
										m_strSummary[iCol] = m_fRangesMin[iCol].ToString("F"+m_iPrecision[iCol].ToString());
							}
							if (bMax)
							{
								for (int iCol = 1; iCol < iColumns; iCol++)
									if (m_fRangesMax[iCol] == -float.MaxValue)
										m_strSummary[iCol] = "-";
									else
										m_strSummary[iCol] = m_fRangesMax[iCol].ToString("F"+m_iPrecision[iCol].ToString());
							}
							// The overall mean is the mean of the range means, not of all rows:
							// ranges averaging 2.0 over 10 rows and 4.0 over 2 rows give 3.0.
							if (bMean)
							{
								for (int iCol = 1; iCol < iColumns; iCol++)
									if (m_iRangesCount[iCol] > 0)
										m_strSummary[iCol] = (m_fRangesMean[iCol] / m_iRangesCount[iCol]).ToString("F"+m_iPrecision[iCol].ToString());
									else
										m_strSummary[iCol] = "-";
							}
						}
					}
					else
						ComputeResults(0, m_dataTable.Rows.Count, 0, bMin, bMax, bMean);
					break;
				}
			}
        }
		
	    /// <summary>
	    /// Scans iRows rows from iStart, parses columns 1 onward, writes min, max or mean text into
	    /// m_strSummary and, when iRange is above 0, folds the result into the range accumulators.
	    /// iStart + iRows beyond Rows.Count throws, since the row lookup is outside the try.
	    /// </summary>
	    private void ComputeResults(int iStart, int iRows, int iRange, bool bMin, bool bMax, bool bMean)
        {
			// With nothing requested the method leaves m_strSummary untouched.
			if ((bMin == false)&&(bMax == false)&&(bMean == false))
				return;

			int		iColumns = m_dataTable.Columns.Count;

			float[]	fMin = new float[iColumns];
			float[]	fMax = new float[iColumns];
			float[]	fMean = new float[iColumns];
			int[]		iCount = new int[iColumns];
			for (int i = 0; i < iColumns; i++)
			{
				fMin[i] = float.MaxValue;
				fMax[i] = -float.MaxValue;
				fMean[i] = 0.0f;
				iCount[i] = 0;
				// Every call clears the text, so after several ranges only the last range's text
				// remains unless the overall pass overwrites it.
				m_strSummary[i] = "-";
			}

			string		sNumberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

			// Compute values
			for (int iRow = 0; iRow < iRows; iRow++)
			{
				DataRow dataRowInt = m_dataTable.Rows[iStart+iRow];
				for (int iCol = 1; iCol < iColumns; iCol++)
				{
					try
					{
						string	strValue = dataRowInt[iCol] as string ;
						// Strips the italic marker and skips "-" cells; text Convert.ToSingle
						// cannot parse under the current culture is dropped by the catch.
						if (strValue.StartsWith("*"))
							strValue = strValue.Substring(1);

						if (strValue != "-")
						{
							float	fValue = Convert.ToSingle(strValue);
							if (fValue < fMin[iCol])
								fMin[iCol] = fValue;
							if (fValue > fMax[iCol])
								fMax[iCol] = fValue;
							fMean[iCol] += fValue;
							iCount[iCol]++;
							// Precision comes from the digits after the culture's decimal
							// separator in the last such value: "12.345" gives 3 and format F3;
							// values without a separator leave it unchanged.
							int	iSepCharIndex = strValue.IndexOf(sNumberDecimalSeparator);
								if (iSepCharIndex >= 0)
									m_iPrecision[iCol] = strValue.Length - iSepCharIndex - 1;
						}
					}
					catch {}
				}
			}

			// Show results
			if (bMin)
			{
				for (int iCol = 1; iCol < iColumns; iCol++)
				{
					if (fMin[iCol] == float.MaxValue)
						m_strSummary[iCol] = "-";
					else
					{
						m_strSummary[iCol] = fMin[iCol].ToString("F"+m_iPrecision[iCol].ToString());
						if ((iRange > 0)&&(fMin[iCol] < m_fRangesMin[iCol]))
							m_fRangesMin[iCol] = fMin[iCol];
					}
				}
			}
			if (bMax)
			{
				for (int iCol = 1; iCol < iColumns; iCol++)
				{
					if (fMax[iCol] == -float.MaxValue)
						m_strSummary[iCol] = "-";
					else
					{
						m_strSummary[iCol] = fMax[iCol].ToString("F"+m_iPrecision[iCol].ToString());
						if ((iRange > 0)&&(fMax[iCol] > m_fRangesMax[iCol]))
							m_fRangesMax[iCol] = fMax[iCol];
					}
				}
			}
			if (bMean)
			{
				for (int iCol = 1; iCol < iColumns; iCol++)
				{
					if (iCount[iCol] > 0)
					{
						m_strSummary[iCol] = (fMean[iCol] / iCount[iCol]).ToString("F"+m_iPrecision[iCol].ToString());
						if (iRange > 0)
						{
							// Each range adds its mean once and counts as one, feeding the mean of
							// means above.
							m_fRangesMean[iCol] += fMean[iCol] / iCount[iCol];
							m_iRangesCount[iCol]++;
						}
					}
					else
						m_strSummary[iCol] = "-";
				}
			}
        }
	}
}
