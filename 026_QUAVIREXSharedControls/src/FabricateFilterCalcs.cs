/*
 * Progress dialog that runs native filtering of a recording on a background worker and reports how
 * it ended. PerformFiltering closes the input file, sets up the native filter with the input and
 * output names, registers one frequency per filter definition, starts the worker and then blocks
 * in ShowDialog. The worker's completion handler turns an error, a cancellation or a successful
 * commit into the dialog result, which PerformFiltering hands back, reopening the input file on
 * Cancel. Cancellation can come from the Cancel button, from closing the window or from
 * AbortFilteringCalcs, and only the last yields Abort.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;

using ImageAccess;
using QUAVIREX.Common;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
	public class FabricateFilterCalcs : Form
	{
		#region CLASS_DATA_MEMBERS...

		private QUAVIREX_log _logger;

		private FilterOptimized _filterOptimized;

		/// <summary>
		/// Its DoWork handler is FilterOptimized.ProcessImagesHdr, so the filtering itself runs in
		/// native code on the worker thread.
		/// </summary>
		private BackgroundWorker _processThread;

		private ImageFileAccess _imageFileAccessIn;

		private RecordingProperties _recPropsIn;

		private string _filteredFilename;

		private List<FilterDefinition> _listFilters;

		private int _newSamples;

		private double _newFramerate;

		private bool _onlyAmplRegion;

		private byte[] _amplifyRegion;

		private Int32 _pixCount;

		private int _percentComplete;

		private Int32 _totalNumOperations;

		/// <summary>
		/// Set by AbortFilteringCalcs and reset at the start of each PerformFiltering; tells the
		/// completion handler to report Abort instead of Cancel.
		/// </summary>
		private bool _externalAbort;

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label labelFilterDescription;

		private System.Windows.Forms.ProgressBar progressBarProcessing;

		private System.Windows.Forms.Button buttonCancel;

		private System.Windows.Forms.Label labelRecName;

		[DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern Int32 MKLCreateDescriptor(Int32 count);

		[DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
		unsafe public static extern Int32 MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

		#endregion CLASS_DATA_MEMBERS


		#region Constructor...

		public FabricateFilterCalcs(QUAVIREX_log logger)
		{
			_logger = logger;

			_filterOptimized = new FilterOptimized();

			InitializeComponent();

			_processThread = new BackgroundWorker();
			_processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
			_processThread.DoWork += _filterOptimized.ProcessImagesHdr;
			_processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processFrames_RunWorkerCompleted);

			// Both flags are required: without them BackgroundWorker throws
			// InvalidOperationException from CancelAsync and ReportProgress.
			_processThread.WorkerSupportsCancellation = true;
			_processThread.WorkerReportsProgress = true;
		}

		#endregion Constructor


		// Instance methods:

		#region PUBLIC_METHODS...

		public DialogResult PerformFiltering(RecordingProperties recPropsIn, ImageFileAccess imageFileAccessIn,
			string filteredFilename, List<FilterDefinition> listFilters, int newSamples, double newFramerate,
			bool onlyAmplificationRegion, byte[] amplifyRegion, int numFramesToProcess = -1)
		{
			_recPropsIn = recPropsIn;
			_imageFileAccessIn = imageFileAccessIn;
			_filteredFilename = filteredFilename;
			_listFilters = listFilters;
			_newSamples = newSamples;
			_newFramerate = newFramerate;
			_onlyAmplRegion = onlyAmplificationRegion;
			_amplifyRegion = amplifyRegion;

			_externalAbort = false;

			// Turning this on is useful for tracking memory/buffer issues...
			BufferPool.Instance.EnableLog = true;
			BufferPool.Instance.AutoPruneSeconds = 0.0;

			labelRecName.Text = System.IO.Path.GetFileNameWithoutExtension(filteredFilename);

			_percentComplete = 0;
			progressBarProcessing.Value = 0;

			// Close the original file so that the filtered output does not conflict in operation.
			_imageFileAccessIn.CloseImageFile();

			_filterOptimized.InitHdrFilter(_imageFileAccessIn.GetFilename(), _filteredFilename, _newSamples, (float)_newFramerate, numFramesToProcess);

			// Kick off the Thread...
			DialogResult diagResult;

			// Only the LowCutoff of each definition is used, one native filter per list entry, in
			// list order.
			for (int ndx = 0; ndx < _listFilters.Count; ndx++)
			{
				_filterOptimized.PushHdrFilter(_listFilters[ndx].LowCutoff);
			}

			_pixCount = _recPropsIn.Width * _recPropsIn.Height;

			progressBarProcessing.Value = 0;
			_percentComplete = 0;

			// The worker must start before ShowDialog, which blocks this thread until the
			// completion handler sets DialogResult; progress and completion events still arrive
			// because the modal loop keeps pumping messages.
			_processThread.RunWorkerAsync();
			diagResult = ShowDialog();

			// Reset the BufferPool...
			BufferPool.Instance.SetDefaults();

			// OK and Abort return directly; any other result, including a worker error, is handled
			// as a cancellation.
			if (diagResult == DialogResult.OK)
			{
				return DialogResult.OK;
			}
			else if (diagResult == DialogResult.Abort)
            {
				return DialogResult.Abort;
			}
			else
			{
				string msg = "Filtering operation cancelled.";
				MessageBox.Show(msg, "Filtering Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Information);

				// Reset the original in-memory object...
				string filename = _imageFileAccessIn.GetFilename();
				// The input file was closed before filtering, so it is reopened by name to leave
				// the caller's object usable, and _recPropsIn receives the reopened properties.
				_imageFileAccessIn.CloseImageFile();
				_imageFileAccessIn.OpenImageFile(filename, out _recPropsIn);

				return DialogResult.Cancel;
			}
		}

		public RecordingProperties ResultRecProps
		{
			get
			{
				// Each read opens the output file with a new accessor and closes it again,
				// returning null when the open reports a nonzero status.
				ImageFileAccess imageAccess = new ImageFileAccess(_logger);
				RecordingProperties recProps;
				if (imageAccess.OpenImageFile(_filteredFilename, out recProps) != 0)
				{
					return null;
				}

				imageAccess.CloseImageFile();

				return recProps;
			}
		}

		#endregion PUBLIC_METHODS


		// Private methods:
		#region PRIVATE_METHODS...

		private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
			// Runs on the UI thread with the value the native callback passed to
			// FilterOptimized.GetProgress.
			progressBarProcessing.Value = e.ProgressPercentage;
		}

		private void processFrames_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				// Setting DialogResult ends ShowDialog in PerformFiltering, which then takes the
				// cancellation path after the error is shown.
				DialogResult = DialogResult.Cancel;
				MessageBox.Show(e.Error.Message, "Error from FabricateFilterCalcs.ProcessImagesSpecific");
				return;
			}
			else if (e.Cancelled)
			{
				// The user clicked 'Cancel'...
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
				// The filtered recording is complete once it is committed.
				DialogResult = _filterOptimized.CommitHdrFilter() ? DialogResult.OK : DialogResult.Cancel;
			}

			Hide();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			_processThread.CancelAsync();
		}

		private void FabricateFilterCalcs_FormClosing(object sender, FormClosingEventArgs e)
        {
			// This is to prevent this logic from being executed when the calling process is exiting.
			if (e.CloseReason == CloseReason.ApplicationExitCall)
				return;

			// While the worker runs, closing only requests cancellation and keeps the form open;
			// the completion handler later closes it with the matching result.
			if (_processThread.IsBusy)
			{
				_processThread.CancelAsync();
				e.Cancel = true;
			}
		}

		public void AbortFilteringCalcs()
        {
			// The flag is set before CancelAsync so it is already true when the completion handler
			// runs.
			_externalAbort = true;
			_processThread.CancelAsync();
		}
        #endregion PRIVATE_METHODS


		#region Windows Form Designer generated code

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
			this.labelFilterDescription = new System.Windows.Forms.Label();
			this.progressBarProcessing = new System.Windows.Forms.ProgressBar();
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
			// progressBarProcessing
			// 
			this.progressBarProcessing.Location = new System.Drawing.Point(77, 74);
			this.progressBarProcessing.Name = "progressBarProcessing";
			this.progressBarProcessing.Size = new System.Drawing.Size(181, 23);
			this.progressBarProcessing.TabIndex = 1;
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
			// FabricateFilterCalcs
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(335, 145);
			this.Controls.Add(this.labelRecName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.progressBarProcessing);
			this.Controls.Add(this.labelFilterDescription);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FabricateFilterCalcs";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Filtering";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FabricateFilterCalcs_FormClosing);
			this.ResumeLayout(false);
		}

		#endregion
    }
}
