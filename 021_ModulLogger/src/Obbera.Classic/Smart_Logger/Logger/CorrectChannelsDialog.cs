/*
 * Builds a fixed-size modal dialog that asks the user to pick one channel group and reports the
 * choice as a comma-joined string of localized channel names. The constructor lays out an info
 * box, then six radio buttons stacked top to bottom, then OK and Cancel buttons. It then enables
 * and preselects buttons according to the device type. The OK handler maps the checked button to
 * channel text and sets the dialog result, which callers check before reading NewChannels.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using SydaTia;
using ElnoRex;
using Obbera.UI;
using Obbera.UI.Controls;

namespace Obbera.Modul.Logger
{
	internal class CorrectChannelsDialog : Form
	{
		private ResourceManager m_rm;
		/// <summary>
		/// Stays empty unless OK is pressed while one of the first five radio buttons is checked;
		/// choosing Sonder leaves it empty.
		/// </summary>
		private string m_strNewChannels;
		private TRadioButton m_radioKessel;
		private TRadioButton m_radioHeizung;
		private TRadioButton m_radioSpeicher;
		private TRadioButton m_radioInnen;
		private TRadioButton m_radioAussen;
		private TRadioButton m_radioSonder;
		private TInfoBox m_infoBox;

		//How to use this dialog:

		//Create the dialog by calling CorrectChannelsDialog
		//Get the new Channel config returned (DialogResult.OK) by reading the "NewChannels" Property. 
		//If DialogResult.OK is not returned do not use the string "NewChannels" because it's content is not valid!

		public CorrectChannelsDialog(ResourceManager rm, DeviceType deviceType)
		{
			m_rm = rm;
			m_strNewChannels = string.Empty;

			// Layout stays suspended until the end of the constructor, so the many position and
			// size changes are laid out once.
			this.SuspendLayout();

			// Starting as Cancel means any close that does not go through the OK handler reports
			// Cancel.
			this.DialogResult = DialogResult.Cancel;
			this.Icon = (Icon)m_rm.GetObject("ObberaIcon");
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Text = Localize.GetText(rm, "CorrectChannels.Text");
			this.ShowInTaskbar = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.BackColor = UIDefaults.BackColor;
			this.Location = new System.Drawing.Point(100, 100);
			this.Size = new System.Drawing.Size(470, 440);

			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Top = 10;
			// Widths derive from the 470-pixel form width set above: 446 for the info box and 440
			// for each radio button.
			m_infoBox.Width = this.Width - 24;
			m_infoBox.Height = 80;
			m_infoBox.Text = Localize.GetText(m_rm, "Info.CorrectChannels.Text");
			this.Controls.Add(m_infoBox);


			m_radioKessel = new TRadioButton();
			m_radioKessel.Left = m_infoBox.Left;
			m_radioKessel.Top = m_infoBox.Bottom + 10;
			m_radioKessel.Width = this.Width - 30;
			m_radioKessel.Text = Localize.GetText(m_rm, "Radio.Kessel.Text");
			this.Controls.Add(m_radioKessel);

			m_radioHeizung = new TRadioButton();
			m_radioHeizung.Left = m_infoBox.Left;
			m_radioHeizung.Top = m_radioKessel.Bottom + 8;
			m_radioHeizung.Width = this.Width - 30;
			m_radioHeizung.Text = Localize.GetText(m_rm, "Radio.Heizung.Text");
			this.Controls.Add(m_radioHeizung);

			m_radioSpeicher = new TRadioButton();
			m_radioSpeicher.Left = m_infoBox.Left;
			m_radioSpeicher.Top = m_radioHeizung.Bottom + 8;
			m_radioSpeicher.Width = this.Width - 30;
			m_radioSpeicher.Text = Localize.GetText(m_rm, "Radio.Speicher.Text");
			this.Controls.Add(m_radioSpeicher);
			
			m_radioInnen = new TRadioButton();
			m_radioInnen.Left = m_infoBox.Left;
			m_radioInnen.Top = m_radioSpeicher.Bottom + 8;
			m_radioInnen.Width = this.Width - 30;
			m_radioInnen.Text = Localize.GetText(m_rm, "Radio.Innen.Text");
			this.Controls.Add(m_radioInnen);

			m_radioAussen = new TRadioButton();
			m_radioAussen.Left = m_infoBox.Left;
			m_radioAussen.Top = m_radioInnen.Bottom + 8;
			m_radioAussen.Width = this.Width - 30;
			m_radioAussen.Text = Localize.GetText(m_rm, "Radio.Aussen.Text");
			this.Controls.Add(m_radioAussen);

			m_radioSonder = new TRadioButton();
			m_radioSonder.Left = m_infoBox.Left;
			m_radioSonder.Top = m_radioAussen.Bottom + 10;
			m_radioSonder.Width = this.Width - 30;
			m_radioSonder.Text = Localize.GetText(m_rm, "Radio.Sonder.Text");
			this.Controls.Add(m_radioSonder);

			TButtonX btnOk = new TButtonX(rm, "OK");
			btnOk.Left = m_infoBox.Left;
			btnOk.Top = m_radioSonder.Bottom + 15;
			btnOk.Click +=new EventHandler(OnOKButtonClick);
			this.Controls.Add(btnOk);
			

			TButtonX btnCancel = new TButtonX(rm, "Cancel");
			btnCancel.Left = btnOk.Right + 15;
			btnCancel.Top = btnOk.Top;
			btnCancel.Click +=new EventHandler(OnCancelButtonClick);
			this.Controls.Add(btnCancel);
			
			// set de default buttons of this dialog
			this.AcceptButton = btnOk;
			this.CancelButton = btnCancel;
			// Replaces the 440 height set earlier with one fitted to the buttons, leaving 45
			// pixels below the OK button.
			this.Height = btnOk.Bottom + 45;

			// Disables the groups that do not apply and checks one allowed button, so a choice is
			// already made when the dialog opens. For Device_1757, Kessel, Heizung, Speicher and
			// Sonder stay usable. For Device_1752 only Innen stays usable, and for Device_1756
			// only Aussen. Any other type leaves only Sonder.
			switch(deviceType)
			{
				case DeviceType.Device_1757:
					m_radioInnen.Enabled = false;
					m_radioAussen.Enabled = false;
					m_radioSonder.Checked = true;
					break;
				case DeviceType.Device_1752:
					m_radioHeizung.Enabled = false;
					m_radioKessel.Enabled = false;
					m_radioSpeicher.Enabled = false;
					m_radioAussen.Enabled = false;
					m_radioInnen.Checked = true;
					break;
				case DeviceType.Device_1756:
					m_radioHeizung.Enabled = false;
					m_radioKessel.Enabled = false;
					m_radioSpeicher.Enabled = false;
					m_radioInnen.Enabled = false;
					m_radioAussen.Checked = true;
					break;

				default:
					m_radioHeizung.Enabled = false;
					m_radioKessel.Enabled = false;
					m_radioSpeicher.Enabled = false;
					m_radioAussen.Enabled = false;
					m_radioInnen.Enabled = false;
					m_radioSonder.Checked = true;
					break;
			}

			this.ResumeLayout();
		}

		private void OnOKButtonClick(object sender, EventArgs e)
		{
			// Tested in order from top to bottom. Kessel, Heizung, Speicher and Innen each give
			// two channel names joined without spaces, for example the Channel1 and Channel2 texts
			// as "A,B". Aussen gives only Channel9.
			if (m_radioKessel.Checked == true)
			{
				m_strNewChannels = Localize.GetText(m_rm, "Channel1.Text") + "," + Localize.GetText(m_rm, "Channel2.Text");
				this.DialogResult = DialogResult.OK;
			}
			else if (m_radioHeizung.Checked == true)
			{
				m_strNewChannels = Localize.GetText(m_rm, "Channel3.Text") + "," + Localize.GetText(m_rm, "Channel4.Text");
				this.DialogResult = DialogResult.OK;
			}
			else if (m_radioSpeicher.Checked == true)
			{
				m_strNewChannels = Localize.GetText(m_rm, "Channel5.Text") + "," + Localize.GetText(m_rm, "Channel6.Text");
				this.DialogResult = DialogResult.OK;
			}
			else if (m_radioInnen.Checked == true)
			{
				m_strNewChannels = Localize.GetText(m_rm, "Channel7.Text") + "," + Localize.GetText(m_rm, "Channel8.Text");
				this.DialogResult = DialogResult.OK;
			}
			else if (m_radioAussen.Checked == true)
			{
				m_strNewChannels = Localize.GetText(m_rm, "Channel9.Text");
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				// Reached when Sonder is checked: the result is No and NewChannels keeps its empty
				// value, so a caller testing only for OK treats this like a cancel.
				this.DialogResult = DialogResult.No;
			}
			this.Close();
		}

		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		/// <summary>
		/// Returns the string built in OnOKButtonClick, or the empty string set in the constructor
		/// if no channel group was accepted.
		/// </summary>
		public string NewChannels
		{
			get
			{
				return m_strNewChannels;
			}
		}
	}
}
