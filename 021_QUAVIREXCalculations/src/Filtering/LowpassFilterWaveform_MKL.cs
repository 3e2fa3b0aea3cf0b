using System;

using LorraRex;

namespace QUAVIREX.Calculations.Filtering
{
    /// <summary>
    /// Keeps the bins below cutoffFreq and zeroes the rest (and their mirror bins).
    /// </summary>
    public class LowpassFilterWaveform_MKL : BaseFilterWaveform_MKL
    {
        public LowpassFilterWaveform_MKL(int count) : base(null, count, 0)
        {
        }

        public unsafe override float[] Execute(float[] original, double deltaFreq, double cutoffFreq)
        {
            MKL_Complex8[] cplx = new MKL_Complex8[original.Length];
            for (int i = 0; i < original.Length; ++i)
            {
                cplx[i].real = original[i];
            }

            MKL_Complex8[] frequencyDomain = new MKL_Complex8[original.Length];
            fixed (MKL_Complex8* cPtr = &cplx[0], fPtr = &frequencyDomain[0])
            {
                MKLExecuteFFT_Forward(cPtr, fPtr);
            }

            int len = original.Length;
            int halfLen = original.Length / 2;
            int highEnd = (int)Math.Round((cutoffFreq / deltaFreq) + 0.5);

            // Zero out above cutoff frequency.
            for (int i = highEnd; i < halfLen; ++i)
            {
                frequencyDomain[i].real = 0.0f;
                frequencyDomain[i].imag = 0.0f;

                frequencyDomain[(len - i) % len].real = 0.0f;
                frequencyDomain[(len - i) % len].imag = 0.0f;
            }

            // Nyquist bin set to zero, as the band filters do.
            frequencyDomain[halfLen].real = 0.0f;
            frequencyDomain[halfLen].imag = 0.0f;

            fixed (MKL_Complex8* fPtr = &frequencyDomain[0])
            {
                MKLExecuteFFT_Backward(fPtr);
            }

            float[] filtered = new float[original.Length];
            for (int i = 0; i < original.Length; ++i)
            {
                filtered[i] = frequencyDomain[i].real;
            }

            return filtered;
        }
    }
}
