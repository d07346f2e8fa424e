using System;
using System.Collections;
using System.Data;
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
    // 027 parallel online measurement (3560) with two 350 boxes (CAN 2: O2 20.9, CAN 3: O2 18.0) on the 350 stand-in.
    [TestFixture, Apartment(ApartmentState.STA)]
    public class Obbera350ParallelTests
    {
        /// <summary>
        /// Unique per test; it is both the database folder and the Excel save path, so the
        /// file-count asserts only see this test's output.
        /// </summary>
        private string m_folder;
        private Database m_database;
        private MainForm m_form;
        private Interface m_modul;
        private object m_table;

        [SetUp]
        public void SetUp()
        {
            m_folder = Path.Combine(Path.GetTempPath(), "Obbera350ParallelTests-" + Guid.NewGuid().ToString("N"));
            m_database = Program.OpenDatabase(m_folder);
            Config config = new Config(m_database);
            config.IsObbera350 = true;
            config.IsObbera350Parallel = true;
            config.HasFolder = true;
            config.setValue("Obbera350Parallel.SaveAsExcel", "1");
            config.setValue("Obbera350Parallel.SaveLocation", "1");
            config.setValue("Obbera350Parallel.XLSPath", m_folder);
            config.setValue("Obbera350Parallel.SystemID", "P1");
            // Column names separated by '$'; these are the columns the phase test reads from each
            // written row.
            config.setValueLong("Obbera350Parallel.DisplayOrder", "°C O2 (Nernst) (S1)$°C O2 (Nernst) (S2)$°C O2 (Nernst)$Channel phase");
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350,parallel");
            m_form = Quiet.MainForm(m_database, ProgramType.ObberaComSoft);
            m_form.Show();
            Assert.That(m_form.ActivateModul(10), Is.True);   // Search customer first: it leaves the page's layout suspended
            Assert.That(m_form.ActivateModul(3560), Is.True);
            m_modul = m_form.ActiveModul;
            object device = Field(m_modul, "m_obbera350");
            // The device's type is not referenced here, so Connected is read by reflection; Wait
            // gives it about 5 s.
            Assert.That(Wait(() => (bool)device.GetType().GetProperty("Connected").GetValue(device)), Is.True);
            // Entry 8 of the module's page list is the table page that NextPhase drives.
            m_table = ((IList)Field(m_modul, "m_tabPages"))[8];
            m_table.GetType().GetProperty("Selected").SetValue(m_table, true);   // the user looks at the table before Start: its grid is shown
            Application.DoEvents();
            // Called last, after the table is selected, so Start runs with the table already
            // shown.
            Call(m_modul, "OnStartClicked", m_modul, EventArgs.Empty);
        }

        [TearDown]
        public void TearDown()
        {
            Assert.That(m_modul.Deactivate(), Is.True);   // stops a running measurement
            m_form.Dispose();
        }

        /// <summary>
        /// Looks only at fields declared on the object's own runtime type; a name declared
        /// elsewhere gives null, and GetValue then throws.
        /// </summary>
        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Looks only on the object's own type; an overloaded name would make GetMethod throw
        /// AmbiguousMatchException.
        /// </summary>
        static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        /// <summary>
        /// Pumps the message loop between checks so that UI-thread work can progress. It checks at
        /// most 100 times, 50 ms apart, which is about 5 s, and then returns a final check. A
        /// condition that turns true on the third check returns true after about 100 ms.
        /// </summary>
        static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>The phase's time is up: the table's 5 s tick moves on and writes a row.</summary>
        private DataRow NextPhase()
        {
            object machine = Field(m_table, "m_stateMachine");
            // With the last change at DateTime.MinValue, any phase duration counts as elapsed on
            // the next tick.
            machine.GetType().GetField("m_dateLastChange", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(machine, DateTime.MinValue);
            Call(m_table, "OnTimer", m_table, EventArgs.Empty);
            DataTable rows = (DataTable)Field(m_table, "m_dataTableMeasureData");
            // Returns null while no row has been written, which the phase test expects for the
            // first tick.
            return rows.Rows.Count == 0 ? null : rows.Rows[rows.Rows.Count - 1];
        }

        [Test]
        public void ItsTabsFillThePage()
        {
            // The module's first control, the tab control, must cover the whole client area of the
            // panel.
            Assert.That(m_form.ModulPanel.Controls[0].Bounds, Is.EqualTo(m_form.ModulPanel.ClientRectangle));
        }

        [Test]
        public void StopSavesTheTableAsExcelAndAsMeasurement()
        {
            // The first tick writes no row, so two ticks are needed to leave at least one row for
            // Stop to save.
            NextPhase();
            NextPhase();
            Call(m_modul, "OnStopClicked", m_modul, EventArgs.Empty);

            // Exactly one file, because the folder belongs to this test alone.
            Assert.That(Directory.GetFiles(m_folder, "Obbera_*.xls").Length, Is.EqualTo(1));
            // The saved measurement is found by the SystemID "P1" set in SetUp; Single fails on
            // zero or several rows.
            DataRow row = m_database.FillDataSet("SELECT Type FROM Measurement WHERE SystemID = 'P1'").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.That(row["Type"].ToString(), Is.EqualTo("98"));
            StringAssert.Contains("<Instrument>obbera 350 parallel</Instrument>", File.ReadAllText(Directory.GetFiles(m_folder, "M*.XML").Single()));
        }

        [Test]
        public void PhasesAlternateTheBoxesAndTheResultComesFromTheBoxInTurn()
        {
            Assert.That(NextPhase(), Is.Null);   // initial zeroing and start: no rows
            // Eight phases, then Normal1Freshair again, which shows that the cycle wraps back to
            // box 1.
            string[] phases = { "Normal1Freshair", "Normal1Zeroing", "Normal1Start", "Normal1Compare", "Normal2Freshair", "Normal2Zeroing", "Normal2Start", "Normal2Compare", "Normal1Freshair" };
            // Box 1 (20.9 % O2) shows 21; "-" marks the Normal2 fresh-air and zeroing phases, in
            // which box 1 has no value.
            string[] box1 = { "21", "21", "21", "21", "-", "-", "21", "21", "21" };
            // Box 2 (18.0 % O2) shows 18 and has no value in the Normal1 fresh-air and zeroing
            // phases.
            string[] box2 = { "-", "-", "18", "18", "18", "18", "18", "18", "-" };
            for (int i = 0; i < phases.Length; i++)
            {
                DataRow row = NextPhase();
                Assert.That(row["Channel phase"], Is.EqualTo(phases[i]));
                Assert.That(row["°C O2 (Nernst) (S1)"], Is.EqualTo(box1[i]), phases[i]);
                Assert.That(row["°C O2 (Nernst) (S2)"], Is.EqualTo(box2[i]), phases[i]);
                // The result column follows the box in turn: Normal1 phases give box 1's 21 and
                // Normal2 phases give box 2's 18.
                Assert.That(row["°C O2 (Nernst)"], Is.EqualTo(phases[i].StartsWith("Normal1") ? "21" : "18"), phases[i]);
            }
        }
    }
}
