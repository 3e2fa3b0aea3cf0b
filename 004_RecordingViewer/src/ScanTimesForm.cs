using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;

namespace RecordingViewer
{
    /// <summary>
    /// Scans the frame times of the open recording when it is shown (ScanFrameTimes), lists the
    /// expected frame time, the smallest and largest frame time and the dropped frames, and shows
    /// the frame times as plots (ScanFrametimesPlots).
    /// </summary>
    public class ScanTimesForm : Form
    {
        private ImageFileAccess _imageFileAccess;
        private RecordingProperties _recProps;
        private string _filename;
        private ScanFrameTimes _scan;
        private float[] _leftFrameTimes;
        private float[] _rightFrameTimes;

        public ScanTimesForm()
        {
            InitializeComponent();
            _scan = new ScanFrameTimes(null);
        }

        public void SetParamters(RecordingProperties recProps, ImageFileAccess imageFileAccess, string filename)
        {
            _recProps = recProps;
            _imageFileAccess = imageFileAccess;
            _filename = filename;
            Text = "Scan Times - " + System.IO.Path.GetFileName(filename);
        }

        private async void ScanTimesForm_Shown(object sender, EventArgs e)
        {
            var progress = new Progress<int>(value => progressBarScan.Value = Math.Max(0, Math.Min(100, value)));

            Result result = await _scan.PerformScan(_imageFileAccess, _recProps, progress);
            if (IsDisposed)
            {
                return;
            }

            if (result != Result.Success)
            {
                textBoxResults.Text = $"Scan {result}";
                return;
            }

            _scan.Results(out float expectedFrameTime,
                out _leftFrameTimes, out float leftAvg, out float leftMin, out float leftMax, out int leftDrops, out List<uint> leftDropIdx,
                out _rightFrameTimes, out float rightAvg, out float rightMin, out float rightMax, out int rightDrops, out List<uint> rightDropIdx);

            string text = $"Expected frame time: {expectedFrameTime:f3} ms\r\n" +
                          $"Min: {leftMin:f3} ms  Max: {leftMax:f3} ms\r\n" +
                          $"Frame drops: {leftDrops}";
            if (leftDropIdx != null && leftDropIdx.Count > 0)
            {
                text += $" (at {string.Join(", ", leftDropIdx)})";
            }
            if (_recProps.IsStereo)
            {
                text += $"\r\nRight min: {rightMin:f3} ms  max: {rightMax:f3} ms\r\nRight frame drops: {rightDrops}";
            }
            textBoxResults.Text = text;
            progressBarScan.Value = 100;
            buttonPlots.Enabled = true;
        }

        private void buttonPlots_Click(object sender, EventArgs e)
        {
            var plots = new ScanFrametimesPlots();
            plots.SetData(_recProps.TotalNumImages, _leftFrameTimes, _rightFrameTimes);
            plots.Show(this);
        }

        private void ScanTimesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _scan.Cancel();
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
            progressBarScan = new System.Windows.Forms.ProgressBar();
            textBoxResults = new System.Windows.Forms.TextBox();
            buttonPlots = new System.Windows.Forms.Button();
            buttonClose = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // progressBarScan
            // 
            progressBarScan.Location = new System.Drawing.Point(12, 12);
            progressBarScan.Name = "progressBarScan";
            progressBarScan.Size = new System.Drawing.Size(360, 23);
            progressBarScan.TabIndex = 0;
            // 
            // textBoxResults
            // 
            textBoxResults.Location = new System.Drawing.Point(12, 45);
            textBoxResults.Multiline = true;
            textBoxResults.Name = "textBoxResults";
            textBoxResults.ReadOnly = true;
            textBoxResults.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            textBoxResults.Size = new System.Drawing.Size(360, 100);
            textBoxResults.TabIndex = 1;
            textBoxResults.Text = "Scanning frame times...";
            // 
            // buttonPlots
            // 
            buttonPlots.Enabled = false;
            buttonPlots.Location = new System.Drawing.Point(216, 155);
            buttonPlots.Name = "buttonPlots";
            buttonPlots.Size = new System.Drawing.Size(75, 23);
            buttonPlots.TabIndex = 2;
            buttonPlots.Text = "Plots";
            buttonPlots.UseVisualStyleBackColor = true;
            buttonPlots.Click += buttonPlots_Click;
            // 
            // buttonClose
            // 
            buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonClose.Location = new System.Drawing.Point(297, 155);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new System.Drawing.Size(75, 23);
            buttonClose.TabIndex = 3;
            buttonClose.Text = "Close";
            buttonClose.UseVisualStyleBackColor = true;
            // 
            // ScanTimesForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(384, 190);
            Controls.Add(buttonClose);
            Controls.Add(buttonPlots);
            Controls.Add(textBoxResults);
            Controls.Add(progressBarScan);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ScanTimesForm";
            Text = "Scan Times";
            Shown += ScanTimesForm_Shown;
            FormClosing += ScanTimesForm_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBarScan;
        private System.Windows.Forms.TextBox textBoxResults;
        private System.Windows.Forms.Button buttonPlots;
        private System.Windows.Forms.Button buttonClose;
    }
}
