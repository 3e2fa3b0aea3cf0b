// Stand-in for DevExpress.XtraTreeList.TreeList: a control that shows its TreeListNodes through an owner-drawn Windows
// Forms TreeView - one cell per visible column (the first beside the tree lines, the rest in columns at the right,
// with a caption header when ShowColumns is on), drawn by default or by CustomDrawNodeCell handlers; it keeps a
// focused node and a (multi-)selection, edits a cell in an overlaid TextEdit, drags nodes when DragNodesMode allows,
// and raises the node, cell, editor, menu and mouse events that the real tree raises.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Menu;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    /// <summary>The tree's selected nodes.</summary>
    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> _list = new List<TreeListNode>();
        private readonly TreeList _tree;
        internal TreeListMultiSelection(TreeList tree) { _tree = tree; }

        public int Count { get { return _list.Count; } }
        public TreeListNode this[int index] { get { return _list[index]; } }
        internal bool Contains(TreeListNode node) { return _list.Contains(node); }

        internal void Add(TreeListNode node)
        {
            if (node == null || _list.Contains(node)) return;
            if (!_tree.OptionsSelection.MultiSelect) _list.Clear();
            _list.Add(node);
            _tree.OnSelectionChanged();
        }

        internal void Remove(TreeListNode node) { if (_list.Remove(node)) _tree.OnSelectionChanged(); }

        public void Clear()
        {
            if (_list.Count == 0) return;
            _list.Clear();
            _tree.OnSelectionChanged();
        }

        internal void Set(TreeListNode node)
        {
            _list.Clear();
            if (node != null) _list.Add(node);
            _tree.OnSelectionChanged();
        }

        public IEnumerator<TreeListNode> GetEnumerator() { return _list.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TreeList : Control, ISupportInitialize
    {
        private readonly NodeTreeView _view;
        private readonly HeaderStrip _header;
        private TreeListNode _focused;
        private TextEdit _editor;
        private TreeListNode _editNode;
        private TreeListColumn _editColumn;
        private ToolTipController _toolTipController;
        private object _selectImageList;
        private int _updateCount;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection(this);
            OptionsView = new TreeListOptionsView(this);
            Painter = new TreeListPainter(this);
            ViewInfo = new TreeListViewInfo(this);
            RepositoryItems = new RepositoryItemCollection();

            _view = new NodeTreeView(this) { Dock = DockStyle.Fill };
            Nodes = new TreeListNodes(this, null, _view.Nodes);
            _header = new HeaderStrip(this) { Dock = DockStyle.Top };
            Controls.Add(_view);
            Controls.Add(_header);
            Size = new Size(200, 200);
            HookView();
        }

        #region Properties

        public TreeListNodes Nodes { get; }
        public TreeListColumnCollection Columns { get; }
        public TreeListMultiSelection Selection { get; }
        public RepositoryItemCollection RepositoryItems { get; }
        public TreeListPainter Painter { get; }
        public TreeListViewInfo ViewInfo { get; }

        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsView OptionsView { get; }
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
        public TreeListOptionsDragAndDrop OptionsDragAndDrop { get; } = new TreeListOptionsDragAndDrop();
        public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();
        public TreeListOptionsFind OptionsFind { get; } = new TreeListOptionsFind();
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();

        public int FixedLineWidth { get; set; } = 2;
        public int HorzScrollStep { get; set; } = 3;
        public int MinWidth { get; set; } = 20;

        public int TreeLevelWidth
        {
            get { return _view.Indent; }
            set { _view.Indent = Math.Max(5, value); }
        }

        public LineStyle TreeLineStyle
        {
            get { return OptionsView.TreeLineStyle; }
            set { OptionsView.TreeLineStyle = value; }
        }

        /// <summary>ImageList whose images the nodes' ImageIndex/SelectImageIndex point into.</summary>
        public object SelectImageList
        {
            get { return _selectImageList; }
            set
            {
                _selectImageList = value;
                _view.ImageList = value as ImageList;
            }
        }

        public ToolTipController ToolTipController
        {
            get { return _toolTipController; }
            set
            {
                _toolTipController = value;
                value?.Attach(this);
            }
        }

        public TreeListNode FocusedNode
        {
            get { return _focused; }
            set
            {
                if (value == null) { SetFocused(null); return; }
                _view.SelectedNode = value.TreeNode;
                SetFocused(value);
            }
        }

        internal TreeListColumn FocusedColumn { get; set; }

        public TreeListState State { get { return _editor != null ? TreeListState.Editing : TreeListState.Regular; } }

        /// <summary>Index of the first node in view among the visible (expanded) nodes.</summary>
        public int TopVisibleNodeIndex
        {
            get
            {
                List<TreeNode> visible = VisibleTreeNodes();
                return Math.Max(0, visible.IndexOf(_view.TopNode));
            }
            set
            {
                List<TreeNode> visible = VisibleTreeNodes();
                if (value >= 0 && value < visible.Count) _view.TopNode = visible[value];
            }
        }

        internal int FirstColumnIndex
        {
            get
            {
                TreeListColumn c = VisibleColumns().FirstOrDefault();
                return c == null ? 0 : c.AbsoluteIndex;
            }
        }

        #endregion

        #region Events

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event NodeEventHandler AfterExpand;
        public event BeforeCollapseEventHandler BeforeCollapse;
        public event CellValueChangedEventHandler CellValueChanged;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;
        public event EventHandler SelectionChanged;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        public event CustomDrawNodeButtonEventHandler CustomDrawNodeButton;
        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;
        public event RowCellClickEventHandler RowCellClick;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event CalcNodeDragImageIndexEventHandler CalcNodeDragImageIndex;

        internal void OnSelectionChanged()
        {
            _view.Invalidate();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Nodes

        /// <summary>Adds a node holding the column values (object[]) under the parent (null: top level).</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            TreeListNodes target = parentNode != null ? parentNode.Nodes : Nodes;
            return target.Add(nodeData);
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            TreeListNode node = AppendNode(nodeData, parentNode);
            node.Tag = tag;
            return node;
        }

        public void ClearNodes() { Nodes.Clear(); }

        /// <summary>Moves the node (with its children) under the destination (null: top level).</summary>
        public void MoveNode(TreeListNode sourceNode, TreeListNode destinationNode)
        {
            if (sourceNode == null || sourceNode == destinationNode) return;
            for (TreeListNode p = destinationNode; p != null; p = p.ParentNode) if (p == sourceNode) return;
            bool focused = _focused == sourceNode;
            TreeListNodes from = sourceNode.ParentNode != null ? sourceNode.ParentNode.Nodes : Nodes;
            from.Detach(sourceNode);
            (destinationNode != null ? destinationNode.Nodes : Nodes).Attach(sourceNode);
            if (focused) FocusedNode = sourceNode;
        }

        /// <summary>A node leaves the tree: it and its children leave the selection and the focus.</summary>
        internal void Forget(TreeListNode node)
        {
            Selection.Remove(node);
            if (_focused == node) _focused = null;
            foreach (TreeListNode child in node.Nodes) Forget(child);
        }

        /// <summary>Adds the node to the selection.</summary>
        public void SelectNode(TreeListNode node) { Selection.Add(node); }

        public void MakeNodeVisible(TreeListNode node) { node?.TreeNode.EnsureVisible(); }

        public void BeginUpdate() { _updateCount++; _view.BeginUpdate(); }

        public void EndUpdate()
        {
            if (_updateCount > 0) _updateCount--;
            _view.EndUpdate();
            if (_updateCount == 0) LayoutChanged();
        }

        public void BeginUnboundLoad() { BeginUpdate(); }
        public void EndUnboundLoad() { EndUpdate(); }

        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }

        private void SetFocused(TreeListNode node)
        {
            if (node == _focused) return;
            _focused = node;
            if (node != null && !OptionsSelection.MultiSelect) Selection.Set(node);
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(node));
            _view.Invalidate();
        }

        private List<TreeNode> VisibleTreeNodes()
        {
            var list = new List<TreeNode>();
            for (TreeNode n = _view.Nodes.Count > 0 ? _view.Nodes[0] : null; n != null; n = n.NextVisibleNode) list.Add(n);
            return list;
        }

        internal Rectangle RowBounds(TreeListNode node)
        {
            Rectangle b = node.TreeNode.Bounds;
            return new Rectangle(0, b.Y, _view.ClientSize.Width, b.Height > 0 ? b.Height : _view.ItemHeight);
        }

        internal void InvalidateNode(TreeListNode node)
        {
            if (node.TreeNode.TreeView != null) _view.Invalidate(RowBounds(node));
        }

        #endregion

        #region Columns and drawing

        internal List<TreeListColumn> VisibleColumns()
        {
            return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
        }

        /// <summary>Column layout has changed: node texts, header and lines follow.</summary>
        internal void LayoutChanged()
        {
            if (_updateCount > 0 || _view == null) return;
            _view.ShowLines = OptionsView.TreeLineStyle != LineStyle.None;
            Font rowFont = Appearance.Row.FontOr(Font);
            if (_view.Font != rowFont) _view.Font = rowFont;
            _header.Visible = OptionsView.ShowColumns && Columns.Count > 0;
            _header.Height = Font.Height + 8;
            foreach (TreeListNode n in AllNodes(Nodes)) n.UpdateText();
            _header.Invalidate();
            _view.Invalidate();
        }

        private static IEnumerable<TreeListNode> AllNodes(TreeListNodes nodes)
        {
            foreach (TreeListNode n in nodes)
            {
                yield return n;
                foreach (TreeListNode c in AllNodes(n.Nodes)) yield return c;
            }
        }

        /// <summary>Left edge of each column after the first (they sit at the right of the rows).</summary>
        internal List<KeyValuePair<TreeListColumn, Rectangle>> ColumnSpans(int treeCellLeft, int y, int height)
        {
            var result = new List<KeyValuePair<TreeListColumn, Rectangle>>();
            List<TreeListColumn> cols = VisibleColumns();
            if (cols.Count == 0) return result;
            int right = _view.ClientSize.Width;
            int restWidth = cols.Skip(1).Sum(c => c.Width);
            int firstRight = Math.Max(treeCellLeft + 10, right - restWidth);
            result.Add(new KeyValuePair<TreeListColumn, Rectangle>(cols[0], new Rectangle(treeCellLeft, y, firstRight - treeCellLeft, height)));
            int x = firstRight;
            foreach (TreeListColumn c in cols.Skip(1))
            {
                result.Add(new KeyValuePair<TreeListColumn, Rectangle>(c, new Rectangle(x, y, c.Width, height)));
                x += c.Width;
            }
            return result;
        }

        internal void DrawNode(DrawTreeNodeEventArgs e)
        {
            var node = e.Node.Tag as TreeListNode;
            if (node == null || e.Bounds.Width <= 0 && e.Bounds.Height <= 0) return;
            bool selected = Selection.Contains(node) || (node == _focused && Selection.Count == 0);
            // The TreeView draws the expand buttons itself; handlers still see each node's button being drawn.
            if (node.HasChildren) CustomDrawNodeButton?.Invoke(this, new CustomDrawNodeButtonEventArgs(node));
            foreach (var span in ColumnSpans(e.Bounds.X, e.Bounds.Y, e.Bounds.Height))
            {
                var app = new AppearanceObject
                {
                    BackColor = selected ? SystemColors.Highlight : _view.BackColor,
                    ForeColor = selected ? SystemColors.HighlightText : _view.ForeColor,
                    Font = _view.Font
                };
                NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(node, app));
                var args = new CustomDrawNodeCellEventArgs(e.Graphics, span.Value, node, span.Key, app, node.GetValue(span.Key));
                CustomDrawNodeCell?.Invoke(this, args);
                if (!args.Handled) DrawCellDefault(args);
            }
        }

        /// <summary>The default look of a cell: its back colour, then its image or text.</summary>
        internal void DrawCellDefault(CustomDrawNodeCellEventArgs e)
        {
            Rectangle r = e.Bounds;
            using (var b = new SolidBrush(e.Appearance.GetBackColor())) e.Graphics.FillRectangle(b, r);
            if (e.CellValue is Image img)
            {
                int h = Math.Min(img.Height, r.Height), w = img.Height > 0 ? img.Width * h / img.Height : 0;
                e.Graphics.DrawImage(img, new Rectangle(r.X + (r.Width - w) / 2, r.Y + (r.Height - h) / 2, w, h));
                return;
            }
            TextRenderer.DrawText(e.Graphics, e.CellText, e.Appearance.Font, r, e.Appearance.GetForeColor(),
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        internal void DrawHeader(Graphics g)
        {
            g.Clear(SystemColors.Control);
            int left = _view.Indent + (_view.ImageList != null ? _view.ImageList.ImageSize.Width + 3 : 0);
            foreach (var span in ColumnSpans(0, 0, _header.Height))
            {
                Rectangle r = span.Value;
                ControlPaint.DrawBorder(g, r, SystemColors.ControlDark, ButtonBorderStyle.Solid);
                TextRenderer.DrawText(g, span.Key.Caption, Font, Rectangle.Inflate(r, -3, 0), SystemColors.ControlText,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
        }

        #endregion

        #region Hit testing

        public TreeListHitInfo CalcHitInfo(Point point)
        {
            Point p = new Point(point.X, point.Y - (_header.Visible ? _header.Height : 0));
            TreeViewHitTestInfo ht = _view.HitTest(p);
            var node = ht.Node?.Tag as TreeListNode;
            if (node == null) return new TreeListHitInfo(null, null, HitInfoType.Empty);
            TreeListColumn col = null;
            foreach (var span in ColumnSpans(ht.Node.Bounds.X, ht.Node.Bounds.Y, ht.Node.Bounds.Height))
                if (p.X >= span.Value.X && p.X < span.Value.Right) col = span.Key;
            switch (ht.Location)
            {
                case TreeViewHitTestLocations.PlusMinus: return new TreeListHitInfo(node, null, HitInfoType.Button);
                case TreeViewHitTestLocations.Image: return new TreeListHitInfo(node, null, HitInfoType.SelectImage);
                case TreeViewHitTestLocations.Indent: return new TreeListHitInfo(node, null, HitInfoType.RowIndent);
                default: return new TreeListHitInfo(node, col ?? VisibleColumns().FirstOrDefault(), HitInfoType.Cell);
            }
        }

        #endregion

        #region Editing

        public BaseEdit ActiveEditor { get { return _editor; } }
        public object EditingValue { get { return _editor?.Text; } }

        /// <summary>Opens a text editor over the focused node's cell.</summary>
        public void ShowEditor()
        {
            if (!OptionsBehavior.Editable || OptionsBehavior.ReadOnly || _focused == null || _editor != null) return;
            _editNode = _focused;
            _editColumn = FocusedColumn ?? VisibleColumns().FirstOrDefault();
            if (_editColumn == null) return;
            _view.SelectedNode = _editNode.TreeNode;
            _editNode.TreeNode.EnsureVisible();
            Rectangle b = _editNode.TreeNode.Bounds;
            Rectangle cell = ColumnSpans(b.X, b.Y, b.Height).First(s => s.Key == _editColumn).Value;
            cell.Offset(0, _header.Visible ? _header.Height : 0);
            _editor = new TextEdit { Bounds = new Rectangle(cell.X, cell.Y, Math.Max(60, cell.Width), Math.Max(cell.Height, _view.ItemHeight)), Font = _view.Font };
            _editor.Text = Convert.ToString(_editNode.GetValue(_editColumn));
            _editor.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) { e.Handled = true; CloseEditor(); }
                else if (e.KeyCode == Keys.Escape) { e.Handled = true; HideEditor(); }
            };
            _editor.LostFocus += (s, e) => BeginInvoke(new Action(CloseEditor));
            Controls.Add(_editor);
            _editor.BringToFront();
            _editor.Focus();
            _editor.SelectAll();
            ShownEditor?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Writes the editor's text to the cell, raises CellValueChanged and closes the editor.</summary>
        public void CloseEditor()
        {
            if (_editor == null) return;
            TreeListNode node = _editNode;
            TreeListColumn col = _editColumn;
            string text = _editor.Text;
            bool changed = !Equals(Convert.ToString(node.GetValue(col)), text);
            RemoveEditor();
            if (changed)
            {
                node.SetValue(col, text);
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(node));
            }
        }

        /// <summary>Closes the editor, dropping its text.</summary>
        public void HideEditor() { RemoveEditor(); }

        private void RemoveEditor()
        {
            if (_editor == null) return;
            TextEdit ed = _editor;
            _editor = null;
            Controls.Remove(ed);
            ed.Dispose();
            _view.Focus();
            HiddenEditor?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Inner TreeView events

        private void HookView()
        {
            _view.AfterSelect += (s, e) => SetFocused(e.Node?.Tag as TreeListNode);
            _view.AfterExpand += (s, e) => AfterExpand?.Invoke(this, new NodeEventArgs(e.Node.Tag as TreeListNode));
            _view.BeforeCollapse += (s, e) =>
            {
                var args = new BeforeCollapseEventArgs(e.Node.Tag as TreeListNode);
                BeforeCollapse?.Invoke(this, args);
            };
            _view.DrawNode += (s, e) => DrawNode(e);
            _view.MouseDown += (s, e) =>
            {
                var hit = _view.HitTest(e.Location);
                var node = hit.Node?.Tag as TreeListNode;
                if (node != null && hit.Location != TreeViewHitTestLocations.PlusMinus)
                {
                    if (OptionsSelection.MultiSelect && (ModifierKeys & Keys.Control) != 0) node.Selected = !node.Selected;
                    else if (e.Button == MouseButtons.Left || !Selection.Contains(node)) Selection.Set(node);
                    _view.SelectedNode = hit.Node;
                }
                OnMouseDown(Translate(e));
                if (e.Button == MouseButtons.Right) OnRightClick(Translate(e).Location);
            };
            _view.MouseUp += (s, e) => OnMouseUp(Translate(e));
            _view.MouseMove += (s, e) => OnMouseMove(Translate(e));
            _view.MouseClick += (s, e) =>
            {
                MouseEventArgs te = Translate(e);
                OnMouseClick(te);
                TreeListHitInfo hit = CalcHitInfo(te.Location);
                if (hit.HitInfoType == HitInfoType.Cell) RowCellClick?.Invoke(this, new RowCellClickEventArgs(te, hit.Node));
            };
            _view.Click += (s, e) => OnClick(e);
            _view.DoubleClick += (s, e) => OnDoubleClick(e);
            _view.KeyDown += (s, e) => OnKeyDown(e);
            _view.KeyUp += (s, e) => OnKeyUp(e);
            _view.KeyPress += (s, e) => OnKeyPress(e);
            _view.DragOver += (s, e) => OnDragOver(e);
            _view.DragDrop += (s, e) => OnDragDrop(e);
            _view.DragEnter += (s, e) => OnDragEnter(e);
            _view.DragLeave += (s, e) => OnDragLeave(e);
            _view.ItemDrag += (s, e) =>
            {
                if (OptionsDragAndDrop.DragNodesMode == DragNodesMode.None) return;
                var node = (e.Item as TreeNode)?.Tag as TreeListNode;
                if (node == null) return;
                CalcNodeDragImageIndex?.Invoke(this, new CalcNodeDragImageIndexEventArgs(node, 0));
                DoDragDrop(new DataObject(node), DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Link);
            };
            _view.GotFocus += (s, e) => OnGotFocus(e);
            _view.LostFocus += (s, e) => OnLostFocus(e);
        }

        /// <summary>Mouse arguments in the tree's own coordinates.</summary>
        private MouseEventArgs Translate(MouseEventArgs e)
        {
            if (!_header.Visible) return e;
            return new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y + _header.Height, e.Delta);
        }

        private void OnRightClick(Point p)
        {
            var menu = new TreeListMenu(this);
            PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(menu));
            if (menu.Items.Count > 0) menu.Show(p);
        }

        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            set { base.AllowDrop = value; _view.AllowDrop = value; }
        }

        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; LayoutChanged(); }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            _view?.Invalidate();
            _header?.Invalidate();
        }

        #endregion

        /// <summary>The TreeView that shows the nodes, drawn by the tree list.</summary>
        private sealed class NodeTreeView : TreeView
        {
            public NodeTreeView(TreeList owner)
            {
                DrawMode = TreeViewDrawMode.OwnerDrawText;
                HideSelection = false;
                BorderStyle = BorderStyle.None;
                FullRowSelect = false;
                ShowRootLines = true;
            }
        }

        /// <summary>The column caption strip.</summary>
        private sealed class HeaderStrip : Control
        {
            private readonly TreeList _owner;

            public HeaderStrip(TreeList owner)
            {
                _owner = owner;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            }

            protected override void OnPaint(PaintEventArgs e) { _owner.DrawHeader(e.Graphics); }
        }
    }
}
