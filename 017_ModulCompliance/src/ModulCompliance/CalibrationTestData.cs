/*
 * Holds the inputs and results of a calibration check for four gases (O2, CO, NO, NO2), together
 * with a measurement table and the calibration and measurement settings, and converts them to and
 * from a protocol XML string. The check data is zero, span and interference values plus gas names.
 * The constructor builds each settings object from its XML string or falls back to a default
 * instance, and records which happened in two flags. ToXml writes the header, every set value and
 * name, unit and precision per channel, and one element per table row with a time computed from
 * StartTime. FromXml clears every value and name, then fills them and the header fields from the
 * matching elements.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Values are nullable and names default to empty so that ToXml can leave out anything not yet
    /// set instead of writing zero or an empty element.
    /// </summary>
    class CalibrationTestData
    {
        /// <summary>
        /// Set once in the constructor and never replaced; the read-only properties below hand out
        /// these same instances.
        /// </summary>
        CalibrationSettings _calibrationSettings;
        MeasureData _measureData;
        MeasurementSettings _meaurementSettings;

        /// <summary>
        /// Each settings object comes from its XML string when the string is not blank and
        /// deserializes to a non-null object; otherwise a default instance is used and the matching
        /// FromConfig flag is cleared. For example, a whitespace-only calibrationSettingXml skips
        /// deserialization and yields a default CalibrationSettings with
        /// IsCalibrationSettingsFromConfig false.
        /// </summary>
        public CalibrationTestData(TestMethod methode, string calibrationSettingXml, string measurementSettingXml)
        {
            // Both flags start true and are only cleared on the fallback paths below.
            IsCalibrationSettingsFromConfig = true;
            IsMeasurementSettingsFromConfig = true;
            // Names start empty so ToXml omits them until a value is assigned; the interference
            // names are not set here and stay null, which ToXml treats the same as empty.
            ZeroTestCalibrationGasNameO2 = String.Empty;
            ZeroTestCalibrationGasNameCO = String.Empty;
            ZeroTestCalibrationGasNameNO = String.Empty;
            ZeroTestCalibrationGasNameNO2 = String.Empty;
            SpanTestCalibrationGasNameO2 = String.Empty;
            SpanTestCalibrationGasNameCO = String.Empty;
            SpanTestCalibrationGasNameNO = String.Empty;
            SpanTestCalibrationGasNameNO2 = String.Empty;
            _calibrationSettings = null;
            _meaurementSettings = null;
            if (!string.IsNullOrWhiteSpace(calibrationSettingXml))
            {
                _calibrationSettings = CalibrationSettings.DeserializeXml(calibrationSettingXml);
            }
            // Also reached when DeserializeXml returns null for non-blank text, so the field is
            // never null after this block.
            if(_calibrationSettings == null)
            {
                _calibrationSettings = new CalibrationSettings();
                IsCalibrationSettingsFromConfig = false;
            }
            _measureData = new MeasureData();
            if (!string.IsNullOrWhiteSpace(measurementSettingXml))
            {
                _meaurementSettings = MeasurementSettings.DeserializeXml(measurementSettingXml);
            }
            if (_meaurementSettings == null)
            {
                _meaurementSettings = new MeasurementSettings();
                IsMeasurementSettingsFromConfig = false;
            }
            // Runs on whichever object was chosen, deserialized or default, so both paths end with
            // the same initialization.
            _calibrationSettings.SetAllKeys();
            _meaurementSettings.InitializeKeyMinMax();
        }

        public MeasurementSettings MeasurementSettings
        { 
            get
            {
                return _meaurementSettings; 
            }
        }

        /// <summary>
        /// Public setters let callers overwrite what the constructor derived.
        /// </summary>
        public bool IsCalibrationSettingsFromConfig { get; set; }
        public bool IsMeasurementSettingsFromConfig { get; set; }

        public bool HasManualInput { get; set; }

        public MeasureData MeasureData
        {
            get
            {
                return _measureData;
            }
        }

        public CalibrationSettings CalibrationSettings
        {
            get
            {
                return _calibrationSettings;
            }
        }

        /// <summary>
        /// Null means not set: ToXml skips null values and FromXml resets all of them to null
        /// before reading.
        /// </summary>
        public float? ZeroTestCalibrationGasO2 { get; set; }
        public float? ZeroTestCalibrationGasCO { get; set; }
        public float? ZeroTestCalibrationGasNO { get; set; }
        public float? ZeroTestCalibrationGasNO2 { get; set; }

        public float? SpanTestCalibrationGasO2 { get; set; }
        public float? SpanTestCalibrationGasCO { get; set; }
        public float? SpanTestCalibrationGasNO { get; set; }
        public float? SpanTestCalibrationGasNO2 { get; set; }

        public float? ZeroTestMeasuredO2 { get; set; }
        public float? ZeroTestMeasuredCO { get; set; }
        public float? ZeroTestMeasuredNO { get; set; }
        public float? ZeroTestMeasuredNO2 { get; set; }

        public float? SpanTestMeasuredO2 { get; set; }
        public float? SpanTestMeasuredCO { get; set; }
        public float? SpanTestMeasuredNO { get; set; }
        public float? SpanTestMeasuredNO2 { get; set; }

        public float? InterferenceTestMeasuredO2 { get; set; }
        public float? InterferenceTestMeasuredCO { get; set; }
        public float? InterferenceTestMeasuredNO { get; set; }
        public float? InterferenceTestMeasuredNO2 { get; set; }

        public string ZeroTestCalibrationGasNameO2 { get; set; }
        public string ZeroTestCalibrationGasNameCO { get; set; }
        public string ZeroTestCalibrationGasNameNO { get; set; }
        public string ZeroTestCalibrationGasNameNO2 { get; set; }

        public string SpanTestCalibrationGasNameO2 { get; set; }
        public string SpanTestCalibrationGasNameCO { get; set; }
        public string SpanTestCalibrationGasNameNO { get; set; }
        public string SpanTestCalibrationGasNameNO2 { get; set; }

        public string InterferenceTestCalibrationGasNameO2 { get; set; }
        public string InterferenceTestCalibrationGasNameCO { get; set; }
        public string InterferenceTestCalibrationGasNameNO { get; set; }
        public string InterferenceTestCalibrationGasNameNO2 { get; set; }
        

        /// <summary>
        /// Builds the protocol as an indented XML string in memory. The elements are written in
        /// this order: header, zero and span gas values and names, interference names, measured
        /// zero, span and interference values, and then the ChannelInfo blocks and M rows. Table
        /// cells are cast to string, so every cell must hold a string or the casts throw
        /// InvalidCastException.
        /// </summary>
        public string ToXml()
        {
            // Index of the table column that holds the relative time; it is left out of the
            // channels and used only to compute each row's Time element.
            int timeColumn = 1;

            StringWriter stringwriter = new System.IO.StringWriter();

            XmlTextWriter xw = new XmlTextWriter(stringwriter);
            xw.Formatting = Formatting.Indented;
            xw.WriteStartDocument();
            xw.WriteStartElement("MeasProtocol"); //Stammknoten für xml Datei

            int valueCount = this.MeasureData.Data.Rows.Count;
            xw.WriteElementString("Instrument", this.MeasureData.Instrument);
            xw.WriteElementString("SerialNumber", this.MeasureData.SerialNumber);
            // The time column is not a channel, so 5 table columns give Channels 4.
            xw.WriteElementString("Channels", (this.MeasureData.Data.Columns.Count - 1).ToString());
            xw.WriteElementString("Values", valueCount.ToString());
            // Written as a fixed value, not taken from the data.
            xw.WriteElementString("Cycle", "1000");
            // Dates use the invariant culture so that FromXml, which parses StartTime with the
            // same culture, reads it back regardless of the machine's locale.
            xw.WriteElementString("StartTime", this.MeasureData.StartTime.ToString("G", DateTimeFormatInfo.InvariantInfo));
            xw.WriteElementString("EndTime", this.MeasureData.StopTime.ToString("G", DateTimeFormatInfo.InvariantInfo));

            // O2 values get two decimals and CO, NO and NO2 get one, always with a period
            // separator: O2 20.9 gives "20.90", CO 12.34 gives "12.3".
            if (ZeroTestCalibrationGasO2 != null) xw.WriteElementString("ZeroTestCalibrationGasO2", ZeroTestCalibrationGasO2.Value.ToString("F2", NumberFormatInfo.InvariantInfo));
            if (ZeroTestCalibrationGasCO != null) xw.WriteElementString("ZeroTestCalibrationGasCO", ZeroTestCalibrationGasCO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (ZeroTestCalibrationGasNO != null) xw.WriteElementString("ZeroTestCalibrationGasNO", ZeroTestCalibrationGasNO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (ZeroTestCalibrationGasNO2 != null) xw.WriteElementString("ZeroTestCalibrationGasNO2", ZeroTestCalibrationGasNO2.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            // A name is written only when it is non-empty; null counts as empty.
            if (!string.IsNullOrEmpty(ZeroTestCalibrationGasNameO2)) xw.WriteElementString("ZeroTestCalibrationGasNameO2", ZeroTestCalibrationGasNameO2);
            if (!string.IsNullOrEmpty(ZeroTestCalibrationGasNameCO)) xw.WriteElementString("ZeroTestCalibrationGasNameCO", ZeroTestCalibrationGasNameCO);
            if (!string.IsNullOrEmpty(ZeroTestCalibrationGasNameNO)) xw.WriteElementString("ZeroTestCalibrationGasNameNO", ZeroTestCalibrationGasNameNO);
            if (!string.IsNullOrEmpty(ZeroTestCalibrationGasNameNO2)) xw.WriteElementString("ZeroTestCalibrationGasNameNO2", ZeroTestCalibrationGasNameNO2);

            if (SpanTestCalibrationGasO2 != null) xw.WriteElementString("SpanTestCalibrationGasO2", SpanTestCalibrationGasO2.Value.ToString("F2", NumberFormatInfo.InvariantInfo));
            if (SpanTestCalibrationGasCO != null) xw.WriteElementString("SpanTestCalibrationGasCO", SpanTestCalibrationGasCO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (SpanTestCalibrationGasNO != null) xw.WriteElementString("SpanTestCalibrationGasNO", SpanTestCalibrationGasNO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (SpanTestCalibrationGasNO2 != null) xw.WriteElementString("SpanTestCalibrationGasNO2", SpanTestCalibrationGasNO2.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (!string.IsNullOrEmpty(SpanTestCalibrationGasNameO2)) xw.WriteElementString("SpanTestCalibrationGasNameO2", SpanTestCalibrationGasNameO2);
            if (!string.IsNullOrEmpty(SpanTestCalibrationGasNameCO)) xw.WriteElementString("SpanTestCalibrationGasNameCO", SpanTestCalibrationGasNameCO);
            if (!string.IsNullOrEmpty(SpanTestCalibrationGasNameNO)) xw.WriteElementString("SpanTestCalibrationGasNameNO", SpanTestCalibrationGasNameNO);
            if (!string.IsNullOrEmpty(SpanTestCalibrationGasNameNO2)) xw.WriteElementString("SpanTestCalibrationGasNameNO2", SpanTestCalibrationGasNameNO2);

            // Interference tests have names and measured values here but no calibration gas
            // values.
            if (!string.IsNullOrEmpty(InterferenceTestCalibrationGasNameO2)) xw.WriteElementString("InterferenceTestCalibrationGasNameO2", InterferenceTestCalibrationGasNameO2);
            if (!string.IsNullOrEmpty(InterferenceTestCalibrationGasNameCO)) xw.WriteElementString("InterferenceTestCalibrationGasNameCO", InterferenceTestCalibrationGasNameCO);
            if (!string.IsNullOrEmpty(InterferenceTestCalibrationGasNameNO)) xw.WriteElementString("InterferenceTestCalibrationGasNameNO", InterferenceTestCalibrationGasNameNO);
            if (!string.IsNullOrEmpty(InterferenceTestCalibrationGasNameNO2)) xw.WriteElementString("InterferenceTestCalibrationGasNameNO2", InterferenceTestCalibrationGasNameNO2);

            // Measured values follow the same decimals rule as the calibration gas values.
            if (ZeroTestMeasuredO2 != null) xw.WriteElementString("ZeroTestMeasuredO2", ZeroTestMeasuredO2.Value.ToString("F2", NumberFormatInfo.InvariantInfo));
            if (ZeroTestMeasuredCO != null) xw.WriteElementString("ZeroTestMeasuredCO", ZeroTestMeasuredCO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (ZeroTestMeasuredNO != null) xw.WriteElementString("ZeroTestMeasuredNO", ZeroTestMeasuredNO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (ZeroTestMeasuredNO2 != null) xw.WriteElementString("ZeroTestMeasuredNO2", ZeroTestMeasuredNO2.Value.ToString("F1", NumberFormatInfo.InvariantInfo));

            if (SpanTestMeasuredO2 != null) xw.WriteElementString("SpanTestMeasuredO2", SpanTestMeasuredO2.Value.ToString("F2", NumberFormatInfo.InvariantInfo));
            if (SpanTestMeasuredCO != null) xw.WriteElementString("SpanTestMeasuredCO", SpanTestMeasuredCO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (SpanTestMeasuredNO != null) xw.WriteElementString("SpanTestMeasuredNO", SpanTestMeasuredNO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (SpanTestMeasuredNO2 != null) xw.WriteElementString("SpanTestMeasuredNO2", SpanTestMeasuredNO2.Value.ToString("F1", NumberFormatInfo.InvariantInfo));

            if (InterferenceTestMeasuredO2 != null) xw.WriteElementString("InterferenceTestMeasuredO2", InterferenceTestMeasuredO2.Value.ToString("F2", NumberFormatInfo.InvariantInfo));
            if (InterferenceTestMeasuredCO != null) xw.WriteElementString("InterferenceTestMeasuredCO", InterferenceTestMeasuredCO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (InterferenceTestMeasuredNO != null) xw.WriteElementString("InterferenceTestMeasuredNO", InterferenceTestMeasuredNO.Value.ToString("F1", NumberFormatInfo.InvariantInfo));
            if (InterferenceTestMeasuredNO2 != null) xw.WriteElementString("InterferenceTestMeasuredNO2", InterferenceTestMeasuredNO2.Value.ToString("F1", NumberFormatInfo.InvariantInfo));

            // Channel counter that skips the time column, so ChannelInfo and Ch numbers stay
            // aligned: with time at column 1, column 0 is channel 1 and column 2 is channel 2.
            int i = 1;
            // An empty table produces neither ChannelInfo nor M elements, because precision is
            // read from the first row.
            if (valueCount > 0)
            {
                DataRow firstRow = this.MeasureData.Data.Rows[0];
                for (int c = 0; c < this.MeasureData.Data.Columns.Count; c++)
                {
                    //Zeitpunkt soll nicht mehr exportiert werden
                    if (c != timeColumn)
                    {
                        int precision = 0;
                        // Precision is taken only from the first row's text and applies to the
                        // whole channel.
                        string v = (string)firstRow[c];

                        // Looks for the current culture's separator, the same one the row loop
                        // later replaces.
                        int swe = v.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        if (swe >= 0)
                            precision = swe - v.Length + 1;
                        xw.WriteStartElement("ChannelInfo" + i.ToString());
                        // The column caption is written as the unit.
                        xw.WriteElementString("Unit", this.MeasureData.Data.Columns[c].Caption);
                        xw.WriteElementString("Precision", Math.Pow(10, precision).ToString(NumberFormatInfo.InvariantInfo));
                        xw.WriteEndElement();
                        i++;
                    }
                }

                // One M element per row, numbered from M1.
                for (int r = 0; r < valueCount; r++)
                {
                    DataRow row = this.MeasureData.Data.Rows[r];
                    string measuretime = (string)row[timeColumn];
                    // Relative time is read as minutes:seconds, so "2:05" gives 60*2+5 = 125
                    // seconds after StartTime. Text with any other number of parts leaves Time at
                    // StartTime, and non-numeric parts make int.Parse throw.
                    string[] timeArray = measuretime.Split(new Char[] { ':' });
                    DateTime dt = this.MeasureData.StartTime;

                    if (timeArray.Length == 2)
                    {
                        int seconds = 60 * int.Parse(timeArray[0]) + int.Parse(timeArray[1]);
                        dt = dt.AddSeconds(seconds);

                    }
                    xw.WriteStartElement("M" + (r + 1).ToString());
                    xw.WriteElementString("Time", dt.ToString("G", DateTimeFormatInfo.InvariantInfo));

                    // Restarts the numbering for each row so Ch1 always matches ChannelInfo1.
                    i = 1;
                    for (int c = 0; c < row.ItemArray.Length; c++)
                    {
                        if (c != timeColumn)
                        {
                            string v = (string)row[c];
                            // Converts the cell text to a period separator, so "3,5" on a comma
                            // culture becomes "3.5".
                            v = v.Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
                            xw.WriteElementString("Ch" + i.ToString(), v);
                            i++;
                        }
                    }
                    xw.WriteEndElement();
                }
            }
            xw.WriteEndElement();
            xw.WriteEndDocument();
            // Closing the writer flushes it, so the string is read only after this.
            xw.Close();
            string xml = stringwriter.ToString();
            stringwriter.Close();
            return xml;
        }

        /// <summary>
        /// Resets every value to null and every name to empty, replaces MeasureData.Data with a new
        /// empty table, then reads the XML once and applies each recognized element by name when it
        /// closes. Elements without a case below change nothing.
        /// </summary>
        public void FromXml(string strXml)
        {
            this.ZeroTestCalibrationGasO2 = null;
            this.ZeroTestCalibrationGasCO = null;
            this.ZeroTestCalibrationGasNO = null;
            this.ZeroTestCalibrationGasNO2 = null;

            this.ZeroTestMeasuredO2 = null;
            this.ZeroTestMeasuredCO = null;
            this.ZeroTestMeasuredNO = null;
            this.ZeroTestMeasuredNO2 = null;

            this.SpanTestCalibrationGasO2 = null;
            this.SpanTestCalibrationGasCO = null;
            this.SpanTestCalibrationGasNO = null;
            this.SpanTestCalibrationGasNO2 = null;

            this.SpanTestMeasuredO2 = null;
            this.SpanTestMeasuredCO = null;
            this.SpanTestMeasuredNO = null;
            this.SpanTestMeasuredNO2 = null;

            this.InterferenceTestMeasuredO2 = null;
            this.InterferenceTestMeasuredCO = null;
            this.InterferenceTestMeasuredNO = null;
            this.InterferenceTestMeasuredNO2 = null;


            this.ZeroTestCalibrationGasNameO2 = String.Empty;
            this.ZeroTestCalibrationGasNameCO = String.Empty;
            this.ZeroTestCalibrationGasNameNO = String.Empty;
            this.ZeroTestCalibrationGasNameNO2 = String.Empty;

            this.SpanTestCalibrationGasNameO2 = String.Empty;
            this.SpanTestCalibrationGasNameCO = String.Empty;
            this.SpanTestCalibrationGasNameNO = String.Empty;
            this.SpanTestCalibrationGasNameNO2 = String.Empty;

            this.InterferenceTestCalibrationGasNameO2 = String.Empty;
            this.InterferenceTestCalibrationGasNameCO = String.Empty;
            this.InterferenceTestCalibrationGasNameNO = String.Empty;
            this.InterferenceTestCalibrationGasNameNO2 = String.Empty;

            // Existing rows are dropped, while StartTime, Instrument and SerialNumber keep their
            // old values until their elements overwrite them.
            this.MeasureData.Data = new System.Data.DataTable();
            // Holds the text of the latest text node until the next end element uses it.
            string lastElementValue = String.Empty;
            StringReader stringreader = new StringReader(strXml);
            try
            {
                XmlTextReader xr = new XmlTextReader(stringreader);
                // With no resolver, external DTDs or entities referenced in the input are not
                // fetched.
                xr.XmlResolver = null;

                while (xr.Read())
                {
                    switch (xr.NodeType)
                    {
                        // A self-closing element produces no EndElement node, so it sets nothing
                        // and its target keeps the reset value.
                        case XmlNodeType.Element:
                            break;
                        case XmlNodeType.Attribute:
                            break;

                        // Only Text nodes set the value; whitespace and CDATA nodes have other
                        // node types and are ignored.
                        case XmlNodeType.Text:
                            lastElementValue = xr.Value;
                            break;
                        case XmlNodeType.EndElement:
                            // Every end element tries a float parse, but only the value cases use
                            // it. Parsing uses the invariant culture to match ToXml, so "20.90"
                            // gives 20.9, while empty or unparseable text gives null rather than
                            // 0.
                            float? nullableElement = null;
                            float result = 0;
                            if (float.TryParse(lastElementValue, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out result))
                            {
                                nullableElement = result;
                            }
                            switch(xr.Name)
                            { 
                                case "Time":
                                    DateTime t  = DateTime.Parse(lastElementValue, DateTimeFormatInfo.InvariantInfo);
                                    TimeSpan span = t - MeasureData.StartTime;
                                    break;
                                case "StartTime":
                                    // Parsed with the invariant culture; a value that does not
                                    // parse throws and ends up in the catch below.
                                    this.MeasureData.StartTime = DateTime.Parse(lastElementValue, DateTimeFormatInfo.InvariantInfo);
                                    break;
                                case "Instrument":
                                    this.MeasureData.Instrument = lastElementValue;
                                    break;
                                case "SerialNumber":
                                    this.MeasureData.SerialNumber = lastElementValue;
                                    break;

                                case "ZeroTestCalibrationGasO2":
                                    this.ZeroTestCalibrationGasO2 = nullableElement;
                                    break;
                                case "ZeroTestCalibrationGasCO":
                                    this.ZeroTestCalibrationGasCO = nullableElement;
                                    break;
                                case "ZeroTestCalibrationGasNO":
                                    this.ZeroTestCalibrationGasNO = nullableElement;
                                    break;
                                case "ZeroTestCalibrationGasNO2":
                                    this.ZeroTestCalibrationGasNO2 = nullableElement;
                                    break;

                                case "SpanTestCalibrationGasO2":
                                    this.SpanTestCalibrationGasO2 = nullableElement;
                                    break;
                                case "SpanTestCalibrationGasCO":
                                    this.SpanTestCalibrationGasCO = nullableElement;
                                    break;
                                case "SpanTestCalibrationGasNO":
                                    this.SpanTestCalibrationGasNO = nullableElement;
                                    break;
                                case "SpanTestCalibrationGasNO2":
                                    this.SpanTestCalibrationGasNO2 = nullableElement;
                                    break;

                                case "ZeroTestMeasuredO2":
                                    this.ZeroTestMeasuredO2 = nullableElement;
                                    break;
                                case "ZeroTestMeasuredCO":
                                    this.ZeroTestMeasuredCO = nullableElement;
                                    break;
                                case "ZeroTestMeasuredNO":
                                    this.ZeroTestMeasuredNO = nullableElement;
                                    break;
                                case "ZeroTestMeasuredNO2":
                                    this.ZeroTestMeasuredNO2 = nullableElement;
                                    break;

                                case "SpanTestMeasuredO2":
                                    this.SpanTestMeasuredO2 = nullableElement;
                                    break;
                                case "SpanTestMeasuredCO":
                                    this.SpanTestMeasuredCO = nullableElement;
                                    break;
                                case "SpanTestMeasuredNO":
                                    this.SpanTestMeasuredNO = nullableElement;
                                    break;
                                case "SpanTestMeasuredNO2":
                                    this.SpanTestMeasuredNO2 = nullableElement;
                                    break;

                                case "InterferenceTestMeasuredO2":
                                    this.InterferenceTestMeasuredO2 = nullableElement;
                                    break;
                                case "InterferenceTestMeasuredCO":
                                    this.InterferenceTestMeasuredCO = nullableElement;
                                    break;
                                case "InterferenceTestMeasuredNO":
                                    this.InterferenceTestMeasuredNO = nullableElement;
                                    break;
                                case "InterferenceTestMeasuredNO2":
                                    this.InterferenceTestMeasuredNO2 = nullableElement;
                                    break;

                                // An element such as <X></X> has no text node, so the name is set
                                // to empty.
                                case "ZeroTestCalibrationGasNameO2":
                                    ZeroTestCalibrationGasNameO2 = lastElementValue;
                                    break;
                                case "ZeroTestCalibrationGasNameCO":
                                    ZeroTestCalibrationGasNameCO = lastElementValue;
                                    break;
                                case "ZeroTestCalibrationGasNameNO":
                                    ZeroTestCalibrationGasNameNO  = lastElementValue;
                                    break;
                                case "ZeroTestCalibrationGasNameNO2":
                                    ZeroTestCalibrationGasNameNO2 = lastElementValue;
                                    break;

                                case "SpanTestCalibrationGasNameO2":
                                    SpanTestCalibrationGasNameO2 = lastElementValue;
                                    break;
                                case "SpanTestCalibrationGasNameCO":
                                    SpanTestCalibrationGasNameCO = lastElementValue;
                                    break;
                                case "SpanTestCalibrationGasNameNO":
                                    SpanTestCalibrationGasNameNO = lastElementValue;
                                    break;
                                case "SpanTestCalibrationGasNameNO2":
                                    SpanTestCalibrationGasNameNO2 = lastElementValue;
                                    break;

                                case "InterferenceTestCalibrationGasNameO2":
                                    InterferenceTestCalibrationGasNameO2 = lastElementValue;
                                    break;
                                case "InterferenceTestCalibrationGasNameCO":
                                    InterferenceTestCalibrationGasNameCO = lastElementValue;
                                    break;
                                case "InterferenceTestCalibrationGasNameNO":
                                    InterferenceTestCalibrationGasNameNO = lastElementValue;
                                    break;
                                case "InterferenceTestCalibrationGasNameNO2":
                                    InterferenceTestCalibrationGasNameNO2 = lastElementValue;
                                    break;
                            }
                            // Cleared after every end element, so an element without text does not
                            // take over the previous element's value; for example, an empty
                            // SpanTestCalibrationGasO2 element gives null, not the number read
                            // before it.
                            lastElementValue = String.Empty;
                            break;
                    }
                }
                xr.Close();
            }
            catch (Exception ex)
            {
                // Any XML or parse error is shown in a message box instead of being thrown. Values
                // applied before the error stay set, and the rest keep their reset state.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
