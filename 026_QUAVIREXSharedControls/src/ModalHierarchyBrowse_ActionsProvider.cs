/*
 * Decides, from the type of the selected hierarchy item, which actions a browser may offer, and
 * holds the shared buffers and paste rules used alongside those lists. Each call builds one of two
 * static lists: the general list marks every action for both control types, while the asset-browse
 * dialog list marks them for the context menu only and adds Delete for folders. All state lives in
 * static fields, so every caller in the process shares the same clipboard, drag-drop and filter
 * buffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Provides the actions that can be invoked based on an item's position in the hierarchy
    /// </summary>
    public static class ModalHierarchyBrowse_ActionsProvider
    {
        #region Member Variables

        /// <summary>
        /// Replaced with a new list on each call to either getter; the caller gets that list, and
        /// the field then refers to the most recent result.
        /// </summary>
        private static List<ActionItem> _operations;
        private static BufferContent _clipboardBuffer = null;
        private static BufferContent _dragDropBuffer = null;
        private static FilterBufferContent _filterBuffer = null;
        #endregion

        #region Static Methods

        /// <summary>
        /// Gets a list of actions supported for the selected item.
        /// </summary>
        /// <param name="selItem"></param>
        /// <returns></returns>
        public static List<ActionItem> GetSupportedActions(Hierarchy.IItem selItem)
        {
            // A null selection yields an empty list rather than null; types without a branch below
            // also get an empty list.
            _operations = new List<ActionItem>();

            if (selItem == null)
                return _operations;

            // Workspace
            if (selItem.Type == Hierarchy.enItemType.Workspace)
            {
                // Workspace and folder offer the same three actions; an asset offers rename and a
                // new modal node instead, and a 3D view offers rename only.
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewFolder, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewAsset, enActionControlType.Both));
            }
            // Folder
            else if (selItem.Type == Hierarchy.enItemType.Folder)
            {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewFolder, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewAsset, enActionControlType.Both));
            }
            // Asset
            else if (selItem.Type == Hierarchy.enItemType.Asset)
            {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewModalNode, enActionControlType.Both));
            }
            // ThreeDView
            else if (selItem.Type == Hierarchy.enItemType.ThreeDView)
            {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.Both));
            }

            return _operations;
        }

        public static List<ActionItem> GetSupportedAssetBrowseDialogActions(Hierarchy.IItem selItem)
        {
            // Same shape as GetSupportedActions, but every entry is ContextMenu only, folders also
            // get Delete, and 3D views get nothing.
            _operations = new List<ActionItem>();

            if (selItem == null)
                return _operations;

            // Workspace
            if (selItem.Type == Hierarchy.enItemType.Workspace)
            {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.NewFolder, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.NewAsset, enActionControlType.ContextMenu));
            }
            // Folder
            else if (selItem.Type == Hierarchy.enItemType.Folder)
            {
                _operations.Add(new ActionItem(enItemActionType.Delete, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.NewFolder, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.NewAsset, enActionControlType.ContextMenu));
            }
            // Asset
            else if (selItem.Type == Hierarchy.enItemType.Asset)
            {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.ContextMenu));
            }
            return _operations;
        }

        #endregion

        #region Copy/Cut/Paste

        /// <summary>
        /// Maintains the clipboard buffer for this application
        /// </summary>
        public static BufferContent ClipboardBuffer
        {
            get { return _clipboardBuffer; }
            set { _clipboardBuffer = value; }
        }

        public static BufferContent DragDropBuffer
        {
            get { return _dragDropBuffer; }
            set { _dragDropBuffer = value; }
        }

        /// <summary>
        /// Paste is enabled only when the clipboard buffer holds something and the target is a
        /// folder or workspace. An asset passes the type check but is never enabled, and any other
        /// type fails the check; e.g. a folder with a non-null buffer gives true, while an asset
        /// gives false. The buffer's contents are not inspected.
        /// </summary>
        public static bool EvaluatePasteState(Hierarchy.IItem currentItem)
        {
            bool enablePaste = false;

            if (currentItem == null)
                return enablePaste;

            if (_clipboardBuffer != null)
            {
                bool typeCheck = true;
                // Paste not allowed onto these types
                if (currentItem.Type != Hierarchy.enItemType.Asset &&
                    currentItem.Type != Hierarchy.enItemType.Folder &&
                    currentItem.Type != Hierarchy.enItemType.Workspace)
                {
                    typeCheck = false;
                }

                if (typeCheck)
                {
                    // Folders and Workspace can only take folders
                    if (currentItem.Type == Hierarchy.enItemType.Folder ||
                        currentItem.Type == Hierarchy.enItemType.Workspace)
                    {
                        enablePaste = true;
                    }
                }
            }

            return enablePaste;
        }

        #endregion

        #region Filter Copy / Filter Paste

        /// <summary>
        /// Maintains the filter copy buffer for this application
        /// </summary>
        public static FilterBufferContent FilterCopyBuffer
        {
            get { return _filterBuffer; }
            set { _filterBuffer = value; }
        }

        public static bool EvaluateFilterPasteState(Hierarchy.IItem currentItem)
        {
            bool enablePaste = false;

            if (currentItem == null)
                return false;

            // Filter paste needs a copied filter and a target other than its source item, compared
            // by Id; e.g. after copying from item 5, pasting on item 5 gives false and on item 7
            // gives true.
            if (_filterBuffer != null)
            {
                // Prevent sync'ing on the asset that was copied from
                if (currentItem.Id == _filterBuffer.SourceItem.Id)
                    return false;

                enablePaste = true;

            }

            return enablePaste;
        }

        #endregion
    }
}
