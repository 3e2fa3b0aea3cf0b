// Stand-in for Emgu.CV.Util.VectorOfMat: a list of Mats (the planes of Split and Merge).
using System.Collections.Generic;
using Emgu.Util;

namespace Emgu.CV.Util
{
    public class VectorOfMat : UnmanagedObject, IInputOutputArray, IInputArrayOfArrays, IOutputArrayOfArrays
    {
        internal readonly List<Mat> Items = new List<Mat>();

        public VectorOfMat() { }
        public VectorOfMat(params Mat[] values) { Items.AddRange(values); }

        public int Size => Items.Count;
        public Mat this[int index] => Items[index];
        public void Push(Mat value) => Items.Add(value);
        public void Push(Mat[] values) => Items.AddRange(values);
        public void Clear() => Items.Clear();

        internal OpenCvSharp.Mat[] Cv => Items.ConvertAll(m => m.M).ToArray();

        protected override void DisposeObject() { }
    }
}
