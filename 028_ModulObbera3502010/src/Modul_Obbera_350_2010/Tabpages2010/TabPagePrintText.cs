#region
using System;
using Log = SydaTia.Log;
using System.Drawing;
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
  /// Tab für den PrintText
  /// </summary>
  class TabPagePrintText : TabPageConfig2010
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
    private TButtonX m_buttonOwner;
    private TEntryMask m_entryPrint;
    private string m_strCurrentTexts;
    /// <summary>
    /// Only a display string for the info box and the charset error; the real check is done by
    /// CharsetChecker.IsPrintableWithObberaPrinters.
    /// </summary>
    private string ALLOWED_CHARACTERS = "A-Z, a-z, 0-9, " + CharsetChecker.PRINTABLE_SPECIAL_CHARS;
    #endregion

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="rm">Ressource-Manager (Sprache!)</param>
    /// <param name="database">Datenbank</param>
    public TabPagePrintText(ResourceManager rm, Database database)
    {
      m_rm = rm;
      m_database = database;
      Text = Localize.GetText(m_rm, "Tab.PrintText.Text");
    }

    /// <summary>
    /// Initialisierung der Tab-Seite
    /// </summary>
    public override void Init()
    {
      base.Init();
      TabPage.AutoScroll = true;
      Visible = false;

      m_buttonOwner = new TButtonX(m_rm, "Owner");
      // Stays disabled until FillList has loaded print texts from a connected device.
      m_buttonOwner.Enabled = false;
      m_buttonOwner.Click += new EventHandler(OnButtonOwnerClicked);
      Buttons.Add(m_buttonOwner);
      TabPage.Controls.Add(m_buttonOwner);

      m_entryPrint = new TEntryMask();
      m_entryPrint.Hide();
      TabPage.Controls.Add(m_entryPrint);

      TabPage.Resize += new EventHandler(OnResizePage);

      // Every "#" in the localized info text is replaced by the allowed-character description.
      InfoBox.Text = Localize.GetText(m_rm, "Infobox.PrintText.Text").Replace("#", ALLOWED_CHARACTERS);
    }

    /// <summary>
    /// Handler bei Größenänderung
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="e">Parameter</param>
    private void OnResizePage(object sender, EventArgs e)
    {
      Resize();
      // Puts the entry mask back at a fixed offset after the base Resize has laid out the page.
      m_entryPrint.Location = new Point(10, 20);
    }

    /// <summary>
    /// Liste mit Daten füllen
    /// </summary>
    protected override void FillList()
    {
      if ((Messbox != null) && (Connected))
      {
        DeviceType type = Messbox.DeviceType;
        if (type == DeviceType.T350_2010_PLUS)
        {
          Visible = true;
        }
        else
        {
          Visible = false;
          // A device of another type keeps the page hidden, and nothing is read from it.
          return;
        }
      }
      else
      {
        Visible = false;
      }

      // Reached for a PLUS device or with no connection; only the second case clears the mask and
      // disables Owner.
      if (!Connected || (Messbox == null))
      {
        m_entryPrint.Clear();
        m_buttonOwner.Enabled = false;
        return;
      }

      m_device.CanID = Messbox.CanID;
      int iCount = m_device.GetPrintTextNumber();
      // A PLUS device that reports no print texts still hides the page.
      if (iCount < 1)
      {
        m_entryPrint.Hide();
        Visible = false;
        return;
      }
      Visible = true;

      m_entryPrint.Clear();
      m_entryPrint.Show();
      FieldList flPrint = new FieldList();
      for (int i = 0; i < iCount; i++)
      {
        String strhead = Localize.GetText(m_rm, "Label.Line.Text");
        int index = i + 1;
        flPrint.AddField(index.ToString(), m_device.GetPrintText(i));
        if (i < iCount - 1)
        {
          // print text is not a footer one
          m_entryPrint.AddLineText(strhead + " " + index.ToString(), index.ToString(), 200,
                                   Constants350.MAX_PRINT_TEXT_LENGTH);
        }
        else
        {
          m_entryPrint.AddLineText(Localize.GetText(m_rm, "Label.Footer.Text"), index.ToString(), 200,
                                   Constants350.MAX_PRINT_TEXT_LENGTH);
        }
      }
      m_entryPrint.Fill(flPrint);
      // Removing the handler before adding it keeps a single subscription when FillList runs more
      // than once.
      m_entryPrint.TextChanged -= new EventHandler(OnTextChanged);
      m_entryPrint.TextChanged += new EventHandler(OnTextChanged);
      m_buttonOwner.Enabled = true;
      // Set Focus explizit to entrymask, otherwise Buttonfocus
      m_entryPrint.Focus();
      // Loaded texts count as unchanged, whatever TextChanged fired during Fill.
      IsDirty = false;
    }

    /// <summary>
    /// Text verändert
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="e">Parameter</param>
    private void OnTextChanged(object sender, EventArgs e)
    {
      // m_strCurrentTexts holds all fields joined together from the previous call, so the method
      // can tell whether the text grew.
      string strOldTexts = string.Empty;
      if (m_strCurrentTexts != null)
      {
        strOldTexts = m_strCurrentTexts;
      }
      m_strCurrentTexts = "";
      FieldList fl = new FieldList();
      m_entryPrint.Read(fl);
      bool noneprintableTextFound = false;
      for (int i = 0; i < fl.Count; i++)
      {
        string strPrintText = fl.GetField(i);
        m_strCurrentTexts += strPrintText;
        if (!CharsetChecker.IsPrintableWithObberaPrinters(strPrintText))
        {
          noneprintableTextFound = true;
        }
      }
      if (noneprintableTextFound)
      {
        // show error-Message only for concatenation of wrong characters
        if ((strOldTexts != m_strCurrentTexts) && (m_strCurrentTexts.Length > strOldTexts.Length))
        {
          Error.showErrorText(m_rm, 28134, ALLOWED_CHARACTERS);
        }
        // While any text is unprintable the page is not dirty, so Apply writes nothing.
        IsDirty = false;
      }
      else
      {
        IsDirty = true;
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
        m_device.CanID = Messbox.CanID;
        FieldList fl = new FieldList();
        m_entryPrint.Read(fl);
        try
        {
          for (int i = 0; i < fl.Count; i++)
          {
            String sIndex = fl.GetFieldName(i);
            // The field name is checked, not its text. A name such as "3" becomes device index 2.
            if (CharsetChecker.IsPrintableWithObberaPrinters(sIndex))
            {
              m_device.SetPrintText(Convert.ToInt32(sIndex) - 1, fl.GetField(i));
            }
          }
          // Cleared only after every write succeeds. On a DeviceException the page stays dirty and
          // the result is Failed, though earlier lines may already be written.
          IsDirty = false;
        }
        catch (DeviceException exc)
        {
          res = ApplyStatus.Failed;
          Device.OnLogMessage(Log.LogType.ERROR, 0, Format.Exception(exc));
        }
      }
      return res;
    }

    /// <summary>
    /// Owner in Feld übernehmen
    /// </summary>
    /// <param name="sender">Quelle</param>
    /// <param name="e">Parameter</param>
    private void OnButtonOwnerClicked(object sender, EventArgs e)
    {
      DalmeRex.Config config = new DalmeRex.Config(m_database);
      FieldList fl = new FieldList();
      fl.AddField("1", config.OwnerCompany);
      fl.AddField("2", config.OwnerStreet);
      fl.AddField("3", config.OwnerCity);
      fl.AddField("4", config.OwnerHomepage);
      m_entryPrint.Fill(fl);
    }
  }
}
