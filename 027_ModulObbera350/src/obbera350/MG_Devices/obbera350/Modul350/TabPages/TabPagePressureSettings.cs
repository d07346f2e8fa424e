/*
 * Edits the site height plus the barometric and differential pressures, and shows two values
 * derived from them: the pressure at that height and the absolute pressure. The five values live
 * in float fields in the unit of combo index 0. SetData formats them into the controls in the
 * selected units; GetData parses the text back, converts it and recomputes the derived values.
 * Writing text boxes raises TextChanged again, so m_bTextChanging tells OnTextChanged to ignore
 * changes made by code. FillList loads the fields from the device when connected, selected and
 * supported, and Apply writes four of them back.
 */
using System;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

using ElnoRex;
using ElnoRex.Obbera350;

using DalmeRex;

using System.Resources;
using ElnoRex.UnitConversion;

namespace Obbera.Modul.Obbera350.TabPages
{
	/// <summary>
	/// Summary description for TabPagePressureSettings.
	/// </summary>
	internal class TabPagePressureSettings : TabPageConfig
	{
		private ResourceManager m_rm;

		private Database m_database;

		private ElnoRex.Obbera350.Obbera350 m_device;
		private bool m_bConnected;

		private Messbox m_messbox;

		private TInfoBox m_infoBox;

		private bool m_bDirty;

		// controls
		private System.Windows.Forms.Label m_labelSeaLevel;
		private System.Windows.Forms.Label m_labelElevationPressure;
		private System.Windows.Forms.Label m_labelBarometer;
		private System.Windows.Forms.Label m_labelDiffPressure;
		private System.Windows.Forms.Label m_labelAbsolutePressure;
		private TTextBox m_textSeaLevel;
		private System.Windows.Forms.Label m_textElevationPressure;
		private TTextBox m_textBarometer;
		private TTextBox m_textDiffPressure;
		private System.Windows.Forms.Label m_textAbsolutePressure;
		private System.Windows.Forms.Label m_unitSeaLevel;
		private System.Windows.Forms.Label m_unitElevationPressure;
		private System.Windows.Forms.ComboBox m_unitBarometer;
		private System.Windows.Forms.ComboBox m_unitDiffPressure;
		private System.Windows.Forms.Label m_unitAbsolutePressure;

		// values
		private float m_fSeaLevel;
		private float m_fElevationPressure;
		private float m_fBarometer;
		private float m_fDiffPressure;
		private float m_fAbsolutePressure;


		// text changing
		private bool m_bTextChanging;


		#region constructor, destructor

		/// <summary>
		/// Initializes a new instance of the TabPagePressureSettings class.
		/// </summary>
		public TabPagePressureSettings( ResourceManager rm, Database database )
		{
			m_rm = rm;
			m_database = database;

			m_messbox = null;

			m_bDirty = false;
			m_bTextChanging = false;
			Text = Localize.GetText( m_rm, "Tab.PressureSettings.Text" );
		}

		#endregion

		#region Init

		public override void Init()
		{
			TabPage.AutoScroll = true;

			m_infoBox = new TInfoBox();
			m_infoBox.Left = 10;
			m_infoBox.Height = 80;
			m_infoBox.Top = 10;
			m_infoBox.Text = Localize.GetText( m_rm, "Infobox.NotSupportedByBox.Text" );
			TabPage.Controls.Add( m_infoBox );

			// create labels
			m_labelSeaLevel = new TLabel();
			m_labelSeaLevel.Text = Localize.GetText( m_rm, "Label.SeaLevel.Text" );
			m_labelSeaLevel.Left = 10;
			m_labelSeaLevel.Top = 12;
			TabPage.Controls.Add( m_labelSeaLevel );
			
			m_labelElevationPressure = new TLabel();
			m_labelElevationPressure.Text = Localize.GetText( m_rm, "Label.ElevationPressure.Text" );
			m_labelElevationPressure.Left = 10;
			m_labelElevationPressure.Top = m_labelSeaLevel.Bottom + 10;
			TabPage.Controls.Add( m_labelElevationPressure );
			
			m_labelBarometer = new TLabel();
			m_labelBarometer.Text = Localize.GetText( m_rm, "Label.Barometer.Text" );
			m_labelBarometer.Left = 10;
			m_labelBarometer.Top = m_labelElevationPressure.Bottom + 10;
			TabPage.Controls.Add( m_labelBarometer );
			
			m_labelDiffPressure = new TLabel();
			m_labelDiffPressure.Text = Localize.GetText( m_rm, "Label.DiffPressure.Text" );
			m_labelDiffPressure.Left = 10;
			m_labelDiffPressure.Top = m_labelBarometer.Bottom + 10;
			TabPage.Controls.Add( m_labelDiffPressure );

			m_labelAbsolutePressure = new TLabel();
			m_labelAbsolutePressure.Text = Localize.GetText( m_rm, "Label.AbsolutePressure.Text" );
			m_labelAbsolutePressure.Left = 10;
			m_labelAbsolutePressure.Top = m_labelDiffPressure.Bottom + 10;
			TabPage.Controls.Add( m_labelAbsolutePressure );
			
			// create edit fields
			int leftMax = m_labelSeaLevel.Right;
			if( m_labelElevationPressure.Right > leftMax )
				leftMax = m_labelElevationPressure.Right;
			if( m_labelBarometer.Right > leftMax )
				leftMax = m_labelBarometer.Right;
			if( m_labelDiffPressure.Right > leftMax )
				leftMax = m_labelDiffPressure.Right;
			if( m_labelAbsolutePressure.Right > leftMax )
				leftMax = m_labelAbsolutePressure.Right;
			leftMax += 10;

			m_textSeaLevel = new TTextBox();
			m_textSeaLevel.Left = leftMax;
			// Text boxes sit 2 pixels higher than their labels to align the text baselines.
			m_textSeaLevel.Top = m_labelSeaLevel.Top - 2;
			m_textSeaLevel.Width = 80;
            m_textSeaLevel.Masked = TTextBox.Mask.Integer;
			m_textSeaLevel.TextChanged += new EventHandler(OnTextChanged);
			TabPage.Controls.Add( m_textSeaLevel );
			
			m_textElevationPressure = new TLabel();
			m_textElevationPressure.Left = leftMax;
			m_textElevationPressure.Top = m_labelElevationPressure.Top;
			TabPage.Controls.Add( m_textElevationPressure );

			m_textBarometer = new TTextBox();
			m_textBarometer.Left = leftMax;
			m_textBarometer.Top = m_labelBarometer.Top - 2;
			m_textBarometer.Width = 80;
			m_textBarometer.Masked = TTextBox.Mask.Integer;
			m_textBarometer.TextChanged += new EventHandler(OnTextChanged);
			TabPage.Controls.Add( m_textBarometer );

			m_textDiffPressure = new TTextBox();
			m_textDiffPressure.Left = leftMax;
			m_textDiffPressure.Top = m_labelDiffPressure.Top - 2;
			m_textDiffPressure.Width = 80;
			m_textDiffPressure.Masked = TTextBox.Mask.Integer;
			m_textDiffPressure.TextChanged += new EventHandler(OnTextChanged);
			TabPage.Controls.Add( m_textDiffPressure );

			m_textAbsolutePressure = new TLabel();
			m_textAbsolutePressure.Left = leftMax;
			m_textAbsolutePressure.Top = m_labelAbsolutePressure.Top;
			TabPage.Controls.Add( m_textAbsolutePressure );
			
			// create units
			leftMax = m_textSeaLevel.Right + 10;
			m_unitSeaLevel = new TLabel();
			m_unitSeaLevel.Text = Unit.GetUnitName( "Meter" );
			m_unitSeaLevel.Left = leftMax;
			m_unitSeaLevel.Top = m_labelSeaLevel.Top;
			TabPage.Controls.Add( m_unitSeaLevel );
			
			m_unitElevationPressure = new TLabel();
			m_unitElevationPressure.Text = Unit.GetUnitName( "hPa" );
			m_unitElevationPressure.Left = leftMax;
			m_unitElevationPressure.Top = m_labelElevationPressure.Top;
			TabPage.Controls.Add( m_unitElevationPressure );

			m_unitBarometer = new TComboBox();
			m_unitBarometer.DropDownStyle = ComboBoxStyle.DropDownList;
			m_unitBarometer.Left = leftMax;
			m_unitBarometer.Top = m_textBarometer.Top;
			m_unitBarometer.Width = 80;
			// The item order is the index used by the switches in SetData and GetData: 0 hPa, 1
			// mbar, 2 inches of mercury, 3 inches of water, 4 psi.
			m_unitBarometer.Items.Add( Unit.GetUnitName( "hPa" ) );
			m_unitBarometer.Items.Add( Unit.GetUnitName( "mbar" ) );
			m_unitBarometer.Items.Add( Unit.GetUnitName( "DruckInHG" ) );
			m_unitBarometer.Items.Add( Unit.GetUnitName( "DruckInW" ) );
			m_unitBarometer.Items.Add( Unit.GetUnitName( "psi" ) );
			// The index is set before the handler is attached, so OnUnitChanged does not run
			// during Init.
			m_unitBarometer.SelectedIndex = 0;
			m_unitBarometer.SelectedIndexChanged += new EventHandler(OnUnitChanged);
			TabPage.Controls.Add( m_unitBarometer );

			m_unitDiffPressure = new TComboBox();
			m_unitDiffPressure.DropDownStyle = ComboBoxStyle.DropDownList;
			m_unitDiffPressure.Left = leftMax;
			m_unitDiffPressure.Top = m_textDiffPressure.Top;
			m_unitDiffPressure.Width = 80;
			m_unitDiffPressure.Items.Add( Unit.GetUnitName( "hPa" ) );
			m_unitDiffPressure.Items.Add( Unit.GetUnitName( "mbar" ) );
			m_unitDiffPressure.Items.Add( Unit.GetUnitName( "DruckInHG" ) );
			m_unitDiffPressure.Items.Add( Unit.GetUnitName( "DruckInW" ) );
			m_unitDiffPressure.Items.Add( Unit.GetUnitName( "psi" ) );
			m_unitDiffPressure.SelectedIndex = 0;
			m_unitDiffPressure.SelectedIndexChanged += new EventHandler(OnUnitChanged);
			TabPage.Controls.Add( m_unitDiffPressure );

			m_unitAbsolutePressure = new TLabel();
			m_unitAbsolutePressure.Text = Unit.GetUnitName( "hPa" );
			m_unitAbsolutePressure.Left = leftMax;
			m_unitAbsolutePressure.Top = m_labelAbsolutePressure.Top;
			TabPage.Controls.Add( m_unitAbsolutePressure );

			m_bConnected = false;

			TabPage.Resize += new EventHandler( OnResizePage );
			TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler( OnSelectedTabChanged );
		}

		/// <summary>
		/// resizing the tab page
		/// </summary>
		private void OnResizePage( object sender, EventArgs e )
		{
			m_infoBox.Width = TabPage.Width - 30;
		}

		#endregion

		#region device stuff

		/// <summary>
		/// gets or sets the current obbera 350
		/// </summary>
		public override ElnoRex.Obbera350.Obbera350 Device
		{
			get { return m_device; }
			set { m_device = value; }
		}

		/// <summary>
		/// sets the connection state
		/// </summary>
		public override bool Connected
		{
			set 
			{
				m_bConnected = value;
				FillList();
			}
		}

		/// <summary>
		/// sets the actual messbox
		/// </summary>
		/// <param name="messbox"></param>
		public override void SetActualMessbox( Messbox messbox )
		{
			m_messbox = messbox;
			FillList();
		}

		#endregion

		private void FillList()
		{
			m_bTextChanging = false;

			if( m_messbox != null && m_bConnected )
			{
				DeviceType deviceType = m_messbox.DeviceType;
				if( deviceType == DeviceType.DEVICE_RGA349 ||
					deviceType == DeviceType.DEVICE_RGA350 ||
					deviceType == DeviceType.DEVICE_RGA351 ||
					deviceType == DeviceType.DEVICE_RGA352 ||
					deviceType == DeviceType.DEVICE_FMA804 )
				{
					Visible = true;
				}
				else
					Visible = false;
			}
			else
				Visible = false;

            // Every edit control is hidden and the info box is shown when there is no connection
            // or messbox, the tab is not selected, or the device is an RGA454 or 810. m_bDirty is
            // left untouched on this path.
            if (!m_bConnected || null == m_messbox || !Selected || m_messbox.DeviceType == DeviceType.DEVICE_RGA454 || m_messbox.DeviceType == DeviceType.DEVICE_810)
			{
				m_labelSeaLevel.Hide();
				m_labelElevationPressure.Hide();
				m_labelBarometer.Hide();
				m_labelDiffPressure.Hide();
				m_labelAbsolutePressure.Hide();
				m_textSeaLevel.Hide();
				m_textElevationPressure.Hide();
				m_textBarometer.Hide();
				m_textDiffPressure.Hide();
				m_textAbsolutePressure.Hide();
				m_unitSeaLevel.Hide();
				m_unitElevationPressure.Hide();
				m_unitBarometer.Hide();
				m_unitDiffPressure.Hide();
				m_unitAbsolutePressure.Hide();
				m_infoBox.Show();
				return;
			}

			try
			{
				// As in the pitot tab, m_bDirty is true during the load so no change is reported
				// for values that came from the device.
				m_bDirty = true;

				m_device.CanID = m_messbox.CanID;
				ParameterRGA350 rga = m_device.ParameterRGA;

				m_fSeaLevel = rga.Height;
				// This 1013 and the PressureAbs read below are both replaced in SetData by values
				// computed from height, barometer and differential pressure.
				m_fElevationPressure = 1013f;
				m_fBarometer = rga.PressureBarom;
				m_fDiffPressure = rga.PressureDiff;
				m_fAbsolutePressure = rga.PressureAbs;

				// SetData writes the text boxes; the flag keeps OnTextChanged from parsing them
				// back halfway through.
				m_bTextChanging = true;
				SetData();
				m_bTextChanging = false;

				m_bDirty = false;

				// hide the infobox
				m_infoBox.Hide();
				m_labelSeaLevel.Show();
				m_labelElevationPressure.Show();
				m_labelBarometer.Show();
				m_labelDiffPressure.Show();
				m_labelAbsolutePressure.Show();
				m_textSeaLevel.Show();
				m_textElevationPressure.Show();
				m_textBarometer.Show();
				m_textDiffPressure.Show();
				m_textAbsolutePressure.Show();
				m_unitSeaLevel.Show();
				m_unitElevationPressure.Show();
				m_unitBarometer.Show();
				m_unitDiffPressure.Show();
				m_unitAbsolutePressure.Show();
			}
			catch
			{
				// Any exception while reading the device hides the edit controls and shows the
				// info box.
				m_bTextChanging = false;
				m_bDirty = false;
				m_labelSeaLevel.Hide();
				m_labelElevationPressure.Hide();
				m_labelBarometer.Hide();
				m_labelDiffPressure.Hide();
				m_labelAbsolutePressure.Hide();
				m_textSeaLevel.Hide();
				m_textElevationPressure.Hide();
				m_textBarometer.Hide();
				m_textDiffPressure.Hide();
				m_textAbsolutePressure.Hide();
				m_unitSeaLevel.Hide();
				m_unitElevationPressure.Hide();
				m_unitBarometer.Hide();
				m_unitDiffPressure.Hide();
				m_unitAbsolutePressure.Hide();

				// show the infobox
				m_infoBox.Show();

			}
		}

		/// <summary>
		/// set gui data from member valiables
		/// </summary>
		private void SetData()
		{
			// Derived values are always recomputed from height, barometer and differential
			// pressure. At 1000 m CalcBaromHeight gives about 898.5. With a barometer of 1013 and
			// a differential of 0, absolute = 898.5 + 1013 + 0 − 1013 = 898.5.
			m_fElevationPressure = CalcBaromHeight( m_fSeaLevel );
			m_fAbsolutePressure = m_fElevationPressure + m_fBarometer + m_fDiffPressure - 1013f;
			m_textSeaLevel.Text = m_fSeaLevel.ToString("F0");
			m_textElevationPressure.Text = m_fElevationPressure.ToString("F0");
			m_textAbsolutePressure.Text = m_fAbsolutePressure.ToString("F0");
			// barometer
			switch( m_unitBarometer.SelectedIndex )
			{
				case 0:
					m_textBarometer.Text = m_fBarometer.ToString("F0");
					break;
				case 1:
					m_textBarometer.Text = UnitConv.ISOToUser( m_fBarometer, Units.DruckInmbar ).ToString("F0");
					break;
				case 2:
					m_textBarometer.Text = UnitConv.ISOToUser( m_fBarometer, Units.DruckInHG ).ToString("F1");
					break;
				case 3:
					m_textBarometer.Text = UnitConv.ISOToUser( m_fBarometer, Units.DruckInWS ).ToString("F1");
					break;
				case 4:
					m_textBarometer.Text = UnitConv.ISOToUser( m_fBarometer, Units.DruckInPSI ).ToString("F1");
					break;
			}
			// diff_pressure
			switch( m_unitDiffPressure.SelectedIndex )
			{
				case 0:
					m_textDiffPressure.Text = m_fDiffPressure.ToString("F0");
					break;
				case 1:
					m_textDiffPressure.Text = UnitConv.ISOToUser( m_fDiffPressure, Units.DruckInmbar ).ToString("F0");
					break;
				case 2:
					m_textDiffPressure.Text = UnitConv.ISOToUser( m_fDiffPressure, Units.DruckInHG ).ToString("F1");
					break;
				case 3:
					m_textDiffPressure.Text = UnitConv.ISOToUser( m_fDiffPressure, Units.DruckInWS ).ToString("F1");
					break;
				case 4:
					m_textDiffPressure.Text = UnitConv.ISOToUser( m_fDiffPressure, Units.DruckInPSI ).ToString("F1");
					break;
			}
		}

		/// <summary>
		/// get member valiables from gui
		/// </summary>
		private void GetData()
		{
			// NaN marks a field that failed to parse, for example empty text. If any field fails,
			// the method returns and all members keep their previous values.
			float fSeaLevel = float.NaN;
			float fBarometer = float.NaN;
			float fDiffPressure = float.NaN;
			try
			{
				fSeaLevel = Convert.ToSingle( m_textSeaLevel.Text );
			}
			catch
			{
			}
			try
			{
				fBarometer = Convert.ToSingle( m_textBarometer.Text );
			}
			catch
			{
			}
			try
			{
				fDiffPressure = Convert.ToSingle( m_textDiffPressure.Text );
			}
			catch
			{
			}
			if( float.IsNaN( fSeaLevel ) || float.IsNaN( fBarometer ) || float.IsNaN( fDiffPressure ) )
				return;

			// convert the data
			switch( m_unitBarometer.SelectedIndex )
			{
				case 1:
					fBarometer = UnitConv.UserToISO( fBarometer, Units.DruckInmbar );
					break;
				case 2:
					fBarometer = UnitConv.UserToISO( fBarometer, Units.DruckInHG );
					break;
				case 3:
					fBarometer = UnitConv.UserToISO( fBarometer, Units.DruckInWS );
					break;
				case 4:
					fBarometer = UnitConv.UserToISO( fBarometer, Units.DruckInPSI );
					break;
			}
			switch( m_unitDiffPressure.SelectedIndex )
			{
				case 1:
					fDiffPressure = UnitConv.UserToISO( fDiffPressure, Units.DruckInmbar );
					break;
				case 2:
					fDiffPressure = UnitConv.UserToISO( fDiffPressure, Units.DruckInHG );
					break;
				case 3:
					fDiffPressure = UnitConv.UserToISO( fDiffPressure, Units.DruckInWS );
					break;
				case 4:
					fDiffPressure = UnitConv.UserToISO( fDiffPressure, Units.DruckInPSI );
					break;
			}

			m_fSeaLevel = fSeaLevel;
			m_fBarometer = fBarometer;
			m_fDiffPressure = fDiffPressure;
			// The derived values use the same formulas as SetData, so the members stay consistent
			// after an edit.
			m_fElevationPressure = CalcBaromHeight( m_fSeaLevel );
			m_fAbsolutePressure = m_fElevationPressure + m_fBarometer + m_fDiffPressure - 1013f;
		}

		/// <summary>
		/// the event if the selected tab changes
		/// </summary>
		private void OnSelectedTabChanged( object sender, SelectedTabChangedEventArgs e )
		{
			UltraTab newTab = e.Tab;

			// Same trigger as the pitot tab: a fresh read whenever this tab is selected while
			// connected and not updating.
			if( newTab == this && m_bConnected && !IsUpdating )
			{
				// cursor to wait
				Cursor.Current = Cursors.WaitCursor;
				m_infoBox.Text = Localize.GetText( m_rm, "Infobox.WaitReading.Text" );
				TabPage.Refresh();
				FillList();

				// cursor back to normal
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// text has changed
		/// </summary>
		private void OnTextChanged( object sender, EventArgs e )
		{
			// already here?
			if( m_bTextChanging )
				return;
			m_bTextChanging = true;
			// SetData rewrites every text box and label from the stored values, so the derived
			// fields follow each keystroke that parses.
			GetData();
			SetData();

			if( !m_bDirty )
			{
				// propagate event
				OnValuesChanged();
				m_bDirty = true;
			}
			m_bTextChanging = false;
		}

		/// <summary>
		/// apply the entered data
		/// </summary>
		public override bool Apply()
		{
			if( m_bDirty )
			{
				// If GetData cannot parse a field, the values from the last successful parse or
				// load are written. Apply always returns true.
				GetData();

				// write back values
				m_device.CanID = m_messbox.CanID;
				ParameterRGA350 rga = m_device.ParameterRGA;

				rga.Height = m_fSeaLevel;
				rga.PressureBarom = m_fBarometer;
				rga.PressureDiff = m_fDiffPressure;
				// The stored absolute pressure is the computed value, not what the device last
				// reported.
				rga.PressureAbs = m_fAbsolutePressure;

				m_device.ParameterRGA = rga;
			}
			m_bDirty = false;
			return true;
		}

		/// <summary>
		/// the unit has changed
		/// </summary>
		private void OnUnitChanged( object sender, EventArgs e )
		{
			// no changes while set data
			bool bDirty = m_bDirty;
			m_bTextChanging = true;
			m_bDirty = true;

			SetData();

			m_bDirty = bDirty;
			m_bTextChanging = false;
		}

		/// <summary>
		/// calculates the barometric pressure at a height in m rel to ocean
		/// </summary>
		/// <param name="fHeight">height in m</param>
		/// <returns>barometric pressure in mbar/hPa</returns>
		private float CalcBaromHeight( float fHeight )
		{
			// This is the standard-atmosphere formula with 288 K and 0.0065 K/m. At 0 m it returns
			// 1013; at 1000 m the base 0.97743 raised to 5.255 gives about 898.5. Above about
			// 44300 m the base turns negative and Math.Pow returns NaN.
			return (float)( 1013.0 * Math.Pow( 1.0 - 6.5 * fHeight / 288000.0, 5.255 ) );
		}

	}
}
