/*
 * Provides a two-stage designer for print templates. Activate fills the host panel with a chooser
 * for report, data-entry-form and data-sheet templates. Opening, creating or copying a template
 * calls ActivateDesign, which swaps the chooser for property tabs on the left and an
 * editor/preview tab pair on the right. Edits from the tabs or the design surface go straight into
 * the current field of the loaded TReport; the Save button's Enabled flag records that unsaved
 * changes exist, and each ValueChanged from the field collection pushes a cloned undo snapshot.
 * Deactivate offers to save, removes the designer and chooser controls and detaches the resize
 * handlers; in PrintReport mode the module is bound to one measure type set through
 * SetActualMeasureType.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;
using System.Resources;
using DalmeRex;
using SydaTia;
using BrateVan;
using Obbera.UI;
using Obbera.UI.Errors;
using Obbera.UI.Vista;
using Obbera.UI.Controls;
using ElnoRex;
using DB = DalmeRex;

namespace Obbera.Modul.ReportDesign
{
	/**
	 * Modul ReportDesign
	 * 
	 * Aufgabe:
	 * Designer zum Erstellen der Druckschablone
	 */
	public abstract class ReportDesign: Interface
	{

		/// <summary>
		/// Starts with no measure type (-1) and the designer inactive. The resource manager reads
		/// texts and images from the assembly of the runtime type, so a derived class in another
		/// assembly needs resources under the same base name there.
		/// </summary>
		public ReportDesign()
		{
			m_rm = new ResourceManager("Obbera.Modul.ReportDesign.ModulReportDesign", this.GetType().Assembly);
			m_bDesignerActive = false;
			m_hasComplianceTest = false;
			m_iMeasureType = -1;
			// Activate compares this name with "DataSheetDesigner" to decide whether to skip the
			// chooser and open a data sheet at once; the ModulName setter lets a derived class
			// change it.
			m_strModulName = "ReportDesign";
		}

		/// <summary>
		/// The module is offered only to users holding the Settings right. The compliance flag and
		/// program type are cached here because GetCategory, IsEnabled and Activate read
		/// m_programType later, so this call has to come first.
		/// </summary>
		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			if ((userRights & UserRights.Settings) == (UserRights)0)
			{
				return false;
			}
			m_hasComplianceTest = config.HasComplianceTest;
			this.m_programType = programType;
			return true;
		}

		public override string GetCategory()
		{
			// In PrintReport mode the module is filed under the measure-types category; in every
			// other mode it appears under the report category.
			if (this.m_programType == ProgramType.PrintReport)
			{
				return Localize.GetText(m_rm, "CategoryMeasureTypes");
			}
			else
			{
				return Localize.GetText(m_rm, "CategoryReport");
			}
		}

		public override string GetName()
		{
			return (m_rm.GetString("NameReportDesign"));
		}

		public override Bitmap GetBitmap()
		{
			return ((Bitmap)m_rm.GetObject("ReportDesignBitmap"));
		}

		/// <summary>
		/// The enabled state is recomputed from the new value, and the state-change event is raised
		/// only when it flips and only in PrintReport mode. Moving from -1 to 5 raises
		/// OnModulStateChanged(true); moving from 5 to 7 raises nothing; outside PrintReport mode
		/// nothing is raised at all.
		/// </summary>
		public override void SetActualMeasureType(int iMeasureType)
		{
			// Read before the field is overwritten, because IsEnabled depends on m_iMeasureType
			// and must report the old state here.
			bool isEnabledOld = this.IsEnabled();
			bool isEnabledNew = iMeasureType >= 0;

			this.m_iMeasureType = iMeasureType;
			if ((isEnabledOld != isEnabledNew) && (this.m_programType == ProgramType.PrintReport))
			{
				this.OnModulStateChanged(isEnabledNew);
			}
		}

		/// <summary>
		/// Outside PrintReport mode this returns true; inside it, only once a measure type of zero
		/// or more has been set, so the default -1 keeps the module disabled.
		/// </summary>
		public override bool IsEnabled()
		{
			if (this.m_programType != ProgramType.PrintReport)
			{
				return true;
			}
			return m_iMeasureType >= 0;
		}

		public string ModulName
		{
			set
			{
				m_strModulName = value;
			}
		}

		/// <summary>
		/// Builds the template chooser on the given panel. The database and panel are stored
		/// because ActivateDesign, the chooser handlers and Deactivate all reuse them. Returns 0 on
		/// every path, including when the chooser is skipped or template generation fails.
		/// </summary>
		public override int Activate(Panel panel, DB.Database dataBase)
		{
			this.m_database = dataBase;
			this.m_parentPanel = panel;
			Config config = new Config(m_database);

			string measType = string.Empty;
			string strHeader = Localize.GetText(m_rm, "ReportDesign");
			FieldList list;
			// The display name of the current measure type is found by comparing each field name
			// with the type number as text, so type 7 matches the entry named "7". If nothing
			// matches, measType stays empty and the header ends in empty parentheses.
			if (this.m_programType == ProgramType.PrintReport)
			{
				list = MeasureTypes.TranslateNames(this.m_database, this.m_programType);
				for (int i = 0; i < list.Count; i++)
				{
					if (list.GetFieldName(i) == this.m_iMeasureType.ToString())
					{
						measType = list.GetField(i);
						break;
					}
				}
				strHeader += " (" + measType + ")";
			}
			// The chooser and, later, the designer use this same panel object, so
			// m_modulPanelSelect and m_modulPanel end up referring to one panel.
			m_modulPanelSelect = m_parentPanel;
			this.OnModulHeader(strHeader);
			m_modulPanelSelect.Resize += new EventHandler(this.OnResizeSelect);

			TReport report = new TReport(dataBase);
			m_reportType = ReportType.Report;
			// Data-entry forms are offered only for Obbera350, or for ObberaPalm when the
			// configuration enables data entry.
			bool allowEntry = (this.m_programType == ProgramType.Obbera350) || (this.m_programType == ProgramType.ObberaPalm && config.HasDataEntry);

			// hier Dummy für AddReportName um NextName zu ziehen (sonst gibt es Fehler bei Service bei der Vorschau [Modell 4] (10000 Berichtvorlage.rtf gibts nicht)
			report.AvailableTemplates();

			// Liste mit neuem Design
			this.m_listReport = MeasureTypes.ChangeToString(report.AvailableTemplates(), m_database, this.m_programType);
			// m_listReport pairs template identifications (field names) with descriptions (field
			// values); the entry-form and data-sheet lists are kept as the TReport returns them.
			this.m_listEntryReport = report.AvailableEntryTemplates();
			this.m_listDataSheet = report.AvailableDataSheets();

			// Radio DrcukBerichte
			m_radioPrintReport = new TRadioButton();
			// Every chooser control is created hidden; only the final branch of this method shows
			// them, so the PrintReport and data-sheet paths never flash the chooser.
			m_radioPrintReport.Hide();
			m_radioPrintReport.Text = Localize.GetText(m_rm, "Radio.PrintReport.Text");
			m_radioPrintReport.Left = 10;
			m_radioPrintReport.Top = 10;
			m_radioPrintReport.Width = 400;
			m_radioPrintReport.CheckedChanged += new EventHandler(this.OnRadioPrintReport);
			m_modulPanelSelect.Controls.Add(m_radioPrintReport);

			// Top tracks the next free vertical position, so a radio button left out by
			// configuration leaves no gap; the list box is placed 10 px below whichever radio was
			// added last.
			int Top = m_radioPrintReport.Bottom + 2;

			m_radioEntryReport = new TRadioButton();
			m_radioEntryReport.Hide();
			m_radioEntryReport.Text = Localize.GetText(m_rm, "Radio.EntryReport.Text");
			m_radioEntryReport.Left = 10;
			m_radioEntryReport.Top = Top;
			m_radioEntryReport.Width = 400;
			m_radioEntryReport.CheckedChanged += new EventHandler(this.OnRadioEntryReport);
			if (allowEntry)
			{
				m_modulPanelSelect.Controls.Add(m_radioEntryReport);
				Top = m_radioEntryReport.Bottom + 2;
			}

			m_radioDataSheet = new TRadioButton();
			m_radioDataSheet.Hide();
			m_radioDataSheet.Text = Localize.GetText(m_rm, "Radio.DataSheet.Text");
			m_radioDataSheet.Left = 10;
			m_radioDataSheet.Top = Top;
			m_radioDataSheet.Width = 400;
			m_radioDataSheet.CheckedChanged += new EventHandler(this.OnRadioDataSheet);
			// The data-sheet radio is created in every case so that its Checked property can be
			// tested, but it is added to the panel only when the configuration has data sheets.
			if (config.IsDataSheet)
			{
				m_modulPanelSelect.Controls.Add(m_radioDataSheet);
				Top = m_radioDataSheet.Bottom + 2;
			}

			m_listBoxSelect = new TListBox();
			m_listBoxSelect.Hide();
			m_listBoxSelect.Left = 10;
			m_listBoxSelect.Top = Top + 10;

			// Double-clicking a list entry and pressing OK both run OnSelectReportClicked, which
			// opens the selected template.
			m_listBoxSelect.DoubleClick += new EventHandler(this.OnSelectReportClicked);
			m_modulPanelSelect.Controls.Add(m_listBoxSelect);
			
			m_buttonSelect = new TButtonX(m_rm, "OK");
			m_buttonSelect.Hide();
			m_buttonSelect.Click += new EventHandler(this.OnSelectReportClicked);
			m_modulPanelSelect.Controls.Add(m_buttonSelect);

			m_buttonCopy = new TButtonX(m_rm, "Copy");
			m_buttonCopy.Hide();
			// New and Copy share OnNewReportClicked, which tells them apart by comparing the
			// sender with m_buttonCopy.
			m_buttonCopy.Click += new EventHandler(this.OnNewReportClicked);
			m_modulPanelSelect.Controls.Add(m_buttonCopy);

			m_buttonNew = new TButtonX(m_rm, "New");
			m_buttonNew.Hide();
			m_buttonNew.Click += new EventHandler(this.OnNewReportClicked);
			m_modulPanelSelect.Controls.Add(m_buttonNew);

			m_buttonDelete = new TButtonX(m_rm, "DeleteReport");
			m_buttonDelete.Hide();
			m_buttonDelete.Click += new EventHandler(this.OnDeleteReportClicked);
			m_modulPanelSelect.Controls.Add(m_buttonDelete);

			m_buttonRename = new TButtonX(m_rm, "RenameReport");
			m_buttonRename.Hide();
			m_buttonRename.Click += new EventHandler(this.OnRenameReportClicked);
			m_modulPanelSelect.Controls.Add(m_buttonRename);

			// Positions the list box and the button row from the panel size now that every chooser
			// control exists.
			ResizeSelectHandler();
			// Checking this radio fires OnRadioPrintReport, which fills the list box with report
			// descriptions and selects the first; the PrintReport branch below searches that
			// filled list.
			m_radioPrintReport.Checked = true;
			
			if (this.m_strModulName == "DataSheetDesigner")
			{
				// Checking the data-sheet radio runs OnRadioDataSheet, which loads the sheet names
				// and selects the first, so the following call opens that sheet directly. With no
				// sheets nothing is selected, OnSelectReportClicked returns, and the chooser stays
				// hidden.
				m_radioDataSheet.Checked = true;
				this.OnSelectReportClicked(this, EventArgs.Empty);
			}
			else if (this.m_programType == ProgramType.PrintReport)
			{
				// PrintReport mode skips the chooser. The loop looks for the measure type's
				// description in the list box and opens it; when missing, it generates a template
				// named "MeasureData.<type>" with that description, adds it to both the list box
				// and m_listReport, and loops so the next pass finds and opens it. If generation
				// fails, the method returns with the chooser still hidden.
				while (true)
				{
					for (int i=0; i<m_listBoxSelect.Items.Count; i++)
					{
						string text = (string)(m_listBoxSelect.Items[i]);
						if (text == measType)
						{
							m_listBoxSelect.SelectedIndex = i;
							this.OnSelectReportClicked(this, EventArgs.Empty);
							return 0;
						}
					}
					TReport reportNew = new TReport(m_database);
					string name = "MeasureData." + m_iMeasureType.ToString();
					if (reportNew.GenerateNewTemplate(name, measType, this.m_programType))
					{
						m_listBoxSelect.Items.Add(measType);
						m_listReport.AddField(name, measType);
					}
					else
					{
						return 0;
					}
				}
			}
			else
			{
				// Normal mode: the user picks the template, so all chooser controls are revealed.
				m_radioPrintReport.Show();
				m_radioEntryReport.Show();
				m_radioDataSheet.Show();
				m_listBoxSelect.Show();
				m_buttonNew.Show();
				m_buttonDelete.Show();
				m_buttonRename.Show();
				m_buttonSelect.Show();
				m_buttonCopy.Show();
			}

			return 0;
		}

		/// <summary>
		/// Replaces the chooser with the full designer for one template. strTemplate is the
		/// identification passed to ReadTemplate and kept for restores; strDescription appears in
		/// the header and is passed to SaveTemplate. Callers clear the chooser controls first, and
		/// m_reportType must already match the template because it decides which field kinds, font
		/// options and buttons are built. Returns 0.
		/// </summary>
		private int ActivateDesign(string strTemplate, string strDescription)
		{
			CultureInfo format = Localize.Format;

			m_bDesignerActive = true;
			m_strTemplate = strTemplate;
			m_strDescription = strDescription;
			// Layout stays suspended while the controls are created and is resumed only after
			// OnResize has placed them.
			m_parentPanel.SuspendLayout();
			m_modulPanel = m_parentPanel;
			this.OnModulHeader(Localize.GetText(m_rm, "ReportDesign") + " (" + strDescription + ")");
			m_modulPanel.Resize += new EventHandler(this.OnResize);
			m_modulPanel.Refresh();

			m_report = new TReport(m_database);
			m_report.ReadTemplate(strTemplate, m_reportType, m_programType);
			// The undo history has to exist before the first OnReportTemplateChanged call further
			// down, which adds to it.
			m_listReportTemplates = new List<TReportFields>();

			// The property tab control starts hidden and, like the editor tab control, is shown
			// only after the first layout pass.
			m_tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio;
			m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixed;
			m_modulPanel.Controls.Add(m_tabControl);
			m_tabControl.Hide();

			m_tabEditor = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			m_tabEditor.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio;
			m_tabEditor.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixed;
			m_modulPanel.Controls.Add(m_tabEditor);
			m_tabEditor.Hide();

			m_tabPageField = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Field.Text", String.Empty);
			m_tabPageFont = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Font.Text", String.Empty);
			m_tabPageBorder = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Border.Text", String.Empty);
			m_tabPagePage = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Page.Text", String.Empty);
			
			m_tabPageField.AutoScroll = true;
			m_tabPageFont.AutoScroll = true;
			m_tabPageBorder.AutoScroll = true;
			m_tabPagePage.AutoScroll = true;

			Infragistics.Win.UltraWinTabControl.UltraTabPageControl pageEdit = UTTabPage.AddPage(m_rm, m_tabEditor, "Button.Editor.Text", String.Empty);
			// The tab keys "Editor" and "Preview" are what OnSelectedTabChanged tests; the editor
			// tab is added first, so it is Tabs[0] and the preview Tabs[1] in OnResize and
			// DisplayPageNumber.
			pageEdit.Tab.Key = "Editor";
			Infragistics.Win.UltraWinTabControl.UltraTabPageControl pagePreview = UTTabPage.AddPage(m_rm, m_tabEditor, "Button.Preview.Text", String.Empty);
			pagePreview.Tab.Key = "Preview";

			m_designControl = new TDesignControl(m_database);
			pageEdit.Controls.Add(m_designControl);
			m_designControl.Report = this.m_report;

			// Records the freshly loaded state as the first undo snapshot, then subscribes so that
			// every later ValueChanged adds another one.
			this.OnReportTemplateChanged(this, EventArgs.Empty);
			m_report.ReportFields.ValueChanged += new EventHandler(this.OnReportTemplateChanged);

			m_designControl.FieldAdded += new TDesignControl.TFieldAddedEventHandler(this.OnFieldAdded);
			m_designControl.FieldDeleted += new TDesignControl.TFieldDeletedEventHandler(this.OnFieldDeleted);
			m_designControl.FieldMoved += new EventHandler(this.OnFieldMoved);
			m_designControl.ActualFieldChanged += new TDesignControl.TActualFieldChangedEventHandler(this.OnActualFieldChanged);

			m_previewControl = new PrintPreviewControl();
			pagePreview.Controls.Add(m_previewControl);

			// Save starts disabled; its Enabled flag is the dirty marker that the edit handlers
			// set, OnSaveReport clears after a successful save and Deactivate checks before
			// closing.
			m_buttonSave = new TButtonX(m_rm, "Save");
			m_buttonSave.Enabled = false;
			m_buttonSave.Click += new EventHandler(this.OnSaveReport);
			m_modulPanel.Controls.Add(m_buttonSave);
						
			m_buttonBackup = new TButtonX(m_rm, "BackupAs");
			m_buttonBackup.Click += new EventHandler(this.OnBackupAs);
			m_modulPanel.Controls.Add(m_buttonBackup);

			m_buttonRestore = new TButtonX(m_rm, "RestoreFrom");
			m_buttonRestore.Click += new EventHandler(this.OnRestoreFrom);
			m_modulPanel.Controls.Add(m_buttonRestore);

			m_buttonPrint = new TButtonX(m_rm, "Print");
			m_buttonPrint.Click += new EventHandler(this.OnPrintClicked);
			m_modulPanel.Controls.Add(m_buttonPrint);
			
			m_buttonUndo = new TButtonX(m_rm, "Undo");
			m_buttonUndo.Click += new EventHandler(this.OnUndoClicked);
			// Undo starts disabled and is enabled by OnReportTemplateChanged once the history
			// holds more than one snapshot.
			m_buttonUndo.Enabled = false;
			m_modulPanel.Controls.Add(m_buttonUndo);
			
			m_buttonPrevPage = new TButtonX(m_rm, "PrevPage");
			m_buttonPrevPage.Click += new EventHandler(this.OnPrevPageClicked);
			m_modulPanel.Controls.Add(m_buttonPrevPage);

			m_buttonNextPage = new TButtonX(m_rm, "NextPage");
			m_buttonNextPage.Click += new EventHandler(this.OnNextPageClicked);
			m_modulPanel.Controls.Add(m_buttonNextPage);

			// Without an installed printer the preview tab is hidden and printing is disabled.
			if (PrinterSettings.InstalledPrinters.Count == 0)
			{
				pagePreview.Tab.Visible = false;
				m_buttonPrint.Enabled = false;
			}

			// Backup and restore are offered only for print reports; entry forms and data sheets
			// fall through to the disabled case.
			switch (m_reportType)
			{
				case ReportType.Report:
					m_buttonBackup.Enabled = true;
					m_buttonRestore.Enabled = true;
					break;

				case ReportType.DataEntryForm:
				case ReportType.DataSheet:
				default:
					m_buttonBackup.Enabled = false;
					m_buttonRestore.Enabled = false;
					break;
			}

			m_entryPage = new TEntryMask();
			m_entryPage.Location = new Point(10, 10);
			FieldList formPage = new FieldList();

			// The Page tab shows the page count, page size, grid size and zoom of the whole
			// template; OnPageEntryChanged writes them back.
			m_entryPage.AddLineNumericUpDown(m_rm.GetString("Label.Pages.Text"), "Pages", 100, 1, 100);
			formPage.AddField("Pages", m_report.Pages.ToString());

			// Page sizes are stored in tenths of a millimetre. Metric regions show value/10 in mm
			// with one decimal (2100 becomes "210.0"); other regions show value/254 in inches with
			// two decimals (2159 becomes "8.50"). OnPageEntryChanged applies the reverse factors.
			RegionInfo format2 = new RegionInfo(format.LCID);
			if (format2.IsMetric)
			{
				m_entryPage.AddLineText(m_rm.GetString("Label.WidthMM.Text"), "Width", 100, 40, TEntryMaskFilter.Double, true);
				m_entryPage.AddLineText(m_rm.GetString("Label.HeightMM.Text"), "Height", 100, 40, TEntryMaskFilter.Double, true);
				m_entryPage.AddLineText(m_rm.GetString("Label.GridSizeMM.Text"), "GridSize", 100, 40, TEntryMaskFilter.Double, true);
				double Width = m_report.PageWidth / 10.0;
				formPage.AddField("Width", Width.ToString("f1", format));
				double Height = m_report.PageHeight / 10.0;
				formPage.AddField("Height", Height.ToString("f1", format));
				double GridSize = m_report.PageGrid / 10.0;
				formPage.AddField("GridSize", GridSize.ToString("f1", format));
			}
			else
			{
				m_entryPage.AddLineText(m_rm.GetString("Label.WidthInch.Text"), "Width", 100, 40, TEntryMaskFilter.DoubleInt, true);
				m_entryPage.AddLineText(m_rm.GetString("Label.HeightInch.Text"), "Height", 100, 40, TEntryMaskFilter.DoubleInt, true);
				m_entryPage.AddLineText(m_rm.GetString("Label.GridSizeInch.Text"), "GridSize", 100, 40, TEntryMaskFilter.DoubleInt, true);
				double Width = m_report.PageWidth / 254.0;
				formPage.AddField("Width", Width.ToString("f2", format));
				double Height = m_report.PageHeight / 254.0;
				formPage.AddField("Height", Height.ToString("f2", format));
				double GridSize = m_report.PageGrid / 254.0;
				formPage.AddField("GridSize", GridSize.ToString("f2", format));
			}
			m_entryPage.AddLineNumericUpDown(m_rm.GetString("Label.Zoom.Text"), "Zoom", 100, 1, 1000);
			formPage.AddField("Zoom", m_report.Zoom.ToString());
			
			// Fill puts the current values in before the TextChanged handler is attached further
			// down, so filling cannot reach OnPageEntryChanged.
			m_entryPage.Fill(formPage);
			m_tabPagePage.Controls.Add(m_entryPage);

			m_buttonDefaultFont = new TButtonX(m_rm, "DefaultFont");
			// The default-font button and its label sit below the page entry mask, whose height is
			// known only after Fill.
			m_buttonDefaultFont.Location = new Point(10, m_entryPage.Height + 20);
			m_buttonDefaultFont.Click += new EventHandler(this.OnDefaultFontClicked);
			m_tabPagePage.Controls.Add(m_buttonDefaultFont);

			m_labelDefaultFont = new TLabel("", 10, m_entryPage.Height + 58);
			m_labelDefaultFont.Text = m_rm.GetString("CurrentFont") + ": "
				+ m_report.FontName + " " + m_report.FontSize.ToString();
			m_labelDefaultFont.AutoSize = false;
			m_labelDefaultFont.Height = 50;
			m_tabPagePage.Controls.Add(m_labelDefaultFont);

			m_entryPage.TextChanged += new EventHandler(this.OnPageEntryChanged);

			// The field-kind radios are stacked from y=10 and m_iTopPanel advances past each added
			// one, ending just below the last; OnResize places the detail panels there. Text,
			// Graphics and Logo are added for every report type, Field, Chart and Table only for
			// print reports, and Entry, CheckBox and Button only for entry forms and data sheets.
			m_iTopPanel = 10;
			m_radioText = new TRadioButton();
			m_radioText.Text = m_rm.GetString("Radio.Text.Text");
			m_radioText.Left = 10;
			m_radioText.Top = m_iTopPanel;
			m_radioText.AutoSize = true;
			m_tabPageField.Controls.Add(m_radioText);
			m_iTopPanel = m_radioText.Bottom + 4;

			m_radioField = new TRadioButton();
			m_radioField.Text = m_rm.GetString("Radio.Field.Text");
			m_radioField.Width = 150;
			m_radioField.Left = m_radioText.Left;
			m_radioField.Top = m_iTopPanel;
			if (m_reportType == ReportType.Report)
			{
				m_tabPageField.Controls.Add(m_radioField);
				m_iTopPanel = m_radioField.Bottom + 4;
			}

			m_radioGraphics = new TRadioButton();
			m_radioGraphics.Text = m_rm.GetString("Radio.Graphics.Text");
			m_radioGraphics.Left = m_radioText.Left;
			m_radioGraphics.Top = m_iTopPanel;
			m_radioGraphics.Width = 150;
			m_tabPageField.Controls.Add(m_radioGraphics);
			m_iTopPanel = m_radioGraphics.Bottom + 4;

			m_radioLogo = new TRadioButton();
			m_radioLogo.Text = m_rm.GetString("Radio.Logo.Text");
			m_radioLogo.Left = m_radioText.Left;
			m_radioLogo.Top = m_iTopPanel;
			m_radioLogo.AutoSize = true;
			m_tabPageField.Controls.Add(m_radioLogo);
			m_iTopPanel = m_radioLogo.Bottom + 4;

			m_radioChart = new TRadioButton();
			m_radioChart.Text = m_rm.GetString("Radio.Chart.Text");
			m_radioChart.Left = m_radioText.Left;
			m_radioChart.Top = m_iTopPanel;
			m_radioChart.AutoSize = true;
			if (m_reportType == ReportType.Report)
			{
				m_tabPageField.Controls.Add(m_radioChart);
				m_iTopPanel = m_radioChart.Bottom + 4;
			}

			m_radioTable = new TRadioButton();
			m_radioTable.Text = Localize.GetText(m_rm, "Radio.Table.Text");
			m_radioTable.Left = m_radioText.Left;
			m_radioTable.Top = m_iTopPanel;
			m_radioTable.AutoSize = true;
			if (m_reportType == ReportType.Report)
			{
				m_tabPageField.Controls.Add(m_radioTable);
				m_iTopPanel = m_radioTable.Bottom + 4;
			}

			m_radioEntry = new TRadioButton();
			m_radioEntry.Text = Localize.GetText(m_rm, "Radio.Entry.Text");
			m_radioEntry.Left = m_radioText.Left;
			m_radioEntry.Top = m_iTopPanel;
			m_radioEntry.AutoSize = true;
			if (m_reportType == ReportType.DataEntryForm || m_reportType == ReportType.DataSheet)
			{
				m_tabPageField.Controls.Add(m_radioEntry);
				m_iTopPanel = m_radioEntry.Bottom + 4;
			}

			m_radioCheckBox = new TRadioButton();
			m_radioCheckBox.Text = Localize.GetText(m_rm, "Radio.CheckBox.Text");
			m_radioCheckBox.Left = m_radioText.Left;
			m_radioCheckBox.Top = m_iTopPanel;
			m_radioCheckBox.AutoSize = true;
			if (m_reportType == ReportType.DataEntryForm || m_reportType == ReportType.DataSheet)
			{
				m_tabPageField.Controls.Add(m_radioCheckBox);
				m_iTopPanel = m_radioCheckBox.Bottom + 4;
			}

			m_radioButton = new TRadioButton();
			m_radioButton.Text = Localize.GetText(m_rm, "Radio.Button.Text");
			m_radioButton.Left = m_radioCheckBox.Left;
			m_radioButton.Top = m_iTopPanel;
			m_radioButton.AutoSize = true;
			if (m_reportType == ReportType.DataEntryForm || m_reportType == ReportType.DataSheet)
			{
				m_tabPageField.Controls.Add(m_radioButton);
				m_iTopPanel = m_radioButton.Bottom + 4;
			}

			// m_iHeightPanel collects the tallest content among the detail panels, because
			// OnResize gives all panels the same bounds and each must fit.
			m_iHeightPanel = 0;
			
			// One transparent panel per field kind, all hidden; FillTabPageField shows only the
			// one matching the current field.
			m_panelText = new Panel();
			m_panelText.Hide();
			m_panelText.BackColor = Color.Transparent;
			m_tabPageField.Controls.Add(m_panelText);

			m_panelField = new Panel();
			m_panelField.Hide();
			m_panelField.BackColor = Color.Transparent;
			m_tabPageField.Controls.Add(m_panelField);

			m_panelGraphics = new Panel();
			m_panelGraphics.Hide();
			m_panelGraphics.BackColor = Color.Transparent;
			m_tabPageField.Controls.Add(m_panelGraphics);

			m_panelLogo = new Panel();
			m_panelLogo.Hide();
			m_panelLogo.BackColor = Color.Transparent;
			m_tabPageField.Controls.Add(m_panelLogo);

			m_panelChart = new Panel();
			m_panelChart.Hide();
			m_panelChart.BackColor = Color.Transparent;
			m_tabPageField.Controls.Add(m_panelChart);

			m_panelTable = new Panel();
			m_panelTable.Hide();
			m_panelTable.BackColor = Color.Transparent;
			m_tabPageField.Controls.Add(m_panelTable);

			m_panelEntry = new Panel();
			m_panelEntry.Hide();
			m_panelEntry.BackColor = Color.Transparent;
			m_tabPageField.Controls.Add(m_panelEntry);

			m_panelCheckBox = new Panel();
			m_panelCheckBox.Hide();
			m_panelCheckBox.BackColor = Color.Transparent;
			m_tabPageField.Controls.Add(m_panelCheckBox);

			m_panelButton = new Panel();
			m_panelButton.Hide();
			m_panelButton.BackColor = Color.Transparent;
			m_tabPageField.Controls.Add(m_panelButton);

			m_infoField = new TInfoBox();
			m_tabPageField.Controls.Add(m_infoField);

			// Panel Text
			TLabel labelText = new TLabel(Localize.GetText(m_rm, "Label.StaticText.Text"), 10, 10);
			m_panelText.Controls.Add(labelText);
			
			m_textStatic = new TTextBox();
			m_textStatic.Left = 10;
			m_textStatic.Top = labelText.Bottom + 4;
			m_textStatic.Width = 200;
			m_panelText.Controls.Add(m_textStatic);

			m_iHeightPanel = m_textStatic.Bottom;

			// Panel Data Field
			TLabel labelField = new TLabel(Localize.GetText(m_rm, "Label.DataField.Text"), 10, 10);
			m_panelField.Controls.Add(labelField);

			// Read-only text box showing the localized name of the chosen data field; the value
			// changes only through the Data button's dialog.
			m_comboData = new TTextBox();
			m_comboData.Left = 10;
			m_comboData.Top = labelField.Bottom + 4;
			m_comboData.Width = 175;
			m_comboData.ReadOnly = true;
			m_panelField.Controls.Add(m_comboData);

			m_buttonData = new TButtonX(m_rm, "Data");
			m_buttonData.Left = m_comboData.Right;
			m_buttonData.Top = m_comboData.Top - 1;
			m_buttonData.Width = 25;
			m_panelField.Controls.Add(m_buttonData);

			// Panel Graphics
			TLabel labelGraphics = new TLabel(Localize.GetText(m_rm, "Label.Graphics.Text"), 10, 10);
			m_panelGraphics.Controls.Add(labelGraphics);

			m_buttonGraphics = new TButtonX(m_rm, "File");
			m_buttonGraphics.Left = 10;
			m_buttonGraphics.Top = labelGraphics.Bottom + 4;
			m_buttonGraphics.Click += new EventHandler(this.OnGraphicsFileClicked);
			m_panelGraphics.Controls.Add(m_buttonGraphics);

			// Panel Chart
			TLabel labelChart = new TLabel(Localize.GetText(m_rm, "Label.ChartID.Text"), 10, 10);
			m_panelChart.Controls.Add(labelChart);
			
			m_textChart = new TTextBox();
			m_textChart.Left = 10;
			m_textChart.Top = labelChart.Bottom + 4;
			m_textChart.Width = 200;
			m_panelChart.Controls.Add(m_textChart);

			// Panel Table
			TLabel labelTableArea = new TLabel(Localize.GetText(m_rm, "Label.TableArea.Text"), 10, 10);
			m_panelTable.Controls.Add(labelTableArea);
			m_comboTableArea = new ComboBox();
			m_comboTableArea.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboTableArea.FlatStyle = FlatStyle.System;
			m_comboTableArea.Left = 10;
			// The table combos follow the width of the property tab control; OnResize refreshes
			// these widths whenever the panel is resized.
			m_comboTableArea.Width = m_tabControl.Width - 24;
			m_comboTableArea.Top = labelTableArea.Bottom + 4;
			m_comboTableArea.Items.Add(Localize.GetText(m_rm, "Label.TableArea0.Text"));
			m_comboTableArea.Items.Add(Localize.GetText(m_rm, "Label.TableArea1.Text"));
			m_comboTableArea.SelectedIndexChanged += new EventHandler(this.OnComboTableAreaChanged);
			m_panelTable.Controls.Add(m_comboTableArea);
			TLabel labelTableRange = new TLabel(Localize.GetText(m_rm, "Label.TableRange.Text"), 10,
				m_comboTableArea.Bottom + 8);
			m_panelTable.Controls.Add(labelTableRange);
			m_comboTableRange = new ComboBox();
			m_comboTableRange.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboTableRange.FlatStyle = FlatStyle.System;
			m_comboTableRange.Left = 10;
			m_comboTableRange.Width = 200;
			m_comboTableRange.Top = labelTableRange.Bottom + 4;
			m_comboTableRange.Items.Add(Localize.GetText(m_rm, "Label.TableRange0.Text"));
			// Only PrintReport mode offers table ranges beyond the first; elsewhere the combo
			// holds one item and is disabled, and OnComboTableTypeChanged keeps it disabled by
			// testing that item count.
			if (this.m_programType == ProgramType.PrintReport)
			{
				m_comboTableRange.Items.Add(Localize.GetText(m_rm, "Label.TableRange1.Text"));
				m_comboTableRange.Items.Add(Localize.GetText(m_rm, "Label.TableRange2.Text"));
				m_comboTableRange.Items.Add(Localize.GetText(m_rm, "Label.TableRange3.Text"));
			}
			else
			{
				m_comboTableRange.Enabled = false;
			}
			m_comboTableRange.SelectedIndexChanged += new EventHandler(this.OnComboTableRangeChanged);
			m_panelTable.Controls.Add(m_comboTableRange);
			TLabel labelTableType = new TLabel(Localize.GetText(m_rm, "Label.TableType.Text"), 10,
				m_comboTableRange.Bottom + 8);
			m_panelTable.Controls.Add(labelTableType);
			m_comboTableType = new ComboBox();
			m_comboTableType.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboTableType.FlatStyle = FlatStyle.System;
			m_comboTableType.Left = 10;
			m_comboTableType.Width = 200;
			m_comboTableType.Top = labelTableType.Bottom + 4;
			m_comboTableType.Items.Add(Localize.GetText(m_rm, "Label.TableType0.Text"));
			m_comboTableType.Items.Add(Localize.GetText(m_rm, "Label.TableType1.Text"));
			m_comboTableType.Items.Add(Localize.GetText(m_rm, "Label.TableType2.Text"));
			m_comboTableType.Items.Add(Localize.GetText(m_rm, "Label.TableType3.Text"));
			m_comboTableType.Items.Add(Localize.GetText(m_rm, "Label.TableType4.Text"));
			m_comboTableType.Items.Add(Localize.GetText(m_rm, "Label.TableType5.Text"));
			m_comboTableType.Items.Add(Localize.GetText(m_rm, "Label.TableType6.Text"));
			m_comboTableType.SelectedIndexChanged += new EventHandler(this.OnComboTableTypeChanged);
			m_panelTable.Controls.Add(m_comboTableType);

			// The table panel, with three labelled combos, is taller than the text panel, so its
			// bottom raises the shared panel height.
			if (m_comboTableType.Bottom > m_iHeightPanel)
			{
				m_iHeightPanel = m_comboTableType.Bottom;
			}

			// Panel Eingabefeld
			TLabel labelEntry = new TLabel(Localize.GetText(m_rm, "Label.FieldName.Text"), 10, 10);
			m_panelEntry.Controls.Add(labelEntry);
			
			m_textEntry = new TTextBox();
			m_textEntry.Left = 10;
			m_textEntry.Top = labelEntry.Bottom + 4;
			m_textEntry.Width = 200;
			m_panelEntry.Controls.Add(m_textEntry);
			
			TLabel labelEntryHint = new TLabel();
			labelEntryHint.Left = labelEntry.Left;
			labelEntryHint.Top = m_textEntry.Bottom + 8;
			labelEntryHint.Text = Localize.GetText(m_rm, "Label.Hint.Text");
			m_panelEntry.Controls.Add(labelEntryHint);

			m_textEntryHint = new TTextBox();
			m_textEntryHint.Left = 10;
			m_textEntryHint.Top = labelEntryHint.Bottom + 4;
			m_textEntryHint.Width = 200;
			m_panelEntry.Controls.Add(m_textEntryHint);
			
			TLabel labelFieldType = new TLabel(Localize.GetText(m_rm, "Label.FieldType.Text"), 10,
				m_textEntryHint.Bottom + 8);
			m_panelEntry.Controls.Add(labelFieldType);

			m_comboEntryType = new TComboBox();
			m_comboEntryType.Left = 10;
			m_comboEntryType.Top = labelFieldType.Bottom + 4;
			m_comboEntryType.Width = 200;
			m_comboEntryType.DropDownStyle = ComboBoxStyle.DropDownList;
			// The item order 0 alphanumeric, 1 numeric, 2 digits, 3 time has to match the index
			// mapping in FillTabPageField and OnComboEntryTypeChanged.
			m_comboEntryType.Items.Add(Localize.GetText(m_rm, "Entry.alphanumeric"));
			m_comboEntryType.Items.Add(Localize.GetText(m_rm, "Entry.numeric"));
			m_comboEntryType.Items.Add(Localize.GetText(m_rm, "Entry.digits"));
			m_comboEntryType.Items.Add(Localize.GetText(m_rm, "Entry.time"));
			m_comboEntryType.SelectedIndex = 0;
			m_panelEntry.Controls.Add(m_comboEntryType);

			m_checkRequired = new TCheckBox();
			m_checkRequired.Text = Localize.GetText(m_rm, "Label.Required.Text");
			m_checkRequired.Left = 10;
			m_checkRequired.AutoSize = true;
			m_panelEntry.Controls.Add(m_checkRequired);

			m_checkConditionRequired = new TCheckBox();
			m_checkConditionRequired.Text = Localize.GetText(m_rm, "Label.ConditionRequired.Text");
			m_checkConditionRequired.Left = 10;
			m_checkConditionRequired.AutoSize = true;
			m_panelEntry.Controls.Add(m_checkConditionRequired);

			m_textConditionRequired = new TTextBox();
			m_textConditionRequired.Left = 10;
			m_textConditionRequired.Width = 200;
			m_panelEntry.Controls.Add(m_textConditionRequired);

			m_labelMinValue = new TLabel();
			m_labelMinValue.Left = 10;
			m_labelMinValue.Text = Localize.GetText(m_rm, "Label.Minimum.Text");
			m_panelEntry.Controls.Add(m_labelMinValue);

			m_labelMaxValue = new TLabel();
			m_labelMaxValue.Left = 10;
			m_labelMaxValue.Text = Localize.GetText(m_rm, "Label.Maximum.Text");
			m_panelEntry.Controls.Add(m_labelMaxValue);

			// The min/max boxes start 5 px right of the wider of the two labels and end at x=210;
			// a label ending at 70 gives boxes at x=75 with width 135.
			int labelWidth = m_labelMinValue.Right;
			if (m_labelMaxValue.Right > labelWidth)
			{
				labelWidth = m_labelMaxValue.Right;
			}
			labelWidth += 5;

			m_textMinValue = new TTextBox();
			m_textMinValue.Masked = TTextBox.Mask.Double;
			m_textMinValue.Left = labelWidth;
			m_textMinValue.Width = 210 - labelWidth;
			m_panelEntry.Controls.Add(m_textMinValue);
			
			m_textMaxValue = new TTextBox();
			m_textMaxValue.Masked = TTextBox.Mask.Double;
			m_textMaxValue.Left = labelWidth;
			m_textMaxValue.Width = 210 - labelWidth;
			m_panelEntry.Controls.Add(m_textMaxValue);

			m_checkCopyEntry = new TCheckBox();
			m_checkCopyEntry.Text = Localize.GetText(m_rm, "Label.WillCopied.Text");
			m_checkCopyEntry.Left = 10;
			m_checkCopyEntry.AutoSize = true;
			m_panelEntry.Controls.Add(m_checkCopyEntry);

			// Rows are stacked top-down once every control exists, each 4 to 10 px below the one
			// above, ending with the copy check box.
			m_checkRequired.Top = m_comboEntryType.Bottom + 8;
			m_checkConditionRequired.Top = m_checkRequired.Bottom + 8;
			m_textConditionRequired.Top = m_checkConditionRequired.Bottom + 8;
			m_labelMinValue.Top = m_textConditionRequired.Bottom + 10;
			m_textMinValue.Top = m_textConditionRequired.Bottom + 8;
			m_labelMaxValue.Top = m_textMinValue.Bottom + 6;
			m_textMaxValue.Top = m_textMinValue.Bottom + 4;
			m_checkCopyEntry.Top = m_textMaxValue.Bottom + 8;


			// The entry panel's height counts only when the report type is not Report, since entry
			// fields are added only for entry forms and data sheets.
			if (m_checkCopyEntry.Bottom > m_iHeightPanel && m_reportType != ReportType.Report)
			{
				m_iHeightPanel = m_checkCopyEntry.Bottom;
			}

			// Panel Auswahlfeld
			TLabel labelCheckBox = new TLabel(Localize.GetText(m_rm, "Label.FieldName.Text"), 10, 10);
			m_panelCheckBox.Controls.Add(labelCheckBox);
			
			m_textCheckBox = new TTextBox();
			m_textCheckBox.Left = 10;
			m_textCheckBox.Top = labelCheckBox.Bottom + 4;
			m_textCheckBox.Width = 200;
			m_panelCheckBox.Controls.Add(m_textCheckBox);

			TLabel labelCheckBoxHint = new TLabel();
			labelCheckBoxHint.Left = labelCheckBox.Left;
			labelCheckBoxHint.Top = m_textCheckBox.Bottom + 8;
			labelCheckBoxHint.Text = Localize.GetText(m_rm, "Label.Hint.Text");
			m_panelCheckBox.Controls.Add(labelCheckBoxHint);

			m_textCheckBoxHint = new TTextBox();
			m_textCheckBoxHint.Left = 10;
			m_textCheckBoxHint.Top = labelCheckBoxHint.Bottom + 4;
			m_textCheckBoxHint.Width = 200;
			m_panelCheckBox.Controls.Add(m_textCheckBoxHint);

			m_labelCheckBoxGroup = new TLabel();
			m_labelCheckBoxGroup.Text = Localize.GetText(m_rm, "Label.CheckBoxGroup.Text");
			m_labelCheckBoxGroup.Left = 10;
			m_labelCheckBoxGroup.Top = m_textCheckBoxHint.Bottom + 8;
			m_panelCheckBox.Controls.Add(m_labelCheckBoxGroup);

			m_textCheckBoxGroup = new TTextBox();
			m_textCheckBoxGroup.Left = 10;
			m_textCheckBoxGroup.Top = m_labelCheckBoxGroup.Bottom + 8;
			m_textCheckBoxGroup.Width = 200;
			m_panelCheckBox.Controls.Add(m_textCheckBoxGroup);

			m_checkGroupRequired = new TCheckBox();
			m_checkGroupRequired.Text = Localize.GetText(m_rm, "Label.Required.Text");
			m_checkGroupRequired.Left = 10;
			m_checkGroupRequired.AutoSize = true;
			m_checkGroupRequired.Top = m_textCheckBoxGroup.Bottom + 8;
			m_panelCheckBox.Controls.Add(m_checkGroupRequired);

			m_checkConditionRadioRequired = new TCheckBox();
			m_checkConditionRadioRequired.Text = Localize.GetText(m_rm, "Label.ConditionRequired.Text");
			m_checkConditionRadioRequired.Left = 10;
			m_checkConditionRadioRequired.Top = m_checkGroupRequired.Bottom + 8;
			m_checkConditionRadioRequired.AutoSize = true;
			m_panelCheckBox.Controls.Add(m_checkConditionRadioRequired);

			m_textConditionRadioRequired = new TTextBox();
			m_textConditionRadioRequired.Left = 10;
			m_textConditionRadioRequired.Top = m_checkConditionRadioRequired.Bottom + 8;
			m_textConditionRadioRequired.Width = 200;
			m_panelCheckBox.Controls.Add(m_textConditionRadioRequired);

			m_checkCopyCheck = new TCheckBox();
			m_checkCopyCheck.Text = Localize.GetText(m_rm, "Label.WillCopied.Text");
			m_checkCopyCheck.Left = 10;
			m_checkCopyCheck.Width = 200;
			m_checkCopyCheck.Top = m_textConditionRadioRequired.Bottom + 8;
			m_panelCheckBox.Controls.Add(m_checkCopyCheck);

			// Panel Schaltertfeld
			TLabel labelButton = new TLabel(Localize.GetText(m_rm, "Label.FieldName.Text"), 10, 10);
			m_panelButton.Controls.Add(labelButton);

			m_textButton = new TTextBox();
			m_textButton.Left = 10;
			m_textButton.Top = labelCheckBox.Bottom + 4;
			m_textButton.Width = 200;
			m_panelButton.Controls.Add(m_textButton);

			TLabel labelButtonHint = new TLabel();
			labelButtonHint.Left = labelButton.Left;
			labelButtonHint.Top = m_textButton.Bottom + 8;
			labelButtonHint.Text = Localize.GetText(m_rm, "Label.Hint.Text");
			m_panelButton.Controls.Add(labelButtonHint);

			m_textButtonHint = new TTextBox();
			m_textButtonHint.Left = 10;
			m_textButtonHint.Top = labelButtonHint.Bottom + 4;
			m_textButtonHint.Width = 200;
			m_panelButton.Controls.Add(m_textButtonHint);

			// The special-font button is created before the font radios so that its height can
			// reserve room below the special-font radio; its final Top is set once that radio is
			// placed.
			m_buttonSpecialFont = new TButtonX(m_rm, "SpecialFont");
			m_buttonSpecialFont.Left = 30;
			m_buttonSpecialFont.Click += new EventHandler(this.OnSpecialFontClicked);
			m_tabPageFont.Controls.Add(m_buttonSpecialFont);

			m_radioStandardFont = new TRadioButton();
			m_radioStandardFont.Width = 150;
			m_radioStandardFont.Text = m_rm.GetString("Radio.StandardFont.Text");
			m_radioStandardFont.Location = new Point(10, 10);
			
			m_radioStandardFont.Click += new EventHandler(this.OnRadioStandardFont);
			m_tabPageFont.Controls.Add(m_radioStandardFont);

			m_radioSpecialFont = new TRadioButton();
			m_radioSpecialFont.Width = 150;
			m_radioSpecialFont.Text = m_rm.GetString("Radio.SpecialFont.Text");
			m_radioSpecialFont.Location = new Point(10, m_radioStandardFont.Bottom + 1);
			m_radioSpecialFont.Click += new EventHandler(this.OnRadioSpecialFont);
			m_tabPageFont.Controls.Add(m_radioSpecialFont);

			m_radioBarcode = new TRadioButton();
			m_radioBarcode.AutoSize = true;
			m_radioBarcode.Text = m_rm.GetString("Radio.Barcode.Text");
			m_radioBarcode.Left = 10;
			// The barcode radio is pushed down by the button's height plus 10 px so the
			// special-font button fits between the two radios.
			m_radioBarcode.Top = m_radioSpecialFont.Bottom + m_buttonSpecialFont.Height + 10;
			m_radioBarcode.Click += new EventHandler(this.OnRadioBarcode);
			m_tabPageFont.Controls.Add(m_radioBarcode);

			m_radioCrossBox = new TRadioButton();
			m_radioCrossBox.AutoSize = true;
			m_radioCrossBox.Text = Localize.GetText(m_rm, "Radio.CrossBox.Text");
			m_radioCrossBox.Left = 10;
			m_radioCrossBox.Top = m_radioBarcode.Bottom + 8;
			m_radioCrossBox.Click += new EventHandler(this.OnRadioCrossBox);

			int top = m_radioBarcode.Bottom + 8;

			// The cross-box option is offered for Obbera350, or for print reports on ObberaPalm;
			// top then points below whichever radio was added last, where the alignment entry
			// goes.
			if ((m_programType == ProgramType.Obbera350) ||
				m_reportType == ReportType.Report && m_programType == ProgramType.ObberaPalm)
			{
				m_tabPageFont.Controls.Add(m_radioCrossBox);

				top = m_radioCrossBox.Bottom + 8;
			}
			
			m_buttonSpecialFont.Top = m_radioSpecialFont.Bottom + 4;

			m_entryAlignment = new TEntryMask();
			m_entryAlignment.Left = 10;
			m_entryAlignment.Top = top;
			FieldList formAlignment = new FieldList();
			// Key n becomes (TextDrawAlign)n in OnAlignmentEntryChanged, and FillTabPageField
			// writes the enum back as its integer text, so these keys follow the enum's values.
			formAlignment.AddField("0", m_rm.GetString("Alignment.Left"));
			formAlignment.AddField("1", m_rm.GetString("Alignment.Center"));
			formAlignment.AddField("2", m_rm.GetString("Alignment.Right"));
			formAlignment.AddField("3", m_rm.GetString("Alignment.FullJustify"));
			formAlignment.AddField("4", m_rm.GetString("Alignment.LeftCenter"));
			m_entryAlignment.AddLineComboTranslate(m_rm.GetString("Label.Alignment.Text"), "Alignment", 140, 150, formAlignment);
			m_entryAlignment.TextChanged += new EventHandler(this.OnAlignmentEntryChanged);
			m_tabPageFont.Controls.Add(m_entryAlignment);

			TLabel labelColor = new TLabel(Localize.GetText(m_rm, "Label.Color.Text"), 10, m_entryAlignment.Bottom + 10);
			m_colorButton = new TColorButton();
			m_colorButton.Width = 100;
			m_colorButton.Top = labelColor.Top - 2;
			m_colorButton.ColorChanged += new System.EventHandler(this.OnColorButtonChanged);

			TLabel labelColorBack = new TLabel(Localize.GetText(m_rm, "Label.ColorBack.Text"), 10, m_colorButton.Bottom + 10);
			m_colorBackButton = new TColorButton();
			m_colorBackButton.Width = 100;
			m_colorBackButton.Top = labelColorBack.Top - 2;
			m_colorBackButton.ColorChanged += new System.EventHandler(this.OnColorBackButtonChanged);

			// Both colour buttons start 5 px past the right edge of the wider label so they line
			// up.
			int Left = labelColor.Right;
			if (labelColorBack.Right > Left)
				Left = labelColorBack.Right;
			m_colorButton.Left = Left + 5;
			m_colorBackButton.Left = Left + 5;

			m_tabPageFont.Controls.Add(labelColor);
			m_tabPageFont.Controls.Add(m_colorButton);
			m_tabPageFont.Controls.Add(labelColorBack);
			m_tabPageFont.Controls.Add(m_colorBackButton);

			m_entryBorder = new TEntryMask();
			m_entryBorder.Location = new Point(10, 10);
			FieldList formBorder = new FieldList();
			// Border codes 0 to 3 are stored as integers per side on the field; the same code list
			// serves all four sides.
			formBorder.AddField("0", m_rm.GetString("Border.None"));
			formBorder.AddField("1", m_rm.GetString("Border.Solid"));
			formBorder.AddField("2", m_rm.GetString("Border.Doted"));
			formBorder.AddField("3", m_rm.GetString("Border.Dashed"));
			m_entryBorder.AddLineComboTranslate(m_rm.GetString("Label.BorderLeft.Text"), "BorderLeft", 130, 150, formBorder);
			m_entryBorder.AddLineComboTranslate(m_rm.GetString("Label.BorderTop.Text"), "BorderTop", 130, 150, formBorder);
			m_entryBorder.AddLineComboTranslate(m_rm.GetString("Label.BorderRight.Text"), "BorderRight", 130, 150, formBorder);
			m_entryBorder.AddLineComboTranslate(m_rm.GetString("Label.BorderBottom.Text"), "BorderBottom", 130, 150, formBorder);
			m_tabPageBorder.Controls.Add(m_entryBorder);

			m_entryBorder.TextChanged += new EventHandler(this.OnBorderEntryChanged);

			m_buttonBorderAll = new TButtonX(m_rm, "BorderAll");
			m_buttonBorderAll.Left = m_entryBorder.Left;
			m_buttonBorderAll.Top = m_entryBorder.Bottom + 10;
			m_buttonBorderAll.Click += new EventHandler(this.OnButtonBorderAll);
			m_tabPageBorder.Controls.Add(m_buttonBorderAll);

			m_checkRoundedRectangle = new TCheckBox();
			m_checkRoundedRectangle.AutoSize = true;
			m_checkRoundedRectangle.Left = 10;
			m_checkRoundedRectangle.Top = m_buttonBorderAll.Bottom + 10;
			m_checkRoundedRectangle.Text = Localize.GetText(m_rm, "Label.RoundedRectangle.Text");
			m_checkRoundedRectangle.CheckedChanged += new EventHandler(this.OnRoundedRectangleChanged);
			m_tabPageBorder.Controls.Add(m_checkRoundedRectangle);

			// The change handlers for field properties are attached only after this point, so
			// values placed into the controls during setup do not reach any field.
			m_designControl.FindTopLeftField();
			m_radioText.Click += new EventHandler(this.OnRadioText);
			m_radioField.Click += new EventHandler(this.OnRadioField);
			m_radioGraphics.Click += new EventHandler(this.OnRadioGraphics);
			m_radioChart.Click += new EventHandler(this.OnRadioChart);
			m_radioLogo.Click += new EventHandler(this.OnRadioLogo);
			m_radioTable.Click += new EventHandler(this.OnRadioTable);
			m_radioEntry.Click += new EventHandler(this.OnRadioEntry);
			m_radioCheckBox.Click += new EventHandler(this.OnRadioCheckBox);
			m_radioButton.Click += new EventHandler(this.OnRadioButton);

			m_textStatic.TextChanged += new EventHandler(this.OnStaticTextChanged);
			m_textChart.TextChanged += new EventHandler(this.OnChartTextChanged);
			m_textEntry.TextChanged += new EventHandler(this.OnEntryTextChanged);
			m_textEntryHint.TextChanged += new EventHandler(this.OnEntryTextHintChanged);
			m_textCheckBox.TextChanged += new EventHandler(this.OnCheckBoxTextChanged);
			m_textCheckBoxHint.TextChanged += new EventHandler(this.OnCheckBoxTextHintChanged);
			m_textButton.TextChanged += new EventHandler(this.OnButtonTextChanged);
			m_textButtonHint.TextChanged += new EventHandler(this.OnButtonHintChanged);
			m_textCheckBoxGroup.TextChanged += new EventHandler(this.OnCheckBoxGroupTextChanged);
			m_checkGroupRequired.CheckedChanged += new EventHandler(this.OnCheckGroupCheckedChanged);
			m_checkConditionRequired.CheckedChanged += new EventHandler(this.OnConditionRequiredChanged);
			m_textConditionRequired.TextChanged += new EventHandler(this.OnConditionRequiredChanged);
			m_buttonData.Click += new System.EventHandler(this.OnDataFieldClicked);
			m_comboEntryType.SelectedIndexChanged += new EventHandler(this.OnComboEntryTypeChanged);
			m_textMinValue.TextChanged += new EventHandler(this.OnMinValueChanged);
			m_textMaxValue.TextChanged += new EventHandler(this.OnMaxValueChanged);
			m_checkRequired.CheckedChanged += new EventHandler(this.OnCheckRequiredChanged);
			m_checkConditionRadioRequired.CheckedChanged += new EventHandler(this.OnConditionRequiredRadioChanged);
			m_textConditionRadioRequired.TextChanged += new EventHandler(this.OnConditionRequiredRadioChanged);
			m_checkCopyEntry.CheckedChanged += new EventHandler(this.OnCheckCopyEntryChanged);
			m_checkCopyCheck.CheckedChanged += new EventHandler(this.OnCheckCopyCheckChanged);

			// Lays everything out once while layout is still suspended; OnResize dereferences
			// every control created above.
			OnResize(this, null);
			m_parentPanel.ResumeLayout();

			m_tabControl.Show();
			m_tabEditor.Show();

			// When no field is current, the info box shows the empty-report hint instead of a
			// field description.
			if (m_designControl.ActualField == null)
			{
				m_infoField.Text = Localize.GetText(m_rm, "Info.EmptyReport.Text");
			}

			// Sets the page-button visibility and tab titles for the loaded page count.
			DisplayPageNumber();

			// Attached last, once the page tabs, report and preview control that the handler uses
			// all exist.
			m_tabEditor.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.OnSelectedTabChanged);
			
			return 0;
		}

		/// <summary>
		/// Returns false to keep the module open: when the designer has unsaved changes and the
		/// user cancels, or answers Yes and saving fails. Otherwise it tears down the designer if
		/// active, then the chooser, drops the undo history and returns true.
		/// </summary>
		public override bool Deactivate()
		{
			if (m_bDesignerActive)
			{
				if (m_buttonSave.Enabled)
				{
					DialogResult result = Error.showYesNoCancel(m_rm, 14001);
					switch (result)
					{
						case DialogResult.No:
							break;

						case DialogResult.Yes:
							if (!m_report.SaveTemplate(m_reportType, m_strDescription))
							{
								Error.showInfo(m_rm, 14004);
								return (false);
							}
							break;

						case DialogResult.Cancel:
						default:
							return (false);
					}
				}

				// Removing a freshly created delegate works because delegates compare equal by
				// target and method.
				m_modulPanel.Resize -= new EventHandler(this.OnResize);
				Form form = (Form)m_modulPanel.TopLevelControl;
				// The top-level control is cast to Form, so the panel is expected to sit inside a
				// Form.
				form.AcceptButton = null;

				m_tabEditor.Dispose();
				m_tabControl.Dispose();
				m_modulPanel.Controls.Clear();
				m_entryPage = null;
				m_entryBorder = null;
				m_entryAlignment = null;
				m_report = null;
				m_tabEditor = null;
				m_tabControl = null;
				m_tabPagePage = null;
				m_tabPageField = null;
				m_designControl = null;
				m_previewControl = null;
				m_bDesignerActive = false;
			}

			// The chooser's resize handler and controls are removed in every case, whether or not
			// the designer was opened.
			m_modulPanelSelect.Resize -= new EventHandler(this.OnResizeSelect);
			m_modulPanelSelect.Controls.Clear();
			if (m_listReportTemplates != null)
			{
				m_listReportTemplates.Clear();
				m_listReportTemplates = null;
			}
			return (true);
		}

		/// <summary>
		/// Syncs the Field, Font and Border tabs with the designer's current field and does nothing
		/// when none is selected. Most text, check and combo handlers compare the control with the
		/// field before writing, so restoring matching values here does not enable Save. Some
		/// branches write to the field themselves: check boxes get all borders set to 1, barcode
		/// and cross-box fonts get no borders and TopLeft alignment, and graphics or chart fields
		/// are reset to the standard font.
		/// </summary>
		private void FillTabPageField()
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}

			// All detail panels are hidden first so that exactly the one matching the field kind
			// is shown afterwards.
			m_panelText.Hide();
			m_panelField.Hide();
			m_panelGraphics.Hide();
			m_panelChart.Hide();
			m_panelLogo.Hide();
			m_panelTable.Hide();
			m_panelEntry.Hide();
			m_panelCheckBox.Hide();
			m_panelButton.Hide();
			switch (field.Type)
			{
				case TReportFieldType.Text:
					m_infoField.Text = Localize.GetText(m_rm, "Info.Static.Text");
					m_panelText.Show();
					m_radioText.Checked = true;
					m_textStatic.Text = field.Text;
					m_textStatic.Focus();
					break;
				case TReportFieldType.Field:
					m_infoField.Text = Localize.GetText(m_rm, "Info.Data.Text");
					m_panelField.Show();
					m_radioField.Checked = true;
					m_comboData.Text = field.LocalizedText;
					m_comboData.Focus();
					break;
				case TReportFieldType.Graphics:
					m_infoField.Text = Localize.GetText(m_rm, "Info.Graphics.Text");
					m_panelGraphics.Show();
					m_radioGraphics.Checked = true;
					break;

				case TReportFieldType.Chart:
					// Logos and charts share the Chart type; the text "LOGO" marks a logo.
					if (field.Text == "LOGO")
					{
						m_infoField.Text = Localize.GetText(m_rm, "Info.Logo.Text");
						m_panelLogo.Show();
						m_radioLogo.Checked = true;
					}
					else
					{
						m_infoField.Text = Localize.GetText(m_rm, "Info.Chart.Text");
						m_panelChart.Show();
						m_radioChart.Checked = true;
						m_textChart.Text = field.Text;
					}
					break;

				case TReportFieldType.Table:
					m_infoField.Text = Localize.GetText(m_rm, "Info.Table.Text");
					m_panelTable.Show();
					m_radioTable.Checked = true;
					m_comboTableArea.SelectedIndex = field.TableArea;
					m_comboTableRange.SelectedIndex = field.TableRange;
					m_comboTableType.SelectedIndex = field.TableType;
					break;

				case TReportFieldType.Entry:
					m_infoField.Text = Localize.GetText(m_rm, "Info.Entry.Text");
					m_panelEntry.Show();
					m_radioEntry.Checked = true;
					// Minimum and maximum apply only to numeric and digits entries; other types
					// disable and empty those boxes.
					bool minMaxEntry = false;
					m_textEntry.Text = field.FieldID;
					m_textEntryHint.Text = field.Hint;
					if (field.EntryType == TReportEntryType.Alphanumeric)
					{
						m_comboEntryType.SelectedIndex = 0;
					}
					if (field.EntryType == TReportEntryType.Numeric)
					{
						m_comboEntryType.SelectedIndex = 1;
						minMaxEntry = true;
					}
					if (field.EntryType == TReportEntryType.Digits)
					{
						minMaxEntry = true;
						m_comboEntryType.SelectedIndex = 2;
					}
					if (field.EntryType == TReportEntryType.Time)
					{
						m_comboEntryType.SelectedIndex = 3;
					}
					m_checkRequired.Checked = field.Required;
					// An empty condition unticks the check box; any text ticks it and shows the
					// condition.
					if (field.ConditionRequired.Length > 0)
					{
						m_textConditionRequired.Text = field.ConditionRequired;
						m_checkConditionRequired.Checked = true;
					}
					else
					{
						m_textConditionRequired.Text = String.Empty;
						m_checkConditionRequired.Checked = false;
					}
					if (minMaxEntry)
					{
						m_labelMinValue.Enabled = true;
						m_textMinValue.Enabled = true;
						m_labelMaxValue.Enabled = true;
						m_textMaxValue.Enabled = true;
						// NaN means no limit and is shown as an empty box; other values use the
						// current culture, which is what Single.Parse in OnMinValueChanged and
						// OnMaxValueChanged reads back.
						if (Single.IsNaN(field.MinValue))
						{
							m_textMinValue.Text = String.Empty;
						}
						else
						{
							m_textMinValue.Text = field.MinValue.ToString(NumberFormatInfo.CurrentInfo);
						}
						if (Single.IsNaN(field.MaxValue))
						{
							m_textMaxValue.Text = String.Empty;
						}
						else
						{
							m_textMaxValue.Text = field.MaxValue.ToString(NumberFormatInfo.CurrentInfo);
						}
					}
					else
					{
						m_labelMinValue.Enabled = false;
						m_textMinValue.Enabled = false;
						m_labelMaxValue.Enabled = false;
						m_textMaxValue.Enabled = false;
						m_textMinValue.Text = String.Empty;
						m_textMaxValue.Text = String.Empty;
					}

					m_checkCopyEntry.Checked = field.Copy;
					break;

				case TReportFieldType.CheckBox:
					m_infoField.Text = Localize.GetText(m_rm, "Info.CheckBox.Text");
					m_panelCheckBox.Show();
					m_radioCheckBox.Checked = true;
					m_textCheckBox.Text = field.FieldID;
					m_textCheckBoxHint.Text = field.Hint;
					m_textCheckBoxGroup.Text = field.CheckBoxGroup;
					m_checkCopyCheck.Checked = field.Copy;
					m_checkGroupRequired.Checked = field.Required;
					m_checkGroupRequired.Enabled = (m_textCheckBoxGroup.Text.Length > 0);
					if (field.ConditionRequired.Length > 0)
					{
						m_textConditionRadioRequired.Text = field.ConditionRequired;
						m_checkConditionRadioRequired.Checked = true;
					}
					else
					{
						m_textConditionRadioRequired.Text = String.Empty;
						m_checkConditionRadioRequired.Checked = false;
					}

					field.BorderLeft = field.BorderTop = field.BorderRight = field.BorderBottom = 1;
					break;

				case TReportFieldType.Button:
					m_infoField.Text = Localize.GetText(m_rm, "Info.Button.Text");
					m_panelButton.Show();
					m_radioButton.Checked = true;
					m_textButton.Text = field.FieldID;
					m_textButtonHint.Text = field.Hint;
					break;
			}

			switch (field.FontType)
			{
				case TReportFieldFont.Standard:
					m_radioStandardFont.Checked = true;
					m_buttonSpecialFont.Enabled = false;
					break;

				case TReportFieldFont.Special:
					m_radioSpecialFont.Checked = true;
					m_buttonSpecialFont.Enabled = true;
					break;

				case TReportFieldFont.Barcode:
					m_buttonSpecialFont.Enabled = false;
					m_radioBarcode.Checked = true;
					field.BorderLeft = field.BorderTop = field.BorderRight = field.BorderBottom = 0;
					field.Alignment = TextDrawAlign.TopLeft;
					break;

				case TReportFieldFont.CrossBox:
					m_buttonSpecialFont.Enabled = false;
					m_radioCrossBox.Checked = true;
					field.BorderLeft = field.BorderTop = field.BorderRight = field.BorderBottom = 0;
					field.Alignment = TextDrawAlign.TopLeft;
					break;
			}

			m_colorButton.ColorButton = field.Color;
			m_colorBackButton.ColorButton = field.BackColor;
			
			FieldList form = new FieldList();
			int iValue = (int)field.Alignment;
			form.AddField("Alignment", iValue.ToString());
			m_entryAlignment.Fill(form);
			m_entryAlignment.Text = "";

			FieldList form2 = new FieldList();
			form2.AddField("BorderLeft", field.BorderLeft.ToString());
			form2.AddField("BorderTop", field.BorderTop.ToString());
			form2.AddField("BorderRight", field.BorderRight.ToString());
			form2.AddField("BorderBottom", field.BorderBottom.ToString());

			m_checkRoundedRectangle.Checked = field.RoundedRectangle;
			
			m_entryBorder.Fill(form2);
			m_entryBorder.Text = String.Empty;

			// Enable states are reset to the open default and then narrowed: graphics and chart
			// fields lock font and alignment, tables rule out barcode, cross box and alignment, a
			// special font re-enables its button, and barcode or cross box disable borders and
			// alignment.
			m_buttonSpecialFont.Enabled = false;
			m_radioStandardFont.Enabled = true;
			m_radioSpecialFont.Enabled = true;
			m_radioBarcode.Enabled = true;
			m_radioCrossBox.Enabled = true;
			m_entryBorder.Enabled = true;
			m_entryAlignment.Enabled = true;

			if ((field.Type == TReportFieldType.Graphics) || (field.Type == TReportFieldType.Chart))
			{
				field.FontType = TReportFieldFont.Standard;
				m_radioStandardFont.Enabled = false;
				m_radioSpecialFont.Enabled = false;
				m_radioBarcode.Enabled = false;
				m_radioCrossBox.Enabled = false;
				m_entryAlignment.Enabled = false;
			}
			if (field.Type == TReportFieldType.Table)
			{
				m_radioBarcode.Enabled = false;
				m_radioCrossBox.Enabled = false;
				m_entryAlignment.Enabled = false;
			}

			if (field.FontType == TReportFieldFont.Special)
			{
				m_buttonSpecialFont.Enabled = true;
			}

			if (field.FontType == TReportFieldFont.Barcode)
			{
				m_entryBorder.Enabled = false;
				m_entryAlignment.Enabled = false;
			}
			if (field.FontType == TReportFieldFont.CrossBox)
			{
				m_entryBorder.Enabled = false;
				m_entryAlignment.Enabled = false;
			}
		}

		/// <summary>
		/// Lays out the designer. The left column width is the widest of the page entry width and
		/// the right edges of the border entry, alignment entry and data text box, plus 10, at
		/// least 240: a widest edge of 200 gives 240, one of 300 gives 310. The buttons form a
		/// bottom row 10 px above the panel edge, 15 px apart, and the editor tabs fill the space
		/// right of the column.
		/// </summary>
		private void OnResize(Object sender, EventArgs e)
		{
			int Left = m_entryPage.Width;
			if (Left < m_entryBorder.Right)
			{
				Left = m_entryBorder.Right;
			}
			if (Left < m_entryAlignment.Right)
			{
				Left = m_entryAlignment.Right;
			}
			if (Left < m_comboData.Right)
			{
				Left = m_comboData.Right;
			}
			Left += 10;
			if (Left < 240)
			{
				Left = 240;
			}
			m_labelDefaultFont.Width = Left - 20;

			m_buttonSave.Left = 5;
			m_buttonSave.Top = m_modulPanel.Height - 10 - m_buttonSave.Height;
			m_buttonBackup.Left = m_buttonSave.Right + 15;
			m_buttonBackup.Top = m_buttonSave.Top;
			m_buttonRestore.Left = m_buttonBackup.Right + 15;
			m_buttonRestore.Top = m_buttonSave.Top;
			m_buttonPrint.Left = m_buttonRestore.Right + 15;
			m_buttonPrint.Top = m_buttonSave.Top;
			m_buttonUndo.Left = m_buttonPrint.Right + 15;
			m_buttonUndo.Top = m_buttonSave.Top;
			m_buttonPrevPage.Left = m_buttonUndo.Right + 15;
			m_buttonPrevPage.Top = m_buttonSave.Top;
			m_buttonNextPage.Left = m_buttonPrevPage.Right + 15;
			m_buttonNextPage.Top = m_buttonSave.Top;

			m_tabControl.Location = new Point(5, 10);
			m_tabControl.Width = Left;
			// Both tab controls stop 10 px above the button row, whose Top is computed first.
			m_tabControl.Height = m_buttonSave.Top - m_tabControl.Top - 10;

			m_comboTableArea.Width = m_tabControl.Width - 24;
			m_comboTableRange.Width = m_tabControl.Width - 24;
			m_comboTableType.Width = m_tabControl.Width - 24;

			m_tabEditor.Top = 10;
			m_tabEditor.Left = Left + 20;
			m_tabEditor.Width = m_modulPanel.Width - Left - 35;
			m_tabEditor.Height = m_buttonSave.Top - m_tabEditor.Top - 10;

			m_designControl.Top = 0;
			m_designControl.Left = 0;
			// The design control fills the editor page and the preview control the preview page.
			m_designControl.Width = m_tabEditor.Tabs[0].TabPage.Width;
			m_designControl.Height = m_tabEditor.Tabs[0].TabPage.Height;
			if (m_tabEditor.Tabs.Count > 1)
			{
				m_previewControl.Top = 0;
				m_previewControl.Left = 0;
				m_previewControl.Width = m_tabEditor.Tabs[1].TabPage.Width;
				m_previewControl.Height = m_tabEditor.Tabs[1].TabPage.Height;
			}

			// Every detail panel shares the text panel's bounds: top at m_iTopPanel, height
			// m_iHeightPanel plus 10, so switching field kinds swaps panels in place.
			if (m_panelText != null)
			{
				m_panelText.Left = 0;
				m_panelText.Width = m_tabControl.Width - 10;
				m_panelText.Top = m_iTopPanel;
				m_panelText.Height = m_iHeightPanel + 10;
				m_panelField.Bounds = m_panelText.Bounds;
				m_panelGraphics.Bounds = m_panelText.Bounds;
				m_panelChart.Bounds = m_panelText.Bounds;
				m_panelTable.Bounds = m_panelText.Bounds;
				m_panelEntry.Bounds = m_panelText.Bounds;
				m_panelCheckBox.Bounds = m_panelText.Bounds;
				m_panelButton.Bounds = m_panelText.Bounds;
			}

			m_infoField.Left = 10;
			m_infoField.Width = m_tabControl.Width - 24;
			// The info box sits 5 px below the shared detail-panel area.
			m_infoField.Top = m_panelText.Bottom + 5;
			m_infoField.Height = 100;
		}

		/// <summary>
		/// Switches the chooser to print reports: the list box is refilled with descriptions
		/// through AddOrdered and the first item is selected if there is one; all four management
		/// buttons are enabled. Delete and rename call this again to refresh the list.
		/// </summary>
		private void OnRadioPrintReport(Object sender, EventArgs e)
		{
			m_reportType = ReportType.Report;
			m_listBoxSelect.Items.Clear();
			if (m_listReport.Count > 0)
			{
				for (int i = 0; i < m_listReport.Count; i++)
				{
					m_listBoxSelect.AddOrdered(m_listReport.GetField(i));
				}
				m_listBoxSelect.SelectedIndex = 0;
			}
			m_buttonDelete.Enabled = true;
			m_buttonRename.Enabled = true;
			m_buttonNew.Enabled = true;
			m_buttonCopy.Enabled = true;
		}

		/// <summary>
		/// Switches to entry forms; renaming is disabled because OnRenameReportClicked looks names
		/// up only in the print-report list, while Copy keeps its current state.
		/// </summary>
		private void OnRadioEntryReport(Object sender, EventArgs e)
		{
			m_reportType = ReportType.DataEntryForm;
			m_listBoxSelect.Items.Clear();
			if (m_listEntryReport.Count > 0)
			{
				for (int i = 0; i < m_listEntryReport.Count; i++)
				{
					m_listBoxSelect.AddOrdered(m_listEntryReport.GetField(i));
				}
				m_listBoxSelect.SelectedIndex = 0;
			}
			m_buttonDelete.Enabled = true;
			m_buttonRename.Enabled = false;
			m_buttonNew.Enabled = true;
		}

		/// <summary>
		/// Switches to data sheets. The list shows the field names of m_listDataSheet, and
		/// OnSelectReportClicked looks them up by name; new, copy, delete and rename are all
		/// disabled, so sheets can only be opened.
		/// </summary>
		private void OnRadioDataSheet(object sender, EventArgs e)
		{
			m_reportType = ReportType.DataSheet;
			m_listBoxSelect.Items.Clear();
			if (m_listDataSheet.Count > 0)
			{
				for (int i = 0; i < m_listDataSheet.Count; i++)
				{
					m_listBoxSelect.AddOrdered(m_listDataSheet.GetFieldName(i));
				}
				m_listBoxSelect.SelectedIndex = 0;
			}

			m_buttonDelete.Enabled = false;
			m_buttonRename.Enabled = false;
			m_buttonNew.Enabled = false;
			m_buttonCopy.Enabled = false;
		}

		/// <summary>
		/// A rectangle drawn on the design surface becomes a field on the current page with those
		/// bounds; it is made current, the Field tab is brought forward and filled, and Save is
		/// enabled.
		/// </summary>
		private void OnFieldAdded(Object sender, TFieldAddedEventArgs e)
		{
			Rectangle Bounds = e.Bounds;
			TReportField field = m_report.ReportFields.Add(m_report.ActualPage,
				Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
			field.Page = m_report.ActualPage;
			m_designControl.ActualField = field;
			m_tabControl.SelectedTab = m_tabPageField.Tab;
			m_buttonSave.Enabled = true;
			this.FillTabPageField();
		}

		/// <summary>
		/// After a deletion the tabs are refilled for whichever field is now current and a snapshot
		/// is recorded explicitly for undo.
		/// </summary>
		private void OnFieldDeleted(Object sender, TFieldDeletedEventArgs e)
		{
			m_tabControl.SelectedTab = m_tabPageField.Tab;
			m_buttonSave.Enabled = true;
			this.FillTabPageField();
			OnReportTemplateChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// A selection change only refills the tabs; it does not mark the template changed.
		/// </summary>
		private void OnActualFieldChanged(Object sender, TActualFieldChangedEventArgs e)
		{
			m_tabControl.SelectedTab = m_tabPageField.Tab;
			this.FillTabPageField();
		}

		private void OnFieldMoved(Object sender, EventArgs e)
		{
			m_buttonSave.Enabled = true;
		}

		/// <summary>
		/// Each field-kind radio changes the type only when it differs, then refills the tabs and
		/// enables Save; clicking the current kind does nothing. The handlers below follow the same
		/// pattern.
		/// </summary>
		private void OnRadioText(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Type != TReportFieldType.Text)
			{
				field.Type = TReportFieldType.Text;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioField(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Type != TReportFieldType.Field)
			{
				field.Type = TReportFieldType.Field;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioGraphics(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Type != TReportFieldType.Graphics)
			{
				field.Type = TReportFieldType.Graphics;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioChart(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// Because charts and logos share the Chart type, the chart radio also acts when the
			// current field is a logo, and clears the text so "LOGO" does not remain.
			if ((field.Type != TReportFieldType.Chart) || (field.Text == "LOGO"))
			{
				field.Type = TReportFieldType.Chart;
				field.Text = String.Empty;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioLogo(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// A logo is stored as a Chart field whose text is "LOGO", so either a different type
			// or a different text triggers the switch.
			if ((field.Type != TReportFieldType.Chart) || (field.Text != "LOGO"))
			{
				field.Type = TReportFieldType.Chart;
				field.Text = "LOGO";
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioTable(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Type != TReportFieldType.Table)
			{
				field.Type = TReportFieldType.Table;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioEntry(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Type != TReportFieldType.Entry)
			{
				field.Type = TReportFieldType.Entry;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioCheckBox(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Type != TReportFieldType.CheckBox)
			{
				field.Type = TReportFieldType.CheckBox;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioButton(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Type != TReportFieldType.Button)
			{
				field.Type = TReportFieldType.Button;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		/// <summary>
		/// Font-mode radios follow the same pattern; the refill then applies the border and
		/// alignment rules of the chosen mode.
		/// </summary>
		private void OnRadioStandardFont(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.FontType != TReportFieldFont.Standard)
			{
				field.FontType = TReportFieldFont.Standard;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioSpecialFont(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.FontType != TReportFieldFont.Special)
			{
				field.FontType = TReportFieldFont.Special;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioBarcode(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.FontType != TReportFieldFont.Barcode)
			{
				field.FontType = TReportFieldFont.Barcode;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnRadioCrossBox(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.FontType != TReportFieldFont.CrossBox)
			{
				field.FontType = TReportFieldFont.CrossBox;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnColorButtonChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// The colour is compared first so that the refill, which reassigns the same colour to
			// the button, does not mark the template changed.
			if (field.Color != m_colorButton.ColorButton)
			{
				field.Color = m_colorButton.ColorButton;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnColorBackButtonChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.BackColor != m_colorBackButton.ColorButton)
			{
				field.BackColor = m_colorBackButton.ColorButton;
				this.FillTabPageField();
				m_buttonSave.Enabled = true;
			}
		}

		private void OnStaticTextChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// Each text edit is compared with the field, then written, marks the template changed
			// and redraws the design surface.
			if (!field.Text.Equals(m_textStatic.Text))
			{
				field.Text = m_textStatic.Text;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnChartTextChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (!field.Text.Equals(m_textChart.Text))
			{
				field.Text = m_textChart.Text;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnEntryTextChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (!field.FieldID.Equals(m_textEntry.Text))
			{
				field.FieldID = m_textEntry.Text;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnEntryTextHintChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (!field.Hint.Equals(m_textEntryHint.Text))
			{
				field.Hint = m_textEntryHint.Text;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnCheckRequiredChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Required != m_checkRequired.Checked)
			{
				field.Required = m_checkRequired.Checked;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnMinValueChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// Text that is empty or cannot be parsed, with the current culture, leaves value as
			// NaN, which means no limit. As NaN compares unequal to itself, text yielding NaN is
			// written and enables Save on every change.
			Single value = Single.NaN;
			try
			{
				value = Single.Parse(m_textMinValue.Text);
			}
			catch
			{
			}
			if (field.MinValue != value)
			{
				field.MinValue = value;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnMaxValueChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			Single value = Single.NaN;
			try
			{
				value = Single.Parse(m_textMaxValue.Text);
			}
			catch
			{
			}
			if (field.MaxValue != value)
			{
				field.MaxValue = value;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnCheckBoxTextChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (!field.FieldID.Equals(m_textCheckBox.Text))
			{
				field.FieldID = m_textCheckBox.Text;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnCheckBoxTextHintChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (!field.Hint.Equals(m_textCheckBoxHint.Text))
			{
				field.Hint = m_textCheckBoxHint.Text;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnButtonTextChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (!field.FieldID.Equals(m_textButton.Text))
			{
				field.FieldID = m_textButton.Text;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnButtonHintChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (!field.Hint.Equals(m_textButtonHint.Text))
			{
				field.Hint = m_textButtonHint.Text;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnConditionRequiredChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// The condition is stored only while its check box is ticked; unticking stores an
			// empty string, which FillTabPageField reads as no condition. The check box and text
			// box both route here.
			String oldValue = field.ConditionRequired;
			String newValue = String.Empty;
			if (m_checkConditionRequired.Checked)
			{
				newValue = m_textConditionRequired.Text;
			}
			if (oldValue != newValue)
			{
				field.ConditionRequired = newValue;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnConditionRequiredRadioChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// Check-box fields keep their condition in the same ConditionRequired property as
			// entry fields, through this second pair of controls.
			String oldValue = field.ConditionRequired;
			String newValue = String.Empty;
			if (m_checkConditionRadioRequired.Checked)
			{
				newValue = m_textConditionRadioRequired.Text;
			}
			if (oldValue != newValue)
			{
				field.ConditionRequired = newValue;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnCheckBoxGroupTextChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// Group-required can be ticked only while a group name is present; it writes the same
			// Required property as the entry panel's required box.
			m_checkGroupRequired.Enabled = (m_textCheckBoxGroup.Text.Length > 0);
			if (!field.CheckBoxGroup.Equals(m_textCheckBoxGroup.Text))
			{
				field.CheckBoxGroup = m_textCheckBoxGroup.Text;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		private void OnCheckGroupCheckedChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
		
			if (field.Required != m_checkGroupRequired.Checked)
			{
				field.Required = m_checkGroupRequired.Checked;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}
		private void OnComboTableAreaChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// Table combos store the selected index directly, the same index FillTabPageField
			// assigns back.
			if (field.TableArea != m_comboTableArea.SelectedIndex)
			{
				field.TableArea = m_comboTableArea.SelectedIndex;
				m_buttonSave.Enabled = true;
			}
		}

		private void OnComboTableRangeChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.TableRange != m_comboTableRange.SelectedIndex)
			{
				field.TableRange = m_comboTableRange.SelectedIndex;
				m_buttonSave.Enabled = true;
			}
		}

		private void OnComboTableTypeChanged(Object sender, EventArgs e)
		{
			// The range combo is disabled for table types with index 4 and up, or when it holds a
			// single item outside PrintReport mode; this runs before the field check, so it
			// applies even with no current field.
			if ((m_comboTableType.SelectedIndex >= 4) ||
				m_comboTableRange.Items.Count <= 1)
			{
				m_comboTableRange.Enabled = false;
			}
			else
			{
				m_comboTableRange.Enabled = true;
			}

			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.TableType != m_comboTableType.SelectedIndex)
			{
				field.TableType = m_comboTableType.SelectedIndex;
				m_buttonSave.Enabled = true;
			}
		}

		private void OnCheckCopyEntryChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Copy != m_checkCopyEntry.Checked)
			{
				field.Copy = m_checkCopyEntry.Checked;
				m_buttonSave.Enabled = true;
			}
		}

		private void OnCheckCopyCheckChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			if (field.Copy != m_checkCopyCheck.Checked)
			{
				field.Copy = m_checkCopyCheck.Checked;
				m_buttonSave.Enabled = true;
			}
		}

		private void OnDataFieldClicked(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// The dialog starts on the field's stored internal name. On OK the internal name goes
			// into Text and the localized name into LocalizedText, which the read-only box
			// displays; picking the same field changes nothing.
			DataFieldsDialog form = new DataFieldsDialog(this.m_programType, this.m_report, m_database);
			form.ActualField = field.Text;
			DialogResult result = form.ShowDialog();
			if (result == DialogResult.OK)
			{
				if (field.Text != form.InternationalName)
				{
					field.Text = form.InternationalName;
					field.LocalizedText = form.LocalizedName;
					m_comboData.Text = field.LocalizedText;
					m_buttonSave.Enabled = true;
					m_designControl.Invalidate();
				}
			}
		}

		private void OnComboEntryTypeChanged(Object sender, EventArgs e)
		{
			TReportEntryType entryType = TReportEntryType.Alphanumeric;
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			int index = m_comboEntryType.SelectedIndex;
			bool bMinMax = false;
			// Maps the combo index to the entry type; index 1 (numeric) and 2 (digits) turn on the
			// min/max boxes.
			switch (index)
			{
				case 0:
					entryType = TReportEntryType.Alphanumeric;
					break;
				case 1:
					bMinMax = true;
					entryType = TReportEntryType.Numeric;
					break;
				case 2:
					bMinMax = true;
					entryType = TReportEntryType.Digits;
					break;
				case 3:
					entryType = TReportEntryType.Time;
					break;
			}
			// The min/max boxes are toggled and emptied only when their enabled state has to
			// change, so switching between numeric and digits keeps the entered limits.
			if (bMinMax != m_textMinValue.Enabled)
			{
				if (bMinMax)
				{
					m_labelMinValue.Enabled = true;
					m_textMinValue.Enabled = true;
					m_labelMaxValue.Enabled = true;
					m_textMaxValue.Enabled = true;
					m_textMinValue.Text = String.Empty;
					m_textMaxValue.Text = String.Empty;
				}
				else
				{
					m_labelMinValue.Enabled = false;
					m_textMinValue.Enabled = false;
					m_labelMaxValue.Enabled = false;
					m_textMaxValue.Enabled = false;
					m_textMinValue.Text = String.Empty;
					m_textMaxValue.Text = String.Empty;
				}
			}
			if (entryType != field.EntryType)
			{
				field.EntryType = entryType;
				m_buttonSave.Enabled = true;
				m_designControl.Invalidate();
			}
		}

		/// <summary>
		/// Lets the user pick an image for the current field. Images wider or taller than 250 px
		/// are refused with one message; files that cannot be loaded as a Bitmap show another, and
		/// the field keeps its old image in both cases.
		/// </summary>
		private void OnGraphicsFileClicked(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			VOpenFileDialog fileDialog = new VOpenFileDialog();
			fileDialog.CheckFileExists = true;
			fileDialog.Filter = m_rm.GetString("Images") + "|*.bmp;*.gif;*.jpg;*.tif;*.png|" +
				m_rm.GetString("AllFiles") + "|*.*";
			DialogResult result = fileDialog.ShowDialog();
			if (result != DialogResult.OK)
			{
				return;
			}
			try
			{
				Bitmap bitmap = new Bitmap(fileDialog.FileName);
				if ((bitmap.Width > 250) || (bitmap.Height > 250))
				{
					Error.showError(m_rm, 14015);
					return;
				}
				field.Bitmap = bitmap;
				m_designControl.Invalidate();
				m_buttonSave.Enabled = true;
			}
			catch
			{
				Error.showError(m_rm, 14002);
			}
		}

		private void OnBorderEntryChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			// Reads all four side codes back from the mask; a conversion error is swallowed, and
			// sides already assigned before the failing one keep their new values.
			try
			{
				FieldList form = new FieldList();
				m_entryBorder.Read(form);
				field.BorderLeft = Convert.ToInt32(form.GetField("BorderLeft"));
				field.BorderRight = Convert.ToInt32(form.GetField("BorderRight"));
				field.BorderTop = Convert.ToInt32(form.GetField("BorderTop"));
				field.BorderBottom = Convert.ToInt32(form.GetField("BorderBottom"));
				m_designControl.Invalidate();
				m_buttonSave.Enabled = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Sets all four sides to code 1, both in the mask and on the field, and marks the template
		/// changed.
		/// </summary>
		private void OnButtonBorderAll(Object sender, System.EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			try
			{
				FieldList form = new FieldList();
				form.AddField("BorderLeft", "1");
				form.AddField("BorderRight", "1");
				form.AddField("BorderTop", "1");
				form.AddField("BorderBottom", "1");
				m_entryBorder.Fill(form);
				field.BorderLeft = 1;
				field.BorderRight = 1;
				field.BorderTop = 1;
				field.BorderBottom = 1;
				m_designControl.Invalidate();
				m_buttonSave.Enabled = true;
			}
			catch
			{
			}
		}

		private void OnRoundedRectangleChanged(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			try
			{
				field.RoundedRectangle = m_checkRoundedRectangle.Checked;
				
				m_designControl.Invalidate();
				m_buttonSave.Enabled = true;
			}
			catch
			{
			}
		}

		private void OnAlignmentEntryChanged(Object sender, EventArgs e)
		{
			// Clears the mask's Text before the current field is read, so this runs even when no
			// field is selected.
			m_entryAlignment.Text = "";
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			try
			{
				FieldList form = new FieldList();
				m_entryAlignment.Read(form);
				// The combo key is cast straight to TextDrawAlign, so key 2 becomes
				// (TextDrawAlign)2.
				field.Alignment = (TextDrawAlign)Convert.ToInt32(form.GetField("Alignment"));
				m_designControl.Invalidate();
				m_buttonSave.Enabled = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Edits the report-wide default font. The style is built from the report's flags; since
		/// Regular is zero this is their union, so bold plus italic gives Bold|Italic. The chosen
		/// size is rounded half up, 10.5 pt becoming 11 and 10.4 pt becoming 10. The label is
		/// refreshed and the template marked changed.
		/// </summary>
		private void OnDefaultFontClicked(Object sender, EventArgs e)
		{
			FontStyle style = FontStyle.Regular;
			bool bOneAlreadySet = false;
			if (m_report.Bold)
			{
				style = FontStyle.Bold;
				bOneAlreadySet = true;
			}
			if (m_report.Italics)
			{
				if (bOneAlreadySet)
				{
					style |= FontStyle.Italic;
				}
				else
				{
					style = FontStyle.Italic;
				}
				bOneAlreadySet = true;
			}
			if (m_report.Underline)
			{
				if (bOneAlreadySet)
				{
					style |= FontStyle.Underline;
				}
				else
				{
					style = FontStyle.Underline;
				}
				bOneAlreadySet = true;
			}
			if (m_report.Strikeout)
			{
				if (bOneAlreadySet)
				{
					style |= FontStyle.Strikeout;
				}
				else
				{
					style = FontStyle.Strikeout;
				}
				bOneAlreadySet = true;
			}
			Font font = new Font(m_report.FontName, m_report.FontSize, style, GraphicsUnit.Point);
			FontDialog fontDialog = new FontDialog();
			fontDialog.Font = font;
			if (fontDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			m_report.FontName = fontDialog.Font.Name;
			m_report.FontSize = (int)(fontDialog.Font.SizeInPoints + 0.5);
			m_report.Bold = fontDialog.Font.Bold;
			m_report.Italics = fontDialog.Font.Italic;
			m_report.Underline = fontDialog.Font.Underline;
			m_report.Strikeout = fontDialog.Font.Strikeout;
			m_labelDefaultFont.Text = m_rm.GetString("CurrentFont") + ": "
				+ m_report.FontName + " " + m_report.FontSize.ToString();
			m_buttonSave.Enabled = true;
			m_designControl.Invalidate();
		}

		/// <summary>
		/// Same as the default-font dialog but for the current field's own font, used when the
		/// field is in special-font mode.
		/// </summary>
		private void OnSpecialFontClicked(Object sender, EventArgs e)
		{
			TReportField field = m_designControl.ActualField;
			if (field == null)
			{
				return;
			}
			FontStyle style = FontStyle.Regular;
			bool bOneAlreadySet = false;
			if (field.Bold)
			{
				style = FontStyle.Bold;
				bOneAlreadySet = true;
			}
			if (field.Italics)
			{
				if (bOneAlreadySet)
				{
					style |= FontStyle.Italic;
				}
				else
				{
					style = FontStyle.Italic;
				}
				bOneAlreadySet = true;
			}
			if (field.Underline)
			{
				if (bOneAlreadySet)
				{
					style |= FontStyle.Underline;
				}
				else
				{
					style = FontStyle.Underline;
				}
				bOneAlreadySet = true;
			}
			if (field.Strikeout)
			{
				if (bOneAlreadySet)
				{
					style |= FontStyle.Strikeout;
				}
				else
				{
					style = FontStyle.Strikeout;
				}
				bOneAlreadySet = true;
			}
			Font font = new Font(field.FontName, field.FontSize, style, GraphicsUnit.Point);
			FontDialog fontDialog = new FontDialog();
			fontDialog.Font = font;
			if (fontDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			field.FontName = fontDialog.Font.Name;
			field.FontSize = (int)(fontDialog.Font.SizeInPoints + 0.5);
			field.Bold = fontDialog.Font.Bold;
			field.Italics = fontDialog.Font.Italic;
			field.Underline = fontDialog.Font.Underline;
			field.Strikeout = fontDialog.Font.Strikeout;
			m_buttonSave.Enabled = true;
			m_designControl.Invalidate();
		}

		/// <summary>
		/// Writes the Page tab back to the report. Sizes return to tenths of a millimetre with
		/// half-up rounding: 210.0 mm gives 2100, 8.5 in gives 2159. A parse error is shown as a
		/// message, and values assigned before it stay.
		/// </summary>
		private void OnPageEntryChanged(Object sender, EventArgs e)
		{
			FieldList form = new FieldList();
			m_entryPage.Read(form);
			try
			{
				CultureInfo format = Localize.Format;
				double Width = Convert.ToDouble(form.GetField("Width"), format);
				double Height = Convert.ToDouble(form.GetField("Height"), format);
				double Grid = Convert.ToDouble(form.GetField("GridSize"), format);
				// RegionInfo cannot be built from a neutral culture, so for a neutral format the
				// page size and grid are left unchanged while pages and zoom are still applied.
				if(!format.IsNeutralCulture)
				{
					RegionInfo Region = new RegionInfo(format.LCID);
					if (Region.IsMetric)
					{
						m_report.PageWidth = (int)(10.0 * Width + 0.5);
						m_report.PageHeight = (int)(10.0 * Height + 0.5);
						m_report.PageGrid = (int)(10.0 * Grid + 0.5);
					}
					else
					{
						m_report.PageWidth = (int)(254.0 * Width + 0.5);
						m_report.PageHeight = (int)(254.0 * Height + 0.5);
						m_report.PageGrid = (int)(254.0 * Grid + 0.5);
					}
				}
				int iPages = Convert.ToInt32(form.GetField("Pages"));
				m_report.Pages = iPages;
				// Prev/next are shown only for multi-page templates; DisplayPageNumber then sets
				// their enabled state.
				if (iPages > 1)
				{
					m_buttonPrevPage.Show();
					m_buttonNextPage.Show();
				}
				else
				{
					m_buttonPrevPage.Hide();
					m_buttonNextPage.Hide();
				}
				this.DisplayPageNumber();
				m_report.Zoom = Convert.ToInt32(form.GetField("Zoom"));
				m_designControl.Invalidate();
				m_buttonSave.Enabled = true;
			}
			catch (Exception exc)
			{
				MessageBox.Show(Format.Exception(exc));
			}
		}

		private void OnSaveReport(Object sender, EventArgs e)
		{
			// The dirty flag is cleared only when SaveTemplate reports success, so a failed save
			// leaves Save enabled.
			if (m_report.SaveTemplate(m_reportType, m_strDescription))
			{
				m_buttonSave.Enabled = false;
			}
		}

		/// <summary>
		/// Saves the current template as a named backup with identification
		/// "Backup.&lt;number&gt;". Numbers come from existing identifications: with Backup.1 and
		/// Backup.3 present, a new name is saved as Backup.4. If the name matches an existing
		/// backup and the user confirms, that backup's number is reused to overwrite it; declining
		/// shows the dialog again, and cancelling or an empty name ends without saving.
		/// </summary>
		private void OnBackupAs(Object sender, EventArgs e)
		{
			BackupAsDialog dialog = new BackupAsDialog(m_database);
			String templateName;
			int iHighestUserNumber;
			bool bOverwrite;

			while (true)
			{
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				templateName = dialog.TemplateName;
				if (templateName.Length == 0)
				{
					return;
				}
				iHighestUserNumber = 0;
				bOverwrite = false;
				bool bAskAgain = false;
				DB.Report rep = new DB.Report(m_database);
				FieldList fieldList = rep.SavedTemplates();
				for (int i = 0; i < fieldList.Count; i++)
				{
					// Stripping the prefix leaves the number, so "Backup.3" yields 3.
					String strUserNumber = fieldList.GetFieldName(i).Replace("Backup.", String.Empty);
					int iUserNumber = Convert.ToInt32(strUserNumber);
					if (iUserNumber > iHighestUserNumber)
					{
						iHighestUserNumber = iUserNumber;
					}
					if (templateName == fieldList.GetField(i))
					{
						if (!(Error.showQuestion(m_rm, 14005)))
						{
							bAskAgain = true;
							break;
						}
						iHighestUserNumber = iUserNumber;
						bOverwrite = true;
						break;
					}
				}
				if (!bAskAgain)
				{
					break;
				}
			}
			if (!bOverwrite)
			{
				iHighestUserNumber++;
			}
			// Only when not overwriting is the number raised past the highest found.
			if (m_report.SaveTemplateAs("Backup." + iHighestUserNumber.ToString(),
				templateName, m_reportType))
			{
				Error.showInfoText(m_rm, 14006, templateName);
			}
		}

		/// <summary>
		/// Loads a backup chosen by its description into the current template, keeping the
		/// template's own identification. The result is not saved: it is redrawn and Save is
		/// enabled so the user decides whether to keep it.
		/// </summary>
		private void OnRestoreFrom(Object sender, EventArgs e)
		{
			RestoreFromDialog dialog = new RestoreFromDialog(m_database);
			DialogResult result = dialog.ShowDialog();
			if (result != DialogResult.OK)
			{
				return;
			}
			String templateName = dialog.TemplateName;
			if (templateName.Length == 0)
			{
				return;
			}
			DB.Report rep = new DB.Report(m_database);
			FieldList fieldList = rep.SavedTemplates();
			for (int i = 0; i < fieldList.Count; i++)
			{
				if (templateName == fieldList.GetField(i))
				{
					String strIdentification = fieldList.GetFieldName(i);
					m_report.ReadTemplateFrom(strIdentification, m_strTemplate,
						this.m_reportType, this.m_programType, false);
					m_designControl.FindTopLeftField();
					m_designControl.Invalidate();
					m_buttonSave.Enabled = true;
					break;
				}
			}
		}

		/// <summary>
		/// Undo restores the previous snapshot. With snapshots [A, B, C], C being current, iIndex
		/// drops from 3 to 2, clones of B replace the current fields and C is removed, leaving [A,
		/// B]. With one snapshot nothing changes; Undo stays enabled only while more than one
		/// remains.
		/// </summary>
		private void OnUndoClicked(Object sender, EventArgs e)
		{
			int iIndex = m_listReportTemplates.Count;
			if (iIndex > 1)
			{
				iIndex--;
				m_report.ReportFields.Clear();
				foreach (TReportField field in m_listReportTemplates[iIndex - 1])
				{
					m_report.ReportFields.Add((TReportField)field.Clone());
				}
				m_listReportTemplates.RemoveAt(iIndex);
				m_designControl.Invalidate();
				m_modulPanel.Invalidate();
			}
			m_buttonUndo.Enabled = (m_listReportTemplates.Count > 1);
		}

		/// <summary>
		/// Pushes a deep copy of every current field onto the undo history. The first snapshot is
		/// taken in ActivateDesign before the Undo button is created, hence the null check. When
		/// more than 500 snapshots exist, the oldest is dropped, so at most 500 remain.
		/// </summary>
		private void OnReportTemplateChanged(Object sender, EventArgs e)
		{
			TReportFields listReportTemplate = new TReportFields();
			foreach (TReportField field in m_report.ReportFields)
			{
				listReportTemplate.Add((TReportField)field.Clone());
			}
			m_listReportTemplates.Add(listReportTemplate);
			if (m_buttonUndo != null)
			{
				m_buttonUndo.Enabled = (m_listReportTemplates.Count > 1);
			}
			if (m_listReportTemplates.Count > 500)
			{
				m_listReportTemplates.RemoveAt(0);
			}
		}

		private void OnPrintClicked(Object sender, EventArgs e)
		{
			m_report.PrintTemplate();
		}

		private void OnPrevPageClicked(Object sender, EventArgs e)
		{
			// Moves one page back and drops the selection, since the selected field belongs to the
			// old page; DisplayPageNumber enables this button only above page 1, which keeps the
			// page within range.
			m_report.ActualPage = m_report.ActualPage - 1;
			m_designControl.ActualField = null;
			this.DisplayPageNumber();
			m_designControl.Invalidate();
		}

		private void OnNextPageClicked(Object sender, EventArgs e)
		{
			// Moves one page forward; the button is enabled only while the current page is below
			// the page count.
			m_report.ActualPage = m_report.ActualPage + 1;
			m_designControl.ActualField = null;
			this.DisplayPageNumber();
			m_designControl.Invalidate();
		}

		/// <summary>
		/// Refreshes the page controls. For more than one page the buttons are shown and enabled by
		/// position, and both tab titles carry the current page number; otherwise the buttons are
		/// hidden and the titles reset. If the preview tab is selected, the preview is rendered
		/// again for the current page.
		/// </summary>
		private void DisplayPageNumber()
		{
			int iPages = m_report.Pages;
			if (iPages > 1)
			{
				m_buttonPrevPage.Show();
				m_buttonNextPage.Show();
				m_buttonPrevPage.Enabled = m_report.ActualPage > 1;
				m_buttonNextPage.Enabled = m_report.ActualPage < m_report.Pages;
				m_tabEditor.Tabs[0].Text = Localize.GetText(m_rm, "Button.Editor.Text")
					+ " (" + Localize.GetText(m_rm, "Tab.Page.Text") + " " + m_report.ActualPage.ToString() + ")";
				if (m_tabEditor.Tabs.Count > 1)
				{
					m_tabEditor.Tabs[1].Text = Localize.GetText(m_rm, "Button.Preview.Text")
						+ " (" + Localize.GetText(m_rm, "Tab.Page.Text") + " " + m_report.ActualPage.ToString() + ")";
				}
				m_radioTable.Enabled = (this.m_reportType == ReportType.Report);
			}
			else
			{
				m_buttonPrevPage.Hide();
				m_buttonNextPage.Hide();
				m_tabEditor.Tabs[0].Text = Localize.GetText(m_rm, "Button.Editor.Text");
				if (m_tabEditor.Tabs.Count > 1)
				{
					m_tabEditor.Tabs[1].Text = Localize.GetText(m_rm, "Button.Preview.Text");
				}
			}
			if ((m_tabEditor.Tabs.Count > 1) && (m_tabEditor.Tabs[1].Selected))
			{
				m_report.PrintPreview(m_previewControl);
			}
		}

		/// <summary>
		/// Opens the selected template, or does nothing when nothing is selected. The chooser
		/// controls are removed first, and the identification is found by matching the description
		/// in the list for the checked report type. For data sheets the roles are reversed: the
		/// field value is passed as the template and the field name as the description.
		/// </summary>
		private void OnSelectReportClicked(object sender, EventArgs e)
		{
			if (m_listBoxSelect.SelectedIndex < 0)
			{
				return;
			}
			m_modulPanelSelect.Controls.Clear();
			string strSelectedName = (string)(m_listBoxSelect.SelectedItem);
			if (m_radioPrintReport.Checked)
			{
				int i = this.FindIndexOfSelectedEntry(strSelectedName, m_listReport, false);
				ActivateDesign(this.m_listReport.GetFieldName(i), this.m_listReport.GetField(i));
			}
			if (m_radioEntryReport.Checked)
			{
				int i = this.FindIndexOfSelectedEntry(strSelectedName, m_listEntryReport, false);
				ActivateDesign(this.m_listEntryReport.GetFieldName(i), this.m_listEntryReport.GetField(i));
			}
			if (m_radioDataSheet.Checked)
			{
				int i = this.FindIndexOfSelectedEntry(strSelectedName, m_listDataSheet, true);
				ActivateDesign(this.m_listDataSheet.GetField(i), this.m_listDataSheet.GetFieldName(i));
			}
		}

		/// <summary>
		/// Returns the index of the first entry whose name (bUseFieldName) or value equals the
		/// given text; when nothing matches, the result is 0, the first entry.
		/// </summary>
		private int FindIndexOfSelectedEntry(string strSelectedName, FieldList fieldList, bool bUseFieldName)
		{
			int index = 0;
			for (int i = 0; i < fieldList.Count; i++)
			{
				if (bUseFieldName)
				{
					if (fieldList.GetFieldName(i) == strSelectedName)
					{
						index = i;
						break;
					}
				}
				else
				{
					if (fieldList.GetField(i) == strSelectedName)
					{
						index = i;
						break;
					}
				}
			}
			return index;
		}

		/// <summary>
		/// Creates a new template, or copies the selected one when the sender is the Copy button.
		/// The name dialog repeats while the entered name equals the copied one. Print reports get
		/// an identification from the "UserMeasType.NextNumber" counter, default 10000: the first
		/// becomes "MeasureData.10000" and the counter moves to 10001 before the template is
		/// created. Entry forms use the entered name as both identification and description. On
		/// success the designer opens on the new template.
		/// </summary>
		private void OnNewReportClicked(object sender, EventArgs eventArgs)
		{
			bool bCopy = (sender == m_buttonCopy);
			String strIdentification = String.Empty;
			String strOldName = String.Empty;
			SimpleEntry dialog = new SimpleEntry();
			dialog.EmptyAllowed = false;
			String strDescription = String.Empty;
			if (bCopy)
			{
				strOldName = (string)(m_listBoxSelect.SelectedItem);
				dialog.TextEntry = strOldName;
			}
			if (this.m_radioPrintReport.Checked)
			{
				dialog.TextLabel = Localize.GetText(m_rm, "Label.NewReportTemplate.Text");
				while (true)
				{
					if (dialog.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					if (!(dialog.TextEntry == strOldName))
					{
						break;
					}
				}
				Config config = new Config(m_database);
				// The counter and the "UserMeasType.<number>" name entry are written before the
				// template is generated or copied, so the number is used even if that step fails.
				String strID = config.getValueMachine("UserMeasType.NextNumber", "10000");
				config.setValueMachine("UserMeasType." + strID, dialog.TextEntry);
				int iNextID = Convert.ToInt32(strID);
				iNextID++;
				config.setValueMachine("UserMeasType.NextNumber", iNextID.ToString());
				TReport temp = new TReport(m_database);
				strIdentification = "MeasureData." + strID;
				DB.Report dbReport = new DB.Report(m_database);
				if (bCopy)
				{
					int i = this.FindIndexOfSelectedEntry(strOldName, m_listReport, false);
					String source = m_listReport.GetFieldName(i);
					String tempTemplate = dbReport.GetTemplate(source);
					if (!temp.InsertTemplateIntoDatabase(strIdentification, dialog.TextEntry, tempTemplate))
					{
						return;
					}
				}
				else
				{
					if (!temp.GenerateNewTemplate(strIdentification, dialog.TextEntry, this.m_programType))
					{
						return;
					}
				}
				strDescription = dbReport.GetDescription(strIdentification);
			}
			if (this.m_radioEntryReport.Checked)
			{
				dialog.TextLabel = Localize.GetText(m_rm, "Header.NewEntryReport.Text");
				while (true)
				{
					if (dialog.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					if (!(dialog.TextEntry == strOldName))
					{
						break;
					}
				}
				strIdentification = dialog.TextEntry;
				TReport temp = new TReport(m_database);
				if (bCopy)
				{
					int i = this.FindIndexOfSelectedEntry(strOldName, m_listEntryReport, false);

					// Copying an entry form copies its local file and stamps creation and write
					// times with now; a copy failure shows an error and leaves the chooser in
					// place.
					try
					{
						String sourceFile = temp.GetDataEntryFormFileNameLocal(this.m_listEntryReport.GetField(i));
						String destinationFile = temp.GetDataEntryFormFileNameLocal(strIdentification);
						System.IO.File.Copy(sourceFile, destinationFile);
						System.IO.File.SetCreationTime(destinationFile, DateTime.Now);
						System.IO.File.SetLastWriteTime(destinationFile, DateTime.Now);
					}
					catch (System.IO.IOException)
					{
						Error.showError(m_rm, 14023);
						return;
					}
				}
				else
				{
					if (!temp.GenerateNewEntryTemplate(strIdentification))
					{
						return;
					}
				}
				strDescription = strIdentification;
			}
			m_modulPanelSelect.Controls.Clear();
			this.ActivateDesign(strIdentification, strDescription);
		}

		/// <summary>
		/// Deletes the single selected template of the current type after confirmation. Print
		/// reports are identified by the number after the dot, "MeasureData.10003" giving 10003;
		/// numbers below 10000, the start of the user counter, are refused, and deletion removes
		/// the template row, its "UserMeasType" config entry and the list entry.
		/// </summary>
		private void OnDeleteReportClicked(object sender, EventArgs eventArgs)
		{
			if (m_listBoxSelect.SelectedItems.Count != 1)
				return;
			String strDescription = (string)(m_listBoxSelect.SelectedItems[0]);
			DB.Report rep = new DB.Report(m_database);
			if (this.m_reportType == ReportType.Report)
			{
				int iID = -1;
				string strIdentification = String.Empty;
				for (int i = 0; i < m_listReport.Count; i++)
				{
					if (strDescription == m_listReport.GetField(i))
					{
						strIdentification = m_listReport.GetFieldName(i);
						String[] parts = strIdentification.Split(new Char[] { '.' });
						try
						{
							iID = Int32.Parse(parts[1]);
						}
						catch
						{
						}
					}
				}
				if (iID < 0)
				{
					return;
				}
				if (iID < 10000)
				{
					Error.showInfo(m_rm, 14008);
					return;
				}
				if (!(Error.showQuestionText(m_rm, 14009, strDescription)))
				{
					return;
				}
				rep.Delete(strIdentification);
				this.m_database.Delete("Config", "ConfigKey", "UserMeasType." + iID.ToString());
				this.m_listReport.RemoveField(strIdentification);
				this.OnRadioPrintReport(this, EventArgs.Empty);
			}

			else if (this.m_reportType == ReportType.DataEntryForm)
			{
				DB.Measurement measurement = new DB.Measurement(m_database);
				List<String> listFormIdentification = new List<String>();
				string[] FormularIDs = rep.GetAllFormsWithThisTemplate(strDescription);
				foreach (string FormularID in FormularIDs)
				{
					foreach (String measurementID in measurement.GetAllMeasurementsWithThisForm(FormularID))
					{
						listFormIdentification.Add(measurementID);
					}
				}
				if (!(Error.showQuestionText(m_rm, 14009, strDescription)))
				{
					return;
				}
				if (listFormIdentification.Count > 0)
				{
					if (!(Error.showQuestionText(m_rm, 14024, listFormIdentification.Count.ToString())))
					{
						return;
					}
				}
				foreach (String measurementID in listFormIdentification)
				{
					measurement.RemoveFormularID(measurementID);
				}
				foreach (string FormularID in FormularIDs)
				{
					m_database.Delete("Formular", "FormularID", FormularID);
				}
				TReport temp = new TReport(m_database);
				try
				{
					System.IO.File.Delete(temp.GetDataEntryFormFileNameLocal(strDescription));
					this.m_listEntryReport.RemoveField(strDescription);
					this.OnRadioEntryReport(this, EventArgs.Empty);
				}
				catch (System.IO.IOException)
				{
					Error.showError(m_rm, 14025);
				}
			}
		}

		/// <summary>
		/// Renames a print-report template. The identification is found by description and its
		/// number must be 10000 or more, as in delete; the new name goes to the report description,
		/// the "UserMeasType.&lt;number&gt;" config entry and the list, which is then refreshed.
		/// </summary>
		private void OnRenameReportClicked(object sender, EventArgs eventArgs)
		{
			if (m_listBoxSelect.SelectedItems.Count != 1)
				return;
			String strDescription = (string)(m_listBoxSelect.SelectedItems[0]);
			int iID = -1;
			String strIdentification = String.Empty;
			for (int i = 0; i < m_listReport.Count; i++)
			{
				if (strDescription == m_listReport.GetField(i))
				{
					strIdentification = m_listReport.GetFieldName(i);
					String[] parts = strIdentification.Split(new Char[] { '.' });
					try
					{
						iID = Int32.Parse(parts[1]);
					}
					catch
					{
					}
				}
			}
			if (iID < 0)
			{
				return;
			}
			if (iID < 10000)
			{
				Error.showInfo(m_rm, 14018);
				return;
			}
			SimpleEntry dialog = new SimpleEntry();
			dialog.EmptyAllowed = false;
			dialog.TextEntry = strDescription;
			dialog.TextLabel = Localize.GetText(m_rm, "Label.RenameReportTemplate.Text");
			if (dialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			String strNewDescription = dialog.TextEntry;
			DB.Report rep = new DB.Report(m_database);
			rep.UpdateDescription(strIdentification, strNewDescription);
			Config config = new Config(m_database);
			config.setValueMachine("UserMeasType." + iID.ToString(), strNewDescription);
			this.m_listReport.SetField(strIdentification, strNewDescription);
			this.OnRadioPrintReport(this, EventArgs.Empty);
		}

		/// <summary>
		/// Fits the list box to the panel, leaving 60 px below for the button row at 40 px above
		/// the bottom edge; the buttons are chained left to right, 15 px apart.
		/// </summary>
		private void ResizeSelectHandler()
		{
			m_listBoxSelect.Width = m_modulPanelSelect.Width - 25;
			m_listBoxSelect.Height = m_modulPanelSelect.Height - m_listBoxSelect.Top - 60;
			m_buttonSelect.Location = new Point(10, m_modulPanelSelect.Height - 40);
			m_buttonNew.Left = m_buttonSelect.Right + 15;
			m_buttonNew.Top = m_buttonSelect.Top;
			m_buttonCopy.Left = m_buttonNew.Right + 15;
			m_buttonCopy.Top = m_buttonNew.Top;
			m_buttonDelete.Left = m_buttonCopy.Right + 15;
			m_buttonDelete.Top = m_buttonCopy.Top;
			m_buttonRename.Left = m_buttonDelete.Right + 15;
			m_buttonRename.Top = m_buttonNew.Top;
		}

		private void OnResizeSelect(object sender, EventArgs e)
		{
			this.ResizeSelectHandler();
		}

		/// <summary>
		/// Switching to the preview disables the Page and Field property tabs, resizes the preview
		/// to its page and renders it; switching back to the editor re-enables them.
		/// </summary>
		private void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			if (e.Tab.Key == "Editor")
			{
				m_tabPagePage.Enabled = true;
				m_tabPageField.Enabled = true;
			}

			if (e.Tab.Key == "Preview")
			{
				OnResize(this, EventArgs.Empty);
				m_tabPagePage.Enabled = false;
				m_tabPageField.Enabled = false;
				m_report.PrintPreview(m_previewControl);
			}
		}

		private ResourceManager m_rm;
		private DB.Database m_database;
		protected ProgramType m_programType;
		protected bool m_hasComplianceTest;
		/// <summary>
		/// Measure type chosen by the host; -1 means none, which disables the module in PrintReport
		/// mode.
		/// </summary>
		private int m_iMeasureType;
		private TRadioButton m_radioPrintReport;
		private TRadioButton m_radioEntryReport;
		private TRadioButton m_radioDataSheet;
		private TListBox m_listBoxSelect;
		/// <summary>
		/// Print-report templates: field name is the identification, field value the description
		/// shown in the chooser.
		/// </summary>
		private FieldList m_listReport;
		private FieldList m_listEntryReport;
		/// <summary>
		/// Data sheets are listed and looked up by field name, with the field value used as the
		/// template identification.
		/// </summary>
		private FieldList m_listDataSheet;
		/// <summary>
		/// Type of the template being chosen or edited; set by the chooser radios and read
		/// throughout ActivateDesign and the save, backup and restore calls.
		/// </summary>
		private ReportType m_reportType;
		private TButtonX m_buttonNew;
		private TButtonX m_buttonDelete;
		private TButtonX m_buttonRename;
		private TButtonX m_buttonSelect;
		private TButtonX m_buttonCopy;
		private Panel m_parentPanel;
		/// <summary>
		/// True between ActivateDesign and Deactivate; tells Deactivate whether designer controls
		/// must be torn down.
		/// </summary>
		private Boolean m_bDesignerActive;
		private Panel m_modulPanelSelect;
		private Panel m_modulPanel;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControl;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabEditor;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPagePage;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageField;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageFont;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageBorder;
		private TReport m_report;
		/// <summary>
		/// Undo history of cloned field lists, oldest first, capped at 500 entries.
		/// </summary>
		private List<TReportFields> m_listReportTemplates;
		private TDesignControl m_designControl;
		private PrintPreviewControl m_previewControl;
		private TEntryMask m_entryPage;
		private TEntryMask m_entryBorder;
		private TButtonX m_buttonBorderAll;
		private TCheckBox m_checkRoundedRectangle;
		private TEntryMask m_entryAlignment;
		private TButtonX m_buttonDefaultFont;
		private TRadioButton m_radioText;
		private TRadioButton m_radioField;
		private TRadioButton m_radioGraphics;
		private TRadioButton m_radioLogo;
		private TRadioButton m_radioChart;
		private TRadioButton m_radioTable;
		private TRadioButton m_radioEntry;
		private TRadioButton m_radioCheckBox;
		private TRadioButton m_radioButton;
		/// <summary>
		/// Vertical position below the last field-kind radio, where the detail panels are placed.
		/// </summary>
		private int m_iTopPanel;
		private Panel m_panelText;
		private Panel m_panelField;
		private Panel m_panelGraphics;
		private Panel m_panelLogo;
		private Panel m_panelChart;
		private Panel m_panelTable;
		private Panel m_panelEntry;
		private Panel m_panelCheckBox;
		private Panel m_panelButton;
		private TTextBox m_textStatic;
		private TTextBox m_textChart;
		private TTextBox m_comboData;
		private TButtonX m_buttonData;
		private TComboBox m_comboEntryType;
		private TTextBox m_textEntry;
		private TTextBox m_textEntryHint;
		private TCheckBox m_checkRequired;
		private TCheckBox m_checkConditionRequired;
		private TTextBox m_textConditionRequired;
		private TCheckBox m_checkConditionRadioRequired;
		private TTextBox m_textConditionRadioRequired;
		private TLabel m_labelMinValue;
		private TTextBox m_textMinValue;
		private TLabel m_labelMaxValue;
		private TTextBox m_textMaxValue;
		private TTextBox m_textCheckBox;
		private TTextBox m_textCheckBoxHint;
		private TCheckBox m_checkGroupRequired;
		private TButtonX m_buttonGraphics;
		private ComboBox m_comboTableArea;
		private ComboBox m_comboTableRange;
		private ComboBox m_comboTableType;
		private TCheckBox m_checkCopyEntry;
		private TCheckBox m_checkCopyCheck;
		private TLabel m_labelCheckBoxGroup;
		private TTextBox m_textCheckBoxGroup;
		private TTextBox m_textButton;
		private TTextBox m_textButtonHint;
		private Label m_labelDefaultFont;
		private TRadioButton m_radioStandardFont;
		private TRadioButton m_radioSpecialFont;
		private TRadioButton m_radioBarcode;
		private TRadioButton m_radioCrossBox;
		private TButtonX m_buttonSpecialFont;
		private TColorButton m_colorButton;
		private TColorButton m_colorBackButton;
		private string m_strTemplate;
		private string m_strDescription;
		/// <summary>
		/// Tallest detail-panel content; the shared panel height is this plus 10.
		/// </summary>
		private int m_iHeightPanel;
		private TInfoBox m_infoField;
		/// <summary>
		/// Its Enabled state is the unsaved-changes flag for the whole designer.
		/// </summary>
		private TButtonX m_buttonSave;
		private TButtonX m_buttonBackup;
		private TButtonX m_buttonRestore;
		private TButtonX m_buttonPrint;
		private TButtonX m_buttonUndo;
		private TButtonX m_buttonPrevPage;
		private TButtonX m_buttonNextPage;
		/// <summary>
		/// Compared with "DataSheetDesigner" in Activate to open a data sheet without showing the
		/// chooser.
		/// </summary>
		private string m_strModulName;
	}
}
