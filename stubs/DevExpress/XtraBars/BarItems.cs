// Stand-in for DevExpress.XtraBars bar items (BarItem, BarButtonItem, BarCheckItem, BarManager, ItemClick types,
// BarAndDockingController): command models that become Windows Forms ToolStrip items wherever they are linked (a
// ribbon page group, a popup menu); clicking one raises the item's ItemClick and then its manager's ItemClick.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraBars
{
    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
    public enum AnimationType { System, None, Fade, Slide, Unfold, Random }
    internal enum BarItemVisibility { Always, Never }

    public class ItemClickEventArgs : EventArgs
    {
        internal ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>Image settings of a bar item.</summary>
    public class BarItemImageOptions
    {
        private readonly BarItem _owner;
        private Image _image;
        internal BarItemImageOptions(BarItem owner) { _owner = owner; }

        public Image Image { get { return _image; } set { _image = value; _owner.UpdateViews(); } }
    }

    /// <summary>A command of a bar, ribbon or popup menu.</summary>
    public class BarItem : Component
    {
        private string _caption = string.Empty;
        private bool _enabled = true;
        private int _imageIndex = -1;
        private BarItemVisibility _visibility = BarItemVisibility.Always;
        private readonly List<ToolStripItem> _views = new List<ToolStripItem>();

        public BarItem() { ImageOptions = new BarItemImageOptions(this); }

        protected BarItem(BarManager manager) : this()
        {
            Manager = manager;
            manager?.Items.Add(this);
        }

        internal BarManager Manager { get; set; }
        public int Id { get; set; } = -1;
        public string Name { get; set; } = string.Empty;
        public object Tag { get; set; }
        public string Hint { get; set; } = string.Empty;
        public RibbonItemStyles RibbonStyle { get; set; } = RibbonItemStyles.Default;
        public BarItemImageOptions ImageOptions { get; }

        public string Caption { get { return _caption; } set { _caption = value; UpdateViews(); } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; UpdateViews(); } }
        public int ImageIndex { get { return _imageIndex; } set { _imageIndex = value; UpdateViews(); } }
        internal BarItemVisibility Visibility { get { return _visibility; } set { _visibility = value; UpdateViews(); } }

        public event ItemClickEventHandler ItemClick;

        /// <summary>A click on the item: raises ItemClick, then the manager's ItemClick.</summary>
        internal virtual void OnClick()
        {
            var args = new ItemClickEventArgs(this);
            ItemClick?.Invoke(this, args);
            Manager?.RaiseItemClick(args);
        }

        /// <summary>The item's image: its own, else the one at ImageIndex in the manager's (ribbon's) images.</summary>
        internal Image GetImage()
        {
            return ImageOptions.Image ?? ImageSource.Get(Manager?.Images, _imageIndex);
        }

        /// <summary>A Windows Forms item showing this one; it follows later changes.</summary>
        internal ToolStripItem CreateView(bool inMenu)
        {
            ToolStripItem view = CreateViewCore(inMenu);
            view.Tag = this;
            _views.Add(view);
            UpdateView(view);
            return view;
        }

        protected virtual ToolStripItem CreateViewCore(bool inMenu)
        {
            ToolStripItem view = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            view.Click += (s, e) => OnClick();
            return view;
        }

        internal void UpdateViews()
        {
            _views.RemoveAll(v => v.IsDisposed);
            foreach (ToolStripItem v in _views) UpdateView(v);
        }

        protected virtual void UpdateView(ToolStripItem view)
        {
            view.Text = _caption;
            view.Enabled = _enabled;
            view.Visible = _visibility != BarItemVisibility.Never;
            view.ToolTipText = string.IsNullOrEmpty(Hint) ? _caption : Hint;
            view.Image = GetImage();
            bool large = RibbonStyle == RibbonItemStyles.Large && !(view is ToolStripMenuItem);
            view.TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            view.ImageScaling = ToolStripItemImageScaling.None;
            Font f = BarAndDockingController.Default.AppearancesBar.ItemsFont;
            if (f != null) view.Font = f;
        }
    }

    /// <summary>A push button, check button or button with a drop-down menu.</summary>
    public class BarButtonItem : BarItem
    {
        private BarButtonStyle _style = BarButtonStyle.Default;
        private bool _down;

        public BarButtonItem() { }

        public BarButtonStyle ButtonStyle { get { return _style; } set { _style = value; UpdateViews(); } }

        /// <summary>Pressed state of a check button.</summary>
        public bool Down { get { return _down; } set { _down = value; UpdateViews(); } }

        /// <summary>Menu that the drop-down arrow opens.</summary>
        public PopupMenu DropDownControl { get; set; }

        internal override void OnClick()
        {
            if (_style == BarButtonStyle.Check || _style == BarButtonStyle.CheckDropDown) Down = !_down;
            base.OnClick();
        }

        protected override ToolStripItem CreateViewCore(bool inMenu)
        {
            if (_style == BarButtonStyle.DropDown && !inMenu)
            {
                var split = new ToolStripSplitButton();
                split.ButtonClick += (s, e) => OnClick();
                split.DropDownOpening += (s, e) =>
                {
                    split.DropDownItems.Clear();
                    DropDownControl?.FillItems(split.DropDownItems);
                    if (split.DropDownItems.Count == 0) split.DropDownItems.Add(new ToolStripMenuItem { Enabled = false });
                };
                split.DropDownItems.Add(new ToolStripMenuItem { Enabled = false });
                return split;
            }
            return base.CreateViewCore(inMenu);
        }

        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            bool check = _style == BarButtonStyle.Check || _style == BarButtonStyle.CheckDropDown;
            if (view is ToolStripButton b) b.Checked = check && _down;
            if (view is ToolStripMenuItem m) m.Checked = check && _down;
        }
    }

    /// <summary>An item with a check mark that a click toggles.</summary>
    public class BarCheckItem : BarItem
    {
        private bool _checked;

        public BarCheckItem(BarManager manager) : base(manager) { }

        public bool Checked { get { return _checked; } set { _checked = value; UpdateViews(); } }

        internal override void OnClick()
        {
            Checked = !_checked;
            base.OnClick();
        }

        protected override void UpdateView(ToolStripItem view)
        {
            base.UpdateView(view);
            if (view is ToolStripButton b) b.Checked = _checked;
            if (view is ToolStripMenuItem m) m.Checked = _checked;
        }
    }

    /// <summary>A place where an item is shown (a group or menu row).</summary>
    public class BarItemLink
    {
        internal BarItemLink(BarItem item) { Item = item; }
        internal BarItem Item { get; }
    }

    /// <summary>Item links of a group, page header or popup menu.</summary>
    public class BarItemLinkCollection : List<BarItemLink>
    {
        private readonly Action _changed;
        internal BarItemLinkCollection(Action changed) { _changed = changed; }

        public BarItemLink Add(BarItem item)
        {
            var link = new BarItemLink(item);
            base.Add(link);
            _changed();
            return link;
        }

        public new void Clear() { base.Clear(); _changed(); }

        /// <summary>Windows Forms items for the links.</summary>
        internal void Fill(ToolStripItemCollection target, bool inMenu)
        {
            foreach (BarItemLink link in this) target.Add(link.Item.CreateView(inMenu));
        }
    }

    /// <summary>Items a manager owns.</summary>
    public class BarItems : List<BarItem>
    {
        private readonly BarManager _manager;
        internal BarItems(BarManager manager) { _manager = manager; }

        public new void Add(BarItem item)
        {
            if (!Contains(item)) base.Add(item);
            if (item.Manager == null) item.Manager = _manager;
        }

        public void AddRange(BarItem[] items) { foreach (BarItem i in items) if (i != null) Add(i); }
    }

    /// <summary>Owns bar items, gives them ids and images, and raises ItemClick for any of them.</summary>
    public class BarManager : Component
    {
        private int _maxId;

        public BarManager() { Items = new BarItems(this); }

        internal BarItems Items { get; }

        /// <summary>The form (control) the menus belong to.</summary>
        public Control Form { get; set; }

        public AnimationType MenuAnimationType { get; set; } = AnimationType.System;

        /// <summary>ImageList or ImageCollection that item ImageIndex values point into.</summary>
        internal virtual object Images { get; set; }

        public event ItemClickEventHandler ItemClick;

        internal void RaiseItemClick(ItemClickEventArgs e) { ItemClick?.Invoke(this, e); }

        internal int MaxItemId { get { return _maxId; } set { _maxId = value; } }

        /// <summary>A new unique item id.</summary>
        public int GetNewItemId() { return _maxId++; }
    }

    /// <summary>Appearance of bar items.</summary>
    public class BarAppearances
    {
        public Font ItemsFont { get; set; }
    }

    /// <summary>Shared look of bars and menus.</summary>
    public class BarAndDockingController : Component
    {
        public static BarAndDockingController Default { get; } = new BarAndDockingController();

        public BarAppearances AppearancesBar { get; } = new BarAppearances();
    }
}

namespace DevExpress.XtraBars.Docking
{
    // Namespace named by usings in 018 and 026; nothing in it is called.
    internal static class NamespaceAnchor { }
}
