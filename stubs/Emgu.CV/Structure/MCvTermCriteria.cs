// Stand-in for Emgu.CV.Structure.MCvTermCriteria: OpenCV's termination criteria (cv::TermCriteria).
using Emgu.CV.CvEnum;

namespace Emgu.CV.Structure
{
    public struct MCvTermCriteria
    {
        public TermCritType Type;
        public int MaxIter;
        public double Epsilon;
        public MCvTermCriteria(int maxIteration, double eps) { Type = TermCritType.Iter | TermCritType.Eps; MaxIter = maxIteration; Epsilon = eps; }
    }
}
