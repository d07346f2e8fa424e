/*
 * Shows the logger programmes stored in the PC configuration next to the programmes found on a
 * connected 350 instrument, and lets the user write one PC programme into the checked device slots
 * or change the active programme on a box. Activate builds two group boxes, each holding a data
 * list bound to a string-only DataSet, opens the device and starts a UI timer; Deactivate waits
 * for pending device work, stops the timer, saves the list preferences and disposes the controls.
 * Each timer tick either connects, synchronizes the time, detects a marine setup, stores fuel
 * names and queues ReadProgrammesThread on the thread pool, or, once programmes are read, only
 * polls IsAlive. The worker fills the device table and hands the result back to the UI thread
 * through Invoke and ReadProgrammesReadyMethod. The flag m_bInTimer is shared by the timer, the
 * worker, OnActivate and Deactivate so that only one device operation runs at a time, and
 * m_bLocationsRead decides which of the two timer phases runs.
 */
#region Using directives

using System;
using DeviceType = ElnoRex.DeviceType;
using System.Resources;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.Globalization;
using System.Drawing.Printing;
using System.Drawing;

using Obbera;
using SydaTia;
using DalmeRex;
using Obbera.UI;
using Obbera.UI.Forms;
using Obbera.UI.Errors;
using ElnoRex.Obbera350;
using BrateVan;
using Obbera.UI.Controls;

using Infragistics.Win.Misc;
using Infragistics.Documents.Excel;

#endregion

namespace Obbera.Modul.Obbera350
{
    /// <summary>
    /// Load the logger programme of a Obbera 350
    /// </summary>
    public class LoadLoggerProgramme350 : Interface
    {
        #region Private variables

        // The dilution column
        const int iColDuilution = 11;

        // CANID
        const int iColCanID = 1;

        // The programme number
        const int iColProgNumber = 2;

        // Is the programme selected?
        const int iColActive = 4;

        // The Resourcemanager is responsible to localize the dialogue
        private ResourceManager m_rm;

        // The measure panel on the right side
        private Panel m_modulPanel = null;

        // The database with all measurements
        private DalmeRex.Database m_database = null;

        // The selected program type
        private ProgramType m_programType;

        // Groupbox for the PC data
        private UltraGroupBox m_groupPC = null;

        // Groupbox for the device data
        private UltraGroupBox m_groupDevice = null;

        // The list with the PC programmes
        private Obbera.UI.Controls.TDataList m_dataListPC = null;

        // The dataset with the programmes
        private DataSet m_dataPC = null;

        // The dataset with the devices
        private DataSet m_dataDevice = null;

        // The list of connected devices and programmes
        private Obbera.UI.Controls.TDataList m_dataListDevice = null;

        // Information box for disconnected instrument
        private Obbera.UI.Controls.TInfoBox m_infoBox = null;
        
        // Connected device
        private ElnoRex.Obbera350.Obbera350 m_device = null;

        // Is something changing? If yes then usage of the device must be inhibited
        private bool m_bInTimer = false;

        // Timer for searching the device
        private System.Windows.Forms.Timer m_timer;

        // Transmit button
        private Obbera.UI.Controls.TButtonX m_buttonTransmit = null;
        
        // Select all button
        private Obbera.UI.Controls.TButtonX m_buttonSelectAll = null;
        
        // Deselect all button
        private Obbera.UI.Controls.TButtonX m_buttonDeselectAll = null;

        // Activate button
        private Obbera.UI.Controls.TButtonX m_buttonActivate = null;

        // The programmes on the connected device are read.
        private bool m_bLocationsRead = false;

        // We have a marine flue gas combustion analyzer
        private bool m_bIsMaritime = false;

        /// <summary>
        /// Signature of the completion callback: the string carries an error text, or is empty when
        /// the read succeeded, which is how ReadProgrammesReadyMethod tells the two outcomes apart.
        /// </summary>
        delegate void ReadProgrammesReady(string strInfoText);

        /// <summary>
        /// ReadProgrammes callback
        /// </summary>
        private ReadProgrammesReady m_ReadProgrammes = null;

        #endregion

        #region Construction

        /// <summary>
        /// The default constructor
        /// </summary>
        public LoadLoggerProgramme350()
        {
            // Every localized text, the module bitmap and the button captions created with m_rm
            // are looked up in this resource set of the module's own assembly.
            m_rm = new ResourceManager("Obbera.Modul.Obbera350.ModulObbera350", GetType().Assembly);
            
            // No device work is pending at construction, so the first timer tick after Activate is
            // free to use the device.
            m_bInTimer = false;

            // False sends the first timer tick into the connect-and-read branch instead of the
            // IsAlive poll.
            m_bLocationsRead = false;

            // The delegate is created once so that the pool thread can pass it to Control.Invoke
            // and have the list updated on the UI thread.
            m_ReadProgrammes = new ReadProgrammesReady(ReadProgrammesReadyMethod);
        }

        #endregion

        #region Methods of Interface

        /// <summary>
        /// Is the modul active in the specified situation?
        /// </summary>
        /// <param name="programType">The program type.</param>
        /// <param name="userRights">The current user rights.</param>
        /// <param name="config">The current configuration.</param>
        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // Users without the CHANGE_PARAMETER bit never see this module, and the program type
            // is not stored for them.
            if ((userRights & UserRights.CHANGE_PARAMETER) == 0)
            {
                return false;
            }

            // Store program type
            m_programType = programType;

            // The program type has already been stored at this point even when false is returned;
            // only the simple-measurement type shows the module.
            if (m_programType != ProgramType.PROGRAM_SIMPLE_MEASUREMENT)
            {
                return false;
            }

            // The configuration must also mark the installation as a 350 setup; all three checks
            // have to pass for the module to appear.
            if (!config.IsObbera350)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Return the category of this modul.
        /// </summary>
        public override string GetCategory()
        {
            // Category and name texts come from the resource set loaded in the constructor, so
            // they follow the current localization.
            return Localize.GetText(m_rm, "CategoryObbera350");
        }

        /// <summary>
        /// Return the name of this modul.
        /// </summary>
        public override string GetName()
        {
            return Localize.GetText(m_rm, "NameLoadLoggerProgramme");
        }

        /// <summary>
        /// Return the index of this modul in the menu.
        /// </summary>
        public override int GetIndex()
        {
            // The enum value fixes where this module appears in the menu.
            return (int)ModulIndex.MODUL_INDEX_LOAD_LOGGER_PROGRAMME350;
        }

        /// <summary>
        /// Return a bitmap of this modul.
        /// </summary>
        public override Bitmap GetBitmap()
        {
            // The resource object is cast directly to Bitmap.
            return ((System.Drawing.Bitmap)(m_rm.GetObject("Obbera350Logger")));
        }

        /// <summary>
        /// Activate the modul
        /// </summary>
        /// <param name="panel">The drawing area for the modul.</param>
        /// <param name="database">The current measurement database.</param>
        public override int Activate(Panel panel, DalmeRex.Database database)
        {
            // Each activation starts from scratch: the device programmes must be read again and
            // the marine state is only re-detected on the next successful connect.
            m_bLocationsRead = false;
            m_bIsMaritime = false;

            // Every Config instance created later in this class, in Deactivate, OpenDevice,
            // FillDataPC and SaveFuelNames, is built from this database.
            m_database = database;

            // Layout stays suspended while all controls are created and placed, and is resumed at
            // the end of this method.
            panel.SuspendLayout();

            // Remember the modul area
            m_modulPanel = panel;

            // Add a header to show that the modul has been activated.
            OnModulHeader(Localize.GetText(m_rm, "HeaderLoadLoggerProgramme"));

            // Create all controls
            m_groupPC = new UltraGroupBox();
            m_groupPC.ViewStyle = GroupBoxViewStyle.Office2007;
            m_groupPC.Text = Localize.GetText(m_rm, "Tab.LoggerPC.Text");
            // The group stays hidden until all its children exist; both group boxes are shown
            // together near the end of Activate.
            m_groupPC.Hide();
            m_modulPanel.Controls.Add(m_groupPC);

            // This config supplies the stored fuel names, the list preferences and, through
            // FillDataPC, the PC programmes.
            DalmeRex.Config config = new DalmeRex.Config(m_database);

            // Create the list for the dilution
            FieldList fieldsDilution = new FieldList();
            // In the Dilution column the stored value 255 is displayed as the localized Auto
            // label.
            fieldsDilution.AddField("255", Localize.GetText(m_rm, "Label.Auto.Text"));

            // Create the list for yes no
            FieldList fieldsYesNo = new FieldList();
            // Flag columns hold "0" or "1"; this list turns them into localized No and Yes texts,
            // and ReadProgrammesReadyMethod later compares the displayed Active text with that Yes
            // label to set the check marks.
            fieldsYesNo.AddField("0", Localize.GetText(m_rm, "Label.No.Text"));
            fieldsYesNo.AddField("1", Localize.GetText(m_rm, "Label.Yes.Text"));

            // Create the list for the fuel
            FieldList fieldsFuel = new FieldList();
            // The fuel names are stored as one '$'-separated string, written by SaveFuelNames
            // during a connect, so a fresh installation shows no names until a device has been
            // connected once.
            string strFuels = config.getValueMachine("Fuels.Obbera350", string.Empty);
            string[] strArray = strFuels.Split('$');

            // Splitting an empty string yields one empty element, so this length check keeps the
            // fuel list empty instead of adding a single blank entry.
            if (strFuels.Length > 0)
            {
                for (int i = 0; i < strArray.Length; i++)
                {
                    // The array index becomes the fuel code: "A$B$C" gives the keys "0", "1" and
                    // "2" for A, B and C, which are the codes the Fuel column of the PC table
                    // holds.
                    fieldsFuel.AddField(i.ToString(), strArray[i]);
                }
            }

            // Create the datalist 
            m_dataListPC = new Obbera.UI.Controls.TDataList();
            // The list preferences are read from this key and written back under the same key in
            // Deactivate.
            m_dataListPC.Preferences = config.getValueLong("TDataList.LoadLoggerProgramme350PC", string.Empty);
            // No check boxes and single selection: exactly one PC programme is chosen as the
            // source for OnTransmit.
            m_dataListPC.CheckBoxes = false;
            m_dataListPC.MultiSelect = false;
            // The order of AddColumn calls gives the subitem indices: ProgName 0, Start 1,
            // StartCondition 2, StartTime 3, Stop 4, StopCondition 5, StopTime 6, Counts 7,
            // MeasCycle 8, Gastime 9, FreshAir 10, Dilution 11, which is why iColDuilution is 11.
            m_dataListPC.AddColumn(m_rm, "ProgName", -15, "ProgName", TColumnOrder.TEXT_COLUMN);
            m_dataListPC.AddColumn(m_rm, "Start", 0, "Start", TColumnOrder.LIST_COLUMN);
            m_dataListPC.AddColumn(m_rm, "StartCondition", -15, "StartCondition", TColumnOrder.TEXT_COLUMN);
            m_dataListPC.AddColumn(m_rm, "StartTime", -15, "StartTime", TColumnOrder.DATE_COLUMN);
            m_dataListPC.AddColumn(m_rm, "Stop", 0, "Start", TColumnOrder.LIST_COLUMN);
            m_dataListPC.AddColumn(m_rm, "StopCondition", -15, "StopCondition", TColumnOrder.TEXT_COLUMN);
            m_dataListPC.AddColumn(m_rm, "StopTime", -15, "StopTime", TColumnOrder.DATE_COLUMN);
            m_dataListPC.AddColumn(m_rm, "Counts", -15, "Counts", TColumnOrder.LIST_COLUMN);
            m_dataListPC.AddColumn(m_rm, "MeasCycle", -15, "MeasCycle", TColumnOrder.LIST_COLUMN);
            m_dataListPC.AddColumn(m_rm, "Gastime", -15, "Gastime", TColumnOrder.LIST_COLUMN);
            m_dataListPC.AddColumn(m_rm, "FreshAir", -15, "FreshAir", TColumnOrder.LIST_COLUMN);
            m_dataListPC.AddColumn(m_rm, "Dilution", -15, "Dilution", TColumnOrder.LIST_COLUMN, fieldsDilution);
            m_dataListPC.AddColumn(m_rm, "MeanValue", -15, "MeanValue", TColumnOrder.TEXT_COLUMN, fieldsYesNo);
            m_dataListPC.AddColumn(m_rm, "Pellistor", -15, "Pellistor", TColumnOrder.TEXT_COLUMN, fieldsYesNo);
            m_dataListPC.AddColumn(m_rm, "Fuel", -15, "Fuel", TColumnOrder.TEXT_COLUMN, fieldsFuel);
 
            m_groupPC.Controls.Add(m_dataListPC);

            // Every PC value is held as a string under the same column names the list uses;
            // OnTransmit reads this table by the selected list index, relying on rows and list
            // items having the same order.
            m_dataPC = new DataSet("DataSetPC");
            DataTable dataTablePC = new DataTable("Read");
            dataTablePC.Columns.Add("ProgName", typeof(string));
            dataTablePC.Columns.Add("Start", typeof(string));
            dataTablePC.Columns.Add("StartCondition", typeof(string));
            dataTablePC.Columns.Add("StartTime", typeof(string));
            dataTablePC.Columns.Add("Stop", typeof(string));
            dataTablePC.Columns.Add("StopCondition", typeof(string));
            dataTablePC.Columns.Add("StopTime", typeof(string));
            dataTablePC.Columns.Add("Counts", typeof(string));
            dataTablePC.Columns.Add("MeasCycle", typeof(string));
            dataTablePC.Columns.Add("Gastime", typeof(string));
            dataTablePC.Columns.Add("FreshAir", typeof(string));
            dataTablePC.Columns.Add("Dilution", typeof(string));
            dataTablePC.Columns.Add("MeanValue", typeof(string));
            dataTablePC.Columns.Add("Pellistor", typeof(string));
            dataTablePC.Columns.Add("Fuel", typeof(string));
            m_dataPC.Tables.Add(dataTablePC);

            // Find all the programmes in the PC database
            FillDataPC(dataTablePC);
         
             // Set the dataset in the datalist
            m_dataListPC.DataSet = m_dataPC;

            // Transmit starts disabled and is enabled by SelectedIndexChanged only when one row is
            // selected in each list.
            m_buttonTransmit = new TButtonX(m_rm, @"Transmit");
            m_buttonTransmit.Enabled = false;
            m_buttonTransmit.Click += new System.EventHandler(OnTransmit);
            m_groupPC.Controls.Add(m_buttonTransmit);

            // The device group sits below the PC group and holds the device list, its buttons and
            // the info box.
            m_groupDevice = new UltraGroupBox();
            m_groupDevice.ViewStyle = GroupBoxViewStyle.Office2007;
            m_groupDevice.Text = Localize.GetText(m_rm, "Tab.LoggerDevice.Text");
            m_groupDevice.Hide();
            m_modulPanel.Controls.Add(m_groupDevice);

            // The keys are the names produced by mb.DeviceType.ToString() in ReadProgrammesThread
            // and map them to localized labels.
            FieldList fieldsDeviceType = new FieldList();
            fieldsDeviceType.AddField("T350_BT", Localize.GetText(m_rm, "Device.T350_BT"));
            fieldsDeviceType.AddField("T350S_BT", Localize.GetText(m_rm, "Device.T350S_BT"));
            fieldsDeviceType.AddField("T350_M", Localize.GetText(m_rm, "Device.T350_M"));
            fieldsDeviceType.AddField("T350_S", Localize.GetText(m_rm, "Device.T350_S"));
            fieldsDeviceType.AddField("T350_XL", Localize.GetText(m_rm, "Device.T350_XL"));
            fieldsDeviceType.AddField("T350_MAR", Localize.GetText(m_rm, "Device.T350_MAR"));
            fieldsDeviceType.AddField("T454_MB", Localize.GetText(m_rm, "Device.T454_MB"));
            fieldsDeviceType.AddField("ANALOG", Localize.GetText(m_rm, "Device.ANALOG"));
            fieldsDeviceType.AddField("POWER", Localize.GetText(m_rm, "Device.POWER"));

            m_dataListDevice = new Obbera.UI.Controls.TDataList();
            m_dataListDevice.Preferences = config.getValueLong("TDataList.LoadLoggerProgramme350Device", string.Empty);
            // Check boxes mark the device slots that OnTransmit and OnActivate act on; the
            // selection is separate and only feeds the Transmit enable rule.
            m_dataListDevice.CheckBoxes = true;
            m_dataListDevice.MultiSelect = false;
            // The device list stays hidden until a read succeeds; until then the info box occupies
            // the same bounds.
            m_dataListDevice.Hide();
            // Both lists share one handler because the Transmit rule needs a selection in each of
            // them.
            m_dataListPC.SelectedIndexChanged += new EventHandler(SelectedIndexChanged);
            m_dataListDevice.SelectedIndexChanged += new EventHandler(SelectedIndexChanged);
            // Subitem order: Selected 0, CANID 1, ProgNumber 2, ProgName 3, Active 4, which
            // matches iColCanID, iColProgNumber and iColActive.
            m_dataListDevice.AddColumn(m_rm, "Selected", -12, "Selected", TColumnOrder.LIST_COLUMN);
            m_dataListDevice.AddColumn(m_rm, "CANID", -12, "CANID", TColumnOrder.LIST_COLUMN);
            m_dataListDevice.AddColumn(m_rm, "ProgNumber", -12, "ProgNumber", TColumnOrder.LIST_COLUMN);
            m_dataListDevice.AddColumn(m_rm, "ProgNameDevice", -12, "ProgName", TColumnOrder.TEXT_COLUMN);
            m_dataListDevice.AddColumn(m_rm, "Active", -12, "Active", TColumnOrder.TEXT_COLUMN, fieldsYesNo);
            m_dataListDevice.AddColumn(m_rm, "Type", -12, "Type", TColumnOrder.TEXT_COLUMN, fieldsDeviceType);
            m_dataListDevice.AddColumn(m_rm, "SerialNumber", -12, "SerialNumber", TColumnOrder.TEXT_COLUMN);
            m_dataListDevice.AddColumn(m_rm, "Name", -15, "Name", TColumnOrder.TEXT_COLUMN);
            m_groupDevice.Controls.Add(m_dataListDevice);

            // All device values are kept as strings, as the trailing notes say, so CAN ids and
            // programme numbers are compared as text in OnTransmit and converted only when sent to
            // the device.
            m_dataDevice = new DataSet("DataSetDevice");
            DataTable dataTableDevice = new DataTable("Read");
            dataTableDevice.Columns.Add("Selected", typeof(string));    // bool as string
            dataTableDevice.Columns.Add("CANID", typeof(string));       // int as string
            dataTableDevice.Columns.Add("ProgNumber", typeof(string));  // int as string
            dataTableDevice.Columns.Add("ProgName", typeof(string));    // string
            dataTableDevice.Columns.Add("Active", typeof(string));      // bool as string
            dataTableDevice.Columns.Add("Type", typeof(string));        // enum as string
            dataTableDevice.Columns.Add("SerialNumber", typeof(string));// string
            dataTableDevice.Columns.Add("Name", typeof(string));        // string
            m_dataDevice.Tables.Add(dataTableDevice);

            // The list is bound to the empty table now; rows appear only after
            // ReadProgrammesThread has filled it and the UI thread has run
            // ReadProgrammesReadyMethod.
            m_dataListDevice.DataSet = m_dataDevice;

            m_buttonSelectAll = new TButtonX(m_rm, @"SelectAll");
            // Select all, Deselect all and Activate stay disabled until ReadProgrammesReadyMethod
            // reports a successful read.
            m_buttonSelectAll.Enabled = false;
            m_buttonSelectAll.Click += new System.EventHandler(OnSelectAll);
            m_groupDevice.Controls.Add(m_buttonSelectAll);

            m_buttonDeselectAll = new TButtonX(m_rm, @"DeselectAll");
            m_buttonDeselectAll.Enabled = false;
            m_buttonDeselectAll.Click += new System.EventHandler(OnDeselectAll);
            m_groupDevice.Controls.Add(m_buttonDeselectAll);

            m_buttonActivate = new TButtonX(m_rm, @"Activate");
            m_buttonActivate.Enabled = false;
            m_buttonActivate.Click += new System.EventHandler(OnActivate);
            m_groupDevice.Controls.Add(m_buttonActivate);

            // Information box
            m_infoBox = new TInfoBox();
            // The button in the info box opens the adjustment assistant; it is only shown after a
            // failed connect or a failed alive check.
            m_infoBox.ButtonText = Localize.GetText(m_rm, "Button.ConfigureInstrument.Text");
            m_infoBox.Click += new EventHandler(OnButtonConfigureInstrumentClicked);
            m_infoBox.ShowButton = false;
            // This initial text stays in place until the first timer tick either starts a read or
            // reports an error.
            m_infoBox.Text = Localize.GetText(m_rm, "Infobox.ConnectDevice.Text");

            // No instrument avail then show a message
            m_groupDevice.Controls.Add(m_infoBox);

            // Enable all controls
            OnResize(this, null);
            // Layout is computed once now that all controls exist and again on every panel resize;
            // Deactivate removes this handler.
            m_modulPanel.Resize += new EventHandler(OnResize);

            // Open the device
            m_device = this.OpenDevice();
            // Log messages of the device object are routed to OnLogMessage.
            m_device.LogMessage += new SydaTia.Log.LogEvent(this.OnLogMessage);

            // Start the timer
            m_bInTimer = false;
            // A Windows Forms timer raises Tick on the UI thread, so OnTimer can touch controls
            // directly; the first connection attempt comes after 100 ms.
            m_timer = new System.Windows.Forms.Timer();
            m_timer.Interval = 100;
            m_timer.Enabled = true;
            m_timer.Tick += new EventHandler(OnTimer);

            // Both groups become visible only after every control has been created and laid out.
            m_groupPC.Show();
            m_groupDevice.Show();

            panel.ResumeLayout();

            // Zero is the only value this method returns.
            return 0;
        }
        
        /// <summary>
        /// Deactivate the forms that are part of this modul.
        /// </summary>
        /// <returns>True if the forms could be removed.</returns>
        public override bool Deactivate()
        {
            // Wait until no action is happening
            int iDelay = 0;
            // While the timer or the worker still holds the device, a modal wait dialog is shown;
            // each closing of the dialog counts as one round, and after the 31st round the method
            // returns false and leaves the module active.
            while (m_bInTimer)
            {
                // Show info that device is not in the right state
                WaitUSBDialog dialog = new WaitUSBDialog();
                dialog.ShowDialog();
                iDelay++;
				if (iDelay > 30)
				{
					return false;
				}
            }

            // Cleanup all controls

            // Remove the event handlers
            m_modulPanel.Resize -= new EventHandler(this.OnResize);
            
            // Stop the timer
            m_timer.Enabled = false;
            // Removing a newly created delegate works because delegates of the same target and
            // method compare equal.
            m_timer.Tick -= new EventHandler(OnTimer);

            // Store the preferences in the config database
            DalmeRex.Config config = new DalmeRex.Config(m_database);
            // Preferences are saved under the same keys Activate reads them from.
            config.setValueLong("TDataList.LoadLoggerProgramme350PC", m_dataListPC.Preferences);
            config.setValueLong("TDataList.LoadLoggerProgramme350Device", m_dataListDevice.Preferences);

            // Remove all controls from the modul area
            m_modulPanel.Controls.Clear();

            // The device is disposed only after the timer has been stopped, so no later tick can
            // use it.
            m_device.Dispose();

            m_groupPC.Dispose();
            m_groupDevice.Dispose();
            m_buttonTransmit.Dispose();
            m_buttonSelectAll.Dispose();
            m_buttonDeselectAll.Dispose();
            m_dataListDevice.Dispose();

            // All references are cleared, and the next Activate builds every control anew.
            m_groupPC = null;
            m_groupDevice = null;
            m_infoBox = null;
            m_dataListPC = null;
            m_dataListDevice = null;
            m_buttonTransmit = null;
            m_buttonSelectAll = null;
            m_buttonDeselectAll = null;
            m_dataListDevice = null;

            m_device = null;

            return true;
        }

        /// <summary>
        /// Adapt the controls to a changed size.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Additional arguments for the event.</param>
        void OnResize(object sender, EventArgs e)
        {
            // Groupbox PC data
            m_groupPC.Left = 5;
            // With an 800 x 600 panel, the PC group is 784 wide and 600 / 2 - 20 = 280 high at top
            // 10.
            m_groupPC.Top = 10;
            m_groupPC.Width = m_modulPanel.Width - 16;
            m_groupPC.Height = m_modulPanel.Height / 2 - 20;

            // Transmit button
            m_buttonTransmit.Left = 10;
            // Buttons sit 40 pixels above the bottom of their group, so a 280-high group puts them
            // at 240.
            m_buttonTransmit.Top = m_groupPC.Height - 40;

            // Groupbox Device data
            m_groupDevice.Left = m_groupPC.Left;
            // The device group starts 20 pixels below the PC group and fills the rest but 10
            // pixels: for the 600-high panel, top 310 and height 600 - 310 - 10 = 280.
            m_groupDevice.Top = m_groupPC.Bottom + 20;
            m_groupDevice.Width = m_modulPanel.Width - 16;
            m_groupDevice.Height = m_modulPanel.Height - m_groupDevice.Top - 10;

            // Datalist PC
            m_dataListPC.Left = 10;
            m_dataListPC.Top = 30;
            m_dataListPC.Width = m_groupPC.Width - 26;
            // The list runs from y = 30 to 10 pixels above the button row; with buttons at 240
            // that is a height of 200.
            m_dataListPC.Height = m_buttonTransmit.Top - m_dataListPC.Top - 10;

            // Buttons
            m_buttonSelectAll.Left = 10;
            m_buttonSelectAll.Top = m_groupDevice.Height - 40;

            // The three device buttons are chained left to right with 15-pixel gaps, so their
            // positions depend on the button widths set before.
            m_buttonDeselectAll.Left = m_buttonSelectAll.Right + 15;
            m_buttonDeselectAll.Top = m_buttonSelectAll.Top;

            m_buttonActivate.Left = m_buttonDeselectAll.Right + 15;
            m_buttonActivate.Top = m_buttonDeselectAll.Top;

            // Datalist device
            m_dataListDevice.Left = 10;
            m_dataListDevice.Top = 30;
            m_dataListDevice.Width = m_groupDevice.Width - 26;
            // The device list uses the same rule as the PC list, and the info box then takes the
            // list's exact bounds, since only one of the two is visible at a time.
            m_dataListDevice.Height = m_buttonSelectAll.Top - m_dataListDevice.Top - 10;

            // Information box
            m_infoBox.Bounds = m_dataListDevice.Bounds;
        }

        #endregion

        #region Other functions

        /// <summary>
        /// Called by OnTimer right after Connect and SynchronizeTime; sets m_bIsMaritime when any
        /// box on the bus reports the marine flue gas type, and in that case overwrites the
        /// displayed Dilution text of every PC row.
        /// </summary>
        private void CheckMaritime()
        {
            // The flag is reset first and never cleared inside the loop, so one marine box is
            // enough to mark the whole setup.
            m_bIsMaritime = false;
            Messboxes messboxes = m_device.Messboxes;
            for (int i = 0; i < messboxes.Count; i++)
            {
                ElnoRex.Obbera350.Messbox messbox = messboxes.GetByIndex(i) as ElnoRex.Obbera350.Messbox;
                // Both sides are compared as integers through casts.
                if ((int)messbox.DeviceType == (int)DeviceType.DEVTYPE_MARINE_FLUE_GAS)
                {
                    m_bIsMaritime = true;
                }
            }

            if (m_bIsMaritime)
            {
                // The dilution is always auto
                for (int i = 0; i < m_dataListPC.Items.Count; i++)
                {
                    // Subitem 11 is the Dilution column of the PC list.
                    m_dataListPC.Items[i].SubItems[iColDuilution].Text = "5";
                }
            }
        }

        /// <summary>
        /// Handle timer events.
        /// </summary>
        /// <param name="sender">Who called this function.</param>
        /// <param name="e">Additional arguments.</param>
        void OnTimer(object sender, EventArgs e)
        {
            // Any pending connect, read or alive check makes this tick do nothing; the flag is
            // released by the catch below, by ReadProgrammesThread or at the end of the alive
            // check.
            if (m_bInTimer)
            {
                // Something is still happening
                return;
            }

            // Two phases: until the programmes are read each tick tries to connect and start a
            // read; afterwards each tick only checks that the device still answers.
            if (!m_bLocationsRead)
            {
                // The flag is raised before the first device call and, on success, stays raised
                // until ReadProgrammesThread clears it; on any exception the message is shown with
                // the configure button, the device is disconnected, the flag is released and the
                // next try comes after 5 s.
                try
                {
                    // Wait until no action is happening
                    m_bInTimer = true;

                    // Connect to the instrument
                    m_device.Connect();
                    // The order matters: Connect first, then the time sync, then CheckMaritime and
                    // SaveFuelNames, which both walk m_device.Messboxes; a throw anywhere in this
                    // chain ends in the catch.
                    m_device.SynchronizeTime();

                    CheckMaritime();

                    // Fuel names are refreshed on each successful connect, but the PC list only
                    // picks them up on the next Activate.
                    SaveFuelNames();

                    // Remove old message
                    m_infoBox.ShowButton = false;
                    // The read text is shown and the device list is emptied before the worker
                    // starts, the current UI culture is handed to the worker, and the interval
                    // rises to 1 s while the device is in use.
                    m_infoBox.Text = Localize.GetText(m_rm, "Infobox.ReadProgrammes.Text");

                    // The list will be filled in a thread
                    m_dataListDevice.Items.Clear();

                    // Threaded read
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ReadProgrammesThread), Localize.Language);

                    // Use a much higher interval while the instrument is still active
                    m_timer.Interval = 1000;
                }
                catch (Exception exp)
                {
                    // Show the info button
                    m_infoBox.ShowButton = true;

                    // No instrument avail then show a message
                    m_infoBox.Text = exp.Message;

                    // Disconnect instrument
                    m_device.Disconnect();

                    // It is ok to search for the device again
                    m_bInTimer = false;

                    // There is something wrong so next timer in 5s
                    m_timer.Interval = 5000;
                }
            }
            else
            {
                // The alive check runs synchronously on the UI thread under the same flag.
                m_bInTimer = true;

                // Check if instrument is still available
                try
                {
                    // Only whether IsAlive throws is used; any result it returns is ignored.
                    m_device.IsAlive();
                }
                catch
                {
                    // On loss of the device the module goes back to its pre-read state: data and
                    // list cleared, m_bLocationsRead false so the next tick reconnects, all
                    // buttons disabled, the info box shown with the configure button, and 5 s
                    // between attempts.
                    m_device.Disconnect();

                    // Show the info button
                    m_infoBox.ShowButton = true;

                    // No instrument avail then show a message
                    m_infoBox.Text = Localize.GetText(m_rm, "Infobox.Disconnected.Text");

                    m_dataDevice.Clear();
                    m_dataListDevice.Items.Clear();
                    m_bLocationsRead = false;

                    // Disable all controls
                    m_buttonTransmit.Enabled = false;
                    m_buttonSelectAll.Enabled = false;
                    m_buttonDeselectAll.Enabled = false;
                    m_buttonActivate.Enabled = false;
                    m_dataListDevice.Hide();
                    m_infoBox.Show();

                    m_timer.Interval = 5000;
                }

                // The flag is released on both paths so the next tick can run.
                m_bInTimer = false;
            }
        }

        /// <summary>
        /// Open the device.
        /// </summary>
        private ElnoRex.Obbera350.Obbera350 OpenDevice()
        {
            // Connection settings, country and the logging flag all come from the configuration;
            // connecting happens later, in OnTimer, through Connect.
            DalmeRex.Config config = new DalmeRex.Config(m_database);
            return new ElnoRex.Obbera350.Obbera350(config.Connection350, false, (Country350)config.Country350, config.LogCommunication);
        }

        /// <summary>
        /// Find all programmes on the device.
        /// </summary>
        /// <param name="obj">Thread object.</param>
        private void ReadProgrammesThread(object obj)
        {
            // Copy the current language from the GUI thread
            CultureInfo ci = (CultureInfo)obj;
            // The culture captured on the UI thread in OnTimer or OnActivate is applied here
            // before any text is localized on this pool thread.
            Localize.Language = ci;

            // Clear old description
            try
            {
                // Fill the data with values
                DataTable dataTableDevice = m_dataDevice.Tables["Read"];
                // The table bound to the device list is rewritten from this worker thread; the
                // list itself is updated afterwards, on the UI thread, in
                // ReadProgrammesReadyMethod.
                dataTableDevice.Rows.Clear();

                // Find all connected devices.
                ElnoRex.Obbera350.Messboxes m = m_device.Messboxes;
                for (int i = 0; i < m.Count; i++)
                {
                    ElnoRex.Obbera350.Messbox mb = m.GetByIndex(i) as ElnoRex.Obbera350.Messbox;
                    // CanID is set to this box before the per-box reads OptionsRGA and
                    // ActiveProgram below, the same pattern OnActivate and SaveFuelNames use
                    // before talking to a box.
                    m_device.CanID = mb.CanID;

                    // Does the device have more than one programme?
                    if (((int)mb.DeviceType == (int)ElnoRex.DeviceType.DEVTYPE_CO_HIGH) ||
                        ((int)mb.DeviceType == (int)ElnoRex.DeviceType.DEVTYPE_CO_LOW) ||
                        ((int)mb.DeviceType == (int)ElnoRex.DeviceType.DEVTYPE_CO2))
                    {
                        // There is only one standard programme.
                        continue;
                    }

                    // In a marine setup, boxes of the other type are skipped as well.
                    if (m_bIsMaritime && (int)mb.DeviceType == (int)ElnoRex.DeviceType.DEVTYPE_OTHER)
                    {
                        // There is only one standard programme.
                        continue;
                    }

                    if (m_bIsMaritime && (int)mb.DeviceType == (int)ElnoRex.DeviceType.DEVTYPE_CO_HIGH)
                    {
                        // there is the maritime programme
                        continue;
                    }

                    DataRow row;
                    int iCANID;

                    // Boxes with several programmes get one row per slot; the others get a single
                    // row below.
                    if (mb.HasMultiplePrograms)
                    {
                        bool bIsWood = false;
                        // The wood-gas option bit decides whether slot j = 0, the solid-state
                        // programme, is listed.
                        int iOptionsRGA = m_device.OptionsRGA;
                        if ((iOptionsRGA & (int)RGAOption.OPTION_WOODGAS) != 0)
                        {
                            bIsWood = true;
                        }

                        // Find all programmes in this instrument.
                        int iActiveProgram = m_device.ActiveProgram;
                        // Normal boxes walk j = 0 to 4 with ProgNumber j + 2, so 2 to 6 with wood
                        // gas and 3 to 6 without it; marine setups walk two slots with offset 1,
                        // giving ProgNumber 3 (Maritime) and 4 ("MeasProg 2"), and always include
                        // j = 0.
                        int iNumbers = 5;
                        int iOffSet = 0;

                        if (m_bIsMaritime)
                        {
                            bIsWood = true;
                            iNumbers = 2;
                            iOffSet = 1;
                        }

                        for (int j = 0; j < iNumbers; j++)
                        {
                            if ((j == 0) && !bIsWood)
                            {
                                continue;
                            }

                            row = dataTableDevice.NewRow();
                            iCANID = mb.CanID;
                            row["CANID"] = iCANID.ToString();
                            row["ProgNumber"] = (j + 2 + iOffSet).ToString();
                            row["CANID"] = iCANID.ToString();
                            if (j == 0)
                            {
                                if (m_bIsMaritime)
                                {
                                    row["ProgName"] = Localize.GetText(m_rm, "Prog.Maritime.Text");
                                }
                                else
                                {
                                    row["ProgName"] = Localize.GetText(m_rm, "Prog.SolidState.Text");
                                }
                            }
                            else
                            {
                                // Names count from j + offset: in a normal box ProgNumber 3 is
                                // "MeasProg 1" and ProgNumber 6 is "MeasProg 4".
                                row["ProgName"] = Localize.GetText(m_rm, "Prog.MeasProg.Text") + " " + (j + iOffSet).ToString();
                            }

                            // ActiveProgram is compared with j + 1 + offset, one less than
                            // ProgNumber; OnActivate sends ProgNumber - 1, so both sides use the
                            // same shift. Example: a normal box reporting ActiveProgram 2 marks
                            // the row with ProgNumber 3.
                            row["Active"] = (iActiveProgram == (j + 1 + iOffSet) ? "1" : "0");
                            // The type name written here must match a key of fieldsDeviceType to
                            // get a localized label.
                            row["Type"] = mb.DeviceType.ToString();
                            row["SerialNumber"] = mb.SerialNumber;
                            row["Name"] = mb.DeviceName;
                            dataTableDevice.Rows.Add(row);
                        }
                    }
                    else
                    {
                        // Only one programm
                        row = dataTableDevice.NewRow();
                        iCANID = mb.CanID;
                        row["CANID"] = iCANID.ToString();
                        // Single-programme boxes always get number 1, the name "-" and Active "1";
                        // OnActivate would send ActiveProgram 0 for such a row.
                        row["ProgNumber"] = "1";
                        row["ProgName"] = "-";
                        row["Active"] = "1";
                        row["Type"] = mb.DeviceType.ToString();
                        row["SerialNumber"] = mb.SerialNumber;
                        row["Name"] = mb.DeviceName;
                        dataTableDevice.Rows.Add(row);
                    }
                }
            }
            catch (Exception e)
            {
                // Allow to search for the device again
                m_bInTimer = false;

                // Disconnect instrument
                m_device.Disconnect();

                // Error during device access
                if (m_dataListDevice != null)
                {
                    // The error text reaches the UI thread through Invoke, which blocks this
                    // worker until ReadProgrammesReadyMethod has run; m_bLocationsRead stays
                    // false, so the next free tick tries to connect again.
                    m_dataListDevice.Invoke(m_ReadProgrammes, new object[] { e.Message });
                }
                return;
            }

            if (m_dataListDevice != null)
            {
                // An empty text signals success; only after the UI has updated are
                // m_bLocationsRead and m_bInTimer set, switching the timer to alive checks.
                m_dataListDevice.Invoke(m_ReadProgrammes, new object[] { string.Empty });
            }

            m_bLocationsRead = true;
            m_bInTimer = false;
        }

        /// <summary>
        /// Function that is called from a thread.
        /// </summary>
        /// <param name="strInfoText"></param>
        private void ReadProgrammesReadyMethod(string strInfoText)
        {
            // Runs on the UI thread after the worker has rewritten the device rows and binds the
            // device DataSet to the list again.
            m_dataListDevice.DataSet = m_dataDevice;

            // A non-empty text means the read failed: the message replaces the list and the device
            // buttons are disabled.
            if (strInfoText.Length > 0)
            {
                m_infoBox.Text = strInfoText;
                m_infoBox.Show();
                m_dataListDevice.Hide();

                // Disable all controls
                m_buttonSelectAll.Enabled = false;
                m_buttonDeselectAll.Enabled = false;
                m_buttonActivate.Enabled = false;
            }
            else
            {
                m_infoBox.Hide();
                m_dataListDevice.Show();

                // Enable all controls
                m_buttonSelectAll.Enabled = true;
                m_buttonDeselectAll.Enabled = true;
                m_buttonActivate.Enabled = true;

                // A row is checked when its displayed Active text equals the localized Yes label,
                // which fieldsYesNo gives to the value "1"; so after every read the check marks
                // show the active programmes.
                int iCount = m_dataListDevice.Items.Count;
                for (int i = 0; i < iCount; i++)
                {
                    string strActive = m_dataListDevice.Items[i].SubItems[iColActive].Text;
                    m_dataListDevice.Items[i].Checked = strActive == Localize.GetText(m_rm, "Label.Yes.Text");
                }
            }
        }


        /// <summary>
        /// Something has changed in the list
        /// </summary>
        /// <param name="sender">Who called this function.</param>
        /// <param name="e">Additional arguments.</param>
        private void SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Transmit needs exactly one selected row in each list; check marks play no part here,
            // although OnTransmit itself sends nothing without a checked device row.
            if (m_dataListDevice.SelectedIndices.Count == 1 && m_dataListPC.SelectedIndices.Count == 1)
            {
                m_buttonTransmit.Enabled = true;
            }
            else
            {
                m_buttonTransmit.Enabled = false;
            }
        }

        /// <summary>
        /// Handle the transmit button
        /// </summary>
        /// <param name="sender">Who called this function.</param>
        /// <param name="e">Additional arguments.</param>
        private void OnTransmit(object sender, System.EventArgs e)
        {
            // Without a checked device row or a selected PC row nothing is sent and no message
            // appears.
            if ((m_dataListDevice.CheckedItems.Count == 0) || (m_dataListPC.SelectedItems.Count == 0))
            {
                return;
            }

            // The first selected index picks the PC row straight from m_dataPC.
            int iLine = m_dataListPC.SelectedIndices[0];
            DataTable dataTableDevice = m_dataDevice.Tables["Read"];

            // Select the programme from the PC
            DataRow dataRowPC = m_dataPC.Tables["Read"].Rows[iLine];
            string strStart = dataRowPC["Start"] as string;
            string strStop = dataRowPC["Stop"] as string;
            string strStartTime = dataRowPC["StartTime"] as string;
            string strStopTime = dataRowPC["StopTime"] as string;
            string strCounts = dataRowPC["Counts"] as string;
            string strMeasCycle = dataRowPC["MeasCycle"] as string;
            string strGastime = dataRowPC["Gastime"] as string;
            string strFreshAir = dataRowPC["FreshAir"] as string;
            string strDilution = dataRowPC["Dilution"] as string;
            string strPellistor = dataRowPC["Pellistor"] as string;
            string strMeanValue = dataRowPC["MeanValue"] as string;
            string strFuel = dataRowPC["Fuel"] as string;
            // An unparsable dilution text falls back to 255, the value displayed as Auto.
            int iDilution = 255;
            try
            {
                iDilution = Convert.ToInt32(strDilution);
            }
            catch (Exception)
            { }

            // Check start and stop times and update them if needed
            if (strStart == "0")
            {
                // Start time
                DateTime timeStart = DateTime.Parse(strStartTime, DateTimeFormatInfo.CurrentInfo);
                // Only start condition "0", the value FillFromXML shows as a time start, carries a
                // start time; if that time is already past, the user picks a new window in
                // StartTimeDialog.
                if (timeStart < DateTime.Now)
                {
                    // The programme starts somewhere in the past => we must enter new start and stop times.
                    TimeSpan t = TimeSpan.Zero;
                    // When the stop is also time-based the old duration is suggested: start 08:00
                    // and stop 10:30 give a 2:30 span; otherwise the span handed to the dialog is
                    // zero.
                    if (strStop == "0")
                    {
                        // a stop time is defined => we can calculate the required measuretime
                        DateTime timeStop = DateTime.Parse(strStopTime, DateTimeFormatInfo.CurrentInfo);
                        t = timeStop - timeStart;
                    }
                    StartTimeDialog start = new StartTimeDialog(t);

                    // Cancelling the dialog stops the transmission before anything is written to
                    // the device.
                    if (start.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    // The new times are formatted with "G" in the current culture, the same
                    // culture the parses below use.
                    strStartTime = start.StartTime.ToString("G", DateTimeFormatInfo.CurrentInfo);
                    strStopTime = start.StopTime.ToString("G", DateTimeFormatInfo.CurrentInfo);
                }
            }

            // For every checked device row the whole device table is scanned for the row with the
            // same CANID and ProgNumber text; each match leads to at most one SetLoggerPgm call.
            for (int i = 0; i < m_dataListDevice.CheckedItems.Count; i++)
            {
                // Programmes selected in the device view
                string strCANID = m_dataListDevice.CheckedItems[i].SubItems[iColCanID].Text;
                string strProgNumber = m_dataListDevice.CheckedItems[i].SubItems[iColProgNumber].Text;

                // Now determine the programme type
                // Loop through all devices
                for (int j = 0; j < dataTableDevice.Rows.Count; j++)
                {
                    DataRow dataRowDevice = dataTableDevice.Rows[j];
                    string strCANIDDevice = dataRowDevice["CANID"] as string;
                    string strProgNumberDevice = dataRowDevice["ProgNumber"] as string;
                    string strProgName = dataRowDevice["ProgName"] as string;

                    // Solid-state rows are never programmed; the test compares with the same
                    // localized name the worker wrote into the row.
                    if (strProgName == Localize.GetText(m_rm, "Prog.SolidState.Text"))
                    {
                        continue;
                    }

                    int iProgramNumber = 1;
                    try
                    {
                        // A programme number that does not parse falls back to 1.
                        iProgramNumber = Convert.ToInt32(strProgNumberDevice);
                    }
                    catch (Exception)
                    { }

                    if ((strCANIDDevice == strCANID) &&
                        (strProgNumberDevice == strProgNumber))
                    {
                        // Slots holding the marine programme are refused with an info message and
                        // nothing is written for them.
                        if (strProgName == Localize.GetText(m_rm, "Prog.Maritime.Text"))
                        {
                            Error.showInfo(m_rm, 22029);
                        }
                        else
                        {
                            // The target slot is the ProgNumber of the matched row, passed as is
                            // to SetLoggerPgm, while the CAN id travels inside the logger object.
                            ElnoRex.LoggerProgramme logger = new ElnoRex.LoggerProgramme();

                            // Setup the logger programme instance
                            logger.strName = dataRowPC["ProgName"] as string;
                            logger.CanID = Convert.ToInt32(strCANID);
                            // Start and stop columns hold the raw condition codes from
                            // FillFromXML, which are cast straight to the device enums.
                            logger.startCondition = (ElnoRex.StartCondition)Convert.ToInt32(strStart);
                            try
                            {
                                // Times that do not parse fall back to now; for example the empty
                                // StartTime of a manual start makes DateTime.Parse throw.
                                logger.startTime = DateTime.Parse(strStartTime, DateTimeFormatInfo.CurrentInfo);
                            }
                            catch (Exception)
                            {
                                logger.startTime = DateTime.Now;
                            }
                            logger.stopCondition = (ElnoRex.StopCondition)Convert.ToInt32(strStop);
                            try
                            {
                                logger.stopTime = DateTime.Parse(strStopTime, DateTimeFormatInfo.CurrentInfo);
                            }
                            catch (Exception)
                            {
                                logger.stopTime = DateTime.Now;
                            }
                            try
                            {
                                // Counts is empty unless the stop condition is by counts, so it
                                // falls back to 0 in all other cases.
                                logger.iCounts = Convert.ToInt32(strCounts);
                            }
                            catch (Exception)
                            {
                                logger.iCounts = 0;
                            }
                            logger.iCycle = Convert.ToInt32(strMeasCycle);
                            // Gas time and fresh-air time are multiplied by 60 before sending: a
                            // stored 60 becomes 3600.
                            logger.iGastime = 60 * Convert.ToInt32(strGastime);
                            logger.iFreshAir = 60 * Convert.ToInt32(strFreshAir);
                            logger.Dilution = iDilution;
                            // Only the exact text "1" turns these flags on.
                            logger.MeanValue = strMeanValue == "1";
                            logger.Pellistor = strPellistor == "1";
                            try
                            {
                                // The fuel is the numeric code, i.e. the index into the stored
                                // fuel names.
                                logger.Fuel = Convert.ToInt32(strFuel);
                            }
                            catch (Exception)
                            {
                                logger.Fuel = 0;
                            }

                            // Configure the logger.
                            m_device.SetLoggerPgm(iProgramNumber, logger);
                        }
                    }
                }
            }

            // This message is shown after the loop in every case, including when no row matched or
            // only marine slots were checked.
            Error.showInfo(m_rm, 22012);
        }

        /// <summary>
        /// Fill the datalist with the logger programmes from the PC
        /// </summary>
        /// <param name="dataTablePC">The datatable to fill</param>
        private void FillDataPC(DataTable dataTablePC)
        {
            // Find the highest programme number
            DalmeRex.Config config = new DalmeRex.Config(m_database);
            // User measurement types are numbered from 10000 up to, but not including, the stored
            // next number; with the default "10000" the loop runs zero times and the PC list stays
            // empty.
            string strNextNumber = config.getValueMachine(@"UserMeasType.NextNumber", @"10000");
            int iNextNumber = Convert.ToInt32(strNextNumber);
            for (int i = 10000; i < iNextNumber; i++)
            {
                // Numbers whose type name is empty are skipped, so gaps in the numbering are
                // allowed.
                string strMeasureType = config.getValueMachine(@"UserMeasType." + i.ToString(), string.Empty);
                if (strMeasureType.Length > 0)
                {
                    // The 350 programme of a type is stored as XML under a parallel key; an empty
                    // string still yields a row made from the defaults in FillFromXML.
                    string strXML = config.getValueLongMachine(@"UserMeasPgm.350." + i.ToString(), string.Empty);

                    FieldList fieldList = FillFromXML(strMeasureType, strXML);

                    // Now we have all parameters => create one new row
                    DataRow dataRow = dataTablePC.NewRow();
                    dataRow["ProgName"] = strMeasureType;
                    dataRow["Start"] = fieldList.GetField("Start");
                    dataRow["StartCondition"] = fieldList.GetField("StartCondition");
                    dataRow["StartTime"] = fieldList.GetField("StartTime");
                    dataRow["Stop"] = fieldList.GetField("Stop");
                    dataRow["StopCondition"] = fieldList.GetField("StopCondition");
                    dataRow["StopTime"] = fieldList.GetField("StopTime");
                    dataRow["Counts"] = fieldList.GetField("Counts");
                    // FillFromXML names this value "Cycle" while the table column is "MeasCycle".
                    dataRow["MeasCycle"] = fieldList.GetField("Cycle");
                    dataRow["Gastime"] = fieldList.GetField("Gastime");
                    dataRow["FreshAir"] = fieldList.GetField("FreshAir");
                    dataRow["Dilution"] = fieldList.GetField("Dilution");
                    dataRow["MeanValue"] = fieldList.GetField("MeanValue");
                    dataRow["Pellistor"] = fieldList.GetField("Pellistor");
                    dataRow["Fuel"] = fieldList.GetField("Fuel");
                    dataTablePC.Rows.Add(dataRow);
                }
            }
        }

        /// <summary>
        /// Reads a flat XML programme in which each setting is a leaf element, then builds a
        /// FieldList that holds both display texts (conditions, times) and raw codes (Start, Stop,
        /// Dilution and so on) for FillDataPC.
        /// </summary>
        private FieldList FillFromXML(string strMeasureType, string strXML)
        {
            // XML parser
            string strValue = string.Empty;
            // Defaults apply when the XML is empty or an element is missing or unparsable: both
            // conditions 0, both times now, cycle 1, gas time 60, fresh air 5, counts 100,
            // dilution 1, both flags off and fuel "0".
            int iStart = 0;
            int iStop = 0;
            DateTime timeStart = DateTime.Now;
            DateTime timeStop = DateTime.Now;
            int iCycle = 1;
            int iGastime = 60;
            int iFreshAir = 5;
            int iCounts = 100;
            int iDilution = 1;
            bool bPellistor = false;
            bool bMeanValue = false;
            string strFuel = "0";
            if (strXML.Length > 0)
            {

                StringReader strReader = new StringReader(strXML);
                XmlTextReader xmlReader = new XmlTextReader(strReader);
                // With a null XmlResolver the reader resolves no external resources such as DTDs.
                xmlReader.XmlResolver = null;

                // Pull parsing: a Text node stores its value, and the following EndElement hands
                // it to the setting of that name; each element start clears the value so an empty
                // element yields an empty string.
                while (xmlReader.Read())
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            strValue = string.Empty;
                            break;
                        case XmlNodeType.EndElement:
                            if (xmlReader.Name.Equals("StartTime"))
                            {
                                try
                                {
                                    // Times are stored culture-invariant in the XML but are shown
                                    // below with "G" in the current culture, which is the form
                                    // OnTransmit parses back.
                                    timeStart = DateTime.Parse(strValue, DateTimeFormatInfo.InvariantInfo);
                                }
                                catch (Exception)
                                { }
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("StopTime"))
                            {
                                try
                                {
                                    timeStop = DateTime.Parse(strValue, DateTimeFormatInfo.InvariantInfo);
                                }
                                catch (Exception)
                                { }
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("StartCondition"))
                            {
                                try
                                {
                                    // A number that does not parse keeps the default set above;
                                    // the same holds for every numeric setting below.
                                    iStart = Convert.ToInt32(strValue);
                                }
                                catch (Exception)
                                { }
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("StopCondition"))
                            {
                                try
                                {
                                    iStop = Convert.ToInt32(strValue);
                                }
                                catch (Exception)
                                { }
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("Cycle"))
                            {
                                try
                                {
                                    iCycle = Convert.ToInt32(strValue);
                                }
                                catch (Exception)
                                { }
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("Gastime"))
                            {
                                try
                                {
                                    iGastime = Convert.ToInt32(strValue);
                                }
                                catch (Exception)
                                { }
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("FreshAir"))
                            {
                                try
                                {
                                    iFreshAir = Convert.ToInt32(strValue);
                                }
                                catch (Exception)
                                { }
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("Dilution"))
                            {
                                try
                                {
                                    iDilution = Convert.ToInt32(strValue);
                                }
                                catch (Exception)
                                { }
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("Counts"))
                            {
                                try
                                {
                                    iCounts = Convert.ToInt32(strValue);
                                }
                                catch (Exception)
                                { }
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("Pellistor"))
                            {
                                bPellistor = strValue == "1";
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("MeanValue"))
                            {
                                bMeanValue = strValue == "1";
                                strValue = string.Empty;
                            }
                            else if (xmlReader.Name.Equals("Fuel"))
                            {
                                // The fuel code is taken as raw text without a number check.
                                strFuel = strValue;
                                strValue = string.Empty;
                            }
                            break;
                        case XmlNodeType.Text:
                            strValue = xmlReader.Value;
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }

                xmlReader.Close();
                strReader.Close();
            }

            // Now we have all parameters
            FieldList mapRow = new FieldList();
            // Start condition 1 is shown as Manual without a time; every other value is shown as a
            // time start with its start time.
            switch (iStart)
            {
                case 1:
                    mapRow.AddField("StartCondition", Localize.GetText(m_rm, "Label.Manual.Text"));
                    mapRow.AddField("StartTime", string.Empty);
                    break;
                default:
                    mapRow.AddField("StartCondition", Localize.GetText(m_rm, "Label.Time.Text"));
                    // The "G" format here uses the current culture.
                    mapRow.AddField("StartTime", timeStart.ToString("G"));
                    break;
            }
            // Stop condition 1 shows Counts with the count, 2 shows Full, and 0 or any other value
            // shows Time with the stop time; only the column belonging to the chosen stop is
            // filled, the others are empty.
            switch (iStop)
            {
                case 0:
                default:
                    mapRow.AddField("StopCondition", Localize.GetText(m_rm, "Label.Time.Text"));
                    mapRow.AddField("StopTime", timeStop.ToString("G"));
                    mapRow.AddField("Counts", string.Empty);
                    break;
                case 1:
                    mapRow.AddField("StopCondition", Localize.GetText(m_rm, "Label.Counts.Text"));
                    mapRow.AddField("StopTime", string.Empty);
                    mapRow.AddField("Counts", iCounts.ToString());
                    break;
                case 2:
                    mapRow.AddField("StopCondition", Localize.GetText(m_rm, "Label.Full.Text"));
                    mapRow.AddField("StopTime", string.Empty);
                    mapRow.AddField("Counts", string.Empty);
                    break;
            }
            // The raw codes are kept next to the display texts because OnTransmit tests them
            // against "0" and casts them to the device enums.
            mapRow.AddField("Start", iStart.ToString());
            mapRow.AddField("Stop", iStop.ToString());
            mapRow.AddField("Cycle", iCycle.ToString());
            mapRow.AddField("Gastime", iGastime.ToString());
            mapRow.AddField("FreshAir", iFreshAir.ToString());
            mapRow.AddField("Dilution", iDilution.ToString());
            mapRow.AddField("Pellistor", bPellistor ? "1" : "0");
            mapRow.AddField("MeanValue", bMeanValue ? "1" : "0");
            mapRow.AddField("Fuel", strFuel);
            return mapRow;
        }

        /// <summary>
        /// Select all button has been pressed.
        /// </summary>
        /// <param name="sender">Who called this function.</param>
        /// <param name="e">Additional arguments.</param>
        private void OnSelectAll(object sender, System.EventArgs e)
        {
            // Checks every device row, so Transmit and Activate then act on every listed slot.
            int iCount = m_dataListDevice.Items.Count;
            for (int i = 0; i < iCount; i++)
            {
                m_dataListDevice.Items[i].Checked = true;
            }
        }

        /// <summary>
        /// Deselect all button has been pressed.
        /// </summary>
        /// <param name="sender">Who called this function.</param>
        /// <param name="e">Additional arguments.</param>
        private void OnDeselectAll(object sender, System.EventArgs e)
        {
            // Clears every check mark; OnTransmit then returns at once without sending anything.
            int iCount = m_dataListDevice.Items.Count;
            for (int i = 0; i < iCount; i++)
            {
                m_dataListDevice.Items[i].Checked = false;
            }
        }

        /// <summary>
        /// Activate button has been pressed.
        /// </summary>
        /// <param name="sender">Who called this function.</param>
        /// <param name="e">Additional arguments.</param>
        private void OnActivate(object sender, System.EventArgs e)
        {
            // Ignored while the timer, a read or an alive check holds the device.
            if (m_bInTimer)
            {
                // Something is still happening
                return;
            }

            // Set the active programme on the device
            for (int i = 0; i < m_dataListDevice.CheckedItems.Count; i++)
            {
                // Programmes selected in the device view
                string strCANID = m_dataListDevice.CheckedItems[i].SubItems[iColCanID].Text;
                string strProgramNumber = m_dataListDevice.CheckedItems[i].SubItems[iColProgNumber].Text;

                int iCANID = Convert.ToInt32(strCANID);
                int iProgramNumber = Convert.ToInt32(strProgramNumber);

                // Each checked row sets its own box's active programme to ProgNumber - 1, matching
                // the j + 1 + offset comparison in ReadProgrammesThread: ProgNumber 3 sends 2;
                // with two checked rows of one box, the later row is written last.
                m_device.CanID = iCANID;
                m_device.ActiveProgram = iProgramNumber - 1;
            }

            // Inhibit device usage until the threaded read is done
            m_bInTimer = true;

            // The flag is raised to hold off the timer until the re-read ends, and the list is
            // emptied before the worker refills the table; unlike the timer path, the device
            // buttons stay enabled meanwhile.
            m_dataListDevice.Items.Clear();

            // Threaded read
            ThreadPool.QueueUserWorkItem(new WaitCallback(ReadProgrammesThread), Localize.Language);
        }

        /// <summary>
        /// Save all textx for the fuels
        /// </summary>
        private void SaveFuelNames()
        {
            // Only the first box of the listed types supplies fuel texts: the method saves once
            // and returns, and stores nothing when no such box is present.
            Messboxes m = m_device.Messboxes;
            for (int i = 0; i < m.Count; i++)
            {
                ElnoRex.Obbera350.Messbox mb = m.GetByIndex(i) as ElnoRex.Obbera350.Messbox;

                // Loop only euro devices
                if (((int)mb.DeviceType == (int)DeviceType.DEVICE_351) ||
                    ((int)mb.DeviceType == (int)DeviceType.DEVICE_349) ||
                    ((int)mb.DeviceType == (int)DeviceType.DEVTYPE_MARINE_FLUE_GAS) ||
                    ((int)mb.DeviceType == (int)DeviceType.DEVTYPE_MARINE_FLUE_GAS350))
                {
                    m_device.CanID = mb.CanID;

                    // Get all texts for the fuels
                    string[] fuelTexts = m_device.GetFuelTexts();

                    // Build a single string
                    string strFuels = string.Empty;
                    // The texts are joined with '$', the separator Activate splits on: {"A", "B"}
                    // gives "A$B".
                    for (int j = 0; j < fuelTexts.Length; j++)
                    {
                        if (strFuels.Length > 0)
                        {
                            strFuels += "$";
                        }
                        strFuels += fuelTexts[j];
                    }

                    // Save it
                    DalmeRex.Config config = new DalmeRex.Config(m_database);
                    // Trim drops any '$' at either end, so texts {"A", ""} are stored as "A".
                    config.setValueMachine("Fuels.Obbera350", strFuels.Trim(new char[] { '$' }));
                    return;
                }
            }
        }

        /// <summary>
        /// Handle click in info box button.
        /// </summary>
        /// <param name="sender">Who called this function.</param>
        /// <param name="e">Additional arguments.</param>
        private void OnButtonConfigureInstrumentClicked(object sender, EventArgs e)
        {
            // Go to the assistant
            OnLinkModul(ModulIndex.MODUL_INDEX_ASSISTANT_ADJUST);
        }
        
        #endregion
    }
}
