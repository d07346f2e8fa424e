/*
 * Modal dialog listing the values of Report.SavedTemplates, sorted ascending, and giving back the
 * chosen one in TemplateName. OK is enabled only while exactly one entry is selected, and
 * double-clicking an entry presses it.
 */
using System.Windows.Forms;
using System.Resources;
using System.Drawing;

using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;
using DalmeRex;

namespace Obbera.Modul.ReportDesign
{
	/// <summary>
	/// Lets the user choose one of the backups (Report.SavedTemplates) to restore the template from.
	/// </summary>
	internal class RestoreFromDialog : Form
	{
		private ResourceManager m_rm;
		private ListView m_listAvailable;
		private TButtonX m_buttonOK;
		private TButtonX m_buttonCancel;

		public RestoreFromDialog( Database database )
		{
			// Texts come from the ModulReportDesign resources of this assembly, whatever database
			// is passed.
			m_rm = new ResourceManager( "Obbera.Modul.ReportDesign.ModulReportDesign", GetType().Assembly );

			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Localize.GetText( m_rm, "Header.RestoreFrom.Text" );
			BackColor = UIDefaults.BackColor;

			TLabel label = new TLabel();
			label.Left = 10;
			label.Top = 10;
			label.Text = Localize.GetText( m_rm, "Label.AvailableReports.Text" );
			Controls.Add( label );

			m_listAvailable = new ListView();
			m_listAvailable.Left = 10;
			m_listAvailable.Top = label.Bottom + 15;
			m_listAvailable.Width = 300;
			m_listAvailable.Height = 200;
			m_listAvailable.View = View.List;
			m_listAvailable.Sorting = SortOrder.Ascending;
			m_listAvailable.MultiSelect = false;
			// Both handlers use m_buttonOK, created further down; filling the list selects
			// nothing, so they do not run before it exists.
			m_listAvailable.SelectedIndexChanged += delegate { m_buttonOK.Enabled = m_listAvailable.SelectedItems.Count == 1; };
			m_listAvailable.DoubleClick += delegate { if ( m_buttonOK.Enabled ) m_buttonOK.PerformClick(); };
			Controls.Add( m_listAvailable );

			FieldList templates = new Report( database ).SavedTemplates();
			for ( int i = 0; i < templates.Count; i++ )
			{
				m_listAvailable.Items.Add( templates.GetField( i ) );
			}

			m_buttonOK = new TButtonX( m_rm, "OK" );
			m_buttonOK.Enabled = false;
			m_buttonOK.Location = new Point( 10, m_listAvailable.Bottom + 15 );
			m_buttonOK.DialogResult = DialogResult.OK;
			Controls.Add( m_buttonOK );

			m_buttonCancel = new TButtonX( m_rm, "Cancel" );
			m_buttonCancel.Location = new Point( m_buttonOK.Right + 15, m_buttonOK.Top );
			m_buttonCancel.DialogResult = DialogResult.Cancel;
			Controls.Add( m_buttonCancel );

			// The client area is sized from the controls: list width plus a 10 px margin, button
			// bottom plus 15 px.
			ClientSize = new Size( m_listAvailable.Right + 10, m_buttonOK.Bottom + 15 );
			AcceptButton = m_buttonOK;
			CancelButton = m_buttonCancel;
		}

		public string TemplateName
		{
			// Empty when nothing is selected; a selection stays after Cancel, so the caller has to
			// check DialogResult.
			get { return m_listAvailable.SelectedItems.Count == 1 ? m_listAvailable.SelectedItems[0].Text : string.Empty; }
		}
	}
}
