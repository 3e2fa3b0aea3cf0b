using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using ModalAnalysis.CameraSupport;
using ModalAnalysis.ContentPanes;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using Viewer.Tests;
using Xunit;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// The program's start and the main window's jobs. The start runs up to the licence check,
    /// which the licensing stand-in refuses; the jobs behind it create the window and call its
    /// Load handler and menu handlers as the window does after a passed check. The user's folders
    /// (hierarchy database, settings, projects) lie in a home of the tests' own.
    /// </summary>
    public class MainModalFormTests : IDisposable
    {
        private static readonly string Home = Path.Combine(Path.GetTempPath(), "mmf_home_" + Guid.NewGuid().ToString("N"));
        private readonly string _dir = Path.Combine(Home, "projects_" + Guid.NewGuid().ToString("N"));

        static MainModalFormTests()
        {
            Directory.CreateDirectory(Home);
            // The named pipes' message workers of every window made hold a pool thread each for the
            // process's life; the exports' awaits need free ones.
            ThreadPool.SetMinThreads(200, 200);
            foreach (string name in new[] { "HOME", "userprofile", "USERPROFILE" })
                Environment.SetEnvironmentVariable(name, Home);
            // Mono reads the home folder once; the settings' folder follows XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, ".local", "share"));
        }

        public MainModalFormTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// The program has one window: the windows of earlier tests (and their panes) stop
        /// listening to the program's singletons before a new one is made; their explorer links keep
        /// forwarding hierarchy changes, as any of them may hold the explorer's one pipe.
        /// </summary>
        internal static MainModalForm NewWindow(string[] args)
        {
            StopListening();
            return new MainModalForm(args);
        }

        internal static void StopListening()
        {
            foreach (object single in new object[] { FeedManager.Instance, AppControl.Instance, CommEvents.Instance, MeasLocChangeManager.Instance })
                foreach (FieldInfo field in single.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && field.Name != "HierarchyChangedEvent")
                        field.SetValue(single, null);
        }

        /// <summary>The window behind the licence check: made and loaded, not shown.</summary>
        internal MainModalForm LoadedWindow(string[] args = null)
        {
            MainModalForm form = NewWindow(args);
            IntPtr handle = form.Handle;
            Ui.Call(form, "MainModalForm_Load", form, EventArgs.Empty);
            MainModalForm.GetAppSettingsModal().ModalProjectDirectory = _dir;
            return form;
        }

        [Fact]
        public void Start_EulaDeclined_Closes_EulaAccepted_ThenTheRefusedLicenceCloses()
        {
            // A project given on the command line opens only after a passed check.
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, QUAVIREX.Common.enUnitSystem.Metric, 50);
            string column = Path.Combine(_dir, "Column.mdl");
            new ModalProjectStruct(column, template, new AppSettingsModal(), null).Save(null);
            foreach (bool accept in new[] { false, true })
            {
                MainModalForm form = null;
                DateTime made = default(DateTime);
                Ui.Run(() =>
                {
                    form = NewWindow(accept ? new[] { column } : null);
                    made = Ui.Field<DateTime>(Ui.Field<object>(form, "_licenseManager"), "_lastLicenseValidationTime");
                    Thread.Sleep(20);
                    form.Show();
                    Assert.True(Ui.PumpUntil(() => form.IsDisposed || !form.Visible, 60), "closed");
                }, f =>
                {
                    if (!(f is EULADlg))
                        return null;
                    Ui.Ctl<RadioButton>(f, accept ? "rbAccept" : "rbDoNotAccept").Checked = true;
                    return accept ? DialogResult.OK : DialogResult.Cancel;
                });

                // Only an accepted agreement goes on to the licence check.
                DateTime validated = Ui.Field<DateTime>(Ui.Field<object>(form, "_licenseManager"), "_lastLicenseValidationTime");
                Assert.Equal(accept, validated > made);
                Assert.True(form.IsDisposed);
                Assert.Null(Ui.Field<ModalProjectStruct>(form, "_currentProject"));
            }
        }

        [Fact]
        public void Start_ASecondCopyOfTheProgramIsRefused_OtherMonoProgramsAreNot()
        {
            // This test runs in a Mono program of its own (the test runner).
            Ui.Run(() => NewWindow(null).Dispose());

            string program = typeof(MainModalForm).Assembly.Location;
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + program + "\"") { UseShellExecute = false };
            // Its named pipes (sockets in the temporary folder) apart from this process's.
            start.EnvironmentVariables["TMPDIR"] = Directory.CreateDirectory(Path.Combine(Home, "copy_tmp")).FullName;
            Process copy = Process.Start(start);
            try
            {
                Thread.Sleep(3000);
                Assert.False(copy.HasExited);
                var messages = Ui.Run(() => Assert.Throws<DuplicateInstanceException>(() => NewWindow(null)));
                Assert.Equal(new[] { QUAVIREX.Shared.Controls.Properties.Resources.ID_OneInstanceModal }, messages);
            }
            finally
            {
                copy.Kill();
                copy.WaitForExit();
            }
        }

        [Fact]
        public void NewImpactProject_EmptyNameRefused_ThenWrittenAddedToTheHierarchyAndConfigured()
        {
            MainModalForm form = null;
            var messages = Ui.Run(() =>
            {
                form = LoadedWindow();
                Ui.When<NewProjectDlg>(f => Ui.Messages.Count > 0 && f.DialogResult == DialogResult.None, f =>
                {
                    Ui.Ctl<TextBox>(f, "textBoxName").Text = "Beam";
                    Ui.Click(f, "buttonOK");
                });
                Ui.Call(form, "impactToolStripMenuItem_Click", form, EventArgs.Empty);
            }, f =>
            {
                if (!(f is NewProjectDlg) || Ui.Messages.Count > 0)
                    return null;
                // OK is pressed from the dialog's own loop, where the refusal shows its message.
                Ui.Ctl<TextBox>(f, "textBoxName").Text = " ";
                f.BeginInvoke(new Action(() => f.DialogResult = DialogResult.OK));
                return null;
            });

            Assert.Equal(new[] { "The project name cannot be empty." }, messages);
            string file = Path.Combine(_dir, "Beam.mdl");
            Assert.Equal(InputMode.Impact, new ModalProjectStruct(file, new AppSettingsModal(), null, false).InputMode);
            Hierarchy.ModalProject entry = Hierarchy.ModalProject.FindModalProjectFromPath(file);
            Assert.NotEqual(Guid.Empty, entry.Id);
            Assert.IsType<Content_Configure>(form.CurrentContentPane);
            Assert.Equal(AppState.Configure, AppControl.Instance.CurrentAppState);
            Assert.Equal(file, ((ToolStripMenuItem)Ui.Field<ToolStripMenuItem>(form, "recentProjectToolStripMenuItem").DropDownItems[0]).Tag);
        }

        [Fact]
        public void OpenProject_FromRecentProjectsAndFromTheCommandLine_AfterTheCheck()
        {
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Shaker, QUAVIREX.Common.enUnitSystem.Metric, 50);
            string file = Path.Combine(_dir, "Plate.mdl");
            new ModalProjectStruct(file, template, new AppSettingsModal(), null).Save(null);

            Ui.Run(() =>
            {
                // The command line's project is kept for Shown, which opens it after the check.
                Assert.Null(Ui.Field<string>(NewWindow(new[] { file + ".txt" }), "_launchProjectFile"));
                MainModalForm form = LoadedWindow(new[] { file });
                Assert.Equal(file, Ui.Field<string>(form, "_launchProjectFile"));
                Ui.Call(form, "OpenProjectByName", file);
                Assert.Equal(file, Ui.Field<ModalProjectStruct>(form, "_currentProject").FileName);
                Assert.StartsWith("Modal Amplified - Plate.mdl", form.Text);

                // The recent list offers it to a window started later.
                Ui.Call(form, "SavePreferences");
                MainModalForm later = LoadedWindow();
                ToolStripMenuItem recent = (ToolStripMenuItem)Ui.Field<ToolStripMenuItem>(later, "recentProjectToolStripMenuItem").DropDownItems[0];
                recent.PerformClick();
                Assert.Equal(file, Ui.Field<ModalProjectStruct>(later, "_currentProject").FileName);
                Assert.IsType<Content_Configure>(later.CurrentContentPane);
            });
        }

        [Fact]
        public void ExplorerRequests_OpenAProjectByItsHierarchyIdAfterTheCheck_AndCreateAProjectOfTheirInputMode()
        {
            // CommInterface_Explorer raises these events for the explorer's messages (MainWindowTests
            // plays that program's side of the pipes); the window takes them from pipe threads.
            string file = Path.Combine(_dir, "Frame.mdl");
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, QUAVIREX.Common.enUnitSystem.Metric, 60);
            new ModalProjectStruct(file, template, new AppSettingsModal(), null).Save(null);
            MainModalForm form = Ui.Invoke(() => LoadedWindow());
            Guid id = Guid.NewGuid();
            Ui.Invoke(() => ((Hierarchy.ModalContainer)MainModalForm.Hierarchy_ModalNode).AddModalProject(file, id, true));

            // Not shown yet: the project is kept for Shown, which opens it after the licence check.
            System.Threading.Tasks.Task.Run(() => form.OnOpenModalProject(id)).Wait(15000);
            Assert.Equal(file, Ui.Field<string>(form, "_launchProjectFile"));

            string shaker = Path.Combine(_dir, "Shaker test.mdl");
            Ui.Run(() =>
            {
                var request = System.Threading.Tasks.Task.Run(() => form.OnNewModalProject(MainModalForm.Hierarchy_ModalNode.Id, InputMode.Shaker));
                Assert.True(Ui.PumpUntil(() => request.IsCompleted, 30));
            }, f =>
            {
                if (!(f is NewProjectDlg))
                    return null;
                Ui.Ctl<TextBox>(f, "textBoxName").Text = "Shaker test";
                return Press(f, "buttonOK");
            });
            Assert.Equal(InputMode.Shaker, new ModalProjectStruct(shaker, new AppSettingsModal(), null, false).InputMode);
            Assert.NotEqual(Guid.Empty, Hierarchy.ModalProject.FindModalProjectFromPath(shaker).Id);
            Assert.IsType<Content_Configure>(form.CurrentContentPane);
        }

        /// <summary>Answers a dialog by pressing its button from the dialog's own loop.</summary>
        private static DialogResult? Press(Form f, string button)
        {
            f.BeginInvoke(new Action(() => Ui.Click(f, button)));
            return null;
        }

        [Fact]
        public void SaveAndRename_RenamesTheFileFolderRecordingsAndHierarchyEntries()
        {
            string file = Path.Combine(_dir, "Beam.mdl");
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, QUAVIREX.Common.enUnitSystem.Metric, 60);
            ModalProjectStruct made = new ModalProjectStruct(file, template, new AppSettingsModal(), null);
            made.Save(null);
            string recording = Ui.Write(made.RecordingDirectory, "Beam_001", 8, 6, 3, QUAVIREX.Common.enImageFormat.EightBit);
            made.ModalTemplate.ModalDataContainer.Add(new ModalRecord(DateTime.Today, new DaqStream(), "Beam_001.quavirex"));
            made.Save(null);

            MainModalForm form = null;
            Hierarchy.ModalProject entry = null;
            Ui.Run(() =>
            {
                form = LoadedWindow();
                entry = ((Hierarchy.ModalContainer)MainModalForm.Hierarchy_ModalNode).AddModalProject(file, Guid.NewGuid(), true);
                entry.AddSample(recording, Guid.NewGuid(), "Beam Sample");
                Ui.Call(form, "OpenProjectByName", file);
                Ui.Field<ModalProjectStruct>(form, "_currentProject").DataAcquisition.NumberOfAverages = 9;
                Ui.Call(form, "saveCurrentProjectToolStripMenuItem_Click", form, EventArgs.Empty);
                Assert.Equal(9, new ModalProjectStruct(file, new AppSettingsModal(), null, false).DataAcquisition.NumberOfAverages);

                Ui.Call(form, "saveCurrentProjectAsToolStripMenuItem_Click", form, EventArgs.Empty);
            }, f =>
            {
                if (!(f is ProjectSaveAsDlg))
                    return null;
                Ui.Ctl<TextBox>(f, "textBoxName").Text = "Girder";
                return Press(f, "buttonOK");
            });

            string renamed = Path.Combine(_dir, "Girder.mdl"), renamedRecording = Path.Combine(_dir, "Girder", "Girder_001.quavirex");
            Assert.False(File.Exists(file));
            Assert.True(File.Exists(renamedRecording));
            ModalProjectStruct current = Ui.Field<ModalProjectStruct>(form, "_currentProject");
            Assert.Equal(renamed, current.FileName);
            Assert.Equal(9, current.DataAcquisition.NumberOfAverages);
            Assert.Equal(new[] { renamedRecording }, current.GetAssociatedRecordings());
            Assert.StartsWith("Modal Amplified - Girder.mdl", form.Text);
            Assert.Equal(entry.Id, Hierarchy.ModalProject.FindModalProjectFromPath(renamed).Id);
            Assert.NotNull(Hierarchy.ModalProject.IsModalSample(renamedRecording, Hierarchy.HierarchyAccess.DEFAULT_DB_KEY));
            Assert.Null(Hierarchy.ModalProject.IsModalSample(recording, Hierarchy.HierarchyAccess.DEFAULT_DB_KEY));
        }

        /// <summary>The model tests' acquired impact project, saved and opened in the window.</summary>
        private MainModalForm WindowWithAcquiredProject(ModalProjectTests model, out ModalProjectStruct project)
        {
            var (acquired, loc) = model.AcquiredProject();
            acquired.Save(null);
            MainModalForm form = LoadedWindow();
            Ui.Call(form, "OpenProjectByName", acquired.FileName);
            project = Ui.Field<ModalProjectStruct>(form, "_currentProject");
            return form;
        }

        [Fact]
        public void UnitAndDisplayPreferences_ChangeTheUnitsOfTheProjectsData()
        {
            using (ModalProjectTests model = new ModalProjectTests())
            {
                ModalProjectStruct project = null;
                double[] before = null;
                Ui.Run(() =>
                {
                    MainModalForm form = WindowWithAcquiredProject(model, out project);
                    Assert.Equal(AppState.Analyze, AppControl.Instance.CurrentAppState);
                    before = project.GetFRFMagnitude(project.GetDerivedMeasurements()[0], false, false).magnitude;
                    Ui.Call(form, "editSettingsToolStripMenuItem_Click", form, EventArgs.Empty);
                }, f =>
                {
                    if (!(f is UnitPrefernceDlg))
                        return null;
                    Ui.Ctl<ComboBox>(f, "comboBoxUnitSystem").SelectedItem = QUAVIREX.Common.enUnitSystem.US;
                    return Press(f, "buttonOK");
                });

                var (after, _, _, units) = project.GetFRFMagnitude(project.GetDerivedMeasurements()[0], false, false);
                Assert.Equal("in/lbf", units);
                int peak = Array.IndexOf(before, before.Max());
                // The motion is given in inches; the force keeps the unit its sensitivity is given in.
                Assert.Equal(1 / 25.4, after[peak] / before[peak], 6);
            }
        }

        [Fact]
        public void ActionPanel_SwitchesPanesAsTheAppStateAllows()
        {
            {
                Ui.Run(() =>
                {
                    // A project whose recordings are on disk: the Stability pane shows the first one.
                    MainModalForm form = LoadedWindow();
                    ModalProjectStruct acquired = RingingBench.AcquiredProject(_dir, MainModalForm.GetAppSettingsModal());
                    acquired.Save(null);
                    Ui.Call(form, "OpenProjectByName", acquired.FileName);
                    Button stability = Ui.Field<Button>(form, "buttonStability");
                    Assert.True(stability.Enabled);
                    Ui.Call(form, "buttonStability_Click", stability, EventArgs.Empty);
                    Assert.IsType<Content_Stability>(form.CurrentContentPane);
                    Ui.Call(form, "buttonAnalyze_Click", stability, EventArgs.Empty);
                    Assert.IsType<Content_Analyze>(form.CurrentContentPane);
                    Ui.Call(form, "buttonConfigure_Click", stability, EventArgs.Empty);
                    Assert.IsType<Content_Configure>(form.CurrentContentPane);

                    // Without acquired data only Configure and Acquire are offered.
                    AppControl.Instance.NotifyStateChanged(AppState.Configure);
                    Assert.False(stability.Enabled);
                    Assert.False(Ui.Field<Button>(form, "buttonAnalyze").Enabled);
                    Assert.True(Ui.Field<Button>(form, "buttonAcquire").Enabled);
                });
            }
        }

        [Fact]
        public void Help_ViewHelp_LicenseInformation_Agreement_About_AndAutoGenerateOption()
        {
            string status = null, about = null;
            bool agreement = false;
            // The desktop's opener, here one that writes down the document it is asked to open.
            string opener = Path.Combine(Path.GetTempPath(), "opener_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(opener);
            File.WriteAllText(Path.Combine(opener, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/opened\"\n");
            Process.Start("chmod", "+x " + Path.Combine(opener, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", opener + ":" + path);
            var messages = Ui.Run(() =>
            {
                MainModalForm form = LoadedWindow();
                Ui.Call(form, "viewHelpToolStripMenuItem_Click", form, EventArgs.Empty);
                Ui.Call(form, "manageLicenseToolStripMenuItem_Click", form, EventArgs.Empty);
                Ui.Call(form, "viewLicenseAgreementToolStripMenuItem_Click", form, EventArgs.Empty);
                Ui.Call(form, "aboutModalAnalysisToolStripMenuItem_Click", form, EventArgs.Empty);

                bool auto = MainModalForm.GetAppSettingsModal().AutoGenerateDerivedMeasurements;
                Ui.Call(form, "autoGenDerivedMeasToolStripMenuItem_Click", form, EventArgs.Empty);
                QUAVIREX.Common.IAppSettings saved = new AppSettingsModal();
                Assert.True(MainModalForm.GetAppSettingsModalIO().Load(ref saved), MainModalForm.GetAppSettingsModalIO().FilePath + " " + File.Exists(MainModalForm.GetAppSettingsModalIO().FilePath));
                Assert.Equal(!auto, ((AppSettingsModal)saved).AutoGenerateDerivedMeasurements);
            }, f =>
            {
                if (f is LicenseInfoDlg)
                    status = Ui.Ctl<TextBox>(f, "textBoxStatus").Text;
                else if (f is AppInfoDlg)
                    about = Ui.Ctl<Label>(f, "labelTitle").Text;
                else if (f is LicenseDlg)
                    agreement = true;
                else
                    return null;
                return DialogResult.OK;
            });

            Environment.SetEnvironmentVariable("PATH", path);
            string opened = Path.Combine(opener, "opened");
            Assert.True(SpinWait.SpinUntil(() => File.Exists(opened) && new FileInfo(opened).Length > 0, 10000), string.Join(" | ", messages));
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserManual.pdf"), File.ReadAllText(opened).Trim());
            Directory.Delete(opener, true);
            Assert.Contains("Status: Invalid", status);
            Assert.Equal("Modal Amplified", about);
            Assert.True(agreement);
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(MainModalForm).Assembly.Location), "UserManual.pdf")));
        }
    }
}
