/*
 * Defines the abstract base for drawable annotations and regions of interest. Each one keeps its
 * geometry twice, in image pixels and in screen pixels, as an anchor point plus a bottom-right
 * "size" point, and its rectangle spans twice the anchor-to-size distance around the anchor. The
 * owning AnnotationContainer supplies the image-to-display factor, and geometry getters call its
 * PositionAnnotation when coordinates are missing. Shared ObjectPreferences seed new instances
 * through InitializeDefaults and, when TrackDefaults is on, receive line edits back. Persistence
 * goes through ToXml/CoreToXml and FromXml/CoreFromXml, which must read elements in exactly the
 * order they are written; the static _typeRecovered hands a legacy record's version and name from
 * FromXml to CoreFromXml.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    [Serializable()]
    public abstract class Annotation
    {
        #region -- Constants ---------------------------------------------------------------------------------

        /// <summary>
        /// Format version written by CoreToXml. CoreFromXml rejects any stored version above it and
        /// branches on lower ones to skip or convert legacy elements.
        /// </summary>
        protected int version = 11;

        /// <summary>
        /// Smallest width and height, in image pixels, that MinimumSizeImage reports by default.
        /// IsLargeEnough compares against its display-scaled form.
        /// </summary>
        protected readonly int MIN_ANNOTATION_SIZE = 8;

        #endregion

        #region -- Struct ------------------------------------------------------------------------------------

        /// <summary>
        /// Carries the version and name that FromXml had to read itself for a legacy record, so the
        /// next CoreFromXml call uses them instead of reading those elements again.
        /// </summary>
        protected class TypeRecoveredInfo
        {
            public int Ver;
            public string Name;

            public TypeRecoveredInfo(int ver, string name)
            {
                Ver = ver;
                Name = name;
            }
        }

        #endregion

        #region -- Members -----------------------------------------------------------------------------------

        // Static preferences affecting default properties of all annotations (i.e. default colors,
        // styles, etc.). Basic design has one instance here, fronted by a static property. 
        protected static ObjectPreferences _preferences = ObjectPreferences.Instance;

        /// <summary>
        /// Set by FromXml only for legacy records and cleared by the CoreFromXml call that follows.
        /// Being static, it is shared by every instance, so the set and clear must stay paired
        /// within one FromXml call.
        /// </summary>
        protected static TypeRecoveredInfo _typeRecovered = null;

        [NonSerialized()]
        private bool _active = false;

        /// <summary>
        /// Owning container. The Container setter also caches its Parent in _parent, and several
        /// geometry getters call into it, so it has to be set before those getters are used.
        /// </summary>
        protected AnnotationContainer _container;

        [NonSerialized()]
        protected IAnnotatable _parent;

        /// <summary>
        /// True while the shape is still being dragged out. IsValid, IsLargeEnough and the Creating
        /// setter all branch on it.
        /// </summary>
        protected bool _creating = false;
        /// <summary>
        /// Holds the answer from the IsValid prompt on whether to keep an annotation that is still
        /// being created.
        /// </summary>
        protected bool _keepInvalidAnnotation = false;

        /// <summary>
        /// Start and end of the creation drag. IsLargeEnough measures these instead of the anchor
        /// and size points while _creating is set.
        /// </summary>
        protected PointF _createPtStart = PointF.Empty;
        protected PointF _createPtEnd = PointF.Empty;

        // Name related properties.
        protected string _name;
        protected string _prevName = "";     // set when name changes, used in undo/redo stack

        // Line related properties.
        protected bool _showLine = false;
        protected Color _lineColor;
        /// <summary>
        /// Line width in image pixels. Null means unknown: LineWidthImage then derives it from
        /// _lineWidthDisplay or falls back to the preference default.
        /// </summary>
        protected float? _lineWidthImage = null;
        protected float? _lineWidthDisplay = null;       // Backwards compatibility only, don't set
                                                         // ImageToDisplayFactor not size information yet

        // These points define the anchor on the display that "pins" the note's border. The anchor
        // image remains initialized/used for backwards compatibility purposes for now.
        protected PointF? _anchorImage = null;      // Point this pinned to (image)
        /// <summary>
        /// When set, the AnchorImage and AnchorScreen setters ignore new values.
        /// </summary>
        protected bool _lockAnchor = false;
        [NonSerialized()]
        protected PointF _anchorScreen = PointF.Empty; // Point this is pinned to (screen)

        /// <summary>
        /// When set, the anchor, screen size, image size and width/height setters ignore new
        /// values.
        /// </summary>
        protected bool _lockPoints = false;

        // SizeF values define the size of the screen or image rectangle coverage.
        protected float _widthScreen;
        protected float _heightScreen;
        [NonSerialized()]
        protected PointF _sizeScreen = PointF.Empty;    // bottom right point

        protected PointF? _sizeImage = null;      // bottom right point

        // Shadow related properties.
        protected bool _showShadow;
        protected Color _shadowColor;
        protected float _shadowOffset;

        // Highlight related properties.
        protected bool _showHighlight;
        protected Color _highlightColor;
        protected float _highlightOffset;

        // Bounds - Region used for click testing.
        [NonSerialized()]
        protected System.Drawing.Region _bounds = null;

        /// <summary>
        /// Second hit-test region. Like _bounds, it is disposed when replaced through its property.
        /// </summary>
        [NonSerialized()]
        protected System.Drawing.Region _touchCore = null;

        // Draggable handles - A set of clickable/moveable handles used to resize the annotation and possibly
        // reposition certain 'endpoints' of the drawn annotation shape itself.
        [NonSerialized()]
        protected List<DragHandle> _handleList = new List<DragHandle>();

        [NonSerialized()]
        protected int _activeHandle = -1;     // if -1 then none active...

        // Draggable Lines- A set of clickable/moveable lines used to adjust the colors and size.
        [NonSerialized()]
        protected List<DragLine> _lineList = new List<DragLine>();

        [NonSerialized()]
        protected int _activeLine = -1;       // if -1 then none active...

        /// <summary>
        /// Version read from the record by CoreFromXml, or -1 if the annotation was not
        /// deserialized. It is protected so derived readers can consult it.
        /// </summary>
        protected int _fromXmlVer = -1;

        #endregion

        #region -- Properties --------------------------------------------------------------------------------

        public abstract string BaseName { get; }

        /// <summary>
        /// Static, so assigning a new instance changes the defaults for every annotation
        /// initialized afterwards.
        /// </summary>
        public static ObjectPreferences Preferences
        {
            get { return _preferences; }
            set { _preferences = value; }
        }

        #endregion

        #region -- Construction ------------------------------------------------------------------------------

        /// <summary>
        /// Leaves fields at their initializers. InitializeDefaults must be called separately to
        /// pull in preference values.
        /// </summary>
        public Annotation()
        {
        }

        // Get the following configured application preferences and set defaults in the object:
        // DefaultShowLine, DefaultLineColor, DefaultLineWidthImage,
        // DefaultScreenWidth, DefaultScreenHeight,
        // DefaultShowShadow, DefaultShadowColor, DefaultShadowOffset,
        // DefaultShowHighlight, DefaultHighlightColor, DefaultHighlightOffset,
        protected virtual void InitializeDefaults()
        {
            // _lineWidthDisplay stays null here, so LineWidthImage returns this image width
            // directly.
            _showLine = _preferences.DefaultShowLine;
            _lineColor = _preferences.DefaultLineColor;
            _lineWidthImage = _preferences.DefaultLineWidthImage;
            _widthScreen = _preferences.DefaultScreenWidth;
            _heightScreen = _preferences.DefaultScreenHeight;

            _showShadow = _preferences.DefaultShowShadow;
            _shadowColor = _preferences.DefaultShadowColor;
            _shadowOffset = _preferences.DefaultShadowOffset;

            _showHighlight = _preferences.DefaultShowHighlight;
            _highlightColor = _preferences.DefaultHighlightColor;
            _highlightOffset = _preferences.DefaultHighlightOffset;
        }

        #endregion

        #region -- Properties --------------------------------------------------------------------------------

        /// <summary>
        /// The value must be non-null, because the setter reads its Parent at once to cache it.
        /// </summary>
        public virtual AnnotationContainer Container
        {
            get { return _container; }
            set
            {
                _container = value;
                _parent = _container.Parent;
            }
        }

        public virtual IAnnotatable Parent { get { return _parent; } }

        /// <summary>
        /// Only a real change acts. The switch from true to false is the point at which an ROI is
        /// handed to the container for activation.
        /// </summary>
        public virtual bool Creating
        {
            get { return _creating; }
            set
            {
                if (_creating != value)
                {
                    _creating = value;

                    // only activate ROI's as 'graphic' gets set externally
                    if (!_creating && IsROI) _container.ActivateAnnotation(this);
                }
            }
        }

        public PointF CreatePointStart
        {
            get { return _createPtStart; }
            set { _createPtStart = value; }
        }

        public PointF CreatePointEnd
        {
            get { return _createPtEnd; }
            set { _createPtEnd = value; }
        }

        /// <summary>
        /// Read-only view of the answer stored by the last IsValid call; each IsValid call made
        /// during creation resets it to false first.
        /// </summary>
        public bool KeepInvalidAnnotation
        {
            get { return _keepInvalidAnnotation; }
        }


        /// <summary>
        /// Returns false for any annotation still being created and true otherwise. With prompt
        /// set, it first asks the parent whether to keep the incomplete shape and stores that
        /// answer in KeepInvalidAnnotation. Overrides may add further checks.
        /// </summary>
        public virtual bool IsValid(bool prompt)
        {
            if (_creating) // If it's an incomplete annotation that is somehow updating
            {
                _keepInvalidAnnotation = false;

                if (prompt)
                {
                    // Prompt for its creation
                    string title = IsROI ? Resources.BadRoi : Resources.BadAnnot;
                    _keepInvalidAnnotation = _container.Parent.DisplayWarning(Resources.BadAnnot_Creating, title, false);
                }

                return false;
            }

            return true;
        }

        // Identifies the type of annotation/visual objects (off by default).
        public virtual bool IsROI { get { return false; } }
        public virtual bool IsRegionSegment { get { return false; } }
        public virtual bool IsDistanceMarker { get { return false; } }

        // A common property every annotation will have, a max min size.
        public virtual int MinimumSizeImage { get { return MIN_ANNOTATION_SIZE; } }   // this must always be in image pixel coordinates

        /// <summary>
        /// Converts MinimumSizeImage to display pixels, rounded to two decimals. Without a
        /// container or factor, the image value is used unchanged. Example: factor 0.5 and the
        /// default 8 give 4.0, so a shape 4 pixels wide on screen already passes.
        /// </summary>
        public float MinimumSizeDisplay
        {
            get
            {
                if (_container == null || !_container.ImageToDisplayFactor.HasValue) return MinimumSizeImage;
                return (float)Math.Round(((float)_container.ImageToDisplayFactor * MinimumSizeImage), 2);
            }
        }

        // Name and any previous Name assigned to this annotation/region.
        public virtual string Name { get { return _name; } set { _name = value; } }


        #endregion

        #region -- Properties (Line) -------------------------------------------------------------------------

        /// <summary>
        /// When TrackDefaults is on, changes are copied to the shared preferences, so later
        /// annotations start with the last choice. Setting the same value does nothing.
        /// </summary>
        public virtual bool ShowLine
        {
            get { return _showLine; }
            set
            {
                if (_showLine != value)
                {
                    _showLine = value;
                    if (_preferences.TrackDefaults)
                        _preferences.DefaultShowLine = _showLine;
                }
            }
        }
        public virtual System.Drawing.Color LineColor
        {
            get { return _lineColor; }
            set
            {
                if (_lineColor != value)
                {
                    _lineColor = value;
                    if (_preferences.TrackDefaults)
                        _preferences.DefaultLineColor = _lineColor;
                }

            }
        }

        /// <summary>
        /// The getter converts a legacy display width once and caches it, provided no image width
        /// exists and a factor is known. For example, display width 3 at factor 1.5 stores 2.
        /// Otherwise it returns the preference default without storing it. The setter silently
        /// ignores values of 100 or more, and an accepted value drops any legacy display width.
        /// </summary>
        public virtual float LineWidthImage
        {
            get
            {
                if (!_lineWidthImage.HasValue && _lineWidthDisplay.HasValue && _container != null)
                {
                    if (_container.ImageToDisplayFactor.HasValue)
                     _lineWidthImage = (float)_lineWidthDisplay.Value / (float)_container.ImageToDisplayFactor.Value;
                }

                if (_lineWidthImage.HasValue)
                    return (float)_lineWidthImage.Value;
                return _preferences.DefaultLineWidthImage;
            }
            set
            {
                if (_lineWidthImage != value)
                {
                    if (value < 100)    // sanity check, 100 pixel line width
                    {
                        _lineWidthImage = value;
                        _lineWidthDisplay = null;
                        if (_preferences.TrackDefaults)
                            _preferences.DefaultLineWidthImage = (float)_lineWidthImage;
                    }
                }
            }
        }

        /// <summary>
        /// Line width in display pixels: the image width times the current factor when both exist,
        /// else the legacy display width, else 0. Unlike LineWidthImage, it never falls back to the
        /// preference default.
        /// </summary>
        public virtual float LineWidth
        {
            get
            {
                if (_lineWidthImage.HasValue && _container != null)
                {
                    if (_container.ImageToDisplayFactor.HasValue)
                        return ((float)_lineWidthImage * (float)_container.ImageToDisplayFactor);
                }
                if (_lineWidthDisplay.HasValue)
                    return ((float)_lineWidthDisplay);
                return 0f;
            }
        }

        #endregion

        #region -- Properties (Name) -------------------------------------------------------------------------
        public virtual string PreviousName { get { return _prevName; } set { _prevName = value; } }
        #endregion

        #region -- Properties (Anchor) -----------------------------------------------------------------------
        /// <summary>
        /// Silently keeps the old anchor while LockAnchor or LockPoints is set, so the setter gives
        /// callers no sign of whether the move happened.
        /// </summary>
        public virtual PointF? AnchorImage
        {
            get { return _anchorImage; }
            set
            {
                // Don't allow the 'anchor' to move if it's locked or attached to another 'point' object...
                if (!_lockAnchor && !_lockPoints)
                    _anchorImage = value;
            }
        }

        public bool LockAnchor
        {
            get { return _lockAnchor; }
            set { _lockAnchor = value; }
        }

        public bool LockPoints
        {
            get { return _lockPoints; }
            set { _lockPoints = value; }
        }

        /// <summary>
        /// Screen-space anchor, not serialized. It obeys the same two locks as AnchorImage.
        /// </summary>
        public virtual PointF AnchorScreen
        {
            get { return _anchorScreen; }
            set
            {
                if (!_lockAnchor && !_lockPoints)
                {
                    if (_anchorScreen != value)
                        _anchorScreen = value;
                }
            }
        }
        #endregion

        #region -- Properties (Size) -------------------------------------------------------------------------
        /// <summary>
        /// Stored screen width, initialized from preferences. The setter is ignored while
        /// LockPoints is set.
        /// </summary>
        public float WidthScreen
        {
            get { return _widthScreen; }
            set
            {
                if (!_lockPoints)
                {
                    if (_widthScreen != value)
                        _widthScreen = value;
                }
            }
        }

        public float HeightScreen
        {
            get { return _heightScreen; }
            set
            {
                if (!_lockPoints)
                {
                    if (_heightScreen != value)
                        _heightScreen = value;
                }
            }
        }

        /// <summary>
        /// Image-space bottom-right point. Together with AnchorImage it defines the image
        /// rectangle. Ignored while LockPoints is set.
        /// </summary>
        public PointF? SizeImage
        {
            get { return _sizeImage; }
            set
            {
                if (!_lockPoints)
                {
                    _sizeImage = value;
                }
            }
        }

        /// <summary>
        /// The anchor is the centre, so width is twice the horizontal anchor-to-size distance:
        /// anchor X 100 and size X 110 give 20. The setter puts the size point at anchor X plus
        /// half the value, so setting 40 moves it to X 120. Both the getter and the setter need
        /// AnchorImage and SizeImage to hold values.
        /// </summary>
        public float WidthImage
        {
            get { return 2 * Math.Abs(_sizeImage.Value.X - _anchorImage.Value.X); }
            set
            {
                if (!_lockPoints)
                {
                    PointF sizeImage = new PointF(value / 2 + _anchorImage.Value.X, _sizeImage.Value.Y);
                    _sizeImage = sizeImage;
                }
            }
        }
        /// <summary>
        /// Same rule as WidthImage, applied to the Y coordinates.
        /// </summary>
        public float HeightImage
        {
            get { return 2 * Math.Abs(_sizeImage.Value.Y - _anchorImage.Value.Y); }
            set
            {
                if (!_lockPoints)
                {
                    PointF sizeImage = new PointF(_sizeImage.Value.X, value / 2 + _anchorImage.Value.Y);
                    _sizeImage = sizeImage;
                }
            }
        }

        /// <summary>
        /// Moves the anchor and keeps the size point at the same absolute offsets from it; both
        /// points must already hold values. Example: anchor (10,10) with size (15,20), moved to
        /// (50,50), gives size (55,60).
        /// </summary>
        public PointF? LocationImage
        {
            get { return _anchorImage; }
            set
            {
                if (value == null) throw new ArgumentException("Annotation.Location_set - value can not be null.");

                float w = Math.Abs(_sizeImage.Value.X - _anchorImage.Value.X);
                float h = Math.Abs(_sizeImage.Value.Y - _anchorImage.Value.Y);

                _anchorImage = value;
                _sizeImage = new PointF(_anchorImage.Value.X + w, _anchorImage.Value.Y + h);
            }
        }

        /// <summary>
        /// Screen-space size point, not serialized. Ignored while LockPoints is set.
        /// </summary>
        public virtual PointF SizeScreen
        {
            get { return _sizeScreen; }
            set
            {
                if (!_lockPoints)
                {
                    _sizeScreen = value;
                }
            }
        }

        /// <summary>
        /// An empty size point first triggers container positioning. The rectangle is centred on
        /// the anchor and spans twice the distance to the size point. Example: anchor (100,50) with
        /// size (130,70) gives x 70, y 30, width 60, height 40.
        /// </summary>
        public virtual RectangleF ScreenRectangle
        {
            get
            {
                if (_sizeScreen.IsEmpty) _container.PositionAnnotation(this);

                float w = Math.Abs(_anchorScreen.X - _sizeScreen.X);
                float h = Math.Abs(_anchorScreen.Y - _sizeScreen.Y);

                return new RectangleF(_anchorScreen.X - w, _anchorScreen.Y - h, 2 * w, 2 * h);
            }
        }


        /// <summary>
        /// The same centred rectangle in image pixels. If either point is missing, it asks the
        /// container to position the annotation. It returns Empty if that call reports failure or
        /// the points are still missing afterwards.
        /// </summary>
        public virtual RectangleF ImageRectangle
        {
            get
            {
                if (_anchorImage == null || _sizeImage == null)
                {
                    if (_container.PositionAnnotation(this) == false)
                        return RectangleF.Empty;
                }
                if (_anchorImage == null || _sizeImage == null) return RectangleF.Empty;

                float w = Math.Abs(_anchorImage.Value.X - _sizeImage.Value.X);
                float h = Math.Abs(_anchorImage.Value.Y - _sizeImage.Value.Y);

                return new RectangleF(_anchorImage.Value.X - w, _anchorImage.Value.Y - h, 2 * w, 2 * h);
            }
        }

        /// <summary>
        /// During creation it measures the drag between the create points. Otherwise it uses twice
        /// the anchor-to-size distance in screen pixels, rounded to three decimals. Both width and
        /// height must reach MinimumSizeDisplay: anchor (100,100) with size (103.5,104) gives 7 by
        /// 8, which fails against a minimum of 8.
        /// </summary>
        public virtual bool IsLargeEnough
        {
            get
            {
                if (_anchorScreen.IsEmpty || _sizeScreen.IsEmpty) _container.PositionAnnotation(this);
                
                float width;
                float height;

                if (_creating)
                {
                    width = Math.Abs(_createPtEnd.X - _createPtStart.X);
                    height = Math.Abs(_createPtEnd.Y - _createPtStart.Y);
                }
                else
                {
                    width = (float)Math.Round(2 * Math.Abs(_anchorScreen.X - _sizeScreen.X), 3);
                    height = (float)Math.Round(2 * Math.Abs(_anchorScreen.Y - _sizeScreen.Y), 3);
                }

                return (width >= MinimumSizeDisplay && height >= MinimumSizeDisplay);
            }
        }
        #endregion

        #region -- Properties (ShowShadow) -------------------------------------------------------------------
        /// <summary>
        /// Unlike the line properties, the shadow and highlight setters do not write changes back
        /// to the preferences.
        /// </summary>
        public virtual bool ShowShadow
        {
            get { return _showShadow; }
            set
            {
                if (_showShadow != value)
                {
                    _showShadow = value;
                }
            }
        }
        public Color ShadowColor
        {
            get { return _shadowColor; }
            set
            {
                if (_shadowColor != value)
                {
                    _shadowColor = value;
                }
            }
        }
        public float ShadowOffset
        {
            get { return _shadowOffset; }
            set
            {
                if (_shadowOffset != value)
                {
                    _shadowOffset = value;
                }
            }
        }
        #endregion

        #region -- Properties (ShowHighlight) ----------------------------------------------------------------
        public virtual bool ShowHighlight
        {
            get { return _showHighlight; }
            set
            {
                if (_showHighlight != value)
                {
                    _showHighlight = value;
                }
            }
        }
        public Color HighlightColor
        {
            get { return _highlightColor; }
            set
            {
                if (_highlightColor != value)
                {
                    _highlightColor = value;
                }
            }
        }
        public float HighlightOffset
        {
            get { return _highlightOffset; }
            set
            {
                if (_highlightOffset != value)
                {
                    _highlightOffset = value;
                }
            }
        }
        #endregion

        #region -- Properties (Bounds) -------------------------------------------------------------------
        /// <summary>
        /// The annotation takes ownership of the assigned region, and assigning a new one disposes
        /// the previous region. Callers therefore must not keep using a region after replacing it.
        /// IsClicked tests against this region.
        /// </summary>
        public System.Drawing.Region Bounds
        {
            get { return _bounds; }
            set
            {
                if (_bounds != null) _bounds.Dispose();
                _bounds = value;
            }
        }
        /// <summary>
        /// Same ownership and disposal rule as Bounds.
        /// </summary>
        public System.Drawing.Region TouchCore
        {
            get { return _touchCore; }
            set
            {
                if (_touchCore != null) _touchCore.Dispose();
                _touchCore = value;
            }
        }

        /// <summary>
        /// Test if the specified pt hits in the bounds of this object.
        /// </summary>
        /// <param name="pt">(CL) Point to test.</param>
        /// <returns>(CL) TRUE if the point is within the bounds.</returns>
        public virtual bool IsClicked(Point pt)
        {
            // Without bounds, no point counts as a hit.
            if (_bounds == null) return false;
            return _bounds.IsVisible(pt);
        }

        #endregion

        #region -- Properties (Activation) ---------------------------------------------------------------

        /// <summary>
        /// Deactivating empties both the drag-handle and drag-line lists. They stay empty until
        /// handles and lines are added again.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (!_active)
                {
                    ClearHandles();
                    ClearLines();
                }
            }
        }

        #endregion

        #region -- Properties (Handles) ------------------------------------------------------------------

        /// <summary>
        /// Returns the first handle, in list order, whose active region contains the point, so
        /// earlier handles win where regions overlap. Handles without a region are skipped.
        /// </summary>
        public virtual DragHandle IsHandleClicked(Point pt)
        {
            if (_handleList == null) return null;
            lock(_handleList)
            {
                foreach (DragHandle handle in _handleList)
                {
                    if (handle.ActiveRegion != null && handle.ActiveRegion.IsVisible(pt)) return handle;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a fresh list when none exists, instead of clearing.
        /// </summary>
        public virtual void ClearHandles()
        {
            if (_handleList == null)
            {
                _handleList = new List<DragHandle>();
                return;
            }
            _handleList.Clear();
        }
        /// <summary>
        /// Returns the new handle's position in the list, which is the index GetHandle and
        /// ActiveHandle use.
        /// </summary>
        public virtual int AddHandle(DragHandle handle)
        {
            _handleList.Add(handle);
            return _handleList.Count - 1;
        }
        public virtual int GetHandleCount()
        {
            return _handleList.Count;
        }
        /// <summary>
        /// Any index outside 0 to count minus 1 raises ArgumentException.
        /// </summary>
        public virtual DragHandle GetHandle(int index)
        {
            if (index < 0 || index >= _handleList.Count)
                throw new ArgumentException("Invalid drag handle index specified.", "index");
            return _handleList[index];
        }
        /// <summary>
        /// Index into the handle list, or -1 when none is active. The setter does not check the
        /// range.
        /// </summary>
        public int ActiveHandle
        {
            get { return _activeHandle; }
            set { _activeHandle = value; }
        }

        #endregion

        #region -- Properties (Lines) --------------------------------------------------------------------
        /// <summary>
        /// Same first-match rule as IsHandleClicked, applied to the drag lines.
        /// </summary>
        public virtual DragLine IsLineClicked(Point pt)
        {
            if (_lineList == null) return null;
            lock (_lineList)
            {
                foreach (DragLine dl in _lineList)
                {
                    if (dl.ActiveRegion != null && dl.ActiveRegion.IsVisible(pt)) return dl;
                }
            }
            return null;
        }
        public virtual void ClearLines()
        {
            if (_lineList == null)
            {
                _lineList = new List<DragLine>();
                return;
            }
            _lineList.Clear();
        }
        /// <summary>
        /// Returns the new line's position in the list, usable with GetLine and ActiveLine.
        /// </summary>
        public virtual int AddLine(DragLine line)
        {
            _lineList.Add(line);
            return _lineList.Count - 1;
        }
        public virtual int GetLineCount()
        {
            return _lineList.Count;
        }
        public virtual DragLine GetLine(int index)
        {
            if (index < 0 || index >= _lineList.Count)
                throw new ArgumentException("Invalid active line index specified.", "index");
            return _lineList[index];
        }
        public int ActiveLine
        {
            get { return _activeLine; }
            set { _activeLine = value; }
        }
        #endregion

        #region -- Serialize to Xml --------------------------------------------------------------------------
        /// <summary>
        /// Errors are traced and rethrown, so the caller learns that the element may be partly written.
        /// </summary>
        public virtual void ToXml(XmlTextWriter xw)
        {
            // Writes the concrete type's full name first, so FromXml can create the same class
            // before its fields are read.
            try
            {
                xw.WriteStartElement("Annotation");
                xw.WriteElementString("type", GetType().FullName);
                CoreToXml(xw);
                xw.WriteEndElement();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Element order here must match the read order in CoreFromXml exactly, because that method
        /// reads each element in sequence by name. A null line width writes an empty element, which
        /// the reader turns back into null. Anything added here must also be read at the same
        /// position in CoreFromXml.
        /// </summary>
        protected virtual void CoreToXml(XmlTextWriter xw)
        {
            xw.WriteElementString("version", version.ToString());
            xw.WriteElementString("name", _name);
            xw.WriteElementString("prevName", _prevName);

            DrawingTools.PointFNullToXml(_anchorImage, "anchorWorld", xw);

            DrawingTools.ColorToXml(_lineColor, "lineColor", xw);
            xw.WriteElementString("lineWidthImage", _lineWidthImage.ToString());

            xw.WriteElementString("showLine", _showLine.ToString());

            xw.WriteElementString("showShadow", _showShadow.ToString());
            DrawingTools.ColorToXml(_shadowColor, "shadowColor", xw);
            xw.WriteElementString("shadowOffset", _shadowOffset.ToString());

            xw.WriteElementString("showHighlight", _showHighlight.ToString());
            DrawingTools.ColorToXml(_highlightColor, "highlightColor", xw);
            xw.WriteElementString("highlightOffset", _highlightOffset.ToString());

            DrawingTools.PointFNullToXml(_sizeImage, "sizeAnchorWorld", xw);
        }


        /// <summary>
        /// Reads one Annotation element in four steps: choose the concrete type, create it from
        /// this assembly through its parameterless constructor, let it read its own fields, then
        /// consume the end tag. Every failure, including an unknown type, is rethrown wrapped in a
        /// single "Annotation deserialize exception".
        /// </summary>
        public static Annotation FromXml(XmlTextReader xr, CultureInfo ci)
        {
            try
            {
                Annotation a = null;
                xr.ReadStartElement("Annotation");  // "Annotation"
                string annType = xr.ReadElementString("type");
                // Types not starting with "QUAVIREX" come from an older format that has no usable
                // type name. There the version and name follow directly, so they are read here
                // instead of in CoreFromXml.
                if (annType.StartsWith("QUAVIREX") == false)
                {
                    annType = string.Empty; // Potential QUAVIREX 4.x+ Annotations
                    // In this layout the version and name follow the type element directly, so
                    // they are consumed here and must be handed on to CoreFromXml.
                    int ver = Int32.Parse(xr.ReadElementString("version"));  // Version
                    string name = xr.ReadElementString("name");  // Name
                    // Let's recover the annotation based on version, name
                    if (name.StartsWith("rs"))
                    {
                        switch (name[2])
                        {
                            case 'R': annType = "QUAVIREX.Shared.Controls.RectangleRegionSegment"; break;
                            case 'E': annType = "QUAVIREX.Shared.Controls.EllipseRegionSegment"; break;
                            case 'P': annType = "QUAVIREX.Shared.Controls.PolygonRegionSegment"; break;
                        }
                    }
                    if (annType.Length <= 0)
                        throw new Exception("Unable to recover valid annotation type from XML");
                    _typeRecovered = new TypeRecoveredInfo(ver, name); // Clue for CoreFromXml
                }
                else if (annType.StartsWith("QUAVIREX_Shared"))
                {
                    // Maps the underscore-prefixed type names onto the current namespace, e.g.
                    // "QUAVIREX_Shared.X" becomes "QUAVIREX.Shared.Controls.X".
                    annType = annType.Replace("QUAVIREX_Shared", "QUAVIREX.Shared.Controls");
                }

                if (annType.Length > 0)
                {
                    // CreateInstance returns null when the type is not found in this assembly; the
                    // next line turns that into an exception.
                    a = (Annotation)System.Reflection.Assembly.GetExecutingAssembly().CreateInstance(annType);
                    if (a == null) throw new Exception("CreateInstance failure for " + annType);
                    a.CoreFromXml(xr, ci);
                }
                // Consumes the closing Annotation tag, so the concrete reader must stop exactly
                // before it.
                xr.ReadEndElement();
                return a;
            }
            catch (Exception ex)
            {
                throw new Exception("Annotation deserialize exception", ex);
            }
        }

        /// <summary>
        /// Reads the fields written by CoreToXml, in the same order. Version and name come from
        /// _typeRecovered when FromXml already consumed them, otherwise from the stream. Either
        /// way, a version above the current one is rejected before anything else is read.
        /// </summary>
        protected virtual void CoreFromXml(XmlTextReader xr, CultureInfo ci)
        {
            if (_typeRecovered != null)
            {
                _fromXmlVer = _typeRecovered.Ver;
                if (_fromXmlVer > version)
                    throw new Exception("Invalid Annotation version");
                _name = _typeRecovered.Name;
                _typeRecovered = null;
            }
            else
            {
                _fromXmlVer = Int32.Parse(xr.ReadElementString("version"));
                if (_fromXmlVer > version)
                    throw new Exception("Invalid Annotation version");
                _name = xr.ReadElementString("name");
            }

            _prevName = xr.ReadElementString("prevName");
           
            _anchorImage = DrawingTools.PointFNullFromXml("anchorWorld", xr, ci);

            // Format versions below 2 still carry screen width and height elements. They are read
            // and discarded only to move the reader past them.
            if (_fromXmlVer < 2)    // prior to 1.0.2.8
            {
                xr.ReadElementString("widthScreen");
                xr.ReadElementString("heightScreen");
            }
            
            _lineColor = DrawingTools.ColorFromXml("lineColor", xr);

            // Format versions below 3 store a display-pixel "lineWidth". With a container, it is
            // converted to image pixels at once. Without one, it is kept as the legacy display
            // width, and LineWidthImage converts it later once a factor is known.
            if (_fromXmlVer < 3)    // prior to officially release v2.0.0.0
            {
                float lw = float.Parse(xr.ReadElementString("lineWidth"), NumberStyles.Any, ci);
                if (_container != null)
                {
                    _lineWidthImage = lw / (float)_container.ImageToDisplayFactor;
                    _lineWidthDisplay = null;
                }
                else
                {
                    _lineWidthDisplay = lw;
                    _lineWidthImage = null;
                }
            }
            else
            {
                // An empty element means the width was null when written.
                string s = xr.ReadElementString("lineWidthImage");
                if (s.Length > 0)
                    _lineWidthImage = float.Parse(s, NumberStyles.Any, ci);
                else
                    _lineWidthImage = null;
            }
        
            // bool.Parse accepts the "True"/"False" text that CoreToXml writes through ToString.
            _showLine = bool.Parse(xr.ReadElementString("showLine"));
        
            _showShadow = bool.Parse(xr.ReadElementString("showShadow"));
            _shadowColor = DrawingTools.ColorFromXml("shadowColor", xr);
            _shadowOffset = float.Parse(xr.ReadElementString("shadowOffset"), NumberStyles.Any, ci);

            _showHighlight = bool.Parse(xr.ReadElementString("showHighlight"));
            _highlightColor = DrawingTools.ColorFromXml("highlightColor", xr);
            _highlightOffset = float.Parse(xr.ReadElementString("highlightOffset"), NumberStyles.Any, ci);

            // Read last, matching its position at the end of CoreToXml.
            _sizeImage = DrawingTools.PointFNullFromXml("sizeAnchorWorld", xr, ci);
         }

        #endregion

        #region -- General -----------------------------------------------------------------------------------

        /// <summary>
        /// The base throws for both Replicate and IsReplica, so any type that is copied must
        /// override them.
        /// </summary>
        public virtual Annotation Replicate()
        {
            throw new Exception("Replicate not implemented");
        }

        public virtual bool IsReplica(Annotation other)
        {
            throw new Exception("IsReplica not implemented");
        }

        /// <summary>
        /// Point-count limits. The base allows from zero up to the polygon dialog's maximum.
        /// </summary>
        public virtual int MinPoints
        {
            get { return 0; }
        }

        public virtual int MaxPoints
        {
            get { return PolygonPointsDialog.MaximumPolyPoints; }
        }

        #endregion
    }
}
