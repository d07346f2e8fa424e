/*
 * A configuration tab with one checkbox bound to config.AutoUpdateCheck and an info box pinned
 * near the bottom of the tab. Init creates the controls, so it must run before resize handling or
 * Apply use them. Toggling the checkbox marks the page dirty and raises Dirty through the base
 * class, and Apply writes the setting back only when the page is dirty.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win;

using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Service
{
	class TabPageAutoUpdate : TabPageConfigure
	{
		private Database m_database;
		private ResourceManager	m_rm;

		private bool m_bDirty;

		private TCheckBox m_checkAutoUpdate;
		private TInfoBox  m_infoAutoUpdate;


		public TabPageAutoUpdate (ResourceManager rm, Database database)
		{
			m_bDirty = false;
			m_rm = rm;
			m_database = database;

			// TabPage-Text
			this.Text = Localize.GetText (m_rm, "Tab.AutoUpdate.Text");
		}

		public override void Init()
		{
			Config config = new Config(m_database);

			m_checkAutoUpdate = new TCheckBox ();
			m_checkAutoUpdate.Left = 10;
			m_checkAutoUpdate.Top = 10;
			m_checkAutoUpdate.AutoSize = true;
			// Sets the initial state before CheckedChanged is hooked, so loading the stored value
			// does not mark the page dirty.
			m_checkAutoUpdate.Checked = config.AutoUpdateCheck;
			m_checkAutoUpdate.CheckedChanged += new EventHandler(OnTextChanged);
			m_checkAutoUpdate.Text = Localize.GetText (m_rm, "Label.AutoUpdate.Text");
			this.TabPage.Controls.Add (m_checkAutoUpdate);

			m_infoAutoUpdate = new TInfoBox();
			m_infoAutoUpdate.Text = Localize.GetText (m_rm, "Infobox.AutoUpdate.Text");
			m_infoAutoUpdate.Left = 10;
			m_infoAutoUpdate.Height = 80;
			this.TabPage.Controls.Add (m_infoAutoUpdate);
			this.TabPage.Resize += new EventHandler(OnResize);
			// Called once directly, so the info box is placed for the tab's current size before
			// any resize happens.
			OnResize(this, EventArgs.Empty);
		}

		private void OnResize(object sender, System.EventArgs e)
		{
			// Example: a tab 300 high puts the 80-high box at 210, ending 10 pixels above the
			// bottom edge.
			m_infoAutoUpdate.Top = this.TabPage.Height - 90;
			m_infoAutoUpdate.Width = this.TabPage.Width - 24;
		}

		private void OnTextChanged (object sender, EventArgs e)
		{
			m_bDirty = true;
			base.OnDirty();
		}

		/// <summary>
		/// Returns OK whether or not anything was written.
		/// </summary>
		public override ApplyResult Apply()
		{
			if (m_bDirty)
			{
				Config config = new Config(m_database);

				config.AutoUpdateCheck = m_checkAutoUpdate.Checked;
			}
			return ApplyResult.OK;
		}
	}
}
