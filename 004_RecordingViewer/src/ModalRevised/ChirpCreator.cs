/*
 * Builds a linear chirp from a start frequency, stop frequency, duration and sample rate, plots it
 * against time, and saves it as a 16-bit mono WAV file through NAudio. The constructor seeds the
 * controls and the parameter fields, then hooks their change events. The form's Load event and
 * every later parameter change run UpdateChirp, which swaps in a fresh plot model, regenerates the
 * samples with ModalMath.MakeChirp and plots them. The Save button writes whatever samples
 * UpdateChirp produced last, so the fields and _chirp are the state shared between these handlers.
 */
using System;
using System.Windows.Forms;
using NAudio.Wave;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
namespace RecordingViewer.ModalRevised
{
    public partial class ChirpCreator : Form
    {
        #region Vars

        /// <summary>
        /// These four fields are the only inputs UpdateChirp reads; the event handlers copy control
        /// values into them before each regeneration.
        /// </summary>
        double _sampleRate;
        double _startFreq;
        double _stopFreq;
        double _duration;
        /// <summary>
        /// Null until the first UpdateChirp runs in Load; after that it always holds the samples
        /// currently shown in the plot.
        /// </summary>
        double[] _chirp;
        PlotModel _model;
        enum ChirpMethod
        {
            Linear,
        }
        /// <summary>
        /// Kept as strings so that SelectedItem in the constructor can match sampleRate.ToString();
        /// for example, 48000.0 formats as "48000".
        /// </summary>
        string[] ChirpSampleRate = new string[]
        {
                "8000",
                "16000",
                "32000",
                "48000",
        };
        #endregion

        public ChirpCreator(double sampleRate, double startFreq, double stopFreq, double duration)
        {
            InitializeComponent();
            _model = new PlotModel();
            // Maximum must be raised before Value is assigned, because NumericUpDown rejects a
            // value above its Maximum. The duration control keeps its default limits, so the
            // passed duration must lie within them.
            numStartFreq.Maximum = decimal.MaxValue;
            numStopFreq.Maximum = decimal.MaxValue;
            numStartFreq.Value = (decimal)startFreq;
            numStopFreq.Value = (decimal)stopFreq;
            numDuration.Value = (decimal)duration;
            _sampleRate = sampleRate;

            // The handlers are attached only after the initial values are set, so those
            // assignments do not trigger UpdateChirp before the fields are filled and the form has
            // loaded.
            numStartFreq.ValueChanged += ChirpParameter_ValueChanged;
            numStopFreq.ValueChanged += ChirpParameter_ValueChanged;
            numDuration.ValueChanged += ChirpParameter_ValueChanged;

            cbSampleRate.DataSource = ChirpSampleRate;
            cbSampleRate.SelectedItem = sampleRate.ToString();
            cbMethod.DataSource = Enum.GetNames(typeof(ChirpMethod));// enum to strings

            // This is hooked after SelectedItem is set, so the initial selection does not trigger
            // a regeneration.
            cbSampleRate.SelectedIndexChanged += CbSampleRate_SelectedIndexChanged;

           

            _startFreq = startFreq;
            _stopFreq = stopFreq;
            _duration = duration;
            
            // The first plot is deferred to Load, once the constructor has assigned every
            // parameter field.
            Load += ChirpCreator_Load;
        }

        private void ChirpCreator_Load(object sender, EventArgs e)
        {
            UpdateChirp();
        }

        private void CbSampleRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Parses the selected string entry; for example, "16000" gives 16000.0.
            _sampleRate = Convert.ToDouble(cbSampleRate.Items[cbSampleRate.SelectedIndex]);
            UpdateChirp();
        }

        private void ChirpParameter_ValueChanged(object sender, EventArgs e)
        {
            // All three values are re-read on any change, so the handler does not need to know
            // which control raised the event.
            _startFreq = (double)numStartFreq.Value;
            _stopFreq = (double)numStopFreq.Value;
            _duration = (double)numDuration.Value;
            UpdateChirp();
        }

        /// <summary>
        /// Scales each sample by short.MaxValue and assumes input within [-1, 1]. For example, 0.5
        /// gives 16383.5, truncated to 16383, and -1 gives -32767.
        /// </summary>
        private short[] ConvertToPcm(double[] input)
        {
            short[] data = new short[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                data[i] = (short)(short.MaxValue * input[i]);
            }
            return data;
        }

        private void btnSaveChirp_Click(object sender, EventArgs e)
        {
            SaveFileDialog fd = new SaveFileDialog();
            fd.Filter = "wav files (*.wav)|*.wav";
            fd.FilterIndex = 2;
            fd.RestoreDirectory = true;
            if (fd.ShowDialog() == DialogResult.OK)
            {
                short[] data = ConvertToPcm(_chirp);
                // Sixteen bits and one channel match the short array written below; the sample
                // rate is truncated to an int.
                WaveFormat format = new WaveFormat((int)_sampleRate, 16, 1);
                using (WaveFileWriter writer = new WaveFileWriter(fd.FileName, format))
                {
                    writer.WriteSamples(data, 0, data.Length);
                    writer.Close();
                }
            }
        }
        /// <summary>
        /// Adds one line series, plus a new Y axis and a bottom X axis, to the given model and
        /// shows that model in the plot view. Because UpdateChirp replaces the model first, each
        /// model receives a single pair of axes.
        /// </summary>
        private void PlotSeries(double[] dataX, double[] dataY, PlotModel model, string title, OxyColor color, MarkerType marker = MarkerType.None, int markerSize = 3)
        {
            LineSeries series = new LineSeries
            {
                Title = title,
                Color = color,
                StrokeThickness = 1,
                MarkerType = marker,
                MarkerSize = markerSize,
                MarkerStroke = color
            };
            int pointCount;
            if (dataX.Length != dataY.Length) // should not happen but it could....
            {
                // With mismatched lengths, only the shorter count is plotted; for example, 100 X
                // values and 98 Y values give 98 points.
                pointCount = dataX.Length > dataY.Length ? dataY.Length : dataX.Length;
            }
            else
            {
                pointCount = dataX.Length;
            }
            for (int i = 0; i < pointCount; i++)
            {
                series.Points.Add(new DataPoint(dataX[i], dataY[i]));
            }
            model.Series.Add(series);
            var yaxis = new LinearAxis();
            var xaxis = new LinearAxis { Position = AxisPosition.Bottom };
            xaxis.Title = "secs";
            model.Axes.Add(yaxis);
            model.Axes.Add(xaxis);

            plotView1.Model = model;
        }
        /// <summary>
        /// The X value of each point is time in seconds, i divided by the sample rate. At 8000 Hz,
        /// sample 4000 lands at 0.5 s. With a null rate, the X values are plain sample indices.
        /// </summary>
        public void AddWavePlot(double [] data, string plotname, double? sampleRate)
        {
            double[] raw = new double[data.Length];
            double sr = 1;
            if (sampleRate != null)
            {
                sr = 1 / (double)sampleRate;
            }
            for (int i = 0; i < data.Length; i++)
            {
                raw[i] = i*sr;
            }

            // The Plot!
            PlotSeries(raw, data, _model, plotname, OxyColors.Blue);
        }
        /// <summary>
        /// Only replaces an existing model, so a null model stays null. The plot view keeps showing
        /// the old model until PlotSeries assigns the new one.
        /// </summary>
        public void UnloadPlot()
        {
            if (_model != null)
            {
                _model = null;
                _model = new PlotModel();
            }
        }

        /// <summary>
        /// The model must be reset before plotting; otherwise the new series and another pair of
        /// axes would be added onto the previous plot.
        /// </summary>
        private void UpdateChirp()
        {
            UnloadPlot();
            _chirp = ModalMath.MakeChirp(_sampleRate, _duration, _startFreq, _stopFreq, 0);
            AddWavePlot(_chirp, "Chirp", _sampleRate);
        }
    }
}
