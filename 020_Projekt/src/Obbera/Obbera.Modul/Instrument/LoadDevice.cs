/*
 * Lets the user copy customer/system records from the PC database onto a connected measuring
 * instrument as locations, and delete or activate locations that are already on it. Activate
 * builds both list panes, fills the PC list with a SQL query and opens the device. It then starts
 * a 100 ms timer and USB arrival/removal notifications, which all call OnTimer. OnTimer connects
 * and reads the device's locations on a thread-pool thread, which hands the result back to the UI
 * thread through Invoke; after a successful read the timer only checks that the device is alive.
 * Adding and deleting run on the UI thread and set m_bInTimer so the timer stays idle meanwhile.
 * Deactivate releases the timer, notifier, device and controls and saves the list layouts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using NValidate;

using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTabControl;

using SydaTia;
using SydaTia.Log;
using DalmeRex;
using DB = DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350;
using ElnoRex.Obbera350_2010;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Obbera.UI.Forms;

namespace Obbera.Modul.Instrument
{
	using Obbera350 = ElnoRex.Obbera350.Obbera350;
	using Customer = DalmeRex.Customer;
	using Obbera350_2010 = ElnoRex.Obbera350_2010.Obbera350_2010;
	using HeatingSystem = DalmeRex.HeatingSystem;
  /// <summary>
  /// Cannot be created directly. Its protected and public virtual members (OpenDevice, GetCanId,
  /// SetActiveLocation, IsActivationPossibleOnThisBox, GetFuelNamesFromDevice and the boolean
  /// properties) are where a subclass adapts the shared connect/read/add/delete workflow to one
  /// instrument family.
  /// </summary>
  public abstract class LoadDevice : Interface
  {
    /// <summary>
    /// Signature for passing the outcome of the background read to the UI thread: an empty string
    /// means the read succeeded, any other text is a message to show in the info box instead of the
    /// list.
    /// </summary>
    private delegate void ReadLocationsReady(string strInfoText);

    /// <summary>
    /// Sub-item indices into the device list. They follow the AddColumn order in Activate, which is
    /// the same for every program type: Selected 0, CanID 1, IsActive 2, Folder 3, SystemID 4,
    /// Identifier 5. Reordering those AddColumn calls would make every handler read the wrong cell.
    /// </summary>
    private const int iColDeviceCanId          = 1;
    private const int iColDeviceActive         = 2;
    private const int iColDeviceFolder         = 3;
    private const int iColDeviceLocation       = 4;
    private const int iColDeviceDescription    = 5;
    /// <summary>
    /// Message carried by the DeviceException thrown when the user cancels the fuel dialog, so
    /// AddLocation can end the run without showing an error box.
    /// </summary>
    private const string USER_CANCELED = "user clicked cancel";

    /// <summary>
    /// Set by Activate and used for every PC-side query and for the configuration read in
    /// OpenDevice and Deactivate.
    /// </summary>
    private DB.Database                     _database = null;
    private System.Resources.ResourceManager _rm;
    private int                             m_iDevice;
    private ProgramType                     m_programType;
    private System.Windows.Forms.Panel      m_modulPanel;
    private Infragistics.Win.Misc.UltraGroupBox           m_groupPC;
    private Infragistics.Win.Misc.UltraGroupBox           m_groupDevice;
    private Obbera.UI.Controls.TDataList             m_dataListPC;
    private Obbera.UI.Controls.TDataList             m_dataListDevice;
    private Obbera.UI.Controls.TInfoBox              m_infoBox;
    private Obbera.UI.Controls.TButtonX              m_buttonAddLocation;
    private Obbera.UI.Controls.TButtonX              m_buttonSelectAll;
    private Obbera.UI.Controls.TButtonX              m_buttonDeselectAll;
    private Obbera.UI.Controls.TButtonX              m_buttonDisplaySystem;
    private Obbera.UI.Controls.TButtonX              m_buttonChangeSystem;
    private Obbera.UI.Controls.TButtonX              m_buttonDelete;
    private Obbera.UI.Controls.TButtonX              m_buttonSelectAllDelete;
    private Obbera.UI.Controls.TButtonX              m_buttonDeselectAllDelete;
    private Obbera.UI.Controls.TButtonX              m_buttonActivateMeasplace;
    /// <summary>
    /// Holds the single table "Read" behind the device list. ReadLocationThread refills it,
    /// AddLocationToDevice appends to it and OnButtonDelete removes rows from it.
    /// </summary>
    private System.Data.DataSet             m_dataSetDevice;
    /// <summary>
    /// Null until OpenDevice succeeds, and null again after Deactivate; OnTimer reopens it when it
    /// is null.
    /// </summary>
    protected ElnoRex.Device       m_device = null;
    private System.Windows.Forms.Timer      m_timer;
    /// <summary>
    /// Switches OnTimer between connect-and-read mode (false) and alive-polling mode (true). The
    /// worker sets it only after a complete read; a lost connection, Activate and every delete
    /// clear it, which forces a fresh read.
    /// </summary>
    private bool                            m_bLocationsRead = false;
    /// <summary>
    /// Guards access to the device. While it is true, OnTimer returns at once and Deactivate waits.
    /// It is set during the background read, adding and deleting, and the code that ends each of
    /// these clears it.
    /// </summary>
    private bool                            m_bInTimer = false;
    /// <summary>
    /// True for the whole add run. Most handlers return early while it is set, Deactivate refuses
    /// to close, and a second click on the add button requests cancellation instead of starting a
    /// new run.
    /// </summary>
    private bool                            m_bAdding = false;
    /// <summary>
    /// System ID to preselect in the PC list; it is applied when Activate builds the list and again
    /// after each FillLocations.
    /// </summary>
    private string                          m_strActualSystemID = string.Empty;
    
    private Obbera.UI.Controls.TTextBox              m_textCustomerID;
    private Obbera.UI.Controls.TTextBox              m_textCustomerName;
    private Obbera.UI.Controls.TTextBox              m_textSystemID;
    private Obbera.UI.Controls.TTextBox              m_textSystemName;
    
    private SydaTia.USBNotifier          m_usbNotifier;

    /// <summary>
    /// Sub-item indices into the PC list. Activate recomputes them for each program type. In
    /// Industry mode index 6 is the Description column bound to Identifier, so text read through
    /// iColSystemIDShown comes from Identifier there.
    /// </summary>
    private int                             iColCustomerIDShown = 3;
    private int                             iColSystemID        = 4;
    private int                             iColSystemIDShown   = 5;
    /// <summary>
    /// Row limit for the device table. Activate resets it to 400, and a successful read replaces it
    /// with the device's MaxAllowedLocations. AddLocation stops when the table reaches it.
    /// </summary>
    private int                             m_iMaxAllowedLocations = 400;
    /// <summary>
    /// Set by clicking the add button during a run. It is checked only at the top of each loop
    /// pass, so the location being written at that moment still completes.
    /// </summary>
    private bool                            m_bCancel = false;

    // error: folder does not exist
    private bool                            m_bSystemFolder = false;
    // error: refrigerant not available on device
    private bool                            m_bRefrigerantNotAvail = false;
    // error: fuel not available on device
    private bool                            m_bFuelNotAvail = false;
    // error: invalid characters for location names
    private bool                            m_bInvalidCharacters = false;

    /// <summary>
    /// Stored by ShowModul. Activate, OpenDevice and Deactivate build their own DB.Config from
    /// _database instead of using it.
    /// </summary>
    protected DB.Config                     Config { get; set; }

    /// <summary>
    /// Maximum characters for folder and location names on the device. Longer IDs are cut to this
    /// length before they are compared or written. Example: with 20, a 22-character ID keeps only
    /// its first 20 characters. OnAddLocationClick asks for confirmation before any cut happens.
    /// </summary>
    private int                             m_iLocationNameLength = 20;
    /// <summary>
    /// Created once in the constructor so the worker thread can pass the same delegate to
    /// Control.Invoke.
    /// </summary>
    private readonly ReadLocationsReady     m_ReadLocations;
    /// <summary>
    /// Filled lazily by FuelNames and then reused.
    /// </summary>
    private string[]                        m_strFuelNames = null;

    /// <summary>
    /// Creates the resource manager that supplies every localized text and error message used by
    /// this screen.
    /// </summary>
    public LoadDevice()
    {
      m_ReadLocations = ReadLocationsReadyMethod;
      m_device = null;
      m_iDevice = 0;
      _rm = new System.Resources.ResourceManager("Obbera.Modul.Instrument.ModulInstrument", typeof(LoadDevice).Assembly);
    }

    /// <summary>
    /// Numeric code of the instrument. It selects the header, the device class in OpenDevice, the
    /// column layout and the configuration keys under which the list preferences are stored.
    /// </summary>
    protected int Device
    {
      get { return m_iDevice; }
      set { m_iDevice = value; }
    }

    public int LocationNameLength
    {
      get { return m_iLocationNameLength; }
      set { m_iLocationNameLength = value; }
    }

    protected ProgramType ProgramType
    {
      get { return m_programType; }
      set { m_programType = value; }
    }

    /// <summary>
    /// Map to show underlying systemID as a checked list item on startup
    /// </summary>
    public override void SetActualSystem(string actualID)
    {
      // Only stored here. It takes effect when Activate builds the PC list, so it must be called
      // before Activate to preselect the initial row.
      m_strActualSystemID = actualID;
    }

    /// <summary>
    /// Keeps the configuration and accepts every program type and user right by returning true.
    /// </summary>
    public override bool ShowModul(ProgramType programType, 
                                   UserRights  userRights,
                                   DB.Config   config)
    {
      Config = config;
      return true;
    }

    /// <summary>
    /// The steps must run in this order. FillLocations needs the search text boxes and the PC list,
    /// OnResize needs every control created, and the timer is started only after the device and
    /// controls exist. Returns 0.
    /// </summary>
    public override int Activate(Panel panel, DB.Database database)
    {
      _database = database;
      DB.Config config = new DB.Config(_database);
      m_bLocationsRead = false;
      m_iMaxAllowedLocations = 400;

      // Wait cursor while the controls are built and the initial database query runs; it is reset
      // at the end.
      Cursor.Current = Cursors.WaitCursor;

      panel.SuspendLayout();
      string headerLine = GetHeaderLine();
      m_modulPanel = panel;
      OnModulHeader(headerLine);
      
      // group box PC
      m_groupPC = new Infragistics.Win.Misc.UltraGroupBox();
      m_groupPC.ViewStyle = GroupBoxViewStyle.WindowsVista;
      m_groupPC.Text = SydaTia.Localize.GetText(_rm, "Tab.LocationsPC.Text");
      // Both groups stay hidden until the layout is complete and are shown together at the end.
      m_groupPC.Hide();
      m_modulPanel.Controls.Add(m_groupPC);
      
      // button search
      TButtonX buttonSearch = new TButtonX(_rm, "Search");
      // The search button re-runs FillLocations with the filter fields' current text.
      buttonSearch.Left = 10;
      buttonSearch.Click += new System.EventHandler(FillLocations);
      m_groupPC.Controls.Add(buttonSearch);
      // label Customer ID
      TLabel labelCustomerID = new TLabel();
      labelCustomerID.Top  = 22;
      labelCustomerID.Left = buttonSearch.Right + 15;
      labelCustomerID.Text = m_programType == ProgramType.Industry ?
                             SydaTia.Localize.GetText(_rm, "Label.Plant.Text") :
                             SydaTia.Localize.GetText(_rm, "Label.CustomerID.Text");
      m_groupPC.Controls.Add(labelCustomerID);
      // The search button sits below the label row, and each text box takes its Top from the
      // button so the filter fields line up with it.
      buttonSearch.Top     = labelCustomerID.Bottom + 1;
      // textbox Customer ID
      m_textCustomerID = new Obbera.UI.Controls.TTextBox();
      m_textCustomerID.Top   = buttonSearch.Top;
      m_textCustomerID.Left  = buttonSearch.Right + 15;
      m_textCustomerID.Width = buttonSearch.Width;
      m_groupPC.Controls.Add(m_textCustomerID);
      // label Customer Name
      TLabel labelCustomerName = new TLabel();
      labelCustomerName.Top  = labelCustomerID.Top;
      labelCustomerName.Left = m_textCustomerID.Right + 15;
      labelCustomerName.Text = SydaTia.Localize.GetText(_rm, "Label.CustomerName.Text");
      m_groupPC.Controls.Add(labelCustomerName);
      // textbox Customer Name
      m_textCustomerName = new Obbera.UI.Controls.TTextBox();
      m_textCustomerName.Top   = buttonSearch.Top;
      m_textCustomerName.Left  = m_textCustomerID.Right + 15;
      m_textCustomerName.Width = buttonSearch.Width;
      m_groupPC.Controls.Add(m_textCustomerName);
      // label System ID
      TLabel labelSystemID = new TLabel();
      labelSystemID.Top  = labelCustomerID.Top;
      labelSystemID.Left = m_textCustomerName.Right + 15;
      labelSystemID.Text = SydaTia.Localize.GetText(_rm, "Label.SystemID.Text");
      m_groupPC.Controls.Add(labelSystemID);
      // textbox System ID
      m_textSystemID = new Obbera.UI.Controls.TTextBox();
      m_textSystemID.Top   = buttonSearch.Top;
      m_textSystemID.Left  = m_textCustomerName.Right + 15;
      m_textSystemID.Width = buttonSearch.Width;
      m_groupPC.Controls.Add(m_textSystemID);
      // label System Name
      TLabel labelSystemName = new TLabel();
      labelSystemName.Top  = labelCustomerID.Top;
      labelSystemName.Left = m_textSystemID.Right + 15;
      labelSystemName.Text = SydaTia.Localize.GetText(_rm, "Label.SystemName.Text");
      m_groupPC.Controls.Add(labelSystemName);
      // textbox System Name
      m_textSystemName = new Obbera.UI.Controls.TTextBox();
      m_textSystemName.Top   = buttonSearch.Top;
      m_textSystemName.Left  = m_textSystemID.Right + 15;
      m_textSystemName.Width = buttonSearch.Width;
      m_groupPC.Controls.Add(m_textSystemName);
      // resize
      if (m_programType == ProgramType.Industry)
      {
        // In Industry mode the customer-name and system-ID filters are hidden and the system-name
        // filter moves next to the customer ID. The hidden boxes keep empty text, so FillLocations
        // adds no condition for them.
        labelCustomerName.Hide();
        m_textCustomerName.Hide();
        labelSystemID.Hide();
        m_textSystemID.Hide();
        labelSystemName.Left = m_textCustomerID.Right + 15;
        m_textSystemName.Left = m_textCustomerID.Right + 15;
      }

      // button add locations
      m_buttonAddLocation = new Obbera.UI.Controls.TButtonX(_rm, "AddLocation");
      // Stays disabled until the device locations have been read and a PC row is checked (see
      // OnLocationPCCheck and ReadLocationsReadyMethod).
      m_buttonAddLocation.Enabled = false;
      m_buttonAddLocation.Click += new System.EventHandler(OnAddLocationClick);
      m_groupPC.Controls.Add(m_buttonAddLocation);
      // button select all on PC
      m_buttonSelectAll = new Obbera.UI.Controls.TButtonX(_rm, "SelectAll");
      m_buttonSelectAll.Enabled = true;
      m_buttonSelectAll.Click += new System.EventHandler(OnButtonSelectAll);
      m_groupPC.Controls.Add(m_buttonSelectAll);
      // button deselect all on PC
      m_buttonDeselectAll = new Obbera.UI.Controls.TButtonX(_rm, "DeselectAll");
      m_buttonDeselectAll.Enabled = true;
      m_buttonDeselectAll.Click += new System.EventHandler(OnButtonDeselectAll);
      m_groupPC.Controls.Add(m_buttonDeselectAll);
      // button display system
      m_buttonDisplaySystem = new Obbera.UI.Controls.TButtonX(_rm, "DisplaySystem");
      m_buttonDisplaySystem.Enabled = true;
      m_buttonDisplaySystem.Click += new System.EventHandler(OnButtonDisplaySystem);
      m_groupPC.Controls.Add(m_buttonDisplaySystem);
      // button change system
      m_buttonChangeSystem = new Obbera.UI.Controls.TButtonX(_rm, "ChangeSystem");
      m_buttonChangeSystem.Enabled = false;
      m_buttonChangeSystem.Click += new System.EventHandler(OnButtonChangeSystem);
      m_groupPC.Controls.Add(m_buttonChangeSystem);

      // datalist locations on PC
      m_dataListPC = new Obbera.UI.Controls.TDataList();
      // Check boxes, not row selection, choose which locations AddLocation copies.
      m_dataListPC.CheckBoxes = true;
      m_dataListPC.MultiSelect = false;
      m_dataListPC.Location = new Point(10, buttonSearch.Bottom + 10);
      // Industry lists sort by plant (customer shown ID), all other modes by shown system ID.
      m_dataListPC.OrderColumn  = m_programType == ProgramType.Industry ? "CustomerIDShown" : "SystemIDShown";
      // The layout is saved per device code, so each instrument keeps its own column layout;
      // Deactivate writes it back under the same key.
      m_dataListPC.Preferences = config.getValueLong("TDataList.PCLocationsV2" + m_iDevice, string.Empty);
      m_dataListPC.SetSelection("SystemIDShown", m_strActualSystemID);
      m_dataListPC.selectionEvent += new TDataListSelectionEventHandler(OnSelectionLocationsChanged);
      m_dataListPC.viewEvent      += new System.EventHandler(OnButtonDisplaySystem);
      m_dataListPC.changeEvent    += new System.EventHandler(OnButtonChangeSystem);
      m_dataListPC.ItemCheck      += new System.Windows.Forms.ItemCheckEventHandler(OnLocationPCCheck);
      //
      m_dataListPC.AddColumn(_rm, "Selected", -8,  "Selection");
      // The column order sets the sub-item indices stored in iColCustomerIDShown, iColSystemID and
      // iColSystemIDShown. Adding or moving a column here means updating those three values.
      switch (m_programType)
      {
        case ProgramType.Industry:
          m_dataListPC.AddColumn(_rm, "CustomerID", 0,   "CustomerID");
          m_dataListPC.AddColumn(_rm, "Plant", -12,      "CustomerIDShown");
          m_dataListPC.AddColumn(_rm, "CustomerName", 0, "LastName");
          m_dataListPC.AddColumn(_rm, "SystemID",     0, "SystemID");
          m_dataListPC.AddColumn(_rm, "SystemIDShown",0, "SystemIDShown");
          m_dataListPC.AddColumn(_rm, "Description",  -14, "Identifier");
          // Industry trace: Selected 0, CustomerID 1, Plant 2, CustomerName 3, SystemID 4,
          // SystemIDShown 5, Description 6. The default branch has the same positions, so only
          // iColSystemIDShown differs (6 against 5).
          iColCustomerIDShown = 2;
          iColSystemID        = 4;
          iColSystemIDShown   = 6;
          break;

        default:
          m_dataListPC.AddColumn(_rm, "CustomerID",     0,  "CustomerID");
          m_dataListPC.AddColumn(_rm, "CustomerIDShown",-12, "CustomerIDShown");
          m_dataListPC.AddColumn(_rm, "CustomerName",   -14, "LastName");
          m_dataListPC.AddColumn(_rm, "SystemID",       0,  "SystemID");
          m_dataListPC.AddColumn(_rm, "SystemIDShown",  -12,"SystemIDShown");
          m_dataListPC.AddColumn(_rm, "Description",    -14, "Identifier");
          iColCustomerIDShown = 2;
          iColSystemID        = 4;
          iColSystemIDShown   = 5;
          break;
      }
      m_dataListPC.AddColumn(_rm, "Street",    -14, "Street");
      // The order of ZIP code and city follows the address convention reported by
      // Address.IsZIPBeforeCity; nothing reads these columns by index.
      if (Address.IsZIPBeforeCity())
      {
        m_dataListPC.AddColumn(_rm, "ZIPCode" ,  -8, "ZIPCode");
        m_dataListPC.AddColumn(_rm, "City"    , -14, "City");
      }
      else
      {
        m_dataListPC.AddColumn(_rm, "City"    , -14, "City");
        m_dataListPC.AddColumn(_rm, "ZIPCode" ,  -8, "ZIPCode");
      }

      // fill grid with locations
      FillLocations(this, EventArgs.Empty);
      // The grid has already been filled by the FillLocations call just above; it is attached to
      // the group box only afterwards.
      m_groupPC.Controls.Add(m_dataListPC);
      
      // group box device
      m_groupDevice = new Infragistics.Win.Misc.UltraGroupBox();
      m_groupDevice.ViewStyle = GroupBoxViewStyle.WindowsVista;
      m_groupDevice.Text = SydaTia.Localize.GetText(_rm, "Tab.LocationsDevice.Text");
      m_groupDevice.Hide();
      m_modulPanel.Controls.Add(m_groupDevice);

      // datalist locations on device
      m_dataListDevice = new Obbera.UI.Controls.TDataList();
      // Hidden until a read succeeds; until then the info box occupies the same area.
      m_dataListDevice.Hide();
      m_dataListDevice.CheckBoxes = true;
      m_dataListDevice.MultiSelect = false;
      m_dataListDevice.Preferences = config.getValueLong("TDataList.DeviceLocations" + m_iDevice, string.Empty);
      m_dataListDevice.deleteEvent   += new System.EventHandler(OnButtonDelete);
      m_dataListDevice.ItemCheck     += new System.Windows.Forms.ItemCheckEventHandler(OnLocationDeviceCheck);
      m_dataListDevice.ItemChecked   += new System.Windows.Forms.ItemCheckedEventHandler(OnLocationDeviceChecked);
      // Column widths for the device list. For device codes 314 and 350, five of these widths are
      // set to 0 just below.
      int progType = -20;
      int progTypeDescr = -20;
      int streetType = -15;
      int zipType = -15;
      int cityType = -15;
      if (m_iDevice == 314 || m_iDevice == 350)
      {
        progTypeDescr = 0; // width = 0 = column will be hidden
        streetType = 0;
        zipType = 0;
        cityType = 0;
        progType = 0;
      }

      // Only code 3502010 shows the CanID column. The other codes give it width 0, but its text is
      // still parsed by the handlers.
      if (m_iDevice == 3502010)
      {
        m_dataListDevice.AddColumn(_rm, "Selected", -5, "Selected");
        m_dataListDevice.AddColumn(_rm, "CanID", -5, "CanID", TColumnOrder.Numeric);
      }
      else
      {
        m_dataListDevice.AddColumn(_rm, "Selected", -10, "Selected");
        m_dataListDevice.AddColumn(_rm, "CanID", 0, "CanID", TColumnOrder.Numeric);
      }
      // IsActive holds "*" for the active measuring place. The delete and activate handlers
      // compare against that exact text.
      m_dataListDevice.AddColumn(_rm, "IsActive",-5,"IsActive", TColumnOrder.Numeric);
      switch (m_programType)
      {
        case ProgramType.Industry:
          m_dataListDevice.AddColumn(_rm, "Plant", progType, "Folder");
          m_dataListDevice.AddColumn(_rm, "Description", -20, "SystemID");
          m_dataListDevice.AddColumn(_rm, "Unused", 0, "Identifier");
          break;
        case ProgramType.Instrument:
          m_dataListDevice.AddColumn(_rm, "CustomerIDShown", -15, "Folder");
          m_dataListDevice.AddColumn(_rm, "SystemIDShown", -15, "SystemID");
          m_dataListDevice.AddColumn(_rm, "Description", progTypeDescr, "Identifier");
          break;

        default:
          // Customer
          m_dataListDevice.AddColumn(_rm, "CustomerIDShown", 0, "Folder");
          m_dataListDevice.AddColumn(_rm, "SystemIDShown", -20, "SystemID");
          m_dataListDevice.AddColumn(_rm, "Description", progTypeDescr, "Identifier");
          break;
      }
      m_dataListDevice.AddColumn(_rm, "Street", streetType, "Street");
      if (Address.IsZIPBeforeCity())
      {
        m_dataListDevice.AddColumn(_rm, "ZIPCode", zipType, "ZIPCode");
        m_dataListDevice.AddColumn(_rm, "City", cityType, "City");
      }
      else
      {
        m_dataListDevice.AddColumn(_rm, "City", cityType, "City");
        m_dataListDevice.AddColumn(_rm, "ZIPCode", zipType, "ZIPCode");
      }
      
      // create dataset
      m_dataSetDevice = new System.Data.DataSet("DataSetRead");
      // The table gets every column the list binds to. ReadLocationThread and AddLocationToDevice
      // fill them by column name.
      System.Data.DataTable dataTable = new System.Data.DataTable("Read");
      dataTable.Columns.Add("Selected"  , typeof(string));
      dataTable.Columns.Add("CanID"     , typeof(string));
      dataTable.Columns.Add("IsActive"  , typeof(string));
      dataTable.Columns.Add("Folder"    , typeof(string));
      dataTable.Columns.Add("SystemID"  , typeof(string));
      dataTable.Columns.Add("SystemIDShown", typeof(string));
      dataTable.Columns.Add("Identifier", typeof(string));
      dataTable.Columns.Add("Street"    , typeof(string));
      dataTable.Columns.Add("ZIPCode"   , typeof(string));
      dataTable.Columns.Add("City"      , typeof(string));
      m_dataSetDevice.Tables.Add(dataTable);
      m_dataListDevice.DataSet = m_dataSetDevice;
      //
      m_groupDevice.Controls.Add(m_dataListDevice);

      // infobox
      m_infoBox = new Obbera.UI.Controls.TInfoBox();
      // The info box shows connection state and errors in place of the device list. Its button
      // opens the instrument configuration module and is shown only after connection errors.
      m_infoBox.ButtonText = SydaTia.Localize.GetText(_rm, "Button.ConfigureInstrument.Text");
      m_infoBox.Click += new System.EventHandler(OnButtonConfigureInstrumentClicked);
      m_infoBox.ShowButton = false;
      m_infoBox.Text = SydaTia.Localize.GetText(_rm, "Infobox.ConnectDevice.Text");
      m_groupDevice.Controls.Add(m_infoBox);

      // button delete from device
      m_buttonDelete = new Obbera.UI.Controls.TButtonX(_rm, "DeleteLocation");
      m_buttonDelete.Enabled = false;
      m_buttonDelete.Click += new System.EventHandler(OnButtonDelete);
      m_groupDevice.Controls.Add(m_buttonDelete);
      // button select all on device
      m_buttonSelectAllDelete = new Obbera.UI.Controls.TButtonX(_rm, "SelectAll");
      m_buttonSelectAllDelete.Enabled = false;
      m_buttonSelectAllDelete.Click += new System.EventHandler(OnButtonSelectAllDelete);
      m_groupDevice.Controls.Add(m_buttonSelectAllDelete);
      // button deselect all on device
      m_buttonDeselectAllDelete = new Obbera.UI.Controls.TButtonX(_rm, "DeselectAll");
      m_buttonDeselectAllDelete.Enabled = false;
      m_buttonDeselectAllDelete.Click += new System.EventHandler(OnButtonDeselectAllDelete);
      m_groupDevice.Controls.Add(m_buttonDeselectAllDelete);
      // button activate measplace
      m_buttonActivateMeasplace = new Obbera.UI.Controls.TButtonX(_rm, "ActivateMeasplace");
      // Disabled until OnLocationDeviceChecked finds a valid set of checked rows.
      m_buttonActivateMeasplace.Enabled = false;
      // The initial visibility comes from the module index; OnTimer later replaces it with
      // IsActivateButtonVisible after each connect.
      m_buttonActivateMeasplace.Visible = this.GetIndex() == Obbera.App.Index.LoadDevice_3700;
      m_buttonActivateMeasplace.Click += OnButtonActivateMeasplace;
      m_groupDevice.Controls.Add(m_buttonActivateMeasplace);

      // group boxes
      OnResize(this, null);
      // One initial layout pass, then the layout follows every resize of the host panel.
      m_modulPanel.Resize += new System.EventHandler(OnResize);

      // open port to instrument
      m_device = OpenDevice();
      // OpenDevice returns null for unknown codes or when a subclass cannot open the device.
      // OnTimer then retries opening on its next run.
      if (m_device != null)
      {
      	m_device.LogMessage += new LogEvent(this.OnLogMessage);
      }

      // timer
      m_bInTimer = false;
      // USB arrival and removal call OnTimer directly, so a plugged-in instrument is tried at once
      // instead of waiting for the next tick.
      m_usbNotifier = new USBNotifier();
      m_usbNotifier.Arrived += new System.EventHandler(OnTimer);
      m_usbNotifier.Removed += new System.EventHandler(OnTimer);
      m_timer = new System.Windows.Forms.Timer();
      // The first tick comes after 100 ms. OnTimer then sets 1000 ms after queuing a read and 5000
      // ms after failures.
      m_timer.Interval = 100;
      m_timer.Enabled = true;
      m_timer.Tick += new System.EventHandler(OnTimer);

      panel.ResumeLayout();
      m_groupPC.Show();
      m_groupDevice.Show();

      Cursor.Current = Cursors.Default;
      return 0;
    }
           
    protected virtual string GetHeaderLine()
    {
      // Unknown codes fall through the switch with this fallback. Example: code 999 gives "device
      // unknown999". Codes 320 and 330 choose the same two texts by program type.
      string headerLine = "device unknown" + m_iDevice.ToString();
      switch (m_iDevice)
      {
        case 314:
          headerLine = SydaTia.Localize.GetText(_rm, "LoadDevice314");
          break;
        case 330:
          if (m_programType == ProgramType.Industry)
          {
            headerLine = SydaTia.Localize.GetText(_rm, "LoadDevice335");
          }
          else
          {
            headerLine = SydaTia.Localize.GetText(_rm, "LoadDevice330");
          }
          break;
        case 320:
          if (m_programType == ProgramType.Industry)
          {
            headerLine = SydaTia.Localize.GetText(_rm, "LoadDevice335");
          }
          else
          {
            headerLine = SydaTia.Localize.GetText(_rm, "LoadDevice330");
          }
          break;
        case 350:
          headerLine = SydaTia.Localize.GetText(_rm, "LoadDevice350");
          break;
        case 3502010:
          headerLine = SydaTia.Localize.GetText(_rm, "LoadDevice350");
          break;
        case 560:
          headerLine = SydaTia.Localize.GetText(_rm, "LoadDevice560");
          break;
      }
      return headerLine;
    }

    private void OnLocationDeviceChecked(object sender, ItemCheckedEventArgs e)
    {
      // next measurement places can only be activated, if exactly one
      // measuring box is checked
      if(m_dataListDevice.CheckedItems!=null && m_dataListDevice.CheckedItems.Count >0)
      {
        // This assignment already disables the button when IsActivateButtonVisible is false. The
        // loop below can only disable it further.
        m_buttonActivateMeasplace.Enabled = IsActivateButtonVisible;
        // Enables activation only if every checked row is on a different measuring box (CanID) and
        // each box passes IsActivationPossibleOnThisBox. Example: checked rows with CanID 1 and 2
        // keep it enabled; two checked rows with CanID 1 disable it. Also called with null
        // arguments after an add run.
        IList<int> checkedCanIDs = new List<int>();
        for(int i=0; i < m_dataListDevice.CheckedItems.Count; i++)
        {
          var row = m_dataListDevice.Items[m_dataListDevice.CheckedItems[i].Index];
          // int.Parse throws on a CanID cell that is not a number.
          int iCanID = int.Parse(row.SubItems[iColDeviceCanId].Text);          
          // Short-circuit evaluation means IsActivationPossibleOnThisBox is called only when the
          // button is visible. The base version throws, so a subclass that shows the button must
          // override it.
          if(IsActivateButtonVisible && !IsActivationPossibleOnThisBox(iCanID))
          {
            m_buttonActivateMeasplace.Enabled = false;
            return;
          }
          if (!checkedCanIDs.Contains(iCanID))
          {
            checkedCanIDs.Add(iCanID);
          }
          else
          {
            m_buttonActivateMeasplace.Enabled = false;
            return;
          }
        }
      }
      else
      {
        m_buttonActivateMeasplace.Enabled = false;
      }
    }

    /// <summary>
    /// check if SetActiveLocation() can be executed for checked items
    /// </summary>
    protected virtual bool IsActivationPossibleOnThisBox(int iCanId)
    {
      // The base class gives no answer. OnLocationDeviceChecked reaches this method only when
      // IsActivateButtonVisible is true.
      throw new NotImplementedException("IsActivationPossible");
    }

    /// <summary>
    /// activates all checked measurement places
    /// </summary>
    private void OnButtonActivateMeasplace(object sender, EventArgs e)
    {
      // For each checked row, builds a location from its folder, name and CanID and sends it to
      // SetActiveLocation. Then, among the rows on the same box, checked rows are marked "*" and
      // the others are cleared. Example: on box 2, row A is checked and row B was active; A gets
      // "*" and B "". A DeviceException stops the loop and shows message 17039; other exceptions
      // are not caught here.
      Cursor.Current = Cursors.WaitCursor;
      try
      {        
        for (int i = 0; i < m_dataListDevice.CheckedItems.Count; i++)
        {          
          int canID = int.Parse(m_dataListDevice.Items[m_dataListDevice.CheckedItems[i].Index].SubItems[iColDeviceCanId].Text);

          var location = new LocationDescr()
                {
                  strLocation = m_dataListDevice.Items[m_dataListDevice.CheckedItems[i].Index].SubItems[iColDeviceLocation].Text,
                  strFolder = m_dataListDevice.Items[m_dataListDevice.CheckedItems[i].Index].SubItems[iColDeviceFolder].Text,
                  CanID = int.Parse(m_dataListDevice.Items[m_dataListDevice.CheckedItems[i].Index].SubItems[iColDeviceCanId].Text)
                };

          // Activation is sent to the device first; the IsActive marks in the list change only
          // after the call returns without an exception.
          SetActiveLocation(location);
          
          // since only one location can be active at a time, all other
          // measurement places have to be unchecked!
          foreach(ListViewItem row in m_dataListDevice.Items)
          {
            // Only rows on the same CanID are touched, so active marks on other boxes stay as they
            // are.
            if(int.Parse(row.SubItems[iColDeviceCanId].Text) == canID)
            {
              if(m_dataListDevice.CheckedItems.Contains(row))
              {
                row.SubItems[iColDeviceActive].Text = "*";
              }
              else
              {
                row.SubItems[iColDeviceActive].Text = "";
              }
            }
          }
        }
      }
      catch (DeviceException)
      {
        Cursor.Current = Cursors.Default;
        Error.showError(_rm, 17039);
      }
      Cursor.Current = Cursors.Default;
    }

    /// <summary>
    /// sets one measurement place active, overridden for obbera 350_2010
    /// </summary>
    protected virtual void SetActiveLocation(LocationDescr location)
    {
      // The base class throws; OnButtonActivateMeasplace is the only caller shown.
      throw new NotImplementedException("SetActiveLocation");
    }
    
    public override bool Deactivate()
    {
      // Closing is refused while an add run is in progress; the caller must keep the screen.
      if (m_bAdding)
      {
        return false;
      }
      // While the timer or a device operation still holds m_bInTimer, a modal wait dialog is shown
      // repeatedly. After the 31st showing the method returns false and leaves everything active.
      int counter = 0;
      while (m_bInTimer)
      {
        WaitUSBDialog waitUSBDialog = new WaitUSBDialog();
        waitUSBDialog.ShowDialog();
        counter++;
        if (counter > 30)
        {
          return false;
        }
      }
      
      // Removing a newly created delegate works because delegates compare equal when they have the
      // same target and method.
      m_modulPanel.Resize -= new System.EventHandler(OnResize);
      m_timer.Enabled = false;
      m_usbNotifier.Arrived -= new System.EventHandler(OnTimer);
      m_usbNotifier.Removed -= new System.EventHandler(OnTimer);
      m_timer.Tick -= new System.EventHandler(OnTimer);
      // Disposing the device closes its connection before the reference is dropped.
      if (m_device != null)
      {
        m_device.Dispose();
      }
      m_device = null;

      // The preferences are read from the lists here, so this must happen before the lists are
      // disposed below.
      DB.Config config = new DB.Config(_database);
      config.setValueLong("TDataList.PCLocationsV2" + m_iDevice, m_dataListPC.Preferences);
      config.setValueLong("TDataList.DeviceLocations" + m_iDevice, m_dataListDevice.Preferences);
      m_usbNotifier.Dispose();
      m_usbNotifier = null;
      // dispose of all controls
      m_modulPanel.Controls.Clear();

      // dispose
      m_groupPC.Dispose();
      m_groupDevice.Dispose();
      m_buttonAddLocation.Dispose();
      m_buttonSelectAll.Dispose();
      m_buttonDeselectAll.Dispose();
      m_buttonDisplaySystem.Dispose();
      m_buttonChangeSystem.Dispose();
      m_buttonDelete.Dispose();
      m_buttonSelectAllDelete.Dispose();
      m_buttonDeselectAllDelete.Dispose();
      m_buttonActivateMeasplace.Dispose();
      m_dataListDevice.Dispose();
      m_buttonAddLocation = null;
      m_buttonSelectAll = null;
      m_buttonDeselectAll = null;
      m_buttonDisplaySystem = null;
      m_buttonChangeSystem = null;
      m_buttonDelete = null;
      m_buttonSelectAllDelete = null;
      m_buttonActivateMeasplace = null;
      m_buttonDeselectAllDelete = null;
      m_dataListPC = null;
      m_dataListDevice = null;
      m_groupPC = null;
      m_groupDevice = null;
      m_timer = null;
      m_device = null;
      m_dataSetDevice = null;
      m_infoBox = null;
      return true;
    }

    private void OnResize(Object sender, System.EventArgs e)
    {
      // PC
      m_groupPC.Left = 5;
      // The PC group takes the upper half of the panel and the device group fills the rest. Each
      // group has its button row 40 px above its bottom edge, and its list fills the space above
      // that row. Example with panel height 600: PC group top 10, height 280, bottom 290; device
      // group top 310, height 600 − 310 − 10 = 280.
      m_groupPC.Top  = 10;
      m_groupPC.Width  = m_modulPanel.Width - 16;
      m_groupPC.Height = (m_modulPanel.Height / 2) - 20;
      // add location button
      m_buttonAddLocation.Left = 10;
      m_buttonAddLocation.Top  = m_groupPC.Height - 40;
      // select all button
      m_buttonSelectAll.Left = m_buttonAddLocation.Right + 15;
      m_buttonSelectAll.Top  = m_buttonAddLocation.Top;
      // deselect all button
      m_buttonDeselectAll.Left = m_buttonSelectAll.Right + 15;
      m_buttonDeselectAll.Top  = m_buttonAddLocation.Top;
      // display button
      m_buttonDisplaySystem.Left = m_buttonDeselectAll.Right + 15;
      m_buttonDisplaySystem.Top  = m_buttonAddLocation.Top;
      // change button
      m_buttonChangeSystem.Left  = m_buttonDisplaySystem.Right + 15;
      m_buttonChangeSystem.Top   = m_buttonAddLocation.Top;
      // datalist locations on PC
      m_dataListPC.Width  = m_groupPC.Width - 26;
      // The PC list starts below the search row set in Activate and ends 10 px above the button
      // row.
      m_dataListPC.Height = m_buttonAddLocation.Top - m_dataListPC.Top - 10;
      // Device
      m_groupDevice.Left = m_groupPC.Left;
      m_groupDevice.Top  = m_groupPC.Bottom + 20;
      m_groupDevice.Width  = m_modulPanel.Width - 16;
      m_groupDevice.Height = m_modulPanel.Height - m_groupDevice.Top - 10;
      // delete button
      m_buttonDelete.Left = 10;
      m_buttonDelete.Top  = m_groupDevice.Height - 40;
      // select all button
      m_buttonSelectAllDelete.Left = m_buttonDelete.Right + 15;
      m_buttonSelectAllDelete.Top  = m_buttonDelete.Top;
      // deselect all button
      m_buttonDeselectAllDelete.Left = m_buttonSelectAll.Right + 15;
      m_buttonDeselectAllDelete.Top  = m_buttonDelete.Top;
      // change button for next measurement place
      m_buttonActivateMeasplace.Left = m_buttonDeselectAllDelete.Right + 15;
      m_buttonActivateMeasplace.Top  = m_buttonDelete.Top;
      // datalist locations on device
      m_dataListDevice.Left = 10;
      m_dataListDevice.Top  = 30;
      m_dataListDevice.Width  = m_groupDevice.Width - 26;
      m_dataListDevice.Height = m_buttonDelete.Top - m_dataListDevice.Top - 10;

      // The info box covers exactly the device list's area, so showing one and hiding the other
      // swaps them in place.
      m_infoBox.Bounds = m_dataListDevice.Bounds;
    }

    //--------------------------- timer stuff ---------------------------

    private void OnTimer(object sender, System.EventArgs e)
    {
      // Runs in two modes. Before the locations are read, it opens and connects the device, checks
      // it is allowed, and queues the background read. After the read, it only checks that the
      // device is still alive. The m_bInTimer check ignores ticks and USB events while a previous
      // run, a read, an add or a delete is still using the device.
      if (m_bInTimer)
      {
        return;
      }
      if (!m_bLocationsRead)
      {
        try
        {
          // On success this stays true after the method returns and is cleared by
          // ReadLocationThread when the read finishes, so ticks in between do nothing.
          m_bInTimer = true;
          // open port to instrument if not yet done
          if (m_device == null)
          {
            using (var waitCursor = new ObberaWaitCursor(false))
            {
              m_device = OpenDevice();
              if (m_device == null)
              {
                throw new Exception(SydaTia.Localize.GetText(_rm, "Infobox.NoConnection.Text"));
              }
              m_device.LogMessage += new LogEvent(this.OnLogMessage);
            }
          }
          // Connect and clock synchronization are repeated on every connect attempt.
          m_device.Connect();
          m_device.SynchronizeTime();
          // check if connection is allowed
          if (!IsConnectionAllowed())
          {
            // The instrument is connected but not accepted: the configuration button is shown, the
            // connection is closed, and the check is retried every 5 s.
            m_infoBox.ShowButton = true;
            m_infoBox.Text = SydaTia.Localize.GetText(_rm, "Info.DeviceNotSupported.Text");
            m_device.Disconnect();
            m_bInTimer = false;
            m_timer.Interval = 5000;
            return;
          }

          // show / hide measuring box activation button depending on DeviceType          
          m_buttonActivateMeasplace.Visible = this.IsActivateButtonVisible;
          // enable / disable adding locations depending on DeviceType
          m_buttonAddLocation.Enabled = this.IsAddingLocationsAllowed;
          // An IsAlive failure here ends in the catch below with its message in the info box.
          m_device.IsAlive();
          m_infoBox.ShowButton = false;
          m_infoBox.Text = SydaTia.Localize.GetText(_rm, "Infobox.ReadLocations.Text");
          // The UI culture is passed along so the worker thread produces error texts in the same
          // language.
          ThreadPool.QueueUserWorkItem(ReadLocationThread, SydaTia.Localize.Language);
          // After the read is queued, the timer slows to 1000 ms for alive polling.
          m_timer.Interval = 1000;
        }
        catch (Exception ex)
        {
          // Every failure, including the null from OpenDevice turned into an exception above,
          // shows its message with the configuration button and retries after 5 s. The device
          // object is kept and reused unless SetDeviceToNullAfterExceptionOccured asks for a fresh
          // one.
          m_infoBox.ShowButton = true;
          m_infoBox.Text = ex.Message;
          if (m_device != null)
          {
            m_device.Disconnect();
            if (this.SetDeviceToNullAfterExceptionOccured)
            {
              m_device = null;
            }
          }
          m_bInTimer = false;
          m_timer.Interval = 5000;
        }
      }
      else
      {
        // Alive-polling mode. Any IsAlive exception counts as a disconnect.
        m_bInTimer = true;
        // check if device is alive
        try
        {
          m_device.IsAlive();
        }
        catch // not alive
        {
          // The device lists are cleared and m_bLocationsRead is reset, so the next tick, 5 s
          // later, goes back to connect-and-read mode.
          m_device.Disconnect();
          m_infoBox.ShowButton = true;
          m_infoBox.Text = SydaTia.Localize.GetText(_rm, "Infobox.Disconnected.Text");
          // delete list
          m_dataSetDevice.Clear();
          m_dataListDevice.Items.Clear();
          m_bLocationsRead = false;
          m_buttonAddLocation.Enabled = false;
          m_buttonDelete.Enabled = false;
          m_dataListDevice.Hide();
          m_infoBox.Show();
          m_timer.Interval = 5000;
        }
        m_bInTimer = false;
      }
    }

    public virtual bool IsConnectionAllowed() { return true; }

    protected virtual bool IsActivateButtonVisible
    {
      get {return false;}
    }

    protected virtual ElnoRex.Device OpenDevice()
    {
      switch (m_iDevice)
      {
        case 314 :
          DB.Config config314 = new DB.Config(_database);
          return new ElnoRex.Obbera350.Obbera350(config314.Connection350, true, (Country350)config314.Country350, config314.LogCommunication);
        case 350 :
          DB.Config config350 = new DB.Config(_database);
          return new ElnoRex.Obbera350.Obbera350(config350.Connection350, false, (Country350)config350.Country350, config350.LogCommunication);
        case 560 :
          DB.Config config560 = new DB.Config(_database);
          return new ElnoRex.Obbera560.Obbera560(Convert.ToInt32(config560.getValue("Obbera560.Connection", "0")), config560.Baudrate560);
        default  :
          return null;
      }
    }

    private void ReadLocationThread(object obj)
    {
      // Thread-pool threads do not inherit the UI culture, so the culture is set here before any
      // localized text is produced.
      SydaTia.Localize.Language = (CultureInfo)obj;

      int iLocations = 0;
      try
      {
        string name           = m_device.Name;
        // The device's own limit replaces the default of 400 used by AddLocation.
        m_iMaxAllowedLocations = m_device.MaxAllowedLocations;
        var location = m_device.GetAllLocations();
        // The table is emptied before refilling so rows from an earlier read are not duplicated.
        m_dataSetDevice.Clear();
        var dataTable = m_dataSetDevice.Tables["Read"];
        iLocations = location.Length;
        for (int i = 0; i < iLocations; i++)
        {
          var row = dataTable.NewRow();
          row["CanID"]        = location[i].CanID.ToString();
          // "*" marks the active measuring place. The delete and activate handlers check this
          // exact text.
          row["IsActive"]     = location[i].IsActiveMeasurePlace ? "*" : "";
          row["Folder"]       = location[i].strFolder;
          row["SystemID"]     = location[i].strLocation;
          row["Identifier"]   = location[i].strName;
          row["Street"]       = location[i].strRoad;
          row["ZIPCode"]      = location[i].strZIP;
          row["City"]         = location[i].strCity;
          dataTable.Rows.Add(row);
        }
        // Set only after all rows are added, so OnTimer switches to alive polling only after a
        // complete read.
        m_bLocationsRead = true;
      }
      catch (DeviceException ex)
      {
        m_bInTimer = false;
        m_device.Disconnect();
        // A device without location support stops the timer entirely, so no further connect
        // attempts are made.
        if (ex.DeviceError == DeviceError.NoLocationsSupported)
        {
          m_timer.Enabled = false;
        }
        // Deactivate sets the list to null, so no result is handed to the UI after the screen has
        // closed.
        if (m_dataListDevice != null)
        {
          m_modulPanel.Invoke(m_ReadLocations, ex.Message);
        }
        return;
      }
      catch (Exception ex)
      {
        m_bInTimer = false;
        m_device.Disconnect();
        if (m_dataListDevice != null)
        {
          m_modulPanel.Invoke(m_ReadLocations, ex.Message);
        }
        return;
      }
      m_bInTimer = false;
      if (m_dataListDevice != null)
      {
        m_modulPanel.Invoke(m_ReadLocations, string.Empty);
      }
    }

    private void ReadLocationsReadyMethod(string strInfoText)
    {
      // Rebinding the DataSet makes the list show the rows the worker wrote into the table.
      m_dataListDevice.DataSet = m_dataSetDevice;
      // Non-empty text is the error message from the worker. The message replaces the list and the
      // delete-side buttons stay as they were.
      if (strInfoText.Length > 0)
      {
        m_infoBox.Text = strInfoText;
        m_infoBox.Show();
        m_dataListDevice.Hide();
      }
      else
      {
        m_infoBox.Hide();
        m_dataListDevice.Show();
        SetObbera330_2010Columns();
      }
      // After a read, the add button is re-enabled when any PC row is already checked, because
      // OnLocationPCCheck kept it disabled while no locations were read.
      int count = m_dataListPC.Items.Count;
      for (int i = 0; i < count; i++)
      {
        if (m_dataListPC.Items[i].Checked)
        {
          m_buttonAddLocation.Enabled = this.IsAddingLocationsAllowed;
        }
      }
      // Select/deselect on the device side only make sense when the read succeeded and returned
      // rows.
      if (m_dataListDevice.Items.Count > 0 && strInfoText.Length == 0)
      {
        m_buttonSelectAllDelete.Enabled = true;
        m_buttonDeselectAllDelete.Enabled = true;
      }
      SetObbera330_2010Columns();
    }

    //--------------------------- fill PC location list ---------------------------

    private void FillLocations(Object sender, System.EventArgs e)
    {
      // Builds and runs the PC query. Each non-empty filter becomes a prefix LIKE: "*" becomes
      // "%", "?" becomes "_", a quote is doubled so it stays inside the literal, and "%" is
      // appended. Example: customer ID "12*4" gives Customer.CustomerIDShown LIKE '12%4%'. The
      // customer-system join is always appended. It returns early during an add run because
      // AddLocation reads the PC rows by position.
      if (m_bAdding)
      {
        return;
      }
      // create search statement
      FieldList fieldList = new FieldList();
      fieldList.AddField("Customer.CustomerIDShown", m_textCustomerID.Text);
      fieldList.AddField("Customer.LastName"       , m_textCustomerName.Text);
      fieldList.AddField("System.SystemIDShown"    , m_textSystemID.Text);
      fieldList.AddField("System.Identifier"       , m_textSystemName.Text);
      string strSelect = 
        "SELECT System.Selection, System.SystemID, System.SystemIDShown, System.CustomerID, Customer.CustomerIDShown, Customer.LastName, System.Identifier, ";
      // Industry lists take the address from the customer; all other modes take it from the
      // system.
      if (m_programType == ProgramType.Industry)
      {
        strSelect += "Customer.Street, Customer.ZIPCode, Customer.City";
      }
      else
      {
        strSelect += "System.Street, System.ZIPCode, System.City";
      }
      strSelect += " FROM Customer, System ";
      // True while no WHERE clause has been written yet. It decides whether the next condition
      // starts with WHERE or AND.
      bool bWhere = true;
      for (int i = 0; i < fieldList.Count; i++)
      {
        if (fieldList.GetField(i).Length > 0)
        {
          if (!bWhere)
          {
            strSelect += " AND ";
          }
          else
          {
            strSelect += " WHERE ";
            bWhere = false;
          }
          strSelect += fieldList.GetFieldName(i) + " LIKE '" + fieldList.GetField(i).Replace("*" , "%").Replace("?" , "_").Replace("'", "''") + "%'";
        }
      }
      // The join condition is added in both cases, after the filter conditions.
      if (bWhere)
      {
        strSelect += " WHERE Customer.CustomerID = System.CustomerID";
      }
      else
      {
        strSelect += " AND Customer.CustomerID = System.CustomerID";
      }
      // fill grid
      m_dataListPC.DataSet = _database.FillDataSet(strSelect);
      m_dataListPC.SetSelection("SystemID", m_strActualSystemID);
      m_dataListPC.Focus();
    }

    private void OnAddLocationClick(object sender, EventArgs e)
    {
      // A click during a run only requests cancellation; AddLocation checks the flag before each
      // location.
      if (m_bAdding)
      {
        m_bCancel = true;
        return;
      }
      if (m_dataListPC != null && m_dataListPC.CheckedItems != null)
      {
        // Progress starts at 1 of the number of checked rows.
        OnProgress(1, m_dataListPC.CheckedItems.Count, true);
        bool bTooLong = false;
        for (int i = 0; i < m_dataListPC.CheckedItems.Count; i++)
        {
          string strCustomerID = m_dataListPC.CheckedItems[i].SubItems[iColCustomerIDShown].Text;
          string strSystemID = m_dataListPC.CheckedItems[i].SubItems[iColSystemIDShown].Text;
          // Checks the IDs against the device limit before anything is written. If any would be
          // cut, question 17036 lets the user abort.
          if (strCustomerID.Length > m_iLocationNameLength || strSystemID.Length > m_iLocationNameLength)
          {
            bTooLong = true;
          }
        }
        if (bTooLong && !Error.showQuestion(m_modulPanel, _rm, 17036))
        {
          return;
        }
        m_bAdding = true;
        m_bCancel = false;
        // AddLocation runs on the UI thread and returns when the whole run has ended. The activate
        // button's state is then recomputed from the device rows that are still checked.
        AddLocation();
        OnLocationDeviceChecked(this, null);
      }
    }

    /// <summary>
    /// Adds all selected locations from PC-database to device
    /// </summary>
    private void AddLocation()
    {
      // Copies every checked PC row to the device. If no row is checked, it clears m_bAdding and
      // returns without touching the device. Otherwise each checked row is read from the database
      // and turned into a location. A location already in the device table is updated; a new one
      // is added until the table reaches the limit. LoadLocationsDone restores the buttons in all
      // cases.
      int iNr = m_dataListPC.Items.Count;
      int iSelected = 0;
      int i;
      for (i = 0; i < iNr; i++)
      {
        if (m_dataListPC.Items[i].Checked)
        {
          iSelected++;
        }
      }
      if (iSelected == 0)
      {
        m_bAdding = false;
        return;
      }
      Cursor.Current = Cursors.WaitCursor;
      // During the run the add button becomes a cancel button; the other buttons are disabled so
      // no other list operation runs meanwhile.
      m_buttonAddLocation.Text = SydaTia.Localize.GetText(_rm, "Button.Cancel.Text");
      m_buttonSelectAll.Enabled = false;
      m_buttonDeselectAll.Enabled = false;
      m_buttonSelectAllDelete.Enabled = false;
      m_buttonDeselectAllDelete.Enabled = false;
      m_buttonDisplaySystem.Enabled = false;
      m_buttonChangeSystem.Enabled = false;
      m_buttonDelete.Enabled = false;
      m_buttonAddLocation.Refresh();

      var dataTableDevice = m_dataSetDevice.Tables["Read"];
      HeatingSystem heatingSystem = new HeatingSystem(_database);
      Customer customerObj = new Customer(_database);

      // The four error flags collect per-location failures reported by FindErrorReason.
      // LoadLocationsDone shows one message for each kind after the run.
      m_bSystemFolder = false;
      m_bRefrigerantNotAvail = false;
      m_bFuelNotAvail = false;
      m_bInvalidCharacters = false;

      // A CanID of -1 skips the copy loop, but LoadLocationsDone still runs to restore the
      // buttons.
      int iCanID = this.GetCanId();

      if (iCanID != -1)
      {
        try
        {
          // Keeps OnTimer away from the device during the writes; LoadLocationsDone clears it.
          m_bInTimer = true;
          int iLocations = 0;
          for (i = 0; i < iNr; i++)
          {
            // stop reading system by pressing cancel button
            if (m_bCancel)
            {
              // Cancelling leaves the locations already written on the device and in the table.
              break;
            }

            if (m_dataListPC.Items[i].Checked)
            {
              iLocations++;
              OnProgress(iLocations, iSelected, true);
              // The shown system ID, cut to the device limit, is the key used to match and to name
              // the location.
              string strSystemIDPC = GetSystemIDPC(i);
              // The internal system ID from the hidden column is what the database lookup needs.
              string strSystemID = m_dataListPC.Items[i].SubItems[iColSystemID].Text;
              // read system information from database
              FieldList fields = heatingSystem.GetSystemDetails(strSystemID, false);
              // read customer information from database
              FieldList fieldsCustomer = customerObj.GetCustomerDetails(fields.GetField("CustomerID"), false);
              // Builds the location from system and customer data; which fields are used depends
              // on program type and device type.
              LocationDescr location = this.ReadLocationDB(iCanID, strSystemIDPC, fields, fieldsCustomer);
              // May show the fuel dialog. If the user cancels it, it throws and the outer catch
              // ends the run.
              location = this.CheckAndUpdateFuelName(heatingSystem, ref fields, location);
              int iLineOnDevice = this.FindLocationOnDevice(
                                dataTableDevice, location, iCanID, strSystemIDPC);
              // A match in the device table means the location already exists, so it is changed in
              // place instead of added twice.
              if (iLineOnDevice > -1)
              {
                try
                {
                  // A DeviceException raised here marks the PC row through FindErrorReason.
                  // Unknown error kinds are rethrown there and end the run.
                  m_device.ChangeLocation(location);
                }
                catch (DeviceException ex)
                {
                  this.FindErrorReason(i, ex);
                }
                // The list row is updated whether or not ChangeLocation succeeded.
                this.UpdateAddressDataOnDeviceList(location, iLineOnDevice, dataTableDevice);
              }
              else
              {
                // The limit is checked against the table's row count. Example: with 400 allowed
                // and 400 rows, message 17012 is shown and the run stops; earlier locations stay
                // written.
                if (dataTableDevice.Rows.Count >= m_iMaxAllowedLocations)
                {
                  m_bInTimer = false;
                  OnProgress(-1, 100, false);
                  Cursor.Current = Cursors.Default;
                  m_buttonAddLocation.Enabled = this.IsAddingLocationsAllowed;
                  Error.showError(m_modulPanel, _rm, 17012);
                  break;
                }
                // The device write happens inside this call, and the table row is added only if
                // the write succeeds.
                this.AddLocationToDevice(dataTableDevice, iCanID, i, strSystemIDPC, fields, fieldsCustomer, location);
              }
            }
          }
        }
        catch (DeviceException ex)
        {
          m_bInTimer = false;
          OnProgress(-1, 100, false);
          Cursor.Current = Cursors.Default;
          // A fuel error or the user's cancel of the fuel dialog ends the run silently; any other
          // device error is shown with its text.
          if (ex.DeviceError != DeviceError.FuelNotAvaliableOnDevice && ex.Message != USER_CANCELED)
          {
            Error.showErrorText(m_modulPanel, _rm, 17003, ex.Message);
          }
        }
      }
      LoadLocationsDone();
    }

    private LocationDescr CheckAndUpdateFuelName(HeatingSystem heatingSystem, ref FieldList fields, LocationDescr location)
    {
      // A fuel the device does not know makes the user choose a replacement. The first list entry
      // stands for "no fuel" and is stored as an empty string. The choice is written into both the
      // system fields and the location, and question 17043 decides whether the database is updated
      // too. Cancelling throws a DeviceException marked with USER_CANCELED.
      if(!this.IsFuelAvailableOnDevice(location.Fuel))
      {
        // Array for List
        string[] values = new string[this.FuelNames.Length + 1];
        // The "no fuel" entry goes first, so it is also the dialog's default selection.
        values[0] = SydaTia.Localize.GetText(_rm, "NoFuel.Text");
        for (int j = 0; j < this.FuelNames.Length; j++)
        {
          values[j + 1] = this.FuelNames[j];
        }
        // values for dialog box
        var info = SydaTia.Localize.GetText(_rm, "Info.SelectFromListFuelName.Text").Replace("#", location.Fuel);
        // The "#" in each resource text is replaced, by the PC fuel name in the info and by the
        // location name in the header.
        var header = SydaTia.Localize.GetText(_rm, "Header.SelectFromListFuelName.Text").Replace("#", location.strLocation);
        using (var selectFuelName = new SelectFromListDialog(values, values[0], info, header))
        {
          selectFuelName.ShowDialog();
          if (selectFuelName.DialogResult == DialogResult.OK)
          {
            string selectedValue = selectFuelName.SelectedValue;
            // The chosen value is compared with the "no fuel" text, so choosing that entry clears
            // the fuel.
            if (selectedValue == values[0])
            {
              selectedValue = string.Empty;
            }
            fields.SetField("FurnaceFuel", selectedValue);
            location.Fuel = selectedValue;
            // save new fuel setting in database
            if (Error.showQuestion(_rm, 17043))
            {
              // A failed save only shows message 17044; the location is still sent with the new
              // fuel.
              if (!heatingSystem.Update(fields))
              {
                Error.showError(_rm, 17044);
              }
            }
          }
          else
          {
            throw new DeviceException(DeviceError.FuelNotAvaliableOnDevice, USER_CANCELED);
          }
        }
      }
      return location;
    }

    protected virtual int GetCanId()
    {
      // Base value for the measuring box used for new locations. A subclass returning -1 makes
      // AddLocation skip the copy loop.
      return 1;
    }

    /// <summary>
    /// Returns the checked system ID from the PC list
    /// </summary>
    private string GetSystemIDPC(int iRow)
    {
      // Reads the shown system ID of the given PC row and cuts it to the device name length.
      string strSystemIDPC = m_dataListPC.Items[iRow].SubItems[iColSystemIDShown].Text;
      if (strSystemIDPC.Length > m_iLocationNameLength)
      {
        strSystemIDPC = strSystemIDPC.Substring(0, m_iLocationNameLength);
      }
      return strSystemIDPC;
    }

    /// <summary>
    /// Finds the row number of location parameters on the device
    /// </summary>
    private int FindLocationOnDevice(System.Data.DataTable dataTableDevice, LocationDescr location, int iCanID, string strSystemIDPC)
    {
      // Linear scan returning the first matching row index, or -1. Matching ignores case and
      // surrounding spaces, and the rules depend on program type. Industry compares location name,
      // folder and CanID, all cut to the name length. Instrument compares the shown system ID and
      // folder. Other modes compare the system ID, plus the folder for three device types.
      for (int i = 0; i < dataTableDevice.Rows.Count; i++)
      {
        var row = dataTableDevice.Rows[i];
        string canID  = row["CanID"] as string;
        string strLocation = row["Folder"] as string;
        string strMeaspoint = row["SystemID"] as string;
        switch (m_programType)
        {
          case ProgramType.Industry:
            // For code 350 the row's folder is replaced by the location's own folder, so the
            // folder test always passes; plant is not stored on that device (see
            // AddLocationToDevice).
            if (m_iDevice == 350)
            {
              strLocation = location.strFolder;
            }
            else if (m_iDevice != 3502010)
            {
              // For codes other than 350 and 3502010 the row's CanID is replaced by iCanID.
              // ReadLocationDB also gave the location iCanID, so the CanID test always passes for
              // these codes.
              canID = iCanID.ToString();
            }
            // For code 330, an empty folder on the device clears the location's folder as well, so
            // the folder test passes.
            if ((m_iDevice == 330) && strLocation.Length == 0)
            {
              location.strFolder = string.Empty;
            }
            // Plant and SystemID
            strMeaspoint = strMeaspoint.Trim();
            // Both device values are cut to the name length like the PC values, so a long plant or
            // site name still matches its stored, shortened form.
            strLocation = strLocation.Trim();
            if (strMeaspoint.Length > m_iLocationNameLength)
            {
              strMeaspoint = strMeaspoint.Substring(0, m_iLocationNameLength);
            }
            if (strLocation.Length > m_iLocationNameLength)
            {
              strLocation = strLocation.Substring(0, m_iLocationNameLength);
            }
            if (strMeaspoint.ToUpper().Trim() == location.strLocation.ToUpper().Trim() &&
                strLocation.ToUpper().Trim() == location.strFolder.ToUpper().Trim() &&
                canID == location.CanID.ToString())
            {
              return i;
            }
            break;
          case ProgramType.Instrument:
            // SystemIDShown and CustomerIDShown
            if ((strMeaspoint.ToUpperInvariant().Trim() == strSystemIDPC.ToUpperInvariant().Trim()) &&
                (location.strFolder.ToUpperInvariant().Trim() == strLocation.ToUpperInvariant().Trim()))
            {
              // Example: a row with SystemID " abc " and strSystemIDPC "ABC" match once the
              // folders are equal.
              return i;
            }
            break;
          default:
            // SystemID
            if (strMeaspoint.ToUpperInvariant().Trim() == strSystemIDPC.ToUpperInvariant().Trim())
            {
              // on these devices we have to check the folder name (location) also
              if (m_device.DeviceType == DeviceType.Obbera_331 ||
                m_device.DeviceType == DeviceType.Obbera_320 ||
                m_device.DeviceType == DeviceType.Obbera_324)
              {
                // On these three device types the same system ID may exist in several folders, so
                // the folder must match too.
                if (location.strFolder.ToUpperInvariant().Trim() == strLocation.ToUpperInvariant().Trim())
                {
                  return i;
                }
              }
              else
              {
                return i;
              }
            }
            break;
        }
      }
      return -1;
    }

    /// <summary>
    /// Adds a new row to the device datatable
    /// </summary>
    private void AddLocationToDevice(System.Data.DataTable dataTableDevice,
                                     int iCanID,
                                     int i,
                                     string strSystemIDPC,
                                     FieldList fields,
                                     FieldList fieldsCustomer,
                                     LocationDescr location)
    {
      // Builds the table row that mirrors what is written to the device. Its content depends on
      // program type: Industry stores the plant and identifier upper-cased and cut to the name
      // length; Instrument stores the customer shown ID and the address; other modes fill address
      // columns only when the device holds address data.
      var row = dataTableDevice.NewRow();
      switch (m_programType)
      {
        case ProgramType.Industry:
          row["CanID"] = iCanID.ToString();
          // For code 350 the plant is left out, which is why FindLocationOnDevice skips the folder
          // test for that code.
          if (m_iDevice == 350)
          {
            row["Folder"] = string.Empty; // don't add plant here
          }
          else
          {
            // Plant could be longer than allowed on device => cut
            string tmp = fieldsCustomer.GetField("CustomerIDShown").ToUpperInvariant().Trim();
            // Example with length 20: a 25-character plant ID keeps its first 20 characters,
            // upper-cased.
            if (tmp.Length > m_iLocationNameLength)
            {
              tmp = tmp.Substring(0, m_iLocationNameLength);
            }
            row["Folder"] = tmp;
          }
          string tmp2 = fields.GetField("Identifier").ToUpperInvariant().Trim();
          if (tmp2.Length > m_iLocationNameLength)
          {
            tmp2 = tmp2.Substring(0, m_iLocationNameLength);
          }
          row["SystemID"] = tmp2;
          row["Identifier"] = string.Empty;
          row["Street"]   = fieldsCustomer.GetField("Street");
          row["ZIPCode"]  = fieldsCustomer.GetField("ZIPCode");
          row["City"]     = fieldsCustomer.GetField("City");
          break;
        case ProgramType.Instrument:
          row["CanID"] = iCanID.ToString();
          row["Folder"] = fieldsCustomer.GetField("CustomerIDShown").ToUpperInvariant();
          row["SystemID"] = strSystemIDPC;
          row["Identifier"] = fields.GetField("Identifier");
          row["Street"] = fieldsCustomer.GetField("Street");
          row["ZIPCode"] = fieldsCustomer.GetField("ZIPCode");
          row["City"] = fieldsCustomer.GetField("City");
          break;

        default:
          row["SystemID"] = strSystemIDPC;
          row["CanID"] = iCanID.ToString();
          if (DeviceHasAddressData())
          {
              row["Folder"] = fieldsCustomer.GetField("CustomerIDShown").ToUpperInvariant();
              row["Identifier"] = location.strName;
              row["Street"] = location.strRoad;
              row["ZIPCode"] = location.strZIP;
              row["City"] = location.strCity;
          }
          break;
      }
      try
      {
        // The device write comes first, so a location the device rejected never appears in the
        // list. FindErrorReason then marks the PC row instead.
        m_device.LoadLocations(new[] { location });
        dataTableDevice.Rows.Add(row);
      }
      catch (DeviceException ex)
      {
        FindErrorReason(i, ex);
      }
    }

    /// <summary>
    /// Reads datarow data from PC database
    /// </summary>
    private LocationDescr ReadLocationDB(int iCanID, string strSystemIDPC, FieldList fields, 
                                         FieldList fieldsCustomer)
    {
      // Turns the database fields into a device location. In Industry mode the location name is
      // the system Identifier; in other modes it is the cut shown system ID. The folder is the
      // customer shown ID. Each numeric field is parsed separately, and one that does not parse
      // keeps the value the new LocationDescr started with, so one bad field does not block the
      // location.
      LocationDescr location = new LocationDescr();
      if (m_programType == ProgramType.Industry)
      {
        location.strLocation = fields.GetField("Identifier");
      }
      else
      {
        location.strLocation = strSystemIDPC;
      }
      location.strFolder = fieldsCustomer.GetField("CustomerIDShown");
      location.CanID = iCanID;
      // The address comes from the customer in Industry mode and for the three device types listed
      // in Standard mode, and from the system in all other cases.
      switch (m_programType)
      {
        case ProgramType.Industry:
          location.strName = fieldsCustomer.GetField("AddName");
          location.strRoad = fieldsCustomer.GetField("Street");
          location.strZIP = fieldsCustomer.GetField("ZIPCode");
          location.strCity = fieldsCustomer.GetField("City");
          break;
        case ProgramType.Standard:
          // these devices take the address of the customer
          if (m_device.DeviceType == DeviceType.Obbera_331 ||
              m_device.DeviceType == DeviceType.Obbera_320 ||
              m_device.DeviceType == DeviceType.Obbera_324)
          {
            location.strName = fieldsCustomer.GetField("AddName");
            location.strRoad = fieldsCustomer.GetField("Street");
            location.strZIP = fieldsCustomer.GetField("ZIPCode");
            location.strCity = fieldsCustomer.GetField("City");
          }
          else
          {
            location.strName = fields.GetField("Identifier");
            location.strRoad = fields.GetField("Street");
            location.strZIP = fields.GetField("ZIPCode");
            location.strCity = fields.GetField("City");
          }
          break;
        default:
          location.strName = fields.GetField("Identifier");
          location.strRoad = fields.GetField("Street");
          location.strZIP = fields.GetField("ZIPCode");
          location.strCity = fields.GetField("City");
          break;
      }
      // cut strings to allowed length
      if (location.strFolder.Length > m_iLocationNameLength)
      {
        // The folder is cut to the device limit here; the location name may already have been cut
        // by GetSystemIDPC.
        location.strFolder = location.strFolder.Substring(0, m_iLocationNameLength);
      }
      if (location.strLocation.Length > m_iLocationNameLength)
      {
        location.strLocation = location.strLocation.Substring(0, m_iLocationNameLength);
      }
      try
      {
        location.CrossSectionType = Convert.ToInt32(fields.GetField("CrossSectionType"));
      }
      catch
      {
      }
      try
      {
        location.CrossDimA = Convert.ToSingle(fields.GetField("CrossDimA"));
      }
      catch 
      {
      }
      try
      {
        location.CrossDimB = Convert.ToSingle(fields.GetField("CrossDimB"));
      }
      catch
      { 
      }
      try
      {
        location.PitotFactor = Convert.ToSingle(fields.GetField("PitotFactor"));
      }
      catch
      { 
      }
      try
      {
        location.Altitude = Convert.ToSingle(fields.GetField("Altitude"));
      }
      catch
      { 
      }
      try
      {
        location.TempAmbAir = Convert.ToSingle(fields.GetField("TempAmbAir"));
      }
      catch
      { 
      }
      try
      {
        location.HumAmbAir = Convert.ToSingle(fields.GetField("HumAmbAir"));
      }
      catch
      {
      }
      try
      {
        location.DewpAmbAir = Convert.ToSingle(fields.GetField("DewpAmbAir"));
      }
      catch
      {
      }
      try
      {
        location.AbsPressure = Convert.ToSingle(fields.GetField("AbsPressure"));
        // A stored 0 is replaced by 920. A value that does not parse skips this line and keeps the
        // initial value.
        if (location.AbsPressure == 0)
        {
          location.AbsPressure = 920;
        }
      }
      catch
      {
      }
      try
      {
        location.OffsetFactor = Convert.ToSingle(fields.GetField("OffsetFactor"));
      }
      catch
      {
      }
      // Refrigerant and fuel are copied as text; CheckAndUpdateFuelName checks the fuel against
      // the device afterwards.
      location.Refrigerant = fields.GetField("Refrigerant");
      location.Fuel = fields.GetField("FurnaceFuel");
      location.TelltaleNumber = fields.GetField("TelltaleNumber");
      return location;
    }

    /// <summary>
    /// Updates address data in device list
    /// </summary>
    private void UpdateAddressDataOnDeviceList(LocationDescr location,
                                               int iLineNumber,
                                               System.Data.DataTable dataTableDevice)
    {
      // Address columns are changed only on devices that store address data, so the list matches
      // what ChangeLocation wrote.
      var row = dataTableDevice.Rows[iLineNumber];
      if (DeviceHasAddressData())
      {
        // update address data in list
        row["Identifier"] = location.strName;
        row["Street"]     = location.strRoad;
        row["ZIPCode"]    = location.strZIP;
        row["City"]       = location.strCity;
      }
    }
  	    
    private void LoadLocationsDone()
    {
      // Ends every add run that reached the device loop. It restores the add button text, enables
      // the select and activate buttons, and enables display, change and delete from the current
      // check states. It then reports each collected error kind once. m_bAdding is cleared last,
      // so the handlers stay blocked while these message boxes are open.
      m_bInTimer = false;
      OnProgress(-1, 100, false);
      m_dataListDevice.DataSet = m_dataSetDevice;
      Cursor.Current = Cursors.Default;
      m_buttonAddLocation.Text = SydaTia.Localize.GetText(_rm, "Button.AddLocation.Text");
      m_buttonSelectAll.Enabled = true;
      m_buttonDeselectAll.Enabled = true;
      m_buttonSelectAllDelete.Enabled = true;
      m_buttonDeselectAllDelete.Enabled = true;
      // Enabled regardless of the checked rows; OnAddLocationClick calls OnLocationDeviceChecked
      // right after this run to recompute it.
      m_buttonActivateMeasplace.Enabled = true;
      m_buttonDisplaySystem.Enabled =  m_dataListPC.CheckedItems.Count > 0;
      m_buttonChangeSystem.Enabled =  m_dataListPC.CheckedItems.Count > 0;
      m_buttonDelete.Enabled  =  m_dataListDevice.CheckedItems.Count > 0;
      m_buttonAddLocation.Enabled = this.IsAddingLocationsAllowed;
      // Device-type-specific column headers are applied again after the list is rebound.
      this.SetObbera330_2010Columns();
      // error handling
      if (m_bSystemFolder)
      {
        Error.showInfo(m_modulPanel, _rm, 17031);
      }
      if (m_bRefrigerantNotAvail)
      {
        Error.showInfo(m_modulPanel, _rm, 17032);
      }
      if (m_bFuelNotAvail)
      {
        Error.showInfo(m_modulPanel, _rm, 17038);
      }
      if (m_bInvalidCharacters)
      {
        Error.showInfo(m_modulPanel, _rm, 17037);
      }
      m_bAdding = false;
    }

    private bool DeviceHasAddressData()
    {
      // Returns false for code 314, for a device of type Obbera_330 whose name starts with "obbera
      // 330-1", and for code 350. For code 350 it also sets the device's CanID to 1 before
      // returning.
      bool bAddressData = true;
      // on obbera 310, V2.56 no address data exists, on V2.58 there are address data
      if (m_iDevice == 314)
      {
        bAddressData = false;
      }
      // Type and name are read from the connected device, so m_device must not be null here.
      if (m_device.DeviceType == DeviceType.Obbera_330 && m_device.Name.StartsWith("obbera 330-1")) // first device
      {
        bAddressData = false;
      }
      if (m_iDevice == 350)
      {
        Obbera350 obbera350Device = (Obbera350)m_device;
        obbera350Device.CanID = 1;
        bAddressData = false;
      }
      return bAddressData;
    }

    private void FindErrorReason(int iLineOnPC, DeviceException ex)
    {
      // The failing PC row is unchecked and turned red so a second add attempt skips it, and its
      // first cell is replaced by the reason. The folder error shows message 17040 at once; the
      // other known kinds set a flag for LoadLocationsDone. Unknown kinds are rethrown to
      // AddLocation's outer catch, which ends the run.
      m_dataListPC.Items[iLineOnPC].Checked = false;
      m_dataListPC.Items[iLineOnPC].ForeColor = Color.Red;
      switch (ex.DeviceError)
      {
        case DeviceError.Nore320Nore335InSystemfolder:
          Error.showError(_rm, 17040);
          break;
        case DeviceError.RefrigArgotGasFailed:
          m_dataListPC.Items[iLineOnPC].Text = SydaTia.Localize.GetText(_rm, "Label.RefrigerantNotAvail.Text");
          m_bRefrigerantNotAvail = true;
          break;
        case DeviceError.FuelNotAvaliableOnDevice:
          m_dataListPC.Items[iLineOnPC].Text = SydaTia.Localize.GetText(_rm, "Label.FuelNotAvailable.Text");
          m_bFuelNotAvail = true;
          break;
        case DeviceError.LocationMissingFolder:
          m_dataListPC.Items[iLineOnPC].Text = SydaTia.Localize.GetText(_rm, "Label.Systemfolder.Text");
          m_bSystemFolder = true;
          break;
        case DeviceError.LocationInvalidID:
          m_dataListPC.Items[iLineOnPC].Text = SydaTia.Localize.GetText(_rm, "Label.InvalidCharacters.Text");
          m_bInvalidCharacters = true;
          break;
        default:
          throw ex;
      }
    }

    /// <summary>
    /// event handler for customer / system selection
    /// </summary>
    private void OnSelectionLocationsChanged(Object sender, Obbera.UI.Controls.TDataListSelectionEventArgs e)
    {      
      // A selection with both IDs is passed on to the host as the current customer and system, and
      // it enables the display and change buttons. A selection missing either ID disables them.
      SydaTia.FieldList fields = e.FieldList;
      string systemID = fields.GetField("SystemID");
      string customerID = fields.GetField("CustomerID");
      if (systemID.Length > 0 && customerID.Length > 0)
      {
        // fire new selection
        DalmeRex.Customer customerObj = new DalmeRex.Customer(_database);
        SydaTia.FieldList customer = customerObj.GetCustomerDetails(customerID, false);
        string customerFirstName = customer.GetField("FirstName");
        string customerLastName = customer.GetField("LastName");
        // The name shown is "First Last" when a first name exists, otherwise only the last name.
        if (customerFirstName.Length > 0)
        {
          customerLastName = customerFirstName + " " + customerLastName;
        }
        OnCustomerChanged(customerID, customerLastName);
        OnSystemChanged(systemID);
        m_buttonDisplaySystem.Enabled = true;
        m_buttonChangeSystem.Enabled = true;
      }
      else
      {
        m_buttonDisplaySystem.Enabled = false;
        m_buttonChangeSystem.Enabled = false;
      }
    }

    private void OnButtonDisplaySystem(Object sender, System.EventArgs e)
    {
      // Both link handlers are blocked during an add run so the screen is not left while locations
      // are being written.
      if (m_bAdding)
      {
        return;
      }
      // go to system info modul
      OnLinkModul(Obbera.App.Index.SystemInfo_110);
    }

    private void OnButtonChangeSystem(Object sender, System.EventArgs e)
    {
      if (m_bAdding)
      {
        return;
      }
      // go to edit system modul
      OnLinkModul(Obbera.App.Index.EditSystem_120);
    }

    private void OnButtonSelectAll(Object sender, System.EventArgs e)
    {
      if (m_bAdding)
      {
        return;
      }
      // Setting Checked on a list item raises ItemCheck, so OnLocationPCCheck updates the add
      // button once for each row.
      int itemsPC = m_dataListPC.Items.Count;
      for (int i = 0; i < itemsPC; i++)
      {
        m_dataListPC.Items[i].Checked = true;
      }
    }

    private void OnButtonDeselectAll(Object sender, System.EventArgs e)
    {
      if (m_bAdding)
      {
        return;
      }
      int itemsPC = m_dataListPC.Items.Count;
      for (int i = 0; i < itemsPC; i++)
      {
        m_dataListPC.Items[i].Checked = false;
      }
    }

    private void OnButtonSelectAllDelete(Object sender, System.EventArgs e)
    {
      if (m_bAdding)
      {
        return;
      }
      // Each change raises ItemCheck and ItemChecked, so the delete and activate buttons follow.
      int iItems = m_dataListDevice.Items.Count;
      for (int i = 0; i < iItems; i++)
      {
        m_dataListDevice.Items[i].Checked = true;
      }
    }

    private void OnButtonDeselectAllDelete(Object sender, System.EventArgs e)
    {
      if (m_bAdding)
      {
        return;
      }
      int iItems = m_dataListDevice.Items.Count;
      for (int i = 0; i < iItems; i++)
      {
        m_dataListDevice.Items[i].Checked = false;
      }
    }

    private void OnButtonDelete(object sender, EventArgs e)
    {
      // Active rows cannot be deleted. A checked active row is unchecked and the whole delete is
      // abandoned with info 17035, so the user has to press delete again. Otherwise, after
      // confirmation 17017, the checked locations are removed from the device and m_bLocationsRead
      // is cleared, which makes OnTimer reconnect and read the list again on its next tick.
      if (m_bAdding)
      {
        return;
      }
      int iSelected = 0;
      int iNr = m_dataListDevice.Items.Count;
      bool bRemovedActives = false;
      // removes measuring boxes marked as "active" from
      // selection, otherwise they can also be deleted
      for (int i = 0; i < iNr; i++)
      {
        // marked as "active" => cannot be deleted
        if(m_dataListDevice.Items[i].Checked
        && m_dataListDevice.Items[i].SubItems[iColDeviceActive].Text=="*")
        {
          m_dataListDevice.Items[i].Checked = false;
          bRemovedActives = true;
        }
      }
      if(bRemovedActives)
      {
        Error.showInfo(m_modulPanel, _rm, 17035);
        return;
      }

      // how many locations were selected?
      for (int i = 0; i < iNr; i++)
      {
        if (m_dataListDevice.Items[i].Checked)
        {
          iSelected++;
        }
      }
      if (iSelected == 0)
      {
        return;
      }
      if (!Error.showQuestion(_rm, 17017))
      {
        return;
      }
      System.Data.DataTable dataTable = m_dataSetDevice.Tables["Read"];
      // One entry for each checked row. ids and strLocations are filled together, so the same
      // index refers to the same row.
      string[] strLocations = new string[iSelected];
      var ids = new List<int>();
      int obbera350Counter = 0;

      // filling string array to delete, plus deleting
      // the corresponding row in the datatable
      for (int i = 0; i < iNr; i++)
      {
        if (m_dataListDevice.Items[i].Checked)
        {
          string Folder = m_dataListDevice.Items[i].SubItems[iColDeviceFolder].Text.ToUpperInvariant();
          string strLocation = m_dataListDevice.Items[i].SubItems[iColDeviceLocation].Text.ToUpperInvariant();
          int iDelID = int.Parse(m_dataListDevice.Items[i].SubItems[iColDeviceCanId].Text);
          ids.Add(iDelID);
          // Most codes address a location as upper-cased "FOLDER\NAME"; codes 350 and 314 use the
          // name alone. Example: rows (k1, a) and (k2, b) give "K1\A" and "K2\B".
          if (m_iDevice != 350 && m_iDevice != 314)
          {
            strLocations[obbera350Counter] = Folder + "\\" + strLocation; // compare with folder and name
          }
          else
          {
            strLocations[obbera350Counter] = strLocation; // compare with name only
          }
          obbera350Counter++;
          strLocation = strLocation.ToUpperInvariant();
          // delete from device datatable
          foreach (DataRow row in dataTable.Rows)
          {
            // Pumps pending window messages during the loop.
            System.Windows.Forms.Application.DoEvents();
            string strMeaspoint = row["SystemID"] as string;
            // Only code 3502010 removes rows here, matching both name and CanID. The break right
            // after Remove ends the enumeration of the collection that was just changed.
            if ((strMeaspoint.ToUpperInvariant() == strLocation.ToUpperInvariant()) && (m_iDevice == 3502010) &&
                (row["CanID"].ToString() == iDelID.ToString()))
            {
              dataTable.Rows.Remove(row);
              break;
            }
          }
        }
      }
      // save on device
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        m_bInTimer = true;
        // Per-box removal: for each measuring box whose CanID was selected, the device is pointed
        // at that box and then the location for that index is removed.
        if (m_iDevice == 3502010)
        {
          Obbera350_2010 dev = (Obbera350_2010)m_device;
          foreach (ElnoRex.Obbera350_2010.Messbox box in dev.Messboxes.Values)
          {
            for (int i = 0; i < ids.Count; i++)
            {
              if (ids[i] == box.CanID)
              {
                dev.CanID = box.CanID;
                m_device.RemoveLocations(new string[] { strLocations[i] });
              }
            }
          }
        }
        else
        {
          // Code 350 is addressed as box 1 before the removal call.
          if (m_iDevice == 350)
          {
            Obbera350 dev = (Obbera350)m_device;
            dev.CanID = 1;
          }

          m_device.RemoveLocations(strLocations);
        }
        m_bInTimer = false;
      }
      catch (DeviceException ex)
      {
        m_bInTimer = false;
        Cursor.Current = Cursors.Default;
        // The device refuses to delete its active location; that refusal gets message 17035.
        if (ex.DeviceError == DeviceError.DeleteActiveLocation)
        {
          Error.showError(m_modulPanel, _rm, 17035);
        }
        else
        {
          Error.showErrorText(m_modulPanel, _rm, 17018, ex.Message);
        }
      }
      catch (Exception ex)
      {
        m_bInTimer = false;
        Cursor.Current = Cursors.Default;
        Error.showErrorText(m_modulPanel, _rm, 17018, ex.Message);
      }
      Cursor.Current = Cursors.Default;
      m_dataListDevice.DataSet = m_dataSetDevice;
      // Cleared even after an error, so the next tick reads the device contents again.
      m_bLocationsRead = false;
      m_buttonDelete.Enabled = false;
    }
    
    private void OnLocationPCCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
    {
      if (m_bAdding)
      {
        return;
      }
      // Adding is impossible until the device locations are known, because matching against them
      // needs the table.
      if (!m_bLocationsRead)
      {
        m_buttonAddLocation.Enabled = false;
        return;
      }
      int nItemsPC = m_dataListPC.Items.Count;
      for (int i = 0; i < nItemsPC; i++)
      {
        // ItemCheck fires before the state changes, so the clicked row is judged by e.NewValue and
        // all other rows by their current Checked. Example: unchecking the only checked row leaves
        // no row checked and disables the button.
        if (i == e.Index)
        {
          if (e.NewValue == CheckState.Checked)
          {
            m_buttonAddLocation.Enabled = this.IsAddingLocationsAllowed;
            return;
          }
        }
        else
        {
          if (m_dataListPC.Items[i].Checked)
          {
            m_buttonAddLocation.Enabled = this.IsAddingLocationsAllowed;
            return;
          }
        }
      }
      m_buttonAddLocation.Enabled = false;
    }
    
    private void OnLocationDeviceCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
    {
      if (m_bAdding)
      {
        return;
      }
      // The same before-change logic as OnLocationPCCheck, applied to the delete button.
      int iItemsDevice = m_dataListDevice.Items.Count;
      for (int i = 0; i < iItemsDevice; i++)
      {
        if (i == e.Index)
        {
          if (e.NewValue == CheckState.Checked)
          {
            m_buttonDelete.Enabled = true;
            return;
          }
        }
        else
        {
          if (m_dataListDevice.Items[i].Checked)
          {
            m_buttonDelete.Enabled = true;
            return;
          }
        }
      }
      m_buttonDelete.Enabled = false;
    }

    protected virtual void OnButtonConfigureInstrumentClicked(Object sender, System.EventArgs e)
    {
      // Opens the configuration module that matches the device code; other codes do nothing.
      switch (m_iDevice)
      {
        case 314 :
          OnLinkModul(Obbera.App.Index.Obbera350_3240); // obbera 310
          break;
        case 330 :
          OnLinkModul(Obbera.App.Index.Obbera330_3308);
          break;
        case 350 :
          OnLinkModul(Obbera.App.Index.Obbera350_3580);
          break;
        case 560 :
          OnLinkModul(Obbera.App.Index.Obbera560_4150);
          break;
        default :
          break;
      }
    }

    private void SetObbera330_2010Columns()
    {
      // try/catch, if Instrument is not connected or not exists,
      // we try to read the instrument name, which gets/creates an exception
      try
      {
        // Relabels the folder, location and description columns for two device types. Any
        // exception, such as m_device being null, is ignored and the labels stay as they are.
        if (m_device.DeviceType == DeviceType.Obbera_331 || m_device.DeviceType == DeviceType.Obbera_320)
        {
          OnLogMessage(LogType.Comm, 100, "Connected to obbera 330_2010/320: change column headers");
          m_dataListDevice.Columns[iColDeviceFolder].Text = SydaTia.Localize.GetText(_rm, "Column.Plant.Text"); // "Plant";
          m_dataListDevice.Columns[iColDeviceLocation].Text = SydaTia.Localize.GetText(_rm, "Column.Site.Text"); //"Site";
          m_dataListDevice.Columns[iColDeviceDescription].Text = SydaTia.Localize.GetText(_rm, "Column.AddName.Text"); //"AddName";
        }
      }
      catch
      {
        // instrument not connected, no instrument exists, ...
      }
    }

    protected virtual bool IsAddingLocationsAllowed
    {
      get { return true; }
      
    }

    /// <summary>
    /// Check if fuel is available on the selected device
    /// </summary>
    /// <param name="strFuelOnPc"></param>
    /// <returns>True: Fuel is available on this device or must not be considered</returns>
    private bool IsFuelAvailableOnDevice(string strFuelOnPc)
    {
      // Returns true when the PC has no fuel, when the device reports no fuel list, or when the
      // names match exactly, including case. Example: with device fuels {"Oil", "Gas"}, the PC
      // value "oil" returns false and triggers the fuel dialog.
      bool fuelAvailable = string.IsNullOrEmpty(strFuelOnPc) ||
                           this.FuelNames.Length == 0;

      foreach(string fuelOnDevice in this.FuelNames)
      {
        if(fuelOnDevice == strFuelOnPc)
        {
          fuelAvailable = true;
          break;
        }
      }

      return fuelAvailable;
    }

    public string[] FuelNames
    {
      get
      {
        // Loaded once and then kept for the life of this object, including later activations;
        // Deactivate does not clear it.
        if (this.m_strFuelNames == null)
        {
          // Fuels
          this.m_strFuelNames = this.GetFuelNamesFromDevice();
        }
        return this.m_strFuelNames;
      }
    }

    protected virtual string[] GetFuelNamesFromDevice()
    {
      // Base result: no fuel list, which makes IsFuelAvailableOnDevice accept every fuel.
      return new string[0];
    }

    /// <summary>
    /// Return true if the device shall be set to null after an exception occured
    /// </summary>
    /// <returns></returns>
    public virtual bool SetDeviceToNullAfterExceptionOccured
    {
      // When a subclass returns true, OnTimer drops the device object after a connect failure, so
      // the next attempt calls OpenDevice again.
      get { return false; }
    }
  }
}
