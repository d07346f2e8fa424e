/*
 * Lets the user enter the third-party tester's contact data on a tab page, editing a FieldList
 * that the caller passes in and shares. The constructor makes sure every tester field exists,
 * empty if missing. Init builds the mask, with the ZIP/city order depending on the address
 * convention, fills it from the shared list and disables the caller's Apply button until a field
 * changes. SaveData checks the mask, reads it back into the shared list, marks the page finished
 * and raises the finished event. ReadData checks the mask and reads it into a list of the
 * caller's. When the check box field is "1", the customer's stored address fields replace the
 * entered ones.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using Infragistics.Win.UltraWinGrid;
using ModulInterface = Obbera.Modul;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.HeatingSystem
{
    using Customer = DalmeRex.Customer;
    internal class ComplianceThirdPartyTesterMask : TabPageSystem
    {
        /// <summary>
        /// Raised by SaveData after a successful check and read, carrying the system ID passed to
        /// SaveData.
        /// </summary>
        public event SystemFinishedEventHandler finished;

        private ResourceManager m_rm = null;
        private ProgramType m_programType;
        private TEntryMask m_entryThirdPartyTester = null;
        private TInfoBox m_infoBox = null;
        /// <summary>
        /// Set by SaveData. Once it is true, IsDirty reports false even while the Apply button is
        /// still enabled.
        /// </summary>
        private bool m_bFinished;
        /// <summary>
        /// The Apply button is owned by the caller. Init disables it, every text change enables it,
        /// and IsDirty reads its state.
        /// </summary>
        private TButtonX m_buttonApply = null;
        /// <summary>
        /// The caller's list object. SaveData reads the mask into it, and UseOwnerAddressIfNeeded
        /// takes CustomerID from it.
        /// </summary>
        private FieldList m_details = null;
        private Config m_config = null;
        private Database _database;
        public ComplianceThirdPartyTesterMask(ResourceManager rm,
                                              ProgramType programType,
                                              Database database,
                                              ref FieldList details,
                                              TButtonX buttonApply)
        {
            m_rm = rm;
            m_programType = programType;
            this._database = database;
            m_config = new Config(database);
            m_bFinished = false;
            m_buttonApply = buttonApply;
            m_details = details;

            // Each tester field missing from the shared list is added as empty so that Fill and
            // GetField find every key. Values already present are kept.
            string empty = string.Empty;
            AddFieldIfNotExists("ComplThirdPCompanyName", empty);
            AddFieldIfNotExists("ComplThirdPPerson", empty);
            AddFieldIfNotExists("ComplThirdPStreet", empty);
            AddFieldIfNotExists("ComplThirdPCity", empty);
            AddFieldIfNotExists("ComplThirdPZipcode", empty);
            AddFieldIfNotExists("ComplThirdPPoBox", empty);
            AddFieldIfNotExists("ComplThirdPPoZipCode", empty);
            AddFieldIfNotExists("ComplThirdPPhone", empty);
            AddFieldIfNotExists("ComplThirdPEmail", empty);
            AddFieldIfNotExists("ComplThirdPPoCity", empty);
            AddFieldIfNotExists("ComplThirdPRemark", empty);
            AddFieldIfNotExists("ComplThirdPSameasFolder", empty);
        }

        private void AddFieldIfNotExists(string fieldName, string value)
        {
            // Only missing fields are set. For example, a stored company name stays as it is,
            // while a missing phone becomes "".
            if (!m_details.IsAvailable(fieldName))
            {
                m_details.SetField(fieldName, value);
            }
        }

        public override void Init()
        {
            base.Init();
            // create entry mask
            m_entryThirdPartyTester = new TEntryMask();
            m_entryThirdPartyTester.Location = new System.Drawing.Point(10, 10);
            // The ten address and contact fields are linked to the ComplThirdPSameasFolder check
            // box line below. The remark is not among them.
            string[] dataFields = { "ComplThirdPCompanyName", "ComplThirdPPerson", "ComplThirdPStreet"
                          , "ComplThirdPCity", "ComplThirdPZipcode", "ComplThirdPPoBox",
                                    "ComplThirdPPoZipCode", "ComplThirdPPhone", "ComplThirdPEmail",
                                    "ComplThirdPPoCity" };
            m_entryThirdPartyTester.AddLineCheckBox(m_rm.GetString( "Label.PlantAddress.Text") , "ComplThirdPSameasFolder",
                                                    200, dataFields, true);
            m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.Company.Text"),
                                                "ComplThirdPCompanyName", 200, 64);
            m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.ContactPerson.Text"),
                                                "ComplThirdPPerson", 200, 64);
            m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.Street.Text"),
                                                "ComplThirdPStreet", 200, 64);
            // Chooses the line layout: either ZIP (width 50, max 10) before city (width 150, max
            // 64) on both the street and PO box lines, or city first. The field names are the same
            // either way, so Fill and Read do not depend on the order.
            if (Address.IsZIPBeforeCity())
            {
                m_entryThirdPartyTester.AddLineText2(Localize.GetText(m_rm, "Label.City.Text"),
                                                     "ComplThirdPZipcode", 50, 10, TEntryMaskFilter.NONE, false, "ComplThirdPCity",
                                                     150, 64, TEntryMaskFilter.NONE, false);
                m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.PostBox.Text"),
                                                    "ComplThirdPPoBox", 200, 64);
                m_entryThirdPartyTester.AddLineText2(Localize.GetText(m_rm, "Label.PBZIPCode.Text"),
                                                     "ComplThirdPPoZipCode", 50, 10, TEntryMaskFilter.NONE, false, "ComplThirdPPoCity",
                                                     150, 64, TEntryMaskFilter.NONE, false);
            }
            else
            {
                m_entryThirdPartyTester.AddLineText2(Localize.GetText(m_rm, "Label.CityZIP.Text"),
                                                     "ComplThirdPCity", 150, 64, TEntryMaskFilter.NONE, false, "ComplThirdPZipcode",
                                                     50, 10, TEntryMaskFilter.NONE, false);
                m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.POBox.Text"),
                                                    "ComplThirdPPoBox", 200, 64);
                m_entryThirdPartyTester.AddLineText2(Localize.GetText(m_rm, "Label.ZIPCodePB.Text"),
                                                     "ComplThirdPPoCity", 150, 64, TEntryMaskFilter.NONE, false, "ComplThirdPPoZipCode",
                                                     50, 10, TEntryMaskFilter.NONE, false);
            }
            // The PHONE and EMAIL filters restrict what these two lines accept.
            m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.Phone.Text"),
                                                "ComplThirdPPhone", 200, 64, TEntryMaskFilter.PHONE, false);
            m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.EMail.Text"),
                                                "ComplThirdPEmail", 200, 64, TEntryMaskFilter.EMAIL, false);
            m_entryThirdPartyTester.AddLineMulti(Localize.GetText(m_rm, "Label.Remark.Text"),
                                                 "ComplThirdPRemark", 200, 255, 60);

            // Fill entry mask
            m_entryThirdPartyTester.Fill(m_details);
            // Set Apply button to not enabled
            m_buttonApply.Enabled = false;
            // From here on, any edit enables the Apply button, and IsDirty reports that until
            // SaveData finishes.
            m_entryThirdPartyTester.TextChanged += new System.EventHandler(OnTextChanged);

            // Create info box
            m_infoBox = new TInfoBox();
            // Fill text
            m_infoBox.Text = Localize.GetText(m_rm, "Label.Compliance.3rdPartyTester.InfoText");
                       
            this.TabPage.Controls.Add(m_entryThirdPartyTester);
            
            // The resize handler uses both the mask and the info box, and both are created before
            // it is attached.
            this.TabPage.Resize += new EventHandler(OnResize);
            this.TabPage.Controls.Add(m_infoBox);
            m_entryThirdPartyTester.Focus();
        }

        /// <summary>
        ///   Event-Handler to resize the form and its controls. 
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            int infoBoxHeight = 80;
            int margin = 10;
            // Entry Mask
            m_entryThirdPartyTester.Top = this.TabPage.Top;
            m_entryThirdPartyTester.Left = this.TabPage.Left;
            m_entryThirdPartyTester.Width = this.TabPage.Width;
            // Reserves 80 px for the info box and two 10 px margins. For example, a tab 500 high
            // at top 20 gives a mask 380 high.
            m_entryThirdPartyTester.Height = this.TabPage.Height - this.TabPage.Top - infoBoxHeight - 2 * margin;
            // Info Box
            m_infoBox.Top = m_entryThirdPartyTester.Bottom + margin;
            // The info box sits one margin below the mask and is inset by the margin on each side.
            m_infoBox.Left = this.TabPage.Left + margin;
            m_infoBox.Height = infoBoxHeight;
            m_infoBox.Width = this.TabPage.Width - 2 * margin;
        }

        /// <summary>
        ///   Clears the data from the form.
        /// </summary>
        public void Clear()
        {
            // Removing a new delegate for the same method and target detaches the handler added in
            // Init.
            m_entryThirdPartyTester.Clear();
            this.TabPage.Resize -= new System.EventHandler(this.OnResize);
        }

        /// <summary>
        ///   Gets the dirty flag attribute.
        /// </summary>
        /// <returns>Dirty flag as boolean.</returns>
        public bool IsDirty()
        {
            // For example, with the button enabled and no save yet this is true, and after
            // SaveData sets the finished flag it is false.
            return m_buttonApply.Enabled && (!m_bFinished);
        }

        /// <summary>
        ///   Event-Handler for changed value of a field.
        /// </summary>
        private void OnTextChanged(object sender, System.EventArgs e)
        {
            m_buttonApply.Enabled = true;
        }

        /// <summary>
        ///   Reads the data of the form into the details field list.
        /// </summary>
        public bool SaveData(string strSystemID)
        {
            // When the check fails, neither the shared list, the finished flag nor the event is
            // touched.
            if (!m_entryThirdPartyTester.Check())
            {
                return false;
            }
            FieldList details = m_details;
            // Read entry mask in details fielslist
            m_entryThirdPartyTester.Read(details);
            // The flag is set before the event is raised, so handlers that call IsDirty get false.
            m_bFinished = true;
            // Raise finished event if someone subsribced for it.
            if (finished != null)
            {
                SystemFinishedEventArgs e = new SystemFinishedEventArgs(strSystemID);
                finished(this, e);
            }
            return m_bFinished;
        }

        /// <summary>
        ///   Read the data from the entry mask into the given fieldlist.
        /// </summary>
        /// <param name="fields">Filed list for reading the general data from entry mask.</param>
        /// <return>True on success, false otherwise.</return>
        public bool ReadData(ref FieldList fields)
        {
            // A null list throws. A failed check marks this page as Selected and returns false
            // without reading anything.
            if (fields == null)
                throw new ArgumentNullException("fields");
            if (!m_entryThirdPartyTester.Check())
            {
                this.Selected = true;
                return false;
            }
            m_entryThirdPartyTester.Read(fields);
            // Unlike SaveData, this step may overwrite the entered address with the customer's
            // stored one.
            UseOwnerAddressIfNeeded(ref fields);
            return true;
        }

        private void UseOwnerAddressIfNeeded(ref FieldList fields)
        {
            // Only the exact value "1" triggers the copy. The customer is looked up by CustomerID
            // from the shared list, not from fields, and ten fields are copied under the same
            // names. The remark and the check box are left unchanged.
            if (fields.GetField("ComplThirdPSameasFolder").Equals("1"))
            {
                // use owner address as tester address
                DalmeRex.Customer customer = new Customer(_database);
                var customerDetails = customer.GetCustomerDetails(m_details.GetField("CustomerID"), false);
                fields.SetField("ComplThirdPCompanyName", customerDetails.GetField("ComplThirdPCompanyName"));
                fields.SetField("ComplThirdPStreet", customerDetails.GetField("ComplThirdPStreet"));
                fields.SetField("ComplThirdPCity", customerDetails.GetField("ComplThirdPCity"));
                fields.SetField("ComplThirdPZipcode", customerDetails.GetField("ComplThirdPZipcode"));
                fields.SetField("ComplThirdPPoBox", customerDetails.GetField("ComplThirdPPoBox"));
                fields.SetField("ComplThirdPPoZipCode", customerDetails.GetField("ComplThirdPPoZipCode"));
                fields.SetField("ComplThirdPPoCity", customerDetails.GetField("ComplThirdPPoCity"));
                fields.SetField("ComplThirdPPerson", customerDetails.GetField("ComplThirdPPerson"));
                fields.SetField("ComplThirdPPhone", customerDetails.GetField("ComplThirdPPhone"));
                fields.SetField("ComplThirdPEmail", customerDetails.GetField("ComplThirdPEmail"));
            }
        }

        /// <summary>
        /// Fills the entry mask.
        /// </summary>
        /// <param name="fields">Filelist to fill entry mask.</param>
        public override void FillEntryMask(SydaTia.FieldList fields)
        {
            if (m_entryThirdPartyTester != null)
            {
                // The substitution changes the caller's list object in place, before Fill, so the
                // mask shows the customer's address whenever the box field is "1".
                UseOwnerAddressIfNeeded(ref fields);
                m_entryThirdPartyTester.Fill(fields);
            }
        }

    }
}
