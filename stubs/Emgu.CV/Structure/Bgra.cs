// Stand-in for Emgu.CV.Structure.Bgra: a four-channel pixel in blue, green, red, alpha order.
namespace Emgu.CV.Structure
{
    public struct Bgra : IColor
    {
        private MCvScalar _s;
        public Bgra(double blue, double green, double red, double alpha) { _s = new MCvScalar(blue, green, red, alpha); }
        public double Blue { get => _s.V0; set => _s.V0 = value; }
        public double Green { get => _s.V1; set => _s.V1 = value; }
        public double Red { get => _s.V2; set => _s.V2 = value; }
        public double Alpha { get => _s.V3; set => _s.V3 = value; }
        public int Dimension => 4;
        public MCvScalar MCvScalar { get => _s; set => _s = value; }
    }
}
