/*
 * Runs FrfMapCalcs.RenderCube on a BackgroundWorker while a modal progress window stays open.
 * RenderCube starts the worker and then blocks in ShowDialog. The worker passes GetProgress into
 * the render as a callback, which forwards each value through ReportProgress so the bar updates on
 * the UI thread. When the worker finishes, the completion handler sets DialogResult, which ends
 * ShowDialog and decides the returned result. Cancel asks both the worker and the native render to
 * stop.
 */
using QUAVIREX.Shared.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RecordingViewer.ModalRevised
{
    public class FRFMapProgressDlg : Form
    {
        private BackgroundWorker _processThread;
        private FrfMapCalcs _frfMapCalcs;
        private FrfMapCalcs.callback _progressCallback;
        private BackgroundWorker bw;
        private DoWorkEventArgs _e;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ProgressBar progressBarStabilizing;
        private System.Windows.Forms.Label label1;

        public FRFMapProgressDlg( FrfMapCalcs FrfMapCalcs )
        {
            InitializeComponent();

            _frfMapCalcs = FrfMapCalcs;

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler( ProgressUpdate );
            _processThread.DoWork += new DoWorkEventHandler( ProcessFrames );
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler( processFrames_RunWorkerCompleted );

            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Called from the worker thread during the render. bw is assigned in ProcessFrames before
        /// RenderCube starts, and values must fit the bar's default 0 to 100 range or setting Value
        /// throws.
        /// </summary>
        public void GetProgress(int val)
        {
            bw.ReportProgress(val);
        }

        public void ProcessFrames(object sender, DoWorkEventArgs e)
        {
            _e = e;
            BackgroundWorker wrkrSender = sender as BackgroundWorker;

            bw = wrkrSender;

            // An exception that escapes DoWork is caught by BackgroundWorker and reaches the
            // completion handler as e.Error.
            try
            {
                _frfMapCalcs.RenderCube( GetProgress );
                // Cancellation is checked only after RenderCube returns. Setting e.Cancel makes
                // e.Cancelled true in the completion handler.
                if (wrkrSender.CancellationPending)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The worker is blocked inside the native RenderCube, so the render is stopped through
            // the native library as well.
            _processThread.CancelAsync();
            _frfMapCalcs.CancelRenderCube();
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            progressBarStabilizing.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the UI thread. Setting DialogResult on the modal form closes it: an error maps
        /// to Abort with a message box, cancellation to Cancel, and success to OK.
        /// </summary>
        private void processFrames_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                DialogResult = DialogResult.Abort;
                MessageBox.Show(e.Error.Message, "Image Stabilization Error");
                return;
            }
            else if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }

            this.Hide();
        }

        /// <summary>
        /// The worker is started before ShowDialog so it runs while the dialog blocks. Only OK
        /// yields eSuccess; Cancel or Abort both yield eError.
        /// </summary>
        public enResult RenderCube()
        {
            _processThread.RunWorkerAsync();

            if (this.ShowDialog() == DialogResult.OK)
            {
                return enResult.eSuccess;
            }

            return enResult.eError;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.progressBarStabilizing = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point( 109, 111 );
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size( 75, 23 );
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler( this.buttonCancel_Click );
            // 
            // progressBarStabilizing
            // 
            this.progressBarStabilizing.Location = new System.Drawing.Point( 49, 67 );
            this.progressBarStabilizing.Name = "progressBarStabilizing";
            this.progressBarStabilizing.Size = new System.Drawing.Size( 200, 23 );
            this.progressBarStabilizing.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point( 29, 38 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 244, 13 );
            this.label1.TabIndex = 3;
            this.label1.Text = "Computing FRF Map...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FRFMapProgressDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size( 310, 160 );
            this.Controls.Add( this.buttonCancel );
            this.Controls.Add( this.progressBarStabilizing );
            this.Controls.Add( this.label1 );
            this.Name = "FRFMapProgressDlg";
            this.Text = "FRFMapProgressDlg";
            this.ResumeLayout( false );
        }
    }
}
