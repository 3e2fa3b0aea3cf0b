using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using ImageAccess;
using LorraRex;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using RecordingViewer;
using Xunit;

namespace Viewer.Tests
{
    /// <summary>
    /// The measurement jobs of the viewer (Shaft Calcs, Displacement, Stereo, Transient ROI, Speed
    /// Find, Target Finder, Auto Alarms, Auto Speed, IrisHS), each opened as the main window's
    /// handler opens it, on a recording that the test writes through ImageFileAccess: a textured
    /// patch on a dark background that swings sideways by a few pixels.
    /// </summary>
    public class MeasurementTests : IDisposable
    {
        private const ushort W = 96, H = 72;
        private const int N = 16;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "vm_" + Guid.NewGuid().ToString("N"));
        private readonly QUAVIREX_log _logger;

        public MeasurementTests()
        {
            Directory.CreateDirectory(_dir);
            _logger = new QUAVIREX_log(Path.Combine(_dir, "test.log"), false);
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        #region recording
        /// <summary>Horizontal offset of the patch in frame i.</summary>
        private static int Offset(int i) => (int)Math.Round(3 * Math.Sin(2 * Math.PI * i / 8));

        private static byte[] Frame(int i, int dx = 0, int w = W)
        {
            var b = new byte[w * H];
            for (int y = 0; y < H; y++)
                for (int x = 0; x < w; x++)
                    b[y * w + x] = 20;
            int x0 = 34 + Offset(i) + dx;
            for (int y = 20; y < 50; y++)
                for (int x = x0; x < x0 + 28; x++)
                    b[y * w + x] = (byte)(((x - x0) / 4 + (y - 20) / 4) % 2 == 0 ? 230 : 60 + 4 * ((x - x0) * 7 % 13 + (y - 20) * 5 % 11));
            return b;
        }

        /// <summary>Writes the recording and opens it as the viewer's OpenFile does.</summary>
        /// <summary>A shaft's lower edge: bright above row 36 + Offset(i), dark below.</summary>
        private static byte[] ShaftFrame(int i)
        {
            var b = new byte[W * H];
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    b[y * W + x] = y < 36 + Offset(i) ? (byte)(180 + (x * 7 % 11)) : (byte)30;
            return b;
        }

        private (string, ImageFileAccess, RecordingProperties) Open(string name, int dx = 0, Func<int, byte[]> frame = null, int w = W)
        {
            string path = Path.Combine(_dir, name + ".quavirex");
            var writer = Ui.Create(path, Ui.Props((ushort)w, H, enImageFormat.EightBit, 100d));
            for (uint i = 0; i < N; i++)
                Assert.Equal(0, writer.AddImage(new QUAVIREX_Image(frame != null ? frame((int)i) : Frame((int)i, dx, w), i, Ui.T0.AddMilliseconds(10 * i)), false));
            writer.UpdateAndCloseImageFile(N);

            var ifa = new ImageFileAccess(_logger);
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            return (path, ifa, rp);
        }
        #endregion

        #region form access
        /// <summary>Draws an ROI on the form's image control: calls its ROI handler as a mouse drag does.</summary>
        private static void DrawRoi(Form f, Rectangle r, string control = "imageControl")
        {
            var ic = Ui.Field<ImageControl>(f, control);
            var handler = Ui.Field<ROIDefinedDelegate>(ic, "_roiDefined");
            handler(new List<Roi> { new Roi(r.Location, r.Size) });
        }

        /// <summary>Clicks a button that opens a file dialog and picks path in it, as a user types the name and presses Open.</summary>
        private void PickFile(Form f, string button, FileDialog dialog, string path)
        {
            var t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                var form = Ui.Field<Form>(dialog, "form");
                if (form == null || !form.Visible) return;
                t.Stop();
                Ui.Field<ComboBox>(dialog, "fileNameComboBox").Text = path;
                Ui.Field<Button>(dialog, "openSaveButton").PerformClick();
            };
            t.Start();
            Ui.Click(f, button);
            t.Dispose();
        }

        private void Shown(Form f)
        {
            f.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// The form's image control shows the frame: it has the room for it and, drawn as on screen, it
        /// shows the frame's level at the dark corner (5, 5), at (35, 21) and at (5, H - 5).
        /// </summary>
        private static void AssertShowsFrame(Form f, byte[] frame, string control = "imageControl")
        {
            var ic = Ui.Field<ImageControl>(f, control);
            ImageZoomPan izp = ic.GetImageZoomPan();
            int w = frame.Length / H;
            Assert.True(Ui.PumpUntil(() => ic.IsRawImageValid, 5), "no frame");
            Ui.PumpUntil(() => false, 1);
            Assert.True(ic.Width >= w && ic.Height >= H, "image control " + ic.Size);
            using (var shown = new Bitmap(izp.Width, izp.Height))
            {
                izp.DrawToBitmap(shown, new Rectangle(Point.Empty, izp.Size));
                foreach (Point p in new[] { new Point(5, 5), new Point(35, 21), new Point(5, H - 5) })
                {
                    PointF at = izp.RawImageToScreen(new PointF(p.X + 0.5f, p.Y + 0.5f)).Value;
                    Assert.InRange(shown.GetPixel((int)at.X, (int)at.Y).R, frame[p.Y * w + p.X] - 12, frame[p.Y * w + p.X] + 12);
                }
            }
        }
        #endregion

        [Fact]
        public void DisplacementFollowsThePatchInTheRoi()
        {
            var (path, ifa, rp) = Open("disp");
            Ui.Run(() =>
            {
                using (var dlg = new Displacement(_logger, ifa, rp, path))
                {
                    Shown(dlg);
                    AssertShowsFrame(dlg, Frame(0));
                    Ui.Field<ComboBox>(dlg, "comboDisplayUnits").SelectedIndex = 1;     // pixels
                    DrawRoi(dlg, new Rectangle(30, 16, 36, 38));
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    var x = Ui.Field<ChartControl>(dlg, "chartDisplacementX").Series[0].Points;
                    Assert.True(x.Count >= N - 1, "points: " + x.Count);
                    // The patch swings from 3 px left to 3 px right.
                    double span = x.Cast<SeriesPoint>().Max(p => p.Values[0]) - x.Cast<SeriesPoint>().Min(p => p.Values[0]);
                    Assert.InRange(span, 5.9, 6.1);
                }
            });
            ifa.CloseImageFile();
        }

        [Fact]
        public void DisplacementPeakToPeakIsTheSwingWhenTheFeatureLocationIsAdded()
        {
            var (path, ifa, rp) = Open("disppk");
            Ui.Run(() =>
            {
                using (var dlg = new Displacement(_logger, ifa, rp, path))
                {
                    Shown(dlg);
                    Ui.Field<ComboBox>(dlg, "comboDisplayUnits").SelectedIndex = 1;     // pixels
                    Ui.Field<CheckBox>(dlg, "checkAddFeatureLocation").Checked = true;  // every value lies far right of zero
                    DrawRoi(dlg, new Rectangle(30, 16, 36, 38));
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    // The patch swings from 3 px left to 3 px right.
                    Assert.InRange(double.Parse(Ui.Field<Label>(dlg, "labelPkPkX").Text), 5.9, 6.1);
                }
            });
            ifa.CloseImageFile();
        }

        [Fact]
        public void DisplacementComparedWithThePreviousFrameAddsUpToTheSwing()
        {
            var (path, ifa, rp) = Open("dispprev");
            Ui.Run(() =>
            {
                using (var dlg = new Displacement(_logger, ifa, rp, path))
                {
                    Shown(dlg);
                    Ui.Field<ComboBox>(dlg, "comboDisplayUnits").SelectedIndex = 1;     // pixels
                    Ui.Field<ComboBox>(dlg, "comboBoxComparison").SelectedIndex = 1;    // previous frame
                    DrawRoi(dlg, new Rectangle(30, 16, 36, 38));
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    var x = Ui.Field<ChartControl>(dlg, "chartDisplacementX").Series[0].Points.Cast<SeriesPoint>().Select(p => p.Values[0]).ToList();
                    // Frame by frame the shifts add up to the patch's swing, 3 px left to 3 px right.
                    Assert.InRange(x.Max() - x.Min(), 5.9, 6.1);
                }
            });
            ifa.CloseImageFile();
        }

        /// <summary>
        /// Stereo on a pair of known disparity d: the right recording's patch lies d px left of the
        /// left one's (the frames are wider than the others, so that the match's ORB features, kept
        /// 31 px from each border, hold the whole patch in both). An ROI drawn on the left image (a
        /// drag on its image control) tracks the left recording; the match (button1) finds the right
        /// one's shift, places the right ROI there and tracks it. The disparity is d in every frame
        /// and the stereo distance the dialog's formula, baseline * focal length / (pixel size * d),
        /// from mm and µm to m.
        /// </summary>
        [Theory]
        [InlineData(10)]
        [InlineData(24)]
        public void StereoShowsBothRecordingsAndTheMatchFindsTheRightOnesShift(int d)
        {
            const int w = 128, dr = -2;     // the right patch's frame 1 puts a bright square at (35, 21)
            var (left, ifaL, _) = Open("left", dx: dr + d, w: w);
            var (right, ifaR, _) = Open("right", dx: dr, w: w);
            ifaL.CloseImageFile();
            ifaR.CloseImageFile();
            Ui.Run(() =>
            {
                using (var dlg = new StereoDisplacement(_logger))
                {
                    Shown(dlg);
                    PickFile(dlg, "buttonLeftFile", Ui.Field<OpenFileDialog>(dlg, "_ofd"), left);
                    PickFile(dlg, "buttonRightFile", Ui.Field<OpenFileDialog>(dlg, "_ofd"), right);
                    Assert.Equal("right.quavirex", Ui.Field<TextBox>(dlg, "textBoxRightFile").Text);
                    AssertShowsFrame(dlg, Frame(0, dr + d, w), "_imageControlLeft");
                    AssertShowsFrame(dlg, Frame(1, dr, w), "_imageControlRight");     // the right side shows its frame 1

                    // The left ROI, dragged across the left patch (34 + dr + d .. 62 + dr + d, 20 .. 50).
                    ImageZoomPan view = Ui.Field<ImageControl>(dlg, "_imageControlLeft").GetImageZoomPan();
                    PointF from = view.RawImageToScreen(new PointF(30 + dr + d, 16)).Value, to = view.RawImageToScreen(new PointF(66 + dr + d, 54)).Value;
                    Ui.Call(view, "ImageZoomPan_MouseDown", view, new MouseEventArgs(MouseButtons.Left, 1, (int)from.X, (int)from.Y, 0));
                    for (int i = 1; i <= 4; i++)
                        Ui.Call(view, "ImageZoomPan_MouseMove", view, new MouseEventArgs(MouseButtons.Left, 0, (int)(from.X + (to.X - from.X) * i / 4), (int)(from.Y + (to.Y - from.Y) * i / 4), 0));
                    Ui.Call(view, "ImageZoomPan_MouseUp", view, new MouseEventArgs(MouseButtons.Left, 1, (int)to.X, (int)to.Y, 0));

                    Ui.Field<CheckBox>(dlg, "checkBoxManual").Checked = false;
                    Ui.Click(dlg, "button1");
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    Assert.Equal(-d, (int)Ui.Field<NumericUpDown>(dlg, "numXoffset").Value);
                    Assert.Equal(0m, Ui.Field<NumericUpDown>(dlg, "numYoffset").Value);
                    Form matches = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Matches");
                    Assert.Equal(new Size(2 * w, H), matches.Controls.OfType<PictureBox>().Single().Image.Size);
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Matches" || f.Text == "warped").ToList())
                        f.Close();

                    // The distance shows in mils (the default units), the disparity chart in pixels.
                    double baseline = (double)Ui.Field<NumericUpDown>(dlg, "numBaseline").Value, focal = (double)Ui.Field<NumericUpDown>(dlg, "numFocalLength").Value;
                    double pixel = (double)Ui.Field<NumericUpDown>(dlg, "numPixelSize").Value;
                    double distance = double.Parse(Ui.Field<TextBox>(dlg, "textBoxStereoDistance").Text);
                    Ui.Field<ComboBox>(dlg, "comboDisplayUnits").SelectedIndex = 1;     // pixels
                    var disparity = Ui.Field<ChartControl>(dlg, "chartDisparity").Series[0].Points.Cast<SeriesPoint>().Select(p => p.Values[0]).ToList();
                    Assert.Equal(N, disparity.Count);
                    Assert.All(disparity, v => Assert.InRange(v, d - 0.05, d + 0.05));
                    Assert.Equal(baseline * focal / (pixel / 1000 * d) / 1000, distance, 9);     // 86.177 m for 10 px, 35.907 m for 24 px
                }
            });
        }

        /// <summary>A 16-bit grey uncompressed TIFF, the layout of SpeedFind's frame files.</summary>
        private static void WriteTiff16(string file, ushort[] data, int w, int h)
        {
            using (var bw = new BinaryWriter(File.Create(file)))
            {
                bw.Write(new byte[] { 0x49, 0x49, 42, 0 });
                bw.Write(8);
                var tags = new (ushort, ushort, int)[] { (256, 3, w), (257, 3, h), (258, 3, 16), (259, 3, 1), (262, 3, 1), (273, 4, 8 + 2 + 9 * 12 + 4), (277, 3, 1), (278, 3, h), (279, 4, w * h * 2) };
                bw.Write((ushort)tags.Length);
                foreach (var (tag, type, value) in tags)
                {
                    bw.Write(tag); bw.Write(type); bw.Write(1);
                    if (type == 3) { bw.Write((ushort)value); bw.Write((ushort)0); } else bw.Write(value);
                }
                bw.Write(0);
                foreach (ushort v in data) bw.Write(v);
            }
        }

        [Fact]
        public void SpeedFindScriptFindsTheMovingRegion()
        {
            var (path, ifa, rp) = Open("speed");
            // The frames as SpeedFind's export leaves them (WPF's TIFF encoder does not run under
            // Mono): <name>_tiffs/00000.tif ..., samples shifted up by 4 bits.
            string tiffs = Path.Combine(_dir, "speed_tiffs");
            Directory.CreateDirectory(tiffs);
            for (int i = 0; i < N; i++)
            {
                ifa.ReadImage((uint)i, rp, out DateTime _, out ushort[] frame, false);
                WriteTiff16(Path.Combine(tiffs, i.ToString("D5") + ".tif"), frame.Select(v => (ushort)(v << 4)).ToArray(), W, H);
            }
            ifa.CloseImageFile();

            // The script and interpreter that SpeedFind runs, with its arguments.
            var start = new System.Diagnostics.ProcessStartInfo("/usr/bin/python3",
                $"\"{Path.Combine(Path.GetDirectoryName(typeof(MeasurementTests).Assembly.Location), "automatic_shaft_inspection.py")}\" \"{tiffs}\" 0.03 0.025 0.025 7")
            { UseShellExecute = false, RedirectStandardOutput = true };
            string output;
            using (var p = System.Diagnostics.Process.Start(start))
            {
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
            var slc = Newtonsoft.Json.JsonConvert.DeserializeObject<ShaftLocationCollection>(output);
            Assert.Equal("speed", slc.Recording);
            Assert.True(File.Exists(Path.Combine(_dir, "speed", "speed.json")));
            float[] xy = Assert.Single(slc.Coordinates);
            Assert.InRange(xy[0], 40, 56);
            Assert.InRange(xy[1], 28, 42);
        }

        [Fact]
        public void SpeedFindOpensWithoutItsInterpreter()
        {
            // One frame, so its export (whose TIFF encoder does not run under Mono) shows one message.
            string path = Ui.Write(_dir, "one", W, H, 1, enImageFormat.EightBit);
            var ifa = new ImageFileAccess(_logger);
            Assert.Equal(0, ifa.OpenImageFile(path, out RecordingProperties rp));
            // The setting goes into the loaded configuration (Mono's AppSettings are read-only copies of it).
            object system = typeof(System.Configuration.ConfigurationManager).GetProperty("ConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var settings = ((System.Configuration.Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system)).AppSettings.Settings;
            settings.Add("PythonExe", Path.Combine(_dir, "python3"));
            // That message may show on a worker of the export's Parallel.ForEach while the UI thread waits
            // there, so it is answered on its own thread.
            var exported = new System.Threading.ManualResetEventSlim();
            new System.Threading.Thread(() =>
            {
                while (!exported.Wait(100))
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && (f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string)?.StartsWith("error converting file") == true).ToList())
                        f.BeginInvoke(new Action(() => f.DialogResult = DialogResult.OK));
            }) { IsBackground = true }.Start();
            try
            {
                // The script's interpreter is missing: the window still opens, with no found locations.
                var texts = Ui.Run(() =>
                {
                    using (var dlg = new SpeedFind(ifa, rp, path))
                        Assert.Empty(Ui.Ctl<ListBox>(dlg, "listBoxCoords").Items);
                });
                Assert.Contains(texts, t => t.Contains("python3"));
            }
            finally
            {
                exported.Set();
                settings.Remove("PythonExe");
                ifa.CloseImageFile();
            }
        }

        /// <summary>
        /// A bright disc (radius 30) turning at rpm, a dark marker near its rim, at 100 fps: the picture repeats
        /// exactly at each turn (6000 frames a minute), and the 16 frames hold whole turns.
        /// </summary>
        private static Func<int, byte[]> Disc(int rpm) => i => Enumerable.Range(0, W * H).Select(p =>
        {
            double dx = p % W - W / 2, dy = p / W - H / 2, r = Math.Sqrt(dx * dx + dy * dy);
            double a = Math.Atan2(dy, dx) - 2 * Math.PI * (rpm * i % 6000) / 6000, mx = r * Math.Cos(a), my = r * Math.Sin(a);
            return (byte)(r > 30 ? 20 : mx > 16 && mx < 26 && Math.Abs(my) < 5 ? 25 : 200);
        }).ToArray();

        [Theory]
        [InlineData(750)]
        [InlineData(1500)]
        public void AutoSpeedFindsTheDiscAndItsTurningSpeed(int rpm)
        {
            var (path, ifa, rp) = Open("autospeed", frame: Disc(rpm));
            Ui.Run(() =>
            {
                using (var dlg = new AutoSpeedUI(_logger, new AppSettingsShared()))
                {
                    dlg.SetProperties(path, ifa, rp);
                    Shown(dlg);
                    Ui.Click(dlg, "buttonFindObjects");
                    ListViewItem item = Assert.Single(Ui.Field<ListView>(dlg, "listViewObjects").Items.Cast<ListViewItem>());
                    Assert.Contains("Pump", item.Text);
                    Ui.Click(dlg, "buttonCalculateSpeed");
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    item.Selected = true;
                    // 16 frames at 100 fps: 6.25 Hz (375 RPM) a bin, so the speed lies within half a bin.
                    Assert.Equal("6.250", Ui.Ctl<TextBox>(dlg, "textBoxResolution").Text);
                    Assert.InRange(double.Parse(Ui.Ctl<TextBox>(dlg, "textBoxTurningSpeedRPM").Text), rpm - 187.5, rpm + 187.5);
                }
            });
            ifa.CloseImageFile();
        }

        [Fact]
        public void AutoAlarmsFindsTheObjectWithTheSegmentationModel()
        {
            // A bright plate (the model's mask) with a coarse pattern, vibrating diagonally.
            var (path, ifa, rp) = Open("autoalarm", frame: i => Enumerable.Range(0, W * H).Select(p =>
            {
                int x = p % W - Offset(i), y = p / W - Offset(i);
                return (byte)(x < 8 || x >= 88 || y < 8 || y >= 64 ? 20 : 190 + 50 * Math.Sin(x / 10.0) * Math.Cos(y / 8.0));
            }).ToArray());
            Ui.Run(() =>
            {
                using (var dlg = new AutoAlarmTestUI(_logger, new AppSettingsShared()))
                {
                    dlg.SetProperties(path, ifa, rp);
                    Shown(dlg);
                    Ui.Click(dlg, "buttonFindObjects");
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    ListViewItem item = Assert.Single(Ui.Field<ListView>(dlg, "listViewObjects").Items.Cast<ListViewItem>());
                    Assert.Contains("Pump", item.Text);

                    // A pump with the editor's suggested limits; the motion map, then the selected object's alarm.
                    item.Selected = true;
                    Ui.Ctl<ComboBox>(dlg, "comboBoxType").SelectedIndex = 1;
                    Ui.Click(dlg, "buttonCalcAlarms");
                    Ui.Click(dlg, "buttonRecalculate");
                    Ui.Click(dlg, "buttonCalculateAlarms");
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    var chart = Ui.Field<System.Windows.Forms.DataVisualization.Charting.Chart>(dlg, "chartAlarmData");
                    Assert.NotEmpty(chart.Series["MeasurementData"].Points);
                    Assert.Equal(2, chart.Series["Threshold"].Points.Count);
                    double statistic = chart.Series["StatisticValue"].Points[0].YValues[0];
                    Assert.StartsWith($"{statistic:n3} / ", Ui.Ctl<TextBox>(dlg, "textBoxCalculatedStatistic").Text);
                    // above the fault limit: the object is drawn red
                    Color c = ((Bitmap)Ui.Field<PictureBox>(dlg, "_playbackImage").Image).GetPixel(48, 36);
                    Assert.True(c.R > 2 * c.G, c.ToString());
                }
            });
            ifa.CloseImageFile();
        }

        private static int FreePort(System.Net.Sockets.SocketType type, System.Net.Sockets.ProtocolType protocol)
        {
            using (var socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, type, protocol))
            {
                socket.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
                return ((System.Net.IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        [Fact]
        public void IrisHSFindsAndConnectsTheCameraServer()
        {
            // The client's settings point at the camera-server stand-in on loopback, as
            // tests/IxveTo.Tests starts it.
            int grpc = FreePort(System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            int discovery = FreePort(System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
            Environment.SetEnvironmentVariable("IXVETO_SDK_GRPC_PORT", grpc.ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_PORT", discovery.ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_LOCAL_PORT", FreePort(System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp).ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_TARGET_IP", System.Net.IPAddress.Loopback.ToString());
            Ui.Run(() =>
            {
                using (var server = new IxveToCameraServer.CameraServer(new IxveToCameraServer.CameraSettings { GrpcPort = grpc, DiscoveryPort = discovery }))
                using (var dlg = new IrisHSDialog())
                {
                    server.Start();
                    Shown(dlg);

                    // In the "Select Camera" list: the first camera found, then Connect.
                    var t = new Timer { Interval = 100 };
                    t.Tick += (s, e) =>
                    {
                        Form select = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Select Camera");
                        ListBox list = select?.Controls.OfType<ListBox>().First();
                        if (list == null || list.Items.Count == 0) return;
                        t.Stop();
                        list.SelectedIndex = 0;
                        select.Controls.OfType<Button>().First(b => b.Text == "Connect").PerformClick();
                    };
                    t.Start();
                    Ui.Click(dlg, "findCamerasButton");
                    t.Dispose();

                    Ui.PumpUntil(() => Ui.Field<Button>(dlg, "executeActionButton").Enabled, 15);
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    Assert.True(Ui.Field<Button>(dlg, "executeActionButton").Enabled, dlg.Text);
                    Assert.StartsWith("IrisHS Camera Client - ", dlg.Text);
                    Assert.EndsWith("127.0.0.1", dlg.Text);
                    Ui.Click(dlg, "disconnectCameraButton");
                }
            });
        }

        [Fact]
        public void IrisHSExecuteReadsATypedParameterOnTheWindowsThread()
        {
            Ui.Run(() =>
            {
                bool check = Control.CheckForIllegalCrossThreadCalls;
                Control.CheckForIllegalCrossThreadCalls = true;     // as under the debugger
                try
                {
                    using (var dlg = new IrisHSDialog())
                    {
                        Shown(dlg);
                        Ui.Ctl<ComboBox>(dlg, "actionSelector").SelectedItem = "Get Something";
                        Ui.Field<TextBox>(Ui.Ctl<NumericUpDown>(dlg, "parameter1Input"), "txtView").Text = "2";     // typed, not yet validated
                        Ui.Call(dlg, "ExecuteActionButton_Click", dlg, EventArgs.Empty);
                        Assert.True(Ui.PumpUntil(() => Ui.Messages.Count > 0, 10));
                        Assert.Equal(new[] { "No active camera." }, Ui.Messages);
                    }
                }
                finally { Control.CheckForIllegalCrossThreadCalls = check; }
            });
        }

        [Fact]
        public void TransientRoiFollowsThePatch()
        {
            var (path, ifa, rp) = Open("trans");
            Ui.Run(() =>
            {
                using (var dlg = new TransientROI(_logger, ifa, rp, path))
                {
                    Shown(dlg);
                    AssertShowsFrame(dlg, Frame(0));
                    DrawRoi(dlg, new Rectangle(30, 16, 36, 38));
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    var x = Ui.Field<ChartControl>(dlg, "chartDisplacementX").Series[0].Points;
                    Assert.True(x.Count >= N - 1, "points: " + x.Count);
                }
            });
            ifa.CloseImageFile();
        }

        [Fact]
        public void ShaftCalcsChartsTheRoiAndAPointSelectsItsFrame()
        {
            var (path, ifa, rp) = Open("shaft", frame: ShaftFrame);
            Ui.Run(() =>
            {
                using (var dlg = new ShaftCalcs(_logger, ifa, rp, path))
                {
                    Shown(dlg);
                    AssertShowsFrame(dlg, ShaftFrame(0));
                    Ui.Field<ComboBox>(dlg, "comboDisplayUnits").SelectedIndex = 1;     // pixels
                    // Taller than the band around the edge that the calculation compares.
                    DrawRoi(dlg, new Rectangle(20, 10, 56, 52));
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    var chart = Ui.Field<ChartControl>(dlg, "chartDisplacementY");
                    var points = chart.Series[0].Points;
                    Assert.True(points.Count >= N - 1, "points: " + points.Count);
                    // The edge swings from 3 rows up to 3 rows down.
                    Assert.InRange(double.Parse(Ui.Field<Label>(dlg, "labelPkPkY").Text), 5.9, 6.1);

                    // A click on the fifth point of the Y chart shows frame 5.
                    var selected = typeof(ChartControl).GetField("ObjectSelected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart) as Delegate;
                    selected.DynamicInvoke(chart, Activator.CreateInstance(typeof(HotTrackEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { chart.Series[0], points[4] }, null));
                    Assert.Equal("5", Ui.Field<TextBox>(dlg, "textBoxImgIdx").Text);

                    // With the threshold adjusted, an ROI at the right and bottom edges (54 wide, not a multiple of 4).
                    Ui.Field<CheckBox>(dlg, "checkBoxAdjThreshold").Checked = true;
                    DrawRoi(dlg, new Rectangle(W - 54, 10, 54, H - 10));
                    Assert.True(Ui.Messages.Count == 0, string.Join(" | ", Ui.Messages));
                    Assert.InRange(double.Parse(Ui.Field<Label>(dlg, "labelPkPkY").Text), 5.9, 6.1);
                }
            });
            ifa.CloseImageFile();
        }

        [Fact]
        public void TargetFinderOutlinesTheTargetInAFrame()
        {
            var (path, ifa, rp) = Open("target");
            // The target: the patch of frame 0, cut out of the frame as a PNG.
            string target = Path.Combine(_dir, "target.png");
            ifa.ReadImage(0, rp, true, out DateTime _, out Bitmap frame0, false);
            using (var crop = new Bitmap(40, 40))
            {
                using (var g = Graphics.FromImage(crop))
                    g.DrawImage(frame0, new Rectangle(0, 0, 40, 40), new Rectangle(28, 15, 40, 40), GraphicsUnit.Pixel);
                crop.Save(target, System.Drawing.Imaging.ImageFormat.Png);
            }

            Ui.Run(() =>
            {
                using (var dlg = new TargetFinderUI(_logger, new AppSettingsShared()))
                {
                    dlg.SetProperties(path, ifa, rp);
                    Shown(dlg);
                    Ui.Field<TextBox>(dlg, "textBoxTarget").Text = target;
                    Ui.Click(dlg, "buttonNext");
                    Ui.Click(dlg, "buttonFind");
                    Assert.Equal("1", Ui.Field<TextBox>(dlg, "textBoxImgIdx").Text);
                    Assert.StartsWith("Target at (", Ui.Field<Label>(dlg, "labelResult").Text);
                }
            });
            ifa.CloseImageFile();
        }
    }
}
