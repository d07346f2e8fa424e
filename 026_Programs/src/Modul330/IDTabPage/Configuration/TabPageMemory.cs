using System;
using System.Windows.Forms;
using System.Resources;

using SydaTia;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera330General;
using ElnoRex.Obbera350;

using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Errors;

namespace Obbera.Modul.Obbera330.TabPages
{
  /// <summary>
  /// Internal class defines the Tab page of memory settings.
  /// </summary>
  class TabPageMemory : TabPageConfig
  {
    #region Private properties

    private ResourceManager m_rm;               // Handle to resource manager
    private ProgramType m_programType;          // Type of used program
    private Database m_database;                // Handle to program database

    private Obbera330General m_device;           // Pointer to bound device

    private TButtonX m_buttonClear;             // Button to register function
    private TLabel m_labelClear;                // Label to register function
    #endregion
    #region Constructor
    /// <summary>
    /// Constructor: Saves resource manager, program database, program type
    /// </summary>
    /// <param name="rm">Hand to resource manager for texts in selected language</param>
    /// <param name="database">Handle to database with available instrument</param>
    /// <param name="programType">Actual program type (basic / advanced / professional)</param>
    public TabPageMemory ( ResourceManager rm, Database database, ProgramType programType )
    {
      m_rm = rm;
      m_database = database;
      m_programType = programType;

      // Set Tab page Title
      Text = Localize.GetText( m_rm, "Tab.Memory.Text" );
    }
    #endregion
    #region TabPageMemory Overrides

    /// <summary>
    /// Basic Init function to create the controls
    /// </summary>
    public override void Init ()
    {
      // Create Controls
      m_labelClear = new TLabel( (m_programType == ProgramType.Basic) ? Localize.GetText( m_rm, "Label.ClearMemory.Text" ) : Localize.GetText( m_rm, "Label.ClearMemoryAll.Text" ) ,10, 20 );
      // The label text differs between the Basic program type and all other types.
      TabPage.Controls.Add( m_labelClear );

      m_buttonClear = new TButtonX( m_rm, "ClearMemory" );
      m_buttonClear.Left = 10; m_buttonClear.Top = m_labelClear.Bottom + 10;
      // Disabled until Connected is set to true, so memory cannot be cleared without a device.
      m_buttonClear.Enabled = false;
      m_buttonClear.Click += new EventHandler( OnClearClick );
      TabPage.Controls.Add( m_buttonClear );

      // Layout
      OnResizePage( this, EventArgs.Empty );
      TabPage.Resize += new EventHandler( OnResizePage );
    }

    /// <summary>
    ///  Property for handle to Instrument-Class
    /// </summary>
    public override Obbera330General Device 
    {
      get 
      { 
        return m_device; 
      }
      set 
      { 
        m_device = value; 
      }
    }

    /// <summary>
    /// Function is called if a device connection is started or ended.
    /// </summary>
    public override Boolean Connected
    {
      set
      {
        // If not connected hide buttons
        if ( !value )
        {
          m_buttonClear.Hide();
          m_labelClear.Hide();
        }
        else
        {
          m_buttonClear.Show();
          m_labelClear.Show();
        }
        // Enabling follows the connection state, together with visibility.
        m_buttonClear.Enabled = value;
      }
    }
    #endregion
    #region TabPageMemory Methods

    /// <summary>
    /// Called if the tab page size changed
    /// </summary>
    /// <param name="pSender"></param>
    /// <param name="e"></param>
    private void OnResizePage ( object pSender, EventArgs e )
    {
    }

    /// <summary>
    /// Called on pushing the dialog button to clear memory
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnClearClick(object sender, EventArgs e)
    {
      // Clearing runs only after the user confirms the question. Answering no leaves the device
      // memory unchanged.
      if ( !Error.showQuestion( m_rm, 21014 ) )
        return;

      try
      {
        // On success an info message follows. Any exception is reported with its own message text.
        m_device.DeleteMemory();
        Error.showInfo(m_rm, 21012);
      }
      catch(Exception ex)
      {
        Error.showErrorText( m_rm, 21016, ex.Message );
      }
    }

    #endregion
  } // end of class TabPageMemory
} // end of namespace
