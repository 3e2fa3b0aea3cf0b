/*
 * Estimates how one grayscale image maps onto another and stitches them, using FAST keypoints,
 * BRIEF descriptors and brute-force Hamming matching. DetectComputeMatch places the observed image
 * at the centre of a black canvas three times its size and matches the model against that canvas.
 * It filters the matches, and when at least four survive at each step it fits a homography that
 * warps the model into the canvas beside the observed image. It returns a colour match picture
 * and, only when a homography was found, a grayscale composite. Both outputs pass through the crop
 * helpers, which trim them to the bounding box of non-black content.
 */
namespace RecordingViewer
{
    using System.Drawing;
    using Emgu.CV;
    using Emgu.CV.CvEnum;
    using Emgu.CV.Features2D;
    using Emgu.CV.Structure;
    using Emgu.CV.Util;
    using Emgu.CV.XFeatures2D;
    using System;

    public class StitchingCalcs
    {
        /// <summary>
        /// The model is the image that gets warped, and the observed image stays fixed. Both
        /// outputs start null, so callers must check each one.
        /// </summary>
        public static void DetectComputeMatch(Image<Gray, byte> modelImage, Image<Gray, byte> observedImage, out Image<Bgr, byte> analysis, out Image<Gray, byte> composite)
        {
            analysis = null;
            composite = null;
            try
            {
                // The canvas starts black and is three times the observed size, so a 600×480
                // observed image gives a 1800×480 canvas. The image is copied into the ROI at
                // (600,480), and the black margin leaves room for the warped model on any side.
                Image<Gray, byte> matchSource = new Image<Gray, byte>(observedImage.Width * 3, observedImage.Height * 3);
                matchSource.ROI = new Rectangle(observedImage.Width, observedImage.Height, observedImage.Width, observedImage.Height);
                // This resets the caller's image ROI to its full size, so the whole observed image
                // is copied.
                observedImage.ROI = new Rectangle(0, 0, observedImage.Width, observedImage.Height);
                CvInvoke.cvCopy(observedImage, matchSource, IntPtr.Zero);
                // The full ROI is restored so that detection and drawing see the whole canvas, not
                // just its centre.
                matchSource.ROI = new Rectangle(0, 0, observedImage.Width * 3, observedImage.Height * 3);
                // FAST uses threshold 10 with non-maximum suppression. Keypoints found on the
                // canvas are in canvas coordinates, which lets the homography map the model
                // straight into the canvas frame.
                FastFeatureDetector fastCPU = new FastFeatureDetector(10, true, FastFeatureDetector.DetectorType.Type9_16);
                VectorOfKeyPoint modelKeyPoints = new VectorOfKeyPoint();
                VectorOfKeyPoint observedKeyPoints = new VectorOfKeyPoint();
                BriefDescriptorExtractor descriptor = new BriefDescriptorExtractor(32);
                fastCPU.DetectRaw(modelImage, modelKeyPoints);
                UMat modelDescriptors = new UMat();
                descriptor.Compute(modelImage, modelKeyPoints, modelDescriptors);
                fastCPU.DetectRaw(matchSource, observedKeyPoints);
                UMat observedDescriptors = new UMat();
                descriptor.Compute(matchSource, observedKeyPoints, observedDescriptors);
                // Hamming distance fits BRIEF's binary descriptors. Model descriptors are the
                // train set and canvas descriptors are the queries, so there is one match entry
                // per canvas keypoint.
                BFMatcher matcher = new BFMatcher(DistanceType.Hamming);
                matcher.Add(modelDescriptors);
                int k = 2;
                double uniquenessThreshold = 0.8;
                VectorOfVectorOfDMatch matches = new VectorOfVectorOfDMatch();
                matcher.KnnMatch(observedDescriptors, matches, k, null, false);
                // There is one mask row per query, each set to 255 (kept). The voting steps clear
                // the rows they reject, and the homography fit and DrawMatches use only the rows
                // still non-zero.
                Mat mask = new Mat(matches.Size, 1, Emgu.CV.CvEnum.DepthType.Cv8U, 1);
                mask.SetTo(new MCvScalar(255));
                // A match is kept only when its best distance is clearly below the second best,
                // judged by the 0.8 ratio, which is why k is 2.
                Features2DToolbox.VoteForUniqueness(matches, uniquenessThreshold, mask);
                int nonZeroCount = CvInvoke.CountNonZero(mask);
                Mat homography = null;
                // A homography needs at least four point pairs, so fewer survivors leave
                // homography null.
                if (nonZeroCount >= 4)
                {
                    // This also clears matches whose scale and orientation disagree with most of
                    // the others, using 1.5 as the scale step and 20 orientation bins. It returns
                    // the count left.
                    int nonZeroCount2 = Features2DToolbox.VoteForSizeAndOrientation(modelKeyPoints, observedKeyPoints, matches, mask, 1.5, 20);
                    // The fit uses RANSAC with a 2-pixel reprojection threshold and maps model
                    // coordinates into canvas coordinates.
                    if (nonZeroCount2 >= 4)
                        homography = Features2DToolbox.GetHomographyMatrixFromMatchedFeatures(modelKeyPoints, observedKeyPoints, matches, mask, 2);
                }
                Mat result = new Mat();
                // The model and the canvas are drawn side by side. MCvScalar is in BGR order, so
                // kept matches are red and single keypoints green.
                Features2DToolbox.DrawMatches(modelImage, modelKeyPoints, matchSource, observedKeyPoints, matches, result, new MCvScalar(0, 0, 255), new MCvScalar(0, 255, 0), mask);
                
                if (homography != null)
                {
                    //draw a rectangle along the projected model
                    Rectangle rect = new Rectangle(Point.Empty, modelImage.Size);
                    PointF[] pts = new PointF[]
                      {
                      new PointF(rect.Left, rect.Bottom),
                      new PointF(rect.Right, rect.Bottom),
                      new PointF(rect.Right, rect.Top),
                      new PointF(rect.Left, rect.Top)
                      };
                    // The four model corners are carried through the homography to outline where
                    // the model lands, drawn in blue at 5 pixels thick.
                    pts = CvInvoke.PerspectiveTransform(pts, homography);

                    using (VectorOfPoint vp = new VectorOfPoint(Array.ConvertAll(pts, Point.Round)))
                    {
                        CvInvoke.Polylines(result, vp, true, new MCvScalar(255, 0, 0, 255), 5, LineType.EightConnected, 0);
                    }
                }
                analysis = result.ToImage <Bgr, byte>();
                // Without a homography there is nothing to warp, so only the cropped match picture
                // is returned and composite stays null.
                if (homography == null)
                {
                    analysis = CropImageBasedOnContent_Color(analysis);
                    return;
                }
                Mat stitchResult = new Mat();
                int width = matchSource.Width;
                int height = matchSource.Height;
                // Warping to the full canvas size places the model relative to the observed image
                // at the centre, and every pixel it does not cover stays black.
                CvInvoke.WarpPerspective(modelImage, stitchResult, homography, new Size(width, height),
                    Inter.Linear, Warp.Default);
                Image<Gray, byte> correctedModelImage = stitchResult.ToImage<Gray, byte>();
                correctedModelImage.ROI = new Rectangle(0, 0, correctedModelImage.Width, correctedModelImage.Height);
                composite = new Image<Gray, byte>(stitchResult.Width, stitchResult.Height);
                composite.ROI = new Rectangle(0, 0, correctedModelImage.Width, correctedModelImage.Height);
                // The warped model fills the composite first.
                CvInvoke.cvCopy(correctedModelImage, composite, IntPtr.Zero);
                composite.ROI = new Rectangle(observedImage.Width, observedImage.Height, observedImage.Width, observedImage.Height);
                matchSource.ROI = new Rectangle(observedImage.Width, observedImage.Height, observedImage.Width, observedImage.Height);
                // The observed image is then copied over the centre region, so where the two
                // overlap the observed pixels win.
                CvInvoke.cvCopy(matchSource, composite, IntPtr.Zero);
                composite.ROI = new Rectangle(0, 0, width, height);
                // Cropping removes the black canvas margin around the stitched content.
                composite = CropImageBasedOnContent_Gray(composite);
                analysis = CropImageBasedOnContent_Color(analysis);

            }
            catch (Exception ex)
            {
                // The outputs made before the failure are kept (either may still be null), and
                // the failure is shown.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error in StitchingCalcs.DetectComputeMatch");
            }
        }
        /// <summary>
        /// A threshold of 0 turns every non-zero pixel into 255, so the crop box is the bounding
        /// rectangle of the first contour FindContours returns over non-black content. The source's
        /// ROI is left set to that box after the call.
        /// </summary>
        public static Image<Gray,byte> CropImageBasedOnContent_Gray(Image<Gray,byte> source)
        {
            Image<Gray, byte> imgSourceGray = new Image<Gray, byte>(source.Width, source.Height);
            CvInvoke.Threshold(source, imgSourceGray, 0, 255, ThresholdType.Binary);
            
            Rectangle rect = new Rectangle();
            using (Mat hier = new Mat())
            {
                using (VectorOfVectorOfPoint contours = new VectorOfVectorOfPoint())
                {
                    CvInvoke.FindContours(imgSourceGray, contours, hier, RetrType.Tree, ChainApproxMethod.ChainApproxNone);
                    rect = CvInvoke.BoundingRectangle(contours[0]);
                }
            }
            Image<Gray, byte> croppedImage = new Image<Gray, byte>(rect.Size);
            croppedImage.ROI = new Rectangle(0, 0, rect.Width, rect.Height);
            // Setting the ROI on the source limits the copy to the box, so croppedImage holds only
            // that region.
            source.ROI = rect;
            CvInvoke.cvCopy(source, croppedImage, IntPtr.Zero);
            CvInvoke.cvResetImageROI(croppedImage);
            return croppedImage;
        }
        /// <summary>
        /// This works the same way as the grayscale version, but the colour image is first
        /// converted through a Bitmap into grayscale so it can be thresholded.
        /// </summary>
        public static Image<Bgr,byte> CropImageBasedOnContent_Color(Image<Bgr,byte> source)
        {
            Image<Gray, byte> imgSourceGray = new Image<Gray, byte>(source.Width, source.Height);
            CvInvoke.Threshold(source.ToBitmap().ToImage<Gray, byte>(), imgSourceGray, 0, 255, ThresholdType.Binary);

            Rectangle rect = new Rectangle();
            using (Mat hier = new Mat())
            {
                using (VectorOfVectorOfPoint contours = new VectorOfVectorOfPoint())
                {
                    CvInvoke.FindContours(imgSourceGray, contours, hier, RetrType.Tree, ChainApproxMethod.ChainApproxNone);
                    rect = CvInvoke.BoundingRectangle(contours[0]);
                }
            }
            Image<Bgr, byte> croppedImage = new Image<Bgr, byte>(rect.Size);
            croppedImage.ROI = new Rectangle(0, 0, rect.Width, rect.Height);
            source.ROI = rect;
            CvInvoke.cvCopy(source, croppedImage, IntPtr.Zero);
            CvInvoke.cvResetImageROI(croppedImage);
            return croppedImage;
        }
    }
}
