using System;

namespace Obbera.Modul.Obbera350.TabPages350Maritime
{
	/// <summary>
	/// Holds the serial-line and Modbus settings together with the UI options. Neither the fields
	/// nor the properties check ranges, so callers must keep the values valid.
	/// </summary>
	class ConfigObbera350Maritime
	{
		// Theese are for the Modbus-Registers
		private int m_uPort;
		private int m_uBaudrate;
		private int m_uBits;
		private System.IO.Ports.Parity m_parity;
		private System.IO.Ports.StopBits m_stopBits;
		private int m_uModbusID;
		private int m_uModbusFirstRegister;
		private int m_uModbusNumberOfRegisters;


		// These are for the specific UI-options
		/// <summary>
		/// The path the XLS-File will be saved
		/// </summary>
		public string XLSPath;

		/// <summary>
		/// The path the Modbus Backup will be saved
		/// </summary>
		public string ModbusPath;

		/// <summary>
		/// The time in hours after which an XLS and the Modbus are created
		/// </summary>
		public int SaveCycle;

		/// <summary>
		/// The time in minutes after which the Register is refreshed
		/// </summary>
		public int MeasureCycle;

		/// <summary>
		/// The zoom percentage of the trend screen
		/// </summary>
		public int DisplayZoom;

		/// <summary>
		/// Wether or not the sequence should be directly started
		/// </summary>
		public bool AutoStart;

		/// <summary>
		/// The time in minutes the fresh air phase takes
		/// </summary>
		public int FreshAirTime;

		/// <summary>
		/// The time in minutes the measure time takes
		/// </summary>
		public int MeasureTime;


		public ConfigObbera350Maritime()
		{
			m_uPort = 0x02;// For the test when the cable is at TB2711 at ZV Paneel = Port 2
			m_uBaudrate = 9600;
			m_uBits = 8;
			m_parity = System.IO.Ports.Parity.None;
			m_stopBits = System.IO.Ports.StopBits.One;
			m_uModbusID = 1;
			m_uModbusFirstRegister = 1;
			// With these defaults, five registers are read, starting at register 1.
			m_uModbusNumberOfRegisters = 5;


			// Both paths default to the user's Personal folder. Nothing here creates the folder or
			// checks that it exists.
			XLSPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			ModbusPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			// SaveCycle is in hours and MeasureCycle in minutes, so the defaults give one save per
			// day and one register refresh every 5 minutes.
			SaveCycle = 24;
			MeasureCycle = 5;
			DisplayZoom = 100;
			AutoStart = true;
			FreshAirTime = 480; // 8 hours
			MeasureTime = 600; // 10 hours
		}// END of ctor

		/// <summary>
		/// All properties pass values through unchanged. Port, baudrate, data bits and register
		/// count are not validated.
		/// </summary>
		public int Port
		{
			get
			{
				return m_uPort;
			}
			set
			{
				m_uPort = value;
			}
		}
		public int Baudrate
		{
			get
			{
				return m_uBaudrate;
			}
			set
			{
				m_uBaudrate = value;
			}
		}
		public int DataBits
		{
			get
			{
				return m_uBits;
			}
			set
			{
				m_uBits = value;
			}
		}
		public System.IO.Ports.Parity Parity
		{
			get
			{
				return m_parity;
			}
			set
			{
				m_parity = value;
			}
		}
		public System.IO.Ports.StopBits StopBits
		{
			get
			{
				return m_stopBits;
			}
			set
			{
				m_stopBits = value;
			}
		}
		public int ModbusID
		{
			get
			{
				return m_uModbusID;
			}
			set
			{
				m_uModbusID = value;
			}
		}
		public int ModbusStartRegister
		{
			get
			{
				return m_uModbusFirstRegister;
			}
			set
			{
				m_uModbusFirstRegister = value;
			}
		}
		public int ModbusNumberOfRegister
		{
			get
			{
				return m_uModbusNumberOfRegisters;
			}
			set
			{
				m_uModbusNumberOfRegisters = value;
			}
		}
	} // END of class
} // END of namespace
