/*
 * Drives the viewer window. Browse opens a recording through the input ImageFileAccess, which
 * fills _recProps, and frames are then read one at a time by a zero-based index into the picture
 * box, stepped by the arrow buttons or a playback timer. Most analysis and export buttons pass
 * that same reader, _recProps and file path to a separate dialog or helper, so they assume a
 * recording is already open. Two optional background tasks, started on open, read or copy the
 * recording's .div files only to log timings. The resize handler keeps the button grid and arrows
 * anchored to the lower right of the window.
 */
using DevExpress.XtraEditors;
using ImageAccess;
using Newtonsoft.Json;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using LorraRex;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace RecordingViewer
{
    public partial class RecordingViewer : Form
    {
        #region data_members
        /// <summary>
        /// One logger for the whole viewer; most dialogs below are given this instance, so their
        /// messages go to the same log.
        /// </summary>
        readonly QUAVIREX_log _logger = new QUAVIREX_log("Debug.log", true);

        /// <summary>
        /// Kept across Browse clicks so the next dialog starts from the last chosen path instead of
        /// the default folder.
        /// </summary>
        OpenFileDialog _ofd;
        /// <summary>
        /// Full path of the open recording; the preload and copy tasks and many dialogs derive
        /// their own paths from it.
        /// </summary>
        string _filename;

        /// <summary>
        /// Reader for the open recording. OpenFile opens it, FormClosing closes it, and every
        /// frame-reading dialog shares this one instance.
        /// </summary>
        ImageFileAccess _imageFileAccess_In;
        /// <summary>
        /// Built without the logger and handed only to the stabilize and flicker steps, alongside
        /// the reader.
        /// </summary>
        ImageFileAccess _imageFileAccess_Out;
        /// <summary>
        /// Filled by OpenImageFile and null until a recording opens; handlers that use it assume
        /// Browse has already succeeded.
        /// </summary>
        RecordingProperties _recProps;

        /// <summary>
        /// OpenFile sets its interval from the recording's frame rate; each tick advances one
        /// frame.
        /// </summary>
        Timer _playbackTimer;
        /// <summary>
        /// Zero-based index of the frame on screen, while textBoxImageToRead shows it one-based, so
        /// index 4 appears as 5.
        /// </summary>
        uint _imgIdx;

        /// <summary>
        /// The export and test helpers are created once in the constructor and reused on every
        /// click.
        /// </summary>
        ExportVideo _exportVideo;
        TestVideo _testVideo;
        ExportFolder _exportFolder;
        ExportFrames _exportFrames;
        ExportTimes _exportTimes;
        /// <summary>
        /// Modeless filtering window, kept so that repeated clicks reuse it until the user closes
        /// it.
        /// </summary>
        FreqBasedFiltering _fbf;
        /// <summary>
        /// Created on the first conversion and reused for as long as it is not disposed.
        /// </summary>
        ConvertRecording _convertRec;

        /// <summary>
        /// Shared by the auto alarm, auto speed and target finder dialogs.
        /// </summary>
        AppSettingsShared _appSettingsShared;
        #endregion

        #region init_form
        /// <summary>
        /// InitializeComponent has to run before any control is touched. Everything after it only
        /// creates objects; no file is opened until Browse.
        /// </summary>
        public RecordingViewer()
        {
            InitializeComponent();
            // Expands %userprofile% so the first dialog starts in the Recordings folder under the
            // user's Documents.
            string path = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Recordings");

            _ofd = new OpenFileDialog
            {
                InitialDirectory = path
            };

            _imageFileAccess_In = new ImageFileAccess(_logger);
            _imageFileAccess_Out = new ImageFileAccess();

            _playbackTimer = new Timer();
            // Subscribed once here; Play and Stop only start and stop the timer and never rewire
            // it.
            _playbackTimer.Tick += _playbackTimer_Tick;

            _exportVideo = new ExportVideo();
            _testVideo = new TestVideo();
            _exportFolder = new ExportFolder();
            _exportFrames = new ExportFrames();
            _exportTimes = new ExportTimes();
            _appSettingsShared = new AppSettingsShared();

            _logger.LogToDesktop_ForPrototypingOnly("RecordingViewer started...");
        }
        #endregion

        #region initial_events
        /// <summary>
        /// After a successful open, resets the index box to 1 and calls the Read handler, so the
        /// first frame and its time show at once.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (_ofd.ShowDialog(this) == DialogResult.OK)
            {
                _filename = Path.Combine(_ofd.FileName);
                textFilename.Text = Path.GetFileName(_filename);
                // The next Browse starts from the path just chosen.
                _ofd.InitialDirectory = Path.GetFullPath(_filename);

                if (OpenFile())
                {
                    _logger.LogToDesktop_ForPrototypingOnly($"File opened: [{_filename}]");
                    textBoxImageToRead.Text = "1";
                    // Both arguments are ignored by buttonRead_Click, so passing null is enough.
                    buttonRead_Click(this, null);
                }                
            }
        }

        /// <summary>
        /// When the reader returns a nonzero status, this shows an error and returns false, leaving
        /// the labels and timer untouched. On success it fills the metadata labels, sets the
        /// playback interval and enables or disables Convert.
        /// </summary>
        private bool OpenFile()
        {
            if (_imageFileAccess_In.OpenImageFile(_filename, out _recProps) != 0)
            {
                MessageBox.Show($"It appears as if you are trying to open a previous version of an QUAVIREX recording file.", "File Open", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // These tasks are not awaited, so the UI stays responsive. They only log timings and
            // change nothing the viewer reads back.
            if (checkDoPreload.Checked)
            {
                // kickoff a top level task to preload  
                _ = Task.Run(async () => await PreloadDivFilesAsync(_filename));
            }

            if (checkDoLocalCopy.Checked)
            {
                // kickoff a top level task to copy the files locally  
                _ = Task.Run(async () => await CopyDivFilesLocallyAsync(_filename));
            }

            labelNumImages.Text = _recProps.TotalNumImages.ToString();
            labelUserDesc.Text = _recProps.UserDescription;
            labelFocalLength.Text = _recProps.FocalLength.ToString();
            labelDistance.Text = $"{_recProps.Distance} ({_recProps.DistanceUnits})";

            // set min playback timer intervale to 10 ms (100 fps)
            int interval = (int)(1000.0 / _recProps.Framerate);                 // use original framerate for playback
            // Example: at 30 fps, 1000/30 = 33.3 is cast to 33 ms. At 250 fps the result is 4 ms,
            // which is raised to 10, so anything above 100 fps plays slower than it was recorded.
            if (interval < 10) interval = 10;                                     // 10 ms minimum to prevent idle

            _playbackTimer.Interval = interval;

            // Convert is enabled only for 16-bit monochrome; buttonConvert_Click still rejects
            // 8-bit input on its own.
            if (_recProps.ImageFormat == enImageFormat.Format_16bit_Monochrome)
            {
                buttonConvert.Enabled = true;
            }
            else
            {
                buttonConvert.Enabled = false;
            }
            return true;
        }


        /// <summary>
        /// Starts one task per .div file, but the single-slot semaphore lets only one file be read
        /// at a time, so files are read in full one after another. totalBytes is changed only while
        /// the semaphore is held. Sorting fixes the order in which tasks are created, not the order
        /// in which they win the semaphore.
        /// </summary>
        async Task PreloadDivFilesAsync(string filename)
        {
            var total_sw = Stopwatch.StartNew();

            var ext = Path.GetExtension(filename);
            long totalBytes = 0;
            // Only an exact, case-sensitive ".quavirex" extension is handled. Any other file does
            // nothing and logs nothing. The .div files sit in a folder named after the recording,
            // beside it: a recording at C:\R\run1.quavirex reads C:\R\run1\*.div.
            if (ext == ".quavirex")
            {
                var dirName = Path.GetDirectoryName(filename);
                var baseName = Path.GetFileNameWithoutExtension(filename);
                var divDirectory = Path.Combine(dirName, baseName);
                var divFiles = Directory.GetFiles(divDirectory, "*.div")
                                         .OrderBy(x => x, StringComparer.OrdinalIgnoreCase)
                                         .ToArray();

                var semaphore = new SemaphoreSlim(1, 1);

                // If any read throws, WhenAll faults and the summary log below is skipped. The
                // Task.Run in OpenFile discards this task.
                await Task.WhenAll(
                    divFiles.Select(path => Task.Run(async () =>
                    {
                        try
                        {
                            await semaphore.WaitAsync();
                            var sw = Stopwatch.StartNew();

                            using var fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            // The whole file is read into memory only to time a full read; the
                            // bytes are then dropped.
                            var bytes = new byte[fs.Length];                          // Read entire file
                            fs.Read(bytes, 0, (int)fs.Length);

                            sw.Stop();
                            // Safe to update from several tasks because the semaphore allows one
                            // holder at a time.
                            totalBytes += bytes.Length;
                            var fileSizeString = bytes.Length.ToString("#,0");
                            _logger.LogToDesktop_ForPrototypingOnly($"file.Read() took [{sw.ElapsedMilliseconds}]ms to read [{fileSizeString}] bytes from file [{path}]");
                        }
                        finally
                        {
                            semaphore.Release();
                        }
                    }))
                );

                total_sw.Stop();
                var totalBytesString = totalBytes.ToString("#,0");
                _logger.LogToDesktop_ForPrototypingOnly($"fileStream.Read() Tasks took [{total_sw.ElapsedMilliseconds}]ms to read [{divFiles.Length}] div files totaling [{totalBytesString}] bytes from [{divDirectory}]");
            }
        }


        /// <summary>
        /// Follows the same layout and one-at-a-time semaphore as the preload. Each .div file is
        /// copied into a test_copy subfolder of the recording's folder, overwriting any earlier
        /// copy. For example, C:\R\run1\a.div becomes C:\R\run1\test_copy\a.div.
        /// </summary>
        async Task CopyDivFilesLocallyAsync(string filename)
        {
            var total_sw = Stopwatch.StartNew();

            var ext = Path.GetExtension(filename);
            long totalBytes = 0;
            if (ext == ".quavirex")
            {
                var dirName = Path.GetDirectoryName(filename);
                var baseName = Path.GetFileNameWithoutExtension(filename);
                var divDirectory = Path.Combine(dirName, baseName);
                var divFiles = Directory.GetFiles(divDirectory, "*.div").OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToArray();

                // The copies sit inside the source .div folder, but the search above has already
                // run, so they are not picked up as input in this pass.
                string copyDirectory = divDirectory + @"\test_copy"; // somewhere with permissions
                if (!Directory.Exists(copyDirectory))
                {
                    Directory.CreateDirectory(copyDirectory);
                }

                var semaphore = new SemaphoreSlim(1, 1);

                await Task.WhenAll(
                    divFiles.Select(path => Task.Run(async () =>
                    {
                        try
                        {
                            await semaphore.WaitAsync();
                            var sw = Stopwatch.StartNew();
                            var copyFilename = copyDirectory + @"\" + Path.GetFileName(path);
                            File.Copy(path, copyFilename, true);

                            sw.Stop();
                            // The size is read from the source file after it has been copied.
                            long fileSizeBytes = new FileInfo(path).Length;
                            totalBytes += fileSizeBytes;
                            var fileSizeString = fileSizeBytes.ToString("#,0");
                            _logger.LogToDesktop_ForPrototypingOnly($"file.Copy() took [{sw.ElapsedMilliseconds}]ms to copy [{fileSizeString}] bytes from file [{path}] to file [{copyFilename}]");
                        }
                        catch(Exception ex)
                        {
                            // Errors are caught per file, so one failed copy is logged and the
                            // remaining files still copy. The summary is always written, and a
                            // failed file adds nothing to totalBytes.
                            _logger.LogToDesktop_ForPrototypingOnly($"Error doing file.Copy():[{ex}]");
                        }
                        finally
                        {
                            semaphore.Release();
                        }
                    }))
                );

                total_sw.Stop();
                var totalBytesString = totalBytes.ToString("#,0");
                _logger.LogToDesktop_ForPrototypingOnly($"File.Copy() Tasks took [{total_sw.ElapsedMilliseconds}]ms to copy [{divFiles.Length}] div files totaling [{totalBytesString}] bytes from [{divDirectory}] to [{copyDirectory}]");
            }
        }

        /// <summary>
        /// Converts the one-based entry to zero-based. Convert.ToUInt32 throws on text that is not
        /// a non-negative whole number. An entry of 0 wraps to uint.MaxValue after the decrement,
        /// and the upper-bound check in ReadIndex then rejects it.
        /// </summary>
        private void buttonRead_Click(object sender, EventArgs e)
        {
            _imgIdx = Convert.ToUInt32(textBoxImageToRead.Text);
            _imgIdx -= 1;
            ReadIndex();
        }

        /// <summary>
        /// Checks _imgIdx against TotalNumImages, reads that frame and its timestamp, and shows
        /// both. Because the index is unsigned, the valid range is 0 to TotalNumImages-1.
        /// </summary>
        private void ReadIndex()
        {
            if (_imgIdx < 0)
            {
                MessageBox.Show(this, $"Index must be greater than 0.");
                return;
            }

            if (_imgIdx >= _recProps.TotalNumImages)
            {
                MessageBox.Show(this, $"Index must be less than {_recProps.TotalNumImages}");
                return;
            }

            _imageFileAccess_In.ReadImage(_imgIdx, _recProps, true, out DateTime time, out Bitmap bitmap, false);

            // The stored time is shown converted to local date and time.
            labelDate.Text = time.ToLocalTime().ToShortDateString();
            labelTime.Text = time.ToLocalTime().ToLongTimeString();
            // Only the millisecond part is carried over. For example, 10:15:30.347 gives 347000,
            // and the seconds are dropped.
            uint usec = (uint)(time.TimeOfDay.Milliseconds * 1000);
            labelMicroseconds.Text = usec.ToString();

            pictureBoxImage.Image = bitmap;
        }

        /// <summary>
        /// Does nothing on the last frame. The text box is updated after the read so that it always
        /// matches _imgIdx.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (_imgIdx < (_recProps.TotalNumImages - 1))
            {
                _imgIdx++;
                ReadIndex();

                textBoxImageToRead.Text = (_imgIdx + 1).ToString();
            }
        }

        /// <summary>
        /// Mirror of Next; it stops at frame 0.
        /// </summary>
        private void buttonPrev_Click(object sender, EventArgs e)
        {
            if (_imgIdx > 0)
            {
                _imgIdx--;
                ReadIndex();

                textBoxImageToRead.Text = (_imgIdx + 1).ToString();
            }
        }

        /// <summary>
        /// Closes the shared reader when the window closes; every dialog that used it has already
        /// been closed by then.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            _imageFileAccess_In.CloseImageFile();
        }

        private void buttonPlay_Click(object sender, EventArgs e)
        {
            _playbackTimer.Start();
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            _playbackTimer.Stop();
        }

        /// <summary>
        /// Each tick reuses the Next handler, so one frame is read per interval. The check after it
        /// stops the timer on the last frame, including when Play is pressed while already on the
        /// last frame.
        /// </summary>
        private void _playbackTimer_Tick(object sender, EventArgs e)
        {
            this.buttonNext_Click(null, null);

            if (_imgIdx == (_recProps.TotalNumImages - 1))                          // stop at last image
                _playbackTimer.Stop();
        }
        #endregion

        /// <summary>
        /// The amplification and bit depth come from the dialog; nothing is exported when it is
        /// cancelled.
        /// </summary>
        private void buttonExport_Click(object sender, EventArgs e)
        {
            ExportFrameSpecification efs = new ExportFrameSpecification();
            if (efs.ShowDialog() == DialogResult.OK)
            {
                double ampFactor = efs.GetAmpFactor();
                int bitDepth = efs.GetBitDepth();

                _exportFrames.PerformExport(_imageFileAccess_In, _recProps, _filename, ampFactor, bitDepth);
            }
        }

        private void buttonExportTimes_Click(object sender, EventArgs e)
        {
            _exportTimes.PerformExport(_imageFileAccess_In, _recProps, _filename);
        }

        private void buttonStabilize_Click(object sender, EventArgs e)
        {
            Stabilization.StabilizeFrames(_recProps, _filename,
                                          _imageFileAccess_In, _imageFileAccess_Out);
        }

        /// <summary>
        /// Each button row is 100 px apart and is offset from the right edge by 118 to 1018 and
        /// from the bottom by 135, 105 or 75. For example, at Width 1124 the first button of a row
        /// sits at x 106 and the last at 1006, and at Height 720 the top row is at y 585.
        /// </summary>
        private void RecordingViewer_Resize(object sender, EventArgs e)
        {
            // keep all buttons at their original location relative to the BOTTOM RIGHT corner. Ensure to change the relativeOff rember to keep all corners the same.
            const int relativeOff = 61;

            // Example: a 1124 x 720 window gives a 995 x 385 picture box.
            pictureBoxImage.Size = new Size(Width - 129, Height - 335);                                       // re-size picturebox with form

            // Both arrows sit 180 px below half the picture box height; Next also follows the
            // right edge.
            buttonNext.Location = new Point(Width - relativeOff, (pictureBoxImage.Height / 2) + 180);
            // Prev keeps its x and only moves vertically.
            buttonPrev.Location = new Point(buttonPrev.Location.X, (pictureBoxImage.Height / 2) + 180);

            buttonTestIrisHS.Location = new Point(Width - 1018, Height - 135);
            buttonDynamicMotion.Location = new Point(Width - 918, Height - 135);
            buttonExportVideo.Location = new Point(Width - 818, Height - 135);
            buttonModal.Location = new Point(Width - 718, Height - 135);
            buttonShaftCalcs.Location = new Point(Width - 618, Height - 135);
            buttonLiveMA.Location = new Point(Width - 518, Height - 135);
            buttonStitch.Location = new Point(Width - 418, Height - 135);
            buttonExportFrames.Location = new Point(Width - 318, Height - 135);
            buttonStabilize.Location = new Point(Width - 218, Height - 135);
            buttonFilter.Location = new Point(Width - 118, Height - 135);

            buttonAutoAlarms.Location = new Point(Width - 1018, Height - 105);
            buttonDownload.Location = new Point(Width - 918, Height - 105);
            buttonExportFolder.Location = new Point(Width - 818, Height - 105);
            buttonStereo.Location = new Point(Width - 718, Height - 105);
            buttonLightChange.Location = new Point(Width - 618, Height - 105);
            buttonFlicker.Location = new Point(Width - 518, Height - 105);
            buttonConvert.Location = new Point(Width - 418, Height - 105);
            buttonExportTimes.Location = new Point(Width - 318, Height - 105);
            buttonDisplacement.Location = new Point(Width - 218, Height - 105);
            buttonMotionMap.Location = new Point(Width - 118, Height - 105);

            buttonAutoSpeed.Location = new Point(Width - 1018, Height - 75);
            buttonSpeedFind.Location = new Point(Width - 918, Height - 75);
            buttonTestVideo.Location = new Point(Width - 818, Height - 75);
            buttonPhaseMap.Location = new Point(Width - 718, Height - 75);
            buttonTopFreqs.Location = new Point(Width - 618, Height - 75);
            buttonScanTimes.Location = new Point(Width - 518, Height - 75);
            buttonDisplayPixel.Location = new Point(Width - 418, Height - 75);
            buttonTransientROI.Location = new Point(Width - 318, Height - 75);
            buttonAverageMA.Location = new Point(Width - 218, Height - 75);
            buttonFabricate.Location = new Point(Width - 118, Height - 75);

            // The help button keeps its y position and follows the right edge.
            buttonEmail.Location = new Point(Width - 55, buttonEmail.Location.Y);
        }


        #region process_form_events
        private void buttonDisplacement_Click(object sender, EventArgs e)
        {
            Displacement displ = new Displacement(_logger, _imageFileAccess_In, _recProps, _filename);
            displ.ShowDialog();
        }

        /// <summary>
        /// Only one filtering window exists at a time. SetProperties runs on every click, so
        /// reopening or clicking again passes in the current recording.
        /// </summary>
        private void buttonFilter_Click(object sender, EventArgs e)
        {
            if (_fbf == null || _fbf.IsDisposed)
            {
                _fbf = new FreqBasedFiltering(_logger);
                _fbf.Show();
            }
            _fbf.SetProperties(_imageFileAccess_In, _recProps, _filename);
        }

        private void buttonMotionMap_Click(object sender, EventArgs e)
        {
            var mmDlg = new MotionMap(_logger);
            mmDlg.SetProperties(_imageFileAccess_In, _recProps);
            mmDlg.ShowDialog();
        }

        /// <summary>
        /// 8-bit input is refused before the format dialog opens. After Process returns, the
        /// helper's DialogResult decides which message is shown.
        /// </summary>
        private void buttonConvert_Click(object sender, EventArgs e)
        {
            if (_recProps.ImageFormat == enImageFormat.Format_8bit_Monochrome)
            {
                MessageBox.Show("Conversion of 8-bit images is not currently supported");
                return;
            }

            ConvertFormatDlg convDlg = new ConvertFormatDlg();
            convDlg.InputFormat = _recProps.ImageFormat;
            var result = convDlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                enImageFormat outputFormat = convDlg.OutputFormat;
                // The format name is taken before processing so the success message can show it.
                var strOutputFormat = ImageFileAccess.ImageFormatString(outputFormat);

                if (_convertRec == null || _convertRec.IsDisposed)
                {
                    _convertRec = new ConvertRecording();
                }

                _convertRec.Process(_imageFileAccess_In, _recProps, _filename, outputFormat);
                if (_convertRec.DialogResult == DialogResult.OK)
                {
                    MessageBox.Show($"Conversion to {strOutputFormat} complete.");
                }
                else
                {
                    MessageBox.Show($"Conversion aborted.");
                }
            }
        }

        /// <summary>
        /// Only OneRecording uses the open recording; any other type opens the multi-recording
        /// stitcher, which is given no recording.
        /// </summary>
        private void buttonStitch_Click(object sender, EventArgs e)
        {
            StitchingOptions stitchDlg = new StitchingOptions();
            var dlgResult = stitchDlg.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                var stitchType = stitchDlg.GetStitchType();

                switch (stitchType)
                {
                    case enStitchingType.OneRecording:
                        {
                            var stitchingDlg = new StitchingDlg();

                            stitchingDlg.Setup(_imageFileAccess_In, _recProps);
                            stitchingDlg.ShowDialog();

                            break;
                        }
                    default:
                        {
                            var stitchMultiple = new StitchMultiple();
                            stitchMultiple.ShowDialog();
                            break;
                        }
                }
            }
        }

        private void buttonFlicker_Click(object sender, EventArgs e)
        {
            // Receives both the input and the output accessor, like stabilization.
            Flicker.RemoveFlicker(_recProps, _filename,
                                  _imageFileAccess_In, _imageFileAccess_Out);
        }

        private void buttonLiveMA_Click(object sender, EventArgs e)
        {
            LiveMADlg liveMA = new LiveMADlg(_recProps, _imageFileAccess_In, _logger);
            liveMA.ShowDialog();
        }

        private void buttonLightChange_Click(object sender, EventArgs e)
        {
            LightLevelDlg lightDlg = new LightLevelDlg(_recProps, _imageFileAccess_In);
            lightDlg.ShowDialog();
        }
        #endregion

        #region process_form_event
        private void buttonShaftCalcs_Click(object sender, EventArgs e)
        {
            var shaftCalcs = new ShaftCalcs(_logger, _imageFileAccess_In, _recProps, _filename);
            shaftCalcs.ShowDialog();
        }

        private void buttonAverageMA_Click(object sender, EventArgs e)
        {
            var avgMA = new AverageMADlg(_recProps, _imageFileAccess_In, _logger);
            avgMA.ShowDialog();
        }

        private void buttonScanTimes_Click(object sender, EventArgs e)
        {
            var stForm = new ScanTimesForm
            {
                StartPosition = FormStartPosition.CenterParent
            };

            stForm.SetParamters(_recProps, _imageFileAccess_In, _filename);
            stForm.ShowDialog();
        }

        private void buttonTransientROI_Click(object sender, EventArgs e)
        {
            var tsROI = new TransientROI(_logger, _imageFileAccess_In, _recProps, _filename);
            tsROI.ShowDialog();
        }

        /// <summary>
        /// Processes the recording, then plots the summed output. The spacing passed to the plot is
        /// the frame rate divided by twice the sample count; for example, 1000 fps and 500 samples
        /// give 1.0.
        /// </summary>
        private void buttonTopFreqs_Click(object sender, EventArgs e)
        {
            var freqDlg = new FreqsOfInterestProcessingDlg(_logger);
            freqDlg.Process(_imageFileAccess_In, _recProps);

            //  Create output arrays
            var samples = freqDlg.GetSummedOutputArray();

            // Configure results dialog
            TopFreqResultsDlg resultsDlg = new TopFreqResultsDlg();         // Create the dialog
            double startingFreq = _recProps.Framerate / (2.0 * samples.Length);
            resultsDlg.SetData(samples, startingFreq);                      // Pass the frequency information
            resultsDlg.ShowDialog();                                         // Display the frequency plot
        }

        private void buttonDisplayPixel_Click(object sender, EventArgs e)
        {
            PixelDisplay dlg = new PixelDisplay(_imageFileAccess_In, _recProps);
            dlg.ShowDialog();
        }

        private void buttonFabricate_Click(object sender, EventArgs e)
        {
            FabricateDlg dlg = new FabricateDlg(_imageFileAccess_In, _recProps, _filename);
            dlg.ShowDialog();
        }

        private void buttonPhaseMap_Click(object sender, EventArgs e)
        {
            PhaseMapDlg dlg = new PhaseMapDlg(_recProps, _imageFileAccess_In);
            dlg.ShowDialog();
        }

        private void buttonStereo_Click(object sender, EventArgs e)
        {
            StereoDisplacement dlg = new StereoDisplacement(_logger);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Unlike the other handlers, this one is public, and it closes this viewer once the modal
        /// analysis dialog returns.
        /// </summary>
        public void buttonModal_Click(object sender, EventArgs e)
        {
            ModalAnalysisDlg dlg = new ModalAnalysisDlg(_logger);
            dlg.ShowDialog();
            Close();
        }
        #endregion

        #region export_form_events
        private void buttonExportVid_Click(object sender, EventArgs e)
        {
            ExportVideoSpecification expVidSpec = new ExportVideoSpecification();

            var dlgResult = expVidSpec.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                int bitDepth = expVidSpec.GetBitDepth();
                bool isContrastAdjust = expVidSpec.GetContrastAdjust();

                _exportVideo.PerformExport(_imageFileAccess_In, _recProps, _filename,
                                           bitDepth, isContrastAdjust);
            }

        }

        /// <summary>
        /// Uses only the folder name and MP4 flag from the dialog, not the open recording.
        /// </summary>
        private void buttonExportFolder_Click(object sender, EventArgs e)
        {
            ExportFolderSpecification expFoldSpec = new ExportFolderSpecification();

            var dlgResult = expFoldSpec.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                bool isMP4 = expFoldSpec.GetMP4Export();
                string folderDate = expFoldSpec.GetFolderName();

                _exportFolder.PerformExport(folderDate, isMP4);
            }
        }

        /// <summary>
        /// The two flags from the dialog choose an accuracy test and whether to write output in the
        /// recording's format.
        /// </summary>
        private void buttonTestVideo_Click(object sender, EventArgs e)
        {
            TestVideoSpecification testVidSpec = new TestVideoSpecification();

            var dlgResult = testVidSpec.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                bool isAccTest = testVidSpec.GetAccuracyTest();
                bool isQUAVIREXTest = testVidSpec.GetWriteQUAVIREX();

                _testVideo.PerformExport(_imageFileAccess_In, _recProps, _filename, isAccTest, isQUAVIREXTest);
            }
        }
        #endregion

        #region test_other_events
        private void buttonSpeedFind_Click(object sender, EventArgs e)
        {
            var speedFind = new SpeedFind(_imageFileAccess_In, _recProps, _filename);
            speedFind.ShowDialog();
        }

        /// <summary>
        /// async void handler that reads the first three lines of a text file on the configured
        /// update server. ReadLine returns null past the end, so a shorter file leaves the later
        /// lines null. Read errors go to the console, and the dialog still opens with whatever was
        /// read.
        /// </summary>
        private async void buttonDownload_Click(object sender, EventArgs e)
        {
            HttpClient httpClient = new HttpClient();

            Stream stream = await httpClient.GetStreamAsync(Properties.Settings.Default.UpdateServer + "Software+Update+Test/latest+version+-+test.txt");

            String line1 = String.Empty, line2 = String.Empty, line3 = String.Empty;

            try
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    line1 = reader.ReadLine();
                    line2 = reader.ReadLine();
                    line3 = reader.ReadLine();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{ex.Message}");
            }

            DownloadFileDlg updateAppDlg = new DownloadFileDlg();
            updateAppDlg.SetProperties(line1, line2, line3);
            updateAppDlg.ShowDialog();
        }

        /// <summary>
        /// Shown with this form as its owner, unlike most dialogs here.
        /// </summary>
        private void buttonTestIrisHS_Click(object sender, EventArgs e)
        {
            IrisHSDialog irisHSDialog = new IrisHSDialog();
            irisHSDialog.ShowDialog(this);
        }

        private void buttonAutoAlarms_Click(object sender, EventArgs e)
        {
            AutoAlarmTestUI alarmDlg = new AutoAlarmTestUI(_logger, _appSettingsShared);
            alarmDlg.SetProperties(_filename, _imageFileAccess_In, _recProps);
            alarmDlg.ShowDialog();
        }

        /// <summary>
        /// Passes whatever the picture box shows, which is null before any frame has been read.
        /// </summary>
        private void buttonEmail_Click(object sender, EventArgs e)
        {
            var emailDlg = new SendEmailDlg(_logger);
            var bmp = (Bitmap)pictureBoxImage.Image;
            emailDlg.SetContext(bmp);
            emailDlg.ShowDialog();
        }

        private void buttonAutoSpeed_Click(object sender, EventArgs e)
        {
            var autoSpeedDlg = new AutoSpeedUI(_logger, _appSettingsShared);
            autoSpeedDlg.SetProperties(_filename, _imageFileAccess_In, _recProps);
            autoSpeedDlg.ShowDialog();
        }

        /// <summary>
        /// Wired to the button named buttonDynamicMotion, whose caption reads Target Finder.
        /// </summary>
        private void buttonTargetFinder_Click(object sender, EventArgs e)
        {
            TargetFinderUI targetFinderDlg = new TargetFinderUI(_logger, _appSettingsShared);
            targetFinderDlg.SetProperties(_filename, _imageFileAccess_In, _recProps);
            targetFinderDlg.ShowDialog();
        }
        #endregion
    }
}
