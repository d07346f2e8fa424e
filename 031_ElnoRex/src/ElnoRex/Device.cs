/*
 * Base class of the instrument drivers. Its virtual members either return neutral defaults (false,
 * -1, empty arrays, null) or go through NotImplemented, which logs through LogMessage and throws a
 * DeviceException. Drivers override what their instrument supports and report back through the
 * LogMessage, Protocol and Progress events. ReadStruct and WriteStruct convert between byte
 * buffers and marshalled structures. Dispose follows the standard pattern: an override of
 * Dispose(bool) gets true from Dispose and false from the finalizer.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SydaTia.Log;

namespace ElnoRex
{
    /// <summary>Base of every instrument driver; members a driver does not support throw NotImplemented.</summary>
    public abstract class Device : IDisposable
    {
        private DeviceType m_deviceType = DeviceType.Unknown;
        private string m_strDeviceName = string.Empty;
        private string m_strActualLocation = string.Empty;
        private int m_iAdditionalOnlineDigits;

        public event LogEvent LogMessage;
        public event ProtocolEventHandler Protocol;
        public event ProgressEventHandler Progress;

        protected Device()
        {
        }

        ~Device()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is suppressed, so Dispose(false) does not
            // run later as well.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public virtual void OnLogMessage(LogType logType, int iNumber, string strText)
        {
            if (LogMessage != null)
                LogMessage(this, new LogEventArgs(logType, iNumber, strText));
        }

        /// <summary>Throws the error with its plain text from ElnoRex.resx ("DeviceError." + its first name + ".Text").</summary>
        public void ThrowError(DeviceError deviceError)
        {
            // The error's name is found by value among DeviceError's public static fields, and the
            // first match is taken when several names share a value. A value with no named field
            // makes First throw InvalidOperationException before anything is logged.
            string name = typeof(DeviceError).GetFields(BindingFlags.Public | BindingFlags.Static).First(f => (DeviceError)f.GetValue(null) == deviceError).Name;
            ThrowError(deviceError, SydaTia.Localize.GetText(new ResourceManager("ElnoRex.ElnoRex", typeof(Device).Assembly), "DeviceError." + name + ".Text"));
        }

        public virtual void ThrowError(DeviceError deviceError, string strDescription)
        {
            // The error is logged before it is thrown, so LogMessage subscribers see it even when
            // a caller catches the exception.
            OnLogMessage(LogType.Error, (int)deviceError, strDescription);
            throw new DeviceException(deviceError, strDescription);
        }

        protected void OnProtocol(string strLocation, DateTime startTime, DateTime endTime, int iChannels, int iType, string strProtocol)
        {
            if (Protocol != null)
                Protocol(this, new ProtocolEventArgs(strLocation, startTime, endTime, iChannels, iType, strProtocol));
        }

        public virtual void OnProgress(object sender, ProgressEventArgs e)
        {
            if (Progress != null)
                Progress(sender, e);
        }

        protected string GetUnitName(Einheit unit)
        {
            return Unit.GetUnitName(unit);
        }

        public string GetUnitName(string strUnit)
        {
            return Unit.GetUnitName(strUnit);
        }

        protected T ReadStruct<T>(byte[] data)
        {
            // The array is pinned so the garbage collector cannot move it while the marshaller
            // reads from its address. data must hold at least the marshalled size of T.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T)); }
            finally { handle.Free(); }
        }

        protected byte[] WriteStruct<T>(T value)
        {
            byte[] data = new byte[Marshal.SizeOf(typeof(T))];
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            // false: the buffer was just allocated, so it holds no earlier structure whose
            // resources would need freeing first.
            try { Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false); }
            finally { handle.Free(); }
            return data;
        }

        private T NotImplemented<T>()
        {
            // ThrowError as written here always throws; the default value is returned only if a
            // driver overrides ThrowError with a version that returns.
            ThrowError(DeviceError.NotImplemented, GetType().Name);
            return default(T);
        }

        public virtual void Connect() { NotImplemented<int>(); }
        public virtual void Disconnect() { }
        public virtual void IsAlive() { }
        public virtual bool Connected { get { return false; } }
        public virtual string Name { get { return GetType().Name; } }
        public virtual string SerialNumber { get { return string.Empty; } }
        public virtual string DeviceName { get { return m_strDeviceName; } set { m_strDeviceName = value; } }
        public virtual DeviceType DeviceType { get { return m_deviceType; } set { m_deviceType = value; } }
        public virtual string FirmwareVersion { get { return string.Empty; } }
        /// <summary>
        /// The version is stored in hundredths: 123 gives "1.23", and 105 gives "1.05" because of
        /// the D2 format.
        /// </summary>
        public virtual string FormatFirmwareVersion(ushort wVersion) { return (wVersion / 100) + "." + (wVersion % 100).ToString("D2"); }
        public virtual string FormatSerialNumber(uint dwSerialNumber) { return dwSerialNumber.ToString(); }
        public virtual string GetChannelIdent(string strChannel) { return Unit.GetIdentName(strChannel); }
        public virtual string ActualRefrigerant { get { return NotImplemented<string>(); } }
        public virtual int PressureMode { get { return NotImplemented<int>(); } }
        public virtual DateTime DateTime { get { return NotImplemented<DateTime>(); } set { NotImplemented<int>(); } }
        /// <summary>
        /// This goes through the DateTime setter, so a driver that does not override the setter
        /// gets the NotImplemented error here.
        /// </summary>
        public virtual void SynchronizeTime() { DateTime = DateTime.Now; }
        public virtual int BatteryCapacity { get { return -1; } }
        public virtual SignalQuality ConnectionQuality { get { return SignalQuality.NotAvailable; } }
        /// <summary>
        /// Each read of the property builds a new Protocols object.
        /// </summary>
        public virtual Protocols Protocols { get { return new Protocols(this); } }
        public virtual string ReadProtocol(Protocol protocol) { return NotImplemented<string>(); }
        public virtual void DeleteProtocol(Protocol protocol) { NotImplemented<int>(); }
        public virtual void EnableMSD() { }
        public virtual ErrorState[] GetErrorState() { return new ErrorState[0]; }
        public virtual IDilutive Dilution { get { return null; } }
        public virtual string ActualLocation { get { return m_strActualLocation; } set { m_strActualLocation = value; } }
        public virtual LocationDescr[] GetAllLocations() { return new LocationDescr[0]; }
        public virtual void LoadLocations(LocationDescr[] locations) { NotImplemented<int>(); }
        public virtual void ChangeLocation(LocationDescr location) { NotImplemented<int>(); }
        public virtual void RemoveLocations(string[] strLocations) { NotImplemented<int>(); }
        public virtual int MaxAllowedLocations { get { return 400; } }   // LoadDevice's own default where a driver names no limit (the 350/314 driver does not)
        public virtual int AdditionalOnlineDigits { get { return m_iAdditionalOnlineDigits; } set { m_iAdditionalOnlineDigits = value; } }
        public virtual int GetMinOnlineCycle() { return 1; }
        public virtual void StartOnline() { NotImplemented<int>(); }
        public virtual void StopOnline() { }
        public virtual bool IsOnlineReady() { return false; }
        public virtual string[] ReadOnlineValues() { return NotImplemented<string[]>(); }
        public virtual string[] ReadOnlineConfiguration() { return NotImplemented<string[]>(); }
        public virtual int[] ReadOnlineNormIDs() { return new int[0]; }
        public virtual void SetOnlinePhase(int iPhase) { }
        public virtual bool HasOnlineOptions() { return false; }
        public virtual Panel CreateOnlineOptionsPanel() { return null; }
        public virtual int GetPrintTextNumber() { return 0; }
        public virtual string GetPrintText(int iLine) { return NotImplemented<string>(); }
        public virtual void SetPrintText(int iLine, string strText) { NotImplemented<int>(); }
        public virtual int GetNumberOfLoggerPgms() { return 0; }
        public virtual LoggerProgramme GetLoggerPgm(int iPgm) { return NotImplemented<LoggerProgramme>(); }
        public virtual void SetLoggerPgm(int iPgm, LoggerProgramme loggerPgm) { NotImplemented<int>(); }

        public string ConvertValueToString(float dValue, int iValue, int iExp, NumberFormatInfo numberFormatInfo)
        {
            return ConvertValueToString(dValue, iValue, iExp, 1.0f, numberFormatInfo);
        }

        /// <summary>A measured value as text: "-" when invalid; iExp is the decimal exponent of its precision (also as a byte, 255 = -1).</summary>
        public virtual string ConvertValueToString(float dValue, int iValue, int iExp, float fDilution, NumberFormatInfo numberFormatInfo = null)
        {
            // Example: dValue 1234.5 with iExp 2 rounds 12.345 to 12 and returns "1200". With iExp
            // 254, which becomes -2 below, it returns "1234.50".
            if (float.IsNaN(dValue) || float.IsInfinity(dValue))
                return "-";
            // A dilution of zero or less leaves the value unscaled.
            if (fDilution > 0)
                dValue *= fDilution;
            if (iExp > 127)
                iExp -= 256;
            // A positive exponent rounds to the nearest multiple of 10^iExp, using Math.Round's
            // default round-half-to-even at midpoints. A zero or negative exponent prints -iExp
            // decimal places.
            if (iExp > 0)
                return (Math.Round(dValue / Math.Pow(10, iExp)) * Math.Pow(10, iExp)).ToString("F0", numberFormatInfo);
            return dValue.ToString("F" + (-iExp), numberFormatInfo);
        }
    }
}
