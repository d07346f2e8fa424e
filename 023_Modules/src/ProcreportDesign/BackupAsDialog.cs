/*
 * Builds a modal dialog that lists the saved report templates of the given database and lets the
 * user pick or type a name, which the caller reads through TemplateName once the dialog closes
 * with DialogResult.OK. Choosing a single list entry copies its name into the text box, and OK is
 * enabled only while that text box is non-empty. Pressing Delete in the list asks a confirmation
 * question, then deletes the selected saved templates through Report and reloads the list. The
 * file also holds a name/category pair and a tree-node comparer that puts nodes with children
 * before leaf nodes.
 */
using System.Windows.Forms;
using System.Resources;
using System.Drawing;

using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using DalmeRex;

namespace Obbera.Modul.ReportDesign
{
	internal class BackupAsDialog :  Form
	{
		private	ResourceManager m_rm;
		private	Database		m_database;

		private Panel				m_panel;
		private ListView			m_listAvailable;
		private TextBox				m_textNew;
		private TButtonX			m_buttonOK;
		private TButtonX			m_buttonCancel;


		//________________________________ public methods ________________________________
		public	BackupAsDialog( Database database )
		{
			// Controls are stacked top to bottom, each placed 15 pixels below the bottom of the
			// one before it, so later positions depend on the earlier ones being sized first.
			SuspendLayout(); 
			
			m_database = database;
			m_rm = new ResourceManager( "Obbera.Modul.ReportDesign.ModulReportDesign", GetType().Assembly );

			Infragistics.Win.UltraWinToolbars.UltraToolbarsManager manager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager();
			manager.Office2007UICompatibility = true;

			manager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedFixedSingle;
			// The toolbar manager is attached to this form so that it draws the rounded
			// fixed-single frame style.
			manager.DockWithinContainer = this;
		
			//--- initialize the form parameters
			Icon = ( Icon)( m_rm.GetObject( "ObberaIcon" ) );
			FormBorderStyle	= FormBorderStyle.FixedDialog;
			MaximizeBox		= false;
			MinimizeBox		= false;
			ShowInTaskbar	= false;
			Location		= new Point( 0, 0 );
			StartPosition	= FormStartPosition.CenterParent;
			Text			= m_rm.GetString( "Header.BackupAs.Text" );

			BackColor = UIDefaults.BackColor;


			//--- create the view panel
			m_panel					= new Panel();
			m_panel.Dock			= DockStyle.Fill;
			m_panel.BackColor		= Color.Transparent;;
			Controls.Add( m_panel );

			Report report = new Report( database );
			FieldList templates = report.SavedTemplates();
			
			TLabel label;
			label			= new TLabel();
			label.Left		= 10;
			label.Top		= 10;
			label.Text		= Localize.GetText( m_rm, "Label.AvailableReports.Text" );
			m_panel.Controls.Add( label );
 
			//--- the list with all Templates
			ImageList il= new ImageList();
			Bitmap image = ( Bitmap )( m_rm.GetObject( "SmallReport.Bitmap" ) );
			// The colour of the top-left pixel is made transparent, so the bitmap's background
			// does not show in the list.
			image.MakeTransparent( image.GetPixel( 0, 0 ) );
			il.Images.Add( image );

			m_listAvailable					= new ListView();
			m_listAvailable.Left			= 10;
			m_listAvailable.Top				= label.Bottom + (int)(15);
			m_listAvailable.Width			= 300;
			m_listAvailable.Height			= 200;
			m_listAvailable.View			= View.List;
			m_listAvailable.Sorting			= SortOrder.Ascending;
			m_listAvailable.SmallImageList	= il;
			m_listAvailable.KeyDown			+= new KeyEventHandler( OnKeyDown );
			m_panel.Controls.Add( m_listAvailable );
			
			//--- insert the new Templates
			for ( int i = 0; i<templates.Count; i++ )
			{
				ListViewItem li	= new ListViewItem();
				li.Text			= templates.GetField( i );
				// Every item uses index 0, the only image added to the image list.
				li.ImageIndex	= 0;
				
				m_listAvailable.Items.Add( li );
			}
			
			
			//--- template name
			TLabel tlabel;
			tlabel			= new TLabel();
			tlabel.Left		= 10;
			tlabel.Top		= m_listAvailable.Bottom + (int)(15);
			tlabel.Text		= Localize.GetText( m_rm, "Label.BackupName.Text" );
			m_panel.Controls.Add( tlabel );
 
			m_textNew			= new TTextBox();
			m_textNew.Left		= m_listAvailable.Left;
			m_textNew.Top		= tlabel.Bottom + (int)(15);
			m_textNew.Width		= m_listAvailable.Width;
			m_panel.Controls.Add( m_textNew );
			
			//--- OK-button
			m_buttonOK = new TButtonX( m_rm, "OK" );
			// OK starts disabled because the text box starts empty; OnTextChanged turns it on.
			m_buttonOK.Enabled	= false;
			m_buttonOK.Location = new Point( 10, m_textNew.Bottom + (int)(15) );
			m_buttonOK.Click	+= new System.EventHandler( OnButtonOK );
			m_panel.Controls.Add( m_buttonOK );
			
			//--- cancel-button
			m_buttonCancel = new TButtonX( m_rm, "Cancel" );
			m_buttonCancel.Location = new Point( m_buttonOK.Right + (int)(15), m_buttonOK.Top );
			m_buttonCancel.Click	+= new System.EventHandler( OnButtonCancel );
			m_panel.Controls.Add( m_buttonCancel );
			
			// The list is widened so its right edge lines up with Cancel. For example, with
			// 75-pixel buttons, OK spans 10 to 85, Cancel spans 100 to 175, and the list becomes
			// 165 wide; the text box then takes the same width.
			m_listAvailable.Width	= m_buttonCancel.Right - m_listAvailable.Left;
			m_textNew.Width			= m_listAvailable.Width; 

			//--- adjust the sizes
			Width					= m_listAvailable.Right + (int)(20*UIDefaults.ScaleFactor);
			// A fixed 35 pixels plus a scaled 40 is added below the OK button as bottom margin and
			// room for the window frame.
			Height					= m_buttonOK.Bottom + (int)(35) + (int)(40*UIDefaults.ScaleFactor);
						
			//--- initialize default and cancel buttons
			AcceptButton	= m_buttonOK;
			// With these set, Enter activates OK and Escape activates Cancel.
			CancelButton	= m_buttonCancel;
			
			//--- event-routings
			m_textNew.TextChanged			+= new System.EventHandler( OnTextChanged );
			m_listAvailable.SelectedIndexChanged += new System.EventHandler( OnSelectionChanged );

			ResumeLayout();
		}

		/// <summary>
		/// Returns the raw text box contents, which may equal an existing template name picked from
		/// the list.
		/// </summary>
		public	string	TemplateName
		{
		  get
		  {
			return m_textNew.Text;
		  }
		}

		//________________________________ private methods ________________________________
		//---------- OK button ----------
		private void	OnButtonOK( object sender, System.EventArgs e )
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		//---------- Cancel button ----------
		private void	OnButtonCancel( object sender, System.EventArgs e )
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		//________________________________ private methods ________________________________
		private void	OnTextChanged( object sender, System.EventArgs e )
		{
			// Any non-empty text enables OK, including text made only of spaces.
			m_buttonOK.Enabled = m_textNew.Text.Length > 0;
		}

		private void	OnSelectionChanged( object sender, System.EventArgs e )
		{
			// When several items are selected, or the selection is cleared, the text box keeps its
			// current text.
			if ( m_listAvailable.SelectedItems.Count == 1 )
			{
				m_textNew.Text = m_listAvailable.SelectedItems[0].Text;
			}
		}

		private void	OnKeyDown( object sender, KeyEventArgs e )
		{
			if ( e.KeyCode == Keys.Delete )
			{
				if ( m_listAvailable.SelectedItems.Count > 0 )
				{
					// The list is changed only if the user confirms the question with resource id
					// 14010.
					if ( Error.showQuestion( m_rm, 14010 ))
					{
						Report report = new Report( m_database );

						// Each selected template is deleted by its displayed text before the list
						// is cleared.
						for ( int i = 0; i < m_listAvailable.SelectedItems.Count; i++ )
						{
							report.DeleteSavedTemplate( m_listAvailable.SelectedItems[i].Text );
						}

						FieldList templates = report.SavedTemplates();
						
						//--- insert the new templates
						m_listAvailable.Items.Clear();

						for ( int i = 0; i < templates.Count; i++ )
						{
							ListViewItem li	= new ListViewItem();
							li.Text			= templates.GetField( i );
							li.ImageIndex	= 0;
						
							m_listAvailable.Items.Add( li );
						}
					}
				}

				// Delete is marked as handled whether or not anything was deleted, so the ListView
				// does not process the key further.
				e.Handled = true;
			}
		}
	}


	//--- to store the datafields with the category

	internal	struct	DataFieldCategory
	{
		public	string	Name;
		public	string	Category;

		/// <summary>
		/// Stores a data field's name together with the category it belongs to.
		/// </summary>
		public DataFieldCategory( string strName, string strCategory )
		{
			Name		= strName;
			Category	= strCategory;
		}
	}

	
	//--- for the sorting of the datafields  
	internal	class	TreeNodeSorter : System.Collections.IComparer
	{
		public int Compare( object x, object y )
		{
			TreeNode nodeX = x as TreeNode;
			TreeNode nodeY = y as TreeNode;
			
			// Nodes with children sort before leaf nodes, and within each group nodes are ordered
			// by a culture-sensitive comparison of their Text. For example, a parent "Zeta" comes
			// before a leaf "Alpha".
			if ( nodeX.Nodes.Count == 0 && nodeY.Nodes.Count == 0 )
			{
				return string.Compare( nodeX.Text, nodeY.Text );
			}
			else if( nodeX.Nodes.Count > 0 && nodeY.Nodes.Count == 0 )
			{
				return -1;
			}
			else if ( nodeX.Nodes.Count == 0 && nodeY.Nodes.Count > 0 )
			{
				return 1;
			}
			else
			{
				return string.Compare( nodeX.Text, nodeY.Text );
			}
		}
	}
}
