/*
 * Modal progress dialog that opens the .mp4 stored in a folder named after a recording and decodes
 * it frame by frame on a background worker. It can also compare each decoded frame with the
 * matching source frame and write the decoded frames into a new recording file. PerformExport
 * stores the source access object, recording properties and options, starts the worker and then
 * blocks in ShowDialog. ProcessImages runs on the worker and reaches the UI only through
 * ReportProgress, which ProgressUpdate handles on the UI thread. The button requests cancellation,
 * which the loop checks once per frame.
 */
using ImageAccess;
using LorraRex;
using LorraRex.Convert;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace RecordingViewer
{
	public class TestVideo : System.Windows.Forms.Form
	{
        BackgroundWorker _processThread;
        ImageFileAccess _imageFileAccess;
        /// <summary>
        /// _imageFileAccess is supplied for each export by PerformExport, while this writer is
        /// created once in the constructor and reused for every export.
        /// </summary>
        ImageFileAccess _imageFileAccess_Out;
        RecordingProperties _recProps;
        /// <summary>
        /// The recording's file name without folder or extension. It names both a folder relative
        /// to the working directory and the files inside that folder.
        /// </summary>
        string _strDirectory;
        ushort[] _medianFrame;
        bool _accuracyTest;
        bool _writeQUAVIREX;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ProgressBar progressBarPreparing;
		private System.Windows.Forms.Button buttonCancel;    

		public TestVideo()
		{
			InitializeComponent();
            _processThread                      = new BackgroundWorker();
            _processThread.ProgressChanged      += new ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork               += new DoWorkEventHandler(ProcessImages);
            _processThread.RunWorkerCompleted   += new RunWorkerCompletedEventHandler(processImages_RunWorkerCompleted);
            // Both flags must be set, or CancelAsync and ReportProgress throw
            // InvalidOperationException.
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
            _imageFileAccess_Out = new ImageFileAccess();
		}

        public void PerformExport( 
            ImageFileAccess imageFileAccess,
            RecordingProperties recProps,
            string filename,
            bool accuracyTest,
            bool writeQUAVIREX)
        {
            _imageFileAccess    = imageFileAccess;
            _recProps           = recProps;
            _accuracyTest       = accuracyTest;
            _writeQUAVIREX           = writeQUAVIREX;

            buttonCancel.Text       = "Cancel";
            label1.Text             = "Testing Video...";
            progressBarPreparing.Value = 0;

            // Because the folder part is dropped, a filename of data\run1.rec gives the folder
            // run1, and the decoder later reads run1\run1.mp4.
            _strDirectory = Path.GetFileNameWithoutExtension(filename);
            if ( !Directory.Exists( _strDirectory ) )
            {
                Directory.CreateDirectory( _strDirectory );
            }

            
            // The worker starts before ShowDialog, which blocks until a handler hides the dialog
            // or sets DialogResult. Progress events raised meanwhile are posted to the UI thread
            // and run inside that modal loop.
            _processThread.RunWorkerAsync();
            ShowDialog();
        }

        private void ProcessImages(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int numCompleted = 0;

            double averageErr = 0.0;
            int lastPercent = 0;

            Stopwatch timer = new();

            // Stays false when no output was requested or initialisation failed, and then every
            // later write and close of the output is skipped.
            bool bCreatedQUAVIREXFile = false;

            // write image file in srcdir\\src.quavirex
            if (_writeQUAVIREX)
            {
                string fullPathOut = Path.Combine(_strDirectory, _strDirectory + ".quavirex");
                // The decoded frames are added 12-bit packed, so the header says 12-bit whatever the source.
                var recPropsOut = new RecordingProperties(_recProps) { ImageFormat = QUAVIREX.Common.enImageFormat.TwelveBit };
                bCreatedQUAVIREXFile = _imageFileAccess_Out.InitializeImageFile(fullPathOut, recPropsOut, false);
            }

            timer.Start();
            _imageFileAccess.SetMutextTimeout(10000);

            try
            {
                LosslessDecoder converter = new(Path.Combine(_strDirectory, _strDirectory + ".mp4"));

                // A size mismatch with the recording or a decoder that is not ready throws into
                // the catch below, so no frame is decoded.
                if ((converter._width != _recProps.Width) || (converter._height != _recProps.Height) || !converter.Ready())
                {
                    throw new InvalidOperationException("Unable to instantiate lossless decoder");
                }

                for (uint frame = 0; frame < _recProps.TotalNumImages; frame++)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        if (bCreatedQUAVIREXFile)
                        {
                            // Every earlier pass through the loop added one image, so the current
                            // frame index equals the number of images written so far.
                            _imageFileAccess_Out.UpdateAndCloseImageFile(frame);
                        }
                        return;
                    }

                    // rt is the source frame's timestamp and is reused for the written image.
                    _imageFileAccess.ReadImage(frame, _recProps, out DateTime rt, out ushort[] pixels, false);

                    ushort[] decodedPixels = new ushort[_recProps.Width * _recProps.Height];
                    if (!converter.DecodeFrame(decodedPixels))
                    {
                        // A false result ends the loop early, and the remaining frames are neither
                        // compared nor written.
                        break;
                    }

                    double errorAverage = 0.0;
                    if (_accuracyTest)
                    {
                        for (int i = 0; (i < _recProps.Width * _recProps.Height); ++i)
                        {
                            int err;
                            // The shift aligns both samples to the decoder's bit depth. With a
                            // 10-bit stream the shift is 2, so source 0x0FFE and decoded 0x0FFC
                            // both become 0x3FF and count as equal, while 12-bit streams are
                            // compared exactly.
                            ushort shift = (ushort)(12 - converter._bitDepth);
                            if (converter._bitDepth == 12)
                            {
                                err = Math.Abs(decodedPixels[i] - pixels[i]);
                            }
                            else
                            {
                                err = Math.Abs((decodedPixels[i] >> shift) - (pixels[i] >> shift));
                            }
                            errorAverage += err;
                        }
                    }

                    if (bCreatedQUAVIREXFile)
                    {
                        var newimage = ConvertImageData.ConvertWordsSixteenToBytesTwelve(
                            _recProps.Width, _recProps.Height,
                            decodedPixels);                            

                        QUAVIREX_Image quavirexImage = new QUAVIREX_Image(newimage, frame, rt);
                        _imageFileAccess_Out.AddImage(quavirexImage, false);
                    }

                    // Dividing the error sum by the pixel count gives this frame's mean. Without
                    // the accuracy test the sum stays 0, so nothing accumulates.
                    errorAverage /= (_recProps.Width * _recProps.Height);
                    averageErr += errorAverage;

                    Interlocked.Increment(ref numCompleted);
                    // For example, 3 of 200 frames gives 1.5, truncated to 1. Reporting only on a
                    // change keeps the worker to about one progress event per percent.
                    int percentComplete = (int)((float)numCompleted / _recProps.TotalNumImages * 100);

                    if (percentComplete != lastPercent)
                    {
                        lastPercent = percentComplete;
                        worker.ReportProgress(lastPercent);
                    }
                }
                converter.Dispose();
            }
            catch (Exception ex)
            {
                // Exceptions from opening or decoding are shown here and not rethrown, so the
                // worker still reaches the timing report and RunWorkerCompleted sees no Error for
                // them.
                MessageBox.Show("error converting file\n" + ex.ToString());
            }

            // Runs after success, failure or normal completion, but a cancel returns from inside
            // the loop and skips this restore; the output file is closed there instead.
            _imageFileAccess.RestoreMutexTimeout();
            timer.Stop();

            if (bCreatedQUAVIREXFile)
            {
                _imageFileAccess_Out.UpdateAndCloseImageFile(_recProps.TotalNumImages);
            }

            // The sum of per-frame means is divided by TotalNumImages, so two frames with means
            // 0.5 and 1.5 give 1.0. With zero frames the double division yields NaN.
            averageErr /= _recProps.TotalNumImages;

            if (_accuracyTest)
            {
                // The text state makes ProgressUpdate show the timing and change the button
                // caption to OK.
                worker.ReportProgress(lastPercent, "Time = " + timer.ElapsedMilliseconds.ToString() + "ms (Avg. Err. = " + averageErr + ")");
            }
            else
            {
                worker.ReportProgress(lastPercent, "Time = " + timer.ElapsedMilliseconds.ToString() + "ms");
            }
        }

        void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarPreparing.Value = e.ProgressPercentage;
            // Only the final report carries a text state; the per-percent reports just move the
            // bar.
            if( e.UserState != null )
            {
                label1.Text = e.UserState.ToString();
                buttonCancel.Text = "OK";
            }
        }

        void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error is set only by exceptions thrown outside the worker's try block, such as in
            // output file setup or in the final close.
            if (e.Error != null)
            {
                // Error occured.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in TestVideo.processImages_RunWorkerCompleted");
                Hide();
                return;
            }

            // On normal completion the dialog stays open, showing the timing text until the user
            // presses the button now captioned OK.
            if (e.Cancelled == true)
            {
                // Export was cancelled.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Hide();
            }
        }

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
            // CancelAsync only sets CancellationPending, and the worker stops at its next
            // per-frame check while the dialog closes without waiting. After a finished run the
            // same click just closes the dialog.
            _processThread.CancelAsync();
            DialogResult = System.Windows.Forms.DialogResult.Cancel;   // Mono ends a modal loop on DialogResult, not on Hide
            Hide();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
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
            this.label1.Location = new System.Drawing.Point(109, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Testing Video...";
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
            // TestVideo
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
            this.Name = "TestVideo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Testing Video";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion

	}
}
