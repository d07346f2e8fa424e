/*
 * Runs a timed compliance test on a tab page. The user chooses whether cell temperature and flow
 * come from the analyzer or from typed values and starts the run. A 200 ms timer then polls the
 * analyzer, moves through ramp-up, test and rinse phases across the configured cycles, and appends
 * one formatted row per read interval to the measurement table the grid is bound to. After each
 * new row a background worker computes means and maximum deviations from a snapshot of that table;
 * its completion handler colors the rows, shows the results and records accept decisions. Init
 * must run first, since the handlers and public members rely on controls it creates.
 */
using System;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;
using Obbera.Modul;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle;
using ToolTip = System.Windows.Forms.ToolTip;
using AppearanceBase = Infragistics.Win.Appearance;

namespace Obbera.Modul.Compliance {
	using Customer = DalmeRex.Customer;
	using HeatingSystem = DalmeRex.HeatingSystem;
	using Measurement = DalmeRex.Measurement;
/// <summary>
/// The tab page owns all controls, the timer and the worker it creates, and keeps the run state in
/// the fields below; MeasureData, the settings, the database and the analyzer are handed in by the
/// caller.
/// </summary>
class TabPageMeasurement : UltraTab {

    /// <summary>
    /// Running sum, extremes and count per channel. WorkerAverageDoWork fills it and
    /// WorkerAverageRunWorkerCompleted reads it; each worker run gets a new instance, so nothing
    /// carries over between runs.
    /// </summary>
    private class CalculationResult {
        public float    SumO2;
        public float    MaxO2;
        public float    MinO2;
        public int      CountO2;

        public float    SumCO;
        public float    MaxCO;
        public float    MinCO;
        public int      CountCO;

        public float    SumNO;
        public float    MaxNO;
        public float    MinNO;
        public int      CountNO;

        public float    SumNO2;
        public float    MaxNO2;
        public float    MinNO2;
        public int      CountNO2;

        public float    SumCellTemp;
        public float    MaxCellTemp;
        public float    MinCellTemp;
        public int      CountCellTemp;

        public float    SumFlow;
        public float    MaxFlow;
        public float    MinFlow;
        public int      CountFlow;

        /// <summary>
        /// Max starts at float.MinValue and Min at float.MaxValue, so the first parsed value
        /// replaces both. When a count stays 0 these extremes are never read, because the
        /// completion handler checks the count first.
        /// </summary>
        public CalculationResult() {
            SumO2   = 0f;
            MaxO2   = float.MinValue;
            MinO2   = float.MaxValue;
            CountO2 = 0;

            SumCO   = 0f;
            MaxCO   = float.MinValue;
            MinCO   = float.MaxValue;
            CountCO = 0;

            SumNO   = 0f;
            MaxNO   = float.MinValue;
            MinNO   = float.MaxValue;
            CountNO = 0;

            SumNO2   = 0f;
            MaxNO2   = float.MinValue;
            MinNO2   = float.MaxValue;
            CountNO2 = 0;

            SumCellTemp   = 0f;
            MaxCellTemp   = float.MinValue;
            MinCellTemp   = float.MaxValue;
            CountCellTemp = 0;

            SumFlow   = 0f;
            MaxFlow   = float.MinValue;
            MinFlow   = float.MaxValue;
            CountFlow = 0;
        }
    }

    /// <summary>
    /// Indexes into the rows built by AddRow. Column 0 holds the phase text and column 1 the read
    /// time; these columns hold the value strings that the worker parses.
    /// </summary>
    private const int       ColumnO2        = 2;
    private const int       ColumnCO        = 3;
    private const int       ColumnNO        = 4;
    private const int       ColumnNO2       = 5;
    private const int       ColumnCellTemp  = 6;
    private const int       ColumnFlow      = 7;

    /// <summary>
    /// Sentinel stored under FlowConfig when the flow comes from the analyzer. SaveSettings also
    /// writes it when the typed flow is invalid, and Init treats any other number that parses as a
    /// manual flow.
    /// </summary>
    private const int       FlowFromAnalyzer        = -1;
    /// <summary>
    /// Plays the same role for the cell temperature under CellTempConfig; Init compares the parsed
    /// stored value against it to choose between instrument mode and manual mode.
    /// </summary>
    private const int       CellTempFromAnalyzer    = 4711;
    /// <summary>
    /// Config keys read once in Init and rewritten by SaveSettings after every radio click or text
    /// change once initialization is over.
    /// </summary>
    private const string    CellTempConfig          = "ComplianceTesting.CellTemp";
    private const string    FlowConfig              = "ComplianceTesting.Flow";

    /// <summary>
    /// Source of texts, icons and error messages. Phase names are stored in the rows as localized
    /// text, so the phase comparisons in the worker and the completion handler depend on these
    /// strings.
    /// </summary>
    private ResourceManager             _rm;

    private Database                    _database;
    private ProgramType                 _programType;

    private MeasureData                 _measureData;
    /// <summary>
    /// Durations from these settings are compared against TotalMinutes, so they are minutes; rates
    /// are turned into TimeSpans of whole seconds, so they are seconds per row.
    /// </summary>
    private MeasurementSettings         _measurementSettings;
    private AnalyzerConnector           _analyzer;

    private UltraGroupBox               _groupControl;
    private UltraGroupBox               _groupData;
    private UltraGroupBox               _groupProgress;

    private Obbera.UI.Controls.TLabel             _labelTime;
    private Obbera.UI.Controls.TLabel             _labelPhase;
    private Obbera.UI.Controls.TProgressControl   _progressControl;

    private System.Windows.Forms.Timer     _timer;

    private Obbera.UI.Controls.TButtonEx          _buttonStart;
    private Obbera.UI.Controls.TButtonEx          _buttonStop;
    private Obbera.UI.Controls.TButtonEx          _buttonSave;

    private Obbera.UI.Controls.TRadioButton       _radioCellTempInstrument;
    private Obbera.UI.Controls.TRadioButton       _radioCellTempManual;
    private Obbera.UI.Controls.TRadioButton       _radioFlowInstrument;
    private Obbera.UI.Controls.TRadioButton       _radioFlowManual;
    private Obbera.UI.Controls.TTextBox           _textCellTemp;
    private Obbera.UI.Controls.TLabel             _labelUnitCellTemp;
    private Obbera.UI.Controls.TTextBox           _textFlow;
    private Obbera.UI.Controls.TLabel             _labelUnitFlow;
    private Obbera.UI.Controls.TInfoBox           _infoDevice;

    /// <summary>
    /// Latest readings copied in GetActualValues, with manual values applied over them. The timer
    /// formats them into a row, and NaN becomes '-'.
    /// </summary>
    private float                       _fO2;
    private float                       _fCO;
    private float                       _fNO;
    private float                       _fNO2;
    private float                       _fFlow;
    private float                       _fCellTemp;

    private Obbera.UI.Controls.TLabel             _labelO2;
    private Obbera.UI.Controls.TLabel             _labelCO;
    private Obbera.UI.Controls.TLabel             _labelNO;
    private Obbera.UI.Controls.TLabel             _labelNO2;
    private Obbera.UI.Controls.TLabel             _labelCellTemp;
    private Obbera.UI.Controls.TLabel             _labelFlow;

    private Obbera.UI.Controls.TTextBox           _textO2Mean;
    private Obbera.UI.Controls.TTextBox           _textCOMean;
    private Obbera.UI.Controls.TTextBox           _textNOMean;
    private Obbera.UI.Controls.TTextBox           _textNO2Mean;
    private Obbera.UI.Controls.TTextBox           _textCellTempMean;
    private Obbera.UI.Controls.TTextBox           _textFlowMean;

    private Obbera.UI.Controls.TTextBox           _textO2DevAbs;
    private Obbera.UI.Controls.TTextBox           _textCODevAbs;
    private Obbera.UI.Controls.TTextBox           _textNODevAbs;
    private Obbera.UI.Controls.TTextBox           _textNO2DevAbs;
    private Obbera.UI.Controls.TTextBox           _textCellTempDevAbs;
    private Obbera.UI.Controls.TTextBox           _textFlowDevAbs;

    private Obbera.UI.Controls.TTextBox           _textO2DevRel;
    private Obbera.UI.Controls.TTextBox           _textCODevRel;
    private Obbera.UI.Controls.TTextBox           _textNODevRel;
    private Obbera.UI.Controls.TTextBox           _textNO2DevRel;
    private Obbera.UI.Controls.TTextBox           _textFlowDevRel;

    private Obbera.UI.Controls.TLabel             _labelMeanAvg;
    private Obbera.UI.Controls.TLabel             _labelMaxDevAbs;
    private Obbera.UI.Controls.TLabel             _labelMaxDevRel;

    private int                         _iTopGrid;

    /// <summary>
    /// Start instant of the run. Elapsed time is taken as _nextTimerSecond minus this value, so it
    /// advances in whole seconds on the timer's schedule rather than with the wall clock.
    /// </summary>
    private DateTime                    _dateTimeStart;

    /// <summary>
    /// _timeRead is the offset from the start at which the next row is due, advanced by the current
    /// phase's rate after each row. _phaseRead is the phase text that row will carry.
    /// </summary>
    private TimeSpan                    _timeRead;
    private string                      _phaseRead;
    /// <summary>
    /// _actualPhase is the phase last sent to the analyzer, and _actualCycle is the zero-based
    /// index of the cycle in progress.
    /// </summary>
    private MeasurePhase                _actualPhase;
    private int                         _actualCycle;

    private UltraGrid                   _gridData;

    /// <summary>
    /// Identify the system the result is saved under and the customer named in the confirmation
    /// message.
    /// </summary>
    private string                      _strActualCustomerID;
    private string                      _strActualSystemID;

    /// <summary>
    /// _arePreconditionsChecked makes SetConnectionStatus query stored measurements only once.
    /// _isInitializing makes SaveSettings return while Init is still building controls.
    /// </summary>
    private bool                        _arePreconditionsChecked;
    private bool                        _isInitializing;

    /// <summary>
    /// Scheduled instant of the next one-second step; ticks before it return early.
    /// _isInOnTimerTick makes a nested tick return at once.
    /// </summary>
    private DateTime                    _nextTimerSecond;
    private bool                        _isInOnTimerTick;

    /// <summary>
    /// Index of the first grid row not yet colored. It is reset to 0 on start, so the completion
    /// handler colors only the rows added since its last pass.
    /// </summary>
    private int                         _iLastColoredRow;

    private System.ComponentModel.BackgroundWorker _workerAverage;
    /// <summary>
    /// _isErrorShown records that a tick replaced the status with an analyzer error, so the next
    /// error-free tick restores the normal status. _strChannelInfo holds the missing-channel note
    /// built in GetActualValues.
    /// </summary>
    private bool                        _isErrorShown;
    private string                      _strChannelInfo;

    /// <summary>
    /// Localized test-phase text. The worker compares each row's phase cell against it to decide
    /// which rows count toward the gas and flow statistics.
    /// </summary>
    private string _strTestPhase;

    /// <summary>
    /// Stores references only; the controls are built later in Init. The Connected handler passes
    /// false, so SetConnectionStatus can enable Start once a connection is reported.
    /// </summary>
    public TabPageMeasurement(MeasureData measureData, MeasurementSettings settings, Database database, ProgramType programtype, AnalyzerConnector analyzer, string actualCustomerID, string actualSystemID) {

        _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
        _strTestPhase = SydaTia.Localize.GetText(_rm, "Label.Test.Text");

        // Stays true until the end of Init, which keeps the handlers that call SaveSettings from
        // writing config while the radios and boxes are being set up.
        _isInitializing = true;

        _database               = database;
        _programType            = programtype;

        _measureData            = measureData;
        _measurementSettings    = settings;

        _strActualCustomerID    = actualCustomerID;
        _strActualSystemID      = actualSystemID;

        _analyzer               = analyzer;
        _analyzer.Connected     += delegate { SetConnectionStatus(false); };

        _actualCycle            = 0;

        _arePreconditionsChecked    = false;

        _iLastColoredRow        = 0;

        _isErrorShown           = false;

        _strChannelInfo         = string.Empty;
    }

    /// <summary>
    /// Builds the three group boxes and their controls, restores the cell temperature and flow
    /// sources from config, binds the grid to the measurement table, and prepares the worker and
    /// the timer. Start is disabled at the end; SetConnectionStatus enables it when the analyzer
    /// reports a connection.
    /// </summary>
    public void Init() {

        Text = SydaTia.Localize.GetText(_rm, "Tab.Test.Text");

        _groupControl               = new UltraGroupBox();
        _groupControl.Text = SydaTia.Localize.GetText(_rm, "Group.Control.Text");
        _groupControl.ViewStyle     = GroupBoxViewStyle.Office2007RibbonGroup;
        TabPage.Controls.Add(_groupControl);

        _groupData                  = new UltraGroupBox();
        _groupData.Text             = SydaTia.Localize.GetText(_rm, "Group.Data.Text");
        _groupData.ViewStyle        = GroupBoxViewStyle.Office2007RibbonGroup;
        TabPage.Controls.Add(_groupData);

        _groupProgress              = new UltraGroupBox();
        _groupProgress.Text         = SydaTia.Localize.GetText(_rm, "Group.Progress.Text");
        _groupProgress.ViewStyle    = GroupBoxViewStyle.Office2007RibbonGroup;
        TabPage.Controls.Add(_groupProgress);

        _buttonStart            = new Obbera.UI.Controls.TButtonEx(_rm, "Start", Obbera.UI.Controls.TButtonEx.Schemes.Normal);
        _buttonStart.Enabled    = true;
        _buttonStart.Click      += new EventHandler(OnStartClicked);
        _groupControl.Controls.Add(_buttonStart);

        _buttonStop             = new Obbera.UI.Controls.TButtonEx(_rm, "Stop", Obbera.UI.Controls.TButtonEx.Schemes.Stop);
        _buttonStop.Click       += new EventHandler(OnStopClicked);
        _buttonStop.Enabled     = false;
        _groupControl.Controls.Add(_buttonStop);

        _buttonSave             = new Obbera.UI.Controls.TButtonEx(_rm, "Save", Obbera.UI.Controls.TButtonEx.Schemes.Normal);
        _buttonSave.Enabled     = false;
        _buttonSave.Click       += new EventHandler(OnButtonSave);
        _groupControl.Controls.Add(_buttonSave);

        _radioCellTempInstrument            = new Obbera.UI.Controls.TRadioButton();
        // AutoCheck is off, so each Click handler sets both radios of its pair itself and then
        // persists the choice.
        _radioCellTempInstrument.AutoCheck  = false;
        _radioCellTempInstrument.AutoSize   = true;
        _radioCellTempInstrument.Checked    = true;
        _radioCellTempInstrument.Text = SydaTia.Localize.GetText(_rm, "Radio.CellTempInstrument.Text");
        _radioCellTempInstrument.Click      += delegate { SetRadioCellTempInstrumentChecked(); };
        _groupControl.Controls.Add(_radioCellTempInstrument);

        _radioCellTempManual            = new Obbera.UI.Controls.TRadioButton();
        _radioCellTempManual.AutoCheck  = false;
        _radioCellTempManual.AutoSize   = true;
        _radioCellTempManual.Text = SydaTia.Localize.GetText(_rm, "Radio.CellTempManual.Text");
        // Enabling the box before calling SaveSettings matters: errors are only shown on enabled
        // boxes, so an empty or invalid manual entry gets flagged at once.
        _radioCellTempManual.Click      += delegate { _radioCellTempInstrument.Checked = false; _radioCellTempManual.Checked = true; _textCellTemp.Enabled = true; SaveSettings(); };
        _groupControl.Controls.Add(_radioCellTempManual);

        _textCellTemp               = new Obbera.UI.Controls.TTextBox();
        _textCellTemp.Width         = 100;
        // Up to eight characters of a masked decimal; SaveSettings then accepts only values from
        // -100 to 200.
        _textCellTemp.MaxLength     = 8;
        _textCellTemp.Masked        = Obbera.UI.Controls.TTextBox.Mask.Double;
        _textCellTemp.TextChanged   += delegate { SaveSettings(); };
        _groupControl.Controls.Add(_textCellTemp);

        _labelUnitCellTemp      = new Obbera.UI.Controls.TLabel();
        _labelUnitCellTemp.Text = ElnoRex.Unit.GetUnitName(Einheit.Farenheit);
        _groupControl.Controls.Add(_labelUnitCellTemp);

        // Reads the stored cell temperature, with the sentinel as default so a missing key means
        // instrument mode. Example: stored "68.5" parses and differs from the sentinel, so manual
        // mode is selected with 68.5 in the box; unparseable text or the sentinel selects the
        // instrument.
        Config cfg             = new Config(_database);
        string strCellTemp     = cfg.getValue(CellTempConfig, CellTempFromAnalyzer.ToString());
        float  fCellTemp       = CellTempFromAnalyzer;
        if (float.TryParse(strCellTemp, out fCellTemp) && fCellTemp != CellTempFromAnalyzer) {
            _radioCellTempInstrument.Checked    = false;
            _radioCellTempManual.Checked        = true;
            _textCellTemp.Text                  = fCellTemp.ToString();
        }
        else {
            // Runs while _isInitializing is still true, so its SaveSettings call returns at once.
            // Without the flag, SaveSettings would read _textFlow, which is created only further
            // down.
            SetRadioCellTempInstrumentChecked();
        }

        _radioFlowInstrument            = new Obbera.UI.Controls.TRadioButton();
        _radioFlowInstrument.AutoSize   = true;
        _radioFlowInstrument.Checked    = true;
        _radioFlowInstrument.Text = SydaTia.Localize.GetText(_rm, "Radio.FlowInstrument.Text");
        _radioFlowInstrument.AutoCheck  = false;
        _radioFlowInstrument.Click      += delegate { SetRadioFlowInstrumentChecked(); };
        _groupControl.Controls.Add(_radioFlowInstrument);

        _radioFlowManual            = new Obbera.UI.Controls.TRadioButton();
        _radioFlowManual.AutoCheck  = false;
        _radioFlowManual.AutoSize   = true;
        _radioFlowManual.Text = SydaTia.Localize.GetText(_rm, "Radio.FlowManual.Text");
        // Mirrors the manual cell temperature handler: enabling the box first lets SaveSettings
        // flag an invalid flow entry.
        _radioFlowManual.Click      += delegate { _radioFlowManual.Checked = true; _radioFlowInstrument.Checked = false; _textFlow.Enabled = true; SaveSettings(); };
        _groupControl.Controls.Add(_radioFlowManual);

        _textFlow               = new Obbera.UI.Controls.TTextBox();
        _textFlow.Width         = 100;
        // SaveSettings accepts only flows strictly between 0 and 10.
        _textFlow.MaxLength     = 8;
        _textFlow.Masked        = Obbera.UI.Controls.TTextBox.Mask.Double;
        _textFlow.TextChanged   += delegate { SaveSettings(); };
        _groupControl.Controls.Add(_textFlow);

        _labelUnitFlow          = new Obbera.UI.Controls.TLabel();
        _labelUnitFlow.Text     = ElnoRex.Unit.GetUnitName(Einheit.CFM);
        _groupControl.Controls.Add(_labelUnitFlow);

        // Restores the flow source the same way. Example: stored "2.5" selects manual flow 2.5,
        // while the flow sentinel or unparseable text selects the instrument.
        string strFlow              = cfg.getValue(FlowConfig, "-1");
        float  fFlow                = FlowFromAnalyzer;
        if (float.TryParse(strFlow, out fFlow) && fFlow != FlowFromAnalyzer) {
            _radioFlowInstrument.Checked    = false;
            _radioFlowManual.Checked        = true;
            _textFlow.Text                  = fFlow.ToString();
        }
        else {
            SetRadioFlowInstrumentChecked();
        }

        _infoDevice             = new Obbera.UI.Controls.TInfoBox();
        // The button asks the analyzer to connect again. The outcome is handled by
        // SetConnectionStatus through the Connected subscription made in the constructor.
        _infoDevice.Click       += new EventHandler(OnRetryConnection);
        _infoDevice.ButtonText = SydaTia.Localize.GetText(_rm, "Button.RetryConnection.Text");
        _groupControl.Controls.Add(_infoDevice);

        _labelTime              = new Obbera.UI.Controls.TLabel();
        _labelTime.Top          = 40;
        _labelTime.Left         = 20;
        _labelTime.Text         = "0:00";
        _labelTime.Font         = new Font("Arial", 20, FontStyle.Bold);
        _labelTime.ForeColor    = System.Drawing.Color.Black;
        // Keeps the phase label 10 pixels to the right of the time, which gets wider past an hour.
        // The handler is attached after the initial text is set because _labelPhase is created
        // only below.
        _labelTime.TextChanged  += delegate { _labelPhase.Left = _labelTime.Right + 10; };
        _groupProgress.Controls.Add(_labelTime);

        _labelPhase             = new Obbera.UI.Controls.TLabel();
        _labelPhase.Top         = 40;
        _labelPhase.Left        = _labelTime.Right + 10;
        _labelPhase.Text = SydaTia.Localize.GetText(_rm, "Label.Waiting.Text");
        _labelPhase.Font        = new Font("Arial", 20, FontStyle.Bold);
        _labelPhase.ForeColor   = System.Drawing.Color.Black;
        _groupProgress.Controls.Add(_labelPhase);

        _progressControl        = new Obbera.UI.Controls.TProgressControl();
        _groupProgress.Controls.Add(_progressControl);

        // results
        InitResults();

        // grid
        _gridData                                                                           = new UltraGrid();
        _gridData.DisplayLayout.Appearance.BackColor                                        = System.Drawing.Color.Transparent;
        _gridData.DisplayLayout.ScrollBarLook.ViewStyle                                     = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
        _gridData.DisplayLayout.ViewStyle                                                   = ViewStyle.SingleBand;
        _gridData.DisplayLayout.BorderStyle                                                 = Infragistics.Win.UIElementBorderStyle.Rounded1;
        _gridData.DisplayLayout.CaptionVisible                                              = Infragistics.Win.DefaultableBoolean.False;
        _gridData.DisplayLayout.MaxColScrollRegions                                         = 1;
        _gridData.DisplayLayout.MaxRowScrollRegions                                         = 1;
        _gridData.DisplayLayout.ScrollStyle                                                 = ScrollStyle.Immediate;
        _gridData.DisplayLayout.Override.BorderStyleCell                                    = Infragistics.Win.UIElementBorderStyle.Dotted;
        _gridData.DisplayLayout.Override.BorderStyleRow                                     = Infragistics.Win.UIElementBorderStyle.None;
        AppearanceBase appearanceCell                                                       = new Infragistics.Win.Appearance();
        appearanceCell.BorderColor                                                          = Color.Silver;
        appearanceCell.TextTrimming                                                         = TextTrimming.EllipsisCharacter;
        _gridData.DisplayLayout.Override.CellAppearance                                     = appearanceCell;
        _gridData.DisplayLayout.Override.CellClickAction                                    = CellClickAction.RowSelect;
        _gridData.DisplayLayout.Override.CellPadding                                        = 0;
        AppearanceBase appearanceHeader                                                     = new Infragistics.Win.Appearance();
        appearanceHeader.BackColor                                                          = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
        appearanceHeader.BackColor2                                                         = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
        appearanceHeader.BackGradientAlignment                                              = GradientAlignment.Element;
        appearanceHeader.BackGradientStyle                                                  = GradientStyle.Vertical;
        appearanceHeader.ForeColor                                                          = Color.Black;
        appearanceHeader.TextHAlign                                                         = HAlign.Left;
        appearanceHeader.ThemedElementAlpha                                                 = Alpha.UseAlphaLevel;
        _gridData.DisplayLayout.Override.HeaderAppearance                                   = appearanceHeader;
        _gridData.DisplayLayout.Override.HeaderClickAction                                  = HeaderClickAction.SortSingle;
        _gridData.DisplayLayout.Override.RowSelectors                                       = Infragistics.Win.DefaultableBoolean.False;
        _gridData.DisplayLayout.AutoFitStyle                                                = AutoFitStyle.ExtendLastColumn;
        // Cancels every delete request, so the user cannot remove recorded rows through the grid;
        // in this class rows are cleared only by OnStartClicked.
        _gridData.BeforeRowsDeleted += delegate( object sender, BeforeRowsDeletedEventArgs e ) { e.Cancel = true; };
        _measureData.FromXml(string.Empty);
        // The grid binds directly to _measureData.Data, so rows added by AddRow appear without
        // further calls.
        _gridData.DataSource                                                                = _measureData.Data;
        _groupData.Controls.Add(_gridData);

        // Columns 0 to 7 must exist here, matching the eight values AddRow writes.
        _gridData.DisplayLayout.Bands[0].Columns[0].Width                                   = 80;
        _gridData.DisplayLayout.Bands[0].Columns[1].Width                                   = 80;
        _gridData.DisplayLayout.Bands[0].Columns[2].Width                                   = 80;
        _gridData.DisplayLayout.Bands[0].Columns[3].Width                                   = 80;
        _gridData.DisplayLayout.Bands[0].Columns[4].Width                                   = 80;
        _gridData.DisplayLayout.Bands[0].Columns[5].Width                                   = 80;
        _gridData.DisplayLayout.Bands[0].Columns[6].Width                                   = 80;
        _gridData.DisplayLayout.Bands[0].Columns[7].Width                                   = 80;

        // The worker neither reports progress nor supports cancellation; SetColorsGrid starts it
        // only when it is idle.
        _workerAverage                          = new System.ComponentModel.BackgroundWorker();
        _workerAverage.WorkerReportsProgress    = false;
        _workerAverage.WorkerSupportsCancellation = false;
        _workerAverage.DoWork                   += new System.ComponentModel.DoWorkEventHandler(WorkerAverageDoWork);
        _workerAverage.RunWorkerCompleted       += new System.ComponentModel.RunWorkerCompletedEventHandler(WorkerAverageRunWorkerCompleted);
        // Runs the statistics once on the empty table, so every result box starts with '-'.
        SetColorsGrid();
        _gridData.Rows.ExpandAll(true);
        // Draws the phase marks from the current settings; OnStartClicked redraws them, so changed
        // settings take effect on the next run.
        AddTicks();

        // Ticks every 200 ms, but OnTimerTick does its work only once per scheduled second, so a
        // late schedule is caught up one second per tick.
        _timer          = new System.Windows.Forms.Timer();
        _timer.Enabled  = false;
        _timer.Interval = 200;
        _timer.Tick     += new EventHandler(OnTimerTick);

        // Until the analyzer reports a connection, the page shows a waiting status with no retry
        // button, and Start stays disabled.
        _infoDevice.Text = SydaTia.Localize.GetText(_rm, "Info.ConnectionTry.Text");
        _infoDevice.ShowButton  = false;
        _infoDevice.Icon        = (Icon) _rm.GetObject("InfoWait");
        _buttonStart.Enabled    = false;

        TabPage.Resize += new EventHandler(OnResize);
        _isInitializing = false;
    }

    /// <summary>
    /// Switches flow to the analyzer: clears and disables the manual box, drops its error text and,
    /// through SaveSettings, stores the sentinel. Refresh repaints the box at once.
    /// </summary>
    private void SetRadioFlowInstrumentChecked() {
        _radioFlowManual.Checked        = false;
        _radioFlowInstrument.Checked    = true;
        _textFlow.Text                  = "";
        _textFlow.ErrorString           = "";
        _textFlow.Enabled               = false;
        _textFlow.Refresh();
        SaveSettings();
    }

    /// <summary>
    /// Cell temperature counterpart of SetRadioFlowInstrumentChecked;
    /// ReplaceIncorrectValuesByAnalyzerValues also calls it to discard an invalid manual entry.
    /// </summary>
    private void SetRadioCellTempInstrumentChecked() {
        _radioCellTempManual.Checked          = false;
        _radioCellTempInstrument.Checked      = true;
        _textCellTemp.Text                    = "";
        _textCellTemp.ErrorString             = "";
        _textCellTemp.Enabled                 = false;
        _textCellTemp.Refresh();
        SaveSettings();
    }

    /// <summary>
    /// Validates both manual boxes, shows an error on each enabled box that holds an invalid value,
    /// and writes both config keys on every call. A key gets its sentinel when the instrument radio
    /// is checked or the typed value is invalid, so a bad entry is never stored as a manual value.
    /// </summary>
    private void SaveSettings() {
        if (_isInitializing) {
            return;
        }

        // TryParse leaves fData at 0 when parsing fails, and 0 lies inside the range, so the parse
        // flag alone covers that case. Example: "250" parses but exceeds 200 and is flagged; "abc"
        // fails to parse and is flagged.
        float fData = 0f;
        bool isNotOk = false;
        if (!float.TryParse(_textCellTemp.Text, out fData)) {
            isNotOk = true;
        }
        if (fData < -100 || fData > 200) {
            isNotOk = true;
        }
        // A disabled box (instrument mode) never shows an error, because its empty text is
        // expected there.
        if (isNotOk && _textCellTemp.Enabled) {
            _textCellTemp.ErrorString = SydaTia.Localize.GetText(_rm, "Label.InvalidValue.Text");
        }
        else {
            _textCellTemp.ErrorString = string.Empty;
        }

        fData       = 0f;
        bool isFlowNotOk = false;
        if (!float.TryParse(_textFlow.Text, out fData)) {
            isFlowNotOk = true;
        }
        // Flow must lie strictly between 0 and 10: "0" and "10" are flagged, "9.99" passes. A
        // failed parse also fails this test, since fData is then 0.
        if (fData <= 0 || fData >= 10) {
            isFlowNotOk = true;
        }
        if (isFlowNotOk && _textFlow.Enabled) {
            _textFlow.ErrorString = SydaTia.Localize.GetText(_rm, "Label.InvalidValue.Text");
        }
        else {
            _textFlow.ErrorString = string.Empty;
        }

        Config cfg = new Config(_database);
        // Because invalid entries fall back to the sentinel here, Init restores manual mode only
        // for a value that passed these checks.
        if (_radioCellTempInstrument.Checked || isNotOk) {
            cfg.setValue(CellTempConfig, CellTempFromAnalyzer.ToString());
        }
        else {
            cfg.setValue(CellTempConfig, _textCellTemp.Text);
        }
        if (_radioFlowInstrument.Checked || isFlowNotOk) {
            cfg.setValue(FlowConfig, FlowFromAnalyzer.ToString());
        }
        else {
            cfg.setValue(FlowConfig, _textFlow.Text);
        }
    }

    private void OnRetryConnection(object sender, EventArgs e) {
        _analyzer.TryConnect();
    }

    /// <summary>
    /// Updates the status box and the Start button from the analyzer state. The Connected handler
    /// passes false, while timer-driven calls pass true; only a call with false enables Start and
    /// hides the retry button. A lost connection stops any running measurement.
    /// </summary>
    private void SetConnectionStatus(bool isStarted) {
        if (_analyzer.IsConnected) {
            // An analyzer error takes precedence over every other status, with any missing-channel
            // note appended.
            string strError = _analyzer.ErrorState;
            if (strError.Length > 0) {
                _infoDevice.Text    = (strError + " " + _strChannelInfo).Trim();
                _infoDevice.Icon    = (Icon) _rm.GetObject("InfoError");
            }
            else if (!_arePreconditionsChecked) {
                string strZulu = string.Empty;
                // Reading the name and serial is tried twice. If both attempts throw
                // DeviceException, the method returns without setting _arePreconditionsChecked or
                // enabling Start, so a later call repeats the check.
                try {
                    strZulu = _analyzer.DeviceName + " " + _analyzer.SerialNumber;
                }
                catch (DeviceException) {
                    try {
                        strZulu = _analyzer.DeviceName + " " + _analyzer.SerialNumber;
                    }
                    catch (DeviceException) {
                        return;
                    }
                }

                Config cfg     = new Config(_database);
                // Method 0 turns on the two lookups below; any other method goes straight to the
                // OK status.
                bool   isHamlet = (cfg.ComplianceTestingMethod == 0);

                Measurement me = new Measurement(_database);
                // Looks for a measurement of type 3045 for this instrument, from midnight five
                // days ago until now. If none is found, the warning is shown and the type 3041
                // lookup is skipped.
                if (isHamlet && !me.IsMeasurementAvailable(3045, DateTime.Today.AddDays(-5), DateTime.Now, strZulu)) {
                    _infoDevice.Text = (SydaTia.Localize.GetText(_rm, "Info.Repeatability.Text") + " " + _strChannelInfo).Trim();
                    _infoDevice.Icon = (Icon) _rm.GetObject("InfoWarning");
                }
                else if (isHamlet && !me.IsMeasurementAvailable(3041, DateTime.Now.AddHours(-12), DateTime.Now, strZulu)) {
                    _infoDevice.Text = (SydaTia.Localize.GetText(_rm, "Info.Pretest.Text") + " " + _strChannelInfo).Trim();
                    _infoDevice.Icon = (Icon) _rm.GetObject("InfoWarning");
                }
                else {
                    _infoDevice.Text = (SydaTia.Localize.GetText(_rm, "Info.ConnectionOK.Text") + " " + _strChannelInfo).Trim();
                    _infoDevice.Icon = (Icon) _rm.GetObject("InfoOK");
                }
                // Set even when a warning is shown, so warnings do not block Start; they stay
                // visible until a later status replaces them.
                _arePreconditionsChecked = true;
            }
            else {
                // After the one-time check, missing channels turn the OK status into a warning
                // that lists them.
                if (_strChannelInfo.Length > 0) {
                    _infoDevice.Text    = _strChannelInfo;
                    _infoDevice.Icon    = (Icon) _rm.GetObject("InfoWarning");
                }
                else {
                    _infoDevice.Text = SydaTia.Localize.GetText(_rm, "Info.ConnectionOK.Text");
                    _infoDevice.Icon = (Icon) _rm.GetObject("InfoOK");
                }
            }
            // Calls from the timer leave Start as it is, so a running measurement cannot be
            // started a second time.
            if (!isStarted) {
                _infoDevice.ShowButton = false;
                _buttonStart.Enabled = true;
                return;
            }
        }
        else {
            // Stops the run because the analyzer is gone. StopMeasurement enables Save, and the
            // next line turns it off again, so a run cut short by a lost connection cannot be
            // saved.
            StopMeasurement();

            _buttonSave.Enabled = false;

            _infoDevice.Text        = SydaTia.Localize.GetText(_rm, "Info.ConnectionFailed.Text");
            _infoDevice.ShowButton  = true;
            _infoDevice.Icon        = (Icon) _rm.GetObject("InfoError");
            _buttonStart.Enabled    = false;
        }
    }

    /// <summary>
    /// Builds the results area in _groupData: a row per channel (O2, CO, NO, NO2, cell temperature,
    /// flow) and columns for mean, maximum absolute deviation and maximum relative deviation, each
    /// box followed by a unit label. Cell temperature has no relative box. Positions are computed
    /// once here; OnResize only places the grid below them.
    /// </summary>
    private void InitResults() {

        int iTop    = 25;
        int iLeft   = 15;

        // labels
        _labelO2                = new Obbera.UI.Controls.TLabel();
        _labelO2.Text = SydaTia.Localize.GetText(_rm, "Label.O2.Text");
        _groupData.Controls.Add(_labelO2);
        _labelCO                = new Obbera.UI.Controls.TLabel();
        _labelCO.Text = SydaTia.Localize.GetText(_rm, "Label.CO.Text");
        _groupData.Controls.Add(_labelCO);
        _labelNO                = new Obbera.UI.Controls.TLabel();
        _labelNO.Text = SydaTia.Localize.GetText(_rm, "Label.NO.Text");
        _groupData.Controls.Add(_labelNO);
        _labelNO2               = new Obbera.UI.Controls.TLabel();
        _labelNO2.Text = SydaTia.Localize.GetText(_rm, "Label.NO2.Text");
        _groupData.Controls.Add(_labelNO2);
        _labelCellTemp          = new Obbera.UI.Controls.TLabel();
        _labelCellTemp.Text = SydaTia.Localize.GetText(_rm, "Column.CellTemp.Text");
        _groupData.Controls.Add(_labelCellTemp);
        _labelFlow              = new Obbera.UI.Controls.TLabel();
        _labelFlow.Text = SydaTia.Localize.GetText(_rm, "Column.Flow.Text");
        _groupData.Controls.Add(_labelFlow);

        // means
        _textO2Mean                 = new Obbera.UI.Controls.TTextBox();
        _textO2Mean.ReadOnly        = true;
        _textO2Mean.Width           = 80;
        _groupData.Controls.Add(_textO2Mean);

        _textCOMean                 = new Obbera.UI.Controls.TTextBox();
        _textCOMean.ReadOnly        = true;
        _textCOMean.Width           = 80;
        _groupData.Controls.Add(_textCOMean);

        _textNOMean                 = new Obbera.UI.Controls.TTextBox();
        _textNOMean.ReadOnly        = true;
        _textNOMean.Width           = 80;
        _groupData.Controls.Add(_textNOMean);

        _textNO2Mean                = new Obbera.UI.Controls.TTextBox();
        _textNO2Mean.ReadOnly       = true;
        _textNO2Mean.Width          = 80;
        _groupData.Controls.Add(_textNO2Mean);

        _textCellTempMean           = new Obbera.UI.Controls.TTextBox();
        _textCellTempMean.ReadOnly  = true;
        _textCellTempMean.Width     = 80;
        _groupData.Controls.Add(_textCellTempMean);

        _textFlowMean               = new Obbera.UI.Controls.TTextBox();
        _textFlowMean.ReadOnly      = true;
        _textFlowMean.Width         = 80;
        _groupData.Controls.Add(_textFlowMean);

        // deviations abs
        _textO2DevAbs               = new Obbera.UI.Controls.TTextBox();
        _textO2DevAbs.ReadOnly      = true;
        _textO2DevAbs.Width         = 80;
        _groupData.Controls.Add(_textO2DevAbs);

        _textCODevAbs               = new Obbera.UI.Controls.TTextBox();
        _textCODevAbs.ReadOnly      = true;
        _textCODevAbs.Width         = 80;
        _groupData.Controls.Add(_textCODevAbs);

        _textNODevAbs               = new Obbera.UI.Controls.TTextBox();
        _textNODevAbs.ReadOnly      = true;
        _textNODevAbs.Width         = 80;
        _groupData.Controls.Add(_textNODevAbs);

        _textNO2DevAbs              = new Obbera.UI.Controls.TTextBox();
        _textNO2DevAbs.ReadOnly     = true;
        _textNO2DevAbs.Width        = 80;
        _groupData.Controls.Add(_textNO2DevAbs);

        _textCellTempDevAbs         = new Obbera.UI.Controls.TTextBox();
        _textCellTempDevAbs.ReadOnly    = true;
        _textCellTempDevAbs.Width       = 80;
        ToolTip ttCellTemp              = new ToolTip();
        ttCellTemp.SetToolTip(_textCellTempDevAbs, SydaTia.Localize.GetText(_rm, "Label.MaxDevCellTemp.Help"));
        _groupData.Controls.Add(_textCellTempDevAbs);

        _textFlowDevAbs             = new Obbera.UI.Controls.TTextBox();
        _textFlowDevAbs.ReadOnly    = true;
        _textFlowDevAbs.Width       = 80;
        _groupData.Controls.Add(_textFlowDevAbs);

        // deviations rel
        _textO2DevRel               = new Obbera.UI.Controls.TTextBox();
        _textO2DevRel.ReadOnly      = true;
        _textO2DevRel.Width         = 80;
        ToolTip ttO2                = new ToolTip();
        ttO2.SetToolTip(_textO2DevRel, SydaTia.Localize.GetText(_rm, "Label.MaxDevO2.Help"));
        _groupData.Controls.Add(_textO2DevRel);

        _textCODevRel               = new Obbera.UI.Controls.TTextBox();
        _textCODevRel.ReadOnly      = true;
        _textCODevRel.Width         = 80;
        ToolTip ttCO                = new ToolTip();
        ttCO.SetToolTip(_textCODevRel, SydaTia.Localize.GetText(_rm, "Label.MaxDevRel.Help"));
        _groupData.Controls.Add(_textCODevRel);

        _textNODevRel               = new Obbera.UI.Controls.TTextBox();
        _textNODevRel.ReadOnly      = true;
        _textNODevRel.Width         = 80;
        ToolTip ttNO                = new ToolTip();
        ttNO.SetToolTip(_textNODevRel, SydaTia.Localize.GetText(_rm, "Label.MaxDevRel.Help"));
        _groupData.Controls.Add(_textNODevRel);

        _textNO2DevRel              = new Obbera.UI.Controls.TTextBox();
        _textNO2DevRel.ReadOnly     = true;
        _textNO2DevRel.Width        = 80;
        ToolTip ttNO2               = new ToolTip();
        ttNO2.SetToolTip(_textNO2DevRel, SydaTia.Localize.GetText(_rm, "Label.MaxDevRel.Help"));
        _groupData.Controls.Add(_textNO2DevRel);

        _textFlowDevRel             = new Obbera.UI.Controls.TTextBox();
        _textFlowDevRel.ReadOnly    = true;
        _textFlowDevRel.Width       = 80;
        ToolTip ttFlow              = new ToolTip();
        ttFlow.SetToolTip(_textFlowDevRel, SydaTia.Localize.GetText(_rm, "Label.MaxDevFlow.Help"));
        _groupData.Controls.Add(_textFlowDevRel);

        // column headers
        _labelMeanAvg               = new Obbera.UI.Controls.TLabel();
        _labelMeanAvg.Text = SydaTia.Localize.GetText(_rm, "Label.MeanAvg.Text");
        _groupData.Controls.Add(_labelMeanAvg);

        _labelMaxDevAbs             = new Obbera.UI.Controls.TLabel();
        _labelMaxDevAbs.Text = SydaTia.Localize.GetText(_rm, "Label.MaxDevAbs.Text");
        _groupData.Controls.Add(_labelMaxDevAbs);

        _labelMaxDevRel             = new Obbera.UI.Controls.TLabel();
        _labelMaxDevRel.Text = SydaTia.Localize.GetText(_rm, "Label.MaxDevRel.Text");
        _groupData.Controls.Add(_labelMaxDevRel);

        // column x locations
        int iWidth = 120;
        if (_labelMeanAvg.Width > iWidth) {
            iWidth = _labelMeanAvg.Width;
        }
        if (_labelMaxDevAbs.Width > iWidth) {
            iWidth = _labelMaxDevAbs.Width;
        }
        if (_labelMaxDevRel.Width > iWidth) {
            iWidth = _labelMaxDevRel.Width;
        }
        iWidth += 10;

        // rows in labels
        _labelMeanAvg.Top           = iTop;

        // Rows stack 6 pixels apart, starting below the header row.
        _labelO2.Top                = _labelMeanAvg.Bottom + 6;
        _labelO2.Left               = iLeft;

        _labelCO.Top                = _labelO2.Bottom + 6;
        _labelCO.Left               = iLeft;

        _labelNO.Top                = _labelCO.Bottom + 6;
        _labelNO.Left               = iLeft;

        _labelNO2.Top               = _labelNO.Bottom + 6;
        _labelNO2.Left              = iLeft;

        _labelCellTemp.Top          = _labelNO2.Bottom + 6;
        _labelCellTemp.Left         = iLeft;

        _labelFlow.Top              = _labelCellTemp.Bottom + 6;
        _labelFlow.Left             = iLeft;

        _iTopGrid                   = _labelNO2.Bottom + 10;

        // column x position
        if (_labelO2.Right > iLeft) {
            iLeft = _labelO2.Right;
        }
        if (_labelCO.Right > iLeft) {
            iLeft = _labelCO.Right;
        }
        if (_labelNO.Right > iLeft) {
            iLeft = _labelNO.Right;
        }
        if (_labelNO2.Right > iLeft) {
            iLeft = _labelNO2.Right;
        }
        if (_labelCellTemp.Right > iLeft) {
            iLeft = _labelCellTemp.Right;
        }
        if (_labelFlow.Right > iLeft) {
            iLeft = _labelFlow.Right;
        }
        iLeft += 10;

        // positions for mean column
        _labelMeanAvg.Left          = iLeft;

        _textO2Mean.Left            = iLeft;
        // Each box sits 2 pixels above its row label; the unit labels add those 2 pixels back, so
        // they share the label's top.
        _textO2Mean.Top             = _labelO2.Top - 2;

        _textCOMean.Left            = iLeft;
        _textCOMean.Top             = _labelCO.Top - 2;

        _textNOMean.Left            = iLeft;
        _textNOMean.Top             = _labelNO.Top - 2;

        _textNO2Mean.Left           = iLeft;
        _textNO2Mean.Top            = _labelNO2.Top - 2;

        _textCellTempMean.Left      = iLeft;
        _textCellTempMean.Top       = _labelCellTemp.Top - 2;

        _textFlowMean.Left          = iLeft;
        _textFlowMean.Top           = _labelFlow.Top - 2;

        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("%", _textO2Mean.Right + 5, _textO2Mean.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("ppm", _textCOMean.Right + 5, _textCOMean.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("ppm", _textNOMean.Right + 5, _textNOMean.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("ppm", _textNO2Mean.Right + 5, _textNO2Mean.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("°F", _textCellTempMean.Right + 5, _textCellTempMean.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("l/min", _textFlowMean.Right + 5, _textFlowMean.Top + 2));

        // Moves to the next column by the computed pitch.
        iLeft += iWidth;

        // positions for deviation absolute column
        _labelMaxDevAbs.Left        = iLeft;
        _labelMaxDevAbs.Top         = _labelMeanAvg.Top;

        _textO2DevAbs.Left          = iLeft;
        _textO2DevAbs.Top           = _labelO2.Top - 2;

        _textCODevAbs.Left          = iLeft;
        _textCODevAbs.Top           = _labelCO.Top - 2;

        _textNODevAbs.Left          = iLeft;
        _textNODevAbs.Top           = _labelNO.Top - 2;

        _textNO2DevAbs.Left         = iLeft;
        _textNO2DevAbs.Top          = _labelNO2.Top - 2;

        _textCellTempDevAbs.Left    = iLeft;
        _textCellTempDevAbs.Top     = _labelCellTemp.Top - 2;

        _textFlowDevAbs.Left        = iLeft;
        _textFlowDevAbs.Top         = _labelFlow.Top - 2;

        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("%", _textO2DevAbs.Right + 5, _textO2DevAbs.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("ppm", _textCODevAbs.Right + 5, _textCODevAbs.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("ppm", _textNODevAbs.Right + 5, _textNODevAbs.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("ppm", _textNO2DevAbs.Right + 5, _textNO2DevAbs.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("°F", _textCellTempDevAbs.Right + 5, _textCellTempDevAbs.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("l/min", _textFlowDevAbs.Right + 5, _textFlowDevAbs.Top + 2));

        iLeft += iWidth;

        // positions for deviation relative column
        _labelMaxDevRel.Left        = iLeft;
        _labelMaxDevRel.Top         = _labelMeanAvg.Top;

        _textO2DevRel.Left          = iLeft;
        _textO2DevRel.Top           = _labelO2.Top - 2;

        _textCODevRel.Left          = iLeft;
        _textCODevRel.Top           = _labelCO.Top - 2;

        _textNODevRel.Left          = iLeft;
        _textNODevRel.Top           = _labelNO.Top - 2;

        _textNO2DevRel.Left         = iLeft;
        _textNO2DevRel.Top          = _labelNO2.Top - 2;

        _textFlowDevRel.Left       = iLeft;
        _textFlowDevRel.Top        = _labelFlow.Top - 2;

        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("%", _textO2DevRel.Right + 5, _textO2DevRel.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("%", _textCODevRel.Right + 5, _textCODevRel.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("%", _textNODevRel.Right + 5, _textNODevRel.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("%", _textNO2DevRel.Right + 5, _textNO2DevRel.Top + 2));
        _groupData.Controls.Add(new Obbera.UI.Controls.TLabel("%", _textFlowDevRel.Right + 5, _textFlowDevRel.Top + 2));
    }

    /// <summary>
    /// Lays out the three groups: controls on the left, data on the right, progress across the
    /// bottom at a fixed height of 100. The control group is half the width minus 30, at most 400.
    /// Example: a 1000-pixel tab gives (1000-30)/2 = 485, capped to 400, so the data group starts
    /// at 415 and is 1000-415-5 = 580 wide.
    /// </summary>
    private void OnResize(object sender, EventArgs e) {

        _groupProgress.Height       = 100;

        int gb = (TabControl.Width - 30) / 2;
        if (gb > 400) {
            gb = 400;
        }

        _groupControl.Left          = 5;
        _groupControl.Top           = 10;
        _groupControl.Width         = gb;
        // Leaves 50 pixels in addition to the progress group; a 700-pixel-high tab gives
        // 700-100-50 = 550.
        _groupControl.Height        = TabControl.Height - _groupProgress.Height - 50;

        _groupData.Left             = _groupControl.Right + 10;
        _groupData.Top              = _groupControl.Top;
        _groupData.Width            = TabControl.Width - _groupData.Left - 5;
        _groupData.Height           = _groupControl.Height;

        _groupProgress.Left         = _groupControl.Left;
        _groupProgress.Top          = _groupControl.Bottom + 10;
        _groupProgress.Width        = _groupData.Right - _groupControl.Left;

        _buttonStart.Left           = 10;
        _buttonStart.Top            = 30;

        _buttonStop.Left            = _buttonStart.Left;
        _buttonStop.Top             = _buttonStart.Bottom + 10;

        _buttonSave.Left            = _buttonStart.Left;
        _buttonSave.Top             = _buttonStop.Bottom + 10;

        _radioCellTempInstrument.Top    = _buttonSave.Bottom + 20;
        _radioCellTempInstrument.Left   = _buttonStart.Left;

        _radioCellTempManual.Top        = _radioCellTempInstrument.Bottom + 10;
        _radioCellTempManual.Left       = _buttonStart.Left;

        _textCellTemp.Left          = _buttonSave.Left + 20;
        _textCellTemp.Top           = _radioCellTempManual.Bottom + 8;

        _labelUnitCellTemp.Left     = _textCellTemp.Right + 5;
        _labelUnitCellTemp.Top      = _textCellTemp.Top + 2;

        _radioFlowInstrument.Top        = _textCellTemp.Bottom + 20;
        _radioFlowInstrument.Left       = _buttonStart.Left;

        _radioFlowManual.Top            = _radioFlowInstrument.Bottom + 10;
        _radioFlowManual.Left           = _buttonStart.Left;

        _textFlow.Left              = _buttonSave.Left + 20;
        _textFlow.Top               = _radioFlowManual.Bottom + 8;

        _labelUnitFlow.Left         = _textFlow.Right + 5;
        _labelUnitFlow.Top          = _textFlow.Top + 2;

        _infoDevice.Left            = 10;
        _infoDevice.Width           = _groupControl.Width - 24;
        _infoDevice.Top             = _textFlow.Bottom + 20;
        // The status box fills what is left of the control group below the flow box.
        _infoDevice.Height          = _groupControl.Height - _infoDevice.Top - 10;

        _gridData.Left              = 10;
        _gridData.Width             = _groupData.Width - 24;
        // The grid starts 15 pixels below the last result row and fills the rest of the data
        // group.
        _gridData.Top               = _labelFlow.Bottom + 15;
        _gridData.Height            = _groupData.Height - _gridData.Top;

        _progressControl.Top        = 20;
        _progressControl.Height     = 60;
        // The bar is placed right of the phase label as it stands at resize time. The label moves
        // when the time text changes, but the bar moves only on resize.
        _progressControl.Left       = _labelPhase.Right + 15;
        _progressControl.Width      = _groupProgress.Width - _progressControl.Left - 16;
    }

    /// <summary>
    /// Starts a new run: clears earlier rows, falls back to the instrument for any manual value
    /// that is empty or flagged, starts the analyzer and locks the source choices. If the
    /// analyzer's Start throws, an error is shown and the method returns with the rows already
    /// cleared and the controls unchanged.
    /// </summary>
    private void OnStartClicked(object sender, EventArgs e) {
        _iLastColoredRow        = 0;
        _measureData.Data.Rows.Clear();
        // Must run while the manual boxes are still enabled, because it relies on the error
        // strings that SaveSettings sets only on enabled boxes.
        ReplaceIncorrectValuesByAnalyzerValues();
        _measureData.StartTime  = DateTime.Now;
        try {
            _analyzer.Start();
        }
        catch {
            Obbera.UI.Errors.Error.showError(TabControl, _rm, 31017);
            return;
        }

        // Name and serial are kept with the data and later form the remark written by
        // SaveMeasurementData.
        _measureData.Instrument     = _analyzer.DeviceName;
        _measureData.SerialNumber   = _analyzer.SerialNumber;

        _buttonStop.Enabled                     = true;
        _buttonStart.Enabled                    = false;

        _radioCellTempInstrument.Enabled        = false;
        _radioCellTempManual.Enabled            = false;
        _radioFlowInstrument.Enabled            = false;
        _radioFlowManual.Enabled                = false;
        _textCellTemp.Enabled                   = false;
        _textFlow.Enabled                       = false;

        // The schedule starts now, so the first tick handles second 0 at once. _dateTimeStart
        // takes the same instant, which makes elapsed time a whole number of seconds at each
        // processed tick.
        _nextTimerSecond        = System.DateTime.Now;
        _isInOnTimerTick        = false;

        _timer.Enabled          = true;
        _dateTimeStart          = _nextTimerSecond;

        _timeRead               = new TimeSpan(0);
        // Ramp-up is sent to the analyzer as Measuring, so starting with Measuring means the first
        // tick does not call SetPhase.
        _actualPhase            = MeasurePhase.Measuring;
        _actualCycle            = 0;
        // Labels the first written row; each row carries the phase chosen when its read time was
        // scheduled.
        _phaseRead              = SydaTia.Localize.GetText(_rm, "Label.RampUp.Text");
        _labelPhase.Text        = _phaseRead;
        _labelPhase.ForeColor   = ComplianceColor.RampUpPhase;
        AddTicks();
    }

    /// <summary>
    /// Switches each manual source whose entry is empty or flagged back to the instrument, so a run
    /// never uses a bad typed value; valid manual entries are kept.
    /// </summary>
    private void ReplaceIncorrectValuesByAnalyzerValues() {
        if (_radioCellTempManual.Checked) {
            if (_textCellTemp.Text.Trim() == "" || _textCellTemp.ErrorString.Length > 0) {
                SetRadioCellTempInstrumentChecked();
            }
        }
        if (_radioFlowManual.Checked) {
            if (_textFlow.Text.Trim() == "" || _textFlow.ErrorString.Length > 0) {
                SetRadioFlowInstrumentChecked();
            }
        }
    }

    private void OnStopClicked(object sender, EventArgs e) {
        StopMeasurement();
    }

    /// <summary>
    /// Also called on a lost connection and when reading values fails. It gives Save the Stop
    /// scheme; when all cycles finish, OnTimerTick sets it back to Normal right after calling this,
    /// so only runs stopped early keep the Stop scheme.
    /// </summary>
    public void StopMeasurement() {
        _analyzer.Stop();

        _buttonStop.Enabled     = false;
        _timer.Enabled          = false;
        _buttonSave.Enabled     = true;
        _buttonSave.Scheme      = Obbera.UI.Controls.TButtonEx.Schemes.Stop;
        _labelPhase.Text        = SydaTia.Localize.GetText(_rm, "Label.Finished.Text");
        _labelPhase.ForeColor   = System.Drawing.Color.Black;
    }

    private void OnButtonSave(object sender, EventArgs e) {
        SaveMeasurementData();
    }

    /// <summary>
    /// Inserts the table as XML under a new measurement ID of type 3040, with start and stop times,
    /// the system ID and the instrument as remark. On success the ID is stored in config, Save is
    /// disabled so IsMeasureDataUnsaved turns false, and a message names the customer and system;
    /// on failure Save stays enabled for another try.
    /// </summary>
    public void SaveMeasurementData() {
        int iMeasurementType = 3040;

        string strData = _measureData.ToXml();

        Measurement me          = new Measurement(_database);
        HeatingSystem sys       = new HeatingSystem(_database);

        FieldList listData      = new FieldList();

        // The ID is fetched before the insert and reused for the config entry once the insert
        // succeeds.
        string strMeasurementID = me.GetNextMeasurementID();
        listData.AddField("MeasurementID", strMeasurementID);
        listData.AddField("SystemID", _strActualSystemID);
        // Times are written in the general "G" format of the current culture.
        listData.AddField("MeasureTime", _measureData.StartTime.ToString("G"));
        listData.AddField("EndTime", _measureData.StopTime.ToString("G"));
        listData.AddField("Type", iMeasurementType.ToString());
        listData.AddField("Remark", _measureData.Instrument + " " + _measureData.SerialNumber);
        switch (me.Insert(listData, strData)) {

            case DatabaseError.NONE:
                // mark zulu as source test measurement
                Config cfg = new Config(_database);
                cfg.setValue("ComplianceTesting.SourcetestMeasurement", strMeasurementID);

                _buttonSave.Enabled     = false;

                // Customer and system details are read only to build the confirmation text.
                FieldList liSys         = sys.GetSystemDetails(_strActualSystemID, false);
                Customer cu             = new Customer(_database);
                FieldList listCustomer  = cu.GetCustomerDetails(_strActualCustomerID, false);

                Obbera.UI.Errors.Error.showInfoText(
                    TabControl,
                    _rm,
                    31011,
                    listCustomer.GetField("CustomerIDShown") + "/" + liSys.GetField("Identifier") );
                break;

            default:
                Obbera.UI.Errors.Error.showError(TabControl, _rm, 31010);
                break;
        }
    }

    /// <summary>
    /// Each tick pings the analyzer. Once per scheduled second it reads values, updates the status,
    /// time label, phase, cycle and progress, and writes a row when the next read time is reached.
    /// _nextTimerSecond advances exactly one second per processed tick, so seconds missed while the
    /// UI was busy are caught up by the following 200 ms ticks.
    /// </summary>
    void OnTimerTick(object sender, EventArgs e) {

        // Runs on every 200 ms tick, before the once-per-second gate.
        _analyzer.AliveCheck();

        if (DateTime.Now < _nextTimerSecond) {
            return;
        }
        if (_isInOnTimerTick) {
            return;
        }
        _isInOnTimerTick = true;

        GetActualValues();
        // An analyzer error replaces the status at once; the first tick without one calls
        // SetConnectionStatus(true), which restores the status without touching Start.
        string strError = _analyzer.ErrorState;
        if (strError.Length > 0) {
            _infoDevice.Text        = strError;
            _infoDevice.Icon        = (Icon) _rm.GetObject("InfoError");
            _isErrorShown           = true;
        }
        else if (_isErrorShown) {
            SetConnectionStatus(true);
            _isErrorShown           = false;
        }

        // timeNow = timeStart + timeRead
        // timeRead: self calculated time offset * rate; needed since phases with different rates are used
        TimeSpan timeNow = _nextTimerSecond - _dateTimeStart;

        if (timeNow.TotalHours >= 1) {
            // Minutes are not wrapped into hours: 1 h 5 min 7 s shows as 65:07.
            _labelTime.Text = (60 * (int) timeNow.TotalHours + timeNow.Minutes).ToString() + ":" + timeNow.Seconds.ToString().PadLeft(2, '0');
        }
        else {
            _labelTime.Text = timeNow.Minutes.ToString() + ":" + timeNow.Seconds.ToString().PadLeft(2, '0');
        }

        // Scheduled instant of the next row, which may lag behind timeNow; a row is written only
        // once it is reached.
        DateTime timeMeas = _dateTimeStart + _timeRead;

        MeasurePhase phaseNow = MeasurePhase.Measuring;
        // Whole minutes into the current cycle. Example: with ramp-up 5, test 10, rinse 5 and
        // OneCycleDuration 20, minute 27 in cycle 1 gives 27-20 = 7, which selects the test phase.
        int timefromStart = (int) timeNow.TotalMinutes - _actualCycle * _measurementSettings.OneCycleDuration;

        // Past the end of rinse: the next cycle begins, or the run stops after the last one. With
        // two cycles of 20 minutes, minute 20 starts cycle 1 and minute 40 stops the run.
        if (timefromStart >= _measurementSettings.RampUpDuration + _measurementSettings.TestDuration + _measurementSettings.RinseDuration) {

            _actualCycle++;
            if (_actualCycle >= _measurementSettings.NumberOfCycles) {
                // Stops the analyzer and the timer, then gives Save back the Normal scheme that
                // StopMeasurement replaced. phaseNow is Rinsing, so SetPhase is not sent Measuring
                // after the stop.
                OnStopClicked(this, EventArgs.Empty);
                _buttonSave.Scheme  = Obbera.UI.Controls.TButtonEx.Schemes.Normal;
                phaseNow            = MeasurePhase.Rinsing;
            }
            else {
                // A new cycle goes straight back to ramp-up.
                _labelPhase.Text = SydaTia.Localize.GetText(_rm, "Label.RampUp.Text");
                _labelPhase.ForeColor = ComplianceColor.RampUpPhase;
                phaseNow = MeasurePhase.Measuring;
            }
        }
        else if (timefromStart >= _measurementSettings.RampUpDuration + _measurementSettings.TestDuration) {
            _labelPhase.Text = SydaTia.Localize.GetText(_rm, "Label.Rinse.Text");
            _labelPhase.ForeColor = ComplianceColor.RinsePhase;
            phaseNow = MeasurePhase.Rinsing;
        }
        else if (timefromStart >= _measurementSettings.RampUpDuration) {
            _labelPhase.Text = SydaTia.Localize.GetText(_rm, "Label.Test.Text");
            _labelPhase.ForeColor = ComplianceColor.TestPhase;
            phaseNow = MeasurePhase.Measuring;
        }
        else {
            _labelPhase.Text = SydaTia.Localize.GetText(_rm, "Label.RampUp.Text");
            _labelPhase.ForeColor = ComplianceColor.RampUpPhase;
            phaseNow = MeasurePhase.Measuring;
        }

        // SetPhase is sent only on a change. Ramp-up and test both map to Measuring, so only
        // entering and leaving rinse trigger it.
        if (_actualPhase != phaseNow) {
            _analyzer.SetPhase(phaseNow);
            _actualPhase = phaseNow;
        }

        // Fraction of the current cycle; minute 27 in cycle 1 of 20 minutes gives 0.35. The marks
        // from AddTicks line up with it when OneCycleDuration equals ramp-up plus test plus rinse.
        _progressControl.Value = (float) (timeNow.TotalMinutes - _actualCycle * _measurementSettings.OneCycleDuration) / _measurementSettings.OneCycleDuration;

        // each second just the complete minutes; seconds may appear if time changes were done
        if (timeMeas <= _nextTimerSecond) {

            TimeSpan timeReadNew = new TimeSpan();

            string phaseReadNew = string.Empty;

            // add time read * rate of phase
            // all factors: 10^7; TimeSpan accuracy is 10^-7 seconds
            long factor = 10000000;

            // Chooses the rate of the phase that _timeRead falls in, offset by the current cycle.
            // A rate counts seconds: TestRate 15 adds 15 × 10^7 ticks, so the next row is due 15 s
            // later. Example with ramp-up 5, test 10 and cycle 0: a _timeRead of 7 minutes uses
            // TestRate and labels the next row Test.
            if (_timeRead.TotalMinutes >= _measurementSettings.RampUpDuration + _measurementSettings.TestDuration + _measurementSettings.RinseDuration + _actualCycle * _measurementSettings.OneCycleDuration) {
                // do nothing, next automatic cycle was started
            }
            else if (_timeRead.TotalMinutes >= _measurementSettings.RampUpDuration + _measurementSettings.TestDuration + _actualCycle * _measurementSettings.OneCycleDuration) {
                timeReadNew = _timeRead.Add(new TimeSpan(factor * _measurementSettings.RinseRate));
                phaseReadNew = SydaTia.Localize.GetText(_rm, "Label.Rinse.Text");
            }
            else if (_timeRead.TotalMinutes >= _measurementSettings.RampUpDuration + _actualCycle * _measurementSettings.OneCycleDuration) {
                timeReadNew = _timeRead.Add(new TimeSpan(factor * _measurementSettings.TestRate));
                phaseReadNew = SydaTia.Localize.GetText(_rm, "Label.Test.Text");
            }
            else {
                timeReadNew = _timeRead.Add(new TimeSpan(factor * _measurementSettings.RampUpRate));
                phaseReadNew = SydaTia.Localize.GetText(_rm, "Label.RampUp.Text");
            }

            // Each channel has its own precision. NaN from the analyzer becomes '-', which the
            // worker's float.Parse rejects, so that row is left out of that channel's statistics.
            string strO2                    = _fO2.ToString("F2");
            if (float.IsNaN(_fO2)) {
                strO2 = "-";
            }
            string strCO                    = _fCO.ToString("F0");
            if (float.IsNaN(_fCO)) {
                strCO = "-";
            }
            string strNO                    = _fNO.ToString("F0");
            if (float.IsNaN(_fNO)) {
                strNO = "-";
            }
            string strNO2                   = _fNO2.ToString("F1");
            if (float.IsNaN(_fNO2)) {
                strNO2 = "-";
            }
            string strCellTemp              = _fCellTemp.ToString("F1");
            if (float.IsNaN(_fCellTemp)) {
                strCellTemp = "-";
            }
            string strFlow                  = _fFlow.ToString("F2");
            if (float.IsNaN(_fFlow)) {
                strFlow = "-";
            }

            // dont save if time is less than first second (reading on phase change)
            if (_timeRead.TotalSeconds >= 1) {

                string strTime                  = string.Empty;
                if (_timeRead.TotalHours >= 1) {
                    // Same minutes:seconds format as the time label, so 65:07 means 1 h 5 min 7 s
                    // after the start.
                    strTime = (60 * (int) _timeRead.TotalHours + _timeRead.Minutes).ToString() + ":" + _timeRead.Seconds.ToString().PadLeft(2, '0');
                }
                else {
                    strTime = _timeRead.Minutes.ToString() + ":" + _timeRead.Seconds.ToString().PadLeft(2, '0');
                }

                // The row combines the phase and time scheduled for it with the values read in
                // this tick.
                AddRow(_phaseRead, strTime, strO2, strCO, strNO, strNO2, strCellTemp, strFlow);

                // Recalculates the statistics after each new row. The call is dropped while the
                // previous run is still busy, and the next row's run then covers both rows.
                SetColorsGrid();
            }

            // Moves on to the next scheduled read; AddTicks redraws the phase marks each time.
            _timeRead               = timeReadNew;
            _phaseRead              = phaseReadNew;
            AddTicks();

            if (_actualCycle >= _measurementSettings.NumberOfCycles) {
                // Label.Cycle.Text holds #1 and #2 placeholders for the current cycle and the
                // total. After the last cycle both show the total and the bar is set full; during
                // cycle index 1 of 3 they read 2 and 3.
                _groupProgress.Text = SydaTia.Localize.GetText(_rm, "Group.Progress.Text") + " (" + SydaTia.Localize.GetText(_rm, "Label.Cycle.Text").Replace("#1", _measurementSettings.NumberOfCycles.ToString()).Replace("#2", _measurementSettings.NumberOfCycles.ToString()) + ")";
                _progressControl.Value = 1;
            }
            else {
                _groupProgress.Text = SydaTia.Localize.GetText(_rm, "Group.Progress.Text") + " (" + SydaTia.Localize.GetText(_rm, "Label.Cycle.Text").Replace("#1", (_actualCycle + 1).ToString()).Replace("#2", _measurementSettings.NumberOfCycles.ToString()) + ")";
            }
        }

        // Advances exactly one second however late this tick ran, so processed seconds stay evenly
        // spaced.
        _nextTimerSecond = _nextTimerSecond.AddSeconds(1);

        _isInOnTimerTick = false;
    }

    /// <summary>
    /// True from a successful start until StopMeasurement disables the timer, which happens on
    /// every stop path shown.
    /// </summary>
    public bool IsMeasurementActive {
        get {
            return _timer.Enabled;
        }
    }

    /// <summary>
    /// Save is enabled by StopMeasurement and disabled by a successful save or a lost connection,
    /// so this is true while a finished run still waits to be stored.
    /// </summary>
    public bool IsMeasureDataUnsaved {
        get {
            return _buttonSave.Enabled;
        }
    }

    /// <summary>
    /// Appends one row: phase text in column 0, time in column 1, then the O2, CO, NO, NO2, cell
    /// temperature and flow strings in columns 2 to 7, as the Column constants expect.
    /// DataIsChanged then notifies the measurement data.
    /// </summary>
    private void AddRow(string phase, string v1, string v2, string v3, string v4, string v5, string v6, string v7) {
        DataRow newrow  = _measureData.Data.NewRow();
        newrow[0]       = phase;
        newrow[1]       = v1;
        newrow[2]       = v2;
        newrow[3]       = v3;
        newrow[4]       = v4;
        newrow[5]       = v5;
        newrow[6]       = v6;
        newrow[7]       = v7;

        _measureData.Data.Rows.Add(newrow);
        _measureData.DataIsChanged();
    }

    /// <summary>
    /// Marks phase boundaries on the progress bar as fractions of one cycle. Example: ramp-up 5,
    /// test 10 and rinse 5 give marks at 0, 0.25 labeled "5:00", 0.75 labeled "15:00" and 1 labeled
    /// "20:00".
    /// </summary>
    private void AddTicks() {
        _progressControl.ClearTicks();

        _progressControl.AddTick(0, "0:00");

        float t1    = _measurementSettings.RampUpDuration;
        float t2    = t1 + _measurementSettings.TestDuration;
        float t3    = t2 + _measurementSettings.RinseDuration;

        _progressControl.AddTick(t1 / t3, t1.ToString("F0") + ":00");
        _progressControl.AddTick(t2 / t3, t2.ToString("F0") + ":00");
        _progressControl.AddTick(1, t3.ToString("F0") + ":00");
    }

    /// <summary>
    /// Passes a copy of the table, so the worker loop never sees rows the timer adds while it runs;
    /// a call made while the worker is busy is dropped.
    /// </summary>
    private void SetColorsGrid() {
        if (!_workerAverage.IsBusy) {
            _workerAverage.RunWorkerAsync(_measureData.Data.Copy());
        }
    }

    /// <summary>
    /// Refreshes the readings from the analyzer and stops the run if the update fails, leaving the
    /// previous readings in the fields. Manual sources overwrite the analyzer value with the typed
    /// number; if that text does not parse, TryParse stores 0.
    /// </summary>
    private void GetActualValues() {
        if (!_analyzer.UpdateActualValues()) {
            StopMeasurement();
            return;
        }

        _fO2            = _analyzer.O2;
        _fCO            = _analyzer.CO;
        _fNO            = _analyzer.NO;
        _fNO2           = _analyzer.NO2;
        _fCellTemp      = _analyzer.CellTemp;
        _fFlow          = _analyzer.Flow;

        // Rebuilt on every call, so a channel that comes back also clears its note.
        _strChannelInfo = string.Empty;

        if (_radioCellTempManual.Checked) {
            float.TryParse(_textCellTemp.Text, out _fCellTemp);
        }
        else if (!_analyzer.IsCellTempAvailable) {
            _strChannelInfo = Localize.GetText(_rm, "Info.CellTempMissing.Text");
        }

        if (_radioFlowManual.Checked) {
            float.TryParse(_textFlow.Text, out _fFlow);
        }
        else if (!_analyzer.IsFlowAvailable) {
            if (_strChannelInfo.Length > 0) {
                _strChannelInfo += " ";
            }
            _strChannelInfo += Localize.GetText(_rm, "Info.FlowMissing.Text");
        }

        // Pushes the status only when something is missing; the warning stays until another status
        // replaces it.
        if (_strChannelInfo.Length > 0) {
            SetConnectionStatus(true);
        }
    }

    /// <summary>
    /// Runs on a worker thread over the snapshot passed by SetColorsGrid, or over a fresh copy when
    /// no argument was given. Gas and flow statistics use only rows whose phase equals the
    /// localized test text. Values that fail to parse, such as '-', are skipped by the empty catch
    /// blocks.
    /// </summary>
    private void WorkerAverageDoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
        CalculationResult calcResult = new CalculationResult();
        e.Result = calcResult;
        DataTable data = (DataTable) e.Argument ?? _measureData.Data.Copy();

        int iNoRows = data.Rows.Count;
        for (int iRow = 0; iRow < iNoRows; iRow++) {
            // The phase cell is cast to string, so every row must hold a string in column 0.
            string strPhase = (string) data.Rows[iRow][0];
            if (strPhase == _strTestPhase) {
                // O2 only in test phase (since it has a delay)
                try {
                    float fvalue = float.Parse((string) data.Rows[iRow][ColumnO2]);

                    calcResult.SumO2 += fvalue;
                    if (fvalue > calcResult.MaxO2) calcResult.MaxO2 = fvalue;
                    if (fvalue < calcResult.MinO2) calcResult.MinO2 = fvalue;
                    calcResult.CountO2++;
                }
                catch {
                }

                try {
                    float fvalue = float.Parse((string) data.Rows[iRow][ColumnCO]);

                    calcResult.SumCO += fvalue;
                    if (fvalue > calcResult.MaxCO) calcResult.MaxCO = fvalue;
                    if (fvalue < calcResult.MinCO) calcResult.MinCO = fvalue;
                    calcResult.CountCO++;
                }
                catch {
                }

                try {
                    float fvalue = float.Parse((string) data.Rows[iRow][ColumnNO]);

                    calcResult.SumNO += fvalue;
                    if (fvalue > calcResult.MaxNO) calcResult.MaxNO = fvalue;
                    if (fvalue < calcResult.MinNO) calcResult.MinNO = fvalue;
                    calcResult.CountNO++;
                }
                catch {
                }

                try {
                    float fvalue = float.Parse((string) data.Rows[iRow][ColumnNO2]);

                    calcResult.SumNO2 += fvalue;
                    if (fvalue > calcResult.MaxNO2) calcResult.MaxNO2 = fvalue;
                    if (fvalue < calcResult.MinNO2) calcResult.MinNO2 = fvalue;
                    calcResult.CountNO2++;
                }
                catch {
                }

                try {
                    float fvalue = float.Parse((string) data.Rows[iRow][ColumnFlow]);

                    calcResult.SumFlow += fvalue;
                    if (fvalue > calcResult.MaxFlow) calcResult.MaxFlow = fvalue;
                    if (fvalue < calcResult.MinFlow) calcResult.MinFlow = fvalue;
                    calcResult.CountFlow++;
                }
                catch {
                }
            }
        }

        // Cell temperature is taken from every phase but skips row 0. With one row or none, its
        // count stays 0 and the result shows '-'.
        if (iNoRows > 1) {
            for (int iRow = 1; iRow < iNoRows; iRow++) {
                // cell temperature in all phases; not first row, since not in zulu yet
                try {
                    float fvalue = float.Parse((string) data.Rows[iRow][ColumnCellTemp]);

                    calcResult.SumCellTemp += fvalue;
                    if (fvalue > calcResult.MaxCellTemp) calcResult.MaxCellTemp = fvalue;
                    if (fvalue < calcResult.MinCellTemp) calcResult.MinCellTemp = fvalue;
                    calcResult.CountCellTemp++;
                }
                catch {
                }
            }
        }
    }

    /// <summary>
    /// Runs on the UI thread. It colors the rows added since the last pass by their phase, then
    /// derives each channel's mean, maximum deviation and accept decision, writes them to the
    /// result boxes and to _measureData, and scrolls to the last row.
    /// </summary>
    private void WorkerAverageRunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
        CalculationResult calcResult = (CalculationResult) e.Result;

        int iRowCount = _gridData.Rows.Count;
        // Colors only rows not yet colored; a phase text matching none of the three keeps black.
        while (_iLastColoredRow < iRowCount) {
            string pc = (string) _gridData.Rows[_iLastColoredRow].Cells[0].Value;
            Color hc = Color.Black;

            if (pc == Localize.GetText(_rm, "Label.RampUp.Text")) {
                hc = ComplianceColor.RampUpPhase;
            }
            else if (pc == Localize.GetText(_rm, "Label.Test.Text")) {
                hc = ComplianceColor.TestPhase;
            }
            else if (pc == Localize.GetText(_rm, "Label.Rinse.Text")) {
                hc = ComplianceColor.RinsePhase;
            }
            int iNoCells = _gridData.Rows[_iLastColoredRow].Cells.Count;
            for (int iCell = 0; iCell < iNoCells; iCell++) {
                _gridData.Rows[_iLastColoredRow].Cells[iCell].Appearance.ForeColor = hc;
            }

            _iLastColoredRow++;
        }

        // averages
        if (calcResult.CountO2 > 0 && !float.IsNaN(calcResult.SumO2) && !float.IsInfinity(calcResult.SumO2)) {
            float favg = calcResult.SumO2 / calcResult.CountO2;
            _textO2Mean.Text = favg.ToString("F2");

            float fmaxdiff = calcResult.MaxO2 - favg;
            float fmindiff = favg - calcResult.MinO2;

            if (fmindiff > fmaxdiff) {
                fmaxdiff = fmindiff;
            }
            _textO2DevAbs.Text = fmaxdiff.ToString("F2");

            float fmaxdiffrel = 100 * fmaxdiff / Math.Abs(favg);
            // When every value equals the mean, the relative deviation is forced to 0, which keeps
            // a zero mean from producing 0/0.
            if (fmaxdiff == 0) {
                fmaxdiffrel = 0;
            }
            _textO2DevRel.Text = fmaxdiffrel.ToString("F1");

            _measureData.MeanO2     = _textO2Mean.Text;
            _measureData.DevO2      = _textO2DevAbs.Text;

            if (fmaxdiffrel > 2f && fmaxdiff > 0.3f) {
                _textO2DevRel.BackColor = ComplianceColor.ResultNotOk;
                _measureData.DecisionO2 = SydaTia.Localize.GetText(_rm, "Accept.No.Text");
            }
            else {
                _textO2DevRel.BackColor = ComplianceColor.ResultOk;
                _measureData.DecisionO2 = SydaTia.Localize.GetText(_rm, "Accept.Yes.Text");
            }
        }
        else {
            _textO2Mean.Text    = "-";
            _textO2DevAbs.Text  = "-";
            _textO2DevRel.Text  = "-";

            _measureData.MeanO2     = "-";
            _measureData.DevO2      = "-";
            _measureData.DecisionO2 = "-";
        }

        if (calcResult.CountCO > 0 && !float.IsNaN(calcResult.SumCO) && !float.IsInfinity(calcResult.SumCO)) {
            float favg = calcResult.SumCO / calcResult.CountCO;

            float fmaxdiff = calcResult.MaxCO - favg;
            float fmindiff = favg - calcResult.MinCO;

            if (fmindiff > fmaxdiff) {
                fmaxdiff = fmindiff;
            }
            _textCOMean.Text = favg.ToString("F1");

            // CO deviation is rated only when the mean exceeds twice the deviation. Readings 10,
            // 12 and 14 give mean 12 and deviation 2; 12 > 4, and 16.7 % is above 2 % while 2 is
            // above 1, so they are rejected. Readings 0, 1 and 5 give mean 2 and deviation 3; 2 >
            // 6 fails, so '-' is shown beside the mean.
            if (favg > 2 * fmaxdiff) {
                _textCODevAbs.Text = fmaxdiff.ToString("F1");

                float fmaxdiffrel = 100 * fmaxdiff / Math.Abs(favg);
                if (fmaxdiff == 0) {
                    fmaxdiffrel = 0;
                }
                _textCODevRel.Text = fmaxdiffrel.ToString("F1");

                if (fmaxdiffrel > 2f && fmaxdiff > 1f) {
                    _textCODevRel.BackColor = ComplianceColor.ResultNotOk;
                    _measureData.DecisionCO = SydaTia.Localize.GetText(_rm, "Accept.No.Text");
                }
                else {
                    _textCODevRel.BackColor = ComplianceColor.ResultOk;
                    _measureData.DecisionCO = SydaTia.Localize.GetText(_rm, "Accept.Yes.Text");
                }
            }
            else {
                _textCODevAbs.Text      = "-";
                _textCODevRel.Text      = "-";
                // Without a rating, the relative box takes the mean box's back color, which clears
                // the ok or not-ok color.
                _textCODevRel.BackColor = _textCOMean.BackColor;
                _measureData.DecisionCO = "-";
            }

            // Stored after either branch, so the data holds '-' as the deviation when the value
            // was not rated.
            _measureData.MeanCO     = _textCOMean.Text;
            _measureData.DevCO      = _textCODevAbs.Text;
        }
        else {
            _textCOMean.Text    = "-";
            _textCODevAbs.Text  = "-";
            _textCODevRel.Text  = "-";

            _measureData.MeanCO     = "-";
            _measureData.DevCO      = "-";
            _measureData.DecisionCO = "-";
        }

        // Same rules as for CO: rated only when the mean exceeds twice the deviation, and rejected
        // when above both 2 % and 1.
        if (calcResult.CountNO > 0 && !float.IsNaN(calcResult.SumNO) && !float.IsInfinity(calcResult.SumNO)) {
            float favg = calcResult.SumNO / calcResult.CountNO;

            float fmaxdiff = calcResult.MaxNO - favg;
            float fmindiff = favg - calcResult.MinNO;

            if (fmindiff > fmaxdiff) {
                fmaxdiff = fmindiff;
            }
            _textNOMean.Text = favg.ToString("F1");

            if (favg > 2 * fmaxdiff) {
                _textNODevAbs.Text = fmaxdiff.ToString("F1");

                float fmaxdiffrel = 100 * fmaxdiff / Math.Abs(favg);
                if (fmaxdiff == 0) {
                    fmaxdiffrel = 0;
                }
                _textNODevRel.Text = fmaxdiffrel.ToString("F1");

                if (fmaxdiffrel > 2f && fmaxdiff > 1f) {
                    _textNODevRel.BackColor = ComplianceColor.ResultNotOk;
                    _measureData.DecisionNO = SydaTia.Localize.GetText(_rm, "Accept.No.Text");
                }
                else {
                    _textNODevRel.BackColor = ComplianceColor.ResultOk;
                    _measureData.DecisionNO = SydaTia.Localize.GetText(_rm, "Accept.Yes.Text");
                }
            }
            else {
                _textNODevAbs.Text      = "-";
                _textNODevRel.Text      = "-";
                _textNODevRel.BackColor = _textNOMean.BackColor;
                _measureData.DecisionNO = "-";
            }

            _measureData.MeanNO     = _textNOMean.Text;
            _measureData.DevNO      = _textNODevAbs.Text;
        }
        else {
            _textNOMean.Text    = "-";
            _textNODevAbs.Text  = "-";
            _textNODevRel.Text  = "-";

            _measureData.MeanNO     = "-";
            _measureData.DevNO      = "-";
            _measureData.DecisionNO = "-";
        }

        // Same rules as for CO and NO, with the mean shown to one decimal.
        if (calcResult.CountNO2 > 0 && !float.IsNaN(calcResult.SumNO2) && !float.IsInfinity(calcResult.SumNO2)) {
            float favg = calcResult.SumNO2 / calcResult.CountNO2;

            float fmaxdiff = calcResult.MaxNO2 - favg;
            float fmindiff = favg - calcResult.MinNO2;

            if (fmindiff > fmaxdiff) {
                fmaxdiff = fmindiff;
            }
            _textNO2Mean.Text = favg.ToString("F1");

            if (favg > 2 * fmaxdiff) {
                _textNO2DevAbs.Text = fmaxdiff.ToString("F1");

                float fmaxdiffrel = 100 * fmaxdiff / Math.Abs(favg);
                if (fmaxdiff == 0) {
                    fmaxdiffrel = 0;
                }
                _textNO2DevRel.Text = fmaxdiffrel.ToString("F1");

                if (fmaxdiffrel > 2f && fmaxdiff > 1f) {
                    _textNO2DevRel.BackColor = ComplianceColor.ResultNotOk;
                    _measureData.DecisionNO2 = SydaTia.Localize.GetText(_rm, "Accept.No.Text");
                }
                else {
                    _textNO2DevRel.BackColor = ComplianceColor.ResultOk;
                    _measureData.DecisionNO2 = SydaTia.Localize.GetText(_rm, "Accept.Yes.Text");
                }
            }
            else {
                _textNO2DevAbs.Text     = "-";
                _textNO2DevRel.Text     = "-";
                _textNO2DevRel.BackColor = _textNO2Mean.BackColor;
                _measureData.DecisionNO2 = "-";
            }

            _measureData.MeanNO2    = _textNO2Mean.Text;
            _measureData.DevNO2     = _textNO2DevAbs.Text;
        }
        else {
            _textNO2Mean.Text   = "-";
            _textNO2DevAbs.Text = "-";
            _textNO2DevRel.Text = "-";

            _measureData.MeanNO2    = "-";
            _measureData.DevNO2     = "-";
            _measureData.DecisionNO2 = "-";
        }

        // Cell temperature has only an absolute limit and is rejected when the deviation exceeds
        // 10. Readings 68, 70 and 90 give mean 76 and deviation 14, so they are rejected.
        if (calcResult.CountCellTemp > 0) {
            float favg = calcResult.SumCellTemp / calcResult.CountCellTemp;
            _textCellTempMean.Text = favg.ToString("F2");

            float fmaxdiff = calcResult.MaxCellTemp - favg;
            float fmindiff = favg - calcResult.MinCellTemp;

            if (fmindiff > fmaxdiff) {
                fmaxdiff = fmindiff;
            }
            _textCellTempDevAbs.Text = fmaxdiff.ToString("F2");
            _textCellTempDevAbs.BackColor = (fmaxdiff > 10) ? ComplianceColor.ResultNotOk : ComplianceColor.ResultOk;

            _measureData.MeanCellTemp = _textCellTempMean.Text;
            _measureData.DevCellTemp = _textCellTempDevAbs.Text;
            _measureData.DecisionCellTemp = (fmaxdiff > 10) ? SydaTia.Localize.GetText(_rm, "Accept.No.Text") : SydaTia.Localize.GetText(_rm, "Accept.Yes.Text");
        }
        else {
            _textCellTempMean.Text   = "-";
            _textCellTempDevAbs.Text = "-";

            _measureData.MeanCellTemp = "-";
            _measureData.DevCellTemp  = "-";
            _measureData.DecisionCellTemp = "-";
        }

        // Flow is rated by relative deviation only and rejected above 10 %. Readings 2.0, 2.1 and
        // 2.4 give mean 2.167, deviation 0.233 and 10.8 % relative, so they are rejected.
        if (calcResult.CountFlow > 0) {
            float favg = calcResult.SumFlow / calcResult.CountFlow;

            _textFlowMean.Text = favg.ToString("F3");

            float fmaxdiff = calcResult.MaxFlow - favg;
            float fmindiff = favg - calcResult.MinFlow;

            if (fmindiff > fmaxdiff) {
                fmaxdiff = fmindiff;
            }
            _textFlowDevAbs.Text = fmaxdiff.ToString("F3");

            float fmaxdiffrel = 100 * fmaxdiff / Math.Abs(favg);
            if (fmaxdiff == 0) {
                fmaxdiffrel = 0;
            }
            _textFlowDevRel.BackColor   = (fmaxdiffrel > 10) ? ComplianceColor.ResultNotOk : ComplianceColor.ResultOk;
            _textFlowDevRel.Text        = fmaxdiffrel.ToString("F1");

            _measureData.MeanFlow = _textFlowMean.Text;
            _measureData.DevFlow  = _textFlowDevAbs.Text;
            _measureData.DecisionFlow = (fmaxdiffrel > 10) ? SydaTia.Localize.GetText(_rm, "Accept.No.Text") : Localize.GetText(_rm, "Accept.Yes.Text");
        }
        else {
            _textFlowMean.Text      = "-";
            _textFlowDevAbs.Text    = "-";
            _textFlowDevRel.Text    = "-";

            _measureData.MeanFlow = "-";
            _measureData.DevFlow  = "-";
            _measureData.DecisionFlow = "-";
        }

        // Notifies the measurement data that its summary fields changed.
        _measureData.DataIsChanged();

        // Keeps the newest row visible after each pass.
        iRowCount = _gridData.Rows.Count;
        if (iRowCount > 0) {
            _gridData.ActiveRowScrollRegion.ScrollRowIntoView(_gridData.Rows[iRowCount - 1]);
        }
    }
}

}
