/*
 * Finds a checkerboard in an image by searching a half-size copy, then doubles the corner
 * positions back to full scale and draws them onto the input image itself. BoardProperties is a
 * plain holder for column count, row count, square size and pattern type, with no checks on the
 * values; nothing in this file reads it, and LocateChessboardCorners takes only a Size for the
 * board.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using System.Drawing;
using System.Linq;

namespace StereoCalibrator.CalibrationCalcs
{
    public enum CalibrationPattern
    {
        Checkerboard,
        Other
    }

    public class BoardProperties
    {
        int _columns;
        int _rows;
        double _squareSizeMm;
        CalibrationPattern _pattern;

        public BoardProperties()
        {
        }

        /// <summary>
        /// Values are stored exactly as given, so zero or negative sizes are accepted here.
        /// </summary>
        public BoardProperties(int columns, int rows, double squareSizeMm, CalibrationPattern pattern)
        {
            Columns = columns;
            Rows = rows;
            SquareSizeMm = squareSizeMm;
            Pattern = pattern;
        }

        public int Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }
        public int Rows
        {
            get { return _rows; }
            set { _rows = value; }
        }
        public double SquareSizeMm
        {
            get { return _squareSizeMm; }
            set { _squareSizeMm = value; }
        }
        public CalibrationPattern Pattern
        {
            get { return _pattern; }
            set { _pattern = value;  }
        }
    }
    internal class CalibrationCalcs
    {
        /// <summary>
        /// Returns corners.Size as the count together with the same Mat that was passed in: on
        /// success that Mat has been converted and annotated in place, and otherwise it comes back
        /// untouched.
        /// </summary>
        public static (int numPointsFound, Mat imgMat) LocateChessboardCorners(Mat image, Size chessboardSize)
        {
            var corners = new VectorOfPointF();
            var imgPoints = new VectorOfPointF();
            // for image do FindChessboardCorners at half scale
            bool found;

            Mat bitmapHalf = new Mat();
            // Integer division drops odd pixels, so a 1281 x 961 image is searched at 640 x 480,
            // which is why the points are later scaled by exactly 2.
            CvInvoke.Resize(image, bitmapHalf, new Size(image.Width / 2, image.Height / 2), 0, 0, Inter.Linear);
            found = CvInvoke.FindChessboardCorners(bitmapHalf, chessboardSize, corners, CalibCbType.AdaptiveThresh | CalibCbType.NormalizeImage);
            if (found)
            {
                var pointsF = corners.ToArray();

                // Scale the points back to the original image size by multiplying by 2
                for (int i = 0; i < corners.Size; i++)
                {
                    // A corner found at (100.5, 40.25) in the half image becomes (201, 80.5) in
                    // the original.
                    pointsF[i].X *= 2;
                    pointsF[i].Y *= 2;
                }

                // Store the scaled-up points for drawing
                imgPoints.Push(pointsF);

                // Gray2Bgr expects a one-channel input and overwrites the caller's Mat with three
                // channels, so the drawn corners can show in colour.
                CvInvoke.CvtColor(image, image, ColorConversion.Gray2Bgr);
                CvInvoke.DrawChessboardCorners(image, chessboardSize, imgPoints, found);
            }
            return (corners.Size, image);
        }

    }
}
