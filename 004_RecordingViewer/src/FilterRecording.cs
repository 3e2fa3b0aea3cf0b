using ImageAccess;
using LorraRex.Convert;
using QUAVIREX.Calculations.Filtering;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RecordingViewer;

/// <summary>
/// Progress dialog that filters every pixel of a recording in time on a BackgroundWorker; Process
/// blocks in ShowDialog until the worker finishes, then the dialog is hidden with OK or Cancel.
/// Each pixel's motion about the reference frame is filtered, amplified and added back to the
/// reference.
/// </summary>
public class FilterRecording : Form
{
    BackgroundWorker _processThread;
    ImageFileAccess _imageFileAccess;
    RecordingProperties _recProps;
    ushort[] _medianFrame;
    float _ampFactor;
    int _filtType;
    double _cutoff;
    double _freqWidth;
    DateTime[] _arDateTimes;
    int _pixCount;
    int _percentComplete;
    int _totalNumOperations;

    ushort[][] _originalValues;
    ushort[][] _filteredValues;
    byte[][] _displayValues;

    private Label label1;
    private System.ComponentModel.IContainer components = null;

    public FilterRecording()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Filters the whole recording. filtType: 0=none; 1=bandpass; 2=lowpass; 3=highpass;
    /// 4=bandstop (notch); cutoff in Hz, freqWidth the band width in Hz for band-pass and
    /// band-stop. arDateTimes (one per frame) receives the frame times. This call returns only
    /// after the dialog closes.
    /// </summary>
    public void Process(ImageFileAccess imageFileAccess, RecordingProperties recProps, ushort[] medianFrame, float ampFactor, int filtType, double cutoff, double freqWidth, DateTime[] arDateTimes)
    {
        _processThread = new BackgroundWorker();
        _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
        _processThread.DoWork += new DoWorkEventHandler(ProcessImages);
        _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processImages_RunWorkerCompleted);
        _processThread.WorkerSupportsCancellation = true;
        _processThread.WorkerReportsProgress = true;

        _imageFileAccess = imageFileAccess;
        _recProps = recProps;
        _medianFrame = medianFrame;
        _ampFactor = ampFactor;
        _filtType = filtType;
        _cutoff = cutoff;
        _freqWidth = freqWidth;
        _arDateTimes = arDateTimes;

        _pixCount = _recProps.Width * _recProps.Height;
        // One pass over the frames (reading), one over the pixels (filtering).
        _totalNumOperations = (int)_recProps.TotalNumImages + _pixCount;

        progressBarPreparing.Value = 0;
        _percentComplete = 0;
        _processThread.RunWorkerAsync();

        this.ShowDialog();
    }

    /// <summary>
    /// The amplified, filtered frames as 8-bit display bytes, one array per frame.
    /// </summary>
    public byte[][] GetDisplayBytes()
    {
        return _displayValues;
    }

    /// <summary>
    /// The frames as read and as filtered (16-bit words on the 12-bit scale), one array per frame.
    /// </summary>
    public void GetWaveforms(out ushort[][] originalValues, out ushort[][] filteredValues)
    {
        originalValues = _originalValues;
        filteredValues = _filteredValues;
    }

    private void ProcessImages(object sender, DoWorkEventArgs e)
    {
        BackgroundWorker worker = sender as BackgroundWorker;
        int numFrames = (int)_recProps.TotalNumImages;

        ushort[][] originalValues = new ushort[numFrames][];
        ushort[][] filteredValues = new ushort[numFrames][];
        int complete = 0;

        _imageFileAccess.SetMutextTimeout(10000);
        Parallel.For(0, numFrames, (int idx, ParallelLoopState loopState) =>
            {
                _imageFileAccess.ReadImage((uint)idx, _recProps, out DateTime timestamp, out ushort[] imageWords, false);
                originalValues[idx] = imageWords;
                _arDateTimes[idx] = timestamp;
                filteredValues[idx] = new ushort[_pixCount];

                Interlocked.Increment(ref complete);
                UpdateProgress(complete, worker);
            });
        _imageFileAccess.RestoreMutexTimeout();

        // Width of one frequency bin in Hz. Example: 100 fps over 500 frames gives 0.2 Hz.
        double deltaFreq = _recProps.Framerate / numFrames;

        BaseFilterWaveform_MKL bf = null;
        if (_filtType == 1)
        {
            bf = new BandpassFilterWaveform_MKL(numFrames, BandwidthStandalone: _freqWidth);
        }
        else if (_filtType == 2)
        {
            bf = new LowpassFilterWaveform_MKL(numFrames);
        }
        else if (_filtType == 3)
        {
            bf = new HighpassFilterWaveform_MKL(numFrames);
        }
        else if (_filtType == 4)
        {
            bf = new BandstopFilterWaveform_MKL(numFrames, BandwidthStandalone: _freqWidth);
        }

        // The FFT descriptor is one per filter, so the pixels are filtered one after another.
        float[] motion = new float[numFrames];
        for (int pixIdx = 0; pixIdx < _pixCount; pixIdx++)
        {
            float reference = _medianFrame[pixIdx];
            for (int f = 0; f < numFrames; f++)
            {
                motion[f] = originalValues[f][pixIdx] - reference;
            }

            float[] filtered = bf != null ? bf.Execute(motion, deltaFreq, _cutoff) : motion;

            for (int f = 0; f < numFrames; f++)
            {
                // Output = reference + factor * filtered motion, clamped to the 12-bit range.
                var value = reference + _ampFactor * filtered[f];
                filteredValues[f][pixIdx] = (ushort)Math.Max(0, Math.Min(4095, Math.Round(value)));
            }

            complete++;
            UpdateProgress(complete, worker);
        }

        bf?.MKLCleanup();

        byte[][] displayValues = new byte[numFrames][];
        Parallel.For(0, numFrames, (int idx, ParallelLoopState loopState) =>
            {
                displayValues[idx] = ConvertImageData.ConvertWordsSixteenToBytesEight(_recProps.Width, _recProps.Height, filteredValues[idx]);
            });

        _originalValues = originalValues;
        _filteredValues = filteredValues;
        _displayValues = displayValues;
    }

    /// <summary>
    /// Update the progress bar with current value
    /// </summary>
    void UpdateProgress(double numComplete, BackgroundWorker worker)
    {
        var tempPercent = (int)((numComplete / _totalNumOperations) * 100);
        if (tempPercent > _percentComplete)
        {
            _percentComplete = tempPercent;
            if (_percentComplete <= 100)
            {
                worker.ReportProgress(_percentComplete);
            }
        }
    }

    // Progress update
    private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
    {
        progressBarPreparing.Value = e.ProgressPercentage;
    }

    private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            this.DialogResult = DialogResult.Cancel;
            MessageBox.Show(e.Error.Message, "Error in FilterRecording.processImages_RunWorkerCompleted");
        }
        else
        {
            this.DialogResult = e.Cancelled ? DialogResult.Cancel : DialogResult.OK;
        }
        this.Hide();
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
        _processThread.CancelAsync();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private ProgressBar progressBarPreparing;
    private Button buttonCancel;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        label1 = new Label();
        progressBarPreparing = new ProgressBar();
        buttonCancel = new Button();
        SuspendLayout();
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new System.Drawing.Point(89, 32);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(136, 13);
        label1.TabIndex = 0;
        label1.Text = "Processing Filter Request...";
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
        buttonCancel.Click += new EventHandler(buttonCancel_Click);
        // 
        // FilterRecording
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.None;
        BackColor = System.Drawing.SystemColors.ControlLightLight;
        ClientSize = new System.Drawing.Size(314, 145);
        Controls.Add(buttonCancel);
        Controls.Add(progressBarPreparing);
        Controls.Add(label1);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FilterRecording";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Processing Filter Request";
        ResumeLayout(false);
        PerformLayout();

    }
    #endregion
}
