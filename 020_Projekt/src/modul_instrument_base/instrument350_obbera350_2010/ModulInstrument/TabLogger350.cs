/*
 * Edits the logger programme of one user-defined measure type on a tab page of hand-placed
 * controls: start and stop conditions with their times or count, cycle, gas time, fresh air,
 * dilution, pellistor, mean value and fuel. Init builds and aligns the controls and wires their
 * change events to OnDirty. SetMeasureType finds the config slot whose stored name equals the
 * measure type and passes the XML stored under UserMeasPgm.350.<slot> to FillFromXML, which parses
 * it and loads the controls. Apply validates the values, serialises them as a LoggerProgramme XML
 * document and writes it back under the same key. Init has to run first, since the other methods
 * use the controls it creates.
 */
using System;
using System.Resources;
using System.Windows.Forms;

using Interface = Obbera.Modul.Interface;
using Obbera.UI.Controls;

using DalmeRex;
using SydaTia;

using System.IO;
using System.Xml;
using System.Globalization;

namespace Obbera.Modul.Instrument
{
	internal class TabLogger350 : TabPageLoggerPgm
	{
		private ResourceManager m_rm;
		private Database m_database;
		/// <summary>
		/// Set by SetMeasureType; Apply writes only to the slot whose stored name equals it.
		/// </summary>
		private string m_strMeasureType;

		private ComboBox m_comboStartCondition;
		private ComboBox m_comboStopCondition;

		private DateTimePicker m_startTimePicker;
		private DateTimePicker m_stopTimePicker;
		private NumericUpDown m_updownCounts;

		private System.Windows.Forms.NumericUpDown m_updownCycle;
		private System.Windows.Forms.NumericUpDown m_updownGastime;
		private System.Windows.Forms.NumericUpDown m_updownFreshAir;
		private System.Windows.Forms.ComboBox m_comboDilution;

		private Obbera.UI.Controls.TCheckBox m_checkPellistor;
		private Obbera.UI.Controls.TCheckBox m_checkMeanValue;
		private System.Windows.Forms.ComboBox m_comboFuel;

		public TabLogger350(ResourceManager rm,Database database)
		{
			m_database = database;
			m_rm = rm;
			m_strMeasureType = string.Empty;

			Text = Localize.GetText(m_rm, "CategoryObbera350");
		}

		public override void Init()
		{
			TabPage.AutoScroll = true;

			TLabel labelStartCondition = new TLabel(Localize.GetText(m_rm, "Label.StartCondition.Text"), 10, 12);
			TabPage.Controls.Add(labelStartCondition);

			m_comboStartCondition = new Obbera.UI.Controls.TComboBox();
			m_comboStartCondition.DropDownStyle = ComboBoxStyle.DropDownList;
			// This Left is provisional; it is replaced by the common control column computed at
			// the end of Init.
			m_comboStartCondition.Top = labelStartCondition.Top - 2;
			m_comboStartCondition.Left = labelStartCondition.Right + 15;
			m_comboStartCondition.Width = 150;
			// Registered before the default index is set, so the default selection at the end of
			// Init already applies the picker's visibility.
			m_comboStartCondition.SelectedIndexChanged += new System.EventHandler(OnComboStartChanged);
			m_comboStartCondition.Items.Add(Localize.GetText(m_rm, "Combo.Time.Text"));
			m_comboStartCondition.Items.Add(Localize.GetText(m_rm, "Combo.Manual.Text"));
			TabPage.Controls.Add(m_comboStartCondition);

			m_startTimePicker = new DateTimePicker();
			m_startTimePicker.Format = DateTimePickerFormat.Custom;
			// The picker shows the current culture's short date and long time patterns; storage
			// uses a separate invariant format written in Apply.
			m_startTimePicker.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
				+ " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
			m_startTimePicker.Top = labelStartCondition.Top - 2;
			m_startTimePicker.Width = 200;
			TabPage.Controls.Add(m_startTimePicker);

			TLabel labelStopCondition = new TLabel(Localize.GetText(m_rm, "Label.StopCondition.Text"), 10, labelStartCondition.Bottom + 8);
			TabPage.Controls.Add(labelStopCondition);

			m_comboStopCondition = new Obbera.UI.Controls.TComboBox();
			m_comboStopCondition.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboStopCondition.Top = labelStopCondition.Top - 2;
			m_comboStopCondition.Left = labelStopCondition.Right + 15;
			m_comboStopCondition.Width = 150;
			m_comboStopCondition.SelectedIndexChanged += new System.EventHandler(OnComboStopChanged);
			m_comboStopCondition.Items.Add(Localize.GetText(m_rm, "Combo.Time.Text"));
			m_comboStopCondition.Items.Add(Localize.GetText(m_rm, "Combo.Counts.Text"));
			m_comboStopCondition.Items.Add(Localize.GetText(m_rm, "Combo.Full.Text"));
			TabPage.Controls.Add(m_comboStopCondition);

			m_stopTimePicker = new DateTimePicker();
			m_stopTimePicker.Format = DateTimePickerFormat.Custom;
			m_stopTimePicker.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
				+ " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
			m_stopTimePicker.Top = labelStopCondition.Top - 2;
			m_stopTimePicker.Width = 200;
			// Starts hidden; OnComboStopChanged shows the stop picker, the count spinner or
			// neither, depending on the stop condition.
			m_stopTimePicker.Hide();
			TabPage.Controls.Add(m_stopTimePicker);

			m_updownCounts = new NumericUpDown();
			m_updownCounts.Top = labelStopCondition.Top - 2;
			m_updownCounts.Width = 200;
			m_updownCounts.Minimum = 1;
			m_updownCounts.Maximum = Int32.MaxValue;
			TabPage.Controls.Add(m_updownCounts);

			TLabel labelCycle= new TLabel(Localize.GetText(m_rm, "Label.Cycle.Text"), 10, labelStopCondition.Bottom + 8);
			TabPage.Controls.Add(labelCycle);

			m_updownCycle = new System.Windows.Forms.NumericUpDown();
			m_updownCycle.Top = labelCycle.Top - 2;
			m_updownCycle.Width = 150;
			m_updownCycle.Minimum = 1;
			m_updownCycle.Maximum = 3600;
			TabPage.Controls.Add(m_updownCycle);

			// X position 0 is provisional; the limits labels are moved into the third column at
			// the end of Init.
			TLabel labelCycleLimits = new TLabel(Localize.GetText(m_rm, "Label.CycleLimits.Text"), 0, labelCycle.Top);
			TabPage.Controls.Add(labelCycleLimits);

			TLabel labelGastime= new TLabel(Localize.GetText(m_rm, "Label.Gastime.Text"), 10, labelCycle.Bottom + 8);
			TabPage.Controls.Add(labelGastime);

			m_updownGastime = new System.Windows.Forms.NumericUpDown();
			m_updownGastime.Top = labelGastime.Top - 2;
			m_updownGastime.Width = 150;
			// The range 2 to 240 is the same range Apply checks again before saving.
			m_updownGastime.Minimum = 2;
			m_updownGastime.Maximum = 240;
			TabPage.Controls.Add(m_updownGastime);

			TLabel labelGastimeLimits = new TLabel(Localize.GetText(m_rm, "Label.GastimeLimits.Text"), 0, labelGastime.Top);
			TabPage.Controls.Add(labelGastimeLimits);

			TLabel labelFreshAir = new TLabel(Localize.GetText(m_rm, "Label.FreshAir.Text"), 10, labelGastime.Bottom + 8);
			TabPage.Controls.Add(labelFreshAir);

			m_updownFreshAir = new System.Windows.Forms.NumericUpDown();
			m_updownFreshAir.Top = labelFreshAir.Top - 2;
			m_updownFreshAir.Width = 150;
			m_updownFreshAir.Minimum = 5;
			m_updownFreshAir.Maximum = 1440;
			TabPage.Controls.Add(m_updownFreshAir);

			TLabel labelFreshAirLimits = new TLabel(Localize.GetText(m_rm, "Label.FreshAirLimits.Text"), 0, labelFreshAir.Top);
			TabPage.Controls.Add(labelFreshAirLimits);

			TLabel labelDilution = new TLabel(Localize.GetText(m_rm, "Label.Dilution.Text"), 10, labelFreshAir.Bottom + 8);
			TabPage.Controls.Add(labelDilution);

			m_comboDilution = new ComboBox();
			m_comboDilution.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboDilution.Top = labelDilution.Top - 2;
			m_comboDilution.Width = 150;
			// Numeric entries are saved as their number; the last, localized entry means automatic
			// and Apply saves it as 255 because its text does not parse as an integer.
			m_comboDilution.Items.Add("1");
			m_comboDilution.Items.Add("2");
			m_comboDilution.Items.Add("5");
			m_comboDilution.Items.Add("10");
			m_comboDilution.Items.Add("20");
			m_comboDilution.Items.Add("40");
			m_comboDilution.Items.Add(Localize.GetText(m_rm, "Combo.DilutionAuto.Text"));
			m_comboDilution.SelectedIndex = m_comboDilution.Items.Count-1;
			TabPage.Controls.Add(m_comboDilution);

			TLabel labelPellistor = new TLabel(Localize.GetText(m_rm, "Label.Pellistor.Text"), 10, labelDilution.Bottom + 8);
			TabPage.Controls.Add(labelPellistor);

			m_checkPellistor=new Obbera.UI.Controls.TCheckBox();
			m_checkPellistor.Top=labelPellistor.Top-2;
			m_checkPellistor.Width=100;
			TabPage.Controls.Add(m_checkPellistor);

			TLabel labelMeanValue = new TLabel(Localize.GetText(m_rm, "Label.MeanValue.Text"), 10, labelPellistor.Bottom + 8);
			TabPage.Controls.Add(labelMeanValue);

			m_checkMeanValue=new Obbera.UI.Controls.TCheckBox();
			m_checkMeanValue.Top=labelMeanValue.Top-2;
			m_checkMeanValue.Width=100;
			TabPage.Controls.Add(m_checkMeanValue);

			TLabel labelFuel = new TLabel(Localize.GetText(m_rm, "Label.Fuel.Text"), 10, labelMeanValue.Bottom + 8);
			TabPage.Controls.Add(labelFuel);

			m_comboFuel = new System.Windows.Forms.ComboBox();
			m_comboFuel.Width=150;
			m_comboFuel.DropDownStyle=ComboBoxStyle.DropDownList;
			m_comboFuel.FlatStyle=FlatStyle.System;
			m_comboFuel.Top=labelFuel.Top - 2;
			TabPage.Controls.Add(m_comboFuel);

			Config config = new Config(m_database);
			// Fuel names come from one config value separated by '$', so 'A$B$C' gives three
			// entries; only the selected index is saved, so it refers to this order.
			String strFuels = config.getValue("Fuels.Obbera350", string.Empty);
			String[] arrFuels=strFuels.Split('$');
			// Splitting an empty string still gives one empty entry, so emptiness is tested on the
			// string itself; in that case the numbers 1 to 20 are offered.
			if (strFuels.Length > 0) 
			{
				for(int i=0;i<arrFuels.Length;i++) m_comboFuel.Items.Add(arrFuels[i]);
			}
			else
			{
				//Fallback: if config is empty
				for(int i=0;i<20;i++) m_comboFuel.Items.Add((i+1).ToString());
			}
			// The list holds at least one entry on either path, so index 0 exists.
			m_comboFuel.SelectedIndex=0;

			//Platz für die vertikale Ausrichtung
			int width = labelStartCondition.Right;

			// The control column starts 10 pixels right of the widest label: label right edges of
			// 95 and 120 put the controls at 130 and the third column at 290.
			if(labelStopCondition.Right > width)
				width = labelStopCondition.Right;
			if(labelCycle.Right > width)
				width = labelCycle.Right;
			if(labelGastime.Right > width)
				width = labelGastime.Right;
			if(labelFreshAir.Right > width)
				width = labelFreshAir.Right;
			if(labelDilution.Right > width)
				width = labelDilution.Right;
			if(labelPellistor.Right > width)
				width = labelPellistor.Right;
			if(labelMeanValue.Right > width)
				width = labelMeanValue.Right;
			if(labelFuel.Right > width)
				width = labelFuel.Right;

			width += 10;

			m_comboStartCondition.Left = width;
			m_comboStopCondition.Left = width;
			m_updownCycle.Left = width;
			m_updownGastime.Left = width;
			m_updownFreshAir.Left = width;
			m_comboDilution.Left = width;
			m_checkPellistor.Left = width;
			m_checkMeanValue.Left= width;
			m_comboFuel.Left= width;

			// The third column holds the time pickers, the count spinner and the limits labels,
			// 160 pixels right of the control column.
			width += 160;//Platz für die Kombos bzw. Spinner bzw. Zeitpunkt
			m_startTimePicker.Left = width;
			m_stopTimePicker.Left = width;
			m_updownCounts.Left = width;
			labelCycleLimits.Left = width;
			labelGastimeLimits.Left = width;
			labelFreshAirLimits.Left = width;

			//Default-Werte
			m_comboStartCondition.SelectedIndex = 0;
			// Setting index 0 fires OnComboStopChanged, which shows the stop picker and hides the
			// count spinner.
			m_comboStopCondition.SelectedIndex = 0;
			

			// Dirty tracking is wired only after the defaults are set, so building the page does
			// not raise OnDirty; later changes, including those made by FillFromXML, do.
			m_comboStartCondition.SelectedIndexChanged += new System.EventHandler(OnTextChanged);
			m_comboStopCondition.SelectedIndexChanged += new System.EventHandler(OnTextChanged);
			m_startTimePicker.ValueChanged += new System.EventHandler(OnTextChanged);
			m_stopTimePicker.ValueChanged += new System.EventHandler(OnTextChanged);
			m_updownCounts.ValueChanged += new System.EventHandler(OnTextChanged);
			m_updownGastime.ValueChanged += new System.EventHandler(OnTextChanged);

			m_updownCycle.ValueChanged += new System.EventHandler(OnTextChanged);
			// A cycle change also re-evaluates whether mean value may be chosen.
			m_updownCycle.ValueChanged += new System.EventHandler(OnMeanValueAllowed);
			m_updownFreshAir.ValueChanged += new System.EventHandler(OnTextChanged);
			m_comboDilution.SelectedIndexChanged += new System.EventHandler(OnTextChanged);
			m_checkPellistor.CheckedChanged += new System.EventHandler(OnTextChanged);
			m_checkMeanValue.CheckedChanged += new System.EventHandler(OnTextChanged);
			m_comboFuel.SelectedIndexChanged+= new System.EventHandler(OnTextChanged);
		}

		private void OnTextChanged(object sender, System.EventArgs e)
		{
			OnDirty();
		}

		public override void SetMeasureType(string strMeasureType)
		{
			m_strMeasureType = strMeasureType;

			Config config = new Config(m_database);
			//Prüfen, wieviele Maßarten augelegt sind
			String strCount = config.getValueMachine("UserMeasType.NextNumber", "10000");
			int iCount = System.Convert.ToInt32(strCount);

			// Slots run from 10000 up to NextNumber minus one; with the default NextNumber of
			// 10000 none are checked and the controls keep what they show.
			for (int i = 10000;i < iCount;i++)
			{
				String strMeasType = config.getValueMachine("UserMeasType." + i, String.Empty);
				if (strMeasType == strMeasureType)
				{
					//Maßart gefunden
					String strXML = config.getValueLongMachine("UserMeasPgm.350." + i, String.Empty);
					FillFromXML(strMeasType, strXML);
					break;
				}
			}//for
		}

		void FillFromXML(string strMeasureType, string strXML)
		{	
			// Fallback values kept when the XML is empty, a tag is missing or its text fails to
			// parse.
			int iStart = 0;
			int iStop = 0;

			DateTime startTime = DateTime.Now;
			DateTime stopTime = DateTime.Now;
			int Cycle = 1;
			int GasTime = 60;
			int FreshAir = 5;
			int Counts = 100;
			int Dilution = 1;
			bool MeanValue = false;
			bool Pellistor = false;
			int Fuel=0;

			// The controls get the defaults first, so a stored value later rejected by a control's
			// range leaves the default rather than the previous measure type's value.
			m_updownCycle.Value = Cycle;
			m_updownCounts.Value = Counts;
			m_updownGastime.Value = GasTime;
			m_updownFreshAir.Value = FreshAir;

			string strLastTag = string.Empty;
			if(strXML.Length > 0)
			{
				StringReader stringReader = new StringReader(strXML);
				XmlTextReader reader = new XmlTextReader(stringReader);
				// With no resolver set, the reader fetches no external DTDs or entities referenced
				// by the stored XML.
				reader.XmlResolver = null;
				while(reader.Read())
				{
					switch(reader.NodeType)
					{
						case XmlNodeType.Element: // The node is an Element.
							// Clearing at each start tag makes an empty element yield an empty
							// string, which fails to parse and keeps the default.
							strLastTag = string.Empty;//No Text value
							break;

						case XmlNodeType.EndElement:
							if(reader.Name.Equals("StartTime"))
							{
								try
								{
									// Times are parsed with the invariant culture used by Apply
									// when writing them; a parse failure keeps DateTime.Now.
									startTime = System.DateTime.Parse(strLastTag,System.Globalization.DateTimeFormatInfo.InvariantInfo);
								}
								catch{}
								strLastTag = string.Empty;
							}
                            else if (reader.Name.Equals("StopTime"))
                            {
                                try
                                {
                                    stopTime = System.DateTime.Parse(strLastTag, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                                }
                                catch { }
                                strLastTag = string.Empty;
                            }
							else if(reader.Name.Equals("StartCondition"))
							{
								try
								{
									iStart = System.Convert.ToInt32(strLastTag);
								}
								catch{}
								strLastTag = string.Empty;
							}
							else if(reader.Name.Equals("StopCondition"))
							{
								try
								{
									iStop = System.Convert.ToInt32(strLastTag);
								}
								catch{}
								strLastTag = string.Empty;
							}
							else if(reader.Name.Equals("Cycle"))
							{
								try
								{
									Cycle = System.Convert.ToInt32(strLastTag);
								}
								catch{}
								strLastTag = string.Empty;
							}
							else if(reader.Name.Equals("Gastime"))
							{
								try
								{
									GasTime = System.Convert.ToInt32(strLastTag);
								}
								catch{}
								strLastTag = string.Empty;
							}
							else if(reader.Name.Equals("FreshAir"))
							{
								try
								{
									FreshAir = System.Convert.ToInt32(strLastTag);
								}
								catch{}
								strLastTag = string.Empty;
							}
							else if(reader.Name.Equals("Counts"))
							{
								try
								{
									Counts = System.Convert.ToInt32(strLastTag);
								}
								catch{}
								strLastTag = string.Empty;
							}
                            else if (reader.Name.Equals("Fuel"))
                            {
                                try
                                {
                                    Fuel = System.Convert.ToInt32(strLastTag);
                                }
                                catch { }
                                strLastTag = string.Empty;
                            }
							else if(reader.Name.Equals("Dilution"))
							{
								try
								{
									Dilution = System.Convert.ToInt32(strLastTag);
								}
								catch{}
								strLastTag = string.Empty;
							}
							else if(reader.Name.Equals("Pellistor"))
							{
								// The flags are true only for the exact text 1, which is what
								// Apply writes for a checked box.
								Pellistor = strLastTag=="1";
								strLastTag = string.Empty;
							}
							else if(reader.Name.Equals("MeanValue"))
							{
								MeanValue = strLastTag=="1";
								strLastTag = string.Empty;
							}
							break;
						case XmlNodeType.Text:
							strLastTag = reader.Value;
							break;
					} //switch
				}//while
				reader.Close();
				stringReader.Close();
			}	//if
		
			// A start time not in the future is replaced by one ten minutes ahead, pushed to the
			// next minute: at 12:00:15 it becomes 12:10:15 and then 12:11:00; at exactly zero
			// seconds a full 60 seconds are added.
			if(startTime <= System.DateTime.Now)
			{
				startTime = System.DateTime.Now.AddMinutes(10);
				startTime = startTime.AddSeconds(60-startTime.Second); //auf volle Minute

			}
			// The stop time is kept at least ten minutes after the start: start 12:11 with a
			// stored stop of 12:15 gives 12:21.
			System.DateTime stopTimeEarlier = startTime.AddMinutes(10);
			if(stopTime < stopTimeEarlier)
			{
				stopTime = stopTimeEarlier;
			}
		
			m_startTimePicker.Value = startTime;
			m_stopTimePicker.Value = stopTime;
			// Setting the indexes fires the combo handlers, which show or hide the pickers and the
			// count spinner to match.
			m_comboStartCondition.SelectedIndex = iStart;
			m_comboStopCondition.SelectedIndex = iStop;

			// Each assignment is guarded because a value outside the control's Minimum and
			// Maximum, or a fuel index past the list, throws; the control then keeps the default
			// set above.
			try
			{
				m_updownCycle.Value = Cycle;
			}catch{}
			try
			{
				m_updownCounts.Value = Counts;
			}catch{}
			try
			{
				m_updownGastime.Value = GasTime;
			}catch{}
			try
			{
				m_updownFreshAir.Value = FreshAir;
			}catch{}
			try
			{
				m_comboFuel.SelectedIndex = Fuel;
			}catch{}

			// 255 is the stored code for automatic dilution and selects the last entry; any other
			// number selects the entry with that text.
			if(Dilution==255)
				m_comboDilution.SelectedIndex = m_comboDilution.Items.Count-1;
			else
				m_comboDilution.Text=Dilution.ToString();
			m_checkPellistor.Checked=Pellistor;
			m_checkMeanValue.Checked=MeanValue;

			// Called directly because a cycle equal to the value already shown raises no
			// ValueChanged event, so the mean value checkbox would otherwise not be re-evaluated.
			OnMeanValueAllowed(this, System.EventArgs.Empty);
		}

		public override bool Apply()
		{
			// When the base-class Selected flag is false, nothing is validated or stored and
			// success is returned.
			if(!Selected) 
				return true;

			//Prüfung: Gasmesslaufzeit muss zwischen 2 und 240 liegen
			int iGastime = (int)m_updownGastime.Value;
			int iCycle = (int)m_updownCycle.Value;
			if(iGastime<2 || iGastime>240)
			{
				UI.Errors.Error.showError(m_rm,17024);
				return false;
			}
			// The cycle must stay below 60 times the gas time: a gas time of 2 allows cycles up to
			// 119 and rejects 120.
			if(iCycle>=(60*iGastime))
			{
				//Fehler: Gasmesslaufzeit muss höher als Messzyklus sein
				UI.Errors.Error.showError(m_rm,17034);
				return false;
			}

			// Index 0 is the time option in both combos; the order of the two times is checked
			// only when both start and stop are timed.
			if(m_comboStartCondition.SelectedIndex == 0 && 
				m_comboStopCondition.SelectedIndex == 0)
			{
				if(m_stopTimePicker.Value <= m_startTimePicker.Value)
				{
					//Fehler: Zeitraum zu klein
					UI.Errors.Error.showError(m_rm, 17025);
					return false;
				}
			}
			
			StringWriter stringWriter = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(stringWriter);
			writer.Formatting = Formatting.Indented;

			writer.WriteStartDocument();
			writer.WriteStartElement("LoggerProgramme");
			writer.WriteElementString("StartCondition",m_comboStartCondition.SelectedIndex.ToString());
			writer.WriteElementString("StopCondition",m_comboStopCondition.SelectedIndex.ToString());
			// The G format with the invariant culture gives a fixed month/day/year 24-hour form
			// that FillFromXML parses with the same culture, whatever the user's locale.
			writer.WriteElementString("StartTime",m_startTimePicker.Value.ToString("G",DateTimeFormatInfo.InvariantInfo));
			writer.WriteElementString("StopTime",m_stopTimePicker.Value.ToString("G",DateTimeFormatInfo.InvariantInfo));
			writer.WriteElementString("Cycle",m_updownCycle.Value.ToString());
			writer.WriteElementString("Gastime",m_updownGastime.Value.ToString());
			writer.WriteElementString("FreshAir",m_updownFreshAir.Value.ToString());
			writer.WriteElementString("Counts",m_updownCounts.Value.ToString());

			writer.WriteElementString("Fuel",m_comboFuel.SelectedIndex.ToString());

			// The automatic entry's localized text does not parse as an integer, so the caught
			// exception leaves 255.
			int dilution = 255;//Automatik
            try
            {
                dilution = System.Convert.ToInt32(m_comboDilution.Text);
            }
            catch { };
			writer.WriteElementString("Dilution",dilution.ToString());
			writer.WriteElementString("Pellistor",m_checkPellistor.Checked?"1":"0");
			writer.WriteElementString("MeanValue",m_checkMeanValue.Checked?"1":"0");
			writer.WriteEndElement();
			writer.WriteEndDocument();				
			writer.Close();

			Config config = new Config(m_database);
			//Prüfen, wieviele Maßarten augelegt sind
			String strCount = config.getValueMachine("UserMeasType.NextNumber", "10000");
			int iCount = System.Convert.ToInt32(strCount);

			// If no slot name matches, the XML built above is dropped while Apply still returns
			// true.
			for (int i = 10000;i < iCount;i++)
			{
				String strMeasType = config.getValueMachine("UserMeasType." + i, String.Empty);
				if (strMeasType == m_strMeasureType)
				{
					//Maßart gefunden
					config.setValueLongMachine("UserMeasPgm.350." + i, stringWriter.ToString());
					break;
				}
			}//for
			return true;
		}

		private void OnComboStartChanged(object sender, System.EventArgs e)
		{
			// Index 0 (time) shows the start picker and index 1 (manual) hides it.
			switch((int)m_comboStartCondition.SelectedIndex)
			{
				case 0: //Time
					m_startTimePicker.Show();
					break;
				case 1:
					m_startTimePicker.Hide();
					break;
			}

		}

		private void OnComboStopChanged(object sender, System.EventArgs e)
		{
			// Stop index 0 shows the time picker, 1 the count spinner and 2 neither.
			switch((int)m_comboStopCondition.SelectedIndex)
			{
				case 0: //Time
					m_stopTimePicker.Show();
					m_updownCounts.Hide();
					break;
				case 1:
					m_stopTimePicker.Hide();
					m_updownCounts.Show();
					break;
				case 2:
					m_stopTimePicker.Hide();
					m_updownCounts.Hide();
					break;
			}

		}

		/// <summary>
		///Mittelwert nur erlaubt, wenn Messzyklus mindestens 3s
		/// </summary>
		private void OnMeanValueAllowed(object sender, System.EventArgs e)
		{
			// Unchecking as well as disabling means a cycle below 3 is saved with MeanValue 0, and
			// FillFromXML clears a stored 1 for such a cycle.
			int iCycle = (int)m_updownCycle.Value;
			if(iCycle>=3)
			{
				m_checkMeanValue.Enabled=true;
				
			}
			else
			{
				
				m_checkMeanValue.Enabled=false;
				m_checkMeanValue.Checked=false;
			}
		}


	}//class TabLogger350
}
