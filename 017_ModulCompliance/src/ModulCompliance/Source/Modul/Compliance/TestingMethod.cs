/*
 * Implements the Testing Method module, which is offered only when the config enables compliance
 * testing. Activate builds a two-by-two table panel that holds the tab control with the testing
 * method page, a measurement-guide control whose title comes from the stored method, and a Save
 * button. The page's IsDirty enables Save, and OnSave stores the method, raises the
 * compliance-config-changed notification and disables the button again. Whether the guide is
 * visible is kept in config as the text "True" or "False". Deactivate unhooks the guide and resize
 * handlers and clears the host panel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Resources;
using Infragistics.Win.UltraWinTabControl;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;

namespace Obbera.Modul.Compliance
{
  public class TestingMethod : Interface
  {
      private ResourceManager m_rm;

      private Panel m_modulPanel;
      private Database m_database;

      private UltraTabControl _tabControl;
      private TabPageTestingMethod _tabPageTestingMethod;

      private TableLayoutPanel _tablePanel;

      private NextPreviousUserControl _nextPrevControl;
      private TButtonX _buttonSave;

    public TestingMethod()
    {
        m_rm = new ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
    }

    /// <summary>
    /// Program type and user rights are ignored; only the compliance flag in config decides.
    /// </summary>
    public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
    {
        return config.HasComplianceTest;
    }

    public override string GetCategory()
    {
        return Localize.GetText(m_rm, "Category.Compliance.Text");
    }

    public override string GetName()
    {
        return Localize.GetText(m_rm, "Name.TestingMethod.Text");
    }

    public override int GetIndex()
    {
        return (int) ModulIndex.TestingMethod;
    }

    public override Bitmap GetBitmap()
    {
        return (Bitmap) m_rm.GetObject("TestingMethod.Bitmap");
    }

    // start modul
    public override int Activate(Panel panel, Database database)
    {
        m_database = database;
        Config config = new Config(m_database);

        m_modulPanel = panel;

        // set modul header
        OnModulHeader(Localize.GetText(m_rm, "Header.TestingMethod.Test"));

        // set up table panel
        _tablePanel = new TableLayoutPanel();
        _tablePanel.Dock = DockStyle.Fill;
        // The panel stays hidden while its children are added and is shown at the end of Activate.
        _tablePanel.Hide();
        _tablePanel.Padding = new Padding(10);
        // Row 0 and column 0 take the remaining space, while row 1 and column 1 auto-size, so the
        // tabs fill cell (0,0), the guide sits at (1,0) and Save at (0,1).
        _tablePanel.RowCount = 2;
        _tablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
        _tablePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        _tablePanel.ColumnCount = 2;
        _tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
        _tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        
        m_modulPanel.Controls.Add(_tablePanel);

        // add next/previous control 
        String titleKey = "Radio." + ((TestMethod) (uint) config.ComplianceTestingMethod).ToString() + ".Text";
        _nextPrevControl = new NextPreviousUserControl(m_rm, m_rm.GetString(titleKey));
        _nextPrevControl.Dock = DockStyle.Right;
        _nextPrevControl.PreviousButtonEnabled = false;
        // Visibility is read from config, so a guide the user has closed starts hidden.
        _nextPrevControl.Visible = MeasurementGuideVisible;
        _nextPrevControl.NextButtonClicked += NextButtonClicked;
        _nextPrevControl.CloseButtonClicked += CloseButtonClicked;
        _tablePanel.Controls.Add(_nextPrevControl, 1, 0);

        // add tab control 
        _tabControl = new UltraTabControl();
        _tabControl.Hide();
        _tabControl.ViewStyle = ViewStyle.Office2007;
        _tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.MultiRowAutoSize;
        _tabControl.Dock = DockStyle.Fill;
        _tablePanel.Controls.Add(_tabControl, 0, 0);


        // add testing method page
        _tabPageTestingMethod = new TabPageTestingMethod(m_database);
        _tabControl.Tabs.Add(_tabPageTestingMethod);
        // Init runs after the page is added to the tab control, and IsDirty is hooked afterwards.
        _tabPageTestingMethod.Init();
        _tabPageTestingMethod.IsDirty += OnDirty;


        // save button
        _buttonSave = new TButtonX(m_rm, "ActivateTestingMethod");
        // Save stays disabled until the page reports a change.
        _buttonSave.Enabled = false;
        _buttonSave.Click += OnSave;
        _buttonSave.Dock = DockStyle.Left;
        _buttonSave.Margin = new Padding(10);
        _tablePanel.Controls.Add(_buttonSave, 0, 1);


        // trigger resize event
        OnResize(this, null);
        
        // attach resize event of panel
        m_modulPanel.Resize += OnResize;
        
        // show ultra tab control
        _tabControl.Show();
        _tablePanel.Show();

        return 0;
    }

      // end modul
      public override bool Deactivate()
      {
          _nextPrevControl.NextButtonClicked -= NextButtonClicked;
          _nextPrevControl.CloseButtonClicked -= CloseButtonClicked;

          m_modulPanel.Resize -= OnResize;
          // The handlers must be removed before clearing, because the panel outlives this module.
          m_modulPanel.Controls.Clear();

          return true;
      }

      private void OnResize(object sender, EventArgs e)
      {
          // Guards against calls made before Activate has set both fields.
          if (_tablePanel != null && m_modulPanel != null)
          {
              _tablePanel.Size = m_modulPanel.ClientSize;
          }
      }

      private void OnSave(object sender, EventArgs e)
      {
          _tabPageTestingMethod.Save();
          // The method is saved first, so the notification comes after config already holds the
          // new value.
          OnComplianceTestingConfigChanged();

          // disable save button
          _buttonSave.Enabled = false;
      }

      private void OnDirty(object sender, EventArgs e)
      {
          // enable save button
          _buttonSave.Enabled = true;

      }

      private bool MeasurementGuideVisible
      {
          get
          {
              Config config = new Config(m_database);
              bool Visible = false;
              // A missing key defaults to "False", and TryParse leaves Visible false when the text
              // is not a boolean.
              bool.TryParse(config.getValue("ComplianceTestingShowMeasurementGuide", "False"), out Visible);
              return Visible;
          }
          set
          {
              Config config = new Config(m_database);
              // Convert.ToString(bool) writes "True" or "False", which the getter parses back.
              config.setValue("ComplianceTestingShowMeasurementGuide", Convert.ToString(value));
          }
      }



      void CloseButtonClicked(object sender, EventArgs e)
      {
          // Persists false, so the guide is hidden on later activations.
          MeasurementGuideVisible = false;
      }

      void NextButtonClicked(object sender, EventArgs e)
      {
          // Uses the current radio selection, which may still be unsaved, to choose the next
          // module to open.
          ModulIndex index = ComplianceTestDefinitions.GetNextModuleIndexForMeasurementGuide(ModulIndex.TestingMethod, _tabPageTestingMethod.CurrentTestMethod);
          OnLinkModul(index);
      }

  }
}
