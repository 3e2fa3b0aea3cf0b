/*
 * Displacement.cs
 *
 * Purpose: This form displays the ImageControl form within a panel, and gives the ability
 *          to draw ROIs on the image. The camera lens info such as distance and focal length
 *          are displayed, and editable, to assist with calculations. The displacement calcs
 *          are performed (over all the frames) using an optical flow method OpenCV / EmguCV.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

using Emgu.CV;                  // EmguCV (OpenCV)
using Emgu.CV.Util;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using LorraRex;
using QUAVIREX.Shared.Controls;

using QUAVIREX.Common;                   // QUAVIREX (common)
using ImageAccess;

using QUAVIREX.Calculations;            // QUAVIREX (Spectral & Filtering calcs)
using QUAVIREX.Calculations.Filtering;

using System.Threading.Tasks;

using DevExpress.XtraCharts;

using CC = Emgu.CV.CvInvoke;

namespace RecordingViewer
{
    public partial class Displacement : Form
    {
        QUAVIREX_log _logger = null;
        private ImageControl imageControl = null;
        ImageFileAccess _imageFileAccess = null;
        RecordingProperties _recProps = null;
        string _filename = "";
        Bitmap _fullImage = null;

        Point _roiPnt;
        Size _roiSz;

        uint _img_idx = 0;  // index of the displayed image

        DispCalcs _dispCalcs = null;
        double[] _amplitudeDataX = null;
        double[] _amplitudeDataY = null;

        Emgu.CV.Image<Rgb, byte>[] _comparisonROIs = null;  // used to store the versions of the ROI in all frames

        bool _compareToRef = false;

        bool _recalculateClicked = false;



        /***************************************************
         * CONSTRUCTOR
         ***************************************************/
        public Displacement(QUAVIREX_log logger,
                            ImageFileAccess imageFileAccess,
                            RecordingProperties recProps,
                            string filename)
        {
            InitializeComponent();

            // Save variables
            _logger = logger;
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _filename = filename;


            // Initialize image control...
            imageControl = new ImageControl(_logger,
                                            new ROIDefinedDelegate(OnROIDefined),
                                            null,           // no refresh plots delegate
                                            "",             // no preview label
                                            false);         // we don't want timestamp below

            // must happen before making this image control visible
            imageControl.AnnotationContainer.RecProperties = recProps;
            // RecProperties must be set before the control becomes visible.
            imageControl.AllowAnnotations = true;
            // AllowGrid must come before EnableROI.
            imageControl.AllowGrid(true);   // must happen before setting 'EnableROI'

            imageControl.Dock = DockStyle.Fill;
            imageControl.EnableROI(enROIMode.Rectangle, true);
            panelImageControl.Controls.Add(imageControl);

            // Set these to "zeroed" for now until the user has entered something
            _roiPnt = new Point(0, 0);
            _roiSz = new Size(0, 0);

            // Show one of the images
            _img_idx = 0;
            UpdatDisplayedeImage();


            if (_recProps.DistanceUnits == enDistanceUnits.Feet)
                labelDistance.Text = "Distance (ft):";
            else
                labelDistance.Text = "Distance (m):";

            textBoxDistance.Text = _recProps.Distance.ToString("0.0");
            textBoxFocalLength.Text = _recProps.FocalLength.ToString("0.0");
            textBoxFrameRate.Text = _recProps.Framerate.ToString("0.0");
            textBoxPixelSize.Text = _recProps.PixelSize.ToString("0.00000");

            // Force this visible for now only...
            panelError.Visible = true;
            chartError.Visible = true;

            // Runs both layout handlers once the form loads, now that _recProps is set. Panel1's
            // handler returns early while _recProps is null, and a SplitterPanel of Mono reports
            // a width and height of 0 until its form is shown.
            Load += (s, e) => { splitContainer_Panel1_Resize(null, null); splitContainer_Panel2_Resize(null, null); };

            // These indices match the designer item order. OnROIDefined reads the choices by
            // index, so reordering the items changes what is computed.
            comboBoxFeatureType.SelectedIndex = 1;  // "best corners"
            comboBoxComparison.SelectedIndex = 0;   // "reference";
            comboDisplayUnits.SelectedIndex = 0;    // "mils";

            // _dispCalcs stays null during the first UpdatDisplayedeImage call above, so no ROI
            // preview is drawn then.
            _dispCalcs = new DispCalcs(_logger);
        }


        private void UpdatDisplayedeImage()
        {
            // Load and show this frame
            _imageFileAccess.ReadImage(_img_idx, _recProps, 
                                       out DateTime ts, out ushort[] audio, 
                                       true, out byte[] aImage, 
                                       false, false);      

            // Only Mono12 is shown at 12 bits. Every other format is passed on as 8 bits.
            ushort bitsperpixel = (_recProps.ImageFormat == enImageFormat.Mono12) ? (ushort)12 : (ushort)8;
            imageControl.SetImage(aImage, _recProps.Width, _recProps.Height, bitsperpixel, audio, enFrameOrientation.Normal);

            // Also read the full reference image...
            _imageFileAccess.ReadImage(0, _recProps, true, out DateTime rts, out _fullImage, false);    // read as a Bitmap (grayscale)

            textBoxImgIdx.Text = _img_idx.ToString();

            if (_dispCalcs != null)
            {
                // In reference mode the source preview stays the reference ROI set in
                // OnROIDefined. In previous-frame mode it follows the shown frame.
                if(!_compareToRef)
                {
                    _dispCalcs.GetROIWithFeatures(_img_idx, out Bitmap ref_zoom_clr);
                    pictureBoxROISource.Image = ref_zoom_clr;
                }

                // If drawing the ROI image, of the current index, including tracked features...
                if ((_img_idx >= 1) && (_comparisonROIs != null))
                    pictureBoxROIDest.Image = _comparisonROIs[_img_idx - 1].AsBitmap();

                else
                    pictureBoxROIDest.Image = null;
            }
        }

        private void PlotSpectrum(double[] data, double fs, ChartControl chart, string title)
        {
            chart.Series.Clear();
            Series series = new Series(title, DevExpress.XtraCharts.ViewType.Line);
            chart.Series.Add(series);
            for (int i = 0; i < data.Length; i++)
            {
                // Bin i maps to i / N * fs. Example: with 1000 points at 100 fps, bin 50 is 5 Hz.
                // Every bin is plotted, including those above fs / 2.
                double freq = ((double)i / (double)(data.Length)) * fs;
                series.Points.Add(new SeriesPoint(freq, new double[] { (double)data[i] }));
            }
        }

        /***************************************************
         * Callback for when ROI has been selected on the image control
         ***************************************************/
        private enResult OnROIDefined(List<Roi> listROIs)
        {
            // Only the first ROI is used. An empty list leaves the stored ROI unchanged.
            if (listROIs.Count == 0)
                return enResult.Cancelled;

            Rectangle r1 = Rectangle.Round(listROIs[0].ImageRectangle);
            Point roiPnt = r1.Location;
            Size roiSz = r1.Size;

            // Save
            _roiPnt = roiPnt;
            _roiSz = roiSz;

            Series seriesX = chartDisplacementX.Series[0];
            Series seriesY = chartDisplacementY.Series[0];
            Series seriesError = chartError.Series[0];
            seriesX.Points.Clear();
            seriesY.Points.Clear();
            seriesError.Points.Clear();

            // These values come from the text boxes as typed. A non-numeric entry throws
            // FormatException here, before any calculation starts.
            int numFeatures = Convert.ToInt32(textNumFeat.Text);
            int maxIter = Convert.ToInt32(textMaxIterations.Text);
            double epsilon = Convert.ToDouble(textFlowEpsilon.Text);
            int searchWinSize = Convert.ToInt32(textSearchWindowSize.Text);
            int maxPyramidLevels = Convert.ToInt32(textMaxPyramidLevels.Text);


            _compareToRef = true;
            // 0 compares every frame to the reference frame. Any other choice compares each frame
            // to the one before it.
            if (comboBoxComparison.SelectedIndex != 0)     // 0 == "reference"
                _compareToRef = false;


            bool bMils = false;
            if (comboDisplayUnits.SelectedIndex == 0)     // 0 == "mils"
            {
                bMils = true;
                (chartDisplacementX.Diagram as XYDiagram).AxisY.Title.Text = "mils";
                (chartDisplacementY.Diagram as XYDiagram).AxisY.Title.Text = "mils";
            }
            else
            {
                bMils = false;
                (chartDisplacementX.Diagram as XYDiagram).AxisY.Title.Text = "pixels";
                (chartDisplacementY.Diagram as XYDiagram).AxisY.Title.Text = "pixels";
            }

            // Get the type of features to use
            enFeatureType featureType;
            if (comboBoxFeatureType.SelectedIndex == 0)     // 0 == "all features"
                featureType = enFeatureType.AllFeatures;
            else if (comboBoxFeatureType.SelectedIndex == 1)
                featureType = enFeatureType.BestSingleCorner;
            else if (comboBoxFeatureType.SelectedIndex == 2)
                featureType = enFeatureType.BestCorners;
            else if (comboBoxFeatureType.SelectedIndex == 3)
                featureType = enFeatureType.HorizontalEdges;
            else
                featureType = enFeatureType.VerticalEdges;

            // Grab the user-defined ROI from the larger frame
            // First, pull out the sub-image from the reference...
            Emgu.CV.Image<Gray, byte> fullimageGray = _fullImage.ToImage<Gray, byte>();
            // The ROI is in full-image pixel coordinates. Copy() gives only that sub-region as a
            // separate image.
            fullimageGray.ROI = new Rectangle(roiPnt, roiSz);
            Emgu.CV.Image<Gray, byte> image1 = fullimageGray.Copy();

            // Next, see what features are in the ROI and save a color version of this to display
            PointF[] featuresArray = DispCalcs.FindFeatures(featureType, image1, numFeatures);
            if (featuresArray == null)
                return enResult.Cancelled;      // no features were found, so exit now

            Emgu.CV.Image<Rgb, byte> image1Clr = image1.Convert<Rgb, byte>();
            DrawFeatures(featuresArray, image1Clr);                 // mark the features
            pictureBoxROISource.Image = new Bitmap(image1Clr.AsBitmap());

            // reference ROI displayed, make sure legend is in the right place
            splitContainer_Panel2_Resize(null, null);

            // Grab the values from the textBoxes
            double dist = Convert.ToDouble(textBoxDistance.Text);
            double focalLength = Convert.ToDouble(textBoxFocalLength.Text);
            double pixelSize = Convert.ToDouble(textBoxPixelSize.Text);


            // Expand and shift this ROI to get a larger overall area to search
            // for optical flow, which is considerably faster
            DispCalcs.ExpandROI(roiSz, roiPnt, _fullImage.Size, out Size newSz, out Point newPnt);


            // Grab the expanded image
            fullimageGray.ROI = new Rectangle(newPnt, newSz);
            image1 = fullimageGray.Copy();

            // Mark where the original ROI is within the expanded ROI
            int ptBaseX = roiPnt.X - newPnt.X;
            int ptBaseY = roiPnt.Y - newPnt.Y;

            // Reorient the index of the features to match the actual image, relative to the expanded ROI
            for (int i = 0; i < featuresArray.Length; i++)
            {
                PointF pt = new PointF(featuresArray[i].X + ptBaseX, featuresArray[i].Y + ptBaseY);
                featuresArray[i] = pt;
            }

            bool bAdjustDC = checkAdjustDC.Checked;
            bool bAddFtrLoc = checkAddFeatureLocation.Checked;
            bool bMeasureReads = checkMeasureReads.Checked;

            // Start measuring execution time...
            Stopwatch sw = Stopwatch.StartNew();

            // Perform the displacement calcs over all frames (but not in parallel)
            _dispCalcs.PerformCalcs(_imageFileAccess, _recProps, featureType, _compareToRef, bMils, maxIter, epsilon,
                searchWinSize, maxPyramidLevels, numFeatures, newPnt, newSz,
                featuresArray, image1,  dist, focalLength, pixelSize,
                bAdjustDC, bAddFtrLoc, bMeasureReads);

            // Done, stop  measuring execution time
            sw.Stop();

            // Create a string that denotes how much data was processed, in bytes
            int linewidth = newSz.Width;
            // Pads each row to a multiple of 4 bytes, as a stride would be, so the byte count
            // matches what is read. Example: a width of 101 pads to 104, and 101 % 4 = 1 adds 3.
            if ((newSz.Width % 4) != 0)
                linewidth += 4 - (newSz.Width % 4);
            // Counts pixels over every frame in the file, not just those the calculation used.
            // Example: a 104 x 80 area over 1000 frames gives 8,320,000 pixels.
            double pixelcnt = linewidth * newSz.Height * _recProps.TotalNumImages;
            double bits = (_recProps.ImageFormat == enImageFormat.Mono8) ? 8.0 :
                ((_recProps.ImageFormat == enImageFormat.Mono12) ? 12.0 : 16.0);
            // Mono8 gives 1 byte per pixel, Mono12 gives 1.5 and any other format gives 2.
            // Example: 8,320,000 Mono12 pixels give 12,480,000 bytes.
            long bytecnt = (long)(pixelcnt * (bits / 8.0));
            string bytecntStr = bytecnt.ToString("#,0");

            // _recalculateClicked is never reset, so every run after the first Recalculate is
            // logged as "Recalculate".
            string innerStr = (_recalculateClicked == true) ? "Recalculate" : "Calculate";
            _logger.LogToDesktop_ForPrototypingOnly($"{innerStr} Displacement for [{_recProps.TotalNumImages}] frames and [{bytecntStr}] bytes took [{sw.ElapsedMilliseconds}]ms from file:[{_imageFileAccess.GetFilename()}] using [{Environment.ProcessorCount}] processors");



            // Get the computed values
            _dispCalcs.GetData(out _amplitudeDataX, out _amplitudeDataY,
                                out double pkpk_x, out double pkpk_y,
                                out int[] errAmount, out _comparisonROIs);


            /******************************************************
             * TENSOR FLOW - START     15 APR 2024
             *****************************************************/
            if (checkBoxTensorFlow.Checked == true)
            {
                int nMaxLvl = Convert.ToInt32(textMaxPyramidLevels.Text);
                Single nMinAcceptableErr = Convert.ToSingle(textFlowEpsilon.Text);

                double pixels_to_mils;

                if (_recProps.DistanceUnits == enDistanceUnits.Feet)
                    pixels_to_mils = (dist * 12000) * (pixelSize / 1000.0) / focalLength;
                else
                    pixels_to_mils = (dist * 39370.1) * (pixelSize / 1000.0) / focalLength;

                // Send the frames to the tensor flow engine
                TensorOpticalFlowManaged tof = new TensorOpticalFlowManaged((int)_recProps.TotalNumImages, _recProps.Width, _recProps.Height, nMaxLvl, nMinAcceptableErr);

                // The mutex timeout is raised only while frames are read in parallel, then
                // restored, so the reads may wait for each other longer.
                _imageFileAccess.SetMutextTimeout(10000);
                // Each frame is read on its own thread into the index it carries, so the order
                // frames finish in does not matter.
                Parallel.For(0, (int)_recProps.TotalNumImages, (int idx, ParallelLoopState loopState) =>
                {
                    ushort[] audio;
                    _imageFileAccess.ReadImage((uint)idx, _recProps,
                        out DateTime ts, out audio, false);

                    tof.LoadFrame((uint)idx, audio);
                });
                _imageFileAccess.RestoreMutexTimeout();

                // TestDisplacement writes into _amplitudeDataX and _amplitudeDataY, taken from
                // DispCalcs.GetData above. Those arrays must already exist, so GetData has to run
                // first.
                if (bMils == true)
                    tof.TestDisplacement((uint)roiPnt.X, (uint)roiPnt.Y,
                                          pixels_to_mils, _amplitudeDataX, _amplitudeDataY);
                else
                    tof.TestDisplacement((uint)roiPnt.X, (uint)roiPnt.Y,
                                          1.0, _amplitudeDataX, _amplitudeDataY);

                // 14 APR 2020, Invert the measurement
                //       for Tape measure, we need positive when moving away from camera
                //       for accelerometers, positive is towards camera
                for (int i = 0; i < _amplitudeDataY.Length; i++)
                {
                    _amplitudeDataY[i] *= -1;
                }
            } // is tensor flow 
            /******************************************************
             * TENSOR FLOW - END     15 APR 2024
             *****************************************************/


            // Get the frame rate to calc the correct timing for the waveform
            double fps = Convert.ToDouble(textBoxFrameRate.Text);

            // These are named for error, but they track X displacement and set the X chart range.
            double errDispMin = double.MaxValue;
            double errDispMax = double.MinValue;
            double dispMin = double.MaxValue;
            double dispMax = double.MinValue;

            // Display the two waveforms
            for (int i = 0; i < _amplitudeDataX.Length; i++)
            {
                double xaxis = ((double)i / fps);
                seriesX.Points.Add(new SeriesPoint(xaxis, new double[] { _amplitudeDataX[i] }));
                seriesY.Points.Add(new SeriesPoint(xaxis, new double[] { _amplitudeDataY[i] }));
                seriesError.Points.Add(new SeriesPoint(xaxis, new double[] { (double)errAmount[i] }));

                if (_amplitudeDataX[i] < errDispMin)
                    errDispMin = _amplitudeDataX[i];
                if (_amplitudeDataX[i] > errDispMax)
                    errDispMax = _amplitudeDataX[i];

                if (_amplitudeDataY[i] < dispMin)
                    dispMin = _amplitudeDataY[i];
                if (_amplitudeDataY[i] > dispMax)
                    dispMax = _amplitudeDataY[i];
            }

            // Round off the min and max range values
            double scale = 1.05;
            double scale2 = 0.95;

            if (errDispMin < 0)
                errDispMin *= scale;
            else
                errDispMin *= scale2;

            if (errDispMax < 0)
                errDispMax *= scale2;
            else
                errDispMax *= scale;

            if (dispMin < 0)
                dispMin *= scale;
            else
                dispMin *= scale2;

            if (dispMax < 0)
                dispMax *= scale2;
            else
                dispMax *= scale;

            (chartDisplacementX.Diagram as XYDiagram).AxisY.VisualRange.MinValue = errDispMin;
            (chartDisplacementX.Diagram as XYDiagram).AxisY.VisualRange.MaxValue = errDispMax;
            (chartDisplacementY.Diagram as XYDiagram).AxisY.VisualRange.MinValue = dispMin; 
            (chartDisplacementY.Diagram as XYDiagram).AxisY.VisualRange.MaxValue = dispMax;

            // Display the peak-peak values
            labelPkPkX.Text = pkpk_x.ToString("0.000");
            labelPkPkY.Text = pkpk_y.ToString("0.000");

            return enResult.OK;
        }


        #region Resize

        private void splitContainer_Panel1_Resize(object sender, EventArgs e)
        {
            int space = 10;
            if (_recProps == null)
                return;

            // Resize the  panel that holds the image
            panelImageControl.Location = new Point(space, 0);

            // subtract the width from the prev frmae, spinner, and ROI...
            // subtracted the y posn of the buttons, and added a few spaces
            panelImageControl.Size = new Size(splitContainer.Panel1.Width,
                                              splitContainer.Panel1.Height - panelInputs.Height - panelROI.Height - 3 * space);

            // This value is computed here but not used in the layout.
            double aspectRatio = (double)_recProps.Width / (double)_recProps.Height;

            // Adjust the "previous" and spinner to the new panel posn
            buttonPrev.Location = new Point((splitContainer.Panel1.Width / 2) - 30, panelImageControl.Height + space);
            buttonNext.Location = new Point((splitContainer.Panel1.Width / 2) + 5, panelImageControl.Height + space);
            labelIdxLabel.Location = new Point((splitContainer.Panel1.Width / 2) + 40, panelImageControl.Height + space + 2);
            textBoxImgIdx.Location = new Point(labelIdxLabel.Location.X + 40, labelIdxLabel.Location.Y);

            // Resize panel that holds the image inputs (so it remains centered)
            panelInputs.Size = new Size(splitContainer.Panel1.Width, panelInputs.Height);
            panelInputs.Location = new Point(panelInputs.Location.X, buttonPrev.Location.Y + buttonPrev.Height + space);

            // Resize panel that holds the reference image and ROI
            panelROI.Size = new Size(splitContainer.Panel1.Width, panelROI.Height);
            panelROI.Location = new Point(0, panelInputs.Location.Y + panelInputs.Size.Height + space);

            // Resize the source ROI preview within the width of the panel
            pictureBoxROISource.Size = new Size((panelROI.Width - space) / 2, panelROI.Height - panelROIHeader.Height - space);

            // then resize the dest ROI preview next to it
            pictureBoxROIDest.Location = new Point(pictureBoxROISource.Width + space/3, pictureBoxROIDest.Location.Y);
            pictureBoxROIDest.Size = new Size((panelROI.Width - space) / 2, panelROI.Height - panelROIHeader.Height - space);
        }


        private void splitContainer_Panel2_Resize(object sender, EventArgs e)
        {
            int space = 10;

            // Resize the graph to best fit the panel
            int chartheight = (splitContainer.Panel2.Height - panelDispX.Size.Height - panelDispY.Size.Height - panelError.Size.Height - (3 * space)) / 3;

            // X
            panelDispX.Size = new Size(splitContainer.Panel2.Width, panelDispX.Height);
            // The export buttons are kept at fixed offsets from the right edge of the panel.
            buttonExportX.Location = new Point(panelDispX.Size.Width - 160, buttonExportX.Location.Y);
            buttonExportSpecX.Location = new Point(panelDispX.Size.Width - 80, buttonExportSpecX.Location.Y);

            int ypos = panelDispX.Height + space/2;

            chartDisplacementX.Size = new Size(splitContainer.Panel2.Width - 40, chartheight);
            chartDisplacementX.Location = new Point(20, ypos);

            ypos +=  (chartDisplacementX.Height + space/2);

            // Y
            panelDispY.Location = new Point(panelDispY.Location.X, ypos);
            panelDispY.Size = new Size(splitContainer.Panel2.Width, panelDispY.Height);
            buttonExportY.Location = new Point(panelDispY.Size.Width - 160, buttonExportY.Location.Y);
            buttonExportSpecY.Location = new Point(panelDispY.Size.Width - 80, buttonExportSpecY.Location.Y);

            ypos += panelDispY.Height + space/2;

            chartDisplacementY.Size = new Size(splitContainer.Panel2.Width - 40, chartheight);
            chartDisplacementY.Location = new Point(20, ypos);

            labelDispPkX.Location = new Point(panelDispX.Width - 240, labelDispPkX.Location.Y);
            labelPkPkX.Location = new Point(panelDispX.Width - 200, labelPkPkX.Location.Y);

            // The Y label is placed using panelDispX's width, which works because both panels are
            // resized to the same width.
            labelDispPkY.Location = new Point(panelDispX.Width - 240, labelDispPkY.Location.Y);
            labelPkPkY.Location = new Point(panelDispY.Width - 200, labelPkPkY.Location.Y);

            ypos += (chartDisplacementY.Height + space/2);

            // Error amount
            panelError.Location = new Point(panelError.Location.X, ypos);
            panelError.Size = new Size(splitContainer.Panel2.Width, panelError.Height);

            ypos += panelError.Height + space/2;

            chartError.Size = new Size(splitContainer.Panel2.Width-40, chartheight);
            chartError.Location = new Point(20, ypos);
        }


        private void panelInputs_Resize(object sender, EventArgs e)
        {
            // Keep the x-posn of the first column of inputs in the center
            int xPosn1 = panelInputs.Width / 2;

            // Adjust the width of the textboxes
            int txtWidth = (panelInputs.Width / 2) - 110;
            textBoxFrameRate.Width = txtWidth;
            textBoxFocalLength.Width = txtWidth;
            textBoxDistance.Width = txtWidth;
            textBoxPixelSize.Width = txtWidth;

            comboBoxFeatureType.Width = txtWidth;
            textNumFeat.Width = txtWidth;

            // Move the labels and textboxes
            label7.Location = new Point(xPosn1, label7.Location.Y);
            labelNumIterations.Location = new Point(xPosn1 + 15, labelNumIterations.Location.Y);
            textMaxIterations.Location = new Point(xPosn1 + 100, textMaxIterations.Location.Y);
            textMaxIterations.Width = txtWidth;
            labelFlowEpsilon.Location = new Point(xPosn1 + 15, labelFlowEpsilon.Location.Y);
            textFlowEpsilon.Location = new Point(xPosn1 + 100, textFlowEpsilon.Location.Y);
            textFlowEpsilon.Width = txtWidth;
            label8.Location = new Point(xPosn1 + 15, label8.Location.Y);
            textSearchWindowSize.Location = new Point(xPosn1 + 100, textSearchWindowSize.Location.Y);
            textSearchWindowSize.Width = txtWidth;
            label9.Location = new Point(xPosn1 + 15, label9.Location.Y);
            textMaxPyramidLevels.Location = new Point(xPosn1 + 100, textMaxPyramidLevels.Location.Y);
            textMaxPyramidLevels.Width = txtWidth;
            labelComparison.Location = new Point(xPosn1 + 15, labelComparison.Location.Y);
            comboBoxComparison.Location = new Point(xPosn1 + 100, comboBoxComparison.Location.Y);
            comboBoxComparison.Width = txtWidth;
            label13.Location = new Point(xPosn1 + 15, label13.Location.Y);
            comboDisplayUnits.Location = new Point(xPosn1 + 100, comboDisplayUnits.Location.Y);
            comboDisplayUnits.Width = txtWidth;

            // Recalculate button
            buttonRefresh.Location = new Point(panelInputs.Width - 100, buttonRefresh.Location.Y);
        }

        #endregion

        #region Events

        // user clicked "Recalculate" button, so rerun the calcs on the saved ROI
        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            // only if the ROI is defined
            if(!_roiSz.IsEmpty)
            {
                _recalculateClicked = true;
                List <Roi> list = new List<Roi>();
                Roi roi = new Roi(_roiPnt, _roiSz);
                list.Add(roi);
                OnROIDefined(list);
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


        private void ExportAmplitudes(double[] arAmp, String orientation)
        {
            // nothing calculated yet
            if (arAmp == null)
                return;

            string folder_path = "waveforms";
            if (!Directory.Exists(folder_path))
                Directory.CreateDirectory(folder_path);

            // The file name carries the current short time, with ':' replaced so it is a valid
            // file name. The append flag means two exports in the same minute go to the same file.
            StreamWriter file = new StreamWriter(Path.Combine(folder_path, Path.GetFileNameWithoutExtension(_filename)+"-"+ orientation +"-"+DateTime.Now.ToShortTimeString()+".csv").Replace(":","_") , true); 

            for (int i = 0; i < arAmp.Length; i++)
            {
                // Writes one value per line with a trailing comma, formatted in the current
                // culture.
                file.WriteLine(arAmp[i].ToString() + ",");
            }
            file.Close();
        }



        // Go the the previous image
        private void buttonPrev_Click(object sender, EventArgs e)
        {
            if (_img_idx > 0)
                _img_idx--;
            else
                _img_idx = _recProps.TotalNumImages - 1;

            UpdatDisplayedeImage();
        }

        // Go the the next image
        private void buttonNext_Click(object sender, EventArgs e)
        {
            _img_idx++;
            // Going past the last frame wraps to frame 0.
            if (_img_idx >= _recProps.TotalNumImages)
                _img_idx = 0;
            UpdatDisplayedeImage();
        }


        public static void DrawFeatures(PointF[] featuresArray, Emgu.CV.Image<Rgb, byte> imageClr)
        {
            foreach (PointF feature in featuresArray)
            {
                // Draws a 5-pixel green cross centered on each rounded feature position.
                System.Drawing.Point p1 = new System.Drawing.Point((int)Math.Round(feature.X) - 2, (int)Math.Round(feature.Y));
                System.Drawing.Point p2 = new System.Drawing.Point((int)Math.Round(feature.X) + 2, (int)Math.Round(feature.Y));
                System.Drawing.Point p3 = new System.Drawing.Point((int)Math.Round(feature.X), (int)Math.Round(feature.Y) + 2);
                System.Drawing.Point p4 = new System.Drawing.Point((int)Math.Round(feature.X), (int)Math.Round(feature.Y) - 2);

                CvInvoke.Line(imageClr, p1, p2, new MCvScalar(0, 255, 0), 1, Emgu.CV.CvEnum.LineType.EightConnected, 0);
                CvInvoke.Line(imageClr, p3, p4, new MCvScalar(0, 255, 0), 1, Emgu.CV.CvEnum.LineType.EightConnected, 0);
            }
        }

        // User pressed "enter" on the image index...
        private void TextBoxImgIdx_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Out-of-range values are clamped to the valid frame range. Non-numeric text
                // throws FormatException.
                int val = Convert.ToInt32(textBoxImgIdx.Text);
                if (val < 0)
                    val = 0;
                if (val > _recProps.TotalNumImages - 1)
                    val = (int)_recProps.TotalNumImages - 1;
                _img_idx = (uint)val;
                UpdatDisplayedeImage();
            }
        }

        #endregion

        private void buttonExportSpecX_Click(object sender, EventArgs e)
        {
            ExportSpecAmplitudes(_amplitudeDataX, "X");
        }

        private void buttonExportSpecY_Click(object sender, EventArgs e)
        {
            ExportSpecAmplitudes(_amplitudeDataY, "Y");
        }


        private void ExportSpecAmplitudes(double[] arAmp, String orientation)
        {
            // Perform the FFT on the data
            float[] arWindowedSpectrum = null;
            if (arAmp != null)
            {
                MKL_FFT fft = new MKL_FFT(_logger, arAmp.Length);
                // The Hanning window is applied here, and enWindowType.Hanning is also passed to
                // Execute.
                float[] hanningWin = Windowing.Hanning(Array.ConvertAll(arAmp, y => (float)y));
                arWindowedSpectrum = fft.Execute(hanningWin, enWindowType.Hanning);
                fft.Cleanup();
            }

            // nothing calculated yet
            if (arWindowedSpectrum == null)
                return;

            string folder_path = "spectra";
            if (!Directory.Exists(folder_path))
                Directory.CreateDirectory(folder_path);

            // The comparison mode is added to the file name, so reference and previous-frame
            // spectra go to separate files.
            string inner = comboBoxComparison.SelectedItem.ToString();
            StreamWriter file = new StreamWriter(Path.Combine(folder_path, Path.GetFileNameWithoutExtension(_filename) + "-" + orientation + "-" + DateTime.Now.ToShortTimeString() + "_"+inner+".csv").Replace(":", "_"), true);

            for (int i = 0; i < arWindowedSpectrum.Length; i++)
            {
                file.WriteLine(arWindowedSpectrum[i].ToString() + ",");
            }
            file.Close();
        }

        private void buttonDisplaySpecX_Click(object sender, EventArgs e)
        {
            double[] arrayX = _amplitudeDataX;

            // Perform the FFT on the data
            float[] arWindowedSpectrum = null;
            if (arrayX != null)
            {
                MKL_FFT fft = new MKL_FFT(_logger, arrayX.Length);
                float[] hanningWin = Windowing.Hanning(Array.ConvertAll(arrayX, y => (float)y));
                arWindowedSpectrum = fft.Execute(hanningWin, enWindowType.Hanning);
                fft.Cleanup();

                // The spectrum is doubled here for display only. The exported spectrum in
                // ExportSpecAmplitudes is not doubled.
                double[] arDoubleSpectrum = Array.ConvertAll(arWindowedSpectrum, y => (double)(2 * y));
                PlotSpectrum(arDoubleSpectrum,
                    Convert.ToDouble(textBoxFrameRate.Text),
                    chartDisplacementX,
                    "X Spectrum");
            }
        }

        private void buttonDisplaySpecY_Click(object sender, EventArgs e)
        {
            double[] arrayY = _amplitudeDataY;

            // Perform the FFT on the data
            float[] arWindowedSpectrum = null;
            if (arrayY != null)
            {
                MKL_FFT fft = new MKL_FFT(_logger, arrayY.Length);
                float[] hanningWin = Windowing.Hanning(Array.ConvertAll(arrayY, y => (float)y));
                arWindowedSpectrum = fft.Execute(hanningWin, enWindowType.Hanning);
                fft.Cleanup();

                double[] arDoubleSpectrum = Array.ConvertAll(arWindowedSpectrum, y => (double)(2*y));
                PlotSpectrum(arDoubleSpectrum,
                    Convert.ToDouble(textBoxFrameRate.Text),
                    chartDisplacementY,
                    "Y Spectrum");
            }
        }
    }
}
