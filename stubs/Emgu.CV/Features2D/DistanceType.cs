// Stand-in for Emgu.CV.Features2D.DistanceType: the descriptor distance norm (cv::NormTypes numbers).
namespace Emgu.CV.Features2D
{
    public enum DistanceType { Inf = 1, L1 = 2, L2 = 4, L2Sqr = 5, Hamming = 6, Hamming2 = 7 }
}
