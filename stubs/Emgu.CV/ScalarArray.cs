// Stand-in for Emgu.CV.ScalarArray: a scalar passed where OpenCV takes an array (cv::Scalar as InputArray).
using Emgu.CV.Structure;
using Emgu.Util;

namespace Emgu.CV
{
    public class ScalarArray : UnmanagedObject, IInputArray
    {
        private readonly OpenCvSharp.Scalar _s;
        public ScalarArray(double value) { _s = new OpenCvSharp.Scalar(value); }
        internal override OpenCvSharp.InputArray CvInArr() => OpenCvSharp.InputArray.Create(_s);
        internal override OpenCvSharp.Mat CvIn() => OpenCvSharp.Mat.FromArray(new[] { _s.Val0, _s.Val1, _s.Val2, _s.Val3 });
        protected override void DisposeObject() { }
    }
}
