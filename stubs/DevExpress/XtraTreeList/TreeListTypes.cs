// Stand-in for the DevExpress.XtraTreeList support types (columns, options, hit info, event arguments and handlers,
// enums, the node menu, paint helpers, view info): the models and arguments that TreeList, built on a Windows Forms
// TreeView, raises and reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowMove { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    /// <summary>A column of a tree list: its values are the nodes' values at its AbsoluteIndex.</summary>
    public class TreeListColumn : Component
    {
        private string _caption = string.Empty;
        private int _visibleIndex = -1;
        private int _width = 100;
        private int _minWidth = 20;

        internal TreeList Tree { get; set; }

        /// <summary>Index of the column's value in each node's data.</summary>
        public int AbsoluteIndex { get; internal set; }

        internal string FieldName { get; set; } = string.Empty;
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public RepositoryItem ColumnEdit { get; set; }

        public string Caption { get { return _caption; } set { _caption = value; Tree?.LayoutChanged(); } }
        public int VisibleIndex { get { return _visibleIndex; } set { _visibleIndex = value; Tree?.LayoutChanged(); } }
        internal bool Visible { get { return _visibleIndex >= 0; } }
        public int Width { get { return _width; } set { _width = Math.Max(_minWidth, value); Tree?.LayoutChanged(); } }
        public int MinWidth { get { return _minWidth; } set { _minWidth = value; if (_width < value) _width = value; Tree?.LayoutChanged(); } }
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        private readonly List<TreeListColumn> _list = new List<TreeListColumn>();
        private readonly TreeList _tree;

        internal TreeListColumnCollection(TreeList tree) { _tree = tree; }

        internal int Count { get { return _list.Count; } }

        /// <summary>The column with the field name, else the one with that caption (callers name columns they only captioned).</summary>
        public TreeListColumn this[string name]
        {
            get { return _list.Find(c => c.FieldName == name) ?? _list.Find(c => c.Caption == name); }
        }

        /// <summary>Adds a new column.</summary>
        public TreeListColumn Add()
        {
            var c = new TreeListColumn();
            Add(c);
            return c;
        }

        private void Add(TreeListColumn column)
        {
            column.Tree = _tree;
            column.AbsoluteIndex = _list.Count;
            _list.Add(column);
            _tree.LayoutChanged();
        }

        public IEnumerator<TreeListColumn> GetEnumerator() { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum DragNodesMode { None, Single, Multiple, Standard }
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum LineStyle { None, Percent50, Solid, Dark, Light, Wide, Large }
    public enum TreeListState { Regular, Editing, NodePressed, ColumnDragging, NodeDragging }
    public enum TreeListEditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused, DoubleClick }
    public enum HitInfoType { None, Cell, Button, StateImage, SelectImage, Column, Empty, RowIndent }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public TreeListEditorShowMode EditorShowMode { get; set; } = TreeListEditorShowMode.Default;
        public bool ShowEditorOnMouseUp { get; set; }
    }

    public class TreeListOptionsView
    {
        private readonly TreeList _tree;
        private bool _showColumns = true;
        private LineStyle _lineStyle = LineStyle.Percent50;
        internal TreeListOptionsView(TreeList tree) { _tree = tree; }

        public bool ShowIndicator { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;
        public bool ShowColumns { get { return _showColumns; } set { _showColumns = value; _tree.LayoutChanged(); } }
        public LineStyle TreeLineStyle { get { return _lineStyle; } set { _lineStyle = value; _tree.LayoutChanged(); } }
    }

    public class TreeListOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableNodeMenu { get; set; } = true;
        public bool ShowAutoFilterRowItem { get; set; } = true;
        public bool ShowConditionalFormattingItem { get; set; } = true;
    }

    public class TreeListOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool MultiSelect { get; set; }
        public bool KeepSelectedOnClick { get; set; } = true;
    }

    public class TreeListOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
    }

    public class TreeListOptionsDragAndDrop { public DragNodesMode DragNodesMode { get; set; } = DragNodesMode.None; }
    public class TreeListOptionsFilter { public bool AllowFilterEditor { get; set; } = true; }
    public class TreeListOptionsFind { public bool AllowFindPanel { get; set; } = true; }

    public class TreeListAppearanceCollection
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
    }

    /// <summary>What lies under a point of the tree.</summary>
    public class TreeListHitInfo
    {
        internal TreeListHitInfo(TreeListNode node, TreeListColumn column, HitInfoType type)
        {
            Node = node;
            Column = column;
            HitInfoType = type;
        }

        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public HitInfoType HitInfoType { get; }
    }

    public class NodeEventArgs : EventArgs
    {
        internal NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class BeforeCollapseEventArgs : NodeEventArgs
    {
        internal BeforeCollapseEventArgs(TreeListNode node) : base(node) { }
    }

    public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        internal FocusedNodeChangedEventArgs(TreeListNode node) : base(node) { }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class CellValueChangedEventArgs : NodeEventArgs
    {
        internal CellValueChangedEventArgs(TreeListNode node) : base(node) { }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class RowCellClickEventArgs : MouseEventArgs
    {
        internal RowCellClickEventArgs(MouseEventArgs e, TreeListNode node)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
    }

    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);

    public class GetCustomNodeCellStyleEventArgs : EventArgs
    {
        internal GetCustomNodeCellStyleEventArgs(TreeListNode node, AppearanceObject appearance)
        {
            Node = node;
            Appearance = appearance;
        }

        public TreeListNode Node { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

    /// <summary>Paint helpers handed to custom-draw handlers.</summary>
    public class GraphicsCache
    {
        public PaintHelper Paint { get; } = new PaintHelper();
    }

    public class PaintHelper
    {
        /// <summary>Draws a dotted focus rectangle.</summary>
        public void DrawFocusRectangle(Graphics g, Rectangle r, Color foreColor, Color backColor)
        {
            ControlPaint.DrawFocusRectangle(g, r, foreColor, backColor);
        }
    }

    public class CustomDrawNodeCellEventArgs : EventArgs
    {
        internal CustomDrawNodeCellEventArgs(Graphics g, Rectangle bounds, TreeListNode node, TreeListColumn column, AppearanceObject appearance, object value)
        {
            Graphics = g;
            Bounds = bounds;
            Node = node;
            Column = column;
            Appearance = appearance;
            CellValue = value;
        }

        public Graphics Graphics { get; }
        public GraphicsCache Cache { get; } = new GraphicsCache();
        public Rectangle Bounds { get; }
        public TreeListNode Node { get; }
        internal TreeListColumn Column { get; }
        public AppearanceObject Appearance { get; }
        internal object CellValue { get; }
        internal string CellText { get { return CellValue is Image ? string.Empty : Convert.ToString(CellValue); } }
        public bool Handled { get; set; }
    }

    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public class CustomDrawNodeButtonEventArgs : EventArgs
    {
        internal CustomDrawNodeButtonEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
        public bool Handled { get; set; }
    }

    public delegate void CustomDrawNodeButtonEventHandler(object sender, CustomDrawNodeButtonEventArgs e);

    public class CalcNodeHeightEventArgs : NodeEventArgs
    {
        internal CalcNodeHeightEventArgs(TreeListNode node, int height) : base(node) { NodeHeight = height; }
        public int NodeHeight { get; set; }
    }


    public class CalcNodeDragImageIndexEventArgs : NodeEventArgs
    {
        internal CalcNodeDragImageIndexEventArgs(TreeListNode node, int imageIndex) : base(node) { ImageIndex = imageIndex; }
        public int ImageIndex { get; set; }
    }

    public delegate void CalcNodeDragImageIndexEventHandler(object sender, CalcNodeDragImageIndexEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        internal PopupMenuShowingEventArgs(DevExpress.XtraTreeList.Menu.TreeListMenu menu)
        {
            Menu = menu;
        }

        public DevExpress.XtraTreeList.Menu.TreeListMenu Menu { get; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>A cell's tool-tip object.</summary>
    public class TreeListCellToolTipInfo
    {
        public TreeListCellToolTipInfo(TreeListNode node, TreeListColumn column, object obj)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
    }

    /// <summary>Draws cells as the tree does by default.</summary>
    public class TreeListPaintHelper
    {
        private readonly TreeList _tree;
        internal TreeListPaintHelper(TreeList tree) { _tree = tree; }

        public void DrawNodeCell(CustomDrawNodeCellEventArgs e) { _tree.DrawCellDefault(e); }
    }

    public class TreeListPainter
    {
        internal TreeListPainter(TreeList tree) { DefaultPaintHelper = new TreeListPaintHelper(tree); }
        public TreeListPaintHelper DefaultPaintHelper { get; }
    }
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    /// <summary>Where a node's row lies.</summary>
    public class RowInfo
    {
        internal RowInfo(Rectangle bounds) { Bounds = bounds; }
        public Rectangle Bounds { get; }
    }

    public class RowsInfo
    {
        private readonly TreeList _tree;
        internal RowsInfo(TreeList tree) { _tree = tree; }

        public RowInfo this[TreeListNode node] { get { return node == null ? null : new RowInfo(_tree.RowBounds(node)); } }
    }

    public class TreeListViewInfo
    {
        internal TreeListViewInfo(TreeList tree) { RowsInfo = new RowsInfo(tree); }
        public RowsInfo RowsInfo { get; }
    }
}

namespace DevExpress.XtraTreeList.Menu
{
    /// <summary>A tree list's context menu; Show opens it over the tree.</summary>
    public class TreeListMenu : DXPopupMenu
    {
        public TreeListMenu(TreeList tree) { TreeList = tree; }

        internal TreeList TreeList { get; }

        public void Show(Point point) { if (TreeList != null) ShowOn(TreeList, point); }
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations { internal static class NamespaceAnchor { } }
