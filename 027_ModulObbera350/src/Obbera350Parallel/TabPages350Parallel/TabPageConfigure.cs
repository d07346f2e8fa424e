/*
 * Builds and runs the configuration tab of a parallel measurement. One group box holds the start
 * and stop conditions, the measuring cycle and the dilution. A second group box holds the save
 * options: save cycle, Excel folder, e-mail settings and location. Init must run before anything
 * else: it creates every control, wires handlers that write each edit straight into the shared
 * ConfigObbera350Parallel, and then loads that object's values into the controls, which fires
 * those same handlers. StartMeasurement and StopMeasurement lock and unlock the inputs,
 * SetConnection enables the page as a whole, and OnResize lays the two groups out side by side
 * whenever the page changes size.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Vista;
using Obbera.UI.Controls;

namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
    using HeatingSystem = DalmeRex.HeatingSystem;
	/// <summary>
	/// Keeps every control as a field so the handlers, the resize logic and the measurement start
	/// and stop methods can reach them after Init has built them.
	/// </summary>
	internal class TabPageConfigure:TabPageObbera350Parallel
	{
		/// <summary>
		/// Source for every localized text passed to Localize.GetText, and for the captions handed
		/// to TButtonX.
		/// </summary>
		private System.Resources.ResourceManager	m_rm					= null;
		private ProgramType					m_programType;
		/// <summary>
		/// Used by HeatingSystem to resolve the selected location's identifier, and passed with
		/// m_programType to SearchLocationDialog.
		/// </summary>
		private Database							m_database				= null;

		/// <summary>
		/// Shared configuration object: each control handler writes into it on change, and Init
		/// reads its values back into the controls. It stays null until Init runs, so no handler
		/// may fire before that.
		/// </summary>
		private ConfigObbera350Parallel			m_configObbera350Parallel		= null;

		private Infragistics.Win.Misc.UltraGroupBox	m_groupMeasurement	= null;
		private Infragistics.Win.Misc.UltraGroupBox	m_groupSave			= null;
		private Panel m_panelSave = null;

		/// <summary>
		/// Set true by Init and cleared by the first SetConnection call that reports a connection.
		/// </summary>
		private	bool						m_bFirstConnection		= false;

		private TLabel					m_labelStart			= null;
		private Panel					m_panelStart			= null;
		private TRadioButton				m_radioStartManual		= null;
		private TRadioButton				m_radioStartTime		= null;
		/// <summary>
		/// Enabled only while the timed start radio is checked.
		/// </summary>
		private DateTimePicker			m_dateStart				= null;

		private TLabel					m_labelStop				= null;
		private Panel					m_panelStop				= null;
		private TRadioButton				m_radioStopManual		= null;
		private TRadioButton				m_radioStopTime			= null;
		private DateTimePicker			m_dateStop				= null;

		private TLabel					m_labelMeasureCycle		= null;
		/// <summary>
		/// Accepts 5 to 3600 seconds in steps of 5.
		/// </summary>
		private TNumericUpDown			m_upDownCycle			= null;
		private TLabel					m_labelSeconds			= null;

		private TLabel					m_labelDilution			= null;
		/// <summary>
		/// Holds dilution factors as strings; its handler parses the selected text into the
		/// config's Dilution.
		/// </summary>
		private TComboBox					m_comboDilution			= null;
		/// <summary>
		/// Shows the maximum CO value for the current sensor and dilution, as filled in by
		/// SetMaxCOText.
		/// </summary>
		private TLabel					m_labelMaxCO			= null;

		private TLabel					m_labelSaveCycle		= null;
		private TComboBox					m_comboSaveCycle		= null;
		private TLabel					m_labelHours			= null;

		private TCheckBox					m_checkExcel			= null;
		private TTextBox					m_textExcelDirectory	= null;
		private TButtonX						m_buttonExcelDirectory	= null;

		private TCheckBox					m_checkEMail			= null;
		private TEntryMask					m_entryEmail			= null;

		private TCheckBox					m_checkLocation			= null;
		private TTextBox					m_textLocation			= null;
		private TButtonX						m_buttonLocation		= null;

		/// <summary>
		/// Only stores the dependencies; no control exists until Init runs.
		/// </summary>
		public TabPageConfigure(ResourceManager rm, ProgramType programType, Database database)
		{
			m_rm				= rm;
			m_programType		= programType;
			m_database			= database;

			this.Tag			= "Config";
		}

		public override void Init(ConfigObbera350Parallel configObbera350Parallel)
		{
			// Parameter
			m_configObbera350Parallel	= configObbera350Parallel;
			m_bFirstConnection			= true;

			// Link up tab page
			TabPage.AutoScroll = true;

			m_groupMeasurement = new Infragistics.Win.Misc.UltraGroupBox();
			m_groupMeasurement.Text = Localize.GetText(m_rm, "Group.Measurement.Text");
			m_groupMeasurement.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.VisualStudio2005;
			TabPage.Controls.Add(m_groupMeasurement);

			#region Mess-Beginn
			// These label Tops are provisional: the stop, cycle and dilution labels are moved
			// again further down, once the radio panels' heights are known.
			m_labelStart = new TLabel();
			m_labelStart.Text = Localize.GetText(m_rm, "Label.StartCondition.Text");
			m_labelStart.Left = 10;	
			m_labelStart.Top = 30;	
			m_groupMeasurement.Controls.Add(m_labelStart);

			m_labelStop = new TLabel();
			m_labelStop.Text = Localize.GetText(m_rm, "Label.StopCondition.Text");
			m_labelStop.Left = m_labelStart.Left;	
			m_labelStop.Top = 70;
			m_groupMeasurement.Controls.Add(m_labelStop);

			m_labelMeasureCycle = new TLabel();
			m_labelMeasureCycle.Text = Localize.GetText(m_rm, "Label.MeasureCycle.Text");
			m_labelMeasureCycle.Left = m_labelStart.Left;	
			m_labelMeasureCycle.Top = 110;	
			m_groupMeasurement.Controls.Add(m_labelMeasureCycle);

			m_labelDilution = new TLabel();
			m_labelDilution.Text = Localize.GetText(m_rm, "Label.Dilution.Text");
			m_labelDilution.Left = m_labelStart.Left;	
			m_labelDilution.Top = 160;
			m_groupMeasurement.Controls.Add(m_labelDilution);

			// The input column starts 10 pixels right of the widest label. For example, label
			// right edges of 90, 120, 105 and 100 give a column at 130.
			int wLabelWidth = m_labelStart.Right;
			if (m_labelStop.Right > wLabelWidth) wLabelWidth = m_labelStop.Right;
			if (m_labelMeasureCycle.Right > wLabelWidth) wLabelWidth = m_labelMeasureCycle.Right;
			if (m_labelDilution.Right > wLabelWidth) wLabelWidth = m_labelDilution.Right;
			wLabelWidth += 10;

			// Each radio pair sits in its own panel, so WinForms treats it as a separate group:
			// checking one start option unchecks only the other start option.
			m_panelStart = new Panel();
			m_panelStart.Left = wLabelWidth;
			m_panelStart.Top = m_labelStart.Top - 2;
			m_panelStart.BackColor = Color.Transparent;
			m_groupMeasurement.Controls.Add(m_panelStart);

			m_radioStartManual = new TRadioButton();
			m_radioStartManual.AutoSize = true;
			m_radioStartManual.Text = Localize.GetText(m_rm, "Label.StartImmediate.Text");
			m_radioStartManual.Left = 0;
			m_radioStartManual.Top = 0;
			// Both radios of a pair have handlers that write the same flag, so the config agrees
			// whichever one raises the event. The handler reads m_dateStart, which is created
			// further down; this works because no radio is checked until the end of Init.
			m_radioStartManual.CheckedChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.StartManual = m_radioStartManual.Checked;
					m_dateStart.Enabled = m_radioStartTime.Checked;
				};
			m_panelStart.Controls.Add(m_radioStartManual);
			
			m_radioStartTime = new TRadioButton();
			m_radioStartTime.AutoSize = true;
			m_radioStartTime.Text = Localize.GetText(m_rm, "Label.StartTime.Text");
			m_radioStartTime.Left = 0;
			m_radioStartTime.Top = m_radioStartManual.Bottom + 4;
			m_radioStartTime.CheckedChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.StartManual = !m_radioStartTime.Checked;
					m_dateStart.Enabled = m_radioStartTime.Checked;
				};
			m_panelStart.Controls.Add(m_radioStartTime);

			// The panel is as wide as its widest radio and ends at the second radio's bottom, so
			// the next label can be placed under it.
			int pw = m_radioStartManual.Width;
			if (m_radioStartTime.Width > pw) pw = m_radioStartTime.Width;
			m_panelStart.Width = pw;
			
			m_panelStart.Height = m_radioStartTime.Bottom;

			// Reflow: the stop label moves to 10 pixels below the start panel, replacing its
			// provisional Top of 70.
			m_labelStop.Top = m_panelStart.Bottom + 10;

			m_panelStop = new Panel();
			m_panelStop.BackColor = Color.Transparent;
			m_panelStop.Left = wLabelWidth;
			m_panelStop.Top = m_labelStop.Top - 2;
			m_groupMeasurement.Controls.Add(m_panelStop);

			m_radioStopManual= new TRadioButton();
			m_radioStopManual.AutoSize = true;
			m_radioStopManual.Text = Localize.GetText(m_rm, "Label.StopManual.Text");
			m_radioStopManual.Left = 0;
			m_radioStopManual.Top = 0;
			m_radioStopManual.CheckedChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.StopManual = m_radioStopManual.Checked;
					m_dateStop.Enabled = !m_radioStopManual.Checked;
				};
			m_panelStop.Controls.Add(m_radioStopManual);
			
			m_radioStopTime = new TRadioButton();
			m_radioStopTime.AutoSize = true;
			m_radioStopTime.Text = Localize.GetText(m_rm, "Label.StopTime.Text");
			m_radioStopTime.Left = 0;
			m_radioStopTime.Top = m_radioStopManual.Bottom + 4;
			m_radioStopTime.CheckedChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.StopManual = !m_radioStopTime.Checked;
					m_dateStop.Enabled = m_radioStopTime.Checked;
				};
			m_panelStop.Controls.Add(m_radioStopTime);
			
			pw = m_radioStopManual.Width;
			if (m_radioStopTime.Width > pw) pw = m_radioStopTime.Width;
			m_panelStop.Width = pw;
			
			m_panelStop.Height = m_radioStopTime.Bottom;

			// The same reflow places the measuring-cycle label below the stop panel.
			m_labelMeasureCycle.Top = m_panelStop.Bottom + 10;

			m_upDownCycle = new TNumericUpDown();
			m_upDownCycle.Top = m_labelMeasureCycle.Top - 2;
			m_upDownCycle.Left = wLabelWidth;
			m_upDownCycle.Width = 60;
			m_upDownCycle.Minimum = 5;
			m_upDownCycle.Increment = 5;
			m_upDownCycle.Maximum = 3600;
			m_groupMeasurement.Controls.Add(m_upDownCycle);

			m_labelSeconds = new TLabel();
			m_labelSeconds.Text = Localize.GetText(m_rm, "Label.Seconds.Text");
			m_labelSeconds.Left = m_upDownCycle.Right + 5;	
			m_labelSeconds.Top = m_upDownCycle.Top + 2;
			m_groupMeasurement.Controls.Add(m_labelSeconds);

			m_comboDilution = new TComboBox();
			m_comboDilution.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboDilution.Left = wLabelWidth;
			m_comboDilution.Width = 60;
			m_comboDilution.Top = m_upDownCycle.Bottom + 8;
			// The dilution label moves onto the combo's row, 2 pixels lower than the combo, as
			// with the other label and control pairs.
			m_labelDilution.Top = m_upDownCycle.Bottom + 10;
			m_comboDilution.Items.Add("1");
			m_comboDilution.Items.Add("2");
			m_comboDilution.Items.Add("5");
			m_comboDilution.Items.Add("10");
			m_comboDilution.Items.Add("20");
			m_comboDilution.Items.Add("40");
			// Raised when Init assigns the stored dilution and on each user pick. It updates the
			// config and at once recomputes the max CO label for the new factor.
			m_comboDilution.SelectedValueChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.Dilution = int.Parse(m_comboDilution.Text);
					SetMaxCOText();
				};
			m_groupMeasurement.Controls.Add(m_comboDilution);
			
			m_labelMaxCO = new TLabel();
			m_labelMaxCO.Left = m_comboDilution.Right + 5;	
			m_labelMaxCO.Top = m_comboDilution.Top + 2;
			m_groupMeasurement.Controls.Add(m_labelMaxCO);
			#endregion

			#region Start
			// Second column, for the date pickers: 10 pixels right of the wider radio panel,
			// measured after both panels have their final widths.
			wLabelWidth = m_panelStart.Right;
			if (m_panelStop.Right > wLabelWidth) wLabelWidth = m_panelStop.Right;
			wLabelWidth += 10;

			m_dateStart = new DateTimePicker();
			m_dateStart.Format = DateTimePickerFormat.Custom;
			// Displays the current culture's short date followed by its long time pattern.
			m_dateStart.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
			// Adding the panel's Top to the radio's Top turns the radio's position inside the
			// panel into group coordinates, so the picker sits on the timed radio's row.
			m_dateStart.Top = m_panelStart.Top + m_radioStartTime.Top;
			m_dateStart.Width = 150;
			m_dateStart.Left = wLabelWidth;
			m_dateStart.ValueChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.StartTime = m_dateStart.Value;
				};
			m_groupMeasurement.Controls.Add(m_dateStart);
			#endregion
			
			#region Stop
			m_dateStop = new DateTimePicker();
			m_dateStop.Format = DateTimePickerFormat.Custom;
			m_dateStop.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
			m_dateStop.Top = m_panelStop.Top + m_radioStopTime.Top;
			m_dateStop.Width = 150;
			m_dateStop.Left = wLabelWidth;
			m_dateStop.ValueChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.StopTime = m_dateStop.Value;
				};
			m_groupMeasurement.Controls.Add(m_dateStop);

			// OnResize replaces this height, and Init calls OnResize at its end.
			m_groupMeasurement.Height = m_upDownCycle.Bottom + 15;
			#endregion

			#region Speicherung
			m_groupSave = new Infragistics.Win.Misc.UltraGroupBox();
			m_groupSave.Text = Localize.GetText(m_rm, "Group.Save.Text");
			m_groupSave.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.VisualStudio2005;
			TabPage.Controls.Add(m_groupSave);

			// A docked, scrolling panel inside the save group, so the save options can scroll when
			// the group is shorter than its contents. Every save control is a child of this panel
			// and uses its coordinates.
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
			m_comboSaveCycle.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboSaveCycle.Top =  m_labelSaveCycle.Top - 2;
			m_comboSaveCycle.Left = m_labelSaveCycle.Right + 5;
			m_comboSaveCycle.Width = 60;			
			// These items are boxed ints, unlike the dilution strings; the handler parses the
			// displayed Text, so both lists end up the same way.
			m_comboSaveCycle.Items.Add(1);
			m_comboSaveCycle.Items.Add(2);
			m_comboSaveCycle.Items.Add(3);
			m_comboSaveCycle.Items.Add(4);
			m_comboSaveCycle.Items.Add(6);
			m_comboSaveCycle.Items.Add(12);
			m_comboSaveCycle.Items.Add(24);
			m_comboSaveCycle.SelectedValueChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.SaveCycle = int.Parse(m_comboSaveCycle.Text);
				};
			m_panelSave.Controls.Add(m_comboSaveCycle);
			
			m_labelHours = new TLabel();
			m_labelHours.Text = Localize.GetText(m_rm, "Label.Hours.Text");
			m_labelHours.Left = m_comboSaveCycle.Right + 5;	
			m_labelHours.Top = m_labelSaveCycle.Top;
			m_panelSave.Controls.Add(m_labelHours);

			#region Excel
			m_checkExcel = new TCheckBox();
			// This checkbox has two CheckedChanged handlers: this one refreshes which save
			// controls are enabled, and the delegate below stores the flag.
			m_checkExcel.CheckedChanged += new EventHandler(this.OnEnableSaveControls);
			m_checkExcel.AutoSize = true;
			m_checkExcel.Left = 10;
			m_checkExcel.Top = m_comboSaveCycle.Bottom + 8;
			m_checkExcel.Text = Localize.GetText(m_rm, "Check.Excel.Text");
			m_checkExcel.CheckedChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.SaveAsExcel = m_checkExcel.Checked;
				};
			m_panelSave.Controls.Add(m_checkExcel);

			m_textExcelDirectory = new TTextBox();
			// Read-only: the folder changes only through OnButtonExcelDirectoryClicked.
			m_textExcelDirectory.ReadOnly = true;
			m_textExcelDirectory.Left = m_checkExcel.Left + 20;
			m_textExcelDirectory.Top = m_checkExcel.Bottom + 8;
			m_panelSave.Controls.Add(m_textExcelDirectory);
			
			m_buttonExcelDirectory = new TButtonX(m_rm, "ExcelDirectory");
			m_buttonExcelDirectory.Top = m_textExcelDirectory.Top;
			m_buttonExcelDirectory.Click += new EventHandler(this.OnButtonExcelDirectoryClicked);
			m_panelSave.Controls.Add(m_buttonExcelDirectory);

			#endregion
			
			#region EMail

			m_checkEMail = new TCheckBox();
			m_checkEMail.CheckedChanged += new EventHandler(this.OnEnableSaveControls);
			m_checkEMail.AutoSize = true;
			m_checkEMail.Top = m_textExcelDirectory.Bottom + 8;
			m_checkEMail.Left = m_checkExcel.Left;
			m_checkEMail.Text = Localize.GetText(m_rm, "Check.EMail.Text");
			m_checkEMail.CheckedChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.SendEMail = m_checkEMail.Checked;
				};
			m_panelSave.Controls.Add(m_checkEMail);

			m_entryEmail = new TEntryMask();
			m_entryEmail.AddLineText(Localize.GetText(m_rm, "Label.EmailSender.Text"), "EmailSender", 200, 64, TEntryMaskFilter.NoFilter, false);
			m_entryEmail.AddLineText(Localize.GetText(m_rm, "Label.EmailRecipient.Text"), "EmailRecipient", 200, 64, TEntryMaskFilter.NoFilter, false);
			m_entryEmail.AddLineText(Localize.GetText(m_rm, "Label.SmtpServer.Text"), "SmtpServer", 200, 64, TEntryMaskFilter.TextFilter128, false);
			// The checkbox value is stored as "1" or "0"; the SMTP user ID and password field
			// names are handed to it.
			m_entryEmail.AddLineCheckBox(Localize.GetText(m_rm, "Label.UseAuthentification.Text"), "UseAuthentification", 200, new string[]{"SmtpUserID", "SmtpPassword"}, false);
			m_entryEmail.AddLineText(Localize.GetText(m_rm, "Label.SmtpUserID.Text"), "SmtpUserID", 200, 64, TEntryMaskFilter.TextFilter128, false);
			m_entryEmail.AddLineText(Localize.GetText(m_rm, "Label.SmtpPassword.Text"), "SmtpPassword", 200, 64, TEntryMaskFilter.TextFilter, false);
			
			m_entryEmail.Left = m_textExcelDirectory.Left;	
			m_entryEmail.Top = m_checkEMail.Bottom	+ 8;
			// Any edit rereads every field into a fresh FieldList and overwrites all six config
			// values, not just the one that changed. Authentication counts as on only for the
			// exact text "1", which matches how Init fills it.
			m_entryEmail.TextChanged+= delegate(object sender, EventArgs e) 
				{
					FieldList wField=new FieldList();
					m_entryEmail.Read(wField);
					m_configObbera350Parallel.EmailSender =wField.GetField("EmailSender");
					m_configObbera350Parallel.EmailRecipient =wField.GetField("EmailRecipient");
					m_configObbera350Parallel.SmtpServer = wField.GetField("SmtpServer");
					m_configObbera350Parallel.SmtpUserID = wField.GetField("SmtpUserID");
					m_configObbera350Parallel.SmtpPassword = wField.GetField("SmtpPassword");
					m_configObbera350Parallel.UseAuthentification = wField.GetField("UseAuthentification").Equals("1");
				} ;
			m_panelSave.Controls.Add(m_entryEmail);
			#endregion 
			
			
			#region Location

			m_checkLocation = new TCheckBox();
			m_checkLocation.CheckedChanged += new EventHandler(this.OnEnableSaveControls);
			m_checkLocation.AutoSize = true;
			m_checkLocation.Left = m_checkExcel.Left;
			m_checkLocation.Top = m_entryEmail.Bottom + 8;
			m_checkLocation.Text = Localize.GetText(m_rm, "Check.Location.Text");
			m_checkLocation.CheckedChanged += delegate(object sender, EventArgs e) 
				{
					m_configObbera350Parallel.SaveLocation = m_checkLocation.Checked;
				};
			m_panelSave.Controls.Add(m_checkLocation);

			m_textLocation = new TTextBox();
			// Read-only: filled only by SetLocationText from the selected system.
			m_textLocation.ReadOnly = true;
			m_textLocation.Left = m_checkLocation.Left + 20;
			m_textLocation.Top = m_checkLocation.Bottom + 8;
			m_panelSave.Controls.Add(m_textLocation);

			m_buttonLocation = new TButtonX(m_rm, "Location");
			m_buttonLocation.Click += new EventHandler(this.OnButtonLocationClicked);
			m_buttonLocation.Top = m_textLocation.Top;
			m_panelSave.Controls.Add(m_buttonLocation);
			#endregion
			#endregion

			// The default start is an hour boundary at least 10 minutes ahead (milliseconds are
			// kept). At 14:52:30, adding 10 minutes gives 15:02:30, dropping minutes and seconds
			// gives 15:00:00, and adding an hour gives 16:00:00; at 14:30:00 the result is
			// 15:00:00. Stop defaults to one day later. Assigning Value raises ValueChanged, so
			// these defaults are also written into the config's StartTime and StopTime.
			DateTime wDateTime = DateTime.Now.AddMinutes(10);
			wDateTime = wDateTime.AddMinutes(-wDateTime.Minute);
			wDateTime = wDateTime.AddSeconds(-wDateTime.Second);
			wDateTime = wDateTime.AddHours(1);
			m_dateStart.Value = wDateTime;
			m_dateStop.Value = wDateTime.AddDays(1);

			// Runs after the pickers exist and hold values, so the radio handlers can enable or
			// disable them; checking a radio writes the same flag back into the config.
			if (m_configObbera350Parallel.StartManual == true) m_radioStartManual.Checked = true;
			else m_radioStartTime.Checked = true;
			if (m_configObbera350Parallel.StopManual == true) m_radioStopManual.Checked = true;
			else m_radioStopTime.Checked = true;
			// On a drop-down list, setting Text selects the matching item, which raises
			// SelectedValueChanged and fills the max CO label.
			m_comboDilution.Text = m_configObbera350Parallel.Dilution.ToString();

			FieldList wField=new FieldList();
			wField.AddField("EmailSender",configObbera350Parallel.EmailSender);
			wField.AddField("EmailRecipient",configObbera350Parallel.EmailRecipient);
			wField.AddField("SmtpServer", configObbera350Parallel.SmtpServer);
			// Stored as "1" or "0" to match the comparison in the TextChanged handler.
			wField.AddField("UseAuthentification", (configObbera350Parallel.UseAuthentification)? "1":"0");
			wField.AddField("SmtpUserID", configObbera350Parallel.SmtpUserID);
			wField.AddField("SmtpPassword", configObbera350Parallel.SmtpPassword);
			m_entryEmail.Fill(wField);

			m_comboSaveCycle.Text = m_configObbera350Parallel.SaveCycle.ToString();

			m_checkExcel.Checked = m_configObbera350Parallel.SaveAsExcel;
			m_checkEMail.Checked = m_configObbera350Parallel.SendEMail;

			m_textExcelDirectory.Text = m_configObbera350Parallel.XLSPath;

			m_checkLocation.Checked = m_configObbera350Parallel.SaveLocation;
			SetLocationText();

			// Called directly because assigning a Checked value equal to the current one raises no
			// CheckedChanged, which would leave the save controls' enabled state unset.
			OnEnableSaveControls(this, EventArgs.Empty);

			// Resize is hooked only after every control exists, then run once so the first layout
			// does not wait for a size change.
			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
			TabPage.Resize += new EventHandler(OnResize);
			OnResize(this, EventArgs.Empty);
		}

		/// <summary>
		/// Enables or disables the whole page to match the connection state, after the base class
		/// has handled it.
		/// </summary>
		public override void SetConnection(bool bConnected)
		{
			base.SetConnection(bConnected);

			// Enable/Disable?
			this.Enabled = bConnected;

			if(bConnected && m_bFirstConnection == true)
			{
				m_bFirstConnection = false;
			}
		}

		/// <summary>
		/// Splits the page into two equal columns with 10-pixel margins and a 10-pixel gap. A width
		/// of 830 gives (830 - 30) / 2 = 400, so the measurement group spans 10 to 410 and the save
		/// group 420 to 820. Both groups fill the height, less 10 above and 10 below.
		/// </summary>
		private void OnResize(object sender, EventArgs e)
		{
			m_groupMeasurement.Top = 10;
            m_groupMeasurement.Width = (TabPage.Width - 30) / 2;
			m_groupMeasurement.Left = 10;
            m_groupMeasurement.Height = TabPage.Height - m_groupMeasurement.Top - 10;

            m_groupSave.Left = m_groupMeasurement.Right + 10;
            m_groupSave.Top = m_groupMeasurement.Top;
            m_groupSave.Width = m_groupMeasurement.Width;
            m_groupSave.Height = m_groupMeasurement.Height;

			// Each browse button ends 30 pixels inside the group's right edge, and its text box
			// stops 10 pixels before the button. Both use the coordinates of m_panelSave, which
			// fills the group.
			m_textExcelDirectory.Width = m_groupSave.Width - m_textExcelDirectory.Left - m_buttonExcelDirectory.Width - 40;
			m_buttonExcelDirectory.Left = m_groupSave.Width - m_buttonExcelDirectory.Width - 30;
			
			m_textLocation.Width = m_groupSave.Width - m_textLocation.Left - m_buttonLocation.Width - 40;
			m_buttonLocation.Left = m_groupSave.Width - m_buttonLocation.Width - 30;
		}

		private void OnButtonExcelDirectoryClicked(object sender, EventArgs e)
		{
			// Opens at the current folder; Cancel leaves both the text and the config unchanged.
			VFolderBrowserDialog wDialog=new VFolderBrowserDialog();
			wDialog.Description = Localize.GetText(m_rm, "SelectBackupFolder");
			wDialog.SelectedPath = m_textExcelDirectory.Text;
			if(wDialog.ShowDialog() == DialogResult.OK)
			{
				m_textExcelDirectory.Text = wDialog.SelectedPath;
				m_configObbera350Parallel.XLSPath = m_textExcelDirectory.Text;
			}
		}


		private void OnButtonLocationClicked(object sender, EventArgs e)
		{
			// On OK, the chosen system's ID goes into the config and SetLocationText resolves it
			// for display; on Cancel nothing changes.
			SearchLocationDialog wDialog = new SearchLocationDialog(m_database, this.m_programType, false, SearchLocationType.SearchLocationList, false);
			if(wDialog.ShowDialog() == DialogResult.OK)			// Öffne Dialog
			{
				m_configObbera350Parallel.SystemID = wDialog.SelectedSystemID;
				SetLocationText();
			}
		}

		
		/// <summary>
		/// Looks up the configured SystemID through HeatingSystem and shows its Identifier field.
		/// Any exception clears SystemID in the config and leaves the text box as it was.
		/// </summary>
		private void SetLocationText()
		{
			try
			{
			HeatingSystem wHeatingSystem = new HeatingSystem(m_database);
			FieldList wField = wHeatingSystem.GetSystemDetails(m_configObbera350Parallel.SystemID, false);
			m_textLocation.Text = wField.GetField("Identifier");
			}
			catch
			{
				m_configObbera350Parallel.SystemID = string.Empty;
			}
		}

		#region Event handlers 

		/// <summary>
		/// The save cycle and the three checkboxes are always enabled here; only the e-mail form
		/// and the two browse buttons follow their checkboxes. StopMeasurement also calls this to
		/// undo the lock set by StartMeasurement.
		/// </summary>
		void OnEnableSaveControls(object sender, EventArgs e)
		{
			m_comboSaveCycle.Enabled = true;
			
			m_checkExcel.Enabled = true;
			m_checkLocation.Enabled = true;
			m_checkEMail.Enabled = true;
			m_entryEmail.Enabled = m_checkEMail.Checked;

			m_buttonExcelDirectory.Enabled = m_checkExcel.Checked ;
			m_buttonLocation.Enabled = m_checkLocation.Checked ;
		}
		#endregion
		
		/// <summary>
		/// Disables every input, in both groups, for the duration of a measurement; StopMeasurement
		/// reverses it.
		/// </summary>
		public override void StartMeasurement()
		{
			m_radioStartManual.Enabled = false;
			m_radioStartTime.Enabled = false;
			m_dateStart.Enabled = false;
			m_radioStopManual.Enabled = false;
			m_radioStopTime.Enabled = false;
			m_dateStop.Enabled = false;
			m_upDownCycle.Enabled = false;
			m_comboDilution.Enabled = false;

			m_comboSaveCycle.Enabled = false;
			m_checkExcel.Enabled = false;
			m_checkLocation.Enabled = false;
			m_checkEMail.Enabled = false;
			m_entryEmail.Enabled = false;

			m_buttonExcelDirectory.Enabled = false;
			m_buttonLocation.Enabled = false;
		}

		public override void StopMeasurement()
		{
			m_radioStartManual.Enabled = true;
			m_radioStartTime.Enabled = true;
			// The date pickers go back to following their timed radio instead of being plainly
			// enabled.
			m_dateStart.Enabled = m_radioStartTime.Checked;
			m_radioStopManual.Enabled = true;
			m_radioStopTime.Enabled = true;
			m_dateStop.Enabled = m_radioStopTime.Checked;
			m_upDownCycle.Enabled = true;
			// Enabled here regardless of sensor. SetMaxCOText disables it again when there is no
			// CO sensor, the next time this tab is selected or the dilution changes.
			m_comboDilution.Enabled = true;
			OnEnableSaveControls(this, EventArgs.Empty);
		}

		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			// Recomputes on each switch to this page, so the label reflects the config's current
			// COSensor.
			if (e.Tab == this)
			{
				SetMaxCOText();
			}
		}

		/// <summary>
		/// With no CO sensor, the dilution choice is disabled and the label emptied; otherwise the
		/// combo is enabled and the label shows the scaled maximum.
		/// </summary>
		private void SetMaxCOText()
		{
			if (m_configObbera350Parallel.COSensor == COSensor.None)
			{
				m_comboDilution.Enabled = false;
				m_labelMaxCO.Text = string.Empty;
			}
			else
			{
				m_comboDilution.Enabled = true;
				int wMaxCOppm = (int)m_configObbera350Parallel.COSensor;
				// The sensor enum's integer value is scaled by dilution / 10, multiplying first so
				// integer division loses less. A value of 4000 with dilution 5 gives 4000 * 5 / 10
				// = 2000; with dilution 1 it gives 400.
				wMaxCOppm = wMaxCOppm * m_configObbera350Parallel.Dilution / 10;
				// The number replaces the "#" in the localized text, and the result is wrapped in
				// parentheses.
				m_labelMaxCO.Text = "(" + Localize.GetText(m_rm, "Label.MaxCO.Text").Replace("#", wMaxCOppm.ToString()) + ")";
			}
		}
	}
}
