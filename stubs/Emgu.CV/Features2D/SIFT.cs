// Stand-in for Emgu.CV.Features2D.SIFT: SIFT key points and descriptors (OpenCvSharp SIFT).
namespace Emgu.CV.Features2D
{
    public class SIFT : Feature2D
    {
        public SIFT(int nFeatures = 0, int nOctaveLayers = 3, double contrastThreshold = 0.04, double edgeThreshold = 10, double sigma = 1.6)
        {
            F = OpenCvSharp.Features2D.SIFT.Create(nFeatures, nOctaveLayers, contrastThreshold, edgeThreshold, sigma);
        }
    }
}
