/*
 * Tests the Pocket PC sync and install modules of the main form against a temporary folder that
 * plays the device, found through the RAPI_DEVICE environment variable. SetUp writes registry
 * values and program files into that folder as plain files. Each test opens the form on a fresh
 * database while a UI timer answers every modal dialog, recording its text and whether its OK
 * button is clipped or covered. Pump keeps the message loop running so the module's timers and the
 * dialog timer can fire. The fixture runs in STA and never in parallel because the environment
 * variable, the current directory and the open forms are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ComSoft;
using DalmeRex;
using NUnit.Framework;
using SydaTia;

namespace Tests
{
    /// <summary>Pocket PC modules on a data folder, the Pocket PC being a folder (RAPI stand-in).</summary>
    [TestFixture, Apartment(System.Threading.ApartmentState.STA), NonParallelizable]
    public class PocketPCTests
    {
        /// <summary>
        /// Root of the device folder, which is new for each test so no test sees another's files.
        /// </summary>
        private string m_device;
        /// <summary>
        /// Texts of the answered dialogs in the order seen. The timer adds to it on the UI thread
        /// and the tests read it.
        /// </summary>
        private readonly List<string> m_dialogs = new List<string>();
        /// <summary>
        /// Holds one form type name per answered dialog, so a dialog shown twice is listed twice.
        /// </summary>
        private readonly List<string> m_buttonsHidden = new List<string>(); // dialogs whose OK button is cut off or covered

        [SetUp]
        public void SetUp()
        {
            // The GUID in "N" form is 32 hex digits without dashes, giving each test an empty
            // device folder.
            m_device = Path.Combine(Path.GetTempPath(), "PocketPC-" + Guid.NewGuid().ToString("N"));
            // The value is process-wide, so parallel tests would overwrite each other's device
            // path.
            Environment.SetEnvironmentVariable("RAPI_DEVICE", m_device);
            Environment.CurrentDirectory = TestContext.CurrentContext.TestDirectory; // ActiveSync's rapi.dll
            // A registry key becomes folders, the value name a file and the data its text. For
            // example, the Program Files shell folder is the file "...\Shell Folders\Program
            // Files" containing "\Program Files".
            DeviceValue(@"Registry\HKLM\System\Explorer\Shell Folders\Program Files", @"\Program Files");
            DeviceValue(@"Registry\HKLM\SOFTWARE\Apps\Obbera easyheat.mobile\InstallDir", @"\Program Files\easyheat.mobile");
            DeviceValue(@"Registry\HKLM\Ident\Name", "PPC-1");
            DeviceValue(@"Registry\HKLM\Drivers\BuiltIn\SIP\Dll", "msim.dll");
            // Empty files are written so that these executables exist on the device.
            DeviceValue(@"Program Files\easyheat.mobile\SyncMobile.exe", "");
            DeviceValue(@"Windows\TProcessMobile.exe", "");
            // NUnit reuses one fixture instance across tests, so the instance lists must be
            // emptied for each test.
            m_dialogs.Clear();
            m_buttonsHidden.Clear();
        }

        private void DeviceValue(string path, string text)
        {
            // Device paths use backslashes and carry no leading one, so after the separator is
            // swapped, Combine keeps them under the device root.
            string file = Path.Combine(m_device, path.Replace('\\', Path.DirectorySeparatorChar));
            // Creates any missing parent folders. WriteAllText then overwrites an existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        /// <summary>Answers the modal dialogs (OK / Yes) while the module works, keeping their texts.</summary>
        private Timer AnswerDialogs()
        {
            // A WinForms timer ticks on the UI thread only while messages are pumped, whether
            // inside a dialog's own modal loop, Pump or DoEvents.
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // The list is snapshotted because clicking a button closes the form and changes
                // OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // The dialog text comes from a private field when the form type has one.
                    // Otherwise it is the joined text of all nested controls.
                    var message = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    m_dialogs.Add(form.GetType().Name + ": " + (message != null ? message.GetValue(form) : string.Join(" ", Controls(form).Select(c => c.Text))));
                    // The form's AcceptButton is used first, then the first OK or Yes button found
                    // depth-first.
                    var button = form.AcceptButton as Button ?? Controls(form).OfType<Button>()
                        .FirstOrDefault(b => b.DialogResult == DialogResult.OK || b.DialogResult == DialogResult.Yes);
                    // The button counts as hidden when it lies outside its parent's client area or
                    // overlaps another visible sibling. For example, a 75×23 button at (300,200)
                    // in a 320×210 client area is not contained, so it is recorded.
                    if (button != null && (!button.Parent.ClientRectangle.Contains(button.Bounds) || button.Parent.Controls.Cast<Control>()
                        .Any(c => c != button && c.Visible && c.Bounds.IntersectsWith(button.Bounds))))
                        m_buttonsHidden.Add(form.GetType().Name);
                    // A modal form with no such button closes once its DialogResult is set.
                    if (button != null) button.PerformClick(); else form.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            // The caller's using block disposes the timer, which stops the ticks.
            return timer;
        }

        /// <summary>
        /// Walks depth-first, yielding each control before its children.
        /// </summary>
        private static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in Controls(c)) yield return child;
            }
        }

        /// <summary>
        /// Pumps messages every 20 ms until the deadline passes, so the timers run on this STA
        /// thread. The last check may overshoot by up to one sleep.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end; System.Threading.Thread.Sleep(20))
                Application.DoEvents();
        }

        private static Database NewDatabase(bool employee)
        {
            // A separate database file is created under the temp folder for each test.
            Database db = Program.OpenDatabase(Path.Combine(Path.GetTempPath(), "PocketPCTests-" + Guid.NewGuid().ToString("N")));
            new Config(db).IsPDA = true;
            if (employee)
                db.CreateDbCommand("INSERT INTO Employee (EmployeeID, FirstName, LastName, LastChange) VALUES ('E1', 'Eva', 'Miller', '" + db.CurrentTimestamp + "')").ExecuteNonQuery();
            return db;
        }

        [Test]
        public void WithoutEmployeeTheSyncModuleRefusesToStart()
        {
            using (MainForm form = Quiet.MainForm(NewDatabase(false), ProgramType.ObberaComSoft))
            using (AnswerDialogs())
            {
                // Both module indexes must be present. Other modules are allowed.
                Assert.That(form.Moduls.Select(m => m.GetIndex()), Is.SupersetOf(new[] { 11000, 11010 }));
                Assert.That(form.ActivateModul(11000), Is.False);
                Assert.That(m_dialogs, Has.Some.Contains("no employee"));
            }
        }

        [Test]
        public void SyncMergesByConflictRuleAndSendsTheDataBack()
        {
            Database db = NewDatabase(true);
            // Local rows carry formatted times, while device rows carry ticks. With HigherTime,
            // device K1 at now+1 h beats local K1, and device S1 at now−1 h loses to local S1.
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            foreach (string sql in new[] {
                "INSERT INTO Customer (CustomerID, LastName, City, LastChange) VALUES ('K1', 'Local One', 'Bonn', '" + now + "')",
                "INSERT INTO Customer (CustomerID, LastName, City, LastChange) VALUES ('K2', 'Local Two', 'Köln', '" + now + "')",
                "INSERT INTO System (SystemID, CustomerID, Street, LastChange) VALUES ('S1', 'K1', 'Local Street 1', '" + now + "')",
                "INSERT INTO System (SystemID, CustomerID, Street, LastChange) VALUES ('S2', 'K2', 'Local Street 2', '" + now + "')" })
                db.CreateDbCommand(sql).ExecuteNonQuery();
            // The conflict rule is stored in the database's Config before the form opens.
            new Config(db).SyncStrategie = SyncConflict.HigherTime;
            long later = DateTime.Now.AddHours(1).Ticks, earlier = DateTime.Now.AddHours(-1).Ticks;
            DeviceValue(@"Program Files\easyheat.mobile\get.xml", "<ObberaSynchMobile><options><lastsync>0</lastsync><employeeid>E1</employeeid></options>" +
                "<customer><CustomerID>K1</CustomerID><LastName>Device One</LastName><City>Bonn</City><LastChange>" + later + "</LastChange></customer>" +
                "<customer><CustomerID>K3</CustomerID><LastName>Device Three</LastName><City>Essen</City><LastChange>" + later + "</LastChange></customer>" +
                "<system><SystemID>S1</SystemID><CustomerID>K1</CustomerID><Street>Device Street 1</Street><OwnerAddress>false</OwnerAddress><LastChange>" + earlier + "</LastChange></system>" +
                "<system><SystemID>S3</SystemID><CustomerID>K3</CustomerID><Street>Device Street 3</Street><OwnerAddress>true</OwnerAddress><LastChange>" + later + "</LastChange></system>" +
                "<measurement><ReplikID>M1</ReplikID><SystemID>S2</SystemID><MeasureDateTime>no date</MeasureDateTime><LastChange>" + later + "</LastChange></measurement>" +
                "<measurement><ReplikID>M2</ReplikID><SystemID>S2</SystemID><MeasureDateTime>" + DateTime.Now.ToString() + "</MeasureDateTime><LastChange>" + later + "</LastChange></measurement>" +
                "<measurementdata><MeasurementID>M2</MeasurementID><Name>O2</Name><unit>%</unit><Value>3.1</Value><LastChange>" + later + "</LastChange></measurementdata>" +
                "</ObberaSynchMobile>");

            // This file's appearance on the device marks the end of the first sync.
            string sdf = Path.Combine(m_device, "Program Files", "easyheat.mobile", "obbera.sdf");
            using (MainForm form = Quiet.MainForm(db, ProgramType.ObberaComSoft))
            using (AnswerDialogs())
            {
                // The form is shown so its controls get real bounds for the hidden-button check.
                form.Show();
                Assert.That(form.ActivateModul(11000), Is.True);
                Button sync = Controls(form.ModulPanel).OfType<Button>().First(b => b.Text == "Sync");
                Assert.That(sync.Enabled, Is.True, "device connected");
                // Waits at most 300 × 100 ms, or about 30 s.
                for (int i = 0; i < 300 && !File.Exists(sdf); i++)
                    Pump(100); // no database on the device: the first sync starts a second after the module opens and leaves one
                Assert.That(File.Exists(sdf), Is.True, "the first sync has run");
                // If the count is unchanged after the second sync, that sync raised no new dialog.
                int dialogs = m_dialogs.Count;
                // Waits up to 20 s for the button to come back on.
                for (int i = 0; i < 200 && !sync.Enabled; i++)
                    Pump(100); // a next sync 15 s after the last
                // K4 exists only locally after the first sync. It must reach the device file, as
                // checked with "Local Four".
                db.CreateDbCommand("INSERT INTO Customer (CustomerID, LastName, LastChange) VALUES ('K4', 'Local Four', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')").ExecuteNonQuery();
                // The assertion follows the click directly, so the timer must answer any dialog
                // inside the click's own modal loops.
                sync.PerformClick();
                Assert.That(m_dialogs.Count, Is.EqualTo(dialogs), "the second sync offers no record again");
            }
            // The database is queried after the form has been disposed.
            Func<string, object> value = sql => db.CreateDbCommand(sql).ExecuteScalar();
            Assert.That(value("SELECT LastName FROM Customer WHERE CustomerID = 'K1'"), Is.EqualTo("Device One"), "device newer: device wins");
            Assert.That(value("SELECT Street FROM System WHERE SystemID = 'S1'"), Is.EqualTo("Local Street 1"), "PC newer: PC wins");
            Assert.That(value("SELECT COUNT(*) FROM Customer WHERE LastName = 'Device Three'"), Is.EqualTo(1));
            Assert.That(value("SELECT COUNT(*) FROM System WHERE Street = 'Device Street 3'"), Is.EqualTo(1));
            // M1's "no date" is refused with a dialog while M2 is still imported, so S2 ends with
            // one measurement.
            Assert.That(value("SELECT COUNT(*) FROM Measurement WHERE SystemID = 'S2'"), Is.EqualTo(1), "a measurement without a valid date does not stop the next");
            Assert.That(m_dialogs, Has.Some.Contains("no valid date"));
            // The device database is read as text only to look for the names.
            string mobile = File.ReadAllText(sdf);
            Assert.That(m_buttonsHidden, Is.Empty, "the new customer's and system's dialogs show their buttons");
            Assert.That(mobile, Does.Contain("Local Two").And.Contain("Device One").And.Contain("Local Street 2").And.Contain("Miller").And.Contain("Local Four"));
        }
    
        [Test]
        public void AStaleSyncLockLeavesTheSyncButtonOn()
        {
            // A database already exists on the device, so only the lock decides the button's
            // state.
            DeviceValue(@"Program Files\easyheat.mobile\obbera.sdf", "");
            DeviceValue(@"Program Files\easyheat.mobile\syncing.lck", "");
            // The lock is dated an hour back. The button must stay enabled, so a lock that old is
            // not taken as a running sync.
            File.SetLastWriteTime(Path.Combine(m_device, "Program Files", "easyheat.mobile", "syncing.lck"), DateTime.Now.AddHours(-1));
            using (MainForm form = Quiet.MainForm(NewDatabase(true), ProgramType.ObberaComSoft))
            using (AnswerDialogs())
            {
                form.Show();
                Assert.That(form.ActivateModul(11000), Is.True);
                Assert.That(Controls(form.ModulPanel).OfType<Button>().First(b => b.Text == "Sync").Enabled, Is.True, "lock left an hour ago");
            }
        }

        [Test]
        public void InstallRunsTheInstallerForEachMissingComponent()
        {
            // the setup that ships beside the program (stand-in easyheat.mobile) and ActiveSync's application manager
            string[] components = { @"Program Files\easyheat.mobile\easyheat.exe",
                @"Windows\MSCOREE2_0.dll", @"Windows\sqlceme30.dll", @"Windows\T330Communicator.dll" };
            using (MainForm form = Quiet.MainForm(NewDatabase(true), ProgramType.ObberaComSoft))
            using (AnswerDialogs())
            {
                form.Show();
                Assert.That(form.ActivateModul(11010), Is.True);
                Button install = Controls(form.ModulPanel).OfType<Button>().First(b => b.Text == "Install");
                install.PerformClick();
                // The first click stops at the restart request, before the SQL library is
                // installed.
                Assert.That(m_dialogs, Has.Some.Contains("Restart the Pocket PC"), "after .NET CF");
                Assert.That(File.Exists(Path.Combine(m_device, "Windows", "sqlceme30.dll")), Is.False);
                // Renaming the folder makes the device disappear for 1.5 s and then return.
                Directory.Move(m_device, m_device + ".off"); // the Pocket PC restarts
                Pump(1500);
                Directory.Move(m_device + ".off", m_device);
                // Removing these files leaves the device without the helper, as the inline comment
                // describes.
                foreach (string file in new[] { "TProcessRun.txt", Path.Combine("Windows", "TProcessMobile.exe") })
                    File.Delete(Path.Combine(m_device, file)); // no wait helper on the device: the install does not wait for it
                Pump(1500);
                // The second click must install the remaining components and report that all of
                // them are present.
                install.PerformClick();
                Assert.That(Controls(form.ModulPanel).OfType<Obbera.UI.Controls.TInfoBox>().Select(i => i.Text), Has.Some.EqualTo("All components are installed."));
            }
            // Each listed component must now exist in the device folder.
            foreach (string file in components)
                Assert.That(File.Exists(Path.Combine(m_device, file.Replace('\\', Path.DirectorySeparatorChar))), Is.True, file);
        }
}
}
