/*
 * Modal progress dialog that renders one cube per recording file on a BackgroundWorker, which
 * starts when the form is first shown. For each path it takes the sample number from the file
 * name, opens the cube and renders it. Native progress reaches the progress bar through
 * ReportProgress. The Cancel button asks the native render to stop, and the render's status code
 * decides whether the loop ends normally, as cancelled, or with an exception. The completion
 * handler turns that outcome into the form's DialogResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace ModalAnalysis
{
    public class CoherenceMapCubeDlg : Form
    {
        private LorraRex.QUAVIREX_log _logger;
        private BackgroundWorker _processThread;
        private CoherenceMapCalcs _coherenceMapCalcs;
        /// <summary>
        /// Set from the DoWork sender so that GetProgress, invoked by native code during
        /// RenderCube, can report progress; it is null until ProcessFrames starts.
        /// </summary>
        private BackgroundWorker bw = null;
        private List<string> _recFiles;

        private IContainer components = null;
        private Button buttonCancel;
        private ProgressBar prgressCalc;
        private Label label1;
        private Label label2;

        public CoherenceMapCubeDlg(LorraRex.QUAVIREX_log logger, CoherenceMapCalcs coherenceMapCalcs, List<string> recFiles)
        {
            InitializeComponent();
            _logger = logger;
            _coherenceMapCalcs = coherenceMapCalcs;
            _recFiles = recFiles;

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(ProcessFrames);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processFrames_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            // Without WorkerReportsProgress, ReportProgress would throw InvalidOperationException.
            _processThread.WorkerReportsProgress = true;
        }

        public void GetProgress(Int32 val)
        {
            // Runs on the worker thread inside RenderCube; ReportProgress passes the value to
            // ProgressUpdate on the UI thread.
            bw.ReportProgress(val);
        }

        public void ProcessFrames(object sender, DoWorkEventArgs e)
        {
            bw = sender as BackgroundWorker;

            try
            {
                char[] delimiter = { '_' };
                bool exiting = false;
                // Once a render returns nonzero, exiting is set and no further files are
                // processed.
                for (int i = 0; i < _recFiles.Count && !exiting; i++)
                {
                    if (bw.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    string recordingFilePath = _recFiles[i];
                    string[] tokens = Path.GetFileNameWithoutExtension(recordingFilePath).Split(delimiter);
                    // The sample number is the last underscore-separated token: "rec_run_12.dat"
                    // splits into rec, run and 12, giving 12; a non-numeric token throws
                    // FormatException and fails the worker.
                    int sample = Int32.Parse(tokens[tokens.Length - 1]);
                    // Controls may only be touched on the UI thread, so the bar reset and label
                    // update go through Invoke.
                    this.Invoke(new Action(() => { prgressCalc.Value = 0; label2.Text = "Processing sample " + sample.ToString(); }));
                    _coherenceMapCalcs.OpenCube(recordingFilePath);
                    int result = _coherenceMapCalcs.RenderCube(new CoherenceMapCalcs.callback(GetProgress));
                    if (result != 0)
                    {
                        exiting = true;
                        // On any nonzero result the cube for this path is deleted before the code
                        // is examined.
                        _coherenceMapCalcs.DeleteCube(recordingFilePath);

                        if (result == 1)
                        {
                            // No exception is thrown here, so the completion handler sees
                            // Cancelled rather than Error.
                            e.Cancel = true;
                        }
                        else if (result == 2)
                        {
                            throw new Exception("CoherenceMapCube calculation failure (insufficient memory)");
                        }
                        else if (result == 3)
                        {
                            throw new Exception("CoherenceMapCube storage I/O error (insufficient drive space)");
                        }
                        else
                        {
                            throw new Exception("CoherenceMapCube unrecognized error code");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The rethrown exception ends DoWork and reaches RunWorkerCompleted as e.Error.
                throw ex;
            }
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            // The value must lie within the bar's Minimum..Maximum range (0 to 100 unless
            // changed), otherwise setting it throws ArgumentOutOfRangeException.
            prgressCalc.Value = e.ProgressPercentage;
        }

        private void processFrames_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Setting DialogResult closes a form shown with ShowDialog; on error the message
                // box is shown and Hide is skipped.
                DialogResult = DialogResult.Abort;
                MessageBox.Show(e.Error.Message, "Coherence Map Calculation Error");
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

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Cancellation goes to the native render, and the worker loop treats a RenderCube
            // result of 1 as cancelled.
            _coherenceMapCalcs.CancelRenderCube();
        }

        private void CoherenceMapCubeDlg_Shown(object sender, EventArgs e)
        {
            // Starting in Shown ensures the form's handle exists before the worker calls Invoke on
            // it.
            _processThread.RunWorkerAsync();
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
            this.buttonCancel = new System.Windows.Forms.Button();
            this.prgressCalc = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(118, 121);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // prgressCalc
            // 
            this.prgressCalc.Location = new System.Drawing.Point(55, 80);
            this.prgressCalc.Name = "prgressCalc";
            this.prgressCalc.Size = new System.Drawing.Size(200, 23);
            this.prgressCalc.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(33, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(244, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Preparing Map Data";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(33, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(244, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Processing sample 1...";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CoherenceMapCubeDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(310, 160);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.prgressCalc);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CoherenceMapCubeDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Coherence Map";
            this.Shown += new System.EventHandler(this.CoherenceMapCubeDlg_Shown);
            this.ResumeLayout(false);
        }
    }
}
