/*
 * Drives the instrument modules of a MainForm end to end under NUnit. Each test writes settings
 * through Config into a fresh database, opens the form and activates a module by its index, then
 * reaches private fields and handlers by reflection through Get and Call. CloseMessageBoxes
 * answers modal boxes and list dialogs on Application.Idle, records their texts in m_shown and
 * picks m_pick where a list is offered. Pump finishes background work by running the queued posts
 * of s_posts and the message loop until a condition holds or ten seconds pass. Tests that talk to
 * instruments set the variables of UsbStandIns first and clear them in finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComSoft;
using DalmeRex;
using NUnit.Framework;
using SydaTia;

namespace Tests
{
    // 020 instrument modules as the main window joins them: logger programmes (2010) and the 314 configuration (3240).
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class InstrumentModulTests
    {
        /// <summary>
        /// Opened anew for every test in SetUp; every Config, Customer, HeatingSystem and
        /// Measurement a test builds uses it, so the form and the assertions see the same rows.
        /// </summary>
        Database m_database;
        /// <summary>
        /// Texts of the modal forms in the order CloseMessageBoxes met them; failing assertions
        /// join them into their message.
        /// </summary>
        List<string> m_shown = new List<string>();
        /// <summary>
        /// Reset to null by SetUp; a test sets it before the action that opens the dialog, because
        /// the answer is only given on the next idle.
        /// </summary>
        string m_pick;  // the value chosen in a list dialog (none: the dialog is closed)

        [SetUp]
        public void SetUp()
        {
            // The temp path plus a GUID in "N" format (32 hex digits, no hyphens) gives each test
            // its own database location, so no test sees another's rows or XML files.
            m_database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "InstrumentModulTests-" + Guid.NewGuid().ToString("N")));
            m_shown.Clear();
            m_pick = null;
            // With AutoInstall off, creating the form's controls does not replace the context set
            // on the next line, so posts from the modules' background workers land in s_posts and
            // run only inside Pump.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            System.Threading.SynchronizationContext.SetSynchronizationContext(s_posts);
            // Application.Idle is static, so the handler added here must be removed in TearDown or
            // it would keep answering dialogs for later tests with this instance's fields.
            Application.Idle += CloseMessageBoxes;
        }

        /// <summary>
        /// Pairs with the += in SetUp; the 175 test swaps in its own handler and restores this one
        /// in finally, so this removal still finds it.
        /// </summary>
        [TearDown]
        public void TearDown() { Application.Idle -= CloseMessageBoxes; }

        // answers the modal message boxes with their default button and keeps their texts
        void CloseMessageBoxes(object sender, EventArgs e)
        {
            // ToList takes a snapshot because pressing a button or closing a form changes
            // Application.OpenForms during the loop; only modal forms are answered, so the main
            // window stays open.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // A box that keeps its text in a private field named msgbox_text yields that text;
                // any other modal form is recorded as the texts of all its controls joined by
                // spaces.
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                m_shown.Add(text != null ? (string)text.GetValue(form) : string.Join(" ", All(form).Select(c => c.Text)));
                // Only the first combo box and the first list view without check boxes serve as
                // the list of a dialog.
                ComboBox list = All(form).OfType<ComboBox>().FirstOrDefault();
                ListView rows = All(form).OfType<ListView>().FirstOrDefault(l => !l.CheckBoxes);
                if (list != null && m_pick != null) list.SelectedItem = m_pick;
                // First throws when no row has a cell whose text equals m_pick, so a wrong pick
                // fails the test at once.
                if (rows != null && m_pick != null)
                    rows.Items.Cast<ListViewItem>().First(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(c => c.Text == m_pick)).Selected = true;
                // The button is matched by its text with the & of its access key removed: OK when
                // the dialog has a combo box, list view or list box and m_pick is set, else Yes.
                // Example: a question box with no list gets Yes; a list dialog with m_pick null
                // also looks for Yes and, lacking one, is closed.
                Button yes = All(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == ((list ?? rows ?? (Control)All(form).OfType<ListBox>().FirstOrDefault()) != null && m_pick != null ? "OK" : "Yes"));
                // A form without the wanted button is closed, as if by its close box.
                if (yes != null) yes.PerformClick(); else form.Close();
            }
        }

        /// <summary>
        /// Depth first, with each control before its children, so FirstOrDefault finds the
        /// outermost matching control of a form.
        /// </summary>
        static IEnumerable<Control> All(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (Control c in All(child)) yield return c;
            }
        }

        /// <summary>
        /// Walks up the base types because GetField with NonPublic does not return private fields
        /// declared on a base class. If no class in the chain declares the name, type becomes null
        /// and the loop throws.
        /// </summary>
        static T Get<T>(object o, string name)
        {
            Type type = o.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null) type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Finds the private instance method the same way as Get; args must match its parameters in
        /// count and type, and a name with several overloads makes GetMethod throw
        /// AmbiguousMatchException.
        /// </summary>
        static object Call(object o, string name, params object[] args)
        {
            Type type = o.GetType();
            while (type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance) == null) type = type.BaseType;
            return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// The settings are written to the database before the form is built, so the form and its
        /// modules find them when they start; the Config object itself is not kept.
        /// </summary>
        MainForm Start(ProgramType programType, Action<Config> setup)
        {
            Config config = new Config(m_database);
            setup(config);
            MainForm form = Quiet.MainForm(m_database, programType);
            form.Show();
            return form;
        }

        // a user measure type 10000 "Dust" and the programme tabs of DefinePgm activated for it
        object StartDefinePgm(MainForm form, string tabClass)
        {
            // Single fails unless exactly one module has index 2010; the user type 10000 that
            // UserMeasType created is set on it before ActivateModul.
            Obbera.Modul.Interface modul = form.Moduls.Single(m => m.GetIndex() == 2010);
            modul.SetActualMeasureType(10000);
            Assert.That(form.ActivateModul(2010), Is.True);
            // The tab is found by the runtime class name of the object in the private list
            // m_tabPages; the cast to UltraTab then selects it on its own tab control so that its
            // page is shown.
            object tab = Get<ArrayList>(modul, "m_tabPages").Cast<object>().Single(t => t.GetType().Name == tabClass);
            ((Infragistics.Win.UltraWinTabControl.UltraTab)tab).TabControl.SelectedTab = (Infragistics.Win.UltraWinTabControl.UltraTab)tab;
            return tab;
        }

        static void UserMeasType(Config config)
        {
            // NextNumber 10001 is one above the single user type 10000 named Dust, which every
            // programme test uses as its measure type.
            config.setValueMachine("UserMeasType.NextNumber", "10001");
            config.setValueMachine("UserMeasType.10000", "Dust");
        }

        [Test]
        public void DefinePgmSavesOnlineProgrammeAndReadsItBack()
        {
            using (MainForm form = Start(ProgramType.Materialflow, c => { c.IsObbera350 = true; UserMeasType(c); }))
            {
                object tab = StartDefinePgm(form, "TabOnline");
                // Indexes 0 and 1 are the first two phases of the online programme; only phase 1's
                // duration 30 and its combo index 1 are checked after reloading.
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[0].Value = 5;
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[1].Value = 30;
                Get<ComboBox[]>(tab, "m_comboPhase")[1].SelectedIndex = 1;
                // SaveMask is private and returns true when the entries pass its checks; the XML
                // is then read through a new Config on the same database.
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.True);
                string xml = new Config(m_database).getValueLongMachine("UserMeasPgm.Online.10000", string.Empty);
                StringAssert.Contains("<Duration>30</Duration>", xml);

                // Leaving for module 1 and activating 2010 again makes the tab load the stored
                // programme. If the program type has no module 1 the assertion still holds, and
                // StartDefinePgm activates 2010 in any case.
                Assert.That(form.ActivateModul(1) || form.Moduls.All(m => m.GetIndex() != 1), Is.True);
                tab = StartDefinePgm(form, "TabOnline");
                Assert.That(Get<NumericUpDown[]>(tab, "m_upDownDuration")[1].Value, Is.EqualTo(30));
                Assert.That(Get<ComboBox[]>(tab, "m_comboPhase")[1].SelectedIndex, Is.EqualTo(1));
                form.Close();
            }
        }

        // Manage measure types (2000) sends the chosen type and links on to its logger programme (2010); back there its tab shows the programme
        // of the 330 and the 350 that are on under the instrument's name (the 350's too, with the 330 on; none of the 350-2010, whose programme it cannot read)
        [Test]
        public void ManageMeasureTypesLinksToTheLoggerProgrammeOfTheChosenType()
        {
            using (MainForm form = Start(ProgramType.ProgramLoggerEvaluation, c => { c.IsObbera330 = true; c.IsObbera350 = true; c.IsObbera350_2010 = true; UserMeasType(c); }))
            {
                Assert.That(form.ActivateModul(2000), Is.True);
                Obbera.Modul.Interface types = form.ActiveModul;
                // Single fails unless exactly one row of the type list is named Dust, the user
                // type from UserMeasType.
                Get<ListView>(types, "m_dataListSelect").Items.Cast<ListViewItem>().Single(i => i.Text == "Dust").Selected = true;
                // The edit button hands the selected type on to module 2010 and activates it,
                // which the next assertion checks.
                Get<Button>(types, "m_buttonEditLoggerProgramm").PerformClick();
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo(2010));
                object tab = Get<ArrayList>(form.ActiveModul, "m_tabPages").Cast<object>().Single(t => t.GetType().Name == "TabLogger350");
                ((Infragistics.Win.UltraWinTabControl.UltraTab)tab).TabControl.SelectedTab = (Infragistics.Win.UltraWinTabControl.UltraTab)tab;
                Get<NumericUpDown>(tab, "m_updownCycle").Value = 30;
                // m_shown is joined into the failure message, so a refused save shows the texts of
                // its boxes.
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.True, string.Join(" / ", m_shown));

                Assert.That(form.ActivateModul(2000), Is.True);
                // Selecting the row again and then the logger programme tab fills the display list
                // for Dust before GetLines reads it.
                Get<ListView>(types, "m_dataListSelect").Items.Cast<ListViewItem>().Single(i => i.Text == "Dust").Selected = true;
                Get<Infragistics.Win.UltraWinTabControl.UltraTabPageControl>(types, "m_tabPageLoggerProgramm").Tab.Selected = true;
                string[] lines = Get<Obbera.UI.Controls.TDisplayList>(types, "m_displayLoggerProgramm").GetLines();
                // SkipWhile drops the lines before the heading obbera 350: and keeps the heading,
                // so the checks cover that section and what follows it. Cycle: 30 must be there,
                // and no line may start with obbera 350 (2010).
                Assert.That(lines.SkipWhile(l => l != "obbera 350: "), Does.Contain("Cycle: 30").And.None.StartsWith("obbera 350 (2010)"), string.Join(" / ", lines));
            }
        }

        /// <summary>
        /// Each case pairs a tab class with the Config property that turns on its instrument, the
        /// name of its cycle field and the machine key its programme is saved under; only that one
        /// instrument is on.
        /// </summary>
        [TestCase("TabLogger350", "IsObbera350", "m_updownCycle", "UserMeasPgm.350.10000")]
        [TestCase("TabLogger350_2010", "IsObbera350_2010", "m_updownCycleTime", "UserMeasPgm.350_2010.10000")]
        public void DefinePgmSavesLoggerProgrammeAndReadsItBack(string tabClass, string instrument, string cycleField, string key)
        {
            // The Config property is set by its name through reflection, so one test body serves
            // both instruments.
            using (MainForm form = Start(ProgramType.Materialflow, c => { typeof(Config).GetProperty(instrument).SetValue(c, true); UserMeasType(c); }))
            {
                object tab = StartDefinePgm(form, tabClass);
                Get<NumericUpDown>(tab, "m_updownGastime").Value = 2;
                Get<NumericUpDown>(tab, cycleField).Value = 30;
                Get<ComboBox>(tab, "m_comboStartCondition").SelectedIndex = 1; // by hand
                Get<ComboBox>(tab, "m_comboStopCondition").SelectedIndex = 1; // counts (350), number of cycles (2010)
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.True, string.Join(" / ", m_shown));
                // Here the key only has to be non-empty; the stored values are checked after
                // reloading.
                Assert.That(new Config(m_database).getValueLongMachine(key, string.Empty), Is.Not.Empty);
                // Activating module 1 and then 2010 again reloads the tab, so the values compared
                // are read back from the store rather than those just entered.
                Assert.That(form.ActivateModul(1), Is.True);
                tab = StartDefinePgm(form, tabClass);
                // NumericUpDown.Value is a decimal, hence 2m and 30m; the combo indexes are
                // compared as a pair.
                Assert.That(new[] { Get<NumericUpDown>(tab, "m_updownGastime").Value, Get<NumericUpDown>(tab, cycleField).Value }, Is.EqualTo(new[] { 2m, 30m }));
                Assert.That(new[] { Get<ComboBox>(tab, "m_comboStartCondition").SelectedIndex, Get<ComboBox>(tab, "m_comboStopCondition").SelectedIndex }, Is.EqualTo(new[] { 1, 1 }));
            }
        }

        [Test]
        public void DefinePgmSaves335ProgrammeAndReadsItBack()
        {
            using (MainForm form = Start(ProgramType.Materialflow, c => { c.IsObbera330 = true; UserMeasType(c); }))
            {
                // The 335 tab is filled through its entry mask, using a FieldList of name and
                // value strings rather than single controls.
                FieldList fields = new FieldList();
                fields.AddField("Cycle", "30");
                fields.AddField("Gastime", "2");
                Get<Obbera.UI.Controls.TEntryMask>(StartDefinePgm(form, "TabLogger335"), "m_entryMask").Fill(fields);
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.True, string.Join(" / ", m_shown));
                // The 335 programme is stored under UserMeasPgm.10000, with no instrument name in
                // the key.
                StringAssert.Contains("<Gastime>2</Gastime>", new Config(m_database).getValueLongMachine("UserMeasPgm.10000", string.Empty));
                Assert.That(form.ActivateModul(1), Is.True);
                fields = new FieldList();
                // Read copies the mask's entries into an empty FieldList, so the values come back
                // as the strings that were filled in.
                Get<Obbera.UI.Controls.TEntryMask>(StartDefinePgm(form, "TabLogger335"), "m_entryMask").Read(fields);
                Assert.That(new[] { fields.GetField("Cycle"), fields.GetField("Gastime") }, Is.EqualTo(new[] { "30", "2" }));
            }
        }

        /// <summary>
        /// Each case gives the phase index, the first duration in minutes that is refused and the
        /// number of its error text: phase 0 accepts 240 and refuses 241, phase 1 accepts 1440 and
        /// refuses 1441.
        /// </summary>
        [TestCase(0, 241, "17029")]
        [TestCase(1, 1441, "17030")]
        public void OnlinePhaseLongerThanItsLimitIsRefused(int phase, int minutes, string error)
        {
            using (MainForm form = Start(ProgramType.Materialflow, c => { c.IsObbera350 = true; UserMeasType(c); }))
            {
                object tab = StartDefinePgm(form, "TabOnline");
                Get<ComboBox[]>(tab, "m_comboPhase")[0].SelectedIndex = phase;
                // minutes - 1 is the longest duration still accepted, so the two saves pin the
                // limit to a single minute.
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[0].Value = minutes - 1;
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.True);
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[0].Value = minutes;
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.False);
                // The last recorded text must contain the resource text for the error number;
                // int.Parse turns the case string into that number.
                Assert.That(m_shown.Last(), Does.Contain(Obbera.UI.Errors.Error.GetText(Resources, int.Parse(error))));
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[0].Value = 0;
                form.Close();
            }
        }

        /// <summary>
        /// Cases: gas 2 with cycle 10 is accepted, while gas 2 with cycle 120, gas 1 with cycle 10
        /// and gas 241 with cycle 10 are refused. Two minutes are 120 s, the cycle of the second
        /// case.
        /// </summary>
        [TestCase(2, 10, true)]
        [TestCase(2, 120, false)]
        [TestCase(1, 10, false)]
        [TestCase(241, 10, false)]
        public void Logger350GasTimeAndCycleLimits(int gasMinutes, int cycleSeconds, bool accepted)
        {
            using (MainForm form = Start(ProgramType.Materialflow, c => { c.IsObbera350 = true; UserMeasType(c); }))
            {
                object tab = StartDefinePgm(form, "TabLogger350");
                NumericUpDown gas = Get<NumericUpDown>(tab, "m_updownGastime"), cycle = Get<NumericUpDown>(tab, "m_updownCycle");
                // Widening the ranges keeps NumericUpDown from clamping the values, so the limits
                // under test are those SaveMask checks, not those of the controls.
                gas.Minimum = cycle.Minimum = 0;
                gas.Maximum = cycle.Maximum = 10000;
                gas.Value = gasMinutes;
                cycle.Value = cycleSeconds;
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.EqualTo(accepted));
                Call(form.ActiveModul, "OnButtonCancel", null, EventArgs.Empty);
                form.Close();
            }
        }

        // 350 (2010): the cycle time (s) must be shorter than the gas time (min); the number of cycles plays no part
        [Test]
        public void Logger350_2010CycleTimeShorterThanGasTime()
        {
            using (MainForm form = Start(ProgramType.Materialflow, c => { c.IsObbera350_2010 = true; UserMeasType(c); }))
            {
                object tab = StartDefinePgm(form, "TabLogger350_2010");
                // A gas time of 1 min is 60 s, so a cycle time of 120 s is refused. With 2 min
                // (120 s), a cycle of 30 s passes even with 120 cycles.
                Get<NumericUpDown>(tab, "m_updownGastime").Value = 1;
                Get<NumericUpDown>(tab, "m_updownCycles").Value = 1;
                Get<NumericUpDown>(tab, "m_updownCycleTime").Value = 120;
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.False);
                Get<NumericUpDown>(tab, "m_updownGastime").Value = 2;
                Get<NumericUpDown>(tab, "m_updownCycles").Value = 120;
                Get<NumericUpDown>(tab, "m_updownCycleTime").Value = 30;
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.True, string.Join(" / ", m_shown));
                form.Close();
            }
        }

        // BackgroundWorker completions of the module, run on the test thread (Mono posts WinForms' context to the first UI thread)
        class Posts : System.Threading.SynchronizationContext
        {
            /// <summary>
            /// Concurrent because background workers post from their own threads while Pump takes
            /// the actions on the test thread.
            /// </summary>
            public readonly System.Collections.Concurrent.ConcurrentQueue<Action> Queue = new System.Collections.Concurrent.ConcurrentQueue<Action>();
            /// <summary>
            /// Only Post is overridden: posts wait in the queue until Pump runs them, while Send
            /// keeps the base behaviour of calling the delegate at once on the calling thread.
            /// </summary>
            public override void Post(System.Threading.SendOrPostCallback d, object state) => Queue.Enqueue(() => d(state));
        }
        /// <summary>
        /// One instance serves every test and is set as the context in each SetUp; posts a test
        /// leaves behind stay queued and run in the next Pump.
        /// </summary>
        static readonly Posts s_posts = new Posts();

        static void Pump(Func<bool> done)
        {
            // done is checked first: when it already holds, the end time is now and the body never
            // runs. Otherwise the loop runs for up to ten seconds and sleeps 20 ms after each
            // round. A timeout is not reported here; the assertions after the call fail instead.
            for (DateTime end = DateTime.Now.AddSeconds(done() ? 0 : 10); !done() && DateTime.Now < end; System.Threading.Thread.Sleep(20))
            {
                // DoEvents handles window messages and raises Idle, so CloseMessageBoxes answers
                // pending boxes; then every queued post runs on this thread, including any that
                // these actions enqueue.
                Application.DoEvents();
                while (s_posts.Queue.TryDequeue(out Action action)) action();
            }
        }

        /// <summary>
        /// Returns the first table of the result; callers read its columns by index or by name.
        /// </summary>
        static DataTable Rows(Database db, string sql) => db.FillDataSet(sql).Tables[0];

        /// <summary>
        /// Each case gives a read module index, the Config property of its instrument and the
        /// program type the form starts with; every case expects two protocols, read into one new
        /// location.
        /// </summary>
        [TestCase(3052, "IsObbera312", ProgramType.ObberaComSoft)]
        [TestCase(4120, "IsObbera560", ProgramType.ObberaComSoft)]
        [TestCase(3182, "IsObbera324", ProgramType.Measure)]
        [TestCase(3304, "IsObbera330", ProgramType.ObberaComSoft)]
        [TestCase(3161, "IsObbera320", ProgramType.Measure)]
        [TestCase(3382, "IsObbera330_380", ProgramType.ReadProgram)]
        public void ReadDeviceReadsTwoProtocolsIntoNewLocations(int index, string instrument, ProgramType programType)
        {
            // IsObbera330_380_Allowed is set in every case beside the instrument's own property.
            using (MainForm form = Start(programType, c => { typeof(Config).GetProperty(instrument).SetValue(c, true); c.IsObbera330_380_Allowed = true; }))
            {
                ListView list = ReadList(form, index);
                Assert.That(list.Items.Count, Is.EqualTo(2));
                foreach (ListViewItem item in list.Items) item.Checked = true;
                Call(form.ActiveModul, "OnButtonReadSelectedClicked", form, EventArgs.Empty);
                // Column 14 of each row holds its read state; the wait ends when no row says Not
                // read any more, or after ten seconds.
                Pump(() => list.Items.Cast<ListViewItem>().All(i => i.SubItems[14].Text != "Not read"));
                // m_pick is null, so the question about a location not in the database was
                // answered Yes and the read went on.
                Assert.That(m_shown, Has.Some.Contains("not in the database"));
                Assert.That(list.Items.Cast<ListViewItem>().Select(i => i.SubItems[14].Text), Has.All.EqualTo("Read"), string.Join(" / ", m_shown));
                // Both protocols end up under a single new system, shown as Boiler.
                Assert.That(Rows(m_database, "SELECT SystemIDShown FROM System").Rows.Cast<DataRow>().Select(r => r[0]), Is.EqualTo(new[] { "Boiler" }));
                // There must be one M*.XML file in the database directory per Measurement row, and
                // at least one row.
                Assert.That(Directory.GetFiles(m_database.Directory, "M*.XML").Length, Is.EqualTo(Rows(m_database, "SELECT * FROM Measurement").Rows.Count).And.GreaterThan(0));
                form.Close();
            }
        }

        [TestCase("0", true)]
        [TestCase("2", false)]
        public void Read320OffersTheMemoryStickModeOnlyOverUsb(string connection, bool offered)
        {
            // The Obbera320.Connection value is stored as a string: 0 leaves the memory stick
            // button enabled and 2 disables it.
            using (MainForm form = Start(ProgramType.Measure, c => { c.IsObbera320 = true; c.setValue("Obbera320.Connection", connection); }))
            {
                ReadList(form, 3161);
                Assert.That(Get<Obbera.UI.Controls.TButtonX>(form.ActiveModul, "m_buttonEnableMSD").Enabled, Is.EqualTo(offered));
                form.Close();
            }
        }

        [Test]
        public void ReadProtocolIsViewedWithItsStartAndValues()
        {
            using (MainForm form = Start(ProgramType.ObberaComSoft, c => c.IsObbera312 = true))
            {
                ListView list = ReadList(form, 3052);
                // Only the first protocol is read, so the Measurement table holds one row, and its
                // ID is handed to view module 230.
                list.Items[0].Checked = true;
                Call(form.ActiveModul, "OnButtonReadSelectedClicked", form, EventArgs.Empty);
                Pump(() => list.Items[0].SubItems[14].Text != "Not read");
                Obbera.Modul.Interface view = form.Moduls.First(m => m.GetIndex() == 230);
                // The measurement is set on module 230 before activating it; the view's start time
                // and table are then read from its private fields.
                view.SetActualMeasurement(Rows(m_database, "SELECT MeasurementID FROM Measurement").Rows[0][0].ToString());
                Assert.That(form.ActivateModul(230), Is.True);
                Assert.That(Get<DateTime>(view, "m_timeStart").Year, Is.EqualTo(2026));
                // The table has a single row whose columns 1 and 2 are joined with a space; 3.2 is
                // formatted N1 in the current culture, so the expected text follows its decimal
                // separator.
                Assert.That(Get<DataTable>(view, "m_dataTable").Rows.Cast<DataRow>().Select(r => r[1] + " " + r[2]), Is.EqualTo(new[] { 3.2.ToString("N1") + " 12" }));
            }
        }

        [Test]
        public void Obbera314ReadProtocolKeepsCheckPressureAndValues()
        {
            // Set before the form starts and cleared in finally, even when an assertion fails, so
            // later tests do not see the variables.
            UsbStandIns("314");
            try
            {
                using (MainForm form = Start(ProgramType.ObberaComSoft, c => { c.IsObbera314 = true; BusAddress(c, Obbera350ConnectionType.USB); }))
                {
                    ListView list = ReadList(form, 3130);
                    list.Items[0].Checked = true;
                    Call(form.ActiveModul, "OnButtonReadSelectedClicked", form, EventArgs.Empty);
                    // The read counts as finished when the module's m_bInTimer flag is false.
                    Pump(() => !Get<bool>(form.ActiveModul, "m_bInTimer"));
                    Obbera.Modul.Interface view = form.Moduls.First(m => m.GetIndex() == 230);
                    view.SetActualMeasurement(Rows(m_database, "SELECT MeasurementID FROM Measurement").Rows[0][0].ToString());
                    Assert.That(form.ActivateModul(230), Is.True, string.Join(" / ", m_shown));
                    // Check pressure 150 and a first value of 150.2, formatted N1 in the current
                    // culture as the table shows it.
                    Assert.That(Get<float>(view, "m_fCheckPressure"), Is.EqualTo(150f));
                    Assert.That(Get<DataTable>(view, "m_dataTable").Rows[0][1], Is.EqualTo(150.2.ToString("N1")));
                }
            }
            finally { UsbStandIns(null); }
        }

        ListView ReadList(MainForm form, int index)
        {
            // Every caller expects exactly two protocols. The wait ends when the list holds two
            // rows and is visible, or after ten seconds, and the list is returned either way.
            Assert.That(form.ActivateModul(index), Is.True);
            ListView list = Get<ListView>(form.ActiveModul, "m_dataListProts");
            Pump(() => list.Items.Count == 2 && list.Visible);
            return list;
        }

        [Test]
        public void ProtocolsSavedAsAChosenLocationGoUnderIt()
        {
            using (MainForm form = Start(ProgramType.ObberaComSoft, c => c.IsObbera312 = true))
            {
                // The system HOUSE-7 exists before the module starts, and m_pick makes
                // CloseMessageBoxes choose it in the location dialog and press OK.
                AddSystems("", "HOUSE-7");
                m_pick = "HOUSE-7";
                ListView list = ReadList(form, 3052);
                foreach (ListViewItem item in list.Items) item.Checked = true;
                Call(form.ActiveModul, "OnButtonSaveAsLocationClicked", form, EventArgs.Empty);
                Pump(() => list.Items.Cast<ListViewItem>().All(i => i.SubItems[14].Text != "Not read"));
                // DISTINCT reduces the measurements' systems; the result must be the single
                // SystemID of the one system in the table.
                Assert.That(Rows(m_database, "SELECT DISTINCT SystemID FROM Measurement").Rows.Cast<DataRow>().Select(r => r[0].ToString()),
                    Is.EqualTo(new[] { Rows(m_database, "SELECT SystemID FROM System").Rows[0][0].ToString() }), string.Join(" / ", m_shown));
                // The two ticked protocols give two measurement rows; the failure message adds
                // each row's read state from column 14.
                Assert.That(Rows(m_database, "SELECT * FROM Measurement").Rows.Count, Is.EqualTo(2), string.Join(" / ", m_shown.Concat(list.Items.Cast<ListViewItem>().Select(i => i.SubItems[14].Text))));
            }
        }

        [Test]
        public void ProtocolsDeletedOneAfterTheOtherAreMarkedAndGone()
        {
            using (MainForm form = Start(ProgramType.ObberaComSoft, c => c.IsObbera312 = true))
            {
                ListView list = ReadList(form, 3052);
                // Round 0 ticks only the first row and round 1 only the second, so each delete
                // handles one protocol; the confirmation is answered Yes.
                for (int i = 0; i < 2; i++)
                {
                    foreach (ListViewItem item in list.Items) item.Checked = item.Index == i;
                    Call(form.ActiveModul, "OnButtonDeleteClicked", form, EventArgs.Empty);
                }
                // Column 6 of both rows shows the deleted mark, and the device object keeps no
                // protocols.
                Assert.That(list.Items.Cast<ListViewItem>().Select(i => i.SubItems[6].Text), Has.All.EqualTo("* Deleted *"));
                Assert.That(Get<ElnoRex.Device>(form.ActiveModul, "m_device").Protocols.Count, Is.EqualTo(0));
            }
        }

        /// <summary>
        /// The 560 loads through module 4110 under ObberaComSoft and the 350 through 3510 under
        /// Materialflow, with the 350 variables of UsbStandIns set for both.
        /// </summary>
        [TestCase(4110, "IsObbera560", ProgramType.ObberaComSoft)]
        [TestCase(3510, "IsObbera350", ProgramType.Materialflow)]
        public void LoadDeviceCutsLongLocationNamesAfterAsking(int index, string instrument, ProgramType programType)
        {
            UsbStandIns("350");
            try
            {
                using (MainForm form = Start(programType, c => { typeof(Config).GetProperty(instrument).SetValue(c, true); c.IsObbera330_380_Allowed = true; }))
                {
                    // The third name has 31 characters; once the question about its length is
                    // answered Yes, it is loaded as its first 20, S2-OF-A-VERY-LONG-LO.
                    ElnoRex.Device device = LoadSystems(form, index, "", "S1", "S2-OF-A-VERY-LONG-LOCATION-NAME");
                    Assert.That(m_shown, Has.Some.Contains("longer than the instrument allows"));
                    Assert.That(device.GetAllLocations().Select(l => l.strLocation), Has.Member("S2-OF-A-VERY-LONG-LO"), string.Join(" / ", m_shown));
                }
            }
            finally { UsbStandIns(null); }
        }

        [Test]
        public void LoadDevice330CutsLongLocationNamesAfterAskingAndShowsTheLoadedLocationsAfterReEntering()
        {
            using (MainForm form = Start(ProgramType.ObberaComSoft, c => c.IsObbera330 = true))
            {
                // HOUSE-9 fits as it is, and the long name is cut as in the test above.
                ElnoRex.Device device = LoadSystems(form, 3302, "", "HOUSE-9", "S2-OF-A-VERY-LONG-LOCATION-NAME");
                Assert.That(m_shown, Has.Some.Contains("longer than the instrument allows"));
                Assert.That(device.GetAllLocations().Select(l => l.strLocation), Has.Member("S2-OF-A-VERY-LONG-LO"), string.Join(" / ", m_shown));
                // Leaving for module 1 and coming back to 3302 reads the instrument's locations
                // again, and the Read table must then hold HOUSE-9.
                Assert.That(form.ActivateModul(1) && form.ActivateModul(3302), Is.True);
                Pump(() => Get<bool>(form.ActiveModul, "m_bLocationsRead"));
                Assert.That(Get<DataSet>(form.ActiveModul, "m_dataSetDevice").Tables["Read"].Rows.Cast<DataRow>().Select(r => r["SystemID"]), Has.Member("HOUSE-9"));
            }
        }

        [Test]
        public void Obbera324LoadsTheTickedSystemAsLocation()
        {
            using (MainForm form = Start(ProgramType.Production, c => c.IsObbera324 = true))
            {
                // Module 3181 under ProgramType.Production loads the ticked system HOUSE-4
                // unchanged, since its name is short.
                ElnoRex.Device device = LoadSystems(form, 3181, "", "HOUSE-4");
                Assert.That(device.GetAllLocations().Select(l => l.strLocation), Has.Member("HOUSE-4"), string.Join(" / ", m_shown));
            }
        }

        [TestCase("Light oil", "Light oil")]
        [TestCase(null, "Wood")]
        public void FuelCheckOffersTheInstrumentsFuelsAndKeepsTheChoice(string pick, string fuelAfter)
        {
            using (MainForm form = Start(ProgramType.ObberaComSoft, c => c.IsObbera330 = true))
            {
                // With Light oil the fuel list dialog gets that choice and OK. With null it has no
                // pick, so it is answered Yes or closed: the location keeps no fuel and the system
                // stays Wood.
                m_pick = pick;
                ElnoRex.Device device = LoadSystems(form, 3302, "Wood", "WOODSTOVE");
                // One of the recorded texts names the system's fuel, Wood.
                Assert.That(m_shown, Has.Some.Contains("Wood"));
                // The cast to IResolveConstraint gives both branches of the conditional the same
                // type.
                Assert.That(device.GetAllLocations().Where(l => l.strLocation == "WOODSTOVE").Select(l => l.Fuel), pick == null ? Is.Empty : (NUnit.Framework.Constraints.IResolveConstraint)Has.Member(pick));
                // The one system's FurnaceFuel holds the choice written back, or Wood when no
                // choice was made.
                Assert.That(Rows(m_database, "SELECT FurnaceFuel FROM System").Rows[0][0], Is.EqualTo(fuelAfter));
            }
        }

        // one customer and system per name, all checked in the load module and added to its instrument
        ElnoRex.Device LoadSystems(MainForm form, int index, string fuel, params string[] names)
        {
            // The systems go into the database before the module is activated.
            AddSystems(fuel, names);
            Assert.That(form.ActivateModul(index), Is.True);
            // m_device is taken before the load and returned, so the caller checks this same
            // device object after OnAddLocationClick.
            ElnoRex.Device device = Get<ElnoRex.Device>(form.ActiveModul, "m_device");
            // Waits for the module's m_bLocationsRead flag before FillLocations runs, then ticks
            // every row of m_dataListPC and adds them with OnAddLocationClick.
            Pump(() => Get<bool>(form.ActiveModul, "m_bLocationsRead"));
            Call(form.ActiveModul, "FillLocations", null, EventArgs.Empty);
            foreach (ListViewItem item in Get<ListView>(form.ActiveModul, "m_dataListPC").Items) item.Checked = true;
            Call(form.ActiveModul, "OnAddLocationClick", null, EventArgs.Empty);
            return device;
        }

        void AddSystems(string fuel, params string[] names)
        {
            Customer customers = new Customer(m_database);
            HeatingSystem systems = new HeatingSystem(m_database);
            foreach (string name in names)
            {
                FieldList customer = new FieldList(), system = new FieldList();
                // The IDs are fetched inside the loop, after the previous inserts, and the
                // customer's ID links the system to it; the shown customer name is K before the
                // system name, e.g. KHOUSE-7.
                customer.AddField("CustomerID", customers.GetNextCustomerID());
                customer.AddField("CustomerIDShown", "K" + name);
                // Customers are inserted with ProgramType.ObberaComSoft, whatever program type the
                // test's form uses.
                customers.Insert(ProgramType.ObberaComSoft, customer);
                system.AddField("SystemID", systems.GetNextSystemID());
                system.AddField("SystemIDShown", name);
                system.AddField("CustomerID", customer.GetField("CustomerID"));
                system.AddField("FurnaceFuel", fuel);
                systems.Insert(system);
            }
        }

        /// <summary>
        /// Cases: an empty fuel with no fuel names on the device counts as available; Oil is among
        /// Gas and Oil, and Wood is not.
        /// </summary>
        [TestCase("", new string[0], true)]
        [TestCase("Oil", new[] { "Gas", "Oil" }, true)]
        [TestCase("Wood", new[] { "Gas", "Oil" }, false)]
        public void FuelIsOnDeviceWhenNamedThereOrNoneKnown(string fuel, string[] onDevice, bool available)
        {
            Obbera.Modul.Instrument.LoadDevice load = new Obbera.Modul.Instrument.LoadDeviceObbera560();
            // The field and the method are looked up on LoadDevice, where they are declared
            // private; GetField and GetMethod on the derived LoadDeviceObbera560 would not return
            // them.
            typeof(Obbera.Modul.Instrument.LoadDevice).GetField("m_strFuelNames", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(load, onDevice);
            Assert.That(typeof(Obbera.Modul.Instrument.LoadDevice).GetMethod("IsFuelAvailableOnDevice", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(load, new object[] { fuel }), Is.EqualTo(available));
        }

        /// <summary>
        /// With equal start times the 350 may combine its protocols, and one minute apart it may
        /// not; the 312 refuses even equal start times.
        /// </summary>
        [TestCase(0, true)]
        [TestCase(1, false)]
        public void Obbera350CombinesOnlyProtocolsStartedTogether(int minutes, bool combined)
        {
            DateTime start = new DateTime(2026, 1, 16, 8, 55, 0);
            object read350 = new Obbera.Modul.Instrument.ReadDeviceObbera350(), read312 = new Obbera.Modul.Instrument.ReadDeviceObbera312();
            Assert.That(Call(read350, "IsCombiningAllowed", start, start.AddMinutes(minutes)), Is.EqualTo(combined));
            Assert.That(Call(read312, "IsCombiningAllowed", start, start), Is.False);
        }

        [TestCase(350, 350, "350")]
        [TestCase(350, 351, "346")]
        public void CombinedMeasurementTakesTheCommonTypeElse346(int type1, int type2, string type)
        {
            // One measurement with type 0 is stored first, so the single Type read afterwards is
            // the one UpdateMeasurementType wrote.
            Measurement measurement = new Measurement(m_database);
            FieldList fields = new FieldList();
            fields.AddField("MeasurementID", measurement.GetNextMeasurementID());
            fields.AddField("SystemID", "1");
            fields.AddField("Type", "0");
            measurement.Insert(fields, string.Empty);
            // ProtocolsCombine is found by name in the assembly of ReadDevice; passing true lets
            // Activator use a non-public constructor.
            Type combine = typeof(Obbera.Modul.Instrument.ReadDevice).Assembly.GetType("Obbera.Modul.Instrument.ProtocolsCombine");
            object c1 = Activator.CreateInstance(combine, true), c2 = Activator.CreateInstance(combine, true);
            combine.GetField("Type").SetValue(c1, type1);
            combine.GetField("Type").SetValue(c2, type2);
            // The static method gets the table object, the first combine, the new measurement ID
            // and the second combine: types 350 and 350 give 350, and 350 and 351 give 346.
            typeof(Obbera.Modul.Instrument.ReadDevice).GetMethod("UpdateMeasurementType", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { measurement, c1, fields.GetField("MeasurementID"), c2 });
            Assert.That(Rows(m_database, "SELECT Type FROM Measurement").Rows[0][0].ToString(), Is.EqualTo(type));
        }

        [Test]
        public void ConfigureDeviceLinkTestReportsAFailedConnection()
        {
            using (MainForm form = Start(ProgramType.ObberaComSoft, c =>
            {
                c.IsObbera314 = true;
                // Connection350 is read, changed and assigned back as a whole, so Config gets the
                // RS232 type; no UsbStandIns variables are set.
                Obbera350Connection connection = c.Connection350;
                connection.Type = Obbera350ConnectionType.RS232;
                c.Connection350 = connection;
            }))
            {
                Assert.That(form.ActivateModul(3240), Is.True);
                // Cleared so that only the texts from the test button are checked, not those shown
                // while the module was activated.
                m_shown.Clear();
                Call(form.ActiveModul, "OnButtonTestClicked", null, EventArgs.Empty);
                Assert.That(m_shown, Has.Some.Contains("connection to the instrument failed"));
                form.Close();
            }
        }

        static void UsbStandIns(string instruments)
        {
            // Null removes a variable, so UsbStandIns(null) clears both; any list also sets the
            // logger variable to 1.
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", instruments);
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_LOGGER", instruments == null ? null : "1");
        }

        static void BusAddress(Config config, Obbera350ConnectionType type)
        {
            // The same read, change and assign back as in the RS232 test, plus bus address 3.
            Obbera350Connection connection = config.Connection350;
            connection.Type = type;
            connection.Address = 3;
            config.Connection350 = connection;
        }

        [Test]
        public void Obbera350ReadCombinesProtocolsStartedTogetherUnderOneSystem()
        {
            UsbStandIns("350");
            try
            {
                // Module 3530 under ProgramType.ReadDevice, with a USB connection at address 3.
                using (MainForm form = Start(ProgramType.ReadDevice, c => { c.IsObbera350 = true; BusAddress(c, Obbera350ConnectionType.USB); }))
                {
                    ListView list = ReadList(form, 3530);
                    foreach (ListViewItem item in list.Items) item.Checked = true;
                    Call(form.ActiveModul, "OnButtonReadSelectedClicked", form, EventArgs.Empty);
                    Pump(() => !Get<bool>(form.ActiveModul, "m_bInTimer"));
                    // The question about protocols measured at the same time was answered Yes, so
                    // the two protocols become one measurement under the single system Boiler
                    // room.
                    Assert.That(m_shown, Has.Some.Contains("measured at the same time"));
                    Assert.That(Rows(m_database, "SELECT SystemIDShown FROM System").Rows.Cast<DataRow>().Select(r => r[0]), Is.EqualTo(new[] { "Boiler room" }));
                    Assert.That(Rows(m_database, "SELECT * FROM Measurement").Rows.Count, Is.EqualTo(1), string.Join(" / ", m_shown));
                }
            }
            finally { UsbStandIns(null); }
        }

        [Test]
        public void Obbera338ReadOverBluetoothSavesEachPowerLevel()
        {
            UsbStandIns("338");
            // The connection info is written to a file in the user's application data folder
            // before the form starts; it is built from the address and serial port service of
            // wcl.StandInstrument.
            new Obbera.Bluetooth.PersistentInformation<Obbera.Bluetooth.ConnectInfo>(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EasySoft2.BtManager.Connection.tmp"))
                .SaveInformation(new Obbera.Bluetooth.ConnectInfo(wcl.StandInstrument.Address, wcl.StandInstrument.SerialPortService, ElnoRex.BluetoothInstrument.StandLogger, "Bluetooth stand-in radio"));
            try
            {
                using (MainForm form = Start(ProgramType.ObberaComSoft, c => c.IsObbera338 = true))
                {
                    ListView list = ReadList(form, 3400);
                    foreach (ListViewItem item in list.Items) item.Checked = true;
                    Call(form.ActiveModul, "OnButtonReadSelectedClicked", form, EventArgs.Empty);
                    Pump(() => !Get<bool>(form.ActiveModul, "m_bInTimer"));
                    // Each of the two protocols is saved under its own system, Level_01 and
                    // Level_02, compared in name order.
                    Assert.That(Rows(m_database, "SELECT SystemIDShown FROM System ORDER BY SystemIDShown").Rows.Cast<DataRow>().Select(r => r[0]), Is.EqualTo(new[] { "Level_01", "Level_02" }), string.Join(" / ", m_shown));
                    Assert.That(Rows(m_database, "SELECT * FROM Measurement").Rows.Count, Is.EqualTo(2));
                    form.Close();
                }
            }
            finally
            {
                // The Bluetooth instance is closed even after a failure, so the next test does not
                // meet the link still open.
                SydaTia.Communication.Bluetooth.Instance.Close();
                UsbStandIns(null);
            }
        }

        [Test]
        public void ReadLoggerAsksForASystemFirstThenListsItsChannels()
        {
            using (MainForm form = Start(ProgramType.Obbera, c => c.IsLogger = true))
            {
                // With no system in the database, the module refuses to open, the form falls back
                // to module 1 and the message asks for a system.
                Assert.That(form.ActivateModul(3210), Is.False);
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo(1));  // it links on to the start page
                Assert.That(m_shown, Has.Some.Contains("Create a system first"));
                AddSystems("", "HOUSE-1");
                // Once HOUSE-1 exists, leaving for module 1 and opening 3210 again succeeds, and
                // m_dataProts lists 13 rows.
                Assert.That(form.ActivateModul(1) && form.ActivateModul(3210), Is.True);
                Assert.That(Get<ListView>(form.ActiveModul, "m_dataProts").Items.Count, Is.EqualTo(13));
            }
        }

        [Test]
        public void ReadLoggerReadsTheChosenBoxProtocolUnderNonameAndDeletesIt()
        {
            // Both 350 and 351 are given in the list of instruments.
            UsbStandIns("350,351");
            try
            {
                using (MainForm form = Start(ProgramType.Obbera, c => { c.IsLogger = true; BusAddress(c, Obbera350ConnectionType.USB); }))
                {
                    AddSystems("", "HOUSE-1");
                    Assert.That(form.ActivateModul(3210), Is.True);
                    // first picks the row that has a cell reading first in the box's protocol
                    // list.
                    m_pick = "first";
                    Call(form.ActiveModul, "OnReadBox", null, EventArgs.Empty);
                    // There must be one measurement, of type 350, under the system shown as
                    // NONAME; the texts must include the question about deleting it on the box,
                    // which was answered Yes.
                    Assert.That(Rows(m_database, "SELECT Type, SystemIDShown FROM Measurement, System WHERE Measurement.SystemID = System.SystemID").Rows.Cast<DataRow>()
                        .Select(r => r[0] + " " + r[1]), Is.EqualTo(new[] { "350 NONAME" }), string.Join(" / ", m_shown));
                    Assert.That(m_shown, Has.Some.Contains("Delete the protocol on the box"));
                }
            }
            finally { UsbStandIns(null); }
        }

        // Start logger (3210) on the 175 stand-in, an H2: named by its type, read, its channels named indoor in the dialog that its type fills, written back and restarted
        [Test]
        public void ReadLoggerStartsThe175AndNamesItsChannelsByItsType()
        {
            // Texts of the enabled radio buttons the channel dialog offers, with * after the
            // checked one.
            List<string> offered = new List<string>();
            Form answered = null; // the dialog stays open until its loop sees the OK: answered once, and no other answer closes it
            // Takes over from CloseMessageBoxes on Idle: an idle with no channel dialog open is
            // passed on to it, and a channel dialog is answered only the first time it is seen, by
            // recording its choices and pressing OK.
            EventHandler channelsDialog = (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.GetType().Name == "CorrectChannelsDialog");
                if (dialog == null) CloseMessageBoxes(sender, e);
                if (dialog == null || dialog == answered) return;
                answered = dialog;
                offered.AddRange(All(dialog).OfType<RadioButton>().Where(r => r.Enabled).Select(r => r.Text + (r.Checked ? "*" : "")));
                All(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            };
            // CloseMessageBoxes comes off first; left attached, it would also answer the modal
            // channel dialog, with Yes or by closing it.
            Application.Idle -= CloseMessageBoxes;
            Application.Idle += channelsDialog;
            UsbStandIns("175");
            try
            {
                // AddSystems runs inside the setup, on the same database, before the form starts;
                // port 64 is also the one the direct Obbera175 below opens.
                using (MainForm form = Start(ProgramType.Obbera, c => { c.IsLogger = true; c.SerialPortLogger = 64; AddSystems("", "HOUSE-1"); }))
                {
                    Assert.That(form.ActivateModul(3210), Is.True);
                    Call(form.ActiveModul, "OnReadLogger", null, EventArgs.Empty);
                    // The first OnReadLogger runs until m_strInfo mentions restarted or not
                    // supported, and that text is kept before the second call.
                    Pump(() => Get<string>(form.ActiveModul, "m_strInfo").Contains("restarted") || Get<string>(form.ActiveModul, "m_strInfo").Contains("not supported"));
                    string info = Get<string>(form.ActiveModul, "m_strInfo");
                    // After the second call, the wait lasts until m_IsThreadAlive turns false, so
                    // the module's thread has ended before the logger is opened directly.
                    Call(form.ActiveModul, "OnReadLogger", null, EventArgs.Empty);
                    Pump(() => !Get<bool>(form.ActiveModul, "m_IsThreadAlive"));
                    StringAssert.StartsWith("obbera 175 H2", info);
                    // Indoor is offered checked and Special unchecked.
                    Assert.That(offered, Is.EqualTo(new[] { "Indoor*", "Special" }));
                    // A fresh Obbera175 on port 64, disposed by using, reads back the channel
                    // names the module wrote.
                    using (ElnoRex.Obbera175.Obbera175 logger = new ElnoRex.Obbera175.Obbera175(64))
                    {
                        logger.Connect();
                        Assert.That(logger.Channels, Is.EqualTo(new[] { "Channel 7", "Channel 8" }));
                    }
                }
            }
            finally
            {
                // Restores the usual handler, so TearDown has it to remove.
                Application.Idle -= channelsDialog;
                Application.Idle += CloseMessageBoxes;
                UsbStandIns(null);
            }
        }

        // the USB adapter that Configure box (program type Logger) saves: Read loggers reads the box through it
        [Test]
        public void ReadLoggerReadsTheBoxOnTheUSBAdapterThatConfigureBoxSaved()
        {
            UsbStandIns("350,351");
            try
            {
                // Two main windows share one database: the Logger window saves the adapter and the
                // Obbera window reads through it. The second setup only adds HOUSE-1, since
                // IsLogger was already stored by the first.
                using (MainForm box = Start(ProgramType.Logger, c => c.IsLogger = true))
                using (MainForm form = Start(ProgramType.Obbera, c => AddSystems("", "HOUSE-1")))
                {
                    Assert.That(box.ActivateModul(3230), Is.True);
                    // USB is ticked and then the radio handler is called, as a click would do.
                    Get<RadioButton>(box.ActiveModul, "m_radioUSB").Checked = true;
                    Call(box.ActiveModul, "OnRadioCOMClicked", null, EventArgs.Empty);

                    Assert.That(form.ActivateModul(3210), Is.True);
                    Button readBox = Get<Button>(form.ActiveModul, "m_buttonReadBox");
                    // If the button is disabled, the text of the box port label becomes the
                    // failure message.
                    Assert.That(readBox.Enabled, Is.True, Get<Label>(form.ActiveModul, "m_labelBoxPort").Text);
                    m_pick = "first";
                    readBox.PerformClick();
                    Assert.That(Rows(m_database, "SELECT Type FROM Measurement").Rows.Cast<DataRow>().Select(r => r[0].ToString()), Is.EqualTo(new[] { "350" }), string.Join(" / ", m_shown));
                }
            }
            finally { UsbStandIns(null); }
        }

        [Test]
        public void Logger1752010RestartsWithNewCycleAndChannelNames()
        {
            UsbStandIns("175");
            try
            {
                using (MainForm form = Start(ProgramType.Obbera400, c => c.IsLogger = true))
                {
                    Assert.That(form.ActivateModul(3225), Is.True);
                    // Cycle 120 and the name Flow for channel 1 are entered and sent by the
                    // restart; OnShowDeviceData then reads the logger again and must show Flow.
                    Get<NumericUpDown>(form.ActiveModul, "_upDownCycle").Value = 120;
                    Get<ComboBox>(form.ActiveModul, "_comboChannel1").Text = "Flow";
                    Call(form.ActiveModul, "OnRestart", null, EventArgs.Empty);
                    Assert.That(m_shown, Has.Some.Contains("was restarted"));
                    Call(form.ActiveModul, "OnShowDeviceData", null, EventArgs.Empty);
                    Assert.That(Get<ComboBox>(form.ActiveModul, "_comboChannel1").Text, Is.EqualTo("Flow"));
                }
            }
            finally { UsbStandIns(null); }
        }

        [Test]
        public void ConfigLoggerWritesChannelNamesAndReadsThemBack()
        {
            UsbStandIns("175");
            try
            {
                using (MainForm form = Start(ProgramType.ConfigurationSoftware, c => { c.IsLogger = true; c.SerialPortLogger = 64; }))
                {
                    Assert.That(form.ActivateModul(3220), Is.True);
                    Call(form.ActiveModul, "OnButtonTestClicked", null, EventArgs.Empty);
                    Call(form.ActiveModul, "OnButtonReadChannelsClicked", null, EventArgs.Empty);
                    // Takes each channel combo's second item, or null for an empty combo; exactly
                    // two combos are expected, with FRA1 and TRA1.
                    Assert.That(Get<ComboBox[]>(form.ActiveModul, "m_comboChannels").Select(c => c.Items.Count > 0 ? c.Items[1] : null), Is.EqualTo(new[] { "FRA1", "TRA1" }));  // the H2's lists
                    Get<ComboBox[]>(form.ActiveModul, "m_comboChannels")[0].Text = "FRA2";
                    // FRA2 is saved and then read again, so the first combo shows it only if it
                    // came back from the logger.
                    Call(form.ActiveModul, "OnButtonSaveChannelsClicked", null, EventArgs.Empty);
                    Call(form.ActiveModul, "OnButtonReadChannelsClicked", null, EventArgs.Empty);
                    Assert.That(Get<ComboBox[]>(form.ActiveModul, "m_comboChannels")[0].Text, Is.EqualTo("FRA2"), string.Join(" / ", m_shown));
                    Assert.That(m_shown, Has.Some.Contains("is working").And.Some.Contains("channel names were written"));
                }
            }
            finally { UsbStandIns(null); }
        }

        [Test]
        public void ConfigureEMon350TestsAndSynchronisesTheBox()
        {
            UsbStandIns("350,351");
            try
            {
                using (MainForm form = Start(ProgramType.Logger, c => c.IsLogger = true))
                {
                    Assert.That(form.ActivateModul(3230), Is.True);
                    Get<RadioButton>(form.ActiveModul, "m_radioUSB").Checked = true;
                    Call(form.ActiveModul, "OnRadioCOMClicked", null, EventArgs.Empty);
                    Call(form.ActiveModul, "OnButtonTestClicked", null, EventArgs.Empty);
                    Call(form.ActiveModul, "OnButtonSynchronizeTimeClicked", null, EventArgs.Empty);
                    // m_shown must hold exactly these two texts in this order, so choosing USB
                    // showed no box at all.
                    Assert.That(m_shown, Is.EqualTo(new[] { "The connection to the instrument is working.", "The clock of the box was synchronised." }));
                }
            }
            finally { UsbStandIns(null); }
        }

        [TestCase(3220, ProgramType.ConfigurationSoftware, "connection to the logger failed")]
        [TestCase(3230, ProgramType.Logger, "connection to the logger failed")]
        public void LoggerLinkTestWithoutInstrumentSaysSo(int index, ProgramType programType, string text)
        {
            // RS232 at address 3 with no UsbStandIns variables, so the link test finds no logger.
            using (MainForm form = Start(programType, c => { c.IsLogger = true; BusAddress(c, Obbera350ConnectionType.RS232); }))
            {
                Assert.That(form.ActivateModul(index), Is.True);
                Call(form.ActiveModul, "OnButtonTestClicked", null, EventArgs.Empty);
                Assert.That(m_shown, Has.Some.Contains(text));
            }
        }

        [TestCase(3220, ProgramType.ConfigurationSoftware, "SerialPortLogger")]
        [TestCase(3235, ProgramType.ObberaRage, "SerialPortFlexim")]
        public void LoggerPortChosenIsKept(int index, ProgramType programType, string setting)
        {
            using (MainForm form = Start(programType, c => c.IsLogger = true))
            {
                Assert.That(form.ActivateModul(index), Is.True);
                // The third radio button, index 2, is passed as sender; the setting read from a
                // new Config is 3, one more than the index.
                Call(form.ActiveModul, "OnRadioCOMClicked", Get<RadioButton[]>(form.ActiveModul, "m_radioCOM")[2], EventArgs.Empty);
                Assert.That(typeof(Config).GetProperty(setting).GetValue(new Config(m_database)), Is.EqualTo(3));
            }
        }

        [Test]
        public void ConfigureDeviceTestsSynchronisesAndWritesHeaderLinesOnThe314()
        {
            UsbStandIns("314");
            try
            {
                using (MainForm form = Start(ProgramType.ObberaComSoft, c => { c.IsObbera314 = true; BusAddress(c, Obbera350ConnectionType.USB); }))
                {
                    Assert.That(form.ActivateModul(3240), Is.True);
                    Call(form.ActiveModul, "OnButtonSynchronizeTimeClicked", null, EventArgs.Empty);
                    Call(form.ActiveModul, "OnButtonTestClicked", null, EventArgs.Empty);
                    Call(form.ActiveModul, "ReadAddress");
                    Obbera.UI.Controls.TEntryMask print = Get<Obbera.UI.Controls.TEntryMask>(form.ActiveModul, "m_entryPrint");
                    FieldList lines = new FieldList();
                    print.Read(lines);
                    Assert.That(lines.Count, Is.GreaterThan(1), string.Join(" / ", m_shown));
                    lines.SetField("1", "Heating Ltd");
                    print.Fill(lines);
                    // m_bAddressChanged is forced to true before apply, so the changed lines are
                    // sent to the instrument.
                    typeof(Obbera.Modul.Instrument.ConfigureDevice).GetField("m_bAddressChanged", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.ActiveModul, true);
                    Call(form.ActiveModul, "OnButtonApplyClicked", null, EventArgs.Empty);
                    // m_bAddressRead is forced to false before the second ReadAddress, so the
                    // lines are read from the instrument again rather than kept.
                    typeof(Obbera.Modul.Instrument.ConfigureDevice).GetField("m_bAddressRead", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form.ActiveModul, false);
                    Call(form.ActiveModul, "ReadAddress");
                    lines = new FieldList();
                    print.Read(lines);
                    Assert.That(lines.GetField("1"), Is.EqualTo("Heating Ltd"));
                    // The recorded texts must be exactly three, in the order of the error numbers
                    // 17011, 17002 and 17006.
                    Assert.That(m_shown, Is.EqualTo(new[] { Text(17011), Text(17002), Text(17006) }));
                }
            }
            finally { UsbStandIns(null); }
        }

        /// <summary>
        /// Looks up the text of an error number in the instrument module's resources; the tests use
        /// it for the messages they expect.
        /// </summary>
        static string Text(int error) => Obbera.UI.Errors.Error.GetText(Resources, error);

        /// <summary>
        /// A new ResourceManager on each access, for the base name
        /// Obbera.Modul.Instrument.ModulInstrument in MainForm's assembly.
        /// </summary>
        static System.Resources.ResourceManager Resources =>
            new System.Resources.ResourceManager("Obbera.Modul.Instrument.ModulInstrument", typeof(MainForm).Assembly);
    }
}
