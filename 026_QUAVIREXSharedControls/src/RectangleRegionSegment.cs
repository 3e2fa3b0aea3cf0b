using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace QUAVIREX.Shared.Controls
{
  /// <summary>
  /// A rectangular piece of a region (amplify, mapping, ...): adds to or removes from the region
  /// according to Sense. Same behaviour as EllipseRegionSegment in RegionSegments.cs, on a
  /// RectangleAnnotation; old files name it "rsR..." (Annotation.FromXml).
  /// </summary>
  public class RectangleRegionSegment : RectangleAnnotation, RegionSegment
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
      get { return Properties.Resources.AnnotationSafeName_Rect; }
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
            // Leaving creation hands the finished segment to the container. Setting the same value
            // twice does not activate it a second time.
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
        // Segment styling is fixed. Setters ignore the value and store the forced one, so saved or
        // copied state matches the getters.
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
        // A fixed width of 2 is used while the user is still dragging out the shape.
        if (_creating)
        {
          return 2;
        }
        else
        {
          if (_container != null && !_lineWidthImage.HasValue)
          {
            // The image-space width is cached once, on first use after creation, from the display
            // factor at that moment. The returned width is always the preference value in display
            // units.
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
      return new RectangleRegionSegment(this);
    }
    
    public override bool IsReplica(Annotation other)
    {
      // An "is replica" test to see if this annotation is a duplicate of the supplied annotation
      if (other == null)
        return false;
      // type match
      if (other.GetType().FullName != GetType().FullName)
        return false;
      // The type check above guarantees this cast succeeds.
      RectangleRegionSegment otherRrs = other as RectangleRegionSegment;
      // name match
      if (_name != otherRrs._name)
        return false;
      if (_prevName != otherRrs._prevName)
        return false;
      // anchor match
      if (!DrawingTools.ArePointFNullsEqual(_anchorImage, otherRrs._anchorImage))
        return false;
      // size match
      if (!DrawingTools.ArePointFNullsEqual(_sizeImage, otherRrs._sizeImage))
        return false;
      // shadow match
      if (_shadowColor != otherRrs._shadowColor)
        return false;
      if (_shadowOffset != otherRrs._shadowOffset)
        return false;
      // highlight match
      if (_highlightColor != otherRrs._highlightColor)
        return false;
      if (_highlightOffset != otherRrs._highlightOffset)
        return false;
      // shadow/highlight flags match
      if (_showShadow != otherRrs._showShadow)
        return false;
      if (_showHighlight != otherRrs._showHighlight)
        return false;
      // line match
      if (_lineColor != otherRrs._lineColor)
        return false;
      if (_lineWidthImage != otherRrs._lineWidthImage)
        return false;
      if (_showLine != otherRrs._showLine)
        return false;
      if (_widthScreen != otherRrs._widthScreen)
        return false;
      if (_heightScreen != otherRrs._heightScreen)
        return false;
      // fill match
      if (_showFill != otherRrs._showFill)
        return false;
      if (_fillColor != otherRrs._fillColor)
        return false;
      // others
      if (_angle != otherRrs._angle)
        return false;
      if (_sense != otherRrs._sense)
        return false;
      // done
      return true;
    }

    public override bool IsLargeEnough
    {
      get
      {
        RectangleF rectI = ImageRectangle;
        // Both sides must reach the minimum, so a thin rectangle is rejected even when it is long.
        return rectI.Width >= MinimumSizeImage && rectI.Height >= MinimumSizeImage;
      }
    }
    #endregion

    protected int rrsVersion = 1;

    public RectangleRegionSegment()
      : base()
    {
      // dummy ctor for XML operations
    }
    public RectangleRegionSegment(Point pt)
      : base()
    {
      _creating = true;
      _createPtStart = pt;
      _createPtEnd = pt;
    }
    public RectangleRegionSegment(Point pt, Size sz, enRegionSegmentSense sense)
      : base()
    {
      // The anchor is the centre of the given box and the size point its far corner, so
      // ImageRectangle gives back the box: pt (0,0) and size 10x4 give rectangle (0,0,10,4).
      _anchorImage = new PointF(pt.X + sz.Width / 2f, pt.Y + sz.Height / 2f);
      _sizeImage = new PointF(pt.X + sz.Width, pt.Y + sz.Height);
      _sense = sense;
      _widthScreen = -1;
      _heightScreen = -1;
    }

    public RectangleRegionSegment(RectangleRegionSegment src)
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
      // The copy starts detached: no container, parent, handles or screen positions. These are
      // rebuilt once it is added.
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
          // Missing image positions are filled by the container before use. This needs a
          // container.
          if (!_anchorImage.HasValue || ! _sizeImage.HasValue)
          {
            _container.PositionAnnotation(this);
          }
          // The size point is a corner offset from the centre, so the half-extents are its
          // distances from the anchor. The rectangle is centred on the anchor with double those
          // extents.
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
          // An empty screen anchor or size means positions have not been computed for the current
          // view yet.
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
    protected override void CoreToXml(XmlTextWriter xw)
    {
      #region Write the xml
      base.CoreToXml(xw);
      // Elements are written in this exact order after the base data, and CoreFromXml reads them
      // back in the same order.
      xw.WriteElementString("rrsVersion", rrsVersion.ToString());
      xw.WriteElementString("sense", ((int)_sense).ToString());
      #endregion
    }
    protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
    {
      base.CoreFromXml(xr, ci);
      // Files written with a newer segment version are rejected. Older or equal versions read the
      // same fields.
      if (int.Parse(xr.ReadElementString("rrsVersion")) > rrsVersion)
      {
        throw new Exception("Invalid RectangleRegionSegment version");
      }
      _sense = (enRegionSegmentSense)int.Parse(xr.ReadElementString("sense"));
    }
  }
}
