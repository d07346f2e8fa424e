using System;
using System.Drawing;
using System.Windows.Forms;
using Obbera.UI.Controls;
using Obbera.UI.Graph;
using Base = SydaTia;

namespace Obbera.Modul.Compliance.TabPages
{
    /// <summary>
    /// Displays the Progress-Control, with the start-value on the left and
    /// the end-value on the right. Current progress can be shown graphically by the
    /// progress-bar in the middle, and by 2 labels, the first one shows the actual
    /// time of the/cycles, the second one the current test-phase, e.g. ramp up, test, rinse
    /// </summary>
    class ProgressPanel : Panel
    {
        /// <summary>
        /// This value gets set when the method start is called.
        /// It stores the time in real-time as a starting-point for the
        /// calculation of the progress-bar, in addition, this is also
        /// the start-time, when calculating the different phase the instrument is running in.
        /// </summary>
        private DateTime _dateTimeStart;

        /// <summary>
        /// This resourcemanager is used to get the resource identifier to prevent 
        /// just the english resource
        /// </summary>
        private System.Resources.ResourceManager _rm; 

        /// <summary>
        /// This prop is used for calculations, hold information about the settings which were set for
        /// this measurement
        /// </summary>
        private MeasurementSettings _measurementSettings;

        /// <summary>
        /// Label with a timer to indicate the progress
        /// </summary>
        private TLabel _labelTime;

        /// <summary>
        /// Label which indicates the current phase of test-execution
        /// </summary>
        private TLabel _labelPhase;

        /// <summary>
        /// Label to show at which current cycle the instrument is running
        /// </summary>
        private TLabel _labelCycleIndex;

        private TLabel _labelTimeForSingleCycleSettings;

        /// <summary>
        /// Progress bar to display the actual progress of the compliance test
        /// </summary>
        private TProgressControl _progressControl;
        #region public functions
        /// <summary>
        /// Initializes a new ProgressPanel
        /// </summary>
        /// <param name="measurementSettings">Measurement settings which were set by the user</param>
        /// <param name="rm">This resource-manager is needed for localized strings</param>
        public ProgressPanel(MeasurementSettings measurementSettings, System.Resources.ResourceManager rm)
        {
            // Elapsed time counts from construction until Start or ManipulateStartTime sets a new
            // reference point.
            _dateTimeStart = DateTime.Now;
            _rm = rm;
            _measurementSettings = measurementSettings;
            // The labels must exist before their visibility is set, so this order is required.
            this.CreateProgressControl();
            this.UpdateVisibilityOfLabels();
        }
        /// <summary>
        /// Updates the visibility of the labels based if they should be displayed or not
        /// </summary>
        private void UpdateVisibilityOfLabels()
        {
            // With more than one cycle, the upper row shows total elapsed time and the cycle
            // index. With one cycle (or zero), the lower time label shows elapsed time next to the
            // phase label.
            if (_measurementSettings.NumberOfCycles > 1)
            {
                _labelTime.Show();
                _labelCycleIndex.Show();
                _labelPhase.Show();
                _labelTimeForSingleCycleSettings.Hide();
            }
            else
            {
                _labelTime.Hide();
                _labelCycleIndex.Hide();
                _labelPhase.Show();
                _labelTimeForSingleCycleSettings.Show();
            }
        }
        /// <summary>
        /// Method to manipulate the start-time, e.g. move up or down for a specific period of seconds
        /// </summary>
        /// <param name="newStartTime">New start that needs to be set</param>
        public void ManipulateStartTime(DateTime newStartTime)
        {
            // Both the elapsed time and the cycle index are measured from this value. An earlier
            // start time makes the run look further along.
            _dateTimeStart = newStartTime;
        }
        /// <summary>
        /// Resets the progress-bar to the initial state
        /// </summary>
        public void Start()
        {
            // Right after the reset, elapsed time is zero, so the cycle index shows cycle 1.
            _dateTimeStart = DateTime.Now;
            WriteProgressCycleIndex();
            // With no ramp-up, the run starts directly in the test phase.
            if (_measurementSettings.RampUpDuration != 0)
            {
                _labelPhase.ForeColor = ComplianceColor.RampUpPhase;
                _labelPhase.Text = Base.Localize.GetText(_rm, "Label.RampUp.Text");
            }
            else
            {
                _labelPhase.ForeColor = ComplianceColor.TestPhase;
                _labelPhase.Text = Base.Localize.GetText(_rm, "Label.Test.Text");
            }
            _labelCycleIndex.ForeColor = Color.Black;
        }
        /// <summary>
        /// Sets the current value to the full value to display the progress-bar
        /// running full
        /// </summary>
        public void Stop()
        {
            _labelPhase.Text = Base.Localize.GetText(_rm, "Label.Finished.Text");
            _labelPhase.ForeColor = Color.Black;
        }
        /// <summary>
        /// Updates the progress-control, based on the current cycle to update the labels
        /// and the progress control
        /// </summary>
        public void UpdateSettings()
        {
            // Ticks are rebuilt on every update so changed phase durations appear on the bar.
            AddTicks();
            UpdateVisibilityOfLabels();
            this.WriteProgressCycleIndex();
        }
        /// <summary>
        /// Updates the progress control, so that it display the time of the current cycle
        /// and the string of the cycle like the time
        /// </summary>
        public void UpdateProgress(TestPhase nextPhase)
        {
            // Labels and ticks are refreshed first, then the bar position is computed from the
            // same start time.
            UpdateSettings();
            #region Calculations
            //calculating the timespan between now and the set date of the starting-time for the whole programm
            TimeSpan tDiff = DateTime.Now - _dateTimeStart;

            //getting the completed cycles
            int completedCycles = this.GetCompletedCycles(tDiff);

            //subtracting the duration of all completed cycles since the last one.
            float timeInCurrentCycle = (float)(tDiff.TotalMinutes - completedCycles * _measurementSettings.OneCycleDuration);

            //updating the phase-display
            switch (nextPhase)
            {
                case TestPhase.RampUp:
                    _labelPhase.Text = Base.Localize.GetText(_rm, "Label.RampUp.Text");
                    _labelPhase.ForeColor = ComplianceColor.RampUpPhase;
                    break;
                case TestPhase.Test:
                    _labelPhase.Text = Base.Localize.GetText(_rm, "Label.Test.Text");
                    _labelPhase.ForeColor = ComplianceColor.TestPhase;
                    break;
                case TestPhase.Rinse:
                    _labelPhase.Text = Base.Localize.GetText(_rm, "Label.Rinse.Text");
                    _labelPhase.ForeColor = ComplianceColor.RinsePhase;
                    break;
                // Waiting leaves the phase label as it was.
                case TestPhase.Waiting:
                    break;
            }

            // Once the total duration is reached, the bar stays full and both time labels freeze
            // at the configured whole minutes. For example, DurationAllCycles 30 shows "30:00".
            if (tDiff.TotalMinutes >= _measurementSettings.DurationAllCycles)
            {
                _progressControl.Value = 1;
                string s = ":00";
                _labelTime.Text = _measurementSettings.DurationAllCycles.ToString() + s;
                _labelTimeForSingleCycleSettings.Text = _measurementSettings.OneCycleDuration.ToString() + s;
            }
            else
            {
                //setting the values for position and shape of the progress-bar
                //i.e. the actual progress has to be calculated between 0 - 1            
                int stunden = tDiff.Hours;

                //calculating the time in total in minutes. This helps for displaying the time in the display-label like: "2:54"
                int minuten = tDiff.Minutes + (stunden * 60);

                // This is the fraction of the current cycle, from 0 up to but not including 1. For
                // example, with a 10-minute cycle and 23.5 minutes elapsed: 2 cycles are complete,
                // 3.5 minutes are in the current cycle, so the value is 0.35.
                _progressControl.Value = timeInCurrentCycle / _measurementSettings.OneCycleDuration;

                // Hours are folded into minutes, so 1 h 5 min 7 s shows "65:07". tDiff.Days is not
                // counted, so this covers runs shorter than a day.
                _labelTime.Text = minuten.ToString() + ":" + tDiff.Seconds.ToString().PadLeft(2, '0');
                _labelTimeForSingleCycleSettings.Text = _labelTime.Text;
            }
            #endregion
        }
        #endregion
        #region private functions
        /// <summary>
        /// Gets the current minutes since the start of the measurement
        /// </summary>
        /// <param name="tDiff">The difference of time when it was started and the current time</param>
        /// <returns>The amount of completed cycles</returns>
        private int GetCompletedCycles(TimeSpan tDiff)
        {
            // Minutes are truncated before the integer division, so 23.9 minutes with a 10-minute
            // cycle gives 2. OneCycleDuration must be non-zero, because integer division by zero
            // throws.
            int tDiffInMinutes = (int)tDiff.TotalMinutes;
            int completedCycles = tDiffInMinutes / _measurementSettings.OneCycleDuration;
            return completedCycles;
        }
        /// <summary>
        /// Creates the progress-bar as well as the two labels
        /// </summary>
        private void CreateProgressControl()
        {
            // The grid stays in suspended layout until ResumeLayout at the end, after every child
            // is placed.
            TableLayoutPanel grid = CreateProgressBarGrid();


            // Timelabel
            _labelTime = new TLabel();
            _labelTime.Text = "0:00";
            _labelTime.Font = new System.Drawing.Font("Arial", 20, FontStyle.Bold);
            _labelTime.ForeColor = Color.Black;
            // The label stays hidden until UpdateVisibilityOfLabels decides which row is shown.
            _labelTime.Hide();

            grid.Controls.Add(_labelTime, 1, 1);
            grid.SetColumnSpan(_labelTime, 2);

            // Cycle label
            _labelCycleIndex = new TLabel();
            _labelCycleIndex.Text = "Cycle 1";
            _labelCycleIndex.Font = new System.Drawing.Font("Arial", 20, FontStyle.Bold);
            _labelCycleIndex.ForeColor = Color.Black;
            _labelCycleIndex.Hide();

            grid.Controls.Add(_labelCycleIndex, 3, 1);
            grid.SetColumnSpan(_labelCycleIndex, 2);

            // nur bei mehr als einem Zyklus (oben) _labelTime und _labelCycleIndex anzeigen
            // ansonsten (unten) _labelTimeForSingleCycleSettings und _labelPhase anzeigen
            _labelTimeForSingleCycleSettings = new TLabel();
            _labelTimeForSingleCycleSettings.Text = "0:00";
            _labelTimeForSingleCycleSettings.Font = new System.Drawing.Font("Arial", 20, FontStyle.Bold);
            _labelTimeForSingleCycleSettings.ForeColor = Color.Black;

            grid.Controls.Add(_labelTimeForSingleCycleSettings, 1, 2);
            grid.SetColumnSpan(_labelTimeForSingleCycleSettings, 2);

            // phase label
            _labelPhase = new TLabel();
            _labelPhase.Text = Base.Localize.GetText(_rm, "Label.Waiting.Text");
            _labelPhase.Font = new System.Drawing.Font("Arial", 20, FontStyle.Bold);
            _labelPhase.ForeColor = Color.Black;

            grid.Controls.Add(_labelPhase, 3, 2);
            grid.SetColumnSpan(_labelPhase, 2);

            _progressControl = new TProgressControl();

            // The bar sits in the stretching column 5 and spans both label rows.
            grid.Controls.Add(_progressControl, 5, 1);
            grid.SetRowSpan(_progressControl, 2);
            _progressControl.Dock = DockStyle.Fill;

            // Ticks need _progressControl, so this call must follow its creation.
            AddTicks();

            grid.ResumeLayout();
        }
        /// <summary>
        /// Adds Ticks which are drawn onto the progress control. They indicate at which time the different
        /// process phases start.
        /// When it's done and the progress control gest displayed, those ticks indicate which zones
        /// are good or bad, and if a measurement wasn't performed as it should be it will give an indication about it.
        /// </summary>
        private void AddTicks()
        {
            _progressControl.ClearTicks();

            // Tick positions are fractions of one cycle. For example, ramp-up 2, test 5 and cycle
            // 10 give ticks at 0, 0.2 "2:00", 0.7 "7:00" and 1 "10:00".
            _progressControl.AddTick(0, "0:00");

            // Converting to float keeps the divisions below from truncating to 0.
            float rampUpDuration = _measurementSettings.RampUpDuration;
            float testDuration = rampUpDuration + _measurementSettings.TestDuration;
            float overAllDuration = _measurementSettings.OneCycleDuration;

            _progressControl.AddTick(rampUpDuration / overAllDuration, rampUpDuration.ToString("F0") + ":00");
            _progressControl.AddTick(testDuration / overAllDuration, testDuration.ToString("F0") + ":00");
            _progressControl.AddTick(1, overAllDuration.ToString("F0") + ":00");
        }
        /// <summary>
        /// Creates a grid for the progress bar
        /// </summary>
        /// <returns>A new initialized and tableLayoutPanel, based on possible number of cycles</returns>
        private TableLayoutPanel CreateProgressBarGrid()
        {
            TableLayoutPanel grid = new TableLayoutPanel();
            grid.SuspendLayout();
            // Row 0 is a 2-pixel spacer. Rows 1 and 2 hold the upper and lower label rows.
            grid.Dock = DockStyle.Fill; grid.ColumnCount = 6; grid.RowCount = 4;
            grid.Location = new Point(0, 0);
            grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 2f));
            grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 40f));
            grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 40f));
            grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100f));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15f));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 225f));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 15f));
            // Only this percent column absorbs extra width, so the progress bar stretches with the
            // panel.
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 80f));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
            this.Controls.Add(grid);
            return grid;
        }
        /// <summary>
        /// This method is used to update the cycle-index-label.
        /// </summary>
        private void WriteProgressCycleIndex()
        {
            // cycle index is between 1 and max number of cycles
            int completedCycles = 1 + this.GetCompletedCycles(DateTime.Now - _dateTimeStart);
            // The index is capped so the label never exceeds the cycle count after the last cycle
            // ends. For example, 3 cycles of 10 minutes with 35 minutes elapsed gives 4, which is
            // capped to 3.
            if (completedCycles > _measurementSettings.NumberOfCycles)
            {
                completedCycles = _measurementSettings.NumberOfCycles;
            }
            _labelCycleIndex.Text = Base.Localize.GetText(_rm, "Label.ProgressCycle.Text") + " " + completedCycles.ToString() + " " + Base.Localize.GetText(_rm, "Label.ProgressCycleOf.Text") + " " + _measurementSettings.NumberOfCycles.ToString();
        }
        #endregion
    }
}
