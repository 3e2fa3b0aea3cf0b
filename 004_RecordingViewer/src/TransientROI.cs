/*
 * Shows one recorded frame at a time and lets the user draw a rectangle on it; that rectangle
 * triggers a displacement run over the whole recording. Features are found inside the rectangle on
 * frame 0, then passed with an enlarged patch around it to TransientDispCalcs. The X and Y
 * displacement, the smoothed bands and the error series that come back are plotted against time.
 * The results are kept in fields, and they feed later frame navigation (path overlay and ROI
 * thumbnails) and the CSV waveform and spectrum exports. Recalculate reruns the same pipeline on
 * the stored rectangle.
 */
using ImageAccess;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using QUAVIREX.Calculations.Filtering;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using QUAVIREX.Common;
using LorraRex;
using QUAVIREX.Shared.Controls;

namespace RecordingViewer
{
    /// <summary>
    /// Form that owns the image viewer, the input panel and three charts; all calculation state
    /// lives in the fields below and is replaced as a whole on each successful run.
    /// </summary>
    public class TransientROI : Form
    {
        private readonly QUAVIREX_log _logger;
        /// <summary>
        /// Viewer placed in panelImageControl; its rectangle-ROI callback is OnROIDefined.
        /// </summary>
        private readonly ImageControl imageControl;

        ImageFileAccess _imageFileAccess;
        RecordingProperties _recProps;
        string _filename;
        /// <summary>
        /// Top-left corner and size of the normalized ROI in full-image pixels, set by
        /// OnROIDefined; an empty size means no run has been requested yet, which
        /// buttonRefresh_Click checks.
        /// </summary>
        Point _roiPnt;
        Size _roiSz;

        /// <summary>
        /// Index of the frame shown in the viewer; the prev/next buttons wrap it around and the
        /// index box clamps it to the recording's range.
        /// </summary>
        private uint _img_idx;

        /// <summary>
        /// Calculation engine; created at the end of the constructor, so it is still null during
        /// the first image update.
        /// </summary>
        TransientDispCalcs _transientDispCalcs;
        /// <summary>
        /// Per-frame displacement in display units, filled by GetData; the exports and the mils
        /// plot read these two arrays.
        /// </summary>
        private double[] _amplitudeDataX;
        double[] _amplitudeDataY;
        /// <summary>
        /// Per-frame displacement in pixels; DrawPath uses these to place path circles, and the
        /// pixels plot reads them.
        /// </summary>
        double[] _pixDataX;
        double[] _pixDataY;
        /// <summary>
        /// ROI images indexed by frame number, shown as source and comparison thumbnails when
        /// navigating.
        /// </summary>
        Image<Rgb, byte>[] _sourceROIs;
        Image<Rgb, byte>[] _comparisonROIs;
        /// <summary>
        /// Feature positions found in frame 0, relative to the ROI's top-left corner; DrawPath
        /// anchors the path at element 0 only.
        /// </summary>
        PointF[] _refInputFeaturesArray;

        #region "designer variables"

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraCharts.ChartControl chartDisplacementX;
        private System.Windows.Forms.SplitContainer splitContainer;
        private DevExpress.XtraCharts.ChartControl chartDisplacementY;
        private System.Windows.Forms.Panel panelError;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelDispY;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelDispX;
        private System.Windows.Forms.Label label2;
        private DevExpress.XtraCharts.ChartControl chartError;
        private System.Windows.Forms.Panel panelInputs;
        private System.Windows.Forms.Panel panelImageControl;        
        private System.Windows.Forms.Button buttonExportY;
        private System.Windows.Forms.Button buttonExportX;
        private System.Windows.Forms.Panel panelROI;
        private System.Windows.Forms.Panel panelROIHeader;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox pictureBoxROISource;
        private System.Windows.Forms.Panel panelInputLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textFlowEpsilon;
        private System.Windows.Forms.TextBox textMaxIterations;
        private System.Windows.Forms.TextBox textNumFeat;
        private System.Windows.Forms.Label labelFlowEpsilon;
        private System.Windows.Forms.Label labelNumIterations;
        private System.Windows.Forms.Label labelNumFeatures;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.TextBox textMaxPyramidLevels;
        private System.Windows.Forms.TextBox textSearchWindowSize;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox comboBoxFeatureType;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxComparison;
        private System.Windows.Forms.Label labelComparison;
        private System.Windows.Forms.Label labelPkPkY;
        private System.Windows.Forms.Label labelDispPkY;
        private System.Windows.Forms.Label labelPkPkX;
        private System.Windows.Forms.Label labelDispPkX;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ComboBox comboDisplayUnits;
        private System.Windows.Forms.TextBox textBoxDistance;
        private System.Windows.Forms.TextBox textBoxFocalLength;
        private System.Windows.Forms.TextBox textBoxFrameRate;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label labelDistance;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label12;
        
        private System.Windows.Forms.TextBox textBoxPixelSize;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonPrev;
        private System.Windows.Forms.Label labelIdxLabel;
        private System.Windows.Forms.TextBox textBoxImgIdx;
        private System.Windows.Forms.PictureBox pictureBoxROIDest;
        private System.Windows.Forms.Button buttonExportSpecY;
        private System.Windows.Forms.Button buttonExportSpecX;

        #endregion

        /// <summary>
        /// Stores the recording handles and builds the viewer. It then fills the input boxes from
        /// the recording properties and fixes the three disabled combo boxes to their starting
        /// choices.
        /// </summary>
        public TransientROI(QUAVIREX_log logger, ImageFileAccess imageFileAccess, RecordingProperties recProps, string filename)
        {
            // Runs first, so every designer control exists before it is positioned or filled;
            // resize events raised inside it reach splitContainer_Panel1_Resize while _recProps is
            // still null.
            InitializeComponent();

            _logger = logger;
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _filename = filename;
          
            // Passing OnROIDefined as the delegate is what links drawing a rectangle in the viewer
            // to a full recalculation.
            imageControl = new ImageControl(_logger, new ROIDefinedDelegate(OnROIDefined), null, string.Empty, false);
            imageControl.AllowAnnotations = true;
            imageControl.AllowGrid(true);
            imageControl.Dock = DockStyle.Fill;
            // Rectangle mode; OnROIDefined reads only the first ROI in the list it receives.
            imageControl.EnableROI(enROIMode.Rectangle, true);

            panelImageControl.Controls.Add(imageControl);

            _img_idx = 0;
            _roiPnt = new Point();
            _roiSz = new Size();

            // No path arrays exist yet, so DrawPath draws nothing and only the raw frame 0
            // appears.
            UpdatDisplayedeImage();

            // Only the label follows the unit setting; the number shown is _recProps.Distance
            // unchanged.
            if (_recProps.DistanceUnits == enDistanceUnits.FEET)
            {
                labelDistance.Text = "Distance (ft):";
            }
            else
            {
                labelDistance.Text = "Distance (m):";
            }
            // OnROIDefined later reads these boxes back, so calculations use the rounded text and
            // any user edit. For example, a focal length of 12.46 is shown and used as 12.5.
            textBoxDistance.Text = _recProps.Distance.ToString("0.0");
            textBoxFocalLength.Text = _recProps.FocalLength.ToString("0.0");
            textBoxFrameRate.Text = _recProps.Framerate.ToString("0.0");
            textBoxPixelSize.Text = _recProps.PixelSize.ToString("0.00000");
            panelError.Visible = true;
            chartError.Visible = true;

            // set up panel sizing once the form loads (a SplitterPanel of Mono reports a width and
            // height of 0 until its form is shown)
            Load += (s, e) => { splitContainer_Panel1_Resize(null, null); splitContainer_Panel2_Resize(null, null); };
            // The designer disables these combos, so these indices stay fixed: Best Single Corner,
            // Previous, and Mils.
            comboBoxFeatureType.SelectedIndex = 1;
            comboBoxComparison.SelectedIndex = 1;
            comboDisplayUnits.SelectedIndex = 0;

            _transientDispCalcs = new TransientDispCalcs();

        }

        /// <summary>
        /// Reads frame _img_idx, draws the tracked path over it and shows it in the viewer. It also
        /// syncs the index box and swaps the ROI thumbnails for that frame.
        /// </summary>
        private void UpdatDisplayedeImage()
        {
            DateTime timestamp;
            Bitmap bitmap;

            // Returns the frame as a Bitmap plus its timestamp; the timestamp is passed on to the
            // viewer unchanged.
            _imageFileAccess.ReadImage(_img_idx, _recProps, true, out timestamp, out bitmap, false);

            // displays the path over the image presented
            Image<Rgb, byte> displayimage = bitmap.ToImage<Rgb, byte>();
            // Draws onto the converted copy, so the path overlay appears only on the displayed
            // image.
            DrawPath(_pixDataX, _pixDataY, displayimage, (int)_img_idx);

            imageControl.SetImage(_img_idx, timestamp, displayimage.AsBitmap());
            textBoxImgIdx.Text = _img_idx.ToString();

            // Null only while the constructor runs, before the engine exists.
            if (_transientDispCalcs != null)
            {
                // Thumbnails need a finished run and a frame from 1 upward; frame 0 is the
                // reference and shows empty boxes.
                if (_img_idx >= 1  && _sourceROIs != null && _comparisonROIs != null)
                {
                    pictureBoxROISource.Image = _sourceROIs[_img_idx].AsBitmap();
                    pictureBoxROIDest.Image = _comparisonROIs[_img_idx].AsBitmap();
                }
                else
                {
                    pictureBoxROISource.Image = null;
                    pictureBoxROIDest.Image = null;
                }
            }
        }


        /// <summary>
        /// Runs the full displacement pipeline for the first ROI in the list and fills the charts.
        /// It returns doROI_FAILED, with the charts left empty, when the list is empty, input text
        /// does not parse or no features are found.
        /// </summary>
        enResult OnROIDefined(List<Roi> listROIs)
        {
            // An empty list means there is no rectangle to work with.
            if (listROIs.Count == 0)
            {
                return enResult.doROI_FAILED;
            }

            // validate and normalize ROI from control
            Rectangle rectROI = Rectangle.Round(listROIs[0].ImageRectangle);
            // The normalized rectangle, not the one drawn, is what gets stored and reused by
            // Recalculate.
            rectROI = ROICalcContainer.NormalizeRoiRectForCalcs(rectROI, imageControl.ImageSize);

            var roiLoc = rectROI.Location;
            var roiSz = rectROI.Size;

            // store the ROI globally
            _roiPnt = roiLoc;
            _roiSz = roiSz;

            // Series 0 of each displacement chart carries the trace and series 1 the smoothed
            // band. All are cleared before any check, so a failed run never leaves stale points.
            DevExpress.XtraCharts.Series seriesX = chartDisplacementX.Series[0];
            seriesX.Points.Clear();
            DevExpress.XtraCharts.Series seriesBandwidthX = chartDisplacementX.Series[1];
            seriesBandwidthX.Points.Clear();

            DevExpress.XtraCharts.Series seriesY = chartDisplacementY.Series[0];
            seriesY.Points.Clear();

            DevExpress.XtraCharts.Series seriesBandwidthY = chartDisplacementY.Series[1];
            seriesBandwidthY.Points.Clear();

            DevExpress.XtraCharts.Series seriesError = chartError.Series[0];
            seriesError.Points.Clear();

            // Text that is not a number fails to parse, so a bad entry in any input box ends
            // the run here before calculation starts.
            int numFeat, numIter, searchWindowSize, maxLevels;
            double epsilon;
            if (!int.TryParse(textNumFeat.Text, out numFeat) || !int.TryParse(textMaxIterations.Text, out numIter) ||
                !double.TryParse(textFlowEpsilon.Text, out epsilon) || !int.TryParse(textSearchWindowSize.Text, out searchWindowSize) ||
                !int.TryParse(textMaxPyramidLevels.Text, out maxLevels))
            {
                return enResult.doROI_FAILED;
            }

            // Picks both the axis title and, in the plot loop, which array to draw: display-unit
            // amplitudes or pixel values.
            bool bDisplayInMils = true;
            if (comboDisplayUnits.SelectedIndex == 0)
            {
                // mils
                bDisplayInMils = true;
                (((DevExpress.XtraCharts.XYDiagram)chartDisplacementX.Diagram).AxisY).Title.Text = "mils";
                (((DevExpress.XtraCharts.XYDiagram)chartDisplacementY.Diagram).AxisY).Title.Text = "mils";
            }
            else
            {
                bDisplayInMils = false;
                (((DevExpress.XtraCharts.XYDiagram)chartDisplacementX.Diagram).AxisY).Title.Text = "pixels";
                (((DevExpress.XtraCharts.XYDiagram)chartDisplacementY.Diagram).AxisY).Title.Text = "pixels";
            }

            // Combo index to feature type; any index above 3, and also -1 for no selection, falls
            // to VerticalEdges.
            enFeatureType defaultFeatureType;
            if (comboBoxFeatureType.SelectedIndex == 0)
            {
                defaultFeatureType = enFeatureType.AllFeatures;
            }
            else if (comboBoxFeatureType.SelectedIndex == 1)
            {
                defaultFeatureType = enFeatureType.BestSingleCorner;
            }
            else if (comboBoxFeatureType.SelectedIndex == 2)
            {
                defaultFeatureType = enFeatureType.BestCorners;
            }
            else if (comboBoxFeatureType.SelectedIndex == 3)
            {
                defaultFeatureType = enFeatureType.HorizontalEdges;
            }
            else
            {
                defaultFeatureType = enFeatureType.VerticalEdges;
            }

            // extract the first image
            Bitmap imageInput;
            DateTime frameTime;
            // The reference is always frame 0, whatever frame the viewer is showing.
            _imageFileAccess.ReadImage(0, _recProps, true, out frameTime, out imageInput, false);

            // extract the ROI from the current image
            Image<Gray, byte> _imageRef = imageInput.ToImage<Gray, byte>();
            // Setting the Emgu ROI makes Copy return only the rectangle, so _imageROIRef is a
            // patch of the ROI's size; feature coordinates come back relative to its corner.
            _imageRef.ROI = new Rectangle(_roiPnt, _roiSz);
            Image<Gray, byte> _imageROIRef = _imageRef.Copy();
            _refInputFeaturesArray = DispCalcs.FindFeatures(defaultFeatureType, _imageROIRef, numFeat);

            // No features means nothing can be tracked, so the run stops here; the charts stay
            // empty.
            if (_refInputFeaturesArray == null)
            {
                return enResult.doROI_FAILED;
            }

            // update the ROI image with features
            Image<Rgb, byte> sourceROIImage = _imageROIRef.Convert<Rgb, byte>();
            // we alter the image temporarily to show features

            DrawFeatures(_refInputFeaturesArray, sourceROIImage);
            // A new Bitmap gives the picture box its own copy, independent of the Emgu image's
            // buffer.
            pictureBoxROISource.Image = new Bitmap(sourceROIImage.AsBitmap());
            splitContainer_Panel2_Resize(null, null);


            // get data parameters
            double distanceFt = Convert.ToDouble(textBoxDistance.Text);
            double focalLengthMm = Convert.ToDouble(textBoxFocalLength.Text);
            double pixelSize = Convert.ToDouble(textBoxPixelSize.Text);

           
            // calculate the expanded ROI
            Size roiExpSz = new Size();
            Point roiExpPnt = new Point();
            // Yields a larger rectangle around the ROI, bounded by the frame size. The same
            // _imageRef then has its ROI moved to that rectangle so Copy returns the enlarged
            // patch.
            DispCalcs.ExpandROI(_roiSz, _roiPnt, imageInput.Size, out roiExpSz, out roiExpPnt);

            _imageRef.ROI = new Rectangle(roiExpPnt, roiExpSz);
            Image<Gray, byte> _imageExpROIRef = _imageRef.Copy();

            // Offset of the ROI inside the enlarged patch. For example, ROI at (100,80) and
            // enlarged at (60,50) give a shift of (40,30), so a feature at (3,4) in the ROI
            // becomes (43,34) in the patch.
            int shiftX = this._roiPnt.X - roiExpPnt.X;
            int shiftY = this._roiPnt.Y - roiExpPnt.Y;

            PointF[] refInputFeaturesArray_ExpRoiCoords = new PointF[_refInputFeaturesArray.Length];

            for (int i = 0; i < _refInputFeaturesArray.Length; i++)
            {
                refInputFeaturesArray_ExpRoiCoords[i] = new PointF(_refInputFeaturesArray[i].X + shiftX, _refInputFeaturesArray[i].Y + shiftY);
            }
            
            // The engine gets the enlarged reference patch and the features shifted into its
            // coordinates, together with the optical-flow settings and the optics values.
            _transientDispCalcs.PerformCalcs(_imageFileAccess, _recProps, defaultFeatureType, numIter, epsilon, searchWindowSize, maxLevels, numFeat, roiExpPnt, roiExpSz, 
                refInputFeaturesArray_ExpRoiCoords, _imageExpROIRef, distanceFt, focalLengthMm, pixelSize);
                        
            double pkpkX; 
            double pkpkY;
            int[] displacementErrorsArray;
            double[] maxResidualDisplacementErrorsArray;
            double[] maxBandwidthWindowDisplacementErrorsArray;
            int windowSize;

            // Replaces the fields that navigation and export read; the main image is not redrawn
            // here, so the path appears on the next frame change.
            _transientDispCalcs.GetData(out _amplitudeDataX, out _amplitudeDataY, out pkpkX, out pkpkY, out displacementErrorsArray, out _sourceROIs, out _comparisonROIs,
                out _pixDataX, out _pixDataY);

            // The two smoothed arrays start windowSize frames in, which the plot loop below
            // accounts for.
            _transientDispCalcs.GetSmoothedData(out maxBandwidthWindowDisplacementErrorsArray, out maxResidualDisplacementErrorsArray, out windowSize);

            // Sets the time axis: point i sits at i / frameRate seconds, so at 30 frames per
            // second point 15 is at 0.5 s.
            double frameRate = Convert.ToDouble(textBoxFrameRate.Text);
            // The X amplitude length drives the loop; the Y, pixel and error arrays are indexed
            // with the same i and must be at least as long.
            for (int i = 0; i < _amplitudeDataX.Length; i++)
            {                
                double time = i / frameRate;
                if (bDisplayInMils)
                {
                    seriesX.Points.Add(new DevExpress.XtraCharts.SeriesPoint(time, new double[] { _amplitudeDataX[i] }));
                    seriesY.Points.Add(new DevExpress.XtraCharts.SeriesPoint(time, new double[] { _amplitudeDataY[i] }));
                }
                else
                {
                    seriesX.Points.Add(new DevExpress.XtraCharts.SeriesPoint(time, new double[] { _pixDataX[i] }));
                    seriesY.Points.Add(new DevExpress.XtraCharts.SeriesPoint(time, new double[] { _pixDataY[i] }));
                }

                // The band is drawn only where the window fits on both sides. With windowSize 5
                // and 100 frames, i runs 5 to 94 and reads smoothed entries 0 to 89.
                if ((i >= windowSize) && (i < _amplitudeDataX.Length - windowSize))
                {
                    seriesBandwidthX.Points.Add(new DevExpress.XtraCharts.SeriesPoint(time, new double[] { maxBandwidthWindowDisplacementErrorsArray[(i - windowSize)]}));
                    seriesBandwidthY.Points.Add(new DevExpress.XtraCharts.SeriesPoint(time, new double[] { maxResidualDisplacementErrorsArray[(i - windowSize)] }));
                }

                seriesError.Points.Add(new DevExpress.XtraCharts.SeriesPoint(time, new double[] { displacementErrorsArray[i] }));
            }
            // Peak-to-peak values shown to three decimals in the X and Y header bars.
            labelPkPkX.Text = pkpkX.ToString("0.000");     
            labelPkPkY.Text = pkpkY.ToString("0.000");

            return enResult.doSUCCESS;

        }

        #region "slots"

        /// <summary>
        /// Stacks the left panel from top to bottom: viewer, navigation row, input panel, then ROI
        /// thumbnails, with 10 px gaps.
        /// </summary>
        private void splitContainer_Panel1_Resize(object sender, EventArgs e)
        {
            int spacing = 10;
            // Resize events fire during InitializeComponent, before the constructor has set
            // _recProps; this check skips those early calls.
            if (_recProps == null)
                return;

            panelImageControl.Location = new Point(spacing, 0);
            // The viewer gets whatever height is left. For example, 855 − 224 − 376 − 30 = 225,
            // which matches the designer height.
            panelImageControl.Size = new Size(splitContainer.Panel1.Width, splitContainer.Panel1.Height - panelInputs.Height - panelROI.Height - 3 * spacing);

            buttonPrev.Location = new Point(splitContainer.Panel1.Width / 2 - 30, panelImageControl.Height + spacing);
            buttonNext.Location = new Point(splitContainer.Panel1.Width / 2 + 5, panelImageControl.Height + spacing);

            labelIdxLabel.Location = new Point(splitContainer.Panel1.Width / 2 + 40, panelImageControl.Height + spacing+2);
            textBoxImgIdx.Location = new Point(labelIdxLabel.Location.X+40, labelIdxLabel.Location.Y);

            panelInputs.Size = new Size(splitContainer.Panel1.Width, panelInputs.Height);
            panelInputs.Location = new Point(panelInputs.Location.X, buttonPrev.Location.Y + buttonPrev.Height + spacing);
            
            panelROI.Size = new Size(splitContainer.Panel1.Width, panelROI.Height);
            panelROI.Location = new Point(0, panelInputs.Location.Y + panelInputs.Size.Height + spacing);

            // The two thumbnails split the ROI panel width evenly, minus 10 px, and fill the
            // height under its header.
            pictureBoxROISource.Size = new Size((panelROI.Width - 10) / 2, panelROI.Height - panelROIHeader.Height - 10);
            pictureBoxROIDest.Location = new Point(pictureBoxROISource.Width + 3, pictureBoxROIDest.Location.Y);
            pictureBoxROIDest.Size = new Size((panelROI.Width - 10) / 2, panelROI.Height - panelROIHeader.Height - 10);
        }

        /// <summary>
        /// Stacks header, chart, header, chart, header, chart in the right panel; the three charts
        /// share the height left after the headers and gaps.
        /// </summary>
        private void splitContainer_Panel2_Resize(object sender, EventArgs e)
        {
            int spacing = 10;
            // total size = chart + panel + chart + panel + chart + panel. Panel = 25

            int chartHeight = ( splitContainer.Panel2.Height - panelDispX.Size.Height - panelDispY.Size.Height - panelError.Size.Height - (spacing * 3) ) / 3;

            panelDispX.Size = new Size(splitContainer.Panel2.Width, panelDispX.Height);
            // Export buttons stay pinned 160 and 80 px from the right edge of their header bar
            // when the panel changes width.
            buttonExportX.Location = new Point(panelDispX.Size.Width - 160, buttonExportX.Location.Y);
            buttonExportSpecX.Location = new Point(panelDispX.Size.Width - 80, buttonExportSpecX.Location.Y);
            int heightSoFar = panelDispX.Height + (spacing/2);
            chartDisplacementX.Size = new Size(splitContainer.Panel2.Width -40, chartHeight);
            chartDisplacementX.Location = new Point(20, heightSoFar);
            heightSoFar += chartDisplacementX.Height + (spacing/2);

            panelDispY.Location = new Point(panelDispY.Location.X, heightSoFar);
            panelDispY.Size = new Size(splitContainer.Panel2.Width, panelDispY.Height);
            buttonExportY.Location = new Point(panelDispY.Size.Width - 160, buttonExportY.Location.Y);
            buttonExportSpecY.Location = new Point(panelDispY.Size.Width - 80, buttonExportSpecY.Location.Y);

            heightSoFar += panelDispY.Height + (spacing/2);
            chartDisplacementY.Size = new Size(splitContainer.Panel2.Width - 40, chartHeight);
            chartDisplacementY.Location = new Point(20, heightSoFar);

            // The peak-to-peak captions stay 240 and 200 px from the right edge of the header
            // bars.
            labelDispPkX.Location = new Point(panelDispX.Width - 240, labelDispPkX.Location.Y);
            labelPkPkX.Location = new Point(panelDispX.Width - 200, labelPkPkX.Location.Y);
            labelDispPkY.Location = new Point(panelDispX.Width - 240, labelDispPkY.Location.Y);
            labelPkPkY.Location = new Point(panelDispY.Width - 200, labelPkPkY.Location.Y);

            heightSoFar += chartDisplacementY.Height + (spacing / 2);

            panelError.Location = new Point(panelError.Location.X, heightSoFar);
            panelError.Size = new Size(splitContainer.Panel2.Width, panelError.Height);
            heightSoFar += panelError.Height + (spacing / 2);
            chartError.Size = new Size(splitContainer.Panel2.Width - 40, chartHeight);
            chartError.Location = new Point(20, heightSoFar);
        }

        /// <summary>
        /// Splits the input panel into two columns at half its width and sizes each field to half
        /// the width minus 110. At 361 px the second column starts at 180 and fields are 70 px
        /// wide, matching the designer.
        /// </summary>
        private void panelInputs_Resize(object sender, EventArgs e)
        {
            int col2_x = panelInputs.Width/2;
            int wndw = panelInputs.Width / 2 - 110; // size of each input fields

            this.textBoxFrameRate.Width = wndw;
            this.textBoxFocalLength.Width = wndw;
            this.textBoxDistance.Width = wndw;
            this.textBoxPixelSize.Width = wndw;
            this.comboBoxFeatureType.Width = wndw;
            this.textNumFeat.Width = wndw;

            this.label7.Location = new Point(col2_x, this.label7.Location.Y);
            this.labelNumIterations.Location = new Point(col2_x + 15, this.labelNumIterations.Location.Y);
            this.textMaxIterations.Location = new Point(col2_x + 100, this.textMaxIterations.Location.Y);
            this.textMaxIterations.Width = wndw;
            this.labelFlowEpsilon.Location = new Point(col2_x + 15, this.labelFlowEpsilon.Location.Y);
            this.textFlowEpsilon.Location = new Point(col2_x + 100, this.textFlowEpsilon.Location.Y);
            this.textFlowEpsilon.Width = wndw;
            this.label8.Location = new Point(col2_x + 15, this.label8.Location.Y);
            this.textSearchWindowSize.Location = new Point(col2_x + 100, this.textSearchWindowSize.Location.Y);
            this.textSearchWindowSize.Width = wndw;
            this.label9.Location = new Point(col2_x + 15, this.label9.Location.Y);
            this.textMaxPyramidLevels.Location = new Point(col2_x + 100, this.textMaxPyramidLevels.Location.Y);
            this.textMaxPyramidLevels.Width = wndw;
            this.labelComparison.Location = new Point(col2_x + 15, this.labelComparison.Location.Y);
            this.comboBoxComparison.Location = new Point(col2_x + 100, this.comboBoxComparison.Location.Y);
            this.comboBoxComparison.Width = wndw;
            this.label13.Location = new Point(col2_x + 15, this.label13.Location.Y);
            this.comboDisplayUnits.Location = new Point(col2_x + 100, this.comboDisplayUnits.Location.Y);
            this.comboDisplayUnits.Width = wndw;

            // Recalculate stays pinned 100 px from the panel's right edge.
            this.buttonRefresh.Location = new Point(panelInputs.Width-100, this.buttonRefresh.Location.Y);

        }

        /// <summary>
        /// Reruns OnROIDefined on the stored rectangle so edited inputs take effect without drawing
        /// again; it does nothing before the first ROI exists.
        /// </summary>
        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            if (_roiSz.IsEmpty)
            {
                return;
            }
            else
            {
                List<Roi> roiArray = new List<Roi>();
                // The stored values are already normalized, so the rectangle is normalized a
                // second time when OnROIDefined runs.
                Roi r = new Roi(_roiPnt, _roiSz);
                roiArray.Add(r);
                OnROIDefined(roiArray);
            }
        }


        private void buttonExportX_Click(object sender, EventArgs e)
        {
            ExportAmplitudes(_amplitudeDataX, "X");
        }

        private void buttonExportY_Click(object sender, EventArgs e)
        {
            ExportAmplitudes(_amplitudeDataY, "Y");
        }

        /// <summary>
        /// Writes one value per line, each followed by a comma, to a CSV in a "waveforms" folder
        /// relative to the current directory. A null array still creates or opens the file but
        /// writes nothing.
        /// </summary>
        private void ExportAmplitudes(double[] arAmp, string orientation)
        {
            string foldername = @"waveforms";
            if (!Directory.Exists(foldername))
            {
                Directory.CreateDirectory(foldername);
            }

            // The file name is recording name, axis and short time, with every colon replaced by
            // an underscore (14:05 becomes 14_05). Append mode means exports in the same minute
            // add to one file.
            using (StreamWriter sw = new StreamWriter(Path.Combine(foldername, 
                Path.GetFileNameWithoutExtension(_filename) + "-" + orientation + "-" + DateTime.Now.ToShortTimeString() + ".csv").Replace(":", "_"), true))
            {
                for (int i = 0; arAmp != null && i < arAmp.Length; i++)
                {
                    sw.WriteLine(arAmp[i].ToString() + ",");
                }
            }
        }


        /// <summary>
        /// Stepping back from frame 0 wraps to the last frame; with 50 frames, 0 goes to 49.
        /// </summary>
        private void buttonPrev_Click(object sender, EventArgs e)
        {
            // go to last image if index is 0
            if (_img_idx > 0)
            {
                _img_idx--;
            }
            else
            {
                _img_idx = _recProps.TotalNumImages - 1;
            }
            UpdatDisplayedeImage();
        }

        /// <summary>
        /// Stepping past the last frame wraps to 0; with 50 frames, 49 goes to 0.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            // go to first image after the last one
            _img_idx++;
            if (_img_idx >= _recProps.TotalNumImages)
            {
                _img_idx = 0;
            }
            UpdatDisplayedeImage();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Marks each feature with a green cross reaching 2 px in each direction from its rounded
        /// position, drawn straight onto the given image.
        /// </summary>
        public static void DrawFeatures(PointF[] featuresArray, Image<Rgb, byte> imageClr)
        {
            foreach (var pt in featuresArray)
            {
                Point ptH1 = new Point((int)Math.Round(pt.X) - 2, (int)Math.Round(pt.Y));
                Point ptH2 = new Point((int)Math.Round(pt.X) + 2, (int)Math.Round(pt.Y));
                Point ptV1 = new Point((int)Math.Round(pt.X), (int)Math.Round(pt.Y) + 2);
                Point ptV2 = new Point((int)Math.Round(pt.X), (int)Math.Round(pt.Y) - 2);
                CvInvoke.Line(imageClr, ptH1, ptH2, new MCvScalar(0, 255, 0), 1);
                CvInvoke.Line(imageClr, ptV1, ptV2, new MCvScalar(0, 255, 0), 1);
            }
        }

        /// <summary>
        /// Draws one small green circle per frame and a larger red one for the frame shown. The
        /// ROI-relative first reference feature plus the ROI corner is the anchor, and the pixel
        /// displacement is added to it.
        /// </summary>
        private void DrawPath(double[] pathX, double[] pathY, Image<Rgb, byte> imageClr, int idx)
        {

            // All three arrays exist only after a successful run, so nothing is drawn before then.
            if ((pathX != null) && (pathY != null) && (_refInputFeaturesArray != null))
            {
                int X, Y;
                Point pnt;
                // this is pretty crude, but should work.  Essentially, we're tracking displacement from the original.  A bit crude, but 
                // we're just looking for a way to describe the movement relative to an individual feature....
                for (int i = 0; i < pathX.Length; i++)
                {
                    X = (int)Math.Round(_refInputFeaturesArray[0].X + _roiPnt.X + pathX[i]);
                    // pathY is subtracted, so positive values plot upward even though image rows
                    // grow downward.
                    Y = (int)Math.Round(_refInputFeaturesArray[0].Y + _roiPnt.Y - pathY[i]);
                    pnt = new Point(X, Y);
                    CvInvoke.Circle(imageClr, pnt, 4, new MCvScalar(0, 255, 0), 1);
                }

                // Frame idx reads path entry idx − 1, so frame 0 gets no red marker.
                if (idx > 0)
                {
                    // draw the current position with red circle
                    X = (int)Math.Round(_refInputFeaturesArray[0].X + _roiPnt.X + pathX[idx - 1]);
                    Y = (int)Math.Round(_refInputFeaturesArray[0].Y + _roiPnt.Y - pathY[idx - 1]);
                    pnt = new Point(X, Y);
                    CvInvoke.Circle(imageClr, pnt, 8, new MCvScalar(255, 0, 0), 3);
                }
            }
        }



        #endregion

        /// <summary>
        /// Enter jumps to the typed frame. Non-numeric text is ignored and values are clamped: −3
        /// becomes 0, and 120 becomes 49 with 50 frames.
        /// </summary>
        private void TextBoxImgIdx_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                int idx;
                if (!int.TryParse(textBoxImgIdx.Text, out idx))
                    return;

                if (idx < 0)
                    idx = 0;

                if (idx > (_recProps.TotalNumImages-1))
                    idx = (int)_recProps.TotalNumImages-1;

                _img_idx = (uint)idx;
                UpdatDisplayedeImage();
            }
        }

        private void buttonExportSpecX_Click(object sender, EventArgs e)
        {
            ExportSpecAmplitudes(_amplitudeDataX, "X");
        }

        private void buttonExportSpecY_Click(object sender, EventArgs e)
        {
            ExportSpecAmplitudes(_amplitudeDataY, "Y");
        }

        /// <summary>
        /// Converts the amplitudes to float, applies a Hanning window and runs the FFT, then writes
        /// each spectrum value to a CSV in a "spectra" folder. A null array creates the file empty.
        /// </summary>
        private void ExportSpecAmplitudes(double[] arAmp, string orientation)
        {
            
            float[] arSpec = null;
            if (arAmp != null)
            {
                // The FFT object is sized to the input length and released with Cleanup once the
                // spectrum is back.
                MKL_FFT fft = new MKL_FFT(_logger, arAmp.Length);

                float[] windowedFloatArray = QUAVIREX.Calculations.Windowing.Hanning( Array.ConvertAll(arAmp,
                           y => (((float)y))));
                // calc FFT
                arSpec = fft.Execute(windowedFloatArray, enWindowType.HANNING);
                fft.Cleanup();
            }

            string foldername = @"spectra";
            if (!Directory.Exists(foldername))
            {
                Directory.CreateDirectory(foldername);
            }

            // use combobox to get comparison type
            string strCompare = comboBoxComparison.SelectedItem.ToString();

            // Naming follows ExportAmplitudes plus the comparison suffix; colons are replaced and
            // the file is opened for appending.
            using (StreamWriter sw = new StreamWriter(Path.Combine(foldername,
                Path.GetFileNameWithoutExtension(_filename) + "-" + orientation + "-" + DateTime.Now.ToShortTimeString() + "_" + strCompare + ".csv").Replace(":", "_"), true))
            {
                if (arSpec != null)
                {
                    for (int i = 0; i < arSpec.Length; i++)
                    {
                        sw.WriteLine(arSpec[i].ToString() + ",");
                    }
                }
            }
        }

        #region "Designer"

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container only when disposing from code; the base
            // form then disposes its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the split layout: viewer, navigation, inputs and ROI thumbnails on the left, and
        /// the three charts with their header bars on the right. Each chart has two line series,
        /// which OnROIDefined addresses by index.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraCharts.XYDiagram xyDiagram1 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series1 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView1 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.Series series2 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView2 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.XYDiagram xyDiagram2 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series3 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView3 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.Series series4 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView4 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.XYDiagram xyDiagram3 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series5 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView5 = new DevExpress.XtraCharts.LineSeriesView();
            DevExpress.XtraCharts.Series series6 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.LineSeriesView lineSeriesView6 = new DevExpress.XtraCharts.LineSeriesView();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.textBoxImgIdx = new System.Windows.Forms.TextBox();
            this.labelIdxLabel = new System.Windows.Forms.Label();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonPrev = new System.Windows.Forms.Button();
            this.panelROI = new System.Windows.Forms.Panel();
            this.pictureBoxROIDest = new System.Windows.Forms.PictureBox();
            this.panelROIHeader = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.pictureBoxROISource = new System.Windows.Forms.PictureBox();
            this.panelInputs = new System.Windows.Forms.Panel();
            this.textBoxPixelSize = new System.Windows.Forms.TextBox();
            this.textBoxDistance = new System.Windows.Forms.TextBox();
            this.textBoxFocalLength = new System.Windows.Forms.TextBox();
            this.textBoxFrameRate = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.labelDistance = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.comboDisplayUnits = new System.Windows.Forms.ComboBox();
            this.comboBoxComparison = new System.Windows.Forms.ComboBox();
            this.comboBoxFeatureType = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textMaxPyramidLevels = new System.Windows.Forms.TextBox();
            this.textSearchWindowSize = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.panelInputLabel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.textFlowEpsilon = new System.Windows.Forms.TextBox();
            this.textMaxIterations = new System.Windows.Forms.TextBox();
            this.textNumFeat = new System.Windows.Forms.TextBox();
            this.labelFlowEpsilon = new System.Windows.Forms.Label();
            this.labelNumIterations = new System.Windows.Forms.Label();
            this.labelNumFeatures = new System.Windows.Forms.Label();
            this.labelComparison = new System.Windows.Forms.Label();
            this.panelImageControl = new System.Windows.Forms.Panel();
            this.panelError = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.panelDispY = new System.Windows.Forms.Panel();
            this.buttonExportSpecY = new System.Windows.Forms.Button();
            this.labelPkPkY = new System.Windows.Forms.Label();
            this.labelDispPkY = new System.Windows.Forms.Label();
            this.buttonExportY = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.panelDispX = new System.Windows.Forms.Panel();
            this.buttonExportSpecX = new System.Windows.Forms.Button();
            this.labelPkPkX = new System.Windows.Forms.Label();
            this.labelDispPkX = new System.Windows.Forms.Label();
            this.buttonExportX = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.chartError = new DevExpress.XtraCharts.ChartControl();
            this.chartDisplacementY = new DevExpress.XtraCharts.ChartControl();
            this.chartDisplacementX = new DevExpress.XtraCharts.ChartControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelROI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROIDest)).BeginInit();
            this.panelROIHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROISource)).BeginInit();
            this.panelInputs.SuspendLayout();
            this.panelInputLabel.SuspendLayout();
            this.panelError.SuspendLayout();
            this.panelDispY.SuspendLayout();
            this.panelDispX.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(series6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView6)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContainer.Panel1.Controls.Add(this.textBoxImgIdx);
            this.splitContainer.Panel1.Controls.Add(this.labelIdxLabel);
            this.splitContainer.Panel1.Controls.Add(this.buttonNext);
            this.splitContainer.Panel1.Controls.Add(this.buttonPrev);
            this.splitContainer.Panel1.Controls.Add(this.panelROI);
            this.splitContainer.Panel1.Controls.Add(this.panelInputs);
            this.splitContainer.Panel1.Controls.Add(this.panelImageControl);
            this.splitContainer.Panel1.Resize += new System.EventHandler(this.splitContainer_Panel1_Resize);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContainer.Panel2.Controls.Add(this.panelError);
            this.splitContainer.Panel2.Controls.Add(this.panelDispY);
            this.splitContainer.Panel2.Controls.Add(this.panelDispX);
            this.splitContainer.Panel2.Controls.Add(this.chartError);
            this.splitContainer.Panel2.Controls.Add(this.chartDisplacementY);
            this.splitContainer.Panel2.Controls.Add(this.chartDisplacementX);
            this.splitContainer.Panel2.Resize += new System.EventHandler(this.splitContainer_Panel2_Resize);
            this.splitContainer.Size = new System.Drawing.Size(984, 855);
            this.splitContainer.SplitterDistance = 363;
            this.splitContainer.TabIndex = 0;
            // 
            // textBoxImgIdx
            // 
            this.textBoxImgIdx.Location = new System.Drawing.Point(295, 230);
            this.textBoxImgIdx.Name = "textBoxImgIdx";
            this.textBoxImgIdx.Size = new System.Drawing.Size(52, 20);
            this.textBoxImgIdx.TabIndex = 91;
            this.textBoxImgIdx.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBoxImgIdx_KeyDown);
            // 
            // labelIdxLabel
            // 
            this.labelIdxLabel.AutoSize = true;
            this.labelIdxLabel.Location = new System.Drawing.Point(256, 234);
            this.labelIdxLabel.Name = "labelIdxLabel";
            this.labelIdxLabel.Size = new System.Drawing.Size(36, 13);
            this.labelIdxLabel.TabIndex = 90;
            this.labelIdxLabel.Text = "Index:";
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(184, 229);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(25, 23);
            this.buttonNext.TabIndex = 89;
            this.buttonNext.Text = ">";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonPrev
            // 
            this.buttonPrev.Location = new System.Drawing.Point(144, 229);
            this.buttonPrev.Name = "buttonPrev";
            this.buttonPrev.Size = new System.Drawing.Size(25, 23);
            this.buttonPrev.TabIndex = 88;
            this.buttonPrev.Text = "<";
            this.buttonPrev.UseVisualStyleBackColor = true;
            this.buttonPrev.Click += new System.EventHandler(this.buttonPrev_Click);
            // 
            // panelROI
            // 
            this.panelROI.Controls.Add(this.pictureBoxROIDest);
            this.panelROI.Controls.Add(this.panelROIHeader);
            this.panelROI.Controls.Add(this.pictureBoxROISource);
            this.panelROI.Location = new System.Drawing.Point(2, 478);
            this.panelROI.Name = "panelROI";
            this.panelROI.Size = new System.Drawing.Size(361, 376);
            this.panelROI.TabIndex = 4;
            // 
            // pictureBoxROIDest
            // 
            this.pictureBoxROIDest.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxROIDest.Location = new System.Drawing.Point(185, 25);
            this.pictureBoxROIDest.Name = "pictureBoxROIDest";
            this.pictureBoxROIDest.Size = new System.Drawing.Size(176, 349);
            this.pictureBoxROIDest.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxROIDest.TabIndex = 85;
            this.pictureBoxROIDest.TabStop = false;
            // 
            // panelROIHeader
            // 
            this.panelROIHeader.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelROIHeader.Controls.Add(this.label5);
            this.panelROIHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelROIHeader.Location = new System.Drawing.Point(0, 0);
            this.panelROIHeader.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelROIHeader.Name = "panelROIHeader";
            this.panelROIHeader.Size = new System.Drawing.Size(361, 25);
            this.panelROIHeader.TabIndex = 84;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label5.Location = new System.Drawing.Point(4, 2);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 20);
            this.label5.TabIndex = 57;
            this.label5.Text = "ROI";
            // 
            // pictureBoxROISource
            // 
            this.pictureBoxROISource.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxROISource.Location = new System.Drawing.Point(1, 25);
            this.pictureBoxROISource.Name = "pictureBoxROISource";
            this.pictureBoxROISource.Size = new System.Drawing.Size(185, 349);
            this.pictureBoxROISource.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxROISource.TabIndex = 2;
            this.pictureBoxROISource.TabStop = false;
            // 
            // panelInputs
            // 
            this.panelInputs.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelInputs.Controls.Add(this.textBoxPixelSize);
            this.panelInputs.Controls.Add(this.textBoxDistance);
            this.panelInputs.Controls.Add(this.textBoxFocalLength);
            this.panelInputs.Controls.Add(this.textBoxFrameRate);
            this.panelInputs.Controls.Add(this.label16);
            this.panelInputs.Controls.Add(this.labelDistance);
            this.panelInputs.Controls.Add(this.label14);
            this.panelInputs.Controls.Add(this.label12);
            this.panelInputs.Controls.Add(this.label13);
            this.panelInputs.Controls.Add(this.comboDisplayUnits);
            this.panelInputs.Controls.Add(this.comboBoxComparison);
            this.panelInputs.Controls.Add(this.comboBoxFeatureType);
            this.panelInputs.Controls.Add(this.label10);
            this.panelInputs.Controls.Add(this.textMaxPyramidLevels);
            this.panelInputs.Controls.Add(this.textSearchWindowSize);
            this.panelInputs.Controls.Add(this.label9);
            this.panelInputs.Controls.Add(this.label8);
            this.panelInputs.Controls.Add(this.buttonRefresh);
            this.panelInputs.Controls.Add(this.label7);
            this.panelInputs.Controls.Add(this.label6);
            this.panelInputs.Controls.Add(this.panelInputLabel);
            this.panelInputs.Controls.Add(this.textFlowEpsilon);
            this.panelInputs.Controls.Add(this.textMaxIterations);
            this.panelInputs.Controls.Add(this.textNumFeat);
            this.panelInputs.Controls.Add(this.labelFlowEpsilon);
            this.panelInputs.Controls.Add(this.labelNumIterations);
            this.panelInputs.Controls.Add(this.labelNumFeatures);
            this.panelInputs.Controls.Add(this.labelComparison);
            this.panelInputs.Location = new System.Drawing.Point(0, 255);
            this.panelInputs.Name = "panelInputs";
            this.panelInputs.Size = new System.Drawing.Size(361, 224);
            this.panelInputs.TabIndex = 3;
            this.panelInputs.Resize += new System.EventHandler(this.panelInputs_Resize);
            // 
            // textBoxPixelSize
            // 
            this.textBoxPixelSize.Location = new System.Drawing.Point(99, 96);
            this.textBoxPixelSize.Name = "textBoxPixelSize";
            this.textBoxPixelSize.Size = new System.Drawing.Size(70, 20);
            this.textBoxPixelSize.TabIndex = 105;
            this.textBoxPixelSize.Text = "?";
            this.textBoxPixelSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxDistance
            // 
            this.textBoxDistance.Location = new System.Drawing.Point(99, 74);
            this.textBoxDistance.Name = "textBoxDistance";
            this.textBoxDistance.Size = new System.Drawing.Size(70, 20);
            this.textBoxDistance.TabIndex = 104;
            this.textBoxDistance.Text = "?";
            this.textBoxDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxFocalLength
            // 
            this.textBoxFocalLength.Location = new System.Drawing.Point(99, 52);
            this.textBoxFocalLength.Name = "textBoxFocalLength";
            this.textBoxFocalLength.Size = new System.Drawing.Size(70, 20);
            this.textBoxFocalLength.TabIndex = 103;
            this.textBoxFocalLength.Text = "?";
            this.textBoxFocalLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxFrameRate
            // 
            this.textBoxFrameRate.Location = new System.Drawing.Point(99, 31);
            this.textBoxFrameRate.Name = "textBoxFrameRate";
            this.textBoxFrameRate.Size = new System.Drawing.Size(70, 20);
            this.textBoxFrameRate.TabIndex = 102;
            this.textBoxFrameRate.Text = "?";
            this.textBoxFrameRate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(8, 96);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(55, 13);
            this.label16.TabIndex = 101;
            this.label16.Text = "Pixel Size:";
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Location = new System.Drawing.Point(8, 76);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(67, 13);
            this.labelDistance.TabIndex = 100;
            this.labelDistance.Text = "Distance (ft):";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(7, 56);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(72, 13);
            this.label14.TabIndex = 99;
            this.label14.Text = "Focal Length:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(7, 35);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(65, 13);
            this.label12.TabIndex = 98;
            this.label12.Text = "Frame Rate:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(194, 167);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(71, 13);
            this.label13.TabIndex = 96;
            this.label13.Text = "Display Units:";
            // 
            // comboDisplayUnits
            // 
            this.comboDisplayUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDisplayUnits.Enabled = false;
            this.comboDisplayUnits.FormattingEnabled = true;
            this.comboDisplayUnits.Items.AddRange(new object[] {
            "Mils",
            "Pixels"});
            this.comboDisplayUnits.Location = new System.Drawing.Point(285, 164);
            this.comboDisplayUnits.Name = "comboDisplayUnits";
            this.comboDisplayUnits.Size = new System.Drawing.Size(69, 21);
            this.comboDisplayUnits.TabIndex = 95;
            // 
            // comboBoxComparison
            // 
            this.comboBoxComparison.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxComparison.Enabled = false;
            this.comboBoxComparison.FormattingEnabled = true;
            this.comboBoxComparison.Items.AddRange(new object[] {
            "Reference",
            "Previous"});
            this.comboBoxComparison.Location = new System.Drawing.Point(285, 140);
            this.comboBoxComparison.Name = "comboBoxComparison";
            this.comboBoxComparison.Size = new System.Drawing.Size(69, 21);
            this.comboBoxComparison.TabIndex = 94;
            // 
            // comboBoxFeatureType
            // 
            this.comboBoxFeatureType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFeatureType.Enabled = false;
            this.comboBoxFeatureType.FormattingEnabled = true;
            this.comboBoxFeatureType.Items.AddRange(new object[] {
            "Best Features",
            "Best Single Corner",
            "Best Corners",
            "Horizontal Edges",
            "Vertical Edges"});
            this.comboBoxFeatureType.Location = new System.Drawing.Point(99, 134);
            this.comboBoxFeatureType.Name = "comboBoxFeatureType";
            this.comboBoxFeatureType.Size = new System.Drawing.Size(70, 21);
            this.comboBoxFeatureType.TabIndex = 93;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(21, 137);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(73, 13);
            this.label10.TabIndex = 92;
            this.label10.Text = "Feature Type:";
            // 
            // textMaxPyramidLevels
            // 
            this.textMaxPyramidLevels.Location = new System.Drawing.Point(285, 117);
            this.textMaxPyramidLevels.Name = "textMaxPyramidLevels";
            this.textMaxPyramidLevels.Size = new System.Drawing.Size(69, 20);
            this.textMaxPyramidLevels.TabIndex = 91;
            this.textMaxPyramidLevels.Text = "4";
            this.textMaxPyramidLevels.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textSearchWindowSize
            // 
            this.textSearchWindowSize.Location = new System.Drawing.Point(285, 95);
            this.textSearchWindowSize.Name = "textSearchWindowSize";
            this.textSearchWindowSize.Size = new System.Drawing.Size(69, 20);
            this.textSearchWindowSize.TabIndex = 90;
            this.textSearchWindowSize.Text = "15";
            this.textSearchWindowSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(193, 121);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(64, 13);
            this.label9.TabIndex = 89;
            this.label9.Text = "Max Levels:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(193, 98);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(86, 13);
            this.label8.TabIndex = 88;
            this.label8.Text = "Search Window:";
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Location = new System.Drawing.Point(259, 194);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(95, 23);
            this.buttonRefresh.TabIndex = 87;
            this.buttonRefresh.Text = "Recalculate";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(180, 34);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(74, 13);
            this.label7.TabIndex = 86;
            this.label7.Text = "Optical Flow...";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(7, 119);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(102, 13);
            this.label6.TabIndex = 85;
            this.label6.Text = "Feature Extraction...";
            // 
            // panelInputLabel
            // 
            this.panelInputLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelInputLabel.Controls.Add(this.label4);
            this.panelInputLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelInputLabel.Location = new System.Drawing.Point(0, 0);
            this.panelInputLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelInputLabel.Name = "panelInputLabel";
            this.panelInputLabel.Size = new System.Drawing.Size(361, 25);
            this.panelInputLabel.TabIndex = 83;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label4.Location = new System.Drawing.Point(4, 2);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(114, 20);
            this.label4.TabIndex = 57;
            this.label4.Text = "Input Variables";
            // 
            // textFlowEpsilon
            // 
            this.textFlowEpsilon.Location = new System.Drawing.Point(285, 73);
            this.textFlowEpsilon.Name = "textFlowEpsilon";
            this.textFlowEpsilon.Size = new System.Drawing.Size(69, 20);
            this.textFlowEpsilon.TabIndex = 7;
            this.textFlowEpsilon.Text = "0.000001";
            this.textFlowEpsilon.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textMaxIterations
            // 
            this.textMaxIterations.Location = new System.Drawing.Point(285, 50);
            this.textMaxIterations.Name = "textMaxIterations";
            this.textMaxIterations.Size = new System.Drawing.Size(69, 20);
            this.textMaxIterations.TabIndex = 6;
            this.textMaxIterations.Text = "200";
            this.textMaxIterations.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textNumFeat
            // 
            this.textNumFeat.Location = new System.Drawing.Point(99, 158);
            this.textNumFeat.Name = "textNumFeat";
            this.textNumFeat.Size = new System.Drawing.Size(70, 20);
            this.textNumFeat.TabIndex = 5;
            this.textNumFeat.Text = "10";
            this.textNumFeat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelFlowEpsilon
            // 
            this.labelFlowEpsilon.AutoSize = true;
            this.labelFlowEpsilon.Location = new System.Drawing.Point(193, 76);
            this.labelFlowEpsilon.Name = "labelFlowEpsilon";
            this.labelFlowEpsilon.Size = new System.Drawing.Size(88, 13);
            this.labelFlowEpsilon.TabIndex = 3;
            this.labelFlowEpsilon.Text = "Epsilon for Calcs:";
            // 
            // labelNumIterations
            // 
            this.labelNumIterations.AutoSize = true;
            this.labelNumIterations.Location = new System.Drawing.Point(193, 53);
            this.labelNumIterations.Name = "labelNumIterations";
            this.labelNumIterations.Size = new System.Drawing.Size(76, 13);
            this.labelNumIterations.TabIndex = 2;
            this.labelNumIterations.Text = "Max Iterations:";
            // 
            // labelNumFeatures
            // 
            this.labelNumFeatures.AutoSize = true;
            this.labelNumFeatures.Location = new System.Drawing.Point(20, 160);
            this.labelNumFeatures.Name = "labelNumFeatures";
            this.labelNumFeatures.Size = new System.Drawing.Size(76, 13);
            this.labelNumFeatures.TabIndex = 1;
            this.labelNumFeatures.Text = "Num Features:";
            // 
            // labelComparison
            // 
            this.labelComparison.AutoSize = true;
            this.labelComparison.Location = new System.Drawing.Point(193, 144);
            this.labelComparison.Name = "labelComparison";
            this.labelComparison.Size = new System.Drawing.Size(65, 13);
            this.labelComparison.TabIndex = 0;
            this.labelComparison.Text = "Comparison:";
            // 
            // panelImageControl
            // 
            this.panelImageControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControl.Location = new System.Drawing.Point(10, 2);
            this.panelImageControl.Name = "panelImageControl";
            this.panelImageControl.Size = new System.Drawing.Size(337, 225);
            this.panelImageControl.TabIndex = 2;
            // 
            // panelError
            // 
            this.panelError.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelError.Controls.Add(this.label3);
            this.panelError.Location = new System.Drawing.Point(0, 422);
            this.panelError.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelError.Name = "panelError";
            this.panelError.Size = new System.Drawing.Size(613, 25);
            this.panelError.TabIndex = 80;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label3.Location = new System.Drawing.Point(4, 2);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(126, 20);
            this.label3.TabIndex = 57;
            this.label3.Text = "Error (Avg, Max)";
            // 
            // panelDispY
            // 
            this.panelDispY.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelDispY.Controls.Add(this.buttonExportSpecY);
            this.panelDispY.Controls.Add(this.labelPkPkY);
            this.panelDispY.Controls.Add(this.labelDispPkY);
            this.panelDispY.Controls.Add(this.buttonExportY);
            this.panelDispY.Controls.Add(this.label1);
            this.panelDispY.Location = new System.Drawing.Point(0, 216);
            this.panelDispY.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelDispY.Name = "panelDispY";
            this.panelDispY.Size = new System.Drawing.Size(617, 25);
            this.panelDispY.TabIndex = 79;
            // 
            // buttonExportSpecY
            // 
            this.buttonExportSpecY.Location = new System.Drawing.Point(536, 2);
            this.buttonExportSpecY.Name = "buttonExportSpecY";
            this.buttonExportSpecY.Size = new System.Drawing.Size(76, 22);
            this.buttonExportSpecY.TabIndex = 96;
            this.buttonExportSpecY.Text = "Export Spec";
            this.buttonExportSpecY.UseVisualStyleBackColor = true;
            this.buttonExportSpecY.Click += new System.EventHandler(this.buttonExportSpecY_Click);
            // 
            // labelPkPkY
            // 
            this.labelPkPkY.AutoSize = true;
            this.labelPkPkY.Location = new System.Drawing.Point(431, 7);
            this.labelPkPkY.Name = "labelPkPkY";
            this.labelPkPkY.Size = new System.Drawing.Size(13, 13);
            this.labelPkPkY.TabIndex = 95;
            this.labelPkPkY.Text = "?";
            // 
            // labelDispPkY
            // 
            this.labelDispPkY.AutoSize = true;
            this.labelDispPkY.Location = new System.Drawing.Point(387, 7);
            this.labelDispPkY.Name = "labelDispPkY";
            this.labelDispPkY.Size = new System.Drawing.Size(38, 13);
            this.labelDispPkY.TabIndex = 94;
            this.labelDispPkY.Text = "Pk-pk:";
            // 
            // buttonExportY
            // 
            this.buttonExportY.Location = new System.Drawing.Point(459, 2);
            this.buttonExportY.Name = "buttonExportY";
            this.buttonExportY.Size = new System.Drawing.Size(74, 22);
            this.buttonExportY.TabIndex = 60;
            this.buttonExportY.Text = "Export Wfrm";
            this.buttonExportY.UseVisualStyleBackColor = true;
            this.buttonExportY.Click += new System.EventHandler(this.buttonExportY_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Location = new System.Drawing.Point(4, 2);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(18, 20);
            this.label1.TabIndex = 57;
            this.label1.Text = "Y";
            // 
            // panelDispX
            // 
            this.panelDispX.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelDispX.Controls.Add(this.buttonExportSpecX);
            this.panelDispX.Controls.Add(this.labelPkPkX);
            this.panelDispX.Controls.Add(this.labelDispPkX);
            this.panelDispX.Controls.Add(this.buttonExportX);
            this.panelDispX.Controls.Add(this.label2);
            this.panelDispX.Location = new System.Drawing.Point(0, 0);
            this.panelDispX.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelDispX.Name = "panelDispX";
            this.panelDispX.Size = new System.Drawing.Size(617, 25);
            this.panelDispX.TabIndex = 78;
            // 
            // buttonExportSpecX
            // 
            this.buttonExportSpecX.Location = new System.Drawing.Point(537, 2);
            this.buttonExportSpecX.Name = "buttonExportSpecX";
            this.buttonExportSpecX.Size = new System.Drawing.Size(76, 22);
            this.buttonExportSpecX.TabIndex = 95;
            this.buttonExportSpecX.Text = "Export Spec";
            this.buttonExportSpecX.UseVisualStyleBackColor = true;
            this.buttonExportSpecX.Click += new System.EventHandler(this.buttonExportSpecX_Click);
            // 
            // labelPkPkX
            // 
            this.labelPkPkX.AutoSize = true;
            this.labelPkPkX.Location = new System.Drawing.Point(431, 6);
            this.labelPkPkX.Name = "labelPkPkX";
            this.labelPkPkX.Size = new System.Drawing.Size(13, 13);
            this.labelPkPkX.TabIndex = 94;
            this.labelPkPkX.Text = "?";
            // 
            // labelDispPkX
            // 
            this.labelDispPkX.AutoSize = true;
            this.labelDispPkX.Location = new System.Drawing.Point(387, 6);
            this.labelDispPkX.Name = "labelDispPkX";
            this.labelDispPkX.Size = new System.Drawing.Size(38, 13);
            this.labelDispPkX.TabIndex = 93;
            this.labelDispPkX.Text = "Pk-pk:";
            // 
            // buttonExportX
            // 
            this.buttonExportX.Location = new System.Drawing.Point(458, 2);
            this.buttonExportX.Name = "buttonExportX";
            this.buttonExportX.Size = new System.Drawing.Size(76, 22);
            this.buttonExportX.TabIndex = 59;
            this.buttonExportX.Text = "Export Wfrm";
            this.buttonExportX.UseVisualStyleBackColor = true;
            this.buttonExportX.Click += new System.EventHandler(this.buttonExportX_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label2.Location = new System.Drawing.Point(4, 2);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(19, 20);
            this.label2.TabIndex = 57;
            this.label2.Text = "X";
            // 
            // chartError
            // 
            this.chartError.DataBindings = null;
            xyDiagram1.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram1.AxisY.VisibleInPanesSerializable = "-1";
            this.chartError.Diagram = xyDiagram1;
            this.chartError.Legend.Name = "Default Legend";
            this.chartError.Location = new System.Drawing.Point(22, 448);
            this.chartError.Name = "chartError";
            series1.Name = "Series 1";
            series1.ShowInLegend = false;
            series1.View = lineSeriesView1;
            series2.Name = "Series 2";
            series2.ShowInLegend = false;
            series2.View = lineSeriesView2;
            this.chartError.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series1,
        series2};
            this.chartError.Size = new System.Drawing.Size(591, 201);
            this.chartError.TabIndex = 3;
            // 
            // chartDisplacementY
            // 
            this.chartDisplacementY.DataBindings = null;
            xyDiagram2.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram2.AxisY.Title.Text = "Display Units";
            xyDiagram2.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram2.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram2.EnableAxisXScrolling = true;
            xyDiagram2.EnableAxisXZooming = true;
            xyDiagram2.EnableAxisYScrolling = true;
            xyDiagram2.EnableAxisYZooming = true;
            this.chartDisplacementY.Diagram = xyDiagram2;
            this.chartDisplacementY.Legend.Name = "Default Legend";
            this.chartDisplacementY.Location = new System.Drawing.Point(21, 240);
            this.chartDisplacementY.Name = "chartDisplacementY";
            series3.Name = "Series 1";
            series3.ShowInLegend = false;
            series3.View = lineSeriesView3;
            series4.Name = "Series 2";
            series4.View = lineSeriesView4;
            this.chartDisplacementY.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series3,
        series4};
            this.chartDisplacementY.Size = new System.Drawing.Size(593, 172);
            this.chartDisplacementY.TabIndex = 2;
            // 
            // chartDisplacementX
            // 
            this.chartDisplacementX.DataBindings = null;
            xyDiagram3.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram3.AxisY.Title.Text = "Display Units";
            xyDiagram3.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram3.AxisY.VisibleInPanesSerializable = "-1";
            xyDiagram3.EnableAxisXScrolling = true;
            xyDiagram3.EnableAxisXZooming = true;
            xyDiagram3.EnableAxisYScrolling = true;
            xyDiagram3.EnableAxisYZooming = true;
            this.chartDisplacementX.Diagram = xyDiagram3;
            this.chartDisplacementX.Legend.Name = "Default Legend";
            this.chartDisplacementX.Location = new System.Drawing.Point(23, 25);
            this.chartDisplacementX.Name = "chartDisplacementX";
            series5.Name = "Series 1";
            series5.ShowInLegend = false;
            series5.View = lineSeriesView5;
            series6.Name = "Series 2";
            series6.View = lineSeriesView6;
            this.chartDisplacementX.SeriesSerializable = new DevExpress.XtraCharts.Series[] {
        series5,
        series6};
            this.chartDisplacementX.Size = new System.Drawing.Size(593, 183);
            this.chartDisplacementX.TabIndex = 1;
            // 
            // TransientROI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(984, 855);
            this.Controls.Add(this.splitContainer);
            this.Name = "TransientROI";
            this.Text = "Displacement";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.panelROI.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROIDest)).EndInit();
            this.panelROIHeader.ResumeLayout(false);
            this.panelROIHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxROISource)).EndInit();
            this.panelInputs.ResumeLayout(false);
            this.panelInputs.PerformLayout();
            this.panelInputLabel.ResumeLayout(false);
            this.panelInputLabel.PerformLayout();
            this.panelError.ResumeLayout(false);
            this.panelError.PerformLayout();
            this.panelDispY.ResumeLayout(false);
            this.panelDispY.PerformLayout();
            this.panelDispX.ResumeLayout(false);
            this.panelDispX.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(xyDiagram3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(lineSeriesView6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(series6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chartDisplacementX)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
    #endregion
}
