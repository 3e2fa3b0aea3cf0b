using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using ImageAccess;
using QUAVIREX.Shared.Controls;

namespace RecordingViewer
{
    /// <summary>
    /// Provides UI feedback to user concerning export progress.
    /// </summary>
    public class ExportTimes : Form
    {
        /// <summary>
        /// Label the write path of the export
        /// </summary>
        private string _strDirectory = "Export";

        /// <summary>
        /// _processThread is the thread that supports asynchronous progress bar updates
        /// </summary>
        private BackgroundWorker _processThread;

        /// <summary>
        /// _imageFileAccess provides the actual read file access
        /// </summary>
        private ImageFileAccess _imageFileAccess;

        /// <summary>
        /// _recProps is the class containing all of the recording properties
        /// </summary>
        private RecordingProperties _recProps;
        private string _strFilename;

        /// <summary>
        /// Constructor for ExportTimes class
        /// </summary>
        public ExportTimes()
        {
            InitializeComponent();
            _processThread = new BackgroundWorker();

            _processThread.ProgressChanged += ProgressUpdate;
            _processThread.DoWork += ProcessImages;
            _processThread.RunWorkerCompleted += processImages_RunWorkerCompleted;
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Public method to support all read and export
        /// </summary>
        /// <param name="imageFileAccess">Image file access for this action</param>
        /// <param name="recProps">Recording properties for this action</param>
        /// <param name="filename">File name to read</param>
        public void PerformExport(ImageFileAccess imageFileAccess, RecordingProperties recProps, string filename)
        {
            _imageFileAccess = imageFileAccess; _recProps = recProps;

            progressBarPreparing.Value = 0;
            if (!Directory.Exists(_strDirectory))
            {
                Directory.CreateDirectory(_strDirectory);
            }

            // The CSV takes the recording's base name and is placed in the relative Export
            // directory, so "run1.raw" becomes "Export\run1.csv".
            _strFilename = Path.Combine(_strDirectory, Path.GetFileNameWithoutExtension(filename) + ".csv");
            // Rows are appended one at a time in ProcessImages, so an earlier file must be removed
            // first or the new rows would follow the old ones.
            if (File.Exists(_strFilename))
            {
               File.Delete(_strFilename);
            }
            // The worker starts before ShowDialog, which blocks until RunWorkerCompleted sets
            // DialogResult and hides the form.
            _processThread.RunWorkerAsync();
            ShowDialog();   
        }

        /// <summary>
        /// Worker thread to read, process, and write frame buffers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessImages(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int imageCounter = 0;
            int lastPercentProgress = 0;

            uint imgNumber;

            //init the first timestamp to be used to calculated incremental time
            DateTime firstTimestamp;
            ushort[] imageData = null;
            // Frame 0 is read once ahead of the loop to fix the reference time, so the first row
            // always shows 0 ms.
            _imageFileAccess.ReadImage(0, _recProps, out firstTimestamp, out imageData, false);

            for ( imgNumber = 0; imgNumber < _recProps.TotalNumImages; imgNumber++ )
            {
                // Check for a cancel operation
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                DateTime timestamp;

                int percentProgress;
                try
                {
                    _imageFileAccess.ReadImage(imgNumber, _recProps, out timestamp, out imageData, false);

                    // Example: a frame 1.5 s after frame 0 differs by 15,000,000 ticks, written as
                    // 1500.
                    TimeSpan span = new TimeSpan(timestamp.Ticks - firstTimestamp.Ticks);

                    // The file is opened and closed again for each frame, so rows written before a
                    // cancel or failure stay on disk.
                    using (StreamWriter outResults = new StreamWriter(_strFilename, true))
                    {
                        outResults.WriteLine(imgNumber.ToString() + "," + span.TotalMilliseconds.ToString() + ",");
                    }
                }
                catch (Exception except)
                {
                    MessageBox.Show("error converting file\n" + except.ToString());
                }

                Interlocked.Increment(ref imageCounter);
                // Example: 250 of 1000 frames gives 25; progress is reported only when the whole
                // percentage changes, so at most about 100 reports are made whatever the frame
                // count.
                percentProgress = (int)((float)imageCounter / (float)_recProps.TotalNumImages * 100);
                if (percentProgress != lastPercentProgress)
                {
                    lastPercentProgress = percentProgress;
                    worker.ReportProgress(lastPercentProgress);
                }
            }
        }

        /// <summary>
        /// Simple function for progress bar update
        /// </summary>
        /// <param name="sender">Thread sender</param>
        /// <param name="e">Progress change information</param>
        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarPreparing.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Simple function to indicate that the export is complete.
        /// </summary>
        /// <param name="sender">Thread sender</param>
        /// <param name="e">RunWorkerComplete event</param>
        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // First, handle the case where an exception was thrown.
            if (e.Error != null)
            {
                // The return skips Hide, so on error the dialog stays open after the message.
                this.DialogResult = DialogResult.Abort;
                MessageBox.Show(e.Error.Message, "Error in ExportTimes.processImages_RunWorkerCompleted");
                return;
            }
            else if (e.Cancelled)
            {
                this.DialogResult = DialogResult.Abort;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }

            this.Hide();
        }

        /// <summary>
        /// Cancels the export
        /// </summary>
        /// <param name="sender">UI sender</param>
        /// <param name="e">EventArgs</param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _processThread.CancelAsync();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            progressBarPreparing = new System.Windows.Forms.ProgressBar();
            buttonCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(84, 29);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(147, 13);
            label1.TabIndex = 0;
            label1.Text = "Exporting timestamps to csv...";
            // 
            // progressBarPreparing
            // 
            progressBarPreparing.Location = new System.Drawing.Point(67, 65);
            progressBarPreparing.Name = "progressBarPreparing";
            progressBarPreparing.Size = new System.Drawing.Size(181, 23);
            progressBarPreparing.TabIndex = 1;
            // 
            // buttonCancel
            // 
            buttonCancel.Location = new System.Drawing.Point(120, 110);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // ExportTimes
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.SystemColors.ControlLightLight;
            ClientSize = new System.Drawing.Size(314, 145);
            Controls.Add(buttonCancel);
            Controls.Add(progressBarPreparing);
            Controls.Add(label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExportTimes";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Exporting Timestamps";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBarPreparing;
        private System.Windows.Forms.Button buttonCancel;

        #endregion
    }

    /// <summary>
    /// Provides UI feedback to user concerning video file save progress.
    /// </summary>
    public class ExportVideo : Form
    {
        /// <summary>
        /// _processThread is the thread that supports asynchronous progress bar updates
        /// </summary>
        private BackgroundWorker _processThread;

        /// <summary>
        /// _imageFileAccess provides the actual read file access
        /// </summary>
        private ImageFileAccess _imageFileAccess;

        /// <summary>
        /// _recProps is the class containing all of the recording properties
        /// </summary>
        private RecordingProperties _recProps;
        
        private string _strDirectory;

        private int _bitDepth;

        private bool _contrastAdjust;

        /// <summary>
        /// Constructor for ExportVideo class
        /// </summary>
        public ExportVideo()
        {
            InitializeComponent();
            _processThread = new BackgroundWorker();

            _processThread.ProgressChanged += ProgressUpdate;
            _processThread.DoWork += ProcessImages;
            _processThread.RunWorkerCompleted += processImages_RunWorkerCompleted;
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Public method to support all read and export
        /// </summary>
        /// <param name="imageFileAccess">Image file access for this action</param>
        /// <param name="recProps">Recording properties for this action</param>
        /// <param name="filename">File name to read</param>
        public void PerformExport(ImageFileAccess imageFileAccess, RecordingProperties recProps, string filename, int bitDepth, bool contrastAdjust)
        {
            _imageFileAccess = imageFileAccess; _recProps = recProps;

            _bitDepth = bitDepth;
             _contrastAdjust = contrastAdjust;

            progressBarPreparing.Value = 0;
            buttonCancel.Text = "Cancel";
            label1.Text = "Exporting Video...";
        
            // Only depths 8 through 12 are accepted; anything else shows a message and returns
            // before the worker starts or the dialog opens.
            if (( _bitDepth != 8 ) && ( _bitDepth != 9 ) && ( _bitDepth != 10 ) && ( _bitDepth != 11 ) && ( _bitDepth != 12 ))
            {
                MessageBox.Show("Invalid Bit Depth\n");
                return ;
            }
 
            _strDirectory = Path.GetFileNameWithoutExtension(filename);

            if (!Directory.Exists(_strDirectory))
            {
                Directory.CreateDirectory(_strDirectory);
            }

            _processThread.RunWorkerAsync();
            ShowDialog();   
        }

       /// <summary>
        /// Worker thread to read, process, and write frame buffers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProcessImages(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int imageCounter = 0;
            int lastPercentProgress = 0;

            var stopWatch = new Stopwatch();
            stopWatch.Start();

            // The timeout is raised for the whole export and put back after the try block, so
            // RestoreMutexTimeout runs even when encoding throws.
            _imageFileAccess.SetMutextTimeout(100000);

            LosslessEncoder encoder = null;

            try
            {
                string strOutVideoName = Path.Combine(_strDirectory, _strDirectory + ".mp4");

                // The output goes to a file named after the directory, inside that directory,
                // relative to the current working directory; for a recording "run1.raw" this is
                // "run1\run1.mp4".
                encoder = new LosslessEncoder(_recProps.Width, _recProps.Height, _bitDepth, strOutVideoName);
                if ( encoder.Ready() == false)
                {
                    throw new InvalidOperationException("Unable to instantiate lossless encoder");
                }
                
                uint imageNumber;

                for (imageNumber = 0; imageNumber < _recProps.TotalNumImages; imageNumber++)
                {
                    DateTime timestamp;
                    ushort[] imageData = null;

                    // Check for a cancel operation
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    _imageFileAccess.ReadImage(imageNumber, _recProps, out timestamp, out imageData, false);

                    // Equalization rewrites imageData in place, so it must run after ReadImage and
                    // before the frame goes to the encoder.
                    if ( _contrastAdjust)
                    {
                        float[] cdf = calculateCDF ( imageData );

                         // The shift is 12 minus the bit depth, so it is 4 for 8-bit output and 0
                         // for 12-bit; PerformExport keeps the depth within 8 to 12, so the shift
                         // is never negative.
                         histogramEqualize ( imageData, cdf, _bitDepth, 12 - _bitDepth );
                    }

                    if ( encoder.EncodeFrame(imageData) == false)
                    {
                        break;
                    }

                    Interlocked.Increment (ref imageCounter);
                    int percentProgress = (int)((float)imageCounter / (float)_recProps.TotalNumImages * 100);
                    if ( percentProgress != lastPercentProgress)
                    {
                        lastPercentProgress = percentProgress;
                        worker.ReportProgress(lastPercentProgress);
                    }
                }

                // On an exception or a cancel, the finally block disposes the encoder instead.
                encoder.Dispose();
                encoder = null;

                // The loop leaves early through the cancel return, which skips this check, or
                // through a failed frame, which leaves imageNumber below TotalNumImages.
                if ( imageNumber < _recProps.TotalNumImages)
                {
                    throw new InvalidOperationException("Unable to encode video");
                }
             }
           catch ( Exception except)
           {
                MessageBox.Show("error converting file\n" + except.ToString());
           }
           finally
           {
                if ( encoder != null)
                {
                    encoder.Dispose();
                }
           }

            _imageFileAccess.RestoreMutexTimeout();

            stopWatch.Stop();
            // A non-null UserState is the signal ProgressUpdate uses to show the elapsed time and
            // relabel the button to "OK"; this is reported on success, failure and catch alike,
            // but not on cancel, which returns before it.
            worker.ReportProgress(lastPercentProgress, $"Time = {stopWatch.ElapsedMilliseconds}ms");

        }

        /// <summary>
        /// Simple function for progress bar update
        /// </summary>
        /// <param name="sender">Thread sender</param>
        /// <param name="e">Progress change information</param>
        private void ProgressUpdate(object sender, ProgressChangedEventArgs e )
        {
            progressBarPreparing.Value = e.ProgressPercentage;
            if (e.UserState != null)
            {
                label1.Text = e.UserState.ToString();
                buttonCancel.Text = "OK";
            }


        }

        /// <summary>
        /// Simple function to indicate that the export is complete.
        /// </summary>
        /// <param name="sender">Thread sender</param>
        /// <param name="e">RunWorkerComplete event</param>
        private void processImages_RunWorkerCompleted(object sender,RunWorkerCompletedEventArgs e)
        {
            // First, handle the case where an exception was thrown.
            if (e.Error != null)
            {
                this.DialogResult = DialogResult.Abort;
                MessageBox.Show(e.Error.Message, "Error in ExportVideo.processImages_RunWorkerCompleted");
                this.Hide();
            }
            else if (e.Cancelled)
            {
                this.DialogResult = DialogResult.Abort;
                this.Hide();
            }
 
        }

        /// <summary>
        /// Cancels the export
        /// </summary>
        /// <param name="sender">UI sender</param>
        /// <param name="e">EventArgs</param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _processThread.CancelAsync();
            this.DialogResult = DialogResult.Cancel;   // Mono ends a modal loop on DialogResult, not on Hide
            this.Hide();
         }

        /// <summary>
        /// Counts how many pixels hold each 16-bit value; the array covers the full ushort range,
        /// so any pixel value is a valid index.
        /// </summary>
        private int[] calculateHistogram(ushort[] framePixels)
        {
            Boolean useMultithreading = true;
            var options = new ParallelOptions { MaxDegreeOfParallelism = useMultithreading ? -1 : 1 };

            int[] histogram = new int[65536];

            Parallel.For ( 0, framePixels.Length, options, ( i, loopState )
            =>
            {
                // Parallel iterations can hit the same bin, so the increment must be atomic or
                // counts would be lost.
                Interlocked.Increment ( ref histogram [ framePixels [ i ] ] );
            });
 
            return histogram;
        }

        /// <summary>
        /// Builds a cumulative distribution over all 65536 possible pixel values, normalized so the
        /// last entry is 1.0. Example: a frame of four pixels valued 0, 0, 5, 9 gives cdf[0] = 0.5,
        /// cdf[1..4] = 0.5, cdf[5..8] = 0.75, cdf[9..] = 1.0.
        /// </summary>
        private float[] calculateCDF ( ushort[] framePixels )
        {
            Boolean useMultithreading = true;
            var options = new ParallelOptions { MaxDegreeOfParallelism = useMultithreading ? -1 : 1 };

            int[] histogram = calculateHistogram ( framePixels );
            
            float[] cdf = new float [ 65536 ];

            cdf [ 0 ] = histogram [ 0 ];
            for ( int i = 1; i < histogram.Length; i++ )
            {
                    cdf [ i ] = cdf [ i - 1 ] + histogram [ i ];
            }

            // The total equals the pixel count, since every pixel lands in exactly one bin; an
            // empty frame makes this zero and every entry becomes NaN.
            float sum = cdf [ cdf.Length - 1 ];

            Parallel.For ( 0, cdf.Length, options, (i, loopState )
                =>
            {
                cdf [ i ] = cdf [ i ] / sum;
            });

            return cdf;
        }

        /// <summary>
        /// Maps each pixel to its cumulative fraction scaled to 2^bitDepth, then shifts left by
        /// bitShift so the result sits in the same bit positions as 12-bit data. Example: bitDepth
        /// 8, bitShift 4, cdf 0.5 gives round(256 * 0.5) = 128, shifted to 2048.
        /// </summary>
        private void histogramEqualize ( ushort[] framePixels, float[] cdf, int bitDepth, int bitShift)
        {
            Boolean useMultithreading = true;
            var options = new ParallelOptions { MaxDegreeOfParallelism = useMultithreading ? -1 : 1 };

            // Each index is written by one iteration only and cdf is only read here, so the
            // parallel loop needs no locking.
            Parallel.For ( 0, framePixels.Length, options, (i, loopState) =>
            {
                if ( bitShift > 0)
                { 
                    // A cdf of 1.0 would yield 2^bitDepth, one past the largest value of that
                    // depth, so the result is capped at 2^bitDepth - 1 before the shift.
                    framePixels [ i ]  = (ushort)((ushort)Math.Min ( Math.Round ( (float)Math.Pow ( 2, bitDepth) * cdf [ framePixels [ i ] ] ), Math.Pow ( 2, bitDepth ) - 1 ) << bitShift);
                }
                else
                { 
                    // Reached only when bitShift is zero, that is bitDepth 12, so values run from
                    // 0 to 4095 without shifting.
                    framePixels [ i ] = (ushort)Math.Min ( Math.Round ( (float)Math.Pow ( 2, bitDepth )* cdf [ framePixels [ i ] ] ), Math.Pow ( 2, bitDepth ) - 1 );
                }
            });
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

                /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            progressBarPreparing = new System.Windows.Forms.ProgressBar();
            buttonCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(109, 29);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(90, 13);
            label1.TabIndex = 0;
            label1.Text = "Exporting Video...";
            // 
            // progressBarPreparing
            // 
            progressBarPreparing.Location = new System.Drawing.Point(67, 65);
            progressBarPreparing.Name = "progressBarPreparing";
            progressBarPreparing.Size = new System.Drawing.Size(181, 23);
            progressBarPreparing.TabIndex = 1;
            // 
            // buttonCancel
            // 
            buttonCancel.Location = new System.Drawing.Point(120, 110);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // ExportVideo
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.SystemColors.ControlLightLight;
            ClientSize = new System.Drawing.Size(314, 145);
            Controls.Add(buttonCancel);
            Controls.Add(progressBarPreparing);
            Controls.Add(label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExportVideo";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Exporting Video";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBarPreparing;
        private System.Windows.Forms.Button buttonCancel;

        #endregion
    }

    internal static class Extensions
    {
        /// <summary>
        /// Most Manufactured objects can be converted to json which is easier to view in debug.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToJson( this object value )
        {
            // Ignoring reference loops lets object graphs with back-references serialize instead
            // of throwing.
            Newtonsoft.Json.JsonSerializerSettings jsonSettings = new Newtonsoft.Json.JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore };

            return Newtonsoft.Json.JsonConvert.SerializeObject( value, Newtonsoft.Json.Formatting.Indented, jsonSettings );
        }
    }

    public class LosslessEncoder
    {
        [DllImport( "QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall ) ]
        public static extern IntPtr AV1LosslessEncoderConstructor( int width, int height, int bitDepth);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void AV1LosslessEncoderDestructor( IntPtr pObj);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe Int32 AV1LosslessEncoderEncodeFrame( IntPtr pObj, ushort* frame);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 AV1LosslessEncoderOpenFile( IntPtr pObj, [MarshalAs(UnmanagedType.LPWStr)]string filename);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool AV1LosslessEncoderStatusReady(IntPtr pObj);
        
        /// <summary>
        /// The instance pointer from the constructor is passed to OpenFile as is; callers learn of
        /// failure only through Ready.
        /// </summary>
        public LosslessEncoder(int width, int height, int bitDepth, string filename)
        {
            _unmanagedInstance = AV1LosslessEncoderConstructor( width, height, bitDepth );

            AV1LosslessEncoderOpenFile( _unmanagedInstance, filename );
        }

        /// <summary>
        /// Frees the native instance but leaves the pointer in place, so the object must not be
        /// used after this call.
        /// </summary>
        public void Dispose()
        {
            IntPtr localReference = _unmanagedInstance;
            AV1LosslessEncoderDestructor(_unmanagedInstance);
        }

        public bool Ready ()
        {
            IntPtr localReference = _unmanagedInstance;
            return ( AV1LosslessEncoderStatusReady(_unmanagedInstance ) );
       }

        public unsafe bool EncodeFrame ( ushort[] frame)
        { 
            // Pinning keeps the array from moving while native code reads it; the native side
            // assumes the frame holds Width times Height values.
            fixed ( ushort* pFixed = frame)
            { 
                 IntPtr localReference = _unmanagedInstance;
                 return ( AV1LosslessEncoderEncodeFrame(_unmanagedInstance, pFixed ) != 0 );
            }
        }

        private IntPtr _unmanagedInstance;
    }

    public class ExportVideoSpecification : Form
    {
        public ExportVideoSpecification()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws a FormatException when the text is not an integer; the range is checked later in
        /// ExportVideo.PerformExport.
        /// </summary>
        public int GetBitDepth()
        {
             return ( Convert.ToInt32(textBoxBitDepth.Text));
        }

        public bool GetContrastAdjust()
        {
            if ( checkBoxContrast.Checked )
            {
                return ( true);
            }

            return ( false);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            buttonOK = new System.Windows.Forms.Button();
            buttonCancel = new System.Windows.Forms.Button();
            textBoxBitDepth = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            checkBoxContrast = new System.Windows.Forms.CheckBox();
            SuspendLayout();
            // 
            // buttonOK
            // 
            buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(54, 78);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new System.Drawing.Size(75, 23);
            buttonOK.TabIndex = 0;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(135, 78);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // textBoxBitDepth
            // 
            textBoxBitDepth.Location = new System.Drawing.Point(155, 29);
            textBoxBitDepth.Name = "textBoxBitDepth";
            textBoxBitDepth.Size = new System.Drawing.Size(55, 20);
            textBoxBitDepth.TabIndex = 3;
            textBoxBitDepth.Text = "8";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 32);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(84, 13);
            label1.TabIndex = 4;
            label1.Text = "Bit Depth (8-12):";
            // 
            // checkBoxContrast
            // 
            checkBoxContrast.AutoSize = true;
            checkBoxContrast.Location = new System.Drawing.Point(72, 55);
            checkBoxContrast.Name = "checkBoxContrast";
            checkBoxContrast.Size = new System.Drawing.Size(108, 17);
            checkBoxContrast.TabIndex = 5;
            checkBoxContrast.Text = "Contrast Equalize";
            checkBoxContrast.UseVisualStyleBackColor = true;
            // 
            // ExportVideoSpecification
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(241, 114);
            Controls.Add(checkBoxContrast);
            Controls.Add(label1);
            Controls.Add(textBoxBitDepth);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Name = "ExportVideoSpecification";
            Text = "VideoSpecification";
            ResumeLayout(false);
            PerformLayout();
        }


        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textBoxBitDepth;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxContrast;

    }
}
