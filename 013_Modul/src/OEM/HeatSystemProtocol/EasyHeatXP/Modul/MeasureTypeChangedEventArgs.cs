using System;

namespace Obbera.Modul
{
    /// <summary>
    /// Defintes a Type changed event args
    /// called to tell parent the changed values of this modul
    /// </summary>
    public class MeasureTypeChangedEventArgs : EventArgs
    {
        private int m_iMeasureType;

        /// <summary>
        /// Empty args use -1 as the "no measure type" marker rather than 0.
        /// </summary>
        public MeasureTypeChangedEventArgs()
        {
            // define the empty eventargs
            m_iMeasureType = -1;
        }

        /// <summary>
        /// Stored unchecked, so -1 from a caller looks the same as empty args.
        /// </summary>
        public MeasureTypeChangedEventArgs(int iMeasureType)
        {
            // define the event argument
            m_iMeasureType = iMeasureType;
        }

        public int MeasureType
        {
            get
            {
                return m_iMeasureType;
            }
            set
            {
                m_iMeasureType = value;
            }
        }
    }
}
