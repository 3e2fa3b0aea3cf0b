// Stand-in for Emgu.CV.Structure.CircleF: a circle (centre and radius) that Image.Draw draws with cv::circle.
using System.Drawing;

namespace Emgu.CV.Structure
{
    public struct CircleF
    {
        public PointF Center;
        public float Radius;

        public CircleF(PointF center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }
}
