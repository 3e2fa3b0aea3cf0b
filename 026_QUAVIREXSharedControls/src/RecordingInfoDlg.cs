/*
 * Shows a modal Windows Forms dialog with a recording's metadata and lets the user edit focal
 * length, distance, asset speed and notes, and start a rename or a stabilization of the recording.
 * The constructor builds either the standard or the touch layout, adds the three numeric boxes and
 * the optional rename and stabilize buttons, and keeps its own RecordingProperties built from the
 * one passed in. The Load handler fills every label from those properties, and LayoutControls then
 * shifts the rows and shrinks the form to suit the acquisition type. After an OK close the caller
 * reads the edits back through GetProperties, and FormClosing refuses OK while the distance is
 * invalid. Rename and stabilize pass the new file to delegates supplied by the caller and replace
 * the held properties with what those delegates return.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Hierarchy;
using ImageAccess;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using LorraRex;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// A fixed-border dialog whose controls come from one of two layout methods; everything it
    /// shows is derived from _recProps.
    /// </summary>
    public class RecordingInfoDlg : Form
    {
        /// <summary>
        /// Outer form size for the standard layout. LayoutControls subtracts the height of hidden
        /// rows from it; for example, hiding the framerate row (25) and the filter list (105) gives
        /// 683 - 130 = 553.
        /// </summary>
        readonly Size DEF_SIZE = new(430, 683);

        readonly QUAVIREX_log _logger;
        string _filename;
        /// <summary>
        /// Working properties for the shown recording. GetProperties writes edits into this object,
        /// and rename or stabilize replace it with the object their delegate returns.
        /// </summary>
        RecordingProperties _recProps;
        /// <summary>
        /// Passed on to StabilizeRecording and to PerformStabilizationAsync when a stabilization
        /// runs.
        /// </summary>
        ImageFileAccess _imageFileAccess;
        DateTime _fileDate;
        FloatTextBox textBoxFocalLength;
        FloatTextBox textBoxDistance;
        FloatTextBox textBoxAssetSpeed;
        PictureButton buttonRename;
        PictureButton buttonStabilize;
        /// <summary>
        /// Passed to DiskSpaceCheck.PerformCheck before stabilizing; when that check fails, the
        /// stabilize click stops without showing any dialog.
        /// </summary>
        readonly double _diskSpaceWarningLimit;
        /// <summary>
        /// Kept so ForceClose can close the stabilize settings dialog if it is still on screen.
        /// </summary>
        StabilizeRecording _sr;
        /// <summary>
        /// Set when a stabilization run starts; StabilizationInProcess and AbortStabilization test
        /// it together with the progress dialog.
        /// </summary>
        ImageStabilization _imageStab;
        /// <summary>
        /// Called after a rename with the new path, and returns the refreshed properties through
        /// its out parameter; may be null.
        /// </summary>
        readonly RenameRecordingDelegate _rrd;
        /// <summary>
        /// Called after a successful stabilization to open the new file, and returns its properties
        /// through an out parameter; may be null.
        /// </summary>
        readonly OpenNewRecordingDelegate _onrd;
        readonly ImageProvider _imageProvider;
        /// <summary>
        /// When false, stabilizing a filtered recording skips the StabFiltWarningDlg confirmation.
        /// </summary>
        readonly bool _displayStabFiltWarning;
        readonly enFreqUnits _freqUnits;
        /// <summary>
        /// Not readonly because SetFileInfo replaces it with the current global unit setting.
        /// </summary>
        enUnitSystem _unitSystem;
        const int MAX_LENGTH = 150;  // Maximum size of description

        readonly bool _touchUIMode;  //if 'True' - larger font and buttons
        /// <summary>
        /// Progress dialog of the current or last stabilization; each run disposes the old one and
        /// creates a new one.
        /// </summary>
        GenericProcessingDlg _processingDialog;

        private System.ComponentModel.IContainer components;
        private Button buttonOK;
        private Label label1;
        private Label label2;
        private Label labelNotes;
        private Label labelNumImagesTitle;
        private Label labelFocalLength;
        private Label labelDistance;
        private Label label7;
        private Label lblFramerate;
        private Label labelGainLabel;
        private Label lblBrightness;
        private Label lblCameraModel;
        private Label lblSerialNumber;
        private Label labelDate;
        private Label labelNumImages;
        private Label labelImageSize;
        private Label labelFramerate;
        private Label labelGain;
        private Label labelBrightness;
        private Label labelCameraModel;
        private Label labelSerialNumber;
        private TextBox textDesc;
        private Label labelFilename;
        private Panel panelRename;
        private ToolTip toolTip;
        private Button buttonCancel;
        private Label labelCollectedVersion;
        private Label lblCollectedVersion;
        private Label labelStabilized;
        private Label lblStabilized;
        private Panel panelStabilize;
        private Label labelFilters;
        private ListView listViewFilters;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Label labelEllipsis;
        private Label labelBinning;
        private Label labelDynRange;
        private Label lblBinning;
        private Label lblDynRange;
        private Label labelSpeed;
        private DevExpress.XtraSpellChecker.SpellChecker spellChecker;

        /// <summary> Default constructor.
        /// </summary>
        /// <param name="application">required for button parameters</param>
        /// <param name="filename">Image path and filename</param>
        /// <param name="recProps">Recording Proporties</param>
        /// <param name="imageFileAccess">FileAccess structure for accessing recordings</param>
        /// <param name="fileDate">Recording File Date/Time</param>
        /// <param name="imageProvider">Image Provider</param>
        /// <param name="logger">Image File Service Logger</param>
        /// <param name="diskSpaceWarningLimit">Disk Space at wich to stop a process (e.g. preventing stabilize)</param>
        /// <param name="freqUnits">Frequency Units in Hz or CPM</param>
        /// <param name="unitSystem">Units System, SI or Imperial</param>
        /// <param name="displayStabFiltWarning">Display warning about stabilization after filtering</param>
        /// <param name="touchUIMode">True for a larger font/button UI</param>
        public RecordingInfoDlg(enApplication application, string filename, RecordingProperties recProps,
            ImageFileAccess imageFileAccess, DateTime fileDate, ImageProvider imageProvider, QUAVIREX_log logger,
            double diskSpaceWarningLimit, enFreqUnits freqUnits, enUnitSystem unitSystem, RenameRecordingDelegate rrd, OpenNewRecordingDelegate onrd, bool displayStabFiltWarning, bool touchUIMode = false)
        {
            // The layout must exist first, because the numeric boxes created below take their
            // positions from labels that InitializeComponent or InitializeComponentTouchUI
            // creates.
            _touchUIMode = touchUIMode;
            if (_touchUIMode)
                InitializeComponentTouchUI();
            else
                InitializeComponent();

            _logger = logger;
            _filename = filename;
            // Keeps a separate RecordingProperties object built from the argument, so edits made
            // in this dialog go into it until GetProperties hands it back.
            _recProps = new RecordingProperties(recProps);
            _imageFileAccess = imageFileAccess;
            _fileDate = fileDate;
            _diskSpaceWarningLimit = diskSpaceWarningLimit;
            _freqUnits = freqUnits;
            _unitSystem = unitSystem;
            _displayStabFiltWarning = displayStabFiltWarning;
            _rrd = rrd;
            _onrd = onrd;
            _imageProvider = imageProvider;

            textBoxFocalLength = new FloatTextBox();
            if (_touchUIMode)
                textBoxFocalLength.Font = new Font("Segoe UI", 14.25F);
            // Each numeric box sits in the value column (labelNumImages.X) and 4 px above its
            // caption so the text lines up; in the standard layout, for example, the focal length
            // box lands at (167, 91).
            textBoxFocalLength.Location = new Point(labelNumImages.Location.X, labelFocalLength.Location.Y - 4);
            textBoxFocalLength.Margin = new Padding(4, 5, 4, 5);
            textBoxFocalLength.Name = "textBoxFocalLength";
            textBoxFocalLength.Size = new Size(120, 27);
            textBoxFocalLength.TabIndex = 0;
            // Placeholder; RecordingInfoDlg_Load overwrites it from the recording before the
            // dialog appears, as it does for the distance and speed boxes.
            textBoxFocalLength.Text = "50";
            textBoxFocalLength.TextAlign = HorizontalAlignment.Right;
            Controls.Add(textBoxFocalLength);

            textBoxDistance = new FloatTextBox();
            if (_touchUIMode)
                textBoxDistance.Font = new Font("Segoe UI", 14.25F);
            textBoxDistance.Location = new Point(labelNumImages.Location.X, labelDistance.Location.Y - 4);
            textBoxDistance.Margin = new Padding(4, 5, 4, 5);
            textBoxDistance.Name = "textBoxDistance";
            textBoxDistance.Size = new Size(120, 27);
            textBoxDistance.TabIndex = 1;
            textBoxDistance.Value = 10f;
            textBoxDistance.TextAlign = HorizontalAlignment.Right;
            // Any key except Enter marks the distance as edited, and Enter validates at once.
            // Leaving the box validates only after an edit (see TextBoxDistance_Leave).
            textBoxDistance.KeyPress += TextBoxDistance_KeyPress;
            textBoxDistance.Leave += TextBoxDistance_Leave;
            Controls.Add(textBoxDistance);

            textBoxAssetSpeed = new FloatTextBox();
            if (_touchUIMode)
                textBoxAssetSpeed.Font = new Font("Segoe UI", 14.25F);
            textBoxAssetSpeed.Location = new Point(labelNumImages.Location.X, labelSpeed.Location.Y - 4);
            textBoxAssetSpeed.Margin = new Padding(4, 5, 4, 5);
            textBoxAssetSpeed.Name = "textBoxAssetSpeed";
            textBoxAssetSpeed.Size = new Size(120, 27);
            textBoxAssetSpeed.TabIndex = 1;
            textBoxAssetSpeed.Value = 0f;
            textBoxAssetSpeed.TextAlign = HorizontalAlignment.Right;
            Controls.Add(textBoxAssetSpeed);

            // Modal analysis gets no rename button, so buttonRename stays null there and later
            // code checks for null before using it.
            if (application != enApplication.ModalAnalysis)
            {
                // Add custom controls
                buttonRename = imageProvider.BuildButton(69, 69, 70, enButtonSize.Small);
                toolTip.SetToolTip(buttonRename, "Rename Recording");
                buttonRename.Click += buttonRename_Click;
                panelRename.Controls.Add(buttonRename);
            }

            // Cable tension and modal analysis disable the editable fields and get no stabilize
            // button. The Load handler later sets Enabled on the focal length and distance boxes
            // again from the recording, which replaces the value set here for those two.
            if (application == enApplication.CableTension || application == enApplication.ModalAnalysis)
            {
                textBoxFocalLength.Enabled = false;
                textBoxDistance.Enabled = false;
                textBoxAssetSpeed.Enabled = false;
                textDesc.Enabled = false;
            }
            else
            {
                // The stabilize button's image state is set by UpdateStabilizeInfo each time the
                // Load handler runs.
                buttonStabilize = imageProvider.BuildButton(76, 77, 78, enButtonSize.Small);
                toolTip.SetToolTip(buttonStabilize, "Stabilize Recording");
                buttonStabilize.Click += buttonStabilize_Click;
                panelStabilize.Controls.Add(buttonStabilize);
            }

            #region ADD CONTEXT MENUS
            //text box context menus
            ContextMenu contextMenu = new ContextMenu();
            // Replaces the default context menu of the notes box with a single Spell Check item
            // that runs OnSpellCheck.
            var menuItem = new MenuItem("Spell Check", OnSpellCheck);
            contextMenu.MenuItems.Add(menuItem);
            textDesc.ContextMenu = contextMenu;
            #endregion

            // Renaming is offered only for non-modal recordings; SetFileInfo repeats this check
            // when the recording changes.
            if (buttonRename != null)
                buttonRename.Enabled = !_recProps.IsModal;
        }

        /// <param name="filename">Image path and filename</param>
        /// <param name="recProps">Recording Proporties</param>
        /// <param name="imageFileAccess">FileAccess structure for accessing recordings</param>
        /// <param name="fileDate">Recording File Date/Time</param>
        /// <param name="unitSystem">Units System, SI or Imperial</param>
        public void SetFileInfo(string filename, RecordingProperties recProps, ImageFileAccess imageFileAccess, DateTime fileDate, enUnitSystem unitSystem)
        {
            // Only stores the new recording and refreshes the rename button; the labels are filled
            // by RecordingInfoDlg_Load, not here.
            _filename = filename;
            _recProps = new RecordingProperties(recProps);
            _imageFileAccess = imageFileAccess;
            _fileDate = fileDate;
            _unitSystem = unitSystem;  // Grab the new global setting from PostProcessor

            if (buttonRename != null)
                buttonRename.Enabled = !_recProps.IsModal;
        }

        private void RecordingInfoDlg_Load(object sender, EventArgs e)
        {
            // Analog31 and Analog34 cameras report an analog gain level instead of a gain in dB;
            // the gain row below switches on this flag.
            bool oldCamera = _recProps.CameraModel == enCameraModel.Analog31 || _recProps.CameraModel == enCameraModel.Analog34;
            SetFilename(System.IO.Path.GetFileName(_filename));
            // _fileDate goes through ToLocalTime, which treats an Unspecified kind as UTC, and the
            // short date and long time strings are then joined with a space.
            labelDate.Text = _fileDate.ToLocalTime().ToShortDateString() + " " + _fileDate.ToLocalTime().ToLongTimeString();
            labelCollectedVersion.Text = _recProps.CollectedVersion;
            textDesc.Text = _recProps.UserDescription;

            // The row captioned Number of Frames in the designer is reused as Type. The branches
            // below pick its text from the modal flags first, then from the acquisition type; an
            // unlisted type keeps the designer text.
            labelNumImagesTitle.Text = "Type:";
            if (_recProps.IsModal)
            {
                // Order matters: a fabricated sample reads as HDR Filtered even if it also has
                // filters or is stereo, and filters take precedence over stereo.
                if (_recProps.IsFabricated)
                    labelNumImages.Text = "HDR Filtered Modal Sample";
                else if (_recProps.AppliedFilters.Count > 0)
                    labelNumImages.Text = "Filtered Modal Sample";
                else if (_recProps.IsStereo)
                    labelNumImages.Text = "3D Modal Sample";
                else labelNumImages.Text = "Modal Sample";
            }
            else if (_recProps.AcquisitionType == enAcquisitionType.Standard)
                labelNumImages.Text = "Standard (" + (Helpers.PrettyRound(_recProps.TotalNumImages / _recProps.Framerate, 1).ToString("#.0#")) + " sec)";
            else if (_recProps.AcquisitionType == enAcquisitionType.ShaftMomentary || _recProps.AcquisitionType == enAcquisitionType.ShaftMomentaryPha || _recProps.AcquisitionType == enAcquisitionType.ShaftContinuous)
                labelNumImages.Text = "Shaft Inspection";
            else if (_recProps.AcquisitionType == enAcquisitionType.EFSAlternateExposure || _recProps.AcquisitionType == enAcquisitionType.EFSClosedLoopPhase || _recProps.AcquisitionType == enAcquisitionType.HighDensityStrobe)
            {
                // In CPM the strobe frequency is multiplied by 60, so 2.5 Hz shows as 150 CPM; the
                // cycle count is printed unchanged.
                if (_freqUnits == enFreqUnits.Hz)
                    labelNumImages.Text = "High Density (" + _recProps.StrobeFreq.ToString("0.##") + " Hz, " + _recProps.StrobeCycles.ToString() + " Cycles)";
                else
                    labelNumImages.Text = "High Density (" + (60.0 * _recProps.StrobeFreq).ToString("0.##") + " CPM, " + _recProps.StrobeCycles.ToString() + " Cycles)";
            }
            else if (_recProps.AcquisitionType == enAcquisitionType.HDR3)
                labelNumImages.Text = "Standard (" + _recProps.TotalNumImages.ToString() + " frames)";
            else if (_recProps.AcquisitionType == enAcquisitionType.Timer)
                labelNumImages.Text = "Timer (" + Helpers.PrettyRound(_recProps.TotalNumImages / _recProps.Framerate, 1).ToString("#.0#") + " sec / delay " + _recProps.TimerDelay.ToString("0.0") + " sec)";
            else if (_recProps.AcquisitionType == enAcquisitionType.Triggered)
                labelNumImages.Text = "Triggered (" + Helpers.PrettyRound(_recProps.PreTriggerImages / _recProps.Framerate, 1).ToString("0.0#") + " pre / " +
                                      Helpers.PrettyRound((_recProps.TotalNumImages - _recProps.PreTriggerImages) / _recProps.Framerate, 1).ToString("0.0#") + " post sec)";
            else if (_recProps.AcquisitionType == enAcquisitionType.FilteredTriggered)
                labelNumImages.Text = "HDR Filtered";
            else if (_recProps.AcquisitionType == enAcquisitionType.LongTerm)
                if (_recProps.LongTermDuration > 0 && _recProps.LongTermDuration < new TimeSpan(0, 0, (int)Math.Round(_recProps.TotalNumImages / _recProps.Framerate)).TotalMinutes)
                    labelNumImages.Text = "Long Term (" + _recProps.LongTermDuration.ToString() + " min)";
                else
                {
                    // Recording length in whole seconds is frames divided by framerate, rounded;
                    // 7200 frames at 1 fps gives 7200 s, or 120 min. The branch above shows
                    // LongTermDuration instead when it is positive and shorter, for example 60
                    // against 120 min.
                    var ts = new TimeSpan(0, 0, (int)Math.Round(_recProps.TotalNumImages / _recProps.Framerate));
                    labelNumImages.Text = "Long Term (";
                    // hh:mm:ss is used when the span's hours component is nonzero, otherwise
                    // mm:ss; 7200 s prints 02:00:00 and 95 s prints 01:35.
                    if (ts.Hours > 0)
                        labelNumImages.Text += ts.ToString("hh\\:mm\\:ss");
                    else
                        labelNumImages.Text += ts.ToString("mm\\:ss");
                    labelNumImages.Text += ")";
                }
            else if (_recProps.AcquisitionType == enAcquisitionType.ExtFrameSync)
                labelNumImages.Text = "Ext Frame Sync (" + _recProps.TotalNumImages.ToString() + " cycles)";
            else if (_recProps.AcquisitionType == enAcquisitionType.SingleFrame)
                labelNumImages.Text = "Single Frame";
            else if (_recProps.AcquisitionType == enAcquisitionType.Stereo)
                labelNumImages.Text = "3D Measurement (" + Helpers.PrettyRound(_recProps.TotalNumImages / _recProps.Framerate, 1).ToString("#.0#") + " sec)";
            else if (_recProps.AcquisitionType == enAcquisitionType.StereoHDR3)
                labelNumImages.Text = "3D HDR Filtered";

            // Focal length is editable only for non-modal, non-stereo recordings, and distance
            // only when DistanceCalculated is 0. These settings replace the ones made in the
            // constructor.
            textBoxFocalLength.Enabled = !_recProps.IsModal && !_recProps.IsStereo;
            textBoxFocalLength.Value = (float)_recProps.FocalLength;
            // Assigned through the TextBoxDistance property, so the stored distance is converted
            // into the display unit system before it reaches the box.
            TextBoxDistance = _recProps.Distance;
            textBoxDistance.Enabled = !_recProps.IsModal && _recProps.DistanceCalculated == 0;
            // The caption names the display unit returned by DistanceInfo for the current unit
            // system, matching the converted value in the box.
            labelDistance.Text = "Distance (" + DistanceInfo.GetDisplayUnitString(_unitSystem) + "):";
            // Shown with at most one decimal: 1800 prints as 1800 and 12.34 as 12.3.
            textBoxAssetSpeed.Text = _recProps.AssetSpeed.ToString("0.#");
            labelImageSize.Text = _recProps.ImageSizeString;

            // Long-term recordings show seconds per frame instead of frames per second.
            if (_recProps.AcquisitionType == enAcquisitionType.LongTerm)
            {
                lblFramerate.Text = "Time per Frame:";
                // Frame time is the rounded reciprocal of the framerate, in seconds. Hours and
                // minutes use integer division, so 3600 s under the Hours unit shows 1 hour and
                // 120 s under Minutes shows 2 min.
                int frameTime = (int)Math.Round(1.0 / _recProps.Framerate);
                if (_recProps.FrameTimeUnit == enTimeUnit.Hours)
                    labelFramerate.Text = (frameTime / 3600).ToString() + " hour";
                else if (_recProps.FrameTimeUnit == enTimeUnit.Minutes)
                    labelFramerate.Text = (frameTime / 60).ToString() + " min";
                else
                    labelFramerate.Text = frameTime.ToString() + " sec";
            }
            else
            {
                // All other types show the framerate with two decimals, for example 29.97.
                lblFramerate.Text = "Framerate (fps):";
                labelFramerate.Text = _recProps.Framerate.ToString("0.00");
            }

            //gain               
            if (!oldCamera)
            {
                // Digital gain is shown in dB with at most one decimal.
                labelGainLabel.Text = "Gain(dB):";
                labelGain.Text = _recProps.Gain.ToString("0.#");
            }
            else
            {
                // Analog cameras map the three analog gain levels to High, Low or None; any other
                // value falls into None.
                labelGainLabel.Text = "Analog Gain:";
                if (_recProps.AnalogGain == enAnalogGain.High)
                    labelGain.Text = "High";
                else if (_recProps.AnalogGain == enAnalogGain.Low)
                    labelGain.Text = "Low";
                else // none
                    labelGain.Text = "None";
            }

            // For external frame sync on AcuityVector or AcuityGeminiWireless cameras, the
            // brightness row shows the EFS exposure value instead of the brightness.
            if (_recProps.AcquisitionType == enAcquisitionType.ExtFrameSync && (_recProps.CameraModel == enCameraModel.AcuityVector || _recProps.CameraModel == enCameraModel.AcuityGeminiWireless))
                labelBrightness.Text = _recProps.EfsExposure.ToString("0.#");
            else
                labelBrightness.Text = _recProps.Brightness.ToString("0.#");

            // Only the High14 image format is shown as High; every other format shows Low.
            if (_recProps.ImageFormat == enImageFormat.High14)
                labelDynRange.Text = "High";
            else
                labelDynRange.Text = "Low";

            if (_recProps.Binning == enBinning.Enabled)
                labelBinning.Text = "Enabled";
            else
                labelBinning.Text = "Disabled";

            // Iris IS is named directly. The next test passes for any device other than Rhythm, so
            // only Rhythm devices get the model name appended after a dash.
            if (_recProps.CameraModel == enCameraModel.IrisIS)
                labelCameraModel.Text = "Iris IS";
            else if (_recProps.AcquisitionDevice == enAcquisitionDevice.Gemini || _recProps.AcquisitionDevice == enAcquisitionDevice.Apex
                                                                               || _recProps.AcquisitionDevice == enAcquisitionDevice.Atlas || _recProps.AcquisitionDevice != enAcquisitionDevice.Rhythm)
                labelCameraModel.Text = _recProps.AcquisitionDeviceName;
            else
                labelCameraModel.Text = _recProps.AcquisitionDeviceName + " - " + _recProps.ModelName;

            // The serial number is shown through ToString with no formatting.
            labelSerialNumber.Text = _recProps.SerialNumber.ToString();

            // The stabilize and filter rows are filled before LayoutControls hides rows, moves
            // them and resizes the form.
            UpdateStabilizeInfo();
            UpdateFilterInfo(listViewFilters, _recProps, _freqUnits);
            LayoutControls();
        }

        /// <summary>
        /// Rows are placed from lblFramerate's Y, which this method never moves, so running it
        /// again after a stabilization gives the same layout for the same acquisition type.
        /// </summary>
        private void LayoutControls()
        {
            int posY;
            int lineSpacing = _touchUIMode ? 40 : 25;
            int dialogOffset = 0;
            // Only these acquisition types show the framerate row. For the others, gain moves up
            // into its place and the form shrinks by one line spacing.
            bool expandedInfo = _recProps.AcquisitionType == enAcquisitionType.Standard
                || _recProps.AcquisitionType == enAcquisitionType.HDR3
                || _recProps.AcquisitionType == enAcquisitionType.Triggered
                || _recProps.AcquisitionType == enAcquisitionType.LongTerm
                || _recProps.AcquisitionType == enAcquisitionType.Stereo
                || _recProps.AcquisitionType == enAcquisitionType.Timer;
            lblFramerate.Visible = expandedInfo;
            labelFramerate.Visible = expandedInfo;

            // Standard layout example: lblFramerate is at 196, so with the row shown gain goes to
            // 221 and each later row 25 px lower; touch mode steps by 40 instead.
            if (expandedInfo)
                posY = lblFramerate.Location.Y + lineSpacing;
            else
            {
                posY = lblFramerate.Location.Y;
                dialogOffset += lineSpacing;
            }

            labelGainLabel.Location = new Point(labelGainLabel.Location.X, posY);
            labelGain.Location = new Point(labelGain.Location.X, posY);
            posY += lineSpacing;
            lblBrightness.Location = new Point(lblBrightness.Location.X, posY);
            labelBrightness.Location = new Point(labelBrightness.Location.X, posY);

            posY += lineSpacing;
            lblDynRange.Location = new Point(lblDynRange.Location.X, posY);
            labelDynRange.Location = new Point(labelDynRange.Location.X, posY);
            posY += lineSpacing;
            lblBinning.Location = new Point(lblBinning.Location.X, posY);
            labelBinning.Location = new Point(labelBinning.Location.X, posY);
            posY += lineSpacing;

            lblCameraModel.Location = new Point(lblCameraModel.Location.X, posY);
            labelCameraModel.Location = new Point(labelCameraModel.Location.X, posY);
            posY += lineSpacing;
            lblSerialNumber.Location = new Point(lblSerialNumber.Location.X, posY);
            labelSerialNumber.Location = new Point(labelSerialNumber.Location.X, posY);
            posY += lineSpacing;
            lblStabilized.Location = new Point(lblStabilized.Location.X, posY);
            labelStabilized.Location = new Point(labelStabilized.Location.X, posY);
            // The stabilize button panel is kept 7 px above the row's labels, as in the standard
            // designer layout (364 against 371).
            panelStabilize.Location = new Point(panelStabilize.Location.X, posY - 7);
            posY += lineSpacing;
            lblCollectedVersion.Location = new Point(lblCollectedVersion.Location.X, posY);
            labelCollectedVersion.Location = new Point(labelCollectedVersion.Location.X, posY);
            posY += lineSpacing;
            // Shaft, EFS and high-density recordings hide the filter list and take its 105 px off
            // the height; the others place the list here and advance posY by 105.
            if (_recProps.AcquisitionType == enAcquisitionType.ShaftMomentary || _recProps.AcquisitionType == enAcquisitionType.ShaftMomentaryPha
                                                                              || _recProps.AcquisitionType == enAcquisitionType.ShaftContinuous
                                                                              || _recProps.AcquisitionType == enAcquisitionType.EFSAlternateExposure
                                                                              || _recProps.AcquisitionType == enAcquisitionType.EFSClosedLoopPhase
                                                                              || _recProps.AcquisitionType == enAcquisitionType.HighDensityStrobe)
            {
                labelFilters.Visible = false;
                listViewFilters.Visible = false;
                dialogOffset += 105;
            }
            else
            {
                labelFilters.Visible = true;
                listViewFilters.Visible = true;
                labelFilters.Location = new Point(labelFilters.Location.X, posY);
                listViewFilters.Location = new Point(listViewFilters.Location.X, posY);
                posY += 105;
            }

            labelNotes.Location = new Point(labelNotes.Location.X, posY);
            textDesc.Location = new Point(textDesc.Location.X, posY);
            // Leaves room for the notes box before the OK and Cancel row: 88 px in the standard
            // layout and 110 px in touch mode.
            posY += _touchUIMode ? 110 : 88;
            buttonOK.Location = new Point(buttonOK.Location.X, posY);
            buttonCancel.Location = new Point(buttonCancel.Location.X, posY);

            // Only the standard layout is resized. Touch mode keeps its designer client size and
            // relies on AutoScroll to reach rows below it.
            if (!_touchUIMode)
                Size = new Size(DEF_SIZE.Width, DEF_SIZE.Height - dialogOffset);
        }

        private void UpdateStabilizeInfo()
        {
            // Stabilized is read as a flag where 0 means no. A stabilize button exists only
            // outside cable tension and modal analysis, hence the null checks.
            if (_recProps.Stabilized == 0)
            {
                labelStabilized.Text = "No";
                if (buttonStabilize != null)
                {
                    // Single-frame and modal recordings give the button its Disabled image, as
                    // does an already stabilized recording below.
                    if (_recProps.AcquisitionType == enAcquisitionType.SingleFrame || _recProps.IsModal)
                        buttonStabilize.SetImage(enButtonState.Disabled);
                    else
                        buttonStabilize.SetImage(enButtonState.Active);
                }
            }
            else
            {
                labelStabilized.Text = "Yes";
                if (buttonStabilize != null)
                    buttonStabilize.SetImage(enButtonState.Disabled);
            }
        }

        /// <summary>
        /// Public and static so other views can fill a filter list from any RecordingProperties. It
        /// clears the list and adds one row per applied filter, holding the type, low cutoff and
        /// high cutoff.
        /// </summary>
        public static void UpdateFilterInfo(ListView lvFilters, RecordingProperties rp, enFreqUnits freqUnits)
        {
            lvFilters.Items.Clear();
            foreach (FilterDefinition definition in rp.AppliedFilters)
            {
                var arr = new string[3];

                arr[0] = definition.Type.ToString();
                float lowCutoff = definition.LowCutoff;
                float highCutoff = definition.HighCutoff;
                string units, format;
                if (freqUnits == enFreqUnits.CPM)
                {
                    // Cutoffs are taken as Hz. CPM multiplies them by 60 and uses one decimal, so
                    // a 1.5 to 10 Hz band pass shows 90.0 CPM and 600.0 CPM; Hz uses two decimals.
                    lowCutoff *= 60;
                    highCutoff *= 60;
                    units = " CPM";
                    format = "0.0";
                }
                else
                {
                    units = " Hz";
                    format = "0.00";
                }

                // Unfiltered rows leave both cutoffs blank. Low pass shows a dash for the low
                // cutoff and high pass a dash for the high cutoff; any other type prints both
                // values.
                if (definition.Type == enFilterType.Unfiltered)
                {
                    arr[1] = string.Empty;
                    arr[2] = string.Empty;
                }
                else if (definition.Type == enFilterType.BandPass || definition.Type == enFilterType.BandStop)
                {
                    arr[1] = lowCutoff.ToString(format) + units;
                    arr[2] = highCutoff.ToString(format) + units;
                }
                else if (definition.Type == enFilterType.LowPass)
                {
                    arr[1] = "-";
                    arr[2] = highCutoff.ToString(format) + units;
                }
                else if (definition.Type == enFilterType.HighPass)
                {
                    arr[1] = lowCutoff.ToString(format) + units;
                    arr[2] = "-";
                }
                else
                {
                    arr[1] = lowCutoff.ToString(format) + units;
                    arr[2] = highCutoff.ToString(format) + units;
                }
                var lvi = new ListViewItem(arr);
                lvFilters.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Copies each edited field that differs into the held properties and returns true if at
        /// least one changed. recProps receives the held object in either case. The comparisons are
        /// exact, so re-entering the same number counts as no change.
        /// </summary>
        public bool GetProperties(out RecordingProperties recProps)
        {
            recProps = _recProps;

            double focalLength = textBoxFocalLength.Value;
            // Read back through TextBoxDistance, so the distance is compared in the recording's
            // stored units, not the displayed ones.
            double distance = TextBoxDistance;
            double assetSpeed = textBoxAssetSpeed.Value;
            string designator = textDesc.Text;

            var ret = false;

            if (focalLength != _recProps.FocalLength)
            {
                _recProps.FocalLength = focalLength;
                ret = true;
            }
            if (distance != _recProps.Distance)
            {
                _recProps.Distance = distance;
                ret = true;
            }
            if (assetSpeed != _recProps.AssetSpeed)
            {
                _recProps.AssetSpeed = assetSpeed;
                ret = true;
            }

            if (designator != _recProps.UserDescription)
            {
                _recProps.UserDescription = designator;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Keeps the notes at MAX_LENGTH (150) characters. Once the text has 150 or more, any typed
        /// character except backspace is swallowed and longer text is cut back to the first 150.
        /// </summary>
        private void textDesc_KeyPress(object sender, KeyPressEventArgs e)
        {
            // allow backspace
            if (e.KeyChar == 8)
                return;

            if (textDesc.Text.Length >= MAX_LENGTH)
            {
                textDesc.Text = textDesc.Text.Substring(0, MAX_LENGTH);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Asks for a new base name, adds the .quavirex extension if it is missing, and refuses
        /// names that clash with an existing file or folder in the same directory before reporting
        /// the rename through _rrd.
        /// </summary>
        private void buttonRename_Click(object sender, EventArgs e)
        {
            string oldName = System.IO.Path.GetFileNameWithoutExtension(_filename);
            string dirName = System.IO.Path.GetDirectoryName(_filename);
            var dlg = new RenameRecording(oldName, _touchUIMode);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string newName = dlg.GetNewName();
                var appendExt = true;
                // The extension check needs a name longer than the extension: Pump A becomes Pump
                // A.quavirex, while Pump A.quavirex is kept as typed.
                if (newName.Length > ".quavirex".Length)
                {
                    if (newName.Substring(newName.Length - ".quavirex".Length, ".quavirex".Length).CompareTo(".quavirex") == 0)
                        appendExt = false;
                }

                if (appendExt)
                    newName += ".quavirex";

                string newFilename = System.IO.Path.Combine(dirName, newName);

                if (System.IO.File.Exists(newFilename))
                {
                    MessageBox.Show("Specified filename already exists.  Rename not completed.", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The folder test strips the extension, so for Pump A.quavirex it looks for a
                // directory named Pump A beside it.
                if (System.IO.Directory.Exists(newFilename.Substring(0, newFilename.Length - ".quavirex".Length)))
                {
                    MessageBox.Show("Unable to complete the rename operation because a folder having the same name as the file already exists.", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The dialog's file name changes before the delegate runs, and _recProps becomes
                // whatever the delegate returns through its out parameter.
                _filename = newFilename;
                SetFilename(System.IO.Path.GetFileName(_filename));
                RecordingProperties recordingProperties = null;
                _rrd?.Invoke(newFilename, out recordingProperties);
                _recProps = recordingProperties;
            }
        }

        private void buttonStabilize_Click(object sender, EventArgs e)
        {
            // Stops before any dialog appears if DiskSpaceCheck rejects this frame size and count
            // against the configured limit for the file's location.
            if (!DiskSpaceCheck.PerformCheck(_filename, _recProps.Width, _recProps.Height, (int)_recProps.TotalNumImages, _diskSpaceWarningLimit))
                return;

            // When filters have been applied and the warning setting is on, the user must answer
            // OK to continue.
            if (_recProps.NumFiltersApplied > 0 && _displayStabFiltWarning)
            {
                var filtWarningDlg = new StabFiltWarningDlg(true, _touchUIMode);
                if (filtWarningDlg.ShowDialog() != DialogResult.OK)
                    return;
            }

            // Stabilized 3D recordings lose their ROIs, so the user confirms with OK first.
            if (_recProps.IsStereo)
            {
                if (MessageBox.Show("All ROIs will be removed from the stabilized 3D recording." + Environment.NewLine + Environment.NewLine + "Do you wish to continue?", "3D ROIs Defined", MessageBoxButtons.OKCancel) != DialogResult.OK)
                    return;
            }

            // The settings dialog supplies the output file name, the ROIs to track and the
            // stabilizer settings, all read only after an OK result.
            _sr = new StabilizeRecording(_logger, _filename, _imageFileAccess, _recProps, _imageProvider, _touchUIMode);
            if (_sr.ShowDialog() == DialogResult.OK)
            {
                _sr.GetStabilizedParameters(out string stabilizeFilename, out List<Roi> stabilizeRois, out StabilizerProperties stabilizeProps);

                _imageStab = new ImageStabilization(_logger);

                var stabilizeRoiRectangles = new List<Rectangle>();
                // Each ROI's float rectangle is rounded to whole pixels; (10.4, 20.6, 100.4, 50.2)
                // becomes (10, 21, 100, 50).
                foreach (Roi roi in stabilizeRois)
                {
                    Rectangle rect = Rectangle.Round(roi.ImageRectangle);
                    stabilizeRoiRectangles.Add(new Rectangle { Width = rect.Width, Height = rect.Height, X = rect.X, Y = rect.Y });
                }

                // Disposes the progress dialog left over from an earlier run; any exception from
                // that is ignored.
                try
                {
                    _processingDialog?.Dispose();
                }
                catch { }
                // The cancel callback is the stabilizer's Cancel method, so cancelling in this
                // dialog goes straight to the running stabilization.
                _processingDialog = new GenericProcessingDlg("Image Stabilization", "Estimating Motion on the Current Recording...", _imageStab.Cancel, 1, true);

                // Progress<int> is created on the UI thread, so its reports are posted back there
                // before UpdateProgress touches the dialog.
                var processingProgress = new Progress<int>(value => _processingDialog.UpdateProgress(value));

                // The stabilization starts here and only its awaiter is kept; the result is read
                // after the progress dialog closes.
                TaskAwaiter<(Result result, int, int)> task = _imageStab.PerformStabilizationAsync(_recProps, _imageFileAccess, stabilizeFilename,
                    stabilizeRoiRectangles, stabilizeProps, processingProgress, text => _processingDialog.UpdateText(text)).GetAwaiter();

                // Shown modally over this dialog, so this handler waits here until the progress
                // dialog is closed.
                _processingDialog.ShowDialog(this);

                // GetResult waits for the task if it has not finished and rethrows its exception
                // if it failed; only the Result part of the tuple is used.
                Result stabilizeResult = task.GetResult().result;

                if (stabilizeResult == Result.OK)
                {
                    // The old path is kept to find the previous recording, whose filter
                    // information and analysis settings XML are passed on to the stabilized file.
                    string prevFilename = _filename;
                    _filename = stabilizeFilename;
                    SetFilename(System.IO.Path.GetFileName(_filename));

                    RecordingProperties recordingProperties = null;
                    Recording oldRecording = Recording.FindRecordingFromPath(prevFilename);
                    string roiDataStr = string.Empty;
                    if (_recProps.IsStereo)
                        roiDataStr = string.Empty;
                    var analysisSettingsStr = string.Empty;
                    if (oldRecording != null && !string.IsNullOrEmpty(oldRecording.AnalysisSettingsXML))
                        analysisSettingsStr = oldRecording.AnalysisSettingsXML;
                    // Opens the stabilized file through the caller with ReplaceCalc; the trailing
                    // arguments are all passed as null.
                    _onrd?.Invoke(stabilizeFilename, out recordingProperties, oldRecording?.FilterInformation, analysisSettingsStr, enRoiAction.ReplaceCalc, roiDataStr, null, null, null, null, null, null);
                    _recProps = recordingProperties;
                    // Re-runs the Load handler to refill every field and redo the layout from the
                    // new properties.
                    RecordingInfoDlg_Load(null, null);
                }
                else if (stabilizeResult == Result.Abort)
                {
                    // An Abort result from the stabilizer also closes this dialog, with
                    // DialogResult.Abort.
                    DialogResult = DialogResult.Abort;
                    Close();
                }
            }
        }

        /// <summary> Set filename in dialog box and move rename button accordingly
        /// </summary>
        private void SetFilename(string name)
        {
            // Sizes the label to the measured text width plus 1 px; PositionRenameButton may then
            // shrink it to fit the form.
            using (Graphics g = CreateGraphics())
            {
                SizeF size = g.MeasureString(name, labelFilename.Font);
                labelFilename.Size = new Size((int)Math.Round(size.Width) + 1, labelFilename.Height);
                labelFilename.Text = System.IO.Path.GetFileName(name);
            }
            PositionRenameButton();
        }

        /// <summary> Position the rename button and display ellipses if necessary
        /// </summary>
        private void PositionRenameButton()
        {
            labelEllipsis.Visible = false;

            labelFilename.AutoEllipsis = true;
            // Keeps the label, the rename panel and a 30 px margin inside the form width. With
            // Width 430, the label at X 167 and a 26 px panel, the label is capped at 207 px and
            // shows an ellipsis, and the panel goes to X 374.
            if (labelFilename.Location.X + labelFilename.Size.Width + panelRename.Width + 30 > Width)
                labelFilename.Size = new Size(Width - labelFilename.Location.X - panelRename.Width - 30, labelFilename.Height);
            panelRename.Location = new Point(labelFilename.Location.X + labelFilename.Size.Width, panelRename.Location.Y);
        }

        /// <summary> Check if the stabilize image is being processed
        /// </summary>
        public bool StabilizationInProcess()
        {
            // True only while a stabilizer exists and its progress dialog is on screen.
            if (_imageStab != null && _processingDialog != null && _processingDialog.Visible)
                return true;
            return false;
        }

        /// <summary> Abort the current stabilize operation
        /// </summary>
        public void AbortStabilization()
        {
            // Does nothing unless the same condition that StabilizationInProcess tests holds.
            if (_imageStab != null && _processingDialog != null && _processingDialog.Visible)
                _imageStab.AbortStabilization();
        }

        /// <summary> Close the dialog (and stabilization dialog, if applicable) without calling OnClosing
        /// </summary>
        public void ForceClose()
        {
            // Closes the stabilize settings dialog first when it is showing, then this form;
            // FormClosing still runs for this form.
            if (_sr != null && _sr.Visible)
                _sr.Close();
            Close();
        }

        private void TextBoxDistance_Leave(object sender, EventArgs e)
        {
            // A disabled box is never validated on leaving, for example for modal recordings or a
            // calculated distance.
            if (textBoxDistance.Enabled)
            {
                if (_textBoxDistanceChanged)
                {
                    //don't validate() when user is simply moving focus to another control and has not entered a new value
                    ValidateDistance();
                    _textBoxDistanceChanged = false;
                }
            }
        }

        private void TextBoxDistance_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                // Enter validates immediately and clears the flag, so the following Leave does not
                // validate the same value again.
                ValidateDistance();
                _textBoxDistanceChanged = false;
            }
            else _textBoxDistanceChanged = true;
        }

        private bool _textBoxDistanceChanged;  //don't validate() when user is simply moving focus to another control from distance text box and has not entered a new value

        private bool ValidateDistance()
        {
            // The colour is reset first, so a corrected value clears the pink left by an earlier
            // failed check.
            textBoxDistance.BackColor = SystemColors.ControlLightLight;
            // The box value is converted to stored units before
            // RecordingProperties.ValidateDistance checks it.
            if (!_recProps.ValidateDistance((float)TextBoxDistance))
            {
                textBoxDistance.BackColor = Color.Pink;
                return false;
            }
            return true;
        }

        private void RecordingInfoDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return; //allow the dialog to close laziliy if the system decides to shut down

            // Only an OK close is checked, and Cancel closes without validation. Cancelling the
            // event keeps the dialog open with focus on the distance box.
            if (DialogResult == DialogResult.OK && !_recProps.ValidateDistance((float)TextBoxDistance))
            {
                //locic in ValidateDistance copies class ImageAccess.RecordingProperties
                MessageBox.Show(this, "The specified distance is invalid.", "Unable to save changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
                textBoxDistance.Focus();
                e.Cancel = true;
            }
        }

        #region TextBoxDistance_Properties
        /// <summary>
        /// Converts between the distance in the recording's stored units and the display unit
        /// system. The last argument selects the direction: true when writing to the box, false
        /// when reading from it.
        /// </summary>
        private double TextBoxDistance
        {
            get
            {
                return DistanceInfo.ConvertDistanceValue(textBoxDistance.Value, _recProps.DistanceUnits, _unitSystem, false);
            }
            set
            {
                textBoxDistance.Value = (float)DistanceInfo.ConvertDistanceValue(value, _recProps.DistanceUnits, _unitSystem, true);
            }
        }
        #endregion

        private void OnSpellCheck(object sender, EventArgs args)
        {
            // Runs the spell checker on the notes text and writes the returned text back into the
            // box.
            string textAfterSpellCheck = spellChecker.Check(textDesc.Text);
            textDesc.Text = textAfterSpellCheck;
        }

        protected override void Dispose(bool disposing)
        {
            // The container owns the tool tip and the spell checker, so they are released here
            // along with the form.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component layout
        /// <summary>
        /// Standard layout: default font, a 25 px row grid starting at Y 20, the value column at X
        /// 167, and an as-you-type spell checker over the form's controls. LayoutControls moves
        /// every row from gain downward when the dialog loads.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            buttonOK = new Button();
            label1 = new Label();
            label2 = new Label();
            labelNotes = new Label();
            labelNumImagesTitle = new Label();
            labelFocalLength = new Label();
            labelDistance = new Label();
            label7 = new Label();
            lblFramerate = new Label();
            labelGainLabel = new Label();
            lblBrightness = new Label();
            lblCameraModel = new Label();
            lblSerialNumber = new Label();
            labelDate = new Label();
            labelNumImages = new Label();
            labelImageSize = new Label();
            labelFramerate = new Label();
            labelGain = new Label();
            labelBrightness = new Label();
            labelCameraModel = new Label();
            labelSerialNumber = new Label();
            textDesc = new TextBox();
            labelFilename = new Label();
            panelRename = new Panel();
            toolTip = new ToolTip(components);
            buttonCancel = new Button();
            labelCollectedVersion = new Label();
            lblCollectedVersion = new Label();
            labelStabilized = new Label();
            lblStabilized = new Label();
            panelStabilize = new Panel();
            labelFilters = new Label();
            listViewFilters = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            labelEllipsis = new Label();
            labelBinning = new Label();
            labelDynRange = new Label();
            lblBinning = new Label();
            lblDynRange = new Label();
            labelSpeed = new Label();
            spellChecker = new DevExpress.XtraSpellChecker.SpellChecker(components);
            SuspendLayout();
            // buttonOK
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(233, 614);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(75, 23);
            buttonOK.TabIndex = 4;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = false;
            // label1
            label1.AutoSize = true;
            label1.Location = new Point(21, 20);
            label1.Name = "label1";
            label1.Size = new Size(52, 13);
            label1.TabIndex = 1;
            label1.Text = "Filename:";
            // label2
            label2.AutoSize = true;
            label2.Location = new Point(21, 45);
            label2.Name = "label2";
            label2.Size = new Size(80, 13);
            label2.TabIndex = 2;
            label2.Text = "Date Collected:";
            // labelNotes
            labelNotes.AutoSize = true;
            labelNotes.Location = new Point(21, 526);
            labelNotes.Name = "labelNotes";
            labelNotes.Size = new Size(38, 13);
            labelNotes.TabIndex = 3;
            labelNotes.Text = "Notes:";
            // labelNumImagesTitle
            labelNumImagesTitle.AutoSize = true;
            labelNumImagesTitle.Location = new Point(21, 70);
            labelNumImagesTitle.Name = "labelNumImagesTitle";
            labelNumImagesTitle.Size = new Size(96, 13);
            labelNumImagesTitle.TabIndex = 4;
            labelNumImagesTitle.Text = "Number of Frames:";
            // labelFocalLength
            labelFocalLength.AutoSize = true;
            labelFocalLength.Location = new Point(21, 95);
            labelFocalLength.Name = "labelFocalLength";
            labelFocalLength.Size = new Size(97, 13);
            labelFocalLength.TabIndex = 5;
            labelFocalLength.Text = "Focal Length (mm):";
            // labelDistance
            labelDistance.AutoSize = true;
            labelDistance.Location = new Point(21, 120);
            labelDistance.Name = "labelDistance";
            labelDistance.Size = new Size(49, 13);
            labelDistance.TabIndex = 6;
            labelDistance.Text = "Distance";
            // label7
            label7.AutoSize = true;
            label7.Location = new Point(21, 171);
            label7.Name = "label7";
            label7.Size = new Size(62, 13);
            label7.TabIndex = 7;
            label7.Text = "Image Size:";
            // lblFramerate
            lblFramerate.AutoSize = true;
            lblFramerate.Location = new Point(21, 196);
            lblFramerate.Name = "lblFramerate";
            lblFramerate.Size = new Size(80, 13);
            lblFramerate.TabIndex = 8;
            lblFramerate.Text = "Framerate (fps):";
            // labelGainLabel
            labelGainLabel.AutoSize = true;
            labelGainLabel.Location = new Point(21, 221);
            labelGainLabel.Name = "labelGainLabel";
            labelGainLabel.Size = new Size(54, 13);
            labelGainLabel.TabIndex = 9;
            labelGainLabel.Text = "Gain (dB):";
            // lblBrightness
            lblBrightness.AutoSize = true;
            lblBrightness.Location = new Point(21, 246);
            lblBrightness.Name = "lblBrightness";
            lblBrightness.Size = new Size(76, 13);
            lblBrightness.TabIndex = 10;
            lblBrightness.Text = "Brightness (%):";
            // lblCameraModel
            lblCameraModel.AutoSize = true;
            lblCameraModel.Location = new Point(21, 321);
            lblCameraModel.Name = "lblCameraModel";
            lblCameraModel.Size = new Size(78, 13);
            lblCameraModel.TabIndex = 11;
            lblCameraModel.Text = "Camera Model:";
            // lblSerialNumber
            lblSerialNumber.AutoSize = true;
            lblSerialNumber.Location = new Point(21, 346);
            lblSerialNumber.Name = "lblSerialNumber";
            lblSerialNumber.Size = new Size(76, 13);
            lblSerialNumber.TabIndex = 12;
            lblSerialNumber.Text = "Serial Number:";
            // labelDate
            labelDate.AutoSize = true;
            labelDate.Location = new Point(167, 45);
            labelDate.Name = "labelDate";
            labelDate.Size = new Size(13, 13);
            labelDate.TabIndex = 14;
            labelDate.Text = "?";
            // labelNumImages
            labelNumImages.AutoSize = true;
            labelNumImages.Location = new Point(167, 70);
            labelNumImages.Name = "labelNumImages";
            labelNumImages.Size = new Size(13, 13);
            labelNumImages.TabIndex = 16;
            labelNumImages.Text = "?";
            // labelImageSize
            labelImageSize.AutoSize = true;
            labelImageSize.Location = new Point(167, 171);
            labelImageSize.Name = "labelImageSize";
            labelImageSize.Size = new Size(13, 13);
            labelImageSize.TabIndex = 19;
            labelImageSize.Text = "?";
            // labelFramerate
            labelFramerate.AutoSize = true;
            labelFramerate.Location = new Point(167, 196);
            labelFramerate.Name = "labelFramerate";
            labelFramerate.Size = new Size(13, 13);
            labelFramerate.TabIndex = 20;
            labelFramerate.Text = "?";
            // labelGain
            labelGain.AutoSize = true;
            labelGain.Location = new Point(167, 221);
            labelGain.Name = "labelGain";
            labelGain.Size = new Size(13, 13);
            labelGain.TabIndex = 21;
            labelGain.Text = "?";
            // labelBrightness
            labelBrightness.AutoSize = true;
            labelBrightness.Location = new Point(167, 246);
            labelBrightness.Name = "labelBrightness";
            labelBrightness.Size = new Size(13, 13);
            labelBrightness.TabIndex = 22;
            labelBrightness.Text = "?";
            // labelCameraModel
            labelCameraModel.AutoSize = true;
            labelCameraModel.Location = new Point(167, 321);
            labelCameraModel.Name = "labelCameraModel";
            labelCameraModel.Size = new Size(13, 13);
            labelCameraModel.TabIndex = 23;
            labelCameraModel.Text = "?";
            // labelSerialNumber
            labelSerialNumber.AutoSize = true;
            labelSerialNumber.Location = new Point(167, 346);
            labelSerialNumber.Name = "labelSerialNumber";
            labelSerialNumber.Size = new Size(13, 13);
            labelSerialNumber.TabIndex = 24;
            labelSerialNumber.Text = "?";
            // textDesc
            textDesc.Location = new Point(167, 526);
            textDesc.Multiline = true;
            textDesc.Name = "textDesc";
            textDesc.Size = new Size(232, 75);
            textDesc.TabIndex = 3;
            textDesc.KeyPress += textDesc_KeyPress;
            // labelFilename
            labelFilename.Location = new Point(167, 20);
            labelFilename.Name = "labelFilename";
            labelFilename.Size = new Size(13, 13);
            labelFilename.TabIndex = 13;
            labelFilename.Text = "?";
            // panelRename
            panelRename.BackColor = SystemColors.ControlLightLight;
            panelRename.Location = new Point(207, 13);
            panelRename.Name = "panelRename";
            panelRename.Size = new Size(26, 26);
            panelRename.TabIndex = 27;
            // buttonCancel
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(324, 614);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 28;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = false;
            // labelCollectedVersion
            labelCollectedVersion.AutoSize = true;
            labelCollectedVersion.Location = new Point(168, 396);
            labelCollectedVersion.Name = "labelCollectedVersion";
            labelCollectedVersion.Size = new Size(13, 13);
            labelCollectedVersion.TabIndex = 34;
            labelCollectedVersion.Text = "?";
            // lblCollectedVersion
            lblCollectedVersion.AutoSize = true;
            lblCollectedVersion.Location = new Point(22, 396);
            lblCollectedVersion.Name = "lblCollectedVersion";
            lblCollectedVersion.Size = new Size(92, 13);
            lblCollectedVersion.TabIndex = 33;
            lblCollectedVersion.Text = "Collected Version:";
            // labelStabilized
            labelStabilized.AutoSize = true;
            labelStabilized.Location = new Point(167, 371);
            labelStabilized.Name = "labelStabilized";
            labelStabilized.Size = new Size(25, 13);
            labelStabilized.TabIndex = 36;
            labelStabilized.Text = "???";
            // lblStabilized
            lblStabilized.AutoSize = true;
            lblStabilized.Location = new Point(21, 371);
            lblStabilized.Name = "lblStabilized";
            lblStabilized.Size = new Size(55, 13);
            lblStabilized.TabIndex = 35;
            lblStabilized.Text = "Stabilized:";
            // panelStabilize
            panelStabilize.BackColor = SystemColors.ControlLightLight;
            panelStabilize.Location = new Point(197, 364);
            panelStabilize.Name = "panelStabilize";
            panelStabilize.Size = new Size(26, 26);
            panelStabilize.TabIndex = 28;
            // labelFilters
            labelFilters.AutoSize = true;
            labelFilters.Location = new Point(21, 421);
            labelFilters.Name = "labelFilters";
            labelFilters.Size = new Size(75, 13);
            labelFilters.TabIndex = 37;
            labelFilters.Text = "Applied Filters:";
            // listViewFilters
            listViewFilters.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3 });
            listViewFilters.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listViewFilters.HideSelection = false;
            listViewFilters.Location = new Point(167, 421);
            listViewFilters.MultiSelect = false;
            listViewFilters.Name = "listViewFilters";
            listViewFilters.Size = new Size(232, 90);
            listViewFilters.TabIndex = 38;
            listViewFilters.UseCompatibleStateImageBehavior = false;
            listViewFilters.View = View.Details;
            // columnHeader1
            columnHeader1.Text = "Type";
            columnHeader1.Width = 70;
            // columnHeader2
            columnHeader2.Text = "Low Cutoff";
            columnHeader2.Width = 75;
            // columnHeader3
            columnHeader3.Text = "High Cutoff";
            columnHeader3.Width = 75;
            // labelEllipsis
            labelEllipsis.AutoSize = true;
            labelEllipsis.Location = new Point(327, 20);
            labelEllipsis.Name = "labelEllipsis";
            labelEllipsis.Size = new Size(16, 13);
            labelEllipsis.TabIndex = 39;
            labelEllipsis.Text = "...";
            labelEllipsis.Visible = false;
            // labelBinning
            labelBinning.AutoSize = true;
            labelBinning.Location = new Point(168, 296);
            labelBinning.Name = "labelBinning";
            labelBinning.Size = new Size(13, 13);
            labelBinning.TabIndex = 43;
            labelBinning.Text = "?";
            // labelDynRange
            labelDynRange.AutoSize = true;
            labelDynRange.Location = new Point(168, 271);
            labelDynRange.Name = "labelDynRange";
            labelDynRange.Size = new Size(13, 13);
            labelDynRange.TabIndex = 42;
            labelDynRange.Text = "?";
            // lblBinning
            lblBinning.AutoSize = true;
            lblBinning.Location = new Point(22, 296);
            lblBinning.Name = "lblBinning";
            lblBinning.Size = new Size(45, 13);
            lblBinning.TabIndex = 41;
            lblBinning.Text = "Binning:";
            // lblDynRange
            lblDynRange.AutoSize = true;
            lblDynRange.Location = new Point(22, 271);
            lblDynRange.Name = "lblDynRange";
            lblDynRange.Size = new Size(86, 13);
            lblDynRange.TabIndex = 40;
            lblDynRange.Text = "Dynamic Range:";
            // labelSpeed
            labelSpeed.AutoSize = true;
            labelSpeed.Location = new Point(22, 145);
            labelSpeed.Name = "labelSpeed";
            labelSpeed.Size = new Size(103, 13);
            labelSpeed.TabIndex = 44;
            labelSpeed.Text = "Asset Speed (RPM):";
            // spellChecker
            spellChecker.CheckAsYouTypeOptions.CheckControlsInParentContainer = true;
            spellChecker.Culture = new System.Globalization.CultureInfo("en-US");
            spellChecker.ParentContainer = this;
            spellChecker.SpellCheckMode = DevExpress.XtraSpellChecker.SpellCheckMode.AsYouType;
            spellChecker.SpellingFormType = DevExpress.XtraSpellChecker.SpellingFormType.Word;
            // RecordingInfoDlg
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlLightLight;
            ClientSize = new Size(414, 644);
            Controls.Add(labelSpeed);
            Controls.Add(labelBinning);
            Controls.Add(labelDynRange);
            Controls.Add(lblBinning);
            Controls.Add(lblDynRange);
            Controls.Add(labelEllipsis);
            Controls.Add(listViewFilters);
            Controls.Add(labelFilters);
            Controls.Add(panelStabilize);
            Controls.Add(labelStabilized);
            Controls.Add(lblStabilized);
            Controls.Add(labelCollectedVersion);
            Controls.Add(lblCollectedVersion);
            Controls.Add(buttonCancel);
            Controls.Add(panelRename);
            Controls.Add(textDesc);
            Controls.Add(labelSerialNumber);
            Controls.Add(labelCameraModel);
            Controls.Add(labelBrightness);
            Controls.Add(labelGain);
            Controls.Add(labelFramerate);
            Controls.Add(labelImageSize);
            Controls.Add(labelNumImages);
            Controls.Add(labelDate);
            Controls.Add(labelFilename);
            Controls.Add(lblSerialNumber);
            Controls.Add(lblCameraModel);
            Controls.Add(lblBrightness);
            Controls.Add(labelGainLabel);
            Controls.Add(lblFramerate);
            Controls.Add(label7);
            Controls.Add(labelDistance);
            Controls.Add(labelFocalLength);
            Controls.Add(labelNumImagesTitle);
            Controls.Add(labelNotes);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(buttonOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "RecordingInfoDlg";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Recording Information";
            FormClosing += RecordingInfoDlg_FormClosing;
            Load += RecordingInfoDlg_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Touch layout: the same controls as InitializeComponent with Segoe UI 14.25, a wider
        /// form, 42 px button panels and larger OK and Cancel buttons. The constructor calls
        /// exactly one of the two methods.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            // Components created with this container, the tool tip and spell checker, are disposed
            // through it in Dispose.
            components = new System.ComponentModel.Container();
            buttonOK = new Button();
            label1 = new Label();
            label2 = new Label();
            labelNotes = new Label();
            labelNumImagesTitle = new Label();
            labelFocalLength = new Label();
            labelDistance = new Label();
            label7 = new Label();
            lblFramerate = new Label();
            labelGainLabel = new Label();
            lblBrightness = new Label();
            lblCameraModel = new Label();
            lblSerialNumber = new Label();
            labelDate = new Label();
            labelNumImages = new Label();
            labelImageSize = new Label();
            labelFramerate = new Label();
            labelGain = new Label();
            labelBrightness = new Label();
            labelCameraModel = new Label();
            labelSerialNumber = new Label();
            textDesc = new TextBox();
            labelFilename = new Label();
            panelRename = new Panel();
            toolTip = new ToolTip(components);
            buttonCancel = new Button();
            labelCollectedVersion = new Label();
            lblCollectedVersion = new Label();
            labelStabilized = new Label();
            lblStabilized = new Label();
            panelStabilize = new Panel();
            labelFilters = new Label();
            listViewFilters = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            labelEllipsis = new Label();
            labelBinning = new Label();
            labelDynRange = new Label();
            lblBinning = new Label();
            lblDynRange = new Label();
            labelSpeed = new Label();
            spellChecker = new DevExpress.XtraSpellChecker.SpellChecker(components);
            // Layout is suspended while the controls are configured and resumed at the end of the
            // method.
            SuspendLayout();
            // buttonOK
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Font = new Font("Segoe UI", 14.25F);
            // OK and Cancel sit side by side; LayoutControls moves both to follow the notes box,
            // 110 px below it in this mode.
            buttonOK.Location = new Point(468, 866);
            buttonOK.Name = "buttonOK";
            buttonOK.Size = new Size(149, 50);
            buttonOK.TabIndex = 4;
            buttonOK.Text = "OK";
            buttonOK.UseVisualStyleBackColor = false;
            // label1
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 14.25F);
            label1.Location = new Point(21, 20);
            label1.Name = "label1";
            label1.Size = new Size(92, 25);
            label1.TabIndex = 1;
            label1.Text = "Filename:";
            // label2
            label2.AutoSize = true;
            label2.Font = new Font("Segoe UI", 14.25F);
            label2.Location = new Point(21, 64);
            label2.Name = "label2";
            label2.Size = new Size(139, 25);
            label2.TabIndex = 2;
            label2.Text = "Date Collected:";
            // labelNotes
            labelNotes.AutoSize = true;
            labelNotes.Font = new Font("Segoe UI", 14.25F);
            // The Y values of rows below the framerate row are only starting points;
            // LayoutControls replaces them using a 40 px step.
            labelNotes.Location = new Point(21, 760);
            labelNotes.Name = "labelNotes";
            labelNotes.Size = new Size(65, 25);
            labelNotes.TabIndex = 3;
            labelNotes.Text = "Notes:";
            // labelNumImagesTitle
            labelNumImagesTitle.AutoSize = true;
            labelNumImagesTitle.Font = new Font("Segoe UI", 14.25F);
            labelNumImagesTitle.Location = new Point(20, 104);
            labelNumImagesTitle.Name = "labelNumImagesTitle";
            labelNumImagesTitle.Size = new Size(172, 25);
            labelNumImagesTitle.TabIndex = 4;
            // Placeholder caption; the Load handler replaces it with Type:.
            labelNumImagesTitle.Text = "Number of Frames:";
            // labelFocalLength
            labelFocalLength.AutoSize = true;
            labelFocalLength.Font = new Font("Segoe UI", 14.25F);
            labelFocalLength.Location = new Point(20, 145);
            labelFocalLength.Name = "labelFocalLength";
            labelFocalLength.Size = new Size(172, 25);
            labelFocalLength.TabIndex = 5;
            labelFocalLength.Text = "Focal Length (mm):";
            // labelDistance
            labelDistance.AutoSize = true;
            labelDistance.Font = new Font("Segoe UI", 14.25F);
            labelDistance.Location = new Point(21, 184);
            labelDistance.Name = "labelDistance";
            labelDistance.Size = new Size(84, 25);
            labelDistance.TabIndex = 6;
            // The Load handler replaces this caption with one naming the display unit.
            labelDistance.Text = "Distance";
            // label7
            label7.AutoSize = true;
            label7.Font = new Font("Segoe UI", 14.25F);
            label7.Location = new Point(21, 269);
            label7.Name = "label7";
            label7.Size = new Size(107, 25);
            label7.TabIndex = 7;
            label7.Text = "Image Size:";
            // lblFramerate
            lblFramerate.AutoSize = true;
            lblFramerate.Font = new Font("Segoe UI", 14.25F);
            // The anchor row for LayoutControls in touch mode: gain is placed at 344 or, when the
            // framerate row is hidden, at 304.
            lblFramerate.Location = new Point(21, 304);
            lblFramerate.Name = "lblFramerate";
            lblFramerate.Size = new Size(143, 25);
            lblFramerate.TabIndex = 8;
            lblFramerate.Text = "Framerate (fps):";
            // labelGainLabel
            labelGainLabel.AutoSize = true;
            labelGainLabel.Font = new Font("Segoe UI", 14.25F);
            labelGainLabel.Location = new Point(21, 338);
            labelGainLabel.Name = "labelGainLabel";
            labelGainLabel.Size = new Size(94, 25);
            labelGainLabel.TabIndex = 9;
            labelGainLabel.Text = "Gain (dB):";
            // lblBrightness
            lblBrightness.AutoSize = true;
            lblBrightness.Font = new Font("Segoe UI", 14.25F);
            lblBrightness.Location = new Point(21, 373);
            lblBrightness.Name = "lblBrightness";
            lblBrightness.Size = new Size(137, 25);
            lblBrightness.TabIndex = 10;
            lblBrightness.Text = "Brightness (%):";
            // lblCameraModel
            lblCameraModel.AutoSize = true;
            lblCameraModel.Font = new Font("Segoe UI", 14.25F);
            lblCameraModel.Location = new Point(20, 482);
            lblCameraModel.Name = "lblCameraModel";
            lblCameraModel.Size = new Size(140, 25);
            lblCameraModel.TabIndex = 11;
            lblCameraModel.Text = "Camera Model:";
            // lblSerialNumber
            lblSerialNumber.AutoSize = true;
            lblSerialNumber.Font = new Font("Segoe UI", 14.25F);
            lblSerialNumber.Location = new Point(21, 523);
            lblSerialNumber.Name = "lblSerialNumber";
            lblSerialNumber.Size = new Size(137, 25);
            lblSerialNumber.TabIndex = 12;
            lblSerialNumber.Text = "Serial Number:";
            // labelDate
            labelDate.AutoSize = true;
            labelDate.Font = new Font("Segoe UI", 14.25F);
            labelDate.Location = new Point(218, 64);
            labelDate.Name = "labelDate";
            labelDate.Size = new Size(21, 25);
            labelDate.TabIndex = 14;
            labelDate.Text = "?";
            // labelNumImages
            labelNumImages.AutoSize = true;
            labelNumImages.Font = new Font("Segoe UI", 14.25F);
            labelNumImages.Location = new Point(218, 104);
            labelNumImages.Name = "labelNumImages";
            labelNumImages.Size = new Size(21, 25);
            labelNumImages.TabIndex = 16;
            labelNumImages.Text = "?";
            // labelImageSize
            labelImageSize.AutoSize = true;
            labelImageSize.Font = new Font("Segoe UI", 14.25F);
            labelImageSize.Location = new Point(218, 269);
            labelImageSize.Name = "labelImageSize";
            labelImageSize.Size = new Size(21, 25);
            labelImageSize.TabIndex = 19;
            labelImageSize.Text = "?";
            // labelFramerate
            labelFramerate.AutoSize = true;
            labelFramerate.Font = new Font("Segoe UI", 14.25F);
            labelFramerate.Location = new Point(218, 304);
            labelFramerate.Name = "labelFramerate";
            labelFramerate.Size = new Size(21, 25);
            labelFramerate.TabIndex = 20;
            labelFramerate.Text = "?";
            // labelGain
            labelGain.AutoSize = true;
            labelGain.Font = new Font("Segoe UI", 14.25F);
            labelGain.Location = new Point(218, 338);
            labelGain.Name = "labelGain";
            labelGain.Size = new Size(21, 25);
            labelGain.TabIndex = 21;
            labelGain.Text = "?";
            // labelBrightness
            labelBrightness.AutoSize = true;
            labelBrightness.Font = new Font("Segoe UI", 14.25F);
            labelBrightness.Location = new Point(218, 373);
            labelBrightness.Name = "labelBrightness";
            labelBrightness.Size = new Size(21, 25);
            labelBrightness.TabIndex = 22;
            labelBrightness.Text = "?";
            // labelCameraModel
            labelCameraModel.AutoSize = true;
            labelCameraModel.Font = new Font("Segoe UI", 14.25F);
            labelCameraModel.Location = new Point(218, 482);
            labelCameraModel.Name = "labelCameraModel";
            labelCameraModel.Size = new Size(21, 25);
            labelCameraModel.TabIndex = 23;
            labelCameraModel.Text = "?";
            // labelSerialNumber
            labelSerialNumber.AutoSize = true;
            labelSerialNumber.Font = new Font("Segoe UI", 14.25F);
            labelSerialNumber.Location = new Point(218, 523);
            labelSerialNumber.Name = "labelSerialNumber";
            labelSerialNumber.Size = new Size(21, 25);
            labelSerialNumber.TabIndex = 24;
            labelSerialNumber.Text = "?";
            // textDesc
            textDesc.Font = new Font("Segoe UI", 14.25F);
            textDesc.Location = new Point(223, 760);
            textDesc.Multiline = true;
            textDesc.Name = "textDesc";
            // The notes box is 549 by 100 px here, and LayoutControls leaves 110 px for it.
            textDesc.Size = new Size(549, 100);
            textDesc.TabIndex = 3;
            textDesc.KeyPress += textDesc_KeyPress;
            // labelFilename
            labelFilename.AutoSize = true;
            // AutoSize is on for the file name label in this layout only, while SetFilename still
            // assigns it an explicit size.
            labelFilename.Font = new Font("Segoe UI", 14.25F);
            labelFilename.Location = new Point(218, 20);
            labelFilename.Name = "labelFilename";
            labelFilename.Size = new Size(21, 25);
            labelFilename.TabIndex = 13;
            labelFilename.Text = "?";
            // panelRename
            panelRename.BackColor = SystemColors.ControlLightLight;
            panelRename.Location = new Point(258, 13);
            panelRename.Name = "panelRename";
            // Larger panels hold the rename and stabilize buttons that the constructor builds
            // through the image provider.
            panelRename.Size = new Size(42, 42);
            panelRename.TabIndex = 27;
            // buttonCancel
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Font = new Font("Segoe UI", 14.25F);
            buttonCancel.Location = new Point(623, 866);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(149, 50);
            buttonCancel.TabIndex = 28;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = false;
            // labelCollectedVersion
            labelCollectedVersion.AutoSize = true;
            labelCollectedVersion.Font = new Font("Segoe UI", 14.25F);
            labelCollectedVersion.Location = new Point(218, 600);
            labelCollectedVersion.Name = "labelCollectedVersion";
            labelCollectedVersion.Size = new Size(21, 25);
            labelCollectedVersion.TabIndex = 34;
            labelCollectedVersion.Text = "?";
            // lblCollectedVersion
            lblCollectedVersion.AutoSize = true;
            lblCollectedVersion.Font = new Font("Segoe UI", 14.25F);
            lblCollectedVersion.Location = new Point(21, 600);
            lblCollectedVersion.Name = "lblCollectedVersion";
            lblCollectedVersion.Size = new Size(163, 25);
            lblCollectedVersion.TabIndex = 33;
            lblCollectedVersion.Text = "Collected Version:";
            // labelStabilized
            labelStabilized.AutoSize = true;
            labelStabilized.Font = new Font("Segoe UI", 14.25F);
            labelStabilized.Location = new Point(218, 557);
            labelStabilized.Name = "labelStabilized";
            labelStabilized.Size = new Size(39, 25);
            labelStabilized.TabIndex = 36;
            labelStabilized.Text = "???";
            // lblStabilized
            lblStabilized.AutoSize = true;
            lblStabilized.Font = new Font("Segoe UI", 14.25F);
            lblStabilized.Location = new Point(20, 562);
            lblStabilized.Name = "lblStabilized";
            lblStabilized.Size = new Size(97, 25);
            lblStabilized.TabIndex = 35;
            lblStabilized.Text = "Stabilized:";
            // panelStabilize
            panelStabilize.BackColor = SystemColors.ControlLightLight;
            panelStabilize.Location = new Point(258, 549);
            panelStabilize.Name = "panelStabilize";
            panelStabilize.Size = new Size(42, 42);
            panelStabilize.TabIndex = 28;
            // labelFilters
            labelFilters.AutoSize = true;
            labelFilters.Font = new Font("Segoe UI", 14.25F);
            labelFilters.Location = new Point(20, 654);
            labelFilters.Name = "labelFilters";
            labelFilters.Size = new Size(136, 25);
            labelFilters.TabIndex = 37;
            labelFilters.Text = "Applied Filters:";
            // listViewFilters
            listViewFilters.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3 });
            listViewFilters.Font = new Font("Segoe UI", 14.25F);
            listViewFilters.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listViewFilters.HideSelection = false;
            listViewFilters.Location = new Point(223, 654);
            listViewFilters.MultiSelect = false;
            listViewFilters.Name = "listViewFilters";
            // The filter list matches the notes box width; its three columns below total 520 px.
            listViewFilters.Size = new Size(549, 100);
            listViewFilters.TabIndex = 38;
            listViewFilters.UseCompatibleStateImageBehavior = false;
            listViewFilters.View = View.Details;
            // columnHeader1
            columnHeader1.Text = "Type";
            columnHeader1.Width = 168;
            // columnHeader2
            columnHeader2.Text = "Low Cutoff";
            columnHeader2.Width = 167;
            // columnHeader3
            columnHeader3.Text = "High Cutoff";
            columnHeader3.Width = 185;
            // labelEllipsis
            labelEllipsis.AutoSize = true;
            // The ellipsis label stays hidden, and PositionRenameButton hides it again on every
            // call.
            labelEllipsis.Location = new Point(378, 20);
            labelEllipsis.Name = "labelEllipsis";
            labelEllipsis.Size = new Size(16, 13);
            labelEllipsis.TabIndex = 39;
            labelEllipsis.Text = "...";
            labelEllipsis.Visible = false;
            // labelBinning
            labelBinning.AutoSize = true;
            labelBinning.Font = new Font("Segoe UI", 14.25F);
            labelBinning.Location = new Point(218, 447);
            labelBinning.Name = "labelBinning";
            labelBinning.Size = new Size(21, 25);
            labelBinning.TabIndex = 43;
            labelBinning.Text = "?";
            // labelDynRange
            labelDynRange.AutoSize = true;
            labelDynRange.Font = new Font("Segoe UI", 14.25F);
            labelDynRange.Location = new Point(218, 410);
            labelDynRange.Name = "labelDynRange";
            labelDynRange.Size = new Size(21, 25);
            labelDynRange.TabIndex = 42;
            labelDynRange.Text = "?";
            // lblBinning
            lblBinning.AutoSize = true;
            lblBinning.Font = new Font("Segoe UI", 14.25F);
            lblBinning.Location = new Point(21, 447);
            lblBinning.Name = "lblBinning";
            lblBinning.Size = new Size(81, 25);
            lblBinning.TabIndex = 41;
            lblBinning.Text = "Binning:";
            // lblDynRange
            lblDynRange.AutoSize = true;
            lblDynRange.Font = new Font("Segoe UI", 14.25F);
            lblDynRange.Location = new Point(21, 410);
            lblDynRange.Name = "lblDynRange";
            lblDynRange.Size = new Size(147, 25);
            lblDynRange.TabIndex = 40;
            lblDynRange.Text = "Dynamic Range:";
            // labelSpeed
            labelSpeed.AutoSize = true;
            labelSpeed.Font = new Font("Segoe UI", 14.25F);
            labelSpeed.Location = new Point(21, 223);
            labelSpeed.Name = "labelSpeed";
            labelSpeed.Size = new Size(173, 25);
            labelSpeed.TabIndex = 44;
            labelSpeed.Text = "Asset Speed (RPM):";
            // spellChecker
            spellChecker.Culture = new System.Globalization.CultureInfo("en-US");
            spellChecker.SpellingFormType = DevExpress.XtraSpellChecker.SpellingFormType.Word;
            // RecordingInfoDlg
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            // Lets the 611 px client area scroll to rows and buttons placed below it, since
            // LayoutControls does not resize the form in touch mode.
            AutoScroll = true;
            BackColor = SystemColors.ControlLightLight;
            ClientSize = new Size(794, 611);
            Controls.Add(labelSpeed);
            Controls.Add(labelBinning);
            Controls.Add(labelDynRange);
            Controls.Add(lblBinning);
            Controls.Add(lblDynRange);
            Controls.Add(labelEllipsis);
            Controls.Add(listViewFilters);
            Controls.Add(labelFilters);
            Controls.Add(panelStabilize);
            Controls.Add(labelStabilized);
            Controls.Add(lblStabilized);
            Controls.Add(labelCollectedVersion);
            Controls.Add(lblCollectedVersion);
            Controls.Add(buttonCancel);
            Controls.Add(panelRename);
            Controls.Add(textDesc);
            Controls.Add(labelSerialNumber);
            Controls.Add(labelCameraModel);
            Controls.Add(labelBrightness);
            Controls.Add(labelGain);
            Controls.Add(labelFramerate);
            Controls.Add(labelImageSize);
            Controls.Add(labelNumImages);
            Controls.Add(labelDate);
            Controls.Add(labelFilename);
            Controls.Add(lblSerialNumber);
            Controls.Add(lblCameraModel);
            Controls.Add(lblBrightness);
            Controls.Add(labelGainLabel);
            Controls.Add(lblFramerate);
            Controls.Add(label7);
            Controls.Add(labelDistance);
            Controls.Add(labelFocalLength);
            Controls.Add(labelNumImagesTitle);
            Controls.Add(labelNotes);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(buttonOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "RecordingInfoDlg";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Recording Information";
            // Both layouts hook the same FormClosing and Load handlers, so field filling and
            // distance validation do not depend on the mode.
            FormClosing += RecordingInfoDlg_FormClosing;
            Load += RecordingInfoDlg_Load;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
