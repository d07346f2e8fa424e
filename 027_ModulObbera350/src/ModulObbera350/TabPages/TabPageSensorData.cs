/*
 * Shows the sensor readings of the measuring box chosen through a Messbox in a list, and prints
 * them or saves them as a PDF. Init builds the controls and hooks the page-resize and tab-change
 * events. Setting Connected, calling SetActualMessbox, or selecting this tab runs FillList.
 * FillList decides the tab's visibility from the device type, points m_device at the box's CanID,
 * reads the sensor array into m_sensors and binds it as a seven-column table. The print and PDF
 * handlers rebuild the same table from the cached m_sensors rather than reading the device again.
 * They then lay out a header block and pass the table to DataTablePrinter.
 */
using System;
using Tab = Infragistics.Win.UltraWinTabControl.UltraTab;
using System.Resources;
using System.Windows.Forms;
using System.Data;

using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;


using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;
using BrateVan;
using BrateVan.Printing;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350;


namespace Obbera.Modul.Obbera350.TabPages
{
	using Report = BrateVan;
	/// <summary>
	/// Device must be assigned before FillList gets past its visibility checks, because the read
	/// path uses m_device without a null check.
	/// </summary>
	class TabPageSensorData: TabPageConfig
	{
		private ResourceManager m_rm;
		private Database m_database;
		private ElnoRex.Obbera350.Obbera350 m_device;
		private bool m_bConnected;

		private Messbox m_messbox;

		private TInfoBox m_infoBox;
		private TDataList m_dataList;
		/// <summary>
		/// Sensor data from the last read; FillList resets it to null first, and the print and PDF
		/// handlers return early while it is null.
		/// </summary>
		private Sensor350[] m_sensors;

		private TButtonX m_buttonPrint;
		private TButtonX m_buttonPDF;

		/// <summary>
		/// Only stores dependencies and sets the tab caption; the controls are created later in
		/// Init, so FillList and the event handlers rely on Init having run.
		/// </summary>
		public TabPageSensorData(ResourceManager rm, Database database)
			: base()
		{
			m_rm = rm;
			m_database = database;

			m_messbox = null;

			Text = Localize.GetText(m_rm, "Tab.SensorData.Text");
		}

		/// <summary>
		/// The info box and the data list share the same top-left position; FillList shows exactly
		/// one of them, so they never appear stacked.
		/// </summary>
		public override void Init()
		{
			TabPage.AutoScroll = true;

			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
			TabPage.Controls.Add(m_infoBox);


			m_dataList = new TDataList();
			m_dataList.Left = 10;
			m_dataList.Top = 10;
			m_dataList.Width = 400;
			m_dataList.Height = 250;
			// The fourth argument of each AddColumn matches a column name that FillList gives its
			// DataTable.
			m_dataList.AddColumn(m_rm, "Sensor", -12, "Sensor", TColumnOrder.Text);
			m_dataList.AddColumn(m_rm, "SerialNumber", -12, "SerialNumber", TColumnOrder.Text);
			m_dataList.AddColumn(m_rm, "Soll", -12, "Soll", TColumnOrder.Number);
			m_dataList.AddColumn(m_rm, "Ist", -12, "Ist", TColumnOrder.Number);
			m_dataList.AddColumn(m_rm, "Unit", -12, "Unit", TColumnOrder.Text);
			m_dataList.AddColumn(m_rm, "Dilution", -12, "Dilution", TColumnOrder.Number);
			m_dataList.AddColumn(m_rm, "Checked", -22, "Checked", TColumnOrder.Date);
			TabPage.Controls.Add(m_dataList);


			m_buttonPrint = new TButtonX(m_rm, "PrintCalibration");
			// Both buttons stay disabled until FillList finishes a successful read.
			m_buttonPrint.Enabled = false;
			m_buttonPrint.Click += new EventHandler(OnPrintClicked);
			TabPage.Controls.Add(m_buttonPrint);


			m_buttonPDF = new TButtonX(m_rm, "PDFCalibration");
			m_buttonPDF.Enabled = false;
			m_buttonPDF.Click += new EventHandler(OnPDFClicked);
			TabPage.Controls.Add(m_buttonPDF);


			m_bConnected = false;


			TabPage.Resize += new EventHandler(OnResizePage);
			// Switching tabs is what triggers a device read, so sensor data is fetched only when
			// the user opens this page.
			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
		}

		/// <summary>
		/// Buttons are pinned 10 px from the bottom-left, and the list takes the rest of the
		/// height. For example, a 500 px page with 30 px buttons puts the buttons at top 460. The
		/// list is 430 high, ending at 440 and leaving a 20 px gap above the buttons.
		/// </summary>
		private void OnResizePage(object sender, EventArgs e)
		{
			m_infoBox.Width = TabPage.Width - 30;

			m_buttonPrint.Left = 10;
			m_buttonPrint.Top = TabPage.Height - 10 - m_buttonPrint.Height;

			m_buttonPDF.Left = m_buttonPrint.Right + 15;
			m_buttonPDF.Top = m_buttonPrint.Top;

			m_dataList.Width = TabPage.Width - 30;
			m_dataList.Height = TabPage.Height - 40 - m_buttonPrint.Height;
		}

		public override ElnoRex.Obbera350.Obbera350 Device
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

		/// <summary>
		/// Write-only; every assignment, even the same value, triggers FillList and so can start a
		/// device read.
		/// </summary>
		public override bool Connected
		{
			set
			{
				m_bConnected = value;
				FillList();
			}
		}

		/// <summary>
		/// A null messbox is accepted; FillList then hides the list and shows the info box.
		/// </summary>
		public override void SetActualMessbox(Messbox messbox)
		{
			m_messbox = messbox;
			FillList();
		}

		private void FillList()
		{
			// The cache is cleared and the buttons disabled before any check, so every early
			// return or exception leaves the buttons disabled.
			m_sensors = null;
			m_buttonPrint.Enabled = false;
			m_buttonPDF.Enabled = false;

			// The tab itself is shown only for the four device types listed below and only while
			// connected with a messbox set.
			if(m_messbox != null && m_bConnected)
			{
				switch(m_messbox.DeviceType)
				{
					case DeviceType.Obbera340T4:
					case DeviceType.Obbera260	:
					case DeviceType.Obbera310T4:
					case DeviceType.Obbera330T4:
						Visible = true;
						break;

					default:
						Visible = false;
						break;
				}
			}
			else
			{
				Visible = false;
			}



			// Even when the tab is visible, the device is read only while this tab is selected;
			// otherwise the info box is shown instead.
			if(!m_bConnected || m_messbox == null || !Selected)
			{
				m_dataList.Hide();
				m_buttonPrint.Hide();
				m_buttonPDF.Hide();
				m_infoBox.Show();
				return;
			}
			
			// Same four device types as the visibility switch above; any other type falls back to
			// the info box.
			if(	m_messbox.DeviceType != DeviceType.Obbera260 && m_messbox.DeviceType != DeviceType.Obbera330T4 && 
				m_messbox.DeviceType != DeviceType.Obbera310T4 &&
				m_messbox.DeviceType != DeviceType.Obbera340T4 )
			{
				m_dataList.Hide();
				m_buttonPrint.Hide();
				m_buttonPDF.Hide();
				m_infoBox.Show();
				return;
			}



			try
			{
				// CanID is copied before the read so GetSensorData addresses the box the messbox
				// refers to.
				m_device.CanID = m_messbox.CanID;

				m_sensors = m_device.GetSensorData();

				m_dataList.Items.Clear();
				m_dataList.Enabled = true;






				// Every column is a string because the cells hold preformatted text, such as fixed
				// decimals, "---" or a label plus a date.
				DataSet data = new DataSet("DataSetRead");

				DataTable table = new DataTable("Read");

				table.Columns.Add("Sensor", typeof(System.String));
				table.Columns.Add("SerialNumber", typeof(System.String));
				table.Columns.Add("Soll", typeof(System.String));
				table.Columns.Add("Ist", typeof(System.String));
				table.Columns.Add("Unit", typeof(System.String));
				table.Columns.Add("Dilution", typeof(System.String));
				table.Columns.Add("Checked", typeof(System.String));

				data.Tables.Add(table);

				for(int i = 0; i < m_sensors.Length; i++)
				{
					DataRow row = table.NewRow();

					row["Sensor"] = m_sensors[i].Name;
					row["SerialNumber"] = m_sensors[i].SerialNumber.ToString().PadLeft(8,'0');
						
					// Precision below 128 means no decimals. From 128 up, it is read as a negative
					// count, giving 256 minus Precision decimals. For example, Precision 254 gives
					// "F2", so 20.5 shows as "20.50".
					if(m_sensors[i].Precision < 128)
					{
						row["Soll"] = m_sensors[i].Soll.ToString("F0");
						row["Ist"] = m_sensors[i].Ist.ToString("F0");
					}
					else
					{
						int dec = 256 - m_sensors[i].Precision;
						row["Soll"] = m_sensors[i].Soll.ToString("F" + dec.ToString());
						row["Ist"] = m_sensors[i].Ist.ToString("F" + dec.ToString());
					}

					// The NaN checks run after formatting and overwrite the numeric text, so a
					// missing value shows as "---" whatever the precision.
					if(float.IsNaN(m_sensors[i].Soll))
					{
						row["Soll"] = "---";
					}
					if(float.IsNaN(m_sensors[i].Ist))
					{
						row["Ist"] = "---";
					}

					row["Unit"] = m_device.GetUnitName350((int)m_sensors[i].Unit);
				
					// Only the two high-range cell types carry a dilution factor; all other cells
					// show "-".
					if(m_sensors[i].CellType == CellTypes.U16CO_high || m_sensors[i].CellType == CellTypes.U31O2_high)
					{
						row["Dilution"] = m_sensors[i].VerdFaktor.ToString();
					}
					else
					{
						row["Dilution"] = "-";
					}


					// DateTime.MinValue marks a sensor that has no check date. Otherwise
					// NachKalFlag chooses the calibrated or adjusted label, followed by the short
					// date in the current culture.
					if(m_sensors[i].CheckDate == DateTime.MinValue)
					{
						row["Checked"] = "---";
					}
					else
					{
						row["Checked"] = (m_sensors[i].NachKalFlag? Localize.GetText(m_rm, "Label.CalibratedAt.Text") : Localize.GetText(m_rm, "Label.AdjustedAt.Text")) + ": " + m_sensors[i].CheckDate.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo);
					}	


					table.Rows.Add(row);
				}

				m_dataList.DataSet = data;

				// The first row is selected only when at least one sensor came back; an empty
				// array leaves an empty list with nothing selected.
				if(table.Rows.Count > 0)
				{
					m_dataList.Items[0].Selected = true;
				}			


				Selected = true;

				m_dataList.Show();
				m_infoBox.Hide();
				
				m_buttonPrint.Show();
				m_buttonPDF.Show();
				
				m_buttonPrint.Enabled = true;
				m_buttonPDF.Enabled = true;
			}
			catch
			{
				m_buttonPrint.Hide();
				m_buttonPDF.Hide();
				m_dataList.Hide();
				m_infoBox.Show();
			}
		}

		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			Tab tabNew = e.Tab;

			// IsUpdating suppresses the read while the tab control is being changed
			// programmatically, and the read happens only when this tab is the new one.
			if(tabNew == this && m_bConnected && !IsUpdating)
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				// The wait text is set and the page repainted before FillList, because the read
				// blocks the UI thread until it returns.
				m_infoBox.Text = Localize.GetText(m_rm, "Infobox.WaitReading.Text");
				TabPage.Refresh();



				FillList();


				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}

		}

		/// <summary>
		/// The print dialog opens before the data checks. Print then raises PrintPage, which does
		/// all the drawing from m_sensors.
		/// </summary>
		private void OnPrintClicked(object sender, EventArgs e)
		{
			System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();
			doc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(PrintPage);

			PrintDialog dlg = new PrintDialog();
			dlg.Document = doc;
			if(dlg.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			if(m_sensors == null)
			{
				return;
			}

			if(!m_bConnected)
			{
				return;
			}



			doc.Print();
		}

		/// <summary>
		/// Vertical positions in y are tenths of a millimetre. They are converted to pixels by
		/// multiplying by DpiY and dividing by 254, since an inch is 254 tenths of a millimetre. At
		/// 100 dpi, y = 100 lands about 39 px down.
		/// </summary>
		private void PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
		{
			System.Drawing.Graphics gr = ev.Graphics;
			System.Drawing.Font font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 10);		

			if(m_sensors == null)
			{
				return;
			}

			if(!m_bConnected)
			{
				return;
			}

			// Pixel units are needed because every coordinate below is computed from DPI by hand.
			gr.PageUnit = System.Drawing.GraphicsUnit.Pixel;

			m_device.CanID = m_messbox.CanID;





			// Unlike the on-screen table, this one gets localized captions, which DataTablePrinter
			// uses as column headings.
			DataTable table = new DataTable("CalData");


			table.Columns.Add("Sensor", typeof(System.String));
			table.Columns.Add("SerialNumber", typeof(System.String));
			table.Columns.Add("Soll", typeof(System.String));
			table.Columns.Add("Ist", typeof(System.String));
			table.Columns.Add("Unit", typeof(System.String));
			table.Columns.Add("Dilution", typeof(System.String));
			table.Columns.Add("Checked", typeof(System.String));

			table.Columns[0].Caption = Localize.GetText(m_rm, "Column.Sensor.Text");
			table.Columns[1].Caption = Localize.GetText(m_rm, "Column.SerialNumber.Text");
			table.Columns[2].Caption = Localize.GetText(m_rm, "Column.Soll.Text");
			table.Columns[3].Caption = Localize.GetText(m_rm, "Column.Ist.Text");
			table.Columns[4].Caption = Localize.GetText(m_rm, "Column.Unit.Text");
			table.Columns[5].Caption = Localize.GetText(m_rm, "Column.Dilution.Text");
			table.Columns[6].Caption = Localize.GetText(m_rm, "Column.Checked.Text");





			for(int i = 0; i < m_sensors.Length; i++)
			{
				DataRow row = table.NewRow();

				row["Sensor"] = m_sensors[i].Name;
				row["SerialNumber"] = m_sensors[i].SerialNumber.ToString().PadLeft(8,'0');

				if(m_sensors[i].Precision < 128)
				{
					row["Soll"] = m_sensors[i].Soll.ToString("F0");
					row["Ist"] = m_sensors[i].Ist.ToString("F0");
					
				}
				else
				{
					int dec = 256 - m_sensors[i].Precision;
					row["Soll"] = m_sensors[i].Soll.ToString("F" + dec.ToString());
					row["Ist"] = m_sensors[i].Ist.ToString("F" + dec.ToString());

				}

				if(float.IsNaN(m_sensors[i].Soll))
				{
					row["Soll"] = "---";
				}
				if(float.IsNaN(m_sensors[i].Ist))
				{
					row["Ist"] = "---";
				}

				row["Unit"] = m_device.GetUnitName350((int)m_sensors[i].Unit);
				
				if(m_sensors[i].CellType == CellTypes.U16CO_high || m_sensors[i].CellType == CellTypes.U31O2_high)
				{
					row["Dilution"] = m_sensors[i].VerdFaktor.ToString();
				}
				else
				{
					row["Dilution"] = "-";
				}



				if(m_sensors[i].CheckDate == DateTime.MinValue)
				{
					row["Checked"] = "---";
				}
				else
				{
					row["Checked"] = (m_sensors[i].NachKalFlag? Localize.GetText(m_rm, "Label.CalibratedAt.Text") : Localize.GetText(m_rm, "Label.AdjustedAt.Text")) + ": " + m_sensors[i].CheckDate.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo);
				}					


				table.Rows.Add(row);
			}







			float y = 100;

			float x1 = 60.0f * gr.DpiX / 254; // 6 mm
			float x2 = 400.0f * gr.DpiX / 254; // 40 mm


			using(System.Drawing.Font font14 = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14, System.Drawing.FontStyle.Bold))
			{
				string str = Localize.GetText(m_rm, "Tab.SensorData.Text");

				float strx = gr.MeasureString(str, font14).Width;
				// 8.2677 inches is the width of an A4 page, 210 mm. Subtracting the text width and
				// halving centres the title horizontally.
				float xstr = (float)(((double)8.2677 * gr.DpiX - (double)strx) /2);
				gr.DrawString(str, font14, System.Drawing.Brushes.Black,  xstr, y * gr.DpiY / 254, new System.Drawing.StringFormat());
			}

			y += 100;



			gr.DrawString(Localize.GetText(m_rm, "Column.Date.Text"), font, System.Drawing.Brushes.Black, x1, y * gr.DpiY / 254, new System.Drawing.StringFormat());

			gr.DrawString(System.DateTime.Now.ToString("G"), font, System.Drawing.Brushes.Black, x2, y * gr.DpiY / 254, new System.Drawing.StringFormat());

			y += 40;



			gr.DrawString(Localize.GetText(m_rm, "Label.DeviceType.Text"), font, System.Drawing.Brushes.Black, x1, y * gr.DpiY / 254, new System.Drawing.StringFormat());

			gr.DrawString(Localize.GetText(m_rm, "Device." + m_messbox.DeviceType.ToString()), font, System.Drawing.Brushes.Black,	x2, y * gr.DpiY / 254, new System.Drawing.StringFormat());

			y += 40;



			gr.DrawString(Localize.GetText(m_rm, "Label.DeviceName.Text"), font, System.Drawing.Brushes.Black, x1, y * gr.DpiY / 254,new System.Drawing.StringFormat());

			gr.DrawString(m_messbox.DeviceName, font, System.Drawing.Brushes.Black, x2, y * gr.DpiY / 254,new System.Drawing.StringFormat());

			y += 40;



			gr.DrawString(Localize.GetText(m_rm, "Label.SerialNumber.Text"), font, System.Drawing.Brushes.Black, x1, y * gr.DpiY / 254, new System.Drawing.StringFormat());

			gr.DrawString(m_device.SerialNumber.ToString().PadLeft(8,'0') + " / " + m_device.Country.ToString(), font, System.Drawing.Brushes.Black, x2, y * gr.DpiY / 254,new System.Drawing.StringFormat());

			y += 100;



			DataTablePrinter printer = new DataTablePrinter(table, false);
			printer.Print(gr, y * gr.DpiY / 254);
			// GetYPos returns a pixel position; it is converted back to tenths of a millimetre and
			// a 10 mm gap is added below the table.
			y = printer.GetYPos() * 254 / gr.DpiY + 100;







			font.Dispose();


			// The report is always drawn as a single page; a table that overflows is not
			// continued.
			ev.HasMorePages = false;
		}

		/// <summary>
		/// Builds the same table and header block as the printout, but places them on an A4 report
		/// page that is published as a PDF file.
		/// </summary>
		private void OnPDFClicked(object sender, EventArgs e)
		{
			if(m_sensors == null)
			{
				return;
			}

			SaveFileDialog dlg = new SaveFileDialog();

			dlg.AddExtension = true;
			dlg.CheckPathExists = true;
			dlg.ValidateNames = true;
			dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			dlg.FileName = Localize.GetText(m_rm, "Tab.SensorData.Text") + ".pdf";
			dlg.Filter = Localize.GetText(m_rm, "PDFFile") + "(*.pdf) | *.pdf";

			if(dlg.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			// Connection is checked only after the file name is chosen; a disconnect in between
			// means nothing is written.
			if(!m_bConnected)
			{
				return;
			}


			m_device.CanID = m_messbox.CanID;






			DataTable table = new DataTable("CalData");


			table.Columns.Add("Sensor", typeof(System.String));
			table.Columns.Add("SerialNumber", typeof(System.String));
			table.Columns.Add("Soll", typeof(System.String));
			table.Columns.Add("Ist", typeof(System.String));
			table.Columns.Add("Unit", typeof(System.String));
			table.Columns.Add("Dilution", typeof(System.String));
			table.Columns.Add("Checked", typeof(System.String));

			table.Columns[0].Caption = Localize.GetText(m_rm, "Column.Sensor.Text");
			table.Columns[1].Caption = Localize.GetText(m_rm, "Column.SerialNumber.Text");
			table.Columns[2].Caption = Localize.GetText(m_rm, "Column.Soll.Text");
			table.Columns[3].Caption = Localize.GetText(m_rm, "Column.Ist.Text");
			table.Columns[4].Caption = Localize.GetText(m_rm, "Column.Unit.Text");
			table.Columns[5].Caption = Localize.GetText(m_rm, "Column.Dilution.Text");
			table.Columns[6].Caption = Localize.GetText(m_rm, "Column.Checked.Text");





			for(int i = 0; i < m_sensors.Length; i++)
			{
				DataRow row = table.NewRow();

				row["Sensor"] = m_sensors[i].Name;
				row["SerialNumber"] = m_sensors[i].SerialNumber.ToString().PadLeft(8,'0');
						
				if(m_sensors[i].Precision < 128)
				{
					row["Soll"] = m_sensors[i].Soll.ToString("F0");
					row["Ist"] = m_sensors[i].Ist.ToString("F0");
				}
				else
				{
					int dec = 256 - m_sensors[i].Precision;
					row["Soll"] = m_sensors[i].Soll.ToString("F" + dec.ToString());
					row["Ist"] = m_sensors[i].Ist.ToString("F" + dec.ToString());
				}

				if(float.IsNaN(m_sensors[i].Soll))
				{
					row["Soll"] = "---";
				}
				if(float.IsNaN(m_sensors[i].Ist))
				{
					row["Ist"] = "---";
				}

				row["Unit"] = m_device.GetUnitName350((int)m_sensors[i].Unit);
				
				if(m_sensors[i].CellType == CellTypes.U16CO_high || m_sensors[i].CellType == CellTypes.U31O2_high)
				{
					row["Dilution"] = m_sensors[i].VerdFaktor.ToString();
				}
				else
				{
					row["Dilution"] = "-";
				}

				if(m_sensors[i].CheckDate == DateTime.MinValue)
				{
					row["Checked"] = "---";
				}
				else
				{
					row["Checked"] = (m_sensors[i].NachKalFlag? Localize.GetText(m_rm, "Label.CalibratedAt.Text") : Localize.GetText(m_rm, "Label.AdjustedAt.Text")) + ": " + m_sensors[i].CheckDate.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo);
				}	


				table.Rows.Add(row);
			}

			
			




			Infragistics.Documents.Reports.Report.Report report = new Infragistics.Documents.Reports.Report.Report();

			Infragistics.Documents.Reports.Report.Section.ISection section = report.AddSection();
			section.PageSize = Infragistics.Documents.Reports.Report.PageSizes.A4;
			section.PageMargins.All = 0;

			Infragistics.Documents.Reports.Report.Section.ISectionPage page = section.AddPage();

			// Layout units here are the report's own; AddText and AddHeader add 20 to both
			// coordinates, so with zero page margins everything sits 20 units in from the edge.
			float fTop = 2;

			AddHeader(page, Localize.GetText(m_rm, "Tab.SensorData.Text"), 0, fTop, page.Width - 40);
			fTop += 40;

			AddText(page, Localize.GetText(m_rm, "Column.Date.Text"), 0, fTop, 100);
			AddText(page, System.DateTime.Now.ToString("G"), 100, fTop, page.Width - 120);
			fTop += 14;

			AddText(page, Localize.GetText(m_rm, "Label.DeviceType.Text"), 0, fTop, 100);
			AddText(page, Localize.GetText(m_rm, "Device." + m_messbox.DeviceType.ToString()), 100, fTop, page.Width - 120);
			fTop += 14;

			AddText(page, Localize.GetText(m_rm, "Label.DeviceName.Text"), 0, fTop, 100);
			AddText(page, m_messbox.DeviceName, 100, fTop, page.Width - 120);
			fTop += 14;

			AddText(page, Localize.GetText(m_rm, "Label.SerialNumber.Text"), 0, fTop, 100);
			AddText(page, m_device.SerialNumber.ToString().PadLeft(8,'0') + " / " + m_device.Country.ToString(), 100, fTop, page.Width - 120);
			fTop += 40;

			
			DataTablePrinter printer = new DataTablePrinter(table, false);
			// The table gets the area from fTop down to the page bottom, 20 in from each side.
			printer.PrintPDF(section, page, 20, fTop, page.Width - 40, page.Height - fTop);
			fTop = printer.GetYPos() + 20;


			// Only IO and access errors are reported in a message box; any other exception from
			// Publish propagates to the caller.
			try
			{
				report.Publish(dlg.FileName, Infragistics.Documents.Reports.Report.FileFormat.PDF);
			}
			catch(System.IO.IOException ex)
			{
				MessageBox.Show(ex.Message);
			}
			catch(UnauthorizedAccessException ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Each text line has a fixed height of 14, matching the 14-unit step between the header
		/// rows in OnPDFClicked.
		/// </summary>
		private void AddText(Infragistics.Documents.Reports.Report.Section.ISectionPage page, string strText, float fX, float fY, float fWidth)
		{
			Infragistics.Documents.Reports.Report.Text.IText txtName = page.AddText(20 + fX, fY + 20);
			txtName.Width = new Infragistics.Documents.Reports.Report.FixedWidth(fWidth);
			txtName.Height = new Infragistics.Documents.Reports.Report.FixedHeight(14);
			txtName.Style = new Infragistics.Documents.Reports.Report.Text.Style(
				new Infragistics.Documents.Reports.Graphics.Font(BrateVan.PDFWriter.GetEasternFontName("Arial"), 10, 
				Infragistics.Documents.Reports.Graphics.FontStyle.Regular), 
				Infragistics.Documents.Reports.Graphics.Brushes.Black);
			txtName.AddContent(strText);
		}


		/// <summary>
		/// Same placement as AddText but centred, bold and 24 high, which the 40-unit step after
		/// the title leaves room for.
		/// </summary>
		private void AddHeader(Infragistics.Documents.Reports.Report.Section.ISectionPage page, string strText, float fX, float fY, float fWidth)
		{
			Infragistics.Documents.Reports.Report.Text.IText txtName = page.AddText(20 + fX, fY + 20);
			txtName.Width = new Infragistics.Documents.Reports.Report.FixedWidth(fWidth);
			txtName.Height = new Infragistics.Documents.Reports.Report.FixedHeight(24);
			txtName.Style = new Infragistics.Documents.Reports.Report.Text.Style(
				new Infragistics.Documents.Reports.Graphics.Font(BrateVan.PDFWriter.GetEasternFontName("Arial"), 20, 
				Infragistics.Documents.Reports.Graphics.FontStyle.Bold), 
				Infragistics.Documents.Reports.Graphics.Brushes.Black);
			txtName.Alignment.Horizontal = Infragistics.Documents.Reports.Report.Alignment.Center;
			txtName.AddContent(strText);
		}


	}
}
