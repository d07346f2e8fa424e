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

namespace Obbera.Modul.Obbera350.TabPages
{
  using Obbera350 = ElnoRex.Obbera350.Obbera350;
	/// <summary>
	/// Edits the NO2 addition percentage in the device's RGA parameter block. FillList reads the
	/// parameters when the tab is selected and builds a 0 to 100 numeric field. It disables the
	/// field if any sensor reports an N2 cell. m_bDirty does two jobs: it suppresses change events
	/// while the code fills the mask, and afterwards it marks a user edit that Apply writes back
	/// with a read-modify-write of the parameter block.
	/// </summary>
	internal class TabPageNO2Addition : TabPageConfig
	{
		private ResourceManager	m_rm;
		private Database		m_database;

		Obbera350				m_device = null;
		bool					m_bConnected = false;
		Messbox					m_messbox = null;
		TInfoBox				m_infoBox;
		TEntryMask				m_entryMask;
		/// <summary>
		/// True while filling, so that filling raises no change notice, and true after the first
		/// user edit; Apply writes only when it is set.
		/// </summary>
		bool					m_bDirty = false;

		public TabPageNO2Addition(ResourceManager rm, Database database)
		{
			m_rm = rm;
			m_database = database;
			m_messbox = null;
			m_bDirty = false;
			Text = Localize.GetText(m_rm, "Tab.NO2Addition.Text");
		}

		public override void Init()
		{
			TabPage.AutoScroll = true;
			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
			this.TabPage.Controls.Add(m_infoBox);

			m_entryMask = new TEntryMask();
			m_entryMask.Left = 10;
			m_entryMask.Top = 10;
			m_entryMask.TextChanged += new System.EventHandler(OnEntryMaskChanged);
			this.TabPage.Controls.Add(m_entryMask);

			m_bConnected = false;
			this.TabPage.Resize += new System.EventHandler(OnResizePage);
			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
		}

		private void OnResizePage(object sender, System.EventArgs e)
		{
			m_infoBox.Width = this.TabPage.Width - 30;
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
			// The mask is emptied on every call, even when the tab is not selected and nothing is
			// read back.
			m_entryMask.Clear();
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

			// Reads from the device only when connected, with a box set, and this tab selected.
			if (!m_bConnected || m_messbox == null || !Selected)
				return;

			try
			{
				// Set before filling so that the mask's TextChanged does not count as a user edit;
				// reset at the end.
				m_bDirty = true;
				m_device.CanID = m_messbox.CanID;
				ParameterRGA350 rga = m_device.ParameterRGA;

				// Numeric field limited to 0 through 100, with the percent sign shown in a
				// separate label column.
				m_entryMask.AddLineNumericUpDownLabel(Localize.GetText(m_rm, "Label.NO2Addition.Text"), "NO2Addition", 100, 0, 100, "Percent", 100);

				FieldList fieldsShow = new FieldList();
				fieldsShow.AddField("NO2Addition", rga.NO2Addition.ToString());
				fieldsShow.AddField("Percent", "%");
				
                m_entryMask.Fill(fieldsShow);

				Sensor350[] aSensors = m_device.GetSensorData();
				m_entryMask.Enabled = true;
				
                
                // One sensor with an N2 cell is enough to make the field read-only.
                for (int i = 0; i < aSensors.Length; i++)
				{
					if (aSensors[i].CellType == CellTypes.N2)
					{
						m_entryMask.Enabled = false;
						break;
					}
				}
				m_bDirty = false;
				m_infoBox.Hide();
			}
			catch
			{
				// On any read failure the mask stays empty and the info box is shown.
				m_bDirty = false;
				m_entryMask.Clear();
				m_infoBox.Show();
			}
		}

		private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
		{
			if (e.Tab == this && m_bConnected
				&& !this.IsUpdating)
			{
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				m_infoBox.Text = Localize.GetText(m_rm, "Infobox.WaitReading.Text");
				this.TabPage.Refresh();
				FillList();
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}
		}

		private void OnEntryMaskChanged(object sender, System.EventArgs e)
		{
			// Only the first edit after a fill calls OnValuesChanged; later edits see m_bDirty
			// already set.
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

				m_device.CanID = m_messbox.CanID;
				// Reads the current parameter block and changes only NO2Addition, so that the
				// device keeps its other RGA settings.
				ParameterRGA350 rga = m_device.ParameterRGA;
				rga.NO2Addition = Convert.ToInt32(fields.GetField("NO2Addition"));
				m_device.ParameterRGA = rga;
			}
			m_bDirty = false;
			return true;
		}
	}
}
