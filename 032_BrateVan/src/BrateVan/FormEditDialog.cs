using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using NValidate.Framework;
using DalmeRex;
using SydaTia;
using BrateVan;

namespace BrateVan
{
	/////////////////////////////////////////////////////////////////////////
	// class FormEditDialog
	/////////////////////////////////////////////////////////////////////////
	
	public class FormEditDialog : System.Windows.Forms.Form
	{
		private DalmeRex.Database m_database;				// database object
		private System.Resources.ResourceManager m_rm;		// resource manager
		private string m_strFormularID;						// formularID
		private FormEditControl m_formEditControl;			// the form editing control
		private Obbera.UI.Controls.TButtonX m_buttonNextPage;		// button next page
		private Obbera.UI.Controls.TButtonX m_buttonPreviousPage;	// button previous page
		private Obbera.UI.Controls.TButtonX m_buttonZoomIn;		// button zoom in
		private Obbera.UI.Controls.TButtonX m_buttonZoomOut;		// button zoom out
		private Obbera.UI.Controls.TButtonX m_buttonSavePDF;		// button save as PDF
		private Obbera.UI.Controls.TButtonX m_buttonPrint;		// button print
		private Obbera.UI.Controls.TButtonX m_buttonClimate;		// button climate
		private Obbera.UI.Controls.TButtonX m_buttonHydraulicSystem;	// button hydraulic system
		private Obbera.UI.Controls.TButtonX m_buttonOK;			// ok button
		private Obbera.UI.Controls.TButtonX m_buttonCancel;		// cancel button
		private Obbera.UI.Controls.TInfoBox m_infoBox;			// information about the entry field
		private BrateVan.TReport m_report;					// report generator
		private System.Diagnostics.Process m_process;			// process object of external program 
		private bool m_bDirty;									// data changed
		private System.IO.FileSystemWatcher m_watcher;			// file watcher

		public FormEditDialog( DalmeRex.Database database, string strFormularID, SydaTia.ProgramType programType)
		{
			m_database = database;
			m_strFormularID = strFormularID;
			m_bDirty = false;

			// create the ResourceManager, which manages access to resources
			m_rm = new System.Resources.ResourceManager("BrateVan.BrateVan",this.GetType().Assembly);
			m_process = null;

			// create a file watcher
			m_watcher = new System.IO.FileSystemWatcher(m_database.Directory, "T" + m_strFormularID.PadLeft(8,'0') + ".bmp");
			m_watcher.NotifyFilter = System.IO.NotifyFilters.LastWrite;
			// If watching cannot be enabled, the dialog still opens, just without automatic
			// picture refresh.
			try
			{
				m_watcher.Changed += new System.IO.FileSystemEventHandler(OnHydraFileChanged);
				m_watcher.EnableRaisingEvents = true;
			}
			catch 
			{
			}
			
			this.SuspendLayout();

			this.ShowInTaskbar = false;
			this.Icon = ((System.Drawing.Icon)(m_rm.GetObject("ObberaIcon")));
			this.Text = SydaTia.Localize.GetText(m_rm,"Header.FormularEditor.Text");
			this.BackColor = Obbera.UI.UIDefaults.BackColor;

			// get last bounds
			DalmeRex.Config config = new Config(m_database);
			// Manual placement is needed, or the saved bounds are overridden by the default start
			// position.
			StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			Bounds = config.FormEditBounds;

			m_formEditControl = new FormEditControl(m_database);
			this.Controls.Add(m_formEditControl);

			m_buttonNextPage = new Obbera.UI.Controls.TButtonX(m_rm,"NextPage");
			m_buttonNextPage.Click += new EventHandler(OnNextPage);
			this.Controls.Add(m_buttonNextPage);
			
			m_buttonPreviousPage = new Obbera.UI.Controls.TButtonX(m_rm,"PreviousPage");
			m_buttonPreviousPage.Click += new EventHandler(OnPreviousPage);
			m_buttonPreviousPage.Enabled = false;
			this.Controls.Add(m_buttonPreviousPage);

			m_buttonZoomIn = new Obbera.UI.Controls.TButtonX(m_rm,"ZoomIn");
			m_buttonZoomIn.Click += new EventHandler(OnZoomIn);
			this.Controls.Add(m_buttonZoomIn);

			m_buttonZoomOut = new Obbera.UI.Controls.TButtonX(m_rm,"ZoomOut");
			m_buttonZoomOut.Click += new EventHandler(OnZoomOut);
			this.Controls.Add(m_buttonZoomOut);

			m_buttonSavePDF = new Obbera.UI.Controls.TButtonX(m_rm,"PDF");
			m_buttonSavePDF.Click += new EventHandler(OnSavePDF);
			this.Controls.Add(m_buttonSavePDF);

			m_buttonPrint = new Obbera.UI.Controls.TButtonX(m_rm,"Print");
			m_buttonPrint.Click += new EventHandler(OnPrint);
			this.Controls.Add(m_buttonPrint);

			m_buttonClimate = new Obbera.UI.Controls.TButtonX(m_rm,"Climate");
			m_buttonClimate.Click += new EventHandler(OnClimate);
			// The climate button is always created and positioned by OnResize, so the hydraulic
			// button keeps its place whether or not this one is shown.
			if (SydaTia.Localize.Location.LCID != 1036)		// French
				this.Controls.Add(m_buttonClimate);

			m_buttonHydraulicSystem = new Obbera.UI.Controls.TButtonX(m_rm, "HydraulicSystem");
			m_buttonHydraulicSystem.Click += new EventHandler(OnHydraulicSystem);
			this.Controls.Add(m_buttonHydraulicSystem);

			m_infoBox = new Obbera.UI.Controls.TInfoBox();
			this.Controls.Add(m_infoBox);

			m_buttonOK = new Obbera.UI.Controls.TButtonX(m_rm,"SaveExit");
			m_buttonOK.Click += new EventHandler(OnButtonOK);
			this.Controls.Add(m_buttonOK);
			
			m_buttonCancel = new Obbera.UI.Controls.TButtonX(m_rm,"Cancel");
			m_buttonCancel.Click += new EventHandler(OnButtonCancel);
			this.Controls.Add(m_buttonCancel);
			
			this.AcceptButton = m_buttonOK;
			this.CancelButton = m_buttonCancel;

			this.Resize += new EventHandler(OnResize);
			this.Closing += new System.ComponentModel.CancelEventHandler(OnClosing);

			// Lays out the controls once, since no Resize event has fired yet.
			OnResize(this ,System.EventArgs.Empty);
			
			// get data
			SydaTia.FieldList  fieldsData = new FieldList();	// formular data
			DalmeRex.Formular formular = new DalmeRex.Formular(m_database);
			// fieldsData is handed to the editor below; the returned list supplies the template
			// name.
			SydaTia.FieldList result = formular.GetFormularDetails( m_strFormularID, false, fieldsData );

			m_report = new BrateVan.TReport(m_database);
			m_report.ChartNeeded += new TChartEventHandler(OnChartNeeded);
			m_report.ReadTemplate(result.GetField("Template"), ReportType.EntryReport, programType);
			
			// Zoom is stored as text; 100 is used when no value was saved yet.
			m_report.Zoom = Convert.ToInt32(config.getValue("FormEditDialog.Zoom", "100"));

			m_formEditControl.Report = m_report;
			m_formEditControl.EntryFieldChanged += new EntryFieldChangedEventHandler(OnEntryFieldChanged);
			m_formEditControl.ChartNeeded += new TChartEventHandler(OnChartNeeded);
			m_formEditControl.FieldsData = fieldsData;
			m_formEditControl.Dirty += new System.EventHandler((sender, e) => m_bDirty = true);		// set dirty if user changes data
			// Clears anything flagged during setup, so only user edits prompt on close.
			m_bDirty = false;

			// disable next page if only one page
			if (m_report.Pages == 1)
				m_buttonNextPage.Enabled = false;

			this.ResumeLayout();
		}


		/// <summary> this function is called if the form is resized. </summary>
		private void OnResize(object sender, System.EventArgs e)
		{
			// position next page button on the right of the form
			m_buttonNextPage.Top = 10;
			// The button column is anchored 10 pixels from the right edge; buttons within a group
			// are 15 apart and groups 30 apart.
			m_buttonNextPage.Left = this.ClientRectangle.Width - m_buttonNextPage.Width - 10;
			
			m_buttonPreviousPage.Top = m_buttonNextPage.Bottom + 15;
			m_buttonPreviousPage.Left = m_buttonNextPage.Left;

			m_buttonZoomIn.Top = m_buttonPreviousPage.Bottom + 30;
			m_buttonZoomIn.Left = m_buttonNextPage.Left;

			m_buttonZoomOut.Top = m_buttonZoomIn.Bottom + 15;
			m_buttonZoomOut.Left = m_buttonNextPage.Left;

			m_buttonSavePDF.Top = m_buttonZoomOut.Bottom + 30;
			m_buttonSavePDF.Left = m_buttonNextPage.Left;

			m_buttonPrint.Top = m_buttonSavePDF.Bottom + 15;
			m_buttonPrint.Left = m_buttonNextPage.Left;

			m_buttonClimate.Top = m_buttonPrint.Bottom + 30;
			m_buttonClimate.Left = m_buttonNextPage.Left;

			m_buttonHydraulicSystem.Top = m_buttonClimate.Bottom + 30;
			m_buttonHydraulicSystem.Left = m_buttonNextPage.Left;

			// OK and Cancel sit at the bottom, e.g. client height 600 and button height 30 give OK
			// at 510 and Cancel at 555, ending 15 above the edge.
			m_buttonOK.Top = this.ClientRectangle.Height - 2 * m_buttonOK.Height - 30;
			m_buttonOK.Left = m_buttonNextPage.Left;

			m_buttonCancel.Top = m_buttonOK.Bottom + 15;
			m_buttonCancel.Left = m_buttonNextPage.Left;

			// infobox for tooltips
			m_infoBox.Left = m_buttonNextPage.Left;
			m_infoBox.Width = m_buttonHydraulicSystem.Width;
			m_infoBox.Top = m_buttonHydraulicSystem.Bottom + 30;
			// The info box fills the gap between the hydraulic button and Cancel less 30 on each
			// side, capped at 100; a 255 pixel gap gives 195, then 100.
			int h = m_buttonCancel.Top - m_buttonHydraulicSystem.Bottom - 60;
			if (h > 100)
				h = 100;
			m_infoBox.Height = h;

			// position the form editor control on the left side
			m_formEditControl.Left = 2;
			m_formEditControl.Top = 2;
			// The editor takes the width left of the button column, ending 13 pixels before it.
			m_formEditControl.Width = m_buttonNextPage.Left - 15;
			m_formEditControl.Height = this.ClientRectangle.Height - 4;
		}
		
		
		/// <summary> Called if the form is closed. </summary>
		private void OnClosing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			// check if settings were changed
			if (m_bDirty)
			{
				// Yes saves and keeps the dialog open if saving fails; No discards the changes;
				// any other answer cancels closing.
				DialogResult dlgResult = Obbera.UI.Errors.Error.showYesNoCancel( m_rm, 15007);
				switch (dlgResult)
				{
				case DialogResult.No:
					break;
				case DialogResult.Yes:
					if (!SaveData())
					{
						e.Cancel = true;
						return;
					}
					break;
				default :
					e.Cancel = true;
					return;
				}
			}

			// wait until the hydra system process has exited
			if (m_process != null)
			{
				// Closing does not continue while the hydraulic tool is still running; the message
				// is shown again after each dismissal until it exits.
				while( !m_process.HasExited )
				{
					Obbera.UI.Errors.Error.showError( m_rm, 15013);
				}
			}
			// close file watcher
			try
			{
				m_watcher.EnableRaisingEvents = false;
				m_watcher = null;
			}
			catch
			{
			}

			// save settings
			DalmeRex.Config config = new Config(m_database);	
			// Bounds are stored only when closing goes ahead.
			config.FormEditBounds = Bounds;
		}
		
		
		/// <summary> check and save the data. If an error occurs it returns false. </summary>
		private bool SaveData()
		{
			// check if the hydra system tool is still running
			if (m_process != null)
			{
				// Saving waits for the hydraulic tool so its last output is part of the stored
				// data.
				while( !m_process.HasExited )
				{
					Obbera.UI.Errors.Error.showError( m_rm, 15013);
				}
			}
			// check required fields
			if (!m_formEditControl.CheckRequired())
			{
				// Failed checks only warn: declining stops the save with false, accepting stores
				// the data anyway.
				if (!Obbera.UI.Errors.Error.showQuestion( m_rm, 15011)) return false;
			}
			// check fields with limits
			if (!m_formEditControl.CheckLimits())
			{
				if (!Obbera.UI.Errors.Error.showQuestion( m_rm, 15012)) return false;
			}
			
			// get new data and store it
			SydaTia.FieldList newFieldsData = m_formEditControl.FieldsData;
			DalmeRex.Formular formular = new DalmeRex.Formular(m_database);
			formular.WriteData( m_strFormularID, newFieldsData );
			// Cleared only after WriteData returns, so a failed write leaves the close prompt
			// active.
			m_bDirty = false;
			return true;
		}
		
		
		/// <summary> OK button </summary>
		private void OnButtonOK(object sender, System.EventArgs e)
		{
			if (!SaveData()) return;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary> cancel button </summary>
		private void OnButtonCancel(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		
		
		/// <summary> zoom function </summary>
		private void OnZoomIn(object sender, System.EventArgs e)
		{
			// Zooms in 10% steps, truncated and capped at 500: 100 gives 110, then 121.
			int zoom = (int)(1.1 * m_report.Zoom);
			if (zoom > 500) zoom = 500;
			m_report.Zoom = zoom;
			m_formEditControl.Invalidate();
			DalmeRex.Config config = new Config(m_database);	
			config.setValue("FormEditDialog.Zoom", zoom.ToString());
		}

		/// <summary> zoom function </summary>
		private void OnZoomOut(object sender, System.EventArgs e)
		{
			// Truncation means in and out do not cancel: 100 gives 90, and zooming in again gives
			// 99; never below 20.
			int zoom = (int)(m_report.Zoom / 1.1);
			if (zoom < 20) zoom = 20;
			m_report.Zoom = zoom;
			m_formEditControl.Invalidate();
			DalmeRex.Config config = new Config(m_database);	
			config.setValue("FormEditDialog.Zoom", zoom.ToString());
		}

		/// <summary> switch to next page </summary>
		private void OnNextPage(object sender, System.EventArgs e)
		{
			// Pages are counted from 1; the button states keep ActualPage within 1..Pages.
			m_report.ActualPage = m_report.ActualPage + 1;
			m_buttonPreviousPage.Enabled = m_report.ActualPage > 1;
			m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;

			// The new page has its own fields, so the current field is looked up again before
			// repainting.
			m_formEditControl.FindTopLeftField();
			m_formEditControl.Invalidate();
		}

		/// <summary> switch to previous page </summary>
		private void OnPreviousPage(object sender, System.EventArgs e)
		{
			m_report.ActualPage = m_report.ActualPage - 1;
			m_buttonPreviousPage.Enabled = m_report.ActualPage > 1;
			m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;

			m_formEditControl.FindTopLeftField();
			m_formEditControl.Invalidate();
		}
		
		/// <summary> print the test report with current data </summary>
		private void OnPrint(object sender, System.EventArgs e)
		{
			SydaTia.FieldList[] dataList = new FieldList[1];
			dataList[0] = new SydaTia.FieldList();
			m_report.FieldsFormular = m_formEditControl.FieldsData;
			m_report.Print(dataList, null, true);			// test report
		}

		
		/// <summary> save the test report as PDF with current data </summary>
		private void OnSavePDF(object sender, System.EventArgs e)
		{

			System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
			saveDlg.AddExtension = true;
			saveDlg.CheckPathExists = true;
			saveDlg.ValidateNames = true;
			saveDlg.FileName = "EMon.pdf";
			saveDlg.Filter = Localize.GetText(m_rm, "PDFFile") + " (*.pdf) | *.pdf";
			if (saveDlg.ShowDialog() != DialogResult.OK) return;

			SydaTia.FieldList[] dataList = new FieldList[1];
			dataList[0] = m_formEditControl.FieldsData;
			m_report.FieldsFormular = m_formEditControl.FieldsData;
			PDFWriter pdf = new PDFWriter(m_report);
			pdf.SavePDF(dataList, null, saveDlg.FileName);
		}
		

		/// <summary> function call button climate </summary>
		private void OnClimate(object sender, System.EventArgs e)
		{
			Obbera.UI.Climate.ClimateDialog climateDlg = new Obbera.UI.Climate.ClimateDialog();
			if (climateDlg.ShowDialog() != DialogResult.OK) return;

			float minTemp = climateDlg.SelectedMinTemp();
			float hgt = climateDlg.SelectedHeizgradtage();
			SydaTia.FieldList fieldsData = m_formEditControl.FieldsData;
			// NaN means the dialog gave no value, and that field keeps its current content.
			if (!float.IsNaN(minTemp))
				fieldsData.SetField("LowestTwoDayMeanTemperature", minTemp.ToString("F0"));
			if (!float.IsNaN(hgt))
			{
				fieldsData.SetField("DegreeDayNumber", hgt.ToString("F0"));
				fieldsData.SetField("DegreeDayNumberAT", hgt.ToString("F0"));
			}
			// Assigning the list back pushes the new values into the editor.
			m_formEditControl.FieldsData = fieldsData;
		}
		

		/// <summary> the entry field is changed. Update the information field at the bottom left </summary>
		private void OnEntryFieldChanged( object sender, EntryFieldChangedEventArgs e )
		{
			string info = string.Empty;
			if (e.Required)
			{
				info = SydaTia.Localize.GetText( m_rm, "Label.MandatoryField.Text");
			}
			// A NaN bound means the field has no such limit; each line present is separated by a
			// line break, e.g. "Min: 0" then "Max: 100".
			if (!float.IsNaN(e.MinValue))
			{
				if (info.Length != 0) info += Environment.NewLine;
				info += SydaTia.Localize.GetText( m_rm, "Label.Min.Text") + ": " + e.MinValue.ToString();
			}
			if (!float.IsNaN(e.MaxValue))
			{
				if (info.Length != 0) info += Environment.NewLine;
				info += SydaTia.Localize.GetText( m_rm, "Label.Max.Text") + ": " + e.MaxValue.ToString();
			}
			// The generic prompt appears only when the field is neither mandatory nor limited.
			if (info.Length == 0)
			{
				info = SydaTia.Localize.GetText( m_rm, "Label.EnterValue.Text");
			}
			m_infoBox.Text = info;
		}


		#region Hydraulic System 
		
		/// <summary> start the hydraulic system program </summary> 
		private void OnHydraulicSystem(object sender, System.EventArgs e)
		{
			// Only one tool instance runs at a time; a finished instance is replaced by a new one.
			if (m_process != null)
			{
				if (!m_process.HasExited)		// process already started
					return;
				m_process = null;
			}

			string filename = m_database.Directory + System.IO.Path.DirectorySeparatorChar + "T" + m_strFormularID.PadLeft( 8, '0') + ".xml";
			string filename2 = m_database.Directory + System.IO.Path.DirectorySeparatorChar + "T" + m_strFormularID.PadLeft( 8, '0') + ".bmp";
			System.IO.FileInfo f = new System.IO.FileInfo(this.GetType().Assembly.Location);
			System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(f.DirectoryName);
			m_process = new System.Diagnostics.Process();
			// The tool is expected in the folder of this assembly.
			m_process.StartInfo.FileName = dir + "\\ToolHydraSystem.exe";
			string parameters = "-dir \"" + dir + "\" -out \"" + filename + "\" -pict \"" + filename2 + "\"";
			if (System.IO.File.Exists(filename))
			{		// load template file, if exists
				// An existing XML output is passed back as input, so the tool continues from the
				// last saved state.
				parameters = "-in \"" + filename + "\" " + parameters;
			}
			m_process.StartInfo.Arguments = parameters;
			m_process.Start();
		}


		#endregion

		#region File Watcher

		/// <summary> This function is called when the hydra file is changed </summary>
		/// <remarks> we have to invalidate the report only </remarks>
		private void OnHydraFileChanged( object sender, System.EventArgs e )
		{
			// Raised on a watcher thread; the lock keeps this refresh from overlapping the bitmap
			// read in OnChartNeeded.
			lock (this)
			{
				System.Threading.Thread.Sleep(500);		// wait until file will be closed
				try
				{
					// Events are paused while the editor reloads the bitmap.
					m_watcher.EnableRaisingEvents = false;
					m_formEditControl.InvalidateBitmap();
					m_formEditControl.Invalidate();
					m_watcher.EnableRaisingEvents = true;
				}
				catch
				{
				}
			}
		}

		#endregion

		#region onChartNeeded

		/// <summary> delegate function is called if the formular editor wants to get a chart </summary>
		private void OnChartNeeded(object sender, TChartEventArgs e)
		{
			// The parameter is compared case-insensitively.
			if (e.Parameter.ToUpper() == "LOGO")
			{		// complete report wants to get a logo
				Logo logo = new Logo(m_database);
				e.Chart = logo.UserLogo;
				return;
			}

			// return hydra graphics
			lock (this)
			{
				string filename = m_database.Directory + System.IO.Path.DirectorySeparatorChar + "T" + m_strFormularID.PadLeft( 8, '0') + ".bmp";
				if (System.IO.File.Exists(filename))
				{		// load graphics, if exists
					try
					{
						Bitmap bitmap = new Bitmap(filename);
						int width = bitmap.Width;
						int height = bitmap.Height;
						// Copying the pixels and disposing the loaded bitmap releases the file,
						// which GDI+ keeps open for a bitmap loaded from it, so the tool can write
						// it again.
						Bitmap bitmap2 = new Bitmap( width, height );
						for( int x = 0; x < width; x++ )
						{
							for( int y = 0; y < height; y++ )
							{
								bitmap2.SetPixel( x, y, bitmap.GetPixel(x,y));
							}
						}
						bitmap.Dispose();
						bitmap = null;
						e.Chart = bitmap2;
					}
					catch
					{
					}
				}
			}
		}
		#endregion
	}
}
