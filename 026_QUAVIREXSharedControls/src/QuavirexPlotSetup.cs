/*
 * Holds the shared plot sizes and colour scheme and applies them to plot controls, with one static
 * method per plot kind. SetupXYPlot sets trace attributes, cursors, colours and zoom for a
 * QuavirexPlotXY. The orbit, path, spectrum, waveform, trend and transient setups each call it
 * first and then change axes, labels and coordinate names, so their settings override the base
 * ones. SetupCascadePlot plays the same base role for QuavirexPlotCascade, and
 * SetupSpectrumCascadePlot builds on it. Amplitude labels come from the Roi's calculation
 * container when one is present.
 */
using System;
using System.Drawing;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls.Properties;



namespace QUAVIREX.Shared.Controls
{
    public class QuavirexPlotSetup
    {
        /// <summary>
        /// Width by height: the XY composite is 1000 wide and 300 high, while the orbit and path
        /// composites are square.
        /// </summary>
        public static readonly Size COMPOSITE_XY_SIZE = new Size(1000, 300);
        public static readonly Size COMPOSITE_ORBIT_SIZE = new Size(500, 500);
        public static readonly Size COMPOSITE_PATH_SIZE = new Size(500, 500);
        public static readonly int MIN_PLOT_DIMENSION = 250;

        public static readonly Color ColorBackground = Color.White;
        public static readonly Color ColorPrimaryTrace = Color.FromArgb(79, 129, 189);
        public static readonly Color ColorDetailTrace = Color.FromArgb(178, 162, 199);
        public static readonly Color ColorCursors = Color.FromArgb(200, 102, 99);
        public static readonly Color ColorPlaybackMarker = Color.FromArgb(0, 244, 33);
        public static readonly Color ColorSpecLimitMarkers = Color.FromArgb(77, 117, 77);
        public static readonly Color ColorAxes = Color.FromArgb(32, 31, 53);
        public static readonly Color ColorLocateOverlay = Color.FromArgb(155, 187, 89);
        public static readonly Color ColorPlotOrientBackground = SystemColors.ControlLight;
        public static readonly Color ColorPlotOrientForeground = SystemColors.ControlDarkDark;
        public static readonly Color ColorSpecFreqSyncMarker = Color.DarkOrange;
        public static readonly Color ColorCascadeTrace = Color.FromArgb(62, 120, 179);
        public static readonly Color ColorCascadeActiveTrace = Color.FromArgb(17, 99, 183);

        /// <summary>
        /// The trace attribute arrays below are sized from this array's length, so adding or
        /// removing a colour resizes them without any other edit.
        /// </summary>
        public static readonly Color[] ColorOverlayTraces = new Color[]
            {
                Color.FromArgb(157, 64, 61),
                Color.FromArgb(126, 153, 71),
                Color.FromArgb(104, 80, 132),
                Color.FromArgb(5, 140, 162),
                Color.FromArgb(203, 133, 55),
                Color.FromArgb(191, 79, 76),
                Color.FromArgb(154, 186, 88),
                Color.FromArgb(127, 99, 161),
                Color.FromArgb(74, 171, 197),
                Color.FromArgb(246, 149, 69),
            };


        /// <summary>
        /// Standard plot look for most (line) plots
        /// </summary>
        /// <param name="plot"></param>
        public static void SetupXYPlot(QuavirexPlotXY plot)
        {
            // One primary trace plus one per overlay colour: with the ten colours here the array
            // holds 11 entries, index 0 for the primary and index i + 1 for overlay colour i.
            var attribs = new TraceAttributes[1 + ColorOverlayTraces.Length];
            attribs[0] = new TraceAttributes(ColorPrimaryTrace, Color.Black, ColorPrimaryTrace, TraceAttributes.LineStyle.PointToPoint);
            for (int i = 0; i < ColorOverlayTraces.Length; ++i)
                attribs[i + 1] = new TraceAttributes(ColorOverlayTraces[i], Color.Black, ColorOverlayTraces[i], TraceAttributes.LineStyle.PointToPoint);
            plot.SetDefaultAttributes(attribs);

            plot.AttributesByTraceIndex = true;         // defined attributes are per trace, not per coordinate type
            plot.BackColor = ColorBackground;
            plot.CursorColor = ColorCursors;
            plot.HarmonicCursorColor = ColorCursors;
            plot.CursorLineWidth = 2;
            plot.CursorFlag = PlotCursorFlagType.Circle_Filled;
            plot.ReferenceCursorFlag = PlotCursorFlagType.Square_Filled;
            plot.CursorLineLength = 0;
            plot.CursorFlagSize = 10f;
            plot.LineWidth = 2;
            plot.AxisColor = ColorAxes;
            plot.GridColor = ColorAxes;

            plot.CursorDisplayMode = PlotCursorDisplayMode.None;
            plot.CursorMode = PlotCursorMode.Single;
            plot.CursorSnapMode = PlotCursorSnapMode.DropToPoint;

            // The "0.00" pattern shows cursor readouts with two decimals, so 3.14159 appears as
            // 3.14.
            plot.SetAxisCursInfoFormat(PlotAxis.X, "0.00");
            plot.SetAxisCursInfoFormat(PlotAxis.Y, "0.00");

            plot.AreaZoom = QuavirexPlot.AreaZoomMode.Area;
            plot.TraceArrowWrap = true;
        }

        /// <summary>
        /// Both axes carry the same waveform amplitude unit, are made symmetric about zero and
        /// scale together. A null roi, or one without a calculation container, leaves the axis
        /// labels as they were.
        /// </summary>
        public static void SetupOrbitPlot(QuavirexPlotXY plot, Roi roi)
        {
            SetupXYPlot(plot);
            if (roi != null && roi.CalculationContainer != null)
            {
                var amplDescription = roi.CalculationContainer.WfrmAmplUnitString(false, AmpDisplayUnit.None);
                plot.XAxisLabel = "X - " + amplDescription;
                plot.YAxisLabel = "Y - " + amplDescription;
            }
            plot.CursorCrosshair = true;

            // The casts that follow need the plot's current axes to be NumericAxis, because this
            // method keeps the existing axis objects instead of creating new ones; any other axis
            // type throws InvalidCastException.
            plot.SetCoordinateNames(new string[] { "Amp - X", "Amp - Y" });
            ((NumericAxis)plot.XAxis).SymmetricAboutZero = true;
            ((NumericAxis)plot.YAxis).SymmetricAboutZero = true;
            plot.AxesScaleTogether = true;   // non-square plots will have each axis in the center area scaled equally

            plot.XAxis.LimitZoomPan = true;
            plot.YAxis.LimitZoomPan = true;
        }

        /// <summary>
        /// Follows the orbit setup, except that the label unit comes from
        /// TransPathWfrmAmplUnitString and the axes are not made symmetric about zero.
        /// </summary>
        public static void SetupPathPlot(QuavirexPlotXY plot, Roi roi)
        {
            SetupXYPlot(plot);

            if (roi != null && roi.CalculationContainer != null)
            {
                var amplDescription = roi.CalculationContainer.TransPathWfrmAmplUnitString(false, AmpDisplayUnit.None);
                plot.XAxisLabel = "X - " + amplDescription;
                plot.YAxisLabel = "Y - " + amplDescription;
            }
            plot.CursorCrosshair = true;

            plot.SetCoordinateNames(new string[] { "Amp - X", "Amp - Y" });
            plot.AxesScaleTogether = false; // unlike Orbit plots, both axes are scaled independently and can be different

            plot.XAxis.LimitZoomPan = true;
            plot.YAxis.LimitZoomPan = true;
        }

        /// <summary>
        /// Both axes are replaced below, so any settings on the plot's previous axis objects are
        /// dropped.
        /// </summary>
        public static void SetupSpectrumPlot(QuavirexPlotXY plot, Roi roi)
        {
            SetupXYPlot(plot);

            plot.SetCoordinateNames(new string[] { "Freq", "Amp" });

            plot.YAxis = new PositiveAxis();
            plot.XAxis = new FrequencyAxis();
            plot.XAxisLabel = Resources.Frequency;

            // Units are taken only from a roi whose calculation succeeded; otherwise the Y label
            // stays as it was and the new frequency axis keeps its own default display unit.
            if (roi != null && roi.CalculationState == ROICalcState.Success
                && roi.CalculationContainer != null)
            {
                // A plot 260 pixels high asks the container for the short label; one 261 pixels
                // high gets the full label.
                bool shortY = plot.Height <= 260;   // if height is smaller conserve space by shortening labels
                plot.YAxisLabel = roi.CalculationContainer.SpecAmplUnitString(shortY, AmpDisplayUnit.None, false);
                // Any unit other than Hz is shown as Cpm.
                if (roi.CalculationContainer.FreqUnits == enFreqUnits.Hz)
                    ((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
                else
                    ((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
            }

            // These flags land on the new axis objects created above; setting them before the
            // replacement would have configured the discarded axes.
            plot.XAxis.LimitZoomPan = true;
            plot.YAxis.LimitZoomPan = true;
        }

        /// <summary>
        /// symmetricAboutZero defaults to true and is applied to the existing Y axis, which must be
        /// a NumericAxis; only the X axis is replaced, by a TimeAxis shown in seconds.
        /// </summary>
        public static void SetupWaveformPlot(QuavirexPlotXY plot, Roi roi, bool symmetricAboutZero = true)
        {
            SetupXYPlot(plot);

            if (roi != null && roi.CalculationContainer != null)
            {
                plot.YAxisLabel = roi.CalculationContainer.WfrmAmplUnitString(false, AmpDisplayUnit.None);
            }

            plot.SetCoordinateNames(new string[] { "Time", "Amp" });
            plot.XAxis = new TimeAxis();
            ((TimeAxis)plot.XAxis).TimeDisplay = TimeAxis.TimeUnits.Seconds;
            plot.XAxisLabel = Resources.Time;

            plot.AutoScaleYAxisToXAxisRange = true;
            ((NumericAxis)plot.YAxis).SymmetricAboutZero = symmetricAboutZero;
            ((NumericAxis)plot.YAxis).ZoomMode = Axis.ZoomMethod.FixedCenter;

            plot.XAxis.LimitZoomPan = true;
            plot.YAxis.LimitZoomPan = true;
        }

        /*
         * Represents a trend plot with the added logic of Y axis autoscaling on zoom, and pan
        */
        public static void SetupTrendPlot(QuavirexPlotXY plot, Roi roi)
        {
            // PointColor is copied from LineColor after the base setup has run, so the points take
            // the line colour the plot reports at this moment.
            SetupXYPlot(plot);
            plot.ShowDataPoints = true;
            plot.PointColor = plot.LineColor;
            plot.PointSize = 3;

            plot.SetCoordinateNames(new string[] { "Time", "Amp" });
            // Unlike the waveform setup, no display unit is set on this axis and the Y axis
            // symmetry is left as it was.
            plot.XAxis = new DateTimeAxis();
            plot.XAxisLabel = Resources.Time;

            plot.AutoScaleYAxisToXAxisRange = true;
            ((NumericAxis)plot.YAxis).ZoomMode = Axis.ZoomMethod.FixedCenter;

            plot.XAxis.LimitZoomPan = true;
            plot.YAxis.LimitZoomPan = true;
        }

        public static void SetupTransientPlot(QuavirexPlotXY plot, Roi roi)
        {
            SetupXYPlot(plot);

            // Attributes come in pairs of main trace and detail trace, replacing the base setup's
            // array: 2 × (1 + 10) = 22 entries. Index 0 is the primary and 1 its detail; overlay i
            // goes to 2 + 2i and its detail to 3 + 2i, so overlay 0 uses indices 2 and 3 and
            // overlay 9 uses 20 and 21. Every detail entry uses ColorDetailTrace.
            TraceAttributes[] attribs = new TraceAttributes[2 * (1 + ColorOverlayTraces.Length)];
            attribs[0] = new TraceAttributes(ColorPrimaryTrace, Color.Black, ColorPrimaryTrace, TraceAttributes.LineStyle.PointToPoint);
            attribs[1] = new TraceAttributes(ColorDetailTrace, Color.Black, ColorDetailTrace, TraceAttributes.LineStyle.PointToPoint);
            for (int i = 0; i < ColorOverlayTraces.Length; ++i)
            {
                attribs[2 + (i * 2 + 0)] = new TraceAttributes(ColorOverlayTraces[i], Color.Black, ColorOverlayTraces[i], TraceAttributes.LineStyle.PointToPoint);
                attribs[2 + (i * 2 + 1)] = new TraceAttributes(ColorDetailTrace, Color.Black, ColorDetailTrace, TraceAttributes.LineStyle.PointToPoint);
            }
            plot.SetDefaultAttributes(attribs);

            if (roi != null && roi.CalculationContainer != null)
            {
                plot.YAxisLabel = roi.CalculationContainer.WfrmAmplUnitString(false, AmpDisplayUnit.None);
            }

            plot.SetCoordinateNames(new string[] { "Time", "Amp" });
            plot.XAxis = new TimeAxis();
            plot.XAxis.DisableContextMenuFeature(Axis.ContextMenuFeatures.Time);
            ((TimeAxis)plot.XAxis).TimeDisplay = TimeAxis.TimeUnits.Seconds;
            plot.XAxisLabel = Resources.Time;

            plot.AutoScaleYAxisToXAxisRange = true;
            ((NumericAxis)plot.YAxis).ZoomMode = Axis.ZoomMethod.FixedCenter;

            plot.XAxis.LimitZoomPan = true;
            plot.YAxis.LimitZoomPan = true;
        }

        /// <summary>
        /// Repeats SetupXYPlot's cursor, colour and readout settings for a cascade plot, but with a
        /// single trace attribute whose third colour is ColorBackground instead of the trace
        /// colour, and with no AreaZoom setting.
        /// </summary>
        public static void SetupCascadePlot(QuavirexPlotCascade plot)
        {
            var attribs = new TraceAttributes[1];
            attribs[0] = new TraceAttributes(ColorCascadeTrace, Color.Black, ColorBackground, TraceAttributes.LineStyle.PointToPoint);
            plot.SetDefaultAttributes(attribs);
     
            plot.AttributesByTraceIndex = true;         // defined attributes are per trace, not per coordinate type
            plot.BackColor = ColorBackground;
            plot.CursorColor = ColorCursors;
            plot.HarmonicCursorColor = ColorCursors;
            plot.CursorLineWidth = 2;
            plot.CursorFlag = PlotCursorFlagType.Circle_Filled;
            plot.ReferenceCursorFlag = PlotCursorFlagType.Square_Filled;
            plot.CursorLineLength = 0;
            plot.CursorFlagSize = 10f;
            plot.LineWidth = 2;
            plot.AxisColor = ColorAxes;
            plot.GridColor = ColorAxes;

            plot.CursorDisplayMode = PlotCursorDisplayMode.None;
            plot.CursorMode = PlotCursorMode.Single;
            plot.CursorSnapMode = PlotCursorSnapMode.DropToPoint;

            plot.SetAxisCursInfoFormat(PlotAxis.X, "0.00");
            plot.SetAxisCursInfoFormat(PlotAxis.Y, "0.00");

            plot.TraceArrowWrap = true;
        }

        /// <summary>
        /// Runs the base cascade setup first; the rest of the method then adds area fill, replaces
        /// both axes, fixes the frequency display at Hz and sets the cascade layout values.
        /// </summary>
        public static void SetupSpectrumCascadePlot(QuavirexPlotCascade plot)
        {
            SetupCascadePlot(plot);

            plot.PlotFillMode = TraceAttributes.FillStyle.VerticalArea;

            plot.SetCoordinateNames(new string[] { "Freq", "Amp" });
            plot.YAxis = new PositiveAxis();
            plot.XAxis = new FrequencyAxis();
            ((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
            plot.XAxisLabel = Resources.Frequency;

            plot.YAxisLabel = "Amplitude";
            plot.PointArrowWrap = true;
            plot.AreaZoom = QuavirexPlot.AreaZoomMode.HorzOnly;

            plot.AutoScaleYAxisToXAxisRange = true;


            plot.XAxis.LimitZoomPan = true;
            plot.YAxis.LimitZoomPan = true;

            // Specific to cascade mode for spectrum
            plot.ZAxisLabel = string.Empty;
            plot.LabelTraces2ndLine = false;
            plot.CascadeOverlap = 75;
            plot.CascadeAngle = 25;
            plot.FloorCursor = true;
            plot.HighlightTraceOverrideColor = true;
            plot.HighlightTraceColor = ColorCascadeActiveTrace;
            plot.HighlightCursorTrace = true;   // requires interop to work right, also, flashes when hold highlight color is used.
        }
    }
}
