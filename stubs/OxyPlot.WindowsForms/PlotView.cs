// Stand-in for OxyPlot.WindowsForms.PlotView: a Windows Forms control showing a real OxyPlot.Core
// PlotModel. Setting Model attaches the model to the view and updates it; painting fills the model's
// background and has the model render itself through a GDI+ render context. The cursors are the ones
// the model asks for while panning or zooming; there is no mouse tracker or zoom rectangle.
using System.Drawing;
using System.Windows.Forms;

namespace OxyPlot.WindowsForms
{
    public class PlotView : Control, IPlotView
    {
        private PlotModel _model;

        public PlotView()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
        }

        public PlotModel Model
        {
            get { return _model; }
            set
            {
                if (_model == value)
                {
                    return;
                }

                if (_model != null)
                {
                    ((IPlotModel)_model).AttachPlotView(null);
                }

                _model = value;
                if (_model != null)
                {
                    ((IPlotModel)_model).AttachPlotView(this);
                }

                InvalidatePlot(true);
            }
        }

        public Cursor PanCursor { get; set; }

        public Cursor ZoomHorizontalCursor { get; set; }

        public Cursor ZoomRectangleCursor { get; set; }

        public Cursor ZoomVerticalCursor { get; set; }

        #region IPlotView

        PlotModel IPlotView.ActualModel => _model;

        Model IView.ActualModel => _model;

        IController IView.ActualController => null;

        OxyRect IView.ClientArea => new OxyRect(0, 0, ClientSize.Width, ClientSize.Height);

        /// <summary>Updates the model (and its data when asked) and repaints.</summary>
        public void InvalidatePlot(bool updateData)
        {
            if (_model != null)
            {
                lock (_model.SyncRoot)
                {
                    ((IPlotModel)_model).Update(updateData);
                }
            }

            Invalidate();
        }

        void IView.SetCursorType(CursorType cursorType)
        {
            switch (cursorType)
            {
                case CursorType.Pan:
                    Cursor = PanCursor;
                    break;
                case CursorType.ZoomRectangle:
                    Cursor = ZoomRectangleCursor;
                    break;
                case CursorType.ZoomHorizontal:
                    Cursor = ZoomHorizontalCursor;
                    break;
                case CursorType.ZoomVertical:
                    Cursor = ZoomVerticalCursor;
                    break;
                default:
                    Cursor = Cursors.Arrow;
                    break;
            }
        }

        void IView.HideZoomRectangle()
        {
        }

        void IView.ShowZoomRectangle(OxyRect rectangle)
        {
        }

        void IPlotView.HideTracker()
        {
        }

        void IPlotView.ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        void IPlotView.SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_model == null)
            {
                e.Graphics.Clear(BackColor);
                return;
            }

            lock (_model.SyncRoot)
            {
                OxyColor background = _model.Background.IsVisible() ? _model.Background : OxyColor.FromArgb(BackColor.A, BackColor.R, BackColor.G, BackColor.B);
                e.Graphics.Clear(Color.FromArgb(background.A, background.R, background.G, background.B));
                ((IPlotModel)_model).Render(new GraphicsRenderContext(e.Graphics), new OxyRect(0, 0, ClientSize.Width, ClientSize.Height));
            }
        }
    }
}
