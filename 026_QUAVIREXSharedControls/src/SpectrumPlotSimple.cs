using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// A spectrum (amplitude over frequency, Hz or CPM) in a SimplePlot.
    /// </summary>
    public class SpectrumPlotSimple : SimplePlot
    {
        /// <summary>
        /// Shows lines deltaFreq Hz apart, the frequency axis in the given units.
        /// </summary>
        public void DisplayData(float[] spectrum, double deltaFreq, string yAxisLabel, enFreqUnits freqUnits)
        {
            bool cpm = freqUnits == enFreqUnits.CPM;
            SetData(spectrum, cpm ? deltaFreq * 60.0 : deltaFreq, cpm ? "Frequency (CPM)" : "Frequency (Hz)", yAxisLabel, false);
        }
    }
}
