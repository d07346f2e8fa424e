/*
 * Shows the instrument's print text lines in an entry mask, lets the user edit them, and writes
 * them back. Lines are read lazily, either when Connected is set true while this page is selected
 * or when the page becomes selected while connected. ReadActualData builds a field list keyed "1"
 * to "n" and marks the last row as the footer. The Enabled state of the owner button doubles as
 * the "already read" marker. Apply turns each key back into the device's zero-based position, and
 * the owner button fills the first four lines from the configured owner data.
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
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Obbera330.TabPages
{	
	/// <summary>
	/// Summary description for TabPagePrintText
	/// </summary>
	internal class TabPagePrintText : TabPageConfig
	{
		#region Member
		
		private ResourceManager m_rm;
		private Database m_database;
		private Obbera330General m_device;
		private TButtonX m_buttonOwner;
		private TEntryMask m_entryPrint;
		private Boolean m_bConnected;
		#endregion	// Member

		#region Construction

		// construction
		public TabPagePrintText( ResourceManager rm, Database database )
		{
			m_rm = rm;
			m_database = database;
			// The page starts out marked connected, so selecting it before Connected is ever set
			// already triggers a read.
			m_bConnected = true;
			this.Text = Localize.GetText( m_rm , "Tab.PrintText.Text");
		}
		#endregion // Construction
		
		#region Interface
		
		// init additional controls
		public override void Init()
		{	
			m_buttonOwner = new TButtonX( m_rm, "Owner" );

			// The button stays disabled until a read succeeds, and OnSelectedTabChanged relies on
			// that state to skip reading a second time.
			m_buttonOwner.Enabled = false;
			m_buttonOwner.Click += new EventHandler( this.OnButtonOwnerClicked );
			this.TabPage.Controls.Add( m_buttonOwner );

			m_entryPrint = new TEntryMask(  );
			m_entryPrint.Hide();
			this.TabPage.Controls.Add( m_entryPrint );

			// Listening on the parent tab control is what lets the lines load only when this page
			// is actually shown.
			this.TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(this.OnSelectedTabChanged);
			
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
			set 
			{
				m_bConnected = value;

				if ( value )
				{
					// show control depending on selected tab
					if ( this.Selected )
						ReadActualData();
				}
				else
				{
					// hide controls - no instrument connected
					m_entryPrint.Clear();
					// Clearing the mask and disabling the owner button resets the read marker, so
					// the next selection while connected reads the device again.
					m_entryPrint.Hide();
					m_buttonOwner.Hide();
					m_buttonOwner.Enabled = false;
				}
			}
		}

		private void OnResizePage( object sender, EventArgs e )
		{
			// Calculate new positions
			m_entryPrint.Location = new Point( 10 , 20 );
			// The owner button stays anchored 10 px above the bottom edge whenever the page is
			// resized.
			m_buttonOwner.Location = new Point( 10, this.TabPage.Height - 10 - m_buttonOwner.Height );
		}

		private void ReadActualData()
		{
			try
			{
				Int32 nLines = Device.GetPrintTextNumber();
				 
				// If the device reports fewer than one line, error 21001 is shown and the mask and
				// button are left as they were.
				if (nLines < 1)
				{
					Error.showError( m_rm, 21001 );
					return;
				}

				m_entryPrint.Clear();
				m_entryPrint.Show();

				FieldList list = new FieldList();

				for (Int32 pos = 0; pos < nLines; pos++)
				{
					String name = Localize.GetText(m_rm, "Label.Line.Text");
					Int32 index = pos + 1;
					// For example, nLines 3 gives fields "1", "2" and "3", filled from device
					// positions 0, 1 and 2. Rows 1 and 2 are labelled with the line text plus
					// their number, and row 3 gets the footer label.
					list.AddField( index.ToString(),  Device.GetPrintText( pos ) );
					if (pos < nLines - 1)
					{
						m_entryPrint.AddLineText( name + " " + index.ToString() , index.ToString() , 200, 24 );
					}
					else
					{
						m_entryPrint.AddLineText( Localize.GetText(m_rm, "Label.Footer.Text"), index.ToString() , 200, 24 );
					}
				}

				m_entryPrint.Fill( list );
				
				// and now we wait for user changes
				((UserControl) m_entryPrint).TextChanged += new EventHandler( this.OnTextChanged );

				// enable owner button also fow Obbera330/350 instruments
				m_buttonOwner.Show();

				// Enabling the button marks the data as read for OnSelectedTabChanged.
				m_buttonOwner.Enabled = true;
				m_entryPrint.Focus();
			}
			catch ( DeviceException e )
			{
				// Only DeviceException is caught here; it is reported as error 21002 together with
				// its message.
				Error.showErrorText( m_rm, 21002, e.Message );
			}
		}

		private void OnButtonOwnerClicked( object sender, EventArgs e )
		{
			// Get the Data from the Database
			Config config = new Config( m_database );

			FieldList list = new FieldList();
			
			// Keys 1 to 4 match the line keys built in ReadActualData, so Fill places the owner
			// company, street, city and homepage into those lines. Nothing reaches the device
			// until Apply runs.
			list.AddField( "1" , config.OwnerCompany);
			list.AddField( "2" , config.OwnerStreet );
			list.AddField( "3" , config.OwnerCity );
			list.AddField( "4" , config.OwnerHomepage );

			m_entryPrint.Fill( list );
		}

		#endregion // Interface
		
		#region Communication
		
		// transfer data from controls to instrument
		public override Boolean Apply()
		{
			Boolean ret = true;

			FieldList list = new FieldList();

			// get fields from controls
			m_entryPrint.Read( list );

			try
			{
				for (Int32 pos = 0; pos < list.Count; pos++)
				{
					String indexString = list.GetFieldName( pos );
					// A field key of "3" becomes device position 2. A DeviceException ends the
					// loop, so lines written before it keep their new text, and Apply returns
					// false after showing error 21003.
					Device.SetPrintText( Convert.ToInt32( indexString ) - 1, list.GetField( pos ) );
				}

			}
			catch ( DeviceException e )
			{
				ret = false;
				Error.showErrorText( m_rm, 21003, e.Message );
			}

			return ret;
		}

		/// <summary>
		/// Any edit in the mask reports a change through OnValuesChanged from the base class.
		/// </summary>
		private void OnTextChanged( object sender, EventArgs e )
		{
			// Force apply
			OnValuesChanged();
		}
		private void OnSelectedTabChanged( object sender, Infragistics.Win.UltraWinTabControl.SelectedTabChangedEventArgs e )
		{
			UltraTab oldTab = e.PreviousSelectedTab;

			// The page reads only when it is the newly selected tab, the instrument is marked
			// connected, and no earlier read has enabled the owner button.
			if ( e.Tab == this && m_bConnected)
			{
				// Only if not read
				if ( ! m_buttonOwner.Enabled)
					this.ReadActualData();
			}
		}

		#endregion //Communication
	}
}
