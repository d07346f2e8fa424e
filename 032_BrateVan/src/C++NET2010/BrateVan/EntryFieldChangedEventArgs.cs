/*
 * Event data describing the entry field that has just become active: whether it is required, its
 * lower and upper limits, and a hint string. Single.NaN stands for a missing limit, and
 * DataSheetEditDialog tests for it with Single.IsNaN to decide whether to show a Min or Max line.
 */
using System;


namespace BrateVan
{

    /* Event arguments for setting minimum and maximum value of entry edit field */
    public class EntryFieldChangedEventArgs : EventArgs
    {
        private bool m_bRequired;
        /// <summary>
        /// NaN, not zero, marks an absent bound, because zero is a valid limit.
        /// </summary>
        private float m_fMinValue;
        private float m_fMaxValue;
        private String m_strHint;

        public EntryFieldChangedEventArgs()
        {
            // By default a field is optional and unbounded, with an empty hint.
            m_bRequired = false;
            m_fMinValue = Single.NaN;
            m_fMaxValue = Single.NaN;
            m_strHint = String.Empty;

            return;
        }

        public EntryFieldChangedEventArgs(bool bRequired, float fMinValue, float fMaxValue, String strHint)
        {
            m_bRequired = bRequired;
            m_fMinValue = fMinValue;
            m_fMaxValue = fMaxValue;
            m_strHint = strHint;

            return;
        }

        /* 
         *  Properties
         */

        public bool Required
        {
            get { return m_bRequired; }
            set { m_bRequired = value; }
        }

        public float MinValue
        {
            get { return m_fMinValue; }
            set { m_fMinValue = value; }
        }

        public float MaxValue
        {
            get { return m_fMaxValue; }
            set { m_fMaxValue = value; }
        }

        public String Hint
        {
            get { return m_strHint; }
            set { m_strHint = value; }
        }
    }
}
