/*
 * Shows the instrument options for the EasyEmission setup as a column of checkboxes plus an info
 * box, loaded from and saved to the database through Config. Init builds the controls from one
 * Config, any checkbox change marks the page dirty, and Apply writes all four flags only when it
 * is dirty and then asks for a restart. OnResize keeps the info box near the bottom edge of the
 * tab.
 */
using System;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using DalmeRex;
using Obbera.UI;

namespace Obbera.Modul.Service
{
	/// <summary>
	/// Summary description for TabPageInstrumentsEasyEmission.
	/// </summary>
	internal class TabPageInstrumentsEasyEmission : TabPageConfigure
	{	
		//EasyEmission UI
		Database			m_database;
		ResourceManager		m_rm;
		/// <summary>
		/// Set by any checkbox change and cleared by Apply; it is what makes Apply write or skip.
		/// </summary>
		bool				m_bDirty;

		Obbera.UI.Controls.TCheckBox				m_checkObbera335;
		Obbera.UI.Controls.TCheckBox				m_checkObbera338;
		Obbera.UI.Controls.TCheckBox				m_checkObbera350;
		Obbera.UI.Controls.TCheckBox				m_checkObbera350_2010;
		Obbera.UI.Controls.TInfoBox				m_infoNextStart;

		public TabPageInstrumentsEasyEmission(ResourceManager rm, Database database)
		{
			m_bDirty = false;
			
			m_rm = rm;
			m_database = database;

			Text= Localize.GetText(m_rm, "Tab.Instruments.Text");
		}

		public override void Init()
		{
			Config config= new Config(m_database);

			m_checkObbera335 = new Obbera.UI.Controls.TCheckBox();
			m_checkObbera335.Left = 10;
			m_checkObbera335.Top = 10;
			m_checkObbera335.AutoSize = true;
			// The 335 checkbox is loaded from the IsObbera330 flag, and Apply stores it under that
			// same flag.
			m_checkObbera335.Checked = config.IsObbera330;
			// As in the other controls here, the handler is attached after Checked is set, so
			// loading values does not mark the page dirty.
			m_checkObbera335.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkObbera335.Text = Localize.GetText(m_rm, "Label.Obbera335.Text");
			TabPage.Controls.Add(m_checkObbera335);

			m_checkObbera338 = new Obbera.UI.Controls.TCheckBox();
			m_checkObbera338.Left = 10;
			m_checkObbera338.Top = m_checkObbera335.Bottom + 2;
			m_checkObbera338.AutoSize = true;
			m_checkObbera338.Checked = config.IsObbera338;
			m_checkObbera338.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkObbera338.Text = Localize.GetText(m_rm, "Label.Obbera338.Text");

			m_checkObbera350 = new Obbera.UI.Controls.TCheckBox();
			m_checkObbera350.Left = 10;
			m_checkObbera350.Top = m_checkObbera335.Bottom + 2;
			m_checkObbera350.AutoSize = true;
			m_checkObbera350.Checked = config.IsObbera350;
			m_checkObbera350.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkObbera350.Text = Localize.GetText(m_rm, "Label.Obbera350.Text");
			TabPage.Controls.Add(m_checkObbera350);

			m_checkObbera350_2010 = new Obbera.UI.Controls.TCheckBox();
			m_checkObbera350_2010.Left = 10;
			m_checkObbera350_2010.Top = m_checkObbera350.Bottom + 2;
			m_checkObbera350_2010.AutoSize = true;
			m_checkObbera350_2010.Checked = config.IsObbera350_2010;
			m_checkObbera350_2010.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkObbera350_2010.Text = Localize.GetText(m_rm, "Label.Obbera350_2010.Text");
			TabPage.Controls.Add(m_checkObbera350_2010);

				
			m_infoNextStart = new Obbera.UI.Controls.TInfoBox();
			m_infoNextStart.Text = Localize.GetText(m_rm, "Info.SupportedInstruments.Text");
			m_infoNextStart.Left = 10;
			// No Top is set here because OnResize, called at the end of Init, places the box.
			m_infoNextStart.Height = 80;
			TabPage.Controls.Add(m_infoNextStart);

			TabPage.Resize += new EventHandler(OnResize);
			
			OnResize(this, EventArgs.Empty);
		}

		void OnResize(object sender, EventArgs e)
		{
			// Holds the box 90 pixels above the tab's bottom edge: with Height 80, a 300-pixel tab
			// gives Top 210 and a bottom edge at 290.
			m_infoNextStart.Top = TabPage.Height - 90;
			m_infoNextStart.Width = TabPage.Width - 24;
		}

		void OnTextChanged(object sender, EventArgs e)
		{
			// There is no per-control logic; any checkbox change makes the next Apply write all
			// four flags.
			m_bDirty = true;
			OnDirty();
		}

		public override ApplyResult Apply()
		{
			if (m_bDirty)
			{
				// A fresh Config is created for saving, separate from the one read during Init.
				Config config = new Config(m_database);
				
				config.IsObbera330 = m_checkObbera335.Checked;
				config.IsObbera338 = m_checkObbera338.Checked;
				config.IsObbera350 = m_checkObbera350.Checked;
				config.IsObbera350_2010 = m_checkObbera350_2010.Checked;


				m_bDirty = false;
				// The flag is cleared before returning, so a later Apply with no new changes
				// returns OK.
				return ApplyResult.RestartRequired;
			}

			return ApplyResult.OK;
		}

	}
}
