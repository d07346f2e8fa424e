/*
 * Drives a measurement tab that reads values from a device and from a Modbus XML file, shows them
 * as rows in a grid, steps the device through zeroing, measuring and fresh-air phases, and
 * periodically writes the rows to an .xls workbook and a zipped copy. Init builds the grid and a
 * timer, SetConnection finds the CAN id and builds the columns, and StartMeasurement resets the
 * state machine and sets the timer to MeasureCycle seconds. Each OnTimer tick reads values, fills
 * one row, advances the phase through HandleState, appends the row in phases 0 to 2, publishes
 * gauge values and saves when the next save time is reached. The row clock m_timeRow, the phase
 * state m_iState with its deadline m_timeNextPhase, and the file window m_dateStart and
 * m_dateNextSave are shared by all of these methods. StopMeasurement either starts a two-minute
 * rinse or does the final save and stop.
 */
#region Using

using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Infragistics.Documents.Excel;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinScrollBar;
using ICSharpCode.SharpZipLib.Checksums;
using ICSharpCode.SharpZipLib.Zip;

using Obbera.UI;
using Obbera.Modul.Obbera350.TabPages350Parallel;

#endregion

namespace Obbera.Modul.Obbera350.TabPages350Maritime
{
  #region class TabPageTable

  /// <summary>
  /// Table for measurement data
  /// </summary>
  internal class TabPageTable : TabPageObbera350Maritime
  {
    #region Fields

    /// <summary>
    /// Resource strings
    /// </summary>
    System.Resources.ResourceManager m_rm = null;

    /// <summary>
    /// Program type
    /// </summary>
    SydaTia.ProgramType m_programType;

    // Database
    DalmeRex.Database m_database;

    /// <summary>
    /// Configuration
    /// </summary>
    ConfigObbera350Maritime m_configObbera350Maritime;

    /// <summary>
    /// Measuredata table
    /// </summary>
    private UltraGrid m_ultraGridMeasureData;

    /// <summary>
    /// Rows of measuredata
    /// </summary>
    System.Data.DataTable m_dataTableMeasureData;

    /// <summary>
    /// Timer for measurement
    /// </summary>
    private Timer m_timer;

    /// <summary>
    /// Read online measure data
    /// </summary>
    bool m_bReadMeasureData;

    /// <summary>
    /// Time zeroing started
    /// </summary>
    DateTime m_timeZeroingStarted;

    /// <summary>
    /// Start-time of timer
    /// </summary>
    DateTime m_dateStart;

    /// <summary>
    /// Next save-time
    /// </summary>
    DateTime m_dateNextSave;

    /// <summary>
    /// Is timer active?
    /// </summary>
    bool m_bInTimer;

    /// <summary>
    /// Measurement started
    /// </summary>
    bool m_bStarted;

    /// <summary>
    /// Time of current row
    /// </summary>
    private DateTime m_timeRow;

    /// <summary>
    /// Number of measure columns
    /// </summary>
    int m_iMeasureColumns;

    /// <summary>
    /// Number of connected modbus channels
    /// </summary>
    int m_iModbusChannels;

    /// <summary>
    /// Modbus values
    /// </summary>
    private string[] m_strModbusValues;

    /// <summary>
    /// Modbud unit names
    /// </summary>
    private string[] m_strModbusUnits;

    /// <summary>
    /// Can id of maritime device
    /// </summary>
    int m_iCanID;

    /// <summary>
    /// Current system state
    /// </summary>
    private int m_iState;

    /// <summary>
    /// Time to set next phase
    /// </summary>
    DateTime m_timeNextPhase;

    /// <summary>
    /// Channels
    /// </summary>
    ElnoRex.Obbera350.MessboxChannel[] m_channels;

    #endregion

    #region Construction

    /// <summary>
    /// Constructs TabPage Table
    /// </summary>
    /// <param name="rm">Resource strings</param>
    /// <param name="programType">Program type</param>
    /// <param name="database">Database</param>
    public TabPageTable(System.Resources.ResourceManager rm, SydaTia.ProgramType programType, DalmeRex.Database database)
    {
      m_programType = programType;
      m_database = database;
      m_rm = rm;

      // m_dateStart names the next workbook in SaveData; with MaxValue as the next save time,
      // OnTimer's save check can never pass until StartMeasurement sets a real boundary.
      m_dateStart = DateTime.Now;
      m_dateNextSave = DateTime.MaxValue;

      Tag = "Table";

      // m_bStarted stays false until StartMeasurement, so StopMeasurement returns at once and a
      // disconnect does not try to stop anything.
      m_bInTimer = false;
      m_bStarted = false;
    }

    #endregion

    #region Functions

    /// <summary>
    /// Initializes the Display
    /// </summary>
    /// <param name="configObbera350Maritime">Configuration</param>
    public override void Init(ConfigObbera350Maritime configObbera350Maritime)
    {
      // Seeds the row clock; OnTimer advances it in whole MeasureCycle steps instead of reading
      // the clock, so row timestamps fall on a fixed grid.
      m_timeRow           = System.DateTime.Now;

      m_configObbera350Maritime = configObbera350Maritime;

      TabPage.AutoScroll  = true;

      // Must run before SetConnection or StartMeasurement, because InitDataTable clears and
      // refills this same grid and DataTable.
      CreateMeasureDataTable();

      // -1 marks that no device layout has been read yet; InitDataTable replaces both counts.
      m_iMeasureColumns   = -1;
      m_iModbusChannels   = -1;
      m_channels          = null;

      m_timeZeroingStarted = System.DateTime.Now;

      m_bReadMeasureData  = false;

      // Create timer
      m_timer          = new Timer();
      // Until StartMeasurement sets MeasureCycle seconds, the timer ticks every 5 seconds; those
      // ticks still read the Modbus file and publish gauge values, but they add no rows because
      // m_bReadMeasureData is false.
      m_timer.Interval = 5 * 1000;
      m_timer.Enabled  = true;
      m_timer.Tick    += new EventHandler( OnTimer );
    }

    /// <summary>
    /// Sets new device for tab page.
    /// </summary>
    /// <param name="device">New device</param>
    public override void SetDevice(ElnoRex.Obbera350.Obbera350 device)
    {
      // The timer runs only while a device is set, so ticks stop when the device is cleared.
      base.SetDevice(device);

      if( device == null )
        m_timer.Enabled = false;
      else
        m_timer.Enabled = true;
    }

    public override void SetConnection(bool bConnected)
    {
      // Setting the state to -1 first keeps StopMeasurement out of its rinse branch (state 1). A
      // lost connection therefore goes straight to the final save and stop.
      if( m_bStarted && ( !bConnected ) )
      {
        m_iState = -1;
        StopMeasurement();
      }

      base.SetConnection( bConnected );

      Enabled = bConnected;

      // Stays -1 if no messbox reports a CanID above 1.
      m_iCanID = -1;

      if (bConnected)
      {
        // Find CAN id
        for (int i = 0; i < m_device.Messboxes.Count; i++)
        {
          ElnoRex.Obbera350.Messbox messbox = m_device.Messboxes.GetByIndex(i) as ElnoRex.Obbera350.Messbox;

          // The last messbox with a CanID above 1 wins; with ids 1, 3 and 5 the result is 5.
          if (messbox.CanID > 1)
            m_iCanID = messbox.CanID;
        }

        // Columns are rebuilt on every connect because the channel layout is read from the device.
        InitDataTable();
      }
      else
        m_bReadMeasureData = false;
    }

   /// <summary>
    /// Create measure data table with columns
    /// </summary>
    private void CreateMeasureDataTable()
    {
      // The grid is built only once; InitDataTable later swaps its columns and reassigns the data
      // source.
      m_ultraGridMeasureData = new UltraGrid();

      m_ultraGridMeasureData.Dock = DockStyle.Fill;

      m_ultraGridMeasureData.DisplayLayout.Appearance.BackColor = Color.Transparent;

      m_ultraGridMeasureData.DisplayLayout.ScrollBarLook.ViewStyle = ScrollBarViewStyle.WindowsVista;
      m_ultraGridMeasureData.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
      m_ultraGridMeasureData.DisplayLayout.BorderStyle = UIElementBorderStyle.None;
      m_ultraGridMeasureData.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;

      m_ultraGridMeasureData.DisplayLayout.MaxColScrollRegions = 1;
      m_ultraGridMeasureData.DisplayLayout.MaxRowScrollRegions = 1;
      m_ultraGridMeasureData.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;

      m_ultraGridMeasureData.DisplayLayout.UseFixedHeaders = true;
      m_ultraGridMeasureData.DisplayLayout.Override.FixedHeaderIndicator = Infragistics.Win.UltraWinGrid.FixedHeaderIndicator.Button;

      m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Dotted;
      m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleRow = UIElementBorderStyle.None;

      Infragistics.Win.Appearance appearanceCell = new Infragistics.Win.Appearance();
      appearanceCell.BorderColor    = Color.Silver;
      appearanceCell.TextTrimming   = TextTrimming.EllipsisCharacter;
      m_ultraGridMeasureData.DisplayLayout.Override.CellAppearance = appearanceCell;

      m_ultraGridMeasureData.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
      m_ultraGridMeasureData.DisplayLayout.Override.CellPadding = 0;
      m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleSummaryFooter = UIElementBorderStyle.Solid;

      m_ultraGridMeasureData.DisplayLayout.Override.SummaryFooterCaptionVisible    = DefaultableBoolean.True;
      m_ultraGridMeasureData.DisplayLayout.Override.SummaryFooterCaptionAppearance.BackColor   = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
      m_ultraGridMeasureData.DisplayLayout.Override.SummaryFooterCaptionAppearance.BorderColor = Color.Silver;
      m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleSummaryFooterCaption = UIElementBorderStyle.Solid;

      m_ultraGridMeasureData.DisplayLayout.Override.SummaryValueAppearance.TextHAlign = HAlign.Right;
      m_ultraGridMeasureData.DisplayLayout.Override.SummaryValueAppearance.BackColor  = Color.FromArgb( 255, 255, 255 );
      m_ultraGridMeasureData.DisplayLayout.Override.SummaryValueAppearance.ForeColor  = Color.FromArgb(0,0,0);
      m_ultraGridMeasureData.DisplayLayout.Override.BorderStyleSummaryValue = UIElementBorderStyle.Solid;

      m_ultraGridMeasureData.DisplayLayout.Override.SummaryFooterAppearance.BorderColor = Color.Silver;

      m_ultraGridMeasureData.DisplayLayout.Override.SummaryDisplayArea = Infragistics.Win.UltraWinGrid.SummaryDisplayAreas.InGroupByRows;

      ColorScheme colorScheme = ColorScheme.Instance;

      Infragistics.Win.Appearance appearanceHeader = new Infragistics.Win.Appearance();
      appearanceHeader.BackColor            = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
      appearanceHeader.BackColor2           = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
      appearanceHeader.BackGradientAlignment= Infragistics.Win.GradientAlignment.Element;
      appearanceHeader.BackGradientStyle    = Infragistics.Win.GradientStyle.HorizontalLeftDarkMiddleLightRight;
      appearanceHeader.ForeColor            = Color.FromArgb( 0, 0, 0 );
      appearanceHeader.TextHAlign           = HAlign.Left;
      appearanceHeader.ThemedElementAlpha   = Infragistics.Win.Alpha.Opaque;
      m_ultraGridMeasureData.DisplayLayout.Override.HeaderAppearance        = appearanceHeader;
      m_ultraGridMeasureData.DisplayLayout.Override.HeaderClickAction       = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
      m_ultraGridMeasureData.DisplayLayout.Override.RowSelectors            = DefaultableBoolean.False;

      m_ultraGridMeasureData.DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;

      // Row deletion from the grid is always cancelled, so only code (SaveData) removes rows.
      m_ultraGridMeasureData.BeforeRowsDeleted += delegate(System.Object sender, Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventArgs e) { e.Cancel = true; } ;

      // Create datatable
      m_dataTableMeasureData = new System.Data.DataTable("MeasureSystem");

      //Spalte für Uhrzeit
      m_dataTableMeasureData.Columns.Add( SydaTia.Localize.GetText( m_rm, "Column.DateTime.Text" ), typeof( System.String ) );

      // Before a device is connected the table has only the time column.
      m_ultraGridMeasureData.DataSource = m_dataTableMeasureData;

      TabPage.Controls.Add( m_ultraGridMeasureData );
    }

    private void InitDataTable()
    {
      // Column order set here is relied on by index in OnTimer: time, messbox channels without
      // Ident 255, Modbus channels, then phase, valid and error state.
      m_dataTableMeasureData.Rows.Clear();
      m_dataTableMeasureData.Columns.Clear();

      // With state -1, the next HandleState call takes the start branch, which begins zeroing.
      m_iState = -1;

      // Define columns
      m_dataTableMeasureData.Columns.Add( SydaTia.Localize.GetText( m_rm, "Column.DateTime.Text" ), typeof( System.String ) );

      // Create messbox columns
      m_device.CanID = m_iCanID;
      // CanID is set first so the configuration read targets the messbox found in SetConnection.
      m_channels = m_device.ReadOnlineConfigurationMessbox();

      // Counts every channel, including the Ident 255 ones that get no column; OnTimer subtracts
      // the skipped count to map channels to columns.
      m_iMeasureColumns = m_channels.Length;

      for (int i = 0; i < m_iMeasureColumns; i++)
      {
        // Channels with Ident 255 get no column and are skipped again in OnTimer.
        if( (int)m_channels[i].Ident != 255 )
          {
            string strUnit = ElnoRex.Unit.GetUnitName( m_channels[i].Unit.ToString() );
            // Trim drops the leading space when the unit name is empty; DataTable column names
            // must be unique, so two channels with the same unit and name would make Add throw.
            string strColumnTitle = strUnit + " " + m_channels[i].Name;
            m_dataTableMeasureData.Columns.Add( strColumnTitle.Trim(), typeof( System.String ) );
          }
      }

      // Create modbus columns
      GetModbusValues();

      // The Modbus column count is fixed from the newest XML file at this moment; OnTimer writes
      // Modbus values only while later files report the same count.
      m_iModbusChannels = 0;

      if (m_strModbusUnits != null)
        {
          m_iModbusChannels = m_strModbusUnits.Length;

          for (int i = 0; i < m_iModbusChannels; i++)
            m_dataTableMeasureData.Columns.Add(m_strModbusUnits[i], typeof(System.String));
        }

      // Create systems columns
      m_dataTableMeasureData.Columns.Add( SydaTia.Localize.GetText( m_rm, "Channel.Phase.Text" ), typeof( System.String ) );
      // OnTimer addresses the phase, valid and error columns by these localized names, so the same
      // resource keys must be used there.
      m_dataTableMeasureData.Columns.Add( SydaTia.Localize.GetText( m_rm, "Channel.Valid.Text" ), typeof( System.String ) );
      m_dataTableMeasureData.Columns.Add( SydaTia.Localize.GetText( m_rm, "Channel.ErrorState.Text" ), typeof( System.String ) );

      // Reassigning the data source makes the grid pick up the rebuilt columns.
      m_ultraGridMeasureData.DataSource = m_dataTableMeasureData;
    }

    /// <summary>
    /// Start measurement
    /// </summary>
    public override void StartMeasurement()
    {
      Selected = true;

      m_device.OnlineValuesFreshAir = true;

      // Create datatable
      InitDataTable();

      // Start logging
      m_dateStart = System.DateTime.Now;
      // The first file window runs from now to the next SaveCycle boundary.
      m_dateNextSave = GetNextSaveTime();

      m_device.StartOnline();

      int iValid = 0;
      // The state is -1 after InitDataTable, so this call runs the start branch: the box is set to
      // zeroing and the state becomes 0. The phase text and iValid are discarded here.
      HandleState( ref iValid );

      // MeasureCycle is in seconds; a value of 10 gives a 10000 ms tick.
      m_timer.Interval = 1000 * m_configObbera350Maritime.MeasureCycle;

      m_bReadMeasureData = true;

      m_bStarted = true;

      Selected = true;
    }

    /// <summary>
    /// Stop measurement
    /// </summary>
    public override void StopMeasurement()
    {
      if (!m_bStarted)
        return;

      // A stop during measuring does not stop at once: the box is switched to fresh air and state
      // 3 waits two minutes. HandleState then calls this method again, and with the state now 3
      // the full stop below runs.
      if( m_iState == 1 )
      {
        m_device.CanID        = m_iCanID;
        m_device.StatusBox    = ElnoRex.Obbera350.StatusBox.FreshAir;
        m_timeNextPhase       = System.DateTime.Now.AddMinutes( 2 );
        m_iState              = 3;
        return;
      }

      m_device.StopOnline();

      m_bReadMeasureData = false;

      // Raising the tick guard keeps OnTimer from building rows while the final save runs.
      m_bInTimer = true;

      // Setting the next save time to now means SaveData moves m_dateStart to the stop time.
      // Saving with false writes the file but leaves the rows in the grid.
      m_dateNextSave = System.DateTime.Now;
      SaveData(false);

      m_bStarted = false;
      m_bInTimer = false;

      OnProgress(-1);

      // -1 makes the next start begin again at the start branch of HandleState.
      m_iState = -1;

      OnStopped();
    }

    /// <summary>
    /// Timer tick
    /// </summary>
    private void OnTimer(object sender, EventArgs e)
    {
      // To make sure all rows are displayed - avoid short luck of reported values
      m_timeRow = m_timeRow.AddSeconds( m_configObbera350Maritime.MeasureCycle );
      // Catch-up loop: with a 10 s cycle, a row time of 12:00:00 and now 12:00:35, the first step
      // gives 12:00:10, the loop moves on to 12:00:30, and it stops because 12:00:40 is not in the
      // past. The advance happens before the guard, so the time keeps moving even when a tick is
      // skipped.
      while( m_timeRow.AddSeconds( m_configObbera350Maritime.MeasureCycle ) < System.DateTime.Now )
        m_timeRow = m_timeRow.AddSeconds( m_configObbera350Maritime.MeasureCycle );

      // Skips this tick while an earlier tick or StopMeasurement's final save still holds the
      // guard.
      if( m_bInTimer )
        return;
      m_bInTimer = true;

      // Add row to table
      try
        {
          // Get measurement data
          if (m_bReadMeasureData)
            {
              // Read failures are swallowed, so the channels keep their previous ActualValue and
              // the row still gets written.
              try
              {
                m_device.CanID = m_iCanID;
                m_device.GetActualValuesMessbox( m_channels );
              }
              catch
              {
              }
            }

          // The Modbus file is read again on every tick, even when no measurement is running.
          GetModbusValues();

          // This can be very very slow!
          System.Data.DataRow dataRow = m_dataTableMeasureData.NewRow();

          // Init all new columns with zero
          for( int iColumn = 0; iColumn < m_dataTableMeasureData.Columns.Count; iColumn++ )
            dataRow[iColumn] = "-";

          // Save old time in table
          dataRow[0] = m_timeRow.ToString( "G" );

          // Counts the Ident 255 channels seen so far, shifting later channels left. With channels
          // A, X (255) and B, A goes to column 1 and B to column 3 - 1 = 2.
          int iDecice = 0;

          for( int iColumn = 0; iColumn < m_channels.Length; iColumn++ )
            {
              if ((int)m_channels[iColumn].Ident == 255)
              {
                iDecice++;
              }
              else if (m_bReadMeasureData)
                dataRow[iColumn + 1 - iDecice] = m_channels[iColumn].ActualValue;
            }

          // Add modbus data
          if (m_strModbusValues != null)
          {
            // Modbus values start after the time column and the kept messbox columns. By now
            // iDecice holds the total skipped count, so with 3 channels, 1 of them skipped, the
            // first Modbus value goes to column 3. A file whose count differs from InitDataTable's
            // leaves the Modbus cells at "-".
            if (m_strModbusValues.Length == m_iModbusChannels)
            {
              for (int iColumn = 0; iColumn < m_iModbusChannels; iColumn++)
                dataRow[iColumn + 1 + m_iMeasureColumns - iDecice] = m_strModbusValues[iColumn];
            }
          }

          if (m_bReadMeasureData)
          {
            // Check for messbox state
            string strErrorState = CheckErrorState();
            dataRow[SydaTia.Localize.GetText(m_rm, "Channel.ErrorState.Text")] = strErrorState;

            // States 0 to 2 show the error text in place of #1; state 3 (rinse after a stop
            // request) shows the rinsing text.
            if( m_iState <= 2 )
              OnStatusText(SydaTia.Localize.GetText(m_rm, "Error.Maritime.Text").Replace("#1", strErrorState));
            else
              OnStatusText(SydaTia.Localize.GetText(m_rm, "Status.Rinsing.Text"));

            int iValid = 0;
            // Advances the phase at most one step per tick; in state 3 this may call
            // StopMeasurement, which changes m_iState and m_bReadMeasureData before the check
            // below.
            string strPhase = HandleState( ref iValid );

            dataRow[SydaTia.Localize.GetText(m_rm, "Channel.Phase.Text")] = strPhase;
            dataRow[SydaTia.Localize.GetText(m_rm, "Channel.Valid.Text")] = iValid.ToString();
          }

          // Rows are kept only in phases 0 to 2 while reading, so the rinse in state 3 is not
          // recorded in the table or the saved file.
          if( ( m_iState <= 2 ) && m_bReadMeasureData )
          {
            // Add row to table
            m_dataTableMeasureData.Rows.Add( dataRow );

            // Auto-size columns
            if( m_dataTableMeasureData.Rows.Count < 100 )
              AutoSizeGridColumns( m_ultraGridMeasureData );

            // Scroll one row below - to see new row
            m_ultraGridMeasureData.ActiveRowScrollRegion.ScrollRowIntoView( m_ultraGridMeasureData.Rows[ m_dataTableMeasureData.Rows.Count - 1 ] );
          }

          // Fill up gauge display
          TabPages350Parallel.ActualValues actualValues = new ActualValues();

          // Every column except time is published as a gauge value. All columns are string-typed,
          // so the cast below holds for every cell.
          if (m_dataTableMeasureData != null) // Nur wenn gestartet wurde
            {
              for( int iColumn = 1; iColumn < m_dataTableMeasureData.Columns.Count; iColumn++ )
                {
                  int iIdent = 9999;

                  // Ident mapping, traced with 3 channels, none skipped and 2 Modbus channels:
                  // columns 1 to 3 take the channel Ident, columns 4 and 5 become 1001 and 1002,
                  // and the phase, valid and error columns 6 to 8 become 2001 to 2003.
                  if( iColumn <= m_channels.Length - iDecice)
                    iIdent = (int)m_channels[iColumn-1].Ident;
                  else if( iColumn > m_channels.Length - iDecice && iColumn <= m_channels.Length + m_iModbusChannels - iDecice)
                    iIdent = 1000 + (iColumn - m_channels.Length);
                  else
                    iIdent = 2000 + (iColumn - m_channels.Length - iDecice + iDecice - m_iModbusChannels);
                  actualValues.Add( new ActualValue( (string) dataRow[iColumn], m_dataTableMeasureData.Columns[iColumn].ColumnName, iIdent ) );
                }
            }

          OnNewActualValue(actualValues);

          // Save data
          if( m_timeRow.AddSeconds(m_configObbera350Maritime.MeasureCycle) >= m_dateNextSave )
            {
              // Saves once the next row time would reach the boundary; with true, the rows are
              // cleared only if the write succeeded.
              SaveData(true);
              System.GC.Collect();
            }
        }
      catch
        {
        }

      // The guard is lowered after the swallowed exception as well, so a failing tick does not
      // block later ones.
      m_bInTimer = false;
    }

    /// <summary>
    /// Phase machine: -1 start, 0 zeroing, 1 measuring, 2 fresh air and back to 0, while 3 is the
    /// rinse after a stop request. Returns the phase text, with "old -&gt; new" on a transition
    /// tick, sets iValid to the seconds into measuring, and reports progress.
    /// </summary>
    private string HandleState( ref int iValid )
    {
      iValid = 0;
      string strPhase = string.Empty;
      int iProgress = 0;

      switch( m_iState )
      {
        case 0 : // Measuring zero
          strPhase              = SydaTia.Localize.GetText( m_rm, "State.Zeroing.Text" );
          m_device.CanID        = m_iCanID;
          // Zeroing ends only when the device no longer reports Zeroing and at least 30 seconds
          // have passed since zeroing began.
          if( ( m_device.StatusBox != ElnoRex.Obbera350.StatusBox.Zeroing ) && ( m_timeZeroingStarted.AddSeconds( 30 ) < System.DateTime.Now ) )
            {
              m_device.StatusBox    = ElnoRex.Obbera350.StatusBox.Measuring;
              m_device.PumpOn( true );
              // The measuring deadline is counted from the row clock, not from the wall clock.
              m_timeNextPhase       = m_timeRow.AddSeconds( m_configObbera350Maritime.MeasureTime );
              m_iState              = 1;
              strPhase              = SydaTia.Localize.GetText( m_rm, "State.Zeroing.Text" ) + " -> " + SydaTia.Localize.GetText( m_rm, "State.Measuring.Text" );
              iProgress             = 1;
            }
          else
            {
              TimeSpan timeSpan     = m_timeRow - m_timeNextPhase;
              // Here m_timeNextPhase holds the time zeroing began, so 30 s into zeroing gives 100
              // * 30 / 60 = 50.
              iProgress             = (int)( 100 * timeSpan.TotalSeconds / 60 );
            }
          break;

        case 1 : // Measuring
          TimeSpan timeSpanR        = m_timeNextPhase - m_timeRow;
          // Seconds already measured; with MeasureTime 120 and 30 s left, iValid is 90.
          iValid                    = (int)( m_configObbera350Maritime.MeasureTime - timeSpanR.TotalSeconds );
          strPhase                  = SydaTia.Localize.GetText( m_rm, "State.Measuring.Text" );

          if( m_timeRow >= m_timeNextPhase )
            {
              m_device.CanID        = m_iCanID;
              m_device.StatusBox    = ElnoRex.Obbera350.StatusBox.FreshAir;
              m_iState              = 2;
              m_timeNextPhase       = m_timeRow.AddSeconds( m_configObbera350Maritime.FreshAirTime );
              strPhase              = SydaTia.Localize.GetText( m_rm, "State.Measuring.Text" ) + " -> " + SydaTia.Localize.GetText( m_rm, "State.FreshAir.Text" );
              iProgress             = 1;
            }
          else
            {
              TimeSpan timeSpan     = m_timeNextPhase - m_timeRow;
              // With MeasureTime 120 and 30 s left: 100 * (120 - 30) / 120 = 75.
              iProgress             = (int)( 100 * ( m_configObbera350Maritime.MeasureTime - timeSpan.TotalSeconds ) / m_configObbera350Maritime.MeasureTime );
            }
          break;

        case 2 : // Fresh air
          strPhase = SydaTia.Localize.GetText( m_rm, "State.FreshAir.Text" );
          if( m_timeRow >= m_timeNextPhase )
            {
              // Resets the 30-second zeroing minimum for the next cycle.
              m_timeZeroingStarted  = System.DateTime.Now;
              m_device.CanID        = m_iCanID;
              m_device.StatusBox    = ElnoRex.Obbera350.StatusBox.Zeroing;
              m_iState              = 0;
              strPhase              = SydaTia.Localize.GetText( m_rm, "State.FreshAir.Text" ) + " -> " + SydaTia.Localize.GetText( m_rm, "State.Zeroing.Text" );
              m_timeNextPhase       = System.DateTime.Now;
              iProgress             = 1;
            }
          else
            {
              TimeSpan timeSpan     = m_timeNextPhase - m_timeRow;
              // With FreshAirTime 60 and 15 s left: 100 * 45 / 60 = 75.
              iProgress             = (int)(100 * ( m_configObbera350Maritime.FreshAirTime - timeSpan.TotalSeconds ) / m_configObbera350Maritime.FreshAirTime );
            }
          break;

        case 3 : // Rinse finished
          strPhase = SydaTia.Localize.GetText( m_rm, "State.FreshAir.Text" );
          if( m_timeRow >= m_timeNextPhase )
            {
              // With the state at 3, StopMeasurement takes its full stop path; the early return
              // skips the progress report at the end.
              this.StopMeasurement();
              OnProgress( -1 );
              return string.Empty;
            }
          break;

        default : // Not started yet
          strPhase = "Starting";

          m_device.CanID        = m_iCanID;
          m_timeZeroingStarted  = System.DateTime.Now;
          m_device.StatusBox    = ElnoRex.Obbera350.StatusBox.Zeroing;
          m_iState              = 0;
          m_timeNextPhase       = System.DateTime.Now;
          break;
      }

      OnProgress(iProgress);
      return strPhase;
    }

    /// <summary>
    /// Returns an empty string when the device gives no error list, the localized OK text for an
    /// empty list, and otherwise every entry concatenated with no separator, each as a 4-digit hex
    /// code. Error 26, for example, becomes "001A: " followed by its text.
    /// </summary>
    private string CheckErrorState()
    {
      string strRet = string.Empty;

      m_device.CanID = m_iCanID;
      ElnoRex.ErrorState[] errorStates = m_device.GetErrorState();

      if (errorStates == null)
        return strRet;

      string strErrorState = string.Empty;

      for (int iErrorState = 0; iErrorState < errorStates.Length; iErrorState++)
        {
          strErrorState += errorStates[iErrorState].Number.ToString( "X04" ) + ": " + errorStates[iErrorState].Text;
        }

      if (strErrorState.Length == 0)
        strErrorState = SydaTia.Localize.GetText(m_rm, "Error.OK.Text");

      return strErrorState;
    }

    /// <summary>
    /// Save data if end time is reached
    /// </summary>
    private void SaveData( bool bClearTable )
    {
      // Save to excel format if end time is reached
      string strFilename = Path.Combine(m_configObbera350Maritime.XLSPath, "Obbera_" + m_dateStart.Year.ToString().PadLeft(4,'0') +
        m_dateStart.Month.ToString().PadLeft(2,'0') + m_dateStart.Day.ToString().PadLeft(2,'0') + "_" +
        m_dateStart.Hour.ToString().PadLeft(2,'0') + m_dateStart.Minute.ToString().PadLeft(2,'0') + ".xls");

      // If a periodic save (true) fails, the method returns with the rows and both save times
      // unchanged, so the next tick meets the save condition again and retries. The final save
      // (false) carries on either way.
      try
        {
          SaveDataExcel( strFilename );
        }
      catch
        {
          // Keep rows in table if saving failed
          if( bClearTable )
            return;
        }

      if( bClearTable )
        {
          // Delete all rows
          m_dataTableMeasureData.Rows.Clear();
          // Reset min and max values in grid
          ResetSummary();
        }

      // The next file is named after the boundary just passed, and the following boundary is
      // computed from now.
      m_dateStart = m_dateNextSave;
      m_dateNextSave = GetNextSaveTime();
    }

    /// <summary>
    /// Save data to excel file
    /// </summary>
    private void SaveDataExcel(string strFilename)
    {
      // Sheet layout: column 0 holds the date serial, column 1 the seconds since the first row,
      // and table column i (for i above 0) goes to sheet column i + 1. Row 0 holds the headers.
      try
        {
          // send data to excel file
          Workbook wb = new Workbook();
          Worksheet ws = wb.Worksheets.Add( "obbera" );

          // heading row
          ws.Rows[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;

          // date/time format
          ws.Columns[0].CellFormat.FormatString = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern;
          // Column widths are in 1/256ths of a character, so 5 * 1024 gives room for 20
          // characters.
          ws.Columns[0].Width = 5 * 1024;

          // Excel time is starting at 30.12.1899!
          DateTime timeExcelStart = new DateTime( 1899, 12, 30, 0, 0, 0 );

          // Write column names
          int iColumns = m_dataTableMeasureData.Columns.Count;
          // Sheet column 1 is the runtime column, which has no matching table column.
          ws.Rows[0].Cells[1].Value = SydaTia.Localize.GetText( m_rm, "Column.SecRuntime.Text" );

          // Spaltenüberschrift - evtl. grosses C im Text durch C2 ersetzten
          string strC2 = Convert.ToString( '₂' );

          for (int iColumn = 0; iColumn < iColumns; iColumn++)
            {
              int iColumnNumber = iColumn;
              // Shifts every table column after the time column one place right, leaving room for
              // the runtime column.
              if( iColumnNumber > 0)
                iColumnNumber++;
	            ws.Rows[0].Cells[iColumnNumber].Value = m_dataTableMeasureData.Columns[ iColumn ].ColumnName.Replace( strC2, "2" );
            }

          // Set formats
          int iNumberRows = m_dataTableMeasureData.Rows.Count;
          // The number format of each column is taken from the first row only: "12,345" with ","
          // as decimal separator gives index 2, PadRight(6 - 2 + 1) turns "0." into "0.000". A "-"
          // or a value without a separator gives "0".
          if( iNumberRows > 0 )
            {
              ws.Columns[1].CellFormat.FormatString = "0";

              for (int iColumn = 1; iColumn < iColumns; iColumn++)
                {
                  string strValue = (string) m_dataTableMeasureData.Rows[0][iColumn];

                  int indexDecimalSeparatorTest = strValue.IndexOf( System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator );

                  string strFormat = "0";
                  if( indexDecimalSeparatorTest >= 0 )
                    {
                      strFormat += ".";
                      strFormat = strFormat.PadRight( strValue.Length - indexDecimalSeparatorTest + 1, '0' );
                    }

                  ws.Columns[iColumn + 1].CellFormat.FormatString = strFormat;
                }
            }

          // fill rows
          int iRow = 1;
          // The first row whose time parses becomes the origin for the runtime column.
          DateTime timeStart = DateTime.MinValue;
          for (int iTableRow = 0; iTableRow < m_dataTableMeasureData.Rows.Count; iTableRow++)
            {
              System.Data.DataRow dataRow = m_dataTableMeasureData.Rows[ iTableRow ];

              try
                {
                  // Parsed with the current culture, matching the ToString("G") used when OnTimer
                  // stamped the row.
                  DateTime time = DateTime.Parse( (string) dataRow[0], System.Globalization.DateTimeFormatInfo.CurrentInfo );

                  if( timeStart == DateTime.MinValue )
                    timeStart = time;

                  TimeSpan timeSpanExcel = time - timeExcelStart;
                  // Stored as days since the spreadsheet epoch, so the date format set on column 0
                  // displays it.
                  ws.Rows[iRow].Cells[0].Value = timeSpanExcel.TotalDays;

                  TimeSpan timeSpanRun = time - timeStart;
                  // Runtime seconds are truncated to whole seconds.
                  ws.Rows[iRow].Cells[1].Value = (int) timeSpanRun.TotalSeconds;
                }
              catch
              {
              }

              for( int iColumn = 1; iColumn < iColumns; iColumn++ )
                {
                  // If it is a number - convert it and save it to the cell
                  try
                    {
                      double dValue = Convert.ToDouble( (string) dataRow[iColumn] );
                      ws.Rows[iRow].Cells[iColumn+1].Value = dValue;
                    }
                  // else save it as string
                  catch
                    {
                      ws.Rows[iRow].Cells[iColumn+1].Value = (string) dataRow[iColumn];
                    }
                }
              iRow++;
            }

          wb.Save( strFilename );

          // Data is written into Excel file -> compress it to .zip
          System.IO.FileInfo excelFile = new System.IO.FileInfo(strFilename);

          // The zip copy goes into a "compressed" subfolder next to the workbook.
          string strDirectory = Path.Combine(excelFile.DirectoryName, "compressed");
          try
          {
            System.IO.Directory.CreateDirectory(strDirectory);
          }
          catch
          {
          }

          string strCompressFilename = excelFile.Name;

          byte[] buffer = System.IO.File.ReadAllBytes( strFilename );
          Crc32 crc32 = new Crc32();
          // The zip name is the lowercased workbook name with ".xls" replaced by ".zip"; the entry
          // inside keeps the original workbook name.
          ZipOutputStream s = new ZipOutputStream(System.IO.File.Create(Path.Combine(strDirectory, strCompressFilename.ToLowerInvariant().Replace(".xls", ".zip"))));
          s.SetLevel( 9 ); // Compress as best

          ZipEntry entry = new ZipEntry(strCompressFilename);
          entry.DateTime = DateTime.Now;

          // set Size and the crc, because the information
          // about the size and crc should be stored in the header
          // if it is not set it is automatically written in the footer.
          // (in this case size == crc == -1 in the header)
          entry.Size = buffer.Length;
          crc32.Reset();
          crc32.Update( buffer );
          // Size and CRC are computed over the whole file read into memory above, before the entry
          // is written.
          entry.Crc  = crc32.Value;

          s.PutNextEntry( entry );

          s.Write( buffer, 0, buffer.Length );
          // Finish writes the zip directory, and Close then closes the file stream created above.
          s.Finish();
          s.Close();
        }
      catch
        {
          // Rethrows so that SaveData sees the failure and keeps the rows.
          throw;
        }
    }

    /// <summary>
    /// Returns next save time
    /// </summary>
    private DateTime GetNextSaveTime()
    {
      // Next save time is current time rounded up to the next save cycle
      DateTime timeNow = DateTime.Now
                         .AddMinutes( 2 ); // avoid excel export errors at the last minute
      // Rounds up to the next multiple of SaveCycle hours, so SaveCycle must be positive. With
      // SaveCycle 6 and 13:38 now, 13:40 gives 13 / 6 = 2, and (2 + 1) * 6 = 18:00. At 17:59 the
      // two-minute shift gives 18:01, which rolls over to 24.
      int iHour = timeNow.Hour;
      iHour = ( ( iHour / m_configObbera350Maritime.SaveCycle ) + 1 ) * m_configObbera350Maritime.SaveCycle;
      // 24 or more rolls over to midnight of the next day.
      if (iHour < 24)
        return new DateTime(timeNow.Year, timeNow.Month, timeNow.Day, iHour, 0, 0);
      else
        return new DateTime(timeNow.Year, timeNow.Month, timeNow.Day, 0, 0, 0).AddDays(1);
    }

    /// <summary>
    /// Each column gets the width of its widest text, caption or cell, plus 5 pixels. Column 0
    /// (time) is left-aligned and all other columns are right-aligned.
    /// </summary>
    private void AutoSizeGridColumns(UltraGrid ultraGrid)
    {
      // size from title
      Graphics graphics = Graphics.FromHwnd(TabPage.Handle);
      Font font = ultraGrid.Font;

      for (int iColumn = 0; iColumn < m_dataTableMeasureData.Columns.Count; iColumn++)
        {
          int iWidth = (int) graphics.MeasureString( m_dataTableMeasureData.Columns[ iColumn ].Caption, font ).Width;

          System.Data.DataColumn dataColumn = m_dataTableMeasureData.Columns[ iColumn ];

          for( int iRow = 0; iRow < m_dataTableMeasureData.Rows.Count; iRow++ )
            {
              try
                {
                  System.Data.DataRow dataRow = m_dataTableMeasureData.Rows[ iRow ];
                  // A non-string cell yields null here; cells that fail to measure are skipped by
                  // the catch.
                  string strValue = dataRow[iColumn] as string;

                  float fWidth = graphics.MeasureString( strValue, font ).Width;

                  if( fWidth > iWidth )
                    iWidth = (int) fWidth;
                }
              catch
                {
                }
            }

          if( iColumn == 0 )
            ultraGrid.DisplayLayout.Bands[0].Columns[iColumn].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Left;
          else
            ultraGrid.DisplayLayout.Bands[0].Columns[iColumn].CellAppearance.TextHAlign = Infragistics.Win.HAlign.Right;

          ultraGrid.DisplayLayout.Bands[0].Columns[iColumn].Width = iWidth + 5;
        }
    }

    /// <summary>
    /// Reset all min and max values in table
    /// </summary>
    private void ResetSummary()
    {
      // Remember reset time in tag of summaries
      int iNumberSummaries = m_ultraGridMeasureData.DisplayLayout.Bands[0].Summaries.Count;
      // Every summary is stamped with the same reset time, and the footer caption shows it in the
      // current culture's general format.
      DateTime timeNow = DateTime.Now;
      for( int iSummary = 0; iSummary < iNumberSummaries; iSummary++ )
        m_ultraGridMeasureData.DisplayLayout.Bands[0].Summaries[iSummary].Tag = timeNow;

      m_ultraGridMeasureData.DisplayLayout.Bands[0].SummaryFooterCaption = SydaTia.Localize.GetText( m_rm, "Label.SummarySince.Text" ) + " " + timeNow.ToString( "G", DateTimeFormatInfo.CurrentInfo );
    }

    /// <summary>
    /// Both arrays are cleared first, so they stay null when the folder has no XML file.
    /// </summary>
    private void GetModbusValues()
    {
      m_strModbusUnits  = null;
      m_strModbusValues = null;

      string strModbusPath = m_configObbera350Maritime.ModbusPath;
      string[] strFiles1 = System.IO.Directory.GetFiles( strModbusPath, "*.xml" );
      if( strFiles1 == null )
        return;
      if( strFiles1.Length == 0 )
        return;

      // Get newest file
      string strNewestFilename = strFiles1[0];

      for( int iFilename = 1; iFilename < strFiles1.Length; iFilename++ )
        {
          // The "newest" file is the one whose path sorts highest by culture-aware string
          // comparison, so this relies on file names that sort by time.
          if( string.Compare( strFiles1[iFilename], strNewestFilename ) > 0 )
            strNewestFilename = strFiles1[iFilename];
        }

      // Read xml file, use XmlTextReader as StreamReader does not work for UNICODE files
      System.IO.StreamReader reader = new System.IO.StreamReader( strNewestFilename );
      // The whole file is read into a string first and then parsed from memory.
      string strXml = reader.ReadToEnd();
      reader.Close();
      System.IO.StringReader stringReader = new System.IO.StringReader( strXml );
      XmlTextReader textReader = new XmlTextReader( stringReader );
      // A null resolver keeps the reader from resolving any external resources the file refers to.
      textReader.XmlResolver = null;

      string strValue = string.Empty;
      while( textReader.Read() )
        {
          switch( textReader.NodeType )
            {
              case XmlNodeType.Text:
                // Keeps the last text seen; it is used at the next end tag and then reset to
                // empty.
                strValue = textReader.Value;
                break;
              case XmlNodeType.EndElement:
                string strElementName = textReader.Name;
                // Must be tested before the StartsWith("Channel") branch, because "Channels" also
                // starts with "Channel". The count sizes both arrays and fills them with "-".
                if (strElementName == "Channels")
                  {
                   int iChannels = Int32.Parse( strValue );

                   m_strModbusUnits = new string[iChannels];
                   m_strModbusValues = new string[iChannels];

                   // clear
                   for (int iChannel = 0; iChannel < iChannels; iChannel++)
                     {
                     	m_strModbusUnits[iChannel]  = "-";
                     	m_strModbusValues[iChannel] = "-";
                     }

                  }
                else if (strElementName.StartsWith("Channel"))
                  {
                    string strSub = strElementName.Replace( "Channel", string.Empty );
                    int iSub = Int32.Parse( strSub );

                    // Each ChannelK element holds "value$unit". For example, "12.5$bar" in
                    // Channel0 with "," as the current separator stores "12,5" and "bar" at index
                    // 0; an index outside the array is ignored.
                    string[] strSubs = strValue.Split( new Char[] {'$'} );

                    if (iSub < m_strModbusUnits.Length)
                      {
                        m_strModbusValues[iSub] = strSubs[0].Replace(NumberFormatInfo.InvariantInfo.NumberDecimalSeparator,
                                                                     NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        m_strModbusUnits[iSub]  = strSubs[1];
                      }
                  }

                strValue = string.Empty;
                break;
            }
          }
      textReader.Close();
      stringReader.Close();
    }
    #endregion
  }

  #endregion
}
