/*
 * Drives the main window's online measurement modules: each test sets an instrument flag in the
 * config, opens the window, connects a module, runs it and then checks the table, the graph, the
 * saved measurement or the printed PDF. Private fields and handlers are reached by name through
 * FieldInfo, Field and Call. Wait keeps the message loop pumping while it polls, so the module's
 * timers keep running on this STA thread. AnswerDialogs is hooked to Application.Idle in SetUp and
 * answers the modal dialogs that blocking clicks open, so it has to be in place before any form is
 * created.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComSoft;
using DalmeRex;
using NUnit.Framework;
using Obbera.Modul;
using SydaTia;

namespace Tests
{
    // 022's online measurement from the main window on the instruments' stand-ins (330 and 312 drivers).
    [TestFixture, Apartment(ApartmentState.STA)]
    public class OnlineMeasurementTests
    {
        /// <summary>
        /// A fresh data folder for each test, so the single-row checks only see the measurement
        /// this test saved.
        /// </summary>
        private Database m_database;
        private Config m_config;

        [SetUp]
        public void SetUp()
        {
            // The GUID in the folder name gives every test its own database under the temp
            // directory.
            m_database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "OnlineMeasurementTests-" + Guid.NewGuid().ToString("N")));
            m_config = new Config(m_database);
            // Registers user measure type 10000 under the name that Connect later picks from the
            // type combo box, with NextNumber set past it. The saved measurement's Type of 10000
            // comes from this entry.
            m_config.setValueMachine("UserMeasType.NextNumber", "10001");
            m_config.setValueMachine("UserMeasType.10000", "Burner test");
            // Idle fires whenever the message loop runs dry. That includes Wait's DoEvents and the
            // loop of a modal dialog, which is how a dialog opened by a blocking click gets
            // answered.
            Application.Idle += AnswerDialogs;
        }

        [TearDown]
        public void TearDown()
        {
            // Application.Idle is static, so the handler has to come off here or it would keep
            // acting in later fixtures.
            Application.Idle -= AnswerDialogs;
            // Environment variables live for the whole process, so the value set by the 314 test
            // is cleared here.
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", null);
        }

        // the save asks for a location: the first row (a new NONAME location); message boxes are closed
        static void AnswerDialogs(object sender, EventArgs e)
        {
            // ToList takes a snapshot first, because closing a form removes it from
            // Application.OpenForms during the walk. Only modal forms are touched, so the main
            // window stays open.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // Every other modal form is closed and gets whatever result closing gives it.
                if (form is ElnoRex.SearchLocationDialog)
                {
                    ((ListView)Field(form, "m_dataListPC")).Items[0].Selected = true;
                    ((Button)Field(form, "m_buttonOK")).PerformClick();
                }
                else
                    form.Close();
            }
        }

        /// <summary>
        /// Walks from the runtime type toward object and asks each type only for the fields it
        /// declares itself; with NonPublic, this also finds private fields of base classes. The
        /// loop has no end test, so a name that no type declares ends in an exception once the walk
        /// passes object.
        /// </summary>
        static FieldInfo FieldInfo(object o, string name)
        {
            for (Type t = o.GetType(); ; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                    return f;
            }
        }

        static object Field(object o, string name) { return FieldInfo(o, name).GetValue(o); }

        /// <summary>
        /// Invokes a private event handler the way the UI would, with the object itself as sender
        /// and empty event args. The first type in the chain that declares the method is used.
        /// </summary>
        static void Call(object o, string name)
        {
            Type t = o.GetType();
            while (t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) == null)
                t = t.BaseType;
            t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Invoke(o, new object[] { o, EventArgs.Empty });
        }

        static bool Wait(Func<bool> condition)
        {
            // At most 100 rounds of pumping messages and sleeping 100 ms, about ten seconds. The
            // condition is checked once more after the loop, so a change during the last sleep
            // still counts.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return condition();
        }

        /// <summary>
        /// The assertions end the test at once if activation fails or the private connected flag
        /// never turns true within Wait's time.
        /// </summary>
        Interface Connect(MainForm form, int index)
        {
            Assert.That(form.ActivateModul(index), Is.True);
            Assert.That(Wait(() => (bool)Field(form.ActiveModul, "m_bConnected")), Is.True);
            ((ComboBox)Field(form.ActiveModul, "m_comboMeasType")).SelectedItem = "Burner test";
            return form.ActiveModul;
        }

        /// <summary>
        /// Only the module's first session is looked at.
        /// </summary>
        static object Session(Interface modul) { return ((Array)Field(modul, "m_sessions")).GetValue(0); }

        [Test]
        public void OnlineRunOn330IsSavedAsMeasurement()
        {
            m_config.IsObbera330 = true;
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Expert))
            {
                Interface modul = Connect(form, (int)ModulIndex.OnlineMeasurementObbera330);
                Call(modul, "OnStartClick");
                ListView table = (ListView)Field(Session(modul), "ListTable");
                // At least three readings, so the distinct check below has several values to
                // compare.
                Assert.That(Wait(() => table.Items.Count > 2), Is.True);
                Call(modul, "OnStopClick");
                // More than one distinct text in the second column shows that the readings change
                // from row to row and are not a repeated fixed value.
                Assert.That(table.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).Distinct().Count(), Is.GreaterThan(1));
                // Saving opens the location search, and AnswerDialogs picks its first row; that
                // choice gives the SystemID checked below.
                Call(modul, "OnSaveClick");
            }
            // Single also asserts that exactly one measurement row was written.
            var row = m_database.FillDataSet("SELECT Type, SystemID FROM Measurement").Tables[0].Rows.Cast<System.Data.DataRow>().Single();
            Assert.That(row.ItemArray.Select(Convert.ToString), Is.EqualTo(new[] { "10000", "NONAME" }));
            StringAssert.Contains("% O2", File.ReadAllText(Directory.GetFiles(m_database.Directory, "M*.XML").Single()));
        }

        [Test]
        public void GraphSettingsOfTheMeasureTypeApplyToItsCurves()
        {
            m_config.IsObbera330 = true;
            // Settings for measure type 10000 under the current location's name: channel 2 with
            // curve 0, legend CO and a fixed range of 0 to 500.
            m_config.setValueLong("TGraphSettings.Online.10000." + Localize.Location.Name,
                "<TGraphSettings><Channel><Number>2</Number><AutoScale>0</AutoScale><Curve>0</Curve><Legend>CO</Legend><Min>0</Min><Max>500</Max></Channel></TGraphSettings>");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Expert))
            {
                Interface modul = Connect(form, (int)ModulIndex.OnlineMeasurementObbera330);
                Call(modul, "OnStartClick");
                Obbera.UI.Graph.TGraph graph = (Obbera.UI.Graph.TGraph)Field(Session(modul), "Graph");
                Assert.That(Wait(() => graph.Items.Count > 1), Is.True);
                Call(modul, "OnStopClick");
                // Channel 2 lands on item index 1 with the stored curve, legend and maximum. Item
                // 0 is not named in the settings and keeps curve 1.
                Assert.That(new object[] { graph.Items[0].Curve, graph.Items[1].Curve, graph.Items[1].Legend, graph.Items[1].MaxValue }, Is.EqualTo(new object[] { 1, 0, "CO", 500.0 }));
            }
        }

        [Test]
        public void OnlineRunOn314IsSavedAsMeasurement()
        {
            m_config.IsObbera314 = true;
            m_config.IsOnline314 = true;
            // The variable is read as the process runs, and TearDown removes it again.
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "314");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Full))
            {
                Interface modul = Connect(form, (int)ModulIndex.OnlineMeasurementObbera314);
                Call(modul, "OnStartClick");
                ListView table = (ListView)Field(Session(modul), "ListTable");
                Assert.That(Wait(() => table.Items.Count > 2), Is.True);
                Call(modul, "OnStopClick");
                Assert.That(table.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).Distinct().Count(), Is.GreaterThan(1));
                // Skip(1) passes over the first column. The two reading columns after it must be
                // pressure in mbar and then temperature in °C.
                Assert.That(table.Columns.Cast<ColumnHeader>().Skip(1).Select(c => c.Text), Is.EqualTo(new[] { "mbar p", "°C T" }));
                Call(modul, "OnSaveClick");
            }
            Assert.That(m_database.FillDataSet("SELECT Type FROM Measurement").Tables[0].Rows.Count, Is.EqualTo(1));
        }

        [Test]
        public void OnlineRunOn560PrintsItsPressuresAndTemperaturesThroughTheSystemsMeasurementPrint()
        {
            m_config.IsObbera560 = true;
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.EasyKool))
            {
                Interface modul = Connect(form, (int)ModulIndex.Obbera560Online);
                Call(modul, "OnStartClick");
                ListView table = (ListView)Field(Session(modul), "ListTable");
                Assert.That(Wait(() => table.Items.Count > 2), Is.True);
                Call(modul, "OnStopClick");
                Call(modul, "OnSaveClick");
                // The save created a system row, and its ids are handed to every module. The row's
                // first column is passed as both customer arguments.
                var row = m_database.FillDataSet("SELECT CustomerID, SystemID FROM System").Tables[0].Rows[0];
                form.Moduls.ForEach(m => { m.SetActualCustomer(row[0].ToString(), row[0].ToString()); m.SetActualSystem(row[1].ToString()); });
                Assert.That(form.ActivateModul(110), Is.True);
                Interface details = form.ActiveModul;
                ((ComboBox)((Obbera.UI.Controls.ListViewEx)Field(details, "m_dataListMeasPrint")).GetEmbeddedControl(3, 0)).SelectedIndex = 3; // Pressures
                string pdf = Path.Combine(m_database.Directory, "print.pdf");
                // AnswerDialogs is unhooked first, because it closes every modal form except the
                // location search and would shut the file dialog. The file dialog is left to the
                // object from MeasurementJobTests.Answer, which is given the target path and is
                // disposed right after the one call.
                Application.Idle -= AnswerDialogs;
                using (MeasurementJobTests.Answer(pdf))
                    Call(details, "OnPDFMeasProtocol");
                // WaitForExit holds the test until pdftotext has written the .txt file next to the
                // PDF.
                System.Diagnostics.Process.Start("pdftotext", pdf + " " + pdf + ".txt").WaitForExit();
                System.Data.DataRow first = ((System.Data.DataTable)Field(details, "m_dataTable")).Rows[0];
                // Columns 1, 2, 4 and 5 of the first row must each be followed by a line break, so
                // a value cannot match as only part of a longer number.
                Assert.That(File.ReadAllText(pdf + ".txt"), Does.Contain(first[1] + "\n").And.Contain(first[2] + "\n").And.Contain(first[4] + "\n").And.Contain(first[5] + "\n")
                    .And.Contain("bar").And.Contain("°C"), "po, pc, dew and bubble point of the first reading");
            }
        }

        [Test]
        public void ProgrammePhasesAdvanceWhenTheirDurationIsOverAndTheLastStops()
        {
            m_config.IsObbera312 = true;
            // A two-section programme for type 10000, Gas then Rinse, each with Duration 1. With
            // Loop 0 the run is expected to end after the second section.
            m_config.setValueLongMachine("UserMeasPgm.Online.10000", "<LoggerProgramme><Sections>12</Sections>"
                + "<Section Number=\"1\"><Description>Gas</Description><Duration>1</Duration><MaxCount>1000</MaxCount><Phase>0</Phase><Cycle>1</Cycle></Section>"
                + "<Section Number=\"2\"><Description>Rinse</Description><Duration>1</Duration><MaxCount>1000</MaxCount><Phase>1</Phase><Cycle>1</Cycle></Section>"
                + "<Loop>0</Loop></LoggerProgramme>");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Expert))
            {
                Interface modul = Connect(form, (int)ModulIndex.OnlineMeasurementObbera312);
                ((CheckBox)Field(modul, "m_checkManual")).Checked = false;
                Call(modul, "OnStartClick");
                object session = Session(modul);
                // The phases array is fetched once. The phase index is read again on each call, so
                // the lambda sees the live value.
                Array phases = (Array)Field(session, "OnlinePhases");
                Func<int> actual = () => (int)Field(session, "ActualOnlinePhase");
                // a phase runs from its first value on; its start is put back by its duration
                Action<int> expire = i => Assert.That(Wait(() =>
                {
                    object phase = phases.GetValue(i);
                    FieldInfo started = phase.GetType().GetField("PhaseStarted");
                    // A start of DateTime.MaxValue is taken as not yet started, so the wait keeps
                    // polling until the phase has begun.
                    if ((DateTime)started.GetValue(phase) == DateTime.MaxValue)
                        return false;
                    // Moving the start a minute into the past makes the phase's duration look used
                    // up at the module's next check.
                    started.SetValue(phase, DateTime.Now.AddMinutes(-1));
                    // For value-type elements GetValue returns a boxed copy, so the changed box is
                    // written back into the array.
                    phases.SetValue(phase, i);
                    return true;
                }), Is.True);

                expire(0);
                // Once phase 0 has expired, the session moves to index 1, and that phase's
                // description appears in the phase label.
                Assert.That(Wait(() => actual() == 1), Is.True);
                StringAssert.EndsWith(": Rinse", ((Control)Field(modul, "m_infoMeasPhase")).Text);
                expire(1);
                // Expiring the last phase with Loop 0 stops the session instead of starting over
                // from the first phase.
                Assert.That(Wait(() => !(bool)Field(session, "Started")), Is.True);
            }
        }
    }
}
