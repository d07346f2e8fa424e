using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

using Obbera.UI;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera330General;
using Base = SydaTia;

namespace Obbera.Modul.Obbera330.TabPages
{
	/// <summary>
	/// TabPage for clock testing, date and time
	/// </summary>
	internal class TabPageClock : TabPageConfig
	{
		// variables
		private		ResourceManager		m_rm;
		private		Database			m_database;
		private		Obbera330General		m_device;

		// controls
		private		Label				m_labelDateTimeText;
		private		Label				m_labelDateTimeValue;
		private		UI.Controls.TButtonX				m_buttonSynchronize;
		private		Label				m_labelChangeText;
		private		UI.Controls.TCheckBox				m_checkChange;
		private		bool				m_bConnected;
		private		UI.Controls.TInfoBox				m_infoClock;

		/// <summary>
		/// constructor
		/// </summary>
		public TabPageClock(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;
			Text = Base.Localize.GetText(m_rm, "Tab.Clock.Text");
		}

		/// <summary>
		/// initialize control
		/// </summary>
		public override void Init()
		{
			// create control elements
			m_labelDateTimeText = new UI.Controls.TLabel(Base.Localize.GetText(m_rm, "Label.DateTime.Text"), 10, 10);
			TabPage.Controls.Add(m_labelDateTimeText);

			m_labelChangeText = new UI.Controls.TLabel(Base.Localize.GetText(m_rm, "Label.ChangeClock.Text"), 10, m_labelDateTimeText.Bottom + 2);
			TabPage.Controls.Add(m_labelChangeText);

			// The value column starts 15 px right of the wider of the two text labels. For
			// example, label right edges of 120 and 95 put the value and checkbox at 135.
			int iMaxLeft = m_labelDateTimeText.Right;
			if(m_labelChangeText.Right > iMaxLeft) iMaxLeft = m_labelChangeText.Right;
			iMaxLeft += 15;

			m_labelDateTimeValue = new UI.Controls.TLabel(string.Empty, iMaxLeft, 10);
			TabPage.Controls.Add(m_labelDateTimeValue);

			m_checkChange = new UI.Controls.TCheckBox();
			m_checkChange.Left = iMaxLeft;
			m_checkChange.Top = m_labelDateTimeText.Bottom;
			m_checkChange.Width = 100;
			m_checkChange.CheckedChanged += new EventHandler(OnChangeClick);
			TabPage.Controls.Add(m_checkChange);

			m_infoClock = new UI.Controls.TInfoBox();
			m_infoClock.Left = 10;
			m_infoClock.Height = 80;
			TabPage.Controls.Add(m_infoClock);

			m_buttonSynchronize = new UI.Controls.TButtonX(m_rm, "Synchronize");
			m_buttonSynchronize.Click += new EventHandler(OnSynchronizeClick);
			TabPage.Controls.Add(m_buttonSynchronize);

			// split off from device
			Connected = false;
			
			// adapt controls to the actual size
			OnResizePage(this, EventArgs.Empty);
			TabPage.Resize += new EventHandler(OnResizePage);

			// start timer for display
			Timer timer = new Timer();
			// Refreshes the displayed device time once per second.
			timer.Interval = 1000;
			timer.Enabled = true;
			timer.Tick += new EventHandler(OnTimerTick);
		}

		/// <summary>
		/// reference to the connectod device
		/// </summary>
		public override Obbera330General Device
		{
			get { return m_device; }
			set { m_device = value; }
		}

		/// <summary>
		/// while connected control state
		/// </summary>
		public override bool Connected 
		{
			set
			{
				m_bConnected = value;
				
				m_buttonSynchronize.Enabled = value;

				if(!value)
				{
					// hide all controls if not connected
					m_labelDateTimeText.Hide();
					m_labelChangeText.Hide();
					m_checkChange.Hide();
					m_infoClock.Hide();
					m_buttonSynchronize.Hide();

					// remove date and time value
					m_labelDateTimeValue.Text = string.Empty;
				}
				else
				{
					m_labelDateTimeText.Show();
					m_labelChangeText.Show();
					m_checkChange.Show();
					m_infoClock.Show();
					m_buttonSynchronize.Show();

					// If a device read fails, the controls stay visible and the value label keeps
					// its previous text.
					try
					{
						m_checkChange.Checked = m_device.DateTimeLock;
						
						// initiate date and time value
						m_labelDateTimeValue.Text = m_device.DateTime.ToString("G");
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// stick controls to the border of the frame
		/// </summary>
		private void OnResizePage(object sender, EventArgs e)
		{
			// stick to bottom
			m_buttonSynchronize.Left = 10;
			// Pins the button 10 px above the bottom edge and the info box 15 px above the button,
			// so both follow the page on resize.
			m_buttonSynchronize.Top = TabPage.Height - 10 - m_buttonSynchronize.Height;

			m_infoClock.Width = TabPage.Width - 30;
			m_infoClock.Top = m_buttonSynchronize.Top - m_infoClock.Height - 15;
		}

		/// <summary>
		/// event method for updating time display and test
		/// </summary>
		private void OnTimerTick(object sender, System.EventArgs eventArgs)
		{
			// Ticks do nothing unless the page is connected and selected, so the device is not
			// polled while another page is showing.
			if(m_bConnected && Selected)
			{
				// time of the device
				try
				{
					// get time
					DateTime now = m_device.DateTime;

					// display the date time
					m_labelDateTimeValue.Text = now.ToString("G");

					// calculate differenece
					TimeSpan tsDiff = now - DateTime.Now;

					// is difference greater then 1 minute
					if(tsDiff.TotalSeconds < -60 || tsDiff.TotalSeconds > 60)
					{
						// Reached only when the device clock differs from the PC clock by more
						// than 60 seconds in either direction. A difference of exactly 60 seconds
						// still counts as OK.
						m_infoClock.Text = Base.Localize.GetText(m_rm, "Info.ClockFail.Text");
						Bitmap bmpFail = (Bitmap)m_rm.GetObject("Info.ClockFail.Image");
						// The top-left pixel is taken as the background colour and made
						// transparent. The bitmap is loaded again from resources on every tick.
						bmpFail.MakeTransparent(bmpFail.GetPixel(0, 0));
						m_infoClock.Image = bmpFail;
					}
					else
					{
						m_infoClock.Text = Base.Localize.GetText(m_rm, "Info.ClockOK.Text");
						Bitmap bmpOK = (Bitmap)m_rm.GetObject("Info.ClockOK.Image");
						bmpOK.MakeTransparent(bmpOK.GetPixel(0, 0));
						m_infoClock.Image = bmpOK;
					}

				}
				catch
				{
					// remove device time
					m_labelDateTimeValue.Text = "?";
				}
			}
		}

		/// <summary>
		/// even method for synchroize button
		/// </summary>
		private void OnSynchronizeClick(object sender, EventArgs e)
		{
			try
			{
				m_device.SynchronizeTime();
				// The success message is shown only when SynchronizeTime returns without throwing.
				// Otherwise the exception message is shown with code 21010.
				UI.Errors.Error.showInfo(m_rm, 21015);
			}
			catch(Exception ex)
			{
				UI.Errors.Error.showErrorText(m_rm, 21010, ex.Message);
			}
		}

		private void OnChangeClick(object sender, EventArgs e)
		{
			OnValuesChanged();
		}

		/// <summary>
		/// set the new parameters
		/// </summary>
		public override bool Apply()
		{
			// Writes the checkbox state to the device lock and always reports success.
			m_device.DateTimeLock = m_checkChange.Checked;
			return true;
		}
	}
}
