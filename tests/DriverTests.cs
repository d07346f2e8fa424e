using System;
using System.Xml;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using ElnoRex.Obbera175_176;
using NUnit.Framework;

namespace Tests
{
    /// <summary>Each instrument family through the program's own driver class on its stand-in, and the drivers' own rules.</summary>
    [TestFixture]
    public class DriverTests
    {
        private static void CheckClock(Device device)
        {
            DateTime time = new DateTime(2030, 5, 6, 7, 8, 9);
            device.DateTime = time;
            Assert.That(device.DateTime, Is.EqualTo(time).Within(TimeSpan.FromSeconds(5)));
        }

        [Test]
        public void Obbera350_2010_ReadsStoredProtocolAsXml()
        {
            Obbera350Connection connection = new Obbera350Connection { Type = Obbera350ConnectionType.USB };
            using (Obbera350_2010 device = new Obbera350_2010(connection, false))
            {
                device.Connect();
                Assert.That(device.SerialNumber, Is.Not.Empty);
                Protocols protocols = device.Protocols;
                Assert.That(protocols.Count, Is.GreaterThan(0));
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(device.ReadProtocol(protocols[0]));
                Assert.That(xml.SelectSingleNode("/MeasProtocol/ChannelInfo1/Name").InnerText, Is.EqualTo("O2"));
                Assert.That(xml.SelectSingleNode("/MeasProtocol/ChannelInfo2/Unit").InnerText, Is.EqualTo("ppm"));
                Assert.That(xml.SelectSingleNode("/MeasProtocol/M2/Ch1").InnerText, Is.EqualTo("3.4"));
                CheckClock(device);
            }
        }

        [Test]
        public void Obbera175_176_ReadsAndRestartsLogger()
        {
            Environment.SetEnvironmentVariable("OBBERA_STANDIN_LOGGER", "1");
            Assert.That(Obbera175_176.GetObberaUSB_PID(), Is.EqualTo(25));
            using (Obbera175_176 logger = new Obbera175_176())
            {
                string strProtocol = null;
                logger.Protocol += delegate(object sender, ProtocolEventArgs e) { strProtocol = e.Protocol; };
                logger.Connect();
                Assert.That(logger.SerialNumber, Is.EqualTo("00012345"));
                Assert.That(logger.Protocols.Count, Is.EqualTo(1));
                logger.ReadProtocol(logger.Protocols[0]);
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(strProtocol);
                Assert.That(xml.SelectSingleNode("/MeasProtocol/M3/Ch2").InnerText, Is.EqualTo("45.8"));
                Assert.That(logger.RestartLogger(30, "Flow", "Return"), Is.EqualTo(0));
                Assert.That(logger.GetChannelName(1), Is.EqualTo("Return"));
                Assert.That(logger.Protocols.Count, Is.EqualTo(0));
            }
        }
    }
}
