/*
 * A modal progress dialog that rotates every frame of a recording inside its image file and then
 * updates the file's header. PerformRotate stores the recording and the file access, starts a
 * BackgroundWorker and blocks in ShowDialog. The worker rotates frames in parallel and reports
 * rising percentages to the progress bar. It then swaps width and height for quarter turns and
 * records the applied orientation. The completion handler sets DialogResult and hides the form,
 * which ends ShowDialog and decides what PerformRotate returns.
 */
using ImageAccess;
using LorraRex;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX.Common;
using System.Threading;
using System.Threading.Tasks;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// This class will process the rotation of the video frames and
    /// write the results to the RPF file directly
    /// </summary>
    public class RotateRecordingInPlace : Form
    {
        public RotateRecordingInPlace(LorraRex.QUAVIREX_log logger)
        {
            InitializeComponent();
            _logger = logger;

            // ProgressChanged and RunWorkerCompleted are raised on the UI thread that calls
            // RunWorkerAsync, so their handlers can touch controls; DoWork runs on a pool thread.
            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(ProcessFrames);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.processFrames_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }
        //member data
        LorraRex.QUAVIREX_log _logger;
        private BackgroundWorker _processThread;
        private ImageFileAccess _imageFileAccess;
        private RecordingProperties _recProps;
        private int _currentPercentComplete;
        private System.ComponentModel.IContainer components;
        private Label label1;
        private ProgressBar progressBarProcessing;
        private Label label2;
        protected Label labelCurrentRecording;

        /// <summary>
        /// true if worked as expected
        /// </summary>
        /// <returns></returns>
        public bool PerformRotate(RecordingProperties recProps, ImageFileAccess imageFileAccess, 
            string fileInfo = "")
        {
            _recProps = recProps;
            _imageFileAccess = imageFileAccess;
            // Progress state is reset on each call because UpdateProgress only reports percentages
            // above the last one.
            _currentPercentComplete = 0;
            progressBarProcessing.Value = 0;
            labelCurrentRecording.Text = fileInfo;

            // The worker starts before ShowDialog. Its completion event is posted to the UI thread
            // and handled by the dialog's message loop, which sets the result while the dialog is
            // up.
            _processThread.RunWorkerAsync();


            // Any result other than OK, including Abort from the error path, returns false after
            // this notice.
            if (DialogResult.OK == ShowDialog())
                return true;
            MessageBox.Show("Rotate operation cancelled.  Your recording is likely corrupt.", "Rotate Cancelled",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        private void ProcessFrames(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int loopTo = (int)_recProps.TotalNumImages;
            int width = _recProps.Width;
            int height = _recProps.Height;

            int processed = 0;

            //this operation will take a while.  We need to keep
            //the mutex open, but really can't block the UI thread
            //from reading frames for its own purposes.

            _imageFileAccess.SetMutextTimeout(10000);
            // Up to eight frames are rotated at once and in no set order, so RotateImage must
            // allow concurrent calls on different frame indices.
            ParallelOptions parallelOptions = new ParallelOptions();
            parallelOptions.MaxDegreeOfParallelism = 8;

            Parallel.For(0, loopTo, parallelOptions, (int idx, ParallelLoopState loopState) =>
            {
                _imageFileAccess.RotateImage((uint)idx, _recProps);
                // Interlocked.Increment gives each finished frame a distinct count from 1 to the
                // total, and UpdateProgress turns that count into a percentage.
                int current = Interlocked.Increment(ref processed);
                this.UpdateProgress(current, worker);
            });
            // Restores the mutex timeout that was set before the loop, once every frame has been
            // processed.
            _imageFileAccess.RestoreMutexTimeout();

            //Now we need to update the orientation properties.
            if ((_recProps.FrameOrientationRequested == enFrameOrientation.Rotate90) ||
                (_recProps.FrameOrientationRequested == enFrameOrientation.Rotate270))
            {
                // A quarter turn swaps the frame dimensions, e.g. a 640 by 480 recording becomes
                // 480 by 640; other orientations keep them.
                ushort h = _recProps.Height;
                ushort w = _recProps.Width;
                _recProps.Width = h;
                _recProps.Height = w;
            }
            // The requested orientation is marked as applied before the header is written, so the
            // file records the rotation just done.
            _recProps.FrameOrientationApplied = _recProps.FrameOrientationRequested;

            _imageFileAccess.UpdateHeaderProperties(_recProps, false);
        }

        private void UpdateProgress(int processed, BackgroundWorker worker)
        {
            // For example, 37 of 200 frames gives (int)18.5 = 18 percent. Because only increases
            // are reported, there are at most 100 reports, however many frames there are.
            int progress = (int)(((double)processed / _recProps.TotalNumImages) * 100.0);
            if (progress > _currentPercentComplete)
            {
                _currentPercentComplete = progress;
                // Keeps the value inside the progress bar's default range of 0 to 100.
                if (_currentPercentComplete <= 100)
                {
                    worker.ReportProgress(_currentPercentComplete);
                }
            }
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarProcessing.Value = e.ProgressPercentage;
        }

        private void processFrames_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // First, handle the case where an exception was thrown.
            if (e.Error != null)
            {
                // On error the message box is shown first and the result then becomes Abort, which
                // PerformRotate treats like any non-OK result.
                DialogResult = DialogResult.Cancel;
                DialogResult dr = MessageBox.Show(e.Error.Message, "Error in RotateRecording.processFrames_RunWorkerCompleted");
                DialogResult = DialogResult.Abort;
            }
            //assume cancelled
            else if (e.Cancelled == true)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                // Finally, handle the case where the operation succeeded.
                DialogResult = DialogResult.OK;
            }
            //cancel or ok, but hide the form as it won't close naturally
            Hide();
        }

        public void SetCurrentRecordingText(string txt)
        {
            this.labelCurrentRecording.Text = txt;
        }

        private void RotateRecordingInPlace_Load(object sender, EventArgs e)
        {
            // Sleep is blocked while the dialog is loaded and allowed again when the form closes,
            // so system sleep does not interrupt the long rotation.
            NativeMethods.PreventSleep();
        }

        private void RotateRecordingInPlace_FormClosing(object sender, FormClosingEventArgs e)
        {
            NativeMethods.AllowSleep();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBarProcessing = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.labelCurrentRecording = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(9, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(317, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Rotating the images in recording:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBarProcessing
            // 
            this.progressBarProcessing.Location = new System.Drawing.Point(77, 97);
            this.progressBarProcessing.Name = "progressBarProcessing";
            this.progressBarProcessing.Size = new System.Drawing.Size(181, 23);
            this.progressBarProcessing.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(9, 66);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(317, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = "This operation cannot be cancelled.";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelCurrentRecording
            // 
            this.labelCurrentRecording.Location = new System.Drawing.Point(9, 35);
            this.labelCurrentRecording.Name = "labelCurrentRecording";
            this.labelCurrentRecording.Size = new System.Drawing.Size(317, 16);
            this.labelCurrentRecording.TabIndex = 4;
            this.labelCurrentRecording.Text = "?";
            this.labelCurrentRecording.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RotateRecordingInPlace
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(335, 138);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBarProcessing);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelCurrentRecording);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RotateRecordingInPlace";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rotate Recording";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RotateRecordingInPlace_FormClosing);
            this.Load += new System.EventHandler(this.RotateRecordingInPlace_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
