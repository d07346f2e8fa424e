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
        private Database m_database;
        private Config m_config;

        [SetUp]
        public void SetUp()
        {
            m_database = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "Obbera350Tests-" + Guid.NewGuid().ToString("N")));
            m_config = new Config(m_database);
            m_config.IsObbera350 = true;
            m_config.IsObbera350_2010 = true;
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "350");
            Application.Idle += CloseMessageBoxes;
        }

        [TearDown]
        public void TearDown()
        {
            Application.Idle -= CloseMessageBoxes;
        }

        static void CloseMessageBoxes(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                form.Close();
        }

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        private Interface Activate(MainForm form, int index)
        {
            form.Show();
            Assert.That(form.ActivateModul(index), Is.True);
            return form.ActiveModul;
        }

        [TestCase(ProgramType.CONFIGURE, 3780)]
        [TestCase(ProgramType.Common, 3580)]
        public void ConfigureModuleConnectsToTheStandIn(ProgramType programType, int index)
        {
            using (MainForm form = Quiet.MainForm(m_database, programType))
            {
                Interface modul = Activate(form, index);
                Assert.That(Wait(() => (bool)Field(modul, "m_bConnected")), Is.True);
                Assert.That(form.ModulPanel.Controls.Cast<Control>().OfType<Infragistics.Win.UltraWinTabControl.UltraTabControl>().Any(t => t.Visible), Is.True);
                Assert.That(modul.Deactivate(), Is.True);
            }
        }

        [Test]
        public void InstrumentGroup2010SavesTickedChannelsAndReadsThemBack()
        {
            m_config.setValue("InstrumentGroup.1", "Boiler");
            m_config.setValue("InstrumentGroup.NextNumber", "2");
            using (MainForm form = Quiet.MainForm(m_database, ProgramType.Basis))
            {
                Interface modul = Activate(form, 3790);
                ArrayList boxes = (ArrayList)Field(modul, "m_channelBoxes");
                Assert.That(Wait(() => boxes.Count > 1), Is.True);
                foreach (object box in boxes)
                    ((TCheckBox)Field(box, "checkBox")).Checked = false;
                object channel = boxes.Cast<object>().First(b => !(bool)Field(b, "bAll"));
                ((TCheckBox)Field(channel, "checkBox")).Checked = true;
                Call(modul, "OnSaveClicked", modul, EventArgs.Empty);

                string xml = m_config.getValueLong((string)Field(modul, "m_strConfigKey"), string.Empty);
                StringAssert.Contains("<ID>" + Field(channel, "ID") + "</ID>", xml);
                ((TCheckBox)Field(channel, "checkBox")).Checked = false;
                Call(modul, "ReadConfig");
                Assert.That(((TCheckBox)Field(channel, "checkBox")).Checked, Is.True);
                // one box: its channels carry no CAN suffix, so the "all" box of the channel comes back ticked with it
                Assert.That(boxes.Cast<object>().Where(b => ((TCheckBox)Field(b, "checkBox")).Checked).Select(b => Field(b, "ID")).Distinct(), Is.EqualTo(new[] { Field(channel, "ID") }));
            }
        }

        [TestCase(ProgramType.Logger, 3710)]
        [TestCase(ProgramType.PROGRAM_SIMPLE_MEASUREMENT, 3520)]
        [TestCase(ProgramType.Device, 3590)]
        public void ModuleActivatesOnTheStandIn(ProgramType programType, int index)
        {
            using (MainForm form = Quiet.MainForm(m_database, programType))
            {
                Interface modul = Activate(form, index);
                Assert.That(modul.Deactivate(), Is.True);
            }
        }

        [Test]
        public void CO2IRTestGasMustLieBetween1And50PercentWithTwoDecimals()
        {
            var page = new Obbera.Modul.Obbera350.TabPages.TabPageCalibrationCO2IR(new System.Resources.ResourceManager("Obbera.Modul.Obbera350.ModulObbera350", typeof(Interface).Assembly), m_database);
            page.Init();
            var device = new ElnoRex.Obbera350.TestFakeObbera350();
            page.Device = device;
            device.Connect();
            page.Connected = true;
            page.AddIstSollBoxes();
            TTextBox soll = (TTextBox)Field(page, "m_textSoll");
            string sep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            foreach (string text in new[] { "0" + sep + "5", "50" + sep + "5", "x" })
            {
                soll.Text = text;
                Assert.That(page.CorrectExpectedValueEntered(), Is.False, text);
            }
            soll.Text = "12" + sep + "345";
            Assert.That(page.CorrectExpectedValueEntered(), Is.True);
            Assert.That(soll.Text, Is.EqualTo("12" + sep + "34"));
        }
    }
}
