/*
 * Decides which hierarchy actions a selected item offers and whether paste can be enabled, and
 * keeps the clipboard, drag-and-drop and filter buffers in static fields that every caller shares.
 * The two action methods map an item's type to a fresh list of ActionItem entries, which the
 * context menu provider turns into menu entries. The paste checks only read the buffers, so
 * content must first be stored through the buffer properties before either check can return true.
 */
using Hierarchy;
using System;
using System.Collections.Generic;

namespace QUAVIREX.Shared.Controls {
    public static class HierarchyBrowse_ActionsProvider {

        #region Member Variables
        /// <summary>
        /// Each call to either action method replaces this field with a new list and returns that
        /// list, so the field holds only the latest result.
        /// </summary>
        private static List<ActionItem> _operations;
        private static BufferContent _clipboardBuffer;
        private static BufferContent _dragDropBuffer;
        private static FilterBufferContent _filterBuffer;
        #endregion

        #region Public Methods
        /// <summary>
        /// Null and any type not tested below give an empty list. DEFAULT and COMPANY get rename,
        /// new folder and new asset. CUSTOMERCONTACT gets rename, new job and NewMeasLoc. INSTRUMOT
        /// and USER get rename only. Every entry is marked Both.
        /// </summary>
        public static List<ActionItem> GetSupportedActions(IItem selItem) {
            _operations = new List<ActionItem>();
            if (selItem == null) return _operations;
            if (selItem.Type == enItemType.DEFAULT) {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewFolder,enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewAsset, enActionControlType.Both));
            }
            else if (selItem.Type == enItemType.COMPANY) {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewFolder, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewAsset, enActionControlType.Both));
            }
            else if (selItem.Type == enItemType.CUSTOMERCONTACT) {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewJob, enActionControlType.Both));
                _operations.Add(new ActionItem(enItemActionType.NewMeasLoc, enActionControlType.Both));
            }
            else if (selItem.Type == enItemType.INSTRUMOT) {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.Both));
            }
            else if (selItem.Type == enItemType.USER) {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.Both));
            }
            return _operations;
        }

        /// <summary>
        /// Used for the asset browse dialog. Entries are marked ContextMenu, and COMPANY also gets
        /// Delete, listed first. CUSTOMERCONTACT gets rename only, and every other type, including
        /// INSTRUMOT and USER, gets an empty list.
        /// </summary>
        public static List<ActionItem> GetSupportedAssetBrowseDialogActions(IItem selItem) {
            _operations = new List<ActionItem>();
            if (selItem == null) return _operations;
            if (selItem.Type == enItemType.DEFAULT) {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.NewFolder, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.NewAsset, enActionControlType.ContextMenu));
            }
            else if (selItem.Type == enItemType.COMPANY) {
                _operations.Add(new ActionItem(enItemActionType.Delete, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.NewFolder, enActionControlType.ContextMenu));
                _operations.Add(new ActionItem(enItemActionType.NewAsset, enActionControlType.ContextMenu));
            }
            else if (selItem.Type == enItemType.CUSTOMERCONTACT) {
                _operations.Add(new ActionItem(enItemActionType.RenameRequested, enActionControlType.ContextMenu));
            }
            return _operations;
        }

        /// <summary>
        /// Plain static storage with no checks. A non-null value here is what lets
        /// EvaluatePasteState return true.
        /// </summary>
        public static BufferContent ClipboardBuffer { 
            get => _clipboardBuffer; 
            set => _clipboardBuffer = value; 
        }
        public static BufferContent DragDropBuffer {
            get => _dragDropBuffer;
            set => _dragDropBuffer = value;
        }

        /// <summary>
        /// Returns true only when the clipboard buffer is set and the target is a COMPANY or
        /// DEFAULT item. A CUSTOMERCONTACT target passes the parent check below but is never
        /// switched to true, so a filled buffer and a CUSTOMERCONTACT target give false.
        /// </summary>
        public static bool EvaluatePasteState(IItem currentItem) {
            bool pasteState = false;
            if (currentItem == null) return pasteState;
            if (_clipboardBuffer != null) {
                bool validParentForPaste = true;
                if (currentItem.Type != enItemType.CUSTOMERCONTACT
                    && currentItem.Type != enItemType.COMPANY
                    && currentItem.Type != enItemType.DEFAULT) {
                    validParentForPaste = false;
                }

                if (validParentForPaste) {
                    if (currentItem.Type == enItemType.COMPANY
                    || currentItem.Type == enItemType.DEFAULT) {
                        pasteState = true;
                    }
                }
            }
            return pasteState;
        }

        /// <summary>
        /// Kept apart from ClipboardBuffer. EvaluateFilterPasteState reads only this buffer.
        /// </summary>
        public static FilterBufferContent FilterCopyBuffer {
            get => _filterBuffer;
            set => _filterBuffer = value;
        }

        /// <summary>
        /// Returns true when the filter buffer holds a filter, except for the filter's own source
        /// item.
        /// </summary>
        public static bool EvaluateFilterPasteState(IItem currentItem) {
            bool pasteState = false;
            if (currentItem == null) return false;
            if (_filterBuffer != null) {
                // Items are compared by Id, not by reference. SourceItem is read without a null
                // check, so any buffer stored here must carry a source item.
                if (currentItem.Id == _filterBuffer.SourceItem.Id) return false;
                pasteState = true;
            }
            return pasteState;
        }

        #endregion
    }

}
