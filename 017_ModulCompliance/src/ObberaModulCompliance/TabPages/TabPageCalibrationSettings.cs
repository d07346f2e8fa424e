/*
 * Builds a settings tab that lays out measurement phase rates and durations, an optional cycle
 * count and the calibration deviation limits in a TableLayoutPanel, then keeps the form and two
 * settings objects in step. Activate must run first. It creates the grid and controls, registers
 * every value control in one of two dictionaries keyed by its label resource id, fills the
 * controls from the settings, and only then sets the _isRead flag. After that, any text or value
 * change writes the whole form back through WriteToSettings, which parses and range-checks the
 * text boxes and marks bad entries with an error string. Deactivate does a final write and
 * detaches the tab-level handlers, and Reset Defaults reloads both settings objects and refreshes
 * the form with writing held off.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Collections.Generic;

using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Compliance.TabPages
{
    /// <summary>
    /// A tab of the Infragistics tab control that holds no data of its own; it edits the
    /// MeasurementSettings and CalibrationSettings objects passed to its constructor in place.
    /// </summary>
    class TabPageCalibrationSettings : Infragistics.Win.UltraWinTabControl.UltraTab
    {
        /// <summary>
        /// Height in pixels of every content row the grid adds, and also the top margin that
        /// separates the Reset Defaults button from the row above it.
        /// </summary>
        private const int cellHeight = 32;
        private ResourceManager _rm;
        private TableLayoutPanel _tabPageGrid;
        private TButtonX _resetDefaultsButton;
        /// <summary>
        /// Text boxes keyed by the label resource id of their row. A box exists only if its row was
        /// created, so ReadFromTextBox and GetTextBoxVal check ContainsKey before using it.
        /// </summary>
        Dictionary<string, TTextBox> _textBoxs;
        /// <summary>
        /// Numeric up-downs keyed by resource id plus "Rate" or "Duration" for the phase rows, and
        /// by the plain id for the cycle count, which exists only when calibration is not
        /// single-cycle.
        /// </summary>
        Dictionary<string, TNumericUpDown> _numericUpDowns;
        private MeasurementSettings _measurementSettings;
        private CalibrationSettings _calibrationSettings;
        /// <summary>
        /// Gate for OnValueChanged: it stays false until ReadFromSettings has filled the form, so
        /// the fills done in code do not write half-filled values back into the settings.
        /// </summary>
        private bool _isRead;
        private bool _hasRelativeDeviationReadOnly;
        /// <summary>
        /// Activate reads this once to decide whether to add the four fixed read-only rows, so set
        /// it before Activate; a later change does not alter the built form.
        /// </summary>
        public bool HasRelativeDeviationReadOnly
        {
            get { return _hasRelativeDeviationReadOnly; }
            set { _hasRelativeDeviationReadOnly = value; }
        }

        /// <summary>
        /// Only stores the references and creates empty control maps. No controls exist until
        /// Activate runs, so ReadFromSettings and Deactivate must not be called before it.
        /// </summary>
        public TabPageCalibrationSettings(Database database, MeasurementSettings measurementSettings, CalibrationSettings calibrationSettings, ResourceManager rm) 
        {
            _rm = rm;
            _measurementSettings = measurementSettings;
            _calibrationSettings = calibrationSettings;
            _textBoxs = new Dictionary<string,TTextBox>();
            _numericUpDowns = new Dictionary<string, TNumericUpDown>();
            _isRead = false;
        }

        /// <summary>
        /// Builds the whole form from top to bottom, counting rows from 1 because row 0 is the
        /// 10-pixel top margin. Every creator registers its control with Dictionary.Add, which
        /// throws on a duplicate key, so a second call on the same instance throws.
        /// </summary>
        public void Activate() 
        {
            int row = 1;
            Text = Localize.GetText(_rm, "Tab.Settings.Text");
            CreateFrameGrid();
            
            // Measurement - column 1 name, 3 rate, 5 duration
            CreateLabel("Label.Phase.Text", 1, row);
            CreateLabel("Label.MeasRate.Text", 3, row);
            CreateLabel("Label.MaxDuration.Text", 5, row++);
            // Row trace: the header uses row 1, and ramp up, test and rinse take rows 2 to 4,
            // which leaves row at 5 for the cycle count.
            CreateMeasRateMaxDurationPair(_measurementSettings.RampUpRateAttribute, _measurementSettings.RampUpDurationAttribute, "Label.RampUp.Text", row++);
            CreateMeasRateMaxDurationPair(_measurementSettings.TestRateAttribute, _measurementSettings.TestDurationAttribute, "Label.Test.Text", row++);
            CreateMeasRateMaxDurationPair(_measurementSettings.RinseRateAttribute, _measurementSettings.RinseDurationAttribute, "Label.Rinse.Text", row++);
            // When the cycle count is skipped, row 5 is still consumed by the increments below, so
            // the rows after it keep their positions.
            if (!_calibrationSettings.IsSingleCycle)
            {
                CreateLabel("Label.NumCycles.Text", 1, row);
                CreateNumericUpDown(_measurementSettings.NumberOfCyclesAttribute, "Label.NumCycles.Text", 3, row);
            }
            // Starting from 5, these two increments put the first limit row at 7.
            // CreateKeyValueUnitRow's fill loop gives the empty row 6 a cellHeight style as well.
            row++;  // spacer
            row++;  // spacer

            // Absolute Max Deviation
            if (HasRelativeDeviationReadOnly)
            {
                // Takes the current row and returns the next free one; for example, 7 goes in and
                // 11 comes out.
                row = AddReadOnlyRelativeDeviationFields(row);
                row++;  // spacer
            }
            // A limit row is created only when its attribute reports IsUsed, and row advances only
            // then, so the used rows pack together without gaps.
            if (_calibrationSettings.AbsMaxO2Attribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxO2Abs.Text", "Vol. %", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.AbsMaxCoAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxCoAbs.Text", "ppm", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.AbsMaxNoAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxNoAbs.Text", "ppm", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.AbsMaxNo2Attribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxNo2Abs.Text", "ppm", TTextBox.Mask.FLOAT, row++);
            // The group spacer is added only if at least one row of the group was created, so a
            // group that is wholly unused leaves no blank row.
            if (_calibrationSettings.AbsMaxO2Attribute.IsUsed || _calibrationSettings.AbsMaxCoAttribute.IsUsed || _calibrationSettings.AbsMaxNoAttribute.IsUsed || _calibrationSettings.AbsMaxNo2Attribute.IsUsed)
                row++;  // spacer

            // Relative Max Deviation
            if (_calibrationSettings.RelMaxO2ZeroAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxO2Zero.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxCoZeroAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxCoZero.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxNoZeroAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxNoZero.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxNo2ZeroAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxNo2Zero.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxO2ZeroAttribute.IsUsed || _calibrationSettings.RelMaxCoZeroAttribute.IsUsed || _calibrationSettings.RelMaxNoZeroAttribute.IsUsed || _calibrationSettings.RelMaxNo2ZeroAttribute.IsUsed)
                row++;  // spacer

            // Relative Max Span Deviation
            if (_calibrationSettings.RelMaxO2SpanAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxO2Span.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxCoSpanAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxCoSpan.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxNoSpanAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxNoSpan.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxNo2SpanAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxNo2Span.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxO2SpanAttribute.IsUsed || _calibrationSettings.RelMaxCoSpanAttribute.IsUsed || _calibrationSettings.RelMaxNoSpanAttribute.IsUsed || _calibrationSettings.RelMaxNo2SpanAttribute.IsUsed)
                row++;  // spacer
            
            // Relative Max Interference Deviation
            if (_calibrationSettings.RelMaxO2InterferenceAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxO2Interference.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxCoInterferenceAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxCoInterference.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxNoInterferenceAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxNoInterference.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxNo2InterferenceAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxNo2Interference.Text", "%", TTextBox.Mask.FLOAT, row++);
            if (_calibrationSettings.RelMaxO2InterferenceAttribute.IsUsed || _calibrationSettings.RelMaxCoInterferenceAttribute.IsUsed || _calibrationSettings.RelMaxNoInterferenceAttribute.IsUsed || _calibrationSettings.RelMaxNo2InterferenceAttribute.IsUsed)
                row++;  // spacer

            // Relative Max Span Drift Deviation
            if (_calibrationSettings.RelMaxSpanDriftAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxSpanDrift.Text", "%", TTextBox.Mask.FLOAT, row++);
            // The two span drift rows form one group, and WriteToSettings checks them without a
            // range.
            if (_calibrationSettings.AbsMaxSpanDriftPpmAttribute.IsUsed)
                CreateKeyValueUnitRow("Label.MaxSpanDriftPpm.Text", "ppm", TTextBox.Mask.FLOAT, row++);
            row++;  // spacer

            // Reset Defaults Button
            CreateResetDefaultsButton();

            // Fills the controls while _isRead is still false and then sets it, so the change
            // events raised by this fill are ignored and only later edits write back.
            ReadFromSettings();
            // Pairs with SuspendLayout in CreateFrameGrid; passing false skips an immediate forced
            // layout pass.
            _tabPageGrid.ResumeLayout(false);
            // Deactivate removes these handlers with new delegates for the same methods, which
            // match by target and method, so both places must name the same handlers.
            TabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(OnSelectedTabChanged);
            TabPage.Resize += new EventHandler(OnResizePage);
            _tabPageGrid.AutoScroll = true;
            OnResizePage(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds four rows whose text is Calculator.MAX_REL_DEVIATION formatted with F0, which means
        /// no decimal places, and makes them read-only. ReadFromSettings and WriteToSettings never
        /// use these keys, so the boxes keep that value.
        /// </summary>
        private int AddReadOnlyRelativeDeviationFields(int row)
        {
            CreateKeyValueUnitRow("Label.MaxO2Rel.Text", "%", TTextBox.Mask.FLOAT, row++);
            CreateKeyValueUnitRow("Label.MaxCORel.Text", "%", TTextBox.Mask.FLOAT, row++);
            CreateKeyValueUnitRow("Label.MaxNORel.Text", "%", TTextBox.Mask.FLOAT, row++);
            CreateKeyValueUnitRow("Label.MaxNO2Rel.Text", "%", TTextBox.Mask.FLOAT, row++);

            _textBoxs["Label.MaxO2Rel.Text"].Text = Calculator.MAX_REL_DEVIATION.ToString("F0");
            _textBoxs["Label.MaxCORel.Text"].Text = Calculator.MAX_REL_DEVIATION.ToString("F0");
            _textBoxs["Label.MaxNORel.Text"].Text = Calculator.MAX_REL_DEVIATION.ToString("F0");
            _textBoxs["Label.MaxNO2Rel.Text"].Text = Calculator.MAX_REL_DEVIATION.ToString("F0");

            _textBoxs["Label.MaxO2Rel.Text"].ReadOnly = true;
            _textBoxs["Label.MaxCORel.Text"].ReadOnly = true;
            _textBoxs["Label.MaxNORel.Text"].ReadOnly = true;
            _textBoxs["Label.MaxNO2Rel.Text"].ReadOnly = true;

            return row;
        }

        /// <summary>
        /// Copies every setting into its control. Text boxes get the float in the current culture's
        /// format and are skipped when their row was not created. The six phase up-downs are
        /// indexed directly and so must exist, which Activate ensures. _isRead ends up true.
        /// </summary>
        private void ReadFromSettings() 
        {
            ReadFromTextBox("Label.MaxO2Abs.Text", _calibrationSettings.AbsMaxO2Attribute.Value);
            ReadFromTextBox("Label.MaxCoAbs.Text", _calibrationSettings.AbsMaxCoAttribute.Value);
            ReadFromTextBox("Label.MaxNoAbs.Text", _calibrationSettings.AbsMaxNoAttribute.Value);
            ReadFromTextBox("Label.MaxNo2Abs.Text", _calibrationSettings.AbsMaxNo2Attribute.Value);

            ReadFromTextBox("Label.MaxO2Zero.Text", _calibrationSettings.RelMaxO2ZeroAttribute.Value);
            ReadFromTextBox("Label.MaxCoZero.Text", _calibrationSettings.RelMaxCoZeroAttribute.Value);
            ReadFromTextBox("Label.MaxNoZero.Text", _calibrationSettings.RelMaxNoZeroAttribute.Value);
            ReadFromTextBox("Label.MaxNo2Zero.Text", _calibrationSettings.RelMaxNo2ZeroAttribute.Value);

            ReadFromTextBox("Label.MaxO2Span.Text", _calibrationSettings.RelMaxO2SpanAttribute.Value);
            ReadFromTextBox("Label.MaxCoSpan.Text", _calibrationSettings.RelMaxCoSpanAttribute.Value);
            ReadFromTextBox("Label.MaxNoSpan.Text", _calibrationSettings.RelMaxNoSpanAttribute.Value);
            ReadFromTextBox("Label.MaxNo2Span.Text", _calibrationSettings.RelMaxNo2SpanAttribute.Value);

            ReadFromTextBox("Label.MaxO2Interference.Text", _calibrationSettings.RelMaxO2InterferenceAttribute.Value);
            ReadFromTextBox("Label.MaxCoInterference.Text", _calibrationSettings.RelMaxCoInterferenceAttribute.Value);
            ReadFromTextBox("Label.MaxNoInterference.Text", _calibrationSettings.RelMaxNoInterferenceAttribute.Value);
            ReadFromTextBox("Label.MaxNo2Interference.Text", _calibrationSettings.RelMaxNo2InterferenceAttribute.Value);

            // The span drift rows are filled from the MaxSpanDrift and MaxSpanDriftPpm properties,
            // while WriteToSettings writes to the RelMaxSpanDrift and AbsMaxSpanDriftPpm
            // attributes.
            ReadFromTextBox("Label.MaxSpanDrift.Text", _calibrationSettings.MaxSpanDrift);
            ReadFromTextBox("Label.MaxSpanDriftPpm.Text", _calibrationSettings.MaxSpanDriftPpm);

            // These keys are built in CreateMeasRateMaxDurationPair as the label id plus "Rate" or
            // "Duration".
            _numericUpDowns["Label.RampUp.TextRate"].Value = _measurementSettings.RampUpRate;
            _numericUpDowns["Label.RampUp.TextDuration"].Value = _measurementSettings.RampUpDuration;

            _numericUpDowns["Label.Test.TextRate"].Value = _measurementSettings.TestRate;
            _numericUpDowns["Label.Test.TextDuration"].Value = _measurementSettings.TestDuration;
            
            _numericUpDowns["Label.Rinse.TextRate"].Value = _measurementSettings.RinseRate;
            _numericUpDowns["Label.Rinse.TextDuration"].Value = _measurementSettings.RinseDuration;

            // The cycle up-down exists only when the settings are not single-cycle, so it is
            // checked rather than indexed directly.
            if (_numericUpDowns.ContainsKey("Label.NumCycles.Text"))
                _numericUpDowns["Label.NumCycles.Text"].Value = _measurementSettings.NumberOfCycles;

            _isRead = true;
        }

        /// <summary>
        /// Writes v into the box for key; it does nothing if that row was not created, for example
        /// for an attribute whose IsUsed was false.
        /// </summary>
        private void ReadFromTextBox(string key, float v)
        {
            if (_textBoxs.ContainsKey(key))
                _textBoxs[key].Text = v.ToString();
        }

        /// <summary>
        /// Pushes the whole form back into both settings objects. Text boxes go through
        /// GetTextBoxVal, which catches its own errors. An exception from the up-down section
        /// reaches the catch below, which overwrites the form with what the settings now hold.
        /// </summary>
        private void WriteToSettings() 
        {
            try
            {
                // Each zero, span, interference and absolute limit accepts 0 to 100 inclusive,
                // whatever unit its row shows.
                GetTextBoxVal(_calibrationSettings.AbsMaxO2Attribute, "Label.MaxO2Abs.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.AbsMaxCoAttribute, "Label.MaxCoAbs.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.AbsMaxNoAttribute, "Label.MaxNoAbs.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.AbsMaxNo2Attribute, "Label.MaxNo2Abs.Text", 0.0f, 100.0f);

                GetTextBoxVal(_calibrationSettings.RelMaxO2ZeroAttribute, "Label.MaxO2Zero.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.RelMaxCoZeroAttribute, "Label.MaxCoZero.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.RelMaxNoZeroAttribute, "Label.MaxNoZero.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.RelMaxNo2ZeroAttribute, "Label.MaxNo2Zero.Text", 0.0f, 100.0f);

                GetTextBoxVal(_calibrationSettings.RelMaxO2SpanAttribute, "Label.MaxO2Span.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.RelMaxCoSpanAttribute, "Label.MaxCoSpan.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.RelMaxNoSpanAttribute, "Label.MaxNoSpan.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.RelMaxNo2SpanAttribute, "Label.MaxNo2Span.Text", 0.0f, 100.0f);

                GetTextBoxVal(_calibrationSettings.RelMaxO2InterferenceAttribute, "Label.MaxO2Interference.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.RelMaxCoInterferenceAttribute, "Label.MaxCoInterference.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.RelMaxNoInterferenceAttribute, "Label.MaxNoInterference.Text", 0.0f, 100.0f);
                GetTextBoxVal(_calibrationSettings.RelMaxNo2InterferenceAttribute, "Label.MaxNo2Interference.Text", 0.0f, 100.0f);

                // The span drift limits use the overload without bounds, so any float that parses
                // is stored, negative values included.
                GetTextBoxVal(_calibrationSettings.RelMaxSpanDriftAttribute, "Label.MaxSpanDrift.Text");
                GetTextBoxVal(_calibrationSettings.AbsMaxSpanDriftPpmAttribute, "Label.MaxSpanDriftPpm.Text");
 
                // The up-down Value is a decimal, and the cast truncates toward zero, so 12.7
                // becomes 12.
                _measurementSettings.RampUpRate = (int)_numericUpDowns["Label.RampUp.TextRate"].Value;
                _measurementSettings.RampUpDuration = (int)_numericUpDowns["Label.RampUp.TextDuration"].Value;

                _measurementSettings.TestRate = (int)_numericUpDowns["Label.Test.TextRate"].Value;
                _measurementSettings.TestDuration = (int)_numericUpDowns["Label.Test.TextDuration"].Value;

                _measurementSettings.RinseRate = (int)_numericUpDowns["Label.Rinse.TextRate"].Value;
                _measurementSettings.RinseDuration = (int)_numericUpDowns["Label.Rinse.TextDuration"].Value;

                if (_numericUpDowns.ContainsKey("Label.NumCycles.Text"))
                    _measurementSettings.NumberOfCycles = (int)_numericUpDowns["Label.NumCycles.Text"].Value;
            }
            catch (Exception)
            {
                ReadFromSettings();
            }
        }

        /// <summary>
        /// Unbounded variant. A value that parses clears the box's error and is stored. A parse
        /// failure, such as empty text or letters, sets the localized invalid-value error and
        /// leaves the attribute unchanged. A missing row is skipped without notice.
        /// </summary>
        private void GetTextBoxVal(FloatAttribute attribute, string key)
        {
            float v = 0.0f;
            try
            {
                if (_textBoxs.ContainsKey(key))
                {
                    v = float.Parse(_textBoxs[key].Text);
                    _textBoxs[key].ErrorString = string.Empty;
                    attribute.Value = v;
                }
            }
            catch
            {
                _textBoxs[key].ErrorString = Localize.GetText(_rm, "Label.InvalidValue.Text");
            }
        }

        /// <summary>
        /// Bounded variant with inclusive limits; example with 0 and 100. "42.5" is stored and
        /// clears the error. "150" shows the invalid-value text plus " (Min: 0 Max: 100)" and
        /// stores 0 while the box still shows 150. "abc" throws in Parse, gets the plain error and
        /// leaves the attribute unchanged.
        /// </summary>
        private void GetTextBoxVal(FloatAttribute attribute, string key, float fMinValue, float fMaxValue)
        {
            float v = 0.0f;
            try
            {
                if (_textBoxs.ContainsKey(key))
                {
                    v = float.Parse(_textBoxs[key].Text);
                    if (v >= fMinValue && v <= fMaxValue)
                        _textBoxs[key].ErrorString = string.Empty;
                    else
                    {
                        _textBoxs[key].ErrorString = Localize.GetText(_rm, "Label.InvalidValue.Text") + " (Min: " + fMinValue + " Max: " + fMaxValue + ")";
                        v = 0;
                    }
                    attribute.Value = v;
                }
            }
            catch
            {
                _textBoxs[key].ErrorString = Localize.GetText(_rm, "Label.InvalidValue.Text");
            }
        }

        /// <summary>
        /// Writes the form a final time, then detaches the button click and the tab-level handlers;
        /// the TextChanged and ValueChanged handlers added by the creators stay attached. It needs
        /// Activate first, because _resetDefaultsButton is created there.
        /// </summary>
        public void Deactivate() 
        {
            WriteToSettings();
            _resetDefaultsButton.Click -= new EventHandler(OnResetDefaultsClicked);
            TabControl.SelectedTabChanged -= new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(OnSelectedTabChanged);
            TabPage.Resize -= new EventHandler(OnResizePage);
        }
        
        /// <summary>
        /// Puts a value control in a grid cell; CreateKeyValueUnitRow then moves its text box into
        /// a panel.
        /// </summary>
        private void AddChangeableControl(Control control, int column, int row)
        {
            _tabPageGrid.Controls.Add(control, column, row);
        }

        /// <summary>
        /// Makes sure a row style exists for row by adding cellHeight rows one at a time until the
        /// last index reaches it. For example, with six styles (indices 0 to 5) and row 7, it adds
        /// two styles.
        /// </summary>
        private void CreateKeyValueUnitRow(String strID, String strUnit, TTextBox.Mask mask, int row)
        {
            while (_tabPageGrid.RowStyles.Count-1 < row)
                _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, cellHeight));
            
            TLabel l2 = new TLabel(Localize.GetText(_rm, strID), 0, 0);
            _tabPageGrid.Controls.Add(l2, 1, row);

            TTextBox t = new TTextBox();
            t.Width = 80;
            t.Masked = mask;
            t.TextChanged += OnValueChanged;
            // The box is keyed by strID, so each label id may appear only once across the form.
            _textBoxs.Add(strID, t);
            AddChangeableControl(t, 3, row);

            TLabel l = new TLabel(strUnit, 0, 0);

            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Width = 160;
            panel.Height = 24;
            // Adding the text box to the panel moves it out of the grid cell, since a WinForms
            // control has one parent. The panel, holding the box and unit label side by side, ends
            // up in column 3 and spans columns 3 to 5.
            panel.Controls.Add(t);
            panel.Controls.Add(l);
            _tabPageGrid.Controls.Add(panel, 3, row);
            _tabPageGrid.SetColumnSpan(panel, 3);
        }

        private void CreateLabel(String strID, int column, int row)
        {
            TLabel l = new TLabel(Localize.GetText(_rm, strID), 0, 0);
            _tabPageGrid.Controls.Add(l, column, row);
        }

        /// <summary>
        /// Places the phase label in column 1, the rate in column 3 and the duration in column 5,
        /// matching the header row. For example, "Label.Test.Text" yields the keys
        /// "Label.Test.TextRate" and "Label.Test.TextDuration".
        /// </summary>
        private void CreateMeasRateMaxDurationPair(IntAttribute rate, IntAttribute duration, String strID, int row)
        {
            CreateLabel(strID, 1, row);
            CreateNumericUpDown(rate, strID + "Rate", 3, row);
            CreateNumericUpDown(duration, strID + "Duration", 5, row);
        }

        /// <summary>
        /// The range comes from the attribute's Min and Max. ReadFromSettings sets the value later,
        /// and ValueChanged routes to OnValueChanged.
        /// </summary>
        private void CreateNumericUpDown(IntAttribute attribute, String strID, int column, int row)
        {
            TNumericUpDown n = new TNumericUpDown();
            n.Width = 80;
            n.Minimum = attribute.Min;
            n.Maximum = attribute.Max;
            n.ValueChanged += OnValueChanged;
            _numericUpDowns.Add(strID, n);
            AddChangeableControl(n, column, row);
        }

        /// <summary>
        /// Eight columns: a 10-pixel margin, the auto-sized label column 1, a 1-pixel gap, the
        /// auto-sized value column 3, a 10-pixel gap, the auto-sized duration column 5, a 100
        /// percent filler that takes the remaining width, and a 10-pixel right margin. The rows
        /// start as a 10-pixel top margin plus five cellHeight rows for the header, three phases
        /// and the cycle count.
        /// </summary>
        private void CreateFrameGrid()
        {
            _tabPageGrid = new TableLayoutPanel();
            _tabPageGrid.SuspendLayout();
            _tabPageGrid.Dock = DockStyle.Fill;
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10)); 
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle()); 
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 1));
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle());
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10)); 
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle());
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, 10));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, cellHeight));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, cellHeight));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, cellHeight));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, cellHeight));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, cellHeight));
        }

        /// <summary>
        /// Appends an AutoSize row style and puts the button in that last row at column 1, so its
        /// row follows the last row style created, not Activate's row counter; the cellHeight top
        /// margin gives the gap above it. The grid is attached to the tab page here, so this must
        /// run after CreateFrameGrid.
        /// </summary>
        private void CreateResetDefaultsButton()
        {
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            _resetDefaultsButton = new TButtonX(_rm, "ResetDefaults");
            _resetDefaultsButton.Margin = new Padding(0, cellHeight, 0, 0);
            _resetDefaultsButton.Click += new EventHandler(OnResetDefaultsClicked);
            TabPage.Controls.Add(_tabPageGrid);
            _tabPageGrid.Controls.Add(_resetDefaultsButton, 1, _tabPageGrid.RowStyles.Count -1);
        }

        void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
        {
        }

        void OnResizePage(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Holds off OnValueChanged while the reset values are loaded one control at a time;
        /// otherwise each change would read boxes not yet refreshed back into the settings. The
        /// saved flag is then restored, replacing the true that ReadFromSettings sets.
        /// </summary>
        void OnResetDefaultsClicked(object sender, EventArgs e)
        {
            bool bIsRead = _isRead;
            _isRead = false;
            _measurementSettings.ResetToDefault();
            _calibrationSettings.ResetToDefault();
            ReadFromSettings();
            _isRead = bIsRead;
        }

        /// <summary>
        /// Shared by every text box and up-down, so a single edit rewrites all fields, not just the
        /// one that changed.
        /// </summary>
        void OnValueChanged(object sender, EventArgs e)
        {
            if (_isRead)
                WriteToSettings();
        }

        /// <summary>
        /// Returns the same object given to the constructor, so callers see the form's edits as
        /// soon as they are written.
        /// </summary>
        public MeasurementSettings MeasurementSettings
        {
            get { return _measurementSettings; }
        }

        /// <summary>
        /// Likewise the constructor's object, holding the limits written by GetTextBoxVal.
        /// </summary>
        public CalibrationSettings CalibrationSettings
        {
            get { return _calibrationSettings; }
        }
    }
}
