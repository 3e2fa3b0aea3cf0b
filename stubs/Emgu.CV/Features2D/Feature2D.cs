// Stand-in for Emgu.CV.Features2D.Feature2D: a key point detector / descriptor extractor, handed on to the
// OpenCvSharp Feature2D that each subclass creates.
using System;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Emgu.Util;

namespace Emgu.CV.Features2D
{
    public abstract class Feature2D : UnmanagedObject
    {
        internal OpenCvSharp.Feature2D F;

        public MKeyPoint[] Detect(IInputArray image, IInputArray mask = null)
            => Array.ConvertAll(F.Detect(Arr.InA(image), Arr.In(mask)), MKeyPoint.Of);

        public void DetectRaw(IInputArray image, VectorOfKeyPoint keypoints, IInputArray mask = null)
            => keypoints.Set(F.Detect(Arr.InA(image), Arr.In(mask)));

        /// <summary>Descriptors of the given key points (key points without one are dropped, as OpenCV does).</summary>
        public void Compute(IInputArray image, VectorOfKeyPoint keyPoints, IOutputArray descriptors)
        {
            var kps = keyPoints.Cv;
            F.Compute(Arr.InA(image), ref kps, Arr.Out(descriptors));
            Arr.Done(descriptors);
            keyPoints.Set(kps);
        }

        public void DetectAndCompute(IInputArray image, IInputArray mask, VectorOfKeyPoint keyPoints, IOutputArray descriptors, bool useProvidedKeyPoints)
        {
            if (useProvidedKeyPoints) { Compute(image, keyPoints, descriptors); return; }
            F.DetectAndCompute(Arr.InA(image), Arr.InA(mask), out OpenCvSharp.KeyPoint[] kps, Arr.Out(descriptors));
            Arr.Done(descriptors);
            keyPoints.Set(kps);
        }

        protected override void DisposeObject() => F.Dispose();
    }
}
