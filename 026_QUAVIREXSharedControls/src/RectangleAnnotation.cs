/*
 * Defines a rectangle overlay that relies entirely on ShapeAnnotation for fill, angle and
 * serialization. Constructors either enter creation mode from one point, or set screen placement
 * as a center anchor with full width and height. Another constructor turns two image-space corners
 * into a stored center and corner. Replicate and IsReplica provide a detached copy and a
 * field-by-field comparison against it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace QUAVIREX.Shared.Controls
{
	////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// A rectangular area to be overlaid on an image.
	/// </summary>
	//2011.01.04 - Added the ObfuscationAttribute on all classes inheriting from Annotation to prevent dynamic client UI loading from cutting off their public constructors during obfuscation.
	[Serializable, System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class RectangleAnnotation : ShapeAnnotation
	{
		#region Public Properties

		/// <summary>
		/// Base name is read from the localized resources.
		/// </summary>
		public override string BaseName
		{
			get { return Shared.Controls.Properties.Resources.AnnotationSafeName_Rect; }
		}
		#endregion

		////////////////////////////////////////////////////////////////////////
		#region Constructors

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public RectangleAnnotation()
		{
		}
		/// <summary>
		/// Creation starts from a single point used as both ends of the drag rectangle, so the
		/// initial extent is zero.
		/// </summary>
		public RectangleAnnotation(Point pt)
		{
			InitializeDefaults();

			//  Set Creation Mode.
			_creating = true;
			_createPtStart = pt;
			_createPtEnd = pt;
		}
		internal RectangleAnnotation(string sId)
		{
			InitializeDefaults();

			_name = sId;
		}
		internal RectangleAnnotation(string sId, PointF ptLocation)
		{
			InitializeDefaults();

			_name = sId;
			_anchorScreen = ptLocation;
		}
		/// <summary>
		/// fWidth and fHeight are full extents around the anchor, so the anchor acts as the
		/// rectangle's center.
		/// </summary>
		internal RectangleAnnotation(string sId, PointF ptLocation, float fWidth, float fHeight)
		{
			InitializeDefaults();

			_name = sId;
			_anchorScreen = ptLocation;
			_widthScreen = fWidth;
			_heightScreen = fHeight;
		}
        /// <summary>
        /// Screen geometry, container, parent and handle lists are reset rather than copied, so a
        /// replica must be placed in a container and positioned again. Style, angle and image-space
        /// values carry over.
        /// </summary>
        public RectangleAnnotation(RectangleAnnotation src)
        {
            _name = src._name;
            _prevName = src._prevName;
            _anchorImage = src._anchorImage;
            _anchorScreen = PointF.Empty;        //  Calculated later
            _bounds = null;                      //  Calculated later
            _container = null;                   //  Assigns later
            _parent = null;                      //  Assigns later
            _handleList = new List<DragHandle>();//  Calculated later
            _activeHandle = -1;
            _lineList = new List<DragLine>();    //  Calculated later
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
            _showLine = src._showLine;
            _widthScreen = src._widthScreen;
            _heightScreen = src._heightScreen;
            _showFill = src._showFill;
            _fillColor = src._fillColor;
            _fillOpacity = src._fillOpacity;
            _angle = src._angle;
        }
		/// <summary>
		/// Corners can arrive in either order. For cnr1 (0,0) and cnr2 (8,-6), the center is (4,-3)
		/// and the stored corner is (4+4, -3+3) = (8,0).
		/// </summary>
		internal RectangleAnnotation(string sId, PointF cnr1, PointF cnr2)
		{
			InitializeDefaults();
			_name = sId;

			// Blanking screen placement leaves the image-space pair as the only position source.
			_anchorScreen = PointF.Empty;
			_widthScreen = -1;
			_heightScreen = -1;

			float x1 = cnr1.X;
			float y1 = cnr1.Y;
			float x2 = cnr2.X;
			float y2 = cnr2.Y;
			PointF pt1 = new PointF((x1 + x2) / 2,							(y1 + y2) / 2);
			// The absolute half-extents make the stored corner the one with the larger
			// coordinates.
			PointF pt2 = new PointF((x1 + x2) / 2 + Math.Abs(x2 - x1) / 2,	(y1 + y2) / 2 + Math.Abs(y2 - y1) / 2);
			_anchorImage = pt1;
			_sizeImage = pt2;
		}
		#endregion
		////////////////////////////////////////////////////////////////////////
		#region Methods

        public override Annotation Replicate()
        {
            // The copy constructor does the work, so the result is not attached to any container.
            return new RectangleAnnotation(this);
        }
        public override bool IsReplica(Annotation other)
        {
            if (other == null) return false;
            // The type names must match exactly before the cast, so o is known to be non-null
            // below.
            if (other.GetType().FullName != this.GetType().FullName) return false;

            RectangleAnnotation o = other as RectangleAnnotation;
            if (this._name != o._name) return false;
            if (_prevName != o._prevName) return false;
            // Nullable image points are compared through the helper so that null and value cases
            // are handled together.
            if (!DrawingTools.ArePointFNullsEqual(_anchorImage,	o._anchorImage))	return false;
            if (!DrawingTools.ArePointFNullsEqual(_sizeImage,	o._sizeImage))		return false;
            if (this._shadowColor != o._shadowColor) return false;
            if (this._shadowOffset != o._shadowOffset) return false;
            if (this._highlightColor != o._highlightColor) return false;
            if (this._highlightOffset != o._highlightOffset) return false;
            if (this._showShadow != o._showShadow) return false;
            if (this._showHighlight != o._showHighlight) return false;
            if (this._lineColor != o._lineColor) return false;
            if (this._lineWidthImage != o._lineWidthImage) return false;
            if (this._showLine != o._showLine) return false;
            if (this._widthScreen != o._widthScreen) return false;
            if (this._heightScreen != o._heightScreen) return false;
            if (this._showFill != o._showFill) return false;
            if (this._fillColor != o._fillColor) return false;
            if (this._angle != o._angle) return false;

            return true;
        }
		/// <summary>
		/// No rectangle-specific elements are written, so the layout matches every ShapeAnnotation.
		/// </summary>
		protected override void CoreToXml(XmlTextWriter xw)
	    {
		    base.CoreToXml(xw);
	    }
		/// <summary>
		/// Reading stays symmetric with CoreToXml, taking only the shape elements in order.
		/// </summary>
		protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
		{
			base.CoreFromXml(xr, ci);
		}
		#endregion
	}
	////////////////////////////////////////////////////////////////////////////////
}
