// Stand-in for Emgu.CV.CvArray<TDepth>: the base of Emgu's array types, here only the raw-bytes view that
// Image<TColor, TDepth> implements (callers write pixels through a CvArray<byte> cast).
using Emgu.Util;

namespace Emgu.CV
{
    public abstract class CvArray<TDepth> : UnmanagedObject where TDepth : new()
    {
        /// <summary>The raw pixels of the whole array, row after row.</summary>
        public abstract byte[] Bytes { get; set; }
    }
}
