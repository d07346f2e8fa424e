/*
 * Drives the main window's modules on a new data folder opened through Program.OpenDatabase. The
 * folder holds customer K-1, system A-1 and measurements 1 (O2) and 2 (CO). Field and Click reach
 * private fields and handlers by reflection. Answer and the inline timers close modal dialogs from
 * a WinForms Timer: a modal dialog blocks the call that opens it, but timer ticks still run in the
 * dialog's message loop. The fixture runs in an STA apartment because WinForms requires it. Tests
 * that need another program type or new data first dispose the form, then build a new one on the
 * same database.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComSoft;
using DalmeRex;
using ElnoRex;
using Infragistics.Win.UltraWinGrid;
using NUnit.Framework;
using SydaTia;

namespace Tests
{
    // 022 jobs from the main window on a data folder with one customer, one system and two measurements.
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class MeasurementJobTests
    {
        /// <summary>
        /// Folder, database and form are created in Open and released in Close in reverse order.
        /// </summary>
        private string m_strFolder;
        private Database m_database;
        private MainForm m_form;

        [SetUp]
        public void Open()
        {
            m_strFolder = Path.Combine(Path.GetTempPath(), "MeasurementJobTests-" + Guid.NewGuid().ToString("N"));
            m_database = Program.OpenDatabase(m_strFolder);
            FieldList fields = new FieldList();
            fields.AddField("CustomerIDShown", "K-1");
            fields.AddField("LastName", "Meier");
            // The customer is stored first; the system below refers to it as CustomerID "1".
            new Customer(m_database).Insert(ProgramType.ObberaComSoft, fields);
            fields = new FieldList();
            fields.AddField("CustomerID", "1");
            fields.AddField("SystemID", "1");
            fields.AddField("SystemIDShown", "A-1");
            new HeatingSystem(m_database).Insert(fields);
            // Measurement 1 holds O2 values 3, 4, 5, 8 a minute apart from 10:00; measurement 2
            // holds CO values 10 and 20 from 11:00.
            AddMeasurement("1", new DateTime(2024, 1, 8, 10, 0, 0), "O2", new[] { 3f, 4f, 5f, 8f });
            AddMeasurement("2", new DateTime(2024, 1, 8, 11, 0, 0), "CO", new[] { 10f, 20f });
            m_form = Quiet.MainForm(m_database, ProgramType.ObberaComSoft);
        }

        [TearDown]
        public void Close()
        {
            m_form.Dispose();
            m_database.disconnect();
            Directory.Delete(m_strFolder, true);
        }

        private void AddMeasurement(string strID, DateTime start, string strChannel, float[] values)
        {
            // The end time is one minute per value after the start, e.g. 10:04 for four values.
            XmlProtocol protocol = new XmlProtocol("obbera 350", start, start.AddMinutes(values.Length), null);
            protocol.AddChannel(strChannel, "%", -1);
            for (int i = 0; i < values.Length; i++)
                protocol.AddValues(start.AddMinutes(i), new[] { values[i] });
            FieldList fields = new FieldList();
            fields.AddField("MeasurementID", strID);
            fields.AddField("SystemID", "1");
            fields.AddField("Type", "3");
            fields.AddField("MeasureTime", start.ToString("G"));
            fields.AddField("EndTime", start.AddMinutes(values.Length).ToString("G"));
            // ViewShowsStatisticsPerRange relies on these ranges to split measurement 1 into rows
            // 0-1 and rows 2-3.
            fields.AddField("Ranges", "0$2$2$2$0$0");
            Assert.AreEqual(DatabaseError.NoError, new Measurement(m_database).Insert(fields, protocol.FinalizeString()));
        }

        internal static T Field<T>(object o, string name)
        {
            // Reads a private instance field by name. A wrong name gives a NullReferenceException,
            // a wrong type an InvalidCastException.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        internal static void Click(object o, string name, EventArgs e = null)
        {
            // Calls a private event handler with a null sender and the given args, or
            // EventArgs.Empty when none are passed.
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new object[] { null, e ?? EventArgs.Empty });
        }

        // Answers the modal dialogs the next click opens: message boxes with the button text, file dialogs with a file name.
        internal static Timer Answer(params string[] answers)
        {
            // Index of the next answer. The closure advances it only after a button was clicked,
            // so a tick that finds no button tries again 100 ms later.
            int next = 0;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The last modal form in OpenForms is the dialog now on top.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null || next >= answers.Length)
                    return;
                Control[] all = All(dialog).ToArray();
                // A file dialog is recognised by its editable combo box. An answer containing "/"
                // is taken as a path, typed into the combo and confirmed with "Save".
                ComboBox name = all.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name != null && answers[next].Contains("/"))
                    name.Text = answers[next];
                string text = name != null ? (answers[next].Contains("/") ? "Save" : answers[next]) : answers[next];
                // "&" marks a mnemonic in button text, so "&Yes" matches the answer "Yes".
                Button button = all.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text);
                if (button != null) { next++; button.PerformClick(); }
            };
            timer.Start();
            // The caller disposes the timer, usually through using, which stops further ticks.
            return timer;
        }

        /// <summary>
        /// Depth-first walk that yields each control before its children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        [Test]
        public void SearchListsTreeExportsZipAndDeletes()
        {
            // Assume marks the test inconclusive instead of failed when module 210 is absent.
            Assume.That(m_form.Moduls.Any(m => m.GetIndex() == 210), "SearchMeasurement (210) is built once ElnoRex.ImportExportXML/XLS exist");
            m_form.Show();
            Assert.IsTrue(m_form.ActivateModul(210));
            object modul = m_form.ActiveModul;
            UltraGrid list = Field<UltraGrid>(modul, "m_ultraGridList");
            Assert.AreEqual(2, list.Rows.Count);

            list.Rows[0].Selected = true;
            // The selection handler is called directly so the module updates its buttons for the
            // selected row.
            Click(modul, "OnSelectChangedList", new AfterSelectChangeEventArgs(typeof(UltraGridRow)));
            string zip = Path.Combine(m_strFolder, "export.zip");
            // Answer(zip) types the path into the save dialog that the export opens.
            using (Answer(zip))
                Click(modul, "OnExportClick");
            Assert.IsTrue(File.Exists(zip));

            // The UltraGrid hosts a DataGridView; its visible column headers are kept for
            // comparison after the delete.
            DataGridView view = list.Controls.OfType<DataGridView>().Single();
            string[] columns = view.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText).ToArray();
            // "Yes" confirms the delete question.
            using (Answer("Yes"))
                Click(modul, "OnDeleteClick");
            Assert.AreEqual(1, m_database.GetNumberOfRows("Measurement"));
            Assert.IsFalse(Field<Control>(modul, "m_buttonView").Enabled);   // the deleted row is no longer selected
            Assert.AreEqual(columns, view.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText).ToArray());   // the list keeps its columns

            // the user clicks the row's Type cell (the grid scrolls to it) and types into the box above the Type header
            view.CurrentCell = view.Rows[0].Cells["Type"];
            // Lets the grid scroll to the Type cell and move the filter boxes before hit-testing.
            Application.DoEvents();
            // Finds the visible filter box whose horizontal centre lies over the Type column at
            // the top of the grid.
            TextBox type = list.Controls.OfType<Panel>().Single().Controls.OfType<TextBox>().Single(b => b.Visible && view.HitTest(b.Left + b.Width / 2, 1).ColumnIndex == view.Columns["Type"].Index);
            // Type 3 matches the remaining measurement; 4 then matches none.
            type.Text = "3";
            Assert.AreEqual(1, list.Rows.Count);
            type.Text = "4";
            Assert.AreEqual(0, list.Rows.Count);
        }

        [Test]
        public void ClickOnTheFirstRowEnablesView()
        {
            m_form.Show();
            Assert.IsTrue(m_form.ActivateModul(210));
            object modul = m_form.ActiveModul;
            // Lets the module finish loading its list before a row is selected.
            Application.DoEvents();
            Field<UltraGrid>(modul, "m_ultraGridList").Rows[0].Selected = true;   // the user clicks the first row
            Assert.IsTrue(Field<Control>(modul, "m_buttonView").Enabled);
        }

        [Test]
        public void ConnectMergesTheColumnsOfBothMeasurements()
        {
            Assert.IsTrue(m_form.ActivateModul(210));
            object modul = m_form.ActiveModul;
            UltraGrid list = Field<UltraGrid>(modul, "m_ultraGridList");
            // Both measurements are selected, as the connect job needs two.
            list.Rows[0].Selected = list.Rows[1].Selected = true;
            Click(modul, "OnSelectChangedList", new AfterSelectChangeEventArgs(typeof(UltraGridRow)));
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>   // the location dialog: pick the system, then OK
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                // Picks the last list in the dialog that has items and selects its first entry,
                // the system.
                ListView locations = dialog == null ? null : All(dialog).OfType<ListView>().LastOrDefault(l => l.Items.Count > 0);
                if (locations == null) return;
                locations.Items[0].Selected = true;
                Field<Button>(dialog, "m_buttonOK").PerformClick();
            };
            using (timer)
            {
                timer.Start();
                Click(modul, "OnConnectClick");
            }
            // The join is stored as a third measurement with ID 3.
            Assert.AreEqual(3, m_database.GetNumberOfRows("Measurement"));
            string xml = File.ReadAllText(Directory.GetFiles(m_strFolder, "M00000003.XML").Single());
            StringAssert.Contains("<Values>6</Values>", xml);   // 4 O2 rows, then 2 CO rows
            StringAssert.Contains("<Name>O2</Name>", xml);
            StringAssert.Contains("<Name>CO</Name>", xml);
        }

        [Test]
        public void FormulaBuilderFromManageMeasureTypesReportsAnErrorThenTestsAndSavesTheFormula()
        {
            m_form.Dispose();   // Manage measure types sends the chosen user type and links on to the builder
            Config config = new Config(m_database);
            // Marks the machine as a 350 and creates user type 10000 "Dust", with 10001 as the
            // next free number.
            config.IsObbera350 = true;
            config.setValueMachine("UserMeasType.NextNumber", "10001");
            config.setValueMachine("UserMeasType.10000", "Dust");
            m_form = Quiet.MainForm(m_database, ProgramType.PDA);
            m_form.Show();
            Assert.IsTrue(m_form.ActivateModul(2000));
            Obbera.Modul.Interface types = m_form.ActiveModul;
            Field<ListView>(types, "m_dataListSelect").Items.Cast<ListViewItem>().Single(i => i.Text == "Dust").Selected = true;
            Field<Infragistics.Win.UltraWinTabControl.UltraTabPageControl>(types, "m_tabPageFormulaBuilder").Tab.Selected = true;
            // The edit button switches the active module from 2000 to the formula builder.
            Field<Button>(types, "m_buttonEditFormulaBuilder").PerformClick();
            Obbera.Modul.Interface builder = m_form.ActiveModul;
            Assert.AreEqual(2020, builder.GetIndex());
            // Steps through the wizard pages: type, a new column named "Excess air", then standard
            // columns.
            Click(builder, "OnNextTypeClicked");
            Field<RadioButton>(builder, "m_radioNewColumn").Checked = true;
            Field<TextBox>(builder, "m_textNewColumn").Text = "Excess air";
            Click(builder, "OnNextSelectColumnClicked");
            Field<RadioButton>(builder, "m_radioStandardColumns").Checked = true;
            Click(builder, "OnNextColumnsClicked");
            TextBoxBase formula = Field<TextBoxBase>(builder, "m_textFormula");
            string message = null;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                // Takes the text from the message box's private msgbox_text field and closes the
                // box. Only the latest message is kept.
                message = (string)dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                dialog.Close();
            };
            using (timer)
            {
                timer.Start();
                // The missing closing parenthesis makes the formula fail to compile, and the
                // builder reports it.
                formula.Text = "21 / (21 - VAR0";
                Click(builder, "OnTestFormulaClicked");
                StringAssert.Contains("cannot be compiled", message);
                formula.Text = "21 / (21 - VAR0)";
                Click(builder, "OnTestFormulaClicked");
            }
            Assert.AreEqual("The formula is correct.", message);
            Click(builder, "OnSaveFormulaClicked");
            Assert.AreEqual(2000, m_form.ActiveModul.GetIndex());
            // The formula is saved under "Formula.<type>.<column>"; the stored value starts with
            // the formula followed by ";".
            StringAssert.StartsWith("21 / (21 - VAR0);", new Config(m_database).getValueLong("Formula.10000.Excess air", ""));
            types = m_form.ActiveModul;   // Manage measure types lists it back for the type
            Field<ListView>(types, "m_dataListSelect").Items.Cast<ListViewItem>().Single(i => i.Text == "Dust").Selected = true;
            Field<Infragistics.Win.UltraWinTabControl.UltraTabPageControl>(types, "m_tabPageFormulaBuilder").Tab.Selected = true;
            // The formula tab of Manage measure types lists the saved column and formula from its
            // "Read" table.
            System.Data.DataSet listed = Field<Obbera.UI.Controls.TDataList>(types, "m_dataListFormula").DataSet;
            Assert.That(listed.Tables["Read"].Rows.Cast<System.Data.DataRow>().Select(r => r["Column"] + " = " + r["Formula"]), Is.EqualTo(new[] { "Excess air = 21 / (21 - VAR0)" }));
        }

        [Test]
        public void ViewShowsStatisticsPerRange()
        {
            Assume.That(m_form.Moduls.Any(m => m.GetIndex() == 230), "ViewMeasurement (230) is built once its ElnoRex members exist");
            Config config = new Config(m_database);
            // Enables min, max, mean and standard deviation for measure type 3.
            foreach (string strKey in new[] { "MeasureMin.3", "MeasureMax.3", "MeasureMean.3", "MeasureStdDev.3" })
                config.setValue(strKey, "1");
            Obbera.Modul.Interface view = m_form.Moduls.First(m => m.GetIndex() == 230);
            // The measurement is set before activation so the view loads measurement 1.
            view.SetActualMeasurement("1");
            Assert.IsTrue(m_form.ActivateModul(230));
            System.Data.DataTable results = Field<System.Data.DataTable>(view, "m_dataResults");
            // Decimal commas are replaced so the comparison does not depend on culture. Each group
            // lists min, max, mean and standard deviation. For the whole measurement the mean is 5
            // and the squared deviations 4, 1, 0, 9 sum to 14, so sqrt(14/4) ≈ 1.87 shows as 1.9.
            // For range 1 (3, 4) that gives 3.5 and 0.5, for range 2 (5, 8) 6.5 and 1.5.
            string[] column = results.Rows.Cast<System.Data.DataRow>().Select(r => ((string)r[1]).Replace(',', '.')).ToArray();
            // whole measurement 3,4,5,8; range 1 = rows 0-1 (3,4); range 2 = rows 2-3 (5,8)
            Assert.AreEqual(new[] { "3.0", "8.0", "5.0", "1.9", "3.0", "4.0", "3.5", "0.5", "5.0", "8.0", "6.5", "1.5" }, column);
        }

        [Test]
        public void ViewSavesPdfThroughTheGenericTemplateOfANewFolder()
        {
            Obbera.Modul.Interface view = m_form.Moduls.First(m => m.GetIndex() == 230);
            view.SetActualMeasurement("1");
            Assert.IsTrue(m_form.ActivateModul(230));
            string pdf = Path.Combine(m_strFolder, "view.pdf");
            // "OK" answers the first message, then the PDF path goes into the save dialog.
            using (Answer("OK", pdf))
                Click(view, "OnSavePDF");
            // pdftotext writes the PDF's text to a .txt file; WaitForExit makes sure the file
            // exists before it is read.
            System.Diagnostics.Process.Start("pdftotext", pdf + " " + pdf + ".txt").WaitForExit();
            StringAssert.Contains("Meier", File.ReadAllText(pdf + ".txt"));   // a customer field
            StringAssert.Contains("% O2", File.ReadAllText(pdf + ".txt"));    // the values table
        }

        [Test]
        public void ShortAnalysisRunsEMonAnalysisAndFillsTheFields()
        {
            m_form.Dispose();   // the energy-monitor tabs stand in the flue-gas program for types 910-999
            DateTime start = new DateTime(2024, 1, 9);
            XmlProtocol protocol = new XmlProtocol("obbera 175", start, start.AddMinutes(120), null);
            protocol.AddChannel("Flow", "m3/h", -1);
            // Alternating 1 and 2 over 120 minutes gives a mean flow of 1.5.
            for (int i = 0; i < 120; i++)
                protocol.AddValues(start.AddMinutes(i), new[] { i % 2 == 0 ? 1f : 2f });
            FieldList fields = new FieldList();
            fields.AddField("MeasurementID", "3");
            fields.AddField("SystemID", "1");
            fields.AddField("Type", "922");
            fields.AddField("MeasureTime", start.ToString("G"));
            fields.AddField("EndTime", start.AddMinutes(120).ToString("G"));
            new Measurement(m_database).Insert(fields, protocol.FinalizeString());
            // The form is rebuilt as the flue-gas program so the view shows the energy-monitor
            // tabs for type 922.
            m_form = Quiet.MainForm(m_database, ProgramType.ptFlueGas);
            Obbera.Modul.Interface view = m_form.Moduls.First(m => m.GetIndex() == 230);
            view.SetActualMeasurement("3");
            Timer timer = new Timer { Interval = 100 };   // a new folder lacks the energy-monitor templates: OK, and Yes to make them
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                // Clicks the first OK or Yes button of any open modal dialog on every tick.
                Button button = dialog == null ? null : All(dialog).OfType<Button>().FirstOrDefault(b => b.Text == "OK" || b.Text == "Yes");
                button?.PerformClick();
            };
            using (timer)
            {
                timer.Start();
                Assert.IsTrue(m_form.ActivateModul(230));
                // The analysis tab is found by its type name in the view's private tab-page list.
                object analysis = Field<System.Collections.ArrayList>(view, "m_arrayTabPages").Cast<object>().Single(t => t.GetType().Name == "TabPageBasisAnalysis");
                Click(analysis, "OnButtonAnalysis");
            }
            fields = new FieldList();
            // The analysis results are stored as application data of measurement 3.
            new Measurement(m_database).GetApplicationData("3", fields);
            Assert.AreEqual("1", fields.GetField("EMonShortAnalysis"));
            Assert.AreEqual("120", fields.GetField("AnzahlMesswerte"));
            StringAssert.StartsWith("1", fields.GetField("MittlererVolumenStrom"));   // 1.50 in the current culture
        }

        [Test]
        public void ShortAnalysisOfASummerDayMeasurementMakesItTheSummerType()
        {
            m_form.Dispose();
            DateTime start = new DateTime(2024, 7, 9);
            XmlProtocol protocol = new XmlProtocol("obbera 175", start, start.AddMinutes(120), null);
            protocol.AddChannel("Flow", "m3/h", -1);
            for (int i = 0; i < 120; i++)
                protocol.AddValues(start.AddMinutes(i), new[] { 1f });
            FieldList fields = new FieldList();
            fields.AddField("MeasurementID", "3");
            fields.AddField("SystemID", "1");
            fields.AddField("Type", "922");
            fields.AddField("MeasureTime", start.ToString("G"));
            fields.AddField("EndTime", start.AddMinutes(120).ToString("G"));
            new Measurement(m_database).Insert(fields, protocol.FinalizeString());
            Formular formular = new Formular(m_database);
            // A form is created for the measurement's day and linked to measurement 3 below.
            string strFormularID = formular.Create("D0000002000", "Summer day", start);
            new Measurement(m_database).UpdateFormularID("3", strFormularID);
            fields = new FieldList();
            fields.AddField("IsSummer", "1");   // the form's summer box ticked
            formular.WriteData(strFormularID, fields);
            m_form = Quiet.MainForm(m_database, ProgramType.ptFlueGas);
            Obbera.Modul.Interface view = m_form.Moduls.First(m => m.GetIndex() == 230);
            view.SetActualMeasurement("3");
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                Button button = dialog == null ? null : All(dialog).OfType<Button>().FirstOrDefault(b => b.Text == "OK" || b.Text == "Yes");
                button?.PerformClick();
            };
            using (timer)
            {
                timer.Start();
                Assert.IsTrue(m_form.ActivateModul(230));
                object analysis = Field<System.Collections.ArrayList>(view, "m_arrayTabPages").Cast<object>().Single(t => t.GetType().Name == "TabPageBasisAnalysis");
                Click(analysis, "OnButtonAnalysis");
            }
            // After the analysis the stored type of measurement 3 is expected to change from 922
            // to 923. Convert.ToString accepts whatever type the column returns.
            Assert.AreEqual("923", Convert.ToString(m_database.FillDataSet("SELECT Type FROM Measurement WHERE MeasurementID = '3'").Tables[0].Rows[0][0]));
        }
    }
}
