/*
 * Shows a dialog with a single entry mask for a customer, prefilled from the field list passed in.
 * The constructor adds the lines, choosing the CustomerID input filter from the database config
 * and the ZIP/city order from Address. It fills the values and sizes the info box, button and form
 * from the mask's bounds. OnButtonOK validates the mask and reads it into a new FieldList, then
 * refuses a CustomerID that Customer reports as used. GetCustomerData returns that list, which
 * stays empty until an OK attempt gets past validation.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using Infragistics.Win.UltraWinToolbars;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.PDA
{
    using Customer = DalmeRex.Customer;
    /// <summary>
    /// Form for editing new Costumer
    /// </summary>
    class ChangeCustomerDialog : Form
    {

        /// <summary>
        /// Database 
        /// </summary>
        private Database m_database;

        /// <summary>
        /// Resource manager
        /// </summary>
        private ResourceManager m_rm;

        /// <summary>
        /// Entry mask for costumer data
        /// </summary>
        private TEntryMask m_entryCustomer;

        /// <summary>
        /// Infromation of new costumer
        /// </summary>
        private TInfoBox m_infoBox;

        /// <summary>
        /// Button OK
        /// </summary>
        private TButtonX m_buttonOK;

        /// <summary>
        /// Field list to be saved in database
        /// </summary>
        private FieldList m_fieldsResult;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="database">Database</param>
        /// <param name="fieldsCustomer">Empty for new, set for edit</param>
        public ChangeCustomerDialog(Database database, FieldList fieldsCustomer)
        {
            // Offset that places the mask at 10 + 25 = 35 pixels from the top.
            int top = 25;

            // Paired with ResumeLayout at the end of the constructor, so the whole layout is
            // applied once.
            SuspendLayout();

            // Set toolbar style
            UltraToolbarsManager ultraToolbarsManager = new UltraToolbarsManager();
            ultraToolbarsManager.Office2007UICompatibility = true;
            ultraToolbarsManager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedSizable;
            // Used only to give the form the Office 2007 rounded frame; no reference to it is
            // kept.
            ultraToolbarsManager.DockWithinContainer = this;

            // Empty until OnButtonOK reads the mask, so GetCustomerData returns an empty list if
            // OK never got past validation.
            m_fieldsResult = new FieldList();
            m_database = database;
            m_rm = new ResourceManager("Obbera.Modul.PDA.ModulPDA", GetType().Assembly);

            // Form
            Icon = (System.Drawing.Icon)m_rm.GetObject("ObberaIcon");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Location = new System.Drawing.Point(0, 0);
            StartPosition = FormStartPosition.CenterParent;
            Text = Localize.GetText(m_rm, "Header.ChangeCustomer.Text");
            BackColor = UIDefaults.BackColor;

            // Create entry mask
            m_entryCustomer = new TEntryMask();

            // Position
            m_entryCustomer.Left = 10;
            m_entryCustomer.Top = 10 + top;
            Controls.Add(m_entryCustomer);

            Config config = new Config(m_database);

            TEntryMaskFilter filter;
            // With numeric customer IDs only integers are accepted; otherwise the field has no
            // input filter at all.
            if (config.IsCustomerIDNumeric) filter = TEntryMaskFilter.Integer; else filter = TEntryMaskFilter.None;
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.CustomerID.Text"), "CustomerID", 200, 64, filter, true);
            // Title offers four localized choices in this fixed order.
            m_entryCustomer.AddLineCombo(Localize.GetText(m_rm, "Label.Title.Text"), "Title", 200, 64, new string[] { Localize.GetText(m_rm, "Mister"), Localize.GetText(m_rm, "Missis"), Localize.GetText(m_rm, "Doctor"), Localize.GetText(m_rm, "Company") }, true);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.LastName.Text"), "LastName", 200, 64, TEntryMaskFilter.None, true);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.FirstName.Text"), "FirstName", 200, 64);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.AddName.Text"), "AddName", 200, 64);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Street.Text"), "Street", 200, 64);
            {
                // The post box ZIP and city pair follows the same order as the street address
                // pair, with its own label key in each branch.
                if (Address.IsZIPBeforeCity())
                {
                    m_entryCustomer.AddLineText2(Localize.GetText(m_rm, "Label.City.Text"), "ZIPCode", 50, 10, TEntryMaskFilter.None, false, "City", 150, 64, TEntryMaskFilter.None, false);
                    m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.PostBox.Text"), "PostBox", 200, 64);
                    m_entryCustomer.AddLineText2(Localize.GetText(m_rm, "Label.PBZIPCode.Text"), "PBZIPCode", 50, 10, TEntryMaskFilter.None, false, "PBCity", 150, 64, TEntryMaskFilter.None, false);
                }
                else
                {
                    m_entryCustomer.AddLineText2(Localize.GetText(m_rm, "Label.CityZIP.Text"), "City", 150, 64, TEntryMaskFilter.None, false, "ZIPCode", 50, 10, TEntryMaskFilter.None, false);
                    m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.PostBox.Text"), "PostBox", 200, 64);
                    m_entryCustomer.AddLineText2(Localize.GetText(m_rm, "Label.ZIPCodePB.Text"), "PBCity", 150, 64, TEntryMaskFilter.None, false, "PBZIPCode", 50, 10, TEntryMaskFilter.None, false);
                }
            }
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Phone.Text"), "Phone", 200, 64, TEntryMaskFilter.Phone, false);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Phone2.Text"), "Phone2", 200, 64, TEntryMaskFilter.Phone, false);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Mobile.Text"), "Mobile", 200, 64, TEntryMaskFilter.Phone, false);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Fax.Text"), "Fax", 200, 64, TEntryMaskFilter.Phone, false);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.EMail.Text"), "EMail", 200, 64, TEntryMaskFilter.EMail, false);
            m_entryCustomer.AddLineMulti(Localize.GetText(m_rm, "Label.Remark.Text"), "Remark", 200, 255, 60);

            // Values are filled only after every line has been added.
            m_entryCustomer.Fill(fieldsCustomer);

            // Info box
            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText(m_rm, "Info.NewCustomer.Text");
            m_infoBox.Left = m_entryCustomer.Left;
            // The info box is placed 25 pixels under the mask and takes its width, so it moves
            // with any change to the mask's lines.
            m_infoBox.Top = m_entryCustomer.Bottom + 25;
            m_infoBox.Width = m_entryCustomer.Width;
            m_infoBox.Height = 60;
            Controls.Add(m_infoBox);




            // Button save
            m_buttonOK = new TButtonX(m_rm, "OK");
            m_buttonOK.Left = 10;
            m_buttonOK.Top = m_infoBox.Bottom + 25;
            m_buttonOK.Click += new EventHandler(OnButtonOK);
            Controls.Add(m_buttonOK);

            // The form size follows the button's bottom edge and the mask's right edge, plus
            // margins of 40 and 20.
            Height = m_buttonOK.Bottom + 40;
            Width = m_entryCustomer.Right + 20;

            // Enter triggers OnButtonOK, with the same checks as a click.
            AcceptButton = m_buttonOK;

            ResumeLayout();
        }

        /// <summary>
        /// Action for clicking the OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonOK(object sender, EventArgs e)
        {
            // If validation fails, the handler returns and the dialog stays open.
            if (!m_entryCustomer.Check()) return;

            // A new list for each attempt keeps values from an earlier rejected click out of the
            // result.
            m_fieldsResult = new FieldList();
            m_entryCustomer.Read(m_fieldsResult);

            // Check if customer ID is used
            {
                // The check runs on every OK, for new and edited customers alike, with whatever ID
                // the mask now holds.
                string customerID = m_fieldsResult.GetField("CustomerID");

                Customer customer = new Customer(m_database);
                if (customer.IsCustomerIDUsed(customerID))
                {
                    // The handler returns without setting DialogResult, so the user can change the
                    // ID and try again.
                    Error.showInfo(m_rm, ErrorNum.CustomerIDExists);
                    return;
                }

            }

            // DialogResult OK signals the caller that GetCustomerData now holds checked values.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Metho to access the entered costumers data
        /// </summary>
        /// <returns></returns>
        public FieldList GetCustomerData()
        {
            // Returns the list as stored; before a successful read it is the empty list from the
            // constructor.
            return m_fieldsResult;
        }
    }
}
