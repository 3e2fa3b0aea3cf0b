// Stand-in for Emgu.CV.IColor: a pixel colour type; its channel count and its values as an OpenCV scalar.
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public interface IColor
    {
        int Dimension { get; }
        MCvScalar MCvScalar { get; set; }
    }
}
