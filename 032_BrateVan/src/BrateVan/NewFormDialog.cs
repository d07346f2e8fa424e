/*
 * Modal dialog in which the user picks an entry template and, unless in template-only mode, also a
 * test date and a name, after which a new formular is created through DalmeRex.Formular.Create.
 * The template list is filled from TReport.AvailableEntryTemplates and kept index-aligned with
 * m_listForms, so the list selection maps straight back to a template name. Controls are stacked
 * top to bottom, and the running value y gives the top of the button row. After DialogResult.OK
 * the caller reads Template, or FormularID in full mode.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using NValidate.Framework;
using DalmeRex;
using SydaTia;
using BrateVan;
 
namespace BrateVan
{
	/////////////////////////////////////////////////////////////////////////
	// class NewFormDialog
	/////////////////////////////////////////////////////////////////////////
	
	public class NewFormDialog : System.Windows.Forms.Form
	{
		private System.Resources.ResourceManager m_rm;		// resource manager
		private DalmeRex.Database m_database;				// database object
		/// <summary>
		/// When true, the date picker and name box are never created and stay null, and OnButtonOK
		/// closes as soon as the template is known.
		/// </summary>
		private bool m_bTemplateOnly;						// dialog should only return the template

		private System.Windows.Forms.ListBox m_listTemplate;		// available templates
		private System.Windows.Forms.DateTimePicker m_datePicker;	// test date
		private System.Windows.Forms.TextBox m_textName;			// name of this form
		private Obbera.UI.Controls.TButtonX m_buttonOK;			// ok button
		private Obbera.UI.Controls.TButtonX m_buttonCancel;		// cancel button

		/// <summary>
		/// Item i of m_listTemplate is m_listForms[i]; OnButtonOK relies on this to turn
		/// SelectedIndex into a template name.
		/// </summary>
		private SydaTia.FieldList m_listForms;				// list of all known forms
		/// <summary>
		/// Set only by a successful Create in OnButtonOK; otherwise it stays null.
		/// </summary>
		private string m_strFormularID;
		private string m_strTemplate;
		
		public NewFormDialog( DalmeRex.Database database, bool bTemplateOnly, string strNameDefault )
		{
			// The default name is checked even in template-only mode, where no name box is built.
			Demand.That(strNameDefault, "strNameDefault").IsNotNull();
			// Vertical offset scaled to the display, e.g. a scale factor of 1.5 gives 37 pixels.
			int dy = (int)(25 * Obbera.UI.UIDefaults.ScaleFactor);

			// create the ResourceManager, which manages access to resources
			m_rm = new System.Resources.ResourceManager("BrateVan.BrateVan",this.GetType().Assembly);

			// set global member
			m_database = database;
			m_bTemplateOnly = bTemplateOnly;
			
			// Both results start as null, so a cancelled dialog reports no formular and no
			// template.
			m_strFormularID = null;
			m_strTemplate = null;

			this.SuspendLayout();

			// create ultratoolbar to avoid errors running in mono environment
			Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager();
			ultraToolbar.Office2007UICompatibility = true;
			ultraToolbar.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedSizable;
			ultraToolbar.DockWithinContainer = this;

			this.Icon = (System.Drawing.Icon)m_rm.GetObject("ObberaIcon");
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.Location = new System.Drawing.Point(0,0);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.BackColor = Obbera.UI.UIDefaults.BackColor;


			// create a list with all available templates
			BrateVan.TReport report = new BrateVan.TReport(m_database);
			m_listForms = report.AvailableEntryTemplates();

			// available templates
			Obbera.UI.Controls.TLabel labelTemplate = new Obbera.UI.Controls.TLabel( SydaTia.Localize.GetText(m_rm, "Label.Template.Text"), Obbera.UI.UIDefaults.Scale(10), 10 + dy );
			this.Controls.Add(labelTemplate);

			m_listTemplate = new System.Windows.Forms.ListBox();
			m_listTemplate.Left = labelTemplate.Left;
			m_listTemplate.Top = labelTemplate.Bottom + 4;
			m_listTemplate.Width = 275;
			m_listTemplate.Height = 200;
			this.Controls.Add(m_listTemplate);
			for (int i=0; i < m_listForms.Count; i++)
			{
				m_listTemplate.Items.Add(m_listForms[i]);		// fill list with all names
			}
			// Preselecting the first entry lets OK work straight away; with an empty list the
			// index stays -1 and OnButtonOK shows message 15008.
			if (m_listTemplate.Items.Count > 0) 
				m_listTemplate.SelectedIndex = 0;

			// Top of the button row in template-only mode; full mode moves it below the name box.
			int y = m_listTemplate.Bottom + 25;
			if (!bTemplateOnly)
			{
				this.Text = SydaTia.Localize.GetText(m_rm, "Header.NewForm.Text");

				// test date
				Obbera.UI.Controls.TLabel labelDate = new Obbera.UI.Controls.TLabel( SydaTia.Localize.GetText(m_rm, "Label.Date.Text"), 10, m_listTemplate.Bottom + 15);
				this.Controls.Add(labelDate);

				m_datePicker = new System.Windows.Forms.DateTimePicker();
				m_datePicker.Left = labelTemplate.Left;
				m_datePicker.Top = labelDate.Bottom + 4;
				m_datePicker.Width = 275;
				m_datePicker.Format  = DateTimePickerFormat.Short;
				m_datePicker.Value = System.DateTime.Today;
				this.Controls.Add(m_datePicker);

				// name of formular 
				Obbera.UI.Controls.TLabel labelName = new Obbera.UI.Controls.TLabel( SydaTia.Localize.GetText(m_rm, "Label.Name.Text"), 10, m_datePicker.Bottom + 15);
				this.Controls.Add(labelName);

				m_textName = new Obbera.UI.Controls.TTextBox();
				m_textName.Left = labelTemplate.Left;
				m_textName.Top = labelName.Bottom + 4;
				m_textName.Width = 275;
				m_textName.Text = strNameDefault;
				this.Controls.Add(m_textName);

				y = m_textName.Bottom + 25;
			}
			else
			{
				this.Text = SydaTia.Localize.GetText(m_rm, "Header.PrintTemplate.Text");
			}

			// OK button
			m_buttonOK = new Obbera.UI.Controls.TButtonX(m_rm, "OK");
			m_buttonOK.Enabled = true;
			m_buttonOK.Left = Obbera.UI.UIDefaults.Scale(10);
			m_buttonOK.Top = y;
			m_buttonOK.Click += new EventHandler(OnButtonOK);
			this.Controls.Add(m_buttonOK);

			// cancel button
			m_buttonCancel = new Obbera.UI.Controls.TButtonX(m_rm, "Cancel");
			m_buttonCancel.Location = new System.Drawing.Point( m_buttonOK.Right + 15, m_buttonOK.Top );
			m_buttonCancel.Click += new EventHandler(OnButtonCancel);
			this.Controls.Add(m_buttonCancel);

			// The width never drops below 300; e.g. Cancel ending at 250 with Scale(18) = 18 gives
			// 268, so 300 is used.
			this.Width = System.Math.Max( 300, m_buttonCancel.Right + Obbera.UI.UIDefaults.Scale(18));
			this.Height = m_buttonOK.Bottom + Obbera.UI.UIDefaults.Scale(40);			

			// set correct width
			if (m_textName != null)
				m_textName.Width = m_buttonCancel.Right - 10;
			// The list, and in full mode the date and name fields, are widened to end 10 pixels
			// short of the Cancel button's right edge.
			m_listTemplate.Width = m_buttonCancel.Right - 10;
			if (m_datePicker != null)
				m_datePicker.Width = m_buttonCancel.Right - 10;

			this.AcceptButton = m_buttonOK;
			this.CancelButton = m_buttonCancel;

			if (!bTemplateOnly)
			{
				// Only full mode has a name box to focus.
				m_textName.Focus();
			}

			this.ResumeLayout();
		}

	
		/// <summary> Get new test report, if ForCompleteReport = false, </summary>
		public string FormularID	{ get {return m_strFormularID;}	}

		/// <summary> Get new test report, if ForCompleteReport = true. </summary>
		public string Template		{ get {return m_strTemplate;} }
		
		/// <summary> OK button </summary>
		private void OnButtonOK(object sender, System.EventArgs e)
		{
			// get template
			if (this.m_listTemplate.SelectedIndex < 0)			// no template selected
			{
				Obbera.UI.Errors.Error.showInfo(m_rm, 15008);
				return;
			}
			// The template is stored before the mode check, so both modes expose it; it stays set
			// even if the name check below then stops the dialog.
			m_strTemplate = m_listForms[this.m_listTemplate.SelectedIndex];
			if (m_bTemplateOnly)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
				return;
			}
			
			// An empty name blocks creation, shows message 15009 and returns focus to the name
			// box, keeping the dialog open.
			if (this.m_textName.Text.Length == 0)				// no name specified 
			{
				Obbera.UI.Errors.Error.showInfo(m_rm, 15009);
				this.m_textName.Focus();
				return;
			}
			
			string strTemplate = m_listForms[ m_listTemplate.SelectedIndex ];
			DalmeRex.Formular formular = new DalmeRex.Formular(m_database);
			// A null result from Create leaves the dialog open without setting DialogResult.
			m_strFormularID = formular.Create( strTemplate, m_textName.Text, m_datePicker.Value );
			if (m_strFormularID == null)
				return;

			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		
		/// <summary> cancel button </summary>
		private void OnButtonCancel(object sender, System.EventArgs e)
		{
			// Template may already hold a value here if an earlier OK press stopped at the name
			// check.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

	}	// NewFormDialog

}
