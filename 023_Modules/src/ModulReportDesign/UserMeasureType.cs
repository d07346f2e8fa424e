/*
 * Provides a module panel in the logger evaluation program for managing measurement types. It
 * lists system types (IDs below 10000) and user types (IDs 10000 and up), and shows tab pages for
 * the selected type: logger program, user input fields with formulas, formula builder columns,
 * measure ranges and report template. Activate builds every control and Deactivate disposes them,
 * so the two must be called in pairs. Selecting a list entry stores the ID in m_iMeasureType,
 * reports it through OnMeasureTypeChanged and refreshes every tab page through UpdateTabPages and
 * OnTabPagesChanged. All per-type settings are read from and written to Config entries keyed by
 * the type ID. The private XML readers turn logger program XML into a FieldList or an array of
 * phases.
 */
using System;
using System.Drawing;
using System.Data;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Vista;
using DalmeRex;
using BrateVan;
using NumericUpDown = Obbera.UI.Controls.TNumericUpDown;

namespace Obbera.Modul.ReportDesign 
{
	public partial class UserMeasureType : Interface
	{
		/// <summary>
		/// One phase of an online logger program as filled by FillFromXMLOnline; any field whose
		/// XML element is missing keeps its default of zero or null.
		/// </summary>
		private struct OnlineLoggerPhase
		{
			public string Description;
			public int Duration;
			public int Phase;
			public int Cycle;
			public string Channel;
			public int Condition;
			public float Limit;
		}

		// Konstanten
		private const int MaxPhases = 12;
		/// <summary>
		/// Number of user value rows on the user values tab. OnResize also uses this value as the
		/// pixel distance of each button row from the bottom of its tab, and FillFromXML350 uses it
		/// as the default gas time.
		/// </summary>
		private const int NumberOfInputFields = 60;

		// private Variablen Allgemein
		private ResourceManager m_rm;
		/// <summary>
		/// Set in Activate and passed to every Config created in this class, so no handler may run
		/// before Activate.
		/// </summary>
		private DalmeRex.Database m_database;
		private SydaTia.ProgramType m_programType;
		/// <summary>
		/// ID of the selected measurement type: -1 means none, below 10000 a system type, 10000 and
		/// above a user type.
		/// </summary>
		private int m_iMeasureType;
		private Panel m_modulPanel;
        private TDataList m_dataListSelect;
        private TButtonX m_buttonDelete;
		private TButtonX m_buttonNew;
		private TButtonX m_buttonExport;
		private TButtonX m_buttonImport;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControlSelect;
		private TInfoBox m_infoSelect;

		// private Variablen fuer Anzeigeliste
		private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControlDisplay;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageLoggerProgramm;
		private TInfoBox m_infoLoggerProgramm;
		private Panel m_panelLoggerProgramm;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageFormulaBuilder;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageUserValues;
		private Panel m_panelUserValues;
		private Label m_labelText;
		/// <summary>
		/// m_textFields, m_textNames, m_textFormula, m_buttonChangeFormula and m_iPrecision are
		/// parallel arrays: index i describes the same row in each.
		/// </summary>
		private TTextBox[] m_textFields;
		private TTextBox[] m_textNames;
		private TTextBox[] m_textFormula;
		private TButtonX[] m_buttonChangeFormula;
		/// <summary>
		/// Decimal precision per row, set by FormulaDialog and saved as the fourth value of each
		/// row group in the InputFields entry.
		/// </summary>
		private int[] m_iPrecision;
		private TButtonX m_buttonSaveUserValues;
		private TButtonX m_buttonHelp;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageMeasureRanges;
		private TRadioButton m_radioUserRanges;
		private TRadioButton m_radioDefaultRanges;
		private Label m_labelFirstLine;
		private Label m_labelCount;
		private Label m_labelRange1;
		private Label m_labelRange2;
		private Label m_labelRange3;
		private System.Windows.Forms.NumericUpDown m_numericStart1;
		private System.Windows.Forms.NumericUpDown m_numericStart2;
		private System.Windows.Forms.NumericUpDown m_numericStart3;
		private System.Windows.Forms.NumericUpDown m_numericCount1;
		private System.Windows.Forms.NumericUpDown m_numericCount2;
		private System.Windows.Forms.NumericUpDown m_numericCount3;
		private TButtonX m_buttonSaveRanges;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageReportDesigner;
		private TButtonX m_buttonEditLoggerProgramm;
		private TDisplayList m_displayLoggerProgramm;
		private TButtonX m_buttonEditFormulaBuilder;
        private TDataList m_dataListFormula;
		private TDesignControl m_designControl;
		private TInfoBox m_infoReportDesigner;
		private TButtonX m_buttonEditReportDesigner;

		// private Variablen update ListBox
		private bool m_bUpdateList;

		/// <summary>
		/// Maps type IDs (field names) to display names (field values); rebuilt on every FillList.
		/// </summary>
		FieldList m_translateType;

		#region Konstruktor und Methoden des Interface für den Test

		public UserMeasureType() : base()
		{
			m_translateType = null;
			m_iMeasureType = -1;
			m_bUpdateList = false;
			// All texts and the bitmap come from this resource set, so resource keys used below
			// must exist there.
			m_rm = new ResourceManager("Obbera.Modul.ReportDesign.ModulReportDesign", this.GetType().Assembly);
		}

		/// <summary>
		/// The module is offered only when the user has a change right and the caller is the logger
		/// evaluation program; every other combination returns false.
		/// </summary>
		public override bool ShowModul(SydaTia.ProgramType programType, UserRights userRights, DalmeRex.Config config)
		{
			// Stored before the checks, so the program type is kept even when the module is
			// refused.
			m_programType = programType;	// Window-Typ des Aufrufers
			if ((userRights & UserRights.UserRights_change) == UserRights.UserRights_none)
			{
				return false;
			}
			if (programType != SydaTia.ProgramType.ProgramLoggerEvaluation)
			{
				return false;
			}
			return true;
		}

		public override string GetCategory()
		{
			return m_rm.GetString("CategoryMeasureTypes");
		}

		public override string GetName()
		{
			return SydaTia.Localize.GetText(m_rm, "NameManageMeasureTypes");
		}

		public override int GetIndex()
		{
			return (int)ModulIndex.ModulIndex_UserMeasType;
		}

        public override Bitmap GetBitmap()
		{
			return (Bitmap)m_rm.GetObject("UserMeasTypesBitmap");
		}

		/// <summary>
		/// Preselects a type; FillList later searches the list for this ID and selects its row.
		/// </summary>
		public override void SetActualMeasureType(int iMeasureType)
		{
			m_iMeasureType = iMeasureType;
		}

		/// <summary>
		/// Builds both tab controls and all their pages, lays them out, fills the type list and
		/// shows everything. Always returns 0.
		/// </summary>
		public override int Activate(Panel panel, Database dataBase)
		{
			m_database = dataBase;
			// Layout stays suspended until the matching ResumeLayout at the end, so the many
			// control additions are laid out once.
			panel.SuspendLayout();
			m_modulPanel = panel;

			OnModulHeader(SydaTia.Localize.GetText(m_rm, "HeaderManageMeasureTypes"));

			// TabControl-Liste
			m_tabControlSelect = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			m_tabControlSelect.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;
			m_tabControlSelect.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixed;
			m_modulPanel.Controls.Add(m_tabControlSelect);
			// Both tab controls stay hidden until FillList has run and are shown near the end of
			// Activate.
			m_tabControlSelect.Hide();

			Infragistics.Win.UltraWinTabControl.UltraTabPageControl tabPageSelect;
			tabPageSelect = UTTabPage.AddPage(m_rm, m_tabControlSelect, "TabPage.MeasureTypes.Text", string.Empty);

			m_dataListSelect = new TDataList();
			m_dataListSelect.MultiSelect = false;
			// The third column holds the type ID with width 0, so it is hidden; handlers read it
			// as SubItems[2], which depends on this column order.
			m_dataListSelect.AddColumn(m_rm, "Name", -45, "Name", TColumnOrder.None);
			m_dataListSelect.AddColumn(m_rm, "SystemUser", -45, "SystemUser", TColumnOrder.None);
			m_dataListSelect.AddColumn(m_rm, "ID", 0, "ID", TColumnOrder.OrderAscendant_Number);
			m_dataListSelect.OrderColumn = "Name";
			m_dataListSelect.SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);
			tabPageSelect.Controls.Add(m_dataListSelect);

			m_infoSelect = new TInfoBox();
			m_infoSelect.Text = SydaTia.Localize.GetText(m_rm, "Infobox.MeasureTypes1.Text") + System.Environment.NewLine
				+ SydaTia.Localize.GetText(m_rm, "Infobox.MeasureTypes2.Text");
			tabPageSelect.Controls.Add(m_infoSelect);

            m_buttonNew = new TButtonX(m_rm, "NewMeasType");
			m_buttonNew.Click += new EventHandler(OnNewClicked);
			tabPageSelect.Controls.Add(m_buttonNew);

            m_buttonDelete = new TButtonX(m_rm, "DeleteMeasType");
			// Delete and Export start disabled; UpdateTabPages enables them only for user types.
			m_buttonDelete.Enabled = false;
			m_buttonDelete.Click += new EventHandler(OnDeleteClicked);
			tabPageSelect.Controls.Add(m_buttonDelete);

            m_buttonExport = new TButtonX(m_rm, "Export");
			m_buttonExport.Enabled = false;
			m_buttonExport.Click += new EventHandler(OnExportClicked);
			tabPageSelect.Controls.Add(m_buttonExport);

            m_buttonImport = new TButtonX(m_rm, "Import");
			m_buttonImport.Enabled = true;
			m_buttonImport.Click += new EventHandler(OnImportClicked);
			tabPageSelect.Controls.Add(m_buttonImport);

			// TabControl-Anzeigeliste
			m_tabControlDisplay = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			m_tabControlDisplay.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.VisualStudio2005;
			m_tabControlDisplay.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixed;
			m_modulPanel.Controls.Add(m_tabControlDisplay);
			m_tabControlDisplay.Hide();

			// Tab-Page Logger-Programme
			m_tabPageLoggerProgramm = UTTabPage.AddPage(m_rm, m_tabControlDisplay, "TabPage.LoggerProgramme.Text", string.Empty);
			m_panelLoggerProgramm = new Panel();
			m_panelLoggerProgramm.BackColor = Color.Transparent;
			m_panelLoggerProgramm.AutoScroll = true;
			m_tabPageLoggerProgramm.Controls.Add(m_panelLoggerProgramm);
			m_displayLoggerProgramm = new TDisplayList();
			m_displayLoggerProgramm.Left = 10;
			m_displayLoggerProgramm.Top = 10;
			m_panelLoggerProgramm.Controls.Add(m_displayLoggerProgramm);

			m_infoLoggerProgramm = new TInfoBox();
			m_infoLoggerProgramm.Text = SydaTia.Localize.GetText(m_rm, "Infobox.LoggerUser.Text");
			m_tabPageLoggerProgramm.Controls.Add(m_infoLoggerProgramm);

            m_buttonEditLoggerProgramm = new TButtonX(m_rm, "Edit");
			m_buttonEditLoggerProgramm.Enabled = false;
			m_buttonEditLoggerProgramm.Click += new EventHandler(this.OnEditLoggerProgramm);
			m_tabPageLoggerProgramm.Controls.Add(m_buttonEditLoggerProgramm);

			// Tab-Page User-Values
			m_tabPageUserValues = UTTabPage.AddPage(m_rm, m_tabControlDisplay, "Tab.UserValues.Text", string.Empty);
			m_panelUserValues = new Panel();
			m_panelUserValues.BackColor = Color.Transparent;
			m_panelUserValues.AutoScroll = true;
			m_tabPageUserValues.Controls.Add(m_panelUserValues);
			m_labelText = new TLabel(SydaTia.Localize.GetText(m_rm, "Label.UserValuesText.Text"), 10, 10);
			m_tabPageUserValues.Controls.Add(m_labelText);

			TLabel labelInput = new TLabel(SydaTia.Localize.GetText(m_rm, "Label.UserValuesName.Text"), 10, 10);
			m_tabPageUserValues.Controls.Add(labelInput);

			TLabel labelFormula = new TLabel(SydaTia.Localize.GetText(m_rm, "Label.UserValuesFormula.Text"), 10, 10);
			m_tabPageUserValues.Controls.Add(labelFormula);

			m_textFields = new TTextBox[NumberOfInputFields];
			m_textNames = new TTextBox[NumberOfInputFields];
			m_textFormula = new TTextBox[NumberOfInputFields];
			m_buttonChangeFormula = new TButtonX[NumberOfInputFields];
			m_iPrecision = new int[NumberOfInputFields];
			string strField = SydaTia.Localize.GetText(m_rm, "Label.Field.Text");
			int iLeft = 10;
			// Builds one row per input field. Each row sits 10 pixels below the previous one, and
			// the text column's left edge is fixed from the width of the first row's label.
			for (int i=0; i<NumberOfInputFields; i++)
			{
				TLabel labelField = new TLabel((i+1).ToString() + ". " + strField, 10, 10);
				labelField.BackColor = Color.Transparent;
				m_panelUserValues.Controls.Add(labelField);

				m_textFields[i] = new TTextBox();
				if (i == 0)
				{
					// Only the first label sets the column position; for i=0 the row starts at the
					// top of the scroll panel.
					iLeft = labelField.Right + 10;
					m_textFields[0].Top = 0;
				}
				else
				{
					m_textFields[i].Top = m_textFields[i-1].Bottom + 10;
				}
				labelField.Top = m_textFields[i].Top + 2;
				m_textFields[i].Left = iLeft;
				m_textFields[i].Width = 150;
				// Any edit to a field value makes the user values savable.
				m_textFields[i].TextChanged += new EventHandler(OnUserValueChanged);
				m_panelUserValues.Controls.Add(m_textFields[i]);

				m_textNames[i] = new TTextBox();
				m_textNames[i].ReadOnly = true;
				// Row names are fixed as VAR0 to VAR59 and read-only; UpdateUserValues finds a row
				// by matching a stored name against these texts.
				m_textNames[i].Text = "VAR" + i.ToString();
				m_textNames[i].Left = m_textFields[i].Right + 15;
				m_textNames[i].Top = m_textFields[i].Top;
				m_textNames[i].Width = 80;
				m_panelUserValues.Controls.Add(m_textNames[i]);

				m_textFormula[i] = new TTextBox();
				m_textFormula[i].ReadOnly = true;
				m_textFormula[i].Left = m_textNames[i].Right + 15;
				m_textFormula[i].Top = m_textFields[i].Top;
				m_textFormula[i].Width = 200;
				m_panelUserValues.Controls.Add(m_textFormula[i]);

				m_buttonChangeFormula[i] = new TButtonX(m_rm, "ChangeFormula");
				m_buttonChangeFormula[i].Left = m_textFormula[i].Right + 15;
				m_buttonChangeFormula[i].Top = m_textFields[i].Top;
				m_buttonChangeFormula[i].Click += new EventHandler(OnButtonChangeFormulaClicked);
				m_panelUserValues.Controls.Add(m_buttonChangeFormula[i]);

				m_iPrecision[i] = 0;
			}
			// Header labels are placed after the loop because the column positions are known only
			// once the first row exists.
			m_labelText.Left = iLeft + 10;
			labelInput.Left = m_textNames[0].Left + 10;
			labelFormula.Left = m_textFormula[0].Left + 10;

			m_buttonSaveUserValues = new TButtonX(m_rm, "SaveUserValues");
			m_buttonSaveUserValues.Left = 10;
			m_buttonSaveUserValues.Enabled = false;
			m_buttonSaveUserValues.Click += new EventHandler(OnButtonSaveUserValuesClicked);
			m_tabPageUserValues.Controls.Add(m_buttonSaveUserValues);

            m_buttonHelp = new TButtonX(m_rm, "Help");
			m_buttonHelp.Left = 10;
			m_buttonHelp.Click += new EventHandler(this.OnHelpClicked);
			m_tabPageUserValues.Controls.Add(m_buttonHelp);

			// Tab Page Formulaeditor
			m_tabPageFormulaBuilder = UTTabPage.AddPage(m_rm, m_tabControlDisplay, "TabPage.FormulaBuilder.Text", string.Empty);
			m_dataListFormula = new TDataList();
			m_dataListFormula.MultiSelect = false;
			m_dataListFormula.AddColumn(m_rm, "Column", -20, "Column", TColumnOrder.None);
			m_dataListFormula.AddColumn(m_rm, "Formula", -78, "Formula", TColumnOrder.None);
			m_dataListFormula.OrderColumn = "Name";
			m_tabPageFormulaBuilder.Controls.Add(m_dataListFormula);

            m_buttonEditFormulaBuilder = new TButtonX(m_rm, "Edit");
			m_buttonEditFormulaBuilder.Enabled = false;
			m_buttonEditFormulaBuilder.Click += new EventHandler(this.OnEditFormulaBuilder);
			m_tabPageFormulaBuilder.Controls.Add(m_buttonEditFormulaBuilder);

			// Tab Page Messbereiche
			m_tabPageMeasureRanges = UTTabPage.AddPage(m_rm, m_tabControlDisplay, "TabPage.MeasureRanges.Text", string.Empty);
			m_radioUserRanges = new TRadioButton();
			m_radioUserRanges.Text = SydaTia.Localize.GetText(m_rm, "Radio.UserRanges.Text");
			m_radioUserRanges.Left = 10;
			m_radioUserRanges.Top = 10;
			m_radioUserRanges.Width = 400;
			m_radioUserRanges.CheckedChanged += new EventHandler(OnMeasureRangeChanged);
			// Each radio button has two handlers: one enables Save, the other enables or disables
			// the number boxes.
			m_radioUserRanges.CheckedChanged += new EventHandler(this.OnMeasureRadioChanged);
			m_tabPageMeasureRanges.Controls.Add(m_radioUserRanges);

			m_radioDefaultRanges = new TRadioButton();
			m_radioDefaultRanges.Text = SydaTia.Localize.GetText(m_rm, "Radio.DefaultRanges.Text");
			m_radioDefaultRanges.Left = 10;
			m_radioDefaultRanges.Top = m_radioUserRanges.Bottom + 8;
			m_radioDefaultRanges.Width = 400;
			m_radioDefaultRanges.CheckedChanged += new EventHandler(OnMeasureRangeChanged);
			m_radioDefaultRanges.CheckedChanged += new EventHandler(this.OnMeasureRadioChanged);
			m_tabPageMeasureRanges.Controls.Add(m_radioDefaultRanges);

			m_labelFirstLine = new TLabel(SydaTia.Localize.GetText(m_rm, "Label.FirstLine.Text"), 10, m_radioDefaultRanges.Bottom + 20);
			m_tabPageMeasureRanges.Controls.Add(m_labelFirstLine);

			m_labelCount = new TLabel(SydaTia.Localize.GetText(m_rm, "Label.Count.Text"), 10, m_radioDefaultRanges.Bottom + 20);
			m_tabPageMeasureRanges.Controls.Add(m_labelCount);

			m_labelRange1 = new TLabel(SydaTia.Localize.GetText(m_rm, "Label.TableRange1.Text"), 10, m_labelFirstLine.Bottom + 10);
			m_tabPageMeasureRanges.Controls.Add(m_labelRange1);

			m_labelRange2 = new TLabel(SydaTia.Localize.GetText(m_rm, "Label.TableRange2.Text"), 10, m_labelRange1.Bottom + 10);
			m_tabPageMeasureRanges.Controls.Add(m_labelRange2);

			m_labelRange3 = new TLabel(SydaTia.Localize.GetText(m_rm, "Label.TableRange3.Text"), 10, m_labelRange2.Bottom + 10);
			m_tabPageMeasureRanges.Controls.Add(m_labelRange3);

			int iLeft1 = m_labelRange1.Right + 15;
			m_labelFirstLine.Left = iLeft1;
			m_numericStart1 = new NumericUpDown();
			m_numericStart1.Left = iLeft1;
			m_numericStart1.Top = m_labelRange1.Top - 2;
			m_numericStart1.Width = 100;
			// Start lines are shown counted from 1; OnButtonSaveRangesClicked subtracts 1 before
			// storing and UpdateMeasureRanges adds it back.
			m_numericStart1.Minimum = 1;
			m_numericStart1.Maximum = 1000000;
			m_numericStart1.ValueChanged += new EventHandler(OnMeasureRangeChanged);
			m_tabPageMeasureRanges.Controls.Add(m_numericStart1);

			m_numericStart2 = new NumericUpDown();
			m_numericStart2.Left = iLeft1;
			m_numericStart2.Top = m_labelRange2.Top - 2;
			m_numericStart2.Width = 100;
			m_numericStart2.Minimum = 1;
			m_numericStart2.Maximum = 1000000;
			m_numericStart2.ValueChanged += new EventHandler(OnMeasureRangeChanged);
			m_tabPageMeasureRanges.Controls.Add(m_numericStart2);

			m_numericStart3 = new NumericUpDown();
			m_numericStart3.Left = iLeft1;
			m_numericStart3.Top = m_labelRange3.Top - 2;
			m_numericStart3.Width = 100;
			m_numericStart3.Minimum = 1;
			m_numericStart3.Maximum = 1000000;
			m_numericStart3.ValueChanged += new EventHandler(OnMeasureRangeChanged);
			m_tabPageMeasureRanges.Controls.Add(m_numericStart3);

			int iLeft2 = m_numericStart1.Right + 15;
			m_labelCount.Left = iLeft2;
			m_numericCount1 = new NumericUpDown();
			m_numericCount1.Left = iLeft2;
			m_numericCount1.Top = m_labelRange1.Top - 2;
			m_numericCount1.Width = 100;
			// A count of 0 is allowed, which is also the value set when no ranges are stored.
			m_numericCount1.Minimum = 0;
			m_numericCount1.Maximum = 1000000;
			m_numericCount1.ValueChanged += new EventHandler(OnMeasureRangeChanged);
			m_tabPageMeasureRanges.Controls.Add(m_numericCount1);

			m_numericCount2 = new NumericUpDown();
			m_numericCount2.Left = iLeft2;
			m_numericCount2.Top = m_labelRange2.Top - 2;
			m_numericCount2.Width = 100;
			m_numericCount2.Minimum = 0;
			m_numericCount2.Maximum = 1000000;
			m_numericCount2.ValueChanged += new EventHandler(OnMeasureRangeChanged);
			m_tabPageMeasureRanges.Controls.Add(m_numericCount2);

			m_numericCount3 = new NumericUpDown();
			m_numericCount3.Left = iLeft2;
			m_numericCount3.Top = m_labelRange3.Top - 2;
			m_numericCount3.Width = 100;
			m_numericCount3.Minimum = 0;
			m_numericCount3.Maximum = 1000000;
			m_numericCount3.ValueChanged += new EventHandler(OnMeasureRangeChanged);
			m_tabPageMeasureRanges.Controls.Add(m_numericCount3);

			m_buttonSaveRanges = new TButtonX(m_rm, "SaveRanges");
			m_buttonSaveRanges.Left = 10;
			m_buttonSaveRanges.Enabled = false;
			m_buttonSaveRanges.Click += new EventHandler(OnButtonSaveRangesClicked);
			m_tabPageMeasureRanges.Controls.Add(m_buttonSaveRanges);

			// Tab Page Report-Designer
			m_tabPageReportDesigner = UTTabPage.AddPage(m_rm, m_tabControlDisplay, "TabPage.ReportDesigner.Text", string.Empty);
			m_designControl = new TDesignControl(m_database);
			m_designControl.EditEnabled = false;
			m_tabPageReportDesigner.Controls.Add(m_designControl);

			m_infoReportDesigner = new TInfoBox();
			m_infoReportDesigner.Text = SydaTia.Localize.GetText(m_rm, "Infobox.NoReport.Text");
			m_tabPageReportDesigner.Controls.Add(m_infoReportDesigner);

            m_buttonEditReportDesigner = new TButtonX(m_rm, "Edit");
			m_buttonEditReportDesigner.Enabled = false;
			m_buttonEditReportDesigner.Click += new EventHandler(this.OnEditReportDesigner);
			m_tabPageReportDesigner.Controls.Add(m_buttonEditReportDesigner);

			// Format der ControlDisplay korrigieren
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			// Unless the configuration is one of the three variants checked here, only the report
			// designer tab stays visible and it is selected.
			if (!config.IsObbera330 && !config.IsObbera350 && !config.IsObbera350_2010)
			{
				m_tabPageLoggerProgramm.Tab.Visible = false;
				m_tabPageFormulaBuilder.Tab.Visible = false;
				m_tabPageMeasureRanges.Tab.Visible = false;
				m_tabPageUserValues.Tab.Visible = false;
				m_tabPageReportDesigner.Tab.Selected = true;
			}

			// Lays out once by hand before subscribing, so the first layout does not depend on a
			// resize event.
			OnResize(this, null);
			m_modulPanel.Resize += new EventHandler(this.OnResize);
			// Any tab change reloads all tab pages through OnTabPagesChanged.
			m_tabControlDisplay.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(this.OnTabPagesChanged);

			// FillList may select a row and so trigger the first tab update before the controls
			// are shown.
			FillList();
			m_tabControlSelect.Show();
			m_tabControlDisplay.Show();

			m_dataListSelect.Focus();
			panel.ResumeLayout();
			return 0;
		}

		/// <summary>
		/// Tears down everything Activate built. m_bUpdateList is true while controls are cleared
		/// so that selection events fired during teardown are ignored, and it is reset before
		/// returning.
		/// </summary>
		public override bool Deactivate()
		{
			m_bUpdateList = true;
			m_modulPanel.Resize -= new EventHandler(this.OnResize);
			m_tabControlSelect.Tabs.Clear();
			m_tabControlSelect.Dispose();
			m_tabControlSelect = null;
			m_tabControlDisplay.Tabs.Clear();
			m_tabControlDisplay.Dispose();
			m_tabControlDisplay = null;
			m_tabPageLoggerProgramm = null;
			m_tabPageFormulaBuilder = null;
			m_tabPageReportDesigner = null;
			m_tabPageUserValues = null;
			m_tabPageMeasureRanges = null;
			// Removes the two tab controls from the host panel before the buttons are disposed one
			// by one.
			m_modulPanel.Controls.Clear();
			m_buttonDelete.Dispose();
			m_buttonExport.Dispose();
			m_buttonImport.Dispose();
			m_buttonNew.Dispose();
			m_buttonSaveRanges.Dispose();
			m_buttonSaveUserValues.Dispose();
			m_buttonHelp.Dispose();
			m_buttonEditLoggerProgramm.Dispose();
			m_buttonEditFormulaBuilder.Dispose();
			m_buttonEditReportDesigner.Dispose();
			for (int i=0; i<m_buttonChangeFormula.Length; i++)
			{
				m_buttonChangeFormula[i].Dispose();
				m_buttonChangeFormula[i] = null;
			}
			m_buttonChangeFormula = null;
			m_buttonDelete = null;
			m_buttonNew = null;
			m_buttonExport = null;
			m_buttonImport = null;
			m_buttonSaveRanges = null;
			m_buttonSaveUserValues = null;
			m_buttonHelp = null;
			m_buttonEditLoggerProgramm = null;
			m_buttonEditFormulaBuilder = null;
			m_buttonEditReportDesigner = null;
			m_dataListSelect = null;
			m_dataListFormula = null;
			m_panelLoggerProgramm = null;
			m_designControl = null;
			m_infoSelect = null;
			m_bUpdateList= false;

			return true;
		}

		/// <summary>
		/// Lays out both tab controls inside the module panel. For an 800x600 panel the select tab
		/// is 784 wide and 250 high, and the display tab starts at 10+250+20=280 with a height of
		/// 600-280-10=310.
		/// </summary>
		private void OnResize(object sender, System.EventArgs e)
		{
			m_tabControlSelect.Left = 5;
			m_tabControlSelect.Top = 10;
			m_tabControlSelect.Width = m_modulPanel.Width - m_tabControlSelect.Left - 11;
			m_tabControlSelect.Height = 250;

			m_tabControlDisplay.Left = 5;
			m_tabControlDisplay.Top = m_tabControlSelect.Bottom + 20;
			m_tabControlDisplay.Width = m_modulPanel.Width - m_tabControlDisplay.Left - 11;
			m_tabControlDisplay.Height = m_modulPanel.Height - m_tabControlDisplay.Top - 10;

			m_dataListSelect.Left = 10;
			m_dataListSelect.Top = 10;
			// With the select tab 250 high, the list is 250-10-70=170 high and the buttons start
			// at 250-60=190.
			m_dataListSelect.Height = m_tabControlSelect.Height - m_dataListSelect.Top - (NumberOfInputFields+10);
			m_buttonNew.Left = 10;
			m_buttonNew.Top = m_tabControlSelect.Height - NumberOfInputFields;
			m_buttonDelete.Left = m_buttonNew.Right + 15;
			m_buttonDelete.Top = m_buttonNew.Top;
			m_buttonExport.Left = m_buttonDelete.Right + 15;
			m_buttonExport.Top = m_buttonNew.Top;
			m_buttonImport.Left = m_buttonExport.Right + 15;
			m_buttonImport.Top = m_buttonNew.Top;
			// The list ends at the right edge of the Import button, and the info box takes the
			// remaining width.
			m_dataListSelect.Width = m_buttonImport.Right - m_dataListSelect.Left;

			m_infoSelect.Top = m_dataListSelect.Top;
			m_infoSelect.Left = m_dataListSelect.Right + 15;
			m_infoSelect.Width = m_tabControlSelect.Width - 16 - m_infoSelect.Left;
			m_infoSelect.Height = m_buttonNew.Bottom - m_infoSelect.Top;

			m_buttonEditLoggerProgramm.Left = 10;
			m_buttonEditLoggerProgramm.Top = m_tabControlDisplay.Height - NumberOfInputFields;
			m_buttonEditFormulaBuilder.Left = 10;
			m_buttonEditFormulaBuilder.Top = m_tabControlDisplay.Height - NumberOfInputFields;
			m_dataListFormula.Left = 10;
			m_dataListFormula.Top = 10;
			m_dataListFormula.Width = m_tabControlDisplay.Width - 26;
			m_dataListFormula.Height = m_tabControlDisplay.Height - m_dataListFormula.Top - (NumberOfInputFields+10);

			m_buttonSaveRanges.Left = 10;
			m_buttonSaveRanges.Top = m_tabControlDisplay.Height - NumberOfInputFields;

			m_buttonSaveUserValues.Left = 10;
			m_buttonSaveUserValues.Top = m_tabControlDisplay.Height - NumberOfInputFields;
			m_buttonHelp.Left = m_buttonSaveUserValues.Right + 15;
			m_buttonHelp.Top = m_buttonSaveUserValues.Top;

			m_buttonEditReportDesigner.Left = 10;
			m_buttonEditReportDesigner.Top = m_tabControlDisplay.Height - NumberOfInputFields;
			m_designControl.Left = 10;
			m_designControl.Top = 10;
			m_designControl.Width = m_tabControlDisplay.Width - 26;
			m_designControl.Height = m_tabControlDisplay.Height - m_designControl.Top - (NumberOfInputFields+10);
			// The info boxes and the logger panel share the design control's bounds, so they
			// overlap it; UpdateReportDesign shows either the info box or the design control.
			m_infoReportDesigner.Bounds = m_designControl.Bounds;

			m_infoLoggerProgramm.Bounds = m_designControl.Bounds;
			m_panelLoggerProgramm.Bounds = m_designControl.Bounds;

			m_panelUserValues.Left = 10;
			m_panelUserValues.Top = m_labelText.Bottom + 10;
			m_panelUserValues.Width = m_tabControlDisplay.Width - 26;
			m_panelUserValues.Height = m_tabControlDisplay.Height - m_panelUserValues.Top - (NumberOfInputFields+10);
			// Each change button is right-aligned 30 pixels inside the panel, and the formula box
			// stretches to fill the gap before it.
			for (int i=0; i<m_buttonChangeFormula.Length; i++)
			{
				m_buttonChangeFormula[i].Left = m_panelUserValues.Right - m_buttonChangeFormula[i].Width - 30;
				m_textFormula[i].Width = m_buttonChangeFormula[i].Left - m_textFormula[i].Left - 15;
			}
		}

		/// <summary>
		/// Deletes the selected user type after confirmation; system types (ID below 10000) are
		/// ignored without a message.
		/// </summary>
		private void OnDeleteClicked(object sender, System.EventArgs e)
		{
			if (m_dataListSelect.SelectedItems.Count == 0)
			{
				return;
			}
			ListViewItem viewItem = m_dataListSelect.SelectedItems[0];
			string strSelect = viewItem.SubItems[2].Text;
			int iSelectCode = System.Convert.ToInt32(strSelect);
			if (iSelectCode < 10000)
			{ // Standard-Messtypen dürfen nicht geloescht werden
				return;
			}
			// Question 14007 shows the type name; declining leaves everything unchanged.
			if (!Error.showQuestionText(m_rm, 14007, viewItem.Text))
			{
				return;
			}
			// Messtyp löschen
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			// Name loeschen
			m_database.Delete("Config", "ConfigKey", "UserMeasType." + strSelect);
			// Alter Name als Kommentar uebernehmen
			config.setValueMachine("UserMeasType." + strSelect + ".old", viewItem.Text);

			// Only the UserMeasType name entry is deleted here, and the old name is kept under the
			// same key with ".old" appended. The selection is reset so that FillList falls back to
			// the first row.
			m_iMeasureType = -1;
			OnMeasureTypeChanged(-1);

			FillList();
		}

		/// <summary>
		/// Asks for a name and stores it under the next free user ID.
		/// </summary>
		private void OnNewClicked(object sender, System.EventArgs e)
		{
			SimpleEntry entry = new SimpleEntry();
			entry.EmptyAllowed = false;
			entry.TextLabel = SydaTia.Localize.GetText(m_rm, "Label.EnterNewMeasType.Text");
			// The entered name is limited to MaxPhases (12) characters.
			entry.MaxLength = MaxPhases;
			DialogResult result = entry.ShowDialog();
			if (result != DialogResult.OK)
			{
				return;
			}
			// Neuen Messtyp
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			// The counter starts at 10000 if it was never stored. For example the first new type
			// is saved as UserMeasType.10000 and the counter becomes 10001.
			string strActualNumberDB = config.getValueMachine("UserMeasType.NextNumber", "10000");
			config.setValueMachine("UserMeasType." + strActualNumberDB, entry.TextEntry);
			int iActualNumber = System.Convert.ToInt32(strActualNumberDB);
			iActualNumber++;
			config.setValueMachine("UserMeasType.NextNumber", iActualNumber.ToString());

			FillList();
		}

		/// <summary>
		/// Exports the selected type to a zip file chosen by the user; nothing happens without a
		/// selection.
		/// </summary>
		private void OnExportClicked(object sender, System.EventArgs e)
		{
			string strName = string.Empty;
			string strID = "0";
			if (m_dataListSelect.SelectedItems.Count > 0)
			{
				ListViewItem viewItem = m_dataListSelect.SelectedItems[0];
				strName = viewItem.Text;
				strID = viewItem.SubItems[2].Text;
			}
			if (strName.Length == 0)
			{
				return;
			}
			// The ID is converted only after a name was found, so strID is always the selected
			// row's ID here.
			int iID = System.Convert.ToInt32(strID);

			SaveFileDialog saveDialog = new SaveFileDialog();
			saveDialog.AddExtension = true;
			saveDialog.CheckPathExists = true;
			saveDialog.ValidateNames = true;
			// The suggested file name is the type name plus .zip.
			saveDialog.FileName = strName + ".zip";
			saveDialog.Filter = SydaTia.Localize.GetText(m_rm, "ZIPFile") + " (*.zip) | *.zip";
			DialogResult result = saveDialog.ShowDialog();
			if (result != DialogResult.OK)
			{
				return;
			}

			// An access error shows message 14020 with the file name; any other exception shows
			// 14022.
			try
			{
				ExportImportMeasureType.Export(m_database, strID, iID, saveDialog.FileName);
			}
			catch (System.UnauthorizedAccessException)
			{
				Error.showErrorText(m_rm, 14020, saveDialog.FileName);
			}
			catch
			{
				Error.showError(m_rm, 14022);
			}
		}

		/// <summary>
		/// Imports a type from a zip file, naming it after the file.
		/// </summary>
		private void OnImportClicked(object sender, System.EventArgs e)
		{
			VOpenFileDialog openDialog = new VOpenFileDialog();
			openDialog.Filter = SydaTia.Localize.GetText(m_rm, "ZIPFile") + " (*.zip)|*.zip";
			DialogResult result = openDialog.ShowDialog();
			if (result != DialogResult.OK)
			{
				return;
			}
			// Namen der Import-Datei als Name verwenden
			FileInfo fileInfo = new FileInfo(openDialog.FileName);
			// The file name without its extension becomes the type name, for example Exhaust.zip
			// gives Exhaust.
			string strName = fileInfo.Name.Replace(fileInfo.Extension, string.Empty);
			// Name auf Doppelte pruefen
			for (int i=0; i<m_dataListSelect.Items.Count; i++)
			{
				string strCompare = m_dataListSelect.Items[i].Text;
				if (strCompare.ToUpper() == strName.ToUpper())
				{
					Error.showErrorText(m_rm, 14011, strName);
					return;
				}
			}
			// nächste ID holen
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			// The new ID is taken from the same counter as OnNewClicked, and the name is stored
			// before ExportImportMeasureType.Import runs.
			string strActualNumberDB = config.getValueMachine("UserMeasType.NextNumber", "10000");
			config.setValueMachine("UserMeasType." + strActualNumberDB, strName);
			int iActualNumber = System.Convert.ToInt32(strActualNumberDB);
			config.setValueMachine("UserMeasType.NextNumber", (iActualNumber+1).ToString());

			try
			{
				ExportImportMeasureType.Import(m_database, strName, iActualNumber, openDialog.FileName);
			}
			catch (System.UnauthorizedAccessException)
			{
				Error.showErrorText(m_rm, 14020, openDialog.FileName);
				return;
			}
			catch
			{
				Error.showError(m_rm, 14021);
				return;
			}

			// After a successful import the selection is reset so that FillList selects the first
			// row.
			m_iMeasureType = -1;
			OnMeasureTypeChanged(-1);

			FillList();
		}

		/// <summary>
		/// Rebuilds the type list from MeasureTypes.TranslateNames and reselects m_iMeasureType if
		/// it is still present.
		/// </summary>
		private void FillList()
		{
			DataSet dataSet = new DataSet("DataSetRead");
			DataTable tableRead = new DataTable("Read");
			tableRead.Columns.Add("Name", typeof(string));
			tableRead.Columns.Add("SystemUser", typeof(string));
			tableRead.Columns.Add("ID", typeof(string));
			dataSet.Tables.Add(tableRead);

			// Blocks OnSelectedIndexChanged while the list is cleared and reloaded; when the old
			// selection is found, UpdateTabPages is called directly instead.
			m_bUpdateList = true;
			m_dataListSelect.Items.Clear();
			m_buttonDelete.Enabled = false;
			m_buttonExport.Enabled = false;

			DalmeRex.Config config = new DalmeRex.Config(m_database);
			m_translateType = MeasureTypes.TranslateNames(m_database, m_programType);
			// Spezialmessung (online) ist nicht Loggerprogramm: aus Liste der Messtypen entfernen
			m_translateType.RemoveField("349");
			for (int i=0; i<m_translateType.Count; i++)
			{
				DataRow row = tableRead.NewRow();
				row["Name"] = m_translateType.GetField(i);
				// The ID text decides the System or User label in the second column, using the
				// same 10000 limit as elsewhere.
				int iSystemUser = System.Convert.ToInt32(m_translateType.GetFieldName(i));
				if (iSystemUser < 10000)
				{
					row["SystemUser"] = SydaTia.Localize.GetText(m_rm, "Label.System.Text");
				}
				else
				{
					row["SystemUser"] = SydaTia.Localize.GetText(m_rm, "Label.User.Text");
				}
				row["ID"] = m_translateType.GetFieldName(i);
				tableRead.Rows.Add(row);
			}

			// Assigning the data set fills the list items that the search below reads.
			m_dataListSelect.DataSet = dataSet;
			bool bFound = false;
			// Looks for the row whose hidden ID equals the current type and selects it.
			for (int i=0; i<m_dataListSelect.Items.Count; i++)
			{
				ListViewItem item = m_dataListSelect.Items[i];
				string strCode = item.SubItems[2].Text;
				int iCode = System.Convert.ToInt32(strCode);
				if (iCode == m_iMeasureType)
				{
					m_dataListSelect.Items[i].Selected = true;
					m_dataListSelect.EnsureVisible(i);
					bFound = true;
					UpdateTabPages();
					break;
				}
			}
			m_bUpdateList = false;

			// Runs after the flag is reset, so selecting the first row fires
			// OnSelectedIndexChanged normally, which sets the type and refreshes the pages. An
			// empty list selects nothing.
			if (m_dataListSelect.Items.Count > 0)
			{
				if (!bFound)
				{
					m_dataListSelect.Items[0].Selected = true;
				}
			}
		}

		/// <summary>
		/// Ignored while m_bUpdateList is set. Otherwise it stores the selected ID, or -1 when the
		/// selection was cleared, reports it and refreshes the tab pages.
		/// </summary>
		private void OnSelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_bUpdateList)
			{
				return;
			}

			int iSelect = -1;
			if (m_dataListSelect.SelectedItems.Count > 0)
			{
				ListViewItem viewItem = m_dataListSelect.SelectedItems[0]; 
				string strSelect = viewItem.SubItems[2].Text;
				iSelect = System.Convert.ToInt32(strSelect);
			}
			// Abfrage wird in Icon Modul vorgeschaltet, damit Messbereiche konsistent sind
			m_iMeasureType = iSelect;
			OnMeasureTypeChanged(iSelect);

			UpdateTabPages();
		}

		/// <summary>
		/// Sets button states for the current type, then reloads all tab pages. Delete, Export and
		/// logger editing are enabled only for user types; report and formula editing are enabled
		/// for any selected type, and all are disabled when none is selected.
		/// </summary>
		private void UpdateTabPages()
		{
			if (m_iMeasureType >= 0)
			{
				if (m_iMeasureType >= 10000)
				{
					// benutzerdefinierter Messtyp
					m_buttonDelete.Enabled = true;
					m_buttonExport.Enabled = true;
					m_buttonEditLoggerProgramm.Enabled = true;
				}
				else
				{
					// System-Messtyp
					m_buttonDelete.Enabled = false;
					m_buttonExport.Enabled = false;
					m_buttonEditLoggerProgramm.Enabled = false;
				}
				m_buttonEditReportDesigner.Enabled = true;
				m_buttonEditFormulaBuilder.Enabled = true;
			}
			else
			{
				m_buttonDelete.Enabled = false;
				m_buttonExport.Enabled = false;
				m_buttonEditLoggerProgramm.Enabled = false;
				m_buttonEditReportDesigner.Enabled = false;
				m_buttonEditFormulaBuilder.Enabled = false;
			}

			// Werte fuer Tabpages aktualisieren
			OnTabPagesChanged(this, null);
		}

		/// <summary>
		/// The formula list is always cleared, but it is filled only when its tab is selected and a
		/// type is chosen. Each additional column is looked up under
		/// Formula.&lt;type&gt;.&lt;column&gt;. Only values with exactly two parts split on ';' are
		/// shown, using the first part: "A+B;2" shows A+B.
		/// </summary>
		private void UpdateFormulaBuilder()
		{
			m_dataListFormula.Items.Clear();
			if (!m_tabPageFormulaBuilder.Tab.Selected)
			{
				return;
			}
			if (m_iMeasureType < 0)
			{
				return;
			}

			DalmeRex.Config config = new DalmeRex.Config(m_database);
			string[] strArray = config.GetAdditionalColumns(m_iMeasureType);
			if (strArray.Length == 0)
			{
				return;
			}

			DataSet dataSet = new DataSet("DataSetRead");
			DataTable tableRead = new DataTable("Read");
			tableRead.Columns.Add("Column", typeof(string));
			tableRead.Columns.Add("Formula", typeof(string));
			dataSet.Tables.Add(tableRead);
			for (int i=0; i<strArray.Length; i++)
			{
				string strHelp = "Formula." + m_iMeasureType.ToString() + "." + strArray[i];
				string strData = config.getValueLongMachine(strHelp, string.Empty);
				string[] strValues = strData.Split(';');
				if (strValues.Length == 2)
				{
					DataRow row = tableRead.NewRow();
					row["Column"] = strArray[i];
					row["Formula"] = strValues[0];
					tableRead.Rows.Add(row);
				}
			}
			m_dataListFormula.DataSet = dataSet;
		}

		/// <summary>
		/// Loads the report template MeasureData.&lt;type&gt; into the designer only while its tab
		/// is selected and a type is chosen; otherwise, or when reading fails, the info box is
		/// shown instead.
		/// </summary>
		private void UpdateReportDesign()
		{
			m_designControl.Report = null;
			if (!m_tabPageReportDesigner.Tab.Selected || m_iMeasureType < 0)
			{
				m_infoReportDesigner.Show();
				m_designControl.Hide();
				return;
			}

			TReport report = new TReport(m_database);
			if (!report.ReadTemplateFrom("MeasureData." + m_iMeasureType.ToString(), null, ReportType.ReportOriginal, m_programType, false))
			{
				m_infoReportDesigner.Show();
				m_designControl.Hide();
				return;
			}

			m_designControl.Report = report;

			m_infoReportDesigner.Hide();
			m_designControl.Show();
		}

		/// <summary>
		/// Reads MeasureRanges.&lt;type&gt;, stored as six values joined by '$' with zero-based
		/// starts. For example "0$10$20$5$40$0" shows starts 1, 21, 41 and counts 10, 5, 0. An
		/// empty value selects user ranges with start 1 and count 0. A value with fewer than six
		/// parts checks the default radio but leaves the number boxes unchanged.
		/// </summary>
		private void UpdateMeasureRanges()
		{
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			string strSubEntry = "MeasureRanges." + m_iMeasureType.ToString();
			string strDefaultRanges = config.getValueLongMachine(strSubEntry, string.Empty);
			if (strDefaultRanges.Length > 0)
			{
				m_radioDefaultRanges.Checked = true;
				string[] strValues = strDefaultRanges.Split('$');
				if (strValues.Length >= 6)
				{
					m_numericStart1.Value = System.Convert.ToInt32(strValues[0]) + 1;
					m_numericCount1.Value = System.Convert.ToInt32(strValues[1]);
					m_numericStart2.Value = System.Convert.ToInt32(strValues[2]) + 1;
					m_numericCount2.Value = System.Convert.ToInt32(strValues[3]);
					m_numericStart3.Value = System.Convert.ToInt32(strValues[4]) + 1;
					m_numericCount3.Value = System.Convert.ToInt32(strValues[5]);
				}
			}
			else
			{
				m_radioUserRanges.Checked = true;
				m_numericStart1.Value = 1;
				m_numericCount1.Value = 0;
				m_numericStart2.Value = 1;
				m_numericCount2.Value = 0;
				m_numericStart3.Value = 1;
				m_numericCount3.Value = 0;
			}

			// Eingabefelder neu ausrichten
			OnMeasureRadioChanged(this, System.EventArgs.Empty);

			// Setting the values fires OnMeasureRangeChanged anyway; Save is enabled here in every
			// case.
			m_buttonSaveRanges.Enabled = true;
		}

		/// <summary>
		/// Clears every row, then reads InputFields.&lt;type&gt; as groups of four values (field,
		/// name, formula, precision) joined by '$'. Each group goes to the row whose name matches;
		/// groups with no matching name are dropped. For example "Temp$VAR3$A*2$1$" splits into
		/// five parts, giving 5/4=1 group, which fills row 3.
		/// </summary>
		private void UpdateUserValues()
		{
			for (int i=0; i<m_textFields.Length; i++)
			{
				m_textFields[i].Text = string.Empty;
				m_textFormula[i].Text = string.Empty;
				m_iPrecision[i] = 0;
			}
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			string strSubEntry = "InputFields." + m_iMeasureType.ToString();
			string strDefaultRanges = config.getValueLongMachine(strSubEntry, string.Empty);
			if (strDefaultRanges.Length > 0)
			{
				string[] strValues = strDefaultRanges.Split('$');
				for (int i=0; i<(strValues.Length/4); i++)
				{

					for (int j=0; j<m_textNames.Length; j++)
					{
						if (m_textNames[j].Text == strValues[4*i+1])
						{
							m_textFields[j].Text = strValues[4*i];
							m_textFormula[j].Text = strValues[4*i+2];
							try
							{
								// A precision that is not a number leaves the row at 0.
								m_iPrecision[j] = System.Convert.ToInt32(strValues[4*i+3]);
							}
							catch
							{
							}
							break;
						}
					}
				}
			}

			// Clearing and refilling the text boxes fires OnUserValueChanged, so Save is disabled
			// again here to show nothing is unsaved.
			m_buttonSaveUserValues.Enabled = false;
		}

		private void OnUserValueChanged(object sender, System.EventArgs e)
		{
			m_buttonSaveUserValues.Enabled = true;
		}

		/// <summary>
		/// Builds the InputFields entry from every row with a non-empty field value. A name that is
		/// empty, does not start with a letter, or contains a character other than a letter or
		/// digit marks that row and stops without saving anything.
		/// </summary>
		private void OnButtonSaveUserValuesClicked(object sender, System.EventArgs e)
		{
			string strData = string.Empty;
			for (int i=0; i<m_textFields.Length; i++)
			{
				m_textNames[i].ErrorString = string.Empty;
				string strTextField = m_textFields[i].Text;
				string strTextName = m_textNames[i].Text;
				if (strTextField.Length == 0)
				{
					continue;
				}
				if (strTextField.Length > 0 && strTextName.Length == 0)
				{
					m_textNames[i].ErrorString = SydaTia.Localize.GetText(m_rm, "Error.14012");
					m_textNames[i].Focus();
					return;
				}
				if (!Char.IsLetter(strTextName[0]))
				{
					m_textNames[i].ErrorString = SydaTia.Localize.GetText(m_rm, "Error.14013");
					m_textNames[i].Focus();
					return;
				}
				for (int j=1; j<strTextName.Length; j++)
				{
					if (!Char.IsLetterOrDigit(strTextName[j]))
					{
						m_textNames[i].ErrorString = SydaTia.Localize.GetText(m_rm, "Error.14014");
						m_textNames[i].Focus();
						return;
					}
				}
				// Each group ends with '$', the format that UpdateUserValues splits back into
				// groups of four.
				strData += strTextField + "$" + strTextName + "$" + m_textFormula[i].Text + "$" + m_iPrecision[i].ToString() + "$";
			}
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			string strSubEntry = "InputFields." + m_iMeasureType.ToString();
			config.setValueLongMachine(strSubEntry, strData);
			m_buttonSaveUserValues.Enabled = false;
		}

		/// <summary>
		/// Finds the row whose button was clicked and edits its formula and precision. Cancelling
		/// the dialog changes nothing.
		/// </summary>
		private void OnButtonChangeFormulaClicked(object sender, System.EventArgs e)
		{
			for (int i=0; i<m_buttonChangeFormula.Length; i++)
			{
				if (m_buttonChangeFormula[i].Equals(sender))
				{
					FormulaDialog dialog = new FormulaDialog(m_rm, m_textFormula[i].Text, m_iPrecision[i]);
					if (dialog.ShowDialog() != DialogResult.OK)
					{
						return;
					}
					m_textFormula[i].Text = dialog.Formula;
					m_iPrecision[i] = dialog.Precision;

					m_buttonSaveUserValues.Enabled = true;

					return;
				}
			}
		}

		/// <summary>
		/// The help file is looked up in the folder of this assembly and opened at the topic
		/// InputFieldsSyntax.htm.
		/// </summary>
		private void OnHelpClicked(object sender, System.EventArgs e)
		{
			FileInfo fileInfo = new FileInfo(this.GetType().Assembly.Location);
			DirectoryInfo directoryInfo = new DirectoryInfo(fileInfo.DirectoryName);
			string strFile = directoryInfo.FullName + "\\" + GetHelpFileName();
			System.Windows.Forms.Help.ShowHelp(m_modulPanel, strFile, "InputFieldsSyntax.htm");
		}

		public string GetHelpFileName()
		{ // Hilfe für Formeleditor im UserValue-Tab (InputFieldsSyntax.htm)
			return SydaTia.Localize.GetText(m_rm, "File.FormulaBuilder.Help");
		}

		/// <summary>
		/// Saves the ranges for the current type. With user ranges selected an empty string is
		/// stored, which UpdateMeasureRanges reads back as user ranges. Starts are saved minus 1,
		/// so start 1 with count 10 is stored as "0$10".
		/// </summary>
		private void OnButtonSaveRangesClicked(object sender, System.EventArgs e)
		{
			if (m_iMeasureType < 0)
			{
				return;
			}
			string strData = string.Empty;
			if (m_radioDefaultRanges.Checked)
			{
				int iStart1, iStart2, iStart3;
				iStart1 = (int)m_numericStart1.Value - 1;
				iStart2 = (int)m_numericStart2.Value - 1;
				iStart3 = (int)m_numericStart3.Value - 1;
				strData = // wir speichern mit 0 gezaehlt
					iStart1.ToString() + "$" + m_numericCount1.Value.ToString() + "$"
					+ iStart2.ToString() + "$" + m_numericCount2.Value.ToString() + "$"
					+ iStart3.ToString() + "$" + m_numericCount3.Value.ToString();
			}
			DalmeRex.Config config = new DalmeRex.Config(m_database);
			string strSubEntry = "MeasureRanges." + m_iMeasureType.ToString();
			config.setValueLongMachine(strSubEntry, strData);
			m_buttonSaveRanges.Enabled = false;
		}

        private void OnMeasureRangeChanged(object sender, System.EventArgs e)
		{
			m_buttonSaveRanges.Enabled = true;
		}

		/// <summary>
		/// The number boxes are editable only while the default ranges radio button is checked.
		/// </summary>
		private void OnMeasureRadioChanged(object sender, System.EventArgs e)
		{
			bool bEnable = m_radioDefaultRanges.Checked;
			m_numericStart1.Enabled = bEnable;
			m_numericStart2.Enabled = bEnable;
			m_numericStart3.Enabled = bEnable;
			m_numericCount1.Enabled = bEnable;
			m_numericCount2.Enabled = bEnable;
			m_numericCount3.Enabled = bEnable;
		}

		/// <summary>
		/// Refreshes all five pages whatever tab was chosen; the formula and report pages load data
		/// only while their own tab is selected. Also called directly with a null event argument.
		/// </summary>
		private void OnTabPagesChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			UpdateLoggerProgramm();
			UpdateUserValues();
			UpdateFormulaBuilder();
			UpdateMeasureRanges();
			UpdateReportDesign();
		}

		private void OnEditLoggerProgramm(object sender, System.EventArgs e)
		{
			OnLinkModul(ModulIndex.ModulIndex_UserLoggerConfig);
		}

		private void OnEditFormulaBuilder(object sender, System.EventArgs e)
		{
			OnLinkModul(ModulIndex.ModulIndex_UserFormulaConfig);
		}

		/// <summary>
		/// The logger report designer module is chosen for the logger evaluation program and the
		/// plain report designer otherwise.
		/// </summary>
		private void OnEditReportDesigner(object sender, System.EventArgs e)
		{
			if (m_programType == SydaTia.ProgramType.ProgramLoggerEvaluation)
			{ // Report-Designer muss mit dem entsprechenden Messtyp starten
				OnLinkModul(ModulIndex.ModulIndex_ReportDesignerLog);
			}
			else
			{
				OnLinkModul(ModulIndex.ModulIndex_ReportDesigner);
			}
		}

		/// <summary>
		/// Reads Cycle and Gastime from the XML, both defaulting to "1". A value is the text last
		/// seen before the element's end tag, and every start tag resets it, so an empty element
		/// gives an empty string. An empty input returns the defaults.
		/// </summary>
		private FieldList FillFromXML330(string strXML)
		{
			string strValue = string.Empty;
			FieldList list = new FieldList();
			list.AddField("Cycle", "1");
			list.AddField("Gastime", "1");
			if (strXML.Length > 0)
			{
				System.IO.StringReader reader = new System.IO.StringReader(strXML);
				XmlTextReader xmlReader = new XmlTextReader(reader);
				// A null resolver stops the reader from loading any external resource named in the
				// XML.
				xmlReader.XmlResolver = null;
				while (xmlReader.Read())
				{
					switch (xmlReader.NodeType)
					{
						case XmlNodeType.Element:
							strValue = string.Empty;
							break;
						case XmlNodeType.EndElement:
							if (xmlReader.Name.Equals("Cycle"))
							{
								list.SetField("Cycle", strValue);
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Gastime"))
							{
								list.SetField("Gastime", strValue);
								strValue = string.Empty;
							}

							break;
						case XmlNodeType.Text:
							strValue = xmlReader.Value;
							break; 
						case XmlNodeType.Attribute:
							break;
					}
				}
				xmlReader.Close();
				reader.Close();
			}
			return list;
		}

		/// <summary>
		/// Reads the 350 logger settings into local values with defaults, then builds a FieldList
		/// with display texts. A number or date that fails to parse keeps its default. Pellistor
		/// and MeanValue are true only for the exact text "1".
		/// </summary>
		private FieldList FillFromXML350(string strXML)
		{
			string strValue = string.Empty;
			int iStartCondition = 0;
			int iStopCondition = 0;
			// Start and stop times default to the current time when the XML has no parsable value.
			DateTime dtStartTime = DateTime.Now;
			DateTime dtStopTime = DateTime.Now;
			int iCycle = 1;
			int iGastime = NumberOfInputFields;
			int iFreshAir = 5;
			int iMaxValues = 100;
			int iDilution = 1;
			bool bCatSensor = false;
			bool bMeanValues = false;
			string strFuel = "0";

			if (strXML.Length > 0)
			{
				System.IO.StringReader reader = new System.IO.StringReader(strXML);
				XmlTextReader xmlReader = new XmlTextReader(reader);
				xmlReader.XmlResolver = null;
				while (xmlReader.Read())
				{
					switch (xmlReader.NodeType)
					{
						case XmlNodeType.Element:
							strValue = string.Empty;
							break;
						case XmlNodeType.EndElement:
							if (xmlReader.Name.Equals("StartTime"))
							{
								try
								{
									dtStartTime = System.DateTime.Parse(strValue, System.Globalization.DateTimeFormatInfo.InvariantInfo);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("StopTime"))
							{
								try
								{
									dtStopTime = System.DateTime.Parse(strValue, System.Globalization.DateTimeFormatInfo.InvariantInfo);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("StartCondition"))
							{
								try
								{
									iStartCondition = System.Convert.ToInt32(strValue);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("StopCondition"))
							{
								try
								{
									iStopCondition = System.Convert.ToInt32(strValue);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Cycle"))
							{
								try
								{
									iCycle = System.Convert.ToInt32(strValue);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Gastime"))
							{
								try
								{
									iGastime = System.Convert.ToInt32(strValue);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("FreshAir"))
							{
								try
								{
									iFreshAir = System.Convert.ToInt32(strValue);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Counts"))
							{
								try
								{
									iMaxValues = System.Convert.ToInt32(strValue);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Dilution"))
							{
								try
								{
									iDilution = System.Convert.ToInt32(strValue);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Pellistor"))
							{
								bCatSensor = strValue == "1";
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("MeanValue"))
							{
								bMeanValues = strValue == "1";
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Fuel"))
							{
								strFuel = strValue;
								strValue = string.Empty;
							}

							break;
						case XmlNodeType.Text:
							strValue = xmlReader.Value;
							break; 
						case XmlNodeType.Attribute:
							break;
					}
				}
				xmlReader.Close();
				reader.Close();
			}

			FieldList list = new FieldList();

			// Zeitparameter
			switch (iStartCondition)
			{
				// Start condition 1 is manual with no start time; any other value is shown as time
				// controlled, with the time formatted by "G" in the current culture.
				case 1:
					list.AddField("StartCondition", SydaTia.Localize.GetText(m_rm, "Label.Manual.Text")); // Manuelle Zeitsteuerung
					list.AddField("StartTime", string.Empty);
					break;
				case 0:
				default:
					list.AddField("StartCondition", SydaTia.Localize.GetText(m_rm, "Label.Time.Text")); // Zeitabh. Messung
					list.AddField("StartTime", dtStartTime.ToString("G"));
					break;
			}
			switch (iStopCondition)
			{
				// Stop condition 1 is by count and includes Counts, 2 is memory full, and any
				// other value is by time with StopTime.
				case 1:
					list.AddField("StopCondition", SydaTia.Localize.GetText(m_rm, "Label.Counts.Text")); // messwertzahl- oder speichervollabh. Messung
					list.AddField("StopTime", string.Empty);
					list.AddField("Counts", iMaxValues.ToString());
					break;
				case 2:
					list.AddField("StopCondition", SydaTia.Localize.GetText(m_rm, "Label.Full.Text")); // speichervollabh. Messung
					list.AddField("StopTime", string.Empty);
					list.AddField("Counts", string.Empty);
					break;
				case 0:
				default:
					list.AddField("StopCondition", SydaTia.Localize.GetText(m_rm, "Label.Time.Text")); // Zeitabh. Messung
					list.AddField("StopTime", dtStopTime.ToString("G"));
					list.AddField("Counts", string.Empty);
					break;
			}
			// The raw condition codes are kept next to their display texts.
			list.AddField("Start", iStartCondition.ToString());
			list.AddField("Stop", iStopCondition.ToString());
			list.AddField("Cycle", iCycle.ToString());
			list.AddField("Gastime", iGastime.ToString());
			list.AddField("FreshAir", iFreshAir.ToString());
			list.AddField("Dilution", iDilution.ToString());
			list.AddField("Pellistor", bCatSensor ? "1" : "0");
			list.AddField("MeanValue", bMeanValues ? "1" : "0");
			list.AddField("Fuel", strFuel);

			return list;
		}

		/// <summary>
		/// Fills up to MaxPhases (12) phases. A Section element's Number attribute is counted from
		/// 1 and selects the phase that later values go to, so Number="3" writes index 2. Values
		/// seen before any Section go to index 0. Numbers outside 1 to 12 do not fit the array.
		/// </summary>
		private OnlineLoggerPhase[] FillFromXMLOnline(string strXML)
		{
			OnlineLoggerPhase[] list = new OnlineLoggerPhase[MaxPhases];
			int iIndex = 0;
			string strValue = string.Empty;

			if (strXML.Length > 0)
			{
				System.IO.StringReader reader = new System.IO.StringReader(strXML);
				XmlTextReader xmlReader = new XmlTextReader(reader);
				xmlReader.XmlResolver = null;
				while (xmlReader.Read())
				{
					switch (xmlReader.NodeType)
					{
						case XmlNodeType.Element:
							if (xmlReader.Name == "Section" && xmlReader.HasAttributes)
							{
								for (int i=0; i<xmlReader.AttributeCount; i++)
								{
									xmlReader.MoveToAttribute(i);
									if (xmlReader.Name == "Number")
									{
										// Reading attributes moves the reader off the element, so
										// MoveToElement below returns it before the next Read.
										iIndex = System.Convert.ToInt32(xmlReader.Value) - 1;
									}
								}
								xmlReader.MoveToElement();
							}
							strValue = string.Empty;
							break;
						case XmlNodeType.EndElement:
							if (xmlReader.Name.Equals("Description"))
							{
								list[iIndex].Description = strValue;
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Duration"))
							{
								try
								{
									list[iIndex].Duration = System.Convert.ToInt32(strValue);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Phase"))
							{
								try
								{
								list[iIndex].Phase = System.Convert.ToInt32(strValue);
								}
								catch
								{}
							strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Cycle"))
							{
								try
								{
									list[iIndex].Cycle = System.Convert.ToInt32(strValue);
								}
								catch
								{}
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Channel"))
							{
								list[iIndex].Channel = strValue;
								strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Condition"))
							{
								try
								{
								list[iIndex].Condition = System.Convert.ToInt32(strValue);
								}
								catch
								{}
							strValue = string.Empty;
							}
							else if (xmlReader.Name.Equals("Limit"))
							{
							// Limit is converted with the current culture and, unlike the other
							// numbers, outside a try block, so a non-numeric limit throws out of
							// the method.
							list[iIndex].Limit = System.Convert.ToSingle(strValue);
							strValue = string.Empty;
							}
							break;
						case XmlNodeType.Text:
							strValue = xmlReader.Value;
							break; 
						case XmlNodeType.Attribute:
							break;
					}
				}
				xmlReader.Close();
				reader.Close();
			}
			return list;
		}

		#endregion
	}
}
