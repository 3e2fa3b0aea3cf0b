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
        /// <summary>Adds a Mat header over the matrix's values.</summary>
        public void Push<TDepth>(Matrix<TDepth> value) where TDepth : new() => Items.Add(value.Mat);

        internal OpenCvSharp.Mat[] Cv => Items.ConvertAll(m => m.M).ToArray();

        protected override void DisposeObject() { }
    }
}
