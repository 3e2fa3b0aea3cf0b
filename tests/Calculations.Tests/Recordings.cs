using System;
using System.IO;
using ImageAccess;
using QUAVIREX.Common;
using Xunit;

namespace Calculations.Tests
{
    /// <summary>
    /// Small 8-bit recordings the tests write through ImageFileAccess, in a temporary folder.
    /// </summary>
    public class Recordings : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "calc_" + Guid.NewGuid().ToString("N"));
        private static readonly DateTime T0 = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);

        public Recordings() { Directory.CreateDirectory(Dir); }

        public void Dispose() { try { Directory.Delete(Dir, true); } catch (IOException) { } }

        public static RecordingProperties Props(ushort w, ushort h, double framerate) =>
            new RecordingProperties(w, h, 0, 0, framerate, framerate / 2, 0d, 1d, 0d, enImageFormat.EightBit, "", "", "", 0, "IL5", "", "", "1234",
                25.0, 2.0, enDistanceUnits.INVALID, 0, enLightingType.UNKNOWN, enAcquisitionMode.NORMAL, enAcquisitionType.UNKNOWN,
                "desc", 60d, 0, enFrameOrientation.NONE, enFrameOrientation.NONE, framerate, enAnalogGain.UNKNOWN,
                enBinning.UNKNOWN, enAcquisitionDevice.UNKNOWN);

        /// <summary>Writes n frames w x h, pixel (x, y) of frame i being pixel(i, x, y), taken at seconds(i) (default i / framerate).</summary>
        public string Write(string name, ushort w, ushort h, int n, double framerate, Func<int, int, int, byte> pixel, Func<int, double> seconds = null)
        {
            string path = Path.Combine(Dir, name + ".quavirex");
            var ifa = new ImageFileAccess();
            Assert.True(ifa.InitializeImageFile(path, Props(w, h, framerate)));
            for (int i = 0; i < n; i++)
            {
                var bytes = new byte[w * h];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        bytes[y * w + x] = pixel(i, x, y);
                Assert.Equal(0, ifa.AddImage(new QUAVIREX_Image(bytes, (uint)i, T0.AddSeconds(seconds != null ? seconds(i) : i / framerate)), false));
            }
            ifa.UpdateAndCloseImageFile((uint)n);
            return path;
        }
    }
}
