/*
 * Finds one target picture inside later frames using SIFT features. The constructor decodes the
 * target bytes twice: into a Bitmap kept for drawing and sizing, and into a grayscale Mat used for
 * detection. It stores the target's keypoints and descriptors once. FindMatches detects features
 * in a frame, matches them to the stored descriptors, keeps the ratio-test survivors, fits a
 * RANSAC affine transform and maps the target's four corners into the frame. The overlay methods
 * draw those results onto copies of a frame.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace QUAVIREX.Calculations
{
    public class QuavirexTargetDetector
    {
        /// <summary>
        /// FindMatches reads this bitmap's Width and Height for the corners, and OverlayMatches
        /// redraws it, so it must stay undisposed for the detector's lifetime.
        /// </summary>
        private Bitmap _targetBitmap;
        private Mat _targetImage;
        private SIFT _siftDetector;
        private VectorOfKeyPoint _targetKeypoints;
        private Mat _targetDescriptors;

        /// <summary>
        /// Invalid image bytes make the Bitmap constructor throw before any detection runs.
        /// </summary>
        public QuavirexTargetDetector(byte[] imageBytes)
        {
            // Load the target image
            _targetBitmap = BytesToBitmap(imageBytes);
            _targetImage = BytesToMat(imageBytes);

            // Initialize SIFT detector
            _siftDetector = new SIFT();

            // Detect features and compute descriptors
            (_targetKeypoints, _targetDescriptors) = FindFeatures(_targetImage);
        }


        /// <summary>
        /// Detects features afresh on the given bitmap and draws them in red in rich style, which
        /// shows each keypoint's size and orientation.
        /// </summary>
        public Bitmap GetBitmapFeatures(Bitmap bitmap)
        {
            Mat matImage = new Mat();
            Mat referenceImage = BitmapExtension.ToMat(bitmap);

            VectorOfKeyPoint referenceKeypoints = new VectorOfKeyPoint();
            Mat referenceDescriptors = new Mat();

            (referenceKeypoints, referenceDescriptors) = FindFeatures(referenceImage);
            Features2DToolbox.DrawKeypoints(referenceImage, referenceKeypoints, matImage, new Bgr(Color.Red), Features2DToolbox.KeypointDrawType.DrawRichKeypoints);

            return matImage.ToBitmap();
        }

        public Bitmap OverlayBoundingBox(Bitmap bitmap, PointF[] corners)
        {
            Mat matImage = BitmapExtension.ToMat(bitmap);

            Mat colorImage = new Mat();
            // One-channel input is expanded to three channels so the red line keeps its color.
            // Color input is cloned so drawing never touches the Mat made from the caller's
            // bitmap.
            if (matImage.NumberOfChannels == 1)
            {
                CvInvoke.CvtColor(matImage, colorImage, ColorConversion.Gray2Bgr); // Convert grayscale to color
            }
            else
            {
                colorImage = matImage.Clone(); // Use the original if it's already color
            }

            if (corners != null && corners.Length == 4)
            {
                // Closes the quadrilateral: at i = 3, (3 + 1) % 4 = 0 joins the last corner back
                // to the first, which fits the corner order FindMatches produces.
                for (int i = 0; i < 4; i++)
                {
                    CvInvoke.Line(colorImage,
                                  System.Drawing.Point.Round(corners[i]),
                                  System.Drawing.Point.Round(corners[(i + 1) % 4]), // To loop back to the first corner, modulo 4 works.
                                  new MCvScalar(0, 0, 255), // Color of the line
                                  2);
                }
            }

            Image<Bgr, byte> bgrImage = colorImage.ToImage<Bgr, byte>(false);
            Bitmap result = bgrImage.ToBitmap();

            bgrImage.Dispose();
            colorImage.Dispose();

            return result;
        }

        /// <summary>
        /// Expects the match groups and frame keypoints returned by FindMatches. The target is
        /// drawn on the left, with match lines in green and single keypoints in blue (the scalars
        /// are in BGR order).
        /// </summary>
        public Bitmap OverlayMatches(Bitmap bitmap, VectorOfVectorOfDMatch matches, VectorOfKeyPoint keypoints)
        {
            Mat matImage = BitmapExtension.ToMat(bitmap);

            Mat outputImage = new Mat();
            Features2DToolbox.DrawMatches(BitmapExtension.ToMat(_targetBitmap), _targetKeypoints, matImage, keypoints, matches, outputImage,
                new MCvScalar(0, 255, 0), new MCvScalar(255, 0, 0), null, Features2DToolbox.KeypointDrawType.Default);

            return outputImage.ToBitmap();
        }

        /// <summary>
        /// Returns the stored Bitmap itself, so disposing or editing it affects later FindMatches
        /// and OverlayMatches calls.
        /// </summary>
        public Bitmap GetTargetBitmap()
        {
            return this._targetBitmap;
        }

        public Bitmap GetTargetFeatureBitmap()
        {
            Mat matImage = new Mat();
            Features2DToolbox.DrawKeypoints(_targetImage, _targetKeypoints, matImage, new Bgr(Color.Red), Features2DToolbox.KeypointDrawType.DrawRichKeypoints);
            return matImage.ToBitmap();
        }

        public (VectorOfVectorOfDMatch, List<PointF[]>, VectorOfKeyPoint, Mat) FindMatches(Bitmap bitmap)
        {
            Mat referenceImage = BitmapExtension.ToMat(bitmap);
            VectorOfKeyPoint referenceKeypoints = new VectorOfKeyPoint();
            Mat referenceDescriptors = new Mat();
            (referenceKeypoints, referenceDescriptors) = (FindFeatures(referenceImage));

            VectorOfVectorOfDMatch matches = new VectorOfVectorOfDMatch();
            BFMatcher matcher = new BFMatcher(DistanceType.L2);
            // The frame is the query and the target is the train set, so below, QueryIdx indexes
            // frame keypoints and TrainIdx indexes target keypoints. k = 2 gives the best and
            // second-best target match for each frame descriptor.
            matcher.KnnMatch(referenceDescriptors, _targetDescriptors, matches, 2);

            VectorOfDMatch goodMatches = new VectorOfDMatch();
            for (int i = 0; i < matches.Size; i++)
            {
                // Ratio test: distances 100 and 150 keep the best match (100 < 112.5), while 120
                // and 150 drop it. Descriptors with fewer than two neighbours are skipped.
                if (matches[i].Size >= 2)
                {
                    MDMatch m = matches[i][0];
                    MDMatch n = matches[i][1];
                    if (m.Distance < 0.75 * n.Distance)
                    {
                        goodMatches.Push(new MDMatch[] { m });
                    }
                }
            }

            VectorOfDMatch develMatches = new VectorOfDMatch();
            VectorOfVectorOfDMatch allChosenMatches = new VectorOfVectorOfDMatch();
            List<PointF[]> corners = new List<PointF[]>();
            // Every path through the body ends in break, so at most one transform is estimated.
            // Fewer than four good matches return empty lists.
            while (goodMatches.Size >= 4)
            {
                PointF[] targetPoints = new PointF[goodMatches.Size];
                PointF[] referencePoints = new PointF[goodMatches.Size];

                for (int i = 0; i < goodMatches.Size; i++)
                {
                    targetPoints[i] = _targetKeypoints[goodMatches[i].TrainIdx].Point;
                    referencePoints[i] = referenceKeypoints[goodMatches[i].QueryIdx].Point;
                }

                Mat mask = new Mat();
                // RANSAC fit of a 2x3 target-to-frame affine transform, using a 3-pixel inlier
                // threshold, up to 2000 iterations, 0.99 confidence and 10 refinement iterations.
                // The mask gets one flag per good match, in goodMatches order.
                Mat transformationMatrix = CvInvoke.EstimateAffine2D(targetPoints, referencePoints, mask, RobustEstimationAlgorithm.Ransac, 3.0, 2000, 0.99, 10);
                if (transformationMatrix.IsEmpty)
                {
                    break;
                }

                Mat affineMatrix = new Mat();
                // Appends the row [0 0 1] to form the 3x3 matrix PerspectiveTransform needs. With
                // that bottom row the divisor is 1, so the result equals the affine mapping.
                Mat vecmat = Mat.Zeros(1, 3, DepthType.Cv64F, 1);
                vecmat.SetValue(0, 2, 1.0);
                CvInvoke.VConcat(transformationMatrix, vecmat, affineMatrix);

                develMatches = new VectorOfDMatch();
                for (int k = 0; k < mask.Rows; k++)
                {
                    if ((byte)mask.GetData(true).GetValue(k, 0) != 0)
                    {
                        develMatches.Push(new MDMatch[] { goodMatches[k] });
                    }
                }

                // Fewer than four inliers counts as no detection, and neither result list grows.
                if (develMatches.Size < 4)
                {
                    break;
                }
                else
                {
                    allChosenMatches.Push(develMatches);
                }

                if (!affineMatrix.IsEmpty)
                {
                    // Maps the target's corners (0,0), (w,0), (w,h), (0,h) into frame coordinates.
                    // For example, a pure shift by (10, 20) turns (0,0) into (10,20).
                    PointF[] newCorners = CvInvoke.PerspectiveTransform(new[] { new PointF(0, 0), new PointF(_targetBitmap.Width, 0), new PointF(_targetBitmap.Width, _targetBitmap.Height), new PointF(0, _targetBitmap.Height) }, affineMatrix);
                    corners.Add(newCorners);
                    break;
                }
                else
                {
                    corners.Add(null);
                    break;
                }
                
            }

            return (allChosenMatches, corners, referenceKeypoints, referenceDescriptors);
        }

        /// <summary>
        /// Copies the decoded image into a new Bitmap so the result no longer needs the
        /// MemoryStream, which GDI+ otherwise requires to stay open.
        /// </summary>
        private Bitmap BytesToBitmap(byte[] imageBytes)
        {
            // Convert the byte array to a Bitmap
            Bitmap bitmap;
            using (MemoryStream memoryStream = new MemoryStream(imageBytes))
            {
                using (Bitmap decoded = new Bitmap(memoryStream))
                {
                    bitmap = new Bitmap(decoded);
                }
            }
            return bitmap;
        }

        private Mat BytesToMat(byte[] imageBytes)
        {
            // Convert the byte array to a Mat
            Mat frame = new Mat();
            CvInvoke.Imdecode(imageBytes, ImreadModes.Grayscale, frame);
            return frame.Clone();
        }

        /// <summary>
        /// Uses the shared _siftDetector, so the constructor must create it before the first call.
        /// A null mask searches the whole image, and false makes SIFT detect new keypoints.
        /// </summary>
        private (VectorOfKeyPoint, Mat) FindFeatures(Mat image)
        {
            VectorOfKeyPoint keypoints = new VectorOfKeyPoint();
            Mat descriptors = new Mat();

            _siftDetector.DetectAndCompute(image, null, keypoints, descriptors, false);
            return (keypoints, descriptors);
        }

    }

}
