/*
 * Builds a DevExpress popup menu for the current hierarchy selection from a fixed set of menu
 * items created once in the constructor. Populate asks ModalHierarchyBrowse_ActionsProvider for
 * the first selected item's actions, then adds groups in order: clipboard, New (single selection
 * only), delete and rename, and reorder (single selection only). Every item carries its action
 * type in Tag and shares the one handler passed to the constructor. Enabled states are reset on
 * the shared item instances each time the menu is populated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading.Tasks;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using DevExpress.XtraGrid.Columns;

using Hierarchy;
using QUAVIREX.AutoAssetAlarm;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.Utils.Menu;

using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Builds the context menu for items shown in the modal hierarchy browser.
    /// </summary>
    public class ModalHierarchyBrowse_ContextMenuProvider : IContextMenuProvider
    {
        #region Member Variables
        /// <summary>
        /// Sliced from one resource strip into 16x16 images; the items below pick their images by
        /// position in that strip.
        /// </summary>
        private ImageList _imageList;

        private DXMenuItem _itemCut;
        private DXMenuItem _itemCopy;
        private DXMenuItem _itemPaste;
        private DXMenuItem _itemDelete;
        private DXMenuItem _itemRename;
        private DXMenuItem _itemNewFolder;
        private DXMenuItem _itemNewAsset;
        private DXMenuItem _itemNewModalContainer;

        private DXSubMenuItem _itemReorder;
        private DXMenuItem _itemReorder_Up;
        private DXMenuItem _itemReorder_Down;
        private DXMenuItem _itemReorder_Top;
        private DXMenuItem _itemReorder_Bottom;
        #endregion
        #region Constructor
        public ModalHierarchyBrowse_ContextMenuProvider(EventHandler eh)
        {
            _imageList = new ImageList();
            _imageList.ColorDepth = ColorDepth.Depth24Bit;
            _imageList.ImageSize = new System.Drawing.Size(16, 16);
            _imageList.Images.AddStrip(Properties.Resources.images_contextMenu);

            // Every item raises the caller's handler eh, so Tag is what tells the items apart: it
            // holds the enItemActionType to perform.
            _itemCut = new DXMenuItem(Properties.Resources.ID_Cut, eh);
            _itemCut.Image = _imageList.Images[17];
            _itemCut.Tag = enItemActionType.Cut;

            _itemCopy = new DXMenuItem(Properties.Resources.ID_Copy, eh);
            _itemCopy.Image = _imageList.Images[0];
            _itemCopy.Tag = enItemActionType.Copy;

            _itemPaste = new DXMenuItem(Properties.Resources.ID_Paste, eh);
            _itemPaste.Image = _imageList.Images[1];
            _itemPaste.Tag = enItemActionType.Paste;

            _itemDelete = new DXMenuItem(Properties.Resources.ID_Remove, eh);
            _itemDelete.Image = _imageList.Images[2];
            _itemDelete.Tag = enItemActionType.Delete;

            _itemRename = new DXMenuItem(Properties.Resources.ID_Rename, eh);
            _itemRename.Image = _imageList.Images[3];
            _itemRename.Tag = enItemActionType.RenameRequested;

            _itemNewFolder = new DXMenuItem(Properties.Resources.ID_NewFolder, eh);
            _itemNewFolder.Image = _imageList.Images[4];
            _itemNewFolder.Tag = enItemActionType.NewFolder;

            _itemNewAsset = new DXMenuItem(Properties.Resources.ID_NewAsset, eh);
            _itemNewAsset.Image = _imageList.Images[5];
            _itemNewAsset.Tag = enItemActionType.NewAsset;

            _itemNewModalContainer = new DXMenuItem(Properties.Resources.ID_NewModalContainer, eh);
            _itemNewModalContainer.Image = _imageList.Images[6];
            _itemNewModalContainer.Tag = enItemActionType.NewModalNode;

            // The submenu itself has a null Tag, so it maps to no action; BeginGroup draws a
            // separator above it.
            _itemReorder = new DXSubMenuItem(Properties.Resources.ID_Reorder, eh);
            _itemReorder.Tag = null;
            _itemReorder.BeginGroup = true;

            _itemReorder_Top = new DXMenuItem(Properties.Resources.ID_Reorder_Top, eh);
            _itemReorder_Top.Image = _imageList.Images[19];
            _itemReorder_Top.Tag = enItemActionType.Reorder_Top;
            _itemReorder.Items.Add(_itemReorder_Top);

            _itemReorder_Up = new DXMenuItem(Properties.Resources.ID_Reorder_Up, eh);
            _itemReorder_Up.Image = _imageList.Images[20];
            _itemReorder_Up.Tag = enItemActionType.Reorder_Up;
            _itemReorder.Items.Add(_itemReorder_Up);

            _itemReorder_Down = new DXMenuItem(Properties.Resources.ID_Reorder_Down, eh);
            _itemReorder_Down.Image = _imageList.Images[21];
            _itemReorder_Down.Tag = enItemActionType.Reorder_Down;
            _itemReorder.Items.Add(_itemReorder_Down);

            _itemReorder_Bottom = new DXMenuItem(Properties.Resources.ID_Reorder_Bottom, eh);
            _itemReorder_Bottom.Image = _imageList.Images[22];
            _itemReorder_Bottom.Tag = enItemActionType.Reorder_Bottom;
            _itemReorder.Items.Add(_itemReorder_Bottom);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Chooses which action list Populate requests: the dialog list when true, the general list
        /// otherwise.
        /// </summary>
        public bool IsAssetBrowseDialog { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// The body contains no await, so it runs to completion before the returned task is handed
        /// back.
        /// </summary>
        public async System.Threading.Tasks.Task Populate(List<IItem> selItems, DXPopupMenu menu, bool acquisitionEnabled, bool amplificationEnabled, bool studioEnabled, bool modalEnabled, bool searchResultsDisplayed, bool productionCountEnabled = false)
        {
            // The menu is cleared first, so an empty selection or an empty action list leaves an
            // empty menu.
            menu.Items.Clear();

            if (selItems == null || selItems.Count == 0)
                return;

            // Actions come from the first selected item only, even when several items are
            // selected.
            List<ActionItem> operations = null;

            // Get available actions
            if (IsAssetBrowseDialog)
                operations = ModalHierarchyBrowse_ActionsProvider.GetSupportedAssetBrowseDialogActions(selItems[0]);
            else
                operations = ModalHierarchyBrowse_ActionsProvider.GetSupportedActions(selItems[0]);

            if (operations == null || operations.Count == 0)
                return;
            // The order of these calls is the order in which the groups appear in the menu.
            AddClipboardItems(operations, menu, selItems);
            if (selItems.Count == 1)
            {
                AddNewItems(operations, menu);
            }
            AddOrganizeItems(operations, menu, selItems);
            if (selItems.Count == 1)
            {
                AddReorderItems(operations, menu, selItems);
            }
        }

        /// <summary>
        /// Populates the clipboard items on the context menu
        /// </summary>
        /// <param name="operations"></param>
        /// <param name="menu"></param>
        /// <param name="items"></param>

        private void AddClipboardItems(List<ActionItem> operations, DXPopupMenu menu, List<IItem> items)
        {
            if (operations != null)
            {
                if (FindAction(enItemActionType.Cut, operations) != null)
                    menu.Items.Add(_itemCut);
            }
            if (operations != null)
            {
                if (FindAction(enItemActionType.Copy, operations) != null)
                    menu.Items.Add(_itemCopy);
            }
            if (operations != null)
            {
                if (FindAction(enItemActionType.Paste, operations) != null)
                {
                    menu.Items.Add(_itemPaste);
                    // Paste is added even when it cannot act; its Enabled state comes from
                    // EvaluatePasteState for the first selected item.
                    _itemPaste.Enabled = ModalHierarchyBrowse_ActionsProvider.EvaluatePasteState(items[0]);
                }
            }
        }

        /// <summary>
        /// Populates the organize items on the context menu
        /// </summary>
        /// <param name="operations"></param>
        /// <param name="menu"></param>
        /// <param name="items"></param>

        private void AddOrganizeItems(List<ActionItem> operations, DXPopupMenu menu, List<IItem> items)
        {
            if (operations != null)
            {
                ActionItem acti = FindAction(enItemActionType.Delete, operations);
                if (acti != null)
                {
                    // The ActionItem's Enabled flag is copied onto the shared menu item, so a
                    // disabled action still appears, greyed out.
                    _itemDelete.Enabled = acti.Enabled;
                    menu.Items.Add(_itemDelete);
                }
            }
            if (operations != null)
            {
                ActionItem acrename = FindAction(enItemActionType.RenameRequested, operations);
                if (acrename != null)
                {
                    _itemRename.Enabled = acrename.Enabled;
                    menu.Items.Add(_itemRename);
                }
            }
        }

        /// <summary>
        /// Populates the 'New' menu items
        /// </summary>
        /// <param name="operations"></param>
        /// <param name="menu"></param>

        private void AddNewItems(List<ActionItem> operations, DXPopupMenu menu)
        {
            if (operations != null)
            {
                // Each New item is added only when its action is in the list, e.g. an asset's list
                // yields only the modal container item.
                if (FindAction(enItemActionType.NewFolder, operations) != null)
                    menu.Items.Add(_itemNewFolder);
            }
            if (operations != null)
            {
                if (FindAction(enItemActionType.NewAsset, operations) != null)
                    menu.Items.Add(_itemNewAsset);
            }
            if (operations != null)
            {
                if (FindAction(enItemActionType.NewModalNode, operations) != null)
                    menu.Items.Add(_itemNewModalContainer);
            }
        }

        /// <summary>
        /// Populates the reorder items if one object is selected
        /// </summary>
        /// <param name="operations"></param>
        /// <param name="menu"></param>
        /// <param name="items"></param>

        private void AddReorderItems(List<ActionItem> operations, DXPopupMenu menu, List<IItem> items)
        {
            if (items == null || items.Count == 0)
                return;

            var selectedItem = items[0] as IItem;
            

            // Only HierarchyBase items other than workspaces are considered, since Parent and
            // OrderOnParent come from HierarchyBase.
            if (selectedItem is HierarchyBase)
            {
                if (selectedItem.Type != enItemType.Workspace)
                {
                    if (operations != null)
                    {
                        if (FindAction(enItemActionType.Reorder, operations) != null)
                            menu.Items.Add(_itemReorder);
                    }

                    var hb = selectedItem as HierarchyBase;

                    // Determine whether or not action should be enabled
                    bool canReorder_Up = false;
                    bool canReorder_Down = false;
                    // Reordering needs a parent with more than one child. Siblings are then
                    // counted by type, and OrderOnParent is compared against that count, so it is
                    // treated as the position among same-typed siblings.
                    if (hb.Parent != null && hb.Parent.GetChildren().Count > 1)
                    {
                        int ct = 0;
                        foreach (IItem item in hb.Parent.Children)
                        {
                            if (selectedItem.Type == item.Type)
                                ct++;
                        }

                        // Example with three same-type siblings: position 0 gives up false and
                        // down true, position 2 gives up true and down false, and position 1 gives
                        // both true.
                        if (hb.OrderOnParent > 0 && ct > 1)
                            canReorder_Up = true;
                        else
                            canReorder_Up = false;

                        if (hb.OrderOnParent < ct-1 && ct > 1)
                            canReorder_Down = true;
                        else
                            canReorder_Down = false;
                    }

                    // Top mirrors Up and Bottom mirrors Down; these flags are set even when the
                    // Reorder submenu itself was not added.
                    _itemReorder_Top.Enabled = canReorder_Up;
                    _itemReorder_Up.Enabled = canReorder_Up;
                    _itemReorder_Down.Enabled = canReorder_Down;
                    _itemReorder_Bottom.Enabled = canReorder_Down;
                }
            }
        }

        /// <summary>
        /// Returns the first entry with the requested type whose ControlType is not None, or null
        /// when none matches.
        /// </summary>
        private ActionItem FindAction(enItemActionType actionToFind, List<ActionItem> availableOperations)
        {
            foreach (ActionItem ai in availableOperations)
            {
                if (ai.ActionType == actionToFind && ai.ControlType != enActionControlType.None)
                    return ai;
            }
            return null;
        }

        /// <summary>
        /// Updates the menu captions and text based on entries within 'appSettingsShared'
        /// </summary>
        /// <param name="appSettingsShared"></param>
        public void UpdateItemsBasedOnKeywords(AppSettingsShared appSettingsShared)
        {
            // Overwrites the resource captions with "New " plus the configured keyword, e.g. a
            // FolderKeyword of Area gives "New Area"; later Populate calls keep these captions.
            _itemNewFolder.Caption = "New " + appSettingsShared.FolderKeyword;
            _itemNewAsset.Caption = "New " + appSettingsShared.AssetKeyword;
        }
        #endregion
    }
}
