/*
 * A diagnostic page with a single Test button whose enabled state follows Connected. Clicking it
 * reads the instrument's actual fuel data and current measurement values. It then shows them in a
 * series of message boxes: first the fuel name with its two values, then the number of channels,
 * then one box per channel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using ElnoRex;
using ElnoRex.Obbera330General;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Obbera330.TabPages
{
	/// <summary>
	/// Summary description for TabPageTest
	/// </summary>
	internal class TabPageTest : TabPageConfig
	{
		#region Member
		
		private ResourceManager m_rm;
		private Database m_database;
		private Obbera330General m_device;
		private TButtonX m_buttonTest;
		#endregion	// Member

		#region Construction

		// construction
		public TabPageTest( ResourceManager rm, Database database )
		{
			m_rm = rm;
			m_database = database;
			this.Text = Localize.GetText( m_rm , "Tab.Test.Text");
		}
		#endregion // Construction
		
		#region Interface
		
		// init additional controls
		public override void Init()
		{	
			m_buttonTest = new TButtonX( m_rm, "Test" );
			m_buttonTest.Click += new EventHandler( this.OnTestClick );
			this.TabPage.Controls.Add( m_buttonTest );
			
			// init layout
			this.OnResizePage( this, EventArgs.Empty );

			this.TabPage.Resize += new EventHandler( this.OnResizePage );
		}

		// Set the instrument
		public override Obbera330General Device
		{
			get { return m_device; }
			set { m_device = value; }
		}

		// disable controls for not connected instruments
		public override Boolean Connected
		{	
			// The button is the page's only control, so enabling it is the whole response to a
			// connection change.
			set 
			{	m_buttonTest.Enabled = value; }
		}

		private void OnResizePage( object sender, EventArgs e )
		{
			m_buttonTest.Location = new Point( 10, 20 );
		}

		private void OnTestClick( object sender, EventArgs e )
		{
			// The device is used without a null check, so a click is only meaningful after Device
			// has been set.
			FuelData fuel = m_device.GetActualFuelData();

			MessageBox.Show( fuel.Name + " " + fuel.fO2Bezug + " " +  fuel.fCO2max );
			
			ActualMeasurementValue[] measurements = m_device.GetActualMeasurement();

			MessageBox.Show( "Number of channels " + measurements.Length );
			
			// Each channel gets its own message box with its value, names, units and error text.
			// For example, five channels produce seven boxes in total, counting the fuel box and
			// the count box.
			for (Int32 pos = 0; pos < measurements.Length;pos++)
			{
				MessageBox.Show( measurements[pos].ValueAsString 
					+ " " + measurements[pos].Name 
					+ " " + measurements[pos].NameZIV
					+ " " + measurements[pos].Unit
					+ " " + measurements[pos].UnitZIV
					+ " " + measurements[pos].Error );
			}
		}
		#endregion //Interface
		
		#region Communication
		#endregion //Communication
	}
}
