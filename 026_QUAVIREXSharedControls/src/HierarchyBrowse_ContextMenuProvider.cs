/*
 * Builds the hierarchy browser's right-click menu from the action lists produced by
 * HierarchyBrowse_ActionsProvider. The constructor creates every menu item once, wires them all to
 * one caller-supplied handler and tags each with its action type. Populate clears the popup and
 * re-adds those same instances as the first selected item's action list permits, in the order
 * clipboard, new, delete and rename, then reorder. Because the instances are reused, their Enabled
 * states and captions carry over between calls until something sets them again.
 */
using DevExpress.Utils.Menu;
using Hierarchy;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls {
    public class HierarchyBrowse_ContextMenuProvider : IContextMenuProvider {

        #region Member Variables
        ImageList _imageList;
        private DXMenuItem _itemCut;
        private DXMenuItem _itemCopy;
        private DXMenuItem _itemPaste;
        private DXMenuItem _itemDelete;
        private DXMenuItem _itemRename;
        private DXMenuItem _itemNewFolder;
        private DXMenuItem _itemNewAsset;
        private DXMenuItem _itemNewMeasLoc;
        private DXMenuItem _itemNewJob;
        private DXSubMenuItem _itemReorder;
        private DXMenuItem _itemReorder_Up;
        private DXMenuItem _itemReorder_Down;
        private DXMenuItem _itemReorder_Top;
        private DXMenuItem _itemReorder_Bottom;
        #endregion

        #region Public Methods
        #region Constructor
        public HierarchyBrowse_ContextMenuProvider(EventHandler eh) {
            // Icons are cut from one resource strip into 16x16 tiles, so each item below picks its
            // icon by its position in the strip. Changing the strip's layout shifts every icon.
            _imageList = new ImageList();
            _imageList.ColorDepth = ColorDepth.Depth24Bit;
            _imageList.ImageSize = new System.Drawing.Size(16, 16);
            _imageList.Images.AddStrip(Properties.Resources.images_contextMenu);

                // Every item shares the handler eh, so the Tag holding the action type is the only
                // per-item value that tells clicks apart.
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

            _itemNewMeasLoc = new DXMenuItem(Properties.Resources.ID_NewMeasLoc, eh);
            _itemNewMeasLoc.Image = _imageList.Images[32];
            _itemNewMeasLoc.Tag = enItemActionType.NewMeasLoc;

            _itemNewJob = new DXMenuItem(Properties.Resources.ID_NewJob, eh);
            _itemNewJob.Image = _imageList.Images[6];
            _itemNewJob.Tag = enItemActionType.NewJob;

            // The submenu's Tag is null, so it maps to no action, and BeginGroup puts a separator
            // before it. Its children are added in Top, Up, Down, Bottom order, which is the order
            // shown.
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

        /// <summary>
        /// When true, the asset browse dialog variant supplies the action list; when false, the
        /// general one does.
        /// </summary>
        public bool IsAssetBrowseDialog { get; set; }

        /// <summary>
        /// Runs synchronously despite being async, since nothing is awaited. Actions come from the
        /// first selected item only. New-item and reorder entries appear only for a single
        /// selection, while clipboard, delete and rename entries are offered for any selection
        /// size. A null or empty selection, or an empty action list, leaves the menu cleared.
        /// </summary>
        public async Task Populate(List<IItem> selItems, DXPopupMenu menu, bool acquisitionEnabled, bool amplificationEnabled, bool studioEnabled, bool modalEnabled, bool searchResultsDisplayed, bool productionCountEnabled = false) {
            ((DevExpress.Utils.Menu.DXSubMenuItem)menu).Items.Clear();
            if (selItems == null || selItems.Count == 0) return;
            List<ActionItem> supportedOperations = IsAssetBrowseDialog ? HierarchyBrowse_ActionsProvider.GetSupportedAssetBrowseDialogActions(selItems[0]) : HierarchyBrowse_ActionsProvider.GetSupportedActions(selItems[0]);
            if (supportedOperations == null || supportedOperations.Count == 0) return;
            AddClipboardItems(supportedOperations, menu, selItems);
            if (selItems.Count == 1) {
                AddNewItems(supportedOperations, menu);
            }
            AddOrganizeItems(supportedOperations, menu, selItems);
            if (selItems.Count == 1) {
                AddReorderItems(supportedOperations, menu, selItems);
            }
        }

        /// <summary>
        /// An entry is added only when the action list holds it with a control type other than
        /// None. Paste's Enabled state is recomputed from the first item each time paste is added.
        /// </summary>
        private void AddClipboardItems(List<ActionItem> operations, DXPopupMenu menu, List<IItem> items) {
            if (operations != null && FindAction(enItemActionType.Cut, operations) != null) {
                menu.Items.Add(_itemCut);
            }
            if (operations != null && FindAction(enItemActionType.Copy, operations) != null) {
                menu.Items.Add(_itemCopy);
            }
            if (operations != null && FindAction(enItemActionType.Paste, operations) != null) {
                menu.Items.Add(_itemPaste);
                _itemPaste.Enabled = HierarchyBrowse_ActionsProvider.EvaluatePasteState(items[0]);
            }
        }

        /// <summary>
        /// Delete and rename copy the Enabled flag from their matching ActionItem, so the action
        /// list can show them greyed out rather than hidden.
        /// </summary>
        private void AddOrganizeItems(List<ActionItem> operations, DXPopupMenu menu, List<IItem> items) {
            if (operations != null) {
                ActionItem actionItem = FindAction(enItemActionType.Delete,operations);
                if (actionItem != null) {
                    _itemDelete.Enabled = actionItem.Enabled;
                    menu.Items.Add(_itemDelete);
                }
            }
            if (operations != null) {
                ActionItem actionItem = FindAction(enItemActionType.RenameRequested, operations);
                if (actionItem != null) {
                    _itemRename.Enabled = actionItem.Enabled;
                    menu.Items.Add(_itemRename);
                }
            }
        }

        private void AddNewItems(List<ActionItem> operations, DXPopupMenu menu) {
            if (operations != null && FindAction(enItemActionType.NewFolder, operations) != null) {
                menu.Items.Add(_itemNewFolder);
            }
            if (operations != null && FindAction(enItemActionType.NewAsset, operations) != null) {
                menu.Items.Add(_itemNewAsset);
            }
            if (operations != null && FindAction(enItemActionType.NewMeasLoc, operations) != null) {
                menu.Items.Add(_itemNewMeasLoc);
            }
            if (operations != null && FindAction(enItemActionType.NewJob, operations) != null) {
                menu.Items.Add(_itemNewJob);
            }
        }

        /// <summary>
        /// Only non-DEFAULT HierarchyBase items get reorder handling. The submenu is added only
        /// when the action list has a Reorder entry, but the four child states are set either way.
        /// </summary>
        private void AddReorderItems(List<ActionItem> operations, DXPopupMenu menu, List<IItem> items) {
            if (items == null || items.Count == 0) return;
            IItem item = items[0];
            if (item is HierarchyBase && item.Type != enItemType.DEFAULT) {
                if (operations != null && FindAction(enItemActionType.Reorder, operations) != null) {
                    menu.Items.Add(_itemReorder);
                }
                HierarchyBase hitem = item as HierarchyBase;
                bool reorderEnableUpState = false;
                bool reorderEnableDownState = false;
                // With no parent, or with only one child, both directions stay disabled. Otherwise
                // siblings of the same type are counted, and OrderOnParent is compared against
                // that count. With 3 same-type siblings, order 0 enables only down (0 < 2), order
                // 1 enables both, and order 2 enables only up.
                if (hitem.Parent != null && hitem.Parent.GetChildren().Count > 1) {
                    int specificTypeCount = 0;
                    foreach (IItem i in hitem.Parent.Children) {
                        if (item.Type == i.Type) specificTypeCount++;
                    }
                    if (hitem.OrderOnParent > 0 && specificTypeCount > 1) {
                        reorderEnableUpState = true;
                    } else {
                        reorderEnableUpState = false;
                    }
                    if (hitem.OrderOnParent < specificTypeCount - 1 && specificTypeCount > 1) {
                        reorderEnableDownState = true;
                    } else {
                        reorderEnableDownState = false;
                    }

                }
                // Top follows the Up state and Bottom follows the Down state, so an item that can
                // move one step can also move to that end.
                _itemReorder_Top.Enabled = reorderEnableUpState;
                _itemReorder_Up.Enabled = reorderEnableUpState;
                _itemReorder_Down.Enabled = reorderEnableDownState;
                _itemReorder_Bottom.Enabled = reorderEnableDownState;
            }
        }

        #endregion
        #region Protected Methods
        /// <summary>
        /// A linear search that returns the first entry of the requested type. Entries whose
        /// ControlType is None are skipped, so both Both and ContextMenu entries count as present.
        /// Returns null when nothing matches, and callers then leave the item out.
        /// </summary>
        private ActionItem FindAction(enItemActionType actionToFind, List<ActionItem> availableOperations) {
            foreach (ActionItem i in availableOperations) {
                if (i.ActionType == actionToFind && i.ControlType != enActionControlType.None) return i;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Replaces the resource captions set in the constructor with "New " plus the keyword, so a
        /// FolderKeyword of Site gives "New Site". The change lasts across later Populate calls
        /// because the items are reused. appSettingsShared is dereferenced directly, so it must not
        /// be null.
        /// </summary>
        public void UpdateItemsBasedOnKeywords(AppSettingsShared appSettingsShared) {
            _itemNewFolder.Caption = "New " + appSettingsShared.FolderKeyword;
            _itemNewAsset.Caption = "New " + appSettingsShared.AssetKeyword;
            _itemNewMeasLoc.Caption = "New " + appSettingsShared.MeasLocKeyword;
            _itemNewJob.Caption = "New " + appSettingsShared.JobKeyword;
        }
    }
}
