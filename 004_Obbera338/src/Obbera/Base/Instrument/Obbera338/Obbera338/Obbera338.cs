/*
 * Drives a measuring instrument over a Bluetooth link, using a request/response helper that sends
 * a byte command and returns the reply, whose first four bytes are a status word that must be
 * zero. Connect must run first: it opens the link, hands it to that helper and checks the device's
 * identity and serial number. Reading the Protocols list then asks the device for the stored
 * records of engines 1 to 10, once, and caches each record in a small struct held as the
 * protocol's ID. ReadProtocol and DeleteProtocol take that struct back to write an XML report or
 * to remove the record on the device.
 */
using System;
using System.Threading;
using System.Globalization;
using System.Xml;
using System.IO;

using SydaTia;
using SydaTia.Communication;
using SydaTia.Log;
using InstrumentObbera338;

namespace ElnoRex.Obbera338
{
    public class Obbera338 : Device
    {
        /// <summary>
        /// Sends each command and returns the reply; it has no link until Connect assigns its
        /// Transactor.
        /// </summary>
        private readonly ObberaProtokoll m_obberaProtokoll;
        private bool _disposed;
        Bluetooth m_bluetooth;
        /// <summary>
        /// Filled on the first Protocols read and then reused, so later reads don't query the
        /// device again.
        /// </summary>
        Protocols m_protocols;

        /// <summary>
        /// Zero until Connect reads GET_SERIALNUM, so SerialNumber gives "00000000" before that.
        /// </summary>
        private uint m_iSerialNumber;

        #region Constructors

        public Obbera338()
        {
            m_obberaProtokoll = new ObberaProtokoll();

            m_iSerialNumber = 0;
        }

        #endregion

        #region DateTime

        public override DateTime DateTime
        {
            get
            {
                OnLogMessage(LogType.Function, 100, "Get DateTime obbera 338");

                // 338 is 0x0152, so on a little-endian host this gives 0x52 then 0x01, the low
                // byte first as the header below needs.
                byte[] buffer = BitConverter.GetBytes((ushort)338);

                byte[] input = new byte[10] 
                {
                    0x4f,      // V_DEVICE_SPEC
                    buffer[0], // Length lower byte
                    buffer[1], // Length higher byte
                    0,         // reserved
                    0,         // reserved
                    0,         // reserved
                    0,         // reserved
                    0xf0,      // V_NUMBER_MEMORY_CONTENTS
                    0xc0,     // subfunction - GET_MEASUREMENT
                    0x26    // device specific function GET_DATETIME
                 };

                // The reply's payload sits in the same order as the setter's payload, four bytes
                // later: status in 0 to 3, hour, minute and second in 4 to 6, byte 7 unused, year
                // in 8 and 9 (low byte first), month in 10 and day in 11.
                byte[] output = m_obberaProtokoll.TransceiveData(input, input.Length);
                DumpBuffer(output);

                // No reply, a short reply or a non-zero status all give DateTime.MinValue instead
                // of an error, so callers must check for that value.
                if (output == null)
                    return DateTime.MinValue;

                if (output.Length >= 12)
                {
                    if (BitConverter.ToUInt32(output, 0) != 0x00)
                        return DateTime.MinValue;

                    // The DateTime constructor throws if the device sends values out of range,
                    // such as month 0.
                    DateTime dt = new DateTime((int)BitConverter.ToUInt16(output, 8),
                                               (int)output[10],
                                               (int)output[11],
                                               (int)output[4],
                                               (int)output[5],
                                               (int)output[6]);

                    OnLogMessage(LogType.Function, 100, "GET_DATETIME " + dt.ToString("G"));
                    return dt;
                }

                return DateTime.MinValue;
            }

            set
            {
                OnLogMessage(LogType.Function, 100, "Set DateTime obbera 338 "+value.ToString("G"));

                byte[] buffer = BitConverter.GetBytes((ushort)338);

                // The ten header bytes match the getter's request except the last, followed by
                // eight payload bytes; the hundredths byte is always sent as 0, so the device
                // clock is set to whole seconds.
                byte[] input = new byte[18] 
                {
                    0x4f,      // V_DEVICE_SPEC
                    buffer[0], // Length lower byte
                    buffer[1], // Length higher byte
                    0,         // reserved
                    0,         // reserved
                    0,         // reserved
                    0,         // reserved
                    0xf0,      // V_NUMBER_MEMORY_CONTENTS
                    0xc0,     // subfunction - GET_MEASUREMENT
                    0x25,    // device specific function SET_DATETIME
                    (byte)value.Hour,    // Hour
                    (byte)value.Minute,    // Minute
                    (byte)value.Second,    // second
                    0,    // 100 s
                    (byte)(value.Year & 0xff),    // LByte year
                    (byte)((value.Year >> 8)& 0xff),    // HByte year
                    (byte)value.Month,    // Month
                    (byte)value.Day    // Day
                 };

                DumpBuffer(input);

                byte[] output = m_obberaProtokoll.TransceiveData(input, input.Length);
                DumpBuffer(output);

                // Unlike the getter, a failed write is reported through ThrowError, and only the
                // four status bytes are checked.
                if (output == null)
                {
                    ThrowError(DeviceError.Unknown);
                }
                if (output.Length < 4)
                {
                    ThrowError(DeviceError.Unknown);
                }

                if (BitConverter.ToUInt32(output, 0) != 0x00)
                {
                    ThrowError(DeviceError.Unknown);
                }
            }
        }
        #endregion

        #region Name
        public override string Name
        {
            get { return "obbera 338"; }
        }
        #endregion

        #region Protocols
        public override Protocols Protocols
        {
            get
            {
                // The first call talks to the device, so Connect must have run before Protocols is
                // read.
                LoadProtocolInfo();
                return m_protocols;
            }
        }
        #endregion

        #region Connect
        public override void Connect()
        {
            OnLogMessage(LogType.Function, 100, "try to connect");

            lock (this)
            {
                // Called first so a second Connect starts from a closed link; it runs under the
                // same lock as the rest of the opening steps.
                Disconnect();

                try
                {
                    m_bluetooth = Bluetooth.Instance;

                    // These timeouts, in milliseconds, apply to every later command on this link.
                    m_bluetooth.InitialTimeout = 2000;
                    m_bluetooth.ReceiveTimeout = 2000;
                }
                catch
                {
                    ThrowError(DeviceError.CommunicationPortOccupied);
                }

                OnLogMessage(LogType.Function, 100, "open Bluetooth with BTManager.EXE (" + Bluetooth.ProcessId + ")");
                // IsRunning is accepted like Successful, so a link already open elsewhere is
                // reused; any other result leaves the switch without an error.
                switch (m_bluetooth.Open(BluetoothInstrument.StandLogger))
                {
                    case BtConnectionResult.Successful:
                        break;
                    case BtConnectionResult.Error:
                        OnLogMessage(LogType.Function, 100, "Bluetooth open error");
                        ThrowError(DeviceError.CommunicationPortOccupied);
                        break;
                    case BtConnectionResult.IsRunning:
                        OnLogMessage(LogType.Function, 100, "Bluetooth already open");
                        break;
                }
                m_obberaProtokoll.Transactor = m_bluetooth;

                OnLogMessage(LogType.Function, 100, "Bluetooth opened");
            }

            // This one-second pause runs outside the lock, after the link is handed to the
            // protocol helper and before the first command.
            Thread.Sleep(1000);

            OnLogMessage(LogType.Function, 100, "GET_IDENT");

            // The first command gets a shorter first-byte wait of 1000 ms so a missing device is
            // noticed sooner; the 2000 ms value set above is put back right after.
            int iTimeoutOld = (int) m_obberaProtokoll.Transactor.InitialTimeout;
            m_obberaProtokoll.Transactor.InitialTimeout = 1000;
            byte[] output = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode338.GET_IDENT }, 1);
            DumpBuffer(output);
            m_obberaProtokoll.Transactor.InitialTimeout = iTimeoutOld;

            if (output == null)
            {
                ThrowError(DeviceError.Unknown);
            }

            if (output.Length < 6)
            {
                ThrowError(DeviceError.Unknown);
            }

            // The identity word at offset 4 must be 0x152, which is 338, the same number the
            // device-specific headers carry.
            if ((BitConverter.ToUInt32(output, 0) != 0x00) ||
                (BitConverter.ToUInt16(output, 4) != 0x152))
            {
                ThrowError(DeviceError.Unknown);
            }


            OnLogMessage(LogType.Function, 100, "GET_SERIALNUM");

            output = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode338.GET_SERIALNUM }, 1);
            DumpBuffer(output);
            if (output == null)
            {
                ThrowError(DeviceError.Unknown);
            }

            if (output.Length < 8)
            {
                ThrowError(DeviceError.Unknown);
            }

            if (BitConverter.ToUInt32(output, 0) != 0x00)
            {
                ThrowError(DeviceError.Unknown);
            }

            // The serial number is the unsigned 32-bit value right after the four status bytes.
            m_iSerialNumber = BitConverter.ToUInt32(output, 4);
        }
        #endregion

        #region Disconnect
        public override void Disconnect()
        {
        }
        #endregion

        #region IsAlive
        public override void IsAlive()
        {
        }
        #endregion

        #region ReadProtocol
        public override string ReadProtocol(Protocol protocol)
        {
            // Unboxes the record cached by LoadProtocolInfo; a Protocol whose ID holds anything
            // else makes this cast throw InvalidCastException. No command is sent to the device
            // here.
            InstrumentObbera338.MemoryContentValue mc = (InstrumentObbera338.MemoryContentValue)protocol.ID;

            StringWriter strWriter = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(strWriter);
            xmlWriter.Formatting = Formatting.Indented;

            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("MeasProtocol");
            xmlWriter.WriteElementString("Instrument", "obbera 338");
            xmlWriter.WriteElementString("SerialNumber", this.SerialNumber);
            // One sample with three channels; the channel order here is Bosch, FSN and SC, while
            // the device record stores FSN before Bosch.
            xmlWriter.WriteElementString("Channels", "3");
            xmlWriter.WriteElementString("Values", "1");
            xmlWriter.WriteElementString("Cycle", "0");
            xmlWriter.WriteElementString("StartTime", protocol.StartTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
            xmlWriter.WriteElementString("EndTime", protocol.StartTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
            xmlWriter.WriteStartElement("ChannelInfo1");
            xmlWriter.WriteElementString("Unit", "");
            xmlWriter.WriteElementString("Name", "Bosch");
            xmlWriter.WriteElementString("Precision", "0.01");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("ChannelInfo2");
            xmlWriter.WriteElementString("Unit", "");
            xmlWriter.WriteElementString("Name", "FSN");
            xmlWriter.WriteElementString("Precision", "0.01");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("ChannelInfo3");
            xmlWriter.WriteElementString("Unit", "mg/m³");
            xmlWriter.WriteElementString("Name", "SC");
            xmlWriter.WriteElementString("Precision", "0.01");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("M1");
            xmlWriter.WriteElementString("Time", protocol.StartTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
            // "F2" with the invariant format always writes two decimals and a dot, to match the
            // 0.01 precision given above.
            xmlWriter.WriteElementString("Ch1", mc.fBosch.ToString("F2", NumberFormatInfo.InvariantInfo));
            xmlWriter.WriteElementString("Ch2", mc.fFSN.ToString("F2", NumberFormatInfo.InvariantInfo));
            xmlWriter.WriteElementString("Ch3", mc.fSC.ToString("F2", NumberFormatInfo.InvariantInfo));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
            string strXML = strWriter.ToString();
            strWriter.Close();

            // The same XML is passed to the OnProtocol event with the channel count 3 and also
            // returned to the caller.
            this.OnProtocol(protocol.Location.strLocation, protocol.StartTime, protocol.EndTime, (short)3, protocol.Type, strXML);

            return strXML;
        }
        #endregion

        #region DeleteProtocol
        public override void DeleteProtocol(Protocol protocol)
        {
            // The engine and power level from the cached record tell the device which record to
            // remove; both are cast to one byte each.
            InstrumentObbera338.MemoryContentValue mc = (InstrumentObbera338.MemoryContentValue)protocol.ID;

            OnLogMessage(LogType.Function, 100, "Deleteing protocol, engine "+ mc.EngineNumber +" power level "+mc.PowerLevel);

            byte[] buffer = BitConverter.GetBytes((ushort)338);

            byte[] input = new byte[11] 
            {
				0x4f,      // V_DEVICE_SPEC
				buffer[0], // Length lower byte
				buffer[1], // Length higher byte
				0,         // reserved
				0,         // reserved
				0,         // reserved
				0,         // reserved
				0x4f,
				0xc0,
                (byte)mc.EngineNumber,
                (byte)mc.PowerLevel
			 };
            
            byte[] output = m_obberaProtokoll.TransceiveData(input, input.Length);
            DumpBuffer(output);

            if ((output == null) || (output.Length < 4))
            {
                ThrowError(DeviceError.Unknown);
            }

            if (BitConverter.ToUInt32(output, 0) != 0x00)
            {
                ThrowError(DeviceError.Unknown);
            }
        }
        #endregion

        #region SynchronizeTime
        public override void SynchronizeTime()
        {
            // Uses the host's local time, written through the DateTime setter, so a failure is
            // reported the same way.
            this.DateTime = DateTime.Now;
        }
        #endregion

        #region Dispose


        protected override void Dispose(bool disposing)
        {
            try
            {
                // The flag makes Disconnect run only on the first Dispose, while the finally block
                // still passes every call on to the base class.
                if (!_disposed)
                {
                    Disconnect();
                }
                _disposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Logs each byte as two upper-case hex digits, so a reply 00 00 00 00 42 logs as "Buffer
        /// 00 00 00 00 42 ".
        /// </summary>
        private void DumpBuffer(byte[] buffer)
        {
            if (buffer == null)
            {
                OnLogMessage(LogType.Function, 999, "Buffer is null");
                return;
            }

            string strLog = "Buffer ";
            for (int i = 0; i < buffer.Length; i++)
                strLog = strLog + buffer[i].ToString("X02") + " ";

            OnLogMessage(LogType.Function, 999, strLog);
        }

        private void LoadProtocolInfo()
        {
            lock (this)
            {
                // Returns at once once the list exists, so the device is queried only on the first
                // call; the lock keeps two callers from building it at the same time.
                if (m_protocols != null)
                    return;

                m_protocols = new Protocols(this);
                m_protocols.Clear();

                for (int iEngineNumber = 1; iEngineNumber <= 10; iEngineNumber++)
                {
                    OnLogMessage(LogType.Function, 100, "Engine " + iEngineNumber);

                    byte[] bytes = BitConverter.GetBytes((ushort)338);

                    byte[] buffer1 = new byte[10] 
                    {
                        0x4f,   // xfunc
                        bytes[0],//  Dev Spec-LByte
                        bytes[1],// Dev Spec-HByte
                        0,//       Device Func - High Byte
                        0,//       Device Func - Mid HByte
                        0,//       Device Func - Mid LByte
                        0,//       Device Func - LByte
                        0x4B,
                        0xC0, // subfunction - GET_MEASUREMENT
                        (byte) iEngineNumber//  Engine number (1 - 10)
                     };

                    byte[] buffer2 = this.m_obberaProtokoll.TransceiveData(buffer1, buffer1.Length);
                    DumpBuffer(buffer2);
                    // A missing or short reply is reported as an error, but a non-zero status only
                    // skips that engine, so engines with no stored data are left out without a
                    // message.
                    if ((buffer2 == null) || (buffer2.Length < 4))
                    {
                        ThrowError(DeviceError.Unknown);
                    }

                    if (BitConverter.ToUInt32(buffer2, 0) == 0)
                    {
                        // The reply holds a count of records in byte 4 and the engine number in
                        // byte 5, then records of 21 bytes each, starting at byte 6.
                        int iNumPwrLev = buffer2[4];
                        int iEngineNumberOut = buffer2[5];

                        OnLogMessage(LogType.Function, 100, "NumPwrLev " + iNumPwrLev + " EngineNumber " + iEngineNumberOut);

                        for (int i = 0; i < iNumPwrLev; i++)
                        {
                            InstrumentObbera338.MemoryContentValue mc = new InstrumentObbera338.MemoryContentValue();
                            mc.EngineNumber = iEngineNumber;

                            // Power Level, 1 - 10
                            mc.PowerLevel = buffer2[6 + 21 * i];

                            // Date/Time
                            mc.timestamp = new DateTime((int)BitConverter.ToUInt16(buffer2, 6 + 21 * i + 5), 	// year
                                                        (int)buffer2[6 + 21 * i + 7],   // Month
                                                        (int)buffer2[6 + 21 * i + 8],   // Day
                                                        (int)buffer2[6 + 21 * i + 1],   // Hour (24 Hour)
                                                        (int)buffer2[6 + 21 * i + 2],   // Minute
                                                        (int)buffer2[6 + 21 * i + 3]    // second
                                                        );

                            // FSN
                            mc.fFSN = BitConverter.ToSingle(buffer2, 6 + 21 * i + 9);
                            // Bosch
                            mc.fBosch = BitConverter.ToSingle(buffer2, 6 + 21 * i + 13);
                            // SC
                            mc.fSC = BitConverter.ToSingle(buffer2, 6 + 21 * i + 17);

                            OnLogMessage(LogType.Function, 100, "PowerLevel " + mc.PowerLevel + " Date " + mc.timestamp.ToString("G")
                                + " FSN " + mc.fFSN + " Bosch " + mc.fBosch + " SC " + mc.fSC);

                            LocationDescr loc = new LocationDescr();
                            // Folder and location names are padded to two digits, so engine 3 at
                            // level 7 becomes Engine_03 and Level_07; the folder uses the engine
                            // number sent back by the device, not the loop counter.
                            loc.strFolder = "Engine_" + iEngineNumberOut.ToString().PadLeft(2, '0');
                            loc.strLocation = "Level_" + mc.PowerLevel.ToString().PadLeft(2, '0');

                            // The record struct is stored as the protocol's ID, so ReadProtocol
                            // and DeleteProtocol can use it later without asking the device again.
                            m_protocols.Add(loc, mc.timestamp, mc.timestamp, DeviceType.obbera338, 0, mc, 0, string.Empty);
                        }
                    }
                }
            }
        }
        #endregion

        #region SerialNumber
        public override string SerialNumber
        {
            get
            {
                // PadLeft only adds leading zeros up to eight digits and never cuts, so a serial
                // number with ten digits is shown in full.
                return m_iSerialNumber.ToString().PadLeft(8, '0');
            }
        } 
        #endregion
    }
}

namespace InstrumentObbera338
{
    /// <summary>
    /// One stored record, built by LoadProtocolInfo and read back through the protocol's ID.
    /// </summary>
    internal struct MemoryContentValue
    {
        public DateTime timestamp;
        public float fFSN;
        public float fBosch;
        public float fSC;
        public int EngineNumber;
        public int PowerLevel;
    }

    /// <summary>
    /// Each value is sent alone as a one-byte command, without the device-specific header used by
    /// the other requests.
    /// </summary>
    internal enum OPCode338 : byte
    {
        GET_SERIALNUM                     = 0x40, // Seriennummer
        GET_IDENT                         = 0x42, // Ident
    }
}
