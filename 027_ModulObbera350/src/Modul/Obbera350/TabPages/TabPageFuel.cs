/*
 * Lets the user view and edit the fuel table of a connected box and pick which fuel is active.
 * FillList reads the fuel array from the device into a list view and a combo box. Selecting a row
 * calls OnFuelChanged, which first saves the edits of the previous fuel through SaveFuelData and
 * then loads the selected fuel into the entry mask. Apply saves pending edits, marks the fuel
 * chosen in the combo as active and writes the whole array back, after a password prompt if the
 * device has a password set. Reading waits until the tab is selected.
 */
using System;
using System.Data;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using DalmeRex;
using BrateVan;
using ElnoRex;
using ElnoRex.Obbera350;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Obbera350.TabPages
{
  using Obbera350 = ElnoRex.Obbera350.Obbera350;
	internal class TabPageFuel: TabPageConfig
	{
		private ResourceManager	m_rm;
		private Database		m_database;

		Obbera350				m_device = null;
		bool					m_bConnected = false;
		Messbox					m_messbox = null;
		TInfoBox				m_infoBox;
		ListView				m_listView;
		TEntryMask				m_entryMask;
		TButtonX				m_buttonDefault;
		TButtonX				m_buttonFuelCoeff;
		/// <summary>
		/// Fuel records read from the device in FillList; edits change these records in place, and
		/// Apply writes the whole array back.
		/// </summary>
		ElnoRex.Obbera350.FuelData350[]			m_fuelData = null;
		/// <summary>
		/// Index into m_fuelData of the fuel shown in the entry mask, or -1 when none is shown;
		/// SaveFuelData and OnButtonDefault use it to know which record to change.
		/// </summary>
		int						m_iActualFuel = -1;
		/// <summary>
		/// Nesting counter rather than a flag, because OnFuelChanged runs inside FillList's own
		/// increment; while it is above zero, change events count as program filling, not user
		/// edits.
		/// </summary>
		int						m_bReadData = 0;
		/// <summary>
		/// Set only by user typing; SaveFuelData copies the mask back into m_fuelData only when it
		/// is true, so unedited fuels are never marked Changed.
		/// </summary>
		bool					m_bFuelChanged = false;

		System.Windows.Forms.Panel	m_panelEntryMask;
		TLabel					m_labelActualFuel;
		TComboBox				m_comboActualFuel;

		/// <summary>
		/// These limits serve both as the range text shown beside each field and as the bounds
		/// checked in SaveFuelData.
		/// </summary>
		float					fMinO2Ref = 0.0f;
		float					fMaxO2Ref = 25.0f;
		float					fMinCO2max = 0.0f;
		float					fMaxCO2max = 25.5f;

		public TabPageFuel(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;
			m_messbox = null;
			m_fuelData = null;
			m_iActualFuel = -1;
			m_bReadData = 0;
			Text = Localize.GetText(m_rm, "Tab.Fuel.Text");
		}

		public override void Init()
		{
			TabPage.AutoScroll = true;
			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
			TabPage.Controls.Add(m_infoBox);

			m_listView = new ListView();
			m_listView.View = View.Details;
			m_listView.FullRowSelect = true;
			m_listView.GridLines = true;
			m_listView.HideSelection = false;
			m_listView.Activation = ItemActivation.Standard;
			m_listView.LabelEdit = false;
			m_listView.MultiSelect = false;
			m_listView.Left = 10;
			m_listView.Top = 10;
			m_listView.Width = 200;
			m_listView.Height = 180;
			m_listView.Hide();
			m_listView.SelectedIndexChanged += new System.EventHandler(OnFuelChanged);
			m_listView.Columns.Add(m_rm.GetString("Column.Fuels.Text"), -2, HorizontalAlignment.Left);
			this.TabPage.Controls.Add(m_listView);

			m_panelEntryMask = new System.Windows.Forms.Panel();
			// The entry mask panel sits 30 pixels right of the list view; the label, combo and
			// buttons are placed relative to it in OnResizePage.
			m_panelEntryMask.Left = m_listView.Right + 30;
			m_panelEntryMask.Top = m_listView.Top;
			m_panelEntryMask.BackColor = Color.Transparent;
			m_panelEntryMask.AutoScroll = true;
			this.TabPage.Controls.Add(m_panelEntryMask);

			m_entryMask = new TEntryMask();
			m_entryMask.Left = 0;
			m_entryMask.Top = 0;
			m_entryMask.TextChanged += new System.EventHandler(OnTextChanged);
			m_panelEntryMask.Controls.Add(m_entryMask);

			m_labelActualFuel = new TLabel();
			m_labelActualFuel.AutoSize = true;
			m_labelActualFuel.Text = Localize.GetText(m_rm, "Label.ActualFuel.Text");
			m_labelActualFuel.Top = m_listView.Top;
			m_labelActualFuel.Hide();
			this.TabPage.Controls.Add(m_labelActualFuel);

			m_comboActualFuel = new TComboBox();
			m_comboActualFuel.Top = m_labelActualFuel.Bottom + 6;
			m_comboActualFuel.Width = 200;
			m_comboActualFuel.SelectedIndexChanged += new System.EventHandler(OnActualFuelChanged);
			m_comboActualFuel.Hide();
			this.TabPage.Controls.Add(m_comboActualFuel);

			m_buttonDefault = new TButtonX(m_rm, "DefaultSettings");
			m_buttonDefault.Left = m_entryMask.Left;
			m_buttonDefault.Click += new System.EventHandler(OnButtonDefault);
			this.TabPage.Controls.Add(m_buttonDefault);

			m_buttonFuelCoeff = new TButtonX(m_rm, "FuelCoeff");
			m_buttonFuelCoeff.Click += new System.EventHandler(OnFuelCoeff);
			this.TabPage.Controls.Add(m_buttonFuelCoeff);

			m_bConnected = false;

			this.TabPage.Resize += new System.EventHandler(OnResizePage);
			// The device is read only when this tab becomes selected, not in Init.
			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
		}

		private void OnResizePage(object sender, System.EventArgs e)
		{
			m_infoBox.Width = this.TabPage.Width - 30;
			m_listView.Height = this.TabPage.Height - 30;
			// Example: page height 400 gives a list height of 370 and a list bottom of 380, so the
			// buttons sit at 380 minus their height, and the panel ends 10 pixels above them.
			int iTop = m_listView.Bottom - m_buttonDefault.Height;
			m_panelEntryMask.Height = iTop - 10 - m_panelEntryMask.Top;
			m_panelEntryMask.Width = m_entryMask.Width + 30;
			m_labelActualFuel.Left = m_panelEntryMask.Right + 20;
			m_comboActualFuel.Left = m_labelActualFuel.Left;
			m_buttonDefault.Top = iTop;
			m_buttonFuelCoeff.Top = iTop;
			m_buttonDefault.Left = m_panelEntryMask.Left;
			m_buttonFuelCoeff.Left = m_buttonDefault.Right + 15;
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
			// Every refill drops the previous fuel data and selection, so stale indices cannot
			// point into a newly read array.
			m_fuelData = null;
			m_listView.Items.Clear();
			m_comboActualFuel.Items.Clear();
			m_iActualFuel = -1;

			// Only the four listed device types show this tab; any other type, or a missing
			// connection or box, hides it.
			if (m_messbox != null && m_bConnected)
			{
				switch (m_messbox.DeviceType)
				{
					case DeviceType.obbera330i: 
					case DeviceType.obbera350: 
					case DeviceType.obbera350M: 
					case DeviceType.obbera350XL: 
						Visible = true;
						break;
					default:
						Visible = false;
						break;
				}
			}
			else
			{
				Visible = false;
			}

			// When the tab is not selected, only visibility is updated; the slow device read
			// happens later through OnSelectedTabChanged.
			if (!m_bConnected || m_messbox == null || !Selected)
				return;

			if (m_messbox.DeviceType != DeviceType.obbera350M && m_messbox.DeviceType != DeviceType.obbera350 &&
				m_messbox.DeviceType != DeviceType.obbera350XL && m_messbox.DeviceType != DeviceType.obbera330i)
			{
				m_listView.Hide();
				m_infoBox.Show();
				return;
			}

			try
			{
				// The box's CanID is set on the device before each read or write in this class.
				m_device.CanID = m_messbox.CanID;
				m_fuelData = m_device.FuelList;

				// Populating the combo and selecting a list row raise selection events; the
				// counter keeps them from reporting user changes.
				m_bReadData++;
				for (int i = 0; i < m_fuelData.Length; i++)
				{
					m_listView.Items.Add(m_fuelData[i].Name);
					m_comboActualFuel.Items.Add(m_fuelData[i].Name);
					// The combo ends up on the last fuel the device reports as active.
					if (m_fuelData[i].IsActive)
						m_comboActualFuel.SelectedIndex = m_comboActualFuel.Items.Count - 1;
				}

				if (m_listView.Items.Count > 0)
					m_listView.Items[0].Selected = true;
				m_bReadData--;

				m_listView.Show();
				m_labelActualFuel.Show();
				m_comboActualFuel.Show();
				m_infoBox.Hide();
			}
			catch
			{
				m_labelActualFuel.Hide();
				m_comboActualFuel.Hide();
				m_listView.Hide();
				m_infoBox.Show();
			}
		}

		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			// Reads only for this tab, only when connected, and only outside a bulk update.
			if (e.Tab == this && m_bConnected
				&& !this.IsUpdating)
			{
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				m_infoBox.Text = Localize.GetText(m_rm, "Infobox.WaitReading.Text");
				// The wait text is painted before the blocking device read in FillList.
				this.TabPage.Refresh();
				FillList();
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
		}

		private void OnButtonDefault(object sender, System.EventArgs e)
		{
			if (m_iActualFuel < 0)
				return;
			// Restores the device's own default O2 reference and CO2max for the shown fuel.
			m_fuelData[m_iActualFuel].O2Bezug = m_fuelData[m_iActualFuel].O2BezugDef;
			m_fuelData[m_iActualFuel].CO2Max = m_fuelData[m_iActualFuel].CO2MaxDef;
			// Cleared so that the SaveFuelData call inside OnFuelChanged does not overwrite the
			// restored defaults with the old mask text.
			m_bFuelChanged = false;
			// Redraws the mask for the still-selected row, now showing the default values.
			OnFuelChanged(this, System.EventArgs.Empty);
			m_fuelData[m_iActualFuel].Changed = true;
			OnValuesChanged();
		}

		private void OnFuelChanged(object sender, System.EventArgs e)
		{
			// Edits to the fuel shown so far are saved before the mask is cleared and rebuilt.
			SaveFuelData();
			m_iActualFuel = -1;
			m_entryMask.Clear();

			if (m_listView.SelectedIndices.Count < 1)
				return;

			m_bReadData++;

			int iSelected = m_listView.SelectedIndices[0];

			m_entryMask.AddLineTextLabel(Localize.GetText(m_rm, "Label.O2Base.Text"), "O2Ref", 100, 64, TEntryMaskFilter.Float, true, "UnitO2Ref", 100);
			m_entryMask.AddLineTextLabel(Localize.GetText(m_rm, "Label.CO2max.Text"), "CO2max", 100, 64, TEntryMaskFilter.Float, true, "UnitCO2max", 100);

			FieldList fieldsShow = new FieldList();
			fieldsShow.AddField("Name", m_fuelData[iSelected].Name);
			// CO2max and O2 reference are shown with one decimal and coefficients with four, as in
			// 12.3 and 0.6800.
			fieldsShow.AddField("CO2max", m_fuelData[iSelected].CO2Max.ToString("F1"));
			fieldsShow.AddField("O2Ref", m_fuelData[iSelected].O2Bezug.ToString("F1"));
			// The unit column shows the valid range, for example "% (0.0 ... 25.5)" for CO2max.
			fieldsShow.AddField("UnitCO2max", "% (" + fMinCO2max.ToString("F1") + " ... " + fMaxCO2max.ToString("F1") + ")");
			fieldsShow.AddField("UnitO2Ref", "% (" + fMinO2Ref.ToString("F1") + " ... " + fMaxO2Ref.ToString("F1") + ")");

			// Only user fuels show their coefficients; field names Coeff0, Coeff1 and so on match
			// array indices, and SaveFuelData reads them back under the same names.
			if (m_fuelData[iSelected].UserFuel)
			{
				for (int i = 0; i < m_fuelData[iSelected].Coeff.Length; i++)
				{
					m_entryMask.AddLineText(m_fuelData[iSelected].CoeffName[i], "Coeff" + i.ToString(), 100, 64, TEntryMaskFilter.Float, true);
					fieldsShow.AddField("Coeff" + i.ToString(), m_fuelData[iSelected].Coeff[i].ToString("F4"));
				}
				m_buttonFuelCoeff.Enabled = true;
			}
			else
				m_buttonFuelCoeff.Enabled = false;

			m_entryMask.Fill(fieldsShow);

			m_iActualFuel = iSelected;
			m_bFuelChanged = false;
			m_bReadData--;

			// Re-runs the layout because the rebuilt mask may have a different width.
			OnResizePage(this, System.EventArgs.Empty);
		}

		private void OnFuelCoeff(object sender, System.EventArgs e)
		{
			UserFuelDialog dialog = new UserFuelDialog(350, TLossCoeffType.ABH2OVLmin);
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			FieldList fields = new FieldList();
			fields.AddField("CO2max", dialog.CO2max.ToString("F1"));
			fields.AddField("Coeff0", dialog.FBr.ToString("F4"));
			// The dialog's loss type decides whether ten coefficients (Coeff0 to Coeff9) or five
			// (Coeff0 to Coeff4) are filled.
			switch (dialog.TLossCoeffType)
			{
				case TLossCoeffType.HelpBrennwNettoAbhH2OmaxVLmin:
					fields.AddField("Coeff1", dialog.Kgr.ToString("F4"));
					fields.AddField("Coeff2", dialog.Knet.ToString("F4"));
					fields.AddField("Coeff3", dialog.H2Omaxtr.ToString("F4"));
					fields.AddField("Coeff4", dialog.VLmin.ToString("F4"));
					fields.AddField("Coeff5", dialog.Qgr.ToString("F4"));
					fields.AddField("Coeff6", dialog.Qnet.ToString("F4"));
					fields.AddField("Coeff7", dialog.K1.ToString("F4"));
					fields.AddField("Coeff8", dialog.H.ToString("F4"));
					fields.AddField("Coeff9", dialog.MH2O.ToString("F4"));
					break;
				default:
					fields.AddField("Coeff1", dialog.A2.ToString("F4"));
					fields.AddField("Coeff2", dialog.B.ToString("F4"));
					fields.AddField("Coeff3", dialog.H2Omaxtr.ToString("F4"));
					fields.AddField("Coeff4", dialog.VLmin.ToString("F4"));
					break;
			}
			// Only the mask is updated here; the values reach m_fuelData when SaveFuelData later
			// reads the mask.
			m_entryMask.Fill(fields);
			return;
		}

		private void OnTextChanged(object sender, System.EventArgs e)
		{
			// Ignores text changes made while the code itself is filling the mask.
			if (m_bReadData > 0)
				return;
			m_bFuelChanged = true;
			OnValuesChanged();
		}

		private void OnActualFuelChanged(object sender, System.EventArgs e)
		{
			if (m_bReadData > 0)
				return;
			OnValuesChanged();
		}

		public override bool Apply()
		{
			// A failed save, such as an out-of-range CO2max, stops Apply before anything is
			// written.
			if (!SaveFuelData())
				return false;
			if (m_fuelData != null)
			{
				string strActiveName = m_comboActualFuel.SelectedItem == null ? null : m_comboActualFuel.SelectedItem.ToString();

				bool bActive;
				for (int i = 0; i < m_fuelData.Length; i++)
				{
					bActive = m_fuelData[i].IsActive;
					// Fuels are matched to the combo selection by name; Changed is set only where
					// the active state flips, so switching from A to B marks just those two.
					if (m_fuelData[i].Name == strActiveName)
						m_fuelData[i].IsActive = true;
					else
						m_fuelData[i].IsActive = false;
					if (bActive != m_fuelData[i].IsActive)
						m_fuelData[i].Changed = true;
				}

				m_device.CanID = m_messbox.CanID;
				// With a non-empty device password, the entry must match exactly, or an error is
				// shown and nothing is written.
				string strPwd = m_device.Password;
				if (strPwd.Length > 0)
				{
					SimpleEntry dialogPwd = new SimpleEntry();
					dialogPwd.TextLabel = Localize.GetText(m_rm, "Label.PasswordRequired.Text");
					dialogPwd.IsPassword = true;
					dialogPwd.MaxLength = 8;
					dialogPwd.ShowDialog();
					if (dialogPwd.TextEntry != strPwd)
					{
						Error.showError(m_rm, 22026);
						return false;
					}
				}
				// The whole array, including unchanged records, is assigned back to the device in
				// one step.
				m_device.FuelList = m_fuelData;
			}
			
			return true;
		}

		private bool SaveFuelData()
		{
			// There is nothing to save unless the user edited a shown fuel outside a program fill.
			if (!m_bFuelChanged)
				return true;
			if (m_iActualFuel < 0)
				return true;
			if (m_fuelData == null)
				return true;
			if (m_bReadData > 0)
				return true;

			FieldList fields = new FieldList();
			m_entryMask.Read(fields);
			try
			{
				// Uses current-culture number parsing; text that cannot be parsed lands in the
				// outer catch and the method returns false.
				float fCO2Max = Convert.ToSingle(fields.GetField("CO2max"));
				float fO2Ref = Convert.ToSingle(fields.GetField("O2Ref"));
				// Example: a CO2max of 26.0 exceeds 25.5, so an error naming the CO2max field is
				// shown and no value is stored.
				if (fCO2Max < fMinCO2max || fCO2Max > fMaxCO2max)
				{
					Error.showErrorText(m_rm, 22018, Localize.GetText(m_rm, "Label.CO2max.Text"));
					return false;
				}
				if (fO2Ref < fMinO2Ref || fO2Ref > fMaxO2Ref)
				{
					Error.showErrorText(m_rm, 22018, Localize.GetText(m_rm, "Label.O2Base.Text"));
					return false;
				}
				if (m_fuelData[m_iActualFuel].UserFuel)
				{
					for (int i = 0; i < m_fuelData[m_iActualFuel].Coeff.Length; i++)
					{
						try
						{
							// A coefficient that cannot be parsed keeps its previous value without
							// an error.
							m_fuelData[m_iActualFuel].Coeff[i] = Convert.ToSingle(fields.GetField("Coeff" + i.ToString()));
						}
						catch
						{
						}
					}
				}

				// All checks have passed at this point, so the record is updated and flagged for
				// writing.
				m_fuelData[m_iActualFuel].CO2Max = fCO2Max;
				m_fuelData[m_iActualFuel].O2Bezug = fO2Ref;
				m_fuelData[m_iActualFuel].Changed = true;
			}
			catch
			{
				return false;
			}
			return true;
		}
	}
}
