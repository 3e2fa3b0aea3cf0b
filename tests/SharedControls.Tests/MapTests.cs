using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Hierarchy;
using ImageAccess;
using LorraRex;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Common.ComplexTriggers;
using QUAVIREX.Segmentation;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Shared.Controls.Logic_Control;
using Xunit;

namespace SharedControls.Tests
{
    /// <summary>
    /// Jobs of 026 on motion maps, alarm limits and logic blocks, and on rotate, trim, export,
    /// frequency filter and recording information, each on a small recording the test writes
    /// through ImageFileAccess: 64 x 48 pixels, 100 fps, a 16 x 16 square whose bright edge moves
    /// one pixel back and forth at 10 Hz, the rest still.
    /// </summary>
    public class MapTests : IDisposable
    {
        private const ushort W = 64, H = 48;
        private const int N = 64;
        private static readonly Rectangle Square = new Rectangle(24, 16, 16, 16);
        private static readonly DateTime T0 = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "map_" + Guid.NewGuid().ToString("N"));
        private readonly QUAVIREX_log _log;
        private readonly AppSettingsShared _settings = new AppSettingsShared();

        public MapTests()
        {
            Directory.CreateDirectory(_dir);
            _log = new QUAVIREX_log(Path.Combine(_dir, "log.txt"), false);
        }

        public void Dispose() { try { Directory.Delete(_dir, true); } catch (IOException) { } }

        private static RecordingProperties Props()
        {
            return new RecordingProperties(W, H, 0, 0, 100d, 50d, 0d, 1d, 0d, enImageFormat.EightBit, "", "", "", 0, "test", "", "", "1234",
                25.0, 2.0, enDistanceUnits.Meters, 0, enLightingType.UNKNOWN, enAcquisitionMode.NORMAL, enAcquisitionType.UNKNOWN,
                "desc", 60d, 0, enFrameOrientation.NONE, enFrameOrientation.NONE, 100d, enAnalogGain.UNKNOWN,
                enBinning.UNKNOWN, enAcquisitionDevice.UNKNOWN);
        }

        /// <summary>Frame i: grey 40, the square 200 with its left edge at x + (1 at 10 Hz).</summary>
        private static byte[] Frame(int i)
        {
            var b = Enumerable.Repeat((byte)40, W * H).ToArray();
            int shift = Math.Sin(2 * Math.PI * 10 * i / 100.0) >= 0 ? 1 : 0;
            for (int y = Square.Top; y < Square.Bottom; y++)
                for (int x = Square.Left + shift; x < Square.Right; x++)
                    b[y * W + x] = 200;
            return b;
        }

        private string WriteRecording(string name)
        {
            string path = Path.Combine(_dir, name + ".quavirex");
            var ifa = new ImageFileAccess();
            Assert.True(ifa.InitializeImageFile(path, Props()));
            for (uint i = 0; i < N; i++)
                Assert.Equal(0, ifa.AddImage(new QUAVIREX_Image(Frame((int)i), i, T0.AddMilliseconds(10 * i)), false));
            ifa.UpdateAndCloseImageFile(N);
            return path;
        }

        private static ImageFileAccess Open(string path, out RecordingProperties rp)
        {
            var ifa = new ImageFileAccess();
            Assert.Equal(0, ifa.OpenImageFile(path, out rp));
            return ifa;
        }

        private static byte[] ReadFrame(ImageFileAccess ifa, RecordingProperties rp, uint i)
        {
            Assert.Equal(0, ifa.ReadRawImage(i, rp, out DateTime when, out byte[] bytes));
            return bytes;
        }

        /// <summary>The square and a margin (the alarm map is 16 times coarser) as the segmented object of a prediction mask.</summary>
        private static SegmentedObject SquareObject()
        {
            var box = Rectangle.Inflate(Square, 8, 8);
            var mask = new Bitmap(W, H, PixelFormat.Format8bppIndexed);
            var data = mask.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.WriteOnly, mask.PixelFormat);
            var bytes = new byte[data.Stride * H];
            for (int y = box.Top; y < box.Bottom; y++)
                for (int x = box.Left; x < box.Right; x++)
                    bytes[y * data.Stride + x] = 255;
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
            mask.UnlockBits(data);
            var prediction = new SegmentationResult("motor", 0, 1f, box, mask);
            return new SegmentedObject(0, "motor", 0f, Color.Blue, true, new List<SegmentationResult> { prediction }, new List<PointF>(), new List<PointF>())
            { AssetType = enAssetType.Motor, AssetSpeed = 600 };
        }

        [Fact]
        public void MotionMapColoursTheVibratingRegionAndThePaletteSliderRescalesIt()
        {
            string path = WriteRecording("map");
            var ifa = Open(path, out RecordingProperties rp);
            var mmc = MotionMapCalculator.Instance;
            mmc.Initialize(_log, _settings);
            Assert.True(mmc.InitializeCalcs(null, path, ifa, rp));

            Bitmap map = mmc.BuildOverlay();
            Assert.NotNull(map);
            Color inside = map.GetPixel(Square.Left + 1, Square.Top + 8);
            Color outside = map.GetPixel(4, 4);
            Assert.True(inside.A > outside.A, $"square {inside} not coloured above the still background {outside}");

            mmc.ResetBarBitmaps();
            Color low = mmc.GetHorizontalBarBitmap(new PaletteSlider(0, 30)).GetPixel(50, 1);
            mmc.ResetBarBitmaps();
            Color high = mmc.GetHorizontalBarBitmap(new PaletteSlider(60, 100)).GetPixel(50, 1);
            Assert.NotEqual(low, high);
            MotionMapCalculator.Release();
        }

        [Fact]
        public void AlarmLimitFromTheEditorFiresAboveTheObjectsMotionOnlyWhenPassed()
        {
            string path = WriteRecording("alarm");
            var ifa = Open(path, out RecordingProperties rp);
            var prefs = new MotionMapPrefs(_log, enMotMapSpecType.Peak, enMotMapSpecType.Peak, enAmplitudeUnits.Displacement, enAlarmEvalParamType.WaveformPeak)
            { ActiveArea = AlarmEvaluationManager.ALL_OBJECTS };
            Color Evaluate(double alert, double fault)
            {
                var source = SquareObject();
                source.AlarmLimits_WfrmDisp = new SegmentedObjectAlarmLimits(alert, fault);
                source.AlarmLimits_WfrmVel = new SegmentedObjectAlarmLimits(alert, fault);
                var target = SquareObject();
                var editor = new AlarmLimitEditor(_settings);
                editor.SetContext(source);
                editor.UpdateObject(target);          // the limit as the editor writes it
                SegmentedObjectManager.Instance.SegmentedObjects.Clear();
                SegmentedObjectManager.Instance.SegmentedObjects.Add(target);

                var aem = AlarmEvaluationManager.Instance;
                aem.Initialize(_log, _settings);
                aem.SetRecording(ifa, rp);
                Assert.True(aem.CalculateBasis());
                Assert.True(aem.HaveBasis);           // the saved basis is found again
                Color c = aem.FormMap(QUAVIREX.Shared.Controls.enMapType.RawMap, prefs).GetPixel(Square.Left + 8, Square.Top + 8);
                AlarmEvaluationManager.Release();
                return c;
            }

            // the square's peak motion on the alarm map is about 54
            Color fault = Evaluate(5, 10), alert = Evaluate(30, 100), quiet = Evaluate(100, 200);
            Assert.True(fault.A > 0 && fault.R > 100 && fault.G < 50, fault.ToString());                    // red
            Assert.True(alert.A > 0 && alert.R > 100 && alert.G > 100 && alert.B < 50, alert.ToString());   // yellow
            Assert.True(quiet.A > 0 && quiet.G > 100 && quiet.R < 50, quiet.ToString());                    // green
        }

        [Fact]
        public void SegmentedObjectsSavedUnderACommaDecimalCultureReadBackUnderADotOne()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var som = SegmentedObjectManager.Instance;
            try
            {
                var saved = SquareObject();
                saved.Distance = 2.5;
                som.SegmentedObjects.Clear();
                som.SegmentedObjects.Add(saved);
                var xml = new System.Text.StringBuilder();
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                using (var xw = new System.Xml.XmlTextWriter(new StringWriter(xml)))
                    som.SegmentedObjectsToXml(xw);

                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                using (var xr = new System.Xml.XmlTextReader(new StringReader(xml.ToString())))
                    som.SegmentedObjectsFromXml(xr);
                Assert.Equal(2.5, som.SegmentedObjects.Single().Distance, 3);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                som.SegmentedObjects.Clear();
            }
        }

        [Fact]
        public void LogicBlockTakesItsRulesFromItsInputs()
        {
            var sensor = new ExternalSensor("probe", "", 1, Guid.NewGuid(), new Asset("pump", "", 1, Guid.NewGuid(), 0, 1), 0, "sn", "mf", enSensorType.External);
            sensor.TriggerMeasurements.Add(new Measurement(Guid.NewGuid(), "Vel", QUAVIREX.Common.enCalculationType.Spectrum, 5, 500, "mm/s"));
            var lc = new LogicContainer();
            lc.AddToExistingBlock(lc.ContainerLogicBlock, new LogicMeasurement(sensor, sensor.TriggerMeasurements[0]), enSimpleTriggerMathOperator.GreaterThan, 1);
            var deleted = new List<ILogicEntity>();
            using (var form = new Form { Size = new Size(1000, 400) })
            {
                var blc = new LogicControlLibrary.BooleanLogicContainer(le => 7.5f, (s, t) => { }, (s, t) => { }, (e, t) => deleted.Add(e)) { Dock = DockStyle.Fill };
                blc.SetSensors(new List<SensorBase> { sensor });
                form.Controls.Add(blc);
                form.Show();
                blc.LoadLogic(lc, enLogicContainerType.Singular);

                // Add Rule: the first sensor's first measurement > 10, beside the first rule
                All(blc).OfType<Button>().First(b => b.Text == "Add Rule").PerformClick();
                List<ILogicEntity> rules = lc.ContainerLogicBlock.GetListEntities();
                Assert.Equal(2, rules.Count);
                var added = (LogicElement)rules[1];
                Assert.Equal(enSimpleTriggerMathOperator.GreaterThan, added.MathOperator);
                Assert.Equal(10, added.TriggerValue);

                // the AND/OR switch: on combines the rules with OR, off with AND
                var toggle = All(blc).OfType<DevExpress.XtraEditors.ToggleSwitch>().First();
                toggle.EditValue = true;
                Assert.Equal(enComplexTriggerLogicOperator.Or, lc.ContainerLogicBlock.LogicOperator);
                toggle.EditValue = false;
                Assert.Equal(enComplexTriggerLogicOperator.And, lc.ContainerLogicBlock.LogicOperator);

                // the second row's operator and its acquired value become the rule's
                Control row = All(blc).OfType<LogicControlLibrary.BooleanLogicRow>().Last();
                All(row).OfType<ComboBox>().Single(c => c.Name == "comboBoxOperator").SelectedIndex = (int)enSimpleTriggerMathOperator.LessThan;
                All(row).OfType<Button>().Single(b => b.Text == "Acquire Data").PerformClick();
                Assert.Equal(enSimpleTriggerMathOperator.LessThan, added.MathOperator);
                Assert.Equal(7.5, added.TriggerValue, 3);

                // Delete on the first row removes its rule and tells the host
                All(blc).OfType<LogicControlLibrary.BooleanLogicRow>().First().Controls.OfType<Button>().Single(b => b.Text == "Delete").PerformClick();
                Assert.Same(added, Assert.Single(lc.ContainerLogicBlock.GetListEntities()));
                Assert.IsType<LogicElement>(Assert.Single(deleted));
            }
        }

        [Fact]
        public void BandDialogCancelledAfterALimitWasEnteredLeavesTheRulesBand_AndOkKeepsIt()
        {
            // a tach whose reference spectrum (2560 samples/s, 1024 lines) allows 5 to 1280 Hz
            var sensor = new ExternalSensor("tach", "", 1, Guid.NewGuid(), new Asset("pump", "", 1, Guid.NewGuid(), 0, 1), 0, "sn", "mf", enSensorType.Speed_Tach)
            { ReferenceSensor = System.Text.Encoding.UTF8.GetBytes("{\"ReferenceMeasurement\":{\"SampleRate\":2560,\"NumberOfSamples\":1024}}") };
            var measurement = new Measurement(Guid.NewGuid(), "Vel", QUAVIREX.Common.enCalculationType.FIXED_BAND, 5, 500, "mm/s");
            var rule = new LogicElement(Guid.NewGuid(), new LogicMeasurement(sensor, measurement), enSimpleTriggerMathOperator.GreaterThan, 1, 400, 1000);
            foreach (string close in new[] { "&Cancel", "Escape", "&OK" })
                using (var dlg = new LogicControlLibrary.BandInfoDlg("Band", rule))
                {
                    double taken = 0;
                    var edit = new Timer { Interval = 50 };
                    edit.Tick += (s, e) =>
                    {
                        edit.Stop();
                        var low = (TextBox)All(dlg).Single(c => c.Name == "textBoxLow");
                        low.Focus();
                        low.Text = "600";
                        Control high = All(dlg).Single(c => c.Name == "textBoxHigh");
                        high.Focus();   // tabbed away: the limit is taken
                        taken = rule.FrequencyLow;
                        var esc = Message.Create(high.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)Keys.Escape, IntPtr.Zero);
                        if (close == "Escape")
                            high.PreProcessMessage(ref esc);
                        else
                            All(dlg).OfType<Button>().Single(b => b.Text == close).PerformClick();
                    };
                    edit.Start();
                    Assert.Equal(close == "&OK" ? DialogResult.OK : DialogResult.Cancel, dlg.ShowDialog());
                    Assert.Equal(600, taken);
                    Assert.Equal(close == "&OK" ? 600 : 400, rule.FrequencyLow);
                    Assert.Equal(1000, rule.FrequencyHigh);
                }
        }

        internal static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));

        [Fact]
        public void RotateAndTrimWriteNewRecordingsTurnedAndCut()
        {
            string path = WriteRecording("rt");
            var ifa = Open(path, out RecordingProperties rp);

            string trimmed = Path.Combine(_dir, "trim.quavirex");
            Assert.Equal(enResult.Success, new TrimRecordingProcessing(_log).PerformTrim(rp, ifa, trimmed, 10, 19, out string xml));
            var tIfa = Open(trimmed, out RecordingProperties trp);
            Assert.Equal(10u, trp.TotalNumImages);
            Assert.Equal(Frame(10), ReadFrame(tIfa, trp, 0));
            tIfa.CloseImageFile();

            string rotated = WriteRecording("rot");     // rotated in place
            var rIfa = Open(rotated, out RecordingProperties rrp);
            rrp.FrameOrientationRequested = enFrameOrientation.Rotate_90;
            Assert.True(new RotateRecordingInPlace(_log).PerformRotate(rrp, rIfa));
            rIfa.CloseImageFile();
            rIfa = Open(rotated, out rrp);
            Assert.Equal(H, rrp.Width);
            Assert.Equal(W, rrp.Height);
            // a quarter turn clockwise: source (x, y) lands at (H - 1 - y, x) of the H-wide frame
            byte[] src = Frame(0), expected = new byte[src.Length];
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    expected[x * H + (H - 1 - y)] = src[y * W + x];
            Assert.Equal(expected, ReadFrame(rIfa, rrp, 0));
        }

        [Fact]
        public void ExportWritesAnMp4AndAGifWhoseFramesAreTheRecordings()
        {
            string path = WriteRecording("exp");
            var ifa = Open(path, out RecordingProperties rp);
            _settings.VideoDirectory = _dir;
            foreach (var ext in new[] { enExportExtension.Mp4, enExportExtension.GIF })
            {
                // as 018's Analysis_Video opens it: amplified against each frame itself, 25 fps, frames 0..8
                var ev = new ExportVideo(_log, null, new ImageControl(_log, null, null, "test").AnnotationContainer, _settings);
                uint speed = 25;
                ev.InitExport(null, ifa, rp, new ProcessMeanOcv(_log, ifa), null, 0, N - 1, 5.0, 0, null, ref speed, "",
                    0, 8, new Rectangle(0, 0, W, H), false, new Size(W, H), null, null);
                ev.ExportRegion = new Rectangle(0, 0, W, H);
                ev.SetActiveROIs(new List<Roi>());
                ev.BuildAuxBitmaps(enExportVideoSize.Vga360);
                ev.PerformExport(Path.Combine(_dir, "exp.mp4"), enExportType.Video, enOrientation.Portrait, false, null, enPlotType.Wave,
                    enPlotLayout.Single, enOrientation.Portrait, false, false, false, enExportVideoSize.Vga360, enExportVideoBitrate.High,
                    false, false, false, ext, new List<Roi>());
                Assert.Equal(DialogResult.OK, ev.DialogResult);
                ev.GetVideoTargets(out Rectangle tgt, out Rectangle unused);

                // the exported frames decoded back (MP4 through 017's MP4_Import, GIF through System.Drawing)
                var frames = new List<Func<int, int, int>>();
                if (ext == enExportExtension.Mp4)
                {
                    var mp4 = new MP4_Import();
                    Assert.Equal(0, mp4.InitializeImport(ev.GetExportFile(), out int w, out int h, out long hns, out long dur, out bool seek));
                    Assert.Equal(640, w);
                    while (true)
                    {
                        int[] bgra = new int[w * h];
                        if (mp4.ReadFrame(out long ts, ref bgra) != 0) break;
                        frames.Add((x, y) => (bgra[y * w + x] >> 16) & 0xFF);
                    }
                    mp4.ReleaseVideoInput();
                }
                else
                    using (var gif = Image.FromFile(ev.GetExportFile()))
                    {
                        var dim = new FrameDimension(gif.FrameDimensionsList[0]);
                        for (int i = 0; i < gif.GetFrameCount(dim); i++)
                        {
                            gif.SelectActiveFrame(dim, i);
                            var bmp = new Bitmap(gif);
                            frames.Add((x, y) => bmp.GetPixel(x, y).R);
                        }
                    }
                Assert.Equal(8, frames.Count);
                for (int i = 0; i < 8; i++)
                {
                    byte[] expected = Frame(i);
                    // the still background, the square and its moving edge, at their places in the scaled video
                    foreach (var p in new[] { new Point(4, 4), new Point(Square.Left + 8, Square.Top + 8), new Point(Square.Left, Square.Top + 8) })
                        Assert.InRange(frames[i](tgt.X + (2 * p.X + 1) * tgt.Width / (2 * W), tgt.Y + (2 * p.Y + 1) * tgt.Height / (2 * H)),
                            expected[p.Y * W + p.X] - 24, expected[p.Y * W + p.X] + 24);
                }
            }
        }

        [Fact]
        public void FrequencyFilterKeepsTheChosenBand()
        {
            // frames 0..59 (60 samples at 100 fps): the edge's 10 Hz motion and its 30 Hz harmonic on whole lines
            string path = WriteRecording("filt"), filtered = Path.Combine(_dir, "filtered.quavirex");
            var ifa = Open(path, out RecordingProperties rp);
            double[] Edge(ImageFileAccess f, RecordingProperties p) =>
                Enumerable.Range(0, 60).Select(i => (double)ReadFrame(f, p, (uint)i)[20 * W + Square.Left]).ToArray();
            double Amp(double[] x, double hz) => 2.0 / x.Length * Math.Abs(x.Select((v, i) => v * new System.Numerics.Complex(
                Math.Cos(2 * Math.PI * hz * i / 100), -Math.Sin(2 * Math.PI * hz * i / 100))).Aggregate((u, v) => u + v).Magnitude);
            double[] before = Edge(ifa, rp);

            var band = new List<FilterDefinition> { new FilterDefinition(enFilterType.BandPass, 5f, 15f) };
            using (var dlg = new FilterCalculations(_log))
            {
                Assert.Equal(DialogResult.No, dlg.PerformFiltering(rp, ifa, filtered,          // a band above Nyquist leaves nothing
                    new List<FilterDefinition> { new FilterDefinition(enFilterType.HighPass, 60f, 0f) }, false, null, true, 0, 59));
                Assert.Equal(DialogResult.OK, dlg.PerformFiltering(rp, ifa, filtered, band, false, null, true, 0, 59));
            }
            var fIfa = Open(filtered, out RecordingProperties frp);
            Assert.Equal(60u, frp.TotalNumImages);
            double[] after = Edge(fIfa, frp);
            fIfa.CloseImageFile();

            Assert.InRange(Amp(after, 10), 0.9 * Amp(before, 10), 1.1 * Amp(before, 10));    // in band: kept
            Assert.True(Amp(before, 30) > 10 && Amp(after, 30) < 2, $"30 Hz: {Amp(before, 30)} -> {Amp(after, 30)}");  // out of band: removed
        }

        [Fact]
        public void RecordingInformationShowsTheHeadersValues()
        {
            string path = WriteRecording("info");
            var ifa = Open(path, out RecordingProperties rp);
            using (var dlg = new RecordingInfoDlg(enApplication.MotionAmplification, path, rp, ifa, T0, new ImageProvider(), _log,
                       0, enFreqUnits.Hz, enUnitSystem.Metric, null, null, false))
            {
                dlg.Show();
                Assert.Equal(rp.ImageSizeString, dlg.Controls.Find("labelImageSize", true).Single().Text);
                Assert.Equal("desc", dlg.Controls.Find("textDesc", true).Single().Text);
                dlg.Close();
            }
        }

        [Fact]
        public void RecordingInformationInTouchModeSpellChecksTheNotes()
        {
            string path = WriteRecording("infotouch");
            var ifa = Open(path, out RecordingProperties rp);
            using (var dlg = new RecordingInfoDlg(enApplication.MotionAmplification, path, rp, ifa, T0, new ImageProvider(), _log,
                       0, enFreqUnits.Hz, enUnitSystem.Metric, null, null, false, true))
            {
                dlg.Show();
                Control notes = dlg.Controls.Find("textDesc", true).Single();
                notes.Text = "the";
                notes.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Spell Check").PerformClick();
                Assert.Equal("the", notes.Text);
                dlg.Close();
            }
        }

        [Fact]
        public void ManualMarkerFromACalculatedOneNotYetPlacedOnTheImageSitsAtTheLinesMiddle()
        {
            using (var form = new Form { Size = new Size(640, 480) })
            {
                var ic = new ImageControl(_log, null, null, "test") { Dock = DockStyle.Fill };
                form.Controls.Add(ic);
                form.Show();
                Application.DoEvents();
                ic.SetImage(0, T0, Frame(0), W, H, enFrameOrientation.Normal);
                Annotation.Preferences = ic.AnnotationContainer.Preferences;
                ImageZoomPan zp = ic.GetImageZoomPan();

                // a line drawn on the screen, in its container, whose image points are not worked out yet
                var calc = new CalculatedDistanceMarker(zp.ImageToDisplay(new PointF(10, 20)).Value, false)
                { EndPoint = zp.ImageToDisplay(new PointF(30, 20)).Value, Container = ic.AnnotationContainer };
                var manual = new ManualDistanceMarker(calc);
                Assert.Equal(20f, manual.AnchorImage.Value.X, 1);
                Assert.Equal(20f, manual.AnchorImage.Value.Y, 1);
            }
        }

        [Fact]
        public void RegionEditorClosedWithoutOkAndRevertedPutsTheObjectSelectionBack()
        {
            var som = SegmentedObjectManager.Instance;
            som.SegmentedObjects.Clear();
            SegmentedObject motor = SquareObject();
            motor.UsedInMapMask = true;
            som.SegmentedObjects.Add(motor);
            try
            {
                using (var form = new Form { Size = new Size(640, 480) })
                {
                    var ic = new ImageControl(_log, null, null, "test") { Dock = DockStyle.Fill };
                    form.Controls.Add(ic);
                    form.Show();
                    Application.DoEvents();
                    ic.SetImage(0, T0, Frame(0), W, H, enFrameOrientation.Normal);
                    using (var rc = new RegionCreator(new ImageProvider(), ic.AnnotationContainer, ic, enRegionSetType.Mapping))
                    {
                        rc.Show(form);
                        All(rc).OfType<Button>().Single(b => b.Text == "Clear All").PerformClick();
                        Assert.False(som.SegmentedObjects.Single().UsedInMapMask);

                        // closed without OK: No to keeping the changes
                        var answer = new Timer { Interval = 50 };
                        answer.Tick += (s, e) => { foreach (var popup in Application.OpenForms.OfType<RegionEditClosePopup>().ToList()) popup.DialogResult = DialogResult.No; };
                        answer.Start();
                        rc.Close();
                        answer.Stop();
                        Assert.True(som.SegmentedObjects.Single().UsedInMapMask);
                        Assert.False(rc.RegionIsEmpty);
                    }
                }
            }
            finally
            {
                som.SegmentedObjects.Clear();
            }
        }

        /// <summary>A plot manager whose every property has its type's default value.</summary>
        private class DefaultPlotManager : System.Runtime.Remoting.Proxies.RealProxy
        {
            public DefaultPlotManager() : base(typeof(IPlotManager)) { }

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg;
                Type ret = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                return new System.Runtime.Remoting.Messaging.ReturnMessage(ret.IsValueType && ret != typeof(void) ? Activator.CreateInstance(ret) : null,
                    null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void PlotSetupDuringAcquisitionHandsTheUnitsBackUnchangedWhenNothingIsChanged()
        {
            var units = new structAmpUnits
            {
                dispWfrmAmpUnits = enAmplitudeUnits.Displacement, accelWfrmAmpUnits = enAmplitudeUnits.Acceleration,
                dispSpecAmpUnits = enAmplitudeUnits.Displacement, accelSpecAmpUnits = enAmplitudeUnits.Acceleration,
                transAmpUnits = enAmplitudeUnits.Velocity, pathAmpUnits = enAmplitudeUnits.Displacement
            };
            using (var dlg = new PlotSetupOptions((IPlotManager)new DefaultPlotManager().GetTransparentProxy(), true))
            {
                dlg.SetPreferences(units, new[] { enUnitMode.RMS, enUnitMode.Pk, enUnitMode.PkPk }, false, false, 2, true, false, 1f,
                    false, false, false, false, false, false, 1f, true, 0.5, false);
                dlg.GetPreferences(out structAmpUnits back, out enUnitMode[] modes, out bool b1, out bool b2, out int harm, out bool b3,
                    out bool b4, out float revs, out bool b5, out bool b6, out bool b7, out bool b8, out bool b9, out bool b10,
                    out bool b11, out double step, out bool b12);
                Assert.Equal(units.pathAmpUnits, back.pathAmpUnits);
                Assert.False(dlg.AmplitudeUnitsChanged);
            }
        }
    }
}
