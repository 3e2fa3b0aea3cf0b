/*
 * Runs a Windows Forms dialog that drives repeated modal test acquisitions using a camera and a
 * data acquisition device. After Load sets up the image control, the camera and the DAQ, a 100 ms
 * timer keeps triggering camera preview captures while the dialog is Disabled or Stopped. Drawing
 * at least one ROI moves the dialog from Disabled to Stopped. Acquire stops the preview and runs a
 * BackgroundWorker that configures the DAQ from _mas and waits for a trigger; progress codes move
 * the run state through Armed and Triggered. On completion the UI thread saves the camera frames,
 * computes displacement for each ROI, stores a ModalRecord in _mdc, writes an .rmf file and
 * updates the plot dialog. It then waits for review, starts the next acquisition, or in Shaker
 * mode replays audio until the averages count is reached; _acquisitionCount, _currentROIs and _mdc
 * are reset together by CreateNewSession.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using NAudio.Wave;
using WindowsForms = System.Windows.Forms.DataVisualization.Charting;
using LorraRex.Convert;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Calculations;
using Ev = DevExpress.XtraCharts;
using LorraRex;
using RecordingViewer.ModalRevised;
using System.Net.Sockets;
using System.Drawing.Drawing2D;
using System.Timers;
using QUAVIREX.Shared;
using QUAVIREX.Common;
using QUAVIREX.Modal.Calculations;

namespace RecordingViewer
{
    public class ModalAnalysisDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Acquisition states shown on the Start button and status strip: Disabled until an ROI
        /// exists, Stopped when ready, Armed while the DAQ waits for its trigger, and Triggered
        /// while data is being captured.
        /// </summary>
        public enum RunState
        {
            Disabled,
            Stopped,
            Armed,
            Triggered
        }

        enum ChannelIndex
        {
            Stimulus,
            Sync,
            Sensor,
            Readback
        }

        /// <summary>
        /// The combo box is filled from Enum.GetNames and its SelectedIndex is cast straight back
        /// to this enum, so the member order here must match the list order.
        /// </summary>
        enum ModalExcitationMode
        {
            Impact,
            Shaker
        }

        /// <summary>
        /// Current camera and DAQ settings. They are replaced as a whole by OnAcqSettingsChanged,
        /// partly overwritten by InitCamera with the camera's real values, and read when each
        /// acquisition is configured, saved and processed.
        /// </summary>
        private ModalAcqSettings _mas;
        private ModalAcqSettingsChangedDelegate _mascd;
        private ModalSettingsDlg modalSettingsDlg;
        private ModalAcqKeepDataDelegate _mkdd;
        private DaqHardware _daqHW;
        private GS3Camera gS3Camera;

        /// <summary>
        /// Set only through SetRunState; btnStart_Click reads it to decide between starting an
        /// acquisition and cancelling one.
        /// </summary>
        public RunState runState;

        private TriggeredCaptureDelegate _tcd;
        private ModalAcquisitionStateDelegate _masd;

        private QUAVIREX_log _logger;
        private ModalDataContainer _mdc;        // Container for all modal acquisition data
        private ModalPlotDlg _mpd;

        private ImageControl _imageControl;
        /// <summary>
        /// Holds the list reference passed to OnROIDefined, not a copy; a null or empty list means
        /// no acquisition can be started.
        /// </summary>
        private List<Roi> _currentROIs;
        private TextAnnotation _ta;
        private Bitmap _fullImageLeft;
        private Bitmap _fullImageRight;
        /// <summary>
        /// Number of kept acquisitions in the session. It numbers the output files through
        /// BuildFileName, is decremented when a record is discarded, and in Shaker mode is compared
        /// with _averages.
        /// </summary>
        private int _acquisitionCount;
        /// <summary>
        /// Target number of Shaker acquisitions, mirrored from numAverages by its ValueChanged
        /// handler.
        /// </summary>
        private int _averages;

        /// <summary>
        /// Folder plus file prefix for the session's files, of the form
        /// ...\ModalRecordings\Name\Name; BuildFileName appends "_NNN" and an extension to it.
        /// </summary>
        private string _sessionSavePath;
        private string _recordingDirectory;
        private bool _keepData;

        private ModalExcitationMode _modalExcitationMode;

        WaveOutEvent outputDevice;
        AudioFileReader audioFile;
        private string _filePath = string.Empty;
        /// <summary>
        /// GUID of the chosen playback device, looked up by position in _guidList when playback is
        /// initialised.
        /// </summary>
        private Guid _playbackDevGuid;
        /// <summary>
        /// Filled in the same order as the cbPlaybackDev items, so a combo box index is also an
        /// index into this list.
        /// </summary>
        private List<Guid> _guidList;


        /// <summary>
        /// Static, so it is shared by every instance of the dialog. It is created by SetTimer and
        /// enabled or disabled by SetRunState and StartAcqWorker.
        /// </summary>
        private static System.Timers.Timer _refreshTimer;
        private string _lastRecording;

        public ModalAnalysisDlg(QUAVIREX_log logger)
        {
            // InitializeComponent must run first so the controls exist, and SetTimer must run
            // before SetRunState, whose Disabled case enables _refreshTimer.
            InitializeComponent();
            SetTimer();

            _logger = logger;
            _mascd = OnAcqSettingsChanged;
            _mas = new ModalAcqSettings(120, 10, 3, 10, 2.25, 100, 1920, 1080, 1, 6000, eAspectRatio.AR_1920x1080, 1, 12.5, 0.5);
            _tcd = OnSingleCaptureComplete;
            _masd = OnAcqStateChanged;
            _mkdd = OnKeepData;
            _mpd = new ModalPlotDlg(_mkdd);

            cbExcitationMode.DataSource = Enum.GetNames(typeof(ModalExcitationMode));
            cbExcitationMode.SelectedIndexChanged += CbExcitationMode_SelectedIndexChanged;
            cbPlaybackDev.SelectedIndexChanged += CbPlaybackDev_SelectedIndexChanged;
            numAverages.ValueChanged += NumAverages_ValueChanged;
            // The handler is attached before this assignment, so changing the value from the
            // designer's 1 to 2 raises ValueChanged and sets _averages to 2.
            numAverages.Value = 2;
            tbSignalFilename.Text = _filePath;
            cbExcitationMode.SelectedIndex = 0;
            // This handler is attached before the session name is assigned below, so that
            // assignment also sets _sessionSavePath.
            tbSessionName.TextChanged += TbSessionName_TextChanged;
            this.FormClosed += ModalAnalysisDlg_FormClosed;
            SetRunState(RunState.Disabled);
            InitializeBackgroundWorker();
            // Fills the session name with the first name for today's date that no existing
            // recording folder starts with; this call also sets _recordingDirectory, which
            // SessionExists and DeleteExistingSession use.
            tbSessionName.Text = GetNextFilename(GetNextFilename(""));
            // Camera, DAQ and image control setup is deferred to Load, which runs when the form is
            // shown rather than during construction.
            this.Load += ModalAnalysisDlg_Load;
        }

        private static DialogResult ShowInputDialog(ref string input)
        {
            System.Drawing.Size size = new System.Drawing.Size(200, 70);
            Form inputBox = new Form()
            {
                FormBorderStyle = FormBorderStyle.FixedDialog,
                ClientSize = size,
                Text = "Name"
            };

            TextBox textBox = new TextBox();
            textBox.Size = new Size(size.Width - 10, 23);
            textBox.Location = new System.Drawing.Point(5, 5);
            textBox.Text = input;
            inputBox.Controls.Add(textBox);

            Button okButton = new Button();
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.Text = "&OK";
            okButton.Location = new System.Drawing.Point(size.Width - 80 - 80, 39);
            inputBox.Controls.Add(okButton);

            Button cancelButton = new Button();
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.Text = "&Cancel";
            cancelButton.Location = new System.Drawing.Point(size.Width - 80, 39);
            inputBox.Controls.Add(cancelButton);

            inputBox.AcceptButton = okButton;
            inputBox.CancelButton = cancelButton;

            DialogResult result = inputBox.ShowDialog();
            input = textBox.Text;
            return result;
        }

        /// <summary>
        /// Returns the first session name, built from today's date or from strPrev, that no folder
        /// in the recordings directory starts with. Errors while creating or listing the directory
        /// are swallowed, which leaves folderArray empty and returns the base name unchanged.
        /// </summary>
        public string GetNextFilename(string strPrev)
        {
            _recordingDirectory = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "ModalRecordings");
            string[] folderArray = new string[0];
            try
            {
                if (!Directory.Exists(_recordingDirectory))
                {
                    Directory.CreateDirectory(_recordingDirectory);
                }
                folderArray = Directory.GetDirectories(_recordingDirectory);
            }
            catch { }

            string baseDate;
            if (strPrev == string.Empty)
            {
                DateTime today = DateTime.Now;
                baseDate = today.ToString("yyyy-MM-dd");
            }
            else
            {
                // Extract the base date, handling the case of multiple tries in a day
                if (strPrev.Length > 3 && strPrev[strPrev.Length - 3] == '_')
                {
                    // For example "abc_07" has '_' third from the end and "07" parses, so the base
                    // becomes "abc"; "abc_x7" fails the parse and is kept whole.
                    if (int.TryParse(strPrev.Substring(strPrev.Length - 2, 2), out _))
                    {
                        baseDate = strPrev.Substring(0, strPrev.Length - 3);
                    }
                    else
                    {
                        baseDate = strPrev;
                    }
                }
                else
                {
                    baseDate = strPrev;
                }

            }

            string fileCandidate = baseDate;
            int count = 0;
            bool foundExistingSession;
            // Trace with folders "X" and "X_01": "X" matches, so count becomes 1; "X_01" matches,
            // so count becomes 2; "X_02" matches nothing and is returned. StartsWith also matches
            // longer names, so a folder "X2" alone is enough to push "X" to "X_01".
            do
            {
                if (count > 0)
                {
                    string increment = count.ToString("D2");
                    fileCandidate = $"{baseDate}_{increment}";
                }

                // Check if any folder in folderArray contains the current file pattern
                foundExistingSession = false;
                foreach (string folder in folderArray)
                {
                    // GetFileNameWithoutExtension drops anything after the last dot, so a folder
                    // named "X.1" is compared as "X".
                    if (Path.GetFileNameWithoutExtension(folder).StartsWith(fileCandidate))
                    {
                        foundExistingSession = true;
                        count++;
                        break;
                    }
                }
            } while (foundExistingSession);

            return fileCandidate;
        }



        private void SetTimer()
        {
            // The timer fires every 100 ms and keeps firing because AutoReset is set, but it does
            // not start until SetRunState enables it.
            _refreshTimer = new System.Timers.Timer(100);

            // Hook up the Elapsed event for the timer. 
            _refreshTimer.Elapsed += OnTimedEvent;
            _refreshTimer.AutoReset = true;
        }

        private static void StartFrameTimer()
        {
            _refreshTimer.Enabled = true;
        }

        private static void StopFrameTimer()
        {
            _refreshTimer.Enabled = false;
        }

        /// <summary>
        /// Requests one camera preview frame per tick. A System.Timers.Timer with no synchronizing
        /// object raises Elapsed on a thread-pool thread, not the UI thread. gS3Camera stays null
        /// until InitCamera runs in Load.
        /// </summary>
        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            if (gS3Camera != null)
            {
                gS3Camera.TriggerCapture();
            }
        }

        private void TbSessionName_TextChanged(object sender, EventArgs e)
        {
            // The session name is used twice: once as the folder and once as the file prefix
            // inside it.
            _sessionSavePath = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "ModalRecordings", tbSessionName.Text, tbSessionName.Text);
        }

        private void ModalAnalysisDlg_FormClosed(object? sender, FormClosedEventArgs e)
        {
            // Stopping the shared timer ends preview triggers to the camera once the dialog is
            // gone.
            StopFrameTimer();
            this.DialogResult = DialogResult.None;
            Close();
        }

        private void NumAverages_ValueChanged(object? sender, EventArgs e)
        {
            _averages = (int)numAverages.Value;
        }

        private void CbPlaybackDev_SelectedIndexChanged(object? sender, EventArgs e)
        {
            _playbackDevGuid = _guidList[cbPlaybackDev.SelectedIndex];
        }

        /// <summary>
        /// Switching to Shaker shows the playback panel and re-enumerates audio devices. Selecting
        /// index 1 makes StartPlayback set DeviceNumber to 0, the first device after the default
        /// entry.
        /// </summary>
        private void CbExcitationMode_SelectedIndexChanged(object? sender, EventArgs e)
        {
            _modalExcitationMode = (ModalExcitationMode)cbExcitationMode.SelectedIndex;
            if (_modalExcitationMode == ModalExcitationMode.Shaker)
            {
                panel1.Visible = true;
                cbPlaybackDev.DataSource = GetAudioPlaybackDevices();
                cbPlaybackDev.SelectedIndex = 1;
            }
            else
            {
                panel1.Visible = false;
            }
        }
        private void ModalAnalysisDlg_Load(object sender, System.EventArgs e)
        {
            // The image control is created before the camera and DAQ. Either of those may call
            // Close if its hardware does not initialise.
            InitImageControl();
            InitCamera();
            InitializeTargetHardware();
            // KeyPreview is set in InitializeComponent, so the space bar reaches this handler even
            // when a child control has focus.
            KeyPress += ModalAnalysisDlg_KeyPress;
            _acquisitionCount = 0;
            UpdateAcqCount(_acquisitionCount);
        }

        private void ModalAnalysisDlg_KeyPress(object? sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                // PerformClick does nothing while btnStart is disabled, so the space bar is
                // ignored in the Disabled and Triggered states.
                btnStart.PerformClick();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Called from ModalSettingsDlg through _mascd. Each group of settings is compared with the
        /// current _mas and only the changed ones are sent to the camera; _mas is replaced last so
        /// these comparisons still see the old values.
        /// </summary>
        public void OnAcqSettingsChanged(ModalAcqSettings settings)
        {
            bool resolutionChanged = false;
            bool durationChanged = false;
            bool exposureChanged = false;
            bool formatChanged = false;
            if (settings.Width != _mas.Width || settings.Height != _mas.Height)
            {
                resolutionChanged = true;
                // ROIs drawn on the old frame size are dropped, and the dialog returns to Disabled
                // until new ones are drawn.
                if (_currentROIs != null)
                {
                    _currentROIs.Clear();
                }
                SetRunState(RunState.Disabled);
            }
            if (settings.FrameRate != _mas.FrameRate || settings.Duration != _mas.Duration)
            {
                durationChanged = true;
            }
            if (settings.ExposureMs != _mas.ExposureMs)
            {
                exposureChanged = true;
            }
            if (settings.Format != _mas.Format)
            {
                formatChanged = true;
            }
            System.Drawing.Color oldColor = statusStrip.BackColor;
            string strStatus = labelStatus.Text;
            // The camera updates run on the UI thread, so Refresh forces the blue status to paint
            // before they block; the saved colour and text are restored afterwards.
            statusStrip.BackColor = System.Drawing.Color.DodgerBlue;
            labelStatus.Text = "Updating Camera Settings...";
            Refresh();

            if (resolutionChanged)
            {
                // Centres the frame around fixed offsets and keeps the top even. For example
                // 1920x1080 gives top 600-540=60 and left 0; a height of 1022 gives 600-511=89,
                // which is bumped to 90.
                int top = 600 - settings.Height / 2;
                if (top % 2 != 0) top++;
                int left = 960 - settings.Width / 2;
                gS3Camera.UpdateFrameSize(settings.Width, settings.Height, left, top);
            }
            if (durationChanged)
            {
                gS3Camera.UpdateFramerate((float)settings.FrameRate, (float)settings.Duration);
            }
            if (exposureChanged)
            {
                gS3Camera.UpdateShutter(settings.ExposureMs);
            }
            if (formatChanged)
            {
                // Format 0 selects Bayer RG8 and any other value selects Mono12, matching the 0/1
                // values InitCamera stores in _mas.Format.
                enImageFormat format = settings.Format == 0 ? enImageFormat.PXL_FORMAT_BAYER_RG8 : enImageFormat.PXL_FORMAT_MONO12;
                gS3Camera.UpdatePixelFormat(format);
            }

            statusStrip.BackColor = oldColor;
            labelStatus.Text = strStatus;
            _mas = settings;
        }

        /// <summary>
        /// Camera capture callback. It decides from the first frame's byte count whether the data
        /// is one byte per pixel: at 1920x1080 exactly 2,073,600 bytes is used as is, and any other
        /// length is converted from 12-bit to 8-bit first.
        /// </summary>
        public void OnSingleCaptureComplete(LightweightImage[] lwi)
        {
            int numImages = lwi.Length;
            int requiredSize = _mas.Height * _mas.Width;  // 8 bpp
            int monofied = 0;
            if (lwi[0]._bytes.Length == requiredSize)
            {
                monofied = 0;
            }
            else
            {
                monofied = 1;
            }

            Image<Gray, byte> im = new Image<Gray, byte>(_mas.Width, _mas.Height);
            im.Bytes = monofied == 0 ? lwi[0]._bytes : ConvertImageData.ConvertBytesTwelveToBytesEight((UInt16)_mas.Width, (UInt16)_mas.Height, lwi[0]._bytes);
            this._fullImageLeft = im.ToBitmap();

            // The second frame is converted according to _mas.Format, not by its byte count. With
            // two frames only the bitmaps are stored; the image control is updated only when a
            // single frame arrives.
            if (numImages > 1)
            {
                if (_mas.Format == 0)
                {
                    im.Bytes = lwi[1]._bytes;
                }
                else
                {
                    im.Bytes = ConvertImageData.ConvertBytesTwelveToBytesEight((UInt16)_mas.Width, (UInt16)_mas.Height, lwi[1]._bytes);
                }

                this._fullImageRight = im.ToBitmap();
            }
            else
            {
                _imageControl.SetImage(null, null, this._fullImageLeft);
            }
        }

        /// <summary>
        /// Receives acquisition state changes from the DAQ through the delegate registered in
        /// InitializeTargetHardware and passes them on to the camera.
        /// </summary>
        public void OnAcqStateChanged(ModalAcqState state)
        {
            if (gS3Camera != null)
                gS3Camera.SetAcqState(state);
        }

        /// <summary>
        /// Review callback from ModalPlotDlg. Keeping starts the next acquisition if btnStart is
        /// enabled. Discarding deletes the record and lowers the count, so after discarding the
        /// third acquisition the next one is numbered 3 again and uses the same file names.
        /// </summary>
        public void OnKeepData(bool keepData, int index)
        {
            if (keepData)
            {
                btnStart.PerformClick();
            }
            else
            {
                _mdc.DeleteRecord(index);
                _acquisitionCount--;
                UpdateAcqCount(_acquisitionCount);
            }
        }

        private void InitCamera()
        {
            gS3Camera = new GS3Camera(_logger);
            gS3Camera.SetDelegates(_tcd);
            // Init returns the settings the camera actually uses, or null on failure, in which
            // case the dialog closes.
            CameraSettings cameraSettings = gS3Camera.Init(_mas);
            if (cameraSettings == null)
            {
                Close();
                return;
            }
            // _mas is overwritten with the camera's real size and format, so later comparisons in
            // OnAcqSettingsChanged start from what the camera reports.
            _mas.Width = (int)cameraSettings.Width;
            _mas.Height = (int)cameraSettings.Height;
            // One camera format code maps to _mas.Format 0 and every other code to 1.
            if (cameraSettings.Format == (uint)(0x00400000))
            {
                _mas.Format = 0;
            }
            else
            {
                _mas.Format = 1;
            }
            _mas.EAspectRatio = gS3Camera.GetAspectRatio(_mas.Width, _mas.Height);
        }

        private void InitializeTargetHardware()
        {
            DaqHardware.DaqHW hw = DaqHardware.DaqHW.DT_9837A;
            _daqHW = new DaqHardware(hw);
            // On failure the dialog is closed after the message box.
            if (!_daqHW.Init())
            {
                MessageBox.Show("Data Acquisition Hardware Not Found. Please check connections.",
                        "Hardware Not Found",
                        MessageBoxButtons.OK);
                Close();
            }
            // Registers OnAcqStateChanged so DAQ state changes reach the camera.
            _daqHW.SetDelegates(_masd);
            _sessionSavePath = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "ModalRecordings", tbSessionName.Text, tbSessionName.Text);
        }

        /// <summary>
        /// true means no ROI is available, giving Disabled; false means ROIs exist, giving Stopped
        /// and enabling Acquire.
        /// </summary>
        private void ShowAnnotation(bool bEnable)
        {
            if (bEnable)
            {
                SetRunState(RunState.Disabled);
            }
            else
            {
                SetRunState(RunState.Stopped);
            }
        }

        /// <summary>
        /// ImageControl calls this with the full ROI list after every change. An empty list
        /// disables acquisition and clears every stored record, because each record holds data for
        /// each ROI. It returns CANCEL in that case and SUCCESS otherwise.
        /// </summary>
        private enResult OnROIDefined(List<Roi> listROIs)
        {
            Console.WriteLine("OnRoiDefined Count = {0}", listROIs.Count);
            if (listROIs.Count == 0)
            {
                ShowAnnotation(true);
                if (_mdc != null && _mdc.ModalRecordList.Count > 0)
                {
                    MessageBox.Show("ROI was removed during the session and the associated data is no longer valid.", "Acknowledge Data Deletion");
                    _mdc.ModalRecordList.Clear();
                    _acquisitionCount = 0;
                    UpdateAcqCount(_acquisitionCount);
                    _mpd.Visible = false;
                } 
                return enResult.CANCEL;
            }
            else if (listROIs.Count >= 1)
            {
                ShowAnnotation(false);
                // Records store one OpticalTriax per ROI that existed when they were acquired. If
                // two ROIs were recorded and a third is drawn, 3 > 2, so the newest ROI is removed
                // from the list, which is the same list object _currentROIs keeps.
                if (_mdc != null && _mdc.ModalRecordList.Count > 0 && listROIs.Count > _mdc.ModalRecordList[0].OpticalTriaxList.Count)
                {
                    MessageBox.Show("This session has already been started. To add a new ROI, please create a new session or remove existing measurements.", "Session in Progress", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    listROIs.RemoveAt(listROIs.Count - 1);
                }
            }

            _currentROIs = listROIs;
 

            return enResult.SUCCESS;
        }

        private void InitImageControl()
        {
            this._imageControl = new ImageControl(_logger, OnROIDefined, null, string.Empty, false);
            this._imageControl.AllowAnnotations = false;
            this._imageControl.AllowGrid(false);
            this._imageControl.Dock = DockStyle.Fill;
            // Selecting an ROI on the image opens or focuses its plot through
            // AnnotationContainer_ActiveAnnotationChanged.
            this._imageControl.AnnotationContainer.ActiveAnnotationChanged += new AnnotationContainer.ActiveAnnotationChangedHandler(AnnotationContainer_ActiveAnnotationChanged);

            List<Color> colors = new List<Color>();
            colors.Add(Color.Red);
            colors.Add(Color.Blue);
            colors.Add(Color.Green);
            colors.Add(Color.Orange);
            colors.Add(Color.Yellow);
            colors.Add(Color.Pink);
            colors.Add(Color.Purple);
            // Seven colours are supplied for the multi-ROI mode enabled on the next line.
            _imageControl.RoiColors = colors;
            _imageControl.EnableROI(enROIMode.MultiROI, true);
            panelImageControl.Controls.Add(_imageControl);
            // Starts in Disabled, so Acquire stays unavailable until the first ROI is drawn.
            ShowAnnotation(true);
        }

        /// <summary>
        /// Drops the first three characters of the name and parses the rest, so a name ending in
        /// "2" after a three-character prefix gives 2. Convert.ToInt32 throws FormatException if
        /// the remainder is not a number.
        /// </summary>
        private int RoiNameToIndex(string roiName)
        {
            return Convert.ToInt32(roiName.Remove(0, 3));
        }

        private void AnnotationContainer_ActiveAnnotationChanged(object sender, Annotation annot)
        {
            if ((annot != null) && (annot.Creating == false))
            {
                // Once an ROI is finished and selected, its points and anchor are locked so it
                // cannot be changed after data has been recorded for it.
                annot.LockPoints = annot.LockAnchor = true;
                int index = RoiNameToIndex(annot.Name);
                if (index > 0 && _acquisitionCount > 0)
                {
                    if (!_mpd.Visible)
                    {
                        _mpd.UpdatePlotControls(true);
                    }
                    // ROI numbers from the name start at 1 and the plot dialog's index starts at
                    // 0, so ROI 1 selects plot index 0.
                    _mpd.SetRoiIndex(index - 1);
                    _mpd.Focus();
                }
            }
        }

        private void UpdateAcqCount(int count)
        {
            labelCount.Text = "Count: " + count.ToString();
        }

        /// <summary>
        /// The number comes from _acquisitionCount in three digits, so acquisition 7 of session S
        /// gives ...\S\S_007 plus the extension. The .quavirex and .rmf files of one acquisition
        /// share that number.
        /// </summary>
        private string BuildFileName(int averageCount, string extension)
        {
            string format = "D3";
            return (_sessionSavePath + "_" + _acquisitionCount.ToString(format) + extension);
        }

        public void SetRunState(RunState state)
        {
            runState = state;
            switch (state)
            {
                case RunState.Disabled:
                    btnStart.Text = "Acquire";
                    labelStatus.Text = "Draw ROI to Begin";
                    statusStrip.BackColor = Color.LightGray;
                    btnStart.Enabled = false;
                    // Only Disabled and Stopped turn the preview timer back on; StartAcqWorker
                    // stops it before arming, and the Armed and Triggered cases leave it off.
                    StartFrameTimer();
                    break;
                case RunState.Stopped:
                    btnStart.Text = "Acquire";
                    labelStatus.Text = "Ready";
                    statusStrip.BackColor = Color.LightGreen;
                    btnStart.Enabled = true;
                    btnStart.Select();
                    StartFrameTimer();
                    break;
                case RunState.Armed:
                    // In Armed the button reads Stop and stays enabled, so a click cancels the
                    // worker through btnStart_Click. Triggered disables it until the data has been
                    // captured.
                    btnStart.Text = "Stop";
                    labelStatus.Text = "Awaiting Trigger...";
                    statusStrip.BackColor = Color.Yellow;
                    btnStart.Enabled = true;
                    break;
                case RunState.Triggered:
                    btnStart.Text = "Stop";
                    labelStatus.Text = "Acquiring Data...";
                    statusStrip.BackColor = Color.Orange;
                    btnStart.Enabled = false;
                    break;


                default:
                    break;
            }
        }

        /// <summary>
        /// The worker's progress reporting and cancellation support are switched on in
        /// InitializeComponent.
        /// </summary>
        private void InitializeBackgroundWorker()
        {
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
            backgroundWorker1.ProgressChanged += backgroundWorker1_ProgressChanged;
        }

        /// <summary>
        /// Runs on a worker thread. Cancellation is checked once, before the DAQ is configured.
        /// </summary>
        private void backgroundWorker1_DoWork(object? sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                double acqRate = _mas.AcqRate;
                double frameRate = _mas.FrameRate;
                double sampleInterval = 1.0 / acqRate;
                // Sample count is duration times acquisition rate, truncated; for example 1.5 at
                // 1000 gives 1500.
                int nToCapture = (int)((double)_mas.Duration / sampleInterval);
                // Trigger level and both sensitivities are scaled by 1/1000; for example a trigger
                // level of 0.5 with a stimulus sensitivity of 10 gives 0.005.
                double triggerLevel = (double)_mas.TriggerLevel * (double)_mas.StimulusSensitivity / 1000.0;
                double pretrig = (double)_mas.PretrigPercent;
                double stimSens = (double)_mas.StimulusSensitivity / 1000;
                double refSens = (double)_mas.ReferenceSensitivity / 1000;

                _daqHW.Configure(acqRate, frameRate, nToCapture, triggerLevel, pretrig, stimSens, refSens);
                // The worker is handed to the DAQ; backgroundWorker1_ProgressChanged expects its
                // progress values to be DaqHardware.AcqMessage codes.
                _daqHW.AcquireData(worker);
            }
        }

        private void SaveToJsonFile(string json, string filename)
        {
            StreamWriter swJson = new StreamWriter(filename);
            swJson.WriteLine(json);
            swJson.Flush();
            swJson.Close();
        }

        /// <summary>
        /// Writes the four DAQ channels to slots 0 to 3 in the order Stimulus, Sync, Reference,
        /// Readback, then the X series of each ROI in ROI order. The record must hold at least as
        /// many OpticalTriax entries as _currentROIs has ROIs.
        /// </summary>
        private void SaveToMatlab(ModalRecord modalRecord, int index)
        {
            ModalFileAccess rmfa = new ModalFileAccess();
            string fileName = BuildFileName(index, ".rmf");     // Matlab
            rmfa.CreateModalFile(fileName, _mas.FrameRate, _mas.AcqRate);
            rmfa.OpenModalFile(fileName);
            rmfa.WriteDaqData(modalRecord.DaqStream.Stimulus, 0);
            rmfa.WriteDaqData(modalRecord.DaqStream.Sync, 1);
            rmfa.WriteDaqData(modalRecord.DaqStream.Reference, 2);
            rmfa.WriteDaqData(modalRecord.DaqStream.Readback, 3);
            for (int i = 0; i < _currentROIs.Count; i++)
            {
                rmfa.WriteRoiData(modalRecord.OpticalTriaxList[i].X, i);
            }
            rmfa.CloseModalFile();

        }

        /// <summary>
        /// BackgroundWorker raises this on the UI thread after DoWork returns. A cancelled run
        /// reaches no branch here.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
                SetRunState(RunState.Stopped);
            }
            else if (!e.Cancelled)
            {
                List<double[]> daqData = _daqHW.GetData();
                if (daqData != null)
                {
                    // The count is raised first so both output files and the record carry the new
                    // acquisition number.
                    _acquisitionCount++;
                    double[] sync = daqData[1];

                    TachProcessor tachProc = new TachProcessor();
                    // Channel 1 is the sync channel; its tach pulse count and the camera's extra
                    // frames decide how many frames are skipped when the frame buffer is saved.
                    uint discardCount = tachProc.CountTachs(sync);
                    uint tachCameraCount = _daqHW.GetTachCount();
                    // This counts camera frames beyond the tach pulses the DAQ saw. Both values
                    // are uint, so it is 0 when the camera counted fewer frames than tach pulses.
                    uint frameCount = gS3Camera.GetFrameCount();
                    uint extraFrames = (frameCount > tachCameraCount) ? frameCount - tachCameraCount : 0;
                    Console.WriteLine("Extra Frames = {0}", extraFrames);

                    string filename = BuildFileName(_acquisitionCount, ".quavirex");
                    _lastRecording = filename;
                    gS3Camera.SaveFrameBufferToFile(filename, discardCount + extraFrames, discardCount + 1, _mas.FrameRate, _mas.Format);

                    UpdateAcqCount(_acquisitionCount);
                    ModalCalcDisplacement displacement = new ModalCalcDisplacement();
                    // Displacement is computed from the file just saved, one OpticalTriax per
                    // current ROI.
                    List<OpticalTriax> opticalTriaxList = displacement.ComputeDisplacement(filename, _currentROIs, _mas.Distance, _mas.FocalLength, _mas.AcqRate, _mas.FrameRate);

                    DaqStream stream = new DaqStream(daqData[0], daqData[1], daqData[2], daqData[3]);

                    SetRunState(RunState.Stopped);
                    int syncEdge = ModalMath.FindEdge(stream.Sync, 1.5);
                    int stimEdge = ModalMath.FindEdge(stream.Stimulus, _mas.TriggerLevel);
                    // Uses the first ROI's X series. Acquire is only enabled while at least one
                    // ROI exists, so the list is not empty here.
                    int respEdge = ModalMath.FindEdge(opticalTriaxList[0].X, 0.25);
                    Console.WriteLine($"Hit #{_acquisitionCount} Sync Edge: {syncEdge} Stim Edge: {stimEdge} Resp Edge: {respEdge} Corrected = {respEdge + syncEdge}");
                    // Of the three edges found, only syncEdge is stored in the record; the others
                    // are only printed.
                    ModalRecord modalRecord = new ModalRecord(stream, opticalTriaxList, syncEdge, filename, _mas.FrameRate);
                    _mdc.AddRecord(modalRecord);
                    SaveToMatlab(modalRecord, _acquisitionCount);

                    _mpd.UpdateDataSet(_mdc, _currentROIs);
                    // Impact mode with review on shows the plot and waits for OnKeepData; with
                    // review off the next acquisition starts at once. Shaker mode repeats until
                    // the average count is reached: with averages 2, the first run gives 1 < 2 and
                    // restarts, and the second gives 2, ending with "Averaging Complete".
                    if (_modalExcitationMode == ModalExcitationMode.Impact)
                    {
                        if (cbShowAcq.Checked)
                        {
                            _mpd.UpdatePlotControls(true);
                        }
                        else
                        {
                            StartAcqWorker();
                        }
                    }
                    else
                    {
                        if (_acquisitionCount < _averages)
                        {
                            StartAcqWorker();
                        }
                        else{
                            _mpd.UpdatePlotControls(true);
                            labelStatus.Text = "Averaging Complete";
                        }
                    }
                }
                else
                {
                    SetRunState(RunState.Stopped);
                }

            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress values are AcqMessage codes. Completed needs no state change here because
            // RunWorkerCompleted handles the end of the acquisition.
            switch ((DaqHardware.AcqMessage)e.ProgressPercentage)
            {
                case DaqHardware.AcqMessage.Started:
                    SetRunState(RunState.Armed);
                    break;
                case DaqHardware.AcqMessage.Triggered:
                    SetRunState(RunState.Triggered);
                    break;
                case DaqHardware.AcqMessage.Completed:
                    break;
                default:
                    break;
            }
        }

        private void btnAcqSettings_Click(object sender, EventArgs e)
        {
            // Changes made in the settings dialog come back through _mascd into
            // OnAcqSettingsChanged.
            modalSettingsDlg = new ModalSettingsDlg(_mascd, _mas);
            modalSettingsDlg.ShowDialog(this);
        }


        private void StartAcqWorker()
        {
            // The preview timer is stopped first so preview triggers do not reach the camera
            // during the acquisition. RunWorkerAsync throws InvalidOperationException if the
            // worker is still busy.
            StopFrameTimer();
            backgroundWorker1.RunWorkerAsync();
            if (_modalExcitationMode == ModalExcitationMode.Shaker && _acquisitionCount < _averages)
            {
                // StartPlayback blocks this thread with sleeps, starting the audio after the
                // worker has been launched: 3000 ms before the first acquisition, or duration
                // times pretrigger percent afterwards, so 2 s at 10 % waits 200 ms.
                StartPlayback();
            }
        }

        /// <summary>
        /// Looks for a folder with that name directly under _recordingDirectory, which
        /// GetNextFilename sets.
        /// </summary>
        private bool SessionExists(string _filename)
        {
            string _sessionPath = Path.Combine(_recordingDirectory, _filename);
            if (Directory.Exists(_sessionPath))
            {
                return true;
            }
            return false;
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            if (runState == RunState.Stopped)
            {
                // The container is created on the first acquisition of a session from the settings
                // current at that time. It is reused until CreateNewSession sets it back to null.
                if (_mdc == null)
                {
                    _mdc = new ModalDataContainer(_mas.AcqRate, _mas.FrameRate, _mas.Duration, 5, 5, 9);
                }
                StartAcqWorker();
            }
            else
            {
                // Reached in Armed state; the worker's cancellation flag is set.
                backgroundWorker1.CancelAsync();
            }
        }

        private void ModalAnalysisDlg_Load_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Lists devices from DirectSoundOut.Devices; descriptions go to the combo box and GUIDs to
        /// _guidList at the same positions.
        /// </summary>
        private List<string> GetAudioPlaybackDevices()
        {
            var playbackDevices = new List<string>();
            _guidList = new List<Guid>();

            foreach (var device in DirectSoundOut.Devices)
            {
                Console.WriteLine($"{device.Guid} {device.ModuleName} {device.Description}");
                playbackDevices.Add(device.Description);
                _guidList.Add(device.Guid);
            }
            return playbackDevices;
        }

        private void btnSelectSignal_Click(object sender, EventArgs e)
        {

            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.InitialDirectory = "c:\\";
                openFileDialog.Filter = "wav files (*.wav)|*.wav";
                openFileDialog.FilterIndex = 2;
                openFileDialog.RestoreDirectory = true;

                // A cancelled dialog disables Play but keeps any previously chosen _filePath.
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    _filePath = openFileDialog.FileName;
                    tbSignalFilename.Text = _filePath;
                    btnPlay.Enabled = true;
                }
                else
                {
                    btnPlay.Enabled = false;
                }
            }
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            // The third argument is half the current frame rate, for example 3000 for 6000.
            ChirpCreator chirpCreator = new ChirpCreator(16000, 10, _mas.FrameRate / 2, _mas.Duration);
            chirpCreator.ShowDialog();
        }

        /// <summary>
        /// The reader is disposed and nulled so the next StartPlayback reopens the file and
        /// re-initialises the output. A stop that comes in after StartPlayback has played the
        /// reader again belongs to the earlier playback and is passed over.
        /// </summary>
        private void OnPlaybackStopped(object? sender, StoppedEventArgs args)
        {
            if (outputDevice.PlaybackState == PlaybackState.Playing)
                return;
            audioFile.Dispose();
            audioFile = null;
            btnPlay.Text = "Play";
        }

        private void StartPlayback()
        {

            // The output device is created and subscribed once and reused after that.
            if (outputDevice == null)
            {
                outputDevice = new WaveOutEvent();
                outputDevice.PlaybackStopped += OnPlaybackStopped;
            }
            // A fresh reader is opened and the device re-initialised only when OnPlaybackStopped
            // has disposed the previous one.
            if (audioFile == null)
            {
                audioFile = new AudioFileReader(_filePath);
                outputDevice.NumberOfBuffers = 4;
                outputDevice.DesiredLatency = 1000; // Buffer time in msec
                // The chosen device: the primary sound driver (first in the list) is waveOut's default (-1),
                // the others follow in waveOut's order.
                outputDevice.DeviceNumber = _guidList.IndexOf(_playbackDevGuid) - 1;
                outputDevice.Init(audioFile);
            }
            // Polls every 50 ms until any earlier playback has finished; this blocks the calling
            // thread, which is the UI thread.
            while (outputDevice.PlaybackState == PlaybackState.Playing)
            {
                System.Threading.Thread.Sleep(50);
            }
            // A playback that ended during this wait has its stopped handler still queued behind
            // this thread, so the reader it left at its end is rewound here.
            audioFile.Position = 0;
            if (_acquisitionCount == 0)  // First time
            {
                System.Threading.Thread.Sleep(3000);
            }
            else
            {
                System.Threading.Thread.Sleep((int)(1000.0 * _mas.Duration * _mas.PretrigPercent / 100.0));
            }
            outputDevice.Play();
            btnPlay.Text = "Stop";

        }

        private void btnPlay_Click(object sender, EventArgs e)
        {
            // The button text doubles as the playback state.
            if (btnPlay.Text == "Play")
            {
                StartPlayback();
                btnPlay.Text = "Stop";
            }
            else
            {
                btnPlay.Text = "Play";
                // Stop raises PlaybackStopped, whose handler disposes the reader and sets the text
                // again.
                outputDevice?.Stop();
            }

        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Setting the text raises TextChanged, which recomputes _sessionSavePath. Clearing and
        /// nulling the ROI list, nulling _mdc and resetting the count make the next Acquire start a
        /// fresh container with numbering from 1.
        /// </summary>
        private void CreateNewSession(string sessionName)
        {
            tbSessionName.Text = sessionName;
            _mdc = null;
            _acquisitionCount = 0;
            UpdateAcqCount(0);
            if (_currentROIs != null)
            {
                _currentROIs.Clear();
            }
            _currentROIs = null;
            _mpd.Visible = false;
            SetRunState(RunState.Disabled);
        }

        /// <summary>
        /// Files and subfolders are deleted first because the final non-recursive Directory.Delete
        /// only succeeds on an empty folder.
        /// </summary>
        private void DeleteExistingSession(string _filename)
        {
            string _sessionPath = Path.Combine(_recordingDirectory, _filename);
            DirectoryInfo directoryInfo = new DirectoryInfo(_sessionPath);
            foreach(FileInfo fileInfo in directoryInfo.GetFiles())
            {
                fileInfo.Delete();
            }
            foreach (DirectoryInfo subDir in directoryInfo.GetDirectories())
            {
                subDir.Delete(true);
            }
            Directory.Delete(_sessionPath);
        }




        /// <summary>
        /// Asks for a name prefilled with the current one. An existing folder with that name is
        /// deleted only after the user confirms; otherwise _sessionSavePath is set directly before
        /// the session is reset.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string sessionName = tbSessionName.Text;
            ModalSessionNameDlg msnd = new ModalSessionNameDlg(tbSessionName.Text);
            if (msnd.ShowDialog() == DialogResult.OK)
            {
                sessionName = msnd.GetName();
                if (SessionExists(sessionName))
                {
                    // If the user answers No, the current session is kept as it is.
                    if (MessageBox.Show("There is an existing session with this name. Do you want to overwrite the existing session?", "Session Already Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        DeleteExistingSession(sessionName);
                        _sessionSavePath = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "ModalRecordings", sessionName, sessionName);
                    }
                    else
                        return;
                }
                else
                {
                    _sessionSavePath = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "ModalRecordings", sessionName, sessionName);
                }
                CreateNewSession(sessionName);
            }
        }

        private void btnFrfMap_Click(object sender, EventArgs e)
        {
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbSessionName;
        private System.Windows.Forms.Button btnAcqSettings;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Panel panelImageControl;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.CheckBox cbShowAcq;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.Label labelCount;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbExcitationMode;
        private System.Windows.Forms.ComboBox cbPlaybackDev;
        private System.Windows.Forms.Label labelPlaybackDev;
        private System.Windows.Forms.TextBox tbSignalFilename;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnSelectSignal;
        private System.Windows.Forms.Button btnCreate;
        private System.Windows.Forms.Button btnPlay;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.NumericUpDown numAverages;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnFrfMap;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. KeyPreview lets the space-bar handler see keys first, tbSessionName is
        /// disabled so the name changes only through New Session, panel1 holds the Shaker controls
        /// and starts hidden, and numAverages starts at 1 with a minimum of 1 before the
        /// constructor raises it to 2.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.tbSessionName = new System.Windows.Forms.TextBox();
            this.btnAcqSettings = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.panelImageControl = new System.Windows.Forms.Panel();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.labelStatus = new System.Windows.Forms.Label();
            this.cbShowAcq = new System.Windows.Forms.CheckBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.labelCount = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbExcitationMode = new System.Windows.Forms.ComboBox();
            this.cbPlaybackDev = new System.Windows.Forms.ComboBox();
            this.labelPlaybackDev = new System.Windows.Forms.Label();
            this.tbSignalFilename = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnSelectSignal = new System.Windows.Forms.Button();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnPlay = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.numAverages = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.btnFrfMap = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numAverages)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Session Name";
            // 
            // tbSessionName
            // 
            this.tbSessionName.Enabled = false;
            this.tbSessionName.Location = new System.Drawing.Point(86, 10);
            this.tbSessionName.Name = "tbSessionName";
            this.tbSessionName.Size = new System.Drawing.Size(100, 20);
            this.tbSessionName.TabIndex = 2;
            this.tbSessionName.Text = "DUT";
            this.tbSessionName.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnAcqSettings
            // 
            this.btnAcqSettings.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnAcqSettings.Location = new System.Drawing.Point(283, 8);
            this.btnAcqSettings.Name = "btnAcqSettings";
            this.btnAcqSettings.Size = new System.Drawing.Size(73, 23);
            this.btnAcqSettings.TabIndex = 4;
            this.btnAcqSettings.Text = "Settings";
            this.btnAcqSettings.UseVisualStyleBackColor = false;
            this.btnAcqSettings.Click += new System.EventHandler(this.btnAcqSettings_Click);
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnStart.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnStart.Enabled = false;
            this.btnStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStart.Location = new System.Drawing.Point(172, 848);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(263, 42);
            this.btnStart.TabIndex = 5;
            this.btnStart.Text = "ACQUIRE";
            this.btnStart.UseVisualStyleBackColor = false;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // panelImageControl
            // 
            this.panelImageControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelImageControl.Location = new System.Drawing.Point(12, 45);
            this.panelImageControl.Name = "panelImageControl";
            this.panelImageControl.Size = new System.Drawing.Size(1422, 794);
            this.panelImageControl.TabIndex = 6;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            // 
            // labelStatus
            // 
            this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelStatus.Location = new System.Drawing.Point(556, 848);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(492, 42);
            this.labelStatus.TabIndex = 0;
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cbShowAcq
            // 
            this.cbShowAcq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbShowAcq.AutoSize = true;
            this.cbShowAcq.Checked = true;
            this.cbShowAcq.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbShowAcq.Location = new System.Drawing.Point(12, 864);
            this.cbShowAcq.Name = "cbShowAcq";
            this.cbShowAcq.Size = new System.Drawing.Size(121, 17);
            this.cbShowAcq.TabIndex = 8;
            this.cbShowAcq.Text = "Review Acquisitions";
            this.cbShowAcq.UseVisualStyleBackColor = true;
            // 
            // statusStrip
            // 
            this.statusStrip.Location = new System.Drawing.Point(0, 899);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(1449, 22);
            this.statusStrip.TabIndex = 9;
            this.statusStrip.Text = "statusStrip1";
            // 
            // labelCount
            // 
            this.labelCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCount.Location = new System.Drawing.Point(441, 848);
            this.labelCount.Name = "labelCount";
            this.labelCount.Size = new System.Drawing.Size(109, 42);
            this.labelCount.TabIndex = 10;
            this.labelCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(359, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Mode";
            // 
            // cbExcitationMode
            // 
            this.cbExcitationMode.FormattingEnabled = true;
            this.cbExcitationMode.Location = new System.Drawing.Point(397, 10);
            this.cbExcitationMode.Name = "cbExcitationMode";
            this.cbExcitationMode.Size = new System.Drawing.Size(74, 21);
            this.cbExcitationMode.TabIndex = 12;
            // 
            // cbPlaybackDev
            // 
            this.cbPlaybackDev.FormattingEnabled = true;
            this.cbPlaybackDev.Location = new System.Drawing.Point(197, 9);
            this.cbPlaybackDev.Name = "cbPlaybackDev";
            this.cbPlaybackDev.Size = new System.Drawing.Size(222, 21);
            this.cbPlaybackDev.TabIndex = 14;
            // 
            // labelPlaybackDev
            // 
            this.labelPlaybackDev.AutoSize = true;
            this.labelPlaybackDev.Location = new System.Drawing.Point(125, 12);
            this.labelPlaybackDev.Name = "labelPlaybackDev";
            this.labelPlaybackDev.Size = new System.Drawing.Size(66, 13);
            this.labelPlaybackDev.TabIndex = 13;
            this.labelPlaybackDev.Text = "Audio Ouput";
            // 
            // tbSignalFilename
            // 
            this.tbSignalFilename.Enabled = false;
            this.tbSignalFilename.Location = new System.Drawing.Point(425, 9);
            this.tbSignalFilename.Name = "tbSignalFilename";
            this.tbSignalFilename.Size = new System.Drawing.Size(335, 20);
            this.tbSignalFilename.TabIndex = 15;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(979, 15);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(23, 13);
            this.label3.TabIndex = 16;
            this.label3.Text = "File";
            this.label3.Visible = false;
            // 
            // btnSelectSignal
            // 
            this.btnSelectSignal.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnSelectSignal.Location = new System.Drawing.Point(766, 7);
            this.btnSelectSignal.Name = "btnSelectSignal";
            this.btnSelectSignal.Size = new System.Drawing.Size(32, 23);
            this.btnSelectSignal.TabIndex = 17;
            this.btnSelectSignal.Text = "...";
            this.btnSelectSignal.UseVisualStyleBackColor = false;
            this.btnSelectSignal.Click += new System.EventHandler(this.btnSelectSignal_Click);
            // 
            // btnCreate
            // 
            this.btnCreate.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnCreate.Location = new System.Drawing.Point(804, 7);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(76, 23);
            this.btnCreate.TabIndex = 18;
            this.btnCreate.Text = "Create Chirp";
            this.btnCreate.UseVisualStyleBackColor = false;
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnPlay.Location = new System.Drawing.Point(886, 7);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(68, 23);
            this.btnPlay.TabIndex = 19;
            this.btnPlay.Text = "Play";
            this.btnPlay.UseVisualStyleBackColor = false;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.numAverages);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.btnCreate);
            this.panel1.Controls.Add(this.btnSelectSignal);
            this.panel1.Controls.Add(this.btnPlay);
            this.panel1.Controls.Add(this.tbSignalFilename);
            this.panel1.Controls.Add(this.labelPlaybackDev);
            this.panel1.Controls.Add(this.cbPlaybackDev);
            this.panel1.Location = new System.Drawing.Point(477, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1012, 35);
            this.panel1.TabIndex = 0;
            this.panel1.Visible = false;
            // 
            // numAverages
            // 
            this.numAverages.Location = new System.Drawing.Point(68, 9);
            this.numAverages.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numAverages.Name = "numAverages";
            this.numAverages.Size = new System.Drawing.Size(51, 20);
            this.numAverages.TabIndex = 21;
            this.numAverages.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numAverages.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 12);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 13);
            this.label4.TabIndex = 20;
            this.label4.Text = "Averages";
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.button1.Location = new System.Drawing.Point(192, 8);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(85, 23);
            this.button1.TabIndex = 17;
            this.button1.Text = "New Session";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnFrfMap
            // 
            this.btnFrfMap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnFrfMap.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnFrfMap.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFrfMap.Location = new System.Drawing.Point(1168, 848);
            this.btnFrfMap.Name = "btnFrfMap";
            this.btnFrfMap.Size = new System.Drawing.Size(263, 42);
            this.btnFrfMap.TabIndex = 18;
            this.btnFrfMap.Text = "FRFMap";
            this.btnFrfMap.UseVisualStyleBackColor = false;
            this.btnFrfMap.Click += new System.EventHandler(this.btnFrfMap_Click);
            // 
            // ModalAnalysisDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1449, 921);
            this.Controls.Add(this.btnFrfMap);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbExcitationMode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelCount);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnAcqSettings);
            this.Controls.Add(this.cbShowAcq);
            this.Controls.Add(this.tbSessionName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panelImageControl);
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(1000, 800);
            this.Name = "ModalAnalysisDlg";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.ModalAnalysisDlg_Load_1);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numAverages)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
