using System;
using System.Xml;
using System.Drawing;
using System.Reflection;
using System.Globalization;

using Emgu.CV;
using Emgu.CV.Structure;

using QUAVIREX.Shared;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Secondary ROI operations are only valid when a stereo image pair exists, either from a Stereo tagged recording or an image already in the "cache" controlled by AnnotationContainer.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    [Serializable]
    public class StereoRoi : Roi
    {
        protected Roi _secRoi;                                          /// The second ROI of a day-lit stereo pair
        private enSecondaryRoiReturnCode _secRoiStatus;                 /// Result from UpdateSecondaryROI() [Added 20170623]

        /// Current stereo images, not serialized
        private Emgu.CV.Image<Gray, Byte> _imageL;                      /// Left image in a Stereo recording.
        private Emgu.CV.Image<Gray, Byte> _imageR;                      /// Right image in a Stereo recording.
        private Emgu.CV.Image<Gray, Byte> _secImage;                    /// Secondary image to be used to calculate _secRoi.
        private float? _secOffset;                                      /// Offset (in image pixels) of the secondary image.
        private RectangleF _autoLocImageRect = RectangleF.Empty;        /// Last ROI rectangle the Secondary ROI was located in AUTO mode. Empty if never calculated. [Added 20170623]
        private bool _autoLocatedSecRoi = true;                         /// if true (default), secRoi is auto-located, or is manually locted if false
        private float _secImageZoom = 1.0f;
        private RectangleF _secRect = RectangleF.Empty;
        protected int sroiVersion = 3;                                  /// Version 2 adds the secondary roi status. Version 3 adds _autoLocImageRect data

        //------------------------------------------------------------------------

        public StereoRoi()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the StereoRoi class.
        /// New StereoRoi is NOT a child of a SegmentedObject.
        /// </summary>
        /// <param name="location">The location of the center of the ROI in image coordinates.</param>
        /// <param name="size">The size of the ROI in image coordinates.</param>
        /// <param name="secLocation">The location of the center of the secondary ROI in image coordinates.</param>
        /// <param name="secSize">The size of the secondary ROI in image coordinates.</param>
        public StereoRoi(PointF location, SizeF size, PointF secLocation, SizeF secSize)
        {
            // The anchor is the centre of the ROI, so half the size is added to the top-left
            // location; for a location of (10, 20) and a size of 40 x 30 the anchor is (30, 35).
            _anchorImage = new PointF(location.X + size.Width / 2, location.Y + size.Height / 2);
            // _sizeImage holds the bottom-right corner rather than a width and height: the anchor
            // plus half the size, giving (50, 50) for the example above.
            _sizeImage = new PointF(_anchorImage.Value.X + size.Width / 2, _anchorImage.Value.Y + size.Height / 2);
            _lineWidthDisplay = Roi.ROI_LINE_WIDTH;
            _lineWidthImage = null;
            _showShadow = true;
            _showHighlight = true;
            _calcState = ROICalcState.Uncalculated;
            _calcMode = enROICalculationMode.UseDefaultRoiFactor;
            
            // The secondary ROI is linked back to this one so that it can find its primary; every
            // place that creates or replaces _secRoi repeats this link.
            _secRoi = new Roi(secLocation, secSize);
            _secRoi.PrimaryRoi = this;
        }

        /// <summary>
        /// Initializes a new instance of the StereoRoi class.
        /// New stereoROI is NOT a child of a SegmentedObject.
        /// </summary>
        /// <param name="pt">The point where the user clicked the mouse.</param>
        /// <param name="mode">The calculation mode to use when the ROI is dynamically sized.</param>
        /// <param name="minWidth">The minimum width this ROI can be sized to. Only valid when FreeResizing = false.</param>
        /// <param name="minHeight">The minimum height this ROI can be sized to. Only valid when FreeResizing = false.</param>
        /// <param name="maxWidth">The maximum width this ROI can be sized to. Only valid when FreeResizing = false.</param>
        /// <param name="maxHeight">The maximum height this ROI can be sized to. Only valid when FreeResizing = false.</param>
        /// 
        public StereoRoi(Point pt, enROICalculationMode mode, int minWidth, int minHeight, int maxWidth, int maxHeight)
            : base(pt, mode, minWidth, minHeight, maxWidth, maxHeight)
        {
        }

        /// <summary>
        /// Creates a new StereoRoi object that has identical values to the given StereoRoi. Deep copy.
        /// </summary>
        /// <param name="src">The object to be copied.</param>
        /// <param name="fullCopy">Copy calculated data or leave blank (full copy is a complete clone of the source, non-full requires a re-calc)</param>
        /// <remarks> The new StereoRoi is NOT a child of a segmentedObject.</remarks>
        /// NOTE: MUST CODE THIS IF NEW MEMBERS ARE ADDED
        /// 
        public StereoRoi(StereoRoi src, bool fullCopy = true)
        {
            _name = src._name;
            _prevName = src._prevName;
            
            _anchorImage = src._anchorImage;
            _anchorScreen = src._anchorScreen;

            _bounds = src._bounds;
            _container = src._container;
            _parent = src._parent;

            _handleList = src._handleList;
            // Handle and line selection are per-instance interaction state, so a copy starts with
            // nothing selected.
            _activeHandle = -1;

            _lineList = src._lineList;
            _activeLine = -1;

            _sizeImage = src._sizeImage;
            _sizeScreen = src._sizeScreen;
            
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
            _fixedSize = src._fixedSize;

            // A non-full copy drops the calculated results and is marked RecalcNeeded, so it must
            // be recalculated before its data is used.
            _calcContainer = (fullCopy == true) ? src._calcContainer : null;
            _plotDetails = (fullCopy == true) ? src._plotDetails : null;
            _calcState = (fullCopy == true) ? src._calcState : ROICalcState.RecalcNeeded;
            
            _calcMode = src._calcMode;
            _volatile = src._volatile;

            _minWidthImage = src._minWidthImage;
            _minHeightImage = src._minHeightImage;

            _maxWidthImage = src._maxWidthImage;
            _maxHeightImage = src._maxHeightImage;

            _locked = (fullCopy == true) ? src._locked : false;
            // Anchor and point locks follow the copied lock state, so a non-full copy always
            // starts fully unlocked.
            _lockAnchor = _locked;
            _lockPoints = _locked;
            _hidden = (fullCopy == true) ? src._hidden : false;

            // We should not be copying dynamic, but this works for our current uses.
            _dynamic = (fullCopy == true) ? src._dynamic : false;
            
            _distance = src._distance;
            _distanceName = src._distanceName;
            _distanceUnit = src._distanceUnit;

            _showPath = src._showPath;

            _hpFilter = src._hpFilter;

            _featuresOk = (fullCopy == true) ? src._featuresOk : false;

            _displayName = (fullCopy == true) ? src._displayName : null;

            _autoLocatedSecRoi = src._autoLocatedSecRoi;
            _autoLocImageRect = src._autoLocImageRect;
            _secRoiStatus = src._secRoiStatus;

            if (src._secRoi != null)
            {
                // The secondary ROI is copied with the same fullCopy rule and then re-linked to
                // this copy instead of the source.
                _secRoi = new Roi(src._secRoi, fullCopy);
                _secRoi.PrimaryRoi = this;                 
            }
        }


        public Roi SecondaryRoi
        {
            get { return _secRoi; }

            set 
            {
                // Detach previous ROI
                if ((_secRoi != null) && (_container != null))
                {
                    _container.RoiCalcStateChanged -= _container_RoiCalcStateChanged; 
                    _secRoi.PrimaryRoi = null;
                }

                // Attach new ROI
                _secRoi = value;

                if ((_secRoi != null) && (_container != null))
                {
                    _secRoi.PrimaryRoi = this;
                    // Removing the handler before adding it again keeps exactly one subscription
                    // across repeated assignments.
                    _container.RoiCalcStateChanged += _container_RoiCalcStateChanged;
                }
            }
        }

        /// <summary>
        /// Flags a recalculation when the secondary ROI's calculation state no longer matches a successful primary calculation.
        /// </summary>
        private void _container_RoiCalcStateChanged(object sender, Roi roi)
        {
            // Matching is by Name, so any ROI that shares the secondary's name triggers this. Only
            // a successful primary is downgraded, and _secRoi must be non-null whenever the
            // container raises the event.
            if ((roi != null) && (roi.Name == _secRoi.Name) && (CalculationState != roi.CalculationState) && (CalculationState == ROICalcState.Success))
            {
                CalculationState = ROICalcState.RecalcNeeded;
            }
        }

        /// <summary>
        /// Indicates whether the SecondaryRoi LOCATION is auto-located (default = true) or is manually positioned (false). 
        /// </summary>
        public bool AutoLocatedSecondaryRoi
        {
            get { return _autoLocatedSecRoi; }
            set { _autoLocatedSecRoi = value; }
        }

        /// <summary>
        /// Gets the secondary image for the primary roi (if it currently exists)
        /// </summary>
        /// 
        public Bitmap CurrentSecondaryImage
        {
            get
            {
                if (_secImage != null)
                {
                    var bitmap = _secImage.ToBitmap();

                    // Convert the bitmap to 24-bit RGB
                    Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                    Bitmap grayScaleBitmap = bitmap.Clone(rect, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    return grayScaleBitmap;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the current image zoom factor
        /// </summary>
        /// 
        public float CurrentImageZoom
        {
            get
            {
                return _secImageZoom;
            }
            set
            {
                _secImageZoom = value;
            }
        }

        /// <summary>
        /// Gets the current offset (in image pixels) for the current secondary image (if it currently exists)
        /// </summary>
        /// 
        public float? SecondaryOffset
        {
            get
            {
                return _secOffset;
            }
            set
            {
                _secOffset = value;
            }
        }

        public bool UpdateSecondaryImage(bool reset = false)
        {
            // A distance of zero or less means no distance has been set, so the container defaults
            // are used; this makes _container required here.
            if (_distance <= 0)
            {
                _distance = _container.DefaultDistance;
                _distanceUnit = _container.DistanceUnits;
                _distanceName = AnnotationContainer.DefaultDistanceName;
            }

            // Always update the stereo images
            if (!_container.GetCurrentStereoImage(_distance, _distanceUnit, reset, out _imageL, out _imageR, out _secImage, out _secImageZoom, out _secOffset))
            {
                return false;
            }

            return true;
        }

        public void NewStereoImage(Image<Gray, Byte> imageL, Image<Gray, Byte> imageR, Image<Gray, Byte> imageThR, float zoomFact, float? stOffset)
        {
            // Set our images
            _imageL = imageL;
            _imageR = imageR;
            _secImage = imageThR;
            _secImageZoom = zoomFact;
            _secOffset = stOffset;
        }

        public enSecondaryRoiReturnCode StereoRoiStatus
        {
            get { return _secRoiStatus; }
        }

        public enSecondaryRoiReturnCode UpdateSecondaryROI()
        {
            // fetch updated images, with reset flag
            if (!UpdateSecondaryImage(true))
            {
                // With no valid stereo pair the status is set but _secOffset may still be
                // non-null, so the static-offset branch below can still place the secondary ROI.
                _secRoiStatus = enSecondaryRoiReturnCode.InvalidImages;     // We'll see this when the user tries to find a Secondary ROI for a non-Stereo Recording
            }
            else if (!_autoLocatedSecRoi && (!_autoLocImageRect.IsEmpty) && DrawingTools.RectanglesMatch(_autoLocImageRect, this.ImageRectangle, 1) == true)
            {
                _secRoiStatus = enSecondaryRoiReturnCode.UsingManualOffset;
            }
            else
            {
                try
                {
                    // _secOffset.Value throws when the container gave no offset; the catch then
                    // reports that case as Exception.
                    _secRoiStatus = StereoHelperExt.GetSecondaryROI(_imageL, _imageR, this.ImageRectangle, _secOffset.Value, out _secRect);
                }
                catch (Exception)
                {
                    _secRoiStatus = enSecondaryRoiReturnCode.Exception;
                }
            }

            if (_secRoiStatus == enSecondaryRoiReturnCode.Success)
            {
                // update secondary roi rect
                PointF loc = new PointF(_secRect.X, _secRect.Y);
                SizeF size = new SizeF(_secRect.Width, _secRect.Height);

                if (_secRoi == null)
                {
                    _secRoi = new Roi(loc, size);
                    _secRoi.LineColor = this.LineColor;
                    _secRoi.PrimaryRoi = this;
                }
                else
                {
                    _secRoi.AdjustTo(loc, size);
                }

                _secRoi.Locked = false;
                _featuresOk = true;
                _secRoi.FeaturesOk = true;                  // features found
                // Recording the rectangle that produced this result lets the manual-offset check
                // above tell whether the primary has moved since.
                _autoLocImageRect = this.ImageRectangle;
            }
            else if ((_secRoiStatus != enSecondaryRoiReturnCode.UsingManualOffset) && (_secOffset != null))     // Can't make assumptions about the offset staying the same
            {
                // set roi rect based on roi origin and static secondary offset
                RectangleF rect = this.ImageRectangle;
                // Only X is shifted and Y is unchanged: with the primary at X 300 and an offset of
                // 120, the secondary sits at X 180.
                PointF loc = new PointF(rect.X - (float)_secOffset.Value, rect.Y);
                SizeF size = new SizeF(rect.Width, rect.Height);

                if (_secRoi == null)
                {
                    _secRoi = new Roi(loc, size);
                    _secRoi.LineColor = this.LineColor;
                    _secRoi.PrimaryRoi = this;
                }
                else
                {
                    _secRoi.AdjustTo(loc, size);
                }

                _secRoi.Locked = false;
                _featuresOk = true;
                // The primary is still marked usable, while the secondary records that its
                // position came from the offset and not from matched features.
                _secRoi.FeaturesOk = false;                 // features not found; calc using static offset   
            }

            return _secRoiStatus;
        }

        /// <summary>
        /// The Size of the secondary roi changes when its recording's ROI Length changes. So update the size whenever the length changes.
        /// </summary>
        /// <returns></returns>
        public bool UpdateSecondaryROISize()
        {
            // fetch updated images, with reset flag
            if (!UpdateSecondaryImage(true))
            {
                return false;
            }

            // Update our secondary ROI rect
            RectangleF secRoiImageRect = _secRoi.ImageRectangle;
            RectangleF imageRect = this.ImageRectangle;
            PointF loc = new PointF(secRoiImageRect.X, secRoiImageRect.Y);
            SizeF size = new SizeF(imageRect.Width, imageRect.Height);	

            // A new Roi replaces the old one, so any other state on the old secondary, such as
            // Locked or FeaturesOk, is reset.
            _secRoi = new Roi(loc, size);
            _secRoi.LineColor = LineColor;
            _secRoi.PrimaryRoi = this;

            return true;
        }

        // ----------------------------------------------------------------
        // xml (de)serialization support
        // ----------------------------------------------------------------
        #region Xml

        protected override void CoreToXml(XmlTextWriter xw)
        {
            // write out core data
            base.CoreToXml(xw);

            // serialize sroi specific data
            xw.WriteElementString("sroiVersion", sroiVersion.ToString());

            // serialize secondary roi (may be null)
            bool secRoi = (_secRoi != null);
            // This flag lets the reader know whether a secondary ROI block follows; the element
            // order here must match CoreFromXml exactly.
            xw.WriteElementString("haveSecRoi", secRoi.ToString());
            if (secRoi == true)
            {
                _secRoi.LocalCoreToXml(xw);
            }

            xw.WriteElementString("autoLocate", _autoLocatedSecRoi.ToString());

            // 170623 added..
            xw.WriteElementString("secRoiStatus", ((int)_secRoiStatus).ToString());
            DrawingTools.RectangleFToXML(_autoLocImageRect, "autoLocImageRect", xw);
        }

        protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
        {
            // read in core data
            base.CoreFromXml(xr, ci);

            // check sroi version
            int version = int.Parse(xr.ReadElementString("sroiVersion"));
            // Files from a newer format are rejected; older ones are accepted and the fields they
            // lack keep their current values.
            if (version > sroiVersion)
            {
                throw new Exception("Invalid StereoRoi version");
            }
            
            // read in secondary roi (could be null)
            _secRoi = null;
            // _secRoi is cleared first so that, when no secondary was saved, no stale one from
            // before the read remains.
            bool secRoi = bool.Parse(xr.ReadElementString("haveSecRoi"));
            if (secRoi == true)
            {
                _secRoi = new Roi();
                _secRoi.LocalCoreFromXml(xr, ci);

                _secRoi.PrimaryRoi = this;
            }

            _autoLocatedSecRoi = bool.Parse(xr.ReadElementString("autoLocate"));

            // Version 2+ (April 2017) additions.. If we read in a Version 1, we don't have to do any work (it kidnt exist anyway)
            if (version >= 2)
            {
                // This element is only present from version 2 on, and autoLocImageRect only from
                // version 3, matching the order written by CoreToXml.
                _secRoiStatus = (enSecondaryRoiReturnCode)int.Parse(xr.ReadElementString("secRoiStatus"));
            }

            if (version >= 3)
            {
                _autoLocImageRect = DrawingTools.RectangleFFromXml("autoLocImageRect", xr, ci);
            }
        }
        #endregion Xml
    }
}
