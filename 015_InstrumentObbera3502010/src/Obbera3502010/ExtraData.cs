/*
 * Loads all extra data blocks of one protocol from the driver into a cache keyed by block id. It
 * then serves them as marshalled structs, user view records, XML header entries or an extra XML
 * row. Get calls ExtractAll on first use only while the cache is empty, so blocks of an earlier
 * protocol stay in use until ExtractAll is called again for a new one. AddAdditionalValues reads
 * the cache directly and needs ExtractAll to have run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>The extra data blocks (E_MEMEXTRAID) stored with a protocol: header entries, typed blocks and the user
    /// views of protocols without value rows.</summary>
    internal class ExtraData
    {
        private readonly Settings m_settings;
        /// <summary>
        /// Raw bytes per block id; a later block with the same id replaces an earlier one.
        /// </summary>
        private readonly Dictionary<E_MEMEXTRAID, byte[]> m_extras = new Dictionary<E_MEMEXTRAID, byte[]>();
        /// <summary>
        /// Start time of the last extracted protocol, used as the timestamp of the user view row.
        /// </summary>
        private DateTime m_startTime;

        public ExtraData(Settings settings)
        {
            m_settings = settings;
        }

        public bool HasAdditionalValues
        {
            get { return m_extras.ContainsKey(E_MEMEXTRAID.USER_VIEWS); }
        }

        /// <summary>Reads every extra data block of the protocol.</summary>
        public void ExtractAll(FILEPOSINFOEXTRA fpi, TMEMPROT protHeader)
        {
            m_extras.Clear();
            m_startTime = Helper2010.DateTimeFromFileTime(protHeader.StartTime);
            uint dwCount = 0;
            // A first call with a null buffer is used only to fill dwCount; the second call fills
            // a buffer sized for that count.
            int iResult = DriverObbera350_2010.OBBERA350SPI_GetProtocolExtrasList(m_settings.DeviceID, fpi.stFilePosInfo, IntPtr.Zero, ref dwCount);
            Helper2010.HandleError(iResult, "GetProtocolExtrasList", m_settings.Device);
            int iSize = Marshal.SizeOf(typeof(TMEASEXTRAS));
            // At least one element is allocated, so a count of 0 still gives a valid pointer to
            // pass and free.
            IntPtr pExtras = Marshal.AllocHGlobal((int)Math.Max(1, dwCount) * iSize);
            iResult = DriverObbera350_2010.OBBERA350SPI_GetProtocolExtrasList(m_settings.DeviceID, fpi.stFilePosInfo, pExtras, ref dwCount);
            // This overload frees pExtras before throwing on failure.
            Helper2010.HandleError(iResult, "GetProtocolExtrasList", m_settings.Device, pExtras);
            // dwCount as set by the second call bounds the loop; each record sits iSize bytes
            // after the previous one, e.g. the third at pExtras + 2 × iSize.
            for (int i = 0; i < dwCount; i++)
            {
                TMEASEXTRAS extra = (TMEASEXTRAS)Marshal.PtrToStructure(new IntPtr(pExtras.ToInt64() + i * iSize), typeof(TMEASEXTRAS));
                m_extras[(E_MEMEXTRAID)extra.dwMemId] = Read(fpi.stFilePosInfo, extra);
            }
            Marshal.FreeHGlobal(pExtras);
        }

        private byte[] Read(FILEPOSINFO position, TMEASEXTRAS extra)
        {
            // wItemSize gives the block's byte length; a zero-sized block gives an empty array but
            // still a one-byte native buffer.
            byte[] abyData = new byte[extra.wItemSize];
            IntPtr pData = Marshal.AllocHGlobal(Math.Max(1, abyData.Length));
            int iResult = DriverObbera350_2010.OBBERA350SPI_GetProtocolExtraData(m_settings.DeviceID, position, extra, pData, (uint)abyData.Length);
            Helper2010.HandleError(iResult, "GetProtocolExtraData", m_settings.Device, pData);
            // Copied out before the buffer is freed; on failure HandleError has already freed the
            // buffer and thrown.
            Marshal.Copy(pData, abyData, 0, abyData.Length);
            Marshal.FreeHGlobal(pData);
            return abyData;
        }

        private byte[] Get(E_MEMEXTRAID id, TMEMPROT protocol)
        {
            byte[] abyData;
            // Only an empty cache triggers extraction, using this protocol's file position.
            if (m_extras.Count == 0)
                ExtractAll(new FILEPOSINFOEXTRA { stFilePosInfo = protocol.stFilePosInfo }, protocol);
            return m_extras.TryGetValue(id, out abyData) ? abyData : null;
        }

        /// <summary>The extra data block id of the protocol as T (default when the protocol has none).</summary>
        public T GetMarshalled<T>(E_MEMEXTRAID id, TMEMPROT protocol) where T : struct
        {
            byte[] abyData = Get(id, protocol);
            // A missing block, or one shorter than T, gives default(T) instead of a read past the
            // array; longer blocks are read from their start.
            if (abyData == null || abyData.Length < Marshal.SizeOf(typeof(T)))
                return default(T);
            // Pinning keeps the array from moving while PtrToStructure reads it, and the finally
            // block frees the handle even when marshalling throws.
            GCHandle handle = GCHandle.Alloc(abyData, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }

        private TVIEWVALUE[] GetUserViews(byte[] abyData)
        {
            int iSize = Marshal.SizeOf(typeof(TVIEWVALUE));
            // Only whole records are read: with a record size of 24, 100 bytes give 4 views, and
            // the last 4 bytes are ignored. A null block gives no views.
            TVIEWVALUE[] views = new TVIEWVALUE[abyData == null ? 0 : abyData.Length / iSize];
            for (int i = 0; i < views.Length; i++)
            {
                byte[] abyView = new byte[iSize];
                Array.Copy(abyData, i * iSize, abyView, 0, iSize);
                GCHandle handle = GCHandle.Alloc(abyView, GCHandleType.Pinned);
                views[i] = (TVIEWVALUE)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(TVIEWVALUE));
                handle.Free();
            }
            return views;
        }

        /// <summary>The user view value with the ident dwIdent stored with the protocol.</summary>
        public TVIEWVALUE GetUserView(uint dwIdent, TMEMPROT protocol)
        {
            // Linear search in which the first view with a matching ident wins.
            foreach (TVIEWVALUE view in GetUserViews(Get(E_MEMEXTRAID.USER_VIEWS, protocol)))
            {
                if (view.tChannelInfo.dwIdent == dwIdent)
                    return view;
            }
            // The empty TVIEWVALUE after this call is reached only if ThrowError returns without
            // throwing.
            m_settings.Device.ThrowError(DeviceError.InvalidArgument, "user view " + dwIdent.ToString("X"));
            return new TVIEWVALUE();
        }

        /// <summary>Header entries of the XML protocol.</summary>
        public Dictionary<string, string> ToDictionary(Protocol protocol, TMEMPROT protHeader, string strSerialNumber)
        {
            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("SerialNumber", strSerialNumber);
            // A cycle needs at least two values. For example, 60000 ms from start to end over 5
            // values gives 60000 / 4 = 15000 ms, with integer division dropping any remainder.
            if (protHeader.dwNumVal > 1)
            {
                TimeSpan span = Helper2010.DateTimeFromFileTime(protHeader.EndTime) - Helper2010.DateTimeFromFileTime(protHeader.StartTime);
                header.Add("Cycle", ((long)span.TotalMilliseconds / (protHeader.dwNumVal - 1)).ToString());
            }
            header.Add("MeasType", IdToString.GetMeasType(true, (E_MEAS_TYPE)protHeader.bySubProtType));
            // Folder and Location are added only when the protocol has a location.
            if (protocol.Location != null)
            {
                header.Add("Folder", protocol.Location.strFolder);
                header.Add("Location", protocol.Location.strLocation);
            }
            return header;
        }

        /// <summary>Adds the user views (values of a protocol without rows) as one row at the protocol's start.</summary>
        public void AddAdditionalValues(XmlProtocol xmlprot)
        {
            // Indexes the cache directly, so it throws KeyNotFoundException when no USER_VIEWS
            // block was extracted; HasAdditionalValues tells whether the block is present.
            TVIEWVALUE[] views = GetUserViews(m_extras[E_MEMEXTRAID.USER_VIEWS]);
            string[] astrValues = new string[views.Length];
            for (int i = 0; i < views.Length; i++)
            {
                TMEASVALUE value = views[i].tMeasValue;
                // Each view becomes one channel in view order, so channels and values line up by
                // index; text values get exponent 0, and numeric values keep the instrument's
                // exponent.
                xmlprot.AddChannel(IdToString.GetIdent(m_settings.DeviceType, views[i].tChannelInfo.dwIdent), IdToString.GetUnit(m_settings.DeviceType, value.wUnit), NoFloat.IsText(value) ? 0 : value.byExp);
                // Numeric values are formatted with the view's dilution factor and the invariant
                // culture, so the XML does not depend on the machine's locale.
                astrValues[i] = NoFloat.IsText(value) ? new NoFloat(views[i], m_settings.DeviceType).ToString()
                    : m_settings.Device.ConvertValueToString(value.Value.fValue, (int)value.Value.dwError, value.byExp, views[i].fDilutionFactor, NumberFormatInfo.InvariantInfo);
            }
            xmlprot.AddValues(m_startTime, astrValues, null);
        }
    }
}
