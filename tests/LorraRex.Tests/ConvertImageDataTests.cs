using LorraRex.Convert;
using Xunit;

namespace LorraRex.Tests
{
    public class ConvertImageDataTests
    {
        [Fact]
        public void SixteenTwelveEight_RoundTrips()
        {
            ushort[] words = { 0xABC, 0x123, 0xFFF };

            // 3 pixels in 5 bytes: p0 high byte, p1|p0 low nibbles, p1 high byte, then the odd p2.
            byte[] twelve = ConvertImageData.ConvertWordsSixteenToBytesTwelve(3, 1, words);
            Assert.Equal(new byte[] { 0xAB, 0xC3, 0x12, 0xFF, 0xF0 }, twelve);

            Assert.Equal(words, ConvertImageData.ConvertBytesTwelveToWordsSixteen(width: 3, height: 1, bytesTwelve: twelve));
            Assert.Equal(new byte[] { 0xAB, 0x12, 0xFF }, ConvertImageData.ConvertBytesTwelveToBytesEight(3, 1, twelve));
            Assert.Equal(new ushort[] { 0xAB0, 0x120, 0xFF0 }, ConvertImageData.ConvertBytesEightToWordsSixteen(width: 3, height: 1, bytesEight: new byte[] { 0xAB, 0x12, 0xFF }));
        }

        [Fact]
        public void Threshold_MapsLowHighOntoTheWholeEightBitRange()
        {
            byte[] twelve = ConvertImageData.ConvertWordsSixteenToBytesTwelve(4, 1, new ushort[] { 500, 1000, 2000, 3500 });

            Assert.Equal(new byte[] { 0, 0, 127, 255 },
                ConvertImageData.ConvertBytesTwelveToBytesEight(width: 4, height: 1, bytesTwelve: twelve, threshold_low: 1000, threshold_high: 3000));
        }

        [Fact]
        public void ThresholdEight_TakesTheThresholdsOnTheTwelveBitScale()
        {
            byte[] eight = { 0, 100, 200, 255 };

            // The full 12-bit range leaves 8-bit data unchanged; 1024..3072 is 63.75..191.25 in 8 bits.
            Assert.Equal(eight, ConvertImageData.ThresholdBytesEightToBytesEight(4, 1, eight, 0, 4095));
            Assert.Equal(new byte[] { 0, 72, 255, 255 }, ConvertImageData.ThresholdBytesEightToBytesEight(4, 1, eight, 1024, 3072));
        }
    }
}
