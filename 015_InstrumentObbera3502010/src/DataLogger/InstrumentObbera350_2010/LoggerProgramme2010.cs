/*
 * Holds one logger programme for the 350 device and converts it to and from an XML text of one
 * LoggerProgramme element with a Name attribute and one child element per setting. The XML
 * constructor first loads the lower bounds from LowerProgBounds, then overwrites each field whose
 * child element it finds, clamping numeric values between LowerProgBounds and UpperProgBounds.
 * ToXMLString writes the same element names, so its output can be read back by the XML
 * constructor. The Flags bit mask is read by the Edit*Allowed properties, where a set bit turns
 * editing of one setting off.
 */
using System;
using System.Linq;
using ElnoRex;
using NValidate.Framework;
using Instruments;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>
    /// Specific implementation for 350 firmware 2010.
    /// </summary>
    public class LoggerProgramme2010 : LoggerProgramme
    {
        #region Constants

        /// <summary>
        /// Example: 4 average cycles
        /// </summary>
        internal const uint iNumAverageCycles = 0;
        /// <summary>
        /// Example: 2 hours = 7200s
        /// </summary>
        internal const ushort iAverageCycleTime = 0;

        /// <summary>
        /// false if e.g. spot every gastime
        /// </summary>
        public const bool bSpotOnly = false;

        #endregion

        #region Fields

        /// <summary>
        /// Bit mask read by the Edit*Allowed properties. A set bit means the matching setting may
        /// not be edited, so 0 allows every edit. Nothing in this class writes it.
        /// </summary>
        internal uint Flags;
        public MeasType SubMeasType;
        /// <summary>
        /// Never use this property, use byTriggerStartMode instead.
        /// </summary>
        internal E_TRIGGERINPUTCONFIG TriggerStartMode;
        /// <summary>
        /// Never use this property, use byTriggerStopMode instead.
        /// </summary>
        internal E_TRIGGERINPUTCONFIG TriggerStopMode;
        public byte byCycles; // Number of gas cycles per averaging cycle
        public uint dwRampUpPhase; // [s]
        public uint dwRampUpDataRate; // [s]
        public uint dwRiseDataRate; // [s]
        public int iIndexOnDevice;
        public bool bIsActive;
        public bool bForAllBoxes;

        #endregion

        #region Properties

        /// <summary>
        /// Byte view of TriggerStartMode. This is the form written to and read from XML, and the
        /// setter validates the value before storing it.
        /// </summary>
        public byte byTriggerStartMode
        {
            get
            {
                return (byte)this.TriggerStartMode;
            }
            set
            {
                // The byte is cast to the enum and passed to IsValid before it is stored, so a
                // value with no matching E_TRIGGERINPUTCONFIG member does not reach
                // TriggerStartMode.
                Demand.That((E_TRIGGERINPUTCONFIG)value, "value for TriggerStartMode").IsValid();
                // Zero is only rejected while the start condition is TRIGGER. The XML constructor
                // relies on this: it parses StartCondition before TriggerStartMode, because
                // ToXMLString writes them in that order.
                if (startCondition == StartCondition.TRIGGER)
                {
                    Demand.That(value, "value for TriggerStartMode").IsNotEqualTo(0);
                }
                this.TriggerStartMode = (E_TRIGGERINPUTCONFIG)value;
            }
        }

        /// <summary>
        /// Byte view of TriggerStopMode, checked the same way as byTriggerStartMode. A zero is
        /// refused only when stopCondition is already TRIGGER.
        /// </summary>
        public byte byTriggerStopMode
        {
            get
            {
                return (byte)this.TriggerStopMode;
            }
            set
            {
                Demand.That((E_TRIGGERINPUTCONFIG)value, "value for TriggerStopMode").IsValid();
                if (stopCondition == StopCondition.TRIGGER)
                {
                    Demand.That(value, "value").IsNotEqualTo(0);
                }
                this.TriggerStopMode = (E_TRIGGERINPUTCONFIG)value;
            }
        }

        /// <summary>
        /// Derived from the sub measurement type and has no setter. It is true only for
        /// MEAS_PROG_CTM_034.
        /// </summary>
        public bool bZeroSensorAfterProgramme
        {
            get
            {
                return (this.SubMeasType.eMeasType == E_MEAS_TYPE.MEAS_PROG_CTM_034);
            }
        }

        /// <summary>
        /// Gets or sets the fuel parameter in the logger programme.
        /// </summary>
        public int Fuel
        {
            get
            {
                throw new NotImplementedException("get fuel");
            }
            set
            {
                throw new NotImplementedException("set fuel");
            }
        }

        /// <summary>
        /// Gets or sets the dilution parameter in the logger programme.
        /// </summary>
        public int Dilution
        {
            get
            {
                throw new NotImplementedException("set dilution");
            }
            set
            {
                throw new NotImplementedException("get dilution");
            }
        }

        private int iCounts
        {
            get
            {
                throw new NotImplementedException("get iCounts");
            }
            set
            {
                throw new NotImplementedException("get iCounts");
            }
        }

        #region Display Flags (not transmitted)

        /// <summary>
        /// The mask 0x1FFFFC covers bits 2 through 20. The result is false only when all of those
        /// bits are set, so clearing any one of them makes it true. For example, 0x1FFFFC gives
        /// false and 0x1FFFF8 gives true.
        /// </summary>
        public bool EditAllowed
        {
            get
            {
                return (this.Flags & 0x1FFFFCu) != 0x1FFFFCu;
            }
        }

        /// <summary>
        /// Each of the following properties tests a single bit and returns true while that bit is
        /// clear. For example, with Flags = 0x18 both EditSubtypeAllowed (0x8) and EditNameAllowed
        /// (0x10) return false.
        /// </summary>
        public bool EditSubtypeAllowed
        {
            get
            {
                return (this.Flags & 0x8u) != 0x8u;
            }
        }

        public bool EditNameAllowed
        {
            get
            {
                return (this.Flags & 0x10u) != 0x10u;
            }
        }

        public bool EditStartConditionAllowed
        {
            get
            {
                return (this.Flags & 0x20u) != 0x20u;
            }
        }

        public bool EditStopConditionAllowed
        {
            get
            {
                return (this.Flags & 0x40u) != 0x40u;
            }
        }

        public bool EditStartParameterAllowed
        {
            get
            {
                return (this.Flags & 0x80u) != 0x80u;
            }
        }

        public bool EditStopParameterAllowed
        {
            get
            {
                return (this.Flags & 0x100u) != 0x100u;
            }
        }

        public bool EditRampUpDataRateAllowed
        {
            get
            {
                return (this.Flags & 0x400u) != 0x400u;
            }
        }

        public bool EditRampUpPhaseAllowed
        {
            get
            {
                return (this.Flags & 0x200u) != 0x200u;
            }
        }

        public bool EditRiseDataRateAllowed
        {
            get
            {
                return (this.Flags & 0x4000u) != 0x4000u;
            }
        }

        public bool EditFreshAirAllowed
        {
            get
            {
                return (this.Flags & 0x2000u) != 0x2000u;
            }
        }

        public bool EditGasTimeAllowed
        {
            get
            {
                return (this.Flags & 0x800u) != 0x800u;
            }
        }

        public bool EditCycleLenAllowed
        {
            get
            {
                return (this.Flags & 0x1000u) != 0x1000u;
            }
        }

        public bool EditCycleNumAllowed
        {
            get
            {
                return (this.Flags & 0x20000u) != 0x20000u;
            }
        }

        public bool EditMeanValueAllowed
        {
            get
            {
                return (this.Flags & 0x40000u) != 0x40000u;
            }
        }

        public bool EditPellistorAllowed
        {
            get
            {
                return (this.Flags & 0x100000u) != 0x100000u;
            }
        }

        public bool EditZeroAfterProgramme
        {
            get
            {
                return (this.Flags & 0x80000u) != 0x80000u;
            }
        }

        /// <summary>
        /// Returns false in every case, whatever the flags hold.
        /// </summary>
        public bool EditForAllBoxesAllowed
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Derived from the sub measurement type: true only for MEAS_FLUEGAS_CAT.
        /// </summary>
        public bool IsBeforeAfterCat
        {
            get
            {
                return (this.SubMeasType.eMeasType == E_MEAS_TYPE.MEAS_FLUEGAS_CAT);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Unlike the XML constructor, this one does not call SetMinimumValues. It sets only the
        /// start and stop conditions and an empty sub type, and every other field keeps its initial
        /// value.
        /// </summary>
        public LoggerProgramme2010()
        {
            // Default values are from Logger software
            startCondition = StartCondition.IMMEDIATLY;
            stopCondition = StopCondition.INFINITE;
            this.SubMeasType = new MeasType(E_MEAS_TYPE.NONE);
        }

        /// <summary>
        /// Creates a logger programme from its XML representation.
        /// </summary>
        /// <param name="strXML">XML representation of the logger programme</param>
        public LoggerProgramme2010(string strXML)
        {
            // Runs first so that any setting missing from the XML, or failing to parse, keeps its
            // lower bound value.
            SetMinimumValues();

            // A null or empty string yields a programme that holds only the minimum values.
            if (strXML != null && "" != strXML)
            {
                string strValue = string.Empty;
                System.IO.StringReader reader = new System.IO.StringReader(strXML);
                System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(reader);
                // With no resolver, the reader does not fetch external DTDs or entities that the
                // text refers to.
                xmlreader.XmlResolver = null;

                // Read throws an XmlException on malformed XML. That exception is not caught here,
                // so it leaves the constructor before the readers are closed.
                while (xmlreader.Read())
                {
                    switch (xmlreader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            // A new element clears the buffered text, so an empty element such as
                            // <Cycle/> ends with an empty string rather than the previous
                            // element's text.
                            strValue = string.Empty;
                            // Only the root element carries the programme name. If the Name
                            // attribute is absent, strName keeps whatever value it already had.
                            if (xmlreader.Name == "LoggerProgramme" && xmlreader.GetAttribute("Name") != null)
                            {
                                strName = xmlreader.GetAttribute("Name");
                            }
                            break;
                        // Text is applied when its element closes, matched by element name. The
                        // closing LoggerProgramme tag matches no case and changes nothing.
                        case System.Xml.XmlNodeType.EndElement:
                            try
                            {
                                switch (xmlreader.Name)
                                {
                                    case "SubType":
                                        // The sub type is stored as a signed byte id. This is the
                                        // same sbyId value that ToXMLString writes.
                                        SubMeasType = new MeasType(Convert.ToSByte(strValue));
                                        break;
                                    case "StartCondition":
                                        // The integer is cast to the enum without any range check.
                                        startCondition = (StartCondition)(Convert.ToInt32(strValue));
                                        break;
                                    case "StopCondition":
                                        stopCondition = (StopCondition)(Convert.ToInt32(strValue));
                                        break;
                                    case "StartTime":
                                        // Parsed with invariant culture to match the invariant "G"
                                        // format that ToXMLString writes, so the value reads back
                                        // the same regardless of the machine's culture.
                                        startTime = DateTime.Parse(strValue, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                                        break;
                                    case "StopTime":
                                        stopTime = DateTime.Parse(strValue, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                                        break;
                                    case "TriggerStartMode":
                                        // Goes through the validating property, not the field. An
                                        // exception raised by its checks, or by an out-of-range
                                        // byte, is caught below, and the mode keeps its lower
                                        // bound.
                                        byTriggerStartMode = Convert.ToByte(strValue);
                                        break;
                                    case "TriggerStopMode":
                                        byTriggerStopMode = Convert.ToByte(strValue);
                                        break;
                                    case "Cycle":
                                        iCycle = Convert.ToInt32(strValue);
                                        // Out-of-range values are clamped instead of rejected. For
                                        // example, if the upper bound were 60, an input of 90
                                        // would be stored as 60. The later numeric cases clamp the
                                        // same way.
                                        if (iCycle > Obbera350_2010.UpperProgBounds.iCycle)
                                        {
                                            iCycle = Obbera350_2010.UpperProgBounds.iCycle;
                                        }
                                        if (iCycle < Obbera350_2010.LowerProgBounds.iCycle)
                                        {
                                            iCycle = Obbera350_2010.LowerProgBounds.iCycle;
                                        }
                                        break;
                                    case "Gastime":
                                        iGastime = Convert.ToInt32(strValue);
                                        if (iGastime > Obbera350_2010.UpperProgBounds.iGastime)
                                        {
                                            iGastime = Obbera350_2010.UpperProgBounds.iGastime;
                                        }
                                        if (iGastime < Obbera350_2010.LowerProgBounds.iGastime)
                                        {
                                            iGastime = Obbera350_2010.LowerProgBounds.iGastime;
                                        }
                                        break;
                                    case "FreshAir":
                                        iFreshAir = Convert.ToInt32(strValue);
                                        if (iFreshAir > Obbera350_2010.UpperProgBounds.iFreshAir)
                                        {
                                            iFreshAir = Obbera350_2010.UpperProgBounds.iFreshAir;
                                        }
                                        if (iFreshAir < Obbera350_2010.LowerProgBounds.iFreshAir)
                                        {
                                            iFreshAir = Obbera350_2010.LowerProgBounds.iFreshAir;
                                        }
                                        break;
                                    case "dwRampUpDataRate":
                                        // An input that is negative or too large for a uint makes
                                        // Convert throw before the assignment, so the field keeps
                                        // its previous value.
                                        dwRampUpDataRate = Convert.ToUInt32(strValue);
                                        if (dwRampUpDataRate > Obbera350_2010.UpperProgBounds.dwRampUpDataRate)
                                        {
                                            dwRampUpDataRate = Obbera350_2010.UpperProgBounds.dwRampUpDataRate;
                                        }
                                        if (dwRampUpDataRate < Obbera350_2010.LowerProgBounds.dwRampUpDataRate)
                                        {
                                            dwRampUpDataRate = Obbera350_2010.LowerProgBounds.dwRampUpDataRate;
                                        }
                                        break;
                                    case "dwRampUpPhase":
                                        dwRampUpPhase = Convert.ToUInt32(strValue);
                                        if (dwRampUpPhase > Obbera350_2010.UpperProgBounds.dwRampUpPhase)
                                        {
                                            dwRampUpPhase = Obbera350_2010.UpperProgBounds.dwRampUpPhase;
                                        }
                                        if (dwRampUpPhase < Obbera350_2010.LowerProgBounds.dwRampUpPhase)
                                        {
                                            dwRampUpPhase = Obbera350_2010.LowerProgBounds.dwRampUpPhase;
                                        }
                                        break;
                                    case "dwRiseDataRate":
                                        dwRiseDataRate = Convert.ToUInt32(strValue);
                                        if (dwRiseDataRate > Obbera350_2010.UpperProgBounds.dwRiseDataRate)
                                        {
                                            dwRiseDataRate = Obbera350_2010.UpperProgBounds.dwRiseDataRate;
                                        }
                                        if (dwRiseDataRate < Obbera350_2010.LowerProgBounds.dwRiseDataRate)
                                        {
                                            dwRiseDataRate = Obbera350_2010.LowerProgBounds.dwRiseDataRate;
                                        }
                                        break;
                                    case "Cycles":
                                        // Convert.ToByte throws an OverflowException for values
                                        // above 255, such as "300". The catch logs it and byCycles
                                        // stays at its lower bound.
                                        byCycles = Convert.ToByte(strValue);
                                        if (byCycles > Obbera350_2010.UpperProgBounds.byCycles)
                                        {
                                            byCycles = Obbera350_2010.UpperProgBounds.byCycles;
                                        }
                                        if (byCycles < Obbera350_2010.LowerProgBounds.byCycles)
                                        {
                                            byCycles = Obbera350_2010.LowerProgBounds.byCycles;
                                        }
                                        break;
                                    case "Pellistor":
                                        // bool.ToString writes "True" or "False", so the text is
                                        // lowercased before comparing. "True" becomes true, while
                                        // any other text, including an empty string, becomes
                                        // false.
                                        Pellistor = strValue.ToLowerInvariant() == "true" ? true : false;
                                        break;
                                    case "MeanValue":
                                        MeanValue = strValue.ToLowerInvariant() == "true" ? true : false;
                                        break;

                                }
                            }
                            catch (Exception ex)
                            {
                                // A bad value only logs to the console. Parsing continues with the
                                // next element, and the failed field keeps its earlier value.
                                System.Console.Write("Exception on value " + strValue);
                                System.Console.WriteLine(ex.GetType().ToString() + ": " + ex.Message + " at " + ex.StackTrace);
                            }
                            // Cleared so that text from this element cannot be applied to a later
                            // closing tag that has no text of its own.
                            strValue = string.Empty;
                            break;

                        // Only Text nodes fill the buffer. The indentation between elements
                        // arrives as Whitespace nodes, which match no case, so it does not
                        // overwrite the value.
                        case System.Xml.XmlNodeType.Text:
                            strValue = xmlreader.Value;
                            break;

                        case System.Xml.XmlNodeType.Attribute:
                            break;
                    }
                }
                // Reached only when the whole document was read without an XmlException.
                xmlreader.Close();
                reader.Close();
            }
        }

        /// <summary>
        /// Loads each setting from LowerProgBounds, and resets the sub type to NONE. The XML
        /// constructor then overwrites only the settings it finds.
        /// </summary>
        private void SetMinimumValues()
        {
            SubMeasType = new MeasType(E_MEAS_TYPE.NONE);
            startCondition = Obbera350_2010.LowerProgBounds.startCondition;
            stopCondition = Obbera350_2010.LowerProgBounds.stopCondition;
            TriggerStartMode = Obbera350_2010.LowerProgBounds.TriggerStartMode;
            TriggerStopMode = Obbera350_2010.LowerProgBounds.TriggerStopMode;
            startTime = Obbera350_2010.LowerProgBounds.startTime;
            stopTime = Obbera350_2010.LowerProgBounds.stopTime;
            dwRampUpDataRate = Obbera350_2010.LowerProgBounds.dwRampUpDataRate;
            dwRampUpPhase = Obbera350_2010.LowerProgBounds.dwRampUpPhase;
            dwRiseDataRate = Obbera350_2010.LowerProgBounds.dwRiseDataRate;
            iFreshAir = Obbera350_2010.LowerProgBounds.iFreshAir;
            iGastime = Obbera350_2010.LowerProgBounds.iGastime;
            byCycles = Obbera350_2010.LowerProgBounds.byCycles;
            iCycle = Obbera350_2010.LowerProgBounds.iCycle;
            MeanValue = Obbera350_2010.LowerProgBounds.MeanValue;
            Pellistor = Obbera350_2010.LowerProgBounds.Pellistor;
        }

        #region ToXML conversion

        /// <summary>
        /// Writes every setting as a child element of LoggerProgramme, with the name as an
        /// attribute. It writes StartCondition before TriggerStartMode, which the XML constructor
        /// needs for its zero check.
        /// </summary>
        public string ToXMLString()
        {
            System.IO.StringWriter strBuffer = new System.IO.StringWriter();
            System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(strBuffer);

            // Indentation adds whitespace between elements. The reader skips it, because only Text
            // nodes are applied.
            xmlWriter.Formatting = System.Xml.Formatting.Indented;
            // The declaration takes its encoding from the StringWriter, which reports UTF-16.
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("LoggerProgramme");

            xmlWriter.WriteAttributeString("Name", strName);
            xmlWriter.WriteElementString("SubType", this.SubMeasType.sbyId.ToString());
            xmlWriter.WriteElementString("StartCondition", ((int)startCondition).ToString());
            xmlWriter.WriteElementString("StopCondition", ((int)stopCondition).ToString());
            // Written through the byte properties, so the values are the numeric enum codes that
            // the XML constructor reads back with Convert.ToByte.
            xmlWriter.WriteElementString("TriggerStartMode", byTriggerStartMode.ToString());
            xmlWriter.WriteElementString("TriggerStopMode", byTriggerStopMode.ToString());
            // The invariant "G" pattern keeps only whole seconds, so fractions of a second are
            // lost on a round trip.
            xmlWriter.WriteElementString("StartTime", startTime.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));
            xmlWriter.WriteElementString("StopTime", stopTime.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));
            xmlWriter.WriteElementString("Cycle", iCycle.ToString());
            xmlWriter.WriteElementString("Gastime", iGastime.ToString());
            xmlWriter.WriteElementString("FreshAir", iFreshAir.ToString());
            xmlWriter.WriteElementString("dwRampUpDataRate", dwRampUpDataRate.ToString());
            xmlWriter.WriteElementString("dwRampUpPhase", dwRampUpPhase.ToString());
            xmlWriter.WriteElementString("dwRiseDataRate", dwRiseDataRate.ToString());
            xmlWriter.WriteElementString("Cycles", byCycles.ToString());
            // SpotOnly is written from the constant. The XML constructor has no case for it, so it
            // does not change anything when read back.
            xmlWriter.WriteElementString("SpotOnly", bSpotOnly.ToString());
            xmlWriter.WriteElementString("Pellistor", Pellistor.ToString());
            xmlWriter.WriteElementString("MeanValue", MeanValue.ToString());

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            // Closing flushes the writer, so the buffer holds the complete document before it is
            // returned.
            xmlWriter.Close();
            return strBuffer.ToString();
        }
        #endregion
    }
}
