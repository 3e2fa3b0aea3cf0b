/*
 * Measures per-region image displacement in a recording and turns it into sampled signals.
 * ComputeDisplacement opens the file and reads frame 0 once. For each ROI it finds feature points
 * in that region and re-expresses them in a larger surrounding window. It then hands the open
 * file, the features and the enlarged image to DispCalcs.PerformCalcs and collects x and y from
 * GetData. Each axis goes through ResampleData with the frame and sample rates and is negated,
 * giving one OpticalTriax per ROI.
 */
using System.Runtime.InteropServices;
using System.Drawing;
using Emgu.CV.Structure;
using ImageAccess;
using Emgu.CV;

using QUAVIREX.Shared.Controls;
using Emgu.CV.CvEnum;
using Emgu.CV.Cuda;

namespace RecordingViewer.ModalRevised
{
    public partial class ModalCalcDisplacement
    {
        [DllImport("CalculationsOptimized.dll", EntryPoint = "Resample", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe bool Resample(int inRate, int outRate, float* pIn, int samplesIn, float* pOut);

        /// <summary>
        /// Returns a new array and leaves input untouched; ComputeDisplacement uses scale -1 to
        /// flip the sign of both displacement axes.
        /// </summary>
        private double[] ScaleArray(double[] input, double scale)
        {
            double[] rval = new double[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                rval[i] = input[i] * scale;
            }
            return rval;
        }

        public List<OpticalTriax> ComputeDisplacement(string filename, List<Roi> listROIs, double distance, double focalLength, double sampleRate, double frameRate)
        {
            DispCalcs dc = new DispCalcs();
            PointF[] featurePoints;

            ImageFileAccess imageAccess = new ImageFileAccess();

            // An empty ROI list returns null before the file is opened, so nothing needs closing
            // on this path.
            if (listROIs.Count == 0) { return null; }
            int numFiducials = 10;
            int maxIterations = 200;
            double epsilon = 1e-6;
            int searchArea = 15;
            int correlationArea = 4;
            double pixelSize = 5.86;


            enFeatureType featureType = enFeatureType.BestSingleCorner;


            double[] x;
            double[] y;
            float[] z;

            List<OpticalTriax> rvalList = new List<OpticalTriax>();

            RecordingProperties prop;
            imageAccess.OpenImageFile(filename, out prop);

            DateTime timeStamp = new DateTime();
            Bitmap firstFrame;
            // Only frame 0 is read here; the feature search for every ROI works on this single
            // frame.
            imageAccess.ReadImage(0, prop, true, out timeStamp, out firstFrame, true);

            foreach (Roi roi in listROIs)
            {
                Rectangle rectangle = Rectangle.Round(roi.ImageRectangle);
                Point location = rectangle.Location;
                Size size = rectangle.Size;

                // Setting ROI on the Emgu image limits Copy to that rectangle. imageRoi therefore
                // holds just the region's pixels, and feature coordinates come back relative to
                // its top-left corner.
                var img = firstFrame.ToImage<Gray, byte>();
                img.ROI = rectangle;
                var imageRoi = img.Copy();

                featurePoints = DispCalcs.FindFeatures(featureType, imageRoi, numFiducials);

                // If any ROI yields no features, the whole call closes the file and returns null,
                // and results already built for earlier ROIs are dropped.
                if (featurePoints == null)
                {
                    imageAccess.CloseImageFile();
                    return null;
                }


                DispCalcs.ExpandROI(size, location, firstFrame.Size, out Size expandedSize, out Point expandedLocation);

                img.ROI = new Rectangle(expandedLocation, expandedSize);
                var bigImage = img.Copy();

                // Moves features from region coordinates to expanded-window coordinates. For a ROI
                // at (100,50) and an expanded location of (85,35), both offsets are 15, so a
                // feature at (3,4) becomes (18,19).
                int xOffset = location.X - expandedLocation.X;
                int yOffset = location.Y - expandedLocation.Y;

                for (int i = 0; i < featurePoints.Length; i++)
                {
                    featurePoints[i] = new PointF(featurePoints[i].X + xOffset, featurePoints[i].Y + yOffset);
                }

                bool fix_tilt = false;
                bool fix_drift = false;
                bool getAvgImage = true;
                bool getStabileImage = false;

                dc.PerformCalcs(imageAccess, prop, featureType, getAvgImage, getStabileImage, maxIterations,
                                epsilon, searchArea, correlationArea, numFiducials, expandedLocation,
                                expandedSize, featurePoints, bigImage, distance, focalLength, pixelSize,
                                fix_tilt, fix_drift, false);

                dc.GetData(out x, out y, out double maxDisp, out double rms_disp, out int[] roiIndices, out Image<Rgb, byte>[] listAvgImages);

                float fFrameRate = (float)frameRate;
                float fSampleRate = (float)sampleRate;


                // z is a float scratch buffer reused for both axes because ResampleData takes
                // floats. The doubles from GetData are narrowed before resampling and widened
                // again afterwards.
                z = Array.ConvertAll(x, element => (float)element).ToArray();
                x = Array.ConvertAll(ResampleData(fFrameRate, fSampleRate, z), element => (double)element).ToArray();
                x = ScaleArray(x, -1);

                z = Array.ConvertAll(y, element => (float)element).ToArray();
                y = Array.ConvertAll(ResampleData(fFrameRate, fSampleRate, z), element => (double)element).ToArray();
                y = ScaleArray(y, -1);

                // The y series is passed as both the second and the third argument.
                OpticalTriax w = new OpticalTriax(x, y, y);

                rvalList.Add(w);
            }
            imageAccess.CloseImageFile();
            return rvalList;
        }

    }
}
