// Stand-in for the DevExpress.XtraGrid support types (GridColumn and its options, column collection, hit info, grid
// menus, event arguments, option objects and enums): the column and option models that GridView shows through its
// DataGridView, and the menus it opens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowMove { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    /// <summary>A column of a grid view, bound to one field of the data source.</summary>
    public class GridColumn : Component
    {
        private string _caption;
        private bool _visible = true;
        private int _visibleIndex = -1;
        private int _width = 75;
        private RepositoryItem _columnEdit;

        public GridColumn() { }

        internal GridView View { get; set; }

        public string FieldName { get; set; } = string.Empty;
        public object Tag { get; set; }
        public ColumnSortMode SortMode { get; set; } = ColumnSortMode.Default;
        public ShowButtonModeEnum ShowButtonMode { get; set; } = ShowButtonModeEnum.Default;
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        public string Caption { get { return _caption ?? FieldName; } set { _caption = value; View?.ColumnsChanged(); } }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                if (value && _visibleIndex < 0) _visibleIndex = int.MaxValue;
                View?.ColumnsChanged();
            }
        }

        /// <summary>Position among the visible columns; -1 hides the column.</summary>
        public int VisibleIndex
        {
            get { return _visible ? _visibleIndex : -1; }
            set
            {
                _visibleIndex = value;
                _visible = value >= 0;
                View?.ColumnsChanged();
            }
        }

        internal int Order { get { return _visibleIndex; } set { _visibleIndex = value; } }

        public int Width
        {
            get { return _width; }
            set { _width = value; View?.ColumnWidthChanged(this); }
        }

        internal void SetWidthSilently(int width) { _width = width; }

        /// <summary>The editor that shows and edits the column's cells (an image combo shows images).</summary>
        public RepositoryItem ColumnEdit { get { return _columnEdit; } set { _columnEdit = value; View?.ColumnsChanged(); } }

        /// <summary>Sizes the column to its content.</summary>
        public void BestFit() { View?.BestFitColumn(this); }
    }

    /// <summary>Columns of a grid view, by index or field name.</summary>
    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> _list = new List<GridColumn>();

        internal GridColumnCollection(GridView view) { View = view; }

        /// <summary>The view that owns the columns.</summary>
        public GridView View { get; }

        public int Count { get { return _list.Count; } }
        public GridColumn this[int index] { get { return index >= 0 && index < _list.Count ? _list[index] : null; } }
        public GridColumn this[string fieldName] { get { return _list.Find(c => c.FieldName == fieldName); } }

        internal void ClearSilently() { _list.Clear(); }
        internal void AddSilently(GridColumn c) { c.View = View; _list.Add(c); }
        internal int IndexOf(GridColumn c) { return _list.IndexOf(c); }

        public IEnumerator<GridColumn> GetEnumerator() { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedCell, ShowForFocusedRow, ShowOnlyInEditor }

    public class CellValueChangedEventArgs : EventArgs
    {
        internal CellValueChangedEventArgs(int rowHandle, GridColumn column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CustomColumnSortEventArgs : EventArgs
    {
        internal CustomColumnSortEventArgs(GridColumn column, object value1, object value2)
        {
            Column = column;
            Value1 = value1;
            Value2 = value2;
        }

        public GridColumn Column { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    internal enum ColumnSortOrder { None, Ascending, Descending }

    /// <summary>Named by a handler signature only; the view raises no focused-row event.</summary>
    public class FocusedRowChangedEventArgs : EventArgs
    {
        internal FocusedRowChangedEventArgs() { }
    }

    /// <summary>A way of showing a grid control's data.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        protected BaseView() { }

        public string Name { get; set; } = string.Empty;

        /// <summary>The grid control the view shows its data in.</summary>
        public virtual GridControl GridControl { get; set; }

        public virtual void BeginInit() { }
        public virtual void EndInit() { }

        internal abstract void OnDataSourceChanged();
    }

    /// <summary>A view with columns.</summary>
    public abstract class ColumnView : BaseView
    {
        public event EventHandler EndSorting;

        protected void RaiseEndSorting() { EndSorting?.Invoke(this, EventArgs.Empty); }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }

    public class GridOptionsBehavior { public bool Editable { get; set; } = true; }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; } = GridMultiSelectMode.RowSelect;
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool EnableAppearanceHideSelection { get; set; } = true;
    }

    public class GridOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class GridOptionsView
    {
        public bool ShowIndicator { get; set; } = true;
        public bool ShowGroupPanel { get; set; } = true;
        public bool ColumnAutoWidth { get; set; } = true;
    }

    public class GridOptionsMenu { public bool ShowAutoFilterRowItem { get; set; } = true; }

    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        internal PopupMenuShowingEventArgs(DevExpress.XtraGrid.Menu.GridViewMenu menu)
        {
            Menu = menu;
        }

        public DevExpress.XtraGrid.Menu.GridViewMenu Menu { get; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest { None, RowCell, Column, ColumnEdge, EmptyRow, RowIndicator }

    /// <summary>What lies under a point of the grid.</summary>
    public class GridHitInfo
    {
        internal GridHitInfo(Point hitPoint, GridHitTest hitTest, int rowHandle, GridColumn column)
        {
            HitPoint = hitPoint;
            HitTest = hitTest;
            RowHandle = rowHandle;
            Column = column;
        }

        public Point HitPoint { get; }
        public GridHitTest HitTest { get; }
        public int RowHandle { get; }
        internal GridColumn Column { get; }
    }
}

namespace DevExpress.XtraGrid.Menu
{
    /// <summary>A grid view's context menu (rows); Show opens it over the grid.</summary>
    public class GridViewMenu : DXPopupMenu
    {
        public GridViewMenu(GridView view) { View = view; }

        internal GridView View { get; }
        internal GridHitInfo HitInfo { get; private set; }

        /// <summary>Binds the menu to what was clicked.</summary>
        public void Init(GridHitInfo hitInfo) { HitInfo = hitInfo; }

        /// <summary>Shows the menu at a point of the grid control.</summary>
        public void Show(Point point)
        {
            if (View?.GridControl != null) ShowOn(View.GridControl, point);
        }
    }

    /// <summary>A column header's menu: sorting, hiding and sizing the column.</summary>
    public class GridViewColumnMenu : GridViewMenu
    {
        internal GridViewColumnMenu(GridView view) : base(view) { }

        /// <summary>Fills the standard column commands.</summary>
        internal void CreateItems(GridColumn column)
        {
            Items.Add(new DXMenuItem("Sort Ascending", (s, e) => View.SortBy(column, ColumnSortOrder.Ascending)));
            Items.Add(new DXMenuItem("Sort Descending", (s, e) => View.SortBy(column, ColumnSortOrder.Descending)));
            Items.Add(new DXMenuItem("Clear Sorting", (s, e) => View.SortBy(null, ColumnSortOrder.None)));
            Items.Add(new DXMenuItem("Clear All Sorting", (s, e) => View.SortBy(null, ColumnSortOrder.None)));
            Items.Add(new DXMenuItem("Hide This Column", (s, e) => column.Visible = false) { BeginGroup = true });
            Items.Add(new DXMenuItem("Best Fit", (s, e) => column.BestFit()));
            Items.Add(new DXMenuItem("Best Fit (all columns)", (s, e) => View.BestFitColumns()));
        }
    }
}
