// Stand-in for DevExpress.XtraTreeList.Nodes (TreeListNode, TreeListNodes): a node holds one value per tree column,
// a tag, image indexes and child nodes, and is shown by a Windows Forms TreeNode of its TreeList's TreeView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private object[] _values;
        private int _imageIndex = -1;
        private int _selectImageIndex = -1;

        internal TreeListNode(TreeList tree, TreeListNode parent, object[] values)
        {
            TreeList = tree;
            ParentNode = parent;
            _values = values ?? new object[0];
            TreeNode = new TreeNode { Tag = this };
            Nodes = new TreeListNodes(tree, this, TreeNode.Nodes);
            UpdateText();
        }

        internal TreeNode TreeNode { get; }

        internal TreeList TreeList { get; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodes Nodes { get; }
        public object Tag { get; set; }

        public TreeListNode RootNode
        {
            get
            {
                TreeListNode n = this;
                while (n.ParentNode != null) n = n.ParentNode;
                return n;
            }
        }

        public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
        public bool HasChildren { get { return Nodes.Count > 0; } }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; TreeNode.ImageIndex = value; if (_selectImageIndex < 0) TreeNode.SelectedImageIndex = value; }
        }

        public int SelectImageIndex
        {
            get { return _selectImageIndex; }
            set { _selectImageIndex = value; TreeNode.SelectedImageIndex = value; }
        }

        public bool Expanded
        {
            get { return TreeNode.IsExpanded; }
            set { if (value) TreeNode.Expand(); else TreeNode.Collapse(); }
        }

        public void Expand() { TreeNode.Expand(); }

        /// <summary>Whether the node is in the tree's selection.</summary>
        public bool Selected
        {
            get { return TreeList.Selection.Contains(this); }
            set { if (value) TreeList.Selection.Add(this); else TreeList.Selection.Remove(this); }
        }

        public bool IsSelected { get { return Selected; } }
        public bool Focused { get { return TreeList.FocusedNode == this; } }

        public object GetValue(TreeListColumn column) { return column == null ? null : GetValue(column.AbsoluteIndex); }
        internal object GetValue(int columnIndex) { return columnIndex >= 0 && columnIndex < _values.Length ? _values[columnIndex] : null; }

        public void SetValue(TreeListColumn column, object value) { if (column != null) SetValue(column.AbsoluteIndex, value); }

        public void SetValue(int columnIndex, object value)
        {
            if (columnIndex < 0) return;
            if (columnIndex >= _values.Length) Array.Resize(ref _values, columnIndex + 1);
            _values[columnIndex] = value;
            UpdateText();
            TreeList.InvalidateNode(this);
        }

        /// <summary>The TreeNode's text is the first shown column's value, so the TreeView sizes the row for it.</summary>
        internal void UpdateText()
        {
            object v = GetValue(TreeList.FirstColumnIndex);
            string text = v is System.Drawing.Image ? string.Empty : Convert.ToString(v);
            if (TreeNode.Text != text) TreeNode.Text = text;
        }

        /// <summary>Takes the node out of the tree.</summary>
        public void Remove()
        {
            TreeListNodes owner = ParentNode != null ? ParentNode.Nodes : TreeList.Nodes;
            owner.Remove(this);
        }

        /// <summary>Orders the children (and, if recursive, theirs) by the comparer.</summary>
        public void Sort(IComparer<TreeListNode> comparer, bool recursive) { Nodes.Sort(comparer, recursive); }
    }

    /// <summary>Child nodes of a node, or the top-level nodes of a tree.</summary>
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> _list = new List<TreeListNode>();
        private readonly TreeList _tree;
        private readonly TreeListNode _owner;
        private readonly TreeNodeCollection _treeNodes;

        internal TreeListNodes(TreeList tree, TreeListNode owner, TreeNodeCollection treeNodes)
        {
            _tree = tree;
            _owner = owner;
            _treeNodes = treeNodes;
        }

        public int Count { get { return _list.Count; } }
        public TreeListNode this[int index] { get { return _list[index]; } }

        /// <summary>A new child node holding the values (an object[] of column values).</summary>
        public TreeListNode Add(object nodeData)
        {
            var node = new TreeListNode(_tree, _owner, nodeData as object[] ?? new[] { nodeData });
            Attach(node);
            return node;
        }

        internal void Attach(TreeListNode node)
        {
            node.ParentNode = _owner;
            _list.Add(node);
            _treeNodes.Add(node.TreeNode);
        }

        public void Remove(TreeListNode node)
        {
            if (Detach(node)) _tree.Forget(node);
        }

        /// <summary>Takes the node out of this collection, keeping its selection (a move).</summary>
        internal bool Detach(TreeListNode node)
        {
            if (!_list.Remove(node)) return false;
            node.TreeNode.Remove();
            return true;
        }

        public void Clear()
        {
            foreach (TreeListNode n in _list) _tree.Forget(n);
            _list.Clear();
            _treeNodes.Clear();
        }

        internal void Sort(IComparer<TreeListNode> comparer, bool recursive)
        {
            _list.Sort(comparer);
            _treeNodes.Clear();
            foreach (TreeListNode n in _list) _treeNodes.Add(n.TreeNode);
            if (recursive) foreach (TreeListNode n in _list) n.Nodes.Sort(comparer, true);
        }

        public IEnumerator<TreeListNode> GetEnumerator() { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
    }
}
