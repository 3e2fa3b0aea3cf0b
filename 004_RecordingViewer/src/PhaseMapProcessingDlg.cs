/*
 * Shows a modal progress dialog while a background worker turns a recording into per-pixel
 * frequency spectra. Process sets up the worker, sets the progress total to pixels plus images,
 * starts the work and then blocks in ShowDialog until the completion handler sets DialogResult.
 * The worker reads all images in parallel, then gathers each pixel's samples across the images and
 * passes them to Execute, which runs the native forward FFT and keeps magnitude and phase. Both
 * stages share one progress counter, and the Cancel button sets a flag that every parallel
 * iteration checks. Callers collect the results afterwards through GetRawPhaseAngles.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using QUAVIREX.Common;

namespace RecordingViewer
{
    public class PhaseMapProcessingDlg : Form
    {
        private BackgroundWorker _processThread;
        private ImageAccess.ImageFileAccess _imageFileAccess;
        private ImageAccess.RecordingProperties _recProps;
        /// <summary>
        /// Indexed [pixel][bin]; Execute replaces each pixel's entry with new arrays half the image
        /// count long.
        /// </summary>
        private float[][] _specAmpArray;
        private float[][] _specPhaseArray;
        private int _pixCount;
        /// <summary>
        /// Highest percentage reported so far, so UpdateProgress reports only increases.
        /// </summary>
        private int _percentComplete;
        /// <summary>
        /// One unit per image read plus one per pixel transformed; for example 100x100 pixels with
        /// 50 images gives 10050.
        /// </summary>
        private int _totalNumOperations;
        private QUAVIREX.Calculations.PeakUtil _pkUtil;

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private ProgressBar progressBarPreparing;
        private Button buttonCancel;

        /// <summary>
        /// Prepares the native transform for a given sample count; ProcessImages calls it once
        /// before any MKLExecuteFFT_Forward call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Calculations.dll", EntryPoint = "MKLCreateDescriptor", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern Int32 MKLCreateDescriptor(Int32 count);

        /// <summary>
        /// Transforms the input buffer into the output buffer, both of the length given to
        /// MKLCreateDescriptor.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Calculations.dll", EntryPoint = "MKLExecuteFFT_Forward", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static unsafe extern Int32 MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

        public PhaseMapProcessingDlg()
        {
            InitializeComponent();
            _pkUtil = new QUAVIREX.Calculations.PeakUtil(null);
        }

        public void Process(ImageAccess.ImageFileAccess imageFileAccess, ImageAccess.RecordingProperties recPropsIn)
        {
            // A new worker is built on each call, so handlers are attached to it only once.
            _processThread= new BackgroundWorker();
            _processThread.ProgressChanged += ProgressUpdate;
            _processThread.DoWork += ProcessImages;
            _processThread.RunWorkerCompleted += processImages_RunWorkerCompleted;
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;

            _imageFileAccess = imageFileAccess;
            _recProps = recPropsIn;
            _pixCount = (_recProps.Width * _recProps.Height);
            _totalNumOperations = _pixCount + (int)_recProps.TotalNumImages;

            this.progressBarPreparing.Value = 0;
            _percentComplete = 0;
            // The worker starts before ShowDialog, which blocks until the completion handler sets
            // DialogResult.
            _processThread.RunWorkerAsync();

            ShowDialog();
        }

        private void ProcessImages(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Indexed [image][pixel]; each read iteration fills only its own slot, so the writes
            // need no lock.
            ushort[][] inputValues = new ushort[_recProps.TotalNumImages][];
            _specAmpArray = new float[_pixCount][];
            _specPhaseArray = new float[_pixCount][];
            for (int pixIdx = 0; pixIdx < _pixCount; pixIdx++)
            {
                _specAmpArray[pixIdx] = new float[(int)_recProps.TotalNumImages];
                _specPhaseArray[pixIdx] = new float[(int)_recProps.TotalNumImages];
            }

            // Shared by both stages and incremented with Interlocked because Parallel.For bodies
            // run at the same time.
            int complete = 0;

            //*** STEP 1 - Reading the images
            _imageFileAccess.SetMutextTimeout(10000);
            Parallel.For(0, (int)_recProps.TotalNumImages, (int idx, ParallelLoopState loopState) => 
            {
                if (worker.CancellationPending)
                {
                    // Stop keeps new iterations from starting, but iterations already running
                    // finish.
                    loopState.Stop();
                    return;
                }
                DateTime timestamp;
                _imageFileAccess.ReadImage((uint)idx, _recProps, out timestamp, out ushort[] pixVal, false);
                inputValues[idx] = pixVal;
                
                Interlocked.Increment(ref complete);
                UpdateProgress(complete, worker);
            });

            // Restored before the cancellation check, so a cancelled run also restores the
            // timeout.
            _imageFileAccess.RestoreMutexTimeout();

            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            //*** STEP 2 - Computing frequency spectrum
            MKLCreateDescriptor((int)_recProps.TotalNumImages);

            Parallel.For(0, _pixCount, (int pixIdx, ParallelLoopState loopState) =>
            {
                if (worker.CancellationPending)
                {
                    loopState.Stop();
                    return;
                }
                // Gathers this pixel's value from each image, moving from image-major to
                // pixel-major order.
                ushort[] pixelInputValues = new ushort[(int)_recProps.TotalNumImages];
                for (int imgIdx = 0; imgIdx < _recProps.TotalNumImages; imgIdx++)
                {
                    pixelInputValues[imgIdx] = inputValues[imgIdx][pixIdx];
                }
                float[] floatArray = new float[pixelInputValues.Length];
                Array.Copy(pixelInputValues, floatArray, pixelInputValues.Length);

                // Each iteration writes a different index, so the out targets never collide.
                Execute(floatArray, enWindowType.Hanning, out _specAmpArray[pixIdx], out _specPhaseArray[pixIdx]);

                Interlocked.Increment(ref complete);
                UpdateProgress(complete, worker);
            });

            if (worker.CancellationPending)
                e.Cancel = true;
        }

        /// <summary>
        /// Takes a double so the division is not integer division; 5025 of 10050 gives 50.
        /// </summary>
        private void UpdateProgress(double numComplete, BackgroundWorker worker)
        {
            int progress = (int)(numComplete / _totalNumOperations * 100);
            if (progress > _percentComplete)
            {
                _percentComplete = progress;
                // Progress is not reported above 100.
                if (_percentComplete > 100)
                    return;
                worker.ReportProgress(_percentComplete);
            }
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this event on the thread that called RunWorkerAsync, so the
            // control can be updated directly.
            this.progressBarPreparing.Value = e.ProgressPercentage;
        }

        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error or cancellation the result is Cancel, so the caller can tell that the
            // spectra are not complete.
            if (e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in FilterRecording.processImages_RunWorkerCompleted");
                return;
            }
            else if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
            this.Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // This only sets CancellationPending, which both parallel loops check.
            _processThread.CancelAsync();
        }

        /// <summary>
        /// Places the samples in the real parts with zero imaginary parts, runs the forward FFT and
        /// keeps the first half of the bins; 64 samples give 32 magnitude and phase values.
        /// </summary>
        public unsafe void Execute(float[] original, enWindowType  windowType, out float[] mag, out float[] phase)
        {
            MKL_Complex8[] do_input = new MKL_Complex8[original.Length];
            for (int i = 0; i < original.Length; i++)
            {
                do_input[i].real = original[i];   // do not need imaginary (0)
            }
            MKL_Complex8[] do_output = new MKL_Complex8[original.Length];
            fixed (MKL_Complex8* pInput = do_input)
            {
                fixed (MKL_Complex8* pOutput = do_output)
                {
                    MKLExecuteFFT_Forward(pInput, pOutput);
                }
            }

            float scaleFactor = 1;
            mag = new float[original.Length / 2];
            phase = new float[original.Length / 2];
            for (int i = 0; i < mag.Length; i++)
            {
                // Doubling gives a single-sided amplitude, and a scaleFactor of 1 leaves the value
                // unchanged.
                mag[i] = (float)Math.Sqrt(do_output[i].real * do_output[i].real + do_output[i].imag * do_output[i].imag) * 2 * scaleFactor;
                // Atan2 returns radians in -pi..pi, which are converted to -180..180 degrees.
                phase[i] = (float)(Math.Atan2(do_output[i].imag, do_output[i].real) * 180 / Math.PI);
            }
        }

        /// <summary>
        /// Hands out the arrays themselves, not copies; they are null until ProcessImages has run.
        /// </summary>
        public void GetRawPhaseAngles(out float[][] specAmpArray, out float[][] specPhaseArray)
        {
            specAmpArray = _specAmpArray;
            specPhaseArray = _specPhaseArray;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a label, the progress bar and a Cancel button wired to
        /// buttonCancel_Click.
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
            this.label1.Location = new System.Drawing.Point(89, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Processing Filter Request...";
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
            // PhaseMapProcessingDlg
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
            this.Name = "ProcessFilterRequest";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Processing Filter Request";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
