using QUAVIREX.AutoAssetAlarm;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using Alteridem.WinTouch;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;
using System.Drawing.Imaging;
using LorraRex;
using Hierarchy;
using QUAVIREX.Shared.Controls.Properties;
using System.Windows.Forms;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// This class acts like a surrogate owner of annotations for the
	/// fullscreen acquisition image view or the instant replay view.
	/// </summary>
	public partial class AnnotationContainer
	{
        private QUAVIREX_log _logger;
        private ObjectPreferences _prefs;
        private List<Annotation> _listAnnotations;
        private List<Roi> _listROIs;
        private List<Roi> _listHierarchyROIs;
        private List<Annotation> _listAmpRegSegs;
        private List<Annotation> _listMapRegSegs;
        private List<Annotation> _listMapRegSegs_Uncal;
        private List<Annotation> _listDistMarkers;
        private enRegionSegmentSense _defaultAmplificationRegionSense;
        private enRegionSegmentSense _defaultMappingRegionSense;
        private enRegionSegmentSense _defaultMappingRegionSense_Uncal;
        private bool _anyAnnotationROIEditActive;
        private bool _regionEditActive;
        private enRegionSetType _regionEditActiveType;
        private bool _distMarkerEditActive;
        private bool _showRoiFeatures;
        private IAnnotatable _targetControl;
        private ImageControl _imageControl;
        private AppSettingsShared _appSettingsShared;
        private AnnotationPropertiesDialog _annotationPropertiesDlg;
        private TextAnnotationPropertiesDialog _textAnnotationPropertiesDlg;
        private RoiArrayPropertiesDialog _roiArrayPropertiesDlg;
        private RoiPropertiesDialog _roiPropertiesDlg;
        private CurrentPixelScalingInfoDelegate _cpsid;
        private bool _touchUIMode;
        private string _appId;
        private static int _distMarkerSize = 80;
        private static System.Drawing.Bitmap _marker_0;
        private static ColorMap[] _colorMap;
        private const string MM_APPNAME = "MotionMonitor";
        private const string MIE_APPNAME = "MissionExplorer";
        private const string MOD_APPNAME = "Modal Amplified";
        private double _rsiDist;
        private enDistanceUnits _rsiDistUnits;
        private bool _dirty;
        private Roi _originalRoi;
        private List<PlotAnnotation> _originalRoiPlots;
        private int _prevRoiCount;
        private MotionVectorScaling _motVecScaling;
        private const int RADIUS_DRAG_HANDLE_TOUCH = 8;
        private const int LENGTH_ROTATION_HANDLE_TOUCH = 20;
        private const int RADIUS_DRAG_HANDLE = 5;
        private const int LENGTH_ROTATION_HANDLE = 15;
        private bool _blockRoiRender;
        protected uint _frameIdx;
        private bool _inLiveRoiGet;
        private bool _showMotionVectors;
        private bool _regionDirty;
        protected static int regSetVersion = 4;
        private bool _distMarkersDirty;
        private double _defaultDistance;
        private enDistanceUnits _defaultDistanceUnits;
        private enDistanceUnits _distanceUnits;
        private bool _defaultDistanceIsCalculated;
        private const double mPerFt = 0.3048;
        private bool _inLoadFile;
        private string _distMarkerSetSnapshot;
        private bool _distMarkerSetSnapShotIsInit;
        private bool _distMarkersImported;
        protected static int dMkrSetVersion = 1;
        protected static int version = 4;
        private bool _autoscalePlots;

        /// <summary>
        /// Builds a two-entry color remap for the pushpin bitmap: the color found at its center
        /// becomes red and the color at its top-right corner becomes transparent. The marker size
        /// then follows the bitmap width, so the initial value of 80 applies only until this runs.
        /// </summary>
        static AnnotationContainer()
        {
            System.Drawing.Bitmap pin = Resources.pushpin_no_transp;
            Color centerColor = pin.GetPixel(pin.Width / 2, pin.Height / 2);
            Color cornerColor = pin.GetPixel(pin.Width - 1, 0);
            _colorMap = new ColorMap[2];
            _colorMap[0] = new ColorMap();
            _colorMap[0].OldColor = centerColor;
            _colorMap[0].NewColor = Color.Red;
            _colorMap[1] = new ColorMap();
            _colorMap[1].OldColor = cornerColor;
            _colorMap[1].NewColor = Color.Transparent;
            _marker_0 = Resources.pushpin_no_transp;
            _distMarkerSize = _marker_0.Width;
        }

		private Point _pointOffScreen = Point.Empty;
        public Point PointOffScreen
        {
            get
            {
                // The off-screen point is computed once and cached. Monitors added or moved later
                // are not taken into account.
                if (_pointOffScreen.IsEmpty)
                {
                    // Takes the union of all monitor bounds and steps 1000 pixels up and left of
                    // it, so a form placed there is off every screen. For example, monitors at
                    // (0,0,1920,1080) and (-1280,0,1280,1024) give a union starting at (-1280,0),
                    // so the point is (-2280,-1000).
                    Screen[] screens = Screen.AllScreens;
                    Rectangle unionRect = screens[0].Bounds;
                    for (int i = 1; i < screens.Count(); i++)
                    {
                        unionRect = Rectangle.Union(unionRect, screens[i].Bounds);
                    }
                    _pointOffScreen = new Point(unionRect.X - 1000, unionRect.Y - 1000);
                }
                return _pointOffScreen;
            }
        }

        public static int DistanceMarkerSize
        {
            get { return _distMarkerSize; }
        }

        public AnnotationContainer(QUAVIREX_log logger, IAnnotatable target, string appId, AppSettingsShared appSettingsShared, ImageControl imgCtl = null, bool touchUIMode = false)
        {
            _logger = logger;
            _appId = appId;
            _appSettingsShared = appSettingsShared;
            _recording = null;
            _recProps = null;
            _prefs = ObjectPreferences.GetInstance(_logger, _appId, _appSettingsShared);
            _prefs.Load();
            _motVecScaling = new MotionVectorScaling();
            _listAnnotations = new List<Annotation>();
            _listROIs = new List<Roi>();
            _listAmpRegSegs = new List<Annotation>();
            _listMapRegSegs = new List<Annotation>();
            _listMapRegSegs_Uncal = new List<Annotation>();
            _listDistMarkers = new List<Annotation>();
            _listHierarchyROIs = new List<Roi>();
            _targetControl = target;
            _imageControl = imgCtl;
            _roiColors = new List<Color>();
            _roiColors.Add(Color.Red);
            _showRoiState = false;
            _showRoiProperties = false;
            _modalRoiStyle = false;
            _objectDistChange = false;
            if (_targetControl != null)
            {
                _targetControl.DisplayCoordinatesChanged += new DisplayCoordinatesChangedHandler(_targetControl_DisplayCoordinatesChanged);
            }
            _touchUIMode = touchUIMode;
            _annotationPropertiesDlg = new AnnotationPropertiesDialog(_logger, this, _appSettingsShared, touchUIMode);
            _textAnnotationPropertiesDlg = new TextAnnotationPropertiesDialog(_logger, this, _appSettingsShared, touchUIMode);
            _roiArrayPropertiesDlg = new RoiArrayPropertiesDialog(_logger, this, _appSettingsShared, touchUIMode);
            _roiPropertiesDlg = null;
            DrawingTools.AdjustScalingFactor();
            // Every instance registers itself in a static list shared by all containers. Nothing
            // shown here ever removes an entry.
            _containerList.Add(this);
        }

        public string AppId
        {
            get { return _appId; }
        }

        //****************************************************
        //****************************************************
        #region define events that Parent or other clients can subscribe
        // Alert clients that some/all annotations have changed.
        // The delegate types of these events are declared in AnnotationContainer.DelegatesAndAnnotationRotateCrop.cs (the signatures the raisers and 004/018 handlers use).
        public event AnnotationsChangedHandler AnnotationsChanged = null;
        // Alert clients that the current set of annotations (or ROIs?) have changed
        public event AnnotationPastedHandler AnnotationPasted = null;

        // Alert clients that the active annotation has changed.
        public event ActiveAnnotationChangedHandler ActiveAnnotationChanged = null;
        public event ActiveAnnotationChangedHandler ActiveAnnotationUpdateRequest = null;
        // Alert clients that the edit state for the annotation has changed
        public event AnnotationsEditChangedHandler AnnotationsEditChanged = null;
        // Alert clients that image and thereby annotation placement has changed
        public event ImageOrFixAspectChangedHandler ImageOrFixAspectChanged = null;

        public event FrameIndexUpdateHandler FrameIndexUpdate = null;

        // Alert clients that the current set of regions (or ROIs?) have changed
        public event RegionChangedHandler RegionChanged = null;

        // Alert clients that the current set of regions (or ROIs?) have changed
        public event RegionActiveSegmentChangedHandler RegionActiveSegmentChanged = null;

        // Alert clients that the edit state for an annotation or 'region' region has changed
        public event RegionEditChangedHandler RegionEditChanged = null;

        // Alert clients that distance units have been changed
        public event DistanceUnitsChangedHandler DistanceUnitsChanged = null;

        // Alert clients that default distance (or type) has been changed
        public event DefaultDistanceChangedHandler DefaultDistanceChanged = null;

        // Alert clients that a distance marker has been added
        public event DistMarkerAddedHandler DistMarkerAdded = null;
        // Alert clients that the current set of distance markers have changed
        public event DistMarkersChangedHandler DistMarkersChanged = null;
        // Alert clients that active distance marker has changed
        public event ActiveDistMarkerChangedHandler ActiveDistMarkerChanged = null;
        // Alert clients that the edit state for the current distance marker has changed
        public event DistMarkersEditChangedHandler DistMarkersEditChanged = null;

        // Alert clients that the state of the ROI has changed, for example a move or resize.
        public event RoiChangedHandler RoiVolatileChanged = null;
        public event RoiChangedHandler RoiCalcStateChanged = null;
        public event RoiChangedHandler RoiColorChanged = null;
        public event RoiChangedHandler RoiHiddenChanged = null;
        public event RoiChangedHandler RoiDisplayNameChanged = null;
        public event RoiChangedHandler RoiRemoved = null;

		// Alert clients that something has changed about the current ROI (timely refresh)
		public event RoiDataRescaledHandler RoiDataRescaled = null;

        // Alert clients to refresh ROI auto calculations - this is allowed with hierachy graph and timeline updates.
        public event RoiRefreshHandler RoiRefresh = null;
        public event RoiRefreshHandler SecondaryRoiRefresh = null;

        //Alert clients that the ROI Array has been replaced, so plots should update
		public event RoiArrayAddedHandler RoiArrayAdded = null;

        //Alert clients that the ability to add ROIs has changed able to addregardless of Roi mode
        public event RoiAddAllowedChangedHandler RoiAddAllowedChanged = null;

        // Alert clients that the relationship between the image and window has changed (zoom, scroll, pan, resize...)
        public event DisplayCoordinatesChangedHandler DisplayCoordinatesChanged = null;

        // Alert clients that the motion vectors changed
        public event MotionVectorPrefsChangedHandler MotionVectorPrefsChanged = null;


        //Delegates for inter-class communications (required to work with RemoteControl Classes)
        //Delegate to inform if the image on the screen is stereoir to force normalization (trans intensity normalization)
        private RefreshStereoImageDelegate _rsid = null;
        public RefreshStereoImageDelegate RefreshStereoImageHandler
        {
            get { return _rsid; }
            set { _rsid = value; }
        }
        //Delegate to determine whether a transducer manipulator does stereo imaging and if so which transducer (L or R)
        private CurrentStereoSourceLiveDelegate _cssld = null;
        public CurrentStereoSourceLiveDelegate CurrentStereoSourceLiveHandler
        {
            get { return _cssld; }
            set { _cssld = value; }
        }
        public bool IsStereoSourceLive
        {
            get
            {
                if (_cssld == null)
                {
                    return false;
                }
                return _cssld.Invoke();
            }
        }
        //Delegate get get up to motion corrected current high resolution still stereo image pair (used by acq ROI)
        //Make valid distance measurements (using trignometry - as opposed to stereo vision)
        private CurrentStereoInfoRequestDelegate _csird = null;
        public CurrentStereoInfoRequestDelegate CurrentStereoInfoRequestHandler
        {
            get { return _csird; }
            set { _csird = value; }
        }
        public void RefreshStereoImage(double dist, enDistanceUnits distUnits)
        {
            _rsiDist = dist;
            _rsiDistUnits = distUnits;
            _rsid?.Invoke();
        }
        /// <summary>
        /// With no stereo delegate, this returns false, sets the images and offset to null and sets
        /// the zoom to 1.
        /// </summary>
        public bool GetCurrentStereoImage(double dist, enDistanceUnits distUnits, bool reset, out Image<Gray, byte> imageL, out Image<Gray, byte> imageR,
            out Image<Gray, byte> imageThR, out float zoomFact, out float? stOffset)
        {
            
            if (_csird == null)
            {
                imageL = null;
                imageR = null;
                imageThR = null;
                zoomFact = 1.0f;
                stOffset = null;
                return false;
            }
            double d = dist;
            enDistanceUnits d_u = distUnits;
            // A zero or negative distance means "not specified", so the container's default
            // distance and its units are used instead.
            if (dist <= 0)
            {
                d = DefaultDistance;
                d_u = DistanceUnits;
            }
            return _csird(d, d_u, reset, out imageL, out imageR, out imageThR, out zoomFact, out stOffset);
        }
        /// <summary>
        /// Uses the distance last stored by RefreshStereoImage. Nothing is fetched when no one
        /// subscribes to StereoImageUpdate.
        /// </summary>
        public void NewStereoImage()
        {

            //first get needed image params
            if (StereoImageUpdate != null)
            {
                Image<Gray, byte> imgl;
                Image<Gray, byte> imgr;
                Image<Gray, byte> imgth;
                float zoomFact;
                float? stOff;
                GetCurrentStereoImage(_rsiDist, _rsiDistUnits, false, out imgl, out imgr, out imgth, out zoomFact, out stOff);
                //only update display if parent form is ok (not being destroyed) else thread exception possible
                if (_targetControl != null && _targetControl.ParentForm != null && _targetControl.ParentForm.IsHandleCreated)
                {
                    StereoImageUpdate?.Invoke(this, imgl, imgr, imgth, zoomFact, stOff);
                }
            }

        }


        // Alert clients that a new stereo image pair is available.
        public event StereoImageUpdateHandler StereoImageUpdate = null;


        #endregion define events


        public void PropertiesDialogMove(Form sender)
        {
            //Window tracking crashes if loading file or if one properties dialog is off screen...
            Point pf = sender.Location;
            // Compares against the cached off-screen point, so this relies on the same value that
            // was used to park the dialog.
            if (pf == PointOffScreen)
            {
                return;
            }
            // Keeps all property dialogs stacked at the same location, so whichever one is shown
            // next appears where the user last left the previous one. The ROI dialog exists only
            // while ShowRoiProperties is true, hence its null checks.
            if (sender is AnnotationPropertiesDialog)
            {
                _textAnnotationPropertiesDlg.Location = pf;
                if (_roiPropertiesDlg != null)
                {
                    _roiPropertiesDlg.Location = pf;
                }
            }
            if (sender is TextAnnotationPropertiesDialog)
            {
                _annotationPropertiesDlg.Location = pf;
                if (_roiPropertiesDlg != null)
                {
                    _roiPropertiesDlg.Location = pf;
                }
            }
            if (sender is RoiPropertiesDialog)
            {
                _annotationPropertiesDlg.Location = pf;
                _textAnnotationPropertiesDlg.Location = pf;
            }
        }

		public void ResetPreferences()
		{
			_prefs.DeleteFile();
			_prefs.FactoryDefaults();
		}

        public void SetSharedPreferences(AppSettingsShared appSettingsShared)
        {
            _appSettingsShared = appSettingsShared;
            if (_prefs != null)
            {
                _prefs.SharedSettings = _appSettingsShared;
            }
            _annotationPropertiesDlg.SetSharedPreferences(_appSettingsShared);
            _textAnnotationPropertiesDlg.SetSharedPreferences(_appSettingsShared);
            if (_roiPropertiesDlg != null)
            {
                _roiPropertiesDlg.SetSharedPreferences(_appSettingsShared);
            }
            // Only scaled grids whose unit system differs from the new shared settings need
            // converting. The scan stops at the first mismatch.
            bool grida_needs_rescale = false;
            foreach (Annotation a in _listAnnotations)
            {
                ScaledGridAnnotation sga = a as ScaledGridAnnotation;
                if (sga != null && sga.UnitSystem != _appSettingsShared.UnitSystem)
                {
                    grida_needs_rescale = true;
                    break;
                }
            }
            if (grida_needs_rescale)
            {
                // An active grid is deactivated before its units change, so its open properties
                // dialog does not keep editing values in the old unit system.
                Annotation aa = GetActiveAnnotation();
                if (aa != null && aa is ScaledGridAnnotation)
                {
                    ActivateAnnotation((Annotation)null);
                }
                foreach (Annotation a in _listAnnotations)
                {
                    ScaledGridAnnotation sga = a as ScaledGridAnnotation;
                    if (sga != null)
                    {
                        sga.ChangeUnitSystem(_appSettingsShared.UnitSystem);
                    }
                }
                NotifyAnnotationsChanged();
            }
            // Display names are checked again on every settings change, since they may depend on
            // the shared settings.
            ValidateAllRoiDisplayNames();
        }
        public AppSettingsShared SharedSettings
        {
            get { return _appSettingsShared; }
        }
        public QUAVIREX_log Logger
        {
            get { return _logger; }
        }

        public bool ShowRoiFeatures
        {
            get { return _showRoiFeatures; }
            set 
            { 
                _showRoiFeatures = value;
                AnnotationsChanged?.Invoke(this);
            }
        }

        public ImageControl AssocImageControl
        {
            get { return _imageControl; }
        }
        public IAnnotatable TargetControl
        {
            get { return _targetControl; }
        }
        private enROIMode _roiMode = enROIMode.None;
        private readonly int _defLogoInset = 12;
        private readonly int _defLogoHeight = 140;
        private bool _roiUndoPermitted = true;
        //out-of -the-box zoom @ 2:1 works best with the following 'drag handle' rad and test-radius
        //compensate when image is zoomed PAST out-of-the-box zoom factor
        protected float _radiusDragHandle = RADIUS_DRAG_HANDLE;
        protected float _dragHandleRadius = RADIUS_DRAG_HANDLE;
        protected float _lengthRotationHandle = LENGTH_ROTATION_HANDLE;
        private float _rotationHandleLength = LENGTH_ROTATION_HANDLE;
        private float _motVecScaleFactor = 100.0f;
        private DateTime _motVecScaleFactorTime = DateTime.MinValue;
        protected int _trCornerSpan = Roi.TRANS_ROI_CORNER;
        private readonly int MAX_MA_ROIS = 64;
        public bool _allowRoiUnide = true;
        private bool _orbitPlotsAllowed = true;
        private bool _spectPlotsAllowed = true;
        private bool _transPlotsAllowed = true;

        /// <summary>
        /// Clearing the cached screen geometry forces each annotation and ROI to recompute it from
        /// image coordinates after a zoom, pan or resize. Items still being created are skipped
        /// because their screen points are being drawn live by the mouse and have no image
        /// coordinates yet.
        /// </summary>
        private void _targetControl_DisplayCoordinatesChanged(object sender)
        {
            foreach (Annotation a in _listAnnotations)
            {
                if (!a.Creating)
                {
                    a.AnchorScreen = PointF.Empty;
                    a.SizeScreen = PointF.Empty;
                    PolygonAnnotation p = a as PolygonAnnotation;
                    if (p != null)
                    {
                        p.PointsScreen = null;
                    }
                    PolylineAnnotation pl = a as PolylineAnnotation;
                    if (pl != null)
                    {
                        pl.PointsScreen = null;
                    }
                    MeasurementAnnotation mak = a as MeasurementAnnotation;
                    if (mak != null)
                    {
                        mak.PointsScreen = null;
                    }
                }
            }
            foreach (Roi r in _listROIs)
            {
                if (!r.Creating)
                {
                    r.AnchorScreen = PointF.Empty;
                    r.SizeScreen = PointF.Empty;
                }
            }
            // Subscribers are told only after the caches are cleared, so anything they redraw uses
            // fresh screen positions.
            DisplayCoordinatesChanged?.Invoke(this);
			_motVecScaling.ForceRescale();
        }
        /// <summary>
        /// computes the scale factor to covert image coords to screen coords
        /// </summary>
        public float? ImageToDisplayFactor
        {
            get
            {
                if (_targetControl != null)
                {
                    // Maps a 20 by 20 pixel display square centered on the frame back to image
                    // space and compares the two diagonals. For example, a 28.28 pixel display
                    // diagonal that spans 14.14 image pixels gives a factor of 2. The result is
                    // null when there is no target or either corner falls outside the image.
                    PointF p1c = _targetControl.FrameCenter;
                    PointF p11 = new PointF(p1c.X - 10, p1c.Y - 10);
                    PointF p22 = new PointF(p1c.X + 10, p1c.Y + 10);
                    float df = DrawingMath.Distance(p11, p22);
                    PointF? p1 = _targetControl.DisplayToImage(p11);
                    PointF? p2 = _targetControl.DisplayToImage(p22);
                    if (p1 != null && p2 != null)
                    {
                        float d = DrawingMath.Distance((PointF)p1, (PointF)p2);
                        return df / d;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Returns null when the display factor is unavailable. The target must be a WinForms
        /// Control, because its Graphics is used to read the DPI.
        /// </summary>
        public float? InchesToImagePixels(float inchVal)
        {
            float? s = this.ImageToDisplayFactor;
            if (s == null)
            {
                return null;
            }

            //it is necessary to convert the from inches to pixels, before converting to image pixels
            Graphics g = ((System.Windows.Forms.Control)_targetControl).CreateGraphics();
            // Inches become display pixels through the horizontal DPI, then image pixels through
            // the display factor. For example, 0.5 inch at 96 DPI is 48 display pixels, which is
            // 24 image pixels at a factor of 2.
            float val = inchVal * g.DpiX;
            g.Dispose();
            return val / ((float)s);
        }
        public void NotifyImageOrFixAspectChanged(ImageAnnotation ia)
        {
            if (ImageOrFixAspectChanged != null)
            {
                ImageOrFixAspectChanged(this, ia);
            }
        }
        #region ROI support
        public enROIMode RoiMode
        {
            get { return _roiMode; }
            set
            {
                if (_roiMode != value)
                {
                    _roiMode = value;
                }
            }
        }

        private List<Color> _roiColors;
        public List<Color> RoiColors
        {
            get
            {
                return _roiColors;
            }
            set
            {
                _roiColors = value;
            }
        }

        public bool IsRoiEditActive
        {
            get
            {
                return _roiPropertiesDlg != null && _roiPropertiesDlg.Visible;
            }
        }
        /// <summary>
        /// Has the ROI properties dialog been created - not necessarily visible
        /// </summary>
        private bool _showRoiProperties = false;
        /// <summary>
        /// Setting this to true creates a new ROI properties dialog at the annotation dialog's
        /// location. Setting it to false hides the dialog, clears its edit flag, releases it and
        /// drops the reference. Setting the current value again does nothing.
        /// </summary>
        public bool ShowRoiProperties
        {
            get
            {
                return _showRoiProperties;
            }
            set
            {
                if (_showRoiProperties != value)
                {
                    _showRoiProperties = value;
                    if (_showRoiProperties)
                    {
                        //instantiate(if need is) the roi properties dialog
                        _roiPropertiesDlg = new RoiPropertiesDialog(_logger, this, _appSettingsShared, _touchUIMode);
                        _roiPropertiesDlg.Location = _annotationPropertiesDlg.Location;
                    }
                    else
                    {
                        //release the roi properties dialog
                        if (_roiPropertiesDlg != null)
                        {
                            if (_roiPropsEditActive || _roiPropertiesDlg.Visible)
                            {
                                _roiPropertiesDlg.Visible = false;
                                _roiPropsEditActive = false;
                            }
                            _roiPropertiesDlg.Release();
                            _roiPropertiesDlg = null;
                        }
                    }
                }
            }
        }
        private bool _modalRoiStyle = false;
        /// <summary>
        /// Temporarily style ROIs as 'modal' while roi properties are being edited
        /// (in case that actually matters anymore)
        /// </summary>
        public bool ModalRoiStyle
        {
            get
            {
                return _modalRoiStyle;
            }
            set
            {
                _modalRoiStyle = value;
            }
        }
        //need flag to know if distance change detected
        private bool _objectDistChange = false;
        public bool ObjectDistanceChange
        {
            get { return _objectDistChange; }
            // This only records that the distance changed. ROI results are refreshed later, once
            // the user applies the changes in the ROI properties dialog.
            set 
            { 
                _objectDistChange = value;
                //don't want to immediately refresh roi results until user has executed changes in the roi properties dialog
            }
        }
        /// <summary>
        /// Change the display state of the ROI controls for the active ROI
        /// </summary>
        private bool _showRoiState;
        public bool ShowRoiState
        {
            get
            {
                return _showRoiState;
            }
            set
            {
                _showRoiState = value;
            }
        }
		private static List<AnnotationContainer> _containerList = new List<AnnotationContainer>();
        #endregion ROI support

		#region Display Parameters
		private Hierarchy.Recording _recording;
		private ImageAccess.RecordingProperties _recProps;
		public Hierarchy.Recording RecordingStore
		{
			get { return _recording; }
			set { _recording = value; }
		}
		public ImageAccess.RecordingProperties RecProperties
		{
			get { return _recProps; }
			set { _recProps = value; }
		}
		#endregion

        #region Data
        public bool IsDirty
        {
            get { return _dirty; }
            internal set { _dirty = value; }
        }
        public IAnnotatable Parent
        {
            get { return _targetControl; }
        }
        public ObjectPreferences Preferences
        {
            get { return _prefs; }
        }
        public void SavePreferences()
        {
            if (_prefs != null)
            {
                _prefs.Save();
            }
        }

        public void AnnotationPropertiesChanged()
        {
            _dirty = true;
            if (this.AnnotationsChanged != null)
            {
                this.AnnotationsChanged(this);
            }
        }
        public void NotifyAnnotationsChanged()
        {
            if (this.AnnotationsChanged != null)
            {
                this.AnnotationsChanged(this);
            }
        }
        public void NotifyRoiVolatileChanged(Roi roi)
        {
            //typically the files svc sends RoiChanged msg on selecect,
            //the actual edits subsequentyly propagetae via param msg
            //HOWEVER maintain the original plot(s) incase of abort
            if (_originalRoi!= null && _originalRoi.Name == roi.Name && _originalRoiPlots == null)
            {
                _originalRoiPlots = new List<PlotAnnotation>();
                foreach (Annotation a in _listAnnotations)
                {
                    PlotAnnotation p = a as PlotAnnotation;
                    if (p != null && p.RoiName == roi.Name)
                    {
                        _originalRoiPlots.Add(p);
                    }
                }
            }
            if (this.RoiVolatileChanged != null)
            {
                this.RoiVolatileChanged(this, roi);
            }    
        }
        public void NotifyRoiCalcStateChanged(Roi roi)
        {
            if (this.RoiCalcStateChanged != null)
            {
                this.RoiCalcStateChanged(this, roi);
            }
        }
        public void NotifyRoiColorChanged(Roi roi)
        {
            if (this.RoiColorChanged != null)
            {
                this.RoiColorChanged(this, roi);
            }
        }
        public void NotifyRoiDisplayNameChanged(Roi roi)
        {
            if (this.RoiDisplayNameChanged != null)
            {
                this.RoiDisplayNameChanged(this, roi);
            }
        }
        public void NotifyRoiHiddenChanged(Roi roi)
        {
            if (this.RoiHiddenChanged != null)
            {
                this.RoiHiddenChanged(this, roi);
            }
        }
		public void NotifyRoiDataRescaled()
		{
			if (this.RoiDataRescaled != null)
			{
				this.RoiDataRescaled(this);
			}
		}
        /// <summary>
        /// Adding a single annotation defaults canUndo to true and isPaste to false.
        /// </summary>
        public virtual void AddAnnotation(Annotation annotation)
        {
            AddAnnotation(annotation, true, false/*defaultCanUndo*/);
        }
        public virtual void AddAnnotation(Annotation annotation, bool canUndo)
        {
            AddAnnotation(annotation, canUndo, false);
        }
        public virtual void AddAnnotation(Annotation annotation, bool canUndo, bool isPaste)
        {
            // The container must be set before naming and positioning, since both rely on the
            // annotation's container.
            annotation.Container = this;
            //assign a unique name if this is a new paste
            UniqueAnnotationName(annotation);
            _listAnnotations.Add(annotation);
            PositionAnnotation(annotation);

            _dirty = true;

            // AnnotationPasted fires only after AnnotationsChanged, and only for pastes.
            AnnotationsChanged?.Invoke(this);
            if (isPaste)
            {
                AnnotationPasted?.Invoke(this);
            }
        }
        public void AddLogoAnnotation()
        {
            if (_targetControl == null)
            {
                return;
            }
            // The raw logo is preferred when it is present. The logo height is fixed at 140 screen
            // pixels and the width keeps the bitmap's aspect ratio. For example, a 400 by 200
            // bitmap gives a width of 280.
            System.Drawing.Bitmap bmp = _appSettingsShared.RawLogoBmp != null ? _appSettingsShared.RawLogoBmp : _appSettingsShared.LogoBmp;
            //for PRM use, just force the logo image to be at fixed screen size
            int hdef = _defLogoHeight;
            int wdef = (bmp.Width * hdef)/bmp.Height;
            _imageControl.GetCurrentVisibleImagePixelRectangle();

			Rectangle rctPS = _imageControl.GetCurrentVisibleImageScreenRectangle();

            // The anchor corner sits 12 pixels in from the bottom-right of the visible image. The
            // logo is placed at half the default size, up and left of that corner, so 140 by 280
            // becomes 70 by 140.
            Point cornerPS = new Point(rctPS.Right - _defLogoInset, rctPS.Bottom - _defLogoInset);

            Point topLeftPS = new Point(cornerPS.X - wdef / 2, cornerPS.Y - hdef / 2);

            LogoAnnotation la = new LogoAnnotation();
            la.AnchorScreen = (PointF)topLeftPS;
            la.WidthScreen = wdef / 2;
            la.HeightScreen = hdef / 2;

            AddAnnotation(la);
            // The image is assigned after the annotation is added, so it is positioned again with
            // its bitmap in place before it is activated.
            la.Image = bmp;

            PositionAnnotation(la);
            ActivateAnnotation(la);

        }
        public List<Annotation> GetAnnotations()
        {
            return _listAnnotations;
        }
        public List<Annotation> GetPlotAnnotations()
        {
            List<Annotation> alist = new List<Annotation>();
            foreach (Annotation a in _listAnnotations)
            {
                if (a is PlotAnnotation)
                {
                    alist.Add(a);
                }
            }
            return alist;
        }
        /// <summary>
        /// Works all-or-nothing. Each source annotation is cloned, and the clones are added only if
        /// every one can be positioned on the current image. The first failure drops the whole
        /// batch and shows a warning, and the source list is never modified.
        /// </summary>
        public void AddAnnotations(List<Annotation> annotList, bool canUndo, bool isPaste)
        {
            List<Annotation> aTmpList = new List<Annotation>();
            bool bad = false;
            foreach (Annotation a in annotList)
            {
                Annotation aClone = a.Replicate();
                aClone.Container = this;
                //assign a unique name if this is a new paste
                UniqueAnnotationName(aClone);
                if (!PositionAnnotation(aClone))
                {
                    bad = true;
                    break;
                }
                else
                {
                    aTmpList.Add(aClone);
                }
            }
            if (!bad)
            {
                foreach (Annotation a in aTmpList)
                {
                    _listAnnotations.Add(a);
                }
                if (this.AnnotationsChanged != null)
                {
                    this.AnnotationsChanged(this);
                }
            }
            else
            {
                _targetControl.DisplayWarning(Resources.AnnotSetBadImageCoords, Resources.AnnotSetPasteFail, false);
            }
        }
        public void NotifyRoiArrayAdded()
        {
            RoiArrayAdded?.Invoke(this);
        }
        public void ClearAnnotations()
        {
            // The active annotation is captured before the list is cleared, so listeners are told
            // the active selection went away only if there was one.
            Annotation ac = GetActiveAnnotation();
			_dirty = true;
            _listAnnotations.Clear();
            if (ac != null)
            {
                if (ActiveAnnotationChanged != null)
                {
                    ActiveAnnotationChanged(this, null);
                }
            }
			UpdateActiveAnnotationState();
            if (this.AnnotationsChanged != null)
            {
                this.AnnotationsChanged(this);
            }
        }
        public bool AnnotationsPresent
        {
            get
            {
                if (_listAnnotations!=null && _listAnnotations.Count>0)
                {
                    return true;
                }
                else
                    return false;
            }
        }
        public void RemoveAnnotation(Annotation a, bool deactivate)
        {
            _listAnnotations.Remove(a);
			_dirty = true;
			if (deactivate)
			{
				if (a.Active)
				{
					if (ActiveAnnotationChanged != null)
					{
						ActiveAnnotationChanged(this, null);
					}
				}
			}
            UpdateActiveAnnotationState();
            if (this.AnnotationsChanged != null)
            {
                this.AnnotationsChanged(this);
            }
        }

        /// <summary>
        /// Reading this property can remove the active annotation. An invalid active annotation is
        /// removed and deactivated unless it is flagged to be kept, and only a kept invalid one
        /// makes this return true.
        /// </summary>
        public bool UnsafeActiveAnnotation
        {
            get 
            {
                Annotation a = GetActiveAnnotation();
                if (a != null)
                {
                    if (!a.IsValid(true))
                    {
                        if (a.KeepInvalidAnnotation)
                        {
                            return true;
                        }
                        else
                        {
                            RemoveAnnotation(a, true);
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the first invalid annotation in list order, or null.
        /// </summary>
        public Annotation GetUnsafeAnnotation()
        {
            foreach (Annotation a in _listAnnotations)
            {
                if (a != null && !a.IsValid(false))
                {
                    return a;
                }
            }
            return null;
        }


        /// <summary>
        /// If more than one annotation is flagged active, the first one in list order wins.
        /// </summary>
        public Annotation GetActiveAnnotation()
        {
            foreach (Annotation a in _listAnnotations)
            {
                if (a.Active)
                {
                    return a;
                }
            }
            return null;
        }
        public void UpdateActiveAnnotation()
        {
            Annotation aa = GetActiveAnnotation();
            if (aa != null)
            {
                ActiveAnnotationUpdateRequest?.Invoke(this, aa);
            }
        }
        private bool _prevIsAnnotationEditActive = false;
        /// <summary>
        /// True while any of the four property dialogs is in edit mode.
        /// </summary>
        public bool IsAnnotationEditActive
        {
            get
            {
                return _annotPropsEditActive || _roiPropsEditActive || _textPropsEditActive ||  _roiArrayPropsEditActive;
            }
        }
		/// <summary>
		/// With no edit in progress, every annotation is deactivated and the annotation, ROI and
		/// text dialogs are hidden. During an edit with nothing selected, the dialogs in edit mode
		/// are hidden. Otherwise each dialog's visibility is matched to its edit flag and the
		/// editing ones are brought to the front.
		/// </summary>
		internal void UpdateActiveAnnotationState()
		{
			if (!IsAnnotationEditActive)
			{
				foreach (Annotation a in _listAnnotations)
				{
					if (a.Active)
					{
						a.Active = false;
					}
				}
				if (_annotationPropertiesDlg != null && _annotationPropertiesDlg.Visible)
				{
					_annotationPropertiesDlg.Visible = false;
				}
                if (_roiPropertiesDlg != null && _roiPropertiesDlg.Visible)
                {
                    _roiPropertiesDlg.Visible = false;
                }
                if (_textAnnotationPropertiesDlg != null && _textAnnotationPropertiesDlg.Visible)
                {
                    _textAnnotationPropertiesDlg.Visible = false;
                }
			}
			else
			{
				Annotation a = GetActiveAnnotation();
                Roi roi = GetActiveROI();
                if (a == null && roi == null)
                {
                    //any time an ROI is being created get here since the forms are created
                    //(see code below for code protection against pulling art out from under a current edit...)
                    if (_annotPropsEditActive && _annotationPropertiesDlg != null)
                    {
                        _annotationPropertiesDlg.Visible = false;
                    }
                    if (_roiPropsEditActive && _roiPropertiesDlg != null)
                    {
                        _roiPropertiesDlg.Visible = false;
                    }
                    if (_textPropsEditActive && _textAnnotationPropertiesDlg != null)
                    {
                        _textAnnotationPropertiesDlg.Visible = false;
                    }
                    if (_roiArrayPropsEditActive && _roiArrayPropertiesDlg != null)
                    {
                        _roiArrayPropertiesDlg.Visible = false;
                    }

                }
                else
                {
                    if (_annotationPropertiesDlg != null && _annotPropsEditActive != _annotationPropertiesDlg.Visible)
                    {
                        _annotationPropertiesDlg.Visible = _annotPropsEditActive;
                    }
                    if (_roiPropertiesDlg != null && _roiPropsEditActive != _roiPropertiesDlg.Visible)
                    {
                        _roiPropertiesDlg.Visible = _roiPropsEditActive;
                    }
                    if (_textAnnotationPropertiesDlg != null && _textPropsEditActive != _textAnnotationPropertiesDlg.Visible)
                    {
                        _textAnnotationPropertiesDlg.Visible = _textPropsEditActive;
                    }
                    if (_roiArrayPropertiesDlg != null && _roiArrayPropsEditActive != _roiArrayPropertiesDlg.Visible)
                    {
                        _roiArrayPropertiesDlg.Visible = _roiArrayPropsEditActive;
                    }
                    if (_annotPropsEditActive && _annotationPropertiesDlg != null)
                    {
                        _annotationPropertiesDlg.BringToFront();
                    }
                    if (_roiPropsEditActive && _roiPropertiesDlg != null)
                    {
                        _roiPropertiesDlg.BringToFront();
                    }
                    if (_textPropsEditActive && _textAnnotationPropertiesDlg != null)
                    {
                        _textAnnotationPropertiesDlg.BringToFront();
                    }
                    if (_roiArrayPropsEditActive && _roiArrayPropertiesDlg != null)
                    {
                        _roiArrayPropertiesDlg.BringToFront();
                    }
                }
			}
			// AnnotationsEditChanged fires only on a transition of the edit state, not on every
			// call.
			if (_prevIsAnnotationEditActive != IsAnnotationEditActive && AnnotationsEditChanged != null)
			{
				AnnotationsEditChanged(this, IsAnnotationEditActive);
			}
			_prevIsAnnotationEditActive = IsAnnotationEditActive;
		}
		private bool _annotPropsEditActive = false;
		internal bool AnnotPropsEditActive
		{
			get { return _annotPropsEditActive; }
			set { _annotPropsEditActive = value; }
		}
        private bool _roiPropsEditActive = false;
        internal bool RoiPropsEditActive
        {
            get { return _roiPropsEditActive; }
            set { _roiPropsEditActive = value; }
        }
        private bool _textPropsEditActive = false;
        internal bool TextPropsEditActive
        {
            get { return _textPropsEditActive; }
            set { _textPropsEditActive = value; }
        }
        private bool _roiArrayPropsEditActive = false;
        internal bool RoiArrayPropsEditActive
        {
            get { return _roiArrayPropsEditActive; }
            set { _roiArrayPropsEditActive = value; }
        }
        public void RefreshAcqROI()
        {
            // Automatic ROI recalculation is suppressed while any properties dialog is editing, so
            // results are not refreshed in the middle of an edit.
            if (IsAnnotationEditActive)
            {
                return;
            }
            RoiRefresh?.Invoke(this);
        }
        #endregion
    }
}
