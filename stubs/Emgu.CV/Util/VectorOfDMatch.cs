// Stand-in for Emgu.CV.Util.VectorOfDMatch: a std::vector<cv::DMatch>, kept as a managed list.
using System.Collections.Generic;
using Emgu.CV.Structure;
using Emgu.Util;

namespace Emgu.CV.Util
{
    public class VectorOfDMatch : UnmanagedObject, IInputOutputArray
    {
        internal readonly List<MDMatch> Items = new List<MDMatch>();

        public VectorOfDMatch() { }
        internal VectorOfDMatch(MDMatch[] values) { Items.AddRange(values); }

        public int Size => Items.Count;
        public MDMatch this[int index] => Items[index];
        public void Push(MDMatch[] values) => Items.AddRange(values);

        internal OpenCvSharp.DMatch[] Cv => Items.ConvertAll(d => d.Cv).ToArray();

        protected override void DisposeObject() { }
    }
}
