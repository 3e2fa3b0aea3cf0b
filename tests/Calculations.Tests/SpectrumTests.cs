using System;
using System.Linq;
using QUAVIREX.Calculations;
using QUAVIREX.Calculations.Filtering;
using QUAVIREX.Common;
using Xunit;

namespace Calculations.Tests
{
    /// <summary>
    /// Forward and inverse FFT (native Calculations), peak picking with quartiles (native
    /// CalculationsOptimized fQuantile) and unit conversion, through 021's own classes.
    /// </summary>
    public class SpectrumTests
    {
        private const int N = 1024;   // 1 Hz per bin at 1024 samples per second

        private static float[] Tones(params (double amplitude, double hz)[] tones) =>
            Enumerable.Range(0, N).Select(i => (float)tones.Sum(t => t.amplitude * Math.Sin(2 * Math.PI * t.hz * i / N))).ToArray();

        private static int ArgMax(float[] a) => Array.IndexOf(a, a.Max());

        [Fact]
        public void SpectrumPeaksAtTheToneAndTheInverseTransformReturnsTheSignal()
        {
            float[] x = Tones((0.5, 64));
            float[] spectrum = WaveformHelper.GetSpectrum(x, false);
            Assert.Equal(N / 2, spectrum.Length);
            Assert.Equal(64, ArgMax(spectrum));

            // A pass band around the tone leaves it as it was: forward, bins cleared, backward.
            var bandpass = new BandpassFilterWaveform_MKL(null, N, 8);
            float[] back = bandpass.Execute(x, 1.0, 64);
            bandpass.MKLCleanup();
            for (int i = 0; i < N; i++)
                Assert.Equal(x[i], back[i], 3);
        }

        [Fact]
        public void BandpassKeepsTheInBandToneAndRemovesTheOther()
        {
            var bandpass = new BandpassFilterWaveform_MKL(null, N, 10);
            float[] filtered = bandpass.Execute(Tones((1.0, 40), (1.0, 300)), 1.0, 40);
            bandpass.MKLCleanup();

            float[] expected = Tones((1.0, 40));
            Assert.True(filtered.Zip(expected, (a, b) => Math.Abs(a - b)).Max() < 1e-3);
        }

        [Fact]
        public void BandpassKeepsAToneOnTheLowestBinOfTheBandWhole()
        {
            // Around 40 Hz, 10 Hz wide: bins 35 to 45 are kept, so a 35 Hz tone passes as it is.
            var bandpass = new BandpassFilterWaveform_MKL(null, N, 10);
            float[] filtered = bandpass.Execute(Tones((1.0, 35)), 1.0, 40);
            bandpass.MKLCleanup();

            float[] expected = Tones((1.0, 35));
            Assert.True(filtered.Zip(expected, (a, b) => Math.Abs(a - b)).Max() < 1e-3);
        }

        [Fact]
        public void PeakListWithQuartileThresholdFindsTheTwoTonesOnly()
        {
            // A falling DC end, then a floor rippling between 0.010 and 0.012. A peak's height is the
            // root sum of squares of its three bins (0.0185 for the floor's), which stays under the
            // quartile threshold Q3 + 5 * (Q3 - Q1) = 0.022 of the whole spectrum; the first three
            // bins alone would put the threshold at 1.15, above both tones.
            float[] spectrum = Enumerable.Range(0, 512).Select(i => i % 2 == 0 ? 0.010f : 0.012f).ToArray();
            spectrum[0] = 0.5f;
            spectrum[1] = 0.3f;
            spectrum[2] = 0.2f;
            spectrum[50] = 1.0f;
            spectrum[120] = 0.5f;

            int toFind = 0;
            float[,] peaks = Peaks.PeakList(ref toFind, spectrum, 0, 0, 1.0f, 0, enWindowType.None, Peaks.enSortOrder.ByMagnitudeHighToLow, false, 5f);

            Assert.Equal(2, peaks.GetLength(0));
            Assert.Equal(50f, peaks[0, 1], 0);
            Assert.Equal(120f, peaks[1, 1], 0);
        }

        [Fact]
        public void HarmonicFamilyCarriesThePeakToValleyRatioOfItsBasePeak()
        {
            // A family at 25 Hz on a floor rippling between 0.010 and 0.012 (1 Hz bins); its base
            // peak of 0.05 stands over valleys of 0.010 on both sides: a ratio of 5.
            float[] spectrum = Enumerable.Range(0, 800).Select(i => i % 2 == 0 ? 0.010f : 0.012f).ToArray();
            float[] harmonics = { 0.05f, 1.0f, 0.8f, 0.6f, 0.5f, 0.4f, 0.3f };
            for (int h = 1; h <= harmonics.Length; h++)
                spectrum[25 * h] = harmonics[h - 1];

            HarmonicFamily family = Assert.Single(HarmonicFamily.GetHarmonicFamilies(spectrum, enWindowType.None, 1f, 0f, 1500f, 0));
            Assert.Equal(25f, family.BaseFrequency, 1);
            Assert.Equal(5f, family.BaseFreqPkValRatio, 3);
        }

        [Fact]
        public void RemovePeaksDrawsALineAcrossThePeakBetweenItsFeet()
        {
            // The peak at bin 4 falls to 0.1 at bin 2 and to 0.3 at bin 6; the bins between go onto the line.
            float[] spectrum = { 0.4f, 0.3f, 0.1f, 0.2f, 1.0f, 0.4f, 0.3f, 0.8f, 0.5f };
            float[] expected = { 0.4f, 0.3f, 0.1f, 0.15f, 0.2f, 0.25f, 0.3f, 0.8f, 0.5f };
            float[] removed = Peaks.RemovePeaks(spectrum, new[] { 4 });
            for (int i = 0; i < spectrum.Length; i++)
                Assert.Equal(expected[i], removed[i], 5);
        }

        [Fact]
        public void DisplacementSpectrumConvertsToVelocity()
        {
            // 1 mil at 50 Hz is 2 * pi * 50 * 0.001 = 0.314 in/s.
            var displacement = new float[101];
            displacement[50] = 1.0f;
            float[] velocity = SpectrumHelper.ConvertSpecForDisplay(displacement, enAmplitudeUnits.Velocity, enUnitSystem.US, 1.0, null);
            Assert.Equal(0.3142f, velocity[50], 3);
        }

        [Fact]
        public void AccelerationOverallStaysInGsInMetric()
        {
            // Acceleration is in g's in both unit systems: one bin of 1 g gives sqrt(2/3) = 0.816 g.
            var acceleration = new float[101];
            acceleration[50] = 1.0f;
            Assert.Equal(0.8165f, SpectrumHelper.CalculateOverall(acceleration, enAmplitudeUnits.Acceleration, null, enUnitSystem.Metric), 4);
        }
    }
}
