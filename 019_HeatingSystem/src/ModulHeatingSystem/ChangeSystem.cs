/*
 * Module that edits the actual system of the actual customer. It is offered only to logged-in
 * users when customer management is on, and enabled only while a system id is set. Activate loads
 * the system's details, creates the Ready and CopyFrom buttons and a SystemMask, and lays them out
 * again on every panel resize. Deactivate asks about unsaved changes and may refuse to leave, then
 * detaches the resize handler and clears the panel. When the mask reports finished, the module
 * announces the system and links to ShowSystem unless the save came from Deactivate's prompt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.HeatingSystem
{
  // Change system (ModulIndex.HeatingSystemChange), the twin of NewSystem: the SystemMask in update mode on the actual system
  public class ChangeSystem : Interface
  {
    ResourceManager m_rm;
    Panel m_modulPanel;
    ProgramType m_programType;

    private string m_strActualCustomerName;
    private string m_strActualSystemID;

    private SystemMask m_systemMask;
    /// <summary>
    /// m_bNoLink is true while saving from Deactivate's prompt, so that OnFinished does not switch
    /// to another module during the exit.
    /// </summary>
    private bool m_bNoLink;

    private TButtonX m_buttonSave;
    private TButtonX m_buttonCopyFrom;

    public ChangeSystem()
    {
      m_rm = new ResourceManager("Obbera.Modul.HeatingSystem.ModulHeatingSystem",
        this.GetType().Assembly);

      m_strActualCustomerName = string.Empty;
      m_strActualSystemID = string.Empty;
      m_systemMask = null;
      m_bNoLink = false;
    }

    public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
    {
      // Without the Logged bit the module is hidden, whatever the configuration says.
      if ((userRights & UserRights.Logged) == 0)
      {  //Kein Recht
        return false;
      }
      m_programType = programType;

      return config.IsCustomerManagement;
    }

    public override string GetCategory()
    {
      return m_rm.GetString("CategorySystem");
    }

    public override string GetName()
    {
      return m_rm.GetString("NameChangeSystem");
    }

    public override int GetIndex()
    {
      return (int)ModulIndex.HeatingSystemChange;
    }

    public override Bitmap GetBitmap()
    {
      return (Bitmap)m_rm.GetObject("ChangeSystemBitmap");
    }

    public override void SetActualCustomer(string actualID, string actualName)
    {
      m_strActualCustomerName = actualName;
    }

    public override void SetActualSystem(string actualID)
    {
      // OnModulStateChanged fires only when enablement flips, for example from an empty id to a
      // real one, and not when one id replaces another.
      bool bOldEnabled = IsEnabled();
      m_strActualSystemID = actualID;

      if (bOldEnabled != IsEnabled())
      {
        OnModulStateChanged(IsEnabled());
      }
    }

    public override bool IsEnabled()
    {
      return m_strActualSystemID.Length > 0;
    }

    public override int Activate(Panel panel, Database dataBase)
    {
      m_bNoLink = false;

      // The details are read before the mask is built, and their CustomerID is passed to it.
      FieldList data = new DalmeRex.HeatingSystem(dataBase).GetSystemDetails(m_strActualSystemID, false);

      panel.SuspendLayout();

      m_modulPanel = panel;

      OnModulHeader(Localize.GetText(m_rm, m_programType == ProgramType.SPLANT ? "Plant" : "Customer") +
        ' ' + m_strActualCustomerName + ": " + m_rm.GetString("ChangeSystem"));

      m_buttonSave = new TButtonX(m_rm, "Ready");
      m_buttonSave.Click += OnReadyButtonClick;
      m_modulPanel.Controls.Add(m_buttonSave);

      m_buttonCopyFrom = new TButtonX(m_rm, "CopyFrom");
      m_modulPanel.Controls.Add(m_buttonCopyFrom);

      m_systemMask = new SystemMask(m_rm, m_programType, true, dataBase, data, data.GetField("CustomerID"), m_buttonSave, m_buttonCopyFrom);
      m_systemMask.finished += this.OnFinished;

      m_modulPanel.Controls.Add(m_systemMask);

      // The first layout is done by hand, then again on every resize until Deactivate removes the
      // handler.
      OnResize(this, EventArgs.Empty);
      m_modulPanel.Resize += new EventHandler(OnResize);

      panel.ResumeLayout();
      return 0;
    }

    void OnResize(object sender, EventArgs e)
    {
      m_buttonSave.Left = 10;
      // Example: with a panel height of 500 and a button height of 30, the buttons sit at top 460.
      // The mask then runs from 10 with a height of 460 - 10 - 10 = 440, and a width 24 less than
      // the panel's.
      m_buttonSave.Top = m_modulPanel.Height - m_buttonSave.Height - 10;
      m_buttonCopyFrom.Left = m_buttonSave.Right + 10;
      m_buttonCopyFrom.Top = m_buttonSave.Top;

      m_systemMask.Left = 10;
      m_systemMask.Width = m_modulPanel.Width - 2 * 10 - 4;
      m_systemMask.Top = 10;
      m_systemMask.Height = m_buttonSave.Top - m_systemMask.Top - 10;
    }

    public override bool Deactivate()
    {
      //Kontrolle ob Daten geändert
      if (m_systemMask.IsDirty())
      {
        // Yes saves and stays on this module if the save fails (message 11002). No discards the
        // changes. Cancel or closing the box returns false, keeping the module active.
        switch (Obbera.UI.Errors.Error.showYesNoCancel(m_rm, 11000))
        {
          case DialogResult.Yes:
            // Set before SaveData, so that if saving raises finished, OnFinished does not link to
            // ShowSystem.
            m_bNoLink = true;
            if (!m_systemMask.SaveData())
            {
              Obbera.UI.Errors.Error.showInfo(m_rm, 11002);
              return false;
            }
            break;
          case DialogResult.No:
            break;
          default:
            return false;
        }
      }

      m_modulPanel.Resize -= new EventHandler(OnResize);

      Form form = (Form)m_modulPanel.TopLevelControl;
      form.AcceptButton = null;

      m_systemMask.Clear();
      m_modulPanel.Controls.Clear();

      // From here until the next Activate, the mask no longer exists.
      m_systemMask = null;

      return true;
    }

    void OnFinished(object sender, SystemFinishedEventArgs e)
    {
      // The system id is always reported, even when the link to ShowSystem is skipped.
      OnSystemChanged(e.ActualSystemID);

      if (!m_bNoLink)
      {
        OnLinkModul(ModulIndex.ShowSystem);
      }
    }

    void OnReadyButtonClick(object sender, EventArgs e)
    {
      m_systemMask.SaveData();
    }
  }
}
