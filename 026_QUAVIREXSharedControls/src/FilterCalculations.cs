/*
 * Runs frequency filtering of a recording on a BackgroundWorker while a modal progress dialog is
 * shown. PerformFiltering stores the settings, works out which frequency lines survive the
 * filters, and stops early when none do. Otherwise it closes the input file and configures the
 * FilterOptimized instance, whose ProcessImages is the worker's DoWork. It then starts the worker
 * and shows the dialog. The completion handler turns the worker's outcome into the dialog result
 * that PerformFiltering returns, and the Cancel button, the close box and AbortFilteringCalcs only
 * request cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using LorraRex;
using QUAVIREX.Common;
using ImageAccess;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Dialog that runs frequency filtering of a recording and shows its progress.
    /// </summary>
    public class FilterCalculations : System.Windows.Forms.Form
    {
        private QUAVIREX_log _logger;
        private BackgroundWorker _processThread;
        private ImageFileAccess _imageFileAccess_In;
        private string _filteredFilename;
        private bool[] _linesToInclude;
        private List<FilterDefinition> _listFreqFilters;
        private bool _onlyAmplRegion;
        private byte[] _amplifyRegion;
        private bool _onlyAmplSpan;
        private uint _ampStartFrame;
        private uint _ampEndFrame;
        private RecordingProperties _recProps;
        private FilterOptimized _filterOptimized;
        private int _totalOperations;
        private int _currentPercentComplete;
        private System.Windows.Forms.Label labelFilterDescription;
        private System.Windows.Forms.ProgressBar progressBarStabilizing;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelRecName;
        System.ComponentModel.IContainer components;
        readonly long _bPerMb = 1048576;
        private DateTime[] _arDateTimes;
        
        private int _readMultiplier;

        /// <summary>
        /// Set by AbortFilteringCalcs so that a cancelled run reports Abort instead of Cancel; it
        /// is reset at the start of each run.
        /// </summary>
        private bool _externalAbort;

        public FilterCalculations(QUAVIREX_log logger)
        {
            _logger = logger;
            _filterOptimized = new FilterOptimized();

            InitializeComponent();


            // The worker's events are wired once, so this instance runs one filtering at a time.
            // DoWork runs on a pool thread, while ProgressChanged and RunWorkerCompleted come back
            // on the thread that started the worker.
            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(this.ProgressUpdate);
            _processThread.DoWork += _filterOptimized.ProcessImages;
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.processFrames_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        public DialogResult PerformFiltering(RecordingProperties recProps, ImageFileAccess imageFileAccess_In, string filteredFilename,
            List<FilterDefinition> listFreqFilters, bool onlyAmplificationRegion, byte[] amplifyRegion,
            bool onlyAmplificationSpan, uint ampStartFrame, uint ampEndFrame)
        {
            _recProps = recProps;
            _imageFileAccess_In = imageFileAccess_In;
            _filteredFilename = filteredFilename;
            _listFreqFilters = listFreqFilters;
            _onlyAmplRegion = onlyAmplificationRegion;
            _amplifyRegion = amplifyRegion;
            _onlyAmplSpan = onlyAmplificationSpan;
            _ampStartFrame = ampStartFrame;
            _ampEndFrame = ampEndFrame;
            _externalAbort = false;

            labelRecName.Text = Path.GetFileNameWithoutExtension(filteredFilename);

            // The FFT length is the full image count or, with a span, the inclusive frame count:
            // frames 100 to 355 give 256.
            int fftLength = (int)_recProps.TotalNumImages;
            if (onlyAmplificationSpan)
            {
                fftLength = (int)(1 + _ampEndFrame - _ampStartFrame);
            }

            FilterUtility.CalculateLinesToInclude(_recProps, _listFreqFilters, fftLength, out _linesToInclude);

            #region error check
            // If every line is excluded, No is returned before the input file is closed or any
            // work starts.
            bool hasIncl = false;
            for (int i = 0; i < _linesToInclude.Length; i++)
            {
                if (_linesToInclude[i])
                {
                    hasIncl = true;
                    break;
                }
            }
            if (!hasIncl)
            {
                return DialogResult.No;
            }
            #endregion

            // These buffer pool settings apply only to this run; SetDefaults restores them after
            // the dialog returns, whatever the result.
            BufferPool.Instance.EnableLog = true;
            BufferPool.Instance.AutoPruneSeconds = 0;

            _currentPercentComplete = 0;
            this.progressBarStabilizing.Value = 0;

            // Example: a 640×480 image over 300 frames gives 307200 / 300 = 1024, whose square
            // root is 32, so the multiplier is 64.
            _readMultiplier = 2 * (int)Math.Sqrt((recProps.Width * recProps.Height) / fftLength);
            string srcFilename = imageFileAccess_In.GetFilename();
            // The input file is closed before filtering. It is reopened below only on the cancel
            // path; after OK or Abort it stays closed.
            imageFileAccess_In.CloseImageFile();

            int startFrame;
            int endFrame;
            if (_onlyAmplSpan)
            {
                startFrame = (int)_ampStartFrame;
                endFrame = (int)_ampEndFrame;
            }
            else
            {
                // Both are -1 when the whole recording is filtered.
                startFrame = endFrame = -1;
            }

            _filterOptimized.InitFilter(srcFilename, _filteredFilename, startFrame, endFrame);

            // Filters are pushed in list order, each as the integer value of its type plus both
            // cutoffs.
            for (int i = 0; i < _listFreqFilters.Count; i++)
            {
                FilterDefinition filterDef = _listFreqFilters[i];
                _filterOptimized.PushFilter((int)filterDef.Type, filterDef.LowCutoff, filterDef.HighCutoff);

            }
            if (onlyAmplificationRegion)
            {
                _filterOptimized.SetMask(_amplifyRegion);
            }

            // The worker starts before ShowDialog, which blocks until the completion handler sets
            // DialogResult.
            _processThread.RunWorkerAsync();
            DialogResult result = ShowDialog();
            BufferPool.Instance.SetDefaults();
            if (result == DialogResult.OK)
            {
                return DialogResult.OK;
            }
            else if (result == DialogResult.Abort)
            {
                return DialogResult.Abort;
            }
            else
            {
                // Any other result, including the Cancel set after a worker error, shows this
                // notice and reopens the source file, which refreshes _recProps.
                MessageBox.Show("Filtering operation cancelled.", "Filtering Cancelled",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                imageFileAccess_In.OpenImageFile(srcFilename, out _recProps);
                return DialogResult.Cancel;
            }
        }

        public RecordingProperties ResultRecProps
        {
            // Opens the filtered output with a new ImageFileAccess just to read its properties,
            // and returns null when opening returns a nonzero code.
            get
            {
                ImageFileAccess ifa = new ImageFileAccess(_logger);
                RecordingProperties recProps = null;
                if (ifa.OpenImageFile(_filteredFilename, out recProps) != 0)
                {
                    return null;
                }
                ifa.CloseImageFile();

                return recProps;
            }
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            // The bar keeps its default 0 to 100 range, so reported percentages must stay within
            // it.
            this.progressBarStabilizing.Value = e.ProgressPercentage;
        }

        private void processFrames_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            // An error ends the dialog with Cancel after its message is shown; assigning
            // DialogResult on a modal form is what closes it.
            if (e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in FilterCalculation.processFrames_RunWorkerCompleted");
                return;
            }
            else if (e.Cancelled)
            {
                // Cancellation maps to Abort only when AbortFilteringCalcs requested it; the
                // Cancel button and the close box give Cancel.
                if (_externalAbort)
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

            Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // CancelAsync only requests a stop. The dialog stays open until ProcessImages ends and
            // the completion handler runs.
            _processThread.CancelAsync();
        }

        private void FilterCalculations_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When the application exit call closes the form, the close goes ahead without waiting
            // for the worker.
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            // While the worker runs, closing is refused and turned into a cancel request; the
            // dialog then closes through the completion handler.
            if (_processThread.IsBusy)
            {
                _processThread.CancelAsync();
                e.Cancel = true;
            }
        }

        public void AbortFilteringCalcs()
        {
            _externalAbort = true;
            _processThread.CancelAsync();
        }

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

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.labelFilterDescription = new System.Windows.Forms.Label();
            this.progressBarStabilizing = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelRecName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelFilterDescription
            // 
            this.labelFilterDescription.Location = new System.Drawing.Point(12, 16);
            this.labelFilterDescription.Name = "labelFilterDescription";
            this.labelFilterDescription.Size = new System.Drawing.Size(311, 22);
            this.labelFilterDescription.TabIndex = 0;
            this.labelFilterDescription.Text = "Performing filter calculations for recording:";
            this.labelFilterDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBarStabilizing
            // 
            this.progressBarStabilizing.Location = new System.Drawing.Point(77, 74);
            this.progressBarStabilizing.Name = "progressBarStabilizing";
            this.progressBarStabilizing.Size = new System.Drawing.Size(181, 23);
            this.progressBarStabilizing.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(130, 110);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelRecName
            // 
            this.labelRecName.Location = new System.Drawing.Point(12, 46);
            this.labelRecName.Name = "labelRecName";
            this.labelRecName.Size = new System.Drawing.Size(311, 13);
            this.labelRecName.TabIndex = 3;
            this.labelRecName.Text = "?";
            this.labelRecName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FilterCalculations
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(335, 145);
            this.Controls.Add(this.labelRecName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBarStabilizing);
            this.Controls.Add(this.labelFilterDescription);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterCalculations";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Filtering";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FilterCalculations_FormClosing);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
