/*
 * Builds a form for typing expected and measured O2, CO, NO and NO2 values for span, zero and
 * interference calibration, plus a device serial number, and writes accepted values into the
 * CalibrationTestData given to the constructor. The constructor lays out three side-by-side
 * columns of ExpectedAndActualValue entries. They are kept in one dictionary keyed by ExpAct, and
 * each row is positioned from the BottomRight of the entry above it. Clicking OK checks every
 * filled-out entry and the serial number, then calls Fill, which copies each entry with valid
 * values and records its key name for EnteredItems. DialogResult stays Cancel unless that check
 * passes, and EnteredItems is empty until then.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using BrateVan;
using ElnoRex;
using DalmeRex;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

namespace Obbera.Modul.Compliance
{
    internal class ManualCalibrationDialog : Form
    {
        /// <summary>
        /// Resource manager kept for the error messages shown from OnOKButtonClick.
        /// </summary>
        private ResourceManager m_rm = null;
        private TButtonX m_okButton = null;

        /// <summary>
        /// Holds all twelve entries, four gases for each of Span, Zero and Interference. Fill
        /// indexes every one of these keys, so all twelve must be present by the time OK is
        /// accepted.
        /// </summary>
        private Dictionary<ExpAct, ExpectedAndActualValue> expectedAndActual = null;

        private TComboBox m_comboSerialNumber = null;
        /// <summary>
        /// Supplies the expected gas values and limit attributes during layout, and is the target
        /// Fill writes into on a successful OK.
        /// </summary>
        private CalibrationTestData m_calibrationTestData = null;

        /// <summary>
        /// Receives key names such as "SpanCO" in the order Fill visits them: Zero first, then
        /// Span, then Interference, each as O2, CO, NO, NO2.
        /// </summary>
        private List<string> m_enteredItems = new List<string>(); //list of parameter which were filled, e.g. ZeroO2, SpanO2, InterferenceO2

        public ManualCalibrationDialog(ResourceManager rm, string[] strSerialNumbersAvailable, CalibrationTestData calibrationTestData)
        {
            // Guards the interference column. When true, that column is built and its last entry
            // sets the right edge used for the info box width.
            bool showInterferenceValues = true;

            m_calibrationTestData = calibrationTestData;

            // Vertical start of the column headers. It is later reused as the Y of the first entry
            // row in every column.
            int top = 25;

            m_rm = rm;

            // Layout is suspended while dozens of controls are added and moved, and resumed once
            // at the end of the constructor.
            this.SuspendLayout();

            // The toolbars manager is docked within this form and gives it the Office 2007
            // compatible rounded single frame.
            Infragistics.Win.UltraWinToolbars.UltraToolbarsManager mgr = new UltraToolbarsManager();

            mgr.Office2007UICompatibility = true;
            mgr.FormDisplayStyle = FormDisplayStyle.RoundedFixedSingle;
            mgr.DockWithinContainer = this;

            // Starting as Cancel means closing the window any way other than a successful OK
            // reports Cancel to the caller.
            DialogResult = DialogResult.Cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Text = rm.GetString("Header.ManualInput");
            ShowInTaskbar = false;
            MaximizeBox = false;
            MinimizeBox = false;

            BackColor = UIDefaults.BackColor;

            Icon = (Icon)rm.GetObject("ObberaIcon");
            Location = new Point(0, 0);
            StartPosition = FormStartPosition.CenterParent;

            // Provisional size only; it is replaced near the end of the constructor once the info
            // box and buttons are placed.
            Size = new Size(600, 300 + top);

            int left = 20;

            // Gas name labels start at Y 0 and are moved later, once the Y of their matching entry
            // row is known.
            TLabel labelGasNameO2 = new TLabel("O2", left, 0);
            Controls.Add(labelGasNameO2);

            // The NO2 label is created before any column so its Right can set where the first
            // column begins. For example, a Right of 50 puts the span column at X 55.
            TLabel labelGasNameNO2 = new TLabel("NO2", left, 0);
            Controls.Add(labelGasNameNO2);

            //4 Einträge O2, CO, NO, NO2 für Span-Kalibrierung
            left = labelGasNameNO2.Right + 5;

            TLabel labelSpan = new TLabel(Localize.GetText(m_rm, "Label.Span.Text"), left, top + 10);
            Controls.Add(labelSpan);

            TLabel labelSpanExpectedO2 = new TLabel(Localize.GetText(rm, "Label.Expected.Text"), left, labelSpan.Bottom + 3);
            Controls.Add(labelSpanExpectedO2);

            // From here on, top is the bottom of the "Expected" header and the first entry row
            // starts 10 pixels below it.
            top = labelSpanExpectedO2.Bottom;

            // Gas labels sit 2 pixels lower than their entry (12 versus 10) so they line up with
            // the entry's row.
            labelGasNameO2.Top = top + 12;

            expectedAndActual = new Dictionary<ExpAct, ExpectedAndActualValue>();
            // Each entry receives the gas name, unit, this form, the matching relative maximum
            // attribute from the calibration settings, and a flag that is true only for the O2
            // entries.
            expectedAndActual.Add(ExpAct.SpanO2, new ExpectedAndActualValue("O2", Einheit.Prozent, this, m_calibrationTestData.CalibrationSettings.RelMaxO2SpanAttribute, true));
            expectedAndActual[ExpAct.SpanO2].TopLeft = new Point(left, top + 10);
            expectedAndActual[ExpAct.SpanO2].Expected  = m_calibrationTestData.CalibrationSettings.CurrentCalibrationGasO2;

            // Each following row is stacked below the previous entry: entry at its BottomRight.Y +
            // 10, gas label at + 12.
            TLabel labelGasNameCO = new TLabel("CO", labelGasNameO2.Left, expectedAndActual[ExpAct.SpanO2].BottomRight.Y + 12);
            Controls.Add(labelGasNameCO);
            expectedAndActual.Add(ExpAct.SpanCO, new ExpectedAndActualValue("CO", Einheit.ppm, this, m_calibrationTestData.CalibrationSettings.RelMaxCoSpanAttribute, false));
            expectedAndActual[ExpAct.SpanCO].TopLeft = new Point(left, expectedAndActual[ExpAct.SpanO2].BottomRight.Y + 10);
            expectedAndActual[ExpAct.SpanCO].Expected = m_calibrationTestData.CalibrationSettings.CurrentCalibrationGasCO;

            TLabel labelGasNameNO = new TLabel("NO", labelGasNameO2.Left, expectedAndActual[ExpAct.SpanCO].BottomRight.Y + 12);
            Controls.Add(labelGasNameNO);
            expectedAndActual.Add(ExpAct.SpanNO, new ExpectedAndActualValue("NO", Einheit.ppm, this, m_calibrationTestData.CalibrationSettings.RelMaxNoSpanAttribute, false));
            expectedAndActual[ExpAct.SpanNO].TopLeft = new Point(left, expectedAndActual[ExpAct.SpanCO].BottomRight.Y + 10);
            expectedAndActual[ExpAct.SpanNO].Expected = m_calibrationTestData.CalibrationSettings.CurrentCalibrationGasNO;

            // The NO2 name label, created earlier, is only now moved to the row of the last span
            // entry.
            labelGasNameNO2.Top = expectedAndActual[ExpAct.SpanNO].BottomRight.Y + 12;

            expectedAndActual.Add(ExpAct.SpanNO2, new ExpectedAndActualValue("NO2", Einheit.ppm, this, m_calibrationTestData.CalibrationSettings.RelMaxNo2SpanAttribute, false));
            expectedAndActual[ExpAct.SpanNO2].TopLeft = new Point(left, expectedAndActual[ExpAct.SpanNO].BottomRight.Y + 10);
            expectedAndActual[ExpAct.SpanNO2].Expected = m_calibrationTestData.CalibrationSettings.CurrentCalibrationGasNO2;

            // The "Actual" header below is placed at SpanO2's TopSecondColumn.X, read after this
            // Align call.
            expectedAndActual[ExpAct.SpanO2].Align(expectedAndActual[ExpAct.SpanCO]);

            TLabel labelSpanActualO2 = new TLabel(Localize.GetText(rm, "Label.Actual.Text"), expectedAndActual[ExpAct.SpanO2].TopSecondColumn.X, labelSpanExpectedO2.Top);
            Controls.Add(labelSpanActualO2);

            //4 Einträge O2, CO, NO, NO2 für Null-Kalibrierung
            {
                // The zero column begins 50 pixels right of the span O2 entry's right edge,
                // measured from the O2 entry alone.
                Point pt = expectedAndActual[ExpAct.SpanO2].BottomRight;

                left = pt.X + 50;

                TLabel labelZero = new TLabel(Localize.GetText(m_rm, "Label.Zero.Text"), left, labelSpan.Top);
                Controls.Add(labelZero);

                TLabel labelZeroExpectedO2 = new TLabel(Localize.GetText(m_rm, "Label.Expected.Text"), left, labelSpanExpectedO2.Top);
                Controls.Add(labelZeroExpectedO2);

                // Zero entries are built like the span entries but use the zero limit attributes.
                // They reuse the same CurrentCalibrationGas values as their Expected values.
                expectedAndActual.Add(ExpAct.ZeroO2, new ExpectedAndActualValue("O2", Einheit.Prozent, this, m_calibrationTestData.CalibrationSettings.RelMaxO2ZeroAttribute, true));
                expectedAndActual[ExpAct.ZeroO2].TopLeft = new Point(left, top + 10);
                expectedAndActual[ExpAct.ZeroO2].Expected = m_calibrationTestData.CalibrationSettings.CurrentCalibrationGasO2;

                expectedAndActual.Add(ExpAct.ZeroCO, new ExpectedAndActualValue("CO", Einheit.ppm, this, m_calibrationTestData.CalibrationSettings.RelMaxCoZeroAttribute, false));
                expectedAndActual[ExpAct.ZeroCO].TopLeft = new Point(left, expectedAndActual[ExpAct.ZeroO2].BottomRight.Y + 10);
                expectedAndActual[ExpAct.ZeroCO].Expected = m_calibrationTestData.CalibrationSettings.CurrentCalibrationGasCO;

                expectedAndActual.Add(ExpAct.ZeroNO, new ExpectedAndActualValue("NO", Einheit.ppm, this, m_calibrationTestData.CalibrationSettings.RelMaxNoZeroAttribute, false));
                expectedAndActual[ExpAct.ZeroNO].TopLeft = new Point(left, expectedAndActual[ExpAct.ZeroCO].BottomRight.Y + 10);
                expectedAndActual[ExpAct.ZeroNO].Expected = m_calibrationTestData.CalibrationSettings.CurrentCalibrationGasNO;

                expectedAndActual.Add(ExpAct.ZeroNO2, new ExpectedAndActualValue("NO2", Einheit.ppm, this, m_calibrationTestData.CalibrationSettings.RelMaxNo2ZeroAttribute, false));
                expectedAndActual[ExpAct.ZeroNO2].TopLeft = new Point(left, expectedAndActual[ExpAct.ZeroNO].BottomRight.Y + 10);

                // Here Align pairs O2 with NO2, and ZeroNO2 receives its Expected value only after
                // this call.
                expectedAndActual[ExpAct.ZeroO2].Align(expectedAndActual[ExpAct.ZeroNO2]);
                expectedAndActual[ExpAct.ZeroNO2].Expected = m_calibrationTestData.CalibrationSettings.CurrentCalibrationGasNO2;

                TLabel labelZeroActualO2 = new TLabel(Localize.GetText(rm, "Label.Actual.Text"), expectedAndActual[ExpAct.ZeroO2].TopSecondColumn.X, labelSpanExpectedO2.Top);
                Controls.Add(labelZeroActualO2);


                //4 Einträge O2, CO, NO, NO2 für Interferenz-Kalibrierung

                pt = expectedAndActual[ExpAct.ZeroNO2].BottomRight;

                // If this block is skipped, pt keeps the ZeroNO2 corner and the info box ends at
                // the zero column.
                if (showInterferenceValues)
                {
                    // The interference column is offset 50 pixels from the right edge of the
                    // ZeroO2 entry.
                    pt = expectedAndActual[ExpAct.ZeroO2].BottomRight;

                    left = pt.X + 50;

                    TLabel labelInterference = new TLabel(Localize.GetText(m_rm, "Label.Interference.Text"), left, labelSpan.Top);
                    Controls.Add(labelInterference);

                    // Interference has only an "Actual" header, matching the entries below that
                    // are all marked as having no expected value.
                    TLabel labelInterferenceActualO2 = new TLabel(Localize.GetText(m_rm, "Label.Actual.Text"), left, labelSpanExpectedO2.Top);
                    Controls.Add(labelInterferenceActualO2);

                    expectedAndActual.Add(ExpAct.InterferenceO2, new ExpectedAndActualValue("O2", Einheit.Prozent, this, m_calibrationTestData.CalibrationSettings.RelMaxO2InterferenceAttribute, true));
                    expectedAndActual[ExpAct.InterferenceO2].HasExpectedValueAvailable = false;//no expected values for interference values
                    expectedAndActual[ExpAct.InterferenceO2].TopLeft = new Point(left, top + 10);

                    expectedAndActual.Add(ExpAct.InterferenceCO, new ExpectedAndActualValue("CO", Einheit.ppm, this, m_calibrationTestData.CalibrationSettings.RelMaxCoInterferenceAttribute, false));
                    expectedAndActual[ExpAct.InterferenceCO].HasExpectedValueAvailable = false;//no expected values for interference values
                    expectedAndActual[ExpAct.InterferenceCO].TopLeft = new Point(left, expectedAndActual[ExpAct.InterferenceO2].BottomRight.Y + 10);

                    expectedAndActual.Add(ExpAct.InterferenceNO, new ExpectedAndActualValue("NO", Einheit.ppm, this, m_calibrationTestData.CalibrationSettings.RelMaxNoInterferenceAttribute, false));
                    expectedAndActual[ExpAct.InterferenceNO].HasExpectedValueAvailable = false;//no expected values for interference values
                    expectedAndActual[ExpAct.InterferenceNO].TopLeft = new Point(left, expectedAndActual[ExpAct.InterferenceCO].BottomRight.Y + 10);

                    expectedAndActual.Add(ExpAct.InterferenceNO2, new ExpectedAndActualValue("NO2", Einheit.ppm, this, m_calibrationTestData.CalibrationSettings.RelMaxNo2InterferenceAttribute, false));
                    expectedAndActual[ExpAct.InterferenceNO2].HasExpectedValueAvailable = false;//no expected values for interference values
                    expectedAndActual[ExpAct.InterferenceNO2].TopLeft = new Point(left, expectedAndActual[ExpAct.InterferenceNO].BottomRight.Y + 10);

                    //Sync interference-textfields...
                    expectedAndActual[ExpAct.InterferenceO2].Align(expectedAndActual[ExpAct.InterferenceNO2]);

                    // This bottom-right corner of the last interference entry sets the info box
                    // width at the bottom of the form.
                    pt = expectedAndActual[ExpAct.InterferenceNO2].BottomRight;
                }

                // The serial number row sits 10 pixels below the last span entry, in the gas name
                // column.
                TLabel labelComboboxSN = new TLabel(Localize.GetText(rm, "Column.DeviceSN.Text"), labelGasNameO2.Left, expectedAndActual[ExpAct.SpanNO2].BottomRight.Y + 10);
                Controls.Add(labelComboboxSN);

                m_comboSerialNumber = new TComboBox();

                // Empty strings are skipped so they never show up as selectable items.
                foreach (string sn in strSerialNumbersAvailable)
                {
                    if (sn != String.Empty)
                    {
                        m_comboSerialNumber.Items.Add(sn);
                    }
                }

                // Only an array of length exactly one is preset, and that is counted before empty
                // strings are dropped. {"A0012345"} shows that number, while {"", "A0012345"}
                // shows nothing.
                if (strSerialNumbersAvailable.Length == 1)
                {//if there is only one serialnumber in the manual-testxml, display it as preset value
                    m_comboSerialNumber.Text = strSerialNumbersAvailable[0];
                }

                m_comboSerialNumber.Top = labelComboboxSN.Top;
                m_comboSerialNumber.Left = labelComboboxSN.Right + 10;
                Controls.Add(m_comboSerialNumber);

                // Width is pt.X minus the gas label's left edge, so the box spans from the gas
                // names to the right edge of the last column built. Height is fixed at 70.
                TInfoBox infoBox = new TInfoBox(Localize.GetText(rm, "Info.ManualInput.Text"), labelGasNameO2.Left, labelComboboxSN.Bottom + 10, pt.X - labelGasNameO2.Left, 70);
                Controls.Add(infoBox);

                m_okButton = new TButtonX(rm, "OK");
                m_okButton.TabIndex = 1;
                m_okButton.Location = new Point(infoBox.Left, infoBox.Bottom + 10);
                m_okButton.Click += new EventHandler(OnOKButtonClick);
                Controls.Add(m_okButton);

                TButtonX cancelButton = new TButtonX(rm, "Cancel");
                cancelButton.TabIndex = 2;
                // The OK button sits at infoBox.Left, which is the gas label X of 20. So 25 + OK
                // width leaves a 5 pixel gap: with a width of 75, OK covers 20 to 95 and Cancel
                // starts at 100.
                cancelButton.Location = new Point(25 + m_okButton.Width, infoBox.Bottom + 10);
                cancelButton.Click += new EventHandler(OnCancelButtonClick);
                Controls.Add(cancelButton);

                // Enter triggers OnOKButtonClick and Escape triggers OnCancelButtonClick through
                // these form properties.
                AcceptButton = m_okButton;
                CancelButton = cancelButton;

                // Final size is 20 pixels past the info box's right edge and 50 pixels below the
                // buttons.
                Size = new Size(infoBox.Right + 20, m_okButton.Bottom + 50);

                this.ResumeLayout();
            }
        }

        //list of parameter which were filled, e.g. ZeroO2, SpanO2, InterferenceO2
        public string[] EnteredItems
        {
            // Returns a new array each time, holding the names recorded by Fill.
            get { return m_enteredItems.ToArray(); }
        }

        /// <summary>
        /// Entries are checked in dictionary order. The first filled-out entry with invalid numbers
        /// (error 31049) or an out-of-range value (error 31051) shows its message and stops the
        /// loop. Entries not filled out are not checked here.
        /// </summary>
        private void OnOKButtonClick(Object sender, EventArgs e)
        {
            bool isOkay = true;

            foreach (ExpectedAndActualValue EAA in expectedAndActual.Values)
            {
                if (EAA.WasFilledOut && !EAA.HasValidValues)
                {
                    Error.showError(m_rm, 31049); //The displayed limits must have valid numbers.
                    isOkay = false;
                    break;
                }
                if (EAA.WasFilledOut && !EAA.IsValueInRange)
                {
                    Error.showError(m_rm, 31051); // '{0}' is not inside the specified limits ({1} - {2} Vol%).
                    isOkay = false;
                    break;
                }
            }

            // Runs only if every entry passed, and checks length alone. "A0012345" passes, while
            // "12345" or a 9-character text shows error 31050 and leaves the dialog open.
            if (isOkay && m_comboSerialNumber.Text.Length != 8)
            {
                Error.showError(m_rm, 31050); //Please enter the device serial number with a leading letter and including leading zeros.
                isOkay = false;
            }

            // On success the data is written first and DialogResult is set to OK before Close, so
            // the caller sees OK.
            if (isOkay)
            {
                Fill(m_calibrationTestData);
                DialogResult = DialogResult.OK;
                Close();
            }
        }
        /// <summary>
        /// Sets Cancel again explicitly and closes without touching the calibration data.
        /// </summary>
        private void OnCancelButtonClick(Object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Each block copies an entry only when HasValidValues is true, independent of the
        /// WasFilledOut flag checked on OK. Every copied gas gets the same
        /// CurrentCalibrationGasName, and a key name is appended to m_enteredItems.
        /// </summary>
        private void Fill(CalibrationTestData calibrationTestData)
        {
            if (expectedAndActual[ExpAct.ZeroO2].HasValidValues)
            {
                calibrationTestData.ZeroTestCalibrationGasO2 = expectedAndActual[ExpAct.ZeroO2].Expected;
                calibrationTestData.ZeroTestMeasuredO2 = expectedAndActual[ExpAct.ZeroO2].Actual;
                calibrationTestData.ZeroTestCalibrationGasNameO2 = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("ZeroO2");
            }
            if (expectedAndActual[ExpAct.ZeroCO].HasValidValues)
            {
                calibrationTestData.ZeroTestCalibrationGasCO = expectedAndActual[ExpAct.ZeroCO].Expected;
                calibrationTestData.ZeroTestMeasuredCO = expectedAndActual[ExpAct.ZeroCO].Actual;
                calibrationTestData.ZeroTestCalibrationGasNameCO = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("ZeroCO");
            }
            if (expectedAndActual[ExpAct.ZeroNO].HasValidValues)
            {
                calibrationTestData.ZeroTestCalibrationGasNO = expectedAndActual[ExpAct.ZeroNO].Expected;
                calibrationTestData.ZeroTestMeasuredNO = expectedAndActual[ExpAct.ZeroNO].Actual;
                calibrationTestData.ZeroTestCalibrationGasNameNO = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("ZeroNO");
            }
            if (expectedAndActual[ExpAct.ZeroNO2].HasValidValues)
            {
                calibrationTestData.ZeroTestCalibrationGasNO2 = expectedAndActual[ExpAct.ZeroNO2].Expected;
                calibrationTestData.ZeroTestMeasuredNO2 = expectedAndActual[ExpAct.ZeroNO2].Actual;
                calibrationTestData.ZeroTestCalibrationGasNameNO2 = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("ZeroNO2");
            }
            if (expectedAndActual[ExpAct.SpanO2].HasValidValues)
            {
                calibrationTestData.SpanTestCalibrationGasO2 = expectedAndActual[ExpAct.SpanO2].Expected;
                calibrationTestData.SpanTestMeasuredO2 = expectedAndActual[ExpAct.SpanO2].Actual;
                calibrationTestData.SpanTestCalibrationGasNameO2 = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("SpanO2");
            }
            if (expectedAndActual[ExpAct.SpanCO].HasValidValues)
            {
                calibrationTestData.SpanTestCalibrationGasCO = expectedAndActual[ExpAct.SpanCO].Expected;
                calibrationTestData.SpanTestMeasuredCO = expectedAndActual[ExpAct.SpanCO].Actual;
                calibrationTestData.SpanTestCalibrationGasNameCO = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("SpanCO");
            }
            if (expectedAndActual[ExpAct.SpanNO].HasValidValues)
            {
                calibrationTestData.SpanTestCalibrationGasNO = expectedAndActual[ExpAct.SpanNO].Expected;
                calibrationTestData.SpanTestMeasuredNO = expectedAndActual[ExpAct.SpanNO].Actual;
                calibrationTestData.SpanTestCalibrationGasNameNO = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("SpanNO");
            }
            if (expectedAndActual[ExpAct.SpanNO2].HasValidValues)
            {
                calibrationTestData.SpanTestCalibrationGasNO2 = expectedAndActual[ExpAct.SpanNO2].Expected;
                calibrationTestData.SpanTestMeasuredNO2 = expectedAndActual[ExpAct.SpanNO2].Actual;
                calibrationTestData.SpanTestCalibrationGasNameNO2 = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("SpanNO2");
            }
            // Interference blocks copy only the measured value and gas name, because these entries
            // carry no expected value.
            if (expectedAndActual[ExpAct.InterferenceO2].HasValidValues)
            {
                calibrationTestData.InterferenceTestMeasuredO2 = expectedAndActual[ExpAct.InterferenceO2].Actual;
                calibrationTestData.InterferenceTestCalibrationGasNameO2 = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("InterferenceO2");
            }
            if (expectedAndActual[ExpAct.InterferenceCO].HasValidValues)
            {
                calibrationTestData.InterferenceTestMeasuredCO = expectedAndActual[ExpAct.InterferenceCO].Actual;
                calibrationTestData.InterferenceTestCalibrationGasNameCO = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("InterferenceCO");
            }
            if (expectedAndActual[ExpAct.InterferenceNO].HasValidValues)
            {
                calibrationTestData.InterferenceTestMeasuredNO = expectedAndActual[ExpAct.InterferenceNO].Actual;
                calibrationTestData.InterferenceTestCalibrationGasNameNO = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("InterferenceNO");
            }
            if (expectedAndActual[ExpAct.InterferenceNO2].HasValidValues)
            {
                calibrationTestData.InterferenceTestMeasuredNO2 = expectedAndActual[ExpAct.InterferenceNO2].Actual;
                calibrationTestData.InterferenceTestCalibrationGasNameNO2 = calibrationTestData.CalibrationSettings.CurrentCalibrationGasName;
                m_enteredItems.Add("InterferenceNO2");
            }

            // Stamps the local time of acceptance and the serial number text from the combo,
            // whether or not any entry was copied.
            calibrationTestData.MeasureData.StartTime = DateTime.Now;
            calibrationTestData.MeasureData.SerialNumber = m_comboSerialNumber.Text;
        }
    }
}
