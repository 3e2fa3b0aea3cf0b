// Stand-in for Emgu.CV.Structure.MCvScalar: OpenCV's four-value scalar (cv::Scalar).
namespace Emgu.CV.Structure
{
    public struct MCvScalar
    {
        public double V0, V1, V2, V3;
        public MCvScalar(double v0, double v1 = 0, double v2 = 0, double v3 = 0) { V0 = v0; V1 = v1; V2 = v2; V3 = v3; }
        internal double[] ToArray() => new[] { V0, V1, V2, V3 };
    }
}
