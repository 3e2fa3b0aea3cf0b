// Stand-in for DevExpress.XtraBars.Ribbon (RibbonControl, RibbonPage, RibbonPageGroup and the ribbon enums): a
// control made of two Windows Forms ToolStrips - page headers (with the page-header items at the right) and the
// selected page's groups, each group's item links as buttons between separators. Clicking a button raises its
// BarItem's ItemClick; clicking a header selects that page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonItemStyles { Default, Large, SmallWithText, SmallWithoutText, All }
    public enum ShowPageHeadersMode { Default, Show, Hide, ShowOnMultiplePages }
    public enum RibbonPageCategoryAlignment { Default, Left, Right }
    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013, Office2019, TabletOffice, OfficeUniversal, MacOffice }
    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }

    /// <summary>A named group of item links on a page.</summary>
    public class RibbonPageGroup : Component
    {
        private string _text = string.Empty;

        public RibbonPageGroup() { ItemLinks = new BarItemLinkCollection(Changed); }

        public BarItemLinkCollection ItemLinks { get; }
        public string Name { get; set; } = string.Empty;
        public string Text { get { return _text; } set { _text = value; Changed(); } }
        public bool ShowCaptionButton { get; set; } = true;

        internal RibbonPage Page { get; set; }

        private void Changed() { Page?.Changed(); }
    }

    public class RibbonPageGroupCollection : List<RibbonPageGroup>
    {
        private readonly RibbonPage _page;
        internal RibbonPageGroupCollection(RibbonPage page) { _page = page; }

        public new void Add(RibbonPageGroup group) { group.Page = _page; base.Add(group); _page.Changed(); }
        public new void Clear() { base.Clear(); _page.Changed(); }
    }

    /// <summary>A tab of the ribbon.</summary>
    public class RibbonPage : Component
    {
        private string _text = string.Empty;

        public RibbonPage() { Groups = new RibbonPageGroupCollection(this); }

        public RibbonPageGroupCollection Groups { get; }
        public string Name { get; set; } = string.Empty;
        public string Text { get { return _text; } set { _text = value; Changed(); } }

        internal RibbonControl Ribbon { get; set; }

        internal void Changed() { Ribbon?.Rebuild(); }
    }

    public class RibbonPageCollection : List<RibbonPage>
    {
        private readonly RibbonControl _ribbon;
        internal RibbonPageCollection(RibbonControl ribbon) { _ribbon = ribbon; }

        public new void Add(RibbonPage page) { page.Ribbon = _ribbon; base.Add(page); _ribbon.Rebuild(); }
        public new void Insert(int index, RibbonPage page) { page.Ribbon = _ribbon; base.Insert(index, page); _ribbon.Rebuild(); }
    }

    /// <summary>The ribbon's item store: creates and registers its items.</summary>
    public class RibbonBarItems : BarItems
    {
        internal RibbonBarItems(BarManager manager) : base(manager) { }

        /// <summary>A new button with the caption, owned by the ribbon.</summary>
        public BarButtonItem CreateButton(string caption)
        {
            var item = new BarButtonItem { Caption = caption };
            Add(item);
            return item;
        }
    }

    /// <summary>The ribbon's bar manager: its images are the ribbon's.</summary>
    public class RibbonBarManager : BarManager
    {
        private readonly RibbonControl _ribbon;
        internal RibbonBarManager(RibbonControl ribbon) { _ribbon = ribbon; }

        internal override object Images { get { return _ribbon.Images; } set { _ribbon.Images = value; } }
    }

    public class RibbonOptionsPageCategories
    {
        public RibbonPageCategoryAlignment Alignment { get; set; } = RibbonPageCategoryAlignment.Default;
    }

    public class RibbonControl : Control, ISupportInitialize
    {
        private readonly ToolStrip _headers;
        private readonly ToolStrip _body;
        private readonly RibbonBarManager _manager;
        private RibbonPage _selected;
        private ShowPageHeadersMode _headersMode = ShowPageHeadersMode.Default;
        private object _images;
        private int _initCount;

        public RibbonControl()
        {
            _manager = new RibbonBarManager(this) { Form = this };
            Items = new RibbonBarItems(_manager);
            Pages = new RibbonPageCollection(this);
            PageHeaderItemLinks = new BarItemLinkCollection(Rebuild);
            ExpandCollapseItem = new BarButtonItem { Caption = "Expand/Collapse", Manager = _manager };
            SearchEditItem = new BarItem { Caption = "Search", Manager = _manager, Visibility = BarItemVisibility.Never };

            _body = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, AutoSize = false, Stretch = true };
            _headers = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            Controls.Add(_body);
            Controls.Add(_headers);
            Size = new Size(400, 120);
        }

        public RibbonBarItems Items { get; }
        public RibbonPageCollection Pages { get; }
        public BarItemLinkCollection PageHeaderItemLinks { get; }
        public BarManager Manager { get { return _manager; } }
        public BarButtonItem ExpandCollapseItem { get; }
        public BarItem SearchEditItem { get; }
        public RibbonOptionsPageCategories OptionsPageCategories { get; } = new RibbonOptionsPageCategories();
        public RibbonControlStyle RibbonStyle { get; set; } = RibbonControlStyle.Default;
        public DefaultBoolean ShowApplicationButton { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean ShowExpandCollapseButton { get; set; } = DefaultBoolean.Default;
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; } = RibbonQuickAccessToolbarLocation.Default;

        public int MaxItemId
        {
            get { return _manager.MaxItemId; }
            set { _manager.MaxItemId = value; }
        }

        /// <summary>ImageList or ImageCollection that item ImageIndex values point into.</summary>
        public object Images
        {
            get { return _images; }
            set { _images = value; Rebuild(); }
        }

        public ShowPageHeadersMode ShowPageHeadersMode
        {
            get { return _headersMode; }
            set { _headersMode = value; Rebuild(); }
        }

        internal RibbonPage SelectedPage
        {
            get { return _selected; }
            set { _selected = value; Rebuild(); }
        }

        public void BeginInit() { _initCount++; }

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            Rebuild();
        }

        /// <summary>Shows the pages, groups and items as they now stand.</summary>
        internal void Rebuild()
        {
            if (_initCount > 0) return;
            if (_selected == null || !Pages.Contains(_selected)) _selected = Pages.Count > 0 ? Pages[0] : null;

            _headers.SuspendLayout();
            _body.SuspendLayout();
            ClearStrip(_headers);
            ClearStrip(_body);

            foreach (RibbonPage page in Pages)
            {
                RibbonPage p = page;
                var tab = new ToolStripButton(p.Text) { Checked = p == _selected, CheckOnClick = false };
                tab.Click += (s, e) => SelectedPage = p;
                _headers.Items.Add(tab);
            }
            foreach (BarItemLink link in PageHeaderItemLinks)
            {
                ToolStripItem v = link.Item.CreateView(false);
                v.Alignment = ToolStripItemAlignment.Right;
                v.TextImageRelation = TextImageRelation.ImageBeforeText;
                _headers.Items.Add(v);
            }
            _headers.Visible = _headersMode != ShowPageHeadersMode.Hide;

            if (_selected != null)
            {
                foreach (RibbonPageGroup group in _selected.Groups)
                {
                    if (group.ItemLinks.Count == 0) continue;
                    if (_body.Items.Count > 0) _body.Items.Add(new ToolStripSeparator());
                    group.ItemLinks.Fill(_body.Items, false);
                }
            }
            _body.ResumeLayout(true);
            _headers.ResumeLayout(true);
        }

        private static void ClearStrip(ToolStrip strip)
        {
            var old = new List<ToolStripItem>();
            foreach (ToolStripItem i in strip.Items) old.Add(i);
            strip.Items.Clear();
            foreach (ToolStripItem i in old) i.Dispose();
        }
    }
}
