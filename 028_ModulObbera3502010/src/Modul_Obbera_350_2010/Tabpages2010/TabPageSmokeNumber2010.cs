/*
 * Edits the HCT value of a T350_2010_SMOKE device and, when the device reports oil fuel, also the
 * three smoke numbers, their mean, the oil derivative and the smoke pump number. FillList rebuilds
 * the entry mask on every call and fills it from the device's RusszOelWTT record. It adds no
 * fields while a measurement runs or while a before/after measurement program is active.
 * OnSmokenumberChanged recomputes the mean and sets IsDirty from the mask check. Apply copies the
 * fields into the record kept by FillList and writes it back. m_bFuelIsOil and m_russOel are set
 * by FillList, so Apply relies on an earlier successful fill.
 */
#region
using System;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using ElnoRex;
using ElnoRex.Obbera350_2010;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using DalmeRex;
#endregion

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
  /// <summary>
  /// Tab für die Rußzahl
  /// </summary>
  class TabPageSmokeNumber2010 : TabPageConfig2010
  {
    #region Private attributes
    /// <summary>
    /// Resources (language specific infos)
    /// </summary>
    private ResourceManager m_rm;
    /// <summary>
    /// Datenbank
    /// </summary>
    private Database m_database;
    private TEntryMask m_entryMask;
    private RusszOelWTT350 m_russOel;
    /// <summary>
    /// Set from the device in FillList. It decides which lines exist and which fields
    /// OnSmokenumberChanged and Apply read.
    /// </summary>
    private Boolean m_bFuelIsOil;
    /// <summary>
    /// The pump number as loaded, which Apply compares against to avoid an unneeded write.
    /// </summary>
    private String m_SmokePumpNumberOld;
    #endregion

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="rm">Ressource-Manager (Sprache!)</param>
    /// <param name="database">Datenbank</param>
    public TabPageSmokeNumber2010(ResourceManager rm, Database database)
    {
      m_rm = rm;
      m_database = database;
      Text = Localize.GetText(m_rm, "Tab.SmokenumberHCT.Text");
    }

    /// <summary>
    /// Initialisierung der Tab-Seite
    /// </summary>
    public override void Init()
    {
      base.Init();
      Visible = false;
      TabPage.AutoScroll = true;

      m_entryMask = new TEntryMask();
      m_entryMask.Left = 10;
      m_entryMask.Top = 10;
      m_entryMask.TextChanged += new EventHandler(OnSmokenumberChanged);
      TabPage.Controls.Add(m_entryMask);

      TabPage.Resize += new EventHandler(OnResizePage);
      m_bFuelIsOil = false;

      InfoBox.Text = Localize.GetText(m_rm, "Infobox.SmokeHCT.Text");
    }

    /// <summary>
    /// Handler bei Größenänderung
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="e">Parameter</param>
    private void OnResizePage(object sender, EventArgs e)
    {
      Resize();
    }

    /// <summary>
    /// Liste mit Daten füllen
    /// </summary>
    protected override void FillList()
    {
      // Clearing on every call means the lines are always rebuilt from scratch.
      m_entryMask.Clear();

      if ((Messbox != null) && (Connected))
      {
        DeviceType type = Messbox.DeviceType;
        if (type == DeviceType.T350_2010_SMOKE)
        {
          Visible = true;
        }
        else
        {
          Visible = false;
        }
      }
      else
      {
        Visible = false;
      }

      if (!Connected || (Messbox == null) || (!Selected))
        return;

      // For another device type the mask stays empty, but the page is still shown.
      if (Messbox.DeviceType != DeviceType.T350_2010_SMOKE)
      {
        m_entryMask.Clear();
        Visible = true;
      }
      else
      {
        try
        {
          Device.CanID = Messbox.CanID;
          // With a before/after measurement type and an active program the mask stays empty, and
          // only the info text is shown.
          if (m_device.CurrentMeasType.IsBeforeAfterCat && m_device.ActivePrograme != Constants350.INACTIVE_MEASPROG_ID)
          {
            InfoBox.Text = Localize.GetText(m_rm, "Infobox.NotVKNK.Text");
            TabPage.Show();
            return;
          }
          // While a measurement runs no lines are added; only the info text changes.
          if (Device.IsPerformingAnyMeasurements())
          {
            InfoBox.Text = Localize.GetText(m_rm, "Infobox.MeasurementRunning.Text");
          }
          else
          {
            m_bFuelIsOil = Device.IsFuelOil;
            if (m_bFuelIsOil)
            {
              InfoBox.Text = Localize.GetText(m_rm, "Infobox.SmokeHCT.Text");
            }
            else
            {
              InfoBox.Text = Localize.GetText(m_rm, "Infobox.HCTonly.Text");
            }
            // The HCT line exists for every fuel, with its unit held in the "UnitHCT" field.
            m_entryMask.AddLineTextLabel(Localize.GetText(m_rm, "Label.HCT.Text"), "HCT",
                                        100, 64, TEntryMaskFilter.Positive, true, "UnitHCT", 100);
            if (m_bFuelIsOil)
            {
              m_entryMask.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.Smokenumber1.Text"), "Smokenumber1", 100, 0, 9);
              m_entryMask.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.Smokenumber2.Text"), "Smokenumber2", 100, 0, 9);
              m_entryMask.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.Smokenumber3.Text"), "Smokenumber3", 100, 0, 9);
              m_entryMask.AddLineNumericUpDown(Localize.GetText(m_rm, "Label.SmokenumberMean.Text"), "SmokenumberMean", 100, 0, 9, false);
              FieldList fl = new FieldList();
              // One combo entry for each OilDerivatives value, keyed by its byte value and labeled
              // from the localized text for that value.
              foreach(global::OilDerivatives value in Enum.GetValues(typeof(global::OilDerivatives)))
              {
                fl.AddField(((byte)value).ToString(), Localize.GetText(m_rm, "Label.Oilderivat." + value.ToString() + ".Text"));
              }
              String szCaption = Localize.GetText(m_rm, "Label.Oilderivat.Text");
              m_entryMask.AddLineComboTranslate(szCaption, "Oilderivat", 100, 255, fl, TEntryMaskFilter.NumberOnly);
              m_entryMask.AddLineText(Localize.GetText(m_rm, "Label.SmokePumpNumber.Text"), "SmokePumpNumber", 100, Constants350.MAX_SMOKE_PUMP_NUM_LENGTH,
                TEntryMaskFilter.SmokePumpNumber, false);
            }
            m_russOel = m_device.RusszOelWTT;
            FieldList flData = new FieldList();
            flData.AddField("Smokenumber1", m_russOel.SmokeNumber1.ToString());
            flData.AddField("Smokenumber2", m_russOel.SmokeNumber2.ToString());
            flData.AddField("Smokenumber3", m_russOel.SmokeNumber3.ToString());
            flData.AddField("HCT", m_russOel.WTT.ToString("F1"));
            flData.AddField("UnitHCT", m_russOel.UnitWTT);
            flData.AddField("Oilderivat", ((byte)m_russOel.OilDerivate).ToString());
            m_SmokePumpNumberOld = m_device.SmokePumpNumber;
            flData.AddField("SmokePumpNumber", m_SmokePumpNumberOld);

            // The handler is detached during Fill, then called once to compute the mean, and then
            // attached again.
            m_entryMask.TextChanged -= new EventHandler(OnSmokenumberChanged);
            m_entryMask.Fill(flData);
            OnSmokenumberChanged(this, EventArgs.Empty);
            m_entryMask.TextChanged += new EventHandler(OnSmokenumberChanged);
          }
          // The loaded values count as unchanged even if the direct call above set IsDirty.
          IsDirty = false;
          Visible = true;
        }
        catch
        {
          // Any exception during the fill shows error 28135 and leaves the mask empty.
          Error.showError(m_rm, 28135);
          m_entryMask.Clear();
        }
      }
    }

    /// <summary>
    /// Ruß verändert
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="e">Parameter</param>
    private void OnSmokenumberChanged(object sender, EventArgs e)
    {
      if (m_bFuelIsOil)
      {
        FieldList fl = new FieldList();
        m_entryMask.Read(fl);
        int iSmokenumber1 = 0; int iSmokenumber2 = 0; int iSmokenumber3 = 0;
        if (Int32.TryParse(fl.GetField("Smokenumber1"), out iSmokenumber1) &&
            Int32.TryParse(fl.GetField("Smokenumber2"), out iSmokenumber2) &&
            Int32.TryParse(fl.GetField("Smokenumber3"), out iSmokenumber3))
        {
          // The mean is rounded half up. Example: 2, 3, 3 gives 8 / 3 = 2.67, plus 0.5 = 3.17, so
          // 3; 1, 1, 2 gives 1.33 + 0.5, so 1.
          int iMean = (int)(((double)(iSmokenumber1 + iSmokenumber2 + iSmokenumber3)) / 3.0 + 0.5);
          FieldList flMean = new FieldList();
          flMean.AddField("SmokenumberMean", iMean.ToString());
          m_entryMask.Fill(flMean);
          // Dirty only when the mask passes Check. If a smoke number does not parse, the page
          // stays clean.
          IsDirty = m_entryMask.Check();
        }
        else
        {
          IsDirty = false;
        }
      }
      else
      {
        IsDirty = m_entryMask.Check();
      }
    }

    /// <summary>
    /// Änderungen an Gerät melden
    /// </summary>
    /// <returns>Apply-Status</returns>
    public override ApplyStatus Apply()
    {
      ApplyStatus res = ApplyStatus.OK;
      if (IsDirty)
      {
        FieldList fl = new FieldList();
        m_entryMask.Read(fl);
        try
        {
          Device.CanID = Messbox.CanID;
          // HCT is set for every fuel; the oil-only fields follow only when m_bFuelIsOil is true.
          m_russOel.WTT = Convert.ToSingle(fl.GetField("HCT"));
          if (m_bFuelIsOil)
          {
            m_russOel.SmokeNumber1 = Convert.ToInt32(fl.GetField("Smokenumber1"));
            m_russOel.SmokeNumber2 = Convert.ToInt32(fl.GetField("Smokenumber2"));
            m_russOel.SmokeNumber3 = Convert.ToInt32(fl.GetField("Smokenumber3"));
            m_russOel.SmokeNumberMean = Convert.ToInt32(fl.GetField("SmokenumberMean"));
            m_russOel.OilDerivate = (global::OilDerivatives)Convert.ToByte(fl.GetField("Oilderivat"));
            String szSmokePumpNumber = fl.GetField("SmokePumpNumber");
            //SetSmokePumpnumber only if smoke pump number has changed, because only latest change is shown on device
            if (m_SmokePumpNumberOld != szSmokePumpNumber)
            {
              Device.SmokePumpNumber = szSmokePumpNumber;
            }
          }
          // The whole record is written back, including the values that were not edited.
          Device.RusszOelWTT = m_russOel;
        }
        catch (DeviceException)
        {
          res = ApplyStatus.Failed;
        }
      }
      // Cleared even when the write failed, so the same change is not applied again until the next
      // edit.
      IsDirty = false;
      return res;
    }
  }
}
