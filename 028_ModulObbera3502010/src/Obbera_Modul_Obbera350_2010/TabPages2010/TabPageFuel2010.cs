/*
 * Shows and edits the fuel table of a connected instrument on a configuration tab page. Init
 * builds a list of fuel names, an entry mask for the selected fuel's values, a combo box that
 * picks the active fuel, and two buttons. FillList reads the fuel array from the device into both
 * the list and the combo. Selecting another fuel first writes pending mask edits back into the
 * shared array through SaveFuelData and then rebuilds the mask. Apply saves the last edits, marks
 * only the combo's fuel as active and writes the whole array back to the device. The counter
 * m_bReadData keeps the change handlers quiet while the code fills controls itself.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using ElnoRex;
using ElnoRex.Obbera350_2010;

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
  internal class TabPageFuel2010 : TabPageConfig2010
  {
    // members
    private System.Resources.ResourceManager m_rm;
    private Database m_database;

    private System.Windows.Forms.ListView m_listView;
    private Obbera.UI.Controls.TEntryMask m_entryMask;
    private System.Windows.Forms.Panel m_panelEntryMask;
    private Obbera.UI.Controls.TButtonX m_buttonDefault;
    private Obbera.UI.Controls.TButtonX m_buttonFuelCoeff;
    /// <summary>
    /// Array read from the device in FillList, or null before a read. Its indices match list rows
    /// and combo items one to one because the same loop fills all of them, and SaveFuelData relies
    /// on this when it renames a fuel.
    /// </summary>
    private FuelData350_2010[] m_fuelData;

    /// <summary>
    /// These bounds serve two purposes: SaveFuelData validates against them, and OnFuelChanged
    /// shows them as the range text next to each field, for example "% (0.0 ... 25.0)".
    /// </summary>
    private readonly float fMinO2Ref = 0.0f;

    private readonly float fMaxO2Ref = 25.0f;

    private readonly float fMinCO2max = 0.0f;

    private readonly float fMaxCO2max = 25.5f;
    private Obbera.UI.Controls.TLabel m_labelActualFuel;
    private Obbera.UI.Controls.TComboBox m_comboActualFuel;

    /// <summary>
    /// Counter that is raised while controls are filled by code. While it is above zero,
    /// OnFuelChanged, OnTextChanged and OnActualFuelChanged return at once, and SaveFuelData saves
    /// nothing.
    /// </summary>
    private int m_bReadData;
    /// <summary>
    /// Index of the fuel currently shown in the mask, or -1 when none is shown. SaveFuelData and
    /// OnButtonDefault do nothing while it is negative.
    /// </summary>
    private int m_iActualFuel;
    /// <summary>
    /// Set by typing in the mask and cleared after the mask is rebuilt. SaveFuelData writes values
    /// back only while this is set.
    /// </summary>
    private bool m_bFuelChanged;

    // construction/destruction
    public TabPageFuel2010(ResourceManager rm, Database database): base()
    {
      m_rm = rm;
      m_database = database;

      m_fuelData = null;
      m_bReadData = 0;
      m_iActualFuel = -1;

      this.Text = Localize.GetText(m_rm, "Tab.Fuel.Text");
    }

    // delegates
    public override void Init()
    {
      base.Init();

      // avoid flashes
      base.Visible = false;

      // init list view
      m_listView = new System.Windows.Forms.ListView();
      m_listView.View = System.Windows.Forms.View.Details;
      m_listView.FullRowSelect = true;
      m_listView.GridLines = true;
      m_listView.HideSelection = false;
      m_listView.Activation = System.Windows.Forms.ItemActivation.Standard;
      m_listView.LabelEdit = false;
      m_listView.MultiSelect = false;
      m_listView.Left = 10;
      m_listView.Top = 10;
      m_listView.Width = 200;
      m_listView.Height = 180;

      // self
      m_listView.SelectedIndexChanged += new EventHandler(this.OnFuelChanged);

      // add column
      m_listView.Columns.Add(Localize.GetText(m_rm, "Column.Fuels.Text"), -2, HorizontalAlignment.Left);

      this.TabPage.Controls.Add(m_listView);

      // masked edit
      m_panelEntryMask = new Panel();
      m_panelEntryMask.Left = m_listView.Right + 30;
      m_panelEntryMask.Top = m_listView.Top;
      m_panelEntryMask.BackColor = Color.Transparent;
      // AutoScroll lets the mask grow taller than the panel, whose height OnResizePage caps so
      // that it ends above the buttons.
      m_panelEntryMask.AutoScroll = true;
      // self
      this.TabPage.Controls.Add(m_panelEntryMask);


      m_entryMask = new Obbera.UI.Controls.TEntryMask();
      // self
      m_entryMask.Left = 0;
      m_entryMask.Top = 0;

      // self
      m_entryMask.TextChanged += new System.EventHandler(this.OnTextChanged);


      m_panelEntryMask.Controls.Add(m_entryMask);


      // add actual fuel label and combo box

      m_labelActualFuel = new TLabel();
      m_labelActualFuel.AutoSize = true;
      m_labelActualFuel.Text = Localize.GetText(m_rm, "Label.ActualFuel.Text");
      m_labelActualFuel.Top = m_listView.Top;

      // self
      this.TabPage.Controls.Add(m_labelActualFuel);


      m_comboActualFuel = new Obbera.UI.Controls.TComboBox();
      m_comboActualFuel.Top = m_labelActualFuel.Bottom + 6;
      m_comboActualFuel.Width = 200;

      // self
      m_comboActualFuel.SelectedIndexChanged += new EventHandler(this.OnActualFuelChanged);
      // DropDownList allows only the fuel names added in FillList, so Apply always compares one of
      // those names.
      m_comboActualFuel.DropDownStyle = ComboBoxStyle.DropDownList;

      this.TabPage.Controls.Add(m_comboActualFuel);


      // buttons: 

      m_buttonDefault = new TButtonX(m_rm, "DefaultSettings");
      m_buttonDefault.Left = m_panelEntryMask.Left;

      // self
      m_buttonDefault.Click += new EventHandler(this.OnButtonDefault);

      this.TabPage.Controls.Add(m_buttonDefault);

      m_buttonFuelCoeff = new TButtonX(m_rm, "FuelCoeff");

      // self
      m_buttonFuelCoeff.Click += new EventHandler(this.OnFuelCoeff);

      this.TabPage.Controls.Add(m_buttonFuelCoeff);

      // The vertical placement of the buttons and the horizontal placement of the label and combo
      // are set only in OnResizePage, so the layout depends on this handler running.
      this.TabPage.Resize += new EventHandler(this.OnResizePage);
    }
    /// <summary>
    /// Lays out the page from BottomUserArea. The list runs down to that bottom edge. The mask
    /// panel stops 10 px above the default button and is as wide as the mask plus 30. The label and
    /// combo sit 20 px right of the panel. OnFuelChanged calls this again after the mask changes
    /// size.
    /// </summary>
    private void OnResizePage(object sender, EventArgs e)
    {
      this.Resize();

      // list view
      m_listView.Height = BottomUserArea - m_listView.Top;
      // entry mask
      m_panelEntryMask.Height = BottomUserArea - m_panelEntryMask.Top - m_buttonDefault.Height - 10;
      m_panelEntryMask.Width = m_entryMask.Width + 30;
      // actual fuel label and combo
      m_labelActualFuel.Left = m_panelEntryMask.Right + 20;
      m_comboActualFuel.Left = m_labelActualFuel.Left;

      // buttons
      m_buttonDefault.Top = BottomUserArea - m_buttonDefault.Height;


      m_buttonFuelCoeff.Top = m_buttonDefault.Top;
      m_buttonFuelCoeff.Left = m_buttonDefault.Right + 15;
    }

    private void OnValueChanged(object sender, System.EventArgs eventArgs)
    {
      IsDirty = true;
    }

    protected override void FillList()
    {
      // State is reset before reading, so an early return or a failed read leaves no stale fuels
      // behind.
      m_fuelData = null;
      m_listView.Items.Clear();
      m_comboActualFuel.Items.Clear();

      m_iActualFuel = -1;

      InfoBox.Text = Localize.GetText(m_rm, "Infobox.Fuel.Text") + " " +
        Localize.GetText(m_rm, "Infobox.Fuel1.Text");

      // The page is shown only for a connected messbox of type Obbera350XL.
      if (Messbox != null && Connected)
      {
        switch (Messbox.DeviceType)
        {
          case DeviceType.Obbera350XL:
            this.Visible = true;
            break;
          default:
            this.Visible = false;
            break;
        }
      }
      else
      {
        this.Visible = false;
      }
      // A page that is visible but not selected stays empty, and so does a page for Protocol or
      // DevconnMobile devices.
      if (!Connected || Messbox == null 
        || Device.DeviceType == DeviceType.Protocol || Device.DeviceType == DeviceType.DevconnMobile || !Selected)
        return;

      // The page is hidden while it is rebuilt. Every path after this point shows it again, either
      // at the early return or at the end.
      TabPage.Hide();
      // read fuels from instrument
      try
      {
        // Directs the following device calls to this messbox's CAN id.
        m_device.CanID = Messbox.CanID;

        // Vor-/Nachkatmessung ist aktuell gewählt: buttons deaktivieren
        if (m_device.CurrentMeasType.IsBeforeAfterCat)
        {
          // Vorkatmessung ausgewählt?
          if (m_device.ActivePrograme == Constants350.INACTIVE_MEASPROG_ID)
          {
            m_device.MeasMode = MeasMode.BeforeCatFuel;
          }
          else
          {
            // A before/after-cat measurement is selected while a measurement program is active.
            // Only this info text is shown, and every fuel control is hidden.
            InfoBox.Text = Localize.GetText(m_rm, "Infobox.NotVKNK.Text");
            m_buttonDefault.Visible = false;
            m_buttonFuelCoeff.Visible = false;
            m_entryMask.Visible = false;
            m_labelActualFuel.Visible = false;
            m_listView.Visible = false;
            m_comboActualFuel.Visible = false;
            TabPage.Show();
            return;
          }
        }

        m_buttonDefault.Visible = true;
        m_buttonFuelCoeff.Visible = true;
        m_entryMask.Visible = true;
        m_labelActualFuel.Visible = true;
        m_listView.Visible = true;
        m_comboActualFuel.Visible = true;

        m_fuelData = m_device.FuelList;

        // Filling is guarded so that setting the combo's SelectedIndex does not mark the page
        // dirty. If several fuels are flagged active, the last one stays selected.
        m_bReadData++;
        for (int i = 0; i < m_fuelData.Length; i++)
        {
          m_listView.Items.Add(m_fuelData[i].Name);
          m_comboActualFuel.Items.Add(m_fuelData[i].Name);
          if (m_fuelData[i].IsActive)
          {
            m_comboActualFuel.SelectedIndex = m_comboActualFuel.Items.Count - 1;
          }
        }
        m_bReadData--;

        // select first item
        if (m_listView.Items.Count > 0)
        {
          // By this point m_bReadData is back to its earlier value, so this selection runs
          // OnFuelChanged and builds the mask for the first fuel.
          m_listView.Items[0].Selected = true;
        }
        m_listView.Show();
      }
      catch
      {
        // Any failure while reading hides only the list; the mask, combo and buttons keep their
        // visibility.
        m_listView.Hide();
      }
      TabPage.Show();
    }


    public override ApplyStatus Apply()
    {
      ApplyStatus status = ApplyStatus.OK;

      // save changes of actual selected fuel
      if (!this.SaveFuelData())
        return ApplyStatus.Failed;

      // A failed SaveFuelData returns Failed before anything is sent to the device, and the dirty
      // flag stays as it is.
      if (this.IsDirty)
      {
        if (this.Device.StatusBox != StatusBox.Ready)
        {
          // The device is not Ready, so nothing is written and IsDirty stays true. The edits are
          // kept for a later Apply.
          status = ApplyStatus.MeasurementRunning;
        }
        else
        {
          try
          {
            // When nothing is selected, fuelName is null, no name matches, and every fuel becomes
            // inactive. When names are duplicated, every fuel with the matching name becomes
            // active.
            string fuelName = m_comboActualFuel.SelectedItem == null ? null : m_comboActualFuel.SelectedItem.ToString();

            for (int i = 0; i < m_fuelData.Length; i++)
            {
              bool oldValue = m_fuelData[i].IsActive;

              if (m_fuelData[i].Name == fuelName)
              {
                m_fuelData[i].IsActive = true;
              }
              else
              {
                m_fuelData[i].IsActive = false;
              }

              // This marks Changed only when the active flag flips. Value edits already set
              // Changed in SaveFuelData or OnButtonDefault.
              if (oldValue != m_fuelData[i].IsActive)
              {
                m_fuelData[i].Changed = true;
              }
            }//End For

            m_device.FuelList = m_fuelData;

            // all changes are finished, set the flags correspondingly
            this.ResetChangedFlags();
            IsDirty = false;
          }
          catch (DeviceException)
          {
            // Only a DeviceException becomes Failed, and IsDirty then stays true. Other exceptions
            // propagate to the caller.
            status = ApplyStatus.Failed;
          }
        }//End Else
      }

      return status;
    }

    // reset changed flag in all fuels
    private void ResetChangedFlags()
    {
      for (int i = 0; i < m_fuelData.Length; i++)
      {
        m_fuelData[i].Changed = false;
      }
    }


    /// <summary>
    /// SaveFuelData runs first so edits to the previously shown fuel reach the array before the
    /// mask is cleared. Its result is not checked here, so the mask is rebuilt even when validation
    /// reports an error.
    /// </summary>
    private void OnFuelChanged(object sender, System.EventArgs e)
    {
      if (m_bReadData > 0)
        return;

      // save old values in list
      SaveFuelData();

      m_iActualFuel = -1;
      // With nothing selected, the mask stays empty and m_iActualFuel stays -1.
      m_entryMask.Clear();

      if (m_listView.SelectedIndices.Count < 1)
        return;

      // Guarded so that TextChanged events raised while the mask is filled do not set
      // m_bFuelChanged or IsDirty.
      m_bReadData++;

      int index = m_listView.SelectedIndices[0];
      // Only user fuels get an editable Name row.
      if (m_fuelData[index].UserFuel)
        m_entryMask.AddLineText(Localize.GetText(m_rm, "Label.FuelName.Text"), "Name", 100, 20, TEntryMaskFilter.AllChars, true);

      // Test gases get no O2 reference or CO2max rows.
      if (!m_fuelData[index].IsTestgas)
      {
        m_entryMask.AddLineTextLabel(Localize.GetText(m_rm, "Label.O2Base.Text"), "O2Ref", 100, 64, TEntryMaskFilter.DigitsDecimal, true, "UnitO2Ref", 100);
        m_entryMask.AddLineTextLabel(Localize.GetText(m_rm, "Label.CO2max.Text"), "CO2max", 100, 64, TEntryMaskFilter.DigitsDecimal, true, "UnitCO2max", 100);
      }

      // Values are keyed by the same names as the mask rows. CO2max and O2Ref are shown with one
      // decimal, and coefficients with four.
      FieldList fieldList = new FieldList();
      fieldList.AddField("Name", m_fuelData[index].Name);
      fieldList.AddField("CO2max", m_fuelData[index].CO2Max.ToString("F1"));
      fieldList.AddField("O2Ref", m_fuelData[index].O2Bezug.ToString("F1"));
      fieldList.AddField("UnitCO2max", "% (" + fMinCO2max.ToString("F1") + " ... " + fMaxCO2max.ToString("F1") + ")");
      fieldList.AddField("UnitO2Ref", "% (" + fMinO2Ref.ToString("F1") + " ... " + fMaxO2Ref.ToString("F1") + ")");

      if (m_fuelData[index].UserFuel)
      {
        for (int i = 0; i < m_fuelData[index].Coeff.Length; i++)
        {
          // Only coefficients with a non-empty name get a row. That name serves as both the label
          // and the field key.
          if (m_fuelData[index].CoeffName[i].Length > 0)
          {
            m_entryMask.AddLineText(m_fuelData[index].CoeffName[i], m_fuelData[index].CoeffName[i], 100, 64, TEntryMaskFilter.DigitsDecimal, true);
            fieldList.AddField(m_fuelData[index].CoeffName[i], m_fuelData[index].Coeff[i].ToString("F4"));
          }
        }
        m_buttonFuelCoeff.Enabled = true;
      }
      else
      {
        m_buttonFuelCoeff.Enabled = false;
      }

      m_entryMask.Fill(fieldList);

      m_iActualFuel = index;
      m_bFuelChanged = false;
      m_bReadData--;

      // The mask's size may have changed, so the layout is recalculated.
      this.OnResizePage(this, EventArgs.Empty);
    }

    private void OnTextChanged(object sender, System.EventArgs e)
    {
      if (m_bReadData > 0)
        return;

      m_bFuelChanged = true;
      IsDirty = true;
    }

    private void OnActualFuelChanged(object sender, System.EventArgs e)
    {
      if (m_bReadData > 0)
        return;

      IsDirty = true;
    }

    /// <summary>
    /// Restores the default O2 reference and CO2max for the shown fuel; coefficients are left as
    /// they are. m_bFuelChanged is cleared before OnFuelChanged runs, so its SaveFuelData call
    /// cannot overwrite the defaults with the old mask text. The mask is then redisplayed from the
    /// array, and only after that is the fuel marked Changed.
    /// </summary>
    private void OnButtonDefault(object sender, System.EventArgs e)
    {
      // check if fuel selected
      if (m_iActualFuel < 0)
        return;

      m_fuelData[m_iActualFuel].O2Bezug = m_fuelData[m_iActualFuel].O2BezugDef;
      // If the first fuel uses A2BC1C2CwdDqi coefficients, the default O2 reference is copied to
      // every fuel.
      SetO2RefForUSA(m_fuelData[m_iActualFuel].O2BezugDef);

      m_fuelData[m_iActualFuel].CO2Max = m_fuelData[m_iActualFuel].CO2MaxDef;
      m_bFuelChanged = false;
      OnFuelChanged(this, EventArgs.Empty);
      m_fuelData[m_iActualFuel].Changed = true;
      IsDirty = true;
    }

    /// <summary>
    /// Opens the coefficient dialog for the shown fuel's loss coefficient type. On OK, the returned
    /// values are put into the mask only; they reach m_fuelData later through SaveFuelData.
    /// </summary>
    private void OnFuelCoeff(object sender, System.EventArgs e)
    {
      UserFuelDialog dlg = new UserFuelDialog(TMemDeviceType.Obbera350_2010, m_fuelData[m_iActualFuel].LossCoeffType);

      if (DialogResult.OK != dlg.ShowDialog())
      {
        return;
      }

      // display losscoeff-values information
      FieldList fieldList = new FieldList();
      fieldList.AddField("CO2max", dlg.CO2max.ToString("F1"));
      fieldList.AddField("VAG", dlg.VAGmin.ToString("F4"));
      fieldList.AddField("Hu", dlg.Hu.ToString("F4"));
      fieldList.AddField("VLMin", dlg.VLmin.ToString("F4"));
      fieldList.AddField("H2Omax", dlg.H2Omaxtr.ToString("F4"));
      fieldList.AddField("SO2max", dlg.SO2max.ToString("F4"));

      // The A2BC1C2CwdDqi branch and the AfBCdDqi/default branch fill the same six keys.
      switch (dlg.TLossCoeffType)
      {
        case TLossCoeffType.HuKgrKnetQgrQnetH2O:
          {
            fieldList.AddField("Kgr", dlg.Kgr.ToString("F4"));
            fieldList.AddField("Knet", dlg.Knet.ToString("F4"));
            fieldList.AddField("Qgr", dlg.Qgr.ToString("F4"));
            fieldList.AddField("Qnet", dlg.Qnet.ToString("F4"));
            fieldList.AddField("K1", dlg.K1.ToString("F4"));
            fieldList.AddField("H", dlg.H.ToString("F4"));
            fieldList.AddField("MH20", dlg.MH2O.ToString("F4"));
            break;
          }
        case TLossCoeffType.A2BC1C2CwdDqi:
          {
            fieldList.AddField("A2", dlg.A2.ToString("F4"));
            fieldList.AddField("B", dlg.B.ToString("F4"));
            fieldList.AddField("C1", dlg.C1.ToString("F4"));
            fieldList.AddField("C2", dlg.C2.ToString("F4"));
            fieldList.AddField("Cwd", dlg.Cwd.ToString("F4"));
            fieldList.AddField("Dqi", dlg.Dqi.ToString("F4"));
            break;
          }
        case TLossCoeffType.AfBCdDqi:
        default:
          {
            fieldList.AddField("A2", dlg.A2.ToString("F4"));
            fieldList.AddField("B", dlg.B.ToString("F4"));
            fieldList.AddField("C1", dlg.C1.ToString("F4"));
            fieldList.AddField("C2", dlg.C2.ToString("F4"));
            fieldList.AddField("Cwd", dlg.Cwd.ToString("F4"));
            fieldList.AddField("Dqi", dlg.Dqi.ToString("F4"));
            break;
          }
      }
      m_entryMask.Fill(fieldList);
    }

    /// <summary>
    /// Returns true when there is nothing to save: no edit, no fuel shown, no data, or a fill in
    /// progress. Returns false when the mask check fails, a value is out of range, or conversion
    /// throws, and in those cases CO2Max and O2Bezug stay unchanged.
    /// </summary>
    private bool SaveFuelData()
    {
      if (!m_bFuelChanged)
        return true;

      if (m_iActualFuel < 0)
        return true;

      if (m_fuelData == null)
        return true;

      if (m_bReadData > 0)
        return true;

      if (!m_entryMask.Check())
        return false;

      FieldList fieldList = new FieldList();
      m_entryMask.Read(fieldList);

      try
      {
        string name = fieldList.GetField("Name");
        // An empty name keeps the old one. A new name also updates the list row and the combo item
        // at the same index.
        if (name.Length > 0)
        {
          m_fuelData[m_iActualFuel].Name = name;
          m_listView.Items[m_iActualFuel].Text = name;
          m_comboActualFuel.Items[m_iActualFuel] = name;
        }

        // check values
        float CO2max = (float)System.Convert.ToSingle(fieldList.GetField("CO2max"));
        float O2Ref = (float)System.Convert.ToSingle(fieldList.GetField("O2Ref"));

        if ((CO2max < fMinCO2max) || (CO2max > fMaxCO2max))
        {
          Error.showErrorText(m_rm, 28035, Localize.GetText(m_rm, "Label.CO2max.Text"));
          return false;
        }

        if ((O2Ref < fMinO2Ref) || (O2Ref > fMaxO2Ref))
        {
          Error.showErrorText(m_rm, 28035, Localize.GetText(m_rm, "Label.O2Base.Text"));
          return false;
        }

        // set O2.Ref in US
        SetO2RefForUSA(O2Ref);

        if (m_fuelData[m_iActualFuel].UserFuel)
        {
          // read losscoeffs
          for (int i = 0; i < m_fuelData[m_iActualFuel].Coeff.Length; i++)
          {
            if (m_fuelData[m_iActualFuel].CoeffName[i].Length > 0)
            {
              try
              {
                // A coefficient that does not parse keeps its previous value without any message.
                m_fuelData[m_iActualFuel].Coeff[i] = System.Convert.ToSingle(fieldList.GetField(m_fuelData[m_iActualFuel].CoeffName[i]));
              }
              catch
              {
              }
            }
          }
        }

        m_fuelData[m_iActualFuel].CO2Max = CO2max;
        m_fuelData[m_iActualFuel].O2Bezug = O2Ref;
        // Changed copies IsDirty, which OnTextChanged sets to true whenever it sets
        // m_bFuelChanged.
        m_fuelData[m_iActualFuel].Changed = IsDirty;
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// The loss coefficient type of the first fuel decides the behaviour: for A2BC1C2CwdDqi, every
    /// fuel gets the same O2 reference. Callers run this only with a fuel shown, so the array is
    /// not empty.
    /// </summary>
    private void SetO2RefForUSA(float fO2ref)
    {
      if (m_fuelData[0].LossCoeffType == TLossCoeffType.A2BC1C2CwdDqi)
      {
        for (int i = 0; i < m_fuelData.Length; i++)
        {
          m_fuelData[i].O2Bezug = fO2ref;
        }
      }
    }
  }
}
