/*
 * Rotates or flips every frame of a recording into a new image file while a modal progress dialog
 * is shown. PerformRotate works out the output recording properties, creates the output file,
 * starts a BackgroundWorker and then blocks in ShowDialog. ProcessFrames reads each frame, crops
 * it to multiples of four, rotates it through a GDI+ bitmap and appends it to the output. Progress
 * goes back to the bar, and the completion handler turns success, cancel, external abort or error
 * into a DialogResult that ends the dialog. PerformRotate then either rotates the annotation XML
 * to match or deletes the partial output.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Drawing;

using ImageAccess;
using QUAVIREX.Common;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Progress dialog that rotates every frame of a recording into a new file.
    /// </summary>
    public class RotateRecordingProcessing : Form
    {
        QUAVIREX_log _logger;
        BackgroundWorker _processThread;
        ImageFileAccess _imageFileAccess_In;
        ImageFileAccess _imageFileAccess_Out;
        enFrameOrientation _rotation;
        string _newFilename;

        RecordingProperties _inRecProps;
        RecordingProperties _outRecProps;
        /// <summary>
        /// True when either input dimension is not a multiple of four; frames are then trimmed to
        /// _cropWidth by _cropHeight before rotating.
        /// </summary>
        bool _cropNeeded;
        UInt16 _cropWidth;
        UInt16 _cropHeight;

        /// <summary>
        /// Set only by AbortRotateRecording, so the completion handler can tell an external abort
        /// from a Cancel button press.
        /// </summary>
        bool _externalAbort;
        int _totalOperations;
        /// <summary>
        /// Highest percentage reported so far; ReportProgress is called only when the whole-number
        /// percent goes up.
        /// </summary>
        int _currentPercentComplete;

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private ProgressBar progressBarRotate;
        private Button buttonCancel;

        /// <summary>
        /// ProgressChanged and RunWorkerCompleted touch controls, so they depend on
        /// BackgroundWorker raising them on the thread that called RunWorkerAsync, which is the
        /// caller of PerformRotate.
        /// </summary>
        public RotateRecordingProcessing(QUAVIREX_log logger)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _logger = logger;

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(ProcessFrames);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processFrames_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        /// <summary>
        /// All out XML strings stay null unless the dialog ends with OK, and rotSegObjXml is set
        /// only when segmented objects are loaded. Returns Success, Abort after
        /// AbortRotateRecording, or Cancel after the Cancel button, a close or a worker error.
        /// </summary>
        public enResult PerformRotate(RecordingProperties recProps_In, ImageFileAccess imageFileAccess_In, ImageControl imageControl, string newFilename, enFrameOrientation rotation, out string rotDistMarkXml, out string rotROIsXml, out string rotAnnotXml, out string rotAmpRegXml, out string rotMapRegXml, out string rotMapRegUncalXml, out string rotSegObjXml)
        {
            rotDistMarkXml = null;
            rotROIsXml = null;
            rotAnnotXml = null;
            rotAmpRegXml = null;
            rotMapRegXml = null;
            rotMapRegUncalXml = null;
            rotSegObjXml = null;

            _inRecProps = recProps_In;
            _imageFileAccess_In = imageFileAccess_In;
            _newFilename = newFilename;
            _rotation = rotation;

            _totalOperations = (int)_inRecProps.TotalNumImages;
            _currentPercentComplete = 0;
            progressBarRotate.Value = 0;

            _externalAbort = false;

            // Init output parameters for thread
            _imageFileAccess_Out = new ImageFileAccess();
            // The output starts as a copy of the input properties and is linked back to it through
            // ParentRecordingID.
            _outRecProps = new RecordingProperties(_inRecProps);
            _outRecProps.IsCapFormat = false;

            _outRecProps.ParentRecordingID = _inRecProps.RecordingId;

            _outRecProps.FrameOrientationApplied = Helpers.AddFrameOrientations(_inRecProps.FrameOrientationApplied, _rotation);
            _outRecProps.FrameOrientationRequested = _outRecProps.FrameOrientationApplied;

            // Example: a 642 x 481 input gives 642 % 4 = 2 and 481 % 4 = 1, so frames are cropped
            // to 640 x 480.
            _cropNeeded = ((_inRecProps.Width % 4) != 0) || ((_inRecProps.Height % 4) != 0);
            if (_cropNeeded)
            {
                _cropWidth = (UInt16)(recProps_In.Width - (_inRecProps.Width % 4));
                _cropHeight = (UInt16)(recProps_In.Height - (_inRecProps.Height % 4));
                _outRecProps.Width = _cropWidth;
                _outRecProps.Height = _cropHeight;
            }

            // Adjust height / width when flipping 90/270
            if ((_rotation == enFrameOrientation.Rotate90) || (_rotation == enFrameOrientation.Rotate270))
            {
                // A 90 or 270 degree turn swaps the axes, so the 640 x 480 crop above becomes a
                // 480 x 640 output; other orientations keep the cropped size.
                if (_cropNeeded)
                {
                    _outRecProps.Width = _cropHeight;
                    _outRecProps.Height = _cropWidth;
                }
                else
                {
                    _outRecProps.Width = _inRecProps.Height;
                    _outRecProps.Height = _inRecProps.Width;
                }
            }

            // The output file is created at its final size here, on the calling thread, before the
            // worker starts appending frames to it.
            _imageFileAccess_Out.InitializeImageFile(_newFilename, _outRecProps, false);

            // Start the asynchronous operation.
            _processThread.RunWorkerAsync();

            // Show the form as modal
            DialogResult dr = ShowDialog();
            // ShowDialog returns once the completion handler sets DialogResult; only OK means
            // every frame was written.
            if (dr == DialogResult.OK)
            {
                // Annotations are rotated with the same RotateFlipType used on the pixels, so they
                // stay aligned with the new frames.
                rotDistMarkXml = imageControl.AnnotationContainer.RotateDistMarkers(Helpers.FrameOrientationToRotateFlip(rotation));
                rotROIsXml = imageControl.AnnotationContainer.RotateROIs(Helpers.FrameOrientationToRotateFlip(rotation));
                rotAmpRegXml = imageControl.AnnotationContainer.RotateRegion(enRegionSetType.Amplification, Helpers.FrameOrientationToRotateFlip(rotation));
                rotMapRegXml = imageControl.AnnotationContainer.RotateRegion(enRegionSetType.Mapping, Helpers.FrameOrientationToRotateFlip(rotation));
                rotMapRegUncalXml = imageControl.AnnotationContainer.RotateRegion(enRegionSetType.Mapping_Uncal, Helpers.FrameOrientationToRotateFlip(rotation));

                // If we have segmented objects loaded for the recording, delete any regions found & store the regioning be the segmented objects as regioning
                if (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0)
                {
                    // need this to refresh regionsets derived from segmented objects
                    if (imageControl.UseSegmnetedObjectsAsAmpRegion) 
                    {
                        // A region set built from segmented objects gets empty XML here instead of
                        // the rotated set.
                        rotAmpRegXml = imageControl.AnnotationContainer.EmptyRegionSetXml(enRegionSetType.Amplification);
                    }
                    if (imageControl.UseSegmnetedObjectsAsMapRegion)
                    {
                        rotMapRegXml = imageControl.AnnotationContainer.EmptyRegionSetXml(enRegionSetType.Mapping);
                    }
                    if (imageControl.UseSegmnetedObjectsAsMapRegionUncal)
                    {
                        rotMapRegUncalXml = imageControl.AnnotationContainer.EmptyRegionSetXml(enRegionSetType.Mapping_Uncal);
                    }

                    rotSegObjXml = SegmentedObjectManager.Instance.EmptySegmentedObjectsXml(); 
                }

                rotAnnotXml = imageControl.AnnotationContainer.RotateAnnotations(Helpers.FrameOrientationToRotateFlip(rotation));
                return enResult.Success;
            }
            else
            {
                // Need to be sure the image file is closed
                if (_imageFileAccess_Out != null)
                {
                    // Any result other than a finished rotation, including a partly written file,
                    // removes the output recording.
                    _imageFileAccess_Out.DeleteCurrentRecording(true);
                }

                if (dr == DialogResult.Abort)
                {
                    return enResult.Abort;
                }
                else
                {
                    return enResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Requests cancellation from outside the dialog; PerformRotate then returns Abort instead
        /// of Cancel. The worker stops at the start of its next frame.
        /// </summary>
        public void AbortRotateRecording()
        {
            _externalAbort = true;
            _processThread.CancelAsync();
        }

        // This event handler is where the actual work of converting the current frame is done.
        private void ProcessFrames(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker thread = sender as BackgroundWorker;

            int processedOperations = 0;

            // The input count uses the full input size, the output count the cropped and possibly
            // swapped size; they differ only when cropping removed pixels.
            int numInWords = _inRecProps.Width * _inRecProps.Height;
            int numOutWords = _outRecProps.Width * _outRecProps.Height;

            // One input buffer is reused for every frame; ReadImageWords overwrites it each time.
            UInt16[] inputImageWords = new UInt16[numInWords];
            
            uint frameIndex;
            DateTime timeStamp = default(DateTime);
            for (frameIndex = 0; frameIndex < _inRecProps.TotalNumImages; frameIndex++)
            {
                // Cancellation is checked only between frames, so a frame in progress is always
                // finished and written first.
                if (thread.CancellationPending == true)
                {
                    // frameIndex equals the number of frames already added: a cancel seen at index
                    // 10 closes the file with frames 0 to 9.
                    e.Cancel = true;

                    // Need to be sure the image file is closed
                    _imageFileAccess_Out.UpdateAndCloseImageFile(frameIndex);

                    return;
                }

                // Read in the frame data
                _imageFileAccess_In.ReadImageWords(frameIndex, _inRecProps, out timeStamp, inputImageWords, false);

                // Put the UInt16 frame into a bitmap
                Bitmap bitmap = new Bitmap(_inRecProps.Width, _inRecProps.Height, PixelFormat.Format16bppGrayScale);

                // Locks a portion of a Bitmap object into system memory for reading or writing.
                Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format16bppGrayScale);

                // Marshal.Copy has no overload for UInt16 arrays, so words are cast to Int16; the
                // cast keeps the bit pattern, 40000 becoming -25536, and is undone after rotation.
                Int16[] signedWords = Array.ConvertAll(inputImageWords, item => (Int16)item);

                // Copy unsigned 16-bit buffer to the bitmap.
                IntPtr scan0Pointer = bitmapData.Scan0;
                // Copied one row at a time because Stride is rounded up to four bytes, so rows
                // carry padding when Width * 2 is not a multiple of four.
                for (int row = 0; row < _inRecProps.Height; row++)
                {
                    Marshal.Copy(signedWords, row * _inRecProps.Width, new IntPtr(scan0Pointer.ToInt64() + (long)row * bitmapData.Stride), _inRecProps.Width);
                }
                bitmap.UnlockBits(bitmapData);

                // Apply crop if needed // Instantiate a new bitmap with the new content cropped
                if (_cropNeeded)
                {
                    // Clone keeps the top-left area, dropping the leftover right-hand columns and
                    // bottom rows.
                    Bitmap croppedBitmap = bitmap.Clone(new Rectangle(0, 0, _cropWidth, _cropHeight), bitmap.PixelFormat);
                    bitmap.Dispose();
                    bitmap = croppedBitmap;
                }

                // Rotate the bitmap.
                bitmap.RotateFlip(Helpers.FrameOrientationToRotateFlip(_rotation));

                // Get the processed bitmap frame
                rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format16bppGrayScale);

                // Copy the signed 16-bit bitmap buffer from the bitmap into a signed 16-bit word array
                Int16[] signedOutputWords = new Int16[numOutWords];
                scan0Pointer = bitmapData.Scan0;
                // One contiguous copy is enough because the output width is always a multiple of
                // four, so each row of 2-byte pixels fills the stride with no padding.
                Marshal.Copy(scan0Pointer, signedOutputWords, 0, numOutWords);
                bitmap.UnlockBits(bitmapData);

                // Convert the Int16 buffer to UInt16 and save to a file
                UInt16[] outputImageWords = Array.ConvertAll(signedOutputWords, item => (UInt16)item);

                byte[] imageData = null;
                // Frames are packed back at the input's depth: 8-bit input gives 8-bit bytes, and
                // every other format uses the twelve-bit packing.
                if (_inRecProps.ImageFormat == enImageFormat.Eight)
                {
                    imageData = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEight((UInt16)bitmap.Width, (UInt16)bitmap.Height, outputImageWords);
                }
                else
                {
                    imageData = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesTwelve((UInt16)bitmap.Width, (UInt16)bitmap.Height, outputImageWords);
                }
                
                bitmap.Dispose();

                // Each output frame keeps its source frame's index and timestamp.
                _imageFileAccess_Out.AddImage(new QUAVIREX_Image(imageData, frameIndex, timeStamp), false);

                processedOperations++;
                UpdateProgress(processedOperations, thread);
            }

            // Reached only when no cancellation was seen, so the file is closed with the full
            // frame count.
            _imageFileAccess_Out.UpdateAndCloseImageFile(_inRecProps.TotalNumImages);

            return;
        }

        private void UpdateProgress(int processed, BackgroundWorker worker)
        {
            // Example: with 250 frames, 3 done gives 1.2, truncated to 1 and reported; 4 done
            // gives 1.6, still 1, so nothing new is sent.
            int percentComplete = (int)((processed / (double)_totalOperations) * 100);
            if (percentComplete > _currentPercentComplete)
            {
                _currentPercentComplete = percentComplete;
                // Keeps the reported value within the progress bar's 0 to 100 range.
                if (_currentPercentComplete <= 100)
                {
                    worker.ReportProgress(_currentPercentComplete);
                }
            }
        }


        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarRotate.Value = e.ProgressPercentage;
        }

        private void processFrames_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in ProcessFrames arrives here; it is shown and treated as a
            // cancel, so PerformRotate deletes the output.
            if (e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Recording Rotate Error");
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
                DialogResult = DialogResult.OK;
            }

            // Setting DialogResult ends the modal ShowDialog in PerformRotate; Hide then takes the
            // window off screen.
            Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Only requests cancellation; the dialog closes once the worker ends and the
            // completion handler sets DialogResult.
            _processThread.CancelAsync();
        }

        private void RotateRecordingProcessing_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            // A close while the worker runs is refused and turned into a cancel request, so the
            // output is never left open by the window going away.
            if (_processThread.IsBusy == true)
            {
                _processThread.CancelAsync();
                e.Cancel = true;
            }
            // Sleep control.
            NativeMethods.AllowSleep();
        }

        /// <summary>
        /// Sleep is blocked while the dialog is shown and allowed again in FormClosing.
        /// </summary>
        private void RotateRecordingProcessing_Load(object sender, EventArgs e)
        {
            // Sleep control.
            NativeMethods.PreventSleep();
        }
        #region Windows Form Designer generated code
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


        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            progressBarRotate = new System.Windows.Forms.ProgressBar();
            buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(82, 29);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(145, 13);
            label1.TabIndex = 0;
            label1.Text = "Rotating Current Recording...";
            // 
            // progressBarRotate
            // 
            progressBarRotate.Location = new System.Drawing.Point(67, 65);
            progressBarRotate.Name = "progressBarRotate";
            progressBarRotate.Size = new System.Drawing.Size(181, 23);
            progressBarRotate.TabIndex = 1;
            // 
            // buttonCancel
            // 
            buttonCancel.Location = new System.Drawing.Point(120, 110);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
            // 
            // RotateRecordingProcessing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(314, 145);
            this.Controls.Add(buttonCancel);
            this.Controls.Add(progressBarRotate);
            this.Controls.Add(label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RotateRecordingProcessing";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rotate Recording";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RotateRecordingProcessing_FormClosing);
            this.Load += new System.EventHandler(this.RotateRecordingProcessing_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
