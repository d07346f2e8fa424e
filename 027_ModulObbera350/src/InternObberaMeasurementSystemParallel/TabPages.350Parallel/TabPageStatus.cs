/*
 * Builds and fills a status tab for a setup with two measuring boxes. One grid lists each box with
 * its name, CanID, serial number, firmware and three option flags. The other grid lists every
 * configured cell type with its availability, last NachKal date and check date for each box. Init
 * must run first: it creates the group boxes, panels, grids with placeholder rows and info boxes,
 * and OnResize lays them out again whenever the tab page resizes. On the first connected
 * SetConnection call, FillList reads the device once per box by switching m_device.CanID, writes
 * both tables, colors the check dates and records usable cells and the CO sensor kind in the
 * shared configuration.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera350;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.Misc;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
    /// <summary>
    /// Klasse für das Statusregister
    /// </summary>
    internal class TabPageStatus:TabPageObbera350Parallel
    {
        /// <summary>
        /// Column positions in the system table, in the order CreateSystemData adds them; FillList
        /// and CreateSystemData write these positions by literal index, so the numbers here must
        /// stay in step with those literals.
        /// </summary>
        private const int m_iColMeasureBox = 0;
        private const int m_iColName = 1;
        private const int m_iColAddress = 2;
        private const int m_iColSerialNumber = 3;
        private const int m_iColFirmwareVersion = 4;
        private const int m_iColFreshAir = 5;
        private const int m_iColDilution = 6;
        private const int m_iColGasPreparation = 7;

        /// <summary>
        /// Column positions in the sensor table as created by CreateSensorGrid; columns 1 to 3 hold
        /// box 1 data and columns 4 to 6 hold box 2 data.
        /// </summary>
        private const int m_iColSensorName = 0;
        private const int m_iColAvailable1 = 1;
        private const int m_iColLastNachKal1 = 2;
        private const int m_iColCheckDate1 = 3;
        private const int m_iColAvailable2 = 4;
        private const int m_iColLastNachKal2 = 5;
        private const int m_iColCheckDate2 = 6;

        private System.Resources.ResourceManager m_rm;
        private ProgramType m_programType;
        private Database m_database;
        private ConfigObbera350Parallel m_configObbera350Parallel;
        /// <summary>
        /// Ordered cell types; row i of the sensor table shows m_cellTypes[i], and FillList relies
        /// on that index match when it writes results.
        /// </summary>
        private CellTypes[] m_cellTypes;

        private UltraGroupBox m_groupSystem;
        private System.Windows.Forms.Panel m_panelSystem;
        private TInfoBox m_infoSystem;
        private UltraGrid m_ultraGridSystem;
        private DataTable m_dataTableSystem;

        private UltraGroupBox m_groupSensors;
        private System.Windows.Forms.Panel m_panelSensors;
        private TInfoBox m_infoSensors;
        private UltraGrid m_ultraGridSensors;
        private DataTable m_dataTableSensors;

        /// <summary>
        /// Results of the last FillList run, read by SetConnection to choose the text and icon of
        /// each info box.
        /// </summary>
        private bool m_bSystemOK;
        private bool m_bSensorsOK;

        /// <summary>
        /// Set by Init and cleared on the first connected SetConnection, so the lists are filled
        /// only once per Init.
        /// </summary>
        private bool m_bFirstConnection;

        /// <summary>
        /// Status-Konstruktor
        /// </summary>
        public TabPageStatus(System.Resources.ResourceManager rm, ProgramType programType, Database database, CellTypes[] cellTypes)
        {
            // Only stores the arguments; the controls are built later in Init, which needs the
            // cell types to create the sensor rows.
            m_cellTypes = cellTypes;
            m_rm = rm;
            m_programType = programType;
            m_database = database;
            Tag = "Status";
        }

        /// <summary>
        /// Erstellt alle Controls für dieses Register 
        /// </summary>
        /// <param name="configObbera350Parallel">Konfiguration für das 350-Modul</param>
        public override void Init(ConfigObbera350Parallel configObbera350Parallel)
        {
            // Order matters here: each panel must exist before its grid is created, because
            // CreateSystemData and CreateSensorGrid add the grid to that panel, and all controls
            // must exist before OnResize runs.
            this.m_configObbera350Parallel = configObbera350Parallel;
            m_bFirstConnection = true;
            TabPage.AutoScroll = true;

            //System-Gruppe
            m_groupSystem = new Infragistics.Win.Misc.UltraGroupBox();
            m_groupSystem.Text = Localize.GetText(m_rm, "Group.System.Text");
            m_groupSystem.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2007;
            TabPage.Controls.Add(m_groupSystem);
            //Subpanel für Einrückung
            m_panelSystem = new System.Windows.Forms.Panel();
            m_panelSystem.Dock=DockStyle.Fill;
            m_panelSystem.BackColor = Color.Transparent;
            m_groupSystem.Controls.Add(m_panelSystem);
            CreateSystemData(); //System-Datagrid erzeugen
            //Info-Box
            m_infoSystem = new TInfoBox();
            m_infoSystem.Height = 60;
            m_panelSystem.Controls.Add(m_infoSystem);


            //Sensors-Gruppe
            m_groupSensors = new Infragistics.Win.Misc.UltraGroupBox();
            m_groupSensors.Text = Localize.GetText(m_rm, "Group.Sensors.Text");
            m_groupSensors.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2007;
            TabPage.Controls.Add(m_groupSensors);
            //Subpanel für Einrückung
            m_panelSensors = new System.Windows.Forms.Panel();
            m_panelSensors.Dock = System.Windows.Forms.DockStyle.Fill;
            m_panelSensors.BackColor = Color.Transparent;
            m_groupSensors.Controls.Add(m_panelSensors);
            CreateSensorGrid(); //Sensor-Datagrid erzeugen
            //Info-Box
            m_infoSensors = new TInfoBox();
            m_infoSensors.Height = 60;
            m_panelSensors.Controls.Add(m_infoSensors);
            //Eventhandler festlegen
            TabPage.Resize+=new EventHandler(OnResize);

            //Anordnung der Controls
            OnResize(this, EventArgs.Empty);                                       
        }

        /// <summary>
        /// Methode setzt die Anzeigen auf verbunden und füllt beim ersten Verbinden die Listen für System und Sensoren
        /// </summary>
        /// <param name="bConnected">Ist ein Messgerät verbunden?</param>
        public override void SetConnection(bool bConnected)
        {
            // Enabled follows the connection state on every call, while the filling and info
            // updates below run only on the first connected call.
            base.SetConnection(bConnected);
            Enabled = bConnected;
            if (bConnected && m_bFirstConnection)
            {               
                Selected = true;
                m_bFirstConnection = false;
                // FillList must run before the checks below because it sets m_bSystemOK and
                // m_bSensorsOK.
                this.FillList();

                if (m_bSystemOK)
                {
                    // The external temperature note is appended to the system text in both the OK
                    // and the error case.
                    m_infoSystem.Text = Localize.GetText(m_rm, "Info.SystemOK.Text") + " " +
                        Localize.GetText(m_rm, "Info.ExtTemp.Text");
                    m_infoSystem.Icon = (System.Drawing.Icon)m_rm.GetObject("Info.OK.Icon");
                }
                else
                {
                    m_infoSystem.Text = Localize.GetText(m_rm, "Info.SystemError.Text") + " " +
                        Localize.GetText(m_rm, "Info.ExtTemp.Text");
                    m_infoSystem.Icon = (System.Drawing.Icon)m_rm.GetObject("Info.Error.Icon");
                }

                if (m_bSensorsOK)
                {
                    m_infoSensors.Text = Localize.GetText(m_rm, "Info.SensorsOK.Text");
                    m_infoSensors.Icon = (System.Drawing.Icon)m_rm.GetObject("Info.OK.Icon");
                }
                else
                {
                    m_infoSensors.Text = Localize.GetText(m_rm, "Info.SensorsError.Text");
                    m_infoSensors.Icon = (System.Drawing.Icon)m_rm.GetObject("Info.Error.Icon");
                }
            }
        }

        //Methode zum Füllen des DataGrids für System und Sensoren
        private void FillList()
        {
            // Both flags start true, and FillList only ever clears them when a check fails.
            m_bSystemOK=true;
            m_bSensorsOK = true;

            int iCOLow=0;
            int iCOStandard=0;
            //DataGrid System füllen            
            m_dataTableSystem.Rows.Clear();
            // CellsFound in the shared configuration is rebuilt from scratch; only cells that
            // reach the switch below with a limit of 1 or 2 are added back.
            m_configObbera350Parallel.CellsFound.Clear();

            //Messbox 1 hinzufügen
            DataRow dataRow = m_dataTableSystem.NewRow();
            dataRow[0] = "1";
            dataRow[1] = m_configObbera350Parallel.Messbox1.DeviceName;
            dataRow[2] = m_configObbera350Parallel.Messbox1.CanID.ToString();
            dataRow[3] = m_configObbera350Parallel.Messbox1.SerialNumber.ToString();
            // m_device serves both boxes, so its CanID is switched to box 1 before firmware and
            // options are read.
            m_device.CanID =  m_configObbera350Parallel.Messbox1.CanID;
            dataRow[4] = m_device.FirmwareVersion;
            int optionsRGA = m_device.OptionsRGA;
            // Bit 4 of OptionsRGA marks fresh air (column 5), bit 16 gas preparation (column 7)
            // and bit 2 dilution (column 6).
            dataRow[5] = ((optionsRGA & 4) != 0);
            dataRow[7] = ((optionsRGA & 16) != 0);
            dataRow[6] = ((optionsRGA & 2) != 0);
            // 22 is 2 + 4 + 16, so a box passes only if all three option bits are set; for example
            // options 6 gives 6 & 22 = 6, gas preparation is missing and the system is flagged as
            // not OK.
            if ((optionsRGA & 22) != 22)
                m_bSystemOK = false;
            m_dataTableSystem.Rows.Add(dataRow);

            //Messbox 2 hinzufügen
            DataRow dataRow2 = m_dataTableSystem.NewRow();
            dataRow2[0] = "2";
            dataRow2[1] = m_configObbera350Parallel.Messbox2.DeviceName;
            dataRow2[2] = m_configObbera350Parallel.Messbox2.CanID.ToString();
            dataRow2[3] = m_configObbera350Parallel.Messbox2.SerialNumber.ToString();
            // Box 2 is read the same way after switching CanID; either box alone can clear
            // m_bSystemOK.
            m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
            dataRow2[4] = m_device.FirmwareVersion;
            int optionsRGA2 = m_device.OptionsRGA;
            dataRow2[5] = ((optionsRGA2 & 4) != 0);
            dataRow2[7] = ((optionsRGA2 & 16) != 0);
            dataRow2[6] = ((optionsRGA2 & 2) != 0);
            if ((optionsRGA2 & 22) != 22)
                m_bSystemOK = false;
            m_dataTableSystem.Rows.Add(dataRow2);
            
            // CanID is switched again before each GetSensorData call so that each array belongs to
            // its own box.
            m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
            Sensor350[] sensorsFound1 = m_device.GetSensorData();
            m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
            Sensor350[] sensorsFound2 = m_device.GetSensorData();

            //Liste der Sensoren aktualisieren
            for (int j=0;j<sensorsFound1.Length;j++)
            {
                // Each found sensor is matched against every cell type, and the matching index i
                // is also the sensor table row index, as set up by CreateSensorGrid; rows of cell
                // types that are not found keep their earlier values.
                for (int i = 0; i < m_cellTypes.Length; i++)
                {
                    if (sensorsFound1[j].CellType == m_cellTypes[i])
                    {
                        m_dataTableSensors.Rows[i][m_iColAvailable1] = true;
                        // Dates are written with the "d" short-date pattern of the current
                        // culture, which DateTime.Parse reads back in the check loop below.
                        m_dataTableSensors.Rows[i][m_iColLastNachKal1] = sensorsFound1[j].DateLastNachKal.ToString("d");
                        m_dataTableSensors.Rows[i][m_iColCheckDate1] = sensorsFound1[j].CheckDate.ToString("d");
                        // The CO counts add up over both boxes and are used below to pick the CO
                        // sensor kind.
                        if (m_cellTypes[i] == CellTypes.CoStandard)
                            iCOStandard++;
                        if (m_cellTypes[i] == CellTypes.CoLow)
                            iCOLow++;
                    }
                }
            }
            for (int j = 0; j < sensorsFound2.Length; j++)
            {
                for (int i = 0; i < m_cellTypes.Length; i++)
                {
                    // Same matching for box 2, writing the box 2 columns of the same row.
                    if (sensorsFound2[j].CellType == m_cellTypes[i])
                    {
                        m_dataTableSensors.Rows[i][m_iColAvailable2] = true;
                        m_dataTableSensors.Rows[i][m_iColLastNachKal2] = sensorsFound2[j].DateLastNachKal.ToString("d");
                        m_dataTableSensors.Rows[i][m_iColCheckDate2] = sensorsFound2[j].CheckDate.ToString("d");
                        if (m_cellTypes[i] == CellTypes.CoStandard)
                            iCOStandard++;
                        if (m_cellTypes[i] == CellTypes.CoLow)
                            iCOLow++;
                    }
                }
            }
            //COSensor bestimmen und im Config-Parallel speichern
            m_configObbera350Parallel.COSensor = COSensor.None;
            // Exactly two matches are needed, for example one CoLow cell in each box; Standard is
            // checked last and wins if both counts are 2, and a count of 3 does not set its kind.
            if (iCOLow==2) m_configObbera350Parallel.COSensor = COSensor.Low;
            if (iCOStandard == 2) m_configObbera350Parallel.COSensor = COSensor.Standard;

            //Zellen zur Anzeige überprüfen
            for (int i = 0; i < m_dataTableSensors.Rows.Count; i++)
            {                
                //Überprüfung, ob EC-Zellen im Standardtest überschritten
                //  Grenze = 2 Monate
                int iLimit = 2;
                // A check date older than today minus two months counts as overdue; for Hc and Co2
                // rows the window becomes 1200 months, so their dates are practically never red.
                // For example, a check date three months back lies before
                // DateTime.Today.AddMonths(-2), so the cell turns red.
                int iMonths = -2;

                // Rows are recognized by comparing their shown localized name with the localized
                // Hc or Co2 name, built from the same resource key pattern as in CreateSensorGrid.
                if ((string)m_dataTableSensors.Rows[i][m_iColSensorName] == 
                    Localize.GetText(m_rm,"Sensor." + (CellTypes.Hc).ToString() + ".Text")) 
                    iMonths = -1200;
                if ((string)m_dataTableSensors.Rows[i][m_iColSensorName] == 
                    Localize.GetText(m_rm,"Sensor." + (CellTypes.Co2).ToString() + ".Text")) 
                    iMonths = -1200;           
                //Prüfung der Daten:
                //  Wenn eines der Prüfdaten der beiden Messboxen nicht mehr im erlaubten Bereich liegt, 
                // dann ist die Zelle rot
                DateTime dateTimeAnzeige1 = DateTime.MaxValue;
                DateTime dateTimeAnzeige2 = DateTime.MaxValue;
                try
                {
                    // The placeholder "-" or any other text that cannot be parsed throws, and the
                    // catch sets the limit to 0 so the row is skipped; grid row i is read as
                    // showing table row i.
                    dateTimeAnzeige1 = DateTime.Parse((string)m_ultraGridSensors.Rows[i].Cells[m_iColCheckDate1].Value);
                    if (dateTimeAnzeige1 < DateTime.Today.AddMonths(iMonths))
                    {
                        m_ultraGridSensors.Rows[i].Cells[m_iColCheckDate1].Appearance.ForeColor = Color.Red;
                        // A limit of 1 means at least one box has an overdue check date.
                        iLimit=1;
                    }
                    else
                        m_ultraGridSensors.Rows[i].Cells[m_iColCheckDate1].Appearance.ForeColor = Color.Green;
                }
                catch
                {
                    iLimit = 0;
                }
                try
                {
                    dateTimeAnzeige2 = DateTime.Parse((string)m_ultraGridSensors.Rows[i].Cells[m_iColCheckDate2].Value);
                    if (dateTimeAnzeige2 < DateTime.Today.AddMonths(iMonths))
                    {
                        m_ultraGridSensors.Rows[i].Cells[m_iColCheckDate2].Appearance.ForeColor = Color.Red;
                        // This only lowers the limit from 2 to 1, so a 0 left by a failed box 1
                        // parse stays 0.
                        if (iLimit > 1) iLimit = 1;
                    }
                    else
                        m_ultraGridSensors.Rows[i].Cells[m_iColCheckDate2].Appearance.ForeColor = Color.Green;
                }
                catch
                {
                    // A cell therefore needs dates that parse in both boxes to count; a cell
                    // present in only one box ends with 0.
                    iLimit = 0;
                }
                // Limit 2 means both dates are in range, so the name turns green and the cell is
                // recorded; limit 1 records the cell but turns the name red and marks the sensors
                // as not OK; limit 0 changes nothing, not even m_bSensorsOK.
                switch (iLimit)
                {
                    case 2:                                       
                        m_ultraGridSensors.Rows[i].Cells[m_iColSensorName].Appearance.ForeColor = Color.Green;
                        m_configObbera350Parallel.CellsFound.Add(m_cellTypes[i]);
                        break;
                    case 1:
                        m_ultraGridSensors.Rows[i].Cells[m_iColSensorName].Appearance.ForeColor = Color.Red;
                        m_configObbera350Parallel.CellsFound.Add(m_cellTypes[i]);
                        m_bSensorsOK = false;
                        break;
                    default:
                        break;
                }
            }
        }

        //Eventbehandlung für onResize
        private void OnResize(object sender, EventArgs e)
        {
            //System-Gruppe
            m_groupSystem.Top = 10;
            m_groupSystem.Left=10;
            // The system group sits 10 pixels from the left, top and right edges of the tab page.
            m_groupSystem.Width = TabPage.Width - m_groupSystem.Left - 10;
           
            //System-Grid
            m_ultraGridSystem.Top = 0;
            m_ultraGridSystem.Left = 0;
            m_ultraGridSystem.Width = m_panelSystem.Width;
            // The system grid keeps a fixed height of 70, whatever the tab size.
            m_ultraGridSystem.Height = 70;

            //Info-Box
            m_infoSystem.Left = 10;
            // The info box sits 5 below the grid and is indented by 10 on each side.
            m_infoSystem.Top = m_ultraGridSystem.Bottom+5;
            m_infoSystem.Width = m_ultraGridSystem.Width-20;
            m_infoSystem.Height = 50;
            
            //System-Panel
            m_groupSystem.Height = this.m_infoSystem.Bottom + 25;            
            
           
            //Sensor-Groupe
            m_groupSensors.Top =  m_groupSystem.Bottom+10;
            m_groupSensors.Left = 10;
            m_groupSensors.Width = m_groupSystem.Width;            
            // The sensor group starts 10 below the system group and takes the rest of the tab
            // height minus a 10 bottom margin; for example grid bottom 70 places the info box from
            // 75 to 125, giving a system group height of 150, a bottom of 160 and a sensor group
            // top of 170.
            m_groupSensors.Height = TabPage.Height - m_groupSensors.Top-10;

            //Sensor-Grid
            m_ultraGridSensors.Top = 0;
            m_ultraGridSensors.Left = 0;
            // Uses the system panel width, which equals the sensor panel width because both groups
            // are given the same width and both panels fill their group.
            m_ultraGridSensors.Width = m_panelSystem.Width;

            //Info-Box
            m_infoSensors.Left = 10;
            // The sensor info box is pinned 60 above the panel bottom, and the grid fills the
            // space above it with a 10 gap; the panel is docked to fill its group, so this follows
            // the group height set above.
            m_infoSensors.Top = m_panelSensors.Height-60;
            m_infoSensors.Width = m_ultraGridSensors.Width-20;
            m_infoSensors.Height = 50;

            //Sensor-Panel
            m_ultraGridSensors.Height = m_infoSensors.Top-10;
        }

        //Erzeugen des Datagrids für die Systembox-Gruppe
        private void CreateSystemData()
        {
            //DataGrid erzeugen
            m_ultraGridSystem = new UltraGrid();
            m_ultraGridSystem.DisplayLayout.Appearance.BackColor = Color.Transparent;
            m_ultraGridSystem.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
            m_ultraGridSystem.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            m_ultraGridSystem.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            m_ultraGridSystem.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            m_ultraGridSystem.DisplayLayout.MaxColScrollRegions = 1;
            m_ultraGridSystem.DisplayLayout.MaxRowScrollRegions = 1;
            m_ultraGridSystem.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            m_ultraGridSystem.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            m_ultraGridSystem.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            appearance1.BorderColor = Color.Silver;
            appearance1.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            m_ultraGridSystem.DisplayLayout.Override.CellAppearance = appearance1;
            // Clicking a cell selects the whole row, and clicking a header sorts by that one
            // column.
            m_ultraGridSystem.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            m_ultraGridSystem.DisplayLayout.Override.CellPadding = 0;
            ColorScheme cs = ColorScheme.Instance;
            Infragistics.Win.Appearance appearanceHeader = new Infragistics.Win.Appearance();
            appearanceHeader.BackColor = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            appearanceHeader.BackColor2 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            appearanceHeader.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearanceHeader.BackGradientStyle = Infragistics.Win.GradientStyle.GlassTop30Percent;
            appearanceHeader.ForeColor = System.Drawing.Color.Black;
            appearanceHeader.TextHAlign = Infragistics.Win.HAlign.Left;
            appearanceHeader.ThemedElementAlpha = Infragistics.Win.Alpha.Opaque;
            m_ultraGridSystem.DisplayLayout.Override.HeaderAppearance = appearanceHeader;
            m_ultraGridSystem.DisplayLayout.Override.HeaderClickAction =
            Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            m_ultraGridSystem.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            m_ultraGridSystem.DisplayLayout.AutoFitStyle = AutoFitStyle.None;
            // Every row deletion is cancelled, so the grid only shows what the code writes into
            // the table.
            m_ultraGridSystem.BeforeRowsDeleted += new BeforeRowsDeletedEventHandler
                ((object sender, BeforeRowsDeletedEventArgs e)=>{e.Cancel=true;});
            


            //SystemDataTable Spalten anlegen
            m_dataTableSystem = new DataTable("MeasureSystem");
            // Columns are named by localized header text but accessed by index; if two headers had
            // the same text, Columns.Add would throw a DuplicateNameException.
            m_dataTableSystem.Columns.Add(Localize.GetText(m_rm, "Header.MeasureBox.Text"), typeof(string));
            m_dataTableSystem.Columns.Add(Localize.GetText(m_rm, "Header.Name.Text"), typeof(string));
            m_dataTableSystem.Columns.Add(Localize.GetText(m_rm, "Header.Address.Text"), typeof(string));
            m_dataTableSystem.Columns.Add(Localize.GetText(m_rm, "Header.SerialNumber.Text"), typeof(string));
            m_dataTableSystem.Columns.Add(Localize.GetText(m_rm, "Header.FirmwareVersion.Text"), typeof(string));
            m_dataTableSystem.Columns.Add(Localize.GetText(m_rm, "Header.FreshAir.Text"), typeof(bool));
            m_dataTableSystem.Columns.Add(Localize.GetText(m_rm, "Header.Dilution.Text"), typeof(bool));
            m_dataTableSystem.Columns.Add(Localize.GetText(m_rm, "Header.GasPreparation.Text"), typeof(bool));

            //Daten für die 2 Messboxen erzeugen
            DataRow dataRow = m_dataTableSystem.NewRow();
            dataRow[0] = "1";
            dataRow[1] = "?";
            dataRow[2] = "?";
            dataRow[3] = "?";
            dataRow[4] = "?";
            dataRow[5] = false;
            dataRow[6] = false;
            dataRow[7] = false;
            m_dataTableSystem.Rows.Add(dataRow);            

            DataRow dataRow2 = m_dataTableSystem.NewRow();
            dataRow2[0] = "2";
            dataRow2[1] = "?";
            dataRow2[2] = "?";
            dataRow2[3] = "?";
            dataRow2[4] = "?";
            dataRow2[5] = false;
            dataRow2[6] = false;
            dataRow2[7] = false;
            m_dataTableSystem.Rows.Add(dataRow2);
            m_ultraGridSystem.DataSource = m_dataTableSystem;
            m_panelSystem.Controls.Add(m_ultraGridSystem);
        }

        //Erzeugen des Datagrids für die Sensoren-Gruppe
        private void CreateSensorGrid()
        {
            //DataGrid erzeugen
            m_ultraGridSensors = new UltraGrid();
            m_ultraGridSensors.DisplayLayout.Appearance.BackColor = Color.Transparent;
            m_ultraGridSensors.DisplayLayout.ScrollBarLook.ViewStyle = Infragistics.Win.UltraWinScrollBar.ScrollBarViewStyle.Office2007;
            m_ultraGridSensors.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            m_ultraGridSensors.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            m_ultraGridSensors.DisplayLayout.CaptionVisible = DefaultableBoolean.False;
            m_ultraGridSensors.DisplayLayout.MaxColScrollRegions = 1;
            m_ultraGridSensors.DisplayLayout.MaxRowScrollRegions = 1;
            m_ultraGridSensors.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            m_ultraGridSensors.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            m_ultraGridSensors.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            appearance1.BorderColor = Color.Silver;
            appearance1.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            m_ultraGridSensors.DisplayLayout.Override.CellAppearance = appearance1;
            m_ultraGridSensors.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            m_ultraGridSensors.DisplayLayout.Override.CellPadding = 0;
            ColorScheme cs = ColorScheme.Instance;
            Infragistics.Win.Appearance appearanceHeader = new Infragistics.Win.Appearance();
            appearanceHeader.BackColor = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientLight;
            appearanceHeader.BackColor2 = Infragistics.Win.Office2007ColorTable.Colors.RibbonTabAreaBackColorGradientDark;
            appearanceHeader.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearanceHeader.BackGradientStyle = Infragistics.Win.GradientStyle.GlassTop30Percent;
            appearanceHeader.ForeColor = System.Drawing.Color.Black;
            appearanceHeader.TextHAlign = Infragistics.Win.HAlign.Left;
            appearanceHeader.ThemedElementAlpha = Infragistics.Win.Alpha.Opaque;
            m_ultraGridSensors.DisplayLayout.Override.HeaderAppearance = appearanceHeader;
            m_ultraGridSensors.DisplayLayout.Override.HeaderClickAction =
            Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            m_ultraGridSensors.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            m_ultraGridSensors.DisplayLayout.AutoFitStyle = AutoFitStyle.None;
            // As in the system grid, deleting rows is blocked so the one-row-per-cell-type layout
            // stays intact.
            m_ultraGridSensors.BeforeRowsDeleted += new BeforeRowsDeletedEventHandler
                ((object sender, BeforeRowsDeletedEventArgs e) => { e.Cancel = true; });
            //SensorDataTable Spalten anlegen
            m_dataTableSensors = new DataTable("Sensors");
            m_dataTableSensors.Columns.Add(Localize.GetText(m_rm, "Header.Sensors.Text"), typeof(string));
            m_dataTableSensors.Columns.Add(Localize.GetText(m_rm, "Header.Available1.Text"), typeof(bool));
            m_dataTableSensors.Columns.Add(Localize.GetText(m_rm, "Header.LastNachKalDate1.Text"), typeof(string));
            m_dataTableSensors.Columns.Add(Localize.GetText(m_rm, "Header.CheckDate1.Text"), typeof(string));
            m_dataTableSensors.Columns.Add(Localize.GetText(m_rm, "Header.Available2.Text"), typeof(bool));
            m_dataTableSensors.Columns.Add(Localize.GetText(m_rm, "Header.LastNachKalDate2.Text"), typeof(string));
            m_dataTableSensors.Columns.Add(Localize.GetText(m_rm, "Header.CheckDate2.Text"), typeof(string));
            m_ultraGridSensors.DataSource = m_dataTableSensors;
            // One row per cell type in m_cellTypes order, which defines the row index that
            // FillList uses. The "-" placeholders fail DateTime.Parse, so cell types that no box
            // reports end with limit 0 and are left out of CellsFound.
            for (int i = 0; i < m_cellTypes.Length; i++)
            {
                DataRow dataRow = m_dataTableSensors.NewRow();
                dataRow[0] = Localize.GetText(m_rm,"Sensor." + (m_cellTypes[i]).ToString()+".Text");
                dataRow[1] = false;
                dataRow[2] = "-";
                dataRow[3] = "-";
                dataRow[4] = false;
                dataRow[5] = "-";
                dataRow[6] = "-";
                m_dataTableSensors.Rows.Add(dataRow);                
            }            
            m_panelSensors.Controls.Add(m_ultraGridSensors);                       
        }
    }
}
