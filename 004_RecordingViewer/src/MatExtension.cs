using System;
using Emgu.CV;

namespace RecordingViewer
{
    public static class MatExtension
    {
        //---------------------
        // Reads one element of a single-channel Mat (e.g. a homography's translation) as a double.
        public static double GetValue(this Mat mat, int row, int col)
        {
            return Convert.ToDouble(mat.GetData().GetValue(row, col));
        }
    }
}
