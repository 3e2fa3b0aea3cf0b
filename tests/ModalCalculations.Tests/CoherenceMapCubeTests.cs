using System;
using System.IO;
using ImageAccess;
using ModalAnalysis;
using QUAVIREX.Common;
using Xunit;

namespace ModalCalculations.Tests
{
    /// <summary>
    /// The coherence-map cube of ModalCalcLib, rendered through 018's CoherenceMapCalcs from a
    /// recording written by ImageFileAccess, and read back as 018 Analysis_CoherenceMap reads it.
    /// </summary>
    public class CoherenceMapCubeTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "cube_" + Guid.NewGuid().ToString("N"));

        public CoherenceMapCubeTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { try { Directory.Delete(_dir, true); } catch (IOException) { } }

        [Fact]
        public void CubeHoldsEachPixelsSpectrumByBin()
        {
            const ushort w = 4, h = 3;
            const int n = 32, bin = 4, px = 5; // pixel (1, 1) swings 8 cycles over the recording
            string path = Path.Combine(_dir, "rec.quavirex");
            var rp = new RecordingProperties(w, h, 0, 0, 100d, 50d, 0d, 1d, 0d, enImageFormat.EightBit, "", "", "", 0, "test", "", "", "1234",
                25.0, 2.0, enDistanceUnits.INVALID, 0, enLightingType.UNKNOWN, enAcquisitionMode.NORMAL, enAcquisitionType.UNKNOWN,
                "", 60d, 0, enFrameOrientation.NONE, enFrameOrientation.NONE, 100d, enAnalogGain.UNKNOWN,
                enBinning.UNKNOWN, enAcquisitionDevice.UNKNOWN);
            var ifa = new ImageFileAccess();
            double re = 0, im = 0; // the swinging pixel's DFT at `bin`, from the bytes written
            Assert.True(ifa.InitializeImageFile(path, rp));
            for (uint f = 0; f < n; f++)
            {
                var frame = new byte[w * h];
                for (int p = 0; p < frame.Length; p++) frame[p] = 100;
                frame[px] = (byte)Math.Round(100 + 50 * Math.Cos(2 * Math.PI * bin * f / n));
                re += frame[px] * Math.Cos(2 * Math.PI * bin * f / n);
                im -= frame[px] * Math.Sin(2 * Math.PI * bin * f / n);
                Assert.Equal(0, ifa.AddImage(new QUAVIREX_Image(frame, f, DateTime.UtcNow), false));
            }
            ifa.UpdateAndCloseImageFile(n);

            var calcs = new CoherenceMapCalcs();
            Assert.Equal(1, calcs.OpenCube(path)); // no cube yet
            Assert.Equal(0, calcs.RenderCube(calcs.test_cb));
            Assert.Equal(0, new CoherenceMapCalcs().OpenCube(path));
            Assert.Equal(0, calcs.GetCubeDims(out int width, out int height, out int bins));
            Assert.Equal((w, h, n / 2 + 1), (width, height, bins));

            // Bin `bin` of every pixel: interleaved float re, im in rec/rec_0001.fft.
            var bytes = new byte[w * h * 8];
            using (var fs = new FileStream(Path.Combine(_dir, "rec", "rec_0001.fft"), FileMode.Open, FileAccess.Read))
            {
                fs.Seek((long)bin * bytes.Length, SeekOrigin.Begin);
                Assert.Equal(bytes.Length, fs.Read(bytes, 0, bytes.Length));
            }
            var floats = new float[w * h * 2];
            Buffer.BlockCopy(bytes, 0, floats, 0, bytes.Length);
            for (int p = 0; p < w * h; p++)
            {
                Assert.Equal(p == px ? re : 0, floats[2 * p], 3);
                Assert.Equal(p == px ? im : 0, floats[2 * p + 1], 3);
            }
        }
    }
}
