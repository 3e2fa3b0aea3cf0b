/*
 * Finds how far to shorten the measured signals so that the spectrum peaks most strongly at a
 * target frequency, and charts the result. Populate skips scalar measurements, fetches each
 * remaining waveform, and cuts it two samples shorter at each step, reading the spectrum at the
 * bin nearest the target frequency. The longest length with the highest amplitude over all signals
 * is stored for GetOptimizedLength. The chart shows the per-step amplitudes, but splData is
 * overwritten for each signal, so it holds only the last signal's curve. GetOptimizedLength
 * returns 0 until Populate has run.
 */
using DevExpress.XtraCharts;
using QUAVIREX.Calculations;
using QUAVIREX.Modal.Structs;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ModalAnalysis.Analysis_Controls
{
  public partial class HDR_Optimization : Form
  {
    private ModalProjectStruct _project;
    private float _targetFreq;
    private int _trimLength;
    public HDR_Optimization()
    {
      InitializeComponent();
    }

    public void Populate(ModalProjectStruct project, float targetFreq)
    {
      _project = project;
      _targetFreq = targetFreq;
      
      List<MeasurementStruct> listMeasurements = new List<MeasurementStruct>();
      foreach (MeasurementStruct ms in _project.GetMeasurements())
      {
        if (ms.Orientation == QUAVIREX.Modal.Structs.Orientation.Scalar) continue;

        listMeasurements.Add(ms);
      }

      List<float[]> listSignals = new List<float[]>();
      foreach (MeasurementStruct ms in listMeasurements)
      {
        float[] waveform = _project.GetWaveform(ms, 0, true, false).Item1;
        if (waveform == null) continue;
        listSignals.Add(waveform);
      }

      // Example: a framerate of 100 and a duration of 10 give 1000 samples, so sampleLimit is
      // (1000/2)*0.9 = 450.
      int fullSize = (int)(_project.ActualFramerate * _project.TotalSampleDuration);
      
      // We have to limit how much we trim. Half the signal is the best, but we may have closely spaced modes. 
      // So let's limit how much we remove to 90% of maximum. This is totally arbitrary, but seems good.
      int sampleLimit = (int)((fullSize/2)*0.9f);
      float max = 0;
      int bestLength = 0;
      float[] splData = new float[sampleLimit];
      foreach (float[] sample in listSignals)
      {
        for (int i = 0; i < sampleLimit; i++)
        {

          // Step i drops 2*i trailing samples. With 1000 samples, step 0 keeps 1000 samples and
          // step 449 keeps 102.
          float[] metricSign = new float[fullSize - i * 2];
          Array.Copy(sample, metricSign, metricSign.Length);

          float[] spectrum = WaveformHelper.GetSpectrum(metricSign, false);
          // This is the width of one bin, taking the spectrum as spanning 0 to half the framerate.
          // Example: a framerate of 100 and 500 bins give 0.1 Hz per bin, so a target of 12.34 Hz
          // rounds to bin 123.
          float nonSameScale = (float)_project.ActualFramerate / 2.0f / spectrum.Length;
          int targetIndex = (int)Math.Round((_targetFreq / nonSameScale));
          
          // The comparison is strict, so on a tie the earlier and longer length wins. A later
          // signal replaces the best only with a strictly higher amplitude.
          if (spectrum[targetIndex] > max)
          {
            max = spectrum[targetIndex];
            bestLength = metricSign.Length;
          }
          splData[i] = spectrum[targetIndex];
        }
      }

      _trimLength = bestLength;

      Series series = chartWaveform.Series[0];
      series.Points.Clear();
      float miny = float.MaxValue;
      float maxy =0;
      for (int i = 0; i < splData.Length; i++)
      {
        series.Points.Add(new SeriesPoint(i, splData[i]));
        if (splData[i] < miny) miny = splData[i];
        if (splData[i] > maxy) maxy = splData[i];
      }

      (chartWaveform.Diagram as XYDiagram).AxisX.WholeRange.SetMinMaxValues(0, splData.Length);
      (chartWaveform.Diagram as XYDiagram).AxisY.WholeRange.SetMinMaxValues(miny, maxy);
    }

    public int GetOptimizedLength()
    {
      return _trimLength;
    }
  }
}
