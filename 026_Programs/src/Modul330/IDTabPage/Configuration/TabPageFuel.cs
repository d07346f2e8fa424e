using System;
using System.Windows.Forms;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;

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
  /// Internal class defines the Tab page to select fuel settings.
  /// </summary>
  class TabPageFuel : TabPageConfig
  {
    #region Private properties

    private ResourceManager m_rm;               // Handle to resource manager
    private Database m_database;                // Handle to database
    private ProgramType m_programType;          // Actual program type
    private Obbera330General m_device;           // Actual connected device

    private TInfoBox m_infoBox;                 // Infobox, which is shown, if the selected device does not support this menu
    private Boolean m_bConnected;               // Defines, if the device is connected

    private ListView m_listView;                // Listview with available fuels
    private TEntryMask m_entryMask;             // Entry-mask to edit fuel-values of selected fuel
    /// <summary>
    /// Filled from the device in FillFuelData and null while disconnected. Edits stay here until
    /// Apply writes the whole array back.
    /// </summary>
    private FuelData[] m_fuelData = null;          // Array with values of available fuels
    private TButtonX m_buttonFuelCoeff;         // Button, which activates a dialog to edit loss coefficients of user defined fuel

    /// <summary>
    /// True after the user edits the mask. Without it, SaveFuelData copies nothing.
    /// </summary>
    private Boolean m_bFuelChanged = false;

    /// <summary>
    /// Nesting counter, not a flag. While it is above zero the mask is being filled by code, so
    /// OnTextChanged ignores TextChanged and SaveFuelData writes nothing back. Every increment
    /// needs a matching decrement on each exit path.
    /// </summary>
    private int m_bReadData = 0;                //*< Count Entries in FillFuelData-Function */
    /// <summary>
    /// Index into m_fuelData of the fuel shown in the mask. It is -1 while none is shown or the
    /// mask is being rebuilt.
    /// </summary>
    private int m_iActualFuel = -1;             //*< Handle to current selected fuel */

    private String m_strO2Ref = String.Empty;             //*< reference oxygen value as string for language support */
    private String m_strCO2max = String.Empty;            //*< maximum allowed CO2 value as string for language support */
    private String m_strVAG = String.Empty;               //*< VAG value as string for language support */
    private String m_strHu = String.Empty;                //*< Hu value as string for language support */
    private String m_strVLmin = String.Empty;             //*< VLmin value as string for language support */
    private String m_strH2O = String.Empty;               //*< H2O value as string for language support */

    /// <summary>
    /// Null means the device has not been asked yet in this tab visit.
    /// </summary>
    private Nullable<Boolean> m_bUseGlobalO2Ref = null;   //*< Defines that a global O2 reference value is used, redundand in non FW USA devices! */

    /// <summary>
    /// Inclusive limits, checked in SaveFuelData and shown next to each line as range text.
    /// </summary>
    private static float fMinO2Ref = 0.0f, fMaxO2Ref = 25.0f;         //*< valid range for O2 reference */
    private static float fMinCO2max = 0.0f, fMaxCO2max = 25.5f;       //*< valid range for CO2 max */
    private static float fMinVAG = -500.0f, fMaxVAG = 99.99f;         //*< valid range for VAG */
    private static float fMinHu = 0.0f, fMaxHu = 150.0f;              //*< valid range for Hu */
    private static float fMinVLmin = 0.0f, fMaxVLmin = 99.99f;        //*< valid range for VLmin */
    private static float fMinH2O = 0.0f, fMaxH2O = 99.99f;            //*< valid range for H2O */

    /// <summary>
    /// Reset in FillFuelData, updated from the QA labels in OnFuelChanged and passed to
    /// UserFuelDialog.
    /// </summary>
    private TLossCoeffType m_lossCoeffType = TLossCoeffType.TLC_A1B;      //!< Type of loss coefficients */

    #endregion
    #region Constructor
    /// <summary>
    /// Constructor for the tab page fuel
    /// </summary>
    /// <param name="rm">Hand to resource manager for texts in selected language</param>
    /// <param name="database">Handle to database with available instrument</param>
    /// <param name="programType">Actual program type (basic / advanced / professional)</param>
    public TabPageFuel ( ResourceManager rm, Database database, ProgramType programType )
    {
      m_rm = rm;
      m_database = database;
      m_programType = programType;

      m_bConnected = false;

      // Set Tab page Title
      Text = Localize.GetText( m_rm, "Tab.Fuel.Text" );
    }
    #endregion
    #region TabPageFuel Overrides

    /// <summary>
    /// Basic Init function to create the controls
    /// </summary>
    public override void Init ()
    {
      // always para-scroll
      TabPage.AutoScroll = true;

      // create listview for fuel selection
      m_listView = new ListView();
      m_listView.View = View.Details;
      m_listView.FullRowSelect = true;
      m_listView.GridLines = true;
      m_listView.HideSelection = false;
      m_listView.Activation = ItemActivation.Standard;
      m_listView.LabelEdit = false;
      m_listView.MultiSelect = false;
      m_listView.Left = 10; m_listView.Top = 10;
      m_listView.Width = 200; m_listView.Height = 180;
      // The list and the coefficient button stay hidden until FillFuelData has read data from a
      // connected device.
      m_listView.Hide();

      m_listView.SelectedIndexChanged += new EventHandler( OnFuelChanged );
      m_listView.Columns.Add( m_rm.GetString( "Column.Fuels.Text" ), -2, HorizontalAlignment.Left ); // -2 = adapt to content

      TabPage.Controls.Add( m_listView );

      // create Entry-Box for selected fuel
      m_entryMask = new TEntryMask();
      m_entryMask.Left = m_listView.Right + 30; m_entryMask.Top =  m_listView.Top;
      m_entryMask.TextChanged += new EventHandler( OnTextChanged );
      TabPage.Controls.Add( m_entryMask );

      // Create Button to open fuel coefficient dialog
      m_buttonFuelCoeff = new TButtonX( m_rm, "FuelCoeff" );
      m_buttonFuelCoeff.Click += new EventHandler( OnFuelCoeff );
      m_buttonFuelCoeff.Hide();
      TabPage.Controls.Add( m_buttonFuelCoeff );

      // Create infobox which is shown, if the selected device does not support this page
      m_infoBox = new TInfoBox();
      m_infoBox.Left = 10; m_infoBox.Top = 10; m_infoBox.Width = 80; m_infoBox.Text = Localize.GetText( m_rm, "Infobox.NotSupportedByDevive.Text" );
      m_infoBox.Hide();
      TabPage.Controls.Add( m_infoBox );

      // Reads the fuel list each time this tab is entered and clears the cached O2 setting when it
      // is left.
      TabControl.SelectedTabChanged += new SelectedTabChangedEventHandler( OnSelectedTabChanged );
      
      // call resize to adapt other sontrols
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
        // Stored first so OnSelectedTabChanged can use it. When the connection starts while
        // another tab is shown, that handler reads the list later.
        m_bConnected = value;
        if ( !value )
        {
          // currently not connected --> Hide all controls and clear them 
          m_buttonFuelCoeff.Hide();
          m_listView.Hide();
          m_entryMask.Hide();
          m_listView.Items.Clear();
          if( m_fuelData != null )
          {
            // Dropping the array makes Apply and SaveFuelData skip writing, so data from a closed
            // connection never reaches a later device.
            this.m_fuelData = null;
          }
        }
        else
        {
          // Fill the Items - Function
          if ( Selected )
            FillFuelData();
        }
      }
    }
    /// <summary>
    /// Function to fill the list of available fuels in the device.
    /// </summary>
    private void FillFuelData()
    {
      Cursor.Current = Cursors.WaitCursor;

      try
      {
        // The loss coefficient type is reset only here, not per selected fuel. It carries over
        // between user fuels until the list is read again.
        this.m_lossCoeffType = TLossCoeffType.TLC_A1B;
        m_listView.Items.Clear();

        m_bReadData++;

        // Replaces any edits not yet applied. The list is read fresh from the device every time
        // the tab is entered.
        m_fuelData = m_device.FuelList;
        if ( m_fuelData==null )
        {
          // A null list means the device does not support this page. The info box is shown in
          // place of the list and mask.
          m_bReadData--;
          Cursor.Current = Cursors.Default;
          m_infoBox.Show();
          m_entryMask.Hide();
          m_listView.Hide();
          return;
        }
        m_infoBox.Hide();
        m_entryMask.Show();
        m_listView.Show();

        // Insert fuels to list
        for ( int i = m_fuelData.Length, j = 0; j < i; j++ )
        {
          ListViewItem lItem = new ListViewItem();
          lItem.Text = m_fuelData[j].Name;
          m_listView.Items.Add( lItem );
        }

        // Enable List
        m_listView.Show();

        // Select first Element
        if ( m_listView.Items.Count > 0 )
          m_listView.Items[0].Selected = true;

        // Selecting the first item above raised OnFuelChanged while the counter was still raised.
        // Its SaveFuelData call therefore did not copy the old mask into the freshly read array.
        // The counter drops only after that.
        m_bReadData--;
      }
      catch
      {
        // mass memory error
        Error.showError( m_rm, 21027 );
        // Hides and clears all controls and drops the fuel array, so Apply has nothing to write.
        Connected = false;
        // The decrement above is skipped when an exception is thrown, so the counter is forced
        // back to zero. Otherwise every later text edit would be ignored.
        m_bReadData = 0;
      }

      Cursor.Current = Cursors.Default;
    }
    #endregion
    #region TabPageFuel Methods

    /// <summary>
    /// Called if the tab page size changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnResizePage ( object sender, EventArgs e )
    {
      // The button sits 15 px below the entry mask, or lower so its bottom lines up with the
      // list's bottom. This uses the list bottom before the height below changes it. Example: with
      // the list top at 10 and a page 300 high, the list becomes 270 high, leaving a 20 px margin.
      int hTop = m_entryMask.Bottom + 15;
      if ( m_listView.Bottom - m_buttonFuelCoeff.Height > hTop )
        hTop = m_listView.Bottom - m_buttonFuelCoeff.Height;
      // set size and position of List three
      m_listView.Height = TabPage.Height - m_listView.Top - 20;
      // set position oif user defined fuel coeffs button
      m_buttonFuelCoeff.Top = hTop;
      m_buttonFuelCoeff.Left = m_listView.Right + 30;
      // resize the infobox
      m_infoBox.Width = TabPage.Width - 24;
    }

    /// <summary>
    /// Called if Basic settings should be applied. Save all changed data.
    /// </summary>
    /// <returns>true, if successful</returns>
    public override Boolean Apply()
    {
      // save current fuel
      if ( !SaveFuelData() )
        return false;

      // The mask was copied into the array first, and a value out of range cancels Apply before
      // the password prompt. A null array means disconnected or unsupported: nothing is written
      // and Apply still succeeds.
      if ( m_fuelData != null )
      {
        try
        {
          // check password
          if ( !CheckForPassword( m_rm ) )
            return false;

          // The whole array is handed over. Changed flags are cleared only if this call does not
          // throw, so after error 21017 they stay set.
          m_device.FuelList = m_fuelData;
          this.ResetChangedFlags();

          // The edits are now on the device, so SaveFuelData copies nothing more until the text
          // changes again.
          m_bFuelChanged = false;
        }
        catch
        {
          Error.showError( m_rm, 21017 );
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Reset all changed flags in the list fuel data
    /// </summary>
    private void ResetChangedFlags()
    {
      // Enhanced For-Each not possible, we want to change the members
      for( int i = 0; i < m_fuelData.Length; i++ )
        m_fuelData[i].Changed = false;
    }
    #endregion
    #region Event Handlers

    /// <summary>
    /// Called if selected tab page changed. Reads fuel data, if the page is selected.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
    {
      // Leaving the tab forgets whether the device uses one global O2 reference, so the next save
      // asks again.
      if ( e.PreviousSelectedTab == this )
        m_bUseGlobalO2Ref = null;

      // Entering the tab rereads the list from the device and drops edits that were not applied.
      if ( e.Tab == this && m_bConnected==true )
        FillFuelData();
    }
    /// <summary>
    /// Called if selected Fuel in List Changed. 
    /// Save current and show selected fuel data
    /// </summary>
    /// <param name="pSender"></param>
    /// <param name="e"></param>
    private void OnFuelChanged(object pSender, EventArgs e)
    {
      // save current fuel data
      SaveFuelData();

      // readon no fuel selected
      m_iActualFuel = -1;
      // Clear Entry-mask
      m_entryMask.Clear();

      if ( m_fuelData == null || m_listView.SelectedIndices.Count < 1 )
      {
        m_buttonFuelCoeff.Hide();
        return;
      }

      // Raised before any line is added, so the TextChanged events from building and filling the
      // mask do not count as user edits. It is lowered at the end. The early return above comes
      // before the increment and needs no decrement.
      m_bReadData++;

      // get selected fuel
      int selectedIndex = m_listView.SelectedIndices[0];

      // The keys "0", "1" and "2" must match FuelType.ToString() used for "IsGas" below.
      // SaveFuelData parses the chosen key back with int.Parse.
      FieldList lTreeField = new FieldList();
      lTreeField.AddField( "0", Localize.GetText( m_rm, "Label.Oil.Text" ) );
      lTreeField.AddField( "1", Localize.GetText( m_rm, "Label.Gas.Text" ) );
      lTreeField.AddField( "2", Localize.GetText( m_rm, "Label.SolidFuel.Text" ));

      // add name if user fuel
      if ( m_fuelData[selectedIndex].UserFuel)
      {
        m_entryMask.AddLineText(Localize.GetText(m_rm, "Label.Name.Text"), "Name", 100, 15, TEntryMaskFilter.None, true);
        m_buttonFuelCoeff.Show();
      }
      else
        m_buttonFuelCoeff.Hide();

      // prepare labels for testgas and fuels
      string sO2Bezug = m_fuelData[selectedIndex].strO2Bezug;
      // A label starting with "COEFF_" is a resource key and is translated. Any other label is
      // shown exactly as the device sent it.
      string sCO2max = m_fuelData[selectedIndex].strCO2max;

      // Strings consist of answers from the device. This should not be checked for Input-values! in order to support new devices!
      if( sO2Bezug.StartsWith( "COEFF_" ) )
        sO2Bezug = Localize.GetText( m_rm, sO2Bezug );
      if( sCO2max.StartsWith( "COEFF_" ) )
        sCO2max = Localize.GetText(m_rm, sCO2max);

      // add CO2max and O2ref if not testgas
      if ( !m_fuelData[selectedIndex].IsTestgas)
      {
        m_entryMask.AddLineTextLabel(sO2Bezug, "O2Ref", 100, 64, TEntryMaskFilter.Float, true, "UnitO2Ref", 100);
        m_entryMask.AddLineTextLabel(sCO2max, "CO2max", 100, 64, TEntryMaskFilter.Float, true, "UnitCO2max", 100);
      }

      // remember text for user defined fuels to avoid evaluation on exit
      m_strO2Ref = m_fuelData[selectedIndex].strO2Bezug;
      // Together with m_strO2Ref above, these keep the device's untranslated labels. SaveFuelData
      // uses them to name the field in its range error messages.
      m_strCO2max = m_fuelData[selectedIndex].strCO2max;
      m_strVAG = m_fuelData[selectedIndex].strVAG;
      m_strVLmin = m_fuelData[selectedIndex].strVLmin;
      m_strHu = m_fuelData[selectedIndex].strHu;
      m_strH2O = m_fuelData[selectedIndex].strH2O;

      // add user defined fuels fields
      if ( m_fuelData[selectedIndex].UserFuel)
      {
        m_entryMask.AddLineTextLabel(m_fuelData[selectedIndex].strVAG, "VAG", 100, 64, TEntryMaskFilter.Float, true, "LimitsVAG", 100);
        m_entryMask.AddLineTextLabel(m_fuelData[selectedIndex].strHu, "Hu", 100, 64, TEntryMaskFilter.Float, true, "LimitsHu", 100);
        m_entryMask.AddLineTextLabel(m_fuelData[selectedIndex].strVLmin, "VLmin", 100, 64, TEntryMaskFilter.Float, true, "LimitsVLmin", 100);
        m_entryMask.AddLineTextLabel(m_fuelData[selectedIndex].strH2O, "H2O", 100, 64, TEntryMaskFilter.Float, true, "LimitsH2O", 100);

        // type depending names
        if ( m_fuelData[selectedIndex].strQA1.Length > 0 )
        {
          // check if qi (dargestellt als A2)
          if ( m_fuelData[selectedIndex].strQA1.ToUpperInvariant() == "A2" )
            m_lossCoeffType = TLossCoeffType.TLC_QI;
          // check if QNetto uns Qbrutto (dargestellt als KGR) (only possible VCSO_USA)
          if ( m_fuelData[selectedIndex].strQA1.ToUpperInvariant() == "KGR" )
            m_lossCoeffType = TLossCoeffType.TLC_VCSO;

          // A coefficient line is added only when the device sent a label for it. An empty label
          // hides that coefficient.
          m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA1, "QA1", 100, 64, TEntryMaskFilter.Float, true );
        }

        if ( m_fuelData[selectedIndex].strQA2.Length > 0 )
        m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA2, "QA2", 100, 64, TEntryMaskFilter.Float, true);
        // QA3 and QA4 appear only for TLC_VCSO, which a QA1 label "KGR" (any case) sets. "A2" in
        // QA1 sets TLC_QI, and a QA9 label "FD" later sets TLC_EURGALILEO. The last match wins.
        if ( m_lossCoeffType == TLossCoeffType.TLC_VCSO )
        {
          if ( m_fuelData[selectedIndex].strQA3.Length > 0 )
            m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA3, "QA3", 100, 64, TEntryMaskFilter.Float, true );
          if ( m_fuelData[selectedIndex].strQA4.Length > 0 )
            m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA4, "QA4", 100, 64, TEntryMaskFilter.Float, true );
        }
        if ( m_fuelData[selectedIndex].strQA5.Length > 0 )
          m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA5, "QA5", 100, 64, TEntryMaskFilter.Float, true );
        if ( m_fuelData[selectedIndex].strQA6.Length > 0 )
          m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA6, "QA6", 100, 64, TEntryMaskFilter.Float, true );
        if ( m_fuelData[selectedIndex].strQA7.Length > 0 )
          m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA7, "QA7", 100, 64, TEntryMaskFilter.Float, true );
        if ( m_fuelData[selectedIndex].strQA8.Length > 0 )
          m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA8, "QA8", 100, 64, TEntryMaskFilter.Float, true );
        if ( m_fuelData[selectedIndex].strQA9.Length > 0 )
        {
          // check if qi, than it is QD
          if ( m_fuelData[selectedIndex].strQA9.ToUpperInvariant() == "FD" )
            m_lossCoeffType = TLossCoeffType.TLC_EURGALILEO;

          m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA9, "QA9", 100, 64, TEntryMaskFilter.Float, true );
        }
        if ( m_fuelData[selectedIndex].strQA10.Length > 0 )
          m_entryMask.AddLineText( m_fuelData[selectedIndex].strQA10, "QA10", 100, 64, TEntryMaskFilter.Float, true );

        // Added only for user fuels, like the "Name" line. SaveFuelData reads "Name" and "IsGas"
        // only for user fuels as well.
        m_entryMask.AddLineComboTranslate( Localize.GetText( m_rm, "Label.IsGas.Text" ), "IsGas", 100, 64, lTreeField );
      }

      // generate fielflist
      FieldList fields = new FieldList();
      fields.AddField( "Name", m_fuelData[selectedIndex].Name );
      // Decimal places are F1 for CO2max and O2Ref, F2 for the user fuel values and F4 for QA1 to
      // QA10. For example, 12.345 shows as "12.3" and is saved back as 12.3 once the mask is
      // edited.
      fields.AddField( "CO2max", m_fuelData[selectedIndex].fCO2max.ToString( "F1" ) );
      fields.AddField( "O2Ref", m_fuelData[selectedIndex].fO2Bezug.ToString( "F1" ) );
      // The range text is built from the same constants SaveFuelData checks, e.g. "% (0.0 ...
      // 25.5)" for CO2max. The decimal separator follows the current culture.
      fields.AddField( "UnitCO2max", "% (" + fMinCO2max.ToString( "F1" ) + " ... " + fMaxCO2max.ToString( "F1" ) + ")" );
      fields.AddField( "UnitO2Ref", "% (" + fMinO2Ref.ToString( "F1" ) + " ... " + fMaxO2Ref.ToString( "F1" ) + ")" );
      fields.AddField( "VAG", m_fuelData[selectedIndex].fVAG.ToString( "F2" ) );
      fields.AddField( "Hu", m_fuelData[selectedIndex].fHu.ToString( "F2" ) );
      fields.AddField( "VLmin", m_fuelData[selectedIndex].fVLmin.ToString( "F2" ) );
      fields.AddField( "H2O", m_fuelData[selectedIndex].fH2O.ToString( "F2" ) );
      fields.AddField( "QA1", m_fuelData[selectedIndex].fQA1.ToString( "F4" ) );
      fields.AddField( "QA2", m_fuelData[selectedIndex].fQA2.ToString( "F4" ) );
      fields.AddField( "QA3", m_fuelData[selectedIndex].fQA3.ToString( "F4" ) );
      fields.AddField( "QA4", m_fuelData[selectedIndex].fQA4.ToString( "F4" ) );
      fields.AddField( "QA5", m_fuelData[selectedIndex].fQA5.ToString( "F4" ) );
      fields.AddField( "QA6", m_fuelData[selectedIndex].fQA6.ToString( "F4" ) );
      fields.AddField( "QA7", m_fuelData[selectedIndex].fQA7.ToString( "F4" ) );
      fields.AddField( "QA8", m_fuelData[selectedIndex].fQA8.ToString( "F4" ) );
      fields.AddField( "QA9", m_fuelData[selectedIndex].fQA9.ToString( "F4" ) );
      fields.AddField( "QA10", m_fuelData[selectedIndex].fQA10.ToString( "F4" ) );
      fields.AddField( "IsGas", m_fuelData[selectedIndex].FuelType.ToString() );
      fields.AddField( "LimitsVAG", "(" + fMinVAG.ToString("F2") + " ... " + fMaxVAG.ToString("F2") + ")" );
      fields.AddField( "LimitsHu", "(" + fMinHu.ToString("F2") + " ... " + fMaxHu.ToString("F2") + ")" );
      fields.AddField( "LimitsVLmin", "(" + fMinVLmin.ToString("F2") + " ... " + fMaxVLmin.ToString("F2") + ")" );
      fields.AddField( "LimitsH2O", "(" + fMinH2O.ToString("F2") + " ... " + fMaxH2O.ToString("F2") + ")" );

      // Fill data to the mask
      m_entryMask.Fill( fields );

      // Set only after the mask is complete, so SaveFuelData never reads a half-built mask into
      // this fuel.
      m_iActualFuel = selectedIndex;
      // Filling the mask is not an edit. Only text typed afterwards sets this flag.
      m_bFuelChanged = false;

      // The coefficient button may have been shown or hidden above, so the layout is recomputed.
      OnResizePage( this, EventArgs.Empty );

      m_bReadData--;
    }
    /// <summary>
    /// Called if text in one of the active text lines is changed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnTextChanged( object sender, EventArgs e )
    {
      if ( m_bReadData>0 )  // during read data doesn't make sense
        return;

      // Marks that the mask differs from the array. SaveFuelData copies nothing while this is
      // false.
      m_bFuelChanged = true;

      // call mother method
      OnValuesChanged();
    }

    /// <summary>
    /// Called on pushing the dialog button "user defined fuels"
    /// Opens a dialog to enter more specific fuel settings.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnFuelCoeff(object sender, EventArgs e)
    {
      // Create dialog box and show it
      UserFuelDialog ufDialog = new UserFuelDialog( 330, m_lossCoeffType );
      // On cancel the mask is left unchanged.
      if ( ufDialog.ShowDialog() != DialogResult.OK )
        return;

      // write results in the internal fields
      FieldList lFields = new FieldList();
      lFields.AddField( "CO2max", ufDialog.CO2max.ToString( "F1" ) );
      lFields.AddField( "VAG", ufDialog.VAGmin.ToString( "F2" ) );
      lFields.AddField( "Hu", ufDialog.Hu.ToString( "F2" ) );
      lFields.AddField( "VLmin", ufDialog.VLmin.ToString( "F2" ) );
      lFields.AddField( "H2O", ufDialog.H2Omaxtr.ToString( "F2" ) );

      // The meaning of the QA fields depends on the type the dialog returns. For VCSO and
      // EURGALILEO, QA8 is fixed to "1". Unused slots get empty text, which SaveFuelData cannot
      // convert and so stores as 0.
      switch ( ufDialog.TLossCoeffType )
      {
        case TLossCoeffType.TLC_VCSO:
        case TLossCoeffType.TLC_EURGALILEO:
          lFields.AddField( "QA1", ufDialog.Kgr.ToString( "F4" ) );
          lFields.AddField( "QA2", ufDialog.Knet.ToString( "F4" ) );
          lFields.AddField( "QA3", ufDialog.Qgr.ToString( "F4" ) );
          lFields.AddField( "QA4", ufDialog.Qnet.ToString( "F4" ) );
          lFields.AddField( "QA5", ufDialog.K1.ToString( "F4" ) );
          lFields.AddField( "QA6", ufDialog.H.ToString( "F4" ) );
          lFields.AddField( "QA7", ufDialog.MH2O.ToString( "F4" ) );
          lFields.AddField( "QA8", "1" );
          lFields.AddField( "QA9", String.Empty );
          lFields.AddField( "QA10", ufDialog.SO2max.ToString( "F2" ) );
          break;
        case TLossCoeffType.TLC_A1B:
        case TLossCoeffType.TLC_QI:
        default:
          lFields.AddField( "QA1", ufDialog.A2.ToString( "F4" ) );
          lFields.AddField( "QA2", ufDialog.B.ToString( "F4" ) );
          lFields.AddField( "QA3", String.Empty );
          lFields.AddField( "QA4", String.Empty );
          lFields.AddField( "QA5", ufDialog.Cwd.ToString( "F4" ) );
          lFields.AddField( "QA6", ufDialog.C1.ToString( "F4" ) );
          lFields.AddField( "QA7", ufDialog.C2.ToString( "F4" ) );
          lFields.AddField( "QA8", ufDialog.Dqi.ToString( "F4" ) );
          lFields.AddField( "QA9", String.Empty );
          lFields.AddField( "QA10", ufDialog.SO2max.ToString( "F2" ) );
          break;
      }

      // update dialogs
      m_entryMask.Fill( lFields );
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Called to save the actual fuels parameter
    /// </summary>
    private Boolean SaveFuelData()
    {
      // Each guard returns true because there is nothing to save: nothing edited, no fuel shown,
      // no array, or the mask is being filled by code.
      if ( m_bFuelChanged == false )
        return true;

      if ( m_iActualFuel < 0 )
        return true;

      if ( m_fuelData == null )
        return true;

      if ( m_bReadData>0 )
        return true;

      // get data out of entry mask
      FieldList lMask = new FieldList();
      m_entryMask.Read( lMask );

      try
      {
        // A CO2max or O2Ref text that cannot be converted ends in the outer catch, which returns
        // false without a message. Conversion uses the current culture, the same one used to
        // format the values.
        float fCO2max = Convert.ToSingle( lMask.GetField( "CO2max" ) );
        float fO2ref = Convert.ToSingle( lMask.GetField( "O2Ref" ) );

        // Bounds are inclusive. For CO2max, 25.5 is accepted and 25.51 is not.
        if ( fCO2max < fMinCO2max || fCO2max > fMaxCO2max )
        {
          Error.showErrorText( m_rm, 21013, m_strCO2max );
          return false;
        }
        if ( fO2ref < fMinO2Ref || fO2ref > fMaxO2Ref )
        {
          Error.showErrorText( m_rm, 21013, m_strO2Ref );
          return false;
        }
        //Check if O2 ref value must be set since UsesGlobalO2RefValue is true
        SetO2RefForUSA( fO2ref );

        // values for user defined fuels
        if ( m_fuelData[m_iActualFuel].UserFuel == true )
        {
          // Each value gets its own try, so a conversion error names that field. None of the four
          // is written to the array until all of them pass.
          float fVAG = float.MaxValue;
          float fHu = float.MaxValue;
          float fVLmin = float.MaxValue;
          float fH2Omaxtr = float.MaxValue;

          try
          {
            fVAG = Convert.ToSingle( lMask.GetField( "VAG" ) );
            if ( fVAG < fMinVAG || fVAG > fMaxVAG )
            {
              Error.showErrorText( m_rm, 21013, m_strVAG );
              return false;
            }
          }
          catch
          {
            Error.showErrorText( m_rm, 21013, m_strVAG );
            return false;
          }

          try
          {
            fHu = Convert.ToSingle( lMask.GetField( "Hu" ) );
            if ( fHu < fMinHu || fHu > fMaxHu )
            {
              Error.showErrorText( m_rm, 21013, m_strHu );
              return false;
            }
          }
          catch
          {
            Error.showErrorText( m_rm, 21013, m_strHu );
            return false;
          }
          try
          {
            fVLmin = Convert.ToSingle( lMask.GetField( "VLmin" ) );
            if ( fVLmin < fMinVLmin || fVLmin > fMaxVLmin )
            {
              Error.showErrorText( m_rm, 21013, m_strVLmin );
              return false;
            }
          }
          catch
          {
            Error.showErrorText( m_rm, 21013, m_strVLmin );
            return false;
          }
          try
          {
            fH2Omaxtr = Convert.ToSingle( lMask.GetField( "H2O" ) );
            if ( fH2Omaxtr < fMinH2O || fH2Omaxtr > fMaxH2O )
            {
              Error.showErrorText( m_rm, 21013, m_strH2O );
              return false;
            }
          }
          catch
          {
            Error.showErrorText( m_rm, 21013, m_strH2O );
            return false;
          }

          m_fuelData[m_iActualFuel].fVAG = fVAG;
          m_fuelData[m_iActualFuel].fHu = fHu;
          m_fuelData[m_iActualFuel].fVLmin = fVLmin;
          m_fuelData[m_iActualFuel].fH2O = fH2Omaxtr;

          // QA0-10
          m_fuelData[m_iActualFuel].fQA1 = 0;
          m_fuelData[m_iActualFuel].fQA2 = 0;
          m_fuelData[m_iActualFuel].fQA3 = 0;
          m_fuelData[m_iActualFuel].fQA4 = 0;
          m_fuelData[m_iActualFuel].fQA5 = 0;
          m_fuelData[m_iActualFuel].fQA6 = 0;
          m_fuelData[m_iActualFuel].fQA7 = 0;
          m_fuelData[m_iActualFuel].fQA8 = 0;
          m_fuelData[m_iActualFuel].fQA9 = 0;
          m_fuelData[m_iActualFuel].fQA10 = 0;

          try
          {
            // All QA values were zeroed above. A QA text that is empty or not a number leaves 0
            // instead of failing the save.
            m_fuelData[m_iActualFuel].fQA1 = Convert.ToSingle( lMask.GetField( "QA1" ) );
          }
          catch
          {
          }

          try
          {
            m_fuelData[m_iActualFuel].fQA2 = Convert.ToSingle( lMask.GetField( "QA2" ) );
          }
          catch
          {
          }

          try
          {
            m_fuelData[m_iActualFuel].fQA3 = Convert.ToSingle( lMask.GetField( "QA3" ) );
          }
          catch
          {
          }

          try
          {
            m_fuelData[m_iActualFuel].fQA4 = Convert.ToSingle( lMask.GetField( "QA4" ) );
          }
          catch
          {
          }

          try
          {
            m_fuelData[m_iActualFuel].fQA5 = Convert.ToSingle( lMask.GetField( "QA5" ) );
          }
          catch
          {
          }

          try
          {
            m_fuelData[m_iActualFuel].fQA6 = Convert.ToSingle( lMask.GetField( "QA6" ) );
          }
          catch
          {
          }

          try
          {
            m_fuelData[m_iActualFuel].fQA7 = Convert.ToSingle( lMask.GetField( "QA7" ) );
          }
          catch
          {
          }

          try
          {
            m_fuelData[m_iActualFuel].fQA8 = Convert.ToSingle( lMask.GetField( "QA8" ) );
          }
          catch
          {
          }

          try
          {
            m_fuelData[m_iActualFuel].fQA9 = Convert.ToSingle( lMask.GetField( "QA9" ) );
          }
          catch
          {
          }

          try
          {
            m_fuelData[m_iActualFuel].fQA10 = Convert.ToSingle( lMask.GetField( "QA10" ) );
          }
          catch
          {
          }

          m_fuelData[m_iActualFuel].Name = lMask.GetField( "Name" );
          // A key outside the combo list makes int.Parse throw, and the outer catch returns false.
          m_fuelData[m_iActualFuel].FuelType = int.Parse ( lMask.GetField( "IsGas" ) );
        }

        m_fuelData[m_iActualFuel].fCO2max = fCO2max;
        m_fuelData[m_iActualFuel].fO2Bezug = fO2ref;
        // Flags this fuel for the device write in Apply. ResetChangedFlags clears the flag.
        m_fuelData[m_iActualFuel].Changed = true;

        m_bFuelChanged = true;
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sets O2Ref value for all fuels, and all the fuels are flagged as changed, in case the device is FW USA and it has a single global value
    /// for oxygen reference, so this process is completely transparent to the user.
    /// </summary>
    /// <param name="fO2ref">Value of the O2 reference that the user selected</param>
    private void SetO2RefForUSA( float fO2ref )
    {
      // First -> Should we set the O2 value for all fuels?
      if ( !m_bUseGlobalO2Ref.HasValue )
        m_bUseGlobalO2Ref = m_device.UsesGlobalO2RefValue;

      // The device is asked once per tab visit, and OnSelectedTabChanged clears the cached answer.
      // With a global value, every fuel gets the new O2 reference, not just the one shown.
      if ( m_bUseGlobalO2Ref.GetValueOrDefault() )
      {
        // We set a default value for all fuels
        for ( int i = 0; i < this.m_fuelData.Length; i++ )
        {
          this.m_fuelData[i].fO2Bezug = fO2ref;
        }
      }
    }
    #endregion
  } // end of class TabPageFuel
} // end of namespace
