// Stand-in for Emgu.CV.Features2D.ORB: ORB key points and binary descriptors (OpenCvSharp ORB).
namespace Emgu.CV.Features2D
{
    public class ORB : Feature2D
    {
        public enum ScoreType { Harris = 0, Fast = 1 }

        public ORB(int numberOfFeatures = 500, float scaleFactor = 1.2f, int nLevels = 8, int edgeThreshold = 31, int firstLevel = 0, int WTK_A = 2, ScoreType scoreType = ScoreType.Harris, int patchSize = 31, int fastThreshold = 20)
        {
            F = OpenCvSharp.ORB.Create(numberOfFeatures, scaleFactor, nLevels, edgeThreshold, firstLevel, WTK_A, (OpenCvSharp.ORBScoreType)scoreType, patchSize, fastThreshold);
        }
    }
}
