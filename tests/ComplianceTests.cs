using System;
using System.IO;
using System.Linq;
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

        [SetUp]
        public void Open()
        {
            _database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "ComplianceTests-" + Guid.NewGuid().ToString("N")));
            Config config = new Config(_database);
            config.HasComplianceTest = true;
            config.UseEmulatorComplianceTesting = true;
            _form = Quiet.MainForm(_database, ProgramType.Obbera400);
            _form.Show();
        }

        [TearDown]
        public void Close()
        {
            _form.Dispose();
            _database.disconnect();
        }

        private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T != null && match((T)c) ? (T)c : Find(c, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Test]
        public void ComplianceModulsShowForObbera400()
        {
            int[] indexes = _form.Moduls.Select(m => m.GetIndex()).ToArray();
            Assert.That(indexes, Is.SupersetOf(new[] { 3820, 3830, 3840, 3850, 3860, 3870, 3880, 3890, 3910, 3920 }));
        }

        [Test]
        public void TestingMethodSavesTheChosenMethod()
        {
            Assert.That(_form.ActivateModul((int)Obbera.Modul.ModulIndex.TestingMethod), Is.True);
            Find<RadioButton>(_form.ModulPanel, r => r.Text == "EPA").PerformClick();
            Find<Button>(_form.ModulPanel, b => b.Text == "Activate").PerformClick();
            Assert.That(new Config(_database).ComplianceTestingMethod, Is.EqualTo(1));
        }

        [Test]
        public void MeasurementGuideStartsTheGuide()
        {
            _form.ActivateModul((int)Obbera.Modul.ModulIndex.MeasurementGuide);
            Assert.That(new Config(_database).getValue("ComplianceTestingShowMeasurementGuide", "false"), Is.EqualTo("True").IgnoreCase);
        }

        [Test]
        public void StabilityTestCannotStartWithoutGas()
        {
            Assert.That(_form.ActivateModul((int)Obbera.Modul.ModulIndex.Stability), Is.True);
            Application.DoEvents();
            Button start = Find<Button>(_form.ModulPanel, b => b.Text == "Start");
            Assert.That(start, Is.Not.Null);
            Assert.That(start.Enabled, Is.False);
        }

        [Test]
        public void ColumnInfoMeanAndDeviations()
        {
            MeasureDataColumnInfo info = new MeasureDataColumnInfo(4, "Label.CO.Text", ElnoRex.Einheit.ppm);
            Assert.That(info.RelativeSingleValueDeviation(), Is.Null);
            info.AddValue(true, 98f, 1);
            info.AddValue(true, 102f, 1);
            info.AddValue(false, 500f, 1);
            Assert.That(info.MeanAverage, Is.EqualTo(100f));
            Assert.That(info.MaxSingleValueDeviation, Is.EqualTo(2f));
            Assert.That(info.RelativeSingleValueDeviation(), Is.EqualTo(2f));
            info.AddValue(true, -400f, 2);
            Assert.That(info.RelativeSingleValueDeviation(), Is.Null, "above 100 % is not reported");
        }
    }
}
