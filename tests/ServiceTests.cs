using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComSoft;
using DalmeRex;
using NUnit.Framework;
using Obbera.Modul;
using SydaTia;

namespace Tests
{
    // parts 024 (start page, configuration, information) joined to the main window
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class ServiceTests
    {
        Database m_database;

        [SetUp]
        public void SetUp()
        {
            m_database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "ServiceTests-" + Guid.NewGuid().ToString("N")));
            Application.Idle += CloseMessageBoxes;
        }

        [TearDown]
        public void TearDown()
        {
            Application.Idle -= CloseMessageBoxes;
        }

        // answers the modal message boxes the modules show (restart hint, "saved") with their default button
        static void CloseMessageBoxes(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                form.Close();
        }

        static IEnumerable<Control> All(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (Control c in All(child))
                    yield return c;
            }
        }

        static T Named<T>(MainForm form, string name) where T : Control
        {
            return All(form.ModulPanel).OfType<T>().FirstOrDefault(c => c.Name == name || c.Text == name);
        }

        string Value(string key) { return new Config(m_database).getValue(key, ""); }

        [Test]
        public void StartShowsInitialPageWithDefaultFavoritesAndNonameCustomer()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.Clip))
            {
                form.Show();
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo(1));
                Assert.That(Value("FavoriteIndex1"), Is.EqualTo(((int)ModulIndex.EditServiceModulSearchCustomer).ToString()));
                Assert.That(Value("FavoriteIndex3"), Is.EqualTo(((int)ModulIndex.EditLoggerModulReadObbera560).ToString()));
                Assert.That(Value("FavoriteIndex8"), Is.EqualTo(((int)ModulIndex.EditServiceModulConfigureEM).ToString()));
                Assert.That(Value("Favorites"), Is.EqualTo("1"));
                Assert.That(new DalmeRex.Customer(m_database).GetCustomerID("NONAME"), Is.Not.Empty);
                form.Close();
            }
        }

        [Test]
        public void ClipFavoritesFollowTheInstrumentFlags()
        {
            Config config = new Config(m_database);
            config.IsObbera350 = true;
            using (MainForm form = new MainForm(m_database, ProgramType.KappaSmartClip))
            {
                form.Show();
                Assert.That(Value("FavoriteIndex3"), Is.EqualTo(((int)ModulIndex.EditLoggerModulReadObbera350).ToString()));
                Assert.That(Value("FavoriteIndex5"), Is.EqualTo(((int)ModulIndex.EditLoggerModulConfigureObbera350).ToString()));
                Assert.That(Value("FavoriteIndex6"), Is.Empty);
                form.Close();
            }
        }

        [Test]
        public void ConfigureReadyAppliesEveryPageAndLinksToStart()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera560))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.SystemConfiguration), Is.True);
                Named<TextBox>(form, "Company").Text = "Heating Ltd";
                Named<TextBox>(form, "Email").Text = "office@heating.example.org";
                Named<RadioButton>(form, "IrDA").PerformClick();
                Named<Button>(form, "Ready").PerformClick();

                Config config = new Config(m_database);
                Assert.That(config.OwnerCompany, Is.EqualTo("Heating Ltd"));
                Assert.That(config.OwnerEmail, Is.EqualTo("office@heating.example.org"));
                Assert.That(Value("Obbera560.Connection"), Is.EqualTo("1"));
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo((int)ModulIndex.Start));
            }
        }

        [Test]
        public void ConfigureKeepsPageWhenOwnerEmailIsWrong()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.ObberaCWT))
            {
                form.Show();
                form.ActivateModul((int)ModulIndex.SystemConfiguration);
                Named<TextBox>(form, "Email").Text = "not a mail address";
                Button ready = Named<Button>(form, "Ready");
                ready.PerformClick();
                Assert.That(new Config(m_database).OwnerEmail, Is.Empty);
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo((int)ModulIndex.SystemConfiguration));
                Assert.That(ready.Enabled, Is.True);
            }
        }

        [TestCase("1", "IrDA")]
        [TestCase("7", "USB")]
        public void Instrument560PageDecodesTheConnection(string stored, string expected)
        {
            new Config(m_database).setValue("Obbera560.Connection", stored);
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera560))
            {
                form.ActivateModul((int)ModulIndex.SystemConfiguration);
                Assert.That(Named<RadioButton>(form, expected).Checked, Is.True);
            }
        }

        [Test]
        public void NumericIdRuleOnlyOfferedWhileAllIdsAreNumeric()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera330))
            {
                form.ActivateModul((int)ModulIndex.SystemConfiguration);
                ((CheckBox)Named<CheckBox>(form, "IsCustomerNumeric")).Checked = true;
                Named<Button>(form, "Ready").PerformClick();
                Assert.That(new Config(m_database).IsCustomerIDNumeric, Is.True);

                FieldList customer = new FieldList();
                customer.AddField("CustomerID", "ABC");
                customer.AddField("LastName", "Smith");
                new DalmeRex.Customer(m_database).Insert(ProgramType.Obbera330, customer);
                form.ActivateModul((int)ModulIndex.InitialPage);
                form.ActivateModul((int)ModulIndex.SystemConfiguration);
                Assert.That(Named<CheckBox>(form, "IsCustomerNumeric"), Is.Null);
                Assert.That(Named<CheckBox>(form, "ShowCustomerProposal"), Is.Not.Null);
            }
        }

        [Test, Ignore("h-p12 TEMPORARY: Information.cs waits on 032 BrateVan")]
        public void InformationRendersPdf()
        {
            new Config(m_database).BackupDirectory = m_database.Directory;
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera560))
            {
                Assert.That(form.ActivateModul((int)ModulIndex.SystemInformation), Is.True);
                object information = form.ActiveModul;
                Type type = information.GetType();
                type.GetMethod("SplitInfoLines", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(information, null);
                var report = (Infragistics.Documents.Reports.Report.Report)type.GetMethod("MakeReport", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(information, null);
                string pdf = Path.Combine(m_database.Directory, "info.pdf");
                report.Publish(pdf, Infragistics.Documents.Reports.Report.FileFormat.PDF);
                Assert.That(File.ReadAllText(pdf).StartsWith("%PDF"), Is.True);
                File.Copy(pdf, Path.Combine(Path.GetTempPath(), "ServiceTests-info.pdf"), true);
            }
        }
    }
}
