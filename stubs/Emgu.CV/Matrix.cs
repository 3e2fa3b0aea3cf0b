// Stand-in for Emgu.CV.Matrix<TDepth>: a matrix whose values live in a managed TDepth[rows, cols * channels]
// array (Data), with an OpenCvSharp Mat over that pinned array, so that Data and OpenCV calls see the same values.
using System;
using Emgu.CV.CvEnum;
using Emgu.Util;

namespace Emgu.CV
{
    public class Matrix<TDepth> : UnmanagedObject, IInputOutputArray where TDepth : new()
    {
        private TDepth[,] _array;
        private OpenCvSharp.Mat _m;
        private OpenCvSharp.Mat _out;
        private readonly int _channels;
        private IntPtr _data;

        public Matrix(int rows, int cols, int channels = 1)
        {
            _channels = channels;
            Alloc(rows, cols);
        }

        private void Alloc(int rows, int cols)
        {
            _m?.Dispose();
            _array = new TDepth[rows, cols * _channels];
            _m = OpenCvSharp.Mat.FromPixelData(rows, cols, Arr.Type(Arr.DepthOf(typeof(TDepth)), _channels), _array);
            _data = _m.Data;
        }

        public TDepth[,] Data => _array;
        public int Rows => _m.Rows;
        public int Cols => _m.Cols;
        public Mat Mat => new Mat(new OpenCvSharp.Mat(_m, new OpenCvSharp.Rect(0, 0, _m.Cols, _m.Rows)));

        public override IntPtr Ptr => _m.CvPtr;
        internal override OpenCvSharp.Mat CvIn() => _m;
        internal override OpenCvSharp.Mat CvOut() { _out = _m; return _m; }

        /// <summary>When OpenCV reallocated the output, the matrix takes the result over.</summary>
        internal override void CvDone()
        {
            if (_out == null) return;
            _out = null;
            if (_m.Data != _data || _m.Channels() != _channels)
            {
                var res = _m;
                _m = null;
                if (res.Channels() != _channels) throw new InvalidOperationException("channel count changed");
                Alloc(res.Rows, res.Cols);
                res.ConvertTo(_m, _m.Type());
                res.Dispose();
            }
        }

        protected override void DisposeObject() => _m?.Dispose();
    }
}
