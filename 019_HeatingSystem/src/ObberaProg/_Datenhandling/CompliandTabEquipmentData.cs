using String = System.String;
using Single = System.Single;
using Int32 = System.Int32;
using FloatList = System.Collections.Generic.List<float>;
using IntList = System.Collections.Generic.List<int>;
using LongList = System.Collections.Generic.List<long>;
using StringList = System.Collections.Generic.List<string>;
namespace Obbera.Modul.HeatingSystem
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Resources;
  using System.Windows.Forms;

  using SydaTia;
  using DalmeRex;
  using ElnoRex;
  using Obbera.UI.Controls;
  using ArrayList = System.Collections.ArrayList;

  /// <summary>
  /// Tab page for the compliance equipment data.
  /// </summary>
  internal class ComplianceTabEquipmentData : TabPageSystem
  {
    /// <summary>
    /// Database object
    /// </summary>
    private Database m_database = null;

    /// <summary>
    /// Resource manager.
    /// </summary>
    private ResourceManager m_rm = null;

    /// <summary>
    /// Program type.
    /// </summary>
    private ProgramType m_programType;

    /// <summary>
    /// Entry mask of tab page.
    /// </summary>
    private TEntryMask m_entryMask = null;

    /// <summary>
    /// Info box of tab page.
    /// </summary>
    private TInfoBox m_infoBox = null;

    /// <summary>
    /// Heating system ID.
    /// </summary>
    private string m_strSystemID = null;

    /// <summary>
    /// Become true if anything in the tab page changed.
    /// </summary>
    private bool m_bDirty = false;

    /// <summary>
    /// Configuration object
    /// </summary>
    private Config m_config = null;

    /// <summary>
    /// Localized equipment type names and their equipment types.
    /// </summary>
    private Dictionary<string,EquipmentType> m_EquipmentType = null;

    /// <summary>
    /// Permit units.
    /// </summary>
    private StringList m_PermitUnits = null;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="ComplianceTabEquipmentData"/> class.
    /// </summary>
    /// <param name="database">The database object.</param>
    /// <param name="rm">The resource manager.</param>
    /// <param name="programType">Program type.</param>
    /// <param name="strSystemID">The string system ID.</param>
    public ComplianceTabEquipmentData(Database database, ResourceManager rm, ProgramType programType, string strSystemID)
    {
      this.m_database = database;
      this.m_config = new Config(database);
      this.m_rm = rm;
      this.m_programType = programType;
      this.m_strSystemID = strSystemID;
      this.m_bDirty = false;
      this.Text = Localize.GetText(this.m_rm, "Tab.Compliance.EquipmentData.Text");
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public override void Init()
    {
      // create database object and get system details by system id
      HeatingSystem system = new HeatingSystem(this.m_database);
      FieldList fieldList = system.GetSystemDetails(this.m_strSystemID, false);

      this.m_entryMask = new TEntryMask();
      this.m_entryMask.Location = new Point(10, 10);
      this.m_EquipmentType = new Dictionary<string, EquipmentType>();
      this.FillEquipmentTypeList(fieldList);
      this.m_EquipmentType.Remove("");

      // entry mask on equipment data tab page
      this.m_entryMask.AddLineCombo(this.m_rm.GetString("Label.Compliance.ComplEquipment.Text"), "ComplEquipment", 300, 60, this.m_EquipmentType.Keys.ToArray(), false);
      this.m_entryMask.AddLineText(this.m_rm.GetString("Label.Compliance.ComplEquipmentId.Text"), "ComplEquipmentId", 200, 60);
      this.m_entryMask.AddLineText(this.m_rm.GetString("Label.Compliance.ComplEquipmentManufacturer.Text"), "ComplEquipmentManufacturer", 200, 60);
      this.m_entryMask.AddLineText(this.m_rm.GetString("Label.Compliance.ComplEquipmentModel.Text"), "ComplEquipmentModel", 200, 60);
      this.m_entryMask.AddLineText(this.m_rm.GetString("Label.Compliance.ComplEquipmentSerial.Text"), "ComplEquipmentSerial", 200, 60);
      fieldList.SetField("PowerUnit", "HP");
      // Com-2528: allow to manually enter horse power values
      this.m_entryMask.AddLineTextLabel(this.m_rm.GetString("Label.Compliance.ComplEquipmentSiteRated.Text"), "ComplEquipmentSiteRated", 200, 64, TEntryMaskFilter.SIGNED_NUMERIC_CHARS, false, "PowerUnit", 100);
      this.m_entryMask.AddLineText(this.m_rm.GetString("Label.Compliance.ComplEquipmentSiteRpm.Text"), "ComplEquipmentSiteRpm", 200, 60, TEntryMaskFilter.NUMERIC_CHARS, false);
      this.m_entryMask.AddLineText(this.m_rm.GetString("Label.Compliance.ComplEquipmentPermitNo.Text"), "ComplEquipmentPermitNo", 200, 60);
      this.m_entryMask.AddLineTextLabel(this.m_rm.GetString("Label.Compliance.ComplEquipmentPermitNOx.Text"), "ComplEquipmentPermitNOx", 200, 64, TEntryMaskFilter.SIGNED_NUMERIC_CHARS, false, "ComplEquipmentPermitUnit", 100);
      this.m_entryMask.AddLineTextLabel(this.m_rm.GetString("Label.Compliance.ComplEquipmentPermitCo.Text"), "ComplEquipmentPermitCo", 200, 64, TEntryMaskFilter.SIGNED_NUMERIC_CHARS, false, "ComplEquipmentPermitUnit", 100);
      this.m_PermitUnits = new StringList(this.GetConfigSelection(EQUIPMENT_PERMIT_UNIT));
      if (this.m_PermitUnits.Count <= 1)
      {
        string[] defaultEquipmentTypes = new string[] { "lb/hr", "g/bhp-hr", "ppm", "t/y", "g/kWh", "mg/m³" };
        this.m_PermitUnits = this.SaveComboBoxEntriesToConfig(defaultEquipmentTypes, EQUIPMENT_PERMIT_UNIT);
      }
      this.m_PermitUnits.Remove("");
      this.m_entryMask.AddLineCombo(
          this.m_rm.GetString("Label.Compliance.ComplEquipmentPermitUnit.Text"),
          "ComplEquipmentPermitUnit",
          200,
          60,
          this.m_PermitUnits.ToArray(),
          false);
      this.m_entryMask.AddLineTextLabel(this.m_rm.GetString("Label.Compliance.ComplEquipmentPermitLoad.Text"), "ComplEquipmentPermitLoad", 200, 64, TEntryMaskFilter.SIGNED_NUMERIC_CHARS, false, "PercentUnit", 100);
      fieldList.SetField("PercentUnit", "%");
      this.m_entryMask.AddLineTextLabel(this.m_rm.GetString("Label.Compliance.ComplEquipmentO2Correct.Text"), "ComplEquipmentO2Correct", 200, 64, TEntryMaskFilter.SIGNED_NUMERIC_CHARS, false, "PercentUnit", 100);
      this.m_entryMask.Fill(fieldList);
      this.TabPage.Controls.Add(this.m_entryMask);

      // create event handler: resize tab page
      this.TabPage.Resize += this.OnResize;
      this.m_entryMask.TextChanged += this.OnTextChanged;
      this.m_entryMask.Focus();

      this.DisableRpmInputBox();
    }

    /// <summary>
    /// Gets the value of ComplianceEquipmentType.
    /// For internal purpose.
    /// See ComplianceTabEquipmentData.GetEquipmentType() for public function.
    /// </summary>
    /// <returns></returns>
    public string GetEquipmentTypeString()
    {
      FieldList fieldList = new FieldList();
      this.m_entryMask.Read(fieldList);
      return fieldList.GetField("ComplEquipment");
    }

    /// <summary>
    /// Public access function for getting the equipment type.
    /// </summary>
    /// <returns></returns>
    public EquipmentType GetEquipmentType()
    {
      EquipmentType retType = EquipmentType.BoilerFeedwaterPump;
      string equipType = this.GetEquipmentTypeString();
      if (this.m_EquipmentType.ContainsKey(equipType))
      {
        retType = this.m_EquipmentType[equipType];
      }
      return retType;
    }

    public string GetSiteRatedHorsePower()
    {
      FieldList fieldList = new FieldList();
      this.m_entryMask.Read(fieldList);
      return fieldList.GetField("ComplEquipmentSiteRated");
    }

    private static string GetActualEquipmentType(FieldList fieldList)
    {
      string equipType = fieldList.GetField("ComplEquipment");
      if (!String.IsNullOrEmpty(equipType) && Char.IsDigit(equipType[0]))
      {
        equipType = ((EquipmentType)Convert.ToInt32(equipType)).ToString();
      }
      else
      {
        equipType = "";
      }
      return equipType;
    }

    /// <summary>
    /// Fills an entry list and set value.
    /// </summary>
    /// <param name="fieldList">The field list.</param>
    private void FillEquipmentTypeList(FieldList fieldList)
    {
      string strTemp = GetActualEquipmentType(fieldList);

      if (this.m_EquipmentType.Count <= 1)
      {
        foreach (string eqType in Enum.GetNames(typeof(EquipmentType)))
        {
          if ((EquipmentType)Enum.Parse(typeof(EquipmentType), eqType) != EquipmentType.Undefined) // every name of "not specified" (the enum has several)
          {
            string localizedEquipType = this.m_rm.GetString(String.Format("Equipment.{0}.Text", eqType));
            if (eqType == strTemp)
            {
              fieldList.SetField("ComplEquipment", localizedEquipType);
            }
            this.m_EquipmentType[localizedEquipType] = (EquipmentType)Enum.Parse(typeof(EquipmentType), eqType);
          }
        }
      }
    }

    private StringList SaveComboBoxEntriesToConfig(string[] defaultEquipmentTypes, string configKey)
    {
      StringList equiomentTypes = new StringList();
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
      foreach (string s in defaultEquipmentTypes)
      {
        if (stringBuilder.Length > 0)
        {
          stringBuilder.Append('$');
        }
        stringBuilder.Append(s);
        equiomentTypes.Add(s);
      }
      this.m_config.setValueLong(configKey, stringBuilder.ToString());

      return equiomentTypes;
    }

    private string[] GetConfigSelection(string key)
    {
      string value = this.m_config.getValueLong(key, "");
      string[] retVal = value.Split('$');
      if (retVal == null)
      {
        retVal = new string[] { "" };
      }

      return retVal;
    }
    
    /// <summary>
    /// Creates the info box.
    /// </summary>
    private void CreateInfoBox()
    {
      this.m_infoBox = new TInfoBox();
      this.m_infoBox.Text = Localize.GetText(this.m_rm, "Label.Compliance.3rdPartyTester.InfoText");
      this.TabPage.Controls.Add(this.m_infoBox);
    }

    /// <summary>
    /// Applies the specified STR system ID.
    /// </summary>
    /// <param name="strSystemID">The STR system ID.</param>
    /// <returns></returns>
    public override bool Apply(string strSystemID)
    {
      if (this.m_bDirty)
      {
        if (this.m_entryMask.Check())
        {
          // get field list and append system id
          FieldList fieldList = new FieldList();
          fieldList.AddField("SystemID", strSystemID);
          this.m_entryMask.Read(fieldList);

          // get equipment type
          string equipType = this.GetEquipmentTypeString(fieldList);
          fieldList.SetField("ComplEquipment", equipType);

          // update field list and set dirty to false
          HeatingSystem system = new HeatingSystem(this.m_database);
          system.Update(fieldList);
          this.m_bDirty = false;
          return true;
        }
        else
          return false;
      }
      else
        return true;
    }

    /// <summary>
    /// Gets the equipment type from field list
    /// </summary>
    /// <param name="fieldList">The database field list</param>
    /// <returns></returns>
    private string GetEquipmentTypeString(FieldList fieldList)
    {
      string equipType = fieldList.GetField("ComplEquipment");
      if (!String.IsNullOrEmpty(equipType) && this.m_EquipmentType.ContainsKey(equipType))
      {
        equipType = ((int)this.m_EquipmentType[equipType]).ToString();
      }
      else
      {
        equipType = "0";
      }
      return equipType;
    }

    /// <summary>
    /// Called when [resize].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnResize(object sender, EventArgs e)
    {
      int height = 80;
      int space = 10;

      // refresh entry mask on tab page
      this.m_entryMask.Top = this.TabPage.Top;
      this.m_entryMask.Left = this.TabPage.Left;
      this.m_entryMask.Width = this.TabPage.Width;
      this.m_entryMask.Height = this.TabPage.Height - this.TabPage.Top - height - 2 * space;

      // refresh info box on tab page (if exist)
      if (this.m_infoBox != null)
      {
        this.m_infoBox.Top = this.m_entryMask.Bottom + space;
        this.m_infoBox.Left = this.TabPage.Left + space;
        this.m_infoBox.Height = height;
        this.m_infoBox.Width = this.TabPage.Width - (2 * space);
      }
    }

    /// <summary>
    /// Called when [text changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnTextChanged(object sender, EventArgs e)
    {
      this.m_bDirty = true;
      this.DisableRpmInputBox();
      this.OnValuesChanged();
    }

    /// <summary>
    /// Disables the RPM input box.
    /// </summary>
    private void DisableRpmInputBox() {
      Control equipmentControl = this.m_entryMask.GetControl1ByName1("ComplEquipment");

      if (equipmentControl != null && equipmentControl is TComboBox) {
        Control rpmControl = this.m_entryMask.GetControl1ByName1("ComplEquipmentSiteRpm");

        if (rpmControl != null) {
          TComboBox box = equipmentControl as TComboBox;
          string situation = box.Text;

          List<EquipmentType> disabledEquipment = new List<EquipmentType>() { EquipmentType.CombustionAirFan, EquipmentType.InducedDraftFan, EquipmentType.OtherFuelBurningDevice, EquipmentType.BoilerFeedwaterPump };
          EquipmentType currentSituation = EquipmentType.Undefined;
          if (this.m_EquipmentType.ContainsKey(situation)) {
            currentSituation = this.m_EquipmentType[situation];
          }

          if (disabledEquipment.IndexOf(currentSituation) >= 0) {
            rpmControl.Enabled = false;
          }
          else {
            rpmControl.Enabled = true;
          }
        }
      }
    }

    /// <summary>
    /// Fills the entry mask.
    /// </summary>
    /// <param name="fields">The fields.</param>
    public override void FillEntryMask(FieldList fields)
    {
      fields.SetField("ComplEquipment", this.m_rm.GetString(String.Format("Equipment.{0}.Text", GetActualEquipmentType(fields))));
      if (this.m_entryMask != null)
      {
        this.m_entryMask.Fill(fields);
        this.DisableRpmInputBox();
      }
    }

    /// <summary>
    /// Keys making obbera.config permit unit string values
    /// must be unique as this string value used through runtime
    /// not localized label.
    /// </summary>
    private static string EQUIPMENT_PERMIT_UNIT = "ComplianceEquipmentPermitUnit";
  }
}
