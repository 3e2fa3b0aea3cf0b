namespace RecordingViewer.ModalRevised
{
    partial class ModalMath
    {
        /// <summary>
        /// One-sided spectrum of a real record through the native FFT: data.Length/2 + 1 bins, as
        /// many as the FRF estimators size their sums for.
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
    }
}
