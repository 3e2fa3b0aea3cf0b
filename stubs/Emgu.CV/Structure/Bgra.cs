// Stand-in for Emgu.CV.Structure.Bgra: a four-channel pixel in blue, green, red, alpha order.
namespace Emgu.CV.Structure
{
    public struct Bgra : IColor
    {
        private MCvScalar _s;
        public int Dimension => 4;
        public MCvScalar MCvScalar { get => _s; set => _s = value; }
    }
}
