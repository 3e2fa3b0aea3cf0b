using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommunicationsLibrary;
using ImageAccess;
using ModalAnalysis.Export;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using Viewer.Tests;
using Xunit;
using Orientation = QUAVIREX.Modal.Structs.Orientation;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// The main window's jobs, each through the program's own classes as the window joins them:
    /// the UFF export of Options, the renaming of File, and the messages of the explorer program
    /// over its named pipes (the test plays the explorer's side).
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "mmf_" + Guid.NewGuid().ToString("N"));

        public MainWindowTests()
        {
            Directory.CreateDirectory(_dir);
            // The named pipes' message workers of every window made hold a pool thread each for the
            // process's life; the exports' awaits need free ones.
            ThreadPool.SetMinThreads(200, 200);
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The explorer program's side of the pipes: it serves Modal_to_Explorer and writes to
        /// Explorer_to_Modal.
        /// </summary>
        private class ExplorerSide : BaseCommInterface
        {
            public readonly BlockingCollection<TransportData> Received = new BlockingCollection<TransportData>();

            /// <summary>
            /// Modal_to_Explorer is served with an instance for every link that joins: the links of
            /// earlier tests' windows, alive in this process, join it too, and the program's one
            /// instance would take whichever came first.
            /// </summary>
            public ExplorerSide() : base("Explorer_test_unused", "Explorer_to_Modal", null, null)
            {
                new Thread(() =>
                {
                    while (true)
                    {
                        var pipe = new System.IO.Pipes.NamedPipeServerStream("Modal_to_Explorer", System.IO.Pipes.PipeDirection.InOut,
                            System.IO.Pipes.NamedPipeServerStream.MaxAllowedServerInstances, System.IO.Pipes.PipeTransmissionMode.Byte);
                        pipe.WaitForConnection();
                        new Thread(() =>
                        {
                            try
                            {
                                StreamString ss = new StreamString(pipe);
                                while (pipe.IsConnected)
                                    AnnounceMessages(TransportData.Deserialize(ss.ReadString()));
                            }
                            catch (Exception) { }
                        }) { IsBackground = true }.Start();
                    }
                }) { IsBackground = true }.Start();
            }

            public override void AnnounceMessages(TransportData td) { if (td.Message != CommStrings.STATUS_CHECK) Received.Add(td); }
            public bool Send(enRequestType type, string message, Guid context) { return SendMessage(new TransportData(message, type, context)); }
        }

        private static bool Within(int seconds, Func<bool> done)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done() && sw.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(100);
            return done();
        }

        [Fact]
        public void ExportUff_WritesEachDerivedMeasurementsFrfAndCoherenceAsUff58Records()
        {
            using (ModalProjectTests model = new ModalProjectTests())
            {
                var (project, loc) = model.AcquiredProject();
                AppSettingsModal settings = new AppSettingsModal { SaveImageDirectory = _dir };
                ExportDlg dlg = null;
                Ui.Run(() =>
                {
                    dlg = new ExportDlg(settings, project, true);
                    Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                    Task export = Task.Run(() => dlg.ExportAsync());
                    Assert.True(Ui.PumpUntil(() => export.IsCompleted, 30));
                    export.Wait();
                }, f => DialogResult.OK);

                Assert.Equal(_dir, dlg.ExportDirectory);
                string[] lines = File.ReadAllLines(Path.Combine(_dir, "frf.uff"));
                List<int> starts = Enumerable.Range(0, lines.Length).Where(i => lines[i] == "    -1" && i + 1 < lines.Length && lines[i + 1].Trim() == "58").ToList();
                List<DerivedMeasurement> dms = project.GetDerivedMeasurements();
                Assert.Equal(2 * dms.Count, starts.Count);

                // The first record: the FRF of the first derived measurement, the location's
                // response (node 2) over the hammer's force (node 1), complex from 0 Hz.
                DerivedMeasurement dm = dms[0];
                int s = starts[0];
                Assert.Equal(dm.Name, lines[s + 3].Trim());
                string[] function = lines[s + 7].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(new[] { "4", "1", "0", "0" }, function.Take(4));
                Assert.Equal(loc.Name, function[4]);
                Assert.Equal((loc.Index + 1).ToString(), function[5]);
                Assert.Equal(dm.Numerator.Orientation == Orientation.X ? "1" : "2", function[6]);
                Assert.Equal("1", function[8]);
                var (magnitude, deltaFreq, form, units) = project.GetFRFMagnitude(dm, false, true);
                var (phase, _, _) = project.GetFRFPhase(dm, false, true);
                string[] format = lines[s + 8].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(new[] { "6", magnitude.Length.ToString(), "1" }, format.Take(3));
                Assert.Equal(deltaFreq, double.Parse(format[4]), 6);
                Assert.Contains(units, lines[s + 10]);

                // Two complex values a line, each as its real and imaginary parts.
                int peak = Array.IndexOf(magnitude, magnitude.Max());
                string row = lines[s + 13 + peak / 2].Substring(peak % 2 * 40, 40);
                Complex value = new Complex(double.Parse(row.Substring(0, 20)), double.Parse(row.Substring(20)));
                Assert.Equal(magnitude[peak], value.Magnitude, 6);
                Assert.Equal(phase[peak], value.Phase * 180 / Math.PI, 4);

                // Then its coherence, real, six values a line.
                s = starts[1];
                Assert.StartsWith("    6", lines[s + 7]);
                var (coherence, _) = project.GetCoherence(dm, true);
                Assert.Equal(coherence[peak], float.Parse(lines[s + 13 + peak / 6].Substring(peak % 6 * 13, 13)), 4);
            }
        }

        [Fact]
        public void ExportUff_OnAMachineWithCommaDecimals_WritesItsNumbersWithPoints()
        {
            // Other programs read the file's fields with a decimal point, whatever the culture
            // of the machine that wrote it.
            string file = Path.Combine(_dir, "de.uff");
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var record = new UFFRecord("de", Ui.T0, FunctionType.Coherence, 0, "P1", 2, Direction.PositiveX_Translation,
                    "Hammer", 1, Direction.PositiveX_Translation, DataType.RealSinglePrecision, 2);
                record.AbscissaIncrement = 0.25;
                record.Values = new List<float> { 0.5f, 1f };
                UFF.WriteAsync(new List<UFFRecord> { record }, file).Wait();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            string[] lines = File.ReadAllLines(file);
            Assert.Equal("  2.50000E-01", lines[8].Substring(43, 13));
            Assert.Equal("  5.00000E-01  1.00000E+00", lines[13]);
        }

        [Fact]
        public void ExportUff_ARealDoubleRecord_ReadsBackItsValues()
        {
            string file = Path.Combine(_dir, "real.uff");
            var record = new UFFRecord("real", FunctionType.Coherence, 0, "P1", 2, Direction.PositiveX_Translation,
                "Hammer", 1, Direction.PositiveX_Translation) { OrdinateDataType = DataType.RealDoublePrecision, DataPoints = 5 };
            record.DoubleValues = new List<double> { 0.123456789012, -2.5e-7, 1, 42.0000000001, 1e10 };
            UFF.Write(new List<UFFRecord> { record }, file);

            UFFRecord read = UFF.ReadAsync(file).Result;
            Assert.Equal(record.DoubleValues.Count, read.DoubleValues.Count);
            for (int i = 0; i < record.DoubleValues.Count; i++)
                Assert.Equal(record.DoubleValues[i], read.DoubleValues[i], 10);
        }

        /// <summary>
        /// A saved project with two recordings named after it, as Acquire names its samples.
        /// </summary>
        private ModalProjectStruct SavedProjectWithRecordings(string name)
        {
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, enUnitSystem.Metric, 60);
            ModalProjectStruct project = new ModalProjectStruct(Path.Combine(_dir, name + ".mdl"), template, new AppSettingsModal(), null);
            project.Save(null);
            for (int i = 1; i <= 2; i++)
            {
                string recording = Ui.Write(project.RecordingDirectory, name + "_00" + i, 8, 6, 3, enImageFormat.EightBit);
                project.ModalTemplate.ModalDataContainer.Add(new ModalRecord(DateTime.Today, new DaqStream(), Path.GetFileName(recording)));
            }
            project.Save(null);
            return project;
        }

        [Fact]
        public void RenameProject_MovesItsFileFolderAndRecordings_OrLeavesThemAllWhenARecordingIsInUse()
        {
            ModalProjectStruct project = SavedProjectWithRecordings("beam");
            string newFile = Path.Combine(_dir, "plate.mdl");

            ModalProjectStruct renamed = ModalHelpers.RenameProject(project, newFile, new AppSettingsModal(), null, out List<string> oldIds, out List<string> newIds);

            Assert.False(File.Exists(project.FileName));
            Assert.False(Directory.Exists(project.RecordingDirectory));
            Assert.Equal(newFile, renamed.FileName);
            Assert.Equal(new[] { Path.Combine(project.RecordingDirectory, "beam_001.quavirex"), Path.Combine(project.RecordingDirectory, "beam_002.quavirex") }, oldIds.OrderBy(x => x));
            Assert.Equal(new[] { Path.Combine(_dir, "plate", "plate_001.quavirex"), Path.Combine(_dir, "plate", "plate_002.quavirex") }, newIds.OrderBy(x => x));
            ModalProjectStruct opened = new ModalProjectStruct(newFile, new AppSettingsModal(), null, false);
            Assert.Equal("plate", opened.ModalTemplate.Name);
            Assert.Equal(newIds.OrderBy(x => x), opened.GetAssociatedRecordings());
            foreach (string recording in opened.GetAssociatedRecordings())
            {
                ImageFileAccess ifa = new ImageFileAccess();
                Assert.Equal((byte)0, ifa.OpenImageFile(recording, out RecordingProperties props));
                Assert.Equal(3u, props.TotalNumImages);
                ifa.CloseImageFile();
            }

            // A recording that another program holds stops the rename, and what was renamed
            // before it gets its name back.
            ModalProjectStruct held = SavedProjectWithRecordings("held");
            using (new FileStream(held.GetAssociatedRecordings()[1], FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.ThrowsAny<IOException>(() => ModalHelpers.RenameProject(held, Path.Combine(_dir, "other.mdl"), new AppSettingsModal(), null, out _, out _));
            }
            Assert.True(File.Exists(held.FileName));
            Assert.False(File.Exists(Path.Combine(_dir, "other.mdl")));
            Assert.All(held.GetAssociatedRecordings(), r => Assert.True(File.Exists(r)));
            Assert.Equal(2, Directory.GetFiles(held.RecordingDirectory, "*.quavirex").Length);
        }

        [Fact]
        public void ExplorerMessages_OverThePipes_OpenAndCreateProjects_AndHierarchyChangesGoBack()
        {
            // The pipes' BackgroundWorkers never end; without this, xunit's context would wait for them.
            SynchronizationContext.SetSynchronizationContext(null);
            var opened = new BlockingCollection<Guid>();
            var created = new BlockingCollection<Tuple<Guid, InputMode>>();
            // The program has one window: windows that earlier tests made no longer listen.
            foreach (string name in new[] { "OpenModalProjectEvent", "NewModalProjectEvent" })
                typeof(CommEvents).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(CommEvents.Instance, null);
            CommEvents.OpenModalProjectDelegate open = g => opened.Add(g);
            CommEvents.NewModalProjectDelegate create = (g, m) => created.Add(Tuple.Create(g, m));
            CommEvents.Instance.OpenModalProjectEvent += open;
            CommEvents.Instance.NewModalProjectEvent += create;
            try
            {
                CommInterface_Explorer modal = new CommInterface_Explorer(null, g => { }, null, null);
                ExplorerSide explorer = new ExplorerSide();
                Assert.True(Within(15, () => explorer.IsClientConnected()));

                Guid project = Guid.NewGuid(), container = Guid.NewGuid();
                Assert.True(explorer.Send(enRequestType.OPEN_PROJECT_REQUESTED, string.Empty, project));
                Assert.True(opened.TryTake(out Guid openedId, 15000));
                Assert.Equal(project, openedId);

                Assert.True(explorer.Send(enRequestType.OPEN_NEW_PROJECT_REQUESTED, "Impact", container));
                Assert.True(created.TryTake(out var request, 15000));
                Assert.Equal(Tuple.Create(container, InputMode.Impact), request);

                // A hierarchy change made here goes to the explorer (once a link to it is up: one made
                // before is dropped, as the code sends only over a connected pipe).
                TransportData td = null;
                for (int i = 0; i < 15 && td == null; i++)
                {
                    CommEvents.Instance.NotifyHierarchyChanged(container);
                    explorer.Received.TryTake(out td, 1000);
                }
                Assert.NotNull(td);
                Assert.Equal(enRequestType.HIERARCHY_CHANGED, td.RequestType);
                Assert.Equal(container, td.MessageContext);
            }
            finally
            {
                CommEvents.Instance.OpenModalProjectEvent -= open;
                CommEvents.Instance.NewModalProjectEvent -= create;
            }
        }
    }
}
