/*
 * Edits an instrument's NO2 addition, O2 reference and per-sensor cut-off values. Init lays out
 * the two fixed input rows, their range labels and an info box, then sets Connected to false so
 * everything stays hidden until a read. GetActualSensorValues runs when the page is selected while
 * connected. It loads values from the device, decides which fields are editable from the device
 * type, country version, name and sensor cell types, and rebuilds one label, text box and range
 * label per sensor. Apply checks each dirty field against its range and writes it to the device,
 * while m_bIsLoading keeps programmatic text changes from counting as user edits.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using ElnoRex;
using ElnoRex.Obbera330General;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Obbera330.TabPages
{
	/// <summary>
	/// Summary description for TabPageSensor
	/// </summary>
	internal class TabPageSensor : TabPageConfig
	{		
		#region Member

		/// <summary>
		/// These bounds are 0 to 25 for the O2 reference and 0 to 99 for the NO2 addition; Apply
		/// checks the same limits as literals.
		/// </summary>
		private const Single fMinO2Ref = 0f;
		private const Single fMaxO2Ref = 25f;
		private const Single fMinNO2Add = 0f;
		private const Single fMaxNO2Add = 99f;

		private ResourceManager m_rm;
		private Database m_database;
		private ProgramType m_programType;
		private Obbera330General m_device;
		
		private Label m_labelNO2Add;
		private TTextBox m_textNO2Add;
		private Label m_labelNO2AddRange;
		private Label m_labelO2Ref;
		private TTextBox m_textO2Ref;
		private Label m_labelO2RefRange;
		/// <summary>
		/// Left edge of the input column, kept so the sensor text boxes never start left of the
		/// fixed fields.
		/// </summary>
		private Int32 m_iCol2;
			
		private Label m_labelSensorCutOff;
		/// <summary>
		/// The sensor data and the three control arrays are parallel and share one index. All four
		/// are null before the first read and after a disconnect.
		/// </summary>
		private SensorData[] m_sensors;
		private Label[] m_labelSensors;
		private TTextBox[] m_textSensors;
		private Label[] m_labelSensorsRange;
		private TInfoBox m_infoClock;
		
		private Boolean m_bConnected;
		/// <summary>
		/// True only while GetActualSensorValues writes the fixed fields, so OnValueChanged does
		/// not report those writes as user edits.
		/// </summary>
		private Boolean m_bIsLoading;
		#endregion	// Member

		
		#region Construction

		// construction
		public TabPageSensor( ResourceManager rm, Database database, ProgramType programType )
		{
			m_rm = rm;
			m_database = database;
			m_programType = programType;
			m_bConnected = false;
			this.Text = Localize.GetText( m_rm , "Tab.Sensor.Text");
		}

		// init additional controls
		public override void Init()
		{	
			this.TabPage.AutoScroll = true;
			
			m_labelNO2Add = new TLabel( Localize.GetText( m_rm , "Label.NO2Add.Text" ), 10, 10 );
			this.TabPage.Controls.Add( m_labelNO2Add );
			
			m_labelO2Ref = new TLabel( Localize.GetText( m_rm , "Label.O2Ref.Text" ), 10, m_labelNO2Add.Bottom + 10 );
			this.TabPage.Controls.Add( m_labelO2Ref );

			// The input column starts 15 px right of the wider of the two labels. For example,
			// labels ending at 120 and 150 put the text boxes at 165.
			Int32 col2 = m_labelNO2Add.Right;
			if (col2 < m_labelO2Ref.Right)
				col2 = m_labelO2Ref.Right;

			col2 += 15;

			m_iCol2 = col2;

			m_textNO2Add = new TTextBox( );
			m_textNO2Add.Left = col2;
			m_textNO2Add.Top = 8;
			m_textNO2Add.Width = 100;
			// The NO2 field uses the FloatValue mask, while the O2 field below uses
			// FloatPositiveValue.
			m_textNO2Add.Masked = TTextBox.Mask.FloatValue;
			m_textNO2Add.TextChanged += new EventHandler( OnValueChanged );
			m_textNO2Add.KeyPress += new KeyPressEventHandler( OnKeyPressed );
			this.TabPage.Controls.Add( m_textNO2Add );

			m_textO2Ref = new TTextBox(  );
			m_textO2Ref.Left = col2;
			m_textO2Ref.Top = m_labelNO2Add.Bottom + 8;
			m_textO2Ref.Width = 100;
			m_textO2Ref.Masked = TTextBox.Mask.FloatPositiveValue;
			m_textO2Ref.TextChanged += new EventHandler( OnValueChanged );
			m_textO2Ref.KeyPress += new KeyPressEventHandler( OnKeyPressed );
			this.TabPage.Controls.Add( m_textO2Ref );

			m_bIsLoading = false;

			Int32 col3 = m_textNO2Add.Right + 15;

			// The range texts fill the #MINVALUE#, #MAXVALUE# and #DEFVALUE# placeholders. NO2 is
			// formatted with F0 as 0, 99 and 5, and O2 with F2 as 0.00, 25.00 and 21.00, using the
			// current culture's decimal separator.
			Single min = 0;
			Single def = 5;
			Single max = 99;
			String str = Localize.GetText( m_rm , "Label.NO2AddRange.Text" );
			str = str.Replace( "#MINVALUE#", min.ToString( "F0" ) );
			str = str.Replace( "#MAXVALUE#", max.ToString( "F0" ) );
			str = str.Replace( "#DEFVALUE#", def.ToString( "F0" ) );

			min = 0;
			def = 21;
			max = 25;
			String str2 = Localize.GetText( m_rm , "Label.O2RefRange.Text" );
			str2 = str2.Replace( "#MINVALUE#", min.ToString( "F2" ) );
			str2 = str2.Replace( "#MAXVALUE#", max.ToString( "F2" ) );
			str2 = str2.Replace( "#DEFVALUE#", def.ToString( "F2" ) );

			m_labelNO2AddRange = new TLabel( str, col3, 10 );
			this.TabPage.Controls.Add( m_labelNO2AddRange );

			m_labelO2RefRange = new TLabel( str2 , col3, m_labelNO2AddRange.Bottom + 10 );
			this.TabPage.Controls.Add( m_labelO2RefRange );

			// Cut off labels
			m_labelSensorCutOff = new TLabel( Localize.GetText( m_rm , "Label.SensorCutOff.Text" ), 10, m_labelO2Ref.Bottom + 40 );
			this.TabPage.Controls.Add( m_labelSensorCutOff );

			// Only the height is fixed here; OnResizePage sets the width and top.
			m_infoClock = new TInfoBox();
			m_infoClock.Left = 10;
			m_infoClock.Height = 80;
			this.TabPage.Controls.Add( m_infoClock );

			// initialize
			m_sensors = null;
			m_labelSensors = null;
			m_textSensors = null;
			m_labelSensorsRange = null;

			// This hides every control and clears m_bConnected, so nothing shows until a connected
			// read.
			this.Connected = false;

			this.TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(this.OnSelectedTabChanged);

			// init layout
			this.OnResizePage( this, EventArgs.Empty );

			this.TabPage.Resize += new EventHandler( this.OnResizePage );
		}
		
		private void OnResizePage( object sender, EventArgs e )
		{
			// Calculate new positions
			m_infoClock.Width = this.TabPage.Width - 30;
			// The info box sits 15 px above the bottom edge and stays 30 px narrower than the
			// page.
			m_infoClock.Top = this.TabPage.Height - m_infoClock.Height - 15;
		}
		#endregion // Construction

		#region Interface
		
		// Set the instrument
		public override Obbera330General Device
		{
			get { return m_device; }
			set { m_device = value; }
		}

		// disable controls for not connected instruments
		public override Boolean Connected
		{	
			set 
			{
				m_bConnected = value;

				if ( value )
				{
					// show control depending on selected tab
					if ( this.Selected )
						GetActualSensorValues();
				}
				else
				{
					// hide controls - no instrument connected
					m_labelO2Ref.Hide();
					m_labelNO2Add.Hide();
					m_textO2Ref.Hide();
					m_textNO2Add.Hide();
					m_labelO2RefRange.Hide();
					m_labelNO2AddRange.Hide();

					m_labelSensorCutOff.Hide();
					m_infoClock.Hide();

					// Sensor rows are removed from the page, not just hidden, and the arrays are
					// nulled, which makes Apply skip its sensor loop.
					if (m_sensors != null)
					{
						for (Int32 pos = 0; pos < m_sensors.Length; pos++)
						{
							this.TabPage.Controls.Remove( m_labelSensors[pos] );
							this.TabPage.Controls.Remove( m_textSensors[pos] );
							this.TabPage.Controls.Remove( m_labelSensorsRange[pos] );
						}
						
						m_labelSensors = null;
						m_textSensors = null;
						m_labelSensorsRange = null;
						m_sensors = null;
					}					
				}
			}
		}

		private void GetActualSensorValues()
		{
			m_labelO2Ref.Show();

			m_infoClock.Show();

			String infoPrefix = "Info.Sensor";
			// Device type 320 hides the NO2 row and switches the prefix of the info text keys to
			// Info.Sensor320.
			if ( (Int32) Device.DeviceType == 320 )
			{
				m_labelNO2Add.Hide();
				m_textNO2Add.Hide();
				m_labelNO2AddRange.Hide();
				infoPrefix = "Info.Sensor320";
			}
			else
			{
				m_labelNO2Add.Show();
				m_textNO2Add.Show();
				m_labelNO2AddRange.Show();
				infoPrefix = "Info.Sensor";
			}
			m_textO2Ref.Show();
			m_labelO2RefRange.Show();

			// A failed read leaves NaN, because any exception is swallowed; the text box then
			// shows the culture's NaN symbol.
			Single fNO2Add = Single.NaN;
			try
			{
				fNO2Add = (Single)m_device.NO2Add;
			}
			catch
			{
			}

			Single fO2Ref = Single.NaN;
			try
			{
				fO2Ref = (Single)m_device.O2Reference;
			}
			catch
			{
			}
			// The flag wraps these assignments so the TextChanged handlers do not call
			// OnValuesChanged.
			m_bIsLoading = true;
			m_textNO2Add.Text = fNO2Add.ToString("F0");

			m_textO2Ref.Text = fO2Ref.ToString("F2");
			m_bIsLoading = false;

			// If reading the version throws DeviceException, it stays unknown and falls to the
			// default branch.
			CountryVersion version = CountryVersion.unknown;

			try
			{
				version = (CountryVersion) Device.CountryVersion;
			}
			catch ( DeviceException )
			{}

			// The info text key is built from the prefix plus a suffix, for example a 320 device
			// in switzerland gives "Info.Sensor320Switzerland.Text" and the default case gives
			// "Info.Sensor320.Text". In germany the device decides NO2 editability and O2 is
			// locked; in switzerland both are locked; in any other case the device decides NO2 and
			// O2 is editable.
			switch (version)
			{
			case CountryVersion.germany:
				// Can't write NO2 Addition on Obbera 350-2/-3
				m_textNO2Add.Enabled = m_device.IsNO2AdditionUsefull();
                m_textO2Ref.Enabled = false;
				m_infoClock.Text = Localize.GetText( m_rm , infoPrefix + "Germany.Text" );
				break;
			case CountryVersion.switzerland:
				m_textNO2Add.Enabled = false ;
				m_textO2Ref.Enabled = false;
				m_infoClock.Text = Localize.GetText( m_rm , infoPrefix + "Switzerland.Text" );
				break;
			default:

				// Can't write NO2 Addition on Obbera 350-2/-3
				m_textNO2Add.Enabled = m_device.IsNO2AdditionUsefull();
				m_textO2Ref.Enabled = true;
				m_infoClock.Text = Localize.GetText( m_rm , infoPrefix + ".Text" );
				break;
			}

			// A case-insensitive name match unlocks both fields regardless of country, but the
			// sensor checks below can still disable NO2.
			if (Device.Name.ToUpperInvariant() == "OBBERA 335" || Device.Name.ToUpperInvariant() == "OBBERA 340")
			{
				m_textNO2Add.Enabled = true;
				m_textO2Ref.Enabled = true;
			}

			// A negative O2 reference hides the O2 row. NaN fails this comparison, so an
			// unreadable value keeps the row visible.
			if (fO2Ref < 0)
			{
				m_textO2Ref.Hide();
				m_labelO2Ref.Hide();
				m_labelO2RefRange.Hide();
			}

			// remove the sensor controls of a previous read
			if (m_sensors != null && m_labelSensors != null)
			{
				for (Int32 pos = 0; pos < m_sensors.Length; pos++)
				{
					this.TabPage.Controls.Remove( m_labelSensors[pos] );
					this.TabPage.Controls.Remove( m_textSensors[pos] );
					this.TabPage.Controls.Remove( m_labelSensorsRange[pos] );
				}
			}
			
			m_sensors = m_device.GetSensorData();
            Int32 count = m_sensors.Length;

			if ( count > 0 )
			{
				m_labelSensorCutOff.Show();

				m_labelSensors = new TLabel[count];
				m_textSensors = new TTextBox[count];
				m_labelSensorsRange = new TLabel[count];

				Int32 top = m_labelSensorCutOff.Bottom + 10;
				Int32 colOfLabels = 0;
				// Can't write CO2 for "non CO2" Instruments
				Boolean bWriteCO2 = false;

				// The first pass stacks the labels 10 px apart and records the rightmost label
				// edge.
				for (Int32 pos = 0; pos < count; pos++)
				{
					// Create the labels and update the top position
					m_labelSensors[pos] = new TLabel( Device.GetSensorName( m_sensors[pos].cellType.ToString() ), 10, top );
					top += m_labelSensors[pos].Height + 10;
					this.TabPage.Controls.Add( m_labelSensors[pos] );

					// and calculate the right border of the text fields
					if (colOfLabels < m_labelSensors[pos].Right)
						colOfLabels = m_labelSensors[pos].Right;

					// Can't write NO2 Addition on Obbera 330 and 350-2/-3 on protection
					if ( m_sensors[pos].cellType == CellTypes.M200 || 
						(Int32) m_sensors[pos].cellType == 168108033 )
					{
						m_textNO2Add.Enabled = false ;
					}
					// bWriteCO2 becomes true if any sensor matches this list. Otherwise NO2 is
					// locked below, so NO2 stays editable only when such a sensor exists, no
					// locking sensor is present, and the earlier rules allowed it.
					if ( m_sensors[pos].cellType == CellTypes.SCD || 
						(Int32) m_sensors[pos].cellType == 168042497 ||
						(Int32) m_sensors[pos].cellType == 168042498 ||
						(Int32) m_sensors[pos].cellType == 168042499 ||
						(Int32) m_sensors[pos].cellType == 168042500 ||
						m_sensors[pos].cellType == CellTypes.DCD ||
						m_sensors[pos].cellType == CellTypes.TCD ||
						m_sensors[pos].cellType == CellTypes.HCD )
					{
						bWriteCO2 = true;
					}
				}

				if (! bWriteCO2)
					m_textNO2Add.Enabled = false;

				// The text boxes start 15 px right of the widest sensor label, but never left of
				// m_iCol2, so they line up with the fixed fields.
				colOfLabels += 15;

				if (colOfLabels < m_iCol2)
					colOfLabels = m_iCol2;

				// now create the text fields
				Int32 colOfRanges = colOfLabels;
				
				for (Int32 pos = 0; pos < count; pos++)
				{
					m_textSensors[pos] = new TTextBox();
					m_textSensors[pos].Left = colOfLabels;
					// Each box sits 2 px above its label's top.
					m_textSensors[pos].Top = m_labelSensors[pos].Top - 2 ;
					m_textSensors[pos].Width = 100;
					m_textSensors[pos].Masked = TTextBox.Mask.FloatValue;
					m_textSensors[pos].TextChanged += new EventHandler( OnValueChanged );
					m_textSensors[pos].KeyPress += new KeyPressEventHandler( OnKeyPressed );
					m_textSensors[pos].Text = m_sensors[pos].fActual.ToString("F0");
					this.TabPage.Controls.Add( m_textSensors[pos] );

					// and calculate the right border of the text fields
					colOfRanges = m_textSensors[pos].Right + 15;
				}
								
				// now create range texts
				String strRange = Localize.GetText( m_rm, "Label.CutOffLimits.Text" );
				for (Int32 pos = 0; pos < count; pos++)
				{
					// Each sensor's own fMin and fMax from the device fill the cut-off range text,
					// formatted with F0.
					String str = strRange.Replace( "#MINVALUE#", m_sensors[pos].fMin.ToString("F0") );
					str = str.Replace( "#MAXVALUE#", m_sensors[pos].fMax.ToString("F0") );
					m_labelSensorsRange[pos] = new TLabel( str, colOfRanges, m_labelSensors[pos].Top );
					this.TabPage.Controls.Add( m_labelSensorsRange[pos] );
				}
			} // if sensors found
		}
		#endregion //Interface
		
		#region Communication

		private void OnValueChanged( object sender, EventArgs e )
		{
			// Text set while m_bIsLoading is true is not reported as a change.
			if (! m_bIsLoading)
			// Force apply
			OnValuesChanged();
		}

		private void OnKeyPressed( object sender, KeyPressEventArgs e )
		{
		}
		
		// apply settings to instrument
		public override Boolean Apply()
		{
			Boolean ok = true;

			// Only fields that report IsDirty are checked and written; each clears its old error
			// text first.
			if (m_textNO2Add.IsDirty())
			{
				m_textNO2Add.ErrorString = String.Empty;
				try
				{
					// Check for password!
					if (! CheckForPassword(m_rm))
						return false;

					// A parse failure or an exception from the device setter lands in the catch
					// and shows the invalid-format error. A value such as 120 gets the
					// out-of-range error instead.
					Single fNO2Add = Convert.ToSingle( m_textNO2Add.Text );
					if ((fNO2Add < 0) || (fNO2Add > 99))
					{
						ok = false;
						m_textNO2Add.ErrorString = Localize.GetText( m_rm, "Error.OutOfRange.Text" );
						m_textNO2Add.Focus();
					}
					else
					{
						m_device.NO2Add = fNO2Add;
					}
				}
				catch
				{
					ok = false;
					m_textNO2Add.ErrorString = Localize.GetText( m_rm, "Error.InvalidFormat.Text" );
					m_textNO2Add.Focus();
				}
			}

			if (m_textO2Ref.IsDirty())
			{
				m_textO2Ref.ErrorString = String.Empty;
				try
				{
					Single fO2Ref = Convert.ToSingle( m_textO2Ref.Text );
					if ((fO2Ref < 0) || (fO2Ref > 25))
					{
						ok = false;
						m_textO2Ref.ErrorString = Localize.GetText( m_rm, "Error.OutOfRange.Text" );
						m_textO2Ref.Focus();
					}
					else
					{
						m_device.O2Reference = fO2Ref;
					}
				}
				catch
				{
					ok = false;
					m_textO2Ref.ErrorString = Localize.GetText( m_rm, "Error.InvalidFormat.Text" );
					m_textO2Ref.Focus();
				}
			}

			if (m_sensors != null)
			{
				Int32 count = m_sensors.Length;
				for (Int32 pos = 0; pos < count; pos++)
				{
					if (m_textSensors[pos].IsDirty())
					{
						m_textSensors[pos].ErrorString = String.Empty;
						try
						{
							Single fActual = Convert.ToSingle( m_textSensors[pos].Text );
							// Each value is checked against that sensor's own bounds. The write
							// passes the position, cell type and output ident, and any exception
							// shows the operation-failed error.
							if ( fActual < m_sensors[pos].fMin || fActual > m_sensors[pos].fMax )
							{
								ok = false;
								m_textSensors[pos].ErrorString = Localize.GetText( m_rm, "Error.OutOfRange.Text" );
								m_textSensors[pos].Focus();
							}
							else
							{
								m_device.SetSensorCutOff( pos, m_sensors[pos].cellType, m_sensors[pos].iOutIdent, fActual );
							}
						}
						catch
						{
							ok = false;
							m_textSensors[pos].ErrorString = Localize.GetText( m_rm, "Error.OperationFailed.Text" );
							m_textSensors[pos].Focus();
						}
					}
				}
			}

			// An invalid field does not stop the others: valid fields are still written, and ok is
			// false if any field failed.
			return ok;
		}
				
		private void OnSelectedTabChanged( object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e )
		{
			UltraTab oldTab = e.PreviousSelectedTab;

			// Unlike the print text page, this page re-reads the device every time it is selected
			// while connected.
			if ( e.Tab == this && m_bConnected)
			{
			    GetActualSensorValues();
			}
		}
		#endregion //Communication
	}
}
