// Stand-in for DevExpress.XtraBars.PopupMenu: a menu of bar item links shown as a Windows Forms ContextMenuStrip at a
// screen point; Opened tells whether it is showing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraBars
{
    public class PopupMenu : Component, ISupportInitialize
    {
        private ContextMenuStrip _strip;
        private BarManager _manager;

        public PopupMenu(IContainer container) { ItemLinks = new BarItemLinkCollection(() => { }); container?.Add(this); }
        public PopupMenu(BarManager manager) { ItemLinks = new BarItemLinkCollection(() => { }); _manager = manager; }

        public BarItemLinkCollection ItemLinks { get; }
        public string Name { get; set; } = string.Empty;

        internal BarManager Manager { get { return _manager ?? Ribbon?.Manager; } }

        /// <summary>The ribbon whose manager owns the items.</summary>
        public RibbonControl Ribbon { get; set; }

        /// <summary>True while the menu is showing.</summary>
        public bool Opened { get { return _strip != null && _strip.Visible; } }

        public void AddItems(BarItem[] items)
        {
            foreach (BarItem item in items)
            {
                if (item.Manager == null) item.Manager = Manager;
                ItemLinks.Add(item);
            }
        }

        /// <summary>Shows the menu at a screen point.</summary>
        public void ShowPopup(Point screenPoint)
        {
            HidePopup();
            _strip = new ContextMenuStrip();
            FillItems(_strip.Items);
            _strip.Show(screenPoint);
        }

        private void HidePopup() { if (_strip != null && _strip.Visible) _strip.Close(); }

        internal void FillItems(ToolStripItemCollection target) { ItemLinks.Fill(target, true); }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _strip?.Dispose();
            base.Dispose(disposing);
        }
    }
}
