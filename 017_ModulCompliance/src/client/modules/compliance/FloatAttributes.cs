/*
 * Holds one optional float setting with its key, default, allowed range and flags for use and
 * changeability. Values outside Min to Max are ignored when set, an unset value reads as 0, and
 * ResetToDefault restores the default. For XML serialization the key is skipped, and Value is
 * written only when a value exists.
 */
using System.Xml.Serialization;

namespace Obbera.Modul.Compliance
{
    public class FloatAttribute
    {
        private string _key;
        /// <summary>
        /// Null means no value; Value then reads 0 while HasValue is false.
        /// </summary>
        private float? _currentVal;
        private float _min;
        private float _max;
        private float? _default;
        private bool _isUsed;
        private bool _isChangeable;

        public FloatAttribute(float val, string key)
        {
            Initialize(val, key);
        }

        public FloatAttribute(string key)
        {
            Initialize(null, key);
        }

        public FloatAttribute()
        {
            Initialize(null, "");
        }

        /// <summary>
        /// A null Default clears the value, leaving HasValue false.
        /// </summary>
        public void ResetToDefault()
        {
            _currentVal = Default;
        }

        /// <summary>
        /// The starting value also becomes the default, so ResetToDefault returns to what the
        /// constructor received. The range starts at the full float range, so any finite value is
        /// accepted until Min or Max is narrowed.
        /// </summary>
        private void Initialize(float? val, string key)
        {
            Key = key;
            _currentVal = val;
            Default = val;
            Min = float.MinValue;
            Max = float.MaxValue;
            IsChangeable = true;
            IsUsed = false;
        }

        [XmlIgnore]
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        public float Value
        {
            get
            {
                if (_currentVal != null)
                {
                    return _currentVal.Value;
                }
                else
                {
                    return 0.0f;
                }
            }
            // Out-of-range values are dropped silently, e.g. with Min 0 and Max 10, setting 12
            // keeps the old value; NaN fails both comparisons and is never stored.
            set
            {
                if (value >= Min && value <= Max)
                {
                    _currentVal = value;
                }
            }
        }

        /// <summary>
        /// XmlSerializer calls this through the ShouldSerializeValue naming pattern, so an unset
        /// value is left out of the XML instead of being written as 0.
        /// </summary>
        public bool ShouldSerializeValue()
        {
            return HasValue;
        }

        public bool HasValue
        {
            get
            {
                return (_currentVal != null);
            }
        }

        public float Min
        {
            get
            {
                return _min;
            }
            set
            {
                _min = value;
            }
        }

        public float Max
        {
            get
            {
                return _max;
            }
            set
            {
                _max = value;
            }
        }
                
        public float? Default
        {
            get
            {
                return _default;
            }
            set
            {
                _default = value;
            }
        }

        public bool IsUsed
        {
            get
            {
                return _isUsed;
            }
            set
            {
                _isUsed = value;
            }
        }


        public bool IsChangeable
        {
            get
            {
                return _isChangeable;
            }
            set
            {
                _isChangeable = value;
            }
        }
    }
}
