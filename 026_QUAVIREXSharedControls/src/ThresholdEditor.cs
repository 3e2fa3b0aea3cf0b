/*
 * Shows a 256-bin histogram of 8-bit image bytes on a DevExpress chart, lets the user drag a low
 * and a high marker to set thresholds, and offers an optional vertical brightness slider.
 * Thresholds are kept in fields at 16 times the bin index. They are pushed to the shared
 * ThresholdContainer on mouse release, on Auto and on Reset. The caller must pass image data
 * through SetData before the form loads, because Load builds the histogram from the bins that
 * SetData fills. Load calls SaveState on the container, and FormClosing calls RestoreState when
 * the user declines to keep unsaved edits.
 */
using ImageAccess;
using QUAVIREX.Calculations;
using LorraRex;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// UI dialog used for high-speed mode to set threshold high and low points
    /// </summary>
    public partial class ThresholdEditor : Form
    {
        /// <summary>
        /// Threshold values are held at 16 times the histogram bin index, and GetLowHighPoints
        /// divides by 16 to get bins. So 800 maps to bin 50, and bin 60 maps back to 960.
        /// </summary>
        int _threshold_min;
        int _threshold_max;
        ThresholdSetMode _threshold_setBy;
        byte[] _imageBytes;

        /// <summary>
        /// One count per possible byte value. PrepareData fills it, and BuildHistogram,
        /// PerformAutoCalcs and the marker drag read it.
        /// </summary>
        int[] _bins;

        /// <summary>
        /// Height added above a bin's count when placing a marker, so the triangle sits over the
        /// bar instead of on it.
        /// </summary>
        int _vertOffset;

        ColorSlider sliderBrightness;

        Series _seriesInclude;
        Series _seriesExclude;
        Series _seriesThreshold_Low;
        Series _seriesThreshold_High;
        /// <summary>
        /// The marker being dragged and its series. chart_MouseDown sets them, chart_MouseMove
        /// reads them, and chart_MouseUp clears them.
        /// </summary>
        SeriesPoint _selectedPoint;
        Series _selectedActiveSeries;

        ThresholdContainer _thresholdContainer;
        
        BrightnessChangedDelegate _bcd;
        GetRecordingPropertiesDelegate _grpd;

        /// <summary>
        /// Share of the counted pixels that PerformAutoCalcs accumulates before it picks the high
        /// bin.
        /// </summary>
        const double CUMULATIVE_PERCENT_THRESHOLD = 0.98;
        // skip the timing pixels for thermo like camera
        const int SKIPPED_TIMING_PIXELS = 40;

        /// <summary>
        /// Minimum gap in bins between the low and high markers; the X axis side margins also use
        /// this value.
        /// </summary>
        const int MIN_WIDTH = 2;
        bool _touchUIMode;

        /// <summary>
        /// Constructs the ThresholdEditor form
        /// </summary>
        /// <param name="thresholdContainer"></param>
        /// <param name="imageProvider"></param>
        /// <param name="bcd">The delegate to fire when brightness changes.  The brightness control is only shown
        /// if this is set.</param>
        /// <param name="currentBrightness">The current brightness value.</param>
        public ThresholdEditor(ThresholdContainer thresholdContainer, ImageProvider imageProvider, BrightnessChangedDelegate bcd, int currentBrightness, GetRecordingPropertiesDelegate grpd, bool touchUIMode = false)
        {
            // Picks one of the two designer layouts. Both create the same controls, so later code
            // treats them alike apart from sizes and a few positions.
            _touchUIMode = touchUIMode;

            if (_touchUIMode)
            {
                InitializeComponentTouchUI();

                // These DevExpress settings are static and application-wide, so they stay in
                // effect for other DevExpress controls after this form closes.
                DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
                DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
            }
            else
            {
                InitializeComponent();
            }

            this.MaximizeBox = false;
            this.MinimizeBox = false;
          
            _bcd = bcd;

            _grpd = grpd;

            _thresholdContainer = thresholdContainer;
            // Initial copy of the container's values. Load reads them again, so changes made
            // between construction and showing are picked up.
            _threshold_min = _thresholdContainer.ThresholdLow;
            _threshold_max = _thresholdContainer.ThresholdHigh;
            _threshold_setBy = _thresholdContainer.ThresholdSetBy;

            // BuildHistogram gives "Include" the bins outside the low/high range and "Series 2"
            // the bins inside. Each threshold series holds one draggable marker point.
            _seriesInclude = new Series("Include", ViewType.Bar);
            _seriesInclude.ArgumentDataMember = "arg";
            _seriesInclude.ValueDataMembers.AddRange(new string[] { "Count" });

            _seriesExclude = new Series("Series 2", ViewType.Bar);
            _seriesExclude.ArgumentDataMember = "arg";
            _seriesExclude.ValueDataMembers.AddRange(new string[] { "Count" });

            _seriesThreshold_Low = new Series();
            var PointView = new PointSeriesView();
            PointView.Color = Color.Blue;
            PointView.PointMarkerOptions.Kind = MarkerKind.InvertedTriangle;
            PointView.PointMarkerOptions.Size = _touchUIMode ? 48 : 15;
            _seriesThreshold_Low.View = PointView;

            _seriesThreshold_High = new Series();
            var PointView1 = new PointSeriesView();
            PointView1.Color = Color.Blue;
            PointView1.PointMarkerOptions.Kind = MarkerKind.InvertedTriangle;
            PointView1.PointMarkerOptions.Size = _touchUIMode ? 48 : 15;
            _seriesThreshold_High.View = PointView1;

            // The X axis whole and visual ranges set below are pinned to 0..255, so a chart
            // argument equals a bin index. chart_MouseDown and chart_MouseMove rely on this when
            // they convert the mouse position.
            this.chartControl1.Series.AddRange(new Series[] { _seriesInclude, _seriesExclude, _seriesThreshold_Low, _seriesThreshold_High });

            ((XYDiagram)chartControl1.Diagram).AxisX.Visibility = DevExpress.Utils.DefaultBoolean.True;
            ((XYDiagram)chartControl1.Diagram).AxisX.WholeRange.Auto = false;
            ((XYDiagram)chartControl1.Diagram).AxisX.WholeRange.AutoSideMargins = false;
            ((XYDiagram)chartControl1.Diagram).AxisX.WholeRange.SideMarginsValue = MIN_WIDTH;

            ((XYDiagram)chartControl1.Diagram).AxisX.WholeRange.MinValue = 0;
            ((XYDiagram)chartControl1.Diagram).AxisX.WholeRange.MaxValue = 255;

            ((XYDiagram)chartControl1.Diagram).AxisX.VisualRange.Auto = false;
            ((XYDiagram)chartControl1.Diagram).AxisX.VisualRange.AutoSideMargins = false;
            ((XYDiagram)chartControl1.Diagram).AxisX.VisualRange.SideMarginsValue = MIN_WIDTH;

            ((XYDiagram)chartControl1.Diagram).AxisX.VisualRange.MinValue = 0;
            ((XYDiagram)chartControl1.Diagram).AxisX.VisualRange.MaxValue = 255;

            ((XYDiagram)chartControl1.Diagram).AxisY.Visibility = DevExpress.Utils.DefaultBoolean.False;
            ((XYDiagram)chartControl1.Diagram).AxisX.Visibility = DevExpress.Utils.DefaultBoolean.False;

            chartControl1.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;

            chartControl1.PaletteName = "Histogram";
            chartControl1.CrosshairOptions.ShowCrosshairLabels = false;

            // Together these handlers make markers draggable: down picks a marker, move
            // repositions it, and up commits the thresholds.
            chartControl1.MouseDown += chart_MouseDown;
            chartControl1.MouseMove += chart_MouseMove;
            chartControl1.MouseUp += chart_MouseUp;

            pictureBoxBrightness.Image = imageProvider.GetImageList(enButtonSize.Medium, false).Images[(int)enImageIndexMedium.Brightness];
            sliderBrightness = new ColorSlider(false);
            sliderBrightness.Orientation = Orientation.Vertical;
            sliderBrightness.Location = new Point(7, 59);
            sliderBrightness.Size = new Size(30, 111);
            sliderBrightness.ElapsedInnerColor = Color.FromArgb(126, 213, 177);
            sliderBrightness.ElapsedOuterColor = Color.FromArgb(86, 173, 137);
            sliderBrightness.DrawCenter = true;
            sliderBrightness.BarInnerColor = Color.LightGray;
            sliderBrightness.BarOuterColor = Color.DarkGray;
            // Brightness steps run from -5 to 5, and the Min and Max labels show these bounds.
            sliderBrightness.Minimum = -5;
            sliderBrightness.Maximum = 5;
            sliderBrightness.ThumbPenColor = Color.FromArgb(75, 75, 75);
            sliderBrightness.ThumbSize = _touchUIMode ? 24 : 10;
            sliderBrightness.Value = 0;
            sliderBrightness.ValueChanged += sliderBrightness_ValueChanged;
            sliderBrightness.MouseEnter += sliderBrightness_MouseEnter;
            sliderBrightness.MouseLeave += sliderBrightness_MouseLeave;
            panelBrightness.Controls.Add(sliderBrightness);

            labelBrightnessMin.Text = sliderBrightness.Minimum.ToString();
            labelBrightnessMax.Text = sliderBrightness.Maximum.ToString();


            // Resize chain: the form's Resize sets the outline height, the outline's handler sets
            // the inner panel height, and the inner panel's handler sizes the slider.
            panelBrightness.Resize += panelBrightness_Resize;
            panelBrightnessOutline.Resize += panelBrightnessOutline_Resize;

            panelBrightnessOutline.BackColor = Color.FromArgb(225, 225, 225);

            // ValueChanged is already attached here, so any change event raised by this assignment
            // reaches the brightness delegate.
            sliderBrightness.Value = currentBrightness;
            
            // The brightness controls appear only when a delegate was supplied.
            this.panelBrightness.Visible = _bcd != null;
            this.panelBrightnessOutline.Visible = _bcd != null;

            UpdateControls();
        }

        /// <summary>
        /// Sets the image data used to render the active data on the histogram.
        /// </summary>
        /// <param name="imageBytes"></param>
        public void SetData(byte[] imageBytes)
        {
            // For stereo recordings only the pixels inside the overlap region are kept, copied in
            // their original order. Other recordings, or a missing properties delegate, use the
            // bytes as given.
            RecordingProperties rp = null;

            if (_grpd != null)
            {
                rp = _grpd.Invoke();
            }

            if (rp != null && rp.IsStereo)
            {
                // extract the pixels in the overlap region
                byte[] overlapRegion_imageBytes = new byte[rp.DisplayWidth * rp.DisplayHeight];
                // dest is the write index into the compact buffer. The number of pixels reported
                // inside the overlap must not exceed DisplayWidth*DisplayHeight. If it is smaller,
                // the remaining zero bytes count into bin 0.
                uint dest = 0;
                for (uint i = 0; i < imageBytes.Length; i++)
                {
                    if (!StereoHelperExt.IsPixelOutsideOverlapRegion(i, rp))
                    {
                        overlapRegion_imageBytes[dest] = imageBytes[i];
                        dest++;
                    }
                }

                _imageBytes = overlapRegion_imageBytes;
            }
            else
            {
                _imageBytes = imageBytes;
            }

            // Only the bins are recomputed here. The chart changes at the next BuildHistogram
            // call, which comes from Load, Reset, Auto or a mouse release.
            if (_imageBytes != null)
            {
                PrepareData();
            }
        }

        /// <summary>
        /// Sets the brightness control's current values to the specificed value.
        /// </summary>
        /// <param name="currentBrightness"></param>
        public void SetBrightness(int currentBrightness)
        {
            this.sliderBrightness.Value = currentBrightness;
        }

        private void ThresholdEditor_Load(object sender, EventArgs e)
        {
            // Snapshot taken before editing, so FormClosing can call RestoreState when the user
            // discards changes.
            _thresholdContainer.SaveState();

            _threshold_min = _thresholdContainer.ThresholdLow;
            _threshold_max = _thresholdContainer.ThresholdHigh;
            _threshold_setBy = _thresholdContainer.ThresholdSetBy;

            // FormClosed clears this flag again.
            _thresholdContainer.ThresholdEditActive = true;

            UpdateControls();
            BuildHistogram();
            // Lays out the controls once for the current client size. The handler ignores its
            // arguments, so null is passed.
            ThresholdEditor_Resize(this, null);
        }

        private void PrepareData()
        {
            // I want bins to look at all values
            _bins = new int[256];
            // The first SKIPPED_TIMING_PIXELS bytes are left out of the counts. With 40 or fewer
            // bytes, all bins stay zero.
            for (int i = SKIPPED_TIMING_PIXELS; i < _imageBytes.Length; i++)
            {
                _bins[_imageBytes[i]]++;
            }

            // Integer division: a tallest bin of 7000 gives an offset of 200, and any maximum
            // below 35 gives 0.
            _vertOffset = _bins.Max() / 35;
        }

        private void UpdateControls()
        {
            // Reset is enabled only while either threshold differs from the ThresholdMapping
            // defaults. Auto is disabled while the current values came from the automatic
            // calculation.
            if ((_threshold_min != (int)ThresholdMapping.THRESHOLD_MIN) ||
                (_threshold_max != (int)ThresholdMapping.THRESHOLD_MAX))                
            {
                this.buttonReset.Enabled = true;
            }
            else
            {
                this.buttonReset.Enabled = false;
            }

            this.buttonAuto.Enabled = _threshold_setBy != ThresholdSetMode.AutoCalc;
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            // PerformReset updates the fields and controls. The histogram is rebuilt here so the
            // markers move to the reset positions.
            PerformReset();
            this.UpdateControls();
            BuildHistogram();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The designer sets this button's DialogResult to OK, which FormClosing reads to skip
            // the discard prompt.
            this.Hide();
        }

        private void ThresholdEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
            _thresholdContainer.ThresholdEditActive = false;            
        }

        private void ThresholdEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // do not check if the form is being cleaned up
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            // if user attempts to cancel the form w/o having this set
            if ((DialogResult != DialogResult.OK)
                && _thresholdContainer.IsDirty)
            {
                // Answering No restores the container's saved state, and any other answer keeps
                // the edited mapping. Closing proceeds either way because e.Cancel is never set.
                if (new ThresholdEditClosePopup(_touchUIMode).ShowDialog(this) == DialogResult.No)
                {
                    _thresholdContainer.RestoreState();
                    UpdateControls();
                }
            }            
        }

        private void BuildHistogram()
        {
            // Needs _bins from SetData. Example with _threshold_min 800 and _threshold_max 4000:
            // bins 50 through 250 go to _seriesExclude and the rest to _seriesInclude. The markers
            // sit at bins 50 and 250, each at its bin count plus _vertOffset.
            _seriesInclude.DataSource = CreateExcludeHistogramData(_bins);
            _seriesExclude.DataSource = CreateIncludeHistogramData(_bins);
            int low;
            int high;
            GetLowHighPoints(out low, out high);

            _seriesThreshold_Low.Points.Clear();
            _seriesThreshold_Low.Points.Add(new SeriesPoint(low, _bins[low] + _vertOffset));
            _seriesThreshold_High.Points.Clear();
            _seriesThreshold_High.Points.Add(new SeriesPoint(high, _bins[high] + _vertOffset));
        }

        private DataTable CreateIncludeHistogramData(int[] data)
        {
            DataTable tbl = new DataTable();
            tbl.Columns.Add("arg", typeof(int));
            tbl.Columns.Add("Count", typeof(int));

            int low;
            int high;
            GetLowHighPoints(out low, out high);

            // Includes both ends, so low 50 and high 250 give 201 rows.
            for (int i = low; i < (high + 1); i++)
            {
                tbl.Rows.Add(i, data[i]);
            }

            return tbl;
        }

        private DataTable CreateExcludeHistogramData(int[] data)
        {
            DataTable tbl = new DataTable();
            tbl.Columns.Add("arg", typeof(int));
            tbl.Columns.Add("Count", typeof(int));

            int low;
            int high;
            GetLowHighPoints(out low, out high);

            // Covers bins below low and above high, so with the other table every bin appears
            // exactly once.
            for (int i = 0; i < low; i++)
            {
                tbl.Rows.Add(i, data[i]);
            }

            for (int i = high + 1; i < data.Length; i++)
            {
                tbl.Rows.Add(i, data[i]);
            }

            return tbl;
        }

        private void ThresholdEditor_Resize(object sender, EventArgs e)
        {
            // Width reserved for the brightness panel; the chart leaves 20 pixels on each side of
            // it.
            int sliderTotalWidth = 50;

            // With the default 609 by 356 client area this gives a 519 by 241 chart, a gradient
            // bar at y 288 and buttons at y 323.
            chartControl1.Width = ClientSize.Width - (20 + sliderTotalWidth + 20);
            if (_touchUIMode)
            {
                chartControl1.Height = ClientSize.Height - 164;
            }
            else
            {
                chartControl1.Height = ClientSize.Height - 115;
            }
            pictureBoxGradient.Width = chartControl1.Width - 20;
            pictureBoxGradient.Location = new Point(pictureBoxGradient.Location.X, chartControl1.Location.Y + chartControl1.Height + 8);

            panelBrightnessOutline.Height = chartControl1.Height;
            panelBrightnessOutline.Location = new Point(ClientSize.Width - (20 + sliderTotalWidth), panelBrightnessOutline.Location.Y);

            int buttonsY = pictureBoxGradient.Location.Y + pictureBoxGradient.Height + 10;
            buttonReset.Location = new Point(buttonReset.Location.X, buttonsY);
            buttonAuto.Location = new Point(buttonAuto.Location.X, buttonsY);

            if (_touchUIMode)
            {
                // In touch mode OK sits a fixed 360 pixels right of Auto and Cancel sits directly
                // after OK, instead of both being anchored to the right edge.
                buttonOK.Location = new Point(buttonAuto.Location.X + 360, buttonsY);
                buttonCancel.Location = new Point(buttonOK.Location.X + buttonOK.Width, buttonsY);
            }
            else
            {
                buttonOK.Location = new Point(ClientSize.Width - 200, buttonsY);
                buttonCancel.Location = new Point(ClientSize.Width - 100, buttonsY);
                labelInstruction.Width = ClientSize.Width - 30;
            }
        }

        private void GetLowHighPoints(out int low, out int high)
        {

            // The cast truncates, so thresholds 800 through 815 all map to bin 50.
            low = (int)(_threshold_min / 16d);
            high = (int)(_threshold_max / 16d);

        }

        private void chart_MouseDown(object sender, MouseEventArgs e)
        {
            // Expects BuildHistogram to have placed one point in each marker series already.
            var low = _seriesThreshold_Low.Points[0];
            var hi = _seriesThreshold_High.Points[0];
            DiagramCoordinates pt = ((XYDiagram2D)chartControl1.Diagram).PointToDiagram(new Point(e.X, e.Y));
            if (pt.IsEmpty)
            {
                return;
            }

            // Distances are in bin units because the axis argument equals the bin index.
            double cursorPosition = pt.NumericalArgument;
            double lowPosition = low.NumericalArgument;
            double hiPosition = hi.NumericalArgument;


            double SELECTION_THRESHOLD = 10;
            double lowDiff = Math.Abs(lowPosition - cursorPosition);
            double hiDiff = Math.Abs(hiPosition - cursorPosition);


            // click wasn't close to the points, we just want to exit
            if ((lowDiff > 50) && (hiDiff > 50))
            {
                _selectedPoint = null;
                _selectedActiveSeries = null;
                return;
            }

            // Example: low at 50, high at 55 and a click at 53 give distances 3 and 2, so the high
            // marker is taken; equal distances also pick high. If neither marker is within 10 but
            // one is within 50, no branch runs and the selection is left as it was.
            if ((lowDiff <= SELECTION_THRESHOLD) && (hiDiff <= SELECTION_THRESHOLD))
            {
                if (hiDiff <= lowDiff)
                {
                    _selectedPoint = hi;
                    _selectedActiveSeries = _seriesThreshold_High;
                }
                else
                {
                    _selectedPoint = low;
                    _selectedActiveSeries = _seriesThreshold_Low;
                }
            }
            else if (lowDiff <= SELECTION_THRESHOLD)
            {
                _selectedPoint = low;
                _selectedActiveSeries = _seriesThreshold_Low;
            }
            else if (hiDiff <= SELECTION_THRESHOLD)
            {
                _selectedPoint = hi;
                _selectedActiveSeries = _seriesThreshold_High;
            }
        }

        private void chart_MouseMove(object sender, MouseEventArgs e)
        {
            if ((_selectedPoint == null) ||
                (e.Button != MouseButtons.Left))
            {
                return;
            }

            DiagramCoordinates pt = ((XYDiagram2D)chartControl1.Diagram).PointToDiagram(new Point(e.X, e.Y));
            if (pt.IsEmpty)
            {
                return;
            }

            // The argument is truncated to a bin and clamped to the 8-bit range before the width
            // rule is applied.
            int dataPos = (int)pt.NumericalArgument;
            if (dataPos < ThresholdMapping.THRESHOLD_MIN_8_BIT)
            {
                dataPos = ThresholdMapping.THRESHOLD_MIN_8_BIT;
            }
            else if (dataPos > ThresholdMapping.THRESHOLD_MAX_8_BIT)
            {
                dataPos = ThresholdMapping.THRESHOLD_MAX_8_BIT;
            }
            int low;
            int high;
            GetLowHighPoints(out low, out high);

            if (_selectedActiveSeries == _seriesThreshold_Low)
            {
                // Keeps the low marker at least MIN_WIDTH bins below high. With high at 100,
                // dragging to 99 stores bin 98, so _threshold_min becomes 1568.
                if ((high - dataPos) < MIN_WIDTH)
                {
                    dataPos = high - MIN_WIDTH;
                }
                _threshold_min = dataPos * 16;
            }
            else
            {
                // This keeps the high marker at least MIN_WIDTH bins above the low marker, and it
                // runs after the clamp. The result is capped at the 8-bit maximum, so a low of 254
                // or more gives 255.
                if ((dataPos - low) < MIN_WIDTH)
                {
                    dataPos = Math.Min(low + MIN_WIDTH, ThresholdMapping.THRESHOLD_MAX_8_BIT);
                }
                _threshold_max = dataPos * 16;
            }

            try
            {
                // Moves the marker live; the bars are only split again into inside and outside on
                // mouse release.
                _selectedPoint.NumericalArgument = dataPos;
                _selectedPoint.Values[0] = _bins[dataPos] + _vertOffset;
            }
            catch (Exception exc)
            {
                exc.ToString();
            }
        }

        private void chart_MouseUp(object sender, MouseEventArgs e)
        {
            // Runs on every button release over the chart. Even a click without a drag marks the
            // mapping as user adjusted and enables Auto again.
            _threshold_setBy = ThresholdSetMode.UserAdjusted;
            _thresholdContainer.UpdateMapping(_threshold_min, _threshold_max, _threshold_setBy);
            UpdateControls();
            BuildHistogram();


            // Clears the drag state so MouseMove does nothing until a marker is picked again.
            _selectedPoint = null;
            _selectedActiveSeries = null;
        }

        private void panelBrightness_Resize(object sender, EventArgs e)
        {
            // Space above the slider for the icon and Max label. The Min label is kept 20 pixels
            // above the panel's bottom.
            int offset = 81;

            sliderBrightness.Height = panelBrightness.Height - offset;
            labelBrightnessMin.Location = new Point(labelBrightnessMin.Location.X, panelBrightness.Height - 20);
        }

        private void panelBrightnessOutline_Resize(object sender, EventArgs e)
        {
            int offset = 4;

            // Leaves a 2-pixel grey frame on each side, matching the inner panel's location of (2,
            // 2).
            panelBrightness.Height = panelBrightnessOutline.Height - offset;
        }

        private void sliderBrightness_MouseEnter(object sender, EventArgs e)
        {
            // Shows the value on entry only; the tooltip is not refreshed while the slider moves.
            toolTip.Show(sliderBrightness.Value.ToString(), sliderBrightness);
        }

        private void sliderBrightness_MouseLeave(object sender, EventArgs e)
        {
            toolTip.Hide(sliderBrightness);
        }

        private void sliderBrightness_ValueChanged(object sender, EventArgs e)
        {
            if (_bcd != null)
            {
                _bcd(sliderBrightness.Value);
            }
        }

        /// <summary>
        /// Updates the editor with the thresholdContainer.  The thresholdContainer
        /// maintains state information.  If necessary, the form can be closed and
        /// re-opened, the thresholdContainer can be updated via this call.
        /// </summary>
        /// <param name="thresholdContainer"></param>
        public void UpdateEditor(ThresholdContainer thresholdContainer)
        {
            // The form works with this container from now on. The histogram is not rebuilt and no
            // new SaveState is taken here.
            _thresholdContainer = thresholdContainer;
            _threshold_min = _thresholdContainer.ThresholdLow;
            _threshold_max = _thresholdContainer.ThresholdHigh;
            _threshold_setBy = _thresholdContainer.ThresholdSetBy;

            UpdateControls();
        }

        /// <summary>
        /// Performs the automated threshold determination for high-speed mode and updates the current mapping
        /// </summary>
        public void PerformAutoCalcs()
        {
            // find first non-zero bin
            int minIndex = 0;
            // minIndex stays 0 when every bin is empty.
            for (int i = 0; i < _bins.Length; i++)
            {
                if (_bins[i] > 0)
                {
                    minIndex = i;
                    break;
                }
            }

            //calc the number of points in the histogram that will be displayed
            double sumTotal = 0;
            // The sum stops before bin 254, so the last two bins are left out of the total that
            // the running share is measured against.
            for (int i = minIndex; i < _bins.Length - 2; i++)
            {
                sumTotal += _bins[i];
            }

            //calc the point where we will threshold the upper limit of this histogram
            int maxIndex = 0;
            double percentRunningTotal = 0;
            for (int i = minIndex; i < _bins.Length - 1; i++)
            {
                // Example: 10 pixels at bin 20 and 90 at bin 100 give minIndex 20 and a total of
                // 100. The running share is 0.10 and then 1.00, so maxIndex is 100 and the
                // thresholds become 320 and 1600.
                percentRunningTotal += ((double)_bins[i] / (double)sumTotal);
                if (percentRunningTotal > CUMULATIVE_PERCENT_THRESHOLD)
                {
                    maxIndex = i;
                    break;
                }
            }

            //special case when everything is below 98% of the data
            if (maxIndex == 0)
            {
                // Also reached when the 98 percent mark is crossed at bin 0, and when all bins are
                // empty, since the 0/0 share is NaN and no comparison succeeds. Both cases give
                // bin 254, a high threshold of 4064.
                maxIndex = _bins.Length - 2;
            }

            _threshold_min = minIndex * 16;
            _threshold_max = maxIndex * 16;
            _threshold_setBy = ThresholdSetMode.AutoCalc;

            _thresholdContainer.UpdateMapping(_threshold_min, _threshold_max, _threshold_setBy);

            UpdateControls();
        }

        /// <summary>
        /// Event handler for auto button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonAuto_Click(object sender, EventArgs e)
        {
            // PerformAutoCalcs does not rebuild the chart, so the rebuild is done here.
            PerformAutoCalcs();
            BuildHistogram();
        }

        /// <summary>
        /// Performs the reset, restoring the threshold values to default states.
        /// </summary>
        public void PerformReset()
        {
            // The reset values are copied back from the container, so they follow whatever
            // defaults it defines.
            _thresholdContainer.Reset();
            _threshold_min = _thresholdContainer.ThresholdLow;
            _threshold_max = _thresholdContainer.ThresholdHigh;
            _threshold_setBy = _thresholdContainer.ThresholdSetBy;

            this.UpdateControls();
        }
    }
}
