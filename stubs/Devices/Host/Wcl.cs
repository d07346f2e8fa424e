// Stand-in for the WCL Bluetooth library (wcl.dll): one radio ("Bluetooth stand-in radio", Microsoft stack) that finds one instrument,
// StandInstrument, offering the serial port service. Connecting to it over that service opens the link; the instrument answers each
// frame written to it by sending the frame back (or, with OBBERA_STANDIN_INSTRUMENTS naming 338, the in-memory 338's answer), in two
// parts (as a radio delivers data in pieces), on another thread. ComSoft compiles it (the 338 speaks the program's ObberaProtokoll).
using System;
using System.Collections.Generic;
using System.Threading;

namespace wcl
{
    public enum wclTransport { wclTransportBluetooth, wctBluetooth = wclTransportBluetooth, wclTransportIrDA, wclTransportSerial }

    public enum wclBluetoothAPI { wclBthAPI_Microsoft, wclBthAPI_WidComm, wclBthAPI_BlueSoleil, wclBthAPI_Toshiba }

    public enum wclClientState { wclsDisconnected, wclsConnecting, wclsConnected }

    public static class wclErrors
    {
        public const int WCL_E_SUCCESS = 0;
        public const int WCL_E_BLUETOOTH_DEVICE_NOT_FOUND = 0x50001;
        public const int WCL_E_CONNECT_FAILED = 0x50002;
        public const int WCL_E_NOT_CONNECTED = 0x50003;

        public static string wclGetErrorMessage(int error)
        {
            switch (error)
            {
                case WCL_E_SUCCESS: return "Success";
                case WCL_E_BLUETOOTH_DEVICE_NOT_FOUND: return "Bluetooth device not found";
                case WCL_E_CONNECT_FAILED: return "Connect failed";
                case WCL_E_NOT_CONNECTED: return "Not connected";
                default: return "Error " + error;
            }
        }
    }

    /// <summary>The instrument that the stand-in radio finds.</summary>
    public static class StandInstrument
    {
        public const string Address = "(00:80:25:35:20:10)";
        public const string Name = "Obbera Instrument";
        public static readonly Guid SerialPortService = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }

    public class wclAPI
    {
        public bool Active { get; private set; }

        public int Load()
        {
            Active = true;
            return wclErrors.WCL_E_SUCCESS;
        }

        public int Unload()
        {
            Active = false;
            return wclErrors.WCL_E_SUCCESS;
        }

        public bool IsTransportExists(wclTransport transport)
        {
            return Active && transport == wclTransport.wclTransportBluetooth;
        }
    }

    public class wclBluetoothRadio
    {
        /// <summary>
        /// API is fixed to the Microsoft stack in this stub, while WCL reports the stack the actual
        /// radio runs on.
        /// </summary>
        public wclBluetoothAPI API { get { return wclBluetoothAPI.wclBthAPI_Microsoft; } }

        public int GetName(ref string name)
        {
            name = "Bluetooth stand-in radio";
            return wclErrors.WCL_E_SUCCESS;
        }
    }

    public class wclBluetoothRadios : IDisposable
    {
        internal readonly List<wclBluetoothRadio> m_radios = new List<wclBluetoothRadio>();
        public uint Count { get { return (uint)m_radios.Count; } }
        public wclBluetoothRadio this[uint index] { get { return m_radios[(int)index]; } }
        public void Dispose() { }
    }

    public class wclBluetoothDevices : IDisposable
    {
        internal readonly List<wclBluetoothDevice> m_devices = new List<wclBluetoothDevice>();
        public uint Count { get { return (uint)m_devices.Count; } }
        public wclBluetoothDevice this[uint index] { get { return m_devices[(int)index]; } }
        public void Dispose() { }
    }

    public class wclBluetoothDiscovery
    {
        public int EnumRadios(wclBluetoothRadios radios)
        {
            radios.m_radios.Clear();
            radios.m_radios.Add(new wclBluetoothRadio());
            return wclErrors.WCL_E_SUCCESS;
        }

        /// <summary>
        /// The timeout is ignored in this stub and the one instrument is listed at once, unlike
        /// WCL, whose discovery searches for devices over the given time.
        /// </summary>
        public int Discovery(wclBluetoothRadio radio, byte timeout, wclBluetoothDevices devices)
        {
            devices.m_devices.Clear();
            devices.m_devices.Add(new wclBluetoothDevice { Address = StandInstrument.Address });
            return wclErrors.WCL_E_SUCCESS;
        }
    }

    public class wclBluetoothService
    {
        public Guid Uuid { get; set; }
        public string Name { get; set; }
    }

    public class wclBluetoothServices : IDisposable
    {
        internal readonly List<wclBluetoothService> m_services = new List<wclBluetoothService>();
        public uint Count { get { return (uint)m_services.Count; } }
        public wclBluetoothService this[uint index] { get { return m_services[(int)index]; } }
        public void Dispose() { }
    }

    public class wclBluetoothDevice : IDisposable
    {
        public string Address { get; set; }
        public bool Paired { get; private set; }

        private bool IsInstrument { get { return Address == StandInstrument.Address; } }

        public int GetName(wclBluetoothRadio radio, ref string name)
        {
            if (!IsInstrument)
                return wclErrors.WCL_E_BLUETOOTH_DEVICE_NOT_FOUND;
            name = StandInstrument.Name;
            return wclErrors.WCL_E_SUCCESS;
        }

        public int EnumServices(wclBluetoothRadio radio, wclBluetoothServices services, Guid? uuid)
        {
            services.m_services.Clear();
            if (!IsInstrument)
                return wclErrors.WCL_E_BLUETOOTH_DEVICE_NOT_FOUND;
            services.m_services.Add(new wclBluetoothService { Uuid = StandInstrument.SerialPortService, Name = "Serial Port" });
            return wclErrors.WCL_E_SUCCESS;
        }

        public int Pair(wclBluetoothRadio radio, string pin)
        {
            Paired = IsInstrument;
            return Paired ? wclErrors.WCL_E_SUCCESS : wclErrors.WCL_E_BLUETOOTH_DEVICE_NOT_FOUND;
        }

        public int Unpair(wclBluetoothRadio radio)
        {
            Paired = false;
            return wclErrors.WCL_E_SUCCESS;
        }

        public void Dispose() { }
    }

    public class wclBluetoothParams
    {
        public string Address { get; set; }
        public Guid Service { get; set; }
        public wclBluetoothRadio Radio { get; set; }
    }

    public class wclConnectEventArgs : EventArgs
    {
        public wclConnectEventArgs(int error) { Error = error; }
        public int Error { get; private set; }
    }

    public class wclDataEventArgs : EventArgs
    {
        public wclDataEventArgs(byte[] data) { Data = data; }
        public byte[] Data { get; private set; }
    }

    public delegate void wclConnectEventHandler(object sender, wclConnectEventArgs e);
    public delegate void wclDataEventHandler(object sender, wclDataEventArgs e);

    public class wclClient : IDisposable
    {
        public wclClient()
        {
            BluetoothParams = new wclBluetoothParams();
        }

        public int ConnectTimeout { get; set; }
        public wclTransport Transport { get; set; }
        public wclBluetoothParams BluetoothParams { get; private set; }
        public wclClientState State { get; private set; }

        public event wclConnectEventHandler OnConnect;
        public event wclDataEventHandler OnData;
        public event EventHandler OnDisconnect;

        public int Connect()
        {
            bool found = BluetoothParams.Radio != null && Transport == wclTransport.wclTransportBluetooth
                && BluetoothParams.Address == StandInstrument.Address && BluetoothParams.Service == StandInstrument.SerialPortService;
            int result = found ? wclErrors.WCL_E_SUCCESS : wclErrors.WCL_E_CONNECT_FAILED;
            State = found ? wclClientState.wclsConnected : wclClientState.wclsDisconnected;
            if (OnConnect != null)
                OnConnect(this, new wclConnectEventArgs(result));
            return result;
        }

        public int Disconnect()
        {
            if (State == wclClientState.wclsDisconnected)
                return wclErrors.WCL_E_NOT_CONNECTED;
            State = wclClientState.wclsDisconnected;
            if (OnDisconnect != null)
                OnDisconnect(this, EventArgs.Empty);
            return wclErrors.WCL_E_SUCCESS;
        }

        public int Write(byte[] buffer, uint size)
        {
            if (State != wclClientState.wclsConnected)
                return wclErrors.WCL_E_NOT_CONNECTED;
            byte[] frame = new byte[size];
            Array.Copy(buffer, frame, size);
            if (SydaTia.Communication.InstrumentLink.IsAttached("338"))
                frame = SydaTia.Communication.Obbera338Link.Instance.Transact(frame);
            new Thread(() =>
            {
                int half = frame.Length / 2;
                Thread.Sleep(20);
                Raise(frame, 0, half);
                Thread.Sleep(20);
                Raise(frame, half, frame.Length - half);
            }) { IsBackground = true }.Start();
            return wclErrors.WCL_E_SUCCESS;
        }

        private void Raise(byte[] frame, int offset, int count)
        {
            byte[] part = new byte[count];
            Array.Copy(frame, offset, part, 0, count);
            if (OnData != null && State == wclClientState.wclsConnected)
                OnData(this, new wclDataEventArgs(part));
        }

        public void Dispose()
        {
            Disconnect();
        }
    }
}
