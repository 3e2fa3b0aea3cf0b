// Stand-in for Emgu.CV.Features2D.Features2DToolbox: drawing of key points and matches (OpenCvSharp), and the
// voting steps that filter k-nearest matches before a homography is estimated, written here from what the callers
// need: a mask with one byte per query row, 0 for a rejected match.
using System;
using System.Collections.Generic;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace Emgu.CV.Features2D
{
    public static class Features2DToolbox
    {
        public enum KeypointDrawType { Default = 0, DrawOverOutImg = 1, NotDrawSinglePoints = 2, DrawRichKeypoints = 4 }

        /// <summary>Clears the mask row of each match whose best distance is not below uniquenessThreshold times the second best.</summary>
        public static void VoteForUniqueness(VectorOfVectorOfDMatch matches, double uniquenessThreshold, Mat mask)
        {
            for (int i = 0; i < matches.Size; i++)
            {
                var m = matches[i];
                if (m.Size >= 2 && m[0].Distance >= uniquenessThreshold * m[1].Distance) mask.M.Set<byte>(i, 0, 0);
            }
        }

        /// <summary>
        /// Keeps the masked matches that agree with the most common change of key point size (bins of scaleIncrement
        /// steps) and of orientation (rotationBins bins over 360 degrees), allowing the neighbouring bins; clears the
        /// rest. Returns the number of matches still in the mask.
        /// </summary>
        public static int VoteForSizeAndOrientation(VectorOfKeyPoint modelKeyPoints, VectorOfKeyPoint observedKeyPoints, VectorOfVectorOfDMatch matches, Mat mask, double scaleIncrement, int rotationBins)
        {
            var rows = new List<int>();
            var scaleBin = new List<int>();
            var rotBin = new List<int>();
            for (int i = 0; i < matches.Size; i++)
            {
                if (matches[i].Size == 0 || mask.M.At<byte>(i, 0) == 0) continue;
                var d = matches[i][0];
                var model = modelKeyPoints[d.TrainIdx];
                var observed = observedKeyPoints[d.QueryIdx];
                double s = Math.Log(observed.Size / model.Size) / Math.Log(scaleIncrement);
                double r = observed.Angle - model.Angle;
                r = ((r % 360) + 360) % 360;
                rows.Add(i);
                scaleBin.Add((int)Math.Floor(s + 0.5));
                rotBin.Add((int)(r * rotationBins / 360) % rotationBins);
            }
            if (rows.Count == 0) return 0;

            int bestScale = MostCommon(scaleBin), bestRot = MostCommon(rotBin);
            int kept = 0;
            for (int j = 0; j < rows.Count; j++)
            {
                int dr = Math.Abs(rotBin[j] - bestRot);
                dr = Math.Min(dr, rotationBins - dr);
                if (Math.Abs(scaleBin[j] - bestScale) <= 1 && dr <= 1) kept++;
                else mask.M.Set<byte>(rows[j], 0, 0);
            }
            return kept;
        }

        private static int MostCommon(List<int> values)
        {
            var count = new Dictionary<int, int>();
            int best = values[0];
            foreach (int v in values)
            {
                count[v] = count.TryGetValue(v, out int c) ? c + 1 : 1;
                if (count[v] > count[best]) best = v;
            }
            return best;
        }

        /// <summary>
        /// The homography that maps model key points onto observed ones, estimated by RANSAC from the masked best
        /// matches; the mask keeps only the inliers. Null when fewer than four matches are left or none is found.
        /// </summary>
        public static Mat GetHomographyMatrixFromMatchedFeatures(VectorOfKeyPoint model, VectorOfKeyPoint observed, VectorOfVectorOfDMatch matches, Mat mask, double ransacReprojThreshold)
        {
            var rows = new List<int>();
            var src = new List<OpenCvSharp.Point2d>();
            var dst = new List<OpenCvSharp.Point2d>();
            for (int i = 0; i < matches.Size; i++)
            {
                if (matches[i].Size == 0 || mask.M.At<byte>(i, 0) == 0) continue;
                var d = matches[i][0];
                var m = model[d.TrainIdx].Point;
                var o = observed[d.QueryIdx].Point;
                rows.Add(i);
                src.Add(new OpenCvSharp.Point2d(m.X, m.Y));
                dst.Add(new OpenCvSharp.Point2d(o.X, o.Y));
            }
            if (rows.Count < 4) return null;
            using (var inliers = new OpenCvSharp.Mat())
            {
                var h = OpenCvSharp.Cv2.FindHomography(src, dst, OpenCvSharp.HomographyMethods.Ransac, ransacReprojThreshold, inliers);
                if (h == null || h.Empty()) return null;
                for (int j = 0; j < rows.Count; j++)
                    if (inliers.At<byte>(j, 0) == 0) mask.M.Set<byte>(rows[j], 0, 0);
                return new Mat(h);
            }
        }

        public static void DrawKeypoints(IInputArray image, VectorOfKeyPoint keypoints, IInputOutputArray outImage, Bgr color, KeypointDrawType type = KeypointDrawType.Default)
        {
            OpenCvSharp.Cv2.DrawKeypoints(Arr.InA(image), keypoints.Cv, Arr.Out(outImage), Arr.Cv(color.MCvScalar), (OpenCvSharp.DrawMatchesFlags)type);
            Arr.Done(outImage);
        }

        /// <summary>Draws the observed image beside the model image with a line for each (masked) best match.</summary>
        public static void DrawMatches(IInputArray modelImage, VectorOfKeyPoint modelKeypoints, IInputArray observedImage, VectorOfKeyPoint observedKeyPoints,
            VectorOfVectorOfDMatch matches, IInputOutputArray result, MCvScalar matchColor, MCvScalar singlePointColor, IInputArray mask = null, KeypointDrawType flags = KeypointDrawType.Default)
        {
            List<byte[]> rowMask = null;
            if (mask != null)
            {
                var m = Arr.In(mask);
                rowMask = new List<byte[]>();
                for (int i = 0; i < matches.Size; i++)
                {
                    var r = new byte[matches[i].Size];
                    if (r.Length > 0) r[0] = m.At<byte>(i, 0);
                    rowMask.Add(r);
                }
            }
            OpenCvSharp.Cv2.DrawMatchesKnn(Arr.In(observedImage), observedKeyPoints.Cv, Arr.In(modelImage), modelKeypoints.Cv, matches.Cv, Arr.Out(result),
                Arr.Cv(matchColor), Arr.Cv(singlePointColor), rowMask, (OpenCvSharp.DrawMatchesFlags)flags);
            Arr.Done(result);
        }
    }
}
