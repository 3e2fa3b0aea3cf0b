/*
 * Estimates how one camera image maps onto another. ORB features are found in a model image and an
 * observed image and matched by brute-force Hamming k-nearest-neighbour search. The matches are
 * then filtered by a ratio test, by size and orientation voting and, optionally, by a
 * horizontal-stereo check, and a homography is fitted once at least four matches survive.
 * GetOverlapAndMapping drives this through FindKeyPoints and projects the model image's corners
 * into the observed image to get the overlap quadrilateral. When a name is given, it also writes
 * diagnostic bitmaps under the recordings folder set up in the constructor. MapRectangle,
 * InnerRectangle and OuterRectangle turn a homography or a projected quadrilateral into
 * axis-aligned rectangles.
 */
using System;
using System.Drawing;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;

using LorraRex;
using System.IO;
using System.Linq.Expressions;

namespace QUAVIREX.Calculations
{
    //-----------------------------------------------------------------------
    public class HomographyCalcs
    {
        //-----------------------------------------------------------------------
        private QUAVIREX_log _logger;
        /// <summary>
        /// Root folder for the diagnostic bitmaps; each named call of GetOverlapAndMapping writes
        /// into its own subfolder here.
        /// </summary>
        private string  _recDir;

        //-----------------------------------------------------------------------
        public HomographyCalcs(QUAVIREX_log logger)
        {
            _logger     = logger;
            // Built from the user profile path, so the folder differs per Windows user; it is
            // created at construction so later calls only need to create subfolders.
            _recDir     = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Recordings", "Stereo Test");

            if (!Directory.Exists(_recDir))
            {
                Directory.CreateDirectory(_recDir);
            }
        }

        //-----------------------------------------------------------------------
        public bool GetOverlapAndMapping(Emgu.CV.Mat modImage, Emgu.CV.Mat obsImage, out bool modLeft, out PointF[] overlap, out Emgu.CV.Mat homography, string name = null)
        {
            // recDir stays null when no name is passed, and every file write below is guarded by
            // the same name check, so an unnamed call touches no files.
            string recDir   = null;
            if (name != null)
            {
                recDir = Path.Combine(_recDir, name);
                if (!Directory.Exists(recDir))
                {
                    Directory.CreateDirectory(recDir);
                }
            }

            // All out parameters are assigned up front so that every return path leaves them
            // defined: modLeft false and overlap null unless a homography is found.
            modLeft         = false;
            overlap         = null;

            string filename;
            if (name != null)
            {
                filename = Path.Combine(recDir, name + "_mod.bmp");
                // An existing bitmap of the same name is deleted first, so each run replaces the
                // previous run's output.
                if (File.Exists(filename)) File.Delete(filename);
                modImage.ToBitmap(false).Save(filename);

                filename = Path.Combine(recDir, name + "_obs.bmp");
                if (File.Exists(filename)) File.Delete(filename);
                obsImage.ToBitmap(false).Save(filename);
            }

            homography      = null;

            VectorOfKeyPoint modKeyPoints;
            VectorOfKeyPoint obsKeyPoints;
            using (VectorOfVectorOfDMatch matches = new VectorOfVectorOfDMatch())
            {
                Mat mask;

                // FindKeyPoints fills the keypoints, the match list and the per-match mask, and
                // leaves homography null when too few matches survive its filters.
                FindKeyPoints(modImage, obsImage, out modKeyPoints, out obsKeyPoints, matches, out mask, out homography);

                Mat resultImage = new Mat();

                int matchCount  = CvInvoke.CountNonZero(mask);

                // Draws the model and observed images side by side with the masked matches, model
                // keypoints in blue and observed in red (the scalars are BGR); this drawing is
                // saved below only for named calls.
                Features2DToolbox.DrawMatches(modImage, modKeyPoints, obsImage, obsKeyPoints, matches, resultImage, new Emgu.CV.Structure.MCvScalar(255, 0, 0), new Emgu.CV.Structure.MCvScalar(0, 0, 255), mask, Features2DToolbox.KeypointDrawType.Default);

                if (homography != null)
                {
                    if (name != null)
                    {
                        Mat warped = new Mat();
                        // With InverseMap, each pixel of the model-sized output samples the
                        // observed image at the homography-mapped position, so the saved image
                        // shows the observed view resampled into the model's frame.
                        CvInvoke.WarpPerspective(obsImage, warped, homography, modImage.Size, Inter.Linear, Warp.InverseMap);

                        filename = Path.Combine(recDir, name + "_warpedObs.bmp");
                        if (File.Exists(filename)) File.Delete(filename);
                        warped.ToBitmap(false).Save(filename);
                    }

                    Rectangle rect = new Rectangle(Point.Empty, modImage.Size);
                    // Corner order is bottom-left, bottom-right, top-right, top-left;
                    // InnerRectangle relies on exactly this order when it picks which corners
                    // bound each side.
                    PointF[] points = new PointF[]
                    {
                          new PointF(rect.Left, rect.Bottom)
                        , new PointF(rect.Right, rect.Bottom)
                        , new PointF(rect.Right, rect.Top)
                        , new PointF(rect.Left, rect.Top)
                    };

                    // The homography maps model coordinates to observed coordinates, so overlap is
                    // the outline of the model image as it appears inside the observed image.
                    overlap = CvInvoke.PerspectiveTransform(points, homography);

                    float min = float.MaxValue;
                    for (int i = 0; i < overlap.Length; i++)
                    {
                        if (overlap[i].X < min)
                        {
                            min = overlap[i].X;
                        }
                    }

                    // A negative X means part of the model image projects past the observed
                    // image's left edge; for example, a leftmost corner at X = -35 sets modLeft to
                    // true.
                    modLeft = min < 0;

                    Point[] points2 = new Point[overlap.Length];
                    for (int i = 0; i < points2.Length; i++)
                    {
                        // Polylines needs integer points, so each projected corner is rounded to
                        // the nearest pixel.
                        points2[i] = Point.Round(overlap[i]);
                    }

                    using (VectorOfPoint vp = new VectorOfPoint(points2))
                    {
                        // The overlap outline is drawn in green, 5 pixels thick, as a closed
                        // polygon onto the match drawing.
                        CvInvoke.Polylines(resultImage, vp, true, new MCvScalar(0, 255, 0, 255), 5);
                    }
                }

                if (name != null)
                {
                    filename = Path.Combine(recDir, name + "_mod_obs_map.bmp");
                    if (File.Exists(filename)) File.Delete(filename);
                    resultImage.ToBitmap(false).Save(filename);
                }
            }

            // The result is true exactly when a homography was found; in that case overlap holds
            // four projected corners.
            return (homography != null);
        }

        //-----------------------------------------------------------------------
        public void FindKeyPoints(Mat modelImage, Mat observedImage, out VectorOfKeyPoint modelKeyPoints, out VectorOfKeyPoint observedKeyPoints, VectorOfVectorOfDMatch matches, out Mat mask, out Mat homography, bool voteStereo = false)
        {
            // Two nearest neighbours per query are required both by the ratio test below and by
            // VoteForStereoHorizontal, which reads entries 0 and 1 of each match row.
            int k          = 2;
            double uniquenessThresh = 0.80;

            homography          = null;

            modelKeyPoints      = new VectorOfKeyPoint();
            observedKeyPoints   = new VectorOfKeyPoint();

            using (UMat uModelImage = modelImage.GetUMat(AccessType.Read, UMat.Usage.Default))
            using (UMat uObservedImage = observedImage.GetUMat(AccessType.Read, UMat.Usage.Default))
            {
                // ORB is configured for up to 9000 features over 8 pyramid levels with a 1.2 scale
                // step, scored by the Harris measure.
                int nFeatures   = 9000;
                float scaleFact = 1.2f;
                int nLevels     = 8;
                int edgeThresh  = 31;
                int firstLevel  = 0;
                int WTA_K       = 2;
                int patchSize   = 31;
                int threshold   = 20;

                ORB orb                 = new ORB(nFeatures, scaleFact, nLevels, edgeThresh, firstLevel, WTA_K, ORB.ScoreType.Harris, patchSize, threshold);

                Mat modelDescriptors    = new Mat();
                orb.DetectAndCompute(uModelImage, null, modelKeyPoints, modelDescriptors, false);

                Mat observedDescriptors = new Mat();
                orb.DetectAndCompute(uObservedImage, null, observedKeyPoints, observedDescriptors, false);

                using (BFMatcher matcher = new BFMatcher(DistanceType.Hamming, false))
                {
                    // Model descriptors form the train set and observed descriptors are the
                    // queries, so QueryIdx indexes observedKeyPoints and TrainIdx indexes
                    // modelKeyPoints.
                    matcher.Add(modelDescriptors);
                    matcher.KnnMatch(observedDescriptors, matches, k, null, false);

                    // The mask has one byte per query row; setting it to 255 marks every candidate
                    // as accepted before the votes clear rejected rows to zero.
                    mask = new Mat(matches.Size, 1, Emgu.CV.CvEnum.DepthType.Cv8U, 1);
                    mask.SetTo(new MCvScalar(255));
                    int nonZeroMask = CvInvoke.CountNonZero(mask);

                    // The ratio test clears rows whose best match is not clearly better than the
                    // second best, using the 0.80 threshold on the distance ratio.
                    Features2DToolbox.VoteForUniqueness(matches, uniquenessThresh, mask);

                    nonZeroMask     = CvInvoke.CountNonZero(mask);
                    // Four correspondences are the minimum a homography needs, so each later stage
                    // runs only while at least four rows remain.
                    if (nonZeroMask >= 4)
                    {
                        // Rejects matches whose scale change or rotation disagrees with the
                        // majority, using a scale increment of 1.5 and 20 rotation bins, and
                        // returns the remaining count.
                        nonZeroMask     = Features2DToolbox.VoteForSizeAndOrientation(modelKeyPoints, observedKeyPoints, matches, mask, 1.5, 20);

                        if ((nonZeroMask >= 4) & voteStereo)
                        {
                            // Observed keypoints are passed first so that the helper's key1 and
                            // QueryIdx, and its key2 and TrainIdx, refer to the same set.
                            nonZeroMask     = VoteForStereoHorizontal(observedKeyPoints, modelKeyPoints, matches, mask, modelImage.Width, modelImage.Height);
                        }

                        if (nonZeroMask >= 4)
                        {
                            // The homography is fitted to the remaining masked matches, with 2
                            // pixels as the reprojection threshold.
                            homography = Features2DToolbox.GetHomographyMatrixFromMatchedFeatures(modelKeyPoints, observedKeyPoints, matches, mask, 2);
                        }
                    }
                }
            }
        }

        //-----------------------------------------------------------------------
        private int VoteForStereoHorizontal(VectorOfKeyPoint key1, VectorOfKeyPoint key2, VectorOfVectorOfDMatch matches, Mat mask, int width, int height)
        {
            // For a 640x480 image the diagonal is 800, so maxDist is 200 pixels and maxVertical is
            // 48 pixels.
            double  maxDist     = 0.25 * Math.Sqrt(height * height + width * width);
            double  maxVertical = 0.10 * height;

            int nz              = CvInvoke.CountNonZero(mask);
            for (int i = 0; i < matches.Size; i++)
            {
                if (!(mask.GetValue(i, 0) == 0))
                {
                    // Both neighbours of a row are checked; if either moves too far overall or too
                    // far vertically, the whole row is cleared, and break stops checking that row.
                    for (int j = 0; j < 2; j++)
                    {
                        // A neighbour whose indices fall outside the keypoint lists is skipped
                        // rather than rejected.
                        if ((matches[i][j].QueryIdx < key1.Size) && (matches[i][j].TrainIdx < key2.Size))
                        {
                            PointF key1_loc = key1[matches[i][j].QueryIdx].Point;
                            PointF key2_loc = key2[matches[i][j].TrainIdx].Point;
                            double dx       = key1_loc.X - key2_loc.X;
                            double dy       = key1_loc.Y - key2_loc.Y;
                            double dist     = Math.Sqrt(dx * dx + dy * dy);

                            if ((dist > maxDist) || (Math.Abs(dy) >= maxVertical))
                            {
                                mask.SetValue(i, 0, (byte)0);
                                break;
                            }
                        }
                    }
                }
            }

            // The returned count is the number of rows still accepted after this vote.
            return CvInvoke.CountNonZero(mask);
        }

        //-----------------------------------------------------------------------
        public VectorOfVectorOfDMatch GetBestMatches(VectorOfKeyPoint key1, VectorOfKeyPoint key2, VectorOfVectorOfDMatch matches, int width, int height)
        {
            // Uses the same limit of a quarter of the image diagonal as VoteForStereoHorizontal,
            // but here the vertical limit is a fixed 5 pixels rather than a fraction of the
            // height.
            double maxDist  = 0.25 * Math.Sqrt(height * height + width * width);

            VectorOfVectorOfDMatch retVal = new VectorOfVectorOfDMatch();
            for (int i = 0; i < matches.Size; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if ((matches[i][j].QueryIdx < key1.Size) && (matches[i][j].TrainIdx < key2.Size))
                    {
                        PointF key1_loc = key1[matches[i][j].QueryIdx].Point;
                        PointF key2_loc = key2[matches[i][j].TrainIdx].Point;
                        double dx       = key1_loc.X - key2_loc.X;
                        double dy       = key1_loc.Y - key2_loc.Y;
                        double dist     = Math.Sqrt(dx * dx + dy * dy);
                        // Prints every examined neighbour's displacement to the console, so large
                        // match lists produce a lot of output.
                        Console.WriteLine("distance: {0} dx: {1} dy: {2}", dist, dx, dy);
                        // A row is kept if any of its first two neighbours is within both limits;
                        // the whole row is copied, including the neighbour that failed.
                        if ((dist < maxDist) && (Math.Abs(dy) < 5))
                        {
                            retVal.Push(matches[i]);
                            // Setting j to the row size ends the inner loop, so a row is pushed at
                            // most once.
                            j = matches[i].Size;
                        }
                    }
                }
            }

            return retVal;
        }

        //-----------------------------------------------------------------------
        public bool MapRectangle(RectangleF roi, Mat homography, out PointF[] mapPoly, out RectangleF mapRect)
        {
            mapPoly         = null;
            mapRect         = RectangleF.Empty;

            PointF[] points = new PointF[]
            {
                  new PointF(roi.Left, roi.Bottom)
                , new PointF(roi.Right, roi.Bottom)
                , new PointF(roi.Right, roi.Top)
                , new PointF(roi.Left, roi.Top)
            };

            // The ROI corners are projected in the same bottom-left, bottom-right, top-right,
            // top-left order that GetOverlapAndMapping uses.
            mapPoly         = CvInvoke.PerspectiveTransform(points, homography);

            float minX      = float.MaxValue;
            float maxX      = float.MinValue;
            float minY      = float.MaxValue;
            float maxY      = float.MinValue;

            for (int i = 0; i < mapPoly.Length; i++)
            {
                if (mapPoly[i].X < minX)
                {
                    minX    = mapPoly[i].X;
                }
                if (mapPoly[i].X > maxX)
                {
                    maxX    = mapPoly[i].X;
                }

                if (mapPoly[i].Y < minY)
                {
                    minY    = mapPoly[i].Y;
                }
                if (mapPoly[i].Y > maxY)
                {
                    maxY    = mapPoly[i].Y;
                }
            }

            // The bounding box of the projected polygon is not clamped to any image, so it may
            // have negative coordinates or extend past the target frame.
            mapRect         = new RectangleF(minX, minY, maxX - minX, maxY - minY);

            // Returns true whenever the projection call returns.
            return true;
        }

        //-----------------------------------------------------------------------
        public static RectangleF InnerRectangle(PointF[] polygon, int width, int height)
        {
            // Only a four-point polygon in the projection corner order is accepted; anything else
            // yields an empty rectangle.
            if ((polygon == null) || (polygon.Length != 4))
            {
                return RectangleF.Empty;
            }

            // Each side takes the innermost of its two corners. For example, with BL(10,200),
            // BR(300,210), TR(290,5), TL(-5,0) in a 320x240 frame, the result is left 10, right
            // 290, top 5, bottom 200, i.e. a rectangle (10,5,280,195).
            float left      = Math.Max(polygon[0].X, polygon[3].X);
            float right     = Math.Min(polygon[1].X, polygon[2].X);
            float top       = Math.Max(polygon[2].Y, polygon[3].Y);
            float bottom    = Math.Min(polygon[0].Y, polygon[1].Y);

            // Only the outward sides are clamped to the frame (left and top at 0, right at width,
            // bottom at height).
            if (left < 0)
            {
                left        = 0;
            }
            if (right > width)
            {
                right       = width;
            }
            if (top < 0)
            {
                top         = 0;
            }
            if (bottom > height)
            {
                bottom      = height;
            }

            RectangleF retVal   = new RectangleF(left, top, right - left, bottom - top);
            return retVal;
        }

        //-----------------------------------------------------------------------
        public static RectangleF OuterRectangle(PointF[] polygon, int width, int height)
        {
            // Any polygon with at least three points is accepted, in any vertex order, because
            // only extremes are used.
            if ((polygon == null) || (polygon.Length < 3))
            {
                return RectangleF.Empty;
            }

            float left      = float.MaxValue;
            float right     = float.MinValue;
            float top       = float.MaxValue;
            float bottom    = float.MinValue;

            // Finds the polygon's axis-aligned bounding box; Y grows downward, so top is the
            // minimum Y and bottom the maximum.
            for (int i = 0; i < polygon.Length; i++)
            {
                if (polygon[i].X < left)
                {
                    left    = polygon[i].X;
                }
                if (polygon[i].X > right)
                {
                    right   = polygon[i].X;
                }

                if (polygon[i].Y < top)
                {
                    top     = polygon[i].Y;
                }
                if (polygon[i].Y > bottom)
                {
                    bottom  = polygon[i].Y;
                }
            }

            // Clamping to 0..width and 0..height keeps the box within the image; for example, a
            // box spanning X -20..350 in a 320-wide frame becomes 0..320.
            if (left < 0)
            {
                left        = 0;
            }
            if (right > width)
            {
                right       = width;
            }

            if (top < 0)
            {
                top         = 0;
            }
            if (bottom > height)
            {
                bottom      = height;
            }

            RectangleF retVal   = new RectangleF(left, top, right - left, bottom - top);
            return retVal;
        }
    }
}
