// Stand-in for DevExpress.XtraGrid.Views.Grid.GridView: shows the grid control's DataSource (DataTable, DataView or
// list) through the control's DataGridView in virtual mode. Row handles are positions in the view's (sorted) row
// order; columns come from the source's fields; header clicks sort (a Custom column asks CustomColumnSort); cell
// edits write back to the source and raise CellValueChanged; focus, selection, editor and mouse events are raised as
// the real view raises them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : ColumnView
    {
        private GridControl _grid;
        private IList _list;
        private PropertyDescriptorCollection _props;
        private List<int> _order = new List<int>();
        private GridColumn _sortColumn;
        private ColumnSortOrder _sortOrder = ColumnSortOrder.None;
        private int _updateCount;
        private bool _rebuildingColumns;
        private TextBox _editorBox;
        private TextEdit _editorWrapper;
        private TextEdit _activeEditor;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        #region Options and appearance

        public GridColumnCollection Columns { get; }
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;

        #endregion

        #region Events

        public event CellValueChangedEventHandler CellValueChanged;
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event SelectionChangedEventHandler SelectionChanged;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event EventHandler LostFocus;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseMove;

        internal void RaiseMouseDown(DXMouseEventArgs e) { MouseDown?.Invoke(this, e); }
        internal void RaiseMouseMove(DXMouseEventArgs e) { MouseMove?.Invoke(this, e); }
        internal void RaiseClick(DXMouseEventArgs e) { Click?.Invoke(this, e); }
        internal void RaiseDoubleClick(DXMouseEventArgs e) { DoubleClick?.Invoke(this, e); }
        internal void RaiseLostFocus(EventArgs e) { LostFocus?.Invoke(this, e); }

        #endregion

        public override GridControl GridControl
        {
            get { return _grid; }
            set
            {
                if (_grid == value) return;
                _grid = value;
                if (_grid != null && !_grid.ViewCollection.Contains(this)) _grid.ViewCollection.Add(this);
                OnDataSourceChanged();
            }
        }

        #region Data

        internal override void OnDataSourceChanged()
        {
            if (_list is IBindingList old) old.ListChanged -= OnListChanged;
            object source = _grid?.DataSource;
            _list = source == null ? null : ListBindingHelper.GetList(source) as IList;
            _props = source == null ? null : ListBindingHelper.GetListItemProperties(source);
            if (_list is IBindingList bl) bl.ListChanged += OnListChanged;
            if (_props != null && Columns.Count == 0)
            {
                int i = 0;
                foreach (PropertyDescriptor p in _props)
                    Columns.AddSilently(new GridColumn { FieldName = p.Name, Order = i++ });
            }
            ColumnsChanged();
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && _order.Count == _list.Count)
            {
                _grid?.Invalidate();
                return;
            }
            ResetOrder();
        }

        /// <summary>Row order after sorting, and the grid's row count.</summary>
        private void ResetOrder()
        {
            if (_updateCount > 0) return;
            int count = _list?.Count ?? 0;
            IEnumerable<int> order = Enumerable.Range(0, count);
            if (_sortColumn != null && _sortOrder != ColumnSortOrder.None)
            {
                GridColumn col = _sortColumn;
                var cmp = Comparer<int>.Create((a, b) => CompareRows(col, a, b));
                order = _sortOrder == ColumnSortOrder.Ascending ? order.OrderBy(i => i, cmp) : order.OrderByDescending(i => i, cmp);
            }
            _order = order.ToList();
            if (_grid == null) return;
            ApplyOptions();
            if (_grid.ColumnCount > 0)
            {
                if (_grid.RowCount != _order.Count) _grid.RowCount = _order.Count;
                _grid.Invalidate();
            }
        }

        private int CompareRows(GridColumn col, int a, int b)
        {
            object v1 = GetListValue(a, col), v2 = GetListValue(b, col);
            if (col.SortMode == ColumnSortMode.Custom && CustomColumnSort != null)
            {
                var args = new CustomColumnSortEventArgs(col, v1, v2);
                CustomColumnSort(this, args);
                if (args.Handled) return args.Result;
            }
            bool n1 = v1 == null || v1 is DBNull, n2 = v2 == null || v2 is DBNull;
            if (n1 || n2) return n1 == n2 ? 0 : n1 ? -1 : 1;
            return Comparer.Default.Compare(v1, v2);
        }

        private object GetListValue(int listIndex, GridColumn col)
        {
            PropertyDescriptor p = _props?.Find(col.FieldName, false);
            return p == null || listIndex < 0 || listIndex >= _list.Count ? null : p.GetValue(_list[listIndex]);
        }

        private bool IsValidHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < _order.Count; }

        /// <summary>The data source row (a DataRowView for a table) at the handle.</summary>
        public object GetRow(int rowHandle) { return IsValidHandle(rowHandle) ? _list[_order[rowHandle]] : null; }

        public DataRow GetFocusedDataRow() { return (GetRow(FocusedRowHandle) as DataRowView)?.Row; }

        /// <summary>The handle of the row at a data source index.</summary>
        public int GetRowHandle(int dataSourceIndex)
        {
            int h = _order.IndexOf(dataSourceIndex);
            return h >= 0 ? h : GridControl.InvalidRowHandle;
        }

        public int RowCount { get { return _order.Count; } }

        internal object GetRowCellValue(int rowHandle, GridColumn column)
        {
            return IsValidHandle(rowHandle) && column != null ? GetListValue(_order[rowHandle], column) : null;
        }

        /// <summary>Writes a cell to the data source and raises CellValueChanged.</summary>
        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            object row = GetRow(rowHandle);
            if (row == null || column == null) return;
            if (row is DataRowView drv) drv.Row[column.FieldName] = value ?? DBNull.Value;
            else _props?.Find(column.FieldName, false)?.SetValue(row, value);
            if (_grid != null && rowHandle < _grid.RowCount) _grid.InvalidateRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column));
        }

        public void BeginUpdate() { _updateCount++; }

        public void EndUpdate()
        {
            if (_updateCount > 0) _updateCount--;
            if (_updateCount == 0) ResetOrder();
        }

        #endregion

        #region Columns

        /// <summary>Rebuilds the grid's columns from the visible GridColumns in VisibleIndex order.</summary>
        internal void ColumnsChanged()
        {
            if (_grid == null || _rebuildingColumns) return;
            _rebuildingColumns = true;
            try
            {
                List<GridColumn> visible = Columns.Where(c => c.Visible).OrderBy(c => c.Order).ThenBy(c => Columns.IndexOf(c)).ToList();
                for (int i = 0; i < visible.Count; i++) visible[i].Order = i;
                _grid.CancelEdit();
                _grid.RowCount = 0;
                _grid.Columns.Clear();
                foreach (GridColumn c in visible)
                {
                    DataGridViewColumn dc = c.ColumnEdit is RepositoryItemImageComboBox
                        ? new DataGridViewImageColumn { ImageLayout = DataGridViewImageCellLayout.Normal, ValuesAreIcons = false }
                        : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                    dc.Name = c.FieldName;
                    dc.HeaderText = c.Caption;
                    dc.Width = Math.Max(5, c.Width);
                    dc.Tag = c;
                    dc.SortMode = DataGridViewColumnSortMode.Programmatic;
                    dc.Resizable = c.OptionsColumn.FixedWidth ? DataGridViewTriState.False : DataGridViewTriState.True;
                    if (c.OptionsColumn.FixedWidth) dc.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    if (c == _sortColumn) dc.HeaderCell.SortGlyphDirection = _sortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending;
                    _grid.Columns.Add(dc);
                }
            }
            finally { _rebuildingColumns = false; }
            ResetOrder();
        }

        private DataGridViewColumn GridColumnFor(GridColumn c)
        {
            if (_grid == null) return null;
            foreach (DataGridViewColumn dc in _grid.Columns) if (dc.Tag == c) return dc;
            return null;
        }

        internal void ColumnWidthChanged(GridColumn c)
        {
            DataGridViewColumn dc = GridColumnFor(c);
            if (dc != null && dc.Width != c.Width) dc.Width = Math.Max(5, c.Width);
        }

        internal void BestFitColumn(GridColumn c)
        {
            DataGridViewColumn dc = GridColumnFor(c);
            if (dc == null) return;
            _grid.AutoResizeColumn(dc.Index, DataGridViewAutoSizeColumnMode.AllCells);
            c.Width = dc.Width;
        }

        /// <summary>Sizes every column to its content.</summary>
        public void BestFitColumns()
        {
            foreach (GridColumn c in Columns.ToList()) if (c.Visible) BestFitColumn(c);
        }

        /// <summary>Sorts by the column (null clears sorting) and raises EndSorting.</summary>
        internal void SortBy(GridColumn column, ColumnSortOrder order)
        {
            _sortColumn = order == ColumnSortOrder.None ? null : column;
            _sortOrder = _sortColumn == null ? ColumnSortOrder.None : order;
            if (_grid != null)
                foreach (DataGridViewColumn dc in _grid.Columns)
                    dc.HeaderCell.SortGlyphDirection = dc.Tag == _sortColumn
                        ? (_sortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending)
                        : SortOrder.None;
            ResetOrder();
            RaiseEndSorting();
        }

        internal void OnHeaderClick(int gridColumnIndex)
        {
            if (!OptionsCustomization.AllowSort || gridColumnIndex < 0) return;
            var c = _grid.Columns[gridColumnIndex].Tag as GridColumn;
            if (c == null) return;
            SortBy(c, c == _sortColumn && _sortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending);
        }

        /// <summary>What a cell shows: its value, or for an image combo column the image of the matching item.</summary>
        internal object GetDisplayValue(int rowIndex, int columnIndex)
        {
            var c = _grid.Columns[columnIndex].Tag as GridColumn;
            object v = GetRowCellValue(rowIndex, c);
            if (c?.ColumnEdit is RepositoryItemImageComboBox combo)
            {
                var item = combo.FindItem(v);
                return item == null ? null : ImageSource.Get(combo.SmallImages, item.ImageIndex);
            }
            return v is DBNull ? null : v;
        }

        internal void PushValue(int rowIndex, int columnIndex, object value)
        {
            var c = _grid.Columns[columnIndex].Tag as GridColumn;
            SetRowCellValue(rowIndex, c, value);
        }

        private void ApplyOptions()
        {
            _grid.RowHeadersVisible = OptionsView.ShowIndicator;
            _grid.MultiSelect = OptionsSelection.MultiSelect;
            _grid.SelectionMode = OptionsSelection.MultiSelectMode == GridMultiSelectMode.CellSelect
                ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
            _grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            if (Appearance.Row.Options.UseFont && _grid.DefaultCellStyle.Font != Appearance.Row.Font)
            {
                _grid.DefaultCellStyle.Font = Appearance.Row.Font;
                _grid.RowTemplate.Height = Appearance.Row.Font.Height + 8;
            }
            _grid.EditMode = OptionsBehavior.Editable ? DataGridViewEditMode.EditOnF2 : DataGridViewEditMode.EditProgrammatically;
        }

        #endregion

        #region Focus and selection

        public int FocusedRowHandle
        {
            get
            {
                int r = _grid?.CurrentCell?.RowIndex ?? -1;
                return r >= 0 ? r : GridControl.InvalidRowHandle;
            }
            set
            {
                if (_grid == null) return;
                if (!IsValidHandle(value) || _grid.ColumnCount == 0) { _grid.CurrentCell = null; return; }
                int col = _grid.CurrentCell?.ColumnIndex ?? 0;
                if (col < 0 || col >= _grid.ColumnCount) col = 0;
                _grid.CurrentCell = _grid.Rows[value].Cells[col];
            }
        }

        public GridColumn FocusedColumn
        {
            get { return _grid?.CurrentCell == null ? null : _grid.Columns[_grid.CurrentCell.ColumnIndex].Tag as GridColumn; }
            set
            {
                DataGridViewColumn dc = GridColumnFor(value);
                int row = _grid?.CurrentCell?.RowIndex ?? -1;
                if (dc == null || row < 0) return;
                _grid.CurrentCell = _grid.Rows[row].Cells[dc.Index];
            }
        }

        public int TopRowIndex
        {
            get { return _grid == null ? 0 : Math.Max(0, _grid.FirstDisplayedScrollingRowIndex); }
            set { if (_grid != null && value >= 0 && value < _grid.RowCount) _grid.FirstDisplayedScrollingRowIndex = value; }
        }

        public void ClearSelection() { _grid?.ClearSelection(); }

        public void SelectRow(int rowHandle)
        {
            if (_grid != null && rowHandle >= 0 && rowHandle < _grid.RowCount) _grid.Rows[rowHandle].Selected = true;
        }

        public void SelectRows(int startRowHandle, int endRowHandle)
        {
            for (int h = Math.Min(startRowHandle, endRowHandle); h <= Math.Max(startRowHandle, endRowHandle); h++) SelectRow(h);
        }

        public int[] GetSelectedRows()
        {
            if (_grid == null) return new int[0];
            var rows = new SortedSet<int>();
            foreach (DataGridViewRow r in _grid.SelectedRows) rows.Add(r.Index);
            foreach (DataGridViewCell c in _grid.SelectedCells) rows.Add(c.RowIndex);
            return rows.ToArray();
        }

        // A handler that adjusts the selection (clear, then select the focused row) gets no nested
        // SelectionChanged for its own changes, as with the grid this stands in for.
        private bool _raisingSelectionChanged;

        internal void OnGridSelectionChanged()
        {
            if (_raisingSelectionChanged) return;
            _raisingSelectionChanged = true;
            try { SelectionChanged?.Invoke(this, new SelectionChangedEventArgs()); }
            finally { _raisingSelectionChanged = false; }
        }

        public void Focus() { _grid?.Focus(); }

        #endregion

        #region Editing

        public BaseEdit ActiveEditor { get { return _activeEditor; } }
        public bool IsEditing { get { return _grid != null && _grid.IsCurrentCellInEditMode; } }

        public object EditingValue
        {
            get
            {
                if (_grid?.EditingControl != null) return _grid.EditingControl.Text;
                return _grid?.CurrentCell?.Value;
            }
        }

        /// <summary>Opens the editor of the focused cell (ShowingEditor may cancel it).</summary>
        public void ShowEditor()
        {
            if (_grid == null || !OptionsBehavior.Editable || _grid.CurrentCell == null) return;
            _grid.BeginEdit(true);
        }

        /// <summary>Posts the editor's value to the cell and closes it.</summary>
        public void CloseEditor()
        {
            if (_grid != null && _grid.IsCurrentCellInEditMode) _grid.EndEdit();
        }

        internal bool OnShowingEditor()
        {
            var args = new CancelEventArgs();
            ShowingEditor?.Invoke(this, args);
            return !args.Cancel;
        }

        internal void OnShownEditor(TextBox box)
        {
            if (box != null && box != _editorBox)
            {
                _editorBox = box;
                _editorWrapper = new TextEdit(box);
            }
            _activeEditor = box != null ? _editorWrapper : null;
            ShownEditor?.Invoke(this, EventArgs.Empty);
        }

        internal void OnHiddenEditor()
        {
            HiddenEditor?.Invoke(this, EventArgs.Empty);
            _activeEditor = null;
        }

        #endregion

        #region Hit testing and menus

        public GridHitInfo CalcHitInfo(Point point)
        {
            if (_grid == null) return new GridHitInfo(point, GridHitTest.None, GridControl.InvalidRowHandle, null);
            DataGridView.HitTestInfo ht = _grid.HitTest(point.X, point.Y);
            GridColumn col = ht.ColumnIndex >= 0 ? _grid.Columns[ht.ColumnIndex].Tag as GridColumn : null;
            switch (ht.Type)
            {
                case DataGridViewHitTestType.Cell:
                    return new GridHitInfo(point, GridHitTest.RowCell, ht.RowIndex, col);
                case DataGridViewHitTestType.ColumnHeader:
                    return new GridHitInfo(point, GridHitTest.Column, GridControl.InvalidRowHandle, col);
                case DataGridViewHitTestType.RowHeader:
                    return new GridHitInfo(point, GridHitTest.RowIndicator, ht.RowIndex, null);
                default:
                    return new GridHitInfo(point, ht.Type == DataGridViewHitTestType.None ? GridHitTest.EmptyRow : GridHitTest.None, GridControl.InvalidRowHandle, null);
            }
        }

        /// <summary>A right click: a column header opens the column menu after PopupMenuShowing; a row raises
        /// PopupMenuShowing with no menu (the callers show their own).</summary>
        internal void OnRightClick(Point p)
        {
            GridHitInfo hit = CalcHitInfo(p);
            if (hit.HitTest == GridHitTest.Column && hit.Column != null)
            {
                var menu = new GridViewColumnMenu(this);
                menu.Init(hit);
                menu.CreateItems(hit.Column);
                PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(menu));
                menu.Show(p);
            }
            else if (hit.HitTest == GridHitTest.RowCell)
            {
                PopupMenuShowing?.Invoke(this, new PopupMenuShowingEventArgs(null));
            }
        }

        #endregion

        public override void EndInit() { ColumnsChanged(); }
    }
}
