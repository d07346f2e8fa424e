/*
 * Keeps a table of analyzer readings and running statistics for six channels (O2, CO, NO, NO2,
 * cell temperature, flow) inside a shared MeasureData object. AddDataRow feeds each reading into
 * one MeasureDataColumnInfo per channel. It then appends a formatted text row to MeasureData.Data,
 * copies each channel's MeanAverage and MaxSingleValueDeviation back into MeasureData, and raises
 * DataIsChanged. ResetResults empties the table, re-creates the channel objects and blanks the
 * displayed gas results. The returned lists follow the order O2, CO, NO, NO2, CellTemp, Flow, so
 * entries at the same index belong together across lists.
 */
using System;
using System.Collections;
using System.Data;
using ElnoRex;

namespace Obbera.Modul.Compliance
{
	//----------------------------------------------------------
	// Class MeasureDataManager
	//----------------------------------------------------------
	internal class MeasureDataManager
	{
		//----------------------------------------------------------
		// Local Definitions
		//----------------------------------------------------------
		private enum MeasureColumns
		{
			/// <summary>
			/// Column positions in MeasureData.Data; they match the indexes AddDataRow writes (0 =
			/// phase text, 1 = elapsed time as minutes:seconds, 2-7 = formatted readings), so
			/// changing one side means changing the other.
			/// </summary>
			ColumnPhase = 0,
			ColumnTime = 1,
			ColumnO2 = 2,
			ColumnCO = 3,
			ColumnNO = 4,
			ColumnNO2 = 5,
			ColumnCellTemp = 6,
			ColumnFlow = 7,
		}

		//----------------------------------------------------------
		// Local Constants
		//----------------------------------------------------------
		private const int MaxCycles = 99;

		//----------------------------------------------------------
		// Local Variables
		//----------------------------------------------------------
		private MeasureData _measureData;


		//----------------------------------------------------------
		// Constructor
		//----------------------------------------------------------
		public MeasureDataManager(MeasureData measureData)
		{
            _measureData = measureData;
			// Has to run before AddDataRow, which calls AddValue on all six channel objects
			// without null checks.
			InitMeasureDataColumnInfo();
		}


		//----------------------------------------------------------
		// Property - MeasureDataColumnInfo
		//----------------------------------------------------------
        public MeasureDataColumnInfo O2
		{
			// Each channel object is replaced by a fresh one in InitMeasureDataColumnInfo on
			// construction and on ResetResults, so a reference a caller keeps goes stale after a
			// reset.
			get;
			set;
		}

        public MeasureDataColumnInfo CO
		{
			get;
			set;
		}

        public MeasureDataColumnInfo NO
		{
			get;
			set;
		}

        public MeasureDataColumnInfo NO2
		{
			get;
			set;
		}

        public MeasureDataColumnInfo CellTemp
		{
			get;
			set;
		}

        public MeasureDataColumnInfo Flow
		{
			get;
			set;
		}


		//----------------------------------------------------------
		// Public Methods
        /// <summary>
        /// Fügt eine neue Zeile mit den uebergebenen Werten ein
        /// </summary>
        /// <param name="isTestPhase">true: Innerhalb eines Messzyklus', false: Ruhephase</param>
        /// <param name="testCycleId">Nummer des aktuellen Messzyklus</param>
        /// <param name="phase">aktuelle Phase</param>
        /// <param name="time">GesamtZeit</param>
        /// <param name="analyzer">Analysewerte</param>
		public void AddDataRow(Boolean isTestPhase, int testCycleId, String phase, TimeSpan time, AnalyzerConnector analyzer)
		{
			// Readings less than one second after the start are dropped entirely, with no
			// statistics update, no row and no DataIsChanged; e.g. time 0.4 s returns here.
			if( time.TotalSeconds < 1.0)
			{
				return;
			}
			// Gemitteltes Measurement setzen
            O2.AddValue(isTestPhase, analyzer.O2, testCycleId);
            CO.AddValue(isTestPhase, analyzer.CO, testCycleId);
            NO.AddValue(isTestPhase, analyzer.NO, testCycleId);
            NO2.AddValue(isTestPhase, analyzer.NO2, testCycleId);
            CellTemp.AddValue(isTestPhase, analyzer.CellTemp, testCycleId);
            Flow.AddValue(isTestPhase, analyzer.Flow, testCycleId);

            // Decimal places differ per channel (O2 and flow 2, CO and NO 0, NO2 and cell
            // temperature 1), and NaN becomes "-". These strings are what GetCurrentMeasureValues
            // returns and what StringToDouble later parses, where "-" turns into 0.
            String strO2 = analyzer.O2.ToString("F2");
            if (float.IsNaN(analyzer.O2)) strO2 = "-";
            String strCO = analyzer.CO.ToString("F0");
            if (float.IsNaN(analyzer.CO)) strCO = "-";
            String strNO = analyzer.NO.ToString("F0");
            if (float.IsNaN(analyzer.NO)) strNO = "-";
            String strNO2 = analyzer.NO2.ToString("F1");
            if (float.IsNaN(analyzer.NO2)) strNO2 = "-";
            String strCellTemp = analyzer.CellTemp.ToString("F1");
            if (float.IsNaN(analyzer.CellTemp)) strCellTemp = "-";
            String strFlow = analyzer.Flow.ToString("F2");
            if (float.IsNaN(analyzer.Flow)) strFlow = "-";

            DataRow newRow = _measureData.Data.NewRow();
			newRow[0] = phase;
			// Hours are folded into minutes so the cell is always minutes:seconds; e.g. 1 h 5 min
			// 7 s gives "65:07", and 4 min 3 s gives "4:03".
			if( time.Hours > 0)
			{
				newRow[1] = (60 * time.Hours + time.Minutes).ToString() + ":" + time.Seconds.ToString().PadLeft(2, '0');
			}
			else
			{
				newRow[1] = time.Minutes.ToString() + ":" + time.Seconds.ToString().PadLeft(2, '0');
			}
			newRow[2] = strO2;
			newRow[3] = strCO;
			newRow[4] = strNO;
			newRow[5] = strNO2;
			newRow[6] = strCellTemp;
			newRow[7] = strFlow;
			
			_measureData.Data.Rows.Add(newRow);
			
			// Alle Werte mit float-Konvertierung angleichen
            _measureData.FMeanO2 = O2.MeanAverage;
            // The channel statistics already include this reading and are copied into MeasureData
            // before DataIsChanged is raised, so listeners see the table and the figures in step.
            _measureData.FMeanCO = CO.MeanAverage;
			_measureData.FMeanNO = NO.MeanAverage;
			_measureData.FMeanNO2 = NO2.MeanAverage;
			_measureData.FMeanCellTemp = CellTemp.MeanAverage;
			_measureData.FMeanFlow = Flow.MeanAverage;

            _measureData.FDevO2 = O2.MaxSingleValueDeviation;
            _measureData.FDevCO = CO.MaxSingleValueDeviation;
            _measureData.FDevNO = NO.MaxSingleValueDeviation;
            _measureData.FDevNO2 = NO2.MaxSingleValueDeviation;
            _measureData.FDevCellTemp = CellTemp.MaxSingleValueDeviation;
            _measureData.FDevFlow = Flow.MaxSingleValueDeviation;

			_measureData.DataIsChanged();
		}

		public void ResetResults()
		{
			_measureData.Data.Rows.Clear();
			
            // start time has be updated, because measurement values will be cut (first measurement needs to be rintialized from now on)
            _measureData.StartTime = DateTime.Now; 
            
            // Re-creating the channel objects discards all accumulated values, so means and
            // deviations restart with the next AddDataRow.
            InitMeasureDataColumnInfo();

			// The text results of the four gas channels are blanked. The float FMean and FDev
			// fields are not touched here and keep their values until the next AddDataRow
			// overwrites them.
			_measureData.MeanO2 = "-";
			_measureData.DevO2 = "-";
			_measureData.DecisionO2 = "-";

			_measureData.MeanNO = "-";
			_measureData.DevNO = "-";
			_measureData.DecisionNO = "-";

			_measureData.MeanCO = "-";
			_measureData.DevCO = "-";
			_measureData.DecisionCO = "-";

			_measureData.MeanNO2 = "-";
			_measureData.DevNO2 = "-";
			_measureData.DecisionNO2 = "-";

			_measureData.DataIsChanged();
		}

		/// <summary>
        /// 1.Spalte aller kollektierten Daten / Messwerte 
        /// </summary>
		// Übergabeparameter:	1.Spalte der Messwerte aller kollektierten Daten
		//						beispielsweise AnalyzeValueO2
		// Rückgabewert:		Keine
		public void GetColumnsOfTimeSinceStartAndMeasureValue(ArrayList colO2, ArrayList colCO, ArrayList colNO, ArrayList colNO2,
															 ArrayList colCellTemp, ArrayList colFlow)
		{
			// Appends to whatever the lists already hold, as interleaved pairs of elapsed minutes
			// and that channel's value, so n rows add 2n entries per list; e.g. a row with time
			// "2:30" adds 2.5 and then the parsed reading to each list.
			double timeSinceStart = 0;
            foreach (DataRow row in _measureData.Data.Rows)
			{
				timeSinceStart = DateTimeStringToMin((string)row[(int)MeasureColumns.ColumnTime]);

				colO2.Add(timeSinceStart);
				colCO.Add(timeSinceStart);
				colNO.Add(timeSinceStart);
				colNO2.Add(timeSinceStart);
				colCellTemp.Add(timeSinceStart);
				colFlow.Add(timeSinceStart);

				// AddRows für Daten
				colO2.Add(StringToDouble((string)row[(int)MeasureColumns.ColumnO2]));
				colCO.Add(StringToDouble((string)row[(int)MeasureColumns.ColumnCO]));
				colNO.Add(StringToDouble((string)row[(int)MeasureColumns.ColumnNO]));
				colNO2.Add(StringToDouble((string)row[(int)MeasureColumns.ColumnNO2]));
				colCellTemp.Add(StringToDouble((string)row[(int)MeasureColumns.ColumnCellTemp]));
				colFlow.Add(StringToDouble((string)row[(int)MeasureColumns.ColumnFlow]));
			}
		}
		
        /// <summary>
        /// String zu Double konvertieren
        /// </summary>
		private double StringToDouble(string s)
		{
			double result;
			// Parses with the current culture. Anything unparsable, such as the "-" written for
			// NaN, yields 0 rather than an exception.
			if (double.TryParse(s, out result))
			{
				return result;
			}
			return 0;
		}
		
        /// <summary>
        /// Umrechung eines Zeit-String in double-Minuten
        /// </summary>
		/// <param name="s">Zeit-String im Format HH:MM:SS</param>
		private double DateTimeStringToMin(string s)
		{
			double hour = 0.0;
			// Parts are read from the right. The last part is seconds, the one before is added as
			// whole minutes, and a third part from the right is multiplied by 60; hour holds the
			// result in minutes. E.g. "65:07" gives 65 + 7/60 ≈ 65.117, "1:05:07" gives the same
			// value, and an empty string gives 0.
			String[] timeAllUnits = s.Split(new Char[]{':'});
			double sec = 0.0;
			double min = 0.0;
			
			// Uhrzeit von rechts nach links zerlegen 
			if (!double.TryParse(timeAllUnits[timeAllUnits.Length-1], out sec)) sec = 0;
			if (timeAllUnits.Length > 1 && !double.TryParse(timeAllUnits[timeAllUnits.Length-2], out hour)) hour = 0;
			if (timeAllUnits.Length > 2 && !double.TryParse(timeAllUnits[timeAllUnits.Length-3], out min)) min = 0;
			
			// Wert in Minuten umrechnen
			hour += ( sec / 60.0);
			hour += (min * 60.0);
   
			return hour;
		}

		/// <summary>
        /// Liste aller Labels für Messwerttext =>Einheiten der Spalten
        /// </summary>
		// Übergabeparameter:	keine
		// Rückgabewert:		Liste aller Unittexts incl. ID ersetzt
		public ArrayList GetUnitTexts()
		{
			// Entries correspond by index to GetChannelTitlesResourceString and the Get*Values
			// lists: percent for O2, PPM for the three gases, then Centigrade and Cfm.
			ArrayList unitTexts = new ArrayList
			{
				Unit.GetUnitName( Einheit.Percent),
                Unit.GetUnitName(Einheit.PPM),
				Unit.GetUnitName( Einheit.PPM),
				Unit.GetUnitName( Einheit.PPM),
				Unit.GetUnitName( Einheit.Centigrade),
				Unit.GetUnitName( Einheit.Cfm)
			};
			return unitTexts;
		}

		/// <summary>
        /// Liste aller Ressource-Strings der Channeltitles
        /// </summary>
		// Übergabeparameter:	keine
		// Rückgabewert:		Liste der Resource-Strings
		public ArrayList GetChannelTitlesResourceString()
		{
			// The same keys that InitMeasureDataColumnInfo gives each channel object.
			ArrayList columnTitlesResourceString = new ArrayList
			{
                "Label.O2.Text",
				"Label.CO.Text",
				"Label.NO.Text",
				"Label.NO2.Text",
                "Column.CellTemp.Text",
				"Column.Flow.Text"
			};
			return columnTitlesResourceString;
		}

		public ArrayList GetCurrentMeasureValues()
		{
			ArrayList currValues = new ArrayList();

			// An empty table yields six "-" placeholders, so callers get one entry per channel
			// either way.
			if (_measureData.Data.Rows.Count == 0)
			{
				for (int i = 0 ; i < 6 ;)
				{
					currValues.Add("-");
					i++;
				}
			}
			else
			{
				// Otherwise the cells of the most recent row are returned as stored, i.e. the
				// formatted strings including "-" for NaN.
				DataRow actRow = _measureData.Data.Rows[_measureData.Data.Rows.Count-1];
                currValues.Add(actRow[(int)MeasureColumns.ColumnO2]);
                currValues.Add(actRow[(int)MeasureColumns.ColumnCO]);
                currValues.Add(actRow[(int)MeasureColumns.ColumnNO]);
                currValues.Add(actRow[(int)MeasureColumns.ColumnNO2]);
                currValues.Add(actRow[(int)MeasureColumns.ColumnCellTemp]);
				currValues.Add(actRow[(int)MeasureColumns.ColumnFlow]);
			}
			
			return currValues;
		}

		public ArrayList GetCurrentMeanValues()
		{
			// Returns the text results held in MeasureData; AddDataRow does not write these and
			// only sets the float FMean fields.
			return new ArrayList
			{
				_measureData.MeanO2,
				_measureData.MeanCO,
                _measureData.MeanNO,
                _measureData.MeanNO2,
                _measureData.MeanCellTemp,
				_measureData.MeanFlow
			};
		}

		public ArrayList GetCurrentDevValues()
		{
			return new ArrayList
			{
				_measureData.DevO2,
                _measureData.DevCO,
				_measureData.DevNO,
				_measureData.DevNO2,
				_measureData.DevCellTemp,
                _measureData.DevFlow
			};
		}
		
		//----------------------------------------------------------
		// Initializations of Modul functionality
		// Initialisierung der wesentlichen Modulbestandteile
		//----------------------------------------------------------

		private void InitMeasureDataColumnInfo()
		{
            // Each channel is built with MaxCycles (99), its title resource key and its unit,
            // matching the titles and units lists returned above.
            O2 = new MeasureDataColumnInfo(MaxCycles, "Label.O2.Text", Einheit.Percent);
            CO = new MeasureDataColumnInfo(MaxCycles, "Label.CO.Text", Einheit.PPM);
            NO = new MeasureDataColumnInfo(MaxCycles, "Label.NO.Text", Einheit.PPM);
            NO2 = new MeasureDataColumnInfo(MaxCycles, "Label.NO2.Text", Einheit.PPM);
            CellTemp = new MeasureDataColumnInfo(MaxCycles, "Column.CellTemp.Text", Einheit.Centigrade);
            Flow = new MeasureDataColumnInfo(MaxCycles, "Column.Flow.Text", Einheit.Cfm);
			
		}
	}
}
