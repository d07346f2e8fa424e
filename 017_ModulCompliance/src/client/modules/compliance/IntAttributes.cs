/*
 * Holds one optional int setting with key, default, allowed range and flags for use and
 * changeability. Values outside Min to Max are ignored when set, an unset value reads as 0, and
 * ResetToDefault restores the default. The key is excluded from XML serialization.
 */
using System.Xml.Serialization;

namespace Obbera.Modul.Compliance
{
    public class IntAttribute
    {
        private string _key;
        private int? _currentVal;
        private int _min;
        private int _max;
        private int? _default;
        private bool _isUsed;
        private bool _isChangeable;

        /// <summary>
        /// Unlike FloatAttribute's parameterless constructor, this one starts with value and
        /// default 0, so HasValue is true; only the int? constructor can start without a value.
        /// </summary>
        public IntAttribute()
        {
            _currentVal = 0;
            _default = 0;
            Min = int.MinValue;
            Max = int.MaxValue;
            IsChangeable = true;
            IsUsed = false;
            Key = "";
        }

        /// <summary>
        /// Runs the parameterless constructor first, then replaces value and default; passing null
        /// gives an attribute without value whose ResetToDefault also clears it.
        /// </summary>
        public IntAttribute( int? val ) : this()
        {
            _currentVal = val;
            Default = val;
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

        public int Value
        {
            get
            {
                if (_currentVal != null)
                {
                    return (int)_currentVal;
                }
                else
                {
                    return 0;
                }
            }
            // Out-of-range values are ignored, e.g. with Min 1 and Max 99, setting 0 keeps the
            // previous value.
            set
            {
                if (value >= Min && value <= Max)
                {
                    _currentVal = value;
                }
            }
        }

        public bool HasValue
        {
            get
            {
                return (_currentVal != null);
            }
        }

        public int Min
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

        public int Max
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

        public int? Default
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

        public void ResetToDefault()
        {
            _currentVal = Default;
        }
    }
}
