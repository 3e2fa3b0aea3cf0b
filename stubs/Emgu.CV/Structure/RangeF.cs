// Stand-in for Emgu.CV.Structure.RangeF: a float range [Min, Max] (a histogram's value range).
namespace Emgu.CV.Structure
{
    public struct RangeF
    {
        public float Min, Max;
        public RangeF(float min, float max) { Min = min; Max = max; }
    }
}
