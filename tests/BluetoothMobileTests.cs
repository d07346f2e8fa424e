using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElnoRex;
using NUnit.Framework;
using Obbera.Bluetooth;
using SydaTia.Communication;

namespace Tests
{
    [TestFixture, Apartment(System.Threading.ApartmentState.STA)]
    public class BluetoothMobileTests
    {
        /// <summary>
        /// The tests write the record here, and the assertions check whether it survives the
        /// manager's exit.
        /// </summary>
        private static readonly string ConnectionFile =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EasySoft2.BtManager.Connection.tmp");

        private static void SaveConnection(BluetoothInstrument instrument)
        {
            string radio = string.Empty;
            new wcl.wclBluetoothRadio().GetName(ref radio);
            new PersistentInformation<ConnectInfo>(ConnectionFile).SaveInformation(
                new ConnectInfo(wcl.StandInstrument.Address, wcl.StandInstrument.SerialPortService, instrument, radio));
        }

        private static Button FindButton(Control parent, string text)
        {
            // Only direct children are searched, and First throws InvalidOperationException when
            // no button has that caption.
            return parent.Controls.OfType<Button>().First(b => b.Text == text);
        }

        [Test]
        public void WizardFindsPairsAndConnectsTheInstrument()
        {
            var api = new wcl.wclAPI();
            api.Load();
            using (var dialog = new BluetoothWizardDialog(BluetoothInstrument.Obbera350_2010_CU, api))
            {
                dialog.Show();
                Button next = FindButton(dialog, "Next");
                // The assertion message ties an enabled Next to a radio being found; clicking it
                // moves the wizard to the device list on tab 1.
                Assert.That(next.Enabled, Is.True, "radio found");
                next.PerformClick();
                ListView list = dialog.Controls.OfType<Infragistics.Win.UltraWinTabControl.UltraTabControl>().First()
                    .Tabs[1].TabPage.Controls.OfType<ListView>().First();
                Assert.That(list.Items.Count, Is.EqualTo(1));
                list.Items[0].Selected = true;
                FindButton(dialog, "Connect").PerformClick();
                Assert.That(dialog.DialogResult, Is.EqualTo(DialogResult.OK));
                Assert.That(dialog.BluetoothClient.State, Is.EqualTo(wcl.wclClientState.wclsConnected));
                Assert.That(dialog.BluetoothClient.BluetoothParams.Address, Is.EqualTo(wcl.StandInstrument.Address));
            }
        }

        [Test]
        public void BtManagerRelaysFramesOverThePipeAndCloses()
        {
            // The record names the same instrument that Open is asked for, and Open is expected to
            // report the Obbera 350 connection.
            SaveConnection(BluetoothInstrument.Obbera350);
            Bluetooth bluetooth = Bluetooth.Instance;
            Assert.That(bluetooth.Open(BluetoothInstrument.Obbera350), Is.EqualTo(BtConnectionResult.CONNECTED_TO_OBBERA350));
            byte[] frame = new ObberaProtokoll().SendCommand(new byte[] { 0x20, 0x24, 1, 2, 3 }, 5);
            Assert.That(bluetooth.Transact(frame), Is.EqualTo(frame), "the instrument's answer, relayed once complete (byte[5] + 8 bytes)");
            Assert.That(bluetooth.Transact(new byte[2]), Is.EqualTo(new byte[3]), "CAN id request answered by BTManager");
            // The process is looked up before Close, because after Close it is expected to exit
            // within 5 s with code 0.
            var process = System.Diagnostics.Process.GetProcessById(Bluetooth.ProcessId);
            bluetooth.Close();
            Assert.That(process.WaitForExit(5000), Is.True);
            Assert.That(process.ExitCode, Is.EqualTo(0));
            Assert.That(File.Exists(ConnectionFile), Is.True, "connection kept for the next start");
        }

        [Test]
        public void IncompleteAnswerTimesOutFailsAndForgetsTheConnection()
        {
            SaveConnection(BluetoothInstrument.Obbera330);
            Bluetooth bluetooth = Bluetooth.Instance;
            Assert.That(bluetooth.Open(BluetoothInstrument.Obbera330), Is.EqualTo(BtConnectionResult.Successful));
            // By the rule quoted in the relay test, a complete answer is byte[5] + 8 = 40 + 8 = 48
            // bytes, but this frame has only 10.
            byte[] frame = new byte[] { 1, 0, 0, 0, 1, 40, 1, 2, 3, 4 }; // claims 40 data bytes: the answer never completes
            DateTime start = DateTime.Now;
            Assert.That(bluetooth.Transact(frame), Is.Null, "0xFF after the 10 s timeout");
            // Asserting more than 9 s rather than 10 s leaves room for timer slack around the 10 s
            // timeout.
            Assert.That(DateTime.Now - start, Is.GreaterThan(TimeSpan.FromSeconds(9)));
            // After(5000, 100) polls every 100 ms for up to 5 s, since the file is expected to go
            // only as the manager exits.
            Assert.That(() => File.Exists(ConnectionFile), Is.False.After(5000, 100), "BTManager forgets the connection as it exits");
        }
    }
}
