using System;
using System.IO;
using ImageAccess;
using QUAVIREX.Common;
using Viewer.Tests;
using Xunit;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// Small recordings the modal tests write through ImageFileAccess.
    /// </summary>
    internal static class Recordings
    {
        /// <summary>
        /// Writes an 8-bit recording of n frames w x h taken at framerate by an "IL5" camera (5 um
        /// pixels) with a 50 mm lens, pixel (x, y) of frame i being pixel(i, x, y).
        /// </summary>
        public static string Write(string path, ushort w, ushort h, int n, double framerate, Func<int, int, int, byte> pixel)
        {
            var rp = new RecordingProperties(w, h, 0, 0, framerate, framerate / 2, 0d, 1d, 0d, enImageFormat.EightBit, "", "", "", 0, "IL5", "", "", "1234",
                50.0, 10.0, enDistanceUnits.ft, 0, enLightingType.UNKNOWN, enAcquisitionMode.NORMAL, enAcquisitionType.UNKNOWN,
                "modal test", 60d, 0, enFrameOrientation.NONE, enFrameOrientation.NONE, framerate, enAnalogGain.UNKNOWN,
                enBinning.UNKNOWN, enAcquisitionDevice.UNKNOWN);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var ifa = Ui.Create(path, rp);
            for (int i = 0; i < n; i++)
            {
                var bytes = new byte[w * h];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        bytes[y * w + x] = pixel(i, x, y);
                Assert.Equal(0, ifa.AddImage(new QUAVIREX_Image(bytes, (uint)i, Ui.T0.AddSeconds(i / framerate)), false));
            }
            ifa.UpdateAndCloseImageFile((uint)n);
            return path;
        }
    }
}
