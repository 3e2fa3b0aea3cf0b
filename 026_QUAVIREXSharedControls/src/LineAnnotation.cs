/*
 * Defines a straight-line overlay with optional arrowheads at either end. The start point is
 * _anchorScreen and the end point is _sizeScreen. Width and height hold twice the start-to-end
 * delta, so anchor plus half the size lands on the end, the same center-plus-half-extent form
 * shapes use. In image space the start and end are stored directly in _anchorImage and _sizeImage.
 * Arrow settings feed back into shared preferences when tracking is on, and CoreToXml and
 * CoreFromXml append four arrow elements after the base elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace QUAVIREX.Shared.Controls
{
	#region LineAnnotation

	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// A line drawing.
	/// </summary>
	//2011.01.04 - Added the ObfuscationAttribute on all classes inheriting from Annotation to prevent dynamic client UI loading from cutting off their public constructors during obfuscation.
	[Serializable, System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class LineAnnotation : Annotation
	{
		#region Protected Member Variables
		/// <summary>
		/// Base arrowhead length in screen units, scaled by the line width in ArrowLength.
		/// </summary>
		protected float _arrowLength = 8;
		/// <summary>
		/// Base arrowhead width, scaled the same way in ArrowWidth.
		/// </summary>
		protected float _arrowWidth = 6;
		protected bool _arrowEnd;
		protected bool _arrowStart;
		#endregion
		#region Public Properties

		public override string BaseName
		{
			get { return Shared.Controls.Properties.Resources.AnnotationSafeName_Line; }
		}
		/// <summary>
		/// The start point is the anchor itself; changes are ignored while _lockPoints is set.
		/// </summary>
		public PointF StartPoint
		{
			get { return _anchorScreen; }
			set
			{
				if (!_lockPoints)
				{
					//the point that was the end of the line can become the end point of the hit marking rectangle
					_widthScreen = 2 * (_sizeScreen.X - value.X);
					_heightScreen = 2 * (_sizeScreen.Y - value.Y);
					_anchorScreen = value;
				}
			}
		}
		public PointF EndPoint
		{
			// Recovers the end from the doubled extents. With anchor (10,20), width 60 and height
			// 80, this gives (10+30, 20+40) = (40,60).
			get { return new PointF(_anchorScreen.X + WidthScreen / 2, _anchorScreen.Y + HeightScreen / 2); }
			set
			{
				if (!_lockPoints)
				{
					//the point that was the end of the line can become the end point of the hit marking rectangle
					_sizeScreen = value;
					// Doubling keeps the start as the anchor while anchor plus half the extent
					// reaches the new end.
					_widthScreen = 2 * (value.X - _anchorScreen.X);
					_heightScreen = 2 * (value.Y - _anchorScreen.Y);
				}
			}
		}
		/// <summary>
		/// During creation, length is measured between the press point and the current point.
		/// Otherwise it is measured between the screen start and end.
		/// </summary>
		public override bool IsLargeEnough
		{
			get
			{
				//2012.10.24 - This is a workaround for the case when we get asked if we're large enough before we've ever
				//been positioned. (Occurred w/ Trac #1633.)
				if (_anchorScreen.IsEmpty || _sizeScreen.IsEmpty)
				{
					// If no screen placement exists yet, the container is asked to position the
					// line first, so the distance below uses real coordinates.
					_container.PositionAnnotation(this);
				}
				float d = 0;
				if (_creating)	d = DrawingMath.Distance(_createPtEnd, _createPtStart);
				else			d = DrawingMath.Distance(_anchorScreen, _sizeScreen);
				// A line shorter than MinimumSizeDisplay counts as too small.
				return d >= MinimumSizeDisplay;
			}
		}
		/// <summary>
		/// DeltaX and DeltaY expose the stored extents, which are twice the visible start-to-end
		/// offset, and honor _lockPoints.
		/// </summary>
		public float DeltaX
		{
			get { return WidthScreen; }
			set
			{
				if (!_lockPoints)
				{
					WidthScreen = value;
				}
			}
		}
		public float DeltaY
		{
			get { return HeightScreen; }
			set
			{
				if (!_lockPoints)
				{
					HeightScreen = value;
				}
			}
		}
		/// <summary>
		/// The scale factor is never below 1. A line width of 3 gives a length of 24 and a width of
		/// 18, while a width of 0.5 leaves the base sizes of 8 and 6.
		/// </summary>
		public float ArrowLength	{ get { return (LineWidth > 1 ? LineWidth : 1) * _arrowLength; } }
		public float ArrowWidth		{ get { return (LineWidth > 1 ? LineWidth : 1) * _arrowWidth;  } }
		/// <summary>
		/// Only an actual change is stored, and it becomes the new default for future lines when
		/// preferences track defaults.
		/// </summary>
		public bool ArrowEnd
		{
			get { return _arrowEnd; }
			set {
				if (_arrowEnd!=value)
				{
					_arrowEnd = value;
					if (_preferences.TrackDefaults)
					{
						_preferences.DefaultArrowEnd = _arrowEnd;
					}
				}
			}
		}
		public bool ArrowStart
		{
			get { return _arrowStart; }
			set {
				if (_arrowStart!=value)
				{
					_arrowStart = value;
					if (_preferences.TrackDefaults)
					{
						_preferences.DefaultArrowStart = _arrowStart;
					}
				}
			}
		}
		/// <summary>
		/// Gets the bounding rectangle (in image coordinates).
		/// </summary>
		public override RectangleF ImageRectangle
		{
			// The rectangle is normalized from the two end points. Start (50,10) and end (20,40)
			// give x 20, y 10, width 30 and height 30.
			get
			{
				if (!_anchorImage.HasValue || !_sizeImage.HasValue)
				{
					// Missing image coordinates are filled in by the container. If it cannot
					// position the line, an empty rectangle is returned.
					if (!_container.PositionAnnotation(this))
					{
						return RectangleF.Empty;
					}
				}

				PointF p1 = _anchorImage.Value;
				PointF p2 = _sizeImage.Value;
				float x		= Math.Min(p1.X, p2.X);
				float y		= Math.Min(p1.Y, p2.Y);
				float width	= Math.Abs(p2.X-p1.X);
				float height= Math.Abs(p2.Y-p1.Y);

				return new RectangleF(x, y, width, height);
			}
		}
		#endregion

		////////////////////////////////////////////////////////////////////////
		#region Constructors

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public LineAnnotation()
		{
			// This constructor is provided only for serialization by
			// dynamic-assembly loading; Should never be used in any other context.
		}
		/// <summary>
		/// Base defaults are applied first, then arrow choices are taken from the shared
		/// preferences.
		/// </summary>
		protected override void InitializeDefaults()
		{
			base.InitializeDefaults();

			//  Defaults for LineAnnotation.
			_arrowEnd = _preferences.DefaultArrowEnd;		//Used to default to false.
			_arrowStart = _preferences.DefaultArrowStart;	//Used to default to false.
		}
		/// <summary>
		/// Start and end coincide, so IsLargeEnough reports false until the current point moves
		/// past the minimum size.
		/// </summary>
		public LineAnnotation(Point pt)
		{
			InitializeDefaults();

			//  Set Creation Mode.
			_creating = true;
			_createPtStart = pt;
			_createPtEnd = pt;
		}
		internal LineAnnotation(string sId)
		{
			InitializeDefaults();

			_name = sId;
		}
		internal LineAnnotation(string sId, PointF ptLocation)
		{
			InitializeDefaults();

			_name = sId;
			_anchorScreen = ptLocation;
		}
		/// <summary>
		/// With imageCoords true, the points are image-space start and end, and screen placement is
		/// blanked. Otherwise they are screen points converted to the anchor-plus-doubled-extent
		/// form.
		/// </summary>
		internal LineAnnotation(string sId, PointF ptStart, PointF ptEnd, bool imageCoords)
		{
			InitializeDefaults();

			_name = sId;
			if (imageCoords)
			{
				_anchorScreen = PointF.Empty;
				_widthScreen = -1;
				_heightScreen = -1;
				_anchorImage = ptStart;
				_sizeImage = ptEnd;
			}
			else
			{
				_anchorScreen = ptStart;
				_widthScreen = 2 * (ptEnd.X - ptStart.X);
				_heightScreen = 2 * (ptEnd.Y - ptStart.Y);
			}
		}
        /// <summary>
        /// Copies image-space ends, styling and arrow settings while resetting screen geometry,
        /// container, parent and handles. The copy has to be positioned again before use.
        /// </summary>
        public LineAnnotation(LineAnnotation src)
        {
            _name = src._name;
            _prevName = src._prevName;
            _anchorImage = src._anchorImage;
            _anchorScreen = PointF.Empty;        //  Calculated later
            _bounds = null;                      //  Calculated later
            _container = null;                   //  Assigns later
            _parent = null;                      //  Assigns later
            _handleList = new List<DragHandle>();//  Calculated later
            _lineList = new List<DragLine>();    //  Calculated later
            _activeHandle = -1;
            _activeLine = -1;
            _sizeImage = src._sizeImage;
            _sizeScreen = PointF.Empty;          //  Calculated later
            _shadowColor = src._shadowColor;
            _shadowOffset = src._shadowOffset;
            _highlightColor = src._highlightColor;
            _highlightOffset = src._highlightOffset;
            _showShadow = src._showShadow;
            _showHighlight = src._showHighlight;
            _lineColor = src._lineColor;
            _lineWidthImage = src._lineWidthImage;
            _lineWidthDisplay = src._lineWidthDisplay;
            _widthScreen = src._widthScreen;
            _heightScreen = src._heightScreen;
            _arrowEnd = src._arrowEnd;
            _arrowStart = src._arrowStart;
            _arrowWidth = src._arrowWidth;
            _arrowLength = src._arrowLength;
        }
		#endregion
		////////////////////////////////////////////////////////////////////////
		#region Methods

        public override Annotation Replicate()
        {
            return new LineAnnotation(this);
        }
        public override bool IsReplica(Annotation other)
        {
            if (other == null) return false;
            // The exact type match also ensures the cast below cannot yield null.
            if (other.GetType().FullName != this.GetType().FullName) return false;

            LineAnnotation o = other as LineAnnotation;
            if (this._name != o._name) return false;
            if (_prevName != o._prevName) return false;
            if (!DrawingTools.ArePointFNullsEqual(_anchorImage, o._anchorImage)) return false;
            if (!DrawingTools.ArePointFNullsEqual(_sizeImage, o._sizeImage)) return false;
            if (this._shadowColor != o._shadowColor) return false;
            if (this._shadowOffset != o._shadowOffset) return false;
            if (this._highlightColor != o._highlightColor) return false;
            if (this._highlightOffset != o._highlightOffset) return false;
            if (this._showShadow != o._showShadow) return false;
            if (this._showHighlight != o._showHighlight) return false;
            if (this._lineColor != o._lineColor) return false;
            if (this._lineWidthImage != o._lineWidthImage) return false;
            if (this._widthScreen != o._widthScreen) return false;
            if (this._heightScreen != o._heightScreen) return false;
            if (this._arrowEnd != o._arrowEnd) return false;
            if (this._arrowStart != o._arrowStart) return false;
            if (this._arrowWidth != o._arrowWidth) return false;
            if (this._arrowLength != o._arrowLength) return false;

            return true;
        }
		/// <summary>
		/// The four arrow elements follow the base elements, and CoreFromXml depends on this order.
		/// </summary>
		protected override void CoreToXml(XmlTextWriter xw)
	    {
	    	base.CoreToXml(xw);
		    xw.WriteElementString("arrowEnd", _arrowEnd.ToString());
		    xw.WriteElementString("arrowStart", _arrowStart.ToString());
		    xw.WriteElementString("arrowWidth", _arrowWidth.ToString());
		    xw.WriteElementString("arrowLength", _arrowLength.ToString());
	    }
		protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
        {
			base.CoreFromXml(xr, ci);
            // Boolean.Parse accepts the "True" or "False" text written by bool.ToString.
            _arrowEnd = Boolean.Parse(xr.ReadElementString("arrowEnd"));
            _arrowStart = Boolean.Parse(xr.ReadElementString("arrowStart"));
            // Arrow sizes are parsed with the supplied culture and NumberStyles.Any.
            _arrowWidth = Single.Parse(xr.ReadElementString("arrowWidth"), NumberStyles.Any, ci);
            _arrowLength = Single.Parse(xr.ReadElementString("arrowLength"), NumberStyles.Any, ci);
		}
		#endregion
	}

	#endregion
}
