using System;
using Base = SydaTia;
using System.Collections;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using System.IO;
using System.Xml;
using SydaTia;
using DalmeRex;
using Obbera.UI.Pin;
using Obbera.UI.Errors;
using Obbera.UI;
using Obbera.UI.Controls;
using ElnoRex.Obbera350;

namespace Obbera.Modul.Obbera350
{
	/// <summary>
	/// Configure  Obbera 350 devices
	/// </summary>
	public class InstrumentGroup : Interface
	{
		#region | EVENT HANDLERS |

        private void OnResize(object sender, System.EventArgs e)
        {
            // Tab controls
            m_tabControlAll.Left = 5;
            m_tabControlAll.Top = 10;
            m_tabControlAll.Width = m_modulPanel.Width - m_tabControlAll.Left - 11;
            m_tabControlAll.Height = 200;
           
            m_tabControlSelect.Left = 5;
            // The group list tab has a fixed height of 200, and the configuration tab fills the
            // rest of the panel below it.
            m_tabControlSelect.Top = m_tabControlAll.Bottom + 20;
            m_tabControlSelect.Width = m_modulPanel.Width - m_tabControlSelect.Left - 11;
            m_tabControlSelect.Height =m_modulPanel.Height - m_tabControlSelect.Top - 10;

            // Select Tab
            m_listBoxSelect.Left = 10;
            m_listBoxSelect.Top = 10;
            // Ends 70 above the tab bottom, while the buttons sit 60 above it, which leaves a 10
            // pixel gap.
            m_listBoxSelect.Height = m_tabControlAll.Height - m_listBoxSelect.Top - 70;

            m_buttonNew.Left = 10;
            m_buttonNew.Top = m_tabControlAll.Height - 60;

            m_buttonDelete.Left = m_buttonNew.Right + 15;
            m_buttonDelete.Top = m_buttonNew.Top;
            m_listBoxSelect.Width = m_buttonDelete.Right - m_listBoxSelect.Left;

            m_infoSelect.Top = m_listBoxSelect.Top;
            m_infoSelect.Left = m_listBoxSelect.Right + 15;
            m_infoSelect.Width = m_tabControlAll.Width - 16 - m_infoSelect.Left;
            m_infoSelect.Height = m_buttonNew.Bottom - m_infoSelect.Top;


            // Configure Tab
            m_listViewEx.Left = 10;
            m_listViewEx.Top = 10;
            m_listViewEx.Width = m_tabControlSelect.Width -26;
            m_listViewEx.Height = m_tabControlSelect.Height - m_listViewEx.Top - 70;

			// The info box replaces the list view in the same place, and only one of the two is
			// visible at a time.
			m_infoBox.Bounds = m_listViewEx.Bounds;


            m_buttonSave.Left = 10;
            m_buttonSave.Top = m_tabControlSelect.Height - 60;

            m_buttonSelectAll.Left = m_buttonSave.Right + 15;
            m_buttonSelectAll.Top =  m_buttonSave.Top;

            m_buttonDeselectAll.Left = m_buttonSelectAll.Right + 15;
            m_buttonDeselectAll.Top = m_buttonSave.Top;
        }

        /// <summary>
        /// Handles clicks to all checkboxes
        /// </summary>
        private void HandleCheckBoxes(object sender, System.EventArgs e)
        {
            // Any check change marks the group as modified. DisplayGroup therefore clears Save
            // again after ReadConfig has set the initial states.
            m_buttonSave.Enabled = true;
            for (int i = 0; i < m_channelBoxes.Count; i++)
            {
                ChannelBox cBox = (m_channelBoxes[i] as ChannelBox);

                // An "All" box and its per-device boxes share the same ID (the channel name).
                // Setting Checked here raises CheckedChanged and re-enters this handler.
                if (cBox.bAll)
                {
                    for (int j = 0; j < m_channelBoxes.Count; j++)
                    {
                        ChannelBox cCheckBox = ( m_channelBoxes[j] as ChannelBox);

                        if (!cCheckBox.bAll && cBox.ID == cCheckBox.ID)
					    {
						    // A checked "All" box forces every device box of that channel on and
						    // locks it. Unchecking it clears the device boxes only when the user
						    // clicked that "All" box itself.
						    if (cBox.checkBox.Checked == true)
						    {
							    cCheckBox.checkBox.Enabled = false;
							    cCheckBox.checkBox.Checked = true;
						    }
						    else
						    {
							    // Calls from ReadConfig pass a null sender, so this is false there
							    // and only the re-enabling below applies; the stored child states
							    // are kept.
							    if ((CheckBox) sender == cBox.checkBox)
							    {
								    cCheckBox.checkBox.Checked = false;
							    }

							    cCheckBox.checkBox.Enabled = true;
						    }
					    }
				    }
                }
            }
        }
        
        private void OnSelectedIndexChanged(object sender, System.EventArgs e)
        {
			// Test, whether modifications are not saved, save them or not
			if(m_iLastSelectedIndex >=0 && m_iLastSelectedIndex != m_listBoxSelect.SelectedIndex && (m_buttonSave.Enabled == true)
				&& Error.showQuestion(m_modulPanel, m_rm, 22023) == true)
			{
				// Passing this as sender skips OnLinkModul, because only a list change, not a save
				// from the tab, leads here.
				OnSaveClicked(this, EventArgs.Empty);
			}

			if (m_listBoxSelect.SelectedIndex >= 0)
			{
				m_buttonDelete.Enabled = true;
				DisplayGroup();
			}
			else
			{
				m_buttonDelete.Enabled = false;
				m_buttonSave.Enabled = false;
				m_buttonSelectAll.Enabled = false;
				m_buttonDeselectAll.Enabled = false;
				m_infoBox.Text = Localize.GetText(m_rm,"Infobox.NoGroup.Text");
				m_infoBox.Show();
				m_listViewEx.Hide();
			}

			m_iLastSelectedIndex = m_listBoxSelect.SelectedIndex;
        }

        private void OnNewClicked(object sender, System.EventArgs e)
        {
            SimpleEntry entry = new SimpleEntry();
            entry.EmptyAllowed = false;
            entry.TextLabel = Localize.GetText(m_rm, "Label.EnterNewInstrumentGroup.Text");
            entry.MaxLength = 12;

            if (entry.ShowDialog() != DialogResult.OK)
            {
                return;
            }
                
            Config config = new Config(m_database);
            // Group numbers come from a counter that only increases, so a number is never reused.
            // For example, NextNumber "3" stores the name under InstrumentGroup.3 and advances to
            // 4.
            string strNextNumber = config.getValue("InstrumentGroup.NextNumber", "1");
            config.setValue("InstrumentGroup." + strNextNumber,entry.TextEntry);
            int i = Convert.ToInt32(strNextNumber);
            i++;
            config.setValue("InstrumentGroup.NextNumber", i.ToString());

            // Reselects the new group by name, because the sorted list box does not follow number
            // order.
            FillList(entry.TextEntry);
        }

        private void OnDeleteClicked(object sender, System.EventArgs e)
        {
           
            // Requires a selection. The Delete button is only enabled while one exists.
            string strSelected = (string)m_listBoxSelect.Items[m_listBoxSelect.SelectedIndex];
            // ask, whether the group should be deleted
            if (Error.showQuestionText(m_rm, 22010, strSelected) == false)
            {
                return;
            }
            
            Config config = new Config(m_database);
            // NextNumber is not lowered, so the freed number stays unused.
            string strNextNumber = config.getValue("InstrumentGroup.NextNumber", "1");
            int iNext = Convert.ToInt32(strNextNumber);
            
            // Deleted numbers leave gaps, so every number below NextNumber is scanned. The search
            // stops at the lowest-numbered slot with this name.
            for (int i = 1; i < iNext; i++)
            {
                string str = config.getValue("InstrumentGroup." + i.ToString(), string.Empty);
                if (str == strSelected)
                {
                    // Removes the group from both tables, under both the plain key and the
                    // computer and user specific key.
                    string strComputerSpecificPrefix = SystemInformation.ComputerName + "." + SystemInformation.UserName + ".";
                    m_database.Delete("Config", "ConfigKey", "InstrumentGroup." + i.ToString());
                    m_database.Delete("ConfigLong", "ConfigKey", "InstrumentGroup." + i.ToString());
                    m_database.Delete("Config", "ConfigKey", strComputerSpecificPrefix + "InstrumentGroup." + i.ToString());
                    m_database.Delete("ConfigLong", "ConfigKey", strComputerSpecificPrefix + "InstrumentGroup." + i.ToString());
                    FillList(string.Empty);

                    break;
                }
            }
        }

        private void OnSaveClicked(object sender, System.EventArgs e)
        {
            // create Xml output stream
            StringWriter sw = new StringWriter();

            XmlTextWriter writer = new XmlTextWriter(sw);
            writer.Formatting = Formatting.Indented; // indant the Xml output

            writer.WriteStartDocument();
            writer.WriteStartElement("InstrumentGroup");

            foreach(ChannelBox channelBox in m_channelBoxes)
            {
                writer.WriteStartElement("Channel");
                writer.WriteElementString("ID",channelBox.ID);
                writer.WriteElementString("CanID", channelBox.CanID.ToString());
				writer.WriteElementString("Selected", channelBox.checkBox.Checked ? "1" : "0");
                writer.WriteEndElement();
            }
            
            writer.WriteEndElement();
            writer.WriteEndDocument();

            writer.Close();
            

            // convert to string
            string strXml = sw.ToString();
            sw.Close();

            // Save to Database
            Config config = new Config(m_database);
            config.setValueLong(m_strConfigKey, strXml);
            
            m_buttonSave.Enabled = false;

			// Save only with Tab, not List change
			// Because in that case, the modul number must not be changed
			if (sender != this)
			{
				OnLinkModul(ModulIndex.Device);
			}
        }

        private void OnSelectAll(object sender, System.EventArgs e)
        {
            for (int i = 0; i < m_channelBoxes.Count; i++)
            {
                ChannelBox channelBox = (m_channelBoxes[i] as ChannelBox);
                channelBox.checkBox.Checked = true;
                channelBox.checkBox.Enabled = true;
                // Leaves only the "All" boxes enabled. The device boxes are locked under their
                // checked "All" box, the same state HandleCheckBoxes produces.
                channelBox.checkBox.Enabled =  channelBox.bAll;
            }
        }

        private void OnDeselectAll(object sender, System.EventArgs e)
        {
            for (int i = 0; i < m_channelBoxes.Count; i++)
            {
                ChannelBox channelBox = (m_channelBoxes[i] as ChannelBox);
                // Unchecking every "All" box along with the rest leaves all boxes unchecked and
                // enabled.
                channelBox.checkBox.Checked = false;
                channelBox.checkBox.Enabled = false;
                channelBox.checkBox.Enabled = true;
            }
        }

		#endregion
    

		#region | INIT |

		/// <summary>
		/// Constructor
		/// </summary>
		public InstrumentGroup()
        {
            m_rm = new ResourceManager("Obbera.Modul.Obbera350.ModulObbera350", this.GetType().Assembly);
            m_channelBoxes = new ArrayList();
            m_strConfigKey = string.Empty;
            m_strChannels = null;
            m_messboxes = null;
            // -1 means no group has been shown yet, so the first selection never asks about
            // saving.
            m_iLastSelectedIndex = -1;
		}

		/// <summary>
		/// Modul is shown
		/// </summary>
		public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
		{
			// The module is shown only with the Program right, in the Device program type, and for
			// an Obbera 350 configuration.
			if ((userRights & UserRights.Program) == 0)
			{
				return (false);
			}

			m_programType = programType;
			if ((m_programType != ProgramType.Device) || (config.IsObbera350 == false))
			{
				return (false);
			}
			return (true);
		}

		/// <summary>
		/// Return Modul category
		/// </summary>
		public override string GetCategory()
		{
			return(Localize.GetText(m_rm, "CategoryObbera350"));
		}

		/// <summary>
		/// Return Modul name
		/// </summary>
		public override string GetName()
		{
			return(Localize.GetText(m_rm, "NameInstrumentGroup"));
		}

		/// <summary>
		/// Return Modul index
		/// </summary>
		public override int GetIndex()
		{
			return(3590);
		}

		/// <summary>
		/// Return Modul bitmap
		/// </summary>
		public override Bitmap GetBitmap()
		{
			return((Bitmap) m_rm.GetObject("InstrumentGroup32"));
		}

		/// <summary>
		/// Activates the module
		/// </summary>
        public override int Activate(System.Windows.Forms.Panel panel,Database database)
        {
            // Resets the cached device data so every activation reads the device again.
            m_iLastSelectedIndex = -1;
            m_strChannels = null;
            m_messboxes = null;

            m_database = database;

            panel.SuspendLayout();

            m_modulPanel = panel;
            OnModulHeader(Localize.GetText(m_rm, "HeaderInstrumentGroup"));

            // Add Instrumentgroup Selection
            m_tabControlAll = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            m_tabControlAll.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
			m_tabControlAll.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowSizeToFit;
            m_modulPanel.Controls.Add(m_tabControlAll);

            Infragistics.Win.UltraWinTabControl.UltraTabPageControl page = UTTabPage.AddPage(m_rm, m_tabControlAll, "TabPage.AvailableInstrumentGroups.Text",string.Empty);
        
            m_listBoxSelect = new System.Windows.Forms.ListBox();
			m_listBoxSelect.Sorted = true;
            m_listBoxSelect.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);

            page.Controls.Add(m_listBoxSelect);
        
            m_infoSelect = new TInfoBox();
            m_infoSelect.Text = Localize.GetText(m_rm, "Infobox.InstrumentGroup.Text");
            page.Controls.Add(m_infoSelect);

            m_buttonNew = new TButtonX(m_rm, "NewInstrumentGroup");
            m_buttonNew.Click += new System.EventHandler(this.OnNewClicked);
            page.Controls.Add(m_buttonNew);

            m_buttonDelete = new TButtonX(m_rm, "DeleteInstrumentGroup");
            m_buttonDelete.Click += new System.EventHandler(this.OnDeleteClicked);
            m_buttonDelete.Enabled = false;
            page.Controls.Add(m_buttonDelete);


            // Add Configuration
            m_tabControlSelect = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            m_tabControlSelect.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            m_tabControlSelect.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowSizeToFit;
			m_modulPanel.Controls.Add(m_tabControlSelect);
			
            page = UTTabPage.AddPage(m_rm, m_tabControlSelect, "TabPage.ConfigureInstrumentGroup.Text",string.Empty);

            m_buttonSave = new TButtonX(m_rm, "SaveInstrumentGroup");
            m_buttonSave.Click += new System.EventHandler(this.OnSaveClicked);
            m_buttonSave.Enabled = false;
            page.Controls.Add(m_buttonSave);

            m_buttonSelectAll = new TButtonX(m_rm, "SelectAll");
            m_buttonSelectAll.Click += new System.EventHandler(this.OnSelectAll);
            m_buttonSelectAll.Enabled = false;
            page.Controls.Add(m_buttonSelectAll);

            m_buttonDeselectAll = new TButtonX(m_rm, "DeselectAll");
            m_buttonDeselectAll.Click += new System.EventHandler(this.OnDeselectAll);
            m_buttonDeselectAll.Enabled = false;
            page.Controls.Add(m_buttonDeselectAll);

            m_listViewEx = new ListViewEx();
            m_listViewEx.View = View.Details;
            m_listViewEx.FullRowSelect = false;
            m_listViewEx.GridLines = true;
            m_listViewEx.CheckBoxes = true;
            m_listViewEx.HideSelection = false;
            m_listViewEx.Activation = ItemActivation.Standard;
            m_listViewEx.LabelEdit = false;
            m_listViewEx.MultiSelect = false;
            m_listViewEx.AllowColumnReorder = false;
            m_listViewEx.Font = UIDefaults.DialogFont;
        
            page.Controls.Add(m_listViewEx);

            m_infoBox = new TInfoBox();
            m_infoBox.Text = Localize.GetText(m_rm,"Infobox.NoGroup.Text");
			m_infoBox.Hide();
            page.Controls.Add(m_infoBox);

            // Lays out the controls once before the panel's Resize event is hooked up.
            OnResize(this,null);
            m_modulPanel.Resize += new System.EventHandler(this.OnResize);

            m_modulPanel.Refresh();

            // Selecting the first group here already loads it through DisplayGroup, which may
            // connect to the device.
            FillList(string.Empty);

			m_listBoxSelect.Show();
            m_buttonNew.Show();
            m_buttonDelete.Show();

            panel.ResumeLayout();

			return(0);
        }

        private void DisplayGroup()
        {
			// Info text
			m_infoBox.Text =Localize.GetText(m_rm,"Infobox.WaitReading.Text");
			m_infoBox.Show();
			m_listViewEx.Hide();
			m_buttonSave.Enabled = false;
			m_buttonSelectAll.Enabled = false;
			m_buttonDeselectAll.Enabled = false;
			m_modulPanel.Refresh();

			// Clear old instrument group
            m_channelBoxes.Clear();
			m_listViewEx.Items.Clear();
			m_listViewEx.Columns.Clear();
			m_listViewEx.RemoveAllEmbeddedControls();

            // Requires a selected entry. Both callers only call this with SelectedIndex of at
            // least 0.
            string strSelected = (string)m_listBoxSelect.Items[m_listBoxSelect.SelectedIndex];
            Config config = new Config(m_database);
            string strNextNumber = config.getValue("InstrumentGroup.NextNumber","1");
            int iNext = Convert.ToInt32(strNextNumber);
            
            for (int i = 1; i < iNext; i++)
            {
                string str = config.getValue("InstrumentGroup." + i.ToString(), string.Empty);
                if (str == strSelected)
                {
                    // Rows are matched by name, because the list box holds only names.
                    m_strConfigKey = "InstrumentGroup." + i.ToString();
                    break;
                }
            }

            // The device is read only once per activation, and switching groups reuses the cached
            // messboxes and channels. After a failed read m_strChannels stays null, so the next
            // selection connects again.
            if (m_strChannels == null || m_messboxes == null)
            {
                Cursor.Current = Cursors.WaitCursor;

                using (ElnoRex.Obbera350.Obbera350 pObbera350 = new ElnoRex.Obbera350.Obbera350(config.Connection350, false, (ElnoRex.Obbera350.Country350)config.Country350, config.LogCommunication))
                {

                    try
                    {
                        pObbera350.LogMessage += new Base.Log.LogEvent(OnLogMessage);
                        pObbera350.Connect();
                        
                        Messboxes messboxes = pObbera350.Messboxes;
						m_messboxes = new Messboxes(pObbera350);
						
					

						for (int i = 0; i < messboxes.Count; i++)
                        {
                            Messbox messbox = (Messbox)messboxes.GetByIndex(i);
							m_messboxes.Add(messbox.CanID, messbox);
                        }
                    
						ArrayList alChannels = new ArrayList();
						for (int i = 0; i < m_messboxes.Count; i++)
						{
							pObbera350.CanID = ((Messbox)m_messboxes.GetByIndex(i)).CanID;
							foreach (MessboxChannel channel in pObbera350.ReadOnlineConfigurationMessbox())
								alChannels.Add((ElnoRex.Unit.GetUnitName(channel.Unit.ToString()) + " " + channel.Name).Trim() + " (" + pObbera350.CanID + ")");
						}
						m_strChannels = (string[])alChannels.ToArray(typeof(string));
                    }
                    catch (Exception ex)
                    {
                        Cursor.Current = Cursors.Default;
					    Error.showErrorText(m_rm, 22011,ex.Message);
						m_infoBox.Text = Localize.GetText(m_rm, "Infobox.NoConnection.Text");
                        // The info box stays visible with the no-connection text and the list view
                        // stays hidden.
                        return; // Keine Verbindung zum Gerät
                    }

                    Cursor.Current = Cursors.Default;
                }
			}

			if ((m_messboxes == null) || (m_strChannels == null))
			{
				return;
			}

            // Column 0 holds the "All" boxes. Each non-probe messbox gets one column after it, in
            // messbox order, and probe types get no column.
            m_listViewEx.Columns.Add(Localize.GetText(m_rm, "Column.All.Text"), 150, HorizontalAlignment.Left); // All Messboxes

            for (int i = 0; i < m_messboxes.Count; i++)
            {
                Messbox messbox = ( m_messboxes.GetByIndex(i) as Messbox);
				if (((int)messbox.DeviceType ==(int) MeasureDeviceType.Probe) 
					|| ((int)messbox.DeviceType == (int) MeasureDeviceType.ProbeNPT)
					|| ((int)messbox.DeviceType == (int) MeasureDeviceType.ProbeBarcode))
				{
					continue;
				}
                string strMessboxID = messbox.DeviceName + " (" + messbox.CanID.ToString() + ")";
                m_listViewEx.Columns.Add(strMessboxID.Trim(), 150, HorizontalAlignment.Left); // Single Messbox
            }


            for (int i = 0; i < m_strChannels.Length; i++)
            {
                int canId = 0;
                int col = 1;
                int line = 0;
                string ch = m_strChannels[i];

                int index = ch.IndexOf('(');
                if (index > 0)
                {
                    string s = ch.Substring(index, ch.Length - index).Replace("(", string.Empty).Replace(")", string.Empty);
                    ch = ch.Substring(0, index).Trim();
                    try
                    {
                        canId = Convert.ToInt32(s);
                    }
                    catch
                    {
                    }

                    // This must skip the same probe types as the column loop above so the
                    // numbering matches. For example, with CanIDs 3 (probe), 5 and 7, CanID 5 maps
                    // to column 1 and CanID 7 to column 2. A CanID that is not found stays in
                    // column 1.
                    int iCol = 1;
                    for (int j = 0; j < m_messboxes.Count; j++)
                    {
                        Messbox messbox = ( m_messboxes.GetByIndex(j) as Messbox);
						if (((int)messbox.DeviceType == (int) MeasureDeviceType.Probe) 
							|| ((int)messbox.DeviceType == (int) MeasureDeviceType.ProbeNPT)
							|| ((int)messbox.DeviceType == (int) MeasureDeviceType.ProbeBarcode))
						{
							continue;
						}

						if (messbox.CanID == canId)
                        {
                           col = iCol;
                           break;
                        }
                        iCol++;
                    }
                }

                // There is one row per distinct channel name. A name that already has a row from
                // another messbox only adds that device's box to the existing row.
                bool bFound = false;
                for (int j = 0; j < m_listViewEx.Items.Count; j++)
                {
                    if (m_listViewEx.Items[j].Text == ch)
                    {
                        line = j;
                        ChannelBox cb = new ChannelBox();
                        cb.checkBox = null;
                        cb.bAll = false;
                        cb.CanID = canId;
                        cb.ID = ch;
                        cb.Column = col;
                        cb.Line = line;
                     
                        m_channelBoxes.Add(cb);

                        bFound = true;
                        break;
                    }
                }

                if (bFound)
                {
                    continue;
                }

                ListViewItem newitem = new ListViewItem();
                newitem.Text = ch;
                m_listViewEx.Items.Add(newitem);
                // Adds one subitem per messbox, which is at least the number of device columns, so
                // SubItems[col] exists for any col from 1 to that count.
                for (int j = 0; j < m_messboxes.Count; j++)
				{
					newitem.SubItems.Add(string.Empty);
			    }
                newitem.SubItems[col].Text = ch;
                line = m_listViewEx.Items.Count - 1;

                // The first occurrence of a name creates both the "All" box (column 0, CanID 0)
                // and the device box. This places every "All" box before its device boxes in
                // m_channelBoxes.
                ChannelBox channelAll = new ChannelBox();
                channelAll.checkBox = null;
                channelAll.bAll = true;
                channelAll.CanID = 0;
                channelAll.ID = ch;
                channelAll.Column = 0;
                channelAll.Line = line;
            
                m_channelBoxes.Add(channelAll);

                ChannelBox channel = new ChannelBox();
                channel.checkBox = null;
                channel.bAll = false;
                channel.CanID = canId;
                channel.ID = ch;
                channel.Column = col;
                channel.Line = line;
            
                m_channelBoxes.Add(channel);
            }


            // Check boxes are created only after every ChannelBox has its final column and line.
            // The handler is wired before ReadConfig sets the states.
            TCheckBox checkBox;
            foreach (ChannelBox cb in m_channelBoxes)
            {
                checkBox = new TCheckBox();
                checkBox.Text = cb.ID;
                checkBox.CheckedChanged += new System.EventHandler(this.HandleCheckBoxes);
                m_listViewEx.AddEmbeddedControl(checkBox, cb.Column, cb.Line);
                cb.checkBox = checkBox;
            }

            ReadConfig();

            // ReadConfig enabled Save through HandleCheckBoxes. A freshly loaded group counts as
            // unmodified.
            m_buttonSave.Enabled = false;
			m_buttonSelectAll.Enabled = true;
			m_buttonDeselectAll.Enabled = true;
			m_infoBox.Hide();
			m_listViewEx.Show();
        }

		/// <summary>
		/// Deactivates the module
		/// </summary>
		public override bool Deactivate()
		{
			if (m_buttonSave.Enabled == true)
			{
				DialogResult result = Obbera.UI.Errors.Error.showYesNoCancel(m_rm, 22023);
				// Any result other than Yes or No keeps the module active without saving.
				if (result != DialogResult.Yes && result != DialogResult.No)
				{
					// Not save and abort
					return false;
				}
				else if (result == DialogResult.Yes)
				{
					// Save
					OnSaveClicked(this, EventArgs.Empty);
				}
			}

			m_modulPanel.Resize -= new System.EventHandler(this.OnResize);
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
			m_listViewEx = null;
			m_infoBox = null;
			m_channelBoxes.Clear();
			m_strChannels = null;
			m_messboxes = null;

			return(true);
		}

        #endregion

		#region | PRIVATE ROUTINEN |

        private void FillList(string strSelected)
        {
            // Clearing resets the selection to -1, so the assignment at 727 is a real index change
            // that loads the chosen group.
            m_listBoxSelect.Items.Clear();
            m_buttonDelete.Enabled = false;
            Config config = new Config(m_database);
            string strNextNumber = config.getValue("InstrumentGroup.NextNumber", "1");
            int iNext = Convert.ToInt32(strNextNumber);

            for (int i = 1; i < iNext; i++)
            {
                string str = config.getValue("InstrumentGroup." + i.ToString(),string.Empty);
                // Empty values are deleted slots and are not listed.
                if (str.Length > 0)
                {
                    m_listBoxSelect.Items.Add(str);
                }
            }

            if (m_listBoxSelect.Items.Count > 0)
            {
                // Falls back to the first entry when no name matches, for example after a delete.
                int iSelected = 0; // Preset with first entry
                for (int i = 0; i < m_listBoxSelect.Items.Count; i++)
                {
                    string str = (string)m_listBoxSelect.Items[i];
                    if (str == strSelected)
                    {
                        iSelected = i;
                    }
                }
                m_listBoxSelect.SelectedIndex = iSelected;
            }
            else
            {
				// With no groups nothing gets selected, so the handler is called directly to show
				// the no-group state.
				OnSelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        private void ReadConfig()
        {
            Config config = new Config(m_database);
            string strXml = config.getValueLong(m_strConfigKey, string.Empty);

            // A stored value shorter than 10 characters counts as no configuration. In that case
            // every "All" box is checked, which selects and locks all device boxes.
            if (strXml.Length < 10) // Empty Config
            {
                // Preset all devices
                foreach (ChannelBox channelBox in m_channelBoxes)
                {
                    if (channelBox.bAll)
                    {
                        channelBox.checkBox.Checked = true;
                    }
                }

                HandleCheckBoxes(null, EventArgs.Empty);
            }
            else // Configuration present
            {
                string strValue = string.Empty;
                string strID = string.Empty;
                int iCanID = 0;
				bool bSelected = false;
                ArrayList list = new ArrayList();

                // create an XmlReader over your string
                StringReader sr = new StringReader(strXml);
                XmlTextReader reader = new XmlTextReader(sr);
                // Prevents the reader from resolving external resources referenced by the stored
                // XML.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: 
                            if (reader.Name.Equals("Channel"))
                            {
                                strID = string.Empty;
                                iCanID = 0;
								bSelected = false;
                            }
                            break;
                        case XmlNodeType.EndElement: 
                            if (reader.Name.Equals("Channel"))
                            {
                                ChannelBox channelBox = new ChannelBox();
                                channelBox.CanID = iCanID;
                                channelBox.ID = strID;
								channelBox.bSelected = bSelected;
                                list.Add(channelBox);
                                strValue = string.Empty;
                            }
                            else if (reader.Name.Equals("ID"))
                            {
                                strID = strValue;
                                strValue = string.Empty;
                            }
                            else if (reader.Name.Equals("CanID"))
                            {
                                iCanID = Convert.ToInt32(strValue);
                                strValue = string.Empty;
                            }
                            else if (reader.Name.Equals("Selected"))
                            {
                                bSelected = (strValue == "1");
                                strValue = string.Empty;
                            }
                            break;
                        case XmlNodeType.Text: 
                            // Holds the text of the most recent element. Each closing ID, CanID or
                            // Selected element consumes it and resets it.
                            strValue = reader.Value;
                            break;
                        case XmlNodeType.Attribute: 
                            break;
                        default: 
                            break;
                    }
                }
                reader.Close();
                sr.Close();

                foreach (ChannelBox channelBox in m_channelBoxes)
                {
                    foreach (ChannelBox channelConfig in list)
                    {
                        // Matching uses CanID and name together, so "All" entries match through
                        // their CanID of 0. Stored channels that no longer exist are ignored, and
                        // boxes without a stored entry keep their current state.
                        if (channelConfig.CanID == channelBox.CanID && channelConfig.ID == channelBox.ID)
                        {
                            channelBox.checkBox.Checked = channelConfig.bSelected;
                        }
                    }
                }
            }
        }
        #endregion
    
		#region | VARIABLE |

        /// <summary>
        /// One check box in the configuration grid. bAll marks the column 0 box that covers a
        /// channel name on all devices. bSelected is only filled for entries parsed from stored
        /// XML.
        /// </summary>
        private class ChannelBox
        {
            public TCheckBox checkBox;
            public bool bAll;
            public string ID;
            public int CanID;
			public int Column;
			public int Line;
			public bool bSelected;
        }

        private ResourceManager m_rm;
        private Panel           m_modulPanel;       // Modul panel to display content in
        private ProgramType     m_programType;      // Device or Base

        private Database        m_database;

		private Infragistics.Win.UltraWinTabControl.UltraTabControl 
								m_tabControlAll;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl 
								m_tabControlSelect;
        private ListBox         m_listBoxSelect;
        private TInfoBox        m_infoSelect;

        private TButtonX        m_buttonDelete;
        private TButtonX        m_buttonNew;
        private TButtonX        m_buttonSave;
        private TButtonX        m_buttonSelectAll;
        private TButtonX        m_buttonDeselectAll;

        private ListViewEx      m_listViewEx;
        private TInfoBox        m_infoBox; // Infobox 

        private ArrayList       m_channelBoxes;
        private string          m_strConfigKey;
        private string[]        m_strChannels;

        private Messboxes       m_messboxes;

        private int             m_iLastSelectedIndex; // Index of last selected Instrumentgroup item

		#endregion
    }
}
