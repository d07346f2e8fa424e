/*
 * Modal dialog that creates a new formular from a template through Formular.Create on the shared
 * Database, using the name and date the user enters. The caller sets Template before showing the
 * dialog and reads FormularID after it closes with DialogResult.OK. FormularID stays null when the
 * user cancels or when Create returns null. The OK button starts disabled and is enabled only
 * while the name box holds text.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using Infragistics.Win.UltraWinToolbars;

using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;


namespace BrateVan
{
    /* Dialog for copying a formular */
    public class CopyFormDialog : Form
    {
        private ResourceManager m_rm;

        private Database m_database;

        private DateTimePicker m_datePicker;
        private TextBox m_textName;

        private TButtonX m_buttonOK;
        private TButtonX m_buttonCancel;

        /// <summary>
        /// Stays null until a successful OK, so callers should read it only after DialogResult.OK.
        /// </summary>
        private String m_strFormularID;               // id of the created formular
        /// <summary>
        /// Empty until the caller sets Template; OnButtonOK passes it to Create unchanged.
        /// </summary>
        private String m_strTemplate;                 // filename of the template stored in the database


        /*
         * constructor
         */

        public CopyFormDialog(Database database)
        {
            // Base vertical offset for the first row; with the extra 25 the date label sits at y =
            // 50.
            int nOffsetY = 25;

            m_rm = new ResourceManager("BrateVan.BrateVan", this.GetType().Assembly);
            m_database = database;
            m_strFormularID = null;
            m_strTemplate = String.Empty;

            this.SuspendLayout();

            UltraToolbarsManager manager = new UltraToolbarsManager();
            manager.Office2007UICompatibility = true;
            manager.FormDisplayStyle = (FormDisplayStyle)2;
            manager.DockWithinContainer = this;

            this.Icon = (Icon)m_rm.GetObject("ObberaIcon");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;

            this.Location = new Point(0, 0);
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = UIDefaults.BackColor;
            this.Text = Localize.GetText(m_rm, "Header.CopyForm.Text");

            // label for date 
            TLabel labelDate = new TLabel(Localize.GetText(m_rm, "Label.Date.Text"), 10, (nOffsetY + 25));
            this.Controls.Add(labelDate);

            // datetime editor 
            m_datePicker = new DateTimePicker();
            // Both editors line up with the date label at x = 10, and their width of 275 fits
            // inside the fixed 300-pixel form width.
            m_datePicker.Left = labelDate.Left;
            m_datePicker.Top = labelDate.Bottom + 4;
            m_datePicker.Width = 275;
            m_datePicker.Format = DateTimePickerFormat.Short;
            m_datePicker.Value = DateTime.Today;
            this.Controls.Add(m_datePicker);

            // label for name
            TLabel labelName = new TLabel(Localize.GetText(m_rm, "Label.Name.Text"), 10, (m_datePicker.Bottom + 15));
            this.Controls.Add(labelName);

            // name editor
            m_textName = new TTextBox();
            m_textName.Left = labelDate.Left;
            m_textName.Top = labelName.Bottom + 4;
            m_textName.Width = 275;
            m_textName.TextChanged += new EventHandler(OnTextChanged);
            this.Controls.Add(m_textName);

            // button OK
            m_buttonOK = new TButtonX(m_rm, "OK");
            // OnTextChanged keeps this in step with the name box, so an empty name cannot be
            // submitted with this button.
            m_buttonOK.Enabled = false;
            m_buttonOK.Left = 10;
            m_buttonOK.Top = m_textName.Bottom + 25;
            m_buttonOK.Click += new EventHandler(OnButtonOK);
            this.Controls.Add(m_buttonOK);

            // button Cancel
            m_buttonCancel = new TButtonX(m_rm, "Cancel");
            m_buttonCancel.Location = new Point(m_buttonOK.Right + 15, m_buttonOK.Top);
            m_buttonCancel.Click += new EventHandler(OnButtonCancel);
            this.Controls.Add(m_buttonCancel);

            this.Width = 300;
            // The form height follows the button row, leaving 40 pixels below it for the bottom
            // margin and window border, so moving the controls needs no fixed height.
            this.Height = m_buttonOK.Bottom + 40;

            this.AcceptButton = m_buttonOK;                                                    // default button for Enter
            this.CancelButton = m_buttonCancel;                                                // default button for Esc

            this.ResumeLayout();
        }


        /*
         *  Properties
         */

        public String FormularID
        {
            get { return m_strFormularID; }
        }

        public String Template
        {
            set { m_strTemplate = value; }
            get { return m_strTemplate; }
        }


        /* OK button was pressed */
        private void OnButtonOK(object sender, System.EventArgs e)
        {
            Formular form = new Formular(m_database);
            // Create receives the template file, the typed name and the picked date. A null ID
            // returns before DialogResult is set, so the dialog stays open and the user can retry
            // or cancel.
            m_strFormularID = form.Create(m_strTemplate, m_textName.Text, m_datePicker.Value);
            if (m_strFormularID == null)
                return;

            this.DialogResult = DialogResult.OK;
            this.Close();

            return;
        }


        /* cancel button was pressed */
        private void OnButtonCancel(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();

            return;
        }


        /* text was changed in editor */
        private void OnTextChanged(object sender, System.EventArgs e)
        {
            // Any character counts, including spaces; for example, a name of " " enables OK.
            m_buttonOK.Enabled = (m_textName.Text.Length > 0);

            return;
        }
    }
}
