/*
 * Builds and runs a scrollable tab page that edits the logger programme of one user measure type
 * for the 350_2010 instrument, and stores it as XML in the machine configuration. Init creates
 * every control and must run first, because the other members use its controls and the m_MeasTypes
 * array. SetMeasureType finds the measure type's programme in the configuration and FillFromXML
 * copies it into the controls. GetProgrammeFromUI turns the controls back into a programme. Apply
 * checks that programme and writes it back under the same configuration number. Most control
 * changes go through OnTextChanged, which marks the page dirty and recomputes the shown count.
 */
using SydaTia;
using DalmeRex;
using DB = DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Resources;
namespace Obbera.Modul.Instrument
{
	using Obbera350_2010 = ElnoRex.Obbera350_2010.Obbera350_2010;
	/// <summary>
	/// Each edit is bound to the user measure type name held in m_strMeasureType. The programme is
	/// found by scanning the "UserMeasType.&lt;n&gt;" configuration entries.
	/// </summary>
	class TabLogger350_2010 : TabPageLoggerPgm
	{
		/// <summary>
		/// Resource manager used for the label texts, the combo entries and the error messages.
		/// </summary>
		private ResourceManager m_rm;

		private DB.Database m_database;

		/// <summary>
		/// Name of the user measure type being edited; SetMeasureType and Apply compare it with the
		/// configured "UserMeasType.&lt;n&gt;" values. It stays empty until SetMeasureType is
		/// called.
		/// </summary>
		private string m_strMeasureType;

		private TComboBox m_comboStartCondition, m_comboStopCondition;
		private DateTimePicker m_startTimePicker;
		private DateTimePicker m_stopTimePicker;
		private NumericUpDown m_updownCycles, m_updownCycleTime, m_updownGastime, m_updownFreshAir;
		private TTextBox m_textboxCounts;
		private TCheckBox m_checkPellistor, m_checkMeanValue, m_checkForAll;
		private TComboBox m_comboSubType;
		private NumericUpDown m_updownRinseDataRate, m_updownRampUpDataRate, m_updownRampUpPhase;

		/// <summary>
		/// Programme built by the last Apply that passed its checks; it is the source of the XML
		/// written to the configuration.
		/// </summary>
		private ElnoRex.Obbera350_2010.LoggerProgramme2010 m_LoggerProg;

		/// <summary>
		/// Index-aligned with m_comboSubType's items, so a combo index maps straight to a measure
		/// type and its sbyId.
		/// </summary>
		private MeasType[] m_MeasTypes;

		// ==========================================================================================

		public TabLogger350_2010(ResourceManager rm, DB.Database database)
			:
			base()
		{
			// Only references are stored here; the controls are created later, in Init.
			m_database = database;
			m_rm = rm;
			m_strMeasureType = String.Empty;

			base.Text = Localize.GetText(m_rm, "CategoryObbera350_2010");
		}

		/// <summary>
		/// Lays the controls out in three columns. Labels are on the left, inputs in the middle,
		/// and time pickers, the cycles box and the limit texts on the right. Positions are first
		/// set relative to each label, then realigned once all label widths are known.
		/// </summary>
		public override void Init()
		{
			TabPage.AutoScroll = true;

			// These are only start values; rows below are placed from the previous label's Bottom
			// plus a gap.
			int iTop = 12;

			int iXLeft = 10;

			// subtype
			TLabel label1 = new TLabel(m_rm.GetString("Label.MeasType.Text"), iXLeft, iTop);
			TabPage.Controls.Add(label1);

			m_comboSubType = new TComboBox();
			m_comboSubType.DropDownStyle = ComboBoxStyle.DropDownList;

			// The combo items are added in this array's order, which keeps the index alignment
			// that the subtype handlers rely on.
			m_MeasTypes = Obbera350_2010.GetAvailableProgrammeMeasTypes();
			foreach (MeasType item in m_MeasTypes)
			{
				m_comboSubType.Items.Add(item.ToString());
			}

			m_comboSubType.SetOptimalWidth();

			m_comboSubType.Top = label1.Top - 2;
			m_comboSubType.SelectedIndexChanged += new EventHandler(OnComboSubTypeChanged);
			// Early column position taken from the first label; most of the controls placed with
			// it are moved again by the alignment pass below.
			int iXOffset = label1.Right + 15;
			m_comboSubType.Left = iXOffset;
			TabPage.Controls.Add(m_comboSubType);

			// start condition
			TLabel label2 = new TLabel(Localize.GetText(m_rm, "Label.StartCondition.Text"), iXLeft, label1.Bottom + 10);
			TabPage.Controls.Add(label2);

			m_comboStartCondition = new TComboBox();
			m_comboStartCondition.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboStartCondition.Top = label2.Top - 2;
			m_comboStartCondition.Left = label2.Right + 15;
			m_comboStartCondition.Width = 150;
			m_comboStartCondition.SelectedIndexChanged += new EventHandler(OnComboStartChanged);
			m_comboStartCondition.Items.Add(Localize.GetText(m_rm, "Combo.Time.Text"));
			m_comboStartCondition.Items.Add(Localize.GetText(m_rm, "Combo.Manual.Text"));
			m_comboStartCondition.Items.Add(Localize.GetText(m_rm, "Combo.TriggerFalling.Text"));
			m_comboStartCondition.Items.Add(Localize.GetText(m_rm, "Combo.TriggerRising.Text"));
			m_comboStartCondition.SetOptimalWidth();
			TabPage.Controls.Add(m_comboStartCondition);

			// The start time picker shares the start condition row and is shown only while "Time"
			// (index 0) is selected.
			m_startTimePicker = new DateTimePicker();
			m_startTimePicker.Format = DateTimePickerFormat.Custom;
			m_startTimePicker.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern +
				" " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
			m_startTimePicker.Top = label2.Top - 2;
			m_startTimePicker.Width = 200;
			TabPage.Controls.Add(m_startTimePicker);

			// stop condition
			TLabel label3 = new TLabel(Localize.GetText(m_rm, "Label.StopCondition.Text"), 10, label2.Bottom + 8);
			TabPage.Controls.Add(label3);

			m_comboStopCondition = new TComboBox();
			m_comboStopCondition.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboStopCondition.Top = label3.Top - 2;
			m_comboStopCondition.Left = label3.Right + 15;
			m_comboStopCondition.Width = 150;
			m_comboStopCondition.SelectedIndexChanged += new EventHandler(OnComboStopChanged);
			m_comboStopCondition.Items.Add(Localize.GetText(m_rm, "Combo.Time.Text"));
			m_comboStopCondition.Items.Add(Localize.GetText(m_rm, "Combo.NumCycles.Text"));
			m_comboStopCondition.Items.Add(Localize.GetText(m_rm, "Combo.Full.Text"));
			m_comboStopCondition.Items.Add(Localize.GetText(m_rm, "Combo.TriggerFalling.Text"));
			m_comboStopCondition.Items.Add(Localize.GetText(m_rm, "Combo.TriggerRising.Text"));
			m_comboStopCondition.SetOptimalWidth();
			TabPage.Controls.Add(m_comboStopCondition);

			// The stop time picker and m_updownCycles occupy the same slot on the stop row;
			// OnComboStopChanged shows at most one of them.
			m_stopTimePicker = new DateTimePicker();
			m_stopTimePicker.Format = DateTimePickerFormat.Custom;
			m_stopTimePicker.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern +
				" " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
			m_stopTimePicker.Top = label3.Top - 2;
			m_stopTimePicker.Width = 200;
			m_stopTimePicker.Hide();
			TabPage.Controls.Add(m_stopTimePicker);

			// The cycles range comes from the instrument's programme bounds, so the later (byte)
			// cast in GetProgrammeFromUI stays within the allowed values.
			m_updownCycles = new NumericUpDown();
			m_updownCycles.Top = label3.Top - 2;
			m_updownCycles.Width = 200;
			m_updownCycles.Minimum = Obbera350_2010.LowerProgBounds.byCycles;
			m_updownCycles.Maximum = Obbera350_2010.UpperProgBounds.byCycles;
			TabPage.Controls.Add(m_updownCycles);

			// cycle
			TLabel label4 = new TLabel(Localize.GetText(m_rm, "Label.Cycle.Text"), 10, label3.Bottom + 8);
			TabPage.Controls.Add(label4);

			m_updownCycleTime = new NumericUpDown();
			m_updownCycleTime.Top = label4.Top - 2;
			m_updownCycleTime.Width = 150;
			m_updownCycleTime.Minimum = Obbera350_2010.LowerProgBounds.iCycle;
			m_updownCycleTime.Maximum = Obbera350_2010.UpperProgBounds.iCycle;
			TabPage.Controls.Add(m_updownCycleTime);

			// Left is 0 for now; the alignment pass moves every limit label into the right-hand
			// column.
			TLabel cycleLimits = new TLabel(
				GetLimitsString(Obbera350_2010.LowerProgBounds.iCycle,
				Obbera350_2010.UpperProgBounds.iCycle,
				UnitLimit.sec), 0, label4.Top);
			TabPage.Controls.Add(cycleLimits);

			// gastime
			TLabel label5 = new TLabel(Localize.GetText(m_rm, "Label.Gastime.Text"), iXLeft, label4.Bottom + 8);
			TabPage.Controls.Add(label5);

			m_updownGastime = new NumericUpDown();
			m_updownGastime.Top = label5.Top - 2;
			m_updownGastime.Width = 150;
			m_updownGastime.Minimum = Obbera350_2010.LowerProgBounds.iGastime;
			m_updownGastime.Maximum = Obbera350_2010.UpperProgBounds.iGastime;
			TabPage.Controls.Add(m_updownGastime);

			TLabel gasLimits = new TLabel(
				GetLimitsString(Obbera350_2010.LowerProgBounds.iGastime,
				Obbera350_2010.UpperProgBounds.iGastime,
				UnitLimit.min), 0, label5.Top);
			TabPage.Controls.Add(gasLimits);

			// textbox counts
			TLabel label6 = new TLabel(Localize.GetText(m_rm, "Textbox.Counts.Text"), iXLeft, label5.Bottom + 8);
			TabPage.Controls.Add(label6);

			// The count box is display only; SetCounts fills it from the other inputs.
			m_textboxCounts = new TTextBox();
			m_textboxCounts.Left = iXOffset;
			m_textboxCounts.Top = label6.Top;
			m_textboxCounts.Enabled = false;
			TabPage.Controls.Add(m_textboxCounts);

			// fresh air
			TLabel label7 = new TLabel(Localize.GetText(m_rm, "Label.FreshAir.Text"), 10, label6.Bottom + 8);
			TabPage.Controls.Add(label7);

			m_updownFreshAir = new NumericUpDown();
			m_updownFreshAir.Top = label7.Top - 2;
			m_updownFreshAir.Width = iXOffset;
			m_updownFreshAir.Minimum = Obbera350_2010.LowerProgBounds.iFreshAir;
			m_updownFreshAir.Maximum = Obbera350_2010.UpperProgBounds.iFreshAir;
			TabPage.Controls.Add(m_updownFreshAir);

			TLabel freshAirLimits = new TLabel(
				GetLimitsString(Obbera350_2010.LowerProgBounds.iFreshAir,
				Obbera350_2010.UpperProgBounds.iFreshAir,
				UnitLimit.min), 0, label7.Top);
			TabPage.Controls.Add(freshAirLimits);

			// rinse sampling
			TLabel label8 = new TLabel(Localize.GetText(m_rm, "Label.RinseDataRate.Text"), iXLeft, freshAirLimits.Bottom + 8);
			TabPage.Controls.Add(label8);

			m_updownRinseDataRate = new NumericUpDown();
			m_updownRinseDataRate.Top = label8.Top - 2;
			m_updownRinseDataRate.Width = 150;
			m_updownRinseDataRate.Minimum = Obbera350_2010.LowerProgBounds.dwRiseDataRate;
			m_updownRinseDataRate.Maximum = Obbera350_2010.UpperProgBounds.dwRiseDataRate;
			m_updownRinseDataRate.Left = iXOffset;
			TabPage.Controls.Add(m_updownRinseDataRate);

			TLabel rinseLimits = new TLabel(GetLimitsString((int)Obbera350_2010.LowerProgBounds.dwRiseDataRate,
				(int)Obbera350_2010.UpperProgBounds.dwRiseDataRate,
				UnitLimit.sec), m_updownRinseDataRate.Right + 3, label8.Top);
			TabPage.Controls.Add(rinseLimits);

			// ramp up
			TLabel label9 = new TLabel(Localize.GetText(m_rm, "Label.RampUpPhase.Text"), iXLeft, label8.Bottom + 8);
			TabPage.Controls.Add(label9);

			m_updownRampUpPhase = new NumericUpDown();
			m_updownRampUpPhase.Top = label9.Top - 2;
			m_updownRampUpPhase.Width = 150;
			m_updownRampUpPhase.Minimum = Obbera350_2010.LowerProgBounds.dwRampUpPhase;
			m_updownRampUpPhase.Maximum = Obbera350_2010.UpperProgBounds.dwRampUpPhase;
			m_updownRampUpPhase.Left = iXOffset;
			TabPage.Controls.Add(m_updownRampUpPhase);

			TLabel rampUpLimits = new TLabel(GetLimitsString((int)Obbera350_2010.LowerProgBounds.dwRampUpPhase,
				(int)Obbera350_2010.UpperProgBounds.dwRampUpPhase,
				UnitLimit.sec), m_updownRinseDataRate.Right + 3, label9.Top);
			TabPage.Controls.Add(rampUpLimits);

			TLabel label10 = new TLabel(Localize.GetText(m_rm, "Label.RampUpDataRate.Text"), iXLeft, label9.Bottom + 8);
			TabPage.Controls.Add(label10);

			m_updownRampUpDataRate = new NumericUpDown();
			m_updownRampUpDataRate.Top = label10.Top - 2;
			m_updownRampUpDataRate.Width = 150;
			m_updownRampUpDataRate.Minimum = Obbera350_2010.LowerProgBounds.dwRampUpDataRate;
			m_updownRampUpDataRate.Maximum = Obbera350_2010.UpperProgBounds.dwRampUpDataRate;
			m_updownRampUpDataRate.Left = iXOffset;
			TabPage.Controls.Add(m_updownRampUpDataRate);

			TLabel rampUpDataRateLimits = new TLabel(GetLimitsString((int)Obbera350_2010.LowerProgBounds.dwRampUpDataRate,
				(int)Obbera350_2010.UpperProgBounds.dwRampUpDataRate,
				UnitLimit.sec), m_updownRinseDataRate.Right + 3, label10.Top);
			TabPage.Controls.Add(rampUpDataRateLimits);

			// pellistor
			TLabel label11 = new TLabel(Localize.GetText(m_rm, "Label.Pellistor.Text"), 10, label10.Bottom + 8);
			TabPage.Controls.Add(label11);

			m_checkPellistor = new TCheckBox();
			m_checkPellistor.Top = label11.Top - 2;
			m_checkPellistor.Width = 100;
			TabPage.Controls.Add(m_checkPellistor);

			// mean value
			TLabel label12 = new TLabel(Localize.GetText(m_rm, "Label.MeanValue.Text"), 10, label11.Bottom + 8);
			TabPage.Controls.Add(label12);

			m_checkMeanValue = new TCheckBox();
			m_checkMeanValue.Top = label12.Top - 2;
			m_checkMeanValue.Width = 100;
			TabPage.Controls.Add(m_checkMeanValue);

			// forallboxes
			TLabel label13 = new TLabel(Localize.GetText(m_rm, "Checkbox.ForAllBoxes.Text"), iXLeft, label12.Bottom + 8);

			m_checkForAll = new TCheckBox();
			m_checkForAll.Top = label13.Top - 2;
			m_checkForAll.Left = iXOffset;

			Config config = new Config(m_database);

			// ==========================================================================================

			// make labels same perfect widths found and set
			int iMaxLableRight = label2.Right;
			// Finds the right edge of the widest label. Every label starts at x 10, so subtracting
			// 10 next gives that label's width.
			if (label1.Right > iMaxLableRight)
				iMaxLableRight = label1.Right;
			if (label3.Right > iMaxLableRight)
				iMaxLableRight = label3.Right;
			if (label4.Right > iMaxLableRight)
				iMaxLableRight = label4.Right;
			if (label5.Right > iMaxLableRight)
				iMaxLableRight = label5.Right;
			if (label6.Right > iMaxLableRight)
				iMaxLableRight = label6.Right;
			if (label7.Right > iMaxLableRight)
				iMaxLableRight = label7.Right;
			if (label10.Right > iMaxLableRight)
				iMaxLableRight = label10.Right;
			if (label9.Right > iMaxLableRight)
				iMaxLableRight = label9.Right;
			if (label8.Right > iMaxLableRight)
				iMaxLableRight = label8.Right;
			if (label11.Right > iMaxLableRight)
				iMaxLableRight = label11.Right;
			if (label12.Right > iMaxLableRight)
				iMaxLableRight = label12.Right;
			if (label13.Right > iMaxLableRight)
				iMaxLableRight = label13.Right;
			iMaxLableRight -= 10;
			// Each label gets the widest label's width and right-aligned text, so all label texts
			// end at one edge. For example, a widest label with Right 130 gives width 120 for all
			// of them.
			label1.AutoSize = false;
			label1.Width = iMaxLableRight;
			label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label2.AutoSize = false;
			label2.Width = iMaxLableRight;
			label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label3.AutoSize = false;
			label3.Width = iMaxLableRight;
			label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label4.AutoSize = false;
			label4.Width = iMaxLableRight;
			label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label5.AutoSize = false;
			label5.Width = iMaxLableRight;
			label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label6.AutoSize = false;
			label6.Width = iMaxLableRight;
			label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label7.AutoSize = false;
			label7.Width = iMaxLableRight;
			label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label10.AutoSize = false;
			label10.Width = iMaxLableRight;
			label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label9.AutoSize = false;
			label9.Width = iMaxLableRight;
			label9.AutoSize = false;
			label9.Width = iMaxLableRight;
			label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label8.AutoSize = false;
			label8.Width = iMaxLableRight;
			label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label11.AutoSize = false;
			label11.Width = iMaxLableRight;
			label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label12.AutoSize = false;
			label12.Width = iMaxLableRight;
			label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			label13.AutoSize = false;
			label13.Width = iMaxLableRight;
			label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// Restores the shared right edge, and the next += 10 adds a 10 px gap; in the example
			// the middle column starts at 140.
			iMaxLableRight += 10;

			// now do the right
			iMaxLableRight += 10;
			// The middle column width is the widest of the three combos, with a floor of 50, and
			// is applied to every input in that column.
			int iXEndLimitsOffset = 50;
			if (m_comboStartCondition.Width > iXEndLimitsOffset)
				iXEndLimitsOffset = m_comboStartCondition.Width;
			if (m_comboStopCondition.Width > iXEndLimitsOffset)
				iXEndLimitsOffset = m_comboStopCondition.Width;
			if (m_comboSubType.Width > iXEndLimitsOffset)
				iXEndLimitsOffset = m_comboSubType.Width;

			m_comboSubType.Left = iMaxLableRight;
			m_comboSubType.Width = iXEndLimitsOffset;

			m_comboStartCondition.Left = iMaxLableRight;
			m_comboStartCondition.Width = iXEndLimitsOffset;

			m_comboStopCondition.Left = iMaxLableRight;
			m_comboStopCondition.Width = iXEndLimitsOffset;

			m_updownCycleTime.Left = iMaxLableRight;
			m_updownCycleTime.Width = iXEndLimitsOffset;

			m_updownGastime.Left = iMaxLableRight;
			m_updownGastime.Width = iXEndLimitsOffset;

			m_textboxCounts.Left = iMaxLableRight;
			m_textboxCounts.Width = iXEndLimitsOffset;

			m_updownFreshAir.Left = iMaxLableRight;
			m_updownFreshAir.Width = iXEndLimitsOffset;

			m_updownRampUpDataRate.Left = iMaxLableRight;
			m_updownRampUpDataRate.Width = iXEndLimitsOffset;

			m_updownRampUpPhase.Left = iMaxLableRight;
			m_updownRampUpPhase.Width = iXEndLimitsOffset;

			m_updownRinseDataRate.Left = iMaxLableRight;
			m_updownRinseDataRate.Width = iXEndLimitsOffset;

			m_checkPellistor.Left = iMaxLableRight;
			m_checkPellistor.Width = iXEndLimitsOffset;

			m_checkMeanValue.Left = iMaxLableRight;
			m_checkMeanValue.Width = iXEndLimitsOffset;

			m_checkForAll.Left = iMaxLableRight;
			m_checkForAll.Width = iXEndLimitsOffset;

			// now do the lower right
			iMaxLableRight += iXEndLimitsOffset + 10;

			m_startTimePicker.Left = iMaxLableRight;
			m_stopTimePicker.Left = iMaxLableRight;
			m_updownCycles.Left = iMaxLableRight;

			cycleLimits.Left = iMaxLableRight;
			gasLimits.Left = iMaxLableRight;
			freshAirLimits.Left = iMaxLableRight;
			rampUpDataRateLimits.Left = iMaxLableRight;
			rampUpLimits.Left = iMaxLableRight;
			rinseLimits.Left = iMaxLableRight;

			// ==========================================================================================

			m_comboStartCondition.SelectedIndex = 0;
			// These initial selections run the show/hide handlers so only the time pickers appear.
			// The OnTextChanged handlers are attached afterwards, so these selections don't mark
			// the page dirty.
			m_comboStopCondition.SelectedIndex = 0;

			(m_comboSubType as ComboBox).SelectedIndexChanged += new EventHandler(OnTextChanged);
			(m_comboStartCondition as ComboBox).SelectedIndexChanged += new EventHandler(OnTextChanged);
			(m_comboStopCondition as ComboBox).SelectedIndexChanged += new EventHandler(OnTextChanged);
			// Every input change ends in OnTextChanged, so any edit marks the page dirty and
			// refreshes the count.
			m_startTimePicker.ValueChanged += new EventHandler(OnTextChanged);
			m_stopTimePicker.ValueChanged += new EventHandler(OnTextChanged);
			m_updownCycles.ValueChanged += new EventHandler(OnTextChanged);
			m_updownGastime.ValueChanged += new EventHandler(OnTextChanged);
			m_updownCycleTime.ValueChanged += new EventHandler(OnTextChanged);
			// The cycle time also decides whether the mean value option is allowed.
			m_updownCycleTime.ValueChanged += new EventHandler(OnMeanValueAllowed);
			m_updownFreshAir.ValueChanged += new EventHandler(OnTextChanged);
			m_updownRampUpDataRate.ValueChanged += new EventHandler(OnTextChanged);
			m_updownRampUpPhase.ValueChanged += new EventHandler(OnTextChanged);
			m_updownRinseDataRate.ValueChanged += new EventHandler(OnTextChanged);
			(m_checkPellistor as CheckBox).CheckedChanged += new EventHandler(OnTextChanged);
			(m_checkMeanValue as CheckBox).CheckedChanged += new EventHandler(OnTextChanged);
			(m_checkForAll as CheckBox).CheckedChanged += new EventHandler(OnTextChanged);
		}

		/// <summary>
		/// Enables the three ramp and rinse inputs only for the measure type whose sbyId equals
		/// CTM034id.
		/// </summary>
		private void OnComboSubTypeChanged(object sender, EventArgs e)
		{
			// Index -1 means nothing is selected yet; m_comboSubType has no selection until
			// FillFromXML sets one.
			if (m_comboSubType.SelectedIndex == -1)
				return;

			if (m_MeasTypes[m_comboSubType.SelectedIndex].sbyId == Obbera350_2010.CTM034id)
			{
				m_updownRampUpDataRate.Enabled = true;
				m_updownRampUpPhase.Enabled = true;
				m_updownRinseDataRate.Enabled = true;
			}
			else
			{
				// For every other measure type the inputs are locked and reset to fixed
				// lower-bound values, so the programme sent in Apply does not carry stale values.
				m_updownRampUpDataRate.Enabled = false;
				m_updownRampUpPhase.Enabled = false;
				m_updownRinseDataRate.Enabled = false;
				m_updownRampUpDataRate.Value = Obbera350_2010.LowerProgBounds.dwRiseDataRate;
				m_updownRampUpPhase.Value = Obbera350_2010.LowerProgBounds.dwRampUpPhase;
				m_updownRinseDataRate.Value = Obbera350_2010.LowerProgBounds.dwRiseDataRate;
			}
		}

		/// <summary>
		/// Shared handler for all inputs, despite its name; OnDirty comes from the base page.
		/// </summary>
		private void OnTextChanged(object sender, EventArgs e)
		{
			OnDirty();
			SetCounts();
		}

		/// <summary>
		/// Shows the total number of records only for a FullDecision stop; every other stop
		/// condition shows "XXX".
		/// </summary>
		private void SetCounts()
		{
			// GetProgrammeFromUI indexes m_MeasTypes with the subtype selection, so it must not
			// run while nothing is selected.
			if (m_comboSubType.SelectedIndex == -1)
				return;
			LoggerProgramme2010 logProg = GetProgrammeFromUI();
			// The "number of cycles" combo entry also ends up as FullDecision, because
			// GetProgrammeFromUI converts CyclesDecision.
			if (logProg.stopCondition == StopCondition.FullDecision)
			{
				// Gas time is in minutes and cycle time in seconds. For example, 10 min and a 5 s
				// cycle give 600 / 5 = 120 records per cycle, and 3 cycles give 360. A fractional
				// quotient is cut off by the int cast: 10 min with 7 s gives 85.
				int iCounts = (int)(m_updownGastime.Value * 60 / m_updownCycleTime.Value);
				iCounts *= logProg.byCycles;
				m_textboxCounts.Text = iCounts.ToString();
			}
			else
			{
				m_textboxCounts.Text = "XXX";
			}
		}

		/// <summary>
		/// Must be called after Init. If no configured entry has this name, the controls keep their
		/// current values, and only the count is refreshed.
		/// </summary>
		public override void SetMeasureType(string strMeasureType)
		{
			m_strMeasureType = strMeasureType;

			// User measure types are numbered from 10000 up to, but not including,
			// "UserMeasType.NextNumber". With the default "10000" the loop does not run. A
			// non-numeric value makes Convert.ToInt32 throw.
			Config config = new Config(m_database);
			// find xml-string
			string strMeasTypeNumber = config.getValueMachine("UserMeasType.NextNumber", "10000");
			int iMax = Convert.ToInt32(strMeasTypeNumber);
			for (int i = 10000; i < iMax; i++)
			{
				string strUserMeasType = config.getValueMachine("UserMeasType." + i.ToString(), String.Empty);
				if (strUserMeasType == strMeasureType)
				{
					string strProgrammeXML = config.getValueLongMachine("UserMeasPgm.350_2010." + i.ToString(), String.Empty);

					// The loop stops at the first entry with a matching name, so any later
					// duplicates are ignored.
					FillFromXML(strUserMeasType, strProgrammeXML);
					break;
				}
			}

			SetCounts();
		}

		/// <summary>
		/// Setting the controls raises their change events, which mark the page dirty and recompute
		/// the count while loading.
		/// </summary>
		private void FillFromXML(string strUserMeasType, string strProgrammeXML)
		{
			LoggerProgramme2010 logProg = new LoggerProgramme2010(strProgrammeXML);
			// An sbyId not in m_MeasTypes gives FindIndex -1, which Math.Max turns into the first
			// entry. This assignment also runs OnComboSubTypeChanged.
			m_comboSubType.SelectedIndex = Math.Max(0, Array.FindIndex(m_MeasTypes, t => t.sbyId == logProg.SubMeasType.sbyId));
			// This is the inverse of GetProgrammeFromUI's start mapping. A trigger flank with mode
			// 1 selects index 2 (falling) and mode 2 selects index 3 (rising). Any other condition
			// uses its enum value as the index.
			m_comboStartCondition.SelectedIndex = logProg.startCondition == StartCondition.TriggerFlank ? logProg.byTriggerStartMode + 1 : (int)logProg.startCondition;
			// A trigger flank selects index mode + 2, so mode 1 gives 3 and mode 2 gives 4.
			// FullDecision always reloads as index 1, the cycles entry, because a cycles stop is
			// stored as FullDecision.
			m_comboStopCondition.SelectedIndex = logProg.stopCondition == StopCondition.TriggerFlank ? logProg.byTriggerStopMode + 2 : logProg.stopCondition == StopCondition.FullDecision ? 1 : (int)logProg.stopCondition;
			// DateTimePicker rejects dates below its MinimumDateTime, so an unset or out-of-range
			// time leaves the picker's current value unchanged.
			if (logProg.startTime > DateTimePicker.MinimumDateTime) m_startTimePicker.Value = logProg.startTime;
			if (logProg.stopTime > DateTimePicker.MinimumDateTime) m_stopTimePicker.Value = logProg.stopTime;
			// NumericUpDown throws if a value lies outside its Minimum..Maximum, so these stored
			// values must respect the instrument bounds set in Init.
			m_updownCycles.Value = logProg.byCycles;
			m_updownCycleTime.Value = logProg.iCycle;
			m_updownGastime.Value = logProg.iGastime;
			m_updownFreshAir.Value = logProg.iFreshAir;
			// These run after the subtype handler, so the stored ramp and rinse values replace the
			// handler's reset values even when those inputs are disabled.
			m_updownRampUpPhase.Value = logProg.dwRampUpPhase;
			m_updownRampUpDataRate.Value = logProg.dwRampUpDataRate;
			m_updownRinseDataRate.Value = logProg.dwRiseDataRate;
			m_checkPellistor.Checked = logProg.Pellistor;
			m_checkMeanValue.Checked = logProg.MeanValue;
			m_checkForAll.Checked = logProg.bForAllBoxes;
		}

		/// <summary>
		/// Requires a selected measure type, because m_MeasTypes is indexed with the combo's
		/// SelectedIndex.
		/// </summary>
		private LoggerProgramme2010 GetProgrammeFromUI()
		{
			LoggerProgramme2010 logProg = new LoggerProgramme2010();
			logProg.SubMeasType = new MeasType(m_MeasTypes[m_comboSubType.SelectedIndex].sbyId);

			// Start combo indices 0 and 1 (time, manual) are cast directly to StartCondition.
			// Indices 2 and 3 become TriggerFlank with mode 1 or 2.
			if (m_comboStartCondition.SelectedIndex > 1)
			{
				logProg.startCondition = StartCondition.TriggerFlank;
				logProg.byTriggerStartMode = (byte)(m_comboStartCondition.SelectedIndex - 1);
			}
			else
			{
				logProg.startCondition = (StartCondition)m_comboStartCondition.SelectedIndex;
				logProg.byTriggerStartMode = 0;
			}

			// Stop combo indices 0 to 2 are cast directly to StopCondition. Index 3 gives
			// TriggerFlank mode 1 and index 4 gives mode 2.
			if (m_comboStopCondition.SelectedIndex > 2)
			{
				logProg.stopCondition = StopCondition.TriggerFlank;
				logProg.byTriggerStopMode = (byte)(m_comboStopCondition.SelectedIndex - 2);
			}
			else
			{
				logProg.stopCondition = (StopCondition)m_comboStopCondition.SelectedIndex;
				logProg.byTriggerStopMode = 0;
			}
			// A cycles stop is stored as FullDecision; SetCounts and FillFromXML both depend on
			// this.
			if (logProg.stopCondition == StopCondition.CyclesDecision)
				logProg.stopCondition = StopCondition.FullDecision;
			logProg.SubMeasType = new MeasType(m_MeasTypes[(byte)m_comboSubType.SelectedIndex].sbyId);

			// Both times are copied even when the chosen conditions don't use them.
			logProg.startTime = m_startTimePicker.Value;
			logProg.stopTime = m_stopTimePicker.Value;
			// The decimal values are converted with explicit casts; the control ranges keep them
			// within the field types.
			logProg.byCycles = (byte)m_updownCycles.Value;
			logProg.iCycle = (int)m_updownCycleTime.Value;
			logProg.iGastime = (int)m_updownGastime.Value;
			logProg.iFreshAir = (int)m_updownFreshAir.Value;
			logProg.dwRampUpPhase = (UInt32)m_updownRampUpPhase.Value;
			logProg.dwRampUpDataRate = (UInt32)m_updownRampUpDataRate.Value;
			logProg.dwRiseDataRate = (UInt32)m_updownRinseDataRate.Value;
			logProg.Pellistor = m_checkPellistor.Checked;
			logProg.MeanValue = m_checkMeanValue.Checked;
			logProg.bForAllBoxes = m_checkForAll.Checked;

			return logProg;
		}

		/// <summary>
		/// Returns false only when a check fails, after showing the error. A page that is not
		/// selected is skipped and counts as a success.
		/// </summary>
		public override bool Apply()
		{
			if (!Selected)
				return true;

			int iGastime = (int)m_updownGastime.Value;
			int iCycles = (int)m_updownCycleTime.Value;

			// The cycle time in seconds must be shorter than the gas time in minutes times 60.
			// With a 1 min gas time the cycle must be under 60 s, so 60 s is rejected with error
			// 17034.
			if (iCycles >= (60 * iGastime))
			{
				Error.showError(m_rm, 17034);
				return false;
			}

			// With a time start and a time stop, the stop must be later than the start; an equal
			// or earlier stop gives error 17025.
			if ((m_comboStartCondition.SelectedIndex == 0) && (m_comboStopCondition.SelectedIndex == 0) &&
				(m_stopTimePicker.Value <= m_startTimePicker.Value))
			{
				Error.showError(m_rm, 17025);
				return false;
			}

			m_LoggerProg = GetProgrammeFromUI();

			Config config = new Config(m_database);
			// find xml-string
			string strMeasTypeNumber = config.getValueMachine("UserMeasType.NextNumber", "10000");
			int iMax = Convert.ToInt32(strMeasTypeNumber);
			// Uses the same numbered search as SetMeasureType. If no name matches, nothing is
			// written but Apply still returns true.
			for (int i = 10000; i < iMax; i++)
			{
				string strUserMeasType = config.getValueMachine("UserMeasType." + i.ToString(), String.Empty);
				if (strUserMeasType == m_strMeasureType)
				{
					// The programme is written only under the first matching number, as
					// "UserMeasPgm.350_2010.<n>".
					config.setValueLongMachine("UserMeasPgm.350_2010." + i.ToString(), m_LoggerProg.ToXMLString());
					break;
				}
			}

			return true;
		}

		/// <summary>
		/// Index 0 (time) shows the start picker; manual and both trigger entries hide it. Index -1
		/// falls to default and changes nothing.
		/// </summary>
		private void OnComboStartChanged(object sender, EventArgs e)
		{
			switch (m_comboStartCondition.SelectedIndex)
			{
				case 0:
					m_startTimePicker.Show();
					break;
				case 1:
				case 2:
				case 3:
					m_startTimePicker.Hide();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Index 0 (time) shows the stop picker and index 1 (cycles) shows the cycles box in the
		/// same slot. Full and both trigger entries hide both.
		/// </summary>
		private void OnComboStopChanged(object sender, EventArgs e)
		{
			switch (m_comboStopCondition.SelectedIndex)
			{
				case 0:
					m_stopTimePicker.Show();
					m_updownCycles.Hide();
					break;
				case 1:
					m_stopTimePicker.Hide();
					m_updownCycles.Show();
					break;
				case 2:
				case 3:
				case 4:
					m_stopTimePicker.Hide();
					m_updownCycles.Hide();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Cycle times below 3 s disable the mean value option and clear it, so a programme with a
		/// short cycle never asks for mean values.
		/// </summary>
		private void OnMeanValueAllowed(object sender, EventArgs e)
		{
			int logCycle = (int)m_updownCycleTime.Value;
			if (logCycle >= 3)
			{
				m_checkMeanValue.Enabled = true;
			}
			else
			{
				m_checkMeanValue.Enabled = false;
				m_checkMeanValue.Checked = false;
			}
		}

		/// <summary>
		/// Builds a range text such as "1 ... 3600" followed by a space and the localized unit
		/// word. Any unit other than sec or min gets the bare range.
		/// </summary>
		private string GetLimitsString(int iLower, int iUpper, UnitLimit Unit)
		{
			String strLimits = iLower + " ... " + iUpper;
			if (Unit == UnitLimit.sec)
				return strLimits + " " + Localize.GetText(m_rm, "Label.EndOfLimitsSec.Text");
			else if (Unit == UnitLimit.min)
				return strLimits + " " + Localize.GetText(m_rm, "Label.EndOfLimitsMin.Text");
			else
				return strLimits;
		}
	}
}
