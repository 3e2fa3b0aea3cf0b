// Stand-in for Emgu.CV.Mat: OpenCV's matrix, held as an OpenCvSharp Mat; every member hands on to it.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.Util;

namespace Emgu.CV
{
    public class Mat : UnmanagedObject, IInputOutputArray, IInputArrayOfArrays, IOutputArrayOfArrays
    {
        internal OpenCvSharp.Mat M;

        internal Mat(OpenCvSharp.Mat m) { M = m; }

        public Mat() : this(new OpenCvSharp.Mat()) { }

        public Mat(int rows, int cols, DepthType type, int channels) : this(new OpenCvSharp.Mat(rows, cols, Arr.Type(type, channels))) { }

        public Mat(Size size, DepthType type, int channels) : this(size.Height, size.Width, type, channels) { }

        /// <summary>A Mat over memory that the caller owns (no copy).</summary>
        public Mat(int rows, int cols, DepthType type, int channels, IntPtr data, int step)
            : this(OpenCvSharp.Mat.FromPixelData(rows, cols, Arr.Type(type, channels), data, step)) { }

        public Mat(Size size, DepthType type, int channels, IntPtr data, int step) : this(size.Height, size.Width, type, channels, data, step) { }

        /// <summary>A header over a region of another Mat (shares its data).</summary>
        public Mat(Mat mat, Rectangle roi) : this(new OpenCvSharp.Mat(mat.M, Arr.Cv(roi))) { }

        public override IntPtr Ptr => M.CvPtr;
        internal override OpenCvSharp.Mat CvIn() => M;

        #region properties
        public int Rows => M.Rows;
        public int Cols => M.Cols;
        public int Width => M.Cols;
        public int Height => M.Rows;
        public Size Size => new Size(M.Cols, M.Rows);
        public DepthType Depth => (DepthType)M.Depth();
        public int NumberOfChannels => M.Channels();
        public int ElementSize => M.ElemSize();
        public bool IsEmpty => M.Empty();
        public IntPtr DataPointer => M.Data;
        #endregion

        public Mat Clone() => new Mat(M.Clone());

        public void ConvertTo(IOutputArray m, DepthType rtype, double alpha = 1, double beta = 0)
        {
            M.ConvertTo(Arr.Out(m), (OpenCvSharp.MatType)(int)rtype, alpha, beta);
            Arr.Done(m);
        }

        public void CopyTo(IOutputArray m, IInputArray mask = null)
        {
            if (mask == null) M.CopyTo(Arr.Out(m)); else M.CopyTo(Arr.Out(m), Arr.In(mask));
            Arr.Done(m);
        }

        /// <summary>Copies the pixels into a managed array.</summary>
        public void CopyTo<T>(T[] data) => Arr.CopyOut(M, data);

        /// <summary>Copies a managed array into the pixels.</summary>
        public void SetTo<T>(T[] data) => Arr.CopyIn(M, data);

        public void SetTo(MCvScalar value, IInputArray mask = null) => M.SetTo(Arr.Cv(value), Arr.In(mask));

        public Mat[] Split() => Array.ConvertAll(M.Split(), m => new Mat(m));

        /// <summary>The pixels as a managed array: [rows, cols] for one channel, else [rows, cols, channels].</summary>
        public Array GetData(bool jagged = true)
        {
            Type t = ElementType(Depth);
            Array a = NumberOfChannels == 1 ? Array.CreateInstance(t, Rows, Cols) : Array.CreateInstance(t, Rows, Cols, NumberOfChannels);
            Arr.CopyOut(M, a);
            return a;
        }

        public UMat GetUMat(AccessType access, UMat.Usage usage = UMat.Usage.Default) => new UMat(M);

        public Image<TColor, TDepth> ToImage<TColor, TDepth>(bool tryShareData = false) where TColor : struct, IColor where TDepth : new()
            => Image<TColor, TDepth>.FromMat(M);

        public static Mat Zeros(int rows, int cols, DepthType type, int channels) => new Mat(OpenCvSharp.Mat.Zeros(rows, cols, Arr.Type(type, channels)).ToMat());

        public static Mat Ones(int rows, int cols, DepthType type, int channels) => new Mat(OpenCvSharp.Mat.Ones(rows, cols, Arr.Type(type, channels)).ToMat());

        public static Mat Eye(int rows, int cols, DepthType type, int channels) => new Mat(OpenCvSharp.Mat.Eye(rows, cols, Arr.Type(type, channels)).ToMat());

        #region operators
        public static Mat operator *(double v, Mat m) => new Mat((v * m.M).ToMat());
        public static Mat operator -(double v, Mat m) => new Mat((new OpenCvSharp.Scalar(v) - m.M).ToMat());
        public static Mat operator +(Mat a, Mat b) => new Mat((a.M + b.M).ToMat());
        public static Mat operator /(Mat m, double v) => new Mat((m.M / v).ToMat());
        #endregion

        internal static Type ElementType(DepthType d)
        {
            switch (d)
            {
                case DepthType.Cv8U: return typeof(byte);
                case DepthType.Cv8S: return typeof(sbyte);
                case DepthType.Cv16U: return typeof(ushort);
                case DepthType.Cv16S: return typeof(short);
                case DepthType.Cv32S: return typeof(int);
                case DepthType.Cv32F: return typeof(float);
                default: return typeof(double);
            }
        }

        protected override void DisposeObject() => M.Dispose();
    }
}
