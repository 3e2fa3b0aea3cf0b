/*
 * Runs turning-speed estimation frame by frame on a BackgroundWorker while a modal progress dialog
 * is shown. Process stores its inputs, starts the worker and blocks in ShowDialog. ProcessImages
 * calls ProcessFrame for each index, then EstimateTurningSpeed once every frame has passed.
 * ProcessStatus reports the percentage and polls for cancellation between frames. The completion
 * handler turns an error, a cancellation or success into DialogResult, which ends the modal wait
 * for the caller.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ImageAccess;
using QUAVIREX.Calculations;
using LorraRex;
using Image = Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte>;

namespace RecordingViewer
{
    public partial class AutoSpeedCalc : Form
    {
        #region Public Constructors

        /// <summary>
        /// Progress reporting and cancellation must be enabled here, or ReportProgress and
        /// CancelAsync throw InvalidOperationException.
        /// </summary>
        public AutoSpeedCalc(QUAVIREX_log logger)
        {
            InitializeComponent();

            _logger = logger;

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += ProgressUpdate;
            _processThread.DoWork += ProcessImages;
            _processThread.RunWorkerCompleted += processImages_RunWorkerCompleted;
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// The fields must be set before RunWorkerAsync, because DoWork reads them on the worker
        /// thread. Calling this again while the worker is still busy makes RunWorkerAsync throw.
        /// </summary>
        public void Process(ImageFileAccess imageFileAccess, RecordingProperties recProps, TurningSpeedEstimate turningSpeedEst, int numFrames)
        {
            _imageFileAccess = imageFileAccess;
            _turningSpeedEst = turningSpeedEst;
            _recProps = recProps;
            _numFrames = numFrames;

            // Resets the bar so a reused dialog does not open showing the previous run's value.
            progressBarPreparing.Value = 0;
            _processThread.RunWorkerAsync();
            ShowDialog();
        }

        #endregion Public Methods

        #region Private Fields

        private readonly QUAVIREX_log _logger;

        private BackgroundWorker _processThread;
        private ImageFileAccess _imageFileAccess;
        private ImageAccess.RecordingProperties _recProps;
        /// <summary>
        /// Only assigned once ProcessImages starts, so ProcessStatus can be used only from inside
        /// the worker.
        /// </summary>
        private BackgroundWorker _worker;

        private TurningSpeedEstimate _turningSpeedEst;
        private int _numFrames;

        #endregion Private Fields

        /// <summary>
        /// Returns 1 when cancellation is pending, otherwise 0. It reports progress first, so the
        /// bar still advances on the frame where cancel is noticed.
        /// </summary>
        private int ProcessStatus(int percent)
        {
            _worker.ReportProgress(percent);

            if (_processThread.CancellationPending)
            {
                return 1;
            }

            return 0;
        }

        private void ProcessImages(object sender, DoWorkEventArgs e)
        {
            var tempDir = _imageFileAccess.GetDivFilesDirectory();

            var maxMagnitudeFileName = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".smm"));
            var maxMagnitudeFile = Path.Combine(tempDir, maxMagnitudeFileName);

            var maxMagnitudeFrameFileName = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".sfl"));
            var maxMagnitudeFrameFile = Path.Combine(tempDir, maxMagnitudeFrameFileName);

            var worker = sender as BackgroundWorker;
            var numFrames = _numFrames;
            _worker = worker;

            var numProcessed = 0;
            // With numFrames of 0 the loop is skipped, yet 0 >= 0 still holds below, so estimation
            // runs with zero frames.
            for (var i = 0; i < numFrames; i++)
            {
                if ( _turningSpeedEst.ProcessFrame(i) == false )
                {
                    MessageBox.Show("Error calculating flow", "Error in AutoSpeedCalc.processImages");
                    e.Cancel = true;
                    break;
                }

                numProcessed++;
                // Float division avoids truncating to 0 before the last frame. For example, with 3
                // frames the values are 33, 66 and then 100.
                var percent = (int)((float)numProcessed / numFrames * 100);
                if (ProcessStatus(percent) != 0)
                {
                    // A cancel noticed after the last frame leaves the run uncancelled, and
                    // estimation still proceeds.
                    if (numProcessed < numFrames)
                    {
                        e.Cancel = true;
                    }
                    break;
                }
            }

            // Estimation only runs when no frame failed and cancellation did not cut the loop
            // short.
            if (numProcessed >= numFrames)
            {
                if (_turningSpeedEst.EstimateTurningSpeed(numFrames, 720.0f) == false)
                {
                    MessageBox.Show("Error estimating turning speed", "Error in turning speed calculation");
                    e.Cancel = true;
                }
            }
        }
        
        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarPreparing.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// On a form shown with ShowDialog, setting DialogResult ends the modal loop, so the error
        /// path can return without calling Hide.
        /// </summary>
        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in AutoSpeedCalc.processImages_RunWorkerCompleted");
                return;
            }

            // Cancelled mirrors e.Cancel from DoWork. It covers a frame failure, an estimation
            // failure, or a user cancel before the final frame.
            if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
            Hide();
        }

        /// <summary>
        /// Only raises CancellationPending. The current ProcessFrame call finishes, and the loop
        /// exits at the next ProcessStatus check.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _processThread.CancelAsync();
        }
    }
}
