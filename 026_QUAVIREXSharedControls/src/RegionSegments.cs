 /*
  * Defines ellipse and polygon region segments: annotations that fix their own look (no angle,
  * shadow, highlight or fill, and an outline always drawn in the preferred region color) and carry
  * a sense value. Each kind starts in creating mode from one image point and is shaped by
  * mouse-driven calls. When Creating turns false it registers itself through the container's
  * ActivateRegionSegment. Replicate and IsReplica copy and compare the field state, and the XML
  * overrides append a version and the sense after the base data. OrigRegionSegment is a read-only
  * record loaded from a separate XML layout that turns stored fractional points into image points.
  */
 using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Media;

namespace QUAVIREX.Shared.Controls
{

  /// <summary>
  /// Ellipse region segment stored as a center anchor plus a corner point in image space; the
  /// rectangle is rebuilt from their offsets.
  /// </summary>
  public class EllipseRegionSegment : EllipseAnnotation, RegionSegment
  {
    /// <summary>
    /// Defaults to Add, so the parameterless and point constructors yield an adding segment unless
    /// Sense or the XML says otherwise.
    /// </summary>
    protected enRegionSegmentSense _sense = enRegionSegmentSense.Add;

    public enRegionSegmentSense Sense
    {
      get { return _sense; }
      set { _sense = value; }
    }

    #region Overrides
    public override string BaseName
    {
      get { return Properties.Resources.AnnotationSafeName_EllipseRegSeg; }
    }
    public override bool IsRegionSegment
    {
      get { return true; }
    }

    public override bool Creating
    {
      get
      {
        return _creating;
      }
      // Acts only on a real change, and ActivateRegionSegment runs only on the true-to-false
      // transition, so a finished segment must already have a container.
      set
      {
        if (_creating != value)
        {
          _creating = value;
          if (!_creating)
          {
            _container.ActivateRegionSegment(this);
          }
        }
      }
    }
    public override double Angle
    {
      get
      {
        return 0;
      }
      // The argument is ignored and the backing field is forced to the fixed value, so IsReplica
      // and the copy constructor see the same value the getter reports; the other fixed-style
      // properties below do the same.
      set
      {
        _angle = 0;
      }
    }
    public override bool ShowLine
    {
      get
      {
        return true;
      }
      set
      {
        _showLine = true;
      }
    }
    public override Color LineColor
    {
      get
      {
        return ObjectPreferences.RegionOutlineColor;
      }
      set
      {
        _lineColor = ObjectPreferences.RegionOutlineColor;
      }
    }
    public override bool ShowFill
    {
      get
      {
        return false;
      }
      set
      {
        _showFill = false;
      }
    }
    /// <summary>
    /// While the shape is being dragged the width is a flat 2; afterwards the image-space width is
    /// computed once and cached. For example, border width 3 with a display factor of 1.5 caches 2.
    /// The getter itself returns the display width.
    /// </summary>
    public override float LineWidth
    {
      get
      {
        if (_creating)
        {
          return 2;
        }
        else
        {
          if (_container != null && !_lineWidthImage.HasValue)
          {
            _lineWidthImage = ObjectPreferences.RegionBorderWidth / (float)_container.ImageToDisplayFactor.Value;
          }
          return ObjectPreferences.RegionBorderWidth;
        }
      }
    }
    public override bool ShowShadow
    {
      get
      {
        return false;
      }
      set
      {
        _showShadow = false;
      }
    }
    public override bool ShowHighlight
    {
      get
      {
        return false;
      }
      set
      {
        _showHighlight = false;
      }
    }
    public override Annotation Replicate()
    {
      return new EllipseRegionSegment(this);
    }
    
    /// <summary>
    /// Field-by-field comparison; the type check by full name runs first, so the cast below cannot
    /// yield null for a non-null argument.
    /// </summary>
    public override bool IsReplica(Annotation other)
    {
      // An "is replica" test to see if this annotation is a duplicate of the supplied annotation
      if (other == null)
        return false;
      // type match
      if (other.GetType().FullName != GetType().FullName)
        return false;
      EllipseRegionSegment otherErs = other as EllipseRegionSegment;
      // name match
      if (_name != otherErs._name)
        return false;
      if (_prevName != otherErs._prevName)
        return false;
      // anchor match
      if (!DrawingTools.ArePointFNullsEqual(_anchorImage, otherErs._anchorImage))
        return false;
      // size match
      if (!DrawingTools.ArePointFNullsEqual(_sizeImage, otherErs._sizeImage))
        return false;
      // shadow match
      if (_shadowColor != otherErs._shadowColor)
        return false;
      if (_shadowOffset != otherErs._shadowOffset)
        return false;
      // highlight match
      if (_highlightColor != otherErs._highlightColor)
        return false;
      if (_highlightOffset != otherErs._highlightOffset)
        return false;
      // shadow/highlight flags match
      if (_showShadow != otherErs._showShadow)
        return false;
      if (_showHighlight != otherErs._showHighlight)
        return false;
      // line match
      if (_lineColor != otherErs._lineColor)
        return false;
      if (_lineWidthImage != otherErs._lineWidthImage)
        return false;
      if (_showLine != otherErs._showLine)
        return false;
      if (_widthScreen != otherErs._widthScreen)
        return false;
      if (_heightScreen != otherErs._heightScreen)
        return false;
      // fill match
      if (_showFill != otherErs._showFill)
        return false;
      if (_fillColor != otherErs._fillColor)
        return false;
      // others
      if (_angle != otherErs._angle)
        return false;
      if (_sense != otherErs._sense)
        return false;
      // done
      return true;
    }

    /// <summary>
    /// Both axes must reach the minimum, so a long thin ellipse is rejected even if its other side
    /// is large.
    /// </summary>
    public override bool IsLargeEnough
    {
      get
      {
        RectangleF rectI = ImageRectangle;
        return rectI.Width >= MinimumSizeImage && rectI.Height >= MinimumSizeImage;
      }
    }
    #endregion

    /// <summary>
    /// Version written to and checked against the XML; readers reject anything newer than this.
    /// </summary>
    protected int ersVersion = 1;

    public EllipseRegionSegment()
      : base()
    {
      // dummy ctor for XML operations
    }
    /// <summary>
    /// Starts interactive creation with start and end at the same point; ImageRectangle uses these
    /// until Creating turns false.
    /// </summary>
    public EllipseRegionSegment(Point pt)
      : base()
    {
      _creating = true;
      _createPtStart = pt;
      _createPtEnd = pt;
    }
    /// <summary>
    /// Stores the center as anchor and the bottom-right corner as size point. For example, pt
    /// (10,20) and size (40,30) give anchor (30,35) and size point (50,50).
    /// </summary>
    public EllipseRegionSegment(Point pt, Size sz, enRegionSegmentSense sense)
      : base()
    {
      _anchorImage = new PointF(pt.X + sz.Width / 2f, pt.Y + sz.Height / 2f);
      _sizeImage = new PointF(pt.X + sz.Width, pt.Y + sz.Height);
      _sense = sense;
      _widthScreen = -1;
      _heightScreen = -1;
    }

    /// <summary>
    /// Copies image-space and style state but resets screen positions, bounds, container, parent
    /// and handle lists, so the replica is detached until added again.
    /// </summary>
    public EllipseRegionSegment(EllipseRegionSegment src)
      : base()
    {
      #region Copy from Annotation
      _name = src._name;
      _prevName = src._prevName;
      _anchorImage = src._anchorImage;
      _anchorScreen = PointF.Empty;
      _bounds = null;
      _container = null;
      _parent = null;
      _handleList = new System.Collections.Generic.List<DragHandle>();
      _activeHandle = -1;
      _lineList = new System.Collections.Generic.List<DragLine>();
      _activeLine = -1;
      _sizeImage = src._sizeImage;
      _sizeScreen = PointF.Empty;
      _shadowColor = src._shadowColor;
      _shadowOffset = src._shadowOffset;
      _highlightColor = src._highlightColor;
      _highlightOffset = src._highlightOffset;
      _showShadow = src._showShadow;
      _showHighlight = src._showHighlight;
      _lineColor = src._lineColor;
      // Image-space width is copied while screen anchor and size stay empty, so screen geometry is
      // recomputed once placed.
      _lineWidthImage = src._lineWidthImage;   // do NOT pass down anything representing screen points since this annotation has not been added yet
      _lineWidthDisplay = src._lineWidthDisplay;
      _showLine = src._showLine;
      _widthScreen = src._widthScreen;
      _heightScreen = src._heightScreen;
      _showFill = src._showFill;
      _fillColor = src._fillColor;
      _angle = src._angle;
      #endregion
      #region Copy from RegionSegment
      _sense = src._sense;
      #endregion
    }
    /// <summary>
    /// While creating, the rectangle comes from the two drag points; otherwise the anchor and size
    /// point define half-width and half-height. For example, anchor (30,35) and size point (50,50)
    /// give hw 20 and hh 15, rectangle (10,20,40,30).
    /// </summary>
    public override RectangleF ImageRectangle
    {
      get
      {
        if (_creating)
        {
          return DrawingMath.NormalizeRectangle(_createPtStart, _createPtEnd);
        }
        else
        {
          // A missing anchor or size point makes the container position the annotation before the
          // values are read.
          if (!_anchorImage.HasValue || ! _sizeImage.HasValue)
          {
            _container.PositionAnnotation(this);
          }
          float hw = Math.Abs(_anchorImage.Value.X - _sizeImage.Value.X);
          float hh = Math.Abs(_anchorImage.Value.Y - _sizeImage.Value.Y);
          return new RectangleF(_anchorImage.Value.X - hw, _anchorImage.Value.Y - hh, 2 * hw, 2 * hh);
        }
      }
    }
    public override RectangleF ScreenRectangle
    {
      get
      {
        if (_creating)
        {
          return DrawingMath.NormalizeRectangle(_container.TargetControl.ImageToDisplay(_createPtStart).Value, _container.TargetControl.ImageToDisplay(_createPtEnd).Value);
        }
        else
        {
          // PointF.Empty serves as the not-yet-computed marker for screen positions and triggers
          // repositioning.
          if (_anchorScreen == PointF.Empty || _sizeScreen == PointF.Empty)
          {
            _container.PositionAnnotation(this);
          }
          float hw = Math.Abs(_anchorScreen.X - _sizeScreen.X);
          float hh = Math.Abs(_anchorScreen.Y - _sizeScreen.Y);
          return new RectangleF(_anchorScreen.X - hw, _anchorScreen.Y - hh, 2 * hw, 2 * hh);
        }
      }
    }
    /// <summary>
    /// The element order (base data, version, sense) is exactly what CoreFromXml reads back, so
    /// both must change together.
    /// </summary>
    protected override void CoreToXml(XmlTextWriter xw)
    {
      #region Write the xml
      base.CoreToXml(xw);
      xw.WriteElementString("ersVersion", ersVersion.ToString());
      xw.WriteElementString("sense", ((int)_sense).ToString());
      #endregion
    }
    protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
    {
      base.CoreFromXml(xr, ci);
      // Older or equal versions are accepted; only a version above ersVersion throws.
      if (int.Parse(xr.ReadElementString("ersVersion")) > ersVersion)
      {
        throw new Exception("Invalid EllipseRegionSegment version");
      }
      // The sense is stored as its integer value and cast back without a range check.
      _sense = (enRegionSegmentSense)int.Parse(xr.ReadElementString("sense"));
    }
  }

  /// <summary>
  /// Polygon region segment built vertex by vertex; during creation the last array entry is a
  /// floating point that follows the mouse.
  /// </summary>
  public class PolygonRegionSegment : PolygonAnnotation, RegionSegment
  {
    protected enRegionSegmentSense _sense = enRegionSegmentSense.Add;

    public enRegionSegmentSense Sense
    {
      get { return _sense; }
      set { _sense = value; }
    }

    #region Overrides
    public override string BaseName
    {
      get { return Properties.Resources.AnnotationSafeName_PolygonRegSeg; }
    }
    public override bool IsRegionSegment
    {
      get { return true; }
    }
    public override bool Creating
    {
      get
      {
        return _creating;
      }
      set
      {
        if (_creating != value)
        {
          _creating = value;
          if (!_creating)
          {
            _container.ActivateRegionSegment(this);
          }
        }
      }
    }
    public override double Angle
    {
      get
      {
        return 0;
      }
      set
      {
        _angle = 0;
      }
    }
    public override bool ShowLine
    {
      get
      {
        return true;
      }
      set
      {
        _showLine = true;
      }
    }
    public override Color LineColor
    {
      get
      {
        return ObjectPreferences.RegionOutlineColor;
      }
      set
      {
        _lineColor = ObjectPreferences.RegionOutlineColor;
      }
    }
    public override bool ShowFill
    {
      get
      {
        return false;
      }
      set
      {
        _showFill = false;
      }
    }
    public override float LineWidth
    {
      get
      {
        if (_creating)
        {
          return 2;
        }
        else
        {
          if (_container != null && !_lineWidthImage.HasValue)
          {
            _lineWidthImage = ObjectPreferences.RegionBorderWidth / (float)_container.ImageToDisplayFactor.Value;
          }
          return ObjectPreferences.RegionBorderWidth;
        }
      }
    }
    public override bool ShowShadow
    {
      get
      {
        return false;
      }
      set
      {
        _showShadow = false;
      }
    }
    public override bool ShowHighlight
    {
      get
      {
        return false;
      }
      set
      {
        _showHighlight = false;
      }
    }
    public override Annotation Replicate()
    {
      return new PolygonRegionSegment(this);
    }

    /// <summary>
    /// Besides the shared fields, compares point count and every image point; if either point array
    /// is null the result is false, even when both are null.
    /// </summary>
    public override bool IsReplica(Annotation other)
    {
      // An "is replica" test to see if this annotation is a duplicate of the supplied annotation
      if (other == null)
        return false;
      // type match
      if (other.GetType().FullName != GetType().FullName)
        return false;
      PolygonRegionSegment otherPrs = other as PolygonRegionSegment;
      // name match
      if (_name != otherPrs._name)
        return false;
      if (_prevName != otherPrs._prevName)
        return false;
      // anchor match
      if (!DrawingTools.ArePointFNullsEqual(_anchorImage, otherPrs._anchorImage))
        return false;
      // size match
      if (!DrawingTools.ArePointFNullsEqual(_sizeImage, otherPrs._sizeImage))
        return false;
      // shadow match
      if (_shadowColor != otherPrs._shadowColor)
        return false;
      if (_shadowOffset != otherPrs._shadowOffset)
        return false;
      // highlight match
      if (_highlightColor != otherPrs._highlightColor)
        return false;
      if (_highlightOffset != otherPrs._highlightOffset)
        return false;
      // shadow/highlight flags match
      if (_showShadow != otherPrs._showShadow)
        return false;
      if (_showHighlight != otherPrs._showHighlight)
        return false;
      // line match
      if (_lineColor != otherPrs._lineColor)
        return false;
      if (_lineWidthImage != otherPrs._lineWidthImage)
        return false;
      if (_showLine != otherPrs._showLine)
        return false;
      if (_widthScreen != otherPrs._widthScreen)
        return false;
      if (_heightScreen != otherPrs._heightScreen)
        return false;
      // fill match
      if (_showFill != otherPrs._showFill)
        return false;
      if (_fillColor != otherPrs._fillColor)
        return false;
      // others
      if (_angle != otherPrs._angle)
        return false;
      if (_numPts != otherPrs._numPts)
        return false;
      if (_ptsImage == null || otherPrs._ptsImage == null)
        return false;
      // The count must also match the array length so the loop below stays in bounds for both
      // arrays.
      if (_numPts != _ptsImage.Length || _ptsImage.Length != otherPrs._ptsImage.Length)
        return false;
      for (int i = 0; i < _numPts; i++)
      {
        if (!DrawingTools.ArePointFNullsEqual(new Nullable<PointF>(_ptsImage[i]), new Nullable<PointF>(otherPrs._ptsImage[i])))
          return false;
      }
      if (_sense != otherPrs._sense)
        return false;
      // done
      return true;
    }

    /// <summary>
    /// Moves only the floating last vertex and drops the cached screen points so they are not
    /// reused with old values.
    /// </summary>
    public override void UpdateDragPoint(System.Drawing.PointF pt)
    {
      if (!_creating)
      {
        throw new Exception("UpdateDragPoint called outside of polygon creation");
      }
      _ptsImage[_numPts - 1] = new PointF(pt.X, pt.Y);
      _ptsScreen = null;
    }
    /// <summary>
    /// Commits the floating vertex at pt and appends a new floating one. Points closer than 1 image
    /// unit to the last committed vertex are refused, and the first edge must also reach
    /// MinimumSizeImage. For example, [A, B] with pt P becomes [A, P, P] with the active handle at
    /// index 2.
    /// </summary>
    public override bool AddDragPoint(System.Drawing.PointF pt)
    {
      if (!_creating)
      {
        throw new Exception("AddDragPoint called outside of polygon creation");
      }
      float d = DrawingMath.Distance(_ptsImage[_numPts - 2], pt);
      if (d < 1.0)  // this is a bit arbitrary
      {
        return false;
      }
      if (_numPts <= 2 && d < MinimumSizeImage)
      {
        return false;
      }
      // A new array one longer is built; every entry except the old floating one is copied, then
      // pt is written twice, once committed and once as the new floating vertex.
      PointF[] newPts = new PointF[_numPts + 1];
      int i = 0;
      for (; i < _numPts - 1; i++)
      {
        newPts[i] = _ptsImage[i];
      }
      newPts[i++] = new PointF(pt.X, pt.Y);
      newPts[i++] = new PointF(pt.X, pt.Y);
      _ptsImage = newPts;
      _ptsScreen = null;
      _numPts = _ptsImage.Length;
      // The anchor is kept at the vertex mean while points are being added.
      _anchorImage = DrawingMath.Mean(_ptsImage);
      _activeHandle = _numPts - 1;
      return true;
    }
    /// <summary>
    /// Places the floating vertex at pt, then trims trailing duplicates. For example, [A, B, C, C]
    /// trims to [A, B, C]. With fewer than three points left it beeps and stays in creating mode.
    /// </summary>
    public override void FinalDragPoint(System.Drawing.PointF pt)
    {
      if (!_creating)
      {
        throw new Exception("FinalDragPoint called outside of polygon creation");
      }
      _ptsImage[_numPts - 1] = new PointF(pt.X, pt.Y);
      int i = _numPts;
      // Only trailing equal pairs are removed; AddDragPoint already keeps committed neighbours at
      // least 1 unit apart.
      while (i > 1 && _ptsImage[i - 1] == _ptsImage[i - 2])      
        i--;
      if (i < 3)
      { 
        SystemSounds.Beep.Play();
        return;
      }
      _numPts = i;
      if (_numPts < _ptsImage.Length)
      {
        PointF[] newPts = new PointF[_numPts];
        for (i = 0; i < _numPts; i++)
        {
          newPts[i] = _ptsImage[i];
        }
        _ptsImage = newPts;
      }
      _anchorImage = DrawingMath.Mean(_ptsImage);
      _ptsScreen = null;      
      // Going through the property, not the field, is what triggers ActivateRegionSegment on the
      // container.
      Creating = false;
    }
    /// <summary>
    /// Finishes like FinalDragPoint but without moving the floating vertex, so the last position
    /// from UpdateDragPoint is kept unless it duplicates the previous point.
    /// </summary>
    public override void EscapeDragPoint()
    {
      if (!_creating)
      {
        throw new Exception("EscapeDragPoint called outside of polygon creation");
      }
      int i = _numPts;
      while (i > 1 && _ptsImage[i - 1] == _ptsImage[i - 2])
        i--;
      if (i < 3)
      {
        SystemSounds.Beep.Play();
        return;
      }
      _numPts = i;
      if (_numPts < _ptsImage.Length)
      {
        PointF[] newPts = new PointF[_numPts];
        for (i = 0; i < _numPts; i++)
        {
          newPts[i] = _ptsImage[i];
        }
        _ptsImage = newPts;
      }
      _anchorImage = DrawingMath.Mean(_ptsImage);
      _ptsScreen = null;
      Creating = false;
    }
    /// <summary>
    /// Only the first edge is measured, matching the first-edge minimum that AddDragPoint enforces.
    /// </summary>
    public override bool IsLargeEnough
    {
      get
      {
        if (_ptsImage == null)
        {
          return false;
        }
        if (_numPts < 2)
        {
          return false;
        }
        else
        {
          return DrawingMath.Distance(_ptsImage[1], _ptsImage[0]) >= MinimumSizeImage;
        }
      }
    }
    #endregion

    /// <summary>
    /// Version written to and checked against the XML, handled the same way as ersVersion.
    /// </summary>
    protected int prsVersion = 1;

    public PolygonRegionSegment()
      : base()
    {
      // dummy ctor for XML operations
    }
    /// <summary>
    /// Starts creation with two equal points; index 1 is the floating vertex and the active handle.
    /// </summary>
    public PolygonRegionSegment(Point pt)
      : base()
    {
      _creating = true;
      _createPtStart = pt;
      _createPtEnd = pt;
      _ptsImage = new PointF[2];
      _ptsImage[0] = pt;
      _ptsImage[1] = pt;
      _numPts = 2;
      _activeHandle = _numPts - 1;
    }
    /// <summary>
    /// Stores the caller's array itself rather than a copy and sets the anchor to the vertex mean.
    /// For example, (0,0), (4,0), (4,2), (0,2) give (2,1). An empty array gives NaN, since 0f/0 is
    /// NaN in float arithmetic.
    /// </summary>
    public PolygonRegionSegment(PointF[] pts, enRegionSegmentSense sense)
      : base()
    {
      // VB polys do not have screen points
      _ptsScreen = null;
      _anchorScreen = PointF.Empty;
      _sizeScreen = PointF.Empty;

      _ptsImage = pts;
      _numPts = _ptsImage.Length;
      float mx = 0;
      float my = 0;
      for (int i = 0; i < _numPts; i++)
      { 
        mx += pts[i].X;
        my += pts[i].Y;
      }
      mx /= _numPts;
      my /= _numPts;
      _anchorImage = new PointF(mx, my);
      _sizeImage = null;
      _sense = sense;
    }

    /// <summary>
    /// Detached copy like the ellipse constructor, but the point arrays are copied element by
    /// element so later edits to either polygon don't affect the other.
    /// </summary>
    public PolygonRegionSegment(PolygonRegionSegment src)
      : base()
    {
      // copy from Annnotation class
      _name = src._name;
      _prevName = src._prevName;
      _anchorImage = src._anchorImage;
      _anchorScreen = PointF.Empty;
      _bounds = null;
      _container = null;
      _parent = null;
      _handleList = new System.Collections.Generic.List<DragHandle>();
      _activeHandle = -1;
      _lineList = new System.Collections.Generic.List<DragLine>();
      _activeLine = -1;
      _sizeImage = src._sizeImage;
      _sizeScreen = PointF.Empty;
      _shadowColor = src._shadowColor;
      _shadowOffset = src._shadowOffset;
      _highlightColor = src._highlightColor;
      _highlightOffset = src._highlightOffset;
      _showShadow = src._showShadow;
      _showHighlight = src._showHighlight;
      _lineColor = src._lineColor;
      _lineWidthImage = src._lineWidthImage;   // do NOT pass down anything representing screen points since this annotation has not been added yet
      _lineWidthDisplay = src._lineWidthDisplay;
      _showLine = src._showLine;
      _widthScreen = src._widthScreen;
      _heightScreen = src._heightScreen;
      _showFill = src._showFill;
      _fillColor = src._fillColor;
      _angle = src._angle;

      // copy from PolygonAnnotation class
      _numPts = src._numPts;
      // Each array is allocated only if the source has one, both sized by the source point count.
      if (src._ptsScreen != null)
      {
        _ptsScreen = new PointF[_numPts];
      }
      if (src._ptsImage != null)
      {
        _ptsImage = new PointF[_numPts];
      }
      for (int i = 0; i < _numPts; i++)
      {
        if (src._ptsScreen != null)
        {
          _ptsScreen[i] = new PointF(src._ptsScreen[i].X, src._ptsScreen[i].Y);
        }
        if (src._ptsImage != null)
        { 
          _ptsImage[i] = new PointF(src._ptsImage[i].X, src._ptsImage[i].Y);
        }
      }

      // copy from RegionSegment class
      _sense = src._sense;
    }

    protected override void CoreToXml(XmlTextWriter xw)
    {
      #region Write the xml
      base.CoreToXml(xw);
      xw.WriteElementString("prsVersion", prsVersion.ToString());
      xw.WriteElementString("sense", ((int)_sense).ToString());
      #endregion
    }
    /// <summary>
    /// Must read the same element order CoreToXml writes: base data, version, then sense.
    /// </summary>
    protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
    {
      base.CoreFromXml(xr, ci);
      if (int.Parse(xr.ReadElementString("prsVersion")) > prsVersion)
      {
        throw new Exception("Invalid PolygonRegionSegment version");
      }
      _sense = (enRegionSegmentSense)int.Parse(xr.ReadElementString("sense"));
    }
  }

  /// <summary>
  /// Read-only region segment loaded from its own XML layout; values are set only in FromXml.
  /// </summary>
  public class OrigRegionSegment
  {
    // data members
    private enRegionSegmentType _type;
    private enRegionSegmentSense _sense;
    private Point _location;
    private Size _size;
    private PointF[] _points;

    public OrigRegionSegment()
    {
      // intentionally left blank
    }

    public Point Location
    {
      get { return _location; }
    }
    public Size Size
    {
      get { return _size; }
    }
    /// <summary>
    /// Returns points only for the Quadrilateral type, scaling each stored fraction by the size and
    /// offsetting by the location; the int cast truncates. For example, location (100,50), size
    /// (200,80) and fraction (0.5,0.25) give (200,70).
    /// </summary>
    public Point[] ImagePoints
    {
      get
      {
        if (_type != enRegionSegmentType.Quadrilateral)
        {
          return null;
        }
        Point[] ret = new Point[_points.Length];
        for (int i = 0; i < _points.Length; i++)
        {
          ret[i] = new Point(_location.X + (int)(_size.Width * _points[i].X), Location.Y + (int)(_size.Height * _points[i].Y));
        }
        return ret;
      }
    }

    public enRegionSegmentType Type
    {
      get
      {
        return _type;
      }
    }
    public enRegionSegmentSense Sense
    {
      get
      {
        return _sense;
      }
    }
    /// <summary>
    /// Reads a fixed element order: an optional objType, version (only 1 accepted), type, sense,
    /// location, size, numPoints, then point_0 onward. Any failure is rethrown wrapped, with the
    /// original as the inner exception.
    /// </summary>
    public static OrigRegionSegment FromXml(XmlTextReader xr, CultureInfo ci)
    {
      OrigRegionSegment orsRet = null;
      try
      {
        xr.ReadStartElement("RegionSegment");
        if (xr.Name == "objType")
        {
          xr.ReadElementString("objType");
        }

        int ver = int.Parse(xr.ReadElementString("version"));
        if (ver != 1)
        {
          throw new Exception("Invalid OrigRegionSegment version");
        }
        orsRet = new OrigRegionSegment();
        orsRet._type = (enRegionSegmentType)int.Parse(xr.ReadElementString("type"));
        orsRet._sense = (enRegionSegmentSense)int.Parse(xr.ReadElementString("sense"));
        orsRet._location = LorraRex.XmlHelpers.PointFromXml("location", xr);
        orsRet._size = LorraRex.XmlHelpers.SizeFromXml("size", xr);
        int numPts = int.Parse(xr.ReadElementString("numPoints"));
        // A zero or negative count leaves the points null, and ImagePoints relies on them for
        // quadrilaterals.
        if (numPts <= 0)
        { 
          orsRet._points = null;
        }
        else
        {
          orsRet._points = new PointF[numPts];
          for (int i = 0; i < numPts; i++)
          {
            orsRet._points[i] = LorraRex.XmlHelpers.PointFFromXml("point_" + i.ToString(), xr, ci);
          }
        }
        // The end element is consumed so the reader sits after this record for the caller.
        xr.ReadEndElement();
      }
      catch (Exception ex)
      {
        throw new Exception("Exception in RegionSegment.OrigRegionSegmentFromXml: ", ex);
      }
      return orsRet;
    }
     
    protected static int version = 2;
  }
  
}
