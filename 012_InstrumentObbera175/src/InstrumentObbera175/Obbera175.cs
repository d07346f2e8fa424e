/*
 * Drives an obbera 175/177 data logger over USB (port 64) or a serial port, with ObberaProtokoll
 * carrying each request and reply through the chosen transport. Connect opens the transport and
 * identifies the logger through WakeUpLogger. It then caches logger header 1, which holds the
 * serial number, memory size and protocol start address, and may rewrite header 2 for the fuel
 * gauge. Later calls rely on that cached header and the connected flag. Protocols lazily lists the
 * one stored protocol, ReadProtocol stops the logger and turns the stored values into XML, and
 * RestartLogger rewrites the protocol header and starts logging again. Writes to the logger's
 * EEPROM are bracketed by SET_EEPROM_LOCK and CLEAR_EEPROM_LOCK.
 */
using System;
using System.IO.Ports;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Xml.Serialization;

using SydaTia;
using SydaTia.Communication;
using SydaTia.Log;

namespace ElnoRex.Obbera175
{
	/// <summary>
	/// Command bytes sent as the first byte of each request; channel header requests add the
	/// channel index as a second byte, and GET_DATA adds a start address and a length.
	/// </summary>
	internal enum OPCode : byte
	{
		GET_IDENT = 66,
		LOGGER_FREIGEBEN = 68,
		STOP_LOGGER = 70,
		SET_RTC = 75,
		GET_RTC = 76,
		SET_EEPROM_LOCK = 80,
		CLEAR_EEPROM_LOCK = 81,
		SET_LOGGERHEADER_1 = 148,
		SET_LOGGERHEADER_2 = 149,
		GET_LOGGERHEADER_1 = 150,
		GET_LOGGERHEADER_2 = 151,
		SET_PROTOKOLLHEADER = 152,
		GET_PROTOKOLLHEADER = 153,
		SET_KANALHEADER = 154,
		GET_KANALHEADER = 155,
		GET_DATA = 156,
	}


    /// <summary>
    /// Implementation of the Interface Device for the obbera 175/177 data loggers
    /// </summary>
	public class Obbera175 : Device
	{		
		/// <summary>
		/// Set once Dispose has run, so a second Dispose does not disconnect again.
		/// </summary>
		private bool disposed = false;

		/// <summary>
		/// Model read from logger header 1 byte 2 during Connect; an unlisted code leaves it as it
		/// was.
		/// </summary>
		private DeviceType m_deviceType = 0;

		private ObberaProtokoll m_obberaProtokoll = null;
		private RS232 m_rs232 = null;
		/// <summary>
		/// Only created for port 64 and disposed by Disconnect.
		/// </summary>
		private FTDIUSB m_usb = null;
		/// <summary>
		/// 64 selects USB; any other value is used as the serial port number.
		/// </summary>
		private int m_iPort = 0;
		private bool m_bConnected = false;
		/// <summary>
		/// Raw logger header 1 kept from Connect; bytes 4..7 give the serial number, 20..23 the
		/// memory length and 24..27 the protocol start address used by later reads and by
		/// RestartLogger.
		/// </summary>
		private byte[] m_LoggerHeader1 = null;
		/// <summary>
		/// Time of the last successful ident, used by WakeUpLogger to decide whether another ident
		/// is needed.
		/// </summary>
		private DateTime m_lastWakeUp = DateTime.MinValue;
		/// <summary>
		/// Forces the next WakeUpLogger call to send an ident even if less than 50 s have passed.
		/// </summary>
		private bool m_bFirstCommunication = true;
		/// <summary>
		/// Guards LoadProtocolInfo so the device is queried only once per connection.
		/// </summary>
		private bool m_bProtocolIsLoaded = false;
		private Protocols m_protocols = null;
		/// <summary>
		/// Byte 22 of logger header 2 as last read in Connect.
		/// </summary>
		private int m_BatteryCapacity = 0;


		/// <summary>
        /// Constructor of Obbera175
        /// </summary>
		/// <param name="iPort">Number of the port (0..127), 64 is USB</param>
        public Obbera175(int iPort)
        {
			m_iPort           = iPort;
			m_bConnected      = false;
            m_obberaProtokoll  = new ObberaProtokoll();
			// Progress reports from the protocol layer are passed on to the base class's handler.
			m_obberaProtokoll.Progress += new ProgressEventHandler(base.OnProgress);
			m_rs232           = null;
			m_usb             = null;
			m_LoggerHeader1   = null;
			m_protocols       = new Protocols(this);
			m_deviceType      = DeviceType.Unknown;

			m_lastWakeUp = DateTime.MinValue;
			m_bFirstCommunication = true;
			m_bProtocolIsLoaded = false;
        }


		/// <summary>
		/// Wakes up the logger if necessary and reads its ident code
		/// </summary>
		/// <returns>Markercode</returns>
		private int WakeUpLogger()
		{
			// Stays 0 when no ident is sent, so callers other than Connect ignore the return
			// value.
			int iReturnCode = 0;
			// An ident is sent on the first call after Connect or once 50 s have passed since the
			// last one; for example, a call 30 s after the previous ident sends nothing and
			// returns 0.
			if ((DateTime.Now - m_lastWakeUp).TotalSeconds >= 50.0 || m_bFirstCommunication)
			{
				// Ident Request
				byte[] ReceivedData = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode.GET_IDENT }, 1);
				// A missing reply gets one more ident attempt before the device is reported as not
				// connected.
				if (ReceivedData == null)
				{
					OnLogMessage(LogType.Error, 501, "WakeUpLogger ReceivedData null (1)");
					// Second Ident try
					ReceivedData = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode.GET_IDENT }, 1);
					if (ReceivedData == null)
						ThrowError(DeviceError.NotConnected);
				}

				byte[] ReturnData = m_obberaProtokoll.ExtractData(ReceivedData);
				if (ReturnData == null)
				{
					OnLogMessage(LogType.Error, 501, "WakeUpLogger ReceivedData null (2)");
					ThrowError(DeviceError.CommunicationError);
				}
				if (ReturnData.Length < 2)
				{
					OnLogMessage(LogType.Error, 502, "WakeUpLogger ReceivedData < 2");
					ThrowError(DeviceError.CommunicationError);
				}
				// The first two payload bytes form the ident code that Connect compares with the
				// 175 and 177 ident values.
				iReturnCode = BitConverter.ToInt16(ReturnData, 0);
				// The timer and flag are only updated after a valid reply, so a failed ident is
				// retried on the next call.
				m_bFirstCommunication = false;
				m_lastWakeUp = DateTime.Now;
			}
			return iReturnCode;
		}
        

		/// <summary>
		/// Connects to the obbera 175/177 logger and reads out the logger headers
		/// </summary>
		public override void Connect()
		{
			// Releases any previous USB handle and clears the cached protocol state before opening
			// again.
			Disconnect();

			if (m_iPort == 64)   // USB
			{
				// Connect on USB
				m_usb = new FTDIUSB(false);
				int nRetVal;
				// Both USB timeouts are 1000 ms, and the USB link stays at this timeout for the
				// whole session.
				m_usb.InitialTimeout = 1000;
				m_usb.ReceiveTimeout = 1000;
				nRetVal = m_usb.OpenSingle(1, 19200);
				if (nRetVal != FTDIUSB.FT_OK)
				{	// Error
					ThrowError(DeviceError.PortInUse);
				}
				m_obberaProtokoll.Transactor = m_usb;
				// Block transfers are switched on only for USB; the serial path leaves this
				// setting as it is.
				m_obberaProtokoll.UseBlocks = true;

				OnLogMessage(LogType.Error, 999, "obbera 175/177 USB connection ");
			}
			else
			{	// RS232
				// The serial port object is a shared instance, and setting its timeout can raise
				// UnauthorizedAccessException, which is mapped to PortInMale.
				m_rs232 = RS232.Instance;

				try
				{
					m_rs232.InitialTimeout = 500;
				}
				catch (System.UnauthorizedAccessException)
				{
					ThrowError(DeviceError.PortInMale);
				}
				m_rs232.ReceiveTimeout = 500;
				m_rs232.Port = m_iPort;

				// The Open result is mapped to device errors; any other code is taken as success.
				switch (m_rs232.Open())
				{
					case (int)RS232.ErrorCode.ComPortInUse: ThrowError(DeviceError.PortInUse); break;
					case (int)RS232.ErrorCode.SystemPortInMale: ThrowError(DeviceError.PortInMale); break;
					default : break;
				}
                m_obberaProtokoll.Transactor = m_rs232;

				OnLogMessage(LogType.Error, 999, "obbera 175/177 RS232 connection ");
			}

			// Set again here so the WakeUpLogger below always sends an ident on a fresh
			// connection.
			m_bFirstCommunication = true;

			// Ident Request
			int nIndentCode = WakeUpLogger();
			// Only the 175 and 177 ident codes are accepted; anything else is reported as an
			// unrecognised device.
			switch (nIndentCode)
			{
				case (int)DeviceType.Ident175	  : break;
				case (int)DeviceType.Ident177     : break;
				default :	ThrowError(DeviceError.DeviceNotRecognized);
							break;
			}

			// process requests
			if (m_iPort != 64)
				m_rs232.ReceiveTimeout = 5000;
			
			// Logger Header 1 Request
			m_LoggerHeader1 = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode.GET_LOGGERHEADER_1 }, 1);
			if (m_LoggerHeader1 == null)
			{
				ThrowError(DeviceError.NotConnected);
			}
			// At least 28 bytes are needed because bytes 24..27 (protocol start address) are read
			// later.
			if (m_LoggerHeader1.Length < 28)
			{
				OnLogMessage(LogType.Error, 999, "Invalid length of logger header 1");
				ThrowError(DeviceError.CommunicationError);
			}
			// Byte 1 must be 1 or 2 before byte 2 is taken as the model code; otherwise the device
			// type is not changed.
			if (m_LoggerHeader1[1] == 1 || m_LoggerHeader1[1] == 2)
			{ // Logger-Marker ok.
				switch(m_LoggerHeader1[2])
				{
					case 1 : m_deviceType = DeviceType.Instr175T1; break;
					case 2 : m_deviceType = DeviceType.Instr175T2; break;
					case 3 : m_deviceType = DeviceType.Instr175T3; break;
					case 4 : m_deviceType = DeviceType.Instr175H1; break;
					case 5 : m_deviceType = DeviceType.Instr175H2; break;
					case 6 : m_deviceType = DeviceType.Instr175S1; break;
					case 7 : m_deviceType = DeviceType.Instr177T1; break;
					case 8 : m_deviceType = DeviceType.Instr177T2; break;
					case 9 : m_deviceType = DeviceType.Instr177T3; break;
					case 10: m_deviceType = DeviceType.Instr177T4; break;
					case 11: m_deviceType = DeviceType.Instr177H1; break;
					case 12: m_deviceType = DeviceType.Instr175S2; break;
					case 13: m_deviceType = DeviceType.Instr177Solar; break;
				}
			} 

			// Repeats until header 2 byte 22 is not 200; after the rewrite below sets that byte to
			// 0x64, the next read normally leaves the loop.
			while (true)
			{
				byte[] ReturnData = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode.GET_LOGGERHEADER_2 }, 1);
				if (ReturnData == null)
				{
					OnLogMessage(LogType.Error, 999, "Error reading logger header 2");
					ThrowError(DeviceError.NotConnected);
				}
				// At least 24 bytes are needed because bytes up to 23 are read and rewritten
				// below.
				if (ReturnData.Length < 24)
				{
					OnLogMessage(LogType.Error, 999, "Invalid length of logger header 2");
					ThrowError(DeviceError.CommunicationError);
				}
				m_BatteryCapacity = ReturnData[22];  // 200 is a special value for fuel gauge
				if (m_BatteryCapacity != 200)
					break;

				// Enable fuel gauge
				OnLogMessage(LogType.Error, 100, "New battery handling for obbera 175/177");

				// Fuel gauge enable
				DateTime TimeReference = new DateTime(1980, 1, 1, 0, 0, 0);
				// Seconds since 1980-01-01, stored little-endian in bytes 4..7; for example,
				// 0x12345678 becomes 78 56 34 12.
				TimeSpan DiffTime = (DateTime.Now.ToUniversalTime() - TimeReference);
				Int32 nDiffTime = (Int32)DiffTime.TotalSeconds;

				ReturnData[4] = (byte)(nDiffTime % 256);
				ReturnData[5] = (byte)((nDiffTime >> 8) % 256);
				ReturnData[6] = (byte)((nDiffTime >> 16) % 256);
				ReturnData[7] = (byte)((nDiffTime >> 24) % 256);

				ReturnData[12] = 0x00;	// Fuel Gauge BC58
				ReturnData[13] = 0x00;

				ReturnData[14] = 0x80;	// Reference Voltage
				ReturnData[15] = 0x3f;

				ReturnData[16] = 0x00;	// Use fixed temperature
				ReturnData[17] = 0x00;

				ReturnData[18] = 0x00;	// Fixed temperature
				ReturnData[19] = 0x00;

				ReturnData[22] = 0x64;	// Fuel Gauge type
				ReturnData[23] = 0x01;

				// Lock command failures are ignored so the header write is still attempted.
				try
				{
					SingleCommand((byte)OPCode.SET_EEPROM_LOCK);
				}
				catch { }
				try
				{
					// The opcode is sent alone and the whole modified header follows as a second
					// transfer.
					SingleCommand((byte)OPCode.SET_LOGGERHEADER_2);
					m_obberaProtokoll.TransceiveData(ReturnData, ReturnData.Length);
				}
				catch
				{
					OnLogMessage(LogType.Error, 999, "Error writing logger header 2");
					try
					{
						SingleCommand((byte)OPCode.CLEAR_EEPROM_LOCK);
					}
					catch { }
					throw;
				}
				try
				{
					SingleCommand((byte)OPCode.CLEAR_EEPROM_LOCK);
				}
				catch { }

				// Also sets the logger clock to the PC time right after the new header 2 is
				// written.
				SynchronizeTime();		// Send Fuel Gauge data to logger
			}


			// Load Protocol info!
			m_protocols.Clear();
			m_bProtocolIsLoaded = false;

			// Set last, so a failure anywhere above leaves the device marked as not connected.
			m_bConnected = true;
		}


		/// <summary>
		/// Disconnects from the instrument
		/// </summary>
		public override void Disconnect()
		{
			// Only the USB handle is released here; the serial port object is left as it is.
			if (m_usb != null)
			{
				m_usb.Dispose();
				m_usb = null;
			}
			m_protocols.Clear();
			m_bProtocolIsLoaded = false;
			m_bConnected = false;
		}


		/// <summary>
		/// Writes a buffer to the log as two-digit uppercase hex; for example, {0x0A, 0xFF} gives
		/// "Buffer 0A FF ".
		/// </summary>
		private void DumpBuffer(byte[] buffer)
		{
			if (buffer == null)
			{
				OnLogMessage(LogType.Error, 999, "Buffer is null");
				return;
			}
			string strBuf = "Buffer ";
			for (int i = 0; i < buffer.Length; i++)
			{
				strBuf += buffer[i].ToString("X02") + " ";
			}
			OnLogMessage(LogType.Error, 999, strBuf);
		}
        


		#region override abstract properties of Device

		/// <summary>
		/// Instrument serial number
		/// </summary>
		public override string SerialNumber	// read only 
		{
			get 
			{
				if (!m_bConnected || m_LoggerHeader1 == null)
					ThrowError(DeviceError.NotConnected);

				// Int32 at offset 4 of the cached header 1, turned into decimal text.
				int iSerialNr = BitConverter.ToInt32(m_LoggerHeader1, 4);

				// SeralNr is an Int32 in the instrument
				// SerialNr is a string in our Instrument API
				string strSerialNr = iSerialNr.ToString();

				// Add leading 0
				return strSerialNr.PadLeft(8, '0');
			} 
		}
		

		/// <summary>
		/// Device Type
		/// </summary>
		public override DeviceType DeviceType // read only 
		{ 
			get 
			{ 
				return m_deviceType; 
			} 
		}


		/// <summary>
		/// Channels names
		/// </summary>
		public string[] Channels // read and write function
		{  
			get
			{	// read function
				// Refreshes the link if it has been idle for 50 s before the headers are read.
				WakeUpLogger();
				byte[] ReturnData = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode.GET_PROTOKOLLHEADER }, 1);
				if (ReturnData == null)
				{
					ThrowError(DeviceError.NotConnected, "GET_PROTOKOLLHEADER");
				}
				if (ReturnData.Length < 15)
				{
					ThrowError(DeviceError.CommunicationError, "GET_PROTOKOLLHEADER");
				}

				// The channel count comes from protocol header byte 14, so the array length
				// follows the device and not any earlier setting.
				int numChannels = ReturnData[14];			// byte 14: number of Channels
				string[] names = new string[numChannels];	// array of strings with the length of numChannels

				for (int i=0; i<numChannels; i++)
				{
					byte[] SendBuf = new byte[2];
					SendBuf[0] = (byte)OPCode.GET_KANALHEADER;
					SendBuf[1] = (byte)i;

					ReturnData = m_obberaProtokoll.TransceiveData(SendBuf, 2);
					if (ReturnData == null)
					{
						ThrowError(DeviceError.NotConnected, "GET_KANALHEADER");
					}
					if (ReturnData.Length < 17)
					{
						ThrowError(DeviceError.CommunicationError, "GET_KANALHEADER");
					}
					// Bytes 0..15 hold the name; zeroing byte 16 ends the string before the
					// decoder reads the following header fields.
					ReturnData[16] = 0x00;
					names[i] = Codepage.CP437ToString(ReturnData).Trim();
				}

				return names;
			}
			set
			{	// write function

				WakeUpLogger();
				byte[] ReturnData = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode.GET_PROTOKOLLHEADER }, 1);
				if (ReturnData == null)
				{
					ThrowError(DeviceError.NotConnected, "GET_PROTOKOLLHEADER");
				}
				if (ReturnData.Length < 15)
				{
					ThrowError(DeviceError.CommunicationError, "GET_PROTOKOLLHEADER");
				}

				int numChannels = ReturnData[14];			// byte 14: number of Channels
				
				// Only channels with a matching entry in value are rewritten; extra names are
				// ignored and channels beyond the array keep their names.
				for (int i=0; i<numChannels; i++)
				{
					if (value.Length > i)
					{
						byte[] SendBuf = new byte[2];
						SendBuf[0] = (byte)OPCode.GET_KANALHEADER;
						SendBuf[1] = (byte)i;
						// The current channel header is read first so every field except the name
						// is written back unchanged.
						ReturnData = m_obberaProtokoll.TransceiveData(SendBuf, 2);
						if (ReturnData == null)
						{
							ThrowError(DeviceError.NotConnected, "GET_KANALHEADER");
						}
								
						if (ReturnData.Length < 17)
						{
							ThrowError(DeviceError.CommunicationError, "GET_KANALHEADER");
						}

						// Set new name
						byte[] nameBuf = Codepage.StringToCP437(value[i]);
						// Names are cut to 16 bytes, and the zero after them goes at index 16 at
						// most, which the 17-byte length check keeps inside the buffer.
						int iVisibleLands = nameBuf.Length;
						if (iVisibleLands > 16) 
							iVisibleLands = 16;
						for (int iNameCount=0; iNameCount<iVisibleLands; iNameCount++)
						{
							ReturnData[iNameCount] = nameBuf[iNameCount];
						}
						ReturnData[iVisibleLands] = 0x00;

						// enable eeprom write access
						try
						{
							SingleCommand((byte)OPCode.SET_EEPROM_LOCK);
						}
						catch { }
							
						// set channel header
						SendBuf[0] = (byte)OPCode.SET_KANALHEADER;
						SendBuf[1] = (byte)i;
						m_obberaProtokoll.TransceiveData(SendBuf, 2);
						m_obberaProtokoll.TransceiveData(ReturnData, ReturnData.Length);

						// Close EEPROM write access
						try
						{
							SingleCommand((byte)OPCode.CLEAR_EEPROM_LOCK);
						}
						catch { }
					}
				}
			}
		}


		/// <summary>
		/// Detailed Battery Level
		/// </summary>
        public override int BatteryCapacity
        {
            get { return m_BatteryCapacity; }
        }


        /// <summary>
		/// Writes the computer's system time to the device clock
		/// </summary>
		public override void SynchronizeTime()
		{
			// Uses the DateTime setter, so the PC's local time is converted to UTC seconds since
			// 1980.
			DateTime = DateTime.Now;
		}


		/// <summary>
		/// Time property
		/// </summary>
		public override DateTime DateTime
		{
			set 
			{
				DateTime TimeReference = new DateTime(1980, 1, 1, 0, 0, 0);
				// Seconds since 1980-01-01 UTC; for example, 2000-01-01 00:00 UTC gives 7305 days
				// × 86400 = 631152000.
				TimeSpan DiffTime = (value.ToUniversalTime() - TimeReference);
				Int32 nDiffTime = (Int32)DiffTime.TotalSeconds;

				// The frame is opcode, a zero byte, then the four seconds bytes least significant
				// first.
				byte[] SendBuf = new byte[6];
				SendBuf[0] = (byte)OPCode.SET_RTC;
				SendBuf[1] = 0x00;

				SendBuf[2] = (byte)(nDiffTime % 256);
				SendBuf[3] = (byte)((nDiffTime >> 8) % 256);
				SendBuf[4] = (byte)((nDiffTime >> 16) % 256);
				SendBuf[5] = (byte)((nDiffTime >> 24) % 256);

				byte[] reply = m_obberaProtokoll.TransceiveData(SendBuf, 6);

				// The clock counts as set only if a payload can be taken from the reply.
				byte[] ReturnData = m_obberaProtokoll.ExtractData(reply);
				if (ReturnData == null)
				{
					OnLogMessage(LogType.Error, 503, "SynchronizeTime ReturnData null");
					ThrowError(DeviceError.CommunicationError);
				}
			}
		}


		/// <summary>
		/// Protocols stored in the device
		/// </summary>
		public override Protocols Protocols	// read only
		{
			get 
			{ 
				// Loads the list on first access after Connect; later calls return the cached
				// collection.
				LoadProtocolInfo();
				return m_protocols; 
			} 
		}

		#endregion


		/// <summary>
		/// Retrieves protocol info from instrument.
		/// </summary>
		private void LoadProtocolInfo()
		{
			if (m_bProtocolIsLoaded)
				return;

			// Assert connected
			if (!m_bConnected)
				ThrowError(DeviceError.NotConnected);

			WakeUpLogger();
			// The flag is set before the request, so if anything below fails later calls return at
			// once until Connect or Disconnect clears it.
			m_bProtocolIsLoaded = true;

			// Protocol Header Request
			byte[] ReturnData = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode.GET_PROTOKOLLHEADER }, 1);
			if (ReturnData == null)
			{
				OnLogMessage(LogType.Error, 999, "LoadProtocolInfo: get_protokollheader");
				ThrowError(DeviceError.NotConnected);
			}
			// At least 22 bytes are needed because the end address lies in bytes 18..21.
			if (ReturnData.Length < 22)
			{
				OnLogMessage(LogType.Error, 999, "LoadProtocolInfo: invalid protokollheader length");
				ThrowError(DeviceError.CommunicationError);
			}

			DateTime StartTimeStamp = SecondsToDateTime(BitConverter.ToInt32(ReturnData, 0));
			// Header bytes 4..7 give the cycle in seconds, turned into milliseconds here.
			long lCycle = 1000 * BitConverter.ToInt32(ReturnData, 4);
			int NumChannels = ReturnData[14];
			// The start address comes from logger header 1 read at Connect, and the current end
			// address comes from the protocol header.
			int iProtocolStartAdress = BitConverter.ToInt32(m_LoggerHeader1, 24);
			int iProtocolEndAdress   = BitConverter.ToInt32(ReturnData, 18);

			// Calculate number of stored values
			int iNumberOfValues = 0;
			// Each sample stores a 2-byte value per channel; for example, start 4096, end 5632 and
			// 3 channels give 1536 / 6 = 256 values.
			if (NumChannels > 0 && iProtocolEndAdress > iProtocolStartAdress)
				iNumberOfValues = (iProtocolEndAdress - iProtocolStartAdress) / (2 * NumChannels);
			if (iNumberOfValues == 0)
			{
				// No values stored
				// Then: -> no protocol in device available!
				OnLogMessage(LogType.Error, 999, "LoadProtocolInfo: no protocols in device");
				return;
            }

			// Calculate end time stamp
			TimeSpan elapsed = new TimeSpan((iNumberOfValues - 1) * lCycle * TimeSpan.TicksPerMillisecond);
			DateTime EndTimeStamp = StartTimeStamp + elapsed;
			
			// Create at new protocol info
			LocationDescr location = new LocationDescr();
			location.strFolder   = String.Empty;
			location.strLocation = "NONAME";
            // The protocol's ID is the start address, which ReadProtocol compares later to confirm
            // it is reading the same protocol.
            m_protocols.Add(location, StartTimeStamp, EndTimeStamp, m_deviceType, 0, iProtocolStartAdress, 0, String.Empty);
		}


        /// <summary>
        /// Read protocol
        /// </summary>
        /// <param name="protocol">protocol to be read</param>
		/// <returns>protocol in xml format</returns>
        public override string ReadProtocol(Protocol protocol)
        {
			string strLabel = String.Empty;

            // Assert connected
			if (!m_bConnected)
				 ThrowError(DeviceError.NotConnected);

			WakeUpLogger();
			
			// necessary for protocol down-loading
			StopLogger();

			// buffer string where xml protocol text is stored
			StringWriter strBuf = new StringWriter();

			// create an xmlwriter that outputs to a memory stream 
			XmlTextWriter xmlWriter = new XmlTextWriter(strBuf);	

			// specify some formatting options
			xmlWriter.Formatting = Formatting.Indented;

			// start the memory stream xml protocol
			xmlWriter.WriteStartDocument();
                      
			xmlWriter.WriteStartElement("MeasProtocol");

			// Device types without a case, and the four explicit empty cases, write no Instrument
			// element.
			switch(DeviceType)
			{
				case DeviceType.Instr175H1:    xmlWriter.WriteElementString("Instrument", "obbera 175-H1"); break;
				case DeviceType.Instr175H2:    xmlWriter.WriteElementString("Instrument", "obbera 175-H2"); break;
				case DeviceType.Instr175S1:    xmlWriter.WriteElementString("Instrument", "obbera 175-S1"); break;
				case DeviceType.Instr175S2:    xmlWriter.WriteElementString("Instrument", "obbera 175-S2"); break;
				case DeviceType.Instr175T1:    xmlWriter.WriteElementString("Instrument", "obbera 175-T1"); break;
				case DeviceType.Instr175T2:    xmlWriter.WriteElementString("Instrument", "obbera 175-T2"); break;
				case DeviceType.Instr175T3:    xmlWriter.WriteElementString("Instrument", "obbera 175-T3"); break;
				case DeviceType.Instr177H1:    xmlWriter.WriteElementString("Instrument", "obbera 177-H1"); break;
				case DeviceType.Instr177T1:    xmlWriter.WriteElementString("Instrument", "obbera 177-T1"); break;
				case DeviceType.Instr177T2:    xmlWriter.WriteElementString("Instrument", "obbera 177-T2"); break;
				case DeviceType.Instr177T3:    xmlWriter.WriteElementString("Instrument", "obbera 177-T3"); break;
				case DeviceType.Instr177T4:    xmlWriter.WriteElementString("Instrument", "obbera 177-T4"); break;
				case DeviceType.Instr177Solar: xmlWriter.WriteElementString("Instrument", "obbera 177-SOLAR"); break;
                case DeviceType.Instr175LAB: break;
                case DeviceType.Instr177BAT: break;
                case DeviceType.possBatHorme: break;
                case DeviceType.possBatWarenkorb: break;
			}
			xmlWriter.WriteElementString("SerialNumber", SerialNumber);

			// Protocol Header Request
			byte[] ReturnData = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode.GET_PROTOKOLLHEADER }, 1);
			if (ReturnData == null)
			{
				ThrowError(DeviceError.NotConnected);
			}
			if (ReturnData.Length < 22)
			{
				OnLogMessage(LogType.Error, 504, "ReadProtocol invalid protokollheader length");
				ThrowError(DeviceError.CommunicationError);
			}

			DateTime StartTimeStamp = SecondsToDateTime(BitConverter.ToInt32(ReturnData, 0));
			long lCycle = 1000 * BitConverter.ToInt32(ReturnData, 4);
			int NumChannels = ReturnData[14];
			bool[] bChannelUsed = new bool[NumChannels];
			int NumChannelsUsed = 0;

			// Determine selected channels
			for (int i=0; i<NumChannels; i++)
			{
				byte[] SendBuf = new byte[2];
				SendBuf[0] = (byte)OPCode.GET_KANALHEADER;
				SendBuf[1] = (byte)i;

				byte[] ChannelHeader = m_obberaProtokoll.TransceiveData(SendBuf, 2);
				if (ChannelHeader == null)
				{
					ThrowError(DeviceError.NotConnected);
				}
				if (ChannelHeader.Length < 17)
				{
					OnLogMessage(LogType.Error, 504, "ReadProtocol invalid kanalheader length");
					ThrowError(DeviceError.CommunicationError);
				}
				ChannelHeader[16] = 0x00;
				string strName = Codepage.CP437ToString(ChannelHeader).Trim();
				// A channel counts as used when its trimmed name is not empty, and only used
				// channels appear in the XML.
				if (strName.Length > 0)
				{
					bChannelUsed[i] = true;
					NumChannelsUsed++;
				}
				else
					bChannelUsed[i] = false;
			}

			int iProtocolStartAdress = BitConverter.ToInt32(m_LoggerHeader1, 24);
			int iProtocolEndAdress = BitConverter.ToInt32(ReturnData, 18);
			// A zero channel count or an end address below the start is reported as a
			// communication error before any division.
			if (NumChannels == 0 || iProtocolEndAdress < iProtocolStartAdress)
			{
				OnLogMessage(LogType.Error, 504, "ReadProtocol invalid protokollheader");
				ThrowError(DeviceError.CommunicationError);
			}
			int iNumberOfValues = (iProtocolEndAdress - iProtocolStartAdress) / (2 * NumChannels);
			// With no values and no named channels the writers are closed and null is returned
			// instead of XML.
			if (iNumberOfValues == 0 && NumChannelsUsed == 0)
			{
				xmlWriter.Close();
				strBuf.Close();
				OnLogMessage(LogType.Error, 998, "no values stored (2)");
				return null;
			}

			// Calculate end time stamp
			TimeSpan elapsed = new TimeSpan((iNumberOfValues - 1) * lCycle * TimeSpan.TicksPerMillisecond);
			DateTime EndTimeStamp = StartTimeStamp + elapsed;

			// The caller's protocol must have the same start address and start time as the
			// device's current one; otherwise null is returned.
			if (iProtocolStartAdress != (int)protocol.ID || StartTimeStamp != protocol.StartTime)
			{
				xmlWriter.Close();
				strBuf.Close();
				OnLogMessage(LogType.Error, 997, "incorrect protocol");
				return null;
			}

			xmlWriter.WriteElementString("Channels", NumChannelsUsed.ToString());
			xmlWriter.WriteElementString("Values", iNumberOfValues.ToString());
			xmlWriter.WriteElementString("Cycle", lCycle.ToString());
			xmlWriter.WriteElementString("StartTime", StartTimeStamp.ToString("G", DateTimeFormatInfo.InvariantInfo));
			xmlWriter.WriteElementString("EndTime", EndTimeStamp.ToString("G", DateTimeFormatInfo.InvariantInfo));

			// Only used channels
			double[] factor = new double[NumChannels];
			int[] DecPlaces = new int[NumChannels];
			
			int iCountChUsed = 0;
			for (int i=0; i<NumChannels; i++)
			{
				if (bChannelUsed[i])
				{
					iCountChUsed++;
					xmlWriter.WriteStartElement("ChannelInfo" + iCountChUsed.ToString());
					byte[] SendBuf = new byte[2];
					SendBuf[0] = (byte)OPCode.GET_KANALHEADER;
					SendBuf[1] = (byte)i;

					ReturnData = m_obberaProtokoll.TransceiveData(SendBuf, 2);
					if (ReturnData == null)
					{
						ThrowError(DeviceError.NotConnected);
					}
					// This second channel header read needs 22 bytes, because the sensor type,
					// unit and precision bytes 19..21 are used.
					if (ReturnData.Length < 22)
					{
						OnLogMessage(LogType.Error, 504, "ReadProtocol invalid kanalheader length");
						ThrowError(DeviceError.CommunicationError);
					}
					ReturnData[16] = 0x00;
					string strName = Codepage.CP437ToString(ReturnData).Trim();

					xmlWriter.WriteElementString("Unit", Unit.GetText(ReturnData[20]));
					xmlWriter.WriteElementString("SensorType", ReturnData[19].ToString());
					xmlWriter.WriteElementString("Name", strName);

					if (iCountChUsed == 1)
						strLabel = strName;
					else
						strLabel += "," + strName;

					DecPlaces[i] = ReturnData[21];
					// Byte 21 above 128 is a negative power of ten, so 254 gives factor 0.01 and
					// two decimals; otherwise it is a positive power, so 1 gives factor 10, and
					// DecPlaces then holds that integer multiplier instead of a decimal count.
					if (DecPlaces[i] > 128)
					{
						factor[i] = Math.Pow(10.0, DecPlaces[i] - 256);
						DecPlaces[i] = 256 - DecPlaces[i];
					}
					else
					{
						factor[i] = Math.Pow(10.0, DecPlaces[i]);
						DecPlaces[i] = (int)(factor[i] + 0.5);
					}
					xmlWriter.WriteElementString("Precision", factor[i].ToString(NumberFormatInfo.InvariantInfo));
					xmlWriter.WriteEndElement();
				}
			}

			// The data read asks for the whole range between start and end address in one request.
			int iLength = iProtocolEndAdress - iProtocolStartAdress;
			// The frame is opcode, a zero byte, the start address and the length, each least
			// significant byte first.
			byte[] SendBuf2 = new byte[10];
			SendBuf2[0] = (byte)OPCode.GET_DATA;
			SendBuf2[1] = 0x00;
			SendBuf2[2] = (byte)(iProtocolStartAdress % 256);
			SendBuf2[3] = (byte)((iProtocolStartAdress >> 8) % 256);
			SendBuf2[4] = (byte)((iProtocolStartAdress >> 16) % 256);
			SendBuf2[5] = (byte)((iProtocolStartAdress >> 24) % 256);
			SendBuf2[6] = (byte)(iLength % 256);
			SendBuf2[7] = (byte)((iLength >> 8) % 256);
			SendBuf2[8] = (byte)((iLength >> 16) % 256);
			SendBuf2[9] = (byte)((iLength >> 24) % 256);
			byte[] ValueData = m_obberaProtokoll.TransceiveData(SendBuf2, 10);
			// The reply must be exactly the requested length, so later offset reads stay inside
			// the buffer.
			if (ValueData == null || iLength != (ValueData.Length))
			{
				OnLogMessage(LogType.Error, 504, "ReadAllProtocols invalid data length");
				ThrowError(DeviceError.CommunicationError);
			}

			for (int i=0; i<iNumberOfValues; i++)
			{
				int iValueCount = i + 1;
				xmlWriter.WriteStartElement("M" + iValueCount.ToString());
				// Each sample time is the start plus i cycles, matching the end time computed
				// above.
				TimeSpan elapsed2 = new TimeSpan(i * lCycle * TimeSpan.TicksPerMillisecond);
				DateTime TimeLoop = StartTimeStamp + elapsed2;

				xmlWriter.WriteElementString("Time", TimeLoop.ToString("G", DateTimeFormatInfo.InvariantInfo));

				int iChannelCountUsed = 0;
				for (int j=0; j<NumChannels; j++)
				{
					if (bChannelUsed[j])
					{
						iChannelCountUsed++;
						// Values are interleaved by channel; with 3 channels, sample 2 of channel
						// 1 is at 2 × (2 × 3 + 1) = 14.
						int int16Val = BitConverter.ToInt16(ValueData, 2 * (i * NumChannels + j));
						
						// A raw value of -32764 is written as "-" instead of a number.
						if (int16Val == -32764)
						{
							xmlWriter.WriteElementString("Ch" + iChannelCountUsed.ToString(), "-");
						}
						else if (factor[j] >= 1)
						{
							// With a whole-number factor the raw value is multiplied by the
							// integer multiplier, so raw 42 with byte 1 is written as 420.
							int16Val *= DecPlaces[j];
							xmlWriter.WriteElementString("Ch" + iChannelCountUsed.ToString(), int16Val.ToString());
						}
						else
						{
							// With a fractional factor the value is scaled and formatted with that
							// many decimals, so raw 2345 with byte 254 is written as "23.45".
							double dVal = factor[j] * int16Val;

							xmlWriter.WriteElementString("Ch" + iChannelCountUsed.ToString(),	dVal.ToString("F" + DecPlaces[j].ToString(), NumberFormatInfo.InvariantInfo));
						}
					}
				}
				xmlWriter.WriteEndElement();
			}


            xmlWriter.WriteEndElement();
            
			// end the main document element
			xmlWriter.WriteEndDocument();
			
			// close xml package
			xmlWriter.Close();

			// store protocol string
			string strProtocol = strBuf.ToString();
			
			// close string writer
			strBuf.Close();

			// Raises the protocol event with the comma-joined channel names as the label,
			// alongside the returned XML.
			OnProtocol(strLabel, StartTimeStamp, EndTimeStamp, NumChannels, (int)DeviceType.Ident175, strProtocol);

			return strProtocol;

		}


		/// <summary>
		/// Stop Logger
		/// </summary>
		private void StopLogger()
		{
			WakeUpLogger();
			
			// Send command for Stopping the logger
			byte[] reply = m_obberaProtokoll.TransceiveData(new byte[2] { (byte)OPCode.STOP_LOGGER, 0x00 }, 2);
			if (reply == null)
            {
				OnLogMessage(LogType.Error, 505, "StopLogger StopResponse null");
				ThrowError(DeviceError.CommunicationError);
			}
			byte[] StopData = m_obberaProtokoll.ExtractData(reply);
			if (StopData == null)
			{
				OnLogMessage(LogType.Error, 506, "StopLOgger StopData null");
				ThrowError(DeviceError.CommunicationError);
			}
		}


        /// <summary>
        /// Restarts the logger with a new log rate
        /// </summary>
		/// <param name="iLograte">log rate</param>
        public void RestartLogger(int iLograte)
        {
			// Log rates below 10 are rejected before anything is sent.
			if (iLograte < 10)
			{
				ThrowError(DeviceError.ProtocolParameterInvalid);
			}

			// Assert connected
			if (!m_bConnected)
				ThrowError(DeviceError.NotConnected);

			WakeUpLogger();

			// Protocol Header Request
			byte[] ReturnData = m_obberaProtokoll.TransceiveData(new byte[1] { (byte)OPCode.GET_PROTOKOLLHEADER }, 1);
			if (ReturnData == null)
			{
				ThrowError(DeviceError.NotConnected);
			}
			// The header is written back as 40 bytes, so a shorter read is rejected.
			if (ReturnData.Length < 40)
			{
				OnLogMessage(LogType.Error, 999, "RestartLogger invalid protokollheader length");
				ThrowError(DeviceError.CommunicationError);
			}
			// Start-Time 
			DateTime TimeReference = new DateTime(1980, 1, 1, 0, 0, 0);
			TimeSpan DiffTime = (DateTime.Now.ToUniversalTime() - TimeReference);
			Int32 nDiffTime = (Int32)DiffTime.TotalSeconds;
			// The new start time is the current UTC time in seconds since 1980, stored
			// little-endian in bytes 0..3.
			ReturnData[0] = (byte)(nDiffTime % 256);
			ReturnData[1] = (byte)((nDiffTime >> 8) % 256);
			ReturnData[2] = (byte)((nDiffTime >> 16) % 256);
			ReturnData[3] = (byte)((nDiffTime >> 24) % 256);

			// set new log rate
			ReturnData[4] = (byte)(iLograte % 256);
			ReturnData[5] = (byte)((iLograte >> 8) % 256);
			ReturnData[6] = (byte)((iLograte >> 16) % 256);
			ReturnData[7] = (byte)((iLograte >> 24) % 256);

			// Clear alarm flags
			ReturnData[12] = 0x01;
			ReturnData[13] = 0x00;

			ReturnData[15] = 0x00;	

			// Clear memory full flag
			ReturnData[17] = 0x00;

            // columns of header 1
            ReturnData[38] = 0x00;

			// Logger header 1 data
			ReturnData[18] = m_LoggerHeader1[24];   // ProtoKoll Start Adresse
			ReturnData[19] = m_LoggerHeader1[25];
			ReturnData[20] = m_LoggerHeader1[26];
			ReturnData[21] = m_LoggerHeader1[27];

            // protocoll end adress
			int iStart = BitConverter.ToInt32(m_LoggerHeader1, 24);
			int iMaxlen = BitConverter.ToInt32(m_LoggerHeader1, 20);
			// End address = start + memory length from header 1 bytes 20..23; for example, 4096 +
			// 28672 = 32768 is written as 00 80 00 00.
			int iEnd = iStart + iMaxlen;

			ReturnData[22] = (byte)(iEnd & 0xff);   // end adress of protocol header segment
			ReturnData[23] = (byte)((iEnd>>8) & 0xff);
			ReturnData[24] = (byte)((iEnd>>16) & 0xff);
			ReturnData[25] = (byte)((iEnd>>24) & 0xff);

			// fixed data: the values from the original logger are kept

            // columns of header 2
            ReturnData[39] &= 0xFD; // mask out bit 1 as it is not defined yet.

			// Enable eeprom write access
			try
			{
				SingleCommand((byte)OPCode.SET_EEPROM_LOCK);
			}
			catch { }

			// Set protocol header with the new log rate
			try
			{
				SingleCommand((byte)OPCode.SET_PROTOKOLLHEADER);
				// Like the other header writes, the opcode goes first and the 40-byte header
				// follows as a separate transfer.
				if (m_obberaProtokoll.TransceiveData(ReturnData, 40) == null)
					ThrowError(DeviceError.CommunicationError);
			}
			catch
			{
				OnLogMessage(LogType.Error, 999, "Error writing protocol header");
				try
				{
					SingleCommand((byte)OPCode.CLEAR_EEPROM_LOCK);
				}
				catch { }
				throw;
			}

			// Close EEPROM write access
			try
			{
				SingleCommand((byte)OPCode.CLEAR_EEPROM_LOCK);
			}
			catch { }

			// Start logger
			try
			{
				// Logging starts only after the new header has been written and the EEPROM closed.
				SingleCommand((byte)OPCode.LOGGER_FREIGEBEN);
			}
			catch
			{
				OnLogMessage(LogType.Error, 999, "Error starting logger");
				throw;
			}
		}


		/// <summary>
		/// Sends a one-byte command and reports a communication error unless a reply arrives and a
		/// payload can be taken from it.
		/// </summary>
		private void SingleCommand(byte iOpCode)
		{
			byte[] reply = m_obberaProtokoll.TransceiveData(new byte[1] { iOpCode }, 1);
			if (reply == null)
			{
				OnLogMessage(LogType.Error, 507, "SingleCommand ReturnCode null. Command " + iOpCode.ToString());
				ThrowError(DeviceError.CommunicationError);
			}

			byte[] ReturnDataProt2 = m_obberaProtokoll.ExtractData(reply);
			if (ReturnDataProt2 == null)
			{
				OnLogMessage(LogType.Error, 508, "SingleCommand ReturnData null. Command " + iOpCode.ToString());
				ThrowError(DeviceError.CommunicationError);
			}
		}


		#region helper functions

		/// <summary>
		/// Converts seconds since 1980-01-01 (UTC) to local time
		/// </summary>
		/// <param name="iSeconds">seconds</param>
		/// <returns>DateTime class</returns>
		private DateTime SecondsToDateTime(Int32 iSeconds)
		{
			DateTime TimeReference = new DateTime(1980, 1, 1, 0, 0, 0);
			// Converts logger seconds back to a date; the 1980 reference has unspecified kind,
			// which ToLocalTime treats as UTC.
			TimeSpan DiffTime = new TimeSpan(TimeSpan.TicksPerSecond * iSeconds);
			return (TimeReference + DiffTime).ToLocalTime();
		}

		#endregion


		#region Dispose methods
		/// <summary>
		/// Disconnects once, and the finally block makes sure base disposal runs even if Disconnect
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!this.disposed)
				{
					// free your own resources
					Disconnect();
				}
				this.disposed = true;
			}
			finally
			{
				// dispose the base class's resources
				base.Dispose(disposing);
			}
		}
		#endregion

	#region Callbacks

		// USB transfer callback
		private void OnTransceived(object sender, TransceiveEventArgs e)
		{
			// Passes the transfer message to the log under code 940.
			OnLogMessage(LogType.Error, 940, e.Message);
		}

		#endregion	

	}  // class Obbera175

}  // namespace Obbera175
