/*
 * Tracks small image motion inside a region of interest (ROI) between a reference crop and later
 * frames, and turns it into one X/Y displacement sample per frame. The feature finders choose
 * starting points in the reference crop: Harris corners for 8-bit or 16-bit images, or midpoints
 * of horizontal or vertical line runs. The CalculateDisplacement entry points crop the current
 * frame to the same rectangle and pass both crops and those points to a pyramidal Lucas–Kanade
 * tracker, which runs on the CPU, on CUDA or through the high-resolution helper. The first point
 * that tracks successfully fills slot idx of the waveform and error arrays. Static state is shared
 * by every caller: the first tracked feature (behind its own lock), a lock around the GPU flow
 * call, and the helper, which must be set before the 16-bit path runs. AdjustDC and ExpandROI are
 * separate steps for removing the mean from waveforms and for growing an ROI within the frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Emgu.CV;
using Emgu.CV.Cuda;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using ImageAccess;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace QUAVIREX.Calculations
{
	public class DisplacementCalcs
	{
		/// <summary>
		/// Scale applied by both AdjustDC overloads and by AdjustOpticalPkPk, so waveforms and
		/// peak-to-peak values stay on the same scale.
		/// </summary>
		private const float CORRECTION_FACTOR = 0.93f;
		/// <summary>
		/// CPU Lucas–Kanade settings: up to 200 iterations or a 1e-6 step, a 15x15 search window
		/// and 4 pyramid levels. SEARCH_SIZE also sets the Harris block size (15 / 3 = 5) and the
		/// adaptive-threshold block size.
		/// </summary>
		private const int MAX_ITERATIONS = 200;
		private const double FLOW_EPSILON = 0.000001;
		private const int SEARCH_SIZE = 15;
		private const int MAX_LEVELS = 4;
		/// <summary>
		/// Minimum raw Harris response a region needs when a corner finder is called with
		/// checkThreshold true.
		/// </summary>
		private const double CORNER_THRESH_VAL = 0.0000001;
		/// <summary>
		/// Lock taken around the CUDA flow calculation and its downloads, so that only one thread
		/// uses the GPU tracker at a time.
		/// </summary>
		private static readonly object Object;
		/// <summary>
		/// Guards _featureIdx and _feature together, so a reader never sees an index from one frame
		/// paired with a location from another.
		/// </summary>
		private static object _featureLock;
		private static int _featureIdx;
		private static PointF? _feature;
        /// <summary>
        /// Tracker used only by CalculateDisplacement_Core16. It is null until SetHighResDispCalc
        /// is called.
        /// </summary>
        private static DisplacementHighResCalcs _highResCalcs;
        /// <summary>
        /// ExpandROI grows each side by half of 25% of the ROI size, but by no more than 2% of the
        /// frame size.
        /// </summary>
        private static double _increasePercent = 0.25;
        private static double _thresholdPercent = 0.02;

        static DisplacementCalcs()
		{
			Object = new object();
			_featureLock = new object();
			_feature = null;
			_featureIdx = -1;
        }

		/// <summary>
		/// Clears the recorded feature so that the next successful track records a new frame index
		/// and location. Call it before starting a new measurement.
		/// </summary>
		public static void ResetFeatureInfo()
		{
			lock (_featureLock)
			{
				_feature = null;
				_featureIdx = -1;
			}
		}

        public static void SetHighResDispCalc(DisplacementHighResCalcs highResCalcs)
        {
            _highResCalcs = highResCalcs;
        }

        /// <summary>
        /// Keeps only the first value written after a reset. Later calls leave the stored index and
        /// point unchanged until ResetFeatureInfo runs.
        /// </summary>
        private static void SetFeatureInfo(int index, PointF featLoc)
		{
			lock (_featureLock)
			{
				if (!_feature.HasValue)
				{
					_featureIdx = index;
					_feature = featLoc;
				}
			}
		}

		/// <summary>
		/// Returns true once a feature has been recorded. Until then it reports index -1 and a null
		/// location.
		/// </summary>
		public static bool GetFeatureInfo(out int index, out PointF? location)
		{
			lock (_featureLock)
			{
				index = _featureIdx;
				location = _feature;
				return _feature != null;
			}
		}

		/// <summary>
		/// Finds the strongest Harris corner in an 8-bit ROI plus every pixel whose response is
		/// close to it, and returns their (column, row) positions. It returns false on failure, on
		/// too many points, or when an exception occurs, which is printed to the console.
		/// </summary>
		public static bool FindCorners(Image<Gray, byte> roiImageGray, Rectangle roiRect, out PointF[] inputFeaturesArray, bool checkThreshold = false)
        {
            inputFeaturesArray = null;
            try
			{
                Mat threshImage = new Mat(roiImageGray.Size, DepthType.Cv32F, 1);
				// Harris response with block size 5, Sobel aperture 3 and k = 0.04. It yields one
				// float per pixel that is large at corners.
				CvInvoke.CornerHarris(roiImageGray, threshImage, SEARCH_SIZE / 3, 3, 0.04, BorderType.Default);
				Image<Gray, float> normImage = threshImage.ToImage<Gray, float>();

				double maxCornerVal = 0, minCornerVal = 0;
				Point minCornerLoc = new Point(0, 0);
				Point maxCornerLoc = new Point(0, 0);
				CvInvoke.MinMaxLoc(threshImage, ref minCornerVal, ref maxCornerVal, ref minCornerLoc, ref maxCornerLoc);

				// MinMaxLoc reports negative coordinates when it finds no location, so this
				// rejects an image with no usable maximum.
				if (maxCornerLoc.X < 0 || maxCornerLoc.Y < 0)
				{
					inputFeaturesArray = null;
					return false;
				}
				
				// Compares the raw float response, before conversion to bytes. A flat, textureless
				// ROI fails here when the caller asks for the check.
				if (checkThreshold == true && maxCornerVal < CORNER_THRESH_VAL)
				{
					inputFeaturesArray = null;
					return false;
				}


				Image<Gray, byte> normImage_1 = normImage.Convert<Gray, byte>();
				byte max = normImage_1.Data[maxCornerLoc.Y, maxCornerLoc.X, 0];
				// Points must be strictly above 90% of the byte value at the strongest corner,
				// truncated. For example, max 200 gives threshold 180, so a pixel of 181 is kept
				// and 180 is not.
				byte threshold = (byte) (max * 0.9);

				List<PointF> edgeFeature = new List<PointF>();

				if (max > 0)
				{
					// The strongest corner is always placed first. Callers use element 0 as the
					// feature for displacement.
					edgeFeature.Add(new PointF(maxCornerLoc.X, maxCornerLoc.Y));
				}

				// Here x counts rows and y counts columns, so each stored point is (column, row),
				// which matches PointF (X, Y) as the tracker expects. The maximum pixel is skipped
				// so that it is not added twice.
				for (int x = 0; x < normImage_1.Rows; x++)
				{
					for (int y = 0; y < normImage_1.Cols; y++)
					{
						byte val = normImage_1.Data[x, y, 0];
						if (val > threshold)
						{
							if (y == maxCornerLoc.X && x == maxCornerLoc.Y)
							{
								continue;
							}
							edgeFeature.Add(new PointF(y, x));
						}
					}
				}

                // Accepts the result only when fewer than 1/20 of the pixels qualify, using
                // integer division. A 100x100 ROI must give 1 to 499 points. A wide, flat response
                // is rejected because it would not pin down a single location.
                if (edgeFeature.Count > 0 && edgeFeature.Count < (normImage_1.Rows * normImage_1.Cols / 20))
				{
					inputFeaturesArray = new PointF[edgeFeature.Count];
					for (int i = 0; i < inputFeaturesArray.Length; i++)
					{
						inputFeaturesArray[i] = new PointF(edgeFeature[i].X, edgeFeature[i].Y);
					}
				}
				else
				{
					inputFeaturesArray = null;
					return false;
				}

				return true;
            }
			catch (Exception e)
			{
                Console.WriteLine(e);
				return false;
			}
        }

		public static bool FindCorners16_GFT(Image<Gray, ushort> roiImageGray, Rectangle roiRect, out PointF[] inputFeaturesArray, bool checkThreshold = false)
        {
            inputFeaturesArray = null;
            var gfTTDetector = new GFTTDetector(10, 0.01, 1, 3, true, 0.04);
            VectorOfKeyPoint vector = new VectorOfKeyPoint();
            Mat mat = new Mat();
            Image<Gray, byte> image = roiImageGray.Convert<Gray, byte>();
            gfTTDetector.DetectRaw(image, vector);
            gfTTDetector.Compute(image, vector, mat);
            return true;
        }

		/// <summary>
		/// Same corner search as FindCorners for a 16-bit ROI, with the response rescaled to the
		/// ushort range before thresholding.
		/// </summary>
		public static bool FindCorners16(Image<Gray, ushort> roiImageGray, Rectangle roiRect, out PointF[] inputFeaturesArray, bool checkThreshold = false)
		{
            inputFeaturesArray = null;
            // Maps 0..65535 into 0..1, then divides by the brightest value so that the brightest
            // pixel becomes 1. For example, with a maximum raw value of 32768, a pixel of 16384
            // ends at 0.5.
            Image<Gray, float> floatImage = roiImageGray.Convert<Gray, float>() / 65535.0;
            double[] minVals, maxVals;
            Point[] minLocs, maxLocs;
            floatImage.MinMax(out minVals, out maxVals, out minLocs, out maxLocs);

            // Normalize from 0 to 1
            floatImage /= maxVals[0];

            try
            {
                Mat threshImage = new Mat(roiImageGray.Size, DepthType.Cv32F, 1);
                // Block size 5, which equals SEARCH_SIZE / 3 in the 8-bit version.
                CvInvoke.CornerHarris(floatImage, threshImage, 5, 3, 0.04, BorderType.Default);
                Image<Gray, float> normImage = threshImage.ToImage<Gray, float>();

                double maxCornerVal = 0, minCornerVal = 0;
                Point minCornerLoc = new Point(0, 0);
                Point maxCornerLoc = new Point(0, 0);
                CvInvoke.MinMaxLoc(threshImage, ref minCornerVal, ref maxCornerVal, ref minCornerLoc, ref maxCornerLoc);

                if (maxCornerLoc.X < 0 || maxCornerLoc.Y < 0)
                {
                    inputFeaturesArray = null;
                    return false;
                }

                if (checkThreshold == true && maxCornerVal < CORNER_THRESH_VAL)
                {
                    inputFeaturesArray = null;
                    return false;
                }


                // Scales the float response by 65535 before converting to ushort. The 90%
                // threshold and the 1/20 point-count limit below then work as in FindCorners.
                Image<Gray, ushort> normImage_1 = (normImage * 65535.0).Convert<Gray, ushort>();
                ushort max = normImage_1.Data[maxCornerLoc.Y, maxCornerLoc.X, 0];
                ushort threshold = (ushort)(max * 0.9);

                List<PointF> edgeFeature = new List<PointF>();

                if (max > 0)
                {
                    edgeFeature.Add(new PointF(maxCornerLoc.X, maxCornerLoc.Y));
                }

                for (int x = 0; x < normImage_1.Rows; x++)
                {
                    for (int y = 0; y < normImage_1.Cols; y++)
                    {
                        ushort val = normImage_1.Data[x, y, 0];
                        if (val > threshold)
                        {
                            if (y == maxCornerLoc.X && x == maxCornerLoc.Y)
                            {
                                continue;
                            }
                            edgeFeature.Add(new PointF(y, x));
                        }
                    }
                }

                if (edgeFeature.Count > 0 && edgeFeature.Count < (normImage_1.Rows * normImage_1.Cols / 20))
                {
                    inputFeaturesArray = new PointF[edgeFeature.Count];
                    for (int i = 0; i < inputFeaturesArray.Length; i++)
                    {
                        inputFeaturesArray[i] = new PointF(edgeFeature[i].X, edgeFeature[i].Y);
                    }
                }
                else
                {
                    inputFeaturesArray = null;
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
		}

		/// <summary>
		/// Finds dark horizontal lines in an 8-bit ROI. For each column it returns the midpoint row
		/// of each line crossing, and succeeds when enough points are found.
		/// </summary>
		public static bool FindHorizontalEdgeFeatures(Image<Gray, byte> roiImageGray, out PointF[] inputFeaturesArray)
        {
            Image<Gray, byte> roiOutputGray = new Image<Gray, byte>(new Size(roiImageGray.Width, roiImageGray.Height));
            // The image is inverted, so dark lines become bright. A pixel becomes 255 where its
            // inverted value is more than 2 above the mean of its 15x15 neighbourhood.
            CvInvoke.AdaptiveThreshold(~roiImageGray, roiOutputGray, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, SEARCH_SIZE, -2);
            Image<Gray, byte> filterGray = roiOutputGray.Clone();
            // The kernel is one fifth of the ROI width, with a minimum of 1. Eroding twice and
            // then dilating twice removes white runs shorter than the kernel, so only long
            // horizontal strokes survive.
            int horizontalSize = filterGray.Cols / 5;
            if (horizontalSize == 0)
            {
                horizontalSize = 1;
            }
            Mat kernel = CvInvoke.GetStructuringElement(ElementShape.Rectangle, new Size(horizontalSize, 1), new Point(-1, -1));
            CvInvoke.Erode(filterGray, filterGray, kernel, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0.0));
            CvInvoke.Dilate(filterGray, filterGray, kernel, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0.0));
            Image<Gray, byte> blurImageGray = filterGray.Clone();
            // After the 2x2 box blur only pixels still exactly 255 count below. This trims the
            // ragged ends of each stroke.
            CvInvoke.Blur(blurImageGray, blurImageGray, new Size(2, 2), new Point(-1, -1), BorderType.Default);
            List<PointF> rHorizontalEdges = new List<PointF>();
            // Scans each column top to bottom. A run of 255 pixels starts at edge1 and ends at
            // edge2 when the first non-255 pixel is met. A run that is still open at the bottom
            // row is not recorded.
            for (int i = 0; i<blurImageGray.Cols; i++)
            {
                bool foundEdge = false;
                int edge1 = 0;
                int edge2 = 0;
                for (int j = 0; j<blurImageGray.Rows; j++)
                {
                    if (blurImageGray.Data[j, i, 0] == 255)
                    {
                        if (!foundEdge)
                        {
                            foundEdge = true;
                            edge1 = j;
                        }
                    }
                    else if (foundEdge)
                    {
                        edge2 = j - 1;
                        if (edge1 == edge2)
                        {
                            rHorizontalEdges.Add(new PointF(i, j));
                        }
                        else
                        {
                            // Midpoint of a multi-pixel run, truncated. For example, rows 10 to 14
                            // give row 12.
                            int edge3 = (int) (edge1 + (edge2 - edge1) / 2.0);
                            rHorizontalEdges.Add(new PointF(i, edge3));
                        }
                        foundEdge = false;
                    }
                }
            }

            // Succeeds with more than 5 points, or with exactly one point per image column.
            if (rHorizontalEdges.Count > 5 || rHorizontalEdges.Count == roiImageGray.Width)
            {
                inputFeaturesArray = new PointF[rHorizontalEdges.Count];
                for (int j = 0; j<rHorizontalEdges.Count; j++)
                {
                    inputFeaturesArray[j] = rHorizontalEdges[j];
                }
                return true;
            }

            inputFeaturesArray = null;
            return false;
        }

        /// <summary>
        /// Vertical counterpart of FindHorizontalEdgeFeatures. It scans each row left to right and
        /// returns the midpoint column of each dark vertical line crossing.
        /// </summary>
        public static bool FindVerticalEdgeFeatures(Image<Gray, byte> roiImageGray, out PointF[] inputFeaturesArray)
        {
            Image<Gray, byte> roiOutputGray = new Image<Gray, byte>(new Size(roiImageGray.Width, roiImageGray.Height));
            CvInvoke.AdaptiveThreshold(~roiImageGray, roiOutputGray, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, SEARCH_SIZE, -2);
            Image<Gray, byte> filterGray = roiOutputGray.Clone();
            
            // The kernel height is one fifth of the ROI height, with a minimum of 1. The opening
            // keeps only vertical strokes at least that tall.
            int verticalSize = filterGray.Rows / 5;
            if (verticalSize == 0)
            {
                verticalSize = 1;
            }

            Mat verticalStructure = CvInvoke.GetStructuringElement(ElementShape.Rectangle, new Size(1, verticalSize), new Point(-1, -1));
            CvInvoke.Erode(filterGray, filterGray, verticalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0.0));
            CvInvoke.Dilate(filterGray, filterGray, verticalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0.0));
            Image<Gray, byte> blurImageGray = filterGray.Clone();
            CvInvoke.Blur(blurImageGray, blurImageGray, new Size(2, 2), new Point(-1, -1), BorderType.Default);
            List<PointF> rVerticalEdges = new List<PointF>();
            for (int i = 0; i<blurImageGray.Rows; i++)
            {
                bool foundEdge = false;
                int edge1 = 0;
                int edge2 = 0;
                for (int j = 0; j<blurImageGray.Cols; j++)
                {
                    if (blurImageGray.Data[i, j, 0] == 255)
                    {
                        if (!foundEdge)
                        {
                            foundEdge = true;
                            edge1 = j;
                        }
                    }
                    else if (foundEdge)
                    {
                        // The run ends at the pixel before the first non-255 one. Runs that reach
                        // the right edge are not recorded.
                        edge2 = j - 1;
                        if (edge1 == edge2)
                        {
                            rVerticalEdges.Add(new PointF(j, i));
                        }
                        else
                        {
                            int edge3 = (int) (edge1 + (edge2 - edge1) / 2.0);
                            rVerticalEdges.Add(new PointF(edge3, i));
                        }
                        foundEdge = false;
                    }
                }
            }

            // Succeeds with more than 5 points, or with exactly one point per image row.
            if (rVerticalEdges.Count > 5 || rVerticalEdges.Count == roiImageGray.Height)
            {
                inputFeaturesArray = new PointF[rVerticalEdges.Count];
                for (int j = 0; j<rVerticalEdges.Count; j++)
                {
                    inputFeaturesArray[j] = rVerticalEdges[j];
                }
                return true;
            }

            inputFeaturesArray = null;
            return false;
        }

        /// <summary>
        /// Works in place: subtracts the waveform mean from each sample, then multiplies by
        /// CORRECTION_FACTOR. For example, [1, 2, 3] has mean 2 and becomes [-0.93, 0, 0.93]. A
        /// null array is ignored.
        /// </summary>
        public static void AdjustDC(float[] waveform)
        {
            double average = 0;
            if (waveform != null)
            {
                for (int i = 0; i < waveform.Length; i++)
                {
                    average += waveform[i];
                }
                float average2 = (float)(average / waveform.Length);
                for (int i = 0; i < waveform.Length; i++)
                {
                    waveform[i] = (waveform[i] - average2) * CORRECTION_FACTOR;
                }
            }
        }

		/// <summary>
		/// When both arrays are given, the loop runs over waveformX.Length, so waveformY must have
		/// at least that many samples. When only one is non-null, that one alone is adjusted in
		/// place.
		/// </summary>
		public static void AdjustDC(float[] waveformX, float[] waveformY)
		{
			double average = 0;
			double average1 = 0;

			if (waveformX != null && waveformY != null)
			{
				for (int i = 0; i < waveformX.Length; i++)
				{
					average += waveformX[i];
					average1 += waveformY[i];
				}

				float average2 = (float)(average / waveformX.Length);
				float average3 = (float)(average1 / waveformY.Length);

				for (int i = 0; i < waveformX.Length; i++)
				{
					waveformX[i] = (waveformX[i] - average2) * CORRECTION_FACTOR;
					waveformY[i] = (waveformY[i] - average3) * CORRECTION_FACTOR;
				}
			}
			else
			{
				if (waveformX != null)
				{
					for (int i = 0; i < waveformX.Length; i++)
					{
						average += waveformX[i];
					}
					float average2 = (float)(average / waveformX.Length);
					for (int i = 0; i < waveformX.Length; i++)
					{
						waveformX[i] = (waveformX[i] - average2) * CORRECTION_FACTOR;
					}
				}
				else
				{
					if (waveformY != null)
					{
						for (int i = 0; i < waveformY.Length; i++)
						{
							average1 += waveformY[i];
						}
						float average3 = (float)(average1 / waveformY.Length);
						for (int i = 0; i < waveformY.Length; i++)
						{
							waveformY[i] = (waveformY[i] - average3) * CORRECTION_FACTOR;
						}
					}
				}
			}
        }

        /// <summary>
        /// Applies the same factor as AdjustDC to a peak-to-peak value measured elsewhere. For
        /// example, 10.0 becomes 9.3.
        /// </summary>
        public static double AdjustOpticalPkPk(double pkPkVal)
        {
            double val = pkPkVal * (double) CORRECTION_FACTOR;
            return val;
        }

		/// <summary>
		/// Converts the bitmap to grayscale, copies the ROI region as the current crop, and tracks
		/// it on the CPU. Both temporary images are disposed when done.
		/// </summary>
		public static void CalculateDisplacementForFrame(Bitmap currentFull, Rectangle roiRect, 
			Image<Gray, byte> roiImageGray, PointF[] inputFeaturesArray, float factor, int idx, float[] wfrmX, float[] wfrmY, bool[] errors)
		{
			using (Image<Gray, byte> currentFullGray = currentFull.ToImage<Gray, byte>())
			{
				currentFullGray.ROI = roiRect;
				using (Image<Gray, byte> currentROI = currentFullGray.Copy())
				{
					CalculateDisplacement_Core(roiImageGray, currentROI, inputFeaturesArray, factor, idx, wfrmX, wfrmY, errors, false);
                }
			}
		}

        public static void CalculateDisplacementForFrame(Image<Gray, byte> currentFull, Rectangle roiRect,
            Image<Gray, byte> roiImageGray, PointF[] inputFeaturesArray, float factor, int idx, ref float[] wfrmX, ref float[] wfrmY, bool[] errors, bool useCuda = false)
        {
            // Sets the ROI on the caller's image and leaves it set, so later operations on
            // currentFull see only this rectangle.
            currentFull.ROI = roiRect;
            using (Image<Gray, byte> currentROI = currentFull.Copy())
            {
                CalculateDisplacement_Core(roiImageGray, currentROI, inputFeaturesArray, factor, idx, wfrmX, wfrmY, errors, useCuda);
            }
        }

        /// <summary>
        /// For a frame that is already cropped to the ROI. currentCrop must be the same size as
        /// roiImageGray.
        /// </summary>
        public static void CalculateDisplacementForRoi(Image<Gray, byte> currentCrop, Rectangle roiRect,
            Image<Gray, byte> roiImageGray, PointF[] inputFeaturesArray, float factor, int idx, ref float[] wfrmX, ref float[] wfrmY, bool[] errors, bool useCuda = false)
        {
            CalculateDisplacement_Core(roiImageGray, currentCrop, inputFeaturesArray, factor, idx, wfrmX, wfrmY, errors, useCuda);
        }

        /// <summary>
        /// Like CalculateDisplacementForFrame, but returns the tracked positions through
        /// nextFeaturesArray. A caller can feed these back as the next frame's input points,
        /// tracking frame to frame instead of against a fixed reference.
        /// </summary>
        public static void CalculateDisplacementForFrame_Prev(Image<Gray, byte> currentFull, Rectangle roiRect,
            Image<Gray, byte> roiImageGray, PointF[] inputFeaturesArray, float factor, int idx, ref float[] wfrmX, ref float[] wfrmY,
            ref PointF[] nextFeaturesArray, bool[] errors, bool useCuda = false)
        {
            currentFull.ROI = roiRect;

            using (Image<Gray, byte> currentROI = currentFull.Copy())
            {
                CalculateDisplacement_Prev(roiImageGray, currentROI, inputFeaturesArray, factor,
                    idx, wfrmX, wfrmY, errors, useCuda, ref nextFeaturesArray);
            }
        }

        /// <summary>
        /// Tracks as the _Prev variant does and returns the cropped current ROI without disposing
        /// it. The caller owns the image and must dispose it, and can use it as the next reference
        /// crop.
        /// </summary>
        public static Image<Gray, byte> CalculateDisplacementAndReturnCroppedImagePrev(Image<Gray, byte> currentFull, Rectangle roiRect,
            Image<Gray, byte> roiImageGray, PointF[] inputFeaturesArray, float factor, int idx, ref float[] wfrmX, ref float[] wfrmY,
            ref PointF[] nextFeaturesArray, bool[] errors, bool useCuda = false)
        {
            currentFull.ROI = roiRect;
            Image<Gray, byte> currentROI = currentFull.Copy();


            CalculateDisplacement_Prev(roiImageGray, currentROI, inputFeaturesArray, factor,
                    idx, wfrmX, wfrmY, errors, useCuda, ref nextFeaturesArray);           

            return currentROI;
        }

        /// <summary>
        /// Like CalculateDisplacementForFrame with the core tracker, but it hands the cropped ROI
        /// to the caller, who must dispose it.
        /// </summary>
        public static Image<Gray, byte> CalculateDisplacementAndReturnCroppedImage(Image<Gray, byte> currentFull, Rectangle roiRect,
            Image<Gray, byte> roiImageGray, PointF[] inputFeaturesArray, float factor, int idx, ref float[] wfrmX, ref float[] wfrmY, bool[] errors, bool useCuda = false)
        {
            currentFull.ROI = roiRect;
            Image<Gray, byte> currentROI = currentFull.Copy();


            CalculateDisplacement_Core(roiImageGray, currentROI, inputFeaturesArray, factor,
                    idx, wfrmX, wfrmY, errors, useCuda);

            return currentROI;
        }

        /// <summary>
        /// Tracks inputFeaturesArray from roiImageGray into currentROI and writes sample idx. Only
        /// the first point with status 1 sets the X and Y values. On failure, errors[idx] is set to
        /// true and the waveform slots are left unchanged.
        /// </summary>
        public static void CalculateDisplacement_Core(Image<Gray, byte> roiImageGray, Image<Gray, byte> currentROI,
            PointF[] inputFeaturesArray, float factor, int idx, float[] wfrmX, float[] wfrmY, bool[] errors, bool useCuda)
        {
            PointF[] nextFeaturesArray;

            List<PointF> inputArrList = new List<PointF>();
            List<PointF> nextFeaturesArrList = new List<PointF>();

            // The GPU path runs only when a CUDA device exists and the caller asks for it. It uses
            // a 10x10 window, 3 levels and 30 iterations, so its results can differ from the CPU
            // path.
            if (CudaInvoke.HasCuda & useCuda)
            {
                CudaSparsePyrLKOpticalFlow lkFlow =
                    new CudaSparsePyrLKOpticalFlow(new Size(10, 10), 3, 30, false);
                nextFeaturesArray = new PointF[inputFeaturesArray.Length];
                // The points are packed into a 1xN, two-channel float matrix: channel 0 holds X
                // and channel 1 holds Y, as the GPU tracker expects.
                Mat selectedEdgeCpu = new Mat(1, inputFeaturesArray.Length, DepthType.Cv32F, 2);
                Mat vectorCpu = new Mat(1, inputFeaturesArray.Length, DepthType.Cv32F, 2);
                for (int idx2 = 0; idx2 < inputFeaturesArray.Length; idx2++)
                {
                    SetFloatValue(selectedEdgeCpu, idx2, 0, inputFeaturesArray[idx2].X);
                    SetFloatValue(selectedEdgeCpu, idx2, 1, inputFeaturesArray[idx2].Y);
                }

                using (Mat statusCpu = new Mat(1, inputFeaturesArray.Length, DepthType.Cv8U, 1))
                {
                    using (GpuMat firstFrameGpu = new GpuMat(roiImageGray))
                    {
                        using (GpuMat nextFrameGpu = new GpuMat(currentROI))
                        {
                            using (GpuMat selectedEdgeGpu = new GpuMat(selectedEdgeCpu))
                            {
                                using (GpuMat vectorGpu = new GpuMat(1, inputFeaturesArray.Length, DepthType.Cv32F, 2))
                                {
                                    using (GpuMat statusGpu = new GpuMat(inputFeaturesArray.Length, 1, DepthType.Cv8U, 1))
                                    {
                                        // The GPU calculation, the result downloads and the status
                                        // filtering are done together under the shared lock.
                                        lock (Object)
                                        {
                                            lkFlow.Calc(firstFrameGpu, nextFrameGpu, selectedEdgeGpu, vectorGpu, statusGpu);
                                            vectorGpu.Download(vectorCpu);
                                            for (int idx2 = 0; idx2 < nextFeaturesArray.Length; idx2++)
                                            {
                                                nextFeaturesArray[idx2] = new PointF(GetFloatValue(vectorCpu, idx2, 0), GetFloatValue(vectorCpu, idx2, 1));
                                            }
                                            statusGpu.Download(statusCpu);
                                            for (int idx2 = 0; idx2 < nextFeaturesArray.Length; idx2++)
                                            {
                                                //status may not be 1
                                                if (GetByteValue(statusCpu, idx2) == 1)
                                                {
                                                    inputArrList.Add(inputFeaturesArray[idx2]);
                                                    nextFeaturesArrList.Add(nextFeaturesArray[idx2]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The CPU tracker uses the constants above. LKGetMinEigenvals with 1e-4 makes
                // OpenCV drop points whose minimum eigenvalue falls below that level.
                CvInvoke.CalcOpticalFlowPyrLK(roiImageGray, currentROI, inputFeaturesArray,
                    new Size(SEARCH_SIZE, SEARCH_SIZE), MAX_LEVELS, new MCvTermCriteria(MAX_ITERATIONS, FLOW_EPSILON), out nextFeaturesArray, out byte[] statusArray, out float[] trackingErrorArray, LKFlowFlag.LKGetMinEigenvals, 0.0001);

                //status may not be 1
                for (int i = 0; i < statusArray.Length; i++)
                {
                    if (statusArray[i] == 1)
                    {
                        inputArrList.Add(inputFeaturesArray[i]);
                        nextFeaturesArrList.Add(nextFeaturesArray[i]);
                    }
                }
            }

            // inputArr and nextFeaturesArr stay index-aligned, so element i of each refers to the
            // same surviving point.
            PointF[] inputArr = inputArrList.ToArray();
            PointF[] nextFeaturesArr = nextFeaturesArrList.ToArray();

            if (nextFeaturesArr.Length != 0 && inputArr.Length != 0)
			{
				// Records the frame index and location of the first feature to track successfully
				// since the last reset.
				SetFeatureInfo(idx, inputArr[0]);

				if (wfrmX != null)
				{
					//X
					wfrmX[idx] = factor * (nextFeaturesArr[0].X - inputArr[0].X);
                }

				if (wfrmY != null)
				{
					//Y
					wfrmY[idx] = factor * (inputArr[0].Y - nextFeaturesArr[0].Y);
                }

				if (errors != null)
				{
					errors[idx] = false;
				}
			}	
			else
			{
				if (errors != null)
				{
					errors[idx] = true;
				}
			}
		}

        /// <summary>
        /// 16-bit version of the core tracker. Tracking is delegated to _highResCalcs, so
        /// SetHighResDispCalc must have been called first. The waveform and error handling match
        /// CalculateDisplacement_Core.
        /// </summary>
        public static void CalculateDisplacement_Core16(Image<Gray, ushort> roiImageGray, Image<Gray, ushort> currentROI,
            PointF[] inputFeaturesArray, float factor, int idx, float[] wfrmX, float[] wfrmY, bool[] errors, bool useCuda)
        {
            PointF[] nextFeaturesArray;

            List<PointF> inputArrList = new List<PointF>();
            List<PointF> nextFeaturesArrList = new List<PointF>();

            _highResCalcs.Calc(roiImageGray, currentROI, inputFeaturesArray, out nextFeaturesArray);
            // No status comes back from the helper, so every returned point is marked as tracked.
            // The input array must be at least as long as the returned one.
            byte[] statusArray = new byte[nextFeaturesArray.Length];
            for (int i = 0; i < statusArray.Length; i++)
            {
                statusArray[i] = 1;
            }
            //status may not be 1
            for (int i = 0; i < statusArray.Length; i++)
            {
                if (statusArray[i] == 1)
                {
                    inputArrList.Add(inputFeaturesArray[i]);
                    nextFeaturesArrList.Add(nextFeaturesArray[i]);
                }
            }

            PointF[] inputArr = inputArrList.ToArray();
            PointF[] nextFeaturesArr = nextFeaturesArrList.ToArray();

            if (nextFeaturesArr.Length != 0 && inputArr.Length != 0)
            {
                SetFeatureInfo(idx, inputArr[0]);

                if (wfrmX != null)
                {
                    //X
                    wfrmX[idx] = factor * (nextFeaturesArr[0].X - inputArr[0].X);
                }

                if (wfrmY != null)
                {
                    //Y
                    wfrmY[idx] = factor * (inputArr[0].Y - nextFeaturesArr[0].Y);
                }

                if (errors != null)
                {
                    errors[idx] = false;
                }
            }
            else
            {
                if (errors != null)
                {
                    errors[idx] = true;
                }
            }
        }


        /// <summary>
        /// CPU-only tracking with the same settings as CalculateDisplacement_Core, without
        /// recording feature info. On return, nextFeaturesArray holds the surviving tracked points,
        /// which is an empty array, not null, if none survived.
        /// </summary>
        public static void CalculateDisplacement_Prev(Image<Gray, byte> roiImageGray, Image<Gray, byte> currentROI,
            PointF[] inputFeaturesArray, float factor, int idx, float[] wfrmX, float[] wfrmY, bool[] errors, bool useCuda, ref PointF[] nextFeaturesArray)
        {
            List<PointF> inputArrList = new List<PointF>();
            List<PointF> nextFeaturesArrList = new List<PointF>();


            CvInvoke.CalcOpticalFlowPyrLK(roiImageGray, currentROI, inputFeaturesArray,
                new Size(SEARCH_SIZE, SEARCH_SIZE), MAX_LEVELS, new MCvTermCriteria(MAX_ITERATIONS, FLOW_EPSILON), out PointF[] trackedFeaturesArray, out byte[] statusArray, out float[] trackingErrorArray, LKFlowFlag.LKGetMinEigenvals, 0.0001);


            //status may not be 1
            for (int i = 0; i < statusArray.Length; i++)
            {
                if (statusArray[i] == 1)
                {
                    inputArrList.Add(inputFeaturesArray[i]);
                    nextFeaturesArrList.Add(trackedFeaturesArray[i]);
                }
            }

            PointF[] inputArr = inputArrList.ToArray();
            PointF[] nextFeaturesArr = nextFeaturesArrList.ToArray();

            if (nextFeaturesArr.Length != 0 && inputArr.Length != 0)
            {
                if (wfrmX != null)
                {
                    //X
                    wfrmX[idx] = factor * (nextFeaturesArr[0].X - inputArr[0].X);
                }

                if (wfrmY != null)
                {
                    //Y
                    wfrmY[idx] = factor * (inputArr[0].Y - nextFeaturesArr[0].Y);
                }

                if (errors != null)
                {
                    errors[idx] = false;
                }
            }
            else
            {
                if (errors != null)
                {
                    errors[idx] = true;
                }
            }

            nextFeaturesArray = nextFeaturesArr;
        }

        /// <summary>
        /// Reads one float channel from column col of a single-row matrix. For a two-channel float
        /// matrix ElementSize is 8, so col 3, channel 1 is at byte offset 3 × 8 + 4 = 28.
        /// </summary>
        private static float GetFloatValue(Mat mat, int col, int channel)
		{
			float[] val = new float[1];
			Marshal.Copy(new IntPtr(mat.DataPointer.ToInt64() + (col * mat.ElementSize) + (channel * mat.ElementSize / 2)), val, 0, 1);
			return val[0];
		}

		/// <summary>
		/// Reads the byte at column col of a single-row, one-channel byte matrix such as the CUDA
		/// status output.
		/// </summary>
		private static byte GetByteValue(Mat mat, int col)
		{
			byte[] val = new byte[1];
			Marshal.Copy(new IntPtr(mat.DataPointer.ToInt64() + (col * mat.ElementSize)), val, 0, 1);
			return val[0];
        }

        /// <summary>
        /// Writes one float channel into column col using the same offset rule as GetFloatValue.
        /// The matrix must have room for col + 1 elements.
        /// </summary>
        private static void SetFloatValue(Mat mat, int col, int channel, float value)
		{
			var val = new[] {value};
			var ptr = new IntPtr(mat.DataPointer.ToInt64() + col*mat.ElementSize + channel*mat.ElementSize/2);
			Marshal.Copy(val, 0, ptr, 1);
		}
        /// <summary>
        /// Returns the smallest multiple of 64 in the range 64..2048 that is at least currentWidth.
        /// For example, 300 gives 320 and 64 gives 64. A width above 2048 gives 0.
        /// </summary>
        public static int FindNextSupportedSize(int currentWidth)
        {
            int[] supportedSizes = { 64, 128, 192, 256, 320, 384, 448, 512, 576, 640, 704, 768, 832, 896, 960, 1024, 1088, 1152, 1216, 1280, 1344, 1408, 1472, 1536, 1600, 1664, 1728, 1792, 1856, 1920, 1984, 2048 };
            int nextSizeToUse = 0;
            for (int i = 0; i < supportedSizes.Length; i++)
            {
                if (supportedSizes[i] >= currentWidth)
                {
                    nextSizeToUse = supportedSizes[i];
                    break;
                }
            }
            return nextSizeToUse;
        }

        /// <summary>
        /// Grows originalRoi on each side by up to half of 25% of its size, limited by a cap and
        /// clamped to a maxSize frame. With bIntelFlow, the width is then rounded up to a size from
        /// FindNextSupportedSize.
        /// </summary>
        public static void ExpandROI(Rectangle originalRoi, Size maxSize, out Rectangle expandedRoi, bool bIntelFlow = false)
        {
            Size origROISize = originalRoi.Size;
            Point origROILocation = originalRoi.Location;

            // For X Axis, expand half of the increase to the left and half to the right
            int xLeftOffset = (int) Math.Round(origROISize.Width * _increasePercent / 2);
            // The cap is 2% of the frame width, truncated. For example, a 200-wide ROI asks for 25
            // per side; in a 640-wide frame the cap is 12.8, which truncates to 12.
            if (xLeftOffset > maxSize.Width *_thresholdPercent)
            {
                xLeftOffset = (int) (maxSize.Width * _thresholdPercent);
            }

            int xLocON;
            // The left edge moves out by the offset but stops at 0. An ROI starting at X = 10 with
            // an offset of 12 gets a left edge of 0.
            if (origROILocation.X - xLeftOffset > 0)
            {
                xLocON = origROILocation.X - xLeftOffset;
            } 
            else
            {
                xLocON = 0;     // hit the left boundary
            }

            int widthON;
            // When the widened box would reach past the right edge, the width stops at the frame
            // edge measured from the new left position.
            if ((origROILocation.X + origROISize.Width + xLeftOffset * 2) < maxSize.Width)
            {
                widthON = origROISize.Width + xLeftOffset * 2;
            }
            else
            {
                widthON = maxSize.Width - xLocON;
            }

            if (bIntelFlow == true)
            {
                // For example, a widened width of 300 becomes 320, and the left edge moves a
                // further (320 − 300) / 2 = 10 pixels left, stopping at 0.
                int desiredWidth = FindNextSupportedSize(widthON);
                xLeftOffset = (desiredWidth - widthON) / 2;
                widthON = desiredWidth;

                if (xLocON - xLeftOffset > 0)
                {
                    xLocON = xLocON - xLeftOffset;
                }
                else
                {
                    xLocON = 0;
                }
            }


            // For Y Axis, expand half of the increase to the top and half to the bottom
            int yUpOffset = (int)Math.Round(origROISize.Height * _increasePercent / 2);
            // Math.Round rounds halves to even, so a 100-high ROI gives 12.5, which rounds to 12.
            // The cap is 2% of the frame height, truncated.
            if (yUpOffset > maxSize.Height * _thresholdPercent)
            {
                yUpOffset = (int)(maxSize.Height * _thresholdPercent);
            }

            int yLocON;
            if (origROILocation.Y - yUpOffset > 0)
            {
                yLocON = origROILocation.Y - yUpOffset;
            } 
            else
            {
                yLocON = 0;     // hit the top boundary
            }

            int heightON;
            // The box grows by twice the offset when its bottom stays inside the frame. Otherwise
            // the height is cut at the frame's bottom edge.
            if ((origROILocation.Y + origROISize.Height +  yUpOffset * 2) < maxSize.Height)
            {
                heightON = origROISize.Height + yUpOffset * 2;
            }
            else
            {
                heightON = maxSize.Height - origROILocation.Y;
            }
           
            expandedRoi = new Rectangle(xLocON, yLocON, widthON, heightON);
        }

    }
}
