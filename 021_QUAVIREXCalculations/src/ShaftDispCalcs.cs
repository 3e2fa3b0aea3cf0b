/*
 * Turns raw 16-bit sensor frames into 8-bit grayscale images, then finds the dominant horizontal
 * or vertical line-like feature in a gray image and returns it as pixel coordinates.
 * AdjustThreshold produces the gray image type that FindFeatures takes. FindFeatures thresholds,
 * morphologically filters and scans the image, groups white runs into connected edges, and returns
 * the points of the edge whose longest run is greatest. The two methods share no state, and each
 * call allocates its own buffers.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using ImageAccess;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace QUAVIREX.Calculations
{
    public class ShaftDispCalcs
    {
        /// <summary>
        /// Linearly stretches the occupied value range onto 0 to 255, so the smallest value present
        /// becomes 0 and the largest becomes 255. Every input value must be below 4096, because it
        /// indexes the histogram directly and a larger value throws. Example: with min 100 and max
        /// 1100, a value of 600 gives 500 / 1000 * 255 = 127.5, which Math.Round (round half to
        /// even) turns into 128.
        /// </summary>
        public static Image<Gray, byte> AdjustThreshold(ushort[] arDataSixteen, int width, int height)
        {
            // Calculate our min and max luminance value
            int[] histogram = new int[4096];
            for (int i = 0; i < arDataSixteen.Length; i++)
            {
                histogram[arDataSixteen[i]]++;
            }
            int min = 0;
            // The first occupied bin scanning up gives the darkest value present, and the matching
            // scan down below gives the brightest.
            for (int i = 0; i < histogram.Length; i++)
            {
                if (histogram[i] > 0)
                {
                    min = i;
                    break;
                }
            }
            int max = 0;
            for (int i = histogram.Length - 1; i > 0; i--)
            {
                if (histogram[i] > 0)
                {
                    max = i;
                    break;
                }
            }

            // Calculate our adjusted byte contrast array
            byte[] adjustedContrast = new byte[arDataSixteen.Length];
            for (int i = 0; i < arDataSixteen.Length; i++)
            {
                // The numerator is cast to double before dividing, so the ratio keeps its fraction
                // instead of truncating as integer division would.
                var temp = (double)(arDataSixteen[i] - min) / (max - min) * 255.0;
                adjustedContrast[i] = (byte)Math.Round(temp);
            }

            // Width and height are narrowed to ushort for BuildBitmap, and the resulting bitmap is
            // converted to an Emgu gray image.
            return BitmapExtension.ToImage<Gray, byte>(ImageFileAccess.BuildBitmap((ushort)width, (ushort)height, adjustedContrast));
        }

        /// <summary>
        /// Returns the points of the longest horizontal (horzEdge true) or vertical edge in a gray
        /// image. Returns null when nothing survives filtering, and in that case action, if not
        /// null, receives a message. Both branches run the same pipeline with rows and columns
        /// swapped.
        /// </summary>
        public static PointF[] FindFeatures(Action<string> action, bool horzEdge, Image<Gray, byte> imageForFeaturesGray)
        {
            List<List<List<PointF>>> edgesList;
            List<PointF> bestEdgesList = null;
            List<List<PointF>> edgeList = null;

            PointF[] arFeatures = null;

            if (horzEdge)
            {
                // Threshold the image
                Image<Gray, byte> binaryImage = new Image<Gray, byte>(new System.Drawing.Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
                // The image is inverted before an adaptive mean threshold over a 15 by 15 window
                // with C of -2. A pixel turns white when its inverted value exceeds the local mean
                // plus 2, which means it is darker than its surroundings in the original.
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, binaryImage, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, (2 * 7) + 1, -2);

                // Erode

                Image<Gray, byte> erosionImage = binaryImage.Clone();
                int cols = erosionImage.Cols / 5;

                // The element is one pixel high and a fifth of the image wide, for example 128
                // pixels for a 640-pixel-wide image. Two erosions followed by two dilations remove
                // white regions too narrow to contain it, leaving only long horizontal strokes.
                Mat erodeElement = CvInvoke.GetStructuringElement(ElementShape.Rectangle, new System.Drawing.Size(cols, 1), new System.Drawing.Point(-1, -1));
                // The constant black border makes pixels beyond the image count as background, so
                // strokes touching the left or right border are eroded from that side too.
                CvInvoke.Erode(erosionImage, erosionImage, erodeElement, new System.Drawing.Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));
                CvInvoke.Dilate(erosionImage, erosionImage, erodeElement, new System.Drawing.Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));

                //Blur the image to clean up noise
                Image<Gray, byte> smoothImg = erosionImage.Clone();
                // The scan below keeps only pixels equal to exactly 255, so this 2 by 2 box
                // average keeps a pixel only when its whole window was white, trimming the rims of
                // each stroke.
                CvInvoke.Blur(smoothImg, smoothImg, new System.Drawing.Size(2, 2), new System.Drawing.Point(-1, -1), BorderType.Reflect101);

                // We need to find the longest edge. We are searching for connected runs of white points
                // within the image, creating a list of edges. At the end, we see which one is longest.

                // List of edges, with each edge List of points
                edgesList = new List<List<List<PointF>>>();

                // Rows are scanned left to right, and each run of consecutive white pixels forms
                // one segment. edgeActive marks that a run is in progress, so later pixels join
                // the current segment.
                for (int i = 0; i < smoothImg.Rows; i++)
                {
                    bool edgeActive = false;
                    for (int j = 0; j < smoothImg.Cols; j++)
                    {
                        // if we find a white image
                        if (smoothImg.Data[i, j, 0] == 255)
                        {
                            // if there is no edge being tracked, start tracking a new one.
                            if (!edgeActive)
                            {
                                edgeActive = true;

                                bool found = false;
                                // When a run starts, edges are tried in creation order, and only
                                // the last segment of each is checked for a point directly above
                                // the run's first pixel (same column, previous row). The first
                                // match gets the new segment appended, joining the runs into one
                                // edge.
                                foreach (List<List<PointF>> fp in edgesList)
                                {
                                    foreach (PointF gap in fp[fp.Count - 1])
                                    {
                                        if (gap.Y == i - 1 && gap.X == j)
                                        {
                                            edgeList = fp;
                                            bestEdgesList = new List<PointF>();
                                            edgeList.Add(bestEdgesList);
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (found)
                                    {
                                        break;
                                    }
                                }
                                // When no edge touches from above, the run starts a new edge
                                // holding one segment.
                                if (found == false)
                                {
                                    edgeList = new List<List<PointF>>();
                                    edgesList.Add(edgeList);
                                    bestEdgesList = new List<PointF>();
                                    edgeList.Add(bestEdgesList);
                                }
                            }
                            // bestEdgesList always refers to the segment of the run in progress,
                            // set when that run began.
                            bestEdgesList.Add(new PointF(j, i));

                        }
                        else
                        {
                            if (edgeActive)
                            {
                                edgeActive = false;
                            }
                        }
                    }
                }

                // Find the longest edge
                int longestEdge = 0;
                List<List<PointF>> longestEdgeOne = null;
                // An edge is ranked by its single longest segment, not by its total points, and
                // the strict comparison lets a tie keep the earlier-created edge. Example: an edge
                // with segments of 30 and 30 points loses to one with a single 40-point segment.
                foreach (List<List<PointF>> freqPoints in edgesList)
                {
                    int currentEdge = 0;
                    foreach (List<PointF> points in freqPoints)
                    {
                        if (points.Count > currentEdge)
                        {
                            currentEdge = points.Count;
                        }
                    }
                    if (currentEdge > longestEdge)
                    {
                        longestEdge = currentEdge;
                        longestEdgeOne = freqPoints;
                    }
                }

                // longestEdge starts at 0 and every segment holds at least one point, so
                // longestEdgeOne is null only when no white pixel survived filtering.
                if (longestEdgeOne == null || longestEdgeOne.Count == 0)
                {
                    if (action != null)
                    {
                        action("No horizontal edges detected.");
                    }
                    return null;
                }

                // The chosen edge is flattened in order into one array, with segments from top to
                // bottom and each run's points left to right, X being the column and Y the row.
                int numPoints = 0;
                for (int f = 0; f < longestEdgeOne.Count; f++)
                {
                    numPoints += longestEdgeOne[f].Count;
                }
                arFeatures = new PointF[numPoints];
                int idx = 0;
                for (int f = 0; f < longestEdgeOne.Count; f++)
                {
                    for (int o = 0; o < longestEdgeOne[f].Count; o++)
                    {
                        arFeatures[idx] = longestEdgeOne[f][o];
                        idx++;
                    }
                }
            }
            else
            {
                // Threshold the image
                Image<Gray, byte> binaryImage = new Image<Gray, byte>(new System.Drawing.Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
                // The threshold is the same as in the horizontal branch, and from here on this
                // branch mirrors it with rows and columns swapped.
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, binaryImage, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary, (2 * 7) + 1, -2);

                // Erode

                Image<Gray, byte> erosionImage = binaryImage.Clone();
                int rows = erosionImage.Rows / 5;

                // A one-pixel-wide element a fifth of the image height tall keeps only long
                // vertical strokes, for example 96 pixels for a 480-row image.
                Mat erodeElement = CvInvoke.GetStructuringElement(ElementShape.Rectangle, new System.Drawing.Size(1, rows), new System.Drawing.Point(-1, -1));
                CvInvoke.Erode(erosionImage, erosionImage, erodeElement, new System.Drawing.Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));
                CvInvoke.Dilate(erosionImage, erosionImage, erodeElement, new System.Drawing.Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));

                //Blur the image to clean up noise
                Image<Gray, byte> smoothImg = erosionImage.Clone();
                CvInvoke.Blur(smoothImg, smoothImg, new System.Drawing.Size(2, 2), new System.Drawing.Point(-1, -1), BorderType.Reflect101);

                // We need to find the longest edge. We are searching for connected runs of white points
                // within the image, creating a list of edges. At the end, we see which one is longest.

                // List of edges, with each edge List of points
                edgesList = new List<List<List<PointF>>>();

                // Columns are scanned top to bottom, and each vertical run of white pixels becomes
                // a segment.
                for (int j = 0; j < smoothImg.Cols; j++)
                {
                    bool edgeActive = false;
                    for (int i = 0; i < smoothImg.Rows; i++)
                    {
                        // if we find a white image
                        if (smoothImg.Data[i, j, 0] == 255)
                        {
                            // if there is no edge being tracked, start tracking a new one.
                            if (!edgeActive)
                            {
                                edgeActive = true;

                                bool found = false;
                                foreach (List<List<PointF>> fp in edgesList)
                                {
                                    foreach (PointF gap in fp[fp.Count - 1])
                                    {
                                        // Links only when a point of the last segment sits one column
                                        // to the left in the same row as the new segment's first
                                        // pixel. Column scanning puts only same-column points into a
                                        // segment, so this matches the neighbouring column.
                                        if (gap.X == j - 1 && gap.Y == i)
                                        {
                                            edgeList = fp;
                                            bestEdgesList = new List<PointF>();
                                            edgeList.Add(bestEdgesList);
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (found)
                                    {
                                        break;
                                    }
                                }
                                if (found == false)
                                {
                                    edgeList = new List<List<PointF>>();
                                    edgesList.Add(edgeList);
                                    bestEdgesList = new List<PointF>();
                                    edgeList.Add(bestEdgesList);
                                }
                            }
                            bestEdgesList.Add(new PointF(j, i));
                        }
                        else
                        {
                            if (edgeActive)
                            {
                                edgeActive = false;
                            }
                        }
                    }
                }

                // Find the longest edge
                int longestEdge = 0;
                List<List<PointF>> best = null;
                // In case they are evenly matched, we throw in this "time" of the edges to break the tie. Could have used a 
                // better measure, but this should work for what we are doing.
                int bestTime = 0;
                // time is the mean segment length in whole points and only decides between edges
                // with equal longest segments. Example: segments of 10 and 4 give longest 10 and
                // time 7, so an edge with segments of 10 and 10 (time 10) replaces it.
                foreach (List<List<PointF>> freqPoints in edgesList)
                {
                    int currentEdge = 0;
                    int time = 0;
                    foreach (List<PointF> points in freqPoints)
                    {
                        if (points.Count > currentEdge)
                        {
                            currentEdge = points.Count;
                        }
                        time += points.Count;
                    }
                    // Each edge is created with one segment, so freqPoints.Count is never zero
                    // here.
                    time /= freqPoints.Count;
                    if ((currentEdge > longestEdge) || ((currentEdge == longestEdge) && (time > bestTime)))
                    {
                        longestEdge = currentEdge;
                        best = freqPoints;
                        bestTime = time;
                    }
                }

                // As in the horizontal branch, best is null only when no white pixel survived
                // filtering.
                if (best == null || best.Count == 0)
                {
                    if (action != null)
                    {
                        action("No vertical edges detected.");
                    }
                    return null;
                }

                // Flattening runs column by column, with each segment's points ordered top to
                // bottom.
                int numPoints = 0;
                for (int f = 0; f < best.Count; f++)
                {
                    numPoints += best[f].Count;
                }
                arFeatures = new PointF[numPoints];
                int idx = 0;
                for (int f = 0; f < best.Count; f++)
                {
                    for (int o = 0; o < best[f].Count; o++)
                    {
                        arFeatures[idx] = best[f][o];
                        idx++;
                    }
                }
            }

            return arFeatures;
        }
    }
}
