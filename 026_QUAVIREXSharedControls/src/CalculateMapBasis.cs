using System;
using System.IO;
using System.ComponentModel;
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
    public partial class CalculateMapBasis : Form
    {
        readonly QUAVIREX_log _logger;
        BackgroundWorker _processThread = null;

        // Set during processing, pass to BackgroundWorker using RunWorkerAsync.
        ImageFileAccess _imageFileAccess = null;
        RecordingProperties _recProps = null;
        TensorMotionMapManaged _tmm = null;

        BackgroundWorker _worker = null;

        ushort[][] _inputValues;
        float[] _avgChange;

        int _numFrames;
        int _pixCount;
        int _totalOperations;
        int _percentComplete;
        bool _cancelRequested;

        double _calcSec;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logger">application logger</param>
        public CalculateMapBasis(QUAVIREX_log logger)
        {
            InitializeComponent();
            _logger = logger;

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(ProcessImages);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processImages_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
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
            _cancelRequested = false;
            _tmm = tmm;

            // Set stats for progress reporting.
            _numFrames = (int)_recProps.TotalNumImages;
            _pixCount = (int)(_recProps.Width * _recProps.Height);
            _totalOperations = _numFrames + _pixCount;

            progressBarPreparing.Value = 0;
            _percentComplete = 0;
            _processThread.RunWorkerAsync();

            // Open Preparing old data dialog box to keep user from doing anything while we work in the background
            ShowDialog();
        }

        private int ProcessStatus(int percent)
        {
            _worker.ReportProgress(percent);
            if (_cancelRequested)
            {
                return 1;
            }
            return 0;
        }

        void ProcessImages(object sender, DoWorkEventArgs e)
        {
            // Load last computed map from disk.
            string div_folder = _imageFileAccess.GetDivFilesDirectory();
            string f = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".cmm"));
            string p = Path.Combine(div_folder, f);
            // A saved .cmm map beside the recording is reused, and nothing is computed.
            if (_tmm.LoadMap(p))
            {
                return;
            }

            BackgroundWorker worker = sender as BackgroundWorker;

            var numFrames = (int)_recProps.TotalNumImages;

            _worker = worker;

            // Progress budget for one pass. With 100 frames and 2 passes, total is 204 * 2 + 10 =
            // 418 steps.
            int perPass = 2 * numFrames + 4;    // 2*numFrames + 4*numFrames (Note: Doubled to account for two map calculations).
            int total = perPass * (int)_tmm.GetPasses() + 10;   // Extra iterations for compute mean and PCA and Eigen decomposition

            System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();

            for (int passes = 0; passes < _tmm.GetPasses(); ++passes)
            {
                // The longer read timeout lasts only for the parallel frame reads. It is restored
                // after each pass.
                _imageFileAccess.SetMutextTimeout(10000);
                System.Threading.Mutex mtx = new System.Threading.Mutex();

                int counter = 0;
                // Frames load in parallel in no fixed order, so LoadFrame sees concurrent calls.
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
                        // For pass 0 with counter 209 and total 418, this is 50 percent.
                        int perc = (int)(((float)passes * perPass + counter) / total * 100.0f);
                        if (ProcessStatus(perc) != 0)
                        {
                            // Iterations already running still finish, so counter can still reach
                            // numFrames if the cancel arrives late.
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

                // A cancelled pass leaves counter below numFrames, so the map calculation and any
                // later passes are skipped.
                if (counter < numFrames)
                {
                    break;
                }

                // The flow calculation is never requested here, unlike the alarm dialog.
                _tmm.CalculateMotionMap(ProcessStatus, false);
            }

            stopWatch.Stop();
            TimeSpan ts = stopWatch.Elapsed;
            // Elapsed time also covers passes that were cut short by a cancel.
            _calcSec = ts.TotalSeconds;
            e.Cancel = _cancelRequested;
        }

        /// <summary>
        /// Called by DoWork in a background thread to indicate that progress has changed.
        /// </summary>
        void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            // The map calculation can report past 100 percent, and values above 100 would make the
            // ProgressBar throw, so they are dropped.
            if (e.ProgressPercentage <= 100)
            {
                // Change the value of the ProgressBar bar to BackgroundWorker progress.
                progressBarPreparing.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Called by DoWork in a background thread to indicate that processing is complete.
        /// </summary>
        void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in map data calculation");
                return;
            }
            if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
                // On error and on cancel the dialog is not hidden here. Setting DialogResult
                // closes it.
                MessageBox.Show("Map data calculation cancelled");
                return;
            }
            DialogResult = DialogResult.OK;

            // DO NOT CLOSE THE DIALOG! This let's it be reused.
            Hide();
        }

        /// <summary>
        /// Called by a client after the BackgroundWorker completes to obtain the results of the calculation.
        /// </summary>
        public void GetAvgChange(out float[] avgChange)
        {
            avgChange = _avgChange;
        }

        /// <summary>
        /// Called when user clicks the Cancel button.
        /// </summary>
        void buttonCancel_Click(object sender, EventArgs e)
        {
            // Only sets a flag, which ProcessStatus checks on the next progress report from the
            // worker thread.
            _cancelRequested = true;
        }
    }
}
