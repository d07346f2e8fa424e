// Stands in for Infragistics.Win.UltraWinTabControl and UltraWinTabs: UltraTabControl on a Windows Forms TabControl.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTabs
{
    public enum TabLayoutStyle { SingleRowAutoSize, SingleRowFixed, SingleRowSizeToFit, SingleRowCompressed, SingleRowJustified, SingleRowTabsPerRow, MultiRowAutoSize, MultiRowSizeToFit, MultiRowAlignedWithSpace, MultiRowTabsPerRow, SizeToFit, ScrollNavigation, ScrollingAlignedWithSpacing, ScrollingWithEndButtons }
    public enum TabOrientation { Default, TopLeft, TopRight, BottomLeft, BottomRight, LeftTop, LeftBottom, RightTop, RightBottom }
    public enum TextOrientation { Default, Horizontal, Vertical, VerticalFarToNear, HorizontalFlipped }
}

namespace Infragistics.Win.UltraWinTabControl
{
    using Infragistics.Win.UltraWinTabs;

    public enum ViewStyle { Default, Standard, Office2003, VisualStudio, VisualStudio2005, Office2007, SystemDefault, WindowsVista, Office2010 }
    public enum UltraTabControlStyle { Default, Wizard, Flat, FlatBorderless, PropertyPage, PropertyPageFlat, VisualStudio2005, Office2007Ribbon, NotePage, NotePageFlat, Excel }
    public enum UltraTabControlAction { NextTab, PreviousTab, FirstTab, LastTab, SelectNextTab, SelectPreviousTab, SelectFirstTab, SelectLastTab, SelectNextVisibleTab, SelectPreviousVisibleTab, ActivateFirstTab, ActivateLastTab }

    public class SelectedTabChangedEventArgs : EventArgs
    {
        public SelectedTabChangedEventArgs(UltraTab previousSelectedTab, UltraTab tab) { PreviousSelectedTab = previousSelectedTab; Tab = tab; }
        public UltraTab PreviousSelectedTab { get; }
        public UltraTab Tab { get; }
    }
    public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

    public class SelectedTabChangingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public SelectedTabChangingEventArgs(UltraTab tab) { Tab = tab; }
        public UltraTab Tab { get; }
    }
    public delegate void SelectedTabChangingEventHandler(object sender, SelectedTabChangingEventArgs e);

    /// <summary>The page of one tab: a TabPage that knows its tab.</summary>
    public class UltraTabPageControl : TabPage
    {
        public UltraTab Tab { get; internal set; }

        /// <summary>As on Windows, the tab control's window comes first: Mono would park a page whose handle is asked for
        /// before its parent's (e.g. by CreateGraphics) under a hidden window, where it stays blank.</summary>
        protected override void CreateHandle()
        {
            if (Parent != null && !Parent.IsHandleCreated) { IntPtr parent = Parent.Handle; }
            if (!IsHandleCreated) base.CreateHandle();
        }
    }

    /// <summary>Holder of controls shown on every tab (moved onto the selected page).</summary>
    public class UltraTabSharedControlsPage : TabPage { }

    /// <summary>One tab; it owns its page from the start so callers can fill TabPage before the tab is added.</summary>
    public class UltraTab : KeyedSubObjectBase
    {
        UltraTabPageControl page;
        bool visible = true, enabled = true;

        public UltraTab() : this(null, null) { }
        public UltraTab(string key) : this(key, null) { }
        public UltraTab(string key, string text)
        {
            Key = key;
            TabPage = new UltraTabPageControl();
            if (text != null) Text = text;
        }

        public UltraTabControl TabControl { get; internal set; }
        public UltraTabPageControl TabPage
        {
            get => page;
            set { page = value; if (page != null) { page.Tab = this; page.UseVisualStyleBackColor = true; } TabControl?.Sync(); }
        }
        public string Text { get => page?.Text; set { if (page != null) page.Text = value; } }
        public string ToolTipText { get => page?.ToolTipText; set { if (page != null) page.ToolTipText = value; } }
        public bool Visible { get => visible; set { visible = value; TabControl?.Sync(); } }
        public bool Enabled { get => enabled; set { enabled = value; if (page != null) page.Enabled = value; } }
        public int Index => TabControl == null ? -1 : TabControl.Tabs.IndexOf(this);
        public bool Selected { get => TabControl != null && TabControl.SelectedTab == this; set { if (value && TabControl != null) TabControl.SelectedTab = this; } }
        public bool Active { get => Selected; set => Selected = value; }
        /// <summary>The tab's page is the one shown.</summary>
        public bool IsInView => visible && Selected;
        public Appearance Appearance { get; set; } = new Appearance();

        protected override void OnDispose()
        {
            TabControl?.Tabs.Remove(this);
            page?.Dispose();
        }
    }

    public class UltraTabsCollection : IEnumerable<UltraTab>
    {
        readonly UltraTabControl owner;
        readonly List<UltraTab> list = new List<UltraTab>();
        internal UltraTabsCollection(UltraTabControl owner) { this.owner = owner; }

        public int Count => list.Count;
        public UltraTab this[int index] => list[index];
        public UltraTab this[string key] => list.FirstOrDefault(t => t.Key == key) ?? throw new ArgumentException("No tab with key " + key);
        public bool Exists(string key) => list.Any(t => t.Key == key);
        public int IndexOf(UltraTab tab) => list.IndexOf(tab);
        public bool Contains(UltraTab tab) => list.Contains(tab);

        public UltraTab Add() => Add(null, null);
        public UltraTab Add(string key) => Add(key, key);
        public UltraTab Add(string key, string text)
        {
            var tab = new UltraTab(key, text);
            Add(tab);
            return tab;
        }
        public int Add(UltraTab tab)
        {
            Insert(list.Count, tab);
            return list.Count - 1;
        }
        public void AddRange(UltraTab[] tabs) { foreach (var t in tabs) Add(t); }
        public void Insert(int index, UltraTab tab)
        {
            tab.TabControl = owner;
            list.Insert(index, tab);
            owner.Sync();
        }
        public void Remove(UltraTab tab)
        {
            if (!list.Remove(tab)) return;
            tab.TabControl = null;
            owner.Sync();
        }
        public void RemoveAt(int index) => Remove(list[index]);
        public void Clear()
        {
            foreach (var t in list) t.TabControl = null;
            list.Clear();
            owner.Sync();
        }
        public IEnumerator<UltraTab> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    /// <summary>Controls that show on whichever tab is selected.</summary>
    public class SharedControlsCollection : IEnumerable<Control>
    {
        readonly UltraTabControl owner;
        internal readonly List<Control> list = new List<Control>();
        internal SharedControlsCollection(UltraTabControl owner) { this.owner = owner; }
        public int Count => list.Count;
        public void Add(Control c) { list.Add(c); owner.PlaceSharedControls(); }
        public void AddRange(Control[] cs) { foreach (var c in cs) Add(c); }
        public void Remove(Control c) { list.Remove(c); c.Parent?.Controls.Remove(c); }
        public IEnumerator<Control> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }

    public class UltraTabControl : TabControl
    {
        UltraTab current;
        bool syncing, setting, chosen, choosing;

        public UltraTabControl()
        {
            Tabs = new UltraTabsCollection(this);
            SharedControls = new SharedControlsCollection(this);
        }

        public UltraTabsCollection Tabs { get; }
        public SharedControlsCollection SharedControls { get; }
        /// <summary>
        /// ViewStyle and Style are only stored in this stub and do not change how the tabs are
        /// drawn, unlike Infragistics, which renders the tabs in the chosen style.
        /// </summary>
        public ViewStyle ViewStyle { get; set; }
        public UltraTabControlStyle Style { get; set; }
        /// <summary>
        /// The layout is only approximated. MultiRow values turn on Multiline. SingleRowJustified
        /// and SingleRowSizeToFit fill to the right, and SingleRowFixed gives fixed sizes. Every
        /// other value, the scrolling ones included, gives plain single-row tabs of normal size,
        /// with no scroll or end buttons of Infragistics' own.
        /// </summary>
        public TabLayoutStyle TabLayoutStyle
        {
            get => layout;
            set
            {
                layout = value;
                Multiline = value.ToString().StartsWith("MultiRow");
                SizeMode = value == TabLayoutStyle.SingleRowJustified || value == TabLayoutStyle.SingleRowSizeToFit ? TabSizeMode.FillToRight
                    : value == TabLayoutStyle.SingleRowFixed ? TabSizeMode.Fixed : TabSizeMode.Normal;
            }
        }
        TabLayoutStyle layout;
        /// <summary>
        /// Only the side named first is kept, so TopRight gives Top and RightBottom gives Right.
        /// Where the tabs sit along that side is lost, unlike Infragistics, which also honours the
        /// second part.
        /// </summary>
        public TabOrientation TabOrientation
        {
            get => orientation;
            set { orientation = value; var s = value.ToString(); Alignment = s.StartsWith("Left") ? TabAlignment.Left : s.StartsWith("Right") ? TabAlignment.Right : s.StartsWith("Bottom") ? TabAlignment.Bottom : TabAlignment.Top; }
        }
        TabOrientation orientation;
        /// <summary>
        /// TextOrientation, InterTabSpacing and the Appearance objects, here and on UltraTab, are
        /// stored but never read when the tabs are drawn, unlike Infragistics, where they change
        /// the text direction, the gaps and the look of the tabs.
        /// </summary>
        public TextOrientation TextOrientation { get; set; }
        public int InterTabSpacing { get; set; }
        public Size TabPageSize { get => DisplayRectangle.Size; set => Size = value + (Size - DisplayRectangle.Size); }
        public Appearance Appearance { get; set; } = new Appearance();

        public event SelectedTabChangedEventHandler SelectedTabChanged;
        public event SelectedTabChangingEventHandler SelectedTabChanging;

        public new UltraTab SelectedTab
        {
            get => current;
            set
            {
                if (value == null || value == current || value.TabPage == null || !TabPages.Contains(value.TabPage)) return;
                var e = new SelectedTabChangingEventArgs(value);
                SelectedTabChanging?.Invoke(this, e);
                if (e.Cancel) return;
                setting = true;
                chosen = true;
                try { base.SelectedTab = value.TabPage; } finally { setting = false; }
                Reconcile();
            }
        }
        public UltraTab ActiveTab { get => SelectedTab; set => SelectedTab = value; }

        public bool PerformAction(UltraTabControlAction action)
        {
            var visible = Tabs.Where(t => t.Visible && t.Enabled).ToList();
            if (visible.Count == 0) return false;
            int i = visible.IndexOf(current);
            UltraTab target;
            switch (action)
            {
                case UltraTabControlAction.NextTab:
                case UltraTabControlAction.SelectNextTab:
                case UltraTabControlAction.SelectNextVisibleTab:
                    target = i + 1 < visible.Count ? visible[i + 1] : null; break;
                case UltraTabControlAction.PreviousTab:
                case UltraTabControlAction.SelectPreviousTab:
                case UltraTabControlAction.SelectPreviousVisibleTab:
                    target = i > 0 ? visible[i - 1] : null; break;
                case UltraTabControlAction.FirstTab:
                case UltraTabControlAction.SelectFirstTab:
                case UltraTabControlAction.ActivateFirstTab:
                    target = visible[0]; break;
                default:
                    target = visible[visible.Count - 1]; break;
            }
            if (target == null) return false;
            SelectedTab = target;
            return current == target;
        }

        protected override Control.ControlCollection CreateControlsInstance() => new PageCollection(this);

        class PageCollection : TabControl.ControlCollection
        {
            public PageCollection(TabControl owner) : base(owner) { }
            public override void Add(Control value)
            {
                // A shared-controls page added to Controls is dropped, so controls placed on it
                // are never shown; only SharedControls puts controls on every tab here.
                // Infragistics instead hosts that page and shows its controls on each tab.
                if (value is UltraTabSharedControlsPage) return;
                base.Add(value);
            }
        }

        /// <summary>Puts the visible tabs' pages into the TabControl in the order of Tabs.</summary>
        internal void Sync()
        {
            var wanted = Tabs.Where(t => t.Visible && t.TabPage != null).Select(t => (TabPage)t.TabPage).ToList();
            if (!wanted.SequenceEqual(TabPages.Cast<TabPage>()))
            {
                var keep = current;
                syncing = true;
                SuspendLayout();
                try
                {
                    // Mono's TabControl fails (index out of range) when a page it removes holds the focus: the focus goes to the tab control first
                    if (GetContainerControl() is ContainerControl container && container.ActiveControl != null && container.ActiveControl != this && Contains(container.ActiveControl)) container.ActiveControl = this;
                    foreach (var p in TabPages.Cast<TabPage>().Where(p => !wanted.Contains(p)).ToList()) TabPages.Remove(p);
                    for (int i = 0; i < wanted.Count; i++)
                    {
                        if (i < TabPages.Count && TabPages[i] == wanted[i]) continue;
                        if (TabPages.Contains(wanted[i])) TabPages.Remove(wanted[i]);
                        TabPages.Insert(i, wanted[i]);
                    }
                    if (keep != null && keep.TabPage != null && TabPages.Contains(keep.TabPage)) base.SelectedTab = keep.TabPage;
                }
                finally { ResumeLayout(); syncing = false; }
            }
            Reconcile();
            ChooseFirstLater();
        }

        /// <summary>As Infragistics: SelectedTab stays null after Tabs.Add; when the code has chosen none by the time the
        /// window gets to it (after the current event), the first tab is selected.</summary>
        void ChooseFirstLater()
        {
            if (chosen || choosing || TabPages.Count == 0 || !IsHandleCreated) return;
            choosing = true;
            BeginInvoke((Action)(() => { choosing = false; if (!chosen && TabPages.Count > 0) { chosen = true; Reconcile(); } }));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ChooseFirstLater();
        }

        void Reconcile()
        {
            if (syncing || !chosen) return;
            var page = SelectedIndex >= 0 && SelectedIndex < TabPages.Count ? TabPages[SelectedIndex] as UltraTabPageControl : null;
            var now = page?.Tab;
            if (now == current) return;
            var prev = current;
            current = now;
            PlaceSharedControls();
            SelectedTabChanged?.Invoke(this, new SelectedTabChangedEventArgs(prev, now));
        }

        internal void PlaceSharedControls()
        {
            if (current?.TabPage == null) return;
            foreach (var c in SharedControls.list)
                if (c.Parent != current.TabPage) { current.TabPage.Controls.Add(c); c.BringToFront(); }
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            if (syncing || setting || e.Cancel || !(e.TabPage is UltraTabPageControl p) || p.Tab == current) return;
            var args = new SelectedTabChangingEventArgs(p.Tab);
            SelectedTabChanging?.Invoke(this, args);
            e.Cancel = args.Cancel;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!syncing && !setting) chosen = true;
            Reconcile();
        }
    }
}
