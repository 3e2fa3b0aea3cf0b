// Stand-in for ScottPlot 4's ScottPlot.FormsPlot: the Windows Forms control that shows a Plot. It
// paints the plot with GDI+ whenever it is refreshed or redrawn, and turns the last mouse position
// over it into data coordinates.
using System.Drawing;
using System.Windows.Forms;
using ScottPlot.Control;

namespace ScottPlot
{
    public class FormsPlot : UserControl
    {
        private bool _lowQuality;
        private Point _mouseLocation;

        public Plot Plot { get; } = new Plot();

        public Configuration Configuration { get; } = new Configuration();

        public FormsPlot()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
        }

        /// <summary>
        /// Redraws the plot now; low quality draws without anti-aliasing. Rendering runs on the UI
        /// thread here, so there is never a render in progress to skip.
        /// </summary>
        public void Refresh(bool lowQuality = false, bool skipIfCurrentlyRendering = false)
        {
            _lowQuality = lowQuality;
            base.Refresh();
        }

        /// <summary>Data coordinates under the mouse, from its last position over the control.</summary>
        public (double x, double y) GetMouseCoordinates()
        {
            return Plot.GetCoordinate(_mouseLocation);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            _mouseLocation = e.Location;
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _mouseLocation = e.Location;
            base.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Plot.Render(e.Graphics, ClientSize, _lowQuality);
            base.OnPaint(e);
        }
    }
}
