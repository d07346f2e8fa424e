/*
 * These NUnit tests drive the main window end to end. Each test gets its own database in a new
 * temp folder, builds a MainForm for one ProgramType and activates a module by its ModulIndex. It
 * then works the module's controls as a user would and checks what landed in Config, the active
 * module, or a device object read out through reflection. Modal dialogs are handled from
 * Application.Idle: CloseMessageBoxes closes each one, unless a test has set the one-shot s_answer
 * callback just before the click that opens it. Controls are found by walking the module panel's
 * control tree. The fixture runs single-threaded apartment, as WinForms forms and dialogs need.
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
using Obbera.Modul;
using SydaTia;

namespace Tests
{
    // parts 024 (start page, configuration, information) joined to the main window
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class ServiceTests
    {
        /// <summary>
        /// Set anew in SetUp for every test; each Config and MainForm in a test is built on it, so
        /// values the window writes can be read back through a separate Config.
        /// </summary>
        Database m_database;

        [SetUp]
        public void SetUp()
        {
            // The Guid in "N" format is 32 hex digits without dashes, which gives every test its
            // own folder, so no test sees another's settings, customers or log files.
            m_database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "ServiceTests-" + Guid.NewGuid().ToString("N")));
            new Config(m_database).setValueMachine("UsageCount", "1"); // no welcome question (its timer outlives the test)
            // Without this handler, a PerformClick that opens a modal dialog would block the test
            // thread inside the dialog's message loop; the loop idles and the handler answers it.
            Application.Idle += CloseMessageBoxes;
        }

        [TearDown]
        public void TearDown()
        {
            // Application.Idle is a static event, so a handler left attached here would be added a
            // second time by the next SetUp and answer each dialog twice.
            Application.Idle -= CloseMessageBoxes;
        }

        /// <summary>
        /// A one-shot answer for the next modal dialog. It is static because the Idle handler is
        /// static, and it is not reset between tests, so a test that arms it must see it consumed
        /// or clear it.
        /// </summary>
        static Action<Form> s_answer;

        // answers the next modal dialog with s_answer, closes the message boxes the modules show (restart hint, "saved")
        static void CloseMessageBoxes(object sender, EventArgs e)
        {
            // ToList takes a snapshot, because closing or answering a form changes
            // Application.OpenForms while it would be enumerated. Only modal forms are touched, so
            // the main window stays open.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // Clearing s_answer before the call lets the callback arm the answer for a dialog
                // it opens itself. For example, the save-dialog answer in the log test sets the
                // text-dialog answer before pressing its accept button.
                Action<Form> answer = s_answer ?? (f => f.Close());
                s_answer = null;
                answer(form);
            }
        }

        /// <summary>
        /// A depth-first walk that yields each control before its children. Because callers take
        /// First or Single, tree order decides which control wins when several match. The walk is
        /// lazy, so each call sees the controls as they are at that moment.
        /// </summary>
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
            // A match on Name, Text or a TButtonX Key, checked in tree order under the module
            // panel only. FirstOrDefault gives null when nothing matches, and the numeric-id test
            // relies on that to show a control is gone.
            return All(form.ModulPanel).OfType<T>().FirstOrDefault(c => c.Name == name || c.Text == name || (c as Obbera.UI.Controls.TButtonX)?.Key == name);
        }

        /// <summary>
        /// An unset key reads as an empty string, which is what the favorites test checks for an
        /// empty slot.
        /// </summary>
        string Value(string key) { return new Config(m_database).getValue(key, ""); }

        [Test]
        public void StartShowsInitialPageWithDefaultFavoritesAndNonameCustomer()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.Clip))
            {
                form.Show();
                // After the first Show, the active module is the one whose GetIndex is 1.
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo(1));
                Assert.That(Value("FavoriteIndex1"), Is.EqualTo(((int)ModulIndex.EditServiceModulSearchCustomer).ToString()));
                Assert.That(Value("FavoriteIndex3"), Is.EqualTo(((int)ModulIndex.EditLoggerModulReadObbera560).ToString()));
                Assert.That(Value("FavoriteIndex8"), Is.EqualTo(((int)ModulIndex.EditServiceModulConfigureEM).ToString()));
                Assert.That(Value("Favorites"), Is.EqualTo("1"));
                Assert.That(new DalmeRex.Customer(m_database).GetCustomerID("NONAME"), Is.Not.Empty);
                Assert.That(form.Moduls.Single(m => m.GetIndex() == (int)ModulIndex.HeatingSystemNew).IsEnabled(), Is.True, "systems go under NONAME from the first start");
                form.Close();
            }
        }

        [Test]
        public void FavoriteClickLinksToItsModule()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.Clip))
            {
                form.Show();
                var favorites = All(form.ModulPanel).OfType<Obbera.UI.Favorites.TFavorites>().Single();
                int row = favorites.Items.FindIndex(item => item.Index == ModulIndex.SystemConfiguration);
                // OnMouseClick is protected on Control, so reflection calls it to run the
                // favorites' own click handling without a real mouse. The y coordinate takes rows
                // as 60 pixels high under a 2-pixel top edge and aims at the row's middle; row 2
                // gives 2 + 120 + 30 = 152.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(favorites, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 2 + row * 60 + 30, 0) });
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo((int)ModulIndex.SystemConfiguration));
            }
        }

        [Test]
        public void ClipFavoritesFollowTheInstrumentFlags()
        {
            Config config = new Config(m_database);
            // The flag is stored before the MainForm is built, so the favorites written at this
            // first start already follow it. Slot 6 then stays empty.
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
                // ActivateModul's result shows whether the module exists for this program type, so
                // asserting it catches a missing module before its controls are searched.
                Assert.That(form.ActivateModul((int)ModulIndex.SystemConfiguration), Is.True);
                Named<TextBox>(form, "Company").Text = "Heating Ltd";
                Named<TextBox>(form, "Email").Text = "office@heating.example.org";
                // PerformClick on a RadioButton checks it. The choice is stored as "1", the same
                // value the decoding test below reads back as IrDA.
                Named<RadioButton>(form, "IrDA").PerformClick();
                Named<Button>(form, "Ready").PerformClick();

                Config config = new Config(m_database);
                Assert.That(config.OwnerCompany, Is.EqualTo("Heating Ltd"));
                Assert.That(config.OwnerEmail, Is.EqualTo("office@heating.example.org"));
                Assert.That(Value("Obbera560.Connection"), Is.EqualTo("1"));
                // A successful Ready moves the window from the configuration page to the Start
                // module.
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
                // With an invalid address, Ready saves nothing and the page stays open with Ready
                // still enabled, so the user can correct the field and try again.
                ready.PerformClick();
                Assert.That(new Config(m_database).OwnerEmail, Is.Empty);
                Assert.That(form.ActiveModul.GetIndex(), Is.EqualTo((int)ModulIndex.SystemConfiguration));
                Assert.That(ready.Enabled, Is.True);
            }
        }

        [Test]
        public void SpecialSystemFieldKeepsItsListEntries()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.EasyEmission))
            {
                form.Show();
                form.ActivateModul((int)ModulIndex.SystemConfiguration);
                // The List radio button is searched by its text across the whole panel once the
                // Special fields tab is shown; the first match in tree order is clicked.
                SelectTab(form, "Special fields");
                All(form.ModulPanel).OfType<RadioButton>().First(r => r.Text == "List").PerformClick();
                // Armed before the click that opens the list editor. The Idle handler then types
                // each entry, presses Add after each one and ends with OK, all inside the modal
                // dialog.
                s_answer = dialog =>
                {
                    foreach (string entry in new[] { "Oil", "Gas" })
                    {
                        All(dialog).OfType<TextBox>().Single().Text = entry;
                        All(dialog).OfType<Obbera.UI.Controls.TButtonX>().Single(b => b.Key == "Add").PerformClick();
                    }
                    All(dialog).OfType<Obbera.UI.Controls.TButtonX>().Single(b => b.Key == "OK").PerformClick();
                };
                Named<Button>(form, "SystemList").PerformClick();
                Named<Button>(form, "Ready").PerformClick();
                // The entries are stored in their order, joined by "$", so Oil then Gas reads
                // "Oil$Gas".
                Assert.That(new Config(m_database).getValueLong("System.Special01List", ""), Is.EqualTo("Oil$Gas"));
            }
        }

        [TestCase("1", "IrDA")]
        [TestCase("7", "USB")]
        [TestCase("514", "USB")]
        public void Instrument560PageDecodesTheConnection(string stored, string expected)
        {
            // The raw value is written before the window is built, so the page shows the decoded
            // choice on first activation. "7" and "514" both come out as USB.
            new Config(m_database).setValue("Obbera560.Connection", stored);
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera560))
            {
                // The form is never shown here; activating the module is enough for the radio
                // buttons to carry their Checked state.
                form.ActivateModul((int)ModulIndex.SystemConfiguration);
                Assert.That(Named<RadioButton>(form, expected).Checked, Is.True);
            }
        }

        [Test]
        public void InstrumentChosenInTheSettingsIsAModuleAtTheNextStart()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera330))
            {
                // Before the setting is saved, the 312 configuration module is absent from this
                // window's module list.
                Assert.That(form.Moduls.Any(m => m.GetIndex() == (int)ModulIndex.Obbera312Configure), Is.False);
                form.Show();
                form.ActivateModul((int)ModulIndex.SystemConfiguration);
                Named<CheckBox>(form, "obbera 312").Checked = true;
                Named<Button>(form, "Ready").PerformClick();
            }
            // The flag is checked after the first window is disposed. A second MainForm is then
            // needed to show that the module now exists.
            Assert.That(new Config(m_database).IsObbera312, Is.True);
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera330))
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera312Configure), Is.True);
        }

        [Test]
        public void NumericIdRuleOnlyOfferedWhileAllIdsAreNumeric()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera330))
            {
                form.ActivateModul((int)ModulIndex.SystemConfiguration);
                ((CheckBox)Named<CheckBox>(form, "IsCustomerNumeric")).Checked = true;
                Named<Button>(form, "Ready").PerformClick();
                // The rule can be switched on here because the new database has no customer ids
                // yet apart from those created at the start.
                Assert.That(new Config(m_database).IsCustomerIDNumeric, Is.True);

                FieldList customer = new FieldList();
                customer.AddField("CustomerID", "ABC");
                customer.AddField("LastName", "Smith");
                // A customer with the non-numeric id "ABC" makes the numeric rule no longer
                // applicable.
                new DalmeRex.Customer(m_database).Insert(ProgramType.Obbera330, customer);
                // Leaving the page and coming back makes the configuration page build its controls
                // again, now with the new customer in the database.
                form.ActivateModul((int)ModulIndex.InitialPage);
                form.ActivateModul((int)ModulIndex.SystemConfiguration);
                // The checkbox is gone, so Named returns null, while the neighbouring proposal
                // option is still offered.
                Assert.That(Named<CheckBox>(form, "IsCustomerNumeric"), Is.Null);
                Assert.That(Named<CheckBox>(form, "ShowCustomerProposal"), Is.Not.Null);
            }
        }

        static void SelectTab(MainForm form, string text)
        {
            // This uses the first TabControl in tree order. Controls on unselected pages report
            // Visible as false, so tests select a tab before any Visible filter can find its
            // controls.
            TabControl tabs = All(form.ModulPanel).OfType<TabControl>().First();
            tabs.SelectedIndex = tabs.TabPages.Cast<TabPage>().ToList().FindIndex(p => p.Text == text);
        }

        [Test]
        public void Configure312ReadyWritesPrintTextAndClockChoice()
        {
            new Config(m_database).IsObbera312 = true;
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.ObberaComSoft))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera312Configure), Is.True);
                SelectTab(form, "Print text");
                Named<TextBox>(form, "PrintLine0").Text = "Heating Ltd";
                SelectTab(form, "Clock");
                // Single here spans the whole module panel, not just the Clock page, so it needs
                // exactly one CheckBox in the panel.
                All(form.ModulPanel).OfType<CheckBox>().Single().Checked = true;
                Named<Button>(form, "Ready").PerformClick();

                // m_obbera312 is a private field of the active module, read by reflection to check
                // that the print text reached the device object and not just the text box.
                var device = (ElnoRex.Obbera312.Obbera312)form.ActiveModul.GetType().GetField("m_obbera312", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form.ActiveModul);
                Assert.That(device.GetPrintText(0), Is.EqualTo("Heating Ltd"));
                Assert.That(new Config(m_database).SynchronizeTime, Is.True);
                // After a successful Ready, the button turns disabled until the page is changed
                // again.
                Assert.That(Named<Button>(form, "Ready").Enabled, Is.False);
                // Leaving and re-entering the module shows that the print line is read back from
                // the device and not kept only in the old text box.
                Assert.That(form.ActivateModul((int)ModulIndex.InitialPage), Is.True);
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera312Configure), Is.True);
                SelectTab(form, "Print text");
                Assert.That(Named<TextBox>(form, "PrintLine0").Text, Is.EqualTo("Heating Ltd"));
            }
        }

        [Test]
        public void Configure312LoggerProgrammeShowsOnlyFilledUnits()
        {
            new Config(m_database).IsObbera312 = true;
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.ObberaComSoft))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera312Configure), Is.True);
                SelectTab(form, "Logger programme");
                // The label for a unit that is set shows the unit's name, while the counts unit
                // has none and its label stays empty.
                Assert.That(Named<Label>(form, "CycleUnit").Text, Is.EqualTo(ElnoRex.Unit.GetUnitName("Seconds")));
                Assert.That(Named<Label>(form, "CountsUnit").Text, Is.Empty);
            }
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls at most 100 times with a 30 ms sleep, about three seconds plus message
            // handling. DoEvents pumps the message queue so background results and the Idle
            // handler can run. On timeout it just returns, and the next assertion reports the
            // failure.
            for (int i = 0; i < 100 && !condition(); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(30); }
        }

        [Test]
        public void Configure335ReconnectsOverTheChosenConnection()
        {
            new Config(m_database).IsObbera330 = true;
            using (MainForm form = new MainForm(m_database, ProgramType.Thermo))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera330Configure), Is.True);
                WaitFor(() => Named<Button>(form, "DisconnectDevice").Visible);
                Named<Button>(form, "DisconnectDevice").PerformClick();
                // Disconnecting shows the connection choices again.
                Assert.That(Named<RadioButton>(form, "Bluetooth").Visible, Is.True);
                Named<RadioButton>(form, "Bluetooth").PerformClick();
                // Choosing Bluetooth stores "2" at once, before any reconnect is attempted.
                Assert.That(Value("Obbera330.Connection"), Is.EqualTo("2"));
                Named<Button>(form, "ConnectNewDevice").PerformClick();
                WaitFor(() => Named<Button>(form, "DisconnectDevice").Visible);
                // After reconnecting, the disconnect button is visible again and the connection
                // choices are hidden.
                Assert.That(Named<Button>(form, "DisconnectDevice").Visible && !Named<RadioButton>(form, "Bluetooth").Visible, Is.True);
            }
        }

        [Test]
        public void Configure330OwnerPrintTextGoesToTheDevice()
        {
            Config config = new Config(m_database);
            config.IsObbera330 = true;
            config.OwnerCompany = "Heating Ltd";
            using (MainForm form = new MainForm(m_database, ProgramType.TDA))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera330Configure), Is.True);
                WaitFor(() => Named<Button>(form, "DisconnectDevice").Visible);
                SelectTab(form, "Print text");
                Named<Button>(form, "Owner").PerformClick(); // fills the lines; the page counts as changed once the user edits
                // The single visible text box holding the company name is edited by adding a
                // period, which marks the page as changed so that Apply sends it.
                All(form.ModulPanel).OfType<TextBox>().Single(t => t.Visible && t.Text == "Heating Ltd").Text = "Heating Ltd.";
                Named<Button>(form, "Apply").PerformClick();

                var device = (ElnoRex.Obbera330General.Obbera330General)form.ActiveModul.GetType().GetField("m_device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form.ActiveModul);
                Assert.That(device.GetPrintText(0), Is.EqualTo("Heating Ltd."));
                // After Apply succeeds, the button turns disabled until the next change.
                Assert.That(Named<Button>(form, "Apply").Enabled, Is.False);
            }
        }

        [Test]
        public void Configure330RefusesAUserFuelValueThatIsNoNumber()
        {
            new Config(m_database).IsObbera330 = true;
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Obbera330))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera330Configure), Is.True);
                WaitFor(() => Named<Button>(form, "DisconnectDevice").Visible);
                SelectTab(form, "Fuel");
                All(form.ModulPanel).OfType<ListView>().First(v => v.Visible).Items[2].Selected = true; // User fuel 1
                TextBox vag = Named<TextBox>(form, "VAG");
                vag.Text = "";
                vag.Modified = true; // as typing does
                Named<Button>(form, "Apply").PerformClick();

                var device = (ElnoRex.Obbera330General.Obbera330General)form.ActiveModul.GetType().GetField("m_device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form.ActiveModul);
                // The empty value must not reach the device as float.MaxValue, and Apply stays
                // enabled because the refused input is still pending.
                Assert.That(device.FuelList[2].fVAG, Is.Not.EqualTo(float.MaxValue));
                Assert.That(Named<Button>(form, "Apply").Enabled, Is.True);
            }
        }

        [Test]
        public void Configure330ClockShowsTheSynchronizedInstrumentTime()
        {
            new Config(m_database).IsObbera330 = true;
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera330))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera330Configure), Is.True);
                WaitFor(() => Named<Button>(form, "DisconnectDevice").Visible);
                SelectTab(form, "Clock");
                Named<Button>(form, "Synchronize").PerformClick();
                var info = All(form.ModulPanel).OfType<Obbera.UI.Controls.TInfoBox>().Single(i => i.Visible);
                // The info box text changes after the clock has been synchronized and compared, so
                // the test waits for the agreement message.
                WaitFor(() => info.Text == "The instrument's clock agrees with the PC's.");
                Assert.That(info.Image, Is.Not.Null);
                // No visible label may still show "?", which would mean a time or date value was
                // left unfilled.
                Assert.That(All(form.ModulPanel).OfType<Label>().Any(l => l.Visible && l.Text == "?"), Is.False);
            }
        }

        [Test]
        public void Configure320RefusesACutOffOutOfTheSensorsRange()
        {
            new Config(m_database).IsObbera320 = true;
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.tmh))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera320Configure), Is.True);
                WaitFor(() => Named<Button>(form, "DisconnectDevice").Visible);
                SelectTab(form, "Sensor");
                // The cut-off box is found by its current text; 4000 is the device's value before
                // the edit.
                TextBox cutOff = All(form.ModulPanel).OfType<TextBox>().Single(t => t.Visible && t.Text == "4000");
                cutOff.Text = "9000"; // range 0 ... 8000
                cutOff.Modified = true; // as typing does
                Named<Button>(form, "Apply").PerformClick();

                var device = (ElnoRex.Obbera330General.Obbera330General)form.ActiveModul.GetType().GetField("m_device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form.ActiveModul);
                // The device keeps 4000 because 9000 is outside the allowed range, and Apply stays
                // enabled with the refused value pending.
                Assert.That(device.GetSensorData()[1].fActual, Is.EqualTo(4000));
                Assert.That(Named<Button>(form, "Apply").Enabled, Is.True);
                cutOff.Text = "3000";
                cutOff.Modified = true;
                // A value inside the range, 3000, is accepted on the second Apply and reaches the
                // device.
                Named<Button>(form, "Apply").PerformClick();
                Assert.That(device.GetSensorData()[1].fActual, Is.EqualTo(3000));
            }
        }

        [Test]
        public void ConfigurePrintTextIsReadBackAfterReEntering()
        {
            new Config(m_database).IsObbera330 = true;
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.TDA))
            {
                form.Show();
                // Each call re-enters the module, waits for the connection and shows the print
                // page. It then looks only inside the selected tab and returns the first visible
                // text box there.
                Func<TextBox> firstLine = () =>
                {
                    Assert.That(form.ActivateModul((int)ModulIndex.Obbera330Configure), Is.True);
                    WaitFor(() => Named<Button>(form, "DisconnectDevice").Visible);
                    SelectTab(form, "Print text");
                    return All(All(form.ModulPanel).OfType<TabControl>().First().SelectedTab).OfType<TextBox>().First(t => t.Visible);
                };
                TextBox line = firstLine();
                line.Text = "Heating Ltd";
                line.Modified = true; // as typing does
                Named<Button>(form, "Apply").PerformClick();
                Assert.That(form.ActivateModul((int)ModulIndex.InitialPage), Is.True);
                // The second call runs after a trip to the initial page, so the text must come
                // back from the device.
                Assert.That(firstLine().Text, Is.EqualTo("Heating Ltd"));
            }
        }

        [Test]
        public void Configure330380SwitchesParticleMeasurementOn()
        {
            Config config = new Config(m_database);
            config.IsObbera330_380 = true;
            // Both flags are set before the window is built, so the 330/380 configuration module
            // exists and can be activated.
            config.IsObbera330_380_Allowed = true;
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.tmh))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.Obbera330_380Configure), Is.True);
                WaitFor(() => Named<Button>(form, "DisconnectDevice").Visible);
                var device = (ElnoRex.Obbera330General.Obbera330StandIn)form.ActiveModul.GetType().GetField("m_device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form.ActiveModul);
                // Once the connection is made, the device object has particle measurement switched
                // on.
                Assert.That(device.ParticleMeasurement, Is.True);
            }
        }

        [Test]
        public void InformationZipsTheLogsAndDeletesThem()
        {
            Config config = new Config(m_database);
            config.LogApplication = true;
            // The log folder lies inside the test's database folder, so deleting it cannot touch
            // another test's files.
            string log = Path.Combine(m_database.Directory, "log");
            Directory.CreateDirectory(log);
            File.WriteAllText(Path.Combine(log, "app.log"), "started");
            string zip = Path.Combine(m_database.Directory, "logs.zip");
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera560))
            {
                form.Show();
                form.ActivateModul((int)ModulIndex.SystemInformation);
                s_answer = save =>
                {
                    // The save dialog's editable combo box, the one with DropDown style, receives
                    // the target path. The callback then arms the answer for the text dialog that
                    // follows before it presses the save button.
                    All(save).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = zip;
                    s_answer = text => { All(text).OfType<TextBox>().Single().Text = "no values"; ((Button)text.AcceptButton).PerformClick(); };
                    ((Button)save.AcceptButton).PerformClick();
                };
                Named<Button>(form, "GetLogs").PerformClick();
                // A zip stores its entry names as plain text in its headers, so reading the
                // archive as text is enough to find each name.
                string entries = File.ReadAllText(zip);
                Assert.That(new[] { "info.txt", "system.txt", "log/app.log" }.All(entries.Contains), Is.True);

                Action<Form> yes = null;
                // Each confirmation box re-arms the same answer before clicking, so any number of
                // Yes boxes in a row get answered. Replace strips the "&" mnemonic marker from the
                // button text.
                yes = box => { s_answer = yes; All(box).OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick(); };
                s_answer = yes;
                Named<Button>(form, "KillLogs").PerformClick();
                // Cleared so a leftover answer cannot reply to a dialog in a later test, since
                // s_answer is static.
                s_answer = null;
                Assert.That(Directory.Exists(log), Is.False);
            }
        }

        [Test]
        public void InformationOnANewFolderShowsNoLicenceKey()
        {
            using (MainForm form = new MainForm(m_database, ProgramType.easyFlow))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.SystemInformation), Is.True);
                Label key = All(form.ModulPanel).OfType<Label>().Single(l => l.Text == "License key obbera 335/338/340/350:");
                // The value is taken from the control that follows the label in its parent's
                // Controls collection, so it depends on that child order. A new folder shows "no".
                Assert.That(key.Parent.Controls[key.Parent.Controls.GetChildIndex(key) + 1].Text, Is.EqualTo("no"));
            }
        }

        [Test]
        public void InformationShowsTheDataFolder()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH is process-wide, so the finally block restores it; otherwise every later test
            // in the run would inherit the changed search path.
            Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + path);   // as ComSoft's Main does
            try
            {
                using (MainForm form = new MainForm(m_database, ProgramType.Obbera560))
                {
                    form.Show();
                    Assert.That(form.ActivateModul((int)ModulIndex.SystemInformation), Is.True);
                    Assert.DoesNotThrow(() => Named<Button>(form, "DataFolder").PerformClick());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Test]
        public void InformationRendersPdfAndMailsItself()
        {
            new Config(m_database).BackupDirectory = m_database.Directory;
            using (MainForm form = new MainForm(m_database, ProgramType.Obbera560))
            {
                form.Show();
                Assert.That(form.ActivateModul((int)ModulIndex.SystemInformation), Is.True);
                object information = form.ActiveModul;
                Type type = information.GetType();
                // The private methods are invoked by reflection; SplitInfoLines runs before
                // MakeReport builds the report.
                type.GetMethod("SplitInfoLines", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(information, null);
                var report = (Infragistics.Documents.Reports.Report.Report)type.GetMethod("MakeReport", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(information, null);
                string pdf = Path.Combine(m_database.Directory, "info.pdf");
                report.Publish(pdf, Infragistics.Documents.Reports.Report.FileFormat.PDF);
                // A PDF file begins with the "%PDF" signature, so the start of the file shows that
                // the report was rendered as PDF.
                Assert.That(File.ReadAllText(pdf).StartsWith("%PDF"), Is.True);
                // The copy overwrites any earlier file with the same fixed name in the temp
                // folder.
                File.Copy(pdf, Path.Combine(Path.GetTempPath(), "ServiceTests-info.pdf"), true);

                string outbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SydaTia", "Outbox");
                // One second of slack lets a mail written in the same second as the click still
                // count despite file time resolution. Older mails in the shared outbox are left
                // out.
                DateTime before = DateTime.Now.AddSeconds(-1);
                Named<Button>(form, "Email").PerformClick();
                // Exactly one new mail must carry this test's data directory line; mails from
                // other runs name other folders.
                Assert.That(new DirectoryInfo(outbox).GetFiles("*.eml").Where(f => f.LastWriteTime >= before)
                    .Count(f => File.ReadAllText(f.FullName).Contains("Data directory: " + m_database.Directory)), Is.EqualTo(1));
            }
        }
    }
}
