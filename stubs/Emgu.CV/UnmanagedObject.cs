// Stand-in for Emgu.Util.UnmanagedObject: a wrapper of a native OpenCV object. Ptr is the native cv::Mat* of the
// OpenCvSharp object behind it; the internal hooks let CvInvoke hand any array type on to OpenCvSharp.
using System;

namespace Emgu.Util
{
    public abstract class UnmanagedObject : DisposableObject
    {
        /// <summary>The native object (cv::Mat* for array types).</summary>
        public virtual IntPtr Ptr => IntPtr.Zero;

        /// <summary>The OpenCvSharp Mat that OpenCV reads.</summary>
        internal virtual OpenCvSharp.Mat CvIn() => throw new NotSupportedException(GetType().Name + " is not an array");

        /// <summary>The OpenCvSharp input array (a scalar array overrides this).</summary>
        internal virtual OpenCvSharp.InputArray CvInArr() => CvIn();

        /// <summary>The OpenCvSharp Mat that OpenCV writes into.</summary>
        internal virtual OpenCvSharp.Mat CvOut() => CvIn();

        /// <summary>Called after OpenCV wrote into CvOut(): copies the result back where the wrapper keeps its own data.</summary>
        internal virtual void CvDone() { }
    }
}
