/*
 * Lists protocols stored on an instrument reached over USB and imports the ones the user checks
 * into the project database. Init builds a check-box list bound to a one-table DataSet and starts
 * a one-shot timer. When the timer fires, the code connects to the device, keeps its protocol
 * collection, and adds a row for each protocol of type 3021. Each row's ID is that protocol's
 * position in the full collection. Checking or unchecking items updates AreProtocolsSelected and
 * raises SelectionChanged. DoDownload connects again, finds each checked row's protocol by that
 * same position in the stored collection, and inserts it as a measurement, so it relies on the
 * timer having filled _protocols first.
 */
using System;
using System.Data;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Compliance
{
	using Measurement = DalmeRex.Measurement;
	using Obbera350_2010 = ElnoRex.Obbera350_2010.Obbera350_2010;
    /// <summary>
    /// Tabpage reading protocol datas
    /// </summary>
    internal class TabPageDownload : UltraTab
    {
        /// <summary>
        /// Database projekt
        /// </summary>
        private Database _database;

        /// <summary>
        /// Instance to collect messages
        /// </summary>
        private ResourceManager _rm;

        /// <summaray>
        /// Event handler
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Flag to indicate that protocols are selected
        /// </summary>
        public bool AreProtocolsSelected { get; set; }

        /// <summary>
        /// List to collect data
        /// </summary>
        private TDataList _dataList;

        /// <summary>
        /// Data read from the instrument
        /// </summary>
        private DataSet _dataSet;

        /// <summary>
        /// Timer for late action
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Protocol groups
        /// </summary>
        private Protocols _protocols;

        /// <summary>
        /// Actual CustomerID
        /// </summary>
        private string _strActualCustomerID;

        /// <summary>
        /// Actual SystemID := Device address in system table
        /// </summary>
        private string _strActualSystemID;

        /// <summary>
        /// Class constructor
        /// </summary>
        public TabPageDownload(Database database, string actualCustomerID, string actualSystemID)
        {
            // The strings come from the "ModulCompliance" resources embedded in this assembly.
            _rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
            _database = database;
            _strActualCustomerID = actualCustomerID;
            _strActualSystemID = actualSystemID;
            // Stays false until the user checks at least one list item.
            AreProtocolsSelected = false;
        }

        /// <summary>
        /// Init
        /// </summary>
        public void Init()
        {
            Text = Localize.GetText(_rm, "Tab.Download.Text");

            Config config = new Config(_database);
            // Precheck mode only changes the widths given to the two availability columns below,
            // -16 instead of 0.
            bool bPrecheckInEasyMode = (config.ComplianceTestingMethod == TakingType.Precheck);

            _dataList = new TDataList();
            _dataList.CheckBoxes = true;
            _dataList.AddColumn(_rm, "Selected", -10, "Selected", TColumnOrder.Descending);
            _dataList.AddColumn(_rm, "ID", 0, "ID", TColumnOrder.Ascending);
            _dataList.AddColumn(_rm, "Folder", -16, "Folder", TColumnOrder.Descending);
            _dataList.AddColumn(_rm, "Location", -16, "SystemID", TColumnOrder.Descending);
            _dataList.AddColumn(_rm, "MeasureTime", -16, "MeasureTime", TColumnOrder.Latest);
            _dataList.AddColumn(_rm, "RepeatabilityAvailable", bPrecheckInEasyMode ? -16 : 0, "RepeatabilityAvailable", TColumnOrder.Descending);
            _dataList.AddColumn(_rm, "PrecheckAvailable", bPrecheckInEasyMode ? -16 : 0, "PrecheckAvailable", TColumnOrder.Descending);

            _dataSet = new DataSet("DataSetRead");
            DataTable dataRead = new DataTable("Read");

            // Indicator for selection
            dataRead.Columns.Add("Selected", typeof(System.String));

            // ProtocolID
            dataRead.Columns.Add("ID", typeof(System.String));

            // Foldername
            dataRead.Columns.Add("Folder", typeof(System.String));

            // Systemname
            dataRead.Columns.Add("SystemID", typeof(System.String));

            // Protocol start time
            dataRead.Columns.Add("MeasureTime", typeof(System.String));

            // Repeatability available
            dataRead.Columns.Add("RepeatabilityAvailable", typeof(System.String));
            // Precheck available
            dataRead.Columns.Add("PrecheckAvailable", typeof(System.String));

            // The table's column names match the field names passed to AddColumn, which links each
            // list column to its data column.
            _dataSet.Tables.Add(dataRead);
            _dataList.DataSet = _dataSet;

            // Manage events
            _dataList.ItemChecked += OnDataSelectionChanged;

            TabPage.Controls.Add(_dataList);
            // The list is sized once here, and after that on every tab page resize.
            OnResize(this, null);
            TabPage.Resize += OnResize;

            // Create timer to start delayed
            _timer = new Timer();
            // The device is first contacted on a Tick 100 ms later, after Init has returned,
            // instead of inside Init itself.
            _timer.Interval = 100;
            _timer.Enabled = true;
            _timer.Tick += OnTimer;
        }

        /// <summary>
        /// Interval for late action
        /// </summary>
        private void OnTimer(object sender, EventArgs e)
        {
            // Turning the timer off first means this handler runs once and does not reconnect
            // every 100 ms.
            _timer.Enabled = false;
            Measurement measurement = new Measurement(_database);

            // The device object is created with address 1, a USB connection and port 1, and the
            // using block disposes it even when reading fails.
            using (Obbera350_2010 obbera = new Obbera350_2010(new Obbera350Connection()
            {
                Address = 1,
                Type = Obbera350ConnectionType.USB,
                Port = 1
            }, true))
            {
                // Any exception from connecting or reading leads to error 31018; rows added before
                // the failure stay in the table.
                try
                {
                    obbera.Connect();

                    // This string has the same form as the Remark that DoDownload writes ("obbera
                    // 350 " plus the serial number).
                    string strDeviceId = "obbera 350 " + obbera.SerialNumber;
                    // The collection is kept in a field because DoDownload later matches checked
                    // rows against it.
                    _protocols = obbera.Protocols;

                    DataTable dataRead = _dataSet.Tables["Read"];

                    int i = 0;
                    foreach (Protocol protocol in _protocols)
                    {
                        // Only protocols of type 3021 are listed; all other types are skipped but
                        // still counted.
                        if (protocol.Type == 3021)
                        {
                            DataRow newRow = dataRead.NewRow();
                            // The ID is the index in the full protocol collection. For types
                            // [3021, 3045, 3021] the listed rows get IDs "0" and "2".
                            newRow["ID"] = i.ToString();
                            newRow["Folder"] = protocol.Location.strFolder;
                            newRow["SystemID"] = protocol.Location.strLocation;
                            newRow["MeasureTime"] = protocol.StartTime.ToString("G");
                            // Looks for a type 3045 measurement from five days before the protocol
                            // start up to the start, and shows the localized Yes or No text.
                            newRow["RepeatabilityAvailable"] = (measurement.IsMeasurementAvailable(3045, protocol.StartTime.AddDays(-5), protocol.StartTime, strDeviceId) == true ? Localize.GetText(_rm, "Accept.Yes.Text") : Localize.GetText(_rm, "Accept.No.Text"));
                            // Uses a 12-hour window for type 3041; a protocol that started at
                            // 14:00 is checked from 02:00 to 14:00 the same day.
                            newRow["PrecheckAvailable"] = (measurement.IsMeasurementAvailable(3041, protocol.StartTime.AddHours(-12), protocol.StartTime, strDeviceId) == true ? Localize.GetText(_rm, "Accept.Yes.Text") : Localize.GetText(_rm, "Accept.No.Text"));
                            dataRead.Rows.Add(newRow);
                        }
                        // The counter advances for every protocol, so DoDownload's matching
                        // counter must count the same way.
                        ++i;
                    }

                    // The DataSet is handed to the list again now that rows have been added; Init
                    // assigned it while the table was still empty.
                    _dataList.DataSet = _dataSet;
                }
                catch
                {
                    // Show error info on failed connection
                    Error.showError(_rm, 31018);
                }
            }
        }

        /// <summary>
        /// Resize the grid
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            _dataList.Left = 10;
            _dataList.Top = 10;
            // The list starts at 10 px from the left; subtracting 24 leaves a 14 px margin on the
            // right.
            _dataList.Width = TabPage.Width - 24;
            _dataList.Height = TabPage.Height - _dataList.Top - 10;
        }

        /// <summary>
        /// Read data or cancel the selection
        /// </summary>
        private void OnDataSelectionChanged(object sender, EventArgs e)
        {
            // True as long as at least one item is checked.
            AreProtocolsSelected = _dataList.CheckedItems.Count > 0;

            // The event is raised only if something has subscribed to it.
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Save the protocol into the database
        /// </summary>
        public void DoDownload()
        {
            // DoDownload uses _protocols from the timer pass, so calling it before the timer has
            // filled that field finds nothing to match.
            Measurement measurement = new Measurement(_database);

            using (Obbera350_2010 obbera = new Obbera350_2010(new Obbera350Connection()
            {
                Address = 1,
                Type = Obbera350ConnectionType.USB,
                Port = 1
            }, true))
            {
                // A connection failure, or any database error other than a duplicate, goes to
                // error 31020. It skips the remaining items and the success message, and rows
                // already inserted stay saved.
                try
                {
                    obbera.Connect();

                    string strDeviceType = "obbera 350";
                    // Here the serial number is kept apart from the type so that Remark can join
                    // them with a single space.
                    string strDeviceId = obbera.SerialNumber;

                    foreach (System.Windows.Forms.ListViewItem listViewItem in _dataList.CheckedItems)
                    {
                        // Get ID for current row
                        string strID = listViewItem.SubItems[1].Text;
                        // The counter restarts for each checked item and steps through the whole
                        // collection, in the same way the row IDs were numbered.
                        int value = 0;

                        foreach (Protocol protocol in _protocols)
                        {
                            // Matches the row by comparing the counter, as text, with the ID
                            // string; the type check keeps only listed protocols.
                            if (protocol.Type == 3021 && value.ToString().Equals(strID))
                            {
                                // Get string of protocol
                                string strXml = obbera.ReadProtocol(protocol);

                                // Setup field list with customer ID and file path
                                FieldList fieldList = new FieldList();
                                // Each imported protocol gets a new measurement ID from the
                                // database.
                                string strNewId = measurement.GetNextMeasurementID();
                                fieldList.AddField("MeasurementID", strNewId);
                                fieldList.AddField("SystemID", _strActualSystemID);
                                // The "G" format writes the start time as text in the current
                                // culture's general date and time pattern.
                                fieldList.AddField("MeasureTime", protocol.StartTime.ToString("G"));
                                fieldList.AddField("EndTime", protocol.EndTime.ToString("G"));
                                // Imported protocols are stored with type 3040, not the type 3021
                                // they have on the instrument.
                                fieldList.AddField("Type", 3040.ToString());
                                fieldList.AddField("Remark", strDeviceType + " " + strDeviceId);

                                // Save the data with XML string
                                DatabaseError dbError = measurement.Insert(fieldList, strXml);
                                switch (dbError)
                                {
                                    case DatabaseError.NoError:
                                        break;

                                    // A duplicate only shows an info message with the protocol
                                    // start time, and the loop goes on with the next protocol.
                                    case DatabaseError.DuplicateData:
                                        Error.showInfoText(_rm, 31021, protocol.StartTime.ToString("G"));
                                        break;

                                    default:
                                        // Any other result is thrown as an exception so that it
                                        // reaches the shared catch block.
                                        throw new Exception(dbError.ToString());
                                }
                            }
                            ++value;
                        }
                    }

                    // The success message appears only after every checked item has been handled
                    // without an exception.
                    Error.showInfo(_rm, 31019);
                }
                catch
                {
                    // Show error info on failed connection
                    Error.showError(_rm, 31020);
                }
            }
        }
    }
}
