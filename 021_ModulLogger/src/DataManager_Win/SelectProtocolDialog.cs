/*
 * Shows a modal dialog in which the user picks one protocol name from a list, with an info text
 * below it. The caller adds names with AddProtocol before showing the dialog and reads
 * SelectedProtocol afterwards. The property stays empty unless the dialog was closed with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;

namespace Obbera.Modul.Logger
{
	internal class SelectProtocolDialog : System.Windows.Forms.Form
	{
		private ListBox	m_listBox;
		private string	m_strSelectedProtocol;
		private Panel	m_panel;
		
		public SelectProtocolDialog(ResourceManager rm, string strInfoText)
		{
			m_strSelectedProtocol = string.Empty;

			this.SuspendLayout();

			Infragistics.Win.UltraWinToolbars.UltraToolbarsManager manager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager();
			manager.Office2007UICompatibility = true;
			manager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedSizable;
			manager.DockWithinContainer = this;

			// Eigenschaften für das Fenster festlegen
			this.DialogResult = DialogResult.Cancel;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = (System.Drawing.Icon)rm.GetObject("ObberaIcon");
			this.Text = Localize.GetText(rm, "SelectProtocol.Text");
			this.ShowInTaskbar = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.BackColor = UIDefaults.BackColor;
			this.StartPosition = FormStartPosition.CenterParent;
			// Panel
			m_panel = new Panel();
			m_panel.Dock = DockStyle.Fill;
			m_panel.BackColor = Color.Transparent;
			this.Controls.Add(m_panel);

			// Eigenschaften für die OK-Schaltfläche festlegen
			TButtonX OKButton = new TButtonX(rm, "OK");
			OKButton.Location = new System.Drawing.Point(10, 380);
			OKButton.Click += new EventHandler(OnOKButtonClick);
			m_panel.Controls.Add(OKButton);

			// Eigenschaften für die Abbrechen-Schaltfläche festlegen
			TButtonX shortcutControl = new TButtonX(rm, "Cancel");
			// Cancel starts 15 pixels after OK, which sits at x 10.
			shortcutControl.Location = new System.Drawing.Point(25 + OKButton.Width, 380);
			shortcutControl.Click += new EventHandler(OnCancelButtonClick);
			m_panel.Controls.Add(shortcutControl);

			// Eigenschaften für die ListBox festlegen
			m_listBox = new ListBox();
			m_listBox.Left = 10;
			m_listBox.Top = 10;
			// The list spans from x 10 to the right edge of Cancel, and the info box below it
			// takes the same width.
			m_listBox.Width = shortcutControl.Right - 10;
			m_listBox.Height = 270;
			m_panel.Controls.Add(m_listBox);

			// Placed at y 290, which is 10 pixels under the list (10 + 270). It ends at 360, 20
			// pixels above the buttons at 380.
			TInfoBox infoBox = new TInfoBox(strInfoText, 10, 290, m_listBox.Width, 70);
			m_panel.Controls.Add(infoBox);
			
			// The form size follows the controls: 24 scaled pixels to the right of Cancel and 80
			// scaled pixels below OK.
			this.Width = shortcutControl.Right + (int)(24 * UIDefaults.ScaleFactor);
			this.Height = OKButton.Bottom + (int)(80 * UIDefaults.ScaleFactor);
			this.AcceptButton = OKButton;
			this.CancelButton = shortcutControl;
			
			this.ResumeLayout();
		}

		/// <summary>
		/// Appends a name and selects it, so after several calls the last added entry is
		/// preselected.
		/// </summary>
		public void AddProtocol(string strProtocol)
		{
			m_listBox.Items.Add(strProtocol);
			m_listBox.SelectedIndex = m_listBox.Items.Count - 1;
			m_listBox.Focus();
		}

		public string SelectedProtocol
		{
			get { return m_strSelectedProtocol; }
		}
		
		private void OnOKButtonClick(object sender, EventArgs e)
		{
			// Copies the selected entry into the field before closing, so SelectedProtocol still
			// returns it after the dialog is gone.
			m_strSelectedProtocol = (string)m_listBox.Items[m_listBox.SelectedIndex];
			this.DialogResult = DialogResult.OK;
			Close();
		}
		
		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
