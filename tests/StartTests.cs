using System;
using System.Data;
using System.IO;
using System.Linq;
using ComSoft;
using DalmeRex;
using NUnit.Framework;
using SydaTia;

namespace Tests
{
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class StartTests
    {
        [Test]
        public void StartOpensNewFolderWithSchemaAndActivatesModul()
        {
            string folder = Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid().ToString("N"));
            Database database = Program.OpenDatabase(folder);
            DataTable tables = database.FillDataSet("SELECT name FROM sqlite_master WHERE type = 'table'").Tables[0];
            Assert.That(tables.Rows.Cast<DataRow>().Select(r => (string)r[0]),
                Is.SupersetOf(new[] { "Customer", "System", "Measurement", "Task", "Employee", "Config", "ConfigLong", "Formular" }));

            using (MainForm form = new MainForm(database, ProgramType.ObberaComSoft))
            {
                form.Show();
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo(1), "the start page (InitialPage) comes first");
                Obbera.Modul.Interface modul = form.Moduls.First(m => m.GetIndex() != 1 && m.IsEnabled());
                Assert.That(form.ActivateModul(modul.GetIndex()), Is.True);
                Assert.That(form.ActiveModul, Is.SameAs(modul));
                Assert.That(form.ActivateModul(-1), Is.False);
                form.Close();
            }
            Program.OpenDatabase(folder).disconnect();
        }
    }
}
