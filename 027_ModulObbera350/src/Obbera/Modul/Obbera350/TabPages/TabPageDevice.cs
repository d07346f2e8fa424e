/*
 * Shows the identity and program status of the selected messbox in a display list, lets the user
 * start, stop or delete its program, and lets them edit its name and bus address. The Connected
 * setter and SetActualMessbox both end in FillList, which points the shared device object at the
 * box through CanID, reads its values, and decides which buttons and editors are shown or enabled.
 * User edits raise OnValuesChanged and mark the page dirty, and Apply later writes only the values
 * that differ from the device. Init has to run before Connected or SetActualMessbox, because
 * FillList uses the controls it creates.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;


using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Dialogs;
using SydaTia;
using ElnoRex;
using ElnoRex.Obbera350;
using BrateVan;

namespace Obbera.Modul.Obbera350.TabPages
{
	internal class TabPageDevice : TabPageConfig
	{
		private ResourceManager m_rm;
		private DalmeRex.Database m_database;
		/// <summary>
		/// Shared device object; each read or write first sets its CanID to the selected box's
		/// CanID so that the call reaches that box.
		/// </summary>
		private ElnoRex.Obbera350.Obbera350 m_device;
		/// <summary>
		/// Set only through Connected; together with a non-null m_messbox it decides whether the
		/// page is shown at all.
		/// </summary>
		private bool m_bConnected;

		private Obbera.UI.Controls.TDisplayList m_listDevice;
		private Obbera.UI.Controls.TButtonX m_buttonStart;
		private Obbera.UI.Controls.TButtonX m_buttonStop;
		private Obbera.UI.Controls.TButtonX m_buttonDelete;

		private System.Windows.Forms.Label m_labelDeviceName;
		private System.Windows.Forms.TextBox m_textDeviceName;

		private System.Windows.Forms.Label m_labelBusAddress;
		private System.Windows.Forms.NumericUpDown m_upDownBusAddress;


		/// <summary>
		/// The box this page describes; null until SetActualMessbox, and while it is null the list
		/// stays empty and the page hidden.
		/// </summary>
		private Messbox m_messbox;
		/// <summary>
		/// Set by a user edit of name or bus address; Apply writes nothing while it is false, and a
		/// successful FillList clears it.
		/// </summary>
		private bool m_bDirty;
		/// <summary>
		/// Raised while FillList writes the editors, so the change events that writing fires are
		/// not taken as user edits.
		/// </summary>
		private bool m_bUpdateList;

		// ******************************************************************************************
		public TabPageDevice(ResourceManager rm, DalmeRex.Database database)
			: base()
		{
			m_rm = rm;
			m_database = database;
			m_messbox = null;
			m_bDirty = false;
			m_bUpdateList = false;

			Key = "Device";
			Text = SydaTia.Localize.GetText(m_rm, "Tab.Device.Text");
		}

		// ******************************************************************************************
		public override void Init()
		{
			TabPage.AutoScroll = true;

			// ---------------------------
			m_listDevice = new TDisplayList();
			m_listDevice.Location = new System.Drawing.Point(10, 10);
			TabPage.Controls.Add(m_listDevice);

			// ---------------------
			m_buttonStart = new TButtonX(m_rm, "Start");
			m_buttonStart.Click += new System.EventHandler(this.OnStartClicked);
			TabPage.Controls.Add(m_buttonStart);

			m_buttonStop = new TButtonX(m_rm, "Stop");
			m_buttonStop.Click += new System.EventHandler(this.OnStopClicked);
			TabPage.Controls.Add(m_buttonStop);

			m_buttonDelete = new TButtonX(m_rm, "Delete");
			m_buttonDelete.Click += new System.EventHandler(this.OnDeleteClicked);
			TabPage.Controls.Add(m_buttonDelete);


			// ---------------------
			m_labelDeviceName = new TLabel();
			m_labelDeviceName.Text = SydaTia.Localize.GetText(m_rm, "Label.DeviceName.Text");
			TabPage.Controls.Add(m_labelDeviceName);

			m_textDeviceName = new TTextBox();
			m_textDeviceName.Width = 150;
			m_textDeviceName.MaxLength = 20;
			m_textDeviceName.TextChanged += new EventHandler(OnTextChanged);
			this.TabPage.Controls.Add(m_textDeviceName);

			// ---------------------
			m_labelBusAddress = new TLabel();
			m_labelBusAddress.Text = SydaTia.Localize.GetText(m_rm, "Label.CANID.Text");
			TabPage.Controls.Add(m_labelBusAddress);

			m_upDownBusAddress = new NumericUpDown();
			// 3 to 127 is the starting range; FillList lowers Minimum to 1 for boxes at address 1
			// or of type Obbera349.
			m_upDownBusAddress.Minimum = 3;
			m_upDownBusAddress.Maximum = 127;
			m_upDownBusAddress.Width = 150;
			// Both editors share OnTextChanged, so a changed address is handled exactly like a
			// changed name.
			m_upDownBusAddress.ValueChanged += new EventHandler(OnTextChanged);
			this.TabPage.Controls.Add(m_upDownBusAddress);

			// -----------
			TabPage.Resize += new EventHandler(OnResizePage);

			m_bConnected = false;
		}

		// ******************************************************************************************
		private void OnResizePage(object sender, EventArgs e)
		{
			SetPosition();
		}

		// ******************************************************************************************
		private void SetPosition()
		{
			// The three buttons sit in a row 20 pixels under the list, 15 pixels apart, and the
			// two labels follow 30 pixels below the buttons.
			m_buttonStart.Left = m_listDevice.Left;
			m_buttonStart.Top = m_listDevice.Bottom + 20;
			m_buttonStop.Left = m_buttonStart.Right + 15;
			m_buttonStop.Top = m_buttonStart.Top;
			m_buttonDelete.Left = m_buttonStop.Right + 15;
			m_buttonDelete.Top = m_buttonStart.Top;

			
			m_labelDeviceName.Left = m_listDevice.Left;
			m_labelDeviceName.Top = m_buttonStart.Bottom + 30;

			m_labelBusAddress.Left = m_listDevice.Left;
			m_labelBusAddress.Top = m_labelDeviceName.Bottom + 8;

			// Both editors start 10 pixels right of the wider label, e.g. label right edges 90 and
			// 120 give the editors Left 130.
			int nWidth = m_labelDeviceName.Right;
			if ( m_labelBusAddress.Right > nWidth )
				nWidth = m_labelBusAddress.Right;

			m_textDeviceName.Left = nWidth + 10;
			// Editors sit 2 pixels higher than their labels so the texts line up.
			m_textDeviceName.Top = m_labelDeviceName.Top - 2;

			m_upDownBusAddress.Left = nWidth + 10;
			m_upDownBusAddress.Top = m_labelBusAddress.Top - 2;


		}
	
		// ******************************************************************************************
		public override ElnoRex.Obbera350.Obbera350 Device
		{
			get { return m_device; }
			set { m_device = value; }
		}

		// ******************************************************************************************
		public override bool Connected
		{
			set
			{
				m_bConnected = value;
				// Connecting or disconnecting rebuilds the list at once, which also shows or hides
				// the whole page.
				FillList();
			}
		}

		// ******************************************************************************************
		public override void SetActualMessbox(ElnoRex.Obbera350.Messbox messbox)
		{
			// Selecting the tab first brings the device view forward whenever a box is chosen.
			this.Selected = true;
			m_messbox = messbox;
			FillList();
		}
	
		// ******************************************************************************************
		private	void FillList()
		{
			// All buttons start disabled; only the program-state switch below enables those valid
			// for the current state.
			m_buttonStart.Enabled = false;
			m_buttonStop.Enabled = false;
			m_buttonDelete.Enabled = false;
			if ( m_messbox != null && m_bConnected )
				base.Visible = true;
			else
				base.Visible = false;

			if ( !m_bConnected || m_messbox == null )
			{
				m_listDevice.Clear();
				m_labelDeviceName.Hide();
				m_textDeviceName.Hide();
				m_labelBusAddress.Hide();
				m_upDownBusAddress.Hide();
				return;
			}

			try
			{
				m_bUpdateList = true;

				// Retarget before any read so every value below comes from the selected box.
				m_device.CanID = m_messbox.CanID;
				bool bCanDoMeasurements = CanDoMeasurements();

				m_listDevice.Clear();


				m_listDevice.AddLine(SydaTia.Localize.GetText(m_rm, "Label.CANID.Text"), 			m_messbox.CanID.ToString());
				m_listDevice.AddLine(SydaTia.Localize.GetText(m_rm, "Label.DeviceType.Text"),		SydaTia.Localize.GetText(m_rm, "Device." + m_messbox.DeviceType.ToString()));
				// The serial number is padded to eight digits, e.g. 1234 becomes "00001234".
				m_listDevice.AddLine(SydaTia.Localize.GetText(m_rm, "Label.SerialNumber.Text"),	m_device.ActualSerialNumber.ToString().PadLeft(8, '0'));
				m_listDevice.AddLine(SydaTia.Localize.GetText(m_rm, "Label.FirmwareVersion.Text"),	m_device.FirmwareVersion);

				if ( bCanDoMeasurements )
				{
					m_listDevice.AddLine(SydaTia.Localize.GetText(m_rm, "Label.MultiplePrograms.Text"),	m_messbox.HasMultiplePrograms ? SydaTia.Localize.GetText(m_rm, "Label.Yes.Text") : SydaTia.Localize.GetText(m_rm, "Label.No.Text"));
				}

				m_listDevice.AddLine(SydaTia.Localize.GetText(m_rm, "Label.FreeMemory.Text"),	m_device.FreeMemory.ToString() + " %");

				
				if ( bCanDoMeasurements )
				{
					ElnoRex.Obbera350.ProgramState state = m_device.ProgramState;
					String sState = String.Empty;
					// Running enables Stop only, Terminated enables Delete only, Waiting enables
					// Start and Delete; any other state adds no line and leaves all three buttons
					// disabled.
					switch ( state )
					{
						case ProgramState.Running:
							sState = SydaTia.Localize.GetText(m_rm, "State.Running");
							m_buttonStop.Enabled = true;
							break;
						case ProgramState.Terminated:
							sState = SydaTia.Localize.GetText(m_rm, "State.Terminated");
							m_buttonDelete.Enabled = true;
							break;
						case ProgramState.Waiting:
							sState = SydaTia.Localize.GetText(m_rm, "State.Waiting");
							m_buttonStart.Enabled = true;
							m_buttonDelete.Enabled = true;
							break;
					}
					if ( sState.Length > 0 )
						m_listDevice.AddLine(SydaTia.Localize.GetText(m_rm, "Label.ProgramState.Text"),	sState);

					m_buttonStart.Show();
					m_buttonStop.Show();
					m_buttonDelete.Show();
				}
				else
				{
					m_buttonStart.Hide();
					m_buttonStop.Hide();
					m_buttonDelete.Hide();
				}


				// ---------
				// Name and Bus Address
				m_textDeviceName.Text = m_device.DeviceName;

				int nBusAddress = m_device.BusAddress;
				// Minimum is lowered to 1 before Value is set, because NumericUpDown throws when
				// Value is below Minimum, which would land in the catch below. Raising Minimum
				// back to 3 moves a smaller Value up to 3, and m_bUpdateList keeps that from
				// counting as an edit.
				if ( nBusAddress == 1 || m_device.DeviceType == DeviceType.Obbera349 )
				{
					m_labelBusAddress.Hide();
					m_upDownBusAddress.Hide();
					m_upDownBusAddress.Minimum = 1;
				}
				else
				{
					m_labelBusAddress.Show();
					m_upDownBusAddress.Show();
					m_upDownBusAddress.Minimum = 3;
				}
				// A stored address above 127 throws here and ends in the catch.
				m_upDownBusAddress.Value = nBusAddress;

				m_labelDeviceName.Show();
				m_textDeviceName.Show();
				SetPosition();


				// Clearing m_bDirty drops any pending edit, since the editors now show the values
				// just read from the device.
				m_bUpdateList = false;
				m_bDirty = false;
			}
			catch(Exception e)
			{
				m_labelDeviceName.Hide();
				m_textDeviceName.Hide();
				m_labelBusAddress.Hide();
				m_upDownBusAddress.Hide();

				// The list is not cleared first, so the error line follows whatever lines were
				// added before the failure.
				m_listDevice.AddLine("Error", e.Message);
			}
		}
	
		// ******************************************************************************************
		private bool CanDoMeasurements()
		{
			// Returns false for the four listed types, which then get no multiple-programs line,
			// no program-state line and no Start, Stop or Delete buttons; every other type returns
			// true.
			DeviceType deviceType = m_device.DeviceType;
			if ( deviceType == DeviceType.Obbera355
				|| deviceType == DeviceType.Obbera805
				|| deviceType == DeviceType.Obbera806
				|| deviceType == DeviceType.Obbera810 )
			{
				return false;
			}
			return true;

		}

		// ******************************************************************************************
		private void OnTextChanged(object sender, EventArgs e)
		{
			// Changes made while FillList fills the editors are ignored; every change by the user
			// notifies the base class and marks the page dirty.
			if ( !m_bUpdateList )
			{
				base.OnValuesChanged();
				m_bDirty = true;
			}
		}

		// ******************************************************************************************
		private void OnStartClicked(object sender, EventArgs e)
		{
			// Each button retargets the device, sends its action and calls FillList, which rereads
			// the state so the buttons match the box's new program state.
			m_device.CanID = m_messbox.CanID;
			m_device.ProgAction = ProgAction350.Start;
			FillList();
		}
	
		// ******************************************************************************************
		private void OnStopClicked(object sender, EventArgs e)
		{
			m_device.CanID = m_messbox.CanID;
			m_device.ProgAction = ProgAction350.Stop;
			FillList();
		}
	
		// ******************************************************************************************
		private void OnDeleteClicked(object sender, EventArgs e)
		{
			m_device.CanID = m_messbox.CanID;
			m_device.ProgAction = ProgAction350.Delete;
			FillList();
		}
	
		// ******************************************************************************************
		public override bool Apply()
		{
			// With no edit there is nothing to write, and Apply reports success.
			if ( !m_bDirty )
				return true;

			bool bReturn = true;
            try
            {
				m_device.CanID = m_messbox.CanID;

				string sDeviceName = m_textDeviceName.Text;
				// The name is written only when it differs from the one on the device, followed by
				// info message 22024.
				if ( sDeviceName != m_device.DeviceName )
				{
					m_device.DeviceName = m_textDeviceName.Text;
					Error.showInfo(m_rm, 22024);
				}

				if ( m_upDownBusAddress.Enabled )
				{
					int nBusAddress = m_device.BusAddress;
					int nNewBusAddress = (int)m_upDownBusAddress.Value;
					// The address is written only when it differs from the value read back from
					// the box, followed by info message 22017.
					if ( nBusAddress != nNewBusAddress )
					{
						m_device.BusAddress = nNewBusAddress;
						Error.showInfo(m_rm, 22017);
					}
				}

				// After each dirty Apply that did not throw, the messbox copy of the name and
				// OnDeviceNameChanged are updated, even when the name did not change.
				m_messbox.DeviceName = m_textDeviceName.Text;
				OnDeviceNameChanged( m_messbox.CanID, m_textDeviceName.Text);

            }
            catch {
                // Any exception from the device calls ends here and makes Apply return false;
                // writes done before the failure are not undone.
                Error.showInfo(m_rm, 22016); //"Unable to change settings in the measuring instrument"
				bReturn = false;
            }
			return bReturn;
		}
	}
}
