// Stand-in for Emgu.CV.Structure.Bgr: a three-channel pixel in blue, green, red order.
using System.Drawing;

namespace Emgu.CV.Structure
{
    public struct Bgr : IColor
    {
        private MCvScalar _s;
        public Bgr(double blue, double green, double red) { _s = new MCvScalar(blue, green, red); }
        public Bgr(Color c) : this(c.B, c.G, c.R) { }
        public double Blue { get => _s.V0; set => _s.V0 = value; }
        public double Green { get => _s.V1; set => _s.V1 = value; }
        public double Red { get => _s.V2; set => _s.V2 = value; }
        public int Dimension => 3;
        public MCvScalar MCvScalar { get => _s; set => _s = value; }
    }
}
