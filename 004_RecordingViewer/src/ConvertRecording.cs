using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using ImageAccess;
using LorraRex.Convert;
using QUAVIREX.Common;

namespace RecordingViewer
{
    /// <summary>
    /// Provides UI feedback to user while a 16-bit recording is written again as an 8-bit or
    /// 12-bit recording beside it ("run1.quavirex" gives "run1_8-bit.quavirex").
    /// </summary>
    public class ConvertRecording : Form
    {
        /// <summary>
        /// _processThread is the thread that supports asynchronous progress bar updates
        /// </summary>
        private BackgroundWorker _processThread;

        private ImageFileAccess _imageFileAccess;
        private ImageFileAccess _imageFileAccess_Out;
        private RecordingProperties _recProps;
        private RecordingProperties _recPropsOut;
        private string _strFilenameOut;

        public ConvertRecording()
        {
            InitializeComponent();
            _processThread = new BackgroundWorker();

            _processThread.ProgressChanged += ProgressUpdate;
            _processThread.DoWork += ProcessImages;
            _processThread.RunWorkerCompleted += processImages_RunWorkerCompleted;
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
            _imageFileAccess_Out = new ImageFileAccess();
        }

        /// <summary>
        /// Converts every frame and blocks in the progress dialog until it is done. DialogResult
        /// is OK when the whole recording was written, Abort otherwise.
        /// </summary>
        public void Process(ImageFileAccess imageFileAccess, RecordingProperties recProps, string filename, enImageFormat outputFormat)
        {
            _imageFileAccess = imageFileAccess; _recProps = recProps;

            _recPropsOut = new RecordingProperties(recProps);
            _recPropsOut.ImageFormat = outputFormat;

            _strFilenameOut = Path.Combine(Path.GetDirectoryName(filename),
                Path.GetFileNameWithoutExtension(filename) + "_" + ImageFileAccess.ImageFormatString(outputFormat) + Path.GetExtension(filename));

            progressBarPreparing.Value = 0;
            _processThread.RunWorkerAsync();
            ShowDialog();
        }

        /// <summary>
        /// Worker thread to read, convert and write the frames
        /// </summary>
        private void ProcessImages(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int lastPercentProgress = 0;
            ushort width = _recProps.Width, height = _recProps.Height;

            if (!_imageFileAccess_Out.InitializeImageFile(_strFilenameOut, _recPropsOut, false))
            {
                throw new IOException($"Unable to create {_strFilenameOut}");
            }

            uint imgNumber;
            for (imgNumber = 0; imgNumber < _recProps.TotalNumImages; imgNumber++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }

                _imageFileAccess.ReadImage(imgNumber, _recProps, out DateTime timestamp, out ushort[] imageData, false);

                // The words hold 12-bit values: 8-bit keeps the upper eight bits, 12-bit packs two
                // pixels into three bytes.
                byte[] bytes = (_recPropsOut.ImageFormat == enImageFormat.EightBit)
                    ? ConvertImageData.ConvertWordsSixteenToBytesEight(width, height, imageData)
                    : ConvertImageData.ConvertWordsSixteenToBytesTwelve(width, height, imageData);

                _imageFileAccess_Out.AddImage(new QUAVIREX_Image(bytes, imgNumber, timestamp), false);

                int percentProgress = (int)((float)(imgNumber + 1) / (float)_recProps.TotalNumImages * 100);
                if (percentProgress != lastPercentProgress)
                {
                    lastPercentProgress = percentProgress;
                    worker.ReportProgress(lastPercentProgress);
                }
            }

            _imageFileAccess_Out.UpdateAndCloseImageFile(imgNumber);
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarPreparing.Value = e.ProgressPercentage;
        }

        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.DialogResult = DialogResult.Abort;
                MessageBox.Show(e.Error.Message, "Error in ConvertRecording.processImages_RunWorkerCompleted");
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
        /// Cancels the conversion
        /// </summary>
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
            label1.Location = new System.Drawing.Point(100, 29);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(110, 13);
            label1.TabIndex = 0;
            label1.Text = "Converting Recording...";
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
            // ConvertRecording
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
            Name = "ConvertRecording";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Converting Recording";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBarPreparing;
        private System.Windows.Forms.Button buttonCancel;

        #endregion
    }
}
