/*
 * Lets the user draw a rectangle on the first frame of a recording, finds features inside it and
 * charts a displacement value for each frame. The constructor reads frame 0 twice, as a Bitmap
 * into _fullImage and as raw samples into _fullData, and hosts an ImageControl whose ROI callback
 * is OnROIDefined. OnROIDefined crops the ROI, finds features, runs _shaftDispCalcs.PerformCalcs
 * and GetData, and fills the three charts. Prev/Next, the index box and a click on the Y chart all
 * set _img_idx and then call UpdatDisplayedeImage. That method only draws the ROI images and
 * per-frame lines once OnROIDefined has filled _comparisonROIs and the amplitude arrays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ImageAccess;
using QUAVIREX;
using LorraRex;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using DevExpress.XtraCharts;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System.IO;

namespace RecordingViewer
{
    public partial class ShaftCalcs : Form
    {
        QUAVIREX_log _logger;
        ImageControl imageControl;
        ImageFileAccess _imageFileAccess;
        RecordingProperties _recProps;
        string _filename;
        Bitmap _fullImage;
        /// <summary>
        /// Top-left corner and size of the ROI after OnROIDefined has adjusted the width;
        /// Recalculate rebuilds the ROI from these two fields.
        /// </summary>
        Point _roiPnt;
        Size _roiSz;
        /// <summary>
        /// Frame on display, from 0 to TotalNumImages - 1; buttonNext wraps it back to 0 and
        /// buttonPrev stops at 0.
        /// </summary>
        uint _img_idx;
        ShaftDispCalcs _shaftDispCalcs;
        Image<Gray, byte> _roiImageGray;
        /// <summary>
        /// Raw samples of frame 0, read row by row; OnROIDefined indexes it as row *
        /// _fullImage.Width + column.
        /// </summary>
        ushort[] _fullData;
        Image<Gray, byte> _refCroppedImage;
        Rectangle _referenceRoi;
        /// <summary>
        /// Feature points in ROI coordinates; UpdatDisplayedeImage plots their X and starts a new
        /// line series whenever their Y changes.
        /// </summary>
        PointF[] _refInputFeaturesArray;
        /// <summary>
        /// One value per frame comparison; element i is charted at time i / frame rate and belongs
        /// to frame i + 1.
        /// </summary>
        double[] _amplitudeDataY_Ref, _amplitudeDataY_Prv;
        /// <summary>
        /// Offset taken off each feature's displacement in UpdatDisplayedeImage before it is
        /// plotted.
        /// </summary>
        double _avgAmpY;
        /// <summary>
        /// Indexed by frame index in UpdatDisplayedeImage; it stays null, and the ROI views stay
        /// blank, until an ROI has been processed.
        /// </summary>
        Image<Rgb, byte>[] _comparisonROIs;
        /// <summary>
        /// True when Display Units is "Mils" (index 0), set at each OnROIDefined; it picks the axis
        /// title of the line chart.
        /// </summary>
        bool _convertToMils;

        //---------------------
        public ShaftCalcs(QUAVIREX_log logger, ImageFileAccess imageFileAccess, RecordingProperties recProps, string filename)
        {
            // InitializeComponent must come first, because the steps below add to
            // panelImageControl and write into the text boxes and combo boxes it creates.
            this.InitializeComponent();
            this._logger = logger;
            this._imageFileAccess = imageFileAccess;
            this._recProps = recProps;
            this._filename = filename;

            // Drawing a rectangle in this control calls OnROIDefined, which is the only place the
            // calculation starts from.
            this.imageControl = new ImageControl(this._logger, this.OnROIDefined, null, string.Empty, false);
            this.imageControl.AllowAnnotations = true;
            this.imageControl.AllowGrid(true);
            this.imageControl.AllowPlots = true;
            this.imageControl.Dock = DockStyle.Fill;
            this.imageControl.EnableROI(enROIMode.Rectangle, true);
            this.panelImageControl.Controls.Add(this.imageControl);

            this._img_idx = 0;
            this._roiPnt = new Point();
            this._roiSz = new Size();

            // Frame 0 is read twice: as a Bitmap, whose Width bounds the ROI, and as raw ushort
            // samples, which the Adjust Threshold path crops.
            this._imageFileAccess.ReadImage(0, this._recProps, true, out DateTime ts, out this._fullImage, false);

            imageFileAccess.ReadImage(0, recProps, out DateTime timestamp, out ushort[] ptOpticalData, true, out byte[] valOpticalImage, false, false);
            this._fullData = ptOpticalData;

            // _shaftDispCalcs is still null here, so only the image and the index box are updated.
            UpdatDisplayedeImage();

            if (this._recProps.DistanceUnits == enDistanceUnits.English)
            {
                this.labelDistance.Text = "Distance (ft):";
            }
            else
            {
                this.labelDistance.Text = "Distance (m):";
            }

            // The text boxes are parsed again in OnROIDefined, so the rounding here becomes the
            // value used; a focal length of 12.34 is shown as 12.3 and used as 12.3. Pixel size
            // keeps five decimals.
            this.textBoxDistance.Text = this._recProps.Distance.ToString("0.0");
            this.textBoxFocalLength.Text = this._recProps.FocalLength.ToString("0.0");
            this.textBoxFrameRate.Text = this._recProps.Framerate.ToString("0.0");
            this.textBoxPixelSize.Text = this._recProps.PixelSize.ToString("0.00000");

            this.panelError.Visible = true;
            this.chartError.Visible = true;

            // The layout handlers are called on Load because the panel Resize events may fire
            // before _recProps is set (Panel 1 skips layout until then), and a SplitterPanel of
            // Mono reports a width and height of 0 until its form is shown.
            this.Load += (s, e) => { this.splitContainer_Panel1_Resize(null, null); this.splitContainer_Panel2_Resize(null, null); };

            // Index 0 of each list means Horizontal Edges, Reference and Mils, the defaults that
            // OnROIDefined reads.
            this.comboBoxFeatureType.SelectedIndex = 0;
            this.comboBoxComparison.SelectedIndex = 0;
            this.comboDisplayUnits.SelectedIndex = 0;

            // Created only after the first UpdatDisplayedeImage call, so that call skips the ROI
            // block.
            this._shaftDispCalcs = new ShaftDispCalcs();

            // Clicking a point on the Y chart moves the viewer to that point's frame.
            this.chartDisplacementY.ObjectSelected += chartY_ObjectSelected;
        }

        //---------------------
        private void UpdatDisplayedeImage()
        {
            // The bit depth given to the control is 12 for Monochrome12Bit recordings and 8 for
            // every other format.
            this._imageFileAccess.ReadImage(this._img_idx, this._recProps, out DateTime ts, out ushort[] ptOpticalData, true, out byte[] imageData, false, false);
            ushort bitDepth = (this._recProps.ImageFormat == enImageFormat.Monochrome12Bit ? (ushort)12 : (ushort)8);
            this.imageControl.SetImage(imageData, this._recProps.Width, this._recProps.Height, bitDepth, ptOpticalData, enFrameOrientation.Upright);

            this.textBoxImgIdx.Text = this._img_idx.ToString();

            // Update ROI images
            if (this._shaftDispCalcs != null && this._comparisonROIs != null)
            {
                Image<Gray, byte> grayDestROI = this._comparisonROIs[_img_idx].Convert<Gray, byte>();
                Image<Gray, byte> grayReferenceROI = this._shaftDispCalcs.GetRefImageForFlow();

                pictureBoxROIDestRef.Image = Emgu.CV.BitmapExtension.AsBitmap(grayReferenceROI);
                pictureBoxDestComp.Image = Emgu.CV.BitmapExtension.AsBitmap(grayDestROI);

                // Frame 0 has no chart point, because point i holds frame i + 1, so the marker and
                // the line chart are only refreshed for later frames.
                if (_img_idx > 0)
                {
                    // The time matches the arguments set in OnROIDefined; frame 5 at 30 fps sits
                    // at (5 - 1) / 30 ≈ 0.133 s. Series[1] is the point series, and OnROIDefined
                    // clears it without filling it, so it holds this one marker.
                    double timeUs = (_img_idx - 1) / Convert.ToDouble(this.textBoxFrameRate.Text);
                    Series chartSeriesDispY = this.chartDisplacementY.Series[1];

                    chartSeriesDispY.Points.Clear();
                    chartSeriesDispY.Points.Add(new SeriesPoint(timeUs, new double[1] { this._amplitudeDataY_Ref[_img_idx - 1] }));

                    // Line series for the horizontal displacement
                    this._shaftDispCalcs.CalculateDisplacement((int)_img_idx, out float[] displacementHorz);

                    // CalculateDisplacement has just written this frame's amplitude again, with the
                    // average still in it, into this array (GetData hands out the same array).
                    // Taking the average off restores the value that the chart shows and Export
                    // writes, so a frame shown again keeps its value.
                    this._amplitudeDataY_Ref[(int)_img_idx-1] -= _avgAmpY;

                    // DISPLACEMENT in Karstonian line format
                    chartDisplacementLine.Series.Clear();

                    // Features that sit next to each other in the array and share a Y form one
                    // line; when a Y comes back later in the array it starts a new series.
                    if (displacementHorz != null)
                    {
                        // Assemble X-axis data
                        Series displacementSeries = null;
                        // Starting from -1 makes the first feature open a series, as long as its Y
                        // is not -1.
                        int lastPntLabel = -1;
                        for (int ptIdx = 0; ptIdx < displacementHorz.Length; ptIdx++)
                        {
                            if (_refInputFeaturesArray[ptIdx].Y != lastPntLabel)
                            {
                                DevExpress.XtraCharts.LineSeriesView seriesView1 = new DevExpress.XtraCharts.LineSeriesView();
                                displacementSeries = new Series();
                                displacementSeries.Name = "Series 1";
                                displacementSeries.ShowInLegend = false;
                                displacementSeries.View = seriesView1;

                                chartDisplacementLine.Series.Add(displacementSeries);

                                lastPntLabel = (int)_refInputFeaturesArray[ptIdx].Y; // pt.Y for horiz orientation
                            }

                            double amp;
                            // Subtracting the same average that was taken off the frame amplitude
                            // keeps the line chart and the Y chart on a common baseline.
                            amp = displacementHorz[ptIdx] - _avgAmpY;

                            // displacementHorz[ptIdx] is plotted against the X of
                            // _refInputFeaturesArray[ptIdx], so both arrays are assumed to list
                            // the features in the same order.
                            displacementSeries.Points.Add(new SeriesPoint(this._refInputFeaturesArray[ptIdx].X, new double[1] { amp })); // pt.X for horiz orientation
                        }
                    }

                    if (_convertToMils)
                    {
                        ((DevExpress.XtraCharts.XYDiagram)this.chartDisplacementLine.Diagram).AxisY.Title.Text = "mils";
                    }
                    else
                    {
                        ((DevExpress.XtraCharts.XYDiagram)this.chartDisplacementLine.Diagram).AxisY.Title.Text = "pixels";
                    }
                }
            }
        }

        //---------------------
        /// <summary>
        /// Handler for when an ROI is defined by the user. Use the ROI as the Reference image
        /// to be compared against in all future acquisitions.
        /// </summary>
        /// <param name="listROIs"></param>
        private enResult OnROIDefined(List<Roi> listROIs)
        {
            // An empty list returns Error before any field or chart changes.
            if (listROIs.Count == 0)
            {
                return enResult.Error;
            }

            // Only the first ROI is used; any others in the list are ignored.
            Roi roi = listROIs[0];
            Rectangle rect = Rectangle.Round(roi.ImageRectangle);
            Point pt = rect.Location;
            Size sz = rect.Size;

            this._roiPnt = pt;
            // The width is rounded up to a multiple of 4. For example 37 becomes 40 and 40 stays
            // 40. The height is not changed. Where rounding up would reach past the right image
            // edge, the width is rounded down instead (37 becomes 36).
            int adj = sz.Width % 4;

            if (adj != 0)
            {
                // The check asks whether the rounded-up right edge still fits in the image. With X
                // = 100, width 37 and an image 200 wide, 100 + 37 + 3 = 140 ≤ 200, so the width
                // becomes 40. With X = 165, 165 + 40 = 205 > 200, so 1 is taken off instead.
                sz.Width += pt.X + sz.Width + (4 - adj) <= this._fullImage.Width ? (4 - adj) : -adj;
            }
            this._roiSz = sz;

            // The series are picked by position, so they depend on the order set in the designer:
            // Y chart 0 line, 1 point, 2 and 3 line; error chart 0 difference and 1 threshold.
            Series chartSeriesDispY = this.chartDisplacementY.Series[0];
            Series chartSeriesAvgDispY = this.chartDisplacementY.Series[1];
            Series chartSeriesAvgDispYFlow = this.chartDisplacementY.Series[2];
            Series chartSeriesCorrelate = this.chartDisplacementY.Series[3];
            Series chartSeriesDif = this.chartError.Series[0];
            Series chartSeriesThresh = this.chartError.Series[1];

            if (this.chartDisplacementLine.Series.Count > 0)
            {
                this.chartDisplacementLine.Series[0].Points.Clear();
            }

            // Every series is emptied so that Recalculate does not add points to the results of
            // the last run.
            chartSeriesDispY.Points.Clear();
            chartSeriesAvgDispY.Points.Clear();
            chartSeriesAvgDispYFlow.Points.Clear();
            chartSeriesCorrelate.Points.Clear();
            chartSeriesDif.Points.Clear();
            chartSeriesThresh.Points.Clear();
            this.chartDisplacementLine.Series.Clear();

            if (this.comboDisplayUnits.SelectedIndex == 0)
            {
                this._convertToMils = true;
                ((DevExpress.XtraCharts.XYDiagram)this.chartDisplacementY.Diagram).AxisY.Title.Text = "mils";
            }
            else
            {
                this._convertToMils = false;
                ((DevExpress.XtraCharts.XYDiagram)this.chartDisplacementY.Diagram).AxisY.Title.Text = "pixels";
            }

            //--------------------
            // FEATURE EXTRACTION
            //--------------------

            enFeatureType featureType;
            if (this.comboBoxFeatureType.SelectedIndex == 0)
            {
                featureType = enFeatureType.HorizontalEdges;
            }
            else
            {
                featureType = enFeatureType.VerticalEdges;
            }

            //---------------------
            // ADJUST THRESHOLD
            //---------------------
            bool adjThreshold = this.checkBoxAdjThreshold.Checked;
            ushort[] roiDataAdj = null;
            // The ROI is copied out of the raw frame row by row. For an ROI at (10, 20) in a
            // 640-wide image, its first sample comes from 20 * 640 + 10 = 12810.
            if (adjThreshold)
            {
                roiDataAdj = new ushort[_roiSz.Width * _roiSz.Height];
                int ptRef = 0;
                for (int v = 0; v < _roiSz.Height; v++)
                {
                    for (int u = 0; u < _roiSz.Width; u++)
                    {
                        roiDataAdj[ptRef] = _fullData[(v + _roiPnt.Y) * _fullImage.Width + u + _roiPnt.X];
                        ptRef++;
                    }
                }

                // With Adjust Threshold on, the grayscale ROI image comes from the raw samples,
                // not from the 8-bit Bitmap.
                _roiImageGray = ShaftDispCalcs.AdjustThreshold(roiDataAdj, this._roiSz.Width, this._roiSz.Height);
            }
            else
            {
                // Otherwise the whole Bitmap is converted to gray, and setting ROI before Copy
                // makes Copy return only the cropped part.
                Image<Gray, byte> fullImageGray = this._fullImage.ToImage<Gray, byte>();
                fullImageGray.ROI = new Rectangle(this._roiPnt, this._roiSz);
                _roiImageGray = fullImageGray.Copy();
            }

            // Convert.ToInt32 throws a FormatException when Num Features holds text that is not a
            // whole number.
            int goodFeatureCount = Convert.ToInt32(this.textNumFeat.Text);
            this._refInputFeaturesArray = ShaftDispCalcs.FindFeatures(featureType, this._roiImageGray, goodFeatureCount);

            // When no features are returned the charts stay empty, having been cleared above, and
            // the last results' arrays are kept.
            if (this._refInputFeaturesArray == null)
            {
                return enResult.Error;
            }

            //---------------
            // ROI IMAGE
            //---------------

            // Image with features drawn
            var imageClr = this._roiImageGray.Convert<Rgb, byte>();
            // The features are drawn on a colour copy, so _roiImageGray, which PerformCalcs uses,
            // stays unmarked.
            ShaftCalcs.DrawFeatures(this._refInputFeaturesArray, imageClr);

            // Each picture box gets its own Bitmap, which the constructor draws from the AsBitmap
            // result.
            this.pictureBoxROISource.Image = new Bitmap(Emgu.CV.BitmapExtension.AsBitmap(imageClr));
            this.pictureBoxROISourceUnscaled.Image = new Bitmap(Emgu.CV.BitmapExtension.AsBitmap(imageClr));

            // Run once more so the Y, line and error charts fill Panel 2 before they are given
            // points.
            this.splitContainer_Panel2_Resize(null, null);

            // Distance, focal length and pixel size are parsed from the text boxes, so edits made
            // since the form opened apply to this run.
            double z = Convert.ToDouble(this.textBoxDistance.Text);
            double fl = Convert.ToDouble(this.textBoxFocalLength.Text);
            double ps = Convert.ToDouble(this.textBoxPixelSize.Text);            

            // The 8-bit ROI image and the raw adjusted samples are both passed in; roiDataAdj is
            // null when Adjust Threshold is off.
            this._shaftDispCalcs.PerformCalcs(this._imageFileAccess, this._recProps, featureType, this._convertToMils,
                this._roiPnt, this._roiSz, this._refInputFeaturesArray, this._roiImageGray,
                roiDataAdj, z, fl, ps, adjThreshold);

            // Get data
            this._shaftDispCalcs.GetData(out this._amplitudeDataY_Ref, out double ampPkPkY, out this._avgAmpY, 
                out this._comparisonROIs, out this._amplitudeDataY_Prv);

            // Compute flow using reference frame differences
            double frameRate = Convert.ToDouble(this.textBoxFrameRate.Text);
            // arFlow is the reference series with its jumps swapped out; percentDif and thresh
            // drive the error chart.
            double[] arFlow = this.CorrelateRefAndPrevFlow(this._amplitudeDataY_Ref, this._amplitudeDataY_Prv, frameRate, out double[] percentDif, out double thresh);

            // Running sum of the frame-to-frame values; Prv {1, 2, -1} gives {1, 3, 2}. The loop
            // below runs over the Ref length, so both arrays must have the same length.
            double[] arFlowSum = new double[this._amplitudeDataY_Prv.Length];
            arFlowSum[0] = this._amplitudeDataY_Prv[0];
            for (int i = 1; i < arFlowSum.Length; i++)
            {
                arFlowSum[i] = this._amplitudeDataY_Prv[i] + arFlowSum[i-1];
            }

            // Populate charts
            for (int i = 0; i < this._amplitudeDataY_Ref.Length; i++)
            {
                // The time axis is in seconds: point i is at i / frame rate.
                double time = i / frameRate;

                chartSeriesDispY.Points.Add(new SeriesPoint(time, new double[1] { this._amplitudeDataY_Ref[i] }));
                chartSeriesAvgDispYFlow.Points.Add(new SeriesPoint(time, new double[1] { arFlowSum[i] }));
                chartSeriesCorrelate.Points.Add(new SeriesPoint(time, new double[1] { arFlow[i] } ));
                chartSeriesDif.Points.Add(new SeriesPoint(time, new double[1] { percentDif[i] }));
            }

            // Two points at the first and last time draw the threshold as a flat line across the
            // error chart.
            chartSeriesThresh.Points.Add(new SeriesPoint(0, new double[1] { thresh }));
            chartSeriesThresh.Points.Add(new SeriesPoint((this._amplitudeDataY_Ref.Length - 1) / frameRate, new double[1] { thresh }));

            // Inform the users
            this.labelPkPkY.Text = ampPkPkY.ToString("0.000");

            // Reset the image index
            this._img_idx = 0;
            // Only the index and its text box are reset; the displayed frame changes at the next
            // navigation.
            this.textBoxImgIdx.Text = this._img_idx.ToString();

            return enResult.Okay;
       }

        //---------------------
        /// <summary>
        /// Resize splitContainer panels
        /// </summary>
        private void splitContainer_Panel1_Resize(object sender, EventArgs e)
        {
            // spc is the gap in pixels between the stacked blocks of the left panel.
            int spc = 10;

            if (this._recProps == null)
            {
                return;
            }

            this.panelImageControl.Location = new Point(spc, 0);
            // The image panel gets the height left after the inputs, the ROI panel and three gaps;
            // 855 - 224 - 376 - 30 = 225.
            this.panelImageControl.Size = new Size(this.splitContainer.Panel1.Width, 
                this.splitContainer.Panel1.Height - this.panelInputs.Height - this.panelROI.Height - 3 * spc);

            double imageAspect = (double)this._recProps.Width / (double)this._recProps.Height;

            // Prev and Next sit either side of the panel's centre, and the index label and box
            // follow to the right.
            this.buttonPrev.Location = new Point(this.splitContainer.Panel1.Width / 2 - 30, this.panelImageControl.Height + spc);
            this.buttonNext.Location = new Point(this.splitContainer.Panel1.Width / 2 + 5, this.panelImageControl.Height + spc);
            this.labelIdxLabel.Location = new Point(this.splitContainer.Panel1.Width / 2 + 40, this.panelImageControl.Height + spc + 2);
            this.textBoxImgIdx.Location = new Point(this.labelIdxLabel.Location.X + 40, this.labelIdxLabel.Location.Y);

            // Make everything line up at the full width
            this.panelInputs.Size = new Size(this.splitContainer.Panel1.Width, this.panelInputs.Height);
            // Inputs are placed below the navigation buttons and the ROI panel below the inputs,
            // so the left column stacks top to bottom.
            this.panelInputs.Location = new Point(this.panelInputs.Location.X, this.buttonNext.Location.Y + this.buttonNext.Height + spc);

            this.panelROI.Size = new Size(this.splitContainer.Panel1.Width, this.panelROI.Height);
            this.panelROI.Location = new Point(0, this.panelInputs.Location.Y + this.panelInputs.Size.Height + spc);
            // The four ROI views split the ROI panel under its header into a 2 × 2 grid. With 408
            // × 376 and a 25-pixel header, each is (398 / 2) × (341 / 2) = 199 × 170.
            this.pictureBoxROISource.Size = new Size((this.panelROI.Width - 10) / 2, (this.panelROI.Height - this.panelROIHeader.Height - 10) / 2);
            this.pictureBoxROISourceUnscaled.Size = new Size((this.panelROI.Width - 10) / 2, (this.panelROI.Height - this.panelROIHeader.Height - 10) / 2);
            this.pictureBoxROISourceUnscaled.Location = new Point(this.pictureBoxROISource.Size.Width, this.pictureBoxROISourceUnscaled.Location.Y);

            this.pictureBoxROIDestRef.Location = new Point(this.pictureBoxROIDestRef.Location.X, this.pictureBoxROISource.Height); 
            this.pictureBoxROIDestRef.Size = new Size((this.panelROI.Width - 10) / 2, (this.panelROI.Height - this.panelROIHeader.Height - 10) / 2);
            this.pictureBoxDestComp.Size = new Size((this.panelROI.Width - 10) / 2, (this.panelROI.Height - this.panelROIHeader.Height - 10) / 2);
            this.pictureBoxDestComp.Location = new Point(this.pictureBoxROIDestRef.Size.Width, this.pictureBoxROISource.Height); 

            return;
        }

        //---------------------
        private void splitContainer_Panel2_Resize(object sender, EventArgs e)
        {
            // Resize ChartContol object and the table as well
            int spc = 10;
            // The three charts share the height that is left after the three header panels and
            // three gaps; 855 - 75 - 30 = 750 gives 250 each.
            int chartHeight = (this.splitContainer.Panel2.Height - this.panelDispY.Size.Height - this.panelDispLine.Size.Height 
                - this.panelError.Size.Height - 3 * spc) / 3;

            // DISPLACEMENT Y-AXIS
            this.panelDispY.Size = new Size(this.splitContainer.Panel2.Width, this.panelDispY.Height);

            // verticalCnt is the running top edge; each block adds its height plus half a gap.
            int verticalCnt = this.panelDispY.Height + spc / 2;
            this.chartDisplacementY.Size = new Size(this.splitContainer.Panel2.Width - 40, chartHeight);
            this.chartDisplacementY.Location = new Point(20, verticalCnt);
            verticalCnt += this.chartDisplacementY.Height + spc / 2;

            // DISPLACEMENT LINE
            this.panelDispLine.Location = new Point(this.panelDispLine.Location.X, verticalCnt);
            this.panelDispLine.Size = new Size(this.splitContainer.Panel2.Width, this.panelDispLine.Height);
            // The export buttons sit in panelDispY but use panelDispLine's width, which is the
            // same because both take Panel 2's width.
            this.buttonExportY.Location = new Point(this.panelDispLine.Size.Width - 160, this.buttonExportY.Location.Y);
            this.buttonExportSpecY.Location = new Point(this.panelDispLine.Size.Width - 80, this.buttonExportSpecY.Location.Y);
            verticalCnt += this.panelDispLine.Height + spc / 2;

            this.chartDisplacementLine.Size = new Size(this.splitContainer.Panel2.Width - 40, chartHeight);
            this.chartDisplacementLine.Location = new Point(20, verticalCnt);
            this.labelDispPkX.Location = new Point(this.panelDispY.Width - 240, this.labelDispPkX.Location.Y);
            this.labelPkPkY.Location = new Point(this.panelDispY.Width - 200, this.labelPkPkY.Location.Y);
            this.labelDispPkY.Location = new Point(this.panelDispY.Width - 240, this.labelDispPkY.Location.Y);
            this.labelPkPkLine.Location = new Point(this.panelDispLine.Width - 200, this.labelPkPkLine.Location.Y);

            verticalCnt += this.chartDisplacementLine.Height + spc / 2;

            // ERROR
            this.panelError.Location = new Point(this.panelError.Location.X, verticalCnt);
            this.panelError.Size = new Size(this.splitContainer.Panel2.Width, this.panelError.Height);
            verticalCnt += this.panelError.Height + spc / 2;

            this.chartError.Size = new Size(this.splitContainer.Panel2.Width - 40, chartHeight);
            this.chartError.Location = new Point(20, verticalCnt);

            return;
        }

        //---------------------
        private void panelInputs_Resize(object sender, EventArgs e)
        {
            // The right column starts at the panel's middle, and every input box is half the width
            // less 110; at 410 wide, x0 is 205 and boxes are 95 wide.
            int x0 = this.panelInputs.Width / 2;
            int textBoxWidth = (this.panelInputs.Width / 2) - 110;

            this.textBoxFrameRate.Width = textBoxWidth;
            this.textBoxFocalLength.Width = textBoxWidth;
            this.textBoxDistance.Width = textBoxWidth;
            this.textBoxPixelSize.Width = textBoxWidth;

            this.comboBoxFeatureType.Width = textBoxWidth;
            this.textNumFeat.Width = textBoxWidth;

            this.label7.Location = new Point(x0, this.label7.Location.Y);

            this.labelComparison.Location = new Point(x0 + 15, this.labelComparison.Location.Y);
            this.comboBoxComparison.Location = new Point(x0 + 100, this.comboBoxComparison.Location.Y);
            this.comboBoxComparison.Width = textBoxWidth;

            this.label13.Location = new Point(x0 + 15, this.label13.Location.Y);
            this.comboDisplayUnits.Location = new Point(x0 + 100, this.comboDisplayUnits.Location.Y);
            this.comboDisplayUnits.Width = textBoxWidth;
            this.checkBoxAdjThreshold.Location = new Point(x0 + 100, this.checkBoxAdjThreshold.Location.Y);

            this.buttonRefresh.Location = new Point(this.panelInputs.Width - 100, this.buttonRefresh.Location.Y);

            return;
        }

        //---------------------
        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            // Re-runs the whole calculation on the stored ROI so that changed inputs apply. The
            // stored width is already a multiple of 4, so OnROIDefined keeps it. Nothing happens
            // before a first ROI exists.
            if (this._roiSz.IsEmpty == false)
            {
                List<Roi> rois = new List<Roi>();
                Roi roi = new Roi(this._roiPnt, this._roiSz);
                rois.Add(roi);
                this.OnROIDefined(rois);
            }
        }

        //---------------------
        // EXPORT DATA BUTTONS
        //---------------------
        private void buttonExportY_Click(object sender, EventArgs e)
        {
            this.ExportAmplitudes(this._amplitudeDataY_Ref, "Y");
        }

        //---------------------
        private void ExportAmplitudes(double[] arAmp, string orientation)
        {
            
            // A relative path, so the folder is made under the process's current directory.
            string path = "waveforms";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Replace runs on the whole combined path, so the colons of the time become
            // underscores. The writer appends, so two exports in the same minute write into one
            // file.
            using (StreamWriter outputFile = new StreamWriter(Path.Combine(path, Path.GetFileNameWithoutExtension(this._filename) + "-" + orientation + "-" +
                DateTime.Now.ToShortTimeString() + ".csv").Replace(":", "_"), true))
            {
                for (int i = 0; i < arAmp.Length; i++)
                {
                    // One value per line, each with a trailing comma, formatted for the current
                    // culture.
                    outputFile.WriteLine(arAmp[i].ToString() + ",");
                }
            }
        }

        //---------------------
        // PREV/NEXT BUTTONS
        //---------------------
        private void buttonPrev_Click(object sender, EventArgs e)
        {
            // _img_idx is unsigned, so this stop keeps it from wrapping below 0.
            if (this._img_idx <= 0)
            {
                return;
            }

            this._img_idx--;

            this.UpdatDisplayedeImage();
        }

        //---------------------
        private void buttonNext_Click(object sender, EventArgs e)
        {
            this._img_idx++;

            // Past the last frame the index wraps to frame 0.
            if (this._img_idx >= this._recProps.TotalNumImages)
            {
                this._img_idx = 0;
            }

            this.UpdatDisplayedeImage();
        }

        //---------------------
        private void chartY_ObjectSelected(object sender, HotTrackEventArgs e)
        {
            // A selected point of the Y chart shows its frame. Point i (at time i / frame rate)
            // holds the displacement of frame i + 1, as UpdatDisplayedeImage marks it.
            if (!(e.AdditionalObject is SeriesPoint point))
            {
                return;
            }

            // At 30 fps a point at 0.1 s gives Round(3) + 1 = 4; only the upper end is clamped.
            int idx = (int)Math.Round(point.NumericalArgument * Convert.ToDouble(this.textBoxFrameRate.Text)) + 1;
            if (idx > this._recProps.TotalNumImages - 1)
            {
                idx = (int)this._recProps.TotalNumImages - 1;
            }

            this._img_idx = (uint)idx;
            this.UpdatDisplayedeImage();
        }

        //---------------------
        public static void DrawFeatures(PointF[] featuresArray, Image<Rgb, Byte> imageClr)
        {
            // Each feature is marked by a green horizontal segment three pixels wide, centred on
            // its rounded position.
            foreach (PointF pt in featuresArray)
            {
                Point pt1 = new Point((int)Math.Round(pt.X) - 1, (int)Math.Round(pt.Y));
                Point pt2 = new Point((int)Math.Round(pt.X) + 1, (int)Math.Round(pt.Y));

                CvInvoke.Line(imageClr, pt1, pt2, new MCvScalar(0, 255, 0), 1, LineType.EightConnected, 0);
            }
        }

        //---------------------
        private void TextBoxImgIdx_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter clamps the typed index to 0 … TotalNumImages - 1 and shows that frame;
            // Convert.ToInt32 throws a FormatException on text that is not a whole number.
            if (e.KeyCode == Keys.Enter)
            {
                int idx = Convert.ToInt32(this.textBoxImgIdx.Text);
                if (idx < 0)
                {
                    idx = 0;
                }
                if (idx > this._recProps.TotalNumImages - 1)
                {
                    idx = (int)this._recProps.TotalNumImages - 1;
                }

                this._img_idx = (uint)idx;
                this.UpdatDisplayedeImage();
            }
        }

        //---------------------
        private void buttonExportSpecY_Click(object sender, EventArgs e)
        {
            this.ExportSpecAmplitudes(this._amplitudeDataY_Ref, "Y");
        }

        //---------------------
        private void ExportSpecAmplitudes(double[] arAmp, string orientation)
        {
            // With no amplitudes yet, arSpec stays null and the file is created empty.
            float[] arSpec = null;
            if (arAmp != null)
            {
                QUAVIREX.Calculations.Filtering.MKL_FFT mklFFT = new QUAVIREX.Calculations.Filtering.MKL_FFT(this._logger, arAmp.Length);
                // The Hanning window is applied here, so the FFT is run with no window of its own.
                float[] window = QUAVIREX.Calculations.Windowing.Hanning(Array.ConvertAll(arAmp, y => (float)y));
                arSpec = mklFFT.Execute(window, enWindowType.None);
                mklFFT.Cleanup();
            }

            string path = "spectra";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // The Comparison text (Reference or Previous) is added to the file name, so spectra of
            // both choices export to separate files.
            string dataType = this.comboBoxComparison.SelectedItem.ToString();

            using (StreamWriter outputFile = new StreamWriter(Path.Combine(path, Path.GetFileNameWithoutExtension(this._filename) + "-" + orientation + "-" + 
                DateTime.Now.ToShortTimeString() + "_" + dataType + ".csv").Replace(":", "_"), true))
            {
                for (int i = 0; arSpec != null && i < arSpec.Length; i++)
                {
                    outputFile.WriteLine(arSpec[i].ToString() + ",");
                }
            }
        }

        //---------------------
        private double[] CorrelateRefAndPrevFlow(double[] arFlowRef, double[] arFlowPrv, double framerate, out double[] percentDif, out double thresh)
        {
            // percentDif[i] is the absolute change of the reference series from frame i - 1;
            // element 0 stays 0 and still counts in the mean and standard deviation.
            double[] arDispY = new double[arFlowRef.Length];
            percentDif = new double[arFlowRef.Length];

            for (int i = 1; i < arFlowRef.Length; i++)
            {
                percentDif[i] = Math.Abs(arFlowRef[i] - arFlowRef[i-1]);
            }
            double m, s;
            QUAVIREX.Calculations.MathHelper.StandardDeviation(percentDif, out m, out s);
            // A change is treated as a jump when it is more than 1.5 standard deviations above the
            // mean; m = 0.2 and s = 0.1 give 0.35.
            thresh = m + 1.5 * s;

            // Below the threshold the reference value is kept. Above it, the value is the last
            // output plus that frame's Prv step. Suppose thresh is 0.5, Ref is {0, 0.1, 1.0} and
            // Prv[2] is 0.2: the output is {0, 0.1, 0.3}. Element 0 is always 0.
            for (int i = 1; i < arFlowRef.Length; i++)
            {
                if (percentDif[i] > thresh)
                {
                    arDispY[i] = arDispY[i - 1] + arFlowPrv[i];
                }
                else
                {
                    arDispY[i] = arFlowRef[i];
                }
            }

            return arDispY;
        }
    }
}
