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

        /// <summary>
        /// Writes an 8-bit 96 x 64 recording of a Gaussian blob (sigma 4) on a grey background, centred at
        /// (48 + offX[f], 32 + offY[f]) in frame f, tracks it from startFrame with a 32 x 32 ROI centred on the blob
        /// there (the feature is the blob's centre in ROI coordinates), and checks every frame from 1 on (frame 0
        /// copies frame 1). Frame blank, if given, is plain grey, so tracking from it fails at the next frame tracked (the
        /// one after it, or before it when it lies before startFrame).
        /// </summary>
        private async Task FollowBlob(string name, int[] offX, int[] offY, int startFrame, int blank = -1)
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
                        pixels[y * w + x] = (byte)Math.Round(40 + (f == blank ? 0 : 180 * Math.Exp(-(dx * dx + dy * dy) / 32)));
                    }
                Assert.Equal(0, writer.AddImage(new QUAVIREX_Image(pixels, f, DateTime.UtcNow), false));
            }
            writer.UpdateAndCloseImageFile((uint)offX.Length);

            var reader = new ImageFileAccess();
            Assert.Equal(0, reader.OpenImageFile(path, out RecordingProperties rp));
            var calc = new ProcessTransDispl(null);
            Result r = await calc.PerformCalculations(reader, rp, startFrame, enFeatureType.BestSingleCorner, 30, 0.01, 21, 3, 1,
                new Point(32 + offX[startFrame], 16 + offY[startFrame]), new Size(32, 32), new[] { new PointF(16, 16) }, null, 10, "feet",
                enDistanceUnits.eFeet, 25.0, 5.0, null);
            reader.CloseImageFile();

            Assert.Equal(Result.Success, r);
            calc.GetPathData(out float[] imgX, out float[] imgY, out _, out _);
            calc.GetData(out _, out _, out bool[] error);
            for (int f = 1; f < offX.Length; f++)
            {
                Assert.Equal(f == blank + (blank < startFrame ? -1 : 1), error[f]);
                if (error[f]) continue;
                Assert.InRange(imgX[f], 48 + offX[f] - 0.1, 48 + offX[f] + 0.1);
                Assert.InRange(imgY[f], 32 + offY[f] - 0.1, 32 + offY[f] + 0.1);
            }
        }

        [Fact]
        public Task BlobMovedTwoRightOneDownEachFrameIsFollowed()
        {
            // The blob moves 2 px right and 1 px down each frame.
            return FollowBlob("blob", new[] { 0, 2, 4, 6, 8 }, new[] { 0, 1, 2, 3, 4 }, 0);
        }

        [Fact]
        public Task BlobIsFollowedBackFromALaterStartFrame()
        {
            // Steps of different sizes; tracking starts at frame 3 and runs back to frame 1 and on to the end.
            return FollowBlob("blob_back", new[] { 0, 2, 6, 8, 14, 16 }, new[] { 0, 1, 3, 4, 7, 8 }, 3);
        }

        [Fact]
        public async Task BlobIsFollowedOnPastAFrameThatFailsTracking()
        {
            // Frame 3 is blank and the blob stands still from frame 2 to 4: tracked on from frame 0, frame 4 fails and
            // frame 5 goes on from frame 3's total; tracked back from frame 6, frame 2 fails and frame 1 goes on from
            // frame 3's total.
            int[] offX = { 0, 2, 4, 4, 4, 6, 8 }, offY = { 0, 1, 2, 2, 2, 3, 4 };
            await FollowBlob("blob_gap", offX, offY, 0, 3);
            await FollowBlob("blob_gap_back", offX, offY, 6, 3);
        }
    }
}
