/*
 * Builds the program settings tab, loads its checkbox and radio states from Config, and writes
 * them back when applied. Init creates every control but adds only those for the current program
 * type. SERVICE shows task management and PDA, PROTOCOL shows data sheet and the Online 350 box,
 * and both show the folder radio pair only while Config reports no folder. Any CheckedChanged
 * marks the page dirty through OnDirty, and Apply then saves all five values and asks for a
 * restart. Init must run before OnResize or Apply, since both use the controls it creates.
 */
using System;
using System.Resources;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Service
{
	internal class TabPageProgConfig : TabPageConfigure
	{
		Database m_database;
		ResourceManager m_rm;
		ProgramType m_programType;
		/// <summary>
		/// Set by any control change and cleared by Init and by a dirty Apply; Apply saves nothing
		/// while it is false.
		/// </summary>
		bool m_bDirty;

		TRadioButton m_radioFolder;
		TRadioButton m_radioNoFolder;
		TCheckBox m_checkTaskManagement;
		TCheckBox m_checkPDA;
		TCheckBox m_checkDataSheet;
        TCheckBox m_checkOnline350FeshAir;
		TInfoBox m_infoBox;

		public TabPageProgConfig(ResourceManager rm, Database database, ProgramType programType)
		{
			m_bDirty = false;

			m_rm = rm;
			m_database = database;
			m_programType = programType;

			Text = Localize.GetText(m_rm, "Tab.Program.Text");
		}

		public override void Init()
		{
			m_radioFolder = new TRadioButton();
			m_radioFolder.Left = 10;
			m_radioFolder.Top = 10;
			m_radioFolder.AutoSize = true;
			m_radioFolder.CheckedChanged += new EventHandler(this.OnRadioButtonClicked);
			// SERVICE gets the customers wording, and every other type gets the folders wording,
			// for the same HasFolder setting.
			m_radioFolder.Text = Localize.GetText(m_rm, m_programType == ProgramType.SERVICE ? "Radio.HasCustomers.Text" : "Radio.HasFolders.Text");

			m_radioNoFolder = new TRadioButton();
			m_radioNoFolder.Left = 10;
			m_radioNoFolder.Top = m_radioFolder.Bottom+8;
			m_radioNoFolder.AutoSize = true;
			m_radioNoFolder.CheckedChanged += new EventHandler(this.OnRadioButtonClicked);
			m_radioNoFolder.Text = Localize.GetText(m_rm, "Radio.HasNoFolders.Text");

			m_checkPDA = new TCheckBox();
			m_checkPDA.Left = 10;
			m_checkPDA.Top = m_radioNoFolder.Bottom+12;
			m_checkPDA.AutoSize = true;			
			m_checkPDA.Text = Localize.GetText(m_rm, "Label.PDA.Text");
			m_checkPDA.CheckedChanged += new EventHandler(this.OnRadioButtonClicked);

			m_checkTaskManagement = new TCheckBox();
			m_checkTaskManagement.Left = 10;
			m_checkTaskManagement.Top = m_checkPDA.Bottom+12;
			m_checkTaskManagement.AutoSize = true;			
			m_checkTaskManagement.Text = Localize.GetText(m_rm, "Label.TaskManagement.Text");
			m_checkTaskManagement.CheckedChanged += new EventHandler(this.OnRadioButtonClicked);
			// Registered after the dirty handler, so a PDA change first marks the page dirty and
			// then drives the task management box.
			m_checkPDA.CheckedChanged += new EventHandler(this.OnCheckPDAChanged);

			// Data Sheet
			m_checkDataSheet = new TCheckBox();
			m_checkDataSheet.AutoSize = true;
			m_checkDataSheet.Left = 10;
			// Sits at the same height as the PDA box; the two are never on the tab together,
			// because SERVICE and PROTOCOL add disjoint sets.
			m_checkDataSheet.Top = m_radioNoFolder.Bottom + 12;
			m_checkDataSheet.Text = Localize.GetText(m_rm, "Label.UseDataSheet.Text");
			m_checkDataSheet.CheckedChanged += new EventHandler(this.OnRadioButtonClicked);

            // Online 350
            m_checkOnline350FeshAir = new TCheckBox();
            m_checkOnline350FeshAir.AutoSize = true;
            m_checkOnline350FeshAir.Left = 10;
            m_checkOnline350FeshAir.Top = m_checkDataSheet.Bottom + 12;
            m_checkOnline350FeshAir.Text = Localize.GetText(m_rm, "Label.Online350FreshAir.Text");
            m_checkOnline350FeshAir.CheckedChanged += new EventHandler(this.OnRadioButtonClicked);

			var config = new Config(m_database);
			if (config.HasFolder)
				m_radioFolder.Checked = true;
			else
				m_radioNoFolder.Checked = true;

			switch (m_programType)
			{
			case ProgramType.SERVICE:
				// Once folders are on, the radios are not added, so the choice cannot be changed
				// back here; the remaining boxes move up to top 12 to fill the space.
				if (!config.HasFolder)
				{
					TabPage.Controls.Add(m_radioFolder);
					TabPage.Controls.Add(m_radioNoFolder);
				}
				else
				{
					m_checkTaskManagement.Top = 12;
					m_checkPDA.Top = m_checkTaskManagement.Bottom+12;
				}
				TabPage.Controls.Add(m_checkTaskManagement);
				TabPage.Controls.Add(m_checkPDA);
				break;
			case ProgramType.PROTOCOL:
				if (!config.HasFolder)             
				{
					TabPage.Controls.Add(m_radioFolder);
					TabPage.Controls.Add(m_radioNoFolder);
				}
				else
				{
					m_checkDataSheet.Top = 12;
				    m_checkOnline350FeshAir.Top = m_checkDataSheet.Bottom + 12;
				}
				TabPage.Controls.Add(m_checkDataSheet);
                TabPage.Controls.Add(m_checkOnline350FeshAir);
				break;
			default:
				break;
			}

			// Order matters: IsPDA is applied after IsTaskManagement, so OnCheckPDAChanged wins. A
			// stored PDA on with task management off shows both checked, and a later dirty Apply
			// stores that.
			m_checkTaskManagement.Checked = config.IsTaskManagement;
			m_checkPDA.Checked = config.IsPDA;
			m_checkDataSheet.Checked = config.IsDataSheet;
		    m_checkOnline350FeshAir.Checked = config.IsObbera350Rinse;

			m_infoBox = new TInfoBox();
			m_infoBox.Text = Localize.GetText(m_rm, "Infobox.ProgConfig.Text");
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			TabPage.Controls.Add(m_infoBox);

			TabPage.Resize += new EventHandler(this.OnResize);
			OnResize(this, EventArgs.Empty);

			// The Checked assignments above have already fired OnRadioButtonClicked, so the flag
			// is cleared here to keep a freshly opened page from counting as changed.
			m_bDirty = false;
		}

		/// <summary>
		/// Keeps the info box 90 px above the tab's bottom edge but never higher than 50 px below
		/// the PDA box. For example, a PDA bottom of 100 with a tab height of 400 gives top 310,
		/// and a tab height of 200 gives 150.
		/// </summary>
		void OnResize(object sender, EventArgs e)
		{
			int top = m_checkPDA.Bottom + 50;
			if (TabPage.Height - 90 > top)
				top = TabPage.Height - 90;

			m_infoBox.Top = top;
			m_infoBox.Width = TabPage.Width - 30;
		}

		void OnRadioButtonClicked(object sender, EventArgs e)
		{
			m_bDirty = true;
			OnDirty();
		}

		/// <summary>
		/// While PDA is on, task management is forced on and locked; turning PDA off only unlocks
		/// it and leaves it checked.
		/// </summary>
		void OnCheckPDAChanged(object sender, EventArgs e)
		{
			if (m_checkPDA.Checked)
			{
				m_checkTaskManagement.Checked = true;
				m_checkTaskManagement.Enabled = false;
			}
			else
				m_checkTaskManagement.Enabled = true;
		}

		public override ApplyResult Apply()
		{
			if (m_bDirty)
			{
				Config config = new Config(m_database);
				// Writes all five values, even for controls not shown for this program type; their
				// states were still loaded from Config in Init.
				config.HasFolder = m_radioFolder.Checked;
				config.IsTaskManagement = m_checkTaskManagement.Checked;
				config.IsPDA = m_checkPDA.Checked;
				config.IsDataSheet = m_checkDataSheet.Checked;
			    config.IsObbera350Rinse = m_checkOnline350FeshAir.Checked;

				// restart required
				m_bDirty = false;
				// Reached only when something changed; an untouched page returns OK without
				// writing to Config.
				return ApplyResult.RestartRequired;
			}

			return ApplyResult.OK;
		}
	}
}
