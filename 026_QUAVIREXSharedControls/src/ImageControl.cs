using System;
using System.Windows.Forms;
using System.Drawing;

using QUAVIREX.Common;
using QUAVIREX.Calculations;
using LorraRex;
using Hierarchy;
using System.Reflection.Emit;
using DevExpress.XtraBars;
using DevExpress.XtraPrinting;
using DevExpress.XtraCharts;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
	public partial class ImageControl : System.Windows.Forms.UserControl
	{
        // The delegate types of these events are declared in ImageControl.PopupsGesturesAndDesigner.cs (the signatures the raisers and 004/018 handlers use).
		public event RegionChangedHandler AmplifyRegionChanged;
		public event RegionChangedHandler MappingRegionChanged;
		public event RegionChangedHandler MappingRegionUncalChanged;

		public event RegionCreatorClosedHandler RegionCreatorClosed;

		public event DistancesEditChangedHandler DistancesEditChanged;

		public event DistanceMarkerDragActionHandler DistanceMarkerDragAction;

		public event ObjectsChangedHandler ObjectsChanged;

		public event ThresholdChangedHandler ThresholdChanged;

		public event GetThresholdImageHandler NeedThresholdImage;

		public event EditActiveChangedHandler EditActiveChanged;

		public event CreateActiveChangedHandler CreateActiveChanged;

		public event LowLightActiveChangedHandler LowLightActiveChanged;

		public event LowLightPercentageChangedHandler LowLightPercentageChanged;

		public event SaturationActiveChangedHandler SaturationActiveChanged;

		public event LiveMAActiveChangedHandler LiveMAActiveChanged;

		public event TransAmplActiveChangedHandler TransAmplActiveChanged;

		/// <summary>
		/// Transient and live amplification span changes share one delegate and argument type. A
		/// handler can tell them apart only by which event it is attached to.
		/// </summary>
		public event TransAmplSpanChangedHandler TransAmplSpanChanged, LiveAmplSpanChanged;

		public event RoiChangedHandler RoiDataRescaled;

		public event RoiHiddenChangedHandler RoiHiddenChanged;

		public event MotionMapPrefsChangedHandler MotionMapPrefsChanged;

		public event MotionMapPrefsChangedHandler_Uncal MotionMapPrefsChanged_Uncal;

		public event AcqRoisActiveChangedHandler AcqRoisActiveChanged;

		public event MeasLocsActiveChangedHandler MeasLocsActiveChanged;

		public event AnnotationPastedHandler AnnotationPasted;

		/// <summary>
		/// The request events return bool so a handler can report whether the request was accepted.
		/// With more than one subscriber, a plain invocation yields only the last handler's result.
		/// </summary>
		public event TrimRequestHandler TrimRequest;

		public event RotateRequestHandler RotateRequest;

		public event CropRequestHandler CropRequest;

		public event StabilizeRequestHandler StabilizeRequest;

		public event FilterRequestHandler FilterRequest;

		public event FilterWizardRequestHandler FilterWizardRequest;

        public event AlignmentOverlayChangedHandler AlignmentOverlayChanged;

        public event AlignmentOverlayOpacityChangedHandler AlignmentOverlayOpacityChanged;

        public event FrameGeometryChangeHandler FrameGeometryChange;

        /// <summary>
        /// These events carry no sender or arguments. Subscribers get only the notification that
        /// the request happened.
        /// </summary>
        public event SimpleDelegate AccAccelRequest;
        public event SimpleDelegate QuickGifRequest;

        public event NoiseReductionChangedHandler NoiseReductionChanged;

        private System.Windows.Forms.Panel panelRecordPlayback;
		private System.Windows.Forms.Panel panelFeedback;
        private System.Windows.Forms.Panel panelRecActive;
		private System.Windows.Forms.Panel panelImageControls;
		private System.Windows.Forms.ToolTip toolTip;

        private LorraRex.QUAVIREX_log _logger;
        private ImageZoomPan imageZoomPan;
        private ImageProvider _imageProvider;
        protected SharedClipboard _localClipboard;
        private bool _anyEditActive;
        private bool _anyCreateActive;

        // members associated with annotation editing and creation
        private AnnotationContainer _annotationContainer;
        private bool _annotationEditActive;
        private bool _annotationCreateActive;

        // members associated with region editing
        private RegionCreator _regionCreator;
        private RegionCreator_Uncal _regionCreator_Uncal;
        private bool _regionEditActive;
        private enRegionSetType _regionEditType;
        private bool _regionCreateActive;

        // members associated with distance editing
        private DistanceEditor _distMarkerCreator;
        private bool _distanceEditActive;

        // members associated with object editing
        private ObjectEditor _objectEditor;
        private bool _segObjEditActive;

        // members associated with threshold editing
        private ThresholdEditor _thresholdEditor;
        private ThresholdContainer _thresholdContainer;
        private bool _thresholdEditActive;

        // delegate for preferences changed event
        public SharedPreferencesChangedDelegate _spcd;
        public CurrentSegmentsDelegate _csd;

        // related to pan mode selection
        private BarManager barManagerPanMode;
        private PopupMenu popUpMenuPanMode;
        private BarCheckItem barCheckItemPanTilt;
        private BarCheckItem barCheckItemImage;
        private enPanMode _panMode;

        // buttons and button containers on image controls panel
        private PictureButton buttonZoomIn;
        private PictureButton buttonZoomOut;
        private PictureButton buttonZoomReset;         
        private PictureButton separator1;
        private EnableDisableOptionButton buttonPanMode;
        private PictureButton buttonPanLeft;
        private PictureButton buttonPanRight;
        private PictureButton buttonPanUp;
        private PictureButton buttonPanDown;
        private PictureButton separator1A;
        private EnableDisableButton buttonLowLight;
        private PictureButton buttonLowLightDisabled;
        private PictureButton separator1B;
        private EnableDisableExtButton buttonDistances;
        private EnableDisableExtButton buttonObjects;
        private PictureButton separator2;
        private EnableDisableOptionButton buttonGrid;
        private EnableDisableButton buttonSaturation;
        private PictureButton separator3;
        private EnableDisableOptionButton buttonAnnotations;
        private PictureButton separator4;
        private EnableDisableButton buttonWaveform;
        private EnableDisableButton buttonSpectrum;
        private EnableDisableButton buttonOrbit;
        private EnableDisableButton buttonTrend;
        private EnableDisableButton buttonTransPlot;
        private EnableDisableButton buttonTransPath;
        private PictureButton separator5;
        private EnableDisableButton buttonAcqROI;
        private EnableDisableButton buttonMeasLocs;
        private EnableDisableButton buttonCrop;
        private EnableDisableDropDownButton buttonROIMode;
        private EnableDisableOptionButton buttonMotVectOpt;
        private PictureButton separator6;
        private EnableDisableExtButton buttonAmplificationRegion;
        private PictureButton separator7;
        private EnableDisableOptionButton buttonAdjustThresholdMapping;
        private PictureButton separator8;
        private EnableDisableOptionButton buttonSaveImage;
        private PictureButton buttonQuickGif;
        private PictureButton separator9;
        private EnableDisableOptionButton buttonEditRecording;
        private EnableDisableOptionButton buttonMotionMap;
        private EnableDisableOptionButton buttonMotionMap_Uncal;
        private EnableDisableOptionButton buttonPhaseMap;
        private EnableDisableOptionButton buttonAlarmOverlay;
        private EnableDisableButton buttonFilter;
        private EnableDisableOptionButton buttonFilterWizard;
        private PictureButton separator9A;
        private PictureButton buttonAcqAccel;
        private PictureButton separator10;
        private EnableDisableOptionButton buttonLiveMA;
        private PictureButton buttonReturnToLive;
        private PictureButton separator11;
        private EnableDisableOptionButton buttonTransMA;
        private PictureButton separator12;
        private EnableDisableButton buttonMaximizeCamera;
        private EnableDisableButton buttonNoiseReduction;
        private EnableDisableOptionButton buttonAlignOvly;
        private PictureButton separator13;

        // sliders
        private ColorSlider sliderLowLight;

        // region amplification and transient amplification controls
        private TransAmplSpanControl _transAmplSpanControl;

        // control for motion map preferences
        private MotionMapPrefsControl _motionMapPrefsControl;
        private MotionMapPrefsControl_Uncal _motionMapPrefsControl_Uncal;

        // control for changing phase map prefs
        private PhaseMapPrefsControl_Uncal _phaseMapPrefsControl_Uncal;

        // control for changing alarm overlay prefs
        private AlarmOverlayPrefsControl _alarmOverlayPrefsControl;

        // control for motion vector option prefs
        private MotionVectorPrefsControl _motionVectorPrefsControl;

		/// <summary>
		/// This is the only option flag here that starts true. Every other bool field starts false,
		/// so each of those features stays off until it is set.
		/// </summary>
		private bool _centerImageControls = true;

        // for acquisition regions of interest
        private ROIDefinedDelegate _roiDefined;

        // for refreshing plots
        private RefreshPlotsDelegate _refreshPlots;

        // related to drawing of acquisition plots
        private bool _acqRoiStyle;
        private bool _acqCropTouch;

        // related to acquisition regions of interest
        private bool _acqRoisActive;
        private bool _acqRoisEnabled;
        private bool _hideRoiMode;

        // related to measurement locations
        private bool _measLocsActive;

        // delegates for plot display events
        private WaveformDisplayDelegate _onDisplayWaveform;
        private SpectrumDisplayDelegate _onDisplaySpectrum;
        private OrbitDisplayDelegate _onDisplayOrbit;
        private TrendDisplayDelegate _onDisplayTrend;
        private TransientPlotDisplayDelegate _onDisplayTransPlot;
        private PathPlotDisplayDelegate _onDisplayPath;

        // buttons associated with plots
        private bool _wfrmDisplayed;
        private bool _specDisplayed;
        private bool _orbitDisplayed;
        private bool _trendDisplayed;
        private bool _transDisplayed;
        private bool _pathDisplayed;

		/// <summary>
		/// These allow flags default to false, so each feature is disallowed until the owner grants
		/// it. The enable flag beside an allow flag adds a current on or off state, and both must
		/// be true for the control to be usable.
		/// </summary>
		private bool _allowLowLight;				// whether low light adjustment is allowed or not
        private bool _enableLowLight;				// whether low light adjustment is currently allowed or not

        private bool _allowDistances;				// whether distances are allowed or not
        private bool _allowDistanceEditing;			// whether distances can be edited or not

		private bool _allowObjects;					// whether objects are allowed or not
		private bool _allowObjectEditing;			// whether objects can be edited or not

		private bool _allowAnnotations;				// whether annotations are allowed or not
		private bool _allowAnnotationEditing;		// whether annotations can be edited or not
        private bool _allowScaledGridAnnotations;	// whether grid annotations can be scaled or not

		private bool _allowPlots;					// whether plots are allowed or not

		private bool _allowROIMode;					// whether the roi mode button is allowed or not
        private bool _allowTrendPlots;				// whether trend plots are allowed or not

		private bool _allowAI;						// whether to display Ai Selection button or not

        private bool _allowMeasLocs;				// whether measurement locations are allowed or not

		private bool _allowAmplifyRegion;			// whether region amplification is allowed or not
        private bool _allowRegionEditing;           // whether the regions can be edited

		private bool _allowThresholdMapping;		// whether threshold mapping is allowed or not
		private bool _allowThresholdMappingEditing;	// whether mapping thresholds can be edited or not
		private bool _allowRegion;					// whether mapping region is allowed or not

		private bool _allowSaveImage;				// whether saving images is allowed or not
		private bool _enableSaveImage;				// whether button for saving images is currently enabled or not
		private ImageSaveDelegate _gcid;			// delegate for getting captured image data

		private bool _allowQuickGif;				// whether quick gif capture allowed or not
		private bool _enableQuickGif;				// whether button for quick gif capture is enabled or not

		private GetMotionMapCalculatorDelegate_Uncal _gmmcd_Uncal;	// delegate for getting motion map calculator - uncalibrated
		private InitFilterForSpectFreqDelegate _ifsfd;				// delegate for initializing scaling factors for motion maps

		private GetPhaseMapCalculatorDelegate_Uncal _gpmcd;		// delegate for getting phase map calculator
		private GetAlarmOverlayCalculatorDelegate _gaocd;			// delegate for getting alarm overlay calculator

		private GetRecordingPropertiesDelegate _grpd;    // delegate for getting recording properties
			
		private bool _allowEditRecording;		// whether editing recording allowed or not
		private	bool _enableEditRecording;		// whether button for editing motion map is currently active or not
		/// <summary>
		/// This records only whether entering trim mode succeeded. A failed request leaves the
		/// recorded state false.
		/// </summary>
		private bool _trimModeState;			// whether entry into trim mode successful or not

		private bool _allowMotionMap;			// whether motion map is allowed or not
		private	bool _enableMotionMap;			// whether button for motion map is currently active or not
		private MotionMapStateChangeDelegate _mmd;	// delegate for motion map state change
		/// <summary>
		/// Despite the comment, this holds the outcome of entering motion map mode, as set when the
		/// state change is requested.
		/// </summary>
		private bool _motionMapState;		// whether entry into pan control mode successful or not

		private bool _allowMotionMap_Uncal;		// whether motion map is allowed or not
		private	bool _enableMotionMap_Uncal;	// whether button for motion map is currently active or not
		private MotionMapStateChangeDelegate_Uncal _mmd_Uncal;	// delegate for motion map state change
		private bool _motionMapState_Uncal;		// whether entry into pan control mode successful or not

		private bool _allowPhaseMap;			// whether phase map is allowed or not
		private	bool _enablePhaseMap;			// whether button for phase map is currently active or not
		private PhaseMapStateChangeDelegate _pmd;	// delegate for phase map state change
		private bool _phaseMapState;		// whether entry into phase map mode successful or not

		private bool _allowAlarmOverlay;		// whether alarm overlay is allowed or not
		private	bool _enableAlarmOverlay;		// whether button for alarm overlay is currently active or not
		private AlarmOverlayStateChangeDelegate _aoscd;	// delegate for alarm overlay state change
		private bool _alarmOverlayState;	// whether entry into alarm overlay mode successful or not

		private bool _allowFilter;	// whether filter is allowed or not
		private	bool _enableFilter;	// whether button for filter is currently active or not
        private bool _enableFilterWizard;

		private TransAmplUtility _transAmplUtility;		// utility for transient amplification
		private	bool _allowTransAmpl;					// whether transient amplification is allowed or not
        private bool _enableTransAmpl;					// whether transient amplification is currently allowed or not
        private bool _transAmplActive;					// whether transient amplification is active or not
		/// <summary>
		/// These spans start at 0 until a value is assigned.
		/// </summary>
		private int  _transAmplSpan;					// current amplification span value

        private bool _allowAcqAccel;
        private bool _enableAcqAccel;

        private bool _allowLiveMA;                      // whether live magnification allowed or not
        private bool _enableLiveMA;
        private bool _allowReturnToLive;                // whether return to live mode allowed or not
        private bool _enableReturnToLive;
        private ReturnToLiveDelegate _rtld;

        private int _liveAmplSpan;

        private bool _allowMaximizeCamera;
        private bool _enableMaximizeCamera;
        private MaximizeRecordingStateChangeDelegate _mrscd;
        private bool _maximizeCameraState;

        private bool _showAmplSpanSlider;

        private bool _allowMotVectOpts;
        private bool _showMotVectPrefs;

        private bool _enableStabilize;
        private bool _enableTrim;
        private bool _enableRotate;
        private bool _enableCrop;

        private BrightnessChangedDelegate _bcd;
        private int _currentBrightness;

        private StopPlaybackRequestDelegate _stopPlayback;

        // top left frame of image provider in image control space
		private Point _imgScrnTopLeft;

		private const int DEFAULT_ZOOM = 0;
		private const int PAN_FACTOR = 3;
		/// <summary>
		/// The toolbar panel height is 34 pixels in the standard layout and 56 in touch layout. The
		/// 22 extra pixels give larger touch targets.
		/// </summary>
		private const int BASE_IMAGECONTROL_HEIGHT		= 34;		// original height for panelImageControls
		private const int BASE_IMAGECONTROL_HEIGHT_TOUCH	= 56;		// touch height for panelImageControls


		private bool _imageControlsCreated;
		private bool _imageControlsInitialized;

        // roi calculation mode (now that instantaneous click based calculation modes are allowed - mode no longer directly specifies a calculation)
        private enROICalculationMode _roiCalculationMode;
        private AppSettingsShared _appSettingsShared;	// for app specific shared settings

        // whether we are in touch mode or not
        private bool _touchUIMode;
        private bool _touchRoisActive;

        // whether pan mode is currently shown or not
        private bool _panModeButtonShown;



        // gesture listener for picture zoom pan
        private Alteridem.WinTouch.GestureListener _gestureListenerPIC;

        // gesture listener for image zoom pan
        private Alteridem.WinTouch.GestureListener _gestureListenerIZP;

        // motion vectors
        private bool _motionVectorsPossible;                     // whether motion vectors possible or not
        private bool _transROIsPresent;                          // whether any TransROIs defined or not

        // candidates for movement to caller (in order to use event method for ROI creation
        private System.Windows.Forms.Form _parentForm;

        // handling for segmentation
        private bool _isActiveRegionSegment;                    // if segmentation, grid redisplay forced

        // handling of grid display state
        private bool _gridStateValid;                           // state initially invalid

        // handling of saturation
        private bool _saturationActive;                         // set true when saturation button is down

        // previous image width and height
        private ushort _prevImageWidth;
        private ushort _prevImageHeight;

        private bool _skipUpdates;

        // members for the image indexer
        private bool _announceFrameIndex;

        // panel separation
        private const int PANEL_SEP = 5;

        // separator padding for desktop and tablet
        private const int SEP_PAD_DESKTOP = 2;
		private const int SEP_PAD_TABLET = 2;
		
		// button padding for desktop and tablet
        private const int BTN_PAD_DESKTOP = 2;
        private const int BTN_PAD_TABLET = 8;
		
		// pop-up for grid options
		private GridPopup _gridPopup;
		private UpdateGridOptionsDelegate _ugod;

        // member supporting hierarchy between acq roi and mouse clicks
        private bool _blockAcqRoiClicks;

        // hold state of button for defining map region from method
        private bool _defineMapRegFromMotMap;
        private Bitmap _defineMapRegActiveMap;

        // hold state of button for defining map region from method - uncalibrated
        private bool _defineMapRegFromMotMap_Uncal;
        private Bitmap _defineMapRegActiveMap_Uncal;

        // supporting hiding of motion map button click events
        private bool _ignoreMotionMapClick;
        /// <summary>
        /// The previous button state is kept next to each ignore flag, so the state in force before
        /// a click was suppressed is still known.
        /// </summary>
        private enEnableDisableButtonState _prevMotionMapButtonState;

        // supporting hiding of uncalibrated motion map button click events
        private bool _ignoreMotionMapClick_Uncal;
        private enEnableDisableButtonState _prevMotionMapButtonState_Uncal;

        // supporting hiding of phase map button click events
        private bool _ignorePhaseMapClick;
        private enEnableDisableButtonState _prevPhaseMapButtonState;

        // supporting hiding of alarm overlay button click events
        private bool _ignoreAlarmOverlayClick;
        private enEnableDisableButtonState _prevAlarmOverlayButtonState;

        // which amplification is active
        private bool _liveMAActive;

        // used in prevention of reentrant span change handling
        private bool inSpanChanged;

        // to enable noise reduction
        private bool _enableNoiseReduction;
        private bool _allowNoiseReduction;
        private bool _raiseNoiseReductionEvent;

        // alignment overlay controls
        private bool _alignOvlyAllowed;             // allowed frame rate within range and not enough resources               
        /// <summary>
        /// Overlay use depends on both this flag and _alignOvlyAllowed.
        /// </summary>
        private bool _alignOvlyEnabled;             // not already enabled by either config or overlap strategy
        private bool _showAlignOvlyPrefs;           // try to control whether popup visible or not
        private AlignOvlyPrefsPopup _alignOvlyPrefs;

        // preference controls
        private bool _alignOvlyShowEdges;
        private bool _alignOvlyRecolor;

        /// <summary>
        /// This serves the same reentry guard role for alignment overlay changes.
        /// </summary>
        private bool inAlignOvlyChanged;

        private bool _lowLightActive;
        public DeleteObjectAlarmBasisDelegate DeleteObjectAlarmBasisHandler;
        private bool _enableImageClickEvents;
        /// <summary>
        /// This starts at 0, so no zoom limit value is set until one is assigned.
        /// </summary>
        private int _zoomLimiter;

        private System.ComponentModel.IContainer components;

        #region Constructors
        /// <summary>
        /// InitializeComponent runs first, so all designer panels exist before any other member
        /// touches them.
        /// </summary>
        public ImageControl()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

            // gets logger for this ImageControl server
            _logger = QUAVIREXLog.GetQUAVIREXLogger(this.GetType());
        }
		#endregion

		#region Initialization
		#endregion

#if IMAGECONTROL_OLD_DESIGNER // stale copy: Dispose/InitializeComponent are built from ImageControl.PopupsGesturesAndDesigner.cs (this one hooks the missing panelImageControls_Resize)
		#region Overridden Methods
		/// <summary>
		/// Managed members are released only when disposing is true. On the finalizer path they are
		/// left alone, because they may already have been finalized.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components is created first in InitializeComponent and owns the tooltip, so
				// disposing it also disposes the tooltip. It stays null only if
				// InitializeComponent never ran.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base call must always run. It disposes the child controls, including the four
			// panels added in InitializeComponent.
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.panelRecordPlayback = new System.Windows.Forms.Panel();
            this.panelFeedback = new System.Windows.Forms.Panel();
            this.panelRecActive = new System.Windows.Forms.Panel();
            this.panelImageControls = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // panelRecordPlayback
            // 
            this.panelRecordPlayback.BackColor = System.Drawing.Color.Transparent;
            this.panelRecordPlayback.Location = new System.Drawing.Point(0, 222);
            this.panelRecordPlayback.Name = "panelRecordPlayback";
            this.panelRecordPlayback.Size = new System.Drawing.Size(260, 92);
            this.panelRecordPlayback.TabIndex = 8;
            this.panelRecordPlayback.Visible = false;
            // 
            // panelFeedback
            // 
            this.panelFeedback.BackColor = System.Drawing.Color.Transparent;
            this.panelFeedback.Location = new System.Drawing.Point(0, 227);
            this.panelFeedback.Name = "panelFeedback";
            this.panelFeedback.Size = new System.Drawing.Size(260, 56);
            this.panelFeedback.TabIndex = 9;
            this.panelFeedback.Visible = false;
            // 
            // panelRecActive
            // 
            this.panelRecActive.BackColor = System.Drawing.Color.Transparent;
            this.panelRecActive.Location = new System.Drawing.Point(0, 231);
            this.panelRecActive.Name = "panelRecActive";
            this.panelRecActive.Size = new System.Drawing.Size(260, 64);
            this.panelRecActive.TabIndex = 10;
            this.panelRecActive.Visible = false;
            // 
            // panelImageControls
            // 
            this.panelImageControls.BackColor = System.Drawing.Color.Transparent;
            this.panelImageControls.Location = new System.Drawing.Point(0, 225);
            this.panelImageControls.Name = "panelImageControls";
            this.panelImageControls.Size = new System.Drawing.Size(260, 48);
            this.panelImageControls.TabIndex = 11;
            this.panelImageControls.Visible = false;
            this.panelImageControls.Resize += new System.EventHandler(this.panelImageControls_Resize);
            // 
            // ImageControl
            // 
            this.Controls.Add(this.panelRecActive);
            this.Controls.Add(this.panelRecordPlayback);
            this.Controls.Add(this.panelFeedback);
            this.Controls.Add(this.panelImageControls);
            this.Name = "ImageControl";
            this.Size = new System.Drawing.Size(260, 282);
            this.ResumeLayout(false);

		}
		#endregion
#endif
    }
}
