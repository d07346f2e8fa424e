/*
 * Placeholder configuration tab that only shows an information box and stores the device,
 * connection state and selected box. On connection or box change it assigns the box's CanID to the
 * device and ignores any failure.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using DalmeRex;
using BrateVan;
using ElnoRex;
using ElnoRex.Obbera350;
using Obbera.UI.Controls;

namespace Obbera.Modul.Obbera350.TabPages
{
  using Obbera350 = ElnoRex.Obbera350.Obbera350;
	internal class TabPageMemory : TabPageConfig
	{
		private ResourceManager	m_rm;
		private Database		m_database;

		Obbera350				m_device = null;
		bool					m_bConnected = false;
		Messbox					m_messbox = null;
		TInfoBox				m_infoBox;

		public TabPageMemory(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;
			m_messbox = null;
			Text = Localize.GetText(m_rm, "Tab.Memory.Text");
		}

		public override void Init()
		{
			TabPage.AutoScroll = true;
			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NotYetImplemented.Text");
			TabPage.Controls.Add(m_infoBox);

			this.TabPage.Resize += new System.EventHandler(OnResizePage);

			m_bConnected = false;
		}

		private void OnResizePage(object sender, System.EventArgs e)
		{
			m_infoBox.Width = this.TabPage.Width - 30;
		}

		public override Obbera350 Device
		{
			get { return m_device; }
			set { m_device = value; }
		}

		public override bool Connected
		{
			set 
			{
				m_bConnected = value;
				FillList();
			}
		}

		public override void SetActualMessbox(Messbox messbox)
		{
			m_messbox = messbox;
			FillList();
		}
		
		void FillList()
		{
			// Does nothing until a connection and a box are both present.
			if (!m_bConnected || m_messbox == null)
				return;
			try
			{
				m_device.CanID = m_messbox.CanID;
			}
			catch
			{
			}
		}
	}
}
