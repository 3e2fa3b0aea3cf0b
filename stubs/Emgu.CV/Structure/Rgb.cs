// Stand-in for Emgu.CV.Structure.Rgb: a three-channel pixel in red, green, blue order.
namespace Emgu.CV.Structure
{
    public struct Rgb : IColor
    {
        private MCvScalar _s;
        public Rgb(double red, double green, double blue) { _s = new MCvScalar(red, green, blue); }
        public Rgb(System.Drawing.Color c) : this(c.R, c.G, c.B) { }
        public double Red { get => _s.V0; set => _s.V0 = value; }
        public double Green { get => _s.V1; set => _s.V1 = value; }
        public double Blue { get => _s.V2; set => _s.V2 = value; }
        public int Dimension => 3;
        public MCvScalar MCvScalar { get => _s; set => _s = value; }
    }
}
