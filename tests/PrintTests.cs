/*
 * Prints the designer's stock Measurement template through the system printer, finds the PDF it
 * writes in $HOME/PDF, then checks the print preview. When no printer is installed, a one-time
 * setup runs a script that adds one. Get and Call reach private members one class above the
 * module's runtime type, and AnswerNextDialog answers the print and preview dialogs from a timer
 * while the blocking calls run their modal loops.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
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
    public class PrintTests
    {
        /// <summary>
        /// The output folder is built from HOME, so the fixture needs that variable set.
        /// </summary>
        static readonly string Pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        [OneTimeSetUp]
        public void PdfPrinter()
        {
            // Runs only when no printer is installed. The script path is resolved four levels up
            // from the test output directory.
            if (PrinterSettings.InstalledPrinters.Count == 0)
                Process.Start("sh", Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../stubs/Printer/pdf-printer.sh")).WaitForExit();
        }

        static T Get<T>(object o, string name)
        {
            // Looks only at the direct base type of the runtime type, so fields declared on the
            // runtime class itself are not found.
            return (T)o.GetType().BaseType.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        static void Call(object o, string name, EventArgs e)
        {
            o.GetType().BaseType.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, new[] { o, e });
        }

        [Test]
        public void ReportTemplatePrintsAsPdfAndPreviews()
        {
            Database database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "PrintTests-" + Guid.NewGuid().ToString("N")));
            using (MainForm form = Quiet.MainForm(database, ProgramType.ObberaComSoft))
            {
                form.Show();
                Assert.That(form.ActivateModul(12000), Is.True);
                object modul = form.ActiveModul;
                Get<ListBox>(modul, "m_listBoxSelect").SelectedItem = "Measurement"; // the template a new data folder brings
                Get<Button>(modul, "m_buttonSelect").PerformClick();

                // Only PDFs written from one second before this moment on are accepted. That skips
                // older output in the folder and still allows for coarse file times.
                DateTime start = DateTime.Now;
                // Registered before the click, because OnPrintClicked blocks in the print dialog
                // until the timer presses its default button.
                AnswerNextDialog(f => ((Button)f.AcceptButton).PerformClick());
                Call(modul, "OnPrintClicked", EventArgs.Empty);
                string pdf = null;
                // The sleep sits in the loop's step, so this polls for up to about 20 seconds
                // while the printer writes the file.
                for (int i = 0; i < 100 && pdf == null; i++, System.Threading.Thread.Sleep(200))
                    pdf = Directory.Exists(Pdfs) ? Directory.GetFiles(Pdfs, "*.pdf").FirstOrDefault(p => File.GetLastWriteTime(p) >= start.AddSeconds(-1)) : null;
                Assert.That(pdf, Is.Not.Null, "no PDF in " + Pdfs);
                System.Threading.Thread.Sleep(500);
                Process.Start("pdftotext", pdf + " " + Path.Combine(Path.GetTempPath(), "template.txt")).WaitForExit();
                Assert.That(File.ReadAllText(Path.Combine(Path.GetTempPath(), "template.txt")), Does.Contain("<Customer last name>").And.Contain("<Measurement start time>"), "the data fields by their names");

                Get<Infragistics.Win.UltraWinTabControl.UltraTabControl>(modul, "m_tabEditor").Tabs[1].Selected = true;
                Assert.That(Get<PrintPreviewControl>(modul, "m_previewControl").Document, Is.Not.Null);
                string shown = null;
                AnswerNextDialog(f => { shown = f.GetType().Name; f.Close(); });
                // PreviewDialog blocks in its modal dialog until the timer records the dialog's
                // type name and closes it.
                Get<TReport>(modul, "m_report").PreviewDialog(new[] { new FieldList() }, null);
                Assert.That(shown, Is.EqualTo("PrintPreviewDialog"));
                form.Close();
            }
        }

        /// <summary>
        /// A WinForms timer ticks on the UI thread, so it still fires while a modal dialog pumps
        /// messages. It stops itself before answering, so it acts only once.
        /// </summary>
        static void AnswerNextDialog(Action<Form> answer)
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
    }
}
