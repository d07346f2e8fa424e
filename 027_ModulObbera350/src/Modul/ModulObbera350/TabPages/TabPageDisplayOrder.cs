using System;

using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350;
using Obbera.UI;
using Obbera.UI.DisplayOrder;


using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;



namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
  /// <summary>
  /// TabPage for display order
  /// </summary>                                                                 
  internal class TabPageDisplayOrder : TabPageObbera350Parallel
  {
    /// <summary>
    /// resource manager for localization
    /// </summary>
    ResourceManager m_rm;
    DisplayOrderPanel m_displayOrderPanel = null;                               // DisplayOrder panel                        // container with all channels
    CellTypes[] m_cellTypes;                                                    // cell types
    Database m_database;                                                        // database
    ConfigObbera350Parallel m_configObbera350Parallel;                            // the configuration
    /// <summary>
    /// The channel list is built only at the first connection.
    /// </summary>
    bool m_bFirstConnection;

    /// <summary>
    /// constructor 
    /// </summary>
    public TabPageDisplayOrder(ResourceManager rm, ProgramType programType, Database database,
      CellTypes[] cellTypes)
    {
      m_rm = rm;                                                              // remember resource manager
      m_cellTypes = cellTypes;
      m_database = database;
      Tag = "DisplayOrder";
      m_bFirstConnection = true;                                              // our first connection

    }

    /// <summary>
    /// initialize tabpage
    /// </summary>
    public override void Init(ConfigObbera350Parallel configObbera350Parallel)
    {
      m_configObbera350Parallel = configObbera350Parallel;

      TabPage.AutoScroll = true;                                                // show scroll bars

      #region tab for display order         
      m_displayOrderPanel = new DisplayOrderPanel(false, false);              // create display order panel
      m_displayOrderPanel.BackColor = Color.Transparent;                      // back color
      TabPage.Controls.Add((Control)m_displayOrderPanel);


      TabPage.Resize += new EventHandler(OnResize);                             // connect resize
      OnResize(this, EventArgs.Empty);                                          // call it first time
      #endregion

    }

    #region public methods  
    /// <summary>
    /// sets the connection flag
    /// </summary>
    /// <param name="bConnected">is true if we are connected</param>
    public
  override void SetConnection(bool bConnected)  // connection state has been changed
    {
      base.SetConnection(bConnected);
      Enabled = bConnected;                                 // enable or disable tab page

      // Later reconnects keep the list built here. Cells found after the first connection are not
      // added.
      if (true == bConnected && true == m_bFirstConnection)
      {                                                     // display order panel only at the first connection
        // A stored order is handed to the panel before the available channels are set.
        if (null != m_configObbera350Parallel.DisplayChannels)               // is there a existing display order panel
        {
          m_displayOrderPanel.DisplayChannels = m_configObbera350Parallel.DisplayChannels;
        }

        #region fill available channels
        List<string> aNames = new List<string>();                                   // channel names
        // Per found cell type, expert mode adds the two derivatives before the plain name and a
        // "k" calculation channel after it.
        for (int i = 0; i < m_cellTypes.Length; i++)                                // loop over all celltypes
        {
          if (true == m_configObbera350Parallel.CellsFound.Contains(m_cellTypes[i])) // if sensor is connected
          {
            if (true == m_configObbera350Parallel.ExpertMode)                        // expert mode
            {
              aNames.Add(GetChannelName(m_cellTypes[i], 1));                        // first derivation
              aNames.Add(GetChannelName(m_cellTypes[i], 2));                        // second derivation
            }
            aNames.Add(GetChannelName(m_cellTypes[i], 0));                        // cell type name
            if (true == m_configObbera350Parallel.ExpertMode)                        // expert mode
            {
              aNames.Add("k" + Localize.GetText(m_rm, "Sensor." + m_cellTypes[i].ToString() + ".Text"));  // calculation step
            }
          }
        }
        if (true == m_configObbera350Parallel.ExpertMode)                            // expert mode
        {
          aNames.Add(GetChannelName(CellTypes.CellTemperature, 1));                 // first derivation
          aNames.Add(GetChannelName(CellTypes.CellTemperature, 2));                 // second derivation
        }
        // The temperature channel is always added, whether or not a cell was found.
        aNames.Add(GetChannelName(CellTypes.CellTemperature, 0));                 // cell types


        // The device CAN-ID is switched to each box before reading its configuration, and is left
        // on Messbox2 afterwards. Both boxes must be set, or accessing CanID throws here.
        m_device.CanID = m_configObbera350Parallel.Messbox1.CanID;
        m_configObbera350Parallel.MessboxChannels1 =
              m_device.ReadOnlineConfigurationMessbox();
        m_device.CanID = m_configObbera350Parallel.Messbox2.CanID;
        m_configObbera350Parallel.MessboxChannels2 =
            m_device.ReadOnlineConfigurationMessbox();


        for (int i = 0; i < m_configObbera350Parallel.MessboxChannels1.Length; i++)           // messbox channels
        {
          if (Ident350.Pressure == m_configObbera350Parallel.MessboxChannels1[i].Ident)              // pressure channel
          {
            // Here S1 and S2 mark the messbox, not a derivative as in GetChannelName.
            aNames.Add(Unit.GetUnitName(((Einheit)(m_configObbera350Parallel.MessboxChannels1[i].Unit)).ToString()) + " " +
                        m_configObbera350Parallel.MessboxChannels1[i].Name + " (S1)");      // unit and index
          }
        }
        for (int i = 0; i < m_configObbera350Parallel.MessboxChannels2.Length; i++)           // messbox channels
        {
          if (Ident350.Pressure == m_configObbera350Parallel.MessboxChannels2[i].Ident)              // pressure channel
          {
            aNames.Add(Unit.GetUnitName(((Einheit)(m_configObbera350Parallel.MessboxChannels2[i].Unit)).ToString()) + " " +
                        m_configObbera350Parallel.MessboxChannels2[i].Name + " (S2)");      // unit and index
          }
        }
        // Differential pressure and volume flow are taken from messbox 1 only, without a box
        // suffix.
        for (int i = 0; i < m_configObbera350Parallel.MessboxChannels1.Length; i++)           // messbox channels
        {
          if (Ident350.DifferentialPressure == m_configObbera350Parallel.MessboxChannels1[i].Ident ||              // differential pressure or
              Ident350.VolumeFlow == m_configObbera350Parallel.MessboxChannels1[i].Ident)                        // volume flow
          {
            aNames.Add(Unit.GetUnitName(((Einheit)(m_configObbera350Parallel.MessboxChannels1[i].Unit)).ToString()) + " " +
                        m_configObbera350Parallel.MessboxChannels1[i].Name);      // unit and name
          }
        }
        if (true == m_configObbera350Parallel.ExpertMode)                            // expert mode
        {
          aNames.Add(Localize.GetText(m_rm, "Channel.Phase.Text"));              // phase
        }
        aNames.Add(Localize.GetText(m_rm, "Channel.ErrorState.Text"));             // error state
        string[] aNamesArray = new string[aNames.Count];                               // array from list
        for (int i = 0; i < aNames.Count; i++)
        {
          aNamesArray[i] = aNames[i];
        }

        m_displayOrderPanel.AvailableChannels = aNamesArray;                        // set available channels
        #endregion
        // Reads back the panel's resulting order so the configuration matches it even if the user
        // never reorders.
        m_configObbera350Parallel.DisplayChannels = m_displayOrderPanel.DisplayChannels;     // download order
        // Attached only once, since this block runs only at the first connection. Keeps the
        // configuration in step with every reorder.
        m_displayOrderPanel.OrderChanged += delegate(object sender, EventArgs e)                  // anonymous method as event handler
        {
          m_configObbera350Parallel.DisplayChannels = m_displayOrderPanel.DisplayChannels; // remember actual channels
        };
        m_bFirstConnection = false;                                                // remember first connection
      }
    }
    #endregion

    #region private methods (only event handlers)  
    /// <summary>
    /// resize event handler
    /// </summary>
    /// <param name="sender">sender of the action</param>
    /// <param name="e">parameters</param>
    void OnResize(object sender, EventArgs e)
    {
      m_displayOrderPanel.Left = 0;
      m_displayOrderPanel.Width = TabPage.Width;
      m_displayOrderPanel.Top = 10;
      // The panel fills the tab below a 10 px top margin.
      m_displayOrderPanel.Height = TabPage.Height - m_displayOrderPanel.Top;

    }
    #endregion
    #region private methods  

    /// <summary>
    /// builds a channel name from parameters
    /// </summary>
    /// <param name="cellType">cell type of the channel</param>
    /// <param name="iBox">number of the derivative, 0 for none</param>
    /// <returns>the channel name</returns>
    string GetChannelName(CellTypes cellType, int iBox)
    {
      // The prefix is the degree Celsius unit name. Conductivity and resistance types use the
      // relative unit instead. For example, iBox 2 yields "<unit> <sensor text> (S2)".
      string sChannelName = Unit.GetUnitName(Einheit.DegreeCelsius.ToString()); // °C to standard

      if (CellTypes.CondUnCompensated == cellType ||                              // Conductivity or resistance
          CellTypes.ResUnCompensated == cellType ||
          CellTypes.CondCompensated == cellType)
        sChannelName = Unit.GetUnitName(Einheit.Relative.ToString());           // REL to standard

      sChannelName = sChannelName + " " +
                  Localize.GetText(m_rm, "Sensor." + cellType.ToString() + ".Text");  // plus text from sensor name
      if (iBox > 0)
        sChannelName = sChannelName + " (S" + iBox.ToString() + ")";               // plus the number of the derivative
      return sChannelName;
    }
    #endregion
    #region protected methods  
    /// <summary>
    /// enables all controls after measurements
    /// </summary>
    public override void StopMeasurement()
    {
      // Re-enables the page regardless of the connection state set by SetConnection.
      Enabled = true;                                     // enables all controls
    }

    /// <summary>
    /// disables all controls and prepares the page for measurements
    /// </summary>
    public override void StartMeasurement()
    {
      // The whole page stays disabled while a measurement runs.
      Enabled = false;                                    // disables all controls
    }
    #endregion

  }
}
