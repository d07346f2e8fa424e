/*
 * Drives each instrument family through its driver class: connect, read serial number, list
 * protocols, read a protocol as MeasProtocol XML, and set the clock. The environment variables
 * OBBERA_STANDIN_LOGGER and OBBERA_STANDIN_INSTRUMENTS choose the instruments the drivers connect
 * to. Further tests cover driver rules: settings that name an unknown box, illegal location names,
 * rewriting the active programme, unit-id lookup, ObberaProtokoll block framing and its check
 * value over an in-memory ITransactor, and value formatting. Every device is disposed through
 * using.
 */
using System;
using System.Xml;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using ElnoRex.Obbera175_176;
using NUnit.Framework;
using SydaTia.Communication;

namespace Tests
{
    /// <summary>Each instrument family through the program's own driver class on its stand-in, and the drivers' own rules.</summary>
    [TestFixture]
    public class DriverTests
    {
        /// <summary>
        /// Writes a fixed time and reads it back. The five-second tolerance lets the device clock
        /// tick between the write and the read.
        /// </summary>
        private static void CheckClock(Device device)
        {
            DateTime time = new DateTime(2030, 5, 6, 7, 8, 9);
            device.DateTime = time;
            Assert.That(device.DateTime, Is.EqualTo(time).Within(TimeSpan.FromSeconds(5)));
        }

        private static Device Create2010(string strFamily)
        {
            // Both 2010-era families use the same USB connection settings.
            Obbera350Connection connection = new Obbera350Connection { Type = Obbera350ConnectionType.USB };
            // "324" selects Obbera324 and any other string selects Obbera350_2010, both cast to
            // the common Device type.
            return strFamily == "324" ? (Device)new Obbera324(connection, false) : new Obbera350_2010(connection, false);
        }

        [TestCase("350_2010")]
        [TestCase("324")]
        public void Obbera350_2010_ReadsStoredProtocolAsXml(string strFamily)
        {
            using (Device device = Create2010(strFamily))
            {
                device.Connect();
                Assert.That(device.SerialNumber, Is.Not.Empty);
                Protocols protocols = device.Protocols;
                // Reading protocols[0] below needs at least one stored protocol.
                Assert.That(protocols.Count, Is.GreaterThan(0));
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(device.ReadProtocol(protocols[0]));
                // The expected names, units and values are the data the connected instrument holds
                // for its first protocol.
                Assert.That(xml.SelectSingleNode("/MeasProtocol/ChannelInfo1/Name").InnerText, Is.EqualTo("O2"));
                Assert.That(xml.SelectSingleNode("/MeasProtocol/ChannelInfo2/Unit").InnerText, Is.EqualTo("ppm"));
                Assert.That(xml.SelectSingleNode("/MeasProtocol/M2/Ch1").InnerText, Is.EqualTo("3.4"));
                CheckClock(device);
            }
        }

        [Test]
        public void Obbera350_2010_SettingsAndStorageRefuseUnknownBoxLocationAndIllegalNames()
        {
            using (Obbera350_2010 device = (Obbera350_2010)Create2010("350_2010"))
            {
                device.Connect();
                // Setting CanID to 3 talks to the device at once and is refused with
                // DEVERR_INVALIDPARAM, because no box 3 is present.
                var error = Assert.Throws<DeviceException>(() => device.CanID = 3, "Settings select only a box that is there");
                Assert.That(error.DeviceError, Is.EqualTo(DeviceError.DEVERR_INVALIDPARAM));
                Assert.That(Array.Exists(device.GetAllLocations(), l => l.strFolder == "Customer" && l.strLocation == "Boiler"), Is.True);
                error = Assert.Throws<DeviceException>(() => device.LoadLocations(new[] { new LocationDescr { CanID = 2, strFolder = "A", strLocation = "B\u00e4r" } }));
                Assert.That(error.DeviceError, Is.EqualTo(DeviceError.ContainsIllegalCharacters));
                // Changing to a folder and location pair that is not stored fails with
                // NotFoundInStorage.
                error = Assert.Throws<DeviceException>(() => device.ChangeLocation(new LocationDescr { CanID = 2, strFolder = "Nobody", strLocation = "X" }));
                Assert.That(error.DeviceError, Is.EqualTo(DeviceError.NotFoundInStorage));
                // After the first protocol is deleted one remains, so the instrument started with
                // two.
                device.DeleteProtocol(device.Protocols[0]);
                Assert.That(device.Protocols.Count, Is.EqualTo(1));
            }
        }

        [Test]
        public void Obbera350_2010_RefusesToOverwriteTheActiveProgramme()
        {
            using (Obbera350_2010 device = (Obbera350_2010)Create2010("350_2010"))
            {
                device.Connect();
                LoggerProgramme2010 programme = new LoggerProgramme2010(string.Empty) { strName = "Burner test" };
                // Writing programme 0 succeeds while no programme is active.
                device.SetLoggerPgm(0, programme);
                device.ActivePrograme = 0;
                try
                {
                    // Once programme 0 is active, writing it again is refused with ERROR_HARDWARE.
                    var error = Assert.Throws<DeviceException>(() => device.SetLoggerPgm(0, programme));
                    Assert.That(error.DeviceError, Is.EqualTo(DeviceError.ERROR_HARDWARE));
                }
                finally
                {
                    // Runs even when the assertion fails, so programme 0 is not left active on the
                    // instrument.
                    device.ActivePrograme = Constants350.INACTIVE_MEASPROG_ID;
                }
            }
        }

        [TestCase(DeviceType.Obbera324, 99u, ExpectedResult = "", Description = "unit 99: none")]
        [TestCase(DeviceType.Obbera330, 9999u, ExpectedResult = "Unit_9999", Description = "unknown id")]
        public string IdToString_UnitLookup(DeviceType deviceType, uint uID)
        {
            // For the 324, unit 99 maps to an empty string. An id with no entry on the 330 comes
            // back as "Unit_" plus the number.
            return IdToString.GetUnit(deviceType, uID);
        }

        [Test]
        public void IdToString_UnsupportedDevice()
        {
            // A device type with no unit table throws NotImplementedException.
            Assert.Throws<NotImplementedException>(() => IdToString.GetUnit(DeviceType.Flexim, 1));
        }

        [Test]
        public void Obbera175_176_ReadsAndRestartsLogger()
        {
            // Set before GetObberaUSB_PID and the constructor run, and never reset, so it stays
            // set for the rest of the process.
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_LOGGER", "1");
            Assert.That(Obbera175_176.GetObberaUSB_PID(), Is.EqualTo(25));
            using (Obbera175_176 logger = new Obbera175_176())
            {
                string strProtocol = null;
                // This logger hands its XML to the Protocol event, so the handler is attached
                // before ReadProtocol and the string is taken from the event.
                logger.Protocol += delegate(object sender, ProtocolEventArgs e) { strProtocol = e.Protocol; };
                logger.Connect();
                Assert.That(logger.SerialNumber, Is.EqualTo("00012345"));
                Assert.That(logger.Protocols.Count, Is.EqualTo(1));
                logger.ReadProtocol(logger.Protocols[0]);
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(strProtocol);
                Assert.That(xml.SelectSingleNode("/MeasProtocol/M3/Ch2").InnerText, Is.EqualTo("45.8"));
                // The test expects RestartLogger to return 0. After the restart, channel 1 carries
                // the second name passed in and no stored protocols remain.
                Assert.That(logger.RestartLogger(30, "Flow", "Return"), Is.EqualTo(0));
                Assert.That(logger.GetChannelName(1), Is.EqualTo("Return"));
                Assert.That(logger.Protocols.Count, Is.EqualTo(0));
            }
        }
    
        /// <summary>
        /// Keeps the last request in Sent and returns the preset Answer for every Transact. The
        /// timeout properties are only stored.
        /// </summary>
        private class Loopback : ITransactor
        {
            public byte[] Sent;
            public byte[] Answer;
            public int InitialTimeout { get; set; }
            public int ReceiveTimeout { get; set; }
            public byte[] Transact(byte[] bytesToSend) { Sent = bytesToSend; return Answer; }
        }

        [Test]
        public void ObberaProtokoll_BlockFramingAndCrc()
        {
            Loopback line = new Loopback();
            // Block mode on, with device ID 0x12 written into each outgoing frame.
            ObberaProtokoll protokoll = new ObberaProtokoll { Transactor = line, UseBlocks = true, ID = 0x12 };
            // The reply is framed by a second instance with ID 0x21 through the same SendCommand.
            // It is therefore a well-formed frame that carries the payload 7, 8, 9.
            line.Answer = new ObberaProtokoll { ID = 0x21 }.SendCommand(new byte[] { 7, 8, 9 }, 3);
            // TransceiveData sends the framed command and returns only the payload of the reply.
            Assert.That(protokoll.TransceiveData(new byte[] { 0x42 }, 1), Is.EqualTo(new byte[] { 7, 8, 9 }));
            // SendCommand builds the same frame again for the same input, so the sent bytes can be
            // compared with it.
            Assert.That(line.Sent, Is.EqualTo(protokoll.SendCommand(new byte[] { 0x42 }, 1)));
            // Byte 0 holds the ID 0x12 and byte 6 the payload byte 0x42.
            Assert.That(new byte[] { line.Sent[0], line.Sent[3], line.Sent[4], line.Sent[5], line.Sent[6] }, Is.EqualTo(new byte[] { 0x12, 0, 1, 1, 0x42 }));
            // Flipping every bit of the reply's last byte breaks its check value, so
            // TransceiveData returns null rather than throwing.
            line.Answer[line.Answer.Length - 1] ^= 0xFF;
            Assert.That(protokoll.TransceiveData(new byte[] { 0x42 }, 1), Is.Null);
        }

        [Test]
        public void Obbera175_350_SpeakObberaProtokollWithInMemoryInstruments()
        {
            // Selects the 175 and 350 instruments and is not reset after the test.
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "175,350");
            using (ElnoRex.Obbera175.Obbera175 logger = new ElnoRex.Obbera175.Obbera175(64))
            {
                logger.Connect();
                Assert.That(logger.SerialNumber, Is.EqualTo("00012345"));
                Assert.That(logger.DeviceType, Is.EqualTo(DeviceType.Instr175H2), "logger header 1");
                Assert.That(logger.BatteryCapacity, Is.EqualTo(80), "logger header 2");
                Protocol protocol = logger.Protocols[0];
                // The protocol header start is given in UTC. Three values 60 s apart end two
                // minutes after the start, compared in local time.
                DateTime start = new DateTime(2026, 1, 15, 8, 0, 0, DateTimeKind.Utc).ToLocalTime();
                Assert.That(new[] { protocol.StartTime, protocol.EndTime }, Is.EqualTo(new[] { start, start.AddMinutes(2) }), "protocol header: 3 values, 60 s");
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(logger.ReadProtocol(protocol));
                Assert.That(xml.SelectSingleNode("/MeasProtocol/M3/Ch1").InnerText, Is.EqualTo("22.1"));
                logger.DateTime = new DateTime(2030, 5, 6, 7, 8, 9); // the 175 has no clock read command
            }
            Obbera350Connection connection = new Obbera350Connection { Type = Obbera350ConnectionType.USB };
            using (ElnoRex.Obbera350.Obbera350 analyser = new ElnoRex.Obbera350.Obbera350(connection, false, ElnoRex.Obbera350.Country350.D, false))
            {
                analyser.Connect();
                // Compared by prefix only, since the serial number may carry further characters.
                Assert.That(analyser.SerialNumber, Does.StartWith("35012345"));
                Assert.That(analyser.DeviceName, Is.EqualTo("obbera 350"));
                Protocol stored = analyser.Protocols[0];
                Assert.That(stored.Location.strLocation, Is.EqualTo("Boiler room"));
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(analyser.ReadProtocol(stored));
                Assert.That(xml.SelectSingleNode("/MeasProtocol/ChannelInfo2/Name").InnerText, Is.EqualTo("CO"));
                Assert.That(xml.SelectSingleNode("/MeasProtocol/M3/Ch1").InnerText, Is.EqualTo("182.6"));
                CheckClock(analyser);
            }
        }

        [Test]
        public void Obbera338_OverBluetoothStandIn_ReadsSerialProtocolAndClock()
        {
            // Saves the current family list so the finally block can restore it for later tests.
            string families = Environment.GetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS");
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", "338");
            // Writes a connection record into the application-data file for the Bluetooth manager.
            // It names the address and serial-port service of wcl.StandInstrument, so Connect
            // finds the 338 without a device search.
            new Obbera.Bluetooth.PersistentInformation<Obbera.Bluetooth.ConnectInfo>(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EasySoft2.BtManager.Connection.tmp"))
                .SaveInformation(new Obbera.Bluetooth.ConnectInfo(wcl.StandInstrument.Address, wcl.StandInstrument.SerialPortService, BluetoothInstrument.StandLogger, "Bluetooth stand-in radio"));
            try
            {
                using (ElnoRex.Obbera338.Obbera338 device = new ElnoRex.Obbera338.Obbera338())
                {
                    device.Connect();
                    Assert.That(device.SerialNumber, Is.EqualTo("33812345"));
                    Protocol protocol = device.Protocols[0];
                    Assert.That(protocol.Location.strFolder + "/" + protocol.Location.strLocation, Is.EqualTo("Engine_01/Level_01"));
                    XmlDocument xml = new XmlDocument();
                    xml.LoadXml(device.ReadProtocol(protocol));
                    Assert.That(xml.SelectSingleNode("/MeasProtocol/M1/Ch3").InnerText, Is.EqualTo("12.75"));
                    CheckClock(device);
                }
            }
            finally
            {
                // Closes the shared Bluetooth instance so the radio is not held open by later
                // tests.
                Bluetooth.Instance.Close();
                Environment.SetEnvironmentVariable("OBBERA_STANDIN_INSTRUMENTS", families);
            }
        }

        [Test]
        public void ConvertValueToString_InvalidValuesAndExponents()
        {
            using (Device device = new ElnoRex.Obbera312.Obbera312(1))
            {
                // NaN is shown as "-".
                Assert.That(device.ConvertValueToString(float.NaN, 0, -1, null), Is.EqualTo("-"));
                // With 254 as the third argument, 3.14159 is expected as "3.14".
                Assert.That(device.ConvertValueToString(3.14159f, 0, 254, System.Globalization.NumberFormatInfo.InvariantInfo), Is.EqualTo("3.14"));
                // With 1 as the third argument, 1234 is expected as "1230", so that argument
                // limits how many digits are kept.
                Assert.That(device.ConvertValueToString(1234f, 0, 1, System.Globalization.NumberFormatInfo.InvariantInfo), Is.EqualTo("1230"));
                // The overload with the extra 1.5f gives 2 × 1.5 = 3, written "3.0".
                Assert.That(device.ConvertValueToString(2f, 0, -1, 1.5f, System.Globalization.NumberFormatInfo.InvariantInfo), Is.EqualTo("3.0"));
            }
        }
    }
}
