/*
 * Drives the main window's modules end to end under NUnit on an STA thread. Each test opens a
 * fresh database in its own temp folder, shows a MainForm for a given program type and activates a
 * module by index. It then reaches the module's non-public fields and methods by name through
 * reflection to fill controls and trigger saves or exports. Results are checked against the device
 * object, the RefrigerantStock table, the module's data set or the written export file. While a
 * test runs, an Application.Idle handler closes every modal form so that dialogs raised by a
 * module do not block it.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComSoft;
using DalmeRex;
using NUnit.Framework;
using Obbera.Modul;
using Obbera.UI.Controls;
using SydaTia;

namespace Tests
{
    // 029 jobs from the main window: configure the 560 (stand-in), book refrigerant movements, VDKF export.
    [TestFixture, Apartment(ApartmentState.STA)]
    public class Obbera560Tests
    {
        private string m_folder;
        private Database m_database;

        [SetUp]
        public void SetUp()
        {
            // A new GUID per test gives each test its own folder, and so its own database, with no
            // rows left over from earlier tests.
            m_folder = Path.Combine(Path.GetTempPath(), "Obbera560Tests-" + Guid.NewGuid().ToString("N"));
            m_database = Program.OpenDatabase(m_folder);
            // The handler runs whenever the message loop goes idle, so a message box shown during
            // a save is closed instead of waiting for a click.
            Application.Idle += CloseMessageBoxes;
        }

        [TearDown]
        public void TearDown()
        {
            // The handler is static and SetUp adds it again for every test, so it must be removed
            // here or the subscriptions would pile up.
            Application.Idle -= CloseMessageBoxes;
        }

        static void CloseMessageBoxes(object sender, EventArgs e)
        {
            // ToList takes a snapshot first, because closing a form changes Application.OpenForms
            // while it is being enumerated.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                form.Close();
        }

        static T Field<T>(object o, string name)
        {
            // Looks up a private instance field by exact name. A missing name makes GetField
            // return null and the call throw, and a wrong T fails the cast.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            // The result is the boxed return value, or null for a void method. Overloaded names
            // would make GetMethod throw.
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        private MainForm Open(ProgramType programType, int index)
        {
            MainForm form = Quiet.MainForm(m_database, programType);
            form.Show();
            // ActivateModul reports through its bool result whether the module could be switched
            // to, so a wrong index fails here rather than later.
            Assert.That(form.ActivateModul(index), Is.True);
            return form;
        }

        [Test]
        public void ConfigureObbera560WritesPrintTextsToTheInstrument()
        {
            // The flag is stored before the form opens the module, so the module is set up for the
            // 560.
            new Config(m_database).IsObbera560 = true;
            using (MainForm form = Open(ProgramType.ObberaComSoft, 4150))
            {
                Interface modul = form.ActiveModul;
                ElnoRex.Obbera560.Obbera560 device = Field<ElnoRex.Obbera560.Obbera560>(modul, "m_device");
                Assert.That(device.Connected, Is.True);
                var tabs = Field<System.Collections.IList>(modul, "m_tabPages");
                // Single fails if the tab list holds no print-text page or holds more than one.
                object printPage = tabs.Cast<object>().Single(t => t.GetType().Name == "TabPagePrintText");
                Call(printPage, "ReadActualData");
                TEntryMask mask = Field<TEntryMask>(printPage, "m_entryPrint");
                FieldList lines = new FieldList();
                lines.AddField("1", "Cold Ltd");
                lines.AddField("2", "Ice Road 1");
                mask.Fill(lines);
                // Fields "1" and "2" of the mask are expected at print-text slots 0 and 1 of the
                // device.
                Assert.That(Call(modul, "SaveDataToDevice"), Is.True);
                Assert.That(device.GetPrintText(0), Is.EqualTo("Cold Ltd"));
                Assert.That(device.GetPrintText(1), Is.EqualTo("Ice Road 1"));
                // Switching to the initial page and back reactivates the same module, so the print
                // page is looked up again and its mask is read back to show the texts survived.
                Assert.That(form.ActivateModul((int)ModulIndex.InitialPage), Is.True);
                Assert.That(form.ActivateModul(4150), Is.True);
                printPage = Field<System.Collections.IList>(modul, "m_tabPages").Cast<object>().Single(t => t.GetType().Name == "TabPagePrintText");
                ((Infragistics.Win.UltraWinTabControl.UltraTab)printPage).Selected = true; // as clicking its tab
                lines = new FieldList();
                Field<TEntryMask>(printPage, "m_entryPrint").Read(lines);
                Assert.That(lines.GetField("1") + "/" + lines.GetField("2"), Is.EqualTo("Cold Ltd/Ice Road 1"));
                form.Close();
            }
        }

        /// <summary>
        /// Fills the booking controls and picks the movement kind by radio button. It does not
        /// save; the caller does.
        /// </summary>
        private static void Book(Interface modul, string radio, string amount, string shortName)
        {
            Field<TTextBox>(modul, "m_textAmount").Text = amount;
            Field<TTextBox>(modul, "m_textShortName").Text = shortName;
            Field<TTextBox>(modul, "m_textRecipient").Text = "Cold Ltd";
            Field<RadioButton>(modul, radio).Checked = true;
        }

        [Test]
        public void RefrigerantConsumptionBooksMovementsAndRefusesOneWithoutAmount()
        {
            using (MainForm form = Open(ProgramType.CO2toRefrigerant, (int)ModulIndex.Obbera560_RefrigerantConsumption))
            {
                Interface modul = form.ActiveModul;
                Field<TComboBox>(modul, "m_comboRefrigerant").Text = "R134a";
                Book(modul, "m_radioInitial", "10", "AB");
                Assert.That(Call(modul, "SaveData"), Is.True);
                Book(modul, "m_radioUnloading", "3", "AB");
                Assert.That(Call(modul, "SaveData"), Is.True);
                Book(modul, "m_radioLoading", "", "AB");
                // An empty amount makes SaveData return false, and no third row reaches the table.
                Assert.That(Call(modul, "SaveData"), Is.False);
                form.Close();
            }
            // Ordering by EntryID lists the movements in booking order. The test expects the
            // initial booking as type 1 and the unloading as type 3.
            DataTable stock = m_database.FillDataSet("SELECT Amount, Type, Refrigerant FROM RefrigerantStock ORDER BY EntryID").Tables[0];
            Assert.That(stock.Rows.Cast<DataRow>().Select(r => r[0] + "/" + r[1] + "/" + r[2]), Is.EqualTo(new[] { "10/1/R134a", "3/3/R134a" }));
        }

        [Test]
        public void RefrigerantConsumptionSaveShowsTheBookedStock()
        {
            // the refrigerants known from the instrument (one 129-byte block: its two names of 10 bytes first)
            byte[] block = new byte[129];
            System.Text.Encoding.ASCII.GetBytes("R134a").CopyTo(block, 0);
            System.Text.Encoding.ASCII.GetBytes("R134a").CopyTo(block, 10);
            // The block is stored as text, with each byte written as two uppercase hex digits and
            // separated by spaces. The unused bytes stay zero.
            new Config(m_database).setValueLongMachine("Refrigerants.Ref1", string.Join(" ", block.Select(b => b.ToString("X2"))));
            using (MainForm form = Open(ProgramType.CO2toRefrigerant, (int)ModulIndex.Obbera560_RefrigerantConsumption))
            {
                Interface modul = form.ActiveModul;
                Field<TComboBox>(modul, "m_comboRefrigerant").Text = "R134a";
                Book(modul, "m_radioInitial", "10", "AB");
                // OnSave is called like an event handler with a null sender. Afterwards the active
                // module is expected to be 9010, showing the same refrigerant.
                Call(modul, "OnSave", null, EventArgs.Empty);
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo(9010));
                Assert.That(Field<TComboBox>(form.ActiveModul, "m_comboRefrigerant").Text, Is.EqualTo("R134a"));
                DataTable table = ((DataSet)Call(form.ActiveModul, "GetDataSet")).Tables[0];
                // Replacing the comma makes the check independent of the culture's decimal
                // separator. A single booking of 10 gives a stock of 10.00.
                Assert.That(table.Rows.Cast<DataRow>().Select(r => r["StockAfter"].ToString().Replace(',', '.')), Is.EqualTo(new[] { "10.00" }));
                form.Close();
            }
        }

        [Test]
        public void ExportVDKFWritesQuotedSemicolonLines()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The export runs under the German culture. The original culture is restored in
            // finally, so a failing assertion cannot leak it into other tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                FieldList customer = new FieldList();
                customer.AddField("CustomerID", "K1");
                customer.AddField("LastName", "Kalt");
                customer.AddField("Street", "Eisweg 1");
                customer.AddField("ZIPCode", "12345");
                customer.AddField("City", "Berlin");
                Assert.That(new Customer(m_database).Insert(ProgramType.Industrie, customer), Is.EqualTo(DatabaseError.NoError));
                string file = Path.Combine(m_folder, "kunden.txt");
                using (MainForm form = Open(ProgramType.Industrie, 9100))
                {
                    Interface modul = form.ActiveModul;
                    Field<TTextBox>(modul, "m_textCustomer").Text = file;
                    // Only the customer export is enabled, so the file holds only customer lines.
                    Field<TCheckBox>(modul, "m_checkCustomer").Checked = true;
                    Field<TCheckBox>(modul, "m_checkLocation").Checked = false;
                    Field<TCheckBox>(modul, "m_checkRefrigerant").Checked = false;
                    Call(modul, "OnButtonExport", null, EventArgs.Empty);
                    form.Close();
                }
                // Has.Member needs only one line of the file to match. LastName appears twice in
                // it, and the fields not set are written as empty quoted values.
                Assert.That(File.ReadAllLines(file), Has.Member("\"K1\";\"Kalt\";\"Eisweg 1\";\"D\";\"12345\";\"Berlin\";\"\";\"\";\"\";\"\";\"Kalt\";\"\";\"\";\"\""));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Test]
        public void RefrigerantStockListRunsTheStockFromAnInitialValueBeforeThePeriod()
        {
            using (MainForm form = Open(ProgramType.COLDRET, 9010))
            {
                Interface modul = form.ActiveModul;
                TComboBox combo = Field<TComboBox>(modul, "m_comboRefrigerant");
                // If the combo is empty, Add returns the new item's index, and that item is
                // selected.
                combo.SelectedIndex = combo.Items.Count > 0 ? 0 : combo.Items.Add("R404A");
                RefrigerantStock stock = new RefrigerantStock(m_database);
                string[][] movements = { new[] { "1", "10" }, new[] { "2", "4" }, new[] { "3", "3" }, new[] { "4", "0.5" } };
                for (int i = 0; i < movements.Length; i++)
                {
                    FieldList fields = new FieldList();
                    fields.AddField("EntryID", stock.GetNextEntryID());
                    fields.AddField("Refrigerant", combo.Text);
                    fields.AddField("Type", movements[i][0]);
                    // Amounts are written with the current culture's decimal separator, e.g. "0.5"
                    // becomes "0,5" under a comma culture.
                    fields.AddField("Amount", movements[i][1].Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                    // i = 0 gives January 1 of last year. The other movements fall on January 2, 3
                    // and 4 of this year.
                    DateTime date = new DateTime(DateTime.Today.Year - (i == 0 ? 1 : 0), 1, 1 + i); // the initial value lies before the year shown
                    fields.AddField("ExecutionDate", date.ToString("G"));
                    fields.AddField("BookingDate", date.ToString("G"));
                    Assert.That(stock.Insert(fields), Is.EqualTo(DatabaseError.NoError));
                }
                // The data set is fetched after the inserts, so it includes all four movements.
                DataTable table = ((DataSet)Call(modul, "GetDataSet")).Tables[0];
                // Only the three movements of this year are listed, and the initial 10 becomes the
                // opening stock. The expected values imply 10 + 4 = 14, 14 − 3 = 11 and 11 + 0.5 =
                // 11.5.
                Assert.That(table.Rows.Cast<DataRow>().Select(r => r["StockAfter"].ToString().Replace(',', '.')), Is.EqualTo(new[] { "14.00", "11.00", "11.50" }));
                Assert.That(table.Rows[0]["StockBefore"].ToString().Replace(',', '.'), Is.EqualTo("10.00"));
            }
        }
    }
}
