using System;
using System.Resources;

using System.Drawing;
using System.Windows.Forms;

using SydaTia;
using ElnoRex;
using ElnoRex.Obbera350;
using Obbera.UI;
using Obbera.UI.Controls;


namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
  /// <summary>
  /// TabPage for connection state
  /// </summary>                                                                 
  internal class TabPageConnection : TabPageObbera350Parallel
  {
    /// <summary>
    /// resource manager for localization
    /// </summary>
    ResourceManager m_rm = null;                                                // resource manager instance
    #region varibales
    ConfigObbera350Parallel m_configObbera350Parallel = null;                     // the actual configuration
    TAnimateBox m_animateBox = null;                                            // animate box
    bool m_bInTimer = false;                                                    // is true if we are in timer
    System.Windows.Forms.Timer m_timer = null;                                  // timer for connection checking
    #endregion
    #region Connected  
    /// <summary>
    /// connection is changed
    /// </summary>
    public event EventHandler ConnectionChanged;
    #endregion

    #region public methods  
    /// <summary>
    /// constructor 
    /// </summary>
    public TabPageConnection(ResourceManager rm)
    {
      m_rm = rm;
      Tag = "Connection";
    }

    /// <summary>
    /// initialize tabpage
    /// </summary>
    public override void Init(ConfigObbera350Parallel configObbera350Parallel)
    {
      m_configObbera350Parallel = configObbera350Parallel;

      TabPage.AutoScroll = true;                                                // show scroll bars

      #region create and initialize panels            
      m_animateBox = new TAnimateBox();                                         // animate box
      TabPage.Controls.Add(m_animateBox);
      m_animateBox.Image = (Bitmap)m_rm.GetObject("Transfer.Bitmap");
      m_animateBox.Start();
      m_animateBox.Text = Localize.GetText(m_rm, "Label.TryConnect.Text");

      // The timer ticks every 5000 ms, so connection is checked or retried every 5 seconds.
      m_bInTimer = false;                                                       // initialize flag
      m_timer = new System.Windows.Forms.Timer();                               // initialize timer
      m_timer.Interval = 5000;                                                  // timer interval
      m_timer.Enabled = true;                                                   // start timer
      m_timer.Tick += new EventHandler(OnTimer);                                // handler

      TabPage.Resize += new EventHandler(OnResize);                             // connect resize
      // Resize does not fire for the initial size, so the layout is applied once by hand.
      OnResize(this, EventArgs.Empty);                                          // call it first time
      #endregion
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
      m_animateBox.Left = 10;
      m_animateBox.Top = 10;
      m_animateBox.Height = 100;
      // Leaves a 10 px margin on both sides. For example, a 400 px wide tab gives a 380 px box.
      m_animateBox.Width = TabPage.Width - m_animateBox.Left - 10;
    }

    /// <summary>
    /// timer event handler
    /// </summary>
    /// <param name="sender">sender of the action</param>
    /// <param name="e">parameters</param>
    void OnTimer(object sender, EventArgs e)
    {
      // Without a device the timer is switched off for good. Nothing shown here enables it again.
      if (null == m_device)                                                     // no device?
      {
        m_timer.Enabled = false;                                                // stop timer
        return;
      }
      // Keeps a tick from running while the previous one is still inside a device call. Every path
      // below must reach the reset at the end, or no later tick will do any work.
      if (m_bInTimer) return;                                                   // avoid reentrance
      m_bInTimer = true;                                                        // remember state

      if (m_device.Connected)                                                   // is connected?
      {
        try
        {                                                                       // query a alive method
          m_device.IsAlive();
        }
        catch                                                                   // exception -> connection is lost
        {
          // After a failed alive check the device is disconnected. The next tick then takes the
          // connect branch and retries.
          m_device.Disconnect();                                                // disconnect messbox and instrument
          m_animateBox.Text = Localize.GetText(m_rm, "Label.NotConnected.Text");// display state
          OnConnectionChanged();                                                // call the event
        }
      }
      else                                                                      // not connected
      {
        try
        {                                                                       // try to connect
          m_device.Connect();
          // A connection counts only when two messboxes qualify. Otherwise the device is
          // disconnected again and the next tick retries.
          if (true == CheckNewConnection())                                     // new connection estabilshed?
          {
            OnConnectionChanged();
          }
          else
          {                                                                     // not o.k.
            m_device.Disconnect();
          }
        }
        catch                                                                   // exceptions
        {
          // Only the initial "try connect" text is replaced. A message set by CheckNewConnection,
          // such as "system not complete", survives later failed attempts.
          if (m_animateBox.Text == Localize.GetText(m_rm, "Label.TryConnect.Text")) // display state
            m_animateBox.Text = Localize.GetText(m_rm, "Label.NotConnected.Text");
        }
      }
      m_bInTimer = false;                                                       // remember state
    }

    /// <summary>
    /// checks if there is a new connection
    /// </summary>
    /// <returns>true if we find something new</returns>
    bool CheckNewConnection()
    {
      // Messboxes with CAN-ID 1 or lower are skipped. The first two others, in index order, become
      // Messbox1 and Messbox2. Any further ones are ignored, because the switch has no default.
      int iBox = 0;
      for (int i = 0; i < m_device.Messboxes.Count; i++)
      {
        Messbox messbox = m_device.Messboxes.GetByIndex(i) as Messbox;          // get messbox
        int iCanID = messbox.CanID;                                             // get CAN-ID
        if (1 >= iCanID) continue;                                              // CAN-ID directly on the instrument

        switch (iBox)
        {
          case 0:
            m_configObbera350Parallel.Messbox1 = messbox;
            iBox++;
            break;

          case 1:
            m_configObbera350Parallel.Messbox2 = messbox;
            iBox++;
            break;
        }
      }
      // Messbox1 may already have been replaced even when this returns false.
      if (iBox < 2)
      {
        m_animateBox.Text = Localize.GetText(m_rm, "Label.SystemNotComplete.Text");
        return false;
      }

      m_animateBox.Text = Localize.GetText(m_rm, "Label.Connected.Text");        // display state
      return true;
    }

    /// <summary>
    /// event is called if connection is changed
    /// </summary>
    void OnConnectionChanged()
    {
      // Raised both on loss of the connection and on a complete new one.
      if (null != ConnectionChanged) ConnectionChanged(this, EventArgs.Empty);
    }
    #endregion
  }
}
