using System;
using System.IO;
using System.Threading.Tasks;
using Emgu.CV;
using ImageAccess;
using QUAVIREX.Calculations.MotionMap;
using QUAVIREX.Common;
using RecordingViewer;
using Xunit;

namespace Vision.Tests
{
    /// <summary>
    /// The motion map (021), the tensor optical flow and the AV1 lossless codec (004), each through
    /// its C# wrapper over libQUAVIREX.Vision, fed with recordings read through ImageFileAccess as
    /// their callers read them.
    /// </summary>
    public class VisionTests : IDisposable
    {
        private readonly Recordings _rec = new Recordings();

        public void Dispose() => _rec.Dispose();

        /// <summary>A smooth texture with detail in every direction, coarse enough for the map's reduced frames.</summary>
        private static double Scene(double x, double y) => 128 + 28 * Math.Sin(2 * Math.PI * (x / 97 + y / 151)) + 28 * Math.Sin(2 * Math.PI * (x / 71 - y / 113))
            + 28 * Math.Sin(2 * Math.PI * x / 131 + 1) + 28 * Math.Sin(2 * Math.PI * y / 83 + 2);

        [Fact]
        public void MotionMapShowsTheVibratingRegionAtItsFrequencyAndLoadsAsSaved()
        {
            // 512 x 384 at 100 fps, 101 frames (1 Hz lines). The scene holds still but for the square
            // 160..352 x 96..288, whose texture moves 3 px left and right at 10 Hz.
            const ushort w = 512, h = 384;
            const int n = 101;
            Func<int, int, bool> inRegion = (x, y) => x >= 160 && x < 352 && y >= 96 && y < 288;
            string path = _rec.Write("vibrating", enImageFormat.EightBit, w, h, n, 100, (i, x, y) =>
                (int)Scene(inRegion(x, y) ? x - 3 * Math.Sin(2 * Math.PI * 10 * i / 100.0) : x, y));
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));

            // Built as 004 MotionMap builds it (the map type with optics, the dialog's defaults) and
            // fed as BuildMotionMap feeds it: every pass reads all frames in parallel, then calculates.
            Func<TensorMotionMapManaged> create = () => new TensorMotionMapManaged(2, (int)rp.TotalNumImages, rp.Width, rp.Height, (float)rp.Framerate,
                (float)rp.Distance, (float)rp.FocalLength, (float)rp.PixelSize, 2.0f, 5, 0.00005f, 100.0f, 0.0f, 3);
            var map = create();
            for (int pass = 0; pass < map.GetPasses(); ++pass)
            {
                ifa.SetMutextTimeout(10000);
                Parallel.For(0, n, idx =>
                {
                    ifa.ReadImage((uint)idx, rp, out _, out ushort[] frame, false);
                    Assert.True(map.LoadFrame((uint)idx, frame));
                });
                ifa.RestoreMutexTimeout();
                Assert.True(map.CalculateMotionMap(percent => 0, false));
            }
            ifa.CloseImageFile();

            var everywhere = new Mat();
            int bin = map.MaxMaxSpectrumBin(0, 0, everywhere);
            Assert.Equal(10f, map.BinToFreq(bin));

            // The slice at 10 Hz, upper three quarters of its range: opaque over the square, clear
            // away from it (the map is reduced 16 times, so its edge blurs over a few cells).
            var slice = map.MotionSlice((uint)bin, 0, 0, 0, 0f, 0.25f, 1f, 1f, false, everywhere, true);
            int inside = 0, shown = 0;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    bool opaque = slice.Data[y, x, 3] != 0;
                    if (x >= 192 && x < 320 && y >= 128 && y < 256)
                    {
                        inside++;
                        shown += opaque ? 1 : 0;
                    }
                    else if (x < 128 || x >= 384 || y < 64 || y >= 320)
                    {
                        Assert.False(opaque, $"motion shown at ({x}, {y})");
                    }
                }
            Assert.True(shown > inside * 9 / 10, $"{shown} of {inside} pixels of the square shown");

            // Saved and loaded into a new map of the same recording: the same spectra and slice.
            string file = Path.Combine(_rec.Dir, "vibrating.smm");
            Assert.True(map.SaveMap(file));
            var loaded = create();
            Assert.True(loaded.LoadMap(file));
            float[] saved = new float[map.FreqBins()], reloaded = new float[map.FreqBins()];
            Assert.True(map.MaxSpectrum(0, 0, saved, everywhere));
            Assert.True(loaded.MaxSpectrum(0, 0, reloaded, everywhere));
            Assert.Equal(saved, reloaded);
            Assert.Equal(slice.Bytes, loaded.MotionSlice((uint)bin, 0, 0, 0, 0f, 0.25f, 1f, 1f, false, everywhere, true).Bytes);
            map.Dispose();
            loaded.Dispose();
        }

        [Fact]
        public void OpticalFlowOfAShiftedPatternReturnsTheShift()
        {
            // Frame i holds the scene moved (1.5 i, -0.75 i) px; the region is the 64 px square at
            // (16, 16) that four pyramid levels give.
            const ushort w = 96, h = 96;
            const int n = 4;
            string path = _rec.Write("shifted", enImageFormat.EightBit, w, h, n, 100, (i, x, y) => (int)Scene(3 * (x - 1.5 * i), 3 * (y + 0.75 * i)));
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));

            // As 004 Displacement runs its "tensor flow" with the dialog's defaults.
            var tof = new TensorOpticalFlowManaged((int)rp.TotalNumImages, rp.Width, rp.Height, 4, 0.000001f);
            Parallel.For(0, (int)rp.TotalNumImages, idx =>
            {
                ifa.ReadImage((uint)idx, rp, out _, out ushort[] frame, false);
                Assert.True(tof.LoadFrame((uint)idx, frame));
            });
            ifa.CloseImageFile();
            double[] dx = new double[n], dy = new double[n];
            tof.TestDisplacement(16, 16, 1.0, dx, dy);
            tof.Dispose();

            for (int i = 0; i < n; i++)
            {
                Assert.InRange(dx[i], 1.5 * i - 0.1, 1.5 * i + 0.1);
                Assert.InRange(dy[i], -0.75 * i - 0.1, -0.75 * i + 0.1);
            }
        }

        [Theory]
        [InlineData(enImageFormat.EightBit, 8)]
        [InlineData(enImageFormat.SixteenBit, 12)]
        public void LosslessVideoDecodesToTheFramesEncoded(enImageFormat format, int bitDepth)
        {
            // Frames as ExportVideo reads them (16-bit words on the 12-bit scale: an 8-bit
            // recording comes widened by 4 bits) at the depth it passes; TestVideo decodes them.
            const ushort w = 48, h = 32;
            const int n = 6;
            int top = format == enImageFormat.EightBit ? 255 : 4095;
            string path = _rec.Write("video" + bitDepth, format, w, h, n, 30, (i, x, y) => (x * 37 + y * 101 + i * 53 + x * y * 7) % (top + 1));
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            var originals = new ushort[n][];
            string video = Path.Combine(_rec.Dir, "video" + bitDepth + ".mp4");

            var encoder = new LosslessEncoder(rp.Width, rp.Height, bitDepth, video);
            Assert.True(encoder.Ready());
            for (uint i = 0; i < rp.TotalNumImages; i++)
            {
                ifa.ReadImage(i, rp, out _, out originals[i], false);
                Assert.True(encoder.EncodeFrame(originals[i]));
            }
            encoder.Dispose();
            ifa.CloseImageFile();

            var decoder = new LosslessDecoder(video);
            Assert.True(decoder.Ready());
            Assert.Equal(w, decoder._width);
            Assert.Equal(h, decoder._height);
            Assert.Equal(bitDepth, decoder._bitDepth);
            for (int i = 0; i < n; i++)
            {
                var decoded = new ushort[w * h];
                Assert.True(decoder.DecodeFrame(decoded));
                Assert.Equal(originals[i], decoded);
            }
            Assert.False(decoder.DecodeFrame(new ushort[w * h]));
            decoder.Dispose();
        }
    }
}
