/*
 * Shows a live chart of four measured gas channels over elapsed time, and lets the user export it
 * as an image or PDF. Init must run first: it builds the layout grid, creates the graph, sets its
 * axes and then hooks the tab control's events, using TabPage and TabControl, so the tab must
 * already belong to a tab control. The caller then feeds UpdateData with the measurement start
 * time. The first call with enough data builds one graph item per channel, and later calls append
 * points to those items; the _graphItemsInitialized flag decides between the two.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using SydaTia;
using DalmeRex;
using ElnoRex;
using BrateVan;
using Obbera.UI.Controls;
using Obbera.UI.Dialogs;
using Obbera.UI.Errors;
using Obbera.UI.Graph;

namespace Obbera.Modul.Compliance.TabPages
{
    /// <summary>
    /// Summary description for TabPageCalibrationChart.
    /// </summary>
    class TabPageCalibrationChart : UltraTab
    {
        /// <summary>
        /// Resource manager for text translation.
        /// </summary>
        private ResourceManager _rm;

        /// <summary>
        /// Grid panel in the tab page.
        /// </summary>
        private TableLayoutPanel _tabPageGrid;

        /// <summary>
        /// The basic config.
        /// </summary>
        private Config _config;

        /// <summary>
        /// The online diagram for the tab page.
        /// </summary>
        TGraph _graph;

        /// <summary>
        /// The object to manage measure data for online display.
        /// </summary>
        private MeasureDataManager _measureDataManager;
        /// <summary>
        /// Set once graph items exist for the current data. It is cleared by the constructor and
        /// whenever UpdateData sees too few points, so the next update with enough data clears and
        /// rebuilds the items instead of appending to them.
        /// </summary>
        private bool _graphItemsInitialized;

        /// <summary>
        /// Keeps the resource manager, a config reader over the database and the shared data
        /// manager; the graph and the layout are created later in Init, not here.
        /// </summary>
        public TabPageCalibrationChart(Database database, MeasureDataManager measureDataManager, MeasureData measureData,
            MeasurementSettings measurementSettings, ResourceManager rm)
        {
            _rm = rm;
            _config = new Config(database);
            _measureDataManager = measureDataManager;
            _graphItemsInitialized = false;
        }

        public void Activate()
        {

        }

        public void Deactivate()
        {
            // After this, UpdateData, SetGraphProperties and saving all dereference _graph, so
            // each of them depends on Init having created a graph again.
            _graph = null;
        }

        public void Init()
        {
            Text = Localize.GetText(_rm, "Tab.Chart.Text");

            // The grid comes back with its layout suspended and is only resumed near the end of
            // Init, so adding the graph and the button does not trigger intermediate layouts.
            CreateFrameGrid();

            _graph = new TGraph();
            _tabPageGrid.Controls.Add(_graph, 0, 1);
            // The graph sits in the 100% row and spans all eight columns, so it takes all the
            // space not used by the margins and the button row.
            _tabPageGrid.SetColumnSpan(_graph, _tabPageGrid.ColumnCount);
            _graph.Dock = DockStyle.Fill;

            TButtonX buttonSaveBitmap = new TButtonX(_rm, "SaveBitmap");
            buttonSaveBitmap.Click += new EventHandler(OnButtonSaveBitmap);
            // Row 3 is auto-sized, so it takes the button's height; column 3 is one of the
            // auto-sized columns between the 10-pixel spacers.
            _tabPageGrid.Controls.Add(buttonSaveBitmap, 3, 3);

            string feldname = "CT measurement";
            string keyname = "OnlineDisplayOrder." + feldname; //der Schlüsselname ist der Feldname mit dem Präfix "OnlineDisplayOrder"
            string defaultValue = string.Empty;
            // Reads the key "OnlineDisplayOrder.CT measurement" with an empty default; an empty
            // value split on '$' yields a single empty part.
            string displayOrder = _config.getValueLong(keyname, defaultValue); //die auf dem Schlüssel basierenden Werte holen
            string[] displayOrderParts = displayOrder.Split(new char[1] { '$' }); //die einzelnen Werte

            string alarmLimitCodes = _config.getValueLong("OnlineAlarmLimits", string.Empty); //die Alarmgrenzen der Spalten holen (indiziert über Nicknames, d.h. z.B. [$T1$;$Warning Case Settings$])
            string[] alarmLimitCodeParts = alarmLimitCodes.Split(new char[1] { '$' }); //die Nicknames mit den Alarmgrenzen aufsplitten

            FieldList alarmLimits = new FieldList(); //die Nicknames mit den Alarmgrenzen in eine Feldliste übernehmen
            // Parts are taken in pairs, name then value: "A$1$B$2" splits into four parts and
            // gives the fields (A,1) and (B,2). An odd trailing part is dropped by the integer
            // division, and an empty setting gives one part and so no fields.
            for (int idxAlarmLimitCodes = 0; idxAlarmLimitCodes < alarmLimitCodeParts.Length / 2; idxAlarmLimitCodes++)
            {
                alarmLimits.AddField(alarmLimitCodeParts[2 * idxAlarmLimitCodes], alarmLimitCodeParts[(2 * idxAlarmLimitCodes) + 1]);
            }

            // Must come after _graph is created because it sets properties on it: a 60-minute x
            // window starting now, shown in minutes, with 10 ticks on each axis.
            SetGraphProperties();
            OnResizePage(this, null);


            _tabPageGrid.ResumeLayout(false);


            TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
            TabPage.Resize += new EventHandler(OnResizePage);

            OnResizePage(this, EventArgs.Empty);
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

        private void OnResizePage(object sender, EventArgs e)
        {

        }

        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
        }

        /// <summary>
        /// Saves the chart as bitmap, GIF, JPEG, PNG or PDF file.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">Arguments.</param>
        private void OnButtonSaveBitmap(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // The filter entries are in the order BMP, GIF, JPEG, PNG, PDF; FilterIndex is
            // 1-based, so 2 preselects GIF.
            saveFileDialog.Filter = Localize.GetText(_rm, "Bitmaps.Text") + " (*.bmp)|*.bmp|" + Localize.GetText(_rm, "GIF.Text") + " (*.gif)|*.gif|" + Localize.GetText(_rm, "JPEG.Text") + " (*.jpg, *.jpeg)|*.jpg;*.jpeg|" + Localize.GetText(_rm, "PNG.Text") + " (*.png)|*.png|" + Localize.GetText(_rm, "PDFFile") + " (*.pdf)|*.pdf";
            saveFileDialog.FilterIndex = 2;

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            FileInfo saveToFile = new FileInfo(saveFileDialog.FileName);
            // The format is chosen from the typed extension, not from the selected filter, and it
            // is upper-cased so ".Jpg" and ".JPG" both match; "chart.png" saved under the GIF
            // filter is still written as PNG.
            string saveToFileExt = saveToFile.Extension.ToUpper();

            // The bitmap is requested only after the dialog returns OK; a null result shows error
            // 31012 and writes nothing.
            Bitmap bitmap = _graph.GetBitmap(true);
            if (bitmap == null)
            {
                Error.showError(TabPage, _rm, 31012);
                return; //no data available
            }

            if (saveToFileExt == ".BMP")
            {
                bitmap.Save(saveFileDialog.FileName, ImageFormat.Bmp);
            }
            else if (saveToFileExt == ".GIF")
            {
                bitmap.Save(saveFileDialog.FileName, ImageFormat.Gif);
            }
            else if (saveToFileExt == ".JPG" || saveToFileExt == ".JPEG")
            {
                bitmap.Save(saveFileDialog.FileName, ImageFormat.Jpeg);
            }
            else if (saveToFileExt == ".PNG")
            {
                bitmap.Save(saveFileDialog.FileName, ImageFormat.Png);
            }
            else if (saveToFileExt == ".PDF")
            {
                PDFImageWriter.SaveBitmapAsPDF(bitmap, saveFileDialog.FileName); //PDF is no image format, so it's not included in PictureBox.FileFormats
            }
            else
            {
                // Any other extension, e.g. ".tif", shows error 31013 and no file is written.
                Error.showError(TabPage, _rm, 31013);
            }
        }

        public void StartMeasurement()
        {
        }

        public void UpdateData(DateTime start)
        {
            // SetGraphProperties resets the x axis to 60 minutes, and the SetScaleX below
            // overrides that. The window runs from start over the elapsed minutes, with a floor of
            // 5: a start 2 minutes ago gives a 5-minute window, and a start 12.5 minutes ago gives
            // 12.5.
            SetGraphProperties();
            TimeSpan span = DateTime.Now - start;
            double minutes = span.TotalMinutes;
            if (minutes < 5)
                minutes = 5;

            _graph.SetScaleX(start, minutes);

            ArrayList O2graph = new ArrayList();
            ArrayList COgraph = new ArrayList();
            ArrayList NOgraph = new ArrayList();
            ArrayList NO2graph = new ArrayList();
            ArrayList SO2graph = new ArrayList();
            ArrayList CxHygraph = new ArrayList();

            // All six columns are fetched, but only O2, CO, NO and NO2 are drawn, as curves 1 to
            // 4.
            _measureDataManager.GetColumnsOfTimeSinceStartAndMeasureValue(O2graph, COgraph, NOgraph, NO2graph, SO2graph, CxHygraph);

            // Two entries or fewer in the O2 column count as too little data. Nothing is drawn or
            // invalidated, and the flag is reset so the items are rebuilt from scratch once more
            // data arrives.
            if (O2graph.Count <= 2)
            {
                _graphItemsInitialized = false;
                return;
            }

            // On the first update with enough data, the old items are removed and each channel
            // gets an item holding its whole fetched column; afterwards only the newest points are
            // appended.
            if (!_graphItemsInitialized)
            {
                //remove existing draw items from graph
                _graph.Items.Clear();
                _graphItemsInitialized = true;

                AddGraphItemToTGraph(O2graph, 1, Color.Chocolate, _measureDataManager.O2);
                AddGraphItemToTGraph(COgraph, 2, Color.Red, _measureDataManager.CO);
                AddGraphItemToTGraph(NOgraph, 3, Color.Orange, _measureDataManager.NO);
                AddGraphItemToTGraph(NO2graph, 4, Color.Black, _measureDataManager.NO2);
            }
            else
            {
                UpdateGraphItem(O2graph, 1, Color.Chocolate, _measureDataManager.O2);
                UpdateGraphItem(COgraph, 2, Color.Red, _measureDataManager.CO);
                UpdateGraphItem(NOgraph, 3, Color.Orange, _measureDataManager.NO);
                UpdateGraphItem(NO2graph, 4, Color.Black, _measureDataManager.NO2);
            }

            // Schedules a repaint so the new points and scales appear.
            _graph.Invalidate();
        }

        private void SetGraphProperties()
        {
            _graph.ShowXMinutes = true;
            _graph.ShowAbsoluteTime = false;
            _graph.SetScaleX(DateTime.Now, 60); //set xscale to 60 minutes
            _graph.TicksX = 10;
            _graph.TicksY = 10;
        }

        private void AddGraphItemToTGraph(ArrayList dGraph, int index, Color color, MeasureDataColumnInfo colInfo)
        {
            TGraphItem item = new TGraphItem();
            item.Graph = dGraph;
            SetGraphItemProperties(index, color, colInfo, item);

            _graph.Items.Add(item);
        }

        /// <summary>
        /// Fills an item's legend, curve number, colour, unit and y scale. Curve and UseScale both
        /// take the channel index, so each of the four channels has its own y axis. It is also
        /// called on every update, so the y range follows the latest minimum and maximum. Returns
        /// the colour it was given.
        /// </summary>
        private Color SetGraphItemProperties(int index, Color color, MeasureDataColumnInfo colInfo, TGraphItem graphItem)
        {
            //Set common properties
            graphItem.Legend = Unit.GetUnitName(colInfo.Unit) + " " + _rm.GetString(colInfo.ChannelTitleResID);
            graphItem.Curve = index;
            graphItem.Color = color;
            graphItem.Unit = _rm.GetString(colInfo.ChannelTitleResID);
            graphItem.Autoscale = false; // false every item uses its own scale, true one scale for all curves!!!
            graphItem.UseScale = index; // specifies to scale wich should be used for the current curve
            
            // O2 is recognised by its title resource id and gets a fixed 0–25 range with 0.1
            // precision. Every other channel is scaled from the minimum and maximum of all its
            // measured values, with a step of 1.
            if (colInfo.ChannelTitleResID.Contains("Label.O2.Text"))
            {
                //fixed values for minv and maxv for O2
                graphItem.MinValue = 0;
                graphItem.MaxValue = 25;
                graphItem.Precision = 0.1;
                //When using twin axises, it's necessary to call SetYScale() immediately after
                //the TGraphItem was created.
                graphItem.SetYScale(graphItem.MinValue, graphItem.MaxValue, graphItem.Precision);
            }
            else
            {
                Autoscale autoscale = new Autoscale(colInfo.MinOfAllMeasuredValues, colInfo.MaxOfAllMeasuredValues, 1);
                //When using twin axises, it's necessary to call SetYScale() immediately after
                //the TGraphItem was created.
                graphItem.SetYScale(autoscale.Min, autoscale.Max, 1.0);
                graphItem.MinValue = autoscale.Min;
                graphItem.MaxValue = autoscale.Max;
            }
            return color;
        }

        /// <summary>
        /// Matches items by curve number and appends the last two entries of the newly fetched
        /// column, so each call adds exactly two entries to the stored series; the column needs at
        /// least two entries.
        /// </summary>
        private void UpdateGraphItem(ArrayList dGraph, int index, Color color, MeasureDataColumnInfo colInfo)
        {
            foreach (TGraphItem item in _graph.Items)
            {
                if (item.Curve == index)
                {
                    item.Graph.Add(dGraph[dGraph.Count - 2]);
                    item.Graph.Add(dGraph[dGraph.Count - 1]);
                    SetGraphItemProperties(index, color, colInfo, item);
                }
            }
        }
    }
}
