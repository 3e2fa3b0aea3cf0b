// Stand-in for DevExpress.XtraGrid.GridControl: a Windows Forms DataGridView in virtual mode that its main view
// (GridView) fills from the DataSource; the control's mouse, click and focus events go to the view first.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class ViewRepositoryCollection : List<BaseView>
    {
        private readonly GridControl _grid;
        internal ViewRepositoryCollection(GridControl grid) { _grid = grid; }

        public void AddRange(BaseView[] views)
        {
            foreach (BaseView v in views)
            {
                if (Contains(v)) continue;
                Add(v);
                if (v.GridControl == null) v.GridControl = _grid;
            }
        }
    }

    public class GridControl : DataGridView
    {
        /// <summary>Handle of no row.</summary>
        internal const int InvalidRowHandle = int.MinValue;

        private object _dataSource;
        private BaseView _mainView;

        public GridControl()
        {
            VirtualMode = true;
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            RowHeadersVisible = false;
            BackgroundColor = SystemColors.Window;
            BorderStyle = BorderStyle.FixedSingle;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            EditMode = DataGridViewEditMode.EditProgrammatically;
            ViewCollection = new ViewRepositoryCollection(this);
            RepositoryItems = new RepositoryItemCollection();
        }

        /// <summary>The list (DataTable, DataView, IList) the main view shows.</summary>
        public new object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                _mainView?.OnDataSourceChanged();
            }
        }

        public BaseView MainView
        {
            get
            {
                if (_mainView == null) MainView = new GridView();
                return _mainView;
            }
            set
            {
                _mainView = value;
                if (_mainView == null) return;
                if (!ViewCollection.Contains(_mainView)) ViewCollection.Add(_mainView);
                if (_mainView.GridControl != this) _mainView.GridControl = this;
                _mainView.OnDataSourceChanged();
            }
        }

        public ViewRepositoryCollection ViewCollection { get; }
        public RepositoryItemCollection RepositoryItems { get; }

        private GridView View { get { return _mainView as GridView; } }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            var args = DXMouseEventArgs.GetMouseArgs(e);
            View?.RaiseMouseDown(args);
            if (args.Handled) return;
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right) View?.OnRightClick(e.Location);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var args = DXMouseEventArgs.GetMouseArgs(e);
            View?.RaiseMouseMove(args);
            if (args.Handled) return;
            base.OnMouseMove(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            View?.RaiseClick(DXMouseEventArgs.GetMouseArgs(e));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            View?.RaiseDoubleClick(DXMouseEventArgs.GetMouseArgs(e));
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            View?.RaiseLostFocus(e);
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            if (e.Button == MouseButtons.Left) View?.OnHeaderClick(e.ColumnIndex);
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            base.OnCellValueNeeded(e);
            if (View != null) e.Value = View.GetDisplayValue(e.RowIndex, e.ColumnIndex);
        }

        protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
        {
            base.OnCellValuePushed(e);
            View?.PushValue(e.RowIndex, e.ColumnIndex, e.Value);
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            base.OnCellBeginEdit(e);
            if (!e.Cancel && View != null) e.Cancel = !View.OnShowingEditor();
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            base.OnEditingControlShowing(e);
            View?.OnShownEditor(e.Control as TextBox);
        }

        protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
        {
            base.OnCellEndEdit(e);
            View?.OnHiddenEditor();
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            View?.OnGridSelectionChanged();
        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            if (e.Column.Tag is DevExpress.XtraGrid.Columns.GridColumn c) c.SetWidthSilently(e.Column.Width);
        }

        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            // A value the cell cannot show stays unshown rather than opening a dialog.
            e.ThrowException = false;
            base.OnDataError(false, e);
        }
    }
}
