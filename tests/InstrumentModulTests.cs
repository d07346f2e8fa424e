using System;
using System.Collections;
using System.Collections.Generic;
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
        Database m_database;
        List<string> m_shown = new List<string>();

        [SetUp]
        public void SetUp()
        {
            m_database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "InstrumentModulTests-" + Guid.NewGuid().ToString("N")));
            m_shown.Clear();
            Application.Idle += CloseMessageBoxes;
        }

        [TearDown]
        public void TearDown() { Application.Idle -= CloseMessageBoxes; }

        // answers the modal message boxes with their default button and keeps their texts
        void CloseMessageBoxes(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                m_shown.Add(text != null ? (string)text.GetValue(form) : string.Join(" ", All(form).Select(c => c.Text)));
                form.Close();
            }
        }

        static IEnumerable<Control> All(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (Control c in All(child)) yield return c;
            }
        }

        static T Get<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        MainForm Start(ProgramType programType, Action<Config> setup)
        {
            Config config = new Config(m_database);
            setup(config);
            MainForm form = new MainForm(m_database, programType);
            form.Show();
            return form;
        }

        // a user measure type 10000 "Dust" and the programme tabs of DefinePgm activated for it
        object StartDefinePgm(MainForm form, string tabClass)
        {
            Obbera.Modul.Interface modul = form.Moduls.Single(m => m.GetIndex() == 2010);
            modul.SetActualMeasureType(10000);
            Assert.That(form.ActivateModul(2010), Is.True);
            object tab = Get<ArrayList>(modul, "m_tabPages").Cast<object>().Single(t => t.GetType().Name == tabClass);
            ((Infragistics.Win.UltraWinTabControl.UltraTab)tab).TabControl.SelectedTab = (Infragistics.Win.UltraWinTabControl.UltraTab)tab;
            return tab;
        }

        static void UserMeasType(Config config)
        {
            config.setValueMachine("UserMeasType.NextNumber", "10001");
            config.setValueMachine("UserMeasType.10000", "Dust");
        }

        [Test]
        public void DefinePgmSavesOnlineProgrammeAndReadsItBack()
        {
            using (MainForm form = Start(ProgramType.Materialflow, c => { c.IsObbera350 = true; UserMeasType(c); }))
            {
                object tab = StartDefinePgm(form, "TabOnline");
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[0].Value = 5;
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[1].Value = 30;
                Get<ComboBox[]>(tab, "m_comboPhase")[1].SelectedIndex = 1;
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.True);
                string xml = new Config(m_database).getValueLongMachine("UserMeasPgm.Online.10000", string.Empty);
                StringAssert.Contains("<Duration>30</Duration>", xml);

                Assert.That(form.ActivateModul(1) || form.Moduls.All(m => m.GetIndex() != 1), Is.True);
                tab = StartDefinePgm(form, "TabOnline");
                Assert.That(Get<NumericUpDown[]>(tab, "m_upDownDuration")[1].Value, Is.EqualTo(30));
                Assert.That(Get<ComboBox[]>(tab, "m_comboPhase")[1].SelectedIndex, Is.EqualTo(1));
                form.Close();
            }
        }

        [TestCase(0, 241, "17029")]
        [TestCase(1, 1441, "17030")]
        public void OnlinePhaseLongerThanItsLimitIsRefused(int phase, int minutes, string error)
        {
            using (MainForm form = Start(ProgramType.Materialflow, c => { c.IsObbera350 = true; UserMeasType(c); }))
            {
                object tab = StartDefinePgm(form, "TabOnline");
                Get<ComboBox[]>(tab, "m_comboPhase")[0].SelectedIndex = phase;
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[0].Value = minutes - 1;
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.True);
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[0].Value = minutes;
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.False);
                Assert.That(m_shown.Last(), Does.Contain(Obbera.UI.Errors.Error.GetText(Resources, int.Parse(error))));
                Get<NumericUpDown[]>(tab, "m_upDownDuration")[0].Value = 0;
                form.Close();
            }
        }

        [TestCase(2, 10, true)]
        [TestCase(240, 600, true)]
        [TestCase(2, 120, false)]
        [TestCase(1, 10, false)]
        [TestCase(241, 10, false)]
        public void Logger350GasTimeAndCycleLimits(int gasMinutes, int cycleSeconds, bool accepted)
        {
            using (MainForm form = Start(ProgramType.Materialflow, c => { c.IsObbera350 = true; UserMeasType(c); }))
            {
                object tab = StartDefinePgm(form, "TabLogger350");
                NumericUpDown gas = Get<NumericUpDown>(tab, "m_updownGastime"), cycle = Get<NumericUpDown>(tab, "m_updownCycle");
                gas.Minimum = cycle.Minimum = 0;
                gas.Maximum = cycle.Maximum = 10000;
                gas.Value = gasMinutes;
                cycle.Value = cycleSeconds;
                Assert.That(Call(form.ActiveModul, "SaveMask"), Is.EqualTo(accepted));
                Call(form.ActiveModul, "OnButtonCancel", null, EventArgs.Empty);
                form.Close();
            }
        }

        static System.Resources.ResourceManager Resources =>
            new System.Resources.ResourceManager("Obbera.Modul.Instrument.ModulInstrument", typeof(MainForm).Assembly);
    }
}
