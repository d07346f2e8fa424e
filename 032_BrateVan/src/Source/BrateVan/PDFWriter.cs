/*
 * Renders a report layout into a PDF or XPS file using the Infragistics document library. SavePDF
 * creates one section sized from the report and adds one page per report page. For each page it
 * walks every report field whose page number matches, drawing backgrounds and borders first. It
 * then draws the field's content through AddText, AddImage, AddBarcode, AddCheckBox or a
 * DataTablePrinter. Layout values arrive in tenths of a millimetre and ReportUnits turns them into
 * points where they are drawn, while MeasureDisplayStringWidth returns text widths in tenths of a
 * millimetre so they can be added to field rectangles.
 */
namespace BrateVan
{
	using System;
	using System.Data;
	using System.Windows.Forms;
	using System.Collections.Generic;

	using Infragistics.Documents.Reports.Report;
	using Infragistics.Documents.Reports.Graphics;
	using Infragistics.Documents.Reports.Report.Text;
    using Infragistics.Documents.Reports.Report.Section;

	using SydaTia;
	using Obbera.UI;
	using DalmeRex;
    using System.Globalization;
	using BrateVan.Printing;

	/// <summary>
	/// The document and section fields are replaced on every SavePDF call, so each call builds a
	/// fresh file from the settings read in the constructor.
	/// </summary>
	public class PDFWriter
	{

		/// <summary>
		/// One run of text that AddText produces when it splits a string on sub and sup tags.
		/// Length is its measured width including a 2-unit margin, in tenths of a millimetre.
		/// YOffset is the vertical shift, in the same units, added to the field rectangle's top.
		/// </summary>
		private struct StringToken
		{
			public string Text;
			public Font Font;
			public float Length;
			public float YOffset;
			public TokenType Type;

			public StringToken( string text, Font font, TokenType type )
			{
				// Trimming drops spaces next to the tags, so "a <sub>b</sub>" yields runs "a" and
				// "b" placed edge to edge.
				this.Text = text.Trim();
				this.Font = font;
				this.Length = 0.0f;
				this.YOffset = 0.0f;
				this.Type = type;
			}
		}
	
		private enum TokenType
		{
			standard,
			superscript,
			subscript
		}

        #region members
        /// <summary>
        /// Built anew in each SavePDF call. m_section is its only section and is also handed to
        /// DataTablePrinter so tables can add to it.
        /// </summary>
        private Infragistics.Documents.Reports.Report.Report m_reportPDF;
		private ISection m_section;
		private TReport m_report;
		private TReportFields m_reportFields;
		/// <summary>
		/// Number of pages SavePDF emits; fields whose Page lies outside 1..m_iPages are never
		/// drawn.
		/// </summary>
		private int m_iPages;

		/// <summary>
		/// Default font used for static and data fields whose font type is standard; SavePDF
		/// combines the four style flags below into one FontStyle.
		/// </summary>
		private string m_strDefaultFontName;
		private int m_iDefaultFontSize;

		private bool m_bItalics;
		private bool m_bBold;
		private bool m_bUnderline;
		private bool m_bStrikeout;
        #endregion

        /// <summary>
        /// Reads the page count, default font and style flags from the report once here, so SavePDF
        /// uses the values the report had at construction.
        /// </summary>
        public PDFWriter( TReport report )
		{
			m_report = report;
            m_reportFields = m_report.ReportFields;
			m_iPages = m_report.Pages;
			m_strDefaultFontName = report.FontName;
			m_iDefaultFontSize = report.FontSize;
		
			m_bItalics = report.Italics;
			m_bBold = report.Bold;
			m_bUnderline = report.Underline;
			m_bStrikeout = report.Strikeout;
		}



		/// <summary>
		/// Only dataFieldPages[0] is read; it supplies data field values and the document title.
		/// dataTable feeds table fields and may be null, in which case in-place tables are skipped
		/// and no summary table is printed. Any exception is shown in a message box and not
		/// rethrown, so the caller returns normally even when no file was written.
		/// </summary>
		public void SavePDF( FieldList[] dataFieldPages, DataTable dataTable, string strPDFFile )
		{
			try
			{

				FieldList data = dataFieldPages[0];

				// Create the report
				m_reportPDF = new Infragistics.Documents.Reports.Report.Report();
				m_reportPDF.Info.Title = data.GetField("Print.MeasureType");
				m_reportPDF.Info.Author = SystemInformation.UserName;
				m_reportPDF.Info.Copyright = "Obbera AG";
				m_reportPDF.Info.Keywords = "obbera easysoft Software Version 2";
				m_reportPDF.Info.Subject = "obbera PDFWriter";

				// Setup the Section
				m_section = m_reportPDF.AddSection();
		
				// Example: a page width of 2100 tenths of a millimetre becomes 2100 * 72 / 254,
				// about 595.3 points.
				m_section.PageSize = new PageSize( ReportUnits( m_report.PageWidth ), ReportUnits( m_report.PageHeight ) );
				m_section.PageMargins.All = 0.0f;	// in print mode everything is allowed!

				// set font style
				FontStyle fontStyle = 0;

				if( m_bItalics )	fontStyle |= FontStyle.Italic;
				if( m_bBold )		fontStyle |= FontStyle.Bold;
				if( m_bUnderline )	fontStyle |= FontStyle.Underline;
				if( m_bStrikeout )	fontStyle |= FontStyle.Strikeout;

				// Declared outside the page loop, so the last table field with TableArea 0 found
				// on any page is kept and printed once, on the final page.
				TReportField summaryField = null;

				for( int iPageNumber = 1; iPageNumber <= m_iPages; ++iPageNumber )
				{
					// Add a page
					ISectionPage page = m_section.AddPage();

					// Add the fields
					foreach( TReportField reportField in m_reportFields )
					{
                        if (reportField.Page == iPageNumber)
						{
							// .......................................................
							// Add background RoundedRectangle
							if( reportField.RoundedRectangle && reportField.BackColor != System.Drawing.Color.White )
							{
								ICanvas canvas = page.AddCanvas( ReportUnits( reportField.Rectangle.Left ), ReportUnits( reportField.Rectangle.Top ) );
								canvas.Width = new FixedWidth( ReportUnits( reportField.Rectangle.Width ) );
                                canvas.Height = new FixedHeight( ReportUnits( reportField.Rectangle.Height ) );
								canvas.Background = new Background( new Color( reportField.BackColor ) );
							}
                            
							// delta is in points because it is subtracted after conversion. The
							// border canvas therefore grows by 2 points on every side, so a
							// 100-point-wide field gets a 104-point canvas.
							int delta = 0;
							if( reportField.RoundedRectangle ) delta = 2;

							ICanvas infraCanvas = page.AddCanvas( ReportUnits( reportField.Rectangle.Left ) - delta, ReportUnits( reportField.Rectangle.Top ) - delta );
							infraCanvas.Width = new FixedWidth( ReportUnits( reportField.Rectangle.Width ) + 2 * delta );
							infraCanvas.Height = new FixedHeight( ReportUnits( reportField.Rectangle.Height ) + 2 * delta );

							if( reportField.RoundedRectangle )
							{
								// Add rounded rectangle
								Pen pen = new Pen( new Color( reportField.Color ), 7.0f, DashStyle.Solid );
								// A 7-point pen with the 5.0 argument draws the frame; the four
								// separate border settings are not used for rounded fields.
								infraCanvas.Borders = new Borders( pen, 5.0f );
							}
							else
							{
								// add background color
								if( reportField.BackColor != System.Drawing.Color.White )
								{
									infraCanvas.Background = new Background( new Color( reportField.BackColor ) );
								}

								// add borders
								if( reportField.Type != TReportFieldType.checkBoxField )
								{
									AddBorder( 0, reportField.BorderTop, infraCanvas );
									AddBorder( 1, reportField.BorderRight, infraCanvas );
									AddBorder( 2, reportField.BorderBottom, infraCanvas );
									AddBorder( 3, reportField.BorderLeft, infraCanvas );
								}
							}

							// add Graphics/Chart/Data/Entry/Checkbox
							switch( reportField.Type )
							{
								case TReportFieldType.staticField:
								case TReportFieldType.dataField:
							
									string strText = reportField.Text;
									// For data fields Text holds a key that is looked up in the
									// first FieldList; static fields print Text as it stands.
									if( reportField.Type == TReportFieldType.dataField ) strText = data.GetField( strText );
							
									switch( reportField.FontType )
									{
										case TReportFieldFont.standard:
											// The standard font type uses the report-wide font and
											// style, while special uses the field's own font, size
											// and style flags.
											AddText( page, strText, reportField.Rectangle, m_strDefaultFontName, m_iDefaultFontSize, fontStyle, reportField.Alignment, reportField.Color );
											break;
										case TReportFieldFont.special:
											AddText( page, strText, reportField.Rectangle, reportField.FontName, reportField.FontSize, GetReportFieldFontStyle( reportField ), reportField.Alignment, reportField.Color );
											break;
										case TReportFieldFont.barcode:
											AddBarcode( page, strText, reportField.Rectangle );
											break;
										case TReportFieldFont.crossbox:

											// Any non-empty value other than "0" counts as
											// checked, for example "1", "x" or "yes".
											bool bChecked = ( ( strText.Length != 0 ) && ( strText != "0" ) );
											AddCheckBox( page, bChecked, reportField.Rectangle );


											break;
									}

									break;

								case TReportFieldType.graphicsField:
									AddImage( page, reportField.Bitmap, reportField.Rectangle );
									break;

								case TReportFieldType.chartField:
									// The comparison ignores case, so "logo" also selects the
									// database logo; if there is no user logo nothing is drawn.
									// Any other text names a chart fetched from the report.
									if( reportField.Text.ToUpper() == "LOGO" )
									{
										// add a logo
										Logo logo = new Logo( m_report.Database );

										if( logo.UserLogo != null )
											AddImage( page, logo.UserLogo, reportField.Rectangle );
									}
									else
										AddImage( page, m_report.GetRequiredChart( reportField.Text ), reportField.Rectangle );
									break;

								case TReportFieldType.tableField:
									// print the datatable
									if( reportField.TableArea != 0 )
									{
										// not for the summary table
										if( dataTable == null ) continue;

										DataTablePrinter dataTablePrinter = new DataTablePrinter( dataTable, true );
										dataTablePrinter.Ranges = m_report.Ranges;
					
										// set ReportField properties to the DataTablePrinter
										dataTablePrinter.FontHeight = reportField.FontSize;
										dataTablePrinter.TableArea = reportField.TableArea;
										dataTablePrinter.TableRange = reportField.TableRange;
										dataTablePrinter.TableType = reportField.TableType;
										dataTablePrinter.Bounds = reportField.Rectangle;
										// Position and size are passed in points, while Bounds
										// above keeps the raw rectangle.
										dataTablePrinter.PrintPDF( m_section, page, ReportUnits( reportField.Rectangle.Left ), ReportUnits( reportField.Rectangle.Top ), ReportUnits( reportField.Rectangle.Width ), ReportUnits( reportField.Rectangle.Height ) );
									}
									else
										summaryField = reportField;
									break;
							
								case TReportFieldType.entryField:

									string fieldID = reportField.FieldID;
									// Entry fields take their text from the report's form values
									// by field ID and always use the field's own font.
									string strContent = m_report.FieldsFormular.GetField( fieldID );

									AddText( page, strContent, reportField.Rectangle, reportField.FontName, reportField.FontSize, GetReportFieldFontStyle( reportField ), reportField.Alignment, reportField.Color );
									break;

								case TReportFieldType.checkBoxField:

									string cbfieldID = reportField.FieldID;
									string cbstrContent = m_report.FieldsFormular.GetField( cbfieldID );
									// Unlike crossbox fields, only the exact value "1" checks an
									// entry-form check box.
									bool cbbChecked = ( cbstrContent == "1" );

									AddCheckBox( page, cbbChecked, reportField.Rectangle );
									break;


							}
						}
					}

					// bottom-aligned summary table
					if( summaryField != null && dataTable != null && iPageNumber == m_iPages )
					{
						// This runs after all other fields of the last page, so the summary table
						// is drawn over them. TableArea is forced to 0 and Bounds is not set here.
						DataTablePrinter summaryTablePrinter = new DataTablePrinter( dataTable, true );
				
						// set ReportField properties to the DataTablePrinter
						summaryTablePrinter.FontHeight = summaryField.FontSize;
						summaryTablePrinter.TableArea = 0;
						summaryTablePrinter.TableRange = summaryField.TableRange;
						summaryTablePrinter.TableType = summaryField.TableType;
						summaryTablePrinter.Ranges = m_report.Ranges;
						summaryTablePrinter.PrintPDF( m_section, page, ReportUnits( summaryField.Rectangle.Left ), ReportUnits( summaryField.Rectangle.Top ), ReportUnits( summaryField.Rectangle.Width ), ReportUnits( summaryField.Rectangle.Height ) );
					}
				}
		
				// Publish the report as PDF
				if( strPDFFile.ToUpperInvariant().EndsWith( ".XPS" ) )
					m_reportPDF.Publish(strPDFFile, FileFormat.XPS );
					else m_reportPDF.Publish(strPDFFile, FileFormat.PDF );
            }
            catch (Exception exc)
            {
                MessageBox.Show("PDFWriter " + exc.Message);
            }
        }
        /// <summary>
        /// Renders an already laid-out projection page into a 24-bit bitmap and saves it as a PNG
        /// named with the page number. The bitmap size and the drawing scale use the same factor,
        /// so at scale 2 a 595-point page is drawn across 1190 points' worth of pixels.
        /// </summary>
        private void SavePNG(Infragistics.Documents.Reports.Report.Projection.IProjectionPage page, float scale, int pageNumber)
        {
            int width = (int)Infragistics.Documents.Reports.Utils.Converter.PointsToPixels(page.Width * scale);
            int height = (int)Infragistics.Documents.Reports.Utils.Converter.PointsToPixels(page.Height * scale);

            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bmp);
            Infragistics.Documents.Reports.Graphics.Graphics g = new Infragistics.Documents.Reports.Graphics.Graphics(graphics);

            g.Scale(scale, scale);
            page.Draw(g);
            g.Flush();

            string filename = "d:\\image" + pageNumber.ToString() + ".png";
            bmp.Save(filename, System.Drawing.Imaging.ImageFormat.Png);
            graphics.Dispose();
            bmp.Dispose();
        }
        #region private methods
        /// <summary>
        /// 254 tenths of a millimetre make one inch of 72 points, so 254 becomes 72.0 and 100
        /// becomes about 28.35.
        /// </summary>
        private float ReportUnits( float fInternalUnit )
		{ 
			// Convert fInternalUnit (0.1 mm) to points
			return 72.0f * fInternalUnit / 254.0f;
		}

		/// <summary>
		/// Builds a style from the field's own four flags; with all of them false the result is 0,
		/// plain text.
		/// </summary>
		private FontStyle GetReportFieldFontStyle( TReportField reportField )
		{
			FontStyle fontStyle = 0;

			if( reportField.Italics ) fontStyle |= FontStyle.Italic;
			if( reportField.Bold ) fontStyle |= FontStyle.Bold;
			if( reportField.Underline ) fontStyle |= FontStyle.Underline;
			if( reportField.Strikeout ) fontStyle |= FontStyle.Strikeout;

			return fontStyle;
		}

		/// <summary>
		/// iSide picks the edge (0 top, 1 right, 2 bottom, 3 left) and iType the line: 0 none, 1
		/// solid, 2 dotted, 3 dashed, all black and 1 point wide. A side value outside 0 to 3
		/// changes nothing.
		/// </summary>
		private void AddBorder( int iSide, int iType, ICanvas canvas )
		{
			Pen pen = null;

			switch( iType )
			{
				case 0:
					// no border
					return;

				case 1:
					// single lines
					pen = new Pen( Colors.Black, 1.0f, DashStyle.Solid );
					break;

				case 2:
					// dotted
					pen = new Pen( Colors.Black, 1.0f, DashStyle.Dot );
					break;

				case 3:
					// dashed
					pen = new Pen( Colors.Black, 1.0f, DashStyle.Dash );
					break;
			}

			switch( iSide )
			{
				case 0: // top
					canvas.Borders.Top = new Border( pen );
					break;

				case 1: // right
					canvas.Borders.Right = new Border( pen );
					break;

				case 2: // bottom
					canvas.Borders.Bottom = new Border( pen );
					break;

				case 3: // left
					canvas.Borders.Left = new Border( pen );
					break;
			}
		}
	
		/// <summary>
		/// Scales the bitmap to fit the field while keeping its aspect ratio, then centres it along
		/// the axis that has room left. Example: a 400x200 bitmap in a 1000x1000 field has aspect 2
		/// against 1. It takes the full width, about 283.5 points, and half that in height, about
		/// 141.7 points, and is moved down by about 70.9 points.
		/// </summary>
		private void AddImage( ISectionPage page, System.Drawing.Bitmap bitmap, System.Drawing.Rectangle rect )
		{
			if( bitmap == null ) return;

			// calculate aspect ratio
			float aspect = (float)bitmap.Width / (float)bitmap.Height;
			float screen_aspect = (float)rect.Width / (float)rect.Height;

			// create pdf-image
			Infragistics.Documents.Reports.Graphics.Image image = new Infragistics.Documents.Reports.Graphics.Image( bitmap );
			// The image is embedded as RGB with lossless Flate compression.
			image.Preferences.Converter = ImageConverters.RGB;
			image.Preferences.Embed = true;
			image.Preferences.Compressor = ImageCompressors.Flate;

			// initial size == report size
			float max_width = ReportUnits( rect.Width );
			float max_height = ReportUnits( rect.Height );

			// initial image size
			float new_width = 0.0f;
			float new_height = 0.0f;

			// Equal ratios take the narrow branch, which then fills both dimensions exactly.
			if( aspect > screen_aspect )
			{
				// wide format
				new_width = ReportUnits( rect.Width );
				new_height = ReportUnits( rect.Width / aspect );
			}
			else
			{
				// narrow format
				new_width = ReportUnits( rect.Height * aspect );
				new_height = ReportUnits( rect.Height );
			}

			// center image
			float center_width = 0.0f;
			float center_height = 0.0f;

			if( new_width < max_width )
			{
				center_width = ( max_width - new_width ) / 2.0f;
			}

			if( new_height < max_height )
			{
				center_height = ( max_height - new_height ) / 2.0f;
			}

			// add image
			IImage pdfImage = page.AddImage( image, ReportUnits( rect.Left ) + center_width, ReportUnits( rect.Top ) + center_height );
			
			pdfImage.Width = new FixedWidth( new_width );
			pdfImage.Height = new FixedHeight( new_height );
		}

		/// <summary>
		/// Splits text on sub and sup tags into runs. With more than one run it calls itself once
		/// per run, passing a shifted rectangle and left alignment; a single run is drawn directly.
		/// Null or empty text draws nothing, which also drops empty runs such as the one before a
		/// leading tag.
		/// </summary>
		private void AddText( ISectionPage page, string strText, System.Drawing.Rectangle rect, string strFontName, int iFontSize, FontStyle fontStyle, TextDrawAlign alignment, System.Drawing.Color colorText )
		{
			if( strText == null || strText == "" ) return;

			Font font = new Font( GetEasternFontName( strFontName ), iFontSize, fontStyle );			
			// Sub- and superscript runs use two thirds of the size with integer division, so size
			// 10 gives 6.
			Font fontSubSuper = new Font( GetEasternFontName( strFontName ), 2*iFontSize/3, fontStyle );			

			List<StringToken> stringTokens = new List<StringToken>();

			string strRest = strText;
			TokenType type = TokenType.standard;

			// Example: "H<sub>2</sub>O" gives run "H" at normal size, then "2" at small size
			// shifted down, and then "O" after the loop. A start tag only counts outside an open
			// run, and when both kinds appear the earlier one wins.
			while( true )
			{
				int iSubscriptStart = strRest.IndexOf( @"<sub>" );
				int iSubscriptEnd = strRest.IndexOf( @"</sub>" );

				// <sub> start token found
				if( ( iSubscriptStart >= 0 ) && ( type == TokenType.standard ) )
				{
					int iSuperscriptStart = strRest.IndexOf( @"<sup>" );

					if( ( iSuperscriptStart < 0 ) || ( iSubscriptStart < iSuperscriptStart ) )
					{
						StringToken StringToken1 = new StringToken( strRest.Substring( 0, iSubscriptStart ), font, TokenType.standard );
						StringToken1.Length = MeasureDisplayStringWidth( StringToken1.Text, StringToken1.Font );
						stringTokens.Add( StringToken1 );

						type = TokenType.subscript;
						strRest = strRest.Substring( iSubscriptStart + @"<sub>".Length );

						continue;
					}
				}

				int iSuperscriptStart1 = strRest.IndexOf( @"<sup>" );
				int iSuperscriptEnd1 = strRest.IndexOf( @"</sup>" );

				// <sup> start token found
				if( ( iSuperscriptStart1 >= 0 ) && ( type == TokenType.standard ) )
				{
					if( ( iSubscriptStart < 0 ) || ( iSuperscriptStart1 < iSubscriptStart ) )
					{
						StringToken StringToken1 = new StringToken( strRest.Substring( 0, iSuperscriptStart1 ), font, TokenType.standard );
						StringToken1.Length = MeasureDisplayStringWidth( StringToken1.Text, StringToken1.Font );
						stringTokens.Add( StringToken1 );

						type = TokenType.superscript;
						strRest = strRest.Substring( iSuperscriptStart1 + @"<sup>".Length );

						continue;
					}
				}

				// subscript or superscript token ended
				if( ( iSubscriptEnd >= 0 ) && ( type == TokenType.subscript ) )
				{
					StringToken StringToken2 = new StringToken( strRest.Substring( 0, iSubscriptEnd ), fontSubSuper, TokenType.subscript );
					StringToken2.Length = MeasureDisplayStringWidth( StringToken2.Text, StringToken2.Font );
					// At size 6 this moves the run 18 tenths of a millimetre down; closing a
					// superscript below moves it up by twice the size, 12 for size 6.
					StringToken2.YOffset = 3.0f * fontSubSuper.Size;
					stringTokens.Add( StringToken2 );

					type = TokenType.standard;
					strRest = strRest.Substring( iSubscriptEnd + @"</sub>".Length );
				}
				else if( ( iSuperscriptEnd1 >= 0 ) && ( type == TokenType.superscript ) )
				{
					StringToken StringToken2 = new StringToken( strRest.Substring( 0, iSuperscriptEnd1 ), fontSubSuper, TokenType.subscript );
					StringToken2.Length = MeasureDisplayStringWidth( StringToken2.Text, StringToken2.Font );
					StringToken2.YOffset = -2.0f * fontSubSuper.Size;
					stringTokens.Add( StringToken2 );

					type = TokenType.standard;
					strRest = strRest.Substring( iSuperscriptEnd1 + @"</sup>".Length );
				}
				else break;
			}

			// The loop stops once no start tag and no matching end tag remain. Whatever text is
			// left, including the text of an unclosed run, becomes a final run in the normal font.
			if( strRest.Length > 0 )
			{
				StringToken StringToken1 = new StringToken( strRest, font, TokenType.standard );
				StringToken1.Length = MeasureDisplayStringWidth( StringToken1.Text, StringToken1.Font );
				stringTokens.Add( StringToken1 );
			}

			if( stringTokens.Count != 1 )
			{
				// multiple tokens
				
				// determine total width;
				float totalWidth = 0;

				for( int i = 0; i < stringTokens.Count; i++ )
					totalWidth += stringTokens[i].Length;

				// start position
				float left = 0;

				// Only centre and right alignment shift the start; every other alignment starts at
				// the left edge. Example: a rectangle width of 500 with runs totalling 300 gives a
				// centred start of 100.
				switch (alignment)
				{
					case TextDrawAlign.MiddleCenter:
						left = (rect.Width - totalWidth) / 2.0f;
						break;

					case TextDrawAlign.MiddleRight:
						left = (rect.Width - totalWidth);
						break;
				}

				// add all items one after another as text
				for( int i = 0; i < stringTokens.Count; i++ )
				{
					// left and YOffset are cut to whole tenths of a millimetre. Each run keeps the
					// full rectangle width, so it draws from its offset onward.
					System.Drawing.Rectangle rectMod = new System.Drawing.Rectangle( rect.X + (int)left, rect.Y + (int)stringTokens[i].YOffset, rect.Width, rect.Height );
					AddText( page, stringTokens[i].Text, rectMod, strFontName, (int)stringTokens[i].Font.Size, fontStyle, TextDrawAlign.MiddleLeft, colorText );
					// Each run is drawn with its own font size, and left then advances by the
					// run's measured width.
					left += stringTokens[i].Length;
				}
			}
			else
			{
				// add the single item as text
				SolidColorBrush brush = new SolidColorBrush( new Color( colorText ) );
				// Insets the text box by 1 point on the left and on the right.
				int iBorderDistance = 1;

				IText pdfText = page.AddText(ReportUnits(rect.Left) + iBorderDistance, ReportUnits(rect.Top));
				pdfText.Width = new FixedWidth(ReportUnits(rect.Width) - 2 * iBorderDistance);
				pdfText.Height = new FixedHeight(ReportUnits(rect.Height));
				pdfText.Style = new Infragistics.Documents.Reports.Report.Text.Style(font, brush);

				// The Middle alignments map to the matching horizontal alignment with the text at
				// the top. TopCenter gives left-aligned, vertically centred text and TopRight
				// gives justified text. Other values keep the library defaults.
				switch( alignment )
				{
					case TextDrawAlign.MiddleCenter:
                        pdfText.Alignment.Horizontal = Alignment.Center;
                        pdfText.Alignment.Vertical = Alignment.Top;
						break;

					case TextDrawAlign.MiddleLeft:
						pdfText.Alignment.Horizontal = Alignment.Left;
						pdfText.Alignment.Vertical = Alignment.Top;
						break;

					case TextDrawAlign.MiddleRight:
						pdfText.Alignment.Horizontal = Alignment.Right;
						pdfText.Alignment.Vertical = Alignment.Top;
						break;

					case TextDrawAlign.TopCenter:
						pdfText.Alignment.Horizontal = Alignment.Left;
						pdfText.Alignment.Vertical = Alignment.Middle;
						break;

					case TextDrawAlign.TopRight:
						pdfText.Alignment.Horizontal = Alignment.Justify;
						pdfText.Alignment.Vertical = Alignment.Top;
						break;
				}

				pdfText.AddContent( strText );
			}
		}

        /// <summary>
        /// Measures in points with Arial at the run's size, whatever the run's font name, then
        /// converts to tenths of a millimetre and adds 2. Example: a width of 36 points becomes 254
        /// * 36 / 72 + 2 = 129. Null or empty text measures 0, without the margin.
        /// </summary>
        public float MeasureDisplayStringWidth(string text, Font font)
        {
            if (string.IsNullOrEmpty(text))
                return 0.0f;

            // measure text
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1000, 1000))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // switch to points
                    graphics.PageUnit = System.Drawing.GraphicsUnit.Point;

                    System.Drawing.Font printFont = new System.Drawing.Font("Arial", font.Size);
                    // The generic typographic format leaves out the default format's extra
                    // padding; 2000 is the layout width limit passed to MeasureString.
                    System.Drawing.StringFormat format = System.Drawing.StringFormat.GenericTypographic;

					// write the text, but not too close to the right edge
                    return 2.0f + 254.0f * graphics.MeasureString(text, printFont, 2000, format).Width / 72.0f;
                }
            }
        }

		/// <summary>
		/// Draws the text as Code 39 bars, upper-cased and wrapped in asterisks. Bar height is
		/// capped at 24 points. When the field is over 34 points tall, each character is also
		/// printed beneath its bars.
		/// </summary>
		private void AddBarcode( ISectionPage page, string strText, System.Drawing.Rectangle rect )
		{
			FieldList barcodes = Barcode.GetCodes39();
			string barcodeText = "*" + strText.ToUpperInvariant() + "*";

			int scalefactor = 1;

			// scale text
			float barcodeX = ReportUnits( rect.Left );
			float barcodeY = ReportUnits( rect.Top );
			float barcodeWidth = ReportUnits( rect.Width );
			float barcodeHeight = ReportUnits( rect.Height );

			if( barcodeHeight > 24.0f )
			{
				barcodeHeight = 24.0f;
			}

			// create barcode canvas
			ICanvas barcodeCanvas = page.AddCanvas( barcodeX, barcodeY );
			barcodeCanvas.Width = new FixedWidth( barcodeWidth );
			barcodeCanvas.Height = new FixedHeight( barcodeHeight );

			// The size check assumes 16 points per character. "AB" becomes "*AB*", or 64 points,
			// so a field narrower than 64 points keeps an empty canvas and gets no bars.
			int numberModules = barcodeText.Length * 16 * scalefactor;

			// limit barcode size
			if( numberModules > barcodeWidth ) return;

			// current position
			float currentX = 0.0f;

			// convert character to barcode
			for( int iChar = 0; iChar < barcodeText.Length; iChar++ )
			{
				string strBarcode = string.Empty;
							
				// Characters missing from the table are coded as a space.
				if( barcodes.IsAvailable( barcodeText.Substring( iChar, 1 ) ) )
				{
					strBarcode = barcodes.GetField( barcodeText.Substring( iChar, 1 ) );
				}
				else
				{
					strBarcode = barcodes.GetField( " " );
				}

				// Each pattern is read in pairs. The character at 2j sets whether bar j is 3
				// points or 1 point wide, and the one at 2j+1 sets whether the gap after it is 3
				// or 1 times scalefactor.
				for( int j = 0; j < 5; j++ )
				{
					float strikeSize = 1.0f;
					float strikeOffset = 0.0f;

					// evaluate double lengths
					if( strBarcode.Substring( 2 * j, 1 ).Equals( "1" ) )
					{
						// A wide bar is drawn one point further right, at currentX + 1.
						strikeOffset = 1.0f;
						strikeSize = 3.0f;
					}

					barcodeCanvas.Pen = new Pen( Colors.Black, strikeSize );
					barcodeCanvas.DrawLine( currentX + strikeOffset, 0.0f, currentX + strikeOffset, barcodeHeight );

					currentX += strikeSize;

					if( strBarcode.Substring( 2 * j + 1, 1 ).Equals( "1" ) ) currentX += 3.0f * (float)scalefactor;
					else currentX += 1.0f * (float)scalefactor;
				}
			}

			// enough space for text
			if( ReportUnits( rect.Height ) > 34.0f )
			{
				// coded text
				for (int j = 1; j < barcodeText.Length - 1; j++)
				{
					// Labels skip the two asterisks and sit in 16-by-10-point cells at 16 * j from
					// the barcode's left edge, directly under the capped bars.
					IText coodedCharacter = page.AddText(barcodeX + 16 * j, barcodeY + barcodeHeight);
					coodedCharacter.Width = new FixedWidth(16);
					coodedCharacter.Height = new FixedHeight(10);

					coodedCharacter.Alignment.Horizontal = Alignment.Center;
					coodedCharacter.Alignment.Vertical = Alignment.Top;
					coodedCharacter.Style = new Infragistics.Documents.Reports.Report.Text.Style(new Font("Courier", 10, FontStyle.Regular), Brushes.Black);
					coodedCharacter.AddContent(barcodeText.Substring(j, 1));
				}
			}
		}

		/// <summary>
		/// Draws a square frame inset by 1 point with 0.8-point lines and, when checked, both
		/// diagonals as a cross.
		/// </summary>
		private void AddCheckBox( ISectionPage page, bool bChecked, System.Drawing.Rectangle rect )
		{
			float border = 1.0f;

			float x = ReportUnits( rect.Left ) + border;
			float y = ReportUnits( rect.Top ) + border;
			float width = ( ReportUnits( rect.Width ) ) - 2.0f * border;
			float height = ( ReportUnits( rect.Height ) ) - 2.0f * border;

			ICanvas canvas = page.AddCanvas( x, y );
			canvas.Width = new FixedWidth( width );
			canvas.Height = new FixedHeight( height );

			canvas.Pen = new Pen( Colors.Black, 0.8f );
			canvas.DrawLine( 0.0f, 0.0f, width, 0.0f );
			canvas.DrawLine( width, 0.0f, width, height );
			canvas.DrawLine( width, height, 0.0f, height );
			canvas.DrawLine( 0.0f, 0.0f, 0.0f, height );
		
			if( bChecked )
			{
				canvas.DrawLine( 0.0f, 0.0f, width, height );
				canvas.DrawLine( 0.0f, height, width, 0.0f );
			}
		}

		/// <summary>
		/// The low byte of the LCID is the primary language, so 0x0411 gives 17. Chinese, Japanese
		/// and Korean interfaces get a fixed font in place of the requested one, and all others
		/// keep fontName.
		/// </summary>
		public static string GetEasternFontName( string fontName )
		{
			switch( CultureInfo.CurrentUICulture.LCID & 255 )
			{
				case 4:		// Chinese
					return "MingLiu";
				case 17:	// Japanese
					return "MS Mincho";
				case 18:	// Korean
					return "Gulim";
				default:
					return fontName;
			}
		}
        #endregion
    }
}
