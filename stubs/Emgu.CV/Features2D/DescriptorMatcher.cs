// Stand-in for Emgu.CV.Features2D.DescriptorMatcher: matching of descriptors against added train descriptors or a
// given train set (OpenCvSharp DescriptorMatcher).
using Emgu.CV.Util;
using Emgu.Util;

namespace Emgu.CV.Features2D
{
    public abstract class DescriptorMatcher : UnmanagedObject
    {
        internal OpenCvSharp.DescriptorMatcher D;

        public void Add(IInputArray modelDescriptors) => D.Add(new[] { Arr.In(modelDescriptors) });

        public void KnnMatch(IInputArray queryDescriptors, VectorOfVectorOfDMatch matches, int k, IInputArray mask = null, bool compactResult = false)
            => matches.Set(D.KnnMatch(Arr.In(queryDescriptors), k, mask == null ? null : new[] { Arr.In(mask) }, compactResult));

        public void KnnMatch(IInputArray queryDescriptors, IInputArray trainDescriptors, VectorOfVectorOfDMatch matches, int k, IInputArray mask = null, bool compactResult = false)
            => matches.Set(D.KnnMatch(Arr.In(queryDescriptors), Arr.In(trainDescriptors), k, Arr.In(mask), compactResult));

        protected override void DisposeObject() => D.Dispose();
    }
}
