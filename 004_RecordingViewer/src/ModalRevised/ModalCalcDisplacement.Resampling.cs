namespace RecordingViewer.ModalRevised
{
    public partial class ModalCalcDisplacement
    {
        /// <summary>
        /// Resamples a waveform recorded at inRate to outRate through the native resampler. The
        /// result holds input.Length * outRate / inRate samples (the rates are taken as whole Hz).
        /// </summary>
        internal static unsafe float[] ResampleData(float inRate, float outRate, float[] input)
        {
            float[] output = new float[(int)((long)input.Length * (int)outRate / (int)inRate)];

            fixed (float* pIn = input)
            {
                fixed (float* pOut = output)
                {
                    Resample((int)inRate, (int)outRate, pIn, input.Length, pOut);
                }
            }

            return output;
        }
    }
}
