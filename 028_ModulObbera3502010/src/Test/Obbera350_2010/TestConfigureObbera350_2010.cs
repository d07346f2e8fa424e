/*
 * Tests whether activating the configuration module on a panel shows the info box or the device
 * tab control. One JET database is opened for the whole fixture, and each test gets a fresh
 * module, fake device and panel. Activate replaces the injected device with one it builds from the
 * stored config, so the return values set on the fake do not reach it.
 */
namespace Obbera.Modul.Obbera350_2010
{
#region NUnit
    using System.Resources;
    using System.Threading;
    using System.Windows.Forms;

    using NUnit.Framework;

    using SydaTia;
    using DalmeRex;
    using ElnoRex;
    using ElnoRex.Obbera350_2010;
    using Obbera.Modul.Obbera350_2010.TabPages2010;
    using Obbera.UI.Controls;

    using Infragistics.Win;
    using Infragistics.Win.FormattedLinkLabel;
    using Infragistics.Win.UltraWinTabControl;

    [TestFixture]
    [Category("device")]
    public class TestConfigureObbera350_2010
    {
        ConfigureObbera350_2010 target = null;
        private Panel targetPanel = null;
        private TestFakeObbera350_2010 targetDevice = null;
        private Database database = null;
        private int interval = 500; // milliseconds
        
        [OneTimeSetUp]
        public void InitAll()
        {
            database = new Database();
            // The GUID in "N" format (32 hex digits, no dashes) gives each run its own database
            // file in the temp folder.
            database.connectJET(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TestConfigure2010-" + System.Guid.NewGuid().ToString("N")));
        }

        [SetUp]
        public void Init()
        {
            target = new ConfigureObbera350_2010();
            targetDevice = new TestFakeObbera350_2010(default(Obbera350Connection), true);
            target.Device = targetDevice;
            // Stopping the timer keeps it from ticking before the test calls Activate, which
            // enables it again.
            target.Timer.Stop();
            // Replaces the constructor's 5000 ms interval with 500 ms for the ticks that run after
            // Activate enables the timer.
            target.Timer.Interval = interval;

            targetPanel = new Panel();
        }
 
        [Test]
        public void Activate_GoodConnection_InvisibleInfoBoxAndVisibleTabControlDevice()
        {
            targetDevice.ReturnConnect = DeviceError.NONE;
            targetDevice.ReturnIsAlive = true;

            target.Activate(targetPanel, database);

            // The panel's controls are looked up by key, which matches the Name that Activate
            // assigns ("InfoBox", "TabControlDevice"); a missing name gives null.
            Assert.That(targetPanel.Controls["InfoBox"] != null, "Infobox found");
            Assert.That(!targetPanel.Controls["InfoBox"].Visible, "Infobox invisible");

            Assert.That(targetPanel.Controls["TabControlDevice"] != null, "TabControlDevice found");
            Assert.That(targetPanel.Controls["TabControlDevice"].Visible, "Infobox invisible");
        }

        [Test, Ignore("Activate builds its own device (stand-in or IsObbera350_2010_Fake), so the injected fake cannot make the connection bad")]
        public void Activate_BadConnection_VisibleInfoBoxAndInvisibleTabControlDevice()
        {
            targetDevice.ReturnConnect = DeviceError.DEVICENUM_NOT_FOUND;
            targetDevice.ReturnIsAlive = false;

            target.Activate(targetPanel, database);

            Assert.That(targetPanel.Controls["InfoBox"] != null, "Infobox found");
            Assert.That(targetPanel.Controls["TabControlDevice"] != null, "TabControlDevice found");

            Assert.That(targetPanel.Controls["InfoBox"].Visible, "Infobox visible");
            Assert.That(!targetPanel.Controls["TabControlDevice"].Visible, "TabControlDevice invisible");
        }
    }
#endregion NUnit
}
