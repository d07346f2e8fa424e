/*
 * Holds one measurement protocol: a table of text cells per sample, with phase, relative time and
 * six gas and device channels, plus instrument data, mean and deviation figures and a decision
 * text per channel. The figures are kept as nullable floats and exposed as strings formatted in
 * the current culture, with '-' for no value. ToXml writes the protocol as XML with invariant
 * decimal points and absolute times. FromXml reads that layout back: it rebuilds the table, maps
 * channels to columns by unit and name, turns times back into relative minutes and seconds, and
 * raises DataChanged. StartTime and StopTime are coupled, and StopTime is extended from the rows.
 */
namespace Obbera.Modul.Compliance
{
    using System;
    using System.Data;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;
    using System.Xml;

    internal class MeasureData
    {
        #region Members

        /// <summary>
        /// Supplies localized column captions, both when FromXml builds the table and when it
        /// matches channel names.
        /// </summary>
        private ResourceManager _rm;

        #endregion

        #region Ctor

        /// <summary>
        /// Data stays null until FromXml or a caller assigns it; the StopTime getter and ToXml read
        /// it, so it must be set before either is used.
        /// </summary>
        public MeasureData()
        {
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
            StartTime = DateTime.MinValue;
            StopTime = DateTime.MinValue;
            this.Data = null;
            this.Instrument = string.Empty;
            this.SerialNumber = string.Empty;
            ResetValues();
        }

        #endregion

        #region Properties

        private DateTime _startTime;
        /// <summary>
        /// Setting the start also resets the stored stop time to the same moment; the StopTime
        /// getter then moves it forward to the latest row time.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                StopTime = value;
            }
        }

        private DateTime _stopTime;
        public DateTime StopTime
        {
            get
            {
                // Scans every row, turns its 'm:ss' time into StartTime plus that many seconds,
                // and keeps the largest, so the stored value only grows. Example: StartTime
                // 10:00:00 and a row '2:35' give 155 seconds and 10:02:35. A time without exactly
                // one colon counts as StartTime, and a row that fails to cast or parse is skipped
                // by the empty catch.
                int iChannel = (int)MeasureChannel.Time;
                for (int i = 0; i < this.Data.Rows.Count; i++)
                {
                    try
                    {
                        DataRow row = this.Data.Rows[i];
                        string strCycleTime = (string)row[iChannel];
                        string[] arrTimeParts = strCycleTime.Split(':');
                        DateTime cycleTime = this.StartTime;
                        if (arrTimeParts.Length == 2)
                        {
                            int iSeconds = 60 * int.Parse(arrTimeParts[0]) + int.Parse(arrTimeParts[1]);
                            cycleTime = cycleTime.AddSeconds(iSeconds);
                        }
                        if (cycleTime > _stopTime)
                        {
                            _stopTime = cycleTime;
                        }
                    }
                    catch { }
                }
                return _stopTime;
            }
            // Private, so only the StartTime setter and FromXml's EndTime handling set the base
            // value directly.
            private set
            {
                _stopTime = value;
            }
        }

        /// <summary>
        /// Eight string columns when built by FromXml; cells hold numbers written with the current
        /// culture's decimal separator.
        /// </summary>
        public DataTable Data { get; set; }
        public string Instrument { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>
        /// Raw figures behind the string properties below; null means no value and shows as '-'.
        /// </summary>
        public float? FMeanO2 { get; set; }
        public float? FMeanCO { get; set; }
        public float? FMeanNO { get; set; }
        public float? FMeanNO2 { get; set; }
        public float? FMeanCellTemp { get; set; }
        public float? FMeanFlow { get; set; }
        public float? FDevO2 { get; set; }
        public float? FDevCO { get; set; }
        public float? FDevNO { get; set; }
        public float? FDevNO2 { get; set; }
        public float? FDevCellTemp { get; set; }
        public float? FDevFlow { get; set; }

        /// <summary>
        /// The getter formats with one decimal in the current culture, so 20.9 shows as '20.9' or
        /// '20,9'. The setter parses in the current culture, and any text that fails, such as '-',
        /// stores null, so the placeholder round-trips.
        /// </summary>
        public string MeanO2
        {
            get
            {
                return (FMeanO2.HasValue == true ? FMeanO2.Value.ToString("F1") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FMeanO2 = f;
                }
                else FMeanO2 = null;
            }
        }

        public string MeanCO
        {
            get
            {
                return (FMeanCO.HasValue == true ? FMeanCO.Value.ToString("F1") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FMeanCO = f;
                }
                else FMeanCO = null;
            }
        }

        public string MeanNO
        {
            get
            {
                return (FMeanNO.HasValue == true ? FMeanNO.Value.ToString("F1") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FMeanNO = f;
                }
                else FMeanNO = null;
            }
        }

        public string MeanNO2
        {
            get
            {
                return (FMeanNO2.HasValue == true ? FMeanNO2.Value.ToString("F1") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FMeanNO2 = f;
                }
                else FMeanNO2 = null;
            }
        }

        /// <summary>
        /// Cell temperature uses two decimals, so 72.456 shows as '72.46'.
        /// </summary>
        public string MeanCellTemp
        {
            get
            {
                return (FMeanCellTemp.HasValue == true ? FMeanCellTemp.Value.ToString("F2") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FMeanCellTemp = f;
                }
                else FMeanCellTemp = null;
            }
        }

        /// <summary>
        /// Flow uses three decimals, so 0.5 shows as '0.500'.
        /// </summary>
        public string MeanFlow
        {
            get
            {
                return (FMeanFlow.HasValue == true ? FMeanFlow.Value.ToString("F3") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FMeanFlow = f;
                }
                else FMeanFlow = null;
            }
        }

        /// <summary>
        /// The deviation properties follow the same pattern and the same precision per channel as
        /// the mean properties above.
        /// </summary>
        public string DevO2
        {
            get
            {
                return (FDevO2.HasValue == true ? FDevO2.Value.ToString("F1") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FDevO2 = f;
                }
                else FDevO2 = null;
            }
        }

        public string DevCO
        {
            get
            {
                return (FDevCO.HasValue == true ? FDevCO.Value.ToString("F1") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FDevCO = f;
                }
                else FDevCO = null;
            }
        }

        public string DevNO
        {
            get
            {
                return (FDevNO.HasValue == true ? FDevNO.Value.ToString("F1") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FDevNO = f;
                }
                else FDevNO = null;
            }
        }

        public string DevNO2
        {
            get
            {
                return (FDevNO2.HasValue == true ? FDevNO2.Value.ToString("F1") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FDevNO2 = f;
                }
                else FDevNO2 = null;
            }
        }

        public string DevCellTemp
        {
            get
            {
                return (FDevCellTemp.HasValue == true ? FDevCellTemp.Value.ToString("F2") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FDevCellTemp = f;
                }
                else FDevCellTemp = null;
            }
        }

        public string DevFlow
        {
            get
            {
                return (FDevFlow.HasValue == true ? FDevFlow.Value.ToString("F3") : "-");
            }
            set
            {
                float f;
                if (float.TryParse(value, out f) == true)
                {
                    FDevFlow = f;
                }
                else FDevFlow = null;
            }
        }

        /// <summary>
        /// Free text, written and read unchanged with no number conversion; ResetValues sets '-'.
        /// </summary>
        public string DecisionO2 { get; set; }
        public string DecisionCO { get; set; }
        public string DecisionNO { get; set; }
        public string DecisionNO2 { get; set; }
        public string DecisionCellTemp { get; set; }
        public string DecisionFlow { get; set; }

        #endregion

        #region Ereignisse

        /// <summary>
        /// Raised through DataIsChanged; FromXml raises it after every load that gets past the
        /// empty-input check.
        /// </summary>
        public event EventHandler DataChanged;

        public void DataIsChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Writes the header, figures and decisions, then, only when rows exist, one ChannelInfoN
        /// per non-time column and one MN element per row. It reads StopTime, so Data must be set,
        /// and the written end time reflects the rows.
        /// </summary>
        public string ToXml()
        {
            int iTimeIdx = (int)MeasureChannel.Time;
            StringWriter sw = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(sw);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            writer.WriteStartElement("MeasProtocol");

            // Header
            int iValues = this.Data.Rows.Count;
            writer.WriteElementString("Instrument", this.Instrument);
            writer.WriteElementString("SerialNumber", this.SerialNumber);
            // The phase column is counted here and listed as a ChannelInfo, which matches FromXml
            // reading Ch1 as the phase.
            writer.WriteElementString("Channels", (this.Data.Columns.Count - 1).ToString()); // - Time channel
            writer.WriteElementString("Values", iValues.ToString());
            writer.WriteElementString("Cycle", "1000");
            writer.WriteElementString("StartTime", this.StartTime.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));
            writer.WriteElementString("EndTime", this.StopTime.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));

            // Figures go out with the invariant decimal point; '-' has no separator and passes
            // through unchanged.
            writer.WriteElementString("MeanO2", InternationalNumber(this.MeanO2));
            writer.WriteElementString("MeanCO", InternationalNumber(this.MeanCO));
            writer.WriteElementString("MeanNO", InternationalNumber(this.MeanNO));
            writer.WriteElementString("MeanNO2", InternationalNumber(this.MeanNO2));
            writer.WriteElementString("MeanCellTemp", InternationalNumber(this.MeanCellTemp));
            writer.WriteElementString("MeanFlow", InternationalNumber(this.MeanFlow));

            writer.WriteElementString("DevO2", InternationalNumber(this.DevO2));
            writer.WriteElementString("DevCO", InternationalNumber(this.DevCO));
            writer.WriteElementString("DevNO", InternationalNumber(this.DevNO));
            writer.WriteElementString("DevNO2", InternationalNumber(this.DevNO2));
            writer.WriteElementString("DevCellTemp", InternationalNumber(this.DevCellTemp));
            writer.WriteElementString("DevFlow", InternationalNumber(this.DevFlow));

            writer.WriteElementString("DecisionO2", this.DecisionO2);
            writer.WriteElementString("DecisionCO", this.DecisionCO);
            writer.WriteElementString("DecisionNO", this.DecisionNO);
            writer.WriteElementString("DecisionNO2", this.DecisionNO2);
            writer.WriteElementString("DecisionCellTemp", this.DecisionCellTemp);
            writer.WriteElementString("DecisionFlow", this.DecisionFlow);

            // Channel info
            if (iValues > 0)
            {
                // Each channel's precision is taken from the first row only.
                DataRow row = this.Data.Rows[0];
                int iCurChannel = 1;
                for (int i = 0; i < this.Data.Columns.Count; i++)
                {
                    if (i != iTimeIdx)
                    {
                        int iDigits = 0;
                        string strVal = row[i] as string ?? string.Empty;
                        int iPos = strVal.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        if (iPos >= 0)
                        {
                            // Gives minus the number of digits after the separator: '20.95' has
                            // length 5 and the separator at 2, so 2 - 5 + 1 = -2 and Precision is
                            // 10^-2 = 0.01. A value without a separator gives 10^0 = 1.
                            iDigits = iPos - strVal.Length + 1;
                        }
                        writer.WriteStartElement("ChannelInfo" + iCurChannel.ToString());
                        // The caption holds unit and name together, such as '% O2'; FromXml joins
                        // Unit and Name and trims, so a caption with no Name element still
                        // matches.
                        writer.WriteElementString("Unit", this.Data.Columns[i].Caption);
                        writer.WriteElementString("Precision", Math.Pow(10, iDigits).ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                        writer.WriteEndElement();
                        iCurChannel++;
                    }
                }

                // write measured values
                for (int i = 0; i < iValues; i++)
                {
                    DataRow iRow = this.Data.Rows[i];
                    // Turns the row's relative 'm:ss' back into an absolute time, the same way the
                    // StopTime getter does: '2:35' with start 10:00:00 writes 10:02:35.
                    string strCycleTime = (string)iRow[iTimeIdx];
                    string[] arrTimeParts = strCycleTime.Split(':');
                    DateTime cycleTime = this.StartTime;
                    if (arrTimeParts.Length == 2)
                    {
                        int iSeconds = 60 * int.Parse(arrTimeParts[0]) + int.Parse(arrTimeParts[1]);
                        cycleTime = cycleTime.AddSeconds(iSeconds);
                    }
                    writer.WriteStartElement("M" + (i + 1).ToString());
                    writer.WriteElementString("Time", cycleTime.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));
                    iCurChannel = 1;
                    // Channel numbers are counted apart from column indexes, so skipping the time
                    // column leaves Ch1, Ch2 and onward without a gap.
                    for (int j = 0; j < iRow.ItemArray.Length; j++)
                    {
                        if (j != iTimeIdx)
                        {
                            string strLocalVal = iRow[j] as string ?? string.Empty;
                            strLocalVal = strLocalVal.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
                            writer.WriteElementString("Ch" + iCurChannel.ToString(), strLocalVal);
                            iCurChannel++;
                        }
                    }
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
            // Closing the writer flushes the remaining output into sw before its text is read.
            writer.Close();
            string strXml = sw.ToString();
            sw.Close();

            return strXml;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// '-' matches what the string getters show for null.
        /// </summary>
        private void ResetValues()
        {
            this.FMeanO2 = null;
            this.FMeanCO = null;
            this.FMeanNO = null;
            this.FMeanNO2 = null;
            this.FMeanCellTemp = null;
            this.FMeanFlow = null;
            this.FDevO2 = null;
            this.FDevCO = null;
            this.FDevNO = null;
            this.FDevNO2 = null;
            this.FDevCellTemp = null;
            this.FDevFlow = null;
            this.DecisionO2 = "-";
            this.DecisionCO = "-";
            this.DecisionNO = "-";
            this.DecisionNO2 = "-";
            this.DecisionCellTemp = "-";
            this.DecisionFlow = "-";
        }

        /// <summary>
        /// Swaps the invariant decimal point for the current culture's separator, so '20.9' becomes
        /// '20,9' where the separator is a comma; it changes nothing when both are the same.
        /// </summary>
        private string LocalizedNumber(string strInternational)
        {
            return strInternational.Replace(System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator, System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
        }

        /// <summary>
        /// Inverse of LocalizedNumber, used on the way out in ToXml.
        /// </summary>
        private string InternationalNumber(string strLocalized)
        {
            return strLocalized.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
        }

        /// <summary>
        /// Replaces the whole content with what the XML holds. Reading is a flat scan: each text
        /// node is kept in strValue and consumed by the end tag that names it, so nesting is not
        /// checked and only element names matter. Channels and rows must be numbered consecutively
        /// from 1, because only the next expected ChannelInfoN, MN and ChN names are matched.
        /// </summary>
        public void FromXml(string strXml)
        {
            ResetValues();

            // The column order fixes the indexes used further down: 2 O2, 3 CO, 4 NO, 5 NO2, 6
            // cell temperature, 7 flow.
            this.Data = new DataTable("MeasureData");
            this.Data.Columns.Add(SydaTia.Localize.GetText(this._rm, "Column.Phase.Text"), typeof(string));
            this.Data.Columns.Add(SydaTia.Localize.GetText(this._rm, "Column.Time.Text"), typeof(string));
            this.Data.Columns.Add("% O2", typeof(string));
            this.Data.Columns.Add("ppm CO", typeof(string));
            this.Data.Columns.Add("ppm NO", typeof(string));
            this.Data.Columns.Add("ppm NO2", typeof(string));
            this.Data.Columns.Add("°F " + SydaTia.Localize.GetText(this._rm, "Column.CellTemp.Text"), typeof(string));
            this.Data.Columns.Add("l/min " + SydaTia.Localize.GetText(this._rm, "Column.Flow.Text"), typeof(string));

            // -1 never equals a channel number, so a channel absent from the XML maps to no
            // column.
            int iO2 = -1;
            int iCO = -1;
            int iNO = -1;
            int iNO2 = -1;
            int iCellTemp = -1;
            int iFlow = -1;

            this.Instrument = string.Empty;
            this.SerialNumber = string.Empty;

            // Empty input leaves an empty table and returns before DataChanged is raised.
            if (strXml.Length == 0)
                return;

            string channelInfo = "ChannelInfo1";
            int iChannel = 1;
            string strValue = string.Empty;
            string curMeasure = "M1";
            string curCh = string.Empty;
            string strName = string.Empty;
            string strUnit = string.Empty;
            DataRow curRow = null;
            int iCurColumn = 1;

            int curMeasureId = 1;

            StringReader sr = new StringReader(strXml);
            try
            {
                XmlTextReader reader = new XmlTextReader(sr);
                // Keeps the reader from loading external resources such as a DTD while parsing.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // Node is an element.

                            // A new row is started only at the expected MN element, and it is
                            // added to the table at the matching end tag.
                            if (reader.Name.Equals(curMeasure))
                            {
                                curRow = this.Data.NewRow();
                                iCurColumn = 1;
                                curCh = "Ch1";
                            }
                            break;
                        case XmlNodeType.EndElement: // Node is an end element

                            if (reader.Name.Equals("Time"))
                            {
                                // Turns the absolute time into 'm:ss' relative to StartTime, which
                                // the header must have supplied earlier. Two seconds are added and
                                // the seconds are rounded down to a multiple of 5: with start
                                // 10:00:00, time 10:02:33 gives 2:35 and '2:35', and 10:02:37
                                // gives 2:39 and also '2:35'. Minutes is the minutes component of
                                // the span, so whole hours do not appear.
                                DateTime cycleTime = DateTime.Parse(strValue, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                                TimeSpan relativeTime = cycleTime.AddSeconds(2) - this.StartTime;
                                int seconds = 5 * (relativeTime.Seconds / 5);
                                curRow[(int)MeasureChannel.Time] = relativeTime.Minutes.ToString() + ":" + seconds.ToString().PadLeft(2, '0');
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("Name"))
                            {
                                strName = strValue;
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("Unit"))
                            {
                                strUnit = strValue;
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("StartTime"))
                            {
                                // Goes through the StartTime setter, which also resets the stop
                                // time; EndTime, read after it, then sets the stop time directly.
                                this.StartTime = DateTime.Parse(strValue, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("EndTime"))
                            {
                                this.StopTime = DateTime.Parse(strValue, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("Instrument"))
                            {
                                this.Instrument = strValue;
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("SerialNumber"))
                            {
                                this.SerialNumber = strValue;
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("MeanO2"))
                            {
                                // Turns the invariant point into the current separator, so the
                                // property setter, which parses in the current culture, accepts
                                // it; '-' fails to parse and stores null.
                                this.MeanO2 = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("MeanCO"))
                            {
                                this.MeanCO = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("MeanNO"))
                            {
                                this.MeanNO = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("MeanNO2"))
                            {
                                this.MeanNO2 = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("MeanCellTemp"))
                            {
                                this.MeanCellTemp = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("MeanFlow"))
                            {
                                this.MeanFlow = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }

                            if (reader.Name.Equals("DevO2"))
                            {
                                this.DevO2 = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DevCO"))
                            {
                                this.DevCO = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DevNO"))
                            {
                                this.DevNO = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DevNO2"))
                            {
                                this.DevNO2 = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DevCellTemp"))
                            {
                                this.DevCellTemp = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DevFlow"))
                            {
                                this.DevFlow = LocalizedNumber(strValue);
                                strValue = string.Empty;
                            }

                            if (reader.Name.Equals("DecisionO2"))
                            {
                                // Decisions are stored as read.
                                this.DecisionO2 = strValue;
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DecisionCO"))
                            {
                                this.DecisionCO = strValue;
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DecisionNO"))
                            {
                                this.DecisionNO = strValue;
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DecisionNO2"))
                            {
                                this.DecisionNO2 = strValue;
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DecisionCellTemp"))
                            {
                                this.DecisionCellTemp = strValue;
                                strValue = string.Empty;
                            }
                            if (reader.Name.Equals("DecisionFlow"))
                            {
                                this.DecisionFlow = strValue;
                                strValue = string.Empty;
                            }

                            // At the end of the expected ChannelInfoN, the joined unit and name
                            // decide which column this channel number feeds. Example: Unit 'ppm'
                            // and Name 'CO' in ChannelInfo3 give 'ppm CO', so iCO = 3 and each
                            // row's Ch3 goes to the CO column.
                            if (reader.Name.Equals(channelInfo))
                            {
                                string strTmp = (strUnit + " " + strName).Trim();
                                if (strTmp.Equals("% O2"))
                                {
                                    iO2 = iChannel;
                                }
                                if (strTmp.Equals("ppm CO"))
                                {
                                    iCO = iChannel;
                                }
                                if (strTmp.Equals("ppm NO"))
                                {
                                    iNO = iChannel;
                                }
                                if (strTmp.Equals("ppm NO2"))
                                {
                                    iNO2 = iChannel;
                                }
                                // Several captions map to the cell-temperature column; if more
                                // than one channel matches, the last one read wins. The flow
                                // checks below work the same way.
                                if (strTmp.Equals("°F CellTemp"))
                                {
                                    iCellTemp = iChannel;
                                }
                                if (strTmp.Equals("°F GT"))
                                {
                                    iCellTemp = iChannel;
                                }
                                if (strTmp.Equals("°F Tinst."))
                                {
                                    iCellTemp = iChannel;
                                }
                                if (strTmp.Equals("°F " + SydaTia.Localize.GetText(this._rm, "Column.CellTemp.Text")))
                                {
                                    iCellTemp = iChannel;
                                }
                                if (strTmp.Equals("l/min Flow"))
                                {
                                    iFlow = iChannel;
                                }
                                if (strTmp.Equals("l/min Pump"))
                                {
                                    iFlow = iChannel;
                                }
                                if (strTmp.Equals("l/min " + SydaTia.Localize.GetText(this._rm, "Column.Flow.Text")))
                                {
                                    iFlow = iChannel;
                                }
                                // Clears unit and name so the next channel does not inherit them,
                                // then moves on to the next expected ChannelInfo name.
                                strName = string.Empty;
                                strUnit = string.Empty;
                                iChannel++;
                                channelInfo = "ChannelInfo" + iChannel.ToString();
                            }

                            // Closing MN stores the row and sets the next expected name, M(N+1).
                            if (reader.Name.Equals(curMeasure))
                            {
                                this.Data.Rows.Add(curRow);
                                curMeasureId++;
                                curMeasure = "M" + curMeasureId.ToString();
                            }
                            else if (reader.Name.Equals(curCh))
                            {
                                // Ch1 goes to the phase column, whatever its ChannelInfo says.
                                if (iCurColumn == 1)
                                {
                                    curRow[(int)MeasureChannel.Phase] = strValue;
                                }
                                else
                                {
                                    // Compares the channel number with the indexes found in the
                                    // ChannelInfo blocks; a channel that matches none leaves iCol
                                    // at -1, and its value is dropped.
                                    int iCol = -1;
                                    if (iCurColumn == iO2)
                                    {
                                        iCol = 2;
                                    }
                                    if (iCurColumn == iCO)
                                    {
                                        iCol = 3;
                                    }
                                    if (iCurColumn == iNO)
                                    {
                                        iCol = 4;
                                    }
                                    if (iCurColumn == iNO2)
                                    {
                                        iCol = 5;
                                    }
                                    if (iCurColumn == iCellTemp)
                                    {
                                        iCol = 6;
                                    }
                                    if (iCurColumn == iFlow)
                                    {
                                        iCol = 7;
                                    }
                                    if (iCol > 0)
                                    {
                                        // Values arrive with the invariant point and are stored
                                        // with the current separator, as the rest of the class
                                        // expects.
                                        curRow[iCol] = strValue.Replace(System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator, System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                                    }
                                }
                                // Advances to the next expected Ch name for this row.
                                iCurColumn++;
                                curCh = "Ch" + iCurColumn.ToString();
                                strValue = string.Empty;
                            }
                            break;

                        case XmlNodeType.Text: //Display the text in each element.
                            // Keeps only the latest text; end tags without a handler, such as
                            // Channels or Precision, leave it for the next text node to overwrite.
                            strValue = reader.Value;
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }
                // close reader
                reader.Close();
            }
            catch (Exception e)
            {
                // Any read or parse error is shown in a message box; rows and values read up to
                // that point stay in place.
                MessageBox.Show(e.Message, "MeasureData::FromXml");
            }
            // Raised whether or not reading succeeded.
            DataIsChanged();
        }

        #endregion        
    }

}
