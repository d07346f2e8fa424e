/*
 * Builds the column map of one stored protocol from its header. The constructor asks the driver
 * for each channel's info. It keeps time stamp, start time stamp, invisible and status columns
 * hidden, and registers every other channel with the XmlProtocol in column order, numbering them 0
 * to Count-1. For each data row, UpdateDilutionBools followed by GetAreDiluted gives the diluted
 * flag of each shown value. GetTimeStampValue or GetEndTimeValue gives the row's time, taken from
 * a time stamp column or, if there is none, from the start time and the cycle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>The channels (row columns) of a stored protocol: which are shown, which hold the time stamps and the
    /// dilution factor, and which values of a row are diluted.</summary>
    internal class Channels
    {
        /// <summary>
        /// Holds every column, hidden ones included, indexed by column number. The iIndex of each
        /// entry is its position among the shown channels, or -1 if it is hidden.
        /// </summary>
        private readonly List<ProtocolChannel> m_columns = new List<ProtocolChannel>();
        private readonly DateTime m_startTime;
        /// <summary>
        /// Stays zero when the protocol has at most one value, so every row without a time stamp
        /// column gets the start time.
        /// </summary>
        private readonly TimeSpan m_cycle;
        /// <summary>
        /// The value -1 here and in the two fields below means the protocol has no such column.
        /// </summary>
        private readonly int m_iDilutionColumn = -1;
        private readonly int m_iTimeStampColumn = -1;
        private readonly int m_iStartTimeStampColumn = -1;
        private bool[] m_abDiluted;

        public Channels(TMEMPROT protHeader, FILEPOSINFOEXTRA fpi, ref XmlProtocol xmlprot, Settings settings)
        {
            m_startTime = Helper2010.DateTimeFromFileTime(protHeader.StartTime);
            if (protHeader.dwNumVal > 1)
                m_cycle = TimeSpan.FromTicks((Helper2010.DateTimeFromFileTime(protHeader.EndTime) - m_startTime).Ticks / (protHeader.dwNumVal - 1));
            for (byte i = 0; i < protHeader.byNumChannels; i++)
            {
                TMEMCHAN chan = new TMEMCHAN();
                int iResult = DriverObbera350_2010.OBBERA350SPI_GetProtocolChannelInfo(settings.DeviceID, fpi.stFilePosInfo, i, ref chan);
                Helper2010.HandleError(iResult, "GetProtocolChannelInfo", settings.Device);
                ProtocolChannel channel = new ProtocolChannel(chan);
                channel.iIndex = -1;
                // Time stamp and status columns stay in m_columns but get no shown index and are
                // not added to the XML. A dilution column is both remembered and shown.
                switch (channel.Flags)
                {
                    case E_CHAN_FLAGS.TIME_STAMP_CHANNEL:
                        m_iTimeStampColumn = i;
                        break;
                    case E_CHAN_FLAGS.AVERAGE_START_TIME_STAMP:
                        m_iStartTimeStampColumn = i;
                        break;
                    case E_CHAN_FLAGS.INVISIBLE:
                    case E_CHAN_FLAGS.MEASPROG_STATUS:
                        break;
                    default:
                        if (channel.Flags == E_CHAN_FLAGS.DILUTION_INFO)
                            m_iDilutionColumn = i;
                        // Count++ hands out consecutive shown indices in the same order as the
                        // AddChannel calls, so m_abDiluted and the XML channels line up.
                        channel.iIndex = Count++;
                        xmlprot.AddChannel(IdToString.GetIdent(settings.DeviceType, chan.dwIdent), IdToString.GetUnit(settings.DeviceType, chan.wUnit), chan.byExp);
                        break;
                }
                m_columns.Add(channel);
            }
            // Sized only after the loop, once Count is final.
            m_abDiluted = new bool[Count];
        }

        /// <summary>Number of shown channels.</summary>
        public int Count { get; private set; }

        public ProtocolChannel GetChannel(int iColumn)
        {
            return m_columns[iColumn];
        }

        public bool ContainsColumn(int iColumn)
        {
            // False for columns past the end and for hidden columns.
            return iColumn < m_columns.Count && m_columns[iColumn].iIndex >= 0;
        }

        public bool IsDilutionFactorColumn(int iColumn)
        {
            return iColumn == m_iDilutionColumn;
        }

        public string GetDilutionFactor(float[] rowData)
        {
            // Call this only when a dilution column exists. The sign is dropped and at most two
            // decimals are kept: -2.5 gives "2.5", and 3.0 gives "3".
            return Math.Abs(rowData[m_iDilutionColumn]).ToString("0.##", NumberFormatInfo.InvariantInfo);
        }

        public void UpdateDilutionBools(float[] rowData)
        {
            // Without a dilution column the factor is taken as 1.0 for every channel.
            float fDilution = m_iDilutionColumn >= 0 ? rowData[m_iDilutionColumn] : 1.0f;
            foreach (ProtocolChannel channel in m_columns)
            {
                if (channel.iIndex >= 0)
                    m_abDiluted[channel.iIndex] = channel.IsValueDiluted(fDilution);
            }
        }

        public bool[] GetAreDiluted()
        {
            // Returns a copy, so callers cannot change the flags. The next UpdateDilutionBools
            // overwrites the internal array.
            return (bool[])m_abDiluted.Clone();
        }

        /// <summary>Time of row iRow: its time stamp column (seconds after the protocol's start; the average's start for mean
        /// values), else start time plus iRow cycles.</summary>
        public DateTime GetTimeStampValue(int iRowLength, IntPtr pBlock, int iRow)
        {
            // The average's start time stamp is preferred when present. Otherwise the normal time
            // stamp is used, or the cycle if there is neither.
            return GetTime(m_iStartTimeStampColumn >= 0 ? m_iStartTimeStampColumn : m_iTimeStampColumn, iRowLength, pBlock, iRow);
        }

        public DateTime GetEndTimeValue(int iRowLength, IntPtr pBlock, int iRow)
        {
            return GetTime(m_iTimeStampColumn, iRowLength, pBlock, iRow);
        }

        private DateTime GetTime(int iColumn, int iRowLength, IntPtr pBlock, int iRow)
        {
            if (iColumn < 0)
                return m_startTime + TimeSpan.FromTicks(m_cycle.Ticks * iRow);
            // Reads a 32-bit integer from a float-sized slot. The byte offset is iRow * iRowLength
            // + iColumn * 4, so a 40-byte row, column 2 and row 3 read at 128.
            return m_startTime.AddSeconds(Marshal.ReadInt32(pBlock, iRow * iRowLength + iColumn * sizeof(float)));
        }
    }
}
