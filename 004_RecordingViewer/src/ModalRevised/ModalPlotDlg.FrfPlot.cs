using System;
using OxyPlot;

namespace RecordingViewer.ModalRevised
{
    public partial class ModalPlotDlg
    {
        /// <summary>
        /// Plots an FRF magnitude over frequency with the bin spacing and half-FrameRate cutoff of
        /// AddSpectrumPlot, in dB when Log units are chosen. A null colour takes the next colour in
        /// the palette; Secondary puts the series on the right-hand axis.
        /// </summary>
        void AddFRFPlot(double[] frf, string name, double sampleRate, OxyColor? color = null, bool Secondary = false)
        {
            double[] spectrum = frf;
            if (_eModalPlotFreqUnits == eModalPlotFreqUnits.Log)
                spectrum = ConvertToLog(spectrum);

            double[] frequency = new double[spectrum.Length];
            double freqRes = sampleRate / 2.0 / (frequency.Length - 1);
            for (int i = 0; i < frequency.Length; i++)
            {
                frequency[i] = i * freqRes;
            }
            int MaxIndex = 0;
            for (int i = 0; i < frequency.Length; i++)
            {
                if (frequency[i] > _mdc.FrameRate / 2.0)
                {
                    MaxIndex = i;
                    break;
                }
            }
            Array.Resize(ref frequency, MaxIndex);
            Array.Resize(ref spectrum, MaxIndex);

            OxyColor plotColor;
            if (color == null)
                plotColor = plotColors[_seriesCount % plotColors.Length];
            else plotColor = (OxyColor)color;

            if (Secondary)
                PlotSeriesSecondary(frequency, spectrum, _model, name, plotColor);
            else
                PlotSeries(frequency, spectrum, _model, name, plotColor);
            _seriesCount++;
        }
    }
}
