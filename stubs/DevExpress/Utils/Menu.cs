// Stand-in for DevExpress.Utils.Menu (DXMenuItem, DXSubMenuItem, DXMenuCheckItem, DXPopupMenu): menu item models that
// become Windows Forms ToolStripMenuItems each time a menu is shown, so one item can sit in several menus; clicking
// raises the item's Click (and CheckedChanged for a check item).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
    /// <summary>Image settings of a menu item.</summary>
    public class MenuItemImageOptions
    {
        public Image Image { get; set; }
    }

    /// <summary>One command of a popup menu.</summary>
    public class DXMenuItem
    {
        public DXMenuItem() : this(string.Empty) { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) : this(caption) { if (click != null) Click += click; }
        public DXMenuItem(string caption, EventHandler click, Image image) : this(caption, click) { Image = image; }

        public string Caption { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        public MenuItemImageOptions ImageOptions { get; } = new MenuItemImageOptions();

        public Image Image
        {
            get { return ImageOptions.Image; }
            set { ImageOptions.Image = value; }
        }

        public event EventHandler Click;

        /// <summary>Raises Click as a user's click does.</summary>
        internal virtual void OnClick() { Click?.Invoke(this, EventArgs.Empty); }

        /// <summary>A fresh Windows Forms item that shows this one.</summary>
        internal virtual ToolStripItem CreateToolStripItem()
        {
            var item = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Visible = Visible, Tag = this };
            item.Click += (s, e) => OnClick();
            return item;
        }
    }

    /// <summary>Items of a menu or submenu.</summary>
    public class DXMenuItemCollection : List<DXMenuItem>
    {
    }

    /// <summary>A menu item that opens a submenu.</summary>
    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem() { }
        public DXSubMenuItem(string caption) : base(caption) { }
        public DXSubMenuItem(string caption, EventHandler beforePopup) : base(caption, beforePopup) { }

        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();

        internal override ToolStripItem CreateToolStripItem()
        {
            var item = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Visible = Visible, Tag = this };
            AddItems(item.DropDownItems, Items);
            return item;
        }

        /// <summary>Fills Windows Forms items from menu models, with a separator before each BeginGroup item.</summary>
        internal static void AddItems(ToolStripItemCollection target, IEnumerable<DXMenuItem> items)
        {
            foreach (DXMenuItem m in items)
            {
                if (!m.Visible) continue;
                if (m.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(m.CreateToolStripItem());
            }
        }
    }

    /// <summary>A menu item with a check mark.</summary>
    public class DXMenuCheckItem : DXMenuItem
    {
        private bool _checked;

        public DXMenuCheckItem() { }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CheckedChanged;

        internal override void OnClick()
        {
            Checked = !Checked;
            base.OnClick();
        }

        internal override ToolStripItem CreateToolStripItem()
        {
            var item = (ToolStripMenuItem)base.CreateToolStripItem();
            item.Checked = Checked;
            return item;
        }
    }

    /// <summary>A context menu; shown as a ContextMenuStrip.</summary>
    public class DXPopupMenu : DXSubMenuItem
    {
        public DXPopupMenu() { }

        /// <summary>Shows the items at a point of the control.</summary>
        internal void ShowOn(Control control, Point location)
        {
            var strip = new ContextMenuStrip();
            AddItems(strip.Items, Items);
            if (strip.Items.Count == 0) { strip.Dispose(); return; }
            strip.Show(control, location);
        }
    }
}
