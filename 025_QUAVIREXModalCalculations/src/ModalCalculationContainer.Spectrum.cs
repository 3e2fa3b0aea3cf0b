using System.Numerics;
using MathNet.Numerics.LinearAlgebra;
using LorraRex;

namespace QUAVIREX.Modal.Calculations
{
    public partial class ModalCalculationContainer
    {
        #region Signal Processing and Filtering Algorithms

        /// <summary>
        /// One-sided spectrum of a real record through the native FFT: data.Length/2 + 1 bins,
        /// scaled 2/N (bin 0 and Nyquist 1/N), so a sine shows its amplitude at its bin.
        /// </summary>
        public static MKL_Complex16[] ComputeFFT(double[] data)
        {
            MKL_Complex16[] spectrum = new MKL_Complex16[data.Length / 2 + 1];

            unsafe
            {
                fixed (double* pData = data)
                {
                    fixed (MKL_Complex16* pSpectrum = spectrum)
                    {
                        FFT(pData, data.Length, pSpectrum);
                    }
                }
            }

            return spectrum;
        }

        /// <summary>
        /// Smooths a spectrum across neighbouring bins with a three-tap FIR (0.25, 0.5, 0.25) run
        /// over the real and the imaginary parts; the result has the input's length.
        /// </summary>
        private static Vector<Complex> FilterFrf(Vector<Complex> frf)
        {
            double[] taps = { 0.25, 0.5, 0.25 };
            double[] re = frf.Map(c => c.Real).ToArray();
            double[] im = frf.Map(c => c.Imaginary).ToArray();
            double[] reOut = new double[re.Length];
            double[] imOut = new double[im.Length];
            uint samplesOut = (uint) re.Length;

            unsafe
            {
                fixed (double* pTaps = taps, pRe = re, pIm = im, pReOut = reOut, pImOut = imOut)
                {
                    Fir1DFilter(pTaps, (uint) taps.Length, pRe, (uint) re.Length, pReOut, &samplesOut);
                    Fir1DFilter(pTaps, (uint) taps.Length, pIm, (uint) im.Length, pImOut, &samplesOut);
                }
            }

            Vector<Complex> filtered = Vector<Complex>.Build.Dense(frf.Count);
            for (int i = 0; i < filtered.Count; i++)
            {
                filtered[i] = new Complex(reOut[i], imOut[i]);
            }

            return filtered;
        }

        #endregion
    }
}
