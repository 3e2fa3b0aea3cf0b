/*
 * Copies the inclusive frame range from start to end out of an already open recording into a new
 * recording file, with a modal progress dialog over the work. PerformTrim builds the output
 * properties, rebasing the pre-trigger count and the amplify and export spans onto the trimmed
 * frame numbers through NormalizeSpan, creates the output file, starts a BackgroundWorker and then
 * blocks in ShowDialog. ProcessFrames runs on the worker, reading each mono frame or stereo pair
 * and appending it, and reports whole-percent progress. The completion handler turns error,
 * cancel, abort or success into a DialogResult, which ends ShowDialog, and PerformTrim deletes the
 * output on anything but OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;
using ImageAccess;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    public class TrimRecordingProcessing : Form
    {
        QUAVIREX_log _logger;
        BackgroundWorker _processThread;

        /// <summary>
        /// Supplied by the caller already open for reading; this class only reads from it and never
        /// closes it.
        /// </summary>
        ImageFileAccess _imageFileAccess_In;
        ImageFileAccess _imageFileAccess_Out;
        /// <summary>
        /// Inclusive source frame bounds, so a range from 10 to 19 copies 10 frames.
        /// </summary>
        int _start;
        int _end;
        string _newFilename;
        ImageAccess.RecordingProperties _recProps;
        /// <summary>
        /// Set only by AbortTrimRecording, so the completion handler can report Abort instead of
        /// Cancel.
        /// </summary>
        bool _externalAbort;

        int _totalOperations;
        /// <summary>
        /// Highest percentage already reported, so repeats and drops are never sent to the progress
        /// bar.
        /// </summary>
        int _currentPercentComplete;

        private IContainer components;
        private Label label1;
        private ProgressBar progressBarTrim;
        private Button buttonCancel;

        public TrimRecordingProcessing(QUAVIREX_log logger)
        {
            InitializeComponent();

            _logger = logger;

            // A single worker is created here and reused by every PerformTrim call on this form.
            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(ProcessFrames);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processFrames_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        // live to recording
        // recoding to recording
        public enResult PerformTrim(ImageAccess.RecordingProperties recProps, ImageAccess.ImageFileAccess imageFileAccess_In, 
                                    string newFilename, int start, int end, out string anSettingsXml)
        {
            // Stays null unless the trim finishes with OK.
            anSettingsXml = null;
            _recProps = recProps;

            //this file already open for reading
            _imageFileAccess_In = imageFileAccess_In;

            _newFilename = newFilename;

            _start = start;
            _end = end;
            _totalOperations = _end - _start + 1;
            _currentPercentComplete = 0;

            progressBarTrim.Value = 0;
            _externalAbort = false;

            _imageFileAccess_Out = new ImageAccess.ImageFileAccess();

            // The output starts as a copy of the input properties; it is always written as non-cap
            // format and linked back to the source through ParentRecordingID.
            ImageAccess.RecordingProperties recPropsOut = new ImageAccess.RecordingProperties(_recProps, null);
            recPropsOut.IsCapFormat = false;
            recPropsOut.ParentRecordingID = _recProps.RecordingId;

            // adjust trigger positions by offset (start)
            if ((_recProps.PreTriggerImages - start) < 0)
            {
                // The trim starts after the last pre-trigger frame, so the output has no
                // pre-trigger frames.
                recPropsOut.PreTriggerImages = 0;
            }
            else
            {
                // Shifts the pre-trigger count by the trim start and caps it at the output length,
                // for example 100 pre-trigger frames, start 30 and 50 frames give 70, capped to
                // 50.
                recPropsOut.PreTriggerImages = _recProps.PreTriggerImages - (ushort)start;

                // we have no control where in the recording, and how many frames the trigger frame offset falls within. Logically there are 3 cases:
                // start AND end wholly within trigger range; start and end both after trigger frame; start and end both before trigger frame. 
                if (recPropsOut.PreTriggerImages > _totalOperations)
                {
                    recPropsOut.PreTriggerImages = (uint)_totalOperations;
                }
            }

            // normalize bounds of amp span.
            int ampStartFrame = _recProps.AmplifyStartFrame;
            int ampEndFrame = _recProps.AmplifyEndFrame;
            // Rebases the amplify span onto output frame numbers; a result of -1 for both ends
            // means the output has no such span.
            NormalizeSpan(start, (uint)_totalOperations, ref ampStartFrame, ref ampEndFrame);
            recPropsOut.AmplifyStartFrame = ampStartFrame;
            recPropsOut.AmplifyEndFrame = ampEndFrame;

            // normalize bounds of export span.
            int expStartFrame = _recProps.ExportStartFrame;
            int expEndFrame = _recProps.ExportEndFrame;
            NormalizeSpan(start, (uint)_totalOperations, ref expStartFrame, ref expEndFrame);
            recPropsOut.ExportStartFrame= expStartFrame;
            recPropsOut.ExportEndFrame = expEndFrame;

            if(_recProps.IsLongTerm)
            {
                // A long-term recording's duration is not carried over to the trimmed copy.
                recPropsOut.LongTermDuration = 0;
            }

            _imageFileAccess_Out.InitializeImageFile(_newFilename, recPropsOut, false); 

            // The worker has to start before ShowDialog, because ShowDialog does not return until
            // the completion handler sets the DialogResult.
            _processThread.RunWorkerAsync();

            DialogResult dr =  ShowDialog();

            if (dr == DialogResult.OK)
            {
                // such a hack.
                anSettingsXml = recPropsOut.AnalysisSettings.GetSettingsXML();
                return enResult.Success;
            }

            if (_imageFileAccess_Out != null)
            {
                // A cancelled, aborted or failed trim leaves a partial file, which is deleted
                // here.
                _imageFileAccess_Out.DeleteCurrentRecording(true); //no file, no cap file
            }

            if(dr == DialogResult.Abort)
            {
                return enResult.Abort;
            }

            // A worker error also ends here, because the completion handler sets Cancel for
            // errors.
            return enResult.Cancel;
        }

        // offset is the value to subtract from the start/end.
        // the start/end parameters here are absolute positions before trimming.
        // they are non-negative only if the corresponding span falls on the recording.
        private void NormalizeSpan(int offset, uint length, ref int start, ref int end)
        {
            // both -1. ther is no span at all.
            if (start < 0 && end < 0)
            {
                // A span with both ends negative stays as it is.
                return;
            }

            // A span wholly outside the kept window is removed, for example offset 10, length 10
            // and span 25 to 30, since 25 is at least 20.
            if ((start >= offset + length) || (end < offset))
            {
                start = -1;
                end = -1;
                return;
            }

            // A negative start with a usable end means the span is open at the front, so it begins
            // at the first output frame.
            if (start < 0)
            {
                // normalizing the _start may make it < 0. 
                start = 0;
            }
            else
            {
                start = start - offset;
                if (start < 0)
                {
                    start = 0;
                }
            }
        
            // A negative end means the span runs to the end of the recording, so it ends at the
            // last output frame.
            if (end < 0)
            {
                end = (int)length - 1;
            }
            else
            {
                end = end - offset;
                if (end < 0)
                {
                    end = 0;
                }

                if (end >= length)
                {
                    end = (int)length - 1;
                }
            }

            // A span that shrinks to one frame or less after clamping is dropped.
            if (end <= start)
            {
                start = -1;
                end = -1;
            }
            // A span that covers the whole output is dropped as well, for example offset 10,
            // length 10 and span 5 to 40 clamp to 0 and 9.
            if ((start == 0) && (end == (int)(length - 1)))
            {
                start = -1;
                end = -1;
            }

        }

        /// <summary>
        /// Runs on the worker thread, so it touches no controls; progress reaches the form only
        /// through ReportProgress.
        /// </summary>
        void ProcessFrames(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int opsCompleted = 0;

            byte[] tempImageData = null;
            byte[] rightEyeImageData = null;

            // The buffers are allocated once and reused for every frame, sized for packed cap data
            // or for one raw image per eye.
            if (_recProps.IsCapFormat)
            {
                tempImageData = new byte[_imageFileAccess_In.GetCapPackedSize()];
            }
            else
            {
                tempImageData = new byte[_imageFileAccess_In.BytesPerImage(_recProps)];

                if (_recProps.IsStereo)
                {
                    rightEyeImageData = new byte[_imageFileAccess_In.BytesPerImage(_recProps)];
                }
            }

            DateTime dt = default(DateTime);

            for (int i = _start; i <= _end; i++)
            {
                // Cancellation is checked before each frame, so a request takes effect after at
                // most one more frame; the output file is closed before returning.
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;

                    _imageFileAccess_Out.UpdateAndCloseImageFile((uint)(i - _start + 1));

                    return;
                }

                DateTime dt2 = DateTime.MinValue;

                if (_recProps.IsStereo == false)
                {
                    _imageFileAccess_In.ReadRawImageIntoExistingByteArray((uint)i, _recProps, out dt, tempImageData);
                }
                else
                {
                    _imageFileAccess_In.ReadRawImagePairIntoExistingByteArrays((uint)i, _recProps, out dt, out dt2, tempImageData, rightEyeImageData);
                }

                if (_recProps.IsStereo == false)
                {
                    // Each image keeps its source frame number and timestamp.
                    QUAVIREX_Image quavirexImage = new QUAVIREX_Image(tempImageData, (uint)i, dt);
                    // to speed up write, don't have it analyze the image based on the previous one (if allocated)
                    // when allocated, it will always compute the deltas.
                    // the actual analysis is still there.
                    _imageFileAccess_Out.AddImage(quavirexImage, false);
                }
                else
                {
                    QUAVIREX_ImagePair quavirexImagePair = new QUAVIREX_ImagePair(tempImageData, rightEyeImageData, (uint)i, dt, dt2);
                    _imageFileAccess_Out.AddImagePair(quavirexImagePair, false);
                }

                // don't call it i, or we get the percent complete 2x (or something else other than what we expect).
                opsCompleted++;

                UpdateProgress(opsCompleted, worker);
            }

            // The output is closed with the full count once every frame in the range is copied.
            _imageFileAccess_Out.UpdateAndCloseImageFile((uint)(_end - _start + 1));
        }

        private void UpdateProgress(int processed, BackgroundWorker worker)
        {
            // Truncates to a whole percent, for example 3 frames report 33, 66 and 100, and each
            // value is sent at most once.
            int percentComplete = (int)(((double)processed / (double)_totalOperations) * 100);

            if (percentComplete > _currentPercentComplete)
            {
                _currentPercentComplete = percentComplete;

                if (_currentPercentComplete <= 100)
                {
                    worker.ReportProgress(_currentPercentComplete);
                }
            }
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            // The worker raises this on the form's thread, so the control can be set directly.
            progressBarTrim.Value = e.ProgressPercentage;
        }

        private void processFrames_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // On an error, the dialog is ended with Cancel and the exception message is shown.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Recording Trim Error");
                return;
            }
            else if (e.Cancelled == true)
            {
                if (_externalAbort)
                {
                    DialogResult = System.Windows.Forms.DialogResult.Abort;
                }
                else
                {
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                }
            }
            else
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }

            // Hides the modal form, which lets PerformTrim continue after ShowDialog.
            Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Only requests a stop; the worker sees it before the next frame and the completion
            // handler then ends the dialog.
            _processThread.CancelAsync();
        }

        /// <summary>
        /// Lets other code stop the trim so that PerformTrim returns Abort instead of Cancel.
        /// </summary>
        public void AbortTrimRecording()
        {
            _externalAbort = true;
            _processThread.CancelAsync();
        }

        private void TrimRecordingProcessing_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            // While frames are still being copied, the close is refused and a cancel is requested;
            // the dialog then ends through the completion handler.
            if (_processThread.IsBusy)
            {
                _processThread.CancelAsync();
                e.Cancel = true;
            }
        }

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
            this.progressBarTrim = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(82, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(147, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Trimming Current Recording...";
            // 
            // progressBarTrim
            // 
            this.progressBarTrim.Location = new System.Drawing.Point(67, 65);
            this.progressBarTrim.Name = "progressBarTrim";
            this.progressBarTrim.Size = new System.Drawing.Size(181, 23);
            this.progressBarTrim.TabIndex = 1;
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
            // TrimRecordingProcessing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(314, 145);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBarTrim);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrimRecordingProcessing";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Trim Recording";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TrimRecordingProcessing_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
