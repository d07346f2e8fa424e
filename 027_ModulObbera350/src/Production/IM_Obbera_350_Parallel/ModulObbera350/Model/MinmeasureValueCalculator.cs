/*
 * Computes the smallest numeric cell value in a grid column among rows dated after a start time.
 * It follows the ICustomSummaryCalculator sequence: BeginCustomSummary, then
 * AggregateCustomSummary for each row, then EndCustomSummary. BeginCustomSummary resets the state
 * that the other two read.
 */
using System;
using System.Globalization;
using Infragistics.Win.UltraWinGrid;
using ElnoRex.Obbera350;
using DalmeRex;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
    /// <summary>
    /// Summierungsklasse für den UltraSummaryRow-Mechanismus.
    /// Berechnet den minimalen Messwert, der seit der im Tag der SummarySettings eingetragenen Startzeit
    /// gemessen wurde.
    /// </summary>
    internal class MinMeasureValueCalculator : ICustomSummaryCalculator
    {
        private System.DateTime m_timeStart;
        private double m_fMin;
        private int m_iPrecision;
        private bool m_bNotFirstColumn;
        internal MinMeasureValueCalculator()
        {
        }
        public void BeginCustomSummary(SummarySettings summarySettings, RowsCollection rows)
        {
            int iDummy;
            // Only summaries whose Key parses as an integer are computed. For any other key the
            // per-row step does nothing and the result is the key text itself.
            m_bNotFirstColumn = int.TryParse(summarySettings.Key, out iDummy);
            m_fMin = float.MaxValue;
            m_timeStart = (System.DateTime)summarySettings.Tag;
            m_iPrecision = 0;
        }
        public void AggregateCustomSummary(SummarySettings summarySettings, UltraGridRow row)
        {
            if (!m_bNotFirstColumn)
                return;
            // The row's date comes from the band's first column, parsed with the current culture,
            // and only rows strictly later than the Tag start time count.
            System.DateTime dateCurrent = System.DateTime.Parse((string)row.GetCellValue(summarySettings.SourceColumn.Band.Columns[0]), System.Globalization.DateTimeFormatInfo.CurrentInfo);
            if (dateCurrent > m_timeStart)
            {
                try
                {
                    string strValue = (string)row.GetCellValue(summarySettings.SourceColumn);
                    double fValue = Convert.ToDouble(strValue, NumberFormatInfo.CurrentInfo);
                    if (fValue < m_fMin)
                        m_fMin = fValue;
                    // The precision follows the last parsed value that holds a decimal separator.
                    // For example, "3,25" with a comma separator gives 2 decimals.
                    int index = strValue.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    if (index >= 0)
                        m_iPrecision = strValue.Length-index-1;
                }
                catch
                {
                }
            }
        }

        public object EndCustomSummary(SummarySettings summarySettings, RowsCollection rows)
        {
            if (!m_bNotFirstColumn)
                return summarySettings.Key;
            // If the minimum is still at its start value, no row qualified, so "-" is shown.
            if (m_fMin != float.MaxValue)
                return m_fMin.ToString("F"+m_iPrecision.ToString());
            return "-";
        }
    }
}
