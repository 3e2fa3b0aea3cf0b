/*
 * A distance-marker annotation whose distance is a stored value; IsCalculated is false. It adds a
 * name, a distance and active, default and from-target flags to the Annotation base state.
 * Constructors build it from a point during interactive creation, from a screen or image location,
 * from another manual marker, or from a CalculatedDistanceMarker whose midpoint becomes the
 * anchor. Replicate and IsReplica pair with the copy constructor. CoreToXml and CoreFromXml write
 * and read this class's fields after the base fields, in a fixed order checked against mdmVersion.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Drawing;
using System.Collections.Generic;

using QUAVIREX.Common;


namespace QUAVIREX.Shared.Controls
{
    [Serializable()]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class ManualDistanceMarker : Annotation, IDistanceMarker
    {
        /// <summary>
        /// CoreToXml writes this value as mdmVersion, and CoreFromXml rejects any stored version
        /// above it. Version 2 is the one that reads fromTarget and lockAnchor.
        /// </summary>
        protected int mdmVersion = 2;

        private string _distName;           // user entered string to identify the distance
        private double _distance;           // distance in feet or meters
        private bool _activeDistance;       // true if this distance is active and can be set as current distance
        private bool _default;              // true if this distance is the default (furthest away)
        private bool _fromTarget;           // true if this distance was added from the target window

        /// <summary>
        /// Does not call InitializeDefaults, so every field keeps its language default until
        /// something sets it.
        /// </summary>
        public ManualDistanceMarker()
        {
        }

        /// <summary>
        /// Starts interactive creation: _creating is set and the start and end points both sit at
        /// pt, so the marker begins with zero extent.
        /// </summary>
        public ManualDistanceMarker(Point pt)
        {
            InitializeDefaults();

            _creating = true;

            _createPtStart = pt;
            _createPtEnd = pt;
        }

        /// <summary>
        /// imageCoord decides which anchor receives the location. The other anchor is cleared to
        /// PointF.Empty or null, and the image size stays null in both cases.
        /// </summary>
        public ManualDistanceMarker(PointF ptLocation, bool imageCoord)
        {
            InitializeDefaults();

            if (!imageCoord)
            { // Screen Coordinates
                _anchorScreen = ptLocation;
                _widthScreen = 1f;
                _heightScreen = 1f;
                _sizeScreen = PointF.Empty;
                _anchorImage = null;
                _sizeImage = null;
            }
            else
            { // Image coordinates
                _anchorScreen = PointF.Empty;
                _widthScreen = 1f;
                _heightScreen = 1f;
                _sizeScreen = PointF.Empty;
                _anchorImage = ptLocation;
                _sizeImage = null;
            }
        }

        /// <summary>
        /// Copy-constructor
        /// </summary>
        /// <param name="src"></param>
        public ManualDistanceMarker(ManualDistanceMarker src)
        {
            // Copies the names, image-space geometry, styling and distance fields from src.
            // Screen-space values and bounds are reset rather than copied, and the new marker has
            // no container or parent.
            _name = src._name;
            _prevName = src._prevName;

            _anchorImage = src._anchorImage;
            _anchorScreen = PointF.Empty;
            _bounds = null;
            _container = null; // Don't copy this
            _parent = null;
            _handleList = new List<DragHandle>(); // Don't copy this -- they have references back to us
            _activeHandle = -1; // Don't copy this
            _lineList = new List<DragLine>(); // Don't copy this -- they have references back to us
            _activeLine = -1; // Don't copy this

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

            _distName = src._distName;
            _distance = src._distance;
            _activeDistance = src._activeDistance;
            _default = src._default;
            _fromTarget = src._fromTarget;
        }

        /// <summary>
        /// Converts a calculated marker into a manual one with the same distance values.
        /// _fromTarget is not taken from src and stays false, and _lineWidthDisplay is cleared.
        /// </summary>
        public ManualDistanceMarker(CalculatedDistanceMarker src)
        {
            _name = null;
            _prevName = null;

            // copy src anchor image to the center of the src size
            if (src.AnchorImage == null || src.SizeImage == null)
            {
                // This marker has no container yet, so the source is placed by its own.
                src.Container.PositionAnnotation(src);
            }

            // The anchor is the midpoint of the source anchor and its SizeImage point. For
            // example, anchor (10, 20) and size (30, 60) give (20, 40).
            PointF pt = new PointF((src.AnchorImage.Value.X + src.SizeImage.Value.X) / 2f,
                                     (src.AnchorImage.Value.Y + src.SizeImage.Value.Y) / 2f);
            _anchorImage = pt;
            _anchorScreen = PointF.Empty;
            _bounds = null;
            _container = null; // Don't copy this
            _parent = null;
            _handleList = new List<DragHandle>(); // Don't copy this -- they have references back to us
            _activeHandle = -1; // Don't copy this
            _lineList = new List<DragLine>(); // Don't copy this -- they have references back to us
            _activeLine = -1; // Don't copy this

            _sizeImage = src.SizeImage;
            _sizeScreen = PointF.Empty;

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

            _distName = src.DistanceName;
            _distance = src.Distance;
            _activeDistance = src.ActiveDistance;
            _default = src.IsDefault;
        }

        public override bool IsDistanceMarker => true;

        public override string BaseName => Properties.Resources.AnnotationSafeName_DMkrManual;

        public override bool IsLargeEnough => true;

        /// <summary>
        /// The getter ignores _showLine, and every set writes false to it whatever value is passed.
        /// </summary>
        public override bool ShowLine
        {
            get => false;
            set { _showLine = false; }
        }

        /// <summary>
        /// Goes through the copy constructor, so the replica starts with no container, parent,
        /// handles or lines.
        /// </summary>
        public override Annotation Replicate()
        {
            return new ManualDistanceMarker(this);
        }

        public override bool IsReplica(Annotation other)
        {
            if (other == null)
            {
                return false;
            }
            // The type must match exactly by full name, so a derived type never counts as a
            // replica. After this check the cast below cannot give null.
            if (other.GetType().FullName != this.GetType().FullName)
            {
                return false;
            }

            ManualDistanceMarker otherdm = other as ManualDistanceMarker;

            if (_name != otherdm._name)
            {
                return false;
            }

            if (_prevName != otherdm._prevName)
            {
                return false;
            }

            if (!DrawingTools.ArePointFNullsEqual(_anchorImage, otherdm._anchorImage))
            {
                return false;
            }

            if (!DrawingTools.ArePointFNullsEqual(_sizeImage, otherdm._sizeImage))
            {
                return false;
            }

            if (_shadowColor != otherdm._shadowColor)
            {
                return false;
            }

            if (_shadowOffset != otherdm._shadowOffset)
            {
                return false;
            }

            if (_highlightColor != otherdm._highlightColor)
            {
                return false;
            }

            if (_highlightOffset != otherdm._highlightOffset)
            {
                return false;
            }

            if (_showShadow != otherdm._showShadow)
            {
                return false;
            }

            if (_showHighlight != otherdm._showHighlight)
            {
                return false;
            }

            if (_lineColor != otherdm._lineColor)
            {
                return false;
            }

            if (_lineWidthImage != otherdm._lineWidthImage)
            {
                return false;
            }

            if (_showLine != otherdm._showLine)
            {
                return false;
            }


            // _fromTarget and the lock flag are not compared, so markers that differ only in those
            // still count as replicas.
            if (_distName != otherdm._distName)
            {
                return false;
            }

            if (_distance != otherdm._distance)
            {
                return false;
            }

            if (_activeDistance != otherdm._activeDistance)
            {
                return false;
            }

            if (_default != otherdm._default)
            {
                return false;
            }

            return true;
        }

        protected override void CoreToXml(XmlTextWriter xw)
        {

            // Base fields go first. CoreFromXml reads the same elements in exactly this order,
            // because ReadElementString expects the next element by name.
            base.CoreToXml(xw);

            xw.WriteElementString("mdmVersion", mdmVersion.ToString());

            xw.WriteElementString("distName", _distName);
            xw.WriteElementString("distance", _distance.ToString());
            xw.WriteElementString("activeDistance", _activeDistance.ToString());
            xw.WriteElementString("default", _default.ToString());

            xw.WriteElementString("fromTarget", _fromTarget.ToString());

            xw.WriteElementString("lockAnchor", _lockAnchor.ToString());
        }

        protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
        {
            base.CoreFromXml(xr, ci);

            // A version higher than the one this class writes is refused with an exception; lower
            // versions are read.
            int ver = int.Parse(xr.ReadElementString("mdmVersion"));
            if (ver > mdmVersion)
            {
                throw new Exception("Invalid ManualDistanceMarker version");
            }

            _distName = xr.ReadElementString("distName");
            _distance = double.Parse(xr.ReadElementString("distance"), NumberStyles.Any, ci);
            // bool.Parse accepts the True/False text that bool.ToString writes.
            _activeDistance = bool.Parse(xr.ReadElementString("activeDistance"));
            _default = bool.Parse(xr.ReadElementString("default"));

            // Version 1 data ends after default, so for it _fromTarget and _lockAnchor keep the
            // values they had before the read.
            if (ver >= 2)
            {
                _fromTarget = bool.Parse(xr.ReadElementString("fromTarget"));

                _lockAnchor = bool.Parse(xr.ReadElementString("lockAnchor"));
            }
        }

        public string DistanceName
        {
            get => _distName;
            set { _distName = value; }
        }

        public double Distance
        {
            get => _distance;
            set { _distance = value; }
        }

        public bool ActiveDistance
        {
            get => _activeDistance;
            set { _activeDistance = value; }
        }

        public bool IsDefault
        {
            get => _default;
            set { _default = value; }
        }

        /// <summary>
        /// Always false for this class.
        /// </summary>
        public bool IsCalculated => false;

        public bool IsFromTarget
        {
            get => _fromTarget;
            set { _fromTarget = value; }
        }

        public override Color LineColor
        {
            get => _lineColor;
            set { _lineColor = value; }
        }
    }
}
