/*
 * Shows each measuring box on the CAN bus as a row in a data list with CANID, Type and
 * SerialNumber columns, and passes the user's row choice on through OnMessboxChanged. Setting
 * Connected to true makes the page visible and selected; setting it to false empties and disables
 * the list. FillList rebuilds the rows from m_device.Messboxes and selects the first row, which in
 * turn raises the selection handler. The m_bIsInFillList flag is raised around both FillList and
 * the OnMessboxChanged calls, so a FillList triggered while one of them runs returns at once
 * instead of looping.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Data;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Infragistics.Win.UltraWinTabControl;


namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
    /// <summary>
    /// Summary for TabPageBus2010.
    /// </summary>
    ///
    /// Chapter:Device selection, Obbera-Instrument
    ///
    internal class TabPageBus2010 : TabPageConfig2010
    {
        #region Member variables

        private ResourceManager rm;
        private Database database;
        private TDataList dataList;
        private TInfoBox infoBox;
        /// <summary>
        /// Re-entry guard shared by FillList and OnMessboxSelectionChanged.
        /// </summary>
        private bool m_bIsInFillList;

        #endregion Member variables

        public TabPageBus2010(ResourceManager rm, Database database)
            : base()
        {
            this.rm = rm;
            this.database = database;
            m_bIsInFillList = false;
            Text = Localize.GetText(this.rm, "Tab.Bus.Text");
        }

        #region Init

        public override void Init()
        {
            base.Init();

            if (TabPage == null)
            {
                // Creates a page control if the base did not supply one, because the code below
                // adds controls to TabPage.
                TabPage = new UltraTabPageControl();
            }

            Config config = new Config(database);
            FieldList fieldListDeviceType = new FieldList();

            fieldListDeviceType.AddField("T350_2010_BT",
                Localize.GetText(rm, "Device.T350_2010_BT"));
            fieldListDeviceType.AddField("T350_2010_MB",
                Localize.GetText(rm, "Device.T350_2010_MB"));
            fieldListDeviceType.AddField("ANALOG",
                Localize.GetText(rm, "Device.ANALOG"));

            dataList = new TDataList();
            dataList.Dock = DockStyle.Fill;
            // Restores the user's saved column layout from the database, defaulting to an empty
            // string.
            dataList.Preferences = config.getValueLong("TDataList.Config350Bus",
                string.Empty);
            dataList.Location = new System.Drawing.Point(10, 10);
            dataList.MultiSelect = false;
            dataList.AddColumn(rm, "CANID", -30, "CANID",
                TColumnOrder.osOrdinary);
            dataList.AddColumn(rm, "Type", -30, "Type",
                TColumnOrder.osLeftJustified, fieldListDeviceType);
            dataList.AddColumn(rm, "SerialNumber", -30,
                "SerialNumber", TColumnOrder.osLeftJustified);
            dataList.OrderColumn = "CANID";
            dataList.SelectedIndexChanged +=
                new EventHandler(OnMessboxSelectionChanged);
            TabPage.Controls.Add(dataList);

            infoBox = new TInfoBox();
            infoBox.Text = Localize.GetText(rm, "Infobox.SelectDevice.Text");
            infoBox.Left = 10;
            infoBox.Height = 80;

            TabPage.Resize += new EventHandler(OnResizePage);
            // Lays out the controls once right away, without waiting for the first resize.
            OnResizePage(this, EventArgs.Empty);
        }

        #endregion Init

        #region Resize

        private void OnResizePage(object sender, EventArgs e)
        {
            Resize();
            // Keeps the info box pinned 90 pixels above the page bottom and as wide as the user
            // area.
            infoBox.Top = TabPage.Height - 90;
            infoBox.Width = WidthUserArea;
        }

        #endregion Resize

        public override bool IsDevice
        {
            get
            {
                return true;
            }
        }

        public override bool Connected
        {
            // Visibility is updated before base.Connected is set. Connecting also selects the
            // page, while disconnecting drops all rows and disables the list.
            set
            {
                Visible = value;

                if (value)
                {
                    Selected = true;
                }
                else
                {
                    dataList.Items.Clear();
                    dataList.Enabled = false;
                }
                base.Connected = value;

            }
        }

        protected override void FillList()
        {
            if (dataList == null)
            {
                return;
            }
            if (m_device == null)
            {
                return;
            }
            // Returns at once if FillList is already running or OnMessboxChanged is in progress,
            // both of which set this flag.
            if (m_bIsInFillList == true)
            {
                return;
            }

            // To prevent infinite loop by dataList.Items[0].Selected = true;

            m_bIsInFillList = true;

            dataList.Items.Clear();
            dataList.Enabled = true;
            if (Connected)
            {
                DataSet dataSetRead = new DataSet("DataSetRead");
                DataTable dataTableRead = new DataTable("Read");

                dataTableRead.Columns.Add("CANID", typeof(string));
                dataTableRead.Columns.Add("Type", typeof(string));
                dataTableRead.Columns.Add("SerialNumber", typeof(string));

                dataSetRead.Tables.Add(dataTableRead);

                // add connected 350 device to the list

                ElnoRex.Obbera350_2010.Messboxes boxes = m_device.Messboxes;

                // With no boxes the list stays empty but enabled, and the guard is released before
                // returning.
                if (boxes.Count == 0)
                {
                    m_bIsInFillList = false;
                    return;
                }

                foreach (ElnoRex.Obbera350_2010.Messbox box in boxes.Values)
                {
                    DataRow dataRow = dataTableRead.NewRow();

                    int tempCanID = box.CanID;
                    dataRow["CANID"] = tempCanID.ToString();
                    dataRow["Type"] = box.DeviceType.ToString();
                    // Serial numbers are zero-padded to eight characters, so 12345 is shown as
                    // "00012345".
                    dataRow["SerialNumber"] = box.SerialNumber.ToString().PadLeft(8, '0');
                    dataTableRead.Rows.Add(dataRow);
                }
                dataList.DataSet = dataSetRead;
                if (dataTableRead.Rows.Count > 0)
                {
                    // Selecting the first row raises OnMessboxSelectionChanged while the guard is
                    // still set.
                    dataList.Items[0].Selected = true;
                }
            }
            m_bIsInFillList = false;
        }

        // click on DataItems

        private void OnMessboxSelectionChanged(object sender, EventArgs e)
        {
            // Anything other than exactly one selected row reports no box by passing null.
            if (dataList.SelectedItems.Count != 1)
            {
                m_bIsInFillList = true;
                OnMessboxChanged(null);
                m_bIsInFillList = false;
                return;
            }

            if (m_device == null) return;

            // The first column holds the CanID as text, and it is matched against each box's
            // CanID.ToString().
            string selection = dataList.SelectedItems[0].Text;

            ElnoRex.Obbera350_2010.Messboxes messboxes = m_device.Messboxes;

            if (messboxes == null) return;

            foreach (ElnoRex.Obbera350_2010.Messbox messbox in messboxes.Values)
                if (messbox.CanID.ToString() == selection)
                {
                    m_bIsInFillList = true;
                    OnMessboxChanged(messbox);
                    m_bIsInFillList = false;
                    return;
                }

        }

        /// <summary>
        /// Renames the first row whose first column equals the CanID; rows with three or fewer
        /// subitems are left unchanged, and the search still stops at that match.
        /// </summary>
        public override void ChangeDeviceName(int CanID, string Name)
        {
            for (int i = 0; i < dataList.Items.Count; i++)
            {
                if (dataList.Items[i].SubItems[0].Text == CanID.ToString())
                {
                    if (dataList.Items[i].SubItems.Count > 3)
                        dataList.Items[i].SubItems[3].Text = Name;
                    return;
                }
            }
        }
    }
}
