namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// A waveform (amplitude over time, seconds) in a SimplePlot.
    /// </summary>
    public class WaveformPlotSimple : SimplePlot
    {
        /// <summary>
        /// Shows data sampled every deltaTime seconds; a bipolar waveform gets a y range
        /// symmetric about zero.
        /// </summary>
        public void DisplayData(float[] data, double deltaTime, string yAxisLabel, bool isBiPolar = true)
        {
            SetData(data, deltaTime, "Time (s)", yAxisLabel, isBiPolar);
        }
    }
}
