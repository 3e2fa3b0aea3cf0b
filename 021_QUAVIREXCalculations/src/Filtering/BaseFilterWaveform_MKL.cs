using System;
using System.Runtime.InteropServices;

using LorraRex;

namespace QUAVIREX.Calculations.Filtering
{
    /// <summary>
    /// A filter in the frequency domain: the FFT descriptor for count samples is made on creation
    /// and released by MKLCleanup. Derived filters zero the bins they reject in Execute.
    /// </summary>
    public abstract class BaseFilterWaveform_MKL
    {
        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int MKLCreateDescriptor(int count);

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int MKLDestroyDescriptor();

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static unsafe extern int MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static unsafe extern int MKLExecuteFFT_Backward(MKL_Complex8* output);

        protected QUAVIREX_log _logger;
        protected int _count;
        // Width in Hz of the band that a band-pass keeps or a band-stop removes.
        protected double _width;

        public BaseFilterWaveform_MKL(QUAVIREX_log logger, int count, double width)
        {
            _logger = logger;
            _count = count;
            _width = width;
            MKLCreateDescriptor(count);
        }

        /// <summary>
        /// Filters original (count samples); deltaFreq is the width of one frequency bin in Hz.
        /// </summary>
        public abstract float[] Execute(float[] original, double deltaFreq, double cutoffFreq);

        public void MKLCleanup()
        {
            MKLDestroyDescriptor();
        }
    }
}
