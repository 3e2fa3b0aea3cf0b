using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Emgu.CV;
using Emgu.CV.Structure;
using ImageAccess;
using QUAVIREX.Common;
using Xunit;

namespace ImageAccess.Tests
{
    /// <summary>
    /// Recordings written and read through ImageFileAccess and the native libDBAccess, each test in
    /// its own temporary folder.
    /// </summary>
    public class RecordingTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ia_" + Guid.NewGuid().ToString("N"));
        private static readonly DateTime T0 = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);

        public RecordingTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { try { Directory.Delete(_dir, true); } catch (IOException) { } }

        private static RecordingProperties Props(ushort w, ushort h, enImageFormat format, enAcquisitionType type = enAcquisitionType.UNKNOWN)
        {
            var rp = new RecordingProperties(w, h, 0, 0, 100d, 50d, 0d, 1d, 0d, format, "", "", "", 0, "test", "", "", "1234",
                25.0, 2.0, enDistanceUnits.INVALID, 0, enLightingType.UNKNOWN, enAcquisitionMode.NORMAL, type,
                "desc", 60d, 0, enFrameOrientation.NONE, enFrameOrientation.NONE, 100d, enAnalogGain.UNKNOWN,
                enBinning.UNKNOWN, enAcquisitionDevice.UNKNOWN);
            return rp;
        }

        private static byte[] Frame8(int n, int seed)
        {
            var b = new byte[n];
            for (int i = 0; i < n; i++) b[i] = (byte)(i * 7 + seed * 31);
            return b;
        }

        /// <summary>Writes n 8-bit frames (i * 250 ms after T0) and closes the recording.</summary>
        private string Write8(string name, ushort w, ushort h, int n)
        {
            string path = Path.Combine(_dir, name + ".quavirex");
            var ifa = new ImageFileAccess();
            Assert.True(ifa.InitializeImageFile(path, Props(w, h, enImageFormat.EightBit)));
            for (uint i = 0; i < n; i++)
                Assert.Equal(0, ifa.AddImage(new QUAVIREX_Image(Frame8(w * h, (int)i), i, T0.AddMilliseconds(250 * i)), false));
            ifa.UpdateAndCloseImageFile((uint)n);
            return path;
        }

        private static void AssertTime(DateTime expected, DateTime actual)
        {
            Assert.True(Math.Abs((expected - actual).TotalMilliseconds) < 1, expected.ToString("o") + " != " + actual.ToString("o"));
        }

        [Theory]
        [InlineData(enImageFormat.EightBit)]
        [InlineData(enImageFormat.SixteenBit)]
        public void RecordingIsWrittenAndReopenedWithHeaderFramesAndTimes(enImageFormat format)
        {
            const ushort w = 6, h = 4;
            const int n = 5;
            string path = Path.Combine(_dir, "rec.quavirex");
            var written = new byte[n][];
            var ifa = new ImageFileAccess();
            Assert.True(ifa.InitializeImageFile(path, Props(w, h, format)));
            for (uint i = 0; i < n; i++)
            {
                QUAVIREX_Image img;
                if (format == enImageFormat.EightBit)
                {
                    img = new QUAVIREX_Image(Frame8(w * h, (int)i), i, T0.AddMilliseconds(250 * i));
                    written[i] = img.Bytes;
                }
                else
                {
                    var words = new ushort[w * h];
                    for (int p = 0; p < words.Length; p++) words[p] = (ushort)(p * 1000 + i * 3);
                    img = new QUAVIREX_Image(words, i, T0.AddMilliseconds(250 * i));
                    written[i] = new byte[words.Length * 2];
                    Buffer.BlockCopy(words, 0, written[i], 0, written[i].Length);
                }
                Assert.Equal(0, ifa.AddImage(img, false));
            }
            ifa.UpdateAndCloseImageFile(n);
            Assert.True(File.Exists(Path.Combine(_dir, "rec", "rec_0001.div")));

            var reader = new ImageFileAccess();
            Assert.Equal(0, reader.OpenImageFile(path, out RecordingProperties rp));
            Assert.Equal(w, rp.Width);
            Assert.Equal(h, rp.Height);
            Assert.Equal(format, rp.ImageFormat);
            Assert.Equal((uint)n, rp.TotalNumImages);
            Assert.Equal("desc", rp.UserDescription);
            Assert.Equal(100d, rp.Framerate);
            for (uint i = 0; i < n; i++)
            {
                Assert.Equal(0, reader.ReadRawImage(i, rp, out DateTime when, out byte[] bytes));
                Assert.Equal(written[i], bytes);
                AssertTime(T0.AddMilliseconds(250 * i), when);
            }
            reader.CloseImageFile();
        }

        [Fact]
        public void RegionOfAPacked12BitFrameIsRead()
        {
            const ushort w = 7, h = 5; // 35 pixels: an odd count, (3 * 35 + 1) / 2 = 53 bytes
            Func<int, int, ushort> value = (x, y) => (ushort)((x * 577 + y * 1031) & 0x0FFF);
            var packed = new byte[(3 * w * h + 1) / 2];
            for (int p = 0; p < w * h; p++)
            {
                int v = value(p % w, p / w), b = p / 2 * 3;
                if (p % 2 == 0) { packed[b] = (byte)(v >> 4); packed[b + 1] |= (byte)((v & 0xF) << 4); }
                else { packed[b + 2] = (byte)(v >> 4); packed[b + 1] |= (byte)(v & 0xF); }
            }
            string path = Path.Combine(_dir, "roi.quavirex");
            var ifa = new ImageFileAccess();
            Assert.True(ifa.InitializeImageFile(path, Props(w, h, enImageFormat.TwelveBit)));
            Assert.Equal(0, ifa.AddImage(new QUAVIREX_Image(packed, 0, T0), false));
            ifa.UpdateAndCloseImageFile(1);

            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            Assert.Equal(0, ifa.ReadImageROI16Bit(0, rp, new Point(2, 1), new Size(3, 3), out Image<Gray, ushort> roi));
            Assert.Equal(3, roi.Width);
            Assert.Equal(3, roi.Height);
            for (int y = 0; y < 3; y++)
                for (int x = 0; x < 3; x++)
                    Assert.Equal(value(x + 2, y + 1), (ushort)roi[y, x].Intensity);
            ifa.CloseImageFile();
        }

        [Fact]
        public void SixteenBitFrameIsReadAsWords()
        {
            const ushort w = 4, h = 2;
            var words = new ushort[w * h];
            for (int p = 0; p < words.Length; p++) words[p] = (ushort)(p * 4000 + 7);
            string path = Path.Combine(_dir, "w16.quavirex");
            var ifa = new ImageFileAccess();
            Assert.True(ifa.InitializeImageFile(path, Props(w, h, enImageFormat.SixteenBit)));
            Assert.Equal(0, ifa.AddImage(new QUAVIREX_Image(words, 0, T0), false));
            ifa.UpdateAndCloseImageFile(1);

            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            var read = new ushort[w * h];
            Assert.Equal(0, ifa.ReadImageWords(0, rp, out DateTime when, read));
            Assert.Equal(words, read);
            AssertTime(T0, when);
            ifa.CloseImageFile();
        }

        [Fact]
        public void StereoPairRecordingIsReadBackPerEye()
        {
            const ushort w = 4, h = 3;
            string path = Path.Combine(_dir, "st.quavirex");
            var ifa = new ImageFileAccess();
            Assert.True(ifa.InitializeImageFile(path, Props(w, h, enImageFormat.EightBit, enAcquisitionType.Stereo)));
            for (uint i = 0; i < 3; i++)
                ifa.AddImagePair(new QUAVIREX_ImagePair(Frame8(w * h, (int)i), Frame8(w * h, 100 + (int)i), i,
                    T0.AddMilliseconds(10 * i), T0.AddMilliseconds(10 * i + 1)), false);
            ifa.UpdateAndCloseImageFile(3);

            var reader = new ImageFileAccess();
            Assert.Equal(0, reader.OpenImageFile(path, out RecordingProperties rp));
            Assert.True(rp.IsStereo);
            Assert.Equal(0, reader.ReadRawImagePair(2, rp, out DateTime tL, out DateTime tR, out byte[] left, out byte[] right));
            Assert.Equal(Frame8(w * h, 2), left);
            Assert.Equal(Frame8(w * h, 102), right);
            AssertTime(T0.AddMilliseconds(20), tL);
            AssertTime(T0.AddMilliseconds(21), tR);
            reader.CloseImageFile();
        }

        [Fact]
        public void HeaderPropertiesAreUpdatedAndReadBack()
        {
            string path = Write8("hdr", 4, 2, 2);
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            rp.FocalLength = 50.0;
            rp.Distance = 3.5;
            rp.UserDescription = "changed";
            ifa.UpdateHeaderProperties(rp);
            ifa.CloseImageFile();

            Assert.Equal(0, new ImageFileAccess().OpenImageFile(path, out RecordingProperties back));
            Assert.Equal(50.0, back.FocalLength);
            Assert.Equal(3.5, back.Distance);
            Assert.Equal("changed", back.UserDescription);
            Assert.Equal(2u, back.TotalNumImages);
        }

        [Fact]
        public void ReferenceFrameIsWrittenAndRead()
        {
            string path = Write8("ref", 4, 2, 3);
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            Assert.False(ifa.FullReferenceFrameExists());
            Assert.Null(ifa.GetReferenceFrame(rp, out _, out _));
            var reference = new ushort[] { 1, 2, 3, 4000, 5, 6, 7, 65535 };
            Assert.Equal(0, ifa.WriteReferenceFrame(reference, (uint)reference.Length, 0, 2, true));
            ifa.CloseImageFile();

            var reader = new ImageFileAccess();
            Assert.Equal(0, reader.OpenImageFile(path, out rp));
            Assert.True(reader.FullReferenceFrameExists());
            Assert.True(File.Exists(Path.Combine(_dir, "ref", "ref.amp")));
            Assert.Equal(reference, reader.GetReferenceFrame(rp, out uint start, out uint stop));
            Assert.Equal(0u, start);
            Assert.Equal(2u, stop);
        }

        [Fact]
        public void MotionBasisFilesAreWrittenAndReadBack()
        {
            string path = Write8("mb", 3, 2, 8);
            Assert.Equal(0, new ImageFileAccess().OpenImageFile(path, out RecordingProperties rp));
            var mba = new MotionBasisAccess(null, path, rp);
            Assert.True(mba.InitializeBasisFile());
            for (uint f = 0; f < 3; f++)
            {
                var mag = new float[6];
                var phs = new sbyte[6];
                for (int p = 0; p < 6; p++) { mag[p] = f + p * 0.5f; phs[p] = (sbyte)(p - 3 * f); }
                Assert.Equal(0, mba.AddPixFreq(mag, phs, f, 1.5f * f));
            }
            mba.UpdateAndCloseFiles(3);

            var reader = new MotionBasisAccess(null, path, rp);
            Assert.Equal((byte)MotionBasisFileHeader.ReadReturnCodes.success, reader.OpenBasisFile(out MotionBasisFileHeader hdr));
            Assert.Equal(3, hdr.TotalPixFreq);
            var m = new float[6];
            var ph = new sbyte[6];
            reader.ReadPixFreq(2, m, ph, out float frequency);
            Assert.Equal(3f, frequency);
            Assert.Equal(new float[] { 2f, 2.5f, 3f, 3.5f, 4f, 4.5f }, m);
            Assert.Equal(new sbyte[] { -6, -5, -4, -3, -2, -1 }, ph);
            reader.CloseBasisFiles();
        }

        [Fact]
        public void UncalibratedBasisIsWrittenAgainAfterItWasOpened()
        {
            string path = Write8("mbu", 3, 2, 8);
            Assert.Equal(0, new ImageFileAccess().OpenImageFile(path, out RecordingProperties rp));
            for (int run = 0; run < 2; run++)
            {
                // Each run opens the basis before adding, as the cube calculation does; the
                // second run finds the chunk files of the first.
                var mba = new MotionBasisAccess_Uncal(null, path, rp);
                if (!mba.BasisFileExists)
                    Assert.True(mba.InitializeBasisFile());
                mba.OpenBasisFile(out MotionBasisFileHeader_Uncal header);
                Assert.Equal(4, header.TotalPixFreq);
                for (uint f = 0; f < 4; f++)
                {
                    var mag = new float[6];
                    for (int p = 0; p < 6; p++) mag[p] = 10 * run + f + p;
                    Assert.Equal(0, mba.AddPixFreq_Uncal(mag, new sbyte[6], f, f));
                }
                mba.UpdateAndCloseFiles(4);
            }

            var reader = new MotionBasisAccess_Uncal(null, path, rp);
            Assert.Equal(0, reader.OpenBasisFile(out _));
            var m = new float[6];
            reader.ReadPixFreq_Uncal(1, m, new sbyte[6], out float frequency);
            Assert.Equal(1f, frequency);
            Assert.Equal(new float[] { 11f, 12f, 13f, 14f, 15f, 16f }, m);
            reader.CloseBasisFiles();
        }

        [Fact]
        public void CircularRecordingRollsOverItsSegments()
        {
            const uint w = 4, h = 2;
            var ring = new CircularRecording();
            ring.SetProperties("cam1", "test", _dir + Path.DirectorySeparatorChar, 3);
            // 8 bytes a frame: a budget of 48 bytes over 3 segments gives 2 frames a segment.
            Assert.True(ring.Create(w, h, 48, enImageFormat.EightBit, 100d));
            for (int i = 0; i < 10; i++)
                ring.AddFrame(Frame8((int)(w * h), i), T0.AddMilliseconds(10 * i));

            // Frames 0-3 went with the two oldest segments; 4-9 remain in three.
            Assert.True(ring.GetStart(out DateTime startDate, out ulong startIdx));
            Assert.True(ring.GetEnd(out DateTime endDate, out ulong endIdx));
            Assert.Equal(4ul, startIdx);
            Assert.Equal(9ul, endIdx);
            AssertTime(T0.AddMilliseconds(40), startDate);
            Assert.Equal(3, Directory.GetFiles(Path.Combine(_dir, "cam1"), "*.quavirex").Length);
            Assert.True(ring.ReadFrame(5, out byte[] bytes, out DateTime when));
            Assert.Equal(Frame8((int)(w * h), 5), bytes);
            AssertTime(T0.AddMilliseconds(50), when);
            ring.Close();

            // Reopened, the frames left on disk are read again.
            var reopened = new CircularRecording();
            Assert.True(reopened.Open(Path.Combine(_dir, "cam1.cdf")));
            Assert.True(reopened.GetStart(out _, out ulong reopenedStart));
            Assert.Equal(4ul, reopenedStart);
            Assert.True(reopened.ReadFrame(5, out byte[] again, out DateTime againWhen));
            Assert.Equal(Frame8((int)(w * h), 5), again);
            AssertTime(T0.AddMilliseconds(50), againWhen);
            reopened.Close();
        }

        [Fact]
        public unsafe void Mp4WrittenByStorageIsReadByImport()
        {
            const int w = 64, h = 48;
            string path = Path.Combine(_dir, "clip.mp4");
            var storage = new MP4_Storage();
            Assert.Equal(0, storage.InitializeExport(path, w, h, 10, 2000000));
            var frame = new byte[w * h * 4];
            for (int i = 0; i < frame.Length; i += 4) { frame[i] = 40; frame[i + 1] = 120; frame[i + 2] = 200; }
            for (int f = 0; f < 5; f++)
                Assert.Equal(0, storage.AddFrame(frame));
            storage.FinalizeExport();

            var import = new MP4_Import();
            Assert.Equal(0, import.InitializeImport(path, out int width, out int height, out long hnsPerFrame, out long hnsDuration, out bool canSeek));
            Assert.Equal(w, width);
            Assert.Equal(h, height);
            Assert.Equal(1000000L, hnsPerFrame);
            var bmp = new Bitmap(w, h, PixelFormat.Format32bppRgb);
            Assert.Equal(0, import.ReadFrame(out long timeStamp, ref bmp));
            Assert.Equal(0L, timeStamp);
            Color c = bmp.GetPixel(w / 2, h / 2);
            Assert.InRange(c.B, 30, 50);
            Assert.InRange(c.G, 110, 130);
            Assert.InRange(c.R, 190, 210);
            import.ReleaseVideoInput();
        }

        [Fact]
        public void OpeningAFileThatIsNotARecordingReportsUnknownVersion()
        {
            string path = Path.Combine(_dir, "notes.quavirex");
            File.WriteAllText(path, "these are not the frames you are looking for");
            Assert.Equal(1, new ImageFileAccess().OpenImageFile(path, out RecordingProperties rp)); // 1: unknown version
            Assert.Null(rp);
        }
    }
}
