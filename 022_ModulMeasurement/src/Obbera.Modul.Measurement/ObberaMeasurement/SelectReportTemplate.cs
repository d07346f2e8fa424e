using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Obbera.UI;
using Obbera.UI.Controls;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.UI.Graph;
using Infragistics.Win.UltraWinToolbars;

namespace Obbera.Modul.Measurement
{
	/// <summary>
	/// Used in the ManualDialog to select a report template from a list.
	/// </summary>
    internal class SelectReportTemplateDialog : Form
    {
		/// <summary>
		/// Handle to database.
		/// </summary>
		private Database m_database;
		/// <summary>
		/// Handles to the resources.
		/// </summary>
		ResourceManager m_rm;
		/// <summary>
		/// List with available templates.
		/// </summary>
		private TListBox m_listBox;
		/// <summary>
		/// Program type, needed to find correct templates.
		/// </summary>
		private ProgramType m_programType;
		/// <summary>
		/// Holds the translated measurement names - See also MeasureTypes.TranslateNames().
		/// </summary>
		private FieldList m_translateType;

        /// <summary>
        /// Internal field name of the type chosen with OK, not its translated text. It stays empty
        /// until OK is pressed with an item selected, and the SelectedType setter never writes it.
        /// </summary>
        private string m_strSelectedType;

		/// <summary>
		/// Ctor.
		/// </summary>
		public SelectReportTemplateDialog(ResourceManager rm, Database database, ProgramType programType)
		{
            int iVertPosition 	= UIDefaults.Scale(20);
            // Paired with ResumeLayout at the end of the constructor, so the controls are
            // positioned without a relayout after each change.
            this.SuspendLayout();
            // Define a ultra tool bar, to make the Dialog size ok
			UltraToolbarsManager toolbarsManager    = new UltraToolbarsManager();
			toolbarsManager.Office2007UICompatibility	= true;						
			toolbarsManager.FormDisplayStyle			= FormDisplayStyle.RoundedSizable;
            toolbarsManager.DockWithinContainer         = this;

			m_database = database;
			m_rm = rm;
			m_programType = programType;
            m_strSelectedType = string.Empty;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = (Icon) m_rm.GetObject("ObberaIcon");
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
            Location = new Point(0, 0);
			StartPosition = FormStartPosition.CenterParent;
			Text = Localize.GetText( m_rm, "Header.ReportTemplate.Text" );
            BackColor = UIDefaults.BackColor;
			//
			// List with types
			//
            this.m_listBox = new Obbera.UI.Controls.TListBox();
            this.m_listBox.Left = Obbera.UI.UIDefaults.Scale(10);
            this.m_listBox.Height = Obbera.UI.UIDefaults.Scale(400);
            this.m_listBox.Sorted = false;
            this.m_listBox.Top = iVertPosition + 20;
            this.m_listBox.DoubleClick += new EventHandler(this.OnListDoubleClicked);
            this.Controls.Add(m_listBox);
            // GetField returns the translated text shown in the list, and GetFieldName returns the
            // type's field name used in template names and in SelectedType.
            m_translateType = MeasureTypes.TranslateNames(m_database, m_programType);
			//
			// Remove ProbeNX description - not available in report templates
			m_translateType.RemoveField("5998");
			// Removed before the loop, so these types are never listed and cannot be matched by
			// OnButtonOK or the SelectedType setter.
			m_translateType.RemoveField("5999");
			Report dbReport = new Report(m_database);
			for (int nIndex = 0; nIndex < m_translateType.Count; nIndex++)
			{
				string strName = m_translateType.GetField(nIndex);
                string strField = m_translateType.GetFieldName(nIndex);
				// The template is looked up by type, e.g. field name "12" gives "MeasureData.12".
				string strTemplateName = "MeasureData." + strField;
				// A type is listed only if it has a template and is not a heating check type.
				if (dbReport.IsTemplateAvailable(strTemplateName) && !MeasureTypes.IsHeatingCheckType(strField))
				{
					m_listBox.AddOrdered(strName);
				}
			}
			//
			// Select first entry
			if (m_listBox.Items.Count > 0)
			{
				// Preselecting an item lets OK or Enter work at once. With an empty list nothing
				// is selected, and OK leaves the dialog open.
				m_listBox.SelectedIndex = 0;
			}
			//
			// OK Button
			//
			TButtonX btnOK = new TButtonX(m_rm, "OK");
            btnOK.Left = Obbera.UI.UIDefaults.Scale(10);
            btnOK.Top = this.m_listBox.Bottom + UIDefaults.Scale(10);
			btnOK.Click += new EventHandler(this.OnButtonOK);
            this.Controls.Add(btnOK);
			//
			// Cancel Button
			//
			TButtonX btnCancel = new TButtonX(m_rm, "Cancel");
            btnCancel.Left = btnOK.Right + UIDefaults.Scale(20);
            btnCancel.Top = btnOK.Top;
			btnCancel.Click += new EventHandler(this.OnButtonCancel);
            this.Controls.Add(btnCancel);
            // Set after Cancel is placed, so the list spans from its left edge to Cancel's right
            // edge.
            this.m_listBox.Width = btnCancel.Right - m_listBox.Left;
            //
			// Sizing
			//
			Height = btnOK.Bottom + UIDefaults.Scale(40);
            Width = btnCancel.Right + UIDefaults.Scale(15);

			// Enter triggers OK and Esc triggers Cancel.
			AcceptButton = btnOK;
			CancelButton = btnCancel;
            this.ResumeLayout(); 
		}

		//*****************************************************************

		#region Event handlers

        /// <summary>
        /// Event method for double click event for List box
        /// The same behavior like a click on Btn OK
        /// </summary>
        /// <param name="sender">object that produces the event</param>
        /// <param name="e">event parameter</param>
        private void OnListDoubleClicked(object sender, EventArgs e) 
        {
          // With no item selected this does nothing, because OnButtonOK returns early.
          OnButtonOK(sender, e);
        }

        /// <summary>
        /// Event method for when OK button is clicked.
        /// </summary>
        /// <param name="sender">object that produces the event</param>
        /// <param name="e">event parameter</param>
        private void OnButtonOK(object sender, EventArgs e)
        {
			// Without a selection the dialog stays open and SelectedType keeps its previous value.
			if (m_listBox.SelectedItem == null)
			{
				return;
			}

            // Matching uses the translated text. The loop has no break, so if two types share a
            // text the last one wins. If nothing matches, the previous value is kept.
            for (int nIndex = 0; nIndex < m_translateType.Count; nIndex++)
            {
                if (m_translateType.GetField(nIndex).Equals(m_listBox.SelectedItem.ToString()))
                {
                    m_strSelectedType = m_translateType.GetFieldName(nIndex);
                    
                }
            }
            // DialogResult must be set before Close so that ShowDialog returns OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Event method for when Cancel button is clicked.
        /// </summary>
        /// <param name="sender">object that produces the event</param>
        /// <param name="e">event parameter</param>
        private void OnButtonCancel(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
			Close();
        }

		#endregion

        //*****************************************************************

		#region Properties

        /// <summary>
		/// Get/Set the selected measurement type.
		/// </summary>
		public string SelectedType
		{
			// Only moves the list selection. The getter returns what OK stored, so reading right
			// after setting can return a different value.
			set
			{
				Report dbReport = new Report(m_database);
                bool templExists = false;
				//
				// Search in list for input type
				for (int nIndex = 0; nIndex < m_translateType.Count; nIndex++)
				{
					if (m_translateType.GetFieldName(nIndex) == value)
					{
                        string strTemplateName = "MeasureData." + m_translateType.GetFieldName(nIndex);
                        // set value only if this item exist in list
                        if (dbReport.IsTemplateAvailable(strTemplateName))
                        {
						    m_listBox.SelectedItem = m_translateType.GetField(nIndex);
                            templExists = true;
						    break;
                        }
					}
				}
                if (!templExists)
                {
                    // Used when the type is unknown or has no template. It selects the translated
                    // text stored under field name "0".
                    m_listBox.SelectedItem = m_translateType.GetField("0");
                }
			}
            get
            {
               return m_strSelectedType;
            }
		}
		#endregion
    }
}
