using System;
using System.IO;
using System.Linq;
using Emgu.CV;
using Emgu.CV.CvEnum;
using LorraRex;
using QUAVIREX.Calculations;
using Xunit;

namespace EmguCV.Tests
{
    /// <summary>021's StereoCalibration.LogMat, writing a matrix to a QUAVIREX_log file.</summary>
    public class StereoCalibrationLogTests
    {
        [Fact]
        public void LogMatWritesEachRowOfTheMatrix()
        {
            string path = Path.Combine(Path.GetTempPath(), "logmat_" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                // A translation vector, 3 x 1.
                var translation = new Mat(3, 1, DepthType.Cv64F, 1);
                translation.SetTo(new[] { 1.5, -2.25, 3.0 });
                StereoCalibration.LogMat(new QUAVIREX_log(path, false), "T", translation);

                string[] lines = File.ReadAllLines(path);
                Assert.EndsWith("Mat: T", lines[0]);
                Assert.Equal(new[] { 1.5, -2.25, 3.0 }, lines.Skip(1).Select(l => double.Parse(l)));
            }
            finally { File.Delete(path); }
        }
    }
}
