// Stand-in for Emgu.CV.Features2D.GFTTDetector: good-features-to-track corners (OpenCvSharp GFTTDetector).
namespace Emgu.CV.Features2D
{
    public class GFTTDetector : Feature2D
    {
        public GFTTDetector(int maxCorners = 1000, double qualityLevel = 0.01, double minDistance = 1, int blockSize = 3, bool useHarrisDetector = false, double k = 0.04)
        {
            F = OpenCvSharp.GFTTDetector.Create(maxCorners, qualityLevel, minDistance, blockSize, useHarrisDetector, k);
        }
    }
}
