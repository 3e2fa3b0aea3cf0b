using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using ImageAccess;

namespace RecordingViewer
{
    /// <summary>
    /// Provides UI feedback to user concerning frame export progress. Every frame is written as a
    /// PNG (8-bit grey or 24-bit RGB) with its pixel values multiplied by the amplification factor.
    /// </summary>
    public class ExportFrames : Form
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

        private double _ampFactor;

        private int _bitDepth;

        /// <summary>
        /// Constructor for ExportFrames class
        /// </summary>
        public ExportFrames()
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
        /// <param name="ampFactor">Multiplies every pixel value</param>
        /// <param name="bitDepth">Bits per pixel of the images: 8 or 24</param>
        public void PerformExport(ImageFileAccess imageFileAccess, RecordingProperties recProps, string filename, double ampFactor, int bitDepth)
        {
            _imageFileAccess = imageFileAccess; _recProps = recProps;
            _ampFactor = ampFactor;
            _bitDepth = bitDepth;

            if ((_bitDepth != 8) && (_bitDepth != 24))
            {
                MessageBox.Show("Invalid Bit Depth\n");
                return;
            }

            progressBarPreparing.Value = 0;

            // The frames go to a folder named after the recording, relative to the current
            // directory, as the video export does: "run1.quavirex" gives "run1\run1_00000.png".
            _strDirectory = Path.GetFileNameWithoutExtension(filename);
            if (!Directory.Exists(_strDirectory))
            {
                Directory.CreateDirectory(_strDirectory);
            }

            _processThread.RunWorkerAsync();
            ShowDialog();
        }

        /// <summary>
        /// Worker thread to read, scale and write the frames
        /// </summary>
        private void ProcessImages(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int lastPercentProgress = 0;
            int width = _recProps.Width, height = _recProps.Height;
            byte[] pixels = new byte[width * height];

            for (uint imgNumber = 0; imgNumber < _recProps.TotalNumImages; imgNumber++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                _imageFileAccess.ReadImage(imgNumber, _recProps, out DateTime timestamp, out ushort[] imageData, false);

                // The words hold 12-bit values; amplified and brought to 8 bits, clipped at 255.
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = (byte)Math.Min(255, (int)Math.Round(imageData[i] * _ampFactor) >> 4);
                }

                string strFrameName = Path.Combine(_strDirectory, $"{_strDirectory}_{imgNumber:D5}.png");
                using (Bitmap bmp = (_bitDepth == 8) ? ImageFileAccess.BuildBitmap((ushort)width, (ushort)height, pixels) : BuildRgbBitmap(width, height, pixels))
                {
                    bmp.Save(strFrameName, ImageFormat.Png);
                }

                int percentProgress = (int)((float)(imgNumber + 1) / (float)_recProps.TotalNumImages * 100);
                if (percentProgress != lastPercentProgress)
                {
                    lastPercentProgress = percentProgress;
                    worker.ReportProgress(lastPercentProgress);
                }
            }
        }

        /// <summary>
        /// Grey values into the three channels of a 24-bit bitmap
        /// </summary>
        private static Bitmap BuildRgbBitmap(int width, int height, byte[] pixels)
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[data.Stride];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    row[3 * x] = row[3 * x + 1] = row[3 * x + 2] = pixels[y * width + x];
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// Simple function for progress bar update
        /// </summary>
        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarPreparing.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Simple function to indicate that the export is complete.
        /// </summary>
        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.DialogResult = DialogResult.Abort;
                MessageBox.Show(e.Error.Message, "Error in ExportFrames.processImages_RunWorkerCompleted");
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
            label1.Location = new System.Drawing.Point(109, 29);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(95, 13);
            label1.TabIndex = 0;
            label1.Text = "Exporting Frames...";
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
            // ExportFrames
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
            Name = "ExportFrames";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Exporting Frames";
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
