/*
 * Exercises the report designer, the measure type manager, the entry form manager and the data
 * sheet designer through their private controls. It also tests TReport templates, the PDF writers,
 * FormEditControl's tab order and DataTablePrinter's summary rows directly. Get reads private
 * fields and Call invokes private handlers. OnNextDialog answers a dialog that a blocking click
 * opens and has to be registered before that click; for nested dialogs, the answer for the inner
 * one is registered inside the outer answer before its button is pressed. Every timer is kept in
 * s_timers and disposed after each test, so an answer that never fired cannot act later.
 */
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
        /// <summary>
        /// A fresh GUID on each call means every test opens an empty database.
        /// </summary>
        static string NewFolder() { return Path.Combine(Path.GetTempPath(), "ReportsTests-" + Guid.NewGuid().ToString("N")); }

        /// <summary>
        /// Walks the whole chain from the runtime type upward and throws MissingFieldException when
        /// no type declares the name.
        /// </summary>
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
            // Only the direct base type is searched. Arguments are passed as given, so callers
            // supply the sender and event args themselves.
            o.GetType().BaseType.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        /// <summary>
        /// Depth-first: each child is tested, then its own subtree, before the next sibling.
        /// Returns null when nothing matches.
        /// </summary>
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
            // Disposing stops any timer whose dialog never appeared, so it cannot answer a dialog
            // in a later test.
            s_timers.ForEach(t => t.Dispose());
            s_timers.Clear();
        }

        /// <summary>
        /// Checks ten times a second for a modal form and answers the last one in
        /// Application.OpenForms, the newest when dialogs are nested. The timer stops before the
        /// answer runs, so it acts only once.
        /// </summary>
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

                // Starts as true, so the assertion below passes only if the dialog ran and found
                // OK disabled.
                bool okWhileEmpty = true;
                OnNextDialog(f =>
                {
                    Obbera.UI.Controls.SimpleEntry entry = (Obbera.UI.Controls.SimpleEntry)f;
                    // With an empty name OK must be disabled. Then the real name is entered and
                    // the dialog is closed by setting DialogResult.
                    entry.TextEntry = "";
                    okWhileEmpty = ((Button)f.AcceptButton).Enabled;
                    entry.TextEntry = "Service report";
                    f.DialogResult = DialogResult.OK;
                });
                // Blocks in the name dialog until the timer answers it.
                Get<Button>(modul, "m_buttonNew").PerformClick();
                Assert.That(okWhileEmpty, Is.False);

                TReport report = Get<TReport>(modul, "m_report");
                // Counted after New, so the two fields added below can be checked against this
                // number.
                int before = report.ReportFields.Count;
                Call(modul, "OnFieldAdded", modul, new TFieldAddedEventArgs(new Rectangle(100, 2500, 800, 60)));
                // The static text goes to the field that was just added, because that is the
                // design's current field.
                Get<TextBox>(modul, "m_textStatic").Text = "Checked by the service";
                Call(modul, "OnFieldAdded", modul, new TFieldAddedEventArgs(new Rectangle(100, 2600, 800, 60)));
                // Turns the second field into a data field. OnDataFieldClicked then opens the
                // picker that the answer above handles.
                Get<RadioButton>(modul, "m_radioField").PerformClick();
                string[] categories = null;
                OnNextDialog(f =>
                {
                    TreeView tree = Find<TreeView>(f);
                    categories = tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                    // Find with searchAllChildren set to true looks up the node by its key at any
                    // depth.
                    tree.SelectedNode = tree.Nodes.Find("CustomerLastName", true)[0];
                    ((Button)f.AcceptButton).PerformClick();
                });
                Call(modul, "OnDataFieldClicked", modul, EventArgs.Empty);
                // The top-level nodes must include User, and no node may show a raw Category. key
                // as its text.
                Assert.That(categories, Does.Contain("User").And.None.StartsWith("Category."));
                Get<Button>(modul, "m_buttonSave").PerformClick();

                TReport reopened = new TReport(database);
                // The first new template is stored as MeasureData.10000. A second TReport reads it
                // back from the database as it was saved.
                Assert.That(reopened.ReadTemplate("MeasureData.10000", ReportType.PrintReport, ProgramType.ObberaComSoft), Is.True);
                Assert.That(reopened.ReportFields.Count, Is.EqualTo(before + 2));
                // The data field keeps its field name as its text.
                Assert.That(reopened.ReportFields.Cast<TReportField>().Select(x => x.Text), Does.Contain("Checked by the service").And.Contain("CustomerLastName"));

                FieldList data = new FieldList();
                data.AddField("CustomerLastName", "Miller");
                string pdf = Path.Combine(folder, "report.pdf");
                new PDFWriter(reopened).SavePDF(new[] { data }, null, pdf);
                // The first five bytes must be the %PDF- header.
                Assert.That(File.ReadAllBytes(pdf).Take(5), Is.EqualTo(new[] { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-' }));
                form.Close();
            }
        }
    
        [Test]
        public void ReportDesignShowsTheChosenAlignmentAgainAndThePdfPlacesTheTextSo()
        {
            string folder = NewFolder();
            Database database = Program.OpenDatabase(folder);
            using (MainForm form = Quiet.MainForm(database, ProgramType.ObberaComSoft))
            {
                form.Show();
                Assert.That(form.ActivateModul(12000), Is.True);
                object modul = form.ActiveModul;
                OnNextDialog(f => { ((Obbera.UI.Controls.SimpleEntry)f).TextEntry = "Aligned"; f.DialogResult = DialogResult.OK; });
                Get<Button>(modul, "m_buttonNew").PerformClick();
                TDesignControl design = Get<TDesignControl>(modul, "m_designControl");
                // The alignment combo sits inside an entry mask and is reached by its control
                // name.
                ComboBox alignment = (ComboBox)Get<Obbera.UI.Controls.TEntryMask>(modul, "m_entryAlignment").GetControl1ByName1("Alignment");
                var fields = new System.Collections.Generic.List<TReportField>();
                for (int i = 0; i < 5; i++)
                {
                    // Fields start at y 1000, are 200 units apart and 150 high; the pixel check
                    // below works out the same bands again.
                    Call(modul, "OnFieldAdded", modul, new TFieldAddedEventArgs(new Rectangle(100, 1000 + 200 * i, 1800, 150)));
                    Assert.That(alignment.Text, Is.EqualTo("Left"), "a new field is left-aligned");
                    // Field 3 gets thirty extra words, so its text runs over several lines and
                    // justification shows. The other texts are single words.
                    Get<TextBox>(modul, "m_textStatic").Text = "Word" + i + (i == 3 ? string.Concat(Enumerable.Repeat(" justified", 30)) : "");
                    alignment.SelectedIndex = i; // Left, Center, Right, Full justify, Left center
                    // The design's current field is the one just added and set; it is kept for the
                    // reload loop.
                    fields.Add(design.ActualField);
                }
                for (int i = 0; i < 5; i++)
                {
                    // Cleared first, so a matching index afterwards can only come from reading the
                    // field back.
                    alignment.SelectedIndex = -1;
                    design.ActualField = fields[i];
                    // Invoked directly, as if the design had switched fields; this is expected to
                    // refill the alignment combo from the field.
                    typeof(TDesignControl).GetMethod("OnActualFieldChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(design, new object[] { fields[i] });
                    Assert.That(alignment.SelectedIndex, Is.EqualTo(i));
                }
                Get<Button>(modul, "m_buttonSave").PerformClick();

                TReport reopened = new TReport(database);
                Assert.That(reopened.ReadTemplate("MeasureData.10000", ReportType.PrintReport, ProgramType.ObberaComSoft), Is.True);
                string pdf = Path.Combine(folder, "aligned.pdf");
                new PDFWriter(reopened).SavePDF(new[] { new FieldList() }, null, pdf);
                // With -bbox, pdftotext writes each word into an HTML file with its xMin, yMin,
                // xMax and yMax as attributes.
                System.Diagnostics.Process.Start("pdftotext", "-bbox " + pdf + " " + pdf + ".html").WaitForExit();
                string html = File.ReadAllText(pdf + ".html");
                // Takes the number of the given attribute on the word element whose text is
                // exactly Word followed by i. It is parsed with the invariant culture because the
                // file uses dots.
                Func<int, string, double> at = (i, attribute) => double.Parse(System.Text.RegularExpressions.Regex.Match(html,
                    attribute + "=\"([0-9.]+)\"[^>]*>Word" + i + "<").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                // Left, full justify and left center start at the same x within one point, and
                // centred text starts further right than left-aligned text.
                Assert.That(at(0, "xMin"), Is.LessThan(at(1, "xMin")).And.EqualTo(at(3, "xMin")).Within(1).And.EqualTo(at(4, "xMin")).Within(1));
                // Right-aligned text starts further right than centred text.
                Assert.That(at(1, "xMin"), Is.LessThan(at(2, "xMin")));
                // The largest xMax among the justified words marks the right edge of the justified
                // lines. It is compared with where the right-aligned word ends.
                Assert.That(System.Text.RegularExpressions.Regex.Matches(html, "xMax=\"([0-9.]+)\"[^>]*>justified<").Cast<System.Text.RegularExpressions.Match>()
                    .Max(m => double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)), Is.EqualTo(at(2, "xMax")).Within(1), "justified lines reach the right edge");
                // The fields are equally spaced, so equal offsets inside their boxes would give
                // equal gaps. For example, with Word2 at yMin 300 and Word3 at 320 the gap is 20,
                // so Word4 must start below 342.
                Assert.That(at(4, "yMin") - at(3, "yMin"), Is.GreaterThan(at(3, "yMin") - at(2, "yMin") + 2), "left center sits lower in its box");

                // the page as TReport prints it (through the preview): justified lines reach the right edge, the last stays left
                PrintPreviewControl control = new PrintPreviewControl();
                // PrintPreview sets up the control's document. Swapping in a
                // PreviewPrintController and printing renders each page to an image in memory.
                reopened.PrintPreview(control);
                System.Drawing.Printing.PreviewPrintController preview = new System.Drawing.Printing.PreviewPrintController();
                control.Document.PrintController = preview;
                control.Document.Print();
                Bitmap page = (Bitmap)preview.GetPreviewPageInfo()[0].Image;
                // The page's dpi turns template units into pixels. Dividing by 254 per inch makes
                // one unit a tenth of a millimetre.
                float dpi = Graphics.FromImage(page).DpiY;
                // For each pixel row in field i's band, finds the rightmost x whose red value is
                // below 128, or 0 for a blank row. At 100 dpi field 3 starts at
                // (1000+600)*100/254, which truncates to row 629, and spans 150*100/254, which
                // truncates to 59 rows.
                Func<int, int[]> rights = i => Enumerable.Range((int)((1000 + 200 * i) * dpi / 254), (int)(150 * dpi / 254))
                    .Select(y => Enumerable.Range(0, page.Width).LastOrDefault(x => page.GetPixel(x, y).R < 128)).ToArray();
                Assert.That(rights(3).Max(), Is.EqualTo(rights(2).Max()).Within(2), "printed justified lines reach the right edge");
                // The lowest row with ink belongs to the last line, and that line must end before
                // half of the right edge.
                Assert.That(rights(3).Last(r => r > 0), Is.LessThan(rights(2).Max() / 2), "the last line stays left");
                form.Close();
            }
        }

        [Test]
        public void PdfImageWriterPutsTheBitmapOnAnA4Page()
        {
            string pdf = Path.Combine(Path.GetTempPath(), "ReportsTests-" + Guid.NewGuid().ToString("N") + ".pdf");
            using (Bitmap chart = new Bitmap(300, 150))
            {
                using (Graphics g = Graphics.FromImage(chart)) g.Clear(Color.Red);
                // A red bitmap of 300 by 150 pixels. The PDF is then read as ASCII, because its
                // header and dictionaries are plain bytes.
                PDFImageWriter.SaveBitmapAsPDF(chart, pdf);
            }
            string text = System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(pdf));
            // 595 is the width of an A4 page in PDF points. The image object must also be present.
            Assert.That(text, Does.StartWith("%PDF-").And.Contain("/Subtype /Image").And.Contain("595"));
        }

        /// <summary>Types the file name into Mono's file dialog and confirms it.</summary>
        static void AnswerFileDialog(Form f, string file)
        {
            // The first editable combo box is taken as the file name entry.
            ComboBox name = FindAll<ComboBox>(f).First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            name.Text = file;
            ((Button)f.AcceptButton).PerformClick();
        }

        /// <summary>
        /// Lazily yields every descendant of type T, each control before its own children.
        /// </summary>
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
            // A logger programme is stored for number 10000 before the type exists. The type
            // created below gets that number, as the SubItems check shows, and so it shows Cycle 2
            // and 50 readings.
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
                // The third column holds the type's number.
                Assert.That(item.SubItems[2].Text, Is.EqualTo("10000"));
                item.Selected = true;
                Get<Infragistics.Win.UltraWinTabControl.UltraTabPageControl>(modul, "m_tabPageLoggerProgramm").Tab.Selected = true;
                FieldList programme = Get<Obbera.UI.Controls.TDisplayList>(modul, "m_displayLoggerProgramm").FieldList;
                Assert.That(programme.GetField("Cycle"), Is.EqualTo("2"));
                // The Counts value appears under the label Number of readings.
                Assert.That(programme.GetField("Number of readings"), Is.EqualTo("50"));

                Get<Infragistics.Win.UltraWinTabControl.UltraTabPageControl>(modul, "m_tabPageMeasureRanges").Tab.Selected = true;
                Get<RadioButton>(modul, "m_radioDefaultRanges").Checked = true;
                Get<NumericUpDown>(modul, "m_numericStart1").Value = 3;
                // Set through Text, the way typing would set it, and not through Value.
                Get<NumericUpDown>(modul, "m_numericCount1").Text = "4";   // typed
                Get<Button>(modul, "m_buttonSaveRanges").PerformClick();
                // A start of 3 and a count of 4 are stored as a string beginning with 2$4$; the
                // start is stored one lower than shown.
                Assert.That(config.getValueLongMachine("MeasureRanges.10000", ""), Does.StartWith("2$4$"));

                // Export and import use the same path. The imported type takes its name from the
                // file name without .zip and gets the next number, 10001.
                string zip = Path.Combine(folder, "Flue test copy.zip");
                OnNextDialog(f => AnswerFileDialog(f, zip));
                Get<Button>(modul, "m_buttonExport").PerformClick();
                Assert.That(File.Exists(zip), Is.True);

                OnNextDialog(f => AnswerFileDialog(f, zip));
                Get<Button>(modul, "m_buttonImport").PerformClick();
                Assert.That(list.Items.Cast<ListViewItem>().Any(i => i.Text == "Flue test copy" && i.SubItems[2].Text == "10001"), Is.True);
                // The ranges travel with the export: the copy's entry equals the original's.
                Assert.That(config.getValueLongMachine("MeasureRanges.10001", ""), Is.EqualTo(config.getValueLongMachine("MeasureRanges.10000", "")));
                list.Select();
                Assert.That(form.ActivateModul(1), Is.True);  // its tabs go, with the focus on one of their pages
                form.Close();
            }
        }
    
        [Test]
        public void ManageMeasureTypesOpensTheReportDesigner()
        {
            Database database = Program.OpenDatabase(NewFolder());
            Config config = new Config(database);
            config.IsObbera350 = true;
            // Type 10000, named Dust, is set up directly in the config and not through the dialog.
            config.setValueMachine("UserMeasType.NextNumber", "10001");
            config.setValueMachine("UserMeasType.10000", "Dust");
            using (MainForm form = Quiet.MainForm(database, ProgramType.ProgramLoggerEvaluation))
            {
                form.Show();
                Assert.That(form.ActivateModul(2000), Is.True);
                object modul = form.ActiveModul;
                Get<ListView>(modul, "m_dataListSelect").Items.Cast<ListViewItem>().Single(i => i.Text == "Dust").Selected = true;
                Get<Infragistics.Win.UltraWinTabControl.UltraTabPageControl>(modul, "m_tabPageReportDesigner").Tab.Selected = true;
                Get<Button>(modul, "m_buttonEditReportDesigner").PerformClick();
                // The edit button switches the main window to the report designer module.
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo(12000));
                // the designer opens the type's template, made the first time and found the second
                Assert.That(Get<string>(form.ActiveModul, "m_strTemplate"), Is.EqualTo("MeasureData.10000"));
                // One field is added and saved, so the second visit can show that the same
                // template was opened again.
                int fields = Get<TReport>(form.ActiveModul, "m_report").ReportFields.Count;
                Call(form.ActiveModul, "OnFieldAdded", form.ActiveModul, new TFieldAddedEventArgs(new Rectangle(100, 2500, 800, 60)));
                Get<Button>(form.ActiveModul, "m_buttonSave").PerformClick();
                Assert.That(form.ActivateModul(2000), Is.True);
                Get<ListView>(modul, "m_dataListSelect").Items.Cast<ListViewItem>().Single(i => i.Text == "Dust").Selected = true;
                Get<Infragistics.Win.UltraWinTabControl.UltraTabPageControl>(modul, "m_tabPageReportDesigner").Tab.Selected = true;
                Get<Button>(modul, "m_buttonEditReportDesigner").PerformClick();
                // One more field than before shows that the stored template was found and not made
                // anew.
                Assert.That(Get<TReport>(form.ActiveModul, "m_report").ReportFields.Count, Is.EqualTo(fields + 1));
                form.Close();
            }
        }

        /// <summary>An entry form "Inspection" with a required field Flue (0..100) and a field Note, saved through TReport.</summary>
        static void CreateEntryTemplate(Database database)
        {
            TReport template = new TReport(database);
            // GenerateNewEntryTemplate creates the empty form, and ReadTemplate loads it so fields
            // can be added.
            Assert.That(template.GenerateNewEntryTemplate("Inspection"), Is.True);
            Assert.That(template.ReadTemplate("Inspection", ReportType.EntryReport, ProgramType.EntryCC), Is.True);
            TReportField flue = template.ReportFields.Add(1, 100, 200, 600, 60);
            flue.Type = TReportFieldType.entryField;
            flue.FieldID = "Flue";
            // Required and the limits of 0 to 100 are set on Flue only; Note stays optional and
            // has no limits.
            flue.Required = true;
            flue.MinValue = 0;
            flue.MaxValue = 100;
            TReportField note = template.ReportFields.Add(1, 100, 300, 600, 60);
            note.Type = TReportFieldType.entryField;
            note.FieldID = "Note";
            Assert.That(template.SaveTemplate(ReportType.EntryReport, null), Is.True);
        }

        /// <summary>
        /// The message text goes to the callback before any button is clicked. The button is
        /// matched by its caption with &amp; removed, since &amp; only marks the mnemonic.
        /// </summary>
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
                // Set from the message box about out-of-limit values, which is answered Yes.
                string question = null;
                // Three dialogs nest here: the new-form dialog, the edit form that its OK opens,
                // and the message box that the edit form's OK raises. Each answer is registered
                // before the click that opens the next dialog, because that click blocks.
                OnNextDialog(f =>
                {
                    ListBox templates = Get<ListBox>(f, "m_listTemplate");
                    templates.SelectedIndex = templates.Items.IndexOf("Inspection");
                    Get<TextBox>(f, "m_textName").Text = "Boiler room";
                    OnNextDialog(edit =>
                    {
                        FormEditControl control = Get<FormEditControl>(edit, "m_formEditControl");
                        // Flue is required and still empty, so the required check fails.
                        Assert.That(control.CheckRequired(), Is.False);
                        control.FieldsData.SetField("Flue", "150");
                        control.FieldsData.SetField("Note", "soot");
                        Assert.That(control.CheckRequired(), Is.True);
                        // 150 lies outside Flue's limits of 0 to 100, so the limit check fails
                        // while the required check now passes.
                        Assert.That(control.CheckLimits(), Is.False);
                        OnNextDialog(box => AnswerMessage(box, "Yes", t => question = t));
                        Get<Button>(edit, "m_buttonOK").PerformClick();
                    });
                    Get<Button>(f, "m_buttonOK").PerformClick();
                });
                Get<Button>(modul, "m_buttonNew").PerformClick();
                Assert.That(question, Does.Contain("outside their limits"));

                ListView list = Get<ListView>(modul, "m_dataList");
                // One form is saved, and its list text is the id that GetFormularDetails reads by.
                Assert.That(list.Items.Count, Is.EqualTo(1));
                FieldList data = new FieldList();
                new Formular(database).GetFormularDetails(list.Items[0].Text, false, data);
                Assert.That(data.GetField("Flue"), Is.EqualTo("150"));
                Assert.That(data.GetField("Note"), Is.EqualTo("soot"));
                form.Close();
            }
        }

        [Test]
        public void ManageEntryReportsCopiesOnlyFieldsMarkedCopy()
        {
            Database database = Program.OpenDatabase(NewFolder());
            CreateEntryTemplate(database);
            TReport template = new TReport(database);
            template.ReadTemplate("Inspection", ReportType.EntryReport, ProgramType.EntryCC);
            // Flue is marked as not to be copied, and the template is saved again before any form
            // exists.
            template.ReportFields.Cast<TReportField>().First(f => f.FieldID == "Flue").Copy = false;
            template.SaveTemplate(ReportType.EntryReport, null);
            Formular formular = new Formular(database);
            // The form is filled directly through Formular, so it is the only row in the module's
            // list.
            string id = formular.Create("Inspection", "Boiler room", DateTime.Now);
            FieldList data = new FieldList();
            data.AddField("Flue", "7"); data.AddField("Note", "soot");
            formular.WriteData(id, data);
            using (MainForm form = Quiet.MainForm(database, ProgramType.EntryCC))
            {
                form.Show();
                Assert.That(form.ActivateModul(240), Is.True);
                object modul = form.ActiveModul;
                ListView list = Get<ListView>(modul, "m_dataList");
                list.Items[0].Selected = true;
                OnNextDialog(f => { Get<TextBox>(f, "m_textName").Text = "Boiler room copy"; Get<Button>(f, "m_buttonOK").PerformClick(); });
                Get<Button>(modul, "m_buttonCopyForm").PerformClick();
                Assert.That(list.Items.Count, Is.EqualTo(2));
                // The new form is the row whose id differs from the original's.
                string copy = list.Items.Cast<ListViewItem>().Select(i => i.Text).First(t => t != id);
                FieldList copied = new FieldList();
                formular.GetFormularDetails(copy, false, copied);
                // Note is copied, and Flue comes back empty.
                Assert.That(new[] { copied.GetField("Note"), copied.GetField("Flue") }, Is.EqualTo(new[] { "soot", "" }));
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
            // SaveTemplate shows the message box itself. The box's modal loop lets the timer read
            // the text and press OK.
            OnNextDialog(box => AnswerMessage(box, "OK", t => message = t));
            Assert.That(template.SaveTemplate(ReportType.EntryReport, null), Is.False);
            // The message must name the id that does not start with a letter.
            Assert.That(message, Does.Contain("must begin with a letter").And.Contain("1Flue"));
        }
    
        /// <summary>The report design on a new print template "Service report" (MeasureData.10000) with one text field.</summary>
        static object DesignNewTemplate(MainForm form)
        {
            form.Show();
            Assert.That(form.ActivateModul(12000), Is.True);
            object modul = form.ActiveModul;
            OnNextDialog(f => { ((Obbera.UI.Controls.SimpleEntry)f).TextEntry = "Service report"; f.DialogResult = DialogResult.OK; });
            Get<Button>(modul, "m_buttonNew").PerformClick();
            // The added field becomes the current one, so the static text set next becomes its
            // text.
            Call(modul, "OnFieldAdded", modul, new TFieldAddedEventArgs(new Rectangle(100, 300, 800, 60)));
            Get<TextBox>(modul, "m_textStatic").Text = "First text";
            Get<Button>(modul, "m_buttonSave").PerformClick();
            // The module is returned while still active, so callers can go on with the saved
            // template.
            return modul;
        }

        [Test]
        public void ReportDesignBacksUpAndRestoresTemplate()
        {
            Database database = Program.OpenDatabase(NewFolder());
            using (MainForm form = Quiet.MainForm(database, ProgramType.ObberaComSoft))
            {
                object modul = DesignNewTemplate(form);
                // Two dialogs follow each other: the entry for the backup name, and the
                // information box that its OK brings up.
                OnNextDialog(f =>
                {
                    Get<TextBox>(f, "m_textNew").Text = "Before changes";
                    OnNextDialog(info => AnswerMessage(info, "OK", t => { }));
                    ((Button)f.AcceptButton).PerformClick();
                });
                Get<Button>(modul, "m_buttonBackup").PerformClick();
                // The first backup is stored under Backup.1, with the entered name as its value.
                Assert.That(new Report(database).SavedTemplates().GetField("Backup.1"), Is.EqualTo("Before changes"));

                TReport report = Get<TReport>(modul, "m_report");
                // The fields are cleared in memory only, so the restore has to bring them back
                // from the backup.
                report.ReportFields.Clear();
                // The restore dialog lists the saved backups, and the first one is chosen.
                OnNextDialog(f => { ListView list = Get<ListView>(f, "m_listAvailable"); list.Items[0].Selected = true; ((Button)f.AcceptButton).PerformClick(); });
                Get<Button>(modul, "m_buttonRestore").PerformClick();
                Assert.That(report.ReportFields.Cast<TReportField>().Select(x => x.Text), Is.EqualTo(new[] { "First text" }));
                // Registered before Close, so any question that closing raises is answered No. An
                // unused timer is disposed in TearDown.
                OnNextDialog(f => AnswerMessage(f, "No", t => { }));
                form.Close();
            }
        }

        [Test]
        public void ReportDesignCopiesRenamesAndDeletesTemplates()
        {
            Database database = Program.OpenDatabase(NewFolder());
            using (MainForm form = Quiet.MainForm(database, ProgramType.ObberaComSoft))
            {
                DesignNewTemplate(form);
                // Leaving and reentering the designer reloads its template list with the saved
                // template. The && skips the second call if the first one fails.
                Assert.That(form.ActivateModul(1) && form.ActivateModul(12000), Is.True);
                object modul = form.ActiveModul;
                ListBox select = Get<ListBox>(modul, "m_listBoxSelect");
                select.SelectedItem = "Service report";
                OnNextDialog(f => { ((Obbera.UI.Controls.SimpleEntry)f).TextEntry = "Service copy"; f.DialogResult = DialogResult.OK; });
                Get<Button>(modul, "m_buttonCopy").PerformClick();
                // The copy becomes the loaded report and carries the original's single text field.
                Assert.That(Get<TReport>(modul, "m_report").ReportFields.Cast<TReportField>().Select(x => x.Text), Is.EqualTo(new[] { "First text" }));

                Assert.That(form.ActivateModul(1) && form.ActivateModul(12000), Is.True);
                // The module and its list are fetched again after the switch.
                modul = form.ActiveModul;
                select = Get<ListBox>(modul, "m_listBoxSelect");
                select.SelectedItem = "Service copy";
                OnNextDialog(f => { ((Obbera.UI.Controls.SimpleEntry)f).TextEntry = "Boiler report"; f.DialogResult = DialogResult.OK; });
                Get<Button>(modul, "m_buttonRename").PerformClick();
                // The copy was stored as MeasureData.10001, and the rename sets its description.
                Assert.That(new Report(database).GetDescription("MeasureData.10001"), Is.EqualTo("Boiler report"));

                select.SelectedItem = "Service report";
                string question = null;
                OnNextDialog(f => AnswerMessage(f, "Yes", t => question = t));
                // Delete asks first; the question names the template, and Yes confirms it.
                Get<Button>(modul, "m_buttonDelete").PerformClick();
                Assert.That(question, Does.Contain("Service report"));
                Assert.That(select.Items.Cast<string>(), Does.Contain("Boiler report").And.No.Contain("Service report"));
                // The deleted template's entry reads back as null or empty.
                Assert.That(new Report(database).GetTemplate("MeasureData.10000"), Is.Null.Or.Empty);
                form.Close();
            }
        }

        [Test]
        public void ReportDesignTakesPicturesUpTo250PixelsAndSavesThem()
        {
            string folder = NewFolder();
            Database database = Program.OpenDatabase(folder);
            string big = Path.Combine(folder, "big.png"), logo = Path.Combine(folder, "logo.png");
            // A picture 300 pixels wide, and a 40 by 20 picture with one red pixel that can be
            // recognised after saving.
            using (Bitmap b = new Bitmap(300, 20)) b.Save(big, System.Drawing.Imaging.ImageFormat.Png);
            using (Bitmap b = new Bitmap(40, 20)) { b.SetPixel(3, 4, Color.Red); b.Save(logo, System.Drawing.Imaging.ImageFormat.Png); }
            using (MainForm form = Quiet.MainForm(database, ProgramType.ObberaComSoft))
            {
                object modul = DesignNewTemplate(form);
                // The graphics option turns the current field, the text field that
                // DesignNewTemplate added, into a picture field. That is why ReportFields[0] holds
                // the bitmap later.
                Get<RadioButton>(modul, "m_radioGraphics").PerformClick();
                string error = null;
                // The error box appears after the file dialog is confirmed, so its answer is
                // registered before the file name is entered.
                OnNextDialog(f => { OnNextDialog(box => AnswerMessage(box, "OK", t => error = t)); AnswerFileDialog(f, big); });
                Call(modul, "OnGraphicsFileClicked", modul, EventArgs.Empty);
                // A rejected picture reports an error.
                Assert.That(error, Is.Not.Null);
                OnNextDialog(f => AnswerFileDialog(f, logo));
                Call(modul, "OnGraphicsFileClicked", modul, EventArgs.Empty);
                Get<Button>(modul, "m_buttonSave").PerformClick();
                TReport reopened = new TReport(database);
                reopened.ReadTemplate("MeasureData.10000", ReportType.PrintReport, ProgramType.ObberaComSoft);
                Bitmap picture = (Bitmap)reopened.ReportFields[0].Bitmap;
                // A width of 40 and the red pixel at (3,4) show that the picture was saved
                // unscaled.
                Assert.That(new object[] { picture.Width, picture.GetPixel(3, 4).ToArgb() }, Is.EqualTo(new object[] { 40, Color.Red.ToArgb() }));
                form.Close();
            }
        }

        [Test]
        public void DataSheetDesignerOpensSheetAndSavesEntryField()
        {
            Database database = Program.OpenDatabase(NewFolder());
            new Config(database).IsDataSheet = true;
            foreach (string form in Directory.GetFiles(database.Directory, "D000000*.xml")) File.Delete(form); // the heating check's forms: the designer opens the only sheet
            // The sheet's file name is D, then the locale's LCID padded to six digits, then
            // 1000.xml. For LCID 1033 that gives D0010331000.xml.
            string sheet = Path.Combine(database.Directory, "D" + Localize.Location.LCID.ToString().PadLeft(6, '0') + "1000.xml");
            TReport template = new TReport(database);
            Assert.That(template.ReadTemplate(sheet, ReportType.DataSheet, ProgramType.WinObberaCC), Is.True);
            template.ReportFields.Add(1, 100, 200, 600, 60).Text = "Boiler data";
            Assert.That(template.SaveTemplate(ReportType.DataSheet, null), Is.True);
            using (MainForm form = Quiet.MainForm(database, ProgramType.WinObberaCC))
            {
                form.Show();
                Assert.That(form.ActivateModul(12010), Is.True);
                object modul = form.ActiveModul;
                // A count of one shows that the designer loaded exactly this sheet.
                Assert.That(Get<TReport>(modul, "m_report").ReportFields.Count, Is.EqualTo(1));
                Call(modul, "OnFieldAdded", modul, new TFieldAddedEventArgs(new Rectangle(100, 300, 600, 60)));
                // The new field is made an entry field with the id Burner.
                Get<RadioButton>(modul, "m_radioEntry").PerformClick();
                Get<TextBox>(modul, "m_textEntry").Text = "Burner";
                Get<Button>(modul, "m_buttonSave").PerformClick();
                form.Close();
            }
            TReport reopened = new TReport(database);
            reopened.ReadTemplate(sheet, ReportType.DataSheet, ProgramType.WinObberaCC);
            Assert.That(reopened.ReportFields.Cast<TReportField>().Any(f => f.Type == TReportFieldType.Entry && f.FieldID == "Burner"), Is.True);
        }

        /// <summary>
        /// Under de-DE the decimal separator is a comma, so the float limits 0.5 and 12.25 check
        /// that the XML is written and read the same way in any culture.
        /// </summary>
        [Test, SetCulture("de-DE")]
        public void EntryTemplateXmlRoundTripKeepsFieldProperties()
        {
            Database database = Program.OpenDatabase(NewFolder());
            TReport template = new TReport(database);
            Assert.That(template.GenerateNewEntryTemplate("Round trip"), Is.True);
            template.ReadTemplate("Round trip", ReportType.EntryReport, ProgramType.EntryCC);
            TReportField entry = template.ReportFields.Add(2, 100, 200, 600, 60);
            entry.Type = TReportFieldType.entryField;
            entry.FieldID = "Flue"; entry.Hint = "Flue loss"; entry.Required = true; entry.MinValue = 0.5f; entry.MaxValue = 12.25f; entry.Copy = true;
            entry.FontType = TReportFieldFont.special; entry.FontName = "Courier New"; entry.FontSize = 14; entry.Bold = true;
            entry.BorderLeft = 2; entry.RoundedRectangle = true; entry.Color = Color.Blue; entry.Alignment = Obbera.UI.TextDrawAlign.Right;
            TReportField box = template.ReportFields.Add(1, 100, 300, 60, 60);
            box.Type = TReportFieldType.checkBoxField;
            box.FieldID = "Soot"; box.CheckBoxGroup = "G1"; box.SetOtherCheckbox = "Clean";
            Assert.That(template.SaveTemplate(ReportType.EntryReport, null), Is.True);

            TReport reopened = new TReport(database);
            Assert.That(reopened.ReadTemplate("Round trip", ReportType.EntryReport, ProgramType.EntryCC), Is.True);
            // Each field is flattened to one string of all the checked properties. Color is
            // compared by its ARGB value, and EquivalentTo ignores the order in which the fields
            // come back.
            Func<TReportField, string> show = f => string.Join("|", f.Page, f.Rectangle, f.Type, f.FieldID, f.Hint, f.Required, f.MinValue, f.MaxValue, f.Copy,
                f.FontType, f.FontName, f.FontSize, f.Bold, f.BorderLeft, f.RoundedRectangle, f.Color.ToArgb(), f.Alignment, f.CheckBoxGroup, f.SetOtherCheckbox);
            Assert.That(reopened.ReportFields.Cast<TReportField>().Select(show), Is.EquivalentTo(new[] { show(entry), show(box) }));
        }

        [Test]
        public void FormEditControlTabsThroughEntriesRowByRowOnThePage()
        {
            Database database = Program.OpenDatabase(NewFolder());
            TReport template = new TReport(database);
            template.GenerateNewEntryTemplate("Order");
            template.ReadTemplate("Order", ReportType.EntryReport, ProgramType.EntryCC);
            // Each tuple is (id, x, y, page). C is a checkbox, the empty id is a static text, and
            // P2 sits on page 2. B is added before A although B lies further right.
            foreach (var f in new[] { Tuple.Create("B", 900, 200, 1), Tuple.Create("A", 100, 200, 1), Tuple.Create("C", 100, 400, 1), Tuple.Create("P2", 100, 100, 2), Tuple.Create("", 50, 100, 1) })
            {
                TReportField field = template.ReportFields.Add(f.Item4, f.Item2, f.Item3, 300, 60);
                field.Type = f.Item1 == "C" ? TReportFieldType.checkBoxField : f.Item1 == "" ? TReportFieldType.staticField : TReportFieldType.entryField;
                field.FieldID = f.Item1;
            }
            FormEditControl control = new FormEditControl(database) { Report = template, FieldsData = new FieldList() };
            // Calls the private navigation method by name, or none for null, and returns the
            // current field's id.
            Func<string, string> step = name =>
            {
                if (name != null) typeof(FormEditControl).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
                return Get<TReportField>(control, "m_reportFieldActual").FieldID;
            };
            // A comes first because it is leftmost in the top row of entries. Next gives B in the
            // same row, then C in the row below. Previous goes back to B and next goes on to C.
            // Next from C wraps to A and skips the static field and the page 2 field. Previous
            // from A stays on A.
            Assert.That(new[] { step(null), step("GotoNextField"), step("GotoNextField"), step("GotoPreviousField"), step("GotoNextField"), step("GotoNextField"), step("GotoPreviousField") },
                Is.EqualTo(new[] { "A", "B", "C", "B", "C", "A", "A" }));
        }

        /// <summary>
        /// The expected values read Ranges as pairs of start and count: (0,2), (2,2) and (4,2),
        /// holding 5.0 and 4.0, then 3.5 and 6.0, then 2.5 and 7.5. Types 4 to 6 cover all rows,
        /// with the average 28.5/6 = 4.75 shown as 4.8. TableRange counts from 1, so range 2 has
        /// the minimum 3.5 and range 1 the maximum 5.0.
        /// </summary>
        [TestCase(4, 0, "Overall minimum", "2.5"), TestCase(5, 0, "Overall maximum", "7.5"), TestCase(6, 0, "Overall average", "4.8"),
         TestCase(1, 2, "Minimum", "3.5"), TestCase(2, 1, "Maximum", "5.0"), SetCulture("en-US")]
        public void DataTablePrinterSummarisesTheMeasureRanges(int tableType, int tableRange, string label, string o2)
        {
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add("Time"); table.Columns.Add("O2");
            foreach (string value in new[] { "5.0", "4.0", "3.5", "6.0", "2.5", "7.5" }) table.Rows.Add("10:00", value);
            BrateVan.Printing.DataTablePrinter printer = new BrateVan.Printing.DataTablePrinter(table, true) { TableType = tableType, TableRange = tableRange, Ranges = new[] { 0, 2, 2, 2, 4, 2 } };
            // AddSummary is private and is called directly. It appends the summary row after the
            // six data rows, at index 6, with the label in the Time column.
            typeof(BrateVan.Printing.DataTablePrinter).GetMethod("AddSummary", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(printer, null);
            Assert.That(Get<System.Data.DataTable>(printer, "m_dataTable").Rows[6].ItemArray, Is.EqualTo(new object[] { label, o2 }));
        }

        /// <summary>
        /// The star on *3.5 is dropped and the value counted, so O2's maximum is 3.5 and its
        /// average is (1.5+3.5+2.5)/3 = 2.5. Dashes are left out, so CO's average over 6 and 8 is
        /// 7, and a column holding only dashes summarises to a dash.
        /// </summary>
        [TestCase(1, "Minimum", "1.5", "-"), TestCase(2, "Maximum", "3.5", "8"), TestCase(3, "Average", "2.5", "7"), SetCulture("en-US")]
        public void DataTablePrinterSummaryRowSkipsDashesAndStars(int tableType, string label, string first, string second)
        {
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add("Time"); table.Columns.Add("O2"); table.Columns.Add("CO");
            table.Rows.Add("10:00", "1.5", "-");
            // In the minimum case CO holds only dashes.
            table.Rows.Add("10:01", "*3.5", tableType == 1 ? "-" : "6");
            table.Rows.Add("10:02", "2.5", tableType == 1 ? "-" : "8");
            BrateVan.Printing.DataTablePrinter printer = new BrateVan.Printing.DataTablePrinter(table, true) { TableType = tableType, TableRange = 0 };
            typeof(BrateVan.Printing.DataTablePrinter).GetMethod("AddSummary", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(printer, null);
            System.Data.DataRow summary = Get<System.Data.DataTable>(printer, "m_dataTable").Rows[3];
            Assert.That(summary.ItemArray, Is.EqualTo(new object[] { label, first, second }));
        }

        // a table with a summary printed to PDF: the rows, then the summary line once
        [Test, SetCulture("en-US")]
        public void DataTablePrinterPdfPrintsTheSummaryOnce()
        {
            System.Data.DataTable table = new System.Data.DataTable();
            table.Columns.Add("Time"); table.Columns.Add("O2");
            foreach (string value in new[] { "5.0", "4.0" }) table.Rows.Add("10:00", value);
            // TableType 1 asks for the minimum over all rows.
            BrateVan.Printing.DataTablePrinter printer = new BrateVan.Printing.DataTablePrinter(table, true) { TableType = 1, TableRange = 0 };
            var section = new Infragistics.Documents.Reports.Report.Report().AddSection();
            var page = printer.PrintPDF(section, section.AddPage(), 0, 0, 500, 500);
            // The page's private Elements list and each text element's content builder are read to
            // get the texts the PDF will hold.
            var texts = Get<System.Collections.IList>(page, "Elements").OfType<Infragistics.Documents.Reports.Report.Text.ReportText>()
                .Select(t => Get<System.Text.StringBuilder>(t, "content").ToString()).ToList();
            Assert.That(texts, Has.Member("5.0").And.Member("4.0"));
            // Minimum appears exactly once, so the summary line is not printed twice.
            Assert.That(texts.Count(t => t == "Minimum"), Is.EqualTo(1));
        }
    }
}
