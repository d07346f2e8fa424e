/*
 * NUnit tests drive the compliance-testing modules of the main form against a fresh database in a
 * temporary folder, with compliance testing and its emulator switched on. Open builds the
 * database, configuration and a shown main form before each test, and Close tears them down
 * afterwards. Controls are found by their English captions, so the UI culture is forced to en-US
 * for each test. Modal dialogs raised by the modules are handled on Application.Idle: they are
 * closed, or a save dialog gets the name in s_saveAs. Some tests click through a module and pump
 * the message loop; others call a page's private members by reflection to feed rows and rerun its
 * averaging.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComSoft;
using DalmeRex;
using NUnit.Framework;
using Obbera.Modul.Compliance;
using SydaTia;

namespace Tests
{
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class ComplianceTests
    {
        private Database _database;
        private MainForm _form;

        /// <summary>
        /// The thread's UI culture from before the test, put back in Close so later fixtures see it
        /// unchanged.
        /// </summary>
        private System.Globalization.CultureInfo _culture;

        [SetUp]
        public void Open()
        {
            _culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US"); // Download works only with an English UI
            // A new GUID-named folder for each test gives every test an empty database.
            _database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "ComplianceTests-" + Guid.NewGuid().ToString("N")));
            Config config = new Config(_database);
            // Both flags are stored before the main form is built, so its modules are created with
            // compliance testing and emulator testing switched on.
            config.HasComplianceTest = true;
            config.UseEmulatorComplianceTesting = true;
            _form = Quiet.MainForm(_database, ProgramType.Obbera400);
            _form.Show();
            // Hooked after the form is shown, so every later idle pass of the message loop handles
            // the modal dialogs a module raises.
            Application.Idle += CloseMessageBoxes;
        }

        /// <summary>
        /// Name typed into the next save dialog; while it is null, such a dialog is simply closed
        /// like any other modal form.
        /// </summary>
        private static string s_saveAs;

        // closes the message boxes the modules show ("The stability test was saved.", a missing report template);
        // the file dialog gets the name s_saveAs
        private static void CloseMessageBoxes(object sender, EventArgs e)
        {
            // ToList copies the open forms first, because closing or saving a form changes
            // Application.OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // A modal form holding an editable (DropDown) combo box is treated as the save
                // dialog and that box as its file name.
                ComboBox name = Find<ComboBox>(form, c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null || s_saveAs == null)
                {
                    form.Close();
                    continue;
                }
                name.Text = s_saveAs;
                Find<Button>(form, b => b.Text == "Save").PerformClick();
            }
        }

        /// <summary>
        /// Runs the message loop for the given time in 20 ms steps, so module timers and the Idle
        /// handler run while a test waits; Pump(1500) gives about 75 passes.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        }

        /// <summary>
        /// First column of the first row, as text; an empty result makes FirstOrDefault give null,
        /// which Convert.ToString turns into an empty string, so counts compare as "1".
        /// </summary>
        private string Scalar(string sql) { return Convert.ToString(_database.FillDataSet(sql).Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => r[0]).FirstOrDefault()); }

        [TearDown]
        public void Close()
        {
            // Unhooked before the form is disposed, so no idle pass touches dialogs or controls
            // being torn down.
            Application.Idle -= CloseMessageBoxes;
            _form.Dispose();
            _database.disconnect();
            System.Threading.Thread.CurrentThread.CurrentUICulture = _culture;
        }

        /// <summary>
        /// Depth-first search of the control tree in Controls order: each child is tested before
        /// its own children, and the first match wins. It returns null when nothing matches, so the
        /// tests that call a member on the result directly fail with NullReferenceException when
        /// the control is missing.
        /// </summary>
        private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                // A child of type T that fails the match is still searched into, like any other
                // child.
                T found = c as T != null && match((T)c) ? (T)c : Find(c, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Test]
        public void TestingMethodSavesTheChosenMethod()
        {
            // ActivateModul reports whether the module came up; choosing EPA and clicking Activate
            // must store testing method 1.
            Assert.That(_form.ActivateModul((int)Obbera.Modul.ModulIndex.TestingMethod), Is.True);
            Find<RadioButton>(_form.ModulPanel, r => r.Text == "EPA").PerformClick();
            Find<Button>(_form.ModulPanel, b => b.Text == "Activate").PerformClick();
            Assert.That(new Config(_database).ComplianceTestingMethod, Is.EqualTo(1));
        }

        [Test]
        public void MeasurementGuideStartsTheGuide()
        {
            _form.ActivateModul((int)Obbera.Modul.ModulIndex.MeasurementGuide);
            // Activating the guide must store the flag and hand over at once to the testing-method
            // module as its first step.
            Assert.That(new Config(_database).getValue("ComplianceTestingShowMeasurementGuide", "false"), Is.EqualTo("True").IgnoreCase);
            Assert.That(_form.ActiveModul.GetIndex(), Is.EqualTo((int)Obbera.Modul.ModulIndex.TestingMethod), "the guide goes on to its first step");
        }

        [Test]
        public void PreCalibrationGuideGoesBackFromTheGasTabToTheSettings()
        {
            // The guide flag is stored first, so the pre-calibration page runs as a guide step
            // with Previous buttons between its tabs.
            new Config(_database).setValue("ComplianceTestingShowMeasurementGuide", "True");
            Assert.That(_form.ActivateModul((int)Obbera.Modul.ModulIndex.PreCalibration), Is.True);
            Application.DoEvents();
            var tabs = Find<Infragistics.Win.UltraWinTabControl.UltraTabControl>(_form.ModulPanel, t => true);
            tabs.SelectedTab = tabs.Tabs[2];
            Find<Button>(_form.ModulPanel, b => b.Text == "Previous").PerformClick();
            Assert.That(tabs.SelectedTab, Is.SameAs(tabs.Tabs[1]), "the gas tab's previous step is the settings tab");
        }

        [Test]
        public void StabilityTestCannotStartWithoutGas()
        {
            Assert.That(_form.ActivateModul((int)Obbera.Modul.ModulIndex.Stability), Is.True);
            Application.DoEvents();
            Button start = Find<Button>(_form.ModulPanel, b => b.Text == "Start");
            // With no calibration gas chosen, Start stays disabled, and the first combo box that
            // has items sits at index 0.
            Assert.That(start.Enabled, Is.False, "no calibration gas chosen");
            Assert.That(Find<ComboBox>(_form.ModulPanel, c => c.Items.Count > 0).SelectedIndex, Is.EqualTo(0));
        }

        /// <summary>
        /// Each case runs one module with gas Span 1 for about 1.5 s, then stops, accepts and saves
        /// it. Exactly one Measurement row of that module's type must result.
        /// </summary>
        [TestCase(Obbera.Modul.ModulIndex.Stability, 3047)]
        [TestCase(Obbera.Modul.ModulIndex.Repeatability, 3045)]
        [TestCase(Obbera.Modul.ModulIndex.PreCalibration, 3041)]
        [TestCase(Obbera.Modul.ModulIndex.Bias, 3048)]
        public void CalibrationRunIsSavedAsMeasurement(Obbera.Modul.ModulIndex index, int type)
        {
            Config config = new Config(_database);
            CalibrationGasList gases = config.ComplianceTestCalibrationGases;
            gases.Add(new CalibrationGas("Span 1", "Linde", "C-17", DateTime.Today.AddYears(1), 0f, 200f, 100f, 50f));
            gases.Add(new CalibrationGas("Zero", "Linde", "C-18", DateTime.Today.AddYears(1), 20.9f, 0f, 0f, 0f));
            // Save writes the list into the configuration before the module is activated, so the
            // module's gas list can offer Span 1.
            gases.Save(config);
            _form.ActivateModul((int)index);
            Application.DoEvents();
            ComboBox gas = Find<ComboBox>(_form.ModulPanel, c => c.Items.Contains("Span 1"));
            gas.SelectedItem = "Span 1";
            // Whichever check box comes first in control order and is visible and enabled; its
            // meaning depends on the module's layout.
            Find<CheckBox>(_form.ModulPanel, c => c.Visible && c.Enabled).Checked = true;
            Find<Button>(_form.ModulPanel, b => b.Text == "Start").PerformClick();
            // Pumping lets the emulator deliver readings while the run is going, before Stop,
            // Accept and Save are clicked in turn.
            Pump(1500);
            Find<Button>(_form.ModulPanel, b => b.Text == "Stop").PerformClick();
            Find<Button>(_form.ModulPanel, b => b.Text == "Accept").PerformClick();
            Find<Button>(_form.ModulPanel, b => b.Text == "Save").PerformClick();
            Pump(300);
            Assert.That(Scalar("SELECT COUNT(*) FROM Measurement WHERE Type = " + type), Is.EqualTo("1"));
        }

        /// <summary>
        /// Inserts customer K-1 and heating system 1 (shown as A-1) for customer 1, then makes them
        /// the current customer and system in every module, not only the active one, so a module
        /// activated later already has them.
        /// </summary>
        private void SelectSystem()
        {
            FieldList fields = new FieldList();
            fields.AddField("CustomerIDShown", "K-1");
            new Customer(_database).Insert(ProgramType.ObberaComSoft, fields);
            fields = new FieldList();
            fields.AddField("CustomerID", "1");
            fields.AddField("SystemID", "1");
            fields.AddField("SystemIDShown", "A-1");
            new HeatingSystem(_database).Insert(fields);
            _form.Moduls.ForEach(m => { m.SetActualCustomer("1", "K-1"); m.SetActualSystem("1"); });
        }

        [Test]
        public void SourceTestIsSavedForTheChosenSystem()
        {
            SelectSystem();
            Assert.That(_form.ActivateModul((int)Obbera.Modul.ModulIndex.SourceTest), Is.True);
            Pump(500);
            // Visible is part of each match, so a hidden button with the same caption is passed
            // over.
            Find<Button>(_form.ModulPanel, b => b.Text == "Start" && b.Visible).PerformClick();
            Pump(1200);
            Find<Button>(_form.ModulPanel, b => b.Text == "Stop" && b.Visible).PerformClick();
            Button save = Find<Button>(_form.ModulPanel, b => b.Text == "Save" && b.Visible);
            save.PerformClick();
            // The || concatenation joins MeasurementID and SystemID: the one source test (type
            // 3040) must be measurement 1 of system 1, and the config key must point at it.
            Assert.That(Scalar("SELECT MeasurementID || '/' || SystemID FROM Measurement WHERE Type = 3040"), Is.EqualTo("1/1"));
            Assert.That(new Config(_database).getValue("ComplianceTesting.SourcetestMeasurement", ""), Is.EqualTo("1"));
        }

        [Test]
        public void DownloadStoresTheCheckedProtocol()
        {
            // Set only for this test and cleared in finally, so no later test in the same process
            // sees it.
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_350_COMPLIANCE", "1");
            try
            {
                SelectSystem();
                Assert.That(_form.ActivateModul((int)Obbera.Modul.ModulIndex.DownloadMeasureData), Is.True);
                Pump(500);
                ListView list = Find<ListView>(_form.ModulPanel, l => true);
                // Two protocols must be listed; checking the second and downloading must store
                // just that one, since group_concat over all rows gives a single entry.
                Assert.That(list.Items.Count, Is.EqualTo(2));
                list.Items[1].Checked = true;
                Find<Button>(_form.ModulPanel, b => b.Text == "Download").PerformClick();
                Assert.That(Scalar("SELECT group_concat(Type || '/' || SystemID || '/' || Remark) FROM Measurement"), Is.EqualTo("3040/1/obbera 350 3501000123"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBBERA_STANDIN_350_COMPLIANCE", null);
            }
        }

        // a stability or linearity test of our own values (a calibration run's protocol: the phase, then O2 and CO each minute) is listed under
        // its type and its report, through the templates a new data folder brings, shows them and no mean, deviation or decision (always "-":
        // only a source test's protocol has them)
        [TestCase("3047", "Stability test")]
        [TestCase("3046", "Linearity test")]
        public void ReportOfACalibrationTestIsSavedAsPdfWithItsValues(string type, string name)
        {
            SelectSystem();
            DateTime start = DateTime.Today.AddHours(9);
            // Protocol times use the invariant culture's general format; MeasureTime below uses
            // the current en-US culture instead.
            Func<int, string> at = minutes => start.AddMinutes(minutes).ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            FieldList fields = new FieldList();
            fields.AddField("MeasurementID", "1");
            fields.AddField("SystemID", "1");
            fields.AddField("Type", type);
            fields.AddField("MeasureTime", start.ToString("G"));
            // Two minute rows: O2 3.25 and 3.75, CO 101 and 97; the PDF text must show each of
            // them and the serial number.
            new Measurement(_database).Insert(fields, "<MeasProtocol><Instrument>obbera 350</Instrument><SerialNumber>3501000123</SerialNumber><StartTime>" + at(0) + "</StartTime>"
                + "<ChannelInfo1><Unit>Phase</Unit></ChannelInfo1><ChannelInfo2><Unit>% O2</Unit></ChannelInfo2><ChannelInfo3><Unit>ppm CO</Unit></ChannelInfo3>"
                + "<M1><Time>" + at(1) + "</Time><Ch1>Test</Ch1><Ch2>3.25</Ch2><Ch3>101</Ch3></M1><M2><Time>" + at(2) + "</Time><Ch1>Test</Ch1><Ch2>3.75</Ch2><Ch3>97</Ch3></M2></MeasProtocol>");
            Assert.That(_form.ActivateModul((int)Obbera.Modul.ModulIndex.Report), Is.True);
            ComboBox typeList = Find<ComboBox>(_form.ModulPanel, c => c.Items.Contains(name));
            typeList.SelectedItem = name;
            Assert.That(Find<CheckBox>(_form.ModulPanel, c => c.Text == "Stability test").Checked, Is.True, "listing the tests chooses none");
            // No bias test is stored, so choosing it must remove the Report tab; choosing the
            // calibration type again brings back its single row.
            typeList.SelectedItem = "Bias test";
            TabControl tabs = Find<TabControl>(_form.ModulPanel, t => true);
            Assert.That(tabs.TabPages.Cast<TabPage>().Select(t => t.Text), Has.No.Member("Report"), "no bias test, no report");
            typeList.SelectedItem = name;
            DataGridView list = Find<DataGridView>(_form.ModulPanel, g => g.Visible && g.RowCount == 1);
            list.Rows[0].Selected = true;
            // The last tab is taken to be the report page.
            tabs.SelectedIndex = tabs.TabPages.Count - 1;
            // The path both names the PDF for the save dialog and is checked afterwards; finally
            // clears s_saveAs so later dialogs are closed again.
            string pdf = s_saveAs = Path.Combine(_database.Directory, "report.pdf");
            try
            {
                Find<Button>(_form.ModulPanel, b => b.Text == "Save as PDF").PerformClick();
            }
            finally
            {
                s_saveAs = null;
            }
            // The test needs pdftotext on the PATH; WaitForExit makes sure report.txt is written
            // before it is read.
            System.Diagnostics.Process.Start("pdftotext", pdf + " " + Path.Combine(_database.Directory, "report.txt")).WaitForExit();
            Assert.That(File.ReadAllText(Path.Combine(_database.Directory, "report.txt")), Does.Contain(name).And.Contain("3501000123").And.Contain("3.25").And.Contain("101").And.Contain("3.75").And.Contain("97")
                .And.Not.Contain("Mean").And.Not.Contain("Deviation").And.Not.Contain("Decision"));
        }

        [Test]
        public void ReportShowsItsSelectPageInsideItsTabs()
        {
            Assert.That(_form.ActivateModul((int)Obbera.Modul.ModulIndex.Report), Is.True);
            Application.DoEvents();
            TabControl tabs = Find<TabControl>(_form.ModulPanel, t => true);
            // The first page's top-left corner on screen must lie inside the tab control's client
            // area, so the select page sits within the tabs.
            Assert.That(tabs.RectangleToScreen(tabs.ClientRectangle).Contains(tabs.TabPages[0].PointToScreen(System.Drawing.Point.Empty)), Is.True);
        }

        /// <summary>
        /// Controls[1], [5] and [9] are the actual-value boxes of the first, second and third
        /// instance, four controls apart in the shared panel. Span: 205 against 200 is 2.5 % off
        /// and fails the 2 % limit, while 204 is exactly 2 % and passes, so the limit is inclusive.
        /// </summary>
        [Test]
        public void ManualInputMarksSpanAndZeroOutsideTheirLimits()
        {
            Panel panel = new Panel();
            ExpectedAndActualValue span = new ExpectedAndActualValue("CO", ElnoRex.Einheit.ppm, panel, new FloatAttribute(2f, "SpanCO"));
            span.Expected = 200f;
            panel.Controls[1].Text = "205";
            Assert.That(span.IsValueInRange, Is.False, "span: 2.5 % off, limit 2 %");
            panel.Controls[1].Text = "204";
            Assert.That(span.IsValueInRange, Is.True);
            // The extra true argument makes the check absolute: 0.6 exceeds 0.5 and 0.4 does not.
            // Without that argument, as for zero CO below, any nonzero reading against an expected
            // 0 fails.
            ExpectedAndActualValue zero = new ExpectedAndActualValue("O2", ElnoRex.Einheit.Prozent, panel, new FloatAttribute(0.5f, "ZeroO2"), true);
            zero.Expected = 0f;
            panel.Controls[5].Text = "0.6";
            Assert.That(zero.IsValueInRange, Is.False, "zero O2: absolute 0.6 against 0.5");
            panel.Controls[5].Text = "0.4";
            Assert.That(zero.IsValueInRange, Is.True);
            ExpectedAndActualValue zeroCO = new ExpectedAndActualValue("CO", ElnoRex.Einheit.ppm, panel, new FloatAttribute(5f, "ZeroCO"));
            zeroCO.Expected = 0f;
            panel.Controls[9].Text = "0.1";
            Assert.That(zeroCO.IsValueInRange, Is.False, "relative against an expected 0: any reading fails");
        }

        // the page's averaging as its timer runs it each second (work, then completion), here on the test's thread
        private static void Recalculate(object page)
        {
            var work = new System.ComponentModel.DoWorkEventArgs(null);
            Private(page, "WorkerAverageDoWork", null, work);
            // DoWork's Result is handed to the completed handler, as a BackgroundWorker would do,
            // with no error and no cancellation.
            Private(page, "WorkerAverageRunWorkerCompleted", null, new System.ComponentModel.RunWorkerCompletedEventArgs(work.Result, null, false));
        }

        /// <summary>
        /// Returns the value of a non-public instance field when one has that name, else invokes
        /// the non-public instance method with args and returns its result. Private members of base
        /// classes are not found this way. A name that is neither makes GetMethod give null, so
        /// Invoke throws NullReferenceException.
        /// </summary>
        private static object Private(object owner, string name, params object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            FieldInfo field = owner.GetType().GetField(name, flags);
            return field != null ? field.GetValue(owner) : owner.GetType().GetMethod(name, flags).Invoke(owner, args);
        }

        // the timed page checks interference only where the module's stored settings show its column;
        // PreCalibration, the one module that shows it itself, judges span and zero only (measure type 3041)
        [Test]
        public void InterferenceLimitMarksTheRelativeDeviation()
        {
            CalibrationSettings settings = new CalibrationSettings();
            // All interference attributes are switched on, the relative CO limit is set to 5 %,
            // and the result is stored under the Linearity settings key before the module opens.
            settings.AllInterferenceTestAttributesUsed();
            settings.RelMaxCoInterferenceAttribute.Value = 5f;
            new Config(_database).setValueLong("LinearityCalibrationSetting", settings.SerializeXml());
            _form.ActivateModul((int)Obbera.Modul.ModulIndex.Linearity);
            object page = Private(_form.ActiveModul, "_tabTest");
            ((CheckBox)((System.Collections.IDictionary)Private(page, "_configCheckboxs"))["InterferenceCO"]).Checked = true;
            TextBox result = (TextBox)((System.Collections.IDictionary)Private(page, "_resultTextBoxs"))["CODevRel"];
            MeasureDataColumnInfo co = ((MeasureDataManager)Private(page, "_measureDataManager")).CO;
            co.AddValue(true, 98f, 1);
            // With 98 and 102, the mean is 100 and the largest deviation is 2, so 2.0 % is within
            // 5 %.
            co.AddValue(true, 102f, 1);
            Private(page, "UpdateResultsInToolbar");
            Assert.That(result.Text + " " + result.BackColor.Name, Is.EqualTo("2.0 " + ComplianceColor.ResultOk.Name));
            // With 90 added, the mean is 290 / 3 = 96.67, the largest deviation is 6.67 and 6.67 /
            // 96.67 = 6.9 %, which is above 5 %.
            co.AddValue(true, 90f, 1);
            Private(page, "UpdateResultsInToolbar");
            Assert.That(result.Text + " " + result.BackColor.Name, Is.EqualTo("6.9 " + ComplianceColor.ResultNotOk.Name), "6.7 from a mean of 96.7 against 5 %");
        }

        // rows as the page's timer adds them (test rows come after a ramp-up of at least a minute)
        [Test]
        public void SourceTestDecidesPerChannelOnTheTestRows()
        {
            SelectSystem();
            _form.ActivateModul((int)Obbera.Modul.ModulIndex.SourceTest);
            Pump(300); // the module connects to the analyser on its first timer tick (its timer would tick in a later test)
            object page = Private(_form.ActiveModul, "_tabMeasurement");
            MeasureData data = (MeasureData)Private(page, "_measureData");
            var worker = (System.ComponentModel.BackgroundWorker)Private(page, "_workerAverage");
            for (int i = 0; i < 250 && worker.IsBusy; i++) Pump(20); // the averaging that opening started reads the grid: let it end first
            // Only Test rows count. The ramp-up row's 20.90 % O2 would otherwise pull the O2 mean
            // far from the test rows.
            Private(page, "AddRow", "Ramp up", "0:30", "20.90", "0", "0", "0.0", "87.5", "0.95");
            Private(page, "AddRow", "Test", "1:00", "3.00", "100", "50", "10.0", "87.5", "0.95");
            Private(page, "AddRow", "Test", "1:10", "3.20", "101", "50", "10.0", "87.5", "0.95");
            Recalculate(page);
            Assert.That(data.DecisionO2 + "/" + data.DecisionCO, Is.EqualTo("Yes/Yes"), "the ramp-up row does not count");
            // O2 becomes 3.00, 3.20 and 4.00, with mean 3.4 and deviation 0.6, that is 17.6 %. CO
            // becomes 100, 101 and 110, with mean 103.67 and deviation 6.33, that is 6.1 %. The
            // unchanged third reading column still decides Yes.
            Private(page, "AddRow", "Test", "1:20", "4.00", "110", "50", "10.0", "87.5", "0.95");
            Recalculate(page);
            Assert.That(data.DecisionO2 + "/" + data.DecisionCO + "/" + data.DecisionNO, Is.EqualTo("No/No/Yes"), "O2 0.6 (17.6 %), CO 6.3 ppm (6.1 %)");
        }

        [Test]
        public void CalculatorCorrectsBiasAndConvertsToPoundsPerMMBtu()
        {
            Calculator calculator = new Calculator { C_A_O2 = 3.1f, C_P0_O2 = 0.1f, C_S_O2 = 10f, C_PS_O2 = 10.1f, C_A_CO = 105f, C_P0_CO = 5f, C_S_CO = 200f, C_PS_CO = 205f, F = 10000f, EquipmentType = ElnoRex.EquipmentType.emission350 };
            calculator.DoCalculations();
            // The expected values fit (3.1 - 0.1) x 10 / (10.1 - 0.1) = 3.0 for O2 and (105 - 5) x
            // 200 / (205 - 5) = 100 for CO.
            Assert.That(calculator.C_GAS_O2_String, Is.EqualTo("3.0"));
            Assert.That(calculator.C_GAS_CO_String, Is.EqualTo("100"));
            // The formula works out to 100 x 7.27e-8 x 10000 x 20.9 / 17.9 = 0.0849, which is
            // shown with one decimal as 0.1.
            Assert.That(calculator.CO_LB_MMBTU_String, Is.EqualTo("0.1"), "100 ppm x 7.27e-8 x 10000 x 20.9 / (20.9 - 3)");
            calculator = new Calculator { C_A_O2 = 21f, C_A_CO = 100f, F = 10000f, EquipmentType = ElnoRex.EquipmentType.emission350 };
            calculator.DoCalculations();
            Assert.That(calculator.CO_LB_MMBTU_String, Is.EqualTo("-"), "no conversion at 20.9 % O2 or more");
        }

        [Test]
        public void ColumnInfoMeanAndDeviations()
        {
            MeasureDataColumnInfo info = new MeasureDataColumnInfo(4, "Label.CO.Text", ElnoRex.Einheit.ppm);
            // With no values, there is no relative deviation.
            Assert.That(info.RelativeSingleValueDeviation(), Is.Null);
            info.AddValue(true, 98f, 1);
            info.AddValue(true, 102f, 1);
            // A value added with false is left out, so 500 changes neither the mean nor the
            // deviations.
            info.AddValue(false, 500f, 1);
            Assert.That(info.MeanAverage, Is.EqualTo(100f));
            Assert.That(info.MaxSingleValueDeviation, Is.EqualTo(2f));
            Assert.That(info.RelativeSingleValueDeviation(), Is.EqualTo(2f));
            // Adding -400 gives a mean of (98 + 102 - 400) / 3 = -66.7 and a deviation of 333.3,
            // about 500 %, so the result is null.
            info.AddValue(true, -400f, 2);
            Assert.That(info.RelativeSingleValueDeviation(), Is.Null, "above 100 % is not reported");
        }

        // a protocol stored with fewer channels (here phase and O2) leaves the other cells empty
        [Test]
        public void MeasureDataWithFewerChannelsIsWrittenAgain()
        {
            MeasureData data = new MeasureData();
            data.FromXml("<MeasProtocol><StartTime>01/02/2026 10:00:00</StartTime><ChannelInfo1><Unit>Phase</Unit></ChannelInfo1><ChannelInfo2><Unit>%</Unit><Name>O2</Name></ChannelInfo2>"
                + "<M1><Time>01/02/2026 10:01:00</Time><Ch1>Test</Ch1><Ch2>3.5</Ch2></M1></MeasProtocol>");
            MeasureData again = new MeasureData();
            // Written out with ToXml and read back, the single row and its cell at column index 2
            // must survive unchanged.
            again.FromXml(data.ToXml());
            Assert.That(again.Data.Rows.Count, Is.EqualTo(1));
            Assert.That(again.Data.Rows[0][2], Is.EqualTo(data.Data.Rows[0][2]));
        }

        [Test]
        public void CalibrationLimitKeepsItsValueOnInvalidInput()
        {
            _form.ActivateModul((int)Obbera.Modul.ModulIndex.Linearity);
            object page = Private(_form.ActiveModul, "_tabSettings");
            ((TextBox)((System.Collections.IDictionary)Private(page, "_textBoxs"))["Label.MaxCoSpan.Text"]).Text = "";
            CalibrationSettings settings = (CalibrationSettings)Private(page, "_calibrationSettings");
            Assert.That(settings.RelMaxCoSpanAttribute.Value, Is.EqualTo(2.5f), "an empty box keeps the limit");
            // AbsMaxO2 has no box on this page, so nothing ever sets it.
            Assert.That(settings.AbsMaxO2Attribute.HasValue, Is.False, "a limit without a box stays unset");
        }
    }
}
