/*
 * Shows and edits two float parameters of the device's RGA parameter block: the pitot tube factor
 * and the correction factor. Setting Connected or calling SetActualMessbox runs FillList, which
 * shows or hides the tab by the messbox device type. When the tab is also selected, FillList reads
 * the block through m_device, after pointing it at the messbox's CanID, and fills a TEntryMask.
 * The m_bDirty flag lets the first user edit raise OnValuesChanged once. Apply then checks both
 * values against fixed ranges and writes the block back. Init must run before either entry point,
 * because FillList uses the controls Init creates.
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
	/// Summary description for TabPagePitotTube.
	/// </summary>
	internal class TabPagePitotTube : TabPageConfig
	{
		private ResourceManager m_rm;

		private Database m_database;

		private ElnoRex.Obbera350.Obbera350 m_device;
		private bool m_bConnected;

		private Messbox m_messbox;

		private TInfoBox m_infoBox;

		private TEntryMask m_entryMask;

		private bool m_bDirty;

		// parameter
		private float fPitotMin = 0.01f;
		/// <summary>
		/// These limits are shown in the mask's limit fields and also enforced in Apply, so
		/// changing them changes both.
		/// </summary>
		private float fPitotMax = 500f;
		private float fCorrMin = 0f;
		private float fCorrMax = 10f;

		#region constructor, destructor

		public TabPagePitotTube( ResourceManager rm, Database database )
		{
			m_rm = rm;
			m_database = database;

			m_messbox = null;

			m_bDirty = false;
			Text = Localize.GetText( m_rm, "Tab.PitotTube.Text" );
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

			// entry mask
			m_entryMask = new TEntryMask();
			m_entryMask.Left = 10;
			m_entryMask.Top = 10;
			m_entryMask.TextChanged += new EventHandler(OnEntryMaskChanged);
			TabPage.Controls.Add( m_entryMask );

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
			// clear entry mask
			m_entryMask.Clear();

			// Visibility is decided before the selection check, so an unselected tab still shows
			// or hides itself by device type.
			if( m_messbox != null && m_bConnected )
			{
				DeviceType deviceType = m_messbox.DeviceType;
				if( deviceType == DeviceType.DEVICE_RGA349 ||
					deviceType == DeviceType.DEVICE_RGA350 ||
					deviceType == DeviceType.DEVICE_RGA351 ||
					deviceType == DeviceType.DEVICE_RGA352 ||
					deviceType == DeviceType.DEVICE_RGA454 ||
					deviceType == DeviceType.DEVICE_FMA804 )
				{
					Visible = true;
				}
				else
					Visible = false;
			}
			else
				Visible = false;

			// Reading is deferred until the tab is selected; OnSelectedTabChanged calls FillList
			// again at that point.
			if( !m_bConnected || null == m_messbox || !Selected )
				return;

			try
			{
				// While m_bDirty is true, TextChanged events raised by Fill are ignored by
				// OnEntryMaskChanged. Resetting it to false afterwards lets the first real edit
				// propagate.
				m_bDirty = true;

				// CanID is set before ParameterRGA is read so the read addresses the messbox that
				// is currently chosen.
				m_device.CanID = m_messbox.CanID;
				ParameterRGA350 rga = m_device.ParameterRGA;

				// add rows
				m_entryMask.AddLineTextLabel( Localize.GetText( m_rm, "Label.PitotTubeFactor.Text" ),
											"PitotTubeFactor",
											60,
											64,
											TEntryMaskFilter.Decimal,
											true,
											"PitotTubeFactorLimits",
											100 );
				m_entryMask.AddLineTextLabel( Localize.GetText( m_rm, "Label.CorrectionFactor.Text" ),
											"CorrectionFactor",
											60,
											64,
											TEntryMaskFilter.Decimal,
											true,
											"CorrectionFactorLimits",
											100 );

				// fill entry mask
				FieldList fl = new FieldList();
				fl.AddField( "PitotTubeFactor", rga.PitotTubeFactor.ToString( "F2" ) );
				fl.AddField( "CorrectionFactor", rga.CorrectionFactor.ToString( "F2" ) );
				// With the default limits the label reads "(0.01 ... 500.00)"; F2 always gives two
				// decimals.
				fl.AddField( "PitotTubeFactorLimits", "(" + fPitotMin.ToString("F2") + " ... " + fPitotMax.ToString("F2") + ")" );
				fl.AddField( "CorrectionFactorLimits", "(" + fCorrMin.ToString("F2") + " ... " + fCorrMax.ToString("F2") + ")" );
				m_entryMask.Fill( fl );
				m_bDirty = false;

				// hide the infobox
				m_infoBox.Hide();
			}
			catch
			{
				// clear mask
				m_entryMask.Clear();
				// Any exception while reading or filling ends here, leaving an empty mask and the
				// info box in place of the values.
				m_bDirty = false;
				// show the infobox
				m_infoBox.Show();

			}
		}

		/// <summary>
		/// the event if the selected tab changes
		/// </summary>
		private void OnSelectedTabChanged( object sender, SelectedTabChangedEventArgs e )
		{
			UltraTab newTab = e.Tab;
			UltraTab oldTab = e.PreviousSelectedTab;

			// Reads only when this tab becomes the selected one, the device is connected and
			// IsUpdating is false.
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
		private void OnEntryMaskChanged( object sender, EventArgs e )
		{
			// Only the first change after a fill or Apply raises OnValuesChanged; later edits stay
			// silent until Apply clears m_bDirty.
			if( !m_bDirty )
			{
				// propagate event
				OnValuesChanged();
				m_bDirty = true;
			}
		}

		/// <summary>
		/// apply the data in the entry mask
		/// </summary>
		public override bool Apply()
		{
			// Without edits Apply writes nothing and reports success.
			if( m_bDirty )
			{
				FieldList fl = new FieldList();
				m_entryMask.Read( fl );

				// The sentinels lie outside both ranges: MinValue is below fPitotMin and MaxValue
				// is above fCorrMax. So text that fails to parse, for example "abc", fails
				// validation instead of being written.
				float fPitot = float.MinValue;
				float fCorr = float.MaxValue;

				try
				{
					fPitot = Convert.ToSingle( fl.GetField( "PitotTubeFactor" ) );
				}
				catch
				{
				}
				try
				{
					fCorr = Convert.ToSingle( fl.GetField( "CorrectionFactor" ) );
				}
				catch
				{
				}
				
				// validate pitot tube factor
				if( fPitot < fPitotMin || fPitot > fPitotMax )
				{
					Error.showErrorText(
						m_rm,
						22018,
						Localize.GetText( m_rm, "Label.PitotTubeFactor.Text" ) );
					// Returning false leaves m_bDirty set, so a later Apply validates the same
					// entries again.
					return false;
				}
				// validate correction factor
				if( fCorr < fCorrMin || fCorr > fCorrMax )
				{
					Error.showErrorText(
						m_rm,
						22018,
						Localize.GetText( m_rm, "Label.CorrectionFactor.Text" ) );
					return false;
				}

				// write back values
				m_device.CanID = m_messbox.CanID;
				// Read-modify-write: the whole block is read, two fields change, and the block is
				// assigned back, so its other fields go back as read.
				ParameterRGA350 rga = m_device.ParameterRGA;
				rga.PitotTubeFactor = fPitot;
				rga.CorrectionFactor = fCorr;
				m_device.ParameterRGA = rga;
			}
			m_bDirty = false;
			return true;
		}

	}
}
