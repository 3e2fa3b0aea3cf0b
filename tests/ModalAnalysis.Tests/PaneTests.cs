using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using ModalAnalysis.ContentPanes;
using QUAVIREX.Modal.Calculations;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using Viewer.Tests;
using Xunit;
using static ModalAnalysis.Tests.RingingBench;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// The Analyze and Stability panes as the main window shows them after the licence check, on
    /// a project acquired through the model whose response rings at F0, with the camera's
    /// recordings of each sample.
    /// </summary>
    public class PaneTests : RingingProject
    {
        [Fact]
        public void AnalyzePane_HostsItsTabsInTheTabbedView_EachTabShowingTheProject()
        {
            Ui.Run(() =>
            {
                MainModalForm main = Window("buttonAnalyze_Click", out ModalProjectStruct project);
                var pane = Assert.IsType<Content_Analyze>(main.CurrentContentPane);

                TabControl tabs = All(pane).OfType<TabControl>().Single();
                Assert.Equal(new[] { "Recordings", "Waveform", "Spectrum", "FRF", "Coherence", "Phase", "Coherence Map" },
                    tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                // The recordings tab is brought forward with the project's first recording.
                Assert.IsType<Analysis_Video>(tabs.SelectedTab.Controls.Cast<Control>().Single());

                var frfPane = Assert.IsType<Analysis_FRF>(AnalysisTab<object>(main, "FRF"));
                Assert.Same(frfPane, tabs.SelectedTab.Controls.Cast<Control>().Single());
                ModalPlot_Base frf = frfPane.GetPlotList().Single();
                DerivedMeasurement dm = project.GetDerivedMeasurements().Single(x => x.Numerator.Name == "P2X");
                Check(Field<DerivedMeasurementSelector>(frf, "_dms"), dm.Name);
                Assert.InRange(PeakAt(Trace(Field<QUAVIREX.Shared.Controls.CustomPlot>(frf, "_plot"), dm.Name)), F0 - DeltaFreq, F0 + DeltaFreq);

                Assert.True(pane.ChangingContext());
                pane.Cleanup();
            });
        }

        [Fact]
        public void StabilityPane_DiagramOfAPickedMeasurement_HasItsStablePoleAtTheRingingFrequency_OptionsRecalculate()
        {
            Ui.Run(() =>
            {
                MainModalForm main = Window("buttonStability_Click", out ModalProjectStruct project);
                DerivedMeasurement dm = project.GetDerivedMeasurements().Single(x => x.Numerator.Name == "P1X");
                var pane = Assert.IsType<Content_Stability>(main.CurrentContentPane);
                var stability = Field<Stability_Analysis>(pane, "_stabilityAnalysis");

                // The measurement is picked in the list on the left.
                CheckedListBox list = All(Field<DerivedMeasurementDisplay>(stability, "_dmd")).OfType<CheckedListBox>().Single();
                list.SetItemChecked(list.Items.IndexOf(dm), true);
                Application.DoEvents();

                var plot = Field<ModalStabilityPlot>(stability, "_plot");
                var frf = (Data2Num)plot.GetData(0);
                float[] x = Enumerable.Range(0, frf.Points).Select(i => Point(frf, i).x).ToArray();
                float[] y = Enumerable.Range(0, frf.Points).Select(i => Point(frf, i).y).ToArray();
                Assert.InRange(x[Array.IndexOf(y, y.Max())], F0 - DeltaFreq, F0 + DeltaFreq);

                // The stable poles (squares, the third symbol trace after the FRF) stand at F0
                // from some model order up; the mode found is marked there.
                var stable = (Data2Num)plot.GetData(3);
                Assert.True(stable.Points > 1);
                Assert.All(Enumerable.Range(0, stable.Points), i => Assert.InRange(Point(stable, i).x, F0 - 0.5, F0 + 0.5));
                CalculatedModeShape mode = Assert.Single(dm.CalcContainer.CalculatedModeShapes);
                Assert.InRange(mode.frequency, F0 - 0.5, F0 + 0.5);

                // The overall plot shows the curve fit, its peak at the mode.
                var overall = Field<ModalOverallPlot>(stability, "_plotOverall");
                var recon = (Data2Num)overall.GetData(0);
                float[] rx = Enumerable.Range(0, recon.Points).Select(i => Point(recon, i).x).ToArray();
                float[] ry = Enumerable.Range(0, recon.Points).Select(i => Point(recon, i).y).ToArray();
                Assert.InRange(rx[Array.IndexOf(ry, ry.Max())], F0 - 2 * DeltaFreq, F0 + 2 * DeltaFreq);

                // Options: a lower highest model order is recalculated into the diagram.
                int topOrder = Enumerable.Range(0, stable.Points).Max(i => (int)Point(stable, i).y);
                var options = Field<StabilityOptionsDisplay>(stability, "_sod");
                Ui.When<StabilityOptionsDisplay>(f => true, f =>
                {
                    Ui.Ctl<NumericUpDown>(f, "numericMaxOrder").Value = topOrder - 4;
                    Ui.Click(f, "buttonOK");
                });
                Ui.Call(stability, "OnStabilityOptions", null, EventArgs.Empty);
                Assert.Equal(topOrder - 4, project.StabilityProperties.MaxOrder);
                stable = (Data2Num)plot.GetData(3);
                Assert.True(Enumerable.Range(0, stable.Points).Max(i => (int)Point(stable, i).y) <= topOrder - 4);

                // The mode-shape tree lists the project's mode at F0; picking it there marks
                // its pole in the diagram.
                var msd = Field<ModeShapeTree>(stability, "_msd");
                TreeList tree = All(msd).OfType<TreeList>().Single();
                var node = tree.Nodes.Cast<DevExpress.XtraTreeList.Nodes.TreeListNode>().Single();
                ModeShape shape = (ModeShape)node.Tag;
                Assert.InRange(shape.CenterFrequency, F0 - 0.5, F0 + 0.5);
                TreeView view = All(tree).OfType<TreeView>().Single();
                TreeNode row = view.Nodes[0];
                var click = new MouseEventArgs(MouseButtons.Left, 1, row.Bounds.X + 4, row.Bounds.Y + row.Bounds.Height / 2, 0);
                foreach (string handler in new[] { "OnMouseDown", "OnMouseClick" })
                    typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(view, new object[] { click });
                Assert.Same(shape, Field<ModeShape>(stability, "_selectedModeShape"));
                Assert.Equal(System.Drawing.Color.Black, Field<MarkerOverlay>(plot, "_selectedMarkerOverlay").MarkerColor);

                // Synch: every derived measurement in which the mode was found is picked.
                list.SetItemChecked(list.Items.IndexOf(dm), false);
                // The window is not shown (its Shown handler makes the licence check): its enabled
                // button is pressed through its handler.
                Assert.True(Ui.Ctl<Button>(msd, "buttonAddModeShape").Enabled);
                Ui.Call(msd, "buttonAddModeShape_Click", null, EventArgs.Empty);
                Assert.Equal(project.GetDerivedMeasurements().Where(d => d.CalcContainer.CalculatedModeShapes.Count > 0).Select(d => d.Name).OrderBy(n => n),
                    list.CheckedItems.Cast<DerivedMeasurement>().Select(d => d.Name).OrderBy(n => n));

                // Modes added by hand have no rows under them; the table's image (copied or
                // saved) still grows by a row for each.
                Func<int> tableHeight = () => { using (var table = (System.Drawing.Bitmap)Ui.Call(msd, "GetTableImage")) return table.Height; };
                int height = tableHeight();
                project.ModeShapes.Add(new ModeShape(F0 + 5, 1, F0 + 4, F0 + 6, ModeShapeSource.UserDefined));
                project.ModeShapes.Add(new ModeShape(F0 + 9, 1, F0 + 8, F0 + 10, ModeShapeSource.UserDefined));
                msd.Populate();
                Assert.Equal(height + 2 * tree.ViewInfo.RowsInfo[tree.Nodes[2]].Bounds.Height, tableHeight());
                project.ModeShapes.RemoveAll(s => s.Source == ModeShapeSource.UserDefined);
                msd.Populate();

                // The camera tab: the project's recording with its measurement locations.
                TabControl tabs = All(stability).OfType<TabControl>().Single();
                tabs.SelectedIndex = 1;
                Application.DoEvents();
                var camera = (Stability_CameraDisplay)tabs.SelectedTab.Controls.Cast<Control>().Single();
                var image = Field<ImageControl>(camera, "_imageControl");
                Assert.True(image.IsRawImageValid);
                Assert.Equal(new[] { "P1", "P2" }, image.GetROIs().Select(r => ((MeasurementLocationStruct)r.Tag).Name).OrderBy(n => n));
                // A project whose first recording can't be opened is loaded with its locations.
                string recording = project.GetAssociatedRecordings()[0];
                File.Move(recording, recording + ".moved");
                camera.LoadProject(project);
                File.Move(recording + ".moved", recording);
                Assert.Equal(new[] { "P1", "P2" }, image.GetROIs().Select(r => ((MeasurementLocationStruct)r.Tag).Name).OrderBy(n => n));

                Assert.True(pane.ChangingContext());
                pane.Cleanup();
            });
        }

        [Fact]
        public void RecordingsTab_FiltersTheRecordingAtAMode_PlaysItAmplified_AndExportsItsVideo()
        {
            Ui.Run(() =>
            {
                MainModalForm main = Window("buttonAnalyze_Click", out ModalProjectStruct project);
                var video = AnalysisTab<Analysis_Video>(main, "Recordings");

                ListView modes = Ui.Ctl<ListView>(video, "listViewFrequencies");
                Assert.Equal(2, modes.Items.Count);
                ModeShape mode = (ModeShape)modes.Items[1].Tag;
                Assert.InRange(mode.CenterFrequency, F0 - 0.5, F0 + 0.5);

                // Picking the mode filters the first sample's recording at it and shows that.
                modes.Items[1].Selected = true;
                Application.DoEvents();
                string filtered = project.GetFilteredRecording(mode);
                Assert.True(File.Exists(filtered));
                Assert.Equal(filtered, Field<string>(video, "_currentRecPath"));
                // Each location's motion in the filtered recording: the second moves twice
                // as far as the first, as the mode shape has it.
                double[] swing = project.MeasurementLocations.Where(l => l.ItemType == ItemType.Optical)
                    .Select(l => mode.FilteredOpticalTriaxes[l.Id].wfrmX).Select(x => (double)(x.Max() - x.Min())).ToArray();
                Assert.InRange(swing[1] / swing[0], 1.6, 2.4);

                // Play runs through the filtered recording's frames.
                uint start = Field<uint>(video, "_imgIdx");
                Ui.Call(video, "buttonPlay_Click", null, EventArgs.Empty);
                Assert.True(Ui.PumpUntil(() => Field<uint>(video, "_imgIdx") != start, 20));
                Ui.Call(video, "buttonPause_Click", null, EventArgs.Empty);

                // Export: the video of the amplified recording goes to the videos folder.
                Ui.When<ExportSpecification>(f => true, f => Ui.Click(f, "buttonOK"));
                Ui.When<ExportComplete>(f => true, f => f.DialogResult = DialogResult.OK);
                Ui.Call(video, "buttonExport_Click", null, EventArgs.Empty);
                string exported = Directory.GetFiles(MainModalForm.GetAppSettingsModal().VideoDirectory, Path.GetFileNameWithoutExtension(filtered) + "_exp*.mp4").Single();
                var recProps = Field<ImageAccess.RecordingProperties>(video, "_recProps");
                var mp4 = new ImageAccess.MP4_Import();
                Assert.Equal(0, mp4.InitializeImport(exported, out int w, out int h, out long hns, out long duration, out bool seek));
                int frames = 0;
                for (int[] bgra = new int[w * h]; mp4.ReadFrame(out long ts, ref bgra) == 0; frames++) { }
                mp4.ReleaseVideoInput();
                // The video holds the export span's frames of the filtered recording.
                Assert.Equal(recProps.ExportEndFrame - recProps.ExportStartFrame, frames);
                File.Delete(exported);
                video.Cleanup();
                // The export dialog, owned by the window, ends with it.
                Field<ExportSpecification>(video, "_es").Dispose();
            });
        }

        [Fact]
        public void CoherenceMapTab_MapsTheSamplesCoherenceAtTheModesFrequency_KeptWhenTheProjectIsOpenedAgain()
        {
            Ui.Run(() =>
            {
                MainModalForm main = Window("buttonAnalyze_Click", out ModalProjectStruct project);
                for (int open = 0; open < 2; open++)
                {
                    var analyze = Assert.IsType<Content_Analyze>(main.CurrentContentPane);
                    var map = Assert.IsType<Analysis_CoherenceMap>(AnalysisTab<object>(main, "Coherence Map"));

                    // The spectral cubes of the samples' recordings are made once, beside them.
                    foreach (string recording in project.GetAssociatedRecordings())
                        Assert.NotEmpty(Directory.GetFiles(Path.ChangeExtension(recording, null), "*.fft"));
                    ComboBox frequency = Ui.Ctl<ComboBox>(map, "comboFrequency");
                    if (open == 0)
                        frequency.SelectedItem = frequency.Items.Cast<object>().Single(i => Math.Abs(float.Parse(i.ToString().Split(' ')[0]) - F0) < 0.5);
                    Assert.InRange(float.Parse(frequency.Text.Split(' ')[0]), F0 - 0.5, F0 + 0.5);

                    // Where the spots move the pixels follow the blows in every sample: their coherence
                    // with the force is high, so the map (one minus it) stays low; the still
                    // background has none.
                    float[] values = Field<float[]>(map, "_mapValues");
                    int spot = SpotIndex(1);
                    Assert.InRange(values.Skip(spot - 4 * Width).Take(9 * Width).Max(), 0f, 0.5f);
                    Assert.Equal(0f, values[0]);

                    // The map is saved as an image among the other files, under the name asked for.
                    if (open == 0)
                    {
                        string saved = Path.Combine(MainModalForm.GetAppSettingsShared().OtherFilesDirectory, "ringing map " + Guid.NewGuid().ToString("N") + ".png");
                        Ui.When<SaveFileDlg>(f => true, f =>
                        {
                            Ui.Ctl<TextBox>(f, "textBoxFile").Text = Path.GetFileNameWithoutExtension(saved);
                            Ui.Click(f, "buttonOK");
                        });
                        Ui.Call(map, "Save_Click", null, EventArgs.Empty);
                        using (var image = System.Drawing.Image.FromFile(saved))
                            Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, image.RawFormat);
                        File.Delete(saved);
                    }

                    // Leaving the pane keeps the map's settings in the project, saved with it when
                    // the project is opened again.
                    Assert.True(analyze.ChangingContext());
                    if (open == 0)
                        project = Open(main, project.FileName, "buttonAnalyze_Click");
                }
            });
        }

        [Fact]
        public void RecordingsTab_ModeShapeAddedByHand_AnEmptyOrOutOfRangeBandRefused_HdrOptimizedFilterAtIt()
        {
            Ui.Run(() =>
            {
                MainModalForm main = Window("buttonAnalyze_Click", out ModalProjectStruct project);
                var video = AnalysisTab<Analysis_Video>(main, "Recordings");

                // The frequency list's Add: a band whose top is not above its bottom, then one
                // past Fmax (100 Hz) are refused, and the dialog stays; then 30-34 Hz is taken.
                var bands = new[] { (30f, 25f), (90f, 120f), (30f, 34f) };
                Func<int> steps = AnswerInTurn<AddModeShapeDlg>(bands.Length, (dlg, step) =>
                {
                    Ui.Ctl<FloatTextBox>(dlg, "textBoxMin").Value = bands[step].Item1;
                    Ui.Ctl<FloatTextBox>(dlg, "textBoxMax").Value = bands[step].Item2;
                });
                Ui.Call(video, "OnAddFrequency", null, EventArgs.Empty);
                Assert.Equal(bands.Length, steps());
                Assert.Equal(new[] { "The maximum frequency must be above the minimum frequency.", "The band must lie between 0 and 100.00 Hz." }, Ui.Messages);
                ModeShape byHand = project.ModeShapes.Single(m => m.Source == ModeShapeSource.UserDefined);
                Assert.Equal(32.0, byHand.CenterFrequency, 3);
                Assert.Equal("32.00 Hz (User Defined)", Ui.Ctl<ListView>(video, "listViewFrequencies").Items.Cast<ListViewItem>().Last().Text.Trim());

                // HDR optimization: the recording filtered at the mode over the length whose
                // spectrum has the mode on one of its lines.
                ModeShape mode = project.ModeShapes.Single(m => Math.Abs(m.CenterFrequency - F0) < 0.5);
                int optimized = 0;
                Ui.When<Analysis_Controls.HDR_Optimization>(f => true, f =>
                {
                    optimized = f.GetOptimizedLength();
                    f.DialogResult = DialogResult.OK;
                });
                Assert.True(video.FilterAndLoadRecording(project.GetAssociatedRecordings()[0], mode, true));
                Assert.True(optimized > 0);
                Assert.Equal(0, optimized * (int)F0 % (int)Fps);
                Assert.True(File.Exists(project.GetFilteredRecording(mode)));
                video.Cleanup();
            });
        }

        private static (float x, float y) Point(Data2Num data, int i)
        {
            data.GetPoint(i, false, out object x, out object y, out object z, out bool nan);
            return (Convert.ToSingle(x), Convert.ToSingle(y));
        }
    }
}
