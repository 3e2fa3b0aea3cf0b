/*
 * Shows a flat list of IItem objects as rows in a DevExpress grid and reports what the user
 * selects, double-clicks, drags, renames or requests from the keyboard and context menu. Populate
 * rebuilds a DataTable of name, description, formatted size, icon index and a hidden Id. Each
 * handler maps a row back to its item by matching that Id against _listIItems. Selection is
 * collected into _selectedItems, and the owner is told only when the set changes. The cell editor
 * opens only when _showEditorEnabled is set (F2, SelectItem or the click-to-edit timer), and every
 * edit must pass EvaluateChange before it is written to the item.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using System.Drawing;
using System.Data;
using DevExpress.XtraEditors.Repository;
using Hierarchy;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using DevExpress.XtraGrid.Editors;
using DevExpress.XtraGrid.Views.Grid; 
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraEditors;
using System.IO;
using QUAVIREX.Licensing;

namespace QUAVIREX.Shared.Controls
{
  public class DataGridDisplay : UserControl
  {
    /// <summary>
    /// Hosts gridView as its main view; both are created in InitializeComponent before the
    /// constructor wires any events.
    /// </summary>
    GridControl grid;
    /// <summary>
    /// Rebuilt on every Populate; its single table is the grid's data source, and SelectItem walks
    /// its rows by data index.
    /// </summary>
    System.Data.DataSet _ds = null;
    GridView gridView = null;
    /// <summary>
    /// Row under the last non-right mouse press. gridView_Click announces a selection only when
    /// this is a data row (handle 0 or more), so clicks on headers or empty space do nothing.
    /// </summary>
    int _currentRowHandle = -1;
    /// <summary>
    /// Editor text captured when the editor opens; Escape puts it back unless it was empty.
    /// </summary>
    string _beforeEdit = string.Empty;

    ImageList _images_hierarchy_16 = null;
    /// <summary>
    /// The list last passed to Populate, including items that Populate leaves out of the table.
    /// Every row-to-item lookup searches it by Id.
    /// </summary>
    List<IItem> _listIItems = null;
    /// <summary>
    /// Items behind the selected rows, rebuilt by AnnouceSelection. Dragging, the context menu,
    /// ShowingEditor and the Enter key all read it.
    /// </summary>
    List<IItem> _selectedItems = null;
    RepositoryItemImageComboBox _imageCombo = null;

    MultipleItemsSelectedDelegate _misd;
    MiddlePaneDoubleClickDelegate _mpdcd;
    IContextMenuProvider _cmp;
    ActionRequestedDelegate _ard;

    /// <summary>
    /// Focused row handle recorded when a selection is announced, on double-click and in
    /// SelectItem. ShowingEditor allows editing only while focus is still on this row. It is reset
    /// to -1 by ClearSelection and after sorting, so a row must be selected again before it can be
    /// edited.
    /// </summary>
    int _lastSelectedRow = -1;

    /// <summary>
    /// Hit info of a left press on a data row. MouseMove starts a drag from it; it is cleared on
    /// every press and after a drag starts.
    /// </summary>
    GridHitInfo _downHitInfo = null;

    MotionAmplificationLicenseManager _licenseManager = null;

    /// <summary>
    /// Delays click-to-edit. A single click on the already focused, singly selected row starts it.
    /// If no double click arrives within the system double-click time, Tick opens the editor.
    /// </summary>
    Timer _doubleClickTimer;

    /// <summary>
    /// Gate checked last in gridView_ShowingEditor; without it every editor request is cancelled.
    /// </summary>
    bool _showEditorEnabled = false;
    /// <summary>
    /// Re-entrancy guard. It is true while AnnouceSelection runs and while Populate swaps the data
    /// source, so the SelectionChanged events those steps raise are ignored.
    /// </summary>
    bool _processingSelection = false;

    bool _editorShown = false;

    /// <summary>
    /// Set around writes that restore a rejected value, so gridView_CellValueChanged does not
    /// validate the restored value again.
    /// </summary>
    bool _ignoreChange = false;

    /// <summary>
    /// Column widths are set only on the first Populate, so widths the user changes later survive
    /// repopulating.
    /// </summary>
    bool _initialLoad = true;

    /// <summary>
    /// Passed on to the context menu provider.
    /// </summary>
    bool _searchResultsDisplayed = false;

    private const string QUAVIREX_EXT = ".quavirex";

    /// <summary>
    /// Binary units. The KB, MB and GB strings are used both to format sizes and to parse them back
    /// for sorting, so both sides must agree.
    /// </summary>
    private const int BYTES_PER_KB = 1024;
    private const string STR_KB = "KB";
    private const string STR_MB = "MB";
    private const string STR_GB = "GB";

    /// <summary>
    /// The active TextEdit, whose KeyDown is hooked from ShownEditor until HiddenEditor.
    /// </summary>
    TextEdit _currentTextEdit = null;

    /// <summary>
    /// Decides whether OtherCamera items get rows. It is read only in Populate, so a change shows
    /// on the next Populate.
    /// </summary>
    bool _modalEnabled = false;

    private System.ComponentModel.IContainer components = null;

    public DataGridDisplay(MultipleItemsSelectedDelegate misd, MiddlePaneDoubleClickDelegate mpdcd, ActionRequestedDelegate ard, ImageList images_hierarchy_16, IContextMenuProvider cmp,
      MotionAmplificationLicenseManager licenseManager, bool allowEdit, bool touchUIMode = false)
    {
      InitializeComponent();

      // WindowsFormsSettings and AppearanceObject.DefaultFont are static DevExpress settings, so
      // this choice affects every DevExpress control in the process, not just this grid.
      if (touchUIMode)
      {
        DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
        DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
        DevExpress.Utils.AppearanceObject.DefaultFont = new System.Drawing.Font("Segoe UI", 10);
      }
      else
      {
        DevExpress.Utils.AppearanceObject.DefaultFont = new System.Drawing.Font("Segoe UI", 8);
      }

      _images_hierarchy_16 = images_hierarchy_16;
      _cmp = cmp;
      _licenseManager = licenseManager;

      _listIItems = new List<IItem>();
      _selectedItems = new List<IItem>();

      _misd = misd;
      _mpdcd = mpdcd;
      _ard = ard;

      // Drops are allowed at the control level, but Grid_DragOver sets the effect to None. The
      // grid therefore refuses drops and works only as a drag source.
      grid.AllowDrop = true;
      grid.DragOver += new DragEventHandler(Grid_DragOver);

      gridView.OptionsBehavior.Editable = allowEdit;
      gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(gridView_ShowingEditor);
      gridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(gridView_CellValueChanged);

      gridView.MouseDown += new MouseEventHandler(GridView_MouseDown);
      gridView.MouseMove += new MouseEventHandler(GridView_MouseMove);

      gridView.Columns.View.EndSorting += new EventHandler(View_EndSorting);

      gridView.OptionsSelection.MultiSelect = true;
      gridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;

      gridView.OptionsCustomization.AllowFilter = false;
      gridView.OptionsMenu.ShowAutoFilterRowItem = false;

      gridView.Appearance.Row.Font = new System.Drawing.Font("Segoe UI", 10);

      gridView.ShownEditor += new EventHandler(GridView_ShownEditor);
      gridView.HiddenEditor += new EventHandler(GridView_HiddenEditor);

      _doubleClickTimer = new Timer();
      // Matching the system double-click time means the editor opens only once a double click can
      // no longer follow the first click.
      _doubleClickTimer.Interval = SystemInformation.DoubleClickTime;
      _doubleClickTimer.Tick += new EventHandler(DoubleClickTimer_Tick);

      // Must run after _images_hierarchy_16 is stored, because SetupGrid builds the icon editor
      // from it.
      SetupGrid();
      _processingSelection = false;

      _initialLoad = true;
    }

    private void GridView_MouseDown(object sender, MouseEventArgs e)
    {
      GridView view = sender as GridView;
      _downHitInfo = null;
      // Right presses return before _currentRowHandle is updated, so the row recorded by the last
      // left press stays in effect.
      GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));
      if (e.Button == MouseButtons.Right)
        return;

      if (e.Button == MouseButtons.Left && hitInfo.RowHandle >= 0)
        _downHitInfo = hitInfo;

      _currentRowHandle = hitInfo.RowHandle;
    }

    /// <summary>
    /// Starts a drag once the pointer leaves a DragSize rectangle centred on the press point. For
    /// example, with a 4x4 drag size and a press at (100,50), the rectangle covers x 98 to 101, so
    /// moving to (102,50) starts the drag.
    /// </summary>
    private void GridView_MouseMove(object sender, MouseEventArgs e)
    {
      GridView view = sender as GridView;
      if (e.Button == MouseButtons.Left && _downHitInfo != null)
      {
        Size dragSize = SystemInformation.DragSize;
        Rectangle dragRect = new Rectangle(new Point(_downHitInfo.HitPoint.X - dragSize.Width / 2,
        _downHitInfo.HitPoint.Y - dragSize.Height / 2), dragSize);

        if (!dragRect.Contains(new Point(e.X, e.Y)))
        {
          DragDropEffects dragDropEffect;

          // Ctrl requests Copy, except when the first selected item is a FileLink, which gets
          // None. Without Ctrl the drag is a Move.
          if ((ModifierKeys & Keys.Control) == Keys.Control)
          {
            if (_selectedItems[0].Type != enItemType.FileLink)
            {
              dragDropEffect = DragDropEffects.Copy;
            }
            else
            {
              dragDropEffect = DragDropEffects.None;
            }
          }
          else
          {
            dragDropEffect = DragDropEffects.Move;
          }

          // The drop target receives a separate list, so later changes to _selectedItems do not
          // alter the dragged set.
          List<IItem> lstItems = new List<IItem>();
          lstItems.AddRange(_selectedItems);

          view.GridControl.DoDragDrop(new DragDropInfo(lstItems), dragDropEffect);

          _downHitInfo = null;
          // The press is consumed once the drag starts, and the mouse move is marked handled for
          // the grid.
          DevExpress.Utils.DXMouseEventArgs.GetMouseArgs(e).Handled = true;
        }
      }
    }

    private void Grid_DragOver(object sender, DragEventArgs e)
    {
      e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// Finds the edited row's item by its Id and passes the row's current Name and Description to
    /// EvaluateChange. ItemArray follows the order in which Populate adds columns: Name,
    /// Description, Size, Type, Id.
    /// </summary>
    private void gridView_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
    {
      if (_ignoreChange)
        return;

      IItem selItem = null;

      DataRowView drv = gridView.GetRow(e.RowHandle) as DataRowView;
      object[] itemArray = drv.Row.ItemArray;

      foreach (IItem item in _listIItems)
      {
        Guid itemId = (Guid)itemArray[(int)enDisplayColumnIndex.Id];
        if (item.Id == itemId)
          selItem = item;
      }

      if (selItem != null)
      {
        string name = (string)itemArray[(int)enDisplayColumnIndex.Name];
        string description = (string)itemArray[(int)enDisplayColumnIndex.Description];

        EvaluateChange(e.Column, e.RowHandle, selItem, name, description);
      }
    }

    /// <summary>
    /// Validates an edit and applies it to the item. On rejection it writes a value back to the
    /// cell and returns false. On success it stores the value in the item, raises RenameCompleted
    /// and returns true. The name is trimmed first, so a name of only spaces counts as empty. The
    /// empty check also runs when only Description changed, because the row's name is always passed
    /// in.
    /// </summary>
    private bool EvaluateChange(GridColumn column, int rowHandle, IItem selItem, string name, string description)
    {
      name = name.Trim();
      if (string.IsNullOrEmpty(name))
      {
        MessageBox.Show("Name cannot be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        _ignoreChange = true;
        gridView.SetRowCellValue(rowHandle, column, selItem.Name);
        _ignoreChange = false;
        return false;
      }

      if (column == gridView.Columns["Name"])
      {
        foreach (IItem itexist in _listIItems)
        {
          // Duplicate names are compared without case, and only against items of the same type.
          // For Recording items the existing LinkPath is compared rather than the Name. For
          // example, renaming a shape to "shape a" fails if another item of that type is named
          // "Shape A".
          string currentItem = itexist is Recording ? ((Recording)itexist).LinkPath : itexist.Name;
          if (itexist.Id != selItem.Id &&
            itexist.Type == selItem.Type && // Enough to check name only within same type. Also, precludes needing to redefine equals and hashcode in base class
            currentItem.ToUpper() == name.ToUpper())
          {
            MessageBox.Show("Item with specified name already exists.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            _ignoreChange = true;
            gridView.SetRowCellValue(rowHandle, column, selItem.Name);
            _ignoreChange = false;
            return false;
          }
        }

        // Only recordings and file links must form valid file names.
        if (selItem.Type == enItemType.Recording || selItem.Type == enItemType.FileLink)
        {
          string strName = name;

          if (selItem.Type == enItemType.Recording)
          {
            // The extension check ignores case, so "Run1.QUAVIREX" passes.
            if (!strName.EndsWith(QUAVIREX_EXT, StringComparison.OrdinalIgnoreCase))
            {
              MessageBox.Show($"QUAVIREX Recording must end in \"{QUAVIREX_EXT}\".", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
              gridView.SetRowCellValue(rowHandle, column, selItem.Name);
              return false;
            }
            // Verify no blank space at end
            string file = Path.GetFileNameWithoutExtension(strName);
            // Trailing spaces are checked on the name without its extension, so "Run 1 .quavirex"
            // is caught.
            if (file.EndsWith(" "))
            {
              MessageBox.Show($"Recording names cannot end with a blank space.  Blank space(s) will be removed.", "Rename Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
              // Only trailing spaces before the extension are removed. For example, "Run 1
              // .quavirex" is written back as "Run 1.quavirex".
              string fileFixed = file.TrimEnd(new char[] { ' ' });
              // The write is not wrapped in _ignoreChange, so it raises CellValueChanged again.
              // The trimmed name then goes through EvaluateChange and is stored if it passes.
              gridView.SetRowCellValue(rowHandle, column, fileFixed + QUAVIREX_EXT);
              return false;
            }
            // Verify only one instance of QUAVIREX extension
            if (strName.EndsWith(".quavirex.quavirex", StringComparison.OrdinalIgnoreCase))
            {
              string corrStr = strName.Substring(0, strName.Length - 4);
              gridView.SetRowCellValue(rowHandle, column, corrStr);
              return false;
            }
          }

          // Rejects any character in Path.GetInvalidFileNameChars, such as '?' or '|'.
          if (strName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
          {
            MessageBox.Show($"Specified name contains one or more characters that are invalid for files.",
              "Rename Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            gridView.SetRowCellValue(rowHandle, column, selItem.Name);
            return false;
          }
        }

        // The name is stored only after every check passes, and it is stored trimmed.
        selItem.Name = name;
      }
      else if (column == gridView.Columns["Description"])
      {
        selItem.Description = description;
      }

      if (_ard != null)
      {
        // Raised for both Name and Description changes, with a null item argument.
        _ard(enItemActionType.RenameCompleted, null, enActionState.None);
      }

      return true;
    }

    private void SetupGrid()
    {
      // Adds one combo item per image, with value i and image index i. The Type column's integer,
      // which is the item's ImageIndex, therefore shows the image at that position; ImageIndex 3
      // shows the fourth image.
      _imageCombo = grid.RepositoryItems.Add("ImageComboBoxEdit") as RepositoryItemImageComboBox;
      DevExpress.Utils.ImageCollection imageCollection = new DevExpress.Utils.ImageCollection();
      for (int i = 0; i < _images_hierarchy_16.Images.Count; i++)
      {
        imageCollection.AddImage(_images_hierarchy_16.Images[i]);
        _imageCombo.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("desc", i, i));
      }
      _imageCombo.SmallImages = imageCollection;
      _imageCombo.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;

      gridView.Click += new EventHandler(gridView_Click);
      gridView.DoubleClick += new EventHandler(gridView_DoubleClick);
      gridView.SelectionChanged += GridView_SelectionChanged;
    }

    /// <summary>
    /// Replaces the item list and rebuilds the table on every call, then resets the selection
    /// without notifying the owner.
    /// </summary>
    public void Populate(List<IItem> listItems, bool searchResultsDisplayed)
    {
      _listIItems = listItems;
      _searchResultsDisplayed = searchResultsDisplayed;
      DataTable dt = new DataTable();

      dt.Columns.Add(new DataColumn("Name", typeof(string)));
      dt.Columns.Add(new DataColumn("Description", typeof(string)));
      dt.Columns.Add(new DataColumn("Size", typeof(string)));
      dt.Columns.Add(new DataColumn("Type", typeof(int)));
      dt.Columns.Add(new DataColumn("Id", typeof(Guid)));

      foreach (IItem item in _listIItems)
      {
        // Extra1 and Extra2 items never get rows, and OtherCamera items get rows only when modal
        // display is on. Skipped items stay in _listIItems, so Id lookups still find them.
        if (item.Type == enItemType.Extra1 || item.Type == enItemType.Extra2)
        {
          continue;
        }
        if (!_modalEnabled && item.Type == enItemType.OtherCamera)
        {
          continue;
        }

        string itemSize = FormatItemSize(item.SizeOnDisk);

        // The Type column holds the item's image index, not its item type, so the image combo can
        // draw the icon.
        dt.Rows.Add(new object[] { item.Name, item.Description, itemSize, item.ImageIndex, item.Id });
      }

      _ds = new System.Data.DataSet();
      _ds.Tables.Add(dt);

      // Setting the data source and clearing the selection raise SelectionChanged; the guard keeps
      // those events from reaching AnnouceSelection and the owner.
      _processingSelection = true;
      grid.DataSource = _ds.Tables[0];

      GridColumn typeWithImageCol = gridView.Columns["Type"];

      typeWithImageCol.ColumnEdit = _imageCombo;
      typeWithImageCol.Caption = " ";
      typeWithImageCol.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowOnlyInEditor;
      typeWithImageCol.OptionsColumn.FixedWidth = true;
      gridView.Columns["Type"].VisibleIndex = 0;

      // Size holds display strings, and a text sort would put "900 KB" after "2 MB".
      // GridView_CustomColumnSort compares their byte values instead.
      gridView.Columns["Size"].SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
      gridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(GridView_CustomColumnSort);

      if (_initialLoad)
      {
        gridView.Columns["Type"].Width = 35;
        gridView.Columns["Size"].Width = 40;

        _initialLoad = false;
      }

      // The Id column stays in the table for row-to-item lookups but is hidden from view.
      gridView.Columns["Id"].Visible = false;

      ClearSelection();
      _processingSelection = false;
    }

    /// <summary>
    /// Focuses row 0 but hides the focus appearance, so nothing looks selected. It resets
    /// _lastSelectedRow so editing stays blocked, and it empties _selectedItems.
    /// </summary>
    private void ClearSelection()
    {
      gridView.FocusedRowHandle = 0;
      gridView.ClearSelection();
      ShowFocusedRow(false);
      _lastSelectedRow = -1;
      _selectedItems.Clear();
    }

    /// <summary>
    /// The row indicator column is always hidden; only the focused row and cell appearance follows
    /// the argument.
    /// </summary>
    private void ShowFocusedRow(bool show)
    {
      gridView.OptionsView.ShowIndicator = false;

      gridView.OptionsSelection.EnableAppearanceFocusedCell = show;
      gridView.OptionsSelection.EnableAppearanceFocusedRow = show;
      gridView.OptionsSelection.EnableAppearanceHideSelection = show;
      if (show)
      {
        gridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
      }
      else
      {
        gridView.FocusRectStyle = DrawFocusRectStyle.None;
      }
    }

    private void gridView_Click(object sender, EventArgs e)
    {
      if (_currentRowHandle >= 0)
      {
        AnnouceSelection();
      }
    }

    private void GridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
    {
      AnnouceSelection();
    }

    void GridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
      //Ignore multiple calls to this method while we're in the middle of processing a selection.
      //Without this code in place we end up with a stack overflow

      if (_processingSelection)
        return;

      AnnouceSelection();
    }

    /// <summary>
    /// Rebuilds _selectedItems from the grid and calls _misd only when the set of Ids changed.
    /// Every early return clears the guard first. Order does not matter: going from {A,B} to {B,A}
    /// makes no call, while going from {A,B} to {A,C} does.
    /// </summary>
    private void AnnouceSelection()
    {
      _processingSelection = true;

      if (gridView.FocusedRowHandle < 0)
      {
        _processingSelection = false;
        return;
      }

      List<IItem> lastSelectedItems = new List<IItem>(_selectedItems);
      _selectedItems.Clear();

      // A plain click, without Ctrl or Shift, collapses the selection to the focused row. The
      // SelectionChanged events this raises are absorbed by the guard.
      if ((ModifierKeys & Keys.Control) != Keys.Control && (ModifierKeys & Keys.Shift) != Keys.Shift)
      {
        int rowHandle = gridView.FocusedRowHandle;
        gridView.ClearSelection();
        gridView.SelectRow(rowHandle);
      }

      if (gridView.RowCount <= 0)
      {
        _processingSelection = false;
        return;
      }

      ShowFocusedRow(true);

      // When no selection delegate is set, this returns before _selectedItems is refilled.
      if (_misd == null)
      {
        _processingSelection = false;
        return;
      }

      _lastSelectedRow = gridView.FocusedRowHandle;

      int[] selectedRows = gridView.GetSelectedRows();
      for (int i = 0; i < selectedRows.Length; i++)
      {
        DataRowView drv = gridView.GetRow(selectedRows[i]) as DataRowView;
        object[] itemArray = drv.Row.ItemArray;

        foreach (IItem item in _listIItems)
        {
          if (item.Id == (Guid)itemArray[(int)enDisplayColumnIndex.Id])
            _selectedItems.Add(item);
        }
      }

      // The sets match when their counts are equal and every previous Id is found in the new list.
      bool arraysEqual = true;
      if (lastSelectedItems.Count == _selectedItems.Count)
      {
        foreach (IItem item1 in lastSelectedItems)
        {
          bool found = false;
          foreach (IItem item2 in _selectedItems)
          {
            if (item1.Id.CompareTo(item2.Id) == 0)
            {
              found = true;
              break;
            }
          }

          if (!found)
          {
            arraysEqual = false;
            break;
          }
        }
      }
      else
      {
        arraysEqual = false;
      }

      if (!arraysEqual)
        _misd(_selectedItems);

      _processingSelection = false;
    }

    private void gridView_DoubleClick(object sender, EventArgs e)
    {
      // Stopping the timer keeps a pending click-to-edit from opening the editor after a double
      // click.
      _doubleClickTimer.Stop(); // Middle-pane double clicking takes precedence over grid cell editing

      DevExpress.Utils.DXMouseEventArgs ea = e as DevExpress.Utils.DXMouseEventArgs;
      GridView view = sender as GridView;
      GridHitInfo info = view.CalcHitInfo(new Point(ea.X, ea.Y));
      // Only double clicks on a data cell count; headers and empty areas are ignored.
      if (info.HitTest != GridHitTest.RowCell)
        return;

      _selectedItems.Clear();
      ShowFocusedRow(true);
      if (_mpdcd == null)
        return;

      // Uses the focused row rather than the hit row, then makes its item the only entry in
      // _selectedItems before calling the middle-pane delegate.
      int row = gridView.FocusedRowHandle;
      _lastSelectedRow = row;
      DataRowView drv = gridView.GetRow(row) as DataRowView;
      Guid id = (Guid)drv.Row.ItemArray[(int)enDisplayColumnIndex.Id];

      foreach (IItem item in _listIItems)
      {
        if (item.Id.Equals(id))
        {
          _selectedItems.Add(item);
          _mpdcd(item);
          break;
        }
      }
    }

    /// <summary>
    /// Cancels the editor unless every rule holds, checked in this order. The focused row must be
    /// the last announced row, with at most one item selected. Separators are never edited.
    /// Recordings and file links can be edited only while their file exists. Consolidations and
    /// deflection shapes allow only Name or Description, and modal identifications only
    /// Description. The Type and Size columns are never edited. Finally, _showEditorEnabled must be
    /// set.
    /// </summary>
    private void gridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
    {
      int row = gridView.FocusedRowHandle;
      if (_lastSelectedRow != row)
      {
        e.Cancel = true;
        return;
      }

      if (_selectedItems != null && _selectedItems.Count > 1)
      {
        e.Cancel = true;
        return;
      }

      if (_selectedItems.Count > 0)
      {
        switch (_selectedItems[0].Type)
        {
          case enItemType.Separator:
            e.Cancel = true;
            return;
          case enItemType.Recording:
            if (!(_selectedItems[0] as Recording).FileExists)
            {
              e.Cancel = true;
              return;
            }
            break;
          case enItemType.FileLink:
            if (!(_selectedItems[0] as FileLink).FileExists)
            {
              e.Cancel = true;
              return;
            }
            break;
          case enItemType.MtnMagConsolidation:
          case enItemType.PhaseMagConsolidation:
          case enItemType.DeflectionShape:
            if (gridView.FocusedColumn != gridView.Columns["Description"] && gridView.FocusedColumn != gridView.Columns["Name"])
            {
              e.Cancel = true;
              return;
            }
            break;
          case enItemType.ModalIdentification:
            if (gridView.FocusedColumn != gridView.Columns["Description"])
            {
              e.Cancel = true;
              return;
            }
            break;
        }
      }

      DevExpress.XtraGrid.Columns.GridColumn column = gridView.FocusedColumn;
      if (column == gridView.Columns["Type"])
      {
        e.Cancel = true;
        return;
      }

      if (column == gridView.Columns["Size"])
      {
        e.Cancel = true;
        return;
      }

      if (!_showEditorEnabled)
      {
        e.Cancel = true;
        return;
      }
      else
      {
        // An allowed editor stops the timer so it cannot request the editor again.
        if (_showEditorEnabled)
          _doubleClickTimer.Stop();
      }
    }

    /// <summary>
    /// Selects the row whose Id matches selItem and replaces selItem with the matching instance
    /// from _listIItems. If no row matches, for example an item Populate skipped, nothing changes.
    /// </summary>
    public void SelectItem(ref IItem selItem, bool showEditor)
    {
      for (int i = 0; i < _ds.Tables[0].Rows.Count; i++)
      {
        object[] itemArray = _ds.Tables[0].Rows[i].ItemArray;
        int type = (int)itemArray[(int)enDisplayColumnIndex.Type];

        Guid itemId = (Guid)itemArray[(int)enDisplayColumnIndex.Id];
        if (itemId.Equals(selItem.Id))
        {
          selItem = _listIItems.Find(x => x.Id.Equals(itemId));

          // Converts the table row index into a row handle, which can differ from the index once
          // the view is sorted.
          int rowHandle = gridView.GetRowHandle(i);
          gridView.Focus();

          ShowFocusedRow(true);

          gridView.ClearSelection();
          gridView.FocusedRowHandle = rowHandle;
          gridView.SelectRow(rowHandle);
          // Recording the row lets gridView_ShowingEditor's same-row check pass for the editor
          // opened below.
          _lastSelectedRow = rowHandle;

          gridView.FocusedColumn = gridView.Columns[(int)enDisplayColumnIndex.Name];

          _selectedItems.Clear();
          _selectedItems.Add(selItem);

          if (showEditor)
          {
            // The flag is raised only around this call, so later editor requests from the grid are
            // still cancelled.
            _showEditorEnabled = true;
            gridView.ShowEditor();
            _showEditorEnabled = false;
          }

          break;
        }
      }
    }

    /// <summary>
    /// Keys are ignored while a cell editor is open, so typing does not trigger item actions.
    /// Delete and Ctrl+C, X and V send their action with a null item.
    /// </summary>
    private void grid_KeyDown(object sender, KeyEventArgs e)
    {
      if (gridView.IsEditing)
      {
        return;
      }
      if (e.KeyCode.Equals(Keys.Delete))
      {
        if (_ard != null)
          _ard(enItemActionType.Delete, null, enActionState.None);
      }
      else if (e.KeyCode == Keys.C && (ModifierKeys & Keys.Control) == Keys.Control)
      {
        if (_ard != null)
          _ard(enItemActionType.Copy, null, enActionState.None);
      }
      else if (e.KeyCode == Keys.X && (ModifierKeys & Keys.Control) == Keys.Control)
      {
        if (_ard != null)
          _ard(enItemActionType.Cut, null, enActionState.None);
      }
      else if (e.KeyCode == Keys.V && (ModifierKeys & Keys.Control) == Keys.Control)
      {
        if (_ard != null)
          _ard(enItemActionType.Paste, null, enActionState.None);
      }
      else if (e.KeyCode == Keys.F2)
      {
        RenameCurrentItem();
      }
      else if (e.KeyCode == Keys.Enter && _selectedItems != null && _selectedItems.Count == 1)
      {
        if (_selectedItems[0].Type == enItemType.Recording)
        {
          if (_ard != null)
            _ard(enItemActionType.Analyze, null, enActionState.None);
        }
        else if (_selectedItems[0].Type == enItemType.FileLink)
        {
          if (_ard != null)
            _ard(enItemActionType.OpenOther, null, enActionState.None);
        }
      }
    }

    /// <summary>
    /// Setting the flag lets ShowingEditor reach its final check, but its row, selection-count and
    /// type rules still apply.
    /// </summary>
    public void RenameCurrentItem()
    {
      _showEditorEnabled = true;
      gridView.FocusedColumn = gridView.Columns[(int)enDisplayColumnIndex.Name];
      gridView.ShowEditor();
    }

    private void grid_MouseDown(object sender, MouseEventArgs e)
    {
      // A right click on a cell builds a DevExpress column menu for that cell, has the context
      // menu provider fill it and shows it at the click point.
      if (e.Button == MouseButtons.Right)
      {
        GridHitInfo hitInfo = gridView.CalcHitInfo(new Point(e.X, e.Y));
        if (hitInfo.HitTest == GridHitTest.RowCell)
        {
          GridViewMenu gridViewMenu = new GridViewMenu(gridView);
          gridViewMenu.Init(hitInfo);

          DataRowView drv = gridView.GetRow(hitInfo.RowHandle) as DataRowView;
          IItem selItem = null;
          object[] itemArray = drv.Row.ItemArray;

          foreach (IItem item in _listIItems)
          {
            if (item.Id == (Guid)itemArray[(int)enDisplayColumnIndex.Id])
              selItem = item;
          }

          List<IItem> lstItems = new List<IItem>();
          lstItems.Add(selItem);

          bool contained = false;
          foreach (IItem item in _selectedItems)
          {
            if (item.Id == selItem.Id)
            {
              contained = true;
              break;
            }
          }

          // If the clicked item is not in a non-empty selection, the selection is replaced by that
          // item and the owner is told. With an empty selection, nothing is reselected.
          if (_selectedItems.Count > 0 && !contained)
          {
            SelectItem(ref selItem, false);
            _misd(lstItems);
          }

          bool canAddCameraAndRecording = false;
          bool canAddImage = false;
          bool canAddVideo = false;
          bool canAddMotionAmplification = false;

          // Without a license manager, all four add options stay false.
          _licenseManager?.EvaluateFunctionality(out canAddCameraAndRecording, out canAddImage, out canAddVideo, out canAddMotionAmplification);

          _cmp?.Populate(_selectedItems, gridViewMenu, canAddCameraAndRecording, canAddImage, canAddVideo, canAddMotionAmplification, _searchResultsDisplayed, false);

          gridViewMenu.Show(hitInfo.HitPoint);
        }
      }
      else
      {
        int rowHandle = gridView.CalcHitInfo(e.Location).RowHandle;
        // A single click on the already focused, singly selected row restarts the click-to-edit
        // timer. Stop then Start begins a fresh interval.
        if (rowHandle == gridView.FocusedRowHandle && e.Clicks == 1 && _selectedItems.Count == 1)
        {
          _doubleClickTimer.Stop();
          _doubleClickTimer.Start();
        }
      }
    }

    /// <summary>
    /// Sorting reorders the rows, so the recorded handle no longer refers to the same item. It is
    /// cleared and focus moves to row 0.
    /// </summary>
    private void View_EndSorting(object sender, System.EventArgs e)
    {
      _lastSelectedRow = -1;
      gridView.FocusedRowHandle = 0;
    }

    private void DoubleClickTimer_Tick(object sender, System.EventArgs e)
    {
      // The timer fires once per click; it is stopped before the editor opens.
      _doubleClickTimer.Stop();
      _showEditorEnabled = true;
      gridView.ShowEditor();
      _showEditorEnabled = false;
    }

    private void gridView_LostFocus(object sender, System.EventArgs e)
    {
      // Leaving the grid cancels a pending click-to-edit.
      _doubleClickTimer.Stop();
    }

    private void GridView_ShownEditor(object sender, EventArgs e)
    {
      // Click on cell text to edit, ENTER to complete edit and commit the change
      // Text will highlight and click/highlight to start editing
      // Commit edit by clicking another cell or ENTER (cursor in middle of text does not commit - left click will do normal cursor move)
      _editorShown = true;
      _beforeEdit = string.Empty;

      // The handler is attached per editor instance and removed in GridView_HiddenEditor, so
      // repeated edits do not stack handlers. Non-text editors leave _beforeEdit empty.
      _currentTextEdit = gridView.ActiveEditor as TextEdit;
      if (_currentTextEdit != null)
      {
        _currentTextEdit.KeyDown += _currentTextEdit_KeyDown;
        _beforeEdit = _currentTextEdit.Text;
      }
    }

    private void GridView_HiddenEditor(object sender, EventArgs e)
    {
      _editorShown = false;
      if (_currentTextEdit != null)
      {
        _currentTextEdit.KeyDown -= _currentTextEdit_KeyDown;
      }
    }

    /// <summary>
    /// Handles editing keys itself and marks every key it receives as handled. Enter commits by
    /// closing the editor. Escape restores the text from before the edit, then closes.
    /// </summary>
    private void _currentTextEdit_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Enter)
      {
        gridView.CloseEditor();
      }

      if (e.KeyCode == Keys.Escape)
      {
        if (_beforeEdit != string.Empty)
        {
          _currentTextEdit.Text = _beforeEdit;
        }
        gridView.CloseEditor();
      }

      // Delete removes the selected text, or the character after the caret, and then restores the
      // caret. For example, "Run1" with the caret at 1 and no selection becomes "Rn1" with the
      // caret still at 1.
      if (e.KeyCode == Keys.Delete)
      {
        int savedSelectionIndex = _currentTextEdit.SelectionStart;
        if (_currentTextEdit.SelectionLength > 0)
        {
          _currentTextEdit.Text = _currentTextEdit.Text.Remove(_currentTextEdit.SelectionStart, _currentTextEdit.SelectionLength);
          _currentTextEdit.SelectionLength = 0;
          _currentTextEdit.SelectionStart = savedSelectionIndex;
        }
        else
        {
          if (_currentTextEdit.SelectionStart < _currentTextEdit.Text.Length)
          {
            _currentTextEdit.Text = _currentTextEdit.Text.Remove(_currentTextEdit.SelectionStart, 1);
            _currentTextEdit.SelectionStart = savedSelectionIndex;
          }
        }
      }

      // Left and Right move the caret by one, clamped to the text, and clear the selection.
      if (e.KeyCode == Keys.Left)
      {
        int cursor = _currentTextEdit.SelectionStart;
        cursor--;
        if (cursor < 0)
          cursor = 0;
        _currentTextEdit.SelectionStart = cursor;
        _currentTextEdit.SelectionLength = 0;
      }

      if (e.KeyCode == Keys.Right)
      {
        int cursor = _currentTextEdit.SelectionStart;
        cursor++;
        if (cursor >= _currentTextEdit.Text.Length)
          cursor = _currentTextEdit.Text.Length;
        _currentTextEdit.SelectionStart = cursor;
        _currentTextEdit.SelectionLength = 0;
      }

      // Up and Home jump to the start; Down and End jump to the end.
      if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Home)
      {
        _currentTextEdit.SelectionStart = 0;
        _currentTextEdit.SelectionLength = 0;
      }

      if (e.KeyCode == Keys.Down || e.KeyCode == Keys.End)
      {
        _currentTextEdit.SelectionStart = _currentTextEdit.Text.Length;
        _currentTextEdit.SelectionLength = 0;
      }
      e.Handled = true;
    }

    /// <summary>
    /// Lets the owner validate an open edit before moving on. It takes the value still in the
    /// editor, puts it into the Name or Description being edited and runs EvaluateChange. It
    /// returns true when no edit is open or the edit passes, and false when it is rejected.
    /// </summary>
    public bool CompleteEditInProgress()
    {
      bool ret = true;

      if (_editorShown)
      {
        string value = null;

        if (gridView != null && gridView.IsEditing)
        {
          // EditingValue is the editor's pending value, which has not yet been posted to the row.
          value = gridView.EditingValue.ToString();

          GridColumn column = gridView.FocusedColumn;
          DataRow dr = gridView.GetFocusedDataRow();
          Guid Id = (Guid)dr.ItemArray[(int)enDisplayColumnIndex.Id];

          IItem selItem = null;
          foreach (IItem item in _listIItems)
          {
            if (item.Id == Id)
            {
              selItem = item;
              break;
            }
          }

          if (selItem != null)
          {
            string name = (string)dr.ItemArray[(int)enDisplayColumnIndex.Name];
            string description = (string)dr.ItemArray[(int)enDisplayColumnIndex.Description];

            if (column == gridView.Columns["Name"])
            {
              name = value;
            }
            else if (column == gridView.Columns["Description"])
            {
              description = value;
            }

            ret = EvaluateChange(column, gridView.FocusedRowHandle, selItem, name, description);
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Hides every column menu item except sorting items, and also hides "Clear All Sorting". For
    /// example, "Sort Ascending" stays visible.
    /// </summary>
    private void GridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
    {
      if (e.Menu != null && e.Menu.Items != null)
      {
        foreach (DevExpress.Utils.Menu.DXMenuItem item in e.Menu.Items)
        {
          if (!item.Caption.Contains("Sort"))
            item.Visible = false;

          if (item.Caption.Contains("Clear All Sorting"))
            item.Visible = false;
        }
      }
    }

    /// <summary>
    /// Turns a byte count into display text. A negative count gives empty text. Counts under 1024
    /// show plain bytes with no unit. KB and MB are rounded to whole numbers, and GB keeps one
    /// decimal. For example, 1536 gives "2 KB", 5500000 gives "5 MB" and 3221225472 gives "3.0 GB".
    /// </summary>
    private string FormatItemSize(long bytesOnDisk)
    {
      if (bytesOnDisk < 0)
      {
        return string.Empty;
      }
      if (bytesOnDisk < BYTES_PER_KB)
      {
        return bytesOnDisk.ToString();
      }

      if (bytesOnDisk < (BYTES_PER_KB * BYTES_PER_KB))
      {
        return $"{(bytesOnDisk / (double)BYTES_PER_KB):0} {STR_KB}";
      }

      if (bytesOnDisk < (BYTES_PER_KB * BYTES_PER_KB * BYTES_PER_KB))
      {
        return $"{(bytesOnDisk / (double)(BYTES_PER_KB * BYTES_PER_KB)):0} {STR_MB}";
      }

      return $"{(bytesOnDisk / (double)(BYTES_PER_KB * BYTES_PER_KB * BYTES_PER_KB)):0.0} {STR_GB}";
    }

    /// <summary>
    /// Parses a size string produced by FormatItemSize back into bytes. The number ends one
    /// character before the unit, so the space is dropped: "2 KB" gives "2", which becomes 2048.
    /// Because the text was rounded, two items both shown as "2 KB" compare equal. Empty text gives
    /// 0, so sizes with no text sort as zero.
    /// </summary>
    private long GetItemSize(string strItemSize)
    {
      if (strItemSize == string.Empty)
      {
        return 0;
      }

      if (strItemSize.Contains(STR_KB))
      {
        int indexKB = strItemSize.IndexOf(STR_KB);
        return (long)(Convert.ToDouble(strItemSize.Substring(0, indexKB - 1)) * BYTES_PER_KB);
      }
      if (strItemSize.Contains(STR_MB))
      {
        int indexMB = strItemSize.IndexOf(STR_MB);
        return (long)(Convert.ToDouble(strItemSize.Substring(0, indexMB - 1)) * (BYTES_PER_KB * BYTES_PER_KB));
      }
      if (strItemSize.Contains(STR_GB))
      {
        int indexGB = strItemSize.IndexOf(STR_GB);
        return (long)(Convert.ToDouble(strItemSize.Substring(0, indexGB - 1)) * (BYTES_PER_KB * BYTES_PER_KB * BYTES_PER_KB));
      }

      return Convert.ToInt64(strItemSize);
    }

    private void GridView_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
    {
      // Always handled, so the grid's own text comparison never runs for Size.
      e.Handled = true;

      long itemSize1 = GetItemSize((string)e.Value1);
      long itemSize2 = GetItemSize((string)e.Value2);

      e.Result = System.Collections.Comparer.Default.Compare(itemSize1, itemSize2);
    }

    /// <summary>
    /// Takes effect only on the next Populate.
    /// </summary>
    public void ModalEnabled(bool enabled)
    {
      _modalEnabled = enabled;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the grid and its view and wires the key, mouse, popup-menu and lost-focus handlers.
    /// The constructor adds the remaining view handlers after this runs.
    /// </summary>
    private void InitializeComponent()
    {
      this.grid = new DevExpress.XtraGrid.GridControl();
      this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
      ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
      this.SuspendLayout();
      // 
      // grid
      // 
      this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.grid.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.grid.Location = new System.Drawing.Point(0, 0);
      this.grid.MainView = this.gridView;
      this.grid.Name = "grid";
      this.grid.Size = new System.Drawing.Size(406, 343);
      this.grid.TabIndex = 0;
      this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
      this.grid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grid_KeyDown);
      this.grid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.grid_MouseDown);
      // 
      // gridView
      // 
      this.gridView.GridControl = this.grid;
      this.gridView.Name = "gridView";
      this.gridView.OptionsCustomization.AllowFilter = false;
      this.gridView.OptionsCustomization.AllowGroup = false;
      this.gridView.OptionsView.ShowGroupPanel = false;
      this.gridView.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.GridView_PopupMenuShowing);
      this.gridView.LostFocus += new System.EventHandler(this.gridView_LostFocus);
      // 
      // DataGridDisplay
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.grid);
      this.Name = "DataGridDisplay";
      this.Size = new System.Drawing.Size(406, 343);
      ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
      this.ResumeLayout(false);

    }
  }
}
