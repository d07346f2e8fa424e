/*
 * Holds an optional string setting with a default and flags for use and changeability. It has no
 * range check and no key, and counts a value as present only when it is not null, empty or
 * whitespace.
 */
namespace Obbera.Modul.Compliance
{
    class StringAttribute
    {
        private string _currentVal;
        private string _default;
        private bool _isUsed;
        private bool _isChangeable;

        /// <summary>
        /// The given string becomes both value and default, so ResetToDefault returns to it unless
        /// Default is changed later.
        /// </summary>
        public StringAttribute(string val)
        {
            Value = val;
            Default = val;
            IsChangeable = true;
            IsUsed = false;
        }

        public string Value
        {
            get
            {
                return _currentVal;
            }
            set
            {
                _currentVal = value;
            }
        }

        /// <summary>
        /// A value of " " reads as absent even though Value is not null.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return (!string.IsNullOrWhiteSpace(_currentVal));
            }
        }

        public string Default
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
