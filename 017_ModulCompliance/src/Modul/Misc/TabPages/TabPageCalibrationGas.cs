/*
 * Shows the compliance-test calibration gases in a grid with New, Change and Delete buttons beside
 * it. The constructor only stores the database, settings and resource manager. Activate builds the
 * layout panel, the grid and the buttons, then wires the tab, resize, selection and click
 * handlers, and Deactivate removes most of those. Add, change and delete go through the grid and a
 * dialog, and each completed change saves the grid's whole gas list to a new Config built from the
 * database. Selection changes in the grid are passed on through CalibrationGasChanged.
 */
using System;
using System.Windows.Forms;
using System.Resources;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;

using ObberaD = DalmeRex;
using SydaTia;
using Obbera.UI.Controls;
using ColumnStyle = System.Windows.Forms.ColumnStyle;


namespace Obbera.Modul.Compliance.TabPages
{

    internal class TabPageCalibrationGas : UltraTab
    {

        private ResourceManager _rm;
        private TableLayoutPanel _tabPageGrid;
        private ObberaD.Database _database;
        private CalibrationGasGridView _calibrationGasGridView;
        private CalibrationSettings _calibrationSettings;

        /// <summary>
        /// False until ReadFromsettings runs inside Activate; OnValueChanged only writes settings
        /// once this is true, so nothing is written while the page is still being filled.
        /// </summary>
        private bool _isRead;

        private TButtonX _createButton;
        private TButtonX _editButton;
        private TButtonX _deleteButton;

        /// <summary>
        /// Raised after the grid's selection changes, only when a gas is actually selected.
        /// </summary>
        public event EventHandler<CalibrationGasChangedEventArgs> CalibrationGasChanged;

        /// <summary>
        /// TabPage Calibration Gas
        /// </summary>
        public TabPageCalibrationGas(ObberaD.Database database, CalibrationSettings calibrationSettings, ResourceManager rm)
        {
            // Only stores dependencies; no control exists until Activate runs.
            _rm = rm;
            _database = database;
            _calibrationSettings = calibrationSettings;

            _isRead = false;
        }

        public bool SelectCalibrationGas(ObberaD.CalibrationGas gas)
        {
            // Needs Activate to have run first, because the grid view is created there.
            return _calibrationGasGridView.SelectGasByName(gas.Name);
        }

        public void Activate()
        {
            this.Text = Localize.GetText(_rm, "Label.CalibrationGas.Text");

            CreateFrameGrid();
            CreateCalibrationGasControls();

            ReadFromsettings();

            // Pairs with the SuspendLayout in CreateFrameGrid, so the grid and button panel are
            // laid out once after all of them are added.
            _tabPageGrid.ResumeLayout(false);

            // Depends on the tab's TabControl and TabPage, so the tab must already be hosted in a
            // tab control when Activate is called.
            TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
            TabPage.Resize += new EventHandler(OnResizePage);
            _calibrationGasGridView.AfterSelectChange += new AfterSelectChangeEventHandler(_calibrationGasGridView_AfterSelectChange);
            OnResizePage(this, EventArgs.Empty);
        }

        private void ReadFromsettings()
        {
            _isRead = true;
        }

        private void WriteToSettings()
        {
        }

        public void Deactivate()
        {
            // Unsubscribing with a new delegate works because delegates are equal when target and
            // method match. Must follow Activate, as the buttons are created there.
            TabControl.SelectedTabChanged -= new SelectedTabChangedEventHandler(OnSelectedTabChanged);

            TabPage.Resize -= new EventHandler(OnResizePage);
            _createButton.Click -= new EventHandler(OnClickAddCalibrationGas);
            _editButton.Click -= new EventHandler(OnClickEditCalibrationGas);
            _deleteButton.Click -= new EventHandler(OnClickDeleteCalibrationGas);
        }

        private void AddChangeableControl(Control control, int column, int row)
        {
            _tabPageGrid.Controls.Add(control, column, row);
        }

        private void CreateCalibrationGasControls()
        {
            var config = new ObberaD.Config(_database);

            _calibrationGasGridView = new CalibrationGasGridView(_rm, config.ComplianceTestCalibrationGases, "Todo");
            _calibrationGasGridView.Init();
            _tabPageGrid.Controls.Add(_calibrationGasGridView, 0, 0);
            _calibrationGasGridView.Dock = DockStyle.Fill;

            var controlPanel = new FlowLayoutPanel();
            controlPanel.Dock = DockStyle.Fill;

            _createButton = CreateButton("New");
            controlPanel.Controls.Add(_createButton);
            _createButton.Click += new EventHandler(OnClickAddCalibrationGas);

            _editButton = CreateButton("Change");
            controlPanel.Controls.Add(_editButton);
            _editButton.Click += new EventHandler(OnClickEditCalibrationGas);

            _deleteButton = CreateButton("Delete");
            controlPanel.Controls.Add(_deleteButton);
            _deleteButton.Click += new EventHandler(OnClickDeleteCalibrationGas);

            _tabPageGrid.Controls.Add(controlPanel, 1, 0);
        }

        private TButtonX CreateButton(string buttonText)
        {
            var button = new TButtonX(_rm, buttonText);
            button.Location = new System.Drawing.Point(0, 0);
            button.Enabled = true;
            button.Margin = new Padding(5);
            return button;
        }

        private void CreateFrameGrid()
        {
            _tabPageGrid = new TableLayoutPanel();
            _tabPageGrid.SuspendLayout();

            // One column and two rows: the first row takes all remaining height, and the second is
            // fixed at 40 pixels.
            _tabPageGrid.ColumnCount = 1;
            _tabPageGrid.RowCount = 2;
            _tabPageGrid.Dock = DockStyle.Fill;
            _tabPageGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            _tabPageGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, 40));

            TabPage.Controls.Add(_tabPageGrid);
        }
        #region EVENTS

        private void _calibrationGasGridView_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            var gas = _calibrationGasGridView.SelectedGas;

            // A cleared selection (null gas) raises nothing, and the null check avoids invoking an
            // event with no subscribers.
            if (gas != null && CalibrationGasChanged != null)
            {
                CalibrationGasChanged(this, new CalibrationGasChangedEventArgs(gas));
            }
        }

        private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
        {
        }

        private void OnResizePage(object sender, EventArgs e)
        {
        }

        private void OnClickAddCalibrationGas(object sender, EventArgs e)
        {
            // Blank starting values for the dialog: empty texts, the current time and zeros.
            var gas = new ObberaD.CalibrationGas("", "", "", DateTime.Now, 0, 0, 0, 0);

            var dialog = new CalibrationGasDialog(_rm, gas);

            var close = false;
            // Keeps reopening the dialog until a change is accepted or the user leaves with
            // anything but OK. If the name already exists, confirming question 31022 replaces that
            // entry, while declining shows the dialog again. A new name is added and ends the
            // loop.
            while (close == false && dialog.ShowDialog() == DialogResult.OK)
            {
                var gasInList = _calibrationGasGridView.FindGasByName(dialog.CalibrationGas.Name);
                if (gasInList != null)
                {
                    if (UI.Errors.Error.showQuestionText(_rm, 31022, dialog.CalibrationGas.Name) == true)
                    {
                        _calibrationGasGridView.ChangeGas(dialog.CalibrationGas.Name, dialog.CalibrationGas);
                        close = true;
                    }
                }
                else
                {
                    _calibrationGasGridView.AddGas(gas, true);
                    close = true;
                }
            }
            // Saves only when the loop ended with an accepted change; a cancelled dialog saves
            // nothing.
            if (close == true)
            {
                var config = new ObberaD.Config(_database);
                _calibrationGasGridView.Gases.Save(config);
            }
        }

        private void OnClickDeleteCalibrationGas(object sender, EventArgs e)
        {
            var calibrationGasSelected = _calibrationGasGridView.SelectedGas;
            // Needs both a selected gas and a yes to question 31023 before deleting and saving.
            if (calibrationGasSelected != null && UI.Errors.Error.showQuestionText(_rm, 31023, calibrationGasSelected.Name) == true)
            {
                _calibrationGasGridView.DeleteGas(calibrationGasSelected);

                var config = new ObberaD.Config(_database);
                _calibrationGasGridView.Gases.Save(config);
            }
        }

        private void OnClickEditCalibrationGas(object sender, EventArgs e)
        {
            var gas = _calibrationGasGridView.SelectedGas;
            if (gas != null)
            {
                // The dialog edits a copy, so cancelling leaves the gas in the grid untouched.
                var clone = new ObberaD.CalibrationGas(gas);

                var dialog = new CalibrationGasDialog(_rm, clone);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The entry is looked up by the name it had before editing, since the dialog
                    // may change the name.
                    _calibrationGasGridView.ChangeGas(gas.Name, dialog.CalibrationGas);

                    var config = new ObberaD.Config(_database);
                    _calibrationGasGridView.Gases.Save(config);
                }
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (_isRead)
            {
                WriteToSettings();
            }
        }
        #endregion
    }
}
