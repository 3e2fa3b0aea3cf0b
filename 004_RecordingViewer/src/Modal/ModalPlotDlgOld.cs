using System;
using System.Windows.Forms;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;

namespace RecordingViewer.Modal
{
    /// <summary>
    /// Plot window of the old modal form: the stimulus of the current record and the X and Y
    /// displacement of the chosen sensor, over time in seconds.
    /// </summary>
    public class ModalPlotDlgOld : Form
    {
        #region Vars

        private ModalPlot _modalPlot = new ModalPlot();
        private ComboBox cbSensor;
        private PlotView plotView;

        #endregion

        public ModalPlotDlgOld()
        {
            cbSensor = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            plotView = new PlotView { Dock = DockStyle.Fill };
            Controls.Add(plotView);
            Controls.Add(cbSensor);
            ClientSize = new System.Drawing.Size(800, 500);
            Text = "Modal Plot";
            cbSensor.SelectedIndexChanged += (s, e) => { _modalPlot.SensorIndex = cbSensor.SelectedIndex; DrawPlot(); };
        }

        public ModalPlot ModalPlot { get { return _modalPlot; } }

        /// <summary>
        /// One entry per sensor of the current record, with the plot's sensor selected.
        /// </summary>
        public void UpdateCombos()
        {
            if (_modalPlot.RecordIndex < 0 || _modalPlot.RecordIndex >= _modalPlot.Records.Count)
                return;
            int sensor = _modalPlot.SensorIndex;
            cbSensor.Items.Clear();
            for (int i = 0; i < _modalPlot.Records[_modalPlot.RecordIndex].sensorList.Count; i++)
                cbSensor.Items.Add("ROI " + (i + 1));
            if (sensor < cbSensor.Items.Count)
                cbSensor.SelectedIndex = sensor;
        }

        public void DrawPlot()
        {
            if (_modalPlot.RecordIndex < 0 || _modalPlot.RecordIndex >= _modalPlot.Records.Count)
                return;
            OldModalRecord record = _modalPlot.Records[_modalPlot.RecordIndex];
            PlotModel model = new PlotModel();
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "secs" });
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Left });
            AddSeries(model, record.stimulus, _modalPlot.SampleRate, "Stimulus", OxyColors.Red);
            if (_modalPlot.SensorIndex < record.sensorList.Count)
            {
                ModalSensor sensor = record.sensorList[_modalPlot.SensorIndex];
                AddSeries(model, sensor.displacementX, _modalPlot.FrameRate, "X", OxyColors.Blue);
                AddSeries(model, sensor.displacementY, _modalPlot.FrameRate, "Y", OxyColors.Green);
            }
            plotView.Model = model;
            if (!Visible)
                Show();
        }

        private void AddSeries(PlotModel model, double[] data, double rate, string title, OxyColor color)
        {
            if (data == null)
                return;
            LineSeries series = new LineSeries { Title = title, Color = color, StrokeThickness = 1 };
            double dt = rate > 0 ? 1 / rate : 1;
            for (int i = 0; i < data.Length; i++)
                series.Points.Add(new DataPoint(i * dt, data[i]));
            model.Series.Add(series);
        }
    }
}
