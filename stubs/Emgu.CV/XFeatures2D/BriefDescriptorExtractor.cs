// Stand-in for Emgu.CV.XFeatures2D.BriefDescriptorExtractor: BRIEF binary descriptors (OpenCvSharp
// XFeatures2D.BriefDescriptorExtractor).
using Emgu.CV.Features2D;

namespace Emgu.CV.XFeatures2D
{
    public class BriefDescriptorExtractor : Feature2D
    {
        public BriefDescriptorExtractor(int descriptorSize = 32)
        {
            F = OpenCvSharp.XFeatures2D.BriefDescriptorExtractor.Create(descriptorSize);
        }
    }
}
