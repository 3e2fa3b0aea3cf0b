// Stand-in for Emgu.CV.DenseHistogram: a one-dimensional histogram of grey images (OpenCvSharp Cv2.CalcHist).
using System;
using System.Drawing;
using Emgu.CV.Structure;
using Emgu.Util;

namespace Emgu.CV
{
    public class DenseHistogram : UnmanagedObject
    {
        private readonly int _bins;
        private readonly RangeF _range;
        private readonly OpenCvSharp.Mat _hist = new OpenCvSharp.Mat();

        public DenseHistogram(int binSize, RangeF range) { _bins = binSize; _range = range; }

        /// <summary>Counts the pixels of the images (the upper range bound is exclusive, as in OpenCV).</summary>
        public void Calculate<TDepth>(Image<Gray, TDepth>[] imgs, bool accumulate, Image<Gray, byte> mask) where TDepth : new()
        {
            var mats = Array.ConvertAll(imgs, i => i.CvIn());
            OpenCvSharp.Cv2.CalcHist(mats, new[] { 0 }, mask?.CvIn(), _hist, 1, new[] { _bins }, new[] { new OpenCvSharp.Rangef(_range.Min, _range.Max) }, true, accumulate);
        }

        public float[] GetBinValues()
        {
            var r = new float[_bins];
            if (!_hist.Empty()) Arr.CopyOut(_hist, r);
            return r;
        }

        public void MinMax(out double[] minValues, out double[] maxValues, out Point[] minLocations, out Point[] maxLocations)
        {
            OpenCvSharp.Cv2.MinMaxLoc(_hist, out double mn, out double mx, out OpenCvSharp.Point pmn, out OpenCvSharp.Point pmx);
            minValues = new[] { mn }; maxValues = new[] { mx };
            minLocations = new[] { Arr.Sd(pmn) }; maxLocations = new[] { Arr.Sd(pmx) };
        }

        protected override void DisposeObject() => _hist.Dispose();
    }
}
