/*
 * Removes a frequency band from a real waveform. The samples are copied into complex values and
 * run through a forward FFT. The bins from lowEnd up to highEnd and their mirror bins are zeroed,
 * along with the bin at half the length. A backward FFT runs in place, and the real parts are
 * returned. The band is centred on cutoffFreq, and its width is the base class's _width.
 */
using System;

using LorraRex;

namespace QUAVIREX.Calculations.Filtering
{
    public class BandstopFilterWaveform_MKL : BaseFilterWaveform_MKL
    {
        public BandstopFilterWaveform_MKL(LorraRex.QUAVIREX_log logger, int count, double width) : base(logger, count, width)
        {
        }

        // 004 FreqBasedFiltering: no logger, the band width given by name.
        public BandstopFilterWaveform_MKL(int count, double BandwidthStandalone) : base(null, count, BandwidthStandalone)
        {
        }

        public unsafe override float[] Execute(float[] original, double deltaFreq, double cutoffFreq)
        {
            // Convert the incoming data to an array of complex values.
            MKL_Complex8[] cplx = new MKL_Complex8[original.Length];
            for (int i = 0; i < original.Length; ++i)
            {
                cplx[i].real = original[i];
            }

            // Execute FFT
            MKL_Complex8[] frequencyDomain = new MKL_Complex8[original.Length];
            fixed (MKL_Complex8* cPtr = &cplx[0], fPtr = &frequencyDomain[0])
            {
                MKLExecuteFFT_Forward(cPtr, fPtr);
            }

            // For example, with cutoffFreq 10, _width 3 and deltaFreq 1, lowEnd = Round(8.5 +
            // 0.499) = 9 and highEnd = Round(11.5 + 0.5) = 12, so bins 9, 10 and 11 are zeroed.
            int lowEnd = (int)Math.Round(((cutoffFreq - (_width / 2.0)) / deltaFreq) + 0.499);
            int highEnd = (int)Math.Round(((cutoffFreq + (_width / 2.0)) / deltaFreq) + 0.5);

            int len = original.Length;
            int halfLen = original.Length / 2;

            // Zero out between cutoff frequencies.
            for (int i = lowEnd; i < highEnd; ++i)
            {
                frequencyDomain[i].real = 0.0f;
                frequencyDomain[i].imag = 0.0f;

                // Also zeroes the mirror bin len - i; the modulo maps bin 0 onto itself instead of
                // onto the out-of-range index len.
                frequencyDomain[(len - i) % len].real = 0.0f;
                frequencyDomain[(len - i) % len].imag = 0.0f;
            }

            // SPECIAL CASE: Set Nyqist Frequency to Zero
            frequencyDomain[halfLen].real = 0.0f;
            frequencyDomain[halfLen].imag = 0.0f;

            // Preform the round-trip back to the spatial domain.
            fixed (MKL_Complex8* fPtr = &frequencyDomain[0])
            {
                MKLExecuteFFT_Backward(fPtr);
            }

            float[] filtered = new float[original.Length];
            for (int i = 0; i < original.Length; ++i)
            {
                // Only the real part is kept; the imaginary parts are dropped.
                filtered[i] = frequencyDomain[i].real;
            }

            return filtered;
        }

    }
}
