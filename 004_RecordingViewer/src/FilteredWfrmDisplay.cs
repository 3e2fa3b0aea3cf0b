/*
 * Shows an original and a filtered signal in two stacked charts. The top chart plots both signals
 * against time, and the bottom chart plots their magnitude spectra against frequency. Populate
 * rebuilds every series from the arrays it is given. The resize handler keeps the two charts at
 * equal height.
 */
using DevExpress.XtraCharts;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RecordingViewer
{
    public partial class FilteredWfrmDisplay : Form
    {
        public FilteredWfrmDisplay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// filtered must be at least as long as orignal, because each loop indexes both arrays by
        /// orignal's length.
        /// </summary>
        public void Populate(float[] orignal, float[] filtered, ImageAccess.RecordingProperties recProps)
        {
            // Sample spacing in seconds: at 100 frames per second, sample 3 is plotted at 0.03 s.
            double dt = 1.0 / recProps.Framerate;
            SeriesPoint[] origMdl = new SeriesPoint[orignal.Length];
            SeriesPoint[] filtMdl = new SeriesPoint[filtered.Length];

            for (int ii = 0; ii < orignal.Length; ii++)
            {
                origMdl[ii] = new SeriesPoint(ii * dt, orignal[ii]);
                filtMdl[ii] = new SeriesPoint(ii * dt, filtered[ii]);
            }
            // Clearing first makes a repeated Populate replace the points rather than append to
            // them.
            chartControlWfrm.Series[0].Points.Clear();
            chartControlWfrm.Series[1].Points.Clear();

            chartControlWfrm.Series[0].Points.AddRange(origMdl);
            chartControlWfrm.Series[1].Points.AddRange(filtMdl);

            // Width of each spectrum bin: 1000 frames per second over 500 samples gives 2 Hz per
            // bin.
            double freqStep = recProps.Framerate / orignal.Length;

            // The transform takes its arrays by ref, so it works on copies and the caller's arrays
            // are left unchanged.
            float[] orignalFloat = new float[orignal.Length];
            Array.Copy(orignal, orignalFloat, orignal.Length);
            float[] zeros = new float[orignal.Length];
            float[] frqSpect = QUAVIREX.Shared.Controls.SimpleDFT.PerformDFT_Magnitude(1, QUAVIREX.Common.enWindowType.Hamming, orignal.Length, ref orignalFloat, ref zeros);
            float[] filtFloat = new float[filtered.Length];
            Array.Copy(filtered, filtFloat, filtered.Length);
            float[] zeros2 = new float[filtered.Length];
            float[] filtFrqSpec = QUAVIREX.Shared.Controls.SimpleDFT.PerformDFT_Magnitude(1, QUAVIREX.Common.enWindowType.Hamming, orignal.Length, ref filtFloat, ref zeros2);

            SeriesPoint[] origSpectrum = new SeriesPoint[frqSpect.Length];
            SeriesPoint[] filtSpectrum = new SeriesPoint[filtFrqSpec.Length];
            // Point ii of each spectrum sits at frequency ii × freqStep.
            for (int ii = 0; ii < frqSpect.Length; ii++)
            {
                origSpectrum[ii] = new SeriesPoint(ii * freqStep, frqSpect[ii]);
                filtSpectrum[ii] = new SeriesPoint(ii * freqStep, filtFrqSpec[ii]);
            }
            chartControlSpec.Series[0].Points.Clear();
            chartControlSpec.Series[1].Points.Clear();
            chartControlSpec.Series[0].Points.AddRange(origSpectrum);
            chartControlSpec.Series[1].Points.AddRange(filtSpectrum);
            
        }

        private void splitContainer1_Resize(object sender, EventArgs e)
        {
            // Keeps the splitter at half the client height.
            splitContainer1.SplitterDistance = this.ClientSize.Height / 2;
        }
    }
}
