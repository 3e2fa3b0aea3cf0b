using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ModalAnalysis.ContentPanes;
using QUAVIREX.Modal.Structs;
using Viewer.Tests;
using Xunit;
using static ModalAnalysis.Tests.RingingBench;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// The plot tabs of the main window's Analyze pane on a project whose response rings at F0,
    /// opened in the window: what a user picks in a tab's selector is plotted from the project,
    /// with the tab's options.
    /// </summary>
    public class AnalyzePaneTests : RingingProject
    {
        [Fact]
        public void Spectrum_OfAPickedMeasurement_PeaksAtTheRingingFrequency_InDbWhenPreferred()
        {
            Ui.Run(() =>
            {
                MainModalForm main = Window("buttonAnalyze_Click", out ModalProjectStruct project);
                var pane = AnalysisTab<Analysis_Spectrum>(main, "Spectrum");
                var plot = (ModalPlot_Spec)pane.GetPlotList().Single();
                MeasurementSelector selector = Field<MeasurementSelector>(plot, "_mlc");

                Check(selector, "P1X");
                Check(selector, "P2X");
                var p1 = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(plot, "_plot"), "P1X");
                var p2 = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(plot, "_plot"), "P2X");
                Assert.InRange(PeakAt(p1), F0 - DeltaFreq, F0 + DeltaFreq);
                // The second location moves twice as far.
                Assert.Equal(2 * p1.y.Max(), p2.y.Max(), 3);

                // Options > Unit and Display Preferences: the plots follow the project's dB
                // setting, as the window tells its pane.
                _settings.ShowFreqPlotsInDb = true;
                project.SetUnitPreferences(_settings);
                ((Content_Analyze)main.CurrentContentPane).UnitPreferencesChanged();
                var db = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(plot, "_plot"), "P1X");
                Assert.Equal(PeakAt(p1), PeakAt(db));
                Assert.Equal(20 * Math.Log10(p1.y.Max()), db.y.Max(), 2);
                pane.Cleanup();
            });
        }

        [Fact]
        public void FrfPhaseAndCoherence_OfAPickedDerivedMeasurement_ShowTheModeAtTheRingingFrequency()
        {
            Ui.Run(() =>
            {
                MainModalForm main = Window("buttonAnalyze_Click", out ModalProjectStruct project);
                DerivedMeasurement dm = project.GetDerivedMeasurements().Single(x => x.Numerator.Name == "P1X");
                // Each tab in turn, the measurement picked in its plot's selector.
                ModalPlot_Base[] plots = new[] { "FRF", "Phase", "Coherence" }.Select(tab =>
                {
                    ModalPlot_Base plot = AnalysisTab<Analysis_Base>(main, tab).GetPlotList().Single();
                    Check(Field<DerivedMeasurementSelector>(plot, "_dms"), dm.Name);
                    return plot;
                }).ToArray();
                ModalPlot_Base frf = plots[0], phase = plots[1], coh = plots[2];

                var magnitude = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(frf, "_plot"), dm.Name);
                double peak = PeakAt(magnitude);
                Assert.InRange(peak, F0 - DeltaFreq, F0 + DeltaFreq);
                Assert.Equal("Compliance mm/N", Field<QUAVIREX.Shared.Controls.CustomPlot>(frf, "_plot").YAxisLabel);

                // Displacement over force lags by about a quarter turn at the resonance, as the
                // mode's response at that frequency does.
                var angle = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(phase, "_plot"), dm.Name);
                double expected = Response(peak).Phase * 180 / Math.PI;
                Assert.InRange(angle.y[Array.IndexOf(angle.x, peak)], expected - 3, expected + 3);

                // The response is the force's alone: coherent wherever it moves.
                var coherence = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(coh, "_plot"), dm.Name);
                Assert.InRange(coherence.y[Array.IndexOf(coherence.x, peak)], 0.99, 1.01);

                // The plots' menus in their tabs: the FRF in decibels, the phase unwrapped.
                AnalysisTab<Analysis_FRF>(main, "FRF");
                Menu(frf, "Decibel").PerformClick();
                var frfDb = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(frf, "_plot"), dm.Name);
                Assert.Equal(20 * Math.Log10(magnitude.y.Max()), frfDb.y.Max(), 2);
                AnalysisTab<Analysis_Phase>(main, "Phase");
                Menu(phase, "Unwrap Phase").PerformClick();
                var unwrapped = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(phase, "_plot"), dm.Name);
                Assert.Equal(project.GetFRFPhase(dm, true, false).phase.Skip(1).Select(v => (double)(float)v), unwrapped.y);
                Assert.NotEqual(angle.y, unwrapped.y);

                // Unpicked, the FRF's trace goes.
                AnalysisTab<Analysis_FRF>(main, "FRF");
                Field<DerivedMeasurementSelector>(frf, "_dms").Controls.OfType<CheckBox>().Single(c => c.Checked && c.Tag is DerivedMeasurement).Checked = false;
                Assert.Null(Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(frf, "_plot"), dm.Name).y);
            });
        }

        [Fact]
        public void DerivedMeasurementAdded_InAnFrfSelector_ARatioOfAMeasurementToItselfOrTwiceTheSameRefused()
        {
            Ui.Run(() =>
            {
                MainModalForm main = Window("buttonAnalyze_Click", out ModalProjectStruct project);
                DerivedMeasurement existing = project.GetDerivedMeasurements().First();
                MeasurementStruct p1y = project.GetMeasurements().Single(m => m.Name == "P1Y");
                MeasurementStruct p2x = project.GetMeasurements().Single(m => m.Name == "P2X");
                var pairs = new[] { (p2x, p2x), (existing.Numerator, existing.Denominator), (p1y, p2x) };
                var pane = AnalysisTab<Analysis_FRF>(main, "FRF");
                ModalPlot_Base plot = pane.GetPlotList().Single();
                var selector = Field<DerivedMeasurementSelector>(plot, "_dms");
                Func<int> steps = AnswerInTurn<AddDerivedMeasDlg>(pairs.Length, (dlg, step) =>
                {
                    Ui.Ctl<ComboBox>(dlg, "comboNumerator").SelectedItem = pairs[step].Item1;
                    Ui.Ctl<ComboBox>(dlg, "comboDenominator").SelectedItem = pairs[step].Item2;
                });
                // The window is not shown (its Shown handler makes the licence check): its enabled
                // button is pressed through its handler.
                Assert.True(Ui.Ctl<Button>(selector, "buttonAddMeas").Enabled);
                Ui.Call(selector, "buttonAddMeas_Click", null, EventArgs.Empty);
                Assert.Equal(pairs.Length, steps());

                Assert.Equal(new[] { "The numerator and the denominator of a derived measurement must differ.", "A derived measurement with this name already exists." }, Ui.Messages);
                DerivedMeasurement added = project.GetDerivedMeasurements().Single(d => d.Name == "P1Y/P2X");
                // The selectors list it, and picked, its FRF is plotted (a response over a
                // response of the same mode: flat through the mode, 0.3 / 2 at every line).
                Check(selector, added.Name);
                var ratio = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(plot, "_plot"), added.Name);
                Assert.InRange(ratio.y[Array.IndexOf(ratio.x, ratio.x.OrderBy(f => Math.Abs(f - F0)).First())], 0.14, 0.16);
            });
        }

        /// <summary>
        /// An item of the menu a plot opens when its data area is right-clicked.
        /// </summary>
        private static ToolStripMenuItem Menu(ModalPlot_Base plot, string text)
        {
            var args = new object[] { plot, System.Drawing.PointF.Empty, QUAVIREX.Shared.Controls.QuavirexPlot.PlotClickType.DataArea, new ContextMenuStrip() };
            plot.GetType().GetMethod("_plot_RightClicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(plot, args);
            var menu = (ContextMenuStrip)args[3];
            menu.Show(plot, System.Drawing.Point.Empty);
            return menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
        }

        [Fact]
        public void Waveform_OfAPickedMeasurement_IsItsMotionInTheLastSample_AndEachSampleOnRequest()
        {
            Ui.Run(() =>
            {
                MainModalForm main = Window("buttonAnalyze_Click", out ModalProjectStruct project);
                var pane = AnalysisTab<Analysis_Waveform>(main, "Waveform");
                object shown = null;
                pane.MeasurementSelectionChanged += (s, e) => shown = s;
                var plot = (ModalPlot_Wfrm)pane.GetPlotList().Single();
                Check(Field<MeasurementSelector>(plot, "_mlc"), "P2X");
                Assert.Same(plot, shown);
                Assert.Equal("P2X", plot.DisplayedMeasurements.Single().Name);

                MeasurementStruct p2x = project.GetMeasurements().Single(m => m.Name == "P2X");
                var trace = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(plot, "_plot"), "P2X");
                Assert.Equal(project.GetWaveform(p2x, Samples - 1, false, false).data.Select(v => (double)v), trace.y);
                Assert.Equal(1 / Fps, trace.x[1] - trace.x[0], 6);

                plot.CurrentSample = 1;
                trace = Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(plot, "_plot"), "P2X");
                Assert.Equal(project.GetWaveform(p2x, 0, false, false).data.Select(v => (double)v), trace.y);
                Assert.NotEqual(project.GetWaveform(p2x, 1, false, false).data.Select(v => (double)v), trace.y);
            });
        }
    }
}
