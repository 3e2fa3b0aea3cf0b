/*
 * Filters a recording in the frequency domain, plays back the result, plots the waveform of one
 * pixel and saves the filtered frames as a new file. SetProperties must run first, because it
 * supplies the file access, the recording properties and the reference frame that the other
 * handlers read. Calculate runs FilterRecording and, only when the result is OK, stores the
 * display bytes, the original and filtered pixel values and the frame timestamps, then enables
 * Play and Save. A WinForms timer steps through the display frames. A click or the X/Y boxes pick
 * a pixel, whose series is filtered again here and sent to the waveform window. Save writes the
 * filtered values as 12-bit frames.
 */
using ImageAccess;
using LorraRex;
using LorraRex.Convert;
using QUAVIREX.Calculations.Filtering;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RecordingViewer;

public partial class FreqBasedFiltering : Form
{
    private readonly LorraRex.QUAVIREX_log _logger;

    #region Members

    /// <summary>
    /// The file access, recording properties and name set by SetProperties, which every handler
    /// below relies on.
    /// </summary>
    private ImageFileAccess _imageFileAccess;
    private RecordingProperties _recProps;
    private string _filename;
    /// <summary>
    /// The FilterRecording object is kept between runs and only made again once it has been
    /// disposed.
    /// </summary>
    private FilterRecording _fr;
    /// <summary>
    /// Reference frame passed to FilterRecording.Process. It is null when the recording has none,
    /// and SetProperties then closes the form.
    /// </summary>
    private ushort[] _medianFrame;
    /// <summary>
    /// Indexed [frame][pixel]. Both arrays come from the last OK run, and the waveform plot treats
    /// a null _originalValues as "nothing calculated".
    /// </summary>
    private ushort[][] _originalValues;
    private ushort[][] _filteredValues;
    /// <summary>
    /// One byte array per frame, turned into a bitmap by BuildBitmap for playback.
    /// </summary>
    private byte[][] _displayValues;
    PictureBox _playbackImage;
    /// <summary>
    /// Index of the next frame the timer will show.
    /// </summary>
    private int _playbackIndex;
    System.Windows.Forms.Timer _playbackTimer;
    FilteredWfrmDisplay _fwd;
    private bool _wfrmDisplayed;
    /// <summary>
    /// Recording pixels per displayed pixel. MouseDown uses it to turn a click into frame
    /// coordinates.
    /// </summary>
    private double _zoomRatio;
    private Pen _pen;
    /// <summary>
    /// Latest frame without marks. DrawCrosshairs copies it each time, so old crosshairs never
    /// build up.
    /// </summary>
    private System.Drawing.Bitmap _original;
    /// <summary>
    /// Frame timestamps from the last OK run, written into the saved file.
    /// </summary>
    DateTime[] _arDateTimes;

    #endregion Members

    #region Constructor

    public FreqBasedFiltering(LorraRex.QUAVIREX_log logger)
    {
        InitializeComponent();

        _logger = logger;

        // The PictureBox is created in code and placed by panelImageControl_Resize. Zoom mode
        // scales the frame to fill it.
        _playbackImage = new PictureBox();
        _playbackImage.SizeMode = PictureBoxSizeMode.Zoom;
        _playbackImage.MouseDown += _playbackImage_MouseDown;
        panelImageControl.Controls.Add(_playbackImage);

        // Index 3 is "Highpass" in the designer's item list.
        comboFilterType.SelectedIndex = 3;

        _playbackTimer = new System.Windows.Forms.Timer();
        _playbackTimer.Tick += playbackTimer_Tick;
        // Each tick shows one frame, so this asks for up to about 100 frames per second.
        _playbackTimer.Interval = 10;
        // Play and Save have no frames until a Calculate run has finished, which enables them.
        buttonPlay.Enabled = false;
        buttonPause.Enabled = false;
        buttonSave.Enabled = false;

        // The waveform window is created now but is only shown by the Display button.
        _fwd = new();
        _fwd.Location = new Point(30, 30);

        _wfrmDisplayed = false;

        _pen = new Pen(new SolidBrush(Color.Red), 2);
    }

    #endregion Constructor

    public void SetProperties(ImageFileAccess imageFileAccess, RecordingProperties recProps, string filename)
    {
        // Another recording: the last run's frames are not its frames, so playback stops and Play,
        // Save and the waveform wait for a run on it.
        if (filename != _filename)
        {
            // buttonPause_Click re-enables Play, so Play must be disabled after this call, not
            // before it.
            buttonPause_Click(null, null);
            buttonPlay.Enabled = false;
            buttonSave.Enabled = false;
            // With this null, UpdateWaveformPlot does nothing until a run on the new recording
            // succeeds.
            _originalValues = null;
        }
        _imageFileAccess = imageFileAccess;
        _recProps = recProps;
        _filename = filename;
        // Frame 0 is shown as a preview and kept as _original, so crosshairs can be drawn before
        // any run.
        _ = _imageFileAccess.ReadImage(0U, _recProps, true, out DateTime _, out Bitmap bmp, false);
        _playbackImage.Image = bmp;
        // Re-fits the picture to the new recording's aspect ratio and updates _zoomRatio.
        panelImageControl_Resize(null, null);
        _original = bmp;
        _playbackIndex = 0;

        // This assumes the name contains ".quavirex". If it doesn't, IndexOf returns -1 and
        // Substring throws.
        var fileLength = filename.IndexOf(".quavirex");
        // For example, "rec.quavirex" gives "rec", so the output box suggests "rec_filt.quavirex".
        var newFilenameStart = filename.Substring(0, fileLength);
        var newFilename = newFilenameStart + @"_filt.quavirex";
        textBoxOutputFile.Text = newFilename;

        _medianFrame = _imageFileAccess.GetReferenceFrame(_recProps, out _, out _);
        if (_medianFrame == null)
        {
            _ = MessageBox.Show("Please amplify with MA before accessing filtering functionality.");
            // Close is asked for here, but SetProperties still returns normally to its caller.
            Close();
        }
    }

    private void panelImageControl_Resize(object sender, EventArgs e)
    {
        var width = this._recProps.Width;
        var height = this._recProps.Height;

        double recordingRatio = (double)width / height;
        double panelRatio = (double)panelImageControl.Width / panelImageControl.Height;

        // The picture keeps the recording's aspect ratio and is centred on the panel. For example,
        // a 640x480 recording (1.33) in a 680x775 panel (0.88) takes the else branch: width 680,
        // height 510, top at (775-510)/2 = 132.
        if (recordingRatio < panelRatio)
        {
            _playbackImage.Height = panelImageControl.Height;
            _playbackImage.Width = (int)((double)panelImageControl.Height * recordingRatio);
            _playbackImage.Location = new Point((panelImageControl.Width - _playbackImage.Width) / 2, 0);
        }
        else
        {
            _playbackImage.Width = panelImageControl.Width;
            _playbackImage.Height = (int)((double)panelImageControl.Width / recordingRatio);
            _playbackImage.Location = new Point(0, (panelImageControl.Height - _playbackImage.Height) / 2);
        }

        // In that example this is 640/680 ≈ 0.94. Width and height are scaled by the same ratio,
        // so one value serves both axes.
        _zoomRatio = (double)_recProps.Width / _playbackImage.Width;
    }

    private void buttonRecalculate_Click(object sender, EventArgs e)
    {
        // Stops playback so that ticks don't read _displayValues while they are replaced.
        _playbackTimer.Stop();

        var dtStart = DateTime.Now;

        float ampFactor = Convert.ToSingle(textBoxAmpFactor.Text);
        int filterType = comboFilterType.SelectedIndex;
        var freq = Convert.ToDouble(textBoxFilterFreq.Text);
        double freqWidth = Convert.ToDouble(textFilterWidth.Text);

        // Process fills this array. It is kept only if the run ends OK, so it never mixes with the
        // timestamps of an older run.
        var arDateTimes = new DateTime[_recProps.TotalNumImages];
        if (_fr == null || _fr.IsDisposed)
        {
            _fr = new();
        }
        _fr.Process(_imageFileAccess,
                    _recProps,
                    _medianFrame,
                    ampFactor: ampFactor,
                    filtType: filterType,
                    cutoff: freq,
                    freqWidth: freqWidth,
                    arDateTimes: arDateTimes);
        // Results are replaced only when processing reports OK. On abort the previous display,
        // waveform and timestamp data stay as they were, so a save still has the times of its
        // frames.
        if (_fr.DialogResult == DialogResult.OK)
        {
            _arDateTimes = arDateTimes;
            _displayValues = _fr.GetDisplayBytes();
            _fr.GetWaveforms(out _originalValues, out _filteredValues);
            buttonPlay.Enabled = true;
            buttonSave.Enabled = true;

            var bmp = ImageFileAccess.BuildBitmap(_recProps.Width, _recProps.Height, _displayValues[0]);
            _playbackImage.Image = bmp;
            _original = bmp;

            var dtEnd = DateTime.Now;
            // One tick is 100 ns, so the TimeSpan below turns the difference into the elapsed wall
            // time.
            var t2 = dtEnd.Ticks - dtStart.Ticks;
            var ts = new TimeSpan(t2);
            _logger.LogToDesktop_ForPrototypingOnly($"Filtering for [{_recProps.TotalNumImages}] frames took [{Convert.ToInt32(ts.TotalMilliseconds)}]ms from file:[{_imageFileAccess.GetFilename()}]");

            _ = MessageBox.Show(@"Filtering Complete - " + _recProps.TotalNumImages + @" Images - " + ts.TotalSeconds + @" sec");
        }
        else
        {
            _ = MessageBox.Show(@"Calculations aborted.");
        }
    }

    private void buttonPlay_Click(object sender, EventArgs e)
    {
        buttonPlay.Enabled = false;
        buttonPause.Enabled = true;
        _playbackTimer.Start();
    }

    private void buttonPause_Click(object sender, EventArgs e)
    {
        buttonPlay.Enabled = true;
        buttonPause.Enabled = false;
        _playbackTimer.Stop();
    }

    private void playbackTimer_Tick(object sender, EventArgs e)
    {
        // This tick's frame is built first; _original still holds the previous frame while
        // crosshairs are drawn.
        var bmp = ImageFileAccess.BuildBitmap(_recProps.Width, _recProps.Height, _displayValues[_playbackIndex]);

        if (_wfrmDisplayed)
        {
            this.DrawCrosshairs();
        }

        _playbackImage.Image = bmp;
        _original = bmp;

        labelPlaybackPosition.Text = _playbackIndex.ToString();

        _playbackIndex++;

        // With 100 frames, frames 0..99 are shown. After 99 the index reaches 100, so playback
        // pauses and starts again from 0.
        if (_playbackIndex == _recProps.TotalNumImages)
        {
            this.buttonPause_Click(null, null);
            _playbackIndex = 0;
        }
    }

    private void buttonDisplayWfrm_Click(object sender, EventArgs e)
    {
        _wfrmDisplayed = true;
        // Closing the waveform window disposes it, so a new one is made before Show.
        if (_fwd != null && _fwd.IsDisposed)
        {
            _fwd = new();
            _fwd.Location = new Point(30, 30);
        }
        _fwd.Show();
        this.UpdateWaveformPlot();
        // During playback the next tick replaces the image anyway, so crosshairs are drawn at once
        // only while paused.
        if (!_playbackTimer.Enabled)
        {
            this.DrawCrosshairs();
        }
    }

    private void buttonUp_Click(object sender, EventArgs e)
    {
        // Y grows downward in image coordinates, so Up decrements y.
        var y = Convert.ToInt32(textBoxWfrmY.Text);
        // The coordinate stays in 0..Height-1 (or 0..Width-1 for x); typed values and clicks are
        // clamped the same way when the waveform is updated.
        if (y > 0)
        {
            y--;
        }

        textBoxWfrmY.Text = y.ToString();
        UpdateWaveformBasedOnCurrentValues();
    }

    private void buttonDown_Click(object sender, EventArgs e)
    {
        var y = Convert.ToInt32(textBoxWfrmY.Text);
        if (y < _recProps.Height - 1)
        {
            y++;
        }

        textBoxWfrmY.Text = y.ToString();
        UpdateWaveformBasedOnCurrentValues();
    }

    private void buttonRight_Click(object sender, EventArgs e)
    {
        var x = Convert.ToInt32(textBoxWfrmX.Text);
        if (x < _recProps.Width - 1)
        {
            x++;
        }

        textBoxWfrmX.Text = x.ToString();
        UpdateWaveformBasedOnCurrentValues();
    }

    private void buttonLeft_Click(object sender, EventArgs e)
    {
        var x = Convert.ToInt32(textBoxWfrmX.Text);
        if (x > 0)
        {
            x--;
        }

        textBoxWfrmX.Text = x.ToString();
        UpdateWaveformBasedOnCurrentValues();
    }

    private void textBoxWfrmX_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (e.KeyChar == (char)Keys.Enter)
        {
            // Enter and Leave both apply the typed value, so pressing Enter and then leaving the
            // box updates twice.
            UpdateWaveformBasedOnCurrentValues();
        }
    }

    private void textBoxWfrmY_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (e.KeyChar == (char)Keys.Enter)
        {
            UpdateWaveformBasedOnCurrentValues();
        }
    }

    private void textBoxWfrmX_Leave(object sender, EventArgs e)
    {
        this.UpdateWaveformBasedOnCurrentValues();
    }

    private void textBoxWfrmY_Leave(object sender, EventArgs e)
    {
        this.UpdateWaveformBasedOnCurrentValues();
    }

    private void UpdateWaveformBasedOnCurrentValues()
    {
        // For example, with Width 640, a typed 700 becomes 639 and -5 becomes 0.
        var x = Math.Max(0, Math.Min(Convert.ToInt32(textBoxWfrmX.Text), _recProps.Width - 1));
        var y = Math.Max(0, Math.Min(Convert.ToInt32(textBoxWfrmY.Text), _recProps.Height - 1));
        // Writing the clamped values back matters, because DrawCrosshairs and UpdateWaveformPlot
        // parse the boxes again.
        textBoxWfrmX.Text = x.ToString();
        textBoxWfrmY.Text = y.ToString();
        if (!_playbackTimer.Enabled)
        {
            this.DrawCrosshairs();
        }

        this.UpdateWaveformPlot();
    }

    private void DrawCrosshairs()
    {
        var x = Convert.ToInt32(textBoxWfrmX.Text);
        var y = Convert.ToInt32(textBoxWfrmY.Text);

        // The coordinates are in the bitmap's own pixels. Each line spans x-5..x+5 (or y-5..y+5),
        // drawn with the red 2-pixel pen.
        var bmp = _original;
        var newBmp = new Bitmap(bmp.Width, bmp.Height);

        using (var draw = Graphics.FromImage(newBmp))
        {
            draw.DrawImage(bmp, 0, 0);
            draw.DrawLine(_pen, new Point(x - 5, y), new Point(x + 5, y));
            draw.DrawLine(_pen, new Point(x, y - 5), new Point(x, y + 5));
        }

        _playbackImage.Image = newBmp;
    }

    private void Filtering_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Clears the flag that makes playback ticks draw crosshairs.
        _wfrmDisplayed = false;
    }

    private void UpdateWaveformPlot()
    {
        if (_originalValues == null)
        {
            return;
        }

        var x = Convert.ToInt32(textBoxWfrmX.Text);
        var y = Convert.ToInt32(textBoxWfrmY.Text);

        // Frames are stored row-major, so the pixel at (x, y) is at y * Width + x in every frame.
        // For example, with Width 640, (10, 2) maps to 1290. UpdateWaveformBasedOnCurrentValues
        // has kept x and y inside the frame.
        int pos = y * _recProps.Width + x;

        var originalData = new float[_recProps.TotalNumImages];
        double mean = 0;

        // This gathers one pixel's value across all frames and then subtracts their mean. For
        // example, 100, 102, 98 has mean 100 and becomes 0, 2, -2.
        for (int i = 0; i < _recProps.TotalNumImages; i++)
        {
            originalData[i] = _originalValues[i][pos];
            mean += originalData[i];
        }
        mean = mean / _recProps.TotalNumImages;
        for (var i = 0; i < (int)_recProps.TotalNumImages; i++)
        {
            originalData[i] -= (float)mean;
        }

        var filteredData = new float[originalData.Length];
        // The copy is what gets plotted as "filtered" when the type is None, because no filter
        // then replaces it.
        Array.Copy(originalData, filteredData, originalData.Length);

        int selIndex = comboFilterType.SelectedIndex;      // 0=none; 1=bandpass; 2=lowpass; 3=highpass; 4=bandstop (notch)
        var cutoff = Convert.ToSingle(textBoxFilterFreq.Text);  // freq cutoff in hz
        // This is the framerate divided by the number of frames; for example, 100 over 1000 frames
        // gives 0.1.
        var sampFrequency = (double)_recProps.Framerate / filteredData.Length;

        BaseFilterWaveform_MKL bf = null;

        if (selIndex == 1)      // bandpass
        {
            // The bandwidth for bandpass and bandstop is fixed at 3 here. The Filter Width box is
            // read only by Calculate.
            bf = new BandpassFilterWaveform_MKL((int)_recProps.TotalNumImages, BandwidthStandalone: 3);
        }
        else if (selIndex == 2)     // lowpass
        {
            bf = new LowpassFilterWaveform_MKL((int)_recProps.TotalNumImages);
        }
        else if (selIndex == 3)     // highpass
        {
            bf = new HighpassFilterWaveform_MKL((int)_recProps.TotalNumImages);
        }
        else if (selIndex == 4)     // bandstop (notch)
        {
            bf = new BandstopFilterWaveform_MKL((int)_recProps.TotalNumImages, BandwidthStandalone: 3);
        }

        if (bf != null)
        {
            filteredData = bf.Execute(filteredData, sampFrequency, cutoff);

            // Each plot makes its own filter object and calls MKLCleanup once Execute has
            // returned.
            bf.MKLCleanup();
        }

        _fwd.Populate(originalData, filteredData, _recProps);
    }

    private void _playbackImage_MouseDown(object sender, MouseEventArgs e)
    {
        // With _zoomRatio 0.94, a click at (340, 255) maps to about (320, 240). Clamping happens
        // in UpdateWaveformBasedOnCurrentValues.
        int x = (int)(e.X * _zoomRatio);
        int y = (int)(e.Y * _zoomRatio);

        textBoxWfrmX.Text = x.ToString();
        textBoxWfrmY.Text = y.ToString();
        this.UpdateWaveformBasedOnCurrentValues();
    }

    private void buttonSave_Click(object sender, EventArgs e)
    {
        var dir = Path.GetDirectoryName(_filename);
        var fullFileName = textBoxOutputFile.Text;
        var fileLength = fullFileName.IndexOf(".quavirex");
        var justFileName = fullFileName.Substring(0, fileLength);

        // For example, "rec_filt.quavirex" gives the folder dir\rec_filt_filt. If the box holds a
        // rooted path, Path.Combine ignores dir.
        var previewDir = Path.Combine(dir, justFileName + "_filt");

        // Both checks return before anything is created, so a refused save leaves no partial
        // output.
        if (File.Exists(fullFileName))
        {
            _ = MessageBox.Show(@"Specified file already exists.  Please provide different filename.");
            return;
        }

        if (Directory.Exists(previewDir))
        {
            _ = MessageBox.Show(@"Folder derived from specified file already exists.  Please provide different filename.");
            return;
        }

        int numFrames = (int)_recProps.TotalNumImages;
        var ifa = new ImageFileAccess();
        // The frames are added 12-bit packed, so the header says 12-bit whatever the source.
        ifa.InitializeImageFile(fullFileName, new RecordingProperties(_recProps) { ImageFormat = QUAVIREX.Common.enImageFormat.TwelveBit }, false);

        var images = new QUAVIREX_Image[numFrames];

        // Each frame is converted on its own and written to its own slot, so the iterations share
        // no mutable state.
        _ = Parallel.For(0, numFrames, (idx, loopState) =>
        {
            var filteredascii = ConvertImageData.ConvertWordsSixteenToBytesTwelve(_recProps.Width, _recProps.Height, _filteredValues[idx]);

            // These timestamps are the ones filled in during the last finished Calculate run,
            // which Save needs first.
            DateTime dt = _arDateTimes[idx];
            images[idx] = new QUAVIREX_Image(filteredascii, (uint)idx, dt);
        });

        // Frames are added one by one in index order, whatever order the parallel conversions
        // finished in.
        for (int i = 0; i < numFrames; i++)
        {
            ifa.AddImage(images[i], false);
        }
        // The frame count is written into the file as it is closed.
        ifa.UpdateAndCloseImageFile((uint)numFrames);

        _ = MessageBox.Show(@"Save complete.");
    }
}
