using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using Xunit;

namespace Calculations.Tests
{
    /// <summary>
    /// Jobs of 021 on recordings the tests write: displacement of an ROI, frame-time scan, a
    /// band-pass filtered recording (native CalculationsOptimized), stereo Z and live amplification.
    /// </summary>
    public class RecordingCalcTests : IDisposable
    {
        private readonly Recordings _rec = new Recordings();

        public void Dispose() => _rec.Dispose();

        [Fact]
        public async Task RoiDisplacementFollowsAKnownShiftInPixelsAndMils()
        {
            // A bright spot moving right by 1 px per frame on a dark background.
            string path = _rec.Write("disp", 64, 48, 8, 100, (i, x, y) => (byte)(20 + 200 * Math.Exp(-((x - 28.0 - i) * (x - 28.0 - i) + (y - 24.0) * (y - 24.0)) / 18.0)));
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            // The camera model "IL5" has 5 um pixels; with a 50 mm lens at 10 ft that is
            // 10 * 12000 * 0.005 / 50 = 12 mils per pixel.
            Assert.Equal(5.0, rp.PixelSize);
            rp.FocalLength = 50.0;

            var calc = new ProcessDisplacement(null);
            Result result = await calc.PerformCalculationsAsync(ifa, rp, new Rectangle(16, 10, 32, 28), 10.0, "here", enDistanceUnits.ft,
                enROICalculationMode.Automatic, 0, 0, 7, enHighPassFilter.None, null);

            Assert.Equal(Result.Successful, result);
            calc.GetWaveform(out float[] x, out float[] y, out bool[] errors, out double distance, out _, out _);
            Assert.Equal(10.0, distance);
            // The waveform has its mean taken out and DisplacementCalcs' correction factor (0.93)
            // applied: successive frames differ by 12 * 0.93 = 11.16 mils.
            for (int i = 1; i < 8; i++)
            {
                Assert.False(errors[i]);
                Assert.InRange(x[i] - x[i - 1], 11.0, 11.3);
                Assert.InRange(y[i], -0.5, 0.5);
            }

            // With the 10 Hz high-pass filter the stored waveform is the filtered one (its mean taken out).
            var filtered = new ProcessDisplacement(null);
            Assert.Equal(Result.Successful, await filtered.PerformCalculationsAsync(ifa, rp, new Rectangle(16, 10, 32, 28), 10.0, "here", enDistanceUnits.ft,
                enROICalculationMode.Automatic, 0, 0, 7, enHighPassFilter.TenHz, null));
            ifa.CloseImageFile();
            filtered.GetWaveform(out float[] fx, out _, out _, out _, out _, out _);
            float[] hp = WaveformHelper.HighPassFilter(enHighPassFilter.TenHz, x);
            for (int i = 0; i < 8; i++)
                Assert.InRange(fx[i] - (hp[i] - hp.Average()), -0.05, 0.05);
        }

        [Fact]
        public void AutomaticRoiCornersAreTheCornersOfBrightSquares()
        {
            // The Automatic mode's corner step on two bright 12 px squares on a black ground: the
            // Harris response, stretched to 8 bits, peaks 1 px inside each square's four corners.
            var image = new Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>(64, 64);
            image.Draw(new Rectangle(10, 10, 12, 12), new Emgu.CV.Structure.Gray(220), -1);
            image.Draw(new Rectangle(38, 36, 12, 12), new Emgu.CV.Structure.Gray(220), -1);
            Assert.True(DisplacementCalcs.FindCorners(image, new Rectangle(0, 0, 64, 64), out PointF[] corners, true));
            Assert.Equal(new[] { "11,11", "20,11", "11,20", "20,20", "39,37", "48,37", "39,46", "48,46" },
                corners.OrderBy(p => p.Y).ThenBy(p => p.X).Select(p => p.X + "," + p.Y));
        }

        [Fact]
        public async Task ShaftDisplacementOnAFrameRangeFollowsThoseFrames_AndARangePastTheLastFrameFails()
        {
            // A long dark line, sloping 1 px down every 10 px, still until frame 4, then moving down 1 px per frame.
            string path = _rec.Write("shaft", 160, 64, 12, 100, (i, x, y) =>
                (byte)(x >= 10 && x < 150 ? 220 - 190 * Math.Exp(-Math.Pow(y - 18 - (x - 10) / 10.0 - Math.Max(0, i - 4), 2) / 18.0) : 220));
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            rp.FocalLength = 50.0;

            var calc = new ProcessDisplacement(null);
            Result result = await calc.PerformCalculationsAsync(ifa, rp, new Rectangle(0, 0, 160, 64), 10.0, "here", enDistanceUnits.ft,
                enROICalculationMode.Horizontal, 0, 4, 9, enHighPassFilter.None, null);
            // Frames 4..12 of the 12 (0..11): the last cannot be read, and the run fails instead of returning zeros.
            await Assert.ThrowsAnyAsync<Exception>(() => new ProcessDisplacement(null).PerformCalculationsAsync(ifa, rp, new Rectangle(0, 0, 160, 64), 10.0, "here",
                enDistanceUnits.ft, enROICalculationMode.Horizontal, 0, 4, 12, enHighPassFilter.None, null));
            ifa.CloseImageFile();

            Assert.Equal(Result.Successful, result);
            calc.GetWaveform(out _, out float[] y, out _, out _, out _, out _);
            // Frames 4..9, each 1 px (12 mils at 10 ft, 5 um, 50 mm) lower than the one before;
            // the dense flow finds a little less than the whole pixel.
            Assert.Equal(6, y.Length);
            for (int i = 1; i < 6; i++)
                Assert.InRange(y[i - 1] - y[i], 4.0, 14.0);
        }

        [Fact]
        public async Task TransientTrackingKeepsFramesAfterTheTargetIsLostOutOfTheSegments()
        {
            // A spot swinging 2 px across for 30 frames, then gone (an even grey) for the other 70.
            string path = _rec.Write("lost", 64, 48, 100, 100, (i, x, y) =>
            {
                double dx = x - 32 - 2 * Math.Sin(2 * Math.PI * i / 10.0), dy = y - 24;
                return (byte)(i < 30 ? 20 + 200 * Math.Exp(-(dx * dx + dy * dy) / 18.0) : 20);
            });
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));

            var calc = new ProcessTransDispl(null);
            Assert.Equal(Result.Success, await calc.PerformCalculations(ifa, rp, 0, enFeatureType.BestSingleCorner, 20, 0.03, 15, 2, 1, new Point(16, 8), new Size(32, 32),
                new[] { new PointF(16, 16) }, null, 10.0, "here", enDistanceUnits.ft, 50.0, 5.0, null));
            ifa.CloseImageFile();

            // Tracking stops once the target is lost for more than ten frames; the frames after
            // that were never tracked, so they are errors and no segment holds them.
            calc.GetData(out _, out _, out bool[] error);
            calc.GetPathData(out _, out _, out TransPathSegment[] segments, out int active);
            Assert.All(error.Skip(45), Assert.True);
            Assert.Equal(0, active);
            Assert.True(Assert.Single(segments).DataEndIdx < 31);
        }

        [Fact]
        public async Task FrameTimeScanFindsTheDroppedFrame()
        {
            // 100 fps, with frame 5 onwards one period late: one drop.
            string path = _rec.Write("times", 8, 4, 10, 100, (i, x, y) => (byte)i, i => (i < 5 ? i : i + 1) / 100.0);
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));

            var scan = new ScanFrameTimes(null);
            Assert.Equal(Result.Success, await scan.PerformScan(ifa, rp, null));
            ifa.CloseImageFile();

            scan.Results(out float expected, out float[] times, out float avg, out float min, out float max, out int drops, out List<uint> dropIdx,
                out _, out _, out _, out _, out _, out _);
            Assert.Equal(10f, expected, 3);
            Assert.Equal(1, drops);
            Assert.Equal(20f, max, 1);
        }

        [Fact]
        public async Task BandpassFilteredRecordingKeepsTheInBandMotionOnly()
        {
            // 128 frames at 128 fps (1 Hz bins); every pixel carries 8 Hz and 40 Hz flicker.
            Func<int, double> inBand = i => 40 * Math.Sin(2 * Math.PI * 8 * i / 128.0);
            string src = _rec.Write("src", 8, 4, 128, 128, (i, x, y) => (byte)Math.Round(128 + inBand(i) + 40 * Math.Sin(2 * Math.PI * 40 * i / 128.0)));
            string dst = System.IO.Path.Combine(_rec.Dir, "dst.quavirex");

            var filter = new FilterOptimized(null, v => { });
            Assert.True(filter.InitFilter(src, dst, -1, -1));
            Assert.Equal(0, filter.PushFilter(2, 5f, 12f));
            Assert.Equal(Result.OK, await filter.ProcessImagesAsync());
            FilterOptimized.DestroyFilteredRecording();

            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(dst, out RecordingProperties rp));
            Assert.Equal(128u, rp.TotalNumImages);
            for (uint i = 0; i < 128; i++)
            {
                Assert.Equal(0, ifa.ReadRawImage(i, rp, out _, out byte[] frame));
                Assert.All(frame, p => Assert.InRange(p - (128 + inBand((int)i)), -2.0, 2.0));
            }
            ifa.CloseImageFile();
        }

        [Fact]
        public unsafe void StereoDisplacementZKeepsTheCommonMotionOfBothCameras()
        {
            // Left and right x tracks of one feature: the disparity (left - right) changes by
            // 2 px at 8 Hz as the depth changes; the left track also has 30 Hz noise of its own.
            const int n = 256;
            const float fs = 256;
            float[] left = Enumerable.Range(0, n).Select(i => (float)(100 + Math.Sin(2 * Math.PI * 8 * i / n) + 0.3 * Math.Sin(2 * Math.PI * 30 * i / n))).ToArray();
            float[] right = Enumerable.Range(0, n).Select(i => (float)(60 - Math.Sin(2 * Math.PI * 8 * i / n))).ToArray();
            int bins = n / 2 + 1;
            float[] specL = new float[bins], specR = new float[bins], normL = new float[bins], normR = new float[bins], normCoef = new float[bins];
            float[] z = new float[n], noise = new float[n];
            int[] common = { 8 }, allowed = new int[1];
            float[] commonFreq = { 8f };
            int outBins;
            float sigmaL, sigmaR;
            fixed (float* pL = left, pR = right, pSL = specL, pSR = specR, pNL = normL, pNR = normR, pNC = normCoef, pZ = z, pN = noise, pCF = commonFreq)
            fixed (int* pC = common, pA = allowed)
            {
                Assert.Equal(0, StereoDispCalcs.normalizeSpectrum(pL, pR, n, fs, pSL, pSR, pNL, pNR, pNC, &outBins));
                Assert.Equal(bins, outBins);
                Assert.Equal(0, StereoDispCalcs.ComputeDisplacementZ(pL, pR, n, fs, pZ, pN, pC, pCF, 1, true, pA, pNC, pNL, pNR, bins,
                    pC, 1, pC, 1, &sigmaL, &sigmaR));
            }
            Assert.Equal(1, allowed[0]);
            for (int i = 0; i < n; i++)
                Assert.Equal(40 + 2 * Math.Sin(2 * Math.PI * 8 * i / n), z[i], 2);
        }

        [Fact]
        public void LiveAmplificationMakesASmallFlickerLarger()
        {
            // 100 fps with 25 Hz of interest: a window of 12 frames; a patch flickers +-2 grey levels.
            const int w = 16, h = 8;
            var ma = new MAEvaluator();
            ma.SetParameters(100, 25, w, h, 10, false);
            bool available = false;
            ma.SetFrameAvailableCallBack(() => available = true);
            byte[] last = null;
            for (int i = 0; i < 12; i++)
            {
                last = Enumerable.Range(0, w * h).Select(p => (byte)(p % w < 8 ? (i % 2 == 0 ? 118 : 122) : 60)).ToArray();
                ma.AddFrame(last);
            }
            Assert.True(available);

            Bitmap amplified = ma.GetAmplifiedFrame();
            // The last frame is 122 against a mean of 120: 122 + 10 * 2 = 142; the still part stays.
            Assert.Equal(142, amplified.GetPixel(2, 3).R);
            Assert.Equal(60, amplified.GetPixel(12, 3).R);
            ma.Cleanup();
        }

        [Fact]
        public void LiveAmplificationOfABrightSceneOverTheDefaultWindowKeepsItsMean()
        {
            // 30 fps with 0.5 Hz of interest: a window of 180 frames of a bright scene flickering
            // 198/202; their sum (36000) is above what 16 bits hold.
            const int w = 16, h = 8;
            var ma = new MAEvaluator();
            ma.SetParameters(30, 0.5, w, h, 10, false);
            for (int i = 0; i < 180; i++)
                ma.AddFrame(Enumerable.Repeat((byte)(i % 2 == 0 ? 198 : 202), w * h).ToArray());

            // The last frame is 202 against a mean of 200: 202 + 10 * 2 = 222.
            Bitmap amplified = ma.GetAmplifiedFrame();
            Assert.Equal(222, amplified.GetPixel(2, 3).R);
            ma.Cleanup();
        }
    }
}
