/*
 * Builds the image viewer. It creates an ImageZoomPan in code to show the image, binds an
 * AnnotationContainer to it, and adds a long row of toolbar buttons made by ImageProvider, each
 * wired to a click or option handler with a tooltip. Events from the zoom-pan, the annotation
 * container, the threshold container and the SegmentedObjectManager singleton are routed to
 * handlers on this control. The caller's ROI and plot-refresh delegates are shared with the
 * zoom-pan. The app ID and touch flag decide which optional controls exist and how they behave.
 * Order matters: the zoom-pan must exist before the container that receives it, the zoom-reset and
 * pan buttons before the pan-mode block that rewires them, and every button before the
 * controls-created flag is raised.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using QUAVIREX.Segmentation;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Common.SharedObjects;
using LorraRex;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraPrinting;
using System.Linq.Expressions;
using QUAVIREX.Shared.Controls.Properties;
using DevExpress.XtraBars;
using Emgu.CV.Structure;
using Emgu.CV;
using static System.Windows.Forms.LinkLabel;
using Point = System.Drawing.Point;

namespace QUAVIREX.Shared.Controls {
    public partial class ImageControl : UserControl {
        // Local members.
        private int _lastLowLightPercentage = 50;
        /// <summary>
        /// Feature switches that all start true. Of these, this constructor assigns only
        /// _allowStandardAmpl, from the app ID check further down; the rest keep these defaults
        /// here.
        /// </summary>
        private bool _showImageControls = true;
        private bool _allowPlotAnnotations = true;
        private bool _allowDateTimeAnnotations = true;
        private bool _allowMetrologyAnnotations = true;
        private bool _allowSpectrumPlots = true;
        private bool _allowOrbitPlots = true;
        private bool _allowTransPlots = true;
        private bool _allowShaftRois = true;
        private bool _allowTransRois = true;
        private bool _recAllowSpectra = true;
        private bool _recAllowOrbits = true;
        /// <summary>
        /// Starts true, but both branches of the acquisition app ID check below overwrite it, so
        /// this initial value never survives construction.
        /// </summary>
        private bool _allowStandardAmpl = true;

        // For distinguishing between HQ and Basler W640 win app.
        private string _appID = string.Empty;

        // Default region sense.
        private enRegionSegmentSense _regionDefaultSense = enRegionSegmentSense.Exclusive;

        // This color added for alignment awareness.
        private Color _alignOvlyColor = Color.Yellow;

        /// <summary>
        /// logger is shared with the zoom-pan, the annotation container and the extended buttons.
        /// roiDefinedHandler and refreshPlots are stored and passed on unchanged to the zoom-pan.
        /// appID enables app-specific controls. touchUIMode is passed to every ImageProvider build
        /// call and also sets the low-light slider size and the gesture listeners.
        /// </summary>
        public ImageControl(QUAVIREX_log logger, ROIDefinedDelegate roiDefinedHandler, RefreshPlotsDelegate refreshPlots,
            string appID, bool touchUIMode = false) {
            // Must be assigned before ImageZoomPan is created, because that constructor receives
            // this field; moving the assignment later would hand it whatever the field held before
            // rather than the logger argument.
            _logger = logger;
            // appID is compared two ways below: case-insensitively against a fixed literal for the
            // pan-mode and crop controls, and with == (ordinal, case-sensitive) against resource
            // strings for the transient amplification button. A differently cased ID can therefore
            // pass the first test but fail the second.
            _appID = appID;

            // Runs before anything below, so designer-made members exist before the code here
            // configures them and adds to Controls.
            InitializeComponent();

            // Created in code rather than by the designer, so its placement, size and starting
            // zoom are set by hand here, and it only joins the control once added to Controls
            // below.
            imageZoomPan = new ImageZoomPan(_logger);
            imageZoomPan.BackColor = System.Drawing.SystemColors.ControlLightLight;
            imageZoomPan.Location = new System.Drawing.Point(266, 77);
            imageZoomPan.Margin = new System.Windows.Forms.Padding(4);
            imageZoomPan.Name = "imageZoomPan";
            imageZoomPan.RotateMode = System.Drawing.RotateFlipType.RotateNoneFlipNone;
            imageZoomPan.Size = new System.Drawing.Size(401, 319);
            imageZoomPan.TabIndex = 1;
            imageZoomPan.ZoomIndex = 0;

            // Added directly to this UserControl's Controls collection, so its fixed location is
            // measured from the control itself.
            Controls.Add(imageZoomPan);

            // Factory for every toolbar button and separator below. The numeric arguments passed
            // to it are handed over unchanged and are not interpreted in this constructor.
            _imageProvider = new ImageProvider();

            // Attach event handlers.
            _roiDefined = roiDefinedHandler;
            // Both delegates are kept in fields and are also given to the zoom-pan a few lines
            // below, so ROI definitions and plot-refresh requests from either object reach the
            // same caller code.
            _refreshPlots = refreshPlots;

            _touchUIMode = touchUIMode;
            // Touch mode is copied onto the zoom-pan so that it and this control agree on input
            // handling.
            imageZoomPan.TouchUIMode = touchUIMode;

            BackColorChanged += new System.EventHandler(ImageControl_BackColorChanged);

            // Zoom-pan notifications about the visible image rectangle and about annotation and
            // region-segment creation are routed to handlers on this control.
            imageZoomPan.VisibleImageRectangleChanged += new ImageZoomPan.VisibleImageRectangleChangedHandler(ImageZoomPan_VisibleImageRectangleChanged);
            imageZoomPan.AnnotationCreateChanged += new ImageZoomPan.AnnotationCreateChangedHandler(ImageZoomPan_AnnotationCreateChanged);
            imageZoomPan.RegionSegmentCreateChanged += new ImageZoomPan.RegionSegmentCreateChangedHandler(ImageZoomPan_RegionSegmentCreateChanged);

            // Initialize ROI mode.
            imageZoomPan.RoiMode = enROIMode.None;
            // With RoiMode None and no redraw, the zoom-pan starts with no ROI being drawn until
            // something changes the mode.
            imageZoomPan.RoiRedraw = false;
            imageZoomPan.RoiDefinedHandler = _roiDefined;
            imageZoomPan.RefreshPlotsHandler = _refreshPlots;
            // A back-reference that lets the zoom-pan reach this control directly, in addition to
            // the events it raises.
            imageZoomPan.ParentImageControl = this;

            // New call to watch distance marker click/drag motion in armed, but not add, state. 05/02/2024.
            imageZoomPan.DistanceMarkerDragAction += new ImageZoomPan.DistanceMarkerDragActionHandler(ImageZoomPan_DistanceMarkerDragAction);

            // Invoke the annotation container.
            _annotationContainer = new AnnotationContainer(_logger, imageZoomPan, appID, null, this, _touchUIMode);

            // The container built just above receives the zoom-pan, the app ID, a null argument,
            // this control and the touch flag, so it has to be built after the zoom-pan exists.
            // Its annotation and ROI events are all handled by methods on this control.
            _annotationContainer.AnnotationsEditChanged += new AnnotationContainer.AnnotationsEditChangedHandler(_annotationContainer_AnnotationsEditChanged);
            _annotationContainer.ActiveAnnotationChanged += new AnnotationContainer.ActiveAnnotationChangedHandler(_annotationContainer_ActiveAnnotationChanged);
            _annotationContainer.AnnotationsChanged += new AnnotationContainer.AnnotationsChangedHandler(_annotationContainer_AnnotationsChanged);
            _annotationContainer.RoiHiddenChanged += new AnnotationContainer.RoiChangedHandler(_annotationContainer_RoiHiddenChanged);

            // Rescale and paste notifications from the container also come back here, alongside
            // the edit and change events above.
            _annotationContainer.RoiDataRescaled += new AnnotationContainer.RoiDataRescaledHandler(_annotationContainer_RoiDataRescaled);
            _annotationContainer.AnnotationPasted += new AnnotationContainer.AnnotationPastedHandler(_annotationContainer_AnnotationPasted);

            // Region editing, region changes and the active segment each have their own handler,
            // separate from the annotation events.
            _annotationContainer.RegionEditChanged += new AnnotationContainer.RegionEditChangedHandler(_annotationContainer_RegionEditChanged);
            _annotationContainer.RegionChanged += new AnnotationContainer.RegionChangedHandler(_annotationContainer_RegionChanged);
            _annotationContainer.RegionActiveSegmentChanged += new AnnotationContainer.RegionActiveSegmentChangedHandler(_annotationContainer_RegionActiveSegmentChanged);

            // Distance-marker events follow the same pattern as the annotation events: edit state,
            // content change and active marker.
            _annotationContainer.DistMarkersEditChanged += new AnnotationContainer.DistMarkersEditChangedHandler(_annotationContainer_DistMarkersEditChanged);
            _annotationContainer.DistMarkersChanged += new AnnotationContainer.DistMarkersChangedHandler(_annotationContainer_DistMarkersChanged);
            _annotationContainer.ActiveDistMarkerChanged += new AnnotationContainer.ActiveDistMarkerChangedHandler(_annotationContainer_ActiveDistMarkerChanged);

            // Watch for SegmentedObject edit state change.
            SegmentedObjectManager.Instance.SegmentedObjectEditActive += new SegmentedObjectManager.SegmentedObjectEditActiveDelegate(
                SegmentedObjectManager_SegObjEditChanged);

            // Handler for toolbar update when multiple ROIs added
            _annotationContainer.RoiAddAllowedChanged += new AnnotationContainer.RoiAddAllowedChangedHandler(_annotationContainer_RoiAddAllowedChanged);
            // The zoom-pan is given the container in the next step, only after every subscription
            // above is in place.
            _annotationContainer.RoiArrayAdded += new AnnotationContainer.RoiArrayAddedHandler(_annotationContainer_RoiArrayAdded);

            // Set annotation container.
            imageZoomPan.AnnotationContainer = _annotationContainer;

            // Zoom in
            buttonZoomIn = _imageProvider.BuildButton(000, 000, 019, enButtonSize.Small, touchUIMode);
            // Each button follows the same pattern: the provider builds it with the touch flag,
            // then it gets one Click handler and a tooltip from resources.
            buttonZoomIn.Click += new System.EventHandler(buttonZoomIn_Click);
            toolTip.SetToolTip(buttonZoomIn, Properties.Resources.ID_ZoomIn);

            // Zoom out
            buttonZoomOut = _imageProvider.BuildButton(001, 001, 020, enButtonSize.Small, touchUIMode);
            buttonZoomOut.Click += new System.EventHandler(buttonZoomOut_Click);
            toolTip.SetToolTip(buttonZoomOut, Properties.Resources.ID_ZoomOut);

            // Zoom=1
            buttonZoomReset = _imageProvider.BuildButton(002, 002, 021, enButtonSize.Small, touchUIMode);
            // Outside the pan-mode block, this handler and resource tooltip stay as set here.
            // Inside it, the same button gets new images and a literal tooltip.
            buttonZoomReset.Click += new System.EventHandler(buttonZoomReset_Click);
            toolTip.SetToolTip(buttonZoomReset, Properties.Resources.ID_ResetZoom);

            // Separator
            separator1 = _imageProvider.BuildSeparator(touchUIMode);

            // PanLeft
            buttonPanLeft = _imageProvider.BuildButton(004, 004, 014, enButtonSize.Small, touchUIMode);
            buttonPanLeft.Click += new System.EventHandler(buttonPanLeft_Click);
            toolTip.SetToolTip(buttonPanLeft, Properties.Resources.ID_PanLeft);

            // PanRight
            buttonPanRight = _imageProvider.BuildButton(005, 005, 015, enButtonSize.Small, touchUIMode);
            buttonPanRight.Click += new System.EventHandler(buttonPanRight_Click);
            toolTip.SetToolTip(buttonPanRight, Properties.Resources.ID_PanRight);

            // PanUp
            buttonPanUp = _imageProvider.BuildButton(006, 006, 016, enButtonSize.Small, touchUIMode);
            buttonPanUp.Click += new System.EventHandler(buttonPanUp_Click);
            toolTip.SetToolTip(buttonPanUp, Properties.Resources.ID_PanUp);

            // PanDown
            buttonPanDown = _imageProvider.BuildButton(007, 007, 017, enButtonSize.Small, touchUIMode);
            buttonPanDown.Click += new System.EventHandler(buttonPanDown_Click);
            toolTip.SetToolTip(buttonPanDown, Properties.Resources.ID_PanDown);

            // Hook up Pan-Tilt button and associated menu. Requires buttonPan and buttonZoomReset instantiated. 05/20/2024.
            if (touchUIMode && appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase)) {
                // Runs only when touch mode is on and the app ID matches case-insensitively.
                // _panModeButtonShown records that the pan-mode button and its menu exist.
                _panModeButtonShown = true;
                // The same OnPanMode handler is passed for both the click and the option action of
                // this button.
                buttonPanMode = _imageProvider.BuildEnableDisableOptionButton(
                    300, 301, 301, 301, 302,
                    OnPanMode,
                    OnPanMode,
                    touchUIMode);

                // Unlike most tooltips here, this one and the reset tooltip below are literal
                // strings, not resources.
                toolTip.SetToolTip(buttonPanMode, "Pan Mode");

                // Set up local pan mode menu and items. 05/20/2024.
                DevExpress.XtraBars.BarAndDockingController.Default.AppearancesBar.ItemsFont = new Font(new FontFamily("Segoe UI"), 18, FontStyle.Regular,
                    GraphicsUnit.Pixel);

                // The font set just before goes on the DevExpress default BarAndDockingController,
                // so it applies to any bar that uses that shared default, not only this menu. The
                // manager is bound to _parentForm as that field stands while the constructor runs.
                barManagerPanMode = new DevExpress.XtraBars.BarManager() {
                    Form = _parentForm,
                    MenuAnimationType = DevExpress.XtraBars.AnimationType.Slide
                };

                popUpMenuPanMode = new DevExpress.XtraBars.PopupMenu(barManagerPanMode);

                // Pan-Tilt starts checked and Image unchecked, so Pan-Tilt is the mode the menu
                // first shows. Each item's Tag repeats its caption.
                barCheckItemPanTilt = new DevExpress.XtraBars.BarCheckItem(barManagerPanMode) {
                    Caption = "Pan-Tilt",
                    Checked = true,
                    Tag = "Pan-Tilt"
                };

                barCheckItemImage = new DevExpress.XtraBars.BarCheckItem(barManagerPanMode) {
                    Caption = "Image",
                    Checked = false,
                    Tag = "Image"
                };

                popUpMenuPanMode.AddItems(new BarItem[] { barCheckItemPanTilt, barCheckItemImage });
                // A single ItemClick handler on the manager receives clicks from both menu items.
                barManagerPanMode.ItemClick += BarManagerPanMode_ItemClick;

                // Register pan mode mouse events (press and hold to continue panning).
                buttonPanLeft.MouseDown += buttonPanLeft_MouseDown;
                // These MouseDown/MouseUp pairs are added only in this branch. Elsewhere the four
                // pan buttons respond to Click alone; here they keep their Click handlers as well.
                buttonPanLeft.MouseUp += buttonPanLeft_MouseUp;

                buttonPanRight.MouseDown += buttonPanRight_MouseDown;
                buttonPanRight.MouseUp += buttonPanRight_MouseUp;

                buttonPanUp.MouseDown += buttonPanUp_MouseDown;
                buttonPanUp.MouseUp += buttonPanUp_MouseUp;

                buttonPanDown.MouseDown += buttonPanDown_MouseDown;
                buttonPanDown.MouseUp += buttonPanDown_MouseUp;

                // Position Reset Pan Mode icon. 05/20/2024.
                buttonZoomReset.UpdateButtonImages(086, 086, 087, enButtonSize.Small, _touchUIMode);
                // The reset button gets new images and is shown Active, and its tooltip is
                // replaced, but its click handler stays buttonZoomReset_Click.
                buttonZoomReset.SetImage(enButtonState.Active);

                toolTip.SetToolTip(buttonZoomReset, "Reset Pan-Tilt");
            }

            // Separator
            separator1A = _imageProvider.BuildSeparator(touchUIMode);

            // LowLight
            buttonLowLight = _imageProvider.BuildEnableDisableButton(142, 140, 143, 141, enButtonSize.Small, touchUIMode);
            // Low light starts showing its Disable image. The separate buttonLowLightDisabled
            // built next uses one image index for all three slots and gets no handler or tooltip
            // in this constructor.
            buttonLowLight.Click += new System.EventHandler(ButtonLowLight_Click);
            buttonLowLight.SetImage(enEnableDisableButtonState.Disable);
            toolTip.SetToolTip(buttonLowLight, Properties.Resources.ID_LowLight);

            // LowLight Disabled
            buttonLowLightDisabled = _imageProvider.BuildButton(144, 144, 144, enButtonSize.Small, touchUIMode);

            // Low Light Slider
            sliderLowLight = new ColorSlider(touchUIMode);

            // The slider covers 0 to 100 and starts hidden. Its value is not set here, so
            // _lastLowLightPercentage is not applied to it at this point.
            sliderLowLight.Location = new Point(000, 003);
            sliderLowLight.Size = new Size(106, 22);
            sliderLowLight.BarInnerColor = Color.LightGray;
            sliderLowLight.BarOuterColor = Color.DarkGray;
            sliderLowLight.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            sliderLowLight.ElapsedOuterColor = Color.FromArgb(062, 120, 179);
            sliderLowLight.ThumbPenColor = Color.FromArgb(075, 075, 075);
            sliderLowLight.ThumbSize = 10;
            sliderLowLight.Minimum = 000;
            sliderLowLight.Maximum = 100;
            sliderLowLight.ValueChanged += new System.EventHandler(SliderLowLight_ValueChanged);
            sliderLowLight.Visible = false;

            // Must stay after the default sizes above, because it overrides them: touch mode uses
            // a 156 by 33 slider with a thumb size of 50 instead of 106 by 22 with 10.
            if (touchUIMode) {
                sliderLowLight.Size = new Size(156, 33);
                sliderLowLight.ThumbSize = 50;
            }

            // Separator.. 
            separator1B = _imageProvider.BuildSeparator(touchUIMode);

            // Distances tool.
            buttonDistances = _imageProvider.BuildEnableDisableExtButton(103, 104, 104, 105, 321, 322, 323, enButtonSize.Small, touchUIMode, this._logger);
            // Extended buttons also receive the logger. Distances starts Inactive.
            buttonDistances.Click += new System.EventHandler(ButtonDistances_Click);
            buttonDistances.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonDistances, Properties.Resources.ID_Distances);

            // Objects tool.
            buttonObjects = _imageProvider.BuildEnableDisableExtButton(371, 372, 372, 373, 374, 375, 376, enButtonSize.Small, touchUIMode, this._logger);
            // Objects is a second extended button built the same way as Distances, and it also
            // starts Inactive.
            buttonObjects.Click += new System.EventHandler(ButtonObjects_Click);
            buttonObjects.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonObjects, Properties.Resources.ID_Objects);

            // Separator
            separator2 = _imageProvider.BuildSeparator(touchUIMode);

            // Grid
            buttonGrid = _imageProvider.BuildEnableDisableOptionButton(035, 036, 036, 037, 295, buttonGrid_Click, buttonGrid_Options, touchUIMode);
            // Grid has separate click and options handlers and starts in the Disable state.
            buttonGrid.SetState(enEnableDisableButtonState.Disable);
            toolTip.SetToolTip(buttonGrid, Properties.Resources.ID_Grid);

            // Saturation
            buttonSaturation = _imageProvider.BuildEnableDisableButton(172, 173, 173, 174, 326, enButtonSize.Small, touchUIMode);
            // Saturation starts showing its Disable image.
            buttonSaturation.Click += new System.EventHandler(buttonSaturation_Click);
            buttonSaturation.SetImage(enEnableDisableButtonState.Disable);
            toolTip.SetToolTip(buttonSaturation, Properties.Resources.ID_Saturation);

            // Separator
            separator3 = _imageProvider.BuildSeparator(touchUIMode);

            // Annotations
            buttonAnnotations = _imageProvider.BuildEnableDisableOptionButton(024, 025, 026, 025, 025, OnAnnotations, OnAnnotations, _touchUIMode);
            // Watch enable/disable image change. 06/01/2024.
            buttonAnnotations.Disable();
            // The annotations button is disabled at start, and the same OnAnnotations handler
            // serves both its click and its option action.
            toolTip.SetToolTip(buttonAnnotations, Properties.Resources.ctx_Annotations);

            // Separator
            separator4 = _imageProvider.BuildSeparator(touchUIMode);

            // Waveform.
            buttonWaveform = _imageProvider.BuildEnableDisableButton(039, 040, 040, 041, enButtonSize.Small, touchUIMode);
            // The six plot buttons (waveform, spectrum, orbit, trend, transient plot and transient
            // path) all start showing their Enable image, while the displayed flags for the plots
            // are cleared further down.
            buttonWaveform.Click += new System.EventHandler(buttonWaveform_Click);
            buttonWaveform.SetImage(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonWaveform, Properties.Resources.ID_WaveformPlot);

            // Spectrum.
            buttonSpectrum = _imageProvider.BuildEnableDisableButton(042, 043, 043, 044, enButtonSize.Small, touchUIMode);
            buttonSpectrum.Click += new System.EventHandler(buttonSpectrum_Click);
            buttonSpectrum.SetImage(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonSpectrum, Properties.Resources.ID_SpectrumPlot);

            // Orbit.
            buttonOrbit = _imageProvider.BuildEnableDisableButton(088, 089, 089, 090, enButtonSize.Small, touchUIMode);
            buttonOrbit.Click += new System.EventHandler(buttonOrbit_Click);
            buttonOrbit.SetImage(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonOrbit, Properties.Resources.ID_OrbitPlot);

            // Trend.
            buttonTrend = _imageProvider.BuildEnableDisableButton(258, 259, 259, 260, enButtonSize.Small, touchUIMode);
            buttonTrend.Click += new System.EventHandler(buttonTrend_Click);
            buttonTrend.SetImage(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonTrend, Properties.Resources.ID_TrendPlot);

            // Transient Plot.
            buttonTransPlot = _imageProvider.BuildEnableDisableButton(188, 189, 189, 190, enButtonSize.Small, touchUIMode);
            buttonTransPlot.Click += new System.EventHandler(buttonTransPlot_Click);
            buttonTransPlot.SetImage(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonTransPlot, Properties.Resources.ID_TransPlot);

            // Transient Path.
            buttonTransPath = _imageProvider.BuildEnableDisableButton(228, 229, 229, 230, enButtonSize.Small, touchUIMode);
            buttonTransPath.Click += new System.EventHandler(buttonTransPath_Click);
            buttonTransPath.SetImage(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonTransPath, Properties.Resources.ID_TransPath);

            // Separator
            separator5 = _imageProvider.BuildSeparator(touchUIMode);

            // ROI Mode
            buttonAcqROI = _imageProvider.BuildEnableDisableButton(049, 050, 051, 038, 226, enButtonSize.Small, touchUIMode);
            // The ROI mode and measurement-location buttons are built from identical image
            // arguments, so they look alike; only their click handlers and tooltips differ.
            buttonAcqROI.Click += new System.EventHandler(buttonAcqROI_Click);
            buttonAcqROI.SetImage(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonAcqROI, Properties.Resources.ID_RoiMode);

            // Measurement Location Mode
            buttonMeasLocs = _imageProvider.BuildEnableDisableButton(049, 050, 051, 038, 226, enButtonSize.Small, touchUIMode);
            buttonMeasLocs.Click += new System.EventHandler(buttonMeasLocs_Click);
            buttonMeasLocs.SetImage(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonMeasLocs, Properties.Resources.ID_MeasLocs);

            // Dropdown for ROI actions. 02/21/2024.
            CreateRoiModeDropdown();

            // Crop mode.
            if (_touchUIMode || appID.Equals("MissionExplorer", StringComparison.InvariantCultureIgnoreCase)) {
                // Crop is created when touch mode is on or the app ID matches, a wider test than
                // the "and" used by the pan-mode block. Otherwise this constructor leaves
                // buttonCrop unassigned.
                buttonCrop = _imageProvider.BuildEnableDisableButton(281, 282, 283, 284, 285, enButtonSize.Small, touchUIMode);
                buttonCrop.Click += new System.EventHandler(buttonCrop_Click);
                buttonCrop.SetImage(enEnableDisableButtonState.Enable);
                toolTip.SetToolTip(buttonCrop, Properties.Resources.ID_CropMode);
            }

            // MotionVectors.
            buttonMotVectOpt = _imageProvider.BuildEnableDisableOptionButton(216, 217, 217, 217, 217, OnMotVectClick, OnMotVectPrefsClick, _touchUIMode);
            // Motion vectors start Inactive. A click goes to OnMotVectClick and the option part
            // goes to OnMotVectPrefsClick.
            buttonMotVectOpt.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonMotVectOpt, Properties.Resources.ID_MotionVectOptions);

            // Separator
            separator6 = _imageProvider.BuildSeparator(touchUIMode);

            // Amplification Region
            buttonAmplificationRegion = _imageProvider.BuildEnableDisableExtButton(097, 098, 098, 099, 181, 319, 320, enButtonSize.Small, touchUIMode, this._logger);
            // The amplification region button starts Inactive, with a single Click handler.
            buttonAmplificationRegion.Click += new System.EventHandler(AmplificationRegion_Click);
            buttonAmplificationRegion.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonAmplificationRegion, Properties.Resources.ID_AmplifyRegion);

            // Separator
            separator7 = _imageProvider.BuildSeparator(touchUIMode);

            // Modify the threshold region.
            buttonAdjustThresholdMapping = _imageProvider.BuildEnableDisableOptionButton(100, 102, 102, 182, 101, OnThresholdClicked, AdjustThresholdMapping_Click, _touchUIMode);
            // The state is set to Enable before Disable() is called, so the button holds the
            // Enable state while disabled. A click goes to OnThresholdClicked and the option part
            // to AdjustThresholdMapping_Click.
            buttonAdjustThresholdMapping.SetState(enEnableDisableButtonState.Enable);
            buttonAdjustThresholdMapping.Disable();
            toolTip.SetToolTip(buttonAdjustThresholdMapping, Properties.Resources.ID_AdjustThresholdMapping);

            // Separator
            separator8 = _imageProvider.BuildSeparator(touchUIMode);

            // Snapshot/clipboard images (use dash as visual indicator of its intended function).
            buttonSaveImage = _imageProvider.BuildEnableDisableOptionButton(128, 129, 130, 356, 129, OnSnapshot, OnSnapshot, touchUIMode);
            // Snapshot starts disabled, with OnSnapshot serving both actions.
            buttonSaveImage.Disable();
            toolTip.SetToolTip(buttonSaveImage, Properties.Resources.ID_ScreenImage);

            // Quick GIF button.
            buttonQuickGif = _imageProvider.BuildButton(386, 388, 387, enButtonSize.Small, touchUIMode); // image strips only: PictureButton has no circular style
            buttonQuickGif.Click += new System.EventHandler(QuickGif_Click);
            // Quick GIF, like the acquisition-browser and return-to-live buttons below, is a plain
            // button that starts showing its Disabled image.
            buttonQuickGif.SetImage(enButtonState.Disabled);
            toolTip.SetToolTip(buttonQuickGif, Properties.Resources.QuickGif);

            // Separator.
            separator9 = _imageProvider.BuildSeparator(touchUIMode);

            // Edit Recording.
            buttonEditRecording = _imageProvider.BuildEnableDisableOptionButton(236, 238, 237, 237, 238, OnButtonEditRecording, OnButtonEditRecording, _touchUIMode);
            // Edit recording gets no state or Disable call here, so it keeps whatever initial
            // state the provider gives it.
            toolTip.SetToolTip(buttonEditRecording, Properties.Resources.ID_EditRecording);

            // Motion Map.
            buttonMotionMap_Uncal = _imageProvider.BuildEnableDisableOptionButton(176, 177, 177, 178, 179, 253, 254, OnMotionMapClick_Uncal, OnMotionMapPrefsRequested_Uncal, _touchUIMode);
            // The four map and alarm buttons below use the overload with seven image arguments and
            // all start Inactive. Each has a separate click handler and preferences handler.
            buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonMotionMap_Uncal, Properties.Resources.ID_MotionMap);

            // Calibrated Motion Map.
            buttonMotionMap = _imageProvider.BuildEnableDisableOptionButton(365, 366, 366, 367, 368, 369, 370, OnMotionMapClick, OnMotionMapPrefsRequested, _touchUIMode);
            buttonMotionMap.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonMotionMap, Properties.Resources.ID_CalMotionMap);

            // Phase Map.
            buttonPhaseMap = _imageProvider.BuildEnableDisableOptionButton(246, 247, 247, 248, 249, 251, 252, OnPhaseMapClick_Uncal, OnPhaseMapPrefsRequested_Uncal, _touchUIMode);
            buttonPhaseMap.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonPhaseMap, Properties.Resources.ID_PhaseMap);

            // Alarm/Overlay (AAA/Anomaly Detection).
            buttonAlarmOverlay = _imageProvider.BuildEnableDisableOptionButton(377, 378, 378, 379, 380, 381, 382, OnAlarmOverlayClick, OnAlarmOverlayPrefsRequested, _touchUIMode);
            buttonAlarmOverlay.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonAlarmOverlay, Properties.Resources.ID_AlarmEval);

            // Filter.
            buttonFilter = _imageProvider.BuildEnableDisableButton(269, 270, 271, 271, 270, enButtonSize.Small, touchUIMode);
            // Filter shows its Enable image but is then disabled.
            buttonFilter.Click += new System.EventHandler(Filter_Click);
            buttonFilter.SetImage(enEnableDisableButtonState.Enable);
            buttonFilter.Disable();
            toolTip.SetToolTip(buttonFilter, Properties.Resources.ID_Filter);

            // Filter wizard.
            buttonFilterWizard = _imageProvider.BuildEnableDisableOptionButton(353, 354, 355, 354, 354, OnFilterWizardClick, OnFilterWizardClick, _touchUIMode);
            // The filter wizard is disabled at start and uses OnFilterWizardClick for both
            // actions.
            buttonFilterWizard.Disable();
            toolTip.SetToolTip(buttonFilterWizard, Properties.Resources.ID_FilterWizard);

            // Separator.
            separator9A = _imageProvider.BuildSeparator(touchUIMode);

            // Acq Browser launch.
            buttonAcqAccel = _imageProvider.BuildButton(383, 385, 384, enButtonSize.Small, touchUIMode); // image strips only: PictureButton has no circular style
            buttonAcqAccel.Click += new System.EventHandler(AcqAccel_Click);
            buttonAcqAccel.SetImage(enButtonState.Disabled);
            toolTip.SetToolTip(buttonAcqAccel, Properties.Resources.AcqAccel);

            // Separator
            separator10 = _imageProvider.BuildSeparator(touchUIMode);

            // Live Motion Amplification.
            buttonLiveMA = _imageProvider.BuildEnableDisableOptionButton(212, 213, 213, 214, 389, OnLiveMAClick, OnLiveMAOptionsRequested, _touchUIMode);
            // Live motion amplification starts in the Enable state and is not disabled here.
            buttonLiveMA.SetState(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonLiveMA, Properties.Resources.ID_LiveMA);

            // Return to live.
            buttonReturnToLive = _imageProvider.BuildButton(183, 184, 185, enButtonSize.Small, touchUIMode); // image strips only: PictureButton has no circular style
            buttonReturnToLive.Click += new System.EventHandler(ReturnToLive_Click);
            buttonReturnToLive.SetImage(enButtonState.Disabled);
            toolTip.SetToolTip(buttonReturnToLive, Properties.Resources.ReturnToLive); // Return to live, not Camera Config.

            // Separator.
            separator11 = _imageProvider.BuildSeparator(touchUIMode);

            // Transient motion amplification button. Different set of MA icons for PG and Basler virtual camera interface. 10/03/2024.
            if (appID == Properties.Resources.appID_Acquisition_PointGrey || appID == Properties.Resources.appID_Acquisition_Basler) {
                // For either acquisition app ID, standard amplification is turned off and
                // OnTransMAOptionsRequested is also used as the click handler, so a click opens
                // options rather than calling OnTransMAClick. Every other app ID keeps standard
                // amplification, with separate click and options handlers and different image
                // arguments.
                _allowStandardAmpl = false;
                buttonTransMA = _imageProvider.BuildEnableDisableOptionButton(212, 213, 213, 214, 208, OnTransMAOptionsRequested, OnTransMAOptionsRequested, _touchUIMode);
            } else {
                _allowStandardAmpl = true;
                buttonTransMA = _imageProvider.BuildEnableDisableOptionButton(209, 210, 210, 211, 208, OnTransMAClick, OnTransMAOptionsRequested, _touchUIMode);
            }

            // Set after the branch so that both variants start Inactive.
            buttonTransMA.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonTransMA, Properties.Resources.ID_Amplification);

            // Separator
            separator12 = _imageProvider.BuildSeparator(touchUIMode);

            // Maximize camera window.
            buttonMaximizeCamera = _imageProvider.BuildEnableDisableButton(220, 221, 221, 222, 223, enButtonSize.Small, touchUIMode);
            // Maximize shows its Enable image but is then disabled.
            buttonMaximizeCamera.Click += new System.EventHandler(MaximizeCameraWindow_Click);
            buttonMaximizeCamera.SetImage(enEnableDisableButtonState.Enable);
            buttonMaximizeCamera.Disable();
            toolTip.SetToolTip(buttonMaximizeCamera, Properties.Resources.ID_MaximizeCameraWindow);

            // Noise Reduction button. 04/14/2024.
            buttonNoiseReduction = _imageProvider.BuildEnableDisableButton(296, 297, 297, 298, 299, enButtonSize.Small, touchUIMode);
            // The noise reduction tooltip is a literal string rather than a resource.
            buttonNoiseReduction.Click += new System.EventHandler(buttonNoiseReduction_Click);
            buttonNoiseReduction.SetImage(enEnableDisableButtonState.Enable);
            toolTip.SetToolTip(buttonNoiseReduction, "Noise Reduction");

            // Alignment Overlay. 06/06/2024.
            buttonAlignOvly = _imageProvider.BuildEnableDisableOptionButton(303, 304, 305, 306, 307, OnAlignOvlyClick, OnAlignOvlyPrefsRequested, _touchUIMode);
            // Alignment overlay starts Inactive. Its drawing color field defaults to yellow.
            buttonAlignOvly.SetState(enEnableDisableButtonState.Inactive);
            toolTip.SetToolTip(buttonAlignOvly, Properties.Resources.ID_AlignOvly);

            // Initialize clipboard (internal use only).
            _localClipboard = new SharedClipboard();
            // The clipboard created here is handed to the zoom-pan as well as kept in this
            // control's field.
            imageZoomPan.LocalClipboard = _localClipboard;

            // Create threshold container
            _thresholdContainer = new ThresholdContainer();
            // Threshold edit-state and change events are handled on this control.
            _thresholdContainer.ThresholdEditChanged += new ThresholdContainer.ThresholdEditChangedHandler(_thresholdContainer_ThresholdEditChanged);
            _thresholdContainer.ThresholdChanged += new ThresholdContainer.ThresholdChangedHandler(_thresholdContainer_ThresholdChanged);

            // No plot window is marked as displayed at start.
            _wfrmDisplayed = false;
            _specDisplayed = false;
            _orbitDisplayed = false;
            _trendDisplayed = false;
            _transDisplayed = false;

            // ROI calculations default to rectangle mode. The controls-created flag raised next is
            // set only after every button above has been built.
            _roiCalculationMode = enROICalculationMode.Rectangle;

            // We are done creating controls.
            _imageControlsCreated = true;

            // Ensure that trim mode starts out as off.
            _trimModeState = false;

            // Ensure that motion map mode starts out as off.
            _motionMapState = false;
            // Each map state is cleared both in a field here and on the zoom-pan, so the two start
            // in agreement; the phase map uses the same pairing below.
            imageZoomPan.MotionMapState = false;
            _motionMapState_Uncal = false;
            imageZoomPan.MotionMapState_Uncal = false;

            // Ensure that phase map mode starts out as off.
            _phaseMapState = false;
            imageZoomPan.PhaseMapState = false;

            // Not external trim, phase/motion maps.
            imageZoomPan.ExternalMapState = false;

            // New touch gesture recognition approach using CircularButton. 02/07/2024.
            if (_touchUIMode) {
                // Handle the gestures on the visible surface. (but not including the bottom tool bar).
                _gestureListenerPIC = new Alteridem.WinTouch.GestureListener(panelImageControls);
                // Two listeners split the touch input: the image-controls panel reports only Pan,
                // while the zoom-pan reports Zoom and Pan to separate handlers.
                _gestureListenerPIC.Pan += new EventHandler<Alteridem.WinTouch.PanEventArgs>(gestureListenerPIC_OnPan);

                _gestureListenerIZP = new Alteridem.WinTouch.GestureListener(imageZoomPan);
                _gestureListenerIZP.Zoom += new EventHandler<Alteridem.WinTouch.ZoomEventArgs>(gestureListenerIZP_OnZoom);
                _gestureListenerIZP.Pan += new EventHandler<Alteridem.WinTouch.PanEventArgs>(gestureListenerIZP_Pan);

                // Enforce left handler to deal with disruption of gesture listener. 02/07/2024.
                imageZoomPan.IgnoreLeftClick = true;
                // Alongside the listeners, the zoom-pan's IgnoreLeftClick flag is set in touch
                // mode, and touch ROIs start inactive.
                _touchRoisActive = false;
            }
        }
    }
}
