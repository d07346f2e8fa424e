using System;
using System.Xml.Serialization;
using SydaTia;

namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Klasse, die die Settings für die Kalibrierung enthält.
    /// Durch Ändern der Klasse (also auch dieser Settings) muss
    /// auch im Parameter.xml die Klassendefinition geändert werden.
    /// Die Settings werden dann automatisch geändert:
    /// 	CalibrationSetting
    /// 	wird konvertiert zu ModuleParameterEntryArray.ModuleParameterEntry.SerializedObject.
    /// </summary>
    [XmlRoot("CalibrationSetting")]
    public class CalibrationSettings
    {
        /// <summary>
        /// Standardkonstruktor.
        /// </summary>
        public CalibrationSettings()
        {
            // These keys must match the ones set in SetAllKeys. Changing a key in only one place
            // leaves the two out of step with the mapping in Parameter.xml.
            this.RelMaxO2ZeroAttribute = new FloatAttribute("ZeroO2");
        	this.RelMaxCoZeroAttribute = new FloatAttribute("ZeroCO");
        	this.RelMaxNoZeroAttribute = new FloatAttribute("ZeroNO");
        	this.RelMaxNo2ZeroAttribute = new FloatAttribute("ZeroNO2");
        	this.AbsMaxO2Attribute = new FloatAttribute("AbsO2");
        	this.AbsMaxCoAttribute = new FloatAttribute("AbsCO");
        	this.AbsMaxNoAttribute = new FloatAttribute("AbsNO");
        	this.AbsMaxNo2Attribute = new FloatAttribute("AbsNO2");
        	this.RelMaxO2SpanAttribute = new FloatAttribute("SpanO2");
        	this.RelMaxCoSpanAttribute = new FloatAttribute("SpanCO");
        	this.RelMaxNoSpanAttribute = new FloatAttribute("SpanNO");
        	this.RelMaxNo2SpanAttribute = new FloatAttribute("SpanNO2");
        	this.RelMaxO2InterferenceAttribute = new FloatAttribute("InterferenceO2");
        	this.RelMaxCoInterferenceAttribute = new FloatAttribute("InterferenceCO");
        	this.RelMaxNoInterferenceAttribute = new FloatAttribute("InterferenceNO");
        	this.RelMaxNo2InterferenceAttribute = new FloatAttribute("InterferenceNO2");
        	this.RelMaxSpanDriftAttribute = new FloatAttribute("SpanDrift");
        	this.AbsMaxSpanDriftPpmAttribute = new FloatAttribute("SpanDriftPpm");
        
           	// XmlSerializer runs this constructor before it applies the XML. Any gas
           	// concentration, name or flag that is absent from the XML therefore keeps the default
           	// set here.
           	this.CurrentCalibrationGasO2 = 21;
           	this.CurrentCalibrationGasCO = 87;
           	this.CurrentCalibrationGasNO = 148;
           	this.CurrentCalibrationGasNO2 = 30;
           	// Empty rather than null, because XmlSerializer writes no attribute for a null string.
           	this.CurrentCalibrationGasName = String.Empty;
           	
           	//Initial wird RelMaxO2ZeroAttribute nicht benutzt
           	this.RelMaxO2ZeroAttribute.IsUsed = false;
           	
           	// Zero, span and interference tests start hidden. The AllXxxTestAttributesUsed methods
           	// switch them on, and nothing in this class switches them off again.
           	IsVisibleZeroTest = false;
           	IsVisibleSpanTest = false;
           	IsVisibleInterferenceTest = false;
           	IsSingleCycle = true;
        }

        #region set default planned calibrations gas
        /// <summary>
        /// Eingestellte (Soll) Kalibrationsgaskonzentration O2.
        /// </summary>
        [XmlAttribute("GasConcentrationO2")]
        public float CurrentCalibrationGasO2
        { get; set;}
        
        /// <summary>
        /// Eingestellte (Soll) Kalibrationsgaskonzentration CO.
        /// </summary>
        [XmlAttribute("GasConcentrationCO")]
        public float CurrentCalibrationGasCO
        { get; set;}
        
        /// <summary>
        /// Eingestellte (Soll) Kalibrationsgaskonzentration NO.
        /// </summary>
        [XmlAttribute("GasConcentrationNO")]
        public float CurrentCalibrationGasNO
        { get; set;}
        
        /// <summary>
        /// Eingestellte (Soll) Kalibrationsgaskonzentration No2.
        /// </summary>
        [XmlAttribute("GasConcentrationNO2")]
        public float CurrentCalibrationGasNO2
        { get; set;}
        
        /// <summary>
        /// Eingestellter (Soll) Kalibrationsgasname.
        /// </summary>
        [XmlAttribute("CurrentCalibrationGasName")]
        public string CurrentCalibrationGasName
        { get; set;}
        #endregion

        #region max. relative deviations
        #region Zero Gas
        /// <summary>
        /// Maximal zulässige relative Abweichung für O2 im Zero Gas.
        /// </summary>
        [XmlElement("MaxO2Zero")]
        public FloatAttribute RelMaxO2ZeroAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für CO im Zero Gas.
        /// </summary>
        [XmlElement("MaxCoZero")]
        public FloatAttribute RelMaxCoZeroAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO im Zero Gas.
        /// </summary>
        [XmlElement("MaxNoZero")]
        public FloatAttribute RelMaxNoZeroAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO2 im Zero Gas.
        /// </summary>
        [XmlElement("MaxNo2Zero")]
        public FloatAttribute RelMaxNo2ZeroAttribute
        {
        	get; set;
        }
        #endregion
        
        #region Span Gas
        /// <summary>
        /// Maximal zulässige relative Abweichung für O2 im Span Gas.
        /// </summary>
        [XmlElement("AbsMaxO2")]
        public FloatAttribute AbsMaxO2Attribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für CO im Span Gas.
        /// </summary>
        [XmlElement("AbsMaxCo")]
        public FloatAttribute AbsMaxCoAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO im Span Gas.
        /// </summary>
        [XmlElement("AbsMaxNo")]
        public FloatAttribute AbsMaxNoAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO2 im Span Gas.
        /// </summary>
        [XmlElement("AbsMaxNo2")]
        public FloatAttribute AbsMaxNo2Attribute
        { get; set; }
        #endregion
        
        #region Span Test
        #region Span Gas
        /// <summary>
        /// Maximal zulässige relative Abweichung für O2 bezogen auf das Feld prozentuale Abweichung im Reiter Span Test Messwerte.
        /// </summary>
        [XmlElement("MaxO2Span")]
        public FloatAttribute RelMaxO2SpanAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für CO bezogen auf das Feld prozentuale Abweichung im Reiter Span Test Messwerte.
        /// </summary>
        [XmlElement("MaxCoSpan")]
        public FloatAttribute RelMaxCoSpanAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO bezogen auf das Feld prozentuale Abweichung im Reiter Span Test Messwerte.
        /// </summary>
        [XmlElement("MaxNoSpan")]
        public FloatAttribute RelMaxNoSpanAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO2 bezogen auf das Feld prozentuale Abweichung im Reiter Span Test Messwerte.
        /// </summary>
        [XmlElement("MaxNo2Span")]
        public FloatAttribute RelMaxNo2SpanAttribute
        { get; set; }
        #endregion
        #region Interference Gas
        /// <summary>
        /// Maximal zulässige relative Abweichung für O2 im Interference Gas.
        /// </summary>
        [XmlElement("MaxO2Interference")]
        public FloatAttribute RelMaxO2InterferenceAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für CO im Interference Gas.
        /// </summary>
        [XmlElement("MaxCoInterference")]
        public FloatAttribute RelMaxCoInterferenceAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO im Interference Gas.
        /// </summary>
        [XmlElement("MaxNoInterference")]
        public FloatAttribute RelMaxNoInterferenceAttribute
        { get; set; }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO2 im Interference Gas.
        /// </summary>
        [XmlElement("MaxNo2Interference")]
        public FloatAttribute RelMaxNo2InterferenceAttribute
        { get; set; }
        #endregion
        #endregion
        #region SpanDrift
        /// <summary>
        /// Maximal zulässige relative Abweichung im Feld Drift aus den Messwerten.
        /// </summary>
        [XmlElement("MaxSpanDrift")]
        public FloatAttribute RelMaxSpanDriftAttribute
        { get; set; }

        /// <summary>
        /// Maximal zulässige absolute Abweichung für den SpanDriftPpm.
        /// </summary>
        [XmlElement("MaxSpanDriftPpm")]
        public FloatAttribute AbsMaxSpanDriftPpmAttribute
        { get; set; }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Maximal zulässige relative Abweichung für O2 im Zero Gas.
        /// </summary>
        [XmlIgnore]
        public float MaxO2Zero
        {
            // These wrappers read and write the underlying attribute's Value directly. They assume
            // the attribute is not null, which holds after construction but could change if a
            // setter assigns null.
            get
            {
                return this.RelMaxO2ZeroAttribute.Value;
            }
            set
            {
                this.RelMaxO2ZeroAttribute.Value = value;
            }
        }
        /// <summary>
        /// Maximal zulässige relative Abweichung für CO im Zero Gas.
        /// </summary>
        [XmlIgnore]
        public float MaxCoZero
        {
            get
            {
                return RelMaxCoZeroAttribute.Value;
            }
            set
            {
                RelMaxCoZeroAttribute.Value = value;
            }
        }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO im Zero Gas.
        /// </summary>
        [XmlIgnore]
        public float MaxNoZero
        {
            get
            {
                return RelMaxNoZeroAttribute.Value;
            }
            set
            {
                RelMaxNoZeroAttribute.Value = value;
            }
        }
        /// <summary>
        /// Maximal zulässige relative Abweichung für NO2 im Zero Gas.
        /// </summary>
        [XmlIgnore]
        public float MaxNo2Zero
        {
            get
            {
                return RelMaxNo2ZeroAttribute.Value;
            }
            set
            {
                RelMaxNo2ZeroAttribute.Value = value;
            }
        }
        /// <summary>
        /// Maximal zulässige relative Abweichung im Feld Drift aus den Messwerten.
        /// </summary>
        [XmlIgnore]
        public float MaxSpanDrift
        {
            get
            {
                return RelMaxSpanDriftAttribute.Value;
            }
            set
            {
                RelMaxSpanDriftAttribute.Value = value;
            }
        }
        /// <summary>
        /// Maximal zulässige absolute Abweichung für den SpanDriftPpm.
        /// </summary>
        [XmlIgnore]
        public float MaxSpanDriftPpm
        {
            get
            {
                return AbsMaxSpanDriftPpmAttribute.Value;
            }
            set
            {
                AbsMaxSpanDriftPpmAttribute.Value = value;
            }
        }

        /// <summary>
        /// These flags are stored as XML attributes and are part of the equality check.
        /// </summary>
        [XmlAttribute("IsVisibleZeroTest")]
        public bool IsVisibleZeroTest
        { get; set;}
        [XmlAttribute("IsVisibleSpanTest")]
        public bool IsVisibleSpanTest
        { get; set;}
        [XmlAttribute("IsVisibleInterferenceTest")]
        public bool IsVisibleInterferenceTest
        { get; set;}
        
        /// <summary>
        /// Defaults to true in the constructor.
        /// </summary>
        [XmlAttribute("IsSingleCycle")]
        public bool IsSingleCycle
        { get; set;}
        #endregion
        
        #region set default tests
       /// <summary>
       /// This also enables the O2 zero limit, which the constructor disables. It only ever sets
       /// flags to true, so calling it more than once has no further effect.
       /// </summary>
       public void AllZeroTestAttributesUsed()
        {
        	IsVisibleZeroTest = true;
        	RelMaxO2ZeroAttribute.IsUsed = true;
            RelMaxCoZeroAttribute.IsUsed = true;
            RelMaxNoZeroAttribute.IsUsed = true;
            RelMaxNo2ZeroAttribute.IsUsed = true;
        }
        public void AllSpanTestAttributesUsed()
        {
        	IsVisibleSpanTest = true;
        	RelMaxO2SpanAttribute.IsUsed = true;
            RelMaxCoSpanAttribute.IsUsed = true;
            RelMaxNoSpanAttribute.IsUsed = true;
            RelMaxNo2SpanAttribute.IsUsed = true;
        }
        public void AllInterferenceTestAttributesUsed()
        {
        	IsVisibleInterferenceTest = true;
        	RelMaxO2InterferenceAttribute.IsUsed = true;
            RelMaxCoInterferenceAttribute.IsUsed = true;
            RelMaxNoInterferenceAttribute.IsUsed = true;
            RelMaxNo2InterferenceAttribute.IsUsed = true;
        }
        #endregion
        
        /// <summary>
        /// Unlike the other three methods, this one changes no visibility flag; it only marks the
        /// absolute limits as used.
        /// </summary>
        public void AllAbsTestAttributesUsed()
        {
            AbsMaxO2Attribute.IsUsed = true;
            AbsMaxCoAttribute.IsUsed = true;
            AbsMaxNoAttribute.IsUsed = true;
            AbsMaxNo2Attribute.IsUsed = true;
        }
        
        /// <summary>
        /// Setzt alle Keys, bestehendes Mapping in Parameter.xml.
        /// </summary>
        public void SetAllKeys()
        {
            // Writes the same keys that the constructor gives, so they can be restored on an
            // existing instance. Keep this list and the constructor in step.
            RelMaxO2ZeroAttribute.Key = "ZeroO2";
        	RelMaxCoZeroAttribute.Key = "ZeroCO";
        	RelMaxNoZeroAttribute.Key = "ZeroNO";
        	RelMaxNo2ZeroAttribute.Key = "ZeroNO2";
        	AbsMaxO2Attribute.Key = "AbsO2";
        	AbsMaxCoAttribute.Key = "AbsCO";
        	AbsMaxNoAttribute.Key = "AbsNO";
        	AbsMaxNo2Attribute.Key = "AbsNO2";
        	RelMaxO2SpanAttribute.Key = "SpanO2";
        	RelMaxCoSpanAttribute.Key = "SpanCO";
        	RelMaxNoSpanAttribute.Key = "SpanNO";
        	RelMaxNo2SpanAttribute.Key = "SpanNO2";
        	RelMaxO2InterferenceAttribute.Key = "InterferenceO2";
        	RelMaxCoInterferenceAttribute.Key = "InterferenceCO";
        	RelMaxNoInterferenceAttribute.Key = "InterferenceNO";
        	RelMaxNo2InterferenceAttribute.Key = "InterferenceNO2";
        	RelMaxSpanDriftAttribute.Key = "SpanDrift";
        	AbsMaxSpanDriftPpmAttribute.Key = "SpanDriftPpm";
        	
        }

        /// <summary>
        /// This resets only the eighteen limit attributes. The gas concentrations, gas name,
        /// visibility flags and IsSingleCycle keep their current values.
        /// </summary>
        public void ResetToDefault()
        {
            RelMaxCoInterferenceAttribute.ResetToDefault();
            RelMaxCoSpanAttribute.ResetToDefault();
            RelMaxCoZeroAttribute.ResetToDefault();
            RelMaxNo2InterferenceAttribute.ResetToDefault();
            RelMaxNo2SpanAttribute.ResetToDefault();
            RelMaxNo2ZeroAttribute.ResetToDefault();
            RelMaxNoInterferenceAttribute.ResetToDefault();
            RelMaxNoSpanAttribute.ResetToDefault();
            RelMaxNoZeroAttribute.ResetToDefault();
            RelMaxO2InterferenceAttribute.ResetToDefault();
            RelMaxO2SpanAttribute.ResetToDefault();
            RelMaxO2ZeroAttribute.ResetToDefault();
            RelMaxSpanDriftAttribute.ResetToDefault();
            AbsMaxSpanDriftPpmAttribute.ResetToDefault();
            AbsMaxO2Attribute.ResetToDefault();
            AbsMaxCoAttribute.ResetToDefault();
            AbsMaxNoAttribute.ResetToDefault();
            AbsMaxNo2Attribute.ResetToDefault();
        }

        /// <summary>
        /// Serialisiert die Klasse (somit auch alle Settings) in einen XmlString.
        /// </summary>
        /// <returns>XmlString, die alle Settings (die Klasse) enthält.</returns>
        public string SerializeXml()
        {
            // The output holds the limits as child elements and the concentrations and flags as
            // attributes. The wrapper properties marked XmlIgnore are left out, so each value is
            // written once.
            return SerializationHelper<CalibrationSettings>.SerializeXml(this);
        }

        /// <summary>
        /// Deserialisiert die Klasse mit allen Settings aus dem übergebenen XmlString.
        /// </summary>
        /// <param name="xmlString">XmlString mit der Klasse, die deserialisiert werden soll.</param>
        /// <returns>Klasse, die dann alle Settings enthält.</returns>
        public static CalibrationSettings DeserializeXml(string xmlString)
        {
            // The as cast yields null rather than throwing if the helper does not return a
            // CalibrationSettings, so callers must handle null.
            return SerializationHelper<CalibrationSettings>.DeserializeXml(xmlString) as CalibrationSettings;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            // The exact type check means an instance of a derived class is never equal to a
            // CalibrationSettings, even with identical values.
            if (obj == null || obj.GetType() != this.GetType())
                return false;

            // This goes through the overloaded == operator, so Equals compares values, not
            // references.
            return this == (obj as CalibrationSettings);
        }
        public static bool operator ==(CalibrationSettings c1, CalibrationSettings c2)
        {
        	// Both operands are cast to object so that the null checks use reference comparison;
        	// comparing them as CalibrationSettings would call this operator again and recurse
        	// without end. Two nulls are equal, and a null and a non-null instance are not.
        	if(((object)c1 == null) || ((object)c2 == null))
        	{
        		if(!(((object)c1 == null) && ((object)c2 == null)))
        		{
        			return false;
        		}
        		return true;
        	}
            // Only the Value of each FloatAttribute is compared, so two settings whose attributes
            // differ only in Key or IsUsed count as equal. The float comparisons use !=, so a NaN
            // in any field makes an instance unequal even to itself. The gas name is compared as a
            // string by value. A new field must be added here to take part in equality.
            if (c1.CurrentCalibrationGasO2 != c2.CurrentCalibrationGasO2 || c1.CurrentCalibrationGasCO != c2.CurrentCalibrationGasCO || c1.CurrentCalibrationGasNO != c2.CurrentCalibrationGasNO || c1.CurrentCalibrationGasNO2 != c2.CurrentCalibrationGasNO2 || c1.CurrentCalibrationGasName != c2.CurrentCalibrationGasName 
                || c1.AbsMaxO2Attribute.Value != c2.AbsMaxO2Attribute.Value || c1.AbsMaxCoAttribute.Value != c2.AbsMaxCoAttribute.Value || c1.AbsMaxNoAttribute.Value != c2.AbsMaxNoAttribute.Value || c1.AbsMaxNo2Attribute.Value != c2.AbsMaxNo2Attribute.Value
                || c1.RelMaxO2ZeroAttribute.Value != c2.RelMaxO2ZeroAttribute.Value || c1.RelMaxCoZeroAttribute.Value != c2.RelMaxCoZeroAttribute.Value || c1.RelMaxNoZeroAttribute.Value != c2.RelMaxNoZeroAttribute.Value || c1.RelMaxNo2ZeroAttribute.Value != c2.RelMaxNo2ZeroAttribute.Value
                || c1.RelMaxO2SpanAttribute.Value != c2.RelMaxO2SpanAttribute.Value || c1.RelMaxCoSpanAttribute.Value != c2.RelMaxCoSpanAttribute.Value || c1.RelMaxNoSpanAttribute.Value != c2.RelMaxNoSpanAttribute.Value || c1.RelMaxNo2SpanAttribute.Value != c2.RelMaxNo2SpanAttribute.Value
                || c1.RelMaxO2InterferenceAttribute.Value != c2.RelMaxO2InterferenceAttribute.Value || c1.RelMaxCoInterferenceAttribute.Value != c2.RelMaxCoInterferenceAttribute.Value || c1.RelMaxNoInterferenceAttribute.Value != c2.RelMaxNoInterferenceAttribute.Value || c1.RelMaxNo2InterferenceAttribute.Value != c2.RelMaxNo2InterferenceAttribute.Value
                || c1.AbsMaxSpanDriftPpmAttribute.Value != c2.AbsMaxSpanDriftPpmAttribute.Value || c1.RelMaxSpanDriftAttribute.Value != c2.RelMaxSpanDriftAttribute.Value
                || c1.IsVisibleZeroTest != c2.IsVisibleZeroTest || c1.IsVisibleSpanTest != c2.IsVisibleSpanTest || c1.IsVisibleInterferenceTest != c2.IsVisibleInterferenceTest || c1.IsSingleCycle != c2.IsSingleCycle)
                return false;
            return true;
        }

        /// <summary>
        /// Defined as the negation of ==, so its null handling and compared fields are the same.
        /// </summary>
        public static bool operator !=(CalibrationSettings c1, CalibrationSettings c2)
        {
            return !(c1 == c2);
        }
        
    }
}
