/*
 * Builds a dialog with four tab pages of entry masks (location, installation, boiler, furnace) for
 * one heating system, prefilled from the field list passed in. The constructor adds every line to
 * every mask, sizes the tab control from the largest mask, then fills the values. When OK is
 * clicked, OnButtonOK checks the masks in tab order and reads all four into one new FieldList. It
 * drops the display-only LastName and refuses a SystemID that HeatingSystem reports as already
 * used. The caller then takes the data through GetHeatingSystemData, which puts back the
 * CustomerID captured at construction and removes the read-only copy CustomerIDShown.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.PDA
{
    using HeatingSystem = DalmeRex.HeatingSystem;
    /// <summary>
    /// Form for editing new heating system
    /// </summary>
    class ChangeHeatingSystemDialog : Form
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
        /// Tab control
        /// </summary>
        private UltraTabControl m_tabControl;

        /// <summary>
        /// Page 1 of tabcontrol
        /// </summary>
        private UltraTabPageControl m_tabPageLocation;

        /// <summary>
        /// Page 2 of tabcontrol
        /// </summary>
        private UltraTabPageControl m_tabPageBoiler;

        /// <summary>
        /// Page 3 of tabcontrol
        /// </summary>
        private UltraTabPageControl m_tabPageFurnace;

        /// <summary>
        /// Page 4 of tabcontrol
        /// </summary>
        private UltraTabPageControl m_tabPageInstallation;

        /// <summary>
        /// Entry mask for location data
        /// </summary>
        private TEntryMask m_entryLocation;

        /// <summary>
        /// Entry mask for installation data
        /// </summary>
        private TEntryMask m_entryInstallation;

        /// <summary>
        /// Entry mask for boiler data
        /// </summary>
        private TEntryMask m_entryBoiler;

        /// <summary>
        /// Enty mask for furnace data
        /// </summary>
        private TEntryMask m_entryFurnace;

        /// <summary>
        /// Infromation of new HeatingSystem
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
        /// Data from Customer table
        /// </summary>
        private string m_strCustomerID;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="database">Database</param>
        /// <param name="fieldsHeatingSystem">Empty for new, set for edit</param>
        public ChangeHeatingSystemDialog(Database database, FieldList fieldsHeatingSystem)
        {
            // Extra vertical offset above the tab control, so the tab control starts at 10 + 25 =
            // 35 pixels.
            int top = 25;

            // Paired with ResumeLayout at the end of the constructor, so the many control
            // additions and size changes are laid out once instead of after each step.
            SuspendLayout();

            // Set toolbar style
            UltraToolbarsManager ultraToolbarsManager = new UltraToolbarsManager();
            ultraToolbarsManager.Office2007UICompatibility = true;
            ultraToolbarsManager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedSizable;
            // The manager is docked in this form only to give it the Office 2007 rounded frame; it
            // is kept in no field.
            ultraToolbarsManager.DockWithinContainer = this;

            // fieldsHeatingSystem must not be null, or this call throws. The CustomerID is kept
            // apart because the mask holds only the read-only CustomerIDShown, and
            // GetHeatingSystemData writes this value back.
            m_strCustomerID = fieldsHeatingSystem.GetField("CustomerID");
            // Until OK passes, this empty list is what GetHeatingSystemData returns, plus the
            // CustomerID it adds.
            m_fieldsResult = new FieldList();
            m_database = database;
            // Every label, combo entry, icon and info text in this dialog is looked up through
            // this manager in the assembly of this class.
            m_rm = new ResourceManager("Obbera.Modul.PDA.ModulPDA", GetType().Assembly);

            // Form
            Icon = (System.Drawing.Icon)m_rm.GetObject("ObberaIcon");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Location = new System.Drawing.Point(0, 0);
            StartPosition = FormStartPosition.CenterParent;
            Text = Localize.GetText(m_rm, "Header.ChangeHeatingSystem.Text");
            BackColor = UIDefaults.BackColor;

            // Tab control
            m_tabControl = new UltraTabControl();
            m_tabControl.ViewStyle = ViewStyle.Office2007;
            m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.MultiRowAutoSize;
            m_tabControl.Left = 10;
            m_tabControl.Width = 300;
            // Width and height 300 are provisional; the real size is set from the masks' bounds
            // once all lines exist.
            m_tabControl.Top = 10 + top;
            m_tabControl.Height = 300;
            Controls.Add(m_tabControl);

            // The settings are used here only to pick the input filter for SystemID.
            Config config = new Config(m_database);

            // Location
            {
                m_tabPageLocation = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Location.Text", string.Empty);

                m_entryLocation = new TEntryMask();
                m_entryLocation.Left = 10;
                m_entryLocation.Top = 10;
                m_tabPageLocation.Controls.Add(m_entryLocation);

                TEntryMaskFilter filter;
                // Numeric system IDs accept integers only; otherwise letters, digits and spaces
                // are allowed.
                if (config.IsSystemIDNumeric) filter = TEntryMaskFilter.Integer; else filter = TEntryMaskFilter.AlphaNumSpace;

                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.CustomerID.Text"), "CustomerIDShown", 200, 20, TEntryMaskFilter.ReadOnly, false);
                // LastName is shown read-only here; OnButtonOK removes it from the result, so it
                // is never part of the heating system data.
                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.LastName.Text"), "LastName", 200, 64, TEntryMaskFilter.ReadOnly, false);
                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.SystemID.Text"), "SystemID", 200, 20, filter, true);
                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.Identifier.Text"), "Identifier", 200, 255);
                // The check box is given the names of the address and contact fields that are
                // added on the lines below.
                m_entryLocation.AddLineCheckBox(Localize.GetText(m_rm, "Label.OwnerAddress.Text"), "OwnerAddress", 200, new string[] { "Street", "ZIPCode", "City", "ContactPerson", "Phone", "Mobile", "Fax", "EMail" }, true);
                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.Street.Text"), "Street", 200, 64);
                {
                    // Both branches add the same ZIPCode (width 50) and City (width 150) fields;
                    // only their order and the label key differ.
                    if (Address.IsZIPBeforeCity())
                    {
                        m_entryLocation.AddLineText2(Localize.GetText(m_rm, "Label.ZIPCity.Text"), "ZIPCode", 50, 10, TEntryMaskFilter.None, false, "City", 150, 64, TEntryMaskFilter.None, false);
                    }
                    else
                    {
                        m_entryLocation.AddLineText2(Localize.GetText(m_rm, "Label.CityZIP.Text"), "City", 150, 64, TEntryMaskFilter.None, false, "ZIPCode", 50, 10, TEntryMaskFilter.None, false);
                    }
                }
                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.ContactPerson.Text"), "ContactPerson", 200, 64);
                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.Phone.Text"), "Phone", 200, 64, TEntryMaskFilter.Phone, false);
                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.Mobile.Text"), "Mobile", 200, 64, TEntryMaskFilter.Phone, false);
                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.Fax.Text"), "Fax", 200, 64, TEntryMaskFilter.Phone, false);
                m_entryLocation.AddLineText(Localize.GetText(m_rm, "Label.EMail.Text"), "EMail", 200, 64, TEntryMaskFilter.EMail, false);
                m_entryLocation.AddLineMulti(Localize.GetText(m_rm, "Label.Remark.Text"), "Remark", 200, 255, 60);
            }
            {
                // Installation data

                m_tabPageInstallation = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Installation.Text", string.Empty);
                m_entryInstallation = new TEntryMask();
                m_entryInstallation.Left = 10;
                m_entryInstallation.Top = 10;
                m_tabPageInstallation.Controls.Add(m_entryInstallation);

                // These localized texts are the choices offered by the FurnaceFuel combo, in this
                // order.
                string[] astrHeatingSystems = new string[] { 
					Localize.GetText(m_rm, "Fuel.BrownCoal"),
					Localize.GetText(m_rm, "Fuel.HardCoal"),
					Localize.GetText(m_rm, "Fuel.CokeOvenGas"),
					Localize.GetText(m_rm, "Fuel.TownGas"),
					Localize.GetText(m_rm, "Fuel.TestGas"),
					Localize.GetText(m_rm, "Fuel.HeatingOil1"),
					Localize.GetText(m_rm, "Fuel.HeatingOil2"),
					Localize.GetText(m_rm, "Fuel.NaturalGasL"),
					Localize.GetText(m_rm, "Fuel.NaturalGasH"),
					Localize.GetText(m_rm, "Fuel.Diesel"),
					Localize.GetText(m_rm, "Fuel.ButaneGas"),
					Localize.GetText(m_rm, "Fuel.PropaneGas"),
					Localize.GetText(m_rm, "Fuel.Wood"),
					Localize.GetText(m_rm, "Fuel.Pellets") };
                // Choices for the PipeVolume combo, kept in the order written here.
                string[] astrPipelineVolumes = new string[] { 
					Localize.GetText(m_rm, "PipelineVolume.100L"), 
					Localize.GetText(m_rm, "PipelineVolume.200L"), 
					Localize.GetText(m_rm, "PipelineVolume.300L"), 
					Localize.GetText(m_rm, "PipelineVolume.400L"), 
					Localize.GetText(m_rm, "PipelineVolume.500L"), 
					Localize.GetText(m_rm, "PipelineVolume.50L"), 
					Localize.GetText(m_rm, "PipelineVolume.Above500L") };
                string[] astrPipelineTypes = new string[] { 
					Localize.GetText(m_rm, "PipelineType.Anschluss"), 
					Localize.GetText(m_rm, "PipelineType.Steig"), 
					Localize.GetText(m_rm, "PipelineType.Verbrauch"), 
					Localize.GetText(m_rm, "PipelineType.Verteil") };

                m_entryInstallation.AddLineText(Localize.GetText(m_rm, "Label.TelltaleNumber.Text"), "TelltaleNumber", 200, 255);
                m_entryInstallation.AddLineText(Localize.GetText(m_rm, "Label.FactoryNumber.Text"), "FactoryNumber", 200, 255);
                m_entryInstallation.AddLineCombo(Localize.GetText(m_rm, "Label.FurnaceFuel.Text"), "FurnaceFuel", 200, 255, astrHeatingSystems, true);
                m_entryInstallation.AddLineText(Localize.GetText(m_rm, "Label.NozzleSize.Text"), "NozzleSize", 200, 255);
                m_entryInstallation.AddLineText(Localize.GetText(m_rm, "Label.SprayAngle.Text"), "SprayAngle", 200, 255);
                m_entryInstallation.AddLineText(Localize.GetText(m_rm, "Label.OilPressure.Text"), "OilPressure", 200, 255);
                m_entryInstallation.AddLineCombo(Localize.GetText(m_rm, "Label.PipeType.Text"), "PipeType", 200, 255, astrPipelineTypes, true);
                m_entryInstallation.AddLineCombo(Localize.GetText(m_rm, "Label.PipeVolume.Text"), "PipeVolume", 200, 255, astrPipelineVolumes, true);
                m_entryInstallation.AddLineText(Localize.GetText(m_rm, "Label.OperatingPressure.Text"), "OperatingPressure", 200, 255);

            }
            {
                // Boiler


                m_tabPageBoiler = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Boiler.Text", string.Empty);
                m_entryBoiler = new TEntryMask();
                m_entryBoiler.Left = 10;
                m_entryBoiler.Top = 10;
                m_tabPageBoiler.Controls.Add(m_entryBoiler);

                m_entryBoiler.AddLineText(Localize.GetText(m_rm, "Label.BoilerManufacturer.Text"), "BoilerManufacturer", 200, 255);
                m_entryBoiler.AddLineText(Localize.GetText(m_rm, "Label.BoilerType.Text"), "BoilerType", 200, 255);
                m_entryBoiler.AddLineText(Localize.GetText(m_rm, "Label.BoilerPower.Text"), "BoilerPower", 200, 64, TEntryMaskFilter.Float, false);
                // The year spinner is limited to 1900 through 2100.
                m_entryBoiler.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.BoilerYear.Text"), "BoilerYear", 200, 1900, 2100);



            }
            {
                // Furnace
                m_tabPageFurnace = UTTabPage.AddPage(m_rm, m_tabControl, "Tab.Furnace.Text", string.Empty);
                m_entryFurnace = new TEntryMask();
                m_entryFurnace.Left = 10;
                m_entryFurnace.Top = 10;
                m_tabPageFurnace.Controls.Add(m_entryFurnace);

                m_entryFurnace.AddLineText(Localize.GetText(m_rm, "Label.FurnaceManufacturer.Text"), "FurnaceManufacturer", 200, 255);
                m_entryFurnace.AddLineText(Localize.GetText(m_rm, "Label.FurnaceType.Text"), "FurnaceType", 200, 255);
                m_entryFurnace.AddLineText(Localize.GetText(m_rm, "Label.FurnacePower.Text"), "FurnacePower", 200, 64, TEntryMaskFilter.Float, false);
                m_entryFurnace.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.FurnaceYear.Text"), "FurnaceYear", 200, 1900, 2100);
                m_entryFurnace.AddLineText(Localize.GetText(m_rm, "Label.FurnaceSerialNumber.Text"), "FurnaceSerialNumber", 200, 255);
                m_entryFurnace.AddLineText(Localize.GetText(m_rm, "Label.FurnaceOrderNumber.Text"), "FurnaceOrderNumber", 200, 255);
            }

            // Starting at 300 means the tab area never gets smaller than its provisional size.
            // Each mask's right and bottom edge can only raise these values, so the largest over
            // all four pages wins.
            int right = 300;
            int bottom = 300;

            if (m_entryLocation.Right > right) right = m_entryLocation.Right;
            if (m_entryInstallation.Right > right) right = m_entryInstallation.Right;
            if (m_entryBoiler.Right > right) right = m_entryBoiler.Right;
            if (m_entryFurnace.Right > right) right = m_entryFurnace.Right;

            if (m_entryLocation.Bottom > bottom) bottom = m_entryLocation.Bottom;
            if (m_entryInstallation.Bottom > bottom) bottom = m_entryInstallation.Bottom;
            if (m_entryBoiler.Bottom > bottom) bottom = m_entryBoiler.Bottom;
            if (m_entryFurnace.Bottom > bottom) bottom = m_entryFurnace.Bottom;

            // Fill in data after size was calculated
            m_entryLocation.Fill(fieldsHeatingSystem);
            m_entryInstallation.Fill(fieldsHeatingSystem);
            m_entryBoiler.Fill(fieldsHeatingSystem);
            m_entryFurnace.Fill(fieldsHeatingSystem);

            // The margins are added to the largest edge: for example, right 340 and bottom 300
            // give a tab control 360 wide and 330 high.
            m_tabControl.Width = right + 20;
            m_tabControl.Height = bottom + 30;

            // Info box
            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText(m_rm, "Info.NewHeatingSystem.Text");
            m_infoBox.Left = m_tabControl.Left;
            // The info box sits 15 pixels under the resized tab control and takes its width, so it
            // follows any change in the masks.
            m_infoBox.Top = m_tabControl.Bottom + 15;
            m_infoBox.Width = m_tabControl.Width;
            m_infoBox.Height = 60;
            Controls.Add(m_infoBox);

            // Button save
            m_buttonOK = new TButtonX(m_rm, "OK");
            m_buttonOK.Left = 10;
            // Each control is placed relative to the one above it, so moving the tab control
            // shifts the info box, the button and the form size together.
            m_buttonOK.Top = m_infoBox.Bottom + 25;
            m_buttonOK.Click += new EventHandler(OnButtonOK);
            Controls.Add(m_buttonOK);

            // The form size comes from the button's bottom and the tab control's right edge, not
            // from fixed numbers.
            Height = m_buttonOK.Bottom + 40;
            Width = m_tabControl.Right + 20;

            // Enter in the form triggers OnButtonOK, with the same checks as a click.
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
            // Check if the input was entered correctly
            if (!m_entryLocation.Check()) return;
            // The masks are checked in tab order, and the first failure returns at once. Later
            // masks are then not checked, and the dialog stays open.
            if (!m_entryInstallation.Check()) return;
            if (!m_entryBoiler.Check()) return;
            if (!m_entryFurnace.Check()) return;

            // A new list for each attempt keeps values from an earlier rejected click out of the
            // result.
            m_fieldsResult = new FieldList();
            m_entryLocation.Read(m_fieldsResult);
            m_entryInstallation.Read(m_fieldsResult);
            m_entryBoiler.Read(m_fieldsResult);
            m_entryFurnace.Read(m_fieldsResult);

            // Removed because it came only from the read-only display line.
            m_fieldsResult.RemoveField("LastName");


            // Check data which needs to be unique.
            {
                // The uniqueness check runs on every OK, for new and edited records alike, using
                // whatever SystemID the mask now holds.
                string systemID = m_fieldsResult.GetField("SystemID");

                HeatingSystem system = new HeatingSystem(m_database);
                if (system.IsSystemIDUsed(systemID))
                {
                    // After the message the handler returns without setting DialogResult, so the
                    // dialog stays open for correction.
                    Error.showInfo(m_rm, ErrorNum.SystemIDExists);
                    return;
                }

            }

            // Setting DialogResult to OK before closing tells the caller that GetHeatingSystemData
            // now holds checked data.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Metho to access the entered heating systems data
        /// </summary>
        /// <returns></returns>
        public FieldList GetHeatingSystemData()
        {
            // Puts back the CustomerID from the list given at construction. It also removes the
            // display copy read from the location mask, so only the real key is returned.
            m_fieldsResult.SetField("CustomerID", m_strCustomerID);
            m_fieldsResult.RemoveField("CustomerIDShown");
            return m_fieldsResult;
        }
    }
}
