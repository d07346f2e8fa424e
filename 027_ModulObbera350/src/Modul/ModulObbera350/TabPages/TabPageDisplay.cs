using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;

using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;


namespace Obbera.Modul.Obbera350.TabPages350Parallel
{
  /// <summary>
  /// TabPage for display
  /// </summary>                                                                 
  internal class TabPageDisplay : TabPageObbera350Parallel
  {
    /// <summary>
    /// resource manager for localization
    /// </summary>
    ResourceManager m_rm = null;                                                // resource manager instance
    #region varibales
    ConfigObbera350Parallel m_configObbera350Parallel = null;                     // reference to the configuration
    Panel m_panelFields = null;                                                 // panel for measurement display fields
    public TDisplayField[] m_displayFields = null;                              // array of display fields
    TComboBox m_comboDisplayType = null;                                        // display type (auto,etc)
    TButtonX m_buttonReset = null;                                              // button for reset
    TTrackBar m_trackBarSize = null;                                            // layout size
    TLabel m_labelSize = null;                                                  // label size
    #endregion

    #region public methods  
    /// <summary>
    /// constructor 
    /// </summary>
    public TabPageDisplay(ResourceManager rm)
    {
      m_rm = rm;
      Tag = "Display";
    }

    /// <summary>
    /// initialize tabpage
    /// </summary>
    public override void Init(ConfigObbera350Parallel configObbera350Parallel)
    {
      m_configObbera350Parallel = configObbera350Parallel;
      TabPage.AutoScroll = true;                                                // show scroll bars

      #region create and initialize panels            
      m_panelFields = new Panel();                                              // instantiate panel
      m_panelFields.BackColor = Color.Transparent;                              // back color
      m_panelFields.AutoScroll = true;                                          // scroll bars
      TabPage.Controls.Add(m_panelFields);                                      // insert into tab page

      m_comboDisplayType = new TComboBox();                                     // instantiate combobox
      m_comboDisplayType.FlatStyle = FlatStyle.System;                          // visual style
      m_comboDisplayType.DropDownStyle = ComboBoxStyle.DropDownList;            // combo style
      m_comboDisplayType.Width = 130;                                           // width

      m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Actual.Text"));  // fill values
      m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Mean.Text"));    // fill values
      m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Min.Text"));     // fill values
      m_comboDisplayType.Items.Add(Localize.GetText(m_rm, "Combo.Max.Text"));     // fill values
      m_comboDisplayType.SelectedIndex = 0;                                       // set selected index

      TabPage.Controls.Add(m_comboDisplayType);                                 // insert into tab page

      m_buttonReset = new TButtonX(m_rm, "Reset");
      m_buttonReset.Click += OnButtonResetClicked;
      TabPage.Controls.Add(m_buttonReset);

      m_trackBarSize = new TTrackBar();                                         // instantiate track bar
      m_trackBarSize.BackColor = Color.Transparent;                             // back color
      m_trackBarSize.Width = 200;                                               // width
      m_trackBarSize.Minimum = 50;                                              // minimum value
      m_trackBarSize.Maximum = 500;                                             // maximum value
      // The stored zoom is expected within the 50..500 range set just above. It is assigned before
      // ValueChanged is hooked, so this first assignment neither writes back nor relays out.
      m_trackBarSize.Value = m_configObbera350Parallel.DisplayZoom;              // actual value
      m_trackBarSize.TickFrequency = 50;                                        // tick frequency
      m_trackBarSize.ValueChanged += new EventHandler(OnOnlineDisplayZoomChanged);// event handler
      TabPage.Controls.Add(m_trackBarSize);                                     // insert into tab page

      m_labelSize = new TLabel();                                               // label slider
      m_labelSize.Text = Localize.GetText(m_rm, "Label.DisplayZoom.Text");      // set text
      TabPage.Controls.Add(m_labelSize);                                        // insert into tab page

      TabPage.Resize += new EventHandler(OnResize);                             // connect resize
      OnResize(this, EventArgs.Empty);                                          // call it first time
      #endregion
    }
    #endregion
    #region private methods

    /// <summary>
    /// resize event handler
    /// </summary>
    /// <param name="sender">sender of the action</param>
    /// <param name="e">parameters</param>
    void OnResize(object sender, EventArgs e)
    {
      m_panelFields.Left = 0;
      m_panelFields.Top = 0;
      m_panelFields.Width = TabPage.Width;
      // Reserves 55 px below the fields for the row of controls.
      m_panelFields.Height = TabPage.Height - 55;

      m_comboDisplayType.Left = 10;
      // The controls row sits 10 px below the field panel. Each following control is placed to the
      // right of the previous one, so the order of these lines matters.
      m_comboDisplayType.Top = m_panelFields.Bottom + 10;
      m_buttonReset.Left = m_comboDisplayType.Right + 15;
      m_buttonReset.Top = m_comboDisplayType.Top;
      m_trackBarSize.Left = m_buttonReset.Right + 15;
      m_trackBarSize.Top = m_buttonReset.Top;
      m_labelSize.Left = m_trackBarSize.Right + 10;
      m_labelSize.Top = m_trackBarSize.Top + 2;

      SetDisplayPanelSize();
    }

    /// <summary>
    /// set the position and size of the display panel
    /// </summary>
    void SetDisplayPanelSize()
    {
      // No fields exist until the first actual values arrive.
      if (null == m_displayFields) return;

      // calculate size of one field
      int iHeight = (int)(90.0 + 0.6 * m_configObbera350Parallel.DisplayZoom); // field height
      int iWidth = (int)(-100.0 + 2.5 * m_configObbera350Parallel.DisplayZoom); // field width
      int iLeft = 10;                                                          // X-position
      int iTop = 10;                                                           // Y-position

      for (int i = 0; i < m_displayFields.Length; i++)                         // loop over all entries
      {
        m_displayFields[i].Left = iLeft;                                     // set X-size and position
        m_displayFields[i].Top = iTop;                                       // set Y-size and position
        // The 5 px taken off each field leaves a gap between neighbours.
        m_displayFields[i].Width = iWidth - 5;                               // set width
        m_displayFields[i].Height = iHeight - 5;                             // set height

        iLeft += iWidth;                                                     // increase X-position
        // Wraps when the next field would not fit. With a 400 px panel and width 150, fields go at
        // 10 and 160; then 310 + 150 > 400, so a new row starts. A field wider than the panel gets
        // a row of its own.
        if (iLeft + iWidth > m_panelFields.Width)                            // last field in row?
        {
          iLeft = 10;                                                        // reset X-position
          iTop += iHeight;                                                   // increase Y-position
        }
      }
    }

    /// <summary>
    /// sets the connection flag
    /// </summary>
    /// <param name="bConnected">is true if we are connected</param>
    public
  override void SetConnection(bool bConnected)  // connection state has been changed
    {
      base.SetConnection(bConnected);
      // The whole tab is disabled while disconnected.
      Enabled = bConnected;                                 // enable or disable tab page
    }
    /// <summary>
    /// set a new actual value
    /// </summary>
    /// <param name="actualValues">the actual values</param>
    public override void SetNewActualValue(ActualValues actualValues)
    {
      bool bChange = false;
      if (null == m_displayFields) // create fields first time
      {
        m_displayFields = new TDisplayField[actualValues.Count]; // array of display fields
        bChange = true;
      }
      // The fields are rebuilt whenever the number of values changes. Right after the first
      // creation the lengths already match, so this allocates only on a real change.
      if (m_displayFields.Length != actualValues.Count)
      {
        m_displayFields = new TDisplayField[actualValues.Count]; // array of display fields
        bChange = true;
      }
      if (bChange)
      {
        // Old fields are removed before the new set is added, so the panel holds exactly one field
        // per value.
        m_panelFields.Controls.Clear();                             // remove old fields
        for (int i = 0; i < m_displayFields.Length; i++)
        {
          m_displayFields[i] = new TDisplayField();               // create new instance
          m_panelFields.Controls.Add(m_displayFields[i]);         // add to panel
        }
        SetDisplayPanelSize();                                      // set size of field and panel
      }
      for (int i = 0; i < m_displayFields.Length; i++)
      {
        // The display type is read from the combo on every update, so a new selection shows with
        // the next value. The index follows the order Actual, Mean, Min, Max added in Init.
        m_displayFields[i].Type = m_comboDisplayType.SelectedIndex; // set display type
        // Matched by position: field i always shows value i.
        m_displayFields[i].Value = actualValues[i].Value;           // set value
        m_displayFields[i].Unit = actualValues[i].Unit;             // set unit
      }
    }
    #endregion
    #region private methods (only event handlers)  
    /// <summary>
    /// reset button
    /// </summary>
    /// <param name="sender">sender of the action</param>
    /// <param name="e">parameters</param>
    void OnButtonResetClicked(object sender, EventArgs e)
    {
      if (null != m_displayFields)
      {
        for (int i = 0; i < m_displayFields.Length; i++)
        {
          m_displayFields[i].Reset();                                         // reset min and max
        }
      }
    }

    /// <summary>
    /// online display zoom changed
    /// </summary>
    /// <param name="sender">sender of the action</param>
    /// <param name="e">parameters</param>
    void OnOnlineDisplayZoomChanged(object sender, EventArgs e)
    {
      // The zoom is written to the configuration at once and the fields are relaid out with it.
      m_configObbera350Parallel.DisplayZoom = m_trackBarSize.Value;
      SetDisplayPanelSize();                                                  // set size of field and panel
    }

    #endregion
  }
}
