using System;
using System.Collections;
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
    // 027/028 jobs from the main window on the instruments' stand-ins (350 in memory behind the USB cable, 350-2010 vendor DLL stand-in).
    [TestFixture, Apartment(ApartmentState.STA)]
    public class Obbera350Tests
    {
        /// <summary>
        /// Fresh for each test, in its own temp folder.
        /// </summary>
        private Database m_database;
        /// <summary>
        /// Built on m_database; tests set their options through it before the form is created.
        /// </summary>
        private Config m_config;

        [SetUp]
        public void SetUp()
        {
            // A new GUID-named folder each time, so no test sees another's data.
            m_database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "Obbera350Tests-" + Guid.NewGuid().ToString("N")));
            m_config = new Config(m_database);
            m_config.IsObbera350 = true;
            m_config.IsObbera350_2010 = true;
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350");
            // Fires on every idle turn of the message loop, including the loops run by modal
            // dialogs, so any message box is closed as soon as it shows.
            Application.Idle += CloseMessageBoxes;
        }

        [TearDown]
        public void TearDown()
        {
            // Removed again because each SetUp adds one more subscription.
            Application.Idle -= CloseMessageBoxes;
        }

        static void CloseMessageBoxes(object sender, EventArgs e)
        {
            // Snapshot first: closing a form changes Application.OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                form.Close();
        }

        // a private member of the class or of one of its bases (the 2010 load and online modules keep theirs in 020/022)
        static object Field(object o, string name)
        {
            // Climbs from the runtime type to its bases until one declares the field. If no class
            // declares it, t becomes null and the next lookup throws.
            Type t = o.GetType();
            while (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null)
                t = t.BaseType;
            return t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            Type t = o.GetType();
            // DeclaredOnly makes each step look at one class only, so the method invoked is the
            // one declared lowest in the chain.
            while (t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) == null)
                t = t.BaseType;
            return t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Invoke(o, args);
        }

        /// <summary>
        /// Presses Yes on a modal form that has one and closes the rest; it is used where a
        /// question must be confirmed for the work to go on.
        /// </summary>
        static void AnswerYes(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                // The '&' mnemonic is stripped so that "&Yes" matches as well.
                Button yes = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", string.Empty) == "Yes");
                if (yes != null)
                    yes.PerformClick();
                else
                    form.Close();
            }
        }

        /// <summary>
        /// Same polling as in the parallel tests: up to 100 checks 50 ms apart with messages
        /// pumped, then a final check as the result.
        /// </summary>
        static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// The form is shown before activation, because the modules build their controls on a
        /// visible form.
        /// </summary>
        private Interface Activate(MainForm form, int index)
        {
            form.Show();
            Assert.That(form.ActivateModul(index), Is.True);
            return form.ActiveModul;
        }

        /// <summary>
        /// Each case pairs a program type with the configure module index it offers.
        /// </summary>
        [TestCase(ProgramType.CONFIGURE, 3780)]
        [TestCase(ProgramType.Common, 3580)]
        public void ConfigureModuleConnectsToTheStandIn(ProgramType programType, int index)
        {
            using (MainForm form = Quiet.MainForm(m_database, programType))
            {
                Interface modul = Activate(form, index);
                // m_bConnected is set by the module once its instrument answers, so the test waits
                // for it.
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                // A visible tab control shows that the module built its pages.
                Assert.That(form.ModulPanel.Controls.Cast<Control>().OfType<Infragistics.Win.UltraWinTabControl.UltraTabControl>().Any(t => t.Visible), Is.True);
                Assert.That(modul.Deactivate(), Is.True);
            }
        }

        [Test]
        public void ConfigureReadyWritesTheChangedDeviceNameAndBusAddressToTheBoxAndListsItThereAfterReEntering()
        {
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350,configure");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Common))
            {
                Interface modul = Activate(form, 3580);
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                IList pages = (IList)Field(modul, "m_tabPages");
                ((ListView)Field(pages[1], "m_dataList")).Items[1].Selected = true;   // box CAN 4
                // The device page is found by its type name, because the pages list mixes page
                // types.
                object device = pages.Cast<object>().Single(p => p.GetType().Name == "TabPageDevice");
                ((Control)Field(device, "m_textDeviceName")).Text = "Flue gas 4";
                ((NumericUpDown)Field(device, "m_upDownBusAddress")).Value = 20;
                ((Button)Field(modul, "m_buttonSave")).PerformClick();
                // The driver the module uses; it is pointed at box CAN 4 so that the following
                // reads come from the box, not from the form.
                var instrument = (ElnoRex.Obbera350.Obbera350)Field(modul, "m_device");
                instrument.CanID = 4;
                Assert.That(new object[] { instrument.DeviceName, instrument.BusAddress }, Is.EqualTo(new object[] { "Flue gas 4", 20 }));
                // Leaves for the start page and comes back; && tries 3580 only if the start page
                // activated.
                Assert.That(form.ActivateModul(1) && form.ActivateModul(3580), Is.True);
                // Waits for the pages to be rebuilt as well, since the box list lives on page 1.
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected") && ((IList)Field(modul, "m_tabPages")).Count > 1), Is.True);
                ListView boxes = (ListView)Field(((IList)Field(modul, "m_tabPages"))[1], "m_dataList");
                // The box is listed as 20 and no longer as 4, so the new bus address came from the
                // box on re-entry.
                Assert.That(boxes.Items.Cast<ListViewItem>().Select(i => i.Text), Has.Member("20").And.No.Member("4"));
            }
        }

        [Test]
        public void ConfigureReadyWritesTheChangedCutOffToTheFlueGasBox()
        {
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350,configure");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Common))
            {
                Interface modul = Activate(form, 3580);
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                IList pages = (IList)Field(modul, "m_tabPages");
                ((ListView)Field(pages[1], "m_dataList")).Items[2].Selected = true;   // box CAN 5, the 350 (OBBERA350 of the cut-off page)
                // Pages are told apart by type name, as the pages list holds several tab types.
                var cutOff = pages.Cast<Infragistics.Win.UltraWinTabControl.UltraTab>().Single(p => p.GetType().Name == "TabPageCutOff");
                ((Infragistics.Win.UltraWinTabControl.UltraTabControl)Field(modul, "m_tabControl")).SelectedTab = cutOff;
                // The cut-off field appears only after the page has read the box, so the test
                // waits for it.
                Assert.That(Wait(() => ((Control)Field(cutOff, "m_entryMask")).Controls.OfType<NumericUpDown>().Any()), Is.True);
                ((Control)Field(cutOff, "m_entryMask")).Controls.OfType<NumericUpDown>().Single().Value = 3500;
                ((Button)Field(modul, "m_buttonSave")).PerformClick();
                var instrument = (ElnoRex.Obbera350.Obbera350)Field(modul, "m_device");
                instrument.CanID = 5;
                // The driver is switched to box CAN 5 and the first sensor value is read back from
                // the box.
                Assert.That(instrument.GetSensorData()[0].ActualValue, Is.EqualTo(3500f));
                Assert.That(modul.Deactivate(), Is.True);
            }
        }

        // the Pressure settings page of box CAN 5 chosen again shows the values the box now holds, not those it showed before
        [Test]
        public void ConfigurePressureSettingsChosenAgainShowsTheBoxValues()
        {
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350,configure");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Common))
            {
                Interface modul = Activate(form, 3580);
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                IList pages = (IList)Field(modul, "m_tabPages");
                ((ListView)Field(pages[1], "m_dataList")).Items[2].Selected = true;   // box CAN 5
                var tabs = (Infragistics.Win.UltraWinTabControl.UltraTabControl)Field(modul, "m_tabControl");
                var pressure = pages.Cast<Infragistics.Win.UltraWinTabControl.UltraTab>().Single(p => p.GetType().Name == "TabPagePressureSettings");
                tabs.SelectedTab = pressure;
                Assert.That(Wait(() => ((Control)Field(pressure, "m_textBarometer")).Text == "0"), Is.True);
                var instrument = (ElnoRex.Obbera350.Obbera350)Field(modul, "m_device");
                instrument.CanID = 5;
                // The pressure parameters are changed in the box directly through the driver,
                // behind the page's back.
                var rga = instrument.ParameterRGA;
                rga.PressureBarom = 950;
                rga.PressureDiff = 7;
                rga.Height = 100;
                instrument.ParameterRGA = rga;
                // Choosing another page and then the pressure page again is what must make it
                // re-read the box.
                tabs.SelectedTab = pages.Cast<Infragistics.Win.UltraWinTabControl.UltraTab>().Single(p => p.GetType().Name == "TabPageCutOff");
                tabs.SelectedTab = pressure;
                // Sea level, barometer and differential pressure must now show the 100, 950 and 7
                // just written.
                Assert.That(new[] { "m_textSeaLevel", "m_textBarometer", "m_textDiffPressure" }.Select(f => ((Control)Field(pressure, f)).Text), Is.EqualTo(new[] { "100", "950", "7" }));
                Assert.That(modul.Deactivate(), Is.True);
            }
        }

        // the Fuel page of box CAN 5: the box's fuels listed, another chosen as current fuel, Ready writes it, a re-entry shows it
        [Test]
        public void ConfigureReadyWritesTheChosenFuelToTheFlueGasBoxAndShowsItAfterReEntering()
        {
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350,configure");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Common))
            {
                Activate(form, 3580);
                // Pass 0 expects the box's Natural gas, chooses Light oil and saves. Pass 1
                // re-enters and expects Light oil, which proves that Ready wrote it to the box.
                for (int pass = 0; pass < 2; pass++)
                {
                    Interface modul = pass == 0 ? form.ActiveModul : ReEnter(form, 3580);
                    Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                    IList pages = (IList)Field(modul, "m_tabPages");
                    ((ListView)Field(pages[1], "m_dataList")).Items[2].Selected = true;   // box CAN 5
                    var fuel = pages.Cast<Infragistics.Win.UltraWinTabControl.UltraTab>().Single(p => p.GetType().Name == "TabPageFuel");
                    ((Infragistics.Win.UltraWinTabControl.UltraTabControl)Field(modul, "m_tabControl")).SelectedTab = fuel;
                    ComboBox current = (ComboBox)Field(fuel, "m_comboActualFuel");
                    // The current-fuel list fills only after the page has read the box.
                    Assert.That(Wait(() => current.Items.Count > 0), Is.True);
                    Assert.That(((ListView)Field(fuel, "m_listView")).Items.Cast<ListViewItem>().Select(i => i.Text), Is.EqualTo(new[] { "Natural gas", "Light oil" }));
                    Assert.That(current.SelectedItem, Is.EqualTo(pass == 0 ? "Natural gas" : "Light oil"));
                    current.SelectedItem = "Light oil";
                    ((Button)Field(modul, "m_buttonSave")).PerformClick();
                }
            }
        }

        /// <summary>
        /// Each case pairs a program type with its instrument group module.
        /// </summary>
        [TestCase(ProgramType.Basis, 3790)]
        [TestCase(ProgramType.Device, 3590)]
        public void InstrumentGroupSavesTickedChannelsAndReadsThemBack(ProgramType programType, int index)
        {
            // One group named Boiler; NextNumber says that number 2 is the next free one.
            m_config.setValue("InstrumentGroup.1", "Boiler");
            m_config.setValue("InstrumentGroup.NextNumber", "2");
            using (MainForm form = Quiet.MainForm(m_database, programType))
            {
                Interface modul = Activate(form, index);
                ArrayList boxes = (ArrayList)Field(modul, "m_channelBoxes");
                // More than one box means the channel boxes have been built from the instrument.
                Assert.That(Wait(() => boxes.Count > 1), Is.True);
                // Everything is unticked first, so the saved group holds exactly the one channel
                // ticked below.
                foreach (object box in boxes)
                    ((TCheckBox)Field(box, "checkBox")).Checked = false;
                // The first box that is a real channel and not an "all" box.
                object channel = boxes.Cast<object>().First(b => !(bool)Field(b, "bAll"));
                ((TCheckBox)Field(channel, "checkBox")).Checked = true;
                Call(modul, "OnSaveClicked", modul, EventArgs.Empty);

                // The group is stored as XML under the module's own config key and must name the
                // ticked channel's ID.
                string xml = m_config.getValueLong((string)Field(modul, "m_strConfigKey"), string.Empty);
                StringAssert.Contains("<ID>" + Field(channel, "ID") + "</ID>", xml);
                ((TCheckBox)Field(channel, "checkBox")).Checked = false;
                Call(modul, "ReadConfig");
                Assert.That(((TCheckBox)Field(channel, "checkBox")).Checked, Is.True);
                // one box: its channels carry no CAN suffix, so the "all" box of the channel comes back ticked with it
                Assert.That(boxes.Cast<object>().Where(b => ((TCheckBox)Field(b, "checkBox")).Checked).Select(b => Field(b, "ID")).Distinct(), Is.EqualTo(new[] { Field(channel, "ID") }));
            }
        }

        // a group made in the instrument group (350: 3590, 350-2010: 3790) is chosen in the online measurement of the same program type
        [TestCase(3590, (int)ModulIndex.OnlineMeasurementObbera350)]
        [TestCase(3790, (int)ModulIndex.ModulOnlineMeasurement350_2010)]
        public void InstrumentGroupIsChosenInTheOnlineMeasurement(int groupIndex, int onlineIndex)
        {
            m_config.setValue("InstrumentGroup.1", "Boiler");
            m_config.setValue("InstrumentGroup.NextNumber", "2");
            // The Emission program type offers both the group modules and the online modules used
            // here.
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Emission))
            {
                Interface modul = Activate(form, groupIndex);
                ArrayList boxes = (ArrayList)Field(modul, "m_channelBoxes");
                Assert.That(Wait(() => boxes.Count > 1), Is.True);
                foreach (object box in boxes)
                    ((TCheckBox)Field(box, "checkBox")).Checked = false;
                object channel = boxes.Cast<object>().First(b => !(bool)Field(b, "bAll"));
                ((TCheckBox)Field(channel, "checkBox")).Checked = true;
                Call(modul, "OnSaveClicked", modul, EventArgs.Empty);

                // The online module of the same program type; the group saved above must be
                // offered there.
                modul = Activate(form, onlineIndex);
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                ComboBox groups = (ComboBox)Field(modul, "m_comboInstrumentGroup");
                // The group list is visible because a group exists.
                Assert.That(groups.Visible, Is.True);
                groups.SelectedItem = "Boiler";
                // The available-channels list of the first measuring session's display-order
                // panel.
                ListBox available = (ListBox)Field(Field(((Array)Field(modul, "m_sessions")).GetValue(0), "DisplayOrderPanel"), "m_listAvailable");
                // Once Boiler is chosen, every channel offered must carry the ID of the channel
                // saved in the group.
                Assert.That(available.Items.Cast<string>(), Is.Not.Empty.And.All.Contains((string)Field(channel, "ID")));
            }
        }

        // the PC's programmes with start "Time" and "Manual" (0 and 1, as DefinePgm's 350 tab saves them) reach the box as start 3 with the time, and 2
        [Test]
        public void LoadLoggerProgramme350ListsTheProgrammesOfEachBoxAndTransmitsThePCProgrammes()
        {
            // Tomorrow at 08:00, so the start time lies in the future.
            DateTime start = DateTime.Today.AddDays(1).AddHours(8);
            // Two measure types, 10000 and 10001, so the next free number is 10002.
            m_config.setValueMachine("UserMeasType.NextNumber", "10002");
            for (int i = 0; i < 2; i++)
            {
                // Type 10000 is "Timed" with start condition 0 and type 10001 is "Manual" with 1;
                // both share the stop condition and start time.
                m_config.setValueMachine("UserMeasType.1000" + i, i == 0 ? "Timed" : "Manual");
                // The start time is written in invariant "G" form so the programme parses the same
                // under any culture.
                m_config.setValueLongMachine("UserMeasPgm.350.1000" + i, "<LoggerProgramme><StartCondition>" + i + "</StartCondition><StopCondition>1</StopCondition><StartTime>"
                    + start.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "</StartTime></LoggerProgramme>");
            }
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.PROGRAM_SIMPLE_MEASUREMENT))
            {
                Interface modul = Activate(form, 3520);
                ListView device = (ListView)Field(modul, "m_dataListDevice"), pc = (ListView)Field(modul, "m_dataListPC");
                Assert.That(Wait(() => device.Items.Count > 0), Is.True);
                System.Data.DataTable boxes = ((System.Data.DataSet)Field(modul, "m_dataDevice")).Tables["Read"];
                // The box's programmes as read into the "Read" table: numbers 3 to 6 with their
                // names.
                Assert.That(boxes.Rows.Cast<System.Data.DataRow>().Select(r => r["ProgNumber"] + " " + r["ProgName"]), Is.EqualTo(new[] {
                    "3 Measuring programme 1", "4 Measuring programme 2", "5 Measuring programme 3", "6 Measuring programme 4" }), "no solid-fuel programme without the wood gas option");
                foreach (ListViewItem item in device.Items)
                    item.Checked = item.Index == 0;
                object driver = Field(modul, "m_device");
                // The private two-parameter SimpleCANGet of the driver; its first parameter is an
                // enum, so the register number is converted to it below.
                MethodInfo get = driver.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Single(m => m.Name == "SimpleCANGet" && m.GetParameters().Length == 2);
                // Packs the start as the box stores it: years since 1990 from bit 26, the
                // zero-based day of the year from bit 17, and the hour from bit 12. An hour of 8
                // adds 8 << 12 = 32768, and day 32 of the year adds 31 << 17 = 4063232.
                uint time = (uint)((start.Year - 1990) << 26 | (start.DayOfYear - 1) << 17 | start.Hour << 12);
                // Timed must reach the box as start 3 with the packed time, and Manual as start 2
                // with time 0.
                foreach (object[] expected in new[] { new object[] { "Timed", (byte)3, time }, new object[] { "Manual", (byte)2, 0u } })
                {
                    foreach (ListViewItem item in pc.Items)
                        item.Selected = item.Text == (string)expected[0];
                    Call(modul, "OnTransmit", modul, EventArgs.Empty);
                    byte[] config = (byte[])get.Invoke(driver, new[] { Enum.ToObject(get.GetParameters()[0].ParameterType, 0x2801), 49 });   // the box's programme configuration
                    // Byte 1 holds the start condition, and bytes 2 to 5 are read by BitConverter
                    // in the machine's byte order.
                    Assert.That(new object[] { expected[0], config[1], BitConverter.ToUInt32(config, 2) }, Is.EqualTo(expected));
                }
            }
        }

        // leaving a module for the start page and choosing it again, as the user does in the tree
        private Interface ReEnter(MainForm form, int index)
        {
            // Index 1 is the start page.
            Activate(form, 1);
            return Activate(form, index);
        }

        [Test]
        public void LoadDevice2010LoadsTheTickedSystemsAsLocationsThatStayOnTheInstrumentAfterReEntering()
        {
            FieldList fields = new FieldList();
            fields.AddField("CustomerIDShown", "K-2");
            fields.AddField("LastName", "Brandt");
            // The customer the two systems below are filed under.
            new Customer(m_database).Insert(ProgramType.ObberaComSoft, fields);
            foreach (string system in new[] { "KESSEL-1", "KESSEL-2" })
            {
                fields = new FieldList();
                // Both systems point to customer ID 1, which the test takes to be the customer
                // just inserted into the empty database.
                fields.AddField("CustomerID", "1");
                fields.AddField("SystemIDShown", system);
                new HeatingSystem(m_database).Insert(fields);
            }
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Expert))
            {
                Interface modul = Activate(form, (int)ModulIndex.LoadDevice350_2010);
                ListView pc = (ListView)Field(modul, "m_dataListPC"), device = (ListView)Field(modul, "m_dataListDevice");
                Assert.That(Wait(() => device.Items.Count > 0), Is.True);
                // Every PC system is ticked, so both become locations on the instrument.
                foreach (ListViewItem item in pc.Items)
                    item.Checked = true;
                Call(modul, "OnAddLocationClick", modul, EventArgs.Empty);
                // Columns 1 and 4 of each instrument row must read "2" and the system name for
                // both systems.
                Assert.That(device.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + " " + i.SubItems[4].Text), Is.SupersetOf(new[] { "2 KESSEL-1", "2 KESSEL-2" }));

                modul = ReEnter(form, (int)ModulIndex.LoadDevice350_2010);
                device = (ListView)Field(modul, "m_dataListDevice");
                // More than two rows: the list is read back from the instrument with both new
                // locations.
                Assert.That(Wait(() => device.Items.Count > 2), Is.True);
                Assert.That(device.Items.Cast<ListViewItem>().Select(i => i.SubItems[4].Text), Is.SupersetOf(new[] { "KESSEL-1", "KESSEL-2" }));
            }
        }

        // a page of Configure 350-2010 (3780), chosen once the module is connected (the page fills itself for the box the bus page chose)
        private object ConfigurePage2010(MainForm form, string page)
        {
            Interface modul = form.ActiveModul;
            // Pages fill for the box the bus page chose, which only works once the module is
            // connected.
            Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
            var tab = ((IEnumerable)Field(modul, "m_tabPages")).Cast<Infragistics.Win.UltraWinTabControl.UltraTab>().Single(p => p.GetType().Name == page);
            // Selecting the tab is what makes the page fill itself.
            tab.Selected = true;
            return tab;
        }

        [Test]
        public void Configure2010FastBusAndBluetoothAreReadBackAfterReEntering()
        {
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.CONFIGURE))
            {
                Activate(form, 3780);
                object page = ConfigurePage2010(form, "TabPageDevice2010");
                Assert.That(Wait(() => ((RadioButton)Field(page, "m_radioSlow")).Checked), Is.True);
                Assert.That(Wait(() => ((Obbera.UI.Controls.TDisplayList)Field(page, "m_listDevice")).GetLines().Contains("Measuring state: Ready to measure")), Is.True);
                ((RadioButton)Field(page, "m_radioFast")).Checked = true;
                ((RadioButton)Field(page, "m_radioBluetoothEnabled")).Checked = true;
                // DoApply reports success as true; this writes fast bus and Bluetooth to the
                // instrument.
                Assert.That(Call(page, "DoApply"), Is.True);

                ReEnter(form, 3780);
                page = ConfigurePage2010(form, "TabPageDevice2010");
                // After re-entry both settings must come back as read from the instrument.
                Assert.That(Wait(() => ((RadioButton)Field(page, "m_radioFast")).Checked && ((RadioButton)Field(page, "m_radioBluetoothEnabled")).Checked), Is.True);
            }
        }

        [Test]
        public void Configure2010DeletedDisplayLineIsGoneAfterReEnteringAndIsChosenAgain()
        {
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.CONFIGURE))
            {
                Activate(form, 3780);
                object page = ConfigurePage2010(form, "TabPageDisplay2010");
                ListView list = (ListView)Field(page, "m_listDisplay");
                Assert.That(Wait(() => list.Items.Count > 0), Is.True);
                // The channel names of the display lines before the delete.
                string[] before = list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                list.Items[0].Selected = true;
                // Deletes the first line.
                Call(page, "OnDeleteLineClicked", page, EventArgs.Empty);
                Assert.That(Call(page, "DoApply"), Is.True);

                ReEnter(form, 3780);
                page = ConfigurePage2010(form, "TabPageDisplay2010");
                list = (ListView)Field(page, "m_listDisplay");
                Assert.That(Wait(() => list.Items.Count > 0), Is.True);
                // After re-entry the lines have moved up one place and a blank line closes the
                // list.
                Assert.That(list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text), Is.EqualTo(before.Skip(1).Concat(new[] { "" })));

                // the deleted channel is the box's still: chosen again on the blank line and written
                ComboBox channels = (ComboBox)Field(page, "m_comboChannel");
                Assert.That(channels.Items.Cast<string>(), Is.EqualTo(new[] { "" }.Concat(before)), "the box's channels, the blank line none");
                // The last line is the blank one left by the delete.
                list.Items[before.Length - 1].Selected = true;
                channels.SelectedItem = before[0];
                // Called directly, as a user's choice in the combo box would be committed.
                Call(page, "OnSelectionChangeCommitted", page, EventArgs.Empty);
                Assert.That(Call(page, "DoApply"), Is.True);
                ReEnter(form, 3780);
                list = (ListView)Field(ConfigurePage2010(form, "TabPageDisplay2010"), "m_listDisplay");
                Assert.That(Wait(() => list.Items.Count > 0), Is.True);
                // The deleted channel is now written on the last line.
                Assert.That(list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text), Is.EqualTo(before.Skip(1).Concat(before.Take(1))));
            }
        }

        // the VN1640 (500000 baud), shown under the VN1610 radio: the connection cancelled and applied again stays the VN1640
        [Test]
        public void Configure2010ConnectionAppliedAgainKeepsTheVN1640()
        {
            // Read, changed and written back, so the stored connection says VN1640 before the form
            // opens.
            Obbera350Connection connection = m_config.Connection350_2010;
            connection.Type = Obbera350ConnectionType.CAN2GVN1640;
            m_config.Connection350_2010 = connection;
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.CONFIGURE))
            {
                Activate(form, 3780);
                object page = ConfigurePage2010(form, "TabPageConnection2010");
                // Cancelling the connection first, then applying, must not fall back to the VN1610
                // whose radio shows the VN1640.
                Call(page, "OnCancelConnectionClicked", page, EventArgs.Empty);
                Assert.That(Call(page, "DoApply"), Is.True);
                Assert.That(m_config.Connection350_2010.Type, Is.EqualTo(Obbera350ConnectionType.CAN2GVN1640));
            }
        }

        [Test]
        public void OnlineMeasurement2010TablesTheInstrumentValuesFromStartToStop()
        {
            // a new data folder: its one measure type is the online template the schema brings
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Professional))
            {
                Interface modul = Activate(form, (int)ModulIndex.ModulOnlineMeasurement350_2010);
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                ((CheckBox)Field(modul, "m_checkManual")).Checked = true;
                Call(modul, "OnStartClick", modul, EventArgs.Empty);
                ListView table = (ListView)Field(((Array)Field(modul, "m_sessions")).GetValue(0), "ListTable");
                // At least two rows, so the first one is complete.
                Assert.That(Wait(() => table.Items.Count > 1), Is.True);
                Call(modul, "OnStopClick", modul, EventArgs.Empty);
                // Commas are turned into points so the values compare the same under any culture's
                // decimal separator.
                Assert.That(table.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(v => v.Text.Replace(',', '.')), Is.EqualTo(new[] { "3.2", "12.0", "180.5", "Natural gas" }));
            }
        }

        // the save dialog: the one location the list offers (a new data folder: the noname one), then OK
        static void SaveToFirstLocation(object sender, EventArgs e)
        {
            // In the location dialog the first entry is chosen and OK pressed; any other modal
            // form is closed.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                if (form is ElnoRex.SearchLocationDialog)
                {
                    ((ListView)Field(form, "m_dataListPC")).Items[0].Selected = true;
                    ((Button)Field(form, "m_buttonOK")).PerformClick();
                }
                else
                    form.Close();
            }
        }

        [Test]
        public void OnlineMeasurementTablesTheBoxValuesAndSavesThemAsMeasurement()
        {
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Emission))
            {
                Interface modul = Activate(form, (int)ModulIndex.OnlineMeasurementObbera350);
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                ((CheckBox)Field(modul, "m_checkManual")).Checked = true;
                Call(modul, "OnStartClick", modul, EventArgs.Empty);
                ListView table = (ListView)Field(((Array)Field(modul, "m_sessions")).GetValue(0), "ListTable");
                Assert.That(Wait(() => table.Items.Count > 1), Is.True);
                Call(modul, "OnStopClick", modul, EventArgs.Empty);
                // The first column is skipped; the rest are the box's channels and the fuel.
                Assert.That(table.Columns.Cast<ColumnHeader>().Skip(1).Select(c => c.Text), Is.EqualTo(new[] { "°C TGas", "ppm CO", "Fuel" }));
                Assert.That(table.Items[0].SubItems[3].Text, Is.EqualTo("Natural gas"));

                // The save dialog must be answered, not closed, so the Idle handlers are swapped
                // around the modal save and restored afterwards.
                Application.Idle -= CloseMessageBoxes;
                Application.Idle += SaveToFirstLocation;
                Call(modul, "OnSaveClick", modul, EventArgs.Empty);
                Application.Idle -= SaveToFirstLocation;
                Application.Idle += CloseMessageBoxes;
                // Exactly one measurement row after the save.
                Assert.That(m_database.FillDataSet("SELECT Type FROM Measurement").Tables[0].Rows.Count, Is.EqualTo(1));
            }
        }

        [Test]
        public void OnlineMeasurementOnAFullBusTablesTheFlueGasBoxesValues()
        {
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350,configure");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Emission))
            {
                Interface modul = Activate(form, (int)ModulIndex.OnlineMeasurementObbera350);
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                ((CheckBox)Field(modul, "m_checkManual")).Checked = true;
                Call(modul, "OnStartClick", modul, EventArgs.Empty);
                ListView table = (ListView)Field(((Array)Field(modul, "m_sessions")).GetValue(0), "ListTable");
                // One row is enough, since only column headers and the fuel are checked.
                Assert.That(Wait(() => table.Items.Count > 0), Is.True);
                Call(modul, "OnStopClick", modul, EventArgs.Empty);
                Assert.That(table.Columns.Cast<ColumnHeader>().Select(c => c.Text), Has.Member("°C TGas (5)").And.Member("ppm CO (14)"));
                Assert.That(table.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text), Has.Member("Natural gas"));
            }
        }

        [Test]
        public void LoadLoggerProgramme2010TransmitsThePCProgrammeToTheInstrument()
        {
            m_config.setValueMachine("UserMeasType.NextNumber", "10001");
            m_config.setValueMachine("UserMeasType.10000", "Burner test");
            // start "Rising edge" and stop "Number of cycles" (3) as DefinePgm's 2010 tab sets them
            var programme = new ElnoRex.Obbera350_2010.LoggerProgramme2010 { strName = "Burner test", iGastime = 120, iCycle = 6,
                startCondition = ElnoRex.StartCondition.TriggerFlank, byTriggerStartMode = 2, stopCondition = ElnoRex.StopCondition.FullDecision, byCycles = 3 };
            // The programme is stored under the 350_2010 key with the number of its measure type,
            // 10000.
            m_config.setValueLongMachine("UserMeasPgm.350_2010.10000", programme.ToXMLString());
            Application.Idle -= CloseMessageBoxes;
            // Transmitting asks questions that must be answered Yes for the programme to be
            // written, so AnswerYes replaces the closing handler.
            Application.Idle += AnswerYes;
            try
            {
                using (MainForm form = Quiet.MainForm(m_database, ProgramType.Logger))
                {
                    Interface modul = Activate(form, 3710);
                    ListView pc = (ListView)Field(modul, "m_dataListPC"), device = (ListView)Field(modul, "m_dataListDevice");
                    Assert.That(Wait(() => device.Items.Count > 0), Is.True);
                    // The PC list shows the programme's start and stop conditions by name.
                    Assert.That(pc.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text), Has.Member("Trigger rising").And.Member("Number of cycles"));
                    pc.Items[0].Selected = true;
                    device.Items[0].Selected = true;
                    Call(modul, "OnTransmit", modul, EventArgs.Empty);
                    var instrument = (ElnoRex.Obbera350_2010.Obbera350_2010)Field(modul, "m_device");
                    // Read back from the instrument's first programme slot.
                    var read = (ElnoRex.Obbera350_2010.LoggerProgramme2010)instrument.GetLoggerPgm(0);
                    Assert.That(new object[] { read.strName, read.startCondition, read.byTriggerStartMode, read.stopCondition, read.byCycles },
                        Is.EqualTo(new object[] { "Burner test", programme.startCondition, (byte)2, programme.stopCondition, (byte)3 }));
                    device.Items[0].Selected = true;
                    // Activates the programme on the selected instrument row.
                    Call(modul, "OnActivate", modul, EventArgs.Empty);
                    // the reload after activating comes back to the list (its worker invokes the list made hidden, without a handle)
                    Assert.That(Wait(() => device.Items.Count > 0 && device.Items[0].SubItems[2].Text == "*"), Is.True);
                }
            }
            finally
            {
                // Always removed, even when an assert fails, so the handler does not outlive the
                // test.
                Application.Idle -= AnswerYes;
            }
        }

        [Test]
        public void CO2IRTestGasMustLieBetween1And50PercentWithTwoDecimals()
        {
            // The page is built on its own, without a form, from the module's resources and the
            // test database.
            var page = new Obbera.Modul.Obbera350.TabPages.TabPageCalibrationCO2IR(new System.Resources.ResourceManager("Obbera.Modul.Obbera350.ModulObbera350", typeof(Interface).Assembly), m_database);
            page.Init();
            var device = new ElnoRex.Obbera350.TestFakeObbera350();
            page.Device = device;
            // Connects the fake box, then the page is marked connected before its input boxes are
            // added.
            device.Connect();
            page.Connected = true;
            page.AddIstSollBoxes();
            TTextBox soll = (TTextBox)Field(page, "m_textSoll");
            // Inputs are built with the current culture's decimal separator, so the test holds
            // under any culture.
            string sep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // 0.5 and 50.5 lie outside 1 to 50, and "x" is not a number; all must be refused.
            foreach (string text in new[] { "0" + sep + "5", "50" + sep + "5", "x" })
            {
                soll.Text = text;
                Assert.That(page.CorrectExpectedValueEntered(), Is.False, text);
            }
            soll.Text = "12" + sep + "345";
            // 12.345 lies in the range and is accepted, and the box then shows two decimals,
            // 12.34.
            Assert.That(page.CorrectExpectedValueEntered(), Is.True);
            Assert.That(soll.Text, Is.EqualTo("12" + sep + "34"));
        }

        [Test]
        public void MaritimeStartsAndStopsByTheFilesOfItsFolderAndSavesExcelAndZip()
        {
            string folder = Path.Combine(Path.GetTempPath(), "Maritime-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // One Modbus channel with the value 1.5 and the unit bar, '$'-separated.
            File.WriteAllText(Path.Combine(folder, "modbus.xml"), "<Modbus><Channels>1</Channels><Channel0>1.5$bar</Channel0></Modbus>");
            m_config.IsObbera350Maritime = true;
            // Remote commands, Modbus files and Excel output all share one folder here.
            foreach (string key in new[] { "Maritime.RemotePath", "Maritime.ModbusPath", "Maritime.XLSPath" })
                m_config.setValue(key, folder);
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350,parallel");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.ObberaComSoft))
            {
                Interface modul = Activate(form, 3565);
                object device = Field(modul, "m_obbera350"), table = ((IList)Field(modul, "m_tabPages"))[2];
                Assert.That(Wait(() => (bool)device.GetType().GetProperty("Connected").GetValue(device)), Is.True);
                // A start.txt in the remote folder is what the next remote tick reacts to.
                File.WriteAllText(Path.Combine(folder, "start.txt"), string.Empty);
                Call(modul, "OnTimerRemote", modul, EventArgs.Empty);
                // One table tick writes the current values to ActualValues.txt.
                Call(table, "OnTimer", table, EventArgs.Empty);
                // The second line is the Modbus channel from modbus.xml.
                Assert.That(File.ReadAllLines(Path.Combine(folder, "ActualValues.txt")).Take(2), Is.EqualTo(new[] { "18.0,%vol O2,0", "1.5,bar,1001" }));   // box CAN 3

                File.WriteAllText(Path.Combine(folder, "stop.txt"), string.Empty);
                Call(modul, "OnTimerRemote", modul, EventArgs.Empty);
                // After stop the start and stop files are gone; only ActualValues.txt remains.
                Assert.That(Directory.GetFiles(folder, "*.txt").Select(Path.GetFileName), Is.EqualTo(new[] { "ActualValues.txt" }));
                string xls = Directory.GetFiles(folder, "Obbera_*.xls").Single();
                // The Excel file is also zipped into the compressed subfolder, under its
                // lower-case name.
                Assert.That(File.Exists(Path.Combine(folder, "compressed", Path.GetFileNameWithoutExtension(xls).ToLowerInvariant() + ".zip")), Is.True);
                Assert.That(modul.Deactivate(), Is.True);
            }
        }

        // Maritime without the outside Modbus logger's files: each tick still passes the box's values on (ActualValues.txt)
        [Test]
        public void MaritimeWithoutModbusFilesWritesTheBoxValues()
        {
            string folder = Path.Combine(Path.GetTempPath(), "Maritime-" + Guid.NewGuid().ToString("N"));
            // An empty Modbus folder: the outside logger has written nothing.
            Directory.CreateDirectory(Path.Combine(folder, "modbus"));
            m_config.IsObbera350Maritime = true;
            foreach (string key in new[] { "Maritime.RemotePath", "Maritime.XLSPath" })
                m_config.setValue(key, folder);
            m_config.setValue("Maritime.ModbusPath", Path.Combine(folder, "modbus"));
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350,parallel");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.ObberaComSoft))
            {
                Interface modul = Activate(form, 3565);
                object device = Field(modul, "m_obbera350"), table = ((IList)Field(modul, "m_tabPages"))[2];
                Assert.That(Wait(() => (bool)device.GetType().GetProperty("Connected").GetValue(device)), Is.True);
                File.WriteAllText(Path.Combine(folder, "start.txt"), string.Empty);
                Call(modul, "OnTimerRemote", modul, EventArgs.Empty);
                Call(table, "OnTimer", table, EventArgs.Empty);
                // Yields null when the file is missing, so the assert reports that instead of
                // throwing.
                Assert.That(File.Exists(Path.Combine(folder, "ActualValues.txt")) ? File.ReadAllLines(Path.Combine(folder, "ActualValues.txt")).First() : null, Is.EqualTo("18.0,%vol O2,0"));   // box CAN 3
                File.WriteAllText(Path.Combine(folder, "stop.txt"), string.Empty);
                Call(modul, "OnTimerRemote", modul, EventArgs.Empty);
                Assert.That(modul.Deactivate(), Is.True);
            }
        }

        // the fuel page's user fuel: methane in two rows (50 % + 50 %) is methane alone
        [Test]
        public void UserFuelAddsTheSharesOfOneFuelInTwoRows()
        {
            // Builds a user fuel dialog, sets one row per share to fuel index 8 with that
            // percentage, and returns its VLmin.
            Func<string[], float> vlmin = shares =>
            {
                using (ElnoRex.UserFuelDialog dialog = new ElnoRex.UserFuelDialog(350, ElnoRex.TLossCoeffType.ABH2OVLmin))
                {
                    for (int i = 0; i < shares.Length; i++)
                    {
                        ((ComboBox[])Field(dialog, "m_comboFuels"))[i].SelectedIndex = 8; // Methan
                        ((TTextBox[])Field(dialog, "m_textPercents"))[i].Text = shares[i];
                    }
                    return dialog.VLmin;
                }
            };
            // A single 100 % row gives a positive value, so the comparison below means something.
            Assert.That(vlmin(new[] { "100" }), Is.GreaterThan(0));
            // Two rows of 50 % of the same fuel must give the same VLmin as one row of 100 %,
            // within 0.001.
            Assert.That(vlmin(new[] { "50", "50" }), Is.EqualTo(vlmin(new[] { "100" })).Within(0.001));
        }
    }
}
