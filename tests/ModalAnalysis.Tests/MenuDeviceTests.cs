using System;
using System.IO;
using System.Windows.Forms;
using ModalAnalysis.ContentPanes;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using Viewer.Tests;
using Xunit;

namespace ModalAnalysis.Tests
{
    /// <summary>
    /// The main window's menu jobs on the options, the hierarchy, the Iris MA camera and the
    /// amplification program's pipe, each behind the licence check as MainModalFormTests makes
    /// the window.
    /// </summary>
    public class MenuDeviceTests : IDisposable
    {
        private readonly MainModalFormTests _main = new MainModalFormTests();

        public void Dispose()
        {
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
    }
}
