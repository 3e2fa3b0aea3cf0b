/*
 * Shows one plot in a resizable tool window. LoadAutoCorrWfrm empties the panel, builds a new plot
 * docked to fill it, sets up its axes and loads the waveform. MarkAutoCorrPeaks then draws markers
 * on that same plot, so it must be called after a load, because `_plot` stays null until then.
 * NeverClose makes a user close hide the window rather than close it, so the caller can show it
 * again.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Holds a trace index, a z coordinate and a text label, all set once by the constructor.
    /// </summary>
    internal class WaterfallTraceLabel
    { 
        public int trace;
        public float zCoord;
        public string label;
        public WaterfallTraceLabel(int idx, float z, string text)
        {
            trace = idx;
            zCoord = z;
            label = text;
        }
    }

    public partial class PlotInfoDlg : Form
    {
        /// <summary>
        /// Created anew by each LoadAutoCorrWfrm call and read by MarkAutoCorrPeaks.
        /// </summary>
        protected CustomPlot _plot = null;
        private bool _neverClose;

        public PlotInfoDlg()
        {
            InitializeComponent();
        }

        // *****************************************************************
        // Properties
        // *****************************************************************
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        // *****************************************************************
        // Public Methods
        // *****************************************************************
        public void ClearPlots()
        {
            pnlPlot.Controls.Clear();
        }

        /// <summary>
        /// Replaces any earlier plot with a fresh one. The initial view spans 0 to 4 seconds on X
        /// and -1 to 1 on Y, with Y kept symmetric about zero when zooming. The whole array is
        /// loaded as the data, using its length as the point count together with `delta` and
        /// `first`.
        /// </summary>
        public void LoadAutoCorrWfrm(float[] wfrm, float delta, float first)
        {
            ClearPlots();

            _plot = new CustomPlot();
            _plot.Name = "plot";
            pnlPlot.Controls.Add(_plot);
            _plot.Dock = DockStyle.Fill;

            _plot.BeginUpdate();
            QuavirexPlotSetup.SetupXYPlot(_plot);
            _plot.SetCoordinateNames(new string[] { "Time", "Amp" });

            _plot.XAxis = new TimeAxis();
            _plot.XAxis.DisableContextMenuFeature(Axis.ContextMenuFeatures.Time);
            ((TimeAxis)_plot.XAxis).TimeDisplay = TimeAxis.TimeUnits.Seconds;
            _plot.XAxisLabel = Properties.Resources.Time;
            _plot.AutoScaleYAxisToXAxisRange = true;

            ((NumericAxis)_plot.YAxis).SymmetricAboutZero = true;
            ((NumericAxis)_plot.YAxis).ZoomMode = Axis.ZoomMethod.FixedCenter;

            _plot.YAxis.SetFixedScale(-1.0, 1.0, false);
            _plot.XAxis.SetFixedScale(0, 4.0, false);
            _plot.XAxis.LimitZoomPan = true;
            _plot.YAxis.LimitZoomPan = true;

            _plot.CursorMode = PlotCursorMode.Differential;
            _plot.EndUpdate();

            Data1Num data = new Data1Num();
            data.Populate(wfrm.Length, wfrm, delta, first);
            _plot.SetData(data);

            _plot.ClearActiveOverlays();
            _plot.Visible = true;
        }

        public void MarkAutoCorrPeaks(QUAVIREX.Calculations.Peak[] pks)
        {
            _plot.ClearActiveOverlays();

            // With a null or empty array the plot ends up with no markers, because the overlays
            // were cleared just above.
            if(pks != null && pks.Length != 0)
            {
                for (int i = 0; i < pks.Length; ++i)
                {
                    // Each peak gets its own X-axis marker, named by its index ("pk_0", "pk_1", …)
                    // and placed at the peak's coordinate.
                    MarkerOverlay marker = new MarkerOverlay("pk_" + i.ToString(), PlotAxis.X, MarkerOverlay.CoordinateType.Absolute);
                    marker.SetMarkerCoordinates(new float[] { pks[i].Coordinate });
                    marker.MarkerColor = Color.Green;
                    _plot.AddActiveOverlay(marker);
                }
            }
        }

    
        public bool NeverClose
        {
            get { return _neverClose; }
            set { _neverClose = value; }
        }

        /// <summary>
        /// A close requested through application exit is always allowed. Only a user close is
        /// cancelled and turned into Hide, and only when NeverClose is set; any other close reason
        /// goes ahead normally.
        /// </summary>
        private void PlotInfoDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;

            if (_neverClose && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
