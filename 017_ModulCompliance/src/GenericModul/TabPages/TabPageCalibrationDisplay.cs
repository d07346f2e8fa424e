/*
 * Shows one display field per measurement channel and refreshes the fields with either current or
 * mean values. Init builds the grid, a scrollable flow panel of fields and an Actual/Mean combo
 * box, then subscribes to tab, combo and measure data events, and OnDispose removes those same
 * subscriptions. Every data change or combo change goes through UpdateMeasureDisplay, which reads
 * from the page's own MeasureDataManager built around the given measure data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Compliance.TabPages
{
    /// <summary>
    /// Summary description for TabPageCalibrationDisplay.
    /// </summary>
    class TabPageCalibrationDisplay : UltraTab
    {
        /// <summary>
        /// Resource manager for text translation.
        /// </summary>
        private ResourceManager _rm;

        /// <summary>
        /// Grid panel in the tab page.
        /// </summary>
        private TableLayoutPanel _tabPageGrid;

        private FlowLayoutPanel _measurePanel;

        /// <summary>
        /// Variable to measurment display.
        /// </summary>
        private List<TDisplayField> m_displayFields;

        /// <summary>
        /// Variable to display type (actual or mean).
        /// </summary>
        private ComboBox m_comboDisplayType;

        /// <summary>
        /// Variable to measurment data manager.
        /// </summary>
        private MeasureDataManager _measureDataManager;

        private MeasureData _measureData;

        private MeasurementSettings _measureSettings;

        Database _database;

        /// <summary>
        /// Prepare the tab page.
        /// </summary>
        /// <param name="database">Database object.</param>
        /// <param name="measureData">Measure data that should be used.</param>
        /// <param name="rm">Resource manager for text translation.</param>
        public TabPageCalibrationDisplay(Database database, MeasureData measureData, MeasurementSettings measurementSettings, 
            ResourceManager rm)
        {
            _rm = rm;
            _database = database;
            _measureData = measureData;
            // The page wraps the measure data in its own manager and reads all channel titles,
            // units and values through it.
            _measureDataManager = new MeasureDataManager(measureData);
            _measureSettings = measurementSettings;
        }

        public void Init()
        {
            Text = Localize.GetText(_rm, "Tab.Display.Text");
            CreateFrameGrid();

            m_displayFields = new List<TDisplayField>();

            _tabPageGrid.Dock = DockStyle.Fill;

            _measurePanel = new FlowLayoutPanel();
            _tabPageGrid.Controls.Add(_measurePanel, 1, 1);
            _tabPageGrid.SetColumnSpan(_measurePanel, 6);
            _measurePanel.Dock = DockStyle.Fill;
            _measurePanel.AutoScroll = true;
            _measurePanel.BackColor = Color.Transparent;
            // Hidden while the fields are added, and shown again after InitChannelDisplay, as the
            // note below says.
            _measurePanel.Hide();

            m_comboDisplayType = new ComboBox();
            m_comboDisplayType.FlatStyle = FlatStyle.System;

            m_comboDisplayType.DropDownStyle = ComboBoxStyle.DropDownList;
            m_comboDisplayType.Items.Add(Localize.GetText(_rm, "Combo.Actual.Text"));
            m_comboDisplayType.Items.Add(Localize.GetText(_rm, "Combo.Mean.Text"));
            // Index 0 is Actual and 1 is Mean; UpdateMeasureDisplay relies on that order.
            m_comboDisplayType.SelectedIndex = 0;
            _tabPageGrid.Controls.Add(m_comboDisplayType, 1, 3);

            InitChannelDisplay();

            _measurePanel.Show(); //vorher Panel1 wegen Bug in der Grafikkomponente verstecken, jetzt anzeigen

            OnResizePage(this, null);

            _tabPageGrid.ResumeLayout(false);

            TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
            TabPage.Resize += new EventHandler(OnResizePage);            
            m_comboDisplayType.SelectedIndexChanged += new EventHandler(m_comboDisplayType_SelectedIndexChanged);
            // From here on, every DataChanged event refreshes the fields; it is subscribed only
            // after the fields exist.
            _measureData.DataChanged += new EventHandler(_measureData_DataChanged);
            OnResizePage(this, EventArgs.Empty);
        }

        private void _measureData_DataChanged(object sender, EventArgs e)
        {
            UpdateMeasureDisplay();
        }

        private void m_comboDisplayType_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateMeasureDisplay();
        }

        private void UpdateMeasureDisplay()
        {
            // Current values are the default: with any index other than 0 or 1, such as -1 when
            // nothing is selected, the values fetched here are shown.
            ArrayList values = _measureDataManager.GetCurrentMeasureValues();
            int index = m_comboDisplayType.SelectedIndex;
            if (index == 0)
            {
                values = _measureDataManager.GetCurrentMeasureValues();
            }
            else if (index == 1)
            {
                values = _measureDataManager.GetCurrentMeanValues();
            }

            // Bounded by both counts, so surplus values or surplus fields are left untouched.
            // Values are paired with fields by position, in the same channel order that
            // InitChannelDisplay used.
            for (int i = 0; i < values.Count && i < m_displayFields.Count; i++)
            {
                TDisplayField display = m_displayFields[i];
                display.Value = Convert.ToString(values[i]);
                display.Type = 0;
            }
        }


        private void CreateFrameGrid()
        {
            _tabPageGrid = new TableLayoutPanel();
            _tabPageGrid.SuspendLayout();
            _tabPageGrid.ColumnCount = 8;
            _tabPageGrid.RowCount = 5;
            _tabPageGrid.Dock = DockStyle.Fill;

            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle());
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle());
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle());
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));

            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            _tabPageGrid.RowStyles.Add(new RowStyle());
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));

            TabPage.Controls.Add(_tabPageGrid);
        }

        private void InitChannelDisplay()
        {
            //store channel titles, units and measured values
            ArrayList titles = _measureDataManager.GetChannelTitlesResourceString();
            ArrayList units = _measureDataManager.GetUnitTexts();
            // Initial field values come from GetCurrentDevValues, while later updates use current
            // or mean values. Units and values are indexed by the title index, so both lists need
            // at least as many entries as there are titles.
            ArrayList values = _measureDataManager.GetCurrentDevValues();

            // create for each channel a display widget
            for (int num = 0; num < titles.Count; num++)
            {
                TDisplayField display = new TDisplayField();
                display.Value = Convert.ToString(values[num]);
                display.Unit = Convert.ToString(units[num]) + " " + _rm.GetString((string)titles[num]);
                display.Type = 0;
                m_displayFields.Add(display);
                _measurePanel.Controls.Add(display);
            }
        }

        private void OnResizePage(object sender, EventArgs e)
        {


        }

        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
        }

        protected override void OnDispose()
        {
            // Removes the handlers added in Init; a new delegate for the same method and target
            // compares equal, so -= finds them. The combo and the measure data are dereferenced
            // here, so this expects Init to have run.
            TabControl.SelectedTabChanged -= new SelectedTabChangedEventHandler(OnSelectedTabChanged);
            TabPage.Resize -= new EventHandler(OnResizePage);

            m_comboDisplayType.SelectedIndexChanged -= new EventHandler(m_comboDisplayType_SelectedIndexChanged);            
            _measureData.DataChanged -= new EventHandler(_measureData_DataChanged);

            base.OnDispose();
        }
    }
}
