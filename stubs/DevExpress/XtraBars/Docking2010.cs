// Stand-in for DevExpress.XtraBars.Docking2010 (DocumentManager, BaseView/TabbedView, Document, DocumentGroup,
// DockingContainer and the document events): tabbed documents shown as the pages of a Windows Forms TabControl in the
// manager's container control. Each document's control comes from the view's QueryControl handlers; selecting a tab
// raises ControlShown (first time), DocumentDeactivated for the tab left and the manager's DocumentActivate.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace DevExpress.XtraBars.Docking2010.Views
{
    /// <summary>A document: a caption and the control it shows.</summary>
    public class BaseDocument : Component, ISupportInitialize
    {
        public BaseDocument() { }
        protected BaseDocument(IContainer container) { container?.Add(this); }

        public string Caption { get; set; } = string.Empty;
        public string ControlName { get; set; } = string.Empty;
        public string ControlTypeName { get; set; } = string.Empty;
        public Control Control { get; internal set; }

        // The designer brackets its settings; a document needs no deferred work.
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }

    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

    public class QueryControlEventArgs : DocumentEventArgs
    {
        internal QueryControlEventArgs(BaseDocument document) : base(document) { }
        public Control Control { get; set; }
    }

    public delegate void QueryControlEventHandler(object sender, QueryControlEventArgs e);

    public class DeferredControlLoadEventArgs : DocumentEventArgs
    {
        internal DeferredControlLoadEventArgs(BaseDocument document) : base(document) { }
    }

    public delegate void DeferredControlLoadEventHandler(object sender, DeferredControlLoadEventArgs e);

    /// <summary>How a manager lays its documents out.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        protected BaseView() { }
        protected BaseView(IContainer container) { container?.Add(this); }

        internal DocumentManager Manager { get; set; }

        /// <summary>Places the documents in the manager's container.</summary>
        internal abstract void Attach(Control container);

        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public class BaseViewCollection : List<BaseView>
    {
        public void AddRange(BaseView[] views) { base.AddRange(views); }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class DocumentProperties
    {
        public DefaultBoolean AllowClose { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowFloat { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>Defaults for all documents of a view.</summary>
    public class TabbedViewDocumentProperties
    {
        public bool AllowFloat { get; set; } = true;
    }

    public class Document : BaseDocument
    {
        public Document() { }
        public Document(IContainer container) : base(container) { }

        public DocumentProperties Properties { get; } = new DocumentProperties();
    }

    public class DocumentGroup : Component, ISupportInitialize
    {
        public DocumentGroup() { }
        public DocumentGroup(IContainer container) { container?.Add(this); }

        public List<Document> Items { get; } = new List<Document>();

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class DockingContainer
    {
        public DocumentGroup Element { get; set; }
    }

    /// <summary>Documents of a view; adding or removing one updates the tabs.</summary>
    public class DocumentCollection : List<BaseDocument>
    {
        private readonly TabbedView _view;
        internal DocumentCollection(TabbedView view) { _view = view; }

        public new void Add(BaseDocument document) { base.Add(document); _view.Rebuild(); }
        public void AddRange(BaseDocument[] documents) { base.AddRange(documents); _view.Rebuild(); }
        public new bool Remove(BaseDocument document) { bool r = base.Remove(document); _view.Rebuild(); return r; }
    }

    public class DockingContainerRoot
    {
        public List<DockingContainer> Nodes { get; } = new List<DockingContainer>();
    }

    /// <summary>Documents as tab pages.</summary>
    public class TabbedView : BaseView
    {
        private TabControl _tabs;
        private BaseDocument _active;
        private readonly HashSet<BaseDocument> _shown = new HashSet<BaseDocument>();
        private int _initCount;
        private bool _rebuilding;
        private List<BaseDocument> _order = new List<BaseDocument>();

        public TabbedView() { Documents = new DocumentCollection(this); }
        public TabbedView(IContainer container) : base(container) { Documents = new DocumentCollection(this); }

        public DocumentCollection Documents { get; }
        public List<DocumentGroup> DocumentGroups { get; } = new List<DocumentGroup>();
        public TabbedViewDocumentProperties DocumentProperties { get; } = new TabbedViewDocumentProperties();
        public DockingContainerRoot RootContainer { get; } = new DockingContainerRoot();

        public event QueryControlEventHandler QueryControl;
        public event DeferredControlLoadEventHandler ControlShown;
        public event DocumentEventHandler DocumentDeactivated;

        public override void BeginInit() { _initCount++; }

        public override void EndInit()
        {
            if (_initCount > 0) _initCount--;
            Rebuild();
        }

        internal override void Attach(Control container)
        {
            if (_tabs == null)
            {
                _tabs = new TabControl { Dock = DockStyle.Fill };
                _tabs.SelectedIndexChanged += (s, e) => { if (!_rebuilding) OnSelected(); };
                _tabs.HandleCreated += (s, e) => OnSelected();
            }
            if (container != null && _tabs.Parent != container) container.Controls.Add(_tabs);
            Rebuild();
        }

        /// <summary>Makes the tabs match Documents. A document's control is asked for (QueryControl) when its tab is
        /// first shown, as the real view defers loading.</summary>
        internal void Rebuild()
        {
            if (_initCount > 0 || _tabs == null) return;
            _rebuilding = true;
            try
            {
                _tabs.TabPages.Clear();
                _order = Ordered();
                foreach (BaseDocument doc in _order)
                {
                    var page = new TabPage(doc.Caption) { Tag = doc };
                    _tabs.TabPages.Add(page);
                    PlaceControl(doc, page);
                }
                int index = _active != null ? _order.IndexOf(_active) : -1;
                if (index >= 0) _tabs.SelectedIndex = index;
            }
            finally { _rebuilding = false; }
            if (_tabs.IsHandleCreated) OnSelected();
        }

        /// <summary>Tab order: the documents in their groups' order, then any others in Documents order.</summary>
        private List<BaseDocument> Ordered()
        {
            var result = new List<BaseDocument>();
            foreach (DocumentGroup g in DocumentGroups)
                foreach (Document d in g.Items)
                    if (Documents.Contains(d) && !result.Contains(d)) result.Add(d);
            foreach (BaseDocument d in Documents) if (!result.Contains(d)) result.Add(d);
            return result;
        }

        private static void PlaceControl(BaseDocument doc, TabPage page)
        {
            if (doc.Control == null || doc.Control.Parent == page) return;
            doc.Control.Dock = DockStyle.Fill;
            page.Controls.Add(doc.Control);
        }

        /// <summary>Asks the QueryControl handlers for the document's control if it has none yet.</summary>
        private void EnsureControl(BaseDocument doc)
        {
            if (doc.Control == null)
            {
                var args = new QueryControlEventArgs(doc);
                QueryControl?.Invoke(this, args);
                doc.Control = args.Control;
            }
            int i = _order.IndexOf(doc);
            if (i >= 0 && i < _tabs.TabPages.Count) PlaceControl(doc, _tabs.TabPages[i]);
        }

        private void OnSelected()
        {
            BaseDocument doc = _tabs.SelectedTab?.Tag as BaseDocument;
            if (doc == _active) return;
            if (doc != null) EnsureControl(doc);
            BaseDocument old = _active;
            _active = doc;
            if (old != null && Documents.Contains(old)) DocumentDeactivated?.Invoke(this, new DocumentEventArgs(old));
            if (doc != null && _shown.Add(doc)) ControlShown?.Invoke(this, new DeferredControlLoadEventArgs(doc));
            Manager?.RaiseDocumentActivate(doc);
        }

        /// <summary>Brings forward the document that shows the control: a loaded document, else the first unloaded one
        /// (the one named for the control first) whose QueryControl gives it; the other documents stay unloaded.</summary>
        public void ActivateDocument(Control control)
        {
            if (_tabs == null || control == null) return;
            BaseDocument doc = _order.FirstOrDefault(d => d.Control == control);
            foreach (BaseDocument d in _order.Where(d => d.Control == null).OrderBy(d => d.ControlName == control.Name ? 0 : 1).ToList())
            {
                if (doc != null) break;
                EnsureControl(d);
                if (d.Control == control) doc = d;
            }
            if (doc == null) return;
            _tabs.SelectedIndex = _order.IndexOf(doc);
            OnSelected();
        }
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    /// <summary>Shows its view's documents in the container control.</summary>
    public class DocumentManager : Component, ISupportInitialize
    {
        private Control _container;
        private BaseView _view;
        private int _initCount;

        public DocumentManager() { }
        public DocumentManager(IContainer container) { container?.Add(this); }

        public Control ContainerControl { get { return _container; } set { _container = value; Attach(); } }

        public BaseView View
        {
            get { return _view; }
            set
            {
                _view = value;
                if (_view != null) _view.Manager = this;
                Attach();
            }
        }

        public BaseViewCollection ViewCollection { get; } = new BaseViewCollection();

        public event DocumentEventHandler DocumentActivate;

        internal void RaiseDocumentActivate(BaseDocument document) { DocumentActivate?.Invoke(this, new DocumentEventArgs(document)); }

        private void Attach()
        {
            if (_initCount == 0 && _view != null && _container != null) _view.Attach(_container);
        }

        public void BeginInit() { _initCount++; }

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            Attach();
        }
    }
}
