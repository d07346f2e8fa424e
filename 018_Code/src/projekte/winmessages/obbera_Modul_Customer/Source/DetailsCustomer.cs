/*
 * Shows one customer's details inside a panel owned by a host, with the customer's systems and
 * tasks listed below. ShowModul records the program type and folder flag and decides whether the
 * module is offered. The GetCategory, GetName, GetNameHelp and GetBitmap methods then pick
 * resource texts and images from those two values. SetActualCustomer must supply a non-empty
 * customer ID before Activate builds the controls, fills them from the database and hooks their
 * events. Button and list handlers either pass on a selection, switch to another module through
 * OnLinkModul, or delete records and re-query. Deactivate saves the list preferences and disposes
 * the controls that Activate created.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Documents.Excel;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Customer
{
    using HeatingSystem = DalmeRex.HeatingSystem;
    /// <summary>
    /// Overrides the host's module hooks; all of its state lives in the fields at the end of the
    /// class and is rebuilt on each Activate.
    /// </summary>
    public class DetailsCustomer : Interface
    {
        #region Construction/Destruction

        // -----------------------------------------------------------------------------------------
        public DetailsCustomer()
        {
            // The ID and name fields are declared null, so they are set to empty here; IsEnabled
            // and Activate call Length on them and would throw on null before the first
            // SetActualCustomer.
            m_strActualCustomerID = string.Empty;
            m_strActualCustomerName = string.Empty;
            m_strActualSystemID = string.Empty;
            m_strActualTaskID = string.Empty;
            // Every caption, header, question and bitmap in this module is looked up through this
            // manager, using the resource base name and this type's assembly.
            m_rm = new System.Resources.ResourceManager("Obbera.Modul.Customer.ModulCustomer", GetType().Assembly);
        }
        #endregion


        #region Private Methods
        // -----------------------------------------------------------------------------------------
        //
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // read-access required
            // ---------------------
            if ((userRights & UserRights.Read) == UserRights.None)
            {
                // Without the Read bit the module is not offered, and m_programType and
                // m_bHasFolder keep their previous or default values.
                return false;
            }

            // show modul
            // ----------
            m_programType = programType;
            // The folder flag is stored before the customer-management check, so GetCategory and
            // the other getters see it even when the next test returns false.
            m_bHasFolder  = config.HasFolder;
            if (!config.IsCustomerManagement)
            {
                return false;
            }

            return true;
        }

        // -----------------------------------------------------------------------------------------
        //
        public override string GetCategory()
        {
            // Without a folder the module presents itself as the system tab; GetName, GetBitmap
            // and the header in Activate make the same switch.
            if (!m_bHasFolder)
            {
                return Localize.GetText(m_rm, "CategorySystem");
            }
            // Only ServiceReport gets the "SS" resource variants; every other program type falls
            // to the default text.
            switch (m_programType)
            {
                case ProgramType.ServiceReport:
                    return Localize.GetText(m_rm, "CategoryCustomerSS");
                default:
                    return Localize.GetText(m_rm, "CategoryCustomer");
            }
        }

        // -----------------------------------------------------------------------------------------
        //
        public override string GetName()
        {
            if (!m_bHasFolder)
            {
                return Localize.GetText(m_rm, "Tab.System.Text");
            }
            switch (m_programType)
            {
                case ProgramType.ServiceReport:
                    return Localize.GetText(m_rm, "NameDetailsCustomerSS");
                default:
                    return Localize.GetText(m_rm, "NameDetailsCustomer");
            }
        }

        // -----------------------------------------------------------------------------------------
        //
        public override string GetNameHelp()
        {
            // Unlike GetName, this method has no folder check, so the help text follows the
            // program type even when the name is the system tab text.
            switch (m_programType)
            {
                case ProgramType.ServiceReport:
                    return Localize.GetText(m_rm, "NameDetailsCustomerSS.Help");
                default:
                    return Localize.GetText(m_rm, "NameDetailsCustomer.Help");
            }
        }

        // -----------------------------------------------------------------------------------------
        //
        public override int GetIndex()
        {
            // A constant value that depends on no state.
            return 20;
        }

        // -----------------------------------------------------------------------------------------
        //
        public override Bitmap GetBitmap()
        {
            if (!m_bHasFolder)
            {
                // GetObject returns object, so the resource is cast to Bitmap; a resource of
                // another type would make the cast throw.
                return (System.Drawing.Bitmap)m_rm.GetObject("SearchLocationBitmap");
            }
            switch (m_programType)
            {
                case ProgramType.ServiceReport:
                    return (System.Drawing.Bitmap)m_rm.GetObject("DetailsCustomerBitmapSS");
                default:
                    return (System.Drawing.Bitmap)m_rm.GetObject("DetailsCustomerBitmap");
            }
        }

        // -----------------------------------------------------------------------------------------
        //
        public override void SetActualCustomer(string actualID, string actualName)
        {
            // The old state is read before the fields are overwritten. For example, going from ""
            // to "K1" raises OnModulStateChanged(true), while going from "K1" to "K2" raises
            // nothing. actualID must not be null.
            bool bEnabledOld = IsEnabled();
            bool bEnabledNew = actualID.Length > 0;
            m_strActualCustomerID = actualID;
            m_strActualCustomerName = actualName;
            if (bEnabledOld != bEnabledNew)
            {
                OnModulStateChanged(bEnabledNew);
            }
        }

        // -----------------------------------------------------------------------------------------
        //
        public override void SetActualSystem(string actualID)
        {
            // Only stored; nothing else in this class reads it.
            m_strActualSystemID = actualID;
        }

        // -----------------------------------------------------------------------------------------
        //
        public override bool IsEnabled()
        {
            // The module is enabled exactly when a non-empty customer ID is held.
            return m_strActualCustomerID.Length > 0;
        }

        // -----------------------------------------------------------------------------------------
        //
        public override int Activate(Panel panel, Database database)
        {
            // Kept for the event handlers and for Deactivate, which open Config and run queries
            // after Activate returns.
            m_database = database;
            // Matched by ResumeLayout in the empty-customer branch and at the end of the method.
            panel.SuspendLayout();

            // set header
            // ----------
            string strHeader = Localize.GetText(m_rm,  m_programType == ProgramType.ServiceReport ? "ShowDetailsCustomerSS"
                                                                                                  : "ShowDetailsCustomer") + " " + m_strActualCustomerName;
            // Without a folder the header replaces the customer text entirely, so the customer
            // name is not shown.
            if (!m_bHasFolder)
            {
                strHeader = Localize.GetText(m_rm, "Tab.System.Text");
            }
            m_modulPanel = panel;
            // The header is raised before the empty check; with no customer a second OnModulHeader
            // call replaces it.
            OnModulHeader(strHeader);

            // there is no customer selected
            // -----------------------------
            if (m_strActualCustomerID.Length == 0)
            {
                // With no customer ID nothing is built and 0 is returned, so the control fields
                // stay null for Deactivate's null checks.
                OnModulHeader(Localize.GetText(m_rm, "ShowDetailsCustomerEmpty"));
                panel.ResumeLayout();
                return 0;
            }
            // Repaints the panel so the new header is drawn before the queries below run.
            m_modulPanel.Refresh();

            // get data
            // --------
            Config        config   = new Config(m_database);
            DalmeRex.Customer customer = new DalmeRex.Customer(database);
            FieldList     details  = customer.GetCustomerDetails(m_strActualCustomerID, false);
            if (details.Count == 0)
            {
                // Returns 1 before any control exists when the customer has no details; the tab
                // controls, lists and buttons stay null and the Resize handler is not hooked.
                return 1;
            }

            // create tab control
            // ------------------
            m_tabControl = new UltraTabControl();
            m_tabControl.ViewStyle   = ViewStyle.Office2007;
            m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowSizeToFit;

            // test: Hide in TopFolder
            // -----------------------
            if (m_bHasFolder)
            {
                // Without a folder this control is built and sized but never added to the panel,
                // so only the system/task tab control is visible.
                m_modulPanel.Controls.Add(m_tabControl);
            }

            // create pages with data
            // ----------------------
            UltraTabPageControl pageControl = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Address.Text", "Tab.Address.Image");

            // create DisplayList
            // ------------------
            TDisplayList list = new TDisplayList();
            // Both display lists are placed in page coordinates; the second one is positioned from
            // this list's width.
            list.Location = new Point(10,10);
            pageControl.Controls.Add(list);

            // ServiceReport shows only the shown ID; all other types also show the title and a
            // combined name.
            switch (m_programType)
            {
                case ProgramType.ServiceReport:
                    list.AddLine(Localize.GetText(m_rm, "Details.CustomerIDSS"),  details.GetField("CustomerIDShown"));
                    break;
                default:
                    list.AddLine(Localize.GetText(m_rm, "Details.CustomerID"),  details.GetField("CustomerIDShown"));
                    list.AddLine(Localize.GetText(m_rm, "Details.Title"),       details.GetField("Title"));
                    string firstName = details.GetField("FirstName");
                    string name      = details.GetField("LastName");
                    // The first name is prefixed only when present: "Ann" with "Lee" gives "Ann
                    // Lee", while an empty first name gives "Lee" with no leading space.
                    if (firstName.Length > 0)
                    {
                        name = firstName + " " + name;
                    }
                    list.AddLine(m_rm.GetString("Details.Name"),      name);
                    break;
            }
            list.AddLine(m_rm.GetString("Details.AddName"),     details.GetField("AddName"));
            list.AddLine(m_rm.GetString("Details.Street"),      details.GetField("Street"));
            string strCity = details.GetField("City");
            string strZIP  = details.GetField("ZIPCode");
            // The ZIP goes before or after the city according to the address convention. For
            // example, ZIP "12345" and city "Town" give "12345 Town" or "Town 12345". An empty ZIP
            // leaves the city unchanged.
            if (strZIP.Length > 0)
            {
                if (Address.IsZIPBeforeCity())
                {
                    strCity = strZIP + " " + strCity;
                }
                else
                {
                    strCity = strCity + " " + strZIP;
            }
            }            
            list.AddLine(Localize.GetText(m_rm, "Details.City"),        strCity);
            string strPOBox = details.GetField("PostBox");
            // Post box lines are added only when a post box number exists.
            if (strPOBox.Length > 0)
            {
                list.AddLine(m_rm.GetString("Details.POBox"),       strPOBox);
                string strPBZip  = details.GetField("PBZIPCode");
                // Missing post box ZIP and city fall back to the street ZIP and city.
                if (strPBZip.Length == 0)
                {
                    strPBZip = details.GetField("ZIPCode");
                }
                string strPBCity = details.GetField("PBCity");
                if (strPBCity.Length == 0)
                {
                    strPBCity = details.GetField("City");
                }
                // The combined line uses the same order as the street address. For example, with
                // PBZIPCode empty, ZIPCode "12345", PBCity empty and City "Town", it reads "12345
                // Town" when the ZIP comes first. With no ZIP at all only the city remains.
                if (strPBZip.Length > 0)
                {
                    if (Address.IsZIPBeforeCity())
                    {
                        strPBZip = strPBZip + " " + strPBCity;
                    }
                    else
                    {
                        strPBZip = strPBCity + " " + strPBZip;
                    }
                }
                else
                {
                    strPBZip = strPBCity;
                }
                list.AddLine(m_rm.GetString("Details.PBZIPCode"),       strPBZip);
            }

            // create another DisplayList
            // --------------------------
            TDisplayList list2 = new TDisplayList();
            // Placed 50 pixels right of the first list, so the first list must already hold all
            // its lines for its Width to be final.
            list2.Location = new Point(list.Width+50, 10);
            list2.AddLine(m_rm.GetString("Details.Phone"),    details.GetField("Phone"));
            list2.AddLine(m_rm.GetString("Details.Phone2"),   details.GetField("Phone2"));
            list2.AddLine(m_rm.GetString("Details.Mobile"),   details.GetField("Mobile"));
            list2.AddLine(m_rm.GetString("Details.Fax"),      details.GetField("Fax"));
            list2.AddLine(m_rm.GetString("Details.Email"),    details.GetField("Email"));
            pageControl.Controls.Add(list2);

            // Remark
            // ------
            int iPos;
            // The remark starts 20 pixels below the taller of the two lists.
            if (list.Height > list2.Height)
            {
                iPos = list.Height;
            }
            else
            {
                iPos = list2.Height;
            }
            iPos += 20;

            string strRemark = details.GetField("Remark");
            if (strRemark.Length > 0)
            {
                // The remark label sits at the left edge; iPos then advances by twice the label
                // height, leaving a gap of one label height.
                TLabel labelRemark = new TLabel(strRemark, 10, iPos);
                pageControl.Controls.Add(labelRemark);
                iPos += 2*labelRemark.Height;
            }
            iPos += 10;
            
            // buttons
            // -------
            m_deleteButton = new TButtonX(m_rm, m_programType==ProgramType.ServiceReport ? "DeleteThisPlant"   : "DeleteThisCustomer");
            m_changeButton = new TButtonX(m_rm, m_programType==ProgramType.ServiceReport ? "ChangeThisPlant"   : "ChangeThisCustomer");
            m_searchButton = new TButtonX(m_rm, m_programType==ProgramType.ServiceReport ? "SearchPlants"      : "SearchCustomers");
            // The horizontal step is the delete button's width plus 15, so the three buttons are
            // spaced as if they were equally wide.
            int iWidth = 15 + m_deleteButton.Width;
            
            m_changeButton.Location = new Point( 10, iPos);
            m_changeButton.Click += new EventHandler(OnChangeButtonClick);
            pageControl.Controls.Add(m_changeButton);

            m_deleteButton.Location = new Point(10+iWidth, iPos);
            m_deleteButton.Click += new EventHandler(OnDeleteButtonClick);
		    pageControl.Controls.Add(m_deleteButton);

            m_searchButton.Location = new Point(10+2*iWidth, iPos);
            m_searchButton.Click += new EventHandler(OnSearchButtonClick);
		    pageControl.Controls.Add(m_searchButton);

            // The cast requires the panel's top-level control to be a Form. Making the search
            // button the CancelButton lets Escape run the search navigation, and Deactivate sets
            // it back to null.
            Form form = (Form) m_modulPanel.TopLevelControl;
            form.CancelButton = m_searchButton;

            // list view control
            // -----------------
            m_iListViewTop = iPos+60;

            m_tabControlData = new UltraTabControl();
            m_tabControlData.ViewStyle   = ViewStyle.Office2007;
            m_tabControlData.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowSizeToFit;
            // The system/task tab control is always added to the panel, unlike the details control
            // above.
            m_modulPanel.Controls.Add(m_tabControlData);
            UltraTabPageControl pageSystem = UTTabPage.AddPage(m_rm, m_tabControlData, "Tab.System.Text", "Tab.Location.Image");
            UltraTabPageControl pageTask = UTTabPage.AddPage(m_rm, m_tabControlData, "Tab.Task.Text", "Tab.Task.Image");

            // With task management off only the tab is hidden; the task list below is still built
            // and queried.
            if (!config.IsTaskManagement)
            {
                pageTask.Tab.Visible = false;
            }

            // system
            // ------
            m_dataListSystem = new TDataList();
            // Multi-selection feeds the multi-row branch in OnSelectionChanged and the loop in
            // OnDeleteSystem.
            m_dataListSystem.MultiSelect = true;
            // The preferences key must match the one Deactivate writes, or saved column settings
            // would not be read back.
            m_dataListSystem.Preferences = config.getValueLong("TDataList.DetailsCustomerSystem.V2", string.Empty);
            m_buttonShowSystem   = new TButtonX(m_rm, "ShowSystem");
            // The show, change and delete buttons stay disabled until OnSelectionChanged sees a
            // selection.
            m_buttonShowSystem.Enabled = false;
            m_buttonChangeSystem = new TButtonX(m_rm, "ChangeSystem");
            m_buttonChangeSystem.Enabled = false;
            m_buttonDeleteSystem = new TButtonX(m_rm, "DeleteSystem");
            m_buttonDeleteSystem.Enabled = false;
            m_buttonNewSystem    = new TButtonX(m_rm, m_programType==ProgramType.ServiceReport ? "NewSystemSS" : "NewSystem");
            m_buttonNewSystem.Enabled = true;
            m_buttonExportSystem = new TButtonX(m_rm, "ExportSystems");
            m_buttonExportSystem.Enabled = true;

            // The button is always created and wired, but it is added to the page only when the
            // compliance test is configured.
            m_buttonSourceTest = new TButtonEx(m_rm, "SourceTest", TButtonEx.Schemes.FullCornerButton);
            m_buttonSourceTest.Enabled = false;
            m_buttonSourceTest.Click += (sender,e) => OnLinkModul(ModulIndex.SourceTest);

            // The list's view, change, new and delete events go to the same handlers as the
            // buttons below.
            m_dataListSystem.selectionEvent += OnSelectionChanged;
            m_dataListSystem.viewEvent      += OnViewSystem;
            m_dataListSystem.changeEvent    += OnChangeSystem;
            m_dataListSystem.newEvent       += OnNewSystem;
            m_dataListSystem.deleteEvent    += OnDeleteSystem;
            FieldList yesno = new FieldList();
            yesno.AddField("0", m_rm.GetString("Translate.No"));
            yesno.AddField("" , m_rm.GetString("Translate.No"));
            yesno.AddField("1", m_rm.GetString("Translate.Yes"));
            switch (m_programType)
            {
                case ProgramType.ServiceReport:
                    // The SystemID column is given width 0 in every program type; SystemIDShown
                    // gets 0 for ServiceReport and -8 otherwise.
                    m_dataListSystem.AddColumn(m_rm, "SystemID",           0, "SystemID");
                    m_dataListSystem.AddColumn(m_rm, "SystemIDShown",      0, "SystemIDShown");
                    m_dataListSystem.AddColumn(m_rm, "Identifier",       -18);
                    break;
                default:
                    m_dataListSystem.AddColumn(m_rm, "SystemID",           0, "SystemID");
                    m_dataListSystem.AddColumn(m_rm, "SystemIDShown",     -8, "SystemIDShown");
                    m_dataListSystem.AddColumn(m_rm, "Identifier",       -18);
                    break;
            }
            m_dataListSystem.AddColumn(m_rm, "Street",           -18);
            // Column order follows the same ZIP-before-city rule as the address text.
            if (Address.IsZIPBeforeCity())
            {
                m_dataListSystem.AddColumn(m_rm, "ZIPCode",      -12);
                m_dataListSystem.AddColumn(m_rm, "City",         -18);
            }
            else
            {
                m_dataListSystem.AddColumn(m_rm, "City",         -18);
                m_dataListSystem.AddColumn(m_rm, "ZIPCode",      -12);
            }
            // IAQ and HVAC add boiler columns, ColdChain adds a refrigerant column, and other
            // program types add nothing.
            switch (m_programType)
            {
                case ProgramType.IAQ:
                case ProgramType.HVAC:
                    m_dataListSystem.AddColumn(m_rm, "BoilerManufacturer", -18);
                    m_dataListSystem.AddColumn(m_rm, "BoilerType",         -18);
                    break;
                case ProgramType.ColdChain:
                    m_dataListSystem.AddColumn(m_rm, "Refrigerant",        -18);
                    break;

            }

            // fill data
            // ---------
            m_dataListSystem.DataSet = m_database.FillDataSet("SELECT * FROM SYSTEM WHERE CustomerID = '" + m_strActualCustomerID.Replace("'", "''") + "'");
           
            pageSystem.Controls.Add(m_dataListSystem);

            // system buttons
            // --------------
            m_buttonShowSystem.Click   += OnViewSystem;
            m_buttonChangeSystem.Click += OnChangeSystem;
            m_buttonDeleteSystem.Click += OnDeleteSystem;
            m_buttonNewSystem.Click    += OnNewSystem;
            m_buttonExportSystem.Click += OnExportSystems;
            pageSystem.Controls.Add(m_buttonShowSystem);
            pageSystem.Controls.Add(m_buttonChangeSystem);
            pageSystem.Controls.Add(m_buttonDeleteSystem);
            pageSystem.Controls.Add(m_buttonNewSystem);
            pageSystem.Controls.Add(m_buttonExportSystem);
            if (config.HasComplianceTest)
            {
                pageSystem.Controls.Add(m_buttonSourceTest);
            }

            // Task
            // ----
            m_buttonViewTask = new TButtonX(m_rm, "ViewTask");
            m_buttonViewTask.Enabled = false;
            m_buttonViewTask.Click += new EventHandler(OnDisplayTaskButtonClick);
            pageTask.Controls.Add(m_buttonViewTask);

            m_buttonDeleteTask = new TButtonX(m_rm, "DeleteTask");
            m_buttonDeleteTask.Enabled = false;
            m_buttonDeleteTask.Click += new EventHandler(OnDeleteTaskButtonClick);
            pageTask.Controls.Add(m_buttonDeleteTask);

            // Code-to-text maps that the TaskType and TaskState columns below use to show
            // translated values.
            FieldList taskType = new FieldList();
            taskType.AddField("100", m_rm.GetString("Translate.TaskType.100"));
            taskType.AddField("200", m_rm.GetString("Translate.TaskType.200"));
            taskType.AddField("300", m_rm.GetString("Translate.TaskType.300"));

            FieldList taskState = new FieldList();
            taskState.AddField("100", m_rm.GetString("Translate.TaskState.100"));
            taskState.AddField("200", m_rm.GetString("Translate.TaskState.200"));
            taskState.AddField("300", m_rm.GetString("Translate.TaskState.300"));
            taskState.AddField("400", m_rm.GetString("Translate.TaskState.400"));
            taskState.AddField("500", m_rm.GetString("Translate.TaskState.500"));

            m_dataListTask = new TDataList();
            m_dataListTask.Preferences = config.getValueLong("TDataList.DetailsCustomerTask", string.Empty);
            // TaskID sorts numerically and StartTime sorts as a date, not as text.
            m_dataListTask.AddColumn(m_rm,      "TaskID",       0, "TaskID", TColumnOrder.Numeric);
            m_dataListTask.AddColumn(m_rm,      "SystemID",    -8);
            m_dataListTask.AddColumn(m_rm,      "Street",     -16);
            m_dataListTask.AddColumn(m_rm,      "City",       -16);
            m_dataListTask.AddColumn(m_rm,      "StartTime",  -15, "StartTime", TColumnOrder.Date, TDateFormat.Medium);
            m_dataListTask.AddColumn(m_rm,      "Description",-20);
            m_dataListTask.AddColumn(m_rm,      "TaskType",   -13, "TaskType", TColumnOrder.Text, taskType);
            m_dataListTask.AddColumn(m_rm,      "TaskState",  -12, "TaskState", TColumnOrder.Text, taskState);
            m_dataListTask.selectionEvent += OnTaskSelectionChanged;
            m_dataListTask.viewEvent      += new EventHandler(OnDisplayTaskButtonClick);
            m_dataListTask.deleteEvent    += new EventHandler(OnDeleteTaskButtonClick);

            // fill data
            // ---------
            m_dataListTask.DataSet = m_database.FillDataSet("SELECT Task.TaskID, Task.SystemID, System.Street, System.City, Task.StartTime, Task.Description, Task.TaskType, Task.TaskState FROM TASK, SYSTEM WHERE Task.SystemID = System.SystemID AND System.CustomerID = '" + m_strActualCustomerID.Replace("'", "''") + "' ORDER BY Task.StartTime");

            pageTask.Controls.Add(m_dataListTask);

            // Lays out all controls once before the Resize subscription. OnResize reads every
            // control without null checks, so this call must stay after all of them are created.
            OnResize(null, null);
            // Deactivate removes this handler with a new delegate, which matches because delegates
            // compare by target and method.
            m_modulPanel.Resize   += new EventHandler(OnResize);
            panel.ResumeLayout();
            m_tabControl.Show();
            m_tabControlData.Show();
            // Focus goes to the system list so keyboard input reaches it first.
            m_dataListSystem.Focus();
            return 0;
        }

        // -----------------------------------------------------------------------------------------
        // 
        private void OnExportSystems(object sender, EventArgs e)
        {
            // Anything other than OK from Init aborts the export before a workbook is created.
            ExcelExporter excelExporter = new ExcelExporter();
            if (excelExporter.Init()!=DialogResult.OK)
            {
                return;
            }

            Workbook workBook = excelExporter.CreateWorkbook();
            // The workbook gets a single worksheet named "obbera", filled with the rows currently
            // visible in the system list.
            workBook.Worksheets.Add("obbera");
            m_dataListSystem.ExportVisibleEntries(workBook, "SystemID", RowExportType.Total);

            excelExporter.SaveWorkbook();
        }

        // -----------------------------------------------------------------------------------------
        //
        public override bool Deactivate()
        {
            // Unhooked first so that a resize during teardown does not reach OnResize while its
            // controls are being disposed.
            m_modulPanel.Resize -= new EventHandler(OnResize);

            Form form = (Form) m_modulPanel.TopLevelControl;
            // Clears the cancel button so that Escape no longer points at a button that is about
            // to be disposed.
            form.CancelButton = null;

            // Preferences are saved while the lists still exist; moving this below the nulling
            // further down would skip the save.
            Config config = new Config(m_database);
            if (m_dataListSystem != null)
            {
                config.setValueLong("TDataList.DetailsCustomerSystem.V2",  m_dataListSystem.Preferences);
            }
            if (m_dataListTask != null)
            {
                config.setValueLong("TDataList.DetailsCustomerTask", m_dataListTask.Preferences);
            }

            if (m_tabControl!= null)
            {
                // Disposing a WinForms control also disposes its child controls, so the pages and
                // the lists on them go with it.
                m_tabControl.Dispose();
            }

            if (m_tabControlData != null)
            {
                m_tabControlData.Dispose();
            }

            // Removes whatever the panel still holds, including the header-only state left by the
            // empty-customer path.
            m_modulPanel.Controls.Clear();
            m_dataListSystem = null;
            m_dataListTask   = null;
            m_tabControl     = null;
            m_tabControlData = null;

            // Buttons are disposed separately; this also covers the source-test button, which is
            // never parented when the compliance test is off.
            if (m_deleteButton != null)
            {
                m_deleteButton.Dispose();
            }
            if (m_searchButton != null)
            {
                m_searchButton.Dispose();
            }
            if (m_changeButton != null)
            {
                m_changeButton.Dispose();
            }
            if (m_buttonExportSystem != null)
            {
                m_buttonExportSystem.Dispose();
            }
            if (m_buttonViewTask != null)
            {
                m_buttonViewTask.Dispose();
            }
            if (m_buttonDeleteTask != null)
            {
                m_buttonDeleteTask.Dispose();
            }
            if (m_buttonShowSystem != null)
            {
                m_buttonShowSystem.Dispose();
            }
            if (m_buttonChangeSystem != null)
            {
                m_buttonChangeSystem.Dispose();
            }
            if (m_buttonDeleteSystem != null)
            {
                m_buttonDeleteSystem.Dispose();
            }
            if (m_buttonNewSystem != null)
            {
                m_buttonNewSystem.Dispose();
            }

            if (m_buttonSourceTest != null)
            {
                m_buttonSourceTest.Dispose();
            }

            m_deleteButton       = null;
            m_searchButton       = null;
            m_changeButton       = null;
            m_buttonViewTask     = null;
            m_buttonDeleteTask   = null;
            m_buttonShowSystem   = null;
            m_buttonChangeSystem = null;
            m_buttonDeleteSystem = null;
            m_buttonNewSystem    = null;
            m_buttonSourceTest   = null;
            // Reports success without condition.
            return true;
        }

        // -----------------------------------------------------------------------------------------
        //
        private void OnResize(object sender, EventArgs e)
        {
            // tab control with details
            // ------------------------
            m_tabControl.Left = 5;
            // The details control sits at (5,10), is as wide as the panel minus 16, and is
            // m_iListViewTop high.
            m_tabControl.Top  = 10;
            m_tabControl.Size = new Size(m_modulPanel.Width - 16, m_iListViewTop);

            // tab control Systems and Tasks
            // -----------------------------
            m_tabControlData.Left   = 5;
            // The data control starts 20 pixels below the details control and fills the rest of
            // the panel minus 10. For example, with an 800x600 panel and m_iListViewTop 260, the
            // details control ends at 270, so the data control gets top 290 and height 300.
            m_tabControlData.Top    = m_tabControl.Bottom+20;
            m_tabControlData.Width  = m_modulPanel.Width - 16;
            m_tabControlData.Height = m_modulPanel.Height - m_tabControlData.Top - 10;

            // list view control
            // -----------------
            m_dataListSystem.Top    = 5;
            m_dataListSystem.Left   = 10;
            m_dataListSystem.Width  = m_tabControlData.Width - 26;
            // Both lists leave 70 pixels at the bottom of the tab for the button row; a tab height
            // of 300 gives a list height of 225.
            m_dataListSystem.Height = m_tabControlData.Height - m_dataListSystem.Top - 70;

            m_dataListTask.Top    = 5;
            m_dataListTask.Left   = 10;
            m_dataListTask.Width  = m_tabControlData.Width - 26;
            m_dataListTask.Height = m_tabControlData.Height - m_dataListTask.Top - 70;

            // list view controls
            // ------------------
            int iPos   = m_tabControlData.Height-60;
            // The six system buttons are stepped by the show button's width plus 15.
            int iWidth = 15 + m_buttonShowSystem.Width;
            m_buttonShowSystem.Location    = new Point( 10,         iPos);
            m_buttonChangeSystem.Location  = new Point(10+iWidth,   iPos);
            m_buttonDeleteSystem.Location  = new Point(10+2*iWidth, iPos);
            m_buttonNewSystem.Location     = new Point(10+3*iWidth, iPos);
            m_buttonExportSystem.Location  = new Point(10+4*iWidth, iPos);
            // Positioned even when the button is not on the page; its width is then widened to 200
            // after the location is set.
            m_buttonSourceTest.Location    = new Point(10+5*iWidth, iPos);
            m_buttonSourceTest.Width       = 200;

            // another list view
            // -----------------
            m_buttonViewTask.Top         = iPos;
            m_buttonViewTask.Left        = 10;
            m_buttonDeleteTask.Top       = m_buttonViewTask.Top;
            // The delete task button follows 15 pixels right of the view button's current right
            // edge.
            m_buttonDeleteTask.Left      = m_buttonViewTask.Right + 15;
        }

        // -----------------------------------------------------------------------------------------
        //
        void OnSelectionChanged(object sender, TDataListSelectionEventArgs e)
        {
            FieldList list = e.FieldList;
            // The SystemID comes from the event arguments, not from the selected items.
            string strSystemID = list.GetField("SystemID");

            // Zero selected rows disable all buttons, one row enables all, and several rows leave
            // only delete and export enabled.
            switch (m_dataListSystem.SelectedItems.Count)
            {
                case 0:
                    m_buttonShowSystem.Enabled   = false;
                    m_buttonChangeSystem.Enabled = false;
                    m_buttonDeleteSystem.Enabled = false;
                    m_buttonSourceTest.Enabled   = false;
                    m_buttonExportSystem.Enabled = false;
                    break;
                case 1:
                    m_buttonShowSystem.Enabled   = true;
                    m_buttonChangeSystem.Enabled = true;
                    m_buttonDeleteSystem.Enabled = true;
                    m_buttonSourceTest.Enabled   = true;
                    m_buttonExportSystem.Enabled = true;
                    break;
                default:
                    m_buttonShowSystem.Enabled   = false;
                    m_buttonChangeSystem.Enabled = false;
                    m_buttonDeleteSystem.Enabled = true;
                    m_buttonSourceTest.Enabled   = false;
                    m_buttonExportSystem.Enabled = true;
                    break;
            }
            // Passes the system ID on to the host after the buttons are updated.
            OnSystemChanged(strSystemID);
        }

        // -----------------------------------------------------------------------------------------
        //
        private void OnViewSystem(object sender, EventArgs e)
        {
            // Only switches modules; the system was already passed on by OnSelectionChanged.
            OnLinkModul(ModulIndex.SearchLocationView);
        }

        // -----------------------------------------------------------------------------------------
        //
        private void OnChangeSystem(object sender, EventArgs e)
        {
            OnLinkModul(ModulIndex.SearchLocationChange);
        }

        // -----------------------------------------------------------------------------------------
        //
        private void OnNewSystem(object sender, EventArgs e)
        {
            OnLinkModul(ModulIndex.SearchLocationNew);
        }

        // -----------------------------------------------------------------------------------------
        //
        private void OnDeleteSystem(object sender, EventArgs e)
        {
            // The count drives both the guard and the deletion loop below.
            int iSelected = m_dataListSystem.SelectedItems.Count;
            if (iSelected == 0)              // nothing selected
            {
                return;
            }
            if (iSelected > 0)
            {
                // Declining the confirmation returns before anything is deleted.
                if (!Error.showQuestion(m_rm,10019))
                {
                    return;
                }
            }
            else
            {
                if (!Error.showQuestion(m_rm,10009))
                {
                    return;
                }
            }
            // Each selected item's Text is used as the system ID to delete.
            HeatingSystem system = new HeatingSystem(m_database);
            for (int i=0;i<iSelected;i++)
            {
                string strSystemID = m_dataListSystem.SelectedItems[i].Text;
                system.Delete(strSystemID);
            }

            // Clears the system selection on the host side, since the deleted rows can no longer
            // be selected.
            OnSystemChanged(string.Empty);

            // update data list view
            // ---------------------
            m_dataListSystem.DataSet = m_database.FillDataSet("SELECT * FROM SYSTEM WHERE CustomerID = '" + m_strActualCustomerID.Replace("'", "''") + "'");
            m_dataListTask.DataSet   = m_database.FillDataSet("SELECT Task.TaskID, Task.SystemID, System.Street, System.City, Task.StartTime, Task.Description, Task.TaskType, Task.TaskState FROM TASK, SYSTEM WHERE Task.SystemID = System.SystemID AND System.CustomerID = '" + m_strActualCustomerID.Replace("'", "''") + "' ORDER BY Task.StartTime");
        }

        // -----------------------------------------------------------------------------------------
        //
        void OnDeleteButtonClick(object sender, EventArgs e)
        {
            // The confirmation text takes the customer name, and its message number depends on the
            // program type.
            if (!Error.showQuestionText(m_rm, m_programType==ProgramType.ServiceReport ? 10006 : 10010, m_strActualCustomerName))			// delete customer {0},
            {
                return;
            }

            DalmeRex.Customer customer = new DalmeRex.Customer(m_database);
            customer.Delete(m_strActualCustomerID);

            // After the delete, the host is told that no customer is selected and is then switched
            // to the customer search module.
            OnCustomerChanged(string.Empty, string.Empty);
            OnLinkModul(ModulIndex.SearchCustomer);
        }

        // -----------------------------------------------------------------------------------------
        //
        void OnSearchButtonClick(object sender, EventArgs e)
        {
            OnLinkModul(ModulIndex.SearchCustomer);
        }

        // -----------------------------------------------------------------------------------------
        //
        void OnChangeButtonClick(object sender, EventArgs e)
        {
            OnLinkModul(ModulIndex.ChangeCustomer);
        }

        // -----------------------------------------------------------------------------------------
        //
        void OnTaskSelectionChanged(object sender, TDataListSelectionEventArgs e)
        {
            FieldList list     = e.FieldList;
            string    strTaskID = list.GetField("TaskID");
            // An empty task ID disables the buttons but leaves m_strActualTaskID at its previous
            // value.
            if (strTaskID.Length > 0)
            {
                m_strActualTaskID = strTaskID;
                m_buttonViewTask.Enabled = true;
                m_buttonDeleteTask.Enabled = true;
            }
            else
            {
                m_buttonViewTask.Enabled = false;
                m_buttonDeleteTask.Enabled = false;
            }
            // The task ID is passed on to the host even when it is empty.
            OnTaskChanged(strTaskID);
        }

        // -----------------------------------------------------------------------------------------
        //
        void OnDisplayTaskButtonClick(object sender, EventArgs e)
        {
            OnLinkModul(ModulIndex.TaskView);
        }

        // -----------------------------------------------------------------------------------------
        //
        void OnDeleteTaskButtonClick(object sender, EventArgs e)
        {
            // Declining returns before the delete.
            if (!Error.showQuestion(m_rm, 10014))
            {
                return;
            }
            // Deletes the row whose TaskID equals the last non-empty ID from
            // OnTaskSelectionChanged.
            m_database.Delete("Task", "TaskID", m_strActualTaskID);

            // update data list view
            // ---------------------
            m_dataListTask.DataSet = m_database.FillDataSet("SELECT Task.TaskID, Task.SystemID, System.Street, System.City, Task.StartTime, Task.Description, Task.TaskType, Task.TaskState FROM TASK, SYSTEM WHERE Task.SystemID = System.SystemID AND System.CustomerID = '" + m_strActualCustomerID.Replace("'", "''") + "' ORDER BY Task.StartTime");
        }

        #endregion


        #region Variables
        // -----------------------------------------------------------------------------------------
        private System.Resources.ResourceManager m_rm;
        private Panel               m_modulPanel              = null;
        private ProgramType               m_programType             = ProgramType.General;
        private Database            m_database                = null;
        /// <summary>
        /// The null initialiser is replaced by an empty string in the constructor, and IsEnabled
        /// relies on that.
        /// </summary>
        private string              m_strActualCustomerID     = null;
        private string              m_strActualCustomerName   = null;
        private string              m_strActualSystemID       = null;
        private TDataList           m_dataListSystem          = null;
        private TDataList           m_dataListTask            = null;
        /// <summary>
        /// Set in Activate from the height of the details content and used by OnResize as the
        /// height of the details tab control.
        /// </summary>
        int                         m_iListViewTop;
        /// <summary>
        /// The details control, which is added to the panel only when there is a folder.
        /// </summary>
        UltraTabControl             m_tabControl              = null;
        /// <summary>
        /// The system/task control, which is always added and fills the panel below the details
        /// control.
        /// </summary>
        UltraTabControl             m_tabControlData          = null;
        private TButtonX            m_buttonShowSystem        = null;
        private TButtonX            m_buttonChangeSystem      = null;
        private TButtonX            m_buttonDeleteSystem      = null;
        private TButtonX            m_buttonNewSystem         = null;
        private TButtonX            m_buttonExportSystem      = null;
        private TButtonX            m_buttonViewTask          = null;
        private TButtonX            m_buttonDeleteTask        = null;
        /// <summary>
        /// Holds the last non-empty task ID selected; the delete task handler acts on it.
        /// </summary>
        private string              m_strActualTaskID         = null;
        private TButtonX            m_deleteButton            = null;
        private TButtonX            m_searchButton            = null;
        private TButtonX            m_changeButton            = null;
        private TButtonEx           m_buttonSourceTest        = null;
        /// <summary>
        /// Set in ShowModul; false switches the name, category, bitmap and header to the system tab
        /// variants.
        /// </summary>
        private bool                m_bHasFolder              = false;

        #endregion
    }
} // namespace Obbera 
