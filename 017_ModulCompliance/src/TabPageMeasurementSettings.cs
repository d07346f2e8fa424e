/*
 * Builds the measurement settings tab, with rate and duration inputs for the ramp-up, test and
 * rinse phases, a cycle count, four read-only span-drift rows and a reset-defaults button, and
 * writes every edit back into the MeasurementSettings object it was given. The constructor only
 * stores its arguments; Init must run before the tab is shown or disposed, because it creates
 * every control. Init lays the controls out in three columns, sizing each column from the right
 * edge of the widest control to its left. It loads the settings into the inputs before attaching
 * any ValueChanged handlers. After that, any edit goes through OnValueChanged, which copies all
 * seven values back and raises the public ValueChanged event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;

using Infragistics.Win.UltraWinTabControl;

using Obbera;
using DalmeRex;
using SydaTia;
using Obbera.UI.Controls;

namespace Obbera.Modul.Compliance
{
    class TabPageMeasurementSettings : UltraTab
    {
        #region Fields

        /// <summary>
        /// Looks up the localized label and tab texts through Localize.GetText, keyed by resource
        /// IDs such as "Tab.Settings.Text".
        /// </summary>
        private ResourceManager _rm;
        private Database _database;
        private ProgramType _programType;

        /// <summary>
        /// These inputs are created in Init, so they are null until Init runs; OnValueChanged and
        /// OnDispose both rely on them being set.
        /// </summary>
        private TNumericUpDown _upDownRampUpRate;
        private TNumericUpDown _upDownRampUpDuration;
        private TNumericUpDown _upDownTestRate;
        private TNumericUpDown _upDownTestDuration;
        private TNumericUpDown _upDownRinseRate;
        private TNumericUpDown _upDownRinseDuration;
        private TNumericUpDown _upDownCycles;

        private TButtonX _resetDefaultsButton;

        #endregion // Fields


        #region Properties

        /// <summary>
        /// Raised after OnValueChanged has copied every input value into MeasurementSettings, so a
        /// subscriber reading the settings sees the new values.
        /// </summary>
        public event EventHandler ValueChanged = null;

        /// <summary>
        /// Init reads this object to fill the inputs and OnValueChanged writes back into it, so it
        /// must be non-null before Init is called.
        /// </summary>
        MeasurementSettings MeasurementSettings { get; set; }

        #endregion // Properties


        #region Interface

        public TabPageMeasurementSettings(MeasurementSettings settings, Database database, ProgramType programtype)
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", this.GetType().Assembly);
            _database = database;
            _programType = programtype;
            MeasurementSettings = settings;
        }

        /// <summary>
        /// Must be called once after construction, since the controls are created here rather than
        /// in the constructor.
        /// </summary>
        public void Init()
        {
            Text = Localize.GetText(_rm, "Tab.Settings.Text");

            TLabel labelPhase = new TLabel(Localize.GetText(_rm, "Label.Phase.Text"), 0, 0);
            TLabel labelRampUp = new TLabel(Localize.GetText(_rm, "Label.RampUp.Text"), 0, 0);
            TLabel labelTest = new TLabel(Localize.GetText(_rm, "Label.Test.Text"), 0, 0);
            TLabel labelRinse = new TLabel(Localize.GetText(_rm, "Label.Rinse.Text"), 0, 0);
            TLabel labelMeasRate = new TLabel(Localize.GetText(_rm, "Label.MeasRate.Text"), 0, 0);
            TLabel labelMaxDuration = new TLabel(Localize.GetText(_rm, "Label.MaxDuration.Text"), 0, 0);
            TLabel labelCycles = new TLabel(Localize.GetText(_rm, "Label.NumCycles.Text"), 0, 0);
            TLabel labelMaxNo2Span = new TLabel(Localize.GetText(_rm, "Label.MaxNo2Span.Text"), 0, 0);
            TabPage.Controls.Add(labelPhase);
            TabPage.Controls.Add(labelRampUp);
            TabPage.Controls.Add(labelTest);
            TabPage.Controls.Add(labelRinse);
            TabPage.Controls.Add(labelMeasRate);
            TabPage.Controls.Add(labelMaxDuration);
            TabPage.Controls.Add(labelCycles);
            TabPage.Controls.Add(labelMaxNo2Span);

            // The phase labels are stacked down the left margin with an 8 pixel gap, and each
            // input row is later aligned to its label's Top.
            labelPhase.Left = 10;
            labelPhase.Top = 10;
            labelRampUp.Left = labelPhase.Left;
            labelRampUp.Top = labelPhase.Bottom + 8;
            labelTest.Left = labelPhase.Left;
            labelTest.Top = labelRampUp.Bottom + 8;
            labelRinse.Left = labelPhase.Left;
            labelRinse.Top = labelTest.Bottom + 8;


            labelMaxNo2Span.Left = labelPhase.Left;

            // Finds the rightmost edge of the left-hand labels so the rate column starts clear of
            // all of them; for example, a widest right edge of 110 puts the rate inputs at Left
            // 120.
            int iTextRight = labelPhase.Right;
            if (labelRampUp.Right > iTextRight)
                iTextRight = labelRampUp.Right;
            if (labelTest.Right > iTextRight)
                iTextRight = labelTest.Right;
            if (labelRinse.Right > iTextRight)
                iTextRight = labelRinse.Right;
            if (labelCycles.Right > iTextRight)
                iTextRight = labelCycles.Right;
            if (labelMaxNo2Span.Right > iTextRight)
                iTextRight = labelMaxNo2Span.Right;



            // labelMaxNo2Span is only used to measure width here; the visible
            // "Label.MaxNo2Span.Text" row is added later by
            // AddReadOnlyMaxSpanDriftFieldAndReturnBottomOfLabel.
            TabPage.Controls.Remove(labelMaxNo2Span);



            labelMeasRate.Left = iTextRight + 10;
            labelMeasRate.Top = labelPhase.Top;


            _upDownRampUpRate = new TNumericUpDown();
            _upDownRampUpRate.Width = 80;
            _upDownRampUpRate.Left = iTextRight + 10;
            _upDownRampUpRate.Top = labelRampUp.Top - 2;
            // Rate inputs accept 1 to 3600.
            _upDownRampUpRate.Minimum = 1;
            _upDownRampUpRate.Maximum = 3600;
            _upDownRampUpRate.Value = MeasurementSettings.RampUpRate;
            TabPage.Controls.Add(_upDownRampUpRate);

            _upDownTestRate = new TNumericUpDown();
            _upDownTestRate.Width = 80;
            _upDownTestRate.Left = iTextRight + 10;
            _upDownTestRate.Top = labelTest.Top - 2;
            _upDownTestRate.Minimum = 1;
            _upDownTestRate.Maximum = 3600;
            _upDownTestRate.Value = MeasurementSettings.TestRate;
            TabPage.Controls.Add(_upDownTestRate);

            _upDownRinseRate = new TNumericUpDown();
            _upDownRinseRate.Width = 80;
            _upDownRinseRate.Left = iTextRight + 10;
            _upDownRinseRate.Top = labelRinse.Top - 2;
            _upDownRinseRate.Minimum = 1;
            _upDownRinseRate.Maximum = 3600;
            _upDownRinseRate.Value = MeasurementSettings.RinseRate;
            TabPage.Controls.Add(_upDownRinseRate);


            // The duration column starts right of whichever is wider, the rate header or the 80
            // pixel rate input; with inputs at Left 120 (Right 200) and a narrower header,
            // durations go at Left 210.
            iTextRight = labelMeasRate.Right;
            if (_upDownRampUpRate.Right > iTextRight)
                iTextRight = _upDownRampUpRate.Right;




            labelMaxDuration.Left = iTextRight + 10;
            labelMaxDuration.Top = labelPhase.Top;
            labelCycles.Left = labelPhase.Left;
            labelCycles.Top = labelRinse.Bottom + 20;

            _upDownRampUpDuration = new TNumericUpDown();
            _upDownRampUpDuration.Width = 80;
            _upDownRampUpDuration.Left = iTextRight + 10;
            _upDownRampUpDuration.Top = labelRampUp.Top - 2;
            // Duration inputs accept 1 to 60.
            _upDownRampUpDuration.Minimum = 1;
            _upDownRampUpDuration.Maximum = 60;
            _upDownRampUpDuration.Value = MeasurementSettings.RampUpDuration;
            TabPage.Controls.Add(_upDownRampUpDuration);

            _upDownTestDuration = new TNumericUpDown();
            _upDownTestDuration.Width = 80;
            _upDownTestDuration.Left = iTextRight + 10;
            _upDownTestDuration.Top = labelTest.Top - 2;
            _upDownTestDuration.Minimum = 1;
            _upDownTestDuration.Maximum = 60;
            _upDownTestDuration.Value = MeasurementSettings.TestDuration;
            TabPage.Controls.Add(_upDownTestDuration);

            _upDownRinseDuration = new TNumericUpDown();
            _upDownRinseDuration.Width = 80;
            _upDownRinseDuration.Left = iTextRight + 10;
            _upDownRinseDuration.Top = labelRinse.Top - 2;
            _upDownRinseDuration.Minimum = 1;
            _upDownRinseDuration.Maximum = 60;
            _upDownRinseDuration.Value = MeasurementSettings.RinseDuration;
            TabPage.Controls.Add(_upDownRinseDuration);

            _upDownCycles = new TNumericUpDown();
            _upDownCycles.Width = 80;
            _upDownCycles.Left = _upDownRinseRate.Left;
            _upDownCycles.Top = labelCycles.Top - 2;
            _upDownCycles.Minimum = 1;
            _upDownCycles.Maximum = 10;
            // A stored cycle count outside 1 to 10 is replaced by 1 instead of being assigned
            // directly; for example, 0 or 12 both show as 1.
            if (MeasurementSettings.NumberOfCycles >= _upDownCycles.Minimum 
                && MeasurementSettings.NumberOfCycles <= _upDownCycles.Maximum)
            {
                _upDownCycles.Value = MeasurementSettings.NumberOfCycles;
            }
            else
            {
                _upDownCycles.Value = 1;
            }
            TabPage.Controls.Add(_upDownCycles);


            // This must come after _upDownRinseRate is created, because the helper places each
            // text box at that input's Left. Each call returns its label's bottom, so the next row
            // starts 8 pixels lower.
            int iBottomOfLabel = AddReadOnlyMaxSpanDriftFieldAndReturnBottomOfLabel("Label.MaxO2Span.Text", labelRinse.Left, _upDownCycles.Bottom + 10);
            iBottomOfLabel = AddReadOnlyMaxSpanDriftFieldAndReturnBottomOfLabel("Label.MaxCoSpan.Text", labelRinse.Left, iBottomOfLabel + 8);
            iBottomOfLabel = AddReadOnlyMaxSpanDriftFieldAndReturnBottomOfLabel("Label.MaxNoSpan.Text", labelRinse.Left, iBottomOfLabel + 8);
            AddReadOnlyMaxSpanDriftFieldAndReturnBottomOfLabel("Label.MaxNo2Span.Text", labelRinse.Left, iBottomOfLabel + 8);



            _resetDefaultsButton = new TButtonX(_rm, "ResetDefaults");
            // Sets the defaults: rates 60, 15 and 60, durations 5, 2 and 8, and 1 cycle. The
            // handlers are attached below, so assignments that change a value can already trigger
            // OnValueChanged; the explicit call still raises one notification when every value was
            // already at its default.
            _resetDefaultsButton.Click += delegate { _upDownRampUpRate.Value = 60; _upDownTestRate.Value = 15; _upDownRinseRate.Value = 60; _upDownRampUpDuration.Value = 5; _upDownTestDuration.Value = 2; _upDownRinseDuration.Value = 8; _upDownCycles.Value = 1; OnValueChanged(this, EventArgs.Empty); };
            TabPage.Controls.Add(_resetDefaultsButton);



            // The handlers are attached only after the inputs hold the loaded settings, so
            // populating them does not write back or raise ValueChanged.
            _upDownRampUpDuration.ValueChanged += new EventHandler(OnValueChanged);
            _upDownTestDuration.ValueChanged += new EventHandler(OnValueChanged);
            _upDownRinseDuration.ValueChanged += new EventHandler(OnValueChanged);
            _upDownRampUpRate.ValueChanged += new EventHandler(OnValueChanged);
            _upDownTestRate.ValueChanged += new EventHandler(OnValueChanged);
            _upDownRinseRate.ValueChanged += new EventHandler(OnValueChanged);
            _upDownCycles.ValueChanged += new EventHandler(OnValueChanged);
            // Called once directly so the button is placed for the current size, because the
            // Resize handler only runs on later size changes.
            OnResize(this, EventArgs.Empty);
            TabPage.Resize += new EventHandler(OnResize);
        }

        /// <summary>
        /// Adds a label, a read-only text box fixed at "150" with no link to the settings, and a
        /// "%" label just right of the box. Returns the label's Bottom so callers can stack rows.
        /// </summary>
        private int AddReadOnlyMaxSpanDriftFieldAndReturnBottomOfLabel(string strLabelTextID, int iLeft, int iTop)
        {
            TLabel labelCoordText = new TLabel(Localize.GetText(_rm, strLabelTextID), iLeft, iTop);
            TTextBox textBoxMaxSpanDrift_PctFS = new TTextBox();
            textBoxMaxSpanDrift_PctFS.Width = 80;
            textBoxMaxSpanDrift_PctFS.Left = _upDownRinseRate.Left;
            textBoxMaxSpanDrift_PctFS.Top = labelCoordText.Top - 2;
            textBoxMaxSpanDrift_PctFS.Text = "150";
            textBoxMaxSpanDrift_PctFS.ReadOnly = true;
            TLabel labelPct = new TLabel("%", textBoxMaxSpanDrift_PctFS.Right + 2, labelCoordText.Top);
            TabPage.Controls.Add(labelCoordText);
            TabPage.Controls.Add(textBoxMaxSpanDrift_PctFS);
            TabPage.Controls.Add(labelPct);
            return labelCoordText.Bottom;
        }

        private void OnResize(object sender, EventArgs e)
        {
            // Keeps the reset button at the left margin, 25 pixels above the tab page's bottom
            // edge.
            _resetDefaultsButton.Left = 10;
            _resetDefaultsButton.Top = TabPage.Height - _resetDefaultsButton.Height - 25;
        }

        /// <summary>
        /// Copies all seven inputs rather than only the sender, so the settings always match the
        /// whole form. The casts drop the fractional part of the decimal values.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            MeasurementSettings.RampUpDuration = (int)_upDownRampUpDuration.Value;
            MeasurementSettings.TestDuration = (int)_upDownTestDuration.Value;
            MeasurementSettings.RinseDuration = (int)_upDownRinseDuration.Value;
            MeasurementSettings.RampUpRate = (int)_upDownRampUpRate.Value;
            MeasurementSettings.TestRate = (int)_upDownTestRate.Value;
            MeasurementSettings.RinseRate = (int)_upDownRinseRate.Value;
            MeasurementSettings.NumberOfCycles = (int)_upDownCycles.Value;

            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        protected override void OnDispose()
        {
            // Removing with a new delegate works because delegates compare equal when their target
            // and method match. All seven inputs must exist, so Init must have run first.
            _upDownRampUpDuration.ValueChanged -= new EventHandler(OnValueChanged);
            _upDownTestDuration.ValueChanged -= new EventHandler(OnValueChanged);
            _upDownRinseDuration.ValueChanged -= new EventHandler(OnValueChanged);
            _upDownRampUpRate.ValueChanged -= new EventHandler(OnValueChanged);
            _upDownTestRate.ValueChanged -= new EventHandler(OnValueChanged);
            _upDownRinseRate.ValueChanged -= new EventHandler(OnValueChanged);
            _upDownCycles.ValueChanged -= new EventHandler(OnValueChanged);

            base.OnDispose();
        }
        #endregion // Interface
    }
}
