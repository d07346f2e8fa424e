/*
 * A device tab page that keeps the resource manager, database and instrument handed to it but adds
 * no controls of its own. Init runs the empty resize handler once and then subscribes it to the
 * page's Resize event, and setting Connected has no effect.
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

namespace Obbera.Modul.Obbera330.TabPages
{
	/// <summary>
	/// Summary description for TabPageTemplate
	/// </summary>
	internal class TabPageTemplate : TabPageConfig
	{
		#region Member
		
		private ResourceManager m_rm;
		private Database m_database;
		private Obbera330General m_device;
		#endregion	// Member

		#region Construction

		// construction
		public TabPageTemplate( ResourceManager rm, Database database )
		{
			m_rm = rm;
			m_database = database;
			// The tab caption is read from the resource key Tab.Device.Text through the supplied
			// resource manager.
			this.Text = Localize.GetText( m_rm , "Tab.Device.Text");
		}
		#endregion // Construction
		
		#region Interface
		
		// init additional controls
		public override void Init()
		{	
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

		public override Boolean Connected
		{	
			set 
			{
			}
		}

		private void OnResizePage( object sender, EventArgs e )
		{
		}
		#endregion //Interface
		
		#region Communication
		#endregion //Communication
	}
}
