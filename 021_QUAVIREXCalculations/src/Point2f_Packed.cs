using System.Runtime.InteropServices;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// A feature point as QUAVIREX.Vision's findBestCorrespondences writes it: two packed floats
    /// (cv::Point2f).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Point2f_Packed
    {
        public float X;
        public float Y;
    }
}
