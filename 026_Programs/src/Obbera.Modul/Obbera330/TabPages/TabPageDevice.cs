using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Globalization;

using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera330General;
using Base = SydaTia;
using CDeviceType = ElnoRex.DeviceType;
using Obbera.UI;

namespace Obbera.Modul.Obbera330.TabPages
{
	/// <summary>
	/// TabPage for instrument information
	/// </summary>
	internal class TabPageDevice : TabPageConfig
	{
		// variables
		private		ResourceManager		m_rm;
		private		Database			m_database;
		private		Obbera330General		m_device;

		// controls
		private		UI.Controls.TDisplayList			m_listDevice;
		private		Timer				m_timer;
		private		bool				m_bConnected;

		/// <summary>
		/// constructor
		/// </summary>
		public TabPageDevice(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;
			Text = Base.Localize.GetText(m_rm, "Tab.Device.Text");
		}

		/// <summary>
		/// initialize tab page
		/// </summary>
		public override void Init()
		{
			// scroll bar if neccessary
			TabPage.AutoScroll = true;

			// create control elements
			m_listDevice = new UI.Controls.TDisplayList();
			m_listDevice.Location = new Point(10, 10);
			TabPage.Controls.Add(m_listDevice);

			// create timer
			m_timer = new Timer();
			m_timer.Interval = 1000;
			// The timer starts disabled. Only a connect enables it, and a disconnect stops it
			// again.
			m_timer.Enabled = false;
			m_timer.Tick += new EventHandler(OnTimerTick);

			// split off from device
			Connected = false;
			
			// adapt controls to the actual size
			OnResizePage(this, EventArgs.Empty);
			TabPage.Resize += new EventHandler(OnResizePage);
		}

		/// <summary>
		/// reference to device
		/// </summary>
		public override Obbera330General Device
		{
			get { return m_device; }
			set { m_device = value; }
		}

		/// <summary>
		/// call when state is connected
		/// </summary>
		public override bool Connected 
		{
			set
			{
				m_bConnected = value;
				// The timer is stopped before the list is cleared, so no tick updates a line that
				// is being removed.
				if(!value)
				{
					// stop timer
					m_timer.Enabled = false;

					// remove all lines
					m_listDevice.Clear();
				}
				else
				{
					// The list is cleared before rebuilding, so reconnecting does not duplicate
					// lines.
					try
					{
						// Suspend panel layout
						TabPage.SuspendLayout();

						// start list creation
						m_listDevice.Clear();

						// name
						m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.DeviceType.Text"), m_device.Name);

						// serial number
						m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.SerialNumber.Text"), m_device.SerialNumber);

						// country version
						m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.CountryVersion.Text"), m_device.CountryVersion.ToString());

						// order number
						m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.OrderNumber.Text"), m_device.OrderNumber);

						// color display
						m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.ColorDisplay.Text"), ((m_device.DeviceType == CDeviceType.obbera335) || (m_device.DeviceType == CDeviceType.obbera330_1)) ? Base.Localize.GetText(m_rm, "yes") : Base.Localize.GetText(m_rm, "no"));

						// accu capacity 
						try
						{
							m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.AccuCapacity.Text"), m_device.GetAccuCapacity().ToString() + " %");
							// A cycles line is added only for a positive count. If either battery
							// read throws, the page shows the no-battery text.
							int cycles = m_device.GetAccuCycles();
							if(cycles > 0)
							{
								m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.AccuCycles.Text"), cycles.ToString());
							}
						}
						catch
						{
							m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.Accu.Text"), Base.Localize.GetText(m_rm, "Label.NoAccu.Text"));
						}

						// firmware version
						m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.FirmwareVersion.Text"), m_device.FirmwareVersion);
						
						// firmware date
						m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.FirmwareDate.Text"), m_device.FirmwareDate.ToString("d", DateTimeFormatInfo.CurrentInfo));

						// QAVersion and QADate visible for CountryVersion D, EN und FR
						if (m_device.CountryVersion==CountryVersion.D || m_device.CountryVersion==CountryVersion.EN || m_device.CountryVersion==CountryVersion.FR)
						{
							// QAVersion and QADate are not shown for obbera 335
							if (m_device.Name!="obbera 335")
							{
								// QA-Paket
								m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.QAVersion.Text"), m_device.qAVersion);
						
								// QA-Paket date
								m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.QADate.Text"), m_device.qADate.ToString("d", DateTimeFormatInfo.CurrentInfo));
							}
						}
							
						// operating hours
						float fValue = m_device.OperatingHours;
						// NaN, negative values and values above 1e9 are treated as unreadable and
						// shown as "?".
						if(float.IsNaN(fValue) || fValue < 0 || fValue > 1e9)
						{
							// do not show
							m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.OperatingHours.Text"), "?");

						}
						else
						{
							// Splits fractional hours into hours and minutes, with the minutes
							// truncated. For example, 12.5 shows as "12:30" and 3.05 as "3:03",
							// using the culture's time separator and padding the minutes to two
							// digits.
							int iHours = (int)fValue;
							int iMinutes = (int)(60.0f * (fValue - iHours));

							m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.OperatingHours.Text"), iHours.ToString() + DateTimeFormatInfo.CurrentInfo.TimeSeparator + iMinutes.ToString().PadLeft(2, '0') + " " + m_device.GetUnitName(((Einheit)70).ToString()));
						}

						// last service
						try
						{
							m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.LastServiceDate.Text"), m_device.LastServiceDate.ToString("d"));
						}
						catch
						{
							m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.LastServiceDate.Text"), "-");
						}

						// date time
						m_listDevice.AddLine(Base.Localize.GetText(m_rm, "Label.DateTime.Text"), "?");

						// start timer
						m_timer.Enabled = true;
						// Fills the date/time placeholder line at once instead of waiting a
						// second. UpdateLine finds that line by the same localized label text, so
						// both must use the same resource key.
						OnTimerTick(this, EventArgs.Empty);
		
						// Resume panel layout
						TabPage.ResumeLayout();
					}
					catch(Exception e)
					{
						// Lines added before the failure stay in the list and an error line is
						// appended. Layout is resumed on both paths so it is never left suspended.
						m_listDevice.AddLine("Error", e.Message);
						// Resume panel layout
						TabPage.ResumeLayout();
					}
				}
			}
		}

		/// <summary>
		/// adapt controls to the actual size
		/// </summary>
		private void OnResizePage(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// event method for updating time display and test
		/// </summary>
		private void OnTimerTick(object sender, System.EventArgs eventArgs)
		{
			// While the page is not selected, the timer keeps running but skips reading the
			// device.
			if(m_bConnected && Selected)
			{
				// time of the device
				try
				{
					// get time
					DateTime now = m_device.DateTime;
				
					// display the date time
					m_listDevice.UpdateLine(Base.Localize.GetText(m_rm, "Label.DateTime.Text"), now.ToString("G"));
				}
				catch
				{
					m_listDevice.UpdateLine(Base.Localize.GetText(m_rm, "Label.DateTime.Text"), "?");
				}
			}
		}
	}
}
