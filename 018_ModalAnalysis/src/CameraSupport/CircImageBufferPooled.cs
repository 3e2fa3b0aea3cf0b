using LorraRex;

namespace ModalAnalysis.CameraSupport
{
    /// <summary>
    /// The recording buffer of a camera feed: a ring of image sets (one image per camera) whose
    /// bytes come from the BufferPool. A set that is overwritten, and every set still held when the
    /// buffer is released, gives its bytes back to the pool.
    /// </summary>
    public class CircImageBufferPooled : CircBuffer<LightweightImage[]>
    {
        private readonly int _capacity;

        public CircImageBufferPooled(int length) : base(length)
        {
            _capacity = length;
        }

        public new void Add(LightweightImage[] images)
        {
            // Once full, the slot at the head holds the oldest set, which the add overwrites.
            if (Count() == _capacity)
            {
                ReleaseImages(ReadBeforeHead(0));
            }
            base.Add(images);
        }

        public new void Release()
        {
            for (int idx = 1; idx <= Count(); idx++)
            {
                ReleaseImages(ReadBeforeHead(idx));
            }
            base.Release();
        }

        private static void ReleaseImages(LightweightImage[] images)
        {
            if (images == null)
            {
                return;
            }
            foreach (LightweightImage lwi in images)
            {
                if (lwi != null && lwi._bytes != null)
                {
                    BufferPool.Instance.ReleaseBuffer(lwi._bytes);
                    lwi._bytes = null;
                }
            }
        }
    }
}
