/*
 * Shows the connection tab. Init starts an animated status box and a 5-second timer, and each tick
 * either checks a connected device with IsAlive or tries to connect one that is not connected. A
 * lost or newly made connection updates the status text and raises ConnectionChanged for
 * listeners. The m_device used here is not set in this class, and if it is null at a tick, polling
 * stops for good.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Controls;
using Obbera.UI;

namespace Obbera.Modul.Obbera350.TabPages350Maritime
{
	/// <summary>Summary description for TabPageConnection.</summary>
	class TabPageConnection : TabPageObbera350Maritime
	{
		#region Members
		private ResourceManager m_rm;

		private ConfigObbera350Maritime m_configObbera350Maritime;

		private TAnimateBox m_animateBox;
		/// <summary>
		/// Set while a tick is handled, so an overlapping tick returns at once instead of starting
		/// a second connect attempt.
		/// </summary>
		private bool m_bInTimer;
		Timer m_timer;
		#endregion

		#region Events

		/// <summary>Event that indicates if connection has changed</summary>
		public event EventHandler ConnectionChanged;
		#endregion

		#region Constructor

		/// <summary>Initializes a new instance of the <see cref="TabPageConnection"/> class.</summary>
		public TabPageConnection(ResourceManager rm)
		{
			m_rm = rm;
			Tag = "Connection";
		}
		#endregion

		#region Init

		/// <summary>Init the functional part of the TabPageConnection.</summary>
		/// <param name="configObbera350Maritime">Obbera350Config config</param>
		public override void Init(ConfigObbera350Maritime configObbera350Maritime)
		{
			m_configObbera350Maritime = configObbera350Maritime;

			TabPage.AutoScroll = true;

			m_animateBox = new TAnimateBox();
			TabPage.Controls.Add(m_animateBox);
			m_animateBox.Image = (Bitmap)m_rm.GetObject("Transfer.Bitmap");
			m_animateBox.Start();
			m_animateBox.Text = Localize.GetText(m_rm, "Label.TryConnectMaritime.Text");

			// Timer for trying to connect
			m_bInTimer = false;
			m_timer = new Timer();
			// Checks run every 5000 ms; the timer starts here and runs until a tick finds no
			// device.
			m_timer.Interval = 5000;
			m_timer.Enabled = true;
			m_timer.Tick += new EventHandler(OnTimer);

			TabPage.Resize += new EventHandler(OnResize);
			OnResize(this, EventArgs.Empty);
		}
		#endregion

		#region Event Handlers
		void OnResize(object sender, EventArgs e)
		{
			m_animateBox.Left = 10;
			m_animateBox.Top = 10;
			m_animateBox.Height = 100;
			m_animateBox.Width = TabPage.Width - m_animateBox.Left - 10;
		}

		// Timer
		private void OnTimer(object sender, EventArgs e)
		{
			// Because the timer is stopped rather than the tick skipped, a device assigned later
			// is not polled unless the timer is enabled again.
			if (m_device == null)
			{
				m_timer.Enabled = false;
				return;
			}

			if (this.m_bInTimer)
				return;

			this.m_bInTimer = true;

			if (m_device.Connected)
			{
				// check connection
				try
				{
					// check
					m_device.IsAlive();
				}
				catch
				{
					// If connection is lost, try to reconnect.
					m_device.Disconnect();
					// A failed IsAlive counts as a lost connection: the device is disconnected,
					// the text changes and listeners are told.
					m_animateBox.Text = Localize.GetText(m_rm, "Label.NotConnected.Text");
					OnConnectionChanged();
				}
			}
			else
			{
				// try to connect
				try
				{
					m_device.Connect();

					// ConnectionChanged is raised only after a Connect that did not throw.
					if (this.CheckNewConnection())
						OnConnectionChanged();
					else
						m_device.Disconnect();
				}
				catch
				{
					// A failed attempt replaces the text only when it shows the plain
					// try-to-connect message; any other status text stays.
					if (m_animateBox.Text == Localize.GetText(m_rm, "Label.TryConnect.Text"))
						m_animateBox.Text = Localize.GetText(m_rm, "Label.NotConnected.Text");
				}
			}

			this.m_bInTimer = false;
		}

		private bool CheckNewConnection()
		{
			// Marks the new connection as established in the status text and accepts it by
			// returning true.
			m_animateBox.Text = Localize.GetText(m_rm, "Label.ConnectedMaritime.Text");
			return true;
		}

		private void OnConnectionChanged()
		{
			// Raised with empty arguments; when there are no subscribers, nothing happens.
			if (ConnectionChanged != null)
				ConnectionChanged(this, EventArgs.Empty);
		}
		#endregion
	}
}
