/*
 * Administrator screen for defining named instrument groups on an Obbera350_2010 installation:
 * each group is a set of channels, chosen per measuring device, and is stored as XML in the
 * database configuration. Group names live under numbered keys "InstrumentGroup.N", with
 * "InstrumentGroup.NextNumber" as the counter, and FillList, OnNewClicked, OnDeleteClicked and
 * TrySetSelectedEntry all scan that numbered range. Selecting a group runs DisplayGroup through
 * OnSelectedIndexChanged. DisplayGroup reads the device's boxes and channel list once per
 * activation, builds a checkbox matrix in the list view and then applies the stored selection
 * through ReadConfig. Checkbox changes pass through HandleCheckBoxes, which ties each All box to
 * the device boxes of the same channel and enables Save; OnSaveClicked writes the whole matrix
 * back under the selected group's key. Activate must run before any handler, and Deactivate tears
 * the controls down and drops the cached device data.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Obbera.Modul.Obbera350_2010;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Obbera350_2010
{
    /// <summary>
    /// Plugs into the module framework through the Interface overrides; the controls are created in
    /// Activate and released in Deactivate, so they exist only between those two calls.
    /// </summary>
    public class InstrumentGroup : Interface
    {
        /// <summary>
        /// One cell of the checkbox matrix. Entries with bAll true sit in column 0 and stand for a
        /// channel ID on every device; the others belong to one device column and carry that
        /// device's CanID. bSelected is filled only for the entries ReadConfig parses from stored
        /// XML.
        /// </summary>
        private class ChannelBox
        {
            /// <summary>
            /// Null from creation until DisplayGroup's linking loop assigns it, and always null for
            /// the entries ReadConfig parses; OnSaveClicked, HandleCheckBoxes and the select
            /// handlers dereference it, so they must only run on a fully built matrix.
            /// </summary>
            public TCheckBox checkBox;
            public bool      bAll;
            public string    ID;
            public int       CanID;
            /// <summary>
            /// Column 0 is the All column; device boxes use the 1-based positions computed in
            /// CreateCheckBoxMatrix. Line is the list view row index, shared by all boxes with the
            /// same ID.
            /// </summary>
            public int       Column;
            public int       Line;
            public bool      bSelected;
        }

        private ResourceManager         m_rm;
        private Panel                   m_modulPanel;
        private ProgramType             m_programType;
        private Database                m_database;
        private UltraTabControl         m_tabControlAll;
        private UltraTabControl         m_tabControlSelect;
        private ListBox                 m_listBoxSelect;
        private TInfoBox                m_infoSelect;
        private TButtonX                m_buttonDelete;
        private TButtonX                m_buttonNew;
        private TButtonX                m_buttonSave;
        private TButtonX                m_buttonSelectAll;
        private TButtonX                m_buttonDeselectAll;
        private ListViewEx              m_listViewAllChannels;
        private TInfoBox                m_infoBox;
        private ArrayList               m_channelBoxes;
        /// <summary>
        /// Config key of the group currently shown, such as "InstrumentGroup.3"; set by
        /// TrySetSelectedEntry and read by OnSaveClicked and ReadConfig. It still holds the
        /// previous group while OnSelectedIndexChanged offers to save.
        /// </summary>
        private string                  m_strConfigKey;
        /// <summary>
        /// Raw channel strings from the device, with the CanID in parentheses after the name.
        /// Together with m_messboxes this forms a per-activation cache: null means the device must
        /// be read again.
        /// </summary>
        private string[]                m_strChannels;
        private Messboxes               m_messboxes;
        /// <summary>
        /// Listbox index from the previous selection event, -1 after Activate; it lets
        /// OnSelectedIndexChanged tell a real change of group from a repeated event.
        /// </summary>
        private int                     m_iLastSelectedIndex;

        public InstrumentGroup()
        {
            m_rm = new ResourceManager("Obbera.Modul.Obbera350_2010.ModulObbera350_2010",
                    GetType().Assembly);

            m_channelBoxes = new ArrayList();
            m_strConfigKey = string.Empty;
            m_strChannels = null;
            m_messboxes = null;

            m_iLastSelectedIndex = -1;
        }

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            // Only administrators see the module, and only in the Basis program with the
            // Obbera350_2010 option set in the config.
            if ((userRights & UserRights.Administrator) == 0)
                return (false);

            m_programType = programType;

            if ((programType != ProgramType.Basis) || (config.IsObbera350_2010 == false))
                return (false);

            return (true);
        }

        public override string GetCategory()
        {
            return (Localize.GetText(m_rm, "CategoryObbera350_2010"));
        }

        public override string GetName()
        {
            return (Localize.GetText(m_rm, "NameInstrumentGroup"));
        }

        public override int GetIndex()
        {
            return (3790);
        }

        public override Bitmap GetBitmap()
        {
            return ((Bitmap)m_rm.GetObject("InstrumentGroup32"));
        }

        public override int Activate(Panel panel, DalmeRex.Database database)
        {
            // The device cache is reset on every activation, so the first group shown after
            // entering the module reads boxes and channels from the device again.
            this.LogActivation3502010(new Config(database), Constants350.LOG_FILE_PATH);
            m_iLastSelectedIndex = -1;
            m_strChannels = null;
            m_messboxes = null;
            m_database = database;
            // Layout is suspended while the two tab controls and their children are built; the
            // upper tab holds the group list, the lower tab holds the channel matrix.
            panel.SuspendLayout();
            m_modulPanel = panel;
            OnModulHeader(Localize.GetText(m_rm, "HeaderInstrumentGroup"));
            m_tabControlAll = new UltraTabControl();
            m_tabControlAll.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            m_tabControlAll.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowJustified;
            m_modulPanel.Controls.Add(m_tabControlAll);
            UltraTabPageControl page = UTTabPage.AddPage(m_rm, m_tabControlAll, "TabPage.AvailableInstrumentGroups.Text",
                String.Empty);
            m_listBoxSelect = new ListBox();
            m_listBoxSelect.Sorted = true;
            m_listBoxSelect.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
            page.Controls.Add(m_listBoxSelect);
            m_infoSelect = new TInfoBox();
            m_infoSelect.Text = Localize.GetText(m_rm, "Infobox.InstrumentGroup.Text");
            page.Controls.Add(m_infoSelect);
            m_buttonNew = new TButtonX(m_rm, "NewInstrumentGroup");
            m_buttonNew.Click += new EventHandler(OnNewClicked);
            page.Controls.Add(m_buttonNew);
            m_buttonDelete = new TButtonX(m_rm, "DeleteInstrumentGroup");
            m_buttonDelete.Enabled = false;
            m_buttonDelete.Click += new EventHandler(OnDeleteClicked);
            page.Controls.Add(m_buttonDelete);
            m_tabControlSelect = new UltraTabControl();
            m_tabControlSelect.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            m_tabControlSelect.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowJustified;
            m_modulPanel.Controls.Add(m_tabControlSelect);
            UltraTabPageControl page2 = UTTabPage.AddPage(m_rm, m_tabControlSelect, "TabPage.ConfigureInstrumentGroup.Text",String.Empty);
            m_buttonSave = new TButtonX(m_rm, "SaveInstrumentGroup");
            m_buttonSave.Enabled = false;
            m_buttonSave.Click += new EventHandler(OnSaveClicked);
            page2.Controls.Add(m_buttonSave);
            m_buttonSelectAll = new TButtonX(m_rm, "SelectAll");
            m_buttonSelectAll.Enabled = false;
            m_buttonSelectAll.Click += new EventHandler(OnSelectAll);
            page2.Controls.Add(m_buttonSelectAll);
            m_buttonDeselectAll = new TButtonX(m_rm, "DeselectAll");
            m_buttonDeselectAll.Enabled = false;
            m_buttonDeselectAll.Click += new EventHandler(OnDeselectAll);
            page2.Controls.Add(m_buttonDeselectAll);
            m_listViewAllChannels = new ListViewEx();
            m_listViewAllChannels.View = System.Windows.Forms.View.Details;
            m_listViewAllChannels.FullRowSelect = false;
            m_listViewAllChannels.GridLines = true;
            // Item checkboxes are turned on, but the matrix checkboxes are separate TCheckBox
            // controls that DisplayGroup embeds into the cells.
            m_listViewAllChannels.CheckBoxes = true;
            m_listViewAllChannels.HideSelection = false;
            m_listViewAllChannels.Activation = System.Windows.Forms.ItemActivation.Standard;
            m_listViewAllChannels.LabelEdit = false;
            m_listViewAllChannels.MultiSelect = false;
            m_listViewAllChannels.AllowColumnReorder = false;
            m_listViewAllChannels.Font = UIDefaults.DialogFont;
            page2.Controls.Add(m_listViewAllChannels);
            // m_infoBox gets the same bounds as the list view in OnResize and is shown in its
            // place whenever no group can be displayed or the device is being read.
            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NoGroup.Text");
            m_infoBox.Hide();
            page2.Controls.Add(m_infoBox);
            // Positions are computed once here directly, because the Resize handler is only
            // attached on the next line.
            OnResize(this, null);
            m_modulPanel.Resize += new EventHandler(OnResize);
            m_modulPanel.Refresh(); // Workaround for display bug in UltraTab control...
            // Filling the list selects the first group, which through the selection event displays
            // it at once and may contact the device; with no groups FillList shows the no-group
            // state instead.
            FillList(String.Empty);
            m_listBoxSelect.Show();
            m_buttonNew.Show();
            m_buttonDelete.Show();
            panel.ResumeLayout();
            return (0);
        }

        public override bool Deactivate()
        {
            // An enabled Save button means the matrix has changes not yet stored. Yes saves first,
            // No discards them, and Cancel or any other answer returns false so the module stays
            // active with its controls intact.
            if (m_buttonSave.Enabled == true)
            {
               	switch (Error.showYesNoCancel(m_rm, 28023))
                {
                    case DialogResult.No:
                        break;

                    case DialogResult.Yes:
                        OnSaveClicked(this, EventArgs.Empty);
                        break;

                    case DialogResult.Cancel:
                    default:
                        return (false);
                }
            }

            // The handler is removed before the tab controls are disposed and nulled, since
            // OnResize dereferences them.
            m_modulPanel.Resize -= new EventHandler(OnResize);
            m_tabControlAll.Dispose();
            m_tabControlAll = null;
            m_tabControlSelect.Dispose();
            m_tabControlSelect = null;
            m_modulPanel.Controls.Clear();
            m_buttonDelete.Dispose();
            m_buttonNew.Dispose();
            m_buttonSave.Dispose();
            m_buttonSelectAll.Dispose();
            m_buttonDeselectAll.Dispose();
            m_buttonDelete = null;
            m_buttonNew = null;
            m_buttonSave = null;
            m_buttonSelectAll = null;
            m_buttonDeselectAll = null;
            m_listBoxSelect = null;
            m_listViewAllChannels = null;
            m_infoBox = null;
            // Clearing the box list and the device cache makes the next Activate start from an
            // empty matrix and read the device again.
            m_channelBoxes.Clear();
            m_strChannels = null;
            m_messboxes = null;

            return (true);
        }

        /// <summary>
        /// Fixed layout: the group tab is 200 pixels high at the top, and the channel tab fills the
        /// rest below a 20 pixel gap. With an 800x600 panel the lower tab starts at 10+200+20 =
        /// 230, is 800-5-11 = 784 wide and 600-230-10 = 360 high; each tab keeps a 60 pixel strip
        /// at its bottom for its button row.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            m_tabControlAll.Left = 5;
            m_tabControlAll.Top  = 10;
            m_tabControlAll.Width = m_modulPanel.Width - m_tabControlAll.Left - 11;
            m_tabControlAll.Height = 200;
            m_tabControlSelect.Left  = 5;
            m_tabControlSelect.Top   = m_tabControlAll.Bottom + 20;
            m_tabControlSelect.Width = m_modulPanel.Width - m_tabControlSelect.Left - 11;
            m_tabControlSelect.Height = m_modulPanel.Height - m_tabControlSelect.Top - 10;

            m_listBoxSelect.Left = 10;
            m_listBoxSelect.Top  = 10;
            // Listbox height is 200-10-70 = 120. Its width is set only after the buttons are
            // placed, because it spans to the right edge of the Delete button, which is positioned
            // from the New button's width.
            m_listBoxSelect.Height = m_tabControlAll.Height - m_listBoxSelect.Top - 70;
            m_buttonNew.Left = 10;
            m_buttonNew.Top  = m_tabControlAll.Height - 60;
            m_buttonDelete.Left = m_buttonNew.Right + 15;
            m_buttonDelete.Top  = m_buttonNew.Top;
            m_listBoxSelect.Width = m_buttonDelete.Right - m_listBoxSelect.Left;

            m_infoSelect.Top    = m_listBoxSelect.Top;
            m_infoSelect.Left   = m_listBoxSelect.Right + 15;
            // The group info text fills the space right of the list, from the list's top down to
            // the bottom of the New button.
            m_infoSelect.Width  = m_tabControlAll.Width - 16 - m_infoSelect.Left;
            m_infoSelect.Height = m_buttonNew.Bottom - m_infoSelect.Top;

            m_listViewAllChannels.Left = 10;
            m_listViewAllChannels.Top  = 10;
            m_listViewAllChannels.Width    = m_tabControlSelect.Width - 26;
            m_listViewAllChannels.Height   = m_tabControlSelect.Height - m_listViewAllChannels.Top - 70;
            // The info box takes exactly the list view's rectangle, so the two can replace each
            // other.
            m_infoBox.Bounds = m_listViewAllChannels.Bounds;
            m_buttonSave.Left = 10;
            m_buttonSave.Top  = m_tabControlSelect.Height - 60;
            m_buttonSelectAll.Left = m_buttonSave.Right + 15;
            m_buttonSelectAll.Top  = m_buttonSave.Top;
            m_buttonDeselectAll.Left = m_buttonSelectAll.Right + 15;
            m_buttonDeselectAll.Top  = m_buttonSave.Top;
        }

        /// <summary>
        /// Xml file structure describing the selected channels, and their numeration as in the device:
        /// 
        /// <InstrumentGroup>
        ///   <Channel>
        ///     <ID>Channel ID</ID>
        ///     <CanID>Numeration in device</CanID>
        ///     <Selected></Selected>
        ///   </Channel>
        /// </InstrumentGroup>
        /// </summary>


        private void DisplayGroup()
        {
            /// <remarks>
            /// To manage and display Instrument Groups we need a two dimensional referencing system for each channel,
            /// labeled with the channel id, the instrument connected to the software, and the canId.
            /// Each instrument owns a vertical column and each distinct channel owns a horizontal row.
            /// One additional column is provided to display the channels of all possible instruments.
            /// All available checkboxes are positioned in a 2 dimensional matrix (m_channelboxes):
            ///
            ///  TYPE      CanId   | Channel-X | Channel-Y | Channel-Z |
            ///  ----      ------    ---------   ---------   ---------
            ///   601        73     |           |    YES    |           |
            ///   350        95     |    YES    |           |           |
            ///   358        101    |           |           |    YES    |
            ///   #          ?      |    YES    |           |           |
            ///   #          ?      |           |    YES    |           |
            /// 
            /// </remarks>
            m_infoBox.Text = Localize.GetText(m_rm, "Infobox.WaitReading.Text");
            // The wait text is shown and the panel refreshed before the device is read, because
            // that read runs synchronously in this event handler. The buttons stay disabled until
            // the matrix is complete.
            m_infoBox.Show();
            m_listViewAllChannels.Hide();
            m_buttonSave.Enabled = false;
            m_buttonSelectAll.Enabled = false;
            m_buttonDeselectAll.Enabled = false;
            m_modulPanel.Refresh();
            // All old boxes, rows, columns and embedded checkboxes are dropped; the matrix is
            // rebuilt from scratch on every group selection.
            m_channelBoxes.Clear();
            m_listViewAllChannels.Items.Clear();
            m_listViewAllChannels.Columns.Clear();
            m_listViewAllChannels.RemoveAllEmbeddedControls();

            // If the selected name has no config key or the device cannot be read, the method
            // returns early with the list view hidden and Save, Select All and Deselect All
            // disabled; the info box then shows the wait text or the no-connection text set by
            // TryGetAllPossibleChannelsFromDevice.
            Config config = new Config(m_database);

            // Get config and collect instrument ID's
            if (TrySetSelectedEntry(config) == false)
                return;

            if (TryGetAllPossibleChannelsFromDevice(config) == false)
                return;
            
            // Columns must exist before CreateCheckBoxMatrix adds rows, and the rows must exist
            // before checkboxes are embedded at their column and row.
            OneColumnPerMessbox();
            CreateCheckBoxMatrix();

            // Link checkboxes to channels
            TCheckBox checkBox;

            // Every ChannelBox gets its own checkbox labelled with the channel ID, and all of them
            // share HandleCheckBoxes as their change handler.
            foreach (ChannelBox channelBox in m_channelBoxes)
            {
                checkBox = new TCheckBox();
                checkBox.Text = channelBox.ID;
                checkBox.CheckedChanged += new EventHandler(HandleCheckBoxes);
                m_listViewAllChannels.AddEmbeddedControl(checkBox, channelBox.Column, channelBox.Line);
                channelBox.checkBox = checkBox;
            }
            // The stored selection is applied only after linking, because ReadConfig sets Checked
            // on the linked boxes. Save is then disabled again, so loading a group does not count
            // as an unsaved change.
            ReadConfig();
            m_buttonSave.Enabled = false;
            m_buttonSelectAll.Enabled = true;
            m_buttonDeselectAll.Enabled = true;
            m_infoBox.Hide();
            m_listViewAllChannels.Show();
        }

        /// <summary>
        /// Create and place all possible checkboxes in a 2 dimensional matrix
        /// </summary>
        private void CreateCheckBoxMatrix()
        {
            // Each channel string is split into ID and CanID and placed in the row for its ID.
            // Example: with m_messboxes yielding CanIDs 73 then 95, neither of them At358 or
            // At355, "Flow (95)" gives ID "Flow", CanID 95 and column 2. If no "Flow" row exists
            // yet, CreateNewChannel appends one with its All box; a later "Flow (73)" finds that
            // row and only adds a box at column 1.
            for (int i = 0; i < m_strChannels.Length; i++)
            {
                int canid = 0;
                int column = 1;
                int row = 0;
                string ID = m_strChannels[i];
                // A string without '(' or starting with it keeps its full text as ID, with CanID 0
                // and column 1.
                int idx = ID.IndexOf('(');

                if (idx > 0)
                {
                    string str = ID.Substring(idx, ID.Length - idx).Replace("(", String.Empty).Replace(")", String.Empty);
                    ID = ID.Substring(0, idx).Trim();
                    
                    try
                    {
                        // Text between the parentheses that is not a number leaves CanID at 0;
                        // unless a box reports CanID 0, no box then matches and the column stays
                        // 1.
                        canid = Convert.ToInt32(str);
                    }
                    catch
                    {
                    }

                    int nr = 1;
                    // Column numbers count only boxes that are neither At358 nor At355, in the
                    // order m_messboxes.Values yields them, starting at 1 because column 0 is the
                    // All column.
                    foreach (Messbox messbox in m_messboxes.Values)
                    {
                        if ((int)messbox.DeviceType != (int)Constants350.MessboxType.At358 && (int)messbox.DeviceType != (int)Constants350.MessboxType.At355)
                        {
                            if (messbox.CanID == canid)
                            {
                                column = nr;
                                break;
                            }
                            nr++;
                        }
                    }
                }
                bool bSkip = false;
                
                // Rows are found by comparing the item text, which CreateNewChannel sets to the
                // channel ID, so one row holds a channel for all devices.
                for (int j = 0; j < m_listViewAllChannels.Items.Count; j++)
                {
                    if (m_listViewAllChannels.Items[j].Text == ID)
                    {
                        row = j;
                        AddChannelToCheckBoxMatrix(canid, column, row, ID);
                        bSkip = true;
                        break;
                    }
                }

                if (bSkip == false)
                {
                    row = CreateNewChannel(column, row, ID);
                    AddChannelToCheckBoxMatrix(canid, column, row, ID);
                }
            }
        }

        /// <summary>
        /// add device channel to the list of available checkboxes
        /// </summary>
        /// <param name="iCANID">CAN-ID of the Obbera device containing the channel to add</param>
        /// <param name="iColumn">column in the checkbox matrix</param>
        /// <param name="iRow">row in the checkbox matrix</param>
        /// <param name="strID">Channel ID</param>
        private void AddChannelToCheckBoxMatrix(int iCANID, int iColumn, int iRow, string strID)
        {
            // Only records the device cell; DisplayGroup creates the checkbox itself later.
            ChannelBox box = new ChannelBox();
            
            box.checkBox = null;
            box.bAll = false;
            box.CanID  = iCANID;
            box.ID     = strID;
            box.Column = iColumn;
            box.Line   = iRow;
            m_channelBoxes.Add(box);
        }

        /// <summary>
        /// Add all-row entry for channels not associated with device (not in the list of
        /// available measuring instruments)
        /// </summary>
        /// <param name="iColumn">column in the checkbox matrix</param>
        /// <param name="iRow">row in the checkbox matrix</param>
        /// <param name="strID">Channel ID</param>
        private int CreateNewChannel(int iColumn, int iRow, string strID)
        {
            // Appends a row whose first text is the ID, pads it with one empty subitem per box,
            // and writes the ID again into the device column iColumn. The incoming iRow is
            // ignored: the return value is the new last row index, and the All box added here sits
            // at column 0 of that row with CanID 0.
            System.Windows.Forms.ListViewItem listViewItem = new ListViewItem();
            listViewItem.Text = strID;
            m_listViewAllChannels.Items.Add(listViewItem);
            for (int i = 0; i < m_messboxes.Count; i++)
                listViewItem.SubItems.Add(String.Empty);
            listViewItem.SubItems[iColumn].Text = strID;
            iRow = m_listViewAllChannels.Items.Count - 1;

            ChannelBox box = new ChannelBox();
            
            box.checkBox = null;
            box.bAll = true;
            box.CanID  = 0;
            box.ID     = strID;
            box.Column = 0;
            box.Line   = iRow;
            m_channelBoxes.Add(box);
            return iRow;
        }

        private void OneColumnPerMessbox()
        {
            // Column 0 is the All column; one further 150 pixel column, titled with the box's
            // CanID, is added for each box of type At356.
            m_listViewAllChannels.Columns.Add(Localize.GetText(m_rm, "Column.All.Text"), 150, HorizontalAlignment.Left);
            foreach (Messbox messbox in m_messboxes.Values)
            {
                if ((int)messbox.DeviceType == (int)Constants350.MessboxType.At356)
                {
                    m_listViewAllChannels.Columns.Add(messbox.CanID.ToString(), 150, HorizontalAlignment.Left);
                }
            }
        }

        /// <summary>
        /// Reads the device only while the cache is empty, so switching groups within one
        /// activation reuses the first read.
        /// </summary>
        private bool TryGetAllPossibleChannelsFromDevice(Config config)
        {
            bool isSuccess = true;

            // Channel names are obviously the same for all measuring instruments.
            // All messboxes present at the site must read each once from a Obbera instrument to identify each type and its distinct CAN-ID.
            if (m_strChannels == null || m_messboxes == null)
            {
                Cursor.Current = Cursors.WaitCursor;

                // The device object is disposed at the end of this block; only the copied box
                // collection and the channel strings outlive it.
                using (ElnoRex.Obbera350_2010.Obbera350_2010 device = new ElnoRex.Obbera350_2010.Obbera350_2010(config.Connection350_2010, config.LogCommunication))
                {
                    try
                    {
                        device.LogMessage += this.OnLogMessage;

                        ConnectOrThrow(device);

                        Messboxes tempMessboxes = device.Messboxes;
                        // The boxes the device reports are added to a new collection with their
                        // CanID as key; CreateCheckBoxMatrix and OneColumnPerMessbox iterate this
                        // copy.
                        m_messboxes = new Messboxes(device);
                        foreach (Messbox messbox in tempMessboxes.Values)
                        {
                            m_messboxes.Add(messbox.CanID, messbox);
                        }

            
                        m_strChannels = device.ReadOnlineConfiguration();
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including one rethrown from ConnectOrThrow, shows the error
                        // with the exception message, switches the info box to the no-connection
                        // text and makes the method return false.
                        Cursor.Current = Cursors.Default;
                        Error.showErrorText(m_rm, 28011, ex.Message);
                        m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NoConnection.Text");
                        isSuccess = false;
                    }
                    Cursor.Current = Cursors.Default;
                }
            }

            // Both parts of the cache must be present. If the failure came after the boxes were
            // copied, m_strChannels stays null and the next call reads the device again.
            return m_messboxes != null && m_strChannels != null ? isSuccess : false;
        }

        /// <summary>
        /// Tries Connect at most five times while not connected. Only an AccessDenied
        /// DeviceException uses up an attempt, after a disconnect and a two second pause; any other
        /// DeviceException is rethrown. After five AccessDenied failures the loop ends without an
        /// exception and leaves the device unconnected for the caller.
        /// </summary>
        private static void ConnectOrThrow(ElnoRex.Obbera350_2010.Obbera350_2010 device)
        {
            int attempts = 5;
            while (attempts > 0 && !device.Connected)
            {
                try
                {
                    device.Connect();
                }
                catch (ElnoRex.DeviceException exception)
                {
                    if (exception.DeviceError == DeviceError.AccessDenied)
                    {
                        device.Disconnect();
                        System.Threading.Thread.Sleep(2000);
                        attempts--;
                    }
                    else
                    {
                        throw exception;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the selected name back to its numbered key. The list is sorted, so its index says
        /// nothing about the number; keys 1 to NextNumber-1 are scanned, and the first equal value
        /// wins when names repeat. Example: with NextNumber 4 and key 2 holding the name, the key
        /// becomes "InstrumentGroup.2". It must only be called while an item is selected.
        /// </summary>
        private bool TrySetSelectedEntry(Config config)
        {
            bool  isSuccess = false;
            string instrumentGroup = (string)m_listBoxSelect.Items[m_listBoxSelect.SelectedIndex];
            string str = config.getValue("InstrumentGroup.NextNumber", "1");
            int nextNumber = Convert.ToInt32(str);

            for (int i = 1; i < nextNumber; i++)
            {
                string instrumentGroup2 = config.getValue("InstrumentGroup." + i.ToString(), String.Empty);
                if (instrumentGroup2 == instrumentGroup)
                {
                    m_strConfigKey = "InstrumentGroup." + i.ToString();
                    isSuccess = true;
                    break;
                }
            }

            return isSuccess;
        }

        private void OnDeleteClicked(object sender, EventArgs e)
        {
            // Needs a selection; the Delete button is enabled only while SelectedIndex is at least
            // 0.
            string instrumentGroupName = (string)m_listBoxSelect.Items[m_listBoxSelect.SelectedIndex];

            if (Error.showQuestionText(m_rm, 28010, instrumentGroupName) == false)
                return; // do not delete

            Config config = new Config(m_database);
            string s = config.getValue("InstrumentGroup.NextNumber", "1");
            int i, nextNumber = Convert.ToInt32(s);

            for (i = 1; i < nextNumber; i++)
            {
                string instrumentGroup = config.getValue("InstrumentGroup." + i.ToString(), String.Empty);
                if (instrumentGroup == instrumentGroupName)
                {
                    // Rows are removed under the plain key and under the key prefixed with this
                    // computer and user name, in both the Config and ConfigLong tables, so the
                    // name and the stored channel XML are deleted together.
                    string hostConfigKeyPrefix = SystemInformation.ComputerName + "." + SystemInformation.UserName + ".";
                    m_database.Delete("Config", "ConfigKey", "InstrumentGroup." + i.ToString());
                    m_database.Delete("ConfigLong", "ConfigKey", "InstrumentGroup." + i.ToString());
                    
                    m_database.Delete("Config", "ConfigKey", hostConfigKeyPrefix + "InstrumentGroup." + i.ToString());
                    m_database.Delete("ConfigLong", "ConfigKey", hostConfigKeyPrefix + "InstrumentGroup." + i.ToString());
                    
                    // NextNumber is left unchanged, so the freed number is never reused; FillList
                    // skips it because its value now reads as empty.
                    FillList(String.Empty);
                    break;
                }
            }
        }

        private void OnNewClicked(object sender, EventArgs e)
        {
            // Names are limited to 12 characters and may not be empty; they are not checked
            // against existing names.
            SimpleEntry entry = new SimpleEntry();

            entry.EmptyAllowed = false;
            entry.TextLabel = Localize.GetText(m_rm, "Label.EnterNewInstrumentGroup.Text");
            entry.MaxLength = 12;

            if (entry.ShowDialog() == DialogResult.OK)
            {
                Config config = new Config(m_database);
                string s = config.getValue("InstrumentGroup.NextNumber", "1");

                // The new name takes the current NextNumber as its key, then the counter is
                // raised. Example: NextNumber "5" stores the name at "InstrumentGroup.5" and
                // writes back "6".
                config.setValue("InstrumentGroup." + s, entry.TextEntry);

                int i = Convert.ToInt32(s);
                i++;
                config.setValue("InstrumentGroup.NextNumber", i.ToString());

                // Refilling the list with the new name selects it, which displays its still empty
                // channel matrix through the selection event.
                FillList(entry.TextEntry);
            }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Offers to save pending changes only on a real change of group while Save is enabled.
            // This runs before DisplayGroup, so OnSaveClicked still writes the previous group's
            // boxes to the previous group's key.
            if (m_iLastSelectedIndex >= 0 &&
                m_iLastSelectedIndex != m_listBoxSelect.SelectedIndex &&
                m_buttonSave.Enabled == true &&
                Error.showQuestion(m_modulPanel, m_rm, 28023) == true)
            {
                OnSaveClicked(this, EventArgs.Empty);
            }

            // SelectedIndex -1, as after FillList finds no groups, hides the matrix and disables
            // all group actions.
            if (m_listBoxSelect.SelectedIndex >= 0)
            {
                m_buttonDelete.Enabled  = true;
                DisplayGroup();
            }
            else
            {
                m_buttonDelete.Enabled = false;
                m_buttonSave.Enabled = false;
                m_buttonSelectAll.Enabled = false;
                m_buttonDeselectAll.Enabled = false;
                m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NoGroup.Text");
                m_infoBox.Show();
                m_listViewAllChannels.Hide();
            }

            // Stored last, so the next event compares against the selection that was actually
            // displayed.
            m_iLastSelectedIndex = m_listBoxSelect.SelectedIndex;
        }

        /// <summary>
        /// Rebuilds the list from keys 1 to NextNumber-1, skipping the empty values left by
        /// deletion. The entry equal to strSelected is selected (the last one if names repeat),
        /// otherwise the first; with no entries the selection handler is called directly to show
        /// the no-group state.
        /// </summary>
        private void FillList(string strSelected)
        {
            m_listBoxSelect.Items.Clear();
            m_buttonDelete.Enabled  = false;

            Config config = new Config(m_database);
            string s = config.getValue("InstrumentGroup.NextNumber", "1");
            int i, nextNumber = Convert.ToInt32(s);

            for (i = 1; i < nextNumber; i++)
            {
                string instrumentGroup = config.getValue("InstrumentGroup." + i.ToString(), String.Empty);
                if (instrumentGroup.Length > 0)
                    m_listBoxSelect.Items.Add(instrumentGroup);
            }

            if (m_listBoxSelect.Items.Count > 0)
            {
                int idx = 0;
                for (i = 0; i < m_listBoxSelect.Items.Count; i++)
                {
                    string instrumentGroup = (string)m_listBoxSelect.Items[i];
                    if (instrumentGroup == strSelected)
                        idx = i;
                }

                m_listBoxSelect.SelectedIndex = idx;
            }
            else
            {
                OnSelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Keeps device boxes in line with the All box of their channel ID. A checked All box
        /// checks and locks every device box of that ID; an unchecked one unlocks them, and clears
        /// them only when the event came from that All box itself, so unchecking a single device
        /// box leaves the others alone. Every call enables Save; ReadConfig also calls it with a
        /// null sender.
        /// </summary>
        private void HandleCheckBoxes(object sender, EventArgs e)
        {
            m_buttonSave.Enabled = true;

            for (int it_CheckBoxes = 0; it_CheckBoxes < m_channelBoxes.Count; it_CheckBoxes++)
            {
                ChannelBox channelBox = (ChannelBox)m_channelBoxes[it_CheckBoxes];
                if (channelBox.bAll)
                {
                    for (int j = 0; j < m_channelBoxes.Count; j++)
                    {
                        ChannelBox channelBox2 = (ChannelBox)m_channelBoxes[j];
                        if (channelBox2.bAll == false && channelBox.ID == channelBox2.ID) // identify a given channel from all
                        {
                            if (channelBox.checkBox.Checked) 
                            {                              
                                channelBox2.checkBox.Enabled = false;
                                channelBox2.checkBox.Checked = true;          //cheked and disable                  
                            }
                            else
                            {
                                if ((TCheckBox)sender == channelBox.checkBox)
                                    channelBox2.checkBox.Checked = false;          //only if user de-selects all box

                                channelBox2.checkBox.Enabled = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes every box of the matrix, checked or not and including the All boxes with CanID 0,
        /// as one XML document in the long config value under m_strConfigKey, then disables Save.
        /// Calls from inside this class pass this as sender and skip OnLinkModul; only a click on
        /// the button triggers it.
        /// </summary>
        private void OnSaveClicked(object sender, EventArgs e)
        {
            // Create Xml configuration file format for selected channels
            StringWriter  stringWriter  = new StringWriter();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);

            xmlTextWriter.Formatting = Formatting.Indented;
            xmlTextWriter.WriteStartDocument();
            xmlTextWriter.WriteStartElement("InstrumentGroup");
            foreach (ChannelBox entry in m_channelBoxes)
            {
                xmlTextWriter.WriteStartElement("Channel");
                xmlTextWriter.WriteElementString("ID", entry.ID);
                xmlTextWriter.WriteElementString("CanID", entry.CanID.ToString());
                xmlTextWriter.WriteElementString("Selected", entry.checkBox.Checked ? "1" : "0");
                xmlTextWriter.WriteEndElement();
            }
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndDocument();


            xmlTextWriter.Close();
            string tempStr = stringWriter.ToString();
            stringWriter.Close();

            // Store group configuration in database
            Config config = new Config(m_database);
            config.setValueLong(m_strConfigKey, tempStr);
            m_buttonSave.Enabled = false;
            if (sender != this)
                OnLinkModul(ModulIndex.m_miInstrumentGroup);
        }

        /// <summary>
        /// Checks every box and leaves only the All boxes enabled, matching the locked state
        /// HandleCheckBoxes gives device boxes under a checked All box.
        /// </summary>
        private void OnSelectAll(object sender, EventArgs e)
        {
            for (int i = 0; i < m_channelBoxes.Count; i++)
            {
                ChannelBox entry = (ChannelBox)m_channelBoxes[i];

                entry.checkBox.Checked = true;
                entry.checkBox.Enabled = true;
                entry.checkBox.Enabled = entry.bAll;
            }
        }

        /// <summary>
        /// Unchecks every box and enables all of them, so device boxes can again be chosen one by
        /// one.
        /// </summary>
        private void OnDeselectAll(object sender, EventArgs e)
        {
            for (int i = 0; i < m_channelBoxes.Count; i++)
            {
                ChannelBox entry = (ChannelBox)m_channelBoxes[i];
                
                entry.checkBox.Checked = false;
                entry.checkBox.Enabled = false;
                entry.checkBox.Enabled = true;
            }
        }

        /// <summary>
        /// Applies the stored XML to the freshly built matrix. Entries are matched on both CanID
        /// and ID, so a stored device entry applies only while a box with that CanID still reports
        /// the channel. Stored entries without a match are ignored, boxes without an entry keep
        /// their current state, and when several entries match the same box, the last one decides.
        /// </summary>
        private void ReadConfig()
        {
            Config config = new Config(m_database);
            string xmlConfiguration = config.getValueLong(m_strConfigKey, String.Empty);

            // Fewer than 10 characters, such as the empty default of a new group, counts as no
            // configuration: every All box is checked, and HandleCheckBoxes then checks and locks
            // every device box.
            if (xmlConfiguration.Length < 10)
            {
                foreach(ChannelBox channelBox in m_channelBoxes) //if there is no xmlConfig, check all boxes in AllRows column
                {
                    if (channelBox.bAll)
                        channelBox.checkBox.Checked = true;
                }
                HandleCheckBoxes(null,EventArgs.Empty);            //For easy config after grp creation
                return;
            }

            string    data = String.Empty;
            string    ID   = String.Empty;
            int       canID = 0;
            bool      bSelected = false;
            ArrayList groupInConfig = new ArrayList();
            StringReader stringReader = new StringReader(xmlConfiguration);
            XmlTextReader xmlTextReader = new XmlTextReader(stringReader);
            // With no resolver set, no external entity or DTD referenced by the stored text is
            // loaded.
            xmlTextReader.XmlResolver = null;

            // A flat state machine: a Channel start tag resets the fields, the text of ID, CanID
            // and Selected is held in data and assigned at its end tag, and the Channel end tag
            // records one entry. An element without text yields an empty string, which
            // Convert.ToInt32 rejects for CanID by throwing; that exception is not caught here.
            while (xmlTextReader.Read())
            {
                switch (xmlTextReader.NodeType)
                {
                    case XmlNodeType.Element: // The node is an element.
                        if (xmlTextReader.Name.Equals("Channel"))
                        {
                            ID = String.Empty;
                            canID = 0;
                            bSelected = false;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (xmlTextReader.Name.Equals("Channel"))
                        {
                            ChannelBox channelBox = new ChannelBox();
                            channelBox.CanID = canID;
                            channelBox.ID    = ID;
                            channelBox.bSelected = bSelected;
                            groupInConfig.Add(channelBox);
                            data = String.Empty;
                        }
                        else if (xmlTextReader.Name.Equals("ID"))
                        {
                            ID   = data;
                            data = String.Empty;
                        }
                        else if (xmlTextReader.Name.Equals("CanID"))
                        {
                            canID = Convert.ToInt32(data);
                            data = String.Empty;
                        }
                        else if (xmlTextReader.Name.Equals("Selected"))
                        {
                            bSelected = data == "1";
                            data = String.Empty;
                        }
                        break;
                    case XmlNodeType.Text:
                        data = xmlTextReader.Value;
                        break;
                    case XmlNodeType.Attribute:
                        break;
                }
            }
            xmlTextReader.Close();
            stringReader.Close();

            foreach(ChannelBox channelbox in m_channelBoxes)
            {
                foreach(ChannelBox channelbox2 in groupInConfig)
                {
                    if (channelbox2.CanID == channelbox.CanID && channelbox2.ID == channelbox.ID)
                    {
                        channelbox.checkBox.Checked = channelbox2.bSelected;
                    }
                }
            }
        }
    }
}
