/*
 * Provides a configuration module that builds a tabbed settings screen inside a host panel and
 * writes the edited values back when the user applies them. The host calls ShowModul and
 * AllAvailableModuls first to store the program type and module list, then Activate builds one tab
 * page per setting group for that program type, plus a hidden tab of program checkboxes. Any edit
 * or Dirty event enables the Ready button; SaveData then calls Apply on each page in order and
 * copies the checkbox values onto a Config. Deactivate asks about unsaved changes, removes the
 * controls and unhooks the resize handler.
 */
using System;
using System.Resources;
using System.Collections;
using System.Windows.Forms;

using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Service {
    /// <summary>
    /// Module entry shown in the host's module list; it holds its controls only between Activate
    /// and Deactivate, and its tab page list is rebuilt on each activation.
    /// </summary>
    public class Configure : Interface {
        /// <summary>
        /// Resource source for all localized texts, bitmaps and message ids used by this module and
        /// passed on to every tab page.
        /// </summary>
        readonly ResourceManager m_rm;
        /// <summary>
        /// Stored by ShowModul and read by Activate to choose the tab set, so ShowModul must run
        /// before Activate.
        /// </summary>
        SydaTia.ProgramType   m_programType;
        Panel                    m_modulPanel;
        Database                 m_database;
        Infragistics.Win.UltraWinTabControl.UltraTabControl m_tabControl;
        Infragistics.Win.UltraWinTabControl.UltraTabPageControl m_tabPageProgram;
        TEntryMask               m_entryProgram;
        /// <summary>
        /// Module list handed in by the host; only the initial page tabs use it, so it must be set
        /// before Activate for those program types.
        /// </summary>
        ArrayList                m_arrayModuls;
        /// <summary>
        /// Every page in this list takes part in Init, Dirty tracking and Apply; it is emptied in
        /// Deactivate so a later Activate does not add duplicates.
        /// </summary>
        readonly ArrayList       m_tabPages;
        /// <summary>
        /// Enabled state doubles as the unsaved-changes flag that Deactivate checks.
        /// </summary>
        TButtonX                 m_buttonApply;

        public Configure() {
            m_rm       = new ResourceManager("Obbera.Modul.Service.ModulService", GetType().Assembly);
            m_tabPages = new ArrayList();
        }

        /// <summary>
        /// Always accepts the module and only remembers the program type; the rights and config
        /// arguments are not used here.
        /// </summary>
        public override bool ShowModul(SydaTia.ProgramType programType, UserRights userRights, Config config) {
            m_programType = programType;
            return true;
        }

        public override string GetCategory() {
            return Localize.GetText(m_rm, "CategoryInfo");
        }

        public override string GetName() {
            return Localize.GetText(m_rm, "NameConfig");
        }

        public override int GetIndex() {
            return 19010;
        }

        public override System.Drawing.Bitmap GetSmallBitmap() {
            return (System.Drawing.Bitmap)m_rm.GetObject("Config16");
        }

        public override System.Drawing.Bitmap GetBitmap() {
            return (System.Drawing.Bitmap)m_rm.GetObject("Config32");
        }

        /// <summary>
        /// Keeps a reference to the host's list rather than a copy, so later changes to that list
        /// are seen by pages created afterwards.
        /// </summary>
        public override void AllAvailableModuls(ArrayList arrayModuls) {
            m_arrayModuls = arrayModuls;
        }

        /// <summary>
        /// Builds the whole screen and always returns 0; it relies on ShowModul having set the
        /// program type and on the panel belonging to a Form, which Deactivate later casts.
        /// </summary>
        public override int Activate(Panel panel, Database database) {
            m_database = database;
            Config config = new Config(m_database);
            
            // Layout is suspended while the controls are added and positioned, and resumed only
            // after the first OnResize call.
            panel.SuspendLayout();
            m_modulPanel = panel;

            OnModulHeader(Localize.GetText(m_rm, "NameConfig"));

            m_tabControl = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            // The tab control stays hidden until everything is built and Show is called at the
            // end.
            m_tabControl.Hide();
            m_tabControl.ViewStyle      = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowCompressed;
            m_modulPanel.Controls.Add(m_tabControl);
            
            // Each known program type gets its own ordered tab set, and the tab order follows the
            // order of these Add calls; any other program type falls through to the maintenance
            // tab alone.
            switch (m_programType) {
            case SydaTia.ProgramType.Obbera330:
                m_tabPages.Add(new TabPageInstruments(m_rm, m_database));
                m_tabPages.Add(new TabPageProgConfig(m_rm, m_database, m_programType));
                m_tabPages.Add(new TabPageCustomer(m_rm, m_database, m_programType)); 
                m_tabPages.Add(new TabPageOwner(m_rm, m_database));
                m_tabPages.Add(new TabPageColorScheme(m_rm, m_database));
                m_tabPages.Add(new TabPageAutoUpdate(m_rm, m_database));
                m_tabPages.Add(new TabPageLanguage(m_rm, m_database));
                m_tabPages.Add(new TabPageBackup(m_rm, m_database));
                break;
            case SydaTia.ProgramType.EasyEmission:
                m_tabPages.Add(new TabPageInstrumentsEasyEmission(m_rm, m_database));
                m_tabPages.Add(new TabPageInitialPage(m_rm, m_database, m_arrayModuls, m_programType));
                m_tabPages.Add(new TabPageUnits(m_rm, m_database));
                m_tabPages.Add(new TabPageSystemSpecial(m_rm, m_database));
                m_tabPages.Add(new TabPageProgConfig(m_rm, m_database, m_programType));
                m_tabPages.Add(new TabPageOwner(m_rm, m_database));
                m_tabPages.Add(new TabPageColorScheme(m_rm, m_database));
                m_tabPages.Add(new TabPageAutoUpdate(m_rm, m_database));
                m_tabPages.Add(new TabPageLanguage(m_rm, m_database));
                m_tabPages.Add(new TabPageBackup(m_rm, m_database));
                break;
            case SydaTia.ProgramType.Obbera560:
                m_tabPages.Add(new TabPageInitialPage(m_rm, m_database, m_arrayModuls, m_programType));
                m_tabPages.Add(new TabPageInstrument560(m_rm, m_database));
                m_tabPages.Add(new TabPageUnitRefrigerant(m_rm, m_database));
                m_tabPages.Add(new TabPageCustomer(m_rm, m_database, m_programType)); 
                m_tabPages.Add(new TabPageOwner(m_rm, m_database));
                m_tabPages.Add(new TabPageColorScheme(m_rm, m_database));
                m_tabPages.Add(new TabPageAutoUpdate(m_rm, m_database));
                m_tabPages.Add(new TabPageLanguage(m_rm, m_database));
                m_tabPages.Add(new TabPageBackup(m_rm, m_database));
                break;
            case SydaTia.ProgramType.ObberaCWT:
                m_tabPages.Add(new TabPageOwner(m_rm, m_database));
                m_tabPages.Add(new TabPageCustomer(m_rm, m_database, m_programType));
                m_tabPages.Add(new TabPageLoggerIntervall(m_rm, m_database));
                m_tabPages.Add(new TabPageColorScheme(m_rm, m_database));
                m_tabPages.Add(new TabPageAutoUpdate(m_rm, m_database));
                m_tabPages.Add(new TabPageLanguage(m_rm, m_database));
                m_tabPages.Add(new TabPageBackup(m_rm, m_database));
                break;
            }
            // Added for every program type, so it is always the last regular tab.
            m_tabPages.Add(new TagPageMaintainance(m_rm, m_database));

            // Each page is put into the tab control before its Init is called.
            foreach (TabPageConfigure page in m_tabPages) {
                m_tabControl.Tabs.Add(page);
                page.Init();
            }

            // Extra tab holding program and feature checkboxes; it is only visible when the stored
            // owner email equals a fixed value.
            m_tabPageProgram = Obbera.UI.Controls.UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Secret.Text", String.Empty);
            m_tabPageProgram.Tab.Visible = config.OwnerEmail.Equals("secret@vendor.example");
            m_entryProgram = new TEntryMask();
            m_entryProgram.Location = new System.Drawing.Point(10, 10);
            m_tabPageProgram.Controls.Add(m_entryProgram);

            // The second string on each line is the field key that Fill and Read use to match
            // values to checkboxes, so the keys here must match those in the FieldList below and
            // in SaveData.
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.Obbera330380_Allowed.Text"), "Obbera330380", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.IgnoreObbera330380BoxStatus.Text"), "IgnoreObbera330380", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.Obbera350Maritime.Text"), "Obbera350Maritime", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.Obbera350Fake.Text"), "Obbera350Fake", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.Obbera360.Text"), "Obbera360", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.Obbera560.Text"), "Obbera560", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.Obbera350Bluetooth.Text"), "Obbera350Bluetooth", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.CustomerManagement.Text"), "CustomerManagement", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.ShowOffsetFactor.Text"), "OffsetFactor", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.DemoVersion.Text"), "DemoVersion", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.Heizungscheck.Text"), "Heizungscheck", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.ComplianceTest.Text"), "ComplianceTest", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.ComplianceEmulator.Text"), "ComplianceEmulator", 200, null, false);
            m_entryProgram.AddLineCheckBox(Localize.GetText(m_rm, "Label.CheckMeasurementSignature.Text"), "CheckMeasurementSignature", 200, null, false);

            // Booleans are encoded as "1" or "0" strings, which SaveData decodes by comparing with
            // "1".
            FieldList fieldList = new FieldList();
            fieldList.AddField("Obbera350Maritime", config.IsObbera350Maritime       ? "1" : "0");
            fieldList.AddField("Obbera350Fake",     config.IsObbera350_2010_Fake     ? "1" : "0");
            fieldList.AddField("Obbera330380",      config.IsObbera330_380_Allowed   ? "1" : "0");
            fieldList.AddField("IgnoreObbera330380",config.IgnoreObbera330_380BoxStatus ? "1" : "0");
            fieldList.AddField("Obbera360",         config.IsObbera360               ? "1" : "0");
            fieldList.AddField("Obbera560",         config.IsObbera560               ? "1" : "0");
            fieldList.AddField("CustomerManagement",config.IsCustomerManagement    ? "1" : "0");
            fieldList.AddField("OffsetFactor",     config.ShowOffsetFactor         ? "1" : "0");
            fieldList.AddField("DemoVersion",      config.IsDemo                   ? "1" : "0");
            fieldList.AddField("Heizungscheck",    config.HasHeizungscheck         ? "1" : "0");
            fieldList.AddField("ComplianceTest",   config.HasComplianceTest        ? "1" : "0");
            fieldList.AddField("ComplianceEmulator", config.UseEmulatorComplianceTesting ? "1" : "0");
            fieldList.AddField("CheckMeasurementSignature", config.CheckMeasurementSignature ? "1" : "0");
            fieldList.AddField("Obbera320",         config.IsObbera320               ? "1" : "0");
            m_entryProgram.Fill(fieldList);
            // Hooked after Fill so that any change events raised while loading the stored values
            // do not enable the Ready button.
            m_entryProgram.TextChanged += new EventHandler(OnTextChanged);

            // Test data button placed 20 pixels below the checkbox list on the same tab.
            TButtonX buttonFill = new TButtonX(m_rm, "FillDatabase");
            buttonFill.Left = m_entryProgram.Left;
            buttonFill.Top  = m_entryProgram.Bottom + 20;
            buttonFill.Click += new EventHandler(OnFillDatabase);
            m_tabPageProgram.Controls.Add(buttonFill);

            // Starts disabled and is enabled by the first edit; it must exist before OnResize
            // runs, because the tab control's height is derived from the button's position.
            m_buttonApply = new TButtonX(m_rm, "Ready");
            m_buttonApply.Enabled = false;
            m_buttonApply.Click+=new EventHandler(OnApplyButtonClick);
            m_modulPanel.Controls.Add(m_buttonApply);

            // Every page reports edits through Dirty, which shares the handler of the checkbox
            // list.
            foreach(TabPageConfigure configure in m_tabPages) {
                configure.Dirty += new EventHandler(OnTextChanged);
            }

            m_modulPanel.Controls.Add(m_tabControl);
            
            // Called once directly to set the initial layout, then again whenever the panel is
            // resized.
            OnResize(this, null);
            m_modulPanel.Resize += new EventHandler(OnResize);

            panel.ResumeLayout();

            m_tabControl.Show();
            return 0;
        }

        /// <summary>
        /// Returns false to keep the module open; with unsaved changes, Yes saves first, No
        /// discards, and Cancel or any other answer stays here.
        /// </summary>
        public override bool Deactivate() {
            if (m_buttonApply.Enabled) {
                switch(Obbera.UI.Errors.Error.showYesNoCancel(m_rm, 19000)) {
                case DialogResult.No:
                    break;
                case DialogResult.Yes:
                    // A failed save shows a message and keeps the module open; SaveData has
                    // already selected the failing tab.
                    if (SaveData() == false) {
                        Obbera.UI.Errors.Error.showInfo(m_rm, 19004);
                        return false;
                    }
                    break;
                case DialogResult.Cancel:
                default:
                    return false;
                }
            }

            // A new delegate with the same target and method compares equal, so this removes the
            // handler added in Activate.
            m_modulPanel.Resize -= new EventHandler(OnResize);

            // Clears the form's Accept and Cancel buttons so no button from this screen is left as
            // the default key target.
            Form form = (Form)m_modulPanel.TopLevelControl;
            form.AcceptButton = null;
            form.CancelButton = null;

            // Drops the page list and the panel's controls so the next Activate starts from an
            // empty panel.
            m_tabPages.Clear();
            m_entryProgram.Clear();
            m_modulPanel.Controls.Clear();
            if (m_buttonApply != null) {
                m_buttonApply.Dispose();
            }
            m_buttonApply = null;
            m_entryProgram = null;
            m_tabPageProgram = null;
            m_tabControl = null;
            return true;
        }

        /// <summary>
        /// Pins the Ready button to the bottom left and fills the rest with the tab control. For
        /// example, with a 800x600 panel and a 23-pixel-high button, the button top is
        /// 600-23-10=567, the tab width is 800-24=776 and its height is 567-10-10=547.
        /// </summary>
        private void OnResize(object sender, EventArgs e) {
            m_buttonApply.Left = 10;
            m_buttonApply.Top = m_modulPanel.Height - m_buttonApply.Height - 10;
            m_tabControl.Left = 10;
            m_tabControl.Top = 10;
            m_tabControl.Width = m_modulPanel.Width - 24;
            m_tabControl.Height = m_buttonApply.Top - m_tabControl.Top - 10;
        }

        /// <summary>
        /// Saves, disables Ready so no unsaved changes are reported, and switches to the start
        /// module; on failure it stays on this screen with the button still enabled.
        /// </summary>
        private void OnApplyButtonClick(object sender, EventArgs e) {
            if (SaveData() == false) {
                return;
            }
            m_buttonApply.Enabled = false;
            OnLinkModul(ModulIndex.Start);
        }

        /// <summary>
        /// Applies pages in list order and stops at the first failure, selecting that tab and
        /// returning false; pages before it have already applied their changes and later pages are
        /// not applied at all.
        /// </summary>
        private bool SaveData() {
            bool restartRequired = false;
            foreach (TabPageConfigure page in m_tabPages) { 
                switch (page.Apply()) { 
                case ApplyResult.Failed:
                    m_tabControl.SelectedTab = page;
                    return false;
                // The restart notice is only collected here and shown once at the end, and only if
                // no page failed.
                case ApplyResult.RestartRequired:
                    restartRequired = true;
                    break;
                }
            }

            // A fresh Config on the current database receives the checkbox values; each property
            // is set from whether its field reads back as "1".
            Config config = new Config(m_database);

            FieldList fieldList = new FieldList();
            m_entryProgram.Read(fieldList);
            config.IsCustomerManagement     = fieldList.GetField("CustomerManagement").Equals("1");
            config.IsObbera350Maritime       = fieldList.GetField("Obbera350Maritime").Equals("1");
            config.IsObbera350_2010_Fake     = fieldList.GetField("Obbera350Fake").Equals("1");
            config.IsObbera360               = fieldList.GetField("Obbera360").Equals("1");
            config.IsObbera330_380_Allowed   = fieldList.GetField("Obbera330380").Equals("1");
            config.IsObbera560               = fieldList.GetField("Obbera560").Equals("1");
            config.IsDemo                   = fieldList.GetField("DemoVersion").Equals("1");
            config.HasHeizungscheck         = fieldList.GetField("Heizungscheck").Equals("1");
            config.HasComplianceTest        = fieldList.GetField("ComplianceTest").Equals("1");
            config.UseEmulatorComplianceTesting = fieldList.GetField("ComplianceEmulator").Equals("1");
            config.ShowOffsetFactor         = fieldList.GetField("OffsetFactor").Equals("1");
            config.IgnoreObbera330_380BoxStatus = fieldList.GetField("IgnoreObbera330380").Equals("1");
            config.CheckMeasurementSignature = fieldList.GetField("CheckMeasurementSignature").Equals("1");

            // Shown once even when several pages ask for a restart.
            if (restartRequired) {
                Obbera.UI.Errors.Error.showInfo(m_rm, 19006);
            }

            return true;
        }

        /// <summary>
        /// Shared by the checkbox list and every page's Dirty event; it only enables Ready and
        /// never disables it.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e) {
            m_buttonApply.Enabled = true;
        }

        /// <summary>
        /// Inserts 10 test customers, each with 10 heating systems, 100 systems in all; the field
        /// values are built from the loop indices.
        /// </summary>
        private void OnFillDatabase(object sender, EventArgs e) {
            DalmeRex.Customer customer = new DalmeRex.Customer(m_database);
            DalmeRex.HeatingSystem heatingSystem = new DalmeRex.HeatingSystem(m_database);
            for (int index1 = 0; index1 < 10; index1++) {
                FieldList fieldList = new FieldList();
                // PadRight fills the index with trailing zeros to four characters, so index 0
                // gives "0000" and index 3 gives "3000".
                String customerID = index1.ToString().PadRight(4,'0');
                fieldList.AddField("CustomerID",    customerID);
                fieldList.AddField("CustomerIDShown", customerID);
                fieldList.AddField("LastName",      "Customer.LastName."  + customerID);
                fieldList.AddField("FirstName",     "Customer.FirstName." + customerID);
                fieldList.AddField("AddName",       "Customer.AddName"    + customerID);
                fieldList.AddField("Street",        "Customer.Street"     + customerID);
                fieldList.AddField("ZIPCode",       "CZIPC"               + customerID);
                fieldList.AddField("City",          "Customer.City"       + customerID);
                fieldList.AddField("PostBox",       "Customer.PostBox"    + customerID);
                fieldList.AddField("PBZIPCode",     "Customer.PBZIPCode"  + customerID);
                fieldList.AddField("PBCity",        "Customer.PBCity"     + customerID);
                fieldList.AddField("Region",        "Customer.Region"     + customerID);
                fieldList.AddField("Country",       "Customer.Country"    + customerID);
                fieldList.AddField("Phone",         "Customer.Phone"      + customerID);
                fieldList.AddField("Fax",           "Customer.Fax"        + customerID);
                fieldList.AddField("Mobile",        "Customer.Mobile"     + customerID);
                fieldList.AddField("Email",         "Customer.Email@"     + customerID + ".de");
                fieldList.AddField("Special01",     "Customer.Special01"  + customerID);
                fieldList.AddField("Special02",     "Customer.Special02"  + customerID);
                fieldList.AddField("Special03",     "Customer.Special03"  + customerID);
                fieldList.AddField("Remark",        "Customer.Remark"     + customerID);
                // Inserted with the current program type; the systems below point to it through
                // the same CustomerID.
                customer.Insert(m_programType, fieldList);
            
                String customerIDint = fieldList.GetField("CustomerID");
                // System ids join the customer id and the padded system index, e.g. customer 3 and
                // system 2 give "3000-2000".
                for (int index2 = 0; index2 < 10; index2++) {
                    FieldList fieldList1 = new FieldList();
                    fieldList1.AddField("CustomerID",            customerIDint);
                    fieldList1.AddField("SystemID",              customerID + "-" + index2.ToString().PadRight(4,'0'));
                    fieldList1.AddField("SystemIDShown",         customerID + "-" + index2.ToString().PadRight(4,'0'));
                    fieldList1.AddField("Identifier",            "LOCATION" + index2.ToString());
                    // Float ToString uses the current culture, so 920 gives "920".
                    fieldList1.AddField("AbsPressure",           (920f).ToString());
                    fieldList1.AddField("Street",                "System.Street"        + index1.ToString());
                    fieldList1.AddField("City",                  "System.City"          + index1.ToString());
                    fieldList1.AddField("ZIPCode",               "SZIPC"                + index1.ToString());
                    fieldList1.AddField("Region",                "System.Region"        + index1.ToString());
                    fieldList1.AddField("Country",               "System.Country"       + index1.ToString());
                    fieldList1.AddField("ContactPerson",         "System.ContactPerson" + index1.ToString());
                    fieldList1.AddField("Phone",                 "System.Phone"         + index1.ToString());
                    fieldList1.AddField("Mobile",                "System.Mobile"        + index1.ToString());
                    fieldList1.AddField("Fax",                   "System.Fax"           + index1.ToString());
                    fieldList1.AddField("Email",                 "System.Email@"        + index1.ToString() + ".de");
                    // Both year fields take the current calendar year at the moment of the click.
                    String year = DateTime.Now.Year.ToString();
                    fieldList1.AddField("BoilerYear",            year);
                    fieldList1.AddField("FurnaceYear",           year);
                    fieldList1.AddField("MaintenanceInterval",   "12");
                    fieldList1.AddField("PitotFactor",           "0.01");
                    // Format F2 gives two decimals in the current culture, e.g. index 2 gives
                    // "2.00".
                    fieldList1.AddField("OffsetFactor",          index2.ToString("F2"));
                    fieldList1.AddField("CrossSectionType",      "2");
                    // Most of the numeric fields below are simply the system index 0 to 9, so each
                    // customer's ten systems get values 0 through 9.
                    fieldList1.AddField("CrossDimA",             index2.ToString());
                    fieldList1.AddField("CrossDimB",             index2.ToString());
                    fieldList1.AddField("TempAmbAir",            index2.ToString());
                    fieldList1.AddField("HumAmbAir",             index2.ToString());
                    fieldList1.AddField("DewpAmbAir",            index2.ToString());
                    fieldList1.AddField("Altitude",              "0");
                    fieldList1.AddField("Refrigerant",           index2.ToString());
                    fieldList1.AddField("FillUpRefrigerant",     index2.ToString());
                    fieldList1.AddField("FillupOil",             index2.ToString());
                    fieldList1.AddField("MaxPressLow",           index2.ToString());
                    fieldList1.AddField("MaxPressHigh",          index2.ToString());
                    fieldList1.AddField("FurnacePowerText",      index2.ToString());
                    fieldList1.AddField("FurnacePowerUnit",      index2.ToString());
                    heatingSystem.Insert(fieldList1);
                }
            }
        }
    }
}
