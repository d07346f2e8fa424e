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
using Obbera.UI.Errors;

namespace Obbera.Modul.Obbera350.TabPages
{
  using Obbera350 = ElnoRex.Obbera350.Obbera350;
	/// <summary>
	/// Lets the user change the device password through two 8-character text fields, old and new.
	/// FillList builds the fields whenever a supported box is connected. Apply checks the old entry
	/// and writes the new one only after the user has edited the fields.
	/// </summary>
	internal class TabPagePassword : TabPageConfig
	{
		private ResourceManager	m_rm;
		private Database		m_database;

		Obbera350				m_device = null;
		bool					m_bConnected = false;
		Messbox					m_messbox = null;
		TEntryMask				m_entryMask;
		/// <summary>
		/// Suppresses the change notice while the fields are built and afterwards marks that the
		/// user has typed something.
		/// </summary>
		bool					m_bDirty = false;

		public TabPagePassword(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;
			m_messbox = null;
			m_bDirty = false;
			Text = Localize.GetText(m_rm, "Tab.Password.Text");
		}

		public override void Init()
		{
			m_entryMask = new TEntryMask();
			m_entryMask.Left = 10;
			m_entryMask.Top = 10;
			m_entryMask.TextChanged += new System.EventHandler(OnEntryMaskChanged);
			this.TabPage.Controls.Add(m_entryMask);
			m_bConnected = false;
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
			// Visibility follows the same rule as the other tabs: only the four listed device
			// types, and only with a connection and a box.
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

			// Unlike the fuel and NO2 tabs, this tab rebuilds its fields without checking whether
			// it is selected.
			if (!m_bConnected || m_messbox == null)
				return;
			try
			{
				m_device.CanID = m_messbox.CanID;
				// Held true while the fields are added so that building them raises no change
				// notice.
				m_bDirty = true;
				m_entryMask.Clear();
				m_entryMask.AddLineText(Localize.GetText(m_rm, "Label.OldPassword.Text"), "OldPassword", 100, 8);
				m_entryMask.AddLineText(Localize.GetText(m_rm, "Label.NewPassword.Text"), "NewPassword", 100, 8);
				m_bDirty = false;
			}
			catch
			{
			}
		}

		private void OnEntryMaskChanged(object sender, System.EventArgs e)
		{
			// Notifies only once per fill, on the first edit.
			if (!m_bDirty)
			{
				OnValuesChanged();
				m_bDirty = true;
			}
		}

		public override bool Apply()
		{
			if (m_bDirty)
			{
				FieldList fields = new FieldList();
				m_entryMask.Read(fields);

				string strOld = fields.GetField("OldPassword");
				string strNew = fields.GetField("NewPassword");
				// Apply fails with an error unless the old entry matches either the fixed literal
				// or the password the device reports; nothing is written in that case.
				if (strOld != "8989" && strOld != m_device.Password)
				{
					Error.showError(m_rm, 22025);
					return false;
				}
				m_device.CanID = m_messbox.CanID;
				// The new entry is written as typed, so an empty new field sets an empty password.
				m_device.Password = strNew;
			}
			m_bDirty = false;
			return true;
		}
	}
}
