/*
 * Lets a supervisor edit the stored details of the currently selected customer (called a folder in
 * the ESSENTIALS product). Activate loads the customer's field list once and hands it to a
 * CustomerMask tab. For ESSENTIALS with compliance testing configured, it also hands the list to a
 * ComplianceThirdPartyTesterMask tab. Both tabs share one save button, whose Enabled flag serves
 * as their dirty marker. Saving runs the compliance tab first and then the customer tab; the
 * customer tab raises finished, and OnFinished passes the list to Customer.Update and reports the
 * new ID and name. Activate must run before Deactivate, IsDirty or SaveData, because they use the
 * controls it creates.
 */
namespace Obbera.Modul.Customer
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Resources;
    using System.Drawing;
    using SydaTia;
    using DalmeRex;
    using Obbera.UI;
    using Obbera.UI.Controls;
    using Obbera.UI.Errors;

    /// <summary>
    /// Mask to change personal data 
    /// </summary>
    public class ChangeCustomer : Interface
    {
        /// <summary>
        /// Source of localized texts, bitmaps and error messages; the same manager is passed to
        /// both tabs.
        /// </summary>
        private System.Resources.ResourceManager m_rm;
		private Panel m_modulPanel;
        /// <summary>
        /// Set only in ShowModul, so until that runs, GetCategory, GetName, GetNameHelp and
        /// GetBitmap see the enum's default value.
        /// </summary>
        private ProgramType m_programType;
        private Customer m_customer;
        /// <summary>
        /// An empty string means no customer is selected; IsEnabled and SetActualCustomer rely on
        /// its Length, so it must never be null.
        /// </summary>
        private string m_strActualCustomerID;
        private string m_strActualCustomerName;
        private CustomerMask m_customerMask;
        private ComplianceThirdPartyTesterMask m_complianceTab;
        /// <summary>
        /// When false, a successful save in OnFinished links to the SelectCustomer module. Activate
        /// clears it and Deactivate sets it before saving, so a save made while leaving does not
        /// navigate.
        /// </summary>
        private bool m_bNoLink;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControl;
        private TButtonX m_buttonSave;

		/// <summary>
        /// Creates an instance
        /// </summary>
        public ChangeCustomer()
        {
            // Initialized to empty so the Length checks in IsEnabled and SetActualCustomer work
            // before any customer is set.
            m_strActualCustomerID = string.Empty;
            m_strActualCustomerName = string.Empty;
            m_rm = new System.Resources.ResourceManager("Obbera.Modul.Customer.ModulCustomer", base.GetType().Assembly);
            m_tabControl = null;
            m_customerMask = null;
            m_complianceTab = null;
            m_bNoLink = true;
        }

        /// <summary>
        /// Returns if the modul is to execute
        /// </summary>
        /// <param name="programType">Product type</param>
        /// <param name="userRights">User rights</param>
        /// <param name="config">Configuration</param>
        /// <returns>true, modul is to execute</returns>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // The Supervisor bit is tested before the program type is stored, so a call without it
            // returns false and leaves m_programType unchanged.
            if ((userRights & UserRights.Supervisor) == 0) { return false; }
            m_programType = programType;
            // Both configuration flags must be set; otherwise the module is hidden.
            if (!config.IsCustomerManagement) { return false; }
            if (!config.HasFolder) { return false; }
            return true;
        }

		/// <summary>
        /// Returns the category me modul belongs to
        /// </summary>
        /// <returns>Category</returns>
        public override string GetCategory()
        {
            // The ESSENTIALS product uses resource keys ending in "SS"; every other program type
            // uses the plain key.
            return Localize.GetText(m_rm, m_programType == ProgramType.ESSENTIALS ? "CategoryCustomerSS" : "CategoryCustomer");
        }

		/// <summary>
        /// Returns the name of the modul
        /// </summary>
        /// <returns>Name of the modul</returns>
        public override string GetName()
        {
            return Localize.GetText(m_rm, m_programType == ProgramType.ESSENTIALS ? "NameChangeCustomerSS" : "NameChangeCustomer");
        }

		/// <summary>
        /// Returns the index of help system
        /// </summary>
        /// <returns>Help index</returns>
        public override string GetNameHelp()
        {
            return Localize.GetText(m_rm, m_programType == ProgramType.ESSENTIALS ? "NameChangeCustomerSS.Help" : "NameChangeCustomer.Help");
        }

		/// <summary>
        /// Returns the ordinal number of the modul
        /// </summary>
        /// <returns>Ordinal numer</returns>
        public override int GetIndex()
        {
            return (int)ModulIndex.ChangeCustomer;
        }

		/// <summary>
        /// Returns the bitmap for the modul
        /// </summary>
        /// <returns>Bitmap image</returns>
        public override Bitmap GetBitmap()
        {
            // Same product split as the texts: ESSENTIALS gets the "SS" bitmap.
            if (m_programType == ProgramType.ESSENTIALS)
            {
                return (Bitmap)m_rm.GetObject("ChangeCustomerBitmapSS");
            }
            else
            {
                return (Bitmap)m_rm.GetObject("ChangeCustomerBitmap");
            }
        }

		/// <summary>
        /// Sets the current customer
        /// </summary>
        /// <param name="actualID">Customer ID</param>
        /// <param name="actualName">Customer name</param>
        public override void SetActualCustomer(string actualID, string actualName)
        {
            // The old state is read before the fields are overwritten, because IsEnabled reads
            // m_strActualCustomerID. For example, going from "" to "42" raises
            // OnModulStateChanged(true), while going from "42" to "43" raises nothing.
            bool bOldEnabled = IsEnabled();
            bool bNewEnabled = actualID.Length > 0;
            m_strActualCustomerID = actualID;
            m_strActualCustomerName = actualName;
            if (bOldEnabled != bNewEnabled) { OnModulStateChanged(bNewEnabled); }
        }

		/// <summary>
        /// Returns if modul is enabled
        /// </summary>
        /// <returns>false, modul is disabled</returns>
        public override bool IsEnabled()
        {
            return m_strActualCustomerID.Length > 0;
        }

		/// <summary>
        /// Activates the modul
        /// </summary>
        /// <param name="panel">Display panel</param>
        /// <param name="dataBase">Database instance</param>
        /// <returns>Error code when activation has failed</returns>
        public override int Activate(Panel panel, Database dataBase)
        {
            // Cleared so that a save through the Ready button links back to customer selection.
            m_bNoLink = false;
            m_customer = new Customer(dataBase);
            Config config = new Config(dataBase);

            // Paired with ResumeLayout at the end, so the controls added below are laid out once.
            panel.SuspendLayout();
            m_modulPanel = panel;

            // display design elements
            base.OnModulHeader(Localize.GetText(m_rm, m_programType == ProgramType.ESSENTIALS ? "ChangeCustomerDataSS" : "ChangeCustomerData") + " " + m_strActualCustomerName);
            m_modulPanel.Refresh();

            m_tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            m_tabControl.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.FlatBorderless;
            m_modulPanel.Controls.Add(m_tabControl);
            // The button starts disabled. Text edits in either tab enable it, and both tabs'
            // IsDirty read its Enabled state.
            m_buttonSave = new TButtonX(m_rm, "Ready");
            m_buttonSave.Click += new EventHandler(OnReadyButtonClick);
            m_buttonSave.Enabled = false;
            m_modulPanel.Controls.Add(m_buttonSave);

            // One list is loaded here and passed by reference to every tab; each tab fills its
            // fields from it and reads its edits back into it.
            FieldList list = m_customer.GetCustomerDetails(m_strActualCustomerID, false);

            // create tab: customer data
            m_customerMask = new CustomerMask(m_rm, m_programType, 0, 0, true, dataBase, ref list, m_buttonSave);
            m_customerMask.Text = m_programType == ProgramType.ESSENTIALS ? Localize.GetText(m_rm, "Tab.FolderData.Text") : Localize.GetText(m_rm, "Tab.CustomerData.Text"); ;
            m_tabControl.Tabs.Add(m_customerMask);
            // Init builds the fields, fills them from the list and disables the save button again,
            // so loading does not count as a change.
            m_customerMask.Init();

            // create tab: thirdparty compliance
            if (m_programType == ProgramType.ESSENTIALS && config.HasComplianceTest)
            {
                m_complianceTab = new ComplianceThirdPartyTesterMask(m_rm, m_programType, dataBase, ref list, m_buttonSave);
                m_complianceTab.Text = Localize.GetText(m_rm, "Tab.Compliance.3rdPartyTester.Text");
                m_tabControl.Tabs.Add(m_complianceTab);
                m_complianceTab.Init();
            }

            // CustomerMask.SaveData reaches OnFinished, and with it Customer.Update, only through
            // this subscription.
            m_customerMask.finished += new Finished(this.OnFinished);
            m_customerMask.Selected = true; // select first tab

            // Lays out once by hand, because the Resize event only fires on later size changes.
            OnResize(this, EventArgs.Empty);
            m_modulPanel.Resize += new EventHandler(OnResize);

            panel.ResumeLayout();
            // Activation returns 0 on every path.
            return 0;
        }
        
        /// <summary>
        /// Deactivates the modul
        /// </summary>
        /// <returns>false, modul cannot be deactivated</returns>
        public override bool Deactivate()
        {
            // Answering No leaves the edits unsaved and proceeds to tear down.
            if (IsDirty)
            {
                switch (Error.showYesNoCancel(m_rm, 10004)) // save changed customer data?
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Yes:
                        // Set before saving so that OnFinished does not link to SelectCustomer
                        // while this module is being left.
                        m_bNoLink = true;
                        // A failed save keeps the module active by returning false.
                        if(!SaveData())
                        {
                            Error.showInfo(m_rm, 10003); // chagned customer data were not saved
                            return false;
                        }
                        break;

                    // Cancel, or any other dialog result, aborts the deactivation and keeps the
                    // edits on screen.
                    case DialogResult.Cancel:
                    default:
                        return false;
                }
            }

            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            m_modulPanel.Resize -= new EventHandler(OnResize);

            //Reset button that is pressed when user presses RETURN key in parents form
            Form form = (Form)m_modulPanel.TopLevelControl;
            form.AcceptButton = null;
            m_buttonSave.Click -= new EventHandler(OnReadyButtonClick);

            // Unhooked before Clear so the mask no longer calls back into this module.
            m_customerMask.finished -= new Finished(OnFinished);
            m_customerMask.Clear();
            m_modulPanel.Controls.Clear();
            m_customerMask = null;
            // Nulling the tabs makes IsDirty and SaveData unusable until the next Activate.
            m_complianceTab = null;
            return true;
        }

        /// <summary>
        /// Test if parameter has ben changed since last external access
        /// </summary>
        /// <returns>true, parameter has been changed</returns>
        private bool IsDirty
        {
            get
            {
                // The customer tab is always present; the compliance tab is consulted only when it
                // was created.
                bool bDirty = m_customerMask.IsDirty();
                if (m_complianceTab != null)
                    bDirty |= m_complianceTab.IsDirty();
                return bDirty;
            }
        }

		/// <summary>
        /// Eventhandler for finish event
        /// </summary>
        /// <param name="sender">Object who finished</param>
        /// <param name="finishedArgs">Finished arguments</param>
        private void OnFinished(object sender, FinishedEventArgs finishedArgs)
        {
            // On an Update failure, Error is set so that CustomerMask.SaveData resets its finished
            // flag and returns false.
            if (!m_customer.Update(finishedArgs.List))
            {
                finishedArgs.Error = true;
                return;
            }

            // Disabling the shared button clears the dirty state for both tabs at once.
            m_buttonSave.Enabled = false;
            OnCustomerChanged(finishedArgs.CustomerID, finishedArgs.CustomerName);
            // Skipped while deactivating, since m_bNoLink is then true.
            if (!m_bNoLink) { OnLinkModul(ModulIndex.SelectCustomer); }
        }

		/// <summary>
        /// Event handler for resize
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnResize(object sender, EventArgs e)
        {
            // The button sits at the bottom left and the tab control fills the space above it. For
            // example, a 600x400 panel with a 30-high button gives button Top 360, tab Width 576
            // and tab Height 360-10-10=340.
            const int BORDER = 10;		// size of borders

            m_buttonSave.Left = BORDER;
            m_buttonSave.Top = m_modulPanel.Height - m_buttonSave.Height - BORDER;

            m_tabControl.Left = BORDER;
            m_tabControl.Top = BORDER;
            m_tabControl.Width = m_modulPanel.Width - 24;
            m_tabControl.Height = m_buttonSave.Top - m_tabControl.Top - BORDER;
        }

		/// <summary>
        /// Eventhandler for ready button click
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnReadyButtonClick(object sender, EventArgs e)
        {
            // The result is ignored here; the masks show their own error messages.
            SaveData();
        }

		/// <summary>
        /// Saves changed data
        /// </summary>
        /// <returns>true, data saved</returns>
        private bool SaveData()
        {
            // The compliance tab saves first. If it fails, its tab is selected and the customer
            // tab is not saved. If it succeeds and the customer tab then fails, the compliance
            // data has already been passed to Customer.Update.
            bool bSaved = true;
            if (m_complianceTab != null)
            {
                bSaved = m_complianceTab.SaveData(m_customer);
                if (!bSaved)
                {
                    m_complianceTab.Selected = true;
                    return false;
                }
            }
            bSaved = m_customerMask.SaveData();			
            return bSaved;

        }
    }

    /// <summary>
    /// Third party tester tab class
    /// </summary>
    internal class ComplianceThirdPartyTesterMask : Infragistics.Win.UltraWinTabControl.UltraTab
    {
        /// <summary>
        /// Creates an instance of a third party tester tab
        /// </summary>
        /// <param name="rm">Resource manager for localization</param>
        /// <param name="programType">Product type</param>
        /// <param name="database">Database</param>
        /// <param name="details">Customer data</param>
        /// <param name="buttonApply">save button reference</param>
        public ComplianceThirdPartyTesterMask(System.Resources.ResourceManager rm, ProgramType programType, Database database, ref FieldList details, TButtonX buttonApply)
        {
			// The constructor only stores references; the controls are built in Init.
			m_rm = rm;
			m_programType = programType;
			m_config = new Config(database);
            m_buttonApply = buttonApply;
			m_details = details;
        }

		/// <summary>
        /// Initializes the instance
        /// </summary>
        public void Init()
        {
			m_entryThirdPartyTester = new TEntryMask();
            m_entryThirdPartyTester.Location = new Point(10, 10);
			// The second argument is the field key that Fill and Read use to map a control to an
			// entry in the list.
			m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm,"Label.Company.Text"), "ComplThirdPCompanyName", 200, 64);
			m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Details.AddName"), "ComplThirdPPerson", 200, 64);
			m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.Street.Text"), "ComplThirdPStreet", 200, 64);

            // Only the order and labels of the ZIP and city boxes change with the address
            // convention; the field keys are the same in both branches.
            if (Address.IsZIPBeforeCity())
            {
                m_entryThirdPartyTester.AddLineText2(Localize.GetText(m_rm, "Label.City.Text"), "ComplThirdPZipcode", 50, 10, TEntryMaskFilter.NONE, false, "ComplThirdPCity", 150, 64, TEntryMaskFilter.NONE, false);
                m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.PostBox.Text"), "ComplThirdPPoBox", 200, 64);
                m_entryThirdPartyTester.AddLineText2(Localize.GetText(m_rm, "Label.PBZIPCode.Text"), "ComplThirdPPoZipCode", 50, 10, TEntryMaskFilter.NONE, false, "ComplThirdPPoCity", 150, 64, TEntryMaskFilter.NONE, false);
            }
            else
            {
                m_entryThirdPartyTester.AddLineText2(Localize.GetText(m_rm, "Label.CityZIP.Text"), "ComplThirdPCity", 150, 64, TEntryMaskFilter.NONE, false, "ComplThirdPZipcode", 50, 10, TEntryMaskFilter.NONE, false);
                m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.PostBox.Text"), "ComplThirdPPoBox", 200, 64);
                m_entryThirdPartyTester.AddLineText2(Localize.GetText(m_rm, "Label.ZIPCodePB.Text"), "ComplThirdPPoCity", 150, 64, TEntryMaskFilter.NONE, false, "ComplThirdPPoZipCode", 50, 10, TEntryMaskFilter.NONE, false);
            }

			m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.Phone.Text"), "ComplThirdPPhone", 200, 64, TEntryMaskFilter.PHONE_NUMBER, false);
			m_entryThirdPartyTester.AddLineText(Localize.GetText(m_rm, "Label.Email.Text"), "ComplThirdPEmail", 200, 64, TEntryMaskFilter.EMAIL_ADDRESS, false);
			// The ID is captured before Fill so that SaveData can write it back regardless of what
			// Read puts into the list.
			m_strCustomerID = m_details.GetField("CustomerID");
			m_entryThirdPartyTester.Fill(m_details);
            // The button is disabled after Fill and before the TextChanged handler is attached, so
            // loading values does not mark the tab dirty.
            m_buttonApply.Enabled = false;
            m_entryThirdPartyTester.TextChanged += new EventHandler(OnTextChanged);

            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText(m_rm, "Label.Compliance.3rdPartyTester.InfoText");

            TabPage.Controls.Add(m_entryThirdPartyTester);
			TabPage.Resize += new EventHandler(OnResize);
            TabPage.Controls.Add(m_infoBox);
			
			// Focus is requested after the mask is placed on the tab page.
			m_entryThirdPartyTester.Focus();			
        }

		/// <summary>
        /// Customizes the tab location
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnResize(object sender, EventArgs e)
        {
            // The entry mask takes the full tab width and leaves room below for the info box. For
            // example, a page of height 300 at Top 0 gives the mask 300-0-80-20=200, and the box
            // starts 10 below it.
            const int INFOBOX_HEIGHT = 80;
            const int BORDER = 10;

            m_entryThirdPartyTester.Top = TabPage.Top;
            m_entryThirdPartyTester.Left = TabPage.Left;
            m_entryThirdPartyTester.Width = TabPage.Width;
            m_entryThirdPartyTester.Height = TabPage.Height - TabPage.Top - INFOBOX_HEIGHT - 2 * BORDER;

            m_infoBox.Top = m_entryThirdPartyTester.Bottom + BORDER;
            m_infoBox.Left = TabPage.Left + BORDER;
            m_infoBox.Height = INFOBOX_HEIGHT;
            m_infoBox.Width = TabPage.Width - 2 * BORDER;
        }

		/// <summary>
        /// Clears the tab
        /// </summary>
        public void Clear()
        {
			// Unhooks Resize so a cleared tab no longer repositions controls.
			m_entryThirdPartyTester.Clear();
			TabPage.Resize -= new EventHandler(OnResize);
        }

		/// <summary>
        /// Determines if input is dirty
        /// </summary>
        /// <returns>true, input is dirty</returns>
        public bool IsDirty()
        {
            // Reads the button that is shared with the customer tab, so this returns true after an
            // edit in either tab.
            return m_buttonApply.Enabled;
        }

		/// <summary>
        /// Eventhandler for text changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnTextChanged(object sender, EventArgs e)
        {
            m_buttonApply.Enabled = true;
        }

		/// <summary>
        /// Saves input into database
        /// </summary>
        /// <param name="customer">Customer database access</param>
        /// <returns>true, data saved</returns>
        public bool SaveData(Customer customer)
        {
			// Check validates the entries; on failure nothing is read or written.
			if (!m_entryThirdPartyTester.Check()) { return false; }

			// Read writes the edited values into the list this tab was constructed with.
			FieldList details = m_details;
			m_entryThirdPartyTester.Read(details);

			// Restores the ID captured in Init so the update applies to the customer that was
			// loaded.
			details.SetField("CustomerID", m_strCustomerID);
            
            // Calls Customer.Update directly, unlike the customer tab, which goes through its
            // finished event.
            if (!customer.Update(details))
                return false;

			return true;
        }

		private System.Resources.ResourceManager m_rm;
        private ProgramType m_programType;
        private TEntryMask m_entryThirdPartyTester;
        private TInfoBox m_infoBox;
        private TButtonX m_buttonApply;

        private string m_strCustomerID;
        private FieldList m_details;
        private Config m_config;
    }

    /// <summary>
    /// Finished event arguments
    /// </summary>
    internal class FinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates an instance of the event arguments
        /// </summary>
        public FinishedEventArgs()
        {
			// Starts with an empty list and empty strings, so the getters return non-null values.
			g_list = new FieldList();
			g_customerID = string.Empty;
			g_customerName = string.Empty;
            m_bError = false;
        }

		/// <summary>
        /// Creates an instance with content
        /// </summary>
        /// <param name="list">Field list reference</param>
        public FinishedEventArgs(FieldList list)
        {
			// This constructor leaves the customer ID and name null; CustomerMask.SaveData sets
			// both before raising the event.
			g_list = list;
            m_bError = false;
        }

		/// <summary>
        /// Property returning and setting the field list
        /// </summary>
        public FieldList List
        {
			get { return g_list; }
			set { g_list = value; }
        }

		/// <summary>
        /// Property returning and setting the customer ID
        /// </summary>
        public string CustomerID
        {
			get { return g_customerID; }
			set { g_customerID = value; }
        }

		/// <summary>
        /// Property returning and setting the customer name
        /// </summary>
        public string CustomerName
        {
			get { return g_customerName; }
			set { g_customerName = value; }
        }

		/// <summary>
        /// Property returning and setting the error
        /// </summary>
        public bool Error
        {
            // Set by the handler to report a failed save back to the code that raised the event;
            // that code then treats the save as not finished.
            get { return m_bError; }
            set { m_bError = value; }
        }

		private FieldList g_list;
		private string g_customerID;
		private string g_customerName;
        private bool m_bError;
    }

	/// <summary>
    /// Customer data mask class
    /// </summary>
    internal class CustomerMask : Infragistics.Win.UltraWinTabControl.UltraTab
    {
		/// <summary>
		/// Raised synchronously from SaveData after validation succeeds; ChangeCustomer subscribes
		/// OnFinished.
		/// </summary>
		public event Finished finished;

		/// <summary>
        /// Creates an instance of a customer data mask
        /// </summary>
        /// <param name="rm">Resource manager for localization</param>
        /// <param name="programType">Product type</param>
        /// <param name="iCol">Col array</param>
        /// <param name="iLine">Line array</param>
        /// <param name="database">database</param>
        /// <param name="details">Customer data</param>
        /// <param name="buttonApply">save button reference</param>
        public CustomerMask(System.Resources.ResourceManager rm, ProgramType programType, int iCol, int iLine, bool fUpdate, Database database, ref FieldList details, TButtonX buttonApply)
        {
			m_rm = rm;
			m_programType = programType;
            m_database = database;
			m_config = new Config(m_database);
			// Becomes true only when a save completes; IsDirty reports clean once it is set.
			m_bFinished = false;
            m_buttonApply = buttonApply;
			m_fUpdate = fUpdate;
			m_details = details;
        }

		/// <summary>
        /// Inits the instance
        /// </summary>
        public void Init()
        {
			m_entryCustomer = new TEntryMask();
            m_entryCustomer.Location = new System.Drawing.Point(10, 10);
			// In update mode, the stored ID is kept for the save and the shown ID is remembered,
			// so SaveData can tell whether it changed.
			if (m_fUpdate)
			{
				m_strCustomerID = m_details.GetField("CustomerID");
				m_entryCustomer.AddLineText(Localize.GetText(m_rm, m_programType == ProgramType.ESSENTIALS ? "Label.CustomerIDSS.Text" : "Label.CustomerID.Text"), "CustomerIDShown", 200, 64, TEntryMaskFilter.NONE, true);
                m_CustomerIdShownOld = m_details.GetField("CustomerIDShown");
			}
			else
			{
				// In new-customer mode there is no stored ID, and the shown ID gets an integer
				// filter when the configuration requires numeric IDs.
				m_strCustomerID = string.Empty;
				
				TEntryMaskFilter eMask;
				if (m_config.IsCustomerIDNumeric)
				{ 
					eMask = TEntryMaskFilter.INTEGER;
				}
				else
				{
					eMask = TEntryMaskFilter.NONE;
				}
				// The label is kept for error 10047; it is assigned only in this branch.
				m_strIdentifyerName = Localize.GetText(m_rm, m_programType == ProgramType.ESSENTIALS ? "Label.CustomerIDSS.Text" : "Label.CustomerID.Text");
				m_entryCustomer.AddLineText(m_strIdentifyerName, "CustomerIDShown", 200, 64, eMask, true);
			}
						
			// Only products other than ESSENTIALS get title and name fields. ESSENTIALS has no
			// LastName input, so SaveData copies the shown ID into it.
			if (m_programType != ProgramType.ESSENTIALS)
			{
				string[] astrAdresses = new string[4];
				astrAdresses[0] = Localize.GetText(m_rm, "Mister");
				astrAdresses[1] = Localize.GetText(m_rm, "Missis");
				astrAdresses[2] = Localize.GetText(m_rm, "Doctor");
				astrAdresses[3] = Localize.GetText(m_rm, "Company");
				// The combo offers the four localized titles.
				m_entryCustomer.AddLineCombo(Localize.GetText(m_rm, "Label.Title.Text"), "Title", 200, 64, astrAdresses, true);
				m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.LastName.Text"), "LastName", 200, 64, TEntryMaskFilter.NONE, true);
				m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.FirstName.Text"), "FirstName", 200, 64);
			}
			m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.AddName.Text"), "AddName", 200, 64);
			m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Street.Text"), "Street", 200, 64);

            if (Address.IsZIPBeforeCity())
            {
                m_entryCustomer.AddLineText2(Localize.GetText(m_rm, "Label.City.Text"), "ZIPCode", 50, 10, TEntryMaskFilter.NONE, false, "City", 150, 64, TEntryMaskFilter.NONE, false);
                m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.PostBox.Text"), "PostBox", 200, 64);
                m_entryCustomer.AddLineText2(Localize.GetText(m_rm, "Label.PBZIPCode.Text"), "PBZIPCode", 50, 10, TEntryMaskFilter.NONE, false, "PBCity", 150, 64, TEntryMaskFilter.NONE, false);
            }
            else
            {
                m_entryCustomer.AddLineText2(Localize.GetText(m_rm, "Label.CityZIP.Text"), "City", 150, 64, TEntryMaskFilter.NONE, false, "ZIPCode", 50, 10, TEntryMaskFilter.NONE, false);
                m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.PostBox.Text"), "PostBox", 200, 64);
                m_entryCustomer.AddLineText2(Localize.GetText(m_rm, "Label.ZIPCodePB.Text"), "PBCity", 150, 64, TEntryMaskFilter.NONE, false, "PBZIPCode", 50, 10, TEntryMaskFilter.NONE, false);
            }

            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Phone.Text"), "Phone", 200, 64, TEntryMaskFilter.PHONE_NUMBER, false);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Phone2.Text"), "Phone2", 200, 64, TEntryMaskFilter.PHONE_NUMBER, false);
            m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Mobile.Text"), "Mobile", 200, 64, TEntryMaskFilter.PHONE_NUMBER, false);
			m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Fax.Text"), "Fax", 200, 64, TEntryMaskFilter.PHONE_NUMBER, false);
			m_entryCustomer.AddLineText(Localize.GetText(m_rm, "Label.Email.Text"), "EMail", 200, 64, TEntryMaskFilter.EMAIL_ADDRESS, false);

			// Multi-line remark of up to 255 characters.
			m_entryCustomer.AddLineMulti(Localize.GetText(m_rm, "Label.Remark.Text"), "Remark", 200, 255, 60);
			m_entryCustomer.Fill(m_details);
            // Disabled after Fill and before hooking TextChanged, so the filled values do not
            // count as edits.
            m_buttonApply.Enabled = false;
            m_entryCustomer.TextChanged += new EventHandler(OnTextChanged);

            m_infoBox = new TInfoBox();
			if (m_programType == ProgramType.ESSENTIALS)
            {
                m_infoBox.Text = Localize.GetText(m_rm, "Info.CharactersEE.Text");
            }
            else
            {
                m_infoBox.Text = Localize.GetText(m_rm, "Info.Characters.Text");
            }

            // AutoScroll lets the long form scroll when the tab page is smaller than the mask.
            TabPage.AutoScroll = true;
            TabPage.Controls.Add(m_entryCustomer);
			TabPage.Resize += new EventHandler(OnResize);
            TabPage.Controls.Add(m_infoBox);
			
			m_entryCustomer.Focus();			
        }

		/// <summary>
        /// Customizes the tab location
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnResize(object sender, EventArgs e)
        {
            // Only the info box is positioned, directly below the mask. The mask keeps its own
            // size and the page scrolls when needed.
            const int INFOBOX_HEIGHT = 80;
            const int BORDER = 10;
            
            m_infoBox.Top = m_entryCustomer.Bottom + BORDER;
            m_infoBox.Left = TabPage.Left + BORDER;
            m_infoBox.Height = INFOBOX_HEIGHT;
            m_infoBox.Width = TabPage.Width - 2 * BORDER;
        }

		/// <summary>
        /// Clears the tab
        /// </summary>
        public void Clear()
        {
			m_entryCustomer.Clear();
			TabPage.Resize -= new EventHandler(OnResize);
        }

		/// <summary>
        /// Determines if input is dirty
        /// </summary>
        /// <returns>true, input is dirty</returns>
        public bool IsDirty()
        {
            // Dirty means the shared button is enabled and no save has completed since
            // construction.
            return m_buttonApply.Enabled && !m_bFinished;
        }

		/// <summary>
        /// Eventhandler for text changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnTextChanged(object sender, EventArgs e)
        {
            m_buttonApply.Enabled = true;
        }

		/// <summary>
        /// Saves input into database
        /// </summary>
        /// <returns>true, data saved</returns>
        public bool SaveData()
        {
			// Invalid input stops the save before anything is read or written.
			if (!m_entryCustomer.Check()) { return false; }
			
			FieldList details = m_details;
			m_entryCustomer.Read(details);
			// In ESSENTIALS the shown ID stands in as LastName, so the name check and the reported
			// CustomerName use the ID.
			if (m_programType == ProgramType.ESSENTIALS)
			{
				details.SetField("LastName", details.GetField("CustomerIDShown"));
			}

			// PRO checks that the shown ID is unique when the customer is new or the ID was
			// edited. For example, if the old ID is "100", entering "100" skips the lookup, while
			// entering "101" when it is already used shows error 10011 and returns false.
			if (m_programType == ProgramType.PRO)
			{
				Customer customer = new Customer(m_database);
				string strCustomerId = details.GetField("CustomerIDShown");
				bool bIsCustomerIdDirty = !m_fUpdate || (strCustomerId != m_CustomerIdShownOld);
				if ((bIsCustomerIdDirty) && (customer.IsCustomerIDUsed(strCustomerId)))
				{
					Error.showError(m_rm, 10011);
					return false;
				}
			}			

            // Every save writes "D" into the Country field.
            details.SetField("Country", "D");

			// Set before the event is raised and reset to false on either failure below, so the
			// return value reflects the outcome.
			m_bFinished = true;
			// With no subscriber the method returns true without raising anything.
			if (finished != null)
			{
				// In update mode the stored ID is written back; a new customer has an empty ID and
				// skips this.
				if (m_strCustomerID.Length > 0)	{ details.SetField("CustomerID", m_strCustomerID); }

				FinishedEventArgs eventArgs = new FinishedEventArgs(details);
				// Trimmed, so a last name of only spaces counts as empty and triggers error 10047.
				string strLastName = details.GetField("LastName").Trim();
				
				if (strLastName.Length == 0)
				{
					Error.showErrorText(m_rm, 10047, m_strIdentifyerName); // field must be filled
					m_bFinished = false;
				}
				else
				{					
					eventArgs.CustomerID = details.GetField("CustomerID");
					eventArgs.CustomerName = strLastName;
                    // The handler runs synchronously and may set Error, which is checked right
                    // after.
                    finished(this, eventArgs);
    			    if (eventArgs.Error) { m_bFinished = false; }
				}
			}
            return m_bFinished;
        }

        private System.Resources.ResourceManager m_rm;
        private ProgramType m_programType;
        private TEntryMask m_entryCustomer;
        private TInfoBox m_infoBox;
        private bool m_bFinished;
        private TButtonX m_buttonApply;

        /// <summary>
        /// Stored CustomerID in update mode; empty for a new customer.
        /// </summary>
        private string m_strCustomerID;
        private string m_strIdentifyerName;
        private bool m_fUpdate;
        private FieldList m_details;
        private Config m_config;
        private Database m_database;
        /// <summary>
        /// The shown ID as loaded, compared against the edited value in SaveData.
        /// </summary>
        private string m_CustomerIdShownOld; 
    }
}
