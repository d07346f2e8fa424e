/*
 * Builds the configuration tab of the Obbera 350 maritime module. Init creates two side-by-side
 * group boxes, one for measurement timing and the Modbus folder and one for the save cycle and
 * Excel folder, and fills them from a ConfigObbera350Maritime object. Each control's event handler
 * writes changes straight back into that shared config object, except the auto-connect box, which
 * stores its state in the database config under "InitialModul". Init must run before
 * SetConnection, StartMeasurement or StopMeasurement, because those use the controls Init creates.
 * StartMeasurement locks the timing and save inputs, and StopMeasurement unlocks them again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using Infragistics.Win.Misc;

using SydaTia;
using ElnoRex;
using Obbera.UI.Controls;
using Obbera.UI;
using Obbera.UI.Vista;

namespace Obbera.Modul.Obbera350.TabPages350Maritime
{
	/// <summary>Summary description for TabPageConfigure.</summary>
	class TabPageConfigure : TabPageObbera350Maritime
	{
		#region Members
		/// <summary>
		/// Source of every localized caption and dialog text on this page.
		/// </summary>
		private ResourceManager m_rm;
		private ProgramType m_programType;
		private DalmeRex.Database m_database;

		/// <summary>
		/// Shared config object set by Init; every handler except auto-connect writes its value
		/// here as soon as it changes.
		/// </summary>
		private ConfigObbera350Maritime m_configObbera350Maritime;

		private UltraGroupBox m_groupMeasurement;
		private UltraGroupBox m_groupSave;
		
		private Panel m_panelSave;

		/// <summary>
		/// True until the first connection brings this tab to the front; Init sets it back to true.
		/// </summary>
		private bool m_bFirstConnection;
		private TCheckBox m_checkAutoStart;
		private TCheckBox m_checkAutoConnect;
		private TLabel m_labelMeasureCycle;
		private TNumericUpDown m_upDownCycle;
		private TLabel m_labelSeconds;
		private TLabel m_labelMeasureTime;
		private TNumericUpDown m_upDownMeasureTime;
		private TLabel m_labelUnitMeasureTime;
		private TLabel m_labelFreshAirTime;
		private TNumericUpDown m_upDownFreshAirTime;
		private TLabel m_labelUnitFreshAirTime;
		private TTextBox m_textModbusDirectory;
		private TButtonX m_buttonModbusDirectory;
		private TLabel m_labelSaveCycle;
		private TComboBox m_comboSaveCycle;
		private TLabel m_labelHours;
		private TTextBox m_textExcelDirectory;
		private TButtonX m_buttonExcelDirectory;
		#endregion

		#region Constructor

		/// <summary>Initializes a new instance of the <see cref="TabPageConfigure"/> class.</summary>
		public TabPageConfigure(ResourceManager rm, ProgramType programType, DalmeRex.Database database)
		{
			m_rm = rm;
			m_programType = programType;
			m_database = database;
			Tag = "Config";
		}
		#endregion

		#region Init

		/// <summary>Init the functional part of the TabPageConfigure.</summary>
		/// <param name="configObbera350Maritime">Obbera350Config config</param>
		public override void Init(ConfigObbera350Maritime configObbera350Maritime)
		{
			// Database-backed config used only by the auto-connect checkbox; the handler below
			// captures it, so it lives as long as that handler.
			DalmeRex.Config config = new DalmeRex.Config(m_database);

			m_configObbera350Maritime = configObbera350Maritime;

			m_bFirstConnection = true;

			TabPage.AutoScroll = true;

			//////////////////
			// Measurement
			//////////////////
			m_groupMeasurement = new UltraGroupBox();
			m_groupMeasurement.Text = Localize.GetText(m_rm, "Group.Measurement.Text");
			m_groupMeasurement.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
			TabPage.Controls.Add(m_groupMeasurement);

			m_checkAutoConnect = new TCheckBox();
			m_checkAutoConnect.AutoSize = true;
			m_checkAutoConnect.Left = 10;
			m_checkAutoConnect.Top = 30;
			m_checkAutoConnect.Text = Localize.GetText(m_rm, "Check.AutoConnect.Text");
			// The box is checked whenever the stored "InitialModul" value is anything but "0"; a
			// missing key reads as the default "0", so the box starts unchecked.
			m_checkAutoConnect.Checked = !(config.getValue("InitialModul", "0").Equals("0"));
			// Checking stores this module's fixed number as the initial module, and unchecking
			// stores "0"; the write happens at once, with no separate save step.
			m_checkAutoConnect.CheckedChanged += delegate { if (m_checkAutoConnect.Checked) config.setValue("InitialModul", 3565.ToString()); else config.setValue("InitialModul", "0"); };
			m_groupMeasurement.Controls.Add(m_checkAutoConnect);

			m_checkAutoStart = new TCheckBox();
			m_checkAutoStart.AutoSize = true;
			m_checkAutoStart.Left = 10;
			m_checkAutoStart.Top = m_checkAutoConnect.Bottom + 10;
			m_checkAutoStart.Text = Localize.GetText(m_rm, "Check.AutoStart.Text");
			m_checkAutoStart.Checked = m_configObbera350Maritime.AutoStart;
			// Mirrors the check state into AutoStart on every toggle.
			m_checkAutoStart.CheckedChanged += delegate { if (m_checkAutoStart.Checked) m_configObbera350Maritime.AutoStart = true; else m_configObbera350Maritime.AutoStart = false; };
			m_groupMeasurement.Controls.Add(m_checkAutoStart);

			m_labelMeasureCycle = new TLabel();
			m_labelMeasureCycle.Text = Localize.GetText(m_rm, "Label.MeasureCycle.Text");
			m_labelMeasureCycle.Left = 10;
			m_labelMeasureCycle.Top = m_checkAutoStart.Bottom + 8;
			m_groupMeasurement.Controls.Add(m_labelMeasureCycle);

			m_labelMeasureTime = new TLabel();
			m_labelMeasureTime.Text = Localize.GetText(m_rm, "Label.MeasureTime.Text");
			m_labelMeasureTime.Left = m_labelMeasureCycle.Left;
			m_labelMeasureTime.Top = m_labelMeasureCycle.Bottom + 8;
			m_groupMeasurement.Controls.Add(m_labelMeasureTime);

			m_labelFreshAirTime = new TLabel();
			m_labelFreshAirTime.Text = Localize.GetText(m_rm, "Label.FreshAirTime.Text");
			m_labelFreshAirTime.Left = m_labelMeasureCycle.Left;
			m_labelFreshAirTime.Top = m_labelMeasureTime.Bottom + 8;
			m_groupMeasurement.Controls.Add(m_labelFreshAirTime);

			// The input column starts 10 pixels right of the widest label checked here, so the
			// three up-down controls line up; for example, label right edges of 120 and 140 give
			// left = 150.
			int left = m_labelMeasureTime.Right;
			if (m_labelMeasureTime.Right > left)
				left = m_labelMeasureTime.Right;
			if (m_labelFreshAirTime.Right > left)
				left = m_labelFreshAirTime.Right;
			left += 10;

			// Measurement cycle in seconds, 5 to 7200 in steps of 5; the range is set before Value
			// is assigned from the config.
			m_upDownCycle = new TNumericUpDown();
			m_upDownCycle.Top = m_labelMeasureCycle.Top - 2;
			m_upDownCycle.Left = left;
			m_upDownCycle.Width = 60;
			m_upDownCycle.Minimum = 5;
			m_upDownCycle.Increment = 5;
			m_upDownCycle.Maximum = 7200;
			m_upDownCycle.Value = m_configObbera350Maritime.MeasureCycle;
			m_upDownCycle.ValueChanged += delegate(object sender, EventArgs e)
			{
				// Every change, including each arrow click, is written into the config at once.
				m_configObbera350Maritime.MeasureCycle = (int)m_upDownCycle.Value;
			};
			m_groupMeasurement.Controls.Add(m_upDownCycle);

			m_labelSeconds = new TLabel();
			m_labelSeconds.Text = Localize.GetText(m_rm, "Label.Seconds.Text");
			m_labelSeconds.Left = m_upDownCycle.Right + 5;
			m_labelSeconds.Top = m_upDownCycle.Top + 2;
			m_groupMeasurement.Controls.Add(m_labelSeconds);

			m_upDownMeasureTime = new TNumericUpDown();
			m_upDownMeasureTime.Top = m_labelMeasureTime.Top - 2;
			m_upDownMeasureTime.Left = left;
			m_upDownMeasureTime.Width = 60;
			m_upDownMeasureTime.Minimum = 5;
			m_upDownMeasureTime.Increment = 5;
			m_upDownMeasureTime.Maximum = 7200;
			m_upDownMeasureTime.Value = m_configObbera350Maritime.MeasureTime;
			m_upDownMeasureTime.ValueChanged += delegate(object sender, EventArgs e)
			{
				m_configObbera350Maritime.MeasureTime = (int)m_upDownMeasureTime.Value;
			};
			m_groupMeasurement.Controls.Add(m_upDownMeasureTime);

			m_labelUnitMeasureTime = new TLabel();
			m_labelUnitMeasureTime.Text = Localize.GetText(m_rm, "Label.Seconds.Text");
			m_labelUnitMeasureTime.Left = m_upDownMeasureTime.Right + 5;
			m_labelUnitMeasureTime.Top = m_upDownMeasureTime.Top + 2;
			m_groupMeasurement.Controls.Add(m_labelUnitMeasureTime);

			// Fresh-air time uses the same 5-second steps but a lower maximum of 3600 seconds.
			m_upDownFreshAirTime = new TNumericUpDown();
			m_upDownFreshAirTime.Top = m_labelFreshAirTime.Top - 2;
			m_upDownFreshAirTime.Left = left;
			m_upDownFreshAirTime.Width = 60;
			m_upDownFreshAirTime.Minimum = 5;
			m_upDownFreshAirTime.Increment = 5;
			m_upDownFreshAirTime.Maximum = 3600;
			m_upDownFreshAirTime.Value = m_configObbera350Maritime.FreshAirTime;
			m_upDownFreshAirTime.ValueChanged += delegate(object sender, EventArgs e)
			{
				m_configObbera350Maritime.FreshAirTime = (int)m_upDownFreshAirTime.Value;
			};
			m_groupMeasurement.Controls.Add(m_upDownFreshAirTime);

			m_labelUnitFreshAirTime = new TLabel();
			m_labelUnitFreshAirTime.Text = Localize.GetText(m_rm, "Label.Seconds.Text");
			m_labelUnitFreshAirTime.Left = m_upDownFreshAirTime.Right + 5;
			m_labelUnitFreshAirTime.Top = m_upDownFreshAirTime.Top + 2;
			m_groupMeasurement.Controls.Add(m_labelUnitFreshAirTime);

			TLabel labelModbusDirectory = new TLabel();
			labelModbusDirectory.Left = 10;
			labelModbusDirectory.Top = m_labelFreshAirTime.Bottom + 8;
			labelModbusDirectory.Text = Localize.GetText(m_rm, "Label.ModbusPath.Text");
			m_groupMeasurement.Controls.Add(labelModbusDirectory);
			
			// Read-only, so the path can change only through the folder dialog behind the button
			// next to it.
			m_textModbusDirectory = new TTextBox();
			m_textModbusDirectory.ReadOnly = true;
			m_textModbusDirectory.Left = 10;
			m_textModbusDirectory.Top = labelModbusDirectory.Bottom + 8;
			m_groupMeasurement.Controls.Add(m_textModbusDirectory);

			m_buttonModbusDirectory = new TButtonX(m_rm, "ExcelDirectory");
			m_buttonModbusDirectory.Top = m_textModbusDirectory.Top;
			m_buttonModbusDirectory.Click += new EventHandler(OnButtonModbusDirectoryClicked);
			m_groupMeasurement.Controls.Add(m_buttonModbusDirectory);

			// Provisional height; OnResize, called at the end of Init, sets the final height from
			// the tab page size.
			m_groupMeasurement.Height = m_upDownCycle.Bottom + 15;

			//////////////////
			// Save
			//////////////////
			m_groupSave = new UltraGroupBox();
			m_groupSave.Text = Localize.GetText(m_rm, "Group.Save.Text");
			m_groupSave.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
			TabPage.Controls.Add(m_groupSave);

			// The panel fills the group and scrolls, so the save controls are placed in panel
			// coordinates and can still be reached if the group gets small; the transparent back
			// color lets the group box styling show through.
			m_panelSave = new Panel();
			m_panelSave.Dock = DockStyle.Fill;
			m_panelSave.AutoScroll = true;
			m_panelSave.BackColor = Color.Transparent;
			m_groupSave.Controls.Add(m_panelSave);

			m_labelSaveCycle = new TLabel();
			m_labelSaveCycle.Text = Localize.GetText(m_rm, "Label.SaveCycle.Text");
			m_labelSaveCycle.Left = 10;
			m_labelSaveCycle.Top = 20;
			m_panelSave.Controls.Add(m_labelSaveCycle);

			m_comboSaveCycle = new TComboBox();
			// DropDownList limits the user to the listed hour values, which the handler below
			// parses back into an int for SaveCycle.
			m_comboSaveCycle.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboSaveCycle.Top = m_labelSaveCycle.Top - 2;
			m_comboSaveCycle.Left = m_labelSaveCycle.Right + 5;
			m_comboSaveCycle.Width = 60;
			m_comboSaveCycle.Items.Add(1);
			m_comboSaveCycle.Items.Add(2);
			m_comboSaveCycle.Items.Add(3);
			m_comboSaveCycle.Items.Add(4);
			m_comboSaveCycle.Items.Add(6);
			m_comboSaveCycle.Items.Add(12);
			m_comboSaveCycle.Items.Add(24);
			m_comboSaveCycle.SelectedValueChanged += delegate(object sender, EventArgs e)
			{
				m_configObbera350Maritime.SaveCycle = Int32.Parse(m_comboSaveCycle.Text);
			};
			m_panelSave.Controls.Add(m_comboSaveCycle);

			m_labelHours = new TLabel();
			m_labelHours.Text = Localize.GetText(m_rm, "Label.Hours.Text");
			m_labelHours.Left = m_comboSaveCycle.Right + 5;
			m_labelHours.Top = m_labelSaveCycle.Top;
			m_panelSave.Controls.Add(m_labelHours);

			TLabel labelExcelDirectory = new TLabel();
			labelExcelDirectory.Left = 10;
			labelExcelDirectory.Top = m_comboSaveCycle.Bottom + 8;
			labelExcelDirectory.Text = Localize.GetText(m_rm, "Check.Excel.Text");
			m_panelSave.Controls.Add(labelExcelDirectory);

			m_textExcelDirectory = new TTextBox();
			m_textExcelDirectory.ReadOnly = true;
			m_textExcelDirectory.Left = 10;
			m_textExcelDirectory.Top = labelExcelDirectory.Bottom + 8;
			m_panelSave.Controls.Add(m_textExcelDirectory);

			m_buttonExcelDirectory = new TButtonX(m_rm, "ExcelDirectory");
			m_buttonExcelDirectory.Top = m_textExcelDirectory.Top;
			m_buttonExcelDirectory.Click += new EventHandler(OnButtonExcelDirectoryClicked);
			m_panelSave.Controls.Add(m_buttonExcelDirectory);

			// init values
			m_comboSaveCycle.Text = configObbera350Maritime.SaveCycle.ToString();
			// Both paths come from the config, and they later serve as the start folder of each
			// folder dialog.
			m_textModbusDirectory.Text = configObbera350Maritime.ModbusPath;
			m_textExcelDirectory.Text = configObbera350Maritime.XLSPath;

			// The save controls start enabled, the same state that StopMeasurement restores.
			OnEnableSaveControls(this, EventArgs.Empty);

			TabControl.SelectedTabChanged += OnSelectedTabChanged;

			TabPage.Resize += new EventHandler(OnResize);
			// Runs the layout once now, because Resize fires only on later size changes.
			OnResize(this, EventArgs.Empty);
		}

		#endregion

		#region Connection

		/// <summary>This method is called by the TabPage for configuration of a new connection.
		/// Enables or disables the page, depend on the connection status</summary>
		/// <param name="bConnected">Indicates if configuration tool is connected to an Obbera 350-Maritime system</param>
		public override void SetConnection(bool bConnected)
		{
			// The base class gets the state first, and then the whole page is enabled only while
			// connected.
			base.SetConnection(bConnected);
			
			this.Enabled = bConnected;

			// Only the first connection after Init brings this tab to the front; later reconnects
			// leave the user's current tab alone.
			if (bConnected && m_bFirstConnection)
			{
				this.Selected = true;
				m_bFirstConnection = false;
			}
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Splits the tab page into two equal columns with 10-pixel margins; for example, a width
		/// of 830 gives each group (830 - 30) / 2 = 400, with measurement at 10 and save at 420,
		/// ending at 820. Both groups fill the height below a 10-pixel top margin.
		/// </summary>
		void OnResize(object sender, EventArgs e)
		{
			m_groupMeasurement.Top = 10;
			m_groupMeasurement.Width = (TabPage.Width - 30) / 2;
			m_groupMeasurement.Left = 10;
			m_groupMeasurement.Height = TabPage.Height - m_groupMeasurement.Top - 10;

			{
				m_groupSave.Left = m_groupMeasurement.Right + 10;
				m_groupSave.Top = m_groupMeasurement.Top;
				m_groupSave.Width = m_groupMeasurement.Width;
				m_groupSave.Height = m_groupMeasurement.Height;

				// The text box's right edge ends at group width minus button width minus 40, and
				// the button starts 10 pixels further right, 30 pixels from the group's right
				// edge.
				m_textExcelDirectory.Width = m_groupSave.Width - m_textExcelDirectory.Left - m_buttonExcelDirectory.Width - 40;
				m_buttonExcelDirectory.Left = m_groupSave.Width - m_buttonExcelDirectory.Width - 30;
			}

			// Same sizing rule as the Excel path, measured against the measurement group.
			m_textModbusDirectory.Width = m_groupMeasurement.Width - m_textModbusDirectory.Left - m_buttonModbusDirectory.Width - 40;
			m_buttonModbusDirectory.Left = m_groupMeasurement.Width - m_buttonModbusDirectory.Width - 30;
		}

		private void OnButtonExcelDirectoryClicked(object sender, EventArgs e)
		{
			VFolderBrowserDialog dlg = new VFolderBrowserDialog();
			dlg.Description = Localize.GetText(m_rm, "SelectBackupFolder");
			// The dialog opens at the current path; only OK updates both the text box and XLSPath,
			// and cancel leaves them unchanged.
			dlg.SelectedPath = m_textExcelDirectory.Text;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				m_textExcelDirectory.Text = dlg.SelectedPath;
				m_configObbera350Maritime.XLSPath = m_textExcelDirectory.Text;
			}
		}

		private void OnButtonModbusDirectoryClicked(object sender, EventArgs e)
		{
			VFolderBrowserDialog dlg = new VFolderBrowserDialog();
			dlg.Description = Localize.GetText(m_rm, "SelectBackupFolder");
			// Same flow as the Excel folder, but the chosen folder goes into ModbusPath.
			dlg.SelectedPath = m_textModbusDirectory.Text;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				m_textModbusDirectory.Text = dlg.SelectedPath;
				m_configObbera350Maritime.ModbusPath = m_textModbusDirectory.Text;
			}
		}

		/// <summary>
		/// Re-enables only the save-cycle combo and the Excel folder button; StopMeasurement
		/// re-enables the up-down controls separately.
		/// </summary>
		private void OnEnableSaveControls(object sender, EventArgs e)
		{
			// reset all items, after measurement is stopped
			m_comboSaveCycle.Enabled = true;
			m_buttonExcelDirectory.Enabled = true;
		}

		#endregion

		#region Start/Stop Measurement

		/// <summary>Called by the Modul after start of measurement.</summary>
		public override void StartMeasurement()
		{
			// Locks the three timing inputs and the save settings while a measurement runs; the
			// auto-start and auto-connect boxes and the Modbus folder button stay usable.
			m_upDownCycle.Enabled = false;
			m_upDownMeasureTime.Enabled = false;
			m_upDownFreshAirTime.Enabled = false;

			m_comboSaveCycle.Enabled = false;
			m_buttonExcelDirectory.Enabled = false;
		}

		/// <summary>Called by the Modul after stop of measurement.</summary>
		public override void StopMeasurement()
		{
			// Unlocks in two steps: the timing inputs here, and the save controls through
			// OnEnableSaveControls.
			m_upDownCycle.Enabled = true;
			m_upDownMeasureTime.Enabled = true;
			m_upDownFreshAirTime.Enabled = true;

			this.OnEnableSaveControls(this, EventArgs.Empty);
		}
		#endregion

		#region Tab Page by Selection
		private void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			Infragistics.Win.UltraWinTabControl.UltraTab oldTab = e.PreviousSelectedTab;
			Infragistics.Win.UltraWinTabControl.UltraTab newTab = e.Tab;
		}
		#endregion
	}
}
