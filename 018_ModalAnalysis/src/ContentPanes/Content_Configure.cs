/*
 * Loads a modal project into the left-hand configuration controls and sends either the live camera
 * feed or a stored recording to the image control, where measurement locations are drawn. User
 * edits are written back to the project and, for live projects, to the cameras. LoadProject is the
 * entry point. Stored projects go straight to CompleteLoadProject, while live projects attach the
 * feed and continue through UpdateCamerasForProject, ContinueLoadProject and CompleteLoadProject,
 * which sets _projectLoaded only at its end. Control handlers and feed-thread callbacks share the
 * inherited _bDisableUpdates flag, which marks programmatic control writes so handlers do not
 * treat them as user edits, and Invoke moves cross-thread work onto the UI thread. ChangingContext
 * copies the controls back into the project, saves it and detaches the feed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using LorraRex;
using Hierarchy;
using MelvaLia;
using ModalAnalysis.CameraSupport;
using ModalAnalysis.DaqSupport;
using NAudio.Wave;

namespace ModalAnalysis.ContentPanes
{
    /// <summary>
    /// Fields such as _feedMgr, _project, _imageControl, _cameraProps, _currStPair, the image
    /// queues and _bDisableUpdates are inherited from Content_CameraBase and used throughout; every
    /// programmatic write to a control is wrapped in _bDisableUpdates = true/false so that the
    /// control's handler returns early.
    /// </summary>
    public class Content_Configure : Content_CameraBase
    {
        /// <summary>
        /// Starts true and is flipped by OnRectifyOlap on each call.
        /// </summary>
        private bool _rectifyStereoViews = true;
        /// <summary>
        /// Measurement-location editor that the constructor creates in place of the panelMLocEditor
        /// placeholder; it receives ROI definitions from the image control and reports back through
        /// RoiDefinedResult.
        /// </summary>
        MeasLocEditorPanel _measLocEditor;

        private PictureButton buttonCamConfig;
        private PictureButton buttonLeftCam;
        private PictureButton buttonStOlap;
        private PictureButton buttonRightCam;
        private ColorSlider sliderBrightness;
        private ColorSlider sliderGain;
        private FloatTextBox textBoxDuration;
        private FloatTextBox textBoxDistance;
        private FloatTextBox textBoxGain;
        private FloatTextBox textBoxBrightness;
        private Int32TextBox textBoxAverages;
        /// <summary>
        /// Lens list for the current lens type; InitLensSet rebuilds it, the UpdateLensSet
        /// overloads narrow or widen it, and comboFocalLength is always refilled from its LensList.
        /// </summary>
        private LensSet _lensSet;
        private Bitmap[] _ltmSpinImages;
        /// <summary>
        /// Set through AutoAcquireMode; when true at the end of CompleteLoadProject, a one-shot 500
        /// ms timer switches to the Acquire pane and clears it.
        /// </summary>
        private bool _autoAcquire;
        private bool _useWideFormat;
        private DateTime _loadProjectStart;
        /// <summary>
        /// Worker that LoadProject starts when camera setup fails while a firmware update is
        /// pending; it waits for the update and then resumes the load.
        /// </summary>
        private System.Threading.Thread _completeFirmwareDownloadThread;
        private System.Windows.Forms.Timer _autoAcquireTimer;
        /// <summary>
        /// This flag and the similar ones below record that the user typed into a box, so the Leave
        /// handler validates or applies only when something was typed; the method that consumes a
        /// flag clears it.
        /// </summary>
        private bool _textBoxDistanceChanged;
        /// <summary>
        /// Created on first need by CalculateStereoOffset and reused; hidden at the start of every
        /// offset calculation.
        /// </summary>
        private SimplePopup _noOverlapPopup;
        private bool _textBoxAveragesChanged;
        private bool _textBoxDurationChanged;
        private bool _textBoxBrightnessChanged;
        private bool _sliderBrightnessChanged;
        private bool _textBoxGainChanged;
        /// <summary>
        /// Per-camera flags, reset on each valid frame in NewCameraImage, that mark a buffer whose
        /// ownership passed to a queue or to the stereo pair. Once a flag is set, later consumers
        /// take pooled copies and the original is not released at the end of the frame.
        /// </summary>
        private bool[] _bufferQueued;
        /// <summary>
        /// Sized to MaxCameras like _bufferQueued and reset to the default DateTime on each valid
        /// frame.
        /// </summary>
        private DateTime[] _imageTime;
        /// <summary>
        /// Created on the first inconsistent frame and nulled by its FormClosed handler, so at most
        /// one instance exists at a time.
        /// </summary>
        private CameraDataInconsistentDlg _badDataPopup;
        /// <summary>
        /// Limits the bad-data dialog to one report per run of bad frames; the next valid frame
        /// clears the flag.
        /// </summary>
        private bool _badDataReported;
        /// <summary>
        /// Time of the last framerate-failure message box, used to keep these boxes at least 20
        /// seconds apart.
        /// </summary>
        private DateTime _lastFramerateFailPopup;
        /// <summary>
        /// View restored by AdjustStereoView when the distance check rejects the newly chosen view.
        /// </summary>
        private enStereoView _prevStereoView;
        /// <summary>
        /// Hierarchy browse dialog, created on first use with its event handlers attached once,
        /// then reused.
        /// </summary>
        private ModalHierarchyBrowseDialog _mhbd;

        /// <summary>
        /// Builds the designer controls first, then creates the custom controls (picture buttons,
        /// numeric boxes, sliders, the location editor and the image control). Each custom control
        /// takes the position and size of a designer placeholder panel, and the placeholder is then
        /// removed. The feed manager is put in the project-configuring state last.
        /// </summary>
        public Content_Configure(LorraRex.QUAVIREX_log logger, MainModalForm mainForm, QUAVIREX.Shared.Controls.AppSettingsShared appSettingsShared, QUAVIREX.Modal.Structs.AppSettingsModal appSettingsModal)
            : base(logger, mainForm, appSettingsShared, appSettingsModal)
        {
            // Must run first, because every placement below copies Location and Size from a
            // designer placeholder.
            InitializeComponent();

            DateTime buildTime = QUAVIREX.Shared.Controls.BuildInfo.GetBuildDate(Assembly.GetExecutingAssembly(), TimeZoneInfo.Local);
            string buildString = buildTime.ToShortDateString() + " " + buildTime.ToShortTimeString();
            this.Shown += new EventHandler(Content_Configure_Shown);

            // The lock guards the left, right and threshold images that NewCameraImage swaps. The
            // image provider must exist before the BuildButton calls below.
            _currImgLock = new object();
            _imageProvider = new ImageProvider();

            // set up View Left Camera
            buttonLeftCam = _imageProvider.BuildButton(272, 274, 273, enButtonSize.ICON24, false, true);

            // The three stereo view buttons each save the current view and then call
            // AdjustStereoView, which can restore that view if validation fails.
            buttonLeftCam.Click += new EventHandler(buttonLeftCam_Click);
            toolTip.SetToolTip(buttonLeftCam, QUAVIREX.Shared.Controls.Properties.Resources.ID_LeftCamera);
            panelLeftCam.Controls.Add(buttonLeftCam);

            // set up View Stereo Overlap
            buttonStOlap = _imageProvider.BuildButton(278, 280, 279, enButtonSize.ICON24, false, true);

            buttonStOlap.Click += new EventHandler(buttonStOlap_Click);
            toolTip.SetToolTip(buttonStOlap, QUAVIREX.Shared.Controls.Properties.Resources.ID_StereoOverlap);
            panelStOlap.Controls.Add(buttonStOlap);

            // set up View Right Camera
            buttonRightCam = _imageProvider.BuildButton(275, 277, 276, enButtonSize.ICON24, false, true);

            buttonRightCam.Click += new EventHandler(buttonRightCam_Click);
            toolTip.SetToolTip(buttonRightCam, QUAVIREX.Shared.Controls.Properties.Resources.ID_RightCamera);
            panelRightCam.Controls.Add(buttonRightCam);

            // set up Configure Cameras - don't do shadow because it doesn't get hit testing better than the icon
            buttonCamConfig = _imageProvider.BuildButton(86, 87, 87, enButtonSize.ICON24, false, false); // don't shadow

            // Clicking this button releases the cameras and repeats the connect dialog until
            // camera setup succeeds.
            buttonCamConfig.Click += new EventHandler(buttonCamConfig_Click);
            toolTip.SetToolTip(buttonCamConfig, QUAVIREX.Shared.Controls.Properties.Resources.ID_CamConfig);
            panelCamConfig.Controls.Add(buttonCamConfig);

            // Takes panelDistance's place; typing marks it as changed, and Return or leaving the
            // box runs ValidateDistance.
            textBoxDistance = new FloatTextBox();
            textBoxDistance.Location = panelDistance.Location;
            textBoxDistance.Margin = new Padding(4, 5, 4, 5);
            textBoxDistance.Name = "textBoxDistance";
            textBoxDistance.Size = panelDistance.Size;
            textBoxDistance.TabIndex = 2;
            textBoxDistance.Text = "55";
            textBoxDistance.TextAlign = HorizontalAlignment.Right;
            textBoxDistance.KeyPress += new KeyPressEventHandler(textBoxDistance_KeyPress);
            textBoxDistance.Leave += new EventHandler(textBoxDistance_Leave);
            panelInput.Controls.Add(textBoxDistance);

            // The placeholder only supplied position and size, so it is removed once the real box
            // is in place.
            panelInput.Controls.Remove(panelDistance);

            // setup detent options for panelConfig button
            comboFocalLength.DrawItem += new DrawItemEventHandler(LensInfo.DrawLensComboItem);
            // Each entry is drawn by LensInfo.DrawLensComboItem, and DropDownList prevents free
            // typing, so the items are only LensInfo objects or the edit-lens-set string.
            comboFocalLength.DrawMode = DrawMode.OwnerDrawFixed;
            comboFocalLength.DropDownStyle = ComboBoxStyle.DropDownList;

            // Averages box seeded with 3; ValidateAverages rejects values below 1.
            textBoxAverages = new Int32TextBox();
            textBoxAverages.Location = panelAverages.Location;
            textBoxAverages.Margin = new Padding(4, 5, 4, 5);
            textBoxAverages.Name = "textBoxAverages";
            textBoxAverages.Size = panelAverages.Size;
            textBoxAverages.TabIndex = 5;
            textBoxAverages.Value = 3;
            textBoxAverages.TextAlign = HorizontalAlignment.Right;
            textBoxAverages.Visible = true;
            textBoxAverages.KeyPress += new KeyPressEventHandler(textBoxAverages_KeyPress);
            textBoxAverages.Leave += new EventHandler(textBoxAverages_Leave);
            toolTip.SetToolTip(textBoxAverages, QUAVIREX.Shared.Controls.Properties.Resources.ID_DurCycles);

            panelInput2.Controls.Add(textBoxAverages);
            panelInput2.Controls.Remove(panelAverages);

            // textBoxDuration
            textBoxDuration = new FloatTextBox();
            // ValidateDuration accepts 0.05 s and above, capped by the camera's maximum duration
            // when a FeedMA feed is present.
            textBoxDuration.Location = panelDuration.Location;
            textBoxDuration.Margin = new Padding(4, 5, 4, 5);
            textBoxDuration.Name = "textBoxDuration";
            textBoxDuration.Size = panelDuration.Size;
            textBoxDuration.TabIndex = 5;
            textBoxDuration.Text = "3";
            textBoxDuration.TextAlign = HorizontalAlignment.Right;
            textBoxDuration.Visible = true;
            textBoxDuration.KeyPress += new KeyPressEventHandler(textBoxDuration_KeyPress);
            textBoxDuration.Leave += new EventHandler(textBoxDuration_Leave);
            toolTip.SetToolTip(textBoxDuration, QUAVIREX.Shared.Controls.Properties.Resources.ID_DurSec);

            panelInput2.Controls.Add(textBoxDuration);
            panelInput2.Controls.Remove(panelDuration);

            // sliderBrightness
            sliderBrightness = new ColorSlider(false);
            // The slider sits 3 px below the panel top and is 6 px shorter than the panel, leaving
            // 3 px above and below; the 23 px designer panel gives a 17 px slider.
            sliderBrightness.Location = new Point(0, 3);
            sliderBrightness.Size = new Size(panelBrightness.Width, panelBrightness.Height - (2 * 3));
            sliderBrightness.BarInnerColor = Color.LightGray;
            sliderBrightness.BarOuterColor = Color.DarkGray;
            sliderBrightness.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            sliderBrightness.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            sliderBrightness.TabIndex = 11;
            sliderBrightness.ThumbPenColor = Color.FromArgb(75, 75, 75);
            sliderBrightness.ThumbSize = 10;
            // While the thumb is held, sliderBrightness_ValueChanged only previews the value in
            // the text box; otherwise it applies the change to the camera.
            sliderBrightness.ValueChanged += new EventHandler(sliderBrightness_ValueChanged);

            panelBrightness.Controls.Add(sliderBrightness);

            // Brightness box with no decimals; this box and the slider hold a percentage, which
            // ApplyBrightnessChange converts for the camera.
            textBoxBrightness = new FloatTextBox();
            textBoxBrightness.Location = panelBrightnessValue.Location;
            textBoxBrightness.Margin = new Padding(4, 5, 4, 5);
            textBoxBrightness.Name = "textBoxBrightness";
            textBoxBrightness.Size = panelBrightnessValue.Size;
            textBoxBrightness.TabIndex = 12;
            textBoxBrightness.Text = "25";
            textBoxBrightness.TextAlign = HorizontalAlignment.Right;
            textBoxBrightness.DecimalPlaces = 0;
            textBoxBrightness.KeyPress += new KeyPressEventHandler(textBoxBrightness_KeyPress);
            textBoxBrightness.Leave += new EventHandler(textBoxBrightness_Leave);

            panelInput2.Controls.Add(textBoxBrightness);
            panelInput2.Controls.Remove(panelBrightnessValue);

            // gain
            sliderGain = new ColorSlider(false);
            sliderGain.Location = new Point(0, 3);
            sliderGain.Size = new Size(panelGain.Width, panelGain.Height - (2 * 3));
            sliderGain.BarInnerColor = Color.LightGray;
            sliderGain.BarOuterColor = Color.DarkGray;
            sliderGain.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            sliderGain.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            sliderGain.TabIndex = 13;
            sliderGain.ThumbPenColor = Color.FromArgb(75, 75, 75);
            sliderGain.ThumbSize = 10;
            // Unlike brightness, gain slider moves are sent to the camera at once by
            // sliderGain_ValueChanged.
            sliderGain.ValueChanged += new EventHandler(sliderGain_ValueChanged);

            panelGain.Controls.Add(sliderGain);

            // Shows the camera gain in dB, while the slider holds the gain as a percentage.
            textBoxGain = new FloatTextBox();
            textBoxGain.Location = panelGainValue.Location;
            textBoxGain.Margin = new Padding(4, 5, 4, 5);
            textBoxGain.Name = "textBoxGain";
            textBoxGain.Size = panelGainValue.Size;
            textBoxGain.TabIndex = 14;
            textBoxGain.Text = "0";
            textBoxGain.TextAlign = HorizontalAlignment.Right;
            textBoxGain.DecimalPlaces = 0;
            textBoxGain.KeyPress += new KeyPressEventHandler(textBoxGain_KeyPress);
            textBoxGain.Leave += new EventHandler(textBoxGain_Leave);

            panelInput2.Controls.Add(textBoxGain);
            panelInput2.Controls.Remove(panelGainValue);

            // measurement location editors
            _measLocEditor = new MeasLocEditorPanel(_logger, _imageProvider);
            // The editor spans panelMeasLocs' width at the placeholder's height. Its Resize
            // re-runs PositionControls, which derives the height of panelMeasLocs from the
            // editor's height.
            _measLocEditor.Location = new Point(0, panelMLocEditor.Location.Y);
            _measLocEditor.Size = new Size(panelMeasLocs.Width, panelMLocEditor.Height);
            panelMeasLocs.Controls.Add(_measLocEditor);
            panelMeasLocs.Controls.Remove(panelMLocEditor);
            _measLocEditor.Resize += new EventHandler(_measLocEditor_Resize);
            // After the editor finishes an ROI, displacement is recomputed and the denominator
            // list rebuilt.
            _measLocEditor.RoiDefinedResult += new MeasLocEditorPanel.RoiDefinedResultHandler(_measLocEditor_RoiDefinedResult);

            // push background color of 1 px "line" under "Input" pane to lower one above it
            this.labelSpacerInput.BackColor = this.panelInput.BackColor;

            // configuration panels and image controls
            _imageControl = new ImageControl(_logger, _measLocEditor.OnROIDefined, null, MainModalForm.AppId, false);
            // The image control gets the editor's OnROIDefined as its ROI callback and the editor
            // gets the control back, so drawn ROIs flow from the image control to the editor and
            // then to RoiDefinedResult.
            panelImage.Controls.Add(_imageControl);
            _measLocEditor.SetImageControl(_imageControl);

            _imageControl.ApplicationType = enApplication.Modal;
            _imageControl.RoiColors = MainModalForm.GetRoiColors();
            _imageControl.ShowRoiState = false;
            _imageControl.ShowRoiProperties = false;
            // ROI drawing starts disabled; CompleteLoadProject enables editing once a recording or
            // a camera is available.
            _imageControl.EnableROI(enROIMode.DRAW, false);
            _imageControl.AllowPlots = false;
            _imageControl.AllowSaturation(true);
            _imageControl.CenterImageControls = true;
            _imageControl.AllowMaxZoom = true;
            _imageControl.AllowThresholdMapping = true;
            _imageControl.AllowThresholdMappingEditing = true;
            _imageControl.AllowStereo = false;
            _imageControl.SubImageDisplay = Rectangle.Empty;
            // Threshold requests and changes go to the inherited handlers; the three annotation
            // delegates let stereo annotations query live state, request refreshes and get stereo
            // info.
            _imageControl.NeedThresholdImage += new ImageControl.GetThresholdImageHandler(ImageControl_NeedThresholdImage);
            _imageControl.ThresholdChanged += new ImageControl.ThresholdChangedHandler(ImageControl_ThresholdChanged);
            _imageControl.AnnotationContainer.CurrentStereoSourceLiveHandler = new CurrentStereoSourceLiveDelegate(OnStereoSourceLiveRequest);
            _imageControl.AnnotationContainer.RefreshStereoImageHandler = new RefreshStereoImageDelegate(OnRefreshStereoImage);
            _imageControl.AnnotationContainer.CurrentStereoInfoRequestHandler = new CurrentStereoInfoRequestDelegate(OnCurrentStereoInfoRequest);
            _imageControl.AnnotationContainer.AllowRoiUnhide = false;
            _imageControl.SharedSettings = _appSettingsShared;
            _imageControl.AllowROIMode = true;
            _imageControl.AllowShaftROIs = false;
            _imageControl.AllowTransientROIs = false;

            // The lens list is built before any project is loaded, so CameraLensType yields
            // LTUnknown here.
            InitLensSet();

            // Both arrays are indexed by camera number in NewCameraImage, so they are sized to the
            // feed's maximum camera count.
            _bufferQueued = new bool[PointGreyModalFeed.MaxCameras];
            _imageTime = new DateTime[PointGreyModalFeed.MaxCameras];

            _ltmSpinImages = UpdatingSpinner.Spinner24Bitmaps;
            _feedMgr.AcquisitionState = enAcquisitionState.ACQ_STATE_PROJCONFIGURING;
        }

        public override string SourceName
        {
            get
            {
                // Fixed identifiers for this pane, returned through the inherited abstract
                // properties.
                return "Content_Configure";
            }
        }

        public override string SourceAbbrev
        {
            get
            {
                return "mdlCCfg";
            }
        }

        /// <summary>
        /// Locations may have been added or changed, so displacement processing runs again and the
        /// denominator combo is rebuilt from the new measurement list.
        /// </summary>
        private void _measLocEditor_RoiDefinedResult(object sender, enResult result)
        {
            ModalDisplacement.ProcessChangedMeasurementLocations(_project);
            SetupComboOperationalDenominator();
        }

        private void _measLocEditor_Resize(object sender, EventArgs e)
        {
            PositionControls();
        }

        /// <summary>
        /// Runs the image panel's resize layout once the pane is shown, when the panel has its real
        /// size.
        /// </summary>
        void Content_Configure_Shown(object sender, EventArgs e)
        {
            panelImage_Resize(this, null);
        }

        /// <summary>
        /// Reads camera 0's current properties into the exposure controls and copies any differing
        /// value into the project; returns without changes when the feed gives no properties.
        /// </summary>
        public override void UpdateExposureControls()
        {
            // get the camera properties
            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_cameraProps == null)
            {
                return;
            }

            // update the gain controls
            _bDisableUpdates = true;

            // Digital gain takes precedence, and the analog-gain combo is read only when digital
            // gain is unsupported. The box shows dB with no decimals, e.g. 6.4 becomes "6".
            if (_cameraProps.GainSupported)
            {
                textBoxGain.Text = _cameraProps.Gain.ToString("0");
                sliderGain.Value = (int)_cameraProps.GainPercentage;
                if (_project != null)
                {
                    if (_project.ModalTemplate.AcquisitionProperties.GainPercent != _cameraProps.GainPercentage)
                    {
                        _project.ModalTemplate.AcquisitionProperties.GainPercent = (double)_cameraProps.GainPercentage;
                    }
                }
            }
            else if (_cameraProps.AnalogGainSupported)
            {
                // The combo index equals the AnalogGain value, following the None, Low, High item
                // order.
                comboAlgGain.SelectedIndex = (int)_cameraProps.AnalogGain;
                if (_project != null)
                {
                    if ((int)_project.ModalTemplate.AcquisitionProperties.AnalogGain != comboAlgGain.SelectedIndex)
                    {
                        _project.ModalTemplate.AcquisitionProperties.AnalogGain = (AnalogGain)comboAlgGain.SelectedIndex;
                    }
                }
            }

            // the controls deal with a percentage
            float brightPercent = 0;
            // With UseEfsShutter the percentage is converted from the raw shutter value; otherwise
            // the camera reports the percentage directly.
            if (_feedMgr.Feed.UseEfsShutter)
                brightPercent = EfsShutterToPercent(_cameraProps.Shutter);
            else
                brightPercent = _cameraProps.ShutterPercentage;

            textBoxBrightness.Value = brightPercent;
            sliderBrightness.Value = (int)brightPercent;
            if (_project != null)
            {
                if (_project.ModalTemplate.AcquisitionProperties.BrightnessPercent != brightPercent)
                {
                    _project.ModalTemplate.AcquisitionProperties.BrightnessPercent = (double)brightPercent;
                }
            }

            // Suppression ends before ResetCurrStPair, so later user edits are handled normally.
            _bDisableUpdates = false;

            ResetCurrStPair();
        }

        /// <summary>
        /// Lays out the left column from top to bottom with a running vertical position. Panels
        /// with their own children restart the position at 0, because those children are placed
        /// relative to the panel. Visibility depends on input mode, acquisition type and camera
        /// type, and inputs are locked once the project has stored data. Returns at once when no
        /// project is loaded.
        /// </summary>
        public void PositionControls()
        {
            if (_project == null)
            {
                return;
            }
            // Rows inside panelInput2 advance by controlHeight - 1, which is 27 px, so
            // neighbouring rows overlap by one pixel; labels sit 4 px below their editors.
            int padHeight = 5;
            int ctrlTopOffset = 4;

            int controlHeight = 28;
            int assocLabelTopOffset = ctrlTopOffset;

            int verticalPos = panelInput.Location.Y + panelInput.Height;
            bool isStereo = _project.ModalTemplate.AcquisitionType == AcquisitionType.STEREO;
            bool operationalInput = _project.ModalTemplate.InputMode == InputMode.OPERATIONAL;

            // panelInputSensor appears directly under panelInput only for non-operational input
            // modes.
            panelInputSensor.Visible = !operationalInput;
            if (!operationalInput)
            {
                panelInputSensor.Location = new Point(panelInput.Location.X, verticalPos);
                verticalPos += panelInputSensor.Height;
            }

            // In operational mode the window panel appears only when derived measurements are
            // generated automatically, and then shows only the denominator controls; in other
            // modes it shows the window-type controls.
            bool drawAutoWindow = operationalInput && MainModalForm.GetAppSettingsModal().AutoGenerateDerivedMeasurements;
            panelInputWindow.Visible = !operationalInput | drawAutoWindow;
            if (panelInputWindow.Visible)
            {
                panelInputWindow.Location = new Point(0, verticalPos);
                labelInputWindowType.Visible = !operationalInput;
                buttonInputWindowInfo.Visible = !operationalInput;
                comboInputWindowType.Visible = !operationalInput;
                labelOperationalDenominator.Visible = drawAutoWindow;
                comboOperationalDenominator.Visible = drawAutoWindow;
                verticalPos += panelInputWindow.Height;
            }

            // panelInput2 follows the last visible panel, and its children are then placed from 0.
            // For a single-camera project: Averages 0, Fmax 27, Framerate 54, Frame size 81,
            // Duration 108, Brightness 135, Gain 162, Rotation 189, the header at 221 after the 5
            // px pad, and the checkbox at 249.
            panelInput2.Location = new System.Drawing.Point(0, verticalPos);
            verticalPos = 0;

            // 1 - Number of Averages
            labelAverages.Location = new Point(labelAverages.Location.X, verticalPos + assocLabelTopOffset);
            textBoxAverages.Location = new Point(textBoxAverages.Location.X, verticalPos);
            verticalPos += controlHeight - 1;

            // 2 - Fmax
            labelFmax.Location = new Point(labelFmax.Location.X, verticalPos + assocLabelTopOffset);
            comboFmax.Location = new Point(comboFmax.Location.X, verticalPos);
            verticalPos += controlHeight - 1;

            // 3 - Framerate
            labelFramerate.Location = new Point(labelFramerate.Location.X, verticalPos + assocLabelTopOffset);
            labelFramerateValue.Location = new Point(labelFramerateValue.Location.X, verticalPos + assocLabelTopOffset);
            verticalPos += controlHeight - 1;

            // 4 - Frame size
            labelFrameSize.Location = new Point(labelFrameSize.Location.X, verticalPos + assocLabelTopOffset);
            labelFrameSizeValue.Location = new Point(labelFrameSizeValue.Location.X, verticalPos + assocLabelTopOffset);
            checkBoxWideFormat.Location = new Point(checkBoxWideFormat.Location.X, verticalPos + assocLabelTopOffset);
            verticalPos += controlHeight - 1;
            // The wide-format box is offered only for CameraType.Analog; for any other camera
            // type, the project's WideImageFormat is forced off.
            checkBoxWideFormat.Visible = false;
            if (_project != null)
            {
                if (_project.CameraType == CameraType.Analog)
                {
                    checkBoxWideFormat.Visible = true;
                    if (checkBoxWideFormat.Checked != _project.WideImageFormat)
                    {
                        // The flag is saved and restored rather than cleared, because callers such
                        // as LoadProject run this method while they already hold suppression.
                        bool prior = _bDisableUpdates;
                        if (!prior)
                        {
                            _bDisableUpdates = true;
                        }

                        checkBoxWideFormat.Checked = _project.WideImageFormat;

                        if (!prior)
                        {
                            _bDisableUpdates = false;
                        }
                    }
                }
                else if (_project.ModalTemplate != null && _project.ModalTemplate.AcquisitionProperties != null)
                {
                    _project.ModalTemplate.AcquisitionProperties.WideImageFormat = false;
                }
            }

            // 5 - Duration
            labelDuration.Location = new Point(labelDuration.Location.X, verticalPos + assocLabelTopOffset);
            textBoxDuration.Location = new Point(textBoxDuration.Location.X, verticalPos);
            verticalPos += controlHeight - 1;

            // 6 - Sensitivity
            labelBrightness.Location = new Point(labelBrightness.Location.X, verticalPos + assocLabelTopOffset);
            panelBrightness.Location = new Point(panelBrightness.Location.X, verticalPos);
            textBoxBrightness.Location = new Point(textBoxBrightness.Location.X, verticalPos);
            verticalPos += controlHeight - 1;

            // 7 - Gain
            labelGain.Location = new Point(labelGain.Location.X, verticalPos + assocLabelTopOffset);
            panelGain.Location = new Point(panelGain.Location.X, verticalPos);
            textBoxGain.Location = new Point(textBoxGain.Location.X, verticalPos);
            comboAlgGain.Location = panelGain.Location;
            // FeedF and FeedMA feeds, or projects of those camera types, use the three-level
            // analog gain combo placed over the slider; all others use the dB slider and box.
            if (_feedMgr.FeedF != null || _feedMgr.FeedMA != null || _project.CameraType == CameraType.Fastec || _project.CameraType == CameraType.IrisMA)
            {
                labelGain.Text = "Gain:";
                comboAlgGain.Visible = true;
                textBoxGain.Visible = false;
                panelGain.Visible = false;
            }
            else
            {
                labelGain.Text = "Gain (dB):";
                textBoxGain.Visible = true;
                panelGain.Visible = true;
                comboAlgGain.Visible = false;
            }
            verticalPos += controlHeight - 1;

            // 8 - Full Resolution Image Rotation
            labelImageRotation.Visible = !isStereo;
            comboBoxRotation.Visible = !isStereo;
            // Rotation applies only to single-camera projects. In stereo the row is hidden and
            // takes no space, so everything below moves up 27 px.
            if (!isStereo)
            {
                labelImageRotation.Location = new System.Drawing.Point(labelImageRotation.Location.X, verticalPos + assocLabelTopOffset);
                comboBoxRotation.Location = new System.Drawing.Point(comboBoxRotation.Location.X, verticalPos);
                verticalPos += controlHeight - 1;
            }

            // Response Configuration Pane
            verticalPos += padHeight;
            panelResponseConfiguration.Location = new System.Drawing.Point(panelResponseConfiguration.Location.X, verticalPos);
            verticalPos += controlHeight;

            checkBoxEnableRefAccel.Location = new System.Drawing.Point(checkBoxEnableRefAccel.Location.X, verticalPos);
            // The checkbox mirrors whether a reference location exists. When the value changes
            // outside suppression, the CheckedChanged handler finds nothing to add or remove and
            // only re-runs this layout.
            checkBoxEnableRefAccel.Checked = (_project.ReferenceMeasLocIndex >= 0);
            // panelInput2 ends at the checkbox bottom, e.g. 249 + 19 = 268 in the single-camera
            // example.
            panelInput2.Height = verticalPos + checkBoxEnableRefAccel.Height;

            verticalPos = panelInput2.Bottom;
            // The accelerometer panel is shown under panelInput2 only while a reference
            // accelerometer is enabled.
            panelAccelerometer.Visible = checkBoxEnableRefAccel.Checked;
            if (checkBoxEnableRefAccel.Checked)
            {
                panelAccelerometer.Location = new Point(0, verticalPos);
                verticalPos += panelAccelerometer.Height;
            }

            // 10 - Output Window Type
            panelResponseWindow.Location = new System.Drawing.Point(0, verticalPos);
            // The response window, hierarchy and measurement panels each lay out their own
            // children from 0 and are chained by Bottom.
            verticalPos = 0;

            labelResponseWindowType.Location = new System.Drawing.Point(labelResponseWindowType.Location.X, verticalPos + assocLabelTopOffset);
            comboResponseWindowType.Location = new System.Drawing.Point(comboResponseWindowType.Location.X, verticalPos);
            buttonResponseWindowInfo.Location = new System.Drawing.Point(buttonResponseWindowInfo.Location.X, verticalPos);
            verticalPos += controlHeight - 1;

            // One row tall, which is 27 px.
            panelResponseWindow.Height = verticalPos;

            //Hierarchy Pane
            panelHierarchy.Location = new System.Drawing.Point(0, panelResponseWindow.Bottom);
            verticalPos = 0;

            verticalPos += padHeight;
            panelHierarchyHeader.Location = new System.Drawing.Point(panelHierarchyHeader.Location.X, verticalPos);
            verticalPos += controlHeight;

            labelModalNode.Location = new System.Drawing.Point(labelModalNode.Location.X, verticalPos);
            labelModalNodeName.Location = new System.Drawing.Point(labelModalNodeName.Location.X, verticalPos);
            verticalPos += controlHeight;

            labelAsset.Location = new System.Drawing.Point(labelAsset.Location.X, verticalPos);
            labelAssetName.Location = new System.Drawing.Point(labelAssetName.Location.X, verticalPos);
            verticalPos += controlHeight;

            buttonHierarchy.Location = new System.Drawing.Point(buttonHierarchy.Location.X, verticalPos);
            verticalPos += panelHierarchy.Height;

            //Measurement locations
            panelMeasLocs.Location = new System.Drawing.Point(0, panelHierarchy.Bottom);
            verticalPos = 0;

            verticalPos += padHeight;
            panelMeasLocsHeader.Location = new System.Drawing.Point(panelMeasLocsHeader.Location.X, verticalPos);
            verticalPos += controlHeight;

            // The editor sits under the header and the panel grows with it, which is why the
            // editor's Resize handler calls back into this method.
            _measLocEditor.Location = new Point(0, verticalPos);
            verticalPos = verticalPos + _measLocEditor.Height;

            panelMeasLocs.Height = verticalPos;

            labelSpacerInput.Location = new Point(labelSpacerInput.Location.X, verticalPos + panelInput.Height);
            labelSpacerInput.Height = padHeight;

            // stuff that can't be edited later
            panelInput.Enabled = !_project.HasStoredData;
            // Once recorded data exist, the acquisition inputs are locked, but the sensor info
            // buttons stay enabled because their handlers show read-only dialogs for stored data.
            panelInput2.Enabled = !_project.HasStoredData;
            labelInputSensorID.Enabled = !_project.HasStoredData;
            textInputSensorID.Enabled = !_project.HasStoredData;
            buttonInputSensorInfo.Enabled = true;
            labelAccelerometerID.Enabled = !_project.HasStoredData;
            textAccelerometerID.Enabled = !_project.HasStoredData;
            buttonAccelerometerInfo.Enabled = true;

            // Forces a repaint of the moved controls before the camera-count check shows or hides
            // the image and warning labels.
            this.Update();

            // for any position change that could be triggered e.g. project load
            // ensure camera-controls show/preview matches components
            UpdateControlsForCameraCount();
        }

        /// <summary>
        /// Chooses the lens family. Without stored data it follows whichever feed is connected
        /// (FeedMA first, then FeedF, then FeedPG). With stored data it follows the project's
        /// recorded camera type, even if a different camera is connected now.
        /// </summary>
        private LensSetType CameraLensType
        {
            get
            {
                if (_project == null)
                    return LensSetType.LTUnknown;
                else if (!_project.HasStoredData)
                {   // can't trust project since it could have been loaded for stored data
                    if (_feedMgr != null && _feedMgr.FeedMA != null)
                        return LensSetType.LTIrisMA;
                    else if (_feedMgr != null && _feedMgr.FeedF != null)
                        return LensSetType.LTFastec;
                    else if (_feedMgr != null && _feedMgr.FeedPG != null)
                        return LensSetType.LTPointGrey;
                    else
                        return LensSetType.LTUnknown;
                }
                else
                {   // use the project's camera type
                    if (_project.CameraType == CameraType.IrisMA)
                        return LensSetType.LTIrisMA;
                    else if (_project.CameraType == CameraType.Fastec || _project.CameraType == CameraType.Fastec_3D)
                        return LensSetType.LTFastec;
                    else if (_project.CameraType == CameraType.Analog)
                        return LensSetType.LTPointGrey;
                    else
                        return LensSetType.LTUnknown;
                }
            }
        }

        /// <summary>
        /// Rebuilds the lens combo from scratch for the current lens type and always appends the
        /// edit-lens-set entry last; Items.Clear drops the selection, which the caller restores.
        /// </summary>
        private void InitLensSet()
        {
            _lensSet = new LensSet(CameraLensType, _appSettingsShared);

            comboFocalLength.Items.Clear();
            foreach (LensInfo li in _lensSet.LensList)
            {
                comboFocalLength.Items.Add(li);
            }
            comboFocalLength.Items.Add(QUAVIREX.Shared.Controls.Properties.Resources.EditLensSet);
        }

        // this method uses the requirements of ISM cameras against which we will check project settings
        public override void UpdateLensSet(List<float> allowedFocalLengths)
        {
            // The focal length is captured before the list is rebuilt so the same lens can be
            // reselected afterwards; GetFocalLength marshals its own read onto the UI thread.
            float focalLength;
            this.GetFocalLength(out focalLength);

            // Created lazily so that this method can run before InitLensSet.
            if (_lensSet == null)
                _lensSet = new LensSet(CameraLensType, _appSettingsShared); // _lensSet should have already been inited for all other cases

            // A null or empty list means no focal-length restriction.
            if (allowedFocalLengths != null && allowedFocalLengths.Count > 0)
                _lensSet.LimitFocalLengths(allowedFocalLengths);
            else
                _lensSet.AllowAllFocalLengths();

            // The combo is refilled on the UI thread. The edit entry is left out while the list is
            // limited, so only the allowed lenses are offered.
            this.Invoke(new Action(() =>
            {
                comboFocalLength.Items.Clear();
                foreach (LensInfo li in _lensSet.LensList)
                {
                    comboFocalLength.Items.Add(li);
                }
                if (!_lensSet.FocalLengthsLimited)
                    comboFocalLength.Items.Add(QUAVIREX.Shared.Controls.Properties.Resources.EditLensSet);
                // This selection is not wrapped in suppression, so
                // comboFocalLength_SelectedIndexChanged runs for it.
                comboFocalLength.SelectedItem = _lensSet.LensForFocalLength(focalLength);
            }));
        }

        /// <summary>
        /// Returns the selected lens's focal length, or the project's stored value when nothing is
        /// selected; returns false with 0 when no project is loaded. res is written inside the
        /// Invoke delegate, which finishes before Invoke returns.
        /// </summary>
        public override bool GetFocalLength(out float focalLength)
        {
            float res;

            if (_project != null)
            {
                res = 0;

                this.Invoke(new Action(() =>
                {
                    if (comboFocalLength.SelectedItem != null)
                    {
                        res = (float)((LensInfo)comboFocalLength.SelectedItem).FocalLength;
                    }
                    else
                    {
                        res = (float)_project.ModalTemplate.FocalLength;
                    }
                }));

                focalLength = res;
                return true;
            }
            focalLength = 0;
            return false;
        }

        /// <summary>
        /// Stereo lens limits apply only when the caller asks for stereo and the project is stereo;
        /// in every other case an empty array lifts the limits.
        /// </summary>
        public override void UpdateCameraSetupOptions(bool stereo)
        {
            if (stereo && _project.IsStereo)
            {
                this.UpdateLensSet(_feedMgr.AllowedStereoFocalLengths);
            }
            else
            {
                this.UpdateLensSet(new float[0]);
            }
        }

        /// <summary>
        /// Array overload, also called from UpdateCameraSetupOptions. It is skipped until the
        /// window handle exists, because Invoke needs one. It keeps the current selection's focal
        /// length, falling back to the project's, and reselects it under suppression.
        /// </summary>
        protected override void UpdateLensSet(float[] allowedFocalLengths)
        {
            if (IsHandleCreated)
            {
                this.Invoke(new Action(() =>
                {
                    float currentLength = (float)_project.ModalTemplate.FocalLength;
                    if (comboFocalLength.SelectedItem != null)
                    {
                        currentLength = ((LensInfo)comboFocalLength.SelectedItem).FocalLength;
                    }

                    if (_lensSet == null)
                        _lensSet = new LensSet(CameraLensType, _appSettingsShared); // _lensSet should have already been inited for all other cases

                    if (allowedFocalLengths != null && allowedFocalLengths.Length > 0)
                        _lensSet.LimitFocalLengths(allowedFocalLengths.ToList());
                    else
                        _lensSet.AllowAllFocalLengths();

                    comboFocalLength.Items.Clear();
                    foreach (LensInfo li in _lensSet.LensList)
                    {
                        comboFocalLength.Items.Add(li);
                    }
                    if (!_lensSet.FocalLengthsLimited)
                        comboFocalLength.Items.Add(QUAVIREX.Shared.Controls.Properties.Resources.EditLensSet);

                    _bDisableUpdates = true;
                    comboFocalLength.SelectedItem = _lensSet.LensForFocalLength(currentLength);
                    _bDisableUpdates = false;
                }));
            }
        }

        /// <summary>
        /// With a loaded project, idles the camera of a FeedF feed, drops feed event subscriptions,
        /// pulls ROI data from the image control, copies the controls into the project, clears the
        /// active annotation, recomputes displacement and saves. Detaching the feed and stopping
        /// image threads happen in every case, and the method always returns true.
        /// </summary>
        public override bool ChangingContext(bool appClosing = false)
        {
            if (_project != null && _projectLoaded)
            {
                ForceFastecCameraIdle();
                if (_feedMgr.Feed != null && _feedMgr.Feed is FastecModalFeed)
                {
                    UnsubscribeFastecEvents();
                }
                if (_feedMgr.Feed != null && _feedMgr.Feed is IrisMAModalFeed)
                {
                    UnsubscribeIrisMAEvents();
                }

                // ROI data is read back only when measurement locations exist.
                if (_project.MeasurementLocations.Count > 0)
                {
                    _imageControl.UpdateRoiData();
                }
                // Must precede Save so that the saved project holds the current control values.
                SynchToProjectProperties();

                if (_imageControl != null && _imageControl.AnnotationContainer != null)
                {
                    _imageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
                }

                ModalDisplacement.ProcessChangedMeasurementLocations(_project);

                _project.Save(this);
            }

            _feedMgr.DetachFromFeed();
            StopImageThreads();

            return true;
        }

        /// <summary>
        /// HAMMER input offers POWER_CONSTRAINT and USER_DEFINED; any other mode offers
        /// POWER_CONSTRAINT and FORCE. The items are enum values, so SelectedItem casts straight
        /// back.
        /// </summary>
        private void SetupComboInputWindowType()
        {
            comboInputWindowType.Items.Clear();
            if (_project.InputMode == InputMode.HAMMER)
            {
                comboInputWindowType.Items.AddRange(new object[] {
                    InputWindowType.POWER_CONSTRAINT,
                    InputWindowType.USER_DEFINED});
            }
            else
            {
                comboInputWindowType.Items.AddRange(new object[] {
                    InputWindowType.POWER_CONSTRAINT,
                    InputWindowType.FORCE});
            }
        }

        /// <summary>
        /// Lists measurements by name for operational input only; other modes leave the combo
        /// empty. With no denominator yet, a "Look Here!" prompt is placed first and selected; with
        /// no measurements, "Draw ROIs!" is the only item. The prompts select nothing in the
        /// handler unless a measurement has exactly that name.
        /// </summary>
        private void SetupComboOperationalDenominator()
        {
            comboOperationalDenominator.Items.Clear();

            if (_project?.InputMode == InputMode.OPERATIONAL)
            {
                var locs = _project?.GetMeasurements();
                if (locs.Count > 0)
                {
                    if (_project.ModalTemplate.OperationalDenominator == null)
                    {
                        comboOperationalDenominator.Items.Add("Look Here!");
                        comboOperationalDenominator.SelectedIndex = 0;
                    }
                    foreach (var loc in locs)
                    {
                        comboOperationalDenominator.Items.Add(loc.Name);
                    }
                    if (_project.ModalTemplate.OperationalDenominator != null)
                    {
                        comboOperationalDenominator.SelectedItem = _project.ModalTemplate.OperationalDenominator.Name;
                    }
                }
                else
                {
                    comboOperationalDenominator.Items.Add("Draw ROIs!");
                    comboOperationalDenominator.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// HAMMER input offers INPUT_TYPE_DERIVED and EXPONENTIAL; other modes offer
        /// INPUT_TYPE_DERIVED and USER_DEFINED.
        /// </summary>
        private void SetupComboResponseWindowType()
        {
            comboResponseWindowType.Items.Clear();
            if (_project.InputMode == InputMode.HAMMER)
            {
                comboResponseWindowType.Items.AddRange(new object[] {
                    OutputWindowType.INPUT_TYPE_DERIVED,
                    OutputWindowType.EXPONENTIAL});
            }
            else
            {
                comboResponseWindowType.Items.AddRange(new object[] {
                    OutputWindowType.INPUT_TYPE_DERIVED,
                    OutputWindowType.USER_DEFINED});
            }
        }

        /// <summary>
        /// Read by CompleteLoadProject; setting it before a load makes the pane move to acquisition
        /// automatically after the load.
        /// </summary>
        public bool AutoAcquireMode
        {
            get { return _autoAcquire; }
            set { _autoAcquire = value; }
        }

        /// <summary>
        /// Resets the pane and loads a project, stopping early if any recording is unreadable.
        /// Stored-data projects end synchronously in CompleteLoadProject. Live projects start image
        /// threads, attach the feed, may run camera setup, and continue in ContinueLoadProject
        /// through UpdateCamerasForProject.
        /// </summary>
        public override void LoadProject(ModalProjectStruct project)
        {
            // Cleared first so that ValidateDistance and SynchToProjectProperties do not write
            // into the project until CompleteLoadProject finishes.
            _projectLoaded = false;

            ResetShownEvent();

            if (_feedMgr.ActivePane != null)
                _feedMgr.DetachFromFeed();
            _imageControl.ClearROIs();

            // _project still refers to the previous project here, so the image is cleared only if
            // that project showed a recording.
            if (_project != null && _project.HasStoredData)
            {
                _imageControl.ClearImage();
            }

            // Any pending measurement-location changes belong to the previous project.
            MeasLocChangeManager.Instance.ClearChangeList();
            _project = project;

            // Every associated recording must be readable. The first failure aborts the load,
            // hides the split container and leaves _project null.
            bool readAccessOk = true;
            List<string> recordings = _project.GetAssociatedRecordings();
            foreach (string file in recordings)
            {
                if (!CheckRecordingAccess(file))
                {
                    readAccessOk = false;
                    break;
                }
            }

            if (!readAccessOk)
            {
                string ext = System.IO.Path.GetExtension(project.FileName);
                MessageBox.Show(String.Format("Unable to access one or more recordings associated with project {0}.", ext), "Unable to Open Project", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _project = null;
            }

            if (_project == null)
            {
                splitContainer1.Visible = false;
                this.Invalidate();
                this.Update();
                return;
            }

            // For completed acquisitions, the recording headers are checked: when the first
            // recording is not recognized by IsRecordingModal, each recording's header is
            // validated.
            if (_project.AcquisitionComplete)
            {
                string[] issues;

                // detect Gen1 projects
                bool askAboutGen1 = ImageAccess.ValidateRecording.IsRecordingModal(recordings[0], out issues);
                if (!askAboutGen1)
                {
                    // detect Gen2 projects that now look like Gen1
                    foreach (string file in recordings)
                    {
                        ImageAccess.ValidateRecording.ValidateRecordingHeader(file, true);
                    }
                }
            }

            splitContainer1.Visible = true;

            // default required parameters
            if (_project.ModalTemplate.AcquisitionProperties.Fmax_Value <= 0)
            {
                // A missing or non-positive Fmax defaults to the line-frequency setting: 60 with
                // the 60 Hz default, otherwise 50.
                var fmax = _appSettingsShared.DefaultLineFrequency == enDefaultLineFreq.DEFAULT_60HZ ? 60.0 : 50.0;
                _project.ModalTemplate.AcquisitionProperties.Fmax_Value = fmax;
            }

            // Every control write from here to the PositionControls call is programmatic, so
            // handlers that check the flag return at once.
            _bDisableUpdates = true;

            // update the UI controls with the project values
            textBoxDistance.Value = (float)_project.ModalTemplate.DefaultDistance;

            // DistanceUnit starts at 1 for the first combo item, hence the -1 here and the +1 when
            // the unit is written back.
            comboDistanceUnits.SelectedIndex = (int)_project.ModalTemplate.DistanceUnit - 1;

            InitLensSet();

            labelInputModeValue.Text = _project.ModalTemplate.InputMode.ToString();
            // A negative index means there is no stimulus location, and the text box keeps its
            // previous text.
            if (_project.StimulusMeasLocIndex >= 0)
            {
                textInputSensorID.Text = _project.MeasurementLocations[_project.StimulusMeasLocIndex].Name;
            }

            // input window type depends on the project's input mode
            SetupComboInputWindowType();
            // The combo items are enum values, so the stored window type selects its matching item
            // directly.
            comboInputWindowType.SelectedItem = _project.ModalTemplate.WindowProperties.InputWindowType;
            SetupComboOperationalDenominator();

            // Samples and Fmax
            textBoxAverages.Value = (Int32)_project.ModalTemplate.DataAcquisitionConfiguration.NumberOfAverages;
            // The Fmax selection is cleared here and restored in CompleteLoadProject after
            // UpdateFMaxOptions has rebuilt the items.
            comboFmax.SelectedIndex = -1;

            // duration
            textBoxDuration.Value = (float)_project.ModalTemplate.DataAcquisitionConfiguration.SampleDuration;

            // camera settings
            textBoxBrightness.Value = (float)_project.ModalTemplate.AcquisitionProperties.BrightnessPercent;
            // The slider holds whole percentages, so a box value of 37.6 puts the slider at 37.
            sliderBrightness.Value = (int)textBoxBrightness.Value;

            textBoxGain.Value = (float)_project.ModalTemplate.AcquisitionProperties.GainPercent;
            sliderGain.Value = (int)textBoxGain.Value;

            comboAlgGain.SelectedIndex = (int)_project.ModalTemplate.AcquisitionProperties.AnalogGain;

            // Converted to the common orientation enum, whose integer value is the rotation combo
            // index (None, 90 CW, 180, 90 CCW).
            _frameOrientation = ToCommonFrameOrientation(_project.ModalTemplate.AcquisitionProperties.FrameOrientation);
            comboBoxRotation.SelectedIndex = (int)_frameOrientation;

            if (_project.ReferenceMeasLocIndex >= 0)
            {
                textAccelerometerID.Text = _project.MeasurementLocations[_project.ReferenceMeasLocIndex].Name;
            }

            // response window type depends on the project's input mode
            SetupComboResponseWindowType();
            comboResponseWindowType.SelectedItem = _project.ModalTemplate.WindowProperties.OutputWindowType;

            // A null list is replaced so that the name checks below can iterate over it.
            if (_project.ModalTemplate.MeasurementLocations == null)
                _project.ModalTemplate.MeasurementLocations = new List<MeasurementLocationStruct>();

            // check for excessively long names
            List<int> changedNames = new List<int>();
            // Names longer than MAX_MLOC_NAME_LEN are cut to that length, and their indices are
            // recorded.
            for (int i = 0; i < _project.ModalTemplate.MeasurementLocations.Count; i++)
            {
                MeasurementLocationStruct item = _project.ModalTemplate.MeasurementLocations[i];
                if (item.Name.Length > ModalProjectStruct.MAX_MLOC_NAME_LEN)
                {
                    string shortName = item.Name.Substring(0, ModalProjectStruct.MAX_MLOC_NAME_LEN);
                    item.Name = shortName;
                    changedNames.Add(i);
                }
            }

            if (changedNames.Count > 0)
            {
                // check for duplicate names that could have been created by shortening
                for (int i = 0; i < _project.ModalTemplate.MeasurementLocations.Count - 1; i++)
                {
                    // Truncation can make names collide, so later duplicates of a name are
                    // renumbered. The base drops the last two characters and appends "-1", "-2"
                    // and so on, e.g. two names cut to "ABCDEFGHIJKL" become "ABCDEFGHIJ-1" and
                    // "ABCDEFGHIJ-2", which keeps the length while the counter has one digit.
                    var iLoc = _project.ModalTemplate.MeasurementLocations[i];
                    List<int> dups = new List<int>();
                    for (int j = i + 1; j < _project.ModalTemplate.MeasurementLocations.Count; j++)
                    {
                        if (_project.ModalTemplate.MeasurementLocations[j].Name == iLoc.Name)
                            dups.Add(j);
                    }

                    if (dups.Count > 0)
                    {
                        string basename = iLoc.Name.Substring(0, (iLoc.Name.Length - 2));
                        int counter = 1;
                        iLoc.Name = basename + string.Format("-{0}", counter++);

                        for (int j = 0; j < dups.Count; j++)
                        {
                            _project.ModalTemplate.MeasurementLocations[dups[j]].Name = basename + string.Format("-{0}", counter++);
                            if (!changedNames.Contains(dups[j]))
                                changedNames.Add(dups[j]);
                        }
                    }
                }

                // Each recorded index is reported as a UI rename so that dependent data can follow
                // the new name; the user is then warned once.
                foreach (int idx in changedNames)
                {
                    NotifyMeasLocChanged(_project.ModalTemplate.MeasurementLocations[idx], enMeasLocChangeType.UI_RENAMED);
                }

                MessageBox.Show("Measurement locations are limited to 12 characters in length.  The names of some of the measurement locations in this project have been shortened.", "Measurement Location Names Adjusted", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Layout runs while updates are still suppressed, so its checkbox writes do not count
            // as edits.
            PositionControls();

            _bDisableUpdates = false;

            _measLocEditor.ImageOrientation = _project.ModalTemplate.AcquisitionProperties.FrameOrientation;

            // ROI arrays are allowed only for single-camera projects.
            _imageControl.AllowRoiArray = !_project.IsStereo;

            EnableThresholdingAndSaturation();

            // Stored data: the first recording is displayed, the camera buttons are hidden, and
            // the recording thresholds are used. A project that claims stored data but lists no
            // recordings throws.
            if (_project.HasStoredData)
            {
                _imageControl.Visible = true;
                labelFullImage.Visible = false;
                panelCamConfig.Visible = false;
                panelLeftCam.Visible = false;
                panelStOlap.Visible = false;
                panelRightCam.Visible = false;

                _measLocEditor.ImageSource = ImageSourceType.RECORDING;

                if (_project.IsStereo)
                {
                    _currStereoView = enStereoView.OverlayPair;
                }
                List<string> recordingFiles = _project.GetAssociatedRecordings();
                if (recordingFiles.Count <= 0)
                    throw new Exception("Content_Configure.LoadProject - project.HasStoredData = true but no associated recordings");
                DisplayRecordingImage(recordingFiles[0], true);

                // Thresholds come from the project only when something other than Default set
                // them; otherwise the _threshold fields keep their current values.
                if (_project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy != (int)LorraRex.ThresholdSetMode.Default)
                {
                    _thresholdLow = _project.ModalTemplate.AcquisitionProperties.RecThresholdLow;
                    _thresholdHigh = _project.ModalTemplate.AcquisitionProperties.RecThresholdHigh;
                    _thresholdSetBy = (LorraRex.ThresholdSetMode)_project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy;
                }
            }
            else
            {
                // The DAQ singleton is rebuilt for this project unless acquisition is already
                // complete.
                if (!(_project.AcquisitionComplete))
                {
                    DaqHardware.Instance.Dispose();
                    DaqHardware.Instance.Init(_project);
                }

                _imageControl.Visible = false;
                labelFullImage.Visible = true;
                panelCamConfig.Visible = true;
                panelLeftCam.Visible = _project.IsStereo;
                panelStOlap.Visible = _project.IsStereo;
                panelRightCam.Visible = _project.IsStereo;

                _measLocEditor.ImageSource = ImageSourceType.LIVE_FEED;

                if (_project.ModalTemplate.AcquisitionProperties.ThresholdSetBy != (int)LorraRex.ThresholdSetMode.Default)
                {
                    _thresholdLow = _project.ModalTemplate.AcquisitionProperties.ThresholdLow;
                    _thresholdHigh = _project.ModalTemplate.AcquisitionProperties.ThresholdHigh;
                    _thresholdSetBy = (LorraRex.ThresholdSetMode)_project.ModalTemplate.AcquisitionProperties.ThresholdSetBy;
                }

                StartImageThreads();

                _feedMgr.AttachToFeed(this, _imageControl, _project);

                // Camera discovery is skipped entirely when the main form runs with NoCamConnect
                // set.
                if (_mainForm.NoCamConnect == false)
                {
                    // With no active feed or no cameras, camera setup runs, and success
                    // re-attaches the feed. On failure with a firmware update pending, the load
                    // continues on a worker thread and this call returns; otherwise the cameras
                    // are released.
                    if (_feedMgr.Feed == null || _feedMgr.Feed.IsActive == false || _feedMgr.Feed.CamerasFound == 0)
                    {
                        bool bFoundCameras = HandleConfigureCameras(labelCenterImage, false);
                        if (bFoundCameras == true)
                        {
                            _feedMgr.AttachToFeed(this, _imageControl, _project);
                        }
                        else
                        {
                            if (_mainForm.FirmwareUpdateRequired)
                            {
                                // farm this out to a new thread to manage while releasing camera status
                                _completeFirmwareDownloadThread = new System.Threading.Thread(CompleteFirmwareDownload);
                                _completeFirmwareDownloadThread.Start();
                                return;
                            }
                            else
                            {
                                _feedMgr.ReleaseCameras(_imageControl, null);
                            }
                        }
                    }

                    // For an active FeedF feed, the adaptor settings and the executable's inbound
                    // firewall rules are checked; either failure shows an error and closes the
                    // main form, and events are subscribed only after both pass.
                    if (_feedMgr.Feed != null && _feedMgr.Feed is FastecModalFeed && _feedMgr.Feed.IsActive && _feedMgr.Feed.CamerasFound > 0)
                    {
                        string adaptorProblem;
                        if (!_feedMgr.FeedF.CheckAdaptorSettings(_feedMgr.FeedF.CameraModel, out adaptorProblem))
                        {
                            MessageBox.Show(this, adaptorProblem, "Camera Interface Setup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            _mainForm.Close();
                            return;
                        }
                        string ruleProblem;
                        if (!_fwHelper.CheckAppInboundRules(_exeName, _exePath, out ruleProblem))
                        {
                            MessageBox.Show(this, ruleProblem + ".  Camera communication will fail.", "Firewall Issue", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            _mainForm.Close();
                            return;
                        }
                        SubscribeFastecEvents();
                    }
                    if (_feedMgr.Feed != null && _feedMgr.Feed is IrisMAModalFeed && _feedMgr.Feed.IsActive && _feedMgr.Feed.CamerasFound > 0)
                    {
                        SubscribeIrisMAEvents();
                    }
                }

                // UpdateCamerasForProject is given ContinueLoadProject as its continuation;
                // nothing after this line runs for live projects.
                UpdateCamerasForProject(ContinueLoadProject, false);
                return;
            }

            // Only stored-data projects reach this line.
            CompleteLoadProject();
        }

        private void NotifyMeasLocChanged(MeasurementLocationStruct mLoc, enMeasLocChangeType change)
        {
            MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(mLoc, change));
        }

        /// <summary>
        /// Worker body: polls FirmwareUpdateRequired every 100 ms for at most 600 polls. It then
        /// subscribes FeedMA events if an active feed with cameras exists and resumes the load like
        /// the synchronous path, even if the flag is still set.
        /// </summary>
        private void CompleteFirmwareDownload()
        {
            for (int i = 0; _mainForm.FirmwareUpdateRequired && i < 60000; i += 100)
            {  // waiting at most a minute
                System.Threading.Thread.Sleep(100);
            }
            if (_feedMgr.Feed != null && _feedMgr.Feed is IrisMAModalFeed && _feedMgr.Feed.IsActive && _feedMgr.Feed.CamerasFound > 0)
            {
                SubscribeIrisMAEvents();
            }

            UpdateCamerasForProject(ContinueLoadProject, false);
        }

        /// <summary>
        /// Finishes the live path on the UI thread. It refreshes the camera-count controls,
        /// recomputes calibration for stereo projects that are not yet calibrated, warns if
        /// calibration is still invalid, refreshes camera 0 properties, and selects the overlap
        /// view when its button is visible.
        /// </summary>
        private void ContinueLoadProject()
        {
            this.Invoke(new Action(() =>
            {
                UpdateControlsForCameraCount();
                if (_project.IsStereo && !_feedMgr.StereoCalibrated)
                {
                    if (labelCenterImage.Visible)
                        labelCenterImage.Visible = false;

                    // some information in parent project's camera settings is of assumed validity between sessions
                    // without this fixup, we don't get the default distance to calibrated stereo pairs until the 
                    // user adjusts it to some different value, whereupon the correct values appear again
                    _feedMgr.UpdateStereoCalibration();
                    this.UpdateStereoSettings();

                    if (!_feedMgr.StereoCalibrated)
                    {
                        labelCenterImage.Text = "Calibration of 3D Cameras Not Valid";
                        labelCenterImage.Visible = true;
                    }
                }

                if (_feedMgr.Feed != null)
                    _feedMgr.Feed.ImagePropertiesUpdate(0);

                if (panelStOlap.Visible)
                    buttonStOlap_Click(null, null);
            }));

            // Invoke returns only after the delegate has run, so CompleteLoadProject sees the
            // updated view.
            CompleteLoadProject();
        }

        /// <summary>
        /// Final load step on the UI thread, shared by both paths. It enables ROI editing, applies
        /// thresholds, selects the focal length, validates the distance, pushes brightness and gain
        /// to the camera, settles the acquisition type and Fmax, hands the locations to the editor
        /// and marks the project loaded.
        /// </summary>
        private void CompleteLoadProject()
        {
            this.Invoke(new Action(() =>
            {
                // ROI editing needs an image, either a recording or at least one camera; stereo
                // projects allow editing only in the overlay view.
                if (_project.HasStoredData ||
                    (_feedMgr.Feed != null && _feedMgr.Feed.CamerasFound > 0))
                {
                    if (_project.IsStereo && _currStereoView != enStereoView.OverlayPair)
                        _imageControl.EnableROI(enROIMode.DRAW, false);
                    else
                    {
                        _imageControl.EnableROI(enROIMode.EDIT, true);
                        _imageControl.RoiUndoPermitted = true;
                        _imageControl.ShowRoiProperties = true;
                    }
                }
                else
                {
                    _imageControl.EnableROI(enROIMode.DRAW, false);
                }

                _imageControl.SetThresholdLimits(_thresholdLow, _thresholdHigh, _thresholdSetBy);
                // Threshold mapping is active only when the limits differ from the full
                // THRESHOLD_MIN..THRESHOLD_MAX range.
                bool specifiedThreshold = (_thresholdLow != ThresholdMapping.THRESHOLD_MIN || _thresholdHigh != ThresholdMapping.THRESHOLD_MAX);
                _imageControl.ThresholdMappingActive(specifiedThreshold);

                // Picks the first LensInfo whose focal length exactly equals the project's. If
                // none matches, the first item is used, and with an empty combo the index stays
                // -1.
                int foundIdx = -1;
                InitLensSet();
                for (int idx = 0; idx < comboFocalLength.Items.Count; idx++)
                {
                    if (comboFocalLength.Items[idx] is LensInfo && ((LensInfo)comboFocalLength.Items[idx]).FocalLength == (float)_project.ModalTemplate.FocalLength)
                    {
                        foundIdx = idx;
                        break;
                    }
                }

                if (foundIdx < 0 && comboFocalLength.Items.Count > 0)
                {
                    foundIdx = 0;
                }

                comboFocalLength.SelectedIndex = foundIdx;

                // With prepReset true, the distance reaches the image control but is not written
                // to the project, and no no-overlap popup is shown.
                ValidateDistance(true);

                // apply project settings to the camera
                if (_feedMgr.Feed != null && _feedMgr.Feed.CamerasFound > 0 && !_project.HasStoredData)
                {
                    // Properties are read from camera 0, and the project's brightness is forced
                    // onto the camera; gain is applied only where the feed supports it.
                    _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
                    ApplyBrightnessChange(textBoxBrightness.Value);
                    if (_feedMgr.Feed.GainSupported == true)
                        ApplyGainChange(false);
                    if (_feedMgr.Feed.AnalogGainSupported)
                        ApplyAnalogGainChange(false);
                }

                // An UNKNOWN acquisition type is set from the camera count: 2 gives STEREO, 1
                // gives SINGLE, and any other count leaves it unchanged.
                if (_project.ModalTemplate.AcquisitionType == AcquisitionType.UNKNOWN)
                {
                    if (_feedMgr.Feed.CamerasFound == 2)
                        _project.ModalTemplate.AcquisitionType = AcquisitionType.STEREO;
                    else if (_feedMgr.Feed.CamerasFound == 1)
                        _project.ModalTemplate.AcquisitionType = AcquisitionType.SINGLE;
                }
                // If the index changes, comboAcquisitionType_SelectedIndexChanged runs its full
                // stereo refresh, because updates are not suppressed here.
                comboAcquisitionType.SelectedIndex = (int)_project.ModalTemplate.AcquisitionType - 1;
                UpdateStereoViewOptions();

                UpdateFMaxOptions();
                // Suppression is on only for stored-data projects. For live projects, a changed
                // selection runs comboFmax_SelectedIndexChanged's full path, which reconfigures
                // the cameras.
                _bDisableUpdates = _project.HasStoredData;
                SelectFMaxItem(_project.ModalTemplate.AcquisitionProperties.Fmax_Value);
                _bDisableUpdates = false;

                _measLocEditor.SetMeasurementLocations(_project, true, false);

                // _projectLoaded becomes true only here, after every control holds project values;
                // the following layout then treats the project as loaded.
                _projectLoaded = true;
                PositionControls();

                ResetCurrStPair();

                // One timer is created on first need and restarted on each auto-acquire load.
                if (_autoAcquire)
                {
                    if (_autoAcquireTimer == null)
                    {
                        _autoAcquireTimer = new System.Windows.Forms.Timer();
                        _autoAcquireTimer.Interval = 500;
                        _autoAcquireTimer.Tick += new EventHandler(_autoAcquireTimer_Tick);
                    }
                    _autoAcquireTimer.Start();
                }
            }));
        }

        /// <summary>
        /// Stops the timer before acting so that it fires once, clears the mode, then asks the main
        /// form for the Acquire pane.
        /// </summary>
        void _autoAcquireTimer_Tick(object sender, EventArgs e)
        {
            _autoAcquireTimer.Stop();
            _autoAcquire = false;
            ((MainModalForm)this.ParentForm).RequestContentPane(enPrimaryActionType.Acquire);
        }

        /// <summary>
        /// Hooks this pane to the FeedF feed's live-frame, streaming, property, reconfiguration and
        /// unplug events. The linked flag prevents double subscription, and a missing feed returns
        /// before the flag is checked.
        /// </summary>
        private void SubscribeFastecEvents()
        {
            if (_feedMgr.FeedF == null)
                return;

            FastecModalFeed curr = _feedMgr.FeedF;
            if (_feedF_EventsLinked)
                return;

            curr.LiveFrame += new LiveFrameHandler(feedF_MA_LiveFrame);
            curr.LiveStreamingStateChanged += new LiveStreamingStateHandler(feedF_MA_LiveStreamingStateChanged);
            curr.CameraPropertiesChanged += new CameraPropertiesChangedHandler(feedF_CameraPropertiesChanged);
            curr.CameraReconfiguring += new CameraEventHandler(feedF_CameraReconfiguring);
            curr.CameraUnplugged += new CameraEventHandler(feedF_CameraUnplugged);
            _feedF_EventsLinked = true;
        }

        /// <summary>
        /// Same pattern for FeedMA; disconnects reported by its Shim are routed to LostCamera.
        /// </summary>
        private void SubscribeIrisMAEvents()
        {
            if (_feedMgr.FeedMA == null)
                return;

            IrisMAModalFeed curr = _feedMgr.FeedMA;
            if (_feedMA_EventsLinked)
                return;

            curr.LiveFrame += new LiveFrameHandler(feedF_MA_LiveFrame);
            curr.LiveStreamingStateChanged += new LiveStreamingStateHandler(feedF_MA_LiveStreamingStateChanged);
            curr.Shim.CameraDisconnected += new CameraEventHandler(Shim_CameraDisconnected);
            _feedMA_EventsLinked = true;
        }

        /// <summary>
        /// Forwards a disconnect to LostCamera with the current acquisition state.
        /// </summary>
        void Shim_CameraDisconnected(object sender)
        {
            this.LostCamera(_feedMgr.AcquisitionState);
        }

        /// <summary>
        /// Acts only on the final notification, when changesComplete is true. If the analog-gain
        /// combo differs from the camera, it is updated under suppression, and the combo value is
        /// then stored in the project.
        /// </summary>
        void feedF_CameraPropertiesChanged(object sender, bool changesComplete)
        {
            if (_feedMgr.FeedF != null && changesComplete)  // want only *final* message after application of all project settings in ApplyAcquisitionSetup
            {
                this.Invoke(new Action(() =>
                {
                    if (comboAlgGain.SelectedIndex != (int)_feedMgr.FeedF.Properties.AnalogGain)
                    {
                        _bDisableUpdates = true;
                        comboAlgGain.SelectedIndex = (int)_cameraProps.AnalogGain;
                        _bDisableUpdates = false;
                    }
                    _project.ModalTemplate.AcquisitionProperties.AnalogGain = (AnalogGain)comboAlgGain.SelectedIndex;
                }));
            }
        }

        /// <summary>
        /// Removes the handlers added by the subscribe method above. Newly built delegates remove
        /// them because delegates to the same method and target compare equal.
        /// </summary>
        private void UnsubscribeFastecEvents()
        {
            if (_feedMgr.FeedF == null)
                return;

            FastecModalFeed curr = _feedMgr.FeedF;
            if (!_feedF_EventsLinked)
                return;

            curr.LiveFrame -= new LiveFrameHandler(feedF_MA_LiveFrame);
            curr.LiveStreamingStateChanged -= new LiveStreamingStateHandler(feedF_MA_LiveStreamingStateChanged);
            curr.CameraPropertiesChanged -= new CameraPropertiesChangedHandler(feedF_CameraPropertiesChanged);
            curr.CameraReconfiguring -= new CameraEventHandler(feedF_CameraReconfiguring);
            curr.CameraUnplugged -= new CameraEventHandler(feedF_CameraUnplugged);
            _feedF_EventsLinked = false;
        }

        private void UnsubscribeIrisMAEvents()
        {
            if (_feedMgr.FeedMA == null)
                return;

            IrisMAModalFeed curr = _feedMgr.FeedMA;
            if (!_feedMA_EventsLinked)
                return;

            curr.LiveFrame -= new LiveFrameHandler(feedF_MA_LiveFrame);
            curr.LiveStreamingStateChanged -= new LiveStreamingStateHandler(feedF_MA_LiveStreamingStateChanged);
            curr.Shim.CameraDisconnected -= new CameraEventHandler(Shim_CameraDisconnected);
            _feedMA_EventsLinked = false;
        }

        /// <summary>
        /// Called when a camera disappears, possibly from a feed thread. Cameras are released
        /// first; then, on the main form's thread, the image is hidden and the project saved. With
        /// a FeedF-type feed the application exits after a notice; otherwise the user can reconnect
        /// through the camera-config flow or exit.
        /// </summary>
        public override void LostCamera(enAcquisitionState state)
        {
            bool isFastec = _feedMgr.Feed is FastecModalFeed;
            _feedMgr.ReleaseCameras(_imageControl, null, false, false);
            _mainForm.Invoke(new Action(() =>
            {
                _imageControl.Visible = false;
                labelFullImage.Visible = true;
                if (_project != null)
                {
                    _project.Save(null);
                }
                if (isFastec)
                {
                    MessageBox.Show(_mainForm, "Communication with the camera was interrupted."
                                    + Environment.NewLine + "Recovery is not possible.",
                                    "Communication Error", MessageBoxButtons.OK);
                    System.Windows.Forms.Application.Exit();
                }
                else if (MessageBox.Show(_mainForm, "Communication with the camera was interrupted."
                                    + Environment.NewLine + "Do you wish to reconnect?",
                                    "Communication Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    buttonCamConfig_Click(null, null);
                }
                else
                {
                    System.Windows.Forms.Application.Exit();
                }
            }));
        }

        /// <summary>
        /// Treats an unplug like any other lost camera.
        /// </summary>
        void feedF_CameraUnplugged(object sender)
        {
            this.LostCamera(_feedMgr.AcquisitionState);
        }

        /// <summary>
        /// Return validates at once; any other key only marks the box as edited, unless updates are
        /// suppressed.
        /// </summary>
        private void textBoxDistance_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                ValidateDistance();
            }
            else
            {
                if (!_bDisableUpdates)
                {
                    _textBoxDistanceChanged = true;
                }
            }
        }

        /// <summary>
        /// Only an enabled box that was typed in is validated on leave, so tabbing through does not
        /// re-run validation.
        /// </summary>
        private void textBoxDistance_Leave(object sender, EventArgs e)
        {
            if (textBoxDistance.Enabled && _textBoxDistanceChanged)
            {
                ValidateDistance();
            }
        }

        /// <summary>
        /// Reads the distance and unit on the UI thread for callers on other threads. Here the
        /// combo index maps straight to enDistanceUnits, while the project's DistanceUnit uses
        /// index + 1.
        /// </summary>
        public override void GetCurrentDistance(out double distance, out enDistanceUnits distanceUnits)
        {
            double dist = 0;
            enDistanceUnits distUnits = enDistanceUnits.Feet;
            this.Invoke(new Action(() =>
            {
                dist = this.textBoxDistance.Value;
                distUnits = (enDistanceUnits)this.comboDistanceUnits.SelectedIndex;
            }));
            distance = dist;
            distanceUnits = distUnits;
        }

        /// <summary>
        /// Gets the horizontal stereo offset in pixels from the feed manager and flags no overlap
        /// when the current frame is narrower than 110% of its magnitude, e.g. offset 400 needs 440
        /// px, so a 640 px frame passes, while offset -600 needs 660 px and fails. Returns false
        /// when no offset is available; an earlier popup is hidden first.
        /// </summary>
        public bool CalculateStereoOffset(out float offset, out bool noOverlap, bool noPopup = false)
        {
            this.Invoke(new Action(() =>
            {
                if (_noOverlapPopup != null && _noOverlapPopup.Visible)
                    _noOverlapPopup.Hide();
            }));

            offset = -1;
            noOverlap = false;
            float deltaYPixels;
            if (!_feedMgr.CalculateStereoOffset(out offset, out deltaYPixels))
                return false;

            // _currWidth is 0 before any frame arrives, and that never counts as no overlap.
            Int32 absStOlapMin = Math.Abs((Int32)Math.Round(1.1f * offset));
            if (_currWidth > 0 && _currWidth < absStOlapMin)
            {
                noOverlap = true;
                if (!noPopup)
                {
                    // The popup is built once and reused, centered on a point taken from this
                    // control's location plus half its size, and shown unless noPopup is set.
                    this.Invoke(new Action(() =>
                    {
                        if (_noOverlapPopup == null)
                            _noOverlapPopup = new SimplePopup();
                        Point ctrlParentRelativeCenter = new Point(
                            this.Location.X + (this.Width / 2),
                            this.Location.Y + (this.Height / 2));

                        Point pos = this.PointToScreen(ctrlParentRelativeCenter);
                        Point popupLoc = new Point(
                            pos.X - (_noOverlapPopup.Width / 2),
                            pos.Y - (_noOverlapPopup.Height / 2));

                        _noOverlapPopup.Message = "3D Images Do Not Overlap";
                        _noOverlapPopup.Location = popupLoc;
                        _noOverlapPopup.Show(this);
                        _noOverlapPopup.Refresh();
                    }));
                }
            }

            return true;
        }

        // returns:
        //  true - entry is valid
        //  false - entry is invalid (user was notified)
        private bool ValidateDistance(bool prepReset = false)
        {
            // Programmatic changes are accepted without checks.
            if (_bDisableUpdates)
            { // not a user entered value
                return true;
            }

            // The color and edit flag are reset before the checks, so a passing value clears an
            // earlier pink mark.
            textBoxDistance.BackColor = labelDistance.BackColor;
            if (_textBoxDistanceChanged)
                _textBoxDistanceChanged = false;

            // Below 0.05 the user is warned and the project's stored distance is restored, e.g.
            // 0.04 is replaced by the saved value and false is returned.
            if (textBoxDistance.Value < 0.05f)
            {
                MessageBox.Show(this, "Default Distance cannot be less than 0.05.  Your previous value will be restored.", "Default Distance Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxDistance.Value = (float)_project.ModalTemplate.DefaultDistance;
                return false;
            }

            // With calibrated stereo, the same 110% overlap rule as CalculateStereoOffset applies;
            // failure marks the box pink without a message.
            if (_feedMgr.StereoCalibrated)
            {
                float deltaXPixels;
                bool noOverlap;
                this.CalculateStereoOffset(out deltaXPixels, out noOverlap, prepReset);

                Int32 minBasedOnStOlapMin = Math.Abs((Int32)Math.Round(1.1f * deltaXPixels));

                int roiW = _currWidth;
                if (roiW > 0 && roiW < minBasedOnStOlapMin)
                {
                    textBoxDistance.BackColor = Color.Pink;
                    return false;
                }
            }

            // An accepted distance always goes to the image control, but into the project only
            // when it is loaded and prepReset is off. The Fmax options, camera view and stereo
            // pair are then refreshed.
            _imageControl.SetDefaultDistance(textBoxDistance.Value, (enDistanceUnits)comboDistanceUnits.SelectedIndex);
            if (!prepReset && _projectLoaded)
            {
                _project.ModalTemplate.DefaultDistance = (double)textBoxDistance.Value;
                _project.ModalTemplate.DistanceUnit = (DistanceUnit)(comboDistanceUnits.SelectedIndex + 1);
            }
            UpdateFMaxOptions();
            CurrentCameraChanged();
            ResetCurrStPair();
            return true;
        }

        /// <summary>
        /// Rebuilds the Fmax list from the DAQ's requested and actual frame rates. A rate is
        /// offered when some available frame size reaches its actual rate, and its Fmax is half the
        /// requested rate, e.g. 200 fps gives 100 Hz. Each item is inserted at the front, so the
        /// combo order is the reverse of the rate list.
        /// </summary>
        private void UpdateFMaxOptions()
        {
            FmaxComboItem prevItem = null;
            if (comboFmax.Items.Count > 0 && comboFmax.SelectedItem != null)
                prevItem = comboFmax.SelectedItem as FmaxComboItem;

            comboFmax.Items.Clear();

            if (_project != null)
            {
                var hw = _project.DaqHwType;
                List<double> reqFrameRates = DaqHardware.Instance.GetSupportedRequestedFrameRates(hw);
                List<double> actualFrameRates = DaqHardware.Instance.GetSupportedActualFrameRates(hw);
                List<ModalFrameSize> availFrameSizes = ModalFrameSize.GetAvailableFrameSizes(_project, _feedMgr.MinimumStereoImageWidth, _feedMgr.IsSlowMA);
                // The requested and actual lists are treated as parallel, so nothing is offered
                // when their lengths differ.
                if (availFrameSizes != null && actualFrameRates != null && reqFrameRates != null && reqFrameRates.Count == actualFrameRates.Count)
                {
                    for (int i = 0; i < actualFrameRates.Count; i++)
                    {
                        bool validFound = false;
                        for (int j = 0; !validFound && j < availFrameSizes.Count; j++)
                        {
                            if (actualFrameRates[i] <= availFrameSizes[j].MaxFrameRate)
                                validFound = true;
                        }

                        if (validFound)
                        {
                            // The cast comes before the division, so integer halving applies, e.g.
                            // 125 fps gives 62.
                            comboFmax.Items.Insert(0, new FmaxComboItem((int)reqFrameRates[i] / 2));
                        }
                    }
                }
                // When no rate qualifies, the project's requested Fmax is the only item.
                if (comboFmax.Items.Count <= 0 && _project != null && _project.RequestedFmax > 0)
                {
                    comboFmax.Items.Insert(0, new FmaxComboItem((int)_project.RequestedFmax));
                }

                // The earlier selection is restored by value under suppression; if that value is
                // gone, SelectFMaxItem picks the last item.
                if (prevItem != null)
                {
                    _bDisableUpdates = true;
                    SelectFMaxItem(prevItem.Value);
                    _bDisableUpdates = false;
                }
            }
            // An empty list is flagged pink.
            comboFmax.BackColor = comboFmax.Items.Count > 0 ? labelFmax.BackColor : Color.Pink;
        }

        /// <summary>
        /// Selects the item whose integer Value exactly equals fm. Otherwise a non-positive fm
        /// clears the selection and a positive one selects the last item, e.g. 75 among {200, 100,
        /// 50} selects 50; with no items the index becomes -1.
        /// </summary>
        private void SelectFMaxItem(double fm)
        {
            // O(n)
            for (int i = 0; i < comboFmax.Items.Count; i++)
            {
                FmaxComboItem item = comboFmax.Items[i] as FmaxComboItem;
                if (item.Value == fm)
                {
                    comboFmax.SelectedItem = item;
                    return;
                }
            }
            if (fm <= 0)
                comboFmax.SelectedIndex = -1;
            else
                comboFmax.SelectedIndex = comboFmax.Items.Count - 1;
        }

        /// <summary>
        /// The selected Fmax, or -1 when none is selected. SynchToProjectProperties stores this
        /// value directly, and LoadProject later replaces a non-positive Fmax with the
        /// line-frequency default.
        /// </summary>
        private double SelectedFMaxItem
        {
            get
            {
                if (comboFmax.SelectedItem == null)
                    return -1;

                FmaxComboItem item = comboFmax.SelectedItem as FmaxComboItem;
                return item.Value;
            }
        }

        private void textBoxAverages_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                ValidateAverages();
            }
            else
            {
                if (!_bDisableUpdates)
                {
                    _textBoxAveragesChanged = true;
                }
            }
        }

        private void textBoxAverages_Leave(object sender, EventArgs e)
        {
            if (textBoxAverages.Enabled && _textBoxAveragesChanged)
            {
                ValidateAverages();
            }
        }

        /// <summary>
        /// Fewer than one average marks the box pink and returns false, with no message;
        /// programmatic changes pass.
        /// </summary>
        private bool ValidateAverages()
        {
            if (_bDisableUpdates)
            { // not a user entered value
                return true;
            }

            textBoxAverages.BackColor = labelAverages.BackColor;
            if (_textBoxAveragesChanged)
                _textBoxAveragesChanged = false;

            if (textBoxAverages.Value < 1)
            {
                textBoxAverages.BackColor = Color.Pink;
                return false;
            }
            return true;
        }

        private void textBoxDuration_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                ValidateDuration();
            }
            else
            {
                if (!_bDisableUpdates)
                {
                    _textBoxDurationChanged = true;
                }
            }
        }

        private void textBoxDuration_Leave(object sender, EventArgs e)
        {
            if (textBoxDuration.Enabled && _textBoxDurationChanged)
            {
                ValidateDuration();
            }
        }

        // returns: true - entry is valid
        //          false - entry is invalid (user was notified)
        private bool ValidateDuration()
        {
            if (_bDisableUpdates)
            { // not a user entered value
                return true;
            }

            this.textBoxDuration.BackColor = this.labelDuration.BackColor;
            if (_textBoxDurationChanged)
                _textBoxDurationChanged = false;

            // Durations below 0.05 s are rejected, and with a FeedMA feed so are values above the
            // camera's MaximumDurationSec. A rejection only colors the box pink.
            if (textBoxDuration.Value < 0.05f)
            {
                textBoxDuration.BackColor = Color.Pink;
                return false;
            }
            else if (_feedMgr != null && _feedMgr.FeedMA != null)
            {
                IrisHSShim shim = _feedMgr.FeedMA.Shim;
                if (textBoxDuration.Value > shim.CameraInfo.MaximumDurationSec)
                {
                    textBoxDuration.BackColor = Color.Pink;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// While the thumb is held, only the text box follows. A value change made with the mouse
        /// up is applied to the camera immediately.
        /// </summary>
        private void sliderBrightness_ValueChanged(object sender, EventArgs e)
        {

            if (_bDisableUpdates)
            { // not a user entered value
                return;
            }

            _sliderBrightnessChanged = true;

            if (sliderBrightness.IsMouseDown)
            {
                // update the text box while the user is sliding
                textBoxBrightness.Value = (float)sliderBrightness.Value;
            }
            else
            {
                // apply the change and update the text box
                ApplyBrightnessChange();
            }
        }

        /// <summary>
        /// Applies a typed brightness when the box loses focus.
        /// </summary>
        private void textBoxBrightness_Leave(object sender, EventArgs e)
        {
            if (textBoxBrightness.Enabled && _textBoxBrightnessChanged)
            {
                ApplyBrightnessChange();
            }
        }

        /// <summary>
        /// Typing disables the image frame until the value is applied; ApplyBrightnessChange turns
        /// it back on.
        /// </summary>
        private void textBoxBrightness_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                ApplyBrightnessChange();
            }
            else
            {
                if (!_bDisableUpdates)
                {
                    _textBoxBrightnessChanged = true;
                    _imageControl.ImageFrameEnabled = false;
                }
            }
        }

        /// <summary>
        /// Takes the brightness from forceTo, then a typed value, then a slider change; with none
        /// pending it returns true without touching the camera. Values outside 0–100 are refused
        /// and the controls reset to the camera's current value. Otherwise the shutter is updated
        /// only when it differs, both controls are rewritten under suppression, and the project
        /// stores the percentage.
        /// </summary>
        private bool ApplyBrightnessChange(float? forceTo = null)
        {
            if (_cameraProps == null)
            {
                return false;
            }

            try
            {
                float brightPercent = 0;
                if (forceTo.HasValue)
                {
                    brightPercent = forceTo.Value;
                }
                else if (_textBoxBrightnessChanged)
                {
                    _imageControl.ImageFrameEnabled = true;
                    brightPercent = textBoxBrightness.Value;
                }
                else if (_sliderBrightnessChanged)
                {
                    brightPercent = sliderBrightness.Value;
                }
                else
                {
                    return true;
                }

                // Both pending flags are cleared even if the value is then refused.
                _textBoxBrightnessChanged = false;
                _sliderBrightnessChanged = false;

                if (brightPercent < 0 || brightPercent > 100)
                {
                    MessageBox.Show(this, QUAVIREX.Shared.Controls.Properties.Resources.ID_EfsShutterError);

                    // restore the camera's current value
                    if (_feedMgr.Feed.UseEfsShutter)
                        brightPercent = EfsShutterToPercent(_cameraProps.Shutter);
                    else
                        brightPercent = _cameraProps.ShutterPercentage;

                    _bDisableUpdates = true;
                    textBoxBrightness.Value = brightPercent;
                    sliderBrightness.Value = (int)brightPercent;
                    _bDisableUpdates = false;
                    return false;
                }

                // With UseEfsShutter the percentage becomes a shutter value and is compared with
                // the camera's; otherwise the percentage itself is compared and set, and the
                // resulting Shutter is sent.
                if (_feedMgr.Feed.UseEfsShutter)
                {
                    float shutter = EfsPercentToShutter(brightPercent);
                    if (shutter == _cameraProps.Shutter)
                    {
                        return true;
                    }
                    _cameraProps.Shutter = shutter;
                    _feedMgr.Feed.UpdateCameraShutter(_cameraProps.Shutter);
                }
                else
                {
                    if (brightPercent == _cameraProps.ShutterPercentage)
                    {
                        return true;
                    }
                    _cameraProps.ShutterPercentage = brightPercent;
                    _feedMgr.Feed.UpdateCameraShutter(_cameraProps.Shutter);
                }

                _bDisableUpdates = true;
                textBoxBrightness.Value = brightPercent;
                sliderBrightness.Value = (int)brightPercent;
                _bDisableUpdates = false;

                _project.ModalTemplate.AcquisitionProperties.BrightnessPercent = (double)brightPercent;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with this method's name and the original exception text.
                throw new Exception("Content_Configure.ApplyBrightnessChange - Exception:" + Environment.NewLine + ex.ToString());
            }

            // Threshold and stereo pair refreshes follow a real change; the early returns above
            // skip them.
            UpdateThresholdIfNeeded();
            ResetCurrStPair();
            return true;
        }

        /// <summary>
        /// Each unsuppressed slider move sets the gain percentage, shows the resulting dB with no
        /// decimals, and sends it to the camera at once.
        /// </summary>
        private void sliderGain_ValueChanged(object sender, EventArgs e)
        {
            if (_cameraProps == null)
            {
                return;
            }

            if (!_bDisableUpdates)
            {
                _cameraProps.GainPercentage = sliderGain.Value;
                textBoxGain.Text = _cameraProps.Gain.ToString("0");
                _feedMgr.Feed.UpdateCameraGain(_cameraProps.Gain);
                UpdateThresholdIfNeeded();
            }
        }

        private void textBoxGain_Leave(object sender, EventArgs e)
        {
            if (textBoxGain.Enabled && _textBoxGainChanged)
            {
                ApplyGainChange(false);
            }
        }

        /// <summary>
        /// Applies the typed dB value; an unchanged value returns true unless force is set. The
        /// allowed range runs from GainMin to GainMax truncated to an integer, e.g. GainMax 23.9
        /// allows up to 23 and the message reads 23.0. Exceptions are swallowed and return false
        /// after a threshold refresh.
        /// </summary>
        private bool ApplyGainChange(bool force = false)
        {
            if (_textBoxGainChanged)
            {
                _textBoxGainChanged = false;
                _imageControl.ImageFrameEnabled = true;
            }

            try
            {
                float gain = textBoxGain.Value;
                if (!force && gain == _cameraProps.Gain)
                {
                    return true;
                }

                if (gain < _cameraProps.GainMin || gain > (int)_cameraProps.GainMax)
                {
                    string minText = System.Convert.ToSingle(_cameraProps.GainMin).ToString("0.0");
                    string maxText = System.Convert.ToSingle((int)_cameraProps.GainMax).ToString("0.0");
                    MessageBox.Show(this, QUAVIREX.Shared.Controls.Properties.Resources.ID_GainError + minText + " and " + maxText + ".");
                    textBoxGain.Value = _cameraProps.Gain;
                    return false;
                }

                _cameraProps.Gain = gain;

                _bDisableUpdates = true;
                sliderGain.Value = (int)_cameraProps.GainPercentage;
                _bDisableUpdates = false;

                _feedMgr.Feed.UpdateCameraGain(_cameraProps.Gain);
            }
            catch (Exception)
            {
                UpdateThresholdIfNeeded();
                return false;
            }

            UpdateThresholdIfNeeded();
            ResetCurrStPair();
            return true;
        }

        private void textBoxGain_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                ApplyGainChange();
            }
            else
            {
                if (!_bDisableUpdates)
                {
                    _textBoxGainChanged = true;
                    _imageControl.ImageFrameEnabled = false;
                }
            }
        }

        private void comboAlgGain_SelectedIndexChanged(object sender, EventArgs e)
        {

            ApplyAnalogGainChange();
        }

        /// <summary>
        /// Sends the combo's analog gain level to whichever of FeedF and FeedMA exists, only
        /// outside suppression and only when the device's current level differs. Returns false when
        /// neither feed exists or a send throws.
        /// </summary>
        private bool ApplyAnalogGainChange(bool force = false)
        {
            if (_feedMgr.FeedF == null && _feedMgr.FeedMA == null)
            {
                return false;
            }

            try
            {
                if (!_bDisableUpdates)
                {
                    if (_feedMgr.FeedF != null && (int)_feedMgr.FeedF.Properties.AnalogGain != comboAlgGain.SelectedIndex)
                    {
                        _feedMgr.FeedF.UpdateCameraAnalogGain((enAnalogGain)comboAlgGain.SelectedIndex);
                    }
                    if (_feedMgr.FeedMA != null && (int)_feedMgr.FeedMA.Shim.CameraInfo.AnalogGain != comboAlgGain.SelectedIndex)
                    {
                        DoSetAnalogGainMA((enAnalogGain)comboAlgGain.SelectedIndex);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the current frame size label on the UI thread, or an empty label when no size was
        /// chosen.
        /// </summary>
        protected override void ModalFramerateUpdate()
        {
            this.Invoke(new Action(() =>
            {
                labelFrameSizeValue.Text = _currMfs != null ? _currMfs.Label : string.Empty;
            }));
        }

        /// <summary>
        /// Works in two modes. Under suppression it only refreshes the wide-format box, the
        /// framerate and frame-size labels and _currMfs. Otherwise an Fmax change may first delete
        /// complementary locations on confirmation, then updates the project, rebuilds the DAQ,
        /// picks the best frame size and reconfigures the cameras, finishing in CompleteFMaxChange.
        /// </summary>
        private void comboFmax_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bDisableUpdates)
            {
                if (checkBoxWideFormat.Checked != _project.WideImageFormat)
                    checkBoxWideFormat.Checked = _project.WideImageFormat;

                if (comboFmax.SelectedItem == null)
                {
                    labelFramerateValue.Text = string.Empty;
                    labelFrameSizeValue.Text = string.Empty;

                    List<ModalFrameSize> availableFrameSizes = ModalFrameSize.GetAvailableFrameSizes(_project, _feedMgr.MinimumStereoImageWidth, _feedMgr.IsSlowMA);
                    // With no Fmax selected, the first available frame size becomes the current
                    // one.
                    _currMfs = availableFrameSizes != null ? availableFrameSizes[0] : null;
                }
                else
                {
                    labelFramerateValue.Text = _project.RequestedFramerate.ToString();
                    _currMfs = ModalFrameSize.BestModalFrameSize(_logger, _project.RequestedFramerate, _project, _feedMgr.MinimumStereoImageWidth, _feedMgr.IsSlowMA);
                }
                ModalFramerateUpdate();
                return;
            }

            if (_project == null)
                return;

            if (checkBoxWideFormat.Checked != _project.WideImageFormat)
            {
                _bDisableUpdates = true;
                checkBoxWideFormat.Checked = _project.WideImageFormat;
                _bDisableUpdates = false;
            }

            // Complementary locations cannot survive an Fmax change. Yes removes them, reports
            // each as deleted and recomputes displacement; No restores the stored Fmax under
            // suppression and stops.
            if (comboFmax.SelectedItem != null && (comboFmax.SelectedItem as FmaxComboItem).Value != _project.ModalTemplate.AcquisitionProperties.Fmax_Value)
            {
                bool confirmLocDeletions = false;
                foreach (MeasurementLocationStruct loc in _project.MeasurementLocations)
                {
                    if (loc.ItemType == ItemType.COMPLEMENTARY)
                    {
                        confirmLocDeletions = true;
                        break;
                    }
                }

                // confirm deletion of complementary measlocs
                if (confirmLocDeletions == true)
                {
                    if (MessageBox.Show(this, "Measurement locations can not be preserved when FMax is changed.  Do you want to delete them?", "Measurement Locations Defined", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        List<MeasurementLocationStruct> measLocs = new List<MeasurementLocationStruct>();
                        foreach (MeasurementLocationStruct ml in _project.MeasurementLocations)
                        {
                            if (ml.ItemType == ItemType.COMPLEMENTARY)
                                MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(ml, enMeasLocChangeType.LOC_DELETED));
                            else
                                measLocs.Add(ml);
                        }
                        _project.ModalTemplate.MeasurementLocations.Clear();
                        _project.ModalTemplate.MeasurementLocations = measLocs;

                        // Any measuring locations that had intersections with a deleted COMPLEMENTARY ML, now need UPSTREAM DISPLACEMENT recalculated.
                        ModalDisplacement.ProcessChangedMeasurementLocations(_project);

                        _measLocEditor.SetMeasurementLocations(_project, true, false);

                        SetupComboOperationalDenominator();
                    }
                    else
                    {
                        _bDisableUpdates = true;
                        SelectFMaxItem(_project.ModalTemplate.AcquisitionProperties.Fmax_Value);
                        _bDisableUpdates = false;
                        return;
                    }
                }
            }

            if (comboFmax.SelectedItem == null)
            {
                labelFramerateValue.Text = string.Empty;
                labelFrameSizeValue.Text = string.Empty;

                List<ModalFrameSize> availableFrameSizes = ModalFrameSize.GetAvailableFrameSizes(_project, _feedMgr.MinimumStereoImageWidth, _feedMgr.IsSlowMA);
                _currMfs = availableFrameSizes[0];
            }
            else
            {
                // The framerate label and the frame size are derived from the project's requested
                // framerate after the new Fmax is stored.
                _project.ModalTemplate.AcquisitionProperties.Fmax_Value = (double)SelectedFMaxItem;
                if (!(_project.AcquisitionComplete))
                {
                    DaqHardware.Instance.Dispose();
                    DaqHardware.Instance.Init(_project);
                }

                labelFramerateValue.Text = _project.RequestedFramerate.ToString();
                _currMfs = ModalFrameSize.BestModalFrameSize(_logger, _project.RequestedFramerate, _project, _feedMgr.MinimumStereoImageWidth, _feedMgr.IsSlowMA);
                ModalFramerateUpdate();
                if (_currMfs != null && checkBoxWideFormat.Checked != _project.WideImageFormat)
                {
                    checkBoxWideFormat.Checked = _project.WideImageFormat;
                }

                // CompleteFMaxChange is passed to UpdateCamerasForProject as the continuation.
                UpdateCamerasForProject(CompleteFMaxChange, true);
                return;
            }

            CompleteFMaxChange();
        }

        /// <summary>
        /// On the UI thread, refreshes the camera view and stereo pair and reapplies camera 0
        /// properties. For a FeedMA feed it also puts the camera's maximum duration in the tooltip
        /// and marks the duration pink if the current value exceeds it.
        /// </summary>
        private void CompleteFMaxChange()
        {
            this.Invoke(new Action(() =>
            {
                CurrentCameraChanged();
                ResetCurrStPair();
                if (_feedMgr.Feed != null)
                {
                    SetImagePropertiesHandler(_feedMgr.Feed.GetCurrentCameraProperties(0), enAcquisitionType.MA_HIGHSPEED);
                }

                if (_feedMgr.FeedMA != null)
                {
                    float max = _feedMgr.FeedMA.Shim.CameraInfo.MaximumDurationSec;
                    toolTip.SetToolTip(textBoxDuration, QUAVIREX.Shared.Controls.Properties.Resources.ID_DurSec + string.Format(" Please enter a value between {0} and {1:f1}", 1, max));
                    if (textBoxDuration.Value > max)
                    {
                        this.textBoxDuration.BackColor = Color.Pink;
                    }
                }
            }));
        }

        /// <summary>
        /// After a configuration change on a FeedF feed, reloads its capture settings and camera 0
        /// properties and refreshes the view, stereo pair and image properties; other feeds do
        /// nothing here.
        /// </summary>
        protected override void PostConfigUpdateUI()
        {
            if (_feedMgr.FeedF != null)
            {
                ((FastecShim)_feedMgr.FeedF.Properties).CurrentCaptureSettings();
                _cameraProps = _feedMgr.FeedF.GetCurrentCameraProperties(0);
                CurrentCameraChanged();
                ResetCurrStPair();
                SetImagePropertiesHandler(_cameraProps, enAcquisitionType.MA_HIGHSPEED);
            }
        }

        /// <summary>
        /// Combo index + 1 is the AcquisitionType value, so the first item maps to 1. The feed
        /// manager's stereo flag and the layout follow the change even under suppression;
        /// recalibration, the camera refresh and the editor reload run only for user changes.
        /// </summary>
        private void comboAcquisitionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_project.ModalTemplate.AcquisitionType != (AcquisitionType)(comboAcquisitionType.SelectedIndex + 1))
            {
                _project.ModalTemplate.AcquisitionType = (AcquisitionType)(comboAcquisitionType.SelectedIndex + 1);
            }

            if (_feedMgr.StereoActive != _project.IsStereo)
            {
                _feedMgr.StereoActive = _project.IsStereo;
            }

            PositionControls();

            if (_bDisableUpdates)
                return;

            // some adjustment based on stereo choice is still needed
            // but frame orthogonality must be maintained for all modes
            if (labelCenterImage.Visible)
                labelCenterImage.Visible = false;

            _feedMgr.UpdateStereoCalibration();
            this.UpdateStereoSettings();
            if (_feedMgr.StereoActive && !_feedMgr.StereoCalibrated)
            {
                labelCenterImage.Text = "Calibration of 3D Cameras Not Valid";
                labelCenterImage.Visible = true;
            }
            CurrentCameraChanged();
            _measLocEditor.SetMeasurementLocations(_project, true, false);
            ResetCurrStPair();
        }

        /// <summary>
        /// Index of the first DAQ channel of type INPUT, or -1 when there is none or the project,
        /// device or channel list is missing.
        /// </summary>
        private int StimulusChannelIndex
        {
            get
            {
                if (_project != null && _project.DaqDevice != null && _project.DaqDevice.Channels != null)
                {
                    for (int i = 0; i < _project.DaqDevice.Channels.Count; i++)
                    {
                        if (_project.DaqDevice.Channels[i].ChannelType == ChannelType.INPUT)
                        {
                            return i;
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Same search for the first REFERENCE channel.
        /// </summary>
        private int ReferenceChannelIndex
        {
            get
            {
                if (_project != null && _project.DaqDevice != null && _project.DaqDevice.Channels != null)
                {
                    for (int i = 0; i < _project.DaqDevice.Channels.Count; i++)
                    {
                        if (_project.DaqDevice.Channels[i].ChannelType == ChannelType.REFERENCE)
                        {
                            return i;
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Acts only when the checkbox disagrees with the project. Checking sets the reference
        /// channel to REFERENCE and adds a MOTION_REFERENCE location with a new GUID id, named from
        /// the accelerometer box. Unchecking sets the channel to AVAILABLE and removes the
        /// reference location. Both record the change, and the check afterwards throws if the
        /// project still disagrees.
        /// </summary>
        private void checkBoxEnableRefAccel_CheckedChanged(object sender, EventArgs e)
        {
            if (_bDisableUpdates)
                return;

            if (_project.ReferenceMeasLocIndex >= 0 != checkBoxEnableRefAccel.Checked)
            {
                if (checkBoxEnableRefAccel.Checked)
                { // explicit "find" for the proper choice
                    _project.DaqDevice.Channels[_project.DataAcquisition.ReferenceChannelNumber].SetDefaults(
                        ChannelType.REFERENCE,
                        _project.UnitSystem);

                    MeasurementLocationStruct ml = new MeasurementLocationStruct(
                        string.Format("{0:D}", Guid.NewGuid()),
                        textAccelerometerID.Text,
                        ItemType.MOTION_REFERENCE,
                        _project.ModalTemplate.AcquisitionType);
                    _project.MeasurementLocations.Add(ml);

                    MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(ml, enMeasLocChangeType.LOC_ADDED));
                }
                else
                {
                    _project.DaqDevice.Channels[_project.DataAcquisition.ReferenceChannelNumber].SetDefaults(
                        ChannelType.AVAILABLE,
                        _project.UnitSystem);

                    MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(_project.MeasurementLocations[_project.ReferenceMeasLocIndex], enMeasLocChangeType.LOC_DELETED));
                    _project.MeasurementLocations.RemoveAt(_project.ReferenceMeasLocIndex);
                }

                // reserved for coding error
                if (checkBoxEnableRefAccel.Checked != (_project.ReferenceMeasLocIndex >= 0))
                    throw new Exception("Content_Configure.checkBoxEnableRefAccel_CheckedChanged - reference channel inconsistency!");
            }

            PositionControls();
        }

        /// <summary>
        /// The view buttons show only for live stereo projects, and the overlap button only when
        /// calibrated; live stereo resets to the overlay view. Properties are then read for the
        /// visible camera. Returns at once with no feed.
        /// </summary>
        private void UpdateStereoViewOptions()
        {
            if (_feedMgr.Feed == null)
                return;

            bool doStereo = _project.IsStereo && !_project.HasStoredData;

            panelLeftCam.Visible = doStereo;
            panelStOlap.Visible = doStereo && _feedMgr.StereoCalibrated;
            panelRightCam.Visible = doStereo;

            if (doStereo == true)
            {
                // overlap view is the default for stereo
                _currStereoView = enStereoView.OverlayPair;
            }

            // update the current camera view
            if (_project.HasStoredData == false)
                CurrentCameraChanged();

            // update the properties
            if (_feedMgr.Feed.CamerasFound > 0)
                _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(_visibleCameraIndex);
        }

        /// <summary>
        /// Frame callback with one pooled buffer per camera. Each buffer must go back to BufferPool
        /// unless handed on: the first consumer of a buffer (live queue, saturation queue or stereo
        /// pair) takes ownership and sets _bufferQueued, later consumers get pooled copies, and
        /// unowned buffers are released at the end.
        /// </summary>
        public override void NewCameraImage(ushort width, ushort height, LightweightImage[] lwi)
        {
            // Without a feed or a window handle, every buffer is returned at once.
            if (_feedMgr.Feed == null || !this.IsHandleCreated)
            {
                for (int i = 0; i < lwi.Length; i++)
                {
                    BufferPool.Instance.ReleaseBuffer(lwi[i]._bytes);
                }
                return;
            }

            // Buffers hold 12-bit packed pixels at 1.5 bytes each, so a 640×480 frame needs 460800
            // bytes; one null or wrongly sized buffer invalidates the whole frame.
            uint expectedBytes = (uint)(width * height * 3) / 2;
            bool valid = true;
            foreach (var buf in lwi)
            {
                if (buf == null || expectedBytes != buf._bytes.Length)
                {
                    valid = false;
                    break;
                }
            }

            if (!valid)
            {
                // The inconsistency dialog opens once per bad run and not while _updatingDlg
                // exists; the queues are flushed and the non-null buffers returned.
                if (_updatingDlg == null && !_badDataReported)
                {
                    this.Invoke(new Action(() =>
                    {
                        if (_badDataPopup == null)
                        {
                            _badDataPopup = new CameraDataInconsistentDlg();
                            _badDataPopup.Owner = ParentForm;
                            _badDataPopup.FormClosed += new FormClosedEventHandler(_badDataPopup_FormClosed);
                            _badDataPopup.Show();
                        }
                    }));
                    _badDataReported = true;
                }

                FlushQueues();

                for (int i = 0; i < lwi.Length; i++)
                {
                    if (lwi[i] != null)
                        BufferPool.Instance.ReleaseBuffer(lwi[i]._bytes);
                }
                return;
            }

            // A good frame clears the bad-data report and closes the dialog; exceptions from that
            // Invoke are ignored so frame handling continues.
            _badDataReported = false;
            try
            {
                this.Invoke(new Action(() =>
                {
                    if (_badDataPopup != null && !_badDataPopup.IsDisposed)
                    {
                        _badDataPopup.CloseWithOk();
                    }
                }));
            }
            catch (Exception) { }

            // Ownership flags restart for this frame.
            for (int i = 0; i < PointGreyModalFeed.MaxCameras; i++)
            {
                _bufferQueued[i] = false;
                _imageTime[i] = new DateTime();
            }

            if (_triggerResize)
            {
                this.Invoke(new Action(() =>
                {
                    panelImage_Resize(this, null);
                }));
                _triggerResize = false;
            }

            if (_feedMgr.Feed != null)
            {
                try
                {
                    // A negative visible-camera index is treated as camera 0.
                    if (_visibleCameraIndex < 0)
                        _visibleCameraIndex = 0;

                    int idx = 0;
                    // The live display is throttled to one frame per LIVE_UPDATE_INTERVAL ms.
                    TimeSpan diff = DateTime.Now - _imageUpdateTime;
                    if (idx == 0 && diff.TotalMilliseconds > LIVE_UPDATE_INTERVAL)
                    {
                        _currWidth = width;
                        _currHeight = height;

                        // stereo display *requires* "center frame" processing is on:  see camera support
                        if (_project.ModalTemplate.AcquisitionType == AcquisitionType.STEREO &&
                            _feedMgr.Feed.LeftCameraIndex >= 0 && lwi.Length > _feedMgr.Feed.LeftCameraIndex &&
                            _feedMgr.Feed.RightCameraIndex >= 0 && lwi.Length > _feedMgr.Feed.RightCameraIndex)
                        {
                            // For stereo with both camera indices inside the array, each buffer is
                            // converted from 12-bit to 8-bit grayscale into new images, and a
                            // third image receives a copy of the second converted buffer for
                            // thresholding.
                            Image<Gray, Byte> left = new Image<Gray, byte>((int)width, (int)height);
                            byte[] cb = new byte[width * height];
                            LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(width, height, lwi[_feedMgr.Feed.LeftCameraIndex]._bytes, cb);
                            left.Bytes = cb;

                            Image<Gray, Byte> right = new Image<Gray, byte>((int)width, (int)height);

                            byte[] cb2 = new byte[width * height];
                            LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(width, height, lwi[_feedMgr.Feed.RightCameraIndex]._bytes, cb2);
                            right.Bytes = cb2;

                            Image<Gray, Byte> thrL = new Image<Gray, byte>((int)width, (int)height);
                            byte[] cb2L = new byte[width * height];
                            System.Buffer.BlockCopy(cb2, 0, cb2L, 0, cb2L.Length);
                            thrL.Bytes = cb2L;

                            // A non-default threshold stretches [low, high] to the full 8-bit
                            // range: the limits are first rescaled to 8 bits, then out = (src -
                            // low) * max8 / (high - low). With 8-bit limits of 50 and 150, a pixel
                            // of 100 maps to half of THRESHOLD_MAX_8_BIT, and values outside the
                            // band saturate.
                            if (_thresholdLow != ThresholdMapping.THRESHOLD_MIN || _thresholdHigh != ThresholdMapping.THRESHOLD_MAX)
                            {
                                // recalculate for 8 bits 
                                double scale8to12 = (double)ThresholdMapping.THRESHOLD_MAX_8_BIT / (double)ThresholdMapping.THRESHOLD_MAX;
                                double lowThr = _thresholdLow * scale8to12;
                                double highThr = _thresholdHigh * scale8to12;
                                double scale = (double)ThresholdMapping.THRESHOLD_MAX_8_BIT / (highThr - lowThr);
                                // cvConvertScale computes src * scale + shift, so the shift is
                                // pre-multiplied by the scale to give (src - low) * scale.
                                double shift = -lowThr * scale;

                                Image<Gray, Byte> thrR = new Image<Gray, byte>((int)width, (int)height);

                                // linear transform of the eight-bit image into the thresholded output
                                CvInvoke.cvConvertScale(thrL.Ptr, thrR.Ptr, scale, shift);

                                // free the previous image - the result replaces it
                                thrL.Dispose();
                                // The scaled image replaces the unscaled one, which was disposed
                                // just before.
                                thrL = thrR;
                            }

                            // The three images are swapped under _currImgLock and the old ones
                            // disposed, so readers that take the lock never see a disposed image.
                            lock (_currImgLock)
                            {
                                if (_currImgL != null)
                                    _currImgL.Dispose();
                                _currImgL = left;
                                if (_currImgR != null)
                                    _currImgR.Dispose();
                                _currImgR = right;
                                if (_currImgThR != null)
                                    _currImgThR.Dispose();
                                _currImgThR = thrL;
                            }
                        }

                        // The live queue takes the original buffer if no consumer owns it yet;
                        // otherwise it gets a pooled copy.
                        if (_bufferQueued[_visibleCameraIndex])
                        {
                            var imgCopy = BufferPool.Instance.GetU8Buffer("rawCpy", lwi[_visibleCameraIndex]._bytes.Length);
                            lwi[_visibleCameraIndex]._bytes.CopyTo(imgCopy, 0);
                            _liveFeedQueue.Enqueue(new ModalRawFrame(imgCopy));
                        }
                        else
                        {
                            _liveFeedQueue.Enqueue(new ModalRawFrame(lwi[_visibleCameraIndex]._bytes));
                            _bufferQueued[_visibleCameraIndex] = true;
                        }
                        _imageUpdateTime = DateTime.Now;
                    }

                    TimeSpan diff2 = DateTime.Now - _saturationUpdateTime;
                    // The saturation overlay is fed at most once per SAT_OVLY_UPDATE_INTERVAL ms
                    // and only while saturation display is on, but the timestamp advances either
                    // way.
                    if (diff2.TotalMilliseconds > SAT_OVLY_UPDATE_INTERVAL)
                    {
                        if (_imageControl.SaturationEnabled)
                        {
                            _currWidth = width;
                            _currHeight = height;

                            if (_bufferQueued[_visibleCameraIndex])
                            {
                                var imgCopy = BufferPool.Instance.GetU8Buffer("rawCpy", lwi[_visibleCameraIndex]._bytes.Length);
                                lwi[_visibleCameraIndex]._bytes.CopyTo(imgCopy, 0);
                                _satOvlyQueue.Enqueue(new ModalRawFrame(imgCopy));
                            }
                            else
                            {
                                _satOvlyQueue.Enqueue(new ModalRawFrame(lwi[_visibleCameraIndex]._bytes));
                                _bufferQueued[_visibleCameraIndex] = true;
                            }
                        }
                        _saturationUpdateTime = DateTime.Now;
                    }

                    // With two calibrated cameras, the stored stereo pair is refreshed when there
                    // is none yet or it is older than ST_PAIR_UPDATE_INTERVAL ms.
                    if (_feedMgr.Feed.CamerasFound == 2 && _feedMgr.StereoCalibrated)
                    { // buffer queue is needed only for stereo overlap image intersection processing
                        TimeSpan diff3 = DateTime.Now - _currStPairUpdateTime;
                        if (!HaveCurrStPair || diff3.TotalMilliseconds > ST_PAIR_UPDATE_INTERVAL)
                        {
                            // Under the pair lock, the previous pair's buffers go back to the
                            // pool, the array is resized if the camera count changed, and each
                            // slot takes the original buffer or a copy by the same ownership rule.
                            lock (_currStPairLock)
                            {
                                if (_currStPair != null)
                                {
                                    for (int i = 0; i < _currStPair.Length; i++)
                                        BufferPool.Instance.ReleaseBuffer(_currStPair[i].Data);
                                }

                                if (_currStPair == null || _currStPair.Length != lwi.Length)
                                    _currStPair = new ModalRawFrame[lwi.Length];
                                for (int i = 0; i < lwi.Length; i++)
                                {
                                    if (_bufferQueued[i])
                                    {
                                        var imgCopy = BufferPool.Instance.GetU8Buffer("rawCpy", lwi[i]._bytes.Length);
                                        lwi[i]._bytes.CopyTo(imgCopy, 0);
                                        if (_currStPair[i] == null)
                                            _currStPair[i] = new ModalRawFrame(imgCopy);
                                        else
                                            _currStPair[i].Data = imgCopy;
                                    }
                                    else
                                    {
                                        if (_currStPair[i] == null)
                                            _currStPair[i] = new ModalRawFrame(lwi[i]._bytes);
                                        else
                                            _currStPair[i].Data = lwi[i]._bytes;
                                        _bufferQueued[i] = true;
                                    }
                                }
                            }

                            _currStPairUpdateTime = DateTime.Now;

                            // notify the annotations of the new stereo pair
                            _imageControl.AnnotationContainer.NewStereoImage();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Buffers no consumer took this frame go back to the pool; if the block above threw,
            // this loop still releases every unmarked buffer.
            for (int i = 0; i < lwi.Length; i++)
            {
                if (!_bufferQueued[i])
                {
                    BufferPool.Instance.ReleaseBuffer(lwi[i]._bytes);
                }
            }
        }

        /// <summary>
        /// Handles feed warnings from any thread. A failed framerate command sets a tooltip and
        /// turns the framerate label pink with the camera's current rate; a message box appears
        /// only on a repeated failure and at most every 20 s. WARNING_CLEARED restores the label,
        /// and any other warning throws.
        /// </summary>
        public override void OnCameraFeedWarning(object sender, enPGFeedWarning warning, object details)
        {
            if (warning == enPGFeedWarning.FAILED_FRAMERATE_SET)
            {
                string tipText = "The camera is not currently responding.";
                tipText += Environment.NewLine;
                tipText += "Please reset the camera by disconnecting and reconnecting the USB cable.";

                this.Invoke(new Action(() =>
                {
                    toolTip.SetToolTip(labelFramerateValue, tipText);
                }));

                // needPopup is read before the label turns pink below, so a first failure with a
                // visible label only colors it and a second failure shows the message.
                bool needPopup = (!labelFramerateValue.Visible || labelFramerateValue.BackColor == Color.Pink);

                _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
                this.Invoke(new Action(() =>
                {
                    _bDisableUpdates = true;
                    labelFramerateValue.Text = _cameraProps.Framerate.ToString("f0");
                    _bDisableUpdates = false;
                    labelFramerateValue.BackColor = Color.Pink;
                    if (needPopup)
                    {
                        if ((DateTime.Now - _lastFramerateFailPopup).TotalSeconds > 20)
                        {
                            System.Windows.Forms.MessageBox.Show(this, tipText, "Camera Command Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            _lastFramerateFailPopup = DateTime.Now;
                        }
                    }
                }));
            }
            else if (warning == enPGFeedWarning.WARNING_CLEARED)
            {
                _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
                this.Invoke(new Action(() =>
                {
                    _bDisableUpdates = true;
                    labelFramerateValue.Text = _cameraProps.Framerate.ToString("f0");
                    _bDisableUpdates = false;
                    labelFramerateValue.BackColor = labelFramerate.BackColor;
                }));
            }
            else
            {
                throw new Exception("Unrecognized camera feed warning type");
            }
        }

        /// <summary>
        /// On the UI thread, revalidates the distance, refreshes the stereo view options and sets
        /// whether the image control allows stereo tools, then either refreshes the calibrated view
        /// or falls back to a single-camera view.
        /// </summary>
        public override void UpdateStereoSettings()
        {
            this.Invoke(new Action(() =>
            {
                ValidateDistance(false);   // distance changes may alter max allowed measurement line length within smallest overlap in any frame

                UpdateStereoViewOptions();

                // Live projects allow stereo tools when the cameras are calibrated; stored
                // projects allow them when recorded in stereo.
                if (!_project.HasStoredData)
                {
                    _imageControl.AllowStereo = _feedMgr.StereoCalibrated;
                }
                else
                {
                    _imageControl.AllowStereo = _project.ModalTemplate.AcquisitionType == AcquisitionType.STEREO;
                }

                // update the properties (this seems to be needed for the slider ranges)

                if (_feedMgr.StereoCalibrated == true)
                {
                    CurrentCameraChanged();

                }
                else
                {
                    // we likely changed from stereo to single or vice versa
                    // either camera might be shown in this case so we have to land on one
                    if (!_project.HasStoredData)
                    {
                        // An uncalibrated live view drops to camera 0 with no sub-image or fade
                        // region.
                        _visibleCameraIndex = 0;
                        _imageControl.SubImageDisplay = Rectangle.Empty;
                        _imageControl.FadeBeyondRect = Rectangle.Empty;
                        _imageControl.FadeBeyondSub = false;
                    }

                }
            }));
        }

        /// <summary>
        /// Fits the image control inside panelImage with a 2 px left margin and a 5 px top pad:
        /// width minus 12, height minus 11. A 727×679 panel gives 715×668 at (2, 5). The warning
        /// label is then centered.
        /// </summary>
        private void panelImage_Resize(object sender, EventArgs e)
        {
            int wMatte = 2;
            int hMatte = 6;
            int wPad = 10;
            int hPad = 5;
            int wSafeGuard = 0;  // must now force vsplit panel divider to align with right horizontal split panel divider

            // force image control to coincide exactly with panel
            if (_imageControl != null)
            {
                _imageControl.Size = new Size(panelImage.Width - wMatte - wPad - wSafeGuard, panelImage.Height - hMatte - hPad);
                _imageControl.Location = new Point(wMatte, hPad);
            }

            labelCenterImage.Location = new Point((panelImage.Width - labelCenterImage.Width) / 2, (panelImage.Height - labelCenterImage.Height) / 2);
        }

        /// <summary>
        /// Keeps the help label centered in the bottom toolbar.
        /// </summary>
        private void panelBotRightToolbar_Resize(object sender, EventArgs e)
        {
            labelHelp.Location = new Point((panelBotRightToolbar.Width - labelHelp.Width) / 2, (panelBotRightToolbar.Height - labelHelp.Height) / 2);
        }

        /// <summary>
        /// Unhooks and forgets the popup so that NewCameraImage creates a new one next time.
        /// </summary>
        void _badDataPopup_FormClosed(object sender, FormClosedEventArgs e)
        {
            _badDataPopup.FormClosed -= new FormClosedEventHandler(_badDataPopup_FormClosed);
            _badDataPopup = null;
        }

        /// <summary>
        /// For live projects, shows the image control when any camera is present and warns when the
        /// count does not fit the acquisition type: SINGLE needs exactly 1 and STEREO exactly 2, so
        /// a stereo project with one camera shows the warning. Stored projects only hide the
        /// warning.
        /// </summary>
        private void UpdateControlsForCameraCount()
        {
            labelCenterImage.Visible = false;

            if (_project.HasStoredData)
                return;

            if (_feedMgr.Feed == null ||
                _feedMgr.Feed.CamerasFound <= 0)
            { // disable camera image controls
                _imageControl.Visible = false;
                this.labelFullImage.Visible = true;
                return;
            }

            // enable camera image controls
            _imageControl.Visible = true;
            this.labelFullImage.Visible = false;

            AcquisitionType desired = _project != null ? _project.ModalTemplate.AcquisitionType : AcquisitionType.SINGLE;
            labelCenterImage.Text = "Connected Cameras Inconsistent With Acquisition Type";
            labelCenterImage.Visible = ((desired == AcquisitionType.SINGLE && _feedMgr.Feed.CamerasFound != 1) ||
                (desired == AcquisitionType.STEREO && _feedMgr.Feed.CamerasFound != 2));
        }

        /// <summary>
        /// Ignored under suppression and for stereo projects. Existing complementary locations must
        /// be deleted on confirmation, and declining restores the previous rotation under
        /// suppression. The new orientation is kept in common form and passed to the editor in
        /// project form.
        /// </summary>
        private void comboBoxRotation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bDisableUpdates)
                return;

            if (_project != null && _project.ModalTemplate.AcquisitionType == AcquisitionType.STEREO)
                return;

            bool confirmLocDeletions = false;
            foreach (MeasurementLocationStruct loc in _project.MeasurementLocations)
            {
                if (loc.ItemType == ItemType.COMPLEMENTARY)
                {
                    confirmLocDeletions = true;
                    break;
                }
            }

            // confirm deletion of complementary measlocs
            if (confirmLocDeletions)
            {
                if (MessageBox.Show(this, "Measurement locations can not be preserved when image rotation is changed.  Do you want to delete them?", "Measurement Locations Defined", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    List<MeasurementLocationStruct> measLocs = new List<MeasurementLocationStruct>();
                    foreach (MeasurementLocationStruct ml in _project.MeasurementLocations)
                    {
                        if (ml.ItemType == ItemType.COMPLEMENTARY)
                            MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(ml, enMeasLocChangeType.LOC_DELETED));
                        else
                            measLocs.Add(ml);
                    }
                    _project.ModalTemplate.MeasurementLocations.Clear();
                    _project.ModalTemplate.MeasurementLocations = measLocs;

                    // Any measuring locations that had intersections with a deleted COMPLEMENTARY ML, now need UPSTREAM DISPLACEMENT recalculated.
                    ModalDisplacement.ProcessChangedMeasurementLocations(_project);

                    _measLocEditor.SetMeasurementLocations(_project, true, false);
                }
                else
                {
                    _bDisableUpdates = true;
                    comboBoxRotation.SelectedIndex = (int)_frameOrientation;
                    _bDisableUpdates = false;
                    return;
                }
            }

            _frameOrientation = (enFrameOrientation)comboBoxRotation.SelectedIndex;
            _measLocEditor.ImageOrientation = FromCommonFrameOrientation(_frameOrientation);

            ResetCurrStPair();
        }

        /// <summary>
        /// With stored data, shows a read-only hammer or shaker dialog for the recorded stimulus
        /// channel; the shaker dialog names the user file, or the built-in excitation resource
        /// unless it is Unknown. Otherwise it may run DAQ setup first, finds the INPUT channel (the
        /// last match wins) or builds a defaulted one, and edits sensitivity and trigger level.
        /// </summary>
        private void buttonInputSensorInfo_Click(object sender, EventArgs e)
        {
            if (_project == null)
                return;

            DataAcquisition da = _project.DataAcquisition;
            if (da == null)
                throw new Exception("Content_Configure.buttonInputSensorInfo_Click - null _project.DataAcquisition");

            // do the non-edit stuff
            if (_project.HasStoredData)
            {
                DaqDevice dev = _project.ModalTemplate.DaqDevice;
                if (dev != null)
                {
                    int found = da.StimulusChannelNumber;
                    DaqChannel ch = dev.Channels[found];
                    if (ch != null)
                    {
                        enUnitSystem us = _appSettingsShared.UnitSystem;
                        double sensitivity = ch.Sensitivity;
                        double triggerLevel = da.TriggerLevel;

                        if (_project.InputMode == InputMode.HAMMER)
                        {
                            HammerInfoDlg hid = new HammerInfoDlg(sensitivity, triggerLevel, us);
                            hid.ShowDialog();
                        }
                        else
                        {
                            string signalresource = string.Empty;
                            bool userDefined = _project.ModalTemplate.ShakerProperties.UserDefinedFile;
                            if (!userDefined)
                            {
                                if (_project.ShakerProperties.ExcitationResource != enExcitationResource.Unknown)
                                    signalresource = String.Format("{0}", _project.ShakerProperties.ExcitationResource);
                                else
                                    signalresource = string.Empty;
                            }
                            else
                            {
                                signalresource = System.IO.Path.GetFileName(_project.ModalTemplate.ShakerProperties.ExcitationFile);
                            }
                            ShakerInfoDlg shid = new ShakerInfoDlg(sensitivity, triggerLevel, signalresource, userDefined, us);
                            shid.ShowDialog();
                        }
                    }
                }
                return;
            }

            if (_project.DaqDevice == null)
                throw new Exception("Content_Configure.buttonInputSensorInfo_Click - null _project.DaqDevice");

            // For this DAQ hardware type, the setup dialog must be accepted before editing can
            // continue.
            if (DaqHardware.Instance.DaqHwType == DaqHW.ADC08)
            {
                DaqInitDlg did = new DaqInitDlg(_project, _logger);
                if (did.ShowDialog(_mainForm) != DialogResult.OK)
                    return;
            }

            DaqChannel foundChannel = null;
            for (int i = 0; i < _project.DaqDevice.Channels.Count; i++)
            {
                if (_project.DaqDevice.Channels[i].ChannelType == ChannelType.INPUT)
                {
                    foundChannel = _project.DaqDevice.Channels[i];
                }

            }

            // A channel built here is defaulted as INPUT for the project's input mode; a sensor
            // type other than Force throws.
            if (foundChannel == null)
            {   // a new DaqChannel needs to be instantiated and added
                foundChannel = new DaqChannel(
                    string.Format("{0:D}", Guid.NewGuid()),
                    string.Empty,
                    _project.DataAcquisition.StimulusChannelNumber,
                    ChannelType.AVAILABLE);

                foundChannel.SetDefaults(ChannelType.INPUT, _project.UnitSystem, _project.ModalTemplate.InputMode);
            }

            if (foundChannel.SensorType != SensorType.Force)
                throw new Exception("Content_Configure.buttonInputSensorInfo_Click - invalid SensorType specified");

            if (_project.ModalTemplate.InputMode == InputMode.HAMMER)
            {
                HammerConfigDlg hcd = new HammerConfigDlg();

                hcd.SetProperties(da, foundChannel, _project.UnitSystem);
                if (hcd.ShowDialog(_mainForm) == DialogResult.OK)
                {
                    double sensitivity;
                    double triggerLevel;
                    hcd.GetProperties(out sensitivity, out triggerLevel);

                    da.TriggerLevel = triggerLevel;
                    foundChannel.Sensitivity = sensitivity;
                }
            }
            else if (_project.ModalTemplate.InputMode == InputMode.SHAKER)
            {
                if (_project.ModalTemplate.ShakerProperties == null)
                    throw new Exception("Content_Configure.buttonInputSensorInfo_Click - null _project.ModalTemplate.ShakerProperties");

                ShakerConfigDlg scd = new ShakerConfigDlg(_project);
                scd.SetProperties(da, foundChannel, AudioPlaybackDevices, _project.ModalTemplate.ShakerProperties, _project.UnitSystem);

                if (scd.ShowDialog(_mainForm) == DialogResult.OK)
                {
                    double sensitivity;
                    double triggerLevel;
                    scd.GetProperties(out sensitivity, out triggerLevel);

                    da.TriggerLevel = triggerLevel;
                    foundChannel.Sensitivity = sensitivity;
                }

                // After the shaker dialog, accepted or not, the sample duration is set from the
                // excitation wave's length, using a user file only if it exists and otherwise the
                // project's extracted resource; a 2.5 s wave sets the duration box to "2.5".
                bool excitationFound = false;
                TimeSpan time = TimeSpan.Zero;
                if (_project.ShakerProperties.UserDefinedFile)
                {
                    if (_project.ModalTemplate.ShakerProperties.ExcitationFile != null && _project.ModalTemplate.ShakerProperties.ExcitationFile.Length > 0)
                    {
                        if (System.IO.File.Exists(_project.ModalTemplate.ShakerProperties.ExcitationFile))
                        {
                            excitationFound = true;
                            using (WaveFileReader reader = new WaveFileReader(_project.ModalTemplate.ShakerProperties.ExcitationFile))
                            {
                                time = reader.TotalTime;
                            }
                        }
                    }
                }
                else
                {
                    excitationFound = true;
                    using (WaveFileReader reader = new WaveFileReader(_project.ExtractShakerExcitationResource()))
                    {
                        time = reader.TotalTime;
                    }
                }

                if (excitationFound)
                {
                    _project.DataAcquisition.SampleDuration = time.TotalSeconds;
                    textBoxDuration.Text = _project.DataAcquisition.SampleDuration.ToString();
                }
            }
        }

        /// <summary>
        /// Returns the bare file name of an existing excitation file, or an empty string when it is
        /// unset or missing.
        /// </summary>
        private string GetExcitationFilename()
        {
            if (_project.ShakerProperties.ExcitationFile != null && _project.ShakerProperties.ExcitationFile.Length > 0)
            {
                if (System.IO.File.Exists(_project.ShakerProperties.ExcitationFile))
                {
                    return System.IO.Path.GetFileName(_project.ShakerProperties.ExcitationFile);
                }
                else
                {
                    return string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Same flow for the reference channel: read-only sensitivity for stored data; otherwise
        /// optional DAQ setup, then find or default the REFERENCE channel, require an accelerometer
        /// sensor and edit its sensitivity.
        /// </summary>
        void buttonAccelerometerInfo_Click(object sender, EventArgs e)
        {
            if (_project == null)
                return;

            DataAcquisition da = _project.DataAcquisition;
            if (da == null)
                throw new Exception("Content_Configure.buttonAccelerometerInfo_Click - null _project.DataAcquisition");


            // do the non-edit stuff
            if (_project.HasStoredData)
            {
                DaqDevice dev = _project.ModalTemplate.DaqDevice;
                if (dev != null)
                {
                    int found = da.ReferenceChannelNumber;
                    DaqChannel ch = dev.Channels[found];
                    if (ch != null)
                    {
                        enUnitSystem us = _appSettingsShared.UnitSystem;
                        double sensitivity = ch.Sensitivity;

                        AccelInfoDlg aid = new AccelInfoDlg(sensitivity, us);
                        aid.ShowDialog();
                    }
                }
                return;
            }

            if (_project.DaqDevice == null)
                throw new Exception("Content_Configure.buttonAccelerometerInfo_Click - null _project.DaqDevice");

            if (DaqHardware.Instance.DaqHwType == DaqHW.ADC08)
            {
                DaqInitDlg did = new DaqInitDlg(_project, _logger);
                if (did.ShowDialog(_mainForm) != DialogResult.OK)
                    return;
            }

            DaqChannel foundChannel = null;
            for (int i = 0; i < _project.DaqDevice.Channels.Count; i++)
            {
                if (_project.DaqDevice.Channels[i].ChannelType == ChannelType.REFERENCE)
                {
                    foundChannel = _project.DaqDevice.Channels[i];
                }

            }

            if (foundChannel == null)
            {   // a new DaqChannel needs to be instantiated and added
                foundChannel = new DaqChannel(
                    string.Format("{0:D}", Guid.NewGuid()),
                    string.Empty,
                    _project.DataAcquisition.ReferenceChannelNumber,
                    ChannelType.AVAILABLE);

                foundChannel.SetDefaults(ChannelType.REFERENCE, _project.UnitSystem);
            }

            if (foundChannel.SensorType != SensorType.Accelerometer)
                throw new Exception("Content_Configure.buttonAccelerometerInfo_Click - invalid SensorType specified");

            AccelConfigDlg acd = new AccelConfigDlg();

            acd.SetProperties(foundChannel);
            if (acd.ShowDialog(_mainForm) == DialogResult.OK)
            {
                double sensitivity;
                acd.GetProperties(out sensitivity);

                foundChannel.Sensitivity = sensitivity;
            }
        }

        /// <summary>
        /// Cached playback devices, filled together on first read, with descriptions and GUIDs at
        /// matching indices.
        /// </summary>
        List<Guid> _audioGuidList = null;
        List<String> _audioDeviceList = null;
        public List<String> AudioPlaybackDevices
        {
            get
            {
                // DirectSound devices are enumerated once; later reads return the cached list, and
                // each device is also written to the console.
                if (_audioGuidList == null || _audioDeviceList == null)
                {
                    _audioGuidList = new List<Guid>();
                    _audioDeviceList = new List<String>();
                    foreach (DirectSoundDeviceInfo device in DirectSoundOut.Devices)
                    {
                        Console.WriteLine(String.Format("{0} {1} {2}", device.Guid, device.ModuleName, device.Description));
                        _audioDeviceList.Add(device.Description);
                        _audioGuidList.Add(device.Guid);
                    }
                }
                return _audioDeviceList;
            }
        }

        /// <summary>
        /// The change test runs before the assignment, so WindowingChanged fires only for a real
        /// change; the info button is enabled only for USER_DEFINED.
        /// </summary>
        private void comboInputWindowType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool changed = (_project.ModalTemplate.WindowProperties.InputWindowType != (InputWindowType)comboInputWindowType.SelectedItem);

            _project.ModalTemplate.WindowProperties.InputWindowType = (InputWindowType)comboInputWindowType.SelectedItem;
            buttonInputWindowInfo.Enabled = _project.ModalTemplate.WindowProperties.InputWindowType == InputWindowType.USER_DEFINED;

            if (changed)
                _project.WindowingChanged();
        }

        /// <summary>
        /// Finds the first measurement whose name matches the selected text.
        /// </summary>
        private void comboOperationalDenominator_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = comboOperationalDenominator.SelectedItem as string;
            var newDenom = _project?.GetMeasurements()?.FirstOrDefault(x => x.Name == name);
            if (newDenom != null)
            {
                // Only a different Id counts as a change: it is logged against the denominator's
                // parent location, the project is notified, and the change list cleared.
                if (newDenom.Id != _project?.ModalTemplate.OperationalDenominator?.Id)
                {
                    _project.ModalTemplate.OperationalDenominator = newDenom;
                    var denomLoc = _project.FindMeasurementLocation(newDenom.ParentId);
                    MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(denomLoc, enMeasLocChangeType.LOC_DENOMINATOR_CHANGED));
                    _project.MeasurementLocationChanged();
                    MeasLocChangeManager.Instance.ClearChangeList();
                }
            }
        }

        /// <summary>
        /// Same pattern for the response window; the info button is enabled only for EXPONENTIAL.
        /// </summary>
        private void comboResponseWindowType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool changed = (_project.ModalTemplate.WindowProperties.OutputWindowType != (OutputWindowType)comboResponseWindowType.SelectedItem);

            _project.ModalTemplate.WindowProperties.OutputWindowType = (OutputWindowType)comboResponseWindowType.SelectedItem;
            buttonResponseWindowInfo.Enabled = _project.ModalTemplate.WindowProperties.OutputWindowType == OutputWindowType.EXPONENTIAL;

            if (changed)
                _project.WindowingChanged();
        }

        /// <summary>
        /// Edits the USER_DEFINED input window's time percentage; WindowingChanged fires only when
        /// the value differs.
        /// </summary>
        private void buttonInputWindowInfo_Click(object sender, EventArgs e)
        {
            if (_project.ModalTemplate.WindowProperties.InputWindowType != InputWindowType.USER_DEFINED)
                return;

            WindowConfigDlg wcd = new WindowConfigDlg();
            wcd.SetProperties("Force Window Configuration", "Percent Time", _project.ModalTemplate.WindowProperties.InputWindowParameter, InputWindowType.USER_DEFINED, OutputWindowType.UNKNOWN);
            if (wcd.ShowDialog(_mainForm) == DialogResult.OK)
            {
                double val;
                wcd.GetProperties(out val);
                bool changed = (_project.ModalTemplate.WindowProperties.InputWindowParameter != val);
                _project.ModalTemplate.WindowProperties.InputWindowParameter = val;

                if (changed)
                    _project.WindowingChanged();
            }
        }

        /// <summary>
        /// Edits the exponential window's decay percentage; WindowingChanged fires only when the
        /// value differs.
        /// </summary>
        private void buttonResponseWindowInfo_Click(object sender, EventArgs e)
        {
            if (_project.ModalTemplate.WindowProperties.OutputWindowType != OutputWindowType.EXPONENTIAL)
                return;

            WindowConfigDlg wcd = new WindowConfigDlg();
            wcd.SetProperties("Exponential Window Configuration", "Decay Percent", _project.ModalTemplate.WindowProperties.OutputWindowParameter, InputWindowType.UNKNOWN, OutputWindowType.EXPONENTIAL);
            if (wcd.ShowDialog(_mainForm) == DialogResult.OK)
            {
                double val;
                wcd.GetProperties(out val);
                bool changed = (_project.ModalTemplate.WindowProperties.OutputWindowParameter != val);
                _project.ModalTemplate.WindowProperties.OutputWindowParameter = val;

                if (changed)
                    _project.WindowingChanged();
            }
        }

        private void comboFocalLength_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bDisableUpdates)
                return;

            if (comboFocalLength.SelectedItem is LensInfo)
            {
                // A lens change recomputes stereo calibration only when the cameras are currently
                // calibrated, and warns if they no longer are.
                if (_feedMgr.StereoCalibrated == true)
                {
                    if (labelCenterImage.Visible)
                        labelCenterImage.Visible = false;
                    _feedMgr.UpdateStereoCalibration();
                    this.UpdateStereoSettings();
                    if (_feedMgr.StereoActive && !_feedMgr.StereoCalibrated)
                    {
                        labelCenterImage.Text = "Calibration of 3D Cameras Not Valid";
                        labelCenterImage.Visible = true;
                    }
                }
            }
            else
            {
                // A non-LensInfo item is the edit-lens-set entry. Accepting the editor adopts its
                // active focal length when positive, rebuilds the list with the entry at the end,
                // and reselects the project's lens.
                string basecase = (string)comboFocalLength.SelectedItem;
                if (basecase != null)
                {
                    if (basecase == QUAVIREX.Shared.Controls.Properties.Resources.EditLensSet)
                    {
                        UserLensEditor ule = new UserLensEditor(_imageProvider, _lensSet, _appSettingsShared, false);
                        if (ule.ShowDialog(_mainForm) == DialogResult.OK)
                        {
                            if (ule.ActiveFocalLength > 0)
                            {
                                _project.ModalTemplate.FocalLength = (double)ule.ActiveFocalLength;
                            }

                            comboFocalLength.Items.Clear();
                            foreach (LensInfo li in _lensSet.LensList)
                            {
                                comboFocalLength.Items.Add(li);
                            }
                            comboFocalLength.Items.Add(QUAVIREX.Shared.Controls.Properties.Resources.EditLensSet);
                            comboFocalLength.SelectedItem = _lensSet.LensForFocalLength((float)_project.ModalTemplate.FocalLength);
                        }
                    }
                }
            }

            ResetCurrStPair();
        }

        private void OnRectifyOlap(Object obj, EventArgs args)
        {
            _rectifyStereoViews = !_rectifyStereoViews;
        }

        /// <summary>
        /// Each view button records the current view for AdjustStereoView to restore.
        /// </summary>
        private void buttonLeftCam_Click(object sender, EventArgs e)
        {
            _prevStereoView = _currStereoView;

            _currStereoView = enStereoView.Left;
            AdjustStereoView();
        }

        private void buttonStOlap_Click(object sender, EventArgs e)
        {
            _prevStereoView = _currStereoView;

            _currStereoView = enStereoView.OverlayPair;
            AdjustStereoView();
        }

        private void buttonRightCam_Click(object sender, EventArgs e)
        {
            _prevStereoView = _currStereoView;

            _currStereoView = enStereoView.Right;
            AdjustStereoView();
        }

        /// <summary>
        /// If the distance fails validation, the previous view is restored and nothing else
        /// changes. Otherwise the chosen button gets EB_STATE_1, the others EB_STATE_2, and the
        /// feed view, zoom and layout are reset.
        /// </summary>
        private void AdjustStereoView()
        {
            if (!ValidateDistance(false))
            {
                _currStereoView = _prevStereoView;
                return;
            }

            // always enable the new to highlight
            enButtonState newState = _currStereoView == enStereoView.Left ? enButtonState.EB_STATE_1 : enButtonState.EB_STATE_2;
            buttonLeftCam.SetImage(newState);
            newState = _currStereoView == enStereoView.OverlayPair ? enButtonState.EB_STATE_1 : enButtonState.EB_STATE_2;
            buttonStOlap.SetImage(newState);
            newState = _currStereoView == enStereoView.Right ? enButtonState.EB_STATE_1 : enButtonState.EB_STATE_2;
            buttonRightCam.SetImage(newState);

            // update the current feed
            CurrentCameraChanged();
            _imageControl.ResetZoom();
            _imageControl.DoResize();
        }

        /// <summary>
        /// Releases the cameras and repeats the connect dialog until camera setup succeeds;
        /// cancelling closes the parent form. It then reloads the project, sets a default
        /// acquisition type for projects without stored data, refreshes views and camera
        /// properties, and replays the Fmax handler.
        /// </summary>
        public void buttonCamConfig_Click(object sender, EventArgs e)
        {
            _feedMgr.ReleaseCameras(_imageControl, this.labelCenterImage, true);

            do
            {
                ConnectCamerasDlg ccd = new ConnectCamerasDlg();
                if (ccd.ShowDialog(this) != DialogResult.OK)
                {
                    ParentForm.Close();
                    return;
                }
            }
            while (!HandleConfigureCameras(labelCenterImage, true));

            // start a new feed
            LoadProject(_project);

            // Don't change what the user has selected when they aren't loading stored data.  Only do this on initial project creation.
            if (_project.HasStoredData == false)
            {
                // set the default acq type
                if (_feedMgr.Feed.CamerasFound == 2)
                    _project.ModalTemplate.AcquisitionType = AcquisitionType.STEREO;
                else if (_feedMgr.Feed.CamerasFound == 1)
                    _project.ModalTemplate.AcquisitionType = AcquisitionType.SINGLE;
            }
            // If this index differs from the current one,
            // comboAcquisitionType_SelectedIndexChanged runs.
            comboAcquisitionType.SelectedIndex = (int)_project.ModalTemplate.AcquisitionType - 1;

            UpdateStereoViewOptions();

            UpdateControlsForCameraCount();

            _feedMgr.Feed.ImagePropertiesUpdate(_visibleCameraIndex);

            // simulate user selection changed behavior
            if (_project != null)
            {
                comboFmax_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Copies every control value into the project. It does nothing until a project has
        /// finished loading, so half-filled controls are never saved.
        /// </summary>
        private void SynchToProjectProperties()
        {
            if (_project == null || !_projectLoaded)
                return;

            _project.ModalTemplate.DefaultDistance = (double)textBoxDistance.Value;
            _project.ModalTemplate.DistanceUnit = (DistanceUnit)(comboDistanceUnits.SelectedIndex + 1);
            _project.ModalTemplate.FocalLength = (double)((LensInfo)comboFocalLength.SelectedItem).FocalLength;
            _project.ModalTemplate.AcquisitionType = (AcquisitionType)(comboAcquisitionType.SelectedIndex + 1);
            // The stimulus and reference locations are renamed from their text boxes only when the
            // names differ, and each rename is recorded.
            if (_project.StimulusMeasLocIndex >= 0 && _project.MeasurementLocations[_project.StimulusMeasLocIndex].Name != textInputSensorID.Text)
            {
                _project.MeasurementLocations[_project.StimulusMeasLocIndex].Name = textInputSensorID.Text;
                MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(_project.MeasurementLocations[_project.StimulusMeasLocIndex], enMeasLocChangeType.UI_RENAMED));
            }

            _project.ModalTemplate.AcquisitionProperties.BrightnessPercent = (double)textBoxBrightness.Value;
            _project.ModalTemplate.AcquisitionProperties.GainPercent = (double)textBoxGain.Value;
            _project.ModalTemplate.AcquisitionProperties.AnalogGain = (AnalogGain)comboAlgGain.SelectedIndex;

            _project.ModalTemplate.AcquisitionProperties.Fmax_Value = (double)SelectedFMaxItem;
            _project.ModalTemplate.AcquisitionProperties.FrameOrientation = FromCommonFrameOrientation((enFrameOrientation)comboBoxRotation.SelectedIndex);

            // Thresholds go to the Rec* fields for completed recorded projects and to the live
            // fields otherwise, matching where LoadProject reads them.
            if (_project.HasStoredData && _project.AcquisitionComplete)
            {
                _project.ModalTemplate.AcquisitionProperties.RecThresholdLow = _thresholdLow;
                _project.ModalTemplate.AcquisitionProperties.RecThresholdHigh = _thresholdHigh;
                _project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy = (int)_thresholdSetBy;
            }
            else
            {
                _project.ModalTemplate.AcquisitionProperties.ThresholdLow = _thresholdLow;
                _project.ModalTemplate.AcquisitionProperties.ThresholdHigh = _thresholdHigh;
                _project.ModalTemplate.AcquisitionProperties.ThresholdSetBy = (int)_thresholdSetBy;
            }

            // A null window-type selection leaves the project value in place; the info buttons
            // follow the project value either way.
            if (comboInputWindowType.SelectedItem != null)
                _project.ModalTemplate.WindowProperties.InputWindowType = (InputWindowType)comboInputWindowType.SelectedItem;
            buttonInputWindowInfo.Enabled = _project.ModalTemplate.WindowProperties.InputWindowType == InputWindowType.USER_DEFINED;

            if (comboResponseWindowType.SelectedItem != null)
                _project.ModalTemplate.WindowProperties.OutputWindowType = (OutputWindowType)comboResponseWindowType.SelectedItem;
            buttonResponseWindowInfo.Enabled = _project.ModalTemplate.WindowProperties.OutputWindowType == OutputWindowType.EXPONENTIAL;

            _project.ModalTemplate.DataAcquisitionConfiguration.NumberOfAverages = textBoxAverages.Value;
            _project.ModalTemplate.DataAcquisitionConfiguration.SampleDuration = (double)textBoxDuration.Value;

            if (_project.ReferenceMeasLocIndex >= 0 && _project.MeasurementLocations[_project.ReferenceMeasLocIndex].Name != textAccelerometerID.Text)
            {
                _project.MeasurementLocations[_project.ReferenceMeasLocIndex].Name = textAccelerometerID.Text;
                MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(_project.MeasurementLocations[_project.ReferenceMeasLocIndex], enMeasLocChangeType.UI_RENAMED));
            }
        }

        /// <summary>
        /// Greys the text of any disabled button wired to this handler.
        /// </summary>
        private void button_EnabledChanged(object sender, EventArgs e)
        {
            Button b = sender as Button;
            if (b.Enabled)
                b.ForeColor = SystemColors.ControlText;
            else
                b.ForeColor = SystemColors.ControlDark;
        }

        /// <summary>
        /// Draws combo items, using the highlight brush for the selected item and the combo's fore
        /// color for the others.
        /// </summary>
        private void comboBoxDropDownList_Draw(object sender, DrawItemEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            if (cb == null)
                return;

            int idx = e.Index >= 0 ? e.Index : -1;
            Brush txtBrush = ((e.State & DrawItemState.Selected) > 0) ?
                System.Drawing.SystemBrushes.ButtonHighlight :
                new System.Drawing.SolidBrush(cb.ForeColor);

            e.DrawBackground();
            if (idx != -1)
                e.Graphics.DrawString(cb.Items[idx].ToString(), e.Font, txtBrush, e.Bounds, StringFormat.GenericDefault);
            e.DrawFocusRectangle();
        }

        private void comboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // no free-form item entry in any comboboxes
            e.Handled = true;
        }

        /// <summary>
        /// Delete is swallowed as well, so the keyboard cannot clear a selection.
        /// </summary>
        private void comboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;
        }

        /// <summary>
        /// Cleanup is the same as leaving the pane.
        /// </summary>
        public override void Cleanup()
        {
            ChangingContext();
        }

        /// <summary>
        /// Forwards settings requests to the location editor when it exists.
        /// </summary>
        public override void OnMeasLocSettingsRequest()
        {
            if (_measLocEditor != null)
            {
                _measLocEditor.OnMeasLocSettings(this, null);
            }
        }

        /// <summary>
        /// Combo item for one Fmax in whole hertz; ToString supplies the displayed text, and
        /// SelectFMaxItem compares Value exactly.
        /// </summary>
        public class FmaxComboItem
        {
            public int Value;
            public FmaxComboItem(int value)
            {
                this.Value = value;
            }

            public override string ToString()
            {
                return this.Value.ToString();
            }
        }

        /// <summary>
        /// Stores the choice in the project and replays the Fmax handler, which recomputes the
        /// frame size and reconfigures the cameras.
        /// </summary>
        private void checkBoxWideFormat_CheckedChanged(object sender, EventArgs e)
        {
            if (_bDisableUpdates)
                return;

            if (_project != null && _project.ModalTemplate != null && _project.ModalTemplate.AcquisitionProperties != null)
            {
                _project.ModalTemplate.AcquisitionProperties.WideImageFormat = checkBoxWideFormat.Checked;
            }

            comboFmax_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Opens the hierarchy browser on the current node. Choosing a ModalContainer moves this
        /// project's item there, broadcasts the change and makes that container the current node.
        /// </summary>
        private void buttonHierarchy_Click(object sender, EventArgs e)
        {
            if (_mhbd == null)
            {
                _mhbd = new QUAVIREX.Shared.Controls.ModalHierarchyBrowseDialog(MainModalForm.Hierarchy_Company, MainModalForm.Hierarchy_ModalNode, _appSettingsShared, false);
                _mhbd.HierarchyItemCreated += HierarchyItemCreated;
                _mhbd.HierarchyItemChanged += HierarchyChanged;
            }

            _mhbd.SetSelectedItem(MainModalForm.Hierarchy_ModalNode);
            if (_mhbd.ShowDialog() == DialogResult.OK)
            {
                IItem newItem = _mhbd.GetSelectedItem();
                if (newItem != null && newItem is ModalContainer)
                {
                    // The project moves when it has no parent or a different one; choosing its
                    // current container only refreshes the labels.
                    IItem item = Hierarchy.ModalProject.FindModalProjectFromPath(_project.FileName);
                    if (item.Parent == null)
                    {
                        (item as ModalProject).Move(newItem);
                        CommEvents.Instance.NotifyHierarchyChanged(newItem.Id);
                        MainModalForm.Hierarchy_ModalNode = newItem;
                    }
                    else if (item.Parent.Id != newItem.Id)
                    {
                        (item as ModalProject).Move(newItem);
                        CommEvents.Instance.NotifyHierarchyChanged(newItem.Id);
                        MainModalForm.Hierarchy_ModalNode = newItem;
                    }
                    UpdateHierarchyInfo();
                }
            }
        }

        /// <summary>
        /// Shows the node's name and uses its parent's name as the asset, or "-" when the parent is
        /// at company level or there is no node.
        /// </summary>
        public void UpdateHierarchyInfo()
        {
            if (MainModalForm.Hierarchy_ModalNode != null)
            {
                labelModalNodeName.Text = MainModalForm.Hierarchy_ModalNode.Name;
                if (MainModalForm.Hierarchy_ModalNode.Parent.Type != enItemType.eCompany)
                {
                    labelAssetName.Text = MainModalForm.Hierarchy_ModalNode.Parent.Name;
                }
                else
                {
                    labelAssetName.Text = "-";
                }
            }
            else
            {
                labelModalNodeName.Text = "-";
                labelAssetName.Text = "-";
            }
        }

        private void HierarchyItemCreated(Guid context)
        {

        }

        /// <summary>
        /// Passes hierarchy change notifications on to the shared event hub.
        /// </summary>
        private void HierarchyChanged(Guid context)
        {
            CommEvents.Instance.NotifyHierarchyChanged(context);
        }

        /// <summary>
        /// Disposes the designer container and its components before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Many positions set here are replaced by PositionControls. The panels
        /// panelDistance, panelAverages, panelDuration, panelBrightnessValue, panelGainValue and
        /// panelMLocEditor only lend their position and size to the controls the constructor
        /// creates.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panelInputSensor = new System.Windows.Forms.Panel();
            this.labelInputSensorID = new System.Windows.Forms.Label();
            this.buttonInputSensorInfo = new System.Windows.Forms.Button();
            this.textInputSensorID = new System.Windows.Forms.TextBox();
            this.panelAccelerometer = new System.Windows.Forms.Panel();
            this.buttonAccelerometerInfo = new System.Windows.Forms.Button();
            this.labelAccelerometerID = new System.Windows.Forms.Label();
            this.textAccelerometerID = new System.Windows.Forms.TextBox();
            this.panelCamera = new System.Windows.Forms.Panel();
            this.panelCamConfig = new System.Windows.Forms.Panel();
            this.panelRightCam = new System.Windows.Forms.Panel();
            this.panelLeftCam = new System.Windows.Forms.Panel();
            this.panelStOlap = new System.Windows.Forms.Panel();
            this.panelResponseWindow = new System.Windows.Forms.Panel();
            this.labelResponseWindowType = new System.Windows.Forms.Label();
            this.buttonResponseWindowInfo = new System.Windows.Forms.Button();
            this.comboResponseWindowType = new System.Windows.Forms.ComboBox();
            this.panelInput2 = new System.Windows.Forms.Panel();
            this.checkBoxEnableRefAccel = new System.Windows.Forms.CheckBox();
            this.checkBoxWideFormat = new System.Windows.Forms.CheckBox();
            this.comboAlgGain = new System.Windows.Forms.ComboBox();
            this.labelAverages = new System.Windows.Forms.Label();
            this.panelGainValue = new System.Windows.Forms.Panel();
            this.panelDuration = new System.Windows.Forms.Panel();
            this.panelBrightnessValue = new System.Windows.Forms.Panel();
            this.labelDuration = new System.Windows.Forms.Label();
            this.labelBrightness = new System.Windows.Forms.Label();
            this.labelGain = new System.Windows.Forms.Label();
            this.panelBrightness = new System.Windows.Forms.Panel();
            this.panelGain = new System.Windows.Forms.Panel();
            this.comboBoxRotation = new System.Windows.Forms.ComboBox();
            this.labelImageRotation = new System.Windows.Forms.Label();
            this.labelFramerate = new System.Windows.Forms.Label();
            this.labelFramerateValue = new System.Windows.Forms.Label();
            this.labelFrameSizeValue = new System.Windows.Forms.Label();
            this.panelResponseConfiguration = new System.Windows.Forms.Panel();
            this.labelResponseConfiguration = new System.Windows.Forms.Label();
            this.labelFrameSize = new System.Windows.Forms.Label();
            this.panelAverages = new System.Windows.Forms.Panel();
            this.comboFmax = new System.Windows.Forms.ComboBox();
            this.labelFmax = new System.Windows.Forms.Label();
            this.panelInputWindow = new System.Windows.Forms.Panel();
            this.labelInputWindowType = new System.Windows.Forms.Label();
            this.buttonInputWindowInfo = new System.Windows.Forms.Button();
            this.comboInputWindowType = new System.Windows.Forms.ComboBox();
            this.labelOperationalDenominator = new System.Windows.Forms.Label();
            this.comboOperationalDenominator = new System.Windows.Forms.ComboBox();
            this.panelMeasLocs = new System.Windows.Forms.Panel();
            this.panelMeasLocsHeader = new System.Windows.Forms.Panel();
            this.labelMeasLocs = new System.Windows.Forms.Label();
            this.panelMLocEditor = new System.Windows.Forms.Panel();
            this.panelHierarchy = new System.Windows.Forms.Panel();
            this.panelHierarchyHeader = new System.Windows.Forms.Panel();
            this.labelHierarchy = new System.Windows.Forms.Label();
            this.labelModalNode = new System.Windows.Forms.Label();
            this.labelModalNodeName = new System.Windows.Forms.Label();
            this.labelAsset = new System.Windows.Forms.Label();
            this.labelAssetName = new System.Windows.Forms.Label();
            this.buttonHierarchy = new System.Windows.Forms.Button();
            this.panelInput = new System.Windows.Forms.Panel();
            this.labelInputModeValue = new System.Windows.Forms.Label();
            this.comboAcquisitionType = new System.Windows.Forms.ComboBox();
            this.labelInputMode = new System.Windows.Forms.Label();
            this.comboFocalLength = new System.Windows.Forms.ComboBox();
            this.panelDistance = new System.Windows.Forms.Panel();
            this.labelAcquisitionType = new System.Windows.Forms.Label();
            this.comboDistanceUnits = new System.Windows.Forms.ComboBox();
            this.labelFocalLength = new System.Windows.Forms.Label();
            this.panelConfigurationProperties = new System.Windows.Forms.Panel();
            this.labelConfigurationProperties = new System.Windows.Forms.Label();
            this.labelDistance = new System.Windows.Forms.Label();
            this.labelSpacerInput = new System.Windows.Forms.Label();
            this.splitRightVert = new System.Windows.Forms.SplitContainer();
            this.panelImage = new System.Windows.Forms.Panel();
            this.labelCenterImage = new System.Windows.Forms.Label();
            this.labelFullImage = new System.Windows.Forms.Label();
            this.panelBotRightToolbar = new System.Windows.Forms.Panel();
            this.labelHelp = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panelInputSensor.SuspendLayout();
            this.panelAccelerometer.SuspendLayout();
            this.panelCamera.SuspendLayout();
            this.panelResponseWindow.SuspendLayout();
            this.panelInput2.SuspendLayout();
            this.panelResponseConfiguration.SuspendLayout();
            this.panelInputWindow.SuspendLayout();
            this.panelMeasLocs.SuspendLayout();
            this.panelMeasLocsHeader.SuspendLayout();
            this.panelHierarchy.SuspendLayout();
            this.panelHierarchyHeader.SuspendLayout();
            this.panelInput.SuspendLayout();
            this.panelConfigurationProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitRightVert)).BeginInit();
            this.splitRightVert.Panel1.SuspendLayout();
            this.splitRightVert.Panel2.SuspendLayout();
            this.splitRightVert.SuspendLayout();
            this.panelImage.SuspendLayout();
            this.panelBotRightToolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AutoScroll = true;
            this.splitContainer1.Panel1.Controls.Add(this.panelInputSensor);
            this.splitContainer1.Panel1.Controls.Add(this.panelAccelerometer);
            this.splitContainer1.Panel1.Controls.Add(this.panelCamera);
            this.splitContainer1.Panel1.Controls.Add(this.panelResponseWindow);
            this.splitContainer1.Panel1.Controls.Add(this.panelInput2);
            this.splitContainer1.Panel1.Controls.Add(this.panelInputWindow);
            this.splitContainer1.Panel1.Controls.Add(this.panelMeasLocs);
            this.splitContainer1.Panel1.Controls.Add(this.panelHierarchy);
            this.splitContainer1.Panel1.Controls.Add(this.panelInput);
            this.splitContainer1.Panel1.Controls.Add(this.labelSpacerInput);
            this.splitContainer1.Panel1MinSize = 0;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.splitContainer1.Panel2.Controls.Add(this.splitRightVert);
            this.splitContainer1.Panel2MinSize = 0;
            this.splitContainer1.Size = new System.Drawing.Size(1092, 729);
            this.splitContainer1.SplitterDistance = 364;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 1;
            // 
            // panelInputSensor
            // 
            this.panelInputSensor.Controls.Add(this.labelInputSensorID);
            this.panelInputSensor.Controls.Add(this.buttonInputSensorInfo);
            this.panelInputSensor.Controls.Add(this.textInputSensorID);
            this.panelInputSensor.Location = new System.Drawing.Point(0, 189);
            this.panelInputSensor.Name = "panelInputSensor";
            this.panelInputSensor.Size = new System.Drawing.Size(347, 31);
            this.panelInputSensor.TabIndex = 58;
            // 
            // labelInputSensorID
            // 
            this.labelInputSensorID.AutoSize = true;
            this.labelInputSensorID.Location = new System.Drawing.Point(18, 8);
            this.labelInputSensorID.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelInputSensorID.Name = "labelInputSensorID";
            this.labelInputSensorID.Size = new System.Drawing.Size(90, 15);
            this.labelInputSensorID.TabIndex = 0;
            this.labelInputSensorID.Text = "Input Sensor ID:";
            // 
            // buttonInputSensorInfo
            // 
            this.buttonInputSensorInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonInputSensorInfo.Location = new System.Drawing.Point(276, 5);
            this.buttonInputSensorInfo.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonInputSensorInfo.Name = "buttonInputSensorInfo";
            this.buttonInputSensorInfo.Size = new System.Drawing.Size(41, 23);
            this.buttonInputSensorInfo.TabIndex = 7;
            this.buttonInputSensorInfo.Text = "...";
            this.buttonInputSensorInfo.UseVisualStyleBackColor = true;
            this.buttonInputSensorInfo.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            this.buttonInputSensorInfo.Click += new System.EventHandler(this.buttonInputSensorInfo_Click);
            // 
            // textInputSensorID
            // 
            this.textInputSensorID.Location = new System.Drawing.Point(173, 5);
            this.textInputSensorID.Margin = new System.Windows.Forms.Padding(4);
            this.textInputSensorID.Name = "textInputSensorID";
            this.textInputSensorID.Size = new System.Drawing.Size(98, 23);
            this.textInputSensorID.TabIndex = 38;
            // 
            // panelAccelerometer
            // 
            this.panelAccelerometer.Controls.Add(this.buttonAccelerometerInfo);
            this.panelAccelerometer.Controls.Add(this.labelAccelerometerID);
            this.panelAccelerometer.Controls.Add(this.textAccelerometerID);
            this.panelAccelerometer.Location = new System.Drawing.Point(0, 552);
            this.panelAccelerometer.Name = "panelAccelerometer";
            this.panelAccelerometer.Size = new System.Drawing.Size(347, 34);
            this.panelAccelerometer.TabIndex = 0;
            // 
            // buttonAccelerometerInfo
            // 
            this.buttonAccelerometerInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonAccelerometerInfo.Location = new System.Drawing.Point(275, 6);
            this.buttonAccelerometerInfo.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonAccelerometerInfo.Name = "buttonAccelerometerInfo";
            this.buttonAccelerometerInfo.Size = new System.Drawing.Size(41, 23);
            this.buttonAccelerometerInfo.TabIndex = 47;
            this.buttonAccelerometerInfo.Text = "...";
            this.buttonAccelerometerInfo.UseVisualStyleBackColor = true;
            this.buttonAccelerometerInfo.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            this.buttonAccelerometerInfo.Click += new System.EventHandler(this.buttonAccelerometerInfo_Click);
            // 
            // labelAccelerometerID
            // 
            this.labelAccelerometerID.AutoSize = true;
            this.labelAccelerometerID.Location = new System.Drawing.Point(17, 9);
            this.labelAccelerometerID.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAccelerometerID.Name = "labelAccelerometerID";
            this.labelAccelerometerID.Size = new System.Drawing.Size(101, 15);
            this.labelAccelerometerID.TabIndex = 46;
            this.labelAccelerometerID.Text = "Accelerometer ID:";
            // 
            // textAccelerometerID
            // 
            this.textAccelerometerID.Location = new System.Drawing.Point(172, 6);
            this.textAccelerometerID.Margin = new System.Windows.Forms.Padding(4);
            this.textAccelerometerID.Name = "textAccelerometerID";
            this.textAccelerometerID.Size = new System.Drawing.Size(98, 23);
            this.textAccelerometerID.TabIndex = 48;
            this.textAccelerometerID.Text = "Acc";
            // 
            // panelCamera
            // 
            this.panelCamera.Controls.Add(this.panelCamConfig);
            this.panelCamera.Controls.Add(this.panelRightCam);
            this.panelCamera.Controls.Add(this.panelLeftCam);
            this.panelCamera.Controls.Add(this.panelStOlap);
            this.panelCamera.Location = new System.Drawing.Point(0, 3);
            this.panelCamera.Name = "panelCamera";
            this.panelCamera.Size = new System.Drawing.Size(347, 38);
            this.panelCamera.TabIndex = 38;
            // 
            // panelCamConfig
            // 
            this.panelCamConfig.Location = new System.Drawing.Point(87, 7);
            this.panelCamConfig.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelCamConfig.Name = "panelCamConfig";
            this.panelCamConfig.Size = new System.Drawing.Size(24, 24);
            this.panelCamConfig.TabIndex = 34;
            // 
            // panelRightCam
            // 
            this.panelRightCam.Location = new System.Drawing.Point(208, 7);
            this.panelRightCam.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelRightCam.Name = "panelRightCam";
            this.panelRightCam.Size = new System.Drawing.Size(24, 24);
            this.panelRightCam.TabIndex = 37;
            // 
            // panelLeftCam
            // 
            this.panelLeftCam.Location = new System.Drawing.Point(136, 7);
            this.panelLeftCam.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelLeftCam.Name = "panelLeftCam";
            this.panelLeftCam.Size = new System.Drawing.Size(24, 24);
            this.panelLeftCam.TabIndex = 35;
            // 
            // panelStOlap
            // 
            this.panelStOlap.Location = new System.Drawing.Point(172, 7);
            this.panelStOlap.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelStOlap.Name = "panelStOlap";
            this.panelStOlap.Size = new System.Drawing.Size(24, 24);
            this.panelStOlap.TabIndex = 36;
            // 
            // panelResponseWindow
            // 
            this.panelResponseWindow.Controls.Add(this.labelResponseWindowType);
            this.panelResponseWindow.Controls.Add(this.buttonResponseWindowInfo);
            this.panelResponseWindow.Controls.Add(this.comboResponseWindowType);
            this.panelResponseWindow.Location = new System.Drawing.Point(0, 585);
            this.panelResponseWindow.Name = "panelResponseWindow";
            this.panelResponseWindow.Size = new System.Drawing.Size(347, 34);
            this.panelResponseWindow.TabIndex = 2;
            // 
            // labelResponseWindowType
            // 
            this.labelResponseWindowType.AutoSize = true;
            this.labelResponseWindowType.Location = new System.Drawing.Point(18, 8);
            this.labelResponseWindowType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelResponseWindowType.Name = "labelResponseWindowType";
            this.labelResponseWindowType.Size = new System.Drawing.Size(135, 15);
            this.labelResponseWindowType.TabIndex = 49;
            this.labelResponseWindowType.Text = "Response Window Type:";
            // 
            // buttonResponseWindowInfo
            // 
            this.buttonResponseWindowInfo.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonResponseWindowInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonResponseWindowInfo.Location = new System.Drawing.Point(276, 5);
            this.buttonResponseWindowInfo.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonResponseWindowInfo.Name = "buttonResponseWindowInfo";
            this.buttonResponseWindowInfo.Size = new System.Drawing.Size(41, 23);
            this.buttonResponseWindowInfo.TabIndex = 50;
            this.buttonResponseWindowInfo.Text = "...";
            this.buttonResponseWindowInfo.UseVisualStyleBackColor = false;
            this.buttonResponseWindowInfo.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            this.buttonResponseWindowInfo.Click += new System.EventHandler(this.buttonResponseWindowInfo_Click);
            // 
            // comboResponseWindowType
            // 
            this.comboResponseWindowType.FormattingEnabled = true;
            this.comboResponseWindowType.Location = new System.Drawing.Point(173, 5);
            this.comboResponseWindowType.Margin = new System.Windows.Forms.Padding(4);
            this.comboResponseWindowType.Name = "comboResponseWindowType";
            this.comboResponseWindowType.Size = new System.Drawing.Size(98, 23);
            this.comboResponseWindowType.TabIndex = 51;
            this.comboResponseWindowType.SelectedIndexChanged += new System.EventHandler(this.comboResponseWindowType_SelectedIndexChanged);
            this.comboResponseWindowType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboResponseWindowType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
            // 
            // panelInput2
            // 
            this.panelInput2.Controls.Add(this.checkBoxEnableRefAccel);
            this.panelInput2.Controls.Add(this.checkBoxWideFormat);
            this.panelInput2.Controls.Add(this.comboAlgGain);
            this.panelInput2.Controls.Add(this.labelAverages);
            this.panelInput2.Controls.Add(this.panelGainValue);
            this.panelInput2.Controls.Add(this.panelDuration);
            this.panelInput2.Controls.Add(this.panelBrightnessValue);
            this.panelInput2.Controls.Add(this.labelDuration);
            this.panelInput2.Controls.Add(this.labelBrightness);
            this.panelInput2.Controls.Add(this.labelGain);
            this.panelInput2.Controls.Add(this.panelBrightness);
            this.panelInput2.Controls.Add(this.panelGain);
            this.panelInput2.Controls.Add(this.comboBoxRotation);
            this.panelInput2.Controls.Add(this.labelImageRotation);
            this.panelInput2.Controls.Add(this.labelFramerate);
            this.panelInput2.Controls.Add(this.labelFramerateValue);
            this.panelInput2.Controls.Add(this.labelFrameSizeValue);
            this.panelInput2.Controls.Add(this.panelResponseConfiguration);
            this.panelInput2.Controls.Add(this.labelFrameSize);
            this.panelInput2.Controls.Add(this.panelAverages);
            this.panelInput2.Controls.Add(this.comboFmax);
            this.panelInput2.Controls.Add(this.labelFmax);
            this.panelInput2.Location = new System.Drawing.Point(0, 274);
            this.panelInput2.Name = "panelInput2";
            this.panelInput2.Size = new System.Drawing.Size(347, 272);
            this.panelInput2.TabIndex = 3;
            // 
            // checkBoxEnableRefAccel
            // 
            this.checkBoxEnableRefAccel.AutoSize = true;
            this.checkBoxEnableRefAccel.Location = new System.Drawing.Point(18, 252);
            this.checkBoxEnableRefAccel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.checkBoxEnableRefAccel.Name = "checkBoxEnableRefAccel";
            this.checkBoxEnableRefAccel.Size = new System.Drawing.Size(196, 19);
            this.checkBoxEnableRefAccel.TabIndex = 52;
            this.checkBoxEnableRefAccel.Text = "Enable Reference Accelerometer";
            this.checkBoxEnableRefAccel.UseVisualStyleBackColor = true;
            this.checkBoxEnableRefAccel.CheckedChanged += new System.EventHandler(this.checkBoxEnableRefAccel_CheckedChanged);
            // 
            // checkBoxWideFormat
            // 
            this.checkBoxWideFormat.AutoSize = true;
            this.checkBoxWideFormat.Location = new System.Drawing.Point(268, 87);
            this.checkBoxWideFormat.Name = "checkBoxWideFormat";
            this.checkBoxWideFormat.Size = new System.Drawing.Size(53, 19);
            this.checkBoxWideFormat.TabIndex = 95;
            this.checkBoxWideFormat.Text = "Wide";
            this.checkBoxWideFormat.UseVisualStyleBackColor = true;
            this.checkBoxWideFormat.CheckedChanged += new System.EventHandler(this.checkBoxWideFormat_CheckedChanged);
            // 
            // comboAlgGain
            // 
            this.comboAlgGain.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboAlgGain.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAlgGain.FormattingEnabled = true;
            this.comboAlgGain.Items.AddRange(new object[] {
            "None",
            "Low",
            "High"});
            this.comboAlgGain.Location = new System.Drawing.Point(173, 164);
            this.comboAlgGain.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.comboAlgGain.Name = "comboAlgGain";
            this.comboAlgGain.Size = new System.Drawing.Size(144, 24);
            this.comboAlgGain.TabIndex = 94;
            this.comboAlgGain.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
            this.comboAlgGain.SelectedIndexChanged += new System.EventHandler(this.comboAlgGain_SelectedIndexChanged);
            // 
            // labelAverages
            // 
            this.labelAverages.AutoSize = true;
            this.labelAverages.Location = new System.Drawing.Point(18, 8);
            this.labelAverages.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAverages.Name = "labelAverages";
            this.labelAverages.Size = new System.Drawing.Size(54, 15);
            this.labelAverages.TabIndex = 2;
            this.labelAverages.Text = "Samples:";
            // 
            // panelGainValue
            // 
            this.panelGainValue.Location = new System.Drawing.Point(276, 164);
            this.panelGainValue.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelGainValue.Name = "panelGainValue";
            this.panelGainValue.Size = new System.Drawing.Size(41, 23);
            this.panelGainValue.TabIndex = 2;
            // 
            // panelDuration
            // 
            this.panelDuration.Location = new System.Drawing.Point(173, 110);
            this.panelDuration.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelDuration.Name = "panelDuration";
            this.panelDuration.Size = new System.Drawing.Size(144, 23);
            this.panelDuration.TabIndex = 0;
            // 
            // panelBrightnessValue
            // 
            this.panelBrightnessValue.Location = new System.Drawing.Point(276, 137);
            this.panelBrightnessValue.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelBrightnessValue.Name = "panelBrightnessValue";
            this.panelBrightnessValue.Size = new System.Drawing.Size(41, 23);
            this.panelBrightnessValue.TabIndex = 1;
            // 
            // labelDuration
            // 
            this.labelDuration.AutoSize = true;
            this.labelDuration.Location = new System.Drawing.Point(18, 113);
            this.labelDuration.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDuration.Name = "labelDuration";
            this.labelDuration.Size = new System.Drawing.Size(84, 15);
            this.labelDuration.TabIndex = 0;
            this.labelDuration.Text = "Duration (sec):";
            // 
            // labelBrightness
            // 
            this.labelBrightness.AutoSize = true;
            this.labelBrightness.Location = new System.Drawing.Point(18, 140);
            this.labelBrightness.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelBrightness.Name = "labelBrightness";
            this.labelBrightness.Size = new System.Drawing.Size(86, 15);
            this.labelBrightness.TabIndex = 0;
            this.labelBrightness.Text = "Brightness (%):";
            // 
            // labelGain
            // 
            this.labelGain.AutoSize = true;
            this.labelGain.Location = new System.Drawing.Point(18, 167);
            this.labelGain.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelGain.Name = "labelGain";
            this.labelGain.Size = new System.Drawing.Size(59, 15);
            this.labelGain.TabIndex = 0;
            this.labelGain.Text = "Gain (dB):";
            // 
            // panelBrightness
            // 
            this.panelBrightness.Location = new System.Drawing.Point(173, 137);
            this.panelBrightness.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelBrightness.Name = "panelBrightness";
            this.panelBrightness.Size = new System.Drawing.Size(93, 23);
            this.panelBrightness.TabIndex = 0;
            // 
            // panelGain
            // 
            this.panelGain.Location = new System.Drawing.Point(173, 164);
            this.panelGain.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelGain.Name = "panelGain";
            this.panelGain.Size = new System.Drawing.Size(93, 23);
            this.panelGain.TabIndex = 0;
            // 
            // comboBoxRotation
            // 
            this.comboBoxRotation.FormattingEnabled = true;
            this.comboBoxRotation.Items.AddRange(new object[] {
            "None",
            "90 Degrees CW",
            "180 Degrees",
            "90 Degrees CCW"});
            this.comboBoxRotation.Location = new System.Drawing.Point(173, 191);
            this.comboBoxRotation.Margin = new System.Windows.Forms.Padding(4);
            this.comboBoxRotation.Name = "comboBoxRotation";
            this.comboBoxRotation.Size = new System.Drawing.Size(144, 23);
            this.comboBoxRotation.TabIndex = 15;
            this.comboBoxRotation.SelectedIndexChanged += new System.EventHandler(this.comboBoxRotation_SelectedIndexChanged);
            this.comboBoxRotation.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboBoxRotation.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
            // 
            // labelImageRotation
            // 
            this.labelImageRotation.AutoSize = true;
            this.labelImageRotation.Location = new System.Drawing.Point(18, 194);
            this.labelImageRotation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelImageRotation.Name = "labelImageRotation";
            this.labelImageRotation.Size = new System.Drawing.Size(91, 15);
            this.labelImageRotation.TabIndex = 0;
            this.labelImageRotation.Text = "Image Rotation:";
            // 
            // labelFramerate
            // 
            this.labelFramerate.AutoSize = true;
            this.labelFramerate.Location = new System.Drawing.Point(32, 62);
            this.labelFramerate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFramerate.Name = "labelFramerate";
            this.labelFramerate.Size = new System.Drawing.Size(90, 15);
            this.labelFramerate.TabIndex = 0;
            this.labelFramerate.Text = "Framerate (fps):";
            // 
            // labelFramerateValue
            // 
            this.labelFramerateValue.AutoEllipsis = true;
            this.labelFramerateValue.Location = new System.Drawing.Point(170, 62);
            this.labelFramerateValue.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFramerateValue.Name = "labelFramerateValue";
            this.labelFramerateValue.Size = new System.Drawing.Size(90, 15);
            this.labelFramerateValue.TabIndex = 0;
            // 
            // labelFrameSizeValue
            // 
            this.labelFrameSizeValue.AutoEllipsis = true;
            this.labelFrameSizeValue.Location = new System.Drawing.Point(170, 89);
            this.labelFrameSizeValue.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFrameSizeValue.Name = "labelFrameSizeValue";
            this.labelFrameSizeValue.Size = new System.Drawing.Size(90, 15);
            this.labelFrameSizeValue.TabIndex = 44;
            // 
            // panelResponseConfiguration
            // 
            this.panelResponseConfiguration.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelResponseConfiguration.Controls.Add(this.labelResponseConfiguration);
            this.panelResponseConfiguration.Location = new System.Drawing.Point(9, 223);
            this.panelResponseConfiguration.Margin = new System.Windows.Forms.Padding(4);
            this.panelResponseConfiguration.Name = "panelResponseConfiguration";
            this.panelResponseConfiguration.Size = new System.Drawing.Size(310, 23);
            this.panelResponseConfiguration.TabIndex = 1;
            // 
            // labelResponseConfiguration
            // 
            this.labelResponseConfiguration.AutoSize = true;
            this.labelResponseConfiguration.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.labelResponseConfiguration.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelResponseConfiguration.Location = new System.Drawing.Point(4, 3);
            this.labelResponseConfiguration.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelResponseConfiguration.Name = "labelResponseConfiguration";
            this.labelResponseConfiguration.Size = new System.Drawing.Size(139, 15);
            this.labelResponseConfiguration.TabIndex = 0;
            this.labelResponseConfiguration.Text = "Response Configuration";
            // 
            // labelFrameSize
            // 
            this.labelFrameSize.AutoSize = true;
            this.labelFrameSize.Location = new System.Drawing.Point(32, 89);
            this.labelFrameSize.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFrameSize.Name = "labelFrameSize";
            this.labelFrameSize.Size = new System.Drawing.Size(102, 15);
            this.labelFrameSize.TabIndex = 45;
            this.labelFrameSize.Text = "Frame Size (WxH):";
            // 
            // panelAverages
            // 
            this.panelAverages.Location = new System.Drawing.Point(173, 5);
            this.panelAverages.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelAverages.Name = "panelAverages";
            this.panelAverages.Size = new System.Drawing.Size(144, 23);
            this.panelAverages.TabIndex = 3;
            // 
            // comboFmax
            // 
            this.comboFmax.FormattingEnabled = true;
            this.comboFmax.Location = new System.Drawing.Point(173, 31);
            this.comboFmax.Margin = new System.Windows.Forms.Padding(4);
            this.comboFmax.Name = "comboFmax";
            this.comboFmax.Size = new System.Drawing.Size(144, 23);
            this.comboFmax.TabIndex = 43;
            this.comboFmax.SelectedIndexChanged += new System.EventHandler(this.comboFmax_SelectedIndexChanged);
            this.comboFmax.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboFmax.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
            // 
            // labelFmax
            // 
            this.labelFmax.AutoSize = true;
            this.labelFmax.Location = new System.Drawing.Point(18, 35);
            this.labelFmax.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFmax.Name = "labelFmax";
            this.labelFmax.Size = new System.Drawing.Size(63, 15);
            this.labelFmax.TabIndex = 42;
            this.labelFmax.Text = "Fmax (Hz):";
            // 
            // panelInputWindow
            // 
            this.panelInputWindow.Controls.Add(this.labelInputWindowType);
            this.panelInputWindow.Controls.Add(this.buttonInputWindowInfo);
            this.panelInputWindow.Controls.Add(this.comboInputWindowType);
            this.panelInputWindow.Controls.Add(this.labelOperationalDenominator);
            this.panelInputWindow.Controls.Add(this.comboOperationalDenominator);
            this.panelInputWindow.Location = new System.Drawing.Point(0, 234);
            this.panelInputWindow.Name = "panelInputWindow";
            this.panelInputWindow.Size = new System.Drawing.Size(347, 31);
            this.panelInputWindow.TabIndex = 4;
            // 
            // labelInputWindowType
            // 
            this.labelInputWindowType.AutoSize = true;
            this.labelInputWindowType.Location = new System.Drawing.Point(18, 7);
            this.labelInputWindowType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelInputWindowType.Name = "labelInputWindowType";
            this.labelInputWindowType.Size = new System.Drawing.Size(113, 15);
            this.labelInputWindowType.TabIndex = 39;
            this.labelInputWindowType.Text = "Input Window Type:";
            // 
            // buttonInputWindowInfo
            // 
            this.buttonInputWindowInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonInputWindowInfo.Location = new System.Drawing.Point(277, 4);
            this.buttonInputWindowInfo.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonInputWindowInfo.Name = "buttonInputWindowInfo";
            this.buttonInputWindowInfo.Size = new System.Drawing.Size(41, 23);
            this.buttonInputWindowInfo.TabIndex = 40;
            this.buttonInputWindowInfo.Text = "...";
            this.buttonInputWindowInfo.UseVisualStyleBackColor = true;
            this.buttonInputWindowInfo.EnabledChanged += new System.EventHandler(this.button_EnabledChanged);
            this.buttonInputWindowInfo.Click += new System.EventHandler(this.buttonInputWindowInfo_Click);
            // 
            // comboInputWindowType
            // 
            this.comboInputWindowType.FormattingEnabled = true;
            this.comboInputWindowType.Location = new System.Drawing.Point(173, 4);
            this.comboInputWindowType.Margin = new System.Windows.Forms.Padding(4);
            this.comboInputWindowType.Name = "comboInputWindowType";
            this.comboInputWindowType.Size = new System.Drawing.Size(98, 23);
            this.comboInputWindowType.TabIndex = 41;
            this.comboInputWindowType.SelectedIndexChanged += new System.EventHandler(this.comboInputWindowType_SelectedIndexChanged);
            this.comboInputWindowType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboInputWindowType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
            // 
            // labelOperationalDenominator
            // 
            this.labelOperationalDenominator.AutoSize = true;
            this.labelOperationalDenominator.Location = new System.Drawing.Point(18, 7);
            this.labelOperationalDenominator.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelOperationalDenominator.Name = "labelOperationalDenominator";
            this.labelOperationalDenominator.Size = new System.Drawing.Size(80, 15);
            this.labelOperationalDenominator.TabIndex = 42;
            this.labelOperationalDenominator.Text = "Denominator:";
            // 
            // comboOperationalDenominator
            // 
            this.comboOperationalDenominator.FormattingEnabled = true;
            this.comboOperationalDenominator.Location = new System.Drawing.Point(173, 4);
            this.comboOperationalDenominator.Margin = new System.Windows.Forms.Padding(4);
            this.comboOperationalDenominator.Name = "comboOperationalDenominator";
            this.comboOperationalDenominator.Size = new System.Drawing.Size(144, 23);
            this.comboOperationalDenominator.TabIndex = 43;
            this.comboOperationalDenominator.SelectedIndexChanged += new System.EventHandler(this.comboOperationalDenominator_SelectedIndexChanged);
            this.comboOperationalDenominator.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboOperationalDenominator.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
            // 
            // panelMeasLocs
            // 
            this.panelMeasLocs.Controls.Add(this.panelMeasLocsHeader);
            this.panelMeasLocs.Controls.Add(this.panelMLocEditor);
            this.panelMeasLocs.Location = new System.Drawing.Point(0, 621);
            this.panelMeasLocs.Name = "panelMeasLocs";
            this.panelMeasLocs.Size = new System.Drawing.Size(347, 119);
            this.panelMeasLocs.TabIndex = 1;
            // 
            // panelMeasLocsHeader
            // 
            this.panelMeasLocsHeader.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelMeasLocsHeader.Controls.Add(this.labelMeasLocs);
            this.panelMeasLocsHeader.Location = new System.Drawing.Point(9, 4);
            this.panelMeasLocsHeader.Margin = new System.Windows.Forms.Padding(4);
            this.panelMeasLocsHeader.Name = "panelMeasLocsHeader";
            this.panelMeasLocsHeader.Size = new System.Drawing.Size(310, 23);
            this.panelMeasLocsHeader.TabIndex = 2;
            // 
            // labelMeasLocs
            // 
            this.labelMeasLocs.AutoSize = true;
            this.labelMeasLocs.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.labelMeasLocs.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelMeasLocs.Location = new System.Drawing.Point(4, 3);
            this.labelMeasLocs.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMeasLocs.Name = "labelMeasLocs";
            this.labelMeasLocs.Size = new System.Drawing.Size(140, 15);
            this.labelMeasLocs.TabIndex = 0;
            this.labelMeasLocs.Text = "Measurement Locations";
            // 
            // panelMLocEditor
            // 
            this.panelMLocEditor.Location = new System.Drawing.Point(4, 33);
            this.panelMLocEditor.Name = "panelMLocEditor";
            this.panelMLocEditor.Size = new System.Drawing.Size(343, 75);
            this.panelMLocEditor.TabIndex = 56;
            // 
            // panelHierarchy
            // 
            this.panelHierarchy.Controls.Add(this.panelHierarchyHeader);
            this.panelHierarchy.Controls.Add(this.labelModalNode);
            this.panelHierarchy.Controls.Add(this.labelModalNodeName);
            this.panelHierarchy.Controls.Add(this.labelAsset);
            this.panelHierarchy.Controls.Add(this.labelAssetName);
            this.panelHierarchy.Controls.Add(this.buttonHierarchy);
            this.panelHierarchy.Location = new System.Drawing.Point(0, 621);
            this.panelHierarchy.Name = "panelHierarchy";
            this.panelHierarchy.Size = new System.Drawing.Size(347, 119);
            this.panelHierarchy.TabIndex = 1;
            // 
            // panelHierarchyHeader
            // 
            this.panelHierarchyHeader.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelHierarchyHeader.Controls.Add(this.labelHierarchy);
            this.panelHierarchyHeader.Location = new System.Drawing.Point(9, 4);
            this.panelHierarchyHeader.Margin = new System.Windows.Forms.Padding(4);
            this.panelHierarchyHeader.Name = "panelHierarchyHeader";
            this.panelHierarchyHeader.Size = new System.Drawing.Size(310, 23);
            this.panelHierarchyHeader.TabIndex = 2;
            // 
            // labelHierarchy
            // 
            this.labelHierarchy.AutoSize = true;
            this.labelHierarchy.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.labelHierarchy.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelHierarchy.Location = new System.Drawing.Point(4, 3);
            this.labelHierarchy.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelHierarchy.Name = "labelHierarchy";
            this.labelHierarchy.Size = new System.Drawing.Size(61, 15);
            this.labelHierarchy.TabIndex = 0;
            this.labelHierarchy.Text = "Hierarchy";
            // 
            // labelModalNode
            // 
            this.labelModalNode.AutoSize = true;
            this.labelModalNode.Location = new System.Drawing.Point(18, 8);
            this.labelModalNode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelModalNode.Name = "labelModalNode";
            this.labelModalNode.Size = new System.Drawing.Size(99, 15);
            this.labelModalNode.TabIndex = 49;
            this.labelModalNode.Text = "Modal Container:";
            // 
            // labelModalNodeName
            // 
            this.labelModalNodeName.AutoSize = true;
            this.labelModalNodeName.Location = new System.Drawing.Point(173, 8);
            this.labelModalNodeName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelModalNodeName.Name = "labelModalNodeName";
            this.labelModalNodeName.Size = new System.Drawing.Size(12, 15);
            this.labelModalNodeName.TabIndex = 49;
            this.labelModalNodeName.Text = "-";
            // 
            // labelAsset
            // 
            this.labelAsset.AutoSize = true;
            this.labelAsset.Location = new System.Drawing.Point(18, 8);
            this.labelAsset.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAsset.Name = "labelAsset";
            this.labelAsset.Size = new System.Drawing.Size(38, 15);
            this.labelAsset.TabIndex = 49;
            this.labelAsset.Text = "Asset:";
            // 
            // labelAssetName
            // 
            this.labelAssetName.AutoSize = true;
            this.labelAssetName.Location = new System.Drawing.Point(173, 8);
            this.labelAssetName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAssetName.Name = "labelAssetName";
            this.labelAssetName.Size = new System.Drawing.Size(12, 15);
            this.labelAssetName.TabIndex = 49;
            this.labelAssetName.Text = "-";
            // 
            // buttonHierarchy
            // 
            this.buttonHierarchy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonHierarchy.Location = new System.Drawing.Point(173, 147);
            this.buttonHierarchy.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonHierarchy.Name = "buttonHierarchy";
            this.buttonHierarchy.Size = new System.Drawing.Size(70, 25);
            this.buttonHierarchy.TabIndex = 7;
            this.buttonHierarchy.Text = "Change...";
            this.buttonHierarchy.UseVisualStyleBackColor = true;
            this.buttonHierarchy.Click += new System.EventHandler(this.buttonHierarchy_Click);
            // 
            // panelInput
            // 
            this.panelInput.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelInput.Controls.Add(this.labelInputModeValue);
            this.panelInput.Controls.Add(this.comboAcquisitionType);
            this.panelInput.Controls.Add(this.labelInputMode);
            this.panelInput.Controls.Add(this.comboFocalLength);
            this.panelInput.Controls.Add(this.panelDistance);
            this.panelInput.Controls.Add(this.labelAcquisitionType);
            this.panelInput.Controls.Add(this.comboDistanceUnits);
            this.panelInput.Controls.Add(this.labelFocalLength);
            this.panelInput.Controls.Add(this.panelConfigurationProperties);
            this.panelInput.Controls.Add(this.labelDistance);
            this.panelInput.Location = new System.Drawing.Point(0, 42);
            this.panelInput.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelInput.Name = "panelInput";
            this.panelInput.Size = new System.Drawing.Size(347, 139);
            this.panelInput.TabIndex = 0;
            // 
            // labelInputModeValue
            // 
            this.labelInputModeValue.AutoSize = true;
            this.labelInputModeValue.Location = new System.Drawing.Point(170, 122);
            this.labelInputModeValue.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelInputModeValue.Name = "labelInputModeValue";
            this.labelInputModeValue.Size = new System.Drawing.Size(38, 15);
            this.labelInputModeValue.TabIndex = 57;
            this.labelInputModeValue.Text = "Mode";
            // 
            // comboAcquisitionType
            // 
            this.comboAcquisitionType.FormattingEnabled = true;
            this.comboAcquisitionType.Items.AddRange(new object[] {
            "XY (Single Camera)",
            "XYZ (Dual Camera)"});
            this.comboAcquisitionType.Location = new System.Drawing.Point(173, 91);
            this.comboAcquisitionType.Margin = new System.Windows.Forms.Padding(4);
            this.comboAcquisitionType.Name = "comboAcquisitionType";
            this.comboAcquisitionType.Size = new System.Drawing.Size(144, 23);
            this.comboAcquisitionType.TabIndex = 55;
            this.comboAcquisitionType.SelectedIndexChanged += new System.EventHandler(this.comboAcquisitionType_SelectedIndexChanged);
            this.comboAcquisitionType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboAcquisitionType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
            // 
            // labelInputMode
            // 
            this.labelInputMode.AutoSize = true;
            this.labelInputMode.Location = new System.Drawing.Point(18, 122);
            this.labelInputMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelInputMode.Name = "labelInputMode";
            this.labelInputMode.Size = new System.Drawing.Size(72, 15);
            this.labelInputMode.TabIndex = 36;
            this.labelInputMode.Text = "Input Mode:";
            // 
            // comboFocalLength
            // 
            this.comboFocalLength.FormattingEnabled = true;
            this.comboFocalLength.Location = new System.Drawing.Point(173, 64);
            this.comboFocalLength.Margin = new System.Windows.Forms.Padding(4);
            this.comboFocalLength.Name = "comboFocalLength";
            this.comboFocalLength.Size = new System.Drawing.Size(144, 23);
            this.comboFocalLength.TabIndex = 28;
            this.comboFocalLength.SelectedIndexChanged += new System.EventHandler(this.comboFocalLength_SelectedIndexChanged);
            this.comboFocalLength.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboFocalLength.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
            // 
            // panelDistance
            // 
            this.panelDistance.Location = new System.Drawing.Point(173, 37);
            this.panelDistance.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.panelDistance.Name = "panelDistance";
            this.panelDistance.Size = new System.Drawing.Size(97, 23);
            this.panelDistance.TabIndex = 1;
            // 
            // labelAcquisitionType
            // 
            this.labelAcquisitionType.AutoSize = true;
            this.labelAcquisitionType.Location = new System.Drawing.Point(18, 95);
            this.labelAcquisitionType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAcquisitionType.Name = "labelAcquisitionType";
            this.labelAcquisitionType.Size = new System.Drawing.Size(98, 15);
            this.labelAcquisitionType.TabIndex = 0;
            this.labelAcquisitionType.Text = "Acquisition Type:";
            // 
            // comboDistanceUnits
            // 
            this.comboDistanceUnits.FormattingEnabled = true;
            this.comboDistanceUnits.Items.AddRange(new object[] {
            "ft",
            "m"});
            this.comboDistanceUnits.Location = new System.Drawing.Point(276, 37);
            this.comboDistanceUnits.Margin = new System.Windows.Forms.Padding(4);
            this.comboDistanceUnits.Name = "comboDistanceUnits";
            this.comboDistanceUnits.Size = new System.Drawing.Size(42, 23);
            this.comboDistanceUnits.TabIndex = 3;
            this.comboDistanceUnits.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboDistanceUnits.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
            // 
            // labelFocalLength
            // 
            this.labelFocalLength.AutoSize = true;
            this.labelFocalLength.Location = new System.Drawing.Point(18, 68);
            this.labelFocalLength.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelFocalLength.Name = "labelFocalLength";
            this.labelFocalLength.Size = new System.Drawing.Size(111, 15);
            this.labelFocalLength.TabIndex = 0;
            this.labelFocalLength.Text = "Focal Length (mm):";
            // 
            // panelConfigurationProperties
            // 
            this.panelConfigurationProperties.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelConfigurationProperties.Controls.Add(this.labelConfigurationProperties);
            this.panelConfigurationProperties.Location = new System.Drawing.Point(9, 5);
            this.panelConfigurationProperties.Margin = new System.Windows.Forms.Padding(4);
            this.panelConfigurationProperties.Name = "panelConfigurationProperties";
            this.panelConfigurationProperties.Size = new System.Drawing.Size(310, 23);
            this.panelConfigurationProperties.TabIndex = 0;
            // 
            // labelConfigurationProperties
            // 
            this.labelConfigurationProperties.AutoSize = true;
            this.labelConfigurationProperties.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.labelConfigurationProperties.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelConfigurationProperties.Location = new System.Drawing.Point(4, 3);
            this.labelConfigurationProperties.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelConfigurationProperties.Name = "labelConfigurationProperties";
            this.labelConfigurationProperties.Size = new System.Drawing.Size(125, 15);
            this.labelConfigurationProperties.TabIndex = 0;
            this.labelConfigurationProperties.Text = "Recording Properties";
            // 
            // labelDistance
            // 
            this.labelDistance.AutoSize = true;
            this.labelDistance.Location = new System.Drawing.Point(18, 41);
            this.labelDistance.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDistance.Name = "labelDistance";
            this.labelDistance.Size = new System.Drawing.Size(96, 15);
            this.labelDistance.TabIndex = 0;
            this.labelDistance.Text = "Default Distance:";
            // 
            // labelSpacerInput
            // 
            this.labelSpacerInput.BackColor = System.Drawing.SystemColors.ControlLight;
            this.labelSpacerInput.Location = new System.Drawing.Point(6, 747);
            this.labelSpacerInput.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelSpacerInput.Name = "labelSpacerInput";
            this.labelSpacerInput.Size = new System.Drawing.Size(69, 15);
            this.labelSpacerInput.TabIndex = 26;
            // 
            // splitRightVert
            // 
            this.splitRightVert.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitRightVert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitRightVert.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitRightVert.IsSplitterFixed = true;
            this.splitRightVert.Location = new System.Drawing.Point(0, 0);
            this.splitRightVert.Name = "splitRightVert";
            this.splitRightVert.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitRightVert.Panel1
            // 
            this.splitRightVert.Panel1.BackColor = System.Drawing.Color.AliceBlue;
            this.splitRightVert.Panel1.Controls.Add(this.panelImage);
            // 
            // splitRightVert.Panel2
            // 
            this.splitRightVert.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitRightVert.Panel2.Controls.Add(this.panelBotRightToolbar);
            this.splitRightVert.Size = new System.Drawing.Size(727, 729);
            this.splitRightVert.SplitterDistance = 679;
            this.splitRightVert.TabIndex = 1;
            // 
            // panelImage
            // 
            this.panelImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImage.Controls.Add(this.labelCenterImage);
            this.panelImage.Controls.Add(this.labelFullImage);
            this.panelImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelImage.Location = new System.Drawing.Point(0, 0);
            this.panelImage.Name = "panelImage";
            this.panelImage.Size = new System.Drawing.Size(727, 679);
            this.panelImage.TabIndex = 0;
            this.panelImage.Resize += new System.EventHandler(this.panelImage_Resize);
            // 
            // labelCenterImage
            // 
            this.labelCenterImage.Location = new System.Drawing.Point(199, 91);
            this.labelCenterImage.Name = "labelCenterImage";
            this.labelCenterImage.Size = new System.Drawing.Size(323, 41);
            this.labelCenterImage.TabIndex = 1;
            this.labelCenterImage.Text = "Connected Cameras Inconsistent With Acquisition Type";
            this.labelCenterImage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelFullImage
            // 
            this.labelFullImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelFullImage.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFullImage.Location = new System.Drawing.Point(0, 0);
            this.labelFullImage.Name = "labelFullImage";
            this.labelFullImage.Size = new System.Drawing.Size(727, 679);
            this.labelFullImage.TabIndex = 0;
            this.labelFullImage.Text = "No Camera Connected";
            this.labelFullImage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelBotRightToolbar
            // 
            this.panelBotRightToolbar.Controls.Add(this.labelHelp);
            this.panelBotRightToolbar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBotRightToolbar.Location = new System.Drawing.Point(0, 0);
            this.panelBotRightToolbar.Name = "panelBotRightToolbar";
            this.panelBotRightToolbar.Size = new System.Drawing.Size(727, 46);
            this.panelBotRightToolbar.TabIndex = 0;
            this.panelBotRightToolbar.Resize += new System.EventHandler(this.panelBotRightToolbar_Resize);
            // 
            // labelHelp
            // 
            this.labelHelp.AutoSize = true;
            this.labelHelp.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHelp.Location = new System.Drawing.Point(197, 15);
            this.labelHelp.Name = "labelHelp";
            this.labelHelp.Size = new System.Drawing.Size(383, 21);
            this.labelHelp.TabIndex = 0;
            this.labelHelp.Text = "Draw measurement locations on camera image above";
            // 
            // Content_Configure
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.splitContainer1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Content_Configure";
            this.Size = new System.Drawing.Size(1092, 729);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panelInputSensor.ResumeLayout(false);
            this.panelInputSensor.PerformLayout();
            this.panelAccelerometer.ResumeLayout(false);
            this.panelAccelerometer.PerformLayout();
            this.panelCamera.ResumeLayout(false);
            this.panelResponseWindow.ResumeLayout(false);
            this.panelResponseWindow.PerformLayout();
            this.panelInput2.ResumeLayout(false);
            this.panelInput2.PerformLayout();
            this.panelResponseConfiguration.ResumeLayout(false);
            this.panelResponseConfiguration.PerformLayout();
            this.panelInputWindow.ResumeLayout(false);
            this.panelInputWindow.PerformLayout();
            this.panelMeasLocs.ResumeLayout(false);
            this.panelMeasLocsHeader.ResumeLayout(false);
            this.panelMeasLocsHeader.PerformLayout();
            this.panelHierarchy.ResumeLayout(false);
            this.panelHierarchy.PerformLayout();
            this.panelHierarchyHeader.ResumeLayout(false);
            this.panelHierarchyHeader.PerformLayout();
            this.panelInput.ResumeLayout(false);
            this.panelInput.PerformLayout();
            this.panelConfigurationProperties.ResumeLayout(false);
            this.panelConfigurationProperties.PerformLayout();
            this.splitRightVert.Panel1.ResumeLayout(false);
            this.splitRightVert.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitRightVert)).EndInit();
            this.splitRightVert.ResumeLayout(false);
            this.panelImage.ResumeLayout(false);
            this.panelBotRightToolbar.ResumeLayout(false);
            this.panelBotRightToolbar.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Owns the designer's tooltip and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panelInput;
        private System.Windows.Forms.ComboBox comboResponseWindowType;
        private System.Windows.Forms.Label labelResponseWindowType;
        private System.Windows.Forms.Label labelModalNode;
        private System.Windows.Forms.Label labelModalNodeName;
        private System.Windows.Forms.Label labelAssetName;
        private System.Windows.Forms.Label labelAsset;
        private System.Windows.Forms.Button buttonResponseWindowInfo;
        private System.Windows.Forms.Label labelFrameSizeValue;
        private System.Windows.Forms.Label labelFrameSize;
        private System.Windows.Forms.ComboBox comboFmax;
        private System.Windows.Forms.Label labelFmax;
        private System.Windows.Forms.Panel panelAverages;
        private System.Windows.Forms.Label labelAverages;
        private System.Windows.Forms.ComboBox comboInputWindowType;
        private System.Windows.Forms.ComboBox comboOperationalDenominator;
        private System.Windows.Forms.Label labelInputWindowType;
        private System.Windows.Forms.Label labelOperationalDenominator;
        private System.Windows.Forms.Button buttonInputWindowInfo;
        private System.Windows.Forms.TextBox textInputSensorID;
        private System.Windows.Forms.Label labelInputMode;
        private System.Windows.Forms.Panel panelCamConfig;
        private System.Windows.Forms.Panel panelResponseConfiguration;
        private System.Windows.Forms.Label labelResponseConfiguration;
        private System.Windows.Forms.ComboBox comboFocalLength;
        private System.Windows.Forms.Label labelSpacerInput;
        private System.Windows.Forms.Panel panelDistance;
        private System.Windows.Forms.Label labelFramerateValue;
        private System.Windows.Forms.Label labelFramerate;
        private System.Windows.Forms.Label labelInputSensorID;
        private System.Windows.Forms.Label labelImageRotation;
        private System.Windows.Forms.ComboBox comboBoxRotation;
        private System.Windows.Forms.Label labelAcquisitionType;
        private System.Windows.Forms.Panel panelGain;
        private System.Windows.Forms.Panel panelBrightness;
        private System.Windows.Forms.Label labelGain;
        private System.Windows.Forms.Label labelBrightness;
        private System.Windows.Forms.Label labelDuration;
        private System.Windows.Forms.Panel panelDuration;
        private System.Windows.Forms.Button buttonInputSensorInfo;
        private System.Windows.Forms.Button buttonHierarchy;
        private System.Windows.Forms.ComboBox comboDistanceUnits;
        private System.Windows.Forms.Label labelFocalLength;
        private System.Windows.Forms.Panel panelConfigurationProperties;
        private System.Windows.Forms.Label labelConfigurationProperties;
        private System.Windows.Forms.Label labelDistance;
        private System.Windows.Forms.Panel panelImage;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox comboAcquisitionType;
        private System.Windows.Forms.Panel panelGainValue;
        private System.Windows.Forms.Panel panelBrightnessValue;
        private System.Windows.Forms.Panel panelMLocEditor;
        private System.Windows.Forms.Label labelFullImage;
        private System.Windows.Forms.Label labelCenterImage;
        private System.Windows.Forms.SplitContainer splitRightVert;
        private System.Windows.Forms.Panel panelBotRightToolbar;
        private System.Windows.Forms.Panel panelMeasLocsHeader;
        private System.Windows.Forms.Label labelMeasLocs;
        private System.Windows.Forms.Panel panelMeasLocs;
        private System.Windows.Forms.Panel panelHierarchyHeader;
        private System.Windows.Forms.Label labelHierarchy;
        private System.Windows.Forms.Panel panelHierarchy;
        private System.Windows.Forms.Panel panelResponseWindow;
        private System.Windows.Forms.Panel panelInput2;
        private System.Windows.Forms.Panel panelInputWindow;
        private System.Windows.Forms.Label labelInputModeValue;
        private System.Windows.Forms.Panel panelRightCam;
        private System.Windows.Forms.Panel panelStOlap;
        private System.Windows.Forms.Panel panelLeftCam;
        private System.Windows.Forms.Panel panelCamera;
        private System.Windows.Forms.Label labelHelp;
        private System.Windows.Forms.ComboBox comboAlgGain;
        private System.Windows.Forms.CheckBox checkBoxWideFormat;
        private System.Windows.Forms.Panel panelInputSensor;
        private System.Windows.Forms.Panel panelAccelerometer;
        private System.Windows.Forms.CheckBox checkBoxEnableRefAccel;
        private System.Windows.Forms.Button buttonAccelerometerInfo;
        private System.Windows.Forms.Label labelAccelerometerID;
        private System.Windows.Forms.TextBox textAccelerometerID;
    }
}
