/*
 * Builds a settings tab where the user turns instrument types on and off and picks a connection
 * for three of them, then writes the choices back to the database. Init reads a fresh Config and
 * creates the controls top to bottom, each placed just below the previous one, so the Init helpers
 * must run in the order Init calls them. Every checkbox and radio button reports changes to
 * OnTextChanged, which updates which radios are enabled and marks the page dirty. Apply writes to
 * a new Config only when the page is dirty and then reports that a restart is required.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using DalmeRex;
using Obbera.UI;

namespace Obbera.Modul.Service
{
	/// <summary>
	/// Summary description for TabPageInstruments.
	/// </summary>
	internal class TabPageInstruments : TabPageConfigure
	{	
		/// <summary>
		/// Handed to each new Config, so Init and Apply each work on their own Config over the same
		/// database.
		/// </summary>
		Database			m_database;
		ResourceManager		m_rm;
		/// <summary>
		/// Set by any control change after Init and cleared by Apply; it decides whether Apply
		/// writes anything.
		/// </summary>
		bool				m_bDirty;

		Obbera.UI.Controls.TCheckBox				m_checkObbera312;
		Obbera.UI.Controls.TCheckBox				m_checkObbera314;
		Obbera.UI.Controls.TCheckBox				m_checkObbera320;
		Obbera.UI.Controls.TCheckBox				m_checkObbera324;
		Obbera.UI.Controls.TCheckBox				m_checkObbera330;
        Obbera.UI.Controls.TCheckBox             m_checkObbera330_380;

        Obbera.UI.Controls.TRadioButton			m_radioUSB330;
		Obbera.UI.Controls.TRadioButton			m_radioUSB320;
		Obbera.UI.Controls.TRadioButton			m_radioUSB324;
		Obbera.UI.Controls.TRadioButton			m_radioIrDA330;
		Obbera.UI.Controls.TRadioButton			m_radioBluetooth320;
		Obbera.UI.Controls.TRadioButton			m_radioBluetooth330;
		Obbera.UI.Controls.TRadioButton			m_radioBluetooth324;
		/// <summary>
		/// Each panel groups one instrument's checkbox and its radios, and its Top and Height let
		/// the next block be placed below it.
		/// </summary>
		System.Windows.Forms.Panel					m_panel320;
		System.Windows.Forms.Panel					m_panel324;
		System.Windows.Forms.Panel					m_panel330;

		/// <summary>
		/// Placed by OnResize rather than by the layout chain, so it stays near the bottom edge of
		/// the tab.
		/// </summary>
		Obbera.UI.Controls.TInfoBox				m_infoNextStart;

		// -----------------------------------------------------
        // constructor
        // -----------------------------------------------------

        public TabPageInstruments(ResourceManager rm, Database database)
		{
			m_bDirty = false;
			
			m_rm = rm;
			m_database = database;

			// Only the tab caption is set here; the controls are created later by Init.
			Text = Localize.GetText(m_rm, "Tab.Instruments.Text");
		}

		// -----------------------------------------------------
        // Init
        // -----------------------------------------------------

        public override void Init()
		{
			// One Config serves all the Init helpers, so every control starts from the same stored
			// values.
			Config config = new Config(m_database);

			// The 312 checkbox sits at a fixed Top of 10 and anchors the chain; each later helper
			// takes the control above it and uses its Bottom.
			InitObbera312(config);

			InitObbera314(config, m_checkObbera312);
			
			InitObbera320(config, m_checkObbera314);
			
			// The 320 and 324 panels are added here because their Init methods do not add them,
			// whereas InitObbera330 adds its own panel.
			TabPage.Controls.Add(m_panel320);
			InitObbera324(config, m_panel320);

			TabPage.Controls.Add(m_panel324);
            InitObbera330(config, m_panel324);

            // The 330_380 checkbox is always created so Apply can read it, but it is shown only
            // when the check below allows it.
            InitObbera380_380(config, m_panel330);

            // The info box is positioned under the last visible control, though OnResize moves it
            // straight away.
            if (config.IsObbera330_380_Allowed)
            {
                TabPage.Controls.Add(m_checkObbera330_380);
                InitInfoBox(m_checkObbera330_380);
            }
            else
            {
                InitInfoBox(m_panel330);
            }

            // Calling OnResize once by hand places the info box before the first real resize
            // event.
            TabPage.Resize += new EventHandler(OnResize);
			
			OnResize(this, EventArgs.Empty);
		}

        private void InitObbera380_380(Config config, Control checkBoxBefore)
        {
            m_checkObbera330_380 = new Obbera.UI.Controls.TCheckBox();
            m_checkObbera330_380.Left = 10;
            // Sits 2 pixels below the control passed in, which Init passes as the 330 panel.
            m_checkObbera330_380.Top = checkBoxBefore.Bottom + 2;
            m_checkObbera330_380.Width = 200;
            m_checkObbera330_380.Checked = config.IsObbera330_380;
            m_checkObbera330_380.Text = Localize.GetText(m_rm, "Label.Obbera330380.Text");
            // The handler is attached after Checked is set, so loading the stored value does not
            // mark the page dirty.
            m_checkObbera330_380.CheckedChanged += new EventHandler(OnTextChanged);
        }

        private void InitInfoBox(System.Windows.Forms.Control checkBoxBefore)
        {
            m_infoNextStart = new Obbera.UI.Controls.TInfoBox();
            m_infoNextStart.Text = Localize.GetText(m_rm, "Info.SupportedInstruments.Text");
            m_infoNextStart.Left = 10;
            // This Top is overwritten at once by the OnResize call at the end of Init.
            m_infoNextStart.Top = checkBoxBefore.Bottom + 25;
            m_infoNextStart.Height = 80;
            TabPage.Controls.Add(m_infoNextStart);
        }

		// -----------------------------------------------------
        // InitObbera330
        // -----------------------------------------------------

        private void InitObbera330(Config config, Control checkBoxBefore)
		{
			m_panel330 = new System.Windows.Forms.Panel();
			// The panel starts at the previous panel's Bottom with no gap; its own controls start
			// 2 pixels down inside it.
			m_panel330.Top = checkBoxBefore.Bottom;
			m_panel330.BackColor = System.Drawing.Color.Transparent;

			m_checkObbera330 = new Obbera.UI.Controls.TCheckBox();
			m_checkObbera330.Left = 10;
			m_checkObbera330.Top = 2;
			m_checkObbera330.Width = 200;
			m_checkObbera330.Checked = config.IsObbera330;
			m_checkObbera330.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkObbera330.Text = Localize.GetText(m_rm, "Label.Obbera330.Text");
			m_panel330.Controls.Add(m_checkObbera330);		


			m_radioUSB330 = new Obbera.UI.Controls.TRadioButton();
			m_radioUSB330.Left = 30;
			m_radioUSB330.Top = m_checkObbera330.Bottom + 2;
			m_radioUSB330.Width = 200;
			m_radioUSB330.Text = Localize.GetText(m_rm, "Label.USB.Text");
			m_panel330.Controls.Add(m_radioUSB330);		
			

			m_radioIrDA330 = new Obbera.UI.Controls.TRadioButton();
			m_radioIrDA330.Left = 30;
			m_radioIrDA330.Top = m_radioUSB330.Bottom + 2;
			m_radioIrDA330.Width = 200;
			m_radioIrDA330.Text = Localize.GetText(m_rm, "Label.IrDA.Text");
			m_panel330.Controls.Add(m_radioIrDA330);		
			

			m_radioBluetooth330 = new Obbera.UI.Controls.TRadioButton();
			m_radioBluetooth330.Left = 30;		
			m_radioBluetooth330.Top = m_radioIrDA330.Bottom + 2;
			m_radioBluetooth330.Width = 200;
			m_radioBluetooth330.Text = Localize.GetText(m_rm, "Label.Bluetooth.Text");
			m_panel330.Controls.Add(m_radioBluetooth330);		

			
			// A missing entry falls back to "0", so USB is chosen by default; text that is not a
			// number makes Convert.ToInt32 throw.
			int nConnectionType = Convert.ToInt32(config.getValue("Obbera330.Connection", "0"));
			// Only the low byte selects the radio: a stored 258 (0x102) gives 2 and picks
			// Bluetooth, and any low byte other than 0, 1 or 2 leaves no radio checked.
			switch (nConnectionType & 0xff)
			{
				case 0: m_radioUSB330.Checked = true; break;
				case 1: m_radioIrDA330.Checked = true; break;
				case 2: m_radioBluetooth330.Checked = true; break;
			}

			// Handlers are attached only after the stored choice is applied, so that initial check
			// does not set the dirty flag.
			m_radioUSB330.CheckedChanged += new EventHandler(OnTextChanged);
			m_radioIrDA330.CheckedChanged += new EventHandler(OnTextChanged);
			m_radioBluetooth330.CheckedChanged += new EventHandler(OnTextChanged);

			TabPage.Controls.Add(m_panel330);
		}

		// -----------------------------------------------------
        // InitObbera324
        // -----------------------------------------------------

        private void InitObbera324(Config config, Control checkBoxBefore)
		{
			m_panel324 = new System.Windows.Forms.Panel();
			m_panel324.Top = checkBoxBefore.Bottom;
			m_panel324.BackColor = System.Drawing.Color.Transparent;

			m_checkObbera324 = new Obbera.UI.Controls.TCheckBox();
			m_checkObbera324.Left = 10;
			m_checkObbera324.Top = 2;
			m_checkObbera324.Width = 200;
			m_checkObbera324.Checked = config.IsObbera324;
			m_checkObbera324.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkObbera324.Text = Localize.GetText(m_rm, "Label.Obbera324.Text");

			m_radioUSB324 = new Obbera.UI.Controls.TRadioButton();
			m_radioUSB324.Left = 30;
			m_radioUSB324.Top = m_checkObbera320.Bottom + 2;
			m_radioUSB324.Width = 200;
			m_radioUSB324.Text = Localize.GetText(m_rm, "Label.USB.Text");
			
			
			m_radioBluetooth324 = new Obbera.UI.Controls.TRadioButton();
			m_radioBluetooth324.Left = 30;
			m_radioBluetooth324.Top = m_radioUSB320.Bottom + 2;
			m_radioBluetooth324.Width = 200;
			m_radioBluetooth324.Text = Localize.GetText(m_rm, "Label.Bluetooth.Text");
			
			// The panel is made just tall enough to end at the Bluetooth radio's Bottom, which
			// decides where the 330 panel begins.
			m_panel324.Height = m_radioBluetooth324.Bottom;

			// The 324 connection comes from a typed Connection324 value instead of a numeric
			// entry; a type other than USB or Bluetooth leaves both radios unchecked.
			Obbera350Connection conn324 = config.Connection324;
			switch (conn324.Type)
			{				
				case Obbera350ConnectionType.USB: m_radioUSB324.Checked = true; break;
				case Obbera350ConnectionType.Bluetooth: m_radioBluetooth324.Checked = true; break;
			}

			m_radioUSB324.CheckedChanged += new EventHandler(OnTextChanged);			
			m_radioBluetooth324.CheckedChanged += new EventHandler(OnTextChanged);			

			m_panel324.Controls.Add(m_checkObbera324);
			m_panel324.Controls.Add(m_radioUSB324);
			m_panel324.Controls.Add(m_radioBluetooth324);
		}

		// -----------------------------------------------------
        // InitObbera320
        // -----------------------------------------------------

        private void InitObbera320(Config config, Control checkBoxBefore)
		{			
			m_panel320 = new System.Windows.Forms.Panel();
			m_panel320.Top = checkBoxBefore.Bottom;
			m_panel320.BackColor = System.Drawing.Color.Transparent;

			// A stored 1 has no case in the switch below, so it leaves both 320 radios unchecked.
			int nConnectionType = Convert.ToInt32(config.getValue("Obbera320.Connection", "0"));

			m_checkObbera320 = new Obbera.UI.Controls.TCheckBox();
			m_checkObbera320.Left = 10;
			m_checkObbera320.Top = 2;
			m_checkObbera320.Width = 200;
			m_checkObbera320.Checked = config.IsObbera320;
			m_checkObbera320.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkObbera320.Text = Localize.GetText(m_rm, "Label.Obbera320.Text");

			m_radioUSB320 = new Obbera.UI.Controls.TRadioButton();
			m_radioUSB320.Left = 30;
			m_radioUSB320.Top = m_checkObbera320.Bottom + 2;
			m_radioUSB320.Width = 200;
			m_radioUSB320.Text = Localize.GetText(m_rm, "Label.USB.Text");
			
			
			m_radioBluetooth320 = new Obbera.UI.Controls.TRadioButton();
			m_radioBluetooth320.Left = 30;
			m_radioBluetooth320.Top = m_radioUSB320.Bottom + 2;
			m_radioBluetooth320.Width = 200;
			m_radioBluetooth320.Text = Localize.GetText(m_rm, "Label.Bluetooth.Text");
			
			m_panel320.Height = m_radioBluetooth320.Bottom;

			// The raw value is compared without the low-byte mask used for 330, so a value such as
			// 258 matches neither case.
			switch (nConnectionType)
			{
				case 0: m_radioUSB320.Checked = true; break;
				case 2: m_radioBluetooth320.Checked = true; break;
			}

			m_radioUSB320.CheckedChanged += new EventHandler(OnTextChanged);			
			m_radioBluetooth320.CheckedChanged += new EventHandler(OnTextChanged);			
			
			m_panel320.Controls.Add(m_checkObbera320);
			m_panel320.Controls.Add(m_radioUSB320);
			m_panel320.Controls.Add(m_radioBluetooth320);
		}

		// -----------------------------------------------------
		// InitObbera314
		// -----------------------------------------------------

		private void InitObbera314(Config config, Control checkBoxBefore)
		{
			m_checkObbera314 = new Obbera.UI.Controls.TCheckBox();
			m_checkObbera314.Left = 10;
			// The 312 checkbox is at Top 10, so this one starts 2 pixels below that checkbox's
			// Bottom.
			m_checkObbera314.Top = checkBoxBefore.Bottom + 2;
			m_checkObbera314.Width = 200;
			m_checkObbera314.Checked = config.IsObbera314;
			m_checkObbera314.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkObbera314.Text = Localize.GetText(m_rm, "Label.Obbera314.Text");
			TabPage.Controls.Add(m_checkObbera314);
		}

		// -----------------------------------------------------
        // InitObbera312
        // -----------------------------------------------------

        private void InitObbera312(Config config)
		{
			m_checkObbera312 = new Obbera.UI.Controls.TCheckBox();
			m_checkObbera312.Left = 10;
			m_checkObbera312.Top = 10;
			m_checkObbera312.Width = 200;
			m_checkObbera312.Checked = config.IsObbera312;
			m_checkObbera312.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkObbera312.Text = Localize.GetText(m_rm, "Label.Obbera312.Text");
			TabPage.Controls.Add(m_checkObbera312);
		}

		// -----------------------------------------------------
        // OnResize
        // -----------------------------------------------------

        void OnResize(object sender, EventArgs e)
		{
			// Keeps the 80-pixel-high box 10 pixels above the bottom edge: for a 400-pixel tab,
			// Top is 310 and the box ends at 390.
			m_infoNextStart.Top = TabPage.Height - 90;
			// With Left at 10, this leaves a 14-pixel margin on the right.
			m_infoNextStart.Width = TabPage.Width - 24;
		}

		// -----------------------------------------------------
        // OnTextChanged
        // -----------------------------------------------------

        void OnTextChanged(object sender, EventArgs e)
		{

			// Each radio group is enabled only while its instrument's checkbox is ticked; this
			// runs on every change, not at Init.
			m_radioUSB330.Enabled = m_checkObbera330.Checked;
			m_radioIrDA330.Enabled = m_checkObbera330.Checked;
			m_radioBluetooth330.Enabled = m_checkObbera330.Checked;

			m_radioUSB320.Enabled = m_checkObbera320.Checked;
			m_radioBluetooth320.Enabled = m_checkObbera320.Checked;

			m_radioUSB324.Enabled = m_checkObbera324.Checked;
			m_radioBluetooth324.Enabled = m_checkObbera324.Checked;

			// Any change counts, even one undone later, so Apply writes everything once the flag
			// is set.
			m_bDirty = true;
			OnDirty();
		}

        // -----------------------------------------------------
        // Apply
        // -----------------------------------------------------

        public override ApplyResult Apply()
		{
			// A clean page writes nothing and reports OK, so the database is not touched.
			if (m_bDirty)
			{
				Config config = new Config(m_database);
				
				config.IsObbera312 = m_checkObbera312.Checked;
				config.IsObbera314 = m_checkObbera314.Checked;
                // The 330_380 value is saved whether or not its checkbox was shown.
                config.IsObbera330_380 = m_checkObbera330_380.Checked;

				Apply320(config);
				
				Apply324(config);
				
				Apply330(config);

				m_bDirty = false;
				// Clearing the flag first makes a second Apply without new changes return OK.
				return ApplyResult.RestartRequired;
			}

			return ApplyResult.OK;
		}

		// -----------------------------------------------------
        // Apply324
        // -----------------------------------------------------

        private void Apply324(Config config)
		{
			config.IsObbera324 = m_checkObbera324.Checked;

			// The connection is read, changed and assigned back, so the Connection324 setter
			// receives the new type.
			Obbera350Connection conn324 = config.Connection324;
			if (m_radioBluetooth324.Checked)
			{				
				conn324.Type = Obbera350ConnectionType.Bluetooth;
			}
			else
			{
				// Any state other than Bluetooth is saved as USB, including when neither radio is
				// checked.
				conn324.Type = Obbera350ConnectionType.USB;
			}

			config.Connection324 = conn324;
		}

		// -----------------------------------------------------
        // Apply330
        // -----------------------------------------------------

        private void Apply330(Config config)
		{
			config.IsObbera330 = m_checkObbera330.Checked;

			// Starts at 0, so if no radio is checked USB is stored.
			int nConnectionType = 0;
			
			if (m_radioUSB330.Checked)
				nConnectionType = 0;

			if (m_radioIrDA330.Checked)
				nConnectionType = 1;

			// The checks run in order, so if several radios were checked the last one wins, and
			// Bluetooth is stored as 2.
			if (m_radioBluetooth330.Checked)
				nConnectionType = 2;		

			// Saves only the values 0 to 2, which pass the low-byte mask in InitObbera330
			// unchanged.
			config.setValue("Obbera330.Connection", nConnectionType.ToString());
		}


		// -----------------------------------------------------
        // Apply320
        // -----------------------------------------------------

        private void Apply320(Config config)
		{
			config.IsObbera320 = m_checkObbera320.Checked;

			// Only Bluetooth is saved as non-zero (2), which matches the two cases InitObbera320
			// reads back.
			int nConnectionType = 0;
			if (m_radioBluetooth320.Checked)
				nConnectionType = 2;
			
			config.setValue("Obbera320.Connection", nConnectionType.ToString());			
		}

	}
}
