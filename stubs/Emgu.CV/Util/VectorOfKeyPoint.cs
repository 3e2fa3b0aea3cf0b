// Stand-in for Emgu.CV.Util.VectorOfKeyPoint: a std::vector<cv::KeyPoint>, kept as a managed list.
using System.Collections.Generic;
using Emgu.CV.Structure;
using Emgu.Util;

namespace Emgu.CV.Util
{
    public class VectorOfKeyPoint : UnmanagedObject, IInputOutputArray
    {
        internal readonly List<MKeyPoint> Items = new List<MKeyPoint>();

        public VectorOfKeyPoint() { }
        public VectorOfKeyPoint(MKeyPoint[] values) { Items.AddRange(values); }

        public int Size => Items.Count;
        public MKeyPoint this[int index] => Items[index];

        internal OpenCvSharp.KeyPoint[] Cv => Items.ConvertAll(k => k.Cv).ToArray();

        internal void Set(OpenCvSharp.KeyPoint[] kps)
        {
            Items.Clear();
            foreach (var k in kps) Items.Add(MKeyPoint.Of(k));
        }

        protected override void DisposeObject() { }
    }
}
