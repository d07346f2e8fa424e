/*
 * Plugs a compliance download page into the host's module framework. The host queries visibility,
 * enablement, category, name, index and bitmap, passes in the current customer and system IDs,
 * then calls Activate with a panel and database, and later calls Deactivate. Activate fills the
 * panel with a tab control holding one TabPageDownload, plus a Download button that is enabled
 * only while that page reports selected protocols. Clicking the button hands the work to the
 * page's DoDownload. Layout is recomputed on every panel resize.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DalmeRex;
using SydaTia;
using Obbera.UI.Errors;
using Obbera.UI.Controls;
using Infragistics.Win.UltraWinTabControl;

namespace Obbera.Modul.Compliance
{
    public class DownloadMeasureData : Interface
    {
        #region Members

        private System.Resources.ResourceManager _rm;
        private Panel _modulPanel;
        private Database _database;
        private string _strActualCustomerID;
        private string _strActualSystemID;
        private UltraTabControl _tabControl;
        private TabPageDownload _tabPageDownload;
        private TButtonX _buttonDownload;

        #endregion

        #region Constructor

        public DownloadMeasureData()
        {
            // Empty IDs mean nothing is selected, and Activate refuses to build its page until the
            // host has set both.
            _strActualCustomerID = string.Empty;
            _strActualSystemID = string.Empty;

            _rm = new System.Resources.ResourceManager("Obbera.Modul.Compliance.ModulCompliance", GetType().Assembly);
        }

        #endregion

        #region collection public methods

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            return config.HasComplianceTest;
        }

        public override bool IsEnabled()
        {
            // Compares the low byte of the UI culture's LCID (its primary language identifier)
            // with 9. For example, LCID 1033 = 0x0409 gives 9 and enables the module, while 1031 =
            // 0x0407 gives 7 and disables it.
            return (Thread.CurrentThread.CurrentUICulture.LCID & 0xFF) == 9;
        }

        public override string GetCategory()
        {
            return Localize.GetText(_rm, "Category.Compliance.Text");
        }

        public override string GetName()
        {
            return Localize.GetText(_rm, "Name.DownloadMeasureData.Text");
        }

        public override int GetIndex()
        {
            return 3910;
        }

        public override Bitmap GetBitmap()
        {
            return (Bitmap)_rm.GetObject("DownloadMeasureData.Bitmap");
        }

        public override void SetActualCustomer(string actualID, string actualName)
        {
            _strActualCustomerID = actualID;             
        }

        public override void SetActualSystem(string actualID)
        {
            _strActualSystemID = actualID;
        }

        public override int Activate(Panel panel, Database database)
        {
            _database = database;
            Config config = new Config(_database);

            panel.SuspendLayout();

            _modulPanel = panel;
            OnModulHeader(Localize.GetText(_rm, "Header.DownloadMeasureData.Test"));

            // Without both IDs, the layout suspension is released first, an info message is shown,
            // and 10 is returned instead of 0. No controls are created in that case.
            if (_strActualSystemID.Length == 0 || _strActualCustomerID.Length == 0)
            {
                panel.ResumeLayout();
                Error.showInfo(_rm, 31000);
                return 10;
            }

            _tabControl = new UltraTabControl();
            // Kept hidden while it is filled and sized, then shown once at the end.
            _tabControl.Hide();
            _tabControl.ViewStyle = Infragistics.Win.UltraWinTabControl.ViewStyle.Office2007;
            _tabControl.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.MultiRowAutoSize;

            _modulPanel.Controls.Add(_tabControl);
            
            _tabPageDownload = new TabPageDownload(_database, _strActualCustomerID, _strActualSystemID);
            _tabControl.Tabs.Add(_tabPageDownload);
            // The Download button follows the page's selection: each SelectionChanged re-reads
            // AreProtocolsSelected.
            _tabPageDownload.SelectionChanged += (sender, e) => 
            {
                _buttonDownload.Enabled = _tabPageDownload.AreProtocolsSelected;
            };
            _tabPageDownload.Init();

            _buttonDownload = new TButtonX(_rm, "Download");
            // Starts disabled until the page reports a selection.
            _buttonDownload.Enabled = false;
            _buttonDownload.Click += new System.EventHandler(this.OnDownload);
            _modulPanel.Controls.Add(_buttonDownload);
            // Called once directly so the controls are placed before the first real resize; it
            // needs both the button and the tab control to exist.
            OnResize(this, null);

            _modulPanel.Resize += new System.EventHandler(this.OnResize);

            _tabControl.Show();

            panel.ResumeLayout();

            return 0;
        }

        public override bool Deactivate()
        {           
            // Detaches the resize handler and removes every control, so a later Activate starts
            // from an empty panel.
            _modulPanel.Resize -= new System.EventHandler(this.OnResize);
            _modulPanel.Controls.Clear();

            return true;
        }

        #endregion

        /// <summary>
        /// Pins the button 10 px from the panel's left and bottom edges and fills the space above
        /// it with the tab control. For example, a 600x400 panel with a 30 px button gives a button
        /// top of 360, a tab width of 576 and a tab height of 360 - 10 - 10 = 340.
        /// </summary>
        private void OnResize(object sender, System.EventArgs e)
        {                                    
            _buttonDownload.Left = 10;
            _buttonDownload.Top = _modulPanel.Height - _buttonDownload.Height - 10;

            _tabControl.Left = 10;
            _tabControl.Top = 10;
            _tabControl.Width = (_modulPanel.Width - 24);
            _tabControl.Height = _buttonDownload.Top - _tabControl.Top - 10;
        }

        private void OnDownload(object sender, System.EventArgs e)
        {
            _tabPageDownload.DoDownload();
        }
    }
}
