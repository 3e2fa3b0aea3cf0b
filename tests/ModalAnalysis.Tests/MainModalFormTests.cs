using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommunicationsLibrary;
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
            foreach (string name in new[] { "HOME", "userprofile", "USERPROFILE" })
                Environment.SetEnvironmentVariable(name, Home);
        }

        public MainModalFormTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>The window behind the licence check: made and loaded, not shown.</summary>
        private MainModalForm LoadedWindow(string[] args = null)
        {
            MainModalForm form = new MainModalForm(args);
            IntPtr handle = form.Handle;
            Ui.Call(form, "MainModalForm_Load", form, EventArgs.Empty);
            MainModalForm.GetAppSettingsModal().ModalProjectDirectory = _dir;
            return form;
        }

        [Fact]
        public void Start_EulaDeclined_Closes_EulaAccepted_ThenTheRefusedLicenceCloses()
        {
            foreach (bool accept in new[] { false, true })
            {
                MainModalForm form = null;
                DateTime made = default(DateTime);
                Ui.Run(() =>
                {
                    form = new MainModalForm(null);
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
            }
        }

        [Fact]
        public void Start_ASecondCopyOfTheProgramIsRefused_OtherMonoProgramsAreNot()
        {
            // This test runs in a Mono program of its own (the test runner).
            Ui.Run(() => new MainModalForm(null).Dispose());

            string program = typeof(MainModalForm).Assembly.Location;
            Process copy = Process.Start(new ProcessStartInfo("mono", "\"" + program + "\"") { UseShellExecute = false });
            try
            {
                Thread.Sleep(3000);
                Assert.False(copy.HasExited);
                var messages = Ui.Run(() => Assert.Throws<DuplicateInstanceException>(() => new MainModalForm(null)));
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
                MainModalForm form = LoadedWindow(new[] { file });
                Assert.Equal(file, Ui.Field<string>(form, "_launchProjectFile"));
                Assert.Null(Ui.Field<string>(new MainModalForm(new[] { file + ".txt" }), "_launchProjectFile"));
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

        /// <summary>The explorer program's side of its pipes.</summary>
        private class ExplorerSide : BaseCommInterface
        {
            public ExplorerSide() : base("Modal_to_Explorer", "Explorer_to_Modal", null, null) { }
            public override void AnnounceMessages(TransportData td) { }
            public bool Send(enRequestType type, string message, Guid context) { return SendMessage(new TransportData(message, type, context)); }
        }

        [Fact]
        public void ExplorerMessage_OpenProjectByItsHierarchyId_IsKeptForTheStartAfterTheCheck()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            string file = Path.Combine(_dir, "Frame.mdl");
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, QUAVIREX.Common.enUnitSystem.Metric, 60);
            new ModalProjectStruct(file, template, new AppSettingsModal(), null).Save(null);
            MainModalForm form = Ui.Invoke(() => LoadedWindow());
            // The program has one window: the windows of earlier tests no longer listen.
            typeof(CommEvents).GetField("OpenModalProjectEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(CommEvents.Instance, null);
            CommEvents.Instance.OpenModalProjectEvent += form.OnOpenModalProject;
            Guid id = Guid.NewGuid();
            Ui.Invoke(() => ((Hierarchy.ModalContainer)MainModalForm.Hierarchy_ModalNode).AddModalProject(file, id, true));

            ExplorerSide explorer = new ExplorerSide();
            Stopwatch sw = Stopwatch.StartNew();
            while (!explorer.IsClientConnected() && sw.Elapsed.TotalSeconds < 15)
                Thread.Sleep(100);
            Assert.True(explorer.Send(enRequestType.OPEN_PROJECT_REQUESTED, string.Empty, id));
            sw.Restart();
            while (Ui.Field<string>(form, "_launchProjectFile") == null && sw.Elapsed.TotalSeconds < 15)
                Thread.Sleep(100);
            Assert.Equal(file, Ui.Field<string>(form, "_launchProjectFile"));
        }
    }
}
