/*
 * Shows a dialog for choosing a force or exponential window, setting its percentage and a
 * pretrigger percentage, and previewing either the window alone or the window multiplied into
 * recorded data. The constructor copies the percentages from the shared ModalDataContainer into
 * fields and spinners. Each value change rebuilds the selected window on the container through
 * ModalMath and redraws. Every redraw builds a new plot model: UnloadPlot replaces the model,
 * AddWavePlot adds series, and LoadPlot adds axes and hands the model to the view. Window arrays
 * are written to the container at once, but the percentages are written back only when Update is
 * clicked.
 */
namespace RecordingViewer.ModalRevised
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using OxyPlot.WindowsForms;

    public class ModalWindowDlg : Form
    {
        int _seriesCount = 0;
        int _recordIndex = 0;
        int _sensorIndex = 0;
        bool _showSignal = false;
        double _pretrigPercent;
        double _expWinPercent;
        double _forceWinPercent;
        private IContainer components = null;
        private NumericUpDown numExpWindowPercent;
        private Label label1;
        private PlotView plotView1;
        private Button btnOk;
        private CheckBox cbShowSignal;
        private NumericUpDown numPretrigPercent;
        private Label label3;
        private ComboBox cbWindowType;
        private Label label2;
        private NumericUpDown numForceWinPercent;
        ModalAcqWindowChangedDelegate _mawcd;
        ModalDataContainer _mdc;
        PlotModel _model = new PlotModel();
        OxyColor[] plotColors = new OxyColor[] { OxyColors.Red, OxyColors.Blue, OxyColors.Purple };
        /// <summary>
        /// Starts as Force (0), which matches combo index 0 before the user changes the selection.
        /// </summary>
        eWindowType _eWindowType;

        private enum eWindowType
        {
            Force = 0,
            Exponential = 1
        }
        public ModalWindowDlg(ModalAcqWindowChangedDelegate mawcd, ModalDataContainer mdc, int recordIdx, int sensorIdx)
        {
            InitializeComponent();

            _mdc = mdc;
            _mawcd = mawcd;
            _recordIndex = recordIdx;
            _sensorIndex = sensorIdx;
            // Handlers are attached before the spinner values are set, so a value that differs
            // from the control's current value rebuilds that window and draws the plot during
            // construction.
            numExpWindowPercent.ValueChanged += NumExpWindowPercent_ValueChanged;
            numForceWinPercent.ValueChanged += NumForceWinPercent_ValueChanged;
            numPretrigPercent.ValueChanged += NumPretrigSamples_ValueChanged;
            cbShowSignal.CheckedChanged += CbShowSignal_CheckedChanged;

            _expWinPercent = _mdc.ExpPercent;
            _forceWinPercent = _mdc.ForcePercent;
            _pretrigPercent = _mdc.PretriggerPercent;

            numExpWindowPercent.Value = (decimal)_expWinPercent;
            numForceWinPercent.Value = (decimal)_forceWinPercent;
            numPretrigPercent.Value = (decimal)_pretrigPercent;

            cbWindowType.DataSource = Enum.GetNames(typeof(eWindowType));
            // Subscribing after the names are bound keeps binding from running the handler; the
            // enum's values 0 and 1 match the order Enum.GetNames lists them, so SelectedIndex
            // casts straight to eWindowType.
            cbWindowType.SelectedIndexChanged += CbWindowType_SelectedIndexChanged;

            // The stored pretrigger percentage becomes the upper limit, so the spinner can only
            // lower the offset, never raise it.
            numPretrigPercent.Maximum = (decimal)mdc.PretriggerPercent;

            _seriesCount = 0;
        }

        private void NumForceWinPercent_ValueChanged(object? sender, EventArgs e)
        {
            _forceWinPercent = (double)numForceWinPercent.Value;
            UpdateWindows();
            DrawPlot();
        }

        private void CbWindowType_SelectedIndexChanged(object? sender, EventArgs e)
        {
            _eWindowType = (eWindowType)cbWindowType.SelectedIndex;
            if (_eWindowType == eWindowType.Force)
            {
                numForceWinPercent.Visible = true;
                numExpWindowPercent.Visible = false;
            }
            else
            {
                numForceWinPercent.Visible = false;
                numExpWindowPercent.Visible = true;
            }
            // Switching type does not rebuild any window; the plot shows whatever array the
            // container already holds for that type.
            DrawPlot();
        }

        /// <summary>
        /// Rebuilds only the window of the selected type from _mdc.Samples; the other window array
        /// on the container is left unchanged.
        /// </summary>
        private void UpdateWindows()
        {
            if (_eWindowType == eWindowType.Force)
            {
                _mdc.ForceWindow = ModalMath.MakeForceWindow(_mdc.Samples, _forceWinPercent);
            }
            else
            {
                _mdc.ExponentialWindow = ModalMath.MakeExponentialWindow(_mdc.Samples, _expWinPercent);
            }
        }

        private void NumPretrigSamples_ValueChanged(object? sender, EventArgs e)
        {
            // Only moves where DrawPlot starts copying the signal; no window is rebuilt.
            _pretrigPercent = (double) numPretrigPercent.Value;
            DrawPlot();
        }

        private void CbShowSignal_CheckedChanged(object? sender, EventArgs e)
        {
            _showSignal = cbShowSignal.Checked;
            DrawPlot();
        }

        private void PlotSeries(
        double[] dataX,
        double[] dataY,
        PlotModel model,
        string title,
        OxyColor color,
        MarkerType marker = MarkerType.None,
        int markerSize = 3)
        {
            var series = new LineSeries
            {
                Title = title,
                Color = color,
                StrokeThickness = 1.0,
                MarkerType = marker,
                MarkerSize = markerSize,
                MarkerStroke = color
            };

            int count;
            // Plots only as many points as the shorter array holds, e.g. 100 times and 80 values
            // give 80 points.
            if (dataX.Length != dataY.Length)
                count = dataX.Length > dataY.Length ? dataY.Length : dataX.Length;
            else
                count = dataX.Length;

            for (int i = 0; i < count; i++)
            {
                series.Points.Add(new DataPoint(dataX[i], dataY[i]));
            }

            // Add the series to the plot model
            model.Series.Add(series);
        }

        public void AddWavePlot(
                double[] data,
                string plotname,
                double? sampleRate)
        {
            double[] timeData = new double[data.Length];
            double timeMultiplier = 1;
            // With a sample rate the x values are seconds, e.g. 1000 Hz puts sample 250 at 0.25;
            // with null they stay sample indices.
            if (sampleRate != null)
            {
                double numTime = 1;
                timeMultiplier = (double)(numTime / sampleRate);
            }
            for (int x = 0; x < data.Length; x++)
            {
                timeData[x] = x * timeMultiplier; // 1/sample_rate;
            }

            PlotSeries(
                timeData,
                data,
                _model,
                plotname,
                plotColors[_seriesCount % plotColors.Length]);
            _seriesCount++;

        }

        /// <summary>
        /// Multiply 
        /// </summary>
        private double[] CombinePlots(double[] a, double[] b)
        {
            // The result has a's length, so b must hold at least as many values.
            double[] output = new double[a.Length];
            for (int x = 0; x < a.Length; x++)
            {
                output[x] = a[x] * b[x];
            }

            return output;
        }

        /// <summary>
        /// Adds a plot to the model
        /// </summary>
        private void DrawPlot()
        {
            ModalRecord record = _mdc.ModalRecordList[_recordIndex];

            UnloadPlot();
            // For example, 10 percent of 2000 samples gives 200, so 2000 values are copied
            // starting at index 200 and the source must hold at least 2200.
            int samplesBeforeTrigger = (int)((_pretrigPercent / 100.0) * _mdc.Samples);
            if (_showSignal)
            {
                // Mark as original data
                double[] original = new double[_mdc.Samples];
                double[] windowed = new double[_mdc.Samples];
                // The force window multiplies the DAQ stimulus, while the exponential window
                // multiplies the X channel of the sensor chosen by _sensorIndex.
                if (_eWindowType == eWindowType.Force)
                {
                    Array.Copy(record.DaqStream.Stimulus, samplesBeforeTrigger, original, 0, _mdc.Samples);
                    // The array allocated above is replaced by the product CombinePlots returns.
                    windowed = CombinePlots(_mdc.ForceWindow, original);
                }
                else
                {
                    Array.Copy(record.OpticalTriaxList[_sensorIndex].X, samplesBeforeTrigger, original, 0, _mdc.Samples);
                    windowed = CombinePlots(_mdc.ExponentialWindow, original);
                }

                AddWavePlot(original, "Original", _mdc.SampleRate);
                AddWavePlot(windowed, "Windowed", _mdc.SampleRate);
            }
            else
            {
                if (_eWindowType == eWindowType.Force)
                {
                    AddWavePlot(_mdc.ForceWindow, "Force Window", _mdc.SampleRate);
                }
                else
                {
                    AddWavePlot(_mdc.ExponentialWindow, "Exponential", _mdc.SampleRate);
                }
            }
            LoadPlot();
        }

        /// <summary>
        /// Axes are added on every call, which does not pile up because UnloadPlot has just made a
        /// fresh model; assigning the model to the view makes it render.
        /// </summary>
        public void LoadPlot()
        {
            // Create axes if you haven't already
            var yAxis = new LinearAxis();
            var xAxis = new LinearAxis()
            {
                Position = AxisPosition.Bottom
            };
            // Reuse your existing plot model
            yAxis.Title = "Scale";
            xAxis.Title = "secs";
            _model.Axes.Add(yAxis);
            _model.Axes.Add(xAxis);

            // Assign the model to the view
            plotView1.Model = _model;
        }

        /// <summary>
        /// Replaces the whole model rather than clearing series, so its axes are discarded as well
        /// and must be re-added by LoadPlot.
        /// </summary>
        public void UnloadPlot()
        {
            _seriesCount = 0;
            if (_model != null)
            {
                _model = null;
                _model = new PlotModel();
            }
        }

        private void NumExpWindowPercent_ValueChanged(object? sender, EventArgs e)
        {
            _expWinPercent = (double) numExpWindowPercent.Value;
            UpdateWindows();
            DrawPlot();
        }

        /// <summary>
        /// Writes the edited percentages back and passes the container to the caller's delegate;
        /// the form is not closed here.
        /// </summary>
        private void btnOk_Click(object? sender, EventArgs e)
        {
            _mdc.ExpPercent = _expWinPercent;
            _mdc.ForcePercent = _forceWinPercent;
            _mdc.PretriggerPercent = _pretrigPercent;
            _mawcd(_mdc);
        }

        /// <summary>
        /// Standard form disposal; components holds designer-created resources and may be null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both percentage spinners sit at the same location; the window type handler shows one and
        /// hides the other. The force spinner has a minimum and starting value of 1, while the
        /// exponential spinner keeps the default range 0 to 100.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.numExpWindowPercent = new NumericUpDown();
            this.plotView1 = new PlotView();
            this.btnOk = new Button();
            this.cbShowSignal = new CheckBox();
            this.numPretrigPercent = new NumericUpDown();
            this.label3 = new Label();
            this.cbWindowType = new ComboBox();
            this.label2 = new Label();
            this.numForceWinPercent = new NumericUpDown();
            ((ISupportInitialize)(this.numExpWindowPercent)).BeginInit();
            ((ISupportInitialize)(this.numPretrigPercent)).BeginInit();
            ((ISupportInitialize)(this.numForceWinPercent)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(207, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(57, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Window %";
            // 
            // numExpWindowPercent
            // 
            this.numExpWindowPercent.Location = new Point(270, 10);
            this.numExpWindowPercent.Name = "numExpWindowPercent";
            this.numExpWindowPercent.Size = new Size(47, 20);
            this.numExpWindowPercent.TabIndex = 2;
            this.numExpWindowPercent.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // plotView1
            // 
            this.plotView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.plotView1.Location = new Point(10, 36);
            this.plotView1.Name = "plotView1";
            this.plotView1.PanCursor = Cursors.Hand;
            this.plotView1.Size = new Size(573, 352);
            this.plotView1.TabIndex = 4;
            this.plotView1.Text = "plotView1";
            this.plotView1.ZoomHorizontalCursor = Cursors.SizeWE;
            this.plotView1.ZoomRectangleCursor = Cursors.SizeNWSE;
            this.plotView1.ZoomVerticalCursor = Cursors.SizeNS;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new Point(424, 394);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(161, 40);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "Update";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // cbShowSignal
            // 
            this.cbShowSignal.AutoSize = true;
            this.cbShowSignal.Location = new Point(344, 12);
            this.cbShowSignal.Name = "cbShowSignal";
            this.cbShowSignal.Size = new Size(96, 17);
            this.cbShowSignal.TabIndex = 6;
            this.cbShowSignal.Text = "Apply to Signal";
            this.cbShowSignal.UseVisualStyleBackColor = true;
            // 
            // numPretrigPercent
            // 
            this.numPretrigPercent.Location = new Point(512, 10);
            this.numPretrigPercent.Name = "numPretrigPercent";
            this.numPretrigPercent.Size = new Size(73, 20);
            this.numPretrigPercent.TabIndex = 8;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(443, 12);
            this.label3.Name = "label3";
            this.label3.Size = new Size(63, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Pretrigger %";
            // 
            // cbWindowType
            // 
            this.cbWindowType.FormattingEnabled = true;
            this.cbWindowType.Location = new Point(99, 9);
            this.cbWindowType.Name = "cbWindowType";
            this.cbWindowType.Size = new Size(95, 21);
            this.cbWindowType.TabIndex = 10;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(5, 12);
            this.label2.Name = "label2";
            this.label2.Size = new Size(73, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Window Type";
            // 
            // numForceWinPercent
            // 
            this.numForceWinPercent.Location = new Point(270, 10);
            this.numForceWinPercent.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numForceWinPercent.Name = "numForceWinPercent";
            this.numForceWinPercent.Size = new Size(47, 20);
            this.numForceWinPercent.TabIndex = 12;
            this.numForceWinPercent.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numForceWinPercent.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // ModalWindowDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(593, 442);
            this.Controls.Add(this.numForceWinPercent);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbWindowType);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.numPretrigPercent);
            this.Controls.Add(this.cbShowSignal);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.numExpWindowPercent);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.plotView1);
            this.MinimumSize = new Size(609, 481);
            this.Name = "ModalWindowDlg";
            this.ShowIcon = false;
            ((ISupportInitialize)(this.numExpWindowPercent)).EndInit();
            ((ISupportInitialize)(this.numPretrigPercent)).EndInit();
            ((ISupportInitialize)(this.numForceWinPercent)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
