// Stand-in for Emgu.CV.Structure.Gray: a one-channel pixel.
namespace Emgu.CV.Structure
{
    public struct Gray : IColor
    {
        private MCvScalar _s;
        public Gray(double intensity) { _s = new MCvScalar(intensity); }
        public double Intensity { get => _s.V0; set => _s.V0 = value; }
        public int Dimension => 1;
        public MCvScalar MCvScalar { get => _s; set => _s = value; }
    }
}
