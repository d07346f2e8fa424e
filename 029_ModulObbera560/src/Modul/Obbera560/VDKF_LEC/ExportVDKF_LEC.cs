/*
 * Adds an export of customer, system and refrigerant-stock records to semicolon-separated text
 * files as a pluggable module. ShowModul decides whether the host lists the module, the Get
 * methods supply its label, order and icon, and Activate builds the panel controls and restores
 * the three target paths from the database config. The user ticks sections and picks paths with
 * save dialogs. OnButtonExport then runs one writer per ticked section, and each writer queries
 * its table and writes one quoted line per row. Deactivate must run after Activate, because it
 * saves the paths back to the config and tears the controls down.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Globalization;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using ModulInterface = Obbera.Modul;

namespace Obbera.Modul.Obbera560
{
    using HeatingSystem = DalmeRex.HeatingSystem;
    /// <summary>
    /// Custom modul exporting data in VDKF_LEC format
    /// </summary>
    public class ExportVDKF_LEC : Interface
    {
        /// <summary>
        /// Shared by every localized text, the module bitmap, the button captions and the error and
        /// info dialogs.
        /// </summary>
        private ResourceManager m_rm;

        // Stored Parameter from ShowModul
        private ProgramType m_programType;

        // Stored Parameter from Activate
        private Database m_database;
        /// <summary>
        /// Set in Activate and used by OnResize, Deactivate and as owner of every message box, so
        /// none of those may run before Activate.
        /// </summary>
        private Panel m_modulPanel;

        // Controls
        private TCheckBox m_checkCustomer;
        /// <summary>
        /// The check boxes choose which of the three files are written, and each one gates its own
        /// text box and browse button.
        /// </summary>
        private TCheckBox m_checkLocation;
        private TCheckBox m_checkRefrigerant;
        private TextBox m_textCustomer;
        private TextBox m_textLocation;
        private TextBox m_textRefrigerant;
        private TButtonX m_buttonCustomer;
        private TButtonX m_buttonLocation;
        private TButtonX m_buttonRefrigerant;
        private TButtonX m_buttonExport;

        /// <summary>
        /// Constructor
        /// </summary>
        public ExportVDKF_LEC()
        {
            // Localization
            m_rm = new ResourceManager("Obbera.Modul.Obbera560.ModulObbera560", this.GetType().Assembly);
        }

        /// <summary>
        /// Checks whether the modul is visible, returns false otherwise
        /// </summary>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // Show Modul ?
            if ((userRights & UserRights.Write) == 0)
                return false;

            // Stored Parameter
            m_programType = programType;

            // Only for Complete Version
            if (m_programType != ProgramType.Industrie)
                return false;

            // Only for German Version
            if (CultureInfo.CurrentCulture.LCID != 1031)
                return false;

            // Reached only when the user has write rights, the program type is Industrie and the
            // culture matches.
            return true;
        }

        /// <summary>
        /// This method is called upon startup
        /// when this modul is loaded
        /// </summary>
        public override string GetCategory()
        {
            // Category
            return Localize.GetText(m_rm, "CategoryRefrigerant");
        }

        /// <summary>
        /// This method is called upon startup
        /// when this modul is loaded
        /// </summary>
        public override string GetName()
        {
            // The name of this modul
            return Localize.GetText(m_rm, "NameExportVDKFLEC");
        }

        /// <summary>
        /// This method is called upon startup
        /// when this modul is loaded
        /// </summary>
        public override int GetIndex()
        {
            // Index for sorting
            return 9100;
        }

        /// <summary>
        /// This method is called upon startup when
        /// this modul is loaded
        /// </summary>
        public override Bitmap GetBitmap()
        {
            // Bitmap with 32*32 pixels
            return (Bitmap)m_rm.GetObject("VDKFLEC32");
        }

        /// <summary>
        /// Activates this modul
        /// </summary>
        public override int Activate(Panel panel, Database database)
        {
            // Stored Params
            m_database = database;

            // Draw this modul only once
            panel.SuspendLayout();

            // Stored Parameter
            m_modulPanel = panel;

            // Draw Header
            OnModulHeader(Localize.GetText(m_rm, "HeaderVDKFLEC"));

            // Customer

            m_checkCustomer = new TCheckBox();
            // The check boxes are stacked downward, and each Top is the previous box's Bottom plus
            // 14 pixels.
            m_checkCustomer.Left = 10;
            m_checkCustomer.Top = 10;
            m_checkCustomer.Width = 180;
            m_checkCustomer.Text = Localize.GetText(m_rm, "Check.Customer.Text");
            m_modulPanel.Controls.Add(m_checkCustomer);

            // Location

            m_checkLocation = new TCheckBox();
            m_checkLocation.Left = 10;
            m_checkLocation.Top = m_checkCustomer.Bottom + 14;
            m_checkLocation.Width = 180;
            m_checkLocation.Text = Localize.GetText(m_rm, "Check.Location.Text");
            m_modulPanel.Controls.Add(m_checkLocation);

            // Refrigerant

            m_checkRefrigerant = new TCheckBox();
            m_checkRefrigerant.Left = 10;
            m_checkRefrigerant.Top = m_checkLocation.Bottom + 14;
            m_checkRefrigerant.Width = 180;
            m_checkRefrigerant.Text = Localize.GetText(m_rm, "Check.Refrigerant.Text");
            m_modulPanel.Controls.Add(m_checkRefrigerant);

            // estimate left pos of text boxes

            int left = m_checkCustomer.Right;

            // The text box column starts at the largest Right of the three check boxes. With all
            // three at Left 10 and Width 180, each Right is 190, so left becomes 200 after the
            // 10-pixel gap below.
            if (m_checkLocation.Right > left)
                left = m_checkLocation.Right;

            if (m_checkRefrigerant.Right > left)
                left = m_checkRefrigerant.Right;

            left += 10;

            // Each text box shares the Top of its check box so the rows line up, and its width is
            // set later in OnResize.
            m_textCustomer = new TTextBox();
            m_textCustomer.Left = left;
            m_textCustomer.Top = m_checkCustomer.Top;
            m_modulPanel.Controls.Add(m_textCustomer);

            m_textLocation = new TTextBox();
            m_textLocation.Left = left;
            m_textLocation.Top = m_checkLocation.Top;
            m_modulPanel.Controls.Add(m_textLocation);

            m_textRefrigerant = new TTextBox();
            m_textRefrigerant.Left = left;
            m_textRefrigerant.Top = m_checkRefrigerant.Top;
            m_modulPanel.Controls.Add(m_textRefrigerant);

            // Only Top is set here, because the Left of every browse button depends on the panel
            // width and is computed in OnResize.
            m_buttonCustomer = new TButtonX(m_rm, "Search");
            m_buttonCustomer.Click += new EventHandler(OnButtonBrowseCustomer);
            m_buttonCustomer.Top = m_checkCustomer.Top;
            m_modulPanel.Controls.Add(m_buttonCustomer);

            m_buttonLocation = new TButtonX(m_rm, "Search");
            m_buttonLocation.Top = m_checkLocation.Top;
            m_buttonLocation.Click += new EventHandler(OnButtonBrowseLocation);
            m_modulPanel.Controls.Add(m_buttonLocation);

            m_buttonRefrigerant = new TButtonX(m_rm, "Search");
            m_buttonRefrigerant.Top = m_checkRefrigerant.Top;
            m_buttonRefrigerant.Click += new EventHandler(OnButtonBrowseRefrigerant);
            m_modulPanel.Controls.Add(m_buttonRefrigerant);

            // The export button gets its whole position from OnResize, at the bottom of the panel.
            m_buttonExport = new TButtonX(m_rm, "Export");
            m_buttonExport.Click += new EventHandler(OnButtonExport);
            m_modulPanel.Controls.Add(m_buttonExport);

            // These handlers are attached only after every button and text box exists, because
            // OnCheckedChanged writes to all of them. Attaching them before the Checked
            // assignments below lets any change of state there update the enabled flags.
            m_checkCustomer.CheckedChanged += new EventHandler(OnCheckedChanged);
            m_checkLocation.CheckedChanged += new EventHandler(OnCheckedChanged);
            m_checkRefrigerant.CheckedChanged += new EventHandler(OnCheckedChanged);

            m_checkCustomer.Checked = true;
            m_checkLocation.Checked = true;
            m_checkRefrigerant.Checked = true;

            // Get Initial Values
            Config config = new Config(m_database);
            // Restores the paths saved by Deactivate under the same keys, and passes an empty
            // string as the fallback argument.
            m_textCustomer.Text = config.getValue("VDKFLEC.Customer", string.Empty);
            m_textLocation.Text = config.getValue("VDKFLEC.Location", string.Empty);
            m_textRefrigerant.Text = config.getValue("VDKFLEC.Refrigerant", string.Empty);

            // Calculate control positions
            OnResize(this, null);

            // Force Redraw
            m_modulPanel.Refresh();

            // Catch Resize Events
            m_modulPanel.Resize += new EventHandler(OnResize);

            // Return value for the host, and it is always 0 here.
            return 0;
        }

        /// <summary>
        /// Deactivates this modul
        /// </summary>
        public override bool Deactivate()
        {
            // No longer Topform after Deactivate
            Form form = (Form)m_modulPanel.TopLevelControl;
            // The cast assumes the panel's top-level control is a Form.
            form.AcceptButton = null;

            // Catch Resize Events
            m_modulPanel.Resize -= OnResize;

            // Store Parameters
            Config config = new Config(m_database);
            // Writes the paths under the keys read in Activate, so the next activation shows the
            // same files.
            config.setValue("VDKFLEC.Customer", m_textCustomer.Text);
            config.setValue("VDKFLEC.Location", m_textLocation.Text);
            config.setValue("VDKFLEC.Refrigerant", m_textRefrigerant.Text);

            // Remove all Controls
            m_modulPanel.Controls.Clear();

            // Dispose Controls
            m_buttonExport.Dispose();
            // Controls.Clear above has already detached the controls from the panel. Only the four
            // buttons are disposed here, while the check box fields are just set to null.
            m_buttonCustomer.Dispose();
            m_buttonLocation.Dispose();
            m_buttonRefrigerant.Dispose();
            m_buttonExport = null;
            m_buttonCustomer = null;
            m_buttonLocation = null;
            m_buttonRefrigerant = null;
            m_checkCustomer = null;
            m_checkLocation = null;
            m_checkRefrigerant = null;

            // allowed to close ?
            return true;
        }

        /// <summary>
        /// Calculate control positions
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            // The export button is pinned 10 pixels from the left edge and 45 pixels above the
            // panel's bottom edge.
            m_buttonExport.Left = 10;
            m_buttonExport.Top = m_modulPanel.Height - 45;

            // The browse buttons sit 16 pixels from the right edge. For example, with a panel
            // width of 600 and a button width of 80, Left is 600 - 80 - 16 = 504.
            m_buttonCustomer.Left = m_modulPanel.Width - m_buttonCustomer.Width - 16;
            m_buttonLocation.Left = m_modulPanel.Width - m_buttonLocation.Width - 16;
            m_buttonRefrigerant.Left = m_modulPanel.Width - m_buttonRefrigerant.Width - 16;

            // Textbox

            m_textCustomer.Width = m_buttonCustomer.Left - m_textCustomer.Left - 30;
            // All three text boxes take the customer box's width, which ends 30 pixels before its
            // browse button. Continuing the example with text Left 200, the width is 504 - 200 -
            // 30 = 274.
            m_textLocation.Width = m_textCustomer.Width;
            m_textRefrigerant.Width = m_textCustomer.Width;    
        }

        /// <summary>
        /// Export Data
        /// </summary>
        private void OnButtonExport(object sender, EventArgs e)
        {
            // Each ticked section writes its own file on its own. A failing section shows its own
            // error and the remaining sections still run.
            if (m_checkCustomer.Checked)
                WriteCustomerData(m_textCustomer.Text);

            if (m_checkLocation.Checked)
                WriteLocationData(m_textLocation.Text);

            // The info message after this always appears, even when a writer has already shown an
            // error.
            if (m_checkRefrigerant.Checked)
                WriteRefrigerantsData(m_textRefrigerant.Text);

            // show result
            Error.showInfo(m_modulPanel, m_rm, 24018);
        }

        /// <summary>
        /// Write Customer Data using VDKF_LEC format
        /// </summary>
        private void WriteCustomerData(string strFile)
        {
            // Any exception from the query, an empty or invalid path, a missing column or the
            // write is caught here and reported as message 24019. StreamWriter(string) replaces an
            // existing file, and lines written before a failure stay in it.
            try
            {
                // Query
                FieldList elements = new FieldList();
                // The columns read below (CustomerID, Street, ZIPCode and so on) must exist in the
                // returned table, because the DataRow indexer throws for an unknown column name.
                elements.AddField("LastName", string.Empty);
                DataSet ds = m_database.FillDataSet("Customer", elements, false, false);

                // Rows
                DataTable data = ds.Tables[0];

                // Create file
                using (StreamWriter sw = new StreamWriter(strFile))
                {
                    // Rows
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        // Row
                        DataRow row = data.Rows[i];

                        // Create Line
                        string line = "\"" + row["CustomerID"] + "\";";                 // KDNR
                        // Each field is wrapped in double quotes and followed by a semicolon. A
                        // DBNull value concatenates as an empty string, so a null column becomes
                        // "" in the file.
                        line += "\"" + row["LastName"] + "\";";                         // Customername
                        line += "\"" + row["Street"] + "\";";                           // Steet
                        // The country column always holds the constant "D", whatever the
                        // customer's address.
                        line += "\"D\";";                                               // Country
                        line += "\"" + row["ZIPCode"] + "\";";                          // ZIP Code
                        line += "\"" + row["City"] + "\";";                             // City
                        // Empty quoted fields keep the column positions of the format even where
                        // no source data is mapped.
                        line += "\"" + "\";";                                           // Additional Line 1
                        line += "\"" + row["Phone"] + "\";";                            // Phone
                        line += "\"" + row["Fax"] + "\";";                              // Fax
                        line += "\"" + row["Email"] + "\";";                            // Email
                        // LastName is written a second time, here as the contact person.
                        line += "\"" + row["LastName"] + "\";";                         // Contact Person
                        line += "\"" + row["AddName"] + "\";";                          // Additional Contact
                        line += "\"" + "\";";                                           // Institution
                        // The fourteenth and last field has no trailing semicolon. A full line
                        // looks like "17";"Name";"Street 1";"D";"12345";"City";"";...;"".
                        line += "\"" + "\"";                                            // Appartment

                        // write line
                        sw.WriteLine(line);
                    }
                }
            }
            catch
            {
                // Error during export
                Error.showError(m_modulPanel, m_rm, 24019);
            }
        }

        /// <summary>
        /// Write Location Data using VDKF_LEC format
        /// </summary>
        private void WriteLocationData(string strFile)
        {
            try
            {
                // Query
                FieldList elements = new FieldList();
                // An empty FieldList is passed for the System table, and each returned row becomes
                // one line.
                DataSet ds = m_database.FillDataSet("System", elements, false, false);

                // Rows
                DataTable data = ds.Tables[0];

                using (StreamWriter sw = new StreamWriter(strFile))
                {
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        DataRow row = data.Rows[i];
                        // SystemID and CustomerID come first, so this file can be joined to the
                        // customer file through the CustomerID column.
                        string line = "\"" + row["SystemID"] + "\";";              // Anlagen-ID
                        line += "\"" + row["CustomerID"] + "\";";                   // KDNR
                        // Identifier fills both the object and the appliance column.
                        line += "\"" + row["Identifier"] + "\";";                  // Object
                        line += "\"" + row["Identifier"] + "\";";                  // Appliance
                        line += "\"" + row["BoilerManufacturer"] + "\";";          // Manufacturer
                        line += "\"" + row["BoilerType"] + "\";";                  // Type
                        line += "\"" + row["BoilerYear"] + "\";";                  // Year of Manufacturer
                        line += "\"" + "\";";                                      // Institution
                        line += "\"" + "\";";                                      // Land
                        line += "\"" + "\";";                                      // PLZ
                        line += "\"" + "\";";                                      // Ort
                        line += "\"" + "\";";                                      // Anschrift
                        line += "\"" + "\";";                                      // Phone
                        // These two unlabeled fields are written empty but keep later columns in
                        // place.
                        line += "\"" + "\";";
                        line += "\"" + "\";";
                        // Refrigerant, fill amount and oil amount are copied through the default
                        // string conversion of the stored value.
                        line += "\"" + row["Refrigerant"] + "\";";                 // Kaeltemittel
                        line += "\"" + row["FillUpRefrigerant"] + "\";";           // Fuellmenge Kaeltemittel
                        line += "\"" + "\";";                                      // Kaeltemittel 2
                        line += "\"" + row["FillUpOil"] + "\";";                   // Fuellmenge Oel
                        line += "\"" + "\";";                                      // Oelsorte
                        line += "\"" + "\";";                                      // MKW in Ppm
                        // MaxPressHigh is written as MOPD and MaxPressLow as MOPS.
                        line += "\"" + row["MaxPressHigh"] + "\";";                // MOPD
                        line += "\"" + row["MaxPressLow"] + "\";";                 // MOPS
                        line += "\"" + "\";";                                      // T1
                        line += "\"" + "\";";                                      // T2
                        line += "\"" + "\";";                                      // T3
                        line += "\"" + "\";";                                      // T4
                        line += "\"" + "\";";                                      // T5
                        line += "\"" + row["Remark"] + "\";";                      // Remark
                        line += "\"" + row["TelltaleNumber"] + "\";";              // Ref-Shield Tag
                        // The last of the 31 fields, written without a trailing semicolon.
                        line += "\"" + "\"";

                        sw.WriteLine(line);
                    }
                }
            }
            catch
            {
                // Error during export
                Error.showError(m_modulPanel, m_rm, 24019);
            }
        }

        /// <summary>
        /// Write Refrigerants using VDKF_LEC format
        /// </summary>
        private void WriteRefrigerantsData(string strFile)
        {
            try
            {
                // Query
                FieldList elements = new FieldList();
                // Each stock movement row becomes one line, and the customer is looked up through
                // its system, not read from this table.
                DataSet ds = m_database.FillDataSet("RefrigerantStock", elements, false, false);

                // Rows
                DataTable data = ds.Tables[0];

                using (StreamWriter sw = new StreamWriter(strFile))
                {
                    // One HeatingSystem instance is created per export and reused for every row's
                    // lookup.
                    HeatingSystem heatingsystem = new HeatingSystem(m_database);
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        DataRow row = data.Rows[i];

                        // heating system with info about customer
                        string systemId = row["SystemID"].ToString();
                        string customerId = string.Empty;
                        // An empty SystemID, which includes DBNull because it converts to an empty
                        // string, skips the lookup and leaves the customer column empty.
                        if (systemId.Length > 0)
                        {
                            FieldList details = heatingsystem.GetSystemDetails(systemId, false);
                            // The customer number comes from the system details, so a movement is
                            // tied to the customer who owns the system.
                            customerId = details.GetField("CustomerID");
                        }

                        // Zeitstempel
                        DateTime executed = (DateTime)row["ExecutionDate"];

                        // ExecutionDate is cast directly to DateTime before this point, so a
                        // DBNull date throws. The catch then aborts the rest of this file, and the
                        // lines already written stay in it.
                        string line = "\"" + systemId + "\";";
                        line += "\"" + customerId + "\";";
                        line += "\"" + row["Refrigerant"] + "\";";
                        // Amount is converted with the current culture, so its decimal separator
                        // follows the culture that ShowModul requires.
                        line += "\"" + row["Amount"].ToString() + "\";";           // Quantitiy
                        line += "\"" + "\";";                                      // Recovery Device
                        line += "\"" + "\";";                                      // Institution
                        line += "\"" + "\";";                                      // Employee
                        line += "\"" + "\";";                                      // Execution Purpose
                        line += "\"" + "\";";                                      // Condition
                        // The date has a fixed day.month.year form, so 5 March 2020 becomes
                        // 05.03.2020, independent of the culture.
                        line += "\"" + executed.ToString("dd.MM.yyyy") + "\";";    // Date of Execution
                        // The worker's short name is the eleventh and last field, with no trailing
                        // semicolon.
                        line += "\"" + row["ShortName"] + "\"";                    // Worker

                        sw.WriteLine(line);
                    }
                }
            }
            catch
            {
                // Error during export
                Error.showError(m_modulPanel, m_rm, 24019);
            }
        }

        /// <summary>
        /// Change interactivity of controls
        /// </summary>
        private void OnCheckedChanged(object sender, EventArgs e)
        {
            // The chained assignment gives each row's browse button and text box the checked state
            // of its box.
            m_buttonCustomer.Enabled = m_textCustomer.Enabled = m_checkCustomer.Checked;
            m_buttonLocation.Enabled = m_textLocation.Enabled = m_checkLocation.Checked;
            m_buttonRefrigerant.Enabled = m_textRefrigerant.Enabled = m_checkRefrigerant.Checked;
            // Export is enabled only while at least one section is ticked, so a click always
            // writes at least one file.
            m_buttonExport.Enabled = m_checkCustomer.Checked || m_checkLocation.Checked || m_checkRefrigerant.Checked;
        }

        /// <summary>
        /// Fileopen
        /// </summary>
        private void OnButtonBrowseCustomer(object sender, EventArgs e)
        {
            // Show Dialog
            SaveFileDialog fileOpen = new SaveFileDialog();
            // A save dialog is used because the export creates the file. AddExtension appends the
            // filter's extension when the typed name has none.
            fileOpen.AddExtension = true;
            fileOpen.CheckPathExists = true;
            fileOpen.ValidateNames = true;
            fileOpen.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The dialog opens prefilled with the current path, in the user's Personal folder.
            fileOpen.FileName = m_textCustomer.Text;
            fileOpen.Filter = Localize.GetText(m_rm, "TxtFile") + "(*.txt) | *.txt";
            // Cancelling leaves the text box unchanged.
            if (fileOpen.ShowDialog() != DialogResult.OK)
                return;

            // show filename
            m_textCustomer.Text = fileOpen.FileName;
        }

        /// <summary>
        /// Fileopen
        /// </summary>
        private void OnButtonBrowseLocation(object sender, EventArgs e)
        {
            // Show Dialog
            SaveFileDialog fileOpen = new SaveFileDialog();
            // Same dialog setup as the customer browse, bound to the location text box.
            fileOpen.AddExtension = true;
            fileOpen.CheckPathExists = true;
            fileOpen.ValidateNames = true;
            fileOpen.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            fileOpen.FileName = m_textLocation.Text;
            fileOpen.Filter = Localize.GetText(m_rm, "TxtFile") + "(*.txt) | *.txt";
            if (fileOpen.ShowDialog() != DialogResult.OK)
                return;

            // show filename
            m_textLocation.Text = fileOpen.FileName;
        }

        /// <summary>
        /// Fileopen
        /// </summary>
        private void OnButtonBrowseRefrigerant(object sender, EventArgs e)
        {
            // Show Dialog
            SaveFileDialog fileOpen = new SaveFileDialog();
            // Same dialog setup as the customer browse, bound to the refrigerant text box.
            fileOpen.AddExtension = true;
            fileOpen.CheckPathExists = true;
            fileOpen.ValidateNames = true;
            fileOpen.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            fileOpen.FileName = m_textRefrigerant.Text;
            fileOpen.Filter = Localize.GetText(m_rm, "TxtFile") + "(*.txt) | *.txt";
            if (fileOpen.ShowDialog() != DialogResult.OK)
                return;

            // show filename
            m_textRefrigerant.Text = fileOpen.FileName;
        }
    }
}
