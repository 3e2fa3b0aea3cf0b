// Stand-in for Emgu.CV.Features2D.FastFeatureDetector: FAST corners (OpenCvSharp FastFeatureDetector with the
// neighbourhood type set).
namespace Emgu.CV.Features2D
{
    public class FastFeatureDetector : Feature2D
    {
        public enum DetectorType { Type5_8 = 0, Type7_12 = 1, Type9_16 = 2 }

        public FastFeatureDetector(int threshold = 10, bool nonmaxSupression = true, DetectorType type = DetectorType.Type9_16)
        {
            var f = OpenCvSharp.FastFeatureDetector.Create(threshold, nonmaxSupression);
            f.Type = (int)type;
            F = f;
        }
    }
}
