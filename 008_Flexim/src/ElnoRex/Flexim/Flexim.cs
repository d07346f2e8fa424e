/*
 * Reads stored measurement logs from a Flexim device over a serial port, or from a text file in
 * the temp folder, and turns each logged set into an XML measurement protocol. Connect opens the
 * port and performs a ready handshake. The first read of Protocols downloads the device memory
 * into the temp file, then scans it for device blocks and registers one protocol per block,
 * storing the block's starting line index as the protocol ID. ReadProtocol later parses the block
 * from that line onward and writes the XML. Received bytes gather in a shared buffer fed by the
 * port's DataReceived event, while WaitForData blocks the caller until the line has been quiet for
 * the timeout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.IO;
using System.Globalization;
using System.Xml;

using SydaTia.Communication;

namespace ElnoRex.Flexim
{
    /// <summary>
    /// Device driver built on the shared Device base; the serial port, receive buffer, wait counter
    /// and protocol list are instance state shared by all its methods.
    /// </summary>
    public class Flexim : Device
    {
        /// <summary>
        /// Set once Dispose has run, so Disconnect is attempted only the first time.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// The constructor always overwrites this value.
        /// </summary>
        private bool m_bFileMode = true;

        public Flexim(int uSerialPort)
        {
            // File mode is on only when the current Windows user name matches a fixed string; in
            // that mode no serial I/O happens and the existing temp file is parsed instead.
            m_bFileMode = System.Windows.Forms.SystemInformation.UserName.Equals("devuser");
            // Milliseconds of silence on the line after which WaitForData returns.
            m_iTimeout = 1000;

            m_iPort = uSerialPort;
            m_ReceiveBuffer = new List<byte>();
            // Download target and parse source; the same path is used in both modes.
            m_strDataFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Flexim.txt");
            m_protocols = new Protocols(this);
            // Protocols are loaded lazily on the first read of the Protocols property.
            m_bProtocolIsLoaded = false;
        }

        public override void Connect()
        {
            // The shared RS232 instance is closed before this class opens its own SerialPort.
            SydaTia.Communication.RS232 rs232 = RS232.Instance;
            rs232.Close();


            m_serialPort = new SerialPort();
            m_serialPort.PortName = "COM" + m_iPort.ToString();
            // 9600 baud, 8 data bits, even parity, two stop bits, with RTS/CTS handshaking.
            m_serialPort.BaudRate = 9600;
            m_serialPort.DataBits = 8;
            m_serialPort.Parity = Parity.Even;
            m_serialPort.StopBits = StopBits.Two;
            m_serialPort.RtsEnable = false;
            m_serialPort.Handshake = Handshake.RequestToSend;
            m_serialPort.WriteTimeout = 1000;
            // In file mode the port is configured but never opened, so later calls that check
            // IsOpen skip all I/O.
            if (!m_bFileMode)
            {
                m_serialPort.Open();
                m_serialPort.DiscardInBuffer();
                m_serialPort.DiscardOutBuffer();
                // The handler is attached after the buffers are discarded, so stale bytes do not
                // reach m_ReceiveBuffer.
                m_serialPort.DataReceived += new SerialDataReceivedEventHandler(OnReceived);
                // Command is the characters FLUXV3 followed by CR and LF.
                byte[] arrSend = new byte[8];
                arrSend[0] = (byte)'F';
                arrSend[1] = (byte)'L';
                arrSend[2] = (byte)'U';
                arrSend[3] = (byte)'X';
                arrSend[4] = (byte)'V';
                arrSend[5] = (byte)'3';
                arrSend[6] = 13;
                arrSend[7] = 10;
                ClearReceiveBuffer();
                try
                {
                    // Bytes go out one at a time with a 120 ms pause after each, so the eight
                    // bytes take about 960 ms to send.
                    for (int i = 0; i < 8; i++)
                    {
                        m_serialPort.Write(arrSend, i, 1);
                        Thread.Sleep(120);
                    }
                }
                catch
                {
                    ThrowError(DeviceError.NoResponse);
                }
                WaitForData();
                // The reply must start with the five characters READY; a shorter reply or any
                // other start is reported as NoResponse.
                if (m_ReceiveBuffer.Count < 5)
                    ThrowError(DeviceError.NoResponse);
                if (m_ReceiveBuffer[0] != (char)'R' || m_ReceiveBuffer[1] != (char)'E' || m_ReceiveBuffer[2] != (char)'A' || m_ReceiveBuffer[3] != (char)'D' || m_ReceiveBuffer[4] != (char)'Y')
                    ThrowError(DeviceError.NoResponse);
                // Clears the handshake reply so later downloads start from an empty buffer.
                ClearReceiveBuffer();
            }          
        }
        /// <summary>
        /// Runs on the serial port's event thread; it moves every pending byte into the buffer one
        /// at a time and reloads the wait counter, so WaitForData keeps waiting as long as data
        /// keep arriving.
        /// </summary>
        private void OnReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] readBytes = new byte[1];
            while (m_serialPort.BytesToRead > 0)
            {
                m_serialPort.Read(readBytes, 0, 1);
                m_ReceiveBuffer.Add(readBytes[0]);
                m_iWaitCounter = m_iTimeout;
            }

        }

        private void ClearReceiveBuffer()
        {
            m_ReceiveBuffer.Clear();
        }

        /// <summary>
        /// Blocks until m_iTimeout ms pass with no received byte: a 50 ms timer counts the counter
        /// down and OnReceived resets it. With the 1000 ms timeout and no traffic this returns
        /// after about 20 ticks.
        /// </summary>
        private void WaitForData()
        {
            m_iWaitCounter = m_iTimeout;
            TimerCallback tcb = this.CheckTimeout;
            // The event must be reset before waiting, otherwise WaitOne would return at once from
            // an earlier Set.
            m_TransFlag.Reset();
            // Disposing the timer when the wait ends stops further countdown ticks.
            using (Timer stateTimer = new Timer(tcb, null, 50, 50))
            {
                m_TransFlag.WaitOne();
            }
            tcb = null;
        }

        /// <summary>
        /// Timer callback; each tick removes 50 ms, and once the counter reaches zero or below it
        /// releases the waiting thread.
        /// </summary>
        private void CheckTimeout(Object state)
        {
            m_iWaitCounter -= 50;
            if ( m_iWaitCounter <= 0 )
            {
                m_TransFlag.Set();
            }
        }

        /// <summary>
        /// Each read triggers LoadProtocolInfo, which does the download and parse only once per
        /// instance.
        /// </summary>
        public override Protocols Protocols
        {
            get 
            {
                LoadProtocolInfo();

                return m_protocols;
                
            }
        }

        /// <summary>
        /// Outside file mode the device memory is first written to the temp file; the file is then
        /// read with code page 437 and each line starting with \DEVICE or DEVICE starts one
        /// protocol entry.
        /// </summary>
        private void LoadProtocolInfo()
        {
            if (m_bProtocolIsLoaded)
                return;
            if (!m_bFileMode)
                ReadDataToFile();
            Encoding encodingISoLatin1 = Encoding.GetEncoding(437);
            var contet = File.ReadAllLines(m_strDataFile, encodingISoLatin1);
            for (int i = 0; i < contet.Length; i++)
            {
                if (contet[i].StartsWith("\\DEVICE") || contet[i].StartsWith("DEVICE"))
                {
                    ReadProtocolHeader(contet, i);
                }
            }
            // Marked loaded even if no device lines were found, so a later read does not download
            // again.
            m_bProtocolIsLoaded = true;
        }

        /// <summary>
        /// Scans from a device line up to the next \DATA line to find the start time, value count
        /// and storage interval, then adds one protocol whose end time is start plus interval times
        /// count.
        /// </summary>
        private void ReadProtocolHeader(string[] strData, int iStart)
        {
            string strDate = string.Empty, strTime = string.Empty, strStartTime = string.Empty;
            int iValues = 0;
            int iCycle = 0;
            try
            {
                for (int i = iStart; i < strData.Length; i++)
                {
                    // A line such as START: 12:30:00 splits on colons into four parts and is
                    // rebuilt as 12:30:00.
                    if (strData[i].StartsWith("START"))
                    {
                        string[] strSplited = strData[i].Split(':');
                        strStartTime = strSplited[1].Trim() + ":" + strSplited[2].Trim() + ":" + strSplited[3].Trim();
                    }
                    if (strData[i].StartsWith("DATUM"))
                    {
                        string[] strSplited = strData[i].Split(':');
                        strDate = strSplited[1].Trim();
                    }
                    if (strData[i].StartsWith("ZEIT"))
                    {
                        string[] strSplited = strData[i].Split(':');
                        strTime = strSplited[1].Trim() + ":" + strSplited[2].Trim() + ":" + strSplited[3].Trim();
                    }
                    // If the text after the colon is not a plain number, the first space-separated
                    // token is parsed, so a count followed by a word still gives the number.
                    if (strData[i].StartsWith("AnzahlMesswerte"))
                    {
                        string[] strSplited = strData[i].Split(':');
                        try
                        {
                            iValues = int.Parse(strSplited[1]);
                        }
                        catch
                        {
                            string[] strD = strSplited[1].Trim().Split(' ');
                            iValues = int.Parse(strD[0]);
                        }
                    }
                    // Interval in seconds from h:m:s, using only the first two characters of the
                    // seconds part; for example 0:01:30 gives 0*3600 + 1*60 + 30 = 90.
                    if (strData[i].StartsWith("Ablagerate"))
                    {
                        string[] strSplited = strData[i].Split(':');
                        iCycle = int.Parse(strSplited[1]) * 3600 + int.Parse(strSplited[2]) * 60 + int.Parse(strSplited[3].Substring(0, 2));

                    }
                    if (strData[i].StartsWith("\\DATA"))
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message + " " + e.StackTrace);
            }
            // With no START, DATUM or ZEIT line the start stays DateTime.MinValue.
            DateTime tmeStart  = DateTime.MinValue;
            if (strStartTime.Length > 0)
            {
                tmeStart = DateTime.Parse(strStartTime, DateTimeFormatInfo.CurrentInfo);
            }
            // A DATUM and ZEIT pair overrides the START time; both are parsed with the current
            // culture.
            if (strDate.Length > 0 && strTime.Length > 0)
            {
                tmeStart = DateTime.Parse(strDate + " " + strTime, DateTimeFormatInfo.CurrentInfo);
            }
            // For example a 90 s interval and 100 values put the end 9000 s, that is 2.5 hours,
            // after the start.
            DateTime tmeEnd = tmeStart.AddSeconds(iCycle * iValues);
            LocationDescr descrLoc = new LocationDescr();
            descrLoc.strLocation = "NONAME";
            // The line index of the device line is stored as the protocol ID; ReadProtocol uses it
            // as its starting line.
            m_protocols.Add(descrLoc, tmeStart, tmeEnd, DeviceType.Flexim, 0, (object)iStart, (int)ProtocolType.CSV, string.Empty);
        }

        /// <summary>
        /// Sends a single 0x8D byte, waits until the line falls silent, and saves every received
        /// byte to the temp file. The reply must contain at least one 0x1A byte, otherwise
        /// CommunicationError is reported; an empty reply gives NoResponse.
        /// </summary>
        public void ReadDataToFile()
        {
            if ( !m_serialPort.IsOpen )
                return;
            m_serialPort.DiscardInBuffer();
            m_serialPort.DiscardOutBuffer();

            byte[] cmd = new byte[1];
            cmd[0] = 0x8D;
            ClearReceiveBuffer();
            m_serialPort.Write(cmd,0,1);
            WaitForData();
            bool bEOF = false;
            if (m_ReceiveBuffer.Count > 0)
            {
                byte[] b = new byte[m_ReceiveBuffer.Count];
                for (int i = 0; i < m_ReceiveBuffer.Count; i++)
                {
                    b[i] = m_ReceiveBuffer[i];
                    if (b[i] == (char)0x1a)
                        bEOF = true;
                }
                if (!bEOF)
                    ThrowError(DeviceError.CommunicationError);
                File.WriteAllBytes(m_strDataFile, b);
            }
            else
                ThrowError(DeviceError.NoResponse);
        }

        /// <summary>
        /// Sends a single 'd' byte, ignoring write errors, and waits 200 ms before closing so the
        /// byte can go out first.
        /// </summary>
        public override void Disconnect()
        {
            if (m_serialPort != null && m_serialPort.IsOpen)
            {
                byte[] cmd = new byte[1];
                cmd[0] = (byte)'d';
                try
                {
                    m_serialPort.Write(cmd, 0, 1);
                }
                catch
                {
                }
                Thread.Sleep(200);
                m_serialPort.Close();
            }
        }


        /// <summary>
        /// Re-reads the temp file from the protocol's stored line index, collects device info,
        /// value count, interval, measured kind and the column header, then writes an XML document
        /// with a channel description per column and one M element per data row.
        /// </summary>
        public override string ReadProtocol(Protocol protocol)
        {
            string strDeviceType = string.Empty;
            string strSerialNumber = string.Empty;
            string strKind = string.Empty;
            int iValues = 0;
            int iCycle = 0;

            int iDataStart = (int)protocol.ID;
            int iColumns = 0;
            string[] Columns = null;
            int iIndexDataLine = 0;
            int iUniqueIndex = 0;

            Encoding encodingISoLatin1 = Encoding.GetEncoding(437);
             var strData = File.ReadAllLines(m_strDataFile, encodingISoLatin1);

            for (int i = iDataStart; i < strData.Length; i++)
            {

                if (strData[i].StartsWith("\\DEVICE"))
                {
                    // The text after the colon is split on '-' into device type and serial number.
                    string[] strDevice = strData[i].Split(':');
                    string[] deviceInfo = strDevice[1].Split('-');
                    strDeviceType = deviceInfo[0].Trim();
                    strSerialNumber = deviceInfo[1].Trim();
                }
                if (strData[i].StartsWith("AnzahlMesswerte"))
                {
                    string[] strSplited = strData[i].Split(':');
                    try
                    {
                        iValues = int.Parse(strSplited[1]);
                    }
                    catch
                    {
                        string[] strD = strSplited[1].Trim().Split(' ');
                        iValues = int.Parse(strD[0]);
                    }
                }
                if (strData[i].StartsWith("Meßgröße"))
                {
                    string[] strSplited = strData[i].Split(':');
                    strKind = strSplited[1].Trim();
                }
                // Also catches any line starting with Me and containing Volumenflu, so the kind is
                // set even when the line does not begin with the exact Meßgröße spelling.
                if (strData[i].StartsWith("Me") && strData[i].Contains("Volumenflu"))
                {
                    string[] strSplited = strData[i].Split(':');
                    strKind = strSplited[1].Trim();
                }
                if (strData[i].StartsWith("Ablagerate"))
                {
                    string[] strSplited = strData[i].Split(':');
                    iCycle = int.Parse(strSplited[1]) * 3600 + int.Parse(strSplited[2]) * 60 + int.Parse(strSplited[3].Substring(0, 2));

                }
                // For an A: header, the column count is the number of ';' fields minus one, and
                // one less again with a trailing ';'. For example A:;\*MEASURE;SSPEED;AMP; has
                // five fields, giving 3.
                if (strData[i].Contains("A:;\\*MEASURE"))
                {
                    Columns = strData[i].Split(';');
                    iColumns = Columns.Length - 1;
                    if (strData[i].Trim().EndsWith(";"))
                    {
                        iColumns--;
                    }
                    iIndexDataLine = i;
                    iUniqueIndex = 0;
                                        
                }
                else if (!strData[i].Contains("B:;\\*MEASURE"))
                {
                    if (strData[i].Contains("\\*"))
                    {
                        // Other header lines are split on ';', or on tabs when no ';' is present;
                        // the count excludes the first and last field. DATE and TIME in fields 1
                        // and 2 are counted in iUniqueIndex and left out of the channels. For
                        // example \*;DATE;TIME;MEASURE; gives 3 columns, 2 unique and 1 channel.
                        Columns = strData[i].Split(';');
                        if (Columns.Length == 1)
                        {
                            Columns = strData[i].Split('\t');
                        }
                        iColumns = Columns.Length - 2;
                        iIndexDataLine = i;
                        if (Columns.Length > 2 && Columns[1].Trim() == "DATE")
                        {
                            iUniqueIndex++;
                        }
                        if (Columns.Length > 3 && Columns[2].Trim() == "TIME")
                        {
                            iUniqueIndex++;
                        }
                    }
                    else if (strData[i].Contains("\\*MEASURE"))
                    {
                        Columns = strData[i].Split(';');
                        iColumns = Columns.Length - 2;
                        iIndexDataLine = i;
                    }
                }
                
                // Stops at the next \DEVICE line or any line starting with \END, but not on the
                // start line itself.
                if (strData[i].StartsWith("\\DEVICE") && i > iDataStart || strData[i].StartsWith("\\END") && i > iDataStart || strData[i].StartsWith("\\END_OF_SET") && i > iDataStart)
                {
                    break;
                }
            }

            string strXmlRes = string.Empty;

            StringWriter sw = new StringWriter();
            XmlTextWriter textWriter = new XmlTextWriter(sw);
            textWriter.Formatting = System.Xml.Formatting.Indented;
            textWriter.WriteStartDocument();
            textWriter.WriteStartElement("MeasProtocol");
            textWriter.WriteElementString("Instrument", strDeviceType);
            textWriter.WriteElementString("SerialNumber", strSerialNumber);
            // Channel count excludes the DATE/TIME columns.
            textWriter.WriteElementString("Channels", (iColumns - iUniqueIndex).ToString());
            textWriter.WriteElementString("Values", iValues.ToString());
            int iCycleMs = 1000 * iCycle;
            textWriter.WriteElementString("Cycle", iCycleMs.ToString());
            textWriter.WriteElementString("StartTime", protocol.StartTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
            textWriter.WriteElementString("EndTime", protocol.EndTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
            // Channel numbers start at 1 after the skipped DATE/TIME columns, and the header field
            // for column i is Columns[i + 1].
            for(int i = iUniqueIndex; i < iColumns; i++)
            {
                textWriter.WriteStartElement("ChannelInfo" + ( i + 1 - iUniqueIndex).ToString());
                string strPrecision = "0.01";
                // Only reached when no DATE/TIME columns were skipped; the first channel's unit
                // and name then come from the measured kind, not from the header.
                if ( i == 0)
                {
                    if (strKind.StartsWith("Volumenflu"))
                    {
                        textWriter.WriteElementString("Unit", "m³/h");
                        textWriter.WriteElementString("Name", "Flow");
                        strPrecision = "0.01";
                    }
                    else if (strKind == "Wärmestrom")
                    {
                        textWriter.WriteElementString("Unit", "kW");
                        textWriter.WriteElementString("Name", "Flow");
                        strPrecision = "0.01";
                    }
                    else
                    {
                        textWriter.WriteElementString("Unit", "m³/h");
                        textWriter.WriteElementString("Name", strKind);
                        strPrecision = "0.01";
                    }

                }
                else
                {
                    // Header fields are matched after trimming, so padded names still hit the
                    // cases below.
                    Columns[i + 1] = Columns[i + 1].Trim();
                    switch (Columns[i + 1])
                    {
                        case "MEASURE":
                            if (strKind.StartsWith("Volumenflu"))
                            {
                                textWriter.WriteElementString("Unit", "m³/h");
                                textWriter.WriteElementString("Name", "Flow");
                                strPrecision = "0.01";
                            }
                            else if (strKind == "Wärmestrom")
                            {
                                textWriter.WriteElementString("Unit", "kW");
                                textWriter.WriteElementString("Name", "Flow");
                                strPrecision = "0.01";
                            }
                            else
                            {
                                textWriter.WriteElementString("Unit", "m³/h");
                                textWriter.WriteElementString("Name", strKind);
                                strPrecision = "0.01";
                            }
                            break;
                        case "SSPEED":
                            textWriter.WriteElementString("Unit", "m/s");
                            textWriter.WriteElementString("Name", Columns[i + 1]);
                            strPrecision = "0.1";
                            break;
                        case "AMP":
                            textWriter.WriteElementString("Unit", "%");
                            textWriter.WriteElementString("Name", Columns[i + 1]);
                            strPrecision = "1";
                            break;
                        case "T1":
                        case "T1(FIX)":
                            textWriter.WriteElementString("Unit", "°C");
                            textWriter.WriteElementString("Name", "VoSy");
                            strPrecision = "0.1";
                            break;
                        case "T2":
                        case "T2(FIX)":
                            textWriter.WriteElementString("Unit", "°C");
                            textWriter.WriteElementString("Name", "RuSy");
                            strPrecision = "0.1";
                            break;
                        default:
                            textWriter.WriteElementString("Unit", string.Empty);
                            textWriter.WriteElementString("Name", Columns[i + 1] );
                            strPrecision = "0.01";
                            break;
                    }
                }
                textWriter.WriteElementString("Precision", strPrecision);
                textWriter.WriteEndElement();
            }
            //Export measurement data
            string[] strLastColumns = new string[iColumns];
            for (int i = 0; i < iColumns; i++)
                strLastColumns[i] = "-";

            int iCount = 1;
            // Rows start just after the header line and end at the first blank line or \END line.
            for (int i = iIndexDataLine + 1; i < strData.Length; i++)
            {
                if (strData[i].Trim().Length == 0 || strData[i].StartsWith("\\END"))
                    break;

                // Skipped rows do not advance iCount, so they do not shift the timestamps of later
                // rows.
                if (strData[i].StartsWith("B:;"))  //skip not data lines, which indicate empty measurements.
                    continue;

                textWriter.WriteStartElement("M" + (iCount).ToString());
                // Row time is start plus interval times row number minus one; with a 90 s interval
                // the third written row is 180 s after the start.
                DateTime tmeDataTime = protocol.StartTime.AddSeconds((double)(iCycle * (iCount - 1)));
                textWriter.WriteElementString("Time", tmeDataTime.ToString("G", DateTimeFormatInfo.InvariantInfo));

                string[] strDatas = strData[i].Split(';');
                // Rows use the same separator fallback as the header: ';' first, tab when no ';'
                // is present.
                if (strDatas.Length == 1)
                {
                    strDatas = (strData[i]).Split('\t');
                }
                for (int j = iUniqueIndex; j < iColumns; j++)
                {
                    // Decimal commas become dots before output.
                    string strValue = strDatas[j + 1].Replace(',', '.').Trim();
                    if (strValue.Contains("?")) //no valid value use the last one
                    {
                        strValue = strLastColumns[j];
                    }
                    else
                    {
                        strLastColumns[j] = strValue;
                    }
                    // An empty value, or a '?' before any valid value in that column, is written
                    // as "-".
                    if (strValue.Length == 0)
                        strValue = "-";
                    textWriter.WriteElementString("Ch" + (j + 1 - iUniqueIndex).ToString(), strValue);
                }
                textWriter.WriteEndElement();
                iCount++;
            }
            textWriter.WriteEndElement();
            textWriter.WriteEndDocument();
            textWriter.Close();
            strXmlRes = sw.ToString();
            sw.Close();
            return strXmlRes;
        }

        /// <summary>
        /// Disconnect runs only on the first call; the base class is disposed even if Disconnect
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!this.disposed)
                    Disconnect();
                this.disposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private int m_iPort;
        private SerialPort m_serialPort;
        /// <summary>
        /// Created signaled; WaitForData resets it before each wait.
        /// </summary>
        private ManualResetEvent m_TransFlag = new ManualResetEvent(true);
        private List<byte> m_ReceiveBuffer;
        private string m_strDataFile;
        /// <summary>
        /// Remaining milliseconds of silence allowed; written by the event thread and the timer
        /// thread.
        /// </summary>
        private int m_iWaitCounter;
        private int m_iTimeout;
        private Protocols m_protocols;
        private bool m_bProtocolIsLoaded;
    }
}
