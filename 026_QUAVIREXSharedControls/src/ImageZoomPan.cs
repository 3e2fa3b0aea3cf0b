/*
 * Shows a camera image with stepped zoom and clamped panning, and turns a stream of incoming
 * frames into screen updates. Zoom is an index into a fixed ladder of factors multiplied by a base
 * zoom. Pan is a pair of screen-pixel offsets kept within half the amount the zoomed image
 * overhangs the visible area. Every NewImage overload enqueues a frame into a shared concurrent
 * queue and signals a wake-up event. UpdateTimer_Tick then drains the queue, keeps only the newest
 * frame, hands it to SetImage and repaints through Invoke. Most zoom and pan changes set _shifted
 * and end with RefreshImage, and separate lock objects guard the bitmaps shared across threads.
 */
using Emgu.CV;
using Emgu.CV.Util;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Common.EventArguments;
using QUAVIREX.Common.UI;
using QUAVIREX.Common.UI.ToastMessage;
using QUAVIREX.Common.UI.ToastMessage.Interfaces;
using QUAVIREX.Licensing;
using QUAVIREX.Segmentation;
using LorraRex;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageZoomPan : UserControl, IAnnotatable
    {
        private LorraRex.QUAVIREX_log _logger;
        private ImageControl _parentImageControl;

        private enApplication _application = enApplication.Unknown;

        /// <summary>
        /// Relative zoom ladder indexed by _currentZoomIndex; the effective scale is the step times
        /// _baseZoom, so index 3 with a base of 0.5 gives 2.0 × 0.5 = 1.0.
        /// </summary>
        private float[] _zoomSteps = new float[]
        {
                1.0f, 1.25f, 1.5f, 2.0f, 3.0f, 4.0f, 6.0f, 8.0f, 11.0f, 15.0f
        };
        private int _currentZoomIndex;
        private const int DEFAULT_ZOOM_IDX = 0;
        /// <summary>
        /// Multiplies every ladder step; the Zoom property divides it back out so callers see only
        /// the relative step.
        /// </summary>
        private float _baseZoom = 1.0f;
        /// <summary>
        /// Effective scale in use, normally _zoomSteps[_currentZoomIndex] * _baseZoom, though
        /// ForceZoomFactor can set it to any value.
        /// </summary>
        private float _zoom = 1.0f;
        /// <summary>
        /// Pan offsets are in screen pixels; the zoom and pan methods clamp them to ±half of
        /// (_scrnRect size − _visScrnRect size), and xOffset/yOffset divide by _zoom to give image
        /// units.
        /// </summary>
        private float _panXOffset;
        private float _panYOffset;

        private byte[] _rawDisplayBytes;
        private ushort _rawImageWidth;
        private ushort _rawImageHeight;
        private ushort[] _raw12BitValues = null;
        private float _rawDataSatValue;
        /// <summary>
        /// Guards _rawImage; AdjustPanForZoomPt clones the bitmap under this lock before measuring
        /// it.
        /// </summary>
        private object _rawImageLock = new object();
        private Bitmap _rawImage;
        private bool _rawImageValid;

        private object _subImageLock = new object();
        private Rectangle _subImageRect = Rectangle.Empty;

        private int _newImageCount;
        private Size _originalSize;

        private Rectangle _subFadeRect = Rectangle.Empty;
        private bool _subFadeBeyond;

        /// <summary>
        /// Each overlay bitmap below is paired with its own lock object, so one overlay can be
        /// replaced while another is being read.
        /// </summary>
        private object _motMapLock = new object();
        private Bitmap _motionMapOverlay;
        private object _motMapLock_Uncal = new object();
        private Bitmap _motionMapOverlay_Uncal;
        private object _phsMapLock_Uncal = new object();
        private Bitmap _phaseMapOverlay_Uncal;
        private object _alarmOverlayLock = new object();
        private Bitmap _alarmOverlay;
        private object _extMapLock = new object();
        private Bitmap _externalMapOverlay;

        private uint? _currImageIndex = 0;
        private DateTime? _currImageDate;
        private object _imageLock = new object();
        private Bitmap _image;
        private RotateFlipType _rotateMode;

        private enROICalculationMode _roiCalculationMode;
        private int _roiMinWidth;
        private int _roiMinHeight;
        private int _roiMaxWidth;
        private int _roiMaxHeight;

        private CursorToolTip _tooltip = new CursorToolTip();
        private ToolTipMode _tooltipMode;
        private bool _showToolTip;
        private Font _tooltipFont;
        private Color _tooltipBackColor;
        private Color _tooltipForeColor;
        private System.Drawing.Point _centerPt = Point.Empty;

        private ContextMenuStrip _mnuRightClick = new ContextMenuStrip();

        private Rectangle _dragBoxFromMouseDown;
        private bool _allowMaxZoom;
        private bool _maxZoomActive;
        private bool _allowRoiArray;

        private string _userCtxItemText;
        private UserContextMenuDelegate _userCtxCallback;

        private bool _allowZoomPan = true;

        private bool _allowAnnotations;
        private bool _allowDistances;
        private bool _allowObjects;
        private bool _allowStereo;

        private bool _motionMapState;
        private bool _motionMapState_Uncal;
        private bool _phaseMapState_Uncal;
        private bool _alarmOverlayState;

        private bool _extMapState;
        private bool _extFrameWait;
        private Font _fontEFW;
        private string _bannerMsg;
        private Font _fontBanner;
        private Color _colorBanner = Color.Empty;

        private AnnotationContainer _annotationContainer;
        private bool _annotationsEditActive;
        protected Annotation _activeAnnotation;
        protected Annotation _origAnnotation;
        protected bool _annotationDrag;
        protected Point _annotationDragOffset = new Point(0, 0);
        protected bool _annotationInitCreate;
        protected bool _annotationCreate;
        protected AnnotationCreateType? _annotationCreateType = null;
        protected UndoManager _undoMgr;

        private bool _allowRegion;
        protected bool _regionSegmentDrag;
        protected PointF _regionSegmentDragOffset = new PointF(0, 0);
        protected bool _regionSegmentInitCreate;
        protected bool _regionSegmentCreate;
        protected RegionSegmentCreateType? _regionSegmentCreateType = null;
        private bool _regionEditActive;
        private enRegionSetType _regionEditType;
        private Color _regionExcludeColor = Color.FromArgb(50, 255, 0, 0);
        private Color _regionIncludeColor = Color.FromArgb(50, 75, 255, 0);
        private Color _regionOutlineColor = Color.FromArgb(255, 62, 120, 179);
        private Annotation _activeRegionSegment;

        private bool _distMarkersEditActive;
        private Annotation _activeDistMarker;
        protected bool _distMarkerDrag;
        protected Point _distMarkerDragOffset = new Point(0, 0);

        private enROIMode _roiMode;
        private bool _lockROIs;
        private bool _filterModeROIs;
        private bool _roiRedraw;
        private int _sizeOnClick;
        private bool _roiFixedSize;
        private bool _roiCanDelete;
        private bool _roiCanCreate;

        private bool _playbackActive;

        private ROIDefinedDelegate _roiDefined;
        private RefreshPlotsDelegate _refreshPlots;
        private StopPlaybackRequestDelegate _stopPlayback;

        protected int _clickedAnnotHandle = -1;
        protected int _clickedAnnotLine = -1;
        protected Point _clickedScreenPoint = System.Drawing.Point.Empty;
        protected Point _clickedImagePoint = System.Drawing.Point.Empty;

        private bool _gridAllowed;
        private bool _gridEnabled;
        private Color _gridColor;
        private Size _gridSizeScreen = Size.Empty;
        private int _gridOffsetXScreen;
        private int _gridOffsetYScreen;

        private bool _saturationAllowed;
        private bool _saturationEnabled;
        private Bitmap _saturationOverlay;

        private bool _alignOvlyActive;
        private Bitmap _alignmentOverlay;
        private float _alignOvlyOpacity = 0.5f;

        private List<ImageInfoRect> _listInfoRects;

        /// <summary>
        /// _scrnRect is compared against _visScrnRect in every clamp: their size difference divided
        /// by two is how far the pan may move either way.
        /// </summary>
        private RectangleF _scrnRect = RectangleF.Empty;
        private RectangleF _visScrnRect = RectangleF.Empty;
        private Size _availSize = Size.Empty;
        private Rectangle _srcRect = Rectangle.Empty;
        private Rectangle _dstRect = Rectangle.Empty;
        private Size _prevThisSize = Size.Empty;
        private Size _prevImageSize = Size.Empty;
        private Size _prevAvailSize = Size.Empty;

        private bool _showRoiOptions = true;

        private bool _touchUIMode;
        private bool _acqRoiMode;

        protected readonly float MSMV_THOLD = 5.0f;
        protected readonly int MSMVINV_MAX = 2;

        /// <summary>
        /// Created lazily by the first NewImage call; producers enqueue, and UpdateTimer_Tick
        /// consumes.
        /// </summary>
        private ConcurrentQueue<ImageContainer> _imageQueue;
        /// <summary>
        /// While true, UpdateTimer_Tick returns at once and queued frames stay in the queue.
        /// </summary>
        private bool _ignoreImageTicks;

        private bool _hideMotionMapOverlay;
        private bool _hideMotionMapOverlay_Uncal;
        private bool _hidePhaseMapOverlay;
        private bool _hideAlarmOverlay;

        private float _prevZoom;
        private float _prevXOffset;
        private float _prevYOffset;
        private Rectangle? _prevSubRect = null;
        private bool _inVisibleImageRectangleChanged;
        private bool _inDisplayCoordinatesChanged;

        private const int TOOLTIP_SEP = 10;
        private const int TOOLTIP_FRM = 10;
        /// <summary>
        /// Time of the last forced repaint; UpdateTimer_Tick uses it to repaint no more than once
        /// per 100 ms.
        /// </summary>
        private DateTime _lastPaint;

        private PointF? _imgClickPt;

        protected Point _ptLast;
        protected int _msMvInv;

        /// <summary>
        /// Set by the zoom, pan and reset methods whenever the view offset may have moved.
        /// </summary>
        private bool _shifted;

        private bool _deferredRoiCalc;

        private Thread _updateHandlerThread;
        private bool _updateHandlerCancelRequest;
        private bool _updateHandlerActive;
        private DateTime _lastUpdateHandlerTick;
        private int _updateTimerInterval;
        /// <summary>
        /// Signalled by every NewImage overload after enqueuing, if it has been created.
        /// </summary>
        private AutoResetEvent _updateTimerWakeUp;

        protected Annotation _clickedAnnotation;
        protected Annotation _clickedDistMarker;
        protected Annotation _overAnnotation;

        private bool _showPasteOptions;

        protected SharedClipboard _localClipboard;

        private string _screenDeviceName;

        private bool _allowSegmentedObjects;
        private bool _allowSegmentedObjectRegion;
        private bool _segObjEditActive;

        private IContainer components;
        private Label lblTooltipRef;

        private float _dpiX = -1.0f;
        private float _dpiY = -1.0f;

        public ImageZoomPan(LorraRex.QUAVIREX_log logger)
        {
            _logger = logger;

            this.InitializeComponent();

            // UserPaint with AllPaintingInWmPaint and DoubleBuffer keeps all drawing in the paint
            // handler and paints to an off-screen buffer, which avoids flicker; ResizeRedraw
            // repaints the whole control on resize.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                            ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            _tooltipMode = ToolTipMode.Off;
            // The designer label acts only as a style template: its font and colours are copied
            // here before it is removed from Controls below.
            _tooltipFont = lblTooltipRef.Font;
            _tooltipBackColor = lblTooltipRef.BackColor;
            _tooltipForeColor = lblTooltipRef.ForeColor;
            _fontEFW = new Font("Segoe UI", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            _fontBanner = new Font("Segoe UI", 45F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            _colorBanner = Color.White;
            this.Controls.Remove(this.lblTooltipRef);

            this.MouseEnter += new EventHandler(ImageZoomPan_MouseEnter);
            this.MouseLeave += new EventHandler(ImageZoomPan_MouseLeave);
            this.MouseDown += new MouseEventHandler(ImageZoomPan_MouseDown);
            this.MouseUp += new MouseEventHandler(ImageZoomPan_MouseUp);
            this.MouseMove += new MouseEventHandler(ImageZoomPan_MouseMove);
            this.MouseWheel += new MouseEventHandler(ImageZoomPan_MouseWheel);
            this.MouseDoubleClick += new MouseEventHandler(ImageZoomPan_MouseDoubleClick);
            this.ContextMenu = new ContextMenu();

            _roiMode = enROIMode.None;
            _roiRedraw = false;

            _roiCanDelete = true;
            _roiCanCreate = true;

            _listInfoRects = new List<ImageInfoRect>();

            _playbackActive = false;
        }

        public ImageControl ParentImageControl
        {
            get
            {
                return _parentImageControl;
            }
            // Unsubscribes from the previous parent before switching, so handlers are not left
            // attached to the old parent or attached twice to the same one.
            set
            {
                if (_parentImageControl != null)
                {
                    _parentImageControl.AnnotationCreateAction -= _parentImageControl_AnnotationCreateAction;
                    _parentImageControl.RoiCreateAction -= _parentImageControl_RoiCreateAction;
                    _parentImageControl.RegionSegmentCreateAction -= _parentImageControl_RegionSegmentCreateAction;
                }

                _parentImageControl = value;

                if (_parentImageControl != null)
                {
                    _parentImageControl.AnnotationCreateAction += _parentImageControl_AnnotationCreateAction;
                    _parentImageControl.RoiCreateAction += _parentImageControl_RoiCreateAction;
                    _parentImageControl.RegionSegmentCreateAction += _parentImageControl_RegionSegmentCreateAction;
                }
            }
        }

        public UndoManager UndoManager
        {
            get { return _undoMgr; }
            set { _undoMgr = value; }
        }

        // enum ToolTipMode is declared in ImageZoomPan.FrameOverlaysAndTypes.cs (the values the callers use)

        public ToolTipMode ToolTip
        {
            get
            {
                return _tooltipMode;
            }
            set
            {
                _tooltipMode = value;
            }
        }

        /// <summary>
        /// Relative zoom without the base factor; for example _zoom 3.0 with _baseZoom 1.5 reports
        /// 2.0.
        /// </summary>
        public float Zoom
        {
            get { return (_zoom / _baseZoom); }
        }

        /// <summary>
        /// True while a higher step exists; with ten steps this is any index below 9.
        /// </summary>
        public bool CanZoomIn
        {
            get { return (_currentZoomIndex < (_zoomSteps.Length - 1)); }
        }

        public bool CanZoomOut
        {
            get { return (_currentZoomIndex > 0); }
        }

        /// <summary>
        /// Moves one step up the ladder and returns false, changing nothing, when already at the
        /// top step.
        /// </summary>
        public bool ZoomIn()
        {
            if (_currentZoomIndex >= (_zoomSteps.Length - 1))
            {
                return false;
            }

            // The previous zoom is needed because AdjustPanForZoom works from the ratio new/old.
            float prevZoom = _zoom;

            _currentZoomIndex++;
            _zoom = _zoomSteps[_currentZoomIndex] * _baseZoom;
            // Scaling the pan by the zoom ratio keeps the same image point at the centre of the
            // view.
            AdjustPanForZoom(prevZoom);
            RefreshImage();
            return true;
        }

        public bool ZoomOut()
        {
            if (_currentZoomIndex <= 0)
            {
                return false;
            }

            float prevZoom = _zoom;

            _currentZoomIndex--;
            _zoom = _zoomSteps[_currentZoomIndex] * _baseZoom;
            AdjustPanForZoom(prevZoom);
            RefreshImage();
            return true;
        }

        /// <summary>
        /// Steps up one zoom level while keeping image point ptImg under screen point ptScnOrig, as
        /// wheel zoom around the cursor needs.
        /// </summary>
        public bool ZoomIn(PointF ptScnOrig, PointF ptImg)
        {
            if (_currentZoomIndex >= (_zoomSteps.Length - 1))
            {
                return false;
            }

            float prevZoom = _zoom;

            _currentZoomIndex++;
            _zoom = _zoomSteps[_currentZoomIndex] * _baseZoom;
            AdjustPanForZoomPt(prevZoom, ptScnOrig, ptImg);
            RefreshImage();
            return true;
        }

        /// <summary>
        /// Same anchoring as the point-based ZoomIn, but one step down; returns false at index 0.
        /// </summary>
        public bool ZoomOut(PointF ptScnOrig, PointF ptImg)
        {
            if (_currentZoomIndex <= 0)
            {
                return false;
            }

            float prevZoom = _zoom;

            _currentZoomIndex--;
            _zoom = _zoomSteps[_currentZoomIndex] * _baseZoom;
            AdjustPanForZoomPt(prevZoom, ptScnOrig, ptImg);
            RefreshImage();
            return true;
        }

        /// <summary>
        /// Returns to the first ladder step scaled by _baseZoom and centres the image.
        /// </summary>
        public void ZoomReset()
        {
            _currentZoomIndex = 0;
            _zoom = _zoomSteps[_currentZoomIndex] * _baseZoom;
            _panXOffset = 0;
            _panYOffset = 0;
            _shifted = true;
            RefreshImage();
        }

        public void UserCtx_Click(Object sender, EventArgs e)
        {
            if (_userCtxCallback != null)
            {
                _userCtxCallback();
            }
        }

        /// <summary>
        /// Only arms max-zoom mode by setting the target cursor and _maxZoomActive; the zoom itself
        /// happens later through DoMaxZoom.
        /// </summary>
        public void MaxZoom_Click(Object sender, EventArgs e)
        {
            if (!_allowMaxZoom)
            {
                return;
            }

            this.Cursor = DrawingTools.TargetCursor;
            _maxZoomActive = true;
        }

        public enApplication ApplicationType
        {
            get { return _application; }
            set { _application = value; }
        }

        public void SetAcqRoiMode(bool enable)
        {
            _acqRoiMode = enable;
            SetDefaultCursor();
        }

        /// <summary>
        /// In ROI-acquisition mode the ROI cursor is shown only when ROI creation is allowed and no
        /// finished StereoRoi is active; otherwise the cursor is the default arrow.
        /// </summary>
        private void SetDefaultCursor()
        {
            if (_acqRoiMode)
            {
                // keep cursor as produced when creating a Stereo Roi
                if ((_activeAnnotation != null) && (_activeAnnotation is StereoRoi) && !_activeAnnotation.Creating)
                {
                    this.Cursor = Cursors.Default;
                }
                else if (!_roiCanCreate)
                {
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    this.Cursor = DrawingTools.RoiCursor;
                }
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Jumps straight to the last ladder step and re-centres on loc, returning false without
        /// change when already at the last or second-to-last step (index 8 or 9 of 10).
        /// </summary>
        public bool DoMaxZoom(Point loc)
        {
            if (_currentZoomIndex >= (_zoomSteps.Length - 2))
            {
                return false;
            }

            float prevZoom = _zoom;

            _currentZoomIndex = _zoomSteps.Length - 1;
            _zoom = _zoomSteps[_currentZoomIndex] * _baseZoom;
            // Example: from zoom 1 to 15 rz is 15; with a visible rect 0..800 wide, cx is 400, so
            // a click at x 500 gives dx 100 and, from pan 0, a new pan of 15 × 100 = 1500.
            float rz = _zoom / prevZoom;
            float cx = ((((_visScrnRect.Left + _visScrnRect.Right) / 2)));
            float cy = ((((_visScrnRect.Top + _visScrnRect.Bottom) / 2)));
            float dx = loc.X - cx;
            float dy = loc.Y - cy;
            // Half of the predicted overhang of the zoomed image beyond the visible width; with
            // width 800 and rz 15 it is (12000 − 800) / 2 = 5600, so the 1500 above is kept.
            float mx = (((rz * _scrnRect.Width) - _visScrnRect.Width)) / 2;
            float my = (((rz * _scrnRect.Height) - _visScrnRect.Height)) / 2;

            // A zoomed image that still fits the view cannot be panned, so it is centred.
            if (mx <= 0)
            {
                _panXOffset = 0;
            }
            else
            {
                _panXOffset = rz * (_panXOffset + dx);
                if (_panXOffset > mx)
                {
                    _panXOffset = mx;
                }
                if (_panXOffset < -mx)
                {
                    _panXOffset = -mx;
                }
            }

            if (my <= 0)
            {
                _panYOffset = 0;
            }
            else
            {
                _panYOffset = rz * (_panYOffset + dy);
                if (_panYOffset > my)
                {
                    _panYOffset = my;
                }
                if (_panYOffset < -my)
                {
                    _panYOffset = -my;
                }
            }

            _shifted = true;
            RefreshImage();
            return true;
        }

        public int ZoomIndex
        {
            get
            {
                return _currentZoomIndex;
            }
            // Out-of-range values are clamped to the ladder, so -3 becomes 0 and 42 becomes 9; pan
            // is then rescaled like a normal step change.
            set
            {
                float prevZoom = _zoom;
                if (value < 0)
                {
                    _currentZoomIndex = 0;
                }
                else if (value >= _zoomSteps.Length)
                {
                    _currentZoomIndex = _zoomSteps.Length - 1;
                }
                else
                {
                    _currentZoomIndex = value;
                }

                _zoom = _zoomSteps[_currentZoomIndex] * _baseZoom;
                AdjustPanForZoom(prevZoom);
                RefreshImage();
            }
        }

        /// <summary>
        /// Runs before the screen rectangles are recomputed, so it predicts the new image width as
        /// rz times the old one. Example: width 1000, visible 800, pan 50 and rz 2 give a limit of
        /// (2000 − 800) / 2 = 600 and a new pan of 100.
        /// </summary>
        private void AdjustPanForZoom(float prevZoom)
        {
            float rz = _zoom / prevZoom;
            float mx = (((rz * _scrnRect.Width) - _visScrnRect.Width)) / 2;
            if (mx <= 0)
            {
                _panXOffset = 0;
            }
            else
            {
                _panXOffset *= rz;
                if (_panXOffset > mx)
                {
                    _panXOffset = mx;
                }
                if (_panXOffset < -mx)
                {
                    _panXOffset = -mx;
                }
            }

            float my = (((rz * _scrnRect.Height) - _visScrnRect.Height)) / 2;
            if (my <= 0)
            {
                _panYOffset = 0;
            }
            else
            {
                _panYOffset *= rz;
                if (_panYOffset > my)
                {
                    _panYOffset = my;
                }
                if (_panYOffset < -my)
                {
                    _panYOffset = -my;
                }
            }

            _shifted = true;
        }

        /// <summary>
        /// Scales the pan by the zoom ratio, recomputes the screen rectangles for the new zoom,
        /// then shifts the pan by however far imgPt has drifted from scnPt.
        /// </summary>
        private void AdjustPanForZoomPt(float prevZoom, PointF scnPt, PointF imgPt)
        {
            float rz = _zoom / prevZoom;
            _panXOffset *= rz;
            _panYOffset *= rz;
            Bitmap clone = null;

            lock (_rawImageLock)
            {
                // Measuring is done on a clone so the raw image lock is held only for the copy.
                clone = (Bitmap)_rawImage.Clone();
            }

            ComputeImageScreenRectangles(clone);
            // The screen position of the anchor image point under the new zoom and pan; when no
            // position is returned, the anchor correction is skipped.
            PointF? scrn = RawImageToScreen(imgPt);
            
            if (scrn.HasValue)
            {
                // Example: if the anchor now lands at x 620 but the cursor is at 600, dx is 20 and
                // the pan grows by 20, which brings the point back under the cursor.
                float dx = scrn.Value.X - scnPt.X;
                float dy = scrn.Value.Y - scnPt.Y;

                if (dx != 0 || dy != 0)
                {
                    _panXOffset += dx;
                    _panYOffset += dy;
                }
            }

            // Here the overhang limit uses the rectangles already recomputed for the new zoom, so
            // rz is not applied again. This is unlike AdjustPanForZoom, which applies rz to
            // the old _scrnRect.
            float mx = (_scrnRect.Width - _visScrnRect.Width) / 2;
            float my = (_scrnRect.Height - _visScrnRect.Height) / 2;

            if (mx <= 0)
            {
                _panXOffset = 0;
            }
            else
            {
                if (_panXOffset > mx)
                {
                    _panXOffset = mx;
                }
                if (_panXOffset < -mx)
                {
                    _panXOffset = -mx;
                }
            }

            if (my <= 0)
            {
                _panYOffset = 0;
            }
            else
            {
                if (_panYOffset > my)
                {
                    _panYOffset = my;
                }
                if (_panYOffset < -my)
                {
                    _panYOffset = -my;
                }
            }

            _shifted = true;
        }


        /// <summary>
        /// Pan converted to image units; a pan of 300 screen pixels at zoom 3 is 100 image pixels.
        /// </summary>
        public float xOffset
        {
            get { return (_panXOffset / _zoom); }
        }

        public float yOffset
        {
            get { return (_panYOffset / _zoom); }
        }

        public float ZoomFactor
        {
            get { return (_zoom); }
        }

        /// <summary>
        /// Sets the scale directly, bypassing the ladder and _baseZoom; _currentZoomIndex and the
        /// pan are left as they were, and the next step change recomputes _zoom from the index.
        /// </summary>
        public void ForceZoomFactor(float zf)
        {
            _zoom = zf;
            RefreshImage();
        }

        /// <summary>
        /// Returns the raw index and the screen-pixel pan, the same form SetZoomPanSettings
        /// accepts.
        /// </summary>
        public void GetZoomPanSettings(out int zoomIdx, out float panX, out float panY)
        {
            zoomIdx = _currentZoomIndex;
            panX = _panXOffset;
            panY = _panYOffset;
        }

        /// <summary>
        /// Restores values from GetZoomPanSettings; the index picks a ladder step directly, and the
        /// pan is applied without clamping against the current rectangles.
        /// </summary>
        public void SetZoomPanSettings(int zoomIdx, float panX, float panY)
        {
            _currentZoomIndex = zoomIdx;
            _zoom = _zoomSteps[_currentZoomIndex] * _baseZoom;
            _panXOffset = panX;
            _panYOffset = panY;
            _shifted = true;
            RefreshImage();
        }

        /// <summary>
        /// The limit uses the absolute difference, so an image narrower than the view can still
        /// move within that slack; visible 800 and image 600 allow ±100.
        /// </summary>
        public void PanHorz(float step)
        {
            float mx = Math.Abs(_visScrnRect.Width - _scrnRect.Width) / 2;

            _panXOffset += step;

            if (_panXOffset > mx)
            {
                _panXOffset = mx;
            }
            if (_panXOffset < -mx)
            {
                _panXOffset = -mx;
            }

            _shifted = true;
            RefreshImage();
        }

        /// <summary>
        /// Vertical counterpart of PanHorz, with the same absolute-difference limit.
        /// </summary>
        public void PanVert(float step)
        {
            float my = Math.Abs(_visScrnRect.Height - _scrnRect.Height) / 2;

            _panYOffset += step;

            if (_panYOffset > my)
            {
                _panYOffset = my;
            }
            if (_panYOffset < -my)
            {
                _panYOffset = -my;
            }

            _shifted = true;
            RefreshImage();
        }

        /// <summary>
        /// Moves a tenth of the image's screen width per call, or only the remaining gap near the
        /// edge; with width 2000 the step is 200, and if just 120 is left the pan drops by 120.
        /// Returns false when already at the left edge.
        /// </summary>
        public bool PanLeft()
        {
            if (_visScrnRect.Left > _scrnRect.Left)
            {
                float step = _scrnRect.Width / 10.0f;

                if ((_visScrnRect.Left - _scrnRect.Left) > step)
                {
                    _panXOffset -= step;
                }
                else
                {
                    _panXOffset -= (_visScrnRect.Left - _scrnRect.Left);
                }
                _shifted = true;
                RefreshImage();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of PanLeft toward the right edge, stepping by the same tenth of the width.
        /// </summary>
        public bool PanRight()
        {
            if (_visScrnRect.Right < _scrnRect.Right)
            {
                float step = _scrnRect.Width / 10.0f;

                if ((_scrnRect.Right - _visScrnRect.Right) > step)
                {
                    _panXOffset += step;
                }
                else
                {
                    _panXOffset += (_scrnRect.Right - _visScrnRect.Right);
                }
                _shifted = true;
                RefreshImage();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Vertical step of a tenth of the image's screen height, trimmed to the gap left above the
        /// visible area.
        /// </summary>
        public bool PanUp()
        {
            if (_visScrnRect.Top > _scrnRect.Top)
            {
                float step = _scrnRect.Height / 10.0f;

                if ((_visScrnRect.Top - _scrnRect.Top) > step)
                {
                    _panYOffset -= step;
                }
                else
                {
                    _panYOffset -= (_visScrnRect.Top - _scrnRect.Top);
                }
                _shifted = true;
                RefreshImage();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirror of PanUp toward the bottom edge.
        /// </summary>
        public bool PanDown()
        {
            if (_visScrnRect.Bottom < _scrnRect.Bottom)
            {
                float step = _scrnRect.Height / 10.0f;

                if ((_scrnRect.Bottom - _visScrnRect.Bottom) > step)
                {
                    _panYOffset += step;
                }
                else
                {
                    _panYOffset += (_scrnRect.Bottom - _visScrnRect.Bottom);
                }
                _shifted = true;
                RefreshImage();
                return true;
            }
            return false;
        }

        public void PanReset()
        {
            _panXOffset = 0f;
            _panYOffset = 0f;
            _shifted = true;
            RefreshImage();
        }

        /// <summary>
        /// Empties the queue and returns each pending frame's pooled display and data buffers to
        /// BufferPool.
        /// </summary>
        public void ClearImageQueue()
        {
            if (_imageQueue != null)
            {
                while (_imageQueue.Count > 0)
                {
                    ImageContainer ic;
                    if (_imageQueue.TryDequeue(out ic))
                    {
                        if (ic.displayBytes != null)
                        {
                            BufferPool.Instance.ReleaseBuffer(ic.displayBytes);
                        }
                        if (ic.dataValues != null)
                        {
                            BufferPool.Instance.ReleaseBuffer(ic.dataValues);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload: no data bits, no pixel values, and the PositiveZAxisTowardsViewer
        /// orientation.
        /// </summary>
        public void NewImage(uint? idx, DateTime? date, Image img)
        {
            NewImage(idx, date, img, 0, null, enFrameOrientation.PositiveZAxisTowardsViewer);
        }

        /// <summary>
        /// Frames arriving during an annotation drag are dropped here, before they reach the queue;
        /// the image must be a Bitmap, because the cast below throws otherwise.
        /// </summary>
        public void NewImage(uint? idx, DateTime? date, Image img, ushort dataBits, ushort[] pixelValues, enFrameOrientation frameOrientation)
        {
            if (this._annotationDrag)
            {
                return;
            }

            if (img == null)
            {
                return;
            }

            if (img != null)
            {                
                NewImage(idx, date, (Bitmap)img, dataBits, pixelValues, frameOrientation);
            }
        }

        /// <summary>
        /// Lazily starts the update handler and the queue on the first frame, then enqueues and
        /// signals the wake-up event so the handler can take the frame.
        /// </summary>
        public void NewImage(uint? idx, DateTime? date, Bitmap bmp, ushort dataBits, ushort[] pixelValues, enFrameOrientation frameOrientation)
        {
            if (bmp == null)
            {
                return;
            }

            if (IsUpdateHandlerActive == false)
            {
                UpdateTimerStart();
            }

            if (_imageQueue == null)
            {
                _imageQueue = new ConcurrentQueue<ImageContainer>();
            }

            _imageQueue.Enqueue(new ImageContainer(idx, date, bmp, dataBits, pixelValues, frameOrientation));
            if (_updateTimerWakeUp != null)
            {
                _updateTimerWakeUp.Set();
            }
        }

        /// <summary>
        /// Buffers passed in belong to the control from here on: a frame dropped for missing
        /// display bytes still returns its 12-bit values buffer to BufferPool.
        /// </summary>
        public void NewImage(uint? idx, DateTime? date, byte[] displayBytes, ushort width, ushort height, ushort bits, ushort[] values12bit, enFrameOrientation frameOrientation)
        {
            if (displayBytes == null)
            {
                if (values12bit != null)
                {
                    BufferPool.Instance.ReleaseBuffer(values12bit);
                }
                return;
            }

            if (IsUpdateHandlerActive == false)
            {
                UpdateTimerStart();
            }

            if (_imageQueue == null)
            {
                _imageQueue = new ConcurrentQueue<ImageContainer>();
            }

            _imageQueue.Enqueue(new ImageContainer(idx, date, displayBytes, width, height, bits, values12bit, frameOrientation));
            if (_updateTimerWakeUp != null)
            {
                _updateTimerWakeUp.Set();
            }
        }

        /// <summary>
        /// Display-only overload; it carries no data values, so nothing is released when it returns
        /// early.
        /// </summary>
        public void NewImage(uint? idx, DateTime? date, byte[] displayBytes, ushort width, ushort height, enFrameOrientation frameOrientation)
        {
            if (displayBytes == null)
            {
                return;
            }

            if (IsUpdateHandlerActive == false)
            {
                UpdateTimerStart();
            }

            if (_imageQueue == null)
            {
                _imageQueue = new ConcurrentQueue<ImageContainer>();
            }

            _imageQueue.Enqueue(new ImageContainer(idx, date, displayBytes, width, height, frameOrientation));
            if (_updateTimerWakeUp != null)
            {
                _updateTimerWakeUp.Set();
            }
        }

        /// <summary>
        /// Runs a tick synchronously on the caller's thread; the repaint still goes through Invoke,
        /// which runs directly when called from the UI thread.
        /// </summary>
        public void ForceImageUpdate()
        {
            UpdateTimer_Tick();
        }

        /// <summary>
        /// Consumes the queue, keeping only the newest frame, so a slow display skips frames
        /// instead of falling behind.
        /// </summary>
        private void UpdateTimer_Tick()
        {
            if (_imageQueue == null)
            {
                return;
            }

            if (_ignoreImageTicks == true)
            {
                return;
            }

            // clean up queue if any backlogged or dropped frames
            ImageContainer ic = null;
            // Example: with frames A, B and C queued, A and B are dequeued while more remain and
            // their pooled buffers are released; C empties the queue and is the frame kept.
            while (!_imageQueue.IsEmpty)
            {
                if (!_imageQueue.TryDequeue(out ic))
                {
                    ic = null;
                }
                else
                {
                    // A frame is discarded only when another one is already waiting behind it; a
                    // frame with no pooled buffers is not nulled here but is replaced by the next
                    // dequeue.
                    if (!_imageQueue.IsEmpty && ic != null)
                    {
                        if ((ic.dataValues != null) || (ic.displayBytes != null))
                        {
                            if (ic.displayBytes != null)
                            {
                                BufferPool.Instance.ReleaseBuffer(ic.displayBytes);
                            }
                            if (ic.dataValues != null)
                            {
                                BufferPool.Instance.ReleaseBuffer(ic.dataValues);
                            }
                            ic = null;
                        }
                    }
                }
            }

            if (ic != null)
            {
                // A frame is shown only if it carries display bytes or a bitmap.
                if ((ic.displayBytes != null) || (ic.bmp != null))
                {
                    SetImage(ic);

                    if (this.Visible)
                    {
                        // SetImage runs for every kept frame, but a forced repaint happens at most
                        // once per 100 ms; frames in between are drawn by whatever painting
                        // happens next.
                        if ((DateTime.Now - _lastPaint).TotalMilliseconds > 100)
                        {
                            _lastPaint = DateTime.Now;

                            try
                            {
                                // Invoke needs a window handle, so before the handle exists the
                                // frame is stored but not painted.
                                if (this.IsHandleCreated)
                                {
                                    this.Invoke(new Action(() =>
                                    {
                                        // Update paints the invalidated areas at once on the UI
                                        // thread; any exception from the marshalled call is
                                        // swallowed, so it does not reach the caller of the tick.
                                        this.Update();
                                    }));
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }
    }
}
