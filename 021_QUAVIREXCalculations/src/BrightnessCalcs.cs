/*
 * Measures the average brightness of an 8-bit image, optionally within a rectangle, as a
 * percentage of full scale. Color images are first converted to gray, and the gray overload does
 * all of the measuring.
 */
using System;
using System.Drawing;

using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

namespace QUAVIREX.Calculations
{
    public static class BrightnessCalcs
    {   
        public static float ImageMeanIntensity( Image<Bgr, Byte> img )
        {
            // Rectangle.Empty as the ROI means the whole image is measured.
            return ImageMeanIntensity( img, Rectangle.Empty );
        }
        
        /// <summary>
        /// The three-channel BGR input is converted to gray before
        /// measuring.
        /// </summary>
        public static float ImageMeanIntensity( Image<Bgr, Byte> img, Rectangle roi )
        {
            Image<Gray, Byte> tmpImg = new Image<Gray, byte>(img.Cols, img.Rows);
            CvInvoke.CvtColor(img, tmpImg, ColorConversion.Bgr2Gray);
            
            var found = ImageMeanIntensity(tmpImg, roi);
            
            tmpImg.Dispose();
            
            return found;
        }
        
        public static float ImageMeanIntensity( Image<Gray, Byte> img )
        {
            return ImageMeanIntensity( img, Rectangle.Empty );
        }
        
        public static float ImageMeanIntensity( Image<Gray, Byte> img, Rectangle roi )
        {
            // The requested ROI is set, copied out and then cleared, so img ends with no ROI
            // whatever it had before. The same image must not be used from another thread during
            // the call.
            img.ROI = roi;       
            Image<Gray, Byte> tmpImg = img.Copy();
            img.ROI = Rectangle.Empty;
            
            int[] minLoc = new int[2]; 
            int[] maxLoc = new int[2]; 

            double minVal, maxVal; 
            CvInvoke.MinMaxIdx( tmpImg, out minVal, out maxVal, minLoc, maxLoc );
            
            // measure the frame
            MCvScalar mean = new MCvScalar(); 
            MCvScalar sdv = new MCvScalar(); 
            CvInvoke.MeanStdDev( tmpImg, ref mean, ref sdv );
            
            var val = mean.V0;
            
            // Maps a mean in 0..255 onto 0..100; for example, a mean of 127.5 gives 50.
            var valF = ( 100.0 * val ) / 255.0;
            
            tmpImg.Dispose();

            return (float)valF;
        }
    }
}
