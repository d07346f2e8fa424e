using System;
using Infragistics.Win.UltraWinGrid;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
    /// <summary>
    /// Infragistics calls Begin once, Aggregate once per row and End once. The result averages a
    /// column over the rows whose time is later than the DateTime in summarySettings.Tag.
    /// </summary>
    internal class AverageMeasureValueCalculator : ICustomSummaryCalculator
    {
		private int m_iCount;									// Anzahl Zeilen im Durchschnitt
		private DateTime m_timeStart;							// Startzeit beim Zaehlen
		private double m_fSum;									// Calculator-Summe
		private int m_iPrecision;								// Stellen
		private bool m_bNotFirstColumn;							// insgesamt nicht erste Spalte fuer Zaehllung

		internal AverageMeasureValueCalculator()
			: base()
		{
        }

        public void BeginCustomSummary(SummarySettings summarySettings, RowsCollection rows)
        {
			// The parsed number is thrown away. Only the flag matters: a numeric Key marks a value
			// column, while a non-numeric Key marks the time column, which only shows its Key.
			m_bNotFirstColumn = Int32.TryParse(summarySettings.Key, out m_iCount);	// 1. Spalte nur der Key gesetzt
			m_iCount = 0;
			m_fSum = 0.0;
			// Tag must hold a DateTime, or this cast throws.
			m_timeStart = (DateTime)summarySettings.Tag;
			m_iPrecision = 0;
		}

        public void AggregateCustomSummary(SummarySettings summarySettings, UltraGridRow row)
        {
			if (!m_bNotFirstColumn)													// 1. Spalte nur der Key gesetzt
			{
				return;
			}
			// Column 0 holds the row time as a string in the current culture.
			DateTime time = DateTime.Parse((string)row.GetCellValue(summarySettings.SourceColumn.Band.Columns[0]), System.Globalization.DateTimeFormatInfo.CurrentInfo);
			// Strictly later, so a row stamped exactly at the start time is left out.
			if (time > m_timeStart)
			{
				// A value that cannot be parsed, such as an empty cell, is skipped and not
				// counted.
				try
				{
					string sValue = (string)row.GetCellValue(summarySettings.SourceColumn);					// Wert aus der bisherigen Spalte
					double fValue = Convert.ToDouble(sValue, System.Globalization.NumberFormatInfo.CurrentInfo);	// umwandeln in double

					m_fSum += fValue;														// Summe bilden
					m_iCount++;															// Zaehler fuer Durchschnittsbild inkr.
					// Decimals come from the last counted value that has a separator: "12,345"
					// gives 3.
					int i = sValue.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);	// z.B. "," fliefiessender Dezimalpunkt
					if (i >= 0)
					{
						m_iPrecision = sValue.Length - i - 1;							// Differenz der Stellen
					}
				}
				catch
				{
				}
			}
		}

        public object EndCustomSummary(SummarySettings summarySettings, RowsCollection rows)
        {
			if (!m_bNotFirstColumn)													// 1. Spalte nur der Key gesetzt
			{
				return summarySettings.Key;												// die Zeitspalte zeigt nur vom Anfang bis Ende
			}
			if (m_iCount > 0)
			{
				// Example: a sum of 30.5 over 2 rows with precision 2 gives "15.25".
				return (m_fSum / m_iCount).ToString("F" + m_iPrecision.ToString());
			}
			return "-";
        }
    }
}
