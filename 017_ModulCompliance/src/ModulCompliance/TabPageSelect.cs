/*
 * Builds the first tab of the compliance module, where the user lists stored measurements of one
 * type, picks one from a grid and chooses which report parts to generate. Init must run once
 * before anything else: it creates the controls, fills the grid through FillList, restores the
 * saved grid layout and report-part flags from Config, and only then hooks the change handlers.
 * Selecting exactly one row makes OnSelectChangedList load that measurement's system data, derive
 * the equipment type and its test-results template, adjust the checkboxes and raise
 * MeasurementIDChanged. Every change to the report options runs through OnReportChanged, which
 * writes the flags back to Config and raises ReportTemplateChanged with the ordered template IDs;
 * the Next button and a row double-click raise NextPage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;


namespace Obbera.Modul.Compliance
{
	using HeatingSystem = DalmeRex.HeatingSystem;
	using Measurement = DalmeRex.Measurement;
    /// <summary>
    /// All controls live in base.TabPage and are placed by OnResize; the fields _strMeasurementID,
    /// _equipmentType and _reportTemplate carry the current selection from OnSelectChangedList to
    /// OnReportChanged.
    /// </summary>
    internal class TabPageSelect : Infragistics.Win.UltraWinTabControl.UltraTab
    {
        private ResourceManager _rm;
        private TLabel _labelType;
        private TComboBox _comboType;
        private TLabel _labelReportParts;
        private TCheckBox _checkTestResults;
        private TCheckBox _checkRecordedData;
        private TCheckBox _checkPrePostTest;
        private TCheckBox _checkRepeatabilityTest;
        private TCheckBox _checkStabilityTest;
        private TCheckBox _checkSiteInfo;
        private TCheckBox _checkCustomTemplate;
        private TComboBox _comboCustomTemplate;
        private UltraGrid _ultraGridList;
        private Database _database;
        /// <summary>
        /// For entry i, GetFieldName(i) gives the numeric type key as text and GetField(i) the
        /// displayed text; GetField with a key string such as "3040" goes from key to displayed
        /// text.
        /// </summary>
        private FieldList _translateType;
        private TButtonEx _buttonNext;
        private TInfoBox _infoBox;
        private ProgramType _programType;
        /// <summary>
        /// ID of the measurement last handled by OnSelectChangedList; starts empty and lets that
        /// handler skip reloading when the same ID is selected again.
        /// </summary>
        private string _strMeasurementID;
        /// <summary>
        /// Set from the SystemComplEquipment field of the selected measurement's system and passed
        /// along with every ReportTemplateChanged.
        /// </summary>
        private EquipmentType _equipmentType;
        /// <summary>
        /// Template ID for the test-results part, chosen from _equipmentType; 0 means there is
        /// none, and OnReportChanged then leaves TestResults out of both the flags and the template
        /// list.
        /// </summary>
        private int _reportTemplate;

        public event System.EventHandler NextPage;
        /// <summary>
        /// Raised only when the selected measurement ID differs from the previous one, after
        /// ReportTemplateChanged has been raised for the same change.
        /// </summary>
        public event MeasurementIDEventHandler MeasurementIDChanged;
        /// <summary>
        /// Carries the template IDs in the order OnReportChanged adds them, together with the
        /// current equipment type.
        /// </summary>
        public event ReportTemplateEventHandler ReportTemplateChanged;


        #region Initialisierung


        /// <summary>
        /// Only stores the dependencies and loads the module's resources; no control exists yet, so
        /// every other member expects Init to have been called, and only FillList checks for a
        /// missing grid.
        /// </summary>
        public TabPageSelect(MeasureData measureData, Database database, ProgramType programtype)
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance",
                                         this.GetType().Assembly);
            _database = database;
            _programType = programtype;
            _strMeasurementID = string.Empty;
        }


        /// <summary>
        /// The order of steps matters: _translateType is read before the combos are filled, both
        /// template combo and checkboxes exist before FillList reads them, FillList runs before any
        /// column is looked up by name, and the saved layout is loaded before the settings that
        /// must win over it.
        /// </summary>
        public void Init()
        {

            Text=Localize.GetText(_rm, "Tab.Select.Text");

            // Messarten der Datenbank lesen
            _translateType = MeasureTypes.TranslateNames(_database, ProgramType.Compliance);

            // Messart
            _labelType = new TLabel();
            _labelType.Text = Localize.GetText(_rm, "Label.MeasureType.Text");
            base.TabPage.Controls.Add(_labelType);
            _comboType = new TComboBox();
            _comboType.DropDownStyle = ComboBoxStyle.DropDownList;
            // Items are added in the fixed key order 3040, 3041, 3045, 3046, 3047, 3048;
            // OnReportChanged relies on this order when it maps SelectedIndex 2 to 5 onto
            // templates 3045 to 3048.
            _comboType.Items.Add(_translateType.GetField(3040.ToString()));
            _comboType.Items.Add(_translateType.GetField(3041.ToString()));
            _comboType.Items.Add(_translateType.GetField(3045.ToString()));
            _comboType.Items.Add(_translateType.GetField(3046.ToString()));
            _comboType.Items.Add(_translateType.GetField(3047.ToString()));
            _comboType.Items.Add(_translateType.GetField(3048.ToString()));
            // Index 0 is set before the handler is attached, so this does not call FillList; the
            // first fill happens later in Init once the grid exists.
            _comboType.SelectedIndex = 0;
            _comboType.SelectedIndexChanged += delegate(object sender, EventArgs e)
                {
                    FillList();
                };
            base.TabPage.Controls.Add(_comboType);

            // Übernehmen
            _labelReportParts = new TLabel();
            _labelReportParts.Text = Localize.GetText(_rm, "Label.GenerateReport.Text");
            base.TabPage.Controls.Add(_labelReportParts);

            // Teile eines Vorgangs auswählen
            _checkTestResults = new TCheckBox();
            _checkTestResults.AutoSize = true;
            // Stays disabled until OnSelectChangedList finds a known equipment type for the
            // selected measurement.
            _checkTestResults.Enabled = false;
            // Each ampersand is doubled so WinForms shows it as a literal character instead of
            // reading it as a mnemonic prefix.
            _checkTestResults.Text = Localize.GetText(_rm, "Report.TestResults.Text").Replace("&", "&&");
            base.TabPage.Controls.Add(_checkTestResults);

            _checkRecordedData = new TCheckBox();
            _checkRecordedData.AutoSize = true;
            _checkRecordedData.Text = Localize.GetText(_rm, "Report.RecordedData.Text").Replace("&", "&&");
            base.TabPage.Controls.Add(_checkRecordedData);

            _checkPrePostTest = new TCheckBox();
            _checkPrePostTest.AutoSize = true;
            _checkPrePostTest.Text = Localize.GetText(_rm, "Report.PrePostTest.Text").Replace("&", "&&");
            base.TabPage.Controls.Add(_checkPrePostTest);

            _checkSiteInfo = new TCheckBox();
            _checkSiteInfo.AutoSize = true;
            _checkSiteInfo.Text = Localize.GetText(_rm, "Report.SiteInfo.Text").Replace("&", "&&");
            base.TabPage.Controls.Add(_checkSiteInfo);

            _checkStabilityTest = new TCheckBox();
            _checkStabilityTest.AutoSize = true;
            _checkStabilityTest.Text = Localize.GetText(_rm
                                                    , "Report.StabilityTest.Text").Replace("&", "&&");
            base.TabPage.Controls.Add(_checkStabilityTest);

            _checkRepeatabilityTest = new TCheckBox();
            _checkRepeatabilityTest.AutoSize = true;
            _checkRepeatabilityTest.Text = Localize.GetText(_rm
                                                 , "Report.RepeatabilityTest.Text").Replace("&", "&&");
            base.TabPage.Controls.Add(_checkRepeatabilityTest);

            _checkCustomTemplate = new TCheckBox();
            _checkCustomTemplate.AutoSize = true;
            _checkCustomTemplate.Text = Localize.GetText(_rm
                                                        , "Report.CustomTemplateTest.Text").Replace("&", "&&");

            base.TabPage.Controls.Add(_checkCustomTemplate);

            _buttonNext = new TButtonEx(_rm, "Next", TButtonEx.Schemes.SchemeB);
            // Enabled by OnSelectChangedList only while exactly one row is selected.
            _buttonNext.Enabled = false;
            _buttonNext.Click += OnNextClicked;
            base.TabPage.Controls.Add(_buttonNext);

            // The grid selects one whole row per click, sorts on several columns from the headers
            // and offers a filter row; OnBeforeCellUpdate keeps every cell outside that filter row
            // read-only.
            _ultraGridList = new UltraGrid();

            _ultraGridList.DisplayLayout.ViewStyle = ViewStyle.SingleBand;
            _ultraGridList.DisplayLayout.BorderStyle = UIElementBorderStyle.Rounded1;
            _ultraGridList.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            _ultraGridList.DisplayLayout.MaxColScrollRegions = 1;
            _ultraGridList.DisplayLayout.MaxRowScrollRegions = 1;
            _ultraGridList.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            this._ultraGridList.DisplayLayout.Override.FilterUIType = FilterUIType.Default;
            this._ultraGridList.DisplayLayout.Override.FilterEvaluationTrigger = FilterEvaluationTrigger.OnCellValueChange;
            this._ultraGridList.DisplayLayout.Override.SpecialRowSeparator = SpecialRowSeparator.TemplateAddRow;
            this._ultraGridList.DisplayLayout.Override.FilterOperatorLocation = FilterOperatorLocation.Hidden;
            this._ultraGridList.DisplayLayout.Override.FilterOperandStyle = FilterOperandStyle.DropDownList;
            this._ultraGridList.DisplayLayout.Override.FilterClearButtonLocation = FilterClearButtonLocation.Row;

            this._ultraGridList.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Solid;
            this._ultraGridList.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;
            // Cell look: silver borders and text cut with an ellipsis when it does not fit.
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            appearance1.BorderColor = System.Drawing.Color.Silver;
            appearance1.TextTrimming = TextTrimming.EllipsisCharacter;
            this._ultraGridList.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            this._ultraGridList.DisplayLayout.Override.CellPadding = 0;
            this._ultraGridList.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            // Header look: gradient background with a glass top and left-aligned black text.
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            appearance2.BackColor = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            appearance2.BackColor2 = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            appearance2.BackGradientAlignment = GradientAlignment.Element;
            appearance2.BackGradientStyle = GradientStyle.VerticalWithGlassTop50;
            appearance2.ForeColor = System.Drawing.Color.Black;
            appearance2.TextHAlign = HAlign.Left;
            appearance2.ThemedElementAlpha = Alpha.Transparent;
            this._ultraGridList.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.SortMulti;
            // Shared look for row selectors, their header and the filter clear button: a plain
            // vertical gradient.
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            appearance3.BackColor = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            appearance3.BackColor2 = Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            appearance3.BackGradientAlignment = GradientAlignment.Element;
            appearance3.BackGradientStyle = GradientStyle.Vertical;
            appearance3.ForeColor = System.Drawing.Color.Black;
            appearance3.TextHAlign = HAlign.Left;
            appearance3.ThemedElementAlpha = Alpha.Transparent;
            this._ultraGridList.DisplayLayout.Override.RowSelectorHeaderStyle = RowSelectorHeaderStyle.ColumnChooserButton;
            this._ultraGridList.DisplayLayout.Override.RowSelectors = DefaultableBoolean.True;
            this._ultraGridList.DisplayLayout.Override.AllowColMoving = AllowColMoving.WithinGroup;
            // Any row deletion the grid starts is routed to OnBeforeRowsDeleted, which cancels it.
            this._ultraGridList.BeforeRowsDeleted += new Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventHandler(this.OnBeforeRowsDeleted);
            this._ultraGridList.KeyUp += new KeyEventHandler(OnKey);

            this._ultraGridList.DisplayLayout.Override.RowSelectorHeaderAppearance = appearance3;
            this._ultraGridList.DisplayLayout.Override.RowSelectorAppearance = appearance3;
            this._ultraGridList.DisplayLayout.Override.FilterClearButtonAppearance = appearance3;
            this._ultraGridList.DisplayLayout.Override.HeaderAppearance = appearance2;
            this._ultraGridList.DisplayLayout.Override.CellAppearance = appearance1;
            this._ultraGridList.DisplayLayout.Override.CellMultiLine = DefaultableBoolean.True;
            this._ultraGridList.DisplayLayout.Override.RowSizing = RowSizing.AutoFixed;

            this._ultraGridList.DisplayLayout.Appearance.BackColor = System.Drawing.Color.Transparent;
            this._ultraGridList.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;

            base.TabPage.Controls.Add(this._ultraGridList);

            // These localized captions double as column keys, because FillList maps the database
            // columns to exactly these strings.
            string strCustomerID = Localize.GetText(_rm, "Label.Plant.Text");
            string strCustomerIDShown = Localize.GetText(_rm, "Label.PlantShown.Text");
            string strSystemID = Localize.GetText(_rm, "Column.SystemID.Text");
            string strMeasurementID = Localize.GetText(_rm, "Column.MeasurementID.Text");
            string strTable = Localize.GetText(_rm, "Label.Folders.Text");

            // The template combo is filled before FillList, which reads it; its handler is
            // attached after filling so the preselection there does not call OnReportChanged.
            _comboCustomTemplate = new TComboBox();
            _comboCustomTemplate.DropDownStyle = ComboBoxStyle.DropDownList;
            FillComboBoxWithAvailableTemplates();
            _comboCustomTemplate.SelectedIndexChanged += OnReportChanged;
            base.TabPage.Controls.Add(_comboCustomTemplate);

            // The columns below only exist once FillList has set the DataSource, and they are
            // found by the localized names from its table mapping.
            FillList();
            _ultraGridList.DisplayLayout.Bands[0].Columns[strMeasurementID].Hidden = true;
            // Sorting of the measurement ID column is handed to SortComparerInteger instead of the
            // grid's default comparison.
            _ultraGridList.DisplayLayout.Bands[0].Columns[strMeasurementID].SortComparer = new SortComparerInteger();
            _ultraGridList.DisplayLayout.Bands[0].Columns[strSystemID].Hidden = true;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.LastName.Text")].Hidden = true;
            _ultraGridList.DisplayLayout.Bands[0].Columns[strCustomerID].Hidden = true;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.SystemID.Text")].Hidden = true;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.FirstName.Text")].Hidden = true;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.Street.Text")].Hidden = true;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.ZIPCode.Text")].Hidden = true;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.City.Text")].Hidden = true;
            // Marks the measure time column as sorted ascending, giving the initial order of the
            // list.
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText(_rm, "Column.MeasureTime.Text")].SortIndicator = SortIndicator.Ascending;

            _ultraGridList.DoubleClickRow += new DoubleClickRowEventHandler(OnDoubleClickedList);
            _ultraGridList.AfterSelectChange += new AfterSelectChangeEventHandler(OnSelectChangedList);
            _ultraGridList.BeforeCellUpdate += new BeforeCellUpdateEventHandler(OnBeforeCellUpdate);
            _ultraGridList.BeforeColumnChooserDisplayed += new BeforeColumnChooserDisplayedEventHandler(OnBeforeColumnChooserDisplayed);
            _ultraGridList.BeforeRowFilterDropDown += new BeforeRowFilterDropDownEventHandler(OnBeforeRowFilterDropDown);
            // Every column starts at 150 pixels; a saved layout loaded next may replace these
            // widths.
            foreach (UltraGridColumn column in _ultraGridList.DisplayLayout.Bands[0].Columns)
            {
                column.Width = 150;
            }
            // Konfiguration des UltraGrids aus der Datenbank
            Config config = new Config(_database);
            try
            {
                // The layout is stored as XML text under the config key
                // ComplianceTest.UltraGridList; since LoadFromXml is given a file path, the text
                // is written to a temporary file, loaded and then deleted. Any exception here is
                // caught and ignored, so the grid keeps the setup made above.
                string strLayout = config.getValueLong("ComplianceTest.UltraGridList", string.Empty);
                if (strLayout.Length > 0)
                {
                    string strFile = System.IO.Path.GetTempPath() + "\\UltraGridLayout.xml";
                    // GetTempPath already ends with a backslash, so joining gives a doubled one
                    // that Replace collapses; for example C:\Temp\ plus \UltraGridLayout.xml
                    // becomes C:\Temp\\UltraGridLayout.xml and then C:\Temp\UltraGridLayout.xml.
                    strFile = strFile.Replace(@"\\", @"\");
                    using (StreamWriter line = new StreamWriter(strFile))
                    {
                        line.Write(strLayout);
                    }
                    _ultraGridList.DisplayLayout.LoadFromXml(strFile);

                    File.Delete(strFile);
                }
            }
            catch
            {
            }

            // Settings from here on are applied after the saved layout, so they hold whatever that
            // layout contains.
            _ultraGridList.DisplayLayout.CaptionVisible = DefaultableBoolean.False;

            _ultraGridList.DisplayLayout.ValueLists.Clear();
            // Value list VL1 uses each type key as data value and its translated text as display
            // text, so the numeric Type column shows readable names.
            ValueList valueList1 = _ultraGridList.DisplayLayout.ValueLists.Add("VL1");
            for (int i = 0; i < _translateType.Count; i++)
            {
                valueList1.ValueListItems.Add
                    (_translateType.GetFieldName(i), _translateType.GetField(i));
            }
            string strType = Localize.GetText(_rm, "Column.Type.Text");
            _ultraGridList.DisplayLayout.Bands[0].Columns[strType].ValueList = valueList1;
            _ultraGridList.DisplayLayout.Bands[0].Columns[strType].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;

            // Format is the current culture's short date plus long time; under en-US this gives a
            // pattern like M/d/yyyy h:mm:ss tt.
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText
                (_rm, "Column.MeasureTime.Text")].Format
                = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " "
                + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText
                (_rm, "Column.MeasureTime.Text")].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText
                (_rm, "Column.EndTime.Text")].Format
                = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " "
                + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText
                (_rm, "Column.EndTime.Text")].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Edit;

            // These columns are hidden again after the layout load, so a saved layout cannot bring
            // them back into view.
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText
                (_rm, "Column.SystemID.Text")].Hidden = true;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText
                (_rm, "Column.SystemIDShown.Text")].Hidden = true;
            _ultraGridList.DisplayLayout.Bands[0].Columns[Localize.GetText
                (_rm, "Label.Plant.Text")].Hidden = true;

            // Appearances are assigned a second time so they replace any appearance the saved
            // layout carried.
            _ultraGridList.DisplayLayout.Override.RowSelectorHeaderAppearance = appearance3;
            _ultraGridList.DisplayLayout.Override.RowSelectorAppearance = appearance3;
            _ultraGridList.DisplayLayout.Override.FilterClearButtonAppearance = appearance3;
            _ultraGridList.DisplayLayout.Override.HeaderAppearance = appearance2;
            _ultraGridList.DisplayLayout.Override.CellAppearance = appearance1;
            _ultraGridList.DisplayLayout.Override.CellMultiLine = DefaultableBoolean.True;
            _ultraGridList.DisplayLayout.Override.RowSizing = RowSizing.AutoFixed;

            _ultraGridList.DisplayLayout.Appearance.BackColor = System.Drawing.Color.Transparent;
            _ultraGridList.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;

            _infoBox = new TInfoBox();
            _infoBox.Text = Localize.GetText(_rm, "Info.Select.Text");
            base.TabPage.Controls.Add(_infoBox);


            // Config keeps the report parts as an int, cast through uint to the ReportParts flags;
            // each box is checked when its bit is set, so a stored value of TestResults | SiteInfo
            // checks just those two boxes.
            ReportParts reportPart = (ReportParts)(uint)config.ComplianceReportParts;
            _checkTestResults.Checked = (reportPart & ReportParts.TestResults) != 0;
            _checkRecordedData.Checked = (reportPart & ReportParts.RecordedData) != 0;
            _checkPrePostTest.Checked = (reportPart & ReportParts.PrePostTest) != 0;
            _checkStabilityTest.Checked = (reportPart & ReportParts.StabilityTest) != 0;
            _checkRepeatabilityTest.Checked = (reportPart & ReportParts.RepeatabilityTest) != 0;
            _checkPrePostTest.Checked = (reportPart & ReportParts.PrePostTest) != 0;
            _checkSiteInfo.Checked = (reportPart & ReportParts.SiteInfo) != 0;
            _checkCustomTemplate.Checked = (reportPart & ReportParts.CustomTemplate) != 0;

            // Handlers are attached only after the saved states are restored, so restoring does
            // not run OnReportChanged and rewrite Config once per box.
            _checkTestResults.CheckedChanged += OnReportChanged;
            _checkRecordedData.CheckedChanged += OnReportChanged;
            _checkPrePostTest.CheckedChanged += OnReportChanged;
            _checkSiteInfo.CheckedChanged += OnReportChanged;
            _checkStabilityTest.CheckedChanged += OnReportChanged;
            _checkRepeatabilityTest.CheckedChanged += OnReportChanged;
            _checkCustomTemplate.CheckedChanged += OnReportChanged;

            // Lays the controls out once now; every later resize of the tab page repeats it.
            OnResize(this, EventArgs.Empty);

            base.TabPage.Resize += OnResize;
        }

        /// <summary>
        /// Fills the custom-template combo with the displayed text of each type that has a report
        /// template named "MeasureData." plus its key and is not a heating-check type, preselects
        /// the type saved in Config and sizes the combo to its longest entry.
        /// </summary>
        private void FillComboBoxWithAvailableTemplates()
        {
            DalmeRex.Report report = new DalmeRex.Report(_database);
            string measurementType = new Config(_database).ComplianceCustomTemplateType.ToString();
            // Longest by number of characters, which is the entry later measured for the combo
            // width; stays empty if no type qualifies.
            string longestType = "";
            for (int i = 0; i < _translateType.Count; i++)
            {
                string id = _translateType.GetField(i);
                string name = _translateType.GetFieldName(i);
                string templateReference = "MeasureData." + name;

                // Here name holds the numeric key from GetFieldName and id the displayed text from
                // GetField, so the combo shows text while the template lookup uses the key.
                if (report.IsTemplateAvailable(templateReference) && !MeasureTypes.IsHeatingCheckType(name))
                {
                    _comboCustomTemplate.Items.Add(id);
                    if (longestType.Length < id.Length)
                        longestType = id;

                    // ComplianceCustomTemplateType is stored as the numeric type ID, so it is
                    // compared with the key, not with the displayed text; with no match nothing is
                    // preselected and OnReportChanged later falls back to index 0.
                    if (measurementType == name)
                    {
                        _comboCustomTemplate.SelectedIndex = _comboCustomTemplate.Items.Count - 1;
                    }
                }
            }

            // MeasureString wraps at 600 pixels, so the width taken from it never goes above that;
            // the combo is set to the measured text width.
            using (Graphics graphics = this.TabPage.CreateGraphics())
            {
                int maxWidth = 600;
                SizeF sizeF = graphics.MeasureString(longestType, this.TabPage.Font, maxWidth);
                _comboCustomTemplate.Width = (int)sizeF.Width;
            }
        }

        /// <summary>
        /// Selects and activates the first row whose measurement ID cell text equals the given ID;
        /// without a match the first row is chosen instead, and an empty grid is left unchanged.
        /// </summary>
        public void SelectDefaultMeasurement(String strDefaultMeasurementID)
        {
            for (int i = 0; i < _ultraGridList.Rows.Count; ++i)
            {
                string strMeasurementID = _ultraGridList.Rows[i].Cells[Localize.GetText(_rm, "Column.MeasurementID.Text")].Text;
                if (strMeasurementID == strDefaultMeasurementID)
                {
                    _ultraGridList.Rows[i].Activated = true;
                    _ultraGridList.Rows[i].Selected = true;
                    return;
                }
            }
            if (_ultraGridList.Rows.Count > 0)
            {
                _ultraGridList.Rows[0].Activated = true;
                _ultraGridList.Rows[0].Selected = true;
            }
        }


        #endregion

        #region Event Eigener Handler
        /// <summary>
        /// Advances only with exactly one selected row, the same condition under which the Next
        /// button is enabled.
        /// </summary>
        void OnDoubleClickedList(object sender, DoubleClickRowEventArgs e)
        {
            SelectedRowsCollection rows = _ultraGridList.Selected.Rows;
            if (rows.Count == 1)
            {
                OnNextClicked(sender, e);
            }
        }

        /// <summary>
        /// Cancels every edit except those in the filter row, so the listed data cannot be changed
        /// from the grid.
        /// </summary>
        void OnBeforeCellUpdate(object sender, BeforeCellUpdateEventArgs e)
        {
            if (!e.Cell.IsFilterRowCell)
                e.Cancel = true;
        }


        /// <summary>
        /// Gives the column chooser dialog a 300 by 500 Office 2007 style rounded frame by docking
        /// a new toolbars manager into it, lists all columns with checkboxes in grid order and lets
        /// the dialog dispose itself on close.
        /// </summary>
        void OnBeforeColumnChooserDisplayed(object sender, BeforeColumnChooserDisplayedEventArgs e)
        {
            UltraToolbarsManager manager = new UltraToolbarsManager();
            manager.Office2007UICompatibility = true;
            manager.FormDisplayStyle = FormDisplayStyle.RoundedSizable;
            manager.DockWithinContainer = e.Dialog;
            e.Dialog.Size = new Size(300, 500);

            // Dialog automatically disposed when done being shown
            e.Dialog.DisposeOnClose = DefaultableBoolean.True;

            // Ordentliche Multiband Behandlung
            e.Dialog.ColumnChooserControl.MultipleBandSupport = MultipleBandSupport.ShowBandSelectionUI;

            e.Dialog.ColumnChooserControl.Style = ColumnChooserStyle.AllColumnsWithCheckBoxes;

            // Spalten nicht umsortieren
            e.Dialog.ColumnChooserControl.ColumnDisplayOrder = ColumnDisplayOrder.SameAsGrid;

            // Look vom angehängten Grid übernehmen
            e.Dialog.ColumnChooserControl.SyncLookWithSourceGrid = true;
        }

        /// <summary>
        /// Deletion is always cancelled after OnDeleteClick is called, so pressing Delete never
        /// removes rows from the list.
        /// </summary>
        void OnBeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
        {
            this.OnDeleteClick(this, EventArgs.Empty);
            e.Cancel = true;
        }

        void OnDeleteClick(Object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Marks Enter as handled when it is released in the grid.
        /// </summary>
        void OnKey(Object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                e.Handled = true;
        }

        /// <summary>
        /// Removes every entry whose text begins with "(" and then puts a single "(no filter)"
        /// entry with an empty value at the top. After each removal the scan starts over, because
        /// RemoveAt shifts the following items down one index.
        /// </summary>
        void OnBeforeRowFilterDropDown(object sender, BeforeRowFilterDropDownEventArgs e)
        {
            bool reStart = false;
            do
            {
                reStart = false;
                for (int i = 0; i < e.ValueList.ValueListItems.Count; i++)
                {
                    if (e.ValueList.ValueListItems[i].DisplayText.StartsWith("("))
                    {
                        e.ValueList.ValueListItems.RemoveAt(i);
                        reStart = true;
                        break;
                    }
                }

            } while (reStart);
            e.ValueList.ValueListItems.Insert(0, string.Empty,
                                              "(" +
                                              Localize.GetText(_rm,
                                                               "Filter.NoFilter.Text") +
                                              ")");
        }

        /// <summary>
        /// called when the selection is changed in the report list
        /// </summary>
        void OnSelectChangedList(object sender, Infragistics.Win.UltraWinGrid.AfterSelectChangeEventArgs e)
        {
            //Anzahl der selektierten Elemente ueberpruefen
            SelectedRowsCollection selectedRows = _ultraGridList.Selected.Rows;
            // Only a single selected row yields an ID; with none or several, strActID stays empty
            // and Next is disabled.
            int rowCount = selectedRows.Count;
            string strActID = string.Empty;

            if (rowCount == 1)
            {
                string strMeasurementID = Localize.GetText(_rm, "Column.MeasurementID.Text");
                // OriginalValue gives the ID as it came from the data source, not the cell's
                // display text.
                strActID = selectedRows[0].Cells[strMeasurementID].OriginalValue as string;
                _buttonNext.Enabled = true;
            }
            else
            {
                _buttonNext.Enabled = false;
            }

            // Runs only when the ID differs from the stored one, so selecting the same row again
            // neither reloads data nor raises events.
            if (strActID.Equals(_strMeasurementID) == false)
            {
                _strMeasurementID = strActID;

                Measurement measurement = new Measurement(_database);
                Config config = new Config(_database);
                // Reads the measurement's fields, checking its signature if Config asks for it;
                // the SystemID found there leads to the system record that holds the equipment
                // type.
                FieldList fieldList = measurement.GetMeasurementDetails(_strMeasurementID,
                                                                        config.CheckMeasurementSignature,
                                                                        false);

                string strSystemID = fieldList.GetField("SystemID");

                FieldList systemDetails = new FieldList();
                HeatingSystem system = new HeatingSystem(_database);
                system.FillSystemData(strSystemID, systemDetails, false);

                int units = 0;
                // A missing or non-numeric SystemComplEquipment value leaves units at 0 before the
                // cast.
                Int32.TryParse(systemDetails.GetField("SystemComplEquipment"), out units);
                _equipmentType = (EquipmentType)units;

                FieldList translateTable = MeasureTypes.TranslateNames(_database, ProgramType.Compliance);

                // Maps groups of equipment types to test-results templates 3031 to 3034; a type
                // not listed here keeps the _reportTemplate value from the previous selection.
                switch (_equipmentType)
                {
                    case EquipmentType.OilBoilerIndoor:
                    case EquipmentType.OilBoilerOutdoor:
                    case EquipmentType.GasBoilerIndoor:
                    case EquipmentType.GasBoilerOutdoor:
                        _reportTemplate = 3031;

                        break;
                    case EquipmentType.GasFiredWaterHeater:
                    case EquipmentType.OilFiredWaterHeater:
                        _reportTemplate = 3032;

                        break;
                    case EquipmentType.SpecialHeater:
                        _reportTemplate = 3033;

                        break;
                    case EquipmentType.HotAirGenerator:
                    case EquipmentType.LowTemperatureRadiator:
                        _reportTemplate = 3034;

                        break;
                }

                // With an unknown equipment type the test-results box is disabled and its text
                // shows the reason; otherwise the box is enabled and its text gets the name of the
                // chosen template in brackets.
                if (_equipmentType == EquipmentType.Unkown)
                {
                    // Vorlage unbekannt, also Messung verweigern
                    _checkTestResults.Text = Localize.GetText(_rm, "Report.TestResults.Text") + " (" + Localize.GetText(_rm, "Label.UnknownEquipmentType.Text") + " )";
                    _checkTestResults.Enabled = false;
                    _reportTemplate = 0;
                }
                else
                {
                    // Korrekte Anlagenart, Vorlage anzeigen
                    _checkTestResults.Text = Localize.GetText(_rm, "Report.TestResults.Text") + " (" + translateTable.GetField(_reportTemplate.ToString()).Replace("&", "&&") + ")";
                    _checkTestResults.Enabled = true;

                }

                int iTypeIndex = 0;
                Int32.TryParse(fieldList.GetField("Type"), out iTypeIndex);
                // Only type 3040 enables the stability, repeatability and custom-template options
                // and checks the first two; for example Type "3041" leaves those boxes unchecked
                // and disabled.
                bool bRepeat = (iTypeIndex == 3040);
                _checkStabilityTest.Checked = bRepeat;
                _checkStabilityTest.Enabled = bRepeat;
                _checkRepeatabilityTest.Checked = bRepeat;
                _checkRepeatabilityTest.Enabled = bRepeat;
                _checkCustomTemplate.Enabled = bRepeat;
                // OnReportChanged, called next, sets the combo's Enabled state again from the
                // custom-template box, overriding this value.
                _comboCustomTemplate.Enabled = bRepeat;

                // Called directly because the report templates can change with the new selection
                // even when no checkbox changed and no CheckedChanged fired.
                OnReportChanged(this, EventArgs.Empty);
                if (MeasurementIDChanged != null)
                    MeasurementIDChanged(this, new MeasurementIDEventArgs(_strMeasurementID));
            }
        }

        /// <summary>
        /// Reloads the grid with every measurement of the type shown in _comboType, joined with its
        /// system and customer data. It returns at once while the grid does not exist yet.
        /// </summary>
        private void FillList()
        {
            if (_ultraGridList == null)
            {
                return;
            }

            // The combo shows translated text, so GetTypeIdFromTypeName maps it back to the
            // numeric key; an unmatched text gives 0 and the query then filters on Type = 0.
            int typeIndex = GetTypeIdFromTypeName((string)_comboType.Text);
            string strType = typeIndex.ToString();
            string strCustomerID = Localize.GetText(_rm, "Label.Plant.Text");
            string strCustomerIDShown = Localize.GetText(_rm, "Label.PlantShown.Text");
            string strSystemID = Localize.GetText(_rm, "Column.SystemID.Text");
            string strMeasurementID = Localize.GetText(_rm, "Column.MeasurementID.Text");
            String strTable = Localize.GetText(_rm, "Label.Folders.Text");

            DataSet ds = new DataSet();
            DbDataAdapter da = _database.CreateDbDataAdapter();
            string strCmd = "SELECT Measurement.MeasurementID, System.CustomerID, Customer.CustomerIDShown, Customer.LastName, Customer.FirstName, Measurement.SystemID, System.SystemIDShown, System.Identifier, System.Street, System.City, System.ZIPCode,  Measurement.Remark, Measurement.MeasureTime, Measurement.EndTime, Measurement.Type FROM Measurement, System, Customer ";
            // The three tables are joined through SystemID and CustomerID, and strType is the text
            // of an int.
            strCmd += " WHERE Measurement.SystemID = System.SystemID AND Customer.CustomerID = System.CustomerID AND Measurement.Type = " + strType;

            da.SelectCommand = _database.CreateDbCommand(strCmd);
            // Renames each database column to its localized caption, which becomes the grid header
            // and the key Init and the handlers use to find columns.
            da.TableMappings.AddRange(new DataTableMapping[] {
                        new DataTableMapping(strTable, strTable,
                            new System.Data.Common.DataColumnMapping[] {
                                new System.Data.Common.DataColumnMapping("MeasurementID", strMeasurementID),
                                new System.Data.Common.DataColumnMapping("CustomerID", strCustomerID),
                                new System.Data.Common.DataColumnMapping("CustomerIDShown", strCustomerIDShown),
                                new System.Data.Common.DataColumnMapping("FirstName", Localize.GetText(_rm, "Column.FirstName.Text")),
                                new System.Data.Common.DataColumnMapping("LastName", Localize.GetText(_rm, "Column.LastName.Text")),
                                new System.Data.Common.DataColumnMapping("Street", Localize.GetText(_rm, "Column.Street.Text")),
                                new System.Data.Common.DataColumnMapping("SystemID", strSystemID),
                                new System.Data.Common.DataColumnMapping("SystemIDShown", Localize.GetText(_rm, "Column.SystemIDShown.Text")),
                                new System.Data.Common.DataColumnMapping("Identifier", Localize.GetText(_rm, "Column.Identifier.Text")),
                                new System.Data.Common.DataColumnMapping("ZIPCode", Localize.GetText(_rm, "Column.ZIPCode.Text")),
                                new System.Data.Common.DataColumnMapping("City", Localize.GetText(_rm, "Column.City.Text")),
                                new System.Data.Common.DataColumnMapping("Remark", Localize.GetText(_rm, "Column.DeviceSN.Text")),
                                new System.Data.Common.DataColumnMapping("MeasureTime", Localize.GetText(_rm, "Column.MeasureTime.Text")),
                                new System.Data.Common.DataColumnMapping("EndTime", Localize.GetText(_rm, "Column.EndTime.Text")),
                                new System.Data.Common.DataColumnMapping("Type", Localize.GetText(_rm, "Column.Type.Text"))
                            })
                    });
            // Fills a new DataSet on every call, so the grid always shows a fresh copy of the
            // query result.
            da.Fill(ds, strTable);

            if (_checkCustomTemplate.Checked)
            {
                _comboCustomTemplate.SelectedItem = 3;
            }

            // Assigning a new DataSource replaces the whole row set.
            _ultraGridList.DataSource = ds;
        }


        #endregion

        #region Handler

        /// <summary>
        /// Places controls relative to each other rather than at fixed positions. Example: if
        /// _labelType ends at 90 and _labelReportParts at 120, the input column starts at left =
        /// 130.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            _labelType.Left = 10;
            _labelType.Top = 12;
            _labelReportParts.Left = _labelType.Left;
            _labelReportParts.Top = _labelType.Bottom + 8;
            int left = _labelType.Right;
            if (_labelReportParts.Right > left) left = _labelReportParts.Right;
            left += 10;

            _comboType.Left = left;
            _comboType.Top = _labelType.Top - 2;
            _comboType.Width = 200;

            _checkTestResults.Left = left;
            _checkTestResults.Top = _labelReportParts.Top + 2;
            _checkRecordedData.Left = left;
            _checkRecordedData.Top = _checkTestResults.Bottom + 6;
            _checkPrePostTest.Left = left;
            _checkPrePostTest.Top = _checkRecordedData.Bottom + 6;

            // The second column starts 15 pixels after the wider of the recorded-data and pre/post
            // boxes; the test-results box is left out because it sits alone on the first row and
            // its text grows with the template name.
            int left2 = 0;
            if (_checkRecordedData.Right > left2) left2 = _checkRecordedData.Right;
            if (_checkPrePostTest.Right > left2) left2 = _checkPrePostTest.Right;
            left2 += 15;

            _checkStabilityTest.Left = left2;
            _checkStabilityTest.Top = _checkRecordedData.Top;
            _checkRepeatabilityTest.Left = left2;
            _checkRepeatabilityTest.Top = _checkPrePostTest.Top;


            // The third column starts 15 pixels after the wider of the stability and repeatability
            // boxes.
            int left3 = _checkStabilityTest.Right;

            if (_checkRepeatabilityTest.Right > left3)
                left3 = _checkRepeatabilityTest.Right;

            left3 += 15;

            _checkSiteInfo.Left = left3;
            _checkSiteInfo.Top = _checkStabilityTest.Top;


            _checkCustomTemplate.Left = _checkSiteInfo.Left;
            _checkCustomTemplate.Top = _checkRepeatabilityTest.Top;

            // The template combo follows its checkbox on the same row, shifted up by 2 pixels to
            // line up with the text.
            _comboCustomTemplate.Left = _checkCustomTemplate.Right + 10;
            _comboCustomTemplate.Top = _checkCustomTemplate.Top - 2;

            // Next sits at the bottom right, 14 pixels from the right edge and 10 from the bottom.
            _buttonNext.Left = TabPage.Width - 14 - _buttonNext.Width;
            _buttonNext.Top = TabPage.Height - _buttonNext.Height - 10;

            _infoBox.Height = 80;
            _infoBox.Top = _buttonNext.Top - _infoBox.Height - 10;
            _infoBox.Left = 10;
            _infoBox.Width = _buttonNext.Right - _infoBox.Left;

            // The grid fills the space between the last checkbox row and the info box; for a 600
            // pixel high page with a 30 pixel button, the button top is 560, the info box top 470,
            // and the grid ends 10 pixels above that.
            _ultraGridList.Left = 10;
            _ultraGridList.Width = TabPage.Width - 24;
            _ultraGridList.Top = _checkPrePostTest.Bottom + 10;
            _ultraGridList.Height = _infoBox.Top - _ultraGridList.Top - 10;
        }

        private void OnNextClicked(object sender, EventArgs e)
        {
            if (NextPage != null)
                NextPage(this, EventArgs.Empty);
        }

        // Test Vorlage
        private void OnReportChanged(object sender, EventArgs e)
        {
            // Rebuilds the flags and the template list from the current box states in a fixed
            // order: test results, recorded data, pre/post, repeatability, stability, site info,
            // custom template. Example: with recorded data checked at combo index 3 and site info
            // checked, templates becomes [3046, 3042].
            ReportParts parts = ReportParts.None;
            Config config = new Config(_database);

            List<int> templates = new List<int>();

            if (_checkTestResults.Checked && _reportTemplate > 0)
            {
                parts |= ReportParts.TestResults;
                templates.Add(_reportTemplate);
            }

            if (_checkRecordedData.Checked)
            {
                parts |= ReportParts.RecordedData;

                // Indexes 2 to 5 match the order in which Init added the type keys to _comboType;
                // indexes 0 and 1 use template 3030.
                switch (_comboType.SelectedIndex)
                {
                    case 2: templates.Add(3045); break;
                    case 3: templates.Add(3046); break;
                    case 4: templates.Add(3047); break;
                    case 5: templates.Add(3048); break;
                    default:
                        templates.Add(3030); break;
                }
            }
            if (_checkPrePostTest.Checked)
            {
                parts |= ReportParts.PrePostTest;
                templates.Add(3041);
            }
            if (_checkRepeatabilityTest.Checked)
            {
                parts |= ReportParts.RepeatabilityTest;
                templates.Add(3045);
            }
            if (_checkStabilityTest.Checked)
            {
                parts |= ReportParts.StabilityTest;
                templates.Add(3047);
            }

            if (_checkSiteInfo.Checked)
            {
                parts |= ReportParts.SiteInfo;
                templates.Add(3042);
            }

            // The combo is usable only when its checkbox is both enabled and checked.
            _comboCustomTemplate.Enabled = _checkCustomTemplate.Enabled && _checkCustomTemplate.Checked;

            if (_checkCustomTemplate.Checked)
            {
                parts |= ReportParts.CustomTemplate;
                // With no saved or chosen entry the first available template is taken, so a
                // checked custom template always yields a template ID if the combo has any
                // entries.
                if (_comboCustomTemplate.SelectedItem == null && _comboCustomTemplate.Items.Count > 0)
                {
                    _comboCustomTemplate.SelectedIndex = 0;                   
                }

                if (_comboCustomTemplate.SelectedItem != null)
                {
                    string strSelectedCustomTemplate = (string)_comboCustomTemplate.SelectedItem;
                    int customTemplateTypeID = GetTypeIdFromTypeName(strSelectedCustomTemplate);
                    // The chosen custom template type is saved to Config at once, so
                    // FillComboBoxWithAvailableTemplates can preselect it next time.
                    config.ComplianceCustomTemplateType = customTemplateTypeID;
                    templates.Add(customTemplateTypeID);
                }
            }

            // The flags are written back on every call, so Config always mirrors the boxes that
            // Init restores from.
            config.ComplianceReportParts = (int)(uint)parts;

            if (ReportTemplateChanged != null)
            {
                ReportTemplateChanged(this, new ReportTemplateEventArgs(templates.ToArray(), _equipmentType));
            }
        }

        /// <summary>
        /// Linear search for the entry whose displayed text equals the argument, returning its key
        /// parsed as an int. Example: an entry with key "3045" and text matching the argument
        /// returns 3045; no match or a non-numeric key returns 0.
        /// </summary>
        private int GetTypeIdFromTypeName(string strSelectedCustomTemplate)
        {
            int TypeIdFromTypeName = 0;
            for (int i = 0; i < _translateType.Count; i++)
            {
                string s = _translateType.GetField(i);
                string s1 = _translateType.GetFieldName(i);
                if (s == strSelectedCustomTemplate)
                {

                    // TryParse sets the out value to 0 when parsing fails, so a non-numeric key
                    // also returns 0.
                    if (!Int32.TryParse(s1, out TypeIdFromTypeName))
                        break;
                    break;
                }
            }
            return TypeIdFromTypeName;
        }


        #endregion
    }
}
