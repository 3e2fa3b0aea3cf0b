// Stand-in for Emgu.CV.RotationMatrix2D: the 2x3 affine matrix of a rotation about a centre with a scale
// (cv::getRotationMatrix2D).
using System.Drawing;

namespace Emgu.CV
{
    public class RotationMatrix2D : Mat
    {
        public RotationMatrix2D(PointF center, double angle, double scale)
            : base(OpenCvSharp.Cv2.GetRotationMatrix2D(Arr.Cv(center), angle, scale)) { }
    }
}
