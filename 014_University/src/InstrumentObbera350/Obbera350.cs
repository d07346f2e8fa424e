/*
 * Drives a family of measuring instruments reached over USB, several CAN adapters, RS232 or
 * Bluetooth, and exposes them through the Device base class. Connect opens the chosen transport,
 * identifies the unit and records every attached box in m_messboxes. Afterwards most members set
 * CanID first: it addresses the box on the bus and reloads the cached device type, codepage,
 * Unicode and multi-program flags from that box's Messbox entry. Requests go through SimpleCANGet
 * and SimpleCANPut, which try twice and log timing, and nearly all public members take lock(this)
 * and check m_bConnected first. Stored protocols are found by walking the instrument's folder tree
 * in ReadFolder, and ReadProtocol streams one recording block by block into an XML document,
 * decoding packed timestamps with LongToDateTime.
 */
#region Using directives
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using NValidate.Framework;

using DalmeRex;
using SydaTia;
using SydaTia.Log;
using SydaTia.Communication;
#endregion

namespace ElnoRex.Obbera350
{
	/// <summary>
	/// Zusammenfassung für Obbera350.
	/// </summary>
	public class Obbera350 : Device
	{
		#region Member variables
		/// <summary>
		/// Product ident strings. Connect compares the trimmed reply to the ident request against
		/// these to accept or reject the unit and to detect the maritime variant.
		/// </summary>
		private const string m_strIdent350BT =		"Obbera t350/t454 CU";
		private const string m_strIdent350SBT =		"Obbera t350-S CU";
		private const string m_strIdent300XXLBT =	"Obbera t300-XXL CU";
		private const string m_strIdent350Maritime = "CU obbera350-MARITIME";
		private const string m_strIdent314 =		"obbera 314";

		/// <summary>
		/// Holds the transport choice (Type), the serial port and the bus address. The Bluetooth
		/// branch of Connect overwrites Address with the CAN id the instrument reports.
		/// </summary>
		private Obbera350Connection m_connection350;
		/// <summary>
		/// Country pushed to CAN-connected boxes in Connect. It is switched to MARITIME when a box
		/// of type INSTOCK_350_WINSTEVO is found.
		/// </summary>
		private Country350 m_country350;
		/// <summary>
		/// When true, SerialNumber reads only the unit at CAN id 1, and ReadProtocolInfo numbers
		/// boxes other than 1 as 1000 plus their CAN id. ReadProtocol turns it on when it reads a
		/// 314 protocol.
		/// </summary>
		private bool m_bTakeSerialNumberBT;
		/// <summary>
		/// Set once a transport answers. Most members call ThrowError with E_NOCOMMPORT while it is
		/// false, and the CanID setter refuses to run.
		/// </summary>
		private bool m_bConnected;
		private bool m_bLogging;
		/// <summary>
		/// Guards Dispose so that Disconnect runs only on the first call.
		/// </summary>
		private bool m_disposed;

		/// <summary>
		/// Framing layer shared by all transports. Its Transactor is set per connection type, and
		/// its CanID selects the box that requests address.
		/// </summary>
		private ObberaProtokoll m_obberaProtokoll;
		/// <summary>
		/// Open transports; at most the one matching the connection type is set. Disconnect and
		/// SetBTMode test these for null to find the open one. A non-null m_rs232 also enables the
		/// RS232-only checks in Connect, ReadProtocol and GetErrorState.
		/// </summary>
		private RS232 m_rs232;
		private Bluetooth m_bluetooth;
		private CAN350 m_can350;
		private FTDIUSB m_usb;

		/// <summary>
		/// One entry per box found at connect time, holding its CAN id, type, serial number, name,
		/// codepage, fuel and flags. The CanID setter copies fields back from here.
		/// </summary>
		private Messboxes m_messboxes;
		/// <summary>
		/// Cached protocol list. m_bProtocolsLoaded stops LoadProtocolInfo from walking the folders
		/// again until DeleteProtocol or Disconnect clears it.
		/// </summary>
		private Protocols m_protocols;
		private bool m_bProtocolsLoaded;

		/// <summary>
		/// Type of the box last selected. Many members decide by it whether a request is supported
		/// at all, so it must match CanID before they are called.
		/// </summary>
		private DeviceType m_deviceType;
		/// <summary>
		/// Codepage used to encode and decode names and texts. It defaults to 437 and is refreshed
		/// per box by the CanID setter.
		/// </summary>
		private int m_iCodepage;

		/// <summary>
		/// Extra decimal places for online values; each one lowers the digit byte by one before
		/// formatting.
		/// </summary>
		private int m_AdditionalOnlineDigits;
		private OnlineOptionsPanel m_onlineOptionsPanel;
		private bool m_bObbera314Only;

		/// <summary>
		/// Location names gathered by ReadFolder when it is not deleting. GetAllLocations clears
		/// this list and reads it back.
		/// </summary>
		private ArrayList m_arrayLocations;

		/// <summary>
		/// True between StartOnline and StopOnline; IsAlive returns at once while it is set.
		/// </summary>
		private bool m_bOnlineActive;
		private bool m_bHasMultiplePrograms;
		private bool m_bIsUnicode;
		/// <summary>
		/// Set by ReadFolder when a removed location matches the active description. The next
		/// location ReadFolder lists becomes active and clears the flag.
		/// </summary>
		private bool m_bActualRemoved;
		/// <summary>
		/// Current block and block count of a protocol transfer. The pair 0 and 1 makes
		/// OnProgressProtokoll pass progress through unchanged.
		/// </summary>
		private int m_iProgressBlock;
		private int m_iProgressTotalBlocks;
		/// <summary>
		/// Firmware word computed by FirmwareVersion. ReadProtocolInfo and ReadProtocol use it to
		/// size 314 headers.
		/// </summary>
		private int m_iFirmwareVersion;
		/// <summary>
		/// Added to every decoded timestamp. The constructor is the only place that assigns it, and
		/// it sets it to zero.
		/// </summary>
		private TimeSpan m_timeOffset;
		/// <summary>
		/// When true, ReadOnlineValues returns measured values even while the box status is not
		/// Measuring.
		/// </summary>
		private bool m_bOnlineValuesFreshAir;
		private bool m_bIsMaritime;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor clone
		/// </summary>
		protected Obbera350()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Obbera350(
			Obbera350Connection connection350,
			bool bObbera314Only,
			Country350 country,
			bool bLogCommunication)
		{
			// Only stores settings and creates helpers; no transport is opened until Connect.
			// Progress events of the framing layer are routed through OnProgressProtokoll so that
			// block-wise transfers can report an overall percent.
			m_bObbera314Only = bObbera314Only;
			m_country350 = country;
			m_bLogging = bLogCommunication;
			m_bOnlineValuesFreshAir = false;
			m_AdditionalOnlineDigits = 0;
			m_bProtocolsLoaded = false;
			m_connection350 = connection350;
			m_bConnected = false;
			m_bTakeSerialNumberBT = false;
			m_obberaProtokoll = new ObberaProtokoll();
			m_obberaProtokoll.Progress += new ProgressEventHandler(this.OnProgressProtokoll);
			// Raw traffic is logged only when communication logging was requested.
			if(bLogCommunication)
				m_obberaProtokoll.Transceived += new TransceiveEventHandler(this.OnTransceived);
			// Header checking in the framing layer is switched off for every transport.
			m_obberaProtokoll.CheckHeader = false;
			m_rs232 = null;
			m_can350 = null;
			m_usb = null;
			
			m_messboxes = new Messboxes(this);
			m_protocols = new Protocols(this);
			
			// Zero means no box is selected yet. The CanID setter also falls back to zero when no
			// Messbox matches.
			m_deviceType = 0;

			m_arrayLocations = new ArrayList();
			m_bOnlineActive = false;
			// Codepage 437 is the fallback until Codepage is queried from a box.
			m_iCodepage = 437;
			m_onlineOptionsPanel = null;
			m_bIsUnicode = false;
			m_timeOffset = new TimeSpan(0);
			// Block 0 of 1 makes OnProgressProtokoll forward percentages as received.
			m_iProgressBlock = 0;
			m_iProgressTotalBlocks = 1;
			m_bIsMaritime = false;
			OnLogMessage(LogType.INFO,110, "Constructor. Type " + m_connection350.Type +
				" Port " + m_connection350.Port + " Address " + m_connection350.Address);
		}
		#endregion

		#region Helper functions
		/// <summary>
		/// Decodes the instrument's packed timestamp: bits 26-31 are years since 1990, bits 17-25
		/// the day of year minus one, bits 12-16 the hour, 6-11 the minute and 0-5 the second. The
		/// mask after each shift keeps the sign of a negative int from leaking in, so year offsets
		/// of 32 and above also decode.
		/// </summary>
		private DateTime LongToDateTime(int iLongDate)
		{
			int iYear =		((iLongDate >> 26) & 0x3f) + 1990;
			int iMonth =	1;	
			int iDay =		((iLongDate >> 17) & 0x1ff) + 1;
			int iHour =		((iLongDate >> 12) & 0x1f);
			int iMin =		((iLongDate >> 6) & 0x3f);
			int iSec =		((iLongDate) & 0x3f);

			// Turns the day of year into month and day by subtracting whole months. Example: year
			// field 15 with day field 44 gives iDay 45. January has 31 days, so month 2 and day
			// 14; February has 28 days, which is at least 14, so the result is 14 February 2005.
			int iDays = 0;
			while(true)
			{
				iDays = DateTime.DaysInMonth(iYear,iMonth);
				if(iDays >= iDay)
					break;
				iMonth++;
				iDay -= iDays;
			}
			// An out-of-range field makes DateTime.DaysInMonth or the DateTime constructor throw
			// ArgumentOutOfRangeException. Callers such as GetSensorData and ReadProtocol catch
			// this.
			DateTime dateTime = new DateTime(iYear,iMonth,iDay,iHour,iMin,iSec);
			return dateTime + m_timeOffset;
		}

		/// <summary>
		/// Inverse of LongToDateTime with the same bit layout, without m_timeOffset;
		/// FillProgramConfig uses it for logger start and stop times. Example: 14 February 2005
		/// 10:30:15 packs 15&lt;&lt;26, 44&lt;&lt;17, 10&lt;&lt;12, 30&lt;&lt;6 and 15.
		/// </summary>
		private ulong DateTimeToLong(DateTime dateTime)
		{
			ulong iLongDate = 0;
			iLongDate += ((ulong)(dateTime.Year - 1990) << 26);
			iLongDate += ((ulong)(dateTime.DayOfYear - 1) << 17);
			iLongDate += ((ulong)(dateTime.Hour) << 12);
			iLongDate += ((ulong)(dateTime.Minute) << 6);
			iLongDate += ((ulong)(dateTime.Second));

			return iLongDate;
		}

		#endregion

		#region Connect, disconnect


		/// <summary>
		/// Connect and check whether instrument is present
		/// </summary>
		public override void Connect()
		{
			// Bluetooth logging follows the communication logging flag before any Bluetooth object
			// is touched.
			Bluetooth.LoggingEnabled = m_bLogging;
			// Connect always starts from a clean state: Disconnect drops the protocol cache, the
			// Messbox list and any open CAN or USB handle.
			this.Disconnect();
			m_bOnlineActive = false;
			m_bActualRemoved = false;
			m_iProgressBlock = 0;
			m_iProgressTotalBlocks = 1;
			m_bIsMaritime = false;
			OnLogMessage(LogType.INFO,110, "Try to connect to obbera 314/350. Type " + m_connection350.Type +
				" Port " + m_connection350.Port + " Address " + m_connection350.Address);
			// Cleared here and set again only in the Bluetooth branch.
			m_obberaProtokoll.Bluetooth = false;

			// RS232 is a shared instance that Disconnect does not close, so it is closed here when
			// another transport is chosen.
			if(m_connection350.Type != Obbera350ConnectionType.RS232 && m_rs232 != null)
			{
				m_rs232.Close();
				m_rs232 = null;
			}
			switch(m_connection350.Type)
			{
				// USB lists the attached adapters. With exactly one it is used directly; with
				// several the user picks one in SelectSerialNumberDialog. Cancelling, an invalid
				// pick or a failed open reports E_NOCOMMPORT.
				case Obbera350ConnectionType.USB:
					m_usb = new FTDIUSB(false);
					m_usb.InitialTimeout = 1000;
					m_usb.ReceiveTimeout = 1000;
					string[] astrSerialNumbers = m_usb.GetSerialNumbers(13,(uint)19200);
					if(astrSerialNumbers == null)
						ThrowError(DeviceError.E_NOCOMMPORT);
					int iSelectedIndex = -1;
					if(astrSerialNumbers.Length == 1)
						iSelectedIndex = 0;
					else
					{
						SelectSerialNumberDialog serialNumberDialog = new SelectSerialNumberDialog(astrSerialNumbers);
						if(serialNumberDialog.ShowDialog() != DialogResult.OK)
							ThrowError(DeviceError.E_NOCOMMPORT);
						iSelectedIndex = serialNumberDialog.SelectedSerialNumberIndex;
					}
					if(iSelectedIndex < 0)
						ThrowError(DeviceError.E_NOCOMMPORT);
					if(m_usb.OpenBySerialNumber(astrSerialNumbers[iSelectedIndex]) != 0)
						ThrowError(DeviceError.E_NOCOMMPORT);

					// USB traffic is sent in blocks through the framing layer.
					m_obberaProtokoll.Transactor = m_usb;
					m_obberaProtokoll.UseBlocks = true;
					OnLogMessage(LogType.INFO,110,"obbera 314/350 connection via obbera USB adapter");
					break;
				// All CAN adapter variants share one CAN350 handle with short timeouts; a failed
				// Open reports E_NOCONNECTION.
				case Obbera350ConnectionType.CAN:
				case Obbera350ConnectionType.CANUSB:
				case Obbera350ConnectionType.CAN_CALT350:
				case Obbera350ConnectionType.CAN_WIN3000:
				case Obbera350ConnectionType.CAN_AK350:
					// CAN350 Ansteuerung
					m_can350 = new CAN350();
					m_can350.InitialTimeout = 500;
					m_can350.ReceiveTimeout = 50;
					if(m_can350.Open() == false)
						ThrowError(DeviceError.E_NOCONNECTION);
					m_obberaProtokoll.Transactor = m_can350;
					m_obberaProtokoll.UseBlocks = false;
					break;
				// RS232 reuses the shared instance. Open returning 1 maps to E_OPENCOMMPORT and 2
				// to E_NO350; any other value is treated as success.
				case Obbera350ConnectionType.RS232:
					m_rs232 = RS232.Instance;
					m_rs232.Close();
					m_rs232.InitialTimeout = 500;
					m_rs232.ReceiveTimeout = 100;
					m_rs232.Port = m_connection350.Port;
					switch(m_rs232.Open())
					{
						case 1:
							ThrowError(DeviceError.E_OPENCOMMPORT);
							break;
						case 2:
							ThrowError(DeviceError.E_NO350);
							break;
					}
					m_obberaProtokoll.Transactor = m_rs232;
					break;
				// Bluetooth: any failure to obtain the shared instance becomes E_NOCOMMPORT. Only
				// the two connected results are accepted, and every other Open result reports
				// E_IDCONNECT_MERROR.
				case Obbera350ConnectionType.BLUETOOTH:
					try
					{
						m_bluetooth = Bluetooth.Instance;
						m_bluetooth.InitialTimeout = 2000;
						m_bluetooth.ReceiveTimeout = 2000;
					}
					catch
					{
						ThrowError(DeviceError.E_NOCOMMPORT);
					}
					BtConnectionResult btResult = m_bluetooth.Open(BluetoothInstrument.Obbera350);
					this.OnLogMessage(LogType.INFO,111,"bt open returned: "+btResult);
					switch(btResult)
					{
						case BtConnectionResult.CONNECTED_TO_OBBERA350:
							// all okay
							break;
						case BtConnectionResult.CONNECTED_TO_UNTESTED_DEVICE:
							// give this a shot: what works with newer instruments could also work with other configurations
							break;
						default:
							ThrowError(DeviceError.E_IDCONNECT_MERROR);
							break;
					}
					m_bluetooth.ProductID = ProductID.OBBERA1000;
					// A two-byte zero request returns the instrument's CAN id in its first byte. A
					// zero id closes the link and reports E_NO_SERIALNUMBER_BT through
					// CleanUpBluetoothConnection.
					byte[] byCommand;
					try 
					{
						byCommand = new byte[2];
						byte[] byRes = m_bluetooth.Transact(byCommand);
						m_connection350.Address = byRes[0];
						if(m_connection350.Address == 0)
						{
							this.CleanUpBluetoothConnection("CAN id was zero");
						}
					}
					catch(Exception)
					{
						// Any failure of that exchange, including an empty reply, disconnects and
						// reports E_NOCOMMPORT.
						Application.DoEvents();
						this.Disconnect();
						m_bConnected = false;
						this.ThrowError(DeviceError.E_NOCOMMPORT);
					}
					
					m_obberaProtokoll.Transactor = m_bluetooth;
					m_obberaProtokoll.Bluetooth = true;
					m_obberaProtokoll.UseBlocks = false;
					OnLogMessage(LogType.INFO,111,"Bluetooth opened");
					// m_bConnected must be true before DeviceName is read, because every property
					// checks it first.
					m_bConnected = true;
					this.CanID = m_connection350.Address;
					// Up to three attempts to read the device name confirm the link. After the
					// third failure the connection is marked down and E_NOCOMMPORT is reported.
					for(int i = 0; i < 3; i++)
					{
						// check communication by reading the device name
						try
						{
							string strName = this.DeviceName;
							break;
						}
						catch
						{
							Application.DoEvents();
							if(i < 2)
								continue;
							m_bConnected = false;
							ThrowError(DeviceError.E_NOCOMMPORT);
							break;
						}
					}
					try
					{
						string strDeviceName = DeviceName;
						this.OnLogMessage(LogType.INFO,111,"Device name "+strDeviceName);
						m_obberaProtokoll.CanID = m_connection350.Address;
						// The device type is set before StatusBox and Codepage are used, because
						// both query the instrument only for the types they list.
						m_deviceType = DeviceType.BT1000;
						byte[] byID = new Byte[1];
						byID[0] = (byte)m_connection350.Address;
						// Tells the instrument which CAN id the host addresses, using the id read
						// above.
						this.SimpleCANPut(OPCodeCAN350.OBBERA_RAD_IDCONNECT,byID);
						m_bluetooth.SerialNumber = this.ActualSerialNumber;
						
						// If the last recorded zeroing for this serial number is more than one
						// hour old, the box is put into Zeroing and the time is stored.
						// Reconnecting within the hour therefore skips the zeroing.
						LastZeroing lz = LastZeroing.GetInstance();
						if(lz.Get(m_bluetooth.SerialNumber) < DateTime.Now.Subtract(new TimeSpan(1,0,0)))
						{
							StatusBox = StatusBox.Zeroing;
							lz.Set(m_bluetooth.SerialNumber);
						}
						
						// Codepage reads the Language property, so it must follow the device type
						// assignment.
						m_iCodepage = Codepage;
						m_obberaProtokoll.CanID = m_connection350.Address;
						this.SetBluetoothTime();
						// Bluetooth connects exactly one box, registered under the address read
						// above.
						m_messboxes.Add((ushort)m_connection350.Address,
							DeviceType.BT1000,
							m_bluetooth.SerialNumber,
							DeviceName,
							m_iCodepage,
							ActualFuel);
					}
					catch
					{
						// Any failure in the setup above is reported as a general Bluetooth
						// E_NOCOMMPORT.
						ThrowError(DeviceError.E_NOCOMMPORT,"General Bluetooth error");
					}
					break;
			}
			
			// Non-Bluetooth transports identify the unit with the one-byte ident request 0x42 and
			// then ask for the list of attached boxes.
			if(m_connection350.Type != Obbera350ConnectionType.BLUETOOTH)
			{
				// ping
				int iRetries = 0;
				DateTime timeBeforeIdent;
				byte[] abyIdentFilled = null;

				// Each failure kind (no reply, unreadable frame, empty payload) adds to one shared
				// counter, and three failures in total end the attempt, with 500 ms pauses between
				// tries. Example: no reply, then an empty payload, then no reply reaches iRetries
				// 3 and reports E_NOCOMMPORT.
				while(true)
				{

					// set long timeout
					this.m_obberaProtokoll.Transactor.InitialTimeout = 1000;

					// ping
					timeBeforeIdent = DateTime.Now;
					byte[] byCommand = new Byte[1];
					byCommand[0] = 0x42;
					byte[] abyIdent = m_obberaProtokoll.TransceiveData(byCommand, 1);
					DumpBuffer(abyIdent);
					TimeSpan spanIdent = DateTime.Now - timeBeforeIdent;
					this.OnLogMessage(LogType.INFO,110,"Ident time "+spanIdent.TotalMilliseconds.ToString()+" msec ");
	
					this.m_obberaProtokoll.Transactor.InitialTimeout = 1000;


					if(abyIdent == null)
					{
						iRetries++;
						DumpBuffer(abyIdent);
						OnLogMessage(LogType.INFO,111,"Connect: no ident");
						if(iRetries < 3)
						{
							Application.DoEvents();
							System.Threading.Thread.Sleep(500);
							continue;
						}
						ThrowError(DeviceError.E_NOCOMMPORT);
					}

					abyIdentFilled = m_obberaProtokoll.ExtractData(abyIdent);
					if(abyIdentFilled == null)
					{
						iRetries++;
						DumpBuffer(abyIdent);
						OnLogMessage(LogType.INFO,111,"Connect: no ident");
						if(iRetries < 3)
						{
							System.Threading.Thread.Sleep(500);
							continue;
						}
						ThrowError(DeviceError.E_BADOPCODE);
					}
					// A non-empty payload is the product ident text.
					if(abyIdentFilled.Length != 0)
						break;

					iRetries++;
					DumpBuffer(abyIdent);
					OnLogMessage(LogType.INFO,111,"Connect: ident length zero");
					if(iRetries >= 3)
					{
						ThrowError(DeviceError.E_BADOPCODE);
						break;
					}
					System.Threading.Thread.Sleep(500);
				}

				// get product name
				string strID = ElnoRex.Codepage.CP437ToString(abyIdentFilled).Trim();
				this.OnLogMessage(LogType.INFO,100,"Device found "+strID);
				// From here on, every request uses a 2 s first-byte timeout and a 500 ms receive
				// timeout.
				m_obberaProtokoll.Transactor.InitialTimeout = 2000;
				m_obberaProtokoll.Transactor.ReceiveTimeout = 500;
				// In 314-only mode only the 314 ident is accepted. The 314 is registered as a
				// single box at CAN id 1, and Connect returns early, skipping the box list, the
				// status check and SetBTMode.
				if(m_bObbera314Only)
				{
					if(strID.Equals(m_strIdent314))
					{
						m_bConnected = true;
						m_messboxes.Add(1, DeviceType.INSTOCK_314, "", "", this.Codepage, "");
						// Reading FirmwareVersion fills m_iFirmwareVersion, which later sizes 314
						// protocol headers; the returned text itself is not kept.
						string strVers = FirmwareVersion;
						this.m_deviceType = DeviceType.INSTOCK_314;
						CanID = 1;
						this.OnLogMessage(LogType.INFO,100,"Connect obbera 314 Firmware "+
							String.Format("{0:X04}",this.m_iFirmwareVersion));
						OnConnectionChanged();
						return;
					}
					else
					{
						ThrowError(DeviceError.E_WRONGPROD_350BT);
					}
				}
				else
				{
					// The three regular control-unit idents are accepted as they are, and the
					// maritime ident also sets m_bIsMaritime. Anything else reports
					// E_WRONGPROD_350BT.
					if(strID.Equals(m_strIdent350BT) || strID.Equals(m_strIdent300XXLBT) ||
						strID.Equals(m_strIdent350SBT))
					{
						
					}
					else if(strID.Equals(m_strIdent350Maritime))
					{
						m_bIsMaritime = true;
					}
					else
						ThrowError(DeviceError.E_WRONGPROD_350BT);
				}
				m_bConnected = true;

				// get baby ids
				byte[] abyBabyIDs = this.m_obberaProtokoll.TransceiveData(new byte[]{0x81},1);
				if(abyBabyIDs == null)
					ThrowError(DeviceError.E_BADOPCODE);
				byte[] abyBabyIDsFilled = this.m_obberaProtokoll.ExtractData(abyBabyIDs);

				bool bIsWinsteVo = false;

				// only for serial communication; with bluetooth, it does not make sense
				if(m_rs232 != null)
				{
					// check max battery
					byte[] abyCommand = new Byte[1];
					abyCommand[0] = 0x8B;
					byte[] abyBlutooth = this.m_obberaProtokoll.TransceiveData(abyCommand,1);
					byte[] abyBlutoothFilled = m_obberaProtokoll.ExtractData(abyBlutooth);
					CheckForValidIndex(abyBlutoothFilled,1,"check for akku in Connect()");
					UInt16 iBlutoothState = System.BitConverter.ToUInt16(abyBlutoothFilled,0);
					if(iBlutoothState == 41)
						ThrowError(DeviceError.E_IDCONNECT_MERROR);
					if(iBlutoothState == 32772)
						ThrowError(DeviceError.E_IDCONNECT_MERROR);
				}
				
				// Index 1 must exist so that the 16-bit count can be read.
				CheckForValidIndex(abyBabyIDsFilled,1,"getting number of boxes in Connect()");

				// Box i has its CAN id at bytes 2+4i and its type at 4+4i, and the check requires
				// byte 4i+5, the last type byte. Example: with two boxes the second needs 10
				// bytes, with its CAN id at 6-7 and its type at 8-9.
				int iNumBoxes = System.BitConverter.ToInt16(abyBabyIDsFilled,0);
				for(int i = 0; i < iNumBoxes; i++)
				{
					int iOffset = 4*i;
					CheckForValidIndex(abyBabyIDsFilled,iOffset+5,"getting iCanID and iType in Connect()");
					int iCanID = System.BitConverter.ToInt16(abyBabyIDsFilled,2 + iOffset);
					int iType = System.BitConverter.ToInt16(abyBabyIDsFilled,4 + iOffset );
					// A type of 0 is registered as MESSBOX_350.
					if(iType == 0)
						iType = (int)DeviceType.MESSBOX_350;
					// The framing layer's CanID is set directly. The CanID property would look the
					// box up in m_messboxes, where it is not yet present, and reset m_deviceType
					// to 0.
					m_obberaProtokoll.CanID = iCanID;
					this.m_deviceType = (DeviceType)iType;
					// Codepage depends on m_deviceType, so the type is set first; DeviceName below
					// then decodes with that codepage.
					m_iCodepage = this.Codepage;
					// The box at CAN id 1 reporting MARITIME marks the connection as maritime, and
					// an INSTOCK_350_RGA box is then registered as INSTOCK_350_WINSTEVO. Once set,
					// the local flag also applies to RGA boxes listed after it.
					if(iCanID == 1 && this.Country == Country350.MARITIME)
					{
						bIsWinsteVo = true;
						this.m_bIsMaritime = true;
					}
					DeviceType deviceType = this.m_deviceType;
					if(deviceType == DeviceType.INSTOCK_350_RGA)
					{
						if(bIsWinsteVo)
							deviceType = DeviceType.INSTOCK_350_WINSTEVO;
					}
					// Serial number, name and active fuel are read from the box just addressed and
					// stored in its Messbox entry.
					string strSerialNumber = ActualSerialNumber;
					m_messboxes.Add((ushort)iCanID,deviceType,strSerialNumber,
						this.DeviceName,m_iCodepage,ActualFuel);
				}
			}
			// nicht-eindeutigen Namen bestimmen
			for(int i = 0; i < m_messboxes.Count; i++)
			{
				// Second pass over every registered box, for all transports. It selects each box,
				// adopts maritime mode for WINSTEVO types, stops the connection while a box is
				// zeroing or charging, and sets language, country, Unicode and multi-program
				// flags.
				Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
				this.OnLogMessage(LogType.INFO,100,"CanID " + messbox.CanID + " Type " + messbox.DeviceType);
				m_deviceType = messbox.DeviceType;
				if(m_deviceType == DeviceType.INSTOCK_350_WINSTEVO)
				{
					m_country350 = Country350.MARITIME;
					m_bIsMaritime = true;
				}

				// Status > Zeroing / Charging check
				if(m_rs232 != null)
				{
					// Only over RS232 is the status checked. A box in Zeroing or Charging marks
					// the connection as down and reports an error.
					StatusBox statusBox = GetStatusBox(messbox.CanID);
					this.OnLogMessage(LogType.INFO,100,"Status " + statusBox);
					if(statusBox == StatusBox.Zeroing || statusBox == StatusBox.Charging)
					{
						m_bConnected = false;
						if(m_connection350.Type == Obbera350ConnectionType.BLUETOOTH)
							ThrowError(DeviceError.E_BT_ZEROING);
						ThrowError(DeviceError.E_BT_CHARGING);
					}
				}
				// Setting CanID through the property reloads the codepage and the Unicode and
				// multi-program flags from this box's Messbox entry.
				CanID = messbox.CanID;
				// Only CAN connections push language and country. Maritime uses language id 2057
				// and country MARITIME; otherwise the current culture's LCID and the configured
				// country are sent. The Country setter waits 10 s whenever the country actually
				// changes.
				if(m_can350 != null)
				{
					if(m_country350 == Country350.MARITIME)
					{
						Language = 2057;
						Country = Country350.MARITIME;
						this.m_bIsMaritime = true;
					}
					else
					{
						Language = (ushort)CultureInfo.CurrentCulture.LCID;
						Country = m_country350;
					}
				}
				// The Unicode flag follows country RC and decides whether fuel texts are read in
				// their Unicode or their ASCII form.
				messbox.IsUnicode = Country == Country350.RC;
				messbox.HasMultiplePrograms = HasMultiplePrograms();
			}
			// Mode 1 is sent with a reply expected; Disconnect later sends mode 0.
			this.SetBTMode(1);	// set bluetooth mode to "high"
			// Listeners hear about the new connection only after all boxes are set up.
			OnConnectionChanged();
		}

		/// <summary>
		/// Closes and forgets a Bluetooth link when one exists, then reports E_NO_SERIALNUMBER_BT
		/// with the given reason. Non-Bluetooth code paths also call it to report short replies;
		/// there the null check skips the close.
		/// </summary>
		private void CleanUpBluetoothConnection(string strReason)
		{
			if(m_bluetooth != null)
			{
				m_bluetooth.ClearConnectionCache();
				m_bluetooth.Close();
			}
			this.ThrowError(DeviceError.E_NO_SERIALNUMBER_BT,strReason);
		}

		private void CheckForValidIndex(byte[] canData,int iIndex,string strLocation)
		{
			// Requires canData to contain index iIndex, that is, at least iIndex+1 bytes; null
			// counts as too short. Example: iIndex 1 needs two bytes for a 16-bit value.
			if(canData == null || canData.Length < iIndex+1)
			{
				ThrowError(DeviceError.E_BADOPCODE);
				OnLogMessage(LogType.ERROR,666,"canData was too short at "+strLocation + ": expected was" +
					iIndex + " actual length was " + canData.Length);
			}
		}

		private void OnTransceived(object sender, TransceiveEventArgs e)
		{
			// Hooked up in the constructor only when logging is on; forwards the text of each raw
			// exchange to the log.
			OnLogMessage(LogType.INFO,940,e.Message);
		}
		#endregion

		#region CAN Kommunikation
		/// <summary>
		/// Schreibvorgang
		/// </summary>
		/// <param name="opCode"></param>
		/// <param name="byBuffer"></param>
		/// <returns></returns>
		private bool SimpleCANPut(OPCodeCAN350 opCode, byte[] byBuffer)
		{
			// Tries the put at most twice: bRetry allows exactly one repeat after a failure. The
			// elapsed time of both tries together is logged, and the result of the last try is
			// returned.
			DateTime timeBeforePut = DateTime.Now;
			bool bRetry = true;
			bool bSuccess;
			while(true)
			{
				bSuccess = m_obberaProtokoll.SimpleCANPut((int)opCode, byBuffer);
				if(bSuccess)
					break;
				OnLogMessage(LogType.INFO,181,"*** FAILED ***");
				if(!bRetry)
					break;
				bRetry = false;
			}
			TimeSpan spanPut = DateTime.Now - timeBeforePut;
			OnLogMessage(LogType.INFO,180,"Put " + spanPut.TotalMilliseconds.ToString("F0").PadLeft(4,' ') +
				" msec " + opCode);
			
			return bSuccess;
		}
		private bool SimpleCANPut(OPCodeCAN350 opCode, int iSubIndex, byte[] byBuffer)
		{
			// Same two-try put as above, addressed to a sub-index of the object.
			DateTime timeBeforePut = DateTime.Now;
			bool bRetry = true;
			bool bSuccess;
			while(true)
			{
				bSuccess = m_obberaProtokoll.SimpleCANPut((int)opCode, iSubIndex, byBuffer);
				if(bSuccess)
					break;
				OnLogMessage(LogType.INFO,181,"*** FAILED ***");
				if(!bRetry)
					break;
				bRetry = false;
			}
			TimeSpan spanPut = DateTime.Now - timeBeforePut;
			OnLogMessage(LogType.INFO,180,"Put " + spanPut.TotalMilliseconds.ToString("F0").PadLeft(4,' ') +
				" msec " + opCode + "(" + iSubIndex + ")");
			return bSuccess;
		}


		/// <summary>
		/// Lesevorgang
		/// </summary>
		/// <param name="opCode"></param>
		/// <param name="iLength"></param>
		/// <returns></returns>
		private byte[] SimpleCANGet(OPCodeCAN350 opCode, int iLength)
		{
			// Tries the get at most twice and returns null when both fail; callers check for null
			// themselves. The log line carries the total time of both tries.
			DateTime timeBeforeGet = DateTime.Now;

			// retry in case of error
			byte[] byRetVal = null;
			for(int i = 0; i < 2; i++)
			{
				byRetVal = m_obberaProtokoll.SimpleCANGet((int)opCode, iLength);
				if(byRetVal != null)
					break;
				OnLogMessage(LogType.INFO,12345,"*** FAILED ***, Retry " + i);
			}
			TimeSpan spanGet = DateTime.Now - timeBeforeGet;
			OnLogMessage(LogType.INFO,180,"Get " + spanGet.TotalMilliseconds.ToString("F0").PadLeft(4,' ') +
				" msec " + opCode);
			return byRetVal;
		}
		/// <summary>
		/// Lesevorgang
		/// </summary>
		/// <param name="opCode"></param>
		/// <param name="iLength"></param>
		/// <returns></returns>
		private byte[] SimpleCANGet(OPCodeCAN350 opCode, int iLength, int iSubIndex)
		{
			// Sub-index variant of the two-try get; sub-indices used in this class start at 1 for
			// the first element.
			DateTime timeBeforeGet = DateTime.Now;

			// retry in case of error
			byte[] byRetVal = null;
			for(int i = 0; i < 2; i++)
			{
				byRetVal = m_obberaProtokoll.SimpleCANGet((int)opCode, iLength, iSubIndex);
				if(byRetVal != null)
					break;
				OnLogMessage(LogType.INFO,12345,"*** FAILED ***, Retry " + i);
			}
			TimeSpan spanGet = DateTime.Now - timeBeforeGet;
			OnLogMessage(LogType.INFO,180,"Get " + spanGet.TotalMilliseconds.ToString("F0").PadLeft(4,' ') +
				" msec " + opCode + "(" + iSubIndex + ")");
			return byRetVal;
		}
		#endregion

		private void SetBTMode(int iMode)
		{
			// Nothing is sent while disconnected or to a 314.
			if(m_bConnected == false || m_deviceType == DeviceType.INSTOCK_314)
				return;
			lock(this)
			{
				// For the CAN-adapter types other than plain CAN, Bluetooth in the boxes is
				// enabled when mode 0 is sent (as Disconnect does) and disabled for other modes
				// (as Connect does). EnableBlutooth changes CanID as it goes.
				if(
					m_connection350.Type == Obbera350ConnectionType.CANUSB ||
					m_connection350.Type == Obbera350ConnectionType.CAN_CALT350 ||
					m_connection350.Type == Obbera350ConnectionType.CAN_WIN3000 ||
					m_connection350.Type == Obbera350ConnectionType.CAN_AK350)
					this.EnableBlutooth(iMode == 0);
				byte[] byCommand = new Byte[2];
				byCommand[0] = (byte)0x01; // Modus-Kennung
				byCommand[1] = (byte)iMode; // Modus
				// Mode 0 over RS232 is only queued with WriteCache, without waiting for a reply;
				// every other case is a normal exchange.
				if(iMode == 0 && m_rs232 != null)
					m_rs232.WriteCache(m_obberaProtokoll.SendCommand(byCommand,2));
				else
					m_obberaProtokoll.TransceiveData(byCommand,2);
			}
		}

		/// <summary>
		/// Property Connected
		/// </summary>
		public bool Connected
		{
			get{return m_bConnected;}
		}
		#region isalive
		/// <summary>
		/// Connection still alive?
		/// </summary>
		public override void IsAlive()
		{
			// While online measurement runs, the check is skipped entirely.
			if(m_bOnlineActive)
				return;
			lock(this)
			{
				if(m_bConnected == false)
					this.ThrowError(DeviceError.E_NOCOMMPORT);
				// bluetooth does not support this: no-op
				if(m_connection350.Type == Obbera350ConnectionType.BLUETOOTH)
					return;

				DateTime timeBeforeIdent = DateTime.Now;
				int iSavedTimeout = m_obberaProtokoll.Transactor.InitialTimeout;
				// Sends the ident request with a 2 s first-byte timeout and restores the previous
				// timeout afterwards. No reply reports E_NOCOMMPORT, and an undecodable reply
				// E_BADOPCODE.
				m_obberaProtokoll.Transactor.InitialTimeout = 2000;
				byte[] byCommand = new Byte[1];
				byCommand[0] = 0x42;
				byte[] abyIdent = m_obberaProtokoll.TransceiveData(byCommand, 1);
				m_obberaProtokoll.Transactor.InitialTimeout = iSavedTimeout;
				TimeSpan spanIdent = DateTime.Now - timeBeforeIdent;
				this.OnLogMessage(LogType.INFO,191,"IsAlive Time "+spanIdent.TotalMilliseconds.ToString("F0")+" msec ");
	
				if(abyIdent == null)
					this.ThrowError(DeviceError.E_NOCOMMPORT,"*** IsAlive check failed ***");
				byte[] abyIdentFilled = m_obberaProtokoll.ExtractData(abyIdent);
				if(abyIdentFilled == null)
					this.ThrowError(DeviceError.E_BADOPCODE,"*** IsAlive check invalid response ***");
			}
		}
		#endregion


		public virtual bool IsMaritime
		{
			get
			{
				// Set in Connect from the maritime ident, from a MARITIME country on box 1 or from
				// a WINSTEVO box, and cleared at the start of each Connect.
				return m_bIsMaritime;
			}
		}
		/// <summary>
		/// Get/Set Connection350
		/// </summary>
		public Obbera350Connection Connection
		{
			get{return m_connection350;}
			set
			{
				// Only stores and logs the new settings; they take effect at the next Connect.
				m_connection350 = value;
				OnLogMessage(LogType.INFO,110, "Connection. Type " + m_connection350.Type +
					" Port " + m_connection350.Port + " Address " + m_connection350.Address);
			}
		}

		/// <summary>
		/// Query all connected Messboxes
		/// </summary>
		public virtual Messboxes Messboxes
		{
			// Filled by Connect and emptied by Disconnect.
			get{return m_messboxes;}
		}

		#region set/get date/time

		private void SetBluetoothTime()
		{
			// no-op if not connected via bluetooth
			if(m_connection350.Type != Obbera350ConnectionType.BLUETOOTH)
				return;

			// set time: number of milliseconds and number of days since 01/01/1984
			TimeSpan spanToday = DateTime.Now - DateTime.Today;
			// Milliseconds since midnight are whole seconds times 1000, so the fraction of the
			// current second is dropped. Example: 10:00:00 gives 36,000,000, which is 0x02255100.
			UInt32 ulMillisec = 1000 * (UInt32)spanToday.TotalSeconds;
			TimeSpan spanToday2 = DateTime.Today - new DateTime(1984,1,1);
			// Days since 1 January 1984; only the low 16 bits are sent.
			UInt32 ulDayssince = (UInt32)spanToday2.TotalDays;
			this.OnLogMessage(LogType.INFO,111,"Set Bluetooth time: "+ulMillisec.ToString()+" "+ulDayssince.ToString());
			
			// send time: set
			byte[] byBuffer = new Byte[6];
			// Bytes 0-3 hold the milliseconds and bytes 4-5 the days, low byte first. For
			// 0x02255100 the first four bytes are 00 51 25 02.
			byBuffer[0] = (byte)(ulMillisec & 0xff);
			byBuffer[1] = (byte)((ulMillisec >> 8) & 0xff);
			byBuffer[2] = (byte)((ulMillisec >> 16) & 0xff);
			byBuffer[3] = (byte)((ulMillisec >> 24) & 0xff);
			byBuffer[4] = (byte)(ulDayssince & 0xff);
			byBuffer[5] = (byte)((ulDayssince >> 8) & 0xff);
			DumpBuffer(byBuffer);
			this.SimpleCANPut(OPCodeCAN350.OBBERA_DATETIME,byBuffer);
		}

		/// <summary>
		/// synchronize time
		/// </summary>
		public override void SynchronizeTime()
		{
			// only required for control unit
			if(this.CanID != 1)
				return;
			// Only CAN id 1 keeps the clock, so for other boxes the call does nothing. The
			// DateTime setter does the packing and the range check.
			DateTime = DateTime.Now;
		}
		/// <summary>
		/// getter setter for date time
		/// </summary>
		public override DateTime DateTime
		{
			get
			{
				lock(this)
				{
					// only supported by control unit
					if(this.CanID != 1)
						ThrowError(DeviceError.E_NOT_IMPLEMENTED,"get_DateTime: Only supported by Control Unit");
					// Reads the control unit's 4-byte packed time and decodes it with
					// LongToDateTime.
					byte[] byBuffer = this.SimpleCANGet(OPCodeCAN350.OBBERA_DATETIME,4);
					if(byBuffer == null)
					{
						OnLogMessage(LogType.INFO,111,"Error (1) DateTime get.");
						ThrowError(DeviceError.E_PUTTIME,"get_DateTime: Error reading DateTime");
					}
					// The bytes are assembled low byte first. A high byte of 128 or more wraps the
					// int negative, which the masks in LongToDateTime tolerate.
					int iDateTime = byBuffer[0] + 256*byBuffer[1] + 65536*byBuffer[2] + 16777216*byBuffer[3];
					return LongToDateTime(iDateTime);
				}
			}
			set
			{
				if(this.m_bConnected == false)
					this.ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// only supported by control unit
					if(this.CanID != 1)
						ThrowError(DeviceError.E_NOT_IMPLEMENTED,"set_DateTime: Only supported by Control Unit");

					// check time range
					if(value.Year < 2000 || value.Year > 2099)
						ThrowError(DeviceError.E_PARAMETER,"set_DateTime: Invalid year");

					// Packs with the same layout as DateTimeToLong. Example: 1 March 2010 08:15:30
					// gives second 30, 15<<6, 8<<12, day of year 60-1=59<<17 and 20<<26.
					ulong dateTime = (ulong)(
						((value.Second)		<<  0) |
						((value.Minute)		<<  6) |
						((value.Hour)		<< 12) |
						((value.DayOfYear - 1)	<< 17) |
						((value.Year-1990)	<< 26));
					// CanID is set to 1, as already required above, which also refreshes the
					// cached box fields.
					this.CanID = 1;
					// Sent as a raw set command to object 0x5000 rather than through SimpleCANPut.
					// The reply must pass CheckTSERINFO, or E_PUTTIME is reported.
					byte[] byBytesDateTimePut = m_obberaProtokoll.MakeCANSetCommandULONG(0x5000,dateTime);
					byte[] byReceiveBufferDateTimePut = m_obberaProtokoll.TransceiveData(byBytesDateTimePut,byBytesDateTimePut.Length);
					if(!m_obberaProtokoll.CheckTSERINFO(byReceiveBufferDateTimePut))
						ThrowError(DeviceError.E_PUTTIME,"set_DateTime: Error Set Time");

				}
			}
		}


		#endregion
		
		/// <summary>
		/// Get/Set country code in control unit; used only to determine decimal separators
		/// </summary>
		public virtual Country350 Country
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// The two bytes are read as a UInt16 and cast to Country350. The index check
					// rejects null and one-byte replies.
					byte[] abyCountry = SimpleCANGet(OPCodeCAN350.OBBERA_COUNTRY,2);
					CheckForValidIndex(abyCountry,1,"get_Country: Error reading country version");
					return (Country350)System.BitConverter.ToUInt16(abyCountry,0);
				}
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// Reads first and writes only when the value differs, so setting the current
					// country costs one read and no delay.
					byte[] abyCountry = SimpleCANGet(OPCodeCAN350.OBBERA_COUNTRY,2);
					CheckForValidIndex(abyCountry,1,"get_Country: Error reading country version");
					if(System.BitConverter.ToUInt16(abyCountry,0) != (int)value)
					{
						this.OnLogMessage(LogType.INFO,100,"Country has changed");
						byte[] abyBufferCountry = System.BitConverter.GetBytes((ushort)value);
						if(SimpleCANPut(OPCodeCAN350.OBBERA_COUNTRY,abyBufferCountry) == false)
							this.ThrowError(DeviceError.E_BADOPCODE,"set_Country: Error setting country");
						// give instrument some time to build new decimal separators
						System.Threading.Thread.Sleep(10000);
					}
				}
			}
		}

		/// <summary>
		/// Get/Set language in device
		/// </summary>
		public UInt16 Language
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					byte[] abyLanguage = SimpleCANGet(OPCodeCAN350.OBBERA_LANGUAGE,2);
					CheckForValidIndex(abyLanguage,1,"get_Language: Error reading country version");
					return System.BitConverter.ToUInt16(abyLanguage,0);
				}
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// Written directly, without reading the current value first.
					byte[] abyLanguage = System.BitConverter.GetBytes(value);
					if(SimpleCANPut(OPCodeCAN350.OBBERA_LANGUAGE,abyLanguage) == false)
						this.ThrowError(DeviceError.E_BADOPCODE,"set_Language: Error setting language");
				}

			}
		}

		/// <summary>
		/// Get Device Type
		/// </summary>
		public override DeviceType DeviceType
		{
			get{return m_deviceType;}
		}



		/// <summary>
		/// Query Codepage
		/// Request convertes codepage number to next lower supported codepage.
		/// Not allowed multithreaded (includes language)
		/// </summary>
		private int Codepage
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				// Only the listed types are asked. Any other type, including 0, gets 437 without
				// traffic.
				if(m_deviceType == DeviceType.INSTOCK_350 ||
					m_deviceType == DeviceType.INSTOCK_350_RGA ||
					m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
					m_deviceType == DeviceType.BT1000 ||
					m_deviceType == DeviceType.CONTROL_UNIT_350 ||
					m_deviceType == DeviceType.INSTOCK_350_VU)
				{
					lock(this)
					{
						// send language code to 350
						ushort uLangID = Language;
						byte[] abyBufferLanguage = System.BitConverter.GetBytes(uLangID);
						if(SimpleCANPut(OPCodeCAN350.OBBERA_CODEPAGE_SELECT,abyBufferLanguage) == false)
							this.ThrowError(DeviceError.E_BADOPCODE,"GetCodepage: Error codepage select");
						byte[] byBufferCodepage = SimpleCANGet(OPCodeCAN350.OBBERA_CODEPAGE_RESULT,4);
						if(byBufferCodepage == null)
							this.ThrowError(DeviceError.E_BADOPCODE,"GetCodepage: Error codepage result");
						if(byBufferCodepage.Length != 4)
							this.ThrowError(DeviceError.E_BADOPCODE,"GetCodepage: Error codepage byte length");
						int iCodepage = System.BitConverter.ToInt32(byBufferCodepage,0);
						OnLogMessage(LogType.INFO,101,"Codepage " + iCodepage);
						
						// return codepage
						return iCodepage;
					}
				}
				else
				{
					OnLogMessage(LogType.INFO,101,"Default Codepage 437");
					return 437;
				}
			}
		}

		/// <summary>
		/// Query RGA Options
		/// </summary>
		public int OptionsRGA
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// The four bytes are returned as an Int32, without interpretation.
					byte[] byBufferOptions = SimpleCANGet(OPCodeCAN350.OBBERA_OPTION,4);
					if(byBufferOptions == null)
						ThrowError(DeviceError.E_BADOPCODE,"get_OptionRGA: Error reading options");
					return System.BitConverter.ToInt32(byBufferOptions,0);
				}
			}
		}


		/// <summary>
		/// Property for BT serial number (take serial number from main unit)
		/// </summary>
		public bool TakeSerialNumberBT
		{
			get{return m_bTakeSerialNumberBT;}
			set{m_bTakeSerialNumberBT = value;}
		}

		/// <summary>
		/// Query active serial number
		/// </summary>
		public string ActualSerialNumber
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// Reads the addressed box's 32-bit serial number and pads its decimal form to
					// eight digits. Example: 1234567 becomes 01234567.
					byte[] bySerialNumber = SimpleCANGet(OPCodeCAN350.OBBERA_SERIAL,4);
					if(bySerialNumber == null)
						ThrowError(DeviceError.E_BADOPCODE,"get_SerialNumber: Error reading serial number");
					if(bySerialNumber.Length != 4)
						ThrowError(DeviceError.E_BADOPCODE,"get_SerialNumber: Error reading serial number (array length)");
					uint u32SerialNumber = System.BitConverter.ToUInt32(bySerialNumber,0);
					return u32SerialNumber.ToString().PadLeft(8,'0');
				}
			}
		}

		/// <summary>
		/// Serial number(s) of connected CAN devices
		/// </summary>
		public override string SerialNumber
		{
			get
			{
				lock(this)
				{
					if(m_bConnected == false)
						ThrowError(DeviceError.E_NOCOMMPORT);
					// With TakeSerialNumberBT, the unit at CAN id 1 is read by changing the
					// framing layer's CanID directly. The cached device fields therefore stay
					// those of the current box, and the previous id is restored right after the
					// read.
					if(m_bTakeSerialNumberBT == true)
					{
						int iCanID = m_obberaProtokoll.CanID;
						m_obberaProtokoll.CanID = 1;
						byte[] bySerialNumber = SimpleCANGet(OPCodeCAN350.OBBERA_SERIAL,4);
						m_obberaProtokoll.CanID = iCanID;
						if(bySerialNumber == null)
							ThrowError(DeviceError.E_BADOPCODE,"get_SerialNumber: Error reading serial number");
						if(bySerialNumber.Length != 4)
							ThrowError(DeviceError.E_BADOPCODE,"get_SerialNumber: Error reading serial number (array length)");
						uint u32SerialNumber = System.BitConverter.ToUInt32(bySerialNumber,0);
						return u32SerialNumber.ToString().PadLeft(8,'0');
					}
					// Otherwise every box is read in turn and listed as its eight-digit number
					// followed by its CAN id in parentheses, separated by commas. Example:
					// 00012345 (1), 00067890 (3). The saved CanID is restored after the loop.
					string strSerialNumbers = "";
					int iSavedCanID = m_obberaProtokoll.CanID;
					for(int i = 0; i < m_messboxes.Count; i++)
					{
						Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
						m_obberaProtokoll.CanID = messbox.CanID;
						byte[] bySerialNumber = SimpleCANGet(OPCodeCAN350.OBBERA_SERIAL,4);
						if(bySerialNumber == null)
							ThrowError(DeviceError.E_BADOPCODE,"get_SerialNumber: Error reading serial number");
						if(bySerialNumber.Length != 4)
							ThrowError(DeviceError.E_BADOPCODE,"get_SerialNumber: Error reading serial number (array length)");
						uint u32SerialNumber = System.BitConverter.ToUInt32(bySerialNumber,0);
						if(strSerialNumbers.Length > 0)
							strSerialNumbers += ", ";
						strSerialNumbers += u32SerialNumber.ToString().PadLeft(8,'0') + " (" + messbox.CanID + ")";
					}
					m_obberaProtokoll.CanID = iSavedCanID;
					return strSerialNumbers;
				}
			}
		}

		/// <summary>
		/// Get firmware version as string
		/// </summary>
		public virtual string FirmwareVersion
		{
			get
			{
				lock(this)
				{
					if(m_bConnected == false)
						ThrowError(DeviceError.E_NOCOMMPORT);
					// Byte 1 is the major and byte 0 the minor part, both shown in hex.
					// m_iFirmwareVersion keeps the low nibble of byte 1 times 256 plus byte 0.
					// Example: bytes 12 01 give the text 1.12 and 0x112, which is 274.
					byte[] byFirmware = SimpleCANGet(OPCodeCAN350.OBBERA_FWVER,2);
					m_iFirmwareVersion = byFirmware[0] + 256*(byFirmware[1] & 0xf);
					return String.Format("{0:X01}.{1:X02}",byFirmware[1],byFirmware[0]);
				}
			}
		}

		/// <summary>
		/// Checks whether instrument supports multiple programs; is public to be able to check
		/// at a real instrument with other connection
		/// </summary>
		/// <returns></returns>
		public bool HasMultiplePrograms()
		{
			// Only the listed types are asked; others report false without traffic.
			if(m_deviceType == DeviceType.INSTOCK_350 ||
				m_deviceType == DeviceType.BT1000 ||
				m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
				m_deviceType == DeviceType.INSTOCK_350_RGA)
			{
				lock(this)
				{
					if(m_bConnected == false)
						ThrowError(DeviceError.E_NOCOMMPORT);
					byte[] byFirmware = SimpleCANGet(OPCodeCAN350.OBBERA_FWVER,2);

					// Multiple programs need major 2 or higher, or major 1 with a minor of at
					// least 64 (0x40), which is version 1.40 as FirmwareVersion shows it. Example:
					// bytes 40 01 return true, 3F 01 return false.
					if ( byFirmware[1] > 1 )
						return true;
							
					if( byFirmware[1] == 1 && byFirmware[0] >= 64 )
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Query free memory
		/// </summary>
		public virtual int FreeMemory
		{
			get
			{
				lock(this)
				{
					if(m_bConnected == false)
						ThrowError(DeviceError.E_NOCOMMPORT);
					// Returns the percentage of installed memory still free. Example: 200000
					// installed and 50000 free give 25.0; Math.Round makes 25, adding 0.5 gives
					// 25.5, and the int cast returns 25.
					byte[] byInst = SimpleCANGet(OPCodeCAN350.OBBERA_MEMINST,4);
					byte[] byAvail = SimpleCANGet(OPCodeCAN350.OBBERA_MEMAVAIL,4);
					int iInst =		System.BitConverter.ToInt32(byInst,0);
					int iAvail =	System.BitConverter.ToInt32(byAvail,0);
					return (int)(Math.Round(100.0*iAvail/iInst) + 0.5);
				}
			}
		}


		/// <summary>
		/// Name of CAN device target
		/// </summary>
		public override string DeviceName 
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// Two attempts at most: a null reply, or one not exactly 21 bytes long, is
					// retried once, and a second failure reports E_BADOPCODE.
					bool bSecondTry = true;
					byte[] byDeviceName;
					while(true)
					{
						byDeviceName = SimpleCANGet(OPCodeCAN350.OBBERA_DEVICENAME,21);
						if(byDeviceName == null)
						{
							if(!bSecondTry)
								ThrowError(DeviceError.E_BADOPCODE);
							bSecondTry = false;
						}
						else if(byDeviceName.Length == 21)
							break;
						else
						{
							if(!bSecondTry)
								ThrowError(DeviceError.E_BADOPCODE);
							bSecondTry = false;
						}
					}
					return ElnoRex.Codepage.AsciiToString(byDeviceName,m_iCodepage);
				}
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// The name is encoded with the current codepage and cut to 20 bytes. The
					// 21-byte field starts zeroed, so byte 20 and any unused tail stay zero.
					byte[] byUCName = ElnoRex.Codepage.StringToAscii(value,m_iCodepage);
					byte[] byDeviceName = new byte[21];
					for(int i = 0; i < 21; i++)
						byDeviceName[i] = 0;
					int iLen = byUCName.Length;
					if(iLen > 20)
						iLen = 20;
					for(int i = 0; i < iLen; i++)
						byDeviceName[i] = byUCName[i];
					if(this.SimpleCANPut(OPCodeCAN350.OBBERA_DEVICENAME,byDeviceName) == false)
						ThrowError(DeviceError.E_PUTTIME,"set_DeviceName: Writing new name");
				}
			}
		}


		private void EnableBlutooth(bool bEnable)
		{
			// Writes the enable flag to every box of the listed types, switching CanID for each
			// one. Errors are swallowed so that one box does not stop the others, and CanID is
			// left on the last such box.
			if(m_messboxes == null)
				return;
			for(int i = 0; i < m_messboxes.Count; i++)
			{
				Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
				switch(messbox.DeviceType)
				{
					case DeviceType.BT1000:
					case DeviceType.INSTOCK_350:
					case DeviceType.INSTOCK_350_RGA:
					case DeviceType.INSTOCK_350_WINSTEVO:
						try
						{
							byte[] byData = new Byte[1];
							byData[0] = bEnable?(byte)1:(byte)0;
							CanID = messbox.CanID;
							SimpleCANPut(OPCodeCAN350.OBBERA_BLUETOOTH,byData);
						}
						catch
						{}
						break;
				}
			}
		}

		/// <summary>
		/// Name of connection
		/// </summary>
		public override string Name
		{
			get
			{
				// Display text: the 314 ident for a 314, otherwise a fixed family name.
				string strActualName = "obbera 350 S/M/XL";
				if(m_deviceType == DeviceType.INSTOCK_314)
					strActualName = m_strIdent314;
				return strActualName;
			}
		}

		private void DumpBuffer(byte[] buffer)
		{
			// Logs the bytes as two-digit hex values separated by spaces, or a note when the
			// buffer is null. Example: 42 0A logs as Buffer 42 0A.
			if(buffer == null)
				OnLogMessage(LogType.INFO,999,"Buffer is null");
			else
			{
				string strDump = "Buffer ";
				for(int i = 0; i < buffer.Length; i++)
					strDump += buffer[i].ToString("X02") + " ";
				this.OnLogMessage(LogType.INFO,999,strDump);
			}
		}

		#region Load Locations
		/// <summary>
		/// Load Locations at connected target
		/// </summary>
		/// <param name="locations"></param>
		public override void LoadLocations(LocationDescr[] locations)
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			
			// Changing locations is refused for a 314 whose program is running.
			if(m_deviceType == DeviceType.INSTOCK_314 && GetState() == 2)	// Running
				ThrowError(DeviceError.E_ERROR350_PROG_RUNNING);

			lock(this)
			{
				// Each location is created through AddLocation, which also makes it the active
				// description.
				int iLocations = locations.Length;
				for(int i = 0; i < iLocations; i++)
				{
					string strLocation = locations[i].strLocation;
					AddLocation(strLocation,locations[i].TelltaleNumber);
				}
			}
		}
		#endregion
		#region Change Locations
		/// <summary>
		/// Change Location at connected target
		/// </summary>
		/// <param name="locations"></param>
		public override void ChangeLocation(LocationDescr location)
		{
			// Not supported any more: Dialog supports this
			
		}
		#endregion
		#region set get Descriptions
		/// <summary>
		/// get/set active location string in Control Unit
		/// </summary>
		public override string ActualLocation
		{
			get
			{
				// The active description is a 183-byte record; bytes 36-56 hold the location name,
				// decoded with the current codepage.
				byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_ACTIVEDESC,183);
				if(byBuffer == null)
					ThrowError(DeviceError.E_BADOPCODE,"get_ActualLocation: Reading active desc");
				byte[] byLocID = new Byte[21];
				for(int i = 0; i < 21; i++)
					byLocID[i] = byBuffer[36 + i];
				return ElnoRex.Codepage.AsciiToString(byLocID,m_iCodepage);
			}
			set
			{
				// Read-modify-write: the whole record is read, the name goes into both the field
				// at 15 and the name field at 36, and the record is put back.
				byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_ACTIVEDESC,183);
				if(byBuffer == null)
					ThrowError(DeviceError.E_BADOPCODE,"set_ActualLocation: Reading active desc");
				// copy new name
				byte[] byName = ElnoRex.Codepage.StringToAscii(value,m_iCodepage);
				// A zero at index 20 stops the copy loop after at most 21 bytes, so longer names
				// are cut to 20 characters plus the terminator.
				if(byName.Length > 20)
					byName[20] = 0;
				for(int i = 0; i < byName.Length; i++)
				{
					byBuffer[15+i] = byName[i];
					byBuffer[36+i] = byName[i];
					if(byName[i] == 0)
						break;
				}

				// write back to instrument
				if(this.SimpleCANPut(OPCodeCAN350.OBBERA_ACTIVEDESC,byBuffer) == false)
					ThrowError(DeviceError.E_PUTTIME,"set_ActualLocation: Writing active desc");
			}
		}
		#endregion
		#region Add Locations
		private int GetNumLocations(byte[] byFolderID)
		{
			// Select-then-result pair: the folder path is written with COUNT_SELECT, then the
			// 16-bit count is read from COUNT_RESULT.
			if(SimpleCANPut(OPCodeCAN350.OBBERA_COUNT_SELECT,byFolderID) == false)
				ThrowError(DeviceError.E_BADOPCODE,"GetNumLocation (1)");
			byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_COUNT_RESULT,2);
			if(byBuffer == null)
				ThrowError(DeviceError.E_BADOPCODE,"GetNumLocation (2)");
			int iCount = System.BitConverter.ToUInt16(byBuffer,0);
			return iCount;
		}

		private int GetState()
		{
			// Returns the program state byte; callers treat 2 as a running program.
			byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_PROG_STATE,1);
			if(byBuffer == null)
				ThrowError(DeviceError.E_BADOPCODE,"GetState");
			return byBuffer[0];
		}

		private int GetNumProts(string strOrt)
		{
			// Writes the location name as a 21-byte zero-padded field, then reads the 16-bit
			// protocol count for it.
			byte[] byName = ElnoRex.Codepage.StringToAscii(strOrt,m_iCodepage);
			byte[] byNameString = new Byte[21];
			for(int i = 0; i < 21; i++)
				byNameString[i] = 0;
			int iLenName = byName.Length;
			for(int i = 0; i < iLenName; i++)
				byNameString[i] = byName[i];
			if(SimpleCANPut(OPCodeCAN350.OBBERA_GETPROTNUM_SEL,byNameString) == false)
				ThrowError(DeviceError.E_BADOPCODE,"GetNumProts (1)");
			byte[] byNumLength = SimpleCANGet(OPCodeCAN350.OBBERA_GETPROTNUM_RES,2);
			if(byNumLength == null)
				ThrowError(DeviceError.E_BADOPCODE,"GetNumProts (2)");
			return System.BitConverter.ToInt16(byNumLength,0);
		}


		#endregion


		/// <summary>
		/// Current CAN ID
		/// </summary>
		public virtual int CanID
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				// Returns the id the framing layer addresses, not a separately stored copy.
				return m_obberaProtokoll.CanID;
			}
			set
			{
				if(m_bConnected)
				{
					// Setting the id also reloads m_deviceType, codepage, multi-program and
					// Unicode flags from the matching Messbox. If none matches, m_deviceType stays
					// 0 and the other fields keep their previous values.
					m_obberaProtokoll.CanID = value;
					m_deviceType = 0;
					for(int i = 0; i < m_messboxes.Count; i++)
					{
						Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
						if(messbox.CanID == value)
						{
							m_deviceType = messbox.DeviceType;
							m_iCodepage = messbox.Codepage;
							m_bHasMultiplePrograms = messbox.HasMultiplePrograms;
							m_bIsUnicode = messbox.IsUnicode;
						}
					}
				}
				else
				{
					// Selecting a box without a connection is logged and reported as E_NOCOMMPORT.
					OnLogMessage(LogType.INFO,112,"Error 1 CanID set");
					ThrowError(DeviceError.E_NOCOMMPORT);
				}
			}
		}

		/// <summary>
		/// Additional decimal places in online values
		/// </summary>
		public override int AdditionalOnlineDigits
		{
			get{return m_AdditionalOnlineDigits;}
			set{m_AdditionalOnlineDigits = value;}
		}

		/// <summary>
		/// GUI only: Set phase in online program dialog
		/// </summary>
		/// <param name="iPhase"></param>
		public override void SetOnlinePhase(int iPhase)
		{
			// For each box, phase 0 switches the pump on and sets Measuring, and phase 1 switches
			// it off and sets FreshAir; other phases do nothing. Each box gets up to five attempts
			// before E_BADOPCODE.
			for(int i = 0; i < m_messboxes.Count; i++)
			{
				Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
				this.CanID = messbox.CanID;
				// m_deviceType is taken from the box again so that the type-gated PumpOn and
				// StatusBox act on it.
				m_deviceType = messbox.DeviceType;
				int iRetries = 0;
				while(true)
				{
					try
					{
						switch(iPhase)
						{
							case 0:
								this.PumpOn(true);
								this.StatusBox = StatusBox.Measuring;
								break;
							case 1:
								this.PumpOn(false);
								this.StatusBox = StatusBox.FreshAir;
								break;
							default:
								break;
						}
					}
					catch
					{
						iRetries++;
						if(iRetries < 5)
							continue;
						this.ThrowError(DeviceError.E_BADOPCODE,"SetOnlinePhase");
					}
					break;
				}
			}
		}


		/// <summary>
		/// Get Status for specified instrument
		/// </summary>
		public virtual StatusBox GetStatusBox(int iCanID)
		{
			lock(this)
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				// The type test uses the type of the currently selected box, not that of iCanID.
				// Only the read itself goes to iCanID, and the previous framing-layer id is
				// restored so that the cached fields stay valid.
				if(m_deviceType == DeviceType.INSTOCK_350 ||
					m_deviceType == DeviceType.BT1000 ||
					m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
					m_deviceType == DeviceType.INSTOCK_350_RGA)
				{
					int iSavedCanID = m_obberaProtokoll.CanID;
					m_obberaProtokoll.CanID = iCanID;
					byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_STATUSBOX,4);
					m_obberaProtokoll.CanID = iSavedCanID;
					if(byBuffer == null)
						ThrowError(DeviceError.E_BADOPCODE,"get_StatusBox: Error reading status");
					// Only the first of the four bytes is the status.
					StatusBox status = (StatusBox)byBuffer[0];
					return status;
				}
				else
					return StatusBox.HasNoPhase;
			}
		}


		/// <summary>
		/// get/set StatusBox in Instrument; is set to semi-Maritime mode if status > 3
		/// </summary>
		public virtual StatusBox StatusBox
		{
			get
			{
				lock(this)
				{
					if(m_bConnected == false)
						ThrowError(DeviceError.E_NOCOMMPORT);
					this.OnLogMessage(LogType.INFO,101,"get status box "+m_deviceType);
					if(m_deviceType == DeviceType.INSTOCK_350 ||
						m_deviceType == DeviceType.BT1000 ||
						m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
						m_deviceType == DeviceType.INSTOCK_350_RGA 
						)
						{
							// The status is the first byte of a 4-byte record. Types outside the
							// list report HasNoPhase without traffic.
							byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_STATUSBOX,4);
							if(byBuffer == null)
								ThrowError(DeviceError.E_BADOPCODE,"get_StatusBox: Error reading status");
							StatusBox status = (StatusBox)byBuffer[0];
							return status;
						}
					else
						return StatusBox.HasNoPhase;
				}
			}
			set
			{
				lock(this)
				{
					if(m_bConnected == false)
						ThrowError(DeviceError.E_NOCOMMPORT);
					if(m_deviceType == DeviceType.INSTOCK_350 ||
						m_deviceType == DeviceType.BT1000 ||
						m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
						m_deviceType == DeviceType.INSTOCK_350_RGA)
						{
							// Read-modify-write: only byte 0 is replaced, so the other three bytes
							// are written back unchanged. The put's result is not checked.
							byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_STATUSBOX,4);
							if(byBuffer == null)
								ThrowError(DeviceError.E_BADOPCODE,"put_StatusBox: Error reading status");
							byBuffer[0] = (byte)value;
							SimpleCANPut(OPCodeCAN350.OBBERA_STATUSBOX,byBuffer);
						}
				}
			}
		}

		/// <summary>
		/// GUI only: Has Instrument online options?
		/// </summary>
		/// <returns></returns>
		public override bool HasOnlineOptions()
		{
			return true;
		}
		/// <summary>
		/// GUI only: Create online option panel
		/// </summary>
		/// <returns></returns>
		public override Panel CreateOnlineOptionsPanel()
		{
			// The panel is kept so that StartOnline and StopOnline can set its OnlineActive flag.
			m_onlineOptionsPanel = new OnlineOptionsPanel(this);
			return m_onlineOptionsPanel;
		}

		/// <summary>
		/// Read channel configuration of the connected measuring box
		/// </summary>
		/// <returns></returns>
		public MessboxChannel[] ReadOnlineConfigurationMessbox()
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			switch(m_deviceType)
			{
				case DeviceType.MESSBOX_300:
				case DeviceType.BT1000:
				case DeviceType.INSTOCK_350:
				case DeviceType.INSTOCK_350_RGA:
				case DeviceType.INSTOCK_350_WINSTEVO:
					break;
				default:
					ThrowError(DeviceError.E_NOT_IMPLEMENTED);
					break;
			}
			lock(this)
			{
				byte[] byCount = SimpleCANGet(OPCodeCAN350.OBBERA_CHANNELINFO,1);
				// The count byte holds the number of channels minus one. Example: 5 means six
				// channels, read at sub-indices 1 to 6.
				int iNumChannels = byCount[0] + 1;
				MessboxChannel[] channels = new MessboxChannel[iNumChannels];
				for(int i = 0; i < iNumChannels; i++)
				{
					byte[] byChannel = SimpleCANGet(OPCodeCAN350.OBBERA_CHANNELINFO,7,i + 1);
					if(byChannel == null)
						ThrowError(DeviceError.E_BADOPCODE);
					channels[i] = new MessboxChannel();
					// Each 7-byte channel record gives the name text (the whole record decoded and
					// trimmed), the ident in byte 5 and the unit in byte 6.
					channels[i].Name = ElnoRex.Codepage.AsciiToString(byChannel,m_iCodepage).Trim();
					channels[i].Ident = (Ident350)byChannel[5];
					channels[i].Unit = (Einheit)byChannel[6];
				}
				return channels;
			}
		}

		/// <summary>
		/// Online channels of all directly connected instruments (unit and name, the CAN id when there are several boxes)
		/// </summary>
		/// <returns></returns>
		public override string[] ReadOnlineConfiguration()
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			lock(this)
			{
				// Collects display texts over all boxes, skipping VU, 311 and 350 boxes. It stores
				// each box's channel count in NumOnlineChannels so that ReadOnlineValues can skip
				// its own count request.
				ArrayList alChannels = new ArrayList();
				for(int i = 0; i < m_messboxes.Count; i++)
				{
					Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
					CanID = messbox.CanID;
					m_deviceType = messbox.DeviceType;
					if(m_deviceType == DeviceType.INSTOCK_350_VU ||
						m_deviceType == DeviceType.MESSBOX_311 ||
						m_deviceType == DeviceType.MESSBOX_350)
						continue;
					// Types without channel info use the online measured-value list: the unit
					// comes from byte 4 of each value and a short name from its extension text.
					if(m_deviceType != DeviceType.INSTOCK_350 && m_deviceType != DeviceType.BT1000 && m_deviceType != DeviceType.MESSBOX_300 &&
						m_deviceType != DeviceType.INSTOCK_350_WINSTEVO && m_deviceType != DeviceType.INSTOCK_350_RGA)
					{
						// other than the measuring boxes (the 314, control units, ...) there is no channel info: the channels are the OC measured values
						// as ReadOnlineValues reads them (unit, name as the 454's OCEXT)
						messbox.NumOnlineChannels = System.BitConverter.ToInt16(SimpleCANGet(OPCodeCAN350.OBBERA_OCMEASVAL,2),0);
						for(int j = 0; j < messbox.NumOnlineChannels; j++)
							alChannels.Add(Unit.GetText314(SimpleCANGet(OPCodeCAN350.OBBERA_OCMEASVAL,7,j + 1)[4]) + " " +
								ElnoRex.Codepage.AsciiToString(SimpleCANGet(OPCodeCAN350.OBBERA_OCEXT,5,j + 1),m_iCodepage).Trim());
						continue;
					}
					// Box types with channel info use ReadOnlineConfigurationMessbox. The CAN id
					// is appended in parentheses only when more than one box is connected.
					MessboxChannel[] channels = ReadOnlineConfigurationMessbox();
					foreach(MessboxChannel channel in channels)
						alChannels.Add((ElnoRex.Unit.GetUnitName(channel.Unit.ToString()) + " " + channel.Name).Trim() +
							(m_messboxes.Count > 1 ? " (" + messbox.CanID + ")" : ""));
					messbox.NumOnlineChannels = channels.Length;
				}
				return (string[])alChannels.ToArray(typeof(string));
			}
		}

		/// <summary>
		/// Read actual values of the connected measuring box
		/// </summary>
		/// <param name="channels"></param>
		public void GetActualValuesMessbox(MessboxChannel[] channels)
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			switch(m_deviceType)
			{
				case DeviceType.MESSBOX_300:
				case DeviceType.BT1000:
				case DeviceType.INSTOCK_350:
				case DeviceType.INSTOCK_350_RGA:
				case DeviceType.INSTOCK_350_WINSTEVO:
					break;
				default:
					ThrowError(DeviceError.E_NOT_IMPLEMENTED);
					break;
			}
			lock(this)
			{
				// Every channel starts with a placeholder, so a count mismatch or a failed read
				// leaves visible markers instead of stale values.
				for(int i = 0; i < channels.Length; i++)
					channels[i].ActualValue = "-*-*-*";
				byte[] byCount = SimpleCANGet(OPCodeCAN350.OBBERA_CHANNELINFO,1);
				int iNumChannels = byCount[0] + 1;
				// If the instrument's channel count differs from the array length, the call
				// returns with all placeholders in place.
				if(iNumChannels != channels.Length)
					return;
				// All values come in one read of seven bytes per channel: the value at 0-3, read
				// both as float and as int, and the digit count at byte 6.
				byte[] byValues = SimpleCANGet(OPCodeCAN350.OBBERA_ALLOCMEASVAL,iNumChannels*7);
				if(byValues == null)
					return;
				for(int i = 0; i < iNumChannels; i++)
				{
					try
					{
						float fMeasValue = System.BitConverter.ToSingle(byValues,7*i);
						int iIntMeasValue = System.BitConverter.ToInt32(byValues,7*i);
						int iNumDigs = byValues[7*i+6];
						// Each additional digit lowers the digit byte by one, wrapping from 0 to
						// 255. Example: digits 2 with three additional digits give 1, then 0, then
						// 255.
						for(int k = 0; k < m_AdditionalOnlineDigits; k++)
						{
							if(iNumDigs == 0)
								iNumDigs = 255;
							else
								iNumDigs--;
						}
						// Pump and AW_GT channels get the fixed codes 254 and 255, overriding the
						// adjusted digits.
						if(channels[i].Ident == Ident350.AW_PUMPE)
							iNumDigs = 254;
						if(channels[i].Ident == Ident350.AW_GT)
							iNumDigs = 255;
						channels[i].ActualValue = ConvertValueToString(fMeasValue,iIntMeasValue,iNumDigs,
							NumberFormatInfo.CurrentInfo);
					}
					catch
					{
						// A channel that fails to convert shows a dash.
						channels[i].ActualValue = "-";
					}
				}
			}
		}

		/// <summary>
		/// Switch pump on or off
		/// </summary>
		/// <param name="bOn"></param>
		public virtual void PumpOn(bool bOn)
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			switch(m_deviceType)
			{
				case DeviceType.BT1000:
				case DeviceType.INSTOCK_350:
				case DeviceType.INSTOCK_350_RGA:
				case DeviceType.INSTOCK_350_WINSTEVO:
					lock(this)
					{
						// Reads the pump state and writes only when it differs, so repeated calls
						// cost one read each. Other types are ignored.
						byte[] byPump = SimpleCANGet(OPCodeCAN350.OBBERA_PUMPONOFF,1);
						if(byPump == null)
							ThrowError(DeviceError.E_BADOPCODE,"PumpOn (1)");
						byte[] byNewPump = new Byte[1];
						byNewPump[0] = bOn?(byte)1:(byte)0;
						if(byPump[0] != byNewPump[0] && SimpleCANPut(OPCodeCAN350.OBBERA_PUMPONOFF,byNewPump) == false)
							ThrowError(DeviceError.E_BADOPCODE,"PumpOn (2)");
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Get/Set start/stop of differential pressure measurement
		/// </summary>
		public PDiffSettings PDiffStartStop
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				// Types outside the list get default settings without traffic.
				PDiffSettings settings = new PDiffSettings();
				switch(m_deviceType)
				{
					case DeviceType.BT1000:
					case DeviceType.INSTOCK_350:
					case DeviceType.INSTOCK_350_RGA:
					case DeviceType.INSTOCK_350_WINSTEVO:
						lock(this)
						{
							byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_PDIFFSTARTSTOP,2);
							if(byBuffer == null)
								ThrowError(DeviceError.E_BADOPCODE,"get_PDiffStartStop");
							// Byte 0 is the type and byte 1 the start/stop value.
							settings.Type = byBuffer[0];
							settings.StartStop = byBuffer[1];
						}
						break;
				}
				return settings;
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				switch(m_deviceType)
				{
					case DeviceType.BT1000:
					case DeviceType.INSTOCK_350:
					case DeviceType.INSTOCK_350_RGA:
					case DeviceType.INSTOCK_350_WINSTEVO:
						lock(this)
						{
							byte[] byBuffer = new Byte[2];
							byBuffer[0] = (byte)value.Type;
							byBuffer[1] = (byte)value.StartStop;
							if(SimpleCANPut(OPCodeCAN350.OBBERA_PDIFFSTARTSTOP,byBuffer) == false)
								ThrowError(DeviceError.E_BADOPCODE,"set_PDiffStartStop");
						}
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Get differential pressure value
		/// </summary>
		/// <returns></returns>
		public MeasVal GetPDiffVal()
		{
			MeasVal measVal = new MeasVal();
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			switch(m_deviceType)
			{
				case DeviceType.BT1000:
				case DeviceType.INSTOCK_350:
				case DeviceType.INSTOCK_350_RGA:
				case DeviceType.INSTOCK_350_WINSTEVO:
					lock(this)
					{
						// Seven-byte value record: a float at 0-3, the unit at 4 and the precision
						// at 6. Other types return a default MeasVal.
						byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_PDIFFVAL,7);
						if(byBuffer == null)
							ThrowError(DeviceError.E_BADOPCODE,"GetPDiffVal");
						measVal.Value = System.BitConverter.ToSingle(byBuffer,0);
						measVal.Unit = (Einheit)byBuffer[4];
						measVal.Precision = byBuffer[6];
					}
					break;
			}
			return measVal;
		}

		/// <summary>
		/// Set dilution factor
		/// </summary>
		public virtual int DilutionFactor
		{
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				switch(m_deviceType)
				{
					case DeviceType.BT1000:
					case DeviceType.INSTOCK_350:
					case DeviceType.INSTOCK_350_RGA:
					case DeviceType.INSTOCK_350_WINSTEVO:
						lock(this)
						{
							// Byte 52 of the 53-byte RGA parameter record holds the factor. A
							// positive value is stored there with the all-dilution flag 0; zero or
							// less stores 0 with flag 1. Example: 5 writes byte 52 = 5 and flag 0.
							byte[] byParameter = SimpleCANGet(OPCodeCAN350.OBBERA_PARAMETERRGA,53);
							if(byParameter == null)
								ThrowError(DeviceError.E_BADOPCODE,"set_Dilution Factor get TPARAMTERRGA");
							byte[] byDilutionAll = new Byte[1];
							if(value > 0)
							{
								byParameter[52] = (byte)value;
								byDilutionAll[0] = 0;
							}
							else
							{
								byParameter[52] = 0;
								byDilutionAll[0] = 1;
							}
							// The parameter write gets a 3 s first-byte timeout, restored right
							// after. The flag put's result is not checked.
							int iSavedTimeout = m_obberaProtokoll.Transactor.InitialTimeout;
							m_obberaProtokoll.Transactor.InitialTimeout = 3000;
							if(SimpleCANPut(OPCodeCAN350.OBBERA_PARAMETERRGA,byParameter) == false)
								ThrowError(DeviceError.E_BADOPCODE,"set_Dilution Factor put TPARAMTERRGA");
							m_obberaProtokoll.Transactor.InitialTimeout = iSavedTimeout;
							SimpleCANPut(OPCodeCAN350.OBBERA_DILUTION_ALL,byDilutionAll);
						}
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Get/Set measurement parameters
		/// </summary>
		public virtual ParameterRGA350 ParameterRGA
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				ParameterRGA350 parameter = new ParameterRGA350();
				switch(m_deviceType)
				{
					case DeviceType.BT1000:
					case DeviceType.INSTOCK_350:
					case DeviceType.INSTOCK_350_RGA:
					case DeviceType.INSTOCK_350_WINSTEVO:
						lock(this)
						{
							// RGA record of 53 bytes: floats at 0 temperature, 4 humidity, 8, 12
							// and 16 absolute, barometric and differential pressure, 20 height, 24
							// pitot factor, 28 correction, 32 area; bytes 36-37 diameter type and
							// selection; float 38; byte 42; float 43; float 47 dew point; byte 51
							// NO2 addition.
							byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_PARAMETERRGA,53);
							if(byBuffer == null)
								ThrowError(DeviceError.E_BADOPCODE,"get_ParameterRGA RGA");
							parameter.Temperature = System.BitConverter.ToSingle(byBuffer,0);
							parameter.Humidity = System.BitConverter.ToSingle(byBuffer,4);
							parameter.PressureAbs = System.BitConverter.ToSingle(byBuffer,8);
							parameter.PressureBarom = System.BitConverter.ToSingle(byBuffer,12);
							parameter.PressureDiff = System.BitConverter.ToSingle(byBuffer,16);
							parameter.Height = System.BitConverter.ToSingle(byBuffer,20);
							parameter.PitotTubeFactor = System.BitConverter.ToSingle(byBuffer,24);
							parameter.CorrectionFactor = System.BitConverter.ToSingle(byBuffer,28);
							parameter.DiameterM2 = System.BitConverter.ToSingle(byBuffer,32);
							parameter.DiameterType = byBuffer[36];
							parameter.DiameterSel1 = byBuffer[37];
							parameter.DiameterValue1 = System.BitConverter.ToSingle(byBuffer,38);
							parameter.DiameterSel2 = byBuffer[42];
							parameter.DiameterValue2 = System.BitConverter.ToSingle(byBuffer,43);
							parameter.Dewpoint = System.BitConverter.ToSingle(byBuffer,47);
							parameter.NO2Addition = byBuffer[51];
						}
						break;
					case DeviceType.KLIMA_454:
					case DeviceType.CONTROL_UNIT_350:
						// The KL record has the same layout up to byte 46 but is only 51 bytes
						// long, so dew point is NaN and NO2 addition 0.
						byte[] byBufferKL = SimpleCANGet(OPCodeCAN350.OBBERA_PARAMETERKL,51);
						if(byBufferKL == null)
							ThrowError(DeviceError.E_BADOPCODE,"get_ParameterRGA KL");
						parameter.Temperature = System.BitConverter.ToSingle(byBufferKL,0);
						parameter.Humidity = System.BitConverter.ToSingle(byBufferKL,4);
						parameter.PressureAbs = System.BitConverter.ToSingle(byBufferKL,8);
						parameter.PressureBarom = System.BitConverter.ToSingle(byBufferKL,12);
						parameter.PressureDiff = System.BitConverter.ToSingle(byBufferKL,16);
						parameter.Height = System.BitConverter.ToSingle(byBufferKL,20);
						parameter.PitotTubeFactor = System.BitConverter.ToSingle(byBufferKL,24);
						parameter.CorrectionFactor = System.BitConverter.ToSingle(byBufferKL,28);
						parameter.DiameterM2 = System.BitConverter.ToSingle(byBufferKL,32);
						parameter.DiameterType = byBufferKL[36];
						parameter.DiameterSel1 = byBufferKL[37];
						parameter.DiameterValue1 = System.BitConverter.ToSingle(byBufferKL,38);
						parameter.DiameterSel2 = byBufferKL[42];
						parameter.DiameterValue2 = System.BitConverter.ToSingle(byBufferKL,43);
						parameter.Dewpoint = float.NaN;
						parameter.NO2Addition = 0;
						break;
					default:
						ThrowError(DeviceError.E_NOT_IMPLEMENTED);
						break;
				}
				return parameter;
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				switch(m_deviceType)
				{
					case DeviceType.BT1000:
					case DeviceType.INSTOCK_350:
					case DeviceType.INSTOCK_350_RGA:
					case DeviceType.INSTOCK_350_WINSTEVO:
						lock(this)
						{
							// Read-modify-write: unmapped bytes, such as byte 52 holding the
							// dilution factor, are sent back as read.
							byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_PARAMETERRGA,53);
							if(byBuffer == null)
								ThrowError(DeviceError.E_BADOPCODE,"put_ParameteRGA get TPARAMTERRGA");
							System.BitConverter.GetBytes(value.PitotTubeFactor).CopyTo(byBuffer,24);
							System.BitConverter.GetBytes(value.CorrectionFactor).CopyTo(byBuffer,28);
							System.BitConverter.GetBytes(value.Temperature).CopyTo(byBuffer,0);
							System.BitConverter.GetBytes(value.Humidity).CopyTo(byBuffer,4);
							System.BitConverter.GetBytes(value.PressureAbs).CopyTo(byBuffer,8);
							System.BitConverter.GetBytes(value.PressureBarom).CopyTo(byBuffer,12);
							System.BitConverter.GetBytes(value.PressureDiff).CopyTo(byBuffer,16);
							System.BitConverter.GetBytes(value.Height).CopyTo(byBuffer,20);
							System.BitConverter.GetBytes(value.DiameterValue1).CopyTo(byBuffer,38);
							System.BitConverter.GetBytes(value.DiameterValue2).CopyTo(byBuffer,43);
							System.BitConverter.GetBytes(value.DiameterM2).CopyTo(byBuffer,32);
							byBuffer[36] = (byte)value.DiameterType;
							byBuffer[37] = (byte)value.DiameterSel1;
							byBuffer[42] = (byte)value.DiameterSel2;
							byBuffer[51] = (byte)value.NO2Addition;
							System.BitConverter.GetBytes(value.Dewpoint).CopyTo(byBuffer,47);
							if(SimpleCANPut(OPCodeCAN350.OBBERA_PARAMETERRGA,byBuffer) == false)
								ThrowError(DeviceError.E_BADOPCODE,"put_ParameterRGA put TPARAMTERRGA");
						}
						break;
					case DeviceType.KLIMA_454:
					case DeviceType.CONTROL_UNIT_350:
						lock(this)
						{
							// Same read-modify-write for the KL record, without the dew point and
							// NO2 fields.
							byte[] byBufferKL = SimpleCANGet(OPCodeCAN350.OBBERA_PARAMETERKL,51);
							if(byBufferKL == null)
								ThrowError(DeviceError.E_BADOPCODE,"put_ParameteRGA get TPARAMTERKL");
							System.BitConverter.GetBytes(value.PitotTubeFactor).CopyTo(byBufferKL,24);
							System.BitConverter.GetBytes(value.CorrectionFactor).CopyTo(byBufferKL,28);
							System.BitConverter.GetBytes(value.Temperature).CopyTo(byBufferKL,0);
							System.BitConverter.GetBytes(value.Humidity).CopyTo(byBufferKL,4);
							System.BitConverter.GetBytes(value.PressureAbs).CopyTo(byBufferKL,8);
							System.BitConverter.GetBytes(value.PressureBarom).CopyTo(byBufferKL,12);
							System.BitConverter.GetBytes(value.PressureDiff).CopyTo(byBufferKL,16);
							System.BitConverter.GetBytes(value.Height).CopyTo(byBufferKL,20);
							System.BitConverter.GetBytes(value.DiameterValue1).CopyTo(byBufferKL,38);
							System.BitConverter.GetBytes(value.DiameterValue2).CopyTo(byBufferKL,43);
							System.BitConverter.GetBytes(value.DiameterM2).CopyTo(byBufferKL,32);
							byBufferKL[36] = (byte)value.DiameterType;
							byBufferKL[37] = (byte)value.DiameterSel1;
							byBufferKL[42] = (byte)value.DiameterSel2;
							if(SimpleCANPut(OPCodeCAN350.OBBERA_PARAMETERKL,byBufferKL) == false)
								ThrowError(DeviceError.E_BADOPCODE,"put_ParameterRGA put TPARAMTERKL");
						}
						break;
					default:
						ThrowError(DeviceError.E_NOT_IMPLEMENTED);
						break;
				}
			}
		}

		/// <summary>
		/// Minimum online cycle in seconds
		/// </summary>
		/// <returns></returns>
		public override int GetMinOnlineCycle()
		{
			// CAN connections allow one second per box. Other transports use 5·(boxes−2), but at
			// least 1. Example: 4 boxes give 10 s, and 2 boxes give 0 and therefore 1.
			int iCount = m_messboxes.Count;
			switch(m_connection350.Type)
			{
				case Obbera350ConnectionType.CAN:
				case Obbera350ConnectionType.CANUSB:
				case Obbera350ConnectionType.CAN_CALT350:
				case Obbera350ConnectionType.CAN_WIN3000:
				case Obbera350ConnectionType.CAN_AK350:
					return iCount;
				default:
					int iCycle = 5*(iCount - 2);
					if(iCycle < 1)
						iCycle = 1;
					return iCycle;
			}
		}

		/// <summary>
		/// Start online measurement
		/// </summary>
		public override void StartOnline()
		{
			// For each box, WINSTEVO types get dilution factor 5. Measuring types that are
			// charging are set to Zeroing instead of starting; the others are set to Measuring
			// with the pump on.
			for(int i = 0; i < m_messboxes.Count; i++)
			{
				Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
				CanID = messbox.CanID;
				m_deviceType = messbox.DeviceType;
				if(m_deviceType == DeviceType.INSTOCK_350_WINSTEVO)
					DilutionFactor = 5;
				if(m_deviceType == DeviceType.INSTOCK_350 ||
					m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
					m_deviceType == DeviceType.INSTOCK_350_RGA ||
					m_deviceType == DeviceType.BT1000)
				{
					if(this.StatusBox == StatusBox.Charging)
						this.StatusBox = StatusBox.Zeroing;
					else
					{
						this.StatusBox = StatusBox.Measuring;
						PumpOn(true);
					}
				}
			}
			// From here IsAlive stops pinging until StopOnline.
			m_bOnlineActive = true;
			if(m_onlineOptionsPanel != null)
				m_onlineOptionsPanel.OnlineActive = true;
		}

		/// <summary>
		/// Are all instruments ready for online measurement?
		/// </summary>
		/// <returns></returns>
		public override bool IsOnlineReady()
		{
			// Returns false at the first measuring box whose status is neither Measuring nor
			// FreshAir. Ready boxes before it have their pump switched on as a side effect.
			for(int i = 0; i < m_messboxes.Count; i++)
			{
				Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
				CanID = messbox.CanID;
				m_deviceType = messbox.DeviceType;
				if(m_deviceType == DeviceType.INSTOCK_350 ||
					m_deviceType == DeviceType.BT1000 ||
					m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
					m_deviceType == DeviceType.INSTOCK_350_RGA)
				{
					StatusBox status = this.StatusBox;
					if(status != StatusBox.Measuring && status != StatusBox.FreshAir)
						return false;
					PumpOn(true);
				}
			}
			return true;
		}

		/// <summary>
		/// Stop online measurement
		/// </summary>
		public override void StopOnline()
		{
			if(m_onlineOptionsPanel != null)
				m_onlineOptionsPanel.OnlineActive = false;
			m_bOnlineActive = false;
			// Pumps are switched off on every measuring box; statuses are left as they are.
			for(int i = 0; i < m_messboxes.Count; i++)
			{
				Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
				CanID = messbox.CanID;
				m_deviceType = messbox.DeviceType;
				if(m_deviceType == DeviceType.INSTOCK_350 ||
					m_deviceType == DeviceType.BT1000 ||
					m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
					m_deviceType == DeviceType.INSTOCK_350_RGA)
					PumpOn(false);
			}
		}

		/// <summary>
		/// get/set Online Values fresh air
		/// </summary>
		public bool OnlineValuesFreshAir
		{
			get{return m_bOnlineValuesFreshAir;}
			set{m_bOnlineValuesFreshAir = value;}
		}

		/// <summary>
		/// Online reading: All directly connected instruments
		/// </summary>
		/// <returns></returns>
		public override string[] ReadOnlineValues()
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			lock(this)
			{
				// Values of all boxes are concatenated in Messbox order. Each box's part is built
				// in astrBoxValues, and only its first iz entries are appended.
				string[] astrValues = new String[0];
				for(int i = 0; i < m_messboxes.Count; i++)
				{
					Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
					CanID = messbox.CanID;
					m_deviceType = messbox.DeviceType;
					if(m_deviceType == DeviceType.INSTOCK_350_VU ||
						m_deviceType == DeviceType.MESSBOX_311 ||
						m_deviceType == DeviceType.MESSBOX_350)
						continue;
					int iz = 0;
					DateTime dtStart = DateTime.Now;
					string[] astrBoxValues = null;
					if(m_deviceType == DeviceType.INSTOCK_350 ||
						m_deviceType == DeviceType.BT1000 ||
						m_deviceType == DeviceType.MESSBOX_300 ||
						m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
						m_deviceType == DeviceType.INSTOCK_350_RGA 
						)
					{
						// The channel count comes from the value cached by
						// ReadOnlineConfiguration, or from the instrument (count byte plus one)
						// when none is cached.
						int iNumChannels = messbox.NumOnlineChannels;
						if(iNumChannels <= 0)
						{
							byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_CHANNELINFO,1);
							if(byBuffer == null)
							{
								OnLogMessage(LogType.INFO,100,m_deviceType + " CANID " + messbox.CanID + 
									" ReadOnlineValues: Error reading ChannelInfo");
								ThrowError(DeviceError.E_BADOPCODE);
							}
							iNumChannels = byBuffer[0] + 1;
						}
						astrBoxValues = new string[iNumChannels];

						byte[] byStatus = null;
						// The status is read up to twice, and a second failure reports
						// E_BADOPCODE.
						for(int j = 0; j < 2; j++)
						{
							byStatus = SimpleCANGet(OPCodeCAN350.OBBERA_STATUSBOX,4);
							if(byStatus != null)
								break;
							OnLogMessage(LogType.INFO,100,m_deviceType + " CANID " + messbox.CanID + 
								" ReadOnlineValues: Error reading status");
						}
						if(byStatus == null)
							ThrowError(DeviceError.E_BADOPCODE);
						// Outside Measuring, unless fresh-air values are wanted, every channel is
						// shown as a dash.
						if(byStatus[0] != (int)StatusBox.Measuring && !this.m_bOnlineValuesFreshAir)
						{
							for(int ib = 0; ib < iNumChannels; ib++)
							{
								astrBoxValues[iz++] = "-";
							}
						}
						else
						{
							byte[] byBufferActualMeasuredValues = SimpleCANGet(OPCodeCAN350.OBBERA_ALLOCMEASVAL,iNumChannels*7);
							if(byBufferActualMeasuredValues == null)
							{
								OnLogMessage(LogType.INFO,101,m_deviceType + 
									" ReadOnlineValues: Error ALLOCMEASVAL");
								for(int ic = 0; ic < iNumChannels; ic++)
									astrBoxValues[iz++] = "-";
								OnLogMessage(LogType.INFO,101,m_deviceType + 
									" ReadOnlineValues: Error ALLOCMEASVAL");
							}
							else
							{
								// The last channel slot is filled with the box's Fuel text instead
								// of a measured value, so only the first iNumChannels-1 records
								// are formatted. Example: six channels give five values and the
								// fuel.
								for(int j = 0; j < iNumChannels - 1; j++)
								{
									float fMeasValue	= System.BitConverter.ToSingle(byBufferActualMeasuredValues,7*j);
									int		iIntMeasValue	= System.BitConverter.ToInt32(byBufferActualMeasuredValues,7*j);
									int		iNumDigs		= byBufferActualMeasuredValues[7*j+6];
									for(int ia = 0; ia < m_AdditionalOnlineDigits; ia++)
									{
										if(iNumDigs == 0)
											iNumDigs = 255;
										else
											iNumDigs--;
									}

									astrBoxValues[iz++] = ConvertValueToString(fMeasValue,iIntMeasValue,iNumDigs,
										NumberFormatInfo.CurrentInfo);
								}
								astrBoxValues[iz++] = messbox.Fuel;
							}
						}
					}
					else
					{
						// Other types read each online value separately. Channels whose unit byte
						// is 0 or 99 are left out, so iz can end below iNumChannels.
						int iNumChannels = messbox.NumOnlineChannels;
						if(iNumChannels <= 0)
						{
							byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_OCMEASVAL,2);
							if(byBuffer == null)
							{
								OnLogMessage(LogType.INFO,110,m_deviceType + 
									" ReadOnlineValues: Error reading OCMeasVal");
								ThrowError(DeviceError.E_BADOPCODE);
							}
							iNumChannels = System.BitConverter.ToInt16(byBuffer,0);
						}
						astrBoxValues = new string[iNumChannels];
						
						for(int j = 0; j < iNumChannels; j++)
						{
							byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_OCMEASVAL,7,j+1);
							if(byBuffer == null)
							{
								OnLogMessage(LogType.INFO,111,m_deviceType + 
									" ReadOnlineValues: Error reading OCMeasVal");
								ThrowError(DeviceError.E_BADOPCODE);
							}
							if(byBuffer[4] != 0 && byBuffer[4] != 99)
							{
								float fMeasValue = System.BitConverter.ToSingle(byBuffer,0);
								int iIntMeasValue = System.BitConverter.ToInt32(byBuffer,0);
								int iNumDigs    = byBuffer[6];
								for(int k = 0; k < m_AdditionalOnlineDigits; k++)
								{
									if(iNumDigs == 0)
										iNumDigs = 255;
									else
										iNumDigs--;
								}
								astrBoxValues[iz++] = this.ConvertValueToString(fMeasValue,iIntMeasValue,iNumDigs,
									NumberFormatInfo.CurrentInfo);
							}
						}
					}
					
					// Grows the result by copying; a box that took longer than one second is
					// logged.
					string[] astrNewValues = new string[astrValues.Length + iz];
					for(int k = 0; k < astrValues.Length; k++)
						astrNewValues[k] = astrValues[k];
					for(int k = 0; k < iz; k++)
						astrNewValues[k + astrValues.Length] = astrBoxValues[k];
					astrValues = astrNewValues;
					TimeSpan timeDelta = DateTime.Now - dtStart;
					if(timeDelta.TotalSeconds > 1)
						this.OnLogMessage(LogType.INFO,100,"Long Online reading "+this.m_deviceType+
							" "+timeDelta.TotalSeconds.ToString() + " sec ");
				}
				return astrValues;
			}
		}
		#region Read Protocols



		/// <summary>
		/// Load protocol metadata of connected instrument
		/// </summary>
		public override Protocols Protocols
		{
			get
			{
				lock(this)
				{
					// Loads protocol metadata on first use. Later calls return the cached list
					// until DeleteProtocol or Disconnect clears it.
					LoadProtocolInfo();
					return m_protocols;
				}
			}
		}



		/// <summary>
		/// Load protocol metadata of connected instrument
		/// </summary>
		private void LoadProtocolInfo()
		{
			if(m_bProtocolsLoaded)
				return;
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			for(int i = 0; i < m_messboxes.Count; i++)
			{
				Messbox messbox  = (Messbox)m_messboxes.GetByIndex(i);
				this.CanID = messbox.CanID;
				m_deviceType = messbox.DeviceType;
				// Boxes of type 0, 350, 311 and VU hold no protocols and are skipped.
				if(m_deviceType == 0 ||
					m_deviceType == DeviceType.MESSBOX_350 || 
					m_deviceType == DeviceType.MESSBOX_311 || 
					m_deviceType == DeviceType.INSTOCK_350_VU)
					continue;

				if(m_deviceType == DeviceType.INSTOCK_314 && GetState() == 2)	// Running
					ThrowError(DeviceError.E_ERROR350_PROG_RUNNING);

				// An all-0xFF 18-byte path addresses the root folder; ReadFolder walks it
				// recursively and registers the protocols it finds.
				byte[] byFolderGroupAll = new Byte[18];
				for(int j = 0; j < 18; j++)
					byFolderGroupAll[j] = 0xff;
				ReadFolder(byFolderGroupAll,true,null,0,"");
			}
			// The flag is set only after every box has been read, so a failure makes the next call
			// start over.
			m_bProtocolsLoaded = true;
			return;
		}

		/// <summary>
		/// Recursive reading of locations and their metadata
		/// </summary>
		/// <param name="byFolderID">Current folder id</param>
		/// <param name="bReadMeasurements">true if locations should be recorded</param>
		private void ReadFolder(byte[] byFolderID,bool bReadMeasurements,
			string[] strDeleteLocations,
			int iMemRefDelete,
			string strFolder)
		{

			// Paths are 18 bytes: up to eight 2-byte item ids followed by a 0xFFFF terminator.
			// This opens an enumerator on the folder; a 0xFFFF handle means nothing to enumerate,
			// and the method returns without freeing anything.
			if(SimpleCANPut(OPCodeCAN350.OBBERA_NEWENUM_SELECT,byFolderID) == false)
				ThrowError(DeviceError.E_BADOPCODE,"ReadFolder (1)");
			byte[] byFolderEnum = SimpleCANGet(OPCodeCAN350.OBBERA_NEWENUM_RESULT,2);
			if(byFolderEnum == null)
				ThrowError(DeviceError.E_BADOPCODE,"ReadFolder (2)");
			if(byFolderEnum[0] == 0xff && byFolderEnum[1] == 0xff)
				return;
			for(;;)
			{
				// Each NEXTENUM request returns the next item id, and 0xFFFF ends the loop.
				// GetMemDesc then reads the item's 183-byte description, whose byte 4 marks
				// folders (1) and locations (3); other kinds are skipped.
				if(SimpleCANPut(OPCodeCAN350.OBBERA_NEXTENUM_SELECT,byFolderEnum) == false)
					ThrowError(DeviceError.E_BADOPCODE,"ReadFolder (3)");
				byte[] byItemEnum = SimpleCANGet(OPCodeCAN350.OBBERA_NEXTENUM_RESULT,10);
				if(byItemEnum == null)
					ThrowError(DeviceError.E_BADOPCODE,"ReadFolder (4)");
				if(byItemEnum[0] == 0xff && byItemEnum[1] == 0xff)
					break;
				byte[] byItemData = GetMemDesc(byFolderID,byItemEnum);
				if(byItemData[4] == 1)		// Folder
				{
					// Folder names are 8 bytes at offset 15, decoded as codepage 437.
					byte[] byFolderName = new Byte[9];
					int i;
					for(i = 0; i < 8; i++)
						byFolderName[i] = byItemData[15 + i];
					byFolderName[8] = 0;
					string strNewFolder = ElnoRex.Codepage.CP437ToString(byFolderName);
					this.OnLogMessage(LogType.INFO,121,"Folder " + strFolder);
					this.DumpBuffer(byItemData);
					byte[] byNewFolderID = new Byte[18];
					for(i = 0; i < 18; i++)
						byNewFolderID[i] = byFolderID[i];
					// Appends the item id (description bytes 5-6) at the first free pair and moves
					// the terminator behind it. Example: root FF FF … with id 02 00 becomes 02 00
					// FF FF …. A path that already holds eight ids is left unchanged.
					for(i = 0; i < 8; i++)
					{
						if(byNewFolderID[2*i] == 0xff && byNewFolderID[2*i+1] == 0xff)
						{
							byNewFolderID[2*i] = byItemData[5];
							byNewFolderID[2*i+1] = byItemData[6];
							byNewFolderID[2*i+2] = 0xff;
							byNewFolderID[2*i+3] = 0xff;
							break;	
						}
					}
					ReadFolder(byNewFolderID,bReadMeasurements,strDeleteLocations,iMemRefDelete,strNewFolder);
				}
				else if(byItemData[4] == 3)		// Location
				{
					// Location names are 21 bytes at offset 36; byte 20 is forced to zero, which
					// limits them to 20 characters.
					byte[] byLocName = new Byte[21];
					int i;
					for(i = 0; i < 21; i++)
						byLocName[i] = byItemData[36 + i];
					byLocName[20] = 0;
					string strCurLocation = ElnoRex.Codepage.AsciiToString(byLocName,this.m_iCodepage).Trim();

					// remove
					if(strDeleteLocations != null)
					{
						// Delete mode: names are compared case-insensitively with every requested
						// name. A match is removed, and the search for that location stops.
						string strNameCompare = strCurLocation.ToUpperInvariant();
						int iLength = strDeleteLocations.Length;
						for(int j = 0; j < iLength; j++)
						{
							if(strNameCompare.ToUpperInvariant() == strDeleteLocations[j].ToUpperInvariant())
							{
								// If the first 56 bytes of this location's description equal the
								// active description, the active location is being removed and
								// m_bActualRemoved is set.
								byte[] abyCurrentLocation = SimpleCANGet(OPCodeCAN350.OBBERA_ACTIVEDESC,183);
								DumpBuffer(abyCurrentLocation);
								DumpBuffer(byItemData);
								bool bEqual = true;
								for(int n = 0; n < 56; n++)
								{
									if(byItemData[n] != abyCurrentLocation[n])
									{
										OnLogMessage(LogType.INFO,234,"Different byte position "+n);
										bEqual = false;
										break;
									}
								}
								if(bEqual)
									this.m_bActualRemoved = true;

								byte[] byFolderRemove = new Byte[18];
								int k;
								for(k = 0; k < 18; k++)
									byFolderRemove[k] = byFolderID[k];
								for( k = 0; k < 8; k++)
								{
									if(byFolderRemove[2*k] == 0xff && byFolderRemove[2*k+1] == 0xff)
									{
										byFolderRemove[2*k] = byItemData[5];
										byFolderRemove[2*k+1] = byItemData[6];
										byFolderRemove[2*k+2] = 0xff;
										byFolderRemove[2*k+3] = 0xff;
										break;
									}
								}
								// Removal is a select-then-result pair on the item's full path;
								// the result's content is not checked.
								if(SimpleCANPut(OPCodeCAN350.OBBERA_REMOVE_SELECT,byFolderRemove) == false)
									ThrowError(DeviceError.E_BADOPCODE,"ReadFolder: Fehler in CAN Put OBBERA_REMOVE_SELECT");
								SimpleCANGet(OPCodeCAN350.OBBERA_REMOVE_RESULT,4);
								OnLogMessage(LogType.INFO,201,"Location " + strCurLocation.ToUpper() + " removed");
								break;
							}
						}
					}
					else
					{
						// add location to list
						byte[] byNewFolderID = new Byte[18];
						// List mode: the location's full path is built for the protocol reads
						// below.
						int k;
						for(k = 0; k < 18; k++)
							byNewFolderID[k] = byFolderID[k];
						for(k = 0; k < 8; k++)
						{
							if(byNewFolderID[2*k] == 0xff && byNewFolderID[2*k+1] == 0xff)
							{
								byNewFolderID[2*k] = byItemData[5];
								byNewFolderID[2*k+1] = byItemData[6];
								byNewFolderID[2*k+2] = 0xff;
								byNewFolderID[2*k+3] = 0xff;
								break;
							}
						}
						// When no protocol is being deleted, the name is collected. If the active
						// location was removed earlier, this location's description becomes the
						// active one, and clearing the flag means only the first listed location
						// is used.
						if(iMemRefDelete == 0)
						{
							m_arrayLocations.Add(strCurLocation);
							if(m_bActualRemoved)
							{
								if(this.SimpleCANPut(OPCodeCAN350.OBBERA_ACTIVEDESC,byItemData) == false)
									ThrowError(DeviceError.E_PUTTIME,"ReadFolder: Writing active desc");
								m_bActualRemoved = false;
							}
						}

						if(bReadMeasurements)
						{
							// Protocols of a location form a chain: the description holds the
							// first memory reference at byte 11, and each ReadProtocolInfo returns
							// the next one; zero ends the chain.
							int iMemRef= System.BitConverter.ToInt32(byItemData,11);
							int j = 1;
							while(iMemRef != 0)
							{
								// read protocol headers
								OnLogMessage(LogType.INFO,199,"MemRef" + iMemRef);
								iMemRef = ReadProtocolInfo(iMemRef,strCurLocation,iMemRefDelete,byNewFolderID);
								j++;
							}
						}
					}
					
				}
			}
			// The enumerator handle is released once the folder is done.
			if(SimpleCANPut(OPCodeCAN350.OBBERA_FREEENUM_SELECT,byFolderEnum) == false)
				ThrowError(DeviceError.E_BADOPCODE,"ReadFolder: free enumerator handle");
		}

		/// <summary>
		/// Read protocol metadata of one measuring point/location
		/// </summary>
		/// <param name="iMemRef"></param>
		/// <param name="strOrt"></param>
		/// <param name="iMemRefDelete"></param>
		/// <param name="byLocationID"></param>
		/// <returns></returns>
		private int ReadProtocolInfo(int iMemRef,string strOrt,
			int iMemRefDelete,
			byte[] byLocationID)
		{
			this.OnLogMessage(LogType.INFO,271,"Read protocol info");
			// Zero marks the end of a chain.
			if(iMemRef == 0)
				return 0;
			
			// The header is 46 bytes, 55 for a 314, and 59 for a 314 with firmware word 274 or
			// higher.
			int iCommLength = 46;
			if(m_deviceType == DeviceType.INSTOCK_314)
			{
				iCommLength += 9;
				if(m_iFirmwareVersion >= 274)
					iCommLength += 4;
			}

			// CONTENT_SELECT takes 12 bytes: the memory address low byte first in bytes 0-3 and
			// the read length in byte 8. Example: address 0x00012340 with length 46 gives 40 23 01
			// 00 00 00 00 00 2E 00 00 00.
			byte[] byMemProtBytes = new Byte[12];
			for(int i = 0; i < 12; i++)
				byMemProtBytes[i] = 0;
			byMemProtBytes[0] = (byte)(0xff & iMemRef);
			byMemProtBytes[1] = (byte)((0xff00 & iMemRef) >> 8);
			byMemProtBytes[2] = (byte)((0xff0000 & iMemRef) >> 16);
			byMemProtBytes[3] = (byte)((0xff000000 & iMemRef) >> 24);
			byMemProtBytes[8] = (byte)(iCommLength & 0xff);

			if (false == this.SimpleCANPut(OPCodeCAN350.OBBERA_CONTENT_SELECT,byMemProtBytes))
			{
				OnLogMessage(LogType.INFO,600,"OBBERA_CONTENT_SELECT");
				ThrowError(DeviceError.E_BADOPCODE);
			}
			byte[] byTMemProt = SimpleCANGet(OPCodeCAN350.OBBERA_CONTENT_RESULT, iCommLength);
			if(byTMemProt == null)
			{
				OnLogMessage(LogType.INFO,601,"OBBERA_CONTENT_RESULT");
				ThrowError(DeviceError.E_BADOPCODE);
			}
			// When this header is the protocol to delete, its path (the location path plus header
			// bytes 5-6) is removed and iMemRef is set to 0.
			if(iMemRef == iMemRefDelete)
			{
				byte[] byLocationRemove = new Byte[18];
				int k;
				for(k = 0; k < 18; k++)
					byLocationRemove[k] = byLocationID[k];
				for(k = 0; k < 8; k++)
				{
					if(byLocationRemove[2*k] == 0xff && byLocationRemove[2*k+1] == 0xff)
					{
						byLocationRemove[2*k] = byTMemProt[5];
						byLocationRemove[2*k+1] = byTMemProt[6];
						byLocationRemove[2*k+2] = 0xff;
						byLocationRemove[2*k+3] = 0xff;
						break;
					}
				}
				if(SimpleCANPut(OPCodeCAN350.OBBERA_REMOVE_SELECT,byLocationRemove) == false)
				{
					OnLogMessage(LogType.INFO,121,"Fehler in CAN Put OBBERA_REMOVE_SELECT");
					ThrowError(DeviceError.E_BADOPCODE);
				}
				SimpleCANGet(OPCodeCAN350.OBBERA_REMOVE_RESULT,4);
				OnLogMessage(LogType.INFO,201,"measure removed");
				iMemRef = 0;
			}
			// Protocols are registered only in list mode, and only when the 32-bit value count at
			// byte 34 is non-zero. Start and end times come from bytes 20 and 24.
			if(iMemRefDelete == 0)
			{
				int iValues				= System.BitConverter.ToInt32(byTMemProt,34);
				if(iValues == 0)
				{
					OnLogMessage(LogType.INFO,650,"Protocol without measure values");
				}
				else
				{
					DateTime	dtStart			= LongToDateTime(System.BitConverter.ToInt32(byTMemProt,20));
					DateTime	dtEnd			= LongToDateTime(System.BitConverter.ToInt32(byTMemProt,24));
					int			iMessboxID		= 3000;

					// A 314 gets a type id from the low three bits of byte 11: 0→100, 1→110,
					// 2→120, 3→130, 5→150, 7→170, while 4 and 6 keep 3000. Boxes other than 1 get
					// 1000 plus their CAN id when TakeSerialNumberBT is set; everything else gets
					// 3000.
					if(m_deviceType == DeviceType.INSTOCK_314)
					{
						switch(byTMemProt[11] & 7)
						{
							case 0: iMessboxID = 100;  break;
							case 1: iMessboxID = 110;  break;
							case 2: iMessboxID = 120;  break;
							case 3: iMessboxID = 130;  break;
							case 5: iMessboxID = 150;  break;
							case 7: iMessboxID = 170;  break;
						}
					}
					else if(m_obberaProtokoll.CanID != 1 && m_bTakeSerialNumberBT)
						iMessboxID = 1000 + m_obberaProtokoll.CanID;

					LocationDescr newLoc = new LocationDescr();
					newLoc.strFolder = "NOFOLDER";
					newLoc.strLocation = strOrt;
					m_protocols.Add(newLoc,dtStart,dtEnd,this.m_deviceType,CanID,iMemRef,
						iMessboxID, string.Empty);
				}
			}
			this.OnLogMessage(LogType.INFO,271,"Read protocol info Fertig");
			// Bytes 0-3 of the header hold the next memory reference; this is read even after a
			// deletion.
			return System.BitConverter.ToInt32(byTMemProt,0);
		}

		/// <summary>
		/// Read protocol values for one location information
		/// </summary>
		/// <param name="protocol"></param>
		/// <returns></returns>
		public override string ReadProtocol(Protocol protocol)
		{
			// Reads without a suffix for channel names.
			return ReadProtocol(protocol,string.Empty);
		}
		/// <summary>
		/// Read one protocol from the instrument
		/// </summary>
		public string ReadProtocol(Protocol protocol, string strSuffix)
		{
			lock(this)
			{
				// The protocol id is its memory reference; 0 returns an empty string without
				// traffic.
				int iMemRef = (int)protocol.ID;
				string strProtocolXml = string.Empty;
				if(iMemRef == 0)
					return string.Empty;

				int iRetry = 0;
				// Selecting the box refreshes the cached type and codepage, which decide the
				// header layout.
				CanID = protocol.CanID;

				StringWriter configXml = null;
				XmlTextWriter writer = null;
				byte byMeasInfo = 0;
				int iRecordings = 0;
				DateTime dtStart = DateTime.MinValue;
				DateTime dtEnd = DateTime.MinValue;
				string strUnitPress = string.Empty;
				float fP1 = float.MinValue;
				float fP2 = float.MinValue;

				// Each pass reads and converts the whole protocol. A pass with implausible times
				// starts over with a new XML writer, and more than ten repeats report
				// E_BADPROTOCOL.
				for(;;)
				{
					if(iRetry > 10)
						ThrowError(DeviceError.E_BADPROTOCOL);

					// For a 314 the header grows by 9 bytes, and with firmware word 274 or higher
					// by 4 more, which also moves the items, cycle, value-group and unit fields by
					// 4. Example: a 314 with firmware 274 reads 59 bytes and finds the unit field
					// at 57.
					int iCommLength = 46;
					int iValueLength = 46;
					int iItemsLength = 50;
					int iCycleLength = 51;
					int iValueGroupLength = 52;
					int iUnitLength = 53;
					if(m_deviceType == DeviceType.INSTOCK_314)
					{
						iCommLength += 9;
						if(m_iFirmwareVersion >= 274)
						{
							iCommLength += 4;
							iItemsLength += 4;
							iCycleLength += 4;
							iValueGroupLength += 4;
							iUnitLength += 4;
						}
					}

					// read header
					byte[] byMemProtBytes = new Byte[12];
					for(int i = 0; i < 12; i++)
						byMemProtBytes[i] = 0;
					byMemProtBytes[0] = (byte)(0xff & iMemRef);
					byMemProtBytes[1] = (byte)((0xff00 & iMemRef) >> 8);
					byMemProtBytes[2] = (byte)((0xff0000 & iMemRef) >> 16);
					byMemProtBytes[3] = (byte)((0xff000000 & iMemRef) >> 24);
					byMemProtBytes[8] = (byte)(iCommLength & 0xff);

					if (false == this.SimpleCANPut(OPCodeCAN350.OBBERA_CONTENT_SELECT,byMemProtBytes))
					{
						OnLogMessage(LogType.INFO,600,"OBBERA_CONTENT_SELECT");
						ThrowError(DeviceError.E_BADOPCODE);
					}
					byte[] byTMemProt = SimpleCANGet(OPCodeCAN350.OBBERA_CONTENT_RESULT, iCommLength);
					if(byTMemProt == null)
					{
						OnLogMessage(LogType.INFO,601,"OBBERA_CONTENT_RESULT");
						ThrowError(DeviceError.E_BADOPCODE);
					}
					this.DumpBuffer(byTMemProt);

					// create xml text
					configXml = new StringWriter();
					writer = new XmlTextWriter(configXml);
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					writer.WriteStartElement("MeasProtocol");
					// A header shorter than requested is reported through
					// CleanUpBluetoothConnection.
					if(byTMemProt.Length < iCommLength)
						CleanUpBluetoothConnection("byTMemProt was "+byTMemProt.Length+
							" instead of at least "+iCommLength);
					
					int iIndexRTC = Int32.MaxValue;
					// Header fields: the 16-bit channel count at 32, the value count at 34, the
					// cycle in milliseconds at 28 and the constant-block length at 42.
					iRecordings				= System.BitConverter.ToInt16(byTMemProt,32);
					int iValues				= System.BitConverter.ToInt32(byTMemProt,34);
					int iCycle				= System.BitConverter.ToInt32(byTMemProt,28);
					int iConstLength		= System.BitConverter.ToInt32(byTMemProt,42);
					string[] aChannelNames = new String[iRecordings];
					for(int i = 0; i < iRecordings; i++)
						aChannelNames[i] = string.Empty;
					// A protocol without values yields an empty string and no OnProtocol event.
					if(iValues == 0)
					{
						OnLogMessage(LogType.INFO,650,"Protocol without measure values");
						return strProtocolXml;
					}

					// read date and time
					byMeasInfo				= byTMemProt[11];
					dtStart					= LongToDateTime(System.BitConverter.ToInt32(byTMemProt,20));
					dtEnd					= LongToDateTime(System.BitConverter.ToInt32(byTMemProt,24));
					// An end time before the start time also yields an empty string.
					if(dtEnd < dtStart)
					{
						OnLogMessage(LogType.INFO,650,"End time before start time");
						dtEnd = dtStart.AddDays(1);
						return strProtocolXml;
					}
					
					// read channel info
					int[] aPrecisions = new int[iRecordings];
					int[] aSensorTypes = new int[iRecordings];
					int[] aUnits = new int[iRecordings];
					float[] aMaxVal = new float[iRecordings];
					float fTempChange = float.MinValue;
					float fRequiredPeriod = float.MinValue;
					float fW3 = float.MinValue;
					strUnitPress = string.Empty;
					fP1 = float.MinValue;
					fP2 = float.MinValue;
					int iIndPress = Int32.MinValue;

					// if device supports this property, read it
					if(iConstLength == Marshal.SizeOf(typeof(TConfig350)) || iConstLength == 56)
					{
						int iCommLengthOfCInfo = iMemRef + 46;
						byMemProtBytes[0] = (byte)(0xff & iCommLengthOfCInfo);
						byMemProtBytes[1] = (byte)((0xff00 & iCommLengthOfCInfo) >> 8);
						byMemProtBytes[2] = (byte)((0xff0000 & iCommLengthOfCInfo) >> 16);
						byMemProtBytes[3] = (byte)((0xff000000 & iCommLengthOfCInfo) >> 24);
						byMemProtBytes[8] = (byte)iConstLength;
						if (false == this.SimpleCANPut(OPCodeCAN350.OBBERA_CONTENT_SELECT,byMemProtBytes))
							ThrowError(DeviceError.E_BADOPCODE);
						byte[] byContentInfo = SimpleCANGet(OPCodeCAN350.OBBERA_CONTENT_RESULT, iConstLength);
						if(byContentInfo == null)
							ThrowError(DeviceError.E_BADOPCODE);
						TConfig350 config = ReadStruct<TConfig350>(byContentInfo);
	
						writer.WriteElementString("Fuel",GetFuelName(config.byBrennstoff));
					}

					// For KLIMA_454 the constant block is a list of records: a type byte, a 16-bit
					// record length, then data. Type 3 carries a channel index at +3 and a 5-byte
					// name at +4. Example: 03 09 00 02 followed by five name bytes names channel
					// 2, and the next record starts 9 bytes later.
					if(m_deviceType == DeviceType.KLIMA_454)
					{
						int iCommLengthOfSumme = iMemRef + 46;
						byMemProtBytes[0] = (byte)(0xff & iCommLengthOfSumme);
						byMemProtBytes[1] = (byte)((0xff00 & iCommLengthOfSumme) >> 8);
						byMemProtBytes[2] = (byte)((0xff0000 & iCommLengthOfSumme) >> 16);
						byMemProtBytes[3] = (byte)((0xff000000 & iCommLengthOfSumme) >> 24);
						byMemProtBytes[8] = (byte)iConstLength;
						if (false == this.SimpleCANPut(OPCodeCAN350.OBBERA_CONTENT_SELECT,byMemProtBytes))
							ThrowError(DeviceError.E_BADOPCODE);
						byte[] byContentInfo = SimpleCANGet(OPCodeCAN350.OBBERA_CONTENT_RESULT, iConstLength);
						if(byContentInfo == null)
							ThrowError(DeviceError.E_BADOPCODE);
						int i = 0;
						while(i < byContentInfo.Length)
						{
							int iHeaderType		= byContentInfo[i];
							int iHeaderRecord	= System.BitConverter.ToInt16(byContentInfo,i+1);
							if(iHeaderType == 3)
							{
								int iSubHeader = byContentInfo[i+3];
								if(iSubHeader < iRecordings)
								{
									byte[] byName = new Byte[5];
									for(int j = 0; j < 5; j++)
										byName[j] = byContentInfo[i+4+j];
									aChannelNames[iSubHeader] = ElnoRex.Codepage.AsciiToString(byName, m_iCodepage).Trim();
								}
							}
							i += iHeaderRecord;
						}

					}


					// Each channel has an 8-byte descriptor after the header and constant block:
					// sensor type, unit, precision, and a float at 4.
					for(int i = 0; i < iRecordings; i++)
					{
						int iFileOffset = iMemRef + iCommLength + iConstLength + 8*i;

						for(int j = 0; j < 12; j++)
							byMemProtBytes[j] = 0;
						byMemProtBytes[0] = (byte)(0xff & iFileOffset);
						byMemProtBytes[1] = (byte)((0xff00 & iFileOffset) >> 8);
						byMemProtBytes[2] = (byte)((0xff0000 & iFileOffset) >> 16);
						byMemProtBytes[3] = (byte)((0xff000000 & iFileOffset) >> 24);
						byMemProtBytes[8] = 8;
						if (false == this.SimpleCANPut(OPCodeCAN350.OBBERA_CONTENT_SELECT,byMemProtBytes))
						{
							OnLogMessage(LogType.INFO,602,"OBBERA_CONTENT_SELECT");
							ThrowError(DeviceError.E_BADOPCODE);
						}
						byte[] byRetChInfo = SimpleCANGet(OPCodeCAN350.OBBERA_CONTENT_RESULT, 8);
						if(byRetChInfo == null)
						{
							OnLogMessage(LogType.INFO,603,"OBBERA_CONTENT_RESULT");
							ThrowError(DeviceError.E_BADOPCODE);
						}
						aSensorTypes[i] = byRetChInfo[0];
						aUnits[i] = byRetChInfo[1];
						aPrecisions[i] = byRetChInfo[2];
						if(byRetChInfo.Length >= 8)
							aMaxVal[i] = System.BitConverter.ToSingle(byRetChInfo,4);
						else
							aMaxVal[i] = float.NaN;

						// this values are only relevant for obbera 314
						if(aSensorTypes[i] == 0xe0 && m_deviceType == DeviceType.INSTOCK_314)
							fTempChange = aMaxVal[i];
						// For a 314, the float of certain sensor types is kept as a protocol
						// parameter. The pressure channel's index, unit and float are recorded for
						// the pressure summary.
						if(aSensorTypes[i] == 0x49 && m_deviceType == DeviceType.INSTOCK_314)
							fRequiredPeriod = aMaxVal[i];
						if((aSensorTypes[i] == 0xdd || aSensorTypes[i] == 0xB1) && m_deviceType == DeviceType.INSTOCK_314)
						{
							fW3				= aMaxVal[i];
							strUnitPress	= Unit.GetText314(aUnits[i]);
							iIndPress		= i;
						}
						if(aUnits[i] == 0x47)
						{
							// channel with date/time of each reading
							iIndexRTC = i;
						}
					}

					// Device types and local parameter
					switch(m_deviceType)
					{
						case DeviceType.INSTOCK_314:
							// Reading a 314 protocol switches TakeSerialNumberBT on for this
							// object, which changes how SerialNumber and later ReadProtocolInfo
							// calls behave.
							this.TakeSerialNumberBT = true;
							writer.WriteElementString("Instrument",m_strIdent314);
							// Byte 11 packs the measurement kind in bits 0-2, serviceability in
							// bits 3-5 and visual inspection in bits 6-7. Kinds 0, 1, 2 and 5
							// write a non-negative check pressure from the float at offset 46.
							// Example: 0xCA gives kind 2, serviceability 1 and inspection 3.
							switch(byTMemProt[11] & 0x7)
							{
								case 0:
								case 1:
								case 2:
								case 5:
									float fP = System.BitConverter.ToSingle(byTMemProt,iValueLength);
									if(fP >= 0)
									{
										writer.WriteElementString("CheckPressure",fP.ToString(NumberFormatInfo.InvariantInfo));
										writer.WriteElementString("CheckPressureUnit",Unit.GetText314(aUnits[0]));
									}
									break;
							}
							// Kind 2 adds pipeline data. From firmware word 275 on, gas type codes
							// 3, 4 and 5 become 30, 31 and 32, codes 6 to 11 drop by 3, and the
							// pipeline byte minus one is written, with 0 mapping to 25; older
							// firmware writes both bytes raw.
							if((byTMemProt[11] & 0x7) == 2)
							{
								int iPipeline	= byTMemProt[iCycleLength];
								writer.WriteElementString("PipelineType",iPipeline.ToString());
								if(m_iFirmwareVersion >= 275)
								{
									int iGasType1	= byTMemProt[iItemsLength];
									switch(iGasType1)
									{
										case 3: iGasType1 = 30; break;
										case 4: iGasType1 = 31; break;
										case 5: iGasType1 = 32; break;
										case 6:
										case 7:
										case 8:
										case 9:
										case 10:
										case 11: iGasType1 -= 3; break;
									}
									writer.WriteElementString("GasType",iGasType1.ToString());
									int iPipelineLength = byTMemProt[iValueGroupLength] - 1;
									if(iPipelineLength == -1)
										iPipelineLength = 25;
									writer.WriteElementString("PipelineVolume",iPipelineLength.ToString());
									if(fW3 != float.MinValue)
										writer.WriteElementString("WorkingPressure",fW3.ToString("F1",NumberFormatInfo.InvariantInfo));
								}
								else
								{
									int iGasType1	= byTMemProt[iItemsLength];
									writer.WriteElementString("GasType",iGasType1.ToString());
									int iPipelineLength = byTMemProt[iValueGroupLength];
									writer.WriteElementString("PipelineVolume",iPipelineLength.ToString());
									if(fW3 != float.MinValue)
										writer.WriteElementString("WorkingPressure",fW3.ToString("F1",NumberFormatInfo.InvariantInfo));
								}
								if(fTempChange != float.MinValue)
									writer.WriteElementString("LeakageRate",fTempChange.ToString("F2",NumberFormatInfo.InvariantInfo));
								if(fRequiredPeriod != float.MinValue)
									writer.WriteElementString("TemperatureChange",fRequiredPeriod.ToString("F1",NumberFormatInfo.InvariantInfo));
								// The 16-bit field at the unit offset is multiplied by 60000.
								int iRequiredPeriodR = 60000 * System.BitConverter.ToInt16(byTMemProt,iUnitLength);
								writer.WriteElementString("RequiredPeriod",iRequiredPeriodR.ToString());
								int iTestResult	= (byTMemProt[11] >> 6) & 0x3;
								writer.WriteElementString("VisualInspection",iTestResult.ToString());
								int iServiceable = (byTMemProt[11] >> 3) & 0x7;
								writer.WriteElementString("Serviceability",iServiceable.ToString());
							}
							break;
						default:
							writer.WriteElementString("Instrument", "obbera 350");
							break;
					}
					// SerialNumber queries the instrument for one box or all boxes, depending on
					// TakeSerialNumberBT.
					writer.WriteElementString("SerialNumber",SerialNumber);
					// The timestamp channel is not counted as a data channel.
					if(iIndexRTC != Int32.MaxValue)
					{
						int iRecordingsDisplay = iRecordings-1;
						writer.WriteElementString("Channels",iRecordingsDisplay.ToString());
					}
					else
						writer.WriteElementString("Channels",iRecordings.ToString());
					writer.WriteElementString("Values",iValues.ToString());
					writer.WriteElementString("Cycle",iCycle.ToString());
					writer.WriteElementString("StartTime",dtStart.ToString("G",DateTimeFormatInfo.InvariantInfo));
					writer.WriteElementString("EndTime",dtEnd.ToString("G",DateTimeFormatInfo.InvariantInfo));

					// write channel info
					int iw = 1;
					// Channel info elements are numbered from 1 and skip the timestamp channel, so
					// the numbering stays continuous.
					for(int i = 0; i < iRecordings; i++)
					{
						if(i != iIndexRTC)
						{
							writer.WriteStartElement("ChannelInfo" + iw);
							if(m_deviceType == DeviceType.INSTOCK_314)
								writer.WriteElementString("Unit",Unit.GetText314(aUnits[i]));
							else
								writer.WriteElementString("Unit",GetUnitName(((Einheit)aUnits[i]).ToString()));
							// The precision byte is signed: values above 128 are shifted down by
							// 256 and written as a power of ten. Example: 254 becomes -2 and
							// Precision 0.01.
							int iPrecision	= aPrecisions[i];
							if(iPrecision > 128)
								iPrecision -= 256;
							writer.WriteElementString("Precision",Math.Pow(10,iPrecision).ToString(NumberFormatInfo.InvariantInfo));
							writer.WriteElementString("SensorType",aSensorTypes[i].ToString());
							if(m_deviceType == DeviceType.INSTOCK_350_RGA || m_deviceType == DeviceType.BT1000 || m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
								m_deviceType == DeviceType.INSTOCK_350)
							{
								// Two sensor types get Greek letters. The others take their 5-byte
								// name text from AW_MEMOTEXTS at sensor type plus one, with the
								// suffix appended.
								switch(aSensorTypes[i])
								{
									case 0x11:
										char cLambda = 'λ';
										writer.WriteElementString("Name",Convert.ToString(cLambda));
										break;
									case 0x12:
										char cEta = 'η';
										writer.WriteElementString("Name",Convert.ToString(cEta));
										break;
									default:
										byte[] abyHeap = SimpleCANGet(OPCodeCAN350.OBBERA_AW_MEMOTEXTS, 5,aSensorTypes[i] + 1);
										string strHead = ElnoRex.Codepage.AsciiToString(abyHeap, m_iCodepage).Trim();
										writer.WriteElementString("Name",strHead + strSuffix);
										break;
								}
							}
							else if(m_deviceType == DeviceType.CONTROL_UNIT_350 && m_bTakeSerialNumberBT)
								writer.WriteElementString("Name","AT");
							else
								writer.WriteElementString("Name",aChannelNames[i]);
							writer.WriteEndElement();
							iw++;
						}
					}
					// Cleared by any implausible or unconvertible value; a false flag makes the
					// protocol be read again.
					bool bProtocolOk = true;
					m_iProgressBlock = 0;
					m_iProgressTotalBlocks = iValues/100+1;
					// Values start after the header, constant block and channel descriptors, with
					// four bytes per channel per value, one value's channels after another.
					int iFileOffsetRead		= iMemRef + iCommLength + iConstLength + 8*iRecordings;
					int iValueBufLen		= 4*iRecordings*iValues;
					byte[] byValueBuffer	= new Byte[iValueBufLen];
					int	iValueStart			= 0;
					DateTime dtLoopNext = dtStart;
					// Übertragung im Block
					DateTime dtLastTime = DateTime.Now;
					// Consecutive timestamps may differ by at most one day.
					TimeSpan tsLastTime = new TimeSpan(1,0,0,0);
					// Values per block are 100, or over Bluetooth 25 divided by the channel count,
					// at least 1. Example: 6 channels give 4 values per block, and 30 channels
					// give 1.
					int iTransBlockSize = 100;
					if(m_connection350.Type == Obbera350ConnectionType.BLUETOOTH)
					{
						// keep transfer time below 6 seconds because of bluetooth timeout of 8 seconds
						iTransBlockSize = 25/iRecordings;
						if(iTransBlockSize == 0)
							iTransBlockSize = 1;
					}
					// Block count for progress. Example: 250 values in blocks of 100 give 3.
					m_iProgressTotalBlocks = iValues/iTransBlockSize+1;
					
					// iValues enthält die Anzahl der gemessenen Werte
					for(int i = 0; i < iValues; i++)
					{
						// read transport blocks
						if((i % iTransBlockSize) == 0)
						{
							// A new block starts every iTransBlockSize values and is copied into
							// byValueBuffer at the position of value i. Each block gets up to ten
							// tries for a null reply, a wrong length or a failed time check.
							int iRetryCounter = 0;
							if(m_connection350.Type == Obbera350ConnectionType.BLUETOOTH)
								OnProgressProtokoll(this,new ProgressEventArgs(0));
							while(true)
							{
								m_iProgressBlock = i / iTransBlockSize;
								CanID = protocol.CanID;
								// The last block is shortened to the remaining values. Example:
								// 250 values, 5 channels and blocks of 100 make the third block 50
								// values, 1000 bytes read from 4·200·5 = 4000 bytes past the
								// start.
								int iValuesCurrent = iTransBlockSize;
								if( i + iValuesCurrent > iValues)
									iValuesCurrent = iValues - i;
								int iBlockLength		= 4*iRecordings*iValuesCurrent;
								int iFileOffset			= iFileOffsetRead + 4*i*iRecordings;
								for(int j = 0; j < 12; j++)
									byMemProtBytes[j] = 0;
								byMemProtBytes[ 0] = (byte)(0xff & (iFileOffset));
								byMemProtBytes[ 1] = (byte)((0xff00 & (iFileOffset)) >> 8);
								byMemProtBytes[ 2] = (byte)((0xff0000 & (iFileOffset)) >> 16);
								byMemProtBytes[ 3] = (byte)((0xff000000 & (iFileOffset)) >> 24);
								// Here the length uses four bytes (8-11), because blocks can
								// exceed 255 bytes.
								byMemProtBytes[ 8] = (byte)(0xff & (iBlockLength));
								byMemProtBytes[ 9] = (byte)((0xff00 & (iBlockLength)) >> 8);
								byMemProtBytes[10] = (byte)((0xff0000 & (iBlockLength)) >> 16);
								byMemProtBytes[11] = (byte)((0xff000000 & (iBlockLength)) >> 24);

								if (false == this.SimpleCANPut(OPCodeCAN350.OBBERA_CONTENT_SELECT,byMemProtBytes))
								{
									OnLogMessage(LogType.INFO,604,"OBBERA_CONTENT_SELECT");
									ThrowError(DeviceError.E_BADOPCODE);
								}
								byte[] byValues = SimpleCANGet(OPCodeCAN350.OBBERA_CONTENT_RESULT, iBlockLength);
								if(byValues == null)
								{
									iRetryCounter++;
									OnLogMessage(LogType.INFO,707,"ReRead measure data block "+m_iProgressBlock + 
										" reason: OBBERA_CONTENT_RESULT returns null");
									if(iRetryCounter < 10)
										continue;
									ThrowError(DeviceError.E_BADOPCODE,"read measure values, block "+i);
								}
								// make sure that correct number of bytes was returned
								if(byValues.Length != iBlockLength)
								{
									iRetryCounter++;
									OnLogMessage(LogType.INFO,707,"ReRead measure data block "+m_iProgressBlock +
										" reason: length of block does not correspond with expected length");
									if(iRetryCounter < 10)
										continue;
									ThrowError(DeviceError.E_BADOPCODE,"read measure values, block "+i);
								}
								for(int j = 0; j < iBlockLength; j++)
									byValueBuffer[4*i*iRecordings+j] = byValues[j];

								// check date and time
								if(iIndexRTC == Int32.MaxValue)
									break;
								try
								{
									// Each timestamp is compared with the one before it, including
									// the last one of the previous block. Index 0 of the first
									// block has no predecessor and is skipped.
									for(int j = 0; j < iValuesCurrent; j++)
									{
										int iIndexTime1 = 4*(i+j-1)*iRecordings + 4*iIndexRTC;
										int iIndexTime2 = 4*(i+j)*iRecordings + 4*iIndexRTC;
										if(iIndexTime1 >= 0)
										{
											int iTimeInt1 = System.BitConverter.ToInt32(byValueBuffer,iIndexTime1);
											int iTimeInt2 = System.BitConverter.ToInt32(byValueBuffer,iIndexTime2);
											DateTime dtTime1 = LongToDateTime(iTimeInt1);
											DateTime dtTime2 = LongToDateTime(iTimeInt2);
											if(dtTime2 < dtTime1 || dtTime2 > (dtTime1 + tsLastTime ))
											{
												OnLogMessage(LogType.INFO,777,"Date/Time check failed. DateTime1 "+
													dtTime1.ToString("G")+" DateTime2 "+dtTime2.ToString("G") + " " +
													iTimeInt1.ToString("X08") + " " + iTimeInt2.ToString("X08"));
												throw new Exception("Date/Time check failed. DateTime1 "+
													dtTime1.ToString("G")+" DateTime2 "+dtTime2.ToString("G") + " " +
													iTimeInt1.ToString("X08") + " " + iTimeInt2.ToString("X08"));
											}
										}
									}
									break;
								}
								catch(Exception e)
								{
									iRetryCounter++;
									OnLogMessage(LogType.INFO,706,"ReRead measure data block "+m_iProgressBlock + 
										" reason: "+e.Message);
									// Over RS232 a failed time check switches the mode to 0 and
									// back to 1, with a 2 s pause, before the block is retried.
									if(m_rs232 != null)
									{
										byte[] byCommand = new Byte[2];
										byCommand[0] = (byte)0x01; // Modus-Kennung
										byCommand[1] = (byte)0x00; // Modus
										m_obberaProtokoll.TransceiveData(byCommand,2);
										System.Threading.Thread.Sleep(2000);
										byCommand[1] = (byte)0x01; // Modus
										m_obberaProtokoll.TransceiveData(byCommand,2);
									}
									if(iRetryCounter < 10)
										continue;
									ThrowError(DeviceError.E_BADOPCODE);
									break;
								}
							}
						}

						// fill protocol
						try
						{
							// One element M1, M2, … is written per value. Without a timestamp
							// channel, the time is the start time plus one cycle per step.
							int iMeasStep = i+1;
							writer.WriteStartElement("M" + iMeasStep);
							if(iIndexRTC == Int32.MaxValue)
								writer.WriteElementString("Time",dtLoopNext.ToString("G",DateTimeFormatInfo.InvariantInfo));
							else
							{
								try
								{
									int iCurTime = System.BitConverter.ToInt32(byValueBuffer,iValueStart + 4*iIndexRTC);
									DateTime dtCurTime = LongToDateTime(iCurTime);
									writer.WriteElementString("Time",dtCurTime.ToString("G",DateTimeFormatInfo.InvariantInfo));
									if(i > 0)
									{
										// An implausible timestamp marks the whole pass for
										// rereading instead of failing at once.
										if(dtCurTime < dtLastTime || dtCurTime > (dtLastTime + tsLastTime))
										{
											OnLogMessage(LogType.INFO,705, "measure time not plausible. Measure time: " + 
												dtCurTime.ToString("G",DateTimeFormatInfo.InvariantInfo) + " Last time: " +
												dtLastTime.ToString("G",DateTimeFormatInfo.InvariantInfo));
											bProtocolOk = false;
										}
									}
									dtLastTime = dtCurTime;
								}
								catch(Exception es)
								{
									int iCurrentTime = System.BitConverter.ToInt32(byValueBuffer,iValueStart + 4*iIndexRTC);
									OnLogMessage(LogType.INFO,703,"Invalid time " + iCurrentTime + " " + es.Message);
									bProtocolOk = false;
								}
							}
							int iChannelNum = 1;
							for(int j = 0; j < iRecordings; j++)
							{
								string strCh = "Ch" + iChannelNum;
								if(j != iIndexRTC)
								{
									try
									{
										// Each value is read both as float and as int for
										// ConvertValueToString. The pressure channel's first and
										// last values feed the 314 pressure summary.
										int iMeasValueInt	= System.BitConverter.ToInt32(byValueBuffer,iValueStart);
										float fMeasValue = System.BitConverter.ToSingle(byValueBuffer,iValueStart);
										writer.WriteElementString(strCh,ConvertValueToString(fMeasValue,iMeasValueInt,
											aPrecisions[j],NumberFormatInfo.InvariantInfo));
										if(j == iIndPress)
										{
											if(fP1 == float.MinValue)
												fP1 = fMeasValue;
											fP2 = fMeasValue;
										}
									}
									catch
									{
										writer.WriteElementString(strCh,"-");
									}
									iChannelNum++;
								}
								// The offset advances for every channel, including the timestamp,
								// which keeps values aligned with their channels.
								iValueStart += 4;
							}
							writer.WriteEndElement();
							dtLoopNext = dtLoopNext.AddMilliseconds(iCycle);
						}
						catch(Exception eh)
						{
							OnLogMessage(LogType.INFO,701,eh.Message);
							bProtocolOk = false;
						}
					}
					// A bad pass increments iRetry and rereads everything, starting from the
					// header.
					if(bProtocolOk == false)
					{
						OnLogMessage(LogType.INFO,710,"rereading data due to an error in the received values");
						iRetry++;
						continue;
					}
					break;
				}
				m_iProgressBlock = 0;
				m_iProgressTotalBlocks = 1;
				// Messbox id for the protocol event: 314 kinds map as in ReadProtocolInfo, and
				// kinds 0, 1 and 5 add a pressure summary when a pressure channel was found. Other
				// boxes except 1 get 1000 plus their CAN id, and box 1 gets 0.
				int iMessboxID = 0;
				if(m_deviceType == DeviceType.INSTOCK_314)
				{
					switch(byMeasInfo & 0x7)
					{
						case 0:
							iMessboxID = 100;
							if(strUnitPress.Length > 0 && fP1 != float.MinValue)
								WritePressuresToProtocol(writer,strUnitPress,fP1,fP2);
							break;
						case 1:
							if(strUnitPress.Length > 0 && fP1 != float.MinValue)
								WritePressuresToProtocol(writer,strUnitPress,fP1,fP2);
							iMessboxID = 110;
							break;
						case 2: iMessboxID = 120;  break;
						case 3: iMessboxID = 130;  break;
						case 5:
							if(strUnitPress.Length > 0 && fP1 != float.MinValue)
								WritePressuresToProtocol(writer,strUnitPress,fP1,fP2);
							iMessboxID = 150;  break;
						case 7: iMessboxID = 170;  break;
					}
				}
				else if(m_obberaProtokoll.CanID != 1)
					iMessboxID = 1000+m_obberaProtokoll.CanID;

				// Closes the root element and the document before the text is taken from the
				// StringWriter.
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Close();
				strProtocolXml = configXml.ToString();
				configXml.Close();
			
				// OnProtocol receives the location, times, channel count, id and the XML text.
				OnProtocol(protocol.Location.strLocation,dtStart,dtEnd,iRecordings,iMessboxID,strProtocolXml);
				return strProtocolXml;
			}
		}


		private static void WritePressuresToProtocol(XmlTextWriter writer,string strUnitPress,float fP1,float fP2)
		{
			// Writes the first value, the last value and their difference with two decimals in
			// invariant format. Example: 2.50 and 2.35 give PressureDiff -0.15.
			writer.WriteElementString("PressureUnit",strUnitPress);
			writer.WriteElementString("PressurePrecision","0.01");
			writer.WriteElementString("Pressure1",fP1.ToString("F2",NumberFormatInfo.InvariantInfo));
			writer.WriteElementString("Pressure2",fP2.ToString("F2",NumberFormatInfo.InvariantInfo));
			writer.WriteElementString("PressureDiff",(fP2-fP1).ToString("F2",NumberFormatInfo.InvariantInfo));
		}

		#region Progress event functins

		/// <summary>
		/// method to synchronize progress event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnProgressProtokoll(object sender, ProgressEventArgs e)
		{
			// Outside block transfers, the framing layer's percent is passed through.
			if(m_iProgressBlock == 0 && m_iProgressTotalBlocks == 1)
			{
				base.OnProgress(this,e);
				return;
			}
			// Combines finished blocks with progress inside the current block. Example: block 2 of
			// 5 at 50% gives (200+50)/5 = 50%.
			int iPercent = (100 * m_iProgressBlock + e.Percent) / m_iProgressTotalBlocks;
			ProgressEventArgs progress = new ProgressEventArgs(iPercent);
			base.OnProgress(this,progress);
		}
		#endregion
		/// <summary>
		/// Delete one protocol
		/// </summary>
		/// <param name="protocol"></param>
		public override void DeleteProtocol(Protocol protocol)
		{
			lock(this)
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				// Selects the protocol's box and refuses while a 314 program runs. It then walks
				// all folders with the protocol id as delete target, and ReadProtocolInfo removes
				// the matching header.
				CanID = protocol.CanID;
				if(m_deviceType == DeviceType.INSTOCK_314 && GetState() == 2)	// Running
					ThrowError(DeviceError.E_ERROR350_PROG_RUNNING);
				byte[] byFolderGroupAll = new Byte[18];
				for(int j = 0; j < 18; j++)
					byFolderGroupAll[j] = 0xff;
				ReadFolder(byFolderGroupAll,true,null,(int)protocol.ID,"");
				// The cached list is cleared so that the next Protocols access reloads it.
				m_protocols.Clear();
				m_bProtocolsLoaded = false;
			}
		}
		/// <summary>
		/// Get list of all locations
		/// </summary>
		/// <returns></returns>
		public override LocationDescr[] GetAllLocations()
		{
			LocationDescr[] aLocations = null;
			// Only the box at CAN id 1 is read, without protocols, and CAN connections report
			// E_NOT_IMPLEMENTED. While scanning, ReadFolder also makes the first location active
			// when m_bActualRemoved is set, which RemoveLocations relies on.
			m_arrayLocations.Clear();
			lock(this)
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(m_deviceType == DeviceType.INSTOCK_314 && GetState() == 2)	// Running
					ThrowError(DeviceError.E_ERROR350_PROG_RUNNING);
				if(m_can350 != null)
					ThrowError(DeviceError.E_NOT_IMPLEMENTED);
				// iterate through all messboxes
				ArrayList arrayLocations = new ArrayList();
				for(int i = 0; i < m_messboxes.Count; i++)
				{
					m_arrayLocations.Clear();
					Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
					if(messbox.CanID == 1)
					{
						CanID = messbox.CanID;
						byte[] byFolderGroupAll = new Byte[18];
						for(int j = 0; j < 18; j++)
							byFolderGroupAll[j] = 0xff;
						ReadFolder(byFolderGroupAll,false,null,0,"");
						int iCount = m_arrayLocations.Count;
						for(int k = 0; k < iCount; k++)
						{
							LocationDescr descr = new LocationDescr();
							descr.CanID = messbox.CanID;
							descr.strFolder = "";
							descr.strLocation = (string)m_arrayLocations[k];
							descr.strName = "";
							descr.strRoad = "";
							descr.strZIP = "";
							descr.strCity = "";
							arrayLocations.Add(descr);
						}
					}
				}
				int iSize = arrayLocations.Count;
				aLocations = new LocationDescr[iSize];
				for(int i = 0; i < iSize; i++)
					aLocations[i] = (LocationDescr)arrayLocations[i];
			}
			return aLocations;
		}

		/// <summary>
		/// Remove locations
		/// </summary>
		/// <param name="strLocations"></param>
		public override void RemoveLocations(string[] strLocations)
		{
			lock(this)
			{
				// Walks all folders in delete mode; ReadFolder sets m_bActualRemoved when the
				// active location was among those removed.
				m_bActualRemoved = false;
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(m_deviceType == DeviceType.INSTOCK_314 && GetState() == 2)	// Running
					ThrowError(DeviceError.E_ERROR350_PROG_RUNNING);
				m_bActualRemoved = false;

				byte[] byFolderGroupAll = new Byte[18];
				for(int j = 0; j < 18; j++)
					byFolderGroupAll[j] = 0xff;
				ReadFolder(byFolderGroupAll,false,strLocations,0,"");
			}
			// If so, a rescan makes the first remaining location active. If the flag is still set,
			// no location remains, and a new one named from the resource Label.Noname.Text is
			// added.
			if(m_bActualRemoved)
			{
				this.OnLogMessage(LogType.INFO,271,"Actual location was removed: change actual location");
				GetAllLocations();
				if(m_bActualRemoved)
				{
					this.OnLogMessage(LogType.INFO,272,"Last location was removed, create new location NONAME");
					ResourceManager rm = new ResourceManager("ElnoRex.Obbera350.InstrumentObbera350",this.GetType().Assembly);
					this.AddLocation(SydaTia.Localize.GetText(rm, "Label.Noname.Text"),string.Empty);
					m_bActualRemoved = false;
				}
			}
		}
		
		private void AddLocation(string strLocation,string strTelltaleNumber)
		{
			lock(this)
			{
				// Builds a 183-byte location description: byte 4 = 3 marks a location, a random
				// 20-letter key fills 15-34, the name sits at 36 (up to 20 characters plus
				// terminator) and the telltale number at 57 (up to 32 characters plus terminator).
				byte[] byFillAddActual = new Byte[183];
				for(int i = 0; i < byFillAddActual.Length; i++)
					byFillAddActual[i] = 0;
				byFillAddActual[4] = 3;
				byFillAddActual[5] = 0;
				byFillAddActual[7] = 0xb7;
				// Random.Next(25) returns 0 to 24, so the letters run from A to Y.
				Random random = new Random();
				for(int i = 0; i < 20; i++)
					byFillAddActual[15+i] = (byte)('A' + random.Next(25));
				byte[] byLocaName = ElnoRex.Codepage.StringToAscii(strLocation,m_iCodepage);
				if(byLocaName.Length > 20)
					byLocaName[20] = 0;
				for(int i = 0; i < byLocaName.Length; i++)
				{
					byFillAddActual[36 + i] = byLocaName[i];
					if(byLocaName[i] == 0)
						break;
				}
				byte[] byDesc = ElnoRex.Codepage.StringToAscii(strTelltaleNumber,m_iCodepage);
				if(byDesc.Length > 32)
					byDesc[32] = 0;
				for(int i = 0; i < byDesc.Length; i++)
				{
					byFillAddActual[57 + i] = byDesc[i];
					if(byDesc[i] == 0)
						break;
				}
				
				// The description first becomes active, then the target folder is bound at the
				// root. The add is a select followed by a put of the description and a read of the
				// 18-byte result.
				if(SimpleCANPut(OPCodeCAN350.OBBERA_ACTIVEDESC,byFillAddActual) == false)
				{
					OnLogMessage(LogType.INFO,201,"Location add failed 1");
					ThrowError(DeviceError.E_PUTTIME);
				}
				byte[] byFolderGroupAll = new Byte[18];
				for(int i = 0; i < byFolderGroupAll.Length; i++)
					byFolderGroupAll[i] = 0xff;

				if(SimpleCANPut(OPCodeCAN350.OBBERA_BIND_SELECT,byFolderGroupAll) == false)
				{
					OnLogMessage(LogType.INFO,201,"Location add failed 2");
					ThrowError(DeviceError.E_BADOPCODE);
				}

				byte[] byGoalFolder = SimpleCANGet(OPCodeCAN350.OBBERA_BIND_RESULT,4);
				if(byGoalFolder == null)
				{
					OnLogMessage(LogType.INFO,201,"BindResult (get) failed");
					ThrowError(DeviceError.E_BADOPCODE);
				}
				// Add Selct Folder All
				if(SimpleCANPut(OPCodeCAN350.OBBERA_ADD_SELECT,byFolderGroupAll) == false)
				{
					OnLogMessage(LogType.INFO,201,"Location add failed 2");
					ThrowError(DeviceError.E_BADOPCODE);
				}
				// Add Send ActualDesc
				if(SimpleCANPut(OPCodeCAN350.OBBERA_ADD_RESULT,byFillAddActual) == false)
				{
					OnLogMessage(LogType.INFO,201,"Location add failed 3");
					ThrowError(DeviceError.E_BADOPCODE);
				}
				// Add read Result
				byte[] byAddResult = SimpleCANGet(OPCodeCAN350.OBBERA_ADD_RESULT,18);
				if(byAddResult == null)
				{
					OnLogMessage(LogType.INFO,201,"Location add failed 4");
					ThrowError(DeviceError.E_BADOPCODE);
				}
			}
		}

		private byte[] GetMemDesc(byte[] byFolderID,byte[] byItemID)
		{
			// Builds the item's full path as ReadFolder does and asks ITEM_SELECT/ITEM_RESULT for
			// its 4-byte memory address. It then reads 183 bytes from that address with
			// CONTENT_SELECT/CONTENT_RESULT.
			byte[] byItemFolder = new Byte[18];
			int i;
			for(i = 0; i < 18; i++)
				byItemFolder[i] = byFolderID[i];
			for(i = 0; i < 8; i++)
			{
				if(byItemFolder[2*i] == 0xff && byItemFolder[2*i+1] == 0xff)
				{
					byItemFolder[2*i] = byItemID[0];
					byItemFolder[2*i+1] = byItemID[1];
					byItemFolder[2*i+2] = 0xff;
					byItemFolder[2*i+3] = 0xff;
					break;	
				}
			}
			if(SimpleCANPut(OPCodeCAN350.OBBERA_ITEM_SELECT,byItemFolder) == false)
				ThrowError(DeviceError.E_BADOPCODE);
			byte[] byGetItemFrame = SimpleCANGet(OPCodeCAN350.OBBERA_ITEM_RESULT,4);
			if(byGetItemFrame == null)
				ThrowError(DeviceError.E_BADOPCODE);
			byte[] byMemProtBytes = new Byte[12];
			for(i = 0; i < 12; i++)
				byMemProtBytes[i] = 0;
			byMemProtBytes[0] = byGetItemFrame[0];
			byMemProtBytes[1] = byGetItemFrame[1];
			byMemProtBytes[2] = byGetItemFrame[2];
			byMemProtBytes[3] = byGetItemFrame[3];
			byMemProtBytes[8] = (byte)183;
			if(SimpleCANPut(OPCodeCAN350.OBBERA_CONTENT_SELECT,byMemProtBytes) == false)
				ThrowError(DeviceError.E_BADOPCODE);
			byte[] byMemContents = SimpleCANGet(OPCodeCAN350.OBBERA_CONTENT_RESULT,183);
			if(byMemContents == null)
				ThrowError(DeviceError.E_BADOPCODE);
			return byMemContents;
		}
		#endregion

		#region Print functions
		/// <summary>
		/// get number of print texts
		/// </summary>
		/// <returns></returns>
		public override int GetPrintTextNumber()
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			// Only the listed types have print texts; others return 0 without traffic.
			switch(m_deviceType)
			{
				case DeviceType.INSTOCK_314:
				case DeviceType.CONTROL_UNIT_454:
				case DeviceType.CONTROL_UNIT_350:
				case DeviceType.INSTOCK_350_VU:
					lock(this)
					{
						byte[] byPgm = SimpleCANGet(OPCodeCAN350.OBBERA_PRINTTEXT,1);
						if(byPgm == null)
							this.ThrowError(DeviceError.E_BADOPCODE,"GetPrintTextNumber");
						return byPgm[0];
					}
				default:
					return 0;
			}
		}

		/// <summary>
		/// Get one print text
		/// </summary>
		/// <param name="iLine"></param>
		/// <returns></returns>
		public override string GetPrintText(int iLine)
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			lock(this)
				{
				// Uses a raw get on object 0x5023 for 21 bytes at sub-index iLine+1, so callers
				// count lines from 0.
				byte[] byRequest = m_obberaProtokoll.MakeCANGetCommand(0x5023,21,iLine+1);
				byte[] byReceiveBufferBytes = m_obberaProtokoll.TransceiveData(byRequest,byRequest.Length);
				if(byReceiveBufferBytes == null)
					ThrowError(DeviceError.E_NOCOMMPORT, "GetPrintText: no answer");
				byte[] byReceived = m_obberaProtokoll.ExtractCANData(byReceiveBufferBytes);
				if(byReceived == null)
					ThrowError(DeviceError.E_BADOPCODE, "GetPrintText: invalid answer");
				// A leading 0xFF is replaced by zero before decoding.
				if(byReceived[0] == 0xff)
					byReceived[0] = (byte)0;
				string strPrintText = ElnoRex.Codepage.AsciiToString(byReceived,m_iCodepage);
				return strPrintText;
				}
		}

		/// <summary>
		/// Set one print text
		/// </summary>
		/// <param name="iLine"></param>
		/// <param name="strText"></param>
		public override void SetPrintText(int iLine, string strText)
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			byte[] byReceived = ElnoRex.Codepage.StringToAscii(strText,m_iCodepage);
			lock(this)
			{
				// it would have been cleaner to use setsingle; but this might lead to a damaged protocol
				byte[] byPut = m_obberaProtokoll.MakeCANSetCommandBuffer(0x5023,byReceived, iLine+1);
				byte[] byReceiveBuffer = m_obberaProtokoll.TransceiveData(byPut,byPut.Length);
				if(!m_obberaProtokoll.CheckTSERINFO(byReceiveBuffer))
					ThrowError(DeviceError.E_BADOPCODE,"SetPrintText");
			}
		}
		#endregion
		/// <summary>
		/// Get name of one unit including decimal separator
		/// </summary>
		/// <param name="uUnit"></param>
		/// <returns></returns>
		public string GetUnitName350(int uUnit)
		{
			// Turns the unit number into its enum name and then into display text through
			// GetUnitName.
			return GetUnitName(((Einheit)uUnit).ToString());
		}
		/// <summary>
		/// Get all sensor data
		/// </summary>
		/// <returns></returns>
		public virtual Sensor350[] GetSensorData()
		{
			lock(this)
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(m_deviceType == DeviceType.INSTOCK_350 ||
					m_deviceType == DeviceType.BT1000 ||
					m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
					m_deviceType == DeviceType.INSTOCK_350_RGA ||
					m_deviceType == DeviceType.IrCO2 || m_deviceType == DeviceType.IrCO2HC || m_deviceType == DeviceType.IrCO2HC408M || m_deviceType == DeviceType.IrCO2HCGB350
					)
				{
					// A count byte comes first, then one 9-byte record per cell: type at 0, unit
					// at 1 and a 5-byte name at 2-6. NIL and GESPERRT cells are skipped.
					byte[] byCount = SimpleCANGet(OPCodeCAN350.OBBERA_CELLTYPES,1);
					if(byCount == null)
						ThrowError(DeviceError.E_BADOPCODE,"GetSensorData: Error reading number of sensors");

					ArrayList arrSensors = new ArrayList();
					int iCount = byCount[0];
					for(int i = 0; i < iCount; i++)
					{
						byte[] byModulTypType = SimpleCANGet(OPCodeCAN350.OBBERA_CELLTYPES, 9,i + 1);
						if(byModulTypType == null || byModulTypType.Length < 9)
							CleanUpBluetoothConnection("byModulTypType is shorter than expected 9 bytes");
						CellTypes cellType = (CellTypes)byModulTypType[0];
						Einheit uUnit = (Einheit)byModulTypType[1];
						byte[] byHead = new Byte[5];
						for(int j = 0; j < 5; j++)
							byHead[j] = byModulTypType[j+2];
						string strName = ElnoRex.Codepage.AsciiToString(byHead,m_iCodepage);
						switch(cellType)
						{
							case CellTypes.NIL:
								break;
							case CellTypes.GESPERRT:
								break;
							default:
								Sensor350 sensor = new Sensor350();
								sensor.CellType = cellType;
								sensor.Unit = uUnit;
								sensor.Name = strName;
								// Number keeps the instrument's cell index, so later sub-indices
								// use Number+1 even after skipped cells have shifted the array
								// positions.
								sensor.Number = i;
								sensor.SerialNumber = 0;
								sensor.Soll = 0;
								sensor.Ist = 0;
								sensor.CheckDate = DateTime.MinValue;
								// The signal-loss float and packed date come from one 8-byte read.
								// Any failure, including an invalid date, leaves the defaults.
								try
								{
									byte[] byNachKal = SimpleCANGet(OPCodeCAN350.OBBERA_SIGNAL_LOSS, 8,i+1);
									sensor.SignalLoss = System.BitConverter.ToSingle(byNachKal,0);
									sensor.DateLastNachKal = LongToDateTime(System.BitConverter.ToInt32(byNachKal,4));
								}
								catch
								{
								}
								arrSensors.Add(sensor);
								break;
						}
					}
					int iActualCount = arrSensors.Count;
					Sensor350[] sensors = new Sensor350[iActualCount];
					for(int i = 0; i < iActualCount; i++)
					{
						sensors[i] = (Sensor350)arrSensors[i];
						// Non-O2 cells read their actual and maximum cutoff floats; O2 gets the
						// fixed values 0 and 21.
						if(sensors[i].CellType != CellTypes.O2)
						{
							// get actual value and max value
							byte[] byMinMax = SimpleCANGet(OPCodeCAN350.OBBERA_CELLCUTOFF, 8,sensors[i].Number+1);
							sensors[i].ActualValue = System.BitConverter.ToSingle(byMinMax,0);
							sensors[i].MaxValue = System.BitConverter.ToSingle(byMinMax,4);
						}
						else
						{
							// no max and actual value for O2
							sensors[i].ActualValue = 0;
							sensors[i].MaxValue = 21;
						}
						// get nachkalibrirung info
						byte[] byCalInfo = SimpleCANGet(OPCodeCAN350.OBBERA_SENSOR_CALINFO, 20,sensors[i].Number+1);
						if(byCalInfo != null)
						{
							sensors[i].SerialNumber = System.BitConverter.ToInt32(byCalInfo,2);
							sensors[i].NachKalFlag = byCalInfo[0] != 0;
							sensors[i].Soll = System.BitConverter.ToSingle(byCalInfo,10);
							sensors[i].Ist = System.BitConverter.ToSingle(byCalInfo,14);
							sensors[i].VerdFaktor = byCalInfo[19];
							sensors[i].Precision = byCalInfo[18];
							try
							{
								sensors[i].CheckDate = LongToDateTime(System.BitConverter.ToInt32(byCalInfo,6));
							}
							catch
							{
							}
						}
					}
					return sensors;
				}
				else
					return null;
			}
		}
		/// <summary>
		/// Set Limit for one sensors
		/// </summary>
		/// <param name="iSensor"></param>
		/// <param name="fNewValue"></param>
		public void SetSensorCutOff(int iSensor, float fNewValue)
		{
			lock(this)
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(m_deviceType == DeviceType.INSTOCK_350 ||
					m_deviceType == DeviceType.BT1000 ||
					m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
					m_deviceType == DeviceType.INSTOCK_350_RGA 
					)
				{
					// Read-modify-write of the 8-byte cutoff record: bytes 0-3 get the new value,
					// and bytes 4-7 hold the maximum, which the new value may not exceed. Example:
					// with a maximum of 4000, a new value of 5000 is refused.
					byte[] byMinMax = SimpleCANGet(OPCodeCAN350.OBBERA_CELLCUTOFF, 8,iSensor+1);
					if(byMinMax == null)
						ThrowError(DeviceError.E_BADOPCODE,"SetSensorCutOff: Error reading old value");
					float fOldValue = System.BitConverter.ToSingle(byMinMax,4);
					if(fNewValue > fOldValue)
						ThrowError(DeviceError.E_NO_SERIALNUMBER_BT,"new value greater than allowed value");
					byte[] byCutOff = System.BitConverter.GetBytes(fNewValue);
					for(int i = 0; i < 4; i++)
						byMinMax[i] = byCutOff[i];
					if(SimpleCANPut(OPCodeCAN350.OBBERA_CELLCUTOFF,iSensor+1,byMinMax) == false)
						ThrowError(DeviceError.E_BADOPCODE,"SetSensorCutOff: error writing new value");
				}
			}
		}

		/// <summary>
		/// Get current sensor value
		/// </summary>
		/// <param name="iCell"></param>
		/// <returns></returns>
		public virtual float GetCellVal(int iCell)
		{
			lock(this)
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(m_deviceType == DeviceType.INSTOCK_350 ||
					m_deviceType == DeviceType.BT1000 ||
					m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
					m_deviceType == DeviceType.INSTOCK_350_RGA)
				{
					// Reads the float at sub-index iCell+1; other types return 0 without traffic.
					byte[] byValue = SimpleCANGet(OPCodeCAN350.OBBERA_CELLVAL,4,iCell+1);
					if(byValue == null)
						ThrowError(DeviceError.E_BADOPCODE,"GetCellVal: read");
					return System.BitConverter.ToSingle(byValue,0);
				}
				else
					return 0;
			}
		}

		/// <summary>
		/// Set NachkalFact for one sensor
		/// </summary>
		/// <param name="iCell"></param>
		/// <param name="cellType"></param>
		/// <param name="fSoll"></param>
		/// <param name="fIst"></param>
		/// <param name="iDilution"></param>
		public virtual void PutCalFact(int iCell, CellTypes cellType,float fSoll,float fIst,int iDilution)
		{
			lock(this)
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(m_deviceType == DeviceType.INSTOCK_350 ||
					m_deviceType == DeviceType.BT1000 ||
					m_deviceType == DeviceType.INSTOCK_350_WINSTEVO ||
					m_deviceType == DeviceType.INSTOCK_350_RGA)
				{
					// Writes the set value as a float at sub-index iCell+1.
					byte[] byBufferSoll = System.BitConverter.GetBytes(fSoll);
					byte[] byBufferIst = System.BitConverter.GetBytes(fIst);
					if(SimpleCANPut(OPCodeCAN350.OBBERA_CALFACT, iCell+1, byBufferSoll) == false)
						ThrowError(DeviceError.E_BADOPCODE,"PutCalFact: write");
				}
			}
		}
		#region user view 

		/// <summary>
		/// Query selection of user views
		/// </summary>
		public virtual UserView350[] UserView
		{
			get
			{
				lock(this)
				{
					if(m_bConnected == false)
						ThrowError(DeviceError.E_NOCOMMPORT);
					// Control units, KLIMA_454 and VU have no user views and return null.
					switch(m_deviceType)
					{
						case DeviceType.KLIMA_454:
						case DeviceType.CONTROL_UNIT_454:
						case DeviceType.CONTROL_UNIT_350:
						case DeviceType.INSTOCK_350_VU:
							return null;
					}
					// The blank ident byte is read once and copied into every entry.
					byte[] byBufferBlank = this.SimpleCANGet(OPCodeCAN350.OBBERA_AW_BLANK,1);
					byte[] byCount = this.SimpleCANGet(OPCodeCAN350.OBBERA_ACTANZEIGE,1);
					if(byCount == null)
						ThrowError(DeviceError.E_BADOPCODE,"get_UserView: Error reading number of posssible Values");
					// One 7-byte entry per view: text, ident at byte 5 and unit at byte 6. Idents
					// 0x11 and 0x12 get fixed names.
					UserView350[] userViews = new UserView350[(int)byCount[0]];
					for(int i = 0; i < userViews.Length; i++)
					{
						userViews[i] = new UserView350();
						byte[] byValueUnit = this.SimpleCANGet(OPCodeCAN350.OBBERA_ACTANZEIGE,7,i+1);
						if(byValueUnit == null)
							ThrowError(DeviceError.E_BADOPCODE,"get_UserView: Error reading number of posssible Values");
						if(byValueUnit.Length < 7)
							CleanUpBluetoothConnection("byTANZEIGETEXTUNIT only " +
								byValueUnit.Length + " long instead of at least 7");
						switch(byValueUnit[5])
						{
							case 0x11:
								userViews[i].strViewIdent = "lambda";
								break;
							case 0x12:
								userViews[i].strViewIdent = "eta";
								break;
							default:
								userViews[i].strViewIdent = ElnoRex.Codepage.AsciiToString(byValueUnit,m_iCodepage);
								break;
						}
						userViews[i].byAW =	byValueUnit[5];
						userViews[i].byAWBlank = byBufferBlank[0];
						userViews[i].unit = (Einheit)byValueUnit[6];
						userViews[i].strUnit = GetUnitName350(byValueUnit[6]);
					}
					return userViews;
				}
			}
			set
			{
				lock(this)
				{
					if(m_bConnected == false)
						ThrowError(DeviceError.E_NOCOMMPORT);
					// Writes one 7-byte entry per given view at sub-index i+1, with only ident and
					// unit set. Instrument entries beyond value.Length are not touched.
					for(int i = 0; i < value.Length; i++)
					{
						byte[] byBuffer = new Byte[7];
						for(int j = 0; j < byBuffer.Length; j++)
							byBuffer[j] = 0;
						byBuffer[5] = value[i].byAW;
						byBuffer[6] = (byte)value[i].unit;
						if(SimpleCANPut(OPCodeCAN350.OBBERA_ACTANZEIGE,i+1,byBuffer) == false)
							ThrowError(DeviceError.E_BADOPCODE,"set_UserView: Error setting values");
					}
				}
			}
		}
		#endregion
		#region AW Infos
		/// <summary>
		/// Get list of auswertungen
		/// </summary>
		/// <returns></returns>
		public virtual IdentInfo350[] GetIdentInfo()
		{
			lock(this)
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				byte[] byBlankAW = this.SimpleCANGet(OPCodeCAN350.OBBERA_AW_BLANK,1);
				if(byBlankAW == null)
					ThrowError(DeviceError.E_BADOPCODE,"GetIdentInfo: Error reading blank AW");
				byte[] byCount = this.SimpleCANGet(OPCodeCAN350.OBBERA_POSANZEIGE,1);
				if(byCount == null)
					ThrowError(DeviceError.E_BADOPCODE,"GetIdentInfo: Error reading number of posssible Values");
				// Reads every possible entry but keeps only those whose ident differs from the
				// blank ident, packed to the front. Example: 10 entries with 3 blank return 7.
				int numPossibleAWs = byCount[0];
				IdentInfo350[] foundIdents = new IdentInfo350[numPossibleAWs];
				int numValidAWs = 0;
				for(int i = 0; i < byCount[0]; i++)
				{
					foundIdents[i] = new IdentInfo350();
					byte[] byValueUnit = this.SimpleCANGet(OPCodeCAN350.OBBERA_POSANZEIGE,7,i+1);
					if(byValueUnit == null)
						ThrowError(DeviceError.E_BADOPCODE,"GetIdentInfo: Error reading TANZEIGETEXTUNIT");
					if(byValueUnit[5] != byBlankAW[0])
					{
						switch(byValueUnit[5])
						{
							case 0x11:
								foundIdents[numValidAWs].strViewIdent = "lambda";
								break;
							case 0x12:
								foundIdents[numValidAWs].strViewIdent = "eta";
								break;
							default:
								foundIdents[numValidAWs].strViewIdent = ElnoRex.Codepage.AsciiToString(byValueUnit,m_iCodepage);
								break;
						}
						foundIdents[numValidAWs].AW =	byValueUnit[5];
						foundIdents[numValidAWs].units =	null;
						numValidAWs++;
					}
				}
				// cut the returned list to its actual length
				IdentInfo350[] identInfo = new IdentInfo350[numValidAWs];
				for(int i = 0; i < numValidAWs; i++)
					identInfo[i] = foundIdents[i];
				return identInfo;
			}
		}

		/// <summary>
		/// Get list of possible units for one auswertung
		/// </summary>
		/// <param name="byAW"></param>
		/// <returns></returns>
		public Einheit[] GetViewUnits(byte byAW)
		{
			lock(this)
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				byte[] byCurValueIndex = new Byte[1];
				byCurValueIndex[0] = byAW;
				// Selects the ident, then reads the unit count and each unit at sub-indices 1 to
				// count.
				if(SimpleCANPut(OPCodeCAN350.OBBERA_SELECTUNIT,byCurValueIndex) == false)
					ThrowError(DeviceError.E_PUTTIME,"GetIdentInfo: SelectUnit");
				byte[] byNumUnits = SimpleCANGet(OPCodeCAN350.OBBERA_POSUNIT,1);
				if(byNumUnits == null)
					ThrowError(DeviceError.E_BADOPCODE,"GetIdentInfo: Error reading PosUnit");
				Einheit[] possibleUnits = new Einheit[byNumUnits[0]];
				for(int j = 0; j < byNumUnits[0]; j++)
				{
					byte[] byUnits = SimpleCANGet(OPCodeCAN350.OBBERA_POSUNIT,1,j+1);
					if(byUnits == null)
						ThrowError(DeviceError.E_BADOPCODE,"GetIdentInfo: Error reading AltUnit");
					possibleUnits[j] = (Einheit)byUnits[0];
				}
				return possibleUnits;
			}
		}
		#endregion
		/// <summary>
		/// Get/Set bus address
		/// </summary>
		public virtual int BusAddress
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				// Control units and VU sit at address 1: the getter returns 1 and the setter
				// ignores the value.
				if(m_deviceType == DeviceType.CONTROL_UNIT_350 ||
					m_deviceType == DeviceType.CONTROL_UNIT_454 ||
					m_deviceType == DeviceType.INSTOCK_350_VU)
					return 1;
				lock(this)
				{
					byte[] byBusAdress = SimpleCANGet(OPCodeCAN350.OBBERA_CANID, 1);
					if(byBusAdress == null)
						ThrowError(DeviceError.E_BADOPCODE,"get_BusAddress: get value");
					return (int)byBusAdress[0];
				}
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(m_deviceType == DeviceType.CONTROL_UNIT_350 ||
					m_deviceType == DeviceType.CONTROL_UNIT_454 ||
					m_deviceType == DeviceType.INSTOCK_350_VU)
					return;
				lock(this)
				{
					byte[] byBusAdress = new Byte[1];
					byBusAdress[0] = (byte)(value);
					if(SimpleCANPut(OPCodeCAN350.OBBERA_CANID,byBusAdress) == false)
						ThrowError(DeviceError.E_BADOPCODE,"set_BusAddress: Set new value");
				}
			}
		}
		#region Fuel Types Maritim

		/// <summary>
		/// Query fuel types (texts only)
		/// </summary>
		public virtual string[] GetFuelTexts()
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			// Only measuring box types have fuel lists; others return null.
			if(	m_deviceType != DeviceType.INSTOCK_350 &&
				m_deviceType != DeviceType.BT1000 &&
				m_deviceType != DeviceType.INSTOCK_350_WINSTEVO &&
				m_deviceType != DeviceType.INSTOCK_350_RGA)
				return null;
			lock(this)
			{
				byte[] byNumFuels = SimpleCANGet(OPCodeCAN350.OBBERA_FUELTYPE,1);
				if(byNumFuels == null)
					ThrowError(DeviceError.E_BADOPCODE,"GetFuelTexts: read number of fuels");
				int iNumFuels = byNumFuels[0];
				string[] astrFuelText = new String[iNumFuels];
				for(int i = 0; i < iNumFuels; i++)
					astrFuelText[i] = GetFuelName(i);
				return astrFuelText;
			}
		}

		private string GetFuelName(int i)
		{
			string strFuel = "";
			// Unicode boxes return 22-byte texts, and other boxes 11-byte texts in the box
			// codepage. The flag comes from the CanID setter.
			if(m_bIsUnicode)
			{
				byte[] abyFuelUnicode = SimpleCANGet(OPCodeCAN350.OBBERA_UNICODE_PRINT_FUELTEXT,22,i+1);
				if(abyFuelUnicode == null)
					ThrowError(DeviceError.E_BADOPCODE,
						"GetFuelTexts (UNICODE): read text");
				strFuel = ElnoRex.Codepage.UnicodeToString(abyFuelUnicode);
			}
			else
			{
				byte[] abyFuelAscii = SimpleCANGet(OPCodeCAN350.OBBERA_PRINT_FUELTEXT,11,i+1);
				if(abyFuelAscii == null)
					ThrowError(DeviceError.E_BADOPCODE,
						"GetFuelTexts (ASCII): read text");
				OnLogMessage(LogType.INFO,200,"GetFuelText Length "+abyFuelAscii.Length);
				strFuel = ElnoRex.Codepage.AsciiToString(abyFuelAscii,m_iCodepage);
			}
			return strFuel;
		}
		

		/// <summary>
		/// Query fuel types
		/// </summary>
		public virtual FuelData350[] FuelList
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(	m_deviceType != DeviceType.INSTOCK_350 &&
					m_deviceType != DeviceType.BT1000 &&
					m_deviceType != DeviceType.INSTOCK_350_WINSTEVO &&
					m_deviceType != DeviceType.INSTOCK_350_RGA)
					return null;
				lock(this)
				{
					// Coefficient names are read first so that user fuels can label their
					// coefficients.
					byte[] byNumCoeff = SimpleCANGet(OPCodeCAN350.OBBERA_FUELKOEFFTEXT,1);
					if(byNumCoeff == null)
						ThrowError(DeviceError.E_BADOPCODE,"GetFuelTexts: read number of Coeff");
					int iNumCoeff = byNumCoeff[0];
					string[] astrFuelKoeffText = new String[iNumCoeff];
					for(int i = 0; i < iNumCoeff; i++)
					{
						if(this.m_bIsUnicode)
						{
							byte[] byUnicodeFuelCoeff = SimpleCANGet(OPCodeCAN350.OBBERA_UNICODE_FUELKOEFFTEXT,22,i+1);
							if(byUnicodeFuelCoeff == null)
								ThrowError(DeviceError.E_BADOPCODE,
									"GetFuelTexts (UNICODE): read Koeff name");
							astrFuelKoeffText[i] = ElnoRex.Codepage.UnicodeToString(byUnicodeFuelCoeff);
						}
						else
						{
							byte[] byAsciiFuelKoeffText = SimpleCANGet(OPCodeCAN350.OBBERA_FUELKOEFFTEXT,11,i+1);
							if(byAsciiFuelKoeffText == null)
								ThrowError(DeviceError.E_BADOPCODE,
									"GetFuelTexts (ASCII): read Koeff name");
							astrFuelKoeffText[i] = ElnoRex.Codepage.AsciiToString(byAsciiFuelKoeffText,m_iCodepage);
						}
					}
					
					// The active fuel index decides IsActive.
					byte[] byActFuel = SimpleCANGet(OPCodeCAN350.OBBERA_ACTFUELTYPE,1);
					if(byActFuel == null)
						this.ThrowError(DeviceError.E_BADOPCODE);
						
					byte[] byNumFuels = SimpleCANGet(OPCodeCAN350.OBBERA_FUELTYPE,1);
					if(byNumFuels == null)
						ThrowError(DeviceError.E_BADOPCODE,"GetFuelTexts: read number of fuels");
					int iNumFuels = byNumFuels[0];
					FuelData350[] astrFuelData = new FuelData350[iNumFuels];
					for(int i = 0; i < iNumFuels; i++)
					{
						astrFuelData[i] = new FuelData350();
						if(this.m_bIsUnicode)
						{
							byte[] byUnicodeFuel = SimpleCANGet(OPCodeCAN350.OBBERA_UNICODE_PRINT_FUELTEXT,22,i+1);
							if(byUnicodeFuel == null)
								ThrowError(DeviceError.E_BADOPCODE,
									"GetFuelTexts: read text");
							astrFuelData[i].Name = ElnoRex.Codepage.UnicodeToString(byUnicodeFuel);
						}
						else
						{
							byte[] byAsciiFuel = SimpleCANGet(OPCodeCAN350.OBBERA_PRINT_FUELTEXT,11,i+1);
							if(byAsciiFuel == null)
								ThrowError(DeviceError.E_BADOPCODE,
									"GetFuelTexts: read text");
							if(byAsciiFuel.Length > 11)
								OnLogMessage(LogType.INFO,200,"############ Länge ############### "+byAsciiFuel.Length);
							astrFuelData[i].Name = ElnoRex.Codepage.AsciiToString(byAsciiFuel,m_iCodepage);
						}
						byte[] byValues = SimpleCANGet(OPCodeCAN350.OBBERA_FUELTYPE,46,i+1);
						if(byValues == null)
							ThrowError(DeviceError.E_BADOPCODE,"GetFuelData: read fuel coeff");
						byte[] byValuesDef = SimpleCANGet(OPCodeCAN350.OBBERA_FUELTYPEDEF,46,i+1);
						if(byValuesDef == null)
							ThrowError(DeviceError.E_BADOPCODE,"GetFuelData: read default fuel coeff");
						// O2 reference and CO2 maximum are stored in tenths. Example: byte 210
						// gives 21.0.
						astrFuelData[i].O2Bezug			= (float)(0.1*byValues[0]);
						astrFuelData[i].CO2Max			= (float)(0.1*byValues[1]);
						astrFuelData[i].O2BezugDef		= (float)(0.1*byValuesDef[0]);
						astrFuelData[i].CO2MaxDef		= (float)(0.1*byValuesDef[1]);
						astrFuelData[i].Changed			= false;
						astrFuelData[i].IsActive		= (i == byActFuel[0]);
						// The last two fuels are user fuels and carry coefficient floats from byte
						// 2 on, at most 11 of them. Example: ten fuels make indices 8 and 9 user
						// fuels.
						astrFuelData[i].UserFuel		= i >= iNumFuels - 2;
						if(astrFuelData[i].UserFuel)
						{
							// only the first 11 values are relevant
							int iNum = iNumCoeff;
							if(iNum > 11)
								iNum = 11;
							astrFuelData[i].Coeff = new float[iNum];
							astrFuelData[i].CoeffName = new string[iNum];
							for(int j = 0; j < iNum; j++)
							{
								astrFuelData[i].Coeff[j] = System.BitConverter.ToSingle(byValues,2 + 4*j);
								astrFuelData[i].CoeffName[j] = astrFuelKoeffText[j];
							}
						}
						else
						{
							astrFuelData[i].Coeff			= null;
							astrFuelData[i].CoeffName		= null;
						}
					}
					return astrFuelData;
				}
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(	m_deviceType != DeviceType.INSTOCK_350 &&
					m_deviceType != DeviceType.BT1000 &&
					m_deviceType != DeviceType.INSTOCK_350_WINSTEVO &&
					m_deviceType != DeviceType.INSTOCK_350_RGA)
					return;
				lock(this)
				{
				// 0xFF means no changed entry is active; the active fuel is written only when one
				// is.
				byte byActiveFuel = 0xff;
				for(int i = 0; i < value.Length; i++)
				{
					// Only entries marked Changed are read, patched and written back; the others
					// cause no traffic.
					if(value[i].Changed)
					{
						if(value[i].IsActive)
							byActiveFuel = (byte)i;
						byte[] byValues = SimpleCANGet(OPCodeCAN350.OBBERA_FUELTYPE,46,i+1);
						if(byValues == null)
							ThrowError(DeviceError.E_BADOPCODE,"set_FuelList: read fuel coeff");
						// Converts to tenths with rounding. Example: 20.96 gives 209.6+0.5 =
						// 210.1, stored as 210.
						byValues[0]	= (byte)(10.0*value[i].O2Bezug + 0.5);
						byValues[1]	= (byte)(10.0*value[i].CO2Max + 0.5);
						// Coefficients are written only for user fuels, each as 4 bytes from
						// offset 2.
						if(value[i].UserFuel)
						{
							for(int j = 0; j < value[i].Coeff.Length; j++)
							{
								byte[] byCoeffVal = System.BitConverter.GetBytes(value[i].Coeff[j]);
								for(int k = 0; k < byCoeffVal.Length; k++)
									byValues[2 + 4*j + k] = byCoeffVal[k];
							}
						}
						if(SimpleCANPut(OPCodeCAN350.OBBERA_FUELTYPE,i+1,byValues) == false)
							ThrowError(DeviceError.E_BADOPCODE,"set_FuelList: write fuel coeff");
					}
				}
				if(byActiveFuel != 0xff)
				{
					byte[] byAF = new Byte[1];
					byAF[0] = byActiveFuel;
					if(SimpleCANPut(OPCodeCAN350.OBBERA_ACTFUELTYPE,byAF) == false)
						ThrowError(DeviceError.E_BADOPCODE,"SetActFuelType");
				}
				}
			}
		}
		
		#endregion
		#region Logger functions

		private byte[] FillProgramConfig(LoggerProgramme loggerPgm)
		{
			// Builds the 17-byte program block: byte 1 holds the start kind (3 with a packed time
			// at 2-5, 2 for manual), byte 8 the stop kind (3 with a packed time or 2 with a count
			// at 9-12, 0 for manual), and bytes 13-16 the cycle in milliseconds.
			byte[] byProgramConfig = new Byte[17];
			for(int i = 0; i < 17; i++)
				byProgramConfig[i] = 0;
			switch(loggerPgm.startCondition)
			{
				case StartCondition.STARTIMMIDIATE:
					byProgramConfig[1] = 3;
					ulong ulTime = DateTimeToLong(loggerPgm.startTime);
					byProgramConfig[2] = (byte)(ulTime & 0xff);
					byProgramConfig[3] = (byte)((ulTime >> 8) & 0xff);
					byProgramConfig[4] = (byte)((ulTime >> 16) & 0xff);
					byProgramConfig[5] = (byte)((ulTime >> 24) & 0xff);
					break;
				case StartCondition.STARTMANUAL:
					byProgramConfig[1] = 2;
					break;
			}
			switch(loggerPgm.stopCondition)
			{
				case StopCondition.STOPDATETIME:
					byProgramConfig[8] = 3;
					ulong ulTime = DateTimeToLong(loggerPgm.stopTime);
					byProgramConfig[9] = (byte)(ulTime & 0xff);
					byProgramConfig[10] = (byte)((ulTime >> 8) & 0xff);
					byProgramConfig[11] = (byte)((ulTime >> 16) & 0xff);
					byProgramConfig[12] = (byte)((ulTime >> 24) & 0xff);
					break;
				case StopCondition.STOPCOUNT:
					byProgramConfig[8] = 2;
					byProgramConfig[9] = (byte)(0xff & loggerPgm.iCounts);
					byProgramConfig[10] = (byte)((0xff00 & loggerPgm.iCounts) >> 8);
					byProgramConfig[11] = (byte)((0xff0000 & loggerPgm.iCounts) >> 16);
					byProgramConfig[12] = (byte)((0xff000000 & loggerPgm.iCounts) >> 24);
					break;
				case StopCondition.STOPMANUAL:
					byProgramConfig[8] = 0;
					break;
			}
			// Example: a 60 s cycle gives 60000 = 0xEA60, stored as 60 EA 00 00.
			int iTime = 1000*loggerPgm.iCycle;
			byProgramConfig[13] = (byte)(iTime & 0xff);
			byProgramConfig[14] = (byte)((iTime & 0xff00) >> 8);
			byProgramConfig[15] = (byte)((iTime & 0xff0000) >> 16);
			byProgramConfig[16] = (byte)((iTime & 0xff000000) >> 24);
			return byProgramConfig;
		}

		/// <summary>
		/// Sets Logger functions (also special 301 version)
		/// </summary>
		/// <param name="iPgm"></param>
		/// <param name="loggerPgm"></param>
		public override void SetLoggerPgm(int iPgm, LoggerProgramme loggerPgm)
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			lock(this)
			{
				// Selects the target box first, which refreshes the multi-program flag and the
				// type.
				CanID = loggerPgm.CanID;
				// On multi-program boxes, programs from 2 on are selected by their number minus
				// one; program 1 sends no selection.
				if(m_bHasMultiplePrograms && iPgm >= 2)
				{
					// select program to change
					byte[] byMProg = new Byte[1];
					byMProg[0] = (byte)(iPgm-1);
					if(SimpleCANPut(OPCodeCAN350.OBBERA_SELECT_MPROG,byMProg) == false)
						ThrowError(DeviceError.E_BADOPCODE,"SetLoggerPgm: Select MProg");
				}
				switch(m_deviceType)
				{
					case DeviceType.INSTOCK_350:
					case DeviceType.BT1000:
					case DeviceType.INSTOCK_350_WINSTEVO:
					case DeviceType.INSTOCK_350_RGA:
						// For measuring boxes, the fuel is set as active fuel before the 49-byte
						// program block is written.
						OnLogMessage(LogType.INFO,200,"*** Set Actual Fuel 111 ***");
						byte[] byActFuelType = new Byte[1];
						byActFuelType[0] = (byte)loggerPgm.Fuel;
						if(SimpleCANPut(OPCodeCAN350.OBBERA_ACTFUELTYPE, byActFuelType) == false)
							this.ThrowError(DeviceError.E_BADOPCODE,"SetLoggerPgm actual fuel type");
						OnLogMessage(LogType.INFO,200,"*** Set Actual Fuel 222 ***");

						// Layout: program block at 0-16, fresh-air and gas times in milliseconds
						// at 17-20 and 21-24, fuel at 25, dilution at 26 (fixed 5 for WINSTEVO),
						// mean flag at 27 and pellistor flag at 38. Mean-value mode also sets byte
						// 0 to 2 and byte 39 to 1.
						byte[] byProgConfAll = new Byte[49];
						for(int i = 0; i < 49; i++)
							byProgConfAll[i] = 0;
						byte[] byProgramConfig  = FillProgramConfig(loggerPgm);
						
						for(int i = 0; i < byProgramConfig.Length; i++)
							byProgConfAll[i] = byProgramConfig[i];

						int iFrischluft = 1000*loggerPgm.iFreshAir;
						int iGaszeit = 1000*loggerPgm.iGastime;
						
						byProgConfAll[17] = (byte)(iFrischluft & 0xff);
						byProgConfAll[18] = (byte)((iFrischluft & 0xff00) >> 8);
						byProgConfAll[19] = (byte)((iFrischluft & 0xff0000) >> 16);
						byProgConfAll[20] = (byte)((iFrischluft & 0xff000000) >> 24);
						byProgConfAll[21] = (byte)(iGaszeit & 0xff);
						byProgConfAll[22] = (byte)((iGaszeit & 0xff00) >> 8);
						byProgConfAll[23] = (byte)((iGaszeit & 0xff0000) >> 16);
						byProgConfAll[24] = (byte)((iGaszeit & 0xff000000) >> 24);
						byProgConfAll[25] = (byte)loggerPgm.Fuel;
						if(m_deviceType == DeviceType.INSTOCK_350_WINSTEVO)
							byProgConfAll[26] = 5;
						else
							byProgConfAll[26] = (byte)loggerPgm.Dilution;
						byProgConfAll[27] = loggerPgm.MeanValue?(byte)1:(byte)0;
						byProgConfAll[38] = loggerPgm.Pellistor?(byte)1:(byte)0;
						if(loggerPgm.MeanValue)
						{
							byProgConfAll[0] = 2;
							byProgConfAll[39] = 1;
						}
						DumpBuffer(byProgConfAll);
						// The RGA parameters are read and written back unchanged before the
						// program block, and that put's result is ignored.
						byte[] byRGABuffer = this.SimpleCANGet(OPCodeCAN350.OBBERA_PARAMETERRGA,53);
						this.SimpleCANPut(OPCodeCAN350.OBBERA_PARAMETERRGA,byRGABuffer);	// no error here
						if(SimpleCANPut(OPCodeCAN350.OBBERA_PROGCONF_RGA,byProgConfAll) == false)
							ThrowError(DeviceError.E_BADOPCODE,"SetLoggerPgm Messbox");
						break;
					case DeviceType.CONTROL_UNIT_350:
						// A control unit takes only the 17-byte program block.
						byte[] byProgConf = FillProgramConfig(loggerPgm);
						if(SimpleCANPut(OPCodeCAN350.OBBERA_PROGCONF_BT,byProgConf) == false)
							ThrowError(DeviceError.E_BADOPCODE,"SetLoggerPgm Control Unit");
						break;
					case DeviceType.KLIMA_454:
						// logger 300
						byte[] byProgConfKlima = new Byte[25];
						// KLIMA_454 gets the program block padded with zeros to 25 bytes.
						for(int i = 0; i < 25; i++)
							byProgConfKlima[i] = 0;
						byte[] byProgConfKlima1  = FillProgramConfig(loggerPgm);
						for(int i = 0; i < byProgConfKlima1.Length; i++)
							byProgConfKlima[i] = byProgConfKlima1[i];
						if(SimpleCANPut(OPCodeCAN350.OBBERA_PROGCONF_KLIMA,byProgConfKlima) == false)
							ThrowError(DeviceError.E_BADOPCODE,"SetLoggerPgm Logger 454");
					break;
				}
			}
		}

		private string ActualFuel
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					string strFuel = string.Empty;
					// Reads the active fuel index, then that fuel's name in its Unicode or ASCII
					// form; other types give an empty string.
					switch(m_deviceType)
					{
						case DeviceType.MESSBOX_300:
						case DeviceType.INSTOCK_350:
						case DeviceType.BT1000:
						case DeviceType.INSTOCK_350_WINSTEVO:
						case DeviceType.INSTOCK_350_RGA:
							byte[] byActFuel = SimpleCANGet(OPCodeCAN350.OBBERA_ACTFUELTYPE,1);
							if(byActFuel == null)
								this.ThrowError(DeviceError.E_BADOPCODE);
							int iIndexFuel = byActFuel[0];

							if(m_bIsUnicode)
							{
								byte[] abyUnicodeFuelCoeff = SimpleCANGet(OPCodeCAN350.OBBERA_UNICODE_PRINT_FUELTEXT,22,iIndexFuel+1);
								if(abyUnicodeFuelCoeff == null)
									ThrowError(DeviceError.E_BADOPCODE,
										"GetFuelTexts (UNICODE): read Koeff name");
								strFuel = ElnoRex.Codepage.UnicodeToString(abyUnicodeFuelCoeff);
							}
							else
							{
								byte[] abyAsciiFuelKoeffText = SimpleCANGet(OPCodeCAN350.OBBERA_PRINT_FUELTEXT,11,iIndexFuel+1);
								if(abyAsciiFuelKoeffText == null)
									ThrowError(DeviceError.E_BADOPCODE,
										"GetFuelTexts (ASCII): read Koeff name");
								strFuel = ElnoRex.Codepage.AsciiToString(abyAsciiFuelKoeffText,m_iCodepage);
							}
							break;
					}
					return strFuel;
				}
			}
		}
		/// <summary>
		/// Get/Set Active program (only 351/352 with multiple programs)
		/// </summary>
		public int ActiveProgram
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// Without multiple programs, the active program is reported as 1.
					if(m_bHasMultiplePrograms)
					{
						byte[] byActive = SimpleCANGet(OPCodeCAN350.OBBERA_AKTIV_MPROG,1);
						return byActive[0];
					}
					return 1;
				}
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// Changing the active program first sends ProgAction Delete, then selects and
					// activates the number, then reads the 49-byte program block and writes it
					// back unchanged. Without multiple programs the value is ignored.
					if(m_bHasMultiplePrograms)
					{
						// reset pointers for lists
						this.ProgAction = ProgAction350.Delete;

						byte[] byMProg = new Byte[1];
						byMProg[0] = (byte)value;
						if(SimpleCANPut(OPCodeCAN350.OBBERA_SELECT_MPROG,byMProg) == false)
							ThrowError(DeviceError.E_BADOPCODE,"SetLoggerPgm: Select MProg");
						if(SimpleCANPut(OPCodeCAN350.OBBERA_AKTIV_MPROG,byMProg) == false)
							ThrowError(DeviceError.E_BADOPCODE,"set_ActiveProgram: Set new value");
						byte[] byProgConfRGA = this.SimpleCANGet(OPCodeCAN350.OBBERA_PROGCONF_RGA,49);
						if(SimpleCANPut(OPCodeCAN350.OBBERA_PROGCONF_RGA,byProgConfRGA) == false)
							ThrowError(DeviceError.E_BADOPCODE,"set_ActiveProgram: Set new value");
					}
				}
			}
		}

		/// <summary>
		/// Get program state
		/// </summary>
		public virtual ProgramState ProgramState
		{
			get
			{
				// only supported by 350
				if(m_deviceType == DeviceType.MESSBOX_311 || 
					m_deviceType == DeviceType.MESSBOX_350 ||
					m_deviceType == DeviceType.INSTOCK_350_VU)
					return ProgramState.Invalid;

				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// Types without programs and failed reads return Invalid; otherwise the byte
					// is cast to ProgramState.
					byte[] byProgState = SimpleCANGet(OPCodeCAN350.OBBERA_PROG_STATE,1);
					if(byProgState == null)
						return ProgramState.Invalid;
					ProgramState	state = (ProgramState)byProgState[0];
					OnLogMessage(LogType.INFO,200,"ProgState "+state);
					return state;
				}
			}
		}

		/// <summary>
		/// Set program action
		/// </summary>
		public virtual ProgAction350 ProgAction
		{
			set
			{
				// only supported by 350
				if(m_deviceType == DeviceType.MESSBOX_311)
					return;
				if(m_deviceType == DeviceType.MESSBOX_350)
					return;
				if(m_deviceType == DeviceType.INSTOCK_350_VU)
					return;

				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					// Sends the action as one byte; the value is ignored for 311, 350 and VU.
					byte[] byBufferProgAction = new Byte[1];
					byBufferProgAction[0] = (byte)value;
					if(SimpleCANPut(OPCodeCAN350.OBBERA_PROG_ACTION,byBufferProgAction) == false)
						ThrowError(DeviceError.E_BADOPCODE,"set_ProgAction: Invalid response");
				}
			}
		}

		/// <summary>
		/// get/set password
		/// </summary>
		public virtual string Password
		{
			get
			{
				string strPassword = string.Empty;
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					switch(m_deviceType)
					{
						case DeviceType.INSTOCK_350:
						case DeviceType.BT1000:
						case DeviceType.INSTOCK_350_WINSTEVO:
						case DeviceType.INSTOCK_350_RGA:
						case DeviceType.IrCO2: case DeviceType.IrCO2HC: case DeviceType.IrCO2HC408M: case DeviceType.IrCO2HCGB350:
							// Nine bytes are decoded and trimmed. The getter supports measuring
							// boxes and the IrCO2 types.
							byte[] byPassword = SimpleCANGet(OPCodeCAN350.OBBERA_PWD,9);
							if(byPassword == null)
								ThrowError(DeviceError.E_BADOPCODE,"get_Password");
							strPassword = ElnoRex.Codepage.AsciiToString(byPassword,m_iCodepage).Trim();
							break;
						default:
							ThrowError(DeviceError.E_NOT_IMPLEMENTED);
							break;
					}
				}
				return strPassword;
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				lock(this)
				{
					switch(m_deviceType)
					{
						case DeviceType.INSTOCK_350:
						case DeviceType.BT1000:
						case DeviceType.INSTOCK_350_WINSTEVO:
						case DeviceType.INSTOCK_350_RGA:
							// Written as 9 bytes, up to 8 encoded characters zero-padded, at
							// sub-index 0. The IrCO2 types are not in this list and report
							// E_NOT_IMPLEMENTED.
							byte[] byPassword = ElnoRex.Codepage.StringToAscii(value,m_iCodepage);
							byte[] byPWD = new byte[9];
							for(int i = 0; i < byPWD.Length; i++)
								byPWD[i] = 0;
							int iNewPasswordLength = byPassword.Length;
							if(iNewPasswordLength > 8)
								iNewPasswordLength = 8;
							for(int i = 0; i < iNewPasswordLength; i++)
								{
									byPWD[i] = byPassword[i];
								}
							if(SimpleCANPut(OPCodeCAN350.OBBERA_PWD,0,byPWD) == false)
								ThrowError(DeviceError.E_BADOPCODE,"set_Password");
							break;
						default:
							ThrowError(DeviceError.E_NOT_IMPLEMENTED);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Get/set CO2IR calibration data
		/// </summary>
		public virtual CO2IRRecalibration CO2IRRecalibration
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
                CO2IRRecalibration rccIr = new CO2IRRecalibration(CO2IRRecalPhase.CO2_IR_NO_KAL);
				// Unsupported types return null. Others read a 7-byte record and map it onto the
				// structure with ReadStruct.
				if(	m_deviceType != DeviceType.INSTOCK_350 &&
					m_deviceType != DeviceType.IrCO2 && m_deviceType != DeviceType.IrCO2HC && m_deviceType != DeviceType.IrCO2HC408M && m_deviceType != DeviceType.IrCO2HCGB350 &&
					m_deviceType != DeviceType.BT1000 &&
					m_deviceType != DeviceType.INSTOCK_350_WINSTEVO &&
					m_deviceType != DeviceType.INSTOCK_350_RGA)
					return null;
				lock(this)
				{
					byte[] byCO2Inf = SimpleCANGet(OPCodeCAN350.OBBERA_CO2_IR_SENSOR,7);
                    rccIr = this.ReadStruct<CO2IRRecalibration>(byCO2Inf);
				}
				return rccIr;
			}
			set
			{
                // The expected value is validated before the connection and type checks.
                Demand.That(value.ExpectedValue, "ExpectedValue of value for CO2IRRecalibration").IsNotEqualTo(float.NaN);
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(	m_deviceType != DeviceType.INSTOCK_350 &&
					m_deviceType != DeviceType.IrCO2 && m_deviceType != DeviceType.IrCO2HC && m_deviceType != DeviceType.IrCO2HC408M && m_deviceType != DeviceType.IrCO2HCGB350 &&
					m_deviceType != DeviceType.BT1000 &&
					m_deviceType != DeviceType.INSTOCK_350_WINSTEVO &&
					m_deviceType != DeviceType.INSTOCK_350_RGA)
					return;

				lock(this)
				{                    
	                // The structure is serialised with WriteStruct and written in one put.
	                byte[] byCO2Inf = this.WriteStruct<CO2IRRecalibration>(value);
					if(SimpleCANPut(OPCodeCAN350.OBBERA_CO2_IR_SENSOR, byCO2Inf) == false)
						ThrowError(DeviceError.E_BADOPCODE,"set_CO2IR: write");
				}
			}
		}

        private static void PrintByteArray(byte[] byCO2IR)
        {
            // Writes each byte in decimal followed by a dash to the console, then ends the line.
            foreach (byte by in byCO2IR)
            {
                System.Console.Write(by + "-");
            }

            System.Console.WriteLine("");
        }


		#endregion
		#region Error
		/// <summary>
		/// Get Error State
		/// </summary>
		/// <returns></returns>
		public override ErrorState[] GetErrorState()
		{
			ErrorState[] errStates = null;
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			lock(this)
			{
				// Gathers error registers from every box and concatenates them; transports other
				// than CAN and RS232 contribute nothing.
				for(int i = 0; i < m_messboxes.Count; i++)
				{
					ErrorState[] errStates1 = null;
					Messbox messbox = (Messbox)m_messboxes.GetByIndex(i);
					this.CanID = messbox.CanID;
					if(m_can350 != null)
					{
						// CAN: a raw get on object 0x1003 returns a 9-byte frame with the register
						// count in byte 8. Each register comes at sub-index j+1 in a 12-byte
						// frame, with its number at bytes 8-11; replies of other lengths are
						// skipped.
						byte[] abyRegCount = this.m_obberaProtokoll.MakeCANGetCommand(0x01003,1);
						byte[] abyRegCountReceive = m_can350.Transact(abyRegCount);
						if(abyRegCountReceive.Length != 9)
							continue;
						int iRegCount = abyRegCountReceive[8];
						errStates1 = new ErrorState[iRegCount];
						for(int j = 0; j < iRegCount; j++)
						{
							byte[] abyRegCountRegister = this.m_obberaProtokoll.MakeCANGetCommand(0x1003,4,j+1);
							byte[] abyRegCountRegisterReceive = m_can350.Transact(abyRegCountRegister);
							if(abyRegCountRegisterReceive.Length == 12)
							{
								errStates1[j].Number = System.BitConverter.ToInt32(abyRegCountRegisterReceive,8);
								errStates1[j].SubSystemID = messbox.CanID;
							}
						}
					}
					else if(m_rs232 != null)
					{
						// get list of error registers
						byte[] errCount = this.SimpleCANGet(OPCodeCAN350.ERROR_FIELD,1);
						if(errCount == null)
							continue;
						int iNum = errCount[0];
						errStates1 = new ErrorState[iNum];
						for(int j = 0; j < iNum; j++)
						{
							byte[] errReg = this.SimpleCANGet(OPCodeCAN350.ERROR_FIELD,4,j+1);
							if(errReg != null)
							{
								errStates1[j].Number = System.BitConverter.ToInt32(errReg,0);
								errStates1[j].SubSystemID = messbox.CanID;
							}
						}
					}
					if(errStates1 != null && errStates1.Length > 0)
					{
						if(errStates == null)
							errStates = errStates1;
						else
						{
							// Appends this box's registers to those collected so far.
							ErrorState[] errStates2 = new ErrorState[errStates.Length + errStates1.Length];
							for(int j = 0; j < errStates.Length; j++)
								errStates2[j] = errStates[j];
							for(int j = 0; j < errStates1.Length; j++)
								errStates2[j + errStates.Length] = errStates1[j];
							errStates = errStates2;
						}
					}
				}
			}
			if(errStates != null)
			{
				ResourceManager rmErr = new ResourceManager("ElnoRex.Obbera350.InstrumentObbera350",this.GetType().Assembly);
				for(int i = 0; i < errStates.Length; i++)
				{
					// Texts come from resources keyed ECY. plus the number as four hex digits,
					// with ECY.MISSING as fallback. Example: 0x1A2 looks up ECY.01A2.
					string strName = "ECY." + String.Format("{0:X04}",errStates[i].Number);
					string strTest = rmErr.GetString(strName);
					if(strTest == null)
						errStates[i].Text = Localize.GetText(rmErr,"ECY.MISSING");
					else
						errStates[i].Text = strTest;
				}
			}
			return errStates;
		}
		#endregion

		#region RussOel/WTT
		public bool EnableRussOel
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(	m_deviceType != DeviceType.INSTOCK_350 &&
					m_deviceType != DeviceType.BT1000 &&
					m_deviceType != DeviceType.INSTOCK_350_WINSTEVO &&
					m_deviceType != DeviceType.INSTOCK_350_RGA)
					return false;
				lock(this)
				{
					// One byte, where any non-zero value means enabled; other types report false.
					byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_ENABLE_RUSSZ,1);
					if(byBuffer == null)
						ThrowError(DeviceError.E_BADOPCODE,"get_EnableRussOel: read");
					return byBuffer[0] != 0;
				}
			}
		}
		public RusszOelWTT350 RusszOelWTT
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				RusszOelWTT350 russzData = new RusszOelWTT350();
				if(	m_deviceType != DeviceType.INSTOCK_350 &&
					m_deviceType != DeviceType.BT1000 &&
					m_deviceType != DeviceType.INSTOCK_350_WINSTEVO &&
					m_deviceType != DeviceType.INSTOCK_350_RGA)
					return russzData;
				lock(this)
				{
					// 10-byte record: smoke numbers at 0-2, their mean at 3, the oil-derivative
					// flag at 4, the WTT float at 5-8 and the unit at 9.
					byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_RUSSZOELWTTYPE,10);
					if(byBuffer == null)
						ThrowError(DeviceError.E_BADOPCODE,"get_RussOelWTT: read");
					russzData.SmokeNumber1 = byBuffer[0];
					russzData.SmokeNumber2 = byBuffer[1];
					russzData.SmokeNumber3 = byBuffer[2];
					russzData.SmokeNumberMean = byBuffer[3];
					russzData.OilDerivate = byBuffer[4] != 0;
					int iWTT = System.BitConverter.ToInt32(byBuffer,5);
					// When bytes 5-8 read as an int lie between 128 and 255, WTT is set to 40
					// instead of being decoded as a float. Example: 85 00 00 00 gives 133, so WTT
					// is 40.
					if((iWTT & 0xffffff80L) == 128)
						russzData.WTT = 40;
					else
						russzData.WTT = System.BitConverter.ToSingle(byBuffer,5);

					// validity check
					if(russzData.SmokeNumber1 < 0 || russzData.SmokeNumber1 > 9)
						russzData.SmokeNumber1 = 0;
					if(russzData.SmokeNumber2 < 0 || russzData.SmokeNumber2 > 9)
						russzData.SmokeNumber2 = 0;
					if(russzData.SmokeNumber3 < 0 || russzData.SmokeNumber3 > 9)
						russzData.SmokeNumber3 = 0;

					// get unit
					Einheit wttUnit = (Einheit)byBuffer[9];
					russzData.UnitWTT = GetUnitName(wttUnit.ToString());
					return russzData;
				}
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
				if(	m_deviceType != DeviceType.INSTOCK_350 &&
					m_deviceType != DeviceType.BT1000 &&
					m_deviceType != DeviceType.INSTOCK_350_WINSTEVO &&
					m_deviceType != DeviceType.INSTOCK_350_RGA)
					return;
				lock(this)
				{
					// Read-modify-write, so unit byte 9 stays as the instrument has it.
					byte[] byBuffer = SimpleCANGet(OPCodeCAN350.OBBERA_RUSSZOELWTTYPE,10);
					if(byBuffer == null)
						ThrowError(DeviceError.E_BADOPCODE,"set_RussOelWTT: read");
					byBuffer[0] = (byte)value.SmokeNumber1;
					byBuffer[1] = (byte)value.SmokeNumber2;
					byBuffer[2] = (byte)value.SmokeNumber3;
					byBuffer[3] = (byte)value.SmokeNumberMean;
					byBuffer[4] = (byte)(value.OilDerivate?1:0);
					byte[] byWTT = System.BitConverter.GetBytes(value.WTT);
					for(int i = 0; i < byWTT.Length; i++)
						byBuffer[5 + i] = byWTT[i];
					if(SimpleCANPut(OPCodeCAN350.OBBERA_RUSSZOELWTTYPE,byBuffer) == false)
						ThrowError(DeviceError.E_BADOPCODE,"set_RussOelWTT: write");
				}
			}
		}
		#endregion
		#region Online program
		/// <summary>
		/// Get list of available device measuring channels
		/// </summary>
		/// <returns></returns>
		public OnlineChannel[] GetAnalogInChannels()
		{
			if(m_bConnected == false)
				ThrowError(DeviceError.E_NOCOMMPORT);
			// Only measuring boxes and KLIMA_454 have analog input channels; others return null.
			if(	m_deviceType != DeviceType.INSTOCK_350_RGA &&
				m_deviceType != DeviceType.INSTOCK_350 &&
				m_deviceType != DeviceType.BT1000 && 
				m_deviceType != DeviceType.INSTOCK_350_WINSTEVO &&
				m_deviceType != DeviceType.KLIMA_454)
				return null;

			int i;
			int iNum = 0;
			int iTotalChannels = 0;
			OnlineChannel[] aChannels = null;
			lock(this)
			{
				switch(m_deviceType)
				{
					case DeviceType.INSTOCK_350:
					case DeviceType.BT1000:
					case DeviceType.INSTOCK_350_WINSTEVO:
					case DeviceType.INSTOCK_350_RGA:
						// Measuring boxes: each online value whose user-view index (byte 5) falls
						// within the user views becomes a channel named by view and unit. Others
						// are dropped, so iNum can end smaller than the total.
						byte[] byCountLoc = SimpleCANGet(OPCodeCAN350.OBBERA_OCMEASVAL,2);
						if(byCountLoc == null)
							ThrowError(DeviceError.E_BADOPCODE);
						iTotalChannels = System.BitConverter.ToInt16(byCountLoc,0);
						aChannels = new OnlineChannel[iTotalChannels];
						iNum = 0;
						UserView350[] userViews = UserView;
						for(i = 0; i < iTotalChannels; i++)
						{
							byte[] byMeasData = SimpleCANGet(OPCodeCAN350.OBBERA_OCMEASVAL,7,i + 1);
							if(byMeasData == null)
								ThrowError(DeviceError.E_BADOPCODE);

							Einheit unit = (Einheit)byMeasData[4];
							int userViewIndex = byMeasData[5];
							if(userViewIndex < userViews.Length)
							{
								aChannels[iNum] = new OnlineChannel();
								aChannels[iNum].ID = i;
								aChannels[iNum].AnalogOuts = new ArrayList();
								aChannels[iNum].Name = userViews[userViewIndex].strViewIdent + " " + GetUnitName(unit.ToString());
								iNum++;
							}
						}
						break;
					case DeviceType.KLIMA_454:
						// KLIMA_454: every online value becomes a channel named by the first 5
						// bytes of its extension text and its unit.
						byte[] byCount454 = SimpleCANGet(OPCodeCAN350.OBBERA_OCMEASVAL,2);
						if(byCount454 == null)
							ThrowError(DeviceError.E_BADOPCODE);
						iTotalChannels = System.BitConverter.ToInt16(byCount454,0);
						aChannels = new OnlineChannel[iTotalChannels];
						iNum = 0;
						for(i = 0; i < iTotalChannels; i++)
						{
							byte[] byMeasData = SimpleCANGet(OPCodeCAN350.OBBERA_OCMEASVAL,7,i + 1);
							if(byMeasData == null)
								ThrowError(DeviceError.E_BADOPCODE);
							byte[] byName = SimpleCANGet(OPCodeCAN350.OBBERA_OCEXT,15,i + 1);
							if(byName == null)
								ThrowError(DeviceError.E_BADOPCODE);
							byte[] byText = new Byte[5];
							for(int j = 0; j < 5; j++)
								byText[j] = byName[j];
							string strName = ElnoRex.Codepage.AsciiToString(byText,m_iCodepage).Trim();
							Einheit unit = (Einheit)byMeasData[4];
							aChannels[iNum].ID = i;
							aChannels[iNum].AnalogOuts = new ArrayList();
							aChannels[iNum].Name = strName + " " + GetUnitName(unit.ToString());
							iNum++;
						}
						break;
				}
				// The array is cut down to the channels kept.
				OnlineChannel[] chans = new OnlineChannel[iNum];
				for(int i3 = 0; i3 < iNum; i3++)
					chans[i3] = aChannels[i3];
				aChannels = null;
				// Analog outputs are scanned at sub-indices 1 to 255 until the first null reply.
				// Each output's byte names the channel id it follows, and the output number is
				// added to that channel.
				for(int iA = 0; iA < 255; iA++)
				{
					byte[] byAnal = SimpleCANGet(OPCodeCAN350.OBBERA_ANA_CHANNEL,1,iA + 1);
					if(byAnal == null)
						break;
					int iOut = byAnal[0];
					this.OnLogMessage(LogType.INFO,200,"iOut "+iOut);
					for(int iB = 0; iB < chans.Length; iB++)
					{
						if(chans[iB].ID == iOut)
						{
							chans[iB].AnalogOuts.Add(iA);
							break;
						}
					}
				}
				return chans;
			}
		}
		#endregion
		#region Analog out

		/// <summary>
		/// Get/Set Analog Out channels
		/// </summary>
		public virtual AnalogChannel[] AnalogChannels
		{
			get
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
			
				// Only MESSBOX_311 boxes have analog outputs; others return null.
				if(	m_deviceType != DeviceType.MESSBOX_311)
					return null;
				lock(this)
				{
					// get number of channels
					byte[] byNumChannels = SimpleCANGet(OPCodeCAN350.OBBERA_ANA_PDO,1);
					if(byNumChannels == null)
						ThrowError(DeviceError.E_BADOPCODE,"AnalogChannels: read number of channels");
					int iNumChannels = byNumChannels[0];
					AnalogChannel[] channels = new AnalogChannel[iNumChannels];
					for(int i = 0; i < iNumChannels; i++)
					{
						byte[] byRead = SimpleCANGet(OPCodeCAN350.OBBERA_ANA_PDO,2,i+1);
						if(byRead == null)
							ThrowError(DeviceError.E_BADOPCODE,"AnalogChannels: read PDO");
						// The 16-bit PDO value splits into the CAN id (low 7 bits) and the channel
						// (remaining bits). Example: 0x0283 gives CAN id 3 and channel 0x0280.
						UInt16	u16PDO = System.BitConverter.ToUInt16(byRead, 0);
						channels[i].CanID	= u16PDO % 128;
						channels[i].Channel	= u16PDO & 0xff80;
						byte[] byScale = SimpleCANGet(OPCodeCAN350.OBBERA_ANA_SCALE,16,i+1);
						if(byScale == null)
							ThrowError(DeviceError.E_BADOPCODE,"AnalogChannels: read TANASCALE");
						// Scale record: input min and max at 0 and 4, output min and max at 8 and
						// 12.
						channels[i].InMin = System.BitConverter.ToSingle(byScale,0);
						channels[i].InMax = System.BitConverter.ToSingle(byScale,4);
						channels[i].OutMin = System.BitConverter.ToSingle(byScale,8);
						channels[i].OutMax = System.BitConverter.ToSingle(byScale,12);
					}
					return channels;
				}
			}
			set
			{
				if(m_bConnected == false)
					ThrowError(DeviceError.E_NOCOMMPORT);
			
				if(	m_deviceType != DeviceType.MESSBOX_311)
					return;

				lock(this)
				{
					// get number of channels
					byte[] byNumChannels = SimpleCANGet(OPCodeCAN350.OBBERA_ANA_PDO,1);
					if(byNumChannels == null)
						ThrowError(DeviceError.E_BADOPCODE,"AnalogChannels: read number of channels");
					int iNumChannels = byNumChannels[0];
					// No more channels are written than both the box and value provide.
					if(iNumChannels > value.Length)
						iNumChannels = value.Length;
					for(int i = 0; i < iNumChannels; i++)
					{
						// TPDOWERTE
						int iPDO = 0;
						// Each output index has a fixed base value, and indices above 5 reuse the
						// first. A CAN id of 1 to 126 is added to it; otherwise 0xFFFF is written.
						// Example: index 1 with CAN id 5 gives 0x0385, sent as 85 03.
						switch(i)
						{
							case 0:
								iPDO = 0x0280;
								break;
							case 1:
								iPDO = 0x0380;
								break;
							case 2:
								iPDO = 0x0200;
								break;
							case 3:
								iPDO = 0x0300;
								break;
							case 4:
								iPDO = 0x0400;
								break;
							case 5:
								iPDO = 0x0500;
								break;
							default:
								iPDO = 0x0280;
								break;
						}
						if(value[i].CanID > 0 && value[i].CanID < 127)
							iPDO += value[i].CanID;
						else
							iPDO = 0xffff;
						byte[] byPDO = new Byte[2];
						byPDO[0] = (byte)(iPDO & 0xff);
						byPDO[1] = (byte)((iPDO >> 8) & 0xff);
						if(SimpleCANPut(OPCodeCAN350.OBBERA_ANA_PDO, i + 1,byPDO) == false)
							ThrowError(DeviceError.E_BADOPCODE,"AnalogChannels: write PDO");

						// Only input min and max (bytes 0-7) are replaced; output min and max are
						// kept as read.
						byte[] byScale = SimpleCANGet(OPCodeCAN350.OBBERA_ANA_SCALE,16,i+1);
						if(byScale == null)
							ThrowError(DeviceError.E_BADOPCODE,"AnalogChannels: read TANASCALE");
						byte[] byW0 = System.BitConverter.GetBytes(value[i].InMin);
						byte[] byW1 = System.BitConverter.GetBytes(value[i].InMax);
						for(int j = 0; j < byW0.Length; j++)
							byScale[j] = byW0[j];
						for(int j = 0; j < byW1.Length; j++)
							byScale[j+4] = byW1[j];
						if(SimpleCANPut(OPCodeCAN350.OBBERA_ANA_SCALE,i+1,byScale) == false)
							ThrowError(DeviceError.E_BADOPCODE,"AnalogChannels: write scale");
						// With a valid CAN id, the source box is selected to store which of its
						// channels feeds this output, and then the previous box is selected again.
						if(value[i].CanID > 0 && value[i].CanID < 127) 
						{
							int iOld = this.CanID;
							this.CanID = (int)value[i].CanID;
							byte[] byAna = new Byte[1];
							byAna[0] = (byte)value[i].Channel;
							if(SimpleCANPut(OPCodeCAN350.OBBERA_ANA_CHANNEL,i+1,byAna) == false)
								ThrowError(DeviceError.E_BADOPCODE,"AnalogChannels: write channel to 350/454");
							this.CanID = iOld;
						}
					}
				}
			}
		}

		
		#endregion
		#region close/dispose
		/// <summary>
		/// Close connection
		/// </summary>
		public override void Disconnect()
		{
			((ArrayList)m_protocols).Clear();
			// SetBTMode(0) is sent for each open transport. CAN and USB handles are disposed and
			// dropped, while the shared RS232 and Bluetooth instances are not closed here.
			m_bProtocolsLoaded = false;
			if(m_rs232 != null)
				SetBTMode(0);
			if(m_can350 != null)
			{
				SetBTMode(0);
				m_can350.Dispose();
				m_can350 = null;
			}
			if(m_bluetooth != null)
				SetBTMode(0);
			if(m_usb != null)
			{
				SetBTMode(0);
				m_usb.Dispose();
				m_usb = null;
			}
			// Clears the box list, so CanID lookups find nothing until the next Connect.
			m_messboxes.Clear();
			m_bConnected = false;
			OnConnectionChanged();
		}

		/// <summary>
		/// Raised at the end of a successful Connect and by every Disconnect.
		/// </summary>
		public event EventHandler ConnectionChanged;

		/// <summary>
		/// Dispose internal objects
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Runs Disconnect only once, and base.Dispose is called even if Disconnect throws.
			if(!m_disposed)
			{
				try
				{
					this.Disconnect();
					m_disposed = true;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		private void OnConnectionChanged()
		{
			// Raised only when there are subscribers.
			if(ConnectionChanged != null)
				this.ConnectionChanged(this,EventArgs.Empty);
		}
		#endregion
	}
}
