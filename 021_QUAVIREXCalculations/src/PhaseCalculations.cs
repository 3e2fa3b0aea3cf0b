/*
 * Measures the phase of one frequency in a sampled waveform with a forward FFT run through native
 * descriptor functions, and provides helpers that wrap and compare angles in degrees.
 * WaveformPhaseAtFrequency creates the descriptor sized to the waveform, runs the transform and
 * destroys the descriptor, in that order. PhaseWaveformSmoothing is static, so setting it affects
 * every later call.
 */
using System;
using LorraRex;
using System.Runtime.InteropServices;

namespace QUAVIREX.Calculations
{
    public class PhaseCalculations
    {
        #region Mkl wrapper functions
        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MKLCreateDescriptor(int count);

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MKLDestroyDescriptor();

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int MKLExecuteFFT_Backward(MKL_Complex8* output);
        #endregion
        #region Declarations
        protected static int _nSmooth = 1;
        #endregion

        #region Properties
        public static int PhaseWaveformSmoothing
        {
            get { return _nSmooth; }
            set { _nSmooth = value; }
        }
        
        #endregion
        #region Methods
        public unsafe static bool WaveformPhaseAtFrequency(float[] wfrm, double framerate,
                                                           double freq, out double phaseDeg)
        {
            float[] data = null;
            phaseDeg = 0;
            // Bin spacing; e.g. 1000 samples per second over 2000 samples gives 0.5, so 60 Hz maps
            // to bin 120 below.
            double freqStep = framerate / wfrm.Length;
            if (_nSmooth > 1)
                data = WaveformHelper.SmoothWaveform(wfrm, _nSmooth);

            MKLCreateDescriptor(wfrm.Length);

            // convert the data to fft input
            MKL_Complex8[] inData = new MKL_Complex8[wfrm.Length];
            // Only real parts are set; imaginary parts keep their default of zero.
            for (int i = 0; i < wfrm.Length; i++)
                inData[i].real = _nSmooth > 1 ? data[i] : wfrm[i];

            // do the FFT
            MKL_Complex8[] outData = new MKL_Complex8[wfrm.Length];
            fixed (MKL_Complex8* pIn = inData, pOut = outData)
            {
                MKLExecuteFFT_Forward(pIn, pOut);
            }
            MKLDestroyDescriptor();

            int nFreq = (int)Math.Round(freq/freqStep); // "index" of requested freq
            // capture the phase at the requested freq
            if (Math.Abs(outData[nFreq].imag) < 0.00001 && Math.Abs(outData[nFreq].real) < 0.00001)
                return false;
            // The angle comes back in the range -180 to 180 degrees after conversion; a bin with
            // both parts below 1e-5 was rejected above, since it has no usable angle.
            double phaseRad = Math.Atan2(outData[nFreq].imag, outData[nFreq].real);

            phaseDeg = phaseRad * 180.0 / Math.PI;
            return true;
        }

        /// <summary>
        /// Wraps into 0 to 360 inclusive: 360 itself is kept and -30 becomes 330.
        /// </summary>
        public static double NormalizeDegrees(double a)
        {
            double n = a;
            while (n < 0) n += 360;
            while (n > 360) n -= 360;
            return n;
        }

        /// <summary>
        /// Wraps into -180 to 180 inclusive at both ends.
        /// </summary>
        public static double NormalizeDegrees180(double a)
        {
            double n = a;
            while (n < -180) n += 360;
            while (n > 180) n -= 360;
            return n;
        }

        /// <summary>
        /// Unsigned gap between two angles, at most 180; e.g. 170 and -170 differ by 340, which
        /// folds to 20.
        /// </summary>
        public static double AngularDifference(double a1, double a2)
        {
            double n1 = NormalizeDegrees180(a1), n2 = NormalizeDegrees180(a2), d;

            if (n1 > n2)
                d = n1 - n2;
            else
                d = n2 - n1;

            if (d > 180)
                d = 360 - d;

            return d;
        }

        /// <summary>
        /// Same gap as AngularDifference, negated when a1's normalised value is the larger; e.g. 10
        /// and 30 give 20, while 170 and -170 give -20.
        /// </summary>
        public static double RelativeAngularDifference(double a1, double a2)
        {
            double n1 = NormalizeDegrees180(a1), n2 = NormalizeDegrees180(a2), d;

            if (n1 > n2)
                d = n1 - n2;
            else
                d = n2 - n1;

            if (d > 180)
                d = 360 - d;

            if (n1 > n2)
                d = -d;

            return d;
        }
        #endregion
    }
}
