using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using Xunit;

namespace EmguCV.Tests
{
    /// <summary>021's transient tracking (pyramidal Lucas-Kanade, frame to frame) over a recording written through 017.</summary>
    public class TransientTrackingTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "lk_" + Guid.NewGuid().ToString("N"));

        public TransientTrackingTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { try { Directory.Delete(_dir, true); } catch (IOException) { } }

        /// <summary>Writes an 8-bit 96 x 64 recording of a Gaussian blob (sigma 4) on a grey background, centred at (48 + offX[f], 32 + offY[f]) in frame f.</summary>
        private string WriteBlob(string name, int[] offX, int[] offY)
        {
            const ushort w = 96, h = 64;
            string path = Path.Combine(_dir, name + ".quavirex");
            var props = new RecordingProperties(w, h, 0, 0, 100d, 50d, 0d, 1d, 0d, enImageFormat.EightBit, "", "", "", 0, "test", "", "", "1234",
                25.0, 5.0, enDistanceUnits.eFeet, 0, enLightingType.UNKNOWN, enAcquisitionMode.NORMAL, enAcquisitionType.UNKNOWN,
                "", 60d, 0, enFrameOrientation.NONE, enFrameOrientation.NONE, 100d, enAnalogGain.UNKNOWN,
                enBinning.UNKNOWN, enAcquisitionDevice.UNKNOWN);
            var writer = new ImageFileAccess();
            Assert.True(writer.InitializeImageFile(path, props));
            for (uint f = 0; f < offX.Length; f++)
            {
                var pixels = new byte[w * h];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        double dx = x - (48 + offX[f]), dy = y - (32 + offY[f]);
                        pixels[y * w + x] = (byte)Math.Round(40 + 180 * Math.Exp(-(dx * dx + dy * dy) / 32));
                    }
                Assert.Equal(0, writer.AddImage(new QUAVIREX_Image(pixels, f, DateTime.UtcNow), false));
            }
            writer.UpdateAndCloseImageFile((uint)offX.Length);
            return path;
        }

        [Fact]
        public async Task BlobMovedTwoRightOneDownEachFrameIsFollowed()
        {
            const int frames = 5;
            // The blob moves 2 px right and 1 px down each frame.
            string path = WriteBlob("blob", new[] { 0, 2, 4, 6, 8 }, new[] { 0, 1, 2, 3, 4 });

            var reader = new ImageFileAccess();
            Assert.Equal(0, reader.OpenImageFile(path, out RecordingProperties rp));
            var calc = new ProcessTransDispl(null);
            // ROI of 32 x 32 at (32, 16); the feature is the blob's centre in ROI coordinates.
            Result r = await calc.PerformCalculations(reader, rp, 0, enFeatureType.BestSingleCorner, 30, 0.01, 21, 3, 1,
                new Point(32, 16), new Size(32, 32), new[] { new PointF(16, 16) }, null, 10, "feet", enDistanceUnits.eFeet, 25.0, 5.0, null);
            reader.CloseImageFile();

            Assert.Equal(Result.Success, r);
            calc.GetPathData(out float[] imgX, out float[] imgY, out _, out _);
            calc.GetData(out _, out _, out bool[] error);
            for (int f = 1; f < frames; f++)
            {
                Assert.False(error[f]);
                Assert.InRange(imgX[f], 48 + 2 * f - 0.1, 48 + 2 * f + 0.1);
                Assert.InRange(imgY[f], 32 + f - 0.1, 32 + f + 0.1);
            }
        }

        [Fact]
        public async Task BlobIsFollowedBackFromALaterStartFrame()
        {
            const int frames = 6;
            // The blob's offsets from (48, 32), frame by frame: steps of different sizes.
            int[] offX = { 0, 2, 6, 8, 14, 16 }, offY = { 0, 1, 3, 4, 7, 8 };
            string path = WriteBlob("blob_back", offX, offY);

            var reader = new ImageFileAccess();
            Assert.Equal(0, reader.OpenImageFile(path, out RecordingProperties rp));
            var calc = new ProcessTransDispl(null);
            // Start at frame 3, where the blob is at (56, 36): the centre of the 32 x 32 ROI at (40, 20).
            Result r = await calc.PerformCalculations(reader, rp, 3, enFeatureType.BestSingleCorner, 30, 0.01, 21, 3, 1,
                new Point(40, 20), new Size(32, 32), new[] { new PointF(16, 16) }, null, 10, "feet", enDistanceUnits.eFeet, 25.0, 5.0, null);
            reader.CloseImageFile();

            Assert.Equal(Result.Success, r);
            calc.GetPathData(out float[] imgX, out float[] imgY, out _, out _);
            calc.GetData(out _, out _, out bool[] error);
            // Frames before and after the start frame, and the start frame itself (frame 0 copies frame 1).
            for (int f = 1; f < frames; f++)
            {
                Assert.False(error[f]);
                Assert.InRange(imgX[f], 48 + offX[f] - 0.1, 48 + offX[f] + 0.1);
                Assert.InRange(imgY[f], 32 + offY[f] - 0.1, 32 + offY[f] + 0.1);
            }
        }
    }
}
