/*
 * Fixed-size, non-resizable dialog centered on the primary monitor, showing the header as its
 * title and the info text in a TInfoBox. It adds no buttons.
 */
using System.Windows.Forms;
using System.Drawing;

using Obbera;
using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;

namespace Obbera.Modul.Measurement
{
	internal class WaitDialog : Form
	{
		public WaitDialog(string strHeader, string strInfo)
		{
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Text = strHeader;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.Size = new Size(370, 220);
			// Centering uses the dialog's 370×220 size: a 1920-pixel-wide monitor gives Left =
			// 775.
			this.Left = (SystemInformation.PrimaryMonitorSize.Width - 370)/2;
			this.Top = (SystemInformation.PrimaryMonitorSize.Height - 220)/2;
			this.TopLevel = true;

			this.BackColor = Obbera.UI.UIDefaults.BackColor;

			TInfoBox t = new TInfoBox();
			t.Location = new Point(30, 30);
			t.Width = 300;
			t.Height = 100;
			t.Text = strInfo;
			this.Controls.Add(t);
		}
	}
}
