/*
 * Builds the main window. It creates every module class found by reflection, keeps those ShowModul
 * accepts, sorts them by index and puts each under a category node of the tree. Module events
 * drive the header, status bar, progress bar and log, and selection changes are broadcast to all
 * modules. m_activeNode is the shared state: Activate asks the current module to deactivate, then
 * follows any link the new one returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using DalmeRex;
using SydaTia;
using SydaTia.Log;
using Modul = Obbera.Modul;

namespace ComSoft
{
    // the main window: the modules in a tree by category, the active one on the panel
    public class MainForm : Form
    {
        readonly Database m_database;
        readonly TreeView m_tree = new TreeView { Dock = DockStyle.Left, Width = 240, HideSelection = false };
        readonly Panel m_panel = new Panel { Dock = DockStyle.Fill };
        readonly Label m_header = new Label { Dock = DockStyle.Top, Height = 36, TextAlign = ContentAlignment.MiddleLeft };
        readonly ToolStripStatusLabel m_status = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        readonly ToolStripProgressBar m_progress = new ToolStripProgressBar();
        readonly UltraToolbarsManager m_toolbars = new UltraToolbarsManager();
        /// <summary>
        /// Node whose module is on the panel; its Tag holds the module, and null means none is
        /// active.
        /// </summary>
        TreeNode m_activeNode;

        public List<Modul.Interface> Moduls { get; }
        public Modul.Interface ActiveModul => (Modul.Interface)m_activeNode?.Tag;
        public Panel ModulPanel => m_panel;

        public MainForm(Database database, ProgramType programType)
        {
            m_database = database;
            Text = "Obbera " + programType;
            Size = new Size(1024, 768);
            m_header.Font = new Font(Font.FontFamily, 14, FontStyle.Bold);
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.AddRange(new ToolStripItem[] { m_status, m_progress });
            Controls.AddRange(new Control[] { m_panel, m_header, new Splitter(), m_tree, statusStrip });
            m_toolbars.DockWithinContainer = this;
            m_toolbars.Ribbon.Visible = true;
            RibbonTab ribbonTab = m_toolbars.Ribbon.Tabs.Add("Home");

            TextLogger.InitInstance("ComSoft.log", true);
            Config config = new Config(database);
            // Only concrete subclasses with a parameterless constructor are created. Modules that
            // ShowModul rejects for this program type and the two rights are dropped, and the rest
            // are ordered by GetIndex.
            Moduls = typeof(Modul.Interface).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Modul.Interface)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (Modul.Interface)Activator.CreateInstance(t))
                .Where(m => m.ShowModul(programType, Modul.UserRights.Standard | Modul.UserRights.Administrator, config))
                .OrderBy(m => m.GetIndex()).ToList();
            // Every module receives the same list of all shown modules through AllAvailableModuls.
            ArrayList available = new ArrayList();
            foreach (Modul.Interface modul in Moduls)
                available.Add(new Modul.ModulInfo { Bitmap = modul.GetBitmap(), Name = modul.GetName(), Index = modul.GetIndex() });

            foreach (Modul.Interface modul in Moduls)
            {
                // A category node is reused when its text matches, so categories appear in the
                // order of their first module's index.
                TreeNode category = m_tree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == modul.GetCategory()) ?? m_tree.Nodes.Add(modul.GetCategory());
                TreeNode node = category.Nodes.Add(modul.GetName());
                node.Tag = modul;
                // Gray text doubles as the disabled flag: Activate refuses any node drawn in
                // GrayText, and ModulState events switch it.
                node.ForeColor = modul.IsEnabled() ? m_tree.ForeColor : SystemColors.GrayText;
                modul.AllAvailableModuls(available);
                modul.SetRibbonTab(ribbonTab, database);
                modul.ModulHeader += (s, e) => m_header.Text = e.Text;
                modul.StatusText += (s, e) => m_status.Text = e.StatusText;
                // The values are clamped for the progress bar: Maximum 0 and Value 5 give Maximum
                // 1 and Value 1; a negative Value gives 0.
                modul.Progress += (s, e) => { m_progress.Maximum = Math.Max(1, e.Maximum); m_progress.Value = Math.Max(0, Math.Min(e.Value, m_progress.Maximum)); };
                modul.ModulState += (s, e) => node.ForeColor = e.Enabled ? m_tree.ForeColor : SystemColors.GrayText;
                modul.LogMessage += (s, e) => { if (e.Type == LogType.Error) TextLogger.LogError(e.Number + " " + e.Text); else TextLogger.LogInfo(e.Number + " " + e.Text); };
                modul.LinkModul += (s, e) => ActivateModul(e.ModulIndex);
                // Selection changes go to every module, the sender included.
                modul.CustomerChanged += (s, e) => Moduls.ForEach(m => m.SetActualCustomer(e.ID, e.Name));
                modul.SystemChanged += (s, e) => Moduls.ForEach(m => m.SetActualSystem(e.ID));
                modul.MeasurementChanged += (s, e) => Moduls.ForEach(m => m.SetActualMeasurement(e.ID));
                modul.EmployeeChanged += (s, e) => Moduls.ForEach(m => m.SetActualEmployee(e.ID));
                modul.TaskChanged += (s, e) => Moduls.ForEach(m => m.SetActualTask(e.ID));
                modul.MeasureTypeChanged += (s, e) => Moduls.ForEach(m => m.SetActualMeasureType(e.MeasureType));
                modul.ComplianceTestingConfigChanged += (s, e) => Moduls.ForEach(m => m.SetActualComplianceTestingConfig());
            }
            m_tree.ExpandAll();
            // Category nodes have no Tag and do nothing; when activation fails, the selection
            // jumps back to the active node, which is already active and so succeeds at once.
            m_tree.AfterSelect += (s, e) => { if (e.Node.Tag != null && !Activate(e.Node)) m_tree.SelectedNode = m_activeNode; };
        }

        // activates the module with this index; false if there is none, it is disabled, or the active one stays
        public bool ActivateModul(int index)
        {
            // Only second-level nodes hold modules, so only those are searched; no match passes
            // null and yields false.
            return Activate(m_tree.Nodes.Cast<TreeNode>().SelectMany(c => c.Nodes.Cast<TreeNode>()).FirstOrDefault(n => ((Modul.Interface)n.Tag).GetIndex() == index));
        }

        bool Activate(TreeNode node)
        {
            if (node == null || node.ForeColor == SystemColors.GrayText)
                return false;
            if (node != m_activeNode)
            {
                // If the current module refuses to leave, nothing changes and false is returned.
                if (m_activeNode != null && !ActiveModul.Deactivate())
                    return false;
                m_panel.Controls.Clear();
                m_header.Text = node.Text;
                m_activeNode = node;  // active while it activates: a link from its Activate deactivates it and goes on
                int link = ((Modul.Interface)node.Tag).Activate(m_panel, m_database);
                m_panel.ResumeLayout(); // Search customer and VDKF LEC export suspend the layout and leave its resumption to the caller
                // A non-zero result names a module index to go to instead. Example: the new module
                // returns 5. m_activeNode is cleared so it is not asked to deactivate, and module
                // 5 becomes active. This call then returns false, so AfterSelect keeps the
                // selection on module 5.
                if (link != 0 && m_activeNode == node)
                {
                    m_activeNode = null;
                    ActivateModul(link); // a module that does not open names the one to go to (no customer: the search, ...)
                }
                if (m_activeNode != node)
                    return false;
            }
            m_tree.SelectedNode = node;
            return true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ActivateModul((int)Modul.ModulIndex.InitialPage);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing is cancelled when the active module refuses to deactivate.
            e.Cancel = m_activeNode != null && !ActiveModul.Deactivate();
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // one start more: the start page greets only the first one
            Config config = new Config(m_database);
            // A missing count reads as "0", so the first close stores "1".
            config.setValueMachine("UsageCount", (Convert.ToInt32(config.getValueMachine("UsageCount", "0")) + 1).ToString());
            // The count is written first, while the database that Config was built on is still
            // connected.
            m_database.disconnect();
            base.OnFormClosed(e);
        }
    }
}
