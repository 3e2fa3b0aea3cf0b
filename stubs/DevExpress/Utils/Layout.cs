// Stand-in for DevExpress.Utils.Layout (StackPanel, TablePanel and their rows/columns): a StackPanel is a
// FlowLayoutPanel that stacks its children, a TablePanel a TableLayoutPanel whose Rows/Columns collections become its
// row and column styles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.Utils.Layout
{
    public enum StackPanelLayoutDirection { LeftToRight, RightToLeft, TopDown, BottomUp }

    /// <summary>Children stacked in one direction.</summary>
    public class StackPanel : FlowLayoutPanel, ISupportInitialize
    {
        private StackPanelLayoutDirection _direction = StackPanelLayoutDirection.LeftToRight;

        public StackPanel() { WrapContents = false; }

        public StackPanelLayoutDirection LayoutDirection
        {
            get { return _direction; }
            set
            {
                _direction = value;
                switch (value)
                {
                    case StackPanelLayoutDirection.RightToLeft: FlowDirection = FlowDirection.RightToLeft; break;
                    case StackPanelLayoutDirection.TopDown: FlowDirection = FlowDirection.TopDown; break;
                    case StackPanelLayoutDirection.BottomUp: FlowDirection = FlowDirection.BottomUp; break;
                    default: FlowDirection = FlowDirection.LeftToRight; break;
                }
            }
        }

        public void BeginInit() { SuspendLayout(); }
        public void EndInit() { ResumeLayout(true); }
    }

    public enum TablePanelEntityStyle { Absolute, Relative, AutoSize }

    /// <summary>Size rule of a row or column.</summary>
    public abstract class TablePanelEntity
    {
        protected TablePanelEntity(TablePanelEntityStyle style, float value) { Style = style; Value = value; }
        internal TablePanelEntityStyle Style { get; }
        internal float Value { get; }

        internal SizeType SizeType
        {
            get
            {
                switch (Style)
                {
                    case TablePanelEntityStyle.Absolute: return SizeType.Absolute;
                    case TablePanelEntityStyle.AutoSize: return SizeType.AutoSize;
                    default: return SizeType.Percent;
                }
            }
        }
    }

    public class TablePanelRow : TablePanelEntity
    {
        public TablePanelRow(TablePanelEntityStyle style, float height) : base(style, height) { }
    }

    public class TablePanelColumn : TablePanelEntity
    {
        public TablePanelColumn(TablePanelEntityStyle style, float width) : base(style, width) { }
    }

    /// <summary>Rows or columns of a TablePanel; adding one adds the matching style to the table.</summary>
    public class TablePanelEntityCollection<T> : List<T> where T : TablePanelEntity
    {
        private readonly Action<T> _added;
        internal TablePanelEntityCollection(Action<T> added) { _added = added; }

        public new void AddRange(IEnumerable<T> items) { foreach (T item in items) { base.Add(item); _added(item); } }
    }

    /// <summary>Children laid out in a grid of relative/absolute rows and columns.</summary>
    public class TablePanel : TableLayoutPanel, ISupportInitialize
    {
        public TablePanel()
        {
            Columns = new TablePanelEntityCollection<TablePanelColumn>(c =>
            {
                ColumnStyles.Add(new ColumnStyle(c.SizeType, c.Value));
                ColumnCount = ColumnStyles.Count;
            });
            Rows = new TablePanelEntityCollection<TablePanelRow>(r =>
            {
                RowStyles.Add(new RowStyle(r.SizeType, r.Value));
                RowCount = RowStyles.Count;
            });
        }

        public TablePanelEntityCollection<TablePanelColumn> Columns { get; }
        public TablePanelEntityCollection<TablePanelRow> Rows { get; }

        public void BeginInit() { SuspendLayout(); }
        public void EndInit() { ResumeLayout(true); }
    }
}
