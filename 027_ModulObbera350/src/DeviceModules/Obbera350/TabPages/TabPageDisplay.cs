/*
 * Lets the user edit a device's display lines: each entry of the user-view array read from the
 * device gets a channel ident and a unit, and rows can be inserted or deleted. Apply writes the
 * edited array back only after a change. Init creates the controls that the Connected setter,
 * FillList and the handlers use, so it must run first, and Device must be set before data is
 * loaded. FillList loads the data when the connection changes, when a new messbox is set or when
 * the tab is selected. Selecting a row drives the channel combo, which in turn drives the unit
 * combo, and every edit changes only the local array.
 */
using System;
using System.Resources;
using System.Windows.Forms;

using DalmeRex;
using Obbera.UI.Controls; 
using Obbera.UI.Errors;
using ElnoRex;
using ElnoRex.Obbera350;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Obbera350.TabPages
{
    #region class TabPageDisplay

    internal class TabPageDisplay : TabPageConfig
    {
	#region member

        private ResourceManager m_rm;
        private Database m_database;
        private ElnoRex.Obbera350.Obbera350 m_device;
        /// <summary>
        /// Set through Connected; FillList reads nothing from the device while this is false.
        /// </summary>
        private bool m_bConnected;

        private ElnoRex.Obbera350.Messbox m_messbox;
        /// <summary>
        /// Working copy of the device's user-view entries, which edits change until Apply writes it
        /// back. A row counts as empty when its byAW equals its byAWBlank.
        /// </summary>
        private UserView350[] m_userViews;
        /// <summary>
        /// Channels offered in the channel combo. Combo entry n (n ≥ 1) belongs to
        /// m_identInfos[n-1], because entry 0 is the empty choice. OnChannelChanged fills the unit
        /// list of each entry on first use.
        /// </summary>
        private IdentInfo350[] m_identInfos;
        /// <summary>
        /// Index of the selected list row, or -1 when none; the insert, delete, unit and channel
        /// handlers do nothing while it is -1.
        /// </summary>
        private int m_selectedIndex;

        private TInfoBox m_infoBox;
        private ListView m_listDisplay;
        private ComboBox m_comboChannel;
        private ComboBox m_comboUnit;
        private TButtonX m_buttonDelete;
        private TButtonX m_buttonInsert;
        
        /// <summary>
        /// Set by user edits; Apply skips the device write while it is false, and the Connected
        /// setter clears it.
        /// </summary>
        private bool m_bDirty;
    #endregion

        #region constructor/destructor

	/// <summary>
	/// Only stores its arguments and sets the tab text; the controls are created later in Init.
	/// </summary>
	public TabPageDisplay(	ResourceManager			rm,
							Database				database)
	{
            m_rm                    = rm;
            m_database              = database;

            m_messbox               = null;
            m_bConnected            = false;

            m_bDirty                = false;

            this.Text = SydaTia.Localize.GetText(m_rm, "Tab.Display.Text");
	}

	#endregion


	#region initialization

	public override void Init()
	{
            m_infoBox = new TInfoBox();
            m_infoBox.Left      = 10;
            m_infoBox.Height    = 80;
            m_infoBox.Top       = 10;
            m_infoBox.Text      = SydaTia.Localize.GetText(m_rm, "Infobox.NotSupportedByBox.Text");
            m_infoBox.Hide();
            TabPage.Controls.Add(m_infoBox);
            
            m_identInfos         = null;
            m_selectedIndex      = -1;

            m_listDisplay		= new ListView();
            m_listDisplay.View              = View.Details;
            m_listDisplay.FullRowSelect	    = true;
            m_listDisplay.GridLines		    = true;
            m_listDisplay.HideSelection	    = false;
            m_listDisplay.Activation        = ItemActivation.Standard;
            m_listDisplay.LabelEdit		    = false;
            m_listDisplay.MultiSelect	    = false;
            m_listDisplay.AllowColumnReorder= false;
            m_listDisplay.Font              = Obbera.UI.UIDefaults.DialogFont;
            
            m_listDisplay.Columns.Add(	SydaTia.Localize.GetText(m_rm, "Header.Channel.Text"),
										55, HorizontalAlignment.Left);
            m_listDisplay.Columns.Add(	SydaTia.Localize.GetText(m_rm, "Header.Value.Text"),
										95, HorizontalAlignment.Left);
            m_listDisplay.Columns.Add(	SydaTia.Localize.GetText(m_rm, "Header.Unit.Text"),
										95, HorizontalAlignment.Left);

            m_listDisplay.Left              = 10;
            m_listDisplay.Top               = 10;
            m_listDisplay.Width             = 300;

            m_listDisplay.SelectedIndexChanged	+= new EventHandler(OnSelectedIndexChanged);

            TabPage.Controls.Add(m_listDisplay);

            
            m_comboChannel                      = new TComboBox();
            m_comboChannel.DropDownStyle        = ComboBoxStyle.DropDownList;
            m_comboChannel.SelectedIndexChanged += new EventHandler(OnChannelChanged);
            // SelectionChangeCommitted fires only when the user picks an entry, not for
            // SelectedIndex assignments made in code, so only user choices mark the page dirty.
            m_comboChannel.SelectionChangeCommitted += new EventHandler(OnSelectionChangeCommitted);

            TabPage.Controls.Add(m_comboChannel);

            m_comboUnit                         = new TComboBox();
            m_comboUnit.DropDownStyle           = ComboBoxStyle.DropDownList;
            m_comboUnit.SelectedIndexChanged    += new EventHandler(OnUnitChanged);
            m_comboUnit.SelectionChangeCommitted+= new EventHandler(OnSelectionChangeCommitted);

            TabPage.Controls.Add(m_comboUnit);
            
            m_buttonDelete                      = new TButtonX(m_rm, "DeleteLine");
            m_buttonDelete.Click                += new EventHandler(OnDeleteLineClicked);
            TabPage.Controls.Add(m_buttonDelete);

            m_buttonInsert                      = new TButtonX(m_rm, "InsertLine");
            m_buttonInsert.Click                += new EventHandler(OnInsertLineClicked);
            TabPage.Controls.Add(m_buttonInsert);

            // Data is reloaded each time this tab is activated.
            TabControl.SelectedTabChanged       += new SelectedTabChangedEventHandler(OnSelectedTabChanged);
            TabPage.Resize                      += new EventHandler(OnResizePage);
            // Applies the initial layout once, before any resize event.
            OnResizePage(this, EventArgs.Empty);

	}

	public override ElnoRex.Obbera350.Obbera350 Device
	{
	    get { return m_device; }
	    set { m_device = value; }
	}
    public override void SetActualMessbox(ElnoRex.Obbera350.Messbox messbox)
    {
        m_messbox = messbox;
        FillList();
    }

	public override bool Connected
	{
	    set
	    {
            m_bConnected = value;
            // Clears the dirty flag, so edits not yet applied are no longer written by Apply.
            m_bDirty = false;
            if(! value)
            {
                m_infoBox.Hide();
                m_listDisplay.Hide();
                m_comboChannel.Hide();
                m_comboUnit.Hide();
                m_buttonInsert.Hide();
                m_buttonDelete.Hide();

                // Forces the channel list to be read again on the next load.
                m_identInfos = null;
            }
            // FillList also updates Visible, so the page hides itself after a disconnect.
            FillList();
	    }
	}
    private void FillList()
    {
       if(m_messbox != null && m_bConnected)
        {
            // The page is shown only for the four listed device types with a connected messbox;
            // every other case hides it.
            switch(m_messbox.DeviceType)
            {
                case(ElnoRex.DeviceType.obbera350):
                case(ElnoRex.DeviceType.obbera350XL):
                case(ElnoRex.DeviceType.obbera350S):
                case(ElnoRex.DeviceType.obbera350M):
                    Visible = true;
                    break;
                default:
                    Visible = false;
                    break;
            }
        }
        else
            Visible = false;

        // Data is read only while this tab is selected; otherwise loading waits for
        // OnSelectedTabChanged.
        if(!m_bConnected || m_messbox == null || !Selected)
            return;
         try
        {
            // Resetting the selection makes UpdateListDisplay select the first row.
            m_selectedIndex = -1;

            // CanID is copied from the messbox to the device before any read, as it is again in
            // OnChannelChanged.
            m_device.CanID = m_messbox.CanID;

            m_userViews = m_device.UserView;
            // A null user-view array means the box does not support the setting, so only the info
            // box is shown.
            if(m_userViews == null)
            {
                m_infoBox.Show();
                m_listDisplay.Hide();
                m_comboChannel.Hide();
                m_comboUnit.Hide();
                m_buttonInsert.Hide();
                m_buttonDelete.Hide();
                return;
            }
            // An empty channel combo makes OnSelectedIndexChanged return early while
            // UpdateListDisplay rebuilds the rows.
            m_comboChannel.Items.Clear();

            m_infoBox.Hide();
            m_listDisplay.Show();
            m_comboChannel.Show();
            m_comboUnit.Show();
            m_buttonInsert.Show();
            m_buttonDelete.Show();

            UpdateListDisplay();
            // Repaints the window so the filled list appears before the ident list is read from
            // the device.
            TabPage.TopLevelControl.Refresh();
            
            m_identInfos = m_device.GetIdentInfo();
            // Entry 0 is the empty choice, which shifts every ident by one position against
            // m_identInfos.
            m_comboChannel.Items.Add(string.Empty);
            for(int i=0; i < m_identInfos.Length; i++)
            {
                m_comboChannel.Items.Add(SydaTia.Unicode.VisibleChars(m_identInfos[i].strViewIdent));
            }
        }
        catch
        {
            // Setting Connected to false hides the controls and calls FillList again, which then
            // returns early because m_bConnected is false.
            this.Connected = false;
            Error.showInfo(m_rm, 22009);
        }
    }


    private void OnResizePage(object sender, EventArgs e)
    {
        m_infoBox.Width     = TabPage.Width - 30;

        m_buttonInsert.Left     = 10;
        m_buttonInsert.Top      = TabPage.Height - 10 - m_buttonInsert.Height;

        m_buttonDelete.Left     = m_buttonInsert.Right + 15;
        m_buttonDelete.Top      = m_buttonInsert.Top;
        
        // Buttons sit at the bottom, the combos 15 pixels above them and the list fills the rest.
        // With a page height of 400, a button height of 25 and a combo height of 21, the buttons
        // get Top 365 and the combos Top 329. The list height is then 329 - 15 - 10 = 304.
        m_comboChannel.Top      = m_buttonInsert.Top - m_comboChannel.Height - 15;
        m_comboChannel.Left     = m_buttonInsert.Left;
        m_comboChannel.Width    = m_buttonInsert.Width;

        m_comboUnit.Top         = m_comboChannel.Top;
        m_comboUnit.Left        = m_buttonDelete.Left;
        m_comboUnit.Width       = m_buttonDelete.Width;

        
        m_listDisplay.Width     = m_buttonDelete.Right - m_listDisplay.Left;
        m_listDisplay.Height    = m_comboChannel.Top - 15 - m_listDisplay.Top;
    }


    public override bool Apply()
    {
        // Nothing was edited, so the device is left untouched and the call counts as success.
        if(! m_bDirty)
            return true;
        
        bool bRet = true;

        try
        {
            // The whole array is written in one assignment; on an exception an error is shown and
            // false is returned.
            m_device.UserView = m_userViews;
        }
        catch
		{
			Error.showInfo(m_rm, 22008);
			bRet = false;
		}
		return bRet;  
    }


    private void UpdateListDisplay()
    {
        // Keeps the selected position across the rebuild; with no selection the first row is used.
        int selIndex = m_selectedIndex;
        if(selIndex < 0)
            selIndex = 0;

        m_listDisplay.Items.Clear();
        if(m_userViews == null)
            return;

        for(int i = 0; i < m_userViews.Length; i++)
        {
            // The channel column shows the 1-based position of the entry.
            int iShowIndex = i + 1;
            ListViewItem item   = new ListViewItem();
            item.Text           = iShowIndex.ToString();           // Channel
            item.Selected       = false; 

            // Empty rows show blank ident and unit cells.
            if(m_userViews[i].byAW == m_userViews[i].byAWBlank)
            {
                item.SubItems.Add(string.Empty);        // Ident
                item.SubItems.Add(string.Empty);        // Unit
            }
            else
            {
                string strIdent  = m_userViews[i].strViewIdent;
                
                item.SubItems.Add(SydaTia.Unicode.VisibleChars(strIdent));        // Ident
                item.SubItems.Add(m_device.GetUnitName350((int)m_userViews[i].unit));
            }
            m_listDisplay.Items.Add(item);
        }
        // The row is reselected, and its index stored, only when it still exists.
        if(m_userViews.Length > selIndex)
        {
            m_listDisplay.Items[selIndex].Selected  = true;
            m_selectedIndex = selIndex;
        }
    }

   
    /// <summary>
    /// Inserts an empty row at the selected position and keeps the array length. With 4 entries and
    /// row 1 selected the result is old0, empty, old1, old2, and old3 is dropped.
    /// </summary>
    private void OnInsertLineClicked(object sender, EventArgs e)
    {
        if(m_selectedIndex < 0)
            return;

       // Erzeuge neues Array
        int iLen = m_userViews.Length;
        UserView350[] grafen = new UserView350[iLen];

        // Arrays kopieren
        for(int i = 0; i < m_selectedIndex; i++)
        {
            grafen[i] = m_userViews[i];
        }
        // The new row is made empty by taking entry 0's blank marker for both byAW and byAWBlank;
        // because a row is selected, the array has at least one entry.
        grafen[m_selectedIndex].byAW        = m_userViews[0].byAWBlank;
        grafen[m_selectedIndex].byAWBlank   = m_userViews[0].byAWBlank;
        grafen[m_selectedIndex].strViewIdent= string.Empty;
        grafen[m_selectedIndex].unit        = (ElnoRex.Einheit)0;
        grafen[m_selectedIndex].strUnit     = string.Empty;

        for(int i = m_selectedIndex + 1; i < iLen; i++)
        {
            grafen[i] = m_userViews[i-1];
        }

        m_userViews = grafen;
        UpdateListDisplay();
        OnValuesChanged();
        m_bDirty    = true;
        m_listDisplay.Focus();
    }
    /// <summary>
    /// Removes the selected row and appends an empty one, so the length stays the same. With 4
    /// entries and row 1 selected the result is old0, old2, old3, empty.
    /// </summary>
    private void OnDeleteLineClicked(object sender, EventArgs e)
    {
        if(m_selectedIndex < 0)
            return;

       // Erzeuge neues Array
        int iLen = m_userViews.Length;
        UserView350[] grafen = new UserView350[iLen];

        // Arrays kopieren
        for(int i = 0; i < m_selectedIndex; i++)
        {
            grafen[i] = m_userViews[i];
        }
        for(int i = m_selectedIndex; i < iLen - 1; i++)
        {
            grafen[i] = m_userViews[i+1];
        }
        // The appended row takes entry 0's blank marker, the same way an inserted row does.
        grafen[iLen -1].byAW        = m_userViews[0].byAWBlank;
        grafen[iLen -1].byAWBlank   = m_userViews[0].byAWBlank;
        grafen[iLen -1].strViewIdent= string.Empty;
        grafen[iLen -1].unit        = (ElnoRex.Einheit)0;
        grafen[iLen -1].strUnit     = string.Empty;

        m_userViews = grafen;
        UpdateListDisplay();
        OnValuesChanged();
        m_bDirty    = true;
        m_listDisplay.Focus();
    }

    /// <summary>
    /// Recomputes m_selectedIndex from the list and brings the channel combo in line with the
    /// selected row's ident.
    /// </summary>
    private void OnSelectedIndexChanged(Object sender, EventArgs e)
    {
        // This handler and OnChannelChanged both lock this; the lock is reentrant, so the nested
        // call to OnChannelChanged on the same thread does not block.
        lock(this)
        {
            m_selectedIndex = -1;
            // Scanning downward leaves the lowest selected index; with MultiSelect off there is at
            // most one.
            for(int i = m_listDisplay.Items.Count-1; i >= 0; i--)
            {
                if(m_listDisplay.Items[i].Selected)
                    m_selectedIndex = i;
            }
            if(m_comboChannel.Items.Count == 0)
                return;
            
            if(m_selectedIndex != -1)
            {
                int selIndex   = m_comboChannel.SelectedIndex;
                m_buttonDelete.Enabled	= true;
                string str = m_listDisplay.Items[m_selectedIndex].SubItems[1].Text;
             
                if(str.Length > 0)
                {
                    // The row's ident text is looked up in the combo. An ident not in the list
                    // falls back to entry 0, and OnChannelChanged then turns the row empty.
                    int pos = m_comboChannel.FindStringExact(str);
                    if (pos < 0)
                    {
                        OnValuesChanged();
                        pos = 0;
                    }
                    m_comboChannel.SelectedIndex    = pos;
                }
                else
                    m_comboChannel.SelectedIndex    = 0;

                // Assigning an unchanged SelectedIndex raises no SelectedIndexChanged, so
                // OnChannelChanged is called directly to refresh the unit combo for the new row.
                if(selIndex == m_comboChannel.SelectedIndex)
                    OnChannelChanged(this, EventArgs.Empty);
            }
            else
            {
                m_buttonDelete.Enabled      = false;
                // With no row selected, the combo shows the empty choice and Delete is disabled.
                m_comboChannel.SelectedIndex= 0;
            }
        }
    }
    private void OnSelectionChangeCommitted(object sender, EventArgs e)
    {
		OnValuesChanged();
        m_bDirty = true;
    }
    private void OnUnitChanged(object sender, EventArgs e)
    {
        if(m_selectedIndex < 0)
            return;
        int channelindex = m_comboChannel.SelectedIndex;
        // The empty channel has no unit, so the row's unit is cleared.
        if(channelindex == 0)
        {
            m_listDisplay.Items[m_selectedIndex].SubItems[2].Text   = string.Empty;
            m_userViews[m_selectedIndex].unit        = 0;
            return;
        }
        Einheit[] einheiten     = m_identInfos[channelindex-1].units;
        // Units stay null until OnChannelChanged has loaded them for this channel.
        if(einheiten == null)
            return;
        int iSelected           = m_comboUnit.SelectedIndex;
        if(einheiten.Length > iSelected)
        {
            // The chosen unit goes to every row with the same byAW, so a channel listed twice
            // always shows one unit.
            for(int i=0; i < m_userViews.Length; i++)
            {
                if(m_userViews[i].byAW == m_userViews[m_selectedIndex].byAW)
                {
                    m_listDisplay.Items[i].SubItems[2].Text    = (string)m_comboUnit.Items[iSelected];
                    m_userViews[i].unit      = einheiten[iSelected];
                }
            }
        }
    }
    /// <summary>
    /// Writes the chosen channel into the selected row and rebuilds the unit combo for that
    /// channel.
    /// </summary>
    private void OnChannelChanged(Object sender, EventArgs e)
    {
        lock(this)
        {
            if(m_selectedIndex < 0)
                return;

            int channelindex        = m_comboChannel.SelectedIndex;
            m_device.CanID          = m_messbox.CanID;

            if(channelindex == 0)
            {
                // Choosing entry 0 makes the row empty by setting byAW to its blank marker.
                m_userViews[m_selectedIndex].byAW        = m_userViews[m_selectedIndex].byAWBlank;
                
                m_userViews[m_selectedIndex].unit        = 0;
                m_listDisplay.Items[m_selectedIndex].SubItems[1].Text    = string.Empty;
                m_listDisplay.Items[m_selectedIndex].SubItems[2].Text    = string.Empty;
                m_comboUnit.Items.Clear();
                m_comboUnit.Enabled     = false;
            }
            else
            {
                m_userViews[m_selectedIndex].byAW                = m_identInfos[channelindex-1].AW;
                m_userViews[m_selectedIndex].strViewIdent        = m_identInfos[channelindex-1].strViewIdent;

                string strIdent  = m_userViews[m_selectedIndex].strViewIdent;
                m_listDisplay.Items[m_selectedIndex].SubItems[1].Text    = SydaTia.Unicode.VisibleChars(strIdent);
                
                // Units are read from the device once per channel and cached in m_identInfos for
                // later selections.
                if(m_identInfos[channelindex-1].units == null)
                {
                    m_identInfos[channelindex-1].units = m_device.GetViewUnits(m_identInfos[channelindex-1].AW);
                }
                m_comboUnit.Items.Clear();
                // Einheiten
                for(int iInh = 0; iInh < m_identInfos[channelindex-1].units.Length; iInh++ )
                {
                    m_comboUnit.Items.Add(m_device.GetUnitName350((int)m_identInfos[channelindex-1].units[iInh]));
                }
                // With no unit the combo stays disabled. With one unit, selecting it runs
                // OnUnitChanged and then disables the combo. With several, the row's current unit
                // text is matched, falling back to the first unit.
                switch(m_identInfos[channelindex-1].units.Length)
                {
                case 0:
                    m_comboUnit.Enabled = false;
                    break;
                case 1:
                    m_comboUnit.SelectedIndex = 0;
                    m_comboUnit.Enabled = false;
                    break;
                default:
                    m_comboUnit.Enabled = true;              
                    string str = m_listDisplay.Items[m_selectedIndex].SubItems[2].Text;
                    int pos = m_comboUnit.FindStringExact(str);
                    if (pos < 0)
                    {
                        OnValuesChanged();
                        pos = 0;
                    }
                    m_comboUnit.SelectedIndex = pos;
                    break;
                }
            }
        }
 
    }

    private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
    {
        if(e.Tab == this)
        {
            // The read runs under a wait cursor, and only while connected and not updating.
            if(m_bConnected && !IsUpdating)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                FillList();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

            m_listDisplay.Focus();
        }
    }

	#endregion region
    
    }

	#endregion class
} 
