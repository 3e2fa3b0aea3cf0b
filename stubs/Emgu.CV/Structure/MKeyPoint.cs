// Stand-in for Emgu.CV.Structure.MKeyPoint: one detected key point (cv::KeyPoint).
using System.Drawing;

namespace Emgu.CV.Structure
{
    public struct MKeyPoint
    {
        public PointF Point;
        public float Size;
        public float Angle;
        public float Response;
        public int Octave;
        public int ClassId;
        internal OpenCvSharp.KeyPoint Cv => new OpenCvSharp.KeyPoint(Point.X, Point.Y, Size, Angle, Response, Octave, ClassId);
        internal static MKeyPoint Of(OpenCvSharp.KeyPoint k) => new MKeyPoint { Point = new PointF(k.Pt.X, k.Pt.Y), Size = k.Size, Angle = k.Angle, Response = k.Response, Octave = k.Octave, ClassId = k.ClassId };
    }
}
