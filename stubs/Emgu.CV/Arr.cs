// Own helper of the Emgu.CV stand-in: turns the Emgu-style wrappers and System.Drawing values into their
// OpenCvSharp counterparts, and back.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.Util;

namespace Emgu.CV
{
    internal static class Arr
    {
        internal static OpenCvSharp.Mat In(IInputArray a) => a == null ? null : ((UnmanagedObject)a).CvIn();

        internal static OpenCvSharp.InputArray InA(IInputArray a) => a == null ? null : ((UnmanagedObject)a).CvInArr();

        internal static OpenCvSharp.Mat Out(IOutputArray a) => a == null ? null : ((UnmanagedObject)a).CvOut();

        internal static void Done(IOutputArray a) { if (a != null) ((UnmanagedObject)a).CvDone(); }

        internal static OpenCvSharp.MatType Type(DepthType depth, int channels) => OpenCvSharp.MatType.MakeType((int)depth, channels);

        internal static int DDepth(DepthType d) => (int)d;

        internal static OpenCvSharp.Size Cv(Size s) => new OpenCvSharp.Size(s.Width, s.Height);
        internal static OpenCvSharp.Point Cv(Point p) => new OpenCvSharp.Point(p.X, p.Y);
        internal static OpenCvSharp.Point2f Cv(PointF p) => new OpenCvSharp.Point2f(p.X, p.Y);
        internal static OpenCvSharp.Rect Cv(Rectangle r) => new OpenCvSharp.Rect(r.X, r.Y, r.Width, r.Height);
        internal static OpenCvSharp.Scalar Cv(MCvScalar s) => new OpenCvSharp.Scalar(s.V0, s.V1, s.V2, s.V3);
        internal static OpenCvSharp.TermCriteria Cv(MCvTermCriteria c) => new OpenCvSharp.TermCriteria((OpenCvSharp.CriteriaTypes)c.Type, c.MaxIter, c.Epsilon);

        internal static Size Sd(OpenCvSharp.Size s) => new Size(s.Width, s.Height);
        internal static Point Sd(OpenCvSharp.Point p) => new Point(p.X, p.Y);
        internal static PointF Sd(OpenCvSharp.Point2f p) => new PointF(p.X, p.Y);
        internal static Rectangle Sd(OpenCvSharp.Rect r) => new Rectangle(r.X, r.Y, r.Width, r.Height);
        internal static MCvScalar Sd(OpenCvSharp.Scalar s) => new MCvScalar(s.Val0, s.Val1, s.Val2, s.Val3);

        internal static OpenCvSharp.Point2f[] Cv(PointF[] p) => Array.ConvertAll(p, Cv);
        internal static PointF[] Sd(OpenCvSharp.Point2f[] p) => Array.ConvertAll(p, Sd);

        /// <summary>Depth of a managed element type.</summary>
        internal static DepthType DepthOf(Type t)
        {
            if (t == typeof(byte)) return DepthType.Cv8U;
            if (t == typeof(sbyte)) return DepthType.Cv8S;
            if (t == typeof(ushort)) return DepthType.Cv16U;
            if (t == typeof(short)) return DepthType.Cv16S;
            if (t == typeof(int)) return DepthType.Cv32S;
            if (t == typeof(float)) return DepthType.Cv32F;
            if (t == typeof(double)) return DepthType.Cv64F;
            throw new NotSupportedException("depth " + t.Name);
        }

        /// <summary>Copies the pixels of a Mat (continuous or not) to memory at dst.</summary>
        internal static unsafe void CopyOut(OpenCvSharp.Mat m, IntPtr dst)
        {
            long row = (long)m.Cols * m.ElemSize();
            for (int r = 0; r < m.Rows; r++)
                Buffer.MemoryCopy((void*)(m.Ptr(r)), (byte*)dst + r * row, row, row);
        }

        /// <summary>Copies memory at src into the pixels of a Mat.</summary>
        internal static unsafe void CopyIn(OpenCvSharp.Mat m, IntPtr src)
        {
            long row = (long)m.Cols * m.ElemSize();
            for (int r = 0; r < m.Rows; r++)
                Buffer.MemoryCopy((byte*)src + r * row, (void*)(m.Ptr(r)), row, row);
        }

        /// <summary>Copies a Mat into a managed array (the array's length bounds the copy).</summary>
        internal static void CopyOut(OpenCvSharp.Mat m, Array data)
        {
            var h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                long bytes = (long)Buffer.ByteLength(data);
                if (bytes < m.Total() * m.ElemSize()) throw new ArgumentException("array too small for the Mat");
                CopyOut(m, h.AddrOfPinnedObject());
            }
            finally { h.Free(); }
        }

        /// <summary>Copies a managed array into a Mat.</summary>
        internal static void CopyIn(OpenCvSharp.Mat m, Array data)
        {
            var h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                if ((long)Buffer.ByteLength(data) < m.Total() * m.ElemSize()) throw new ArgumentException("array too small for the Mat");
                CopyIn(m, h.AddrOfPinnedObject());
            }
            finally { h.Free(); }
        }
    }
}
