using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUAVIREX.Common;
using ImageAccess;
using Emgu.CV;

namespace QUAVIREX.Shared.Controls
{
    // Filtering Calculations calculation form.
    public partial class SmoothingCalculations : Form
    {
        #region variable declarations
        // QUAVIREX log.
        private LorraRex.QUAVIREX_log _logger = null;

        // Thread used by worker thread.
        private System.ComponentModel.BackgroundWorker _processThread = null;

        // Image file access objects.
        private ImageAccess.ImageFileAccess _imageFileAccess_In = null;
        private ImageFileAccess _imageFileAccess_Out = null;

        // Output filtered recording properties we will create.
        private RecordingProperties _outRecProps = null;

        // Filtered filename.
        private string _filteredFilename = null;

        // List of lines to include.
        private bool[] _linesToInclude = null;

        // Number of frames to smooth.
        private int _smoothFrames = 0;

        // True to apply filtering within amplification span only.
        private bool _onlyAmplSpan = false;

        // Start frame number [0-n] of amplification span.
        private uint _ampStartFrame = 0;

        // End frame number of amplification span.
        private uint _ampEndFrame = 0;

        // Recording properties for the recording being processed.
        private RecordingProperties _recProps = null;

        // Total operations to perform.
        private int _totalOperations = 0;

        // Current percent complete.
        private int _currentPercentComplete = 0;

        // External abort flag.
        private bool _externalAbort = false;

        // Number of cameras in the input recording.
        private int _cameras;

        // Buffers and Frames for both cameras.
        private List<FrameBuffer>[] _buffers;
        private List<FrameBuffer>[] _frames;
        #endregion


        // Constructor.
        public SmoothingCalculations(LorraRex.QUAVIREX_log logger)
        {
            _logger = logger;

            // Initialize controls.
            InitializeComponent();

            _processThread = new System.ComponentModel.BackgroundWorker();
            _processThread.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork += new System.ComponentModel.DoWorkEventHandler(ProcessFrames);
            _processThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(processFrames_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        // Start processing.
        public DialogResult PerformFiltering(ImageAccess.RecordingProperties recProps,
                                    ImageFileAccess imageFileAccess_In,
                                    string filteredFilename,
                                    int smoothFrames,
                                    bool onlyAmplificationSpan,
                                    uint ampStartFrame,
                                    uint ampEndFrame)
        {
            _recProps = recProps;
            _imageFileAccess_In = imageFileAccess_In;
            _filteredFilename = filteredFilename;
            _smoothFrames = smoothFrames;
            _onlyAmplSpan = onlyAmplificationSpan;
            _ampStartFrame = ampStartFrame;
            _ampEndFrame = ampEndFrame;
            _externalAbort = false;

            labelRecName.Text = System.IO.Path.GetFileNameWithoutExtension(filteredFilename);

            uint totalInputFrames = _recProps.TotalNumImages;
            if (onlyAmplificationSpan)
            {
                totalInputFrames = (_ampEndFrame - _ampStartFrame) + 1;
            }

            LorraRex.BufferPool.Instance.EnableLog = true;
            LorraRex.BufferPool.Instance.AutoPruneSeconds = 0;

            _cameras = (_recProps.IsStereo ? 2 : 1);
            _buffers = new List<FrameBuffer>[_cameras];
            _frames = new List<FrameBuffer>[_cameras];

            for (int ii = 0; ii < _cameras; ii++)
            {
                _buffers[ii] = new List<FrameBuffer>();
                _frames[ii] = new List<FrameBuffer>();
            }

            // Progress.
            _currentPercentComplete = 0;
            progressBarStabilizing.Value = 0;

            // Create output recording properties.
            // Start by copying incoming recording.
            _outRecProps = new RecordingProperties(_recProps);

            // Set some other things we know about the output recording.
            _outRecProps.IsCapFormat = false;

            // Add appropriate filter to exported recording.
            if (onlyAmplificationSpan)
            {
                _outRecProps.AmplifyStartFrame = -1;
                _outRecProps.AmplifyEndFrame = -1;
                _outRecProps.ExportStartFrame = -1;
                _outRecProps.ExportEndFrame = -1;
            }
            _outRecProps.AppliedFilters.Add(new ImageAccess.FilterDefinition(QUAVIREX.Common.enFilterType.Smoothing, _smoothFrames, _smoothFrames));
            _outRecProps.NumFiltersApplied++;

            // Open input and output files.
            _imageFileAccess_Out = new ImageFileAccess();
            if (_imageFileAccess_Out.InitializeImageFile(_filteredFilename, _outRecProps, false) == false)
            {
                MessageBox.Show("Could not create filtered recording.", "Filtering Aborted", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return DialogResult.Cancel;
            }

            // Run the thread before we start the dialog.
            _processThread.RunWorkerAsync();
            DialogResult ret = ShowDialog();

            // Restore BufferPool defaults.
            LorraRex.BufferPool.Instance.SetDefaults();

            if (ret == DialogResult.OK)
            {
                return DialogResult.OK;
            }
            else if (ret == DialogResult.Abort)
            {
                // Externally aborted, so delete current recording.
                _imageFileAccess_Out.CloseImageFile();
                _imageFileAccess_Out.DeleteCurrentRecording(true);

                return DialogResult.Abort;
            }
            else
            {
                MessageBox.Show("Filtering operation cancelled.", "Filtering Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);

                _imageFileAccess_Out.CloseImageFile();
                _imageFileAccess_Out.DeleteCurrentRecording(true);

                return DialogResult.Cancel;
            }
        }

        // Properties.
        public RecordingProperties ResultRecProps
        {
            get { return _outRecProps; }
        }

        // Reads the given frame.
        // Returns true if read is successful, false otherwise.
        private bool ReadFrame(int idx)
        {
            if (idx < 0 || idx >= _recProps.TotalNumImages)
            {
                return false;
            }

            FrameBuffer[] tempFrame = new FrameBuffer[_cameras];

            // Pull off frame pools.
            for (int ii = 0; ii < _cameras; ii++)
            {
                if (_buffers[ii].Count > 0)
                {
                    tempFrame[ii] = _buffers[ii][0];
                    _buffers[ii].RemoveAt(0);
                }
                else
                {
                    tempFrame[ii] = new FrameBuffer(_recProps);
                }
            }

            UInt32 ret = 0;

            if (_cameras == 1)
            {
                ret = _imageFileAccess_In.ReadImageWords((uint)idx, _recProps, out tempFrame[0].Date, tempFrame[0].Frame);
            }
            else
            {
                ret = _imageFileAccess_In.ReadImagePairWords((uint)idx, _recProps, out tempFrame[0].Date, out tempFrame[1].Date, tempFrame[0].Frame, tempFrame[1].Frame);
            }


            if (ret != 0)
            {
                // Failed to read frame,
                // Return frame to buffer.
                for (int ii = 0; ii < _cameras; ii++)
                {
                    _buffers[ii].Add(tempFrame[ii]);
                }

                return false;
            }

            // Updates to successful read frame.
            for (int ii = 0; ii < _cameras; ii++)
            {
                tempFrame[ii].Index = idx;

                _frames[ii].Add(tempFrame[ii]);
            }

            return true;
        }

        // Worker thread to process loaded images.
        private void ProcessFrames(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;

#if !DEBUG
            // Before the main loop, trigger a one-time LOH compaction.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
#endif

            // Default to process entire recording.
            int inputStartFrame = 0;
            int inputEndFrame = (int)_recProps.TotalNumImages;

            // Will only process frames during amplification period?
            if (_onlyAmplSpan == true)
            {
                // Yup, that's what we need to do.
                inputStartFrame = (int)_ampStartFrame;
                inputEndFrame = (int)_ampEndFrame + 1; // Inclusive of end frame.
            }

            int frames = inputEndFrame - inputStartFrame;
            int halfStabWindow = _smoothFrames / 2;

            _outRecProps.TotalNumImages = (uint)frames;

            int width = (int)_recProps.Width;
            int height = (int)_recProps.Height;

            int processed = 0;

            int totalReadFrames = frames;
            int totalWrittenFrames = frames;
            _totalOperations = totalReadFrames + totalWrittenFrames;

            Mat[] sum = new Mat[_cameras];
            Mat[] output = new Mat[_cameras];

            for (int ii = 0; ii < _cameras; ii++)
            {
                sum[ii] = new Mat((int)_recProps.Height, (int)_recProps.Width, Emgu.CV.CvEnum.DepthType.Cv16U, 1);
                output[ii] = new Mat((int)_recProps.Height, (int)_recProps.Width, Emgu.CV.CvEnum.DepthType.Cv16U, 1);
            }

            // Preload first know frames.
            for (int ii = (inputStartFrame - halfStabWindow); ii <= inputStartFrame; ii++)
            {
                ReadFrame(ii);
            }

            // Validate we have some data.
            for (int ii = 0; ii < _cameras; ii++)
            {
                if (_frames[ii].Count <= 0)
                {
                    throw new Exception("Unable to read initial frame");
                }
            }

            for (int inCap = inputStartFrame; inCap < inputEndFrame; inCap++)
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }

                for (int ii = 0; ii < _cameras; ii++)
                {
                    // Remove frames previous to domain.
                    while (_frames[ii][0].Index < (inCap - halfStabWindow))
                    {
                        _frames[ii][0].Index = -1;
                        _buffers[ii].Add(_frames[ii][0]); // Back into the buffer bucket.
                        _frames[ii].RemoveAt(0);
                    }
                }

                // Load frames that will compose current point.
                for (int ii = 0; ii < _cameras; ii++)
                {
                    while (_frames[ii][_frames[ii].Count - 1].Index < (inCap + halfStabWindow))
                    {
                        if (ReadFrame(_frames[ii][_frames[ii].Count - 1].Index + 1) == false)
                        {
                            break;
                        }
                    }
                }

                // Reset sum.
                for (int ii = 0; ii < _cameras; ii++)
                {
                    if (sum[ii] != null)
                    {
                        sum[ii].Dispose();
                    }
                    sum[ii] = Mat.Zeros((int)_recProps.Height, (int)_recProps.Width, Emgu.CV.CvEnum.DepthType.Cv32S, 1);
                }

                int[] refFrameIdx = new int[2];

                // Calculate sum for averages.
                for (int ii = 0; ii < _cameras; ii++)
                {
                    refFrameIdx[ii] = -1;

                    for (int jj = 0; jj < _frames[ii].Count; jj++)
                    {
                        if (_frames[ii][jj].Index == inCap)
                        {
                            refFrameIdx[ii] = jj;
                        }

                        CvInvoke.Add(sum[ii], _frames[ii][jj].Frame, sum[ii], null, Emgu.CV.CvEnum.DepthType.Cv32S);
                    }
                }

                // Calculate averages.
                for (int ii = 0; ii < _cameras; ii++)
                {
                    sum[ii].ConvertTo(output[ii], Emgu.CV.CvEnum.DepthType.Cv16U, 1.0 / _frames[ii].Count);
                }

                // Save averages in output buffer.
                ushort[][] outputFrame = new ushort[_cameras][];

                for (int ii = 0; ii < _cameras; ii++)
                {
                    outputFrame[ii] = new ushort[_recProps.Width * _recProps.Height];
                    output[ii].CopyTo(outputFrame[ii]);
                }

                // Update progress.
                System.Threading.Interlocked.Increment(ref processed);
                UpdateProgress(processed, worker);

                // See if they cancelled us.
                if (worker.CancellationPending == true)
                {
                    // Mark the operation was cancelled.
                    e.Cancel = true;
                    return;
                }

                QUAVIREX_Image[] quavirexImage = new QUAVIREX_Image[_cameras];

                for (int ii = 0; ii < _cameras; ii++)
                {
                    // Construct new QUAVIREX image.
                    if (_recProps.ImageFormat == enImageFormat._16Bits)
                    {
                        var bytes = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEightPooled(_recProps.Width, _recProps.Height, outputFrame[ii]);
                        quavirexImage[ii] = new QUAVIREX_Image(bytes, (uint)inCap, _frames[ii][refFrameIdx[ii]].Date);
                    }
                    else if (_recProps.ImageFormat == enImageFormat._12Bits)
                    {
                        var bytes = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesTwelvePooled(_recProps.Width, _recProps.Height, outputFrame[ii]);
                        quavirexImage[ii] = new QUAVIREX_Image(bytes, (uint)inCap, _frames[ii][refFrameIdx[ii]].Date);
                    }
                    else
                    {
                        throw new Exception("Unsupported Image Format");
                    }
                }

                // See if they cancelled us.
                if (worker.CancellationPending == true)
                {
                    // Mark the operation was cancelled.
                    e.Cancel = true;
                    return;
                }

                // Add filtered image to output file.
                if (_cameras == 1)
                {
                    _imageFileAccess_Out.AddImage(quavirexImage[0], false);
                }
                else
                {
                    _imageFileAccess_Out.AddImagePair(new QUAVIREX_ImagePair(quavirexImage[0].Bytes, quavirexImage[1].Bytes, quavirexImage[0].ImageIndex, quavirexImage[0].ImageTime, quavirexImage[1].ImageTime), true);
                }

                // Dispose written images back into the BufferPool.
                for (int ii = 0; ii < _cameras; ii++)
                {
                    LorraRex.BufferPool.Instance.ReleaseBuffer(quavirexImage[ii].Bytes);
                }

                // Update progress.
                System.Threading.Interlocked.Increment(ref processed);
                UpdateProgress(processed, worker);
            }

            // Close files.
            _imageFileAccess_Out.UpdateAndCloseImageFile(_outRecProps.TotalNumImages);

            // Dispose used buffers.
            LorraRex.BufferPool.Instance.ReleaseUnused(false);

            // Release unused memory buffers.
            LorraRex.BufferPool.Instance.PruneAll();

#if !DEBUG
            // After processing, trigger a one-time LOH compaction.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
#endif
        }

        // Update progress.
        private void UpdateProgress(int processed, System.ComponentModel.BackgroundWorker worker)
        {
            // Update progress bar
            int percentComplete = (int)(((double)processed / _totalOperations) * 100);

            // Only update to integer value if changed.
            if (percentComplete > _currentPercentComplete)
            {
                _currentPercentComplete = percentComplete;

                if (_currentPercentComplete <= 100)
                {
                    worker.ReportProgress(_currentPercentComplete);
                }
            }
        }


        #region BackGround thread handling.

        // Thread feedback funciton.
        private void ProgressUpdate(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            progressBarStabilizing.Value = e.ProgressPercentage;
        }


        // Thread is completed.
        private void processFrames_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Notify of error
                DialogResult = DialogResult.Cancel;

                MessageBox.Show(e.Error.Message, "Error in FilterCalculation.processFrames_RunWorkerCompleted");

                return;
            }
            else if (e.Cancelled == true)
            {
                if (_externalAbort == true)
                {
                    DialogResult = DialogResult.Abort;
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                }
            }
            else
            {
                // Success.
                DialogResult = DialogResult.OK;
            }

            Hide();
        }

        #endregion



        // Cancel filtering.
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _processThread.CancelAsync();
        }

        // Just in case the form is force closed.
        private void SmoothingCalculations_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            if (_processThread.IsBusy == true)
            {
                _processThread.CancelAsync();

                e.Cancel = true;
            }
        }


        // Abort function used by containing application.
        public void AbortFilteringCalcs()
        {
            // Flag is external aborts so we can ovewrite DialogResult for parent.
            _externalAbort = true;

            // Abort threaded process. Parent is notified as this Form closes.
            _processThread.CancelAsync();
        }
    }
}
