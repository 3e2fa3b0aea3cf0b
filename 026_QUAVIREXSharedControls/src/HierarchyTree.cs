/*
 * Shows a tree of Hierarchy.IItem objects in a DevExpress TreeList and loads it lazily.
 * InitialPopulate builds the root and its first level, and puts a placeholder child under items
 * that may have children. AddChildren later swaps that placeholder for the real, filtered children
 * when the node expands or when FindNode searches through it. Focus changes, clicks and mouse
 * presses all go through AnnounceSelection, which can veto a selection through the validation
 * delegate and otherwise reports it to the selection delegate. Drag-over picks an effect from the
 * item types, and a drop hands the items and the action to the buffer and drop delegates. Most
 * public methods index tree.Nodes[0], so InitialPopulate must run before them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;

using Hierarchy;
using DevExpress.XtraTreeList.Menu;
using QUAVIREX.Licensing;
using System.Diagnostics;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// A user control that hosts one docked tree. Each node's Tag holds its Hierarchy.IItem.
    /// Placeholder nodes, which only make the expand button appear, have a null Tag, and several
    /// methods test for that to decide whether children still have to be loaded.
    /// </summary>
    public class HierarchyTree : UserControl
    {
        /// <summary>
        /// Becomes the tree's SelectImageList. Node ImageIndex values come from the items'
        /// ImageIndex and index into it, and placeholder nodes use index 0.
        /// </summary>
        private ImageList _images_hierarchy;
        /// <summary>
        /// Selection callback. It receives the selected item and the item tagged on that node's
        /// root node, or null as the second argument from InitialPopulate.
        /// </summary>
        private ItemSelectedDelegate _tnsd;
        /// <summary>
        /// Action callback, raised with a null context for RenameCompleted and for the Delete,
        /// Copy, Cut and Paste keys.
        /// </summary>
        private ActionRequestedDelegate _ard;
        /// <summary>
        /// Fills the context menu on a right-click. When it is null, no menu is shown.
        /// </summary>
        private IContextMenuProvider _cmp;
        /// <summary>
        /// Called after a drop with the destination item and the action type derived from the drop
        /// effect.
        /// </summary>
        private ItemsDroppedDelegate _idd;
        private DoubleClickSelectionDelegate _dcsd;
        /// <summary>
        /// Asked by AnnounceSelection before a selection is reported. Returning false puts focus
        /// back on _selNode.
        /// </summary>
        private PerformValidationDelegate _pvd;
		private AppSettingsShared _appSettingsShared;
        /// <summary>
        /// The node last accepted as selected. AnnounceSelection reverts to it, SelectChildNode
        /// starts from it, and SelectParent and CompleteEditInProgress act on it.
        /// </summary>
        private TreeListNode _selNode;
        /// <summary>
        /// When true, AddChildren gives every non-Image child a placeholder and skips Video
        /// children of recordings. When false, recordings get no children at all.
        /// </summary>
        private bool _includeRecordings;
        /// <summary>
        /// When false, MeasurementLocation children of a Project are left out of the tree.
        /// </summary>
        private bool _includeMeasLocs;
        private bool _allowRename;
        /// <summary>
        /// When false, Jobs children are skipped and, in AddChildren, Recording children are
        /// skipped too. It defaults to true in the constructor.
        /// </summary>
        private bool _includeJobs;
        /// <summary>
        /// Read by Tree_CustomDrawNodeButton to hide expand buttons on items other than Projects
        /// and Hierarchy.
        /// </summary>
        private bool _hideDropDowns;
        /// <summary>
        /// The only column. All node text is read and written through it.
        /// </summary>
        private TreeListColumn _treeCol;
        /// <summary>
        /// Receives the dragged items and the action type on a drop, before the drop delegate runs.
        /// </summary>
        private SetDragDropBufferContentDelegate _sdbcd;
        private Hierarchy.EvaluateCameraStateDelegate _ecsd;
        private Hierarchy.EvaluateSensorStateDelegate _essd;
        /// <summary>
        /// True from ShownEditor until HiddenEditor. CompleteEditInProgress only writes a name
        /// while it is set.
        /// </summary>
        private bool _editorShown;
        private QUAVIREX.Licensing.MotionAmplificationLicenseManager _licenseManager;
        /// <summary>
        /// Re-entry guard. While AnnounceSelection puts focus back after a failed validation, the
        /// focus change this causes returns at once instead of being validated and reported again.
        /// </summary>
        private bool _revert;
        /// <summary>
        /// Extra pixels added to the height of top-level nodes by Tree_CalcNodeHeight.
        /// </summary>
        private const int _tree_margin = 15;
        /// <summary>
        /// The text box of the open in-place editor. Its KeyDown is hooked while the editor is
        /// shown and unhooked when it hides.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit _currentTextEdit;
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraTreeList.TreeList tree;
        /// <summary>
        /// Editor text captured when the editor opens. Escape puts it back before the editor
        /// closes.
        /// </summary>
        private string _beforeEdit = string.Empty;

        public HierarchyTree(ItemSelectedDelegate tnsd, ActionRequestedDelegate ard, ItemsDroppedDelegate idd,
            ImageList images_hierarchy, IContextMenuProvider cmp,
            bool includeRecordings, bool includeMeasLocs, bool allowRename, bool allowDragDrop,
            SetDragDropBufferContentDelegate sdbcd,
            MotionAmplificationLicenseManager licenseManager, bool touchUIMode = false)
        {
            // Creates tree and attaches its CustomDrawNodeCell, KeyDown, MouseDown and
            // PopupMenuShowing handlers. It must run first, because everything below uses tree.
            InitializeComponent();

            _tnsd = tnsd;
            _ard = ard;
            _images_hierarchy = images_hierarchy;
            _cmp = cmp;
            _idd = idd;
            _includeRecordings = includeRecordings;
            _includeMeasLocs = includeMeasLocs;
            _sdbcd = sdbcd;
            _licenseManager = licenseManager;

            // Jobs are shown and expand buttons are drawn normally unless the host changes these
            // through the properties.
            _includeJobs = true;
            _hideDropDowns = false;

            // AfterExpand drives the lazy loading: expanding a node whose only child is a
            // placeholder loads its real children.
            tree.AfterExpand += tree_AfterExpand;
            // Sets no drag image index for any node being dragged.
            tree.CalcNodeDragImageIndex += Tree_CalcNodeDragImageIndex;
            tree.DragOver += Tree_DragOver;
            tree.DragDrop += Tree_DragDrop;

			//Stop end user from being able to click at the end of the strings/names and see the highlight
            tree.OptionsSelection.EnableAppearanceFocusedCell = false;

			//Disable cell editing until we actually need to use it as it causes iste with click events, and we handle rename separatley anyway
			//Need to enable in some places for menu rename to work in hmws and motion amp
            tree.OptionsBehavior.Editable = false;
            // The rename checks run here, after the in-place editor commits a new value.
            tree.CellValueChanged += tree_CellValueChanged;
        
            // Touch mode uses a larger row font, so rows are easier to hit.
            tree.Appearance.Row.Font = touchUIMode ? new Font("Segoe UI", 14.25f) : new Font("Segoe UI", 10f);

            // FocusedNodeChanged, Click and MouseDown all end in AnnounceSelection, so one click
            // can report the same item more than once.
            tree.Click += Tree_Click;
            tree.DoubleClick += Tree_DoubleClick;
            
            tree.CustomDrawNodeButton += Tree_CustomDrawNodeButton;
            tree.FocusedNodeChanged += Tree_FocusedNodeChanged;
            tree.HiddenEditor += Tree_HiddenEditor;
            tree.ShownEditor += Tree_ShownEditor;
            
            // tree_MouseDown, attached in InitializeComponent, also runs on every mouse press and
            // handles the right button.
            tree.MouseDown += Tree_MouseDown;

            // Only the dragging of tree nodes depends on this flag. The DragOver and DragDrop
            // handlers stay attached either way, so DragDropInfo data from outside the tree can
            // still be dropped.
            if (allowDragDrop)
                tree.OptionsDragAndDrop.DragNodesMode = DevExpress.XtraTreeList.DragNodesMode.Single;
            else
                tree.OptionsDragAndDrop.DragNodesMode = DevExpress.XtraTreeList.DragNodesMode.None;


            // Begin/EndUpdate batch the column setup into a single layout pass.
            tree.BeginUpdate();
            _treeCol = tree.Columns.Add();
            _treeCol.Caption = "Name";
            _treeCol.VisibleIndex = 0;
            tree.EndUpdate();

            // Without this, the node image indexes set during population would have no image list
            // to draw from.
            tree.SelectImageList = _images_hierarchy;

			// Stored for the host. Renaming itself is switched on per edit by RenameCurrentItem.
			_allowRename = allowRename;
        }

        public void Tree_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e)
        {
            // If HideDropDowns is false, the method returns and the default button is drawn.
            // Otherwise it marks the event handled, which skips the button, for every tagged item
            // except Projects and Hierarchy types. Untagged nodes keep their default button.
            Hierarchy.IItem item = null;
            if (_hideDropDowns)
            {
                item = e.Node.Tag as Hierarchy.IItem;
                if (item == null) return;  // the tagged item will be null for the item that says "To add new folders or projects...."          
            }
            else
            {
                return;
            }

            if (item.Type != Hierarchy.enItemType.Projects && item.Type != Hierarchy.enItemType.Hierarchy)
                e.Handled = true;
        }


        public void SetAppSettingsShared(AppSettingsShared appSettingsShared)
        {
            _appSettingsShared = appSettingsShared;
        }

        public void SetEvaluateCameraStateDelegate(Hierarchy.EvaluateCameraStateDelegate ecsd)
        {
            _ecsd = ecsd;
        }
        public void SetEvaluateSensorStateDelegate(Hierarchy.EvaluateSensorStateDelegate essd)
        {
            _essd = essd;
        }

        /// <summary>
        /// Sets the veto used by AnnounceSelection. It can be replaced or cleared at any time, and
        /// a null value lets every selection through.
        /// </summary>
        public void SetPerformValidationDelegate(PerformValidationDelegate pvd)
        {
            _pvd = pvd;
        }

        /// <summary>
        /// Write-only. InitialPopulate and AddChildren read it, so it only affects nodes built
        /// after it is set.
        /// </summary>
        public bool IncludeJobs
        {
            set { _includeJobs = value; }
        }


        /// <summary>
        /// When false, ModalJobModels children are skipped both at the first level and during lazy
        /// loading.
        /// </summary>
        public bool IncludeModalNodes { get; set; }
        /// <summary>
        /// When false, AddChildren skips ModalJobFile children.
        /// </summary>
        public bool IncludeModalProjects { get; set; }

        public bool HideDropDowns
        {
            set { _hideDropDowns = value; }
        }

        /// <summary>
        /// When true, a right-click that moves the selection to a new node shows no context menu
        /// for that click. Right-clicking an already selected node still shows one.
        /// </summary>
        public bool IgnoreContextMenuOnSelection { get; set; }

        /// <summary>
        /// Called by Tree_DoubleClick, with no arguments, only when the double-click lands on a
        /// node.
        /// </summary>
        public void SetDoubleClickSelectionDelegate(DoubleClickSelectionDelegate dcsd)
        {
            _dcsd = dcsd;
        }

        private void Tree_CalcNodeDragImageIndex(object sender, CalcNodeDragImageIndexEventArgs e)
        {
            // -1 means no drag image index is used for the node being dragged.
            e.ImageIndex = -1;
        }

        private void Tree_DragDrop(object sender, DragEventArgs e)
        {
			// The dragged items come either from a TreeListNode in the drag data, when the drag
			// started in this tree, or from a DragDropInfo whose Context items are looked up in
			// the tree. A Move relocates the nodes under the destination node straight away. A
			// Copy leaves the tree unchanged. Any other effect, namely the Link that
			// GetDragDropEffect gives cameras, is reported as AssociateCameraComplete.
			var nodes = new List<TreeListNode>();

            TreeListNode dragDestinationNode;
            TreeList tl = sender as TreeList;            

            // DragEventArgs carries screen coordinates. Hit testing needs client coordinates.
            Point pt = tl.PointToClient(new Point(e.X, e.Y));
            List<Hierarchy.IItem> dragItems = new List<Hierarchy.IItem>();

            var dragDropInfo = e.Data.GetData(typeof(DragDropInfo)) as DragDropInfo;
            var dragNode = e.Data.GetData(typeof(TreeListNode)) as TreeListNode;
            if (dragNode == null)
            {
                foreach (Hierarchy.IItem item in dragDropInfo.Context)
                {
                    dragItems.Add(item);
                    // FindNode can load children along its search path, and it returns null for
                    // items that are not in the tree. That is why the move loop below skips null
                    // nodes.
                    nodes.Add(FindNode(item, tree.Nodes[0]));
                }
            }
            else
            {
                dragItems.Add(dragNode.Tag as Hierarchy.IItem);
                nodes.Add(dragNode);
            }

            // The node under the drop point. The rules in GetDragDropEffect already required a
            // tagged node here for any effect other than None.
            dragDestinationNode = tl.CalcHitInfo(pt).Node;

            enItemActionType actionType;
            if (e.Effect == DragDropEffects.Move)
            {
                // Only a Move changes the tree here. Each found node is reparented under the
                // destination node.
                actionType = enItemActionType.DragDropMove;
                if (nodes.Count > 0)
                {
                    foreach (var node in nodes)
                    {
                        if (node != null)
                            tl.MoveNode(node, dragDestinationNode);
                    }
                }
            }
            else if (e.Effect == DragDropEffects.Copy)
            {
                actionType = enItemActionType.DragDropCopy;
            }
            else
            {
                // GetDragDropEffect only produces Link for cameras dropped on a Project.
                actionType = enItemActionType.AssociateCameraComplete;
            }

            Hierarchy.IItem destinationItem = dragDestinationNode.Tag as Hierarchy.IItem;

            // The buffer is filled before the drop delegate runs. The drop delegate itself gets
            // only the destination and the action.
            if(_sdbcd != null) _sdbcd.Invoke(new BufferContent(dragItems, actionType));

            if (_idd != null) _idd(destinationItem, actionType);

            // Resetting the effect once the drop has been handled here.
            e.Effect = DragDropEffects.None;
        }

        private void Tree_DragOver(object sender, DragEventArgs e)
        {
            // Collects the dragged items the same way the drop handler does. If neither data
            // format is present, the current effect is left unchanged.
            List<Hierarchy.IItem> dragItems = new List<Hierarchy.IItem>();
            var dragNode = e.Data.GetData(typeof(TreeListNode)) as TreeListNode;
            if (dragNode == null)
            {
                var dragDropInfo = e.Data.GetData(typeof(DragDropInfo)) as DragDropInfo;
                if (dragDropInfo == null) return;
                dragItems = dragDropInfo.Context;
            }
            else
            {
                dragItems.Add(dragNode.Tag as Hierarchy.IItem);
            }

            e.Effect = GetDragDropEffect(sender as TreeList, dragItems);
        }

        private DragDropEffects GetDragDropEffect(TreeList tl, List<Hierarchy.IItem> dragItems)
        {
            // Works out the allowed effect from where the pointer is now and what is being
            // dragged. Ctrl picks Copy, otherwise Move. The result is None unless every dragged
            // item belongs to one category that the destination type accepts. For example, one
            // Recording dragged without Ctrl onto a Project leaves only the recordings flag true
            // and returns Move. A MonitoringCamera onto a Project returns Link whether or not Ctrl
            // is held.
            TreeListNode targetNode;

            // Control.MousePosition is in screen coordinates, so it is converted before the hit
            // test.
            Point pt = tl.PointToClient(Control.MousePosition);
            targetNode = tl.CalcHitInfo(pt).Node;

            if (targetNode == null)
                return DragDropEffects.None;

            Hierarchy.IItem destinationItem = targetNode.Tag as Hierarchy.IItem;

            // Placeholder nodes carry no item, so they never accept a drop.
            if (destinationItem == null) return DragDropEffects.None;

            DragDropEffects ddRetval;

            // Ctrl is read from the static ModifierKeys state at the moment of the drag-over.
            if ((ModifierKeys & Keys.Control) == Keys.Control)
                ddRetval = DragDropEffects.Copy;
            else
                ddRetval = DragDropEffects.Move;

            DragDropEffects ddEffect = DragDropEffects.None;

            if (targetNode != null)
            {
                // Each flag starts true and is cleared by any dragged item outside its category. A
                // mixed selection therefore clears them all and ends in None.
                bool projects = true;
                bool recordings = true;
                bool measLocs = true;
                bool cameras = true;
                bool sensors = true;
                bool images = true;
                bool modalJobModels = true;

                foreach (var dragItem in dragItems)
                {
                    if (dragItem.Type != Hierarchy.enItemType.Project && dragItem.Type != Hierarchy.enItemType.Projects)
                        projects = false;

                    if (dragItem.Type != Hierarchy.enItemType.Recording)
                        recordings = false;

                    // Videos and Images count as images, except a Video whose parent is a
                    // ModalJobFile.
                    if ((dragItem.Type != Hierarchy.enItemType.Video && dragItem.Type != Hierarchy.enItemType.Image) || (dragItem.Type == Hierarchy.enItemType.Video && dragItem.Parent.Type == Hierarchy.enItemType.ModalJobFile))

                        images = false;

                    if (dragItem.Type != Hierarchy.enItemType.Sensor)
                        sensors = false;

                    if (dragItem.Type != Hierarchy.enItemType.MonitoringCamera)
                        cameras = false;

                    if (dragItem.Type != Hierarchy.enItemType.ModalJobFile)
                    {
                        modalJobModels = false;
                    }

                    if (dragItem.Type != Hierarchy.enItemType.MachineLocation && dragItem.Type != Hierarchy.enItemType.Bearing)
                        measLocs = false;

                }

                // Dropping onto one of the dragged items, or back onto the first item's current
                // parent, is refused.
                if (!dragItems.Contains(destinationItem) && dragItems[0].Parent != destinationItem)
                {
                    if (projects)
                    {
                        // Projects may only go into a Projects or Hierarchy container. Any other
                        // destination falls through to the branches below, all of which are false
                        // for projects, so the result is None.
                        if (destinationItem.Type == Hierarchy.enItemType.Projects || destinationItem.Type == Hierarchy.enItemType.Hierarchy)
                        {
                            //stop drag if destination is child of dragItem parent (causes an error)
                            if (IsTargetChildOfDragItem(dragItems[0], destinationItem.Parent))
                                return ddEffect;
                            // The drop is accepted with the Ctrl-chosen effect.
                            return ddRetval;
                        }
                    }
                    if (recordings)
                    {
                        // Recordings may be dropped onto a Project or a Jobs container and return
                        // immediately. Other destinations fall through and end in None.
                        if (destinationItem.Type == Hierarchy.enItemType.Project || destinationItem.Type == Hierarchy.enItemType.Jobs)
                        {
                            return ddRetval;
                        }
                    }
                    // Images and sensors are accepted by any destination that implements
                    // IRecordingParent, whatever its enItemType.
                    if (images && destinationItem as Hierarchy.IRecordingParent != null)
                    {
                        ddEffect = ddRetval;
                    }
                    else if (sensors && destinationItem as Hierarchy.IRecordingParent != null)
                    {
                        ddEffect = ddRetval;
                    }
                    else if (cameras && destinationItem.Type == Hierarchy.enItemType.Project)
                    {
                        // Cameras onto a Project always get Link, which the drop handler turns
                        // into AssociateCameraComplete.
                        ddEffect = DragDropEffects.Link;
                    }
					else if(modalJobModels)
                    {
                        // Modal job files may only go into a ModalJobModels or ModalJobFolder
                        // item.
                        if(destinationItem.Type == Hierarchy.enItemType.ModalJobModels || destinationItem.Type == Hierarchy.enItemType.ModalJobFolder)
                        {
                            ddEffect = ddRetval;
                        }
                    }
                    else if (measLocs)
                    {
                        // MachineLocation and Bearing items may be dropped onto a Recording or a
                        // MeasurementLocation.
                        if (destinationItem.Type == Hierarchy.enItemType.Recording || destinationItem.Type == Hierarchy.enItemType.MeasurementLocation)
                        {
                            ddEffect = ddRetval;
                        }
                    }
                }
            }

            // Reached with None unless one of the non-returning branches above set an effect.
            return ddEffect;
        }

        private bool IsTargetChildOfDragItem(Hierarchy.IItem item, Hierarchy.IItem targetParent)
        {
            // Walks up from targetParent through Parent links and compares Ids with item. It
            // returns true when item is targetParent or one of its ancestors. For example,
            // dragging project P onto D whose parent is P calls this with (P, P) and returns true.
            // The recursion goes as deep as the hierarchy.
            if (targetParent == null)
                return false;
            if (targetParent.Id == item.Id)
                return true;
            else
            {
                if (targetParent.Parent == null)
                    return false;
                else
                    return IsTargetChildOfDragItem(item, targetParent.Parent);
            }
        }

        private void Tree_CalcNodeHeight(object sender, CalcNodeHeightEventArgs e)
        {
            // Top-level nodes get _tree_margin, 15 extra pixels, for spacing. Deeper levels keep
            // the default height.
            if (e.Node.Level == 0) e.NodeHeight += _tree_margin;
        }

        private void Tree_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // Focus changes made in code, such as SelectNode or SelectFirstType, also end up here.
            AnnounceSelection();
        }

        private void Tree_Click(object sender, EventArgs e)
        {
            AnnounceSelection();
        }

        private void Tree_MouseDown(object sender, MouseEventArgs e)
        {
            AnnounceSelection();
        }

        /// <summary>
        /// Reports the focused node's item and its root item, after asking the validation delegate.
        /// Validation only happens when a selection delegate is set. _selNode is updated in every
        /// case except a veto, even to null when nothing is focused.
        /// </summary>
        private void AnnounceSelection()
        {
            // Set only while a vetoed selection is being undone, so that the focus change raised
            // by the undo is ignored.
            if(_revert)
            {
                return;
            }

            TreeListNode selectedNode = tree.FocusedNode;

            if (selectedNode != null)
            {
                Hierarchy.IItem selectedItem = selectedNode.Tag as Hierarchy.IItem;

                if (_tnsd != null)
                {
                    _revert = false;
                    bool validate = true;
                    if (_pvd != null)
                    {
                        // The validator sees the same pair the selection delegate will get: the
                        // new item and the item on its root node.
                        validate = _pvd.Invoke(selectedItem, selectedNode.RootNode.Tag as Hierarchy.IItem);
                    }

                    if (!validate)
                    {
                        // Putting focus back on _selNode can raise FocusedNodeChanged and re-enter
                        // this method. The flag makes that call return without touching _selNode.
                        _revert = true;
                        tree.FocusedNode = _selNode;
                        _revert = false;
                        return;
                    }

                    // The tag is read again after the validation delegate has run, before the
                    // selection is reported.
                    selectedItem = selectedNode.Tag as Hierarchy.IItem;
                    _tnsd(selectedItem, selectedNode.RootNode.Tag as Hierarchy.IItem);
                }
            }

            // Also runs when there is no selection delegate, so _selNode still follows the focus.
            _selNode = selectedNode;
        }

        public void InitialPopulate(Hierarchy.IItem root, bool doFilter = false, Hierarchy.enItemType treeFilter = Hierarchy.enItemType.Hierarchy)
        {
            try
            {
                // Nothing is cleared for a null root, so the previous tree stays on screen.
                if (root == null)
                    return;

                // The unbound load brackets the whole rebuild. The finally block ends it even when
                // population throws.
                tree.BeginUnboundLoad();
                tree.Nodes.Clear();


                TreeListNode hierarchyNode = null;

                // A MachineModels root is loaded two levels deep at once. Its MachineModel
                // children get their own children directly, and a placeholder only when
                // GetChildren returns null. Children of other types are not shown.
                if(root.Type == Hierarchy.enItemType.MachineModels)
                {
                    // AppendNode's third argument becomes the node's Tag, which every later lookup
                    // relies on.
                    hierarchyNode = tree.AppendNode(new object[] { root.Name }, null, root);
                    hierarchyNode.ImageIndex = root.ImageIndex;
                    hierarchyNode.SelectImageIndex = root.ImageIndex;

                    List<Hierarchy.IItem> children = root.GetChildren();
                    foreach (var child in children)
                    {
                        if(child.Type == Hierarchy.enItemType.MachineModel)
                        {
                            TreeListNode parentItemNode = tree.AppendNode(new object[] { child.Name }, hierarchyNode, child);
                            parentItemNode.ImageIndex = child.ImageIndex;
                            parentItemNode.SelectImageIndex = child.ImageIndex;

                            List<Hierarchy.IItem> modalGrandChildren = child.GetChildren();
                            if (modalGrandChildren == null)
                            {
                                // This placeholder's Tag is left null, which is what
                                // tree_AfterExpand tests for before calling AddChildren.
                                var fakeNode = parentItemNode.Nodes.Add(new object[] { new object[] { "fake" }, parentItemNode, null });
                                fakeNode.ImageIndex = 0;
                                fakeNode.SelectImageIndex = 0;
                            }
                            else
                            {
                                foreach (var grandChild in modalGrandChildren)
                                {
                                    // Grandchildren are added without placeholders, so they show
                                    // no expand button until something loads their children.
                                    var node = parentItemNode.Nodes.Add(new object[] { grandChild.Name });

                                    node.ImageIndex = grandChild.ImageIndex;
                                    node.SelectImageIndex = grandChild.ImageIndex;
                                    node.Tag = grandChild;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any other root gets only its first level here. Deeper levels come from
                    // AddChildren when nodes expand or are searched.
                    hierarchyNode = tree.AppendNode(new object[] { root.Name }, null, root);
                    hierarchyNode.ImageIndex = root.ImageIndex;
                    hierarchyNode.SelectImageIndex = root.ImageIndex;

                    List<Hierarchy.IItem> children = root.GetChildren();
                    foreach (var child in children)
                    {
                        // First-level filters: Jobs are dropped when jobs are excluded, and
                        // ModalJobModels unless modal nodes are included. With doFilter, only
                        // Projects and the treeFilter type remain.
                        if (!_includeJobs && child.Type == Hierarchy.enItemType.Jobs)
                            continue;

                        if (!IncludeModalNodes && child.Type == Hierarchy.enItemType.ModalJobModels)
                            continue;

                        if (doFilter && child.Type != Hierarchy.enItemType.Projects && child.Type != treeFilter)
                            continue;

                        TreeListNode itemParentNode = tree.AppendNode(new object[] { child.Name }, hierarchyNode, child);
                        itemParentNode.ImageIndex = child.ImageIndex;
                        itemParentNode.SelectImageIndex = child.ImageIndex;

                        // A null Children list is treated as not yet loaded, so it still gets a
                        // placeholder. Only an item whose list is loaded and empty appears as a
                        // leaf.
                        if (child.Children == null || child.Children.Count > 0)
                        {
                            var fakeNode = itemParentNode.Nodes.Add(new object[] { new object[] { "fake" }, itemParentNode, null });
                            fakeNode.ImageIndex = 0;
                            fakeNode.SelectImageIndex = 0;
                        }
                    }
                    if (_includeJobs)
                    {
                        // The Jobs container's cell text is refreshed from its item's Name.
                        UpdateJobContainerName();
                    }
                }

                // The root counts as the current selection, so a veto right after population
                // reverts to it.
                _selNode = hierarchyNode;

                // The root is reported directly with a null root item. It does not go through
                // validation.
                _tnsd?.Invoke(root, null);

                // Expanding the root raises AfterExpand, which returns at once for a node without
                // a parent, so the first level built above is kept.
                hierarchyNode.Expand();
            }
            catch (Exception ex)
            {
                // Errors are written to the trace output and not rethrown, so a failed population
                // can leave a partial tree.
                Trace.WriteLine("InitialPopulate threw an exception " + ex.Message + " " + ex.StackTrace);
            }
            finally
            {
                tree.EndUnboundLoad();
            }
        }

        public void SelectFirstType(Hierarchy.IItem parentItem, Hierarchy.enItemType type)
        {
            // Searches the whole item model under parentItem and focuses the first matching node
            // that is in the tree.
            SelectFirstNodeType(parentItem, type, tree);
        }

        
        //If not found the function then removes and adds children to items to check thier children
        private bool SelectFirstNodeType(Hierarchy.IItem parentItem, Hierarchy.enItemType type, TreeList treeList)
        {
            // Depth-first over the item model, not over the tree nodes. When an item of the
            // requested type has no node in the tree, for example because it was filtered out, the
            // search moves on to its siblings without searching below it.
            foreach (Hierarchy.IItem child in parentItem.GetChildren())
            {
                if (child.Type == type)
                {
                    // FindNode loads lazy children along the path from the first root, so the
                    // match can sit under nodes that were never expanded.
                    TreeListNode foundNode = FindNode(child, treeList.Nodes[0]);
                    if (foundNode == null)
                        continue;
                    // Moving the focus here raises FocusedNodeChanged, so the selection is
                    // validated and reported like a user click.
                    treeList.FocusedNode = foundNode;
                    foundNode.Expand();
                    return true;
                }
                else
                {
                    if (SelectFirstNodeType(child, type, treeList)) return true;
                }
            }
            return false;      
        }

        /// <summary>
        /// Populates child nodes of the node that is being expanded. 
        /// For performance reasons, children are not prepopulated. Instead, the AfterExpand handler gets 
        /// a request to populate child. The handler calls AddChildren below and adds children to that node.
        /// </summary>
        private void tree_AfterExpand(object sender, NodeEventArgs e)
        {
            // The scroll position is saved here and restored at the end, so that loading and
            // re-sorting children does not scroll the view.
            int position = tree.TopVisibleNodeIndex;

            TreeListNode expandingNode = e.Node;
            // The root's first level was built by InitialPopulate and is never reloaded here.
            if (expandingNode.ParentNode == null) return;

            Hierarchy.IItem expandingItem = expandingNode.Tag as Hierarchy.IItem;

            // is the node potentially expandable,  and the dummy node only node?
            if (expandingNode.Nodes.Count == 1 && !(expandingNode.Nodes[0].Tag is Hierarchy.IItem))
                AddChildren(expandingNode);

            // this is kind of a hack. For cameras, sometimes the names are still not getting updated. For sensors, sometimes sensors are added to the current expanded node, as opposed to being added to the My Sensors node
            ReOrderNodes(expandingItem);
            // Puts back the top visible row saved on entry.
            tree.TopVisibleNodeIndex = position;
        }

        public void SelectChildNode(Hierarchy.IItem expandItem)
        {
            // Looks for expandItem among the children of the current selection. Inside
            // MonitoringCameras and Sensors folder nodes it looks one level deeper as well. A
            // match is focused and expanded, reported directly to the selection delegate, and
            // recorded in _selNode. If nothing matches, nothing changes.
            TreeListNode parentNode = _selNode;
            if (parentNode == null) return;

            // A single untagged child is a placeholder, so the real children are loaded before the
            // search.
            if (parentNode.Nodes.Count == 1 && parentNode.Nodes[0].Tag == null)
                AddChildren(parentNode);

            foreach (var oneItemNode in parentNode.Nodes)
            {
                Hierarchy.IItem oneItem = oneItemNode.Tag as Hierarchy.IItem;

                // this was put in for the camera and sensors, as they are technically in the camera folder or sensor folder, and not the measloc or image itself
                if (oneItem.Type == Hierarchy.enItemType.MonitoringCameras || oneItem.Type == Hierarchy.enItemType.Sensors)
                {
                    foreach (var node in oneItemNode.Nodes)
                    {
                        // Placeholder children inside the folder have no item and are skipped.
                        Hierarchy.IItem item = node.Tag as Hierarchy.IItem;
                        if (item != null)
                        {
                            Guid id = item.Id;
                            if (id.Equals(expandItem.Id))
                            {
                                tree.FocusedNode = node;
                                node.Expand();

                                if (_tnsd != null) _tnsd(expandItem, node.RootNode.Tag as Hierarchy.IItem);

                                _selNode = node;

                                return;
                            }
                        }
                    }
                }


                // this will check if this node is the one, and not a measloc or image, as previously mentioned
                Guid oneItemid = oneItem.Id;
                // Ids are compared, so a new object for the same item still matches.
                if (oneItemid.Equals(expandItem.Id))
                {
                    tree.FocusedNode = oneItemNode;
                    oneItemNode.Expand();

                    // The root item is taken from the parent node, which shares its root with the
                    // matched node.
                    if (_tnsd != null) _tnsd(expandItem, parentNode.RootNode.Tag as Hierarchy.IItem);

                    _selNode = oneItemNode;

                    return;
                }
            }
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it runs the same steps through Invoke.
        /// Exceptions are traced and then rethrown to the caller.
        /// </summary>
        private void SelectNode(TreeListNode node)
        {
            try
            {
                if (tree.InvokeRequired)
                {
                    tree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        // clear any current selection so that selection even will get triggered by selection of node
                        tree.FocusedNode = null;

                        tree.FocusedNode = node;
                        node.Expand();

                        // _selNode is set here as well, because a veto or a missing selection
                        // delegate would otherwise leave it behind.
                        _selNode = node;
                    }));
                }
                else
                {
                    // clear any current selection so that selection even will get triggered by selection of node
                    tree.FocusedNode = null;

                    tree.FocusedNode = node;
                    node.Expand();

                    _selNode = node;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SelectNode threw an exception " + ex.Message + " " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Returns true if the node for the specified item is currently expanded.
        /// </summary>
        /// <param name="item">The specified item.</param>
        /// <returns>True if the specified item is currently expanded; otherwise, false.</returns>
        public bool IsNodeExpanded(Hierarchy.IItem item)
        {
            // The search loads lazy children along the way. An item that is not in the tree counts
            // as not expanded.
            TreeListNode node = FindNode(item.Id, tree.Nodes[0]);

            if (node != null && node.Expanded)
                return true;

            return false;
        }

        public void ExpandNode(Hierarchy.IItem item)
        {
            // Does nothing when the item has no node. Only the expand itself is sent through
            // Invoke.
            TreeListNode node = FindNode(item.Id, tree.Nodes[0]);
            if (node != null)
            {
                if (tree.InvokeRequired)
                {
                    tree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        node.Expand();
                    }));
                }
                else
                {
                    node.Expand();
                }
            }
        }

        public void ExpandAndSelect(Hierarchy.IItem item)
        {
            // Expands the parent so the node is visible, adds it to the selection with the
            // TreeList's own SelectNode (not this class's), and then focuses it, which raises the
            // usual focus handling.
            TreeListNode node = FindNode(item.Id, tree.Nodes[0]);
            if (node != null)
            {
                if (tree.InvokeRequired)
                {
                    tree.Invoke(new System.Windows.Forms.MethodInvoker(delegate
                    {
                        if (node.ParentNode != null)
                        {
                            node.ParentNode.Expand();
                        }
                        tree.SelectNode(node);

                        tree.FocusedNode = node;
                    }));
                }
                else
                {
                    if (node.ParentNode != null)
                    {
                        node.ParentNode.Expand();
                    }
                    tree.SelectNode(node);

                    tree.FocusedNode = node;
                }
            }
        }
        
        private void AddChildren(TreeListNode node)
        {
            // Replaces a node's children with the item's current children, filtered by the include
            // flags and VisibleInHierarchy. Clearing first removes the placeholder. For leaf
            // types, the node is left with no children and no expand button.
            node.Nodes.Clear();

            Hierarchy.IItem item = node.Tag as Hierarchy.IItem;

            // Without recordings enabled, a Recording is shown as a leaf.
            if (!_includeRecordings && item.Type == Hierarchy.enItemType.Recording) return;// this item doesn't need children

            // These item types never get children in the tree.
            if (item.Type == Hierarchy.enItemType.MeasurementLocation || item.Type == Hierarchy.enItemType.Artifact
                || item.Type == Hierarchy.enItemType.AutoAssetFile || item.Type == Hierarchy.enItemType.BearingModel || item.Type == Hierarchy.enItemType.BearingMeasurements
                || item.Type == Hierarchy.enItemType.OdsFile || item.Type == Hierarchy.enItemType.BearingSpecification 
                || item.Type == Hierarchy.enItemType.JobFile || item.Type == Hierarchy.enItemType.ScatterbackgroundFile || item.Type == Hierarchy.enItemType.Stream || item.Type == Hierarchy.enItemType.ModalJobFile)

                return;

            List<Hierarchy.IItem> children = item.GetChildren();
            // A null list adds nothing, so the node ends up with no children.
            if (children == null) return;

            foreach (Hierarchy.IItem child in children)
            {
                if (_includeRecordings && item.Type == Hierarchy.enItemType.Recording && child.Type == Hierarchy.enItemType.Video) continue; // don't use streams for any purpose

                if (!_includeMeasLocs && item.Type == Hierarchy.enItemType.Project && child.Type == Hierarchy.enItemType.MeasurementLocation) continue;

                // With jobs excluded, Recording children are dropped as well as Jobs containers.
                if (!_includeJobs && (child.Type == Hierarchy.enItemType.Recording || child.Type == Hierarchy.enItemType.Jobs))
                    continue;

                if ((!IncludeModalNodes) && (child.Type == Hierarchy.enItemType.ModalJobModels))
                    continue;

                if ((!IncludeModalProjects) && (child.Type == Hierarchy.enItemType.ModalJobFile))
                    continue;

                // Items marked as hidden from the hierarchy get no node at all.
                if (child.VisibleInHierarchy == false) continue;

                TreeListNode childNode = node.Nodes.Add(new object[] { child.Name });

                childNode.ImageIndex = child.ImageIndex;
                childNode.SelectImageIndex = child.ImageIndex;
                // The Tag is set last. Searches and selection rely on it, and the placeholder test
                // looks for a null Tag.
                childNode.Tag = child;

                bool addFake = false;

                // Chooses which children get a placeholder. With recordings included, every type
                // except Image gets one. Otherwise the leaf types listed below get none. For
                // example, with recordings off, a Recording child shows no expand button.
                if (_includeRecordings && child.Type != Hierarchy.enItemType.Image)
                    addFake = true;
                else if (!_includeRecordings && child.Type != Hierarchy.enItemType.Recording && child.Type != Hierarchy.enItemType.MeasurementLocation && child.Type != Hierarchy.enItemType.Artifact && child.Type != Hierarchy.enItemType.OdsFile && child.Type != Hierarchy.enItemType.ScatterbackgroundFile && child.Type != Hierarchy.enItemType.BearingMeasurements && child.Type != Hierarchy.enItemType.JobFile && child.Type != Hierarchy.enItemType.BearingSpecification && child.Type != Hierarchy.enItemType.BearingModel && child.Type != Hierarchy.enItemType.AutoAssetFile && child.Type != Hierarchy.enItemType.Analog && child.Type != Hierarchy.enItemType.Stream && child.Type != Hierarchy.enItemType.ModalJobFile)
                {
                    addFake = true;
                    // the IL5QM8 gyroscopes do not have Gs, at this time
                    if (child.Type == Hierarchy.enItemType.MonitoringCamera && (child as Hierarchy.MonitoringCamera).ModelName.Contains("IL5QM8"))
                    {
                        // These cameras get no placeholder, so they show as leaves.
                        addFake = false;
                    }
                }

                if (addFake)
                {
                    // Same rule as the first level: a list that is not loaded, or not empty, gets
                    // a placeholder.
                    if (child.Children == null || child.Children.Count > 0)
                    {
                        TreeListNode fakeNode = childNode.Nodes.Add(new object[] { "fake" }); // there is a child
                        fakeNode.ImageIndex = 0;
                        fakeNode.SelectImageIndex = 0;
                        // A null Tag is what marks this node as a placeholder for
                        // tree_AfterExpand, FindNode and SelectChildNode.
                        fakeNode.Tag = null;
                    }
                }
            }            
        }

        public void RefreshNode(Hierarchy.IItem item, bool select, bool rebuildChildren)
        {
            // Both branches below do the same work. The first only moves it onto the UI thread.
            if (item == null)
                return;

            if (this.InvokeRequired)
            {
                this.Invoke((Action)(() =>
                {
                    // Finds the node by the item's Id. It updates the text if the name changed,
                    // then swaps in the given item object, which takes over the Parent of the
                    // object it replaces. Finally it reloads the node's children and, if asked,
                    // selects the node. The caller's item is changed through its Parent and, with
                    // rebuildChildren, its Children.
                    TreeListNode root = tree.Nodes[0];
                    TreeListNode node = FindNode(item, root);
                    if (node != null)
                    {
                        if ((node.Tag as Hierarchy.IItem).Name != item.Name)
                        {
                            node.SetValue(_treeCol, item.Name);
                        }

                        // The new object takes its Parent from the object it replaces.
                        item.Parent = (node.Tag as Hierarchy.IItem).Parent;

                        node.Tag = item;

                        node.Nodes.Clear();
                        if (rebuildChildren)
                        {
                            // With rebuildChildren, the item's Children list is cleared before
                            // AddChildren reads the children again.
                            Hierarchy.IItem iitem = node.Tag as Hierarchy.IItem;
                            if (iitem != null && iitem.Children != null)
                            {
                                iitem.Children = null;
                            }
                        }
                        AddChildren(node);
                        if (select)
                            SelectNode(node);
                    }
                }));
            }
            else
            {
                // Same steps as the marshaled branch above.
                TreeListNode root = tree.Nodes[0];
                TreeListNode node = FindNode(item, root);
                if (node != null)
                {
                    if ((node.Tag as Hierarchy.IItem).Name != item.Name)
                    {
                        node.SetValue(_treeCol, item.Name);
                    }

                    item.Parent = (node.Tag as Hierarchy.IItem).Parent;

                    node.Tag = item;

                    node.Nodes.Clear();
                    if (rebuildChildren)
                    {
                        Hierarchy.IItem iitem = node.Tag as Hierarchy.IItem;
                        if (iitem != null && iitem.Children != null)
                        {
                            iitem.Children = null;
                        }
                    }
                    AddChildren(node);
                    if (select)
                        SelectNode(node);
                }
            }
        }

        public void ReOrderNodes(Hierarchy.IItem item)
        {
            // Only MachineModel and Sensors items are re-sorted. All other types return at once.
            if ((item.Type != Hierarchy.enItemType.MachineModel && item.Type != Hierarchy.enItemType.Sensors))
                return;

            TreeListNode root = tree.Nodes[0];
            // Find the node - this will trigger the children to get added 
            TreeListNode thisNode = FindNode(item, root);

            if (thisNode == null || !thisNode.Nodes.Any())
                return;

            // For a MachineModel, the children of its first child node are sorted. For Sensors,
            // the node's own children are sorted. TreeListNodeComparer sets the order.
            TreeListNode nodeToBeSorted = item.Type == Hierarchy.enItemType.MachineModel ? thisNode.Nodes[0] : thisNode;

            nodeToBeSorted.Sort(new TreeListNodeComparer(), false);
        }

        public void RefreshAndSelectNode(Hierarchy.IItem parentItem)
        {
            // Looks in the first root and then, if there is one, the second. The node's children
            // are reloaded unless it is a Recording, and then it is selected through SelectNode.
            if (this.InvokeRequired)
            {
                this.Invoke((Action)(() =>
                {
                    TreeListNode root = tree.Nodes[0];
                    TreeListNode node = FindNode(parentItem, root);
                    if (node == null && tree.Nodes.Count > 1)
                    {
                        node = FindNode(parentItem, tree.Nodes[1]);
                    }
                    if (node != null)
                    {
                        // Recording nodes keep their current children and are only selected.
                        Hierarchy.IItem item = node.Tag as Hierarchy.IItem;
                        if (item != null && item.Type != Hierarchy.enItemType.Recording)
                        {
                            node.Nodes.Clear();
                            AddChildren(node);
                        }
                        SelectNode(node);
                    }
                }));
            }
            else
            {
                // Same lookup, reload and select as the marshaled branch above.
                TreeListNode root = tree.Nodes[0];
                TreeListNode node = FindNode(parentItem, root);
                if (node == null && tree.Nodes.Count > 1)
                {
                    node = FindNode(parentItem, tree.Nodes[1]);
                }
                if (node != null)
                {
                    Hierarchy.IItem item = node.Tag as Hierarchy.IItem;
                    if (item != null && item.Type != Hierarchy.enItemType.Recording)
                    {
                        node.Nodes.Clear();
                        AddChildren(node);
                    }
                    SelectNode(node);
                }
            }
        }

        public void UpdateNodeState(Hierarchy.IItem item)
        {
            // Refreshes a node's image, Tag and text from the item without reloading its children,
            // then re-sorts when the item type calls for it. It is not sent through Invoke, so it
            // must run on the UI thread.
            if (item == null)
                return;

            TreeListNode root = tree.Nodes[0];
            TreeListNode node = FindNode(item, root);

            //Update the item and folder
            if (node != null)
            {
                node.SelectImageIndex = item.ImageIndex;
                node.ImageIndex = item.ImageIndex;
                node.Tag = item;
                
                // The cell value is cast to string, and the name is only written when it differs.
                if (!((string)node.GetValue(_treeCol)).Equals(item.Name))
                {
                    node.SetValue(_treeCol, item.Name);
                }
            }

            // Runs even when the node was not found. ReOrderNodes then does its own lookup.
            ReOrderNodes(item);
        }

        private void tree_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Runs after the editor commits. The new text is trimmed. An empty name, or a name
            // that matches a same-type sibling with a different Id ignoring case, is refused with
            // a message and the old name is put back. For example, renaming to "pump 1" next to a
            // sibling of the same type named "Pump 1" is refused.
            Hierarchy.IItem item = e.Node.Tag as Hierarchy.IItem;

            TreeListColumn col = _treeCol;
            string name = (string)e.Node.GetValue(col);

            name = name.Trim();

            if(string.IsNullOrEmpty(name))
            {
                System.Windows.Forms.MessageBox.Show("Name cannot be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Node.SetValue(col, item.Name);
                return;
            }

            // Camera and sensor folder items are not renamed. The method returns before the item
            // is changed.
            if (item.Type == Hierarchy.enItemType.MonitoringCameras || item.Type == Hierarchy.enItemType.Sensors)
            {
                return;
            }

            if(item.Parent != null)
            {
                foreach(var child in item.Parent.GetChildren())
                {
                    if(child.Type == item.Type && child.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && child.Id != item.Id)
                    {
                        System.Windows.Forms.MessageBox.Show("Item with specified name already exists.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Node.SetValue(col, item.Name);
                        return;
                    }
                }
            }

            // The trimmed name is stored and saved through Update before rename completion is
            // announced.
            item.Name = name;
            item.Update();

            _ard?.Invoke(enItemActionType.RenameCompleted, null, enActionState.None);
        }

        private TreeListNode FindNode(Hierarchy.IItem item, TreeListNode node)
        {
            Guid id = item.Id;
            return FindNode(id, node);
        }

        private TreeListNode FindNode(Guid itemId, TreeListNode node)
        {
            // The search is depth-first and pre-order, and it compares Ids. The node passed in
            // must carry an item in its Tag.
            if ((node.Tag as Hierarchy.IItem).Id.Equals(itemId))
                return node;

            // A node with no children, or with a placeholder first, gets its children loaded
            // before it is searched. A search for an item that is not in the tree therefore loads
            // every subtree below the start node.
            if (node.Nodes.Count == 0 || node.Nodes[0].Tag == null)
                AddChildren(node);

            TreeListNode retVal = null;
            // Loops over a copy of the child list, and placeholder children are skipped.
            foreach (TreeListNode child in node.Nodes.ToList())
            {
                if (child.Tag != null)
                {
                    retVal = FindNode(itemId, child);
                    if (retVal != null)
                        return retVal;
                }
            }

            return null;
        }

        private void Tree_HiddenEditor(object sender, EventArgs e)
        {
            // Editing is switched off again every time the editor closes, so each rename has to go
            // through RenameCurrentItem.
            tree.OptionsBehavior.Editable = false;
            _editorShown = false;
            if(_currentTextEdit != null)
            {
                _currentTextEdit.KeyDown -= _currentTextEdit_KeyDown;
            }
        }

        private void Tree_ShownEditor(object sender, EventArgs e)
        {
            // Hooks the key handler on the text box only. Other editor types leave
            // _currentTextEdit null.
            _editorShown = true;
            _beforeEdit = string.Empty;
            _currentTextEdit = tree.ActiveEditor as DevExpress.XtraEditors.TextEdit;
            if(_currentTextEdit != null)
            {
                _currentTextEdit.KeyDown += _currentTextEdit_KeyDown;
                _beforeEdit = _currentTextEdit.Text;
            }
        }

        private void _currentTextEdit_KeyDown(object sender, KeyEventArgs e)
        {
            // This handler moves the caret and deletes text itself, and it marks every key as
            // handled so the tree does not act on it while editing. Typed characters still arrive
            // through KeyPress, which Handled does not suppress.
            if (e.KeyCode == Keys.Return)
            {
                // Closing the editor commits the value, which then goes through
                // tree_CellValueChanged.
                tree.CloseEditor();
            }

            if (e.KeyCode == Keys.Escape)
            {
                // Escape restores the text saved when the editor opened, then commits it. An empty
                // saved text leaves whatever was typed.
                if(_beforeEdit != string.Empty)
                {
                    _currentTextEdit.Text = _beforeEdit;
                }
                tree.CloseEditor();
            }

            if (e.KeyCode == Keys.Delete)
            {
                // Delete removes the selected text, or the character after the caret when nothing
                // is selected. For example, "Pump1" with the caret at 4 becomes "Pump" and the
                // caret stays at 4. At the end of the text nothing happens.
                int startPos = _currentTextEdit.SelectionStart;
                if (_currentTextEdit.SelectionLength > 0)
                {
                    _currentTextEdit.Text = _currentTextEdit.Text.Remove(_currentTextEdit.SelectionStart, _currentTextEdit.SelectionLength);
                    _currentTextEdit.SelectionLength = 0;
                    _currentTextEdit.SelectionStart = startPos;
                }
                else
                {
                    if (_currentTextEdit.SelectionStart < _currentTextEdit.Text.Length)
                    {
                        _currentTextEdit.Text = _currentTextEdit.Text.Remove(_currentTextEdit.SelectionStart, 1);
                        _currentTextEdit.SelectionStart = startPos;
                    }
                }
            }
            if (e.KeyCode == Keys.Left)
            {
                // The caret moves one place left, stopping at 0, and the selection is cleared.
                int startPos = _currentTextEdit.SelectionStart;
                startPos -= 1;
                if (startPos < 0)
                    startPos = 0;
                _currentTextEdit.SelectionStart = startPos;
                _currentTextEdit.SelectionLength = 0;
            }
            if (e.KeyCode == Keys.Right)
            {
                int startPos = _currentTextEdit.SelectionStart;
                // The caret moves one place right, capped at Text.Length, so at the end it stays
                // put.
                if (++startPos >= _currentTextEdit.Text.Length)
                    startPos = _currentTextEdit.Text.Length;
                _currentTextEdit.SelectionStart = startPos;
                _currentTextEdit.SelectionLength = 0;
            }
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Home)
            {
                // Up and Home jump to the start of the text. Down and End jump to the end.
                _currentTextEdit.SelectionStart = 0;
                _currentTextEdit.SelectionLength = 0;
            }
            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.End)
            {
                _currentTextEdit.SelectionStart = _currentTextEdit.Text.Length;
                _currentTextEdit.SelectionLength = 0;
            }
            
            // Marking the key handled here is what stops the tree from also navigating on it.
            e.Handled = true;
        }

        public void RemoveChildren(Guid parentKey)
        {
            // Only clears the item's Children list. The tree nodes stay as they are until
            // something reloads them, such as RefreshNode or AddChildren.
            var parentNode = FindNode(parentKey, tree.Nodes[0]);
            if (parentNode != null)
            {
                Hierarchy.IItem item = parentNode.Tag as Hierarchy.IItem;

                if (item != null)
                    item.Children = null;
            }
        }

        /// <summary>
        /// Get the currently selected item from the tree.
        /// </summary>
        public Hierarchy.IItem GetSelectedItem()
        {
            // Placeholder nodes have no item, so this returns null when one is focused.
            Hierarchy.IItem item = tree.FocusedNode.Tag as Hierarchy.IItem;
            return item;
        }

        private void tree_KeyDown(object sender, KeyEventArgs e)
        {
            // if we are in edit mode, we don't want the Delete key to be sent to the node
            if (tree.State != TreeListState.Editing)
            {
                // The clipboard and delete keys only raise actions with a null context. The host
                // works out what they apply to.
                if (e.KeyCode == Keys.Delete)
                {
                    if (_ard != null)
                        _ard.Invoke(enItemActionType.Delete, null, enActionState.None);
                }
                else if (e.KeyCode == Keys.C && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (_ard != null)
                        _ard.Invoke(enItemActionType.Copy, null, enActionState.None);
                }
                else if (e.KeyCode == Keys.X && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (_ard != null)
                        _ard.Invoke(enItemActionType.Cut, null, enActionState.None);
                }
                else if (e.KeyCode == Keys.V && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (_ard != null)
                        _ard.Invoke(enItemActionType.Paste, null, enActionState.None);
                }
                else if (e.KeyCode == Keys.F2)
                {
                    // F2 starts an in-place rename of the focused node.
                    RenameCurrentItem();
                }
            }
        }

        public void RenameCurrentItem()
        {            
            // allow editing 
            tree.OptionsBehavior.Editable = true;

            // move to edit the cell
            tree.ShowEditor();
        }

        /// <summary>
        /// Double right-click needs to be accounted for, as it automatically selects all rows in the tree when pressing the arrow keys. Fixes RN-6591.
        /// </summary>
        private async void tree_MouseDown(object sender, MouseEventArgs e)
        {
            // Handles the right button only, and only on a node cell. A node that was not yet
            // selected is selected and reported directly to the selection delegate, without
            // validation. Before that, any open edit is written straight to the item in _selNode.
            // Then the context menu provider fills a new menu, which appears at the click point
            // once the awaited Populate finishes.
            if (e.Button == MouseButtons.Right)
            {
                TreeListHitInfo hitInfo = (sender as TreeList).CalcHitInfo(e.Location);
                TreeListNode node = null;

                // if the user clicked on a node
                if (hitInfo.HitInfoType == HitInfoType.Cell)
                {
                    node = hitInfo.Node;
                }

                if (node != null)
                {
                    bool showContextMenu = true;

                    if (!node.Selected)
                    {
                        if (tree.ActiveEditor != null)
                        {
                            // Hide the edit box - this will commit any in progress changes;
                            // the editor can then be used to change the Name of the currently selected node.
                            // NOTE: reset any focus on the active editor text box control
                            string text = tree.ActiveEditor.Text;
                            tree.HideEditor();
                            tree.OptionsBehavior.Editable = false;
                            // The editor's text is stored on the previously selected item as is.
                            // RenameCompleted is only raised when the name actually changed.
                            Hierarchy.IItem item = _selNode.Tag as Hierarchy.IItem;
                            if (item.Name != text)
                            {
                                item.Name = text;
                                _ard?.Invoke(enItemActionType.RenameCompleted, null, enActionState.None);
                            }
                        }

                        node.Selected = true;

                        // Right-clicking a new node shows a menu unless
                        // IgnoreContextMenuOnSelection is set.
                        showContextMenu = !IgnoreContextMenuOnSelection;

                        _tnsd(node.Tag as Hierarchy.IItem, node.RootNode.Tag as Hierarchy.IItem);
                    }

                    // show context menu
                    if (_cmp != null && showContextMenu)
                    {
                        TreeListMenu tmenu = new TreeListMenu(sender as TreeList);

                        List<Hierarchy.IItem> contextList = new List<Hierarchy.IItem>();
                        contextList.Add(node.Tag as Hierarchy.IItem);

                        // These licence flags stay false when there is no licence manager, and
                        // they are passed to the menu provider as they are.
                        bool processing = false;
                        bool automaticFaultDetection = false;
                        bool recordingAmplitude = false;
                        bool productionCount = false;
                        bool airborne = false;

                        if (_licenseManager != null)
                        {
                            _licenseManager.EvaluateFunctionality(out processing, out automaticFaultDetection, out recordingAmplitude, out airborne);
                            productionCount = _licenseManager.ProductionCountEnabled();
                        }

                        // Because this handler is async void, the menu is shown after Populate
                        // completes, and any exception from it is not returned to a caller.
                        await _cmp.Populate(contextList, tmenu, processing, automaticFaultDetection, recordingAmplitude, airborne, false, productionCount);

                        // the part that actually shows the menu
                        tmenu.Show(e.Location);
                    }
                }
            }
        }

        public void UpdateJobContainerName()
        {
            // Only the first root's direct children are searched. The first Jobs child gets its
            // cell text refreshed from its item.
            foreach (var node in tree.Nodes[0].Nodes)
            {
                if ((node.Tag as Hierarchy.IItem).Type == Hierarchy.enItemType.Jobs)
                {
                    node.SetValue(_treeCol, (node.Tag as Hierarchy.IItem).Name);
                    break;
                }
            }
        }

        private void Tree_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicks on empty space are ignored.
            if ((sender as TreeList).CalcHitInfo((sender as TreeList).PointToClient(MousePosition)).Node != null)
            {
                if (_dcsd != null)
                    _dcsd();
            }
        }

        public void SelectParent()
        {
            // Sets Selected on the parent node. It does not move the focus or update _selNode.
            if (_selNode != null && _selNode.ParentNode != null)
            {
                _selNode.ParentNode.Selected = true;
            }
        }

        public void CompleteEditInProgress()
        {
            //Complete any edits in progress
            if (_editorShown)
            {
                Hierarchy.IItem item = _selNode.Tag as Hierarchy.IItem;
                TreeListColumn col = tree.Columns["Name"];
                item.Name = (string)tree.EditingValue;
                if (_ard != null)
                    _ard.Invoke(enItemActionType.RenameCompleted, null, enActionState.None);
            }
        }


        #region remove item to cut and paste
        public void RemoveItem(Guid itemKey)
        {
            // Removes only the node. The underlying item is left unchanged, and the lookup can
            // load lazy children along the way.
            if (tree.Nodes.Any())
            {
                TreeListNode foundNode = FindNode(itemKey, tree.Nodes[0]);
                if (foundNode != null)
                {
                    foundNode.Remove();
                }
            }

        }

        #endregion

        private void tree_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            // The focused node gets a focus rectangle one pixel narrower than its cell. The
            // default cell painting then runs, and Handled stops the tree from drawing the cell a
            // second time.
            if (e.Node.Focused) // is node selected
            {
                Rectangle rect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height);
                e.Cache.Paint.DrawFocusRectangle(e.Graphics, rect, e.Appearance.GetForeColor(), e.Appearance.GetBackColor());
            }
            tree.Painter.DefaultPaintHelper.DrawNodeCell(e);

            e.Handled = true;
        }

        private void tree_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tree = new DevExpress.XtraTreeList.TreeList();
            ((System.ComponentModel.ISupportInitialize)(this.tree)).BeginInit();
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tree.Location = new System.Drawing.Point(0, 0);
            this.tree.Name = "tree";
            this.tree.OptionsBehavior.Editable = false;
            this.tree.OptionsBehavior.EditorShowMode = DevExpress.XtraTreeList.TreeListEditorShowMode.MouseUp;
            this.tree.OptionsView.ShowColumns = false;
            this.tree.OptionsView.ShowHorzLines = false;
            this.tree.OptionsView.ShowIndicator = false;
            this.tree.OptionsView.ShowVertLines = false;
            this.tree.OptionsMenu.EnableColumnMenu = false;
            this.tree.OptionsMenu.EnableFooterMenu = false;
            this.tree.OptionsMenu.EnableNodeMenu = false;
            this.tree.OptionsView.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
            this.tree.Size = new System.Drawing.Size(150, 150);
            this.tree.TabIndex = 1;
            this.tree.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.tree_CustomDrawNodeCell);
            this.tree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tree_KeyDown);
            this.tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tree_MouseDown);
            this.tree.PopupMenuShowing += new DevExpress.XtraTreeList.PopupMenuShowingEventHandler(this.tree_PopupMenuShowing);
            // 
            // HierarchyTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tree);
            this.Name = "HierarchyTree";
            ((System.ComponentModel.ISupportInitialize)(this.tree)).EndInit();
            this.ResumeLayout(false);
        }
    }

}
