/*
 * Holds one protocol entry: the location, the start and end time of the measurement, and the
 * device data. The constructor takes only the location and the two times and sets the rest to
 * defaults: DeviceType.UNKNOWN, ID null, CanID and Type 0, LoggerPgm empty. The caller fills these
 * in afterwards through the setters, as Protocols.Add does.
 */
using System;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using DalmeRex;

namespace ElnoRex
{
    public class Protocol
    {
        private LocationDescr   m_locationDescr;
        private DateTime        m_timeStart;
        private DateTime        m_timeEnd;
        private DeviceType      m_deviceType;
        /// <summary>
        /// Typed as object, so any key type can be stored; it stays null until the ID setter is
        /// used.
        /// </summary>
        private object          m_id;
        private int             m_iCanID;
        private int             m_iType;
        private string          m_strLoggerPgm;

        public Protocol (LocationDescr locationDescr,
                         DateTime      timeStart,
                         DateTime      timeEnd)
        {
            m_locationDescr = locationDescr;
            m_timeStart     = timeStart;
            m_timeEnd       = timeEnd;
            m_deviceType    = DeviceType.UNKNOWN;
            m_id            = null;
            m_iCanID        = 0;
            m_iType         = 0;
            m_strLoggerPgm  = String.Empty;
        }

        #region Properties
            /// <summary>
            /// All properties are plain get and set with no checks, so a null location or an end
            /// time before the start time is stored as given.
            /// </summary>
            public LocationDescr Location
            {
                get { return (m_locationDescr); }
                set { m_locationDescr = value; }
            }
            public DateTime StartTime
            {
                get { return (m_timeStart); }
                set { m_timeStart = value; }
            }
            public DateTime EndTime
            {
                get { return (m_timeEnd); }
                set { m_timeEnd = value; }
            }
            public DeviceType DeviceType
            {
                get { return (m_deviceType); }
                set { m_deviceType = value; }
            }
            public object ID
            {
                get { return (m_id); }
                set { m_id = value; }
            }
            public int CanID
            {
                get { return (m_iCanID); }
                set { m_iCanID = value; }
            }
            public int Type
            {
                get { return (m_iType); }
                set { m_iType = value; }
            }
            public string LoggerPgm
            {
                get { return (m_strLoggerPgm); }
                set { m_strLoggerPgm = value; }
            }
        #endregion
    }
}
