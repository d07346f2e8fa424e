/*
 * Carries a progress step from a modul to its parent. Interface.OnProgress(iActual, iMaximum,
 * bShowPercent) passes its arguments in the same order to the three-argument constructor and
 * raises the Progress event with the result.
 */
using System;

namespace Obbera.Modul
{
    /// <summary>
    /// Defines a progress event args
    /// called to tell parent the changed values of this modul
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        private int m_iValue;
        private int m_iMaximum;
        private bool m_bShowPercent;

        /// <summary>
        /// Without arguments the object reports Value -1 of Maximum 100, with no percent display.
        /// </summary>
        public ProgressEventArgs()
        {
            m_bShowPercent = false;
            m_iMaximum = 100;
            m_iValue = -1;
        }

        /// <summary>
        /// No range check ties Value to Maximum here or in the setters, so a value above Maximum
        /// passes through unchanged.
        /// </summary>
        public ProgressEventArgs(int iValue, int iMaximum, bool bShowPercent)
        {
            m_iMaximum = iMaximum;
            m_iValue = iValue;
            m_bShowPercent = bShowPercent;
        }

        public int Value
        {
            get
            {
                return m_iValue;
            }
            set
            {
                m_iValue = value;
            }
        }

        public int Maximum
        {
            get
            {
                return m_iMaximum;
            }
            set
            {
                m_iMaximum = value;
            }
        }

        public bool ShowPercent
        {
            get
            {
                return m_bShowPercent;
            }
            set
            {
                m_bShowPercent = value;
            }
        }
    }
}
