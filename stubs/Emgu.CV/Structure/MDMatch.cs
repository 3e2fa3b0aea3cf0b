// Stand-in for Emgu.CV.Structure.MDMatch: one descriptor match (cv::DMatch).
namespace Emgu.CV.Structure
{
    public struct MDMatch
    {
        public int QueryIdx;
        public int TrainIdx;
        public int ImgIdx;
        public float Distance;
        internal OpenCvSharp.DMatch Cv => new OpenCvSharp.DMatch(QueryIdx, TrainIdx, ImgIdx, Distance);
        internal static MDMatch Of(OpenCvSharp.DMatch d) => new MDMatch { QueryIdx = d.QueryIdx, TrainIdx = d.TrainIdx, ImgIdx = d.ImgIdx, Distance = d.Distance };
    }
}
