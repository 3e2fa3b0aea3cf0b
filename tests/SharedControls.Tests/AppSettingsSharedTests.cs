using System;
using System.Drawing;
using System.IO;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using Xunit;

namespace SharedControls.Tests
{
    public class AppSettingsSharedTests
    {
        [Fact]
        public void SavedSettings_LoadIntoANewInstance()
        {
            // The settings file goes under a temporary local-data folder, not the user's own.
            string dataHome = Path.Combine(Path.GetTempPath(), "SharedControlsTests_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            try
            {
                AppSettingsIO io = new AppSettingsIO(AppSettingsShared.Filename);
                Assert.StartsWith(dataHome, io.FilePath);

                AppSettingsShared saved = new AppSettingsShared();
                saved.FolderKeyword = "Plant";
                saved.DiskSpaceWarningLimit = 12.5;
                saved.DefaultLineFrequency = enDefaultLineFreq.Fifty;
                saved.SetAcqGridColor(Color.Orange);
                saved.SetWritePreferencesDelegate(() => io.Save(saved));
                saved.WritePreferences();

                IAppSettings app = new AppSettingsShared();
                Assert.True(io.Load(ref app));
                AppSettingsShared loaded = (AppSettingsShared)app;
                Assert.NotSame(saved, loaded);
                Assert.Equal("Plant", loaded.FolderKeyword);
                Assert.Equal(12.5, loaded.DiskSpaceWarningLimit);
                Assert.Equal(enDefaultLineFreq.Fifty, loaded.DefaultLineFrequency);
                Assert.Equal(Color.Orange.ToArgb(), loaded.GetAcqGridColor().ToArgb());
                Assert.Equal(saved.LogoBytes, loaded.LogoBytes);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                if (Directory.Exists(dataHome))
                    Directory.Delete(dataHome, true);
            }
        }

        [Fact]
        public void EditedSettings_ApplyThroughUpdate()
        {
            AppSettingsShared edited = new AppSettingsShared();
            edited.DefaultSpecDecibelAmpl = true;
            edited.DefaultDecibelVRef = 0.5f;
            edited.SyncPlotCursors = true;
            edited.MissionsDirectory = "/tmp/Missions";

            AppSettingsShared live = new AppSettingsShared();
            live.Update(edited);
            Assert.True(live.DefaultSpecDecibelAmpl);
            Assert.Equal(0.5f, live.DefaultDecibelVRef);
            Assert.True(live.SyncPlotCursors);
            Assert.Equal("/tmp/Missions", live.MissionsDirectory);
        }

        [Fact]
        public void SavedObjectPreferences_LoadIntoANewInstance()
        {
            ObjectPreferences.Release();
            ObjectPreferences saved = ObjectPreferences.GetInstance(null, "SharedControlsTests", null);
            saved.DefaultGridFontImageHeightFract = 0.07f;
            Assert.True(saved.Save());

            ObjectPreferences.Release();
            ObjectPreferences loaded = ObjectPreferences.GetInstance(null, "SharedControlsTests", null);
            try
            {
                Assert.True(loaded.Load());
                Assert.Equal(0.07f, loaded.DefaultGridFontImageHeightFract);
            }
            finally
            {
                loaded.DeleteFile();
                ObjectPreferences.Release();
            }
        }
    }
}
