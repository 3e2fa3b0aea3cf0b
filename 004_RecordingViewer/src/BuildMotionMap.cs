/*
 * Runs a motion-map build for a recording on a BackgroundWorker while this form is shown modally
 * with a progress bar and a Cancel button. Process stores the inputs and starts the worker, and
 * ProcessImages first tries to load saved .smm (and, when flow is requested, .sfl) files beside
 * the recording. Otherwise it feeds every frame to TensorMotionMapManaged in parallel once per
 * pass, then calls CalculateMotionMap. Cancellation and progress both go through ProcessStatus.
 * The completion handler turns error, cancel or success into the DialogResult, which ends
 * ShowDialog.
 */
using ImageAccess;

using QUAVIREX.Calculations.MotionMap;

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using LorraRex;


namespace RecordingViewer
{
    public partial class BuildMotionMap : Form
    {

        private readonly QUAVIREX_log _logger;

        BackgroundWorker _processThread;
        BackgroundWorker _worker;

        ImageFileAccess _imageFileAccess;
        RecordingProperties _recProps;
        TensorMotionMapManaged _tmm;

        ushort[][] _inputValues;

        int[] _red;
        int[] _green;
        int[] _blue;
        int[] _alpha;

        float[] _avgChange;

        int _numFrames;
        int _pixCount;
        int _totalOperations;
        int _percentComplete;

        bool _calcFlow;

        /// <summary>
        /// With calcFlow set, a cached result counts only if both the map and the flow file load,
        /// and the flag is also passed on to CalculateMotionMap.
        /// </summary>
        public BuildMotionMap(QUAVIREX_log logger, bool calcFlow = false)
        {
            InitializeComponent();

            this._logger = logger;

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += ProgressUpdate;
           
            _processThread.DoWork += new DoWorkEventHandler(ProcessImages);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processImages_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;

            _calcFlow = calcFlow;
        }

        public void Process(ImageFileAccess imageFileAccess, RecordingProperties recProps, TensorMotionMapManaged tmm)
        {
            _imageFileAccess = imageFileAccess;

            _recProps = recProps;
            _tmm = tmm;

            _numFrames = _tmm.TotalNumFrames;
            // The pixel count is width times height; a 640x480 recording gives 307200 entries in
            // each colour array.
            _pixCount = (int)_recProps.Width * _recProps.Height;

            _red = new int[_pixCount];
            _green = new int[_pixCount];
            _blue = new int[_pixCount];
            _alpha = new int[_pixCount];

            _totalOperations = _numFrames + _pixCount;

            progressBarPreparing.Value = 0;
            _percentComplete = 0;

            // The worker starts before ShowDialog blocks, so the completion handler's DialogResult
            // is what returns control to the caller.
            _processThread.RunWorkerAsync();
            this.ShowDialog();
        }

        /// <summary>
        /// Returns 1 when Cancel was pressed and 0 otherwise. It is also handed to
        /// CalculateMotionMap as its status callback, and it relies on _worker having been set in
        /// ProcessImages.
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
            string directory = _imageFileAccess.GetDivFilesDirectory();
            // The cached map path is the recording's file name with a .smm extension, placed in
            // the directory from GetDivFilesDirectory.
            string mapFileName = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".smm"));
            string mapFilePath = Path.Combine(directory, mapFileName);

            string flowFileName = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".sfl"));
            string flowFilePath = Path.Combine(directory, flowFileName);

            // A successful load ends the work with no progress reported and e.Cancel left false,
            // so the dialog closes with OK.
            if (!_calcFlow && _tmm.LoadMap(mapFilePath))
            {
                return;
            }

            if (_calcFlow && _tmm.LoadMap(mapFilePath) && _tmm.LoadFlow(flowFilePath))
            {
                return;
            }

            BackgroundWorker worker = sender as BackgroundWorker;
            _worker = worker;
            int numFrames = _numFrames;
            // Progress is scaled over every pass plus 10 spare units. For 100 frames and 2 passes,
            // perPass is 204 and total is 418, so frame 50 of the second pass reports
            // (204+50)/418*100, truncated to 60 percent.
            int perPass = ((numFrames * 2) + 4);
            int total = (int)((perPass * _tmm.GetPasses()) + 10);
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            for (int passes = 0; passes < _tmm.GetPasses(); ++passes)
            {
                // The 10000 timeout is applied only for the parallel reads and is paired with
                // RestoreMutexTimeout after the loop.
                _imageFileAccess.SetMutextTimeout(10000);

                // The mutex serialises the shared counter and the progress reports between the
                // parallel iterations.
                Mutex mutex = new Mutex();
                int counter = 0;
                // Frames are read and loaded concurrently, so LoadFrame receives them in no fixed
                // order, keyed by index.
                Parallel.For(0, numFrames, (int idx, ParallelLoopState loopState) =>
                {
                    _imageFileAccess.ReadImage((uint)idx, _recProps, out _, out var curOutput, false);
                    _tmm.LoadFrame((uint)idx, curOutput);

                    mutex.WaitOne();
                    try
                    {
                        counter++;
                        int percent = (int)((((float)passes * (float)perPass) + (float)counter) / (total) * 100.0);
                        if (ProcessStatus(percent) != 0)
                        {
                            // Stop prevents further iterations from starting, so the counter ends
                            // below numFrames and the check after the loop can detect the cancel.
                            loopState.Stop();
                        }
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                });

                _imageFileAccess.RestoreMutexTimeout();

                //  This will happen when we cancel out.
                if (counter < numFrames)
                {
                    // Setting e.Cancel makes RunWorkerCompleted report Cancelled, which the
                    // completion handler maps to DialogResult.Cancel.
                    e.Cancel = true;
                    break;
                }

                _tmm.CalculateMotionMap(ProcessStatus, _calcFlow);
                // Cancellation requested during CalculateMotionMap is checked here, so no further
                // pass starts.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
            }
            watch.Stop();
            _logger.LogToDesktop_ForPrototypingOnly($"Motion Map for [{numFrames}] frames took [{watch.ElapsedMilliseconds}]ms from file:[{_imageFileAccess.GetFilename()}]", null);
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarPreparing.Value = e.ProgressPercentage;
        }

        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in ProcessImages arrives here as e.Error and closes the dialog
            // with Cancel after showing the message.
            if (e.Error != null)
            {
                // there was error during the operation
                this.DialogResult = DialogResult.Cancel;

                string msg = e.Error.Message;
                MessageBox.Show(msg, "Error in BuildMotionMap.processImages_RunWorkerCompleted");
                return;
            }
            if (e.Cancelled)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }

            // Setting DialogResult on the modal form is what makes ShowDialog in Process return.
            this.Hide();
        }

        public void GetAvgChange(out float[] avgChange)
        {
            avgChange = _avgChange;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // This only requests cancellation; the work stops at the next ProcessStatus call or
            // pass check.
            _processThread.CancelAsync();
        }

 
    }

    
}
