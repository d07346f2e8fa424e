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
        static void OnNextDialog(Action<Form> answer)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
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
    }
}

