// Stands in for Infragistics.Win.UltraWinToolbars: toolbars manager and ribbon (tabs, groups, tools) on Windows Forms ToolStrips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum FormDisplayStyle { Default, Standard, RoundedCorners, RoundedFixed, RoundedFixedSingle, RoundedSizable, RoundedWithAeroOnWindowsVista, Office2007, Office2007WithScreenThemedFrame }
    public enum RibbonToolSize { Default, ImageOnly, Normal, Large }

    public class ToolClickEventArgs : EventArgs
    {
        public ToolClickEventArgs(ToolBase tool) { Tool = tool; }
        public ToolBase Tool { get; }
    }
    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    public class AppearancesHolder { public Appearance Appearance { get; set; } = new Appearance(); }

    /// <summary>Properties shared by every instance of a tool; they go straight to the tool's ToolStripItem.</summary>
    public class SharedProps
    {
        readonly ToolBase tool;
        internal SharedProps(ToolBase tool) { this.tool = tool; }
        public string Caption { get => tool.Item.Text; set { tool.Item.Text = value; tool.Item.ToolTipText = value; } }
        public bool Enabled { get => tool.Item.Enabled; set => tool.Item.Enabled = value; }
        public bool Visible { get => visible; set { visible = value; tool.Item.Visible = value; } }
        bool visible = true;
        /// <summary>
        /// Spring is only stored and never widens the item, unlike Infragistics, where a spring
        /// tool takes up the space left on its toolbar.
        /// </summary>
        public bool Spring { get; set; }
        public int Width { get => tool.Item.Width; set { tool.Item.AutoSize = false; tool.Item.Width = value; } }
        public string ToolTipText { get => tool.Item.ToolTipText; set => tool.Item.ToolTipText = value; }
        public AppearancesHolder AppearancesSmall { get; } = new AppearancesHolder();
        public AppearancesHolder AppearancesLarge { get; } = new AppearancesHolder();
    }

    public class InstanceProps
    {
        public RibbonToolSize PreferredSizeOnRibbon { get; set; }
        /// <summary>
        /// An instance's ButtonGroup and Caption are only stored. The item always shows
        /// SharedProps.Caption, and tools are not grouped, unlike Infragistics, where an instance
        /// caption overrides the shared one.
        /// </summary>
        public string ButtonGroup { get; set; }
        public string Caption { get; set; }
        public AppearancesHolder AppearancesSmall { get; } = new AppearancesHolder();
        public AppearancesHolder AppearancesLarge { get; } = new AppearancesHolder();
    }

    /// <summary>A tool: owns one ToolStripItem, raises ToolClick when it is clicked.</summary>
    public abstract class ToolBase : KeyedSubObjectBase
    {
        ToolStripItem item;
        protected ToolBase(string key)
        {
            Key = key;
            SharedProps = new SharedProps(this);
        }
        internal ToolStripItem Item
        {
            get
            {
                if (item == null) { item = CreateItem(); item.Click += (s, e) => OnClick(); }
                return item;
            }
        }
        protected abstract ToolStripItem CreateItem();
        protected virtual void OnClick()
        {
            ToolClick?.Invoke(this, new ToolClickEventArgs(this));
            // The manager's ToolClick is reached only when the tool sits in a group on a tab of a
            // ribbon. A tool outside a ribbon group never raises it here, while Infragistics
            // raises the manager's ToolClick for clicked tools wherever they are placed.
            Group?.Tab?.Manager?.RaiseToolClick(this);
        }
        internal RibbonGroup Group { get; set; }

        public SharedProps SharedProps { get; }
        public InstanceProps InstanceProps { get; } = new InstanceProps();
        public int WidthResolved => Item.Width;
        public event ToolClickEventHandler ToolClick;

        /// <summary>Takes the image and size the caller chose for the ribbon.</summary>
        internal void Layout()
        {
            var size = InstanceProps.PreferredSizeOnRibbon;
            var img = (InstanceProps.AppearancesLarge.Appearance.Image ?? SharedProps.AppearancesLarge.Appearance.Image
                ?? InstanceProps.AppearancesSmall.Appearance.Image ?? SharedProps.AppearancesSmall.Appearance.Image) as Image;
            if (img != null) Item.Image = img;
            Item.DisplayStyle = size == RibbonToolSize.ImageOnly && img != null ? ToolStripItemDisplayStyle.Image
                : img != null ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Text;
            if (size == RibbonToolSize.Large && img != null)
            {
                Item.TextImageRelation = TextImageRelation.ImageAboveText;
                Item.ImageScaling = ToolStripItemImageScaling.None;
            }
        }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key) { }
        protected override ToolStripItem CreateItem() => new ToolStripButton(Key);
    }

    public class StateButtonTool : ButtonTool
    {
        public StateButtonTool(string key) : base(key) { }
        protected override ToolStripItem CreateItem() => new ToolStripButton(Key) { CheckOnClick = true };
        public bool Checked { get => ((ToolStripButton)Item).Checked; set => ((ToolStripButton)Item).Checked = value; }
    }

    public class LabelTool : ToolBase
    {
        public LabelTool(string key) : base(key) { }
        protected override ToolStripItem CreateItem() => new ToolStripLabel(string.Empty);
    }

    public class TextBoxTool : ToolBase
    {
        public TextBoxTool(string key) : base(key) { }
        protected override ToolStripItem CreateItem() => new ToolStripTextBox(Key) { Width = 40 };
        public string Text { get => Item.Text; set => Item.Text = value; }
    }

    public class ToolsCollection : IEnumerable<ToolBase>
    {
        readonly Action changed;
        readonly List<ToolBase> list = new List<ToolBase>();
        internal ToolsCollection(Action changed) { this.changed = changed; }
        public int Count => list.Count;
        public ToolBase this[int i] => list[i];
        public ToolBase this[string key] => list.First(t => t.Key == key);
        public bool Exists(string key) => list.Any(t => t.Key == key);
        public ToolBase Add(ToolBase tool) { list.Add(tool); changed?.Invoke(); return tool; }
        public void AddRange(ToolBase[] tools) { list.AddRange(tools); changed?.Invoke(); }
        public void Remove(ToolBase tool) { list.Remove(tool); changed?.Invoke(); }
        public void Clear() { list.Clear(); changed?.Invoke(); }
        public IEnumerator<ToolBase> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    /// <summary>Group of tools on a ribbon tab: a ToolStrip with the caption below it.</summary>
    public class RibbonGroup : KeyedSubObjectBase
    {
        internal readonly Panel Panel = new Panel { Width = 80, Dock = DockStyle.Left, Padding = new Padding(2) };
        readonly ToolStrip strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, LayoutStyle = ToolStripLayoutStyle.Flow, AutoSize = false };
        readonly Label caption = new Label { Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter, Height = 16 };

        public RibbonGroup(string key) : this(key, null) { }
        public RibbonGroup(string key, string caption)
        {
            Key = key;
            Tools = new ToolsCollection(Rebuild);
            Panel.Controls.Add(strip);
            Panel.Controls.Add(this.caption);
            Panel.Controls.Add(new Label { Dock = DockStyle.Right, Width = 1, BorderStyle = BorderStyle.FixedSingle });
            Caption = caption;
        }
        public string Caption { get => caption.Text; set => caption.Text = value; }
        public bool Visible { get => visible; set { visible = value; Panel.Visible = value; } }
        bool visible = true;
        public ToolsCollection Tools { get; }
        public RibbonTab Tab { get; internal set; }

        void Rebuild()
        {
            strip.Items.Clear();
            foreach (var t in Tools) { t.Layout(); t.Group = this; strip.Items.Add(t.Item); }
            int w = 8;
            foreach (ToolStripItem i in strip.Items) w += i.GetPreferredSize(Size.Empty).Width + 4;
            Panel.Width = Math.Max(80, Math.Min(w, 300));
        }
    }

    public class RibbonGroupsCollection : IEnumerable<RibbonGroup>
    {
        readonly RibbonTab tab;
        readonly List<RibbonGroup> list = new List<RibbonGroup>();
        internal RibbonGroupsCollection(RibbonTab tab) { this.tab = tab; }
        public int Count => list.Count;
        public RibbonGroup this[int i] => list[i];
        public RibbonGroup this[string key] => list.First(g => g.Key == key);
        public bool Exists(string key) => list.Any(g => g.Key == key);
        public RibbonGroup Add(string key) => Add(new RibbonGroup(key, key));
        public RibbonGroup Add(RibbonGroup group)
        {
            list.Add(group);
            group.Tab = tab;
            tab.Page.Controls.Add(group.Panel);
            group.Panel.BringToFront();
            return group;
        }
        public void Remove(RibbonGroup group) { if (list.Remove(group)) tab.Page.Controls.Remove(group.Panel); }
        public void Clear() { foreach (var g in list.ToList()) Remove(g); }
        public IEnumerator<RibbonGroup> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    /// <summary>A ribbon tab: a TabPage of the ribbon holding its groups side by side.</summary>
    public class RibbonTab : KeyedSubObjectBase
    {
        internal readonly TabPage Page = new TabPage();
        public RibbonTab(string key) : this(key, key) { }
        public RibbonTab(string key, string caption)
        {
            Key = key;
            Caption = caption;
            Groups = new RibbonGroupsCollection(this);
        }
        public string Caption { get => Page.Text; set => Page.Text = value; }
        public bool Visible { get => visible; set { visible = value; Ribbon?.Sync(); } }
        bool visible = true;
        public RibbonGroupsCollection Groups { get; }
        public Ribbon Ribbon { get; internal set; }
        internal UltraToolbarsManager Manager => Ribbon?.Manager;
    }

    public class RibbonTabsCollection : IEnumerable<RibbonTab>
    {
        readonly Ribbon ribbon;
        readonly List<RibbonTab> list = new List<RibbonTab>();
        internal RibbonTabsCollection(Ribbon ribbon) { this.ribbon = ribbon; }
        public int Count => list.Count;
        public RibbonTab this[int i] => list[i];
        public RibbonTab this[string key] => list.First(t => t.Key == key);
        public bool Exists(string key) => list.Any(t => t.Key == key);
        public RibbonTab Add(string key) => Add(new RibbonTab(key));
        public RibbonTab Add(string key, string caption) => Add(new RibbonTab(key, caption));
        public RibbonTab Add(RibbonTab tab) { list.Add(tab); tab.Ribbon = ribbon; ribbon.Sync(); return tab; }
        public void Remove(RibbonTab tab) { if (list.Remove(tab)) { tab.Ribbon = null; ribbon.Sync(); } }
        public void Clear() { foreach (var t in list) t.Ribbon = null; list.Clear(); ribbon.Sync(); }
        public IEnumerator<RibbonTab> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    /// <summary>The ribbon: a TabControl docked at the top of the manager's container, one page per visible tab.</summary>
    public class Ribbon
    {
        internal readonly TabControl Control = new TabControl { Dock = DockStyle.Top, Height = 110 };
        internal Ribbon(UltraToolbarsManager manager)
        {
            Manager = manager;
            Tabs = new RibbonTabsCollection(this);
            Control.SelectedIndexChanged += (s, e) => SelectedTabChanged?.Invoke(this, EventArgs.Empty);
        }
        public UltraToolbarsManager Manager { get; }
        public RibbonTabsCollection Tabs { get; }
        /// <summary>
        /// Caption is only stored and shown nowhere, unlike the Infragistics ribbon, which displays
        /// its caption in the form's title area.
        /// </summary>
        public string Caption { get; set; }
        public bool Visible { get => visible; set { visible = value; Manager.Dock(); } }
        bool visible;
        public RibbonTab SelectedTab
        {
            get => Tabs.FirstOrDefault(t => t.Page == Control.SelectedTab);
            set { if (value != null && Control.TabPages.Contains(value.Page)) Control.SelectedTab = value.Page; }
        }
        public event EventHandler SelectedTabChanged;

        internal void Sync()
        {
            var wanted = Tabs.Where(t => t.Visible).Select(t => t.Page).ToList();
            if (wanted.SequenceEqual(Control.TabPages.Cast<TabPage>())) return;
            var keep = Control.SelectedTab;
            Control.TabPages.Clear();
            foreach (var p in wanted) Control.TabPages.Add(p);
            if (keep != null && wanted.Contains(keep)) Control.SelectedTab = keep;
        }
    }

    /// <summary>Toolbars manager of a form: shows its ribbon at the top of DockWithinContainer and raises ToolClick for every tool.</summary>
    public class UltraToolbarsManager : Component
    {
        Control container;
        public UltraToolbarsManager() { Ribbon = new Ribbon(this); Tools = new ToolsCollection(null); }
        public UltraToolbarsManager(IContainer components) : this() { components?.Add(this); }

        public Ribbon Ribbon { get; }
        public ToolsCollection Tools { get; }
        /// <summary>
        /// FormDisplayStyle and Office2007UICompatibility are only stored and leave the form's
        /// frame and look as they are, unlike Infragistics, where the display style changes how the
        /// form is drawn.
        /// </summary>
        public FormDisplayStyle FormDisplayStyle { get; set; }
        public bool Office2007UICompatibility { get; set; }
        public Control DockWithinContainer { get => container; set { container = value; Dock(); } }
        public event ToolClickEventHandler ToolClick;

        internal void RaiseToolClick(ToolBase tool) => ToolClick?.Invoke(this, new ToolClickEventArgs(tool));

        internal void Dock()
        {
            if (container == null) return;
            if (Ribbon.Visible && Ribbon.Control.Parent != container) { container.Controls.Add(Ribbon.Control); Ribbon.Control.SendToBack(); }
            else if (!Ribbon.Visible && Ribbon.Control.Parent == container) container.Controls.Remove(Ribbon.Control);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Ribbon.Control.Dispose();
            base.Dispose(disposing);
        }
    }
}
