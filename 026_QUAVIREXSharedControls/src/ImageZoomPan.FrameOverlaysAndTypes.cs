/*
 * Serves the current camera frame and its overlay bitmaps to callers on any thread. The raw frame
 * is guarded by _rawImageLock, and each overlay has its own lock and an on/off state flag. Turning
 * a flag off clears its overlay, and each Set*Overlay call stores a bitmap and then calls
 * RefreshImage. GetCurrentFrameImage(Rectangle) crops the frame and blends in at most one overlay,
 * picked by flag precedence. The rest of the file holds the ROI minimum-size mode, message-box
 * helpers that marshal to the UI thread, per-frame container types and designer setup.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Common;
using ImageAccess;
using DevExpress.XtraEditors;
using System.Runtime.CompilerServices;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraPdfViewer;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageZoomPan : UserControl, IAnnotatable
    {
        /// <summary>
        /// SetRoiCalculationMode gives the constrained axis MIN_ROI_EDGE_DIMENSION and the other
        /// axis MIN_ROI_EDGE_DIMENSION_OFF; both are static and writable.
        /// </summary>
        private static int MIN_ROI_EDGE_DIMENSION = 36;
        private static int MIN_ROI_EDGE_DIMENSION_OFF = 28;

        /// <summary>
        /// Returns a new 32bpp ARGB bitmap cut from imgRect of the raw frame, or null when no frame
        /// is held. The caller owns the result. The overlay is drawn from the same imgRect, so
        /// overlays must share raw-frame coordinates. For example, imgRect (100,50,200,150) takes
        /// overlay pixels (100,50)–(300,200) and places them at (0,0)–(200,150).
        /// </summary>
        public Bitmap GetCurrentFrameImage(Rectangle imgRect)
        {
            // The whole crop and composite runs under the frame lock, and each overlay lock is
            // taken inside it, so the order is always frame lock first, then overlay lock.
            lock(_rawImageLock)
            {
                if (_rawImage != null)    // remember: _rawImage is the original image from the capturing device
                {
                    Bitmap rtn = _rawImage.Clone(imgRect, PixelFormat.Format32bppArgb);
                    // Precedence is motion, uncalibrated motion, phase, alarm, then external. Only
                    // the first flag that is set is examined. If its overlay is null or hidden,
                    // nothing is drawn, even when a later overlay exists.
                    if (_motionMapState)
                    {
                        lock (_motMapLock)
                        {
                            if (_motionMapOverlay != null && !_hideMotionMapOverlay)
                            {
                                using (Graphics g = Graphics.FromImage(rtn))
                                {
                                    // SourceOver blends the overlay's alpha onto the frame, so
                                    // transparent overlay pixels leave the frame visible instead
                                    // of replacing it.
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_motionMapOverlay, 0, 0, imgRect, GraphicsUnit.Pixel);
                                }
                            }
                        }
                    }
                    else if (_motionMapState_Uncal)
                    {
                        lock (_motMapLock_Uncal)
                        {
                            if (_motionMapOverlay_Uncal != null && !_hideMotionMapOverlay_Uncal)
                            {
                                using (Graphics g = Graphics.FromImage(rtn))
                                {
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_motionMapOverlay_Uncal, 0, 0, imgRect, GraphicsUnit.Pixel);
                                }
                            }
                        }
                    }
                    else if (_phaseMapState_Uncal)
                    {
                        lock (_phsMapLock_Uncal)
                        {
                            if (_phaseMapOverlay_Uncal != null && !_hidePhaseMapOverlay)
                            {
                                using (Graphics g = Graphics.FromImage(rtn))
                                {
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_phaseMapOverlay_Uncal, 0, 0, imgRect, GraphicsUnit.Pixel);
                                }
                            }
                        }
                    }
                    else if (_alarmOverlayState)
                    {
                        lock (_alarmOverlayLock)
                        {
                            if (_alarmOverlay != null && !_hideAlarmOverlay)
                            {
                                using (Graphics g = Graphics.FromImage(rtn))
                                {
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_alarmOverlay, 0, 0, imgRect, GraphicsUnit.Pixel);
                                }
                            }
                        }
                    }
                    else if (_extMapState)
                    {
                        lock (_extMapLock)
                        {
                            // The external overlay has no hide flag; it is drawn whenever one is
                            // stored and _extMapState is the first set flag.
                            if (_externalMapOverlay != null)
                            {
                                using (Graphics g = Graphics.FromImage(rtn))
                                {
                                    g.CompositingMode = CompositingMode.SourceOver;
                                    g.DrawImage(_externalMapOverlay, 0, 0, imgRect, GraphicsUnit.Pixel);
                                }
                            }
                        }
                    }

                    return rtn;
                }
                return null;
            }
        }

        /// <summary>
        /// Holds one frame for display or saving: display bytes, size, optional raw pixel values
        /// with their bit depth, orientation and optional per-frame overlays. All fields are public
        /// and mutable.
        /// </summary>
        protected class ImageContainer
        {
            public uint? idx = null;
            public DateTime? when = null; // only used for saving data
            public Bitmap bmp = null; // only used for saving data
            public byte[] displayBytes = null;
            public ushort width;
            public ushort height;
            public ushort dataBits;
            public ushort[] dataValues = null;
            /// <summary>
            /// Computed on each read from frameOrientation: left gives a 90° turn, right 270°,
            /// inverted 180°, and any other value no rotation.
            /// </summary>
            public RotateFlipType rotateFlipType
            {
                get
                {
                    if (frameOrientation == enFrameOrientation.left)
                        return RotateFlipType.Rotate90FlipNone;
                    else if (frameOrientation == enFrameOrientation.right)
                        return RotateFlipType.Rotate270FlipNone;
                    else if (frameOrientation == enFrameOrientation.inverted)
                        return RotateFlipType.Rotate180FlipNone;
                    else
                        return RotateFlipType.RotateNoneFlipNone;
                }
            }
            public enFrameOrientation frameOrientation;

            /// <summary>
            /// None of the constructors sets these; they stay null until a caller assigns them.
            /// </summary>
            public Bitmap motionMapOverlay = null;
            public Bitmap motionMapOverlay_Uncal = null;
            public Bitmap phaseMapOverlay = null;
            public Bitmap alarmOverlay = null;

            /// <summary>
            /// Takes display bytes and raw values as supplied; bmp stays null, so this form carries
            /// no bitmap.
            /// </summary>
            public ImageContainer(uint? index, DateTime? date, byte[] dspBytes, ushort wd, ushort ht, ushort bits, ushort[] vals12bit, enFrameOrientation frmOrient)
            {
                idx = index;
                when = date;
                displayBytes = dspBytes;
                bmp = null;
                width = wd;
                height = ht;
                dataBits = bits;
                dataValues = vals12bit;
                frameOrientation = frmOrient;
            }
            /// <summary>
            /// Display-only form: dataBits 0 and a null dataValues mean no raw pixel data
            /// accompanies the display bytes.
            /// </summary>
            public ImageContainer(uint? index, DateTime? date, byte[] dspBytes, ushort wd, ushort ht, enFrameOrientation frmOrient)
            {
                idx = index;
                when = date;
                displayBytes = dspBytes;
                bmp = null;
                width = wd;
                height = ht;
                dataBits = 0;
                dataValues = null;
                frameOrientation = frmOrient;
            }
            /// <summary>
            /// Derives displayBytes from the bitmap through
            /// ImageFileAccess.ImageIntensitiesBuffered and takes width and height from it, cast to
            /// ushort. It keeps the bitmap itself in bmp.
            /// </summary>
            public ImageContainer(uint? index, DateTime? date, Bitmap image, ushort bits, ushort[] pixelValues, enFrameOrientation frmOrient)
            {
                idx = index;
                when = date;
                displayBytes = ImageFileAccess.ImageIntensitiesBuffered(image);
                bmp = image;
                width = (ushort)image.Width;
                height = (ushort)image.Height;
                dataBits = bits;
                dataValues = pixelValues;
                frameOrientation = frmOrient;
            }
        }
        /// <summary>
        /// Converts the raw frame to a gray Emgu image under the frame lock, with no overlays
        /// applied; returns null when no frame is held.
        /// </summary>
        public Image<Gray, byte> GetCurrentFrameImage()
        {
            lock (_rawImageLock)
            {
                if (_rawImage != null)    // remember: _rawImage is the original image from the capturing device
                    return _rawImage.ToImage<Gray, byte>();
                return null;

            }
        }

        /// <summary>
        /// Same as the gray variant but converts to three-channel Bgr.
        /// </summary>
        public Image<Bgr, byte> GetCurrentFrameImageColor()
        {
            lock (_rawImageLock)
            {
                if (_rawImage != null)    // remember: _rawImage is the original image from the capturing device
                    return _rawImage.ToImage<Bgr, byte>();
                return null;

            }
        }

        /// <summary>
        /// Shares _rawImageLock with the frame, so a reader never sees the counter mid-update while
        /// a frame swap holds that lock.
        /// </summary>
        public int NewImageCount // used to notify observing video player of a new frame event
        {
            get
            {
                lock (_rawImageLock)
                {
                    return _newImageCount;
                }
            }
            set
            {
                lock (_rawImageLock)
                {
                    _newImageCount = value;
                }
            }
        }

        public event DisplayCoordinatesChangedHandler DisplayCoordinatesChanged;

        public class ImageInfoRect
        {
            public int Width;
            public int Height;
            public Color LineColor;
            public ImageInfoRect(Color col, int w, int h)
            {
                this.LineColor = col;
                this.Width = w;
                this.Height = h;
            }
        }

        /// <summary>
        /// Passes the nullable result of ScreenToRawImage straight through; ImageToDisplay below
        /// does the reverse mapping through RawImageToScreen.
        /// </summary>
        public System.Drawing.PointF? DisplayToImage(System.Drawing.PointF dispPt)
        {
            return ScreenToRawImage(dispPt);
        }

        public System.Drawing.PointF? ImageToDisplay(System.Drawing.PointF rImgPt)
        {
            return RawImageToScreen(rImgPt);
        }

        /// <summary>
        /// Re-reads DPI only on the first call or when the control's screen device name changes, so
        /// moves within one monitor cost nothing.
        /// </summary>
        public void FormMoved()
        {
            Screen screen = Screen.FromControl(this);
            if (_screenDeviceName == null || _screenDeviceName != screen.DeviceName)
            {
                _screenDeviceName = screen.DeviceName;
                // CreateGraphics yields a device context that must be disposed, hence the using
                // block.
                using (Graphics g = this.CreateGraphics())
                {
                    _dpiX = g.DpiX;
                    _dpiY = g.DpiY;
                }
            }
        }

        /// <summary>
        /// Runs MessageBox on the UI thread through the synchronous Invoke, so worker threads can
        /// call it and still get the button pressed. rtn is written inside the delegate before
        /// Invoke returns.
        /// </summary>
        public DialogResult DisplayMessage(string message, string title, MessageBoxButtons buttons)
        {
            DialogResult rtn = DialogResult.Abort;
            this.Invoke((Action)(() => { rtn = MessageBox.Show(message, title, buttons); }));
            return rtn;
        }

        /// <summary>
        /// Returns true only when the box closes with OK. With showCancel false, a single-button
        /// box is shown.
        /// </summary>
        public bool DisplayWarning(string message, string title, bool showCancel)
        {
            DialogResult rtn = DialogResult.Abort;
            this.Invoke((Action)(() => 
            {
                if (showCancel)
                    rtn = MessageBox.Show(message, title, MessageBoxButtons.OKCancel);
                else
                    rtn = MessageBox.Show(message, title);
            }));
            return rtn == DialogResult.OK;
        }

        public enum AnnotationChangeType { None, Added, Renamed, Deleted, Resized, Moved, Appearance, Behavior, ReferenceSet, Points}
        /// <summary>
        /// Records an undo step only when origAnnot and _undoMgr are both present. It stores the
        /// Replicate() results of the original and new annotation as [before, after]. Rename uses
        /// the RenameAnnotation action and label; every other type uses ChangeAnnotation. The
        /// control is invalidated in all cases.
        /// </summary>
        public virtual void AnnotationPropertiesChanged(object sender, ObjectAction.ObjectActionType type, Annotation annot, Annotation origAnnot)
        {
            if (origAnnot != null)
            {
                if (_undoMgr != null)
                {
                    string actionStr = QUAVIREX.Shared.Controls.Properties.Resources.UndoAction_ChangeAnnotation;
                    if (type == ObjectAction.ObjectActionType.RenameAnnotation)
                        actionStr = QUAVIREX.Shared.Controls.Properties.Resources.UndoAction_RenameAnnotation;
                    object[] objs = null;
                    objs = new object[2] { origAnnot.Replicate(), annot.Replicate() };
                    if (type == ObjectAction.ObjectActionType.RenameAnnotation)
                        _undoMgr.Do(new ObjectAction(actionStr, this, ObjectAction.ObjectActionType.RenameAnnotation, objs));
                    else
                        _undoMgr.Do(new ObjectAction(actionStr, this, ObjectAction.ObjectActionType.ChangeAnnotation, objs));
                }
            }
            Invalidate();
        }

        /// <summary>
        /// widthOnly sets minimum width 36 and height 28, and heightOnly the reverse. legacy,
        /// useBestFit and any unlisted mode reset both minimums to 0.
        /// </summary>
        public void SetRoiCalculationMode(enROICalculationMode mode)
        {
            _roiCalculationMode = mode;
            switch (_roiCalculationMode)
            {
                case enROICalculationMode.widthOnly:
                    _roiMinWidth = MIN_ROI_EDGE_DIMENSION;
                    _roiMinHeight = MIN_ROI_EDGE_DIMENSION_OFF;
                    break;
                case enROICalculationMode.heightOnly:
                    _roiMinWidth = MIN_ROI_EDGE_DIMENSION_OFF;
                    _roiMinHeight = MIN_ROI_EDGE_DIMENSION;
                    break;
                case enROICalculationMode.legacy:
                case enROICalculationMode.useBestFit:
                default:
                    _roiMinWidth = 0;
                    _roiMinHeight = 0;
                    break;
            }
        }

        public enROICalculationMode RoiCalculationMode
        {
            get { return _roiCalculationMode; }
        }

        /// <summary>
        /// Stored as given, with no range check or link to the minimum sizes.
        /// </summary>
        public int RoiMaximumWidth
        {
            get { return _roiMaxWidth; }
            set { _roiMaxWidth = value; }
        }

        public int RoiMaximumHeight
        {
            get { return _roiMaxHeight; }
            set { _roiMaxHeight = value; }
        }

        /// <summary>
        /// The flag is written outside the lock, and turning it off clears the overlay under the
        /// lock. Turning it back on restores nothing, so a new SetMotionOverlay is needed.
        /// </summary>
        public bool MotionMapState
        {
            set
            {
                _motionMapState = value;
                lock (_motMapLock)
                {
                    if (!_motionMapState) _motionMapOverlay = null;
                }
            }
            get { return _motionMapState; }
        }

        public bool MotionMapState_Uncal
        {
            set
            {
                _motionMapState_Uncal = value;
                lock (_motMapLock_Uncal)
                {
                    if (!_motionMapState_Uncal) _motionMapOverlay_Uncal = null;
                }
            }
            get { return _motionMapState_Uncal; }
        }

        /// <summary>
        /// Stores the bitmap passed in but leaves MotionMapState alone, so GetCurrentFrameImage
        /// shows it only while that flag is set. RefreshImage runs after the lock is released.
        /// </summary>
        public void SetMotionOverlay(Bitmap motionOverlay)
        {
            lock (_motMapLock)
            {
                _motionMapOverlay = motionOverlay;
            }
            RefreshImage();
        }
        public void SetMotionOverlay_Uncal(Bitmap motionOverlay_Uncal)
        {
            lock (_motMapLock_Uncal)
            {
                _motionMapOverlay_Uncal = motionOverlay_Uncal;
            }
            RefreshImage();
        }
        /// <summary>
        /// The lock covers only the read of the reference; the caller receives the shared bitmap
        /// itself.
        /// </summary>
        public Bitmap GetMotionOverlay()
        {
            lock (_motMapLock)
            {
                return _motionMapOverlay;
            }
        }
        public Bitmap GetMotionOverlay_Uncal()
        {
            lock (_motMapLock_Uncal)
            {
                return _motionMapOverlay_Uncal;
            }
        }

        /// <summary>
        /// Despite its name, this property drives the _Uncal phase fields; setting it false
        /// discards the stored phase overlay.
        /// </summary>
        public bool PhaseMapState
        {
            set 
            { 
                _phaseMapState_Uncal = value;
                lock (_phsMapLock_Uncal)
                {
                    if (!_phaseMapState_Uncal) _phaseMapOverlay_Uncal = null;
                }
            }
            get { return _phaseMapState_Uncal; }
        }

        public void SetPhaseOverlay_Uncal(Bitmap phaseOverlay)
        {
            lock (_phsMapLock_Uncal)
            {
                _phaseMapOverlay_Uncal = phaseOverlay;
            }
            RefreshImage();
        }

        public Bitmap GetPhaseOverlay()
        {
            lock (_phsMapLock_Uncal)
            {
                return _phaseMapOverlay_Uncal;
            }
        }

        public bool AlarmOverlayState
        {
            set
            {
                _alarmOverlayState = value;
                lock (_alarmOverlayLock)
                {
                    if (!_alarmOverlayState) _alarmOverlay = null;
                }
            }
            get { return _alarmOverlayState; }
        }

        public void SetAlarmOverlay(Bitmap alarmOverlay)
        {
            lock (_alarmOverlayLock)
            {
                _alarmOverlay = alarmOverlay;
            }
            RefreshImage();
        }

        public Bitmap GetAlarmOverlay()
        {
            lock (_alarmOverlayLock)
            {
                return _alarmOverlay;
            }
        }

        public bool ExternalMapState
        {
            set
            {
                _extMapState = value;
                lock (_extMapLock)
                {
                    if (!_extMapState) _externalMapOverlay = null;
                }
            }
            get { return _extMapState; }
        }

        /// <summary>
        /// Also sets _extMapState from whether the overlay is non-null, so passing null switches
        /// the external map off.
        /// </summary>
        public void SetExternalOverlay(Bitmap externOverlay)
        {
            lock (_extMapLock)
            {
                _externalMapOverlay = externOverlay;
                _extMapState = _externalMapOverlay != null;

            }
            RefreshImage();
        }
        public Bitmap GetExternalOverlay()
        {
            lock (_extMapLock)
            {
                return _externalMapOverlay;
            }
        }

        /// <summary>
        /// Turning touch mode on gives the right-click menu an 18 px Segoe UI font; turning it off
        /// leaves that font in place.
        /// </summary>
        public bool TouchUIMode
        {
            set
            {
                _touchUIMode = value;
                if(_touchUIMode)
                {
                    _mnuRightClick.Font = new System.Drawing.Font(new System.Drawing.FontFamily("Segoe UI"), 18, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
                }
            }
            get
            {
                return _touchUIMode;
            }
        }

        public bool IgnoreLeftClick { get; set; } = false;

        /// <summary>
        /// None is an alias with the same value as Off.
        /// </summary>
        public enum ToolTipMode { Off, ValueAndPixel, PixelOnly, ObjectTag, None = Off };

        /// <summary>
        /// Refreshes only when the value actually changes.
        /// </summary>
        public bool AllowSegmentedObjects
        {
            get { return _allowSegmentedObjects; }
            set
            {
                if (_allowSegmentedObjects != value)
                {
                    _allowSegmentedObjects = value;
                    RefreshImage();
                }
            }
        }

        /// <summary>
        /// Refreshes whenever it is set to true, even when unchanged; setting false never
        /// refreshes.
        /// </summary>
        public bool AllowSegmentedObjectRegion
        {
            get { return _allowSegmentedObjectRegion; }
            set
            {
                _allowSegmentedObjectRegion = value;
                if (value)
                {
                    RefreshImage();
                }
            }
        }

        /// <summary>
        /// Also writes _allowSegmentedObjects directly, bypassing that property's setter, so
        /// exactly one RefreshImage runs per change.
        /// </summary>
        public bool SegmentedObjectEditActive
        {
            get { return _segObjEditActive; }
            set
            {
                if (_segObjEditActive != value)
                {
                    _segObjEditActive = value;
                    _allowSegmentedObjects = value;
                    this.RefreshImage();
                }
            }
        }

        public void SegmentedObjectRefresh()
        {
            RefreshImage();
        }

        public void SetSegmentedObjectCursor(bool edit)
        {
            if (edit)
                this.Cursor = DrawingTools.TargetCursor;
            else
                SetDefaultCursor();
        }

        /// <summary>
        /// Explicit interface implementation that exposes the Form.ParentForm of this control
        /// through IAnnotatable.
        /// </summary>
        System.Windows.Forms.Form IAnnotatable.ParentForm
        {
            get { return this.ParentForm; }
        }

        private void UpdateNow()
        {
            this.Update();
        }

        public enum RightClickType { Annotation, RegionSegment, ROI, DistMarker, Image, Elsewhere }

        public delegate void ImageClickedHandler(object sender, System.Drawing.Point scnPt, System.Drawing.PointF imgPt, MouseButtons button);
        public delegate void VisibleImageRectangleChangedHandler(object sender);
        public delegate void CreateRoiArrayHandler(object sender);
        public delegate void AnnotationCreateChangedHandler(object sender, bool createActive);
        public delegate void RegionSegmentCreateChangedHandler(object sender, bool createActive);
        public delegate void DistanceMarkerDragActionHandler(object sender, Annotation dm, DistanceMarkerDragActionType type);

        /// <summary>
        /// Holds one tooltip's cursor, image and raw positions, its text and its drawn bounds.
        /// </summary>
        protected class CursorToolTip
        {
            public Point Cursor;
            public Point Image;
            public Point Raw;
            public string Text;
            public Rectangle Rect;
            public CursorToolTip() { }
        }

        /// <summary>
        /// Designer setup: adds the lblTooltipRef label and wires the KeyDown and Resize handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTooltipRef = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTooltipRef
            // 
            this.lblTooltipRef.AutoSize = true;
            this.lblTooltipRef.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblTooltipRef.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTooltipRef.Location = new System.Drawing.Point(108, 110);
            this.lblTooltipRef.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTooltipRef.Name = "lblTooltipRef";
            this.lblTooltipRef.Size = new System.Drawing.Size(140, 15);
            this.lblTooltipRef.TabIndex = 0;
            this.lblTooltipRef.Text = "100.0%, x: 0000, y: 0000";
            // 
            // ImageZoomPan
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTooltipRef);
            this.Name = "ImageZoomPan";
            this.Size = new System.Drawing.Size(301, 259);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImageZoomPan_KeyDown);
            this.Resize += new System.EventHandler(this.ImageZoomPan_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
