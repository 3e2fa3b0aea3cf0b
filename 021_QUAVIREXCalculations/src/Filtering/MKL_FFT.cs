using System;
using System.Runtime.InteropServices;

using LorraRex;
using QUAVIREX.Common;

namespace QUAVIREX.Calculations.Filtering
{
    /// <summary>
    /// One-sided amplitude spectrum of count real samples through the Calculations FFT descriptor,
    /// which is made on creation and released by Cleanup. The caller applies any window; the
    /// window type only sets the Hann amplitude correction, as RecCubeCalcs_Uncal.ExecuteFFT does.
    /// </summary>
    public class MKL_FFT
    {
        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int MKLCreateDescriptor(int count);

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int MKLDestroyDescriptor();

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        private static unsafe extern int MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

        private QUAVIREX_log _logger;
        private int _count;

        public MKL_FFT(QUAVIREX_log logger, int count)
        {
            _logger = logger;
            _count = count;
            MKLCreateDescriptor(count);
        }

        public MKL_FFT(short[] data, int count) : this((QUAVIREX_log)null, count)
        {
        }

        /// <summary>
        /// Returns count / 2 amplitudes: bin k is k * framerate / count Hz.
        /// </summary>
        public unsafe float[] Execute(float[] original, enWindowType windowType = enWindowType.None)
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

            // The forward transform is scaled by 1/count: twice a bin's magnitude is the amplitude
            // of its sine, and a Hann window's halved mean is made good by another 2.
            float fixup = windowType == enWindowType.Hann ? 2f : 1f;
            float[] mag = new float[original.Length / 2];
            for (int i = 0; i < mag.Length; ++i)
            {
                mag[i] = (float)Math.Sqrt(frequencyDomain[i].real * frequencyDomain[i].real + frequencyDomain[i].imag * frequencyDomain[i].imag) * 2f * fixup;
            }

            return mag;
        }

        public void Cleanup()
        {
            MKLDestroyDescriptor();
        }
    }
}
