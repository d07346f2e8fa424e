/*
 * Collects a measurement protocol piece by piece and renders it as MeasProtocol XML. m_rowWriter
 * writes each row at once into a separate buffer, numbered M1, M2, … with channels Ch1, Ch2, ….
 * FinalizeString then writes the instrument, header entries, counts, times and one ChannelInfoN
 * per channel, and splices the buffered rows in as raw text. Float rows take their decimals from
 * the channels added so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ElnoRex
{
    /// <summary>Builds a measurement protocol in the MeasProtocol XML form that the database modules read.</summary>
    public class XmlProtocol
    {
        private readonly string m_strInstrument;
        private readonly DateTime m_startTime;
        private readonly DateTime m_endTime;
        private readonly IDictionary<string, string> m_header;
        /// <summary>
        /// Per channel: name, unit and precision text, at the index of its Ch number minus one.
        /// </summary>
        private readonly List<string[]> m_channels = new List<string[]>();
        private readonly List<int> m_exponents = new List<int>();
        /// <summary>
        /// Holds the row elements as an XML fragment with no declaration; FinalizeString copies it
        /// into the document.
        /// </summary>
        private readonly StringWriter m_rows = new StringWriter();
        private readonly XmlTextWriter m_rowWriter;
        /// <summary>
        /// Number of rows started; it names the next row element and fills the Values count.
        /// </summary>
        private int m_iRows;

        public XmlProtocol(string strInstrument, DateTime startTime, DateTime endTime, IDictionary<string, string> header)
        {
            m_strInstrument = strInstrument;
            m_startTime = startTime;
            m_endTime = endTime;
            m_header = header ?? new Dictionary<string, string>();
            m_rowWriter = new XmlTextWriter(m_rows);
            m_rowWriter.Formatting = Formatting.Indented;
        }

        public int ChannelCount
        {
            get { return m_channels.Count; }
        }

        /// <summary>Adds a channel; iExponent is the decimal exponent of its precision (-1 = 0.1).</summary>
        public void AddChannel(string strName, string strUnit, int iExponent)
        {
            // The precision is stored as text: exponent -1 gives "0.1", exponent 2 gives "100".
            m_channels.Add(new string[] { strName, strUnit, Math.Pow(10, iExponent).ToString(NumberFormatInfo.InvariantInfo) });
            m_exponents.Add(iExponent);
        }

        public void AddValues(DateTime time, float[] afValues)
        {
            string[] astrValues = new string[afValues.Length];
            for (int i = 0; i < afValues.Length; i++)
            {
                // Decimals come from the channel's exponent and are never negative: exponent -2
                // gives 2 decimals, so 3.14159 prints "3.14"; exponent 1 gives 0; a value without
                // a channel gets 2.
                int iDecimals = i < m_exponents.Count ? Math.Max(0, -m_exponents[i]) : 2;
                astrValues[i] = afValues[i].ToString("F" + iDecimals, NumberFormatInfo.InvariantInfo);
            }
            AddValues(time, astrValues, null);
        }

        public void AddValues(DateTime time, string[] astrValues, bool[] abDiluted)
        {
            // StartRow opens the row element and WriteValues closes it, so the two always run as a
            // pair.
            StartRow(time);
            WriteValues(astrValues, abDiluted);
        }

        /// <summary>Adds one mean value row (number iMean) over startTime..endTime.</summary>
        public void AddValuesMean(DateTime endTime, DateTime startTime, int iMean, string[] astrValues, bool[] abDiluted)
        {
            StartRow(startTime);
            // Mean rows carry the start time as Time, plus EndTime and the mean number.
            m_rowWriter.WriteElementString("EndTime", endTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
            m_rowWriter.WriteElementString("Mean", iMean.ToString());
            WriteValues(astrValues, abDiluted);
        }

        private void StartRow(DateTime time)
        {
            // The counter goes up first, so the first row is M1.
            m_iRows++;
            m_rowWriter.WriteStartElement("M" + m_iRows);
            m_rowWriter.WriteElementString("Time", time.ToString("G", DateTimeFormatInfo.InvariantInfo));
        }

        private void WriteValues(string[] astrValues, bool[] abDiluted)
        {
            for (int i = 0; i < astrValues.Length; i++)
            {
                m_rowWriter.WriteStartElement("Ch" + (i + 1));
                // Only true entries get Diluted="1"; a short or null array leaves the rest
                // unmarked.
                if (abDiluted != null && i < abDiluted.Length && abDiluted[i])
                    m_rowWriter.WriteAttributeString("Diluted", "1");
                // A null value becomes an empty element.
                m_rowWriter.WriteString(astrValues[i] ?? string.Empty);
                m_rowWriter.WriteEndElement();
            }
            m_rowWriter.WriteEndElement();
        }

        /// <summary>The whole protocol: instrument, header entries, channel infos and value rows.</summary>
        public string FinalizeString()
        {
            StringWriter strBuf = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(strBuf);
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("MeasProtocol");
            xmlWriter.WriteElementString("Instrument", m_strInstrument);
            foreach (KeyValuePair<string, string> entry in m_header)
                xmlWriter.WriteElementString(entry.Key, entry.Value);
            // Header entries named Channels or Values take the place of the counted ones.
            if (!m_header.ContainsKey("Channels"))
                xmlWriter.WriteElementString("Channels", m_channels.Count.ToString());
            if (!m_header.ContainsKey("Values"))
                xmlWriter.WriteElementString("Values", m_iRows.ToString());
            xmlWriter.WriteElementString("StartTime", m_startTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
            xmlWriter.WriteElementString("EndTime", m_endTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
            for (int i = 0; i < m_channels.Count; i++)
            {
                xmlWriter.WriteStartElement("ChannelInfo" + (i + 1));
                xmlWriter.WriteElementString("Unit", m_channels[i][1]);
                xmlWriter.WriteElementString("Name", m_channels[i][0]);
                xmlWriter.WriteElementString("Precision", m_channels[i][2]);
                xmlWriter.WriteEndElement();
            }
            // Flushing makes all rows written so far reach the buffer before it is read.
            m_rowWriter.Flush();
            // WriteRaw inserts the fragment unchecked and unescaped inside MeasProtocol.
            xmlWriter.WriteRaw(m_rows.ToString());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
            return strBuf.ToString();
        }
    }
}
