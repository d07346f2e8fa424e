/*
 * Drives a USB-attached data logger through a COM toolbox object and exposes it as a Device.
 * Connect finds the device path through SetupAPI and parses a serial number out of it. It then
 * initialises the toolbox with that serial and caches the instrument, program, configuration and
 * socket-collection COM objects, which the properties query afterwards. Disconnect releases those
 * cached objects, exits the toolbox, forces a garbage collection and sleeps, and Connect calls it
 * first so every connection starts from released objects. Name, Mode, NumberOfChannels and similar
 * members fall back to empty or zero while disconnected, but FirmwareVersion, MaxNumberOfValues
 * and GetChannelName read the cached objects directly and so need a successful Connect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using SydaTia;
using SydaTia.Log;
using T17CALib;
using Tcddka;

namespace ElnoRex.Obbera175_176
{
    public partial class Obbera175_176 : Device, IDisposable
    {
        /// <summary>
        /// Starts disconnected, with no toolbox and an empty protocol list, and fills the capacity
        /// table keyed by type name plus channel label. Dictionary.Add throws on a repeated key, so
        /// each key added here must stay unique.
        /// </summary>
        public Obbera175_176()
            : base()
        {
            Toolbox = null;
            // The protocol list is built with a back reference to this device.
            m_protocols = new Protocols(this);
            m_bProtocolIsLoaded = false;

            //Max. Aufzeichnungskapaztiäten für die einzelnen Typen und Kanäle
            _dictCapacities = new Dictionary<string, int>();
            _dictCapacities.Add("obbera 175 T1", 7811);
            _dictCapacities.Add("obbera 175 T2", 14000);
            _dictCapacities.Add("obbera 175 T3", 14000);
            _dictCapacities.Add("obbera 175 H1", 3700);
            _dictCapacities.Add("obbera 175 H2", 16002);
            _dictCapacities.Add("obbera 175 S1", 16003);
            _dictCapacities.Add("obbera 175 S2", 16003);
            _dictCapacities.Add("obbera 176 T1", 48768);
            _dictCapacities.Add("obbera 176 T2", 48768);
            _dictCapacities.Add("obbera 176 T3", 48768);
            _dictCapacities.Add("obbera 176 T4", 48768);
            _dictCapacities.Add("obbera 176 H1", 48766);
            _dictCapacities.Add("obbera 176 P1", 48766);
        }

        #region .. NEW ..
        public override void Connect()
        {
            // Releases any earlier toolbox and its COM objects before anything else, so calling
            // Connect twice does not keep the first session's objects alive.
            Disconnect();
            ((ArrayList)m_protocols).Clear();
            m_bProtocolIsLoaded = false;
            string dpath = GetDevicePath();
            // An empty path means GetDevicePath found no interface whose path contains the
            // searched string.
            if (dpath.Length == 0)
                ThrowError(DeviceError.DeviceNotDetected);
            string[] sDpath = dpath.Split('#');
            // The path must split on '#' into exactly four segments; other shapes are reported as
            // not detected.
            if (sDpath.Length != 4)
                ThrowError(DeviceError.DeviceNotDetected);
            // The third segment is parsed as a decimal serial number, so a path splitting into a,
            // b, 00012345, c gives 12345, which SerialNumber later pads back to eight digits;
            // Int32.Parse throws FormatException on non-decimal text.
            _SerialNumber = Int32.Parse(sDpath[2]);

            // A fresh toolbox COM object is created for each connection; Disconnect releases it
            // and sets it back to null.
            Toolbox = new Tcddka.tcddk();
            bool bInitOk = false;
            try
            {
                // InitSerial receives the parsed serial, the family display name and the value
                // 7000. An exception here is logged with message id 111 before the not-detected
                // error is raised.
                bInitOk = Toolbox.InitSerial(_SerialNumber, LoggerFamilyDisplayName, 7000);
            }
            catch (Exception ex)
            {
                OnLogMessage(LogType.Detail, 111, "Connect obbera175/176: " + ex.Message);
                ThrowError(DeviceError.DeviceNotDetected);
            }

            // Runs once InitSerial has returned, so the server window opened during initialisation
            // is hidden only after it has done its work.
            HideToolBoxServerWindow();

            if (bInitOk)
            {
                // Program, Configuration and Sockets are all read from the one instrument object.
                // Each cast throws InvalidCastException if the toolbox hands back a different COM
                // type. These four cached references are the ones Disconnect releases.
                Instrument = (t17caimp)Toolbox.Instrument;
                Prog = (t17caprg)Instrument.Program;
                Conf = (T17cacfg)Instrument.Configuration;
                SocketColl = (IT17caSocketCollection)Instrument.Sockets;
            }
            else
                ThrowError(DeviceError.DeviceNotDetected);
        }

        public override string Name
        {
            // Empty until Connect has cached the instrument, afterwards the instrument's own type
            // string.
            get { return (Instrument == null) ? string.Empty : Instrument.Type; }
        }

        public override string SerialNumber
        {
            // Left-pads with zeros to eight digits, so 12345 becomes 00012345; before any Connect
            // the field is 0 and this gives 00000000.
            get { return _SerialNumber.ToString().PadLeft(8, '0'); }
        }

        public string FirmwareVersion
        {
            // Reads the instrument without a null check, so it needs a successful Connect first.
            get { return Instrument.VerFw; }
        }

        public int NumberOfChannels
        {
            get { return (SocketColl != null) ? SocketColl.Count : 0; }
        }

        public int MaxNumberOfValues
        {
            // Like FirmwareVersion, this has no null check and needs a connected instrument.
            get { return Instrument.MemMax; }
        }

        public string GetChannelName(int channelIndex)
        {
            // An index at or past the socket count gives an empty string instead of an exception.
            // SocketColl itself must already be set by Connect.
            if (channelIndex >= SocketColl.Count)
                return string.Empty;

            return SocketColl[channelIndex].Name;
        }

        public int GetCountNewValues()
        {
            // Zero while disconnected.
            return (Instrument != null) ? Instrument.ActMemCount : 0;
        }

        public int MeasureCycle
        {
            // Zero before Connect, otherwise the program's MeasInterval unchanged.
            get { return (Prog != null) ? Prog.MeasInterval : 0; }
        }

        public LoggerMode Mode
        {
            get
            {
                // WAIT is returned both when disconnected and for any toolbox mode without a case
                // below, so an unlisted device state reads as waiting.
                LoggerMode mode = LoggerMode.WAIT;
                if (Instrument != null)
                {
                    switch (Instrument.Mode)
                    {
                        case _T17cMode._MOD_WAIT:
                            {
                                mode = LoggerMode.WAIT;
                                break;
                            }
                        case _T17cMode._MOD_REC:
                            {
                                mode = LoggerMode.RECORD;
                                break;
                            }
                        // The toolbox's measure mode is reported as THERMOMETER.
                        case _T17cMode._MOD_MEASURE:
                            {
                                mode = LoggerMode.THERMOMETER;
                                break;
                            }
                        case _T17cMode._MOD_END:
                            {
                                mode = LoggerMode.END;
                                break;
                            }
                        case _T17cMode._MOD_LOBAT:
                            {
                                mode = LoggerMode.LOW_BATTERY;
                                break;
                            }
                        case _T17cMode._MOD_RESET:
                            {
                                mode = LoggerMode.RESET;
                                break;
                            }
                    }
                }
                return mode;
            }
        }

        public override System.DateTime DateTime
        {
            get
            {
                if (Instrument == null)
                    return DateTime.MinValue;

                return DateTime.Now;
            }
            set
            {
                /* Kann ert bei Programmierung / Start eingestellt werden */
            }
        }

        public override int BatteryCapacity
        {
            get
            {
                // The try covers only the COM read. Both a COMException and a missing instrument
                // give 0.
                try
                {
                    if (Instrument != null)
                        return Instrument.BatRemaining;
                }
                catch (COMException)
                {
                    // COM-Exception can occur if connection fails
                }
                return 0;
            }
        }

        #endregion

        #region ..Constants..

        /// <summary>
        /// SetupAPI flags; GetDevicePath combines DIGCF_DEVICEINTERFACE with DIGCF_PRESENT so only
        /// interfaces of currently attached devices are listed.
        /// </summary>
        const int DIGCF_PRESENT = 0x00000002;
        const int DIGCF_DEVICEINTERFACE = 0x00000010;
        const int DICS_FLAG_GLOBAL = 0x00000001;
        const int DIREG_DEV = 0x00000001;
        const int KEY_READ = 0x20019;
        const int MAX_DEV_LEN = 1000;
        const int SPDRP_FRIENDLYNAME = 12;
        const int SPDRP_DEVICEDESC = 0;
        /// <summary>
        /// BUFFER_SIZE is both the marshalled character length of DevicePath and the byte size
        /// handed to SetupDiGetDeviceInterfaceDetail.
        /// </summary>
        const int BUFFER_SIZE = 512;

        internal const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        const uint GENERIC_READ = 0x80000000;
        const uint GENERIC_WRITE = 0x40000000;
        internal const uint MAXDWORD = 0xffffffff;

        #endregion

        #region ..Structure..

        [StructLayout(LayoutKind.Sequential)]
        private class SP_DEVINFO_DATA
        {
            public int cbSize;
            public Guid ClassGuid;
            public Int32 DevInst;
            public UInt64 Reserved;
        }

        internal struct OVERLAPPED
        {
            internal UIntPtr Internal;
            internal UIntPtr InternalHigh;
            internal uint Offset;
            internal uint OffsetHigh;
            internal System.IntPtr hEvent;
        }

        private struct SP_DEVICE_INTERFACE_DATA
        {
            public uint cbSize;
            public Guid InterfaceClassGuid;
            public uint Flags;
            public IntPtr Reserved;
        }

        /// <summary>
        /// DevicePath is marshalled as a fixed inline buffer of BUFFER_SIZE characters after the
        /// cbSize header. With CharSet.Auto these characters are wide on Unicode platforms.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            public int cbSize;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string DevicePath;
        }

        /// <summary>
        /// Mirrors the Win32 DCB record, where the single-bit flags are packed into the
        /// PackedValues word.
        /// </summary>
        internal struct DCB
        {
            internal Int32 DCBlength;
            internal Int32 BaudRate;
            internal Int32 PackedValues;
            internal Int16 wReserved;
            internal Int16 XonLim;
            internal Int16 XoffLim;
            internal byte ByteSize;
            internal byte Parity;
            internal byte StopBits;
            internal byte XonChar;
            internal byte XoffChar;
            internal byte ErrorChar;
            internal byte EofChar;
            internal byte EvtChar;
            internal Int16 wReserved1;

            /// <summary>
            /// Writes only DCBlength and PackedValues; baud rate and the other fields keep whatever
            /// the caller set. The 0x8001 start always sets bits 0 and 15. Each boolean sets one
            /// bit from 0x2 to 0x200, and dtr and rts are two-bit fields masked with &amp; 3 and
            /// shifted to bits 4-5 and 12-13. For example parity true, dtr 1 and rts 2 give 0x8001
            /// | 0x2 | 0x10 | 0x2000 = 0xA013.
            /// </summary>
            internal void init(bool parity, bool outCTS, bool outDSR, int dtr, bool inDSR, bool txc,
              bool xOut, bool xIn, int rts)
            {
                DCBlength = 28;
                PackedValues = 0x8001;      //binary on
                if (parity)
                {
                    PackedValues |= 0x2;
                }
                if (outCTS)
                {
                    PackedValues |= 0x4;
                }
                if (outDSR)
                {
                    PackedValues |= 0x8;
                }
                PackedValues |= (dtr & 3) << 4;
                if (inDSR)
                {
                    PackedValues |= 0x40;
                }
                if (txc)
                {
                    PackedValues |= 0x80;
                }
                if (xOut)
                {
                    PackedValues |= 0x100;
                }
                if (xIn)
                {
                    PackedValues |= 0x200;
                }
                PackedValues |= (rts & 3) << 12;
            }
        }

        internal struct CommTimeouts
        {
            public UInt32 ReadIntervalTimeout;
            public UInt32 ReadTotalTimeoutMultiplier;
            public UInt32 ReadTotalTimeoutConstant;
            public UInt32 WriteTotalTimeoutMultiplier;
            public UInt32 WriteTotalTimeoutConstant;
        }

        #endregion

        #region ..Interop..

        /// <summary>
        /// SetupAPI imports used by GetDevicePath. The A-suffixed entry points take ANSI strings,
        /// while the interface functions use CharSet.Auto.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool SetupDiEnumDeviceInterfaces
        (
            IntPtr hDevInfo,
            IntPtr ptr,
            ref System.Guid interfaceClassGuid,
            uint memberIndex,
            ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData
        );

        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool SetupDiGetDeviceInterfaceDetail
        (
            IntPtr hDevInfo,
            ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
            ref SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData,
            uint deviceInterfaceDetailDataSize,
            out uint requiredSize,
            IntPtr deviceInfoData
        );

        [DllImport("setupapi.dll")]
        private static extern bool SetupDiClassGuidsFromNameA
        (
            String ClassN,
            ref System.Guid guids,
            UInt32 ClassNameSize,
            ref UInt32 ReqSize
        );

        [DllImport("setupapi.dll")]
        private static extern IntPtr SetupDiGetClassDevsA
        (
            ref System.Guid ClassGuid,
            UInt32 Enumerator,
            IntPtr hwndParent,
            UInt32 Flags
        );

        [DllImport("setupapi.dll")]
        private static extern IntPtr SetupDiOpenDevRegKey
        (
            IntPtr DeviceInfoSet,
            SP_DEVINFO_DATA DeviceInfoData,
            UInt32 Scope,
            UInt32 HwProfile,
            UInt32 KeyType,
            UInt32 samDesired
        );

        [DllImport("setupapi.dll")]
        private static extern bool SetupDiEnumDeviceInfo
        (
            IntPtr DeviceInfoSet,
            UInt32 MemberIndex,
            SP_DEVINFO_DATA DeviceInfoData
        );

        [DllImport("setupapi.dll")]
        private static extern bool SetupDiDestroyDeviceInfoList
        (
            IntPtr DeviceInfoSet
        );

        [DllImport("setupapi.dll")]
        private static extern bool SetupDiGetDeviceRegistryPropertyA
        (
            IntPtr DeviceInfoSet,
            SP_DEVINFO_DATA DeviceInfoData,
            UInt32 Property,
            UInt32 PropertyRegDataType,
            StringBuilder PropertyBuffer,           // array of Char
            UInt32 PropertyBufferSize,
            IntPtr RequiredSize
        );

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegQueryValueEx
        (
            IntPtr hKey,
            string lpValueName,
            int lpReserved,
            out uint lpType,
            System.Text.StringBuilder RegBuffer,
            out uint lpcbData
        );

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern int CreateFile
        (
            string filename,
            uint access,
            uint sharemode,
            uint security_attributes,
            uint creation,
            uint flags,
            uint template
        );

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool CloseHandle(int handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool WriteFile
        (
            int handle,
            byte[] lpBuffer,
            uint nNumberOfBytesToWrite,
            out uint lpNumberOfBytesWritten,
            IntPtr lpOverlapped
        );

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool ReadFile
        (
            int handle,
            [Out] byte[] lpBuffer,
            uint nNumberOfBytesToRead,
            out uint nNumberOfBytesRead,
            IntPtr lpOverlapped
        );

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int GetLastError();

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern void OutputDebugString(string strOut);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool SetCommTimeouts(int handle, [In] ref CommTimeouts timeouts);

        [DllImport("kernel32.dll")]
        internal static extern bool GetCommState(int handle, ref DCB lpDCB);

        [DllImport("kernel32.dll")]
        internal static extern bool SetCommState(int handle, [In] ref DCB lpDCB);

        [DllImport("kernel32.dll")]
        internal static extern bool SetCommMask(int handle, uint dwEvtMask);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool WaitCommEvent(int handle, IntPtr lpEvtMask, IntPtr lpOverlapped);

        /// <summary>
        /// FindWindow and ShowWindow back HideToolBoxServerWindow.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);
        #endregion

        #region ..Variables..

        /// <summary>
        /// Makes Dispose call Disconnect at most once.
        /// </summary>
        bool _disposed;
        /// <summary>
        /// Maps a type-and-channel label to its maximum recording capacity; it is filled once in
        /// the constructor.
        /// </summary>
        private IDictionary<string, int> _dictCapacities;
        private int _SerialNumber;
        /// <summary>
        /// Set back to false every time m_protocols is cleared, in both Connect and Disconnect.
        /// </summary>
        private bool m_bProtocolIsLoaded;
        private Protocols m_protocols;

        /// <summary>
        /// These references are filled by Connect and released and nulled by Disconnect.
        /// </summary>
        private tcddk _toolbox;
        private It17caimp _instrument;
        private It17caprg _prog;
        private IT17cacfg _conf;
        private IT17caSocketCollection _socketColl;

        #endregion

        #region .. Obbera-Toolbox-Components ..

        internal tcddk Toolbox
        {
            get { return _toolbox; }
            set { _toolbox = value; }
        }

        private It17caimp Instrument
        {
            get { return _instrument; }
            set { _instrument = value; }
        }

        private It17caprg Prog
        {
            get { return _prog; }
            set { _prog = value; }
        }

        private IT17cacfg Conf
        {
            get { return _conf; }
            set { _conf = value; }
        }

        private IT17caSocketCollection SocketColl
        {
            get { return _socketColl; }
            set { _socketColl = value; }
        }

        #endregion

        /// <summary>
        /// Passed to InitSerial as the logger family name.
        /// </summary>
        internal string LoggerFamilyDisplayName
        {
            get
            {
                return "obbera175-176-2010";
            }
        }

        /// <summary>
        /// Clears the protocol cache even when nothing is connected. With a toolbox present, it
        /// releases the objects taken from the instrument first, then the instrument, and only then
        /// calls Exit and releases the toolbox, so children go before their parent.
        /// </summary>
        public override void Disconnect()
        {
            ((ArrayList)m_protocols).Clear();
            m_bProtocolIsLoaded = false;
            if (Toolbox != null)
            {
                InteropHelper.ComCleanup(ref _conf);
                InteropHelper.ComCleanup(ref _prog);
                InteropHelper.ComCleanup(ref _socketColl);
                InteropHelper.ComCleanup(ref _instrument);
                Toolbox.Exit();
                InteropHelper.ComCleanup(ref _toolbox);
                Toolbox = null;

                // A full collection, waiting for finalizers and freeing unused COM libraries lets
                // wrappers that are no longer referenced go away. CoFreeUnusedLibraries runs
                // twice, since Collect already calls it once.
                InteropHelper.Collect();
                InteropHelper.CoFreeUnusedLibraries();
                // wichtig !!
                bool dummy = InteropHelper.IsDebuggerPresent();
                // Blocks the calling thread for half a second after each toolbox release; because
                // Connect begins with Disconnect, a reconnect pays this delay too.
                Thread.Sleep(500);
            }
        }

        public override Protocols Protocols
        {
            get
            {
                // Every read calls LoadProtocolInfo before returning the list.
                LoadProtocolInfo();
                return m_protocols;
            }
        }

        /// <summary>
        /// Disconnect runs only on the first call and regardless of disposing, and base.Dispose
        /// runs in the finally block even when Disconnect throws. In that case _disposed stays
        /// false, so a later Dispose tries Disconnect again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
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

        #region DLL-Import

        /// <summary>
        /// Suche nach Obbera-USB-Stick
        /// </summary>
        /// <returns></returns>
        private static string GetDevicePath()
        {
            // Walks the present device interfaces of the given class by increasing index. It
            // returns the first full device path containing SearchVIDPID, compared
            // case-insensitively through ToUpperInvariant. The result is empty if the class list
            // cannot be opened, if enumeration runs out, or if no path matches. Callers split the
            // whole path on '#'.
            string ObberaUsbDevicePath = string.Empty;
            string SearchVIDPID;

            Guid guidDeviceClass = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

            IntPtr deviceInfoSetHandle = SetupDiGetClassDevsA
            (
                ref guidDeviceClass,
                0,
                IntPtr.Zero,
                DIGCF_DEVICEINTERFACE | DIGCF_PRESENT
            );

            // -1 is INVALID_HANDLE_VALUE, the failure result of SetupDiGetClassDevs.
            if (deviceInfoSetHandle.ToInt32() != -1)
            {
                bool moreDevices = true;
                uint index = 0;

                SearchVIDPID = @"vid_128d&pid_0019";

                // The loop stops when enumeration returns false past the last interface, or when a
                // match sets moreDevices to false.
                while (moreDevices)
                {
                    SP_DEVICE_INTERFACE_DATA deviceInterfaceData;
                    deviceInterfaceData = new SP_DEVICE_INTERFACE_DATA();
                    // SetupAPI expects cbSize to hold the struct's marshalled size before the
                    // enumeration call.
                    deviceInterfaceData.cbSize = (uint)(Marshal.SizeOf(deviceInterfaceData));

                    moreDevices = SetupDiEnumDeviceInterfaces
                                (
                                    deviceInfoSetHandle,
                                    IntPtr.Zero,
                                    ref guidDeviceClass,
                                    index,
                                    ref deviceInterfaceData
                                );

                    if (moreDevices)
                    {
                        SP_DEVINFO_DATA devdata = new SP_DEVINFO_DATA();
                        devdata.cbSize = Marshal.SizeOf(devdata);

                        uint nRequiredSize = 0;
                        uint nBytes;

                        SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData;
                        deviceInterfaceDetailData = new SP_DEVICE_INTERFACE_DETAIL_DATA();
                        deviceInterfaceDetailData.cbSize = 4 + Marshal.SystemDefaultCharSize;
                        deviceInterfaceDetailData.cbSize = 6;

                        nRequiredSize = 0;
                        nBytes = BUFFER_SIZE;

                        bool bRet = SetupDiGetDeviceInterfaceDetail
                                (
                                    deviceInfoSetHandle,
                                    ref deviceInterfaceData,
                                    ref deviceInterfaceDetailData,
                                    nBytes,
                                    out nRequiredSize,
                                    IntPtr.Zero
                                );

                        // A failed detail call and a non-matching path both just move on to the
                        // next index.
                        if ((bRet == true) &&
                            (deviceInterfaceDetailData.DevicePath.ToUpperInvariant().Contains(SearchVIDPID.ToUpperInvariant())))
                        {

                            //obbera 175 - Pfad muss als GesamtPfad zurückgegeben werden ...             	 
                            ObberaUsbDevicePath = deviceInterfaceDetailData.DevicePath;
                            moreDevices = false;
                        }
                    }

                    index++;

                }
            }
            SetupDiDestroyDeviceInfoList(deviceInfoSetHandle);
            return ObberaUsbDevicePath;
        }

        /// <summary>
        /// Reads the product id from the same device path by parsing the last four characters of
        /// the second '#'-separated segment as hexadecimal, so a segment ending in pid_00ff gives
        /// 255. It returns 0 in each of these cases: no device, a path without exactly four
        /// segments, a segment shorter than four characters, or text that is not hex.
        /// </summary>
        public static int GetObberaUSB_PID()
        {
            string dpath = GetDevicePath();
            if (dpath.Length == 0)
                return 0;

            string[] sDpath = dpath.Split('#');
            if (sDpath.Length != 4)
                return 0;

            try
            {
                string sPIDHex = sDpath[1].Substring(sDpath[1].Length - 4);
                return Int32.Parse(sPIDHex, System.Globalization.NumberStyles.HexNumber);
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Looks for a window whose class name is DeviceServer, with the window name passed as an
        /// empty string, and hides it with ShowWindow command 0 (SW_HIDE). If no such window
        /// exists, nothing happens.
        /// </summary>
        private void HideToolBoxServerWindow()
        {
            // 07.09.2013:  09-0008: 175x2 - Start wird bei USB-Init übersprungen
            //              Versteckt sich der Dialog schon vor Start der Ini-Dialog-Routine
            //              fehlen die zus. Ini-Infos und das Startdialog  (open / stop)
            //              wird übersprungen.

            // Dialog-Fenster suchen
            IntPtr hWnd = FindWindow("DeviceServer", "");

            // Wenn Dlg vorhanden -> verstecken
            if (hWnd != IntPtr.Zero)
            {
                ShowWindow(hWnd, 0);
            }
        }
        #endregion

    }
}
