using System;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using ImageAccess;
using LorraRex;
using QUAVIREX.Calculations;
using QUAVIREX.Calculations.MotionMap;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Class to perform map calculations.
    /// </summary>
    public partial class CalculateAlarmBasis : Form
    {
        readonly QUAVIREX_log _logger;
        BackgroundWorker _processThread = null;

        // Set during processing, pass to BackgroundWorker using RunWorkerAsync.
        ImageFileAccess _imageFileAccess = null;
        RecordingProperties _recProps = null;
        TensorMotionMapManaged _tmm = null;

        BackgroundWorker _worker = null;

        int _numFrames;
        int _pixCount;
        int _totalOperations;
        int _percentComplete;

        bool _calcFlow;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logger">application logger</param>
        public CalculateAlarmBasis(QUAVIREX_log logger, bool calcFlow)
        {
            InitializeComponent();
            _logger = logger;

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(ProcessImages);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processImages_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;

            _calcFlow = calcFlow;
        }

        /// <summary>
        /// Calculate the map from images in a background worker thread.
        /// </summary>
        /// <param name="imageFileAccess">Image access for the reocrding</param>
        /// <param name="recProps">Recording properties</param>
        /// <param name="tmm">Computed tensored motion map manager</param>
        public void Process(ImageFileAccess imageFileAccess, RecordingProperties recProps, TensorMotionMapManaged tmm)
        {
            // Save params as class members
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _tmm = tmm;

            // Set stats for progress reporting.
            _numFrames = _tmm.TotalNumFrames;
            _pixCount = (int)(_recProps.Width * _recProps.Height);
            _totalOperations = _numFrames + _pixCount;

            progressBarPreparing.Value = 0;
            _percentComplete = 0;
            // The worker is started before ShowDialog, which blocks this call until the dialog is
            // hidden or closed.
            _processThread.RunWorkerAsync();

            // Open Preparing old data dialog box to keep user from doing anything while we work in the background
            ShowDialog();
        }

        /// <summary>
        /// Returns 1 when cancellation has been requested and 0 otherwise; the caller stops work on
        /// any non-zero value. _worker must already be set, since ProcessImages sets it before the
        /// first call.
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

        void ProcessImages(object sender, DoWorkEventArgs e)
        {
            string div_folder = _imageFileAccess.GetDivFilesDirectory();
            string f = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".smm"));
            string p = Path.Combine(div_folder, f);

            string f1 = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".sfl"));
            string p1 = Path.Combine(div_folder, f1);

            // The calculation is skipped when the saved map, and the saved flow as well when
            // _calcFlow is set, load from the files beside the recording. With _calcFlow set, the
            // flow file is tried only after the map file loads.
            if ((!_calcFlow && !_tmm.LoadMap(p)) || (_calcFlow && (!_tmm.LoadMap(p) || !_tmm.LoadFlow(p1))))
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                var numFrames = _numFrames;

                _worker = worker;

                // Progress budget for one pass: 2 * numFrames + 4 steps. With 100 frames and 2
                // passes, perPass is 204 and total is 204 * 2 + 10 = 418.
                int perPass = 2 * numFrames + 4;    // 2*numFrames + 4*numFrames (Note: Doubled to account for two map calculations).
                // The extra 10 steps keep the loop's percentage under 100 so that the map
                // calculation has room to report after it.
                int total = perPass * (int)_tmm.GetPasses() + 10;   // Extra iterations for compute mean and PCA and Eigen decomposition

                for (int passes = 0; passes < _tmm.GetPasses(); ++passes)
                {
                    // The longer mutex timeout is set before the parallel reads and put back by
                    // RestoreMutexTimeout once they finish.
                    _imageFileAccess.SetMutextTimeout(10000);
                    // Unnamed mutex that serializes counter updates and progress reports across
                    // the Parallel.For workers. A new one is created for each pass.
                    System.Threading.Mutex mtx = new System.Threading.Mutex();

                    int counter = 0;
                    // Frames are read and loaded in parallel, so LoadFrame is called from many
                    // threads and in no fixed index order.
                    ParallelLoopResult res = Parallel.For(0, numFrames, (int idx, ParallelLoopState loopState) =>
                    {
                        DateTime readTime;
                        ushort[] img;
                        _imageFileAccess.ReadImage((uint)idx, _recProps, out readTime, out img, false);
                        _tmm.LoadFrame((uint)idx, img);

                        mtx.WaitOne();
                        try
                        {
                            counter++;
                            // The percentage counts earlier passes plus the frames finished in
                            // this pass. For pass 1 with counter 50, perPass 204 and total 418, it
                            // gives (204 + 50) / 418 * 100 = 60.
                            int perc = (int)(((float)passes * perPass + counter) / total * 100.0f);
                            if (ProcessStatus(perc) != 0)
                            {
                                // Stop keeps iterations that have not started from running, but
                                // ones already in progress still finish and increment counter.
                                loopState.Stop();
                            }
                        }
                        finally
                        {
                            mtx.ReleaseMutex();
                        }
                    }
                    );
                    _imageFileAccess.RestoreMutexTimeout();

                    // After a cancel, counter falls short of numFrames and the map calculation for
                    // this pass is skipped. ReadImage or LoadFrame may throw, and then the
                    // exception propagates out of Parallel.For instead of reaching this check.
                    if (counter < numFrames)
                    {
                        break;
                    }

                    // ProcessStatus is handed to the map calculation so it can report progress and
                    // see a pending cancel.
                    _tmm.CalculateMotionMap(ProcessStatus, _calcFlow);
                }
                e.Cancel = worker.CancellationPending;
            }
        }

        /// <summary>
        /// Called by DoWork in a background thread to indicate that progress has changed.
        /// </summary>
        void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            // Change the value of the ProgressBar bar to BackgroundWorker progress.
            progressBarPreparing.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Called by DoWork in a background thread to indicate that processing is complete.
        /// </summary>
        void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in CalculateAlarmBasis.processImages_RunWorkerCompleted");
                return;
            }
            // CancelAsync only sets CancellationPending. DoWork sets e.Cancel when a cancel was
            // requested during the calculation, so e.Cancelled reports it here.
            if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }

            // DO NOT CLOSE THE DIALOG! This let's it be reused.
            Hide();
        }

        /// <summary>
        /// Called when user clicks the Cancel button.
        /// </summary>
        void buttonCancel_Click(object sender, EventArgs e)
        {
            // Sets CancellationPending, which ProcessStatus polls between frames.
            _processThread.CancelAsync();
        }
    }
}
