/*
 * Holds the parameters of a measurement run: ramp-up, test and rinse durations with their rates,
 * and the number of cycles. Each is kept as an IntAttribute with a default, a minimum and a
 * maximum. XmlSerializer writes the attribute objects, while the plain int properties are excluded
 * and only forward to each attribute's Value. The constructor sets the defaults and then the
 * limits, and equality compares the seven Values rather than references.
 */
using System;
using System.Xml.Serialization;
using SydaTia;

namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Measurement Parameter. 
    /// </summary>
    [XmlRootAttribute("MeasurementSetting")]
    public class MeasurementSettings
    {
        #region Members
        /// <summary>
        /// These attributes supply the serialized element names. The int wrappers below are marked
        /// XmlIgnore, so each setting appears once in the XML.
        /// </summary>
        [XmlElementAttribute("RampUpDuration")]
        public IntAttribute RampUpDurationAttribute { get; set; }

        [XmlElementAttribute("RampUpRate")]
        public IntAttribute RampUpRateAttribute { get; set; }

        [XmlElementAttribute("TestDuration")]
        public IntAttribute TestDurationAttribute { get; set; }

        [XmlElementAttribute("TestRate")]
        public IntAttribute TestRateAttribute { get; set; }

        [XmlElementAttribute("RinseDuration")]
        public IntAttribute RinseDurationAttribute { get; set; }

        /// <summary>
        /// Without an XmlElementAttribute, XmlSerializer uses the property name RinseRateAttribute
        /// as the element name.
        /// </summary>
        public IntAttribute RinseRateAttribute { get; set; }

        [XmlElementAttribute("NumberOfCycles")]
        public IntAttribute NumberOfCyclesAttribute { get; set; }
        #endregion 

        #region Interface
        [XmlIgnoreAttribute]
        public int RampUpDuration
        {
            // Forwards to the attribute object, so these properties throw NullReferenceException
            // if an attribute was set to null.
            get { return this.RampUpDurationAttribute.Value; }
            set { this.RampUpDurationAttribute.Value = value; }
        }

        [XmlIgnoreAttribute]
        public int RampUpRate
        {
            get { return this.RampUpRateAttribute.Value; }
            set { this.RampUpRateAttribute.Value = value; }
        }

        [XmlIgnoreAttribute]
        public int TestDuration
        {
            get { return this.TestDurationAttribute.Value; }
            set { this.TestDurationAttribute.Value = value; }
        }

        [XmlIgnoreAttribute]
        public int TestRate
        {
            get { return this.TestRateAttribute.Value; }
            set { this.TestRateAttribute.Value = value; }
        }

        [XmlIgnoreAttribute]
        public int RinseDuration
        {
            get { return this.RinseDurationAttribute.Value; }
            set { this.RinseDurationAttribute.Value = value; }
        }

        [XmlIgnoreAttribute]
        public int RinseRate
        {
            get { return this.RinseRateAttribute.Value; }
            set { this.RinseRateAttribute.Value = value; }
        }

        [XmlIgnoreAttribute]
        public int NumberOfCycles
        {
            get { return this.NumberOfCyclesAttribute.Value; }
            set { this.NumberOfCyclesAttribute.Value = value; }
        }

        [XmlIgnoreAttribute]
        public int OneCycleDuration
        {
            // Sum of the three phase durations; with the defaults, 5 + 2 + 8 = 15.
            get { return this.RampUpDuration + this.TestDuration + this.RinseDuration;  }
        }

        [XmlIgnoreAttribute]
        public int DurationAllCycles
        {
            // The defaults give 15 * 1 = 15. Within the limits, the largest possible value is (60
            // + 60 + 60) * 10 = 1800.
            get { return this.OneCycleDuration * this.NumberOfCycles; }
        }

        public MeasurementSettings()
        {
            // All attribute objects are created before InitializeKeyMinMax runs, because it
            // dereferences each one; XmlSerializer also goes through this constructor, so
            // deserialization starts from these defaults.
            this.RampUpDurationAttribute = new IntAttribute(5);
            this.RampUpDurationAttribute = new IntAttribute(5);
            this.TestDurationAttribute = new IntAttribute(2);
            this.RinseDurationAttribute = new IntAttribute(8);
            this.RampUpRateAttribute = new IntAttribute(60);
            this.TestRateAttribute = new IntAttribute(15);
            this.RinseRateAttribute = new IntAttribute(60);
            this.NumberOfCyclesAttribute = new IntAttribute(1);
            this.InitializeKeyMinMax();
        }

        public void InitializeKeyMinMax()
        {
            // Every value has a lower bound of 1. Upper bounds are 60 for the three durations,
            // 3600 for the three rates and 10 for the number of cycles, and only NumberOfCycles
            // gets a Key.
            this.RampUpDurationAttribute.Min = 1;
            this.RampUpRateAttribute.Min = 1;
            this.RinseDurationAttribute.Min = 1;
            this.RinseRateAttribute.Min = 1;
            this.TestRateAttribute.Min = 1;
            this.TestDurationAttribute.Min = 1;
            this.NumberOfCyclesAttribute.Min = 1;

            this.NumberOfCyclesAttribute.Max = 10;
            this.NumberOfCyclesAttribute.Key = "NumCycles";
            this.RampUpDurationAttribute.Max = 60;
            this.RampUpRateAttribute.Max = 3600;
            this.RinseDurationAttribute.Max = 60;
            this.RinseRateAttribute.Max = 3600;
            this.TestDurationAttribute.Max = 60;
            this.TestRateAttribute.Max = 3600;
        }

        public void ResetToDefault()
        {
            this.NumberOfCyclesAttribute.ResetToDefault();
            this.RampUpDurationAttribute.ResetToDefault();
            this.RampUpRateAttribute.ResetToDefault();
            this.RinseDurationAttribute.ResetToDefault();
            this.RinseRateAttribute.ResetToDefault();
            this.TestDurationAttribute.ResetToDefault();
            this.TestRateAttribute.ResetToDefault();
        }
        #endregion

        #region Serialization
        public string SerializeXml()
        {
            // Both directions go through SerializationHelper for this type, so the element names
            // above define the XML format.
            return SerializationHelper<MeasurementSettings>.SerializeXml(this);
        }
        public static MeasurementSettings DeserializeXml(String xmlString)
        {
            return SerializationHelper<MeasurementSettings>.DeserializeXml(xmlString);
        }
        #endregion

        #region Equals
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            // The runtime types have to match exactly, so an instance of a derived type never
            // equals a base instance; the value comparison is left to operator ==.
            if (obj == null || obj.GetType() != this.GetType())
            {
                return false;
            }

            return (this == obj as MeasurementSettings);
        }
        public static bool operator ==(MeasurementSettings c1, MeasurementSettings c2)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(c1, c2))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)c1 == null) || ((object)c2 == null))
            {
                return false;
            }

            // Compares the Value of all seven attributes. Min, Max and Key are not part of
            // equality, so settings with equal values but different limits compare equal.
            if ((c1.RampUpDurationAttribute.Value != c2.RampUpDurationAttribute.Value) ||
                (c1.RampUpRateAttribute.Value != c2.RampUpRateAttribute.Value) ||
                (c1.TestDurationAttribute.Value != c2.TestDurationAttribute.Value) ||
                (c1.TestRateAttribute.Value != c2.TestRateAttribute.Value) ||
                (c1.RinseDurationAttribute.Value != c2.RinseDurationAttribute.Value) ||
                (c1.RinseRateAttribute.Value != c2.RinseRateAttribute.Value) ||
                   (c1.NumberOfCyclesAttribute.Value != c2.NumberOfCyclesAttribute.Value))
            {
                return false;
            }
            
            return true;
        }
        public static bool operator !=(MeasurementSettings c1, MeasurementSettings c2)
        {
            // Defined as the negation of ==, so the two operators always agree.
            return !(c1 == c2);
        }
        #endregion 
    }
}
