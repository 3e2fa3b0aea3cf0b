using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using Xunit;

namespace SharedControls.Tests
{
    /// <summary>
    /// The plot engine and the analysis plot windows of 026, each job through the part's
    /// own classes, on a form shown under Xvfb.
    /// </summary>
    public class PlotTests
    {
        private static float[] Tones(int n, double rate, params double[] freqAmp)
        {
            // freqAmp holds (frequency Hz, amplitude) pairs
            float[] w = new float[n];
            for (int i = 0; i < n; i++)
                for (int k = 0; k < freqAmp.Length; k += 2)
                    w[i] += (float)(freqAmp[k + 1] * Math.Sin(2.0 * Math.PI * freqAmp[k] * i / rate));
            return w;
        }

        private static double D(object o)
        {
            return Convert.ToDouble(o, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void XYPlot_DrawsItsDataOnNumericTimeAndFrequencyAxes_ZoomNarrowsTheRange_CursorReadsTheValue()
        {
            using (Form form = new Form { Width = 600, Height = 400 })
            using (QuavirexPlotXY plot = new QuavirexPlotXY { Dock = DockStyle.Fill })
            {
                form.Controls.Add(plot);
                form.Show();

                foreach (Axis xAxis in new Axis[] { new NumericAxis(), new TimeAxis(), new FrequencyAxis() })
                {
                    ShowRamp(plot, xAxis, PlotCursorMode.Single);

                    object xMin, xMax;
                    plot.XAxis.GetDataLimits(out xMin, out xMax);
                    Assert.Equal(0.0, D(xMin), 3);
                    Assert.Equal(49.5, D(xMax), 3);
                    Assert.True(D(plot.YAxis.Maximum) >= 99.0);

                    // the trace spans the data area: its last point lands near the right edge, its
                    // largest value near the top
                    Assert.True(plot.AxisWorldToScreen(PlotAxis.X, 0, 49.5) > 0.8f * plot.Width);
                    Assert.True(plot.AxisWorldToScreen(PlotAxis.Y, 0, 99.0) < 0.2f * plot.Height);
                    using (Bitmap bmp = plot.GetPlotBitmap())
                        Assert.Equal(plot.Width, bmp.Width);

                    object range, offset;
                    plot.XAxis.GetRangeOffset(out range, out offset);
                    double span = D(range);
                    plot.XAxis.ZoomIn();
                    plot.XAxis.GetRangeOffset(out range, out offset);
                    Assert.Equal(span / 2, D(range), 3);

                    Assert.True(plot.CursorToCoordinate(20.0, null, null));
                    object cx, cy, cz;
                    Assert.True(plot.GetCursor(out cx, out cy, out cz));
                    Assert.Equal(20.0, D(cx), 3);
                    Assert.Equal(40.0, D(cy), 3);
                }
            }
        }

        /// <summary> Shows y = 2x at x = 0, 0.5, ... 49.5 on the plot, over the given x axis and in the given cursor mode. </summary>
        private static void ShowRamp(QuavirexPlotXY plot, Axis xAxis, PlotCursorMode mode)
        {
            float[] y = Enumerable.Range(0, 100).Select(i => (float)i).ToArray();
            Data1Num data = new Data1Num();
            data.Populate(y.Length, y, 0.5f, 0f);
            plot.XAxis = xAxis;
            plot.CursorMode = mode;
            plot.SetData(data);
            plot.XAxis.SetAutoScale();
            plot.YAxis.SetAutoScale();
            Application.DoEvents();
        }

        [Fact]
        public void SidebandAndHarmonicCursorsWithAReference_AreDrawnAndTheReferenceIsGrabbedWhereItIs_OnTheOneAndTwoYAxisPlots()
        {
            foreach (QuavirexPlotXY made in new QuavirexPlotXY[] { new QuavirexPlotXY(), new QuavirexPlotXYY() })
            using (Form form = new Form { Width = 600, Height = 400 })
            using (QuavirexPlotXY plot = made)
            {
                plot.Dock = DockStyle.Fill;
                form.Controls.Add(plot);
                form.Show();

                // the readout beside the plot is not needed here; its mode button has no images under Mono
                plot.CursorDisplayMode = PlotCursorDisplayMode.None;
                // sideband spacing is the distance between the two cursors, here none; flags and
                // no count limit are the defaults
                ShowRamp(plot, new FrequencyAxis(), PlotCursorMode.Sideband);
                Assert.True(plot.CursorToCoordinate(20.0, null, null));
                Assert.True(plot.ReferenceCursorToCoordinate(20.0, null, null));

                // drawn on a thread of its own, so a drawing that never ends fails the test
                Thread draw = new Thread(() => plot.GetPlotBitmap().Dispose()) { IsBackground = true };
                draw.Start();
                Assert.True(draw.Join(20000), plot.GetType().Name + " finished drawing its sideband cursors");

                // harmonics every 10 along a numeric axis, drawn as lines from the bottom, with
                // the active cursor at 20 and the reference at 33: the reference is grabbed at 33
                ShowRamp(plot, new NumericAxis(), PlotCursorMode.Harmonic);
                plot.HarmonicCursorPeriod = 10.0;
                plot.HarmonicCursorTrackData = false;
                Assert.True(plot.CursorToCoordinate(20.0, null, null));
                Assert.True(plot.ReferenceCursorToCoordinate(33.0, null, null));
                plot.GetPlotBitmap().Dispose();
                QUAVIREX.Shared.Controls.Cursor reference = ((System.Collections.ArrayList)typeof(QuavirexPlot)
                    .GetField("cursorsList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(plot))
                    .Cast<QUAVIREX.Shared.Controls.Cursor>().Single(c => c.Reference != null);
                using (Graphics g = plot.CreateGraphics())
                {
                    RectangleF grab = reference.Bounds.GetBounds(g);
                    Assert.Equal(plot.AxisWorldToScreen(PlotAxis.X, 0, 33.0), grab.X + grab.Width / 2, 0);
                }
            }
        }

        [Fact]
        public void ScanTimesPlot_ReferenceCursorLeftAlone_ReadsTheReference()
        {
            // the viewer's Scan Times > Plots window, filled as ScanTimesForm fills it
            using (ScanFrametimesPlots form = new ScanFrametimesPlots())
            {
                form.SetData(4, new float[] { 10f, 10f, 20f, 10f });
                form.Show();
                Application.DoEvents();
                CursorPlot plot = MapTests.All(form).OfType<CursorPlot>().First(p => p.Visible);
                Assert.True(plot.CursorToPoint(0, 1));
                Assert.True(plot.ReferenceCursorToPoint(0, 2));

                // only the reference cursor is left, and the cursors are brought up to date
                plot.ClearActiveCursor();
                plot.ForceCursorUpdate();
                Application.DoEvents();

                MeasurementOverlay readout = (MeasurementOverlay)typeof(CursorPlot)
                    .GetField("_ovlyCursor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(plot);
                Assert.Equal(new[] { "Ref-Frame / Time", "    2 / 20.000" }, readout.Text);
            }
        }

        /// <summary> The spectrum of 3.0 at 12.5 Hz and 1.5 at 31 Hz, 400 samples at 200 Hz, with its line spacing. </summary>
        private static float[] ToneSpectrum(out float deltaFreq)
        {
            const double rate = 200.0;
            const int n = 400;
            float[] wfrm = Tones(n, rate, 12.5, 3.0, 31.0, 1.5);
            float[] re = (float[])wfrm.Clone();
            float[] im = new float[n];
            deltaFreq = (float)(rate / n);
            return SimpleDFT.PerformDFT_Magnitude(1, enWindowType.Hann, n, ref re, ref im);
        }

        [Fact]
        public void SpectrumOfKnownTones_PeaksAtTheirFrequencies_TopFrequencyListNamesThem()
        {
            float deltaFreq;
            float[] spec = ToneSpectrum(out deltaFreq);

            // lines 25 and 62 carry the tones, with their amplitudes
            Assert.Equal(3.0, spec[25], 1);
            Assert.Equal(1.5, spec[62], 1);

            using (Form form = new Form { Width = 700, Height = 500 })
            using (SpectrumPlotSimple plot = new SpectrumPlotSimple { Dock = DockStyle.Top, Height = 250 })
            using (TopFreqSelectionList list = new TopFreqSelectionList(null, null) { Dock = DockStyle.Fill })
            {
                form.Controls.Add(list);
                form.Controls.Add(plot);
                form.Show();
                plot.DisplayData(spec, deltaFreq, "Amplitude", enFreqUnits.Hz);
                Application.DoEvents();
                using (Bitmap bmp = plot.GetBitmap())
                    Assert.Equal(250, bmp.Height);

                List<TopFreqContainer> top = list.Populate(spec, deltaFreq, Path.Combine(Path.GetTempPath(), "tones.rec"), enFreqUnits.Hz, enMotMapSpecType.Average);
                Application.DoEvents();
                List<float> freqs = top.Select(t => t.BaseFreq).ToList();
                Assert.Contains(freqs, f => Math.Abs(f - 12.5) < deltaFreq);
                Assert.Contains(freqs, f => Math.Abs(f - 31.0) < deltaFreq);
            }
        }

        [Fact]
        public void TopFrequencyListInCpm_BandEdgesTypedOutOfRange_AreKeptInHzAtTheirLimits()
        {
            float deltaFreq;
            float[] spec = ToneSpectrum(out deltaFreq);
            TopFreqContainer changed = null;
            using (Form form = new Form { Width = 700, Height = 300 })
            using (TopFreqSelectionList list = new TopFreqSelectionList(t => { }, t => changed = t) { Dock = DockStyle.Fill })
            {
                form.Controls.Add(list);
                form.Show();
                List<TopFreqContainer> top = list.Populate(spec, deltaFreq, Path.Combine(Path.GetTempPath(), "tones.rec"), enFreqUnits.CPM, enMotMapSpecType.Average);
                Application.DoEvents();
                // opening an editor on the first row selects it
                list.RenameCurrentItem();
                DevExpress.XtraGrid.Views.Grid.GridView view = (DevExpress.XtraGrid.Views.Grid.GridView)typeof(TopFreqSelectionList)
                    .GetField("gridView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                Guid id = (Guid)((System.Data.DataRowView)view.GetRow(0))["Id"];
                TopFreqContainer first = top.Single(t => t.Id == id);
                float lastLine = (spec.Length - 1) * deltaFreq;

                // the cells are in CPM; an edge typed out of range is kept at its limit, in Hz
                Func<int, float, TopFreqContainer> type = (column, cpm) =>
                {
                    changed = null;
                    view.SetRowCellValue(0, view.Columns[column], cpm);
                    Assert.Same(first, changed);
                    return changed;
                };
                Assert.Equal(first.BaseFreq, type(3, 1e6f).FreqLow, 3);     // low edge above the base
                Assert.Equal(2 * deltaFreq, type(3, 0f).FreqLow, 3);         // low edge below two lines
                Assert.Equal(first.BaseFreq, type(4, 0f).FreqHigh, 3);       // high edge below the base
                Assert.Equal(lastLine, type(4, 1e6f).FreqHigh, 3);           // high edge above the last line
            }
        }

        [Fact]
        public void WaveformSpectrumAndOrbit_ExportToCsvWithThePlottedValues()
        {
            string dir = Path.Combine(Path.GetTempPath(), "s34export_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            AppSettingsShared settings = new AppSettingsShared { FrequencyUnits = enFreqUnits.Hz };
            string sep = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            float[] a = { 1.5f, -2.25f, 0.5f };
            float[] b = { -1f, 3f, 0.125f };

            var wfrm = new List<ExportContainer_Base> { new ExportContainer_Waveform(null, enFreqUnits.Hz, 2.0f, "Meters", a, 0.01, 1.0, enDirection.X, "mils", "Wfrm X", false) };
            var spec = new List<ExportContainer_Base> { new ExportContainer_Spectrum(null, enFreqUnits.Hz, 2.0f, "Meters", a, 0.25, 0.5, 2.8, enDirection.X, "mils", "Spec X", false) };
            var orbit = new List<ExportContainer_Base> { new ExportContainer_Orbit(null, enFreqUnits.Hz, 2.0f, "Meters", a, b, 0.01, 1.0, enDirectionCombination.XY, "mils", "Orbit", false) };

            string wf = Export(new ExportWaveform("run", wfrm, settings, false), Path.Combine(dir, "w.csv"), f => f.GetExportedFile());
            string sf = Export(new ExportSpectrum("run", spec, settings, false), Path.Combine(dir, "s.csv"), f => f.GetExportedFile());
            string of = Export(new ExportOrbit("run", orbit, settings, false), Path.Combine(dir, "o.csv"), f => f.GetExportedFile());

            string w = File.ReadAllText(wf), s = File.ReadAllText(sf), o = File.ReadAllText(of);
            Assert.Contains("Wfrm X", w);
            Assert.Contains("1.0100" + sep + (-2.25f).ToString("0.0000"), w);          // time of sample 1, its value
            Assert.Contains("Spec X", s);
            Assert.Contains("0.7500" + sep + (-2.25f).ToString("0.0000"), s);           // frequency of line 1, its value
            Assert.Contains((-2.25f).ToString("0.0000") + sep + (3f).ToString("0.0000"), o);   // X and Y of sample 1
            Assert.Contains("Distance", w);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CascadeOptionsWindow_OpensOnThePlotsAngle_AndLeavesItUnchanged()
        {
            using (QuavirexPlotCascade plot = new QuavirexPlotCascade())
            {
                plot.CascadeAngle = 20;
                using (CascadePrefsControl prefs = new CascadePrefsControl(plot))
                    Assert.Equal(20, plot.CascadeAngle);
            }
        }

        [Fact]
        public void OrbitExport_TitlesTheColumnsByThePlottedDirections()
        {
            string dir = Path.Combine(Path.GetTempPath(), "orbitdirs_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string sep = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            var orbit = new List<ExportContainer_Base> { new ExportContainer_Orbit(null, enFreqUnits.Hz, 2.0f, "Meters", new float[] { 1f }, new float[] { 2f }, 0.01, 1.0, enDirectionCombination.YX, "mils", "Orbit", false) };
            string of = Export(new ExportOrbit("run", orbit, new AppSettingsShared { FrequencyUnits = enFreqUnits.Hz }, false), Path.Combine(dir, "o.csv"), f => f.GetExportedFile());
            Assert.Contains("Time" + sep + "AmplitudeY" + sep + "AmplitudeX", File.ReadAllText(of));
            Directory.Delete(dir, true);
        }

        /// <summary> Closes the export dialog with OK on the given path and returns the file written. </summary>
        private static string Export<T>(T dlg, string path, Func<T, string> written) where T : Form
        {
            using (dlg)
            {
                dlg.Controls.OfType<TextBox>().First().Text = path;
                dlg.Show();
                dlg.DialogResult = DialogResult.OK;
                dlg.Close();
                Application.DoEvents();
                Assert.True(File.Exists(path));
                return written(dlg);
            }
        }

        [Fact]
        public void OrbitOfTwoSines_DrawsTheEllipseOfTheirAmplitudesAndPhase()
        {
            // x = 2 sin(wt), y = 1 sin(wt + 90 deg): an upright ellipse with half axes 2 and 1
            const int n = 360;
            float[] x = new float[n], y = new float[n];
            for (int i = 0; i < n; i++)
            {
                double t = 2.0 * Math.PI * i / n;
                x[i] = (float)(2.0 * Math.Sin(t));
                y[i] = (float)(1.0 * Math.Sin(t + Math.PI / 2));
            }

            using (Form form = new Form { Width = 500, Height = 500 })
            using (QuavirexPlotXY plot = new QuavirexPlotXY { Dock = DockStyle.Fill })
            {
                form.Controls.Add(plot);
                form.Show();
                QuavirexPlotSetup.SetupOrbitPlot(plot, null);
                Data2Num data = new Data2Num();
                data.Populate(n, x, y);
                plot.SetData(data);
                plot.XAxis.SetAutoScale();
                plot.YAxis.SetAutoScale();
                Application.DoEvents();

                object xMin, xMax, yMin, yMax;
                plot.XAxis.GetDataLimits(out xMin, out xMax);
                plot.YAxis.GetDataLimits(out yMin, out yMax);
                Assert.Equal(-2.0, D(xMin), 2);
                Assert.Equal(2.0, D(xMax), 2);
                Assert.Equal(-1.0, D(yMin), 2);
                Assert.Equal(1.0, D(yMax), 2);

                // at a quarter turn x peaks and the 90 degree phase puts y on zero
                plot.CursorMode = PlotCursorMode.Single;
                Assert.True(plot.CursorToPoint(0, n / 4), "orbit cursor placed");
                object cx, cy, cz;
                Assert.True(plot.GetCursor(out cx, out cy, out cz), "orbit cursor read");
                Assert.Equal(2.0, D(cx), 2);
                Assert.Equal(0.0, D(cy), 1);
            }
        }

        [Fact]
        public void AbsoluteDifferenceOfTwoRegions_GivesTheSameSeparationWithDistancesInMetersOrFeet()
        {
            // two still regions on one anchor, 2 m and 2.01 m from the camera (6.562 ft and 6.594 ft)
            float meters = AbsoluteSeparation(2.0, 2.01, enDistanceUnits.Meters);
            float feet = AbsoluteSeparation(2.0 / 0.3048, 2.01 / 0.3048, enDistanceUnits.Feet);
            Assert.True(meters > 0);
            Assert.InRange(feet / meters, 0.999, 1.001);
        }

        private static float AbsoluteSeparation(double distance1, double distance2, enDistanceUnits unit)
        {
            if (Annotation.Preferences == null)
                Annotation.Preferences = ObjectPreferences.GetInstance(null, "test", new AppSettingsShared());
            Roi[] rois = new Roi[2];
            double[] distances = { distance1, distance2 };
            for (int i = 0; i < 2; i++)
            {
                rois[i] = new Roi(new Point(10, 10), new Size(20, 20));
                rois[i].SetDistanceInfo(new DistanceInfo("", distances[i], unit));
                rois[i].CalculationContainer = new ROICalcContainer(rois[i], new float[8], new float[8], null, null, 0, 0, 100, 0,
                    enUnitSystem.Imperial, enAcquisitionMode.NORMAL, enLightingType.UNKNOWN, default(structAmpUnits),
                    enAmplitudeUnits.Displacement, null, enFreqUnits.Hz, new bool[8], distances[i], unit, "", 0, 20f, 20f);
            }
            ScaledDataSetF diff;
            bool[] err;
            int tOffset;
            IPlotManager pltMgr = (IPlotManager)new PlotManagerOptics().GetTransparentProxy();
            Assert.True(RoiDifferenceCalcs.DifferenceAbsoluteDirection(pltMgr, rois[0], rois[1], enDirection.X, out diff, out err, out tOffset));
            return diff.Values[0];
        }

        /// <summary> A plot manager that knows only the camera's pixel size (um) and focal length (mm). </summary>
        private class PlotManagerOptics : System.Runtime.Remoting.Proxies.RealProxy
        {
            public PlotManagerOptics() : base(typeof(IPlotManager)) { }

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg;
                object ret = call.MethodName == "get_PixelSize" ? 5.86 : call.MethodName == "get_FocalLength" ? (object)25.0 : null;
                return new System.Runtime.Remoting.Messaging.ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
