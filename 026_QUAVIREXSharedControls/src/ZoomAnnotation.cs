using System;
using System.Drawing;
using System.Reflection;
using System.Xml;

using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls {

    // zoom annotations show:
    //  - actual sized rectangle
    //  - target rectangle showing zoom extent
    //  - line connecting target to actual

    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class ZoomAnnotation : RectangleAnnotation {

        public float ZoomFactor { get { return _zoomFactor; } set { _zoomFactor = value; } }
        /// <summary>
        /// Rounds to one decimal of factor, i.e. whole tens of percent: setting 245 stores 2.5
        /// (Math.Round uses banker's rounding at the midpoint), so reading back gives 250.
        /// </summary>
        public float ZoomPercent { get { return 100 * _zoomFactor; } set { _zoomFactor = (float)Math.Round(value / 100f, 1); } }
        public bool ShowConnector { get { return _showConnector; } set { _showConnector = value; } }

        public override string BaseName { get { return Resources.AnnotationSafeName_Zoom; } }

        /// <summary>
        /// Setters ignore the value and force defaults so serialization and copying never carry
        /// fill or rotation for this type.
        /// </summary>
        public override bool ShowFill { get { return false; } set { _showFill = false; } } // zoom annotation can't ever show fill so nail this to false
        public override Color FillColor { get { return Color.Empty; } set { _fillColor = Color.Empty; } } // zoom annotation can't show fill color
        /// <summary>
        /// The getter reports 0 while the setter stores 100 in _fillOpacity; the value is never
        /// used for drawing here.
        /// </summary>
        public override int FillTransparency { get { return 0; } set { _fillOpacity = 100; } } // zoom annotation can't show fill so this doesn't matter
        public override double Angle { get { return 0; } set { _angle = 0; } } // zoom annotation can't be rotated

        [NonSerialized()]
        protected PointF _tgtLocScreen = PointF.Empty; // the screen position of the target's center
        protected PointF? _tgtLocImage = null; // the image position of the target's center

        protected float _zoomFactor = 2.0f;
        protected bool _showConnector = true;

        private readonly float ZOOM_TARGET_SEP = 30.0f; // default separation between zoom target rectangle and anchor line

        public ZoomAnnotation() : base() {
        }

        public ZoomAnnotation(Point pt) : base() {
            InitializeDefaults();
            // Must follow InitializeDefaults, which could otherwise overwrite creation state.
            _creating = true; // this is critical otherwise annotation doesn't know when its being created via left click vs context menu
            _createPtStart = pt;
            _createPtEnd = pt;
        }

        internal ZoomAnnotation(string sId) : base() {
            InitializeDefaults();
            _name = sId;
        }
        internal ZoomAnnotation(string sId, PointF ptLocation) : base() {
            InitializeDefaults();
            _name = sId;
            _anchorScreen = ptLocation;
        }
        internal ZoomAnnotation(string sId, PointF ptLocation, float fWidth, float fHeight) : base() {
            InitializeDefaults();
            _name = sId;
            _anchorScreen = ptLocation;
            _widthScreen = fWidth;
            _heightScreen = fHeight;
        }
        // "copy constructor" (so to speak :)
        public ZoomAnnotation(ZoomAnnotation src) {
            _name = src._name;
            _prevName = src._prevName;
            _anchorImage = src._anchorImage;
            // Screen-space fields are cleared rather than copied because the replica may live in a
            // container of another size; they are rebuilt from the image-space values.
            _anchorScreen = PointF.Empty; // this will be initialized Container setter
            _bounds = null; // this will be initialized when the control resizes the image and invokes SetAnnotationScreenLocationSize
            _container = null; // this we'll set below knowling the container we're replicating too as a constant factor
            _parent = null; // is not serialized
            _handleList = new System.Collections.Generic.List<DragHandle>(); // this will be initialized when we become 'active'
            _activeHandle = -1;
            _lineList = new System.Collections.Generic.List<DragLine>(); // this will be initialized when we become 'active'
            _activeLine = -1;
            _sizeImage = src._sizeImage;
            _sizeScreen = PointF.Empty; // our _sizeScreen will be updated by the setter on _container [doesn't depend on _anchorScreen]
            _shadowColor = src._shadowColor;
            _shadowOffset = src._shadowOffset;
            _highlightColor = src._highlightColor;
            _highlightOffset = src._highlightOffset;
            _showShadow = src._showShadow;
            _showHighlight = src._showHighlight;
            _lineColor = src._lineColor;
            _lineWidthImage = src._lineWidthImage;
            _lineWidthDisplay = src._lineWidthDisplay;
            _showLine = src._showLine;
            _widthScreen = src._widthScreen;
            _heightScreen = src._heightScreen;
            _showFill = src._showFill;
            _fillColor = src._fillColor;
            _angle = src._angle;

            // Only the image-space target is copied; the screen target is derived once the replica
            // has a container.
            _tgtLocScreen = PointF.Empty; // we will update this when we set the container ... doesn't depend on _anchorScreen
            _tgtLocImage = src._tgtLocImage;
            _zoomFactor = src._zoomFactor;
            _showConnector = src._showConnector;
        }

        internal ZoomAnnotation(string sId, PointF cnr1, PointF cnr2) : base() {
            InitializeDefaults();
            _name = sId;
            _anchorScreen = PointF.Empty;
            _widthScreen = -1;
            _heightScreen = -1;

            // convert corners to actual size (abs() to force positive size)
            float x1 = cnr1.X, y1 = cnr1.Y;
            float x2 = cnr2.X, y2 = cnr2.Y;
            PointF ptAnchorImage = new PointF((x1 + x2) / 2.0f, (y1 + y2) / 2.0f);
            // The second point is the corner with the larger X and Y (center plus half extent),
            // not a width and height: corners (10,40) and (30,20) give anchor (20,30) and this
            // point (30,40).
            PointF ptSizeImage = new PointF((x1 + x2) / 2.0f + Math.Abs(x2 - x1) / 2.0f,
                                            (y1 + y2) / 2.0f + Math.Abs(y2 - y1) / 2.0f);
            _anchorImage = ptAnchorImage;
            _sizeImage = ptSizeImage;
        }

        /// <summary>
        /// An empty screen point marks "not yet placed", so a target centered exactly at screen
        /// (0,0) also reads as invalid.
        /// </summary>
        public bool IsTargetRectangleValid { get { return !(_tgtLocScreen.IsEmpty); } }
        public void InitTargetRectangle() {
            // A persisted image location wins over the quadrant default, so a loaded annotation
            // keeps its saved target; this needs _container and its Parent to be set already.
            if (_tgtLocScreen.IsEmpty && _tgtLocImage != null) { // use our image location since screen location isn't set yet
                _tgtLocScreen = (PointF)_container.Parent.ImageToDisplay(_tgtLocImage.Value);
            } else if (_anchorImage != null && !_anchorScreen.IsEmpty) { // build annotation around our anchor point
                // offset target center depending on which quadrant we are in
                SizeF sizeImage = _container.Parent.ImageSize;
                // Pushes the target toward the image center: an anchor in the right or bottom half
                // places the target up or left, so it tends to stay on the image.
                float dx = _anchorImage.Value.X > sizeImage.Width / 2 ? -1 : +1;
                float dy = _anchorImage.Value.Y > sizeImage.Height / 2 ? -1 : +1;
                // separate target from anchor by the display rectangle's diagonal
                double displayDiag = Math.Sqrt((double)(_widthScreen * _widthScreen + _heightScreen * _heightScreen));
                // Example: a 30x40 screen rectangle has a diagonal of 50, so the target center is
                // moved 80 pixels along each axis from the anchor.
                float dzoom = ZOOM_TARGET_SEP + (float)displayDiag;
                _tgtLocScreen = new PointF(_anchorScreen.X + dx * dzoom, _anchorScreen.Y + dy * dzoom);
            } else {
                // Reached when neither an image target nor a screen anchor is known, e.g. before
                // the container has positioned the annotation.
                throw new Exception("Annotation.InitTargetRectangle - invalid _anchorImage or _anchorScreen");
            }
        }

        // since we are going to persist our target rectangle center in image space, we need to know the image location for each ZoomAnnotation

        // will set screen location and null the image location (so that it is derived after update of image screen location/size)
        public void SetTargetScreenLocation(PointF loc) {
            // Nulling the image location makes it re-derive from the new screen position; skipping
            // equal points keeps an unmoved target's persisted image location.
            if (_tgtLocScreen != loc) {
                _tgtLocScreen = LimitTargetScreenLocation(loc);
                _tgtLocImage = null;
            }
        }
        // corresponding property sets screen location/size
        public PointF TargetLocationScreen {
            get { return _tgtLocScreen; }
            // Unlike SetTargetScreenLocation, this leaves _tgtLocImage unchanged, so the two
            // locations can disagree until something resyncs them.
            set { _tgtLocScreen = LimitTargetScreenLocation(value); }
        }
        // corresponding property sets image location/size
        public PointF? TargetLocationImage {
            get { return _tgtLocImage; }
            // Clamped to the image bounds (0,0)-(ImageSize) only when a container with a parent is
            // attached; otherwise stored as given.
            set { _tgtLocImage = LimitTargetImageLocation(value); }
        }

        // derive target rectangle from center and our zoom factor
        public RectangleF TargetRectangleScreen {
            get {
                RectangleF rScreen = ScreenRectangle;
                // The target is the highlighted area scaled by _zoomFactor around _tgtLocScreen: a
                // 40x20 area at factor 2 gives an 80x40 target centered there.
                float fWidthTgt = _zoomFactor * rScreen.Width;
                float fHeightTgt = _zoomFactor * rScreen.Height;
                return new RectangleF(_tgtLocScreen.X - fWidthTgt / 2, _tgtLocScreen.Y - fHeightTgt / 2, fWidthTgt, fHeightTgt);
            }
        }

        public override Annotation Replicate() {
            return new ZoomAnnotation(this);
        }

        // standard 'leaf class implementation'
        public override bool IsReplica(Annotation other) {
            if (other == null) {
                return false;
            }
            string sClassname = this.GetType().FullName;
            if (other.GetType().FullName != sClassname) {
                return false;
            }
            else {
                ZoomAnnotation zOther = other as ZoomAnnotation;
                // sequential test all properties that we overrode ... stop when not equal (DO NOT USE MACRO, messy!)
                if (this._name != zOther._name) {
                    return false;
                }
                if (this._prevName != zOther._prevName) {
                    return false;
                }
                if (!DrawingTools.ArePointFNullsEqual(this._anchorImage, zOther._anchorImage)) {
                    return false;
                }
                if (!DrawingTools.ArePointFNullsEqual(this._sizeImage, zOther._sizeImage)) {
                    return false;
                }
                if (this._shadowColor != zOther._shadowColor) {
                    return false;
                }
                if (this._shadowOffset != zOther._shadowOffset) {
                    return false;
                }
                if (this._highlightColor != zOther._highlightColor) {
                    return false;
                }
                if (this._highlightOffset != zOther._highlightOffset) {
                    return false;
                }
                if (this._showShadow != zOther._showShadow) {
                    return false;
                }
                if (this._showHighlight != zOther._showHighlight) {
                    return false;
                }
                if (this._lineColor != zOther._lineColor) {
                    return false;
                }
                // _lineWidthDisplay is left out, being display-dependent; the screen width and
                // height are compared, though.
                if (this._lineWidthImage != zOther._lineWidthImage) {
                    return false;
                }

                if (this._showLine != zOther._showLine) {
                    return false;
                }
                if (this._widthScreen != zOther._widthScreen) {
                    return false;
                }
                if (this._heightScreen != zOther._heightScreen) {
                    return false;
                }
                if (this._showFill != zOther._showFill) {
                    return false;
                }
                if (this._fillColor != zOther._fillColor) {
                    return false;
                }
                if (this._angle != zOther._angle) {
                    return false;
                }

                // The screen target is not compared, so two copies at different display sizes can
                // still match.
                if (!DrawingTools.ArePointFNullsEqual(this._tgtLocImage, zOther._tgtLocImage)) {
                    return false;
                }
                if (this._zoomFactor != zOther._zoomFactor) {
                    return false;
                }
                if (this._showConnector != zOther._showConnector) {
                    return false;
                }
                return true;
            }
        }

        protected PointF LimitTargetScreenLocation(PointF loc) {
            if (_container != null && _container.Parent != null) {
                // Keeps the target center inside the displayed image; without a container there is
                // nothing to clamp against, so the point passes through.
                return DrawingMath.LimitPointToRectangle(loc, _container.Parent.FullImageScreenRectangle);
            } else {
                return loc;
            }
        }
        protected PointF? LimitTargetImageLocation(PointF? loc) {
            if (loc != null && _container != null && _container.Parent != null) {
                return DrawingMath.LimitPointToRectangle((PointF)loc, new RectangleF(new PointF(0, 0), _container.Parent.ImageSize));
            } else {
                return loc;
            }
        }

        protected override void CoreToXml(XmlTextWriter xw) {
            base.CoreToXml(xw);
            DrawingTools.PointFNullToXml(_tgtLocImage, "tgtLocImage", xw);
            xw.WriteElementString("zoomFactor", _zoomFactor.ToString());
            xw.WriteElementString("showConnector", _showConnector.ToString());
        }

        protected override void CoreFromXml(XmlTextReader xr, System.Globalization.CultureInfo ci) {
            base.CoreFromXml(xr, ci);
            // Elements must be read in exactly the order CoreToXml wrote them (tgtLocImage,
            // zoomFactor, showConnector), after the base class's elements, since ReadElementString
            // consumes them sequentially.
            _tgtLocImage = DrawingTools.PointFNullFromXml("tgtLocImage", xr, ci);
            // Values are parsed with the supplied culture, while CoreToXml writes them with the
            // current culture's ToString, so reading only round-trips when the two cultures agree
            // on the decimal separator.
            _zoomFactor = float.Parse(xr.ReadElementString("zoomFactor"), System.Globalization.NumberStyles.Any, ci);
            _showConnector = bool.Parse(xr.ReadElementString("showConnector"));
        }
    }
}
