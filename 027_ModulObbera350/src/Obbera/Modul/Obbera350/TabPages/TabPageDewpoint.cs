/*
 * Shows and edits the temperature, humidity and dewpoint parameters of the selected box for the
 * four device types listed in FillList. Values are read from the device only while this tab is
 * selected, either when a box or connection is set or when the user switches to the tab, and they
 * are kept in fields in the units of the first combo entry. SetData formats these fields into the
 * text boxes in the chosen unit and GetData parses the text boxes back. Typing a temperature or
 * humidity recomputes the dewpoint, and Apply checks the ranges before writing all three back. An
 * info box takes the place of the editors whenever the values cannot be read or shown.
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
using ElnoRex.UnitConversion;
using ElnoRex.Obbera350;
using BrateVan;

namespace Obbera.Modul.Obbera350.TabPages
{
	internal class TabPageDewpoint : TabPageConfig
	{
		private ResourceManager m_rm;
		private DalmeRex.Database m_database;
		private ElnoRex.Obbera350.Obbera350 m_device;
		private bool m_bConnected;
		/// <summary>
		/// Null until SetActualMessbox; FillList reads nothing while it is null.
		/// </summary>
		private ElnoRex.Obbera350.Messbox m_messbox;
		/// <summary>
		/// Shown in place of the editors whenever values are not shown; OnSelectedTabChanged
		/// changes its text to a wait message while reading.
		/// </summary>
		private Obbera.UI.Controls.TInfoBox m_infoBox;
		/// <summary>
		/// Apart from marking edits, this is set true during programmatic fills, because
		/// OnTextChanged notifies only while it is false.
		/// </summary>
		private bool m_bDirty;

		private System.Windows.Forms.Label m_labelTemperature;
		private System.Windows.Forms.Label m_labelHumidity;
		private System.Windows.Forms.Label m_labelDewpoint;

		private Obbera.UI.Controls.TTextBox m_textTemperature;
		private Obbera.UI.Controls.TTextBox m_textHumidity;
		private Obbera.UI.Controls.TTextBox m_textDewpoint;

		private System.Windows.Forms.ComboBox m_comboUnitTemperature;
		private System.Windows.Forms.Label m_labelUnitHumidity;
		private System.Windows.Forms.ComboBox m_comboUnitDewpoint;

		/// <summary>
		/// Held in the units of the first combo entry, which UnitConv treats as ISO; the text boxes
		/// show them converted according to the combos.
		/// </summary>
		private float m_fTemperature;
		private float m_fHumidity;
		private float m_fDewpoint;

		/// <summary>
		/// Guard for OnComputeDewpoint: false until a read succeeds and while a recompute runs, so
		/// loading values or writing the computed dewpoint starts no further recompute.
		/// </summary>
		private bool m_bDewpointAllowed;

		// ******************************************************************************************
		public TabPageDewpoint(ResourceManager rm, DalmeRex.Database database)
			: base()
		{
			m_rm = rm;
			m_database = database;
			m_messbox = null;
			m_bDirty = false;
			m_bDewpointAllowed = false;
			base.Text = SydaTia.Localize.GetText(m_rm, "Tab.Dewpoint.Text");
		}

		// ******************************************************************************************
		public override void Init()
		{
			TabPage.AutoScroll = true;

			// -----------
			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
			TabPage.Controls.Add(m_infoBox);

			// -----------
			m_labelTemperature = new TLabel();
			m_labelTemperature.Text = SydaTia.Localize.GetText(m_rm, "Label.Temperature.Text");
			m_labelTemperature.Left = 10;
			m_labelTemperature.Top = 12;
			TabPage.Controls.Add(m_labelTemperature);

			m_labelHumidity = new TLabel();
			m_labelHumidity.Text = SydaTia.Localize.GetText(m_rm, "Label.Humidity.Text");
			m_labelHumidity.Left = 10;
			m_labelHumidity.Top = m_labelTemperature.Bottom + 10;
			TabPage.Controls.Add(m_labelHumidity);

			m_labelDewpoint = new TLabel();
			m_labelDewpoint.Text = SydaTia.Localize.GetText(m_rm, "Label.Dewpoint.Text");
			m_labelDewpoint.Left = 10;
			m_labelDewpoint.Top = m_labelHumidity.Bottom + 10;
			TabPage.Controls.Add(m_labelDewpoint);

			// The text boxes start 10 pixels right of the widest label, e.g. right edges 80, 95
			// and 70 give Left 105.
			int nWidth = m_labelTemperature.Right;
			if ( m_labelHumidity.Right > nWidth )
				nWidth = m_labelHumidity.Right;
			if ( m_labelDewpoint.Right > nWidth )
				nWidth = m_labelDewpoint.Right;
			nWidth += 10;

		
			// ------------------
			m_textTemperature = new TTextBox();
			m_textTemperature.Left = nWidth;
			m_textTemperature.Top = m_labelTemperature.Top - 2;
			m_textTemperature.Width = 80;
			m_textTemperature.Masked = TTextBox.Mask.Float;
			m_textTemperature.TextChanged += new EventHandler(OnTextChanged);
			// Temperature and humidity both mark the page dirty and recompute the dewpoint.
			m_textTemperature.TextChanged += new EventHandler(OnComputeDewpoint);
			TabPage.Controls.Add(m_textTemperature);

			m_textHumidity = new TTextBox();
			m_textHumidity.Left = nWidth;
			m_textHumidity.Top = m_labelHumidity.Top - 2;
			m_textHumidity.Width = 80;
			m_textHumidity.Masked = TTextBox.Mask.Float;
			m_textHumidity.TextChanged += new EventHandler(OnTextChanged);
			m_textHumidity.TextChanged += new EventHandler(OnComputeDewpoint);
			TabPage.Controls.Add(m_textHumidity);
			
			m_textDewpoint = new TTextBox();
			m_textDewpoint.Left = nWidth;
			m_textDewpoint.Top = m_labelDewpoint.Top - 2;
			m_textDewpoint.Width = 80;
			m_textDewpoint.Masked = TTextBox.Mask.Float;
			// The dewpoint box only marks the page dirty, so a typed dewpoint is kept until the
			// next change of temperature or humidity overwrites it.
			m_textDewpoint.TextChanged += new EventHandler(OnTextChanged);
			TabPage.Controls.Add(m_textDewpoint);
			
			// -------------
			nWidth = m_textTemperature.Right + 10;

			m_comboUnitTemperature = new TComboBox();
			m_comboUnitTemperature.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboUnitTemperature.Left = nWidth;
			m_comboUnitTemperature.Top = m_textTemperature.Top;
			m_comboUnitTemperature.Width = 80;
			m_comboUnitTemperature.Items.Add(ElnoRex.Unit.GetUnitName("GradC"));
			m_comboUnitTemperature.Items.Add(ElnoRex.Unit.GetUnitName("GradF"));
			// Index 0 is shown unconverted and index 1 is converted by SetData and GetData; the
			// index is set before OnUnitChanged is attached, so Init runs no reformat.
			m_comboUnitTemperature.SelectedIndex = 0;
			m_comboUnitTemperature.SelectedIndexChanged += new EventHandler(OnUnitChanged);
			TabPage.Controls.Add(m_comboUnitTemperature);

			m_labelUnitHumidity = new TLabel();
			m_labelUnitHumidity.Text = SydaTia.Localize.GetText(m_rm, "Label.UnitHumidity.Text");
			m_labelUnitHumidity.Left = nWidth;
			m_labelUnitHumidity.Top = m_labelHumidity.Top;
			TabPage.Controls.Add(m_labelUnitHumidity);


			m_comboUnitDewpoint = new TComboBox();
			m_comboUnitDewpoint.DropDownStyle = ComboBoxStyle.DropDownList;
			m_comboUnitDewpoint.Left = nWidth;
			m_comboUnitDewpoint.Top = m_textDewpoint.Top;
			m_comboUnitDewpoint.Width = 80;
			m_comboUnitDewpoint.Items.Add(ElnoRex.Unit.GetUnitName("GradC"));
			m_comboUnitDewpoint.Items.Add(ElnoRex.Unit.GetUnitName("GradF"));
			m_comboUnitDewpoint.SelectedIndex = 0;
			m_comboUnitDewpoint.SelectedIndexChanged += new EventHandler(OnUnitChanged);
			TabPage.Controls.Add(m_comboUnitDewpoint);


			m_bConnected = false;
			TabPage.Resize += new EventHandler(OnResizePage);
			// Values are read when this tab is selected, through OnSelectedTabChanged.
			TabControl.SelectedTabChanged += new Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventHandler(OnSelectedTabChanged);

		}

		// ******************************************************************************************
		private void OnResizePage(object sender, EventArgs e)
		{
			// just to make some space
			m_infoBox.Width = TabPage.Width - 30;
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
				FillList();
			}

		}

		// ******************************************************************************************
		public override void SetActualMessbox(ElnoRex.Obbera350.Messbox messbox)
		{
			m_messbox = messbox;
			FillList();
		}
	
		// ******************************************************************************************
		private	void FillList()
		{
			// Cleared first so nothing recomputes while values are loaded; only a successful read
			// sets it again.
			m_bDewpointAllowed = false;
			if ( m_messbox != null && m_bConnected )
			{
				// Only these four types show the tab.
				switch ( m_messbox.DeviceType )
				{
					case DeviceType.Obbera349:
					case DeviceType.Obbera350:
					case DeviceType.Obbera351:
					case DeviceType.Obbera352:
						base.Visible = true;
						break;

					default:
						base.Visible = false;
						break;
				}
			}
			else
			{
				base.Visible = false;
			}


			// The editors are filled only while the tab is selected, so choosing a box while
			// another tab is active leaves the info box showing and leaves the read to
			// OnSelectedTabChanged.
			if ( !m_bConnected || m_messbox == null || !this.Selected || m_messbox.DeviceType == DeviceType.Obbera454 || m_messbox.DeviceType == DeviceType.Obbera804 || m_messbox.DeviceType == DeviceType.Obbera810)
			{
				m_labelTemperature.Hide();
				m_labelHumidity.Hide();
				m_labelDewpoint.Hide();
				m_textTemperature.Hide();
				m_textHumidity.Hide();
				m_textDewpoint.Hide();
				m_comboUnitTemperature.Hide();
				m_labelUnitHumidity.Hide();
				m_comboUnitDewpoint.Hide();
				m_infoBox.Show();
				return;
			}

			try
			{
				// Set true so the TextChanged events fired by SetData do not notify the base
				// class.
				m_bDirty = true;

				// Retarget before reading so the parameters come from the selected box.
				m_device.CanID = m_messbox.CanID;
                ParameterRGA350 rga = m_device.ParameterRGA;
				m_fTemperature = rga.Temperature;
				m_fHumidity = rga.Humidity;
				m_fDewpoint = rga.Dewpoint;

				SetData(false);


				// Cleared so the next user edit counts, and recomputing is allowed again.
				m_bDirty = false;
				m_bDewpointAllowed = true;
				m_infoBox.Hide();
				m_labelTemperature.Show();
				m_labelHumidity.Show();
				m_labelDewpoint.Show();
				m_textTemperature.Show();
				m_textHumidity.Show();
				m_textDewpoint.Show();
				m_comboUnitTemperature.Show();
				m_labelUnitHumidity.Show();
				m_comboUnitDewpoint.Show();

			}
			catch
			{
				// On any read failure the editors are hidden and the info box shows, with
				// recomputing left off.
				m_bDirty = false;
				m_labelTemperature.Hide();
				m_labelHumidity.Hide();
				m_labelDewpoint.Hide();
				m_textTemperature.Hide();
				m_textHumidity.Hide();
				m_textDewpoint.Hide();
				m_comboUnitTemperature.Hide();
				m_labelUnitHumidity.Hide();
				m_comboUnitDewpoint.Hide();
				m_infoBox.Show();
			}
		}

		// ******************************************************************************************
		private void SetData(bool bDewpointOnly)
		{
			// OnComputeDewpoint passes true so only the dewpoint box is rewritten and the boxes
			// the user is typing in stay untouched.
			if ( !bDewpointOnly )
			{
				if ( m_comboUnitTemperature.SelectedIndex == 0 )
				{
					// "F1" gives one decimal, e.g. 21.47 shows as "21.5".
					m_textTemperature.Text = m_fTemperature.ToString("F1");
				}
				else
				{
                    m_textTemperature.Text = UnitConv.ISOToUser(
                        m_fTemperature, Units.Temperature).ToString("F1");
				}
				m_textHumidity.Text = m_fHumidity.ToString("F1"); //no unit conversion
			}

			if ( m_comboUnitDewpoint.SelectedIndex == 0 )
			{
				m_textDewpoint.Text = m_fDewpoint.ToString("F1");
			}
			else
			{
                m_textDewpoint.Text = UnitConv.ISOToUser(
                    m_fDewpoint, Units.Temperature).ToString("F1");
			}
		}

		// ******************************************************************************************
		private void GetData()
		{
			// NaN marks a field that could not be parsed.
			float fTemperature = float.NaN; 
			float fHumidity = float.NaN;
			float fDewpoint = float.NaN;

			try
			{
				// Convert.ToSingle follows the current culture; a parse failure is swallowed and
				// leaves NaN.
				fTemperature = Convert.ToSingle(m_textTemperature.Text);
			}
			catch{}
			try
			{
				fHumidity = Convert.ToSingle(m_textHumidity.Text);
			}
			catch{}
			try
			{
				fDewpoint = Convert.ToSingle(m_textDewpoint.Text);
			}
			catch{}

			// If any of the three fields fails to parse, all stored values stay as they were, so
			// Apply and the recompute use the last good values.
			if ( float.IsNaN(fTemperature) || float.IsNaN(fHumidity) || float.IsNaN(fDewpoint) )
				return;

			// Index 1 values are converted back to ISO units before storing.
			if ( m_comboUnitTemperature.SelectedIndex == 1  ) //us
			{
                fTemperature = UnitConv.UserToISO(fTemperature, Units.Temperature);
			}
			if ( m_comboUnitDewpoint.SelectedIndex == 1  ) //us
			{
                fDewpoint = UnitConv.UserToISO(fDewpoint, Units.Temperature);
			}

			m_fTemperature = fTemperature;
			m_fHumidity = fHumidity;
			m_fDewpoint = fDewpoint;
		}

		// ******************************************************************************************
		private void OnSelectedTabChanged(object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e)
		{
			// Reacts only when this tab becomes the selected one.
			if ( e.Tab == this )
			{
				if ( m_bConnected && !IsUpdating ) // IsUpdating, weil SelectedTabChanged auch bei Start aufgerufen wird
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					m_infoBox.Text = SydaTia.Localize.GetText(m_rm, "Infobox.WaitReading.Text");
					// Refresh paints the wait text before the read, which blocks the UI thread.
					TabPage.Refresh();
					FillList();
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
			}
		}

		// ******************************************************************************************
		private void OnTextChanged(object sender, EventArgs e)
		{
			// Only the first change after the flag was cleared notifies the base class.
			if ( !m_bDirty )
			{
				base.OnValuesChanged();
				m_bDirty = true;
			}
		}

		// ******************************************************************************************
		public override bool Apply()
		{
			if ( m_bDirty )
			{
				GetData();

				// The limits apply to the stored values: temperature and dewpoint -50 to 10000,
				// humidity 0 to 100. The first failing check shows error 22018 and returns false,
				// leaving m_bDirty set so the next Apply checks again.
				if ( m_fTemperature < -50 || m_fTemperature > 10000 )
				{
					Error.showErrorText(m_rm, 22018, SydaTia.Localize.GetText(m_rm, "Label.Temperature.Text"));
					return false;
				}

				if ( m_fHumidity < 0 || m_fHumidity > 100 )
				{
					Error.showErrorText(m_rm, 22018, SydaTia.Localize.GetText(m_rm, "Label.Humidity.Text"));
					return false;
				}

				if ( m_fDewpoint < -50 || m_fDewpoint > 10000 )
				{
					Error.showErrorText(m_rm, 22018, SydaTia.Localize.GetText(m_rm, "Label.Temperature.Text"));
					return false;
				}

				m_device.CanID = m_messbox.CanID;

				// The current parameters are read, the three values changed and the set assigned
				// back, so its other fields keep the device's values.
				ParameterRGA350 rga = m_device.ParameterRGA;
				rga.Temperature = m_fTemperature;
				rga.Humidity = m_fHumidity;
				rga.Dewpoint = m_fDewpoint;
				m_device.ParameterRGA = rga;
			}


			// Reached after a write or when nothing was edited; a failed check returns before
			// this.
			m_bDirty = false;

            return true;
		}

		// ******************************************************************************************
		private void OnUnitChanged(object sender, EventArgs e)
		{
			// The fields are reformatted in the new unit with m_bDirty forced true so nothing
			// notifies, and the old state is restored so a unit switch alone is not an edit.
			bool bDirty = m_bDirty;
			m_bDirty = true;
			// Rewriting the temperature box also fires OnComputeDewpoint, which reparses and
			// recomputes once values have been loaded.
			SetData(false);
			m_bDirty = bDirty;

		}

		// ******************************************************************************************
		public void OnComputeDewpoint(object sender, EventArgs e)
		{
			if ( !m_bDewpointAllowed )
				return;

			// Cleared while running, so the dewpoint written by SetData(true) starts no second
			// recompute.
			m_bDewpointAllowed = false;
			// If any field fails to parse, GetData keeps the stored values and the dewpoint is
			// computed from the last good temperature and humidity.
			GetData();
			// Computed from the stored values; SetData(true) then shows it in the dewpoint unit.
			m_fDewpoint = Dewpoint.Calculate(m_fTemperature, m_fHumidity);
			SetData(true);
			m_bDewpointAllowed = true;
		}

	}
}
