/*
 * Shows the calibration history of each sensor of a connected device on a tab page, and can print
 * it or export it as a PDF. Init creates the two output buttons and hooks tab selection and
 * resizing. The Connected setter and OnSelectedTabChanged call FillCalibrationData when the device
 * is connected and this tab is selected. FillCalibrationData reads the data once into
 * m_sensorCalData and lays out controls per sensor, and the print and PDF handlers reuse that
 * cached array instead of querying the device again. Init must run before Connected is set,
 * because the setter and the layout code use the buttons it creates.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using System.Resources;
using Infragistics.Win;

using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Report.Section;
using Infragistics.Documents.Reports.Report.Text;

using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera330General;
using Obbera.UI.Controls;
using BrateVan;
using BrateVan.Printing;

namespace Obbera.Modul.Obbera330.TabPages
{
	/// <summary>
	/// Read-only tab page: it shows device calibration data and has no settings to write back.
	/// </summary>
	internal class TabPageCalibration : TabPageConfig
	{
		private ResourceManager m_rm;
		private Database m_database;
		private ProgramType m_programType;
		/// <summary>
		/// Must be assigned before the tab is filled, since the fill, print and PDF code all read
		/// sensor names and identity from it.
		/// </summary>
		private Obbera330General m_device;
		/// <summary>
		/// Set through Connected; the print and PDF paths check it again before producing output.
		/// </summary>
		private bool m_bConnected;
		private TButtonX m_buttonPrint;
		private TButtonX m_buttonPDF;
		/// <summary>
		/// Calibration data from the last successful fill; null until then and reset to null on
		/// disconnect, which turns print and PDF into no-ops.
		/// </summary>
		private SensorCalData[] m_sensorCalData;
		/// <summary>
		/// Bottom of the last sensor's list view plus 10 px; OnResizePage never places the buttons
		/// above this value.
		/// </summary>
		private int m_iButtonTop;

		/// <summary>
		/// The buttons are not created here but in Init, so Connected must not be set before Init.
		/// </summary>
		public TabPageCalibration( ResourceManager rm, Database database, ProgramType programType )
		{
			m_rm = rm;
			m_database = database;
			m_programType = programType;
			m_bConnected = false;
			m_sensorCalData = null;
			m_iButtonTop = 0;

			Text = Localize.GetText( m_rm, "Tab.Calibration.Text" );
		}

		/// <summary>
		/// Initialisiert das Register.
		/// </summary>
		public override void Init()
		{
			// With several sensors the stacked blocks can be taller than the page, so scrolling is
			// needed.
			TabPage.AutoScroll = true;

			// Both buttons stay disabled until FillCalibrationData has shown at least one sensor.
			m_buttonPrint = new TButtonX( m_rm, "PrintCalibration" );
			m_buttonPrint.Enabled = false;
			m_buttonPrint.Click += new EventHandler( OnPrintClicked );

			m_buttonPDF = new TButtonX( m_rm, "PDFCalibration" );
			m_buttonPDF.Enabled = false;
			m_buttonPDF.Click += new EventHandler( OnPDFClicked );

			// Loads the data when the user switches to this tab while connected.
			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler( OnSelectedTabChanged );
			// Positions the buttons once at the page bottom before any data exists (m_iButtonTop
			// is still 0).
			OnResizePage( this, EventArgs.Empty );

			TabPage.Resize += new EventHandler( OnResizePage );
		}


		/// <summary>
		/// Referenz auf das verwendete Obbera 330.
		/// </summary>
		public override Obbera330General Device
		{
			get
			{
				return m_device;
			}
			set
			{
				m_device = value;
			}
		}


		public override bool Connected
		{
			set
			{
				m_bConnected = value;

				// Clearing the page also removes the buttons, but they are kept as objects and
				// added back by the next fill.
				if ( !value )
				{
					TabPage.Controls.Clear();
					m_buttonPrint.Enabled = false;
					m_buttonPDF.Enabled = false;
					m_sensorCalData = null;
				}
				else
				{
					// When the tab is not visible, loading waits until OnSelectedTabChanged
					// selects it.
					if ( Selected )
						FillCalibrationData();
				}
			}
		}

		/// <summary>
		/// Trägt Calibrationsdaten des Geräts ein
		/// </summary>
		private void FillCalibrationData()
		{
			// Removes the controls of an earlier fill, including the two buttons, which are added
			// back at the end.
			TabPage.Controls.Clear();

			try
			{
				// Any exception from the device query or the layout is caught below and treated as
				// a lost connection.
				m_sensorCalData = m_device.GetCalibrationData();
					
				int iLeft = 10;
				int iTop = 10;
				for ( int i = 0; i < m_sensorCalData.Length; ++i )
				{
					TLabel tlabel = new TLabel( m_device.GetSensorName( m_sensorCalData[i].CellType.ToString() ), iLeft, iTop );
					TabPage.Controls.Add( tlabel );

					// Next control starts 6 px below the sensor name label.
					iTop = tlabel.Height + iTop + 6;

					TDisplayList displayList = new TDisplayList();
					// Counts the detail lines added, so the display list is only placed when it
					// has at least one line.
					int iHeight = 0;
					// A serial number of zero or below is treated as absent and not shown.
					if ( m_sensorCalData[i].SerialNumber > 0 )
					{
						displayList.AddLine( Localize.GetText( m_rm, "Label.SerialNumber.Text" ), m_sensorCalData[i].SerialNumber.ToString() );
						iHeight++;
					}

					// DateTime.MinValue marks a missing first calibration date.
					if ( m_sensorCalData[i].OriginalCalibrationDate != DateTime.MinValue )
					{
						displayList.AddLine( Localize.GetText( m_rm, "Label.CalibrationDate.Text" ), m_sensorCalData[i].OriginalCalibrationDate.ToString( "d" ) );
						iHeight++;
					}

					// A negative recalibration count is hidden; zero is shown.
					if ( m_sensorCalData[i].CountRecal >= 0 )
					{
						displayList.AddLine( Localize.GetText( m_rm, "Label.CountRecalibrations.Text" ), m_sensorCalData[i].CountRecal.ToString() );
						iHeight++;
					}

					// Maximum and current ppm hours are shown together, and only if the maximum is
					// above 1.
					if ( m_sensorCalData[i].fPPMHoursMax > 1 )
					{
						displayList.AddLine( Localize.GetText( m_rm, "Label.ppmhMax.Text" ), m_sensorCalData[i].fPPMHoursMax.ToString( "F0" ) + " " + Unit.GetUnitName( Einheit.PPMH ) );
						iHeight++;
						displayList.AddLine( Localize.GetText( m_rm, "Label.ppmhActual.Text" ), m_sensorCalData[i].fPPMHoursActual.ToString( "F0" ) + " " + Unit.GetUnitName( Einheit.PPMH ) );
						iHeight++;
					}

					if ( iHeight > 0 )
					{
						displayList.Left = iLeft;
						displayList.Top = iTop;
						TabPage.Controls.Add( displayList );
						iTop = displayList.Bottom + 6;
					}

					// Fixed 300 x 196 px table; the next sensor block starts 20 px below it, so
					// each table uses 216 px of height.
					ListView listView = new ListView();
					listView.View = View.Details;
					listView.FullRowSelect = true;
					listView.GridLines = true;
					listView.HideSelection = false;
					listView.Activation = ItemActivation.Standard;
					listView.LabelEdit = false;
					listView.MultiSelect = false;
					listView.Left = iLeft;
					listView.Top = iTop;
					listView.Width = 300;
					listView.Height = 196;
					iTop = iTop + listView.Height + 20;

					// A width of -2 sizes each column to its header text.
					listView.Columns.Add( m_rm.GetString( "Column.Date.Text" ), -2, HorizontalAlignment.Left );
					listView.Columns.Add( m_rm.GetString( "Column.Reference.Text" ), -2, HorizontalAlignment.Left );
					listView.Columns.Add( m_rm.GetString( "Column.Actual.Text" ), -2, HorizontalAlignment.Left );
					listView.Columns.Add( m_rm.GetString( "Column.CalFactor.Text" ), -2, HorizontalAlignment.Left );

					// Collects the correction factor of each calibration in list order to feed the
					// graph.
					float[] fCalibrations = new float[m_sensorCalData[i].Calibrations.Length];
					for ( int j = 0; j < m_sensorCalData[i].Calibrations.Length; ++j )
					{
						CalData cal = m_sensorCalData[i].Calibrations[j];
						
						ListViewItem item = new ListViewItem();
						item.Text = cal.Date.ToString( "d" );
						// Values are rounded to whole numbers, e.g. 99.6 is shown as "100 ppm".
						item.SubItems.Add( cal.Soll.ToString( "F0" ) + " ppm" );
						item.SubItems.Add( cal.Ist.ToString( "F0" ) + " ppm" );
						item.SubItems.Add( cal.NachKalfaktor.ToString( "F0" ) + " %"  );

						listView.Items.Add( item );

						fCalibrations[j] = cal.NachKalfaktor;
					}

					// The graph sits 20 px right of the table at the same top and height; with the
					// table at Left 10 and width 300 it starts at 330.
					Obbera350_2010.TabPages2010.CalibrationGraph calGraph = new Obbera350_2010.TabPages2010.CalibrationGraph { Factors = fCalibrations };
					calGraph.Left = listView.Right + 20;
					calGraph.Top = listView.Top;
					calGraph.Height = listView.Height;
					calGraph.Width = 300;

					// Overwritten per sensor, so after the loop it holds the position below the
					// last table.
					m_iButtonTop = listView.Bottom + 10;
					TabPage.Controls.Add( listView );
					TabPage.Controls.Add( calGraph );
					
					// Enabled inside the loop, so an empty sensor array leaves the buttons in
					// their previous state.
					m_buttonPrint.Enabled = true;
					m_buttonPDF.Enabled = true;
				}

				// Re-adds the buttons removed by the Clear at the start.
				TabPage.Controls.Add( m_buttonPrint );
				TabPage.Controls.Add( m_buttonPDF );

				// Repositions the buttons now that m_iButtonTop is known.
				OnResizePage( this, EventArgs.Empty );

			}
			catch
			{
				// Resets the page through the setter: controls cleared, buttons disabled, cached
				// data dropped.
				Connected = false;
			}
		}

		/// <summary>
		/// Passt die Positionen von Print-Button und PDF-Button an die Seitengröße an
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnResizePage( object sender, EventArgs e )
		{
			// Puts the buttons 10 px above the page bottom unless content reaches lower, e.g. page
			// height 400 and button height 30 give 360; with m_iButtonTop 600 they go to 600 and
			// the page scrolls.
			int iY = TabPage.Height - 10 - m_buttonPrint.Height;
			if ( m_iButtonTop > iY )
				iY = m_iButtonTop;
			
			m_buttonPrint.Left = 10;
			m_buttonPrint.Top = iY;

			// The PDF button follows the print button 15 px to its right on the same row.
			m_buttonPDF.Left = m_buttonPrint.Right + 15;
			m_buttonPDF.Top = m_buttonPrint.Top;
		}


		/// <summary>
		/// Überträgt die Einstellungen auf dem Register in das Obbera.
		/// </summary>
		/// <returns></returns>
		public override bool Apply()
		{
			// Nothing on this tab changes device settings, so applying always succeeds.
			bool bApplySucceded = true;

			return bApplySucceded;
		}

		/// <summary>
		/// Verarbeitet das Wechseln der Register-Tabs
		/// </summary>
		private void OnSelectedTabChanged( object sender, SelectedTabChangedEventArgs e )
		{
			// Wird auf diese Register gewechselt?
			if ( e.Tab == this && m_bConnected )
				FillCalibrationData();
		}

		/// <summary>
		/// Shows the printer dialog and, after confirmation, prints the cached calibration data
		/// through PrintPage.
		/// </summary>
		private void OnPrintClicked( object sender, EventArgs e )
		{
			PrintDocument pd = new PrintDocument();

			// Richtiger Document-Printer
			pd.PrintPage += new PrintPageEventHandler( PrintPage );

			PrintDialog dlg = new PrintDialog();
			dlg.Document = pd;
			if ( dlg.ShowDialog() != DialogResult.OK )
				return;
			
			// These checks run after the dialog closes, so a disconnect while the dialog is open
			// still prevents printing.
			if ( m_sensorCalData == null )
				return;
			if ( !m_bConnected )
				return;

			// Raises PrintPage once, which draws the whole report.
			pd.Print();
		}

		/// <summary>
		/// Prints the page(s)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ev"></param>
		private void PrintPage( object sender, PrintPageEventArgs ev )
		{	
			// Draws header, device identity and one block per sensor on a single page; vertical
			// positions are kept in tenths of a millimetre and converted with Dpi / 254 (254
			// tenths per inch).
			Graphics g = ev.Graphics;

			Font font = new Font( FontFamily.GenericSansSerif, 10 );

			if ( m_sensorCalData == null )
				return;
			if ( !m_bConnected )
				return;

			g.PageUnit = GraphicsUnit.Pixel;
			
			// create datatable
			System.Data.DataTable dataTable = new System.Data.DataTable( "CalData" );
			dataTable.Columns.Add( "Date", typeof( string ) );
			dataTable.Columns.Add( "Reference", typeof( string ) );
			dataTable.Columns.Add( "Actual", typeof( string ) );
			dataTable.Columns.Add( "CalFactor", typeof( string ) );
			dataTable.Columns[0].Caption = Localize.GetText( m_rm, "Column.Date.Text" );
			dataTable.Columns[1].Caption = Localize.GetText( m_rm, "Column.Reference.Text" );
			dataTable.Columns[2].Caption = Localize.GetText( m_rm, "Column.Actual.Text" );
			dataTable.Columns[3].Caption = Localize.GetText( m_rm, "Column.CalFactor.Text" );

			// fX1 and fX2 are the label and value columns at 6 mm and 60 mm, e.g. 60 * 600 / 254 ≈
			// 142 px at 600 dpi.
			float fY = 100;	// 1/10 mm from top
			float fX1 = 60f * g.DpiX / 254;
			float fX2 = 600f * g.DpiX / 254;

			// Print Header
			using ( Font headerFont = new Font( FontFamily.GenericSansSerif, 14, FontStyle.Bold ) )
			{
				string strHeader = Localize.GetText( m_rm, "Tab.Calibration.Text" );
				float fTextWidth = g.MeasureString( strHeader, headerFont ).Width;
				// 8.2677 inches is the A4 width (210 mm), so the header is centred across an A4
				// sheet.
				float fX = (float) ( ( 8.2677 * g.DpiX - fTextWidth ) / 2 );
				g.DrawString( strHeader, headerFont, Brushes.Black, fX, fY * g.DpiY / 254, new StringFormat() );
			}
			fY += 80;

			// printing date
			g.DrawString( Localize.GetText( m_rm, "Column.Date.Text" ), font, Brushes.Black, fX1, fY * g.DpiY / 254, new StringFormat() );
			g.DrawString( DateTime.Now.ToString( "d" ), font, Brushes.Black, fX2, fY * g.DpiY / 254, new StringFormat() );
			fY += 40;

			// print device
			g.DrawString( Localize.GetText( m_rm, "Label.Device.Text" ), font, Brushes.Black, fX1, fY * g.DpiY / 254, new StringFormat() );
			g.DrawString( m_device.Name, font, Brushes.Black, fX2, fY * g.DpiY / 254, new StringFormat() );
			fY += 40;

			// print serialnumber
			g.DrawString( Localize.GetText( m_rm, "Label.SerialNumber.Text" ), font, Brushes.Black, fX1, fY * g.DpiY / 254, new StringFormat() );
			g.DrawString( m_device.SerialNumber + "/" + m_device.CountryVersion.ToString(), font, Brushes.Black, fX2, fY * g.DpiY / 254, new StringFormat() );
			// A double gap of 8 mm separates the device data from the first sensor.
			fY += 80;

			// The same table is reused per sensor and emptied first, so each printed table holds
			// only that sensor's calibrations.
			for ( int i = 0; i < m_sensorCalData.Length; ++i )
			{
				// clear datatable
				dataTable.Rows.Clear();

				// print sensor name
				string strSensorName = m_device.GetSensorName( m_sensorCalData[i].CellType.ToString() );
				g.DrawString( strSensorName, font, Brushes.Black, fX1, fY * g.DpiY / 254, new StringFormat() );
				fY += 80;

				// print other details
				int iHeight = 0;
				if ( m_sensorCalData[i].SerialNumber > 0 )
				{
					g.DrawString( Localize.GetText( m_rm, "Label.SerialNumber.Text" ), font, Brushes.Black, fX1, fY * g.DpiY / 254, new StringFormat() );
					g.DrawString( m_sensorCalData[i].SerialNumber.ToString(), font, Brushes.Black, fX2, fY * g.DpiY / 254, new StringFormat() );
					fY += 40;
					// iHeight is set, not added, so any number of detail lines adds one extra 4 mm
					// gap, e.g. three lines advance fY by 120 + 40.
					iHeight = 40;
				}

				if ( m_sensorCalData[i].OriginalCalibrationDate != DateTime.MinValue )
				{
					g.DrawString( Localize.GetText( m_rm, "Label.CalibrationDate.Text" ), font, Brushes.Black, fX1, fY * g.DpiY / 254, new StringFormat() );
					g.DrawString( m_sensorCalData[i].OriginalCalibrationDate.ToString( "d" ), font, Brushes.Black, fX2, fY * g.DpiY / 254, new StringFormat() );
					fY += 40;
					iHeight = 40;
				}

				if ( m_sensorCalData[i].CountRecal >= 0 )
				{
					g.DrawString( Localize.GetText( m_rm, "Label.CountRecalibrations.Text" ), font, Brushes.Black, fX1, fY * g.DpiY / 254, new StringFormat() );
					g.DrawString( m_sensorCalData[i].CountRecal.ToString(), font, Brushes.Black, fX2, fY * g.DpiY / 254, new StringFormat() );
					fY += 40;
					iHeight = 40;
				}

				if ( m_sensorCalData[i].fPPMHoursMax > 1 )
				{
					g.DrawString( Localize.GetText( m_rm, "Label.ppmhMax.Text" ), font, Brushes.Black, fX1, fY * g.DpiY / 254, new StringFormat() );
					g.DrawString( m_sensorCalData[i].fPPMHoursMax.ToString( "F0" ) + " " + Unit.GetUnitName( Einheit.PPMH ), font, Brushes.Black, fX2, fY * g.DpiY / 254, new StringFormat() );
					fY += 40;
					iHeight = 40;

					g.DrawString( Localize.GetText( m_rm, "Label.ppmhActual.Text" ), font, Brushes.Black, fX1, fY * g.DpiY / 254, new StringFormat() );
					g.DrawString( m_sensorCalData[i].fPPMHoursActual.ToString( "F0" ) + " " + Unit.GetUnitName( Einheit.PPMH ), font, Brushes.Black, fX2, fY * g.DpiY / 254, new StringFormat() );
					fY += 40;
					iHeight = 40;
				}
				// Adds the gap only when at least one detail line was printed.
				fY += iHeight;

				// print the calibrations of this sensor
				for ( int j = 0; j < m_sensorCalData[i].Calibrations.Length; ++j )
				{
					CalData cal = m_sensorCalData[i].Calibrations[j];
									
					System.Data.DataRow row;
					row = dataTable.NewRow();
					row["Date"] = cal.Date.ToString( "d" );
					row["Reference"] = cal.Soll.ToString( "F0" ) + " ppm" ;
					row["Actual"] = cal.Ist.ToString( "F0" ) + " ppm";
					row["CalFactor"] = cal.NachKalfaktor.ToString( "F0" ) + " %";
					dataTable.Rows.Add( row );
				}

				// print the table
				DataTablePrinter dataTablePrinter = new DataTablePrinter( dataTable, false );
				// The table is started at the current position converted to device units.
				dataTablePrinter.Print( g, fY * g.DpiY / 254 );
				
				// Converts the table end back to tenths of a millimetre and leaves 10 mm before
				// the next sensor.
				fY = ( 254 * dataTablePrinter.GetYPos() / g.DpiY ) + 100;

			} // for i

			font.Dispose();

			// Everything is drawn on one page; no further page is requested.
			ev.HasMorePages = false;
		}

		/// <summary>
		/// Prints to PDF document
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPDFClicked( object sender, EventArgs e )
		{
			/////////////////////////
			// Current calibrationdata present?
			if ( m_sensorCalData == null )
				return;

			/////////////////////////
			// Create target path and filename with dialog
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			// Proposes the tab title as file name in the user's documents folder.
			saveFileDialog.AddExtension = true;
			saveFileDialog.CheckPathExists = true;
			saveFileDialog.ValidateNames = true;
			saveFileDialog.InitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
			saveFileDialog.FileName = Localize.GetText( m_rm, "Tab.Calibration.Text" ) + ".pdf";
			saveFileDialog.Filter = Localize.GetText( m_rm, "PDFFile" ) + "(*.pdf) | *.pdf";

			DialogResult dlgRes;
			dlgRes = saveFileDialog.ShowDialog();
			// The data is checked again after the dialog, and the connection is only checked here,
			// so a disconnect during the dialog prevents the export.
			if ( dlgRes != DialogResult.OK )
				return;

			/////////////////////////
			// Current calibrationdata and connection present?
			if ( m_sensorCalData == null )
				return;

			if ( !m_bConnected )
				return;

			/////////////////////////
			// Print to PDF-File
			
			// create datatable
			System.Data.DataTable dataTable = new System.Data.DataTable( "CalData" );
			dataTable.Columns.Add( "Date", typeof( string ) );
			dataTable.Columns.Add( "Reference", typeof( string ) );
			dataTable.Columns.Add( "Actual", typeof( string ) );
			dataTable.Columns.Add( "CalFactor", typeof( string ) );
			dataTable.Columns[0].Caption = Localize.GetText( m_rm, "Column.Date.Text" );
			dataTable.Columns[1].Caption = Localize.GetText( m_rm, "Column.Reference.Text" );
			dataTable.Columns[2].Caption = Localize.GetText( m_rm, "Column.Actual.Text" );
			dataTable.Columns[3].Caption = Localize.GetText( m_rm, "Column.CalFactor.Text" );

			Infragistics.Documents.Reports.Report.Report report = new Infragistics.Documents.Reports.Report.Report();
			ISection section = report.AddSection();
			// A4 with zero margins; AddText and AddHeader add their own 20-unit offset on both
			// axes.
			section.PageSize = PageSizes.A4;
			section.PageMargins.All = 0;

			ISectionPage sectionPage = section.AddPage();

			// fX is the width of the label column; values start there and take the page width
			// minus fX and 20.
			float fX = 150;
			float fY = 2;

			// Print Header
			AddHeader( sectionPage, Localize.GetText( m_rm, "Tab.Calibration.Text" ), 0, fY, sectionPage.Width - 40f );
			// Body text starts 40 units below the header; each text line then advances 14,
			// matching the fixed height in AddText.
			fY += 40;

			// printing date
			AddText( sectionPage, Localize.GetText( m_rm, "Column.Date.Text" ), 0, fY, fX );
			AddText( sectionPage, DateTime.Now.ToString( "d" ), fX, fY, sectionPage.Width - fX - 20 );
			fY += 14;

			// print device
			AddText( sectionPage, Localize.GetText( m_rm, "Label.Device.Text" ), 0, fY, fX );
			AddText( sectionPage, m_device.Name, fX, fY, sectionPage.Width - fX - 20 );
			fY += 14;

			// print serialnumber
			AddText( sectionPage, Localize.GetText( m_rm, "Label.SerialNumber.Text" ), 0, fY, fX );
			AddText( sectionPage, m_device.SerialNumber + "/" + m_device.CountryVersion.ToString(), fX, fY, sectionPage.Width - fX - 20 );
			// Double line gap before the first sensor.
			fY += 14 * 2;

			// for each sensor		
			for ( int i = 0; i < m_sensorCalData.Length; ++i )
			{
				// print sensor name
				string strSensorName = m_device.GetSensorName( m_sensorCalData[i].CellType.ToString() );
				AddText( sectionPage, strSensorName, 0, fY, fX );
				fY += 14 * 2;

				// print other details
				int iHeight = 0;
				if ( m_sensorCalData[i].SerialNumber > 0 )
				{
					AddText( sectionPage, Localize.GetText( m_rm, "Label.SerialNumber.Text" ), 0, fY, fX );
					AddText( sectionPage, m_sensorCalData[i].SerialNumber.ToString(), fX, fY, sectionPage.Width - fX - 20 );
					fY += 14;
					// As in PrintPage, iHeight is set rather than added, so one extra line gap
					// follows the detail lines if any were written.
					iHeight = 14;
				}

				if ( m_sensorCalData[i].OriginalCalibrationDate != DateTime.MinValue )
				{
					AddText( sectionPage, Localize.GetText( m_rm, "Label.CalibrationDate.Text" ), 0, fY, fX );
					AddText( sectionPage, m_sensorCalData[i].OriginalCalibrationDate.ToString( "d" ), fX, fY, sectionPage.Width - fX - 20 );
					fY += 14;
					iHeight = 14;
				}

				if ( m_sensorCalData[i].CountRecal >= 0 )
				{
					AddText( sectionPage, Localize.GetText( m_rm, "Label.CountRecalibrations.Text" ), 0, fY, fX );
					AddText( sectionPage, m_sensorCalData[i].CountRecal.ToString(), fX, fY, sectionPage.Width - fX - 20 );
					fY += 14;
					iHeight = 14;
				}

				if ( m_sensorCalData[i].fPPMHoursMax > 1 )
				{
					AddText( sectionPage, Localize.GetText( m_rm, "Label.ppmhMax.Text" ), 0, fY, fX );
					AddText( sectionPage, m_sensorCalData[i].fPPMHoursMax.ToString( "F0" ) + " " + Unit.GetUnitName( Einheit.PPMH ), fX, fY, sectionPage.Width - fX - 20 );
					fY += 14;
					iHeight = 14;

					AddText( sectionPage, Localize.GetText( m_rm, "Label.ppmhActual.Text" ), 0, fY, fX );
					AddText( sectionPage, m_sensorCalData[i].fPPMHoursActual.ToString( "F0" ) + " " + Unit.GetUnitName( Einheit.PPMH ), fX, fY, sectionPage.Width - fX - 20 );
					fY += 14;
					iHeight = 14;
				}
				fY += iHeight;

				// clear datatable
				dataTable.Rows.Clear();

				// print the calibrations of the sensor to the datatable
				for ( int j = 0; j < m_sensorCalData[i].Calibrations.Length; ++j )
				{
					CalData cal = m_sensorCalData[i].Calibrations[j];
									
					System.Data.DataRow row;
					row = dataTable.NewRow();
					row["Date"] = cal.Date.ToString( "d" );
					row["Reference"] = cal.Soll.ToString( "F0" ) + " ppm" ;
					row["Actual"] = cal.Ist.ToString( "F0" ) + " ppm";
					row["CalFactor"] = cal.NachKalfaktor.ToString( "F0" ) + " %";
					dataTable.Rows.Add( row );
				}

				// Extra 20 units between the details and the table.
				fY += 20;

				// print the table
				DataTablePrinter dataTablePrinti = new DataTablePrinter( dataTable, false );
				// The table starts at x 20 and is given the remaining page height below fY.
				dataTablePrinti.PrintPDF( section, sectionPage, 20, fY, sectionPage.Width - 40, sectionPage.Height - fY );

				// get new fY
				fY = dataTablePrinti.GetYPos() + 14 * 2;
				
			}

			// finally
			report.Publish( saveFileDialog.FileName, Infragistics.Documents.Reports.Report.FileFormat.PDF );
		}

		/// <summary>
		/// Adds one 14-unit high line of regular 10 pt Arial at the given position shifted by 20 on
		/// both axes.
		/// </summary>
		private void AddText( ISectionPage page, string strText, float fX, float fY, float fWidth )
		{
			IText text = page.AddText( fX + 20, fY + 20 );
			text.Width = new FixedWidth( fWidth );
			text.Height = new FixedHeight( 14 );
			text.Style = new Infragistics.Documents.Reports.Report.Text.Style( new Infragistics.Documents.Reports.Graphics.Font( PDFWriter.GetEasternFontName( "Arial" ), 10, Infragistics.Documents.Reports.Graphics.FontStyle.Regular ), Infragistics.Documents.Reports.Graphics.Brushes.Black );
			text.AddContent( strText );
		}

		/// <summary>
		/// Adds a 24-unit high bold 20 pt title centred within fWidth; called with x 0 and page
		/// width minus 40, it spans from 20 to 20 short of the right edge.
		/// </summary>
		private void AddHeader( ISectionPage page, string strText, float fX, float fY, float fWidth )
		{
			IText text = page.AddText( fX + 20, fY + 20 );
			text.Width = new FixedWidth( fWidth );
			text.Height = new FixedHeight( 24 );
			text.Style = new Infragistics.Documents.Reports.Report.Text.Style( new Infragistics.Documents.Reports.Graphics.Font( PDFWriter.GetEasternFontName( "Arial" ), 20, Infragistics.Documents.Reports.Graphics.FontStyle.Bold ), Infragistics.Documents.Reports.Graphics.Brushes.Black );
			text.Alignment.Horizontal = Infragistics.Documents.Reports.Report.Alignment.Center;
			text.AddContent( strText );
		}

	}
}
