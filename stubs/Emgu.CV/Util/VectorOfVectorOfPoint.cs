// Stand-in for Emgu.CV.Util.VectorOfVectorOfPoint: a list of point lists (contours), filled by FindContours.
using System.Collections.Generic;
using Emgu.Util;

namespace Emgu.CV.Util
{
    public class VectorOfVectorOfPoint : UnmanagedObject, IInputOutputArray, IOutputArrayOfArrays, IInputArrayOfArrays
    {
        internal readonly List<VectorOfPoint> Items = new List<VectorOfPoint>();

        public VectorOfVectorOfPoint() { }

        public int Size => Items.Count;
        public VectorOfPoint this[int index] => Items[index];

        internal OpenCvSharp.Point[][] Cv => Items.ConvertAll(v => v.Cv).ToArray();

        internal void Set(OpenCvSharp.Point[][] contours)
        {
            Items.Clear();
            foreach (var c in contours) Items.Add(new VectorOfPoint(System.Array.ConvertAll(c, Arr.Sd)));
        }

        protected override void DisposeObject() { }
    }
}
