using System.Drawing;
using LorraRex.ConvertImage;
using Xunit;

namespace EmguCV.Tests
{
    /// <summary>027's Bayer demosaic (the conversions that 017 applies to colour-sensor recordings).</summary>
    public class BayerConversionTests
    {
        [Fact]
        public void MosaicOfAUniformSceneGivesItsColourAndItsGrey()
        {
            const ushort w = 16, h = 12;
            // Orientation 0 is an R G / G B sensor: a 12-bit scene of R 3200, G 1600, B 800.
            var words = new ushort[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    words[y * w + x] = (ushort)(x % 2 == 0 && y % 2 == 0 ? 3200 : x % 2 == 1 && y % 2 == 1 ? 800 : 1600);

            var colour = (Bitmap)ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage(w, h, 0, words);
            Assert.Equal(new Size(w, h), colour.Size);
            Color c = colour.GetPixel(w / 2, h / 2);
            Assert.Equal(new[] { 200, 100, 50 }, new int[] { c.R, c.G, c.B });

            // Grey is 0.299 R + 0.587 G + 0.114 B of the 8-bit scene (200, 100, 50).
            byte[] grey = ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes(w, h, 0, words);
            Assert.Equal(w * h, grey.Length);
            Assert.InRange(grey[(h / 2) * w + w / 2], 123, 125);

            // The 16-bit grey that 017 analyses weighs the 12-bit scene the same way.
            var grey16 = new ushort[w * h];
            ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(w, h, 0, words, grey16);
            Assert.InRange(grey16[(h / 2) * w + w / 2], 1985, 1990);
        }
    }
}
