/*
 * Runs as a hidden Windows Forms window that bridges a desktop application and a Bluetooth
 * instrument. The constructor checks the command line and connects, either to the device saved in
 * a connection file or through a wizard dialog. It then creates a single-instance named pipe and
 * blocks until the desktop side opens it. A background thread reads requests from the pipe and
 * writes them to the wcl client, while the client's OnData callback gathers reply bytes into a
 * shared list and forwards complete frames into the pipe. m_bWaitForData and
 * m_timeLastContactToBluetoothDevice link the two sides and drive the resend and timeout handling,
 * and closing the form runs FreeResources once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace Obbera.Bluetooth
{
    using Instrument = ElnoRex;
    using Base = SydaTia;
    /// <summary>
    /// The form draws nothing of its own; the constructor does all the setup and leaves the window
    /// minimised and out of the taskbar while the receive thread carries the traffic.
    /// </summary>
    public class BTManager : System.Windows.Forms.Form
    {
        /// <summary>
        /// Counted in receive-thread passes of 100 ms each while the client is still connecting;
        /// the thread starts reading the pipe once the count exceeds this, which is on the 11th
        /// wait, about 1.1 s.
        /// </summary>
        private const short CYCLES_TO_WAIT_FOR_CONNECTION   = 10;

        internal const uint FILE_FLAG_OVERLAPPED    = 0x40000000;

        private const uint GENERIC_READ             = 0x80000000;
        private const uint GENERIC_WRITE            = 0x40000000;
        /// <summary>
        /// DUPLEX has the value of the Win32 PIPE_ACCESS_DUPLEX open mode passed to
        /// CreateNamedPipe, so the one pipe carries requests in and replies out.
        /// </summary>
        private const uint DUPLEX                   = 0x00000003;

        internal const uint MAXDWORD                = 0xffffffff;

        #region extern Functions  
        /// <summary>
        /// Handles are declared as Int32 in these imports, so the pipe handle is stored, passed and
        /// compared as a signed 32-bit value.
        /// </summary>
        [DllImport ("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern Int32 CreateFile (
            String          filename,
            uint            access,
            uint            sharemode,
            uint            security_attributes,
            uint            creation,
            uint            flags,
            uint            template 
            );

        [DllImport ("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool CloseHandle (Int32 handle);

        [DllImport ("kernel32.dll", SetLastError = true)]
        internal static extern bool WriteFile (
            Int32       handle,           // handle to file
            byte []     lpBuffer,   // data buffer
            uint        nNumberOfBytesToWrite,  // number of bytes to write
            out uint    lpNumberOfBytesWritten, // number of bytes written
            IntPtr      lpOverlapped  // overlapped buffer
            );

        [DllImport ("kernel32.dll", SetLastError = true)]
        internal static extern bool ReadFile (
            Int32               handle,           // handle to file
            [Out()] byte []     lpBuffer,   // data buffer
            uint                nNumberOfBytesToRead,  // number of bytes to read
            out uint            nNumberOfBytesRead, // number of bytes read
            IntPtr              lpOverlapped  // overlapped buffer
            );

        [DllImport ("kernel32.dll", SetLastError = true)]
        internal static extern Int32 GetLastError ();

        [DllImport ("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern void OutputDebugString (String strOut);

        [DllImport ("kernel32.dll", SetLastError = true)]
        internal extern static Int32 CreateNamedPipe (
            string      pipeName,
            uint        dwOpenMode,
            uint        dwPipeMode,
            uint        nMaxInstances,
            uint        nOutBufferSize,
            uint        nInBufferSize,
            uint        nDefaultTimeOut,
            IntPtr      lpSecurityAttributes
            );


        [DllImport ("kernel32.dll", SetLastError=true)]
        internal extern static Int32 ConnectNamedPipe (Int32 hNamedPipe, IntPtr lpOverlapped);

        [DllImport ("kernel32.dll", SetLastError = true)]
        internal extern static Int32 DisconnectNamedPipe (Int32 hNamedPipe);

        [DllImport ("kernel32.dll", SetLastError=true)]
        internal extern static bool SetCommTimeouts (Int32 handle, [In] ref CommTimeouts timeouts);

        [DllImport ("kernel32.dll")]
        internal extern static bool GetCommState (Int32 handle, ref DCB lpDCB);

        [DllImport ("kernel32.dll")]
        internal extern static bool SetCommState (Int32 handle, [In] ref DCB lpDCB);

        [DllImport ("kernel32.dll")]
        internal extern static bool SetCommMask (Int32 handle, uint dwEvtMask);

        [DllImport ("kernel32.dll", SetLastError = true)]
        internal extern static bool WaitCommEvent (Int32 handle, IntPtr lpEvtMask, IntPtr lpOverlapped);

        #endregion

        /// <summary>
        /// Managed mirror of the Win32 DCB serial settings, with the fields in native order and the
        /// bit fields packed into PackedValues; init fills only the length and those flag bits.
        /// </summary>
        internal struct DCB
        {
            internal Int32 DCBlength;      /* sizeof(DCB)                     */
            internal Int32 BaudRate;       /* current baud rate               */
            internal Int32 PackedValues;    /*
                                             * fBinary: 1;      binary mode, no EOF check  
                                             * fParity : 1;      enable parity checking          
                                             * fOutxCtsFlow : 1; CTS output flow control         
                                             * fOutxDsrFlow : 1; DSR output flow control         
                                             * fDtrControl : 2;  DTR flow control type           
                                             * fDsrSensitivity : 1;  DSR sensitivity             
                                             * fTXContinueOnXoff : 1; XOFF continues Tx         
                                             * fOutX : 1;        XON/XOFF out flow control       
                                             * fInX : 1;        XON/XOFF in flow control        
                                             * fErrorChar : 1;  enable error replacement        
                                             * fNull : 1;       enable null stripping           
                                             * fRtsControl : 2;  RTS flow control                
                                             * fAbortOnError : 1;  abort reads/writes on error
                                             * fDummy2 : 17;     reserved                        
                                             */                
            internal short wReserved;                 /* not currently used              */
            internal short XonLim;                    /* transmit XON threshold          */
            internal short XoffLim;                   /* transmit XOFF threshold         */
            internal byte ByteSize;              /* number of bits/byte, 4-8        */
            internal byte Parity;                /* 0-4=no,odd,even,mark,space      */
            internal byte StopBits;              /* 0,1,2 = 1, 1.5, 2               */
            internal byte XonChar;               /* Tx and Rx XON character          */
            internal byte XoffChar;              /* Tx and Rx XOFF character         */
            internal byte ErrorChar;             /* error replacement character      */
            internal byte EofChar;               /* end of input character           */
            internal byte EvtChar;               /* received event character         */
            internal short wReserved1;               /* reserved; do not use             */

            /// <summary>
            /// Builds PackedValues from the flags: bits 0 and 15 are always set, the booleans set
            /// single bits 1-3 and 6-9, and dtr and rts are masked to two bits. Example: dtr = 1
            /// and rts = 2 give 0x8001 | 0x10 | 0x2000 = 0xA011; dtr = 5 is masked to 1, so larger
            /// values wrap instead of spilling into neighbouring bits.
            /// </summary>
            internal void init (bool parity, bool outCTS, bool outDSR, int dtr, bool inDSR, bool txc,
                            bool xOut, bool xIn, int rts)
            {
                DCBlength = 28;
                PackedValues = 0x0001 + 0x8000;
                if (parity)
                    PackedValues |= 0x02;
                if (outCTS)
                    PackedValues |= 0x04;
                if (outDSR)
                    PackedValues |= 0x08;
                PackedValues |= (short) ((dtr & 0x03) << 4);     //  The value is used for bits 4-5.
                if (inDSR)
                    PackedValues |= 0x0040;
                if (txc)
                    PackedValues |= 0x0080;
                if (xOut)
                    PackedValues |= 0x0100;
                if (xIn)
                    PackedValues |= 0x0200;
                PackedValues |= (short) ((rts & 0x03) << 12);   //  The value is used for bits 12-13.            
            }            
        }
        
        /// <summary>
        /// Sequential layout keeps the five fields in the order of the Win32 COMMTIMEOUTS
        /// structure, which SetCommTimeouts receives by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct CommTimeouts
        {
            public uint ReadIntervalTimeout;
            public uint ReadTotalTimeoutMultiplier;
            public uint ReadTotalTimeoutConstant;
            public uint WriteTotalTimeoutMultiplier;
            public uint WriteTotalTimeoutConstant;
        }

        /// <summary>
        /// Follows the Win32 OVERLAPPED layout; the pointer-sized fields use UIntPtr and IntPtr, so
        /// the struct size follows the process bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct OVERLAPPED
        {
            internal UIntPtr Internal;
            internal UIntPtr InternalHigh;
            internal UInt32 Offset;
            internal UInt32 OffsetHigh;
            internal IntPtr hEvent;
        }


        #region private member variables
        private ElnoRex.BluetoothInstrument    m_bluetoothInstrument;
        private wcl.wclAPI      m_wclAPI;
        private wcl.wclClient   m_client;
        private int             m_hFile;
        /// <summary>
        /// Pipe read buffer. Its 4096 bytes match the in and out buffer sizes given to
        /// CreateNamedPipe, and the receive thread sends only the first uBytesRead bytes of it to
        /// the device.
        /// </summary>
        private byte[]          m_lpBuffer = new byte [4096];
        /// <summary>
        /// Shared by the wcl OnData callback, which appends to it, and the receive thread, which
        /// clears it before each new request.
        /// </summary>
        private List<byte>      m_data;             //dynamic sized buffer, as we may get data in seperate callbacks
        private System.Threading.Thread m_rxThread;
        /// <summary>
        /// True while a reply is outstanding. The receive thread then only watches for the timeout
        /// instead of reading the pipe, and WriteDataIntoPipe forwards m_data only while this is
        /// set.
        /// </summary>
        private bool            m_bWaitForData;
        /// <summary>
        /// Refreshed on each pipe request and on each OnData callback; the receive thread adds
        /// m_iTimeoutInMilliSec to it and compares the sum with the clock.
        /// </summary>
        private DateTime        m_timeLastContactToBluetoothDevice;
        /// <summary>
        /// Set at the start of FreeResources, so any later call returns at once and OnDisconnect no
        /// longer closes the form.
        /// </summary>
        private bool            m_bUnload;
        /// <summary>
        /// Set by OnDisconnect; once set, FreeResources skips CloseHandle on the pipe.
        /// </summary>
        private bool            m_bIsDisconnected;
        /// <summary>
        /// Returned for the two-byte internal request. It stays 0 unless the connection was made
        /// through the wizard dialog, which supplies it.
        /// </summary>
        private uint            m_uiAddress;
        /// <summary>
        /// Selects the legacy length rule in OnDataReceived; it is cleared before every write to
        /// the device and set when a reply starts with 0x7F 0x21.
        /// </summary>
        private bool            m_bObbera350_2001_MB = false;
        private DateTime        m_timeSentToDevice;
        private Int32           m_iTimeoutInMilliSec;
        /// <summary>
        /// Set before the single resend request and cleared only in the constructor, so any timeout
        /// after one resend closes the manager.
        /// </summary>
        private bool            m_bRetryingTransmissionToDevice;
        private DateTime        _timeBT;
        #endregion

        /// <summary>
        /// Path of the saved connection file, taken from args[3] with the surrounding quotes
        /// removed. The constructor reads it, OnConnect rewrites it, and a timeout or a lost
        /// connection deletes it.
        /// </summary>
        public string ConnectionDataFile
        {
            get;
            set;
        }

        #region ctor        
        public BTManager ()
        {
            this.ShowInTaskbar = false;     //hide it from task bar
            m_iTimeoutInMilliSec = 10000;

            m_bIsDisconnected                   = false;
            m_uiAddress                         = 0;
            m_bRetryingTransmissionToDevice     = false;
            // The whole process command line is split, so the first token is the program path and
            // args[3] is the fourth token counting the executable.
            List <string> secondarglist = SplitCommandLine(System.Environment.CommandLine);
            string[] args = secondarglist.ToArray();

            // At least four tokens are needed because args[3], args[Length-3] and args[Length-2]
            // are read below; with exactly four, args[1] must be the identifier and args[2] the
            // instrument number.
            if (args.Length < 4)
            {
                FreeResources ();
                throw new BluetoothException (BluetoothError.NotEnoughArguments, "Not enough arguments");
            }
            // At this point FreeResources only logs and sets m_bUnload, since no pipe, client or
            // API has been created yet.
            if (args [args.Length - 3] != "4712")
            {
                FreeResources ();
                throw new BluetoothException (BluetoothError.WrongIdentifier, "wrong identifier");
            }
            string filename = args [3];
            ConnectionDataFile = filename.Trim (new Char [] { '"' });
            Base.Log.TextLogger.LogInfo("reading saved connection file: " + ConnectionDataFile);
            
            // The saved information may be null; the automatic path below runs only when it exists
            // and names the same instrument as the command line.
            PersistentInformation <ConnectInfo> bluetoothConnectInfo = new PersistentInformation<ConnectInfo> (ConnectionDataFile);
            ConnectInfo ci = bluetoothConnectInfo.GetInformation ();
            // -1 marks that there is no pipe handle, so FreeResources skips the pipe calls if
            // setup fails before CreateNamedPipe.
            m_hFile = -1;
                    
            m_wclAPI = new wcl.wclAPI ();
            m_wclAPI.Load ();

            m_data              = new List <byte> ();
            m_bWaitForData      = false;
            m_bUnload           = false;  
            // The second-to-last token is parsed as an unsigned number and cast to the instrument
            // enum; a non-numeric token makes UInt32.Parse throw.
            m_bluetoothInstrument = (ElnoRex.BluetoothInstrument)  UInt32.Parse (args [args.Length - 2]);
            Instrument.BluetoothWizardDialog dialog = new Instrument.BluetoothWizardDialog (m_bluetoothInstrument, m_wclAPI);

            // we increase the time out of the used bluetooth client object, see: http://search.microsoft.com/en-US/default.aspx?q=wclClient.ConnectTimeout
            dialog.BluetoothClient.ConnectTimeout = 10000;
            // The handler is attached before any connect attempt, so a successful connect made
            // through this client, automatic or via the wizard, can save the connection details.
            dialog.BluetoothClient.OnConnect += new wcl.wclConnectEventHandler (this.OnConnect);

            bool connectSuccess  = false;
            bool restartDevice = false;
            try
            {
                m_client = dialog.BluetoothClient;  // just a reference to wrap any access into try-catch!
                if (ci != null)
                {
                    if (this.m_bluetoothInstrument == ci.BTInstrument)
                    {
                        Base.Log.TextLogger.LogInfo("Trying to connect to the saved bluetooth device:");
                        Base.Log.TextLogger.LogInfo("    Address   : " + ci.BTAddress);
                        Base.Log.TextLogger.LogInfo("    Instrument: " + Convert.ToString (ci.BTInstrument));
                        Base.Log.TextLogger.LogInfo("    Radio     : " + ci.RadioName);
                        Base.Log.TextLogger.LogInfo("    Service   : " + Convert.ToString (ci.Service));

                        // Get the Radio, if the radio is wrong the connect will fail! 
                        wcl.wclBluetoothRadios radios = new wcl.wclBluetoothRadios ();
                        wcl.wclBluetoothDiscovery discovery = new wcl.wclBluetoothDiscovery ();
                        discovery.EnumRadios(radios);
                        uint count = radios.Count;
                        // Picks the first radio whose name equals the saved one; if none matches,
                        // the client keeps whatever radio it already had.
                        for (uint i = 0; i < count; i++) 
                        {
                            wcl.wclBluetoothRadio radio = radios [i];
                            // Placeholder that stays if GetName does not fill the name, so an
                            // unreadable radio matches only a saved name equal to this text.
                            string radioname = "XXXXundefinedXXXX";
                            radio.GetName (ref radioname);
                            if (radioname == ci.RadioName)
                            {
                                Base.Log.TextLogger.LogInfo("radio found");
                                m_client.BluetoothParams.Radio = radio;
                                break;
                            }
                        }
                        // One attempt by default and nine when the reconnect setting asks for
                        // more. Each failed service lookup sleeps 1 s, so nine failures take about
                        // 9 s, while a failed Connect retries at once.
                        int searchretries = 1;
                        if (Instrument.BtManagerReconnect.UseMoreRetriesOnStartup)
                        {
                            // we search for the device for max 9 seconds
                            searchretries = 9;
                        } 
                        for (int search_retries = 0; (search_retries < searchretries) && !connectSuccess; search_retries++)
                        {
                            wcl.wclBluetoothDevice device = new wcl.wclBluetoothDevice ();
                            // Check if the device is still available
                            device.Address = ci.BTAddress;
                            wcl.wclBluetoothServices services = new wcl.wclBluetoothServices ();
                            string stack = GetBtStackName(m_client);
                            Base.Log.TextLogger.LogInfo("====== BT-Stack: " + stack);
                            // Service enumeration serves as a presence check: success with at
                            // least one service means the device answered.
                            int res = device.EnumServices (m_client.BluetoothParams.Radio, services, null);
                            Base.Log.TextLogger.LogInfo(String.Format("Device.EnumServices found {0} services.", services.Count));
                            if ((res == wcl.wclErrors.WCL_E_SUCCESS) && (services.Count > 0))
                            {
                                Base.Log.TextLogger.LogInfo("Trying to connect");

                                // The saved address and service are applied to the client only
                                // after the device answered the service query.
                                m_client.BluetoothParams.Address = ci.BTAddress;
                                m_client.BluetoothParams.Service = ci.Service;
                                m_client.Transport = wcl.wclTransport.wclTransportBluetooth;
                                // Overrides the 10000 ms set above for this automatic attempt,
                                // limiting each try to 3 s.
                                m_client.ConnectTimeout = 3000;
                                res = m_client.Connect ();
                                if (res == wcl.wclErrors.WCL_E_SUCCESS)
                                {
                                    Base.Log.TextLogger.LogInfo("connection successful");
                                    connectSuccess = true;
                                }
                                else
                                {
                                    Base.Log.TextLogger.LogError("connection failed with retval " + Convert.ToString (res));
                                    connectSuccess = false;
                                }
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                            // New wrappers are created on each pass, so both are disposed every
                            // time, whether or not the connect worked.
                            device.Dispose();
                            services.Dispose();
                        }                        
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the automatic path is logged and leads to the wizard dialog
                // instead of ending startup.
                Base.Log.TextLogger.LogError("Automatic connection failed: " + e.Message);
                Base.Log.TextLogger.LogInfo("-------------------------------------------------------------------------");
                Base.Log.TextLogger.LogInfo(e.StackTrace);
                Base.Log.TextLogger.LogInfo("-------------------------------------------------------------------------");
                connectSuccess = false;
            }
            if (restartDevice)
            {
                Base.Log.TextLogger.LogInfo("Device is restarting, throw an error.");
                throw new BluetoothException(BluetoothError.None, "Restarting");
            }
            // The wizard appears only when the automatic connect did not succeed; cancelling it
            // releases resources and ends construction with DialogClosed.
            if (!connectSuccess)
            {
                if (dialog.ShowDialog () != DialogResult.OK)
                {
                    Base.Log.TextLogger.LogInfo("BTWizard Dialog canceled.");
                    FreeResources ();
                    throw new BluetoothException (BluetoothError.DialogClosed, "ShowDialog failed");
                }
            }
            _timeBT = DateTime.Now;

            if (!connectSuccess)
            {
                Base.Log.TextLogger.LogInfo("No Automatic Connect.");
                // After a manual connect, the address and the client come from the dialog; the
                // address is later returned for the two-byte internal request.
                m_uiAddress     = dialog.Address;
                m_client        = dialog.BluetoothClient;
            }

            //open namedpipes with the desktop application
            Base.Log.TextLogger.LogInfo("Trying to open the named pipe");
            // The pipe name is fixed and maxInstances is 1, so only one manager can serve the
            // desktop side at a time.
            string  pipename = "\\\\.\\pipe\\TESTOBLUETOOTH";

            uint iLength = 4096;

            // Pipe mode 0 means byte type in blocking mode, and 3000 is the default client wait in
            // ms; a negative handle, such as INVALID_HANDLE_VALUE (-1), means failure.
            m_hFile = CreateNamedPipe(pipename, DUPLEX, 0, 1, iLength, iLength, 3000, System.IntPtr.Zero);
            if (m_hFile < 0)
            {
                int i2 = GetLastError ();
                FreeResources ();
                Base.Log.TextLogger.LogError("CreateNamedPipe failed with LastError " + Convert.ToString (i2));
                throw new BluetoothException (BluetoothError.CreateNamedPipeFailed, "CreateNamedPipe failed with error code " + Convert.ToString (i2));
            }else
            {
                // connect the named pipe to our application            
                if (ConnectNamedPipe (m_hFile, System.IntPtr.Zero)  == 0)
                {
                    // Reached only when ConnectNamedPipe returned 0. Because no OVERLAPPED is
                    // passed, the call blocks until a client opens the pipe, so the constructor
                    // does not finish before then.
                    int i2 = GetLastError ();
                    Base.Log.TextLogger.LogError("ConnectNamedPipe failed with LastError " + Convert.ToString (i2));
                    // Any other error ends construction after releasing resources.
                    if (i2 != 535)
                    {
                        // ERROR_PIPE_CONNECTED, the pipe is already connected, but we do not care about that
                        FreeResources ();
                        throw new BluetoothException (BluetoothError.ConnectNamedPipeFailed, "ConnectNamedPipe failed with error code " + Convert.ToString (i2));
                    }
                }
            }

            // we must attach our Datareceive event
            m_client.OnData         += new wcl.wclDataEventHandler (OnDataReceived);
            // OnData and OnDisconnect are hooked only after the pipe is connected, so
            // OnDataReceived never runs before m_hFile is valid.
            m_client.OnDisconnect   += new EventHandler (OnDisconnect);
           
            Base.Log.TextLogger.LogInfo("Start read thread.");
            m_bWaitForData = false;
            m_timeLastContactToBluetoothDevice = DateTime.Now;
            m_rxThread = new System.Threading.Thread (new System.Threading.ThreadStart (this.ReceiveThread));
            // As a background thread it does not by itself keep the process alive.
            m_rxThread.IsBackground = true;
            m_rxThread.Name = "BTReceiveThread";
            m_rxThread.Priority = System.Threading.ThreadPriority.AboveNormal;
            m_rxThread.Start ();

            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        #endregion

        #region Receive thread
        /// <summary>
        /// Reply timeout in ms used by the receive thread; zero or negative assignments are ignored
        /// and the previous value stays.
        /// </summary>
        public Int32 Timeout
        {
            get
            {
                return m_iTimeoutInMilliSec;
            }
            set
            {
                if(value > 0) m_iTimeoutInMilliSec = value;
            }
        }

        /// <summary>
        /// Switches between two modes chosen by m_bWaitForData. While false, it blocks on the pipe
        /// for the next request and dispatches on its length; while true, it polls every 10 ms for
        /// a reply timeout, because the replies arrive through OnDataReceived. Before the client is
        /// connected it waits in 100 ms steps, and the loop ends on a close request, a failed pipe
        /// read or a final timeout.
        /// </summary>
        private void ReceiveThread ()
        {                                                                   
            Int32   iCount      = 0;
            bool    threadloop  = true;
            string  closingmsg  = "";
            while (threadloop)
            {
                if (m_bWaitForData)
                {
                    //first we check if we got no answer from the obbera for a long time
                    System.Threading.Thread.Sleep(10);
                    // Example: with 10000 ms and the last contact at t = 0, the first poll after t
                    // = 10 s takes this branch; each OnData callback moves the reference point
                    // forward.
                    if (m_timeLastContactToBluetoothDevice.AddMilliseconds(m_iTimeoutInMilliSec) < DateTime.Now)
                    {
                        Base.Log.TextLogger.LogInfo("BT Timeout. Bytes received " + m_data.Count.ToString() + " Timeout " + m_iTimeoutInMilliSec.ToString());
                        // The first expiry with nothing received sends the one-byte 0xFE marker to
                        // the desktop side; partial data, or an expiry after the one resend, sends
                        // 0xFF and shuts down.
                        if (m_data.Count == 0 && m_bRetryingTransmissionToDevice == false)
                        {
                            Base.Log.TextLogger.LogInfo("***** Resend data *****");
                            m_data.Clear();
                            m_bRetryingTransmissionToDevice = true;
                            // send a command to resend the last command                        
                            m_data.Add(0xFE);
                            // m_bWaitForData is still true here, so WriteDataIntoPipe writes the
                            // byte and then clears the flag, and the thread goes back to reading
                            // the pipe for the resent request.
                            WriteDataIntoPipe();
                        }
                        else
                        {
                            //now we give up, tell our dll that this transmissions failed
                            Base.Log.TextLogger.LogInfo("***** stopping BTManager due to timeout *****");
                            m_data.Clear();
                            m_data.Add(0xFF);
                            WriteDataIntoPipe();
                            m_bWaitForData = false;
                            DeleteConnectionCache();
                            this.Close();
                            threadloop  = false;
                            closingmsg  = "***** stopped BTManager due to timeout *****";
                        }
                    }
                }
                else
                {
                    //client is connected, or we waited long enough for the connection
                    if ((m_client.State == wcl.wclClientState.wclsConnected) || 
                        ((m_client.State == wcl.wclClientState.wclsConnecting) && 
                          (iCount > CYCLES_TO_WAIT_FOR_CONNECTION)))
                    {
                        //read data from pipe
                        uint uBytesRead = ReadFromPipeUntilSomethingWasRead();
                        // Both clocks restart when a request arrives: one is the timeout
                        // reference, and the other times the round trip that WriteDataIntoPipe
                        // logs.
                        m_timeLastContactToBluetoothDevice = DateTime.Now;
                        m_timeSentToDevice = DateTime.Now;

                        // Logs the request bytes in hex before dispatch; the returned string is
                        // extended only in the zero-length case.
                        string log = BufferToLogString (uBytesRead, "PC -> Device:");
                        // The byte count alone decides the action: 0 does nothing more, 1 means
                        // close (also what a failed read returns), 2 is answered locally, and
                        // anything longer is forwarded to the device.
                        switch (uBytesRead)
                        {
                            // A zero-byte read leaves m_bWaitForData false, so the loop simply
                            // reads the pipe again.
                            case 0:
                                log += "length zero !!!!!";
                                break;

                            case 1: //close call from EE                        
                                // Unpairs the device from the radio and disconnects before the
                                // form is closed.
                                CloseConnectionToDevice ();    

                                if (log != null)
                                    closingmsg = "called from Bluetooth.cs method Close()";
                                Base.Log.TextLogger.LogInfo("Bluetooth.cs method Close() called from EE");
                                this.Close ();
                                threadloop = false;                  
                                break;

                            case 2: // 2 bytes, this is not send to the device 
                                    //          it is the internal BTManager command and will be repsponded immediatly
                                    //          the command is to get the CAN-ID from BTManager
                                Base.Log.TextLogger.LogInfo("  received 2 bytes, this is an internal BtManager command to get the CAN ID. returning CAN ID " + m_uiAddress.ToString());
                                // The reply is three bytes: the low byte of m_uiAddress, then two
                                // zeros, so an address of 0x105 is sent as 05 00 00. The flag is
                                // set so that WriteDataIntoPipe actually writes, and that call
                                // clears it again.
                                m_data.Clear ();
                                m_data.Add((byte) m_uiAddress);
                                m_data.Add(0);
                                m_data.Add(0);
                                m_bWaitForData = true;
                                WriteDataIntoPipe();
                                break;

                            default:    // data that go to the instrument                               
                                // The reply timeout is chosen from the request before anything is
                                // sent, so the wait that follows is measured against the right
                                // limit.
                                SetTimeOut (uBytesRead);
                                // Old reply bytes are dropped so the callback collects only the
                                // answer to this request.
                                m_data.Clear ();                            
                                Base.Log.TextLogger.LogInfo("BluetoothInstrument: " + m_bluetoothInstrument.ToString());
                                m_bWaitForData = true;
                                // write data into bluetooth                            
                                m_bObbera350_2001_MB = false;
                                // Resetting the contact time right before the write starts the
                                // reply timeout at the send, not at the pipe read.
                                m_timeLastContactToBluetoothDevice = DateTime.Now;

                                int iError;
                                // Only the first uBytesRead bytes of the shared buffer go out. A
                                // nonzero error is just logged while the thread still waits for a
                                // reply, so a failed write ends in the timeout path.
                                iError = m_client.Write (m_lpBuffer, uBytesRead);
                                if (iError == 0)
                                {
                                    Base.Log.TextLogger.LogInfo("writing " + uBytesRead + " bytes to bluetooth device without problems");
                                }
                                else
                                {
                                    Base.Log.TextLogger.LogInfo("writing " + uBytesRead + " bytes to bluetooth device returned " + wcl.wclErrors.wclGetErrorMessage (iError));
                                } 
                                break;
                        }

                    }
                    else
                    {
                        // While connecting, each pass sleeps 100 ms and counts towards
                        // CYCLES_TO_WAIT_FOR_CONNECTION.
                        if (m_client.State == wcl.wclClientState.wclsConnecting)
                        {
                            //Client is still connecting, wait a little                         
                            iCount++;
                            Base.Log.TextLogger.LogInfo("BT Device still connecting, wait. Count: " + iCount);
                            System.Threading.Thread.Sleep (100);
                        }
                        else
                        {
                            // Any other client state, such as disconnected, queues 0xFF, deletes
                            // the saved connection file and closes the form.
                            Base.Log.TextLogger.LogError(string.Format("BT Device not connected ({0}), closing!", m_client.State));
                            m_data.Add(0xFF);
                            WriteDataIntoPipe();
                            DeleteConnectionCache();
                            this.Close();
                        }
                    }
                }
            }
            //for our reason to use the ReceiveThread as a managed/joinable thread by Windows,
            //(better logging capabilities within threading) we need an output via Console.Write
            Console.WriteLine(String.Format("ReceiveThread {0} ended with msg: {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, closingmsg));
        }

        /// <summary>
        /// Appends each of the first uBytesRead bytes of m_lpBuffer as two uppercase hex digits and
        /// a space, such as 01 A2, then logs the line and returns it so the caller can extend it.
        /// </summary>
        private string BufferToLogString(uint uBytesRead, string logInfo)
        {
            for (int i = 0; i < uBytesRead; i++)
            {
                logInfo += String.Format("{0:X02} ", m_lpBuffer[i]);
            }
            Base.Log.TextLogger.LogInfo(logInfo);
            return logInfo;
        }

        /// <summary>
        /// Creates a device wrapper for the connected address so it can be unpaired from the
        /// client's radio, then disconnects the client.
        /// </summary>
        private void CloseConnectionToDevice()
        {
            wcl.wclBluetoothDevice device = new wcl.wclBluetoothDevice();
            device.Address = m_client.BluetoothParams.Address;
            device.Unpair(m_client.BluetoothParams.Radio);
            m_client.Disconnect();
        }

        /// <summary>
        /// Makes one blocking ReadFile of up to 4096 bytes on the pipe and returns after that
        /// single read; a failed read returns 1, so the caller treats it as the close request.
        /// </summary>
        private uint ReadFromPipeUntilSomethingWasRead()
        {
            uint uBytesRead     = 0;
            if (!ReadFile(m_hFile, m_lpBuffer, (UInt32)m_lpBuffer.Length, out uBytesRead, IntPtr.Zero))
            {
                // pipe closed or broken by the desktop application, handle it like a close call
                Base.Log.TextLogger.LogError("ReadFile on named pipe failed with LastError " + Convert.ToString (Marshal.GetLastWin32Error ()));
                return 1;
            }
            return uBytesRead;
        }

        /// <summary>
        /// Resets the timeout to 10 s, then for requests of at least 16 bytes reads a 16-bit
        /// command little-endian from bytes 13 and 14 and clears its top bit. Example: bytes 13-14
        /// = 07 A9 give 0xA907, masked to 0x2907, which sets 120 s; 0x2420 lowers it to 5 s only
        /// for the instrument flags tested below.
        /// </summary>
        private void SetTimeOut(uint uBytesRead)
        {
            Timeout = 10000;
            if (uBytesRead > 15)
            {
                int iCommand = 0x100 * m_lpBuffer[14] + m_lpBuffer[13];
                switch (iCommand & 0x7FFF)
                {
                    case 0x2420:
                        // The instrument value is tested bitwise, so any value sharing a bit with
                        // either flag qualifies.
                        if (((m_bluetoothInstrument & ElnoRex.BluetoothInstrument.Obbera350_2010_CU) != 0) ||
                            ((m_bluetoothInstrument & ElnoRex.BluetoothInstrument.Obbera350_2010_MB) != 0))
                        {
                            Base.Log.TextLogger.LogInfo("Command with short w: 350_2010_SetCanID");
                            Timeout = 5000;
                        }
                        break;

                        //these commands can take longer time
                    case 0x2907:
                    case 0x2909:
                    case 0x290B:
                    case 0x290D:
                        int commandTimeoutSec = 120;
                        Base.Log.TextLogger.LogInfo("Command with long timeout of " + commandTimeoutSec.ToString() + " sec");
                        Timeout = commandTimeoutSec * 1000;
                        break;

                }
            }
        }

        /// <summary>
        /// Only IOException is caught; any other exception from Delete reaches the caller.
        /// </summary>
        private void DeleteConnectionCache()
        {
            try
            {
                if (System.IO.File.Exists(this.ConnectionDataFile))
                {
                    System.IO.File.Delete(this.ConnectionDataFile);
                }
            }
            catch(System.IO.IOException)
            {
                // nothing can be done here
            }
        }
        #endregion

        #region Resources
        /// <summary>
        /// m_bUnload makes this run its work only once. The first call disconnects and closes the
        /// pipe, disconnects the client and unloads the wcl API, catching and logging failures in
        /// the client and API steps so the rest still runs; later calls only log.
        /// </summary>
        private void FreeResources ()
        {
            Base.Log.TextLogger.LogInfo("FreeResources called");
                if (m_bUnload) return;
                m_bUnload = true;

                // disconnect named pipe                                
                if (m_hFile > 0)
                {
                    // first we close the handle at our end;
                    DisconnectNamedPipe (m_hFile);
                }
                if ((m_hFile > 0) && (m_bIsDisconnected==false))
                {
                    Base.Log.TextLogger.LogInfo("Close named pipe");
                    CloseHandle(m_hFile);
                }

                // -1 marks the handle as released, so the pipe checks here fail on any later pass.
                m_hFile = -1;

                if (m_client != null)
                {
                    try
                    {
                        Base.Log.TextLogger.LogInfo("Disconnecting client");
                        m_client.Disconnect();
                        Base.Log.TextLogger.LogInfo("Disconnected client");
                    }
                    catch(Exception ex)
                    {
                        Base.Log.TextLogger.LogError(Base.Format.Exception(ex));
                    }
                }
                
                if (m_wclAPI != null)
                {
                    try
                    {
                        Base.Log.TextLogger.LogInfo("Unloading WCL API");
                        m_wclAPI.Unload ();
                        Base.Log.TextLogger.LogInfo("Unloaded WCL API");
                    }
                    catch(Exception ex)
                    {
                        Base.Log.TextLogger.LogError(Base.Format.Exception(ex));
                        MessageBox.Show(ex.Message);
                    }
                }
                Base.Log.TextLogger.LogInfo("FreeResources complete");
        }

        /// <summary>
        /// Every Close call in this class ends up here, so resources are released before the base
        /// handler runs.
        /// </summary>
        protected override void OnClosing (System.ComponentModel.CancelEventArgs e)
        {
            this.FreeResources();

            base.OnClosing (e);
        }
        #endregion

        #region Transmission
        /// <summary>
        /// Receives each chunk of reply bytes from the wcl client and appends it to m_data until a
        /// frame looks complete, then forwards the whole buffer through WriteDataIntoPipe. A
        /// three-byte reply whose second byte is 0x80 goes out at once. Otherwise the length comes
        /// from the header as m_data[5] + 8, or m_data[4] + 12 for the legacy format. Example:
        /// header byte 5 = 0x04 means 12 bytes are expected, so chunks of 7 and 5 bytes are
        /// forwarded on the second callback.
        /// </summary>
        private void OnDataReceived (object sender, wcl.wclDataEventArgs e)
        {
            //this method is called after the write call of wclclient from ReceiveThread
            Base.Log.TextLogger.LogInfo("OnDataReceived");
                //received data is put into pipe for INSPECT
                m_bWaitForData = true;
                // Each arriving chunk restarts the timeout, so a slow but steady reply does not
                // expire.
                m_timeLastContactToBluetoothDevice = DateTime.Now;
                for (Int32 i = 0; i < e.Data.Length; i++)
                    m_data.Add(e.Data[i]);

                if ((m_data.Count == 3) && (m_data[1] == 0x80))
                {
                    Base.Log.TextLogger.LogInfo("Block acknowledge");
                    //block acknowledge
                    WriteDataIntoPipe();
                    return;
                }
                //check if this is a 350 with legacy interface (1st message should be ffbbcc rather than ff21)
                if ((m_data.Count >= 2) && (m_data[0] == 0x7f) && (m_data [1] == 0x21))
                {
                    Base.Log.TextLogger.LogInfo("set m_bObbera350_2001_MB = true");
                    m_bObbera350_2001_MB = true;
                }

                //This is NOT the final version as the instruments may return less data as requested (e.g. invalid address).
                //OnData is called often enough to parse all data, so this should work in most cases
                if (m_data.Count > 5)
                {
                    Int32 expected_length = m_data[5] + 8;

                    if (m_bObbera350_2001_MB == true)
                    {
                        expected_length = m_data[4] + 12;
                    }

                    // Forwarding when the count reaches or passes the expected length also sends
                    // any extra bytes in the same pipe write.
                    if (m_data.Count >= expected_length)
                    {
                        WriteDataIntoPipe();
                    }                    
                }
        }        

        /// <summary>
        /// Writes the whole collected reply in one blocking WriteFile only while a reply is
        /// awaited, logging it in hex with the time since the request. Either way m_data is cleared
        /// and m_bWaitForData reset, so bytes that arrive when nothing is awaited are dropped after
        /// a 10 ms pause.
        /// </summary>
        private void WriteDataIntoPipe ()
        {
            uint    iBytesWritten   = 0;

            if (m_bWaitForData)
            {            
                string log = "Device -> PC: ";
                for (int i = 0; i < m_data.Count; i++)
                {
                    log += String.Format("{0:X02} ", m_data[i]);
                }
                Base.Log.TextLogger.LogInfo(log);

                TimeSpan a = DateTime.Now - m_timeSentToDevice;
                Base.Log.TextLogger.LogInfo("Sending and receiving took " + a.TotalMilliseconds.ToString ("F0") + " msec");

                WriteFile(m_hFile, m_data.ToArray(), (uint) m_data.Count, out iBytesWritten, IntPtr.Zero);
            }
            else
            {
                // give the send more time
                System.Threading.Thread.Sleep(10);
            }
            
            m_data.Clear();                              
            m_bWaitForData = false;
        }

        /// <summary>
        /// Saves the connection only after a successful connect with the client in the connected
        /// state. It reads the radio name, maps the instrument to a display name for the log and
        /// writes a new ConnectInfo with address, service, instrument and radio name to
        /// ConnectionDataFile, which the constructor reads on the next start.
        /// </summary>
        private void OnConnect (object sender, wcl.wclConnectEventArgs e)
        {
            wcl.wclClient client = sender as wcl.wclClient;

            if ((e.Error == wcl.wclErrors.WCL_E_SUCCESS) && 
                (client != null) && (client.State == wcl.wclClientState.wclsConnected))
            {
                string name = "";
                client.BluetoothParams.Radio.GetName (ref name);
                string instrumentname = "";
                // This name is used only in the log; exact matches are required, so combined flag
                // values are logged as ?????.
                switch (m_bluetoothInstrument)
                {
                    case Instrument.BluetoothInstrument.Obbera324_ECS:
                        instrumentname = "Obbera 324";
                        break;
                    case Instrument.BluetoothInstrument.Obbera320_CO2:
                        instrumentname = "Obbera 320";
                        break;
                    case Instrument.BluetoothInstrument.Obbera330:
                        instrumentname = "Obbera 330";
                        break;
                    case Instrument.BluetoothInstrument.Obbera335:
                        instrumentname = "Obbera 335";
                        break;
                    case Instrument.BluetoothInstrument.Obbera340:
                        instrumentname = "Obbera 340";
                        break;
                    case Instrument.BluetoothInstrument.Obbera350_2010_CU:
                        instrumentname = "Obbera 350 (2010) CU";
                        break;
                    case Instrument.BluetoothInstrument.Obbera350_2010_MB:
                        instrumentname = "Obbera 350 (2010) MB";
                        break;
                    case Instrument.BluetoothInstrument.Obbera350:
                        instrumentname = "Obbera 350";
                        break;
                    default:
                        instrumentname = "?????";
                        break;
                }
                string btstack = GetBtStackName(client);
                string txt_savinginfo = "Saving Connection info: \n  Address: {0}\n  Geraet: {1}\n  Radio:  {2}\n  Service:  {3}\n  Treiber:  {4}";

                Base.Log.TextLogger.LogInfo(String.Format (txt_savinginfo, client.BluetoothParams.Address, instrumentname, name, client.BluetoothParams.Service, btstack));
                
                ConnectInfo ci = new ConnectInfo (client.BluetoothParams.Address, client.BluetoothParams.Service, m_bluetoothInstrument, name);                
                ci.BTInstrument = m_bluetoothInstrument;
                PersistentInformation<ConnectInfo> bluetoothConnectInfo = new PersistentInformation<ConnectInfo> (this.ConnectionDataFile);
                bluetoothConnectInfo.SaveInformation (ci);
            }
        }

        /// <summary>
        /// Maps the radio's API to a stack name for logging; unlisted API values give an empty
        /// string.
        /// </summary>
        private static string GetBtStackName(wcl.wclClient client)
        {
            string stackname = "";
            switch (client.BluetoothParams.Radio.API)
            {
                case wcl.wclBluetoothAPI.wclBthAPI_BlueSoleil:
                    stackname = "BlueSoleil";
                    break;
                case wcl.wclBluetoothAPI.wclBthAPI_Microsoft:
                    stackname = "Microsoft";
                    break;
                case wcl.wclBluetoothAPI.wclBthAPI_Toshiba:
                    stackname = "Toshiba";
                    break;
                case wcl.wclBluetoothAPI.wclBthAPI_WidComm:
                    stackname = "WidComm";
                    break;
            }
            return stackname;
        }

        /// <summary>
        /// Marks the pipe as disconnected for FreeResources and closes the form unless unloading is
        /// already under way, which keeps the close from running twice.
        /// </summary>
        private void OnDisconnect (object sender, EventArgs e)
        {
            m_bIsDisconnected = true;
            Base.Log.TextLogger.LogInfo("OnDisconnect from Bluetooth device called");
            if (m_bUnload == false)
            {
                this.Close();
            }
        }

        #endregion

        /// <summary>
        /// Splits on whitespace outside double quotes and keeps the quotes in the tokens, which is
        /// why the constructor trims them from the file name. Example: app.exe "a b" c gives
        /// app.exe, "a b" and c. Consecutive spaces give empty tokens, an empty string gives an
        /// empty list, and the last character always closes the final token, so trailing whitespace
        /// stays in it.
        /// </summary>
        private static List <string> SplitCommandLine (string cmdLine)
        {
            List<string>    list    = new List<string> ();
            bool            quot    = false;
            int             iBegin  = 0;

            for (int i = 0; i < cmdLine.Length; i++)
            {
                //check for "
                if (cmdLine [i] == '"')
                {
                    if (quot == false)
                    {
                        quot = true;
                    }
                    else
                    {
                        quot = false;
                    }
                }

                if (i == cmdLine.Length - 1)
                {
                    string temp = cmdLine.Substring(iBegin, i - iBegin + 1);
                    list.Add(temp);
                    continue;
                }

                if ((quot == false) && Char.IsWhiteSpace (cmdLine [i]))
                {
                    string temp = cmdLine.Substring(iBegin, i - iBegin);
                    list.Add (temp);                    
                    iBegin = i + 1;
                }
            }

            return list;
        }
    }
}
