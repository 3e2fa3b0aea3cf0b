using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ImageAccess;
using LorraRex;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using Xunit;

namespace SharedControls.Tests
{
    /// <summary>
    /// The image display and annotation/ROI jobs of 026, on small recordings written
    /// through ImageFileAccess: a bright square on a dark background that moves one pixel to the
    /// right per frame. Window tests run under Xvfb.
    /// </summary>
    public class ImageTests : IDisposable
    {
        private const ushort W = 64, H = 48, SQ = 10;
        private const int N = 6;
        private static readonly DateTime T0 = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "image_" + Guid.NewGuid().ToString("N"));
        private readonly QUAVIREX_log _logger;

        private class TransAmpWarn : IAppSettingsTransAmpWarn
        {
            public bool DispTransAmplPbSpeedWarn { get; set; }
        }

        public ImageTests()
        {
            Directory.CreateDirectory(_dir);
            _logger = new QUAVIREX_log(Path.Combine(_dir, "test.log"), false);
        }

        public void Dispose() { try { Directory.Delete(_dir, true); } catch (IOException) { } }

        /// <summary>Frame i: the square's top-left corner is at (10 + i, 12).</summary>
        private static byte[] Frame(int i)
        {
            var b = new byte[W * H];
            for (int y = 12; y < 12 + SQ; y++)
                for (int x = 10 + i; x < 10 + i + SQ; x++)
                    b[y * W + x] = (byte)(200 + (x - 10 - i) * 5);    // a gradient, so the match has one best place
            return b;
        }

        private static Bitmap FrameBitmap(int i)
        {
            var bmp = new Bitmap(W, H, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            byte[] f = Frame(i);
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    bmp.SetPixel(x, y, Color.FromArgb(f[y * W + x], f[y * W + x], f[y * W + x]));
            return bmp;
        }

        /// <summary>Writes the moving-square recording (camera model 23S6M, focal length 25 mm) and reopens it.</summary>
        private ImageFileAccess WriteRecording(out RecordingProperties props)
        {
            string path = Path.Combine(_dir, "rec.quavirex");
            var rp = new RecordingProperties(W, H, 0, 0, 100d, 50d, 0d, 1d, 0d, enImageFormat.EightBit, "", "", "", 0, "23S6M", "", "", "1234",   // 23S6M: 5.91833 µm pixels
                25.0, 5.0, enDistanceUnits.Meters, 0, enLightingType.UNKNOWN, enAcquisitionMode.NORMAL, enAcquisitionType.UNKNOWN,
                "desc", 60d, 0, enFrameOrientation.NONE, enFrameOrientation.NONE, 100d, enAnalogGain.UNKNOWN,
                enBinning.UNKNOWN, enAcquisitionDevice.UNKNOWN);
            var ifa = new ImageFileAccess();
            Assert.True(ifa.InitializeImageFile(path, rp));
            for (uint i = 0; i < N; i++)
                Assert.Equal(0, ifa.AddImage(new QUAVIREX_Image(Frame((int)i), i, T0.AddMilliseconds(10 * i)), false));
            ifa.UpdateAndCloseImageFile(N);
            var reader = new ImageFileAccess();
            Assert.Equal(0, reader.OpenImageFile(path, out props));
            return reader;
        }

        private ImageControl ShowImageControl(Form form)
        {
            var ic = new ImageControl(_logger, null, null, "test");
            ic.Dock = DockStyle.Fill;
            ic.AllowAnnotations = true;
            form.Size = new Size(640, 480);
            form.Controls.Add(ic);
            form.Show();
            Application.DoEvents();
            return ic;
        }

        [Fact]
        public void ImageControl_PlaysTheRecordingThroughThePlaybackQueue_AndZoomAndPanChangeTheView()
        {
            RecordingProperties rp;
            ImageFileAccess ifa = WriteRecording(out rp);
            using (var form = new Form())
            {
                ImageControl ic = ShowImageControl(form);
                ImageZoomPan zp = ic.GetImageZoomPan();
                var pq = new PlaybackQueue(ifa, form, _logger, "");
                pq.SetParameters(rp, 1.0, 1.0, new ProcessMeanOcv(_logger, ifa), null, 0, N - 1, new TransAmpWarn(), 0.0, 0, N);
                pq.FillQueue(0, true);

                uint shown = 0;
                var sw = Stopwatch.StartNew();
                while (shown < N - 1 && sw.ElapsedMilliseconds < 10000)
                {
                    bool hold;
                    AmpContainer ac = pq.GetNextAmplifiedFrame(out hold);
                    Application.DoEvents();
                    if (ac == null)
                        continue;
                    ic.SetImage(ac._idx, ac._date, ac._bytes, rp.Width, rp.Height, 0, null, enFrameOrientation.Normal);
                    zp.ForceImageUpdate();      // the frame is queued for the display's update thread; show it now
                    // (the update thread may have taken it from the queue first: wait for its SetImage)
                    for (var wait = Stopwatch.StartNew(); zp.CurrentFrameIndex != ac._idx && wait.ElapsedMilliseconds < 2000; )
                        Thread.Sleep(5);
                    Assert.Equal(ac._idx, zp.CurrentFrameIndex);
                    Assert.Equal(Frame((int)ac._idx), ac._bytes);
                    shown = ac._idx;
                }
                Assert.Equal((uint)(N - 1), shown);

                Rectangle full = zp.VisibleImagePixelRectangle;
                ic.ZoomIn();
                Rectangle zoomed = zp.VisibleImagePixelRectangle;
                Assert.True(zoomed.Width < full.Width && zoomed.Height < full.Height);
                ic.PanRight();
                Assert.True(zp.VisibleImagePixelRectangle.X > zoomed.X);
                ic.ResetZoom();
                Assert.Equal(full, zp.VisibleImagePixelRectangle);
            }
        }

        [Fact]
        public void RotatedSubImage_ScreenPointsMapBackToTheRawPixelsTheyShow()
        {
            using (var form = new Form())
            {
                ImageControl ic = ShowImageControl(form);
                ic.SetImage(0, T0, Frame(0), W, H, enFrameOrientation.Rotate_90);
                ImageZoomPan zp = ic.GetImageZoomPan();
                zp.ForceImageUpdate();
                ic.SubImageDisplay = new Rectangle(8, 4, 40, 32);   // as a stereo overlap is shown

                var raw = new PointF(20, 15);
                PointF scrn = zp.RawImageToScreen(raw).Value;
                PointF back = zp.ScreenToRawImage(scrn).Value;
                Assert.Equal(raw.X, back.X, 3);
                Assert.Equal(raw.Y, back.Y, 3);
            }
        }

        [Fact]
        public void Annotation_IsAdded_EditedThroughItsPropertyDialog_AndTheEditIsUndoneAndRedone()
        {
            RecordingProperties rp;
            WriteRecording(out rp);
            using (var form = new Form())
            {
                ImageControl ic = ShowImageControl(form);
                ic.SetImage(0, T0, Frame(0), W, H, enFrameOrientation.Normal);
                ImageZoomPan zp = ic.GetImageZoomPan();
                zp.UndoManager = new UndoManager();
                AnnotationContainer ac = ic.AnnotationContainer;

                var rect = new RectangleAnnotation();
                rect.AnchorImage = new PointF(30, 20);
                rect.SizeImage = new PointF(40, 26);
                ac.AddAnnotation(rect, true);
                Assert.Contains(rect, ac.GetAnnotations());

                // The user types an angle into the property dialog.
                var dlg = new AnnotationPropertiesDialog(_logger, ac, new AppSettingsShared());
                dlg.ActiveAnnotation = rect;
                var nudAngle = (NumericUpDown)typeof(AnnotationPropertiesDialog)
                    .GetField("nudAngle", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
                nudAngle.Value = 30;
                Assert.Equal(30.0, rect.Angle);

                Assert.True(zp.UndoManager.CanUndo);
                var undone = (ObjectAction)zp.UndoManager.Undo();
                Assert.Equal(0.0, ((ShapeAnnotation)undone.ActionItems[0]).Angle);   // the state to go back to
                Assert.True(zp.UndoManager.CanRedo);
                var redone = (ObjectAction)zp.UndoManager.Redo();
                Assert.Same(undone, redone);
                Assert.Equal(30.0, ((ShapeAnnotation)redone.ActionItems[1]).Angle);
            }
        }

        [Fact]
        public void RectangleRoi_IsDrawnAndMoved_AndItsCalculationContainerFollowsTheMotion()
        {
            RecordingProperties rp;
            WriteRecording(out rp);
            using (var form = new Form())
            {
                ImageControl ic = ShowImageControl(form);
                ic.SetImage(0, T0, Frame(0), W, H, enFrameOrientation.Normal);
                AnnotationContainer ac = ic.AnnotationContainer;

                var roi = new Roi(new Point(2, 2), new Size(SQ + 4, SQ + 4));
                Assert.True(ac.AddROI(roi, true));
                roi.SetImageRectangle(new RectangleF(8, 10, SQ + 4, SQ + 4));   // moved onto the square
                Rectangle r = Rectangle.Round(roi.ImageRectangle);
                Assert.Equal(new Point(8, 10), r.Location);

                // Motion of the ROI's content across the recording, frame against frame 0.
                var wx = new float[N];
                var wy = new float[N];
                using (Bitmap first = FrameBitmap(0))
                using (Bitmap reference = first.Clone(r, first.PixelFormat))   // the ROI's patch of frame 0
                    for (int i = 0; i < N; i++)
                        using (Bitmap frame = FrameBitmap(i))
                        {
                            Bitmap diag;
                            bool ok;
                            Rectangle found = ROIFinding.FindROI(frame, reference, r, enRoiFindingType.Maximum, out diag, out ok);
                            diag?.Dispose();
                            Assert.True(ok);
                            wx[i] = found.X - r.X;
                            wy[i] = found.Y - r.Y;
                        }
                roi.CalculationContainer = new ROICalcContainer(roi, wx, wy, null, null, 0, 0, 100, 0,
                    enUnitSystem.Metric, enAcquisitionMode.NORMAL, enLightingType.UNKNOWN, default(structAmpUnits),
                    enAmplitudeUnits.mm, null, enFreqUnits.Hz, new bool[N], 1.0, enDistanceUnits.Meters, "", 0);

                float[] x, y, z;
                roi.CalculationContainer.GetWaveforms(out x, out y, out z);
                for (int i = 0; i < N; i++)
                {
                    Assert.Equal(i, x[i], 3);
                    Assert.Equal(0, y[i], 3);
                }

                // A writer that fails (here one already closed) is reported to the caller.
                var closed = new StringWriter();
                closed.Dispose();
                Assert.ThrowsAny<Exception>(() => roi.CalculationContainer.ToXml(new System.Xml.XmlTextWriter(closed)));
                Assert.ThrowsAny<Exception>(() => roi.ToXml(new System.Xml.XmlTextWriter(closed)));
            }
        }

        [Fact]
        public void RoiFinding_LocatesTheTemplateWhereTheTestPutIt()
        {
            using (Bitmap reference = FrameBitmap(0))
            using (Bitmap search = FrameBitmap(4))
            {
                var target = new Rectangle(8, 10, SQ + 4, SQ + 4);
                Bitmap diag;
                bool ok;
                Rectangle found;
                using (Bitmap template = reference.Clone(target, reference.PixelFormat))   // the ROI's patch of the reference frame
                    found = ROIFinding.FindROI(search, template, target, enRoiFindingType.Maximum, out diag, out ok);
                diag?.Dispose();
                Assert.True(ok);
                Assert.Equal(new Rectangle(12, 10, SQ + 4, SQ + 4), found);
            }
        }

        [Fact]
        public void DistanceMarker_TurnsTheLengthTheUserEntersIntoTheDistanceToTheObject()
        {
            RecordingProperties rp;
            WriteRecording(out rp);
            using (var form = new Form())
            {
                ImageControl ic = ShowImageControl(form);
                ic.SetImage(0, T0, Frame(0), W, H, enFrameOrientation.Normal);
                AnnotationContainer ac = ic.AnnotationContainer;
                ac.RecProperties = rp;
                ic.SetDefaultDistance(rp.Distance, rp.DistanceUnits);   // the recording's distance, as the host hands it over
                ImageZoomPan zp = ic.GetImageZoomPan();

                // A line across the square: SQ image pixels, which the user says is 10 mm.
                PointF a = zp.ImageToDisplay(new PointF(10, 15)).Value;
                PointF b = zp.ImageToDisplay(new PointF(10 + SQ, 15)).Value;
                var dm = new CalculatedDistanceMarker(a, false);
                dm.EndPoint = b;
                ac.AddDistMarker(dm);
                dm.Length = 10;
                dm.LengthUnit = AmpDisplayUnit.Millimeters;
                Assert.True(dm.CalculateDistance());

                // Pinhole camera: distance = length * focal length / (pixels * pixel size).
                double expectedMeters = 0.010 * (rp.FocalLength / 1000.0) / (SQ * rp.PixelSize * 1e-6);
                Assert.Equal(enDistanceUnits.Meters, ac.DistanceUnits);
                Assert.Equal(expectedMeters, dm.Distance, 3);

                // A 10 mm target spanning SQ image pixels, as the target finder hands it over, gives the same
                // distance in the container's unit.
                Assert.True(DistMarkerHelpers.CalculateDistance(ac, SQ, 10, AmpDisplayUnit.Millimeters, out double distance, out AmpDisplayUnit unit));
                Assert.Equal(AmpDisplayUnit.Meters, unit);
                Assert.Equal(expectedMeters, distance, 3);

                // The marker dialog's Calculated box: a manual marker is replaced by a calculated one.
                var manual = new ManualDistanceMarker(new PointF(W / 2f, H / 2f), true);
                ac.AddDistMarker(manual);
                Assert.True(ac.PositionAnnotation(manual));
                var replaced = new CalculatedDistanceMarker(manual) { LengthUnit = AmpDisplayUnit.Meter };
                ac.ReplaceDistMarker(manual, replaced);
                Assert.True(replaced.CalculateDistance());
                Assert.True(replaced.Distance > 0);
            }
        }

        [Fact]
        public void RoiArrayDialog_ShowsTheGridsOwnDistanceLocation()
        {
            using (var form = new Form())
            {
                ImageControl ic = ShowImageControl(form);
                ic.SharedSettings = new AppSettingsShared();
                ic.SetImage(0, T0, Frame(0), W, H, enFrameOrientation.Normal);
                AnnotationContainer ac = ic.AnnotationContainer;
                Annotation.Preferences = ac.Preferences;   // an earlier test may have left the annotations another instance
                foreach (string name in new[] { "Near", "Far" })
                    ac.AddDistMarker(new ManualDistanceMarker(new PointF(W / 2f, H / 2f), true) { DistanceName = name });
                var grid = new QUAVIREX.Shared.Controls.ROIs.RoiArrayContainer(new Point(20, 20)) { Distance = new DistanceInfo("Far", 5, enDistanceUnits.Meters) };

                var dlg = new RoiArrayPropertiesDialog(_logger, ac, ic.SharedSettings);
                var cmbRoiDist = (ComboBox)typeof(RoiArrayPropertiesDialog)
                    .GetField("cmbRoiDist", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
                dlg.ActiveAnnotation = grid;     // first activation, then a refresh
                dlg.ActiveAnnotation = grid;
                Assert.Equal("Far", ((DistanceInfo)cmbRoiDist.SelectedItem).LocationName);
            }
        }

        [Fact]
        public void RoiOptionsDialog_InTouchMode_ShowsTheFontPicker()
        {
            using (var dlg = new RoiOptionsDialog(_logger, new AppSettingsShared(), true))
            {
                dlg.Show();
                Control gbFont = dlg.Controls.Find("gbFont", false).Single();
                Assert.True(dlg.ClientRectangle.Contains(gbFont.Bounds), $"{gbFont.Bounds} outside {dlg.ClientRectangle}");
                dlg.Close();
            }
        }

        [Fact]
        public void AlarmOverlayOptionsWindow_OpensBeforeTheCalculatorHasPreferences()
        {
            RecordingProperties rp;
            WriteRecording(out rp);
            AlarmOverlayCalculator.Release();
            using (var prefs = new AlarmOverlayPrefsControl(_logger, () => rp, new AppSettingsShared()))
                Assert.NotNull(prefs);
        }

        [Fact]
        public void RoiMenu_InModalRoiStyle_NamesTheMeasurementLocationEntries()
        {
            Assert.Equal("Delete Measurement Location", ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeleteMeasurementLocation));
            Assert.Equal("Delete All Measurement Locations", ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DeleteAllMeasurementLocations));
            Assert.Equal("Duplicate Measurement Location", ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DuplicateMeasurementLocation));
            Assert.Equal("Duplicate All Measurement Locations", ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.DuplicateAllMeasurementLocations));
        }

        [Fact]
        public void Measurements_OnAnImageWithoutPixelScaling_ShowTheValueAsUnknown()
        {
            using (var form = new Form())
            {
                ImageControl ic = ShowImageControl(form);
                ic.SharedSettings = new AppSettingsShared();
                ic.SetImage(0, T0, Frame(0), W, H, enFrameOrientation.Normal);   // no recording properties, so no pixel scaling
                AnnotationContainer ac = ic.AnnotationContainer;
                Annotation.Preferences = ac.Preferences;   // an earlier test may have left the annotations another instance
                ImageZoomPan zp = ic.GetImageZoomPan();
                PointF[] img = { new PointF(10, 15), new PointF(10 + SQ, 15), new PointF(10 + SQ, 15 + SQ) };
                Point[] scr = Array.ConvertAll(img, p => Point.Round(zp.ImageToDisplay(p).Value));

                // Drawn as the image display draws them: the points are placed, then creation ends.
                var dist = new MeasDistAnnotation(scr[0]);
                ac.AddAnnotation(dist);
                dist.AddDragPoint(scr[1]);
                dist.Creating = false;
                dist.PointsImage = new[] { img[0], img[1], img[1] };
                Assert.Equal("??.??", dist.ValueDisplay);

                var angle = new MeasAngleAnnotation(scr[0]);
                ac.AddAnnotation(angle);
                angle.AddDragPoint(scr[1]);
                angle.FinalDragPoint(scr[2]);
                angle.PointsImage = img;
                angle.CalculateValue();
                Assert.Equal("??.??", angle.ValueDisplay);
            }
        }
    }
}
