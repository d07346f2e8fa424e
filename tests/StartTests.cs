/*
 * Checks that opening a new temporary folder yields a database with the expected tables. It then
 * checks that the main form starts on module index 1, switches to another enabled module, and
 * rejects index -1. Last, the system information page must not show the invariant language. The
 * folder is reopened at the end and disconnected.
 */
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
    /// <summary>
    /// Windows Forms controls need a single-threaded apartment.
    /// </summary>
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class StartTests
    {
        [Test]
        public void StartOpensNewFolderWithSchemaAndActivatesModul()
        {
            // The GUID suffix gives each run an unused folder, so the schema has to be created
            // from scratch.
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

                Assert.That(form.ActivateModul((int)Obbera.Modul.ModulIndex.SystemInformation), Is.True);   // the process has no language (LANG=C)
                var controls = new System.Collections.Generic.List<System.Windows.Forms.Control> { form.ModulPanel };
                // The list grows while it is walked, so every nested control under the module
                // panel gets collected.
                for (int i = 0; i < controls.Count; i++) controls.AddRange(controls[i].Controls.Cast<System.Windows.Forms.Control>());
                System.Windows.Forms.Control language = controls.Single(c => c.Text == "Program language:");
                // The value is read from the sibling that follows the caption in its parent's
                // control order.
                Assert.That(language.Parent.Controls[language.Parent.Controls.GetChildIndex(language) + 1].Text, Does.Not.Contain("Invariant"));
                form.Close();
            }
            Program.OpenDatabase(folder).disconnect();
        }
    }
}
