/*
 * Models a rectangular region of interest on an image, with its calculation results, plot
 * settings, distance information and size limits, and saves and loads all of these as XML.
 * Geometry is kept as a center anchor plus one corner point in image coordinates. Screen
 * coordinates are cleared whenever the image geometry is set, and the owning container's
 * PositionAnnotation then fills them in again. Setting the container, distance info or calculation
 * container updates the shared distance fields and the calculation state. Those changes are
 * reported back to the container and to subscribers through the events.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Xml;

using DevExpress.XtraEditors;

using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Shared;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Rectangle annotation that is always drawn as an outline: no fill, no rotation, and a fixed
    /// display line width. Beyond the geometry it carries calculation data, plot details and the
    /// source distance for one measured region.
    /// </summary>
    [Serializable(), Obfuscation(Exclude=true,ApplyToMembers=false)]
    public class Roi : RectangleAnnotation
    {
        /// <summary>
        /// Smallest allowed width and height in image pixels; MinimumSizeImage returns it, and
        /// IsLargeEnough compares against it when the screen size is too small.
        /// </summary>
        protected static int MIN_ROI_SIZE = 8;
        public static readonly int TRANS_ROI_CORNER = 7;
        /// <summary>
        /// Outline width in display pixels; LineWidth returns it for every ROI that is not being
        /// created.
        /// </summary>
        protected static float ROI_LINE_WIDTH = 2.0F;
        public static int MV_ROI_SIZE = 25;
        public static int MV_ROI_CORNER = 7;
        public static int MV_CIRC_SIZE = 10;

        /// <summary>
        /// Static accessor for the display outline width shared by all ROIs.
        /// </summary>
        public static float RoiLineWidth
        {
            get
            {
                return ROI_LINE_WIDTH;
            }
        }

        protected bool _fixedSize = false;  // true means roi size does not change when resizer.Size changes
        /// <summary>
        /// Whether distance detection is on; it is copied by the copy constructor and saved as
        /// "distanceDetection".
        /// </summary>
        protected bool _detectDistance = true;
        /// <summary>
        /// Starts at -1 and is replaced from DistanceInfo objects, from the calculation container
        /// or from XML; SetDistanceInfo divides by it to derive a rescale factor.
        /// </summary>
        protected double _distance = -1;
        protected string _distanceName = string.Empty;
        protected bool _dynamic = false;
        protected bool _locked = false;
        /// <summary>
        /// Reported to the container through NotifyRoiHiddenChanged whenever it changes.
        /// </summary>
        protected bool _hidden = false;
        /// <summary>
        /// When set to true, the cached calculation results are dropped (see Volatile).
        /// </summary>
        protected bool _volatile = false;
        /// <summary>
        /// Size limits in image pixels; the *Display properties convert them with the container's
        /// image-to-display factor.
        /// </summary>
        protected int _minWidthImage = 0;
        protected int _minHeightImage = 0; 
        protected int _maxWidthImage = 0;
        protected int _maxHeightImage = 0;
        protected enDistanceUnits _distanceUnit;

        /// <summary>
        /// Calculation results for this ROI; a non-null value must point back to this ROI (enforced
        /// in the CalculationContainer setter).
        /// </summary>
        protected ROICalcContainer _calcContainer = null;
        protected ROIPlotDetails _plotDetails = null;
        /// <summary>
        /// The constructors replace this initial Unknown with Uncalculated; LocalCoreFromXml resets
        /// it to Unknown before reading.
        /// </summary>
        protected ROICalcState _calcState = ROICalcState.Unknown;
        protected enROICalculationMode _calcMode = enROICalculationMode.Standard;
        /// <summary>
        /// Turned on by the creation constructor for Transient mode; also saved and loaded from
        /// roiVersion 8.
        /// </summary>
        protected bool _showPath = false;
        protected enHighPassFilter _hpFilter = enHighPassFilter.Off;
        protected bool _featuresOk = false; // for caching ROIs PIC motion calc features determination
        /// <summary>
        /// A null value is written to XML as an element and read back from it from roiVersion 13.
        /// </summary>
        protected string _displayName = null;
        public object Tag = null;

        /// <summary>
        /// Index saved as "transCalcIdx"; for streams older than roiVersion 14 in Transient mode it
        /// is taken from the calculation container instead.
        /// </summary>
        public int TransCalcIndex
        {
            get
            {
                return _transCalcIdx;
            } 
            set
            {
                _transCalcIdx = value;
            }
        }
        protected int _transCalcIdx = -1; 
        /// <summary>
        /// Per-plot visibility and expansion flags, all defaulting to true; the copy constructor
        /// copies only the three SpectrumExpanded flags, so a copy gets the defaults for the
        /// others.
        /// </summary>
        public bool ShowWaveform_X = true;
        public bool ShowWaveform_Y = true;
        public bool ShowSpectrum_X = true;
        public bool ShowSpectrum_Y = true;
        public bool ShowSpectrum_Z = true;
        public bool SpectrumExpanded_X = true;
        public bool SpectrumExpanded_Y = true;
        public bool SpectrumExpanded_Z = true;
        public bool ShowOrbit = true;
        public bool ShowTransient_X = true;
        public bool ShowTransient_Y = true;
        public bool ShowPathPlot = true;

        public delegate void DataChangedHandler(object sender, bool hasData);
        public delegate void PlotDetailsChangedHandler(object sender);
        public delegate void PropertyChangedHandler(object sender);
        public delegate void UnitsChangedHandler(object sender);

        /// <summary>
        /// Raised by NotifyDataChanged with true when calculation data is present, but only while a
        /// container is set.
        /// </summary>
        public event DataChangedHandler DataChanged;
        public event PlotDetailsChangedHandler PlotDetailsChanged;
        /// <summary>
        /// Raised by the LineColor setter, and only when the color actually changes.
        /// </summary>
        public event PropertyChangedHandler PropertyChanged;
        /// <summary>
        /// Raised unconditionally by SetUnitsPrefs, and by UpdateUnitPrefs only when the
        /// calculation container reports a change.
        /// </summary>
        public event UnitsChangedHandler UnitsChanged;


        /// <summary>
        /// Frame number and screen rectangle from the last draw; they are only stored and exposed
        /// here for callers to read and set.
        /// </summary>
        private uint _lastDrawnFrame;

        /// <summary>
        /// Previous image rectangle, exposed through PrevImageRect for callers to keep.
        /// </summary>
        protected RectangleF _prevImageRect = RectangleF.Empty;
        private RectangleF _lastDrawnScreenRect = RectangleF.Empty;

        /// <summary>
        /// Base arrow dimensions; ArrowLength and ArrowWidth multiply them by the current line
        /// width.
        /// </summary>
        protected float _arrowLength = 8.0F;
        protected float _arrowWidth = 6.0F;
        /// <summary>
        /// Version written as "roiVersion"; LocalCoreFromXml rejects streams with a higher value,
        /// and each new saved field is gated on a version number so that older streams still parse.
        /// </summary>
        protected int roiVersion = 15;


        /// <summary>
        /// Leaves every field at its initializer value and does not call InitializeDefaults.
        /// </summary>
        public Roi()
        {

        }

        /// <summary>
        /// Starts an interactive creation at a screen point. Start and end are both at pt, so the
        /// rectangle has zero size until the end point moves. While _creating is set, IsValid
        /// returns false and LineWidth returns 1. The min and max values are limits in image
        /// pixels.
        /// </summary>
        public Roi(Point pt, enROICalculationMode mode, int minWidth, int minHeight, int maxWidth, int maxHeight)
        {
            InitializeDefaults();

            _creating = true;
            _createPtStart = pt;
            _createPtEnd = pt;
            // _lineWidthImage is cleared so that LineWidth recomputes it from the container's
            // image-to-display factor on first use.
            _lineWidthDisplay = ROI_LINE_WIDTH;
            _lineWidthImage = null;
            _calcState = ROICalcState.Uncalculated;
            _calcMode = mode;
            _minWidthImage = minWidth;
            _minHeightImage = minHeight;
            _maxWidthImage = maxWidth;
            _maxHeightImage = maxHeight;

            if (_calcMode == enROICalculationMode.Transient)
            {
                _showPath = true;
            }
        }

        /// <summary>
        /// Treats pt as the center of a square. For pt (100,40) and size 25, the anchor is (100,40)
        /// and the corner is (112.5,52.5), which spans 25 pixels each way.
        /// </summary>
        public Roi(Point pt, int size, bool fixedSize)
        {
            InitializeDefaults();

            _anchorImage = new PointF(pt.X, pt.Y);
            _sizeImage = new PointF(_anchorImage.Value.X + size/2.0F, _anchorImage.Value.Y + size/2.0F);
            _lineWidthDisplay = ROI_LINE_WIDTH;
            _lineWidthImage = null;
            _fixedSize = fixedSize;
            _calcState = ROICalcState.Uncalculated;
            _calcMode = enROICalculationMode.Standard;
        }

        /// <summary>
        /// Treats (x,y) as the center; width and height are split in half to place the corner, e.g.
        /// (10,10,20,6) gives the corner (20,13).
        /// </summary>
        public Roi(int x, int y, int width, int height, bool fixedSize)
        {
            InitializeDefaults();

            _anchorImage = new PointF(x, y);
            _sizeImage = new PointF(_anchorImage.Value.X + width/2.0F, _anchorImage.Value.Y + height/2.0F);
            _lineWidthDisplay = ROI_LINE_WIDTH;
            _lineWidthImage = null;
            _fixedSize = fixedSize;
            _calcState = ROICalcState.Uncalculated;
            _calcMode = enROICalculationMode.Standard;
        }

        /// <summary>
        /// Same center-based placement as the integer constructor, but with an explicit calculation
        /// mode.
        /// </summary>
        public Roi(Point pt, enROICalculationMode mode, int width, int height, bool fixedSize)
        {
            InitializeDefaults();

            _anchorImage = new PointF(pt.X, pt.Y);
            _sizeImage = new PointF(_anchorImage.Value.X + width/2.0F, _anchorImage.Value.Y + height/2.0F);
            _lineWidthDisplay = ROI_LINE_WIDTH;
            _lineWidthImage = null;
            _fixedSize = fixedSize;
            _calcState = ROICalcState.Uncalculated;
            _calcMode = mode;
        }

        /// <summary>
        /// Here location is the top-left corner, so the anchor moves to the center. Location
        /// (10,20) with size (30,40) gives the anchor (25,40) and the corner (40,60), which is the
        /// bottom-right corner.
        /// </summary>
        public Roi(PointF location, SizeF size)
        {
            InitializeDefaults();

            _anchorImage = new PointF(location.X + size.Width/2.0F, location.Y + size.Height/2.0F);
            _sizeImage = new PointF(_anchorImage.Value.X + size.Width/2.0F, _anchorImage.Value.Y + size.Height/2.0F);
            _lineWidthDisplay = ROI_LINE_WIDTH;
            _lineWidthImage = null;
            _calcState = ROICalcState.Uncalculated;
            _calcMode = enROICalculationMode.Standard;
        }

        /// <summary>
        /// Integer version of the top-left-corner constructor; the geometry is the same as in the
        /// PointF/SizeF overload.
        /// </summary>
        public Roi(Point location, Size size)
        {
            InitializeDefaults();

            _anchorImage = new PointF(location.X + size.Width/2.0F, location.Y + size.Height/2.0F);
            _sizeImage = new PointF(_anchorImage.Value.X + size.Width/2.0F, _anchorImage.Value.Y + size.Height/2.0F);
            _lineWidthDisplay = ROI_LINE_WIDTH;
            _lineWidthImage = null;
            _calcState = ROICalcState.Uncalculated;
            _calcMode = enROICalculationMode.Standard;
        }

        /// <summary>
        /// Copies another ROI. Handle and line lists, the container, and (when fullCopy is set) the
        /// calculation container and plot details are shared as references, not duplicated. With
        /// fullCopy false, the copy starts uncalculated, unlocked, visible, non-dynamic and without
        /// a display name. Events, Tag, TransCalcIndex, PrimaryRoi and most Show* flags are not
        /// copied.
        /// </summary>
        public Roi(Roi src, bool fullCopy = true)
        {
            InitializeDefaults();

            _name = src._name;
            _prevName = src._prevName;

            _anchorImage = src._anchorImage;
            _anchorScreen = src._anchorScreen;
            _bounds = src._bounds;
            _container = src._container;
            _parent = src._parent;
            _handleList = src._handleList;
            // Active handle and line are reset to -1 so the copy starts with nothing under edit
            // even though it shares the handle and line lists.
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
            
            _calcContainer = (fullCopy) ? src._calcContainer : null;
            _plotDetails = (fullCopy) ? src._plotDetails : null;
            _calcState = (fullCopy) ? src._calcState : ROICalcState.Uncalculated;
            
            _calcMode = src._calcMode;
            _volatile = src._volatile;
            _minWidthImage = src._minWidthImage;
            _minHeightImage = src._minHeightImage;
            _maxWidthImage = src._maxWidthImage;
            _maxHeightImage = src._maxHeightImage;
            _locked = (fullCopy) ? src._locked : false;
            // Anchor and point locks always follow _locked, the same way as in the Locked setter
            // and LocalCoreFromXml.
            _lockAnchor = _locked;
            _lockPoints = _locked;
            _hidden = (fullCopy) ? src._hidden : false;
            _dynamic = (fullCopy) ? src._dynamic : false;
            _detectDistance = src._detectDistance;
            _distance = src._distance;
            _distanceName = src._distanceName;
            _distanceUnit = src._distanceUnit;
            _showPath = src._showPath;
            _hpFilter = src._hpFilter;
            _featuresOk = (fullCopy) ? src._featuresOk : false;
            _displayName = (fullCopy) ? src._displayName : null;

            SpectrumExpanded_X = src.SpectrumExpanded_X;
            SpectrumExpanded_Y = src.SpectrumExpanded_Y;
            SpectrumExpanded_Z = src.SpectrumExpanded_Z;
        }


        /// <summary>
        /// Every constructor except the parameterless one runs this first. Both shadow and
        /// highlight are driven by the single DefaultHighlightRoi preference.
        /// </summary>
        protected override void InitializeDefaults() 
        {
            base.InitializeDefaults();

            ShowHighlight = _preferences.DefaultHighlightRoi;
            ShowShadow = _preferences.DefaultHighlightRoi;
        }

        /// <summary>
        /// Assigning a container also takes the parent and the default distance unit from it. The
        /// setter reads value.Parent at once, so the value must not be null.
        /// </summary>
        public override AnnotationContainer Container
        {
            get
            {
                return _container;
            }
            set
            {
                _container = value;
                _parent = _container.Parent;
                _distanceUnit = _container.DefaultDistanceInfo.DistanceUnit;
            }
        }

        /// <summary>
        /// Screen rectangle last drawn; this class only stores it for callers.
        /// </summary>
        public RectangleF LastDrawnScreenRect
        {
            get 
            {
                return _lastDrawnScreenRect;
            }
            set
            {
                _lastDrawnScreenRect = value;
            }
        }

        public uint LastDrawnFrame
        {
            get
            {
                return _lastDrawnFrame;
            }
            set
            {
                _lastDrawnFrame = value;
            }
        }
        
        public bool ShowPath
        {
            get
            {
                return _showPath;
            }
            set
            {
                _showPath = value;
            }
        }

        public enHighPassFilter HighPassFilter
        {
            get
            {
                return _hpFilter;
            }
            set
            {
                _hpFilter = value;
            }
        }

        public bool FeaturesOk
        {
            get
            {
                return _featuresOk;
            }
            set
            {
                _featuresOk = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        /// <summary>
        /// Scales the base length by the line width, with a floor of 1. Normally that is 2 × 8 =
        /// 16; while creating, LineWidth is 1, which gives 8.
        /// </summary>
        public float ArrowLength
        {
            get
            {
                return (LineWidth > 1.0F ? LineWidth : 1.0F) * _arrowLength;
            }
        }

        /// <summary>
        /// Same scaling as ArrowLength: 2 × 6 = 12 normally, 6 while creating.
        /// </summary>
        public float ArrowWidth
        {
            get
            {
                return (LineWidth > 1.0F ? LineWidth : 1.0F) * _arrowWidth;
            }
        }
        

        /// <summary>
        /// Resets the geometry from a top-left location and a size, as in the matching constructor.
        /// Both screen points are cleared first so PositionAnnotation recomputes them from the new
        /// image values. Requires a container to be set.
        /// </summary>
        public void AdjustTo(PointF location, SizeF size)
        {
            _anchorScreen = PointF.Empty;
            _sizeScreen = PointF.Empty;
            _anchorImage = new PointF(location.X + size.Width/2.0F, location.Y + size.Height/2.0F);
            _sizeImage = new PointF(_anchorImage.Value.X + size.Width/2.0F, _anchorImage.Value.Y + size.Height/2.0F);
            _container.PositionAnnotation(this);
        }
        

        //----------------------------------------------------------------------------
        public override string BaseName
        {
            // Base name is taken from the ROI entry in the resource strings.
            get
            {
                return Properties.Resources.AnnotationSafeName_Roi;
            }
        }
        //----------------------------------------------------------------------------
        public override bool IsValid(bool Prompt)
        {
            _keepInvalidAnnotation = false;

            if (_creating)
            {
                return false;
            }
            else
            {
                return true;
            }
        }



        //----------------------------------------------------------------------------
        public override bool IsROI
        {
            get
            {
                return true;
            }
        }
        //----------------------------------------------------------------------------
        public override int MinimumSizeImage
        {
            get
            {
                return MIN_ROI_SIZE;
            }
        }
        //----------------------------------------------------------------------------
        public static int MinimumRoiSize
        {
            get
            {
                return MIN_ROI_SIZE;
            }
        }
        //----------------------------------------------------------------------------
        public override bool IsLargeEnough
        {
            get
            {
                // Force this to calc positions in image and screen
                if(_anchorScreen.IsEmpty || _sizeScreen.IsEmpty || !_anchorImage.HasValue || !_sizeImage.HasValue)
                {
                    _container.PositionAnnotation(this);
                }
                
                float wScreen = 0.0F, hScreen = 0.0F;
                float hImg = 0.0F;
                // During creation the anchor and corner are not yet set from the drag, so size is
                // taken from the drag start and end points.
                if(_creating)
                {
                    wScreen = Math.Abs(_createPtEnd.X - _createPtStart.X);
                    hScreen = Math.Abs(_createPtEnd.Y - _createPtStart.Y);
                }
                else
                {
                    wScreen = (float)Math.Round(2.0 * (Math.Abs(_anchorScreen.X - _sizeScreen.X)), 3);
                    hScreen = (float)Math.Round(2.0 * (Math.Abs(_anchorScreen.Y - _sizeScreen.Y)), 3);
                }

                // The image check is used only when both screen dimensions are under the display
                // minimum. Example: anchor (50,50) and corner (46,47) give 8 by 6 image pixels; 6
                // is below MIN_ROI_SIZE 8, so the result is false.
                if((wScreen < this.MinimumSizeDisplay) && (hScreen < this.MinimumSizeDisplay) && _anchorImage.HasValue && _sizeImage.HasValue)
                {
                    // Try checking image coords
                    float wImage = (float)Math.Round(2.0f * (Math.Abs(_anchorImage.Value.X - _sizeImage.Value.X)), 3);
                    hImg = (float)Math.Round(2.0f * (Math.Abs(_anchorImage.Value.Y - _sizeImage.Value.Y)), 3);
                    return (wImage >= MinimumSizeImage) && (hImg >= MinimumSizeImage);
                }
                else
                {
                    return (wScreen >= this.MinimumSizeDisplay) && (hScreen >= this.MinimumSizeDisplay);
                }
            }
        }
        //----------------------------------------------------------------------------
        public override bool ShowLine
        {
            get
            {
                return true;
            }
            set
            {
                _showLine = true;   // no choice.  Always on.
            }
        }
        //----------------------------------------------------------------------------
        public override Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                if (_lineColor != value)
                {
                    _lineColor = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this);
                    }
                    if (_container != null)
                    {
                        _container.NotifyRoiColorChanged(this);
                    }
                }
            }
        }
        //----------------------------------------------------------------------------
        public override bool ShowFill
        {
            get
            {
                return false;
            }
            set
            {
                _showFill = false;  // no choice.  Always off.
            }
        }
        //----------------------------------------------------------------------------
        public override float LineWidth
        {
            get
            {
                if (_creating)
                {
                    return 1.0F;
                }
                else
                {
                    if (this._container != null && !_lineWidthImage.HasValue)
                    {
                        _lineWidthImage = ROI_LINE_WIDTH / (float)_container.ImageToDisplayFactor.Value;
                    }
                    return ROI_LINE_WIDTH;
                }
            }
        }
        //----------------------------------------------------------------------------
        public override double Angle
        {
            get
            {
                return 0.0d;
            }
            set
            {
                _angle = 0.0d;  // Rotated ROIs do not exist.
            }
        }
        //----------------------------------------------------------------------------
        public override Annotation Replicate()
        {
            return new Roi(this,true);
        }
        //----------------------------------------------------------------------------
        public override bool IsReplica(Annotation other)
        {
            if (other == null)
            {
                return false;
            }

            if (other.GetType().FullName != this.GetType().FullName)
            {
                return false;
            }

            Roi o = other as Roi;

            if (this._name != o._name)
            {
                return false;
            }
            
            if (this._prevName != o._prevName)
            {
                return false;
            }
            
            // Image points are nullable, so the comparison goes through the helper that treats two
            // nulls as equal.
            if (!DrawingTools.ArePointFNullsEqual(this._anchorImage, o._anchorImage))
            {
                return false;
            }
            
            if (!DrawingTools.ArePointFNullsEqual(this._sizeImage, o._sizeImage))
            {
                return false;
            }
            
            if (this._shadowColor != o._shadowColor)
            {
                return false;
            }
            
            if (this._shadowOffset != o._shadowOffset)
            {
                return false;
            }
            
            if (this._highlightColor != o._highlightColor)
            {
                return false;
            }
            
            if (this._highlightOffset != o._highlightOffset)
            {
                return false;
            }
            
            if (this._showShadow != o._showShadow)
            {
                return false;
            }
            
            if (this._showHighlight != o._showHighlight)
            {
                return false;
            }
            
            if (this._lineColor != o._lineColor)
            {
                return false;
            }
            
            // This is a nullable float comparison, so two null widths compare equal and null
            // against a value does not.
            if (this._lineWidthImage != o._lineWidthImage)
            {
                return false;
            }
            
            if (this._showLine != o._showLine)
            {
                return false;
            }
            
            if (this._widthScreen != o._widthScreen)
            {
                return false;
            }
            
            if (this._heightScreen != o._heightScreen)
            {
                return false;
            }
            
            if (this._showFill != o._showFill)
            {
                return false;
            }
            
            if (this._fillColor != o._fillColor)
            {
                return false;
            }
            
            if (this._angle != o._angle)
            {
                return false;
            }

            if (this._fixedSize != o._fixedSize)
            {
                return false;
            }
            
            if (this._minWidthImage != o._minWidthImage)
            {
                return false;
            }
            
            if (this._minHeightImage != o._minHeightImage)
            {
                return false;
            }

            if (this._maxWidthImage != o._maxWidthImage)
            {
                return false;
            }

            if (this._maxHeightImage != o._maxHeightImage)
            {
                return false;
            }

            if (this._locked != o._locked)
            {
                return false;
            }

            if (this._hidden != o._hidden)
            {
                return false;
            }

            if (this._dynamic != o._dynamic)
            {
                return false;
            }

            if (this._detectDistance != o._detectDistance)
            {
                return false;
            }

            if (this._distance != o._distance)
            {
                return false;
            }

            if (this._distanceName != o._distanceName)
            {
                return false;
            }

            if (this._distanceUnit != o._distanceUnit)
            {
                return false;
            }

            if (this._showPath != o._showPath)
            {
                return false;
            }

            if (this._hpFilter != o._hpFilter)
            {
                return false;
            }

            if (this._featuresOk != o._featuresOk)
            {
                return false;
            }

            if (this._displayName != o._displayName)
            {
                return false;
            }

            return true;
        }
        //----------------------------------------------------------------------------
        protected override void CoreToXml(XmlTextWriter xw)
        {
            this.LocalCoreToXml(xw);
        }
        //----------------------------------------------------------------------------
        protected override void CoreFromXml(XmlTextReader xr, CultureInfo ci)
        {
            this.LocalCoreFromXml(xr,ci);
        }




        //----------------------------------------------------------------------------
        internal void LocalCoreToXml(XmlTextWriter xw)
        {
            base.CoreToXml(xw);
            xw.WriteElementString("roiVersion", roiVersion.ToString());
            xw.WriteElementString("fixedSize", this._fixedSize.ToString());
            // While the container reports InLiveRoiGet, the state is saved as Uncalculated and
            // haveCalc and havePlots are written as false. The calculation and plot data are then
            // left out of the stream entirely.
            if (_container != null && _container.InLiveRoiGet)
            {
                xw.WriteElementString("calcState", ((int)ROICalcState.Uncalculated).ToString());
            }
            else
            {
                xw.WriteElementString("calcState", ((int)this._calcState).ToString());
            }
            xw.WriteElementString("calcMode", ((int)this._calcMode).ToString());
            // Written before the calculation data so the reader knows whether a RoiCalcContainer
            // element follows.
            bool haveCalc = _container != null && _container.InLiveRoiGet ? false : (this._calcContainer != null);
            xw.WriteElementString("haveCalc", haveCalc.ToString());
            xw.WriteElementString("minWidthImage", this._minWidthImage.ToString());
            xw.WriteElementString("minHeightImage", this._minHeightImage.ToString());
            if (haveCalc)
            {
                _calcContainer.ToXml(xw);
            }
            bool havePlots = _container != null && _container.InLiveRoiGet ? false : (this._plotDetails != null);
            xw.WriteElementString("havePlots", havePlots.ToString());
            if (havePlots)
            {
                _plotDetails.ToXml(xw);
            }
                        
            xw.WriteElementString("maxWidthImage", this._maxWidthImage.ToString());
            xw.WriteElementString("maxHeightImage", this._maxHeightImage.ToString());

            xw.WriteElementString("locked", this._locked.ToString());
            xw.WriteElementString("hidden", this._hidden.ToString());
            xw.WriteElementString("distance", this._distance.ToString());
            xw.WriteElementString("distanceName", this._distanceName);
            xw.WriteElementString("distanceUnit", ((int)this._distanceUnit).ToString());
            xw.WriteElementString("showPath", this._showPath.ToString());
            xw.WriteElementString("hpFilter", ((int)this._hpFilter).ToString());
            xw.WriteElementString("featuresOk", this._featuresOk.ToString());  // not really used so...never mind
            xw.WriteElementString("displayName", this._displayName);
            xw.WriteElementString("transCalcIdx", _transCalcIdx.ToString());
            xw.WriteElementString("distanceDetection", _detectDistance.ToString());
        }
        //----------------------------------------------------------------------------
        internal void LocalCoreFromXml(XmlTextReader xr, CultureInfo ci)
        {
            base.CoreFromXml(xr, ci);

            // This local shadows the field: it holds the stream's version, while this.roiVersion
            // is the newest version this code can read.
            int roiVersion = 0;
            if (_fromXmlVer > 3)
            {
                roiVersion = int.Parse(xr.ReadElementString("roiVersion"));
                if (roiVersion > this.roiVersion)
                {
                    throw new Exception("Invalid Roi version");
                }
            }

            this._fixedSize = bool.Parse(xr.ReadElementString("fixedSize"));
            if (roiVersion < 1)
            {
                return;
            }
            // Calculation fields are reset before reading, so elements missing from older versions
            // leave known defaults.
            this._calcContainer = null;
            this._calcState = ROICalcState.Unknown;
            this._calcMode = enROICalculationMode.Standard;

            // Version 1 had no calcState or haveCalc flags: the container is optional and found by
            // peeking at the element name. Any failure while reading it is caught, and the ROI is
            // left with no results and the Unknown state.
            if (roiVersion == 1)
            {
                try
                {
                    if (xr.IsStartElement("RoiCalcContainer"))
                    {
                        this._calcContainer = ROICalcContainer.FromXml(xr, ci);
                        this._calcState = ROICalcState.Success;
                    }
                }
                catch (Exception)
                {
                    _calcContainer = null;
                    this._calcState = ROICalcState.Unknown;
                }
            }
            else
            {
                this._calcState = (ROICalcState)int.Parse(xr.ReadElementString("calcState"));
                if (roiVersion >= 3)
                {
                    this._calcMode = (enROICalculationMode)int.Parse(xr.ReadElementString("calcMode"));
                }
                bool haveCalc = bool.Parse(xr.ReadElementString("haveCalc"));
                if (roiVersion >= 4)
                {
                    this._minWidthImage = int.Parse(xr.ReadElementString("minWidthImage"));
                    this._minHeightImage = int.Parse(xr.ReadElementString("minHeightImage"));
                }

                if (haveCalc)
                {
                    this._calcContainer = ROICalcContainer.FromXml(xr, ci);
                    // A name mismatch is only traced; the container is still taken and attached to
                    // this ROI.
                    if (this._calcContainer.RoiName != this.Name)
                    {
                        Trace.WriteLine("Mismatched RoiCalcContainer in Roi deserialization");
                    }
                    this._calcContainer.Roi = this;
                    // Transient results stored by a calculation container older than version 13
                    // are discarded, and the ROI is marked RecalcNeeded.
                    if (this.CalculationMode == enROICalculationMode.Transient && this._calcContainer.FromXmlVersion < 13)
                    {
                        this._calcContainer = null;
                        this._calcState = ROICalcState.RecalcNeeded;
                    }
                }
            }
            if (roiVersion >= 5)
            {
                bool havePlots = bool.Parse(xr.ReadElementString("havePlots"));
                if (havePlots)
                {
                    this._plotDetails = ROIPlotDetails.FromXml(xr, ci);
                    if (this._plotDetails.RoiName != this.Name)
                    {
                        Trace.WriteLine("Mismatched ROIPlotDetails in Roi deserialization");
                    }
                    this._plotDetails.Roi = this;
                }
                else
                {
                    this._plotDetails = null;
                }
            }
            if (roiVersion >= 6)
            {
                this._maxWidthImage = int.Parse(xr.ReadElementString("maxWidthImage"));
                this._maxHeightImage = int.Parse(xr.ReadElementString("maxHeightImage"));
            }
            if (roiVersion >= 10)
            {
                this._locked = bool.Parse(xr.ReadElementString("locked"));
            }
            else
            {
                this._locked = false;
            }
            _lockAnchor = this._locked;
            _lockPoints = this._locked;
            // From roiVersion 7 the distance fields are stored directly. Before that they are
            // recovered from the calculation container when one was loaded, and otherwise stay as
            // they were.
            if (roiVersion >= 7)
            {
                this._hidden = bool.Parse(xr.ReadElementString("hidden"));
                // Parsed with the caller's culture ci, so the decimal separator must match that
                // culture.
                this._distance = double.Parse(xr.ReadElementString("distance"), NumberStyles.Any, ci);
                this._distanceName = xr.ReadElementString("distanceName");
                this._distanceUnit = (enDistanceUnits)int.Parse(xr.ReadElementString("distanceUnit"));
            }
            else
            {
                this._hidden = false;
                if (_calcContainer != null)
                {
                    DistanceInfo di = _calcContainer.GetDistanceInfo();
                    _distance = di.Distance;
                    _distanceName = di.LocationName;
                    _distanceUnit = di.DistanceUnit;
                }
            }
            if (roiVersion >= 8)
            {
                this._showPath = bool.Parse(xr.ReadElementString("showPath"));
            }
            // Only version-8 streams contain this element; it is read and discarded to keep the
            // reader in position.
            if (roiVersion == 8)
            {
                bool.Parse(xr.ReadElementString("showMotVec"));  // not used any more
            }
            if (roiVersion >= 11)
            {
                this._hpFilter = (enHighPassFilter)int.Parse(xr.ReadElementString("hpFilter"));
            }
            if (roiVersion >= 12)
            {
                this._featuresOk = bool.Parse(xr.ReadElementString("featuresOk"));  // not really used so...never mind
            }
            if (roiVersion >= 13)
            {
                this._displayName = xr.ReadElementString("displayName");
            }
            if (roiVersion >= 14)
            {
                _transCalcIdx = int.Parse(xr.ReadElementString("transCalcIdx"));
            }
            else if (_calcMode == enROICalculationMode.Transient && _calcContainer != null)
            {
                _transCalcIdx = _calcContainer.TransCalcIdx;
            }
            if (roiVersion >= 15)
            {
                _detectDistance = bool.Parse(xr.ReadElementString("distanceDetection"));
            }
        }

        public bool FixedSize
        {
            get
            {
                return _fixedSize;
            } 
            set
            {
                _fixedSize = value;
            }
        }

        /// <summary>
        /// Always true here; the property is virtual so derived types can override it.
        /// </summary>
        public virtual bool ShowPlots
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Notifies the container only on a real change; the call is skipped when there is no
        /// container.
        /// </summary>
        public bool Hidden
        {
            get 
            {
                return _hidden;
            } 
            set
            {
                if (_hidden != value)
                {
                    _hidden = value;
                    _container?.NotifyRoiHiddenChanged(this);
                }
            }
        }

        public bool DistanceDetection
        {
            get
            {
                return _detectDistance;
            }
            set
            {
                if (_detectDistance != value)
                {
                    _detectDistance = value;
                }
            }
        }

        public RectangleF PrevImageRect
        {
            get
            {
                return _prevImageRect;
            } 
            set
            {
                _prevImageRect = value;
            }
        }

        /// <summary>
        /// Locking also locks the anchor and the points, so the ROI can no longer be moved or
        /// resized through them.
        /// </summary>
        public bool Locked
        {
            get
            {
                return _locked;
            } 
            set
            {
                if (_locked != value)
                {
                    _locked = value;
                    _lockAnchor = _locked;
                    _lockPoints = _locked;
                }
            }
        }

        public bool Dynamic
        {
            get
            {
                return _dynamic;
            }
            set
            {
                _dynamic = value;
            }
        }

        /// <summary>
        /// Read-only here; changed only through UpdateDistanceInfo, SetDistanceInfo, the
        /// CalculationContainer setter or XML loading.
        /// </summary>
        public double Distance
        {
            get
            {
                return _distance;
            }
        }

        public string DistanceName
        {
            get
            {
                return _distanceName;
            }
        }

        public enDistanceUnits DistanceUnit
        {
            get
            {
                return _distanceUnit;
            }
        }

        /// <summary>
        /// Ignores a null argument. If the distance, name or unit differs, the three fields are
        /// copied and the calculation results are dropped. Clearing CalculationContainer raises a
        /// data-changed notification with false, and the state then becomes RecalcNeeded.
        /// </summary>
        internal void UpdateDistanceInfo(DistanceInfo di)
        {
            // Don't clone this _distanceUnit because it does not have a source unit preference
            // so the system unit preference would be forced.
            if (di != null)
            {
                if (_distance != di.Distance || _distanceName != di.LocationName || _distanceUnit != di.DistanceUnit)
                {
                    _distance = di.Distance;
                    _distanceName = di.LocationName;
                    _distanceUnit = di.DistanceUnit;
                    this.CalculationContainer = null;
                    this.CalculationState = ROICalcState.RecalcNeeded;
                }
            }
        }

        /// <summary>
        /// Exact match on distance (a double), location name and unit. The argument is read without
        /// a null check.
        /// </summary>
        public bool IsSameDistance(DistanceInfo distInfo)
        {
            if (_distance != distInfo.Distance)
            {
                return false;
            }
            if (_distanceName != distInfo.LocationName)
            {
                return false;
            }

            if (_distanceUnit != distInfo.DistanceUnit)
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Takes new distance info and, where possible, rescales the existing results instead of
        /// recalculating. The scale and hasCalc are taken from the old values before any field
        /// changes. Example: old 2.0, new 3.0, same unit, state Success → fscale 1.5. The fields
        /// update and the state goes to RecalcNeeded, then the data is rescaled by 1.5 and the
        /// state returns to Success. A unit change returns false and leaves RecalcNeeded.
        /// </summary>
        public bool SetDistanceInfo(DistanceInfo distInfo, double rescaleFactor = 0.0d)
        {
            // A positive rescaleFactor overrides the ratio of the new distance to the old one.
            double fscale = rescaleFactor > 0.0d ? rescaleFactor : distInfo.Distance / _distance;
            bool hasCalc = _distanceUnit == distInfo.DistanceUnit && this.CalculationState == ROICalcState.Success && this.CalculationContainer != null;
            
            if (!IsSameDistance(distInfo))
            {
                _distance = distInfo.Distance;
                _distanceName = distInfo.LocationName;
                _distanceUnit = distInfo.DistanceUnit;
                this.CalculationState = ROICalcState.RecalcNeeded;
            }

            if (!hasCalc)
            {
                this.CalculationState = ROICalcState.RecalcNeeded;
                return false;
            }

            if (fscale != 1.0d)
            {
                this.CalculationContainer.RescaleData((float)(fscale));
            }

            // Because the CalculationState setter notifies the container on each change, going
            // RecalcNeeded and then Success produces two notifications.
            this.CalculationState = ROICalcState.Success;       // be sure
            NotifyDataChanged(true);    // be sure

            return true;

        }

        public int MinimumWidthImage
        {
            get
            {
                return _minWidthImage;
            } 
            set
            {
                _minWidthImage = value;
            }
        }

        public int MinimumHeightImage
        {
            get
            {
                return _minHeightImage;
            } 
            set
            {
                _minHeightImage = value;
            }
        }

        /// <summary>
        /// Converts the image-pixel minimum to display pixels, rounded to 3 decimals: a width of 10
        /// with a factor of 1.5 gives 15. Throws if there is no container or the factor has no
        /// value.
        /// </summary>
        public float MinimumWidthDisplay
        {
            get
            {
                if (_container == null || !_container.ImageToDisplayFactor.HasValue)
                {
                    throw new Exception("Roi.MinimumWidthDisplay - unable to obtain _container.ImageToDisplayFactor");
                }
                return (float)Math.Round((float)_container.ImageToDisplayFactor.Value * this.MinimumWidthImage,3);
            }
        }

        /// <summary>
        /// Same conversion and failure rule as MinimumWidthDisplay, applied to the height.
        /// </summary>
        public float MinimumHeightDisplay
        {
            get
            {
                if (_container == null || !_container.ImageToDisplayFactor.HasValue)
                {
                    throw new Exception("Roi.MinimumHeightDisplay - unable to obtain _container.ImageToDisplayFactor");
                }
                return (float)Math.Round((float)_container.ImageToDisplayFactor.Value * this.MinimumHeightImage,3);
            }
        }

        public int MaximumWidthImage
        {
            get
            {
                return _maxWidthImage;
            } 
            set
            {
                _maxWidthImage = value;
            }
        }

        public int MaximumHeightImage
        {
            get
            {
                return _maxHeightImage;
            } 
            set
            {
                _maxHeightImage = value;
            }
        }

        /// <summary>
        /// Same conversion and failure rule as the minimum display sizes, applied to the maximum
        /// width.
        /// </summary>
        public float MaximumWidthDisplay
        {
            get
            {
                if (_container == null || !_container.ImageToDisplayFactor.HasValue)
                {
                    throw new Exception("Roi.MaximumWidthDisplay - unable to obtain _container.ImageToDisplayFactor");
                }
                return (float)Math.Round((float)_container.ImageToDisplayFactor.Value * this.MaximumWidthImage, 3);
            }
        }

        /// <summary>
        /// Same conversion and failure rule, applied to the maximum height.
        /// </summary>
        public float MaximumHeightDisplay
        {
            get
            {
                if (_container == null || !_container.ImageToDisplayFactor.HasValue)
                {
                    throw new Exception("Roi.MaximumHeightDisplay - unable to obtain _container.ImageToDisplayFactor");
                }
                return (float)Math.Round((float)_container.ImageToDisplayFactor.Value * this.MaximumHeightImage, 3);
            }
        }

        /// <summary>
        /// On a change to true, results are dropped and the state becomes Uncalculated. The
        /// container is notified of every change, so a container must be assigned before this is
        /// changed.
        /// </summary>
        public bool Volatile
        {
            get
            {
                return _volatile;
            } 
            set
            {
                if (_volatile != value)
                {
                    _volatile = value;
                    if (_volatile)
                    {
                        this.CalculationContainer = null;
                        this.CalculationState = ROICalcState.Uncalculated;
                    }
                    _container.NotifyRoiVolatileChanged(this);
                }
            }
        }

        /// <summary>
        /// Depends only on whether a calculation container is present, not on CalculationState.
        /// </summary>
        public bool CalculationNeeded
        {
            get
            {
                return (_calcContainer == null); 
            }
        }

        /// <summary>
        /// Unlike setting CalculationContainer to null, this writes the fields directly, so no
        /// data-changed or calc-state notifications are raised.
        /// </summary>
        public void SetCalculationNeeded()
        {
            _calcContainer = null;
            _calcState = ROICalcState.RecalcNeeded;
        }

        /// <summary>
        /// The container is notified only when the state really changes and a container is set.
        /// </summary>
        public ROICalcState CalculationState
        {
            get
            {
                return _calcState; 
            } 
            set
            {
                if (_calcState != value)
                {
                    _calcState = value;
                    if (_container != null)
                    {
                        _container.NotifyRoiCalcStateChanged(this);
                    }
                }
            }
        }

        public enROICalculationMode CalculationMode
        {
            get
            {
                return _calcMode;
            } 
            set
            {
                _calcMode = value;
            }
        }

        /// <summary>
        /// Fixed English labels for each calculation mode; any other value gives "Unknown".
        /// </summary>
        public string RoiTypeString
        {
            get
            {
                switch (_calcMode)
                {
                    case enROICalculationMode.Standard:
                        return "Standard";

                    case enROICalculationMode.FixedSizeStandard:
                        return "Fixed Size Standard";

                    case enROICalculationMode.Horizontal:
                        return "Horizontal";

                    case enROICalculationMode.Vertical:
                        return "Vertical";

                    case enROICalculationMode.Transient:
                        return "Transient";

                    case enROICalculationMode.Trigger:
                        return "Trigger";

                    case enROICalculationMode.VirtualSensor:
                        return "Virtual Sensor";

                    default:
                        return "Unknown";
                 }           
            }
        }

        /// <summary>
        /// The value must belong to this ROI or an exception is thrown. A non-null container
        /// overwrites the ROI's distance fields with its own distance info. Subscribers are then
        /// told whether data is now present.
        /// </summary>
        public ROICalcContainer CalculationContainer
        {
            get
            {
                return _calcContainer;
            } 
            set
            {
                if (value != null && value.Roi != this)
                {
                    throw new Exception("Roi.CalculationContainer set attempt with mismatched ROIs");
                }
                _calcContainer = value;

                if (_calcContainer != null)
                {
                    DistanceInfo di = _calcContainer.GetDistanceInfo();
                    _distanceName = di.LocationName;
                    _distance = di.Distance;
                    _distanceUnit = di.DistanceUnit;
                }
                NotifyDataChanged(_calcContainer != null);
            }
        }

        /// <summary>
        /// Nothing is raised while the ROI has no container. With a container, the DataChanged
        /// event fires first, then RoiDataChanged on the container.
        /// </summary>
        protected void NotifyDataChanged(bool hasData)
        {
            if (_container != null)
            {
                if (DataChanged != null)
                {
                    DataChanged(this, hasData);
                }
                _container.RoiDataChanged(this);
            }
        }

        /// <summary>
        /// The getter never returns null: missing details are created on first read. Setting null
        /// therefore only lasts until the next read.
        /// </summary>
        public ROIPlotDetails PlotDetails
        {
            get
            {
                if (_plotDetails == null)
                {
                    // this is a first construction for prompt time durations of some sort
                    _plotDetails = new ROIPlotDetails(this,0);
                }
                return _plotDetails; 
            } 
            // Same ownership rule as CalculationContainer: details made for another ROI are
            // rejected.
            set
            {
                if (value != null && value.Roi != this)
                {
                    throw new Exception("Roi.PlotDetails set attempt with mismatched ROIs");
                }
                _plotDetails = value;
                NotifyPlotDetailsChanged();
            }
        }

        public void NotifyPlotDetailsChanged()
        {
            if (PlotDetailsChanged != null)
            {
                PlotDetailsChanged(this);
            }
        }


        /// <summary>
        /// Forwards the preferences to the calculation results if there are any, and always raises
        /// UnitsChanged, even when there are no results.
        /// </summary>
        public void SetUnitsPrefs(enUnitSystem unitSystem, structAmpUnits ampUnits, enUnitMode[] unitModes, enFreqUnits freqUnits)
        {
            if (_calcContainer != null)
            {
                _calcContainer.SetUnitsPrefs(unitSystem, ampUnits, unitModes, freqUnits);
            }

            if (UnitsChanged != null)
            {
                UnitsChanged(this);
            }
        }

        /// <summary>
        /// Raises UnitsChanged only when results exist and the calculation container reports that
        /// the preferences changed something.
        /// </summary>
        public void UpdateUnitPrefs(enUnitSystem unitSystem, structAmpUnits ampUnits, enUnitMode[] unitModes)
        {
            if (_calcContainer != null)
            {
                if (_calcContainer.UpdateUnitPrefs(unitSystem, ampUnits, unitModes))
                {
                    if (UnitsChanged != null)
                    {
                        UnitsChanged(this);
                    }
                }
            }
        }


        /// <summary>
        /// Builds a peak-to-peak label from the waveform limits, but only for a Success state with
        /// results present; otherwise it returns an empty string. Example: X from -1.2 to 0.8 gives
        /// 2.0, Y gives 1.5, and Z is 0. Max_PkPk then gives "2.000 &lt;unit&gt; Pk-Pk ". A value
        /// of zero or less gives an empty string.
        /// </summary>
        public string GetDisplayData(enRoiShowDataType dataType)
        {
            if (dataType == enRoiShowDataType.Nothing)
            {
                return string.Empty;
            }
            
            if (_calcContainer != null && _calcState == ROICalcState.Success)
            {
                AmpDisplayUnit xAmpUnit = AmpDisplayUnit.Unknown;
                float xPkPk = 0;
                float xMin;
                float xMax;
                AmpDisplayUnit xAmpUnitX;
                // An axis whose unit comes back Unknown keeps a peak-to-peak value of 0, which the
                // format cases below turn into an empty string.
                _calcContainer.GetWfrmXLimitsDisplay(out xMin, out xMax, out xAmpUnitX);
                if (xAmpUnitX != AmpDisplayUnit.Unknown)
                {
                    xPkPk = xMax - xMin;
                }

                float yPkPk = 0;
                AmpDisplayUnit yAmpUnitX;
                float yMin;
                float yMax;
                _calcContainer.GetWfrmYLimitsDisplay(out yMin, out yMax, out yAmpUnitX);
                if (yAmpUnitX != AmpDisplayUnit.Unknown)
                {
                    yPkPk = yMax - yMin;
                }

                float zPkPk = 0;
                AmpDisplayUnit zAmpUnitX;
                float zMin;
                float zMax;
                _calcContainer.GetWfrmZLimitsDisplay(out zMin, out zMax, out zAmpUnitX);
                if (zAmpUnitX != AmpDisplayUnit.Unknown)
                {
                    zPkPk = zMax - zMin;
                }

                if (xAmpUnit == AmpDisplayUnit.Unknown && xAmpUnitX != AmpDisplayUnit.Unknown)
                {
                    xAmpUnit = xAmpUnitX;
                }
                if (xAmpUnit == AmpDisplayUnit.Unknown && yAmpUnitX != AmpDisplayUnit.Unknown)
                {
                    xAmpUnit = yAmpUnitX;
                }
                
                // All three axes are labelled with the same base unit string from the calculation
                // container's waveform amplitude units and unit system.
                string xAmpString = QUAVIREX.Calculations.WaveformHelper.WfrmBaseUnitString(_calcContainer.WfrmAmpUnits, _calcContainer.UnitSystem, string.Empty);

                switch (dataType)
                {
                    case enRoiShowDataType.Max_PkPk:
                        float maxPkPk = xPkPk;
                        if (yPkPk > maxPkPk)
                        {
                            maxPkPk = yPkPk;
                        }
                        if (zPkPk > maxPkPk)
                        {
                            maxPkPk = zPkPk;
                        }

                        if (maxPkPk <= 0)
                        {
                            return string.Empty;
                        }

                        return string.Format("{0:f3} {1} Pk-Pk ", maxPkPk, xAmpString);

                    case enRoiShowDataType.X_PkPk:
                        if (xPkPk <= 0)
                        {
                            return string.Empty;
                        }

                        return string.Format("{0:f3} {1} Pk-Pk (X)", xPkPk, xAmpString);

                    case enRoiShowDataType.Y_PkPk:
                        if (yPkPk <= 0)
                        {
                            return string.Empty;
                        }

                        return string.Format("{0:f3} {1} Pk-Pk (Y)", yPkPk, xAmpString);

                    case enRoiShowDataType.Z_PkPk:
                        if (zPkPk <= 0)
                        {
                            return string.Empty;
                        }

                        return string.Format("{0:f3} {1} Pk-Pk (Z)", zPkPk, xAmpString);

                    // Data types not listed above produce the literal "???".
                    default:
                        return "???";
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Plain reference to another ROI; it is neither copied by the copy constructor nor saved
        /// to XML.
        /// </summary>
        protected Roi _primaryRoi = null;
        public Roi PrimaryRoi
        {
            get
            {
                return _primaryRoi;
            }
            set
            {
                _primaryRoi = value;
            }
        }


        /// <summary>
        /// Sets the image geometry from a rectangle. The anchor becomes the center and the corner
        /// point becomes the top-left corner. Rect (10,20,30,40) gives the anchor (25,40) and
        /// corner (10,20), and IsLargeEnough's absolute differences still give 30 by 40. Screen
        /// points are cleared, and the container repositions and notifies only when one is set.
        /// </summary>
        public void SetImageRectangle(RectangleF rect)
        {
            _anchorImage = new PointF(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
            _sizeImage = rect.Location;
            _anchorScreen = PointF.Empty;
            _sizeScreen = PointF.Empty;
            if (_container != null)
            {
                _container.PositionAnnotation(this);
                _container.NotifyAnnotationsChanged();
            }
        }

    }
}
