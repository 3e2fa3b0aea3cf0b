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
                // A translation vector, 3 x 1, then a matrix of 2 rows of 3.
                var log = new QUAVIREX_log(path, false);
                var translation = new Mat(3, 1, DepthType.Cv64F, 1);
                translation.SetTo(new[] { 1.5, -2.25, 3.0 });
                StereoCalibration.LogMat(log, "T", translation);
                var matrix = new Mat(2, 3, DepthType.Cv64F, 1);
                matrix.SetTo(new[] { 1.0, 2.0, 3.0, 4.0, 5.0, 6.0 });
                StereoCalibration.LogMat(log, "M", matrix);

                // Each row is a line of its own, indented under its "Mat: name" line.
                double[][] rows = File.ReadAllLines(path).Where(l => l.StartsWith(" "))
                    .Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(double.Parse).ToArray()).ToArray();
                Assert.Equal(new[] { new[] { 1.5 }, new[] { -2.25 }, new[] { 3.0 }, new[] { 1.0, 2.0, 3.0 }, new[] { 4.0, 5.0, 6.0 } }, rows);
            }
            finally { File.Delete(path); }
        }
    }
}
