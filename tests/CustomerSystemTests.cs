/*
 * An NUnit fixture that drives the program's real main window on a single-threaded apartment,
 * against a database in a new temporary folder for each test. Tests build their data through the
 * same forms a user fills in, then check database rows, grid contents, exported workbooks or
 * printed PDFs. Set and Click find controls anywhere in the control tree, Private reads nonpublic
 * fields of the active module through reflection, and Scalar reads the first cell of a query.
 * While a test runs, a timer answers every modal dialog; without it, a click that opens a message
 * box or file dialog would block the test forever.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComSoft;
using DalmeRex;
using NUnit.Framework;
using SydaTia;

namespace Tests
{
    // Jobs run through the main window as the program creates the modules (018 customers, 019 heating systems).
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class CustomerSystemTests
    {
        /// <summary>
        /// Opened anew in every SetUp and disconnected in TearDown; exported and imported files are
        /// also written into its Directory.
        /// </summary>
        private Database m_db;
        private MainForm m_form;
        /// <summary>
        /// The text of each modal dialog CloseDialogs closed, in order, so a test can count the
        /// dialogs it caused.
        /// </summary>
        private readonly List<string> m_dialogs = new List<string>();
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread's message loop, so it still fires while a
        /// modal dialog runs its own loop inside a PerformClick call.
        /// </summary>
        private readonly Timer m_timer = new Timer { Interval = 200 };
        /// <summary>
        /// The result given to each modal dialog that is not handled as a file dialog; SetUp sets
        /// it back to No.
        /// </summary>
        private DialogResult m_answer;
        /// <summary>
        /// When not null, a file dialog receives this path and is confirmed with Save instead of
        /// being closed with m_answer.
        /// </summary>
        private string m_saveAs;

        [SetUp]
        public void Start()
        {
            // A "N"-formatted Guid is 32 hex digits without hyphens, so each test gets its own
            // folder name.
            m_db = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "H7-" + Guid.NewGuid().ToString("N")));
            // The feature flags are set on this database before Quiet.MainForm builds the form.
            Config config = new Config(m_db) { HasFolder = true, HasHeizungscheck = true, IsObbera330 = true };
            m_form = Quiet.MainForm(m_db, ProgramType.ObberaComSoft);
            m_form.Show();
            m_dialogs.Clear();
            m_answer = DialogResult.No;
            // The handler is removed again in Stop; the timer is a field of the fixture, so
            // without that removal each test would add one more handler and dialogs would be
            // handled several times per tick.
            m_timer.Tick += CloseDialogs;
            m_timer.Start();
        }

        [TearDown]
        public void Stop()
        {
            m_timer.Stop();
            m_timer.Tick -= CloseDialogs;
            // m_form may be a form a test built in place of the one from SetUp; whichever it holds
            // now is disposed.
            m_form.Dispose();
            m_db.disconnect();
        }

        // message boxes answer m_answer (No: e.g. "save the changes?") and are recorded; a file dialog gets the name m_saveAs
        private void CloseDialogs(object sender, EventArgs e)
        {
            // ToList takes a copy first, because closing a dialog changes Application.OpenForms
            // while it is being walked. Only modal forms other than the main window are handled.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != m_form && f.Modal).ToList())
            {
                // The texts of all nested controls, joined with spaces, serve as the dialog's
                // record.
                m_dialogs.Add(string.Join(" ", All(f).Select(c => c.Text)));
                // A file dialog is recognised by an editable (DropDown style) combo box, which
                // holds the file name.
                ComboBox fileName = All(f).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                // Setting DialogResult on a modal form closes it with that result. When m_saveAs
                // is set but the dialog has no such combo box, it still gets m_answer.
                if (m_saveAs != null && fileName != null) { fileName.Text = m_saveAs; All(f).OfType<Button>().First(b => b.Text == "Save").PerformClick(); }
                else f.DialogResult = m_answer;
            }
        }

        /// <summary>
        /// Walks depth first: each child, then all of its descendants; the control passed in is not
        /// part of the result. The walk is lazy and runs anew on each call, so controls created
        /// since an earlier call are found.
        /// </summary>
        private static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))); }

        /// <summary>
        /// Controls of several modules share names; Visible is false while a control or any parent
        /// is hidden, so only the shown one matches. If none matches, First throws.
        /// </summary>
        private void Set(string name, string text) { All(m_form).First(c => c.Name == name && c.Visible).Text = text; }

        /// <summary>
        /// DoEvents runs the messages the click queued before the test reads the result.
        /// </summary>
        private void Click(string text) { All(m_form).OfType<Button>().First(b => b.Visible && b.Text == text).PerformClick(); Application.DoEvents(); }

        /// <summary>
        /// GetField on the runtime type with these flags does not find private fields declared in a
        /// base class; for a name it does not find, GetValue is called on null and throws.
        /// </summary>
        private object Private(string field) { return m_form.ActiveModul.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_form.ActiveModul); }

        /// <summary>
        /// Convert.ToString turns both an empty result (null from FirstOrDefault) and a DBNull into
        /// "", and numbers into text, so a count compares with "0".
        /// </summary>
        private string Scalar(string sql) { return Convert.ToString(m_db.FillDataSet(sql).Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => r[0]).FirstOrDefault()); }

        /// <summary>
        /// Only fills the form and presses Ready; whether a row was saved is left to the caller to
        /// check.
        /// </summary>
        private void NewCustomer(string id, string lastName, string city)
        {
            Assert.That(m_form.ActivateModul(40), Is.True);
            Set("CustomerIDShown", id);
            Set("LastName", lastName);
            Set("City", city);
            Click("Ready");
        }

        /// <summary>
        /// The system is added for the customer chosen last; the expected City in
        /// NewSystemSavesAndDetailsShowIt shows it taking that customer's address.
        /// </summary>
        private void NewSystem(string identifier)
        {
            Assert.That(m_form.ActivateModul(130), Is.True);
            Set("Identifier", identifier);
            Click("Ready");
        }

        [Test]
        public void NewCustomerSavesRefusesEmptyNameAndUsedId()
        {
            // An empty last name must leave the Customer table empty.
            NewCustomer("100", "", "Berlin");
            Assert.That(Scalar("SELECT COUNT(*) FROM Customer"), Is.EqualTo("0"));
            NewCustomer("100", "Miller", "Berlin");
            // The same customer number again must be refused; the form stays open with the typed
            // values, so only the number is changed next.
            NewCustomer("100", "Other", "Bonn");
            Set("CustomerIDShown", "101"); // corrected to a free number
            Click("Ready");
            // Over all four Ready clicks exactly one modal dialog was seen.
            Assert.That(m_dialogs.Count, Is.EqualTo(1));
            // group_concat with ' ' joins the rows, so both rows and their order are checked in
            // one string.
            Assert.That(Scalar("SELECT group_concat(CustomerIDShown || '/' || LastName || '/' || City, ' ') FROM Customer"), Is.EqualTo("100/Miller/Berlin 101/Other/Bonn"));
        }

        [Test]
        public void ChangeCustomerShowsTheEMailAndUpdatesTheRow()
        {
            Assert.That(m_form.ActivateModul(40), Is.True);
            Set("CustomerIDShown", "7");
            Set("LastName", "Miller");
            Set("EMail", "miller@example.com");
            Click("Ready");
            // Module 10 is passed through before module 30, which is then expected to show the
            // stored e-mail of the customer just created.
            Assert.That(m_form.ActivateModul(10), Is.True); // leaving the search keeps the chosen customer
            Assert.That(m_form.ActivateModul(30), Is.True);
            Assert.That(All(m_form).First(c => c.Name == "EMail" && c.Visible).Text, Is.EqualTo("miller@example.com"));
            Set("City", "Hamburg");
            Click("Ready");
            // Scalar reads only the first row; with one customer it shows that the change updated
            // the row rather than adding one.
            Assert.That(Scalar("SELECT City || '/' || Email FROM Customer"), Is.EqualTo("Hamburg/miller@example.com"));
        }

        [Test]
        public void SearchCustomerListsAllCustomers()
        {
            NewCustomer("1", "Miller", "Berlin");
            NewCustomer("2", "Schmidt", "Munich");
            Assert.That(m_form.ActivateModul(10), Is.True);
            object grid = Private("m_ultraGridList");
            // The grid's DataSource is read through reflection and cast to a DataSet; its first
            // table holds one row per customer.
            System.Data.DataSet list = (System.Data.DataSet)grid.GetType().GetProperty("DataSource").GetValue(grid);
            Assert.That(list.Tables[0].Rows.Count, Is.EqualTo(2));
        }

        [Test]
        public void SearchCustomerFiltersByTheTextTypedAboveAColumn()
        {
            NewCustomer("1", "Miller", "Berlin");
            NewCustomer("2", "Schmidt", "Munich");
            NewCustomer("3", "Mueller", "Bonn");
            Assert.That(m_form.ActivateModul(10), Is.True);
            var grid = (Infragistics.Win.UltraWinGrid.UltraGrid)Private("m_ultraGridList");
            // The keys of the unhidden columns, sorted by header VisiblePosition, give the columns
            // in the order they appear on screen.
            var shown = grid.DisplayLayout.Bands[0].Columns.Where(c => !c.Hidden).OrderBy(c => c.Header.VisiblePosition).Select(c => c.Key).ToList();
            var boxes = All(grid).OfType<TextBox>().OrderBy(t => t.Left).ToList();   // the filter boxes, left to right
            // The box at the same index as the "Last name" column is the one above that column.
            boxes[shown.IndexOf("Last name")].Text = "Mi";
            // Of the three last names, "Mi" keeps only the one beginning with it; the one with a
            // lower-case "mi" inside is dropped as well, so the match is neither case-blind nor
            // anywhere in the name.
            Assert.That(grid.Rows.Select(r => r.Cells["Last name"].Value).ToList(), Is.EqualTo(new[] { "Miller" }));
        }

        [Test]
        public void SearchCustomerExportsTheChosenRowsToExcel()
        {
            NewCustomer("1", "Miller", "Berlin");
            NewCustomer("2", "Schmidt", "Munich");
            NewCustomer("3", "Mueller", "Bonn");
            Assert.That(m_form.ActivateModul(10), Is.True);
            var grid = (Infragistics.Win.UltraWinGrid.UltraGrid)Private("m_ultraGridList");
            // Two of three rows are selected, so the export must hold only the selected ones.
            foreach (var row in grid.Rows) row.Selected = (string)row.Cells["Last name"].Value != "Mueller";
            m_saveAs = Path.Combine(m_db.Directory, "export.xlsx");
            Click("Export customer");
            var sheet = Infragistics.Documents.Excel.Workbook.Load(m_saveAs).Worksheets[0];
            // Row 0 is the header; rows 1 and 2 are the selected customers in grid order; row 3 is
            // empty (its null value turns into ""), so nothing else was written. Column index 3
            // holds the last name.
            Assert.That(Enumerable.Range(0, 4).Select(r => Convert.ToString(sheet.Rows[r].Cells[3].Value)), Is.EqualTo(new[] { "Last name", "Miller", "Schmidt", "" }));
        }

        // a double-click on a customer opens its details as Mono's DataGridView raises it: the view's DoubleClick, then it looks where the mouse is
        [Test]
        public void DoubleClickOnACustomerOpensItsDetails()
        {
            NewCustomer("1", "Miller", "Berlin");
            Assert.That(m_form.ActivateModul(10), Is.True);
            var grid = (Infragistics.Win.UltraWinGrid.UltraGrid)Private("m_ultraGridList");
            grid.Rows[0].Selected = true;
            DataGridView view = All(grid).OfType<DataGridView>().Single();
            // OnDoubleClick is protected on Control, so it is called through reflection on the
            // DataGridView found inside the grid.
            typeof(DataGridView).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EventArgs) }, null).Invoke(view, new object[] { EventArgs.Empty });
            Application.DoEvents();
            // Index 20 is the module that Customer details is activated with in
            // CustomerDetailsExportsItsSystemsToExcel.
            Assert.That(m_form.ActiveModul.GetIndex(), Is.EqualTo(20));
        }

        // after Delete no customer stays chosen: the buttons for one are disabled
        [Test]
        public void SearchCustomerDeleteLeavesNoRowSelected()
        {
            NewCustomer("1", "Miller", "Berlin");
            NewCustomer("2", "Schmidt", "Munich");
            Assert.That(m_form.ActivateModul(10), Is.True);
            var grid = (Infragistics.Win.UltraWinGrid.UltraGrid)Private("m_ultraGridList");
            // Only the row of the first customer is selected; m_answer Yes confirms the delete
            // question.
            foreach (var row in grid.Rows) row.Selected = (string)row.Cells["Last name"].Value == "Miller";
            m_answer = DialogResult.Yes;
            Click("Delete customer");
            Assert.That(Scalar("SELECT group_concat(LastName) FROM Customer"), Is.EqualTo("Schmidt"));
            // The sequence must equal two falses, so exactly two buttons with these texts exist in
            // the tree and both are disabled.
            Assert.That(All(m_form).OfType<Button>().Where(b => b.Text == "Delete customer" || b.Text == "Show customer").Select(b => b.Enabled), Is.EqualTo(new[] { false, false }));
        }

        [Test]
        public void CustomerDetailsExportsItsSystemsToExcel()
        {
            NewCustomer("1", "Miller", "Berlin");
            NewSystem("Boiler room");
            NewSystem("Cellar");
            Assert.That(m_form.ActivateModul(20), Is.True);
            m_saveAs = Path.Combine(m_db.Directory, "systems.xlsx");
            Click("Export systems");
            var sheet = Infragistics.Documents.Excel.Workbook.Load(m_saveAs).Worksheets[0];
            // Header plus the two identifiers in the order they were added, then an empty row;
            // column index 2 holds the identifier.
            Assert.That(Enumerable.Range(0, 4).Select(r => Convert.ToString(sheet.Rows[r].Cells[2].Value)), Is.EqualTo(new[] { "Identifier", "Boiler room", "Cellar", "" }));
        }

        [Test]
        public void ImportCustomerInsertsNewAndUpdatesExistingRows()
        {
            NewCustomer("100", "Miller", "Berlin"); // its internal CustomerID is another number
            // The header line is skipped; the quoted name keeps its semicolon; the row with no
            // name ends up not stored; number 100 matches a shown customer number, so its city is
            // updated and no second row is added.
            Import("No.;Name;City\r\n10;\"Meyer; Karl\";Bonn\r\n11;;Kiel\r\n100;Miller;Hamburg\r\n");
            Assert.That(Scalar("SELECT group_concat(CustomerIDShown || '/' || LastName || '/' || City, ' ') FROM Customer"), Is.EqualTo("100/Miller/Hamburg 10/Meyer; Karl/Bonn"));
        }

        [Test]
        public void ImportCustomerAddsARowNumberedAsAnotherCustomersKey()
        {
            NewCustomer("501", "Albers", "Bonn"); // internal CustomerID 1
            NewCustomer("502", "Probst", "Kiel"); // internal CustomerID 2
            // The imported number 2 matches no shown number, so a third row is added and the
            // second customer stays as it was.
            Import("No.;Name;City\r\n2;Dietz;Berlin\r\n");
            Assert.That(Scalar("SELECT group_concat(CustomerIDShown || '/' || LastName || '/' || City, ' ') FROM Customer"), Is.EqualTo("501/Albers/Bonn 502/Probst/Kiel 2/Dietz/Berlin"));
        }

        private void Import(string csv)
        {
            // Written next to the database, so it lies inside the test's temporary folder.
            string file = Path.Combine(m_db.Directory, "import.csv");
            File.WriteAllText(file, csv);
            Assert.That(m_form.ActivateModul(90), Is.True);
            ((Control)Private("m_textBoxFile")).Text = file;
            Click("Next");
            string[] fields = { "Customer no.", "Last name", "City" };
            List<ComboBox> combos = All((Control)Private("m_entryColumns")).OfType<ComboBox>().ToList();
            // One combo box per CSV column is expected, three here, each given the target field of
            // the column in the same place.
            for (int i = 0; i < combos.Count; i++) combos[i].SelectedItem = fields[i];
            CheckBox firstLine = (CheckBox)Private("m_checkFirstLine"); // ticked off and on: the preview follows (Mono's combos raise no TextChanged)
            firstLine.Checked = false;
            firstLine.Checked = true;
            m_answer = DialogResult.Yes; // import although one row has no name
            Click("Apply");
        }

        [Test]
        public void PrintBarcodeFindsSystemsByCustomerAndPrintsTheTickedOnes()
        {
            // With no printer installed, a shell script from the test stubs is run to provide one,
            // and the test waits for it to finish before printing.
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count == 0)
                System.Diagnostics.Process.Start("sh", Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../stubs/Printer/pdf-printer.sh")).WaitForExit();
            NewCustomer("1", "Miller", "Berlin");
            NewSystem("Boiler room");
            NewCustomer("2", "Schmidt", "Munich");
            NewSystem("Roof");
            Assert.That(m_form.ActivateModul(140), Is.True);
            ((Control)Private("m_textCustomerName")).Text = "Mil";
            Click("Search system");
            ListView found = (ListView)Private("m_dataSelected");
            Assert.That(found.Items.Count, Is.EqualTo(1));
            found.Items[0].Checked = true;
            string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            // The start time is set one second back, so a file whose write time is stored at
            // coarser resolution still counts as new.
            DateTime start = DateTime.Now.AddSeconds(-1);
            m_answer = DialogResult.OK;
            Click("Print barcodes");
            // Polls at most 50 times at 200 ms, about ten seconds, for any file in that folder
            // written since start.
            Func<bool> printed = () => Directory.Exists(pdfs) && Directory.GetFiles(pdfs).Any(f => File.GetLastWriteTime(f) >= start);
            for (int i = 0; i < 50 && !printed(); i++)
                System.Threading.Thread.Sleep(200);
            Assert.That(printed(), Is.True, "no label PDF in " + pdfs);
        }

        [Test]
        public void NewSystemSavesAndDetailsShowIt()
        {
            NewCustomer("1", "Miller", "Berlin");
            NewSystem("Boiler room");
            NewSystem("Roof");
            // Systems get numbers 1 and 2 in the order they were added.
            Assert.That(Scalar("SELECT group_concat(SystemIDShown || '/' || Identifier || '/' || City, ' ') FROM System"), Is.EqualTo("1/Boiler room/Berlin 2/Roof/Berlin")); // the proposed number, the owner's address
            // After Ready the new system's details are shown (module 110), which
            // ChangeSystemFromDetailsUpdatesTheSystem relies on for its Change button.
            Assert.That(m_form.ActiveModul.GetIndex(), Is.EqualTo(110));
            Assert.That(m_form.ActivateModul(20), Is.True);
        }

        [Test]
        public void ChangeSystemFromDetailsUpdatesTheSystem()
        {
            NewCustomer("1", "Miller", "Berlin");
            NewSystem("Boiler room");
            // Pressed on the details NewSystem left open.
            Click("Change");
            Assert.That(m_form.ActiveModul.GetIndex(), Is.EqualTo(120));
            Set("Identifier", "Cellar");
            Click("Ready");
            Assert.That(m_form.ActiveModul.GetIndex(), Is.EqualTo(110));
            // Still one row with number 1 and the new identifier: the change updated the system
            // rather than adding another.
            Assert.That(Scalar("SELECT COUNT(*) || '/' || SystemIDShown || '/' || Identifier FROM System"), Is.EqualTo("1/1/Cellar"));
        }

        [Test]
        public void CoolingDeviceMeasurementPrintListShowsEachComboUnderPrint()
        {
            m_form.Dispose();
            // The form from SetUp is replaced by one for another program type on the same
            // database; TearDown disposes this new one.
            m_form = Quiet.MainForm(m_db, ProgramType.easyKool);
            m_form.Show();
            NewCustomer("1", "Miller", "Berlin");
            NewSystem("Cold room");
            FieldList fields = new FieldList();
            fields.AddField("MeasurementID", "1");
            // The measurement is linked to the single system just created, through its internal
            // SystemID.
            fields.AddField("SystemID", Scalar("SELECT SystemID FROM System"));
            fields.AddField("Type", "3");
            fields.AddField("MeasureTime", new DateTime(2024, 1, 8, 10, 0, 0).ToString("G"));
            new Measurement(m_db).Insert(fields, new ElnoRex.XmlProtocol("obbera 560", new DateTime(2024, 1, 8, 10, 0, 0), new DateTime(2024, 1, 8, 10, 5, 0), null).FinalizeString());
            // With &&, module 110 is only tried if activating module 1 succeeds.
            Assert.That(m_form.ActivateModul(1) && m_form.ActivateModul(110), Is.True);
            var list = (ListView)Private("m_dataListMeasPrint");
            Application.DoEvents();
            // The combo box must start where the fourth column starts: the item's left edge plus
            // the widths of the first three columns.
            Assert.That(list.Controls.OfType<ComboBox>().Single().Bounds.X, Is.EqualTo(list.Items[0].Bounds.X + list.Columns[0].Width + list.Columns[1].Width + list.Columns[2].Width));
            Assert.That(list.Items[0].SubItems[1].Bounds.X, Is.EqualTo(list.Items[0].Bounds.X + list.Columns[0].Width), "the measure time under its own column");
        }

        [Test]
        public void FurnaceFuelListShowsNames()
        {
            NewCustomer("1", "Miller", "Berlin");
            Assert.That(m_form.ActivateModul(130), Is.True);
            // Looked up by name whether visible or not; the first match in the tree is taken.
            ComboBox fuels = All(m_form).OfType<ComboBox>().First(c => c.Name == "FurnaceFuel");
            // Items are compared as strings; a known fuel name must be there and no item may start
            // with "Fuel.".
            Assert.That(fuels.Items.Cast<object>().Select(Convert.ToString), Has.Member("Heating oil 1").And.None.StartsWith("Fuel."));
        }

        [Test]
        public void NewSystemWithComplianceOffersTheEquipmentTypes()
        {
            m_form.Dispose();
            // The compliance flag is set while no form exists, before the PRFLOW form is built.
            new Config(m_db) { HasComplianceTest = true };
            m_form = Quiet.MainForm(m_db, ProgramType.PRFLOW);
            m_form.Show();
            NewCustomer("1", "Miller", "Berlin");
            Assert.That(m_form.ActivateModul(130), Is.True);
            ComboBox types = All(m_form).OfType<ComboBox>().First(c => c.Name == "ComplEquipment");
            Assert.That(types.Items.Cast<object>().Select(Convert.ToString), Has.Member("Boiler").And.No.Member("Not specified"));
        }

        // Combustion's New/Change system hold the boiler that System details shows: a change of the remark alone keeps its power
        [Test]
        public void CombustionChangeSystemKeepsTheBoilerThatDetailsShow()
        {
            m_form.Dispose();
            m_form = Quiet.MainForm(m_db, ProgramType.Combustion);
            m_form.Show();
            NewCustomer("1", "Miller", "Berlin");
            Assert.That(m_form.ActivateModul(130), Is.True);
            Set("Identifier", "Boiler room");
            // Written without Set, so the first control with this name counts even if it is not
            // visible.
            All(m_form).First(c => c.Name == "BoilerPower").Text = "24";
            Click("Ready");
            Click("Change");
            Set("Remark", "Checked");
            Click("Ready");
            // Only the remark was changed, so the boiler power stored at creation must still be
            // there.
            Assert.That(Scalar("SELECT Remark || '/' || BoilerPowerText FROM System"), Is.EqualTo("Checked/24"));
            // The power must also appear, with its unit, in a display list of the shown module.
            Assert.That(All(m_form).OfType<Obbera.UI.Controls.TDisplayList>().SelectMany(d => d.GetLines()), Has.Member("Boiler power: 24 kW"));
        }

        [Test]
        public void SystemMaskRefusesAbsolutePressureOutOfRange()
        {
            NewCustomer("1", "Miller", "Berlin");
            Assert.That(m_form.ActivateModul(130), Is.True);
            object mask = Private("m_systemMask");
            // A private method of the module's mask, called through reflection with a FieldList it
            // can check and rewrite.
            MethodInfo setPressure = mask.GetType().GetMethod("SetAbsolutePressure", BindingFlags.Instance | BindingFlags.NonPublic);
            object[] args = { new FieldList() };
            ((FieldList)args[0]).AddField("AbsPressure", "50");
            Assert.That(setPressure.Invoke(mask, args), Is.False); // kPa by default: 500 hPa is under 590
            ((FieldList)args[0]).SetField("AbsPressure", "100");
            Assert.That(setPressure.Invoke(mask, args), Is.True);
            // The accepted value is rewritten in place: 100 kPa becomes 1000, the same pressure in
            // hPa.
            Assert.That(float.Parse(((FieldList)args[0]).GetField("AbsPressure")), Is.EqualTo(1000f));
            MethodInfo boilerYear = mask.GetType().GetMethod("IsBoilerYearValid", BindingFlags.Instance | BindingFlags.NonPublic);
            object[] year = { new FieldList() };
            ((FieldList)year[0]).AddField("BoilerYear", (DateTime.Now.Year + 1).ToString());
            Assert.That(boilerYear.Invoke(mask, year), Is.False);
        }

        // a click on the form's field of that ID (a check box ticks, an entry takes the typing), at its place on the screen (page coordinates as the form maps the mouse)
        private static void ClickField(BrateVan.FormEditControl form, string id)
        {
            // Reads one of the form's private int fields (offsets and borders) by name.
            Func<string, int> at = name => (int)typeof(BrateVan.FormEditControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            System.Drawing.Rectangle box = form.Report.ReportFields.Cast<BrateVan.TReportField>().First(f => f.FieldID == id).Rectangle;
            // The centre of the field's rectangle, minus the offset, is scaled by 3 × Zoom / 1000
            // and moved by the border. Example: X 100, width 40, offset 0, Zoom 100, border 10
            // gives (120 × 3 × 100) / 1000 + 10 = 46; integer division truncates once at the end.
            int x = (box.X + box.Width / 2 - at("m_iOffsetX")) * 3 * form.Report.Zoom / 1000 + at("m_iBorderLeft"), y = (box.Y + box.Height / 2 - at("m_iOffsetY")) * 3 * form.Report.Zoom / 1000 + at("m_iBorderTop");
            // OnMouseDown is protected on Control, so it is invoked through reflection with a
            // single left click at that point.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        // the heating check entered on its five tabs for a new history entry: the plugin scores it, gives six recommendations that the
        // remarks take up, and the report prints them all with a remark and the closing text
        [Test]
        public void HeatingCheckReportPrintsTheEnteredCheck()
        {
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count == 0)
                System.Diagnostics.Process.Start("sh", Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../../stubs/Printer/pdf-printer.sh")).WaitForExit();
            NewCustomer("1", "Miller", "Berlin");
            NewSystem("Boiler room");
            Assert.That(m_form.ActivateModul(150), Is.True);
            var tabs = (Infragistics.Win.UltraWinTabControl.UltraTabControl)Private("m_tabControl");
            tabs.Tabs[1].Selected = true; // the system's first heating check: a new history entry, on to the building
            // Looked up again on each call, so a form or entry created when its tab is selected is
            // still found.
            Func<int, BrateVan.FormEditControl> form = i => All(tabs.Tabs[i].TabPage).OfType<BrateVan.FormEditControl>().First();
            // Returns the first visible entry on the tab at the moment of the call, so later calls
            // may get another entry than earlier ones.
            Func<int, Control> typing = i => All(tabs.Tabs[i].TabPage).OfType<Obbera.UI.Controls.TTextBox>().First(t => t.Visible);
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The culture is set back in finally, so a failing assertion does not leave later
            // tests running with German settings.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE"); // the plugin scores in German
            try
            {
                tabs.Tabs[2].Selected = true;
                typing(2).Text = "1985"; // the form's first field: year of construction
                tabs.Tabs[3].Selected = true;
                typing(3).Text = "14"; // flue gas loss
                ClickField(form(3), "RegelungKeine");
                tabs.Tabs[4].Selected = true;
                foreach (string box in new[] { "HydAbgleich1PumpeNein", "PumpeUeberdim", "RohrDaemmungOhne" })
                    ClickField(form(4), box);
                tabs.Tabs[5].Selected = true;
                ClickField(form(5), "Heizkoerper");
                tabs.Tabs[6].Selected = true;
                // On reaching the remarks tab, the text box is already filled with the plugin's
                // recommendations.
                Assert.That(typing(6).Text, Does.StartWith("Die Abgasverluste der Anlage sind hoch"));
                typing(6).Text += " Checked in May";
                // After this click the next lookup of the visible entry gets the box that the
                // closing text is typed into.
                ClickField(form(6), "Schlussformel");
                typing(6).Text = "Kind regards";
                tabs.Tabs[7].Selected = true;
                string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
                DateTime start = DateTime.Now.AddSeconds(-1);
                m_answer = DialogResult.OK; // the print dialog
                Click("Print");
                // Only .pdf files written since start count; the first one found is taken.
                Func<string> printed = () => Directory.Exists(pdfs) ? Directory.GetFiles(pdfs, "*.pdf").FirstOrDefault(f => File.GetLastWriteTime(f) >= start) : null;
                for (int i = 0; i < 50 && printed() == null; i++)
                    System.Threading.Thread.Sleep(200);
                Assert.That(printed(), Is.Not.Null, "no report PDF in " + pdfs);
                // Finding a new file does not show that it is complete, so there is a wait before
                // it is converted to text.
                System.Threading.Thread.Sleep(500);
                // pdftotext writes the report's text into a fixed file in the temporary folder,
                // read back in the next step.
                System.Diagnostics.Process.Start("pdftotext", printed() + " " + Path.Combine(Path.GetTempPath(), "heatingcheck.txt")).WaitForExit();
                string text = File.ReadAllText(Path.Combine(Path.GetTempPath(), "heatingcheck.txt"));
                // The customer, the system, both typed values and the heat generator's score must
                // be in the printed text.
                Assert.That(text, Does.Contain("Miller").And.Contain("Boiler room").And.Contain("1985").And.Contain("14").And.Contain("Wärmeerzeuger: 25 Punkte"));
                foreach (string advice in new[] { "Abgasverluste", "zeitgemäße Regeleinrichtung", "mehr als 20 Punkte", "Durchführung eines hydraulischen", "ungeregelt und", "Rohrleitungen" })
                    Assert.That(text.Split(new[] { advice }, StringSplitOptions.None).Length - 1, Is.EqualTo(2), advice + ": in the recommendations and the remarks");
                Assert.That(text, Does.Contain("Checked in May").And.Contain("Kind regards"));
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

    }
}
