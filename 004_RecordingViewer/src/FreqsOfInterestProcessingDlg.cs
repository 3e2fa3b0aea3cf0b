/*
 * Shows a modal progress dialog while a background worker reads every frame of a recording, runs
 * an FFT over each pixel's values through time, and sums the spectra across all pixels. Process
 * stores the inputs, starts the worker and then blocks in ShowDialog. ProcessImages does the work
 * off the UI thread and feeds the progress bar through UpdateProgress and ProgressUpdate. The
 * completion handler sets DialogResult, which ends the modal loop. The Cancel button only requests
 * cancellation, which the per-pixel loop checks. After an OK result, GetSummedOutputArray returns
 * the per-bin totals.
 */
using ImageAccess;
using QUAVIREX.Common;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using QUAVIREX.Calculations.Filtering;
using LorraRex;

namespace RecordingViewer
{
    /// <summary>
    /// Summary description for FreqsOfInterestProcessingDlg.
    /// </summary>
    public class FreqsOfInterestProcessingDlg : System.Windows.Forms.Form
    {
        private QUAVIREX_log _logger;
        private BackgroundWorker _processThread;
        private ImageFileAccess _imageFileAccess;
        private RecordingProperties _recProps;
        /// <summary>
        /// Raw samples indexed [frame][pixel], filled by the parallel read.
        /// </summary>
        private ushort[][] _inputValues;
        /// <summary>
        /// FFT result per pixel, indexed [pixel][bin].
        /// </summary>
        private float[][] _outputValues;
        /// <summary>
        /// Per-bin total over all pixels, length _numFrames / 2.
        /// </summary>
        private double[] _sumOutput;


        private uint _numFrames;
        private int _pixCount;

        /// <summary>
        /// Highest percentage reported so far, so the bar only moves forward; Process resets it for
        /// each run.
        /// </summary>
        private int _percentComplete;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBarPreparing;
        private System.Windows.Forms.Button buttonCancel;



        public FreqsOfInterestProcessingDlg(QUAVIREX_log logger)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            _logger = logger;

            // The worker is built once and reused by every Process call; BackgroundWorker throws
            // if RunWorkerAsync is called while it is still busy.
            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(ProcessImages);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processImages_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        public void Process(ImageFileAccess imageFileAccess, RecordingProperties recProps)
        {
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _numFrames = _recProps.TotalNumImages;
            _pixCount = _recProps.Width * _recProps.Height;
            this.progressBarPreparing.Value = 0;
            _percentComplete = 0;
            // The worker is started before ShowDialog because ShowDialog blocks the caller until
            // the completion handler sets DialogResult.
            _processThread.RunWorkerAsync();
            ShowDialog();
        }

        // Called by process method.
        private void ProcessImages(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            _inputValues = new ushort[_recProps.TotalNumImages][];
            _outputValues = new float[_pixCount][];

            // The timeout is raised only around the parallel reads, where many threads contend for
            // the file, and restored after.
            _imageFileAccess.SetMutextTimeout(10000);

            // Each frame is stored at its own index, so frame order holds regardless of which
            // thread reads it.
            Parallel.For(0, _recProps.TotalNumImages, (long idx, ParallelLoopState loopState) =>
            {
                DateTime dt;
                ushort[] values;
                _imageFileAccess.ReadImage((uint)idx, _recProps, out dt, out values, false);
                _inputValues[idx] = values;
            });

            _imageFileAccess.RestoreMutexTimeout();

            int complete = 0;
            int numImages = (int)_recProps.TotalNumImages;

            // One FFT object sized to the frame count is shared by every pixel iteration and
            // cleaned up after the loop.
            MKL_FFT mkl = new MKL_FFT(_logger, numImages);
            
            Parallel.For(0, _pixCount, delegate(int pixIdx, ParallelLoopState loopState)
            {
                // Checked at the start of each pixel; Stop prevents new iterations, while
                // iterations already running still finish.
                if (worker.CancellationPending)
                {
                    loopState.Stop();
                    return;
                }

                // Gathers one pixel's time series; with 100 frames, pixel 5 yields 100 samples
                // taken from _inputValues[0..99][5].
                float[] inData = new float[numImages];
                for (int imageIdx = 0; imageIdx < numImages; ++imageIdx)
                {
                    inData[imageIdx] = (float)_inputValues[imageIdx][pixIdx];
                }

                _outputValues[pixIdx] = mkl.Execute(inData, enWindowType.Rectangular30DB);

                // Interlocked because many threads count at once; the count each thread passes on
                // can arrive out of order.
                Interlocked.Increment(ref complete);
                UpdateProgress(complete, worker);
            });

            mkl.Cleanup();

            // A cancelled run returns before summing and sets e.Cancel, so the completion handler
            // sees Cancelled.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // summarize
            _sumOutput = new double[_numFrames / 2];
            // Adds the first half of each pixel's spectrum; with 100 frames, bins 0 to 49 each get
            // the total over all pixels.
            for (int frameIdx = 0; frameIdx < _sumOutput.Length; ++frameIdx)
            {
                for (int pixIdx = 0; pixIdx < _pixCount; ++pixIdx)
                {
                    _sumOutput[frameIdx] += _outputValues[pixIdx][frameIdx];
                }
            }

        }

        // Called by processImages methods.
        private void UpdateProgress(double numComplete, BackgroundWorker worker)
        {
            // For example, 3 of 200 pixels done gives 1.5, truncated to 1 percent; only an
            // increase is reported.
            int percentComplete = (int)((double)numComplete / (double)_pixCount * 100);

            if (percentComplete > _percentComplete)
            {
                _percentComplete = percentComplete;

                if (_percentComplete <= 100)
                {
                    // Safe to report without checking WorkerReporportsProgess
                    worker.ReportProgress(_percentComplete);
                }
            }
        }

        // Called by the background worker's ProgressChanged event.
        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            // Raised on the thread that started the worker, so the control can be set directly.
            this.progressBarPreparing.Value = e.ProgressPercentage;
        }

        // Called by RunWorkerCompletedEventHandler when background thread completes.
        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Errors are shown and mapped to Cancel; setting DialogResult still closes the modal
            // dialog even though Hide is skipped.
            if (e.Error != null)
            {
                this.DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in FilterRecording.processImages_RunWorkerCompleted");
                return;
            }
            else
            {
                if (e.Cancelled)
                {
                    this.DialogResult = DialogResult.Cancel;
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                }
            }

            Hide();
        }


        public double[] GetSummedOutputArray()
        {
            return _sumOutput;
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Only a request: the worker notices it at the next pixel check.
            _processThread.CancelAsync();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBarPreparing = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(77, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(161, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Finding Frequencies of Interest...";
            // 
            // progressBarPreparing
            // 
            this.progressBarPreparing.Location = new System.Drawing.Point(67, 65);
            this.progressBarPreparing.Name = "progressBarPreparing";
            this.progressBarPreparing.Size = new System.Drawing.Size(181, 23);
            this.progressBarPreparing.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(120, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FreqsOfInterestProcessingDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(314, 145);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBarPreparing);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FreqsOfInterestProcessingDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Finding Frequencies of Interest";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
