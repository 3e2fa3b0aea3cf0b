using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Modeless table of the points of a polygon, polyline or measurement annotation, opened from
    /// the annotation property dialog. Each row is one point (X, Y) in image or screen
    /// coordinates; editing a cell moves that point and tells the container about the change.
    /// </summary>
    public class PolygonPointsDialog : Form
    {
        /// <summary> Most points a point-array annotation may have (Annotation.MaxPoints). </summary>
        public const int MaximumPolyPoints = 64;

        private AnnotationContainer _annotationContainer;
        private Annotation _annotation;
        private bool _showImageCoords = true;
        private DataGridView _grid;
        private bool _inUpdate = false;

        public PolygonPointsDialog(Form owner, AnnotationContainer annotationContainer)
        {
            _annotationContainer = annotationContainer;
            this.Owner = owner;
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Size = new Size(220, 300);
            _grid = new DataGridView();
            _grid.Dock = DockStyle.Fill;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.RowHeadersWidth = 40;
            _grid.Columns.Add("X", "X");
            _grid.Columns.Add("Y", "Y");
            _grid.CellEndEdit += _grid_CellEndEdit;
            this.Controls.Add(_grid);
        }

        /// <summary> The annotation whose points are shown; setting it refills the table. </summary>
        public Annotation Annotation
        {
            get { return _annotation; }
            set { _annotation = value; FillGrid(); }
        }

        public bool ShowImageCoordinates
        {
            get { return _showImageCoords; }
            set { _showImageCoords = value; FillGrid(); }
        }

        /// <summary> Points of the annotation in the shown coordinates, or null for another annotation type. </summary>
        private PointF[] GetPoints()
        {
            PolygonAnnotation polygon = _annotation as PolygonAnnotation;
            PolylineAnnotation polyline = _annotation as PolylineAnnotation;
            if ((polygon == null && polyline == null) || _annotationContainer == null)
                return null;
            // Positioning fills whichever side (image or screen) is missing.
            PointF[] pts = polygon != null ? (_showImageCoords ? polygon.PointsImage : polygon.PointsScreen)
                                           : (_showImageCoords ? polyline.PointsImage : polyline.PointsScreen);
            if (pts == null)
            {
                _annotationContainer.PositionAnnotation(_annotation);
                pts = polygon != null ? (_showImageCoords ? polygon.PointsImage : polygon.PointsScreen)
                                      : (_showImageCoords ? polyline.PointsImage : polyline.PointsScreen);
            }
            return pts;
        }

        private void FillGrid()
        {
            _inUpdate = true;
            _grid.Rows.Clear();
            PointF[] pts = GetPoints();
            if (pts != null)
            {
                for (int i = 0; i < pts.Length; i++)
                {
                    int r = _grid.Rows.Add(pts[i].X.ToString("0.#", CultureInfo.CurrentCulture), pts[i].Y.ToString("0.#", CultureInfo.CurrentCulture));
                    _grid.Rows[r].HeaderCell.Value = (i + 1).ToString();
                }
            }
            _inUpdate = false;
        }

        private void _grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (_inUpdate)
                return;
            PointF[] pts = GetPoints();
            float v;
            if (pts == null || e.RowIndex >= pts.Length ||
                !float.TryParse(Convert.ToString(_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value), NumberStyles.Float, CultureInfo.CurrentCulture, out v))
            {
                FillGrid();
                return;
            }
            if (e.ColumnIndex == 0)
                pts[e.RowIndex].X = v;
            else
                pts[e.RowIndex].Y = v;
            // The edited side is kept and the other is cleared, so it is rebuilt from the edit.
            PolygonAnnotation polygon = _annotation as PolygonAnnotation;
            PolylineAnnotation polyline = _annotation as PolylineAnnotation;
            if (_showImageCoords)
            {
                if (polygon != null) polygon.PointsScreen = null; else polyline.PointsScreen = null;
            }
            else
            {
                if (polygon != null) polygon.PointsImage = null; else polyline.PointsImage = null;
            }
            _annotationContainer.ProcessExternalAnnotationChange();
        }
    }
}
