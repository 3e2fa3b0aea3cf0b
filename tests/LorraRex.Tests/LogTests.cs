using System;
using System.IO;
using LorraRex;
using Xunit;

namespace LorraRex.Tests
{
    public class LogTests
    {
        private static string NewProfile()
        {
            string profile = Path.Combine(Path.GetTempPath(), "lorrarex_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(profile, "Desktop"));
            Environment.SetEnvironmentVariable("userprofile", profile);
            Environment.SetEnvironmentVariable("USERPROFILE", profile);
            return profile;
        }

        [Fact]
        public void LogToDesktop_AppendsToTheFileOnTheDesktop()
        {
            string file = Path.Combine(NewProfile(), "Desktop", "Debug.log");
            File.WriteAllText(file, "earlier run" + Environment.NewLine);

            // As RecordingViewer creates and uses it.
            QUAVIREX_log logger = new QUAVIREX_log("Debug.log", true);
            logger.LogToDesktop_ForPrototypingOnly("File opened: [a.rec]");
            logger.LogToDesktop_ForPrototypingOnly("Motion Map took [5]ms", null);

            string[] lines = File.ReadAllLines(file);
            Assert.Equal(3, lines.Length);
            Assert.Equal("earlier run", lines[0]);
            Assert.EndsWith("  File opened: [a.rec]", lines[1]);
            Assert.EndsWith("  Motion Map took [5]ms", lines[2]);
        }

        [Fact]
        public void WithoutAppend_FirstWriteStartsTheFileAnew()
        {
            string file = Path.Combine(NewProfile(), "Documents", "QUAVIREX", "Logs", "Fastec.log");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "earlier run" + Environment.NewLine);

            QUAVIREX_log logger = new QUAVIREX_log("Fastec.log", false);
            logger.WriteDebug("one");
            logger.WriteDebug("two");

            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("  one", lines[0]);
            Assert.EndsWith("  two", lines[1]);
        }
    }
}
