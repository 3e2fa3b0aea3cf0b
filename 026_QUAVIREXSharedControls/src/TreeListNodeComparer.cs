/*
 * Orders tree-list nodes by the OrderOnParent value of the IReorderable object held in each node's
 * Tag.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraTreeList.Nodes;

using Hierarchy;

namespace QUAVIREX.Shared.Controls
{
    public class TreeListNodeComparer : IComparer<TreeListNode>
    {
        public int Compare(TreeListNode x, TreeListNode y)
        {
            return (int)(x.Tag as IReorderable)?.OrderOnParent.CompareTo((y.Tag as IReorderable)?.OrderOnParent);
        }
    }
}
