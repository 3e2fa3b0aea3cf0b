using LorraRex.Convert;
using Xunit;

namespace LorraRex.Tests
{
    public class BufferPoolTests
    {
        [Fact]
        public void ReleasedBuffer_ComesBackOnTheNextGet()
        {
            byte[] first = BufferPool.Instance.GetU8Buffer("lorrarex_tests", 64);

            Assert.True(BufferPool.Instance.ReleaseBuffer(first));
            Assert.Same(first, BufferPool.Instance.GetU8Buffer("lorrarex_tests", 64));
        }

        [Fact]
        public void PooledTwelve_OverwritesWhatTheReusedBufferHeld()
        {
            byte[] stale = ConvertImageData.ConvertWordsSixteenToBytesTwelvePooled(3, 1, new ushort[] { 0xFFF, 0xFFF, 0xFFF });
            BufferPool.Instance.ReleaseBuffer(stale);

            byte[] reused = ConvertImageData.ConvertWordsSixteenToBytesTwelvePooled(3, 1, new ushort[] { 0x001, 0x002, 0x003 });

            Assert.Same(stale, reused);
            Assert.Equal(ConvertImageData.ConvertWordsSixteenToBytesTwelve(3, 1, new ushort[] { 0x001, 0x002, 0x003 }), reused);
        }
    }
}
