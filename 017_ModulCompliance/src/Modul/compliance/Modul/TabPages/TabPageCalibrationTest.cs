/*
 * Runs a calibration test of a gas analyzer inside a tab. The user picks a calibration gas and
 * starts a timed run. The page samples the analyzer, colours result boxes against tolerances from
 * the calibration settings, and saves the run to the database. Activate builds the layout, the
 * analyzer connection and a 333 ms timer. Each tick reconnects when needed, records a data row
 * once the schedule in _nextDataRow is due, and switches the analyzer phase. CalibrationTestData,
 * its MeasureData and _measureDataManager are shared by the toolbar and the value, display and
 * chart tabs, and Deactivate undoes what Activate set up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using SydaTia;

using Obbera.UI;
using Obbera.UI.Controls;
using System.Resources;
using System.Windows.Forms;
using Obbera.UI.Errors;
using Infragistics.Win.UltraWinTabControl;
using DalmeRex;
using Infragistics.Win;

namespace Obbera.Modul.Compliance.TabPages
{
	using Customer = DalmeRex.Customer;
    /// <summary>
    /// Tab page for calibration tests
    /// </summary>
    internal class TabPageCalibrationTest : UltraTab
    {
        #region Private members

        /// <summary>
        /// Holds the shared test state: the selected gas concentrations, the visibility and
        /// tolerance settings, the live MeasureData, and the accepted zero, span and interference
        /// results. OnSaveClicked serializes all of it with ToXml.
        /// </summary>
        private CalibrationTestData CalibrationTestData { get; set; }

        /// <summary>
        /// Last phase sent to the analyzer. SetNextAnalyzerPhase compares the wanted phase with
        /// this value, so SetPhase is called only on a real change and not on every sample.
        /// </summary>
        private MeasurePhase _actualAnayzerPhase;
        /// <summary>
        /// Schedule of the next sample: its due Time, Phase, CycleIndex and phase text.
        /// OnStartClicked builds it from the measurement settings, and the timer samples only after
        /// Time has passed. Increment then moves it on, and Skip jumps past the current phase.
        /// </summary>
        private DataRowProperties _nextDataRow;
        private ResourceManager _rm;
        private DalmeRex.Database _database;
        private DalmeRex.Config _config;
        /// <summary>
        /// Created in Activate and set to null in Deactivate. The timer and the button handlers use
        /// it without a null check, so they rely on Activate having run first.
        /// </summary>
        private AnalyzerConnector _analyzer;
        /// <summary>
        /// Time of the last connection attempt. While no run is active, OnTimerTick retries the
        /// connection only once 20 seconds have passed since this value.
        /// </summary>
        private DateTime _dateTimeLastAnalyzerTest;

        /// <summary>
        /// Measure type code from the caller. The value 3041 selects the pre/post evaluation and
        /// its tooltips, 3048 changes the header of the zero column, and 3045 to 3048 pick the info
        /// message after a save.
        /// </summary>
        private int _iMeasureType;

        private MeasureDataManager _measureDataManager;
        /// <summary>
        /// True from Start until StopMeasurement. Unlike IsMeasuring, it gates the sampling in
        /// OnTimerTick and makes every tick attempt a connection.
        /// </summary>
        private bool _isInMeasureingMode;

        #region Toolbar Controls

        /// <summary>
        /// Handler that is used to delegate to MainWindow to change the StatusText
        /// </summary>
        public event StatusText StatusText;

        /// <summary>
        /// All calibratiuon gases
        /// </summary>
        public CalibrationGasList CalibrationGases { get; set; }

        /// <summary>
        /// This event fires if the setting for Calibration gas was changed by user interaction on the UI
        /// </summary>
        public event EventHandler<CalibrationGasChangedEventArgs> CalibrationGasChanged;

        /// <summary>
        /// Result textboxes keyed as gas name plus Mean, DevAbs or DevRel, for example "CODevAbs".
        /// CreateToolbarTextboxWithUnit adds them, and the update methods address them by these
        /// exact keys.
        /// </summary>
        Dictionary<string, TTextBox> _resultTextBoxs;
        /// <summary>
        /// Test-selection checkboxes keyed as Span, Zero or Interference plus the gas, for example
        /// "ZeroNO2". Entries exist only for the columns that the calibration settings make
        /// visible, which is why most lookups first call ContainsKey.
        /// </summary>
        Dictionary<string, TCheckBox> _configCheckboxs;
        /// <summary>
        /// Tick images under the same keys as _configCheckboxs. They stay hidden until a test is
        /// accepted or entered by hand.
        /// </summary>
        Dictionary<string, PictureBox> _isTestedSymbols;
        private TButtonEx _buttonStart;
        private TButtonEx _buttonStop;

        private TButtonEx _buttonAccept;
        private TButtonEx _buttonSave;
        /// <summary>
        /// Placed in the same toolbar cell as _buttonStart. When _showSkipPhaseButton is set, the
        /// two swap visibility at the start and the end of a run.
        /// </summary>
        TButtonEx _buttonSkipPhase;
        TButtonEx _buttonManualInput;

        /// <summary>
        /// When false, the skip button stays hidden and Start stays visible during a run.
        /// </summary>
        bool _showSkipPhaseButton;

        /// <summary>
        /// Indicates if manual input inputs are enabled
        /// </summary>
        public bool HasManualInput { get; set; }

        private TComboBox _comboCalibrationGas;
        private TableLayoutPanel _tabPageGrid;
        private TableLayoutPanel _tabPageToolbarGrid;
        #endregion

        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and OnTimerTick can update controls
        /// directly.
        /// </summary>
        private Timer _timer;
        private DateTime _dateTimeStart;
        private ProgressPanel _progressPanel;
        private TabPageCalibrationChart _tabPageChart;
        private TabPageCalibrationDisplay _tabPageDisplay;
        private TabPageCalibrationValues _tabPageValue;

        private UltraTabControl _tabControlShowMeasurement;
        private Panel _panelShowMeasurement;
        /// <summary>
        /// Records that an analyzer error is currently shown in the status bar. The status is then
        /// cleared once, when the error disappears, and not on every tick.
        /// </summary>
        private bool _isErrorState;

        /// <summary>
        /// Indicates if the user is currently running a test. Test execution includes the phase where the user may skip rampup or rinse
        /// </summary>
        public bool IsMeasuring { get; set; }

        /// <summary>
        /// ID of the current config setting that is used to save the latest measurement ID
        /// </summary>
        private string _strSaveMeasurementID;
        #endregion

        #region Constructor

        /// <summary>
        /// Only stores state; no control is built until Activate. HasManualInput defaults to true
        /// and must be changed before Activate, because CreateFrameGrid and CreateUpperPart read
        /// it.
        /// </summary>
        public TabPageCalibrationTest(Database database, CalibrationTestData calibrationTestData, ResourceManager rm, int iMeasureType, bool showSkipPhaseButton, string strSaveMeasurementID)
        {
            _isInMeasureingMode = false;
            _rm = rm;
            _database = database;
            _iMeasureType = iMeasureType;
            // Settings such as the emulator flag and the stored analyzer serial numbers are read
            // through this Config on the same database.
            _config = new Config(_database);
            _showSkipPhaseButton = showSkipPhaseButton;
            _nextDataRow = new DataRowProperties();
            IsMeasuring = false;

            CalibrationTestData = calibrationTestData;

            // The manager wraps the same MeasureData instance that the view tabs later receive, so
            // rows it adds reach the chart and value tabs.
            _measureDataManager = new MeasureDataManager(CalibrationTestData.MeasureData);

            _strSaveMeasurementID = strSaveMeasurementID;

            _resultTextBoxs = new Dictionary<string, TTextBox>();
            _configCheckboxs = new Dictionary<string, TCheckBox>();
            _isTestedSymbols = new Dictionary<string, PictureBox>();
            _isErrorState = false;

            HasManualInput = true;

            IsDirty = false;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Select the given calibration gases in the combobox
        /// </summary>
        /// <param name="selectedGas">The calibration gas to select. Must exist in the database already.</param>
        /// <returns>TRUE if gas exists in the database, FALSE else.</returns>
        public bool SelectCalibrationGas(CalibrationGas selectedGas)
        {
            // An empty gas name is accepted as it is. The method returns true without touching the
            // combobox or the buttons.
            if (String.IsNullOrEmpty(selectedGas.Name))
            {
                return true;
            }

            // Looks in the cached list first. Only a name missing from it triggers a reload from
            // the database, which also rebuilds the combobox items before the second lookup.
            CalibrationGas cGas = CalibrationGases.FirstOrDefault(p => p.Name == selectedGas.Name);
            if (null == cGas)
            {
                UpdateCalibrationGasComboBox();
                cGas = CalibrationGases.FirstOrDefault(p => p.Name == selectedGas.Name);
            }
            
            if (null != cGas)
            {
                // Setting SelectedIndex raises OnCalibrationGasSelectedIndexChanged, which copies
                // the gas concentrations into the calibration settings and raises
                // CalibrationGasChanged. If the name is still not found after the reload, the
                // current selection stays as it was.
                for (int i = 0; i < _comboCalibrationGas.Items.Count; i++)
                {
                    if ((string)_comboCalibrationGas.Items[i] == cGas.Name)
                    {
                        _comboCalibrationGas.SelectedIndex = i;
                        break;
                    }
                }
            }

            EnableStartAndManualInputButton();

            // Every path returns true, including the one where the gas is not found after
            // reloading.
            return true;
        }

        public void Activate()
        {
            Text = Localize.GetText(_rm, "Tab.Test.Text");

            // The analyzer is created before the toolbar and the timer, so the Connected handler
            // and the first ticks have an instance. Each Connected event refreshes the connection
            // text in the status bar.
            _analyzer = new AnalyzerConnector(_config.UseEmulatorComplianceTesting);
            _analyzer.Connected += (sender, e) =>
            {
                ShowConnectionState();
            };
                       
            // FromXml is called on the shared MeasureData before the value, display and chart tabs
            // are built on top of it.
            CalibrationTestData.MeasureData.FromXml(string.Empty);
            
            // The order matters. CreateFrameGrid makes _tabPageGrid and the toolbar grid that
            // CreateUpperPart fills, and CreateProgressControl places its panel in the last row
            // style of that same grid.
            CreateFrameGrid();

            CreateUpperPart();

            CreateProgressControl();

            _dateTimeLastAnalyzerTest = DateTime.Now;

            // The timer starts ticking as soon as it is created, so _analyzer and
            // _dateTimeLastAnalyzerTest are set before this call.
            CreateTimer();

            CreateTabControlShowMeasurement();

            // Pairs with the SuspendLayout in CreateFrameGrid, so the layout is computed once
            // after all controls have been added.
            _tabPageGrid.ResumeLayout(false);

            TabControl.SelectedTabChanging += OnSelectedTabChanging;
            TabControl.SelectedTabChanged += OnSelectedTabChanged;

            TabPage.Resize += OnResizePage;
            // Called once directly so that the measurement tab control is sized before the first
            // real resize event arrives.
            OnResizePage(this, EventArgs.Empty);

            // Enables Start without checking the gas or the connection. This holds until the next
            // combobox or tab change re-evaluates it through EnableStartAndManualInputButton.
            _buttonStart.Enabled = true;
        }

        /// <summary>
        /// Dispose the object.
        /// <para>Disconnect the analyzer and unregister events.</para>
        /// </summary>
        public void Deactivate()
        {
            // The timer is stopped first so that OnTimerTick does not run while _analyzer is being
            // disconnected and set to null.
            _timer.Enabled = false;
            
            if(null != _analyzer)
            { 
                // A connected analyzer is stopped before it is disconnected.
                if(_analyzer.IsConnected)
                {
                    _analyzer.Stop();
                }
                
                _analyzer.Disconnect();
            }
            _analyzer = null;

            // Each checkbox handler is removed and the dictionary emptied. The checkboxes
            // themselves remain in the toolbar.
            foreach (TCheckBox control in _configCheckboxs.Values)
	        {
                control.CheckStateChanged -= OnCheckboxStateChanged;
	        }
            _configCheckboxs.Clear();

            _tabPageChart.Deactivate();
        }

        /// <summary>
        /// Auto-abort the current measurement. All measurement data will be lost.
        /// </summary>
        public void StopMeasurement()
        {
            // Restores the idle UI by mirroring what OnStartClicked changed. Manual input, Save,
            // Accept, Start, the checkboxes and the combobox come back on, and Stop goes off.
            _buttonManualInput.Enabled = true;
            // Clearing this flag first stops OnTimerTick from sampling on its next tick.
            _isInMeasureingMode = false;
            _analyzer.Stop();
            _buttonStop.Enabled = false;
            _buttonSave.Enabled = true;

            if (_showSkipPhaseButton)
            {
                _buttonSkipPhase.Visible = false;
                _buttonStart.Visible = true;
            }

            foreach (TCheckBox checkBox in _configCheckboxs.Values)
            {
                checkBox.Enabled = true;
            }
            IsMeasuring = false;
            _buttonStart.Enabled = true;
            _buttonAccept.Enabled = true;

            // A manual stop leaves Save in the Save2 scheme. When a run reaches Finished,
            // OnTimerTick calls this method and then switches Save to Start1, so only a completed
            // run ends with Start1.
            _buttonSave.Scheme = TButtonEx.Schemes.Save2;

            // Re-enabling the combobox also lets OnSelectedTabChanging allow leaving this tab
            // again.
            _comboCalibrationGas.Enabled = true;

            _progressPanel.Stop();
            // The run's schedule is replaced by a fresh default instance, the same one the
            // constructor uses.
            _nextDataRow = new DataRowProperties();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Prevent the test page from being deactivated while a measurement is running.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSelectedTabChanging(object sender, SelectedTabChangingEventArgs e)
        {
            // A disabled gas combobox marks a running measurement, because OnStartClicked disables
            // it and StopMeasurement enables it. While it is disabled, a change to any other tab
            // is cancelled.
            if(false == _comboCalibrationGas.Enabled
                && e.Tab != this)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Call a function every 333ms
        /// </summary>
        private void CreateTimer()
        {
            // At 333 ms the timer ticks about three times per second. The actual sampling is paced
            // by _nextDataRow.Time, not by this interval.
            _timer = new Timer();
            _timer.Enabled = true;
            _timer.Interval = 333;
            _timer.Tick += OnTimerTick;
        }

        /// <summary>
        /// Create progress control and add it to the view
        /// </summary>
        private void CreateProgressControl()
        {
            // The panel gets the same measurement settings that the data-row schedule is built
            // from, and OnTimerTick feeds it the current phase.
            _progressPanel = new ProgressPanel(CalibrationTestData.MeasurementSettings, _rm);
            TabPage.Controls.Add(_progressPanel);
            // Adding the panel to _tabPageGrid after the tab page moves it into the grid.
            // RowStyles.Count - 1 is 2 with the three row styles from CreateFrameGrid, which puts
            // it in the bottom row.
            _tabPageGrid.Controls.Add(_progressPanel, 0, _tabPageGrid.RowStyles.Count - 1);
            _progressPanel.Dock = DockStyle.Fill;
            _progressPanel.Show();
        }

        /// <summary>
        /// Create tab control and on the test page show the values, the chart or the display.
        /// </summary>
        private void CreateTabControlShowMeasurement()
        {
            _panelShowMeasurement = new Panel();
            _panelShowMeasurement.Dock = DockStyle.Fill;
            // Row 1 is the 80 percent row between the toolbar row and the progress row.
            _tabPageGrid.Controls.Add(_panelShowMeasurement, 0, 1);

            _tabControlShowMeasurement = new UltraTabControl();
            // The tab control stays hidden while its three tabs are added and initialised, and is
            // shown once they are complete.
            _tabControlShowMeasurement.Hide();
            _tabControlShowMeasurement.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            _tabControlShowMeasurement.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.MultiRowAutoSize;
            _panelShowMeasurement.Controls.Add(_tabControlShowMeasurement);

            _tabPageValue = new TabPageCalibrationValues(_database, CalibrationTestData.MeasureData, CalibrationTestData.MeasurementSettings, _rm);
            _tabPageDisplay = new TabPageCalibrationDisplay(_database, CalibrationTestData.MeasureData, CalibrationTestData.MeasurementSettings, _rm);            
            // Only the chart tab gets the measure data manager. UpdateReadingValues calls its
            // UpdateData after each recorded row.
            _tabPageChart = new TabPageCalibrationChart(_database, _measureDataManager, CalibrationTestData.MeasureData, CalibrationTestData.MeasurementSettings, _rm);

            _tabControlShowMeasurement.Tabs.Add(_tabPageValue);
            _tabControlShowMeasurement.Tabs.Add(_tabPageDisplay);
            _tabControlShowMeasurement.Tabs.Add(_tabPageChart);

            // Init is called after all three tabs have been added to the control.
            _tabPageValue.Init();
            _tabPageDisplay.Init();
            _tabPageChart.Init();

            _tabControlShowMeasurement.Show();
        }

        /// <summary>
        /// Fit the measurement tab control into its panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnResizePage(object sender, EventArgs e)
        {
            if (null != _tabControlShowMeasurement)
            {
                // The control is set 10 px inside the panel, and its size is the panel size minus
                // 24. For example, an 800x400 panel gives a 776x376 control at (10, 10).
                _tabControlShowMeasurement.Left = 10;
                _tabControlShowMeasurement.Top = 10;
                _tabControlShowMeasurement.Width = _panelShowMeasurement.Width - 24;
                _tabControlShowMeasurement.Height = _panelShowMeasurement.Height - 24;
            }
        }

        /// <summary>
        /// Create all toolbar controls, the calibration combobox and the start/stop buttons
        /// </summary>
        /// <returns>Column of last toolbar element</returns>
        private int CreateUpperPart()
        {
            // Column 0 holds the combobox and the buttons, stacked by row. The method returns 1,
            // the column after them.
            int iColumn = 0;
            int iRow = 0;            
            
            _comboCalibrationGas = new TComboBox();
            _comboCalibrationGas.Dock = DockStyle.Fill;
            _comboCalibrationGas.AutoCompleteMode = AutoCompleteMode.Suggest;
            _comboCalibrationGas.DropDownStyle = ComboBoxStyle.DropDownList;
            _comboCalibrationGas.SelectedIndexChanged += OnCalibrationGasSelectedIndexChanged;
            _comboCalibrationGas.Focus();            
            // Filling the combobox sets SelectedIndex and fires
            // OnCalibrationGasSelectedIndexChanged. Its call to EnableStartAndManualInputButton
            // returns early because the buttons do not exist yet.
            UpdateCalibrationGasComboBox();
            AddToolbarControl(_comboCalibrationGas, iColumn, iRow++);


            _buttonStart = new TButtonEx(_rm, "Start", TButtonEx.Schemes.Start1);
            _buttonStart.Enabled = true;
            _buttonStart.Click += OnStartClicked;
            // iRow is not incremented here, so the skip button below lands in the same cell (row
            // 1). Only one of the two is visible at a time.
            AddToolbarControl(_buttonStart, iColumn, iRow);
            // Still has no effect here because _buttonManualInput is null. The real state is set
            // later by Activate and by the combobox and tab events.
            EnableStartAndManualInputButton();

            _buttonSkipPhase = new TButtonEx(_rm, "SkipPhase", TButtonEx.Schemes.Save2);
            _buttonSkipPhase.Enabled = true;
            _buttonSkipPhase.Visible = false;
            _buttonSkipPhase.Click += OnSkipPhaseClicked;
            AddToolbarControl(_buttonSkipPhase, iColumn, iRow++);

            _buttonStop = new TButtonEx(_rm, "Stop", TButtonEx.Schemes.Save2);
            _buttonStop.Click += OnStopClicked;
            _buttonStop.Enabled = false;
            AddToolbarControl(_buttonStop, iColumn, iRow++);

            _buttonAccept = new TButtonEx(_rm, "AcceptTestData", TButtonEx.Schemes.Start1);
            _buttonAccept.Enabled = false;
            _buttonAccept.Click += OnAcceptClicked;
            AddToolbarControl(_buttonAccept, iColumn, iRow++);

            _buttonManualInput = new TButtonEx(_rm, "ManualInput", TButtonEx.Schemes.Start1);
            _buttonManualInput.Enabled = false;
            _buttonManualInput.Visible = true;
            _buttonManualInput.Click += OnManualInputClicked;
            // Without manual input the button is still created, because several handlers set its
            // Enabled, but it is not placed. Save then moves up a row: combo 0, start/skip 1, stop
            // 2, accept 3, then manual 4 and save 5, or save 4.
            if(HasManualInput)
            { 
                AddToolbarControl(_buttonManualInput, iColumn, iRow++);
            }

            _buttonSave = new TButtonEx(_rm, "Save", TButtonEx.Schemes.Start1);
            _buttonSave.Enabled = false;
            _buttonSave.Click += OnSaveClicked;
            AddToolbarControl(_buttonSave, iColumn, iRow++);
            
            // CreateToolbarControls increments the column again, so the gas columns start at
            // column 2 and column 1 stays empty.
            iColumn++;
            CreateToolbarControls(iColumn);

            return iColumn;
        }

        /// <summary>
        /// Opens a dialog to set values manual
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnManualInputClicked(object sender, EventArgs e)
        {
            // Picks the serial numbers offered in the dialog. It uses the connected analyzer's
            // serial if reading it succeeds, and otherwise the list stored in the config, split at
            // '$'.
            string[] serialNumber = null;
            if(_analyzer != null && _analyzer.IsConnected)
            {
                try
                {
                    serialNumber = new String[1];
                    serialNumber[0] = _analyzer.SerialNumber;
                }
                catch (Exception)
                {
                    serialNumber = null;
                }
            }
            if(serialNumber == null)
            {
                serialNumber = _config.Obbera350ConnectedSerialNumbers.Split('$');
            }
            ManualCalibrationDialog manualCalibrationDialog = new ManualCalibrationDialog(_rm, serialNumber, CalibrationTestData);
            manualCalibrationDialog.ShowDialog();
            // On Cancel, no tick is shown and Accept and Save stay as they were.
            if (manualCalibrationDialog.DialogResult == DialogResult.Cancel)
            {
                return;
            }

            // Shows the tick for each checkbox whose key appears among the dialog's entered items,
            // for example "SpanCO". Entries that match no checkbox key are ignored.
            foreach (KeyValuePair<string, TCheckBox> control in _configCheckboxs)
            {
                foreach (string s in manualCalibrationDialog.EnteredItems)
                {
                    if (control.Key.ToString() == s)
                    {
                        _isTestedSymbols[control.Key].Show();
                    }
                }
            }
            // Manually entered values count as results, so Accept and Save become available
            // without running the analyzer.
            _buttonAccept.Enabled = true;
            _buttonSave.Enabled = true;
        }

        /// <summary>
        /// Reloads all available gases and selects the next available gas
        /// </summary>
        private void UpdateCalibrationGasComboBox()
        {
            // Remembers the position, not the gas name, with 0 when nothing is selected. The same
            // position is selected again after the reload.
            int iOldIndex = _comboCalibrationGas.SelectedIndex >= 0
                            ? _comboCalibrationGas.SelectedIndex
                            : 0;

            _comboCalibrationGas.Items.Clear();
            // Entry 0 is a blank placeholder. EnableStartAndManualInputButton treats index 0 as no
            // gas chosen and shows the error string for it.
            _comboCalibrationGas.Items.Add("");
            _comboCalibrationGas.ErrorString = Localize.GetText(_rm, "Error.31024");
            _comboCalibrationGas.SelectedIndex = 0;

            var config = new DalmeRex.Config(_database);
            // Also replaces the public CalibrationGases list. SelectCalibrationGas and
            // OnCalibrationGasSelectedIndexChanged look gases up in this list.
            CalibrationGases = config.ComplianceTestCalibrationGases;

            // The list is sorted by name and then appended after the blank entry, so combobox item
            // i shows the name of CalibrationGases[i - 1].
            CalibrationGases.Sort(delegate (CalibrationGas x, CalibrationGas y)
            {
                return string.Compare(x.Name, y.Name);
            });

            foreach (CalibrationGas entry in CalibrationGases)
            {
                _comboCalibrationGas.Items.Add(entry.Name);
            }

            // For example, an old index of 4 with only two gases loaded gives 3 items. Since 3 <=
            // 4, the selection falls back to the blank entry.
            if (_comboCalibrationGas.Items.Count <= iOldIndex)
            {
                _comboCalibrationGas.SelectedIndex = 0;
                iOldIndex = 0;
            }

            _comboCalibrationGas.SelectedIndex = iOldIndex;
        }

        private void OnCheckboxStateChanged(object sender, EventArgs e)
        {
            // Reacts only to a box becoming checked. Unchecking, including the unchecks made
            // below, returns here, so the handler does not cascade.
            TCheckBox checkBox = sender as TCheckBox;
            if(null == checkBox || checkBox.CheckState != CheckState.Checked)
            {
                return;
            }

            // Tag holds the toolbar row set by CreatToolbarCheckbox. Across the span, zero and
            // interference columns, the same row means the same gas: 1 O2, 2 CO, 3 NO, 4 NO2.
            int iChangedRow = (int)checkBox.Tag;

            int row;
            // Unchecks the other boxes in the same row. Checking ZeroCO (row 2), for example,
            // unchecks SpanCO and InterferenceCO, so at most one test kind stays selected per gas.
            foreach (TCheckBox checkBoxItem in _configCheckboxs.Values)
            {
                row = (int)checkBoxItem.Tag;
                if (row == iChangedRow && checkBoxItem != checkBox)
                {
                    checkBoxItem.CheckState = CheckState.Unchecked;
                }
            }
        }

        /// <summary>
        /// Create the one-column frame grid with the toolbar, the measurement view and the progress panel
        /// </summary>
        private void CreateFrameGrid()
        {
            // These sizes are passed on only to the toolbar grid.
            float columnWidth = 80f;
            int numberOfColumns = 11;
            int numberOfRows = 8;

            _tabPageGrid = new TableLayoutPanel();
            _tabPageGrid.SuspendLayout();
            // A single column with three row styles: the scaled absolute toolbar height, 80
            // percent for the measurement view, and 90 px for the progress panel.
            _tabPageGrid.ColumnCount = 1;
            _tabPageGrid.RowCount = 23;
            _tabPageGrid.Dock = DockStyle.Fill;
            _tabPageGrid.Location = new Point(0, 0);

            int toolbarHeight = 160;
            // The taller toolbar leaves room for the extra manual-input button row. Both heights
            // are multiplied by UIDefaults.ScaleFactor.
            if (HasManualInput)
            {
                toolbarHeight = 180;
            }
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, UIDefaults.ScaleFactor * toolbarHeight));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Percent, 80));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, 90));

            // Creates the toolbar grid and puts it in row 0 of the frame grid.
            CreateToolbarGrid(columnWidth, numberOfColumns, numberOfRows);

            // The frame grid stays suspended until Activate calls ResumeLayout.
            TabPage.Controls.Add(_tabPageGrid);
        }

        /// <summary>
        /// Create grid for toolbar controls. The toolbar is the first grid row.
        /// </summary>
        /// <param name="columnWidth"></param>
        /// <param name="numberOfColumns">Amount of columns</param>
        /// <param name="numberOfRows">Amount of rows</param>
        private void CreateToolbarGrid(float columnWidth, int numberOfColumns, int numberOfRows)
        {
            // Column 0 of the toolbar holds the buttons, then the gas labels, the visible test
            // columns and the result columns follow. Rows 0 to 4 hold a header row and one row per
            // gas.
            _tabPageToolbarGrid = new TableLayoutPanel();
            _tabPageGrid.Controls.Add(_tabPageToolbarGrid, 0, 0);
            _tabPageToolbarGrid.Dock = DockStyle.Fill;

            _tabPageToolbarGrid.ColumnCount = numberOfColumns;
            for (int column = 0; column < columnWidth; column++)
            {
                _tabPageToolbarGrid.ColumnStyles.Add(new ColumnStyle());
            }

            _tabPageToolbarGrid.RowCount = numberOfRows;
            for (int row = 0; row < numberOfRows; row++)
            {
                _tabPageToolbarGrid.RowStyles.Add(new RowStyle());
            }            
        }

        /// <summary>
        /// Create a grid with a fixed column-width/row-height and a fixed amount of columns and rows
        /// </summary>
        /// <param name="columnWidth"> Absolute width of all columns</param>
        /// <param name="rowHeight"> Absolute height of all rows</param>
        /// <param name="numberOfColumns"> Amount of columns</param>
        /// <param name="numberOfRows"> Amount of rows</param>
        private TableLayoutPanel CreateGrid(float columnWidth, float rowHeight, int numberOfColumns, int numberOfRows)
        {
            // Every column and row gets the same absolute size. CreatToolbarCheckbox uses this for
            // its 30x16 single cell.
            TableLayoutPanel grid = new TableLayoutPanel();

            for (int column = 0; column < numberOfColumns; column++)
            {
                grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, columnWidth));
            }

            for (int row = 0; row < numberOfRows; row++)
            {
                grid.RowStyles.Add(new RowStyle(SizeType.Absolute, rowHeight));
            }

            return grid;
        }

        /// <summary>
        /// Set a new control in the toolbar grid
        /// </summary>
        /// <param name="control"> The control to set</param>
        /// <param name="column"> The column number of the toolbar grid</param>
        /// <param name="row"> The row number of the toolbar grid</param>
        private void AddToolbarControl(Control control, int column, int row)
        {            
            // Every toolbar control is placed through this method into an explicit cell of
            // _tabPageToolbarGrid.
            _tabPageToolbarGrid.Controls.Add(control, column, row);
        }

        /// <summary>
        /// Insert a label in the toolbar
        /// </summary>
        /// <param name="strID">The label text (localization key)</param>
        /// <param name="column"> The column number of the toolbar grid</param>
        /// <param name="row"> The row number of the toolbar grid</param>
        private void CreateToolbarLabel(string strID, int column, int row)
        {
            // Unlike the unit label in CreateToolbarTextboxWithUnit, this text is looked up
            // through Localize by its key.
            TLabel label = new TLabel(Localize.GetText(_rm, strID), 0, 6);
            label.Dock = DockStyle.Fill;
            label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            AddToolbarControl(label, column, row);
        }

        /// <summary>
        /// Create a fixed-width textbox in the toolbar
        /// </summary>
        /// <param name="dicKey"> Key to identify the textbox to reference it</param>
        /// <param name="unitStrID"> The textbox's unit text</param>
        /// <param name="isReadOnly"> Indicates the settings if this textbox should be editable</param>
        /// <param name="column"> The column number of the toolbar grid</param>
        /// <param name="row"> The row number of the toolbar grid</param>
        private void CreateToolbarTextboxWithUnit(string dicKey, string unitStrID, bool isReadOnly, int column, int row)
        {
            // The textbox is registered under dicKey so the update methods can address it.
            // Dictionary.Add throws on a duplicate key, so each key can be created only once per
            // page.
            TTextBox textbox = new TTextBox();
            textbox.Location = new Point( 4, 0 );
            textbox.ReadOnly = isReadOnly;
            textbox.Width = 60;
            _resultTextBoxs.Add(dicKey, textbox);

            // The unit text is shown as passed ("%" or "ppm"), not localized.
            TLabel unitLabel = new TLabel(unitStrID, 0, 6);
            unitLabel.Dock = DockStyle.Fill;
            unitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // A 120x24 flow panel puts the 60 px textbox and its unit label side by side in one
            // toolbar cell.
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Width = 120;
            panel.Height = 24;
            panel.Controls.Add(textbox);
            panel.Controls.Add(unitLabel);            

            AddToolbarControl(panel, column, row);
        }

        /// <summary>
        /// Create a checkbox in the toolbar with one row in height
        /// </summary>
        /// <param name="dicKey"> Key to identify the checkbox to reference it in the dictionary</param>
        /// <param name="column"> The column number of the toolbar grid</param>
        /// <param name="row"> The row number of the toolbar grid</param>
        private void CreatToolbarCheckbox(string dicKey, int column, int row)
        {
            TableLayoutPanel p_GridTemp2;
            // A small wrapper grid holds the checkbox in cell (0, 0), with the tick image added
            // next to it.
            p_GridTemp2 = CreateGrid(30, 16, 1, 1);

            _tabPageToolbarGrid.Dock = DockStyle.Fill;
            
            
            p_GridTemp2.Size = new Size(100, 23);
            AddToolbarControl(p_GridTemp2, column, row);

            TCheckBox checkBox = new TCheckBox();
            checkBox.Dock = DockStyle.Fill;
            checkBox.TextAlign = ContentAlignment.MiddleLeft;
            // Stores the row so OnCheckboxStateChanged can find the boxes of the same gas.
            checkBox.Tag = row;
            checkBox.CheckStateChanged += OnCheckboxStateChanged;
            p_GridTemp2.Controls.Add(checkBox, 0, 0);
            _configCheckboxs.Add(dicKey, checkBox);

            PictureBox pictureBox = new PictureBox();
            // The colour of the top-left pixel becomes transparent across the whole "Bitmap.OK"
            // resource image.
            Bitmap img = (Bitmap)(_rm.GetObject("Bitmap.OK"));
            img.MakeTransparent(img.GetPixel(0, 0));
            pictureBox.Image = img;

            _isTestedSymbols.Add(dicKey, pictureBox);

            p_GridTemp2.Controls.Add(pictureBox,1, 0);
            // Stays hidden until OnAcceptClicked or OnManualInputClicked shows it for this key.
            pictureBox.Hide();
        }

        /// <summary>
        /// Create the controls to set the CalibrationTest in the toolbar. Create Span-, zero- and interference test controls if the settings for the calibration gas include those tests.
        /// </summary>
        /// <param name="columnToolbarGrid">Number of the toolbar grid column before the first new column.</param>
        private void CreateToolbarControls(int columnToolbarGrid)
        {
            // The gas names go in rows 1 to 4. Row 0 of the test and result columns holds their
            // header label.
            int iRow = 1;
            columnToolbarGrid++;

            CreateToolbarLabel("Label.O2.Text", columnToolbarGrid, iRow++);
            CreateToolbarLabel("Label.CO.Text", columnToolbarGrid, iRow++);
            CreateToolbarLabel("Label.NO.Text", columnToolbarGrid, iRow++);
            CreateToolbarLabel("Label.NO2.Text", columnToolbarGrid, iRow++);
            // Each test column appears only when its settings flag is set, and a hidden column
            // creates no checkboxes. With all three shown, the columns are labels 2, span 3, zero
            // 4, interference 5, labels 6, mean 7, absolute 8 and relative 9. With none, the
            // second labels and the results use columns 3 to 6.
            if (CalibrationTestData.CalibrationSettings.IsVisibleSpanTest)
            {
                iRow = 0;
                columnToolbarGrid++;
                CreateToolbarLabel("Label.Span.Text", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("SpanO2", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("SpanCO", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("SpanNO", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("SpanNO2", columnToolbarGrid, iRow++);
            }
            
            if (CalibrationTestData.CalibrationSettings.IsVisibleZeroTest)
            {
                iRow = 0;
                columnToolbarGrid++;
                // For measure type 3048 the zero column gets the MidRange header, but its checkbox
                // keys are still the Zero ones.
                if(_iMeasureType == 3048)
                {
                    CreateToolbarLabel("Label.MidRange.Text", columnToolbarGrid, iRow++);
                }else
                {
                    CreateToolbarLabel("Label.Zero.Text", columnToolbarGrid, iRow++);
                }
                CreatToolbarCheckbox("ZeroO2", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("ZeroCO", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("ZeroNO", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("ZeroNO2", columnToolbarGrid, iRow++);
            }

            if (CalibrationTestData.CalibrationSettings.IsVisibleInterferenceTest)
            {
                iRow = 0;
                columnToolbarGrid++;
                CreateToolbarLabel("Label.Interference.Text", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("InterferenceO2", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("InterferenceCO", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("InterferenceNO", columnToolbarGrid, iRow++);
                CreatToolbarCheckbox("InterferenceNO2", columnToolbarGrid, iRow++);
            }

            // The gas labels are repeated to the right of the test columns, in front of the result
            // boxes.
            iRow = 1;
            columnToolbarGrid++;

            CreateToolbarLabel("Label.O2.Text", columnToolbarGrid, iRow++);
            CreateToolbarLabel("Label.CO.Text", columnToolbarGrid, iRow++);
            CreateToolbarLabel("Label.NO.Text", columnToolbarGrid, iRow++);
            CreateToolbarLabel("Label.NO2.Text", columnToolbarGrid, iRow++);

            iRow = 0;
            columnToolbarGrid++;
            CreateToolbarLabel("Label.MeanAvg.Text", columnToolbarGrid, iRow++);
            // All result boxes are read-only. The key pattern of gas plus Mean, DevAbs or DevRel
            // is what the update methods use to find them.
            CreateToolbarTextboxWithUnit("O2Mean", "%", true, columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("COMean", "ppm", true, columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("NOMean", "ppm", true, columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("NO2Mean", "ppm", true, columnToolbarGrid, iRow++);

            iRow = 0;
            columnToolbarGrid++;
            CreateToolbarLabel("Label.MaxDevAbs.Text", columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("O2DevAbs", "%", true, columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("CODevAbs", "ppm", true, columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("NODevAbs", "ppm", true, columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("NO2DevAbs", "ppm", true, columnToolbarGrid, iRow++);

            iRow = 0;
            columnToolbarGrid++;
            CreateToolbarLabel("Label.MaxDevRel.Text", columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("O2DevRel", "%", true, columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("CODevRel", "%", true, columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("NODevRel", "%", true, columnToolbarGrid, iRow++);
            CreateToolbarTextboxWithUnit("NO2DevRel", "%", true, columnToolbarGrid, iRow++);
        }

        /// <summary>
        /// Connect the analyzer if this tab gets selected, disconnect it otherwise
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
            // Before Activate, _analyzer is null and the handler does nothing. Returning to this
            // tab reloads the gases from the database, connects and re-evaluates the buttons.
            // Leaving the tab disconnects.
            if (_analyzer != null)
            {
                if (e.Tab == this)
                {
                    UpdateCalibrationGasComboBox();
                    _analyzer.TryConnect();
                    EnableStartAndManualInputButton();
                }
                else
                {
                    _analyzer.Disconnect();
                }

                ShowConnectionState();
            }
        }

        /// <summary>
        /// Updates the values of the pre-post test. Depending on weither a result lies within the tolerance,
        /// decide if the color of the textboxes with the results should be either red or green.
        /// </summary>
        private void UpdateResultsOfPrePostTest()
        {
            // Default limits used where the calibration settings have no value: absolute 0.3 for
            // O2 and 1 for the other gases, relative 5 for every gas.
            float absMaxO2 = 0.3f;
            float absMaxCO = 1;
            float absMaxNO = 1;
            float absMaxNO2 = 1;

            if (CalibrationTestData.CalibrationSettings.AbsMaxO2Attribute.HasValue)
            {
                absMaxO2 = CalibrationTestData.CalibrationSettings.AbsMaxO2Attribute.Value;
            }
            
            if (CalibrationTestData.CalibrationSettings.AbsMaxCoAttribute.HasValue)
            {
                absMaxCO = CalibrationTestData.CalibrationSettings.AbsMaxCoAttribute.Value;
            }

            if (CalibrationTestData.CalibrationSettings.AbsMaxNoAttribute.HasValue)
            {
                absMaxNO = CalibrationTestData.CalibrationSettings.AbsMaxNoAttribute.Value;
            }

            if (CalibrationTestData.CalibrationSettings.AbsMaxNo2Attribute.HasValue)
            {
                absMaxNO2 = CalibrationTestData.CalibrationSettings.AbsMaxNo2Attribute.Value;
            }

            float relMaxO2 = 5f;
            float relMaxCO = 5f;
            float relMaxNO = 5f;
            float relMaxNO2 = 5f;

            if (CalibrationTestData.CalibrationSettings.RelMaxO2SpanAttribute.HasValue)
            {
                relMaxO2 = CalibrationTestData.CalibrationSettings.RelMaxO2SpanAttribute.Value;
            }

            if (CalibrationTestData.CalibrationSettings.RelMaxCoSpanAttribute.HasValue)
            {
                relMaxCO = CalibrationTestData.CalibrationSettings.RelMaxCoSpanAttribute.Value;
            }

            if (CalibrationTestData.CalibrationSettings.RelMaxNoSpanAttribute.HasValue)
            {
                relMaxNO = CalibrationTestData.CalibrationSettings.RelMaxNoSpanAttribute.Value;
            }

            if (CalibrationTestData.CalibrationSettings.RelMaxNo2SpanAttribute.HasValue)
            {
                relMaxNO2 = CalibrationTestData.CalibrationSettings.RelMaxNo2SpanAttribute.Value;
            }

            // Span tests check the deviation inside the test phase against this Calculator
            // constant. Zero tests use the per-gas Max*Zero settings instead.
            float relMaxDeviation = Calculator.MAX_REL_DEVIATION;

            // Each gas goes through both the span and the zero evaluation. Each returns without
            // changes unless its checkbox is checked, and the per-row unchecking lets at most one
            // of them apply.
            UpdateSpanPrePostTest("O2", this.CalibrationTestData.MeasureData.MeanO2, this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasO2, this.CalibrationTestData.MeasureData.FDevO2, this.CalibrationTestData.MeasureData.FMeanO2, absMaxO2, relMaxO2, relMaxDeviation);
            UpdateSpanPrePostTest("CO", this.CalibrationTestData.MeasureData.MeanCO, this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasCO, this.CalibrationTestData.MeasureData.FDevCO, this.CalibrationTestData.MeasureData.FMeanCO, absMaxCO, relMaxCO, relMaxDeviation);
            UpdateSpanPrePostTest("NO", this.CalibrationTestData.MeasureData.MeanNO, this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO, this.CalibrationTestData.MeasureData.FDevNO, this.CalibrationTestData.MeasureData.FMeanNO, absMaxNO, relMaxNO, relMaxDeviation);
            UpdateSpanPrePostTest("NO2", this.CalibrationTestData.MeasureData.MeanNO2, this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO2, this.CalibrationTestData.MeasureData.FDevNO2, this.CalibrationTestData.MeasureData.FMeanNO2, absMaxNO2, relMaxNO2, relMaxDeviation);

            UpdateZeroPrePostTest("O2", this.CalibrationTestData.MeasureData.MeanO2, this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasO2, this.CalibrationTestData.MeasureData.FDevO2, this.CalibrationTestData.MeasureData.FMeanO2, absMaxO2, this.CalibrationTestData.CalibrationSettings.MaxO2Zero);
            UpdateZeroPrePostTest("CO", this.CalibrationTestData.MeasureData.MeanCO, this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasCO, this.CalibrationTestData.MeasureData.FDevCO, this.CalibrationTestData.MeasureData.FMeanCO, absMaxCO, this.CalibrationTestData.CalibrationSettings.MaxCoZero);
            UpdateZeroPrePostTest("NO", this.CalibrationTestData.MeasureData.MeanNO, this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO, this.CalibrationTestData.MeasureData.FDevNO, this.CalibrationTestData.MeasureData.FMeanNO, absMaxNO, this.CalibrationTestData.CalibrationSettings.MaxNoZero);
            UpdateZeroPrePostTest("NO2", this.CalibrationTestData.MeasureData.MeanNO2, this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO2, this.CalibrationTestData.MeasureData.FDevNO2, this.CalibrationTestData.MeasureData.FMeanNO2, absMaxNO2, this.CalibrationTestData.CalibrationSettings.MaxNo2Zero);
        }

        /// <summary>
        /// Updates the results in the toolbar grid
        /// </summary>
        private void UpdateResultsInToolbar()
        {
            // SetAllKeys runs on every update before the attributes' Key values are used to look
            // up checkboxes in UpdateRelDevTextbox.
            CalibrationSettings currentCalibSettings = CalibrationTestData.CalibrationSettings;
            currentCalibSettings.SetAllKeys();
            // The mean texts are copied from MeasureData for every measure type, before any
            // type-specific evaluation.
            _resultTextBoxs["O2Mean"].Text = CalibrationTestData.MeasureData.MeanO2;
            _resultTextBoxs["COMean"].Text = CalibrationTestData.MeasureData.MeanCO;
            _resultTextBoxs["NOMean"].Text = CalibrationTestData.MeasureData.MeanNO;
            _resultTextBoxs["NO2Mean"].Text = CalibrationTestData.MeasureData.MeanNO2;

            // Measure type 3041 uses only the pre/post evaluation, which fills the deviation boxes
            // itself, so the generic path below is skipped.
            if(_iMeasureType == 3041)
            {
                UpdateResultsOfPrePostTest();

                return;
            }

            // Single-cycle settings, or fewer than 2 cycles, use the deviations of single values.
            // Otherwise the deviations of the cycle mean averages are used. For example,
            // NumberOfCycles 1 takes the first branch.
            if (CalibrationTestData.CalibrationSettings.IsSingleCycle
                || CalibrationTestData.MeasurementSettings.NumberOfCycles < 2)
            {                
                UpdateRelDevTextbox("O2DevRel", _measureDataManager.O2.RelativeSingleValueDeviation(), currentCalibSettings.RelMaxO2ZeroAttribute, currentCalibSettings.RelMaxO2SpanAttribute, currentCalibSettings.RelMaxO2InterferenceAttribute);
                UpdateRelDevTextbox("CODevRel", _measureDataManager.CO.RelativeSingleValueDeviation(), currentCalibSettings.RelMaxCoZeroAttribute, currentCalibSettings.RelMaxCoSpanAttribute, currentCalibSettings.RelMaxCoInterferenceAttribute);
                UpdateRelDevTextbox("NODevRel", _measureDataManager.NO.RelativeSingleValueDeviation(), currentCalibSettings.RelMaxNoZeroAttribute, currentCalibSettings.RelMaxNoSpanAttribute, currentCalibSettings.RelMaxNoInterferenceAttribute);
                UpdateRelDevTextbox("NO2DevRel", _measureDataManager.NO2.RelativeSingleValueDeviation(), currentCalibSettings.RelMaxNo2ZeroAttribute, currentCalibSettings.RelMaxNo2SpanAttribute, currentCalibSettings.RelMaxNo2InterferenceAttribute);

                
                // The absolute boxes always receive the Span checkbox key, which only matters when
                // the span drift limit is set.
                UpdateAbsoluteDevTextbox("SpanO2", "O2DevAbs", _measureDataManager.O2.MaxSingleValueDeviation);
                UpdateAbsoluteDevTextbox("SpanCO", "CODevAbs", _measureDataManager.CO.MaxSingleValueDeviation);
                UpdateAbsoluteDevTextbox("SpanNO", "NODevAbs", _measureDataManager.NO.MaxSingleValueDeviation);
                UpdateAbsoluteDevTextbox("SpanNO2", "NO2DevAbs", _measureDataManager.NO2.MaxSingleValueDeviation);
            }
            else
            {
                UpdateRelDevTextbox("O2DevRel", _measureDataManager.O2.RelativeMeanAverageDeviation(), currentCalibSettings.RelMaxO2ZeroAttribute, currentCalibSettings.RelMaxO2SpanAttribute, currentCalibSettings.RelMaxO2InterferenceAttribute);
                UpdateRelDevTextbox("CODevRel", _measureDataManager.CO.RelativeMeanAverageDeviation(), currentCalibSettings.RelMaxCoZeroAttribute, currentCalibSettings.RelMaxCoSpanAttribute, currentCalibSettings.RelMaxCoInterferenceAttribute);
                UpdateRelDevTextbox("NODevRel", _measureDataManager.NO.RelativeMeanAverageDeviation(), currentCalibSettings.RelMaxNoZeroAttribute, currentCalibSettings.RelMaxNoSpanAttribute, currentCalibSettings.RelMaxNoInterferenceAttribute);
                UpdateRelDevTextbox("NO2DevRel", _measureDataManager.NO2.RelativeMeanAverageDeviation(), currentCalibSettings.RelMaxNo2ZeroAttribute, currentCalibSettings.RelMaxNo2SpanAttribute, currentCalibSettings.RelMaxNo2InterferenceAttribute);

                UpdateAbsoluteDevTextbox("SpanO2", "O2DevAbs", _measureDataManager.O2.MaxMeanAverageDeviation);
                UpdateAbsoluteDevTextbox("SpanCO", "CODevAbs", _measureDataManager.CO.MaxMeanAverageDeviation);
                UpdateAbsoluteDevTextbox("SpanNO", "NODevAbs", _measureDataManager.NO.MaxMeanAverageDeviation);
                UpdateAbsoluteDevTextbox("SpanNO2", "NO2DevAbs", _measureDataManager.NO2.MaxMeanAverageDeviation);
            }
        }

        /// <summary>
        /// Sets the measurement phase of the analyzer
        /// </summary>
        /// <param name="nextPhase"> The next measurement phase([See also]: MeasurePhase)</param>
        private void SetNextAnalyzerPhase(TestPhase nextPhase)
        {
            // Maps RampUp and Test to Measuring, and Rinse and Finished to Rinsing. Waiting keeps
            // the initial Measuring.
            MeasurePhase calibrationPhase = MeasurePhase.Measuring;
            switch (nextPhase)
            {
                case TestPhase.RampUp:
                case TestPhase.Test:
                    calibrationPhase = MeasurePhase.Measuring;
                    break;
                case TestPhase.Rinse:
                case TestPhase.Finished:
                    calibrationPhase = MeasurePhase.Rinsing;
                    break;
                case TestPhase.Waiting:
                    break;
            }

            // Runs on every due sample, but the comparison limits SetPhase to transitions. A
            // change from RampUp to Test sends nothing, while Test to Rinse sends Rinsing once.
            if (_actualAnayzerPhase != calibrationPhase)
            {
                _analyzer.SetPhase(calibrationPhase);
                _actualAnayzerPhase = calibrationPhase;
            }
        }

        /// <summary>
        /// Updates the analyzer values, the current phase and the data manager
        /// </summary>
        private void UpdateReadingValues()
        {
            // Uses the same due-time test as OnTimerTick, so a row is added only once its
            // scheduled Time has passed.
            if (_nextDataRow.Time <= DateTime.Now)
            {
                // Only rows in the Test phase are flagged as test values; ramp-up and rinse rows
                // are added with false. The analyzer values were refreshed just before by
                // UpdateActualValues in OnTimerTick.
                _measureDataManager.AddDataRow(_nextDataRow.Phase == TestPhase.Test, _nextDataRow.CycleIndex, 
                                               _nextDataRow.PhaseText, _nextDataRow.TimeSpanSinceStart, _analyzer
                                               );
                // The chart is updated relative to _dateTimeStart, which OnSkipPhaseClicked shifts
                // when a phase is skipped.
                _tabPageChart.UpdateData(_dateTimeStart);
                UpdateResultsInToolbar();

                // Moves the schedule to the next row, so the next sample waits for its new due
                // time.
                _nextDataRow.Increment();
            }
        }

        /// <summary>
        /// Helper method to update the calibration settings with the used calibration gas for the chosen measurement
        /// </summary>
        /// <param name="key"> Key of the measurement kind that is to be updated</param>
        private void UpdateCalibrationDataFromMeasurement(string key)
        {
            // Copies the current gas and the measured mean into the result slot named by a
            // checkbox key. Zero and span keep the gas concentration, the gas name and the mean,
            // while interference keeps only the name and the mean. Keys not listed change nothing.
            switch (key)
            {
                case "ZeroO2":
                    CalibrationTestData.ZeroTestCalibrationGasO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasO2;
                    CalibrationTestData.ZeroTestCalibrationGasNameO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.ZeroTestMeasuredO2 = CalibrationTestData.MeasureData.FMeanO2;
                    break;
                case "ZeroCO":
                    CalibrationTestData.ZeroTestCalibrationGasCO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasCO;
                    CalibrationTestData.ZeroTestCalibrationGasNameCO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.ZeroTestMeasuredCO = CalibrationTestData.MeasureData.FMeanCO;
                    break;
                case "ZeroNO":
                    CalibrationTestData.ZeroTestCalibrationGasNO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO;
                    CalibrationTestData.ZeroTestCalibrationGasNameNO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.ZeroTestMeasuredNO = CalibrationTestData.MeasureData.FMeanNO;
                    break;
                case "ZeroNO2":
                    CalibrationTestData.ZeroTestCalibrationGasNO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO2;
                    CalibrationTestData.ZeroTestCalibrationGasNameNO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.ZeroTestMeasuredNO2 = CalibrationTestData.MeasureData.FMeanNO2;
                    break;
                case "SpanO2":
                    CalibrationTestData.SpanTestCalibrationGasO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasO2;
                    CalibrationTestData.SpanTestCalibrationGasNameO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.SpanTestMeasuredO2 = CalibrationTestData.MeasureData.FMeanO2;
                    break;
                case "SpanCO":
                    CalibrationTestData.SpanTestCalibrationGasCO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasCO;
                    CalibrationTestData.SpanTestCalibrationGasNameCO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.SpanTestMeasuredCO = CalibrationTestData.MeasureData.FMeanCO;
                    break;
                case "SpanNO":
                    CalibrationTestData.SpanTestCalibrationGasNO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO;
                    CalibrationTestData.SpanTestCalibrationGasNameNO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.SpanTestMeasuredNO = CalibrationTestData.MeasureData.FMeanNO;
                    break;
                case "SpanNO2":
                    CalibrationTestData.SpanTestCalibrationGasNO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO2;
                    CalibrationTestData.SpanTestCalibrationGasNameNO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.SpanTestMeasuredNO2 = CalibrationTestData.MeasureData.FMeanNO2;
                    break;
                case "InterferenceO2":                    
                    CalibrationTestData.InterferenceTestCalibrationGasNameO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.InterferenceTestMeasuredO2 = CalibrationTestData.MeasureData.FMeanO2;
                    break;
                case "InterferenceCO":                    
                    CalibrationTestData.InterferenceTestCalibrationGasNameCO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.InterferenceTestMeasuredCO = CalibrationTestData.MeasureData.FMeanCO;
                    break;
                case "InterferenceNO":                    
                    CalibrationTestData.InterferenceTestCalibrationGasNameNO = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.InterferenceTestMeasuredNO = CalibrationTestData.MeasureData.FMeanNO;
                    break;
                case "InterferenceNO2":                   
                    CalibrationTestData.InterferenceTestCalibrationGasNameNO2 = CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                    CalibrationTestData.InterferenceTestMeasuredNO2 = CalibrationTestData.MeasureData.FMeanNO2;
                    break;
            }
        }

        private void OnRetryConnection(object sender, EventArgs e)
        {
            // After a retry, Start is re-evaluated, because its enabled state depends on
            // IsConnected.
            _analyzer.TryConnect();
            EnableStartAndManualInputButton();
        }

        private void ShowConnectionState()
        {
            // While another tab is selected, the status bar is cleared instead of showing this
            // page's connection state.
            if (!TabPage.Tab.Selected)
            {
                SetStatusText(String.Empty, false);
                return;
            }

            if (_analyzer.IsConnected)
            {
                SetStatusText( Localize.GetText(_rm, "Info.ConnectionOK.Text"));
            }
            else
            {
                SetStatusText(Localize.GetText(_rm, "Info.ConnectionFailed.Text"));
            }
        }

        #endregion

        #region User events
        /// <summary>
        /// Set to true when a run starts, and back to false after any save attempt, whatever its
        /// result.
        /// </summary>
        public bool IsDirty { get; set; }
        #endregion

        #region Internal Events

        /// <summary>
        /// Handler that is used to delegate to MainWindow to change the StatusText
        /// </summary>
        /// <param name="text">The status text to show</param>
        /// <param name="isSevere">Indicates if the status is an error</param>
        private void SetStatusText(string text, bool isSevere = false)
        {
            // When nothing is subscribed to StatusText, the status change is dropped.
            if(null != StatusText)
            {
                StatusText.Invoke(this, new StatusTextEventArgs(text, isSevere));
            }
        }

        private void OnTimerTick(object sender, System.EventArgs e)
        {
            // The skip button is refreshed at the start of every tick, also when idle, because the
            // schedule may have changed through Skip or StopMeasurement.
            SetSkipButtonPropertiesFromPhase();

            // When idle, a connection attempt is made only if the last one is more than 20 s old.
            // For example, an attempt at time t allows the next on the first tick after t + 20 s.
            // During a run, every tick attempts a connection.
            if (_dateTimeLastAnalyzerTest.AddSeconds(20) < DateTime.Now || _isInMeasureingMode)
            {
                _analyzer.TryConnect();
                _dateTimeLastAnalyzerTest = DateTime.Now;
            }

            // When no run is active, the tick ends after the reconnection check.
            if (false == _isInMeasureingMode)
            {
                return;
            }

            // The progress panel gets the current phase on every tick of a run, even when no
            // sample is due.
            _progressPanel.UpdateProgress(_nextDataRow.Phase);

            // Ticks that fall between two scheduled rows stop here.
            if (DateTime.Now < _nextDataRow.Time)
            {
                return;
            }

            // In the Finished phase no more values are read. Only the phase switch and the stop
            // below still run.
            if (_nextDataRow.Phase != TestPhase.Finished)
            {
                _analyzer.UpdateActualValues();
                UpdateReadingValues();

                // A non-empty error text is shown as a severe status. _isErrorState makes the
                // status clear once, when the analyzer no longer reports an error.
                string strErrorState = _analyzer.ErrorState;
                if (strErrorState.Length > 0)
                {
                    SetStatusText(strErrorState, true);
                    _isErrorState = true;
                }
                else if(_isErrorState)
                {
                    SetStatusText(string.Empty, false);
                    _isErrorState = false;
                }
            }

            // After sampling, the analyzer phase follows the phase of the schedule.
            SetNextAnalyzerPhase(_nextDataRow.Phase);

            SetSkipButtonPropertiesFromPhase();

            // Reaching Finished ends the run through the same path as the Stop button. Save then
            // gets the Start1 scheme that StopMeasurement had just replaced.
            if (_nextDataRow.Phase == TestPhase.Finished)
            {
                OnStopClicked(this, EventArgs.Empty);
                _buttonSave.Scheme = TButtonEx.Schemes.Start1;
            }
        }

        private void SetSkipButtonPropertiesFromPhase()
        {
            // Only ramp-up and rinse can be skipped. This matches OnSkipPhaseClicked, which
            // ignores clicks during the Test phase.
            if (_nextDataRow.Phase == TestPhase.RampUp
                || _nextDataRow.Phase == TestPhase.Rinse)
            {
                _buttonSkipPhase.Enabled = true;
            }
            else
            {
                _buttonSkipPhase.Enabled = false;
            }
        }

        private void OnAcceptClicked(object sender, EventArgs e)
        {
            // Accepts each checked test: the tick is shown, the results are copied, and the box is
            // unchecked and disabled. A disabled box stays off until StopMeasurement re-enables
            // all boxes at the end of the next run.
            foreach (KeyValuePair<string, TCheckBox> control in _configCheckboxs)
            {
                if (control.Value.Checked)
                {
                    _isTestedSymbols[control.Key].Show();
                    UpdateCalibrationDataFromMeasurement(control.Key);

                    control.Value.Checked = false;
                    control.Value.Enabled = false;
                }
            }
            // Accept is used once per result set, after which Start is available for the next
            // test.
            _buttonAccept.Enabled = false;
            _buttonStart.Enabled = true;
        }

        /// <summary>
        /// Start the analyzer. Create the tab-sepcific data rows with the current gas settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartClicked(object sender, EventArgs e)
        {
            // Manual input is locked and the previous results are cleared before the analyzer is
            // started. If Start throws, StopMeasurement restores the idle UI, error 31017 is
            // shown, and the run is abandoned.
            _buttonManualInput.Enabled = false;
            _measureDataManager.ResetResults();
            _isInMeasureingMode = true;
            try
            {
                _analyzer.Start();
            }
            catch
            {
                StopMeasurement();
                Error.showError(_rm, 31017);
                return;
            }
                   
            // Instrument and serial number are stored on MeasureData. OnSaveClicked uses them to
            // name the system and to write the remark.
            CalibrationTestData.MeasureData.Instrument = _analyzer.DeviceName;
            CalibrationTestData.MeasureData.SerialNumber = _analyzer.SerialNumber;

            IsMeasuring = true;
            _buttonStart.Enabled = false;
            if (_showSkipPhaseButton)
            {
                _buttonStart.Visible = false;
                _buttonSkipPhase.Visible = true;
            }

            _buttonSave.Enabled = false;
            _buttonAccept.Enabled = false;
            _buttonStop.Enabled = true;
            // Disabling the combobox also blocks switching tabs, through OnSelectedTabChanging.
            _comboCalibrationGas.Enabled = false;
            foreach (TCheckBox control in _configCheckboxs.Values)
            {
                control.Enabled = false;
            }
            _timer.Enabled = true;
            // The start time anchors the chart and the skip logic. The schedule is built right
            // after it from the measurement settings.
            _dateTimeStart = DateTime.Now;

            _nextDataRow = new DataRowProperties(CalibrationTestData.MeasurementSettings, _rm);

            // Set to Measuring so that the first SetNextAnalyzerPhase call for RampUp or Test
            // sends nothing.
            _actualAnayzerPhase = MeasurePhase.Measuring;

            _progressPanel.Start();

            // Every result box shows "-" with its default colour until the first sample is
            // evaluated.
            ResetMeasureDataResults();
            _tabPageChart.StartMeasurement();

            // The tooltips show the expected gas concentration with one decimal, for example 50
            // becomes "50.0 ppm".
            new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["O2Mean"], Localize.GetText(_rm, "Label.ExpectedGasValue.Text") + ": " + this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasO2.ToString("F1") + " %");
            new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["COMean"], Localize.GetText(_rm, "Label.ExpectedGasValue.Text") + ": " + this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasCO.ToString("F1") + " ppm");
            new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["NOMean"], Localize.GetText(_rm, "Label.ExpectedGasValue.Text") + ": " + this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO.ToString("F1") + " ppm");
            new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["NO2Mean"], Localize.GetText(_rm, "Label.ExpectedGasValue.Text") + ": " + this.CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO2.ToString("F1") + " ppm");

            // For measure type 3041, the deviation boxes also get tooltips built from the
            // ExpectedDev text. #1 becomes the absolute limit, with one decimal for O2 and none
            // for the other gases, and #2 becomes "2". These read Value of the absolute attributes
            // directly.
            if(_iMeasureType == 3041)
            {
                new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["O2DevAbs"], Localize.GetText(_rm, "Label.ExpectedDev.Text")
                    .Replace("#1", this.CalibrationTestData.CalibrationSettings.AbsMaxO2Attribute.Value.ToString("F1") + " %")
                    .Replace("#2", "2"));
                
                new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["O2DevRel"], Localize.GetText(_rm, "Label.ExpectedDev.Text")
                    .Replace("#1", this.CalibrationTestData.CalibrationSettings.AbsMaxO2Attribute.Value.ToString("F1") + " %")
                    .Replace("#2", "2"));
                
                new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["CODevAbs"], Localize.GetText(_rm, "Label.ExpectedDev.Text")
                    .Replace("#1", this.CalibrationTestData.CalibrationSettings.AbsMaxCoAttribute.Value.ToString("F0") + " ppm")
                    .Replace("#2", "2"));

                new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["CODevRel"], Localize.GetText(_rm, "Label.ExpectedDev.Text")
                    .Replace("#1", this.CalibrationTestData.CalibrationSettings.AbsMaxCoAttribute.Value.ToString("F0") + " ppm")
                    .Replace("#2", "2"));

                new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["NODevAbs"], Localize.GetText(_rm, "Label.ExpectedDev.Text")
                    .Replace("#1", this.CalibrationTestData.CalibrationSettings.AbsMaxNoAttribute.Value.ToString("F0") + " ppm")
                    .Replace("#2", "2"));

                new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["NODevRel"], Localize.GetText(_rm, "Label.ExpectedDev.Text")
                    .Replace("#1", this.CalibrationTestData.CalibrationSettings.AbsMaxNoAttribute.Value.ToString("F0") + " ppm")
                    .Replace("#2", "2"));

                new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["NO2DevAbs"], Localize.GetText(_rm, "Label.ExpectedDev.Text")
                    .Replace("#1", this.CalibrationTestData.CalibrationSettings.AbsMaxNo2Attribute.Value.ToString("F0") + " ppm")
                    .Replace("#2", "2"));

                new System.Windows.Forms.ToolTip().SetToolTip(_resultTextBoxs["NO2DevRel"], Localize.GetText(_rm, "Label.ExpectedDev.Text")
                    .Replace("#1", this.CalibrationTestData.CalibrationSettings.AbsMaxNo2Attribute.Value.ToString("F0") + " ppm")
                    .Replace("#2", "2"));
            }

            // Marks the page as holding unsaved measurement data.
            IsDirty = true;
        }

        /// <summary>
        /// Stop the current measurement. Remaining measurement data will be lost.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStopClicked(object sender, EventArgs e)
        {
            StopMeasurement();
        }

        private void OnSkipPhaseClicked(object sender, EventArgs e)
        {
            // The Test phase cannot be skipped; the click is ignored.
            if(_nextDataRow.Phase == TestPhase.Test)
            {
                return;
            }

            // Skip returns a shifted start time, which the progress panel also receives, so the
            // chart and the progress stay aligned with the new schedule.
            _dateTimeStart = _nextDataRow.Skip();

            _progressPanel.ManipulateStartTime(_dateTimeStart);

            // If the skip reaches Finished, the run stops at once instead of waiting for the next
            // tick.
            if (_nextDataRow.Phase == TestPhase.Finished)
            {
                OnStopClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Select a new gas in the combobox and take over the gas' concentrations into the calibration settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCalibrationGasSelectedIndexChanged(object sender, EventArgs e)
        {
            // The buttons are re-evaluated first, even for the blank entry, which then leaves the
            // settings unchanged below.
            EnableStartAndManualInputButton();

            if (null == CalibrationGases)
            {
                return;
            }

            // The gas is matched by the displayed text, and a text that matches no gas name leaves
            // the settings unchanged.
            CalibrationGas cg = CalibrationGases.FirstOrDefault(g => g.Name == this._comboCalibrationGas.Text);

            if (null == cg)
            {
                return;
            }

            // The copied concentrations are read by the result evaluation, the Start tooltips and
            // UpdateCalibrationDataFromMeasurement.
            CalibrationTestData.CalibrationSettings.CurrentCalibrationGasName = cg.Name;
            CalibrationTestData.CalibrationSettings.CurrentCalibrationGasCO = cg.CO;
            CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO = cg.NO;
            CalibrationTestData.CalibrationSettings.CurrentCalibrationGasNO2 = cg.NO2;
            CalibrationTestData.CalibrationSettings.CurrentCalibrationGasO2 = cg.O2;
           
            if (null != CalibrationGasChanged)
            {
                CalibrationGasChanged(this, new CalibrationGasChangedEventArgs(cg));
            }
        }

        private void EnableStartAndManualInputButton()
        {
            // Covers calls made while the toolbar is still being built, before both buttons and
            // the combobox exist.
            if(null == _buttonStart 
                || null == _buttonManualInput
                || null == _comboCalibrationGas)
            {
                return;
            }
            // Index 0 is the blank placeholder and -1 means nothing is selected, so both count as
            // invalid.
            bool isComobBoxInvalid = _comboCalibrationGas.SelectedIndex <= 0;

            if(isComobBoxInvalid)
            {
                _comboCalibrationGas.ErrorString = Localize.GetText(_rm, "Error.31024");
            }
            else
            {
                _comboCalibrationGas.ErrorString = "";
            }

            // Start also needs a connected analyzer, while manual input needs only a chosen gas.
            _buttonStart.Enabled = !isComobBoxInvalid && _analyzer.IsConnected;
            _buttonManualInput.Enabled = !isComobBoxInvalid;
        }

        /// <summary>
        /// Save all dialog's data as one measurement to the database
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnSaveClicked(object sender, EventArgs e)
        {
            // All runs are filed under a customer named by this localized text, which is created
            // on the first save.
            string strFolderID = Localize.GetText(_rm, "Customer.PrePostTest.Text");
            // The system is identified by instrument and serial number joined with a space, the
            // same text later written as the remark.
            string strSystemIDShown = CalibrationTestData.MeasureData.Instrument + " " + CalibrationTestData.MeasureData.SerialNumber;

            DalmeRex.Customer p_Customer = new Customer(_database);
            string strCustomerID = p_Customer.GetCustomerID(strFolderID);
            if (strCustomerID.Length == 0)
            {
                FieldList fieldListCustomer = new FieldList();
                fieldListCustomer.AddField("CustomerIDShown", strFolderID);
                p_Customer.Insert(ProgramType.Averager, fieldListCustomer);
                strCustomerID = fieldListCustomer.GetField("CustomerID");
            }

            string strSystemID = "";
            DalmeRex.HeatingSystem heatingSystem = new DalmeRex.HeatingSystem(_database);
            // An existing system under this folder is reused. Otherwise a new one is inserted,
            // with the display text as identifier and system ID, and the ID is read back from the
            // field list after Insert.
            if (!heatingSystem.IsSystemIDFolderIDUsed(strFolderID, strSystemIDShown))
            {
                FieldList fieldList = new FieldList();
                fieldList.AddField("CustomerID", strCustomerID);
                fieldList.AddField("Identifier", strSystemIDShown);
                fieldList.AddField("SystemID", strSystemIDShown);
                fieldList.AddField("SystemIDShown", strSystemIDShown);
                heatingSystem.Insert(fieldList);
                strSystemID = fieldList.GetField("SystemID");
            }
            else
            {
                strSystemID = heatingSystem.GetSystemIDFolderLocation(strFolderID, strSystemIDShown);
            }

            DalmeRex.Measurement p_Measurement = new DalmeRex.Measurement(_database);
            FieldList p_Fieldlist = new FieldList();
            // A new measurement ID is taken for each save. Start and stop times are written with
            // the "G" date-time format.
            string strMeasurementID = p_Measurement.GetNextMeasurementID();
            p_Fieldlist.AddField("MeasurementID", strMeasurementID);
            p_Fieldlist.AddField("SystemID", strSystemID);
            p_Fieldlist.AddField("MeasureTime", CalibrationTestData.MeasureData.StartTime.ToString("G"));
            p_Fieldlist.AddField("EndTime", CalibrationTestData.MeasureData.StopTime.ToString("G"));
            p_Fieldlist.AddField("Type", _iMeasureType.ToString());
            p_Fieldlist.AddField("Remark", CalibrationTestData.MeasureData.Instrument + " " + CalibrationTestData.MeasureData.SerialNumber);

            // The whole CalibrationTestData is stored as XML together with the measurement row.
            switch (p_Measurement.Insert(p_Fieldlist, CalibrationTestData.ToXml()))
            {
                case DatabaseError.NoError:
                    // On success, the new measurement ID is stored under the config key given to
                    // the constructor, but only if one was given.
                    if (!string.IsNullOrEmpty(_strSaveMeasurementID))
                    {
                        Config config = new Config(_database);
                        config.setValue(_strSaveMeasurementID, strMeasurementID);
                    }
                    _buttonSave.Enabled = false;
                    // The info message depends on the measure type, with 31014 for any type not
                    // listed.
                    switch (_iMeasureType)
                    {
                        case 3045:
                            Error.showInfo(TabControl, _rm, 31045);
                            break;
                        case 3046:
                            Error.showInfo(TabControl, _rm, 31046);
                            break;
                        case 3047:
                            Error.showInfo(TabControl, _rm, 31047);
                            break;
                        case 3048:
                            Error.showInfo(TabControl, _rm, 31048);
                            break;
                        default:
                            Error.showInfo(TabControl, _rm, 31014);
                            break;
                    }
                    
                    break;
                // Exists and every other result show error 31010, and Save stays enabled so the
                // user can try again.
                case DatabaseError.Exists:
                default:
                    Error.showError(TabControl, _rm, 31010);
                    break;
            }

            // Cleared even when the insert failed.
            IsDirty = false;
        }

        /// <summary>
        /// Empty the measurement results
        /// </summary>
        private void ResetMeasureDataResults()
        {
            // Sets every result box, whatever its key, to "-" with the default colour.
            foreach (KeyValuePair<String, TTextBox> control in _resultTextBoxs)
            {
                control.Value.Text = "-";
                control.Value.ResetBackColor();
            }
        }

        /// <summary>
        /// Update the toolbar textbox values of the maximum absolute deviations
        /// </summary>
        /// <param name="keyCheckboxSpan"> Key to find the settings in the settings dictionary</param>
        /// <param name="keyTextbox"> Key to find the textbox in the results dictionary</param>
        /// <param name="relDev"> Measurement value that will be used to (de-)deviate the textbox color</param>
        private void UpdateAbsoluteDevTextbox(string keyCheckboxSpan, string keyTextbox, float? relDev)
        {
            // The span drift limit takes precedence. When it is set and non-zero, every gas is
            // checked against it through CheckAbsMaxSpanDriftPpmAttribute, and the per-gas limits
            // below are not used.
            FloatAttribute allowedDevSpan = CalibrationTestData.CalibrationSettings.AbsMaxSpanDriftPpmAttribute;
            FloatAttribute allowedDevCO = CalibrationTestData.CalibrationSettings.AbsMaxCoAttribute;
            FloatAttribute allowedDevNO2 = CalibrationTestData.CalibrationSettings.AbsMaxNo2Attribute;
            FloatAttribute allowedDevNO = CalibrationTestData.CalibrationSettings.AbsMaxNoAttribute;
            FloatAttribute allowedDevO2 = CalibrationTestData.CalibrationSettings.AbsMaxO2Attribute;

            if (false == _resultTextBoxs.ContainsKey(keyTextbox))
            {
                return;
            }

            // A null deviation, meaning no value is available yet, shows "-" with the default
            // colour.
            if (null == relDev)
            {
                _resultTextBoxs[keyTextbox].Text = "-";
                _resultTextBoxs[keyTextbox].ResetBackColor();
                return;
            }

            // Shown with one decimal, for example 1.234 becomes "1.2".
            _resultTextBoxs[keyTextbox].Text = relDev.Value.ToString("F1");

            if (allowedDevSpan.IsUsed
                && allowedDevSpan.Value != 0)
            {
                CheckAbsMaxSpanDriftPpmAttribute(keyCheckboxSpan, keyTextbox, relDev, allowedDevSpan);
            }
            else if (allowedDevCO.IsUsed
                    && allowedDevCO.Value != 0
                    && keyTextbox == "CODevAbs")
            {
                if (relDev.Value > allowedDevCO.Value)
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultNotOk;
                }
                else
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultOk;
                }
            }
            else if (allowedDevO2.IsUsed
                    && allowedDevO2.Value != 0
                    && keyTextbox == "O2DevAbs")
            {
                if (relDev.Value > allowedDevO2.Value)
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultNotOk;
                }
                else
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultOk;
                }
            }
            else if (allowedDevNO2.IsUsed
                    && allowedDevNO2.Value != 0
                    && keyTextbox == "NO2DevAbs")
            {
                if (relDev.Value > allowedDevNO2.Value)
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultNotOk;
                }
                else
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultOk;
                }
            }
            else if (allowedDevNO.IsUsed
                    && allowedDevNO.Value != 0
                    && keyTextbox == "NODevAbs")
            {
                if (relDev.Value > allowedDevNO.Value)
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultNotOk;
                }
                else
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultOk;
                }
            }
            else
            {
                // Without a usable limit for this box, the colour is reset.
                _resultTextBoxs[keyTextbox].ResetBackColor();
            }
        }

        /// <summary>
        /// Check the absolute deviation against the allowed span drift, if the span test of the gas is selected
        /// </summary>
        /// <param name="keyCheckboxSpan"> Key to find the settings in the settings dictionary</param>
        /// <param name="keyTextbox"> Key to find the textbox in the results dictionary</param>
        /// <param name="relDev"> Measurement value that will be used to (de-)deviate the textbox color</param>
        /// <param name="allowedDevSpan"> Allowed deviation (Compliance setting dependent)</param>
        private void CheckAbsMaxSpanDriftPpmAttribute(string keyCheckboxSpan, string keyTextbox, float? relDev, FloatAttribute allowedDevSpan)
        {
            // The box is coloured only while the span checkbox of this gas exists and is checked.
            // With zero or interference selected, the colour is reset under the span drift rule.
            if (_configCheckboxs.ContainsKey(keyCheckboxSpan)
                && _configCheckboxs[keyCheckboxSpan].Checked
                && allowedDevSpan.IsUsed
                && allowedDevSpan.Value != 0)
            {
                if (relDev.Value > allowedDevSpan.Value)
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultNotOk;
                }
                else
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultOk;
                }
            }
            else
            {
                _resultTextBoxs[keyTextbox].ResetBackColor();
            }
        }

        /// <summary>
        /// Update the relative textbox values of the maximum zero, span and interference deviation
        /// </summary>
        /// <param name="keyTextbox"> Key to find the textbox in the results dictionary</param>
        /// <param name="relDev"> Measurement value that will be used to (de-)deviate the textbox color</param>
        /// <param name="allowedDevZero"> Allowed deviation (Compliance setting dependent)</param>
        /// <param name="allowedDevSpan"> Allowed deviation (Compliance setting dependent)</param>
        /// <param name="allowedDevInterference"> Allowed deviation (Compliance setting dependent)</param>
        private void UpdateRelDevTextbox(string keyTextbox, float? relDev, FloatAttribute allowedDevZero, FloatAttribute allowedDevSpan, FloatAttribute allowedDevInterference)
        {
            if (false == _resultTextBoxs.ContainsKey(keyTextbox))
            {
                return;
            }

            if (null == relDev)
            {
                _resultTextBoxs[keyTextbox].Text = "-";
                _resultTextBoxs[keyTextbox].ResetBackColor();
                return;
            }

            _resultTextBoxs[keyTextbox].Text = relDev.Value.ToString("F1");

            // The order of precedence is zero, then span, then interference. The per-row
            // unchecking normally leaves only one of them checked, and each checkbox is found
            // through the attribute's Key.
            if (_configCheckboxs.ContainsKey(allowedDevZero.Key)
                && _configCheckboxs[allowedDevZero.Key].Checked)
            {
                UpdateRelDevTextboxByZeroCheck(keyTextbox, relDev, allowedDevZero);
            }
            else if (_configCheckboxs.ContainsKey(allowedDevSpan.Key)
                    && _configCheckboxs[allowedDevSpan.Key].Checked)
            {
                UpdateRelDevTextboxBySpanCheck(keyTextbox, relDev, allowedDevSpan);
            }
            else if (_configCheckboxs.ContainsKey(allowedDevInterference.Key)
                    && _configCheckboxs[allowedDevInterference.Key].Checked)
            {
                UpdateRelDevTextboxByInterferenceCheck(keyTextbox, relDev, allowedDevInterference);
            }
            else
            {
                _resultTextBoxs[keyTextbox].ResetBackColor();
            }
        }

        /// <summary>
        /// For interference textboxes: Check the measurement results and (de-)deviate the result textbox accordingly
        /// </summary>
        /// <param name="keyTextbox"> Key to find the textbox in the results dictionary</param>
        /// <param name="relDev"> Measurement value that will be used to (de-)deviate the textbox color</param>
        /// <param name="allowedDevInterference"> Allowed deviation (Compliance setting dependent)</param>
        private void UpdateRelDevTextboxByInterferenceCheck(string keyTextbox, float? relDev, FloatAttribute allowedDevInterference)
        {
            // An unused or zero limit leaves the box uncoloured.
            if (allowedDevInterference.IsUsed
                    && allowedDevInterference.Value != 0)
            {
                if (relDev.Value > allowedDevInterference.Value)
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultNotOk;
                }
                else
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultOk;
                }
            }
            else
            {
                _resultTextBoxs[keyTextbox].ResetBackColor();
            }
        }

        /// <summary>
        /// Check the measurement results and (de-)deviate the result textbox accordingly
        /// </summary>
        /// <param name="keyTextbox"> Key to find the textbox in the results dictionary</param>
        /// <param name="relDev"> Measurement value that will be used to (de-)deviate the textbox color</param>
        /// <param name="allowedDevSpan"> Allowed deviation (Compliance setting dependent)</param>
        private void UpdateRelDevTextboxBySpanCheck(string keyTextbox, float? relDev, FloatAttribute allowedDevSpan)
        {
            // The general relative span drift limit serves as a fallback when the gas-specific
            // span limit is unset. O2, identified by the "SpanO2" key, gets no fallback.
            FloatAttribute generalAttribute = CalibrationTestData.CalibrationSettings.RelMaxSpanDriftAttribute;

            if (allowedDevSpan.IsUsed
                                && allowedDevSpan.Value != 0)
            {
                if (relDev.Value > allowedDevSpan.Value)
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultNotOk;
                }
                else
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultOk;
                }
            }
            else if (!allowedDevSpan.Key.Equals("SpanO2")
                && generalAttribute.IsUsed
                && generalAttribute.Value != 0)
            {
                if (relDev.Value > generalAttribute.Value)
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultNotOk;
                }
                else
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultOk;
                }
            }
            else
            {
                _resultTextBoxs[keyTextbox].ResetBackColor();
            }
        }

        /// <summary>
        /// Check the measurement results and (de-)deviate the result textbox accordingly
        /// </summary>
        /// <param name="keyTextbox"> Key to find the textbox in the results dictionary</param>
        /// <param name="absDev"> Measurement value that will be used to (de-)deviate the textbox color</param>
        /// <param name="allowedDevZero"> Allowed deviation (Compliance setting dependent)</param>
        private void UpdateRelDevTextboxByZeroCheck(string keyTextbox, float? absDev, FloatAttribute allowedDevZero)
        {
            // The value here is the relative deviation passed on by UpdateRelDevTextbox. An unused
            // or zero limit resets the colour.
            if(allowedDevZero.IsUsed
                                && allowedDevZero.Value != 0)
            { 
                if (absDev.Value > allowedDevZero.Value)
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultNotOk;
                }
                else
                {
                    _resultTextBoxs[keyTextbox].BackColor = ComplianceColor.ResultOk;
                }
            }
            else
            {
                _resultTextBoxs[keyTextbox].ResetBackColor();
            }
        }

        /// <summary>
        /// Sets the pre-post test textbox results
        /// </summary>
        /// <param name="strFieldAbs">Key of the absolute deviation textbox</param>
        /// <param name="strFieldRel">Key of the relative deviation textbox</param>
        /// <param name="fValueAbs">Absolute deviation</param>
        /// <param name="fValueRel">Relative deviation</param>
        /// <param name="fAllowedAbs">Allowed absolute deviation</param>
        /// <param name="fAllowedRel">Allowed relative deviation</param>
        private void SetFieldPrePostTest(string strFieldAbs, string strFieldRel, float fValueAbs, float fValueRel, float fAllowedAbs, float fAllowedRel)
        {
            // Both texts are written with one decimal before they are coloured.
            _resultTextBoxs[strFieldRel].Text = fValueRel.ToString("F1");
            _resultTextBoxs[strFieldAbs].Text = fValueAbs.ToString("F1");

            // The boxes turn red only when both limits are exceeded. For example, an absolute 1.5
            // above 1 with a relative 3 within 5 leaves both green.
            if (fValueAbs > fAllowedAbs
                && fValueRel > fAllowedRel)
            {
                _resultTextBoxs[strFieldRel].BackColor = ComplianceColor.ResultNotOk;
                _resultTextBoxs[strFieldAbs].BackColor = ComplianceColor.ResultNotOk;
            }
            else
            {
                _resultTextBoxs[strFieldRel].BackColor = ComplianceColor.ResultOk;
                _resultTextBoxs[strFieldAbs].BackColor = ComplianceColor.ResultOk;
            }
        }

        private void UpdateSpanPrePostTest(string strGas, string strValue, float fCalGasConcentration, float? fDiffTestPhase, float? fMeanTestPhase, float fAllowedAbs, float fAllowedRelMeanAverage, float fAllowedRelMaxDeviation)
        {
            // Runs only while the span checkbox of this gas is checked. The indexer expects the
            // Span column to exist.
            if (_configCheckboxs["Span" + strGas].Checked)
            {
                float fValue = float.MinValue;
                // strValue is the mean text from MeasureData, and the "-" placeholder is left out
                // of the evaluation.
                float.TryParse(strValue, out fValue);
                if (fValue != float.MinValue && strValue != "-")
                {
                    // The mean passes if it is within the absolute or the relative tolerance. For
                    // example, a gas of 100 ppm measured at 97 gives a difference of 3, which is
                    // above 1, but 100 * 3 / 100 = 3 is within 5, so it shows green.
                    float fDiff = Math.Abs(fCalGasConcentration - fValue);
                    if (fDiff <= fAllowedAbs || (100 * (fDiff / fCalGasConcentration)) <= fAllowedRelMeanAverage)
                    {
                        _resultTextBoxs[strGas + "Mean"].BackColor = ComplianceColor.ResultOk;
                    }
                    else
                    {
                        _resultTextBoxs[strGas + "Mean"].BackColor = ComplianceColor.ResultNotOk;
                    }

                    // The deviation boxes are filled only when a test-phase deviation exists, with
                    // the percentage taken against the test-phase mean. For example, 2 against a
                    // mean of 40 gives 5 percent.
                    if (fDiffTestPhase.HasValue)
                    {
                        float fPercentDiffTestPhase = 100 * fDiffTestPhase.Value / fMeanTestPhase.Value;
                        SetFieldPrePostTest(strGas + "DevAbs", strGas + "DevRel", fDiffTestPhase.Value, fPercentDiffTestPhase, fAllowedAbs, fAllowedRelMaxDeviation);
                    }
                }
                else
                {
                    // Without a usable mean, the deviation texts become "-" but their colours are
                    // left unchanged.
                    _resultTextBoxs[strGas + "DevAbs"].Text = "-";
                    _resultTextBoxs[strGas + "DevRel"].Text = "-";
                }
            }
        }

        private void UpdateZeroPrePostTest(string strGas, string strValue, float fCalGasConcentration, float? fDiffTestPhase, float? fMeanTestPhase, float fAllowedAbs, float fAllowedRelative)
        {
            // Runs only while the zero checkbox of this gas is checked, and it expects the Zero
            // column to exist.
            if (_configCheckboxs["Zero" + strGas].Checked)
            {
                float fValue = float.MinValue;
                float.TryParse(strValue, out fValue);
                if (fValue != float.MinValue && strValue != "-")
                {
                    // The mean must lie within ±fAllowedAbs around zero; the gas concentration is
                    // not used here. With a limit of 1, for example, -0.8 is green and 1.2 is red.
                    if (fValue < -fAllowedAbs || fValue > fAllowedAbs)
                    {
                        _resultTextBoxs[strGas + "Mean"].BackColor = ComplianceColor.ResultNotOk;
                    }
                    else
                    {
                        _resultTextBoxs[strGas + "Mean"].BackColor = ComplianceColor.ResultOk;
                    }
                    if (fDiffTestPhase.HasValue)
                    {
                        float fPercentDiffTestPhase = 100 * fDiffTestPhase.Value / fMeanTestPhase.Value;
                        // The relative limit here is the per-gas Max*Zero setting passed in, not
                        // the span constant.
                        SetFieldPrePostTest(strGas + "DevAbs", strGas + "DevRel", fDiffTestPhase.Value, fPercentDiffTestPhase, fAllowedAbs, fAllowedRelative);
                    }
                }
                else
                {
                    _resultTextBoxs[strGas + "DevAbs"].Text = "-";
                    _resultTextBoxs[strGas + "DevRel"].Text = "-";
                }
            }
        }
        
        #endregion
    }
}
