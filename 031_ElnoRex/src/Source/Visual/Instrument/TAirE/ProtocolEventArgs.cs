using System;

namespace ElnoRex
{
    /// <summary>
    /// Argumente für die Event-Behandlungsroutine für das Protokoll-Loesen.
    /// </summary>
    public class ProtocolEventArgs : System.EventArgs
    {
        #region Member Variables

            /// <summary>
            /// Name des Objektes.
            /// </summary>
            private string m_strLocation;
            /// <summary>
            /// Protokoll.
            /// </summary>
            private string m_strProtocol;
            /// <summary>
            /// Startzeitpunkt der Messung.
            /// </summary>
            private DateTime m_StartTime;
            /// <summary>
            /// Endzeitpunkt der Messung.
            /// </summary>
            private DateTime m_EndTime;
            /// <summary>
            /// Anzahl Kanäle
            /// </summary>
            private int m_iChannels;
            /// <summary>
            /// Geräteart.
            /// </summary>
            private int m_iType;
            /// <summary>
            /// Both constructors set this to false, so it only becomes true when someone assigns
            /// Cancel.
            /// </summary>
            private bool m_bCancel;

        #endregion Member Variables

            /// <summary>
            /// Standardinitialisierung der einzelnen Membervariablen.
            /// </summary>
            public ProtocolEventArgs()
            {
                // Strings start empty rather than null, so a default instance yields no null
                // Location or Protocol unless a setter assigns one.
                m_strLocation   = string.Empty;
                m_strProtocol   = string.Empty;
                // DateTime.MinValue marks both times as unset. A handler cannot tell this apart
                // from a caller that really passed MinValue.
                m_StartTime     = DateTime.MinValue;
                m_EndTime       = DateTime.MinValue;
                m_iChannels     = 0;
                m_iType         = 0;
                m_bCancel       = false;
            }
            /// <summary>
            /// Streckenzuweisung der einzelnen Membervariablen.
            /// </summary>
            ///  <param name="strLocation">String, enthält den Namen.</param>
            ///  <param name="startTime">Startzeitpunkt der Messung.</param>
            ///  <param name="endTime">Endzeitpunkt der Messung.</param>
            ///  <param name="iType">Instrument Type</param>
            ///  <param name="iChannels">Anzahl Kanäle</param>
            ///  <param name="strProtocol">Protokoll.</param>
            public ProtocolEventArgs (string strLocation, DateTime startTime, DateTime endTime, int iChannels, int iType, string strProtocol)
            {
                // Values are stored as given, with no null check and no check that endTime is not
                // before startTime. In the signature iChannels comes before iType, and both are
                // int, so swapping them at a call site still compiles.
                m_strLocation   = strLocation;
                m_StartTime     = startTime;
                m_EndTime       = endTime;
                m_iChannels     = iChannels;
                m_strProtocol   = strProtocol;
                m_iType         = iType;
                // Cancel is always reset here, whatever the caller passed for the other fields.
                m_bCancel       = false;
            }

        #region Properties

            /// <summary>
            /// Name des Objektes
            /// </summary>
            public string Location
            {
                get         { return (m_strLocation); }
                set         { m_strLocation = value; }
            }
            /// <summary>
            /// Startzeitpunkt der Messung.
            /// </summary>
            public DateTime StartTime
            {
                get         { return m_StartTime; }
                set         { m_StartTime = value; }
            }
            /// <summary>
            /// Endzeitpunkt der Messung.
            /// </summary>
            public DateTime EndTime
            {
                get         { return m_EndTime; }
                set         { m_EndTime = value; }
            }
            /// <summary>
            /// Anzahl Kanäle.
            /// </summary>
            public int Channels
            {
                get         { return m_iChannels; }
                set         { m_iChannels = value; }
            }
            /// <summary>
            /// Geräteart.
            /// </summary>
            public int Type
            {
                get         { return m_iType; }
                set         { m_iType = value; }
            }
            /// <summary>
            /// Zusammengefasstes Protokoll.
            /// </summary>
            public string Protocol
            {
                get         { return m_strProtocol; }
                set         { m_strProtocol = value; }
            }
            /// <summary>
            /// Handlers can set this flag. The event args only carry it, and nothing in this class
            /// reads it.
            /// </summary>
            public bool Cancel
            {
                get         { return m_bCancel; }
                set         { m_bCancel = value; }
            }
        #endregion Properties
     }
}
