/*
 * Builds the dialogs used to pick partner boxes of an Obbera350_2010 device by their CAN IDs.
 * SelectPartnerboxDialog fills two combo boxes with partner boxes that offer more than one
 * dilution factor. It only allows OK when the two picks differ and one of them is the box it was
 * opened for. It reads per-box data by pointing the shared device's CanID at a box and then
 * restoring the old value. DilutionDialog2010 points the device at its own CanID before a dilution
 * factor is applied, TargetMessboxSelector picks one partner box, and DeviceNameChangedEventArgs
 * carries a CanID with a name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

using SydaTia;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Obbera350_2010
{
	/// <summary>
	/// The caller should read CanIdBefore, CanIdAfter and CanIdOther only after ShowDialog returns
	/// OK, because only then do both combos hold a selection.
	/// </summary>
	internal class SelectPartnerboxDialog : System.Windows.Forms.Form
	{
		private System.Resources.ResourceManager m_rm;
		private TComboBox m_comboBefore;
		private TComboBox m_comboAfter;
		private TButtonX m_okButton;
		private ElnoRex.Obbera350_2010.Obbera350_2010 m_device;
		private int m_iCanId;

		public int CanIdBefore
		{
			get { 
				// Parses the selected item's text; with no selection SelectedItem is null and the
				// ToString call throws.
				int iCanID = Int32.Parse(m_comboBefore.SelectedItem.ToString());
				return iCanID;  
			}
		}

		public int CanIdAfter
		{
			get
			{  
				int iCanID = Int32.Parse(m_comboAfter.SelectedItem.ToString());
				return iCanID;  
			}
		}

		/// <summary>
		/// Gibt die andere CanID für die Verdünnung zurück (Nur wenn CanIdBefore oder CanIdAfter nicht m_iCanId entspricht)
		/// </summary>
		public int CanIdOther
		{
			get
			{
				// Example: own CanID 5, before 5, after 7 gives 7; before 7, after 5 gives 7,
				// since after equals the own box and before is taken instead.
				int iCanID = this.CanIdAfter;
				if (this.m_iCanId == iCanID)
					iCanID = this.CanIdBefore;

				return iCanID;
			}
		}

		public SelectPartnerboxDialog(System.Resources.ResourceManager rm, ElnoRex.Obbera350_2010.Obbera350_2010 device, byte byCanId)
		{
			const int topPos = 25;
			m_rm = rm;
			// The byte CanID is widened to int so it can be compared with the combo values.
			m_iCanId = byCanId;
			m_device = device;

			this.SuspendLayout();

			// The toolbars manager is docked to the form only to give it the rounded Office 2007
			// frame.
			UltraToolbarsManager m_toolbarManager = new UltraToolbarsManager();
			m_toolbarManager.Office2007UICompatibility = true;
			m_toolbarManager.FormDisplayStyle = FormDisplayStyle.RoundedSizable;
			m_toolbarManager.DockWithinContainer = this;

			// 
			// Fromular
			//
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Text = rm.GetString("PartnerBox.Header");
			this.ShowInTaskbar = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.BackColor = UIDefaults.BackColor;

			this.Icon = (System.Drawing.Icon) rm.GetObject("ObberaIcon");
			this.Location = new System.Drawing.Point(0, 0);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Size = new System.Drawing.Size(501, 200 + topPos);

			TInfoBox m_info = new TInfoBox(rm.GetString("Info.PartnerBox.Text"), 10, 10 + topPos, 475, 70);
			this.Controls.Add(m_info);

			TLabel m_labelBefore = new TLabel(rm.GetString("Label.BeforeCat.Text"), 10, m_info.Bottom + 10);
			this.Controls.Add(m_labelBefore);
			TLabel m_labelAfter = new TLabel(rm.GetString("Label.AfterCat.Text"), 10, m_labelBefore.Bottom + 10);
			this.Controls.Add(m_labelAfter);

			// Both combos start at the same x, right of the wider of the two labels, so they line
			// up.
			int xPos = Math.Max(m_labelAfter.Width, m_labelBefore.Width) + 10;
			m_comboBefore = new Obbera.UI.Controls.TComboBox();
			m_comboAfter = new Obbera.UI.Controls.TComboBox();
			m_comboBefore.SelectedIndexChanged += new EventHandler(ComboBoxChanged);
			m_comboAfter.SelectedIndexChanged += new EventHandler(ComboBoxChanged);

			// Stays -1 when the own box is missing from the list, and then both combos start with
			// nothing selected.
			int noPos = -1;
			foreach (Messbox mbox in m_device.Messboxes.Values)
			{
				if (mbox.DeviceType == DeviceType.Partnerbox)
				{
					// The device's Dilution is read after its CanID is set to each box; boxes with
					// at most one available factor are skipped.
					device.CanID = mbox.CanID;
					if (device.Dilution.AvailableFactors.Length <= 1)
						continue;

					// Both combos get the same items in the same order, so equal indices mean
					// equal CanIDs, which ComboBoxChanged relies on.
					m_comboAfter.Items.Add(mbox.CanID);
					m_comboBefore.Items.Add(mbox.CanID);

					if (mbox.CanID == m_iCanId)
						noPos = m_comboBefore.Items.Count - 1;
				}
            }

			// Puts the device back on the box the dialog was opened for, undoing the per-box
			// switching in the loop.
			m_device.CanID = m_iCanId;

			m_comboAfter.Left = xPos + 10;
			m_comboAfter.Top = m_labelAfter.Top - 2;
			m_comboBefore.Left = xPos + 10;
			m_comboBefore.Top = m_labelBefore.Top - 2;
			m_comboBefore.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboAfter.DropDownStyle = ComboBoxStyle.DropDownList;
			this.Controls.Add(m_comboAfter);
			this.Controls.Add(m_comboBefore);

			m_okButton = new TButtonX(rm, "OK");
			m_okButton.TabIndex = 1;
			m_okButton.Location = new Point(10, m_comboAfter.Bottom + 10);
			// OK stays disabled until ComboBoxChanged finds a valid pair.
			m_okButton.Enabled = false;
			m_okButton.Click += new EventHandler(OnOKButtonClick);
			this.Controls.Add(m_okButton);

			TButtonX m_cancelButton = new TButtonX(rm, "Cancel");
			m_cancelButton.TabIndex = 2;
			m_cancelButton.Location = new Point(25 + m_okButton.Width, m_comboAfter.Bottom + 10);
			m_cancelButton.Click += new EventHandler(OnCancelButtonClick);
			this.Controls.Add(m_cancelButton);

			this.AcceptButton = m_okButton;
			this.CancelButton = m_cancelButton;


			// Setting SelectedIndex raises ComboBoxChanged; both combos start on the own box, so
			// the equal indices keep OK disabled until the user changes one.
			m_comboAfter.SelectedIndex = noPos;
			m_comboBefore.SelectedIndex = noPos;

			this.Size = new System.Drawing.Size(501, m_okButton.Bottom + 50);
			this.ResumeLayout();

		}

		private void ComboBoxChanged(object sender, EventArgs e)
		{
			// Two picks of the same index, or an empty pick, can never form a pair.
			if (m_comboBefore.SelectedIndex == m_comboAfter.SelectedIndex || m_comboAfter.Text == "" || m_comboBefore.Text == "")
			{
				m_okButton.Enabled = false;
				return;
			}

			// Example: own CanID 5 with items 5 and 7: before 7, after 5 enables OK; with items 7
			// and 9 and picks 7 and 9, OK stays disabled because neither is 5.
			if (m_iCanId.ToString() == m_comboBefore.Text || m_iCanId.ToString() == m_comboAfter.Text)
				m_okButton.Enabled = true;
			else
				m_okButton.Enabled = false;
		}

		private void OnOKButtonClick(object sender, System.EventArgs e)
		{
            // Wegen #25672 wird die Verdünnung in Stufe 2 zur Ergebnissermittlung angezogen:
            // (CanID in der Anzeige ist NICHT die Stufe 2)
            int canid = m_device.CanID;
            // CanID is switched to the before box only for this query and then restored, so the
            // shared device is left where it was.
            m_device.CanID = this.CanIdBefore;
            bool bOnlyOverAll = m_device.Dilution.OnlyHasDilutionOverAll;
            m_device.CanID = canid;

            if (bOnlyOverAll)
            {
                // If the user declines, the method returns and the dialog stays open with
                // DialogResult still Cancel.
                if (!Error.showQuestionText(m_rm, 28127,
                    Localize.GetText(m_rm, "Error.28127_2").Trim()))
                    return;
            }

			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		private void OnCancelButtonClick(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		
	}

	/// <summary>
	/// CanId and t350 must be set before any call to SetDilutionFactor, because the override uses
	/// m_t350 directly.
	/// </summary>
	internal class DilutionDialog2010 : DilutionDialog
	{
		private int m_iCanId;
		private ElnoRex.Obbera350_2010.Obbera350_2010 m_t350;

		public DilutionDialog2010(System.Resources.ResourceManager rm, ElnoRex.IDilutive dillution) : base(rm, dillution)
		{
		}

		public int CanId
		{
			set 
			{
				this.m_iCanId = value;
			}
			get 
			{
				return this.m_iCanId;
			}
		}

		public ElnoRex.Obbera350_2010.Obbera350_2010 t350
		{
			set 
			{
				m_t350 = value;
			}
			get 
			{
				return m_t350;
			}
		}

		override protected void SetDilutionFactor(int iFactor)
		{
			// The shared device may have been switched to another box, so it is pointed back at
			// this dialog's CanID before the base applies the factor.
			m_t350.CanID = m_iCanId;
			base.SetDilutionFactor(iFactor);
		}

	}

	/// <summary>
	/// Lets the user pick one partner box by CAN ID; the caller reads SelectedCanId after OK.
	/// </summary>
	internal class TargetMessboxSelector : Form
	{
		private System.Resources.ResourceManager m_rm;
		private TComboBox		m_comboCanIds;
		private TButtonX		m_okButton;

		public TargetMessboxSelector(System.Resources.ResourceManager rm, Messboxes boxes)
		{
			const int topPos = 25;
			m_rm = rm;

			this.SuspendLayout();

			UltraToolbarsManager m_toolbarManager = new UltraToolbarsManager();
			m_toolbarManager.Office2007UICompatibility = true;
			m_toolbarManager.FormDisplayStyle = FormDisplayStyle.RoundedSizable;
			m_toolbarManager.DockWithinContainer = this;

			// 
			// Fromular
			//
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Text = rm.GetString("MessboxSelector.Header");
			this.ShowInTaskbar = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.BackColor = UIDefaults.BackColor;

			this.Icon = (System.Drawing.Icon) rm.GetObject("ObberaIcon");
			this.Location = new System.Drawing.Point(0, 0);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Size = new System.Drawing.Size(501, 200 + topPos);

			TInfoBox infoBox = new TInfoBox(rm.GetString("Info.MessboxSelector.Text"), 10, 10 + topPos, 475, 70);
			this.Controls.Add(infoBox);

			TLabel labelCanIds = new TLabel(rm.GetString("Column.CANID.Text"), 10, infoBox.Bottom + 10);
			this.Controls.Add(labelCanIds);

			m_comboCanIds = new Obbera.UI.Controls.TComboBox();

			// Only partner boxes are listed, in the order Values yields them.
			foreach (Messbox mbox in boxes.Values)
			{
				if (mbox.DeviceType == DeviceType.Partnerbox)
				{
					m_comboCanIds.Items.Add(mbox.CanID);
				}
			}

			// Preselects the first box so OK can start enabled; with no partner boxes the list is
			// empty and this assignment throws ArgumentOutOfRangeException.
			m_comboCanIds.SelectedIndex = 0;
			// Unlike the partner dialog, this combo sits just right of its single label.
			m_comboCanIds.Left = labelCanIds.Right + 10;
			m_comboCanIds.Top = labelCanIds.Top - 2;
			m_comboCanIds.DropDownStyle = ComboBoxStyle.DropDownList;
			this.Controls.Add(m_comboCanIds);

			m_okButton = new TButtonX(rm, "OK");
			m_okButton.TabIndex = 1;
			m_okButton.Location = new Point(10, m_comboCanIds.Bottom + 10);
			m_okButton.Enabled = true;
			m_okButton.Click += new EventHandler(OnOKButtonClick);
			this.Controls.Add(m_okButton);

			TButtonX cancelButton = new TButtonX(rm, "Cancel");
			cancelButton.TabIndex = 2;
			cancelButton.Location = new Point(25 + m_okButton.Width, m_comboCanIds.Bottom + 10);
			cancelButton.Click += new EventHandler(OnCancelButtonClick);
			this.Controls.Add(cancelButton);

			this.AcceptButton = m_okButton;
			this.CancelButton = cancelButton;

			this.Size = new System.Drawing.Size(501, m_okButton.Bottom + 50);
			this.ResumeLayout();
		}

		private void OnOKButtonClick(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}

		private void OnCancelButtonClick(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		public int SelectedCanId
		{
			get
			{
				// With DropDownList style, Text is the selected CanID, so parsing it gives the
				// chosen box.
				return int.Parse(m_comboCanIds.Text);
		    }
		}
	}

	/// <summary>
	/// Carries a device's CanID and new name; the parameterless constructor gives CanID 0 and an
	/// empty name, and both can be set later.
	/// </summary>
	public class DeviceNameChangedEventArgs : EventArgs
	{
		int m_iCanID;
		string m_strName;

		public DeviceNameChangedEventArgs()
		{
			this.m_iCanID = 0;
			this.m_strName = string.Empty;
		}
		

		public DeviceNameChangedEventArgs(int CanID, string Name)
		{
			this.m_iCanID = CanID;
			this.m_strName = Name;
		}

        public int CanID
        {
            get
            {
                return this.m_iCanID;
            }
            set
            {
                this.m_iCanID = value;
            }
        }

        public string Name
        {
            get
            {
                return this.m_strName;
            }
            set
            {
                this.m_strName = value;
            }
        }
    }


}
