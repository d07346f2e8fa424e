/*
 * Lets a user with edit rights enter a new customer, or a folder when the program type is
 * Soilsampler, through a tabbed mask. ShowModul decides visibility and stores the program type,
 * which then picks the resource keys for texts and the bitmap. Activate builds the tab control,
 * save button and masks on the host panel and hooks the resize, click and finished handlers.
 * Deactivate offers to save pending changes, then unhooks those handlers and clears the panel, so
 * it relies on Activate having run first. The customer mask's finished event is handled by
 * OnFinished, which inserts the record and may link on to folder editing.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;

using DalmeRex;
using SydaTia;
using SydaTia.Extension;
using Obbera.UI;
using Obbera.UI.Extension;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Messages;

namespace Obbera.Modul.Customer
{
    public class NewCustomer : Interface
    {
        #region Data
        private Database m_database;
        private ResourceManager m_rm;

        private Panel m_modulPanel;
        private ProgramType m_programType;

        private CustomerMask m_customerMask;

        /// <summary>
        /// Set only while Deactivate saves, so that OnFinished does not switch to the folder edit
        /// module while the user is leaving; each Activate resets it.
        /// </summary>
        private bool m_bNoLink;

        private UltraTabControl m_tabControl;
        private ComplianceThirdPartyTesterMask m_complianceTab;
        private TButtonX m_buttonSave;
        #endregion

        #region Konstruktor
        public NewCustomer()
        {
            m_rm = new ResourceManager("Obbera.Modul.Customer.ModulCustomer", GetType().Assembly);
            m_tabControl = null;
            m_customerMask = null;
            m_complianceTab = null;
            m_bNoLink = false;
        }
        #endregion

        #region Zugriff
        /// <summary>
        /// The module is offered only when the rights include Edit, customer management is enabled
        /// and the config has folders. The program type is stored only after the Edit check passes,
        /// so without Edit the text getters keep the earlier value.
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            if ((userRights & UserRights.Edit) == 0)
            {
                return false;
            }
            m_programType = programType;
            if (!config.IsCustomerManagement)
            {
                return false;
            }
            if (!config.HasFolder)
            {
                return false;
            }
            return true;
        }

        public override string GetCategory()
        {
            // The program type picks the resource key, e.g. Soilsampler reads "CategoryCustomerSS"
            // and any other type reads "CategoryCustomer".
            return Localize.GetText(m_rm, m_programType == ProgramType.Soilsampler ? "CategoryCustomerSS" : "CategoryCustomer");
        }

        public override string GetName()
        {
            return Localize.GetText(m_rm, m_programType == ProgramType.Soilsampler ? "NameNewCustomerSS" : "NameNewCustomer");
        }

        public override string GetNameHelp()
        {
            return Localize.GetText(m_rm, m_programType == ProgramType.Soilsampler ? "NameNewCustomerSS.Help" : "NameNewCustomer.Help");
        }

        public override int GetIndex()
        {
            return 40;
        }

        public override Bitmap GetBitmap()
        {
            return
                m_programType == ProgramType.Soilsampler ?
                (Bitmap)m_rm.GetObject("NewCustomerBitmapSS") :
                (Bitmap)m_rm.GetObject("NewCustomerBitmap");
        }

        public override  int Activate(System.Windows.Forms.Panel panel, DalmeRex.Database dataBase)
        {
            m_bNoLink = false;
            m_database = dataBase;

            DalmeRex.Customer customer = new DalmeRex.Customer(m_database);
            Config config = new Config(m_database);

            // Layout is suspended while the controls are added and resumed at the end of Activate.
            panel.SuspendLayout();

            m_modulPanel = panel;

            OnModulHeader(Localize.GetText(m_rm, m_programType == ProgramType.Soilsampler ? "InsertNewCustomerSS" : "InsertNewCustomer"));

            m_tabControl = new UltraTabControl();
            m_tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            m_tabControl.Style = UltraTabControlStyle.VisualStudio2005;

            m_modulPanel.Controls.Add(m_tabControl);

            FieldList fieldList = new FieldList();
            // Vorschlag für Kundennummer holen

            if (config.CustomerShowProposal)
            {
                // When the config asks for a proposal, the next customer ID from the database is
                // put into the shared field list before the masks read it.
                fieldList.SetField("CustomerIDShown", customer.GetNextCustomerID());
                fieldList.SetField("LastName", fieldList.GetField("CustomerID"));
            }

            m_buttonSave = new TButtonX(m_rm, "Ready");
            m_buttonSave.Click += OnReadyButtonClick;
            // The button starts disabled and is handed to both masks below together with the same
            // field list, passed by reference.
            m_buttonSave.Enabled = false;
            m_modulPanel.Controls.Add(m_buttonSave);

            m_customerMask = new CustomerMask(m_rm, m_programType, 0, 0, false, dataBase, ref fieldList, m_buttonSave);
            m_customerMask.Text = m_programType == ProgramType.Soilsampler ? Localize.GetText(m_rm, "Tab.FolderData.Text") : Localize.GetText(m_rm, "Tab.CustomerData.Text");
            m_tabControl.Tabs.Add(m_customerMask);
            m_customerMask.Init();

            // The compliance tab exists only for Soilsampler with a compliance test configured;
            // otherwise m_complianceTab stays null, which IsDirty and SaveData check.
            if (m_programType == ProgramType.Soilsampler && config.HasComplianceTest)
            {
                m_complianceTab = new ComplianceThirdPartyTesterMask(m_rm, m_programType, dataBase, ref fieldList, m_buttonSave);
                m_complianceTab.Text = Localize.GetText(m_rm, "Tab.Compliance.3rdPartyTester.Text");
                m_tabControl.Tabs.Add(m_complianceTab);
                m_complianceTab.Init();
            }

            m_customerMask.finished += OnFinished;
            m_customerMask.Selected = true;

            // One direct call lays out the new controls for the current panel size; later sizes
            // are handled by the Resize subscription.
            OnResize(this, EventArgs.Empty);

            m_modulPanel.Resize += OnResize;
            panel.ResumeLayout();

            return 0;
        }

        /// <summary>
        /// Returning false keeps the module open. Yes saves with linking suppressed and stays open
        /// if the save fails, No discards the changes, and Cancel or any other answer stays.
        /// </summary>
        public override bool Deactivate()
        {
            if (IsDirty)
            {
                switch (Error.showYesNoCancel(m_modulPanel, m_rm, 10002))
                {
                    case DialogResult.Yes:
                    {
                        m_bNoLink = true;
                        if (!SaveData())
                        {
                            Error.showInfo(m_modulPanel, m_rm, 10003);
                            return false;
                        }
                        break;
                    }
                    case DialogResult.No:
                    {
                        break;
                    }
                    case DialogResult.Cancel:
                    default:
                    {
                        return false;
                    }
                }
            }
            m_modulPanel.Resize -= OnResize;
            m_buttonSave.Click -= OnReadyButtonClick;
            m_customerMask.finished -= OnFinished;

            // The host form's accept button is cleared on leaving; the cast expects the panel's
            // top-level control to be a Form.
            Form form = (Form)m_modulPanel.TopLevelControl;
            form.AcceptButton = null;

            m_customerMask.Clear();

            m_modulPanel.Controls.Clear();
            m_customerMask = null;
            m_complianceTab = null;
            return true;
        }

        /// <summary>
        /// The button sits in the bottom-left corner and the tab control fills the space above it.
        /// Example: a 600×400 panel with a 30-pixel button gives button top 360, tab width 576 and
        /// tab height 340.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            int space = 10;

            m_buttonSave.Left = space;
            m_buttonSave.Top = m_modulPanel.Height - m_buttonSave.Height - space;

            m_tabControl.Left = space;
            m_tabControl.Top = space;
            m_tabControl.Width = m_modulPanel.Width - 24;
            m_tabControl.Height = m_buttonSave.Top - m_tabControl.Top - space;
        }

        /// <summary>
        /// The module counts as dirty when either mask reports unsaved changes.
        /// </summary>
        private bool IsDirty
        {
            get
            {
                bool dirty = m_customerMask.IsDirty();
                if (m_complianceTab != null)
                {
                    dirty |= m_complianceTab.IsDirty();
                }
                return dirty;
            }
        }

        /// <summary>
        /// Every failed insert marks the event arguments as erroneous, shows a message and returns
        /// early, so the button stays enabled and no module switch happens. On success the new
        /// customer ID and name are reported.
        /// </summary>
        private void OnFinished(object sender, FinishedEventArgs finishedArgs)
        {
            DalmeRex.Customer customer = new DalmeRex.Customer(m_database);
            switch (customer.Insert(m_programType, finishedArgs.List))
            {
                case DatabaseError.NoErrow:
                {
                    OnCustomerChanged(finishedArgs.List.GetField("CustomerID"), finishedArgs.CustomerName);
                    break;
                }
                case DatabaseError.ErrowDuplicateCustomer:
                {
                    finishedArgs.Error = true;
                    Error.showError(m_rm, 10011);
                    return;
                }
                case DatabaseError.ErrowSpecialChars:
                {
                    finishedArgs.Error = true;
                    Error.showInfo(m_rm, 10013);
                    return;
                }
                default:
                {
                    finishedArgs.Error = true;
                    Error.showError(m_rm, 10012);
                    return;
                }
            }
            
            // After a successful insert the button is disabled; the module links on to folder
            // editing unless the save came from Deactivate.
            m_buttonSave.Enabled = false;
            if (!m_bNoLink)
            {
                OnLinkModul(ModulIndex.FolderEdit);
            }
        }

        private void OnReadyButtonClick(object sender, EventArgs e)
        {
            SaveData();
        }

        /// <summary>
        /// The compliance tab is saved first with its own Customer object; if that fails, the
        /// customer mask is not saved at all. Otherwise the customer mask's result decides the
        /// return value.
        /// </summary>
        private bool SaveData()
        {
            bool ok = true;

            if (m_complianceTab != null)
            {
                DalmeRex.Customer dbCustomer = new DalmeRex.Customer(m_database);
                ok = m_complianceTab.SaveData(dbCustomer);
                if (!ok)
                {
                    return false;
                }
            }

            ok = m_customerMask.SaveData();

            return ok;
        }
        #endregion
    }
}
