using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ImageAccess;
using LorraRex;
using QUAVIREX.Common;
using RecordingViewer;
using Xunit;

namespace Viewer.Tests
{
    /// <summary>
    /// The processing jobs of the viewer, each opened as the main window's handler
    /// opens it, on a recording the test writes; dialogs and message boxes are answered as a user
    /// would.
    /// </summary>
    public class ProcessingTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "vp_" + Guid.NewGuid().ToString("N"));
        private readonly QUAVIREX_log _logger;
        private const ushort W = 32, H = 24;
        private const int N = 64;
        private const double Fps = 64;

        public ProcessingTests()
        {
            Directory.CreateDirectory(_dir);
            _logger = new QUAVIREX_log(Path.Combine(_dir, "Debug.log"), true);
        }

        public void Dispose() { try { Directory.Delete(_dir, true); } catch (IOException) { } }

        #region recording

        /// <summary>
        /// A recording (64 frames at 64 fps; 12-bit unless told) of overlapping rectangles whose
        /// brightness swings at 10 Hz (20 grey levels of 8 bits) and at 25 Hz (5 levels), or, with
        /// shake, that swing sideways by up to 3 pixels instead; when withReference, the mean frame
        /// is written as the MA reference frame.
        /// </summary>
        private string Write(bool withReference = false, ushort w = W, ushort h = H, enImageFormat format = enImageFormat.Raw_12, bool shake = false, string name = "rec")
        {
            string path = Path.Combine(_dir, name + ".quavirex");
            var ifa = Ui.Create(path, Ui.Props(w, h, format, Fps));
            var sum = new double[w * h];
            var rnd = new Random(5);
            var texture = new int[w * h];
            for (int r = 0; r < w * h / 40; r++)
            {
                int x0 = rnd.Next(w), y0 = rnd.Next(h), rw = rnd.Next(2, 12), rh = rnd.Next(2, 12), v = rnd.Next(-60, 60);
                for (int y = y0; y < Math.Min(h, y0 + rh); y++)
                    for (int x = x0; x < Math.Min(w, x0 + rw); x++)
                        texture[y * w + x] += v;
            }
            for (uint i = 0; i < N; i++)
            {
                var words = new ushort[w * h];
                int dx = shake ? (int)Math.Round(3 * Math.Sin(2 * Math.PI * i / 8)) : 0;
                double s = shake ? 0 : 20 * Math.Sin(2 * Math.PI * 10 * i / Fps) + 5 * Math.Sin(2 * Math.PI * 25 * i / Fps);
                for (int p = 0; p < words.Length; p++)
                {
                    int x = Math.Max(0, Math.Min(w - 1, p % w - dx));
                    words[p] = (ushort)((Math.Max(40, Math.Min(200, 120 + texture[p - p % w + x])) + s) * 16);
                    sum[p] += words[p];
                }
                var img = format == enImageFormat.EightBit ? new QUAVIREX_Image(words.Select(v => (byte)(v >> 4)).ToArray(), i, Ui.T0.AddMilliseconds(1000 / Fps * i))
                    : format == enImageFormat.SixteenBit ? new QUAVIREX_Image(words, i, Ui.T0.AddMilliseconds(1000 / Fps * i))
                    : new QUAVIREX_Image(LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesTwelve(w, h, words), i, Ui.T0.AddMilliseconds(1000 / Fps * i));
                Assert.Equal(0, ifa.AddImage(img, false));
            }
            ifa.UpdateAndCloseImageFile(N);
            if (withReference)
            {
                var reference = sum.Select(v => (ushort)Math.Round(v / N)).ToArray();
                var wr = new ImageFileAccess();
                Assert.Equal(0, wr.OpenImageFile(path, out _));
                Assert.Equal(0, Ui.Quiet(() => wr.WriteReferenceFrame(reference, (uint)reference.Length, 0, N - 1, true)));
                wr.CloseImageFile();
            }
            return path;
        }

        /// <summary>The recording opened as the main window's OpenFile opens it.</summary>
        private ImageFileAccess Open(string path, out RecordingProperties recProps)
        {
            var ifa = new ImageFileAccess(_logger);
            Assert.Equal(0, ifa.OpenImageFile(path, out recProps));
            return ifa;
        }

        #endregion recording

        #region tests

        /// <summary>Mean absolute difference of frames a and b (12-bit words) inside a margin of 8 pixels.</summary>
        private static double InnerDiff(ImageFileAccess ifa, RecordingProperties rp, uint a, uint b)
        {
            ifa.ReadImage(a, rp, out DateTime _, out ushort[] wa, false);
            ifa.ReadImage(b, rp, out DateTime _, out ushort[] wb, false);
            return Enumerable.Range(0, wa.Length).Where(p => p % rp.Width >= 8 && p % rp.Width < rp.Width - 8 && p / rp.Width >= 8 && p / rp.Width < rp.Height - 8)
                .Average(p => Math.Abs(wa[p] - wb[p]));
        }

        [Theory]
        [InlineData(enImageFormat.EightBit)]
        [InlineData(enImageFormat.SixteenBit)]
        public void StabilizeAlignsEveryFrameWithTheFirst(enImageFormat format)
        {
            string path = Write(w: 160, h: 120, format: format, shake: true);
            var ifaIn = Open(path, out var rp);
            var texts = Ui.Run(() => Stabilization.StabilizeFrames(rp, path, ifaIn, new ImageFileAccess()), f => DialogResult.OK);
            Assert.Contains("Stabilization complete.", texts);
            // Frame 2 lies 3 pixels right of frame 0; stabilised (12-bit words) it lies on frame 0, which is kept
            // as its display values.
            Assert.InRange(InnerDiff(ifaIn, rp, 2, 0), 200, 1000);
            var ifa = Open(Path.Combine(_dir, "rec_stab.quavirex"), out var rpOut);
            Assert.Equal((uint)N, rpOut.TotalNumImages);
            Assert.InRange(InnerDiff(ifa, rpOut, 2, 0), 0, 40);
            ifaIn.ReadImage(0, rp, out DateTime _, out ushort[] _, true, out byte[] display);
            ifa.ReadImage(0, rpOut, out DateTime _, out ushort[] output, false);
            ifa.CloseImageFile();
            Assert.Equal(display.Select(v => v << 4), output.Select(v => (int)v));
        }

        [Fact]
        public void StabilizeKeepsAFrameWithoutMatchesAsItIs()
        {
            // Frame 0 is textured, frame 1 flat grey (as a blurred frame): no homography is found for frame 1.
            string path = Path.Combine(_dir, "flat.quavirex");
            var writer = Ui.Create(path, Ui.Props(160, 120, enImageFormat.EightBit, Fps));
            for (uint i = 0; i < 2; i++)
                Assert.Equal(0, writer.AddImage(new QUAVIREX_Image(Enumerable.Range(0, 160 * 120).Select(p => (byte)(i == 0 ? Ui.Value(p, 0, 160) >> 4 : 128)).ToArray(), i, Ui.T0.AddMilliseconds(1000 / Fps * i)), false));
            writer.UpdateAndCloseImageFile(2);
            var ifaIn = Open(path, out var rp);
            var texts = Ui.Run(() => Stabilization.StabilizeFrames(rp, path, ifaIn, new ImageFileAccess()), f => DialogResult.OK);
            Assert.Contains("Stabilization complete.", texts);
            var ifa = Open(Path.Combine(_dir, "flat_stab.quavirex"), out var rpOut);
            Assert.Equal(2u, rpOut.TotalNumImages);
            ifaIn.ReadImage(1, rp, out DateTime _, out ushort[] _, true, out byte[] display);
            ifa.ReadImage(1, rpOut, out DateTime _, out ushort[] output, false);
            ifa.CloseImageFile();
            Assert.Equal(display.Select(v => v << 4), output.Select(v => (int)v));
        }

        [Theory]
        [InlineData(enImageFormat.EightBit)]
        [InlineData(enImageFormat.SixteenBit)]
        public void FlickerWritesTheEvenedRecordingAndShowsTheComparison(enImageFormat format)
        {
            string path = Write(format: format);
            var ifaIn = Open(path, out var rp);
            int compared = 0;
            var texts = Ui.Run(() => Flicker.RemoveFlicker(rp, path, ifaIn, new ImageFileAccess()),
                f => f is FlickerCompare && ++compared == 2 ? DialogResult.Cancel : DialogResult.OK);
            Assert.Equal(2, compared);
            Assert.Contains("Flicker reduction complete.", texts);
            // Frames 0 and 1 differ by 20 grey levels: the corrected ones lie on the mean level of all frames.
            double level = Enumerable.Range(0, N).Average(i =>
            {
                ifaIn.ReadImage((uint)i, rp, out DateTime _, out ushort[] words, false);
                return words.Average(v => (double)v);
            });
            var ifa = Open(Path.Combine(_dir, "rec_flk.quavirex"), out var rpOut);
            ifa.ReadImage(0, rpOut, out DateTime _, out ushort[] a, false);
            ifa.ReadImage(1, rpOut, out DateTime _, out ushort[] b, false);
            ifa.CloseImageFile();
            Assert.InRange(Math.Abs(a.Average(v => (double)v) - level) / 16, 0, 0.5);
            Assert.InRange(Math.Abs(b.Average(v => (double)v) - level) / 16, 0, 0.5);
        }

        /// <summary>Mean over the pixels of frame a minus frame b.</summary>
        private static double MeanDiff(ImageFileAccess ifa, RecordingProperties rp, uint a, uint b)
        {
            ifa.ReadImage(a, rp, out DateTime _, out ushort[] wa, false);
            ifa.ReadImage(b, rp, out DateTime _, out ushort[] wb, false);
            return wa.Zip(wb, (x, y) => (double)x - y).Average();
        }

        /// <summary>The filtering window on the recording, as buttonFilter_Click opens it.</summary>
        private FreqBasedFiltering ShowFiltering(ImageFileAccess ifaIn, RecordingProperties rp, string path)
        {
            var fbf = new FreqBasedFiltering(_logger);
            fbf.Show();
            fbf.SetProperties(ifaIn, rp, path);
            return fbf;
        }

        [Theory]
        [InlineData(enImageFormat.EightBit)]
        [InlineData(enImageFormat.SixteenBit)]
        public void FilterKeepsTheMotionAboveTheCutoffAmplifiedAndSavesIt(enImageFormat format)
        {
            string path = Write(withReference: true, format: format);
            var ifaIn = Open(path, out var rp);
            FreqBasedFiltering fbf = null;
            // As buttonFilter_Click, then Calculate (high-pass 20 Hz, factor 10) and Save.
            var texts = Ui.Run(() =>
            {
                fbf = ShowFiltering(ifaIn, rp, path);
                Ui.Field<Button>(fbf, "buttonRecalculate").PerformClick();
                Ui.Field<Button>(fbf, "buttonSave").PerformClick();
            }, f => null);
            Ui.Invoke(() => fbf.Close());
            Assert.StartsWith("Filtering Complete - 64 Images", texts[0]);
            Assert.Equal("Save complete.", texts[1]);
            // The high-pass removes the 10 Hz swing and keeps the 25 Hz one (80 in 12 bits), amplified
            // ten times: frame 1 lies 800 * sin(2 pi 25 / 64) = 507 above frame 0.
            var ifa = Open(Path.Combine(_dir, "rec_filt.quavirex"), out var rpOut);
            Assert.Equal((uint)N, rpOut.TotalNumImages);
            Assert.InRange(MeanDiff(ifa, rpOut, 1, 0), 450, 560);
            ifa.CloseImageFile();
        }

        [Fact]
        public void FilterNoneShowsThePixelsWaveformUnfiltered()
        {
            string path = Write(withReference: true);
            var ifaIn = Open(path, out var rp);
            FreqBasedFiltering fbf = null;
            // Filter type None, Calculate, then Display Waveform of pixel (0, 0).
            Ui.Run(() =>
            {
                fbf = ShowFiltering(ifaIn, rp, path);
                Ui.Field<ComboBox>(fbf, "comboFilterType").SelectedIndex = 0;
                Ui.Field<Button>(fbf, "buttonRecalculate").PerformClick();
                Ui.Field<Button>(fbf, "buttonDisplayWfrm").PerformClick();
            }, f => null);
            var fwd = Ui.Field<FilteredWfrmDisplay>(fbf, "_fwd");
            var series = Ui.Field<DevExpress.XtraCharts.ChartControl>(fwd, "chartControlWfrm").Series;
            Ui.Invoke(() => { fwd.Close(); fbf.Close(); });
            // The filtered trace is the original one: both swings (20 and 5 grey levels, 320 and 80 in 12 bits) kept.
            Assert.Equal(N, series[1].Points.Count);
            Assert.Equal(series[0].Points.Select(p => p.Values[0]), series[1].Points.Select(p => p.Values[0]));
            Assert.InRange(series[1].Points.Max(p => p.Values[0]) - series[1].Points.Min(p => p.Values[0]), 600, 800);

            // A pixel typed past the frame's edge shows the edge pixel's waveform.
            Ui.Run(() =>
            {
                fbf = ShowFiltering(ifaIn, rp, path);
                Ui.Field<Button>(fbf, "buttonRecalculate").PerformClick();
                Ui.Field<TextBox>(fbf, "textBoxWfrmX").Text = "1000";
                typeof(FreqBasedFiltering).GetMethod("textBoxWfrmX_Leave", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(fbf, new object[] { null, EventArgs.Empty });
            }, f => null);
            Assert.Equal((W - 1).ToString(), Ui.Field<TextBox>(fbf, "textBoxWfrmX").Text);
            Ui.Invoke(() => { Ui.Field<FilteredWfrmDisplay>(fbf, "_fwd").Close(); fbf.Close(); });
        }

        [Fact]
        public void FilterPlaysAndSavesOnlyAFinishedRunWithItsFrameTimes()
        {
            string path = Write(withReference: true);
            var ifaIn = Open(path, out var rp);
            var times = Enumerable.Range(0, N).Select(i => { ifaIn.ReadImage((uint)i, rp, out DateTime t, out ushort[] _, false); return t; }).ToList();
            FreqBasedFiltering fbf = null;
            bool playedBeforeRun = true, playedAfterRun = false;
            var texts = Ui.Run(() =>
            {
                fbf = ShowFiltering(ifaIn, rp, path);
                var timer = Ui.Field<System.Windows.Forms.Timer>(fbf, "_playbackTimer");
                // Play and Save before a Calculate: there is nothing to play or to save yet.
                Ui.Field<Button>(fbf, "buttonPlay").PerformClick();
                playedBeforeRun = timer.Enabled;
                timer.Stop();
                Ui.Field<Button>(fbf, "buttonSave").PerformClick();
                Ui.Field<Button>(fbf, "buttonRecalculate").PerformClick();
                Ui.Field<Button>(fbf, "buttonPlay").PerformClick();
                playedAfterRun = timer.Enabled;
                Ui.Field<Button>(fbf, "buttonPause").PerformClick();
                // The recording can no longer be read: the second run is aborted, and Save writes the first run's frames.
                ifaIn.CloseImageFile();
                Ui.Field<Button>(fbf, "buttonRecalculate").PerformClick();
                Ui.Field<Button>(fbf, "buttonSave").PerformClick();
            }, f => null);
            Ui.Invoke(() => fbf.Close());
            Assert.False(playedBeforeRun);
            Assert.True(playedAfterRun);
            Assert.StartsWith("Filtering Complete - 64 Images", texts[0]);
            Assert.Equal(new[] { "Calculations aborted.", "Save complete." }, texts.Skip(texts.Count - 2));
            var ifa = Open(Path.Combine(_dir, "rec_filt.quavirex"), out var rpOut);
            // The saved frames keep the recording's times (written and read back to the microsecond).
            Assert.All(Enumerable.Range(0, N), i => { ifa.ReadImage((uint)i, rpOut, out DateTime t, out ushort[] _, false); Assert.InRange((t - times[i]).TotalMilliseconds, -0.01, 0.01); });
            Assert.InRange(MeanDiff(ifa, rpOut, 1, 0), 450, 560);
            ifa.CloseImageFile();
        }

        [Fact]
        public void FilterGivenAnotherRecordingAfterARun_NeitherPlaysNorSavesThatRunsFrames()
        {
            string path = Write(withReference: true), other = Write(withReference: true, w: W / 2, h: H / 2, name: "other");
            var ifaIn = Open(path, out var rp);
            var ifaOther = Open(other, out var rpOther);
            FreqBasedFiltering fbf = null;
            bool playing = true;
            var texts = Ui.Run(() =>
            {
                fbf = ShowFiltering(ifaIn, rp, path);
                Ui.Field<Button>(fbf, "buttonRecalculate").PerformClick();
                Ui.Field<Button>(fbf, "buttonPlay").PerformClick();
                // Filter clicked again, with the other recording open in the viewer, while the run plays.
                fbf.SetProperties(ifaOther, rpOther, other);
                playing = Ui.Field<System.Windows.Forms.Timer>(fbf, "_playbackTimer").Enabled;
                Ui.Field<Button>(fbf, "buttonSave").PerformClick();
            }, f => null);
            Ui.Invoke(() => fbf.Close());
            ifaIn.CloseImageFile();
            ifaOther.CloseImageFile();
            Assert.False(playing);
            Assert.Equal(new[] { "Filtering Complete" }, texts.Select(t => t.Substring(0, 18)));
            Assert.False(File.Exists(Path.Combine(_dir, "other_filt.quavirex")));
        }

        [Fact]
        public void FilterOnARecordingWithoutReferenceFrameAsksForMA()
        {
            string path = Write();
            var ifaIn = Open(path, out var rp);
            FreqBasedFiltering fbf = null;
            var texts = Ui.Run(() => fbf = ShowFiltering(ifaIn, rp, path), f => null);
            Assert.Equal(new[] { "Please amplify with MA before accessing filtering functionality." }, texts);
            Assert.True(Ui.Invoke(() => fbf.IsDisposed));
        }

        [Fact]
        public void LiveMAAmplifiesTheFrameAfterTheReferencePeriod()
        {
            string path = Write();
            var ifaIn = Open(path, out var rp);
            LiveMADlg dlg = null;
            Ui.Run(() =>
            {
                dlg = new LiveMADlg(rp, ifaIn, _logger);
                dlg.Shown += (s, e) =>
                {
                    // 64 fps and 10 Hz: the reference is built over 3 * 6 frames.
                    Ui.Field<TextBox>(dlg, "textBoxFramerate").Text = "64";
                    Ui.Field<Button>(dlg, "buttonCalc").PerformClick();
                    Ui.Field<Button>(dlg, "buttonNext").PerformClick();
                    dlg.Close();
                };
                dlg.ShowDialog();
            }, f => null);
            Assert.Equal("19", Ui.Field<Label>(dlg, "labelFrameNum").Text);
            Assert.NotNull(Ui.Field<PictureBox>(dlg, "pictureBoxResult").Image);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AverageMAWritesTheMeanFrameAsReference(bool sixteen)
        {
            string path = Write();
            if (sixteen)
            {
                // The same frames as a 16-bit recording.
                var src = Open(path, out var rp12);
                var ifa16 = Ui.Create(path = Path.Combine(_dir, "rec16.quavirex"), Ui.Props(W, H, enImageFormat.SixteenBit, Fps));
                for (uint i = 0; i < N; i++)
                {
                    src.ReadImage(i, rp12, out DateTime t, out ushort[] words, false);
                    Assert.Equal(0, ifa16.AddImage(new QUAVIREX_Image(words, i, t), false));
                }
                ifa16.UpdateAndCloseImageFile(N);
                src.CloseImageFile();
            }
            var ifaIn = Open(path, out var rp);
            string frameShown = null;
            Ui.Run(() =>
            {
                var dlg = new AverageMADlg(rp, ifaIn, _logger);
                dlg.Shown += (s, e) =>
                {
                    Ui.Field<Button>(dlg, "buttonCalc").PerformClick();
                    // Next amplifies frame 1 against the mean.
                    Ui.Field<Button>(dlg, "buttonNext").PerformClick();
                    frameShown = Ui.Field<Label>(dlg, "labelFrameNum").Text;
                    dlg.Close();
                };
                dlg.ShowDialog();
            }, f => null);
            ifaIn.CloseImageFile();
            Assert.Equal("1", frameShown);
            // The reference is the mean over the 64 frames: frame 0 minus its swing (0 at frame 0).
            var ifa = Open(path, out var rp2);
            var reference = ifa.GetReferenceFrame(rp2, out uint start, out uint stop);
            ifa.ReadImage(0, rp2, out DateTime _, out ushort[] frame0, false);
            ifa.CloseImageFile();
            Assert.Equal((W * H, 0u, (uint)N - 1), (reference.Length, start, stop));
            Assert.InRange(reference.Zip(frame0, (r, f) => Math.Abs(r - f)).Max(), 0, 16);
        }

        [Fact]
        public void LightChangePlotsTheMeanLevelOfEveryFrame()
        {
            string path = Write();
            var ifaIn = Open(path, out var rp);
            LightLevelDlg dlg = null;
            int points = 0;
            Ui.Run(() =>
            {
                dlg = new LightLevelDlg(rp, ifaIn);
                dlg.Shown += (s, e) =>
                {
                    Ui.Field<TextBox>(dlg, "textFrameInterval").Text = "2";
                    Ui.Field<Button>(dlg, "buttonCalc").PerformClick();
                    var plot = Ui.Field<QUAVIREX.Shared.Controls.CustomPlot>(dlg, "plot");
                    plot.Refresh();
                    points = plot.VisiblePointCount;
                    dlg.Close();
                };
                dlg.ShowDialog();
            }, f => null);
            Assert.Equal(N / 2, points);
        }

        [Fact]
        public void TopFreqsFindsTheStrongestSwing()
        {
            string path = Write();
            var ifaIn = Open(path, out var rp);
            double[] samples = null;
            string[] listed = null;
            // As buttonTopFreqs_Click.
            Ui.Run(() =>
            {
                var freqDlg = new FreqsOfInterestProcessingDlg(_logger);
                freqDlg.Process(ifaIn, rp);
                samples = freqDlg.GetSummedOutputArray();
                var resultsDlg = new TopFreqResultsDlg();
                resultsDlg.SetData(samples, rp.Framerate / (2.0 * samples.Length));
                resultsDlg.ShowDialog();
            }, f =>
            {
                if (!(f is TopFreqResultsDlg)) return null;
                listed = Ui.Field<ListBox>(f, "listBoxResults").Items.Cast<string>().ToArray();
                return DialogResult.OK;
            });
            // 64 fps over 32 bins: 1 Hz a bin, the 10 Hz swing in bin 10, listed first at 10 Hz, then the 25 Hz one.
            Assert.Equal(10, Array.IndexOf(samples, samples.Skip(2).Max()));
            Assert.StartsWith("0) 10.00 Hz", listed[0]);
            Assert.StartsWith("1) 25.00 Hz", listed[1]);
        }

        [Fact]
        public void PhaseMapComputesEveryPixelsSpectrum()
        {
            string path = Write(withReference: true);
            var ifaIn = Open(path, out var rp);
            Ui.Run(() =>
            {
                var dlg = new PhaseMapDlg(rp, ifaIn);
                dlg.Shown += (s, e) =>
                {
                    Ui.Field<Button>(dlg, "buttonCalc").PerformClick();
                    dlg.Close();
                };
                dlg.ShowDialog();
                var amp = Ui.Field<float[][]>(dlg, "_specAmpArray");
                Assert.Equal(W * H, amp.Length);
                Assert.Equal(10, Array.IndexOf(amp[0], amp[0].Skip(1).Max()));
                Assert.NotNull(Ui.Field<PictureBox>(dlg, "pictureBoxResult").Image);
            }, f => null);
        }

        [Theory]
        [InlineData(enImageFormat.EightBit)]
        [InlineData(enImageFormat.SixteenBit)]
        public void HdrRebuildsTheRecordingFromTheChosenFrequency(enImageFormat format)
        {
            string path = Write(format: format);
            var ifaIn = Open(path, out var rp);
            string freq = null;
            Ui.Run(() =>
            {
                var dlg = new FabricateDlg(ifaIn, rp, path);
                dlg.Shown += (s, e) =>
                {
                    // The waveform of pixel (0, 0), its peak frequency added, the length of the original.
                    Ui.Field<Button>(dlg, "buttonDisplay").PerformClick();
                    freq = Ui.Field<TextBox>(dlg, "textBoxFreq").Text;
                    Ui.Field<Button>(dlg, "buttonAddFreq").PerformClick();
                    Ui.Field<CheckBox>(dlg, "checkBoxSimple").Checked = true;
                    Ui.Field<Button>(dlg, "buttonFab").PerformClick();
                    dlg.Close();
                };
                dlg.ShowDialog();
            }, f => null);
            Assert.Equal("10.00", freq);
            var ifa = Open(Path.Combine(_dir, "rec_hdr.quavirex"), out var rpOut);
            Assert.Equal((uint)N, rpOut.TotalNumImages);
            Assert.NotNull(ifa.GetReferenceFrame(rpOut, out _, out _));
            // Only the 10 Hz swing (320 in 12 bits) is left: frame 8 lies 320 above frame 0 (the 25 Hz
            // swing would add 57).
            Assert.InRange(MeanDiff(ifa, rpOut, 8, 0), 295, 345);
            ifa.CloseImageFile();
        }

        [Fact]
        public void HdrBandstopRemovesTheStoppedBand()
        {
            string path = Write();
            var ifaIn = Open(path, out var rp);
            Ui.Run(() =>
            {
                var dlg = new FabricateDlg(ifaIn, rp, path);
                dlg.Shown += (s, e) =>
                {
                    // Bandstop 20 to 30 Hz, chosen and fabricated without a Display first.
                    Ui.Field<ComboBox>(dlg, "comboBoxFilterType").SelectedIndex = 2;
                    Ui.Field<TextBox>(dlg, "textBoxFreqLow").Text = "20";
                    Ui.Field<TextBox>(dlg, "textBoxFreqHigh").Text = "30";
                    Ui.Field<CheckBox>(dlg, "checkBoxSimple").Checked = true;
                    Ui.Field<Button>(dlg, "buttonFab").PerformClick();
                    dlg.Close();
                };
                dlg.ShowDialog();
            }, f => null);
            var ifa = Open(Path.Combine(_dir, "rec_hdr.quavirex"), out var rpOut);
            Assert.Equal((uint)N, rpOut.TotalNumImages);
            // Only the 10 Hz swing (320 in 12 bits) is left: frame 8 lies 320 above frame 0 (the 25 Hz
            // swing would add 57).
            Assert.InRange(MeanDiff(ifa, rpOut, 8, 0), 295, 345);
            ifa.CloseImageFile();
        }

        [Fact]
        public void MotionMapFindsTheFrequencyOfTheLargestMotion()
        {
            string path = Write(w: 64, h: 48);
            var ifaIn = Open(path, out var rp);
            string freq = null;
            // As buttonMotionMap_Click, then Calculate.
            var texts = Ui.Run(() =>
            {
                var mmDlg = new MotionMap(_logger);
                mmDlg.SetProperties(ifaIn, rp);
                mmDlg.Shown += (s, e) =>
                {
                    Ui.Field<Button>(mmDlg, "buttonRecalculate").PerformClick();
                    freq = Ui.Field<TextBox>(mmDlg, "textBoxSetFrequency").Text;
                    mmDlg.Close();
                };
                mmDlg.ShowDialog();
            }, f => null);
            // The map's bins are about 1 Hz wide.
            Assert.InRange(double.Parse(freq), 9.5, 10.5);
        }

        #endregion tests
    }
}
