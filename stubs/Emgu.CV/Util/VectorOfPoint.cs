// Stand-in for Emgu.CV.Util.VectorOfPoint: a std::vector<cv::Point>, kept as a managed list and handed to OpenCV
// as an N x 1 two-channel int Mat.
using System.Collections.Generic;
using System.Drawing;
using Emgu.Util;

namespace Emgu.CV.Util
{
    public class VectorOfPoint : UnmanagedObject, IInputOutputArray
    {
        internal readonly List<Point> Items = new List<Point>();
        private OpenCvSharp.Mat _out;

        public VectorOfPoint() { }
        public VectorOfPoint(Point[] values) { Items.AddRange(values); }

        public int Size => Items.Count;
        public Point this[int index] => Items[index];

        internal OpenCvSharp.Point[] Cv => Items.ConvertAll(Arr.Cv).ToArray();

        internal override OpenCvSharp.Mat CvIn() => OpenCvSharp.Mat.FromArray(Cv);
        internal override OpenCvSharp.Mat CvOut() { _out = new OpenCvSharp.Mat(); return _out; }
        internal override void CvDone()
        {
            Items.Clear();
            if (_out.Empty()) return;
            using (var m = _out.Reshape(2, (int)_out.Total()))
            {
                var a = new int[_out.Total() * 2];
                Arr.CopyOut(m, a);
                for (int i = 0; i < a.Length; i += 2) Items.Add(new Point(a[i], a[i + 1]));
            }
            _out.Dispose();
        }

        protected override void DisposeObject() { }
    }
}
