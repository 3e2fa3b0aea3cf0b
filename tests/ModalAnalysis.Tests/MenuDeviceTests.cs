using System;
using System.IO;
using System.Linq;
using System.IO.Pipes;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommunicationsLibrary;
using IxveToCameraServer;
using ModalAnalysis.CameraSupport;
using ModalAnalysis.ContentPanes;
using QUAVIREX.CameraControls;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using Viewer.Tests;
using Xunit;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// The main window's jobs on the options, the hierarchy, the Iris MA camera and the
    /// amplification program's pipe, each behind the licence check as MainModalFormTests makes
    /// the window.
    /// </summary>
    public class MenuDeviceTests : IDisposable
    {
        private readonly MainModalFormTests _main = new MainModalFormTests();

        /// <summary>
        /// The windows made here stop listening to the program's singletons: later tests that make
        /// no window would reach them, and their projects go with the folder.
        /// </summary>
        public void Dispose()
        {
            MainModalFormTests.StopListening();
            _main.Dispose();
        }

        /// <summary>A saved impact project in the window's project folder.</summary>
        private static string SavedProject(string name)
        {
            ModalTemplate template = new ModalTemplate();
            template.SetDefaults(InputMode.Impact, QUAVIREX.Common.enUnitSystem.Metric, 60);
            string file = Path.Combine(MainModalForm.GetAppSettingsModal().ModalProjectDirectory, name + ".mdl");
            new ModalProjectStruct(file, template, new AppSettingsModal(), null).Save(null);
            return file;
        }

        [Fact]
        public void OpenProjectFromHierarchy_OpensTheChosenProject()
        {
            MainModalForm form = null;
            string file = null;
            Hierarchy.ModalProject entry = null;
            Ui.Run(() =>
            {
                form = _main.LoadedWindow();
                file = SavedProject("Column");
                entry = ((Hierarchy.ModalContainer)MainModalForm.Hierarchy_ModalNode).AddModalProject(file, Guid.NewGuid(), true);
                Ui.Call(form, "openProjectFromHierarchy_Click", form, EventArgs.Empty);
            }, f =>
            {
                if (!(f is ModalHierarchyBrowseDialog dlg))
                    return null;
                dlg.SetSelectedItem(entry);
                f.BeginInvoke(new Action(() => Ui.Click(f, "buttonOK")));
                return null;
            });

            Assert.Equal(file, Ui.Field<ModalProjectStruct>(form, "_currentProject").FileName);
            Assert.IsType<Content_Configure>(form.CurrentContentPane);
        }

        [Fact]
        public void MeasurementLocationOptions_AreKeptInTheSharedSettings_AndNameTheNextRoi()
        {
            ImageControl image = null;
            Ui.Run(() =>
            {
                MainModalForm form = _main.LoadedWindow();
                ModalProjectStruct acquired = RingingBench.AcquiredProject(MainModalForm.GetAppSettingsModal().ModalProjectDirectory, MainModalForm.GetAppSettingsModal());
                acquired.Save(null);
                Ui.Call(form, "OpenProjectByName", acquired.FileName);
                image = Ui.Field<ImageControl>(form.CurrentContentPane, "_imageControl");
                Ui.Call(form, "measurementLocationOptionsToolStripMenuItem_Click", form, EventArgs.Empty);
            }, f =>
            {
                if (!(f is MeasLocPreferences))
                    return null;
                Ui.Ctl<CheckBox>(f, "chkShowDispName").Checked = true;
                Ui.Ctl<RadioButton>(f, "rbLetter").Checked = true;
                Ui.Ctl<TextBox>(f, "txtPrefix").Text = "Pt";
                f.BeginInvoke(new Action(() => Ui.Click(f, "buttonOK")));
                return null;
            });

            QUAVIREX.Common.IAppSettings saved = new AppSettingsShared();
            Assert.True(MainModalForm.GetAppSettingsIOShared().Load(ref saved));
            Assert.Equal("Pt", ((AppSettingsShared)saved).ModalRoiNamePrefix);
            Assert.Equal(enRoiNamingScheme.Letter, ((AppSettingsShared)saved).ModalRoiNamingScheme);
            Assert.Equal("PtA", image.AnnotationContainer.NextRoiDisplayName(null));
        }
    
        [Fact]
        public void AmplificationProgram_SaysItLeaves_TheWindowsLinkTakesUpItsNextStart()
        {
            // The program's side: a window's CommInterface_MA (the windows of earlier tests keep
            // theirs: the amplification program's pipe takes one client, whichever link comes).
            Ui.Invoke(() => _main.LoadedWindow());

            // The amplification program serves Modal_to_Amplification, which a link joins with its
            // status check; leaving, it says so over Amplification_to_Modal and closes.
            using (NamedPipeServerStream amplification = AmplificationPipe())
            {
                Assert.True(Joined(amplification));
                using (var toModal = new NamedPipeClientStream(".", "Amplification_to_Modal", PipeDirection.InOut))
                {
                    toModal.Connect(15000);
                    new StreamString(toModal).WriteString(TransportData.Serialize(new TransportData(string.Empty, enRequestType.CLIENT_DISCONNECTED, Guid.Empty)));
                }
            }

            // Started again, it is joined again.
            using (NamedPipeServerStream again = AmplificationPipe())
            {
                Assert.True(Joined(again));
            }
        }

        private static NamedPipeServerStream AmplificationPipe()
            => new NamedPipeServerStream("Modal_to_Amplification", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

        /// <summary>A Modal link connects within 30 s and sends its status check.</summary>
        private static bool Joined(NamedPipeServerStream amplification)
        {
            Task wait = amplification.WaitForConnectionAsync();
            return wait.Wait(30000) && TransportData.Deserialize(new StreamString(amplification).ReadString()).Message == CommStrings.STATUS_CHECK;
        }
    
        [Fact]
        public void IrisMACamera_HelpShowsItsFirmwareStatusAndLicence_CameraPowerShutsItDownAndCloses()
        {
            // No Point Grey camera on the bus: it would be polled first.
            Environment.SetEnvironmentVariable("FLYCAP_SIM_USB_CAMERAS", null);
            new FlyCapture2Managed.ManagedBusManager().RescanBus();
            using (CameraServer server = CameraDeviceTests.StartIrisServer())
            {
                MainModalForm form = null;
                try
                {
                    // A new project's Configure pane finds the camera; the window checks its
                    // firmware and its licence (the stand-in has none) and offers Camera Power.
                    var connected = Ui.Run(() =>
                    {
                        form = _main.LoadedWindow();
                        Ui.Call(form, "OpenProjectByName", SavedProject("Iris"));
                        Assert.True(Ui.PumpUntil(() => Ui.Field<Button>(form, "buttonPowerDown").Enabled, 60));
                    }, null, 120);
                    Assert.Equal("Camera license is either not valid or not authorized. Please check your license status.", connected.First());

                    string[] status = null;
                    Ui.Run(() => Ui.Call(form, "cameraFirmwareStatusToolStripMenuItem_Click", form, EventArgs.Empty), f =>
                    {
                        if (!(f is IrisHSFirmwareUpdateStatusDlg))
                            return null;
                        status = new[] { "lblUpdateNeeded", "txtCamVersion", "txtCurrVersion" }.Select(n => f.Controls.Find(n, true).Single().Text).ToArray();
                        return DialogResult.Cancel;
                    });
                    Assert.Equal(new[] { "No Update Required", "5.2.0", "5.2.0" }, status);

                    var licence = Ui.Run(() => Ui.Call(form, "cameraLicenseInfoToolStripMenuItem_Click", form, EventArgs.Empty));
                    Assert.StartsWith("Model: HS5Q-1000\nSerial number: IX00001", Assert.Single(licence));
                    Assert.EndsWith("Valid: No\nAuthorized: No", licence[0]);

                    // Camera Power asks first; Yes powers the camera down and closes the program.
                    MelvaLia.IrisHSShim shim = FeedManager.Instance.FeedMA.Shim;
                    Ui.Invoke(() =>
                    {
                        Ui.When<Form>(f => f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) != null,
                            f => f.DialogResult = DialogResult.Yes);
                        Ui.Call(form, "buttonPowerDown_Click", form, EventArgs.Empty);
                    });
                    Assert.True(shim.IsPowerDown);
                    Assert.Null(shim.ActiveCamera);
                    Assert.True(form.IsDisposed);
                }
                finally
                {
                    Ui.Invoke(() =>
                    {
                        FeedManager.Release();
                        form?.Dispose();
                    });
                }
            }
        }
    }
}
