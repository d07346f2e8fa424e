/*
 * Plugs an install screen into the host through the Interface base class. ShowModul reports the
 * module as available only for a PDA configuration. Activate builds one tab control holding an
 * install tab page inside the host panel, or shows an error and returns a link-module reply code
 * when no employees exist. The tab page's link and progress events are passed on to the base
 * class. Deactivate unhooks the resize handler, disconnects and disposes the tab page and control,
 * and clears the panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using Obbera.UI;
using Obbera.UI.Errors;
using DalmeRex;

namespace Obbera.Modul.PDA
{
  public class InstallEasyheatMobile : Interface
  {
    private ResourceManager m_rm;
    private Panel m_modulPanel;
    private Database m_database;
    private UltraTabControl m_tabControl;
    private TabPageInstall m_tabPageInstall;


    public InstallEasyheatMobile()
    {
      m_rm = new ResourceManager("Obbera.Modul.PDA.ModulPDA", GetType().Assembly);
    }

    // Methoden die überschrieben werden

    public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
    {
      // The program type and user rights are not checked; only config.IsPDA decides the result.
      if (!config.IsPDA)
      {
        return false;
      }

      return true;
    }

    public override string GetCategory()
    {
      return SydaTia.Localize.GetText(m_rm, "CategoryInfo");
    }

    public override string GetName()
    {
      return SydaTia.Localize.GetText(m_rm, "NameInstallEasyheatMobile");
    }

    public override int GetIndex()
    {
      return 11010;
    }

    public override Bitmap GetBitmap()
    {
      return (Bitmap)m_rm.GetObject("InstallEHM32");
    }

    public override int Activate(Panel panel, Database database)
    {
      m_database = database;
      Config config = new Config(m_database);
      Task task = new Task(m_database);
      
      FieldList flEmployees = task.GetEmployees();

      panel.SuspendLayout();

      m_modulPanel = panel;

      OnModulHeader(Localize.GetText(m_rm, "HeaderInstallEasyheatMobile"));

      // This early return leaves m_tabControl and m_tabPageInstall null and never hooks OnResize,
      // which is why Deactivate null-checks both fields.
      if (flEmployees.Count == 0)
      {
        Error.showError(m_modulPanel, m_rm, (int)ReplyCode.ERROR_POCKET_NO_EMPLOYEES);
        return (int)ReplyCode.POCKET_LINK_MODUL;
      }

      m_tabControl = new UltraTabControl();
      m_tabControl.ViewStyle = ViewStyle.Office2007;
      m_tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowSizeToFit;
      m_modulPanel.Controls.Add(m_tabControl);
      // Kept hidden until OnResize has sized it and its tab is selected; it is shown again just
      // before layout resumes.
      m_tabControl.Hide();

      m_tabPageInstall = new TabPageInstall(m_rm);
      m_tabPageInstall.LinkModul += OnLinkModulTab;
      m_tabPageInstall.Progress += OnProgessTab;
      m_tabControl.Tabs.Add(m_tabPageInstall);
      m_tabPageInstall.Init();

			m_tabControl.SelectedTab = m_tabPageInstall;

      // Sizes the control once now, because the Resize handler is attached only afterwards.
      OnResize(this, null);

      m_modulPanel.Resize += new System.EventHandler(OnResize);
      m_tabControl.Show();

      panel.ResumeLayout();

      return (int)ReplyCode.OK;
    }

    public override bool Deactivate()
    {
      // Removing a newly created delegate works because delegates compare equal by target and
      // method; if Activate returned early, nothing is removed.
      m_modulPanel.Resize -= new System.EventHandler(OnResize);

      if (m_tabPageInstall != null)
      {
        m_tabPageInstall.Disconnect();
      }

      if (m_tabControl != null)
      {
        m_tabControl.Tabs.Clear();
        m_tabControl.Dispose();
        m_tabControl = null;
      }

      if (m_tabPageInstall != null)
      {
        m_tabPageInstall.Dispose();
        m_tabPageInstall = null;
      }

      m_modulPanel.Controls.Clear();

      return true;
    }

    // Diverse Methoden

    private void OnResize(object sender, EventArgs e)
    {
      if (m_tabControl != null)
      {
        m_tabControl.Left = 5;
        m_tabControl.Top = 10;
        // For example, a 600x400 panel gives a control at (5,10) that is 584 wide and 400-10-10 =
        // 380 high.
        m_tabControl.Width = m_modulPanel.Width - 16;
        m_tabControl.Height = m_modulPanel.Height - m_tabControl.Top - 10;
      }
    }

    private void OnLinkModulTab(object sender, LinkModulEventArgs e)
    {
      OnLinkModul(e.ModulIndex);
    }

    private void OnProgessTab(object sender, ProgressEventArgs e)
    {
      OnProgress(e.Value, e.Maximum, false);
    }
  }
}
