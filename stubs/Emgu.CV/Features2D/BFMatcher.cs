// Stand-in for Emgu.CV.Features2D.BFMatcher: brute-force descriptor matching (OpenCvSharp BFMatcher).
namespace Emgu.CV.Features2D
{
    public class BFMatcher : DescriptorMatcher
    {
        public BFMatcher(DistanceType distanceType, bool crossCheck = false)
        {
            D = new OpenCvSharp.BFMatcher((OpenCvSharp.NormTypes)distanceType, crossCheck);
        }
    }
}
