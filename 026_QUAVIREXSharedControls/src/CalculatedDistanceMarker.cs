using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Xml;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// This class is used for the creation and placement of distance markers.
    /// These markers are used with the Volume Loss calculations and indicate
    /// where the hole survey measurements were taken.
    /// The scaling of the shape is handled by the base class.
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CalculatedDistanceMarker : LineAnnotation, IDistanceMarker
    {
        /// <summary>
        /// Name of the distance marker (ex. D1)
        /// </summary>
        string _distName;        
        /// <summary>
        /// The calculated distance
        /// </summary>
        private double _distance;
        /// <summary>
        /// Whether or not this distance marker is enabled (the current or active distance).
        /// </summary>
        bool _activeDistance;

        /// <summary>
        /// True if this distance marker is the default or 'no data' distance marker.
        /// </summary>
        bool _default;

        /// <summary>
        /// Pole marker length.
        /// </summary>
        private double _length;

        private AmpDisplayUnit _lengthUnit;

        /// <summary>
        /// Name of the distance marker (ex. D1)
        /// </summary>
        public string DistanceName
        {
            get
            {
                return _distName;
            }
            set
            {
                _distName = value;
            }
        }

        /// <summary>
        /// The calculated distance
        /// </summary>
        public double Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        /// <summary>
        /// Whether or not this distance marker is enabled (the current or active distance).
        /// </summary>
        public bool ActiveDistance
        {
            get 
            { 
                return _activeDistance; 
            }
            set 
            { 
                _activeDistance = value; 
            }
        }

        /// <summary>
        /// True if this distance marker is the default or 'no data' distance marker.
        /// </summary>
        public bool IsDefault
        {
            get { return _default; }
            set { _default = value; }
        }

        public bool IsCalculated
        {
            get { return true; }
        }

        public bool IsFromTarget
        {
            get { return false; }
            // Assignments are ignored; this marker type never comes from a target.
            set { return; }
        }

        public double Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public AmpDisplayUnit LengthUnit
        {
            get { return _lengthUnit; }
            set { _lengthUnit = value; }
        }

        /// <summary>
        /// Current version of the CalculatedDistanceMarker class.  
        /// </summary>
        protected int cdmVersion = 1;

        /// <summary>
        /// base ctor
        /// </summary>
        public CalculatedDistanceMarker()
        {

        }

        /// <summary>
        /// Used by the DistanceMarkerCreator class.
        /// </summary>
        /// <param name="pt">Screen coordinates of the point to be converted to an annotation</param>
        public CalculatedDistanceMarker(Point pt)
            : base()
        {
            // Starts in creation mode with both line ends on the clicked point; the user drags the
            // end out. The reference length defaults to 1 inch.
            InitializeDefaults();
            _creating = true;
            _createPtStart = pt;
            _createPtEnd = pt;
            _length = 1.0;
            _lengthUnit = AmpDisplayUnit.Inch;
        }

        /// <summary>
        /// Used by the DistanceMarkerCreator class
        /// </summary>
        /// <param name="ptLocation">Either the location of the new point in screen coordinates or image coordinates</param>
        /// <param name="imageCoord">Indicates if the ptLocation parameter represents screen coordinates or image coordinates</param>
        public CalculatedDistanceMarker(PointF ptLocation, bool imageCoord)
        {
            InitializeDefaults();

            // Only one of the two anchors is filled. The other stays empty or null so that it is
            // derived from the one given.
            if (!imageCoord)
            {
                _anchorScreen = ptLocation;
                _sizeScreen = PointF.Empty;
                _anchorImage = null;
                _sizeImage = null;
            }
            else
            {
                _anchorScreen = PointF.Empty;
                _sizeScreen = PointF.Empty;
                _anchorImage = ptLocation;
                _sizeImage = null;
            }
            _length = 1.0;
            _lengthUnit = AmpDisplayUnit.Inch;
        }

        /// <summary>
        /// Copy ctor
        /// </summary>
        /// <param name="src"></param>
        public CalculatedDistanceMarker(CalculatedDistanceMarker src)
        {
            // Image-space state is copied. Screen-space state, handles and the container are
            // cleared, so the replica has to be attached to a container before CalculateDistance
            // can run.
            _name = src._name;
            _prevName = src._prevName;
                
            _anchorImage = src._anchorImage;
            _anchorScreen = PointF.Empty;

            _bounds = null;
            _container = null;
            _parent = null;

            _handleList = new List<DragHandle>();
            _activeHandle = -1;

            _lineList = new List<DragLine>();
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
            _lineWidthImage = src._lineWidthImage;
            _lineWidthDisplay = src._lineWidthDisplay;
            _showLine = src._showLine;

            _widthScreen = src._widthScreen;
            _heightScreen = src._heightScreen;

            _arrowEnd = src._arrowEnd;
            _arrowStart = src._arrowStart;
            _arrowWidth = src._arrowWidth;
            _arrowLength = src._arrowLength;

            _distName = src._distName;
            _distance = src._distance;
            _activeDistance = src._activeDistance;
            _default = src._default;
            _length = src._length;
            _lengthUnit = src._lengthUnit;
        }

        public CalculatedDistanceMarker(ManualDistanceMarker src)
        {
            _name = null;
            _prevName = null;
            // Builds a horizontal line centred on the manual marker's screen anchor. The line is 3
            // × DistanceMarkerSize long, so with a size of 10 the ends lie 15 px either side of
            // the anchor.
            PointF pt = src.AnchorScreen;
            PointF pt1 = new PointF(pt.X - AnnotationContainer.DistanceMarkerSize*1.5f, pt.Y);
            PointF pt2 = new PointF(pt.X + AnnotationContainer.DistanceMarkerSize * 1.5f, pt.Y);

            _anchorImage = null;
            _anchorScreen = PointF.Empty;

            _bounds = null;
            _container = null;
            _parent = null;

            _handleList = new List<DragHandle>();
            _activeHandle = -1;

            _lineList = new List<DragLine>();
            _activeLine = -1;

            _sizeImage = null;
            _sizeScreen = PointF.Empty;

            _widthScreen = 0;
            _heightScreen = 0;

            // setting line ctor
            StartPoint = pt1;
            EndPoint = pt2;

            // Only appearance, name, distance and flags are taken from the source. Length and unit
            // are not copied from it.
            _shadowColor = src.ShadowColor;
            _shadowOffset = src.ShadowOffset;

            _highlightColor = src.HighlightColor;
            _highlightOffset = src.HighlightOffset;

            _showShadow = src.ShowShadow;
            _showHighlight = src.ShowHighlight;

            _lineColor = src.LineColor;
            _lineWidthImage = src.LineWidthImage;
            _lineWidthDisplay = null;
            _showLine = src.ShowLine;

            _arrowStart = false;
            _arrowEnd = false;

            _distName = src.DistanceName;
            _distance = src.Distance;
            _activeDistance = src.ActiveDistance;
            _default = src.IsDefault;
            _length = 1.0;
            _lengthUnit = AmpDisplayUnit.Inch;
        }

        /// <summary>
        /// return true if this annotation represents a distance marker
        /// </summary>
        public override bool IsDistanceMarker
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Since distance markers have a different naming convention compared to regular
        /// annotations ("D1, D2, etc") the name set here is appended with the numeric
        /// as the marker is created.
        /// </summary>
        public override string BaseName
        {
            get
            {
                return Properties.Resources.AnnotationSafeName_DMkrCalculated;
            }
        }

        /// <summary>
        /// Distance markers don't do size
        /// </summary>
        public override bool IsLargeEnough
        {
            // distance markers don't do size
            get
            {
                return true;
            }
        }

        public override bool ShowLine
        {
            get { return false; }

            // Any assigned value is ignored and the field is forced to false, so ShowLine always
            // stays off.
            set { _showLine = false; }
        }

        /// <summary>
        /// Creates a copy of this distance marker.
        /// </summary>
        /// <returns></returns>
        public override Annotation Replicate()
        {
            return new CalculatedDistanceMarker(this);
        }

        /// <summary>
        /// Used for comparing a CalculatedDistanceMarker to an Annotation
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool IsReplica(Annotation other)
        {
            if (other == null)
                return false;

            // Exact runtime types are compared, so a subclass instance is never a replica. That
            // also keeps the cast below from yielding null.
            if (other.GetType().FullName != this.GetType().FullName)
                return false;

            CalculatedDistanceMarker peerms = other as CalculatedDistanceMarker;

            if (_name != peerms._name)
                return false;

            if (_prevName != peerms._prevName)
                return false;

            if (!DrawingTools.ArePointFNullsEqual(_anchorImage, peerms._anchorImage))
                return false;

            if (!DrawingTools.ArePointFNullsEqual(_sizeImage, peerms._sizeImage))
                return false;

            if (_shadowColor != peerms._shadowColor)
                return false;

            if (_shadowOffset != peerms._shadowOffset)
                return false;

            if (_highlightColor != peerms._highlightColor)
                return false;

            if (_highlightOffset != peerms._highlightOffset)
                return false;

            if (_showShadow != peerms._showShadow)
                return false;

            if (_showHighlight != peerms._showHighlight)
                return false;

            if (_lineColor != peerms._lineColor)
                return false;

            if (_lineWidthImage != peerms._lineWidthImage)
                return false;

            if (_showLine != peerms._showLine)
                return false;

            // Screen width and height take part in the comparison, but the screen anchor and size
            // do not.
            if (_widthScreen != peerms._widthScreen)
                return false;

            if (_heightScreen != peerms._heightScreen)
                return false;

            if (_arrowEnd != peerms._arrowEnd)
                return false;

            if (_arrowStart != peerms._arrowStart)
                return false;

            if (_arrowWidth != peerms._arrowWidth)
                return false;

            if (_arrowLength != peerms._arrowLength)
                return false;

            if (_distName != peerms._distName)
                return false;

            if (_distance != peerms._distance)
                return false;

            if (_activeDistance != peerms._activeDistance)
                return false;

            if (_default != peerms._default)
                return false;

            if (_length != peerms._length)
                return false;

            if (_lengthUnit != peerms._lengthUnit)
                return false;

            return true;
        }

        /// <summary>
        /// Stores the core component of a CalculatedDistanceMarker to the provided xml tag.  
        /// </summary>
        /// <param name="xw">XML tag where this information should be stored.</param>
        protected override void CoreToXml(XmlTextWriter xw)
        {
            base.CoreToXml(xw);
            // Element order here must match the read order in CoreFromXml exactly, because
            // ReadElementString reads the elements in sequence.
            xw.WriteElementString("cdmVersion", cdmVersion.ToString());
            xw.WriteElementString("distName", _distName);
            // Numbers are written with the current culture. The reader parses them with the
            // culture passed in, so both must agree for the values to round-trip.
            xw.WriteElementString("distance", _distance.ToString());
            xw.WriteElementString("activeDistance", _activeDistance.ToString());
            xw.WriteElementString("default", _default.ToString());

            xw.WriteElementString("length", _length.ToString());
            // The unit is stored as its integer value, so renumbering AmpDisplayUnit would change
            // the meaning of data already saved.
            xw.WriteElementString("lengthUnit", ((int)_lengthUnit).ToString());

        }

        /// <summary>
        /// Creates a CalculatedDistanceMarker from the stored XML tag.
        /// </summary>
        /// <param name="xr">XML tag containing the CalculatedDistanceMarker information.</param>
        /// <param name="ci">Current culture so the interpereter knows how to handle the display of numbers.</param>
        protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
        {
            base.CoreFromXml(xr, ci);
            // Note:  Currently we don't have any backwards incompatibility issues that we're worried about.  This will be updated
            // as necessary to keep the veraion number current which an excpetion to be thrown as appropriate.  
            if (int.Parse(xr.ReadElementString("cdmVersion")) > cdmVersion)
            {
                throw new Exception("Invalid CalculatedDistanceMarker version");
            }

            _distName = xr.ReadElementString("distName");
            _distance = double.Parse(xr.ReadElementString("distance"), NumberStyles.Any, ci);
            // bool.Parse accepts the "True"/"False" text that bool.ToString writes, and throws on
            // anything else.
            _activeDistance = bool.Parse(xr.ReadElementString("activeDistance"));
            _default = bool.Parse(xr.ReadElementString("default"));
            _length = double.Parse(xr.ReadElementString("length"), NumberStyles.Any, ci);
            _lengthUnit = (AmpDisplayUnit) int.Parse(xr.ReadElementString("lengthUnit"));
        }

        /// <summary>
        /// Calculates the image distance based on the length of the pole marker center
        /// representing one foot (1.0).
        /// </summary>
        public bool CalculateDistance()
        {
            // A zero or negative reference length returns false and leaves the previous _distance
            // unchanged.
            if (_length <= 0) // Don't calculate distance if length is zero
            {
                return false;
            }

            // Get the locations in image coordinates
            PointF? pt1 = _container.TargetControl.DisplayToImage(StartPoint);
            // Requires _container to be set. An end point that cannot be mapped to the image
            // returns false without changing _distance.
            PointF? pt2 = _container.TargetControl.DisplayToImage(EndPoint);
            if(!pt1.HasValue || !pt2.HasValue)
            {
                return false;
            }
            PointF iStart = pt1.Value;
            PointF iEnd = pt2.Value;

            double pxSquare = DrawingMath.Distance(iStart, iEnd);

            // The reference length is converted to feet before scaling. For example, 1 inch
            // becomes about 0.0833 ft.
            double lengthDisplayed = Helpers.ConvertValue(_lengthUnit,
                                                  (float)_length, AmpDisplayUnit.Mils); // mils: the divisors below are mils per foot (12000) and per meter (39370.08)

            double umPerPixel;
            double unFillFactor;
            // A missing pixel scale throws rather than returning false. Callers only handle false
            // for bad marker input.
            if( ! _container.GetPixelScalingInfo( out umPerPixel, out unFillFactor))
            {
                throw new Exception("CalculateDistanceMarker.CalculateDistance - GetPixelScalingInfo error");
            }

            double ftPerMeter = umPerPixel / 1000 / unFillFactor;

            // Worked example: a 0.0833 ft length, a 100 px line, umPerPixel = 5 and unFillFactor =
            // 1 give 0.0833 / (100 × 0.005) ≈ 0.1667.
            double distanceTotalOfSquares = lengthDisplayed / (pxSquare * ftPerMeter);

            // The divisor depends on the container's unit. In Feet mode 0.1667 / 12000 ≈ 1.39e-5;
            // otherwise it is divided by 39370.0787.
            _distance = _container.DistanceUnits == enDistanceUnits.Feet ?
                distanceTotalOfSquares / 12000 : 
                distanceTotalOfSquares / 39370.07874015748 ; // Meters
            return true;
        }
        #region IDistanceMarker Members

        /// <summary>
        /// A distance marker does not keep track of the coordinates and thus returns an empty string.
        /// </summary>
        public string CurrentCoordinates
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion
    }

}
