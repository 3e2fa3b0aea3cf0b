using System;
using System.IO;
using ImageAccess;
using QUAVIREX.Common;
using Xunit;

namespace Vision.Tests
{
    /// <summary>
    /// Small recordings the tests write through ImageFileAccess (8-bit, or 12-bit values in 16-bit
    /// words), in a temporary folder.
    /// </summary>
    public class Recordings : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "vision_" + Guid.NewGuid().ToString("N"));
        private static readonly DateTime T0 = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);

        public Recordings() { Directory.CreateDirectory(Dir); }

        public void Dispose() { try { Directory.Delete(Dir, true); } catch (IOException) { } }

        /// <summary>Writes n frames w x h at the frame rate, pixel (x, y) of frame i being pixel(i, x, y) (0..255 for 8-bit, 0..4095 for 16-bit).</summary>
        public string Write(string name, enImageFormat format, ushort w, ushort h, int n, double framerate, Func<int, int, int, int> pixel)
        {
            string path = Path.Combine(Dir, name + ".quavirex");
            var props = new RecordingProperties(w, h, 0, 0, framerate, framerate / 2, 0d, 1d, 0d, format, "", "", "", 0, "IL5", "", "", "1234",
                25.0, 2.0, enDistanceUnits.INVALID, 0, enLightingType.UNKNOWN, enAcquisitionMode.NORMAL, enAcquisitionType.UNKNOWN,
                "desc", 60d, 0, enFrameOrientation.NONE, enFrameOrientation.NONE, framerate, enAnalogGain.UNKNOWN,
                enBinning.UNKNOWN, enAcquisitionDevice.UNKNOWN);
            var ifa = new ImageFileAccess();
            Assert.True(ifa.InitializeImageFile(path, props));
            for (int i = 0; i < n; i++)
            {
                var bytes = new byte[w * h];
                var words = new ushort[w * h];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        int v = pixel(i, x, y);
                        bytes[y * w + x] = (byte)v;
                        words[y * w + x] = (ushort)v;
                    }
                var image = format == enImageFormat.EightBit ? new QUAVIREX_Image(bytes, (uint)i, T0.AddSeconds(i / framerate))
                                                             : new QUAVIREX_Image(words, (uint)i, T0.AddSeconds(i / framerate));
                Assert.Equal(0, ifa.AddImage(image, false));
            }
            ifa.UpdateAndCloseImageFile((uint)n);
            return path;
        }
    }
}
