using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUAVIREX.Common;
using QUAVIREX.Modal.Calculations;
using Xunit;

namespace ModalCalculations.Tests
{
    /// <summary>
    /// FRF, coherence and stability of ModalCalculationContainer (native CalculationsOptimized and
    /// ModalCalcLib) on a single-degree-of-freedom system the test makes.
    /// </summary>
    public class ModalCalculationContainerTests
    {
        private const double Fs = 1000, F0 = 100, Zeta = 0.02;

        /// <summary>
        /// Records of a burst of white-noise force (first half, then quiet while the response dies
        /// out) and the response of a resonator at F0 (damping Zeta), with measurement noise on the
        /// response that swamps it far above F0.
        /// </summary>
        private static (List<double[]> x, List<double[]> y) Records(int count, int len)
        {
            var rnd = new Random(1);
            double wd = 2 * Math.PI * F0 * Math.Sqrt(1 - Zeta * Zeta) / Fs, r = Math.Exp(-Zeta * 2 * Math.PI * F0 / Fs);
            var x = new List<double[]>();
            var y = new List<double[]>();
            for (int i = 0; i < count; i++)
            {
                var xi = new double[len];
                var yi = new double[len];
                double y1 = 0, y2 = 0, xPrev = 0;
                for (int n = 0; n < len; n++)
                {
                    xi[n] = n < len / 2 ? rnd.NextDouble() * 2 - 1 : 0;
                    double yn = xPrev + 2 * r * Math.Cos(wd) * y1 - r * r * y2;
                    y2 = y1; y1 = yn; xPrev = xi[n];
                    yi[n] = yn + 0.5 * (rnd.NextDouble() * 2 - 1);
                }
                x.Add(xi);
                y.Add(yi);
            }
            return (x, y);
        }

        [Fact]
        public void ResonanceShowsInFrfCoherenceAndStability()
        {
            var (x, y) = Records(8, 1000);
            // The native fit writes its chart into the user's QUAVIREX folder, which the suite makes.
            Directory.CreateDirectory(Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX"));

            var calc = new ModalCalculationContainer(null, x, y, Fs, 50, 150, 2, 20, 0.01, 3, 0.01, 0.05,
                enAmplitudeUnits.Displacement, enAmplitudeUnits.Displacement,
                enAmplitudeUnits.Displacement, enAmplitudeUnits.Displacement, 0.01);

            double[] mag = calc.FRFMagnitude;
            int peak = Array.IndexOf(mag, mag.Max());
            Assert.InRange(calc.BinFreqs[peak], F0 - 2, F0 + 2);
            Assert.True(calc.Coherence[peak] > 0.99, "coherence at the resonance " + calc.Coherence[peak]);
            Assert.True(calc.Coherence[400] < 0.5, "coherence far above it " + calc.Coherence[400]);

            Assert.NotEmpty(calc.StabSymbols["s"]);
            var mode = Assert.Single(calc.CalculatedModeShapes, m => Math.Abs(m.frequency - F0) < 2);
            Assert.InRange(mode.dampingfactor, 100 * Zeta * 0.75, 100 * Zeta * 1.25);
            Assert.InRange(calc.FRFReconstructed.Max(), mag.Max() * 0.75, mag.Max() * 1.25);
        }

        [Fact]
        public void ResampledSineKeepsFrequencyAndAmplitude()
        {
            // 40 Hz at 1000 Hz for 250 samples (10 whole periods), upsampled 4 times to 4000 Hz.
            float[] input = Enumerable.Range(0, 250).Select(i => (float)(2 * Math.Sin(2 * Math.PI * 40 * i / 1000.0))).ToArray();

            float[] output = ModalCalculationContainer.ResampleData(4, 1000, 4000, input);

            Assert.Equal(1000, output.Length);
            for (int i = 0; i < output.Length; i++)
            {
                Assert.InRange(output[i], 2 * Math.Sin(2 * Math.PI * 40 * i / 4000.0) - 1e-3, 2 * Math.Sin(2 * Math.PI * 40 * i / 4000.0) + 1e-3);
            }
        }
    }
}
