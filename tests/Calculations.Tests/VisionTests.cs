// These tests run 021's amplification, stabilisation, turning-speed spectra and 020's alarms on the
// motion map, all of which call libQUAVIREX.Vision.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ImageAccess;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations;
using QUAVIREX.Calculations.MotionMap;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;
using Xunit;

namespace Calculations.Tests
{
    public class VisionTests : IDisposable
    {
        private readonly Recordings _rec = new Recordings();

        public void Dispose() => _rec.Dispose();

        private static double Spot(double x, double y, double cx, double cy) => 20 + 200 * Math.Exp(-((x - cx) * (x - cx) + (y - cy) * (y - cy)) / 18.0);

        /// <summary>Loads n frames of a spot at (32, 24) vibrating 1 px at 10 Hz (100 fps) into the map and calculates it.</summary>
        private static void LoadVibratingSpot(TensorMotionMapManaged map, int w, int h, int n)
        {
            for (int i = 0; i < n; i++)
            {
                var frame = new ushort[w * h];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        frame[y * w + x] = (ushort)(256 * Spot(x, y, 32 + Math.Sin(2 * Math.PI * 10 * i / 100.0), 24));
                Assert.True(map.LoadFrame((uint)i, frame));
            }
            Assert.True(map.CalculateMotionMap(v => 0));
        }

        /// <summary>A segmented object as 009 makes it: a grey mask (white inside rect), kept as a bitmap.</summary>
        private static SegmentationResult Object(string label, Rectangle rect, int w, int h)
        {
            var mask = new Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>(w, h);
            mask.Draw(rect, new Emgu.CV.Structure.Gray(255), -1);
            return new SegmentationResult(label, 1, 0.9f, new[] { rect.Left, rect.Top, rect.Right, rect.Bottom }, mask.Mat);
        }

        [Fact]
        public void PyramidAmplificationMakesASmallShiftLarger()
        {
            // 12-bit frames (0..4095); the full threshold range gives the 8-bit frame.
            const int w = 64, h = 48;
            ushort[] reference = new ushort[w * h], frame = new ushort[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    reference[y * w + x] = (ushort)(16 * Spot(x, y, 32, 24));
                    frame[y * w + x] = (ushort)(16 * Spot(x, y, 32.2, 24));
                }
            var amplified = new byte[w * h];
            var pyramid = new PyramidAmplification();
            pyramid.SetResolution(w, h);
            pyramid.SetLevels(4);
            pyramid.AmplifyFrame(frame, reference, amplified, null, w, h, 10, 0, 0, 4095);
            pyramid.Dispose();

            // The spot's centre of brightness moves from 32.2 towards 32 + 10 * 0.2 = 34.
            double sum = 0, sumX = 0;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    double v = Math.Max(0, amplified[y * w + x] - 20);
                    sum += v;
                    sumX += v * x;
                }
            Assert.InRange(sumX / sum, 33.0, 35.0);
        }

        [Fact]
        public async Task StabilisationRemovesAKnownGlobalShift()
        {
            // A blocky texture; every other frame is shifted 2 px right. The stabilised recording
            // holds still.
            Func<int, int, byte> scene = (x, y) => (byte)(40 + ((x / 6) * 7 + (y / 6) * 13) % 5 * 40);
            string path = _rec.Write("shaky", 64, 48, 40, 30, (i, x, y) => scene(Math.Max(0, x - (i % 2) * 2), y));
            string output = System.IO.Path.Combine(_rec.Dir, "steady.quavirex");
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            var (result, _, _) = await new ImageStabilization(null).PerformStabilizationAsync(rp, ifa, output,
                new List<Rectangle> { new Rectangle(0, 0, 64, 48) }, new StabilizerProperties(), null);
            ifa.CloseImageFile();
            Assert.Equal(Result.Success, result);

            var reader = new ImageFileAccess();
            Assert.Equal(0, reader.OpenImageFile(output, out RecordingProperties outProps));
            Assert.Equal(0, reader.ReadRawImage(10, outProps, out _, out byte[] even));
            Assert.Equal(0, reader.ReadRawImage(11, outProps, out _, out byte[] odd));
            reader.CloseImageFile();
            // Away from the borders the two frames now match within a few grey levels.
            for (int y = 8; y < 40; y++)
                for (int x = 8; x < 56; x++)
                    Assert.InRange(odd[y * 64 + x] - even[y * 64 + x], -12, 12);
        }

        [Fact]
        public void StabilisationSettingsWrittenWithADotReadTheSameOnACommaMachine()
        {
            // The program's appSettings hold f_outlier_ratio = 0.25, and it runs where the decimal separator is a comma.
            string cfg = System.IO.Path.Combine(_rec.Dir, "app.config");
            System.IO.File.WriteAllText(cfg, "<configuration><appSettings><add key=\"f_outlier_ratio\" value=\"0.25\" /></appSettings></configuration>");
            AppDomain program = AppDomain.CreateDomain("stab", null, new AppDomainSetup
                { ApplicationBase = System.IO.Path.GetDirectoryName(typeof(VisionTests).Assembly.Location), ConfigurationFile = cfg });
            program.DoCallBack(LoadStabConfigurationOnACommaMachine);
            float outlierRatio = (float)program.GetData("outlier_ratio");
            AppDomain.Unload(program);
            Assert.Equal(0.25f, outlierRatio);
        }

        private static void LoadStabConfigurationOnACommaMachine()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            IntPtr config = new StabilizeOpenCV(null, null).LoadStabConfiguration(new StabilizerProperties());
            // outlier_ratio follows model (int), lin_prog_motion_est (1 byte), subset (int) and thresh (float).
            AppDomain.CurrentDomain.SetData("outlier_ratio", BitConverter.ToSingle(BitConverter.GetBytes(Marshal.ReadInt32(config, 13)), 0));
            Marshal.FreeHGlobal(config);
        }

        [Fact]
        public void TurningSpeedComesFromTheObjectsMotion()
        {
            Assert.InRange(TurningSpeeds(128, Object("shaft", new Rectangle(20, 12, 24, 24), 64, 48)).Single(), 1230f, 1290f);
        }

        [Fact]
        public void TurningSpeedSkipsAnObjectWithoutACorner()
        {
            // The spot, with a second object on the flat background (no corner), estimated over all
            // frames (procFrames left at 0).
            var rpm = TurningSpeeds(0, Object("shaft", new Rectangle(20, 12, 24, 24), 64, 48),
                Object("wall", new Rectangle(50, 34, 10, 10), 64, 48));
            Assert.InRange(rpm[0], 1230f, 1290f);
            Assert.Equal(0f, rpm[1]);
        }

        /// <summary>
        /// A spot circling at 21 Hz (1260 RPM), 256 frames per second, 128 frames (2 Hz lines: the
        /// tone lies between two lines, as a real one does), estimated for the given objects.
        /// </summary>
        private List<float> TurningSpeeds(int procFrames, params SegmentationResult[] objects)
        {
            string path = _rec.Write("shaft", 64, 48, 128, 256, (i, x, y) => (byte)Spot(x, y,
                32 + 2 * Math.Cos(2 * Math.PI * 21 * i / 256.0), 24 + 2 * Math.Sin(2 * Math.PI * 21 * i / 256.0)));
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            var estimate = new TurningSpeedEstimate(null, ifa, rp);
            Assert.True(estimate.LoadObjects(objects.ToList()));
            for (int i = 0; i < 128; i++)
                Assert.True(estimate.ProcessFrame(i));
            Assert.True(estimate.EstimateTurningSpeed(procFrames));
            ifa.CloseImageFile();
            return estimate.GetTurningSpeedRPM();
        }

        [Fact]
        public void ObjectAlarmFiresAboveItsLimitAndNotBelow()
        {
            // An object vibrating 1 px at 10 Hz in a still scene, 100 fps, 128 frames.
            const int w = 64, h = 48, n = 128;
            var map = new TensorMotionMapManaged(1, n, w, h, 100f, 3.048f, 50f, 5f);
            LoadVibratingSpot(map, w, h, n);

            var region = Object("pump", new Rectangle(24, 16, 16, 16), w, h);
            var low = new ObjectAlarm(1, "pump", region);
            low.NewAlarm(AlarmType.Alert, MeasurementType.Displacement, DirectionType.All, QUAVIREX.AutoAssetAlarm.enCalculationType.SpectrumOverall, 0.001f);
            var high = new ObjectAlarm(2, "pump", region);
            high.NewAlarm(AlarmType.Alert, MeasurementType.Displacement, DirectionType.All, QUAVIREX.AutoAssetAlarm.enCalculationType.SpectrumOverall, 1e6f);

            Assert.Equal(AlarmType.Alert, low.CalculateAlarm(map).Item1);
            Assert.Equal(AlarmType.Normal, high.CalculateAlarm(map).Item1);
            map.Dispose();
        }

        [Fact]
        public void ObjectAlarmFiltersTheMapWithItsKernelSize()
        {
            // As above: an object vibrating 1 px at 10 Hz in a still scene, 100 fps, 128 frames,
            // on the map of an AutoAssetAlarm.
            const int w = 64, h = 48, n = 128;
            var assetAlarm = new AutoAssetAlarm(null, Recordings.Props(w, h, 100), enObjectFindType.Planar, 1, n);
            TensorMotionMapManaged map = assetAlarm.Map;
            LoadVibratingSpot(map, w, h, n);

            var region = Object("pump", new Rectangle(24, 16, 16, 16), w, h);
            var alarm = new ObjectAlarm(1, "pump", region);
            alarm.NewAlarm(AlarmType.Alert, MeasurementType.Displacement, DirectionType.All, QUAVIREX.AutoAssetAlarm.enCalculationType.SpectrumOverall, 1e6f,
                SpatialFilteringType.Gaussian, 5);
            var meas = new AlarmMeasurement(AlarmType.Alert, MeasurementType.Displacement, DirectionType.All, QUAVIREX.AutoAssetAlarm.enCalculationType.SpectrumOverall, 1e6f,
                SpatialFilteringType.Gaussian, 5);
            // The overall composite is reported times sqrt(2).
            var mask = SegmentationPredictor.BitmapToMatMask(region.Mask);
            float k3 = map.CompositeStatistic(TensorMotionMapManaged.CompositeMapType.CompositeOverall, TensorMotionMapManaged.CompositeStatisticType.AbsoluteMax, 0,
                (uint)MeasurementType.Displacement, (uint)DirectionType.All, mask, TensorMotionMapManaged.MapDataPreFilter.PreFilterGaussian, 3) * (float)Math.Sqrt(2);
            float k5 = map.CompositeStatistic(TensorMotionMapManaged.CompositeMapType.CompositeOverall, TensorMotionMapManaged.CompositeStatisticType.AbsoluteMax, 0,
                (uint)MeasurementType.Displacement, (uint)DirectionType.All, mask, TensorMotionMapManaged.MapDataPreFilter.PreFilterGaussian, 5) * (float)Math.Sqrt(2);
            Assert.NotEqual(k3, k5);
            Assert.Equal(k5, alarm.CalculateAlarm(map).Item2, 4);
            Assert.Equal(k5, assetAlarm.CalculateObjectData(meas, region.Mask).Max(), 4);
            map.Dispose();
        }
    }
}
