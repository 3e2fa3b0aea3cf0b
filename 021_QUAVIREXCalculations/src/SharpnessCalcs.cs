/*
 * Scores image sharpness as the density of Canny edge pixels in an optional region, where an empty
 * rectangle means the whole image. Color images are converted to gray and then scored by the gray
 * overload.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System;
using System.Drawing;

namespace QUAVIREX.Calculations
{
    public static class SharpnessCalcs
    {
        public static float ImageSharpness(Image<Bgr, byte> img)
        {
            return ImageSharpness(img, Rectangle.Empty);
        }

        public static float ImageSharpness(Image<Bgr, byte> img, Rectangle roi)
        {
            Image<Gray, byte> imgGray = new Image<Gray, byte>(img.Rows, img.Cols);
            CvInvoke.CvtColor(img, imgGray, ColorConversion.Bgr2Gray);

            float retVal = ImageSharpness(imgGray, roi);

            imgGray.Dispose();

            return retVal;
        }

        public static float ImageSharpness(Image<Gray, byte> img)
        {
            return ImageSharpness(img, Rectangle.Empty);
        }

        public static float ImageSharpness(Image<Gray, byte> img, Rectangle roi)
        {
            // Copying the region into its own image lets the ROI be cleared straight away, so the
            // input ends with no ROI whatever it had before.
            img.ROI = roi;
            Image<Gray, byte> imgROI = img.Copy();
            img.ROI = Rectangle.Empty;

            Image<Gray, byte> med = new Image<Gray, byte>(imgROI.Rows, imgROI.Cols);
            CvInvoke.GaussianBlur(imgROI, med, new Size(3, 3), 1);

            MCvScalar tMean;
            tMean = new MCvScalar();
            MCvScalar s;
            s = new MCvScalar();
            CvInvoke.MeanStdDev(med, ref tMean, ref s);
            double otsu = tMean.V0;

            // The Canny thresholds sit 30% below and 30% above the mean of the blurred region,
            // clamped to 0 to 255. A mean of 100 gives 70 and 130, while a mean of 220 gives 154
            // and 255.
            int lowerTresh = (int)Math.Max(0, (0.7) * otsu);
            int upperTresh = (int)Math.Min(255, (1.3) * otsu);

            Image<Gray, byte> med2 = new Image<Gray, byte>(med.Rows, med.Cols);
            CvInvoke.Canny(med, med2, lowerTresh, upperTresh);
            med.Dispose();

            // The score counts edge pixels per thousand pixels, so 3072 edge pixels in a 640 by
            // 480 region (307200 pixels) score 10.
            float blurredSharpnessIndicator = (float)(med2.CountNonzero()[0] * 1000d) / (med2.Cols * med2.Rows);

            med2.Dispose();
            imgROI.Dispose();

            return blurredSharpnessIndicator;
        }
    }
}
