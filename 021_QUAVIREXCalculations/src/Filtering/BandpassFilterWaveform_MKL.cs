using System;

using LorraRex;

namespace QUAVIREX.Calculations.Filtering
{
    public class BandpassFilterWaveform_MKL : BaseFilterWaveform_MKL
    {
        public BandpassFilterWaveform_MKL(LorraRex.QUAVIREX_log logger, int count, double width) : base(logger, count, width)
        {
        }

        // 004 FreqBasedFiltering: no logger, the band width given by name.
        public BandpassFilterWaveform_MKL(int count, double BandwidthStandalone) : base(null, count, BandwidthStandalone)
        {
        }

        public unsafe override float[] Execute(float[] original, double deltaFreq, double cutoffFreq)
        {
            // Convert the incoming data to an array of complex values.
            MKL_Complex8[] cplx = new MKL_Complex8[original.Length];
            // The imaginary parts keep their default value of 0, so the input is a purely real
            // signal.
            for (int i = 0; i < original.Length; ++i)
            {
                cplx[i].real = original[i];
            }

            // Execute FFT
            MKL_Complex8[] frequencyDomain = new MKL_Complex8[original.Length];
            // &cplx[0] throws for an empty array, so the input must have at least one sample.
            fixed (MKL_Complex8* cPtr = &cplx[0], fPtr = & frequencyDomain[0])
            {
                MKLExecuteFFT_Forward(cPtr, fPtr);
            }

            // The pass band is centred on cutoffFreq with a total width of _width. Example: cutoff
            // 10 Hz, width 2 Hz and 0.5 Hz per bin give lowEnd = round(18 + 0.499) = 18 and
            // highEnd = round(22 + 0.5) = 23. Bins 18 to 22 are kept.
            int lowEnd = (int)Math.Round(((cutoffFreq - (_width / 2.0)) / deltaFreq) + 0.499);
            int highEnd = (int)Math.Round(((cutoffFreq + (_width / 2.0)) / deltaFreq) + 0.5);

            int len = original.Length;
            int halfLen = original.Length / 2;

            // Zero out below cutoff frequency, with respect to sample rate and pixels-to-frequency-bins
            for (int i = 0; i < lowEnd; ++i)
            {
                frequencyDomain[i].real = 0.0f;
                frequencyDomain[i].imag = 0.0f;

                frequencyDomain[(len - i) % len].real = 0.0f;
                frequencyDomain[(len - i) % len].imag = 0.0f;
            }

            // Zero out above.
            for (int i = highEnd; i < halfLen; ++i)
            {
                frequencyDomain[i].real = 0.0f;
                frequencyDomain[i].imag = 0.0f;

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
                // Only the real part of the inverse transform is kept.
                filtered[i] = frequencyDomain[i].real;
            }
            
            return filtered;
        }

    }
}
