/*
 * Builds and drives a recalibration tab for a measuring box. Selecting the tab, or setting
 * Connected or the current messbox, rebuilds the rows through FillList. For a connected, supported
 * box, FillList reads the sensor list and lays out one row per sensor: a selection checkbox, a
 * set-point field, the live actual value and the difference, plus an optional dilution choice.
 * Start checks an optional device password, the program state and every checked set-point, then
 * sets the dilution factor, switches the pump on and starts a one-second refresh timer. Apply
 * writes calibration factors from set-point and current reading, and Stop switches the pump off
 * and resets the buttons. All handlers share the sensor array and the parallel control arrays,
 * which use the same index per sensor.
 */
#region Using directives

using System;
using System.Resources;
using System.Windows.Forms;

using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350;

#endregion

namespace Obbera.Modul.Obbera350.TabPages
{
  /// <summary>
  /// Klasse f체r den Tab "Einstellung / Rekalibrieren"
  /// </summary>
  internal class TabPageCalibration : TabPageConfig
  {
    #region Memberdeklarationen

    /// <summary>
    /// Ressourcemanager
    /// </summary>
    private ResourceManager m_rm;
    /// <summary>
    /// Datenbankobjekt
    /// </summary>
    private Database m_database;
    /// <summary>
    /// Obbera350-Objekt
    /// </summary>
    private ElnoRex.Obbera350.Obbera350 m_device;
    /// <summary>
    /// Wurde eine Verbindung erkannt?
    /// </summary>
    private bool m_bConnected;
    /// <summary>
    /// aktuell Messbox
    /// </summary>
    private Messbox m_messbox;
    /// <summary>
    /// Infobox
    /// </summary>
    private TInfoBox m_infoBox;
    /// <summary>
    /// Array der Sensoren
    /// </summary>
    private Sensor350[] m_sensors;
    /// <summary>
    /// Checkbox, zur Auswahl eines Sensors, der rekalibriert werden soll
    /// </summary>
    private TCheckBox[] m_checkSensor;
    /// <summary>
    /// Editfeld f체r den Sollwert
    /// </summary>
    private TTextBox[] m_textSoll;
    /// <summary>
    /// Label f체r den Sollwert
    /// </summary>
    private Label[] m_labelSoll;
    /// <summary>
    /// Editfeld f체r den Istwert
    /// </summary>
    private TextBox[] m_textIst;
    /// <summary>
    /// Label f체r den Istwert
    /// </summary>
    private Label[] m_labelIst;
    /// <summary>
    /// Editfeld f체r den Unterschied der Soll- und Ist-Werte
    /// </summary>
    private TextBox[] m_textDelta;
    /// <summary>
    /// Label f체r den Unterschied der Soll- und Ist-Werte
    /// </summary>
    private Label[] m_labelDelta;
    /// <summary>
    /// Label 칲ber der Spalte der eingetragenen Sollwerte
    /// </summary>
    private Label m_labelHeaderSoll;
    /// <summary>
    /// Label 칲ber der Spalte der eingetragenen Istwerte
    /// </summary>
    private Label m_labelHeaderIst;
    /// <summary>
    /// Label 칲ber der Spalte der Diffenezen zwischen Soll- und Istwerten
    /// </summary>
    private Label m_labelHeaderDelta;
    /// <summary>
    /// Label 칲ber dem Combobox der Verd칲nnung
    /// </summary>
    private Label m_labelHeaderDilution;
    /// <summary>
    /// Combobox der Verd칲nnung
    /// </summary>
    private ComboBox m_comboDilution;
    /// <summary>
    /// Button zum Starten der Kalibirierung
    /// </summary>
    private TButtonX m_buttonStart;
    /// <summary>
    /// Button zum Abbrechen der Kalibirierung
    /// </summary>
    private TButtonX m_buttonStop;
    /// <summary>
    /// Button zum 칖bernehmen der Sollwerte in den Sensor
    /// </summary>
    private TButtonX m_buttonApply;
    /// <summary>
    /// Timer zum aktualisieren der Ist- und Delta-Werte (jede Sekunde)
    /// </summary>
    private Timer m_timer;
    /// <summary>
    /// CO-Sensor angezeigt?
    /// </summary>
    private bool m_bCO;
    /// <summary>
    /// Kalibrierung wurde gestartet -> true
    /// </summary>
    private bool m_bStartet;
    /// <summary>
    /// Infobox f칲r SO2 im mar. Bereich
    /// </summary>
    private TInfoBox m_infoMaritimeSO2;
    /// <summary>
    /// SO2-Sensor im mar. Bereich
    /// </summary>
    private bool m_bSO2Maritime;

    #endregion

    #region Konstruktor

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="rm">Ressourcemanager</param>
    /// <param name="database">Datenbank</param>
    public TabPageCalibration(ResourceManager rm, Database database)
    {
      // Only stores references and resets the state flags; no controls exist yet, because Init
      // creates the info boxes, the event hooks and the timer that FillList and the handlers rely
      // on.
      m_rm = rm;
      m_database = database;
      m_messbox = null;
      m_bCO = false;
      m_bStartet = false;
      m_bSO2Maritime = false;

      Text = Localize.GetText(m_rm, "Tab.Recalibration.Text");
    }

    #endregion

    #region Initialisierung

    /// <summary>
    /// Initialisierung
    /// </summary>
    public override void Init()
    {
      // Rows can run past the visible area when a box has many sensors, so the page scrolls
      // instead of clipping them.
      TabPage.AutoScroll = true;
      m_infoBox = new TInfoBox();
      m_infoBox.Left = 10;
      m_infoBox.Height = 80;
      m_infoBox.Top = 10;
      m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
      TabPage.Controls.Add(m_infoBox);

      // Both info boxes sit at the same default position; FillList later moves this one below the
      // buttons and shows it only for the MS type.
      m_infoMaritimeSO2 = new TInfoBox();
      m_infoMaritimeSO2.Top = 10;
      m_infoMaritimeSO2.Left = 10;
      m_infoMaritimeSO2.Height = 80;
      m_infoMaritimeSO2.Text = Localize.GetText(m_rm, "Infobox.SO2Maritime.Text");
      m_infoMaritimeSO2.Hide();
      TabPage.Controls.Add(m_infoMaritimeSO2);

      // Starts disconnected, so nothing is read from a device until the Connected setter or a tab
      // change triggers FillList.
      m_bConnected = false;

      // The resize hook keeps the info boxes as wide as the page, and the tab hook rebuilds the
      // rows each time this tab becomes the selected one.
      TabPage.Resize += new EventHandler(this.OnResizePage);
      TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);

      // The timer stays disabled until OnStartClicked; each tick (every 1000 ms) refreshes the
      // actual and delta fields of the checked sensors.
      m_timer = new Timer();
      m_timer.Interval = 1000;
      m_timer.Enabled = false;
      m_timer.Tick += new EventHandler(OnTimerTick);
    }

    /// <summary>
    /// Page ge채ndert
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Parameter</param>
    private void OnResizePage(object sender, EventArgs e)
    {
      // Leaves a margin of 10 on the left and 20 on the right; for example, a page 600 wide gives
      // boxes 570 wide.
      m_infoBox.Width = TabPage.Width - 30;
      m_infoMaritimeSO2.Width = TabPage.Width - 30;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Obbera350-Objekt
    /// </summary>
    public override ElnoRex.Obbera350.Obbera350 Device
    {
      get { return m_device; }
      set { m_device = value; }
    }

    /// <summary>
    /// Verbindung vorhanden wird ge체ndert.
    /// true, wenn Verbindung vorhanden
    /// </summary>
    public override bool Connected
    {
      set
      {
        // The apply button is null until FillList has built the rows, hence the check before
        // touching it.
        m_bConnected = value;

        if (m_buttonApply != null)
        {
          if (m_bConnected)
            m_buttonApply.Enabled = false;
          else
            m_buttonApply.Enabled = true;
        }

        // Every change of the connection state discards and rebuilds all rows, which also stops a
        // running calibration.
        FillList();
      }
    }

    #endregion

    #region Funktionen

    /// <summary>
    /// aktuelle Messbox wird gesetzt.
    /// </summary>
    /// <param name="messbox">aktuell ausgew칛hlte Messbox</param>
    public override void SetActualMessbox(Messbox messbox)
    {
      // A new messbox means a different sensor set, so the rows are rebuilt at once.
      m_messbox = messbox;

      FillList();
    }

    /// <summary>
    /// F칲llt die Liste anhand der Sensoren.
    /// </summary>
    private void FillList()
    {
      // Alle Objekte aus der page entfernen
      TabPage.Controls.Clear();
      // Clearing removes the info boxes as well, so they are re-added first and stay available for
      // the early returns below.
      TabPage.Controls.Add(m_infoBox);
      TabPage.Controls.Add(m_infoMaritimeSO2);

      // Stops a running calibration (pump off, timer off) while the old buttons are still
      // referenced; it does nothing if no calibration was started.
      OnStopClicked(this, EventArgs.Empty);

      // Drops the old control references so the handlers see null until new rows are built.
      m_checkSensor = null;
      m_textSoll = null;
      m_labelSoll = null;
      m_textIst = null;
      m_labelSoll = null;
      m_textDelta = null;
      m_labelDelta = null;

      m_buttonStart = null;
      m_buttonStop = null;
      m_buttonApply = null;

      m_labelHeaderSoll = null;
      m_labelHeaderIst = null;
      m_labelHeaderDelta = null;
      m_labelHeaderDilution = null;

      m_comboDilution = null;

      // The tab is shown only for a connected messbox of one of the four 350 types; otherwise it
      // is hidden.
      if (m_messbox != null && m_bConnected)
      {
        switch (m_messbox.DeviceType)
        {
          case DeviceType.OBBERA_350_XL:
          case DeviceType.OBBERA_350_S:
          case DeviceType.OBBERA_350_M:
          case DeviceType.OBBERA_350_MS:
            Visible = true;
            break;
          default:
            Visible = false;
            break;
        }
      }
      else
        Visible = false;


      // Rows are built only while this tab is selected; OnSelectedTabChanged calls FillList again
      // once it becomes selected.
      if (!m_bConnected || m_messbox == null || !Selected)
        return;

      if (m_messbox.DeviceType != DeviceType.OBBERA_350_M &&
          m_messbox.DeviceType != DeviceType.OBBERA_350_S &&
          m_messbox.DeviceType != DeviceType.OBBERA_350_MS &&
          m_messbox.DeviceType != DeviceType.OBBERA_350_XL )
      {
        m_infoBox.Show();
        return;
      }

      // Any exception while reading sensors or building rows ends in the catch, which shows the
      // info box with whatever text it currently holds.
      try
      {
        // The device object is shared and addressed by CanID, so it is pointed at the current
        // messbox before each access.
        m_device.CanID = m_messbox.CanID;
        m_sensors = m_device.GetSensorData();
        if (m_sensors == null)
        {
          m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
          m_infoBox.Show();
          return;
        }

        // For example, with five sensors every control array below gets five entries, and each
        // index matches the sensor at that position in m_sensors.
        int countSensors = m_sensors.Length;
        int top = 10;

        // Holds the index of the O2 battery cell; if there are several, only the last one found is
        // kept.
        int indexCheckO2 = -1;

        // Checkbox-Array mit objekten inialisieren
        m_checkSensor = new TCheckBox[countSensors];
        // The first visible row is pushed down by one checkbox height plus 6 so it sits below the
        // column headers at top 10.
        for (int i = 0; i < countSensors; i++)
        {
          m_checkSensor[i] = new TCheckBox();
          m_checkSensor[i].Left = 10;

          // vor der ersten Zeile wird ein Abstand eingef칲gt.
          if (i == 0)
            top += m_checkSensor[i].Height + 6;

          m_checkSensor[i].Top = top;
          m_checkSensor[i].Width = 109;
          m_checkSensor[i].Text = m_sensors[i].Name;
          m_checkSensor[i].CheckedChanged += new EventHandler(OnCheckChanged);

          // nur Sensoren anzeigen, 
          // O2-Sensoren des Obbera350 k칬nnen nicht rekalibriert werden
          if (m_sensors[i].CellType != CellTypes.CELL_O2_BATTERY)
          {
            // Only non-O2 rows advance top, so a skipped O2 row shares its Top with the following
            // row but is never added to the page.
            TabPage.Controls.Add(m_checkSensor[i]);

            top = m_checkSensor[i].Bottom + 6;
          }
          else
            indexCheckO2 = i;
        }

        // Column layout: set-point boxes at 120, their unit labels 85 further on, then each next
        // column starts 15 past the widest label.
        int left = 120;
        
        m_labelHeaderSoll = new TLabel();
        m_labelHeaderSoll.Text = Localize.GetText(m_rm, "Label.SetPoint.Text");
        m_labelHeaderSoll.Top = 10;
        m_labelHeaderSoll.Left = left;
        TabPage.Controls.Add(m_labelHeaderSoll);

        m_textSoll = new TTextBox[countSensors];
        for (int i = 0; i < countSensors; i++)
        {
          m_textSoll[i] = new TTextBox();
          // Set-point fields stay disabled until their checkbox is checked (see OnCheckChanged),
          // and the mask restricts input to signed numbers.
          m_textSoll[i].Enabled = false;
          m_textSoll[i].Left = left;
          m_textSoll[i].Top = m_checkSensor[i].Top;
          m_textSoll[i].Width = 80;
          m_textSoll[i].Masked = TTextBox.Mask.Signed;
          
          // O2-Sensoren werden nicht angezeigt
          if (i != indexCheckO2)
            TabPage.Controls.Add(m_textSoll[i]);
        }

        // widthSoll tracks the right edge of the widest unit label. For example, if the longest
        // label ends at 305, the actual-value column starts at 320.
        left += 85;
        int widthSoll = left;
        m_labelSoll = new TLabel[countSensors];
        for (int i = 0; i < countSensors; i++)
        {
          m_labelSoll[i] = new TLabel();
          m_labelSoll[i].Text = m_device.GetUnitName350((int)m_sensors[i].Unit);
          m_labelSoll[i].Left = left;
          m_labelSoll[i].Top = m_checkSensor[i].Top + 2;

          if (widthSoll < m_labelSoll[i].Right)
            widthSoll = m_labelSoll[i].Right;

          // O2-Sensoren werden nicht angezeigt
          if (i != indexCheckO2)
            TabPage.Controls.Add(m_labelSoll[i]);
        }

        left = widthSoll + 15;

        m_labelHeaderIst = new TLabel();
        m_labelHeaderIst.Text = Localize.GetText(m_rm, "Label.ActualValue.Text");
        m_labelHeaderIst.Top = 10;
        m_labelHeaderIst.Left = left;
        TabPage.Controls.Add(m_labelHeaderIst);

        // Actual-value fields are read-only displays filled by OnTimerTick.
        m_textIst = new TTextBox[countSensors];
        for (int i = 0; i < countSensors; i++)
        {
          m_textIst[i] = new TTextBox();
          m_textIst[i].Left = left;
          m_textIst[i].Top = m_checkSensor[i].Top;
          m_textIst[i].Width = 80;
          m_textIst[i].Enabled = false;

          // O2-Sensoren werden nicht angezeigt
          if (i != indexCheckO2)
            TabPage.Controls.Add(m_textIst[i]);
        }

        left += 85;
        widthSoll = left;
        m_labelIst = new TLabel[countSensors];
        for (int i = 0; i < countSensors; i++)
        {
          m_labelIst[i] = new TLabel();
          // The unit text is copied from the set-point labels, so all three columns show the same
          // unit per sensor.
          m_labelIst[i].Text = m_labelSoll[i].Text;
          m_labelIst[i].Left = left;
          m_labelIst[i].Top = m_checkSensor[i].Top + 2;

          if (widthSoll < m_labelIst[i].Right)
            widthSoll = m_labelIst[i].Right;

          // O2-Sensoren werden nicht angezeigt
          if (i != indexCheckO2)
            TabPage.Controls.Add(m_labelIst[i]);
        }

        // Same rule as for the first column: the delta column starts 15 past the widest
        // actual-value unit label.
        left = widthSoll + 15;

        m_labelHeaderDelta = new TLabel();
        m_labelHeaderDelta.Text = Localize.GetText(m_rm, "Label.Delta.Text");
        m_labelHeaderDelta.Top = 10;
        m_labelHeaderDelta.Left = left;
        TabPage.Controls.Add(m_labelHeaderDelta);

        // Delta fields are also display-only; OnTimerTick fills them with set-point minus actual
        // value.
        m_textDelta = new TTextBox[countSensors];
        for (int i = 0; i < countSensors; i++)
        {
          m_textDelta[i] = new TTextBox();
          m_textDelta[i].Left = left;
          m_textDelta[i].Top = m_checkSensor[i].Top;
          m_textDelta[i].Width = 80;
          m_textDelta[i].Enabled = false;

          // O2-Sensoren werden nicht angezeigt
          if (i != indexCheckO2)
            TabPage.Controls.Add(m_textDelta[i]);
        }

        left += 85;
        m_labelDelta = new TLabel[countSensors];
        for (int i = 0; i < countSensors; i++)
        {
          m_labelDelta[i] = new TLabel();
          m_labelDelta[i].Text = m_labelIst[i].Text;
          m_labelDelta[i].Left = left;
          m_labelDelta[i].Top = m_checkSensor[i].Top + 2;

          // O2-Sensoren werden nicht angezeigt
          if (i != indexCheckO2)
            TabPage.Controls.Add(m_labelDelta[i]);
        }


        // The dilution header and combo go one column past the delta units, with a fixed step of
        // 85 rather than a step based on label widths.
        left += 85;
        m_labelHeaderDilution = new TLabel();
        m_labelHeaderDilution.Text = Localize.GetText(m_rm, "Column.Dilution.Text");
        m_labelHeaderDilution.Top = 10;
        m_labelHeaderDilution.Left = left;
        TabPage.Controls.Add(m_labelHeaderDilution);

        m_comboDilution = new ComboBox();
        m_comboDilution.DropDownStyle = ComboBoxStyle.DropDownList;
        m_comboDilution.FlatStyle = FlatStyle.System;
        m_comboDilution.Width = 80;
        m_comboDilution.Left = left;
        // The MS type offers only dilution 1 and 5; the other types offer six steps from 1 to 40.
        if (m_messbox.DeviceType == DeviceType.OBBERA_350_MS)
        {
          m_comboDilution.Items.Add("1");
          m_comboDilution.Items.Add("5");
        }
        else
        {
          m_comboDilution.Items.Add("1");
          m_comboDilution.Items.Add("2");
          m_comboDilution.Items.Add("5");
          m_comboDilution.Items.Add("10");
          m_comboDilution.Items.Add("20");
          m_comboDilution.Items.Add("40");
        }
        // Starts at the first entry, "1", and stays disabled until OnCheckChanged enables it for a
        // checked CO sensor.
        m_comboDilution.SelectedIndex = 0;
        m_comboDilution.Enabled = false;
        TabPage.Controls.Add(m_comboDilution);

        // Despite its name, m_bCO marks that some sensor needs the dilution combo, and the combo
        // is moved onto the first such sensor's row.
        m_bCO = false;
        for (int i = 0; i < countSensors; i++)
        {
          if (m_messbox.DeviceType == DeviceType.OBBERA_350_MS)
          {
            // On the MS type, the maritime SO2 cell gets the combo, preset to "5" to match the
            // first calibration step.
            if (m_sensors[i].CellType == CellTypes.CELL_SO2_MARITIEM)
            {
              m_comboDilution.Top = m_textSoll[i].Top;
              m_comboDilution.Text = "5";
              m_bCO = true;
              break;
            }
          }
          else
          {
            // On the other types, the first CO or maritime CO cell gets the combo.
            if (m_sensors[i].CellType == CellTypes.CELL_CO ||
              m_sensors[i].CellType == CellTypes.CELL_CO_MARITIEM)
            {
              m_comboDilution.Top = m_textSoll[i].Top;
              m_bCO = true;
              break;
            }
          }

        }

        // With no such sensor, the dilution column is hidden completely.
        if (!m_bCO)
        {
          m_labelHeaderDilution.Hide();
          m_comboDilution.Hide();
        }
        
        // All three buttons start disabled; OnCheckChanged enables Start, and Start enables Stop
        // and Apply.
        m_buttonStart = new TButtonX(m_rm, "StartCalibration");
        m_buttonStart.Left = 10;
        // The buttons sit 30 below the last sensor row; with an empty sensor list this index is
        // -1, which throws and leads to the catch.
        m_buttonStart.Top = m_checkSensor[countSensors - 1].Bottom + 30;
        m_buttonStart.Enabled = false;
        m_buttonStart.Click += new EventHandler(OnStartClicked);
        TabPage.Controls.Add(m_buttonStart);

        m_buttonStop = new TButtonX(m_rm, "CancelCalibration");
        m_buttonStop.Left = m_buttonStart.Right + 15;
        m_buttonStop.Top = m_buttonStart.Top;
        m_buttonStop.Enabled = false;
        m_buttonStop.Click += new EventHandler(OnStopClicked);
        TabPage.Controls.Add(m_buttonStop);

        m_buttonApply = new TButtonX(m_rm, "ApplyCalibration");
        m_buttonApply.Left = m_buttonStop.Right + 15;
        m_buttonApply.Top = m_buttonStart.Top;
        m_buttonApply.Enabled = false;
        m_buttonApply.Click += new EventHandler(OnApplyClicked);
        TabPage.Controls.Add(m_buttonApply);

        // The maritime SO2 hint is placed under the buttons and shown only for the MS type.
        m_infoMaritimeSO2.Top = m_buttonStart.Bottom + 15;

        if (m_messbox.DeviceType == DeviceType.OBBERA_350_MS)
          m_infoMaritimeSO2.Show();
        else
          m_infoMaritimeSO2.Hide();

        m_infoBox.Hide();
      }
      catch
      {
        // The info box stays visible and the rows built so far stay on the page.
        m_infoBox.Show();
      }
    }

    #endregion

    #region EventHandler

    /// <summary>
    /// Die Page wurde gewechselt. Bei Auswahl dieser Page wird die Liste neu gef칲llt.
    /// </summary>
    /// <param name="sender">TabControl</param>
    /// <param name="e">Previous und Current Tab-Objekt</param>
    private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
    {
      // Konfigurationstab?
      if (e.Tab == this)
      {
        // Skipped while disconnected or while the base class reports an update in progress, so no
        // device reads happen then.
        if (m_bConnected && !IsUpdating)
        {
          System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
          m_infoBox.Text = Localize.GetText(m_rm, "Infobox.WaitReading.Text");
          // Refreshes first so the wait text and cursor are visible during the blocking sensor
          // read.
          TabPage.Refresh();
          FillList();
          System.Windows.Forms.Cursor.Current = Cursors.Default;
        }
      }
    }

    /// <summary>
    /// State eingabe hat sich ge칛ndert
    /// </summary>
    /// <param name="sender">TCheckBox</param>
    /// <param name="e">Parameter</param>
    private void OnCheckChanged(object sender, EventArgs e)
    {
      // Checkbox events can fire before or after a rebuild; without rows there is nothing to
      // update.
      if (m_checkSensor == null)
        return;

      // The flags and the combo state are recomputed from scratch over every checkbox on each
      // change, so unchecking a sensor clears them correctly.
      bool bCO = false;
      m_bSO2Maritime = false;
      m_comboDilution.Enabled = false;

      for (int i = 0; i < m_checkSensor.Length; i++)
      {
        // A set-point can be entered only for a checked sensor; unchecking also clears its
        // validation error.
        m_textSoll[i].Enabled = m_checkSensor[i].Checked;

        if (m_checkSensor[i].Checked)
        {
          bCO = true;

          // On the non-MS types, checking a CO cell enables the dilution choice.
          if (m_messbox.DeviceType != DeviceType.OBBERA_350_MS)
          {
            if (m_sensors[i].CellType == CellTypes.CELL_CO ||
              m_sensors[i].CellType == CellTypes.CELL_CO_MARITIEM)
              m_comboDilution.Enabled = true;
          }
          else
          {
            // On the MS type, the maritime SO2 cell keeps the combo locked and marks the two-step
            // calibration that OnStartClicked and OnApplyClicked handle.
            if (m_sensors[i].CellType == CellTypes.CELL_SO2_MARITIEM)
            {
              m_comboDilution.Enabled = false;
              m_bSO2Maritime = true;
            }
          }
        }
        else
          m_textSoll[i].ErrorString = string.Empty;

      }

      // Start is enabled whenever at least one sensor is checked, whatever its type.
      if (m_buttonStart != null)
        m_buttonStart.Enabled = bCO;
    }

    /// <summary>
    /// Startbutton wurde geklickt. Kalibrierung starten
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Parameter</param>
    private void OnStartClicked(object sender, EventArgs e)
    {
      // The password and program state are read from the device only after it points at the
      // current box.
      m_device.CanID = m_messbox.CanID;
      string tmpPassword = m_device.Password;
      // An empty device password skips the prompt; otherwise the dialog entry of up to 8
      // characters must match exactly, or the start is refused.
      if (tmpPassword.Length != 0)
      {
        SimpleEntry dlg = new SimpleEntry();
        dlg.TextLabel = Localize.GetText(m_rm, "Label.PasswordRequired.Text");
        dlg.IsPassword = true;
        dlg.MaxLength = 8;
        dlg.ShowDialog();
        if (dlg.TextEntry != tmpPassword)
        {
          Error.showError(m_rm, 22026);
          return;
        }
      }

      // Zustand des Testos pr칲fen
      if (m_device.ProgramState != ElnoRex.Obbera350.ProgramState.STATE_SLEEPING)
      {
        // Calibration may start only while the device reports the sleeping state.
        Error.showError(m_rm, 22020);
        return;
      }

      if (m_checkSensor == null)
        return;

      for (int i = 0; i < m_checkSensor.Length; i++)
      {
        if (m_checkSensor[i].Checked)
        {
          m_textSoll[i].ErrorString = string.Empty;

          // A set-point that does not parse stays at float.MinValue and so fails the range check
          // below.
          float fValue = float.MinValue;
          try
          {
            fValue = Convert.ToSingle(m_textSoll[i].Text);
          }
          catch
            { }

          // Accepted range is 0 to the sensor's MaxValue inclusive; for example, with MaxValue
          // 4000, 4000 passes and 4000.5 or an empty field is rejected, and the first bad field
          // gets focus.
          if (fValue < 0 || fValue > m_sensors[i].MaxValue)
          {
            m_textSoll[i].ErrorString = Localize.GetText(m_rm, "Error.InvalidValue.Text");
            Error.showErrorText(m_rm, 22019, m_checkSensor[i].Text);
            m_textSoll[i].Focus();
            return;
          }
        }
      }


      // The combo value is used only while the combo is enabled, that is, for a checked CO cell;
      // otherwise the factor stays 1.
      int dilution = 1;
      if (m_comboDilution.Enabled)
        try
        {
          dilution = Convert.ToInt32(m_comboDilution.Text);
        }
        catch
        { }

      // A checked maritime SO2 cell forces factor 5 and relabels Apply as a continue step, because
      // the first Apply writes the dilution-5 factor.
      if (m_bSO2Maritime)
      {
        m_buttonApply.Text = Localize.GetText(m_rm, "Button.ContinueCalibration.Text");
        m_buttonApply.Help = Localize.GetText(m_rm, "Button.ContinueCalibration.Help");
        dilution = 5;
        m_comboDilution.Text = "5";
      }

      // A maritime device always runs with factor 5, overriding the combo.
      if (m_device.IsMaritime)
        dilution = 5;

      m_buttonStart.Enabled = false;
      m_buttonStop.Enabled = true;
      m_buttonApply.Enabled = true;

      // The order is dilution factor, then status reset, then pump on, so measurement runs under
      // the chosen factor.
      m_device.DilutionFactor = dilution;
      m_device.StatusBox = ElnoRex.Obbera350.StatusBox.STATUS_RESET;
      m_device.PumpOn(true);

      // Ticks now refresh the actual and delta values every second until Stop.
      m_timer.Enabled = true;
      m_bStartet = true;
    }

    /// <summary>
    /// Stopbutton wurde geklickt. Kaliberierung beenden
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Parameter</param>
    private void OnStopClicked(object sender, EventArgs e)
    {
      // The flag makes repeated calls harmless, for example from FillList when nothing is running.
      if (!m_bStartet)
        return;

      // Device errors are swallowed so the timer and buttons are reset even when the box no longer
      // answers.
      try
      {
        m_device.CanID = m_messbox.CanID;
        m_device.PumpOn(false);
        m_device.DilutionFactor = 1;
      }
      catch
      { }

      m_timer.Enabled = false;

      if (m_buttonStart != null)
        m_buttonStart.Enabled = true;
      if (m_buttonStop != null)
        m_buttonStop.Enabled = false;
      if (m_buttonApply != null)
        m_buttonApply.Enabled = false;

      // Clearing the flag lets Start be used again and makes later Stop calls return at once.
      m_bStartet = false;
    }
    
    /// <summary>
    /// Sollwerte 칲bernehmen 
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Parameter</param>
    private void OnApplyClicked(object sender, EventArgs e)
    {
      m_device.CanID = m_messbox.CanID;
      bool bSO2MaritimeInfoTimeAusgegeben = false;

      // Each checked sensor gets its factor from the set-point and the value read at this moment.
      for (int i = 0; i < m_sensors.Length; i++)
      {
        if (m_checkSensor[i].Checked)
        {
          float fIst = m_device.GetCellVal(m_sensors[i].Number);

          // Unparsable set-points stay at float.MinValue, and the checks below skip negative
          // values, so such sensors write nothing.
          float fSoll = float.MinValue;
          try
          {
            fSoll = Convert.ToSingle(m_textSoll[i].Text);
          }
          catch
          { }

          // The combo value is read whether or not the combo is enabled; text that cannot be
          // converted leaves 1.
          int fDilution = 1;
          try
          {
            fDilution = Convert.ToInt32(m_comboDilution.Text);
          }
          catch
          { }

          // Two-step case: with the combo on 5, the factor is written with dilution 5 and the
          // combo is switched to 1; the next Apply, with the combo on 1, writes with dilution 1.
          if (m_sensors[i].CellType == CellTypes.CELL_SO2_MARITIEM && m_messbox.DeviceType == DeviceType.OBBERA_350_MS)
          {
            if (fDilution == 5 && fSoll >= 0)
            {
              m_device.PutCalFact(m_sensors[i].Number, m_sensors[i].CellType, fSoll, fIst, 5);
              m_comboDilution.Text = "1";
              bSO2MaritimeInfoTimeAusgegeben = true;
            }
            // Within one click, fDilution still holds the value read before the combo change, so
            // only one of the two branches runs.
            if (fDilution == 1 && fSoll >= 0)
            {
              m_device.PutCalFact(m_sensors[i].Number, m_sensors[i].CellType, fSoll, fIst,1);
            }
          }
          else
            if (fSoll >= 0 )
              m_device.PutCalFact(m_sensors[i].Number, m_sensors[i].CellType, fSoll, fIst, fDilution);

        }
      }

      // Without a completed first SO2 step, calibration ends here; after the first step the pump
      // and timer keep running for the second Apply, with the button text restored and the device
      // factor set back to 1.
      if (!bSO2MaritimeInfoTimeAusgegeben)
      {
        OnStopClicked(sender, e);
        Error.showInfo(m_rm, 22021);
      }
      else
      {
        Error.showInfo(m_rm, 22027);
        m_buttonApply.Text = Localize.GetText(m_rm, "Button.ApplyCalibration.Text");
        m_buttonApply.Help = Localize.GetText(m_rm, "Button.ApplyCalibration.Help");
        m_device.DilutionFactor = 1;
      }
    }

    /// <summary>
    /// Timer Event. Ist-Werte, Delta werte aktualisieren
    /// </summary>
    /// <param name="sender">Sender-parameter</param>
    /// <param name="e">Parameter</param>
    private void OnTimerTick(object sender, EventArgs e)
    {
      // Reads each checked sensor on every tick; unchecked rows keep whatever text they had.
      for (int i = 0; i < m_sensors.Length; i++)
      {
        if (m_checkSensor[i].Checked)
        {
          m_device.CanID = m_messbox.CanID;
          float fIst = m_device.GetCellVal(m_sensors[i].Number);

          // An empty or unparsable set-point counts as 0 here, so the delta then shows the
          // negative actual value.
          float fSoll = 0.0f;
          try
          {
            fSoll = Convert.ToSingle(m_textSoll[i].Text);
          }
          catch { }

          float fDelta = fSoll - fIst;

          // A negative precision gives that many decimals, for example -1 gives "F1": set-point
          // 100 and actual 98.26 display as 98.3 and 1.7; zero or positive precision shows whole
          // numbers.
          string formatStr = "F0";
          if (m_sensors[i].Precision < 0)
            formatStr = "F" + (m_sensors[i].Precision * -1);

          m_textIst[i].Text = fIst.ToString(formatStr);
          m_textDelta[i].Text = fDelta.ToString(formatStr);
        }
      }
    }

    #endregion
  }
}
