using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrateVan;
using ComSoft;
using DalmeRex;
using NUnit.Framework;
using SydaTia;

namespace Tests
{
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class ReportsTests
    {
        static string NewFolder() { return Path.Combine(Path.GetTempPath(), "ReportsTests-" + Guid.NewGuid().ToString("N")); }

        static T Get<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        static void Call(object o, string name, params object[] args)
        {
            o.GetType().BaseType.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T found = c as T ?? Find<T>(c);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Answers the next modal dialog (message box, entry dialog) with the given action.</summary>
        static readonly System.Collections.Generic.List<Timer> s_timers = new System.Collections.Generic.List<Timer>();

        [TearDown]
        public void StopDialogAnswers()
        {
            s_timers.ForEach(t => t.Dispose());
            s_timers.Clear();
        }

        static void OnNextDialog(Action<Form> answer)
        {
            Timer timer = new Timer { Interval = 100 };
            s_timers.Add(timer);
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog == null) return;
                timer.Stop();
                answer(dialog);
            };
            timer.Start();
        }

        [Test]
        public void ReportDesignSavesTemplateReopensItAndWritesPdf()
        {
            string folder = NewFolder();
            Database database = Program.OpenDatabase(folder);
            using (MainForm form = Quiet.MainForm(database, ProgramType.ObberaComSoft))
            {
                form.Show();
                Assert.That(form.ActivateModul(12000), Is.True);
                object modul = form.ActiveModul;

                bool okWhileEmpty = true;
                OnNextDialog(f =>
                {
                    Obbera.UI.Controls.SimpleEntry entry = (Obbera.UI.Controls.SimpleEntry)f;
                    entry.TextEntry = "";
                    okWhileEmpty = ((Button)f.AcceptButton).Enabled;
                    entry.TextEntry = "Service report";
                    f.DialogResult = DialogResult.OK;
                });
                Get<Button>(modul, "m_buttonNew").PerformClick();
                Assert.That(okWhileEmpty, Is.False);

                TReport report = Get<TReport>(modul, "m_report");
                int before = report.ReportFields.Count;
                Call(modul, "OnFieldAdded", modul, new TFieldAddedEventArgs(new Rectangle(100, 2500, 800, 60)));
                Get<TextBox>(modul, "m_textStatic").Text = "Checked by the service";
                Call(modul, "OnFieldAdded", modul, new TFieldAddedEventArgs(new Rectangle(100, 2600, 800, 60)));
                Get<RadioButton>(modul, "m_radioField").PerformClick();
                OnNextDialog(f =>
                {
                    TreeView tree = Find<TreeView>(f);
                    tree.SelectedNode = tree.Nodes.Find("CustomerLastname", true)[0];
                    ((Button)f.AcceptButton).PerformClick();
                });
                Call(modul, "OnDataFieldClicked", modul, EventArgs.Empty);
                Get<Button>(modul, "m_buttonSave").PerformClick();

                TReport reopened = new TReport(database);
                Assert.That(reopened.ReadTemplate("MeasureData.10000", ReportType.PrintReport, ProgramType.ObberaComSoft), Is.True);
                Assert.That(reopened.ReportFields.Count, Is.EqualTo(before + 2));
                Assert.That(reopened.ReportFields.Cast<TReportField>().Select(x => x.Text), Does.Contain("Checked by the service").And.Contain("CustomerLastname"));

                FieldList data = new FieldList();
                data.AddField("CustomerLastname", "Miller");
                string pdf = Path.Combine(folder, "report.pdf");
                new PDFWriter(reopened).SavePDF(new[] { data }, null, pdf);
                Assert.That(File.ReadAllBytes(pdf).Take(5), Is.EqualTo(new[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' }));
                form.Close();
            }
        }
    
        /// <summary>Types the file name into Mono's file dialog and confirms it.</summary>
        static void AnswerFileDialog(Form f, string file)
        {
            ComboBox name = FindAll<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            name.Text = file;
            ((Button)f.AcceptButton).PerformClick();
        }

        static System.Collections.Generic.IEnumerable<T> FindAll<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) yield return (T)c;
                foreach (T inner in FindAll<T>(c)) yield return inner;
            }
        }

        [Test]
        public void UserMeasureTypeIsCreatedExportedAndImported()
        {
            string folder = NewFolder();
            Database database = Program.OpenDatabase(folder);
            Config config = new Config(database);
            config.IsObbera350 = true;
            config.setValueLongMachine("UserMeasPgm.350.10000", "<Program><StopCondition>1</StopCondition><Cycle>2</Cycle><Counts>50</Counts></Program>");
            using (MainForm form = Quiet.MainForm(database, ProgramType.ProgramLoggerEvaluation))
            {
                form.Show();
                Assert.That(form.ActivateModul(2000), Is.True);
                object modul = form.ActiveModul;
                OnNextDialog(f => { ((Obbera.UI.Controls.SimpleEntry)f).TextEntry = "Flue test"; f.DialogResult = DialogResult.OK; });
                Get<Button>(modul, "m_buttonNew").PerformClick();
                ListView list = Get<ListView>(modul, "m_dataListSelect");
                ListViewItem item = list.Items.Cast<ListViewItem>().First(i => i.Text == "Flue test");
                Assert.That(item.SubItems[2].Text, Is.EqualTo("10000"));
                item.Selected = true;
                Get<Infragistics.Win.UltraWinTabControl.UltraTabPageControl>(modul, "m_tabPageLoggerProgramm").Tab.Selected = true;
                FieldList programme = Get<Obbera.UI.Controls.TDisplayList>(modul, "m_displayLoggerProgramm").FieldList;
                Assert.That(programme.GetField("Cycle"), Is.EqualTo("2"));
                Assert.That(programme.GetField("Counts"), Is.EqualTo("50"));

                Get<Infragistics.Win.UltraWinTabControl.UltraTabPageControl>(modul, "m_tabPageMeasureRanges").Tab.Selected = true;
                Get<RadioButton>(modul, "m_radioDefaultRanges").Checked = true;
                Get<NumericUpDown>(modul, "m_numericStart1").Value = 3;
                Get<NumericUpDown>(modul, "m_numericCount1").Value = 4;
                Get<Button>(modul, "m_buttonSaveRanges").PerformClick();
                Assert.That(config.getValueLongMachine("MeasureRanges.10000", ""), Does.StartWith("2$4$"));

                string zip = Path.Combine(folder, "Flue test copy.zip");
                OnNextDialog(f => AnswerFileDialog(f, zip));
                Get<Button>(modul, "m_buttonExport").PerformClick();
                Assert.That(File.Exists(zip), Is.True);

                OnNextDialog(f => AnswerFileDialog(f, zip));
                Get<Button>(modul, "m_buttonImport").PerformClick();
                Assert.That(list.Items.Cast<ListViewItem>().Any(i => i.Text == "Flue test copy" && i.SubItems[2].Text == "10001"), Is.True);
                Assert.That(config.getValueLongMachine("MeasureRanges.10001", ""), Is.EqualTo(config.getValueLongMachine("MeasureRanges.10000", "")));
                form.Close();
            }
        }
    
        /// <summary>An entry form "Inspection" with a required field Flue (0..100) and a field Note, saved through TReport.</summary>
        static void CreateEntryTemplate(Database database)
        {
            TReport template = new TReport(database);
            Assert.That(template.GenerateNewEntryTemplate("Inspection"), Is.True);
            Assert.That(template.ReadTemplate("Inspection", ReportType.EntryReport, ProgramType.EntryCC), Is.True);
            TReportField flue = template.ReportFields.Add(1, 100, 200, 600, 60);
            flue.Type = TReportFieldType.entryField;
            flue.FieldID = "Flue";
            flue.Required = true;
            flue.MinValue = 0;
            flue.MaxValue = 100;
            TReportField note = template.ReportFields.Add(1, 100, 300, 600, 60);
            note.Type = TReportFieldType.entryField;
            note.FieldID = "Note";
            Assert.That(template.SaveTemplate(ReportType.EntryReport, null), Is.True);
        }

        static void AnswerMessage(Form f, string button, Action<string> text)
        {
            text((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f)); // Mono's MessageBoxForm paints its text
            FindAll<Button>(f).First(b => b.Text.Replace("&", "") == button).PerformClick();
        }

        [Test]
        public void ManageEntryReportsCreatesAndFillsForm()
        {
            string folder = NewFolder();
            Database database = Program.OpenDatabase(folder);
            CreateEntryTemplate(database);
            using (MainForm form = Quiet.MainForm(database, ProgramType.EntryCC))
            {
                form.Show();
                Assert.That(form.ActivateModul(240), Is.True);
                object modul = form.ActiveModul;
                string question = null;
                OnNextDialog(f =>
                {
                    ListBox templates = Get<ListBox>(f, "m_listTemplate");
                    templates.SelectedIndex = templates.Items.IndexOf("Inspection");
                    Get<TextBox>(f, "m_textName").Text = "Boiler room";
                    OnNextDialog(edit =>
                    {
                        FormEditControl control = Get<FormEditControl>(edit, "m_formEditControl");
                        Assert.That(control.CheckRequired(), Is.False);
                        control.FieldsData.SetField("Flue", "150");
                        control.FieldsData.SetField("Note", "soot");
                        Assert.That(control.CheckRequired(), Is.True);
                        Assert.That(control.CheckLimits(), Is.False);
                        OnNextDialog(box => AnswerMessage(box, "Yes", t => question = t));
                        Get<Button>(edit, "m_buttonOK").PerformClick();
                    });
                    Get<Button>(f, "m_buttonOK").PerformClick();
                });
                Get<Button>(modul, "m_buttonNew").PerformClick();
                Assert.That(question, Does.Contain("outside their limits"));

                ListView list = Get<ListView>(modul, "m_dataList");
                Assert.That(list.Items.Count, Is.EqualTo(1));
                FieldList data = new FieldList();
                new Formular(database).GetFormularDetails(list.Items[0].Text, false, data);
                Assert.That(data.GetField("Flue"), Is.EqualTo("150"));
                Assert.That(data.GetField("Note"), Is.EqualTo("soot"));
                form.Close();
            }
        }

        [Test]
        public void SaveTemplateRefusesFieldIdNotStartingWithLetter()
        {
            Database database = Program.OpenDatabase(NewFolder());
            CreateEntryTemplate(database);
            TReport template = new TReport(database);
            template.ReadTemplate("Inspection", ReportType.EntryReport, ProgramType.EntryCC);
            template.ReportFields[0].FieldID = "1Flue";
            string message = null;
            OnNextDialog(box => AnswerMessage(box, "OK", t => message = t));
            Assert.That(template.SaveTemplate(ReportType.EntryReport, null), Is.False);
            Assert.That(message, Does.Contain("must begin with a letter").And.Contain("1Flue"));
        }
    
        [TestCase(1, "Minimum", "1.5", "-"), TestCase(2, "Maximum", "3.5", "8"), TestCase(3, "Average", "2.5", "7"), SetCulture("en-US")]
        public void DataTablePrinterSummaryRowSkipsDashesAndStars(int tableType, string label, string first, string second)
        {
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add("Time"); table.Columns.Add("O2"); table.Columns.Add("CO");
            table.Rows.Add("10:00", "1.5", "-");
            table.Rows.Add("10:01", "*3.5", tableType == 1 ? "-" : "6");
            table.Rows.Add("10:02", "2.5", tableType == 1 ? "-" : "8");
            BrateVan.Printing.DataTablePrinter printer = new BrateVan.Printing.DataTablePrinter(table, true) { TableType = tableType, TableRange = 0 };
            typeof(BrateVan.Printing.DataTablePrinter).GetMethod("AddSummary", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(printer, null);
            System.Data.DataRow summary = Get<System.Data.DataTable>(printer, "m_dataTable").Rows[3];
            Assert.That(summary.ItemArray, Is.EqualTo(new object[] { label, first, second }));
        }
    }
}
