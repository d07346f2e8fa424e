/*
 * Shows a two-box parallel measurement as a growing grid of text rows and writes those rows out as
 * an Excel workbook, an e-mail attachment and an XML record in the database. Init builds the grid,
 * the state machine and a disabled 5-second timer; StartMeasurement rebuilds the columns from the
 * configured display channels, reads each box's sensor list, adds min/average/max summaries and
 * enables the timer. Each OnTimer tick gets the phase from the state machine and reads both boxes
 * through one device object by switching its CanID. It then fills a row with k-values, online
 * values and error text, and calls SaveData once the next save time has passed. StopMeasurement
 * switches both pumps off and saves the remaining rows without clearing the grid. Every table cell
 * is a string, so the save methods parse times and numbers back out using the current culture.
 */
using System;
using Obbera.UI;
using System.IO;
using System.Data;
using System.Drawing;
using System.Net.Mail;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.Net.Mime;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Documents.Excel;
using SydaTia;
using InstrumentObbera350=ElnoRex.Obbera350;
using Ident350=ElnoRex.Obbera350.Ident350;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
    using Instrument = ElnoRex;
	/// <summary>
	/// Tab page for the parallel mode; the base class supplies m_device, TabPage, Selected and the
	/// OnLog, OnStatusText and OnNewActualValue notifications used below.
	/// </summary>
	internal class TabPageTable : TabPageObbera350Parallel
	{
		private	ResourceManager					m_rm							= null;									// resource
		private	ProgramType						m_programType;															// programType
		private	DalmeRex.Database				m_database						= null;									// DalmeRex.Database
		private	ConfigObbera350Parallel			m_configObbera350Parallel		= null;
		private	UltraGrid						m_ultraGridMeasureData			= null;									// measure data
		private	DataTable						m_dataTableMeasureData			= null;
		/// <summary>
		/// Sensor list of box 1 as read in StartMeasurement; index n here matches index n in
		/// m_fSensorValues1.
		/// </summary>
		private	InstrumentObbera350.Sensor350[]	m_sensors1						= null;
		private	InstrumentObbera350.Sensor350[]	m_sensors2						= null;
		/// <summary>
		/// Latest readings of box 1, index-aligned with m_sensors1. They are reset to NaN on every
		/// tick, so a box that is not measuring gives NaN and ComputeKValues skips it.
		/// </summary>
		private	float[]							m_fSensorValues1				= null;
		private	float[]							m_fSensorValues2				= null;
		/// <summary>
		/// Cell types for which k-values are computed, in the order they are checked.
		/// </summary>
		private InstrumentObbera350.CellTypes[]	m_cellTypes						= null;
		private	System.Windows.Forms.Timer		m_timer							= null;
		/// <summary>
		/// Start of the period covered by the next save; SaveData moves it forward to the previous
		/// save time.
		/// </summary>
		private	DateTime						m_dateStart;													// actual measure data start time
		/// <summary>
		/// When the timer next saves. It stays at MaxValue until StartMeasurement sets it, so no
		/// save happens before a start.
		/// </summary>
		private	DateTime						m_dateNextSave;													// next automatic save time
		/// <summary>
		/// Re-entrancy guard for OnTimer. StopMeasurement also sets it so that no tick does work
		/// while the boxes are being switched off.
		/// </summary>
		private	bool							m_bInTimer						= false;
		private	bool							m_bStarted						= false;
		/// <summary>
		/// While true, ticks still read values and publish online data but add no row to the table.
		/// It is cleared once a box that the state machine marks for taking values has been read.
		/// </summary>
		private	bool							m_bInitialzing					= false;
		private	StateMachine					m_stateMachine					= null;
		/// <summary>
		/// Timestamp written into the next row; kept on a 5-second grid and also used as the time
		/// of state-change log entries.
		/// </summary>
		private	DateTime						m_timeRow;														// time of last row inserted into dataTable
		// constructor
		public TabPageTable(ResourceManager rm, ProgramType programType, DalmeRex.Database database, InstrumentObbera350.CellTypes[] cellTypes)
		{
			m_programType	= programType;
			m_database		= database;
			m_rm			= rm;
			m_cellTypes		= cellTypes;
			// Sized by cell type only as placeholders; StartMeasurement replaces both arrays with
			// ones sized to the actual sensor lists.
			m_fSensorValues1= new float[m_cellTypes.Length];
			m_fSensorValues2= new float[m_cellTypes.Length];
			m_dateStart		= DateTime.Now;
			m_dateNextSave	= DateTime.MaxValue;
			Tag				= "Table";
			m_bInTimer		= false;
			m_bStarted		= false;
		}
		
		// Init
		public override void Init(ConfigObbera350Parallel configObbera350Parallel)
		{
			// The state-change handler below logs m_timeRow, so the field is given a value before
			// the first state change.
			m_timeRow						= DateTime.Now;
			m_configObbera350Parallel	= configObbera350Parallel;
			TabPage.AutoScroll				= true;
			// Creates the grid and table with the time column only; the channel columns are added
			// in StartMeasurement.
			CreateMeasureDataTable();
			m_stateMachine					= new StateMachine(m_configObbera350Parallel);
			m_stateMachine.StateChanged		+= new System.EventHandler(delegate(object sender, System.EventArgs e)
																		{
																			// Each change of state is logged with the row time
																			// and the localized "new state" label followed by
																			// the state name.
																			OnLog(new Log(LogState.Information, m_timeRow, Localize.GetText(m_rm, "Label.NewState.Text") + ": " + m_stateMachine.StateName));
																		});
			m_bInitialzing					= true;
			m_timer							= new System.Windows.Forms.Timer();
			// Rows are produced on a 5-second grid; OnTimer and the alignment in StartMeasurement
			// both assume this step.
			m_timer.Interval				= 5000;					// 5 sec
			// Only StartMeasurement enables the timer and only StopMeasurement disables it.
			m_timer.Enabled					= false;				// switch it mannually on
			m_timer.Tick					+= new System.EventHandler(OnTimer);
		}

		// SetConnection
		public override void SetConnection(bool bConnected)
		{
			// Losing the connection during a run stops it first, which switches off both pumps and
			// saves the data collected so far.
			if(m_bStarted && !bConnected)
			{
				StopMeasurement();
			}
			base.SetConnection(bConnected);
			// The page can only be used while connected.
			this.Enabled					= bConnected;
		}

		// CreateMeasureDataTable
		private void CreateMeasureDataTable()
		{
			// Grid styling: single band, one scroll region each way, fixed headers, row selection
			// on click, and summaries shown in a footer fixed at the bottom.
			m_ultraGridMeasureData														= new UltraGrid();
			m_ultraGridMeasureData.Dock													= DockStyle.Fill;
			m_ultraGridMeasureData.DisplayLayout.Appearance.BackColor					= Color.Transparent;
			m_ultraGridMeasureData.DisplayLayout.ScrollBarLook.ViewStyle				= Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
			m_ultraGridMeasureData.DisplayLayout.ViewStyle								= Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
			m_ultraGridMeasureData.DisplayLayout.BorderStyle							= UIElementBorderStyle.None;
			m_ultraGridMeasureData.DisplayLayout.CaptionVisible							= DefaultableBoolean.False;
			m_ultraGridMeasureData.DisplayLayout.MaxColScrollRegions					= 1;
			m_ultraGridMeasureData.DisplayLayout.MaxRowScrollRegions					= 1;
			m_ultraGridMeasureData.DisplayLayout.ScrollStyle							= ScrollStyle.Immediate;
			m_ultraGridMeasureData.DisplayLayout.UseFixedHeaders						= true;
			m_ultraGridMeasureData.DisplayLayout.Override.FixedHeaderIndicator			= FixedHeaderIndicator.Button;
			m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleCell				= UIElementBorderStyle.Dotted;
			m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleRow				= UIElementBorderStyle.None;
			Infragistics.Win.Appearance appearance26									= new Infragistics.Win.Appearance();
			appearance26.BorderColor													= System.Drawing.Color.Silver;
			appearance26.TextTrimming													= TextTrimming.EllipsisCharacter;
			m_ultraGridMeasureData.DisplayLayout.Override.CellAppearance				= appearance26;
			m_ultraGridMeasureData.DisplayLayout.Override.CellClickAction				= CellClickAction.RowSelect;
			m_ultraGridMeasureData.DisplayLayout.Override.CellPadding 					= 0;
			m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleSummaryFooter		= UIElementBorderStyle.Solid;
			m_ultraGridMeasureData.DisplayLayout.Override.SummaryFooterCaptionVisible	= DefaultableBoolean.True;
			m_ultraGridMeasureData.DisplayLayout.Override.SummaryFooterCaptionAppearance.BackColor		 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
			m_ultraGridMeasureData.DisplayLayout.Override.SummaryFooterCaptionAppearance.BorderColor	 = Color.Silver;
			m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleSummaryFooterCaption				 = UIElementBorderStyle.Solid;
			m_ultraGridMeasureData.DisplayLayout.Override.SummaryValueAppearance.TextHAlign				 = HAlign.Right;
			m_ultraGridMeasureData.DisplayLayout.Override.SummaryValueAppearance.BackColor				 = Color.White;
			m_ultraGridMeasureData.DisplayLayout.Override.SummaryValueAppearance.ForeColor				 = Color.Black;
			m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleSummaryValue						 = UIElementBorderStyle.Solid;
			m_ultraGridMeasureData.DisplayLayout.Override.SummaryFooterAppearance.BorderColor			 = Color.Silver;
			m_ultraGridMeasureData.DisplayLayout.Override.SummaryDisplayArea							 = SummaryDisplayAreas.BottomFixed;
			Obbera.UI.ColorScheme colorScheme															 = Obbera.UI.ColorScheme.Instance;
			Infragistics.Win.Appearance appearance27													 = new Infragistics.Win.Appearance();
			appearance27.BackColor																		 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
			appearance27.BackColor2																		 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
			appearance27.BackGradientAlignment															 = GradientAlignment.Element;
			appearance27.BackGradientStyle																 = GradientStyle.BackwardDiagonal;
			appearance27.ForeColor																		 = Color.Black;
			appearance27.TextHAlign																		 = HAlign.Left;
			appearance27.ThemedElementAlpha																 = Alpha.Transparent;
			m_ultraGridMeasureData.DisplayLayout.Override.HeaderAppearance								 = appearance27;
			m_ultraGridMeasureData.DisplayLayout.Override.HeaderClickAction              				 = HeaderClickAction.SortMulti;
			m_ultraGridMeasureData.DisplayLayout.Override.RowSelectors                                   = DefaultableBoolean.False;
			m_ultraGridMeasureData.DisplayLayout.AutoFitStyle											 = AutoFitStyle.ExtendLastColumn;
			// Cancels every delete request from the grid, so the user cannot remove rows; the code
			// clears rows on the DataTable directly.
			m_ultraGridMeasureData.BeforeRowsDeleted													+= new BeforeRowsDeletedEventHandler(delegate(object sender, Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventArgs e) { e.Cancel = true; });

			// Bound directly as the grid's data source, so rows and columns added to the table
			// appear in the grid.
			m_dataTableMeasureData																		 = new DataTable("MeasureSystem");
			m_dataTableMeasureData.Columns.Add(Localize.GetText(m_rm, "Column.DateTime.Text"), typeof(string));
			m_ultraGridMeasureData.DataSource															 = m_dataTableMeasureData;
			TabPage.Controls.Add(m_ultraGridMeasureData);
		}
		
		// Start
		public override void StartMeasurement()
		{
			// Rows go before columns, and the time column is re-added first, so column 0 is always
			// the time text that the save methods parse.
			m_dataTableMeasureData.Rows.Clear();
			m_dataTableMeasureData.Columns.Clear();
			m_bInitialzing				= true;
			m_dataTableMeasureData.Columns.Add(Localize.GetText(m_rm, "Column.DateTime.Text"), typeof(string));
			// Spalten initialisieren
			// Spalten in Anzeigefolge eintragen
			for(int i=0; i<m_configObbera350Parallel.DisplayChannels.Length; i++)
			{
				// Column names must match the names built by GetChannelName and
				// ActualOnlineValues, because values are written by column name. A name that does
				// not match throws, and the empty catch blocks ignore it.
				m_dataTableMeasureData.Columns.Add(m_configObbera350Parallel.DisplayChannels[i], typeof(string));
			}
			// Sensor-Infos holen
			m_stateMachine.Start("InitialZeroing", m_device);
			// One device object serves both boxes; setting CanID selects the box that the
			// following calls address.
			m_device.CanID				= m_configObbera350Parallel.Messbox1.CanID;
			m_sensors1					= m_device.GetSensorData();
			m_device.CanID				= m_configObbera350Parallel.Messbox2.CanID;
			m_sensors2					= m_device.GetSensorData();
			// m_fSensorValues initialisieren
			m_fSensorValues1			= new float[m_sensors1.Length];
			m_fSensorValues2			= new float[m_sensors2.Length];
			// timer starten
			m_timer.Enabled				= true;
			// Start-/Speicherzeit setzen
			m_dateStart					= DateTime.Now;
			// For example, at 03:20 with a SaveCycle of 2 the first save is at 04:00.
			m_dateNextSave				= GetNextSaveTime();
			// summaries
			int nColumns				= m_ultraGridMeasureData.DisplayLayout.Bands[0].Columns.Count;
			m_ultraGridMeasureData.DisplayLayout.Bands[0].Summaries.Clear();
			int nIndex					= 0;
			// Adds three custom summaries per column: minimum, average and maximum. Only column 0
			// gets visible localized names; the other columns are keyed by a running index, so
			// column 1 gets "3", "4" and "5".
			for(int i=0; i<nColumns; i++)
			{
				UltraGridColumn ultraGridColumn									= m_ultraGridMeasureData.DisplayLayout.Bands[0].Columns[i];
				// Minimum
				SummarySettings summaryColumn									= m_ultraGridMeasureData.DisplayLayout.Bands[0].Summaries.Add(i == 0 ? Localize.GetText(m_rm, "Label.Minimum.Text") : nIndex.ToString(), SummaryType.Custom, new MinMeasureValueCalculator(), ultraGridColumn, SummaryPosition.UseSummaryPositionColumn, ultraGridColumn);
				summaryColumn.DisplayFormat										= "{0}";
				summaryColumn.Appearance.BorderColor							= Color.Silver;
				summaryColumn.Tag												= DateTime.Now;
				summaryColumn.Appearance.TextHAlign								= (i == 0) ? HAlign.Left : HAlign.Right;
				nIndex++;
			
				// Average
				summaryColumn													= m_ultraGridMeasureData.DisplayLayout.Bands[0].Summaries.Add(i == 0 ? Localize.GetText(m_rm, "Label.Average.Text") : nIndex.ToString(), SummaryType.Custom, new AverageMeasureValueCalculator(), ultraGridColumn, SummaryPosition.UseSummaryPositionColumn, ultraGridColumn);
				summaryColumn.DisplayFormat										= "{0}";
				summaryColumn.Appearance.BorderColor							= Color.Silver;
				summaryColumn.Tag												= DateTime.Now;
				summaryColumn.Appearance.TextHAlign								= (i == 0) ? HAlign.Left : HAlign.Right;
				nIndex++;
			
				// Maximum
				summaryColumn													= m_ultraGridMeasureData.DisplayLayout.Bands[0].Summaries.Add(i == 0 ? Localize.GetText(m_rm, "Label.Maximum.Text") : nIndex.ToString(), SummaryType.Custom, new MaxMeasureValueCalculator(), ultraGridColumn, SummaryPosition.UseSummaryPositionColumn, ultraGridColumn);
				summaryColumn.DisplayFormat										= "{0}";
				summaryColumn.Appearance.BorderColor							= Color.Silver;
				summaryColumn.Tag												= DateTime.Now;
				summaryColumn.Appearance.TextHAlign								= (i == 0) ? HAlign.Left : HAlign.Right;
				nIndex++;
			}
			// Keeps the time column in view when scrolling horizontally.
			m_ultraGridMeasureData.DisplayLayout.Bands[0].Columns[0].Header.Fixed = true;
			ResetSummary();
			m_bStarted					= true;
			m_timeRow					= DateTime.Now;							// first time is actual time
			// Rounds up to the next multiple of 5 seconds. At second 17 it adds (60-17)%5 = 3 to
			// reach second 20; at second 20 or 0 it adds nothing.
			m_timeRow					= m_timeRow.AddSeconds((60 - m_timeRow.Second) % 5);	// make it M5
			Selected					= true;
		}

		// Stop
		public override void StopMeasurement()
		{
			// Safe to call when no run is active, as SetConnection does on every disconnect.
			if(!m_bStarted)
				return;
			m_device.StopOnline();
			m_timer.Enabled				= false;
			// Set before the boxes are switched off so that no tick in progress can start reading
			// while shutdown runs.
			m_bInTimer					= true;
			// switch off both boxes
			m_device.CanID				= m_configObbera350Parallel.Messbox1.CanID;
			// Each box gets the same reset: dilution factor 1 and pump off.
			m_device.DilutionFactor		= 1;
			m_device.PumpOn(false);
			m_device.CanID				= m_configObbera350Parallel.Messbox2.CanID;
			m_device.DilutionFactor		= 1;
			m_device.PumpOn(false);
			// save the remaining data
			m_dateNextSave				= DateTime.Now;
			// Passing false keeps the rows visible in the grid after the stop.
			SaveData(false);
			m_bStarted					= false;
			m_bInTimer					= false;
		}

		// Timer
		private void OnTimer(object sender, EventArgs e)
		{
			// The row time advances even when a tick is skipped because the previous one is still
			// busy.
			m_timeRow					= m_timeRow.AddSeconds(5);			// each value is created M5
			if(m_bInTimer) return;
			m_bInTimer					= true;
			// Berechnung welcher State
			m_stateMachine.Check();
			string strPhase				= m_stateMachine.StateName;
			// init messagges
			for(int i=0; i<m_fSensorValues1.Length; i++)
			{
				// NaN marks "not read this tick", so k-values are only computed for cells that
				// both boxes really measured.
				m_fSensorValues1[i]	= Single.NaN;
			}
			for(int i=0; i<m_fSensorValues2.Length; i++)
			{
				m_fSensorValues2[i]	= Single.NaN;
			}
			DataRow dataRow 									= m_dataTableMeasureData.NewRow();
			// Catches up after slow or missed ticks. With m_timeRow at 10:00:05 and now 10:00:17
			// it steps to 10:00:10 (14 < 17) and then to 10:00:15, where it stops because 19 is
			// not earlier than 17.
			while(m_timeRow.AddSeconds(4) < DateTime.Now)
				m_timeRow										= m_timeRow.AddSeconds(5); 
			dataRow[0]											= m_timeRow.ToString("G");			// time
			// Every channel starts as "-"; Excel export keeps such cells as text, because they
			// cannot be converted to a number.
			for(int i=1; i<m_dataTableMeasureData.Columns.Count; i++)		// init with "-"
				dataRow[i]										= "-";
			try
			{
                // The phase column is optional; if it is not among the display channels, the write
                // throws and is ignored.
                dataRow[Localize.GetText(m_rm, "Channel.Phase.Text")] = strPhase;
			}
			catch
			{
			}
			// Messbox 1 - actual values
			m_device.CanID										= m_configObbera350Parallel.Messbox1.CanID;
			// Box 1 values go to the "(S1)" columns; when the state machine picks box 1 as the
			// source, they are also copied to the column with no box suffix.
			if(m_stateMachine.IsBox1Measuring)
			{
				for(int i=0; i<m_sensors1.Length; i++)
				{
					// Stored for ComputeKValues even if the matching column is missing.
					float fValue						= m_device.GetCellVal(m_sensors1[i].Number);
					m_fSensorValues1[i]					= fValue;	// for diagnostic k-values
					try
					{
						string strColumnName			= GetChannelName(m_sensors1[i].CellType, 1);
						// Pressure and the O2_15 cell are shown with two decimals; all other cells
						// are rounded to whole numbers.
						if(m_sensors1[i].CellType != InstrumentObbera350.CellTypes.PRESSURE &&
						   m_sensors1[i].CellType != InstrumentObbera350.CellTypes.O2_15)
							dataRow[strColumnName]		= fValue.ToString("F0");
						else
							dataRow[strColumnName]		= fValue.ToString("F2");
					}
					catch
					{
					}
					// The first tick with a value taken from a box ends the initializing phase;
					// from then on rows are added to the table.
					if(m_stateMachine.TakeMeasureValue == 1)
					{
						m_bInitialzing		= false;
						try
						{
							string strColumnName			= GetChannelName(m_sensors1[i].CellType, 0);
							if(m_sensors1[i].CellType != InstrumentObbera350.CellTypes.PRESSURE &&
							   m_sensors1[i].CellType != InstrumentObbera350.CellTypes.O2_15)
								dataRow[strColumnName]		= fValue.ToString("F0");
							else
								dataRow[strColumnName]		= fValue.ToString("F2");
						}
						catch
						{
						}
					}
				}
			}
			else
			{
				// ping Box for not-switiching CanBusPowerSupply
				// Box is anwsering but not measuring
				string sn									= m_device.SerialNumber;
			}
			// Messbox 2 - actual values
			m_device.CanID										= m_configObbera350Parallel.Messbox2.CanID;
			// Same handling for box 2: "(S2)" columns, and the suffix-free column when
			// TakeMeasureValue is 2.
			if(m_stateMachine.IsBox2Measuring)
			{
				for(int i=0; i<m_sensors2.Length; i++)
				{
					float fValue						= m_device.GetCellVal(m_sensors2[i].Number);
					m_fSensorValues2[i]					= fValue;	// for diagnostic k-values
					try
					{
						string strColumnName			= GetChannelName(m_sensors2[i].CellType, 2);
						if(m_sensors2[i].CellType != InstrumentObbera350.CellTypes.PRESSURE &&
							m_sensors2[i].CellType != InstrumentObbera350.CellTypes.O2_15)
							dataRow[strColumnName]		= fValue.ToString("F0");
						else
							dataRow[strColumnName]		= fValue.ToString("F2");
					}
					catch
					{
					}
					if(m_stateMachine.TakeMeasureValue == 2)
					{
						m_bInitialzing		= false;
						try
						{
							string strColumnName			= GetChannelName(m_sensors2[i].CellType, 0);
							if(m_sensors2[i].CellType != InstrumentObbera350.CellTypes.PRESSURE &&
							   m_sensors2[i].CellType != InstrumentObbera350.CellTypes.O2_15)
								dataRow[strColumnName]		= fValue.ToString("F0");
							else
								dataRow[strColumnName]		= fValue.ToString("F2");
						}
						catch
						{
						}
					}
				}
			}
			else
			{
				// ping Box for not-switiching CanBusPowerSupply
				// Box is anwsering but not measuring
				string sn	= m_device.SerialNumber;
			}

			// Order matters: k-values need the sensor arrays filled above, and the error text is
			// read last so it reflects the state after all other reads.
			ComputeKValues(dataRow);
			ActualOnlineValues(dataRow);
			string strErrorState							= CheckErrorState(dataRow);

			// During initialization the row is built and published as online data but never
			// stored.
			if(!m_bInitialzing)
			{
				m_dataTableMeasureData.Rows.Add(dataRow);	// new line
				// Auto-sizing measures every cell of every row, so it stops once the table holds
				// 200 rows and the column widths stay as they are.
				if(m_dataTableMeasureData.Rows.Count < 200)	// bei sehr langen tables ist die folgende Zeile zulangsam!
					AutoSizeGridColumns(m_ultraGridMeasureData);
				// Keeps the newest row visible.
				m_ultraGridMeasureData.ActiveRowScrollRegion.ScrollRowIntoView(m_ultraGridMeasureData.Rows[m_dataTableMeasureData.Rows.Count-1]);
			}
			// new online data
			ActualValues actualValues							= new ActualValues();
			// Publishes every channel of the row, whether or not it was stored, with the time
			// column left out.
			for(int i=1; i<m_dataTableMeasureData.Columns.Count; i++)	// time-column need to be skipped
				actualValues.Add(new ActualValue((string)dataRow[i], m_dataTableMeasureData.Columns[i].ColumnName, 0));
			OnNewActualValue(actualValues);
			// On a save the rows are cleared and the summaries reset, and the next save time is
			// recalculated from now.
			if(DateTime.Now > m_dateNextSave)
			{
				SaveData(true);
				GC.Collect();								// seems to be a memory-problem; try to reduce the size of the heap
			}
			m_bInTimer					= false;
			// An error text takes priority over the phase name in the status bar.
			if(strErrorState.Length == 0)
				OnStatusText(strPhase);
			else
				OnStatusText(strErrorState);
		}
		
		// ActualOnlineValues	
		private void ActualOnlineValues(DataRow row)
		{
			// Read before the null checks; decides which box supplies the suffix-free CO2 column.
			bool bBox1													= (m_stateMachine.TakeMeasureValue == 1);
			// Both boxes' channel lists must exist, otherwise no online values are added to the
			// row.
			if(m_configObbera350Parallel.MessboxChannels1 == null)
				return;
			if(m_configObbera350Parallel.MessboxChannels2 == null)
				return;
			m_device.CanID												= m_configObbera350Parallel.Messbox1.CanID;
			// Refreshes each channel's ActualValue from the box that CanID currently selects.
			m_device.GetActualValuesMessbox(m_configObbera350Parallel.MessboxChannels1);
			m_device.CanID												= m_configObbera350Parallel.Messbox2.CanID;
			m_device.GetActualValuesMessbox(m_configObbera350Parallel.MessboxChannels2);

			for(int i=0; i<m_configObbera350Parallel.MessboxChannels1.Length; i++)
			{
				// Flue gas loss and dilution factor come from box 1 only and go to a column named
				// "<unit> <channel name>" without a box suffix.
				if(m_configObbera350Parallel.MessboxChannels1[i].Ident == Ident350.COMPUTED_IP_FLUE_GAS_LOSS_SIMPLE || // Messbox 1
				   m_configObbera350Parallel.MessboxChannels1[i].Ident == Ident350.COMPUTED_IP_DILUTION_FACTOR)
				{
					try
					{
						row[Instrument.Unit.GetUnitName(m_configObbera350Parallel.MessboxChannels1[i].Unit.ToString()) + " " + m_configObbera350Parallel.MessboxChannels1[i].Name] = m_configObbera350Parallel.MessboxChannels1[i].ActualValue;
					}
					catch
					{
					}
				}
			}
			// CO2
			string strCO21												= "";
			// Both start empty, so if a box has no CO2 channel the combined column receives an
			// empty string when that box is selected.
			string strCO22												= "";
			for(int i=0; i<m_configObbera350Parallel.MessboxChannels1.Length; i++)
			{
				if(m_configObbera350Parallel.MessboxChannels1[i].Ident == Ident350.CONCENTRATION_CO2)				// Messbox 1
				{
					try
					{
						strCO21										= m_configObbera350Parallel.MessboxChannels1[i].ActualValue;
						// CO2 uses the cell type None, so the column name holds only the unit and
						// the localized name for None plus the box suffix.
						row[GetChannelName(InstrumentObbera350.CellTypes.None, 1)]	= strCO21;
					}
					catch
					{
					}
				}
			}
			for(int i=0; i<m_configObbera350Parallel.MessboxChannels2.Length; i++)
			{
				if(m_configObbera350Parallel.MessboxChannels2[i].Ident == Ident350.CONCENTRATION_CO2)				// Messbox 2
				{
					try
					{
						strCO22										= m_configObbera350Parallel.MessboxChannels2[i].ActualValue;
						row[GetChannelName(InstrumentObbera350.CellTypes.None, 2)]	= strCO22;
					}
					catch
					{
					}
				}
			}
			try
			{
				// Box 1 when TakeMeasureValue is 1, otherwise box 2.
				row[GetChannelName(InstrumentObbera350.CellTypes.None, 0)]		= bBox1 ? strCO21 : strCO22;
			}
			catch
			{
			}
			// Diluted NO from each box goes to a column suffixed " (S1)" or " (S2)", matching the
			// suffix that GetChannelName builds.
			for(int i=0; i<m_configObbera350Parallel.MessboxChannels1.Length; i++)
			{
				if(m_configObbera350Parallel.MessboxChannels1[i].Ident == Ident350.COMPUTED_NO_DILUTED)
				{
					try
					{
						row[Instrument.Unit.GetUnitName(m_configObbera350Parallel.MessboxChannels1[i].Unit.ToString()) + " " + 
							m_configObbera350Parallel.MessboxChannels1[i].Name + " (S" + 
							1.ToString() + ")"]					= m_configObbera350Parallel.MessboxChannels1[i].ActualValue;
					}
					catch
					{
					}
				}
			}
			for(int i=0; i<m_configObbera350Parallel.MessboxChannels2.Length; i++)
			{
				if(m_configObbera350Parallel.MessboxChannels2[i].Ident == Ident350.COMPUTED_NO_DILUTED)
				{
					try
					{
						row[Instrument.Unit.GetUnitName(m_configObbera350Parallel.MessboxChannels2[i].Unit.ToString()) + " "  + 
							m_configObbera350Parallel.MessboxChannels2[i].Name + " (S" + 
							2.ToString() + ")"]					= m_configObbera350Parallel.MessboxChannels2[i].ActualValue;
					}
					catch
					{
					}
				}
			}
		}

		// CheckErrorState
		private string CheckErrorState(DataRow row)
		{
			// Returns an empty string when neither box reports an error; otherwise it returns the
			// combined text that is also written to the error column.
			string strErrorState			= "";
			string strErrorState1			= "";
			string strErrorState2			= "";
			// Obbera 350 Box 1
			m_device.CanID					= m_configObbera350Parallel.Messbox1.CanID;
			// A null result is treated as "no errors" for that box.
			Instrument.ErrorState[] errorStates1		= m_device.GetErrorState();
			// Obbera 350 Box 2
			m_device.CanID					= m_configObbera350Parallel.Messbox2.CanID;
			Instrument.ErrorState[] errorStates2		= m_device.GetErrorState();
			// no errors, return
			if(errorStates1 == null && errorStates2 == null)
				return strErrorState;
			if(errorStates1 != null)
			{
				for(int i=0; i<errorStates1.Length; i++)
				{
					// Each entry becomes a four-digit hex code and its text, for example 26
					// becomes "001A: ..."; entries are appended without a separator.
					strErrorState1	+= errorStates1[i].Number.ToString("X04") + ": " + errorStates1[i].Text;
				}
			}
			if(errorStates2 != null)
			{
				for(int i=0; i<errorStates2.Length; i++)
				{
					strErrorState2	+= errorStates2[i].Number.ToString("X04") + ": " + errorStates2[i].Text;
				}
			}
			if(strErrorState1.Length == 0 && strErrorState2.Length == 0)
				return strErrorState;
			// If only one box reports errors, the other is shown as the localized OK text so both
			// placeholders are filled.
			if(strErrorState1.Length == 0)
				strErrorState1 = Localize.GetText(m_rm, "Error.OK.Text");
			if(strErrorState2.Length == 0)
				strErrorState2 = Localize.GetText(m_rm, "Error.OK.Text");
			try
			{
				// The localized template holds the placeholders "#1" and "#2", which receive the
				// texts of box 1 and box 2.
				strErrorState												= Localize.GetText(m_rm, "Error.State.Text").Replace("#1", strErrorState1).Replace("#2", strErrorState2);
				row[Localize.GetText(m_rm, "Channel.ErrorState.Text")]		= strErrorState;
			}
			catch
			{
			}
			return strErrorState;
		}

		// ComputeKValues
		private void ComputeKValues(DataRow row)
		{
			// For each configured cell type, the first sensor of that type in each box supplies
			// the value; if either box lacks the type or did not measure this tick, no k-value is
			// written.
			for(int i=0; i<m_cellTypes.Length; i++)
			{
				float fK1						= Single.NaN;
				float fK2						= Single.NaN;
				float fResult					= Single.NaN;
				for(int n=0; n<m_sensors1.Length; n++)
				{
					if(m_sensors1[n].CellType == m_cellTypes[i])	// find cell in the box 1
					{
						fK1						= m_fSensorValues1[n];
						break;
					}
				}
				for(int n=0; n<m_sensors2.Length; n++)
				{
					if(m_sensors2[n].CellType == m_cellTypes[i])	// find cell in the box 2
					{
						fK2						= m_fSensorValues2[n];
						break;
					}
				}
				if(!Single.IsNaN(fK1) && !Single.IsNaN(fK2))
				{
					try
					{
						// k is the difference of the two boxes divided by a tolerance that depends
						// on the cell type and on their mean. For CO_21 with 30 and 34 the mean 32
						// is below 40, so k = 4 / 2 = 2.000. For O2_11 with mean 1000 and
						// difference 30, k = 30 / (0.05 × 1000) = 0.6.
						float fMeanValue		= (fK1 + fK2) / 2;
						float fDiff				= Math.Abs(fK1 - fK2);
						switch(m_cellTypes[i])
						{
							case InstrumentObbera350.CellTypes.O2_15:
								fResult = fDiff / 0.2F;
								break;
							case InstrumentObbera350.CellTypes.O2_11:
								if(fMeanValue < 200)	fResult = fDiff / 10F;
								else if(fMeanValue < 2000) fResult = fDiff / (0.05F * fMeanValue);
								else fResult = fDiff / (0.1F * fMeanValue);
								break;
							case InstrumentObbera350.CellTypes.CO_21:
								if(fMeanValue < 40)		fResult = fDiff / 2F;
								else fResult = fDiff / (0.05F * fMeanValue);
								break;
							case InstrumentObbera350.CellTypes.CO_0_12:
								if(fMeanValue < 100)	fResult = fDiff / 5F;
								else if(fMeanValue < 2000) fResult = fDiff / (0.05F * fMeanValue);
								else fResult = fDiff / (0.1F * fMeanValue);
								break;
							case InstrumentObbera350.CellTypes.CO_22:
								if(fMeanValue < 40)		fResult = fDiff / 2F;
								else fResult = fDiff / (0.05F * fMeanValue);
								break;
							case InstrumentObbera350.CellTypes.CO_0_12H2:
								if(fMeanValue < 100)	fResult = fDiff / 5F;
								else fResult = fDiff / (0.05F * fMeanValue);
								break;
							case InstrumentObbera350.CellTypes.CO_13:
								if(fMeanValue < 100)	fResult = fDiff / 5F;		// kleine Messbereiche
								else if(fMeanValue < 2000) fResult = fDiff / (0.05F * fMeanValue);
								else fResult = fDiff / (0.1F * fMeanValue);
								break;
							case InstrumentObbera350.CellTypes.NO_0_4D:
								if(fMeanValue < 4000)	fResult = fDiff / 400F;
								else fResult = fDiff / (0.1F * fMeanValue);
								break;
							case InstrumentObbera350.CellTypes.CO2_LOW:
								if(fMeanValue < 40)		fResult = fDiff / 2F;
								else fResult = fDiff / (0.05F * fMeanValue);
								break;
							case InstrumentObbera350.CellTypes.PRESSURE:
								// The pressure tolerance is a constant plus a share of the mean:
								// with mean 10 and difference 0.8, k = 0.8 / (0.3 + 0.1) = 2.
								if(fMeanValue < 25)	fResult= fDiff / (0.3F + 0.01F * fMeanValue);
								else fResult = fDiff / (0.5F + 0.015F * fMeanValue);
								break;
						}
						// Cell types without a case keep NaN and write nothing.
						if(!Single.IsNaN(fResult))
						{
							// The k column is named "k" followed directly by the localized sensor
							// name; a missing column throws and is ignored.
							row["k" + Localize.GetText(m_rm, "Sensor." + m_cellTypes[i].ToString() + ".Text")] = fResult.ToString("F3");
						}
					}
					catch
					{
					}
				}
			}
		}
        
		// OnEMailSendCompleted
		private void	OnEMailSendCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// The e-mail is sent asynchronously, so a delivery failure only shows up here as a
			// message box.
			if(e.Error != null)
				Obbera.UI.TMessageBox.Show(e.Error.Message);
		}

		// SaveData
		private void SaveData(bool bClearTable)
		{
			// automatic email send
			if(m_configObbera350Parallel.SendEMail && m_configObbera350Parallel.EmailRecipient.Length > 0)
			{
				// save in temp path
				string strFilename	= TFile.GetTempFileName("Obbera_" + m_dateStart.Year.ToString().PadLeft(4, '0') + m_dateStart.Month.ToString().PadLeft(2, '0') + m_dateStart.Day.ToString().PadLeft(2, '0') + "_" + m_dateStart.Hour.ToString().PadLeft(2, '0') + m_dateStart.Minute.ToString().PadLeft(2, '0') + ".xls");
				// The file name encodes m_dateStart as four-digit year, month, day, then "_" plus
				// hour and minute, each zero-padded.
				SaveDataExcel(strFilename);
				// email send
				// bind smtp client 
				SmtpClient smtpClient			= new SmtpClient(m_configObbera350Parallel.SmtpServer);
				if(m_configObbera350Parallel.UseAuthentification)
				{
					smtpClient.UseDefaultCredentials = false;
					smtpClient.Credentials			= new System.Net.NetworkCredential(m_configObbera350Parallel.SmtpUserID, m_configObbera350Parallel.SmtpPassword);
				}
				else
				{
					smtpClient.UseDefaultCredentials = true;
				}
				smtpClient.DeliveryMethod		= SmtpDeliveryMethod.Network;
				// create email
				MailMessage mailMessage			= new MailMessage(m_configObbera350Parallel.EmailSender, m_configObbera350Parallel.EmailRecipient, Localize.GetText(m_rm, "EMail.Subject.Text"), Localize.GetText(m_rm, "Label.Start.Text") + " " + m_dateStart.ToString("G") + Environment.NewLine + Localize.GetText(m_rm, "Label.End.Text") + " " + m_dateNextSave.ToString("G"));
				// The attachment keeps the temp file's creation, write and access times in its
				// content disposition.
				Attachment attachment1			= new Attachment(strFilename, "application/octet-stream");
				ContentDisposition disposition = attachment1.ContentDisposition;
				disposition.CreationDate		= File.GetCreationTime(strFilename);
				disposition.ModificationDate	= File.GetLastWriteTime(strFilename);
				disposition.ReadDate			= File.GetLastAccessTime(strFilename);
				mailMessage.Attachments.Add(attachment1);
				mailMessage.IsBodyHtml			= false;
				smtpClient.SendCompleted		+= new SendCompletedEventHandler(OnEMailSendCompleted);
				// The file name is passed as the user state, which the completion handler does not
				// use.
				smtpClient.SendAsync(mailMessage, strFilename);
			}
			// automatic save
			if(m_configObbera350Parallel.SaveAsExcel)
			{
				string strFilename	= Path.Combine(m_configObbera350Parallel.XLSPath, "Obbera_" + m_dateStart.Year.ToString().PadLeft(4, '0') + m_dateStart.Month.ToString().PadLeft(2, '0') + m_dateStart.Day.ToString().PadLeft(2, '0') + "_" + m_dateStart.Hour.ToString().PadLeft(2, '0') + m_dateStart.Minute.ToString().PadLeft(2, '0') + ".xls");
				// The Excel copy written to XLSPath uses the same name as the e-mailed file.
				SaveDataExcel(strFilename);
			}
			if(m_configObbera350Parallel.SaveLocation)
			{
				SaveDataLocation();
			}
			// clear table
			if(bClearTable)
			{
				// Only periodic saves clear the grid; the summaries are restarted at the same time
				// so they cover the new period.
				m_dataTableMeasureData.Rows.Clear();
				ResetSummary();
			}
			// The next file and e-mail start where this period ended.
			m_dateStart				= m_dateNextSave;
			m_dateNextSave			= GetNextSaveTime();
		}
		
		// SaveDataExcel
		private void SaveDataExcel(string strFilename)
		{
			try
			{
				// Layout: column 0 holds the time as an Excel date value, column 1 the seconds
				// since the first row, and table column i (i > 0) is written to sheet column i+1.
				Workbook workbook												= new Workbook();
				Worksheet worksheet												= workbook.Worksheets.Add("obbera");
				// Format headerrow
				worksheet.Rows[0].CellFormat.Font.Bold							= ExcelDefaultableBoolean.True;
				// Format first column/time
				worksheet.Columns[0].CellFormat.FormatString					= System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + 
																				  System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;
				worksheet.Columns[0].Width										= 5120;
                // Excel counts dates in days from 1899-12-30, so subtracting this base gives the
                // value that the date format in column 0 displays.
                DateTime dtVergleich                                            = new DateTime(1899, 12, 30);
				worksheet.Rows[0].Cells[1].Value								= Localize.GetText(m_rm, "Column.SecRuntime.Text");
				// Format headerrow
				int nShortColumnCount											= m_dataTableMeasureData.Columns.Count;
				// Subscript two in channel names is written as a plain "2" in the header row.
				string strIndex1												= Convert.ToString('₂');
				for(int i=0; i<nShortColumnCount; i++)
				{
					// Table column 0 goes to sheet column 0 and the rest shift right by one,
					// leaving sheet column 1 for the runtime header set above.
					worksheet.Rows[0].Cells[i > 0 ? i+1 : i].Value				= m_dataTableMeasureData.Columns[i].ColumnName.Replace(strIndex1, "2");
				}
				// Format measurement data
				// Measurement data
				int nRowCount													= m_dataTableMeasureData.Rows.Count;
				if(nRowCount > 0)
				{
					// m_dataTableMeasureData
					// column 0: string time: dd-mm-yyyy hh:mm:ss
					worksheet.Columns[1].CellFormat.FormatString				= "0";
					for(int i=1;i<nShortColumnCount; i++)
					{
						// Number formats come from the first row only. With "," as separator and
						// "12,34", nPos is 2, so "0." is padded to length 5 - 2 + 1 = 4, giving
						// "0.00".
						string strColContent									= (string)m_dataTableMeasureData.Rows[0][i];
						int nPos												= strColContent.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
						string strFormat										= "0";
						if(nPos >= 0)
						{
							strFormat											+= ".";
							strFormat											= strFormat.PadRight(strColContent.Length - nPos + 1, '0');
						}
						worksheet.Columns[i+1].CellFormat.FormatString			= strFormat;
					}
				}
				int nRows														= 1;
				DateTime dateFirst												= DateTime.MinValue;
				for(int i=0; i<m_dataTableMeasureData.Rows.Count; i++)
				{
					DataRow row													= m_dataTableMeasureData.Rows[i];
					try
					{
						DateTime dateVal										= DateTime.Parse((string)row[0], System.Globalization.DateTimeFormatInfo.CurrentInfo);
						// The runtime counts from the first row whose time parses; rows whose time
						// fails to parse get no time cells.
						if(dateFirst == DateTime.MinValue)
						{
							dateFirst											= dateVal;
						}
						TimeSpan timeSpan										= dateVal - dtVergleich;
						worksheet.Rows[nRows].Cells[0].Value					= timeSpan.TotalDays;
						TimeSpan secondSpan										= dateVal - dateFirst;
						worksheet.Rows[nRows].Cells[1].Value					= (int)secondSpan.TotalSeconds;
					}
					catch
					{
					}
					for(int n=1; n<nShortColumnCount; n++)
					{
						try
						{
							// Values that parse as numbers under the current culture are stored as
							// numbers; anything else, such as "-", is stored as text.
							double val											= Convert.ToDouble((string)row[n]);
							worksheet.Rows[nRows].Cells[n+1].Value				= val;
						}
						catch
						{
							worksheet.Rows[nRows].Cells[n+1].Value				= (string)row[n];
						}
					}
					nRows++;
				}
				// Any failure while building or saving the workbook is shown in a message box and
				// the save does not go ahead.
				workbook.Save(strFilename);
			}
			catch(Exception ex)
			{
				Obbera.UI.TMessageBox.Show(ex.Message);
			}
		}

		private void SaveDataLocation()
		{
			// Nothing is stored for an empty table.
			if(m_dataTableMeasureData == null)
				return;
			if(m_dataTableMeasureData.Rows.Count == 0)
				return;
			if(m_dataTableMeasureData.Columns.Count < 1)
				return;
			StringWriter sw													= new StringWriter();
			XmlTextWriter xml												= new XmlTextWriter(sw);
			// init formatting
			xml.Formatting													= System.Xml.Formatting.Indented;
			// start xml
			xml.WriteStartDocument();
			xml.WriteStartElement("MeasProtocol");
			// Measurement data
			int nRows														= m_dataTableMeasureData.Rows.Count;
			// Start and end are the times in the first and last row, parsed with the current
			// culture because the rows were written with the "G" format.
			DateTime dtStart												= DateTime.Parse((string)m_dataTableMeasureData.Rows[0][0], System.Globalization.DateTimeFormatInfo.CurrentInfo);
			DateTime dtEnd													= DateTime.Parse((string)m_dataTableMeasureData.Rows[m_dataTableMeasureData.Rows.Count-1][0], System.Globalization.DateTimeFormatInfo.CurrentInfo);
			xml.WriteElementString("Instrument", "obbera 350 parallel");
			xml.WriteElementString("SerialNumber", m_configObbera350Parallel.Messbox1.SerialNumber + "," + m_configObbera350Parallel.Messbox2.SerialNumber);
			xml.WriteElementString("Channels", (m_dataTableMeasureData.Columns.Count-1).ToString());
			xml.WriteElementString("Values", nRows.ToString());
			xml.WriteElementString("Cycle", "1234");
			// The XML uses invariant culture for times and decimal points, so it can be read back
			// on any locale.
			xml.WriteElementString("StartTime",	dtStart.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));
			xml.WriteElementString("EndTime", dtEnd.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));
			DataRow row														= m_dataTableMeasureData.Rows[0];
			// attention column 0 is skipped (time)
			for(int i=1;i<m_dataTableMeasureData.Columns.Count; i++)
			{
				int nDecPos													= 0;
				string strColContent										= (string)row[i];
				// Precision is 10 raised to minus the number of decimals in the first row: "12.34"
				// gives 2 - 5 + 1 = -2, hence 0.01. A separator at position 10 or later, or none,
				// gives 10^0 = 1.
				int nPosDot													= strColContent.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
				if(nPosDot >= 0 && nPosDot < 10)
					nDecPos													= nPosDot - strColContent.Length + 1;
				xml.WriteStartElement("ChannelInfo" + i.ToString());
				xml.WriteElementString("Unit", m_dataTableMeasureData.Columns[i].ColumnName);
				xml.WriteElementString("Precision", Math.Pow((double)10, nDecPos).ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
				xml.WriteEndElement();
			}
			// Each row becomes an element M1, M2, … holding its time and the channels Ch1, Ch2, …
			// in column order.
			for(int i=0;i<nRows; i++)
			{
				int m														= i+1;
				DataRow myRow												= m_dataTableMeasureData.Rows[i];
				DateTime measTime											= DateTime.Parse((string)myRow[0], System.Globalization.DateTimeFormatInfo.CurrentInfo);
				xml.WriteStartElement("M" + m.ToString());
				xml.WriteElementString("Time", measTime.ToString("G", System.Globalization.DateTimeFormatInfo.InvariantInfo));
				// attention column 0 is skipped (time)
				for(int n=1; n<m_dataTableMeasureData.Columns.Count; n++)
				{
					string strColContent = (string)myRow[n];
					// Swaps the current culture's decimal separator for the invariant one.
					strColContent = strColContent.Replace(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
					xml.WriteElementString("Ch" + n.ToString(), strColContent);
				}
				xml.WriteEndElement();
			}
			xml.WriteEndDocument();
			xml.Close();
			string strXMLData												= sw.ToString();
			sw.Close();
			
			DalmeRex.HeatingSystem heatingSystem							= new DalmeRex.HeatingSystem(m_database);
			// The first save for a SystemID also inserts a placeholder customer with ID "0" and
			// last name "ONLINE", plus a heating system under that customer.
			if(!heatingSystem.IsSystemIDUsed(m_configObbera350Parallel.SystemID))
			{
				// create customer
				SydaTia.FieldList fieldListCustomer						= new SydaTia.FieldList();
				DalmeRex.Customer customer									= new DalmeRex.Customer(m_database);
				fieldListCustomer.AddField("CustomerID", "0");
				fieldListCustomer.AddField("CustomerIDShown", "0");
				fieldListCustomer.AddField("LastName", "ONLINE");
				customer.Insert(m_programType, fieldListCustomer);
				// create heatingsystem
				SydaTia.FieldList fieldListHeatingSystem					= new SydaTia.FieldList();
				fieldListHeatingSystem.AddField("CustomerID", "0");
				fieldListHeatingSystem.AddField("SystemID", m_configObbera350Parallel.SystemID);
				fieldListHeatingSystem.AddField("SystemIDShown", m_configObbera350Parallel.SystemID);
				heatingSystem.Insert(fieldListHeatingSystem);
			}
			// Measurement
			DalmeRex.Measurement measurement								= new DalmeRex.Measurement(m_database);
			DalmeRex.MeasureTypes.TranslateNames(m_database, m_programType);
			SydaTia.FieldList fieldListMeasurement						= new SydaTia.FieldList();
			// Each save adds a new measurement record whose XML data covers only the rows saved at
			// this time.
			string strIndex													= measurement.GetNextMeasurementID();
			fieldListMeasurement.AddField("MeasurementID", strIndex);
			fieldListMeasurement.AddField("SystemID", m_configObbera350Parallel.SystemID);
			fieldListMeasurement.AddField("MeasureTime", dtStart.ToString("G"));
			fieldListMeasurement.AddField("EndTime", dtEnd.ToString("G"));
			fieldListMeasurement.AddField("Type", "98");
			// A failed insert is reported through the localized error message.
			if(measurement.Insert(fieldListMeasurement, strXMLData) != DalmeRex.DatabaseError.None)
				Obbera.UI.Errors.Error.showError(m_rm, 18012);
		}

		// GetNextSaveTime
		private DateTime GetNextSaveTime()
		{
			// Rounds the current hour up to the next multiple of SaveCycle, which must be positive
			// because it is used as a divisor.
			int nHour;
			// calculate the hour when the next storage will may right
			DateTime dt		= DateTime.Now;
			nHour			= dt.Hour;			// gets 3 for example
			// With hour 3 and a cycle of 2: (3 / 2 + 1) × 2 = 4, so 04:00 today. With hour 23 and
			// a cycle of 6: (3 + 1) × 6 = 24, which falls through to midnight tomorrow.
			nHour			= (nHour / m_configObbera350Parallel.SaveCycle + 1) * m_configObbera350Parallel.SaveCycle;
			if(nHour < 24)
				return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, nHour, 0, 0); 
			else
				return DateTime.Today.AddDays(1);		// stop measurement
		}

		// GetChannelName
		private string GetChannelName(InstrumentObbera350.CellTypes cellType, int iBox)
		{
			// unit
			string strUnit		= Instrument.Unit.GetUnitName(Instrument.Einheit.CELSIUS.ToString());	// default: °C
			// The unit is the Celsius unit name unless the cell type is O2_15, NO_0_4D or
			// PRESSURE, which take the Pascal unit name.
			switch(cellType)
			{
				case InstrumentObbera350.CellTypes.O2_15:
				case InstrumentObbera350.CellTypes.NO_0_4D:
				case InstrumentObbera350.CellTypes.PRESSURE:
					// These names must equal the configured display channel names, because OnTimer
					// writes values by column name.
					strUnit		= Instrument.Unit.GetUnitName(Instrument.Einheit.PA.ToString()); // Pascal
					break;
			}
			// cell name
			string strChName	= strUnit + " " + Localize.GetText(m_rm, "Sensor." + cellType.ToString() + ".Text");
			// add box index
			if(iBox > 0)
				strChName		= strChName + " (S" + iBox.ToString() + ")";
			// combine unit + cell name
			return strChName;
		}

		// AutoSizeGridColumns
		private void AutoSizeGridColumns(UltraGrid ultraGrid)
		{
			// Each column's width is the widest of its caption and all its cell texts, measured in
			// the grid font, plus 5 pixels.
			Graphics g = Graphics.FromHwnd(this.TabPage.Handle);
			Font font   = ultraGrid.Font;
			for(int i=0; i<m_dataTableMeasureData.Columns.Count; i++)
		    {
                int w = (int)g.MeasureString(m_dataTableMeasureData.Columns[i].Caption, font).Width;
			    DataColumn column = m_dataTableMeasureData.Columns[i];
				for (int j = 0; j < m_dataTableMeasureData.Rows.Count; j++)
				{
				    try
				    {
					    DataRow row = m_dataTableMeasureData.Rows[j];
			            // Non-string cells give null and are measured as such; any exception
			            // inside the loop is ignored for that cell.
			            string cellText = row[i] as string;
			            float nwidth = g.MeasureString(cellText, font).Width;
			            if(nwidth > w)
			                w = (int)nwidth;
					}
				    catch
				    {
				    }
				}
			    // Numbers are right-aligned, while the time in column 0 is left-aligned.
			    if (i > 0)
			        ultraGrid.DisplayLayout.Bands[0].Columns[i].CellAppearance.TextHAlign = HAlign.Right;
			    else
                    ultraGrid.DisplayLayout.Bands[0].Columns[i].CellAppearance.TextHAlign = HAlign.Left;

                ultraGrid.DisplayLayout.Bands[0].Columns[i].Width = w + 5;
		    }
		}

		// ResetSummary
		private void ResetSummary()
		{
			// Stamps every summary with the same time and shows that time in the footer caption as
			// the start of the period the summaries cover.
			int nCount							= m_ultraGridMeasureData.DisplayLayout.Bands[0].Summaries.Count;
			DateTime dtNow						= DateTime.Now;
			for(int i=0; i<nCount; i++)
			{
				m_ultraGridMeasureData.DisplayLayout.Bands[0].Summaries[i].Tag				= dtNow;
			}
			m_ultraGridMeasureData.DisplayLayout.Bands[0].SummaryFooterCaption	= Localize.GetText(m_rm, "Label.SummarySince.Text") + " " + dtNow.ToString("G", System.Globalization.DateTimeFormatInfo.CurrentInfo);
		}
	}
}
