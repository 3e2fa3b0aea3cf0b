/*
 * Draws a modal-analysis frequency plot: measured and reconstructed FRF magnitude traces against
 * frequency, stability-diagram symbols on a secondary axis, and one vertical marker per calculated
 * mode shape. The constructor sets up the axes and two bottom-pane text overlays, and the cursor
 * overlay fills its text through a notification callback. Each Set* call adds traces and takes the
 * next trace-attribute slot from a shared counter. ClearData empties the data, the mode-shape map
 * and that counter together. SelectCalculatedModeShape recolours the markers stored by
 * SetCalculatedModeShapes, so it has an effect only after them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
    public class ModalOverallPlot : QuavirexPlotXYY
    {
        /// <summary>
        /// Bottom-pane overlay whose two lines of coordinate names and values are produced by
        /// OvlyCursorNotificationCatcher whenever the cursor moves.
        /// </summary>
        protected MeasurementOverlay _ovlyCursor;
        /// <summary>
        /// Bottom-pane overlay with no callback; it is hidden on ClearData and when
        /// SelectCalculatedModeShape finds no matching mode.
        /// </summary>
        protected MeasurementOverlay _ovlyMarker;

        /// <summary>
        /// Four-space indent put before the value line in the cursor overlay text.
        /// </summary>
        protected const string _PAD = "    ";

        /// <summary>
        /// Mode shapes and their plot markers, keyed by center frequency, so two shapes with the
        /// same center frequency cannot both be stored.
        /// </summary>
        private Dictionary<double, OverallModeShapeOverlay> _markerOverlays;
        /// <summary>
        /// Marker last highlighted in black, or null when the latest selection matched no mode
        /// shape.
        /// </summary>
        private MarkerOverlay _selectedMarkerOverlay;
        /// <summary>
        /// Index of the next trace-attribute slot; each added trace uses the current value and
        /// advances it, and ClearData resets it to 0 (the defaults hold 80 slots).
        /// </summary>
        private int _attributeIdx = 0;

        private IContainer components;

        public ModalOverallPlot()
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
            // Runs before the dictionary below is created; the setup does not touch it.
            SetupModalStabilityPlot();
            _markerOverlays = new Dictionary<double, OverallModeShapeOverlay>();
            _selectedMarkerOverlay = null;
        }
        private void SetupModalStabilityPlot()
        {
            CursorMode = PlotCursorMode.Rectanglar;
            CursorDisplayMode = PlotCursorDisplayMode.ScaledToMatchScreen;
            BackColor = QuavirexPlotSetup.ColorBackground;
            CursorLineWidth = 2;
            CursorFlag = PlotCursorFlagType.Diamond;
            ReferenceCursorFlag = PlotCursorFlagType.Cross;
            CursorLineLength = 0;
            CursorFlagSize = 10;
            LineWidth = 2;
            ShowAxisClickLimits = false;
            string[] names = { "Freq", "Mag" };
            SetCoordinateNames(names);

            // Both measurement overlays below sit in the bottom pane, whose width is sized from
            // the sizing string.
            EnableMeasurementOverlay(MeasurementOverlays.MarkPointCoordinates);
            OverlayPane pane = GetOverlayPane(OverlayPaneType.Bottom);
            pane.SizingString = "FRF Start:";
            pane.ShowFrame = false;

            //Coordinate Overlay
            SetAxisCursInfoFormat(PlotAxis.XAxis, "0.0000");
            SetAxisCursInfoFormat(PlotAxis.YAxis, "0.0000");
            _ovlyCursor = new MeasurementOverlay("cursor");
            string[] emptyText = { " " };
            _ovlyCursor.SetText(1, emptyText);
            // Each overlay starts with one blank line, so the pane keeps its height before any
            // cursor text arrives.
            _ovlyCursor.SkipLines = 1;
            _ovlyCursor.PaneBottom = true;
            _ovlyCursor.TextAlignment = StringAlignment.Near;
            _ovlyCursor.SizingString = "AMP - X / AMP - Y";
            _ovlyCursor.NotifyCallback = OvlyCursorNotificationCatcher;
            // Only cursor-location and tooltip updates reach the callback; other update kinds
            // leave the text as it was.
            _ovlyCursor.NotifyFilter = MeasurementOverlay.OverlayUpdates.CursorLocation | MeasurementOverlay.OverlayUpdates.TooltipValid;
            AddMeasurementOverlay(OverlayPaneType.Bottom, _ovlyCursor);

            _ovlyMarker = new MeasurementOverlay("marker");
            emptyText = new string[] { " " };
            _ovlyMarker.SetText(1, emptyText);
            _ovlyMarker.SkipLines = 1;
            _ovlyMarker.PaneBottom = true;
            _ovlyMarker.TextAlignment = StringAlignment.Near;
            _ovlyMarker.SizingString = "AMP - X / AMP - Y";
            AddMeasurementOverlay(OverlayPaneType.Bottom, _ovlyMarker);

            this.AllowDrop = false;
            this.AutoScaleYAxisToXAxisRange = true;

            this.AutoScaleYYAxisToXAxisRange = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.YYAxisTickLabelsVertical = false;
            this.YYAxisLabel = "   ";
            // The secondary axis carries model orders from the stability data; its blank label and
            // colour, the same as the background set just above, keep it out of sight.
            this.YYAxisColor = System.Drawing.SystemColors.ControlLightLight;
            this.YYAxis.LimitZoomPan = true;
            this.YYAxis.IncludeInRange(0, false);

            // The primary axis is fixed at 0 to 1.2 for normalized magnitude, leaving headroom
            // above a peak of 1.
            this.YAxis.SetFixedScale(0, 1.2, false);
            this.YAxis.Maximum = 1.2;
            this.YAxisLabel = "Normalized";
            this.YAxisColor = System.Drawing.Color.Black;
            this.YAxis.LimitZoomPan = true;

            this.XAxisLabel = "Frequency (Hz)";
            this.XAxis.LimitZoomPan = true;

            //Default Attributes
            base.SetDefaultAttributes(new TraceAttributes[80]);
        }

        /// <summary>
        /// Clear the overlay and all of the data plots.
        /// </summary>
        public void ClearData()
        {
            // Clear data
            base.ClearData(true);
            _markerOverlays.Clear();
            if (_ovlyMarker != null) { _ovlyMarker.Hidden = true; }
            _attributeIdx = 0;
        }

        /// <summary>
        /// Adds the measured FRF as an orange-red trace, cut to the bins below opticalFMax, with
        /// the first bin dropped, and labels the Y axis with form and units.
        /// </summary>
        public void SetFRF(double[] frfMag, double deltaFreq, double opticalFMax, double[] binFreqs, string form, string units)
        {
            TraceAttributes attr = new TraceAttributes();
            attr.LineColor = Color.OrangeRed;
            base.SetAttributeSet(_attributeIdx, attr);
            _attributeIdx += 1;

            // Bin count up to the optical maximum, truncated; for example 2000 / 0.5 gives 4000.
            // Resize trims longer arrays or pads shorter ones with zeros, and it replaces only the
            // local references, so the caller's arrays keep their length.
            int nbins = (int)(opticalFMax / deltaFreq);
            Array.Resize(ref frfMag, nbins);
            Array.Resize(ref binFreqs, nbins);

            Data2Num data = new Data2Num();
            // Skip(1) removes the first bin from both arrays, so the point count is Length - 1;
            // for 4000 bins that is 3999 points.
            data.Populate(frfMag.Length - 1, DoubleToFloat(binFreqs).Skip(1).ToArray(), DoubleToFloat(frfMag).Skip(1).ToArray());
            this.AddData(data);

            YAxisLabel = form + " " + units;
        }

        /// <summary>
        /// Adds the reconstructed FRF as a dark-green trace and fixes the X axis at 0 to maxFreq
        /// and the Y axis from the smallest magnitude up to 1.2.
        /// </summary>
        public void SetFRFRecon(double[] frfMag, double deltaFreq, double opticalFMax, double[] binFreqs, double minFreq, double maxFreq)
        {
            XAxis.SetFixedScale(0, maxFreq, true);
            YAxis.SetFixedScale(frfMag.Min(), 1.2, true);

            TraceAttributes attr = new TraceAttributes();
            attr.LineColor = Color.DarkGreen;
            base.SetAttributeSet(_attributeIdx, attr);
            _attributeIdx += 1;

            // Frequency limits become bin indices by rounding; with minFreq 10, maxFreq 100 and
            // deltaFreq 0.5, jmin is 20 and jmax is 200, so Take then Skip keeps bins 20 through
            // 199 (180 values).
            int jmin = (int)Math.Round(minFreq / deltaFreq);
            int jmax = (int)Math.Round(maxFreq / deltaFreq);
            double[] freqRange = binFreqs.Take(jmax).Skip(jmin).ToArray();

            int nbins = (int)(opticalFMax / deltaFreq);
            Array.Resize(ref frfMag, nbins);

            Data2Num data = new Data2Num();
            // The point count comes from the magnitude array after resizing to the optical bin
            // count, not from freqRange.
            data.Populate(frfMag.Length, DoubleToFloat(freqRange), DoubleToFloat(frfMag));
            this.AddData(data);
        }

        /// <summary>
        /// Plots the stability diagram as three point-only traces on the secondary axis, with
        /// frequency on X and model order on the secondary Y axis: "d" as diamonds, "f" as
        /// triangles and "s" as six-point stars.
        /// </summary>
        public void SetStabilityData(Dictionary<string, List<QUAVIREX.Modal.Calculations.StabSymbol>> stabSymbols)
        {
            // These one-element zero arrays stay in use when a symbol list is empty, so that trace
            // still gets a single point at (0, 0).
            float[] orders = new float[1];
            float[] freqs = new float[1];

            //Diamond data...
            TraceAttributes attrDu = new TraceAttributes();
            attrDu.LineMode = TraceAttributes.LineStyle.None;
            attrDu.ShowPoints = true;
            attrDu.PointColor = Color.DeepSkyBlue;
            attrDu.PointShape = TraceAttributes.PointShapeType.Diamond;
            attrDu.PointSize = 5;
            base.SetAttributeSet(_attributeIdx, attrDu);
            _attributeIdx += 1;

            // Expects stabSymbols to contain the key; the list read here is used without a null
            // check.
            stabSymbols.TryGetValue("d", out List<QUAVIREX.Modal.Calculations.StabSymbol> diamonds);
            if (diamonds.Count > 0)
            {
                orders = DoubleToFloat(diamonds.Select(d => d.order).ToArray());
                freqs = DoubleToFloat(diamonds.Select(d => d.freq).ToArray());
            }

            Data2Num data1 = new Data2Num();
            data1.Populate(orders.Length, freqs, orders);
            data1.AlternateAxis = true;

            this.AddData(data1);

            //Triangle data
            TraceAttributes attrTu = new TraceAttributes();
            attrTu.LineMode = TraceAttributes.LineStyle.None;
            attrTu.ShowPoints = true;
            attrTu.PointColor = Color.DeepSkyBlue;
            attrTu.PointShape = TraceAttributes.PointShapeType.Triangle;
            attrTu.PointSize = 5;
            base.SetAttributeSet(_attributeIdx, attrTu);
            _attributeIdx += 1;

            // Reset to the one-point default so the triangle trace never reuses the diamond
            // arrays.
            orders = new float[1];
            freqs = new float[1];
            stabSymbols.TryGetValue("f", out List<QUAVIREX.Modal.Calculations.StabSymbol> triangles);
            if (triangles.Count > 0)
            {
                orders = DoubleToFloat(triangles.Select(f => f.order).ToArray());
                freqs = DoubleToFloat(triangles.Select(f => f.freq).ToArray());
            }

            Data2Num data2 = new Data2Num();
            data2.Populate(orders.Length, freqs, orders);
            data2.AlternateAxis = true;
            this.AddData(data2);

            //Star data
            TraceAttributes attrSu = new TraceAttributes();
            attrSu.LineMode = TraceAttributes.LineStyle.None;
            attrSu.ShowPoints = true;
            attrSu.PointColor = Color.DeepSkyBlue;
            attrSu.PointShape = TraceAttributes.PointShapeType.Star6;
            attrSu.PointSize = 5;
            base.SetAttributeSet(_attributeIdx, attrSu);
            _attributeIdx += 1;

            orders = new float[1];
            freqs = new float[1];
            stabSymbols.TryGetValue("s", out List<QUAVIREX.Modal.Calculations.StabSymbol> stars);
            if (stars.Count > 0)
            {
                orders = DoubleToFloat(stars.Select(s => s.order).ToArray());
                freqs = DoubleToFloat(stars.Select(s => s.freq).ToArray());
            }

            Data2Num data3 = new Data2Num();
            data3.Populate(orders.Length, freqs, orders);
            data3.AlternateAxis = true;
            this.AddData(data3);
        }
        /// <summary>
        /// Adds a fixed, non-adjustable X-axis marker at each shape's center frequency, labelled
        /// with two decimals, and records it with its shape for later selection.
        /// </summary>
        public void SetCalculatedModeShapes(List<ModeShape> modeShapes)
        {
            foreach (ModeShape shape in modeShapes)
            {
                MarkerOverlay ovly = new MarkerOverlay("p" + shape.CenterFrequency.ToString(), PlotAxis.XAxis, MarkerOverlay.CoordinateType.General);
                float[] coords = { (float)shape.CenterFrequency };

                ovly.Label = shape.CenterFrequency.ToString("0.00") ?? "";

                ovly.LabelFill = true;
                ovly.SetMarkerCoordinates(coords);
                ovly.MarkerColor = Color.FromArgb(125, Color.DeepSkyBlue);
                ovly.LabelStyle = MarkerOverlay.LabelType.Number;
                ovly.FlagType = PlotCursorFlagType.LineHoriz;
                ovly.FlagSize = 9;
                ovly.LineWidth = 2;
                ovly.Adjustable = false;
                AddActiveOverlay(ovly);

                // Dictionary.Add throws on a center frequency already present, including one left
                // from an earlier call, since only ClearData empties the map.
                _markerOverlays.Add(shape.CenterFrequency, new OverallModeShapeOverlay() { modeShape = shape, markerOverlay = ovly });
            }
        }

        /// <summary>
        /// Highlights in black every marker whose shape's frequency band contains the given shape's
        /// center frequency and returns the others to translucent blue.
        /// </summary>
        public void SelectCalculatedModeShape(ModeShape shape)
        {
            //Reset all markers to have a marker color of light blue and line width of 2
            foreach(KeyValuePair<double, OverallModeShapeOverlay> entry in _markerOverlays)
            {
                ModeShape ms = entry.Value.modeShape;
                // All bounds are rounded to three decimals before comparing, so a minimum of
                // 49.9996 and a center of 50.0001 both become 50.000 and count as inside the band.
                if (Math.Round(ms.MinFrequency, 3) > Math.Round(shape.CenterFrequency, 3) ||
                    Math.Round(ms.MaxFrequency,3) < Math.Round(shape.CenterFrequency, 3))
                {
                    _selectedMarkerOverlay = entry.Value.markerOverlay;
                    _selectedMarkerOverlay.MarkerColor = Color.FromArgb(125, Color.DeepSkyBlue);
                    _selectedMarkerOverlay.LineWidth = 2;
                }
               
            }
            // Cleared so that, after the second loop, null means no band contained the center
            // frequency.
            _selectedMarkerOverlay = null;

            //Highlight the one that is the correct.
            foreach (KeyValuePair<double, OverallModeShapeOverlay> entry in _markerOverlays)
            {
                ModeShape ms = entry.Value.modeShape;
                if (Math.Round(ms.MinFrequency, 3) <= Math.Round(shape.CenterFrequency, 3) &&
                    Math.Round(ms.MaxFrequency, 3) >= Math.Round(shape.CenterFrequency, 3))
                {
                    // If several bands contain the frequency, all turn black and the field ends on
                    // the last one in the iteration order.
                    _selectedMarkerOverlay = entry.Value.markerOverlay;
                    _selectedMarkerOverlay.MarkerColor = Color.Black;
                    _selectedMarkerOverlay.LineWidth = 2;
                }
            }

            if (_selectedMarkerOverlay == null) { _ovlyMarker.Hidden = true; }
        }
        #region Math
        /// <summary>
        /// Narrows each value to single precision for the plot data calls; values outside float
        /// range become infinity.
        /// </summary>
        private static float[] DoubleToFloat(double[] d)
        {
            float[] arr = new float[d.Length];
            for (int i = 0; i < d.Length; i++)
            {
                arr[i] = (float)d[i];
            }
            return arr;
        }
        #endregion
        #region Overlay Notifications
        /// <summary>
        /// Builds the cursor overlay text: a names line such as "Freq / Mag" and a value line with
        /// the formatted cursor coordinates, both joined by " / ". It always returns true.
        /// </summary>
        protected virtual bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
        {
            hide = false;

            if (oInfo is NotifyInfoCursor)
            {
                string[] axisFormats = new string[2];
                this.GetAxisCursInfoFormat(PlotAxis.XAxis, out axisFormats[0]);
                this.GetAxisCursInfoFormat(PlotAxis.YAxis, out axisFormats[1]);

                string[] coordinateNames = new string[3] { string.Empty, string.Empty, string.Empty };
                object[] cursorLocation = new object[3];
                string[] locationTags = new string[3] { string.Empty, string.Empty, string.Empty };

                this.GetCoordinateNames(out coordinateNames);
                this.GetCursorTransf(out cursorLocation[0], out cursorLocation[1], out cursorLocation[2]);

                lines = 0;

                lines = 0;
                // With no cursor location, lines stays 0 and an empty text array is returned.
                if (cursorLocation[0] != null)
                {
                    this.GetCoordinateStrings(cursorLocation, out locationTags);
                    lines += 2;
                }
                text = new string[lines];

                int idx = 0;
                if (cursorLocation[0] != null)
                {
                    // Dimensions decides how many names and values are joined; index 0 adds the
                    // pad and each later index adds the separator first.
                    for (int i = 0; i < Dimensions; ++i)
                    {
                        if (i == 0) { text[idx + 1] += _PAD; }

                        if (i > 0)
                        {
                            // Add space for MouseOver values
                            text[idx + 0] += " / ";
                            text[idx + 1] += " / ";
                        }
                        text[idx + 0] += coordinateNames[i];
                        text[idx + 1] += locationTags[i];
                    }
                    idx += 2;
                }
            }
            else
            {
                lines = 0;

                // For any other notification the overlay shows one blank line and is hidden.
                lines = 1;
                text = new string[] { " " };

                hide = true;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Returns a copy of the control as currently drawn; the caller owns the image.
        /// </summary>
        public Image GetBasePlot()
        {
            ImageFormat format = ImageFormat.Png;
            Image image = null;
            Bitmap bitmap = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
            this.DrawToBitmap(bitmap, this.ClientRectangle);
            using (System.IO.MemoryStream m = new System.IO.MemoryStream())
            {
                // Round-trips through PNG in memory, and copying into a new Bitmap detaches the
                // result from the stream, which Image.FromStream needs to stay open for as long as
                // the image is used.
                bitmap.Save(m, format);
                using (Image loaded = Image.FromStream(m))
                {
                    image = new Bitmap(loaded);
                }
            }
            return image;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Private Classes
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        /// <summary>
        /// Pairs a calculated mode shape with the marker drawn for it, so selection can test the
        /// shape's frequency band and restyle its marker.
        /// </summary>
        private struct OverallModeShapeOverlay
        {
            public ModeShape modeShape;
            public MarkerOverlay markerOverlay;
        }
        #endregion
    }
}
