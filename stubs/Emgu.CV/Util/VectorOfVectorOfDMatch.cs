// Stand-in for Emgu.CV.Util.VectorOfVectorOfDMatch: the k best matches of each query descriptor (KnnMatch's result).
using System.Collections.Generic;
using Emgu.CV.Structure;
using Emgu.Util;

namespace Emgu.CV.Util
{
    public class VectorOfVectorOfDMatch : UnmanagedObject, IInputOutputArray
    {
        internal readonly List<VectorOfDMatch> Items = new List<VectorOfDMatch>();

        public VectorOfVectorOfDMatch() { }

        public int Size => Items.Count;
        public VectorOfDMatch this[int index] => Items[index];
        public void Push(VectorOfDMatch value) => Items.Add(value);

        internal OpenCvSharp.DMatch[][] Cv => Items.ConvertAll(v => v.Cv).ToArray();

        internal void Set(OpenCvSharp.DMatch[][] matches)
        {
            Items.Clear();
            foreach (var m in matches) Items.Add(new VectorOfDMatch(System.Array.ConvertAll(m, MDMatch.Of)));
        }

        protected override void DisposeObject() { }
    }
}
