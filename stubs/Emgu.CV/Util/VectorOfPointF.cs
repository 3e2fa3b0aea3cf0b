// Stand-in for Emgu.CV.Util.VectorOfPointF: a std::vector<cv::Point2f>, kept as a managed list and handed to
// OpenCV as an N x 1 two-channel float Mat.
using System.Collections.Generic;
using System.Drawing;
using Emgu.Util;

namespace Emgu.CV.Util
{
    public class VectorOfPointF : UnmanagedObject, IInputOutputArray
    {
        internal readonly List<PointF> Items = new List<PointF>();
        private OpenCvSharp.Mat _out;

        public VectorOfPointF() { }
        public VectorOfPointF(PointF[] values) { Items.AddRange(values); }

        public int Size => Items.Count;
        public PointF this[int index] => Items[index];
        public void Push(PointF[] values) => Items.AddRange(values);
        public PointF[] ToArray() => Items.ToArray();

        internal OpenCvSharp.Point2f[] Cv => Items.ConvertAll(Arr.Cv).ToArray();

        internal override OpenCvSharp.Mat CvIn() => OpenCvSharp.Mat.FromArray(Cv);
        internal override OpenCvSharp.Mat CvOut() { _out = new OpenCvSharp.Mat(); return _out; }
        internal override void CvDone() { Set(_out); _out.Dispose(); }

        internal void Set(OpenCvSharp.Mat m)
        {
            Items.Clear();
            if (m.Empty()) return;
            var a = new float[m.Total() * 2];
            Arr.CopyOut(m.Reshape(2, (int)m.Total()), a);
            for (int i = 0; i < a.Length; i += 2) Items.Add(new PointF(a[i], a[i + 1]));
        }

        protected override void DisposeObject() { }
    }
}
