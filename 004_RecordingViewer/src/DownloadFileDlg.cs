/*
 * Dialog that shows a version, a date and a file URL passed in by SetProperties, downloads that
 * URL into the user's Downloads folder when Download is clicked, and lets Launch start the saved
 * file. SetProperties must run before Download, because it supplies the URL in _strFile. The
 * Launch button is disabled at the start of each download and re-enabled only by Completed after a
 * successful transfer, while ProgressChanged drives the progress bar in between.
 */
#nullable disable
using System;
using System.Windows.Forms;
using System.Net;

namespace RecordingViewer
{
    public class DownloadFileDlg : Form
    {
        private string _strVersion;
        private string _strDate;
        private string _strFile;
        private string _strDownloadedFile;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonDownload;
        private System.Windows.Forms.Label labelFile;
        private System.Windows.Forms.Label labelLatestVersion;
        private System.Windows.Forms.Label labelMaintDate;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label labelDownloadedFile;
        private System.Windows.Forms.Button buttonLaunch;

        public DownloadFileDlg()
        {
            InitializeComponent();
        }

        public void SetProperties(String strVersion, String strDate, String strFile)
        {
            _strVersion = strVersion;
            _strDate = strDate;
            _strFile = strFile;

            labelLatestVersion.Text = strVersion;
            labelMaintDate.Text = strDate;
            labelFile.Text = strFile;

            String userProfile = Environment.ExpandEnvironmentVariables("%userprofile%");
            // The target keeps only the last segment of the URL, so a URL ending in
            // /tools/setup.exe is saved as setup.exe under %userprofile%\Downloads.
            _strDownloadedFile = System.IO.Path.Combine(userProfile, "Downloads", System.IO.Path.GetFileName(_strFile));
        }

        private void buttonDownload_Click(object sender, EventArgs e)
        {
            // The path is rebuilt from _strFile the same way SetProperties builds it, so the label
            // and Launch refer to the file this download writes.
            String userProfile = Environment.ExpandEnvironmentVariables("%userprofile%");
            _strDownloadedFile = System.IO.Path.Combine(userProfile, "Downloads", System.IO.Path.GetFileName(_strFile ));

            WebClient webClient = new WebClient();
            webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Completed);
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
            // Launch stays off until Completed confirms the transfer finished, so a partly written
            // file cannot be started.
            buttonLaunch.Enabled = false;
            webClient.DownloadFileAsync(new Uri(_strFile), _strDownloadedFile);
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100, which matches the progress bar's default
            // Minimum and Maximum.
            progressBar.Value = e.ProgressPercentage;
        }

        private void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A failed or cancelled download leaves Launch disabled and the downloaded-file label
            // unchanged.
            if (e.Error != null || e.Cancelled)
            {
                MessageBox.Show("Download failed.");
                return;
            }
            labelDownloadedFile.Text = _strDownloadedFile;
            buttonLaunch.Enabled = true;
        }

        private void buttonLaunch_Click(object sender, EventArgs e)
        {
            // Starts the downloaded file as a process and then exits the whole application. If the
            // file is no longer there, only a message is shown.
            if (System.IO.File.Exists(_strDownloadedFile))
            {
                System.Diagnostics.Process.Start(_strDownloadedFile);
                Application.Exit();
            }
            else
            {
                MessageBox.Show("Download file doesn't exist.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonDownload = new System.Windows.Forms.Button();
            this.labelFile = new System.Windows.Forms.Label();
            this.labelLatestVersion = new System.Windows.Forms.Label();
            this.labelMaintDate = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.label4 = new System.Windows.Forms.Label();
            this.labelDownloadedFile = new System.Windows.Forms.Label();
            this.buttonLaunch = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Latest Version: ";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(25, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(147, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Maintenance Date Required: ";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(25, 82);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "File URL: ";
            // 
            // buttonDownload
            // 
            this.buttonDownload.Location = new System.Drawing.Point(28, 117);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(75, 23);
            this.buttonDownload.TabIndex = 3;
            this.buttonDownload.Text = "Download";
            this.buttonDownload.UseVisualStyleBackColor = true;
            this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
            // 
            // labelFile
            // 
            this.labelFile.AutoSize = true;
            this.labelFile.Location = new System.Drawing.Point(180, 82);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(13, 13);
            this.labelFile.TabIndex = 4;
            this.labelFile.Text = "?";
            // 
            // labelLatestVersion
            // 
            this.labelLatestVersion.AutoSize = true;
            this.labelLatestVersion.Location = new System.Drawing.Point(180, 25);
            this.labelLatestVersion.Name = "labelLatestVersion";
            this.labelLatestVersion.Size = new System.Drawing.Size(13, 13);
            this.labelLatestVersion.TabIndex = 5;
            this.labelLatestVersion.Text = "?";
            // 
            // labelMaintDate
            // 
            this.labelMaintDate.AutoSize = true;
            this.labelMaintDate.Location = new System.Drawing.Point(180, 53);
            this.labelMaintDate.Name = "labelMaintDate";
            this.labelMaintDate.Size = new System.Drawing.Size(13, 13);
            this.labelMaintDate.TabIndex = 6;
            this.labelMaintDate.Text = "?";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(125, 117);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(100, 23);
            this.progressBar.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(25, 157);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(92, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Downloaded File: ";
            // 
            // labelDownloadedFile
            // 
            this.labelDownloadedFile.AutoSize = true;
            this.labelDownloadedFile.Location = new System.Drawing.Point(142, 157);
            this.labelDownloadedFile.Name = "labelDownloadedFile";
            this.labelDownloadedFile.Size = new System.Drawing.Size(13, 13);
            this.labelDownloadedFile.TabIndex = 9;
            this.labelDownloadedFile.Text = "?";
            // 
            // buttonLaunch
            // 
            this.buttonLaunch.Location = new System.Drawing.Point(28, 186);
            this.buttonLaunch.Name = "buttonLaunch";
            this.buttonLaunch.Size = new System.Drawing.Size(75, 23);
            this.buttonLaunch.TabIndex = 10;
            this.buttonLaunch.Text = "Launch";
            this.buttonLaunch.UseVisualStyleBackColor = true;
            this.buttonLaunch.Click += new System.EventHandler(this.buttonLaunch_Click);
            // 
            // DownloadFileDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.buttonLaunch);
            this.Controls.Add(this.labelDownloadedFile);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelMaintDate);
            this.Controls.Add(this.labelLatestVersion);
            this.Controls.Add(this.labelFile);
            this.Controls.Add(this.buttonDownload);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "DownloadFileDlg";
            this.Text = "DownloadFileDlg";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
