using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using Infragistics.Win.UltraWinToolbars;
using Obbera;
using SydaTia;
using ElnoRex;
using Obbera.UI;
using Obbera.UI.Controls;
using NValidate.Framework;

namespace Obbera.Modul
{
	/// <summary>
	/// Modal picker for the dilution factor of an IDilutive. The instrument's CurrentFactor is
	/// written only when OK or a double-click confirms a selected entry; Cancel leaves it
	/// unchanged.
	/// </summary>
	public class DilutionDialog : Form
	{
		// Constructor
		public DilutionDialog(ResourceManager rm, IDilutive dillution): base()
		{
			// Only rm is demanded non-null. A null dillution throws a NullReferenceException when
			// AvailableFactors is read below.
			NValidate.Framework.Demand.That(rm, "rm").IsNotNull();
			m_rm = rm;

			// store the IDillutive interface for OnOKButtonClick
			mDillution = dillution;

			SuspendLayout();

			UltraToolbarsManager toolbarsManager = new UltraToolbarsManager();
			toolbarsManager.Office2007UICompatibility = true;
			toolbarsManager.FormDisplayStyle = FormDisplayStyle.RoundedCorners;
			toolbarsManager.DockWithinContainer = this;


			// Init form
			DialogResult = DialogResult.Cancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;

			Text = Localize.GetText(rm, "Header.DilutionDialog.Text");
			ShowInTaskbar = false;
			MaximizeBox = false;
			MinimizeBox = false;
			BackColor = UIDefaults.BackColor;
			Icon = (Icon)rm.GetObject("ObberaIcon");

			Location = new Point(0, 0);
			StartPosition = FormStartPosition.CenterParent;

			Width = 306;


			Panel panel = new Panel();
			panel.Dock = DockStyle.Fill;
			Controls.Add(panel);


			// List box for selection
			m_listBox = new ListBox();
			m_listBox.TabIndex = 0;
			m_listBox.Left = 10;
			m_listBox.Top = 10;
			m_listBox.Width = 275;
			m_listBox.Height = 130;

			m_listBox.DoubleClick += new EventHandler(OnOKButtonClick);
			panel.Controls.Add(m_listBox);


			// Get the Set of possible Dillutions from the Instrument
			// Show them in the box and mark the current one
			m_AvailableDillutionFactors = mDillution.AvailableFactors;
			int iDillution = mDillution.CurrentFactor;		// will be set to listbox position iDilution;
			int n;
			// One list item is added per factor, in array order, so SelectedIndex maps straight
			// back into m_AvailableDillutionFactors in OnOKButtonClick. OverAll and Auto are shown
			// as localized text and every other factor as its number.
			for (n = 0; n < m_AvailableDillutionFactors.Length; n++)
			{
				// 0 Overall
				if(m_AvailableDillutionFactors[n] == dillution.OverAll)				//==0
				{
					m_listBox.Items.Add( Localize.GetText(rm, "Combo.DilutionAll.Text") );
				}
				else
					// -1 Auto
					if (m_AvailableDillutionFactors[n] == dillution.Auto)			//==-1
				{
					m_listBox.Items.Add( Localize.GetText(rm, "Combo.DilutionAuto.Text") );
				}
				else
				{
					// Normal Value
					m_listBox.Items.Add(m_AvailableDillutionFactors[n]);
				}
				// If the current factor is not in the array, nothing is preselected. If it appears
				// twice, the later entry stays selected.
				if(m_AvailableDillutionFactors[n] == iDillution)
				{
					// mark the current Instrument position in box
					m_listBox.SelectedIndex = n;
				}
			}


			// Button OK
			TButtonX buttonOK = new TButtonX(rm, "OK");
			buttonOK.TabIndex = 1;
			buttonOK.Left = m_listBox.Left;
			// The 95 px gap holds the 70 px info box, placed 10 px below the list, plus 15 px of
			// space.
			buttonOK.Top = m_listBox.Bottom + 25 + 70;
			buttonOK.Click += new EventHandler(OnOKButtonClick);
			panel.Controls.Add(buttonOK);

			// Button Cancel
			TButtonX buttonCancel = new TButtonX(rm, "Cancel");
			buttonCancel.TabIndex = 2;
			buttonCancel.Left = buttonOK.Right + 15;
			buttonCancel.Top = buttonOK.Top;
			buttonCancel.Click += new EventHandler(OnCancelButtonClick);
			panel.Controls.Add(buttonCancel);


			AcceptButton = buttonOK;
			CancelButton = buttonCancel;

			// Only the margins are scaled. With ScaleFactor 1.5 the form ends 112 px below the OK
			// button.
			Height = (int)(buttonOK.Bottom + 75 * UIDefaults.ScaleFactor);
			Width = (int)(buttonCancel.Right + 28 * UIDefaults.ScaleFactor);

			// size the listbox to be the same as the complete width
			m_listBox.Width = buttonCancel.Right - m_listBox.Left;
				
			// Info box
			panel.Controls.Add(new TInfoBox(Localize.GetText(rm, "Info.Dilution.Text"), 10, m_listBox.Bottom + 10, m_listBox.Width, 70));

			ResumeLayout();
		}
		
		// Event Handling

		private void OnOKButtonClick(object sender, EventArgs e)
		{
			// Enter or a double-click with nothing selected keeps the dialog open and changes
			// nothing.
			if (m_listBox.SelectedIndex < 0)
				return;
			SetDilutionFactor(m_AvailableDillutionFactors[m_listBox.SelectedIndex]);
			DialogResult = DialogResult.OK;
			Close();
		}
		/// <summary>
		/// Virtual, so a subclass can change where the chosen factor is written.
		/// </summary>
		protected virtual void SetDilutionFactor(int iFactor)
		{
			mDillution.CurrentFactor = iFactor;
		}


		private void OnCancelButtonClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		// Members
		private ResourceManager m_rm;

		private ListBox m_listBox;
		private int[] m_AvailableDillutionFactors;

		// The Dillution Object stored for the OnOKButtonClick method
		private IDilutive mDillution;
	}
}
