/*
 * Data types passed between the maritime module and its tab pages: a state record, measured values
 * with unit and identifier, log entries, and the event arguments that carry them. It also has an
 * Infragistics grid summary calculator that reports a column's maximum measured value after a
 * start time.
 */
using System;
using System.Collections.ObjectModel;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ElnoRex.Obbera350;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
  /// <summary>
  /// A plain record of one state; the parameterless constructor gives an unnamed, zero-duration
  /// state that finishes immediately, with both status boxes blank.
  /// </summary>
  internal class ParallelState
  {
    public String Name;
    public StatusBox StatusBox1;
    public StatusBox StatusBox2;
    public Int32 Duration;
    public FinishCondition FinishCondition;
    public String NextState;
    public Int32 TakeMeasureValue;

    public ParallelState()
    {
      this.Name = String.Empty;
      this.StatusBox1 = StatusBox.s1Blank; // wenn StatusBox nicht angegeben wird, wird sie auf leer gesetzt! Bei einer AreaProperty 'class' fehlen nämlich diese Angaben in der xml.
      this.StatusBox2 = StatusBox.s1Blank;
      this.NextState = String.Empty;
      this.Duration = 0;
      this.FinishCondition = FinishCondition.Immediate;
      this.TakeMeasureValue = 0;
    }
    public ParallelState(String strName, StatusBox statusBox1, StatusBox statusBox2, Int32 iDuration, FinishCondition finishCondition, String strNextState, Int32 iTakeMeasureValue)
    {
      this.Name = strName;
      this.StatusBox1 = statusBox1;
      this.StatusBox2 = statusBox2;
      this.NextState = strNextState;            // ist hier nur die erste von n Folgezuständen, die anderen werden in AreaValue kodiert
      this.Duration = iDuration;
      this.FinishCondition = finishCondition;
      this.TakeMeasureValue = iTakeMeasureValue;
    }
  }

  internal class ActualValues : Collection<ActualValue>
  {
    public ActualValues() { }
  }

  /// <summary>
  /// Value is kept as text in the current culture's number format; the module rewrites it when
  /// writing ActualValues.txt.
  /// </summary>
  internal class ActualValue
  {
    public int Identifier;
    public string Value = string.Empty;
    public string Unit = string.Empty;

    public ActualValue(string strValue, string strUnit, int iID)
    {
      this.Value = strValue;
      this.Unit = strUnit;
      this.Identifier = iID;
    }
  }

  internal class NewActualValueEventArgs : EventArgs
  {
    private ActualValues m_actualValues;

    public NewActualValueEventArgs()
    {
      m_actualValues = null;
    }
    public NewActualValueEventArgs(ActualValues actualValues)
    {
      m_actualValues = actualValues;
    }

    public ActualValues ActualValues { get { return m_actualValues; } set { m_actualValues = value; } }
  }

  internal class Log
  {
    public DateTime Time;
    public LogState LogState;
    public String Message;

    public Log(LogState state, DateTime timeStamp, String strMessage)
    {
      this.Time = timeStamp;
      this.LogState = state;
      this.Message = strMessage;
    }
  }

  internal class ProtocolEventArgs : EventArgs
  {
    private Log m_log;

    public ProtocolEventArgs()
    {
      m_log = null;
    }
    public ProtocolEventArgs(Log log)
    {
      m_log = log;
    }

    public Log Log { get { return m_log; } set { m_log = value; } }
  }

  // max value for use in a column of a UltragridBand
  internal class MaxMeasureValueCalculator : ICustomSummaryCalculator
  {
    DateTime m_timeStart;
    double m_fMax;
    int m_iPrecision;
    bool m_bNotFirstColumn;

    internal MaxMeasureValueCalculator()
    {
    }

    /// <summary>
    /// Called once per summary pass. A summary key that parses as an integer marks a measure
    /// column; with any other key the summary simply shows the key. Tag must hold the start
    /// DateTime, or the cast throws. The maximum starts at Single.MinValue and the precision at 0.
    /// </summary>
    public void BeginCustomSummary(SummarySettings summarySettings, RowsCollection rows)
    {
      int iIdentifier = 0;
      m_bNotFirstColumn = Int32.TryParse(summarySettings.Key, out iIdentifier);
      m_fMax = Single.MinValue;
      m_timeStart = (DateTime)summarySettings.Tag;
      m_iPrecision = 0;
    }

    public void AggregateCustomSummary(SummarySettings summarySettings, UltraGridRow row)
    {
      if (!m_bNotFirstColumn)
      {
        return;
      }

      // Only rows whose first-column time, parsed in the current culture, is later than the start
      // are counted; a time that cannot be parsed throws out of the summary.
      DateTime timeValue = DateTime.Parse((String)row.GetCellValue(summarySettings.SourceColumn.Band.Columns[0]), System.Globalization.DateTimeFormatInfo.CurrentInfo);
      if (timeValue > m_timeStart)
      {
        try
        {
          String strValue = (String)row.GetCellValue(summarySettings.SourceColumn);
          Double fValue = Convert.ToDouble(strValue, System.Globalization.NumberFormatInfo.CurrentInfo);
          if (fValue > m_fMax)
          {
            m_fMax = fValue;
          }
          // Precision is the number of digits after the decimal separator in the last counted row
          // that has one, not necessarily the row with the maximum; a cell that fails to parse is
          // skipped before this step.
          int iIndex = strValue.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
          if (iIndex >= 0)
          {
            m_iPrecision = strValue.Length - iIndex - 1;
          }
        }
        catch
        {
          // switch to alarm pressed or similar
        }
      }
    }

    /// <summary>
    /// Returns the maximum formatted with that precision. For example, a maximum of 12,5 with the
    /// last counted row reading 7,25 gives 12,50 in a comma-decimal culture. If no row raised the
    /// maximum above its start value, the result is a dash.
    /// </summary>
    public Object EndCustomSummary(SummarySettings summarySettings, RowsCollection rows)
    {
        Single fMaxMinimumValue = Single.MinValue;

        if (!m_bNotFirstColumn)
        {
            return summarySettings.Key;
        }

        if (fMaxMinimumValue != m_fMax)
        {
            return m_fMax.ToString("F" + m_iPrecision.ToString());
        }
        else
        {
            return "-";
        }
    }
  }
}
