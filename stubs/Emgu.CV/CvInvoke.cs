// Stand-in for Emgu.CV.CvInvoke: the OpenCV functions that the suite calls, each handed on to OpenCvSharp's Cv2
// with the same arguments (enum values are OpenCV's own numbers); Imshow and WaitKey use Windows Forms windows instead.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Cv2 = OpenCvSharp.Cv2;

namespace Emgu.CV
{
    public static class CvInvoke
    {
        #region arithmetic and logic
        public static void Add(IInputArray src1, IInputArray src2, IOutputArray dst, IInputArray mask = null, DepthType dtype = DepthType.Default)
        { Cv2.Add(Arr.InA(src1), Arr.InA(src2), Arr.Out(dst), Arr.InA(mask), (int)dtype); Arr.Done(dst); }

        public static void Subtract(IInputArray src1, IInputArray src2, IOutputArray dst, IInputArray mask = null, DepthType dtype = DepthType.Default)
        { Cv2.Subtract(Arr.InA(src1), Arr.InA(src2), Arr.Out(dst), Arr.InA(mask), (int)dtype); Arr.Done(dst); }

        public static void Multiply(IInputArray src1, IInputArray src2, IOutputArray dst, double scale = 1, DepthType dtype = DepthType.Default)
        { Cv2.Multiply(Arr.InA(src1), Arr.InA(src2), Arr.Out(dst), scale, (int)dtype); Arr.Done(dst); }

        public static void BitwiseAnd(IInputArray src1, IInputArray src2, IOutputArray dst, IInputArray mask = null)
        { Cv2.BitwiseAnd(Arr.InA(src1), Arr.InA(src2), Arr.Out(dst), Arr.InA(mask)); Arr.Done(dst); }

        public static void BitwiseOr(IInputArray src1, IInputArray src2, IOutputArray dst, IInputArray mask = null)
        { Cv2.BitwiseOr(Arr.InA(src1), Arr.InA(src2), Arr.Out(dst), Arr.InA(mask)); Arr.Done(dst); }

        public static void BitwiseNot(IInputArray src, IOutputArray dst, IInputArray mask = null)
        { Cv2.BitwiseNot(Arr.InA(src), Arr.Out(dst), Arr.InA(mask)); Arr.Done(dst); }

        public static void Compare(IInputArray src1, IInputArray src2, IOutputArray dst, CmpType cmpOp)
        { Cv2.Compare(Arr.InA(src1), Arr.InA(src2), Arr.Out(dst), (OpenCvSharp.CmpTypes)cmpOp); Arr.Done(dst); }

        public static int CountNonZero(IInputArray arr) => Cv2.CountNonZero(Arr.InA(arr));

        public static MCvScalar Sum(IInputArray src) => Arr.Sd(Cv2.Sum(Arr.InA(src)));

        public static void MeanStdDev(IInputArray arr, ref MCvScalar mean, ref MCvScalar stdDev, IInputArray mask = null)
        {
            Cv2.MeanStdDev(Arr.InA(arr), out OpenCvSharp.Scalar m, out OpenCvSharp.Scalar s, Arr.InA(mask));
            mean = Arr.Sd(m); stdDev = Arr.Sd(s);
        }

        public static void MinMaxLoc(IInputArray arr, ref double minVal, ref double maxVal, ref Point minLoc, ref Point maxLoc, IInputArray mask = null)
        {
            Cv2.MinMaxLoc(Arr.InA(arr), out minVal, out maxVal, out OpenCvSharp.Point mn, out OpenCvSharp.Point mx, Arr.InA(mask));
            minLoc = Arr.Sd(mn); maxLoc = Arr.Sd(mx);
        }

        public static void MinMaxIdx(IInputArray src, out double minVal, out double maxVal, int[] minIdx, int[] maxIdx, IInputArray mask = null)
            => Cv2.MinMaxIdx(Arr.InA(src), out minVal, out maxVal, minIdx, maxIdx, Arr.InA(mask));

        public static double Invert(IInputArray src, IOutputArray dst, DecompMethod method)
        { double r = Cv2.Invert(Arr.InA(src), Arr.Out(dst), (OpenCvSharp.DecompTypes)method); Arr.Done(dst); return r; }

        public static void Split(IInputArray src, IOutputArray mv)
        {
            var v = (VectorOfMat)mv;
            v.Items.Clear();
            foreach (var m in Cv2.Split(Arr.In(src))) v.Items.Add(new Mat(m));
        }

        public static void Merge(IInputArrayOfArrays mv, IOutputArray dst)
        { Cv2.Merge(((VectorOfMat)mv).Cv, Arr.Out(dst)); Arr.Done(dst); }

        public static void VConcat(IInputArray src1, IInputArray src2, IOutputArray dst)
        { Cv2.VConcat(Arr.InA(src1), Arr.InA(src2), Arr.Out(dst)); Arr.Done(dst); }

        public static void FindNonZero(IInputArray src, IOutputArray idx)
        { Cv2.FindNonZero(Arr.InA(src), Arr.Out(idx)); Arr.Done(idx); }

        /// <summary>dst = src * scale + shift on two native cv::Mat* pointers (an image's Ptr).</summary>
        public static void cvConvertScale(IntPtr src, IntPtr dst, double scale, double shift)
        {
            // the wrappers do not own the native Mats: they are neither disposed nor finalized
            var s = OpenCvSharp.Mat.FromNativePointer(src);
            var d = OpenCvSharp.Mat.FromNativePointer(dst);
            GC.SuppressFinalize(s);
            GC.SuppressFinalize(d);
            s.ConvertTo(d, d.Type(), scale, shift);
        }

        /// <summary>Copies the source (its ROI) into the destination (its ROI).</summary>
        public static void cvCopy(IInputArray src, IOutputArray dst, IntPtr mask)
        { Arr.In(src).CopyTo(Arr.Out(dst)); Arr.Done(dst); }

        public static void cvResetImageROI<TColor, TDepth>(Image<TColor, TDepth> image) where TColor : struct, IColor where TDepth : new()
            => image.ROI = System.Drawing.Rectangle.Empty;
        #endregion

        #region image processing
        public static void CvtColor(IInputArray src, IOutputArray dst, ColorConversion code, int dstCn = 0)
        { Cv2.CvtColor(Arr.InA(src), Arr.Out(dst), (OpenCvSharp.ColorConversionCodes)code, dstCn); Arr.Done(dst); }

        public static double Threshold(IInputArray src, IOutputArray dst, double threshold, double maxValue, ThresholdType thresholdType)
        { double r = Cv2.Threshold(Arr.InA(src), Arr.Out(dst), threshold, maxValue, (OpenCvSharp.ThresholdTypes)thresholdType); Arr.Done(dst); return r; }

        public static void AdaptiveThreshold(IInputArray src, IOutputArray dst, double maxValue, AdaptiveThresholdType adaptiveType, ThresholdType thresholdType, int blockSize, double param1)
        { Cv2.AdaptiveThreshold(Arr.InA(src), Arr.Out(dst), maxValue, (OpenCvSharp.AdaptiveThresholdTypes)adaptiveType, (OpenCvSharp.ThresholdTypes)thresholdType, blockSize, param1); Arr.Done(dst); }

        public static Mat GetStructuringElement(ElementShape shape, Size ksize, Point anchor)
            => new Mat(Cv2.GetStructuringElement((OpenCvSharp.MorphShapes)shape, Arr.Cv(ksize), Arr.Cv(anchor)));

        public static Mat GetStructuringElement(MorphShapes shape, Size ksize, Point anchor) => GetStructuringElement((ElementShape)shape, ksize, anchor);

        public static void Erode(IInputArray src, IOutputArray dst, IInputArray element, Point anchor, int iterations, BorderType borderType, MCvScalar borderValue)
        { Cv2.Erode(Arr.InA(src), Arr.Out(dst), Arr.InA(element), Arr.Cv(anchor), iterations, (OpenCvSharp.BorderTypes)borderType, Arr.Cv(borderValue)); Arr.Done(dst); }

        public static void Dilate(IInputArray src, IOutputArray dst, IInputArray element, Point anchor, int iterations, BorderType borderType, MCvScalar borderValue)
        { Cv2.Dilate(Arr.InA(src), Arr.Out(dst), Arr.InA(element), Arr.Cv(anchor), iterations, (OpenCvSharp.BorderTypes)borderType, Arr.Cv(borderValue)); Arr.Done(dst); }

        public static void Blur(IInputArray src, IOutputArray dst, Size ksize, Point anchor, BorderType borderType = BorderType.Default)
        { Cv2.Blur(Arr.InA(src), Arr.Out(dst), Arr.Cv(ksize), Arr.Cv(anchor), (OpenCvSharp.BorderTypes)borderType); Arr.Done(dst); }

        public static void GaussianBlur(IInputArray src, IOutputArray dst, Size ksize, double sigmaX, double sigmaY = 0, BorderType borderType = BorderType.Default)
        { Cv2.GaussianBlur(Arr.InA(src), Arr.Out(dst), Arr.Cv(ksize), sigmaX, sigmaY, (OpenCvSharp.BorderTypes)borderType); Arr.Done(dst); }

        public static void Sobel(IInputArray src, IOutputArray dst, DepthType ddepth, int xorder, int yorder, int kSize = 3, double scale = 1, double delta = 0, BorderType borderType = BorderType.Default)
        { Cv2.Sobel(Arr.InA(src), Arr.Out(dst), (OpenCvSharp.MatType)(int)ddepth, xorder, yorder, kSize, scale, delta, (OpenCvSharp.BorderTypes)borderType); Arr.Done(dst); }

        public static void Canny(IInputArray image, IOutputArray edges, double threshold1, double threshold2, int apertureSize = 3, bool l2Gradient = false)
        { Cv2.Canny(Arr.InA(image), Arr.Out(edges), threshold1, threshold2, apertureSize, l2Gradient); Arr.Done(edges); }

        public static void CornerHarris(IInputArray image, IOutputArray harrisResponse, int blockSize, int apertureSize = 3, double k = 0.04, BorderType borderType = BorderType.Default)
        { Cv2.CornerHarris(Arr.InA(image), Arr.Out(harrisResponse), blockSize, apertureSize, k, (OpenCvSharp.BorderTypes)borderType); Arr.Done(harrisResponse); }

        /// <summary>Refines the corners in place (a VectorOfPointF).</summary>
        public static void CornerSubPix(IInputArray image, IInputOutputArray corners, Size win, Size zeroZone, MCvTermCriteria criteria)
        {
            var v = (VectorOfPointF)corners;
            var refined = Cv2.CornerSubPix(Arr.InA(image), v.Cv, Arr.Cv(win), Arr.Cv(zeroZone), Arr.Cv(criteria));
            v.Items.Clear();
            v.Push(Arr.Sd(refined));
        }

        public static void Resize(IInputArray src, IOutputArray dst, Size dsize, double fx = 0, double fy = 0, Inter interpolation = Inter.Linear)
        { Cv2.Resize(Arr.InA(src), Arr.Out(dst), Arr.Cv(dsize), fx, fy, (OpenCvSharp.InterpolationFlags)interpolation); Arr.Done(dst); }

        public static void WarpAffine(IInputArray src, IOutputArray dst, IInputArray mapMatrix, Size dsize, Inter interpMethod = Inter.Linear, Warp warpMethod = Warp.Default, BorderType borderMode = BorderType.Constant, MCvScalar borderValue = default(MCvScalar))
        { Cv2.WarpAffine(Arr.InA(src), Arr.Out(dst), Arr.InA(mapMatrix), Arr.Cv(dsize), (OpenCvSharp.InterpolationFlags)((int)interpMethod | (int)warpMethod), (OpenCvSharp.BorderTypes)borderMode, Arr.Cv(borderValue)); Arr.Done(dst); }

        public static void WarpPerspective(IInputArray src, IOutputArray dst, IInputArray mapMatrix, Size dsize, Inter interpolationType = Inter.Linear, Warp warpType = Warp.Default, BorderType borderMode = BorderType.Constant, MCvScalar borderValue = default(MCvScalar))
        { Cv2.WarpPerspective(Arr.InA(src), Arr.Out(dst), Arr.InA(mapMatrix), Arr.Cv(dsize), (OpenCvSharp.InterpolationFlags)((int)interpolationType | (int)warpType), (OpenCvSharp.BorderTypes)borderMode, Arr.Cv(borderValue)); Arr.Done(dst); }

        public static PointF[] PerspectiveTransform(PointF[] src, IInputArray mat) => Arr.Sd(Cv2.PerspectiveTransform(Arr.Cv(src), Arr.In(mat)));

        public static Mat EstimateAffine2D(PointF[] from, PointF[] to, IOutputArray inliners = null, RobustEstimationAlgorithm method = RobustEstimationAlgorithm.Ransac, double ransacReprojThreshold = 3, int maxIters = 2000, double confidence = 0.99, int refineIters = 10)
        {
            using (var f = OpenCvSharp.Mat.FromArray(Arr.Cv(from))) using (var t = OpenCvSharp.Mat.FromArray(Arr.Cv(to)))
            {
                var r = Cv2.EstimateAffine2D(f, t, Arr.Out(inliners), (OpenCvSharp.RobustEstimationAlgorithms)method, ransacReprojThreshold, (ulong)maxIters, confidence, (ulong)refineIters);
                Arr.Done(inliners);
                return r == null ? null : new Mat(r);
            }
        }

        public static void FindContours(IInputOutputArray image, IOutputArray contours, IOutputArray hierarchy, RetrType mode, ChainApproxMethod method, Point offset = default(Point))
        {
            Cv2.FindContours(Arr.InA(image), out OpenCvSharp.Point[][] c, out OpenCvSharp.HierarchyIndex[] h, (OpenCvSharp.RetrievalModes)mode, (OpenCvSharp.ContourApproximationModes)method, Arr.Cv(offset));
            ((VectorOfVectorOfPoint)contours).Set(c);
            if (hierarchy != null)
            {
                var hm = Arr.Out(hierarchy);
                var flat = new int[h.Length * 4];
                for (int i = 0; i < h.Length; i++) { flat[i * 4] = h[i].Next; flat[i * 4 + 1] = h[i].Previous; flat[i * 4 + 2] = h[i].Child; flat[i * 4 + 3] = h[i].Parent; }
                if (h.Length > 0) { hm.Create(1, h.Length, OpenCvSharp.MatType.CV_32SC4); Arr.CopyIn(hm, flat); }
                Arr.Done(hierarchy);
            }
        }

        public static System.Drawing.Rectangle BoundingRectangle(IInputArray points) => Arr.Sd(Cv2.BoundingRect(Arr.InA(points)));

        public static void ApplyColorMap(IInputArray src, IOutputArray dst, IInputArray userColorMap)
        { Cv2.ApplyColorMap(Arr.InA(src), Arr.Out(dst), Arr.InA(userColorMap)); Arr.Done(dst); }
        #endregion

        #region optical flow and calibration
        public static void CalcOpticalFlowPyrLK(IInputArray prevImg, IInputArray nextImg, PointF[] prevFeatures, Size winSize, int level, MCvTermCriteria criteria,
            out PointF[] currFeatures, out byte[] status, out float[] trackError, LKFlowFlag flag = LKFlowFlag.Default, double minEigThreshold = 0.0001)
        {
            OpenCvSharp.Point2f[] next = new OpenCvSharp.Point2f[0];
            Cv2.CalcOpticalFlowPyrLK(Arr.InA(prevImg), Arr.InA(nextImg), Arr.Cv(prevFeatures), ref next, out status, out trackError, Arr.Cv(winSize), level, Arr.Cv(criteria), (OpenCvSharp.OpticalFlowFlags)flag, minEigThreshold);
            currFeatures = Arr.Sd(next);
        }

        public static bool FindChessboardCorners(IInputArray image, Size patternSize, IOutputArray corners, CalibCbType flags = CalibCbType.AdaptiveThresh | CalibCbType.NormalizeImage)
        {
            bool found = Cv2.FindChessboardCorners(Arr.InA(image), Arr.Cv(patternSize), out OpenCvSharp.Point2f[] pts, (OpenCvSharp.ChessboardFlags)flags);
            var v = (VectorOfPointF)corners;
            v.Items.Clear();
            if (pts != null) v.Push(Arr.Sd(pts));
            return found;
        }

        public static void DrawChessboardCorners(IInputOutputArray image, Size patternSize, IInputArray corners, bool patternWasFound)
            => Cv2.DrawChessboardCorners(Arr.Out(image), Arr.Cv(patternSize), ((VectorOfPointF)corners).Cv, patternWasFound);

        public static void StereoRectify(IInputArray cameraMatrix1, IInputArray distCoeffs1, IInputArray cameraMatrix2, IInputArray distCoeffs2, Size imageSize,
            IInputArray r, IInputArray t, IOutputArray r1, IOutputArray r2, IOutputArray p1, IOutputArray p2, IOutputArray q,
            StereoRectifyType flags, double alpha, Size newImageSize, ref Rectangle validPixRoi1, ref Rectangle validPixRoi2)
        {
            Cv2.StereoRectify(Arr.InA(cameraMatrix1), Arr.InA(distCoeffs1), Arr.InA(cameraMatrix2), Arr.InA(distCoeffs2), Arr.Cv(imageSize), Arr.InA(r), Arr.InA(t),
                Arr.Out(r1), Arr.Out(r2), Arr.Out(p1), Arr.Out(p2), Arr.Out(q), (OpenCvSharp.StereoRectificationFlags)flags, alpha, Arr.Cv(newImageSize),
                out OpenCvSharp.Rect roi1, out OpenCvSharp.Rect roi2);
            validPixRoi1 = Arr.Sd(roi1);
            validPixRoi2 = Arr.Sd(roi2);
            Arr.Done(r1); Arr.Done(r2); Arr.Done(p1); Arr.Done(p2); Arr.Done(q);
        }

        public static void InitUndistortRectifyMap(IInputArray cameraMatrix, IInputArray distCoeffs, IInputArray r, IInputArray newCameraMatrix, Size size,
            DepthType depthType, int channels, IOutputArray map1, IOutputArray map2)
        {
            Cv2.InitUndistortRectifyMap(Arr.InA(cameraMatrix), Arr.InA(distCoeffs), Arr.InA(r), Arr.InA(newCameraMatrix), Arr.Cv(size), Arr.Type(depthType, channels),
                Arr.Out(map1), Arr.Out(map2));
            Arr.Done(map1); Arr.Done(map2);
        }

        public static void Remap(IInputArray src, IOutputArray dst, IInputArray map1, IInputArray map2, Inter interpolation, BorderType borderMode = BorderType.Constant, MCvScalar borderValue = default(MCvScalar))
        { Cv2.Remap(Arr.InA(src), Arr.Out(dst), Arr.InA(map1), Arr.InA(map2), (OpenCvSharp.InterpolationFlags)interpolation, (OpenCvSharp.BorderTypes)borderMode, Arr.Cv(borderValue)); Arr.Done(dst); }
        #endregion

        #region drawing and display
        public static void Line(IInputOutputArray img, Point pt1, Point pt2, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
            => Cv2.Line(Arr.Out(img), Arr.Cv(pt1), Arr.Cv(pt2), Arr.Cv(color), thickness, (OpenCvSharp.LineTypes)lineType, shift);

        public static void Circle(IInputOutputArray img, Point center, int radius, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
            => Cv2.Circle(Arr.Out(img), Arr.Cv(center), radius, Arr.Cv(color), thickness, (OpenCvSharp.LineTypes)lineType, shift);

        public static void Rectangle(IInputOutputArray img, System.Drawing.Rectangle rect, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
            => Cv2.Rectangle(Arr.Out(img), Arr.Cv(rect), Arr.Cv(color), thickness, (OpenCvSharp.LineTypes)lineType, shift);

        public static void Polylines(IInputOutputArray img, IInputArray pts, bool isClosed, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
            => Cv2.Polylines(Arr.Out(img), Arr.InA(pts), isClosed, Arr.Cv(color), thickness, (OpenCvSharp.LineTypes)lineType, shift);

        public static void PutText(IInputOutputArray img, string text, Point org, FontFace fontFace, double fontScale, MCvScalar color, int thickness = 1, LineType lineType = LineType.EightConnected, bool bottomLeftOrigin = false)
            => Cv2.PutText(Arr.Out(img), text, Arr.Cv(org), (OpenCvSharp.HersheyFonts)fontFace, fontScale, Arr.Cv(color), thickness, (OpenCvSharp.LineTypes)lineType, bottomLeftOrigin);

        public static Size GetTextSize(string text, FontFace fontFace, double fontScale, int thickness, ref int baseLine)
            => Arr.Sd(Cv2.GetTextSize(text, (OpenCvSharp.HersheyFonts)fontFace, fontScale, thickness, out baseLine));

        /// <summary>Shows the image in a Windows Forms window of that name (see HighGuiWindows).</summary>
        public static void Imshow(string name, IInputArray image) => HighGuiWindows.Show(name, BitmapExtension.MatToBitmap(Arr.In(image)));

        public static int WaitKey(int delay = 0) => HighGuiWindows.WaitKey(delay);

        public static void Imdecode(byte[] buf, ImreadModes loadType, Mat dst)
        {
            using (var m = Cv2.ImDecode(buf, (OpenCvSharp.ImreadModes)loadType)) m.CopyTo(dst.M);
        }
        #endregion
    }
}
